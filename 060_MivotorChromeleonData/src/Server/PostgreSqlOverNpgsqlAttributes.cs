// Lets the data vault run on PostgreSQL in place of SQL Server or Oracle: the PostgreSQL dialect
// (statement formats, flags and type mappings) over the Npgsql ADO.NET provider.
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Obtains and stores information about database features (type mapping, etc...).
    /// </summary>
    /// <remarks>
    /// Identifiers stay unquoted, as on SQL Server, so the given SQL finds the tables; PostgreSQL
    /// folds them to lower case. Strings are citext (the database's setup step gives it a length
    /// modifier), so names compare without regard to case as with SQL Server's collation, and
    /// booleans are numbers, so the mappers' "&lt;&gt; 0" comparisons hold.
    /// </remarks>
    internal class PostgreSqlOverNpgsqlAttributes : DatabaseAttributes
    {
        #region constructors

        public PostgreSqlOverNpgsqlAttributes(DatabaseSchemaTableHelper schemaTableHelper)
            : base(schemaTableHelper)
        {
        }
        #endregion

        #region properties

        public override string ParameterMarkerPrefix
        {
            get { return "@"; }
        }

        public override long DateTimeResolution
        {
            // timestamp keeps whole microseconds: 10 ticks.
            get { return 10; }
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
            get { return "(({0}) || ({1}))"; }
        }

        public override string SubstringExpressionFormat
        {
            get { return "SUBSTR(({0}), {1}, {2})"; }
        }

        public override string StrLenExpressionFormat
        {
            get { return "LENGTH({0})"; }
        }

        public override string AcquireExclusiveTableLockFormat
        {
            // Held until the transaction ends; plain reads go on, as with SQL Server's row
            // versioning.
            get { return "LOCK TABLE {0} IN EXCLUSIVE MODE"; }
        }

        public override string AcquireSharedTableLockFormat
        {
            get { return "LOCK TABLE {0} IN SHARE MODE"; }
        }

        public override string AcquireUpdateLockFormat
        {
            get { return "SELECT 1 FROM {0} WHERE {1} FOR UPDATE"; }
        }

        public override string AddMinutesToDateTimeFormat
        {
            get { return "({0} + ({1}) * INTERVAL '1 minute')"; }
        }

        public override string AlterColumnFormat
        {
            // {1} is a whole column definition ("NAME type NOT NULL"), which PostgreSQL's ALTER
            // COLUMN (TYPE ..., SET NOT NULL) does not take: the upgrade steps that alter columns
            // stay SQL Server and Oracle only; PostgreSQL vaults are created at the recent version.
            get { return "ALTER TABLE {0} ALTER COLUMN {1}"; }
        }

        public override string AlterColumnDefaultFormat
        {
            // {2} is the default clause, e.g. " DEFAULT (0)".
            get { return "ALTER TABLE {0} ALTER COLUMN {1} SET{2}"; }
        }

        public override string DropIndexFormat
        {
            get { return "DROP INDEX {0}"; }
        }

        public override string ColumnDefaultFormat
        {
            get { return "DEFAULT ({0})"; }
        }

        public override string DisableLockEscalationFormat
        {
            // PostgreSQL never escalates row locks to table locks, and has no page locks.
            get { return string.Empty; }
        }

        public override string DisallowIndexPageLocksFormat
        {
            get { return string.Empty; }
        }

        public override string SchemaIdentifierBeginQuote
        {
            get { return string.Empty; }
        }

        public override string SchemaIdentifierEndQuote
        {
            get { return string.Empty; }
        }

        public override string SchemaNameSeparator
        {
            get { return "."; }
        }

        public override string BatchStatementsDelimiter
        {
            get { return "; "; }
        }

        public override string BatchStatementBegin
        {
            get { return string.Empty; }
        }

        public override string BatchStatementEnd
        {
            get { return string.Empty; }
        }

        public override string TopRowsFormat
        {
            get { return "SELECT {0} LIMIT {1}"; }
        }

        public override string IndexHintFormat
        {
            get { return string.Empty; }
        }

        public override DatabaseSystem DatabaseSystem
        {
            get { return DatabaseSystem.PostgreSql; }
        }

        public override IEnumerable<DatabaseTypeMapping> SupportedTypeMappings
        {
            get { return TypeMappings; }
        }

        #endregion

        #region constants

        /// <summary>
        /// The type names are those the provider's Columns collection reports. Booleans are stored
        /// as int2 holding 0 or 1.
        /// </summary>
        private static readonly List<DatabaseTypeMapping> TypeMappings = new List<DatabaseTypeMapping>
        {
            new DatabaseTypeMapping(typeof(int),      false, "int4",      typeof(int)),
            new DatabaseTypeMapping(typeof(long),     false, "int8",      typeof(long)),
            new DatabaseTypeMapping(typeof(string),   false, "citext",    typeof(string)),
            new DatabaseTypeMapping(typeof(string),   true,  "citext",    typeof(string)),
            new DatabaseTypeMapping(typeof(Guid),     false, "uuid",      typeof(Guid)),
            new DatabaseTypeMapping(typeof(bool),     false, "int2",      typeof(int)),
            new DatabaseTypeMapping(typeof(double),   false, "float8",    typeof(double)),
            new DatabaseTypeMapping(typeof(DateTime), false, "timestamp", typeof(DateTime)),
            new DatabaseTypeMapping(typeof(byte[]),   true,  "bytea",     typeof(byte[]))
        };
        #endregion
    }
}
