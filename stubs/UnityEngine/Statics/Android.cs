// Stand-ins for the engine's Java bridge: there is no Java here, so fields read and calls return default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public T GetStatic<T>(string fieldName) { return default(T); }
    }
}
