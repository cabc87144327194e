/*
 * Builds an in-memory XML tree of formatted output and reads it back for display.
 * CmUnifiedDataWriter owns one XmlDocument with a root element and one conditions object. Target
 * and RootNode wrap that root in a new object on every access, so the wrappers hold no state of
 * their own and every write lands in the shared document. CmFormattedSerializationPrintTarget
 * appends Object and Property elements below its element. UnifiedNode exposes any element as a
 * node with a name, id, type and value, and marks a null value with the serializer's null
 * attribute. Words meant to be translated are stored as localizable markup, which Shown resolves
 * to default text when read back without resources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace Mivotor.Common.Serialization.Implementation
{
	/// <summary>
	/// Builds the readable tree of the objects written to its <see cref="Target"/> (for audit trail details,
	/// comparisons and reports). The tree is held as XML: an "Object" element (attributes name, type, id)
	/// for each sub-object and a "Property" element (name, id, description; the value as text) for each
	/// property, below the root element that <see cref="RootNode"/> stands for.
	/// </summary>
	public class CmUnifiedDataWriter : ICmFormattedDataWriter
	{
		/// <summary>
		/// The single document behind every target and node this writer hands out.
		/// </summary>
		private readonly XmlDocument m_Document = new XmlDocument();
		private readonly CmSerializationConditions m_Conditions = new CmSerializationConditions();

		public CmUnifiedDataWriter()
		{
			// Created up front so DocumentElement is never null when Target or RootNode wrap it.
			m_Document.AppendChild(m_Document.CreateElement(UnifiedNode.RootElement));
		}

		public ICmFormattedSerializationTarget Target
		{
			// Each call returns a new wrapper over the same root and conditions, so targets from
			// separate calls append to the same root, in call order.
			get { return new CmFormattedSerializationPrintTarget(m_Document.DocumentElement, m_Conditions); }
		}

		public ICmSerializationConditions Conditions
		{
			get { return m_Conditions; }
		}

		public IBaseNode RootNode
		{
			get { return new UnifiedNode(m_Document.DocumentElement); }
		}

		/// <summary>
		/// Returns the live document, not a copy; anything appended to it shows in later Target and
		/// RootNode reads.
		/// </summary>
		public XmlDocument GetXmlDocument()
		{
			return m_Document;
		}
	}

	/// <summary>An <see cref="IBaseNode"/> over an element of a <see cref="CmUnifiedDataWriter"/> tree.</summary>
	internal sealed class UnifiedNode : IObjectNode
	{
		/// <summary>
		/// The print target and the node both rely on these names, so changing one changes the
		/// stored format for both.
		/// </summary>
		internal const string RootElement = "FormattedData";
		internal const string ObjectElement = "Object";
		internal const string PropertyElement = "Property";
		internal const string NameAttribute = "name";
		internal const string TypeAttribute = "type";
		internal const string IdAttribute = "id";
		internal const string DescriptionAttribute = "description";
		internal const string NotLocalizableAttribute = "notLocalizable";

		public UnifiedNode(XmlElement element)
		{
			Element = element;
		}

		public XmlElement Element { get; private set; }

		public bool IsProperty
		{
			get { return Element.LocalName == PropertyElement; }
		}

		public bool IsLocalizable
		{
			// Only the presence of the attribute counts; notLocalizable="false" still makes the
			// node not localizable.
			get { return !Element.HasAttribute(NotLocalizableAttribute); }
		}

		public string DisplayName
		{
			get { return Attribute(NameAttribute); }
			set { Element.SetAttribute(NameAttribute, value); }
		}

		public string Id
		{
			get { return Attribute(IdAttribute); }
		}

		public string ObjectType
		{
			get { return Attribute(TypeAttribute); }
		}

		public string Value
		{
			// The null mark wins over any text, and Object elements always give null. This is how
			// a null value is told apart from an empty string.
			get { return IsProperty && !Element.HasAttribute(CmContractSerializer.NullAttribute) ? Element.InnerText : null; }
			set
			{
				// On an Object element the setter is silently ignored.
				if (!IsProperty)
					return;
				// The mark is cleared first so that a non-null value overwrites an earlier null.
				// Value = null leaves empty text plus the mark and reads back as null, while Value
				// = "" leaves no mark and reads back as "".
				Element.RemoveAttribute(CmContractSerializer.NullAttribute);
				if (value == null)
					Element.SetAttribute(CmContractSerializer.NullAttribute, "true");
				Element.InnerText = value ?? string.Empty;
			}
		}

		public IEnumerable<IBaseNode> ChildNodes
		{
			// A snapshot of new wrappers over the element children only, both Object and Property;
			// text and comment nodes are skipped.
			get { return Element.ChildNodes.OfType<XmlElement>().Select(e => (IBaseNode)new UnifiedNode(e)).ToList(); }
		}

		public void AppendChild(IBaseNode child)
		{
			// The child must be a UnifiedNode; any other IBaseNode makes the cast throw
			// InvalidCastException.
			var element = ((UnifiedNode)child).Element;
			// An element of the same document is moved here, leaving its previous parent. An
			// element of another document is deep-copied with ImportNode, so the original stays
			// where it was.
			Element.AppendChild(element.OwnerDocument == Element.OwnerDocument ? element : Element.OwnerDocument.ImportNode(element, true));
		}

		private string Attribute(string name)
		{
			// Returns null for an absent attribute so callers can tell it apart from an empty one.
			return Element.HasAttribute(name) ? Element.GetAttribute(name) : null;
		}
	}

	/// <summary>
	/// The <see cref="ICmFormattedSerializationTarget"/> that writes below an element of a
	/// <see cref="CmUnifiedDataWriter"/> tree, and reads what it holds back for printing: its sub-objects
	/// (<see cref="Children"/>) and <see cref="Properties"/>.
	/// </summary>
	public class CmFormattedSerializationPrintTarget : ICmFormattedSerializationTarget, ICmFormattedSerializationSource
	{
		private const string Yes = "Yes";
		private const string No = "No";
		private static readonly DefaultBaseNodeTextLocalizer DefaultTexts = new DefaultBaseNodeTextLocalizer(null);

		private readonly XmlElement m_Element;
		private readonly CmSerializationConditions m_Conditions;

		/// <summary>A target of its own (not part of a writer) for an object shown as <paramref name="displayName"/>.</summary>
		public CmFormattedSerializationPrintTarget(string displayName)
			: this(new XmlDocument().CreateElement(UnifiedNode.ObjectElement), new CmSerializationConditions())
		{
			// The standalone element becomes the document root, so its ParentNode is the
			// XmlDocument and Parent returns null for it.
			m_Element.OwnerDocument.AppendChild(m_Element);
			m_Element.SetAttribute(UnifiedNode.NameAttribute, displayName);
		}

		internal CmFormattedSerializationPrintTarget(XmlElement element, CmSerializationConditions conditions)
		{
			m_Element = element;
			m_Conditions = conditions;
		}

		public ICmSerializationConditions Conditions
		{
			get { return m_Conditions; }
		}

		/// <summary>The target this one was added to; null for the root.</summary>
		public CmFormattedSerializationPrintTarget Parent
		{
			// Returns a new wrapper over the parent element; the root of a writer, whose parent is
			// the document, gives null.
			get { return m_Element.ParentNode is XmlElement ? new CmFormattedSerializationPrintTarget((XmlElement)m_Element.ParentNode, m_Conditions) : null; }
		}

		public string DisplayName
		{
			get { return Shown(new UnifiedNode(m_Element).DisplayName); }
		}

		public string ObjectType
		{
			get { return new UnifiedNode(m_Element).ObjectType; }
		}

		/// <summary>The sub-objects added, in order.</summary>
		public IEnumerable<CmFormattedSerializationPrintTarget> Children
		{
			// Only Object elements, in document order; each wrapper shares this target's
			// conditions.
			get { return Elements(UnifiedNode.ObjectElement).Select(e => new CmFormattedSerializationPrintTarget(e, m_Conditions)).ToList(); }
		}

		public IEnumerable<IObjectProperty> Properties
		{
			get { return Elements(UnifiedNode.PropertyElement).Select(e => (IObjectProperty)new ObjectProperty(new UnifiedNode(e))).ToList(); }
		}

		public IEnumerable<ICmFormattedSerializationSource> SubSources
		{
			get { return Children; }
		}

		/// <summary>The text shown for <paramref name="text"/> without resources: markup resolved to its default or value.</summary>
		private static string Shown(string text)
		{
			return DefaultBaseNodeTextLocalizer.Localize(DefaultTexts, text, false);
		}

		private IEnumerable<XmlElement> Elements(string name)
		{
			// Direct children only. The Where is lazy, and the properties above fix the result
			// with ToList.
			return m_Element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name);
		}

		private sealed class ObjectProperty : IObjectProperty
		{
			private readonly UnifiedNode m_Node;

			public ObjectProperty(UnifiedNode node)
			{
				m_Node = node;
			}

			public string Name
			{
				// Prefers the id and falls back to the display name; a Property with name "Size"
				// and no id gives "Size".
				get { return m_Node.Id ?? m_Node.DisplayName; }
			}

			public string DisplayName
			{
				get { return Shown(m_Node.DisplayName); }
			}

			public string Value
			{
				// The value passes through Shown, so Yes/No markup written by YesNo reads back as
				// its default text.
				get { return Shown(m_Node.Value); }
			}
		}

		public ICmFormattedSerializationTarget AddSubObject(string displayName, string typeName = null, string objectId = null)
		{
			// The type attribute is written only when typeName is not null.
			return new CmFormattedSerializationPrintTarget(Append(UnifiedNode.ObjectElement, displayName, UnifiedNode.TypeAttribute, typeName, objectId), m_Conditions);
		}

		public ICmFormattedSerializationTarget AddSubObjectNotLocalizable(string displayName, string typeName, string objectId = null)
		{
			var target = (CmFormattedSerializationPrintTarget)AddSubObject(displayName, typeName, objectId);
			// The mark is added after the element exists; the returned target writes below that
			// same element.
			target.m_Element.SetAttribute(UnifiedNode.NotLocalizableAttribute, "true");
			return target;
		}

		public ICmFormattedSerializationTarget AddSubTarget(string name)
		{
			return AddSubObject(name);
		}

		public void WriteProperty(string displayName, object value, string propertyId = null)
		{
			// Formats with the current culture, unlike the typed writers below that use
			// XmlConvert. For example, 1.5 under de-DE gives "1,5" here but "1.5" through
			// WriteDouble.
			Property(displayName, propertyId, value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture));
		}

		public void WriteProperty(string displayName, string description, string propertyId, string value)
		{
			var element = Property(displayName, propertyId, value);
			// The description attribute is written only when one is given.
			if (description != null)
				element.SetAttribute(UnifiedNode.DescriptionAttribute, description);
		}

		public void WritePropertyNotLocalizable(string displayName, object value, string propertyId = null)
		{
			WriteProperty(displayName, value, propertyId);
			((XmlElement)m_Element.LastChild).SetAttribute(UnifiedNode.NotLocalizableAttribute, "true");
		}

		public void WriteYesNo(string displayName, bool value)
		{
			Property(displayName, null, YesNo(value));
		}

		public void WriteValueOrNo(string displayName, bool flag, object value)
		{
			// When flag is false, value is ignored and the markup for "No" is written instead.
			if (flag)
				WriteProperty(displayName, value);
			else
				Property(displayName, null, YesNo(false));
		}

		public void WriteHashValue(string displayName, long hash)
		{
			// Gives at least eight hex digits: 255 gives "000000FF". A negative long gives all
			// sixteen, so -1 gives "FFFFFFFFFFFFFFFF".
			Property(displayName, null, hash.ToString("X8", CultureInfo.InvariantCulture));
		}

		public void WriteObject(string displayName, object value, string typeName = null, string objectId = null)
		{
			// Values that can format themselves get a sub-object to write into. Anything else
			// becomes a property, with objectId used as the property id.
			var formatted = value as ICmFormattedSerializable;
			if (formatted != null)
				formatted.WriteTo(AddSubObject(displayName, typeName, objectId));
			else
				WriteProperty(displayName, value, objectId);
		}

		public void WriteNull(string name)
		{
			// Writes a property with the null mark, which reads back as null rather than "".
			Property(name, null, null);
		}

		public void WriteString(string name, string value)
		{
			Property(name, null, value);
		}

		public void WriteBoolean(string name, bool value)
		{
			// XmlConvert output is culture-invariant, so true is stored as "true" whatever the
			// current culture.
			Property(name, null, XmlConvert.ToString(value));
		}

		public void WriteInteger(string name, int value)
		{
			Property(name, null, XmlConvert.ToString(value));
		}

		public void WriteDouble(string name, double value)
		{
			Property(name, null, XmlConvert.ToString(value));
		}

		public void WriteDecimal(string name, decimal value)
		{
			Property(name, null, XmlConvert.ToString(value));
		}

		public void WriteGuid(string name, Guid value)
		{
			Property(name, null, XmlConvert.ToString(value));
		}

		public void WriteDateTime(string name, DateTime value)
		{
			// RoundtripKind keeps the Kind, so a UTC time ends in "Z" and a local one carries its
			// offset.
			Property(name, null, XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind));
		}

		public void WriteDateTimeOffset(string name, DateTimeOffset value)
		{
			Property(name, null, XmlConvert.ToString(value));
		}

		public void WriteUri(string name, Uri value)
		{
			// OriginalString keeps the text as the Uri was created, without normalising it.
			Property(name, null, value == null ? null : value.OriginalString);
		}

		public void WriteXmlData(string name, string xmlData)
		{
			Property(name, null, xmlData);
		}

		public void WriteXmlData(string name, XmlReader reader)
		{
			if (reader == null)
			{
				// A null reader is stored as a null property, the same as WriteNull.
				Property(name, null, null);
				return;
			}
			var xml = new StringBuilder();
			// MoveToContent skips the declaration and whitespace. Then elements are appended as
			// their outer XML and text as plain text, concatenated until the input ends.
			reader.MoveToContent();
			while (!reader.EOF && reader.NodeType != XmlNodeType.None)
				xml.Append(reader.NodeType == XmlNodeType.Element ? reader.ReadOuterXml() : reader.ReadString());
			Property(name, null, xml.ToString());
		}

		/// <summary>"Yes"/"No" as markup, so that localizing the tree translates them.</summary>
		private static string YesNo(bool value)
		{
			var text = value ? Yes : No;
			// The word serves as both key and default, so a localizer may translate it and an
			// unlocalized read shows "Yes" or "No".
			return DefaultBaseNodeTextLocalizer.MakeLocalizableMarkupTextWithDefault(text, text);
		}

		private XmlElement Property(string displayName, string propertyId, string value)
		{
			var element = Append(UnifiedNode.PropertyElement, displayName, null, null, propertyId);
			// The value is set through UnifiedNode so that null gets the null mark.
			new UnifiedNode(element).Value = value;
			return element;
		}

		private XmlElement Append(string elementName, string displayName, string attribute, string attributeValue, string id)
		{
			// The element is created in the target's own document and always appended last, so the
			// order of writes is the order of children. Attributes with null values are left out.
			var element = m_Element.OwnerDocument.CreateElement(elementName);
			if (displayName != null)
				element.SetAttribute(UnifiedNode.NameAttribute, displayName);
			if (attributeValue != null)
				element.SetAttribute(attribute, attributeValue);
			if (id != null)
				element.SetAttribute(UnifiedNode.IdAttribute, id);
			m_Element.AppendChild(element);
			return element;
		}
	}
}
