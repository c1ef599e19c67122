// Stand-in for Unity's UnityEngine.ScriptableObject: data objects outside the scene, made by CreateInstance
// (Awake and OnEnable run) or loaded from a Resources asset file.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(string className)
        {
            var t = Serializer.FindType(className);
            return t != null ? CreateInstance(t) : null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            World.SendScriptableObjectMessage(so, "Awake");
            World.SendScriptableObjectMessage(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
