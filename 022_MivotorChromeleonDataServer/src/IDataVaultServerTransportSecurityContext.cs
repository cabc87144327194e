using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server.Locking;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Specialization of <see cref="ITransportSecurityContext{T}" /> needed to create instances of
    /// <see cref="DataVaultServerServiceHost" />.
    /// </summary>
	internal interface IDataVaultServerTransportSecurityContext<T> :
		ITransportSecurityContext<T> where T : class
	{
		/// <summary>
		/// Creates an instance of a <see cref="DataVaultServerServiceHost" /> which incorporates the
		/// endpoints needed to communicate with the WCF clients (e.g. Chromeleon Consoles). This is the item which is
		/// published in discovery.
		/// </summary>
		/// <param name="serviceEndpoint">The created ServiceEndpoint instance.</param>
		/// <param name="dataServiceHost">The <see cref="DataServiceHost" /> instance</param>
        /// <returns>The <see cref="DataVaultServerServiceHost" /> instance</returns>
        ExtendedDataVaultServerServiceHost GetDataVaultServerServiceHost(out ServiceEndpoint serviceEndpoint,
			IDataServiceHost dataServiceHost,
            DataVaultServiceConfiguration dataVaultServiceConfiguration,
            IDataVaultServerController dataVaultServerServiceDowntime);

		/// <summary>
		/// Creates an instance of a <see cref="DataVaultServiceHost" /> which incorporates the
		/// endpoints needed to communicate with the WCF clients (e.g. Chromeleon Consoles).
		/// This host is not published in Discovery (since this would exceed the file handles per process).
		/// It is with this host and instance the locking service runs and all basic data vault services.
		/// </summary>
		/// <param name="serviceEndpoint">The created ServiceEndpoint instance.</param>
		/// <param name="dataServiceHost">The <see cref="DataVaultServiceHost" /> instance</param>
        /// <returns>The <see cref="DataVaultServiceHost" /> instance</returns>
        ExtendedDataVaultServiceHost GetDataVaultServiceHost(out ServiceEndpoint serviceEndpoint,
            IDataVaultServiceHost dataServiceHost,
            LockingService lockingService,
            IDataVaultServiceInfoProvider dataServiceHostInfoProvider);

		/// <summary>
		/// Creates an instance of a <see cref="DataVaultServiceHost" /> which incorporates the
		/// endpoints needed to communicate with the WCF Legacy Datasource clients.
		/// This host is not published in Discovery (since this would exceed the file handles per process).
		/// It is the service host used by tools like dvutil/chrinit (single update and install scenario).
		/// </summary>
		/// <param name="serviceEndpoint">The created ServiceEndpoint instance.</param>
		/// <param name="chromeleon6DataSourceServiceHost">The legacy <see cref="DataSourceServiceHost" /> instance</param>
        /// <returns>The <see cref="LegacyDataSourceServiceHost" /> instance</returns>
        ExtendedLegacyDataSourceServiceHost GetLegacyDataSourceServiceHost(out ServiceEndpoint serviceEndpoint,
            IDataVaultServiceHost chromeleon6DataSourceServiceHost,
            IDataServiceHostInfoProvider dataServiceHostInfoProvider);
	}
}
