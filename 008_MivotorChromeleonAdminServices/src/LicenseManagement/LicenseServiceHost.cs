using System;
using System.ServiceModel;

using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Common.Utilities;

using log4net;

namespace Mivotor.Chromeleon.AdminServices.LicenseManagement
{
    /// <summary>
    /// License service host implementation.
    /// </summary>
    public class LicenseServiceHost : CommonServiceHost
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseServiceHost));

        /// <summary>
        /// Lock file name
        /// </summary>
        private const string LockFile = "LicenseServiceHost";

        /// <summary>
        /// The license server.
        /// </summary>
        private readonly LicenseServer m_LicenseServer = new LicenseServer();

        /// <summary>
        /// The legacy service host for backward compatibility to license V1
        /// </summary>
        private ServiceHost m_CompatibilityHost;

        /// <summary>
        /// Dedicated host process for services
        /// </summary>
        private ServiceHost m_Host;

        #region Methods

        /// <summary>
        /// Spawn host for previous communication protocol.
        /// </summary>
        /// <param name="address">
        /// The address.
        /// </param>
        private void SpawnCompatibilityHost(string address)
        {
            // The legacy endpoints share host and port with the V2 endpoint but use their own
            // paths, so the same address can serve both hosts.
            UriBuilder uri;
            uri = new UriBuilder(address);
            uri.Path = "/Chromeleon/Licensing";

            // Both hosts wrap the same LicenseServer instance, so legacy and V2 clients see one
            // shared state.
            m_CompatibilityHost = new ServiceHost(m_LicenseServer);

            // Set thresholds for controlled load
            m_CompatibilityHost.SetThrottling(10000, 500, 10000);

            // Set certificate for license communication
            m_CompatibilityHost.SetCertificate(LicenseUtilities.CompatibilityCertificate);

            // This is the default endpoint that uses message security.
            m_CompatibilityHost.AddServiceEndpoint(typeof(ILicenseService),
                LicenseConstants.GetCompatibilityBinding(SecurityMode.Message, true), uri.ToString());

            // This is the endpoint not enforcing any certificate
            uri.Path = "/Chromeleon/Licensing/TS";
            // Transport security without a certificate requirement, for clients that cannot
            // present one.
            m_CompatibilityHost.AddServiceEndpoint(typeof(ILicenseService),
                LicenseConstants.GetCompatibilityBinding(SecurityMode.Transport, false), uri.ToString());

            // This is the endpoint enforcing officially signed certificate
            uri.Path = "/Chromeleon/Licensing/TSC";
            // Same transport binding as above, but the certificate is required.
            m_CompatibilityHost.AddServiceEndpoint(typeof(ILicenseService),
                LicenseConstants.GetCompatibilityBinding(SecurityMode.Transport, true), uri.ToString());

            // Open the ServiceHost
            s_Logger.Info("Compatibility license service host opening");
            // Open binds the endpoints and throws if the address is taken or the certificate is
            // unusable; the exception leaves StartUp while the lock is still held.
            m_CompatibilityHost.Open();
            s_Logger.Info("Compatibility license service host opened");
        }

        /// <summary>
        /// Spawn host for license service.
        /// </summary>
        /// <param name="address">
        /// The address.
        /// </param>
        private void SpawnHost(string address)
        {
            UriBuilder uri;
            uri = new UriBuilder(address);
            uri.Path = "/Chromeleon/Licensing/V2";

            m_Host = new ServiceHost(m_LicenseServer);

            // Set thresholds for controlled load
            m_Host.SetThrottling(10000, 500, 10000);

            // Set certificate for license communication
            m_Host.SetCertificate(LicenseUtilities.Certificate);
            // The V2 endpoint uses the current certificate, while the legacy host uses the
            // compatibility certificate.
            m_Host.AddServiceEndpoint(typeof(ILicenseService), LicenseConstants.GetBinding(), uri.ToString());

            // Open the ServiceHost
            s_Logger.Info("License service host opening");
            // If this throws after the compatibility host opened, that host stays open until
            // ShutDown closes it.
            m_Host.Open();
            s_Logger.Info("License service host opened");
        }

        /// <summary>
        /// Start up host process.
        /// </summary>
        /// <param name="address">
        /// The address.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Argument exception.
        /// </exception>
        public void StartUp(string address = "net.tcp://localhost:1325/Chromeleon/Licensing/V2")
        {
            s_Logger.Info("LicenseServiceHost: starting up");
            // The default parameter covers an omitted argument, but an explicit null or empty
            // address is rejected before the lock is taken.
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentException("address");
            }

            // Use an out-of-process lock to reject a second running instance,
            // this is useful in case multiple instances are loaded
            GetLock(LockFile);

            // Register legacy license endpoint if legacy certificates
            // are supported
            DiscoveryAccess service = DiscoveryAccess.Instance;
            // The legacy host is created only when discovery reports legacy certificate support;
            // otherwise m_CompatibilityHost stays null, which ShutDown allows for.
            if (service.CertificateVersions.HasFlag(
                Chromeleon.Discovery.Interfaces.Addressing.CertificateVersions.V1))
            {
                // The compatibility host opens before the V2 host, so legacy clients are served
                // even if the V2 open fails.
                SpawnCompatibilityHost(address);
            }

            // Register new license endpoint
            SpawnHost(address);
        }

        /// <summary>
        /// Shut down host process.
        /// </summary>
        public void ShutDown()
        {
            s_Logger.Info("License service host shutdown started");
            if (m_CompatibilityHost != null)
            {
                // Hosts are closed before the shared server is disposed so that no call reaches a
                // disposed server.
                m_CompatibilityHost.Close();
                m_CompatibilityHost = null;
            }

            if (m_Host != null)
            {
                m_Host.Close();
                m_Host = null;
            }

            if (m_LicenseServer != null)
            {
                // The field is readonly and never reassigned, so a second ShutDown disposes the
                // server again.
                m_LicenseServer.Dispose();
            }

            // The lock is freed last so that a new instance cannot start while these endpoints are
            // still closing.
            ReleaseLock();
            s_Logger.Info("License service host shutdown finished");
        }

        #endregion
    }
}
