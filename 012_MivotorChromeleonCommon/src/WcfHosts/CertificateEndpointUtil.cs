/*
 * Turns a transport-security certificate version into what an endpoint needs from it: which
 * certificate to use, how the address is suffixed and how the service is named in messages. Legacy
 * keeps the plain address and name and picks LicenseUtilities.CompatibilityCertificate; any other
 * version picks LicenseUtilities.Certificate, and V2 gets "V2/" appended to its address.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
    using System.Security.Cryptography.X509Certificates;

    using Mivotor.Chromeleon.Common.LicenseManagement;
    using Mivotor.Common.Utilities;

    using System;

    sealed class CertificateEndpointUtil : ICertificateEndpointUtil
    {
        private const string CERTIFICATE_V2_ADDRESS_SUFFIX = "V2/";

        private readonly TransportSecurityCertificateVersion m_CertificateVersion;

        public CertificateEndpointUtil(TransportSecurityCertificateVersion certificateVersion)
        {
            m_CertificateVersion = certificateVersion;
        }

        public X509Certificate2 GetX509Certificate2()
        {
            return IsLegacyVersion() ? CompatibilityCertificate : DefaultCertificate;
        }

        public string GetNameInclSecurityVersion(string serviceName)
        {
            // For V2 and "Data Service" this gives "Data Service (Certificate Version: V2)".
            return IsLegacyVersion() ? serviceName : String.Format("{0} (Certificate Version: {1})", serviceName, m_CertificateVersion);
        }

        public string GetAdaptedAddress(string address)
        {
            return AppendCertificateModeSuffix(address, m_CertificateVersion);
        }

        /// <summary>
        /// Internal static so code in the assembly can adapt an address for any version without
        /// creating an instance.
        /// </summary>
        internal static string AppendCertificateModeSuffix(string address, TransportSecurityCertificateVersion certificateVersion)
        {
            var addressBuilder = address;

            switch (certificateVersion)
            {
                case TransportSecurityCertificateVersion.V2:
                    if (!addressBuilder.EndsWith("/")) addressBuilder += "/";

                    addressBuilder += CERTIFICATE_V2_ADDRESS_SUFFIX;

                    break;

                case TransportSecurityCertificateVersion.Legacy:
                    break;

                // Any version other than V2 or Legacy throws, although GetX509Certificate2 and
                // GetNameInclSecurityVersion accept it and treat it like V2.
                default:
                    throw new ArgumentOutOfRangeException("certificateVersion", certificateVersion, null);
            }

            return addressBuilder;
        }

        private bool IsLegacyVersion()
        {
            return m_CertificateVersion == TransportSecurityCertificateVersion.Legacy;
        }

        private static X509Certificate2 CompatibilityCertificate
        {
            get { return LicenseUtilities.CompatibilityCertificate; }
        }

        private static X509Certificate2 DefaultCertificate
        {
            get { return LicenseUtilities.Certificate; }
        }
    }
}
