// Stands in for Unity: PlayerPrefs, kept in PlayerPrefs.xml in Application.persistentDataPath (written on each change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_data;

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

        static Dictionary<string, object> Data
        {
            get
            {
                if (s_data != null) return s_data;
                s_data = new Dictionary<string, object>();
                if (!System.IO.File.Exists(File)) return s_data;
                foreach (XElement e in XElement.Load(File).Elements())
                {
                    string v = e.Value, key = (string)e.Attribute("key");
                    s_data[key] = e.Name == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : e.Name == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
                return s_data;
            }
        }

        static T Get<T>(string key, T defaultValue) { return Data.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
        /// <summary>
        /// Each set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Data[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }

        public static void Save()
        {
            var root = new XElement("prefs", Data.Select(p => new XElement(p.Value is int ? "int" : p.Value is float ? "float" : "string",
                new XAttribute("key", p.Key), System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
            Directory.CreateDirectory(Application.persistentDataPath);
            root.Save(File);
        }
    }
}
