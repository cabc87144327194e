using System;
using System.IO;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// The import settings of a source folder as the user set them: handed to plug-ins that do
  /// their own folder handling.
  /// </summary>
  public class FolderNodeInfo
  {
    /// <summary>The folder to import from.</summary>
    public DirectoryInfo Source { get; set; }

    /// <summary>The parent item the data are imported into.</summary>
    public Uri Destination { get; set; }

    public bool SearchSubfolders { get; set; }

    public string MethodFolder { get; set; }

    public string EWorkflowType { get; set; }

    public string EWorkflowTags { get; set; }
  }
}
