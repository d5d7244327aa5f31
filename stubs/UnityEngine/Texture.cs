// Stands in for Unity: Texture and Texture2D, pixels kept in memory (nothing is drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_pixels = new Color[width * height];
        }

        /// <summary>
        /// This always clamps and ignores wrapMode, whereas Unity repeats out-of-range coordinates
        /// when wrapMode is Repeat.
        /// </summary>
        int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }
        public void SetPixel(int x, int y, Color color) { m_pixels[Index(x, y)] = color; }
        public void Apply() { }
    }
}
