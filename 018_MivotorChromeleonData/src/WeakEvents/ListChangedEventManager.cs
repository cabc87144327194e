/*
 * Weak event manager for the ListChanged event of binding lists. Listeners register through the
 * static methods; the base WeakEventManager calls StartListening when a list gets its first
 * listener and StopListening when it loses its last, and OnListChanged forwards each raised event
 * to the listeners still alive.
 */
namespace Mivotor.Chromeleon.Data.WeakEvents
{
    using System.ComponentModel;
    using System.Windows;

    public class ListChangedEventManager : WeakEventManager
    {
        public static void AddListener(IBindingList eventSource, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(eventSource, listener);
        }

        public static void RemoveListener(IBindingList eventSource, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(eventSource, listener);
        }

        protected override void StartListening(object source)
        {
            // A source that is not an IBindingList is ignored, so no handler is hooked for it.
            var bindingList = source as IBindingList;
            if (bindingList != null)
            {
                bindingList.ListChanged += OnListChanged;
            }
        }

        protected override void StopListening(object source)
        {
            var bindingList = source as IBindingList;
            if (bindingList != null)
            {
                bindingList.ListChanged -= OnListChanged;
            }
        }

        private static ListChangedEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(ListChangedEventManager);
                // The manager is created on first use and registered with the base class, so later
                // calls reuse that instance.
                var manager = GetCurrentManager(managerType) as ListChangedEventManager;
                if (manager == null)
                {
                    manager = new ListChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            DeliverEvent(sender, listChangedEventArgs);
        }
    }
}
