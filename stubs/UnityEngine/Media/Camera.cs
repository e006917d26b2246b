// Part of the Unity engine stand-in: orthographic Camera (draws nothing) and RectTransformUtility.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float depth;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        float customAspect = -1f;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect
        {
            get => customAspect > 0 ? customAspect : (float)pixelWidth / pixelHeight;
            set => customAspect = value;
        }

        // The enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                var all = allCameras;
                // When no enabled camera carries the MainCamera tag this stub still returns the
                // first enabled camera by depth, while Unity returns null.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        public static Camera[] allCameras =>
            Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray();
        public static int allCamerasCount => allCameras.Length;

        // Screen pixels (z = distance in front of the camera) to world, for an orthographic view.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The orthographic field is never read, so the mapping is orthographic even when it is
            // false, whereas Unity projects through a perspective frustum then.
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * orthographicSize * aspect,
                (position.y / pixelHeight * 2f - 1f) * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f * pixelWidth,
                (local.y / orthographicSize + 1f) / 2f * pixelHeight, local.z);
        }

        // No renderer here: rendering draws nothing.
        public void Render() { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
            => WorldToLocal2D(rect, ScreenToWorld(screenPoint, cam), out localPoint);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        // Overlay (no camera): world = screen pixels; else through the camera.
        internal static Vector3 ScreenToWorld(Vector2 screen, Camera cam)
            => cam == null ? new Vector3(screen.x, screen.y, 0) : cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));

        // World point to the transform's local x/y, ignoring z (works with a zero z scale); false when flat.
        internal static bool WorldToLocal2D(Transform t, Vector3 world, out Vector2 local)
        {
            Vector3 o = t.TransformPoint(Vector3.zero);
            Vector3 ex = t.TransformPoint(Vector3.right) - o, ey = t.TransformPoint(Vector3.up) - o;
            float det = ex.x * ey.y - ex.y * ey.x;
            local = Vector2.zero;
            if (Mathf.Abs(det) < 1e-12f) return false;
            float dx = world.x - o.x, dy = world.y - o.y;
            local = new Vector2((dx * ey.y - dy * ey.x) / det, (ex.x * dy - ex.y * dx) / det);
            return true;
        }
    }
}
