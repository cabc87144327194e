/*
 * Reads the live schema of the connected database through ADO.NET GetSchema collections and
 * rebuilds it as a Schema that holds one DataTable per table, with typed columns, unique
 * constraints and non-unique DataIndex entries. CreateSchemaReader picks a provider-specific
 * subclass, which supplies the collection column names, restriction names and flag spellings
 * through abstract and virtual properties. ReadPresentSchema runs the steps in order: it checks
 * that the needed collections exist and reads the Restrictions collection to build catalog and
 * schema filters. It then loads tables, columns, indexes and index columns into small info records
 * before assembling the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;

using log4net;


namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  /// Base class for the different database schema readers that automatically
  /// derive classes by reading the schema definition from an open connection to a database.
  /// </summary>
  /// <remarks>
  /// Because of the mapping between database types and C# types, currently the schema
  /// reader only supports Oracle and Microsoft SQL Server.
  /// </remarks>
  /// <seealso cref="Mivotor.Chromeleon.Data.Server.Schema"/>
  /// <seealso cref="Mivotor.Chromeleon.Data.Server.ConnectionManager"/>
  /// <seealso cref="Mivotor.Chromeleon.Data.Server.DatabaseConnectionFactory"/>
  internal abstract class DatabaseSchemaReader
  {
    #region *** Nested types ***
    /// <summary>
    /// One row of the Tables collection; Catalog and Schema are empty strings when the subclass
    /// names no such column, while TableType may be null when the row holds DBNull.
    /// </summary>
    private class TableInfo
    {
      public TableInfo()
      {
        // no op
      }

      public string TableName { get; set; }
      public string Schema { get; set; }
      public string Catalog { get; set; }
      public string TableType { get; set; }

      /// <summary>
      /// Produces a qualified name for logging, skipping empty parts, e.g. catalog "DB", schema
      /// "S", table "T", type "BASE TABLE" gives "DB.S.T (BASE TABLE)".
      /// </summary>
      public override string ToString()
      {
        string result = string.Empty;
        result += string.IsNullOrEmpty(Catalog) ? string.Empty : Catalog + ".";
        result += string.IsNullOrEmpty(Schema) ? string.Empty : Schema + ".";
        result += TableName;
        result += string.IsNullOrEmpty(TableType) ? string.Empty : " (" + TableType + ")";
        return result;
      }
    }

    /// <summary>
    /// One row of the Columns collection; ByteLength, CharLength, Precision and Scale hold -1 when
    /// the provider gives no value, and FindKnownMapping relies on that sentinel.
    /// </summary>
    private class ColumnInfo
    {
      public ColumnInfo()
      {
        // no op
      }

      public string TableName { get; set; }
      public string ColumnName { get; set; }
      public string ColumnType { get; set; }
      public int CharLength { get; set; }
      public long ByteLength { get; set; }
      public bool Nullable { get; set; }
      public int Scale { get; set; }
      public int Precision { get; set; }

      public override string ToString()
      {
        return TableName + "." + ColumnName;
      }
    }

    /// <summary>
    /// Specifies the name of an index.
    /// </summary>
    protected class IndexInfo
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="IndexInfo"/> class.
      /// </summary>
      public IndexInfo()
      {
        // no op
      }

      /// <summary>
      /// Gets or sets the name of the table to which the index applies.
      /// </summary>
      /// <value>The <see cref="System.String"/> that represents the table name.</value>
      public string TableName { get; set; }

      /// <summary>
      /// Gets or sets the name of the index.
      /// </summary>
      /// <value>The <see cref="System.String"/> that represents the index name.</value>
      public string IndexName { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether contains unique value.
      /// </summary>
      /// <value><c>true</c> if contains unique value; otherwise, <c>false</c>.</value>
      public bool IsUnique { get; set; }

      public override string ToString()
      {
        return TableName + "." + IndexName;
      }
    }

    /// <summary>
    /// One row of the IndexColumns collection; Position is 1-based for key columns, and 0 (also the
    /// default when the value is DBNull) marks an included, non-key column.
    /// </summary>
    private class IndexColumnInfo
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="IndexColumnInfo"/> class.
      /// </summary>
      public IndexColumnInfo()
      {
        // no op
      }

      /// <summary>
      /// Gets or sets the name of the table to which the index applies.
      /// </summary>
      /// <value>The <see cref="System.String"/> that represents the table name.</value>
      public string TableName { get; set; }

      /// <summary>
      /// Gets or sets the name of the index.
      /// </summary>
      /// <value>The <see cref="System.String"/> that represents the index name.</value>
      public string IndexName { get; set; }

      /// <summary>
      /// Gets or sets the column in index.
      /// </summary>
      /// <value>The <see cref="System.String"/> that represents the column name.</value>
      public string ColumnName { get; set; }

      /// <summary>
      /// Gets or sets a value indicating the column position.
      /// </summary>
      /// <value>The <see cref="System.Int32"/> that represents the position.</value>
      public int Position { get; set; }

      public override string ToString()
      {
        return TableName + "." + IndexName + "." + ColumnName + "[" + Position + "]";
      }
    }
    #endregion

    /// <summary>
    /// Logger used for per-column and per-index debug traces, tagged with the connection id.
    /// </summary>
    private static ILog Log { get { return s_Log; } }
    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DatabaseSchemaReader)));
    /// <summary>
    /// A column with a byte length at or above this value counts as long when matching type
    /// mappings, e.g. 8000 is not long but 8192 is.
    /// </summary>
    private const int LongByteLengthThreshold = 8192;
    private const int LongCharLengthThreshold = 4092;        // for full unicode support in the worst case of 3 bytes/char and 2 bytes for total length.
    /// <summary>
    /// Indexes whose name starts with this prefix, compared case-insensitively, are skipped in
    /// GetAllIndexInfos and so are never added to the result.
    /// </summary>
    private const string PrimaryKeyPrefix = "PK_";

    private readonly ConnectionManager m_ConnectionManager;
    private readonly IEnumerable<DatabaseTypeMapping> m_KnownTypeMappings;

    /// <summary>
    /// Both arguments are required; the mappings are enumerated again for every column in
    /// FindKnownMapping, so the sequence must be re-enumerable.
    /// </summary>
    protected DatabaseSchemaReader(ConnectionManager connectionManager, IEnumerable<DatabaseTypeMapping> knownTypeMappings)
    {
      if (connectionManager == null)
        throw new ArgumentNullException("connectionManager");
      if (knownTypeMappings == null)
        throw new ArgumentNullException("knownTypeMappings");

      // save arguments for derived classes
      m_ConnectionManager = connectionManager;
      m_KnownTypeMappings = knownTypeMappings;
    }

    /// <summary>
    /// Restriction names as listed in the Restrictions collection; GetSchemaTableRestrictions
    /// matches them case-insensitively to place the current catalog and schema into the restriction
    /// arrays.
    /// </summary>
    protected abstract string CatalogRestrictionName { get; }
    protected abstract string SchemaRestrictionName { get; }

    /// <summary>
    /// Column names inside the provider's schema collections. SchemaColumnName, CatalogColumnName
    /// and UniquenessColumnName may be empty, in which case that value is not read and a default is
    /// used instead.
    /// </summary>
    protected abstract string TableNameColumnName { get; }
    protected abstract string IndexNameColumnName { get; }
    protected abstract string CatalogColumnName { get; }
    protected abstract string SchemaColumnName { get; }
    protected abstract string TableTypeColumnName { get; }
    /// <summary>
    /// When any table row carries a type, only rows whose type equals one of these names, ignoring
    /// case, are kept.
    /// </summary>
    protected abstract string[] AcceptableTableTypes { get; }
    protected abstract string ColumnNameColumnName { get; }
    protected abstract string ColumnTypeColumnName { get; }
    protected abstract string ColumnLengthColumnName { get; }
    protected abstract string NullableColumnName { get; }
    protected abstract string ByteLengthColumnName { get; }
    protected abstract string PrecisionColumnName { get; }
    protected abstract string ScaleColumnName { get; }
    protected abstract string UniquenessColumnName { get; }
    protected abstract string IndexColumnPositionColumnName { get; }

    /// <summary>
    /// Flag spellings compared against upper-cased string values from the Nullable and Uniqueness
    /// columns; any other string raises a DatabaseSchemaException.
    /// </summary>
    protected abstract string NotNullableExpression { get; }
    protected abstract string NullableExpression { get; }
    protected abstract string UniqueExpression { get; }
    protected abstract string NotUniqueExpression { get; }

    /// <summary>
    /// Type names, without any length suffix, that force the long flag always or only when a length
    /// is reported as -1.
    /// </summary>
    protected abstract string[] AlwaysLongColumnTypes { get; }
    protected abstract string[] PossiblyLongColumnTypes { get; }

    /// <summary>
    /// Default names follow the ADO.NET common schema collections and the columns of the
    /// Restrictions collection; subclasses override them where their provider differs.
    /// </summary>
    protected virtual string RestrictionsSchemaTableName { get { return "Restrictions"; } }
    protected virtual string TablesSchemaTableName { get { return "Tables"; } }
    protected virtual string ColumnsSchemaTableName { get { return "Columns"; } }
    protected virtual string IndexesSchemaTableName { get { return "Indexes"; } }
    protected virtual string IndexColumnsSchemaTableName { get { return "IndexColumns"; } }
    protected virtual string RestrictionCollectionColumnName { get { return "CollectionName"; } }
    protected virtual string RestrictionNameColumnName { get { return "RestrictionName"; } }
    protected virtual string RestrictionNumberColumnName { get { return "RestrictionNumber"; } }
    /// <summary>
    /// Lets the Columns collection use different catalog and table column names from the Tables
    /// collection, falling back to the shared ones.
    /// </summary>
    protected virtual string ColumnCatalogColumnName { get { return CatalogColumnName; } }
    protected virtual string ColumnTableColumnName { get { return TableNameColumnName; } }

    /// <summary>
    /// Builds a Schema named "CURRENT" from the connected database. Tables are kept only if they
    /// pass the table type, catalog and schema filters. Columns are attached by table name. Index
    /// rows are then joined to index column rows by table and index name; unique indexes become
    /// UniqueConstraints on the table, and the others become DataIndex entries in result.Indices.
    /// </summary>
    public virtual Schema ReadPresentSchema()
    {
      // Catalog and schema may be empty; an empty value yields no restriction and no filtering
      // below.
      string currentCatalog = ConnectionManager.Database;
      string schemaName = GetCurrentSchemaName();

      // The MetaDataCollections listing is checked first so that a missing collection fails with
      // CannotGetDatabaseInformation before any restricted query runs.
      System.Data.DataTable dataTypeTable = ConnectionManager.GetSchema();
      CheckSchemaTableName(dataTypeTable, RestrictionsSchemaTableName);
      CheckSchemaTableName(dataTypeTable, TablesSchemaTableName);
      CheckSchemaTableName(dataTypeTable, ColumnsSchemaTableName);
      CheckSchemaTableName(dataTypeTable, IndexesSchemaTableName);
      CheckSchemaTableName(dataTypeTable, IndexColumnsSchemaTableName);

      // ------------------------------------------------------------
      DataTable restrictionTable = ConnectionManager.GetSchema(RestrictionsSchemaTableName);
      // Maps collection restriction positions to names, then fills in the catalog and schema
      // values at the matching positions to get the restriction array GetSchema expects.
      IList<string> tableColumnNames = GetSchemaTableRestrictionNames(restrictionTable, TablesSchemaTableName);
      string[] tableRestrictionValues = GetSchemaTableRestrictions(tableColumnNames,
                                                                      new string[] {
                                                                                     CatalogRestrictionName,
                                                                                     SchemaRestrictionName },
                                                                      new string[] {
                                                                                     currentCatalog,
                                                                                     schemaName });
      DataTable tablesTable = ConnectionManager.GetSchema(TablesSchemaTableName, tableRestrictionValues);
      IList<TableInfo> tableInfos = GetAllTableInfos(tablesTable);
      // Type filtering only applies when at least one row has a type; otherwise every table is
      // kept. Once it applies, rows with an empty type are dropped too, because they match no
      // acceptable type.
      if (tableInfos.Any((table) => !string.IsNullOrEmpty(table.TableType)))
      {
        tableInfos = tableInfos.Where((TableInfo table) =>
          AcceptableTableTypes.Any((string typeName) =>
            string.Equals(typeName, table.TableType, StringComparison.OrdinalIgnoreCase))).ToList();
      }
      // A client-side filter repeats the restriction, since a provider may ignore it or lack a
      // catalog column; it is skipped when no row carries a catalog, so an empty Catalog column
      // cannot remove every table.
      if (!string.IsNullOrEmpty(currentCatalog))
      {
        if (tableInfos.Any((table) => !string.IsNullOrEmpty(table.Catalog)))
        {
          tableInfos = tableInfos.Where((table) =>
            string.Equals(table.Catalog, currentCatalog, StringComparison.OrdinalIgnoreCase)).ToList();
        }
      }
      // Same rule for the schema: filter only when a schema name is known and some row reports a
      // schema.
      if (!string.IsNullOrEmpty(schemaName))
      {
        if (tableInfos.Any((table) => !string.IsNullOrEmpty(table.Schema)))
        {
          tableInfos = tableInfos.Where((table) =>
            string.Equals(table.Schema, schemaName, StringComparison.OrdinalIgnoreCase)).ToList();
        }
      }

      // ------------------------------------------------------------
      IList<string> columnColumnNames = GetSchemaTableRestrictionNames(restrictionTable, ColumnsSchemaTableName);
      string[] columnRestrictionValues = GetSchemaTableRestrictions(columnColumnNames,
                                                                      new string[] {
                                                                                     CatalogRestrictionName,
                                                                                     SchemaRestrictionName },
                                                                      new string[] {
                                                                                     currentCatalog,
                                                                                     schemaName });
      // Columns are fetched once for the whole catalog and schema, then handed out to tables by
      // name below.
      DataTable columnsTable = ConnectionManager.GetSchema(ColumnsSchemaTableName, columnRestrictionValues);
      IList<ColumnInfo> dataColumnInfos = GetAllColumnInfos(columnsTable);


      Schema result = new Schema("CURRENT");
      foreach (TableInfo tableInfo in tableInfos)
      {
        // AddTable is called once per table info; each column is matched to its table by name
        // ignoring case, so two table infos sharing a name would both receive the same columns.
        DataTable table = result.DataSet.AddTable(tableInfo.TableName);

        IEnumerable<ColumnInfo> columnInfos = dataColumnInfos.Where((columnInfo) =>
          string.Equals(columnInfo.TableName, tableInfo.TableName, StringComparison.OrdinalIgnoreCase));
        foreach (var columnInfo in columnInfos)
        {
          Log.DebugFormat("[{0}] Column \"{1}\"", ConnectionManager.ConnectionId, columnInfo);

          DataColumn dataColumn;
          // Type precedence: a column of the same table and column name in the static reference
          // schema wins, then the first matching known mapping, then object.
          DataColumn referenceColumn = FindKnownColum(columnInfo);
          if (referenceColumn != null)
          {
            // The column is known statically, use the predefined column
            dataColumn = new DataColumn(columnInfo.ColumnName, referenceColumn.DataType);
          }
          else
          {
            // The column's type is unknown, but might be known in context.
            var knownMapping = FindKnownMapping(columnInfo);
            if (knownMapping != null)
              // The column's type is known in context, use the standard C# mapping
              dataColumn = new DataColumn(columnInfo.ColumnName, knownMapping.ApplicationType);
            else
              // The column's type is unknown, use a generic object
              dataColumn = new DataColumn(columnInfo.ColumnName, typeof(object));
          }

          // Deal with column length (aka size)
          dataColumn.AllowDBNull = columnInfo.Nullable;
          // MaxLength is set only for string columns with a positive length below the long
          // threshold, e.g. 50 sets MaxLength 50, while -1 or 4092 leave it unlimited.
          if (dataColumn.DataType == typeof(string) && columnInfo.CharLength > 0 && columnInfo.CharLength < LongCharLengthThreshold)
            dataColumn.MaxLength = columnInfo.CharLength;

          // The raw database type name is kept on the column so later code can see the exact
          // source type, including any length suffix.
          dataColumn.ExtendedProperties.Add("ColumnType", columnInfo.ColumnType);
          table.Columns.Add(dataColumn);
        }
      }


      // ------------------------------------------------------------
      IList<IndexInfo> indexInfos = GetAllIndexInfos(restrictionTable, currentCatalog, schemaName);
      // Index columns are fetched once with the same catalog and schema restrictions, then joined
      // to each index in memory.
      IList<string> indexColumnColumnNames = GetSchemaTableRestrictionNames(restrictionTable, IndexColumnsSchemaTableName);
      string[] indexColumnRestrictionValues = GetSchemaTableRestrictions(indexColumnColumnNames,
                                                                           new string[] {
                                                                                          CatalogRestrictionName,
                                                                                          SchemaRestrictionName },
                                                                           new string[] {
                                                                                          currentCatalog,
                                                                                          schemaName });
      DataTable indexColumnTable = ConnectionManager.GetSchema(IndexColumnsSchemaTableName, indexColumnRestrictionValues);
      IList<IndexColumnInfo> indexColumnInfos = GetAllIndexColumnInfos(indexColumnTable);

      foreach (DataTable table in result.DataSet.Tables)
      {
        // Indexes are matched to tables by name ignoring case; indexes on tables filtered out
        // earlier are simply never visited.
        IEnumerable<IndexInfo> currentTableIndexInfo = indexInfos.Where((indexInfo) => string.Equals(indexInfo.TableName, table.TableName, StringComparison.OrdinalIgnoreCase));
        foreach (var indexInfo in currentTableIndexInfo)
        {
          Log.DebugFormat("[{0}] Index \"{1}\"", ConnectionManager.ConnectionId, indexInfo);

          // Get the columns for the index, make sure we have 1 or more
          var indexColumns = indexColumnInfos.Where(
                             (columnInfo) => string.Equals(columnInfo.TableName, table.TableName, StringComparison.OrdinalIgnoreCase) &&
                                           string.Equals(columnInfo.IndexName, indexInfo.IndexName, StringComparison.OrdinalIgnoreCase)).ToList();
          // An index with no column rows is treated as inconsistent metadata and aborts the whole
          // read.
          if (indexColumns.Count == 0)
            throw new DatabaseSchemaException();
          // Sorting by position puts included columns (position 0) first and the highest key
          // position last; that last position sets the key array length, e.g. positions 0, 1, 2
          // give a key array of 2.
          indexColumns.Sort((c1, c2) => c1.Position.CompareTo(c2.Position));

          //build the column list
          DataColumn[] indexColumnList = new DataColumn[indexColumns[indexColumns.Count - 1].Position];
          // Capacity is the row count minus the key count, e.g. one included column plus two key
          // columns gives 3 - 2 = 1.
          var constraintIncludeColumns = new List<DataColumn>(indexColumns.Count - indexColumnList.Length);
          foreach (var indexColumn in indexColumns)
          {
            // Every indexed column must already exist on the built table, otherwise the read
            // aborts.
            if (!table.Columns.Contains(indexColumn.ColumnName))
              throw new DatabaseSchemaException();          // something is wrong

            var column = table.Columns[indexColumn.ColumnName];
            // Position 0 marks an included column; it goes to the include list rather than the key
            // array.
            if (indexColumn.Position == 0)
            {
              constraintIncludeColumns.Add(column);
              continue;
            }

            // Positions are 1-based, so position 1 fills slot 0.
            indexColumnList[indexColumn.Position - 1] = column;
          }

          // Add the index
          if (indexInfo.IsUnique)
          {
            // A unique index becomes a UniqueConstraint, so the DataTable enforces uniqueness over
            // the key columns in position order.
            UniqueConstraint constraint = new UniqueConstraint(indexInfo.IndexName, indexColumnList);
            table.Constraints.Add(constraint);
          }
          else
          {
            // A non-unique index is only recorded on the Schema with its key and included columns;
            // it places no constraint on the DataTable.
            DataIndex index = new DataIndex(indexInfo.IndexName, indexColumnList, constraintIncludeColumns.ToArray());
            result.Indices.Add(index);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Create a database schema reader based on the ADO.Net provider information.
    /// </summary>
    /// <param name="connectionManager">The connection wrapper on which to base the schema reader.</param>
    /// <param name="knownTypeMappings">A set of application-known type mappings.</param>
    /// <returns>An appropriate DatabaseSchemaReader instance.</returns>
    public static DatabaseSchemaReader CreateSchemaReader(ConnectionManager connectionManager, IEnumerable<DatabaseTypeMapping> knownTypeMappings)
    {
      // The connection must be open, since the readers query schema collections through it.
      if (connectionManager == null)
        throw new ArgumentNullException("connectionManager");
      if (!connectionManager.IsConnected)
        throw new System.InvalidOperationException("The schema reader can't be created when the connection is not open.");
      if (knownTypeMappings == null)
        throw new ArgumentNullException("knownTypeMappings");

      // Dispatches on the ADO.NET provider invariant name; both Oracle provider names share one
      // reader, and any other name raises NotSupportedException.
      var adoProvider = connectionManager.AdoProvider;
      switch (adoProvider)
      {
        case "System.Data.SqlClient":
          return new SqlServerOverSqlClientSchemaReader(connectionManager, knownTypeMappings);
        case "Oracle.ManagedDataAccess.Client":
        case "Oracle.DataAccess.Client":
          return new OracleOverOdpSchemaReader(connectionManager, knownTypeMappings);
        case "Npgsql":
          return new PostgreSqlOverNpgsqlSchemaReader(connectionManager, knownTypeMappings);
        default:
          break;
      }
      throw new NotSupportedException();
    }

    protected ConnectionManager ConnectionManager { get { return m_ConnectionManager; } }

    protected IEnumerable<DatabaseTypeMapping> KnownTypeMappings { get { return m_KnownTypeMappings; } }

    /// <summary>
    /// Retrieve the name of the current schema.
    /// </summary>
    /// <returns>The name of the current schema.</returns>
    /// <exception cref="DatabaseSchemaException">Unable to detemine the current schema.</exception>
    protected virtual string GetCurrentSchemaName()
    {
      return ConnectionManager.SchemaName;
    }

    /// <summary>
    /// Get all index infos.
    /// </summary>
    /// <param name="restrictionsTable">The data table of restrictions.</param>
    /// <param name="catalogName">The name of the database to match.</param>
    /// <param name="schemaName">The name of the schema to match.</param>
    /// <returns>An array of Index infos.</returns>
    /// <exception cref="DatabaseSchemaException">Invalid data retreived from the database.</exception>
    protected virtual IList<IndexInfo> GetAllIndexInfos(DataTable restrictionsTable, string catalogName, string schemaName)
    {
      IList<string> indexes = GetSchemaTableRestrictionNames(restrictionsTable, IndexesSchemaTableName);
      string[] indexRestriction = GetSchemaTableRestrictions(indexes,
                                                         new string[] {
                                                                        CatalogRestrictionName,
                                                                        SchemaRestrictionName },
                                                         new string[] {
                                                                        catalogName,
                                                                        schemaName });
      DataTable indexTable = ConnectionManager.GetSchema(IndexesSchemaTableName, indexRestriction);
      return GetAllIndexInfos(indexTable);
    }

    #region *** helper functions ***
    /// <summary>
    /// Confirms that the MetaDataCollections table lists the named collection, comparing names
    /// case-insensitively. A missing or non-string CollectionName column, a null name met before
    /// the match, or no match at all raises CannotGetDatabaseInformation.
    /// </summary>
    private void CheckSchemaTableName(DataTable metadataTable, string tableName)
    {
      // I don't believe this can be validate, but let's test for sanity anyways
      if (!metadataTable.Columns.Contains("CollectionName"))
        throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);
      if (metadataTable.Columns["CollectionName"].DataType != typeof(string))
        throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);

      foreach (DataRow row in metadataTable.Rows)
      {
        string currentName = row["CollectionName"] as string;
        if (currentName == null)
          throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);
        if (currentName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
          return;
      }
      throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);
    }

    /// <summary>
    /// Case-insensitive check that a schema collection exposes the expected column; it raises
    /// CannotGetDatabaseInformation otherwise.
    /// </summary>
    private static void CheckColumnName(DataTable table, string columnName)
    {
      foreach (DataColumn column in table.Columns)
      {
        if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
          return;
      }
      throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);
    }

    /// <summary>
    /// Builds a restriction array as long as restrictionNames, with null at each position left
    /// unrestricted. For each position it walks the expected names and values together, and on the
    /// first name match it stores that value if it is non-empty. E.g. names [Catalog, Owner,
    /// Table], expected [Catalog, Owner] and values ["DB", ""] give ["DB", null, null].
    /// </summary>
    private static string[] GetSchemaTableRestrictions(IList<string> restrictionNames, IEnumerable<string> expectedRestrictionNames, IEnumerable<string> values)
    {
      string[] result = new string[restrictionNames.Count];
      // On an array of strings this leaves every entry null, and GetSchema treats a null entry as
      // no restriction.
      result.Initialize();

      List<string> expectedRestrictionNamesList = expectedRestrictionNames.ToList();
      List<string> valuesList = values.ToList();

      for (int i = 0; i < restrictionNames.Count; ++i)
      {
        var restrictionName = restrictionNames[i];
        // Enumerating the expectedRestrictionNames and restrictions "in parallel".
        var valuesEnum = valuesList.GetEnumerator();
        foreach (var expectedName in expectedRestrictionNamesList)
        {
          valuesEnum.MoveNext();

          if (!string.Equals(restrictionName, expectedName, StringComparison.OrdinalIgnoreCase))
            continue;

          var assignedValue = valuesEnum.Current;

          if (string.IsNullOrEmpty(assignedValue))
            // Don't restrict if there is no assigned value (empty or null)
            break;
          result[i] = assignedValue;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Turns the Restrictions collection into an ordered list of restriction names for one
    /// collection, indexed by RestrictionNumber. Gaps are padded with empty strings. The numbering
    /// is then shifted so that the first restriction lands at index 0.
    /// </summary>
    private IList<string> GetSchemaTableRestrictionNames(DataTable restrictionsTable, string schemaTableName)
    {
      // ADO.net defines a new set of restrictions, but it is defined as a 4xN table.  So, we have to transform the restrictions into N-length arrays.
      CheckColumnName(restrictionsTable, RestrictionCollectionColumnName);
      CheckColumnName(restrictionsTable, RestrictionNameColumnName);
      CheckColumnName(restrictionsTable, RestrictionNumberColumnName);

      List<string> restrictions = new List<string>();
      int minRestrictionNumber = int.MaxValue;
      foreach (DataRow row in restrictionsTable.Rows)
      {
        object collection = row[RestrictionCollectionColumnName];
        object restrictionName = row[RestrictionNameColumnName];
        object restrictionNumber = row[RestrictionNumberColumnName];

        // Each row must carry a string collection, a string name and an int number; any other
        // shape aborts with CannotGetDatabaseInformation.
        if (!(collection is string) || !(restrictionName is string) || !(restrictionNumber is int))
          throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);

        string collectionName = collection as string;
        string restriction = restrictionName as string;
        int restrictionNumberInt = (int)restrictionNumber;

        // The minimum is taken over rows of every collection, not just the requested one, so it
        // detects a provider that numbers restrictions from 1.
        minRestrictionNumber = Math.Min(minRestrictionNumber, restrictionNumberInt);
        if (string.Equals(collectionName, schemaTableName, StringComparison.OrdinalIgnoreCase))
        {
          // Pad as appropriate if needed
          while (restrictions.Count < restrictionNumberInt + 1)
            restrictions.Add(string.Empty);
          restrictions[restrictionNumberInt] = restriction;
        }
      }


      // With 1-based numbering, e.g. numbers 1 to 4, the list has 5 entries with an empty slot 0,
      // and dropping the first minRestrictionNumber entries leaves the 4 names.
      if (restrictions.Count > 0 && minRestrictionNumber > 0)
      {
        List<string> currentRestrictions = new List<string>();
        for (int ndx = minRestrictionNumber; ndx < restrictions.Count; ++ndx)
          currentRestrictions.Add(restrictions[ndx]);
        restrictions = currentRestrictions;
      }
      return restrictions;
    }

    /// <summary>
    /// Reads every row of the Tables collection into TableInfo records without filtering;
    /// ReadPresentSchema filters afterwards.
    /// </summary>
    private IList<TableInfo> GetAllTableInfos(DataTable tablesTable)
    {
      List<TableInfo> result = new List<TableInfo>();

      // The table name and type columns are required; the schema and catalog columns are checked
      // only when the subclass names them.
      CheckColumnName(tablesTable, TableNameColumnName);
      CheckColumnName(tablesTable, TableTypeColumnName);
      if (!string.IsNullOrEmpty(SchemaColumnName))
        CheckColumnName(tablesTable, SchemaColumnName);
      if (!string.IsNullOrEmpty(CatalogColumnName))
        CheckColumnName(tablesTable, CatalogColumnName);

      foreach (DataRow row in tablesTable.Rows)
      {
        string tableName = GetValueFromColumn(row, TableNameColumnName, (string)null);
        string schemaName = string.Empty;
        string catalogName = string.Empty;
        string tableType = GetValueFromColumn(row, TableTypeColumnName, (string)null);
        if (!string.IsNullOrEmpty(SchemaColumnName))
          schemaName = GetValueFromColumn(row, SchemaColumnName, string.Empty);
        if (!string.IsNullOrEmpty(CatalogColumnName))
          catalogName = GetValueFromColumn(row, CatalogColumnName, string.Empty);
        TableInfo info = new TableInfo()
          {
            TableName = tableName,
            Catalog = catalogName,
            Schema = schemaName,
            TableType = tableType
          };
        result.Add(info);
      }
      return result;
    }

    /// <summary>
    /// Reads every row of the Columns collection into ColumnInfo records. It checks all expected
    /// columns first, so a provider mismatch fails before any row is parsed. Byte length, precision
    /// and scale default to -1 when absent or DBNull.
    /// </summary>
    private IList<ColumnInfo> GetAllColumnInfos(DataTable columnTable)
    {
      List<ColumnInfo> result = new List<ColumnInfo>();

      CheckColumnName(columnTable, ColumnTableColumnName);
      CheckColumnName(columnTable, ColumnNameColumnName);
      if (!string.IsNullOrEmpty(SchemaColumnName))
        CheckColumnName(columnTable, SchemaColumnName);
      if (!string.IsNullOrEmpty(ColumnCatalogColumnName))
        CheckColumnName(columnTable, ColumnCatalogColumnName);

      CheckColumnName(columnTable, ColumnTypeColumnName);
      CheckColumnName(columnTable, ColumnLengthColumnName);
      CheckColumnName(columnTable, NullableColumnName);

      CheckColumnName(columnTable, ByteLengthColumnName);
      CheckColumnName(columnTable, PrecisionColumnName);
      CheckColumnName(columnTable, ScaleColumnName);

      foreach (DataRow row in columnTable.Rows)
      {
        string tableName = GetValueFromColumn(row, ColumnTableColumnName, (string)null);
        string columnName = GetValueFromColumn(row, ColumnNameColumnName, (string)null);
        // Table and column name joined only for error messages from ParseNullable.
        string columnForLog = tableName + "." + columnName;

        long byteLength = -1;
        int precision = -1;
        int scale = -1;

        if (!string.IsNullOrEmpty(ByteLengthColumnName))
          byteLength = GetValueFromColumn(row, ByteLengthColumnName, -1L);
        if (!string.IsNullOrEmpty(PrecisionColumnName))
          precision = GetValueFromColumn(row, PrecisionColumnName, -1);
        if (!string.IsNullOrEmpty(ScaleColumnName))
          scale = GetValueFromColumn(row, ScaleColumnName, -1);

        // A DBNull length falls back to -1, which ParseLength accepts as an int and which
        // FindKnownMapping later reads as an unknown length.
        object length = GetValueFromColumn(row, ColumnLengthColumnName, (object)(-1));
        int charLength = ParseLength(length);

        object nullableIndicator = GetValueFromColumn(row, NullableColumnName, (object)null);
        bool nullable = ParseNullable(nullableIndicator, columnForLog);

        object typeIndicator = GetValueFromColumn(row, ColumnTypeColumnName, (object)null);
        // A type value that is not a string leaves ColumnType null.
        string typeName = typeIndicator as string;

        ColumnInfo info = new ColumnInfo()
          {
            TableName = tableName,
            ColumnName = columnName,
            ColumnType = typeName,
            CharLength = charLength,
            ByteLength = byteLength,
            Nullable = nullable,
            Scale = scale,
            Precision = precision
          };
        result.Add(info);
      }
      return result;
    }

    /// <summary>
    /// Reads the Indexes collection into IndexInfo records, skipping primary-key-named indexes.
    /// Uniqueness is parsed only when the subclass names a uniqueness column; otherwise every index
    /// is non-unique and becomes a DataIndex.
    /// </summary>
    private IList<IndexInfo> GetAllIndexInfos(DataTable indexTable)
    {
      List<IndexInfo> result = new List<IndexInfo>();

      CheckColumnName(indexTable, TableNameColumnName);
      CheckColumnName(indexTable, IndexNameColumnName);

      if (!string.IsNullOrEmpty(UniquenessColumnName))
        CheckColumnName(indexTable, UniquenessColumnName);

      foreach (DataRow row in indexTable.Rows)
      {
        string tableName = GetValueFromColumn(row, TableNameColumnName, (string)null);
        string indexName = GetValueFromColumn(row, IndexNameColumnName, (string)null);

        //avoid primary key columns
        if (indexName.StartsWith(PrimaryKeyPrefix, StringComparison.OrdinalIgnoreCase))
          continue;

        bool isUnique = false;
        if (!string.IsNullOrEmpty(UniquenessColumnName))
        {
          object indexIndicator = GetValueFromColumn(row, UniquenessColumnName, (object)null);
          isUnique = ParseUniqueness(indexIndicator, indexName);
        }
        IndexInfo info = new IndexInfo()
        {
          TableName = tableName,
          IndexName = indexName,
          IsUnique = isUnique
        };
        result.Add(info);
      }
      return result;
    }

    /// <summary>
    /// Reads the IndexColumns collection; a DBNull position becomes 0, which ReadPresentSchema
    /// treats as an included column.
    /// </summary>
    private IList<IndexColumnInfo> GetAllIndexColumnInfos(DataTable indexColumnTable)
    {
      List<IndexColumnInfo> result = new List<IndexColumnInfo>();

      CheckColumnName(indexColumnTable, TableNameColumnName);
      CheckColumnName(indexColumnTable, IndexNameColumnName);
      CheckColumnName(indexColumnTable, ColumnNameColumnName);
      CheckColumnName(indexColumnTable, IndexColumnPositionColumnName);

      foreach (DataRow row in indexColumnTable.Rows)
      {
        string tableName = GetValueFromColumn(row, TableNameColumnName, (string)null);
        string indexName = GetValueFromColumn(row, IndexNameColumnName, (string)null);

        string columnName = GetValueFromColumn(row, ColumnNameColumnName, (string)null);
        int position = GetValueFromColumn(row, IndexColumnPositionColumnName, 0);
        IndexColumnInfo info = new IndexColumnInfo()
        {
          TableName = tableName,
          IndexName = indexName,
          ColumnName = columnName,
          Position = position
        };
        result.Add(info);
      }
      return result;
    }

    /// <summary>
    /// Looks up the static reference schema by table and column name; it returns null when either
    /// is absent, letting the caller fall back to type mappings.
    /// </summary>
    private static DataColumn FindKnownColum(ColumnInfo info)
    {
      DataColumn column = null;
      if (DatabaseSchema.ReferenceSchema.DataSet.Tables.Contains(info.TableName))
      {
        var table = DatabaseSchema.ReferenceSchema.DataSet.Tables[info.TableName];
        if (table.Columns.Contains(info.ColumnName))
          column = table.Columns[info.ColumnName];
      }
      return column;
    }

    /// <summary>
    /// Returns defaultValue for null or DBNull, the value itself when it is already a T, and
    /// otherwise a Convert.ChangeType conversion, e.g. a decimal 10 read as int gives 10. A value
    /// that cannot convert throws the Convert exception.
    /// </summary>
    private static T GetValueFromColumn<T>(DataRow row, string columnName, T defaultValue)
    {
      object value = row[columnName];
      if (value == null || value is DBNull)
        return defaultValue;
      if (!(value is T))
        return (T)Convert.ChangeType(value, typeof(T));
      return (T)value;
    }

    /// <summary>
    /// Accepts only short, int, long or decimal lengths and converts them to int, e.g. decimal 255
    /// gives 255. Any other type raises CannotGetDatabaseInformation, and a value outside the int
    /// range makes Convert throw OverflowException.
    /// </summary>
    private static int ParseLength(object lengthAsObject)
    {
      if (lengthAsObject is short || lengthAsObject is int || lengthAsObject is long || lengthAsObject is decimal)
      {
        object convertedValue = Convert.ChangeType(lengthAsObject, typeof(int));
        if (!(convertedValue is int))
          throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);
        return (int)convertedValue;
      }
      throw new DatabaseSchemaException(ErrorMessages.CannotGetDatabaseInformation);
    }

    /// <summary>
    /// A bool is used as is; a string is upper-cased invariantly and compared with
    /// NullableExpression and NotNullableExpression. An unknown string or any other type raises a
    /// DatabaseSchemaException naming the column and connection.
    /// </summary>
    private bool ParseNullable(object nullableAsObject, string columnForLog)
    {
      if (nullableAsObject is bool)
        return (bool)nullableAsObject;
      if (nullableAsObject is string)
      {
        string nullableFlagAsString = ((string)nullableAsObject).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        if (string.Equals(nullableFlagAsString, NullableExpression, StringComparison.OrdinalIgnoreCase))
          return true;
        if (string.Equals(nullableFlagAsString, NotNullableExpression, StringComparison.OrdinalIgnoreCase))
          return false;
        throw new DatabaseSchemaException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedColumnNullabilityDescription, columnForLog, ConnectionManager.ConnectionId, nullableFlagAsString));
      }
      throw new DatabaseSchemaException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedColumnNullabilityType, columnForLog, ConnectionManager.ConnectionId, nullableAsObject.GetType().Name));
    }

    /// <summary>
    /// Only string indicators are accepted; they are upper-cased and compared with UniqueExpression
    /// and NotUniqueExpression. Other strings or types raise a DatabaseSchemaException naming the
    /// index and connection.
    /// </summary>
    private bool ParseUniqueness(object uniquenessAsObject, string indexForLog)
    {
      var uniquenessAsString = uniquenessAsObject as string;
      if (uniquenessAsString != null)
      {
        string uniquenessFlagAsString = uniquenessAsString.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        if (string.Equals(uniquenessFlagAsString, UniqueExpression, StringComparison.OrdinalIgnoreCase))
          return true;
        if (string.Equals(uniquenessFlagAsString, NotUniqueExpression, StringComparison.OrdinalIgnoreCase))
          return false;
        throw new DatabaseSchemaException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedIndexUniquenessDescription, indexForLog, ConnectionManager.ConnectionId, uniquenessFlagAsString));
      }
      throw new DatabaseSchemaException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedIndexUniquenessType, indexForLog, ConnectionManager.ConnectionId, uniquenessAsObject.GetType().Name));
    }

    /// <summary>
    /// Returns the first known mapping whose type name, long flag, size, precision and scale all
    /// fit the column, or null. A mapping value of -1 for size, precision or scale matches
    /// anything, and size is compared with the byte length.
    /// </summary>
    private DatabaseTypeMapping FindKnownMapping(ColumnInfo columnInfo)
    {
      string columnType = columnInfo.ColumnType;
      // We are only concerned with the main type identifier, remove any length suffix
      int suffixStart = columnType.IndexOf('(');
      if (suffixStart != -1)
        columnType = columnType.Substring(0, suffixStart);    // Truncate, doesn't matter it doesn't account for size really
      // The column is long when either length reaches its threshold, e.g. CharLength 4000 alone is
      // not long, but 4092 is.
      bool isColumnInfoLong = columnInfo.ByteLength >= LongByteLengthThreshold || columnInfo.CharLength >= LongCharLengthThreshold;
      if (AlwaysLongColumnTypes.Any((alwaysLongColumnType) => string.Equals(alwaysLongColumnType, columnType, StringComparison.OrdinalIgnoreCase)))
        isColumnInfoLong = true;

      // For possibly-long types a -1 byte or char length counts as long, so an unreported length
      // selects the long mapping.
      if (PossiblyLongColumnTypes.Any((possiblyLongColumnType) => string.Equals(possiblyLongColumnType, columnType, StringComparison.OrdinalIgnoreCase)))
        if (columnInfo.ByteLength == -1 || columnInfo.CharLength == -1)
          isColumnInfoLong = true;
      DatabaseTypeMapping result = null;
      foreach (DatabaseTypeMapping mapping in KnownTypeMappings)
      {
        if (!string.Equals(mapping.DatabaseTypeName, columnType, StringComparison.InvariantCultureIgnoreCase))
          continue;
        // A long column never matches a short mapping, and the reverse holds too, so each type
        // name may need one mapping of each kind.
        if (mapping.IsLong != isColumnInfoLong)
          continue;
        if (mapping.Size != -1 && mapping.Size != columnInfo.ByteLength)
          continue;
        if (mapping.Precision != -1 && mapping.Precision != columnInfo.Precision)
          continue;
        if (mapping.Scale != -1 && mapping.Scale != columnInfo.Scale)
          continue;
        result = mapping;
        break;
      }
      return result;
    }
    #endregion
  }
}
