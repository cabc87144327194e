/*
 * Weak event manager for the Committing event of data items. Listeners register through the static
 * methods; the base WeakEventManager calls StartListening when a source gets its first listener
 * and StopListening when it loses its last, and OnDataItemCommitting forwards each raised event to
 * the listeners still alive.
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System.Windows;

    public class CommittingEventManager : WeakEventManager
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
                dataItem.Committing += OnDataItemCommitting;
            }
        }

        protected override void StopListening(object source)
        {
            var dataItem = source as IDataItem;
            if (dataItem != null)
            {
                dataItem.Committing -= OnDataItemCommitting;
            }
        }

        private static CommittingEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(CommittingEventManager);
                // The manager is created on first use and registered with the base class, so later
                // calls reuse that instance.
                var manager = GetCurrentManager(managerType) as CommittingEventManager;
                if (manager == null)
                {
                    manager = new CommittingEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        private void OnDataItemCommitting(object sender, DataItemCommittingEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
