// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject). There is no Android VM
// here: a handle can be made and followed to the objects it names, but every call that would run
// Java code throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string m_path;
        public AndroidJavaObject(string className, params object[] args) { m_path = className; }

        T Follow<T>(string member)
        {
            if (typeof(T) != typeof(AndroidJavaObject) && typeof(T) != typeof(AndroidJavaClass))
                throw new AndroidJavaException("No Android VM: " + m_path + "." + member);
            return (T)Activator.CreateInstance(typeof(T), m_path + "." + member, new object[0]);
        }

        public T GetStatic<T>(string fieldName) => Follow<T>(fieldName);
        public T Call<T>(string methodName, params object[] args) => Follow<T>(methodName + "()");
        public void Call(string methodName, params object[] args) => throw new AndroidJavaException("No Android VM: " + m_path + "." + methodName + "()");
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public AndroidJavaClass(string className, params object[] args) : base(className) { }
    }
}
