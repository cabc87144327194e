// Lets the data vault run on PostgreSQL in place of SQL Server or Oracle: reads the present
// schema through the Npgsql provider's metadata collections and the PostgreSQL catalog.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Server
{
  internal class PostgreSqlOverNpgsqlSchemaReader : DatabaseSchemaReader
  {
    public PostgreSqlOverNpgsqlSchemaReader(ConnectionManager connectionManager, IEnumerable<DatabaseTypeMapping> knownTypeMappings)
      : base(connectionManager, knownTypeMappings)
    { }

    #region implemented abstract members of DatabaseSchemaReader

    protected override string CatalogRestrictionName
    {
      get { return "Catalog"; }
    }

    protected override string SchemaRestrictionName
    {
      get { return "Schema"; }
    }

    protected override string CatalogColumnName
    {
      get { return "table_catalog"; }
    }

    protected override string SchemaColumnName
    {
      get { return "table_schema"; }
    }

    protected override string TableNameColumnName
    {
      get { return "table_name"; }
    }

    protected override string ColumnNameColumnName
    {
      get { return "column_name"; }
    }

    protected override string TableTypeColumnName
    {
      get { return "table_type"; }
    }

    protected override string[] AcceptableTableTypes
    {
      get { return new[] { "BASE TABLE" }; }
    }

    protected override string ColumnTypeColumnName
    {
      get { return "data_type"; }
    }

    protected override string ColumnLengthColumnName
    {
      get { return "character_maximum_length"; }
    }

    protected override string NullableColumnName
    {
      get { return "is_nullable"; }
    }

    protected override string ByteLengthColumnName
    {
      get { return "character_octet_length"; }
    }

    protected override string PrecisionColumnName
    {
      get { return "numeric_precision"; }
    }

    protected override string ScaleColumnName
    {
      get { return "numeric_scale"; }
    }

    /// <summary>
    /// Npgsql's IndexColumns collection gives no key position (and lists only indexes on the search
    /// path), so the base class reads no indexes here: GetAllIndexInfos gives none, and the index
    /// column collection it still reads is pointed at Columns, which has the columns it checks.
    /// ReadPresentSchema adds the indexes from the catalog.
    /// </summary>
    protected override string IndexColumnsSchemaTableName
    {
      get { return "Columns"; }
    }

    protected override string IndexNameColumnName
    {
      get { return "column_name"; }
    }

    protected override string IndexColumnPositionColumnName
    {
      get { return "ordinal_position"; }
    }

    protected override string UniquenessColumnName
    {
      get { return "is_unique"; }
    }

    protected override string NotNullableExpression
    {
      get { return "NO"; }
    }

    protected override string NullableExpression
    {
      get { return "YES"; }
    }

    protected override string UniqueExpression
    {
      get { return null; }
    }

    protected override string NotUniqueExpression
    {
      get { return null; }
    }

    protected override string[] AlwaysLongColumnTypes
    {
      get { return new[] { "bytea" }; }
    }

    /// <summary>
    /// The provider reports no length for citext columns, so they count as long.
    /// </summary>
    protected override string[] PossiblyLongColumnTypes
    {
      get { return new[] { "citext" }; }
    }

    protected override IList<IndexInfo> GetAllIndexInfos(DataTable restrictionsTable, string catalogName, string schemaName)
    {
      return new List<IndexInfo>();
    }

    #endregion

    /// <summary>
    /// The current schema of the connection when the connection manager names none.
    /// </summary>
    protected override string GetCurrentSchemaName()
    {
      string schemaName = base.GetCurrentSchemaName();
      if (String.IsNullOrEmpty(schemaName))
      {
        DbCommand command = ConnectionManager.CreateCommand(-1);
        command.CommandText = "SELECT current_schema()";
        schemaName = command.ExecuteScalar() as string;
        if (schemaName == null)
          throw new DatabaseSchemaException();
      }
      return schemaName;
    }

    /// <summary>
    /// Reads tables and columns through the base class, then the indexes other than primary keys
    /// from the catalog: unique ones become UniqueConstraints, the others DataIndex entries with
    /// their key columns in key order and their INCLUDE columns.
    /// </summary>
    public override Schema ReadPresentSchema()
    {
      Schema result = base.ReadPresentSchema();

      const string indexColumnsCommand =
        @"SELECT t.relname AS table_name, i.relname AS index_name, x.indisunique AS is_unique, a.attname AS column_name, " +
        @"k.position <= x.indnkeyatts AS is_key " +
        @"FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid JOIN pg_class t ON t.oid = x.indrelid " +
        @"JOIN pg_namespace n ON n.oid = t.relnamespace " +
        @"CROSS JOIN LATERAL unnest(x.indkey::int2[]) WITH ORDINALITY AS k(attnum, position) " +
        @"JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = k.attnum " +
        @"WHERE n.nspname = @SCHEMA AND NOT x.indisprimary ORDER BY t.relname, i.relname, k.position";

      var rows = new List<Tuple<string, string, bool, string, bool>>();
      DbCommand command = ConnectionManager.CreateCommand(-1);
      command.CommandText = indexColumnsCommand;
      DbParameter schemaParameter = command.CreateParameter();
      schemaParameter.ParameterName = "SCHEMA";
      schemaParameter.Value = GetCurrentSchemaName();
      command.Parameters.Add(schemaParameter);
      using (DbDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
          rows.Add(Tuple.Create((string)reader["table_name"], (string)reader["index_name"], (bool)reader["is_unique"],
            (string)reader["column_name"], (bool)reader["is_key"]));
      }

      foreach (var index in rows.GroupBy(row => new { Table = row.Item1, Index = row.Item2, IsUnique = row.Item3 }))
      {
        DataTable table = result.DataSet.Tables.Cast<DataTable>().FirstOrDefault(t =>
          string.Equals(t.TableName, index.Key.Table, StringComparison.OrdinalIgnoreCase));
        if (table == null)
          continue;

        DataColumn[] keyColumns = index.Where(row => row.Item5).Select(row => table.Columns[row.Item4]).ToArray();
        DataColumn[] includeColumns = index.Where(row => !row.Item5).Select(row => table.Columns[row.Item4]).ToArray();
        if (index.Key.IsUnique)
          table.Constraints.Add(new UniqueConstraint(index.Key.Index, keyColumns));
        else
          result.Indices.Add(new DataIndex(index.Key.Index, keyColumns, includeColumns));
      }
      return result;
    }
  }
}
