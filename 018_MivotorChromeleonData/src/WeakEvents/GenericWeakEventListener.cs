namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System;
    using System.Windows;

    /// <summary>
    /// Listener handed to a weak event manager: passes the events of manager TManager on to a
    /// handler, typed by source and event arguments.
    /// </summary>
    public class GenericWeakEventListener<TSource, TEventArgs, TManager> : IWeakEventListener
        where TEventArgs : EventArgs
        where TManager : WeakEventManager
    {
        private readonly Action<TSource, TEventArgs> m_Handler;

        public GenericWeakEventListener(Action<TSource, TEventArgs> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            m_Handler = handler;
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType != typeof(TManager))
            {
                return false;
            }
            m_Handler((TSource)sender, (TEventArgs)e);
            return true;
        }
    }
}
