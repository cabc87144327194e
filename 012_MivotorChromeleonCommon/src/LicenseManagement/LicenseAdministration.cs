/*
 * Client-side administration service that turns each license management call into a command
 * object, wraps it in an XML serialization adapter and sends it through a LicenseProxy. It then
 * returns one field of the reply's data object. Every call goes through the Proxy property: the
 * constructor creates it with a 90-second operation timeout, StartUp recreates it when it is null,
 * and ShutDown and Dispose clear it. Each call is logged by name before it is sent.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.LicenseManagement.Commands;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    internal class LicenseAdministration : ILicenseAdministration, IDisposable, IAdminConsoleService
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseAdministration));

        /// <summary>
        /// Passed to the proxy as a TimeSpan of 0 hours, 0 minutes and 90 seconds.
        /// </summary>
        private const int ClientOperationTimeoutSeconds = 90;

        private bool m_Disposed;

        public LicenseAdministration()
        {
            Proxy = new LicenseProxy(new TimeSpan(0, 0,ClientOperationTimeoutSeconds));
        }

        public LicenseConfigurationError RemoveLicenseConfiguration(IEnumerable<LicenseUserIdentification> entries)
        {
            s_Logger.Info("RemoveLicenseConfiguration");
            RemoveLicenseConfigurationCommand cmd = new RemoveLicenseConfigurationCommand(entries);
            // Only the configuration error from the reply is returned; the rest of the reply's
            // data object is dropped.
            return Proxy.RemoveLicenseConfiguration(new XmlSerializationAdapter<RemoveLicenseConfigurationCommand>(cmd)).DataObject.ConfigurationError;
        }

        public LicenseConfigurationError SetLicenseConfiguration(IEnumerable<LicenseConfigurationEntry> entries)
        {
            s_Logger.Info("SetLicenseConfiguration");
            SetLicenseConfigurationCommand cmd = new SetLicenseConfigurationCommand(entries);
            return Proxy.SetLicenseConfiguration(new XmlSerializationAdapter<SetLicenseConfigurationCommand>(cmd)).DataObject.ConfigurationError;
        }

        public LicenseUpdateResult UpdateLicense(string licenseFileContent)
        {
            s_Logger.Info("UpdateLicense");
            UpdateLicenseCommand cmd = new UpdateLicenseCommand(licenseFileContent);
            return Proxy.UpdateLicense(new XmlSerializationAdapter<UpdateLicenseCommand>(cmd)).DataObject.UpdateResult;
        }

        public LicenseManagementInformation GetInformation(LicenseManagementInformationRequest which)
        {
            s_Logger.Info("GetInformation");
            // Here the request object itself is the payload, and the whole reply data object is
            // returned rather than one field.
            return Proxy.GetInformation(new XmlSerializationAdapter<LicenseManagementInformationRequest>(which)).DataObject;
        }

        public void ChangeServerConfiguration(LicenseServerConfigurationChange changes)
        {
            s_Logger.Info("ChangeServerConfiguration");
            ChangeServerConfigurationCommand cmd = new ChangeServerConfigurationCommand { Change = changes };
            // The reply is discarded, so this call returns nothing to the caller.
            Proxy.ChangeServerConfiguration(new XmlSerializationAdapter<ChangeServerConfigurationCommand>(cmd));
        }

        public string GetLicenseFileContent()
        {
            s_Logger.Info("GetLicenseFileContent");
            GetLicenseFileContentCommand cmd = new GetLicenseFileContentCommand();
            return Proxy.GetLicenseFileContent(new XmlSerializationAdapter<GetLicenseFileContentCommand>(cmd)).DataObject.FileContent;
        }

        public string GetDiagnostics()
        {
            s_Logger.Info("GetDiagnostics");
            GetDiagnosticsCommand cmd = new GetDiagnosticsCommand();
            return Proxy.GetDiagnostics(new XmlSerializationAdapter<GetDiagnosticsCommand>(cmd)).DataObject.Diagnostics;
        }

        /// <summary>
        /// The single channel to the license service. It is null after ShutDown or Dispose until
        /// StartUp creates a new one.
        /// </summary>
        private LicenseProxy Proxy { get; set; }

        #region IAdminConsoleService Members

        public void ShutDown()
        {
            s_Logger.Info("Shut-Down Licensing Administration Console Service");

            if (Proxy != null)
            {
                Proxy = null;
            }
        }

        public void StartUp()
        {
            s_Logger.Info("Start-Up Licensing Administration Console Service");

            if (Proxy == null)
            {
                // Created with the parameterless LicenseProxy constructor, not with the 90-second
                // timeout that the class constructor passes.
                Proxy = new LicenseProxy();
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the <see cref="LicenseAdministration"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes every Dispose call after the first do nothing.
            if (!m_Disposed)
            {
                // The proxy reference is cleared only when Dispose was called explicitly.
                if (disposing && Proxy != null)
                {
                    Proxy = null;
                }

                m_Disposed = true;
            }
        }

        #endregion
    }
}
