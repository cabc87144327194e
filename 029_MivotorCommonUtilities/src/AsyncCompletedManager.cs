using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Holds the subscribers of an event that reports the end of an asynchronous operation.
    /// </summary>
    public class AsyncCompletedManager
    {
        private readonly object m_Sync = new object();
        private readonly List<AsyncCompletedEventHandler> m_Handlers = new List<AsyncCompletedEventHandler>();
        private bool m_Raised;
        private object m_LastSender;
        private AsyncCompletedEventArgs m_LastArgs;

        /// <summary>A subscriber that comes after the event was raised is called at once with its last arguments.</summary>
        public bool RaiseMostRecentEventForNewSubscribers { get; set; }

        public void Add(AsyncCompletedEventHandler handler)
        {
            if (handler == null)
                return;
            bool raise;
            lock (m_Sync)
            {
                m_Handlers.Add(handler);
                raise = RaiseMostRecentEventForNewSubscribers && m_Raised;
            }
            if (raise)
                handler(m_LastSender, m_LastArgs);
        }

        public void Remove(AsyncCompletedEventHandler handler)
        {
            lock (m_Sync)
                m_Handlers.Remove(handler);
        }

        public void RaiseEvent(AsyncCompletedEventArgs e, object sender)
        {
            AsyncCompletedEventHandler[] handlers;
            lock (m_Sync)
            {
                handlers = m_Handlers.ToArray();
                m_Raised = true;
                m_LastSender = sender;
                m_LastArgs = e;
            }
            foreach (var handler in handlers)
                handler(sender, e);
        }
    }
}
