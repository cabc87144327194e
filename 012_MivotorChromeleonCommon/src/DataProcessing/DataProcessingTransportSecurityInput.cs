/*
 * Supplies transport-security parameters for the data processing endpoint: a fixed internal host
 * name, the address to reach, and the URI schemes it accepts. The host-name constructor builds a
 * net.tcp address on port 1325, and the parameterless constructor targets localhost with the same
 * port and path.
 */
using System;
using Mivotor.Chromeleon.Common.WcfHosts;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	public class DataProcessingTransportSecurityInput : ITransportSecurityStrategyParameters
	{
		private static readonly string s_RelativePath = "Chromeleon/DataProcessing";
		private static readonly string s_LocalAddress = "net.tcp://localhost:1325/" + s_RelativePath;
		private readonly string m_OriginalAddress;

		public DataProcessingTransportSecurityInput(string serverHostName)
		{
			var serverUriBuilder = new UriBuilder
			{
				Scheme = "net.tcp",
				Host = serverHostName,
				Port = 1325,
				Path = s_RelativePath
			};
			m_OriginalAddress = serverUriBuilder.Uri.AbsoluteUri;
		}

		public DataProcessingTransportSecurityInput()
		{
			m_OriginalAddress = s_LocalAddress;
		}

		public InternalWcfHostNames InternalWcfHostName
		{
			get
			{
				return InternalWcfHostNames.DataProcessingService;
			}
		}

		public string OriginalAddress
		{
			get
			{
				return m_OriginalAddress;
			}
		}

		public Boolean IsSupportedScheme(String scheme)
		{
			// Only net.tcp and net.pipe are accepted; any other scheme, including null, returns
			// false.
			if (scheme == Uri.UriSchemeNetTcp)
			{
				return true;
			}

			if (scheme == Uri.UriSchemeNetPipe)
			{
				return true;
			}

			return false;
		}
	}
}
