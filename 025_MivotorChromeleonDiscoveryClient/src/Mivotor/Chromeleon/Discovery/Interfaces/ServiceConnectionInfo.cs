/*
 * Holds one service type and the list of its services, and serializes them two ways: by data
 * contract through the two private fields, and through the ICmSerializable pair, which writes and
 * reads the same two named entries. The Services getter creates the list when the field is null.
 * That happens after data-contract deserialization, which skips constructors, when the data holds
 * no list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// The services of one service type, as published, stored and sent together.
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Mivotor.Chromeleon.Discovery.Interfaces")]
	public class ServiceConnectionInfo : ICmSerializable
	{
		[DataMember] private ServiceType m_ServiceType;
		[DataMember] private Collection<ServiceInfo> m_Services;

		public ServiceConnectionInfo()
			: this(ServiceType.Null)
		{
		}

		public ServiceConnectionInfo(ServiceType type)
			: this(type, Enumerable.Empty<ServiceInfo>())
		{
		}

		public ServiceConnectionInfo(ServiceType type, IEnumerable<ServiceInfo> services)
		{
			m_ServiceType = type;
			// The given sequence is copied into a new list, so later changes to the caller's
			// sequence do not reach this object; a null sequence throws in ToList.
			m_Services = new Collection<ServiceInfo>(services.ToList());
		}

		public ServiceType ServiceType { get { return m_ServiceType; } }

		public Collection<ServiceInfo> Services { get { return m_Services ?? (m_Services = new Collection<ServiceInfo>()); } }

		public override string ToString()
		{
			// This uses Services rather than the field, so a missing list prints as an empty one.
			return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", m_ServiceType, string.Join(", ", Services));
		}

		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			target.WriteObject("ServiceType", m_ServiceType);
			target.WriteObject("Services", Services.ToList());
		}

		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			m_ServiceType = source.ReadObject<ServiceType>("ServiceType", true);
			// Clearing first makes reading into an existing object replace its services rather
			// than append to them.
			Services.Clear();
			foreach (var service in source.ReadObject<List<ServiceInfo>>("Services", true))
				Services.Add(service);
		}
	}
}
