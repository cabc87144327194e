using System;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;

namespace Mivotor.Chromeleon.Common
{
	/// <summary>
	/// Provides a generic way of contacting the Discovery services of the Chromeleon environment's Windows domain.
	/// </summary>
	public interface IDiscoveryAccessProvider
	{
		/// <summary>
		/// The host name of the machine where the discovery services have been detected on.
		/// </summary>
		string ComputerName { get; }

		/// <summary>
		/// Gets the unavailability schedule on the data vault located at a particular service URL.
		/// </summary>
		/// <param name="requestedDataVaultUrl">The requested Data Vault URL for which the information is being requested.</param>
		/// <returns></returns>
		UnavailabilitySchedule GetUnavailability(Uri requestedDataVaultUrl);

		/// <summary>
		/// Returns true if enhanced security is required on the local machine.
		/// </summary>
		/// <returns></returns>
		bool IsEnhancedSecurityOnLocalMachineRequired();

		/// <summary>
		/// Gets the Data Vault server information for the given address.
		/// </summary>
		/// <param name="originalAddress"></param>
		/// <returns></returns>
		IDataVaultServerInfo GetDataVaultServer(string originalAddress);
	}
}
