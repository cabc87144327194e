/*
 * Abstract contract for every transport security strategy: an original address, a binding creator
 * and a check of the allowed URI schemes.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
	public abstract class TransportSecurityStrategy
	{
        public abstract string OriginalAddress { get; }

        internal abstract Binding.Creators.IWcfCertificateAddressBinding GetCertificateAddressBindingCreator();

		public abstract bool IsSupportedScheme(string scheme);

    }
}
