using System;
using System.IO;

namespace Brimerel.DataImporter.ImportUI
{
  /// <summary>
  /// The out modifier lets an IHasSource&lt;DirectoryInfo&gt; be used where
  /// IHasSource&lt;FileSystemInfo&gt; is expected.
  /// </summary>
  interface IHasSource<out T> where T : FileSystemInfo
  {
    T Source { get; }
  }

  interface IHasDestination
  {
    Uri Destination { get; }
  }

  interface IHasPlugin
  {
    ImportPluginWrapper PluginWrapper { get; }
  }

  interface IHasName
  {
    string Name { get; }
  }

  /// <summary>
  /// Folder import settings; source is a directory.
  /// </summary>
  interface IFolderSettings : IHasSource<DirectoryInfo>, IHasDestination, IHasPlugin
  {
    bool SearchSubfolders { get; }
  }
}

namespace Brimerel.DataImporter.ImportUI
{
  /// <summary>
  /// Settings of a single file to import.
  /// </summary>
  interface IFileSettings : IHasSource<System.IO.FileInfo>, IHasDestination, IHasName, IHasPlugin
  {
  }

  /// <summary>
  /// Settings of a group of files imported together into one sequence.
  /// </summary>
  interface IGroupSettings : IHasDestination, IHasName, IHasPlugin
  {
  }

  /// <summary>
  /// Settings of a file in a group; the group gives destination and plug-in.
  /// </summary>
  interface IGroupedFileSettings : IHasSource<System.IO.FileInfo>, IHasName, IHasPlugin
  {
  }
}
