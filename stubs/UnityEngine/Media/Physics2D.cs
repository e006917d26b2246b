// Part of the Unity engine stand-in: 2D colliders as rectangles and Physics2D hit tests (no simulation).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        // The collider's shape: a rectangle in the transform's local space.
        internal abstract bool LocalRect(out Rect rect);

        internal static bool SpriteRect(Component c, out Rect rect)
        {
            var sr = c.GetComponent<SpriteRenderer>();
            rect = default;
            if (sr == null || sr.sprite == null) return false;
            Bounds b = sr.sprite.bounds;
            rect = new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
            return true;
        }

        public Bounds bounds
        {
            get
            {
                if (!LocalRect(out Rect r)) return new Bounds(transform.position, Vector3.zero);
                Vector3 a = transform.TransformPoint(new Vector3(r.xMin, r.yMin)), b = transform.TransformPoint(new Vector3(r.xMax, r.yMin)),
                    c = transform.TransformPoint(new Vector3(r.xMin, r.yMax)), d = transform.TransformPoint(new Vector3(r.xMax, r.yMax));
                var bounds = new Bounds(a, Vector3.zero);
                bounds.Encapsulate(b); bounds.Encapsulate(c); bounds.Encapsulate(d);
                return bounds;
            }
        }

        public bool OverlapPoint(Vector2 point)
            => LocalRect(out Rect r) && RectTransformUtility.WorldToLocal2D(transform, point, out Vector2 local) && r.Contains(local);

        // Entry distance of the ray into the rectangle (0 when it starts inside), or -1.
        internal float RayDistance(Vector2 origin, Vector2 direction, float maxDistance)
        {
            if (direction == Vector2.zero) return OverlapPoint(origin) ? 0f : -1f;
            direction = direction.normalized;
            if (!LocalRect(out Rect r) || !RectTransformUtility.WorldToLocal2D(transform, origin, out Vector2 o)
                || !RectTransformUtility.WorldToLocal2D(transform, origin + direction, out Vector2 e)) return -1f;
            Vector2 d = e - o;
            float tMin = 0f, tMax = maxDistance;
            for (int axis = 0; axis < 2; axis++)
            {
                float p = axis == 0 ? o.x : o.y, v = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? r.xMin : r.yMin, hi = axis == 0 ? r.xMax : r.yMax;
                if (Mathf.Abs(v) < 1e-12f)
                {
                    if (p < lo || p > hi) return -1f;
                    continue;
                }
                float t1 = (lo - p) / v, t2 = (hi - p) / v;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        bool sizeSet;

        // Until set, the box fits the sprite of the SpriteRenderer beside it, as Unity sizes it when added.
        public Vector2 size
        {
            get => !sizeSet && SpriteRect(this, out Rect r) ? r.size : m_Size;
            set { m_Size = value; sizeSet = true; }
        }

        internal override bool LocalRect(out Rect rect)
        {
            if (!sizeSet && SpriteRect(this, out rect))
            {
                rect.position += offset;
                return true;
            }
            rect = new Rect(offset - m_Size / 2f, m_Size);
            return true;
        }
    }

    // Its shape is the rectangle of the sprite on the same object.
    public class PolygonCollider2D : Collider2D
    {
        /// <summary>
        /// Unity tests the collider's polygon outline, so a point in a transparent corner of the
        /// sprite hits here but may miss there.
        /// </summary>
        internal override bool LocalRect(out Rect rect)
        {
            if (!SpriteRect(this, out rect)) return false;
            rect.position += offset;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = ~0)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, Mathf.Infinity);

        // Nearest first; colliders hit at the same distance: higher sortingOrder of their renderer first, then nearer the camera (lower z).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = ~0)
        {
            // The layerMask argument is never read: every active collider is tested whatever its
            // layer, while Unity skips colliders whose layer is outside the mask.
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.isActiveAndEnabled) continue;
                float t = c.RayDistance(origin, direction, distance);
                if (t >= 0) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + direction.normalized * t });
            }
            return hits.OrderBy(h => h.distance)
                .ThenByDescending(h => h.collider.GetComponent<Renderer>()?.sortingOrder ?? 0)
                .ThenBy(h => h.collider.transform.position.z).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point) => Raycast(point, Vector2.zero).collider;
        public static Collider2D[] OverlapPointAll(Vector2 point) => RaycastAll(point, Vector2.zero).Select(h => h.collider).ToArray();
    }
}
