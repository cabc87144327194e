/*
 * Reads values by name from the child elements of one XML element. Every named read goes through
 * Find, which throws for an absent required name and returns null for an absent optional one, so
 * reads return false only when an optional value is absent. Simple values are parsed from the
 * element text. Objects go through CmContractSerializer.ReadValue with this source passed in, so
 * nested reads get sub-sources over child elements. All sub-sources share the root's conditions
 * and known-type dictionary, so a type registered anywhere is visible throughout the tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// The <see cref="ICmSerializationSource"/> of <see cref="CmDataReader"/>: reads the child elements of
	/// <see cref="Element"/> written by <see cref="XmlSerializationTarget"/>. Sub-sources share the
	/// conditions and the known types.
	/// </summary>
	internal sealed class XmlSerializationSource : ICmSerializationSource
	{
		private readonly CmSerializationConditions m_Conditions;
		/// <summary>
		/// Each type is stored under both its full name and its stored name, so lookup works with
		/// either.
		/// </summary>
		private readonly Dictionary<string, Type> m_KnownTypes;

		public XmlSerializationSource(XmlElement element, CmSerializationConditions conditions, IEnumerable<Type> knownTypes)
			: this(element, conditions, new Dictionary<string, Type>())
		{
			// A null knownTypes list is allowed and registers nothing.
			if (knownTypes != null)
				foreach (var type in knownTypes)
					RegisterKnownObject(type);
		}

		/// <summary>
		/// Keeps the given dictionary itself, not a copy, which is what lets sub-sources share
		/// registrations.
		/// </summary>
		private XmlSerializationSource(XmlElement element, CmSerializationConditions conditions, Dictionary<string, Type> knownTypes)
		{
			Element = element;
			m_Conditions = conditions;
			m_KnownTypes = knownTypes;
		}

		public XmlElement Element { get; private set; }

		internal CmSerializationConditions ConditionSet
		{
			get { return m_Conditions; }
		}

		public string Name
		{
			// Reverses XML name encoding; "Order_x0020_Details" decodes to "Order Details".
			get { return XmlConvert.DecodeName(Element.LocalName); }
		}

		public ICmSerializationConditions Conditions
		{
			get { return m_Conditions; }
		}

		public IEnumerable<ICmSerializationSource> SubSources
		{
			// A snapshot list; each entry is a new sub-source over one child element.
			get { return CmContractSerializer.ChildElements(Element).Select(e => (ICmSerializationSource)CreateSubSource(e)).ToList(); }
		}

		internal XmlSerializationSource CreateSubSource(XmlElement element)
		{
			return new XmlSerializationSource(element, m_Conditions, m_KnownTypes);
		}

		public ICmSerializationSource GetSubSource(string name, bool required = true)
		{
			var element = Find(name, required);
			// Null is returned only for an absent optional name; an absent required one throws in
			// Find.
			return element == null ? null : CreateSubSource(element);
		}

		public void RegisterKnownObject(Type type)
		{
			// A type already present under both names stops the recursion. If A lists B and B
			// lists A, registering A adds A, recurses into B, and B's call for A returns at once.
			if (type == null || m_KnownTypes.ContainsKey(type.FullName) && m_KnownTypes.ContainsKey(CmContractSerializer.GetStoredTypeName(type)))
				return;
			m_KnownTypes[type.FullName] = type;
			m_KnownTypes[CmContractSerializer.GetStoredTypeName(type)] = type;
			foreach (var known in CmContractSerializer.GetContractKnownTypes(type))
				RegisterKnownObject(known);
		}

		/// <summary>The type stored as <paramref name="typeName"/>: a known type, else a type of a loaded assembly.</summary>
		internal Type FindKnownType(string typeName)
		{
			Type type;
			if (m_KnownTypes.TryGetValue(typeName, out type))
				return type;
			// Type.GetType is tried first. Then each loaded assembly is asked in turn until one
			// resolves the name, and the first match wins. A type found this way is not added to
			// m_KnownTypes.
			type = Type.GetType(typeName, false);
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (type != null)
					break;
				type = assembly.GetType(typeName, false);
			}
			return type;
		}

		public bool IsNull(string name, bool required)
		{
			var element = Find(name, required);
			// An absent optional value counts as not null.
			return element != null && CmContractSerializer.IsNullElement(element);
		}

		public bool ReadString(string name, out string value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadBoolean(string name, out bool value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadInteger(string name, out int value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadDouble(string name, out double value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadDecimal(string name, out decimal value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadGuid(string name, out Guid value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadDateTime(string name, out DateTime value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadDateTimeOffset(string name, out DateTimeOffset value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadUri(string name, out Uri value, bool required = true)
		{
			return ReadSimple(name, out value, required);
		}

		public bool ReadXmlData(string name, out string xmlData, bool required)
		{
			// xmlData stays null both when the value is absent and when the element is marked
			// null.
			xmlData = null;
			var element = Find(name, required);
			if (element == null)
				return false;
			if (!CmContractSerializer.IsNullElement(element))
				xmlData = element.InnerXml;
			return true;
		}

		public bool ReadXmlData(string name, XmlWriter writer, bool required)
		{
			var element = Find(name, required);
			if (element == null)
				return false;
			foreach (XmlNode node in element.ChildNodes)
				node.WriteTo(writer);
			// Flushed so the caller's underlying output holds the copied nodes when this returns.
			writer.Flush();
			return true;
		}

		/// <summary>
		/// The present flag is dropped, so an absent optional value gives default(T).
		/// </summary>
		public T ReadKnownObject<T>(string name, bool required = true)
		{
			T value;
			ReadKnownObject(name, out value, required);
			return value;
		}

		public bool ReadKnownObject<T>(string name, out T value, bool required)
		{
			return ReadObject(name, default(T), required, out value);
		}

		public bool ReadKnownObject(string name, ref object value, bool required)
		{
			return ReadKnownObject(name, ref value, typeof(object), required);
		}

		public bool ReadKnownObject(string name, ref object value, Type type, bool required)
		{
			var element = Find(name, required);
			if (element == null)
				return false;
			// value is replaced only when the element is found; otherwise the caller's object
			// stays as it was.
			value = CmContractSerializer.ReadValue(element, type, null, this);
			return true;
		}

		public T TryReadKnownObject<T>(string name, T defaultValue)
		{
			T value;
			// defaultValue is used only when the name is absent. A present element that reads as
			// null gives default(T).
			return ReadObject(name, default(T), false, out value) ? value : defaultValue;
		}

		public T ReadObject<T>(string name, bool required)
		{
			return ReadKnownObject<T>(name, required);
		}

		public T ReadObject<T>(string name, T obj, bool required = true)
		{
			T result;
			ReadObject(name, obj, required, out result);
			return result;
		}

		public bool ReadObject<T>(string name, T obj, out T dataObject)
		{
			// Unlike ReadObject<T>(name, obj, required = true), this overload treats the value as
			// optional.
			return ReadObject(name, obj, false, out dataObject);
		}

		public bool ReadObject<T>(string name, T obj, bool required, out T dataObject)
		{
			return Read(name, obj, null, required, out dataObject);
		}

		public T ReadKnownObject<T>(string name, Type unknownTypeAs, bool required)
		{
			T value;
			Read(name, default(T), unknownTypeAs, required, out value);
			return value;
		}

		private bool Read<T>(string name, T obj, Type unknownTypeAs, bool required, out T dataObject)
		{
			// Set first so that an absent optional value hands back the caller's obj unchanged.
			dataObject = obj;
			var element = Find(name, required);
			if (element == null)
				return false;
			var value = CmContractSerializer.ReadValue(element, typeof(T), obj, this, unknownTypeAs);
			// Null passes the check. For example, an element that reads as a string under
			// ReadObject<int> throws, naming both types.
			if (value != null && !(value is T))
				throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "'{0}' holds a {1}, not a {2}.", name, value.GetType().FullName, typeof(T).FullName));
			// A null value becomes default(T), for example 0 for int.
			dataObject = value == null ? default(T) : (T)value;
			return true;
		}

		private bool ReadSimple<T>(string name, out T value, bool required)
		{
			value = default(T);
			var element = Find(name, required);
			if (element == null)
				return false;
			if (!CmContractSerializer.IsNullElement(element))
				value = (T)CmContractSerializer.ParseSimple(element.InnerText, typeof(T));
			return true;
		}

		/// <summary>The element of <paramref name="name"/>; null when it is missing and not required.</summary>
		private XmlElement Find(string name, bool required)
		{
			// An empty name is the value of the source itself, as the target writes it.
			if (string.IsNullOrEmpty(name))
				return Element;
			var element = CmContractSerializer.FindChild(Element, name);
			// Only an absent required name throws; the message uses this source's decoded Name.
			if (element == null && required)
				throw new CmSerializationException(string.Format(CultureInfo.InvariantCulture, "Required value '{0}' is missing in '{1}'.", name, Name));
			return element;
		}
	}
}
