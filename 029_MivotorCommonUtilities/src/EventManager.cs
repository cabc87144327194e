using System;
using System.Collections.Generic;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the handlers of one event; raising calls each of them, and a handler that throws does
    /// not keep the others from being called.
    /// </summary>
    public class EventManager : SafeEventManager<EventHandler, EventArgs>
    {
        private readonly object m_Sync = new object();
        private readonly List<EventHandler> m_Handlers = new List<EventHandler>();
        private bool m_Raised;
        private object m_LastSender;
        private EventArgs m_LastArgs;

        /// <summary>A handler added after the event was raised is called at once with the last arguments.</summary>
        public bool RaiseMostRecentEventForNewSubscribers { get; set; }

        public override void Add(EventHandler handler)
        {
            if (handler == null)
                return;
            bool raise;
            object sender;
            EventArgs e;
            lock (m_Sync)
            {
                m_Handlers.Add(handler);
                raise = RaiseMostRecentEventForNewSubscribers && m_Raised;
                sender = m_LastSender;
                e = m_LastArgs;
            }
            if (raise)
                handler(sender, e);
        }

        /// <summary>Adds a handler that is called on the raising thread (handlers here always are).</summary>
        public void AddWithoutContext(EventHandler handler)
        {
            Add(handler);
        }

        public override void Remove(EventHandler handler)
        {
            lock (m_Sync)
                m_Handlers.Remove(handler);
        }

        /// <summary>Raises the event from <paramref name="sender"/> with empty arguments.</summary>
        public void RemoveAll()
        {
            lock (m_Sync)
                m_Handlers.Clear();
        }

        public void RaiseEvent(object sender)
        {
            RaiseEvent(EventArgs.Empty, sender);
        }

        public void RaiseEvent(EventArgs e, object sender)
        {
            EventHandler[] handlers;
            lock (m_Sync)
            {
                handlers = m_Handlers.ToArray();
                m_Raised = true;
                m_LastSender = sender;
                m_LastArgs = e;
            }
            List<Exception> errors = null;
            foreach (var handler in handlers)
            {
                try
                {
                    handler(sender, e);
                }
                catch (Exception ex)
                {
                    (errors ?? (errors = new List<Exception>())).Add(ex);
                }
            }
            if (errors != null)
                throw new AggregateException(errors);
        }
    }

    /// <summary>
    /// Keeps the handlers of one event with arguments of type <typeparamref name="T"/>; see
    /// <see cref="EventManager"/>.
    /// </summary>
    public class SafeEvents<T> where T : EventArgs
    {
        private readonly object m_Sync = new object();
        private readonly List<EventHandler<T>> m_Handlers = new List<EventHandler<T>>();

        public void Add(EventHandler<T> handler)
        {
            if (handler == null)
                return;
            lock (m_Sync)
                m_Handlers.Add(handler);
        }

        public void Remove(EventHandler<T> handler)
        {
            lock (m_Sync)
                m_Handlers.Remove(handler);
        }

        /// <summary>Removes every handler.</summary>
        public void RemoveAll()
        {
            lock (m_Sync)
                m_Handlers.Clear();
        }

        public int SubscriberCount
        {
            get
            {
                lock (m_Sync)
                    return m_Handlers.Count;
            }
        }

        public void RaiseEvent(T e, object sender)
        {
            EventHandler<T>[] handlers;
            lock (m_Sync)
                handlers = m_Handlers.ToArray();
            foreach (var handler in handlers)
                handler(sender, e);
        }
    }
}
