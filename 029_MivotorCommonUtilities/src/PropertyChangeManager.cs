using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the PropertyChanged handlers of an object and raises the event for it.
    /// </summary>
    public class PropertyChangeManager
    {
        private readonly EventManager m_Events = new EventManager();
        private readonly System.Collections.Generic.Dictionary<PropertyChangedEventHandler, System.EventHandler> m_Handlers =
            new System.Collections.Generic.Dictionary<PropertyChangedEventHandler, System.EventHandler>();

        public void Add(PropertyChangedEventHandler handler)
        {
            if (handler == null)
                return;
            System.EventHandler wrapper = (sender, e) => handler(sender, (PropertyChangedEventArgs)e);
            lock (m_Handlers)
            {
                if (m_Handlers.ContainsKey(handler))
                    return;
                m_Handlers.Add(handler, wrapper);
            }
            m_Events.Add(wrapper);
        }

        /// <summary>
        /// Adds a handler that runs where the event is raised (as every handler of this manager does,
        /// like those of <see cref="EventManager.AddWithoutContext"/>).
        /// </summary>
        public void AddWithoutContext(PropertyChangedEventHandler handler)
        {
            Add(handler);
        }

        public void Remove(PropertyChangedEventHandler handler)
        {
            if (handler == null)
                return;
            System.EventHandler wrapper;
            lock (m_Handlers)
            {
                if (!m_Handlers.TryGetValue(handler, out wrapper))
                    return;
                m_Handlers.Remove(handler);
            }
            m_Events.Remove(wrapper);
        }

        public void RaiseEvent(string propertyName, object sender)
        {
            RaiseEvent(new PropertyChangedEventArgs(propertyName), sender);
        }

        public void RaiseEvent(PropertyChangedEventArgs e, object sender)
        {
            m_Events.RaiseEvent(e, sender);
        }
    }
}
