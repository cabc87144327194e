/*
 * Holds ListChangedEventHandler delegates in a list guarded by a lock, so handlers can be added
 * and removed from several threads.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the ListChanged handlers of a list.
    /// </summary>
    public class ListChangedManager
    {
        private readonly List<ListChangedEventHandler> m_Handlers = new List<ListChangedEventHandler>();

        public void Add(ListChangedEventHandler handler)
        {
            // Null handlers are ignored; the same handler can be added twice, and Remove then
            // drops one copy.
            if (handler == null)
                return;
            lock (m_Handlers)
                m_Handlers.Add(handler);
        }

        public void Remove(ListChangedEventHandler handler)
        {
            lock (m_Handlers)
                m_Handlers.Remove(handler);
        }
    }
}
