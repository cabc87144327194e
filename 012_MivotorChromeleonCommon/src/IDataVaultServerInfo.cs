using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using System;

namespace Mivotor.Chromeleon.Common
{
	/// <summary>
	/// Small class to package together
	/// - the ID of a Data Vault
	/// - the computer name of the Data Vault
	/// - the access URI of the service of the Data Vault on the server
	/// Instances of this class are returned by <see cref="IDiscoveryAccessProvider"/> implementation instance, the Discovery
	/// server having been discovered.
	/// </summary>
	public interface IDataVaultServerInfo
	{
		/// <summary>
		/// Returns the guid of the Data Vault as stored in the Discover Service database.
		/// </summary>
		Guid DataVaultServerId { get; }
		
		/// <summary>
		/// The name of the server hosting the Data Vault.
		/// </summary>
		string ServerName { get; }

		/// <summary>
		/// Returns the organisational unit name.
		/// </summary>
		string OrgUnitName { get; }

		/// <summary>
		/// Returns the Data Vault service URL
		/// </summary>
		object DataVaultServiceInfo { get; }

		/// <summary>
		/// Determines whether the Data Vault server supports the given transport security version.
		/// </summary>
		/// <param name="v2"></param>
		/// <returns>Returns <b>true</b>, if the Data Vault server has been set up for using decent encrypted transport layer security.</returns>
		bool SupportsEnhancedSecurityVersion(Mivotor.Common.Utilities.TransportSecurityCertificateVersion v2);
	}
}
