// Stands in for Unity: Input and Event, fed by the player's input queue (one event a frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector2 s_mouse;   // GUI coordinates, y down
        static readonly bool[] s_held = new bool[3], s_down = new bool[3], s_up = new bool[3];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_taps = new HashSet<KeyCode>();
        static float s_scroll;

        // Unity's convention: origin bottom-left, y up.
        public static Vector3 mousePosition { get { return new Vector3(s_mouse.x, Screen.height - s_mouse.y, 0f); } }
        /// <summary>
        /// Any button index outside 0 to 2 throws IndexOutOfRangeException here, so the stub knows
        /// three buttons only.
        /// </summary>
        public static bool GetMouseButton(int button) { return s_held[button]; }
        public static bool GetMouseButtonDown(int button) { return s_down[button]; }
        public static bool GetMouseButtonUp(int button) { return s_up[button]; }
        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        /// <summary>
        /// Any other axis name gives 0 in this stub, including Horizontal and Vertical. Unity
        /// throws an ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? s_scroll : 0f; }

        internal static void Reset()
        {
            s_mouse = Vector2.zero;
            for (int i = 0; i < 3; ++i) s_held[i] = false;
            s_keys.Clear();
            s_taps.Clear();
            BeginFrame(null);
        }

        internal static void BeginFrame(Event e)
        {
            for (int i = 0; i < 3; ++i) s_down[i] = s_up[i] = false;
            foreach (KeyCode k in s_taps) s_keys.Remove(k);
            s_taps.Clear();
            s_scroll = 0f;
            if (e == null) return;
            if (e.isMouse) s_mouse = e.m_pos;
            switch (e.type)
            {
                case EventType.MouseDown: s_held[e.button] = s_down[e.button] = true; break;
                case EventType.MouseUp: s_held[e.button] = false; s_up[e.button] = true; break;
                case EventType.ScrollWheel: s_scroll = -e.delta.y; break;
                case EventType.KeyDown:
                    s_keys.Add(e.keyCode);
                    if (e.m_typed) s_taps.Add(e.keyCode);
                    break;
                case EventType.KeyUp: s_keys.Remove(e.keyCode); break;
            }
        }

        internal static char CharOf(KeyCode k)
        {
            if (k >= KeyCode.A && k <= KeyCode.Z || k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 || k == KeyCode.Space) return (char)k;
            if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return (char)('0' + (k - KeyCode.Keypad0));
            return k == KeyCode.Return ? '\n' : '\0';
        }

        internal static KeyCode KeyOf(char ch)
        {
            if (ch == '\n') return KeyCode.Return;
            var k = (KeyCode)char.ToLowerInvariant(ch);
            return System.Enum.IsDefined(k) ? k : KeyCode.None;
        }
    }

    public sealed class Event
    {
        internal static Event s_current = new Event { type = EventType.Repaint };
        internal Vector2 m_pos;    // screen, y down
        internal bool m_typed;

        public EventType type;
        public int button;
        public int clickCount;
        public KeyCode keyCode;
        public char character;
        public Vector2 delta;

        /// <summary>
        /// This starts as a Repaint event rather than null, whereas Unity gives null outside OnGUI.
        /// </summary>
        public static Event current { get { return s_current; } }
        // In the coordinates of the current GUI group and GUI.matrix.
        public Vector2 mousePosition { get { return GUI.ToLocal(m_pos); } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

        public void Use()
        {
            if (type != EventType.Repaint && type != EventType.Layout) type = EventType.Used;
        }
    }
}
