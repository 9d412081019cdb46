// Stand-in for the game engine's UnityEngine.ScriptableObject: a data object that is not on a GameObject.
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
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineState.CallScriptableMessage(so, "Awake");
            EngineState.CallScriptableMessage(so, "OnEnable");
            return so;
        }
    }
}
