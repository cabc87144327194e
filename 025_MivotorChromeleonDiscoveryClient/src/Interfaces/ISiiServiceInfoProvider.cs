using System;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client.Interfaces
{
	/// <summary>
	/// Lets SII learn when a live service's connection data in discovery needs refreshing.
	/// </summary>
	public interface ISiiServiceInfoProvider
    {
		/// <summary>
		/// This is a way to notify SII to update the connection information in Discovery when the service is alive.
		/// Caller of this method should verify that 
		/// 		Service.IsAlive == true before calling.
		/// </summary>
		event EventHandler<ServiceInfoProviderEventsArgs> UpdateConfigurationData;

    }
}
