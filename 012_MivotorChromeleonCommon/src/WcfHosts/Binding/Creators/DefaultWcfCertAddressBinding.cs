/*
 * Certificate address binding that takes all of its behaviour from
 * DefaultWcfCertAddressBindingBase and only prefixes ToString with its own type name.
 */
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
    internal sealed class DefaultWcfCertAddressBinding : DefaultWcfCertAddressBindingBase, IWcfCertificateAddressBinding
	{

		public DefaultWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion):base(certificateVersion){}

        public override string ToString()
        {
			return string.Format("{0} - {1}", GetType().Name, base.ToString());
        }
    }
}
