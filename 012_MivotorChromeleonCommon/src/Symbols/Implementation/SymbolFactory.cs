// Properties made outside a symbol table (the custom variables an instrument publishes), and their XML form.
using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Common.Symbols.Implementation
{
    /// <summary>Makes symbols of their own, each with its element in a document of its own.</summary>
    public static class SymbolFactory
    {
        /// <summary>A property of the type; its element tells its name, type, source and whether it may be written.</summary>
        public static IProperty CreateProperty(ISymbol parent, string name, IType type, bool isReadOnly, PropertySource source)
        {
            var document = new XmlDocument();
            XmlElement element = document.CreateElement("Property");
            element.SetAttribute("Name", name);
            element.SetAttribute("Type", type is ITypeString ? "String" : "Numeric");
            element.SetAttribute("Source", source.ToString());
            element.SetAttribute("ReadOnly", isReadOnly ? "true" : "false");
            var numeric = type as ITypeNumeric;
            if (numeric != null)
            {
                element.SetAttribute("Digits", numeric.Digits.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(numeric.DefaultUnit))
                    element.SetAttribute("Unit", numeric.DefaultUnit);
            }
            document.AppendChild(element);
            XPathNavigator node = document.CreateNavigator();
            node.MoveToFirstChild();
            return new XmlProperty(null, parent as XmlSymbol, node);
        }
    }

    /// <summary>The custom fields of a sequence or injection as symbol properties.</summary>
    public static class CustomVariableConversionHelper
    {
        public static IProperty CreatePropertyForCustomField(ISymbol parent, CustomVariableInfo info)
        {
            IProperty property = SymbolFactory.CreateProperty(parent, info.ShortName, info.Type, true, info.Source);
            UpdatePropertyValue(property, info.Value);
            return property;
        }

        /// <summary>Sets the property to the value of a custom field (null removes the value).</summary>
        public static void UpdatePropertyValueFromCustomFieldValue(IProperty property, object value)
        {
            var typed = value as IValue;
            UpdatePropertyValue(property, typed != null ? typed.BindingValue : value);
        }

        /// <summary>Sets the property's value (null removes it).</summary>
        public static void UpdatePropertyValue(IProperty property, object value)
        {
            var access = property as ISymbolXmlAccess;
            if (access == null)
                throw new ArgumentException("The property is not backed by XML.", nameof(property));
            XPathNavigator node = access.Node.CreateNavigator();
            if (node.MoveToAttribute("Value", string.Empty))
            {
                if (value == null)
                    node.DeleteSelf();
                else
                    node.SetValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value != null)
                node.CreateAttribute(null, "Value", null, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Writes symbols in their XML form.</summary>
    public static class SymbolSerializationHelper
    {
        public static void Serialize(ISymbol symbol, XmlWriter writer)
        {
            var access = symbol as ISymbolXmlAccess;
            if (access == null)
                throw new ArgumentException("The symbol is not backed by XML.", nameof(symbol));
            access.Node.CreateNavigator().WriteSubtree(writer);
        }
    }
}
