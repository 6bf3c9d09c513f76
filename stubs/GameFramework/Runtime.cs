// Stand-in for UnityGameFramework.Runtime's core (not the library): component registry GameEntry, GameFrameworkComponent, Log, extension methods, BaseComponent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>The registry of the framework components; each registers itself in Awake.</summary>
    public static class GameEntry
    {
        private static readonly List<GameFrameworkComponent> s_Components = new List<GameFrameworkComponent>();

        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            return (T)GetComponent(typeof(T));
        }

        public static GameFrameworkComponent GetComponent(Type type)
        {
            s_Components.RemoveAll(c => c == null);
            // Any component assignable to the type matches, so asking for a base type can return a
            // subclass; the library's GameEntry compares the exact type.
            return s_Components.Find(c => type.IsInstanceOfType(c));
        }

        // A component of the same type registered before (e.g. by an earlier scene in the same process) is replaced.
        internal static void RegisterComponent(GameFrameworkComponent component)
        {
            s_Components.RemoveAll(c => c == null || c.GetType() == component.GetType());
            s_Components.Add(component);
        }

        internal static void UnregisterComponent(GameFrameworkComponent component)
        {
            s_Components.Remove(component);
        }
    }

    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        protected virtual void Awake()
        {
            GameEntry.RegisterComponent(this);
        }

        protected virtual void OnDestroy()
        {
            GameEntry.UnregisterComponent(this);
        }
    }

    public static class Log
    {
        private static string F(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);
        public static void Debug(string format, params object[] args) => UnityEngine.Debug.Log(F(format, args));
        public static void Info(string format, params object[] args) => UnityEngine.Debug.Log(F(format, args));
        public static void Warning(string format, params object[] args) => UnityEngine.Debug.LogWarning(F(format, args));
        public static void Error(string format, params object[] args) => UnityEngine.Debug.LogError(F(format, args));
        public static void Fatal(string format, params object[] args) => UnityEngine.Debug.LogError(F(format, args));
    }

    public static class UnityExtension
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static void SetLocalPositionX(this Transform transform, float newValue)
        {
            Vector3 v = transform.localPosition;
            v.x = newValue;
            transform.localPosition = v;
        }

        public static void SetLocalPositionY(this Transform transform, float newValue)
        {
            Vector3 v = transform.localPosition;
            v.y = newValue;
            transform.localPosition = v;
        }
    }

    /// <summary>Frame rate and game speed (Time.timeScale); pausing sets the speed to 0 and resuming restores it.</summary>
    public sealed class BaseComponent : GameFrameworkComponent
    {
        private float m_GameSpeedBeforePause = 1f;

        /// <summary>
        /// The value is only stored: setting it does not change Application.targetFrameRate, as the
        /// library's BaseComponent does.
        /// </summary>
        public int FrameRate { get; set; } = 30;

        public float GameSpeed
        {
            get => Time.timeScale;
            set => Time.timeScale = value >= 0f ? value : 0f;
        }

        public bool IsGamePaused => GameSpeed <= 0f;

        public void PauseGame()
        {
            if (IsGamePaused) return;
            m_GameSpeedBeforePause = GameSpeed;
            GameSpeed = 0f;
        }

        public void ResumeGame()
        {
            if (!IsGamePaused) return;
            GameSpeed = m_GameSpeedBeforePause;
        }
    }
}
