using System;
using System.Collections.Generic;
using System.IO;
using Brimerel.DataImport.Utilities.ImportService;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Control interface object for import plugins.
  /// This interface represents the developer-level API for import plugin development to Chromeleon.
  /// </summary>
  public interface IImportPlugin
  {
    /// <summary>
    /// Optional - pre-processing step called before Import.
    /// </summary>
    /// <param name="allFiles">All the files from the selected directories recursively</param>
    /// <returns>An enumerable of DataSets as KeyValuePairs. Key: name of dataset. Value: the files that belong to the dataset.</returns>
    IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles);

    /// <summary>
    /// Imports the specified file[s].
    /// </summary>
    /// <param name="destinationParent">The destination parent node</param>
    /// <param name="preferredName">The preferred name</param>
    /// <param name="methodFolder">original method folder from the file system</param>
    /// <param name="eWorkflowType">Type of the eWorkflow.</param>
    /// <param name="eWorkflowTags">The eWorkflow tags.</param>
    List<ImportPluginResult> Import(IEnumerable<FileInfo> files, Uri destinationParent, string preferredName, string methodFolder, string eWorkflowType, string eWorkflowTags);

    /// <summary>
    /// Sets the comment for the given result URI
    /// </summary>
    void SetComment(Uri result, string comment);

    /// <summary>
    /// Posts the import.
    /// </summary>
    /// <param name="uri">The URI of the newly created item</param>
    void PostImport(Uri uri);

    /// <summary>
    /// Determines the date time the given file was written / created in Chromeleon should have.
    /// </summary>
    /// <param name="file">The file.</param>
    DateTime GetDateTime(FileInfo file);

    /// <summary>
    /// Gets the sample name, sample position and sample type from given file.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <param name="sampleName">Name of the sample.</param>
    /// <param name="samplePosition">The sample position.</param>
    /// <param name="sampleType">Type of the sample.</param>
    void GetAdditionalInfo(FileInfo file, out string sampleName, out string samplePosition, out string sampleType);

    /// <summary>Whether grouping of multiple import files into one data item is supported.</summary>
    /// <value>True, if supported; false, if not.</value>
    bool SupportsGrouping { get; }

    /// <summary>Whether multi data item import is supported.</summary>
    /// <value>True, if supports; false, if not.</value>
    bool SupportsMultiDataItemImport { get; }

    /// <summary>Whether a plugin supports the import of more than one file.</summary>
    /// <value>True, if supported; false, if not.</value>
    bool SupportsMultiFileImport { get; }

    /// <summary>Whether the plugin supports plugin specific folder handling.</summary>
    /// <value>True, if supported; false, if not.</value>
    bool SupportsPluginSpecificFolderHandling { get; }

    /// <summary>Whether the plugin requires the import framework to insert a transaction wrapper to make
    /// sure Chromeleon Data Source service is ready to access the data created by the plugin.</summary>
    /// <value>True, if a transaction wrapper is required; false, if not.</value>
    bool RequiresTransactionWrapper { get; }

    /// <summary>Pipe-delimited strings of all attributes to support - nesting supported up to an additional level for each additional string</summary>
    /// <value>The attribute strings.</value>
    List<string> AttributeStrings { get; }

    /// <summary>Gets or sets the transaction comment. Normally the filename of the imported file.</summary>
    /// <value>The transaction comment.</value>
    string TransactionComment { get; set; }

    /// <summary>Called for a plugin specific folder handling.</summary>
    /// <param name="folderNodeInfos">The folder nodes to handle.</param>
    /// <param name="plugin">The plugin.</param>
    /// <returns>List of remaining ImportTask to be performed. If a plugin performs all of the import, no more tasks
    /// are needed and an empty list should be returned. If a plugin only pulls some of the folders,
    /// the rest should be returned to be imported.</returns>
    List<ImportTask> PluginSpecificFolderHandling(IList<FolderNodeInfo> folderNodeInfos, IImportPluginInfo plugin);
  }
}
