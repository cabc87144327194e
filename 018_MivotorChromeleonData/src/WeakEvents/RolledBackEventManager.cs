/*
 * Weak event manager for the RolledBack event of data items. Listeners register through the static
 * methods; the base WeakEventManager calls StartListening when a source gets its first listener
 * and StopListening when it loses its last, and OnDataItemRolledBack forwards each raised event to
 * the listeners still alive.
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System.Windows;

    public class RolledBackEventManager : WeakEventManager
    {
        public static void AddListener(IDataItem dataItem, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(dataItem, listener);
        }

        public static void RemoveListener(IDataItem dataItem, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(dataItem, listener);
        }

        protected override void StartListening(object source)
        {
            // A source that is not an IDataItem is ignored, so no handler is hooked for it.
            var dataItem = source as IDataItem;
            if (dataItem != null)
            {
                dataItem.RolledBack += OnDataItemRolledBack;
            }
        }

        protected override void StopListening(object source)
        {
            var dataItem = source as IDataItem;
            if (dataItem != null)
            {
                dataItem.RolledBack -= OnDataItemRolledBack;
            }
        }

        private static RolledBackEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(RolledBackEventManager);
                // The manager is created on first use and registered with the base class, so later
                // calls reuse that instance.
                var manager = GetCurrentManager(managerType) as RolledBackEventManager;
                if (manager == null)
                {
                    manager = new RolledBackEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        private void OnDataItemRolledBack(object sender, DataItemRolledBackEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
