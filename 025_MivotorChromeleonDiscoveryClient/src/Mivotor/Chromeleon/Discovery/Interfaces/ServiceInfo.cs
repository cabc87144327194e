using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Discovery.Interfaces
{
	/// <summary>
	/// One published service: its name, the address it is reached at and its service data (an
	/// element named "ServiceData").
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Mivotor.Chromeleon.Discovery.Interfaces")]
	public class ServiceInfo : ICmSerializable
	{
		public const string ServiceDataTag = "ServiceData";

		[DataMember] private string m_Name;
		[DataMember] private string m_Address;
		[DataMember] private XElement m_ServiceData;

		/// <summary>The types kept in the discovery document, one section each.</summary>
		public static readonly ReadOnlyCollection<ServiceType> ServiceTypes = Array.AsReadOnly(new[]
		{
			ServiceType.DataServer, ServiceType.DataVault, ServiceType.InstrumentServer, ServiceType.Instrument,
			ServiceType.UserExperiencePanel, ServiceType.UserExperiencePanelSet, ServiceType.Client, ServiceType.Workstation,
			ServiceType.Updater
		});

		/// <summary>Types whose services other computers reach, so their address must name a real host.</summary>
		public static readonly ReadOnlyCollection<ServiceType> MovableServiceTypes = Array.AsReadOnly(new[]
		{
			ServiceType.DataServer, ServiceType.DataVault, ServiceType.InstrumentServer, ServiceType.Instrument
		});

		/// <summary>Types a computer publishes only for itself.</summary>
		public static readonly ReadOnlyCollection<ServiceType> LocalPublishOnlyServiceTypes = Array.AsReadOnly(new[]
		{
			ServiceType.Client, ServiceType.Workstation
		});

		public ServiceInfo()
			: this(null, null, null)
		{
		}

		/// <summary>A service with no data of its own.</summary>
		public ServiceInfo(string name, string address)
			: this(name, address, null)
		{
		}

		/// <summary>A service with its registration, version and organizational unit.</summary>
		public ServiceInfo(string name, string address, bool registered, string version, string orgUnit)
			: this(name, address, null)
		{
			Registered = registered;
			Version = version;
			OrgUnit = orgUnit;
		}

		public ServiceInfo(string name, string address, XElement serviceData)
		{
			m_Name = name;
			m_Address = address;
			m_ServiceData = WrapServiceDataNode(serviceData);
		}

		public string Name { get { return m_Name; } }

		public string Address { get { return m_Address; } }

		public XElement ServiceData
		{
			get { return m_ServiceData ?? (m_ServiceData = new XElement(ServiceDataTag)); }
		}

		[DataMember] public DateTimeOffset? LastUpdated { get; set; }
		[DataMember] public string Acl { get; set; }
		[DataMember] public string OrgUnit { get; set; }
		[DataMember] public bool Registered { get; set; }
		[DataMember] public string Version { get; set; }

		/// <summary>The user working with the service (a console's or an instrument's user).</summary>
		[DataMember] public string User { get; set; }
		[DataMember] public string BindingVersions { get; set; }
		[DataMember] public Addressing.CertificateVersions CertificateVersions { get; set; }

		/// <summary>Whether the service compresses what it sends (an instrument server does).</summary>
		[DataMember] public bool CompressionEnabled { get; set; }

		/// <summary>The host of the address, or null when the address is no absolute URI.</summary>
		public string UriHost
		{
			get
			{
				Uri uri;
				return Uri.TryCreate(m_Address, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : null;
			}
		}

		/// <summary>The host of the service: that of its address, else its name.</summary>
		public string Host
		{
			get { return UriHost ?? m_Name; }
		}

		/// <summary>True when the address names no host other computers can reach.</summary>
		public bool HasPoorlySpecifiedHost
		{
			get
			{
				var host = UriHost;
				IPAddress ip;
				return string.IsNullOrEmpty(host) || host == "." || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
					|| (IPAddress.TryParse(host, out ip) && IPAddress.IsLoopback(ip));
			}
		}

		/// <summary>True when the host is given in full: an IP address or a fully qualified name.</summary>
		public bool IsHostCanonical
		{
			get
			{
				var host = UriHost;
				IPAddress ip;
				return !HasPoorlySpecifiedHost && (IPAddress.TryParse(host, out ip) || host.Contains("."));
			}
		}

		/// <summary>The "ServiceData" child of a server node, created when missing.</summary>
		public static XElement GetServiceDataNode(XElement ownerNode)
		{
			var dataNode = ownerNode.Element(ServiceDataTag);
			if (dataNode == null)
			{
				dataNode = new XElement(ServiceDataTag);
				ownerNode.Add(dataNode);
			}
			return dataNode;
		}

		/// <summary>
		/// A new "ServiceData" element of a publishing service: whether it is registered (online),
		/// its version and, when given, its access control list.
		/// </summary>
		public static XElement CreateServiceDataNode(bool registered, string version, IEnumerable<IAccessControlEntry> acl = null)
		{
			var node = new XElement(ServiceDataTag, new XAttribute("Registered", registered), new XAttribute("Version", version ?? string.Empty));
			if (acl != null)
				node.Add(new XElement("Acl", AccessControlHelper.AclToString(acl)));
			return node;
		}

		/// <summary>
		/// A new "ServiceData" element of a publishing service that also names its organizational unit and
		/// whether it compresses what it sends.
		/// </summary>
		public static XElement CreateServiceDataNode(bool registered, string version, IEnumerable<IAccessControlEntry> acl, string orgUnit, bool compressionEnabled)
		{
			var node = CreateServiceDataNode(registered, version, acl);
			node.Add(new XAttribute("OrgUnit", orgUnit ?? string.Empty), new XAttribute("CompressionEnabled", compressionEnabled));
			return node;
		}

		/// <summary>The data as a "ServiceData" element: itself when so named, else wrapped in one.</summary>
		public static XElement WrapServiceDataNode(XElement data)
		{
			if (data == null)
				return new XElement(ServiceDataTag);
			return data.Name == ServiceDataTag ? data : new XElement(ServiceDataTag, data);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", m_Name, m_Address);
		}

		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			target.WriteString("Name", m_Name);
			target.WriteString("Address", m_Address);
			target.WriteXmlData("ServiceData", ServiceData.ToString(SaveOptions.DisableFormatting));
			if (LastUpdated.HasValue)
				target.WriteDateTimeOffset("LastUpdated", LastUpdated.Value);
		}

		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			source.ReadString("Name", out m_Name);
			source.ReadString("Address", out m_Address);
			string data;
			m_ServiceData = source.ReadXmlData("ServiceData", out data, false) && !string.IsNullOrEmpty(data)
				? WrapServiceDataNode(XElement.Parse(data)) : new XElement(ServiceDataTag);
			DateTimeOffset lastUpdated;
			if (source.ReadDateTimeOffset("LastUpdated", out lastUpdated, false))
				LastUpdated = lastUpdated;
		}
	}
}
