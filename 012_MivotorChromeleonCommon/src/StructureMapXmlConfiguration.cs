using System;
using System.Xml;
using log4net;
using StructureMap;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Reads the StructureMap XML configuration (a StructureMap root with DefaultInstance elements
    /// naming PluginType, PluggedType and Scope), which the StructureMap package no longer reads
    /// itself, into a container configuration. An entry whose types this process cannot load (its
    /// assembly is not there) is logged and left out, so the others still configure.
    /// </summary>
    internal static class StructureMapXmlConfiguration
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(StructureMapXmlConfiguration));

        public static void AddConfigurationFromNode(this ConfigurationExpression expression, XmlNode structureMapNode)
        {
            if (structureMapNode == null)
                throw new ArgumentNullException("structureMapNode");

            var structureMap = StructureMap.Deserialize(structureMapNode.OuterXml);
            foreach (var defaultInstance in structureMap.DefaultInstance)
            {
                var pluginType = Type.GetType(defaultInstance.PluginType, false);
                var pluggedType = Type.GetType(defaultInstance.PluggedType, false);
                if (pluginType == null || pluggedType == null)
                {
                    s_Log.WarnFormat("ServiceLocations.xml: {0} is not available in this process, {1} is left out.", defaultInstance.PluggedType, defaultInstance.PluginType);
                    continue;
                }
                var family = expression.For(pluginType);
                if (string.Equals(defaultInstance.Scope, "Singleton", StringComparison.OrdinalIgnoreCase))
                    family.Singleton();
                family.Use(pluggedType);
            }
        }
    }
}
