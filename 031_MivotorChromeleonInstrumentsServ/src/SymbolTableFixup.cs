using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using System.Collections.Generic;
using System.Xml.XPath;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal static class SymbolTableFixup
    {
        // note: make sure that all properties that shall be part of the design
        // are listed here
        static readonly string[] m_ConstantProperties = { "DeviceType", "DriverID",
            "LicenseProvider", "ModelNo", "ModelVariant", "SampleLoadingPump", "Location", "ValveType",
            "FirmwareVersion", "HardwareVersion", "PumpDeviceName" };

        public static void AddAllProperties(IXPathNavigable symbols, IDictionary<string, string> properties)
        {
            var navigator = symbols.CreateNavigator();
            // The table and the values are taken from the first child, not from the document root.
            navigator.MoveToFirstChild();     // InstrumentControl node

            IXmlSymbolTable symbolTable = XmlSymbolTable.GetSymbolTable(navigator);

            // create attributes for existing properties
            foreach (var kvp in properties)
            {
                // For example: /DPGA-1+/DPGA
                IXPathNavigable resolved = symbolTable.ResolvePath(kvp.Key,
                    ResolvePathOptions.ConvertPathToPropertyPath, null).ResolvedNode;
                // Keys that do not resolve are skipped without error.
                if (resolved != null) // Key could not be resolved?
                    resolved.CreateNavigator().CreateAttribute(null, "Value", null, kvp.Value);
            }
        }

        public static void AddConstantProperties(IXPathNavigable symbols, IDictionary<string, string> properties)
        {
            var navigator = symbols.CreateNavigator();
            navigator.MoveToFirstChild();     // InstrumentControl node

            IXmlSymbolTable symbolTable = XmlSymbolTable.GetSymbolTable(navigator);

            foreach (string property in m_ConstantProperties)
                AddConstantPropertiesFor(symbolTable, navigator, properties, property);
        }

        public static void AddInstrumentName(IXPathNavigable symbols, string instrumentName)
        {
            var navigator = symbols.CreateNavigator();
            navigator.MoveToFirstChild();     // InstrumentControl node
            // store instrument name in a private attribute
            navigator.CreateAttribute(null, "System", null, instrumentName);
        }

        public static void RemoveInternals(IXPathNavigable symbols)
        {
            var navigator = symbols.CreateNavigator();

            //  the Symbol node, Device node, Commands node, Command node, Struct nodes and Property nodes
            RemoveInternalAttribute(navigator, "Device-Pointer");
            // Each name is removed from every element in the document, not only from symbol nodes.
            RemoveInternalAttribute(navigator, "Property-Space-Offset");
            RemoveInternalAttribute(navigator, "Symbol-Pointer");
            RemoveInternalAttribute(navigator, "Command-ID");
            RemoveInternalAttribute(navigator, "Property-Offset");
            RemoveInternalAttribute(navigator, "Internal-Type");
            RemoveInternalAttribute(navigator, "ConstantGradient");
        }

        private static void AddConstantPropertiesFor(IXmlSymbolTable symbolTable, XPathNavigator nav,
            IDictionary<string, string> properties, string propertyName)
        {
            // note: abspath='/' would be the exactly same as '//' - don't use this, it causes an infinite loop

            string xpath = "//Property[@Name='" + propertyName + "']";
            foreach (XPathNavigator propertyNav in nav.Select(xpath))
            {
                // get the path to the current navigator, e.g. "/DPGA-1+/CompoMixer"
                string propertyPath = symbolTable.FormatPath(propertyNav, SymbolPathFormatOption.Normal);

                string value;
                // Properties with no entry for their formatted path get no Value attribute.
                if (properties.TryGetValue(propertyPath, out value))
                    propertyNav.CreateAttribute(null, "Value", null, value);
            }
        }

        private static void RemoveInternalAttribute(XPathNavigator nav, string attributeName)
        {
            // This selects every attribute of that name in the whole document, at any depth.
            string xpath = "//@" + attributeName;
            // for each selected attribute
            var selected = new List<XPathNavigator>();
            foreach (XPathNavigator attrNav in nav.Select(xpath))
                selected.Add(attrNav.Clone());
            foreach (XPathNavigator attrNav in selected)
                attrNav.DeleteSelf(); // note: deletes only the selected attribute, not the whole element
        }
    }
}
