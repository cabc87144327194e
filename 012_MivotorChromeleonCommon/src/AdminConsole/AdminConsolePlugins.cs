using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using Mivotor.Chromeleon.Common.AdminConsole.Model;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// Provides access to plugin's of known types.
  /// </summary>
  public static class AdminConsolePlugins
  {
    public const string ConfigFileName = "AdminConsolePlugins.xml";

    /// <summary>
    /// Filled on first use and never reloaded; access is not locked.
    /// </summary>
    private static Dictionary<AdminConsolePluginClassInfo.PluginType, List<AdminConsolePluginClassInfo>> s_Plugins;

    /// <summary>
    /// Gets a list of admin module plugins.
    /// </summary>
    public static IEnumerable<AdminConsolePluginClassInfo> AdminModuleList
    {
      get
      {
        return GetPluginsOfType(AdminConsolePluginClassInfo.PluginType.AdminModule);
      }
    }

    /// <summary>
    /// Gets a list of audit trail visualizers.
    /// </summary>
    public static IEnumerable<AdminConsolePluginClassInfo> AuditTrailVisualizerList
    {
      get
      {
        return GetPluginsOfType(AdminConsolePluginClassInfo.PluginType.AuditTrailVisualizer);
      }
    }

    /// <summary>
    /// Gets a list of plugins of a given type.
    /// </summary>
    /// <param name="pluginType">The plugin type.</param>
    /// <returns>A list of plugins with the type or an empty list if there is no plugin of the given type.</returns>
    public static IEnumerable<AdminConsolePluginClassInfo> GetPluginsOfType(AdminConsolePluginClassInfo.PluginType pluginType)
    {
      // The file is read on first request; if it cannot be loaded the exception reaches the caller
      // and the next call tries again.
      if (s_Plugins == null)
        ReadPluginClassInfoList();

      List<AdminConsolePluginClassInfo> plugins;
      s_Plugins.TryGetValue(pluginType, out plugins);
      // A missing type gets an empty list that is stored, so callers get the same live list each
      // time.
      if (plugins == null)
      {
        plugins = new List<AdminConsolePluginClassInfo>();
        s_Plugins[pluginType] = plugins;
      }
      return plugins;
    }

    /// <summary>
    /// Add a plugin info.
    /// </summary>
    /// <param name="info">The info to add.</param>
    private static void AddInfo(AdminConsolePluginClassInfo info)
    {
      if (s_Plugins == null)
      {
        s_Plugins = new Dictionary<AdminConsolePluginClassInfo.PluginType, List<AdminConsolePluginClassInfo>>();
      }

      List<AdminConsolePluginClassInfo> plugins;
      s_Plugins.TryGetValue(info.Type, out plugins);
      if (plugins == null)
      {
        plugins = new List<AdminConsolePluginClassInfo>();
        s_Plugins[info.Type] = plugins;
      }
      plugins.Add(info);
    }

    /// <summary>
    /// Read the value of a xml node attribute.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="attrName">The attribute name.</param>
    /// <param name="defaultValue">The value to return if the attribute does not exist.</param>
    /// <returns>The attribute value.</returns>
    private static string GetNodeAttrValue(XmlNode node, string attrName, string defaultValue)
    {
      // The indexer returns null for a missing attribute, so the default is used.
      XmlAttribute attributes = node.Attributes[attrName];
      if (attributes == null)
        return defaultValue;

      return attributes.Value;
    }

    /// <summary>
    /// Read the value of a xml node attribute or return an empty value if it does not exist.
    /// </summary>
    /// <param name="node">The xml node.</param>
    /// <param name="attrName">The attribute name.</param>
    /// <returns></returns>
    private static string GetNodeAttrValue(XmlNode node, string attrName)
    {
      // Missing attributes become empty strings, so an entry is created even without an assembly
      // or class.
      return GetNodeAttrValue(node, attrName, string.Empty);
    }

    /// <summary>
    /// Read the plugin info from nodes.
    /// </summary>
    /// <param name="pluginNodes">The xml nodes.</param>
    /// <param name="moduleType">The type of plugin.</param>
    /// <param name="path">The path of the plugin dlls.</param>
    private static void ReadPluginClassInfoFromNodes(XmlNodeList pluginNodes, AdminConsolePluginClassInfo.PluginType moduleType, string path)
    {
      if (pluginNodes == null)
        return;

      foreach (XmlNode node in pluginNodes)
      {
        string assemblyTail = GetNodeAttrValue(node, "assembly");
        // Assembly paths in the file are relative to the directory the file was found in.
        string assembly = Path.Combine(path, assemblyTail);
        string id = GetNodeAttrValue(node, "id");
        string name = GetNodeAttrValue(node, "name");
        string className = GetNodeAttrValue(node, "class");

        AdminConsolePluginClassInfo info = new AdminConsolePluginClassInfo(moduleType, id, assembly, className, name);
        AddInfo(info);
      }
    }

    /// <summary>
    /// Read all plugin info's.
    /// </summary>
    private static void ReadPluginClassInfoList()
    {
      string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

      XmlDocument xml = new XmlDocument();
      // No resolver, so external DTDs or entities referenced by the file are not fetched.
      xml.XmlResolver = null;
      try
      {
        xml.Load(Path.Combine(dir, ConfigFileName));
      }
      catch (System.IO.FileNotFoundException)
      {
        // Falls back to CodeBase, the location before shadow copying; if the file is missing there
        // too, the exception propagates.
        dir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        xml.Load(Path.Combine(dir, ConfigFileName));
      }

      // AdminModule entries come from Plugin elements and AuditTrailVisualizer entries from their
      // own elements; order within each follows the file.
      ReadPluginClassInfoFromNodes(xml.SelectNodes("Plugins/Plugin"),
                                   AdminConsolePluginClassInfo.PluginType.AdminModule,
                                   dir);
      ReadPluginClassInfoFromNodes(xml.SelectNodes("Plugins/AuditTrailVisualizer"),
                                   AdminConsolePluginClassInfo.PluginType.AuditTrailVisualizer,
                                   dir);
      if (s_Plugins == null)
        s_Plugins = new Dictionary<AdminConsolePluginClassInfo.PluginType, List<AdminConsolePluginClassInfo>>();
    }
  }
}
