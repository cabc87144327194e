/*
 * Keeps discovery service records in an in-memory XML document and exposes them through
 * IPersistService. Add, remove and update edit that document in place through PersistServiceHelper
 * while holding a lock on it. When the helper reports a change and events are enabled for the type
 * in the activity map, the constructor's handler is called with that type. Reads copy the document
 * under the lock and query the copy. A static list shared by all instances makes adding chosen
 * services throw, to simulate a publish failure.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client {
    /// <summary>
    /// Memory based persist service.
    /// </summary>
    internal class MemoryPersistService : IPersistService, IDisposable {
        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        /// <param name="handler">Called when services of a type with raised events change.</param>
        public MemoryPersistService(Action<ServiceType> handler) {
            // The handler is invoked without a null check once a change is made for a type with
            // events enabled, so a null handler is rejected up front.
            if(handler == null) {
                throw new ArgumentNullException("handler");
            }
            
            m_Handler = handler;
            // The document starts with the helper's empty structure, and every later helper call
            // edits this same instance.
            m_Document.Add(PersistServiceHelper.CreateEmptyDocument());
        }

        /// <summary>
        /// Static, so registrations affect every instance; the shown code only ever grows this
        /// list.
        /// </summary>
        private static List<ServiceInfo> m_ServicesToSimulatePublishingFailure = new List<ServiceInfo>();

        /// <summary>
        /// <see cref="IPersistService.GetDiscoveryServices"/>
        /// </summary>
        public Collection<ServiceInfo> GetDiscoveryServices(ServiceType serverType) {
            Collection<ServiceInfo> collection = new Collection<ServiceInfo>();

            XDocument clone = null;
            lock(m_Document) {
                // The copy is made under the lock so the helper can query a stable snapshot
                // without holding the lock while writers change the original.
                clone = new XDocument(m_Document);
            }

            PersistServiceHelper.GetServices(clone, serverType, collection);
            return collection;
        }

        protected bool RemoveService(ServiceType type, ServiceInfo serviceInfo) {
            bool retval = false;
            lock(m_Document) {
                retval = PersistServiceHelper.RemoveService(m_Document, type, serviceInfo);
            }

            // The handler runs only when the helper reports a change and events are on for this
            // type, and it runs after the lock is released.
            if(retval && m_ActivityMap[type]) {
                m_Handler(type);
            }

            return retval;
        }

        /// <summary>
        /// The services supplied shall throw EndpointNotFoundException for simulating Publish failure upon next publish
        /// </summary>
        /// <param name="services"></param>
        public static void RegisterServicesToSimulatePublishingFailure(params ServiceInfo[] services)
        {
            ServiceInfoComparer comparer = new ServiceInfoComparer();
            // Union drops duplicates by default equality, then Distinct drops those the comparer
            // treats as equal, so registering the same service twice leaves a single entry.
            m_ServicesToSimulatePublishingFailure = m_ServicesToSimulatePublishingFailure.Union(services).Distinct(comparer).ToList();
        }

        protected bool AddService(ServiceType type, ServiceInfo serviceInfo)
        {
            // This check comes before the lock, so a simulated failure leaves the document
            // unchanged and the handler uncalled, and it repeats on every later add of that
            // service.
            if (m_ServicesToSimulatePublishingFailure.Contains(serviceInfo, new ServiceInfoComparer()))
            {
                throw new System.ServiceModel.EndpointNotFoundException("Simulating Publishing Failure");
            }

            bool retval = false;
            lock(m_Document) {
                retval = PersistServiceHelper.AddService(m_Document, type, serviceInfo);
            }
            if(retval && m_ActivityMap[type]) {
                m_Handler(type);
            }

            return retval;
        }

        protected bool UpdateService(ServiceType type, ServiceInfo serviceInfo) {
            bool retval = false;
            lock(m_Document) {
                retval = PersistServiceHelper.UpdateService(m_Document, type, serviceInfo);
            }

            if(retval && m_ActivityMap[type]) {
                m_Handler(type);
            }

            return retval;
        }
        #region IPersistService Members

        /// <summary>
        /// The explicit interface members forward to the protected methods, so derived classes
        /// share the same logic.
        /// </summary>
        bool IPersistService.RemoveService(ServiceType type, ServiceInfo serviceInfo) {
            return this.RemoveService(type, serviceInfo);
        }

        bool IPersistService.AddService(ServiceType type, ServiceInfo serviceInfo) {
            return this.AddService(type, serviceInfo);
        }

        bool IPersistService.UpdateService(ServiceType type, ServiceInfo serviceInfo) {
            return this.UpdateService(type, serviceInfo);
        }

        Collection<ServiceInfo> IPersistService.GetDiscoveryServices(ServiceType serverType) {
            return this.GetDiscoveryServices(serverType);
        }

        /// <summary>
        /// Subscription always succeeds and unsubscribing does nothing; whether events are raised
        /// depends only on the activity map set through RaiseEventsForType.
        /// </summary>
        bool IPersistService.SubscribeService(ServiceType type) {
            return true;
        }

        void IPersistService.UnsubscribeService(ServiceType type) {
        }

        void IPersistService.RaiseEventsForType(ServiceType type, bool raiseEvents) {
            PersistServiceHelper.UpdateActivityMap(m_ActivityMap, type, raiseEvents);
        }

        bool IPersistService.GuaranteesAvailability {
            get {
                return true;
            }
        }

        bool IPersistService.IsLocal {
            get {
                return true;
            }
        }

        bool IPersistService.IsNotifyingSubscribers {
            get { 
                // True as soon as any type has events enabled, and false when none do.
                return m_ActivityMap.Any((item) => { return item.Value; });
            }
        }

        /// <summary>
        /// Method is not supported. It just ignores any call.
        /// </summary>
        void IPersistService.SynchronizeCache() {
        }
        #endregion IPersistService Members

        #region IDisposable Members

        protected bool Disposed {
            get {
                bool wasLockTaken = false;
                bool retVal;

                try {
                    // The ref flag records whether the lock was really taken, so the finally block
                    // exits the monitor only in that case.
                    System.Threading.Monitor.Enter(this, ref wasLockTaken);
                    retVal = m_Disposed;
                } finally {
                    if (wasLockTaken) {
                        System.Threading.Monitor.Exit(this);
                    }
                }
                return retVal;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
        public void Dispose() {
            bool wasLockTaken = false;       
            try {
                System.Threading.Monitor.Enter(this, ref wasLockTaken);

                // The flag makes repeated calls no-ops, so Dispose(true) and finalizer suppression
                // happen only on the first call.
                if (!m_Disposed) {
                    Dispose(true);

                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            } finally {
                if (wasLockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            } 
        }

        /// <summary>
        /// Disposes of all the resources
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing) {

        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~MemoryPersistService() {
            // The finalizer passes false; it runs only if Dispose never completed, because Dispose
            // suppresses finalization.
            Dispose(false);
        }

        /// <summary>
        ///  checks for the Disposed flag ... throws detailed exception if Disposed.
        /// </summary>
        protected void CheckDisposed() {
            // Reads the flag through the lock-guarded property, so a concurrent Dispose is seen
            // consistently.
            if(Disposed) {
                throw new ObjectDisposedException(this.ToString()); 
            }
        }
        #endregion IDisposable Members
        private Action<ServiceType> m_Handler;
        /// <summary>
        /// Shared by all readers and writers; it is the lock object for every access.
        /// </summary>
        private System.Xml.Linq.XDocument m_Document = new System.Xml.Linq.XDocument();
        /// <summary>
        /// Maps each service type to whether change events are raised for it.
        /// </summary>
        private Dictionary<ServiceType, bool> m_ActivityMap = PersistServiceHelper.CreateActivityMap();
        private bool m_Disposed = false;
    }
}
