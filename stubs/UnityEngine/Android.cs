// Stand-in for Unity's Android Java bridge classes, only so that the Android bridge compiles: this
// platform has no Java VM, so making a Java object fails as it does off Android.
using System;

namespace UnityEngine
{
    /// <summary>
    /// No fields here; Unity's jvalue holds one value of any JNI type.
    /// </summary>
    public struct jvalue
    {
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new NotSupportedException("No Java VM on this platform: " + className);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            throw new NotSupportedException();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw new NotSupportedException();
        }

        public void Call(string methodName, params object[] args)
        {
            throw new NotSupportedException();
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw new NotSupportedException();
        }

        public IntPtr GetRawClass()
        {
            throw new NotSupportedException();
        }

        public IntPtr GetRawObject()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empty, as no Java object is ever held; Unity's Dispose releases the object's JNI
        /// reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            throw new NotSupportedException();
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            throw new NotSupportedException();
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            throw new NotSupportedException();
        }
    }
}
