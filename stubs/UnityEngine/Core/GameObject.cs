// Part of the Unity engine stand-in: GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true, keepOnLoad, isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(GameObject src, Type transformType)
        {
            name = src.name;
            activeFlag = src.activeFlag;
            tag = src.tag;
            layer = src.layer;
            Attach((Transform)Activator.CreateInstance(transformType, true));
            Host.objects.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag that is not defined in the
        /// project is assigned, and CompareTag logs an error for one.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here. Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                tr = t;
                comps.Insert(0, t);
                return;
            }
            comps.Add(c);
            Host.live.Add(c);
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was == activeInHierarchy || isPrefab) return;
            if (value) Host.Activate(this);
            else Deactivate(this);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) c.Sleep(true);
            foreach (Transform ch in g.tr.children.ToArray())
            {
                if (ch.go.activeFlag) Deactivate(ch.go);
            }
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            foreach (GameObject g in Host.objects.Where(o => o.tr.parentT == null).ToArray())
            {
                GameObject hit = FindIn(g, path, rooted);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject FindIn(GameObject g, string path, bool rooted)
        {
            if (g.destroyed || !g.activeFlag) return null;
            if (!rooted || g.tr.parentT == null)
            {
                string p = g.tr.Path();
                if (rooted ? p == path : p == path || p.EndsWith("/" + path)) return g;
            }
            foreach (Transform ch in g.tr.children)
            {
                GameObject hit = FindIn(ch.go, path, rooted);
                if (hit != null) return hit;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) || NeedsRect(type)) MakeRect();
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in r.types)
                {
                    if (t != null && !typeof(Transform).IsAssignableFrom(t) && GetComponent(t) == null) AddComponent(t);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!isPrefab && activeInHierarchy) c.Wake();
            return c;
        }

        static bool NeedsRect(Type type)
        {
            if (Host.NeedsRectTransform != null && Host.NeedsRectTransform(type)) return true;
            return type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().Any(r => r.types.Contains(typeof(RectTransform)));
        }

        internal void MakeRect()
        {
            if (tr is RectTransform) return;
            var rt = new RectTransform();
            Transform old = tr;
            comps.Remove(old);
            Attach(rt);
            old.MoveInto(rt);
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform ch in g.tr.children) Collect(ch.go, inactive, list);
        }

        /// <summary>
        /// Parents are searched whether or not their objects are active. Unity's
        /// GetComponentInParent, unless told to include inactive objects, returns only components
        /// on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parentT)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            tr.SetParentRaw(null, -1);
            Host.objects.Remove(this);
            Kill(this);
        }

        static void Kill(GameObject g)
        {
            foreach (Transform ch in g.tr.children.ToArray()) Kill(ch.go);
            foreach (Component c in g.comps.ToArray())
            {
                c.Sleep(true);
                if (c.awoken) Host.Call(c, "OnDestroy");
                c.destroyed = true;
            }
            g.destroyed = true;
            Host.objects.Remove(g);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledState, started;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal bool Enabled => !(this is Behaviour b) || b.enabledSelf;

        internal void Wake()
        {
            if (destroyed || go.isPrefab || Host.building > 0) return;
            if (!awoken)
            {
                awoken = true;
                Host.Call(this, "Awake");
            }
            if (Enabled && !enabledState && !destroyed && go.activeInHierarchy)
            {
                enabledState = true;
                Host.Call(this, "OnEnable");
            }
        }

        internal void Sleep(bool stopCoroutines)
        {
            if (stopCoroutines && this is MonoBehaviour m) m.StopAllCoroutines();
            if (!enabledState) return;
            enabledState = false;
            Host.Call(this, "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            Sleep(true);
            if (awoken) Host.Call(this, "OnDestroy");
            destroyed = true;
            go?.comps.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (go == null || !awoken) return;
                if (value) Wake();
                else Sleep(false);
            }
        }

        public bool isActiveAndEnabled => enabledSelf && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Host.coroutines.Add(co);
            Host.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) Host.Stop(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Host.coroutines.ToArray())
            {
                if (c.owner == this && c.stack.Count > 0 && c.stack.Last() == routine) Host.Stop(c);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines.ToArray())
            {
                if (c.owner == this) Host.Stop(c);
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
