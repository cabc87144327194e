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
