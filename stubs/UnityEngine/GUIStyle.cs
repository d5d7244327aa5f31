// Stands in for Unity: GUIStyle and GUISkin, measuring text with a fixed-width font (7 px a character, 14 px a line).
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.white;
        public Texture2D background;
    }

    [Serializable]
    public class GUIStyle
    {
        public const float CharWidth = 7f, LineHeight = 14f;

        public string name = "";
        public RectOffset border = new RectOffset(), padding = new RectOffset(), margin = new RectOffset();
        public GUIStyleState normal = new GUIStyleState();
        public bool wordWrap;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;

        public GUIStyle() { }

        public static GUIStyle none { get { return new GUIStyle(); } }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            border = Copy(other.border);
            padding = Copy(other.padding);
            margin = Copy(other.margin);
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            wordWrap = other.wordWrap;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
        }

        static RectOffset Copy(RectOffset o) { return new RectOffset(o.left, o.right, o.top, o.bottom); }

        static string[] Lines(GUIContent c) { return Regex.Replace(c.text ?? "", "</?(color|b|i|size)(=[^>]*)?>", "").Split('\n'); }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Lines(content);
            float w = lines.Max(l => l.Length) * CharWidth, h = lines.Length * LineHeight;
            if (content.image != null && string.IsNullOrEmpty(content.text)) { w = content.image.width; h = content.image.height; }
            return new Vector2(w + padding.horizontal, h + padding.vertical);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (!wordWrap) return CalcSize(content).y;
            int perLine = Math.Max(1, (int)((width - padding.horizontal) / CharWidth)), n = 0;
            foreach (string line in Lines(content))
            {
                int len = 0;
                n++;
                foreach (string word in line.Split(' '))
                {
                    if (len > 0 && len + 1 + word.Length > perLine) { n++; len = 0; }
                    len += (len > 0 ? 1 : 0) + word.Length;
                    while (len > perLine) { n++; len -= perLine; }
                }
            }
            return n * LineHeight + padding.vertical;
        }
    }

    public class GUISkin : ScriptableObject
    {
        internal static GUISkin s_default;
        public GUIStyle box = Style("box", 6, 4, TextAnchor.UpperCenter, false);
        public GUIStyle label = Style("label", 0, 2, TextAnchor.UpperLeft, true);
        public GUIStyle button = Style("button", 6, 4, TextAnchor.MiddleCenter, false);
        public GUIStyle toggle = Style("toggle", 4, 2, TextAnchor.UpperLeft, false);
        public GUIStyle textField = Style("textfield", 3, 3, TextAnchor.UpperLeft, false);
        public GUIStyle textArea = Style("textarea", 3, 3, TextAnchor.UpperLeft, true);
        public GUIStyle window = Style("window", 8, 8, TextAnchor.UpperCenter, false);
        public GUIStyle horizontalSlider = Style("horizontalslider", 3, 0, TextAnchor.UpperLeft, false);
        public GUIStyle horizontalScrollbar = Style("horizontalscrollbar", 3, 0, TextAnchor.UpperLeft, false);

        internal static GUISkin Default { get { return s_default ?? (s_default = CreateInstance<GUISkin>()); } }

        static GUIStyle Style(string name, int border, int padding, TextAnchor alignment, bool wrap)
        {
            return new GUIStyle
            {
                name = name,
                border = new RectOffset(border, border, border, border),
                padding = new RectOffset(padding, padding, padding, padding),
                alignment = alignment,
                wordWrap = wrap
            };
        }
    }
}
