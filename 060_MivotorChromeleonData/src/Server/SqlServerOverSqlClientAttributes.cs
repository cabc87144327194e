/*
 * Describes the SQL Server dialect used over the SqlClient provider: the @ parameter prefix,
 * format strings for expressions, locking and DDL statements, and flags that tell callers which
 * schema operations are allowed. The class is abstract. CreateSqlServerAttributes reads the
 * normalized product version through DatabaseSchemaTableHelper and returns the 2008 or 2005
 * subclass by major version. Only the schema table helper is passed to the base class, so a helper
 * built from a connection must exist before any attributes object does.
 */
using System;
using System.Data.Common;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal abstract class SqlServerOverSqlClientAttributes  : DatabaseAttributes
    {
        #region Construction
		protected SqlServerOverSqlClientAttributes(ConnectionManager connectionManager, DatabaseSchemaTableHelper schemaTableHelper)
			:base(schemaTableHelper)
        {
			if (connectionManager == null)
				throw new ArgumentNullException("connectionManager");

			if (schemaTableHelper == null)
				throw new ArgumentNullException("schemaTableHelper");
        }
        #endregion

        #region Constants
        private const string ParameterPrefix = "@";
        /// <summary>
        /// Format placeholders are filled by position, so {0} is the first argument even where it
        /// appears last in the text, as in the date and default formats below.
        /// </summary>
        private const string SqlServerConcatExpressionFormat = "(({0}) + ({1}))";
        /// <summary>
        /// SQL Server's SUBSTRING counts from 1, so the start argument {1} must be one-based.
        /// </summary>
        private const string SqlServerSubstringExpressionFormat = "SUBSTRING(({0}), {1}, {2})";
        /// <summary>
        /// SQL Server's LEN ignores trailing spaces, so 'ab  ' has length 2.
        /// </summary>
        private const string SqlServerStrLenExpressionFormat = "LEN({0})";
        /// <summary>
        /// With the arguments ('t.Created', 30) this yields DATEADD(MINUTE, 30, t.Created): the
        /// date comes first in the argument list but last in the SQL.
        /// </summary>
        private const string SqlServerAddMinutesToDateTimeFormat = "DATEADD(MINUTE, {1}, {0})";
        /// <summary>
        /// TABLOCKX with HOLDLOCK takes an exclusive table lock and keeps it until the transaction
        /// ends; the shared form below uses TABLOCK instead. The SELECT returns only a constant, so
        /// its effect is the lock.
        /// </summary>
        private const string SqlServerAcquireExclusiveTableLockFormat = "SELECT 1 FROM {0} WITH (TABLOCKX, HOLDLOCK)";
        private const string SqlServerAcquireSharedTableLockFormat = "SELECT 1 FROM {0} WITH (TABLOCK, HOLDLOCK)";
        /// <summary>
        /// UPDLOCK locks only the rows that match the WHERE text {1}. It is compatible with shared
        /// locks but blocks other update locks on those rows.
        /// </summary>
        private const string SqlServerAcquireUpdateLockFormat = "SELECT 1 FROM {0} WITH (UPDLOCK) WHERE {1}";
        private const string AlterColumnStatementFormat = "ALTER TABLE {0} ALTER COLUMN {1}";
        /// <summary>
        /// Here {2} is a whole constraint clause, which matches the text ColumnDefaultFormat
        /// produces, and {1} is the column it applies to.
        /// </summary>
        private const string AlterColumnDefaultStatementFormat = "ALTER TABLE {0} ADD {2} FOR {1}";
        private const string DropIndexStatementFormat = "DROP INDEX {0} ON {1}";
        /// <summary>
        /// The arguments are (value, constraint name): ('0', 'DF_T_Count') gives CONSTRAINT
        /// DF_T_Count DEFAULT (0).
        /// </summary>
        private const string SqlServerColumnDefaultFormat = "CONSTRAINT {1} DEFAULT ({0})";
        private const string SqlServerDisallowIndexPageLocksFormat = "ALTER INDEX {0} ON {1} SET (ALLOW_PAGE_LOCKS = OFF)";
        private const string SchemaSeparator = ".";
        /// <summary>
        /// Batched statements are joined with a semicolon and a space and need no begin or end
        /// wrapper, so those two strings are empty.
        /// </summary>
        private const string SqlServerBatchStatementsDelimiter = "; ";
        private const string SqlServerBatchStatementBegin = "";
        private const string SqlServerBatchStatementEnd = "";
        /// <summary>
        /// The arguments are (rest of query, row count): ('Id FROM T', 5) gives SELECT TOP 5 Id
        /// FROM T.
        /// </summary>
        private const string SqlServerTopRowFormat = "SELECT TOP {1} {0}";
        private const string SqlServerIndexHintFormat = "";
        private const int SqlServer2008MajorVersion = 10;
        private const int SqlServer2005MajorVersion = 9;
        #endregion

        #region Public Properties:
        public override string ParameterMarkerPrefix
        {
            get { return ParameterPrefix; }
        }

        /// <summary>
        /// SQL Server supports 3 millisecond resolution times (probably just a multiple of 3.).  
		/// But we will err on saying 100us for now since .NET cannot record times with such
		/// high resolution.  
		/// Seems SQLServerCe will round.
		/// </summary>
        public override long DateTimeResolution
        {
            get { return 100000; }
        }

        public override bool CanAddUninitializedNotNullableColumn
        {
            get { return false; }
        }

        public override bool CanRollbackSchemaChanges
        {
            get { return true; }
        }

        public override bool CanIncludeAdditionalColumnsInIndex
        {
            get { return true; }
        }

        public override bool CanAlterColumnDefaults
        {
            get { return false; }
        }
		
        public override bool CanAlterToUnchangedNullability
        {
			get { return true; }
        }

		public override bool HandlesEmptyStringAsNull
		{
			get { return false; }
		}

        public override string ConcatExpressionFormat
        {
            get { return SqlServerConcatExpressionFormat; }
        }

        public override string SubstringExpressionFormat
		{
            get { return SqlServerSubstringExpressionFormat; }
        }

        public override string StrLenExpressionFormat
        {
            get { return SqlServerStrLenExpressionFormat; }
        }

        public override string AddMinutesToDateTimeFormat
        {
            get { return SqlServerAddMinutesToDateTimeFormat; }
        }

        public override string AcquireExclusiveTableLockFormat
        {
            get { return SqlServerAcquireExclusiveTableLockFormat; }
        }

        public override string AcquireSharedTableLockFormat
        {
            get { return SqlServerAcquireSharedTableLockFormat; }
        }

		public override string AcquireUpdateLockFormat
		{
			get { return SqlServerAcquireUpdateLockFormat; }
		}

        public override string AlterColumnFormat
        {
            get { return AlterColumnStatementFormat; }
        }

        public override string AlterColumnDefaultFormat
        {
            get { return AlterColumnDefaultStatementFormat; }
        }

        public override string DropIndexFormat
        {
            get { return DropIndexStatementFormat; }
        }

        public override string ColumnDefaultFormat
        {
            get { return SqlServerColumnDefaultFormat; }
        }

        public override string DisallowIndexPageLocksFormat
        {
            get { return SqlServerDisallowIndexPageLocksFormat; }
        }

        public override string SchemaIdentifierBeginQuote
        {
			// Empty quote strings leave schema identifiers unquoted, so names must be valid bare
			// identifiers.
			get { return string.Empty; }
        }

        public override string SchemaIdentifierEndQuote
        {
			get { return string.Empty; }
        }

        public override string SchemaNameSeparator
        {
            get { return SchemaSeparator; }
        }

        public override string BatchStatementsDelimiter
        {
			get { return SqlServerBatchStatementsDelimiter; }
        }

        public override string BatchStatementBegin
        {
			get { return SqlServerBatchStatementBegin; }
        }

        public override string BatchStatementEnd
        {
			get { return SqlServerBatchStatementEnd; }
        }

        public override string TopRowsFormat
        {
            get { return SqlServerTopRowFormat; }
        }

        public override string IndexHintFormat
        {
			get { return SqlServerIndexHintFormat; }
        }

        public override DatabaseSystem DatabaseSystem
        {
            get { return DatabaseSystem.SqlServer; }
        }
        #endregion

        #region Public Methods
		public static SqlServerOverSqlClientAttributes CreateSqlServerAttributes(ConnectionManager connectionManager, DatabaseSchemaTableHelper schemaTableHelper)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

			if (schemaTableHelper == null)
				throw new ArgumentNullException("schemaTableHelper");

			string normalizedVersionString = schemaTableHelper.GetProductVersionNormalized();
			// The Version constructor throws on empty or malformed text. A server whose normalized
			// version is missing, which the helper turns into an empty string, fails here instead
			// of getting a subclass.
			Version version = new Version(normalizedVersionString);
			int major = version.Major;
			// For example, 10.50.1600 (major 10) and 15.00.2000 (major 15) both get the 2008
			// attributes, and 9.00.5000 gets the 2005 attributes. 8.00.2039 falls through to
			// NotSupportedException.
			if (major >= SqlServer2008MajorVersion)
			{
				return new SqlServer2008OverSqlClientAttributes(connectionManager, schemaTableHelper);
			}
			if (major == SqlServer2005MajorVersion)
			{
				return new SqlServer2005OverSqlClientAttributes(connectionManager, schemaTableHelper);
			}
			throw new NotSupportedException();
        }
        #endregion
    }
}
