// Stand-in for UnityGameFramework.Runtime.EventComponent (not the library): Fire queues and delivers on the next Update, FireNow at once; events go back to the ReferencePool.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<(object Sender, GameEventArgs Args)> m_Events = new Queue<(object, GameEventArgs)>();

        public bool Check(int id, EventHandler<GameEventArgs> handler)
        {
            return m_Handlers.TryGetValue(id, out var list) && list.Contains(handler);
        }

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handler == null) throw new GameFrameworkException("Event handler is invalid.");
            if (!m_Handlers.TryGetValue(id, out var list)) m_Handlers[id] = list = new List<EventHandler<GameEventArgs>>();
            if (list.Contains(handler)) throw new GameFrameworkException(string.Format("Event '{0}' is not allow duplicate handler.", id));
            list.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handler == null) throw new GameFrameworkException("Event handler is invalid.");
            if (!m_Handlers.TryGetValue(id, out var list) || !list.Remove(handler))
                throw new GameFrameworkException(string.Format("Event '{0}' not exists specified handler.", id));
        }

        /// <summary>Queues the event; it is delivered in the next Update of this component.</summary>
        public void Fire(object sender, GameEventArgs e)
        {
            if (e == null) throw new GameFrameworkException("Event is invalid.");
            m_Events.Enqueue((sender, e));
        }

        /// <summary>Delivers the event at once.</summary>
        public void FireNow(object sender, GameEventArgs e)
        {
            if (e == null) throw new GameFrameworkException("Event is invalid.");
            Handle(sender, e);
        }

        private void Update()
        {
            while (m_Events.Count > 0)
            {
                var ev = m_Events.Dequeue();
                Handle(ev.Sender, ev.Args);
            }
        }

        // An event with no handler is dropped; handlers unsubscribed during delivery are skipped.
        private void Handle(object sender, GameEventArgs e)
        {
            if (m_Handlers.TryGetValue(e.Id, out var list))
            {
                foreach (var handler in list.ToArray())
                {
                    if (list.Contains(handler)) handler(sender, e);
                }
            }
            ReferencePool.Release(e);
        }
    }
}
