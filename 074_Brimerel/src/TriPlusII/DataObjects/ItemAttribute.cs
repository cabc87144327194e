/*
 * Defines an XML-serializable tree: ItemsValue holds a list of Item elements, and each ItemValue
 * has string fields plus a nested Items list of children, so definitions can nest to any depth.
 */
using System;

using System.Xml;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    [Serializable()]
    [XmlRootAttribute("Items")]
    public class ItemsValue : ValueObjectBase
    {
        /// <summary>
        /// The Type argument tells XmlSerializer that Item elements in this untyped ArrayList are
        /// ItemValue objects.
        /// </summary>
        [XmlElement(ElementName = "Item", Type = typeof(ItemValue))]
        public System.Collections.ArrayList Items = new System.Collections.ArrayList();

    }

    [Serializable()]
    [XmlRootAttribute("Item")]
    public class ItemValue : ValueObjectBase
    {
        public string ID = "";
        public string Data = "";
        public string Name = "";
        public string Type = "";
        public string Unit = "";
        public string AssemblyName = "";
        public bool IsReferenceType = false;

        [XmlElement(ElementName = "Items", Type = typeof(ItemsValue))]
        public ItemsValue Children = new ItemsValue();
    }

}
