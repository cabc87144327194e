/*
 * Fixes a host starter's certificate version at construction, V2 when none is given, and builds a
 * CertificateEndpointUtil for it that derived starters can use. It answers the base class's
 * one-argument GetTransportSecurityContext by passing that stored version to the two-argument
 * overload each derived class implements.
 */
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    internal abstract class CompatibilityWcfHostStarterBase<T> : WcfHostStarterBase<T> where T : class
    {
        /// <summary>
        /// Built from the same version as the stored field, so address suffixes and certificates
        /// obtained through it match the version handed to GetTransportSecurityContext.
        /// </summary>
        protected readonly ICertificateEndpointUtil CertificateEndpointUtil;
        private readonly TransportSecurityCertificateVersion m_TransportSecurityCertificateVersion;

        protected CompatibilityWcfHostStarterBase()
        {
            m_TransportSecurityCertificateVersion = TransportSecurityCertificateVersion.V2;
            CertificateEndpointUtil = new CertificateEndpointUtil(m_TransportSecurityCertificateVersion);
        }

        protected CompatibilityWcfHostStarterBase(TransportSecurityCertificateVersion transportSecurityCertificateVersion)
        {
            m_TransportSecurityCertificateVersion = transportSecurityCertificateVersion;
            CertificateEndpointUtil = new CertificateEndpointUtil(m_TransportSecurityCertificateVersion);
        }

        protected override ITransportSecurityContext<T> GetTransportSecurityContext(string address)
        {
            return GetTransportSecurityContext(address, m_TransportSecurityCertificateVersion);
        }

        protected abstract ITransportSecurityContext<T> GetTransportSecurityContext(string address,
            TransportSecurityCertificateVersion certificateVersion);
    }
}
