/*
 * Defines the XmlSerializer shape for formatted display data: a root holding sections, each
 * section holding name/value properties, with every piece of text stored in a value attribute.
 */
using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;
using System.Collections.Generic;

namespace TriPlusII.CmDDK.Common
{
    /* Example XML
 * <CmFormattedData>
 * <Object type="DeviceSection">
    <DisplayName value="Common" />
    <Property>
    <DisplayName value="Name : " />
    <Value value="4" />
    </Property>
    </Object>
    <Object type="DeviceSection">
    <DisplayName value="Chroma1" />
    <Property>
    <DisplayName value="Temperature : " />
    <Value value="40" />
    </Property>
    </Object>
    </CmFormattedData>
     */
    [XmlRoot("CmFormattedData")]
    [Serializable]
    public class CmFormattedDataValue : ValueObjectBase
    {
        /// <summary>
        /// XmlElement on a list writes each ObjectValue as a repeated &lt;Object&gt; child directly
        /// under the root, with no wrapping list element.
        /// </summary>
        [XmlElement("Object", typeof(ObjectValue))]
        public List<ObjectValue> ObjectList = new List<ObjectValue>();
    }

    public class ObjectValue : ValueObjectBase
    {
        /// <summary>
        /// Written as the type attribute, and each new section defaults to DeviceSection.
        /// </summary>
        [XmlAttribute("type")]
        public string Type = "DeviceSection";
        public AttributeValue DisplayName = new AttributeValue();
        [XmlElement("Property", typeof(PropertyValue))]
        public List<PropertyValue> PropertyList = new List<PropertyValue>();
    }

    /// <summary>
    /// Wraps a string so that it serializes as an element carrying only a value attribute.
    /// </summary>
    public class AttributeValue : ValueObjectBase
    {
        [XmlAttribute("value")]
        public string Value = "";
    }

    public class PropertyValue : ValueObjectBase
    {
        public AttributeValue DisplayName = new AttributeValue();
        public AttributeValue Value = new AttributeValue(); 
    }

}
