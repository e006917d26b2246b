using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What the scene files would hold: objects, components and wiring, made in code. Art is a blank placeholder.
    /// </summary>
    public static class Kit
    {
        /// <summary>A blank placeholder sprite (white, 4x4 unless a size is given).</summary>
        public static Sprite Blank(string name, int width = 4, int height = 4)
        {
            var texture = new Texture2D(width, height) { name = name };
            var pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
            texture.SetPixels32(pixels);
            texture.Apply();
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static GameObject Go(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>"Main Camera" (orthographic, one world unit a pixel), the "Canvas" it renders and the EventSystem.</summary>
        public static Canvas Screen(out Camera camera)
        {
            GameObject cam = Go("Main Camera");
            cam.tag = "MainCamera";
            camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = UnityEngine.Screen.height / 2f;
            cam.transform.position = new Vector3(0, 0, -10);
            cam.AddComponent<Physics2DRaycaster>();
            Canvas canvas = Go("Canvas").AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
            Go("EventSystem").AddComponent<EventSystem>();
            return canvas;
        }

        public static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100)
        {
            GameObject go = Go(name, parent);
            var rect = go.AddComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        public static Image Image(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100, Sprite sprite = null)
        {
            Image image = Rect(name, parent, x, y, width, height).gameObject.AddComponent<Image>();
            image.sprite = sprite;
            return image;
        }

        public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
        {
            Text label = Rect(name, parent, x, y, 200, 60).gameObject.AddComponent<Text>();
            label.text = text;
            label.raycastTarget = false;
            return label;
        }

        /// <summary>A button whose click calls target.method (with argument, when one is given), wired as a scene wires it.</summary>
        public static Button Button(string name, Transform parent, float x, float y, UnityEngine.Object target = null, string method = null, object argument = null, float width = 120, float height = 120)
        {
            Image image = Image(name, parent, x, y, width, height, Blank(name));
            var button = image.gameObject.AddComponent<Button>();
            button.image = image;
            if (target != null) button.onClick.AddPersistentListener(target, method, argument);
            return button;
        }

        /// <summary>Stands in for a pop animator's clips: each child pop shows while the state played is "show" + its name.</summary>
        public class PopClips : MonoBehaviour
        {
            public void LateUpdate()
            {
                string state = GetComponent<Animator>().HostStateName;
                foreach (Transform pop in transform) pop.gameObject.SetActive(state == "show" + pop.name);
            }
        }

        /// <summary>An animator that keeps the state played.</summary>
        public static Animator Animator(GameObject go) => go.AddComponent<Animator>();

        /// <summary>A line template: a LineRenderer with its own material.</summary>
        public static LineRenderer Line(string name, Transform parent)
        {
            var line = Go(name, parent).AddComponent<LineRenderer>();
            line.material = new Material(Shader.Find("Sprites/Default")) { name = name };
            return line;
        }

        /// <summary>A silent clip of one second.</summary>
        public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        /// <summary>The sound player of every scene, unless one is kept from an earlier scene.</summary>
        public static void SoundManager()
        {
            if (ChildPaintGame.SoundManager.instance != null) return;
            GameObject go = Go("SoundManager");
            var sound = go.AddComponent<ChildPaintGame.SoundManager>();
            sound.musicSource = go.AddComponent<AudioSource>();
            sound.musicSource.clip = Clip("music");
            sound.musicSource.loop = true;
            sound.effectSource = go.AddComponent<AudioSource>();
            sound.effectSource.playOnAwake = false;
            sound.btnClip = Clip("button");
            sound.btnClip2 = Clip("button2");
            sound.clickClip = Clip("click");
            sound.winClip = Clip("win");
            sound.popClip = Clip("pop");
        }

        /// <summary>Makes a prefab: not a scene object, nothing runs on it.</summary>
        public static T Prefab<T>(T component) where T : Component
        {
            Host.MakePrefab(component.gameObject);
            return component;
        }
    }
}
