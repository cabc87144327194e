/*
 * Weak event manager for the Committed event of data items. Listeners register through the static
 * methods; the base WeakEventManager calls StartListening when a source gets its first listener
 * and StopListening when it loses its last, and OnDataItemCommitted forwards each raised event to
 * the listeners still alive.
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System.Windows;

    public class CommittedEventManager : WeakEventManager
    {
        public static void AddListener(IDataItem eventSource, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(eventSource, listener);
        }

        public static void RemoveListener(IDataItem eventSource, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(eventSource, listener);
        }

        protected override void StartListening(object source)
        {
            // A source that is not an IDataItem is ignored, so no handler is hooked for it.
            var dataItem = source as IDataItem;
            if (dataItem != null)
            {
                dataItem.Committed += OnDataItemCommitted;
            }
        }

        protected override void StopListening(object source)
        {
            var dataItem = source as IDataItem;
            if (dataItem != null)
            {
                dataItem.Committed -= OnDataItemCommitted;
            }
        }

        private static CommittedEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(CommittedEventManager);
                // The manager is created on first use and registered with the base class, so later
                // calls reuse that instance.
                var manager = GetCurrentManager(managerType) as CommittedEventManager;
                if (manager == null)
                {
                    manager = new CommittedEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        private void OnDataItemCommitted(object sender, DataItemCommittedEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
