namespace Mivotor.Chromeleon.Data.Server
{
    using System.Data;

    /// <summary>
    /// Base interface for entities that generate vendor specific SQL syntax.
    /// </summary>
    internal interface ISqlSyntaxHelper
    {
        /// <summary>
        /// Gets a identifier (table or column name) quoted or bracketed as required.
        /// </summary>
        /// <param name="identifier">Name of identifier (table or column).</param>
        /// <returns>Quoted table or column name.</returns>
        string GetQuotedIdentifier(string identifier);

        /// <summary>
        /// Gets a SQL 92 compliant string representation of a DataTable object
        /// name, i.e. quoted or bracketed as required.
        /// </summary>
        /// <param name="table">Table to retrieve usable name for.</param>
        /// <returns>Nicely quoted table name.</returns>
        string GetQuotedTableName(DataTable table);

        /// <summary>
        /// Gets a SQL 92 compliant string representation of a DataColumn object
        /// name, i.e. quoted or bracketed as required.
        /// </summary>
        /// <param name="column">Column to retrieve usable name for.</param>
        /// <returns>The nice quoted column name.</returns>
        string GetQuotedColumnName(DataColumn column);

        /// <summary>
        /// Gets a SQL 92 compliant string representation of a qualified name for
        /// a DataTable.
        /// </summary>
        /// <param name="table">The DataTable metadata object to get the qualified name for.</param>
        /// <returns>The qualified name of the table.</returns>
        string GetQualifiedTableName(DataTable table);

        /// <summary>
        /// Gets a SQL 92 compliant string representation of a qualified name for
        /// a DataColumn.
        /// </summary>
        /// <param name="column">The DataColumn metadata object to get the qualified name for.</param>
        /// <returns>The qualified name of the column.</returns>
        string GetQualifiedColumnName(DataColumn column);

        /// <summary>
        /// Gets a SQL 92 compliant string representation of a qualified name for
        /// a DataColumn using the supplied alias for the table name.
        /// </summary>
        /// <param name="column">The DataColumn metadata object to get the qualified name for.</param>
        /// <param name="tableAlias">A table alias.</param>
        /// <returns>The qualified name of the column using its table name alias.</returns>
        string GetQualifiedColumnName(DataColumn column, string tableAlias);
    }
}
