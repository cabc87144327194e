using System;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Represents an import plugin object.
  /// </summary>
  public interface IImportPluginInfo : IImportPluginNode, IEquatable<IImportPluginInfo>
  {
    /// <summary>Gets the plugin instance.</summary>
    /// <value>The instance.</value>
    IImportPlugin Instance { get; }

    /// <summary>
    /// Gets the unique id of the extension point.
    /// </summary>
    string Id { get; }

    /// <summary>Identifier of Addin the extension point belongs to.</summary>
    /// <value>Identifier of the addin.</value>
    string AddinId { get; }

    /// <summary>Version of the Addin the extension point belongs to.</summary>
    /// <value>Version of the addin.</value>
    string AddinVersion { get; }

    /// <summary>Checks whether a registered plugin should be used for importing the current file.</summary>
    /// <param name="file">The file to check.</param>
    /// <returns>True, if the plugin should be used, false if not.</returns>
    bool CanImport(string file);
  }
}
