/*
 * Subscribes a listener to an event while the source holds only a small subscription object, which
 * reaches the listener through a WeakReference and hands each event to a forward callback along
 * with the live listener. The three Register variants (EventHandler, EventHandler<TArgs>,
 * PropertyChangedEventHandler) all build the same generic Subscription. Each stores a lambda as
 * its Handler and passes that very delegate to addHandler, so that Deregister can later give the
 * same instance to removeHandler. A delivery that finds the listener collected removes the
 * subscription by itself.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// An event subscription that does not keep its listener alive: the source holds only this
    /// handler, which reaches the listener through a weak reference and passes it to the forward
    /// callback as "me". Once the listener is collected, the next event removes the subscription.
    /// </summary>
    public abstract class WeakEventHandler
    {
        public static WeakEventHandler Register<TSource, TListener>(TSource source,
            Action<TSource, EventHandler> addHandler, Action<TSource, EventHandler> removeHandler,
            TListener listener, Action<TListener, object, EventArgs> forward)
            where TListener : class
        {
            // If forward closed over the listener, the source would reach it strongly through the
            // handler and keep it alive, so forward should use only its "me" argument.
            var handler = new Subscription<TSource, TListener, EventHandler, EventArgs>(source, removeHandler, listener, forward);
            // The lambda captures the subscription, so the source's delegate list keeps the
            // subscription alive but not the listener. Handler must be set before addHandler,
            // because event removal matches delegates by equality and Deregister removes exactly
            // this instance.
            handler.Handler = (sender, e) => handler.Deliver(sender, e);
            addHandler(source, handler.Handler);
            return handler;
        }

        /// <summary>
        /// Removes the subscription from the source.
        /// </summary>
        public abstract void Deregister();

        protected class Subscription<TSource, TListener, THandler, TArgs> : WeakEventHandler
            where TListener : class
            where THandler : class
        {
            /// <summary>
            /// Weak, so that the subscription the source holds does not keep the listener
            /// reachable.
            /// </summary>
            private readonly WeakReference m_Listener;
            private readonly Action<TListener, object, TArgs> m_Forward;
            /// <summary>
            /// Cleared on deregistration, so it also serves as the flag that makes Deregister act
            /// at most once.
            /// </summary>
            private Action<TSource, THandler> m_RemoveHandler;
            private TSource m_Source;

            public Subscription(TSource source, Action<TSource, THandler> removeHandler, TListener listener, Action<TListener, object, TArgs> forward)
            {
                m_Source = source;
                m_RemoveHandler = removeHandler;
                m_Listener = new WeakReference(listener);
                m_Forward = forward;
            }

            public THandler Handler { get; set; }

            public void Deliver(object sender, TArgs e)
            {
                // Target turns null once the listener is collected. Copying it to a local keeps
                // the listener alive for the whole forward call.
                var listener = m_Listener.Target as TListener;
                if (listener != null)
                {
                    m_Forward(listener, sender, e);
                }
                else
                {
                    // Cleanup is lazy: a dead subscription stays in the source's list until the
                    // source next raises the event.
                    Deregister();
                }
            }

            public override void Deregister()
            {
                // A second call, or a call after a dead delivery has already deregistered, does
                // nothing.
                if (m_RemoveHandler != null)
                {
                    m_RemoveHandler(m_Source, Handler);
                    m_RemoveHandler = null;
                    m_Source = default(TSource);
                }
            }
        }
    }

    /// <summary>
    /// A weak subscription to an event of type EventHandler&lt;TArgs&gt;.
    /// </summary>
    public abstract class WeakEventHandler<TArgs> : WeakEventHandler where TArgs : EventArgs
    {
        public static WeakEventHandler Register<TSource, TListener>(TSource source,
            Action<TSource, EventHandler<TArgs>> addHandler, Action<TSource, EventHandler<TArgs>> removeHandler,
            TListener listener, Action<TListener, object, TArgs> forward)
            where TListener : class
        {
            var handler = new Subscription<TSource, TListener, EventHandler<TArgs>, TArgs>(source, removeHandler, listener, forward);
            handler.Handler = (sender, e) => handler.Deliver(sender, e);
            addHandler(source, handler.Handler);
            return handler;
        }
    }

    /// <summary>
    /// A weak subscription to an event of type PropertyChangedEventHandler.
    /// </summary>
    public abstract class PropertyChangedWeakEventHandler : WeakEventHandler
    {
        public static WeakEventHandler Register<TSource, TListener>(TSource source,
            Action<TSource, PropertyChangedEventHandler> addHandler, Action<TSource, PropertyChangedEventHandler> removeHandler,
            TListener listener, Action<TListener, object, PropertyChangedEventArgs> forward)
            where TListener : class
        {
            var handler = new Subscription<TSource, TListener, PropertyChangedEventHandler, PropertyChangedEventArgs>(source, removeHandler, listener, forward);
            handler.Handler = (sender, e) => handler.Deliver(sender, e);
            addHandler(source, handler.Handler);
            return handler;
        }
    }
}
