using System;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// The services of one type, as sent to subscribers when they change.
	/// </summary>
	public class DiscoveryEventArgs : EventArgs
	{
		public DiscoveryEventArgs(Collection<ServiceInfo> services, ServiceType type)
		{
			Services = services;
			ServiceType = type;
		}

		public Collection<ServiceInfo> Services { get; private set; }

		public ServiceType ServiceType { get; private set; }
	}

	/// <summary>
	/// The configuration data a service info provider hands to discovery.
	/// </summary>
	public class ServiceInfoProviderEventsArgs : EventArgs
	{
		public ServiceInfoProviderEventsArgs(string configurationData)
		{
			ConfigurationData = configurationData;
		}

		public string ConfigurationData { get; private set; }
	}

	/// <summary>
	/// Placed on an entry assembly: the service types whose lookups are not filtered by the
	/// current user's access rights.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class DiscoveryResourceVisibilityAttribute : Attribute
	{
		public DiscoveryResourceVisibilityAttribute(params ServiceType[] serviceTypes)
		{
			ServiceTypes = serviceTypes ?? new ServiceType[0];
		}

		public ServiceType[] ServiceTypes { get; private set; }
	}
}
