// Part of the Unity engine stand-in: renderers, materials, meshes, Animator and audio; they keep what is set on them and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name yields a shader, created and cached on first request, whereas Unity returns
            // null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>
        /// True only once the property has been set on this material or copied from its source;
        /// Unity answers from the properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) => props.ContainsKey(name);
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? v as Texture : null;
    }

    public class Renderer : Component, ICloneHook
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material[] mats = new Material[1];
        bool ownsMaterials;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => SetShared(new[] { value }); }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => SetShared(value); }

        void SetShared(Material[] value)
        {
            mats = (Material[])value.Clone();
            ownsMaterials = false;
        }

        // Reading material gives this renderer its own copy once, as in Unity.
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { mats = new[] { value }; ownsMaterials = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!ownsMaterials)
                {
                    mats = mats.Select(m => new Material(m ?? new Material(Shader.Find("Sprites/Default")))).ToArray();
                    ownsMaterials = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); ownsMaterials = true; }
        }

        /// <summary>
        /// Only the enabled flag and the object's activity are checked, while Unity reports whether
        /// any camera currently renders the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // A clone shares the original's materials until it reads its own.
        public void OnCloned(object original) => ownsMaterials = false;

        protected static Bounds WorldBounds(Transform t, IEnumerable<Vector3> localPoints)
        {
            Bounds? b = null;
            foreach (var p in localPoints)
            {
                Vector3 w = t.TransformPoint(p);
                if (b == null) b = new Bounds(w, Vector3.zero);
                else { var bb = b.Value; bb.Encapsulate(w); b = bb; }
            }
            return b ?? new Bounds(t.position, Vector3.zero);
        }
    }

    /// <summary>
    /// Its bounds come from the base class, a zero-size box at the transform position, and ignore
    /// the MeshFilter's mesh, which Unity uses for the world bounds.
    /// </summary>
    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                return WorldBounds(transform, new[] { b.min, new Vector3(b.min.x, b.max.y), new Vector3(b.max.x, b.min.y), b.max });
            }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) throw new ArgumentOutOfRangeException(nameof(index));
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];

        // Copies as many points as both the array and positionCount hold.
        public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));

        public int GetPositions(Vector3[] result)
        {
            int n = Math.Min(result.Length, positions.Length);
            Array.Copy(positions, result, n);
            return n;
        }

        public override Bounds bounds
        {
            get
            {
                if (positions.Length == 0) return base.bounds;
                if (!useWorldSpace) return WorldBounds(transform, positions);
                var b = new Bounds(positions[0], Vector3.zero);
                foreach (var p in positions) b.Encapsulate(p);
                return b;
            }
        }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Color[] m_Colors = new Color[0];

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                if (value.Length % 3 != 0 || value.Any(i => i < 0 || i >= m_Vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                m_Triangles = (int[])value.Clone();
            }
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Colors = new Color[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            // Returns the shared mesh itself, creating one only when none is set; Unity's mesh
            // getter first gives the filter its own copy of a shared mesh.
            get => sharedMesh != null ? sharedMesh : (sharedMesh = new Mesh());
            set => sharedMesh = value;
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        // The state last asked for with Play, for the host to show.
        public string HostStateName { get; private set; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        /// <summary>
        /// Only the state name is kept: layer and normalizedTime are ignored and no state machine
        /// or speed is applied, unlike Unity, which plays the state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => HostStateName = stateName;
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        // Every Play, PlayOneShot, Pause, UnPause and Stop, e.g. "PlayOneShot click" or "Play music (muted)", for the host to print.
        public static event Action<AudioSource, string> HostOnSound;

        public AudioClip clip;
        public bool mute, loop, playOnAwake = true;
        public float volume = 1f, pitch = 1f;
        public string HostLastPlayed { get; private set; }
        bool playing;
        float startTime;

        public bool isPlaying => playing && (loop || clip == null || clip.length <= 0 || Time.time - startTime < clip.length);

        void Report(string what, AudioClip c)
        {
            if (what.StartsWith("Play")) HostLastPlayed = c != null ? c.name : null;
            HostOnSound?.Invoke(this, what + " " + (c != null ? c.name : "(no clip)") + (mute ? " (muted)" : ""));
        }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
            Report("Play", clip);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) => Report("PlayOneShot", clip);

        public void Pause() { playing = false; Report("Pause", clip); }
        public void UnPause() { playing = clip != null; Report("UnPause", clip); }
        public void Stop() { playing = false; Report("Stop", clip); }

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }
    }
}
