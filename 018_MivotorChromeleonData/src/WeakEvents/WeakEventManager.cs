namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    // Mono's WindowsBase declares the weak event manager of System.Windows but leaves it unimplemented
    // (it throws NotImplementedException), so the data layer's weak event managers derive from this one:
    // the same members, the listeners of each source held weakly, the source's event hooked while it has
    // a live listener.

    /// <summary>Receives the events a weak event manager delivers.</summary>
    public interface IWeakEventListener
    {
        bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e);
    }

    /// <summary>
    /// Hooks an event of each source while listeners want it and hands it on to them; the sources and the
    /// listeners are held weakly, so neither is kept alive by the other. One manager of a type per thread.
    /// </summary>
    public abstract class WeakEventManager
    {
        [ThreadStatic]
        private static Dictionary<Type, WeakEventManager> s_CurrentManagers;

        private readonly ConditionalWeakTable<object, List<WeakReference>> m_Listeners = new ConditionalWeakTable<object, List<WeakReference>>();

        protected static WeakEventManager GetCurrentManager(Type managerType)
        {
            WeakEventManager manager;
            return s_CurrentManagers != null && s_CurrentManagers.TryGetValue(managerType, out manager) ? manager : null;
        }

        protected static void SetCurrentManager(Type managerType, WeakEventManager manager)
        {
            if (s_CurrentManagers == null)
                s_CurrentManagers = new Dictionary<Type, WeakEventManager>();
            s_CurrentManagers[managerType] = manager;
        }

        /// <summary>Starts handing on the source's event (called for its first listener).</summary>
        protected abstract void StartListening(object source);

        /// <summary>Stops handing on the source's event (called once it has no listener left).</summary>
        protected abstract void StopListening(object source);

        protected void ProtectedAddListener(object source, IWeakEventListener listener)
        {
            List<WeakReference> listeners = m_Listeners.GetOrCreateValue(source);
            lock (listeners)
            {
                bool start = !listeners.Exists(reference => reference.IsAlive);
                listeners.RemoveAll(reference => !reference.IsAlive);
                listeners.Add(new WeakReference(listener));
                if (start)
                    StartListening(source);
            }
        }

        protected void ProtectedRemoveListener(object source, IWeakEventListener listener)
        {
            List<WeakReference> listeners;
            if (!m_Listeners.TryGetValue(source, out listeners))
                return;
            lock (listeners)
            {
                if (listeners.RemoveAll(reference => !reference.IsAlive || ReferenceEquals(reference.Target, listener)) > 0 && listeners.Count == 0)
                    StopListening(source);
            }
        }

        /// <summary>Hands the event of the source to its live listeners.</summary>
        protected void DeliverEvent(object sender, EventArgs args)
        {
            List<WeakReference> listeners;
            if (sender == null || !m_Listeners.TryGetValue(sender, out listeners))
                return;
            var receivers = new List<IWeakEventListener>();
            lock (listeners)
            {
                foreach (WeakReference reference in listeners)
                {
                    var listener = reference.Target as IWeakEventListener;
                    if (listener != null)
                        receivers.Add(listener);
                }
                if (listeners.RemoveAll(reference => !reference.IsAlive) > 0 && listeners.Count == 0)
                    StopListening(sender);
            }
            foreach (IWeakEventListener listener in receivers)
                listener.ReceiveWeakEvent(GetType(), sender, args);
        }
    }

    /// <summary>The PropertyChanged event of a source, handed on weakly (every property's change).</summary>
    public class PropertyChangedEventManager : WeakEventManager
    {
        public static void AddListener(INotifyPropertyChanged source, IWeakEventListener listener, string propertyName)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(INotifyPropertyChanged source, IWeakEventListener listener, string propertyName)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((INotifyPropertyChanged)source).PropertyChanged += OnPropertyChanged;
        }

        protected override void StopListening(object source)
        {
            ((INotifyPropertyChanged)source).PropertyChanged -= OnPropertyChanged;
        }

        private static PropertyChangedEventManager CurrentManager
        {
            get
            {
                var manager = GetCurrentManager(typeof(PropertyChangedEventManager)) as PropertyChangedEventManager;
                if (manager == null)
                {
                    manager = new PropertyChangedEventManager();
                    SetCurrentManager(typeof(PropertyChangedEventManager), manager);
                }
                return manager;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
