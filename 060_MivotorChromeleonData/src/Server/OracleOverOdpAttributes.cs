/*
 * Oracle settings for the attributes base class: named parameters prefixed with a colon, no
 * rollback of schema changes, empty strings treated as null, Oracle SQL patterns for expressions,
 * locks, DDL and row limits, and a fixed list of type mappings. Its empty lock-escalation and
 * page-lock formats turn those capabilities off in the base class.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Obtains and stores information about database features (type mapping, etc...).
    /// </summary>
    internal class OracleOverOdpAttributes : DatabaseAttributes
    {
        #region constructors

        public OracleOverOdpAttributes(DatabaseSchemaTableHelper schemaTableHelper)
            : base(schemaTableHelper)
        {
        }
        #endregion

        #region properties

        public override string ParameterMarkerPrefix
        {
            // A parameter named id is referenced as :id.
            get { return ":"; }
        }

        public override long DateTimeResolution
        {
            get { return 10; } // 10 = 1 microsecond
        }

        public override bool CanAddUninitializedNotNullableColumn
        {
            get { return false; }
        }

        public override bool CanRollbackSchemaChanges
        {
            get { return false; }
        }

        public override bool CanAlterColumnDefaults
        {
            get { return true; }
        }

        public override bool CanAlterToUnchangedNullability
        {
            get { return false; }
        }

        public override bool HandlesEmptyStringAsNull
        {
            // Matches Oracle storing an empty string as NULL.
            get { return true; }
        }

        public override string ConcatExpressionFormat
        {
            // Example: a and b give "((a) || (b))".
            get { return "(({0}) || ({1}))"; }
        }

        public override string SubstringExpressionFormat
        {
            // Oracle SUBSTR counts from 1, so {1} must be a 1-based start position and {2} a
            // length.
            get { return "SUBSTR(({0}), {1}, {2})"; }
        }

        public override string StrLenExpressionFormat
        {
            get { return "LENGTH({0})"; }
        }

        public override string AcquireExclusiveTableLockFormat
        {
            get { return "LOCK TABLE {0} IN EXCLUSIVE MODE"; }
        }

        public override string AcquireSharedTableLockFormat
        {
            get { return "LOCK TABLE {0} IN SHARE MODE"; }
        }

        public override string AcquireUpdateLockFormat
        {
            // {1} is a row condition; FOR UPDATE locks the matching rows until the transaction
            // ends.
            get { return "SELECT 1 FROM {0} WHERE {1} FOR UPDATE"; }
        }

        public override string AddMinutesToDateTimeFormat
        {
            // Example: col and 5 give "col + NUMTODSINTERVAL(5, 'MINUTE')".
            get { return "{0} + NUMTODSINTERVAL({1}, 'MINUTE')"; }
        }

        public override string AlterColumnFormat
        {
            get { return "ALTER TABLE {0} MODIFY ({1})"; }
        }

        public override string AlterColumnDefaultFormat
        {
            get { return "ALTER TABLE {0} MODIFY {1} {2}"; }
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
            get { return string.Empty; }
        }

        public override string DisallowIndexPageLocksFormat
        {
            get { return string.Empty; }
        }

        public override string SchemaIdentifierBeginQuote
        {
            // Double-quoted identifiers are case-sensitive in Oracle, so quoted names must match
            // the stored case exactly.
            get { return "\""; }
        }

        public override string SchemaIdentifierEndQuote
        {
            get { return "\""; }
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
            // Batches are wrapped in an anonymous PL/SQL block, with "; " between statements.
            get { return "BEGIN "; }
        }

        public override string BatchStatementEnd
        {
            get { return " END;"; }
        }

        public override string TopRowsFormat
        {
            // {0} is the text after SELECT; for example, "a FROM t" and 10 give "SELECT * FROM
            // (SELECT a FROM t) WHERE ROWNUM <= 10".
            get { return "SELECT * FROM (SELECT {0}) WHERE ROWNUM <= {1}"; }
        }

        public override string IndexHintFormat
        {
            get { return " /*+ INDEX ({0} {1}) */ "; }
        }

        public override DatabaseSystem DatabaseSystem
        {
            get { return DatabaseSystem.Oracle; }
        }

        public override IEnumerable<DatabaseTypeMapping> SupportedTypeMappings
        {
            get { return TypeMappings; }
        }

        #endregion
        #region Oracle8 Database Constants

        /// <summary>
        /// Numeric CLR types map to NUMBER and are sent as decimal: int as NUMBER(10, 0), long as
        /// NUMBER(20, 0), bool as NUMBER(1, 0). Strings have a short NVARCHAR2 entry and a long
        /// NCLOB entry. Guids go to RAW(16) and are sent as byte[], matching the 16 bytes of
        /// ToByteArray. Byte arrays have only the long BLOB entry.
        /// </summary>
        private static readonly List<DatabaseTypeMapping> TypeMappings = new List<DatabaseTypeMapping>
        {
            new DatabaseTypeMapping(typeof(int),    false, "NUMBER",       typeof(decimal), "({0}, {1})", 10, 0, -1),
            new DatabaseTypeMapping(typeof(long),   false, "NUMBER",       typeof(decimal), "({0}, {1})", 20, 0, -1),
            new DatabaseTypeMapping(typeof(string), false, "NVARCHAR2",    typeof(string)),  // < 4000 byte
            new DatabaseTypeMapping(typeof(string), true,  "NCLOB",        typeof(string)),
            new DatabaseTypeMapping(typeof(Guid),   false, "RAW",          typeof(byte[]),  "({2})", -1, -1, 16),            
            new DatabaseTypeMapping(typeof(bool),   false, "NUMBER",       typeof(decimal), "({0}, {1})", 1, 0, -1),
            new DatabaseTypeMapping(typeof(double), false, "BINARY_DOUBLE", typeof(double)),
            new DatabaseTypeMapping(typeof(DateTime), false, "TIMESTAMP",  typeof(DateTime)),
            new DatabaseTypeMapping(typeof(byte[]), true,  "BLOB",         typeof(byte[]))
        };
        #endregion
    }
}
