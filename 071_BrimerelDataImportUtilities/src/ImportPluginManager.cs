namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Names shared between the importer and its plug-ins.
  /// </summary>
  public static class ImportPluginManager
  {
    /// <summary>
    /// The key of the one group a plug-in's PreImport returns when all selected files go into one
    /// import call.
    /// </summary>
    public const string AllFilesKey = "*";
  }
}
