/*
 * Lets a caller subscribe to a data item's rolled-back, disposing, disposed, committing, committed
 * and property-change notifications without the item keeping the caller alive. The item is held
 * through a WeakReference. Each Register method wraps the handler in a listener stored in a field
 * and adds it through the matching weak event manager, and each Unregister method removes that
 * listener and clears the field. Property-change calls go to a PropertyObserver created on first
 * use. Every method returns the observer, so calls chain, e.g. new
 * DataItemObserver(item).RegisterCommittedHandler(h1).RegisterRolledBackHandler(h2).
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    public class DataItemObserver
    {
        /// <summary>
        /// Held weakly so the observer never keeps the data item alive; it is set only in the
        /// constructor.
        /// </summary>
        private WeakReference m_EventSourceWeakRef;
        /// <summary>
        /// The managers reference listeners weakly, so these fields keep each listener alive while
        /// the observer lives, and once the observer is collected its subscriptions stop
        /// delivering.
        /// </summary>
        private GenericWeakEventListener<IDataItem, DataItemRolledBackEventArgs, RolledBackEventManager> m_RolledBackListener;
        private GenericWeakEventListener<IDataItem, DisposeEventArgs, DataDisposingEventManager> m_DataDisposingListener;
        private GenericWeakEventListener<IDataItem, DisposeEventArgs, DataDisposedEventManager> m_DataDisposedListener;
        private GenericWeakEventListener<IDataItem, DataItemCommittedEventArgs, CommittedEventManager> m_CommittedListener;
        private GenericWeakEventListener<IDataItem, DataItemCommittingEventArgs, CommittingEventManager> m_CommittingListener;
        /// <summary>
        /// Stays null until a property-change method first runs while the item is still alive.
        /// </summary>
        private PropertyObserver<IDataItem> m_PropertyObserver;

        public DataItemObserver(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }
            this.m_EventSourceWeakRef = new WeakReference(dataItem);
        }

        public DataItemObserver RegisterRolledBackHandler(Action<IDataItem, DataItemRolledBackEventArgs> handler)
        {
            this.m_RolledBackListener = new GenericWeakEventListener<IDataItem, DataItemRolledBackEventArgs, RolledBackEventManager>(handler);
            // If the item was already collected, the listener is stored but not attached and its
            // handler will never run.
            IDataItem eventSource = this.GetEventSource();
            if (eventSource != null)
            {
                RolledBackEventManager.AddListener(eventSource, this.m_RolledBackListener);
            }
            return this;
        }

        /// <summary>
        /// Removal uses the same manager type and the stored listener instance that registration
        /// used.
        /// </summary>
        public DataItemObserver UnregisterRolledBackHandler()
        {
            if (this.m_RolledBackListener != null)
            {
                IDataItem eventSource = this.GetEventSource();
                if (eventSource != null)
                {
                    RolledBackEventManager.RemoveListener(eventSource, this.m_RolledBackListener);
                }
                // The field is cleared even when the item is gone, so a repeated Unregister call
                // does nothing.
                this.m_RolledBackListener = null;
            }
            return this;
        }

        public DataItemObserver RegisterDataDisposingHandler(Action<IDataItem, DisposeEventArgs> handler)
        {
            this.m_DataDisposingListener = new GenericWeakEventListener<IDataItem, DisposeEventArgs, DataDisposingEventManager>(handler);
            IDataItem eventSource = this.GetEventSource();
            if (eventSource != null)
            {
                DataDisposingEventManager.AddListener(eventSource, this.m_DataDisposingListener);
            }
            return this;
        }

        public DataItemObserver UnregisterDataDisposingHandler()
        {
            if (this.m_DataDisposingListener != null)
            {
                IDataItem eventSource = this.GetEventSource();
                if (eventSource != null)
                {
                    DataDisposingEventManager.RemoveListener(eventSource, this.m_DataDisposingListener);
                }
                this.m_DataDisposingListener = null;
            }
            return this;
        }

        public DataItemObserver RegisterDataDisposedHandler(Action<IDataItem, DisposeEventArgs> handler)
        {
            this.m_DataDisposedListener = new GenericWeakEventListener<IDataItem, DisposeEventArgs, DataDisposedEventManager>(handler);
            IDataItem eventSource = this.GetEventSource();
            if (eventSource != null)
            {
                DataDisposedEventManager.AddListener(eventSource, this.m_DataDisposedListener);
            }
            return this;
        }

        public DataItemObserver UnregisterDataDisposedHandler()
        {
            if (this.m_DataDisposedListener != null)
            {
                IDataItem eventSource = this.GetEventSource();
                if (eventSource != null)
                {
                    DataDisposedEventManager.RemoveListener(eventSource, this.m_DataDisposedListener);
                }
                this.m_DataDisposedListener = null;
            }
            return this;
        }

        public DataItemObserver RegisterCommittingHandler(Action<IDataItem, DataItemCommittingEventArgs> handler)
        {
            // Committing and Committed each have their own manager and listener field, so either
            // can be registered or removed on its own.
            this.m_CommittingListener = new GenericWeakEventListener<IDataItem, DataItemCommittingEventArgs, CommittingEventManager>(handler);
            IDataItem eventSource = this.GetEventSource();
            if (eventSource != null)
            {
                CommittingEventManager.AddListener(eventSource, this.m_CommittingListener);
            }
            return this;
        }

        public DataItemObserver RegisterCommittedHandler(Action<IDataItem, DataItemCommittedEventArgs> handler)
        {
            this.m_CommittedListener = new GenericWeakEventListener<IDataItem, DataItemCommittedEventArgs, CommittedEventManager>(handler);
            IDataItem eventSource = this.GetEventSource();
            if (eventSource != null)
            {
                CommittedEventManager.AddListener(eventSource, this.m_CommittedListener);
            }
            return this;
        }

        public DataItemObserver UnregisterCommittingHandler()
        {
            if (this.m_CommittingListener != null)
            {
                IDataItem eventSource = this.GetEventSource();
                if (eventSource != null)
                {
                    CommittingEventManager.RemoveListener(eventSource, this.m_CommittingListener);
                }
                this.m_CommittingListener = null;
            }
            return this;
        }

        public DataItemObserver UnregisterCommittedHandler()
        {
            if (this.m_CommittedListener != null)
            {
                IDataItem eventSource = this.GetEventSource();
                if (eventSource != null)
                {
                    CommittedEventManager.RemoveListener(eventSource, this.m_CommittedListener);
                }
                this.m_CommittedListener = null;
            }
            return this;
        }

        public DataItemObserver RegisterPropertyChangeHandler(Expression<Func<IDataItem, object>> expression, Action<IDataItem> handler)
        {
            // When the item was collected before the PropertyObserver could be created, the
            // handler is not registered and no error is raised.
            if (this.PropertyObserver != null)
            {
                this.PropertyObserver.RegisterHandler(expression, handler);
            }
            return this;
        }

        /// <summary>
        /// Same route as the overload above, but the handler also receives the
        /// PropertyChangedEventArgs of the change.
        /// </summary>
        public DataItemObserver RegisterPropertyChangeHandler(Expression<Func<IDataItem, object>> expression, Action<IDataItem, PropertyChangedEventArgs> handler)
        {
            if (this.PropertyObserver != null)
            {
                this.PropertyObserver.RegisterHandler(expression, handler);
            }
            return this;
        }

        /// <summary>
        /// Passes the same kind of property expression used at registration; does nothing when no
        /// PropertyObserver exists.
        /// </summary>
        public DataItemObserver UnregisterPropertyChangeHandler(Expression<Func<IDataItem, object>> expression)
        {
            if (this.PropertyObserver != null)
            {
                this.PropertyObserver.UnregisterHandler(expression);
            }
            return this;
        }

        /// <summary>
        /// Forwards to the PropertyObserver's any-property registration, again skipped when the
        /// item is gone.
        /// </summary>
        public DataItemObserver RegisterAnyPropertyChangeHandler(Action<IDataItem> handler)
        {
            if (this.PropertyObserver != null)
            {
                this.PropertyObserver.RegisterHandlerForAnyProperty(handler);
            }
            return this;
        }

        public DataItemObserver RegisterAnyPropertyChangeHandler(Action<IDataItem, PropertyChangedEventArgs> handler)
        {
            if (this.PropertyObserver != null)
            {
                this.PropertyObserver.RegisterHandlerForAnyProperty(handler);
            }
            return this;
        }

        /// <summary>
        /// Like the other property calls, this does nothing when no PropertyObserver could be
        /// created.
        /// </summary>
        public DataItemObserver UnregisterAnyPropertyChangeHandler()
        {
            if (this.PropertyObserver != null)
            {
                this.PropertyObserver.UnregisterHandlerForAnyProperty();
            }
            return this;
        }

        private IDataItem GetEventSource()
        {
            // Yields null once the item has been collected, and also on any exception from reading
            // or casting the target.
            try
            {
                return (IDataItem)this.m_EventSourceWeakRef.Target;
            }
            catch
            {
                return null;
            }
        }

        private PropertyObserver<IDataItem> PropertyObserver
        {
            get
            {
                // Created once and then cached, so all property-change calls share one
                // PropertyObserver bound to the item.
                if (this.m_PropertyObserver == null)
                {
                    IDataItem eventSource;
                    if ((eventSource = this.GetEventSource()) != null)
                    {
                        this.m_PropertyObserver = new PropertyObserver<IDataItem>(eventSource);
                    }
                }
                return this.m_PropertyObserver;
            }
        }
    }
}
