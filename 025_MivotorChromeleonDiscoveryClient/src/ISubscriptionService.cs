using System;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client
{
    /// <summary>
    /// Used to subscribe to discovery updates
    /// </summary>
	public interface ISubscriptionService
    {
        /// <summary>
        /// Subscribe to all published services of the specified type
		/// </summary>
        void Subscribe( ServiceType type, EventHandler<DiscoveryEventArgs> callback );

        /// <summary>
        /// Unsubscribe to all published services of the specified type
		/// </summary>
		void Unsubscribe( ServiceType type, EventHandler<DiscoveryEventArgs> callback );
    }
}
