/*
 * Lets a caller handle ListChanged from a binding list without the list keeping the caller alive.
 * The list is held through a WeakReference, and the handler is wrapped in a listener that
 * ListChangedEventManager attaches to the list. Register and Unregister each return the observer
 * so calls can be chained.
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System;
    using System.ComponentModel;

    public class BindingListObserver
    {
        private readonly WeakReference m_EventSourceWeakRef;
        /// <summary>
        /// The manager references its listeners weakly, so this field is what keeps the listener
        /// alive while the observer lives.
        /// </summary>
        private GenericWeakEventListener<IBindingList, ListChangedEventArgs, ListChangedEventManager> m_ListChangedListener;

        public BindingListObserver(IBindingList list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            this.m_EventSourceWeakRef = new WeakReference(list);
        }

        public BindingListObserver RegisterListChangedHandler(Action<IBindingList, ListChangedEventArgs> handler)
        {
            this.m_ListChangedListener = new GenericWeakEventListener<IBindingList, ListChangedEventArgs, ListChangedEventManager>(handler);
            IBindingList eventSource = this.GetEventSource();
            // If the list was already collected, the listener is stored but never attached.
            if (eventSource != null)
            {
                ListChangedEventManager.AddListener(eventSource, this.m_ListChangedListener);
            }
            return this;
        }

        public BindingListObserver UnregisterListChangedHandler()
        {
            if (this.m_ListChangedListener != null)
            {
                IBindingList eventSource = this.GetEventSource();
                if (eventSource != null)
                {
                    ListChangedEventManager.RemoveListener(eventSource, this.m_ListChangedListener);
                }
                // Cleared even when the list is gone, so a second Unregister call does nothing.
                this.m_ListChangedListener = null;
            }
            return this;
        }

        private IBindingList GetEventSource()
        {
            // Yields null once the list has been collected, and also on any exception from reading
            // or casting the target.
            try
            {
                return (IBindingList)this.m_EventSourceWeakRef.Target;
            }
            catch
            {
                return null;
            }
        }
    }
}
