using System.Collections.Generic;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Represents an import plugin node information object.
  /// </summary>
  public interface IImportPluginNode
  {
    /// <summary>
    /// Gets the name of the extension point (i.e. plugin).
    /// </summary>
    string Name { get; }

    /// <summary>Descriptions of files the plugin can import.</summary>
    /// <value>The descriptions of the import files. 
    /// The descriptions are taken from the extensions, and are the strings read from the config file.</value>
    IEnumerable<string> Extensions { get; }
  }
}
