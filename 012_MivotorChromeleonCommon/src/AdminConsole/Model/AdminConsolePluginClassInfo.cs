using System;
using System.Runtime.Remoting;

namespace Mivotor.Chromeleon.Common.AdminConsole.Model
{
  /// <summary>
  /// Describes a plugin class as read from the plugin configuration file.
  /// </summary>
  public class AdminConsolePluginClassInfo
  {
    /// <summary>
    /// The kinds of plugins.
    /// </summary>
    public enum PluginType
    {
      /// <summary>
      /// Values are chosen explicitly; the plugin registry groups entries by these.
      /// </summary>
      AdminModule = 0,
      AuditTrailVisualizer = 1,
    }

    /// <summary>
    /// Initializes the <see cref="AdminConsolePluginClassInfo"/> class.
    /// </summary>
    /// <param name="pluginType">The plugin type.</param>
    /// <param name="id">The plugin id.</param>
    /// <param name="assembly">The path of the plugin assembly.</param>
    /// <param name="className">The full name of the plugin class.</param>
    /// <param name="name">The plugin name.</param>
    public AdminConsolePluginClassInfo(PluginType pluginType, string id, string assembly, string className, string name)
    {
      Type = pluginType;
      Id = id;
      Assembly = assembly;
      Class = className;
      Name = name;
    }

    /// <summary>
    /// Gets the plugin type.
    /// </summary>
    public PluginType Type
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the plugin id.
    /// </summary>
    public string Id
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the path of the plugin assembly.
    /// </summary>
    public string Assembly
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the full name of the plugin class.
    /// </summary>
    public string Class
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the plugin name.
    /// </summary>
    public string Name
    {
      get;
      private set;
    }

    /// <summary>
    /// Creates an instance of the plugin class from its assembly.
    /// </summary>
    /// <returns>The plugin instance.</returns>
    public object CreateInstance()
    {
      // Loads the assembly from the given path and creates the class through its public
      // parameterless constructor; a missing file or type throws here.
      ObjectHandle handle = Activator.CreateInstanceFrom(Assembly, Class);
      object instance = handle.Unwrap();
      return instance;
    }

    /// <summary>
    /// Returns the plugin info as a colon separated string.
    /// </summary>
    /// <returns>The string.</returns>
    public override string ToString()
    {
      // Null parts become empty, so the result always has four colons, e.g.
      // "AdminModule:id:Name:C:\p\a.dll:Ns.Cls".
      return Type.ToString() + ":" +
             (Id ?? string.Empty) + ":" +
             (Name ?? string.Empty) + ":" +
             (Assembly ?? string.Empty) + ":" +
             (Class ?? string.Empty);
    }
  }
}
