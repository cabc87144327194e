using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Implements the IDataItemMapper interface for data items of the type SpectraLibrary.
  /// </summary>
  internal class SpectraLibraryMapper : CacheItemMapper
  {
    /// <summary>
    /// Initializes a new instance of the SpectraLibraryMapper class for data items of type SpectraLibrary
    ///  </summary>
    /// <param name="connectionAdapter">Database connection adapter.</param>
    public SpectraLibraryMapper(DbConnectionAdapter connectionAdapter)
      : base(connectionAdapter, typeof(ISpectraLibrary))
    {
      // Both bindings map "Title": newer schemas store it in the comment column, older ones in a
      // separate title column.
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.VersionCommentColumn, "Title"));
      // in much older schemas the "Title" of a SpectraLibraryitem is written into a column which is parallel to the Comment column
      ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectraLibraryTitleColumn, "Title"));
    }
    /// <summary>
    /// Fill an item object with prefetched data 
    /// </summary>
    /// <param name="item">The item to fill</param>
    /// <param name="resultRow">Result set containing the metadata</param>
    public override void SetPrefetchedData(IDataItem item, IDictionary<DataColumn, object> resultRow)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }
      if (resultRow == null)
      {
        throw new ArgumentNullException("resultRow");
      }
      base.SetPrefetchedData(item, resultRow);
      PreFetchedData preFetchedData = ((DataItem)item).PreFetchedData;
      // Metadata is only set when the base call produced prefetched data.
      if (preFetchedData == null)
      {
        // No metadata => nothing to do
        return;
      }
      string comment;
      // Reads the same source as the bindings, chosen by schema version; CheckResultColumn
      // verifies the column is present with type string before the cast.
      if (ConnectionAdapter.PresentSchemaVersion >= SchemaVersions.VersionWithGeneralComment)
      {
        CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCommentColumn, typeof(string));
        comment = (string)resultRow[DatabaseSchema.VersionCommentColumn];
      }
      else
      {
        CommandManager.CheckResultColumn(resultRow, DatabaseSchema.SpectraLibraryTitleColumn, typeof(string));
        comment = (string)resultRow[DatabaseSchema.SpectraLibraryTitleColumn];
      }      
      preFetchedData.Comment = comment;
    }
    protected override IEnumerable<DataColumn> GetOptionalPreFetchedDataColumns()
    {
      foreach (var column in base.GetOptionalPreFetchedDataColumns())
      {
        yield return column;
      }
      // The title column is requested for prefetch only on schemas without the general comment,
      // matching the branch in SetPrefetchedData.
      if (ConnectionAdapter.PresentSchemaVersion < SchemaVersions.VersionWithGeneralComment)
      {
        yield return DatabaseSchema.SpectraLibraryTitleColumn;
      }
    }
  }
}
