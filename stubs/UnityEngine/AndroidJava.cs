// Stand-in for Unity's Android bridge (AndroidJavaObject/Class/Proxy): there is no Java VM here, so each call is logged and answered empty.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;
        readonly object[] m_Args;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            m_Args = args;
            if (GetType() == typeof(AndroidJavaObject)) Debug.Log("AndroidJavaObject: new " + className + "(" + Args(args) + ")");
        }
        internal static string Args(object[] args) => args == null ? "" : string.Join(", ", args.Select(a => a == null ? "null" : a is string s ? "\"" + s + "\"" : a.ToString()));
        internal static T Empty<T>() => typeof(T) == typeof(string) ? (T)(object)"" : default(T);

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args)
        {
            object r;
            if (DraraVo.Native.DraraVoNativeAds.TryCall(m_ClassName, m_Args, methodName, args, out r)) return r is T t ? t : Empty<T>();
            Debug.Log("AndroidJavaObject: " + m_ClassName + "." + methodName + "(" + Args(args) + ")");
            return Empty<T>();
        }
        public T GetStatic<T>(string fieldName) { Debug.Log("AndroidJavaObject: " + m_ClassName + "." + fieldName); return Empty<T>(); }
        public void Dispose() { }
        public override string ToString() => m_ClassName;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;
        public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }
    }
}
