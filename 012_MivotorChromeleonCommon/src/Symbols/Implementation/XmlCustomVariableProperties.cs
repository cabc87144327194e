// The custom variables of a symbol table: the custom fields of the sequence and of its injections, published
// as properties below System.Sequence.CustomVariables and System.Injection.CustomVariables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Common.Symbols.Implementation
{
    internal class XmlCustomVariableProperties : ICustomVariableProperties
    {
        /// <summary>
        /// The symbol table whose Root holds the System groups that these properties live in.
        /// </summary>
        private readonly XmlSymbolTable m_Table;

        public XmlCustomVariableProperties(XmlSymbolTable table)
        {
            m_Table = table;
        }

        /// <summary>The group of the custom variables of a source ("System.Sequence.CustomVariables", ...), made where missing.</summary>
        private XmlSymbol Container(PropertySource source)
        {
            // The first symbol of type System below the root is used; if none exists, one named
            // "System" is added.
            XmlSymbol system = m_Table.Root.Symbols.FirstOrDefault(symbol => symbol.Type == SymbolType.System)
                ?? m_Table.Root.Add("System", "System");
            // Any source other than Injection or Sequence maps to the "Custom" group.
            string owner = source == PropertySource.Injection ? "Injection" : source == PropertySource.Sequence ? "Sequence" : "Custom";
            // Missing nodes are made on demand, so every call that finds a group, even
            // RemoveProperties or WritePropertiesToXml, may add System, the owner and
            // CustomVariables.
            XmlSymbol device = (XmlSymbol)system.Child(owner) ?? system.Add("Device", owner);
            return (XmlSymbol)device.Child("CustomVariables") ?? device.Add("PropertyGroup", "CustomVariables");
        }

        public void AddProperties(IEnumerable<CustomVariableInfo> infos)
        {
            // Invalid infos are skipped without an error.
            foreach (CustomVariableInfo info in infos.Where(info => info.IsValid))
            {
                XmlSymbol container = Container(info.Source);
                var existing = (XmlSymbol)container.Child(info.ShortName);
                // A property of the same name is replaced, so when names repeat, the last one
                // wins.
                if (existing != null)
                    container.Remove(existing);
                XmlSymbol property = container.Add("Property", info.ShortName);
                var node = (System.Xml.XPath.XPathNavigator)property.Node;
                node.CreateAttribute(null, "Source", null, info.Source.ToString());
                // The type is stored as "String" for ITypeString and "Numeric" for any other type.
                node.CreateAttribute(null, "Type", null, info.Type is ITypeString ? "String" : "Numeric");
                if (info.Value != null)
                    node.CreateAttribute(null, "Value", null, Convert.ToString(info.Value, CultureInfo.InvariantCulture));
            }
        }

        public void AddProperties(params CustomVariableInfo[] infos)
        {
            AddProperties((IEnumerable<CustomVariableInfo>)infos);
        }

        public void RemoveProperties(PropertySource source)
        {
            XmlSymbol container = Container(source);
            // ToList takes a copy first, because the group's symbols change while they are
            // removed.
            foreach (XmlSymbol property in container.Symbols.ToList())
                container.Remove(property);
        }

        public void RemoveProperties(params CustomVariableInfo[] infos)
        {
            foreach (CustomVariableInfo info in infos)
            {
                XmlSymbol container = Container(info.Source);
                var existing = (XmlSymbol)container.Child(info.ShortName);
                if (existing != null)
                    container.Remove(existing);
            }
        }

        public void UpdatePropertyValues(params CustomVariableInfo[] infos)
        {
            foreach (CustomVariableInfo info in infos)
            {
                // Names not present in the group are skipped, not added.
                var property = (XmlSymbol)Container(info.Source).Child(info.ShortName);
                if (property == null)
                    continue;
                // The clone is moved to the attribute, so the property's own navigator stays on
                // its element.
                var node = ((System.Xml.XPath.XPathNavigator)property.Node).Clone();
                string value = Convert.ToString(info.Value, CultureInfo.InvariantCulture);
                if (node.MoveToAttribute("Value", string.Empty))
                {
                    // A null value deletes an existing Value attribute; otherwise the attribute is
                    // updated, or created when it is missing.
                    if (info.Value == null)
                        node.DeleteSelf();
                    else
                        node.SetValue(value);
                }
                else if (info.Value != null)
                    node.CreateAttribute(null, "Value", null, value);
            }
        }

        public void ReadPropertiesFromXml(string xml)
        {
            // Expects the form that WritePropertiesToXml writes: a root element with Variable
            // children.
            foreach (XElement variable in XElement.Parse(xml).Elements("Variable"))
            {
                PropertySource source;
                // A missing Source attribute gives null, which fails to parse and throws
                // FormatException.
                if (!Enum.TryParse((string)variable.Attribute("Source"), out source))
                    throw new FormatException("A custom variable names no source: " + variable);
                // Any Type other than "String", including a missing one, gives a numeric variable.
                IType type = (string)variable.Attribute("Type") == "String" ? new TypeString() : new TypeNumeric();
                var info = new CustomVariableInfo((string)variable.Attribute("Name"), source, type);
                string value = (string)variable.Attribute("Value");
                if (value != null)
                    info.Value = type is ITypeString ? value : double.Parse(value, CultureInfo.InvariantCulture);
                // Each variable goes through AddProperties, so invalid ones are dropped and a
                // repeated name replaces the earlier one.
                AddProperties(info);
            }
        }

        public string WritePropertiesToXml()
        {
            var root = new XElement("CustomVariables");
            // The groups are written in a fixed order and made first where missing.
            foreach (PropertySource source in new[] { PropertySource.Sequence, PropertySource.Injection, PropertySource.Custom })
            {
                // Only XmlProperty symbols are written; Value is added only when the property has
                // that attribute.
                foreach (XmlProperty property in Container(source).Symbols.OfType<XmlProperty>())
                {
                    var variable = new XElement("Variable", new XAttribute("Name", property.Name), new XAttribute("Source", source),
                        new XAttribute("Type", property.ValueType is ITypeString ? "String" : "Numeric"));
                    if (property.GetAttribute("Value") != null)
                        variable.Add(new XAttribute("Value", property.GetAttribute("Value")));
                    root.Add(variable);
                }
            }
            return root.ToString();
        }
    }
}
