// Stand-in for Unity's UnityEngine.AndroidJavaObject / AndroidJavaClass (not the engine's JNI bridge): the one Java class the game reaches, com.unity3d.player.UnityPlayer, gives the stand-in activity (Android.AndroidActivity).
using System;

namespace UnityEngine
{
    public partial class AndroidJavaObject
    {
        protected readonly string m_ClassName;

        protected AndroidJavaObject(string className) { m_ClassName = className; }

        /// <summary>Calls a Java method; an object with no stand-in behind it only says what was asked.</summary>
        public virtual void Call(string methodName, params object[] args)
            => Console.WriteLine("[android] " + m_ClassName + "." + methodName + " " + string.Join(" ", args ?? new object[0]));

        public virtual T GetStatic<T>(string fieldName) => default(T);
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public override T GetStatic<T>(string fieldName)
            => m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && global::Android.AndroidActivity.Current is T activity
                ? activity : default(T);
    }
}
