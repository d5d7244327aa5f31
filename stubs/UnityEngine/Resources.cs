// Stands in for Unity: Resources, reading assets from XML files in the folder Resources next to the program.
//
// Resources.Load("Classes/Fighter") reads Resources/Classes/Fighter.xml (paths are case-insensitive); one object a path.
// Root element: the C# type of a ScriptableObject (found by name across the loaded assemblies), or GameObject for a
// prefab. Attribute name = Object.name (default: the file name). Each child element sets the public or [SerializeField]
// field of that name; fields left out keep their defaults.
//   int/float/bool/string: plain text; enums by name ("A, B" for flags);
//   Vector2, Vector3, Rect, Color (r g b [a], 0..1), Color32 (0..255), RectOffset (left right top bottom): numbers;
//   arrays and List<T>: repeated <item> elements; other classes and structs: nested field elements
//   (type="Derived" picks a subclass);
//   a UnityEngine.Object: ref="path" (loaded through Resources; a component type takes that component of the prefab
//   at path; "path#Child/Grandchild" a child of the prefab; "#Child" or "#" an object inside the prefab being read).
//   A missing Texture is a blank Texture2D named after the path (attributes width, height; default 16x16);
//   a missing AudioClip is a silent clip named after the path lasting 60 s (attribute length).
// A prefab: <GameObject name="Dialog" [active="false"]> holds one element a component (by type name, its fields inside)
// and child <GameObject> elements. Prefabs are inactive templates (not in the scene, no Awake) until instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string> s_files;

        static Dictionary<string, string> Files
        {
            get
            {
                if (s_files != null) return s_files;
                s_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                {
                    foreach (string f in Directory.GetFiles(root, "*.xml", SearchOption.AllDirectories))
                    {
                        s_files[Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/')] = f;
                    }
                }
                return s_files;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance) { return As(Get(path), systemTypeInstance); }


        // Every asset in the folder path and its subfolders (or the asset at path), in path order.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = path.Trim('/');
            return Files.Keys.Where(k => k.Equals(path, StringComparison.OrdinalIgnoreCase) || path.Length == 0 || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
                .OrderBy(k => k, StringComparer.Ordinal).Select(k => As(Get(k), systemTypeInstance)).Where(o => o != null).ToArray();
        }

        static Object As(Object o, Type t)
        {
            if (o is GameObject go && typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return t.IsInstanceOfType(o) ? o : null;
        }

        static Object Get(string path)
        {
            path = path.Trim('/');
            if (s_cache.TryGetValue(path, out Object o)) return o;
            return Files.TryGetValue(path, out string file) ? new Reader(path).Read(XElement.Load(file)) : null;
        }

        sealed class Reader
        {
            readonly string m_path;
            GameObject m_root;
            readonly List<(object, XElement)> m_components = new List<(object, XElement)>();

            public Reader(string path) { m_path = path; }

            public Object Read(XElement e)
            {
                string kind = e.Name.LocalName;
                Object o;
                if (kind == "GameObject")
                {
                    o = m_root = Build(e, null);
                    s_cache[m_path] = o;
                    foreach (var (c, ce) in m_components) Fill(c, ce);
                    return o;
                }
                Type t = Player.FindType(kind);
                if (t == null) throw new InvalidDataException(m_path + ": no type " + kind);
                o = t == typeof(Texture2D) || t == typeof(AudioClip) ? Placeholder(t, e) : (Object)Activator.CreateInstance(t, true);
                o.m_name = (string)e.Attribute("name") ?? Path.GetFileName(m_path);
                s_cache[m_path] = o;
                Fill(o, e);
                if (o is ScriptableObject) { Player.Call(o, "Awake"); Player.Call(o, "OnEnable"); }
                return o;
            }

            GameObject Build(XElement e, Transform parent)
            {
                var go = new GameObject((string)e.Attribute("name") ?? Path.GetFileName(m_path), true);
                go.m_active = (string)e.Attribute("active") != "false";
                if (parent != null)
                {
                    go.m_transform.m_parent = parent;
                    parent.m_children.Add(go.m_transform);
                }
                var claimed = new List<Component>();
                foreach (XElement ce in e.Elements())
                {
                    if (ce.Name.LocalName == "GameObject") { Build(ce, go.m_transform); continue; }
                    Type t = Player.FindType(ce.Name.LocalName);
                    if (t == null) throw new InvalidDataException(m_path + ": no type " + ce.Name.LocalName);
                    Component c = go.m_components.FirstOrDefault(x => x.GetType() == t && !claimed.Contains(x)) ?? go.AddComponent(t);
                    claimed.Add(c);
                    m_components.Add((c, ce));
                }
                return go;
            }

            void Fill(object target, XElement e)
            {
                foreach (XElement fe in e.Elements())
                {
                    FieldInfo f = Field(target.GetType(), fe.Name.LocalName);
                    if (f == null) Debug.LogWarning(m_path + ": " + target.GetType().Name + " has no field " + fe.Name.LocalName);
                    else f.SetValue(target, Value(f.FieldType, fe, f.GetValue(target)));
                }
            }

            static FieldInfo Field(Type t, string name)
            {
                for (; t != null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
                }
                return null;
            }

            object Value(Type t, XElement e, object current)
            {
                string r = (string)e.Attribute("ref");
                if (r != null) return Ref(r, t, e);
                string s = e.Value.Trim();
                if (t == typeof(string)) return e.Value;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
                if (t.IsPrimitive) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                float[] n = t.Assembly == typeof(Rect).Assembly && t.IsValueType || t == typeof(RectOffset)
                    ? s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray() : null;
                if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
                if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
                if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
                if (t == typeof(Color32)) return new Color32((byte)n[0], (byte)n[1], (byte)n[2], n.Length > 3 ? (byte)n[3] : (byte)255);
                if (t == typeof(RectOffset)) return new RectOffset((int)n[0], (int)n[1], (int)n[2], (int)n[3]);
                if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    var items = e.Elements("item").Select(x => Value(et, x, null)).ToList();
                    if (!t.IsArray)
                    {
                        var l = (IList)Activator.CreateInstance(t);
                        foreach (object x in items) l.Add(x);
                        return l;
                    }
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; ++i) a.SetValue(items[i], i);
                    return a;
                }
                if (typeof(Object).IsAssignableFrom(t)) return null;
                string tn = (string)e.Attribute("type");
                Type nt = tn != null ? Player.FindType(tn) : t;
                object o = tn == null && current != null ? current : Activator.CreateInstance(nt, true);
                Fill(o, e);
                return o;
            }

            Object Ref(string r, Type t, XElement e)
            {
                int hash = r.IndexOf('#');
                string asset = hash < 0 ? r : r.Substring(0, hash), child = hash < 0 ? null : r.Substring(hash + 1);
                Object o = asset.Length == 0 ? m_root : Get(asset);
                // Unity's Resources.Load gives null for a missing path, but here a reference to a
                // missing Texture or AudioClip gets a placeholder, which is cached under that
                // path.
                if (o == null && asset.Length > 0 && (t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip)))
                {
                    o = Placeholder(t == typeof(AudioClip) ? t : typeof(Texture2D), e);
                    o.m_name = asset;
                    s_cache[asset] = o;
                }
                if (o is GameObject go)
                {
                    foreach (string part in (child ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries))
                    {
                        go = go?.m_transform.m_children.Select(x => x.m_gameObject).FirstOrDefault(x => x.m_name == part);
                    }
                    o = go == null ? null : As(go, t == typeof(Object) ? typeof(GameObject) : t);
                }
                if (o == null || !t.IsInstanceOfType(o)) { Debug.LogWarning(m_path + ": no " + t.Name + " at " + r); return null; }
                return o;
            }

            static Object Placeholder(Type t, XElement e)
            {
                if (t == typeof(AudioClip)) return new AudioClip { m_length = (float?)e.Attribute("length") ?? 60f };
                return new Texture2D((int?)e.Attribute("width") ?? 16, (int?)e.Attribute("height") ?? 16);
            }
        }
    }
}
