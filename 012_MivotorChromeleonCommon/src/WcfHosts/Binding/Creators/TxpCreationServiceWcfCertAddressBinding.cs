/*
 * Builds the WCF binding for the TxP Creation Service host and accepts it only when its scheme is
 * net.tcp. The binding comes from DefaultWcfCertAddressBindingBase for the given address, and this
 * class adds just the scheme check. Its error message names the host together with its certificate
 * security version.
 */
#region Using Directives

using System;
using System.ServiceModel.Channels;
using Mivotor.Common.Utilities;

#endregion

namespace Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators
{
	internal sealed class TxpCreationServiceWcfCertAddressBinding : DefaultWcfCertAddressBindingBase, IWcfCertificateAddressBinding, ICertificateEndpointUtil
	{
		private const string ReadableWcfHostNameConst = "TxP Creation Service";
		private readonly string m_ReadableWcfHostName = ReadableWcfHostNameConst;

		public TxpCreationServiceWcfCertAddressBinding(TransportSecurityCertificateVersion certificateVersion)
			: base(certificateVersion)
		{
		}

		public override System.ServiceModel.Channels.Binding GetBinding(string serviceAddress)
		{
			var binding = base.GetBinding(serviceAddress);

			// Any scheme other than net.tcp is rejected here, so a caller never receives a binding
			// for another transport.
			if (binding.Scheme != Uri.UriSchemeNetTcp)
			{
				throw new NotSupportedException(
					string.Format("{0} does not support given network protocol '{1}'.",
								  ReadableWcfHostName, binding.Scheme));
			}

			return binding;
		}

		#region Private Methods

		/// <summary>
		/// Adds the certificate version to the fixed display name through the base helper; it is
		/// read only when building the error message.
		/// </summary>
		private string ReadableWcfHostName
		{
			get
			{
				return GetNameInclSecurityVersion(m_ReadableWcfHostName);
			}
		}

		#endregion //Private Methods

		public override string ToString()
		{
			return String.Format("{0} - {1}", this.GetType().Name, base.ToString());
		}
	}
}
