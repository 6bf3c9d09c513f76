// Stand-in for Unity's UnityEngine.Events (not the engine): UnityAction, UnityEvent and UnityEvent<T> with runtime listeners and persistent calls (set by prefabs) that Invoke runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call set in a prefab: a method on a target object with one optional fixed argument.</summary>
    public sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;          // null: no fixed argument (an event argument is passed if the method takes one)

        internal void Invoke(object[] eventArgs)
        {
            if (!target) return;
            MethodInfo best = null;
            for (var t = target.GetType(); t != null && best == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    int n = m.GetParameters().Length;
                    if (argument != null ? n == 1 : n == 0 || n == eventArgs.Length) { best = m; break; }
                }
            if (best == null) { Debug.LogError("Persistent call " + target.GetType().Name + "." + methodName + " not found"); return; }
            var ps = best.GetParameters();
            object[] args = ps.Length == 0 ? null : argument != null ? new[] { Convert(argument, ps[0].ParameterType) } : eventArgs;
            best.Invoke(target, args);
        }

        internal static object Convert(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }

    public abstract partial class UnityEventBase
    {
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        internal List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].methodName;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;
        public void RemoveAllListeners() => m_Listeners.Clear();
        internal void AddPersistentCall(PersistentCall call) => m_PersistentCalls.Add(call);

        /// <summary>Runs the persistent calls (Invoke runs them before the runtime listeners, as Unity does); exceptions go to the caller.</summary>
        protected void InvokePersistent(object[] args)
        {
            foreach (var p in m_PersistentCalls.ToArray())
                try { p.Invoke(args); }
                catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);
        public void Invoke() { InvokePersistent(new object[0]); foreach (var l in m_Listeners.ToArray()) ((UnityAction)l)(); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (var l in m_Listeners.ToArray()) ((UnityAction<T0>)l)(arg0); }
    }
}
