/*
 * Abstract description of one database system's features and SQL dialect, with a factory that
 * picks the concrete class from the connection's ADO.NET provider name. The base constructor reads
 * the product name and versions through the schema-table helper. Subclasses supply flags,
 * string.Format patterns and the supported type mappings. A few capabilities are derived from
 * whether a format string is empty.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Obtains and stores information about database features (type mapping, etc...).
    /// </summary>
    internal abstract class DatabaseAttributes
    {
        #region constructors

        protected DatabaseAttributes(DatabaseSchemaTableHelper schemaTableHelper)
        {
            if (schemaTableHelper == null)
                throw new ArgumentNullException("schemaTableHelper");

            // All three product values are read once here and never change afterwards.
            ProductName = schemaTableHelper.GetProductName();
            ProductVersion = schemaTableHelper.GetProductVersion();
            ProductVersionNormalized = schemaTableHelper.GetProductVersionNormalized();
        }

        #endregion


        #region properties

        public abstract string ParameterMarkerPrefix { get; }
        public abstract long DateTimeResolution { get; }

        public abstract bool CanAddUninitializedNotNullableColumn { get; }
        public abstract bool CanRollbackSchemaChanges { get; }
        public abstract bool CanAlterColumnDefaults { get; }
        public abstract bool HandlesEmptyStringAsNull { get; }
        public abstract bool CanAlterToUnchangedNullability { get; }

        /// <summary>
        /// Properties ending in Format are string.Format patterns, and the subclass fixes what each
        /// placeholder means; for example, Oracle's ConcatExpressionFormat takes its two operands
        /// as {0} and {1}.
        /// </summary>
        public abstract string ConcatExpressionFormat { get; }
        public abstract string SubstringExpressionFormat { get; }
        public abstract string StrLenExpressionFormat { get; }
        public abstract string AcquireExclusiveTableLockFormat { get; }
        public abstract string AcquireSharedTableLockFormat { get; }
        public abstract string AcquireUpdateLockFormat { get; }
        public abstract string AddMinutesToDateTimeFormat { get; }
        public abstract string AlterColumnFormat { get; }
        public abstract string AlterColumnDefaultFormat { get; }
        public abstract string DropIndexFormat { get; }
        public abstract string ColumnDefaultFormat { get; }
        public abstract string DisableLockEscalationFormat { get; }
        public abstract string DisallowIndexPageLocksFormat { get; }
        public abstract string SchemaIdentifierBeginQuote { get; }
        public abstract string SchemaIdentifierEndQuote { get; }
        public abstract string SchemaNameSeparator { get; }
        public abstract string BatchStatementsDelimiter { get; }
        public abstract string BatchStatementBegin { get; }
        public abstract string BatchStatementEnd { get; }
        public abstract string TopRowsFormat { get; }
        public abstract string IndexHintFormat { get; }
        public abstract DatabaseSystem DatabaseSystem { get; }
        /// <summary>
        /// These mappings are also what ConnectionMetadata passes to the schema reader when it
        /// builds metadata.
        /// </summary>
        public abstract IEnumerable<DatabaseTypeMapping> SupportedTypeMappings { get; }

        public string ProductName { get; private set; }
        public string ProductVersion { get; private set; }
        public string ProductVersionNormalized { get; private set; }

        /// <summary>
        /// Index can store additional columns accessible to improve the performance
        /// </summary>
        public virtual bool CanIncludeAdditionalColumnsInIndex
        {
            // Off unless a subclass overrides it; Oracle does not.
            get { return false; }
        }

        /// <summary>
        /// Some databases have lock escalation - where locks can be escalated to a whole table; the default behaviour for
        /// most queries is row or page locks. We can use the format to disable it.
        /// </summary>
        public virtual bool CanDisableTableLockEscalation
        {
            // A null or empty format means the feature is absent; Oracle returns string.Empty for
            // both lock formats, so both capabilities are false there.
            get { return !string.IsNullOrEmpty(DisableLockEscalationFormat); }
        }

        public virtual bool CanDisallowIndexPageLocks
        {
            get { return !string.IsNullOrEmpty(DisallowIndexPageLocksFormat); }
        }
        #endregion

        #region factory

        public static DatabaseAttributes CreateAttributes(ConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

            // Requires an open connection because the attribute constructors read product details
            // through the helper.
            if (!connectionManager.IsConnected)
                throw new InvalidOperationException("The attributes can't be created when not connection is not open.");

            var schemaTableHelper = new DatabaseSchemaTableHelper(connectionManager);
            // Matching on the provider invariant name is exact and case-sensitive. Both Oracle
            // client names map to the same Oracle attributes, and SQL Server goes through its own
            // factory method, which also receives the connection manager.
            switch (connectionManager.AdoProvider)
            {
                case "System.Data.SqlClient":
                    return SqlServerOverSqlClientAttributes.CreateSqlServerAttributes(connectionManager,
                        schemaTableHelper);
                case "Oracle.ManagedDataAccess.Client":
                case "Oracle.DataAccess.Client":
                    return new OracleOverOdpAttributes(schemaTableHelper);
                case "Npgsql":
                    return new PostgreSqlOverNpgsqlAttributes(schemaTableHelper);
            }

            // Any other provider name, including null, ends here.
            throw new NotSupportedException();
        }
        #endregion
    }
}
