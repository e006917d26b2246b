// Part of the Unity engine stand-in: Transform and RectTransform (hierarchy, local/world placement, UI rects).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public virtual Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Scales are multiplied component by component and parent rotation is ignored. Unity's
        /// lossyScale takes rotation into account when a parent is rotated and non-uniformly
        /// scaled.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + lr * Vector3.Scale(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - localPosition), ls);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (Transform t = p; t != null; t = t.parentT)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform its own parent.");
                    return;
                }
            }
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SetParentRaw(p, -1);
            if (p != null && p.go.isPrefab && !go.isPrefab) Host.MakePrefab(go).transform.SetParentRaw(p, -1);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = parentT == null ? ws : Div(ws, parentT.lossyScale);
            }
            if (go.isPrefab || wasActive == go.activeInHierarchy) return;
            if (wasActive) GameObject.Deactivate(go);
            else Host.Activate(go);
        }

        internal void SetParentRaw(Transform p, int index)
        {
            parentT?.children.Remove(this);
            parentT = p;
            if (p == null) return;
            if (index < 0 || index > p.children.Count) p.children.Add(this);
            else p.children.Insert(index, this);
        }

        public void DetachChildren()
        {
            foreach (Transform c in children.ToArray()) c.SetParent(null, true);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentT)
            {
                if (t == p) return true;
            }
            return false;
        }

        public int GetSiblingIndex() => parentT == null ? Host.objects.Where(o => o.tr.parentT == null).ToList().IndexOf(go) : parentT.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing, whereas Unity reorders the scene's root
            // objects.
            if (parentT != null) SetParentRaw(parentT, index);
        }

        public void SetAsLastSibling()
        {
            // As with SetSiblingIndex, a root transform keeps its place here, unlike Unity.
            if (parentT != null) SetParentRaw(parentT, -1);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        internal string Path() => parentT == null ? go.name : parentT.Path() + "/" + go.name;

        internal virtual void CopyTo(Transform dst)
        {
            dst.lp = lp;
            dst.lr = lr;
            dst.ls = ls;
        }

        internal void MoveInto(Transform dst)
        {
            Vector3 p = localPosition;
            dst.lr = lr;
            dst.ls = ls;
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(this)] = dst;
                dst.parentT = parentT;
                parentT = null;
            }
            foreach (Transform c in children) c.parentT = dst;
            dst.children.AddRange(children);
            children.Clear();
            dst.localPosition = p;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        Vector2 amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), ap, sd = new Vector2(100, 100), pv = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return amin; } set { amin = value; } }
        public Vector2 anchorMax { get { return amax; } set { amax = value; } }
        public Vector2 anchoredPosition { get { return ap; } set { ap = value; } }
        public Vector2 sizeDelta { get { return sd; } set { sd = value; } }
        public Vector2 pivot { get { return pv; } set { pv = value; } }

        Rect ParentRect => parentT is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (amax.x - amin.x) + sd.x, h = pr.height * (amax.y - amin.y) + sd.y;
                return new Rect(-pv.x * w, -pv.y * h, w, h);
            }
        }

        Vector2 AnchorRef
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * (amin.x + (amax.x - amin.x) * pv.x), pr.y + pr.height * (amin.y + (amax.y - amin.y) * pv.y));
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 r = AnchorRef; return new Vector3(r.x + ap.x, r.y + ap.y, lp.z); }
            set { Vector2 r = AnchorRef; ap = new Vector2(value.x - r.x, value.y - r.y); lp.z = value.z; }
        }

        public Vector2 offsetMin => new Vector2(ap.x - sd.x * pv.x, ap.y - sd.y * pv.y);
        public Vector2 offsetMax => new Vector2(ap.x + sd.x * (1 - pv.x), ap.y + sd.y * (1 - pv.y));

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            amin[axis] = end ? 1 : 0;
            amax[axis] = end ? 1 : 0;
            sd[axis] = size;
            ap[axis] = end ? -inset - size * (1 - pv[axis]) : inset + size * pv[axis];
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Rect pr = ParentRect;
            sd[i] = size - (i == 0 ? pr.width : pr.height) * (amax[i] - amin[i]);
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        internal override void CopyTo(Transform dst)
        {
            base.CopyTo(dst);
            var d = (RectTransform)dst;
            d.amin = amin;
            d.amax = amax;
            d.ap = ap;
            d.sd = sd;
            d.pv = pv;
        }
    }
}
