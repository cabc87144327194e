/*
 * Certificate address binding for the raw file server. GetBinding fetches the RawFileServer
 * settings from ServiceBindingSettingsFactory and lets BindingFactory build the binding for the
 * given address.
 */
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
	class RawFileServerWcfCertAddressBinding:WcfCertificateAddressBindingBase, IWcfCertificateAddressBinding
	{
		public RawFileServerWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion):base(certificateVersion)
		{
		}

		/// <summary>
		/// The method is virtual and the class is not sealed, so a subclass may replace how the
		/// settings are looked up.
		/// </summary>
		public virtual System.ServiceModel.Channels.Binding GetBinding(string serviceAddress)
		{
			var serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.RawFileServer);
			return BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
		}

        public override string ToString()
        {
			return string.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }
}
