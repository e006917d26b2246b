// Part of the Unity engine stand-in: UnityEngine.Object (Unity's null, Destroy, Instantiate's deep copy), attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type[] types;

        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
    }

    // Lets a component fix up what the reflective copy of Instantiate cannot know about.
    public interface ICloneHook
    {
        void OnCloned(object original);
    }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objName = "";
        internal bool destroyed;
        internal bool destroyQueued;

        public virtual string name { get { return objName; } set { objName = value ?? ""; } }

        public int GetInstanceID() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyQueued) return;
            obj.destroyQueued = true;
            Host.destroyQueue.Add(obj);
        }

        /// <summary>
        /// The delay t is ignored here, so the object is queued for destruction just as by
        /// Destroy(obj), whereas Unity waits t seconds before destroying it.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object this stub marks the root of its hierarchy, whereas Unity only
            // accepts root objects (or components on them) and logs a warning for any other.
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => FindAll(type).ToArray();

        // Live objects of active scene objects, in hierarchy order.
        static IEnumerable<Object> FindAll(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject g in Host.RootObjects) Collect(g, type, found);
            return found;
        }

        static void Collect(GameObject g, Type type, List<Object> found)
        {
            if (g.destroyed || !g.activeFlag) return;
            if (type.IsInstanceOfType(g)) found.Add(g);
            found.AddRange(g.comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (Transform ch in g.tr.children) Collect(ch.go, type, found);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, (position, rotation));

        static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 p, Quaternion r)? place)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An object that is neither a GameObject nor a Component gets a shallow memberwise
                // copy here, so its lists, arrays and other reference fields stay shared with the
                // original, unlike Unity, which copies the serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.destroyQueued = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CloneTree(srcGo.transform, null, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var (src, dst) in pairs)
            {
                CopyFields(src, dst, map);
            }
            foreach (var (src, dst) in pairs)
            {
                if (dst is ICloneHook hook) hook.OnCloned(src);
            }
            Transform t = root.transform, st = srcGo.transform;
            if (place.HasValue)
            {
                t.localPosition = place.Value.p;
                t.localRotation = place.Value.r;
            }
            else if (parent == null || worldStays)
            {
                t.localPosition = st.position;
                t.localRotation = st.rotation;
            }
            if (parent != null) t.SetParent(parent, worldStays);
            Host.Activate(root);
            return map[original] as Object;
        }

        static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.gameObject, src.GetType());
            map[src.gameObject] = g;
            map[src] = g.transform;
            src.CopyTo(g.transform);
            if (parent != null) g.transform.SetParent(parent, false);
            foreach (Component c in src.gameObject.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = d;
                g.Attach(d);
                pairs.Add((c, d));
            }
            foreach (Transform child in src.children)
            {
                CloneTree(child, g.transform, map, pairs);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type b = t; b != null && !IsCore(b); b = b.BaseType)
            {
                list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return fieldCache[t] = list.ToArray();
        }

        static bool IsCore(Type b) => b == typeof(Object) || b == typeof(Component) || b == typeof(Behaviour) || b == typeof(MonoBehaviour) || b == typeof(Transform) || b == typeof(RectTransform) || b == typeof(ScriptableObject) || b == typeof(object);

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledSelf = sb.enabledSelf;
            // Every instance field below the core types is copied unless it is marked
            // NonSerialized, private fields without SerializeField included. Unity's Instantiate
            // copies only serialized fields and leaves the others at their initial values. Values
            // of types this stub does not duplicate, such as dictionaries, end up shared with the
            // original.
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                if (f.IsNotSerialized) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                // Registering the copy in map before its fields are copied lets shared and cyclic
                // references to the same Serializable object stay shared in the clone. Unity's
                // serializer instead copies each field's value separately.
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type t)
        {
            var s = (ScriptableObject)Activator.CreateInstance(t, true);
            s.name = "";
            return s;
        }
    }
}
