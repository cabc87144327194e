/*
 * Shared base for host controllers. Subclasses provide the host list and the raw file server host;
 * the base supplies the machine's host name and shuts down the raw file server host.
 */
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.RawFileServer;
using Mivotor.Chromeleon.Data.RawFileServer.Server;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Common.Utilities;
using TransportSecurityCertificateVersion = Mivotor.Common.Utilities.TransportSecurityCertificateVersion;
using TransportSecurityStrategyFactory = Mivotor.Chromeleon.Common.WcfHosts.TransportSecurityStrategyFactory;

namespace Mivotor.Chromeleon.Data.Server
{
	internal abstract class DataVaultServerHostsControllerBase
	{
        private string m_HostName;

        public abstract List<IDataServiceHost> Hosts { get; }
		protected abstract IRawFileServerHost FileServerHost { get; }
		
		public string HostName
		{
			get
			{
				// Dns.GetHostName is called on the first read, and again on any read while the
				// cached value is null or empty. Once a non-empty name is stored, it is reused.
				if (string.IsNullOrEmpty(m_HostName))
				{
					m_HostName = Dns.GetHostName();
				}
				return m_HostName;
			}
		}

		public void ShutDownRawFileServerHost()
		{
			FileServerHost.ShutDown();
		}
	}
}
