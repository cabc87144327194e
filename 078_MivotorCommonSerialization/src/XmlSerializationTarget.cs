/*
 * Writes values into an XML tree: every write appends a child element under the wrapped element
 * and fills it. Booleans, numbers, guids and dates are written directly through XmlConvert.
 * Strings, uris, nulls and arbitrary objects go through CmContractSerializer.WriteValue.
 * Sub-targets are new wrappers around child elements that share this target's conditions object,
 * so one conditions instance governs the whole tree written from one root. GetSubTarget reuses an
 * existing child of that name, whereas AddSubTarget always appends, so repeated AddSubTarget calls
 * with one name give same-named siblings.
 */
using System;
using System.Xml;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// The <see cref="ICmSerializationTarget"/> of <see cref="CmDataWriter"/>: each value becomes a child
	/// element of <see cref="Element"/>.
	/// </summary>
	internal sealed class XmlSerializationTarget : ICmSerializationTarget
	{
		/// <summary>
		/// Passed unchanged to every sub-target and to every WriteValue call. It is kept as the
		/// concrete type so sub-targets can be built from it, while Conditions exposes only the
		/// interface.
		/// </summary>
		private readonly CmSerializationConditions m_Conditions;

		public XmlSerializationTarget(XmlElement element, CmSerializationConditions conditions)
		{
			Element = element;
			m_Conditions = conditions;
		}

		/// <summary>
		/// Set only by the constructor. All writes land under this element and take their owner
		/// document from it.
		/// </summary>
		public XmlElement Element { get; private set; }

		public ICmSerializationConditions Conditions
		{
			get { return m_Conditions; }
		}

		public ICmSerializationTarget AddSubTarget(string name)
		{
			return new XmlSerializationTarget(Append(name), m_Conditions);
		}

		public ICmSerializationTarget GetSubTarget(string name)
		{
			// Looks for an existing child first, so two calls with the same name wrap one element
			// rather than creating two siblings. A new wrapper object is made on every call,
			// though.
			return FindSubTarget(name) ?? AddSubTarget(name);
		}

		public ICmSerializationTarget FindSubTarget(string name)
		{
			var element = CmContractSerializer.FindChild(Element, name);
			// Null when no child of that name exists, which lets GetSubTarget fall back to
			// appending one.
			return element == null ? null : new XmlSerializationTarget(element, m_Conditions);
		}

		public void AppendSourceData(ICmSerializationSource source)
		{
			// The cast means only an XmlSerializationSource is accepted; another source type
			// throws InvalidCastException. ImportNode with deep set to true copies the source
			// element and all its descendants into this document, so the source tree stays where
			// it was.
			Element.AppendChild(Element.OwnerDocument.ImportNode(((XmlSerializationSource)source).Element, true));
		}

		public void WriteNull(string name)
		{
			CmContractSerializer.WriteValue(Append(name), null, m_Conditions);
		}

		public void WriteString(string name, string value)
		{
			CmContractSerializer.WriteValue(Append(name), value, m_Conditions);
		}

		public void WriteBoolean(string name, bool value)
		{
			// XmlConvert gives the culture-independent schema form, for example "true" rather than
			// "True".
			Append(name).InnerText = XmlConvert.ToString(value);
		}

		public void WriteInteger(string name, int value)
		{
			Append(name).InnerText = XmlConvert.ToString(value);
		}

		public void WriteDouble(string name, double value)
		{
			// Culture-independent: 1.5 is always written as "1.5", never "1,5". Infinities and NaN
			// become "INF", "-INF" and "NaN".
			Append(name).InnerText = XmlConvert.ToString(value);
		}

		public void WriteDecimal(string name, decimal value)
		{
			Append(name).InnerText = XmlConvert.ToString(value);
		}

		public void WriteGuid(string name, Guid value)
		{
			Append(name).InnerText = XmlConvert.ToString(value);
		}

		public void WriteDateTime(string name, DateTime value)
		{
			// RoundtripKind keeps the DateTime's Kind in the text: a UTC value ends in "Z", a
			// local value carries its offset, and an unspecified one carries neither.
			Append(name).InnerText = XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
		}

		public void WriteDateTimeOffset(string name, DateTimeOffset value)
		{
			// A DateTimeOffset is always written together with its offset.
			Append(name).InnerText = XmlConvert.ToString(value);
		}

		public void WriteUri(string name, Uri value)
		{
			CmContractSerializer.WriteValue(Append(name), value, m_Conditions);
		}

		public void WriteXmlData(string name, string xmlData)
		{
			var element = Append(name);
			// A null string goes through WriteValue's null form. Otherwise InnerXml parses the
			// text as a fragment; malformed text throws XmlException after the element has already
			// been appended.
			if (xmlData == null)
				CmContractSerializer.WriteValue(element, null, m_Conditions);
			else
				element.InnerXml = xmlData;
		}

		public void WriteXmlData(string name, XmlReader reader)
		{
			var element = Append(name);
			if (reader == null)
			{
				// Same null form as WriteNull, so null XML data and a null value are written
				// alike.
				CmContractSerializer.WriteValue(element, null, m_Conditions);
				return;
			}
			// MoveToContent skips any declaration, whitespace and comments so that the first read
			// starts at real content.
			reader.MoveToContent();
			while (!reader.EOF && reader.NodeType != XmlNodeType.None)
			{
				// ReadNode reads one node with its whole subtree and advances the reader past it.
				// A fragment with several top-level nodes therefore becomes several children of
				// the new element. The nodes are created by the owner document, so no import is
				// needed.
				var node = Element.OwnerDocument.ReadNode(reader);
				if (node == null)
					break;
				element.AppendChild(node);
			}
		}

		public void WriteObject(string name, object value)
		{
			CmContractSerializer.WriteValue(Append(name), value, m_Conditions);
		}

		private XmlElement Append(string name)
		{
			// An empty name is the value of the target itself (a list of sub-targets of one name,
			// each holding its value).
			if (string.IsNullOrEmpty(name))
				return Element;
			// For any other name a new child is always appended, even when one of that name
			// already exists.
			return CmContractSerializer.AppendElement(Element, name);
		}
	}
}
