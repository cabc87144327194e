/*
 * Supplies the Oracle-specific names and values that the base DatabaseSchemaReader works with.
 * These are the metadata columns that hold owner, table, index, column, type, length, nullability,
 * precision, scale, uniqueness and index position, the flag strings that mean nullable or unique,
 * and the column types that count as long. Catalog names are reported as null because Oracle has
 * no catalog to filter on. The current schema comes from the base reader first; when that is null
 * or empty, a query for the connected user supplies it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
	internal class OracleOverOdpSchemaReader : DatabaseSchemaReader
	{
		public OracleOverOdpSchemaReader(ConnectionManager connectionManager, IEnumerable<DatabaseTypeMapping> knownTypeMappings)
			: base(connectionManager, knownTypeMappings)
		{
		}

		protected override string CatalogRestrictionName
		{
			// No ability to restrict to 1 catalog in Oracle, so just return null to get all
			get { return null; }
		}

		/// <summary>
		/// Both the schema restriction and the schema column use OWNER, which matches the fallback
		/// below that treats the current user as the schema.
		/// </summary>
		protected override string SchemaRestrictionName
		{
			get { return OwnerColumnName; }
		}

		protected override string CatalogColumnName
		{
			// No ability to return catalog name in Oracle, so just return null
			get { return null; }
		}

		protected override string SchemaColumnName
		{
			get { return OwnerColumnName; }
		}

		protected override string TableTypeColumnName
		{
			get { return TypeColumnName; }
		}

		/// <summary>
		/// Only table rows whose TYPE is User are accepted. A new array is built on each read, so
		/// no caller shares or alters another caller's copy.
		/// </summary>
		protected override string[] AcceptableTableTypes
		{
			get { return new[] { UserTableName }; }
		}

		protected override string TableNameColumnName
		{
			get { return OracleTableNameColumnName; }
		}

		protected override string IndexNameColumnName
		{
			get { return OracleIndexNameColumnName; }
		}

		protected override string ColumnNameColumnName
		{
			get { return OracleColumnNameColumnName; }
		}

		protected override string ColumnTypeColumnName
		{
			get { return DataTypeColumnName; }
		}

		protected override string ColumnLengthColumnName
		{
			// The column length comes from LENGTHINCHARS, a count of characters, while
			// ByteLengthColumnName below reads LENGTH.
			get { return LengthInCharsColumnName; }
		}

		protected override string NullableColumnName
		{
			get { return OracleNullableColumnName; }
		}

		protected override string ByteLengthColumnName
		{
			get { return LengthColumnName; }
		}

		protected override string PrecisionColumnName
		{
			get { return OraclePrecisionColumnName; }
		}

		protected override string ScaleColumnName
		{
			get { return OracleScaleColumnName; }
		}

		protected override string UniquenessColumnName
		{
			get { return OracleUniquenessColumnName; }
		}

		protected override string IndexColumnPositionColumnName
		{
			get { return ColumnPositionColumnName; }
		}

		protected override string NotNullableExpression
		{
			// Nullability is read as the single letters N and Y from the NULLABLE column.
			get { return OracleNotNullableExpression; }
		}

		protected override string NullableExpression
		{
			get { return OracleNullableExpression; }
		}

		protected override string UniqueExpression
		{
			get { return OracleUniqueExpression; }
		}

		protected override string NotUniqueExpression
		{
			// We must return NONUNIQUE here to let the base
			// class set the unique constraint in unique-indexed
			// columns.
			get { return NonUniqueExpression; }
		}

		protected override string[] AlwaysLongColumnTypes
		{
			// BLOB and NCLOB are always treated as long columns. The possibly-long list below is
			// empty, so no column type on this reader is judged long by its length.
			get { return new[] {BlobColumnTypeName, NClobColumnTypeName}; }
		}

		protected override string[] PossiblyLongColumnTypes
		{
			get { return new string[0]; }
		}

		protected override string GetCurrentSchemaName()
		{
			// The base reader's answer wins. Only a null or empty result costs an extra query to
			// the server.
			string schemaName = base.GetCurrentSchemaName();
			if (String.IsNullOrEmpty(schemaName))
			{
				// For Oracle, the current schema (called the user in Oracle)
				// is simply the current user.
				schemaName = GetCurrentOracleUser(ConnectionManager);
			}
			return schemaName;
		}

		private static string GetCurrentOracleUser(ConnectionManager connectionManager)
		{
			DbCommand command = connectionManager.CreateCommand(-1);
			command.CommandText = OracleCurrentUserSqlExpressionText;
			// ExecuteScalar returns the first column of the first row, and the as-cast yields null
			// for DBNull or any non-string result. Both cases raise DatabaseSchemaException rather
			// than returning an empty schema name.
			string userName = command.ExecuteScalar() as string;
			if (userName == null)
			{
				throw new DatabaseSchemaException();
			}

			return userName;
		}

		#region Constants

		/// <summary>
		/// These are the metadata column names the base reader looks up in the schema tables
		/// returned for this connection.
		/// </summary>
		private const string OwnerColumnName = "OWNER";
		private const string TypeColumnName = "TYPE";
		private const string UserTableName = "User";
		private const string OracleTableNameColumnName = "TABLE_NAME";
		private const string OracleIndexNameColumnName = "INDEX_NAME";
		private const string OracleColumnNameColumnName = "COLUMN_NAME";
		private const string DataTypeColumnName = "DATATYPE";
		private const string LengthInCharsColumnName = "LENGTHINCHARS";
		private const string OracleNullableColumnName = "NULLABLE";
		private const string LengthColumnName = "LENGTH";
		private const string OraclePrecisionColumnName = "PRECISION";
		private const string OracleScaleColumnName = "SCALE";
		private const string OracleUniquenessColumnName = "UNIQUENESS";
		private const string ColumnPositionColumnName = "COLUMN_POSITION";
		private const string OracleNotNullableExpression = "N";
		private const string OracleNullableExpression = "Y";
		private const string OracleUniqueExpression = "UNIQUE";
		private const string NonUniqueExpression = "NONUNIQUE";
		private const string BlobColumnTypeName = "BLOB";
		private const string NClobColumnTypeName = "NCLOB";
		private const string OracleCurrentUserSqlExpressionText = "SELECT USER FROM DUAL";

		#endregion
	}
}
