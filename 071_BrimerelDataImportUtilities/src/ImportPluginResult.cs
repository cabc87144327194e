using System;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// One item an import plug-in created: where it lies, and whether the import spent so long
  /// outside a transaction scope that the item has to be locked while it is finished.
  /// </summary>
  public class ImportPluginResult
  {
    public ImportPluginResult(Uri location, bool requiresLock)
    {
      Location = location;
      RequiresLock = requiresLock;
    }

    /// <summary>The URL of the imported item.</summary>
    public Uri Location { get; private set; }

    public bool RequiresLock { get; private set; }
  }
}
