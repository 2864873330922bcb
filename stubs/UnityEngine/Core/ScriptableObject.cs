// Stand-in for Unity's UnityEngine.ScriptableObject (data objects made with CreateInstance).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type throws here, while Unity logs a message and returns null.
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.OnScriptableObjectCreated(so);
            return so;
        }
    }
}
