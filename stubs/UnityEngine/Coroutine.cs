// Stand-in for Unity's coroutines (not the engine): Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction; nested IEnumerators run inside the same coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true (checked once a frame).</summary>
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        enum Wait { None, NextFrame, Seconds, EndOfFrame, Other }
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        int m_Frame;
        float m_Until;
        Coroutine m_WaitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Owner.m_Destroyed) { Stop(); return false; }
            switch (m_Wait)
            {
                case Wait.NextFrame: return !endOfFrame && Time.frameCount > m_Frame;
                case Wait.Seconds: return !endOfFrame && Time.time >= m_Until;
                case Wait.EndOfFrame: return endOfFrame;
                case Wait.Other: return m_WaitOn.m_Done;
                default: return false;
            }
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Advance()
        {
            m_Wait = Wait.None;
            while (!m_Done && m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_Done) return;
                if (!more) { m_Stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                    case Coroutine c: if (c.m_Done) continue; m_Wait = Wait.Other; m_WaitOn = c; return;
                    case IEnumerator e: m_Stack.Push(e); continue;
                    default: m_Wait = Wait.NextFrame; m_Frame = Time.frameCount; return;
                }
            }
            Stop();
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }
    }
}
