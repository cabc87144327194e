using System;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// What the data services ask discovery through <see cref="IDiscoveryAccessProvider"/> (the
	/// service locator's configuration names it): the discovery server's computer, a data vault's
	/// unavailability, whether this computer accepts only the new certificates, and the published data
	/// vault server of an address.
	/// </summary>
	public class DiscoveryAccessProvider : IDiscoveryAccessProvider
	{
		private readonly IDiscoveryAccess m_DiscoveryAccess = DiscoveryAccess.Instance;

		public string ComputerName
		{
			get { return m_DiscoveryAccess.Source.HostName; }
		}

		/// <summary>
		/// The schedule the data vault of <paramref name="requestedDataVaultUrl"/> (chrom://server/vault)
		/// publishes; null when it is not published or publishes none.
		/// </summary>
		public UnavailabilitySchedule GetUnavailability(Uri requestedDataVaultUrl)
		{
			if (requestedDataVaultUrl == null)
				throw new ArgumentNullException("requestedDataVaultUrl");
			var vaultName = Uri.UnescapeDataString(requestedDataVaultUrl.AbsolutePath.Trim('/').Split('/')[0]);
			var vault = m_DiscoveryAccess.GetServices(ServiceType.DataVault).FirstOrDefault(service =>
			{
				var names = service.Name.Split('/');
				return names.Length == 2 && names[0].IsHostMatch(requestedDataVaultUrl.Host)
				       && string.Equals(names[1], vaultName, StringComparison.OrdinalIgnoreCase);
			});
			return vault == null ? null : vault.GetUnavailabilityInfo();
		}

		/// <summary>True when this computer's discovery accepts only the new certificates.</summary>
		public bool IsEnhancedSecurityOnLocalMachineRequired()
		{
			return m_DiscoveryAccess.Source.CertificateVersions == Addressing.CertificateVersions.New;
		}

		/// <summary>The data vault server published for the host of <paramref name="originalAddress"/>; null when none is.</summary>
		public IDataVaultServerInfo GetDataVaultServer(string originalAddress)
		{
			if (string.IsNullOrEmpty(originalAddress))
				throw new ArgumentNullException("originalAddress");
			var host = new UriBuilder(originalAddress).Host;
			var server = m_DiscoveryAccess.GetServices(ServiceType.DataServer).FirstOrDefault(service => service.Host.IsHostMatch(host));
			return server == null ? null : new DataVaultServerInfo(server);
		}

		private sealed class DataVaultServerInfo : IDataVaultServerInfo
		{
			private readonly ServiceInfo m_Service;

			public DataVaultServerInfo(ServiceInfo service)
			{
				m_Service = service;
			}

			public Guid DataVaultServerId
			{
				get { return m_Service.Id(); }
			}

			public string ServerName
			{
				get { return m_Service.Name; }
			}

			public string OrgUnitName
			{
				get { return m_Service.OrgUnit; }
			}

			public object DataVaultServiceInfo
			{
				get { return m_Service; }
			}

			public bool SupportsEnhancedSecurityVersion(TransportSecurityCertificateVersion version)
			{
				// The new certificates (V2) are those discovery calls New.
				var published = version == TransportSecurityCertificateVersion.V2 ? Addressing.CertificateVersions.New : Addressing.CertificateVersions.V1;
				return (m_Service.CertificateVersions & published) == published;
			}
		}
	}
}
