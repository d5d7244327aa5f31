// Stands in for the Unity player: the scene, the frame loop, queued input and what the last frame drew.
// Used by the host example and the tests; game code does not call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameTime = 1f / 30f;

        // The host's scene loader: creates the root objects of the named scene.
        public static Action<string> SceneLoader;
        public static bool QuitRequested;
        // Exceptions thrown by game code inside messages and coroutines (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();
        // The controls the last frame drew, in the order their behaviours saw the event.
        public static IReadOnlyList<GUIControl> Controls { get { return s_controls; } }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_routines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> s_doomed = new List<(Object, float)>();
        internal static readonly Queue<Event> s_queue = new Queue<Event>();
        internal static List<GUIControl> s_controls = new List<GUIControl>(), s_recording = new List<GUIControl>();
        internal static string s_dataPath = Path.GetFullPath("PlayerData"), s_pendingLevel;
        internal static (int n, float value)? s_slider;

        // A fresh world: no objects, time 0, no input (loaded assets stay loaded); data folder = dataPath or ./PlayerData.
        public static void Reset(string dataPath = null)
        {
            foreach (GameObject go in s_objects) Kill(go);
            s_objects.Clear();
            s_toStart.Clear();
            s_routines.Clear();
            s_doomed.Clear();
            s_queue.Clear();
            s_controls = new List<GUIControl>();
            s_slider = null;
            s_pendingLevel = null;
            Exceptions.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Screen.Reset();
            PlayerPrefs.s_data = null;
            Random.seed = Environment.TickCount;
            AudioListener.volume = 1f;
            RenderSettings.fog = false;
            RenderSettings.ambientLight = Color.gray;
            s_dataPath = Path.GetFullPath(dataPath ?? "PlayerData");
            Directory.CreateDirectory(s_dataPath);
        }

        // Loads a scene now: destroys every object not kept by DontDestroyOnLoad, then calls the SceneLoader.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in s_objects.ToArray()) if (go.m_transform.m_parent == null && !go.m_keep) DestroyNow(go);
            if (SceneLoader == null) Debug.LogError("No scene loader for " + name);
            else SceneLoader(name);
            Reap();
        }

        public static void RunFrame(float deltaTime = FrameTime)
        {
            Time.Advance(deltaTime);
            Event e = s_queue.Count > 0 ? s_queue.Dequeue() : null;
            Input.BeginFrame(e);
            Event.s_current = GUI.EventFor(e);
            Reap();
            RunStarts();
            Each("Update");
            foreach (Coroutine c in s_routines.ToArray()) c.Tick();
            s_routines.RemoveAll(c => c.m_done);
            Each("LateUpdate");
            Reap();
            GUI.Pass(e);
            Reap();
            if (s_pendingLevel != null)
            {
                string level = s_pendingLevel;
                s_pendingLevel = null;
                LoadScene(level);
            }
        }

        // Runs frames at 30 a second.
        public static void RunFor(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); n > 0; --n) RunFrame();
        }

        // Input: each call queues events, runs a frame for each (one event a frame), then one more frame
        // so that Controls shows the result. Positions are screen coordinates, y down (GUI convention).
        public static void MouseDown(Vector2 guiPos, int button = 0) { Queue(EventType.MouseDown, guiPos, button, 1); Flush(); }
        public static void MouseUp(Vector2 guiPos, int button = 0) { Queue(EventType.MouseUp, guiPos, button, 1); Flush(); }

        public static void Click(Vector2 guiPos, int button = 0)
        {
            Queue(EventType.MouseDown, guiPos, button, 1);
            Queue(EventType.MouseUp, guiPos, button, 1);
            Flush();
        }

        public static void DoubleClick(Vector2 guiPos, int button = 0)
        {
            for (int i = 1; i <= 2; ++i)
            {
                Queue(EventType.MouseDown, guiPos, button, i);
                Queue(EventType.MouseUp, guiPos, button, i);
            }
            Flush();
        }

        public static void Hover(Vector2 guiPos) { Queue(EventType.MouseMove, guiPos, 0, 0); Flush(); }

        // Positive delta scrolls up (Input.GetAxis("Mouse ScrollWheel") > 0; Event.delta.y < 0).
        public static void MouseWheel(float delta)
        {
            Event e = Queue(EventType.ScrollWheel, Input.s_mouse, 0, 0);
            e.delta = new Vector2(0f, -delta);
            Flush();
        }


        public static void Key(KeyCode key)
        {
            QueueKey(EventType.KeyDown, key, Input.CharOf(key));
            QueueKey(EventType.KeyUp, key, '\0');
            Flush();
        }

        // Types characters, one a frame; typed text goes to the focused text control, else to the last one drawn.
        public static void Type(string text)
        {
            foreach (char ch in text) QueueKey(EventType.KeyDown, Input.KeyOf(ch), ch).m_typed = true;
            Flush();
        }

        // The nth control (1-based) whose text or tooltip is text (case-insensitive, outer spaces ignored), else the nth starting with it.
        public static GUIControl Find(string text, int n = 1)
        {
            Func<string, bool> exact = s => string.Equals(s?.Trim(), text, StringComparison.OrdinalIgnoreCase);
            Func<string, bool> prefix = s => !string.IsNullOrEmpty(s) && s.TrimStart().StartsWith(text, StringComparison.OrdinalIgnoreCase);
            return s_controls.Where(c => exact(c.Text) || exact(c.Tooltip)).ElementAtOrDefault(n - 1)
                ?? s_controls.Where(c => prefix(c.Text) || prefix(c.Tooltip)).ElementAtOrDefault(n - 1);
        }

        public static void ClickControl(GUIControl control, int button = 0) { Click(control.Rect.center, button); }

        // The nth (1-based) slider or scrollbar of the next frame returns value (clamped as the control clamps).
        public static void SetSlider(int n, float value)
        {
            s_slider = (n, value);
            RunFrame();
            s_slider = null;
            RunFrame();
        }

        static Event Queue(EventType type, Vector2 pos, int button, int clicks)
        {
            var e = new Event { type = type, m_pos = pos, button = button, clickCount = clicks };
            s_queue.Enqueue(e);
            return e;
        }

        static Event QueueKey(EventType type, KeyCode key, char ch)
        {
            Event e = Queue(type, Input.s_mouse, 0, 0);
            e.keyCode = key;
            e.character = ch;
            return e;
        }

        static void Flush()
        {
            while (s_queue.Count > 0) RunFrame();
            RunFrame();
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; ++guard)
            {
                s_toStart.RemoveAll(m => m.m_destroyed);
                MonoBehaviour[] ready = s_toStart.Where(m => m.m_enabled && m.m_gameObject.activeInHierarchy).ToArray();
                if (ready.Length == 0) return;
                foreach (MonoBehaviour m in ready)
                {
                    s_toStart.RemoveAll(x => ReferenceEquals(x, m));
                    m.m_started = true;
                    Call(m, "Start");
                }
            }
        }

        // The started, enabled behaviours of active objects, in creation order.
        internal static List<MonoBehaviour> Live()
        {
            var l = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components) if (c is MonoBehaviour m && m.m_enabled && m.m_started) l.Add(m);
            }
            return l;
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour m in Live())
            {
                if (!m.m_destroyed && m.m_enabled && m.m_gameObject.activeInHierarchy) Call(m, message);
            }
        }

        static void Reap()
        {
            while (true)
            {
                int i = s_doomed.FindIndex(d => d.time <= Time.time + 1e-4f);
                if (i < 0) return;
                Object o = s_doomed[i].obj;
                s_doomed.RemoveAt(i);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Activate(go, false);
                Bury(go);
                Transform p = go.m_transform.m_parent;
                if (p != null) p.m_children.RemoveAll(t => ReferenceEquals(t, go.m_transform));
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component"); return; }
                if (c.m_awake && c is Behaviour b && b.m_enabled && c.m_gameObject.activeInHierarchy) Call(c, "OnDisable");
                if (c.m_awake) Call(c, "OnDestroy");
                c.m_gameObject.m_components.RemoveAll(x => ReferenceEquals(x, c));
                c.m_destroyed = true;
            }
            else
            {
                if (o is ScriptableObject) { Call(o, "OnDisable"); Call(o, "OnDestroy"); }
                o.m_destroyed = true;
            }
        }

        static void Bury(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) if (c.m_awake) Call(c, "OnDestroy");
            foreach (Transform ch in go.m_transform.m_children.ToArray()) Bury(ch.m_gameObject);
            Kill(go);
            s_objects.RemoveAll(x => ReferenceEquals(x, go));
        }

        static void Kill(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
        }

        // Awake/OnEnable (on) or OnDisable (off) down an object that became active or inactive.
        internal static void Activate(GameObject go, bool on)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (go.activeInHierarchy != on) return;
                if (c.m_destroyed) continue;
                if (on && !c.m_awake) Wake(c);
                else if (c.m_awake && c is Behaviour b && b.m_enabled) Call(c, on ? "OnEnable" : "OnDisable");
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray()) if (ch.m_gameObject.m_active) Activate(ch.m_gameObject, on);
        }

        internal static void Wake(Component c)
        {
            c.m_awake = true;
            if (!(c is MonoBehaviour m)) return;
            Call(m, "Awake");
            if (m.m_enabled && !m.m_destroyed && m.m_gameObject.activeInHierarchy) Call(m, "OnEnable");
            s_toStart.Add(m);
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

        // A method of the game's classes by name, private or not, on the type or its bases.
        internal static MethodInfo Method(Type type, string name, bool oneArg = false)
        {
            if (s_methods.TryGetValue((type, name, oneArg), out MethodInfo found)) return found;
            const BindingFlags all = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; found == null && t != null && t.Assembly != typeof(Player).Assembly; t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(all).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                found = ms.FirstOrDefault(m => m.GetParameters().Length == (oneArg ? 1 : 0)) ?? ms.FirstOrDefault();
            }
            return s_methods[(type, name, oneArg)] = found;
        }

        // Calls a message; one that returns an IEnumerator (IEnumerator Start()) runs as a coroutine.
        internal static bool Call(object target, string name)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return false;
            object r = Invoke(m, target, m.GetParameters().Length == 1 ? new object[1] : null);
            if (r is IEnumerator routine && target is MonoBehaviour mb) Coroutine.Start(mb, routine, name);
            return true;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
        }

        internal static void Fail(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // A message to every behaviour of the object that has the method (enabled or not).
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool got = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = Method(c.GetType(), name, arg != null);
                if (m == null) continue;
                got = true;
                Invoke(m, c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            return got;
        }

        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // A type by name (full name first, then short name) across the loaded assemblies.
        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type t)) return t;
            for (int pass = 0; pass < 2 && t == null; ++pass)
            {
                Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
                t = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
                    ?? typeof(Player).Assembly.GetType("UnityEngine." + name)
                    ?? asms.Where(a => !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
                           .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                           .FirstOrDefault(x => x.Name == name);
                if (t == null && pass == 0)
                {
                    foreach (Assembly a in asms.ToArray())
                    {
                        foreach (AssemblyName r in a.GetReferencedAssemblies()) { try { Assembly.Load(r); } catch (Exception) { } }
                    }
                }
            }
            if (t != null) s_types[name] = t;
            return t;
        }
    }
}
