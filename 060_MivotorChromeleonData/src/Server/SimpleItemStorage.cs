/*
 * Stores and replaces the simple child items of one parent item type, spread over common tables
 * (items, versions, order, links, custom values) and type-specific tables that derived classes
 * describe as column bindings. Replacing a parent's children deletes its current version rows and
 * the dependent rows first, then inserts items that are new, fresh versions, their special-table
 * rows, custom values and order entries. The Invalidate methods instead mark current rows as
 * superseded by stamping the current transaction number. Commands are built through the shared
 * CommandManager, and IN lists and batched inserts are split into chunks to bound the parameters
 * per command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Transactions;
using log4net;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  /// Base storage for one child item type under one parent type. Derived classes supply ItemType,
  /// fill ColumnBindings and may switch on links or custom values through the virtual flags.
  /// </summary>
  internal abstract class SimpleItemStorage
  {
    /// <summary>
    /// Upper bound on parameters per command: divided by the column count to size chunks, so each
    /// batch stays at or under 300 values.
    /// </summary>
    private const int ChunkSize = 300;

    /// <summary>
    /// Logger handed to each PerformanceTimer created by this class.
    /// </summary>
    private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(SimpleItemStorage)));

    protected SimpleItemStorage(CommandManager commandManager, ItemTypeId parentItemType, CommonSimpleItemStorage commonStorage)
    {
      if (commandManager == null) throw new ArgumentNullException("commandManager");
      if (commonStorage == null) throw new ArgumentNullException("commonStorage");

      ParentItemType = parentItemType;
      CommandManager = commandManager;
      CommonStorage = commonStorage;
      // Starts empty; with no bindings GetColumns yields nothing, so InsertVersionsSpecial and
      // DeleteVersionsSpecial do nothing.
      ColumnBindings = new List<ColumnBinding>();
    }

    public abstract ItemTypeId ItemType { get; }

    public ItemTypeId ParentItemType { get; private set; }

    #region Public Methods

    /// <summary>
    /// Writes each version's rows into the type-specific tables as batched INSERTs. Each VersionId
    /// must already be set, since it fills every table's primary key.
    /// </summary>
    public void InsertVersionsSpecial(IList<SimpleVersionTransferData> versions, Version schemaVersion)
    {
      if (versions == null) throw new ArgumentNullException("versions");

      if (versions.Count > 0)
      {
        using (var pt = new PerformanceTimer("InsertVersionsSpecial." + ParentItemType + "." + ItemType, versions.Count, ConnectionId, PerformanceLog))
        {
          // Columns and values are matched by position, so GetValues must return values in the
          // same order and number as GetColumns yields columns.
          var columns = GetColumns(schemaVersion).ToList();
          // One key column per distinct table, taken from that table's first primary key column.
          var primaryKeyColumns = GetKeyColumns(columns).ToList();
          // Despite its name this list holds the key columns first and then all bound columns, the
          // same order used for the values below.
          var columnsWithoutPrimaryKey = new List<DataColumn>(primaryKeyColumns);
          columnsWithoutPrimaryKey.AddRange(columns);
          if (primaryKeyColumns.Count > 0)
          {
            // Example: 3 tables with 27 bound columns gives 30 columns, so 300 / 30 = 10 versions
            // per batch and at most 300 parameters per command.
            foreach (var chunk in ChunkEnumerator.GetChunks(versions, ChunkSize / columnsWithoutPrimaryKey.Count))
            {
              var commandList = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
              var index = 0;
              foreach (var version in chunk)
              {
                var columnValues = new List<object>();  // Must have order values
                var versionValue = version;
                // Every key column gets the same VersionId, tying each special-table row to its
                // version.
                columnValues.AddRange(primaryKeyColumns.Select(column => (object)versionValue.VersionId));
                columnValues.AddRange(GetValues(version, schemaVersion));
                var allColumnValues = new List<KeyValuePair<DataColumn, object>>();
                // Walks the values alongside the columns; a value list shorter or longer than the
                // column list would misalign the pairs.
                var columnValuesEnumerator = columnValues.GetEnumerator();
                foreach (var column in columnsWithoutPrimaryKey)
                {
                  columnValuesEnumerator.MoveNext();
                  var columnValue = columnValuesEnumerator.Current;
                  allColumnValues.Add(new KeyValuePair<DataColumn, object>(column, columnValue));
                }
                // The running index offsets parameter numbering, so different versions in one
                // batch do not reuse the same parameter names.
                var parameterCollections = CommandManager.GetParameterCollectionsFromColumnValues(allColumnValues, index);
                var parameterCollectionsEnumerator = parameterCollections.GetEnumerator();
                // Insert texts and parameter collections come back in matching order and are
                // paired one to one.
                foreach (var commandText in CommandManager.CreateInsertCommandTexts(columnsWithoutPrimaryKey, index))
                {
                  parameterCollectionsEnumerator.MoveNext();
                  var commandParameters = parameterCollectionsEnumerator.Current;
                  commandList.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, commandParameters));
                }
                // Example: after a version with 30 values the next version's parameters start at
                // index 30.
                index += columnValues.Count;
              }

              var command = CommandManager.CreateBatchCommand(commandList);
              // This is typically a long insert command, pass -1 so that the command timeout takes effect
              CommandManager.Execute(command.Key, command.Value, -1);
            }
          }
        }
      }
    }

    /// <summary>
    /// Support depends only on the item type and the schema version, not on this instance's
    /// bindings.
    /// </summary>
    public bool IsTypeSupported(Version schemaVersion)
    {
      return CommonSimpleItemStorage.IsTypeSupported(ItemType, schemaVersion);
    }

    // Changes all item order entries in the current version table that have more recent invalidated transaction number.
    public void InvalidateAllOrder(Guid parentId, SaveOperationContext context)
    {
      // Double braces survive string.Format as {0}..{3} placeholders for the parameters below.
      // Only rows whose invalidate number is above the current-version marker, meaning still
      // current, are stamped with this transaction's number.
      var commandText = string.Format("UPDATE {0} SET {1} = {{0}} WHERE {1} > {{1}} AND {2} = {{2}} AND {3} = {{3}}",
        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemOrderTable),
        SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn),
        SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ItemOrderParentIdColumn),
        SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ItemOrderChildTypeColumn));
      var converter = CommandManager.TypeConverters;
      // Parameter order must match placeholder numbers: new number, current marker, parent id,
      // child type.
      var parameters = new List<CommandParameter>
      {
        new CommandParameter(converter, "NEW_TXN_NO", context.CurrentTransaction.Number),
        new CommandParameter(converter, "OLD_TXN_NO", TransactionConstants.CurrentVersionTransactionNumber),
        new CommandParameter(converter, DatabaseSchema.ItemOrderParentIdColumn.ColumnName, parentId),
        new CommandParameter(converter, DatabaseSchema.ItemOrderChildTypeColumn.ColumnName, (int)ItemType)
      };
      CommandManager.Execute(commandText, parameters, -1);
    }

    // Changes all versions in the current version table that have more recent invalidated transaction number.
    public void InvalidateAll(Guid parentId, SaveOperationContext context, Version schemaVersion)
    {
      var columns = new List<object>();
      columns.Add(SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable));
      columns.Add(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn));
      columns.Add(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentIdColumn));
      columns.Add(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionTypeColumn));

      var converter = CommandManager.TypeConverters;      
      var parameters = new List<CommandParameter>();
      parameters.Add(new CommandParameter(converter, "NEW_TXN_NO", context.CurrentTransaction.Number));

      string commandTextFormatString;
      // Newer schemas also record the invalidating transaction id, which adds column {4} and
      // shifts the later placeholders up by one.
      if(schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
      {
        // Placeholders here: {0} NEW_TXN_NO, {1} NEW_TXN_ID, {2} OLD_TXN_NO, {3} parent id, {4}
        // type, which the parameter list below follows.
        commandTextFormatString = "UPDATE {0} SET {1} = {{0}}, {4} = {{1}} WHERE {1} > {{2}} AND {2} = {{3}} AND {3} = {{4}}";
        columns.Add(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionInvalidateTransactionIdColumn));
        parameters.Add(new CommandParameter(converter, "NEW_TXN_ID", context.CurrentTransaction.Id));
      }
      else
      {
        commandTextFormatString = "UPDATE {0} SET {1} = {{0}} WHERE {1} > {{1}} AND {2} = {{2}} AND {3} = {{3}}";
      }

      var commandText = string.Format(commandTextFormatString, columns.ToArray());

      // Added after the optional NEW_TXN_ID so that positions line up with either format string.
      parameters.Add(new CommandParameter(converter, "OLD_TXN_NO", TransactionConstants.CurrentVersionTransactionNumber));
      parameters.Add(new CommandParameter(converter, DatabaseSchema.VersionParentIdColumn.ColumnName, parentId));
      parameters.Add(new CommandParameter(converter, DatabaseSchema.VersionTypeColumn.ColumnName, (int)ItemType));

      CommandManager.Execute(commandText, parameters, -1);
    }

    // Replaces the current versions of the parent's items with the new version list.
    public void UpdateCurrentVersions(Guid parentId, IEnumerable<SimpleItemTransferData> items, IEnumerable<SimpleVersionTransferData> versions,
      SaveOperationContext context, long parentCreateTxnNo, Version schemaVersion)
    {
      if (items == null) throw new ArgumentNullException("items");
      if (versions == null) throw new ArgumentNullException("versions");
      if (context == null) throw new ArgumentNullException("context");
      if (schemaVersion == null) throw new ArgumentNullException("schemaVersion");

      // Deletes the parent's current rows before inserting new ones, so steps run in this order:
      // order entries, links and custom values, then version rows, then orphaned items.
      var itemList = items.ToList();
      var newItemIds = new HashSet<Guid>(itemList.Select(si => si.Id));
      var oldVersionIdTuples = GetCurrentVersions(parentId).ToList();
      var oldVersionIds = oldVersionIdTuples.Select(v => v.Item2).ToList();
      // Every item that had a current version, whether or not it has other versions; such items
      // are not inserted again.
      var oldItemIds = new HashSet<Guid>(oldVersionIdTuples.Select(v => v.Item1));

      if (oldVersionIdTuples.Count > 0)
      {
        DeleteAllCurrentOrder(parentId);
        DeleteSourceLinks(oldVersionIds);
        DeleteCustomValues(oldVersionIds);
        // Passing true also deletes from the common version table through the version id column.
        DeleteVersions(oldVersionIds, true, schemaVersion);
        // Only delete old items that had no other version and are not part of the new item list.
        var itemIdsToDelete = oldVersionIdTuples.Where(v => v.Item3 && !newItemIds.Contains(v.Item1)).Select(v => v.Item1).ToList();
        if (itemIdsToDelete.Count > 0)
        {
          CommonStorage.DeleteTargetLinks(itemIdsToDelete);
          DeleteItems(itemIdsToDelete);
        }
      }

      var newVersionList = versions.ToList();

      // Exclude items that already existed before
      var newItemsList = itemList.Where(si => !oldItemIds.Contains(si.Id)).ToList();

      // Only items absent before are inserted; items that keep their id reuse the existing item
      // row.
      CommonStorage.InsertItemsCommon(newItemsList, context, schemaVersion);
      // The parent creation transaction number is copied into all new the versions
      newVersionList.ForEach(v => v.CreateTransactionNumber = parentCreateTxnNo);
      var itemParentDictionary = new Dictionary<Guid, IList<SimpleItemTransferData>>() { { parentId, itemList } };
      // Assign new version.VersionId
      foreach (var version in newVersionList)
      {
        // Fresh ids are needed before the inserts below, since InsertVersionsSpecial writes
        // VersionId into each key column.
        version.VersionId = Guid.NewGuid();
      }
      
      // Common version rows are written before the special rows and custom values that use the
      // same version ids.
      CommonStorage.InsertVersionsCommon(newVersionList, itemParentDictionary, schemaVersion);
      InsertVersionsSpecial(newVersionList, schemaVersion);      
      CommonStorage.InsertCustomValues(newVersionList);
      // Order is inserted for this parent and this item type as one group holding the new
      // versions.
      var item = new KeyValuePair<KeyValuePair<Guid, ItemTypeId>, IList<SimpleVersionTransferData>>(new KeyValuePair<Guid, ItemTypeId>(parentId, ItemType), newVersionList);
      var insertList = new List<KeyValuePair<KeyValuePair<Guid, ItemTypeId>, IList<SimpleVersionTransferData>>>() { item };

      CommonStorage.InsertOrder(insertList, schemaVersion);      
    }

    /// <summary>
    /// Removes the parent's current children without inserting replacements.
    /// </summary>
    public void DeleteCurrentVersions(Guid parentId, Version schemaVersion)
    {
      if (schemaVersion == null) throw new ArgumentNullException("schemaVersion");

      var oldVersions = GetCurrentVersions(parentId).ToList();
      if (oldVersions.Count > 0)
      {
        var oldVersionIds = oldVersions.Select(v => v.Item2).ToList();
        DeleteAllCurrentOrder(parentId);
        DeleteSourceLinks(oldVersionIds);
        DeleteCustomValues(oldVersionIds);
        DeleteVersions(oldVersionIds, true, schemaVersion);

        // Unlike UpdateCurrentVersions there is no new item list, so every item whose only version
        // was current is deleted.
        var itemIdsToDelete = oldVersions.Where(v => v.Item3).Select(v => v.Item1).ToList();
        if (itemIdsToDelete.Count > 0)
        {
          CommonStorage.DeleteTargetLinks(itemIdsToDelete);
          DeleteItems(itemIdsToDelete);
        }
      }
    }

    /// <summary>
    /// Each Delete... wrapper below forwards to the common storage only when the derived class
    /// turns the matching flag on; otherwise it does nothing.
    /// </summary>
    public void DeleteSourceLinks(IEnumerable<Guid> versionIds)
    {
      if (IsLinkSource) CommonStorage.DeleteSourceLinks(versionIds);
    }

    public void DeleteTargetLinks(IEnumerable<Guid> itemIds)
    {
      if (IsLinkTarget) CommonStorage.DeleteTargetLinks(itemIds);
    }

    public void DeleteCustomValues(IEnumerable<Guid> versionIds)
    {
      if (HasCustomValues) CommonStorage.DeleteCustomValues(versionIds);
    }

    /// <summary>
    /// Passing false deletes only from the type-specific tables, leaving the common version rows.
    /// </summary>
    public void DeleteVersionsSpecial(IEnumerable<Guid> versionIds, Version schemaVersion)
    {
      DeleteVersions(versionIds, false, schemaVersion);
    }

    #endregion // Public methods

    #region Protected Properties

    protected CommandManager CommandManager { get; set; }

    #endregion

    #region Protected Members

    /// <summary>
    /// Yields columns from each binding in binding order, dropping single columns that the schema
    /// version does not use.
    /// </summary>
    protected virtual IEnumerable<DataColumn> GetColumns(Version schemaVersion)
    {
      foreach (var binding in ColumnBindings)
      {
        foreach (var column in binding.GetColumns(schemaVersion))
        {
          if (DatabaseSchema.IsUsedBySchema(column, schemaVersion))
          {
            yield return column;
          }
        }
      }
    }

    /// <summary>
    /// Derived classes may override but must keep the value order matched to GetColumns.
    /// </summary>
    protected virtual IEnumerable<object> GetValues(SimpleVersionTransferData version, Version schemaVersion)
    {
      if (version == null) throw new ArgumentNullException("version");

      return GetBoundValues(version, schemaVersion);
    }

    /// <summary>
    /// All three default to false, so links and custom values are skipped unless a derived class
    /// overrides them.
    /// </summary>
    protected virtual bool IsLinkSource { get { return false; } }
    protected virtual bool IsLinkTarget { get { return false; } }
    protected virtual bool HasCustomValues { get { return false; } }
    protected IList<ColumnBinding> ColumnBindings { get; private set; }

    #endregion

    #region Private Members

    private string ConnectionId
    {
      get
      {
        return CommandManager.ConnectionManager.ConnectionId;
      }
    }

    private CommonSimpleItemStorage CommonStorage { get; set; }

    /// <summary>
    /// Each table involved must define a primary key; only its first key column is used.
    /// </summary>
    private IEnumerable<DataColumn> GetKeyColumns(IEnumerable<DataColumn> columns)
    {
      IList<DataTable> tables = columns.Select((column) => column.Table).Distinct().ToList();
      foreach (var table in tables)
      {
        var primaryKey = table.PrimaryKey[0];
        yield return primaryKey;
      }
    }

    /// <summary>
    /// A binding contributes values only when every one of its columns is used by the schema
    /// version; otherwise all its values are skipped.
    /// </summary>
    private IEnumerable<object> GetBoundValues(SimpleVersionTransferData version, Version schemaVersion)
    {
      var values = new List<object>();
      foreach (var binding in ColumnBindings)
      {
        var isUsedBySchemaVersion = true;
        foreach (var column in binding.GetColumns(schemaVersion))
        {
          if (!DatabaseSchema.IsUsedBySchema(column, schemaVersion))
          {
            isUsedBySchemaVersion = false;
            break;
          }
        }
        if (isUsedBySchemaVersion)
        {
          // Values are matched to the binding's columns by index to find the column of a null
          // value.
          var bindingValues = binding.GetColumnValuesFromObject(version, schemaVersion).ToArray();
          for (var i = 0; i < bindingValues.Length; i++)
          {
            var currentValue = bindingValues[i];
            // Null stays null for nullable columns and for non-string types.
            if (currentValue == null)
            {
              var column = binding.GetColumns(schemaVersion).ToArray()[i];
              if (column.DataType == typeof(string) && !column.AllowDBNull)
              {
                // Strings (category, description, tag) must not null but empty
                bindingValues[i] = string.Empty;
              }
            }
          }
          values.AddRange(bindingValues);
        }
      }
      return values;
    }

    private static ILog PerformanceLog
    {
      get { return s_PerformanceLog; }
    }

    private ConnectionMetadata MetaData
    {
      get { return CommandManager.ConnectionMetadata; }
    }

    private SqlSyntaxHelper SyntaxHelper
    {
      get { return MetaData.SyntaxHelper; }
    }

    // Returns tuples with version item id, version id and invalidate transaction no
    private IEnumerable<Tuple<Guid, Guid, long>> GetAllVersions(Guid parentId)
    {
      // Reads every version row of this parent and item type, including ones already invalidated.
      var idList = new List<Tuple<Guid, Guid, long>>();

      var searchCriteria = new Dictionary<DataColumn, object>();
      searchCriteria.Add(DatabaseSchema.VersionParentIdColumn, parentId);
      searchCriteria.Add(DatabaseSchema.VersionTypeColumn, (int)ItemType);
      var columns = new List<DataColumn>() { DatabaseSchema.VersionItemIdColumn, DatabaseSchema.VersionIdColumn, DatabaseSchema.VersionInvalidateTransactionNumberColumn };
      foreach (var objects in CommandManager.Select(searchCriteria, columns))
      {
        var itemId = (Guid)objects[DatabaseSchema.VersionItemIdColumn];
        var versionId = (Guid)objects[DatabaseSchema.VersionIdColumn];
        var invalidateTransactionNumber = (long)objects[DatabaseSchema.VersionInvalidateTransactionNumberColumn];
        idList.Add(new Tuple<Guid, Guid, long>(itemId, versionId, invalidateTransactionNumber));
      }

      return idList;
    }

    // Returns tuples with version item id, version id and boolean indicating whether this is the only version of this item
    private IEnumerable<Tuple<Guid, Guid, bool>> GetCurrentVersions(Guid parentId)
    {
      var versionIdList = new List<Tuple<Guid, Guid, bool>>();

      // List of tuples that stores: version item id, version id and invalidate transaction no
      var allVersions = GetAllVersions(parentId).ToList();
      
      // Counts rows per item across all versions, invalidated ones included.
      var count = new Dictionary<Guid, int>();
      foreach (var tuple in allVersions)
      {
        int value;
        count.TryGetValue(tuple.Item1, out value);
        count[tuple.Item1] = value + 1;
      }

      // Only rows still current are returned. Example: an item with one invalidated row and one
      // current row has count 2, so its flag is false and the item survives deletion.
      foreach (var tuple in allVersions.Where(v => v.Item3 > TransactionConstants.CurrentVersionTransactionNumber))
      {
        versionIdList.Add(new Tuple<Guid, Guid, bool>(tuple.Item1, tuple.Item2, count[tuple.Item1] == 1));
      }
      
      return versionIdList;
    }

    // Deletes all item order for a specific parent
    private void DeleteAllCurrentOrder(Guid parentId)
    {
      // Three criteria: this parent, still-current rows (above the marker), and this child type;
      // expression indexes 0, 1 and 2 keep their parameters apart.
      IList<QueryExpression> valueCriteria = new List<QueryExpression>();
      var expressionIndex = 0;
      valueCriteria.Add(new ColumnEqualsValueExpression(MetaData, DatabaseSchema.ItemOrderParentIdColumn, parentId, expressionIndex++));
      valueCriteria.Add(new ColumnOperatorValueExpression(MetaData, DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, TransactionConstants.CurrentVersionTransactionNumber, ">", expressionIndex++));
      valueCriteria.Add(new ColumnEqualsValueExpression(MetaData, DatabaseSchema.ItemOrderChildTypeColumn, ItemType, expressionIndex));      
      CommandManager.Delete(valueCriteria);
    }

    private void DeleteVersions(IEnumerable<Guid> versionIds, bool common, Version schemaVersion)
    {
      // Key columns of each special table, one per table.
      var columns = GetKeyColumns(GetColumns(schemaVersion)).ToList();
      // Example: 2 special tables plus the version id column gives 3 columns, so 300 / 3 = 100 ids
      // per chunk.
      if (common) columns.Add(DatabaseSchema.VersionIdColumn); // Only add the GUID column for the common storage!!!
      // Nothing to delete when there are no special tables and common is false.
      if (columns.Count == 0) return;
      var chunkSize = ChunkSize / columns.Count;
      foreach (var chunk in ChunkEnumerator.GetChunks(versionIds, chunkSize))
      {
        var idList = chunk.Cast<object>().ToList();
        IList<QueryExpression> valueCriteria = new List<QueryExpression>();
        foreach (var column in columns)
        {
          // One IN criterion per column, all using the same id list, is passed to a single Delete
          // call.
          valueCriteria.Add(new ColumnOperatorInExpression(MetaData, column, "IN", idList, 0));
        }
        CommandManager.Delete(valueCriteria);
      }
    }

    private void DeleteItems(IEnumerable<Guid> itemIds)
    {
      // A single IN column, so the full 300 ids fit in each chunk.
      var chunkSize = ChunkSize;
      foreach (var chunk in ChunkEnumerator.GetChunks(itemIds, chunkSize))
      {
        var idList = chunk.Cast<object>().ToList();
        IList<QueryExpression> valueCriteria = new List<QueryExpression>();
        var expressionIndex = 0;
        valueCriteria.Add(new ColumnOperatorInExpression(MetaData, DatabaseSchema.ItemIdColumn, "IN", idList, expressionIndex++));
        CommandManager.Delete(valueCriteria);
      }
    }

    #endregion Private Members
  }
}
