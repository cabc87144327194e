/*
 * Builds the WCF binding for the legacy raw file server. GetBinding looks up the
 * LegacyRawFileServer settings from ServiceBindingSettingsFactory and hands them, together with
 * the address, to BindingFactory.
 */
using System.ServiceModel.Channels;
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    internal sealed class LegacyRawFileServerWcfCertAddressBinding : WcfCertificateAddressBindingBase, IWcfCertificateAddressBinding
	{

        public LegacyRawFileServerWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion):base(certificateVersion){}

        public System.ServiceModel.Channels.Binding GetBinding(string serviceAddress)
		{
			// No version is passed here, so the settings use the default startup certificate
			// version rather than the one given to the constructor.
			var serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.LegacyRawFileServer);
			return BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
		}

        public override string ToString()
        {
			return string.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }
}
