// Stand-in for GameFramework's core (not the library): ReferencePool, event args, exception, JSON helper interface.
using System;
using System.Collections.Generic;

namespace GameFramework
{
    public interface IReference
    {
        void Clear();
    }

    /// <summary>Reuses instances by type: Acquire takes a released one or makes a new one, Release clears and keeps it.</summary>
    public static class ReferencePool
    {
        private static readonly Dictionary<Type, Stack<IReference>> s_Pools = new Dictionary<Type, Stack<IReference>>();

        public static T Acquire<T>() where T : class, IReference, new()
        {
            lock (s_Pools)
            {
                if (s_Pools.TryGetValue(typeof(T), out var pool) && pool.Count > 0) return (T)pool.Pop();
            }
            return new T();
        }

        public static void Release(IReference reference)
        {
            if (reference == null) throw new GameFrameworkException("Reference is invalid.");
            reference.Clear();
            lock (s_Pools)
            {
                if (!s_Pools.TryGetValue(reference.GetType(), out var pool)) s_Pools[reference.GetType()] = pool = new Stack<IReference>();
                if (!pool.Contains(reference)) pool.Push(reference);
            }
        }
    }

    public abstract class GameFrameworkEventArgs : EventArgs, IReference
    {
        public abstract void Clear();
    }

    public class GameFrameworkException : Exception
    {
        public GameFrameworkException(string message) : base(message) { }
    }
}

namespace GameFramework.Event
{
    public abstract class GameEventArgs : GameFrameworkEventArgs
    {
        public abstract int Id { get; }
    }
}

namespace GameFramework.Utility.Json
{
    public interface IJsonHelper
    {
        string ToJson(object obj);
        T ToObject<T>(string json);
        object ToObject(Type objectType, string json);
    }
}

namespace GameFramework.Download
{
    // The namespace is imported by src (ConfigExtension.cs, LocalizationExtension.cs) and used by nothing.
    internal static class DownloadNamespace { }
}
