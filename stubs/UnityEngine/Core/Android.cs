// Stand-in for the game engine's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI). There is no Java
// VM here: as the engine does off Android, creating a Java object or class fails with an exception.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw NoJava(className);
        }

        internal AndroidJavaObject()
        {
        }

        internal static Exception NoJava(string className)
        {
            return new UnityException("Java class " + className + " is not available: AndroidJavaObject is only supported on Android, this runs on " + Application.platform + ".");
        }

        public void Call(string methodName, params object[] args) { throw NoJava(methodName); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NoJava(methodName); }
        public void CallStatic(string methodName, params object[] args) { throw NoJava(methodName); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw NoJava(methodName); }
        public FieldType Get<FieldType>(string fieldName) { throw NoJava(fieldName); }
        public void Set<FieldType>(string fieldName, FieldType val) { throw NoJava(fieldName); }
        public FieldType GetStatic<FieldType>(string fieldName) { throw NoJava(fieldName); }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { throw NoJava(fieldName); }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw NoJava(className);
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return -1;
        }

        public static int DetachCurrentThread()
        {
            return -1;
        }
    }
}
