// Part of the Unity engine stand-in: textures (pixels kept in memory, PNG through StbImageSharp/StbImageWriteSharp) and sprites.
using System;
using System.IO;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        readonly int w, h;
        public override int width => w;
        public override int height => h;

        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
            this.depth = depth;
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, Release frees the render texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public class Texture2D : Texture
    {
        // Row 0 is the bottom row, as in Unity.
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public override int width => w;
        public override int height => h;
        int w, h;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored here, and no mipmap levels are kept; in Unity, true gives the
        /// texture a full mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        void Resize(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative");
            w = width;
            h = height;
            pixels = new Color32[width * height];
            if (format == TextureFormat.RGB24) Array.Fill(pixels, new Color32(0, 0, 0, 255));
        }

        int Index(int x, int y)
        {
            if (w == 0 || h == 0) throw new InvalidOperationException("Texture has no pixels");
            bool clamp = wrapMode == TextureWrapMode.Clamp;
            x = clamp ? Mathf.Clamp(x, 0, w - 1) : ((x % w) + w) % w;
            y = clamp ? Mathf.Clamp(y, 0, h - 1) : ((y % h) + h) % h;
            return y * w + x;
        }

        Color32 Store(Color32 c)
        {
            if (format == TextureFormat.RGB24) c.a = 255;
            else if (format == TextureFormat.Alpha8) c = new Color32(255, 255, 255, c.a);
            return c;
        }

        static Color32 ToColor32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        static byte ToByte(float f) => (byte)Mathf.Round(Mathf.Clamp01(f) * 255f);
        static Color ToColor(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        public Color GetPixel(int x, int y) => ToColor(pixels[Index(x, y)]);
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = Store(ToColor32(color));

        public Color[] GetPixels()
        {
            var result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = ToColor(pixels[i]);
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            CheckCount(colors?.Length ?? -1, "SetPixels");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(ToColor32(colors[i]));
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            CheckCount(colors?.Length ?? -1, "SetPixels32");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
        }

        void CheckCount(int n, string what)
        {
            if (n != pixels.Length)
                throw new ArgumentException(what + " called with invalid number of pixels in the array (" + n + " for " + w + "x" + h + ")");
        }

        /// <summary>
        /// Empty in this stub, since the pixel array is the only copy. In Unity, Apply uploads the
        /// changed pixels to the GPU, and pixels set since the last Apply are not drawn until it
        /// runs.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Both flags are ignored here. In Unity, makeNoLongerReadable true frees the CPU copy,
        /// after which the pixels can no longer be read from script.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        // Nothing is ever rendered here, so the asked rectangle reads as blank (transparent black) pixels.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx >= 0 && ty >= 0 && tx < w && ty < h) pixels[ty * w + tx] = Store(new Color32(0, 0, 0, 0));
                }
        }

        public byte[] EncodeToPNG()
        {
            int comps = format == TextureFormat.RGB24 ? 3 : 4;
            var data = new byte[w * h * comps];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int o = (y * w + x) * comps;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                    if (comps == 4) data[o + 3] = c.a;
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, w, h,
                comps == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            var image = Decode(data);
            if (image == null) return false;
            if (format != TextureFormat.RGB24) format = TextureFormat.RGBA32;
            Resize(image.Width, image.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int o = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = Store(new Color32(image.Data[o], image.Data[o + 1], image.Data[o + 2], image.Data[o + 3]));
                }
            return true;
        }

        internal static StbImageSharp.ImageResult Decode(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            try { return StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        // In pixels from the rect's bottom-left corner, as Unity reports it.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture.name ?? ""
            };
        }

        // Local-space bounds: the rect in units around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                Vector2 min = new Vector2(-pivot.x / pixelsPerUnit, -pivot.y / pixelsPerUnit);
                return new Bounds(new Vector3(min.x + size.x / 2, min.y + size.y / 2, 0), new Vector3(size.x, size.y, 0));
            }
        }
    }
}
