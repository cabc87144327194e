/*
 * Builds quoted and schema-qualified SQL identifiers from DataTable and DataColumn names. The
 * quote characters and the schema separator come from DatabaseAttributes, and the schema name
 * comes from the connection.
 */
using System;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  /// Helper class to deal with common SQL Server syntax construction.
  /// </summary>
  internal class SqlSyntaxHelper
  {
    /// <summary>Most values one IN list may hold (Oracle allows at most 1000 expressions in a list).</summary>
    public const int SqlMaxInCount = 1000;

    public SqlSyntaxHelper(ConnectionManager connection, DatabaseAttributes attributes)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (attributes == null)
        throw new ArgumentNullException("attributes");

      Connection = connection;
      Attributes = attributes;
    }

    public string GetQuotedIdentifier(string identifier)
    {
      // With [ and ] as the quote characters, Items becomes [Items].
      return Attributes.SchemaIdentifierBeginQuote + identifier + Attributes.SchemaIdentifierEndQuote;
    }

    public string GetQuotedTableName(DataTable table)
    {
      return GetQuotedIdentifier(table.TableName);
    }

    public string GetQuotedColumnName(DataColumn column)
    {
      return GetQuotedIdentifier(column.ColumnName);
    }

    public string SchemaName
    {
      // This is read from the connection on each access, so it follows the connection's current
      // schema.
      get { return Connection.SchemaName; }
    }

    public string GetQualifiedTableName(DataTable table)
    {
      var schemaName = SchemaName;
      // With schema dbo, separator "." and table Items, the result is [dbo].[Items]; a null or
      // empty schema gives just [Items].
      string schemaQualifier = string.IsNullOrEmpty(schemaName) ? string.Empty : GetQuotedIdentifier(schemaName) + Attributes.SchemaNameSeparator;
      return schemaQualifier + GetQuotedTableName(table);
    }

    public string GetQualifiedColumnName(DataColumn column)
    {
      return GetQualifiedTableName(column.Table) + "." + GetQuotedColumnName(column);
    }

    public string GetQualifiedColumnName(DataColumn column, string tableAlias)
    {
      // An alias replaces the whole qualified table name: alias i gives [i].[Name], while no alias
      // gives [dbo].[Items].[Name].
      string tableNameOrAlias = string.IsNullOrEmpty(tableAlias) ? GetQualifiedTableName(column.Table) : GetQuotedIdentifier(tableAlias);
      return tableNameOrAlias + "." + GetQuotedColumnName(column);
    }

    private DatabaseAttributes Attributes { get; set; }

    private ConnectionManager Connection { get; set; }
  }
}
