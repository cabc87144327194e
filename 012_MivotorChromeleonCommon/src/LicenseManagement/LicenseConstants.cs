/*
 * Central settings for the licensing service and its clients: timeouts and polling intervals in
 * seconds, endpoint address parts, file names, service limits and the folder that stores the
 * license configuration. Several intervals are derived from OperationTimeoutSeconds, so changing
 * it also moves the inactivity timeout, the proxy poll interval and the dongle unavailability
 * window. Two factory methods build the WCF bindings: GetBinding for TCP with transport security
 * and client certificates, and GetCompatibilityBinding for a security mode the caller chooses.
 * Both wrap the TCP binding in a custom binding whose symmetric security element, when one exists,
 * gets the same replay and clock skew settings.
 */
using System;
using System.IO;
using System.Security.Authentication;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security.Tokens;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    internal class LicenseConstants
    {
        public const int ClientFirstRequestTimeoutSeconds = 5;
        public const int OperationTimeoutSeconds = 60;

        public const string LocalHost = "localhost";

        /// <summary>
        /// Built at compile time from LocalHost, a fixed port and a path equal to LicensingSuffix
        /// followed by Sha256CertificateVersionSuffix.
        /// </summary>
        public const string LocalAddress = "net.tcp://" + LocalHost + ":1325/Chromeleon/Licensing/V2";

        public const string LicensingSuffix = "/Chromeleon/Licensing";

        public const string TransportSecuritySuffix = "/TS";

        public const string TransportSecurityCertificateSuffix = "/TSC";

        public const string Sha256CertificateVersionSuffix = "/V2";

        public const int HeartbeatIntervalSeconds = 60;

        public const string LicenseFileExtension = "cmlic";

        public const string LicenseServiceName = "ChromeleonLicenseServer";

        public const int DonglePollIntervalSeconds = 10;

        public const string LicenseFileName = "Chromeleon7";

        public const int Chromeleon7SerialNumberStart = 100000;

        public const string NfpCacheFileName = "NfpLic.xml";

        public const string LicenseConfigurationFileName = "License.xml";

        public const string DongleFailureCacheFileName = "Dfp.exml";

        public const string DefaultDiscoveryHost = LocalHost;

        public const int NfpDurationDays = 7;

        public const int DongleGracePeriodDays = 7;

        public const int NfpSaveDurationSeconds = 5;

        public const int ConfigurationSaveDurationSeconds = 2;

        public const int DeadClientCollectIntervalSeconds = 30;

        /// <summary>
        /// Follows OperationTimeoutSeconds: 60 × 5 = 300 seconds.
        /// </summary>
        public const int ClientInactivityTimeoutSeconds = OperationTimeoutSeconds * 5; // 5 Minutes

        /// <summary>
        /// Tied to OperationTimeoutSeconds rather than set on its own.
        /// </summary>
        public const int PollProxyIntervallSeconds = OperationTimeoutSeconds; // 1 Minute

        public const int CheckStateIntervalSeconds = 3;

        public const int MaxConnections = 10000;

        public const int MaxConcurrentCalls = 10000;

        public const int MaxConcurrentSessions = 10000;

        public const int MaxConcurrentInstances = 500;

        public const int NfpExpiredDongleSerialNumber = 0;

        /// <summary>
        /// Both bindings use this as the reader quota for a single read.
        /// </summary>
        public const int MaxBytesPerRead = 100000000; // 100 MB

        /// <summary>
        /// Tied to OperationTimeoutSeconds, so it changes whenever that value changes.
        /// </summary>
        public const int DongleUnavalibilitySeconds = OperationTimeoutSeconds * 2; // 2 Minutes

        public const int ProcessCheckIntervalSeconds = 5;

        /// <summary>
        /// An empty value means the path has not been computed yet; LicenseConfigurationStore fills
        /// it on the first read.
        /// </summary>
        private static string s_ConfigurationPath = string.Empty;

        /// <summary>
        /// Guards the lazy fill of s_ConfigurationPath, so concurrent first reads compute and store
        /// the path only once.
        /// </summary>
        private static readonly object s_Sync = new object();




        public static string LicenseConfigurationStore
        {
            get
            {
                lock (s_Sync)
                {
                    if (string.IsNullOrEmpty(s_ConfigurationPath))
                    {
                        // Resolves to the machine-wide common application data folder plus a fixed
                        // two-level subfolder, which is the same for every user of the machine.
                        s_ConfigurationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"MIVOTOR\Chromeleon");
                    }

                    return s_ConfigurationPath;
                }
            }
        }

        #region Binding

        /// <summary>
        /// gets the binding used for the licensing service, which works better in firewall environment
        /// </summary>
        internal static Binding GetBinding()
        {
            // Buffer and message size limits are raised to int.MaxValue, and the per-read reader
            // quota comes from MaxBytesPerRead.
            var transport = new NetTcpBinding(SecurityMode.Transport)
            {
                MaxConnections = MaxConnections,
                PortSharingEnabled = true, // To allow multiple hosts listening on the same port
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = {MaxBytesPerRead = MaxBytesPerRead}
            };

            // Clients must present a certificate at the TCP transport layer.
            transport.Security.Transport.ClientCredentialType = System.ServiceModel.TcpClientCredentialType.Certificate;

            //disable message security, the selected TCP transport already in transportwithmessagecredential mode result in method calls without certificate
            //this breaks the conversation.
            //if message security is desired, as required by FDA the selection of the transport needs to be revised, maybe disable transport security if active.
            transport.Security.Message.ClientCredentialType = MessageCredentialType.None;

            //enable secureconversation, which is mandatory for message authentication,
            //message authentication is mandatory to prevent replay attacks, disable replay dectection is mandatory to use secure conversation
            var binding = new CustomBinding(transport);
            // Find returns null when the converted binding has no symmetric security element, and
            // then the binding is returned with its default settings.
            var symmetricItem = binding.Elements.Find<SymmetricSecurityBindingElement>();
            if (symmetricItem != null)
            {
                symmetricItem.LocalClientSettings.DetectReplays = false;
                // TimeSpan.MaxValue lets any clock difference between client and service pass.
                symmetricItem.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
                symmetricItem.LocalServiceSettings.DetectReplays = false;
                symmetricItem.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;

                // The secure conversation token has its own bootstrap binding element with
                // separate local settings, so the same two settings are set there as well. The
                // cast expects the protection token to be a secure conversation token and throws
                // an InvalidCastException otherwise.
                var param = (SecureConversationSecurityTokenParameters)symmetricItem.ProtectionTokenParameters;
                var item = param.BootstrapSecurityBindingElement;
                item.LocalClientSettings.DetectReplays = false;
                item.LocalServiceSettings.DetectReplays = false;
                item.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
                item.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;
            }

            return binding;
        }


        /// <summary>
        /// gets the compatibility binding. It is needed for communicating with older versions (Chromeleon 6.80) which used
        /// a non-V2 certificate. Unfortunately when having security mode to transport, the V1 certificate would
        /// give the following error: CryptographicException : The certificate or key material is not the specified hash algorithm.
        /// this only happens on machines with the correct version of the certificate, not solely in the .NET assemblies
        /// </summary>
        internal static Binding GetCompatibilityBinding(SecurityMode mode, bool useCertificate = true)
        {
            // Uses the same size and connection limits as GetBinding, but under the security mode
            // the caller passes.
            var transport = new NetTcpBinding(mode)
            {
                MaxConnections = MaxConnections,
                PortSharingEnabled = true, // To allow multiple hosts listening on the same port
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = { MaxBytesPerRead = MaxBytesPerRead }
            };

            // Transport mode puts the certificate requirement on the TCP layer and none on
            // messages, and Message mode does the reverse. With useCertificate false, neither
            // layer asks for client credentials, and any other mode keeps the binding's default
            // credential types.
            if (mode == SecurityMode.Transport)
            {
                transport.Security.Transport.ClientCredentialType = useCertificate ? TcpClientCredentialType.Certificate : TcpClientCredentialType.None;
                transport.Security.Message.ClientCredentialType = MessageCredentialType.None;
            }
            else if (mode == SecurityMode.Message)
            {
                transport.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                transport.Security.Message.ClientCredentialType = useCertificate ? MessageCredentialType.Certificate : MessageCredentialType.None;
            }

            //set the SSL protocol to work around https://docs.microsoft.com/en-us/answers/questions/384960/the-certificate-or-key-material-is-not-the-specifi
            transport.SetSslProtocolIfSupported(SslProtocols.Default);

            //enable secureconversation, which is mandatory for message authentication
            //message authentication is mandatory to prevent replay attacks, disable replay dectection is mandatory to use secure conversation
            var binding = new CustomBinding(transport);
            // Makes the same symmetric-element adjustments as GetBinding, only when the chosen
            // mode produced such an element.
            var symmetricItem = binding.Elements.Find<SymmetricSecurityBindingElement>();
            if (symmetricItem != null)
            {
                symmetricItem.LocalClientSettings.DetectReplays = false;
                symmetricItem.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
                symmetricItem.LocalServiceSettings.DetectReplays = false;
                symmetricItem.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;

                var param = (SecureConversationSecurityTokenParameters)symmetricItem.ProtectionTokenParameters;
                var item = param.BootstrapSecurityBindingElement;
                item.LocalClientSettings.DetectReplays = false;
                item.LocalServiceSettings.DetectReplays = false;
                item.LocalClientSettings.MaxClockSkew = TimeSpan.MaxValue;
                item.LocalServiceSettings.MaxClockSkew = TimeSpan.MaxValue;
            }

            return binding;
        }
        #endregion
    }
}
