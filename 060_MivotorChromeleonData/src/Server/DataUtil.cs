/*
 * Builds in-memory ADO.NET schema tables, loads the access-control entries of one item, binds
 * object property chains to data columns, and manages one database connection with at most one
 * active transaction. DataSetExtensions adds tables, columns, keys and constraints, and fills
 * lookup tables from enumerations. AccessControlMapper reads stored entry data through a storage
 * object and converts each entry with a data mapper; both are built on the same CommandManager.
 * ColumnBinding resolves a dotted property chain against a live object and moves single values
 * between that object and a row dictionary keyed by DataColumn. ConnectionManager is used in this
 * order: construct (which resolves the provider and creates the connection), Open, optionally
 * BeginTransaction, CreateCommand, then Commit or Rollback, Close, and ClearPool only after Close;
 * Dispose rolls back any pending transaction and closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using System.Reflection;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Extension helpers that build DataSet schema in code: each helper creates its object,
    /// registers it with its owner, and returns it so that later calls can refer to it.
    /// </summary>
    internal static class DataSetExtensions
    {
        /// <summary>
        /// The table joins the set before it is returned, so columns added to it later already
        /// belong to the set; DataSet.Tables.Add rejects a second table with the same name.
        /// </summary>
        public static DataTable AddTable(this DataSet dataSet, string tableName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            var table = new DataTable(tableName);
            dataSet.Tables.Add(table);
            return table;
        }

        /// <summary>
        /// Core column overload that the shorter overloads call; a maxLength of -1 is the ADO.NET
        /// value for no length limit.
        /// </summary>
        public static DataColumn AddColumn(this DataTable table, string columnName, Type type, bool isNullable, int maxLength)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            if (columnName == null)
                throw new ArgumentNullException("columnName");
            if (type == null)
                throw new ArgumentNullException("type");

            var column = new DataColumn(columnName, type);
            column.AllowDBNull = isNullable;
            column.MaxLength = maxLength;
            table.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Not nullable and no length limit.
        /// </summary>
        public static DataColumn AddColumn(this DataTable table, string columnName, Type type)
        {
            return AddColumn(table, columnName, type, false, -1);
        }

        /// <summary>
        /// Not nullable, with the given maximum length.
        /// </summary>
        public static DataColumn AddColumn(this DataTable table, string columnName, Type type, int length)
            => AddColumn(table, columnName, type, false, length);

        /// <summary>
        /// Nullable as requested, with no length limit.
        /// </summary>
        public static DataColumn AddColumn(this DataTable table, string columnName, Type type, bool isNullable)
        {
            return AddColumn(table, columnName, type, isNullable, -1);
        }

        /// <summary>
        /// Every entry is checked before anything is assigned, so a null column leaves the existing
        /// key unchanged; assigning the key also makes ADO.NET enforce uniqueness over these
        /// columns.
        /// </summary>
        public static void SetPrimaryKey(this DataTable table, params DataColumn[] columns)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            foreach (var column in columns)
                if (column == null)
                    throw new ArgumentNullException("columns");

            table.PrimaryKey = columns;
        }

        /// <summary>
        /// Checks run in order: name, then nulls, then at least one column, then that every column
        /// belongs to this table; each failure throws before the table's constraints are touched.
        /// </summary>
        public static UniqueConstraint AddUniqueConstraint(this DataTable table, string constraintName, params DataColumn[] columns)
        {
            if (constraintName == null)
                throw new ArgumentNullException("constraintName");

            foreach (var column in columns)
                if (column == null)
                    throw new ArgumentNullException("columns");

            if (columns.Length == 0)
                throw new ArgumentException();

            foreach (var column in columns)
                if (column.Table != table)
                    throw new ArgumentException();

            var constraint = new UniqueConstraint(constraintName, columns);
            table.Constraints.Add(constraint);
            return constraint;
        }

        /// <summary>
        /// Shorthand with Rule.Cascade, so deleting a referenced row also deletes the rows that
        /// refer to it.
        /// </summary>
        public static ForeignKeyConstraint AddForeignKey(this DataTable table, string keyName, params DataColumn[] columns)
        {
            return AddForeignKey(table, keyName, Rule.Cascade, columns);
        }

        public static ForeignKeyConstraint AddForeignKey(this DataTable table, string keyName, Rule deleteRule, params DataColumn[] columns)
        {
            if (keyName == null)
                throw new ArgumentNullException("keyName");

            foreach (var column in columns)
                if (column == null)
                    throw new ArgumentNullException("columns");

            // Columns come in pairs, so the count must be even and at least two; for example,
            // three columns or none throw ArgumentException.
            if (columns.Length < 2 || columns.Length % 2 == 1)
                throw new ArgumentException();

            var parentColumns = new DataColumn[columns.Length / 2];
            var childColumns = new DataColumn[columns.Length / 2];
            // Position i belongs to pair i / 2; even positions go to the first array and odd
            // positions to the second. For (a1, b1, a2, b2) the arrays become [a1, a2] and [b1,
            // b2].
            for (int i = 0; i < columns.Length; i++)
            {
                int j = i / 2;
                if (i % 2 == 0)
                    childColumns[j] = columns[i];
                else
                    parentColumns[j] = columns[i];
            }

            // The first array is passed in the parentColumns slot of the overload below, so the
            // even-position columns become the constraint's parent (referenced) columns and the
            // odd-position ones its child columns.
            return AddForeignKey(table, keyName, deleteRule, childColumns, parentColumns);
        }

        public static ForeignKeyConstraint AddForeignKey(this DataTable table, string keyName, DataColumn[] parentColumns, DataColumn[] childColumns)
        {
            return AddForeignKey(table, keyName, Rule.Cascade, parentColumns, childColumns);
        }

        /// <summary>
        /// Other overloads end here; the delete rule is set before the constraint is added, so it
        /// is in force from the moment the constraint exists.
        /// </summary>
        public static ForeignKeyConstraint AddForeignKey(this DataTable table, string keyName, Rule deleteRule, DataColumn[] parentColumns, DataColumn[] childColumns)
        {
            var constraint = new ForeignKeyConstraint(keyName, parentColumns, childColumns);
            constraint.DeleteRule = deleteRule;
            table.Constraints.Add(constraint);
            return constraint;
        }

        /// <summary>
        /// Adds one id/text row to a lookup table without naming its columns: the first int column
        /// in column order receives the id and the first string column receives the text.
        /// </summary>
        public static DataRow AddDomainTableRow(this DataTable table, int id, string text)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            if (text == null)
                throw new ArgumentNullException("text");

            DataColumn idColumn = null;
            DataColumn textColumn = null;
            // For columns (Code string, Id int, Name string), Id receives the id and Code the
            // text, because Code is the first string column.
            foreach (DataColumn column in table.Columns)
            {
                if (idColumn == null && column.DataType == typeof(int))
                    idColumn = column;
                if (textColumn == null && column.DataType == typeof(string))
                    textColumn = column;
            }

            // A table lacking either an int or a string column cannot hold a lookup row.
            if (idColumn == null || textColumn == null)
                throw new ArgumentException();

            var row = idColumn.Table.NewRow();
            row[idColumn] = id;
            row[textColumn] = text;
            // If the id column is part of a primary key, a repeated id makes Rows.Add throw a
            // ConstraintException.
            idColumn.Table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Unboxing to int requires the enumeration's underlying type to be int; an enumeration
        /// based on another integer type throws InvalidCastException here.
        /// </summary>
        public static DataRow AddEnumRow(this DataTable table, Enum value)
        {
            var id = (int)(object)value;
            var text = FirstNameOf(value);
            return AddDomainTableRow(table, id, text);
        }

        public static void FillTableFromEnum(this DataTable table, Type enumType)
        {
            // Each value becomes one row: its numeric value is the id and its name is the text.
            // A further name of a value already listed (an alias) adds no row.
            foreach (Enum value in DistinctValues(enumType))
                AddEnumRow(table, value);
        }

        /// <summary>
        /// The values of an enumeration once each, in the order their first names are declared.
        /// </summary>
        public static IEnumerable<Enum> DistinctValues(Type enumType)
        {
            // Enum.Equals compares both type and numeric value, so the set holds each distinct
            // value once; for an enumeration { A = 1, B = 1, C = 2 } the values of A and C are
            // yielded and B is skipped.
            var listed = new HashSet<Enum>();
            // Public static fields of an enumeration type are exactly its named members; the
            // instance field that holds the underlying value is excluded by BindingFlags.Static.
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var value = (Enum)field.GetValue(null);
                if (listed.Add(value))
                    yield return value;
            }
        }

        /// <summary>
        /// The first name declared for an enumeration value; names declared later for the same
        /// value are aliases.
        /// </summary>
        public static string FirstNameOf(Enum value)
        {
            // The first field whose value equals the argument gives the name, so for { A = 1, B =
            // 1 } the value 1 yields "A".
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (value.Equals(field.GetValue(null)))
                    return field.Name;
            }
            // A value with no member of its own, such as an undefined number or a combination of
            // flags, falls back to Enum.ToString.
            return value.ToString();
        }
    }
}

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Loads the access-control entries of a single item and converts them to domain objects; the
    /// identity and role mappers share the given CommandManager with the storage object.
    /// </summary>
    internal class AccessControlMapper
    {
        public AccessControlMapper(CommandManager commandManager)
        {
            var identityMapper = new IdentityMapper(commandManager);
            var roleMapper = new RoleMapper(commandManager);
            AccessControlDataMapper = new AccessControlDataMapper(identityMapper, roleMapper);
            Storage = new AccessControlStorage(commandManager);
        }

        /// <summary>
        /// Storage takes a batch of item ids and returns entries grouped by id; here the batch
        /// holds just the requested id.
        /// </summary>
        public IList<IAccessControlEntry> Load(Guid itemId)
        {
            IDictionary<Guid, IList<AccessControlEntryData>> entriesByItem = Storage.Load(new[] { itemId });

            IList<AccessControlEntryData> accessControlEntryDataList;
            // An item with no stored entries has no key in the result, which yields an empty list
            // rather than an error.
            if (!entriesByItem.TryGetValue(itemId, out accessControlEntryDataList))
                accessControlEntryDataList = new List<AccessControlEntryData>();

            IList<IAccessControlEntry> accessControlEntryList = new List<IAccessControlEntry>();
            // Entries are converted one by one, in the order the storage returned them.
            foreach (var accessControlEntryData in accessControlEntryDataList)
            {
                IAccessControlEntry accessControlEntry = AccessControlDataMapper.TransferToObject(accessControlEntryData);
                accessControlEntryList.Add(accessControlEntry);
            }

            return accessControlEntryList;
        }

        private AccessControlDataMapper AccessControlDataMapper { get; set; }
        private AccessControlStorage Storage { get; set; }
    }
}

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Binds a dotted property chain on an object to one or more data columns; subclasses supply
    /// how values are read and written on each side, and this class supplies the copy sequence and
    /// the chain resolution.
    /// </summary>
    internal abstract class ColumnBinding
    {
        private StatementTypes m_StatementTypes = StatementTypes.All;
        private string m_PropertyNameChain;
        private PropertyInfo[] m_PropertyInfos;

        /// <summary>
        /// Name of the property read in place of a chain's last value when that value is an IValue
        /// but not an INumericRange.
        /// </summary>
        public const string TypeSystemValueProperty = "UncheckedValue";

        protected ColumnBinding(string propertyNameChain, StatementTypes statementTypes)
        {
            if (propertyNameChain == null)
                throw new ArgumentNullException("propertyNameChain");

            m_PropertyNameChain = propertyNameChain;
            m_StatementTypes = statementTypes;
        }

        public StatementTypes StatementTypes
        {
            get { return m_StatementTypes; }
        }

        public string PropertyNameChain
        {
            get { return m_PropertyNameChain; }
        }

        public abstract IEnumerable<DataColumn> GetColumns(Version schemaVersion);

        /// <summary>
        /// True only when the schema version uses every column this binding returns; a binding that
        /// returns no columns counts as used, because All over an empty sequence is true.
        /// </summary>
        public bool IsUsedBySchema(Version schemaVersion)
        {
            return GetColumns(schemaVersion).All(column => DatabaseSchema.IsUsedBySchema(column, schemaVersion));
        }

        protected abstract object GetValueFromObject(object item);
        protected abstract void SetValueToObject(object item, object value);
        protected abstract bool TryGetValueFromDataSet(IDictionary<DataColumn, object> row, out object value);
        protected abstract void SetValueToDataRow(object value, IDictionary<DataColumn, object> row, Version schemaVersion);
        public abstract IEnumerable<object> GetColumnValuesFromObject(object item, Version schemaVersion);

        /// <summary>
        /// Reads the value from the object first, then lets the subclass spread it over the columns
        /// that schemaVersion selects.
        /// </summary>
        public void ObjectToDataRow(object item, IDictionary<DataColumn, object> row, Version schemaVersion)
        {
            object value = GetValueFromObject(item);
            SetValueToDataRow(value, row, schemaVersion);
        }

        /// <summary>
        /// The object is changed only when the row yields a value, so a missing column leaves the
        /// property as it was.
        /// </summary>
        public void DataRowToObject(IDictionary<DataColumn, object> row, object item)
        {
            object value;
            if (TryGetValueFromDataSet(row, out value))
                SetValueToObject(item, value);
        }

        /// <summary>
        /// Resolves the chain against a live prototype instead of declared types: each link is
        /// looked up on the runtime type of the value reached so far. For "Peak.Area" the result is
        /// [Peak, Area], or [Peak, Area, UncheckedValue] when the Area value is an IValue but not
        /// an INumericRange.
        /// </summary>
        protected static PropertyInfo[] PropertyInfosFromName(string propertyNameChain, object prototype)
        {
            if (propertyNameChain == null)
                throw new ArgumentNullException("propertyNameChain");
            if (prototype == null)
                throw new ArgumentNullException("prototype");

            var names = propertyNameChain.Split('.');
            if (names.Length == 0)
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidPropertyName, names));

            var list = new List<PropertyInfo>();
            for (int i = 0; i < names.Length; i++)
            {
                var name = names[i];
                // An empty chain, a doubled dot or a trailing dot leaves an empty segment, which
                // is rejected here.
                if (name.Length == 0)
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidPropertyName, names));

                var type = prototype.GetType();
                // Non-public instance properties are found as well as public ones.
                var propertyInfo = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (propertyInfo == null)
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.PropertyNotFound, name, type.Name));
                list.Add(propertyInfo);

                // Each link before the last must yield a non-null value, because the next link is
                // looked up on that value's type; a null value throws, naming the next link and
                // this one.
                if (i < names.Length - 1)
                {
                    prototype = propertyInfo.GetValue(prototype, null);
                    if (prototype == null)
                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.PropertyValueIsNull, names[i + 1], name));
                }

                // The last value is read only to inspect its runtime type; when it is null no
                // extra link is added, so the result depends on the prototype's current state.
                if (i == names.Length - 1)
                {
                    prototype = propertyInfo.GetValue(prototype, null);
                    if (prototype != null)
                    {
                        type = prototype.GetType();
                        // Interfaces are matched by their short name through GetInterface, not by
                        // type identity.
                        if (null != type.GetInterface(typeof(IValue).Name) &&
                            null == type.GetInterface(typeof(INumericRange).Name))
                        {
                            propertyInfo = type.GetProperty(TypeSystemValueProperty,
                                                            BindingFlags.Public | BindingFlags.NonPublic |
                                                            BindingFlags.Instance);
                            if (propertyInfo == null)
                                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                                                                          ErrorMessages.PropertyNotFound, name,
                                                                          type.Name));
                            list.Add(propertyInfo);
                        }
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Resolved chain that subclasses store and use to read and write values.
        /// </summary>
        protected PropertyInfo[] PropertyInfos
        {
            get { return m_PropertyInfos; }
            set { m_PropertyInfos = value; }
        }
    }
}

namespace Mivotor.Chromeleon.Data.Server
{
    internal partial class ConnectionManager : IDisposable
    {
        /// <summary>
        /// Class-wide logger; every message carries ConnectionId so that log lines can be matched
        /// to one instance.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(ConnectionManager)));
        /// <summary>
        /// Shared by every instance in the process: for each data vault name, the number of
        /// managers constructed so far, used to number the connection ids.
        /// </summary>
        private static readonly Dictionary<string, int> s_ConnectionIds = new Dictionary<string, int>();

        /// <summary>
        /// appSettings key that may override the default command timeout.
        /// </summary>
        private static readonly string SettingCommandTimeout = "SharedCache_CommandTimeout";

        private readonly string m_DataVaultName;
        private readonly string m_ConnectionId;
        private int m_CommandTimeout;
        private DbConnection m_Connection;
        private DbTransaction m_CurrentTransaction;
        private string m_AdoProvider;
        private string m_SchemaName;
        private bool m_Disposed;

        public ConnectionManager(string adoProvider, string connectionString, string dataVaultName, bool encrypted, string schemaName)
            : this(adoProvider, connectionString, dataVaultName, encrypted, schemaName, false)
        { }

        /// <summary>
        /// Validates arguments, picks the command timeout, assigns a connection id, and then
        /// creates the provider-specific connection; nothing is opened here.
        /// </summary>
        public ConnectionManager(string adoProvider, string connectionString, string dataVaultName, bool encrypted, string schemaName, bool localMsSqlServerConnection)
        {
            if (string.IsNullOrEmpty(adoProvider))
                throw new StringArgumentNullOrEmptyException("adoProvider");
            if (string.IsNullOrEmpty(connectionString))
                throw new StringArgumentNullOrEmptyException("connectionString");
            if (string.IsNullOrEmpty(dataVaultName))
                throw new StringArgumentNullOrEmptyException("dataVaultName");
            if (schemaName == null)
                throw new ArgumentNullException("schemaName");

            // try to set timeout from config settings, otherwise set it to something reasonable
            var timeoutSetting = ConfigurationManager.AppSettings[SettingCommandTimeout];
            // A missing or non-numeric setting fails TryParse, and DefaultCommandTimeout is used
            // instead.
            if (!Int32.TryParse(timeoutSetting, out m_CommandTimeout))
                m_CommandTimeout = DefaultCommandTimeout;

            // make it possible to correlate logs to particular connections by database and client
            m_DataVaultName = dataVaultName;
            // Set before the try block so that the failure log below has a value even if numbering
            // fails.
            m_ConnectionId = string.Empty;

            try
            {
                // The lock on the shared dictionary keeps the increment from being lost when
                // managers are built concurrently; the first manager for vault "Lab" gets "Lab*1"
                // and the second gets "Lab*2".
                lock (ConnectionIds)
                {
                    if (!ConnectionIds.ContainsKey(m_DataVaultName))
                        ConnectionIds.Add(m_DataVaultName, 0);

                    var copy = ConnectionIds;
                    copy[m_DataVaultName] = copy[m_DataVaultName] + 1;
                    m_ConnectionId = m_DataVaultName + "*" + ConnectionIds[m_DataVaultName];
                }

                Log.InfoFormat("ConnectionManager({0}): CTOR. AdoProvider: {1}, Schema: {2}",
                    ConnectionId, adoProvider, schemaName);

                // Runs inside the try block so that a failure is logged with the connection id and
                // then rethrown to the caller.
                Initialize(adoProvider, connectionString, encrypted, schemaName, localMsSqlServerConnection);
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("ConnectionManager({0}): CTOR has failed.", ConnectionId), exception);
                throw;
            }
        }

        /// <summary>
        /// Refuses to run while a transaction is active, closes an open connection first, and
        /// assigns the connection, provider name and helper only after the new connection has been
        /// created, so a failure leaves the previous values in place.
        /// </summary>
        private void Initialize(string adoProvider, string connectionString, bool encrypted, string schemaName, bool useLocalConnection)
        {
            if (CurrentTransaction != null)
                throw new InvalidOperationException(ErrorMessages.CannotInitializeTransactionActive);
            if (null != Connection && (ConnectionState.Open == Connection.State))
                Close();

            var helper = ProviderFactory.CreateHelper(adoProvider);
            // An unknown provider name yields no helper and is reported as NotSupportedException.
            if (null == helper)
                throw new NotSupportedException(string.Format(ErrorMessages.ConnectionManager_AdoProvider_not_supported, adoProvider));

            // make sure the normalized provider name is used
            adoProvider = helper.ProviderName;

            // create connection from external method, which knows how to deal with
            // encrypted values.
            DbConnection connection = ConnectionStringManager.CreateConnection(helper, connectionString, encrypted, useLocalConnection);

            m_AdoProvider = adoProvider;
            m_SchemaName = schemaName;
            Connection = connection;
            ProviderHelper = helper;
        }

        /// <summary>
        /// Opens only when the connection is not already open, so repeated calls do nothing
        /// further.
        /// </summary>
        public void Open()
        {
            try
            {
                if (Connection.State != ConnectionState.Open)
                {
                    Log.InfoFormat("ConnectionManager({0}): Open", ConnectionId);
                    Connection.Open();
                }
            }
            catch (Exception exception)
            {
                Log.ErrorFormat("ConnectionManager({0}) Open: Unexpected exception: {1}", ConnectionId, exception.ExtendedMessage(Environment.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Failures are logged and swallowed, so Close can be called from cleanup code without
        /// hiding an earlier exception.
        /// </summary>
        public void Close()
        {
            try
            {
                if (Connection.State != ConnectionState.Closed)
                {
                    Log.InfoFormat("ConnectionManager({0}): Close", ConnectionId);
                    Connection.Close();
                }
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("ConnectionManager({0}): Close", ConnectionId), exception);
            }
        }

        // to be called after close has been called
        public void ClearPool()
        {
            // Every exception in this method, including the not-closed check, is logged and
            // swallowed, so the caller receives no error.
            try
            {
                if (Connection.State != ConnectionState.Closed)
                    throw new InvalidOperationException("Cannot clear pool before closing connection. Please call ClearPool only after Close has been called");

                Log.InfoFormat("ConnectionManager({0}): ClearPool", ConnectionId);

                if (null != ProviderHelper)
                {
                    // Clearing the pool is supported only for SQL Server and PostgreSQL providers.
                    // Any other provider throws NotSupportedException, which is then caught and logged.
                    switch (ProviderHelper.ProviderName)
                    {
                        case ProviderNames.MsSqlClient:
                        case ProviderNames.MsSqlClientLegacy:
                        case ProviderNames.LocalMsSqlClient:
                        case PostgreSqlProviderHelper.NpgsqlProviderName:
                            ProviderHelper.ClearPool(Connection);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    switch (AdoProvider)
                    {
                        case ProviderNames.MsSqlClient:
                        case ProviderNames.MsSqlClientLegacy:
                        case ProviderNames.LocalMsSqlClient:
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("ConnectionManager({0}): ClearPool", ConnectionId), exception);
            }
        }

        /// <summary>
        /// Requires an open connection and no active transaction.
        /// </summary>
        public void BeginTransaction()
        {
            Log.DebugFormat("ConnectionManager({0}): BeginTransaction", ConnectionId);

            try
            {
                if (Connection.State != ConnectionState.Open)
                    throw new InvalidOperationException(ErrorMessages.CannotBeginTransactionNotOpen);
                if (CurrentTransaction != null)
                    throw new InvalidOperationException(ErrorMessages.CannotBeginTransactionTransactionActive);

                try
                {
                    // On failure the connection is closed and reopened before the original
                    // exception is rethrown; errors during that reconnect are ignored so that they
                    // do not replace the original exception.
                    CurrentTransaction = Connection.BeginTransaction();
                }
                catch
                {
                    try
                    {
                        if (Connection.State != ConnectionState.Closed)
                            Connection.Close();
                        Connection.Open();
                    }
                    catch { }
                    throw;
                }
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("ConnectionManager({0}): BeginTransaction", ConnectionId), exception);
                throw;
            }
        }

        /// <summary>
        /// The transaction is cleared only after Commit succeeds; if Commit throws,
        /// IsTransactionPending stays true and the caller still has to call Rollback.
        /// </summary>
        public void Commit()
        {
            Log.DebugFormat("ConnectionManager({0}): Commit", ConnectionId);

            try
            {
                if (CurrentTransaction == null)
                    throw new InvalidOperationException(ErrorMessages.CannotCommitTransactionNotActive);

                CurrentTransaction.Commit();
                CurrentTransaction = null;
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("ConnectionManager({0}): Commit", ConnectionId), exception);
                throw;
            }
        }

        // Note: This method might be called from a catch or finally block, 
        // therefore, we should not rethrow an exception that would mask or replace a previously thrown exception.
        // See .Net Framework Design Guidelines, Exception Usage, page 243, section Exception Handling Performance.
        public void Rollback()
        {
            try
            {
                Log.DebugFormat("ConnectionManager({0}): Rollback", ConnectionId);

                if (CurrentTransaction == null)
                    throw new InvalidOperationException(ErrorMessages.CannotRollbackTransactionNotActive);

                try
                {
                    // A failed rollback triggers the same close-and-reopen as in BeginTransaction;
                    // the rethrown exception is then logged by the outer handler.
                    CurrentTransaction.Rollback();
                }
                catch
                {
                    try
                    {
                        if (Connection.State != ConnectionState.Closed)
                            Connection.Close();
                        Connection.Open();
                    }
                    catch { }
                    throw;
                }
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("ConnectionManager({0}): Rollback", ConnectionId), exception);
            }
            finally
            {
                CurrentTransaction = null;
            }
        }

        /// <summary>
        /// Returns the connection string as the connection currently reports it.
        /// </summary>
        public string GetSafeConnectionString()
        {
            if (Connection == null)
                throw new InvalidOperationException(ErrorMessages.CannotOpenNotInitialized);
            return Connection.ConnectionString;
        }

        public void ModifyConnectionString(string initialCatalog)
        {
            var currentConnectionStr = Connection.ConnectionString;
            // A PostgreSQL string names its database with the key Database, which the SQL Server
            // builder does not know.
            if (AdoProvider == PostgreSqlProviderHelper.NpgsqlProviderName)
            {
                // The general builder keeps every other key and adds Database if it is absent.
                Connection.ConnectionString = new DbConnectionStringBuilder { ConnectionString = currentConnectionStr, ["Database"] = initialCatalog }.ConnectionString;
                return;
            }
            // The string is parsed with the SQL Server builder for any other provider, and the
            // new string takes effect the next time the connection opens.
            var builder = new SqlConnectionStringBuilder(currentConnectionStr);
            builder.InitialCatalog = initialCatalog;
            Connection.ConnectionString = builder.ConnectionString;
        }

        /// <summary>
        /// Creates a new <see cref="DbCommand">DbCommand</see> and initializes all necessary properties to
        /// be used with a connection of the current instance.
        /// </summary>
        public DbCommand CreateCommand(int timeout = -1)
        {
            var result = Connection.CreateCommand();
            // A timeout not above NoTimeout falls back to the instance's CommandTimeout.
            if (timeout > NoTimeout)
                result.CommandTimeout = timeout;
            else
                result.CommandTimeout = m_CommandTimeout;
            if (IsTransactionPending)
                result.Transaction = CurrentTransaction;
            return result;
        }

        /// <summary>
        /// Schema queries pass straight to the underlying connection, which must be open for most
        /// providers.
        /// </summary>
        public DataTable GetSchema()
        {
            return Connection.GetSchema();
        }

        public DataTable GetSchema(string collectionName)
        {
            return Connection.GetSchema(collectionName);
        }

        public DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            return Connection.GetSchema(collectionName, restrictionValues);
        }

        private static log4net.ILog Log
        {
            get { return s_Log; }
        }

        /// <summary>
        /// Gets the name of the current database.
        /// </summary>
        public string Database
        {
            get { return Connection.Database; }
        }

        /// <summary>
        /// Only the Open state counts; Connecting, Executing, Fetching and Broken all report false.
        /// </summary>
        public bool IsConnected
        {
            get { return Connection.State == ConnectionState.Open; }
        }

        /// <summary>
        /// Gets a value indicating whether a transaction is running on the connection.
        /// </summary>
        /// <value><b>true</b> if a transaction is pending; otherwise, <b>false</b>.</value>
        public bool IsTransactionPending
        {
            get { return CurrentTransaction != null; }
        }

        /// <summary>
        /// Gets or sets the wait time before terminating any command and abandons the execution
        /// in progress. 
        /// </summary>
        public int CommandTimeout
        {
            get { return m_CommandTimeout; }
            set { m_CommandTimeout = value; }
        }

        public string DataVaultName
        {
            get { return m_DataVaultName; }
        }

        public string ConnectionId
        {
            get { return m_ConnectionId; }
        }

        public string AdoProvider
        {
            get { return m_AdoProvider; }
        }

        public string SchemaName
        {
            get { return m_SchemaName; }
        }

        public IAdoProviderHelper ProviderHelper { get; private set; }

        /// <summary>
        /// Checked only for the MsSqlClient provider name; the legacy and local SQL Server names,
        /// and every other provider, report false.
        /// </summary>
        public bool IsLocalStandardDataVault
        {
            get
            {
                if (AdoProvider == ProviderNames.MsSqlClient)
                {
                    var connectionString = GetSafeConnectionString();
                    return ConnectionStringManager.IsStandardDataVaultConnectionString(connectionString, false);
                }
                return false;
            }
        }

        /// <summary>
        /// The setter rejects null.
        /// </summary>
        private DbConnection Connection
        {
            get { return m_Connection; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Connection");
                m_Connection = value;
            }
        }

        private DbTransaction CurrentTransaction
        {
            get { return m_CurrentTransaction; }
            set { m_CurrentTransaction = value; }
        }

        private static Dictionary<string, int> ConnectionIds
        {
            get { return s_ConnectionIds; }
        }

        #region IDisposable Members

        /// <summary>
        /// The usual dispose pattern: the managed cleanup runs once, and finalization is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, a pending transaction is rolled back before the connection is
        /// closed, so the transaction is ended explicitly; m_Disposed makes a second call do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    Log.InfoFormat("ConnectionManager({0}): Disposing", ConnectionId);

                    try
                    {
                        if (CurrentTransaction != null)
                            Rollback();
                        if (Connection != null && Connection.State != ConnectionState.Closed)
                            Close();
                    }
                    catch (Exception exception)
                    {
                        Log.Error(string.Format("ConnectionManager({0}): Disposing", ConnectionId), exception);
                    }
                }

                // Note disposing has been done.
                m_Disposed = true;
            }
        }

        #endregion
    }
}
