/*
 * Attaches schema metadata to ADO.NET DataSet, DataTable, DataColumn and ForeignKeyConstraint
 * objects by storing values in their ExtendedProperties bags under fixed string keys, and offers
 * lookup helpers for tables, columns and indexes in a DataSet. Each getter and setter pair shares
 * one key constant, so a value written by one is read back by the other. Boolean getters read
 * false when the entry is missing or holds a non-bool, while Version and string getters return
 * null in that case. The set and index-collection getters create and store their collection on
 * first access, so later calls return the same instance.
 */
using System.Collections.Generic;
using System.Data;
using System;

namespace Mivotor.Chromeleon.Data.Server
{
    internal static class SchemaExtensions
    {
        /// <summary>
        /// Keys into ExtendedProperties; each is shared by a getter and its setter, so renaming one
        /// stops values stored under the old name from being read.
        /// </summary>
        private const string IndexesNotCreatedOnStandardDataVaultsPropertyKey = "IndexesNotCreatedOnStandardDataVaults";
        private const string IndexesPropertyKey = "Indexes";
        private const string DisallowPageLocksPropertyKey = "DisallowPageLocks";
        private const string DisableLockEscalationPropertyKey = "DisableLockEscalation";
        private const string MinimumSchemaVersionPropertyKey = "MinimumSchemaVersion";
        private const string RecalledSchemaVersionPropertyKey = "RecalledSchemaVersion";
        private const string RowVersioningEnabledPropertyKey = "RowVersioningEnabled";
        private const string ColumnTypePropertyKey = "ColumnType";

        private const string RefersToDifferentInstanceKey = "RefersToDifferentInstance";

        public static bool RowVersioningEnabled(this DataSet dataSet)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            // The pattern match yields true only for a boxed true; null or, for example, the
            // string "true" yields false.
            return dataSet.ExtendedProperties[RowVersioningEnabledPropertyKey] is bool b && b;
        }

        public static void SetRowVersioningEnabled(this DataSet dataSet, bool value)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            dataSet.ExtendedProperties[RowVersioningEnabledPropertyKey] = value;
        }

        /// <summary>
        /// Lazily creates a HashSet&lt;string&gt; and stores it, so callers add names straight into
        /// the returned set and the change persists on the data set.
        /// </summary>
        public static ISet<string> IndexesNotCreatedOnStandardDataVaults(this DataSet dataSet)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            // If a value of another type sits under this key it is replaced by a fresh empty set,
            // discarding the old value.
            if (!(dataSet.ExtendedProperties[IndexesNotCreatedOnStandardDataVaultsPropertyKey] is ISet<string> setValue))
            {
                setValue = new HashSet<string>();
                dataSet.ExtendedProperties[IndexesNotCreatedOnStandardDataVaultsPropertyKey] = setValue;
            }

            return setValue;
        }

        public static DataIndexCollection Indexes(this DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            // Same lazy pattern as the set above: the first call builds a DataIndexCollection
            // constructed with this table and caches it in the table's properties.
            if (!(table.ExtendedProperties[IndexesPropertyKey] is DataIndexCollection collection))
            {
                collection = new DataIndexCollection(table);
                table.ExtendedProperties[IndexesPropertyKey] = collection;
            }

            return collection;
        }

        /// <summary>
        /// Stored per table; only an explicit SetPrimaryKeyPageLocksDisallowed(true) makes this
        /// return true.
        /// </summary>
        public static bool PrimaryKeyPageLocksDisallowed(this DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            return (table.ExtendedProperties[DisallowPageLocksPropertyKey] is bool b) && b;
        }

        /// <summary>
        /// Writing false stores an explicit false, which reads the same as never having set the
        /// flag.
        /// </summary>
        public static void SetPrimaryKeyPageLocksDisallowed(this DataTable table, bool value)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            table.ExtendedProperties[DisallowPageLocksPropertyKey] = value;
        }

        /// <summary>
        /// Read and written independently of the page-lock flag, although both live in the same
        /// table bag.
        /// </summary>
        public static bool LockEscalationDisabled(this DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            return (table.ExtendedProperties[DisableLockEscalationPropertyKey] is bool b) && b;
        }

        public static void SetLockEscalationDisabled(this DataTable table, bool value)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            table.ExtendedProperties[DisableLockEscalationPropertyKey] = value;
        }

        /// <summary>
        /// Flag on a single foreign key constraint, kept in the constraint's own property bag
        /// rather than the table's.
        /// </summary>
        public static bool RefersToDifferentInstance(this ForeignKeyConstraint fk)
        {
            if (fk == null)
            {
                throw new ArgumentNullException(nameof(fk));
            }

            return fk.ExtendedProperties[RefersToDifferentInstanceKey] is bool b && b;
        }

        public static void SetRefersToDifferentInstance(this ForeignKeyConstraint fk, bool value)
        {
            if (fk == null)
            {
                throw new ArgumentNullException(nameof(fk));
            }

            fk.ExtendedProperties[RefersToDifferentInstanceKey] = value;
        }

        /// <summary>
        /// Returns null when no version was set, so callers must handle null rather than assume a
        /// default version.
        /// </summary>
        public static Version MinimumSchemaVersion(this DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            return table.ExtendedProperties[MinimumSchemaVersionPropertyKey] as Version;
        }

        /// <summary>
        /// Passing null stores null, which the getter then reads back as not set.
        /// </summary>
        public static void SetMinimumSchemaVersion(this DataTable table, Version version)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            table.ExtendedProperties[MinimumSchemaVersionPropertyKey] = version;
        }

        /// <summary>
        /// Column-level counterpart of the table overload; both use the same key but separate bags,
        /// so a table's version does not carry over to its columns.
        /// </summary>
        public static Version MinimumSchemaVersion(this DataColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            return column.ExtendedProperties[MinimumSchemaVersionPropertyKey] as Version;
        }

        public static void SetMinimumSchemaVersion(this DataColumn column, Version version)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            column.ExtendedProperties[MinimumSchemaVersionPropertyKey] = version;
        }

        /// <summary>
        /// Uses a separate key from the minimum version, so a column can carry both values
        /// independently.
        /// </summary>
        public static Version RecalledSchemaVersion(this DataColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            return column.ExtendedProperties[RecalledSchemaVersionPropertyKey] as Version;
        }

        public static void SetRecalledSchemaVersion(this DataColumn column, Version version)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            column.ExtendedProperties[RecalledSchemaVersionPropertyKey] = version;
        }

        // IsUsedBySchema is DatabaseSchema.IsUsedBySchema (DatabaseSchema.ExtensionMethods.cs; one copy is built).

        public static string ColumnType(this DataColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            // A non-string value stored under the key reads as null through the as-cast.
            return column.ExtendedProperties[ColumnTypePropertyKey] as string;
        }

        public static void SetColumnType(this DataColumn column, string typeName)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            column.ExtendedProperties[ColumnTypePropertyKey] = typeName;
        }

        public static bool ContainsTable(this DataSet dataSet, string tableName)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            // Null or empty names throw StringArgumentNullOrEmptyException before Tables is
            // consulted; the two lookups below keep the same order of checks.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException(nameof(tableName));
            }

            return dataSet.Tables.Contains(tableName);
        }

        public static bool ContainsColumn(this DataSet dataSet, string tableName, string columnName)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException(nameof(tableName));
            }

            if (string.IsNullOrEmpty(columnName))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException(nameof(columnName));
            }

            // The name indexer returns null for an unknown table, hence the null check, which
            // makes a missing table give false instead of an exception.
            var table = dataSet.Tables[tableName];
            return table != null && table.Columns.Contains(columnName);
        }

        public static bool ContainsIndex(this DataSet dataSet, string tableName, string indexName)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            if (string.IsNullOrEmpty(tableName))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException(nameof(tableName));
            }

            if (string.IsNullOrEmpty(indexName))
            {
                throw new Exceptions.StringArgumentNullOrEmptyException(nameof(indexName));
            }

            var table = dataSet.Tables[tableName];
            // Calling Indexes() on a table that has no collection yet creates and stores an empty
            // one as a side effect, so this check can change the table's properties.
            return table != null && table.Indexes().ContainsKey(indexName);
        }
    }
}
