using System;
using System.Xml;
using StructureMap;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Reads the StructureMap XML configuration (a StructureMap root with DefaultInstance elements
    /// naming PluginType, PluggedType and Scope), which the StructureMap package no longer reads
    /// itself, into a container configuration.
    /// </summary>
    internal static class StructureMapXmlConfiguration
    {
        public static void AddConfigurationFromNode(this ConfigurationExpression expression, XmlNode structureMapNode)
        {
            if (structureMapNode == null)
                throw new ArgumentNullException("structureMapNode");

            var structureMap = StructureMap.Deserialize(structureMapNode.OuterXml);
            foreach (var defaultInstance in structureMap.DefaultInstance)
            {
                var pluginType = Type.GetType(defaultInstance.PluginType, true);
                var pluggedType = Type.GetType(defaultInstance.PluggedType, true);
                var family = expression.For(pluginType);
                if (string.Equals(defaultInstance.Scope, "Singleton", StringComparison.OrdinalIgnoreCase))
                    family.Singleton();
                family.Use(pluggedType);
            }
        }
    }
}
