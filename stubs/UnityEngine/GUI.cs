// Stands in for Unity: immediate-mode GUI. Nothing is drawn: each control is recorded (Player.Controls)
// and answers the frame's event as Unity's does: a press a control takes makes it the hot control, and
// the release belongs to it alone.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum GUIControlKind { Label, Box, Button, RepeatButton, Toggle, TextArea, HorizontalSlider, HorizontalScrollbar, DrawTexture, DrawTextureWithTexCoords }

    // A control drawn in a frame. Rect is in screen coordinates (y down), after groups and GUI.matrix.
    public sealed class GUIControl
    {
        public GUIControlKind Kind;
        public Rect Rect;
        public string Text, Tooltip, TextureName;
        public Rect UV;
        public float Value;
        public bool Enabled;

        public override string ToString() { return Kind + " \"" + Text + "\" " + Rect; }
    }

    public static class GUI
    {
        public static Color color, contentColor, backgroundColor;
        public static bool enabled, changed;
        public static int depth;
        public static Matrix4x4 matrix;
        static GUISkin s_skin;
        static readonly Stack<Vector2> s_groups = new Stack<Vector2>();
        static Vector2 s_offset;
        static MonoBehaviour s_owner;
        static int s_textIndex, s_sliderIndex, s_owners;
        static (MonoBehaviour, int)? s_focus, s_lastText, s_lastTextNow;

        public static GUISkin skin { get { return s_skin ?? (s_skin = GUISkin.Default); } set { s_skin = value; } }

        static GUI() { Reset(); }

        internal static void Reset()
        {
            GUISkin.s_default = null;
            s_focus = s_lastText = null;
            GUIUtility.hotControl = 0;
            Event.s_current = new Event { type = EventType.Repaint };
            Begin(null);
            depth = 0;
        }

        static void Begin(MonoBehaviour owner)
        {
            s_owner = owner;
            color = contentColor = backgroundColor = Color.white;
            enabled = true;
            changed = false;
            matrix = Matrix4x4.identity;
            s_skin = null;
            s_groups.Clear();
            s_offset = Vector2.zero;
            s_textIndex = 0;
            depth = owner == null ? 0 : owner.m_guiDepth;
            if (owner != null && owner.m_guiId == 0) owner.m_guiId = ++s_owners;
            GUIUtility.s_next = owner == null ? 0 : owner.m_guiId << 12;
        }

        // The event the GUI pass sees: a mouse move is a drag while a button is held, else a repaint.
        internal static Event EventFor(Event e)
        {
            if (e == null || e.type == EventType.MouseMove && !Input.GetMouseButton(0)) return new Event { type = EventType.Repaint, m_pos = Input.s_mouse };
            if (e.type == EventType.MouseMove) e.type = EventType.MouseDrag;
            return e;
        }

        // One OnGUI pass: behaviours with a lower GUI.depth (set in their last OnGUI) go first; of equal
        // depth, the one made later (drawn on top) goes first. A release frees the hot control even when
        // the control that took the press is gone.
        internal static void Pass(Event e)
        {
            Player.s_recording = new List<GUIControl>();
            if (e != null && e.type == EventType.MouseDown) s_focus = null;
            s_sliderIndex = 0;
            s_lastTextNow = null;
            List<MonoBehaviour> live = Player.Live().Where(m => Player.Method(m.GetType(), "OnGUI") != null).ToList();
            foreach (MonoBehaviour m in live.Select((m, i) => (m, i)).OrderBy(x => x.m.m_guiDepth).ThenByDescending(x => x.i).Select(x => x.m).ToList())
            {
                if (m.m_destroyed || !m.m_enabled || !m.m_gameObject.activeInHierarchy) continue;
                Begin(m);
                Player.Call(m, "OnGUI");
                m.m_guiDepth = depth;
            }
            Begin(null);
            if (e != null && e.type == EventType.MouseUp) GUIUtility.hotControl = 0;
            s_lastText = s_lastTextNow;
            Player.s_controls = Player.s_recording;
        }

        internal static Vector2 ToLocal(Vector2 screen) { return (Vector2)matrix.inverse.MultiplyPoint3x4(screen) - s_offset; }
        internal static Vector2 ToScreen(Vector2 local) { return matrix.MultiplyPoint3x4(local + s_offset); }

        static Rect ScreenRect(Rect r)
        {
            Vector2 a = ToScreen(new Vector2(r.x, r.y)), b = ToScreen(new Vector2(r.xMax, r.yMax));
            return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
        }

        static readonly Regex s_tags = new Regex("</?(color|b|i|size)(=[^>]*)?>");

        static GUIControl Record(GUIControlKind kind, Rect r, GUIContent c)
        {
            var g = new GUIControl { Kind = kind, Rect = ScreenRect(r), Enabled = enabled };
            if (c != null)
            {
                g.Text = c.text == null ? null : s_tags.Replace(c.text, "");
                g.Tooltip = c.tooltip;
                g.TextureName = c.image?.name;
            }
            Player.s_recording.Add(g);
            return g;
        }

        static bool Inside(Rect r) { return r.Contains(Event.current.mousePosition); }

        static bool Is(EventType t) { return enabled && Event.current.type == t; }

        public static void BeginGroup(Rect position)
        {
            s_groups.Push(s_offset);
            s_offset += position.position;
        }

        public static void EndGroup() { if (s_groups.Count > 0) s_offset = s_groups.Pop(); }

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text)); }
        public static void Label(Rect position, GUIContent content) { Record(GUIControlKind.Label, position, content); }

        public static void Box(Rect position, string text) { Box(position, new GUIContent(text)); }
        public static void Box(Rect position, GUIContent content) { Record(GUIControlKind.Box, position, content); }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text)); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Button(position, content); }
        public static bool Button(Rect position, GUIContent content) { return DoButton(position, content, GUIControlKind.Button); }

        public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style) { return RepeatButton(position, content); }
        public static bool RepeatButton(Rect position, GUIContent content) { return DoButton(position, content, GUIControlKind.RepeatButton); }

        // A press inside takes the button; it is true on the release inside it (a repeat button also in
        // every other frame while it is held with the mouse inside).
        static bool DoButton(Rect r, GUIContent content, GUIControlKind kind)
        {
            Record(kind, r, content);
            int id = GUIUtility.GetControlID(FocusType.Passive);
            return Press(id, r) || kind == GUIControlKind.RepeatButton && GUIUtility.hotControl == id && Event.current.type == EventType.Repaint && Inside(r);
        }

        // A press inside makes control id hot (the event used); true for its release, which it uses.
        static bool Press(int id, Rect r)
        {
            Event e = Event.current;
            if (Is(EventType.MouseDown) && Inside(r))
            {
                GUIUtility.hotControl = id;
                e.Use();
            }
            else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
            {
                GUIUtility.hotControl = 0;
                e.Use();
                return Inside(r);
            }
            return false;
        }

        public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text)); }
        public static bool Toggle(Rect position, bool value, GUIContent content)
        {
            GUIControl g = Record(GUIControlKind.Toggle, position, content);
            if (Press(GUIUtility.GetControlID(FocusType.Passive), position)) { value = !value; changed = true; }
            g.Value = value ? 1f : 0f;
            return value;
        }

        public static string TextArea(Rect position, string text) { return DoText(position, text); }

        // A text control takes keys when focused (a mouse-down inside it); typed text (Player.Type)
        // goes to the last text control of the previous frame when none is focused.
        static string DoText(Rect r, string text)
        {
            text = text ?? "";
            var id = (s_owner, s_textIndex++);
            Event e = Event.current;
            if (Is(EventType.MouseDown) && Inside(r)) s_focus = id;
            Press(GUIUtility.GetControlID(FocusType.Keyboard), r);
            bool focused = s_focus == null ? e.m_typed && Same(s_lastText, id) : Same(s_focus, id);
            if (focused && Is(EventType.KeyDown))
            {
                if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
                else if (e.character != '\0') text += e.character;
                changed = true;
                e.Use();
            }
            s_lastTextNow = id;
            Record(GUIControlKind.TextArea, r, new GUIContent(text));
            return text;
        }

        static bool Same((MonoBehaviour, int)? a, (MonoBehaviour, int) b) { return a != null && ReferenceEquals(a.Value.Item1, b.Item1) && a.Value.Item2 == b.Item2; }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return DoSlider(position, value, 0f, leftValue, rightValue, GUIControlKind.HorizontalSlider);
        }

        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue)
        {
            return DoSlider(position, value, size, leftValue, rightValue, GUIControlKind.HorizontalScrollbar);
        }

        // Takes the mouse x on a mouse-down inside it and on drags while hot (or Player.SetSlider's value); a scrollbar clamps to [left, right - size].
        static float DoSlider(Rect r, float value, float size, float left, float right, GUIControlKind kind)
        {
            GUIControl g = Record(kind, r, null);
            Event e = Event.current;
            int n = ++s_sliderIndex, id = GUIUtility.GetControlID(FocusType.Passive);
            if (enabled && Player.s_slider != null && Player.s_slider.Value.n == n)
            {
                value = Player.s_slider.Value.value;
                changed = true;
            }
            else if (Is(EventType.MouseDown) && Inside(r) || Is(EventType.MouseDrag) && GUIUtility.hotControl == id)
            {
                value = left + (e.mousePosition.x - r.x) / r.width * (right - left) - size / 2f;
                changed = true;
                GUIUtility.hotControl = id;
                e.Use();
            }
            else Press(id, r);
            float lo = Mathf.Min(left, right), hi = Mathf.Max(lo, Mathf.Max(left, right) - size);
            g.Value = value = Mathf.Clamp(value, lo, hi);
            return value;
        }

        public static void DrawTexture(Rect position, Texture image) { Record(GUIControlKind.DrawTexture, position, new GUIContent(image)).UV = new Rect(0f, 0f, 1f, 1f); }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { Record(GUIControlKind.DrawTextureWithTexCoords, position, new GUIContent(image)).UV = texCoords; }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { DrawTextureWithTexCoords(position, image, texCoords); }
    }

    public enum FocusType { Native, Keyboard, Passive }

    public static class GUIUtility
    {
        internal static int s_next;

        // The control that took the mouse press (0: none); set back to 0 by the release.
        public static int hotControl;

        // The next control id of the current OnGUI, the same for the same control in every event.
        public static int GetControlID(FocusType focus) { return ++s_next; }
    }

    public class GUIContent
    {
        public string text, tooltip;
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
    }
}
