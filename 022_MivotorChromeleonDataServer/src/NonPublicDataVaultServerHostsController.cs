using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.RawFileServer.Server;
using Mivotor.Chromeleon.Data.Server.Locking;

using System.Collections.Generic;

using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents a <see cref="IDataVaultServerHostsController"/> that
    /// is responsible for non-public data vaults.
    /// </summary>
    /// <remarks>
    /// This also acts as publisher for obsolete interface
    /// <see cref="IDataVaultServerHostsPublisher"/>,
    /// because that interface is implemented by
    /// technically all classes that implement <see cref="IDataVaultServerHostsController"/>.
    /// </remarks>
    internal sealed class NonPublicDataVaultServerHostsController : DataVaultServerHostsControllerBase,
        IDataVaultServerHostsController, IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// Holds the hosts this controller manages; the same list instance is always returned by
        /// Hosts, so callers that add to it change this controller's state.
        /// </summary>
        private readonly List<IDataServiceHost> m_Hosts = new List<IDataServiceHost>();
        /// <summary>
        /// Created on first use by FileServerHost and then reused, so the raw file server is built
        /// at most once per controller.
        /// </summary>
        private IRawFileServerHost m_RawFileServerHost;

        /// <summary>
        /// Does nothing. Returns false.
        /// </summary>
        public bool RegisterInDiscovery(IDataServiceHost host, bool forcePublishFromDatabase)
        {
            return false;
        }

        /// <summary>
        /// Does nothing. Returns false.
        /// </summary>
        public bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost)
        {
            return false;
        }

        /// <summary>
        /// Gets the empty string.
        /// </summary>
        public string GetBaseAddress()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns <see cref="DataSourceUserLevel.Remote"/>.
        /// </summary>
        public DataSourceUserLevel GetDataSourceUserLevel()
        {
            return DataSourceUserLevel.Remote;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void InitializeEndpoints(IDataServiceHost serverHost)
        {
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void CleanUpNonExistingDataVaultsInDiscovery()
        {
        }

        /// <summary>
        /// Calls <see cref="FileServerHost"/>.<see cref="IRawFileServerHost.StartUpInternal"/>.
        /// </summary>
        public void StartupRawFileServerHost()
        {
            // Uses the in-process start-up rather than StartUp, since non-public vaults are not
            // exposed over network endpoints.
            FileServerHost.StartUpInternal();
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void SetReasonForClosing(ReasonForClosing reasonForClosing)
        {
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        [CanBeNull]
        public IDataServiceHostCreator[] GetDataServiceHostCreatorList()
        {
            return null;
        }

        /// <summary>
        /// Returns a new <see cref="DataServerServiceHost"/> instance.
        /// </summary>
        public IDataServiceHost CreateDataServerServiceHost(DataVaultServerController dataVaultServerController, DataItemInfo serverInfo)
        {
            // Every server host created here is a DataServerServiceHost, which
            // InProcessDataVaultServerController looks for when resolving the internal server
            // service.
            return new DataServerServiceHost(dataVaultServerController, serverInfo);
        }

        /// <summary>
        /// Calls <see cref="IInProcessInstance"/>.<see cref="IInProcessInstance.CloseInternal"/>.
        /// </summary>
        public void CloseHost(IDataServiceHost host)
        {
            // Null hosts are ignored here, while OpenHost does not check and would throw on a null
            // host.
            if (host != null)
            {
                var inProcessInstance = host.GetInProcessInstance();
                // Hosts without an in-process instance are skipped silently, so closing them has
                // no effect.
                if (inProcessInstance != null)
                {
                    inProcessInstance.CloseInternal();
                }
            }
        }

        /// <summary>
        /// Calls <see cref="IInProcessInstance"/>.<see cref="IInProcessInstance.OpenInternal"/>.
        /// </summary>
        public void OpenHost(IDataServiceHost host)
        {
            // Unlike CloseHost, a null host is not checked and causes a NullReferenceException.
            var inProcessInstance = host.GetInProcessInstance();
            if (inProcessInstance != null)
            {
                inProcessInstance.OpenInternal();
            }
        }

        /// <summary>
        /// Returns true.
        /// </summary>
        public bool IsResponsibleForNonPublicDataVaultsOrLegacyDataSources()
        {
            return true;
        }

        /// <summary>
        /// Returns "Internal".
        /// </summary>
        public string GetInstanceId()
        {
            // Fixed identifier that separates this controller from the public one, which returns
            // "Public".
            return "Internal";
        }

        public override List<IDataServiceHost> Hosts
        {
            get { return m_Hosts; }
        }

        [NotNull]
        protected override IRawFileServerHost FileServerHost
        {
            get
            {
                // Lazily creates the host with an in-process IoC reconfigurator; the
                // null-coalescing assignment keeps the getter non-null but is not guarded against
                // concurrent first calls.
                return m_RawFileServerHost ?? (m_RawFileServerHost = new RawFileServerHost(new InProcessIoCReconfigurator()));
            }
        }
    }
}
