// Stand-in for Unity's Android bridge and handheld calls (UnityEngine): there is no Android device; calls return defaults (an inert Java object where an object is asked for) and never throw.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        private static T None<T>()
        {
            // Asking for an AndroidJavaObject type gives a new inert one named after the C# type;
            // Unity returns what the Java call gives back.
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(typeof(T).Name);
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args) => None<T>();

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args) => None<T>();

        public T Get<T>(string fieldName) => None<T>();

        public void Set<T>(string fieldName, T val)
        {
        }

        public T GetStatic<T>(string fieldName) => None<T>();

        public override string ToString() => m_ClassName;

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

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit)
        {
            Debug.Log("[Handheld] PlayFullScreenMovie " + path + " (no screen: skipped)");
            return false;
        }

        public static bool PlayFullScreenMovie(string path) => PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full);

        /// <summary>
        /// Only logs; Unity's Vibrate vibrates handheld devices and writes no log.
        /// </summary>
        public static void Vibrate() => Debug.Log("[Handheld] Vibrate");
    }
}
