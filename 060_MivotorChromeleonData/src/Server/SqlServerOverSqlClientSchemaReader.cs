/*
 * Supplies the SqlClient-specific names and values that DatabaseSchemaReader uses to read table,
 * column and index metadata. These are the restriction names for schema queries, the column names
 * of the returned metadata tables, the text that marks nullability, and the column types that hold
 * long data. Index metadata is read differently, with its own SQL over the system catalog views
 * rather than a schema collection, and yields each named non-primary-key index with its table and
 * uniqueness.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class SqlServerOverSqlClientSchemaReader : DatabaseSchemaReader
  {
    public SqlServerOverSqlClientSchemaReader(ConnectionManager connectionManager, IEnumerable<DatabaseTypeMapping> knownTypeMappings)
      : base(connectionManager, knownTypeMappings)
    { }

    #region implemented abstract members of DatabaseSchemaReader

    /// <summary>
    /// The restriction names that filter the schema collection by database and by schema owner.
    /// </summary>
    protected override string CatalogRestrictionName
    {
      get { return "Catalog"; }
    }

    protected override string SchemaRestrictionName
    {
      get { return "Owner"; }
    }

    /// <summary>
    /// Column names as they appear in the metadata tables returned for tables and columns.
    /// </summary>
    protected override string CatalogColumnName
    {
      get { return "TABLE_CATALOG"; }
    }

    protected override string SchemaColumnName
    {
      get { return "TABLE_SCHEMA"; }
    }

    protected override string TableNameColumnName
    {
      get { return "TABLE_NAME"; }
    }

    /// <summary>
    /// This name and the uniqueness and position names below match the lower-case aliases and
    /// columns of the index queries, not the upper-case schema collection columns.
    /// </summary>
    protected override string IndexNameColumnName
    {
      get { return "constraint_name"; }
    }

    protected override string ColumnNameColumnName
    {
      get { return "COLUMN_NAME"; }
    }

    protected override string TableTypeColumnName
    {
      get { return "TABLE_TYPE"; }
    }

    /// <summary>
    /// Only ordinary tables are accepted; views and other table types are left out.
    /// </summary>
    protected override string[] AcceptableTableTypes
    {
      get
      {
        return new[]
        {
          "BASE TABLE"
        };
      }
    }

    protected override string ColumnTypeColumnName
    {
      get { return "DATA_TYPE"; }
    }

    /// <summary>
    /// This is the length in characters, unlike the byte length below: nvarchar(50) has 50
    /// characters and 100 bytes.
    /// </summary>
    protected override string ColumnLengthColumnName
    {
      get { return "CHARACTER_MAXIMUM_LENGTH"; }
    }

    protected override string NullableColumnName
    {
      get { return "IS_NULLABLE"; }
    }

    protected override string ByteLengthColumnName
    {
      get { return "CHARACTER_OCTET_LENGTH"; }
    }

    protected override string PrecisionColumnName
    {
      get { return "NUMERIC_PRECISION"; }
    }

    protected override string ScaleColumnName
    {
      get { return "NUMERIC_SCALE"; }
    }

    protected override string UniquenessColumnName
    {
      get { return "is_unique"; }
    }

    protected override string IndexColumnPositionColumnName
    {
      get { return "ordinal_position"; }
    }

    /// <summary>
    /// IS_NULLABLE holds the text YES or NO.
    /// </summary>
    protected override string NotNullableExpression
    {
      get { return "NO"; }
    }

    protected override string NullableExpression
    {
      get { return "YES"; }
    }

    /// <summary>
    /// These return null because uniqueness is not read as text: GetAllIndexInfos casts is_unique
    /// directly to bool.
    /// </summary>
    protected override string UniqueExpression
    {
      get { return null; }
    }

    protected override string NotUniqueExpression
    {
      get { return null; }
    }

    /// <summary>
    /// image and ntext always hold long data.
    /// </summary>
    protected override string[] AlwaysLongColumnTypes
    {
      get { return new[] { "image", "ntext" }; }
    }

    /// <summary>
    /// nvarchar and varbinary hold long data only when declared (max), so the type name alone does
    /// not decide.
    /// </summary>
    protected override string[] PossiblyLongColumnTypes
    {
      get { return new[] { "nvarchar", "varbinary" }; }
    }

    protected override IList<IndexInfo> GetAllIndexInfos(DataTable restrictionsTable, string catalogName, string schemaName)
    {
      // The condition x.name is not null drops heaps, whose index row has no name, and
      // is_primary_key = 0 drops primary keys.
      const string getIndexInfoCommand = @"select x.name as constraint_name, x.is_unique, t.name as table_name from sys.indexes x join sys.tables t on x.object_id = t.object_id where x.is_primary_key = 0 and x.name is not null";
      const string indexSchemaParameterName = @"SCHEMA";
      const string getIndexInfoCommandWithSchema = @"select x.name as constraint_name, x.is_unique, t.name as table_name from sys.indexes x join sys.tables t on x.object_id = t.object_id join sys.schemas s on t.schema_id = s.schema_id where x.is_primary_key = 0 and x.name is not null and s.name = @SCHEMA";

      List<IndexInfo> indexInfos = new List<IndexInfo>();

      DbCommand command = ConnectionManager.CreateCommand(-1);
      // Without a schema, tables from every schema are included, so same-named tables in different
      // schemas both appear.
      if (string.IsNullOrEmpty(schemaName))
      {
        command.CommandText = getIndexInfoCommand;
      }
      else
      {
        command.CommandText = getIndexInfoCommandWithSchema;
        DbParameter schemaParameter = command.CreateParameter();
        schemaParameter.ParameterName = indexSchemaParameterName;
        schemaParameter.Value = schemaName;
        command.Parameters.Add(schemaParameter);
      }

      using (DbDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          // TableNameColumnName is TABLE_NAME while the query alias is table_name; the SqlClient
          // reader still finds the column because its name lookup falls back to a case-insensitive
          // match.
          var tableName = reader[TableNameColumnName] as string;
          var indexName = reader[IndexNameColumnName] as string;
          // is_unique is a bit column, so it arrives as a bool and can be cast directly.
          var isUnique = (bool)reader[UniquenessColumnName];
          IndexInfo indexInfo = new IndexInfo
          {
            TableName = tableName,
            IndexName = indexName,
            IsUnique = isUnique
          };
          indexInfos.Add(indexInfo);
        }
      }
      return indexInfos;
    }

    #endregion
  }
}
