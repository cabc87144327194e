using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings
{
    /// <summary>
    /// Maps a setting type to a new settings object. Each call returns a new instance.
    /// </summary>
    internal static class ServiceBindingSettingsFactory
    {
        /// <summary>
        /// Factory method to create IServiceBindingSetting of a given type.
        /// </summary>
        /// <param name="serviceBindingSettingType">the type of IServiceBindingSetting</param>
        public static IServiceBindingSettings GetServiceBindingSettings(ServiceBindingSettingType serviceBindingSettingType)
        {
            // A null version makes the factory use the system wide startup default.
            return GetServiceBindingSettings(serviceBindingSettingType, null);
        }

        /// <summary>
        /// Factory method to create IServiceBindingSetting of a given type.
        /// </summary>
        /// <param name="serviceBindingSettingType">the type of IServiceBindingSetting</param>
        /// <param name="requestedCertificateVersion">The certificate version to be usesd. If not supplied a systemwide setting is returned.</param>
        /// <remarks>Allows e.g. upgrade from v1 binding to v2 binding</remarks>
        public static IServiceBindingSettings GetServiceBindingSettings(ServiceBindingSettingType serviceBindingSettingType, TransportSecurityCertificateVersion? requestedCertificateVersion)
        {
            // Explicit versions win; otherwise the startup default applies, so all callers without
            // a version share one setting.
            TransportSecurityCertificateVersion requestedCertificateVersionOrDefault = requestedCertificateVersion ?? ServiceBindingSettings.GetDefaultStartupCertificateVersion();

            switch (serviceBindingSettingType)
            {

                case ServiceBindingSettingType.DataService:
                   // -1 is passed for the buffer size by every case that takes one.
                   return new DataServiceServiceBindingSettings(requestedCertificateVersionOrDefault, -1);
               
                case ServiceBindingSettingType.LegacyRawFileServer:
                    // Legacy and raw file server use named pipe transport security; the scheduler
                    // uses none.
                    return new LegacyRawFileServerServiceBindingSettings(requestedCertificateVersionOrDefault , System.ServiceModel.NetNamedPipeSecurityMode.Transport);   
                     
                case ServiceBindingSettingType.RawFileServer:
                    return new RawFileServerExtServiceBindingSettings(requestedCertificateVersionOrDefault, System.ServiceModel.NetNamedPipeSecurityMode.Transport, -1);   
                
                case ServiceBindingSettingType.Scheduler:
                    return new SchedulerServiceBindingSettings(requestedCertificateVersionOrDefault, System.ServiceModel.NetNamedPipeSecurityMode.None, -1);

                case ServiceBindingSettingType.DataProcessingService:
                    return new DataProcessingServiceBindingSettings(requestedCertificateVersionOrDefault, -1);   
                   
                default:
                    // Unknown types get general default settings, and the requested version is
                    // ignored.
                    return Mivotor.Common.Utilities.ServiceBindingSettings.CreateDefaultSettings();
            }
        }



    }

}
