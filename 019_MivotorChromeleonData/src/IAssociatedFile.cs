using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Provides the properties and methods of the associated file item. Please see
  /// Mivotor.Chromeleon.Data.IAssociatedFileList for a discussion of file name extensions.
  /// </summary>
  public interface IAssociatedFile :
      IAssociatedShortcutItem,
      IDataItem,
      INotifyPropertyChanged
  {
    /// <summary>
    /// Returns or sets the name of the associated file item.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// Returns the path of the shortcut file that was resolved to get
    /// this Associated File, if the item was resolved from a shortcut.
    /// </summary>
    string ShortcutPath { get; }

    /// <summary>
    /// Returns the properties of this file, such as its length in bytes.
    /// </summary>
    AssociatedFileProperties FileProperties { get; }

    /// <summary>
    /// Creates a new file item with the data from the specified file.
    /// </summary>
    void Create( string path );

    /// <summary>
    /// Returns the data in the file item.
    /// </summary>
    /// <returns>Data of the associated file.</returns>
    byte[] GetData();

    /// <summary>
    /// Copies the data from the specified file to the data in the file item.
    /// </summary>
    void SetData( string filePath );

    /// <summary>
    /// Copies this file to another parent folder in the data store, with an optional new name.
    /// </summary>
    /// <param name="parent">New parent.</param>
    /// <param name="name">Name of the new data item or null if the name does not change.</param>
    /// <param name="resolveShortcut">If true the actual data file will be copied when the data item is a shortcut.</param>
    /// <param name="dontCopyAuditTrail">Do not copy audit trail</param>
    /// <returns>New associated file data item in new location.</returns>
    IDataItem CopyTo(IParentItem parent, string name, bool resolveShortcut, bool dontCopyAuditTrail = false);

    /// <summary>
    /// Gets the last write time of the file.
    /// </summary>
    /// <returns>The last write time</returns>
    DateTimeOffset GetLastFileWriteTime();
  }
}
