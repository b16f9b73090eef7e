// Stand-in for Unity's Android Java bridge, not the real thing: this machine has no Java VM,
// so these types only exist for the code to compile; off Android the game never creates them.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { throw NoJava(); }

        protected AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { throw NoJava(); }

        public T Call<T>(string methodName, params object[] args) { throw NoJava(); }

        public void CallStatic(string methodName, params object[] args) { throw NoJava(); }

        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(); }

        public T GetStatic<T>(string fieldName) { throw NoJava(); }

        internal static Exception NoJava()
        {
            return new PlatformNotSupportedException("No Java VM: the Android bridge works on Android only.");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NoJava(); }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { throw AndroidJavaObject.NoJava(); }
    }
}
