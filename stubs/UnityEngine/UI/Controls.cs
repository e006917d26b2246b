// Part of the Unity engine stand-in: UI controls (Button, Toggle, ToggleGroup, Slider, ScrollRect) and the grid layout.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        // Unset, it is the Graphic on the same object (what the editor fills in when the control is made).
        public Graphic targetGraphic
        {
            get => m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>());
            set => m_TargetGraphic = value;
        }
        public Image image { get => targetGraphic as Image; set => m_TargetGraphic = value; }

        /// <summary>
        /// Unity also returns false when a parent CanvasGroup has interactable off; this stub looks
        /// only at the control's own flag.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
        /// <summary>
        /// Empty here, so pressing changes no visual state. Unity's Selectable also selects the
        /// object and plays its pressed colour or sprite transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (value != null && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // As in Unity: in an active group, turning on turns the others off; the last one on stays on unless allowSwitchOff.
        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        // The active, enabled toggles that name this group.
        Toggle[] Toggles => Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()).ToArray();

        /// <summary>
        /// Unity checks that the toggle belongs to this group and throws an ArgumentException
        /// otherwise; this stub turns the others off without that check.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in Toggles)
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
        public System.Collections.Generic.IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in Toggles)
            {
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
            allowSwitchOff = old;
        }

        protected override void Start()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && Toggles.Length > 0) Toggles[0].isOn = true;
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);

        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue);
            set => this.value = m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp01(value);
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        // Pressing or dragging sets the value from the pointer's place along the slider's width (left = min).
        void UpdateDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            RectTransform rt = rectTransform;
            Vector3 world = RectTransformUtility.ScreenToWorld(eventData.position, Canvas.EventCamera(this));
            if (RectTransformUtility.WorldToLocal2D(rt, world, out Vector2 local) && rt.rect.width > 0)
                normalizedValue = (local.x - rt.rect.xMin) / rt.rect.width;
        }

        RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Pressing or dragging with any mouse button moves the slider here; Unity reacts to the
        /// left button only.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData) => UpdateDrag(eventData);
        public void OnDrag(PointerEventData eventData) => UpdateDrag(eventData);
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        Vector2 dragStartPointer;
        Vector3 dragStartContent;

        RectTransform View => viewport != null ? viewport : transform as RectTransform;

        // Content and view rectangles in the view's local space.
        (Rect content, Rect view) Bounds()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            RectTransformUtility.WorldToLocal2D(View, corners[0], out Vector2 min);
            RectTransformUtility.WorldToLocal2D(View, corners[2], out Vector2 max);
            return (new Rect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y)), View.rect);
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            var (c, v) = Bounds();
            float hidden = axis == 0 ? c.width - v.width : c.height - v.height;
            float vMin = axis == 0 ? v.xMin : v.yMin, cMin = axis == 0 ? c.xMin : c.yMin;
            if (hidden <= 0.001f) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            var (c, v) = Bounds();
            float hidden = axis == 0 ? c.width - v.width : c.height - v.height;
            float move = (axis == 0 ? v.xMin : v.yMin) - value * hidden - (axis == 0 ? c.xMin : c.yMin);
            Vector3 p = content.localPosition;
            if (axis == 0) p.x += move; else p.y += move;
            content.localPosition = p;
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        bool PointerInView(PointerEventData eventData, out Vector2 local)
            => RectTransformUtility.WorldToLocal2D(View, RectTransformUtility.ScreenToWorld(eventData.position, Canvas.EventCamera(this)), out local);

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive() || !PointerInView(eventData, out dragStartPointer)) return;
            dragStartContent = content.localPosition;
        }

        // The content follows the pointer on the enabled axes; unless Unrestricted it stays covering the view.
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive() || !PointerInView(eventData, out Vector2 local)) return;
            Vector2 delta = local - dragStartPointer;
            content.localPosition = dragStartContent + new Vector3(horizontal ? delta.x : 0f, vertical ? delta.y : 0f, 0f);
            // Elastic is treated like Clamped in this stub: the content is pushed straight back to
            // cover the view. Unity lets it overshoot and springs it back over the elasticity
            // time.
            if (movementType == MovementType.Unrestricted) return;
            var (c, v) = Bounds();
            Vector3 p = content.localPosition;
            p.x += Clamp(c.xMin, c.xMax, v.xMin, v.xMax);
            p.y += Clamp(c.yMin, c.yMax, v.yMin, v.yMax);
            content.localPosition = p;
        }

        static float Clamp(float cMin, float cMax, float vMin, float vMax)
            => cMax - cMin < vMax - vMin ? 0f : cMin > vMin ? vMin - cMin : cMax < vMax ? vMax - cMax : 0f;

        /// <summary>
        /// Empty here, so the content stops where the drag ended. In Unity, inertia keeps it moving
        /// and slowing down after the release.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData) { }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();

        internal virtual void Layout() { }

        // Run at the end of each frame, as Unity rebuilds layouts before drawing.
        internal static void LayoutAll()
        {
            foreach (var g in Object.FindObjectsOfType<LayoutGroup>())
                if (g.isActiveAndEnabled) g.Layout();
        }
    }

    // Places the active children in rows from the top-left corner, cellSize each, spacing apart.
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        /// <summary>
        /// Unity's grid also honours startCorner, startAxis and childAlignment. This stub always
        /// fills rows from the top-left corner with no alignment offset, and it does not skip
        /// children marked with LayoutElement.ignoreLayout.
        /// </summary>
        internal override void Layout()
        {
            var rt = (RectTransform)transform;
            var children = Enumerable.Range(0, rt.childCount).Select(rt.GetChild).OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();
            if (children.Count == 0) return;
            int cols = constraint == Constraint.FixedColumnCount ? constraintCount
                : constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(children.Count / (float)Math.Max(1, constraintCount))
                : Mathf.FloorToInt((rt.rect.width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x));
            cols = Math.Max(1, cols);
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, padding.left + (i % cols) * (cellSize.x + spacing.x), cellSize.x);
                children[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, padding.top + (i / cols) * (cellSize.y + spacing.y), cellSize.y);
            }
        }
    }
}
