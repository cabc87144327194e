using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// A subscriber host and, per service type, whether it wants to be told of changes.
	/// </summary>
	[DataContract]
	public class ServiceSubscriptionInfo
	{
		public ServiceSubscriptionInfo(string subscriberHost, IDictionary<ServiceType, bool> services)
		{
			SubscriberHost = subscriberHost;
			Services = new Dictionary<ServiceType, bool>(services ?? new Dictionary<ServiceType, bool>());
		}

		[DataMember]
		public string SubscriberHost { get; private set; }

		[DataMember]
		public Dictionary<ServiceType, bool> Services { get; private set; }
	}
}
