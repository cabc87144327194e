using System;
using System.Collections.Generic;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Keeps the handlers of one event whose delegate type is <typeparamref name="TDelegate"/> and whose
    /// arguments are <typeparamref name="TArgs"/>; <see cref="EventManager"/> is the one for plain
    /// <see cref="EventHandler"/> events. Made with a converter, it keeps the handlers itself and raises them
    /// as <see cref="EventHandler{TArgs}"/>; a handler that throws does not keep the others from being called.
    /// </summary>
    public class SafeEventManager<TDelegate, TArgs> where TDelegate : class where TArgs : EventArgs
    {
        private readonly object m_Sync = new object();
        private readonly List<KeyValuePair<TDelegate, EventHandler<TArgs>>> m_Handlers = new List<KeyValuePair<TDelegate, EventHandler<TArgs>>>();
        private readonly Func<TDelegate, EventHandler<TArgs>> m_Converter;

        /// <summary>For a manager that keeps its handlers itself (it overrides Add and Remove).</summary>
        protected SafeEventManager()
        {
        }

        /// <param name="converter">Makes the handler that is called from a handler of the event's delegate type.</param>
        public SafeEventManager(Func<TDelegate, EventHandler<TArgs>> converter)
        {
            if (converter == null)
                throw new ArgumentNullException("converter");
            m_Converter = converter;
        }

        public virtual void Add(TDelegate handler)
        {
            if (handler == null)
                return;
            if (m_Converter == null)
                throw new InvalidOperationException("The manager was made without a converter.");
            lock (m_Sync)
                m_Handlers.Add(new KeyValuePair<TDelegate, EventHandler<TArgs>>(handler, m_Converter(handler)));
        }

        public virtual void Remove(TDelegate handler)
        {
            lock (m_Sync)
            {
                int index = m_Handlers.FindIndex(entry => Equals(entry.Key, handler));
                if (index >= 0)
                    m_Handlers.RemoveAt(index);
            }
        }

        /// <summary>Calls every handler added; the exceptions they throw are thrown together afterwards.</summary>
        public void RaiseEvent(object sender, TArgs e)
        {
            EventHandler<TArgs>[] handlers;
            lock (m_Sync)
                handlers = m_Handlers.ConvertAll(entry => entry.Value).ToArray();
            List<Exception> errors = null;
            foreach (EventHandler<TArgs> handler in handlers)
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
}
