/*
 * Internal contract, since no access modifier is given, for a store of discovered services in
 * which each operation names a ServiceType: adding, removing, updating and listing entries,
 * subscribing per type, switching event raising and synchronizing a cache. Implementers must also
 * be disposable.
 */
using System;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client
{
	interface IPersistService : IDisposable
    {
		bool AddService( ServiceType type, ServiceInfo serviceInfo );

		bool RemoveService( ServiceType type, ServiceInfo serviceInfo );

		bool UpdateService( ServiceType type, ServiceInfo serviceInfo );

		bool SubscribeService( ServiceType type );

		void UnsubscribeService( ServiceType type );

		void RaiseEventsForType( ServiceType type, bool raiseEvents );

		Collection<ServiceInfo> GetDiscoveryServices( ServiceType type );

		bool GuaranteesAvailability { get; }

		bool IsNotifyingSubscribers { get; }

		void SynchronizeCache();

		bool IsLocal { get; }
    }
}
