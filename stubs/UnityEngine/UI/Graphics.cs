// Part of the Unity engine stand-in: Canvas and the UI graphics (Image, RawImage, Text, Shadow, Mask); they keep what is set and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    // Overlay: UI world coordinates are screen pixels. Camera mode: screen points map through worldCamera (else Camera.main).
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
        public float planeDistance = 100f;

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas => isRootCanvas ? this : transform.parent.GetComponentInParent<Canvas>().rootCanvas;

        // The order the canvas draws with: its own when root or overriding, else its parent canvas's.
        internal int EffectiveSortingOrder => isRootCanvas || overrideSorting ? sortingOrder : transform.parent.GetComponentInParent<Canvas>().EffectiveSortingOrder;

        // The camera that maps screen points for the UI under c (null: overlay).
        internal static Camera EventCamera(Component c) => EventCamera(c.gameObject);

        internal static Camera EventCamera(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (canvas == null) return Camera.main;
            Canvas root = canvas.rootCanvas;
            return root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera != null ? root.worldCamera : Camera.main;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        public Material material;

        public RectTransform rectTransform => transform as RectTransform;
        // The nearest enabled Canvas at or above this object.
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c && c.enabled) return c;
                return null;
            }
        }
        public virtual Texture mainTexture => null;
        public virtual void SetNativeSize() { }

        protected void SizeTo(float width, float height)
        {
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(width, height);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public bool preserveAspect, fillCenter = true;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public override Texture mainTexture => sprite != null ? sprite.texture : null;

        // The sprite's size in pixels (at 100 pixels per unit, the canvas reference).
        public override void SetNativeSize()
        {
            if (sprite != null) SizeTo(sprite.rect.width * 100f / sprite.pixelsPerUnit, sprite.rect.height * 100f / sprite.pixelsPerUnit);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture => texture;

        public override void SetNativeSize()
        {
            if (texture != null) SizeTo(texture.width * uvRect.width, texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize = 14;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;
    }

    public class Outline : Shadow { }

    // Children take raycasts only inside the mask's rect.
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;
    }
}
