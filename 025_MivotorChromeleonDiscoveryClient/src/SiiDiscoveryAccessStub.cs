using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Discovery.Client.Interfaces;
using Mivotor.Chromeleon.Discovery.Client.Stubs;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client
{
	public class SiiDiscoveryAccessStub : AbstractDiscoveryAccessStub
	{
		#region Private Data

		private XDocument m_ServicesXml;
		private readonly object m_SyncRoot = new object();
		/// <summary>
		/// Volatile so that the unlocked first check in Instance sees a fully constructed object.
		/// </summary>
		private static volatile IDiscoveryAccess s_Instance;

		#endregion

		#region Constructor

		/// <summary>
		/// Protected constructor
		/// </summary>
		protected SiiDiscoveryAccessStub()
		{
            // Starts with an empty document so lookups work before any configuration data arrives.
            m_ServicesXml = new XDocument(PersistServiceHelper.CreateEmptyDocument());
		}

		#endregion

		private static readonly object s_Sync = new object();
		/// <summary>
		/// Gets the instance
		/// </summary>
		public static IDiscoveryAccess Instance
		{
			get
			{
				if (s_Instance == null)
				{
					lock (s_Sync)
					{
						// Checked again under the lock so two threads that both saw null create
						// only one instance.
						if (s_Instance == null)
						{
							s_Instance = new SiiDiscoveryAccessStub();
						}
					}
				}
				return s_Instance;
			}
		}

        public override void Initialize(bool resetOnApplicationExit = true)
        {
            base.Initialize(resetOnApplicationExit);

            ISiiServiceInfoProvider infoProvider = ServiceInfoProvider;
            if (infoProvider != null)
            {
                // A provider that is missing at this point leaves the stub with only its in-memory
                // services; nothing re-subscribes later.
                infoProvider.UpdateConfigurationData += OnUpdateConfigurationData;
            }
        }

        public override void Reset()
        {
            base.Reset();

            ISiiServiceInfoProvider infoProvider = ServiceInfoProvider;
            if (infoProvider != null)
            {
                infoProvider.UpdateConfigurationData -= OnUpdateConfigurationData;
            }
        }

        #region Protected Methods

        /// <summary>
        /// Check if service info has been deleted
        /// </summary>
        /// <param name="info">the latest update</param>
        /// <returns>true if info is deleted ; otherwise, return false</returns>
        protected override bool HasServiceInfoBeenDeleted(ServiceConnectionInfo info)
        {
            if (m_ServicesXml == null)
            {
                return false;
            }

            // A dedicated lock object guards the document, since OnUpdateConfigurationData swaps
            // the document itself.
            bool removed = false;
            lock (m_SyncRoot)
            {
                foreach (ServiceInfo serviceInfo in info.Services)
                {
                    // Every service in info is removed; the result reports whether any was.
                    if (PersistServiceHelper.RemoveService(m_ServicesXml, info.ServiceType, serviceInfo))
                        removed = true;
                }
            }

            return removed;
        }

        /// <summary>
        /// Check if service info has been changed
        /// </summary>
        /// <param name="info">the latest update</param>
        /// <returns>true if info is changed; return false, otherwise</returns>
        protected override bool HasServiceInfoChanged(ServiceConnectionInfo info)
        {
            if (m_ServicesXml == null)
            {
                return false;
            }

            bool changed = false;
            lock (m_SyncRoot)
            {
                foreach (ServiceInfo serviceInfo in info.Services)
                {
                    // Update if the service already exists
                    if (PersistServiceHelper.UpdateService(m_ServicesXml, info.ServiceType, serviceInfo))
                    {
                        changed = true;
                        continue;
                    }

                    // Not already existing? Add new service:
                    if (PersistServiceHelper.AddService(m_ServicesXml, info.ServiceType, serviceInfo))
                        changed = true;
                }
            }

            return changed;
        }

        #endregion

		#region Public Methods

		/// <summary>
		/// Get all services for the specified service type
		/// </summary>
		/// <param name="type">Service type</param>
		/// <returns>A collection of services</returns>
		public override Collection<ServiceInfo> GetServices(ServiceType type)
		{
			Collection<ServiceInfo> services = new Collection<ServiceInfo>();
			switch (type)
			{
				case ServiceType.All:
					// All covers only ChromeleonServer and NamingService; other types return an
					// empty collection.
					PersistServiceHelper.GetServices(m_ServicesXml, ServiceType.ChromeleonServer, services);
					PersistServiceHelper.GetServices(m_ServicesXml, ServiceType.NamingService, services);
					break;
				case ServiceType.ChromeleonServer:
				case ServiceType.NamingService:
					PersistServiceHelper.GetServices(m_ServicesXml, type, services);
					break;
			}
			return services;
		}
        
		#endregion

		#region Private Method

        private void OnUpdateConfigurationData(object sender, ServiceInfoProviderEventsArgs e)
        {
            lock (m_SyncRoot)
            {
                // Null or empty configuration data clears all stored services.
                if (string.IsNullOrEmpty(e.ConfigurationData))
                {
                    m_ServicesXml = new XDocument(PersistServiceHelper.CreateEmptyDocument());
                }
                else
                {
                    //use Parse instead of Load methods for the purpose of bug 9693
                    try
                    {
                        m_ServicesXml = XDocument.Parse(e.ConfigurationData, LoadOptions.PreserveWhitespace);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);

                        // Malformed XML is traced and replaced with an empty document, dropping
                        // every previously stored service.
                        m_ServicesXml = new XDocument(PersistServiceHelper.CreateEmptyDocument());
                    }
                }
            }
        }

		/// <summary>
		/// Get a specific info provider for SII
		/// </summary>
        private ISiiServiceInfoProvider ServiceInfoProvider
        {
            get
            {
                return ServiceLocator.GetService<ISiiServiceInfoProvider>();
            }
        }
		#endregion
	}
}
