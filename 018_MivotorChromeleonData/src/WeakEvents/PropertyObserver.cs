/*
 * Lets a caller react to property changes of one INotifyPropertyChanged source without the
 * observer keeping that source alive. The source is held through a WeakReference, and the
 * subscription goes through PropertyChangedEventManager. Handlers are registered either per
 * property, named by a lambda, or for any property, using fluent calls that return the observer.
 * ReceiveWeakEvent passes each change first to the handler of the named property, then to the
 * any-property handler.
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows;
    using Expression = System.Linq.Expressions.Expression;

    /// <summary>
    /// Watches the PropertyChanged event of one source through a weak event manager and calls the
    /// handlers registered for the changed property, or for any property.
    /// </summary>
    public class PropertyObserver<TSource> : IWeakEventListener where TSource : class, INotifyPropertyChanged
    {
        private readonly WeakReference m_SourceRef;
        /// <summary>
        /// There is at most one handler per property name, so registering a property again replaces
        /// its handler.
        /// </summary>
        private readonly Dictionary<string, Action<TSource, PropertyChangedEventArgs>> m_Handlers = new Dictionary<string, Action<TSource, PropertyChangedEventArgs>>();
        private Action<TSource, PropertyChangedEventArgs> m_AnyPropertyHandler;

        public PropertyObserver(TSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            m_SourceRef = new WeakReference(source);
        }

        public PropertyObserver<TSource> RegisterHandler(Expression<Func<TSource, object>> expression, Action<TSource> handler)
        {
            return RegisterHandler(expression, (s, e) => handler(s));
        }

        public PropertyObserver<TSource> RegisterHandler(Expression<Func<TSource, object>> expression, Action<TSource, PropertyChangedEventArgs> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            string propertyName = GetPropertyName(expression);
            TSource source = GetSource();
            // If the source has been collected, nothing is registered and the observer is returned
            // unchanged.
            if (source != null)
            {
                // Read before the insert, so that the manager listener is added only for the first
                // named handler.
                bool listening = m_Handlers.Count > 0;
                m_Handlers[propertyName] = handler;
                if (!listening)
                {
                    // An empty property name subscribes to changes of every property; filtering by
                    // name happens in ReceiveWeakEvent.
                    PropertyChangedEventManager.AddListener(source, this, string.Empty);
                }
            }
            return this;
        }

        public PropertyObserver<TSource> UnregisterHandler(Expression<Func<TSource, object>> expression)
        {
            string propertyName = GetPropertyName(expression);
            TSource source = GetSource();
            // The listener is removed only when this call removed the last named handler. Remove
            // returns false for a name that was never registered.
            if (source != null && m_Handlers.Remove(propertyName) && m_Handlers.Count == 0)
            {
                PropertyChangedEventManager.RemoveListener(source, this, string.Empty);
            }
            return this;
        }

        public PropertyObserver<TSource> RegisterHandlerForAnyProperty(Action<TSource> handler)
        {
            return RegisterHandlerForAnyProperty((s, e) => handler(s));
        }

        public PropertyObserver<TSource> RegisterHandlerForAnyProperty(Action<TSource, PropertyChangedEventArgs> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            TSource source = GetSource();
            if (source != null)
            {
                if (m_AnyPropertyHandler == null)
                {
                    PropertyChangedEventManager.AddListener(source, this, string.Empty);
                }
                m_AnyPropertyHandler = handler;
            }
            return this;
        }

        public PropertyObserver<TSource> UnregisterHandlerForAnyProperty()
        {
            TSource source = GetSource();
            // The manager listener is removed only when an any-property handler was set.
            if (source != null && m_AnyPropertyHandler != null)
            {
                m_AnyPropertyHandler = null;
                PropertyChangedEventManager.RemoveListener(source, this, string.Empty);
            }
            return this;
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returning false tells the weak event system that this listener did not handle events
            // from that manager.
            if (managerType != typeof(PropertyChangedEventManager))
            {
                return false;
            }
            var args = (PropertyChangedEventArgs)e;
            // The as cast yields null when the sender is not a TSource, and the handlers then
            // receive null.
            var source = sender as TSource;
            Action<TSource, PropertyChangedEventArgs> handler;
            // A null or empty property name skips the named handlers, but the any-property handler
            // still runs.
            if (!string.IsNullOrEmpty(args.PropertyName) && m_Handlers.TryGetValue(args.PropertyName, out handler))
            {
                handler(source, args);
            }
            if (m_AnyPropertyHandler != null)
            {
                m_AnyPropertyHandler(source, args);
            }
            return true;
        }

        private TSource GetSource()
        {
            // Returns null once the source has been garbage collected.
            return m_SourceRef.Target as TSource;
        }

        private static string GetPropertyName(Expression<Func<TSource, object>> expression)
        {
            Expression body = expression.Body;
            // A value-type property is boxed to object, which wraps the member access in a Convert
            // node. Unwrapping that node lets s => s.Count work the same way as s => s.Name.
            var unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property of the source.", "expression");
            }
            return member.Member.Name;
        }
    }
}
