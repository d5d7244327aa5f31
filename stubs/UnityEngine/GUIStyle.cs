// Stands in for Unity: GUIStyle and GUISkin, measuring text with a fixed-width font (7 px a character, 14 px a line).
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyle
    {
        public const float CharWidth = 7f, LineHeight = 14f;

        public string name = "";
        public RectOffset border = new RectOffset(), padding = new RectOffset();
        public bool wordWrap;

        public GUIStyle() { }

        public static GUIStyle none { get { return new GUIStyle(); } }

        static string[] Lines(GUIContent c) { return Regex.Replace(c.text ?? "", "</?(color|b|i|size)(=[^>]*)?>", "").Split('\n'); }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Lines(content);
            float w = lines.Max(l => l.Length) * CharWidth, h = lines.Length * LineHeight;
            // When content has both text and an image, this stub measures only the text, unlike
            // Unity, whose CalcSize also makes room for the image.
            if (content.image != null && string.IsNullOrEmpty(content.text)) { w = content.image.width; h = content.image.height; }
            return new Vector2(w + padding.horizontal, h + padding.vertical);
        }
    }

    public class GUISkin : ScriptableObject
    {
        internal static GUISkin s_default;
        public GUIStyle box = Style("box", 6, 4, false);
        public GUIStyle label = Style("label", 0, 2, true);
        public GUIStyle button = Style("button", 6, 4, false);

        internal static GUISkin Default { get { return s_default ?? (s_default = CreateInstance<GUISkin>()); } }

        static GUIStyle Style(string name, int border, int padding, bool wrap)
        {
            return new GUIStyle
            {
                name = name,
                border = new RectOffset(border, border, border, border),
                padding = new RectOffset(padding, padding, padding, padding),
                wordWrap = wrap
            };
        }
    }
}
