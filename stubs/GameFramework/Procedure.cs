// Stand-in for GameFramework.Fsm, GameFramework.Procedure and UnityGameFramework.Runtime.ProcedureComponent (not the library): the procedures as states of one FSM.
using System;
using System.Collections;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;

namespace GameFramework.Fsm
{
    public interface IFsm<T> where T : class
    {
        T Owner { get; }
        FsmState<T> CurrentState { get; }
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnInit(IFsm<T> fsm) { }
        protected internal virtual void OnEnter(IFsm<T> fsm) { }
        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds) { }
        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown) { }
        protected internal virtual void OnDestroy(IFsm<T> fsm) { }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ChangeState(fsm, typeof(TState));
        }

        protected void ChangeState(IFsm<T> fsm, Type stateType)
        {
            ((Fsm<T>)fsm).ChangeState(stateType);
        }
    }

    internal sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly List<FsmState<T>> m_States;

        public Fsm(T owner, IEnumerable<FsmState<T>> states)
        {
            Owner = owner;
            // Two states of one type are both kept and Get finds the first; the library refuses a
            // duplicate state type when it makes the FSM.
            m_States = new List<FsmState<T>>(states);
            foreach (var state in m_States) state.OnInit(this);
        }

        public T Owner { get; }
        public FsmState<T> CurrentState { get; private set; }

        private FsmState<T> Get(Type stateType)
        {
            return m_States.Find(s => s.GetType() == stateType)
                ?? throw new GameFrameworkException(string.Format("FSM can not find state '{0}'.", stateType.FullName));
        }

        public void Start(Type stateType)
        {
            CurrentState = Get(stateType);
            CurrentState.OnEnter(this);
        }

        public void ChangeState(Type stateType)
        {
            FsmState<T> next = Get(stateType);
            CurrentState?.OnLeave(this, false);
            CurrentState = next;
            next.OnEnter(this);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            CurrentState?.OnUpdate(this, elapseSeconds, realElapseSeconds);
        }

        public void Shutdown()
        {
            CurrentState?.OnLeave(this, true);
            CurrentState = null;
            foreach (var state in m_States) state.OnDestroy(this);
            m_States.Clear();
        }
    }
}

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// The scene names the procedures by full type name (AvailableProcedureTypeNames) and the entrance one
    /// (EntranceProcedureTypeName). In Start they are created and initialised; the entrance procedure is
    /// entered at the end of that first frame (after every Start), then updated every frame.
    /// </summary>
    public sealed class ProcedureComponent : GameFrameworkComponent, IProcedureManager
    {
        public string[] AvailableProcedureTypeNames = new string[0];
        public string EntranceProcedureTypeName;

        private Fsm<IProcedureManager> m_Fsm;
        private bool m_Started;

        public ProcedureBase CurrentProcedure => m_Fsm?.CurrentState as ProcedureBase;

        private void Start()
        {
            var procedures = new List<FsmState<IProcedureManager>>();
            Type entrance = null;
            foreach (string typeName in AvailableProcedureTypeNames)
            {
                // A missing type or entrance throws here; the library's component logs the error
                // and stops its start-up coroutine instead.
                Type type = FindType(typeName) ?? throw new GameFrameworkException(string.Format("Can not find procedure type '{0}'.", typeName));
                procedures.Add((ProcedureBase)Activator.CreateInstance(type));
                if (typeName == EntranceProcedureTypeName) entrance = type;
            }
            if (entrance == null) throw new GameFrameworkException("Entrance procedure is invalid.");
            m_Fsm = new Fsm<IProcedureManager>(this, procedures);
            StartCoroutine(EnterAtEndOfFrame(entrance));
        }

        private IEnumerator EnterAtEndOfFrame(Type entrance)
        {
            yield return new WaitForEndOfFrame();
            m_Started = true;
            m_Fsm.Start(entrance);
        }

        private void Update()
        {
            if (m_Started) m_Fsm.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        protected override void OnDestroy()
        {
            if (m_Started) m_Fsm.Shutdown();
            m_Started = false;
            base.OnDestroy();
        }

        private static Type FindType(string typeName)
        {
            // Only the game's own load context: a test may hold other copies of the game's assemblies.
            foreach (var assembly in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(ProcedureComponent).Assembly).Assemblies)
            {
                Type type = assembly.GetType(typeName);
                if (type != null && typeof(ProcedureBase).IsAssignableFrom(type)) return type;
            }
            return null;
        }
    }
}
