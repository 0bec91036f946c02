// Part of the engine's stand-in (UnityEngine): Texture, Texture2D (a pixel buffer with real PNG
// LoadImage/EncodeToPNG) and RenderTexture (nothing is rendered into it).
using System;

namespace UnityEngine
{
    // Unity's numbering; every format is held as 8-bit RGBA here.
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        public override int width { get { return m_Width; } set { throw new NotSupportedException("Texture2D.width can't be set; use Resize"); } }
        public override int height { get { return m_Height; } set { throw new NotSupportedException("Texture2D.height can't be set; use Resize"); } }

        // Pixels run left to right, bottom row first.
        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public Color[] GetPixels()
        {
            Color[] c = new Color[m_Pixels.Length];
            for (int i = 0; i < c.Length; i++) c[i] = m_Pixels[i];
            return c;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }

        // Uploading to the graphics card: nothing to do.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // The content is undefined afterwards in the engine; here it is transparent black.
        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            return true;
        }

        // Nothing is rendered, so the active render target holds only its clear colour (transparent black).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = destY; y < destY + h && y < m_Height; y++)
                for (int x = destX; x < destX + w && x < m_Width; x++)
                    if (x >= 0 && y >= 0) m_Pixels[y * m_Width + x] = new Color32(0, 0, 0, 0);
        }

        // PNG data replaces the texture (and its size); anything else is refused and leaves it as it was.
        public bool LoadImage(byte[] data)
        {
            Color32[] pixels;
            int w, h;
            if (!PngCodec.Decode(data, out pixels, out w, out h)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            return true;
        }

        public byte[] EncodeToPNG() { return PngCodec.Encode(m_Pixels, m_Width, m_Height); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }
    }
}
