using System.Collections.Generic;
using System.Linq;
using Mono.Addins;
using Brimerel.DataImport.Utilities.Utilities;

[assembly: AddinRoot("DataImport", "1.0")]
[assembly: ExtensionPoint(Brimerel.DataImport.Utilities.ImportAddinManager.ExtensionPath, NodeType = typeof(ImportPluginNode))]

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Finds the import plug-ins: the nodes that add-ins register at the extension point
  /// <see cref="ExtensionPath"/> of the add-in root "DataImport" (this assembly).
  /// </summary>
  public class ImportAddinManager
  {
    public const string ExtensionPath = "/DataImport/ImportPlugins";

    /// <summary>
    /// The plug-ins found; none while Mono.Addins is not initialized.
    /// </summary>
    public IEnumerable<IImportPluginInfo> GetImportPlugins()
    {
      if (!AddinManager.IsInitialized)
        return new IImportPluginInfo[0];

      return AddinManager.GetExtensionNodes(ExtensionPath)
        .Cast<ExtensionNode>()
        .Select(node => (IImportPluginInfo)new ImportPluginInfo(this, node))
        .ToList();
    }
  }
}
