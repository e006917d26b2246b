// Part of the Unity engine stand-in: UnityEngine.EventSystems (handlers, ExecuteEvents, and the EventSystem's pointer dispatch the host drives).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public EventSystem eventSystem { get; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
        public Vector3 worldPosition;
        public int sortingOrder;
        public bool isValid => gameObject != null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    public static class ExecuteEvents
    {
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);

        // The components of an active object that take T, the enabled ones only.
        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
            => go == null || !go.activeInHierarchy ? new List<T>()
                : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Host.Report(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        // The nearest object from root up its parents that takes T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    // On a camera: pointer events also reach objects whose Collider2D is under the point (after the UI).
    public class Physics2DRaycaster : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;

        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; }

        // Host setting: each frame, before the Updates, the touches and the left mouse button of Input are turned
        // into pointer events (touch fingerId = pointerId, mouse = -1), as Unity's input module does.
        public static bool HostProcessInput = true;
        static readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();

        [ModuleInitializer]
        internal static void HookFrames()
        {
            Host.BeforeFrame += ProcessInput;
            Host.AfterFrame += () =>
            {
                LayoutGroup.LayoutAll();
                Input.EndFrame();
            };
            Host.OnReset += () =>
            {
                pointers.Clear();
                Input.HostReset();
                current = null;
            };
        }

        /// <summary>
        /// Only press, move and release are sent here. Unity's input module also sends pointer
        /// enter and exit, scroll, selection and submit events, and it serves the right and middle
        /// mouse buttons.
        /// </summary>
        static void ProcessInput()
        {
            if (!HostProcessInput) return;
            foreach (Touch t in Input.touches)
            {
                bool ended = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                if (!pointers.TryGetValue(t.fingerId, out var d)) HostPointerDown(t.fingerId, t.position);
                else if (d.position != t.position && !ended) HostPointerMove(t.fingerId, t.position);
                if (ended) HostPointerUp(t.fingerId, t.position);
            }
            Vector2 mouse = Input.mousePosition;
            bool held = Input.GetMouseButton(0);
            if (!pointers.TryGetValue(-1, out var m))
            {
                if (held || Input.GetMouseButtonDown(0)) HostPointerDown(-1, mouse);
            }
            else if (held && m.position != mouse) HostPointerMove(-1, mouse);
            if (!held && pointers.ContainsKey(-1)) HostPointerUp(-1, mouse);
        }

        static int DragThreshold => current != null ? current.pixelDragThreshold : 10;

        public static void HostPointerDown(int pointerId, Vector2 screenPos)
        {
            // clickCount is always 1 in this stub, so a double click is never seen; Unity raises
            // the count for a repeated press on the same object within a short time. Unity also
            // sends an initialize-potential-drag event to the drag target at press, which this
            // stub does not.
            var d = new PointerEventData(current)
            {
                pointerId = pointerId, position = screenPos, pressPosition = screenPos, eligibleForClick = true,
                clickCount = 1, clickTime = Time.time
            };
            pointers[pointerId] = d;
            RaycastResult hit = RaycastTop(screenPos);
            d.pointerCurrentRaycast = d.pointerPressRaycast = hit;
            GameObject over = hit.gameObject;
            if (over == null) return;
            d.pointerPress = ExecuteEvents.ExecuteHierarchy(over, d, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            d.rawPointerPress = over;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        public static void HostPointerMove(int pointerId, Vector2 screenPos)
        {
            if (!pointers.TryGetValue(pointerId, out var d)) return;
            d.delta = screenPos - d.position;
            d.position = screenPos;
            d.pointerCurrentRaycast = RaycastTop(screenPos);
            if (!d.IsPointerMoving() || d.pointerDrag == null) return;
            if (!d.dragging && (!d.useDragThreshold || (d.pressPosition - d.position).sqrMagnitude >= DragThreshold * DragThreshold))
            {
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                d.dragging = true;
            }
            if (!d.dragging) return;
            if (d.pointerPress != d.pointerDrag)
            {
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                d.eligibleForClick = false;
                d.pointerPress = null;
                d.rawPointerPress = null;
            }
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }

        public static void HostPointerUp(int pointerId) => HostPointerUp(pointerId, pointers.TryGetValue(pointerId, out var d) ? d.position : Vector2.zero);

        public static void HostPointerUp(int pointerId, Vector2 screenPos)
        {
            if (!pointers.TryGetValue(pointerId, out var d)) return;
            pointers.Remove(pointerId);
            d.delta = screenPos - d.position;
            d.position = screenPos;
            d.pointerCurrentRaycast = RaycastTop(screenPos);
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(d.pointerCurrentRaycast.gameObject);
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
            d.eligibleForClick = false;
            d.pointerPress = null;
            d.rawPointerPress = null;
            // Unity sends a drop event to the object under the pointer before it ends the drag;
            // this stub has no drop event, so no drop target is told.
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.dragging = false;
            d.pointerDrag = null;
        }

        // Host API: a press and release on the object itself, wherever it is (the example's "click PATH").
        // True when something took the press or the click.
        public static bool HostClick(GameObject target)
        {
            var d = new PointerEventData(current) { pointerId = -1, position = HostScreenPointOf(target), eligibleForClick = true, clickCount = 1 };
            d.pressPosition = d.position;
            GameObject press = ExecuteEvents.ExecuteHierarchy(target, d, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.Execute(press, d, ExecuteEvents.pointerUpHandler);
            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(press, d, ExecuteEvents.pointerClickHandler);
            return press != null;
        }

        // Host API: the screen pixel at the centre of an object (a UI rect's centre, else its position through the main camera).
        public static Vector2 HostScreenPointOf(GameObject go)
        {
            Vector3 world = go.transform.position;
            if (go.transform is RectTransform rt)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                world = (corners[0] + corners[2]) / 2f;
            }
            Camera cam = go.GetComponentInParent<Canvas>() != null ? Canvas.EventCamera(go) : Camera.main;
            return RectTransformUtility.WorldToScreenPoint(cam, world);
        }

        static RaycastResult RaycastTop(Vector2 screen) => Raycast(screen).FirstOrDefault();

        // Topmost first: UI graphics that take raycasts (overlay canvases above camera ones, then canvas sortingOrder,
        // then later in the hierarchy = drawn later), then Collider2Ds seen by a camera that has a Physics2DRaycaster.
        static List<RaycastResult> Raycast(Vector2 screen)
        {
            var ui = new List<(RaycastResult r, bool overlay, int order, List<int> path)>();
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
            {
                Canvas canvas = g.canvas;
                if (!g.raycastTarget || !g.isActiveAndEnabled || canvas == null) continue;
                Canvas root = canvas.rootCanvas;
                Camera cam = Canvas.EventCamera(g);
                if (cam == null && root.renderMode != RenderMode.ScreenSpaceOverlay) continue;
                Vector3 world = RectTransformUtility.ScreenToWorld(screen, cam);
                // Only the rect and enabled Masks are tested here. Unity's Graphic.Raycast also
                // skips graphics under a CanvasGroup with blocksRaycasts off, and it asks raycast
                // filters such as RectMask2D and an Image's alpha hit threshold.
                if (!Inside(g.rectTransform, world) || !PassesMasks(g.transform, world)) continue;
                var r = new RaycastResult { gameObject = g.gameObject, screenPosition = screen, worldPosition = world, sortingOrder = canvas.EffectiveSortingOrder };
                ui.Add((r, root.renderMode == RenderMode.ScreenSpaceOverlay, r.sortingOrder, HierarchyPath(g.transform)));
            }
            ui.Sort((a, b) => a.overlay != b.overlay ? (a.overlay ? -1 : 1) : a.order != b.order ? b.order.CompareTo(a.order) : ComparePaths(b.path, a.path));
            var results = ui.Select(u => u.r).ToList();
            foreach (var cam in Camera.allCameras.Where(c => c.GetComponent<Physics2DRaycaster>() is Physics2DRaycaster p && p.isActiveAndEnabled))
            {
                Vector3 world = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
                foreach (var hit in Physics2D.RaycastAll(world, Vector2.zero))
                    results.Add(new RaycastResult { gameObject = hit.collider.gameObject, screenPosition = screen, worldPosition = world });
            }
            return results;
        }

        internal static bool Inside(RectTransform rt, Vector3 world)
            => rt != null && RectTransformUtility.WorldToLocal2D(rt, world, out Vector2 local) && rt.rect.Contains(local);

        static bool PassesMasks(Transform t, Vector3 world)
        {
            for (; t != null; t = t.parent)
            {
                var mask = t.GetComponent<Mask>();
                if (mask != null && mask.isActiveAndEnabled && !Inside(t as RectTransform, world)) return false;
            }
            return true;
        }

        static List<int> HierarchyPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int ComparePaths(List<int> a, List<int> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }
}
