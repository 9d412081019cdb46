// Stand-in for the game engine's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI). There is no Java
// VM or Android device here: a Java object or class is created empty, a call does nothing, and a call or field that
// gives a value gives nothing (a Java object gives another empty object, anything else its default).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        internal AndroidJavaObject()
        {
        }

        private static T Nothing<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }

        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Nothing<ReturnType>(); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Nothing<ReturnType>(); }
        public FieldType Get<FieldType>(string fieldName) { return Nothing<FieldType>(); }
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) { return Nothing<FieldType>(); }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return -1;
        }
    }
}
