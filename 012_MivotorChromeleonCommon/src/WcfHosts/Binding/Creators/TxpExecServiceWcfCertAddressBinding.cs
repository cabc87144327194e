/*
 * Builds the TxP Execution Service binding on top of RawFileServerWcfCertAddressBinding, so the
 * binding comes from the raw file server rules. It throws NotSupportedException when the resulting
 * scheme is not net.tcp.
 */
#region Using Directives

using System;
using System.ServiceModel.Channels;
using Mivotor.Common.Utilities;

#endregion

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
	internal sealed class TxpExecServiceWcfCertAddressBinding : RawFileServerWcfCertAddressBinding
	{
		private const string ReadableWcfHostNameConst = "TxP Execution Service";
		public TxpExecServiceWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion)
			: base(certificateVersion)
		{
		}

		public override System.ServiceModel.Channels.Binding GetBinding(string serviceAddress)
		{
			var binding = base.GetBinding(serviceAddress);

			// The base binding is accepted only when it uses net.tcp; any other scheme fails here,
			// naming this host and its certificate version.
			if (binding.Scheme != Uri.UriSchemeNetTcp)
			{
				throw new NotSupportedException(string.Format("{0} does not support given network protocol '{1}'.", ReadableWcfHostName, binding.Scheme));
			}

			return binding;
		}

		#region Private Methods

		private string ReadableWcfHostName
		{
			get
			{
				return GetNameInclSecurityVersion(ReadableWcfHostNameConst);
			}
		}

		#endregion //Private Methods
	}
}
