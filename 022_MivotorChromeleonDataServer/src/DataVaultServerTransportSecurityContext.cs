/*
 * Creates the three extended WCF hosts used for data vault serving, each with the service
 * implementation type chosen by the server transport security strategy. After a host is built,
 * InitializeEndpoint adds one endpoint for contract T using the base context's binding and
 * compatibility address. It then lets the base class apply a certificate to that host if the
 * binding requires one.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using Mivotor.Chromeleon.Common.WcfHosts;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Holds information about how a server service is configured in terms of transport security.
    /// </summary>
    /// <typeparam name="T">The WCF endpoint class.</typeparam>
    internal class DataVaultServerTransportSecurityContext<T> : TransportSecurityContext<T>, IDataVaultServerTransportSecurityContext<T>, ITransportSecurityContext<T> where T : class
    {
        /// <summary>
        /// Kept here as well as passed to the base class, because each factory method asks it for
        /// the implementation type.
        /// </summary>
        private readonly ServerTransportSecurityStrategy m_TransportSecurityStrategy;

        public DataVaultServerTransportSecurityContext(ServerTransportSecurityStrategy transportSecurityStrategy)
            : base(transportSecurityStrategy)
        {
            m_TransportSecurityStrategy = transportSecurityStrategy;
        }

        #region Implementation of IDataVaultServerTransportSecurityContext<T>

        /// <summary>
        /// The out endpoint is the one just added to the returned host, so callers can inspect or
        /// adjust it.
        /// </summary>
        public ExtendedDataVaultServerServiceHost GetDataVaultServerServiceHost(out ServiceEndpoint serviceEndpoint, IDataServiceHost dataServiceHost, DataVaultServiceConfiguration dataVaultServiceConfiguration, IDataVaultServerController dataVaultServerServiceController)
        {
            var result = new ExtendedDataVaultServerServiceHost(m_TransportSecurityStrategy.GetHostServiceImplType(), dataServiceHost, dataVaultServiceConfiguration, dataVaultServerServiceController);
            InitializeEndpoint(out serviceEndpoint, result);

            return result;
        }

        public ExtendedDataVaultServiceHost GetDataVaultServiceHost(out ServiceEndpoint serviceEndpoint, IDataVaultServiceHost dataServiceHost, Locking.LockingService lockingService, IDataVaultServiceInfoProvider dataServiceHostInfoProvider)
        {
            var result = new ExtendedDataVaultServiceHost(m_TransportSecurityStrategy.GetHostServiceImplType(), dataServiceHost, lockingService, dataServiceHostInfoProvider);
            InitializeEndpoint(out serviceEndpoint, result);

            return result;
        }

        public ExtendedLegacyDataSourceServiceHost GetLegacyDataSourceServiceHost(out ServiceEndpoint serviceEndpoint, IDataVaultServiceHost dataServiceHost, IDataServiceHostInfoProvider dataServiceHostInfoProvider)
        {
            var result = new ExtendedLegacyDataSourceServiceHost(m_TransportSecurityStrategy.GetHostServiceImplType(), dataServiceHost, dataServiceHostInfoProvider);
            InitializeEndpoint(out serviceEndpoint, result);
            
            return result;
        }

        /// <summary>
        /// The same binding instance is used for the endpoint and for the certificate step, so the
        /// certificate decision matches the endpoint that was actually added.
        /// </summary>
        private void InitializeEndpoint(out ServiceEndpoint serviceEndpoint, ServiceHost result)
        {
            var binding = GetBinding();
            var compatibilityAddress = CompatibilityAddress;
            serviceEndpoint = result.AddServiceEndpoint(typeof(T), binding, compatibilityAddress);

            ApplyCertificateIfRequired(binding, result);
        }

        #endregion
    }
}
