using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Interface which must be implemented by all hosted services clients want to connect to it.
    /// </summary>
    /// <remarks>
    /// This makes it possible to create
    /// e.g. a service which is hosted by other applications like the Chromeleon Console.
    /// </remarks>
    internal interface IDataServiceHost
    {
        /// <summary>
        /// The current state of the service host. If the Open() method has already been called then it must return
        /// 'Opening' or 'Opened'.
        /// In case of an exception it must return 'Faulted'.
        /// </summary>
        CommunicationState State { get; }

        /// <summary>
        /// A <see cref="DataItemInfo" /> instance providing the ID and names of the hosted service. Must be
        /// initialized in the constructor.
        /// </summary>
        IDataItemInfo DataItemInfo { get; }

        /// <summary>
        /// Write-only: it selects whether the next publication takes all items from the database,
        /// and implementations may ignore it.
        /// </summary>
        bool ForcePublishFromDb { set; }

        /// <summary>
        /// The discovery object used to retrieve information from the discovery service.
        /// </summary>
        IDiscoveryAccess DiscoveryAccess { get; }

        /// <summary>
        /// Aborts the host
        /// </summary>
        void Abort();

        /// <summary>
        /// Opens the host and creates the Data vault servers.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes the connections to the datasources and shuts down the DB and Datasource host.
        /// </summary>
        void Close();

        /// <summary>
        /// Retrieves the publisher object for this host.
        /// </summary>
        /// <returns>An <see cref="IDataServiceHostPublisher" /> instance providing methods to publish and retrieve host information.</returns>
        IDataServiceHostPublisher GetPublisher();

        /// <summary>
        /// Method to retrieve info on the internal service instance and lifetime.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="IInProcessInstance" /> providing information on the
        /// internal service instance and lifetime.
        /// </returns>
        IInProcessInstance GetInProcessInstance();

        /// <summary>
        /// Method which can be called to initialize all endpoints of the (internal) host.
        /// </summary>
        /// <remarks>
        /// This is required for the tools scenario (e.g. dvutil) who obtain a DataVault
        /// programmatically via a legacy Datasource with enabled DataVault support. Although the majority of commands is
        /// completely independent from the client side we nevertheless need to use the official endpoint protocol to obtain
        /// the equivalent Datavault(service) even in the local scenario.
        /// </remarks>
        void InitializeEndpoints();
    }
}
