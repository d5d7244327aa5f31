// Stands in for Unity: ScriptableObject (data assets; see Resources for loading them).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Player.Call(so, "Awake");
            Player.Call(so, "OnEnable");
            return so;
        }
    }
}
