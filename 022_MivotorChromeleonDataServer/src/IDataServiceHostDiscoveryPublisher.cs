/*
 * Declares how a data service host is announced in discovery: its discovery service type,
 * published name, relative and base address, and two Publish overloads, one of which also takes a
 * synchronization option.
 */
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
	internal interface IDataServiceHostDiscoveryPublisher
	{
		ServiceType DiscoveryServiceType { get; }
		string PublishedName { get; }
		string RelativeAddress { get; }
		string BaseAddress { get; }

		void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb);

		void Publish(DataServiceHost.PublishAction registerType, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync publishSync);
	}
}
