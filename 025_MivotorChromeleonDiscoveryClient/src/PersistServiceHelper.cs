using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Static helper class containing methods for manipulating the XML in the discovery persist file.
	/// </summary>
	internal static class PersistServiceHelper
	{
		private static readonly string m_XmlNodeDiscoveryInfo =	"DiscoveryInfo";
		private static readonly string m_XmlNodeDataServer =	"DataServers";
		private static readonly string m_XmlNodeDataVault =		"DataVaults";
		private static readonly string m_XmlNodeInstrumentServer ="InstrumentServers";
		private static readonly string m_XmlNodeInstrument =	"Instruments";
		private static readonly string m_XmlNodeClient =		"Clients";
		private static readonly string m_XmlNodePanel =			"Panels";
		private static readonly string m_XmlNodePanelSet =		"PanelSet";
		private static readonly string m_XmlNodeWorkstation =	"Workstations";
		private static readonly string m_XmlNodeUpdater =		"Updaters";

		private static readonly string m_XmlAttributeName =		"Name";
		private static readonly string m_XmlAttributeAddress =		"Address";


		private static readonly string m_XmlElementServer =		"Server";
		private static readonly string m_XmlElementConnection = "Connection";

		private static readonly string m_XmlSelectDataServer =	"//DataServers/" + m_XmlElementServer;
		private static readonly string m_XmlSelectDataVault =	"//DataVaults/" + m_XmlElementServer;
		private static readonly string m_XmlSelectInstrumentServer =	"//InstrumentServers/" + m_XmlElementServer;
		private static readonly string m_XmlSelectInstrument =	"//Instruments/" + m_XmlElementServer;
		private static readonly string m_XmlSelectPanel =		"//Panels/" + m_XmlElementServer;
		private static readonly string m_XmlSelectPanelSet =	"//PanelSet/" + m_XmlElementServer;
		private static readonly string m_XmlSelectClient =		"//Clients/" + m_XmlElementServer;
		private static readonly string m_XmlSelectWorkstation =	"//Workstations/" + m_XmlElementServer;
		private static readonly string m_XmlSelectUpdater =		"//Updaters/" + m_XmlElementServer;

		private static ServiceInfoComparer m_Comparer =			new ServiceInfoComparer();
		private static ServiceInfoDataComparer m_DataComparer =	new ServiceInfoDataComparer();
		private static XElementComparer m_ElementComparer =		new XElementComparer();

		/// <summary>
		/// Creates an empty document with the base structure needed for this component.
		/// </summary>
		/// <returns></returns>
		public static XElement CreateEmptyDocument()
		{
			return new XElement(m_XmlNodeDiscoveryInfo,
				new XElement(m_XmlNodeInstrumentServer, string.Empty),
				new XElement(m_XmlNodeInstrument, string.Empty),
				new XElement(m_XmlNodeDataServer, string.Empty),
				new XElement(m_XmlNodePanel, string.Empty),
				new XElement(m_XmlNodePanelSet, string.Empty),
				new XElement(m_XmlNodeClient, string.Empty),
				new XElement(m_XmlNodeWorkstation, string.Empty));
		}

		/// <summary>
		/// Purges the document of any elements with poorly specified hosts.
		/// </summary>
		/// <param name="doc"></param>
		public static void PurgeBadHostRecords(XDocument doc)
		{
			foreach (ServiceType serviceType in ServiceInfo.MovableServiceTypes)
			{
				IEnumerable<XElement> nodes = GetNodesOfType(doc, serviceType);
				// Convert returns null for a malformed node, which is skipped here and left in
				// place.
				IEnumerable<XElement> badHosts = nodes.Where(item =>
				{
					var info = Convert(item);
					return (null != info) && info.HasPoorlySpecifiedHost;
				});
				// The matches are copied to a list before any node is removed, because the query
				// reads the live tree and removing nodes while it is still being enumerated would
				// change the sequence under it.
				var list = badHosts.ToList();
				list.ForEach(node => node.Remove());
			}
		}

		/// <summary>
		/// Registers the canonical hosts of the stored services as fixed hosts.
		/// </summary>
		/// <param name="doc"></param>
		public static void AddFixedHosts(XDocument doc)
		{
			foreach (ServiceType serviceType in ServiceInfo.MovableServiceTypes)
			{
				IEnumerable<XElement> nodes = GetNodesOfType(doc, serviceType);
				// Only canonical hosts are registered; each service type adds its own batch.
				var hosts = nodes.Select(item => Convert(item)).OfType<ServiceInfo>().Where(item => item.IsHostCanonical).Select(item => item.UriHost);
				UriHelper.AddFixedHostNames(hosts.ToArray());
			}
		}

		/// <summary>
		/// Gets the name of the node used by the server of the provided service type.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		static string ServerNodeName(ServiceType type)
		{
			switch (type)
			{
				case ServiceType.DataServer:
					return m_XmlNodeDataServer;

				case ServiceType.DataVault:
					return m_XmlNodeDataVault;
				case ServiceType.InstrumentServer:
					return m_XmlNodeInstrumentServer;
				case ServiceType.Instrument:
					return m_XmlNodeInstrument;
				case ServiceType.UserExperiencePanel:
				{
					return m_XmlNodePanel;
				}
				case ServiceType.UserExperiencePanelSet:
				{
					return m_XmlNodePanelSet;
				}
				case ServiceType.Client:
				{
					return m_XmlNodeClient;
				}
				case ServiceType.Workstation:
				{
					return m_XmlNodeWorkstation;
				}
				case ServiceType.Updater:
					return m_XmlNodeUpdater;
				default:
					// Types without a section, such as ServiceType.All, are rejected here.
					throw new ArgumentOutOfRangeException("type");
			}
		}

		/// <summary>
		/// Attempts to find the server node which corresponds to the specified service. True
		/// is returned if the server node is found, with a reference to it set in <paramref name="serverNode"/>.
		/// </summary>
		/// <param name="serviceInfo"></param>
		/// <param name="nodes"></param>
		/// <param name="serverNode"></param>
		/// <returns></returns>
		static bool GetServerNode(ServiceInfo serviceInfo, IEnumerable<XElement> nodes, out XElement serverNode)
		{
			// Only the first matching node is returned, so any further duplicates are left
			// untouched by update and remove.
			serverNode = nodes.FirstOrDefault(node => m_Comparer.Equals(Convert(node), serviceInfo));
			return null != serverNode;
		}

		/// <summary>
		/// Determines whether the given service already exists in the repository.
		/// </summary>
		static bool IsServicePublished(ServiceInfo serviceInfo, IEnumerable<ServiceInfo> services)
		{
			return services.Any(service => m_Comparer.Equals(service, serviceInfo));
		}
		static bool CanAddService(ServiceType type, ServiceInfo serviceInfo, IEnumerable<ServiceInfo> services)
		{
			// The type must be one of ServiceInfo.ServiceTypes, even though ServerNodeName maps
			// more types than that.
			if (!ServiceInfo.ServiceTypes.Contains(type))
			{
				return false;
			}
			Exception exception;
			if (!IsServiceValid(serviceInfo, out exception))
			{
				return false;
			}
			if (IsServicePublished(serviceInfo, services))
			{
				return false;
			}
			return true;
		}



		/// <summary>
		/// Compares the two documents to determine whether they are different.
		/// </summary>
		public static bool ServicesEqual(XDocument leftDoc, XDocument rightDoc, ServiceType type)
		{
			// A null document compares equal only to another null document. When both documents
			// lack the section, they are equal; when only one has it, they are not.
			if ((null != leftDoc) && (null != rightDoc))
			{
				string name = ServerNodeName(type);
				XElement leftElement = leftDoc.Root.Element(name);
				XElement rightElement = rightDoc.Root.Element(name);
				if ((null != leftElement) && (null != rightElement))
				{
					// The text comparison is strict. Differences in attribute order or formatting
					// make the two sections unequal even when their content matches.
					return leftElement.ToString() == rightElement.ToString();
				}
				if ((null == leftElement) && (null == rightElement))
				{
					return true;
				}
			}
			else if ((null == leftDoc) && (null == rightDoc))
			{
				return true;
			}
			return false;
		}

		public static IEnumerable<ServiceType> CompareServices(XDocument leftDoc, XDocument rightDoc)
		{
			var result = new List<ServiceType>();
			foreach (var type in ServiceInfo.ServiceTypes)
			{
				if (!ServicesEqual(leftDoc, rightDoc, type))
					result.Add(type);
			}
			return result;
		}

		/// <summary>
		/// Returns true if <paramref name="serviceInfo"/> is valid as far as is determinable from
		/// examining a ServiceInfo instance.
		/// </summary>
		public static bool IsServiceValid(ServiceInfo serviceInfo, out Exception exception)
		{
			// The exception is set before the checks, so a null service or a blank name or address
			// returns false with an ArgumentNullException.
			exception = new ArgumentNullException("serviceInfo");
			if ((null != serviceInfo)
				&& !string.IsNullOrWhiteSpace(serviceInfo.Name)
				&& !string.IsNullOrWhiteSpace(serviceInfo.Address))
			{
				Uri uri;

				// Relative Uri is ok because the address could refer to a non-HTTP address.
				if (!Uri.TryCreate(serviceInfo.Address, UriKind.RelativeOrAbsolute, out uri))
				{
					exception = new UriFormatException();
					return false;
				}
				// The element is saved through an XmlWriter because XElement accepts some values,
				// such as characters not allowed in XML, that fail only when written.
				XDocument doc = new XDocument(new XElement("Root"));
				doc.Root.Add(ToXElement(serviceInfo));
				return IsDocValid(doc, out exception);
			}
			return false;
		}

		/// <summary>
		/// Converts the specified ServiceInfo instance to a Server node, XML element which conforms
		/// to the DiscoveryServer schema.
		/// </summary>
		/// <param name="serviceInfo"></param>
		/// <returns></returns>
		static XElement ToXElement(this ServiceInfo serviceInfo)
		{
			var element = new XElement(m_XmlElementServer,
				new XAttribute(m_XmlAttributeName, serviceInfo.Name),
				serviceInfo.ServiceData,
				new XElement(m_XmlElementConnection,
					new XAttribute(m_XmlAttributeAddress, serviceInfo.Address)));
			return element;
		}

		/// <summary>
		/// Returns true if <paramref name="doc"/> can be written.
		/// </summary>
		/// <remarks>Ensures that an exception will not be thrown if the resulting document is
		/// to be eventually written with XmlWriter.</remarks>
		public static bool IsDocValid(XDocument doc, out Exception exception)
		{
			exception = null;
			// The output is discarded; only whether saving throws matters.
			using (var stream = new MemoryStream())
			{
				using (var writer = XmlWriter.Create(stream))
				{
					try
					{
						doc.Save(writer);
					}
					catch (Exception ex)
					{
						// A failure is returned through the out parameter instead of being thrown.
						exception = ex;
					}
				}
			}
			return (null == exception);
		}

		/// <summary>
		/// Adds the specified service to the document.  Fails silently if
		/// the passed ServiceInfo instance is not valid, or if it previously
		/// exists in the document.
		/// </summary>
		/// <returns>True if <paramref name="serviceInfo"/> was added.</returns>
		public static bool AddService(XDocument doc, ServiceType type, ServiceInfo serviceInfo)
		{
			// The whole section of this type is read, so the duplicate check covers every stored
			// service of that type.
			var services = GetServices(doc, type, info => true);
			return AddService(doc, type, serviceInfo, services);
		}

		/// <summary>
		/// Adds the specified service to the document.  Fails silently if
		/// the passed ServiceInfo instance is not valid, or if it previously
		/// exists in the document.
		/// </summary>
		/// <param name="doc">The doc.</param>
		/// <param name="type">The type.</param>
		/// <param name="serviceInfo">The service info.</param>
		/// <param name="services"></param>
		/// <returns>True if <paramref name="serviceInfo"/> was added.</returns>
		public static bool AddService(this XDocument doc, ServiceType type, ServiceInfo serviceInfo, IEnumerable<ServiceInfo> services)
		{
			if (CanAddService(type, serviceInfo, services))
			{
				string ownerNodeName = ServerNodeName(type);
				// The section is created on demand, because a document may lack it, for example
				// DataVaults in the empty document.
				XElement ownerNode = doc.Root.Element(ownerNodeName);

				if (null == ownerNode)
				{
					ownerNode = new XElement(ownerNodeName);
					doc.Root.Add(ownerNode);
				}
				var newElement = ToXElement(serviceInfo);
				ownerNode.Add(newElement);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the 'ServiceData' element associated with the provided ServiceInfo instance.
		/// </summary>
		/// <param name="serviceInfo">The descriptor for the associated service.</param>
		/// <param name="nodes">The list of nodes.</param>
		/// <param name="dataNode">The out parameter to fill with the data node.</param>
		/// <returns>Returns true if being described by <paramref name="serviceInfo"/> is found.</returns>
		static bool GetServiceDataNode(ServiceInfo serviceInfo, IEnumerable<XElement> nodes, out XElement dataNode)
		{
			dataNode = null;
			XElement ownerNode;
			if (GetServerNode(serviceInfo, nodes, out ownerNode))
			{
				dataNode = ServiceInfo.GetServiceDataNode(ownerNode);
			}

			return (null != dataNode);
		}

		/// <summary>
		/// Replaces the content of <paramref name="dataNode"/> with <paramref name="newData"/> unless both
		/// are structurally the same. Returns true if the data node was changed.
		/// </summary>
		static bool UpdateDataNode(XElement dataNode, XElement newData)
		{
			// Clearing the data when newData is null still counts as a change, even if the node
			// was already empty.
			bool dataChanged = true;

			if (null != newData)
			{
				newData = ServiceInfo.WrapServiceDataNode(newData);

				// The node's attributes (whether the service is registered, its version) are taken over as well.
				bool attributesChanged = !dataNode.Attributes().Select(attribute => attribute.ToString()).SequenceEqual(newData.Attributes().Select(attribute => attribute.ToString()));
				if (attributesChanged)
				{
					dataNode.ReplaceAttributes(newData.Attributes().Select(attribute => new XAttribute(attribute)));
				}

				// Determine whether the existing data node is basically the same as newData.
				if (!dataNode.Elements().SequenceEqual(newData.Elements(), m_ElementComparer))
				{
					dataNode.RemoveNodes();

					// Create a new element with the old content
					// so that there is no reference to newData.
					foreach (var element in newData.Elements())
					{
						// Each element is copied, so later edits to the caller's data cannot reach
						// the document.
						dataNode.Add(new XElement(element));
					}
				}
				else
				{
					// Since data wasn't added or changed, no need
					// to update in Synchronize.
					dataChanged = attributesChanged;
				}
			}
			else
			{
				dataNode.RemoveNodes();
			}

			return dataChanged;
		}

		/// <summary>
		/// Updates the publishing location to the information provided in <paramref name="serviceInfo"/>.
		/// </summary>
		/// <param name="doc">The XDocument to operate on.</param>
		/// <param name="type">The type to match objects again.</param>
		/// <param name="serviceInfo">The service info.</param>
		/// <returns>True if update succeeds.</returns>
		public static bool UpdateService(XDocument doc, ServiceType type, ServiceInfo serviceInfo)
		{
			return UpdateService(serviceInfo, GetNodesOfType(doc, type));
		}

		/// <summary>
		/// Updates the given service. Returns true if the service was updated, false otherwise.
		/// </summary>
		public static bool UpdateService(ServiceInfo serviceInfo, IEnumerable<XElement> nodes)
		{
			if (null == serviceInfo)
			{
				throw new ArgumentNullException("serviceInfo");
			}
			if (null == nodes)
			{
				throw new ArgumentNullException("nodes");
			}
			XElement ownerNode;
			return GetServerNode(serviceInfo, nodes, out ownerNode) && UpdateServiceNodeInternals(serviceInfo, ownerNode);
		}

		private static bool UpdateServiceNodeInternals(ServiceInfo serviceInfo, XElement ownerNode)
		{
			// Set the new name
			XAttribute nameAttribute = ownerNode.Attribute(m_XmlAttributeName);
			// A missing Name attribute or Connection/Address is left missing and is not created
			// here.
			if (nameAttribute != null)
				nameAttribute.SetValue(serviceInfo.Name);

			// Set the new address
			XElement connection = ownerNode.Element(m_XmlElementConnection);
			if (connection != null)
			{
				XAttribute addressAttribute = connection.Attribute(m_XmlAttributeAddress);
				if (addressAttribute != null)
					addressAttribute.SetValue(serviceInfo.Address);
			}

			// Determine whether data has been added.
			XElement ownerData = ServiceInfo.GetServiceDataNode(ownerNode);
			bool result = UpdateDataNode(ownerData, serviceInfo.ServiceData);
			return result;
		}

		public static bool UpdateOrCreateService(XDocument doc, ServiceType type, ServiceInfo serviceInfo)
		{
			IEnumerable<ServiceInfo> services;
			IEnumerable<XElement> nodes = GetNodesOfType(doc, type);
			// OfType drops the nulls that Convert returns for malformed nodes, so those nodes take
			// no part in the duplicate check.
			services = nodes.Select(Convert).OfType<ServiceInfo>();
			return UpdateOrCreateService(doc, type, serviceInfo, nodes, services);
		}

		public static bool UpdateOrCreateService(XDocument doc, ServiceType type, ServiceInfo serviceInfo, IEnumerable<XElement> nodes, IEnumerable<ServiceInfo> services)
		{
			if (null == serviceInfo)
			{
				throw new ArgumentNullException("serviceInfo");
			}
			if (null == nodes)
			{
				throw new ArgumentNullException("nodes");
			}
			XElement ownerNode;
			// An existing entry is updated without the validation that AddService performs; only
			// new entries are validated.
			return GetServerNode(serviceInfo, nodes, out ownerNode)
				? UpdateServiceNodeInternals(serviceInfo, ownerNode)
				: AddService(doc, type, serviceInfo, services);
		}

		/// <summary>
		/// Removes all elements in the document that match the given
		/// service info (matching is done based on name and address.)
		/// </summary>
		/// <returns>True if an element is found and removed.</returns>
		public static bool RemoveService(XDocument doc, ServiceType type, ServiceInfo serviceInfo)
		{
			return RemoveService(serviceInfo, GetNodesOfType(doc, type));
		}

		public static bool RemoveService(ServiceInfo serviceInfo, IEnumerable<XElement> nodes)
		{
			XElement ownerNode;
			if (GetServerNode(serviceInfo, nodes, out ownerNode))
			{
				ownerNode.Remove();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Replaces any published services in the document with the specified service infos.
		/// </summary>
		/// <returns>True if the document is changed.</returns>
		public static bool ReplaceServices(XDocument document, ServiceType serviceType, IEnumerable<ServiceInfo> services)
		{
			return ReplaceServices(document, serviceType, services,  (info, type) => { return false; });
		}


		/// <summary>
		/// Replaces any published services in the document with the specified service infos.
		/// </summary>
		/// <returns>True if the document is changed.</returns>
		public static bool ReplaceServices(XDocument document, ServiceType type, IEnumerable<ServiceInfo> services, Func<ServiceInfo, ServiceType, bool> exclude)
		{
			// The nodes are copied into a list so that removing them later does not disturb the
			// XPath result.
			List<XElement> nodes = new List<XElement>(GetNodesOfType(document, type));
			var serviceNodeMap = new Dictionary<XElement, ServiceInfo>();
			var excludedNodes = new List<XElement>();
			foreach (var node in nodes)
			{
				var info = Convert(node);
				if (exclude(info, type) == false)
				{
					serviceNodeMap.Add(node, info);
				}
				else
				{
					excludedNodes.Add(node);
				}
			}
			// This query is lazy, so it is evaluated twice: once by the comparison and once by the
			// add loop. The exclude delegate therefore runs twice for each incoming service and
			// should give the same answer both times.
			var newServicesToAdd = services.Where(info => !exclude(info, type));

			// This comparison is order-sensitive. Stored [A, B] against incoming [B, A] counts as
			// a change, so every non-excluded node is removed and re-added in the incoming order.
			bool update = !serviceNodeMap.Values.SequenceEqual(newServicesToAdd, m_DataComparer);

			if (update)
			{
				foreach (var node in serviceNodeMap.Keys)
				{
					node.Remove();
				}

				// Excluded nodes stay in the document, so an incoming service equal to one of them
				// is not added a second time.
				var excludedServices = excludedNodes.Select(Convert).OfType<ServiceInfo>();
				foreach (var service in newServicesToAdd)
				{
					// Duplicates are checked only against the excluded entries, not against
					// services added earlier in this loop. Validation and type checks in
					// AddService still apply, so an invalid incoming service is skipped even
					// though the method reports a change.
					AddService(document, type, service, excludedServices);
				}
			}
			return update;
		}

		/// <summary>
		/// Convenience method for converting an XElement to a ServiceInfo, safely.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private static ServiceInfo Convert(XElement element)
		{
			if (null != element)
			{
				var nameAttribute = element.Attribute(m_XmlAttributeName);
				var connectionNode = element.XPathSelectElement(m_XmlElementConnection);

				if ((null != nameAttribute) && (null != connectionNode))
				{
					var addressAttribute = connectionNode.Attribute(m_XmlAttributeAddress);

					if (null != addressAttribute)
					{
						var dataNode = ServiceInfo.GetServiceDataNode(element);

						// Whether the service is registered (online) is kept in its data node.
						return new ServiceInfo(nameAttribute.Value,
							addressAttribute.Value,
							dataNode) { Registered = (bool?)dataNode.Attribute("Registered") ?? false };
					}
				}
			}
			// Null means the element lacks a Name, a Connection or an Address; callers filter it
			// out with OfType.
			return null;
		}

		/// <summary>
		/// Gets the server nodes of the services of the given type from <paramref name="document"/>.
		/// </summary>
		public static IEnumerable<XElement> GetNodesOfType(this XDocument document, ServiceType type)
		{
			IEnumerable<XElement> nodes = null;

			if (null != document)
			{
				switch (type)
				{
					case ServiceType.DataServer:
						nodes = document.XPathSelectElements(m_XmlSelectDataServer);
						break;

					case ServiceType.DataVault:
						nodes = document.XPathSelectElements(m_XmlSelectDataVault);
						break;

					case ServiceType.InstrumentServer:
						nodes = document.XPathSelectElements(m_XmlSelectInstrumentServer);
						break;

					case ServiceType.Instrument:
						nodes = document.XPathSelectElements(m_XmlSelectInstrument);
						break;

					case ServiceType.Client:
						nodes = document.XPathSelectElements(m_XmlSelectClient);
						break;

					case ServiceType.UserExperiencePanel:
						nodes = document.XPathSelectElements(m_XmlSelectPanel);
						break;

					case ServiceType.UserExperiencePanelSet:
						nodes = document.XPathSelectElements(m_XmlSelectPanelSet);
						break;
					case ServiceType.Workstation:
						nodes = document.XPathSelectElements(m_XmlSelectWorkstation);
						break;
					case ServiceType.Updater:
						nodes = document.XPathSelectElements(m_XmlSelectUpdater);
						break;
				}
			}

			// A null document or an unmapped type gives an empty sequence rather than null, so
			// callers can enumerate the result directly.
			return nodes ?? Enumerable.Empty<XElement>();
		}

		public static void GetServices(this XDocument document, ServiceType type, Collection<ServiceInfo> addressList)
		{
			var services = GetServices(document, type, info => true);
			foreach (var info in services)
			{
				// The results are appended; the collection is not cleared first.
				addressList.Add(info);
			}
		}

		public static IEnumerable<ServiceInfo> GetServices(XDocument document, ServiceType type, Func<ServiceInfo, bool> match)
		{
			return GetServices(GetNodesOfType(document, type), match);
		}

		public static IEnumerable<ServiceInfo> GetServices(this IEnumerable<XElement> nodes, Func<ServiceInfo, bool> match)
		{
			return nodes.Select(Convert).OfType<ServiceInfo>().Where(match);
		}

		/// <summary>
		/// Creates a map with an entry for every service type, all set to active.
		/// </summary>
		public static Dictionary<ServiceType, bool> CreateActivityMap()
		{
			var activityMap = new Dictionary<ServiceType, bool>();
			// This includes ServiceType.All itself, so every enum value has a key.
			foreach (ServiceType type in Enum.GetValues(typeof(ServiceType)))
			{
				activityMap.Add(type, true);
			}
			return activityMap;
		}

		/// <summary>
		/// Sets whether events are raised for the given service type, or for every type if
		/// <paramref name="type"/> is ServiceType.All.
		/// </summary>
		public static void UpdateActivityMap(Dictionary<ServiceType, bool> activityMap, ServiceType type, bool raiseEvents)
		{
			if (ServiceType.All == type)
			{
				foreach (ServiceType serviceType in Enum.GetValues(typeof(ServiceType)))
				{
					activityMap[serviceType] = raiseEvents;
				}
			}
			else
			{
				// The indexer adds the key if it is absent, so a map not built by
				// CreateActivityMap still works.
				activityMap[type] = raiseEvents;
			}
		}

		/// <summary>
		/// Class used to compare nodes of XML documents.
		/// </summary>
		private class XElementComparer : IEqualityComparer<XElement>
		{
			public bool Equals(XElement x, XElement y)
			{
				if ((null == x) && (null == y))
				{
					return true;
				}

				// DeepEquals compares names, attributes and content structurally, not by
				// reference.
				return (null != x) && (null != y) && XNode.DeepEquals(x, y);
			}

			public int GetHashCode(XElement obj)
			{
				if (null == obj)
				{
					return 0;
				}

				return obj.GetHashCode();
			}
		}
	}
}
