/*
 * Certificate address binding for the scheduler service. Unlike its sibling creators, it keeps the
 * certificate version from its constructor and asks ServiceBindingSettingsFactory for Scheduler
 * settings of that version before BindingFactory builds the binding.
 */
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Settings;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    internal sealed class SchedulerServiceWcfCertAddressBinding : WcfCertificateAddressBindingBase, IWcfCertificateAddressBinding
	{
		/// <summary>
		/// Passed on each GetBinding call, so the Scheduler settings never fall back to the default
		/// startup certificate version.
		/// </summary>
		private readonly TransportSecurityCertificateVersion m_CertificateVersion;

        public SchedulerServiceWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion):base(certificateVersion)
        {
            m_CertificateVersion = certificateVersion;
        }

        public System.ServiceModel.Channels.Binding GetBinding(string serviceAddress)
		{
            var serviceBindingSettings = ServiceBindingSettingsFactory.GetServiceBindingSettings(ServiceBindingSettingType.Scheduler, m_CertificateVersion);
			return BindingFactory.CreateBinding(serviceAddress, serviceBindingSettings);
		}

        public override string ToString()
        {
			return string.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }
}
