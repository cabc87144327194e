using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// Two services are the same service when name and address match (ignoring case).
	/// </summary>
	public class ServiceInfoComparer : IEqualityComparer<ServiceInfo>
	{
		public bool Equals(ServiceInfo x, ServiceInfo y)
		{
			if (ReferenceEquals(x, y))
				return true;
			if (x == null || y == null)
				return false;
			return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(x.Address, y.Address, StringComparison.OrdinalIgnoreCase);
		}

		public int GetHashCode(ServiceInfo obj)
		{
			return obj == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name ?? string.Empty);
		}
	}

	/// <summary>
	/// As <see cref="ServiceInfoComparer"/>, and the service data must be alike too.
	/// </summary>
	public class ServiceInfoDataComparer : IEqualityComparer<ServiceInfo>
	{
		private readonly ServiceInfoComparer m_Comparer = new ServiceInfoComparer();

		public bool Equals(ServiceInfo x, ServiceInfo y)
		{
			if (ReferenceEquals(x, y))
				return true;
			return m_Comparer.Equals(x, y) && XNode.DeepEquals(x.ServiceData, y.ServiceData);
		}

		public int GetHashCode(ServiceInfo obj)
		{
			return m_Comparer.GetHashCode(obj);
		}
	}
}

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// Names of the elements discovery adds to a service's data.
	/// </summary>
	public static class ServiceInfoPropertyNames
	{
		/// <summary>Marks a subscriber update that asks the discovery server to drop subscribers it cannot reach.</summary>
		public const string RemoveProblemSubscriberTag = "RemoveProblemSubscriber";
	}
}
