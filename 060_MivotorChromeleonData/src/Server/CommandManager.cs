namespace Mivotor.Chromeleon.Data.Server
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Db = System.Data.Common;
    using System.Diagnostics;
    using System.Globalization;
    using System.Transactions;
    
    using Common;
    using Mivotor.Common.Utilities;
    using log4net;

    /// <summary>
    /// Builds and runs SQL text whose parameter slots are written as {0}, {1}, ... and are later
    /// replaced with named markers. Across every method, the position of a CommandParameter in the
    /// list passed to execution must equal the number in its slot.
    /// </summary>
    internal class CommandManager
    {
        #region static

        public const int MaxSqlParameters = 300;
        
        /// <summary>Retrieves tables from the specified columns.</summary>
        /// <param name="columns">The columns for which to retrieve the tables</param>
        /// <returns>The set of distinct <see cref="JoinedTable">JoinedTables</see> to which the columns belong</returns>
        private static ICollection<JoinedTable> GetTablesFromColumns(IEnumerable<JoinedTableColumn> columns)
        {
            List<JoinedTable> tables = new List<JoinedTable>();

            foreach (JoinedTableColumn tableColumn in columns)
            {
                JoinedTable table = tables.FirstOrDefault(joined => joined.Table == tableColumn.Column.Table);

                if (table == null)
                {
                    tables.Add(new JoinedTable(tableColumn.Column.Table, tableColumn.JoinType));
                }
                else if (table.JoinType != tableColumn.JoinType)
                {
                    throw new InvalidOperationException("All columns of a table must specify the same join type");
                }
            }

            return tables;
        }
        
        private static ICollection<JoinedTable> SortTables(IEnumerable<JoinedTable> tables)
        {
            return SortTables(tables, TableComparison);
        }

        private static IEnumerable<DataTable> SortTables(IEnumerable<DataTable> tables)
        {
            return SortTables(tables, TableComparison);
        }

        /// <summary>
        /// Orders tables so that a master table comes before the tables whose foreign keys
        /// reference it. For each position, it swaps in a later item that must precede the
        /// current one and scans the later items again, a bounded number of times, then moves on
        /// to the next position.
        /// </summary>
        private static ICollection<T> SortTables<T>(IEnumerable<T> tables, Comparison<T> comparison)
        {
            List<T> list = new List<T>(tables);
            int count = list.Count;
            
            for (int rank = 0; rank < count - 1; rank++)
            {
                int swaps = 0;

                for (int i = rank + 1; i < count; i++)
                {
                    // A result greater than 0 means list[i] must come before list[rank]. Example:
                    // for [Child, Master], TableComparison(Child, Master) returns 1, so the list
                    // becomes [Master, Child].
                    int r = comparison(list[rank], list[i]);

                    if (r > 0 && swaps < count - rank)
                    {
                        T swap = list[rank];
                        list[rank] = list[i];
                        list[i] = swap;
                        swaps++;
                        i = rank;
                    }
                }
            }

            return list;
        }

        private static int TableComparison(JoinedTable table1, JoinedTable table2)
        {
            return TableComparison(table1.Table, table2.Table);
        }
        
        /// <summary>
        /// Returns -1 when table1 is a master of table2 and 1 in the reverse case. Unrelated tables
        /// return 0, as do tables that reference each other, because the first test wins.
        /// </summary>
        private static int TableComparison(DataTable table1, DataTable table2)
        {
            if (IsMasterTableOf(table1, table2))
            {
                return -1;
            }
            else if (IsMasterTableOf(table2, table1))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// table1 counts as the master of table2 when any foreign key on table2 has table1 as its
        /// related table. With a self-reference, a table is its own master.
        /// </summary>
        private static bool IsMasterTableOf(DataTable table1, DataTable table2)
        {
            foreach (Constraint constraint in table2.Constraints)
            {
                ForeignKeyConstraint foreignKey = constraint as ForeignKeyConstraint;

                if (foreignKey != null && foreignKey.RelatedTable == table1)
                {
                    return true;
                }
            }

            return false;
        }
       static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(CommandManager)));
        static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(CommandManager)));
        static readonly ILog s_ParameterLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandManager)) + ".Parameter");
        static readonly ILog s_LongParameterLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandManager)) + ".Parameter.Long");
        static readonly ILog s_ResultLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandManager)) + ".Result");
        static readonly ILog s_LongResultLog = LogManager.GetLogger(LogNames.ShortName(typeof(CommandManager)) + ".Result.Long");
        
        /// <summary Trace brief SQL command information 
        /// (name, object, number of parameters, but no parameter values) />
        private static ILog Log
        {
            get { return s_Log; }
        }

        /// <summary Trace SQL performance information />
        private static ILog PerformanceLog
        {
            get { return s_PerformanceLog; }
        }
        
        /// <summary Trace all SQL parameter values />
        private static ILog ParameterLog
        {
            get { return s_ParameterLog; }
        }
        
        /// <summary Trace SQL parameter values greater than 255 chars for strings and
        /// always for binary data as there is a performance hit />
        private static ILog LongParameterLog
        {
            get { return s_LongParameterLog; }
        }
        
        /// <summary Trace all SQL result values />
        private static ILog ResultLog
        {
            get { return s_ResultLog; }
        }
        
        /// <summary Trace SQL result values greater than 255 chars for strings and
        ///  always for binary data as there is a performance hit />
        private static ILog LongResultLog
        {
            get { return s_LongResultLog; }
        }
        #endregion
         /// <summary>
         /// Debug tracing on three loggers. The command log gets the text only. The parameter log
         /// gets all values on one line, with byte arrays and strings longer than 255 characters
         /// replaced by placeholders. The long-parameter log gets those large values in full, one
         /// per parameter.
         /// </summary>
         void TraceCommand(IDbCommand command)
        {
            if (Log.IsDebugEnabled)
            {
                Log.DebugFormat(
                    "[{0}] Execute CommandText=\"{1}\"",
                    ConnectionManager.ConnectionId,
                    command.CommandText);
            }
            if (ParameterLog.IsDebugEnabled)
            {
                string parameterValues = String.Empty;
                foreach (IDbDataParameter parameter in command.Parameters)
                {
                    object value = parameter.Value;
                    if (value is byte[])
                    {
                        value = "(binary data)";
                    }
                    else if (value is string)
                    {
                        // Strings of exactly 255 characters or fewer are logged as is. Longer
                        // strings appear only as a placeholder, which is still quoted.
                        if ((value as string).Length > 255)
                        {
                            value = "(string data)";
                        }
                        value = "'" + value + "'";
                    }
                    if (parameterValues.Length != 0)
                    {
                        parameterValues += ", ";
                    }
                    parameterValues += value.ToString();
                }

                ParameterLog.DebugFormat(
                    "[{0}] Parameters Values=\"{1}\"",
                    ConnectionManager.ConnectionId,
                    parameterValues);
            }
            if (LongParameterLog.IsDebugEnabled)
            {
                foreach (IDbDataParameter parameter in command.Parameters)
                {
                    object value = parameter.Value;
                    if (value is byte[] || (value is string && (value as string).Length > 255))
                    {
                        LongParameterLog.DebugFormat(
                            "[{0}] LongParameter Name = \"{1}\" Value=\"{2}\"",
                            ConnectionManager.ConnectionId,
                            parameter.ParameterName,
                            value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same formatting as TraceCommand, but at error level and without checking whether the
        /// level is enabled, so failing parameters are always offered to the loggers.
        /// </summary>
        void TraceParametersOnError(IDbCommand command)
        {            
            {
                string parameterValues = String.Empty;
                foreach (IDbDataParameter parameter in command.Parameters)
                {
                    object value = parameter.Value;
                    if (value is byte[])
                    {
                        value = "(binary data)";
                    }
                    else if (value is string)
                    {
                        if ((value as string).Length > 255)
                        {
                            value = "(string data)";
                        }
                        value = "'" + value + "'";
                    }
                    if (parameterValues.Length != 0)
                    {
                        parameterValues += ", ";
                    }
                    parameterValues += value.ToString();
                }

                ParameterLog.ErrorFormat(
                    "[{0}] Parameters Values=\"{1}\"",
                    ConnectionManager.ConnectionId,
                    parameterValues);
            }
            {
                foreach (IDbDataParameter parameter in command.Parameters)
                {
                    object value = parameter.Value;
                    if (value is byte[] || (value is string && (value as string).Length > 255))
                    {
                        LongParameterLog.ErrorFormat(
                            "[{0}] LongParameter Name = \"{1}\" Value=\"{2}\"",
                            ConnectionManager.ConnectionId,
                            parameter.ParameterName,
                            value);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the column names once, before the first row (iRow is 0), then one line of values
        /// for each row. Column positions in the reader are assumed to match resultColumns.
        /// </summary>
        void TraceReaderResult(Db.DbDataReader reader, int iRow, IList<string> resultColumns)
        {
            if (ResultLog.IsDebugEnabled)
            {
                if (iRow == 0)
                {
                    string resultColumnNames = String.Empty;
                    foreach (string resultColumnName in resultColumns)
                    {
                        if (resultColumnNames.Length != 0)
                        {
                            resultColumnNames += ", ";
                        }
                        resultColumnNames += resultColumnName;
                    }
                    ResultLog.DebugFormat(
                        "[{0}] Result Columns=\"{1}\"",
                        ConnectionManager.ConnectionId,
                        resultColumnNames);
                }
                {
                    string resultValues = String.Empty;
                    for (int iCol = 0; iCol < resultColumns.Count; ++iCol)
                    {
                        if (resultValues.Length != 0)
                        {
                            resultValues += ", ";
                        }
                        object value = reader[iCol];
                        if (value is byte[])
                        {
                            value = "(binary data)";
                        }
                        else if (value is string)
                        {
                            if ((value as string).Length > 255)
                            {
                                value = "(string data)";
                            }
                            value = "'" + value + "'";
                        }
                        resultValues += value.ToString();
                    }

                    ResultLog.DebugFormat(
                        "[{0}] Result Values=\"{1}\"",
                        ConnectionManager.ConnectionId,
                        resultValues);
                }
            }
            if (LongResultLog.IsDebugEnabled)
            {
                int iCol = 0;
                foreach (string resultColumnName in resultColumns)
                {
                    // Reads by position, so it stays in step with resultColumns only while the
                    // reader has at least that many fields.
                    object value = reader[iCol];
                    if (value is byte[] || (value is string && (value as string).Length > 255))
                    {
                        LongResultLog.DebugFormat(
                            "[{0}] LongResult Column = \"{1}\" Value=\"{2}\"",
                            ConnectionManager.ConnectionId,
                            resultColumnName,
                            value);
                    }
                    ++iCol;
                }
            }
        }

        /// <summary>
        /// Creates the command manager.
        /// </summary>
        /// <param name="connectionManager">The connect manager used by the command manager.</param>
        /// <param name="metadataProvider">The metadata provider used to obtain database specific information.</param>
        public CommandManager(
            ConnectionManager connectionManager,
            IConnectionMetadataProvider metadataProvider)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager");
            }
            
            if (metadataProvider == null)
            {
                throw new ArgumentNullException("metadataProvider");
            }

            m_ConnectionManager = connectionManager;
            m_MetadataProvider = metadataProvider;
        }
        
        /// <summary>
        /// Creates the command manager.
        /// </summary>
        /// <param name="connectionManager">The connect manager used by the command manager.</param>
        /// <param name="metadata">The metadata to be used.</param>
        public CommandManager(
            ConnectionManager connectionManager,
            ConnectionMetadata metadata)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager");
            }
            
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            m_ConnectionManager = connectionManager;
            m_ConnectionMetadata = metadata;
        }
        
        /// <summary>
        /// Selects a scalar result from the database.
        /// </summary>
        /// <typeparam name="T">The desired type of the result.</typeparam>
        /// <param name="parameters">The parameters for the where clause.</param>
        /// <param name="resultExpression">The expression containing the result in the select clause.</param>
        /// <returns>The scalar value.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        /// <exception cref="DataException">Thrown when the result could not be determined.</exception>
        public T SelectScalar<T>(
            IDictionary<DataColumn, object> parameters,
            string resultExpression)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (resultExpression == null)
            {
                throw new ArgumentNullException("resultExpression");
            }
            
            // "EXPR" names the single result expression. The typed overload below reads the value
            // by position, under its own key.
            SelectExpression selectExpression =
                new SelectExpression(
                    SyntaxHelper,
                    "EXPR",
                    resultExpression,
                    typeof(T),
                    null);
            
            return SelectScalar<T>(parameters, selectExpression);
        }
        
        /// <summary>
        /// Selects a scalar result from the database.
        /// </summary>
        /// <typeparam name="T">The desired type of the result.</typeparam>
        /// <param name="parameters">The parameters for the where clause.</param>
        /// <param name="selectExpression">The expression containing the result in the select clause.</param>
        /// <returns>The scalar value.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        /// <exception cref="DataException">Thrown when the result could not be determined.</exception>
        public T SelectScalar<T>(
            IDictionary<DataColumn, object> parameters, 
            SelectExpression selectExpression)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (selectExpression == null)
            {
                throw new ArgumentNullException("selectExpression");
            }
            
            // Each pair takes one slot, numbered in dictionary enumeration order, which matches
            // the order of the collected parameters.
            int offset = 0;
            List<QueryExpression> expressions = new List<QueryExpression>();
            List<CommandParameter> commandParameters = new List<CommandParameter>();
            
            foreach (KeyValuePair<DataColumn, object> parameter in parameters)
            {
                QueryExpression expression =
                    new ColumnEqualsValueExpression(
                        ConnectionMetadata,
                        parameter.Key,
                        parameter.Value,
                        offset++);
                
                expressions.Add(expression);
                commandParameters.AddRange(expression.GetCommandParameters());
            }
            
            // default(T) is returned when no row comes back or the value is null.
            return
                SelectScalar<T>(
                    CreateSelectCommandText(
                        expressions,
                        new SelectExpression[] { selectExpression },
                        new OrderColumn[] { }),
                    commandParameters,
                    default(T));
        }
        
        /// <summary>
        /// Selects a scalar result from the database.
        /// </summary>
        /// <typeparam name="T">The desired type of the result.</typeparam>
        /// <param name="expressions">The expressions for the where clause.</param>
        /// <param name="selectExpression">The expression containing the result in the select clause.</param>
        /// <returns>The scalar value.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        /// <exception cref="DataException">Thrown when the result could not be determined.</exception>
        public T SelectScalar<T>(
            ICollection<QueryExpression> expressions,
            SelectExpression selectExpression)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }
            if (selectExpression == null)
            {
                throw new ArgumentNullException("selectExpression");
            }
          
            List<CommandParameter> commandParameters = new List<CommandParameter>();
            
            foreach (QueryExpression expression in expressions)
            {
                commandParameters.AddRange(expression.GetCommandParameters());
            }
            
            return
                SelectScalar<T>(
                    CreateSelectCommandText(
                        expressions,
                        new SelectExpression[] { selectExpression },
                        new OrderColumn[] { }),
                    commandParameters,
                    default(T));
        }

        /// <summary>
        /// Selects a scalar result from the database.
        /// </summary>
        /// <param name="parameters">The parameters for the where clause (input columns).</param>
        /// <param name="resultColumn">The column for the result in the select clause.</param>
        /// <returns>The scalar value.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        /// <exception cref="DataException">Thrown when the result could not be determined.</exception>
        public object SelectScalar(
            IDictionary<DataColumn, object> parameters,
            DataColumn resultColumn)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (resultColumn == null)
            {
                throw new ArgumentNullException("resultColumn");
            }

            IDictionary<DataColumn, object> result =
                SelectFirst(parameters, new DataColumn[] { resultColumn });
            
            // No row is reported as a DataException, unlike the typed overloads, which fall back
            // to a default.
            if (result == null)
            {
                throw new DataException(ErrorMessages.NoRowReturned);
            }
            
            // Returns the only value of the row. A row with no values cannot normally occur, but
            // it is also treated as no row.
            foreach (object value in result.Values)
            {
                return value;
            }
            
            throw new DataException(ErrorMessages.NoRowReturned);
        }
        
        /// <summary>
        /// Selects a scalar result from the database.
        /// </summary>
        /// <param name="restrictions">The restrictions for the where clause.</param>
        /// <param name="resultColumn">The column for the result in the select clause.</param>
        /// <returns>The scalar value.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        /// <exception cref="DataException">Thrown when the result could not be determined.</exception>
        public object SelectScalar(
            IEnumerable<QueryExpression> restrictions,
            DataColumn resultColumn)
        {
            if (restrictions == null)
            {
                throw new ArgumentNullException("restrictions");
            }
            if (resultColumn == null)
            {
                throw new ArgumentNullException("resultColumn");
            }
            
            Dictionary<DataColumn, object> result = null;

            // Only the first row is used. The rest of the result is still read fully by Select.
            foreach (Dictionary<DataColumn, object> results in
                 Select(
                     restrictions,
                     new List<DataColumn> { resultColumn },
                     new List<OrderColumn>()))
            {
                result = results;
                break;
            }
            
            if (result == null)
            {
                throw new DataException(ErrorMessages.NoRowReturned);
            }
            
            foreach (object value in result.Values)
            {
                return value;
            }
            
            throw new DataException(ErrorMessages.NoRowReturned);
        }
        
        /// <summary>
        /// Selects a scalar from the result of the specified query.
        /// </summary>
        /// <typeparam name="T">The desired result type.</typeparam>
        /// <param name="query">The query to execute.</param>
        /// <returns>The result value.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        /// <exception cref="DataException">Thrown when the result could not be determined.</exception>
        public T SelectScalar<T>(string query)
        {
            return SelectScalar<T>(query, default(T));
        }
        
        /// <summary>
        /// Selects a scalar from the result of the specified query.
        /// </summary>
        /// <typeparam name="T">The desired result type.</typeparam>
        /// <param name="query">The query to execute.</param>
        /// <param name="defaultValue">The value to use in case no result is available.</param>
        /// <returns>Either the result value or the specified default.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        public T SelectScalar<T>(string query, T defaultValue)
        {
            return
                SelectScalar(
                    query,
                    new CommandParameter[] { },
                    defaultValue);
        }
        
        /// <summary>
        /// Selects a scalar from the result of the specified query.
        /// </summary>
        /// <typeparam name="T">The desired result type.</typeparam>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters to use.</param>
        /// <param name="defaultValue">The value to use in case no result is available.</param>
        /// <returns>Either the result value or the specified default.</returns>
        /// <exception cref="InvalidCastException">Thrown when the result cannot be converted to the specified type.</exception>
        public T SelectScalar<T>(string query, IEnumerable<CommandParameter> parameters, T defaultValue)
        {
            // The single expected column is typed as T, so the database converter for T is applied
            // before the checks below.
            List<KeyValuePair<string, Type>> resultTypes =
                new List<KeyValuePair<string, Type>>
                {
                    new KeyValuePair<string, Type>("RESULT", typeof(T))
                };
            
            IDictionary<string, object> result =
                SelectFirst(query, parameters, resultTypes);
            
            if (result == null)
            {
                return defaultValue;
            }
            
            object value = result["RESULT"];
            
            // Null covers a missing row value after conversion, for example SQL NULL, and gives
            // the caller's default.
            if (value == null)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            // Convert.ChangeType without a provider uses the current culture, for example when a
            // string is turned into a number.
            if ((value is IConvertible) &&
                (typeof(IConvertible).IsAssignableFrom(typeof(T))))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            
            // Reached when the value is neither a T nor convertible to T.
            throw new Chromeleon.Data.Common.DataAdapterException();
        }
        
        /// <summary>
        /// Selects the data from the column for rows matching the restrictions.
        /// Ordering by the specified columns.
        /// </summary>
        /// <typeparam name="T">The expected type of the columns.</typeparam>
        /// <param name="restrictions">The restrictions applied to the query.</param>
        /// <param name="resultColumn">The column to query from.</param>
        /// <param name="orderColumns">The columns used to order the results.</param>
        /// <returns>A vector (list) containing the values of the column.</returns>
        /// <exception cref="InvalidCastException">The query retrieved a column of another type.</exception>
        public IList<T> SelectVector<T>(
            IEnumerable<QueryExpression> restrictions,
            DataColumn resultColumn,
            IEnumerable<OrderColumn> orderColumns)
        {
            List<T> result = new List<T>();
            
            IEnumerable<IDictionary<DataColumn, object>> rows =
                Select(
                    restrictions,
                    new List<DataColumn> {resultColumn},
                    orderColumns);

            foreach (IDictionary<DataColumn, object> row in rows)
            {
                // A null value or a value of another type throws before the cast, so the cast
                // below cannot fail.
                CheckResultColumn(row, resultColumn, typeof(T));
                
                result.Add((T)row[resultColumn]);
            }
            
            return result;
        }

        /// <summary>
        /// Selects the rows using the specified query and parameters.
        /// </summary>
        /// <typeparam name="T">The expected type of the columns.</typeparam>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters to use for execution.</param>
        /// <returns>A vector (list) containing the values of the query result.</returns>
        /// <exception cref="InvalidCastException">The query retrieved a column of another type.</exception>
        public IList<T> SelectVector<T>(
            string query,
            IEnumerable<CommandParameter> parameters)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            
            List<T> result = new List<T>();
            
            // A unique key name ensures the single result is identified without clashing with any
            // name in the query. Values are matched by position.
            string resultProperty = "RES_" + Guid.NewGuid().ToString("N");
            Type propertyType = typeof(T);
            KeyValuePair<string, Type> propertyType2 = new KeyValuePair<string, Type>(resultProperty, propertyType);
            
            IList<IDictionary<string, object>> rows =
                Select(query, parameters, new KeyValuePair<string, Type>[] { propertyType2 });

            foreach (IDictionary<string, object> row in rows)
            {
                if (!row.ContainsKey(resultProperty))
                {
                    throw new Chromeleon.Data.Common.DataAdapterException();
                }
                
                object value = row[resultProperty];
                
                // Nulls are rejected here, so a vector never contains null entries.
                if ((value == null) || (!propertyType.IsInstanceOfType(value)))
                {
                    throw new Chromeleon.Data.Common.DataAdapterException();
                }
                
                result.Add((T)value);
            }
            
            return result;
        }
        
        /// <summary>
        /// Selects the first row using the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters for the where clause (input columns).</param>
        /// <param name="resultColumns">The columns for the result of the select clause (output columns).</param> 
        /// <returns>A dictionary containing the resultColumn as key and result as value, or a null reference.</returns>
        public IDictionary<DataColumn, object> SelectFirst(
            IDictionary<DataColumn, object> parameters,
            IEnumerable<DataColumn> resultColumns)
        {
            // Returns null when no row matches. Callers treat null as not found.
            Dictionary<DataColumn, object> result = null;
            
            foreach (Dictionary<DataColumn, object> results in
                     Select(parameters, resultColumns))
            {
                result = results;
                break;
            }
            
            return result;
        }

        /// <summary>
        /// Selects the first row using the specified parameters.
        /// </summary>
        /// <param name="restrictions">The expressions used in the database query (where clause).</param>
        /// <param name="resultColumns">The columns for the result of the select clause.</param> 
        /// <returns>A dictionary containing the resultColumn as key and result as value, or a null reference.</returns>
        public IDictionary<DataColumn, object> SelectFirst(
            IEnumerable<QueryExpression> restrictions,
            IEnumerable<DataColumn> resultColumns)
        {
            IDictionary<DataColumn, object> result = null;

            foreach (IDictionary<DataColumn, object> results in
                     Select(restrictions, resultColumns, new List<OrderColumn>()))
            {
                result = results;
                break;
            }
            
            return result;
        }
        
        /// <summary>
        /// Selects the first row using the specified parameters.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters to use.</param>
        /// <param name="resultTypes">The types of the expected result columns.</param> 
        /// <returns>A dictionary containing the resultColumn as key and result as value, or a null reference.</returns>
        public IDictionary<string, object> SelectFirst(
            string query,
            IEnumerable<CommandParameter> parameters,
            IEnumerable<KeyValuePair<string, Type>> resultTypes)
        {
            IDictionary<string, object> result = null;
            
            foreach (IDictionary<string, object> results in
                     Select(query, parameters, resultTypes))
            {
                result = results;
                break;
            }
            
            return result;
        }
        
        /// <summary>
        /// Selects the rows using the specified parameters (not ordered).
        /// </summary>
        /// <param name="parameters">The parameters for the where clause (input columns).</param>
        /// <param name="resultColumns">The columns for the result of the select clause (output columns).</param>     
        /// <returns>A list of dictionaries containing the resultColumns as key and results as value.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            IDictionary<DataColumn, object> parameters,
            IEnumerable<DataColumn> resultColumns)
        {
            return Select(parameters, resultColumns, new OrderColumn[] { });
        }

        /// <summary>
        /// Selects the rows using the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters for the where clause (input columns).</param>
        /// <param name="resultColumns">The columns for the result of the select clause (output columns).</param>
        /// <param name="orderColumns">The columns that should be used to order the results.</param>
        /// <returns>A list of dictionaries containing the resultColumns as key and results as value.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            IDictionary<DataColumn, object> parameters,
            IEnumerable<DataColumn> resultColumns,
            IEnumerable<OrderColumn> orderColumns)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }
            if (orderColumns == null)
            {
                throw new ArgumentNullException("orderColumns");
            }

            // Creates an expression for each input column
            
            List<QueryExpression> restrictions = new List<QueryExpression>();
            int parameterOffset = 0;

            foreach (KeyValuePair<DataColumn, object> parameter in parameters)
            {
                restrictions.Add(
                    new ColumnEqualsValueExpression(
                        ConnectionMetadata,
                        parameter.Key,
                        parameter.Value,
                        parameterOffset++));
            }
            
            return Select(restrictions, resultColumns, orderColumns);
        }

        /// <summary>
        /// Selects the rows using the specified expressions.
        /// </summary>
        /// <param name="restrictions">The expressions applied to the query.</param>
        /// <param name="resultColumns">The columns queried.</param>
        /// <param name="orderColumns">The columns that should be used to order the results.</param>
        /// <returns>A list of the rows, represented by dictionaries mapping columns to values.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            IEnumerable<QueryExpression> restrictions,
            IEnumerable<DataColumn> resultColumns,
            IEnumerable<OrderColumn> orderColumns)
        {
            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }
            
            IEnumerable<JoinedTableColumn> columns =
                resultColumns.Select<DataColumn, JoinedTableColumn>(column => new JoinedTableColumn(column));

            return Select(restrictions, columns, orderColumns);
        }

        /// <summary>
        /// Selects the rows using the specified expressions.
        /// </summary>
        /// <param name="restrictions">The expressions applied to the query.</param>
        /// <param name="resultColumns">The columns queried.</param>
        /// <param name="orderColumns">The columns that should be used to order the results.</param>
        /// <returns>A list of the rows, represented by dictionaries mapping columns to values.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            IEnumerable<QueryExpression> restrictions,
            IEnumerable<JoinedTableColumn> resultColumns,
            IEnumerable<OrderColumn> orderColumns)
        {
            if (restrictions == null)
            {
                throw new ArgumentNullException("restrictions");
            }
            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }
            
            // Each result column becomes a select expression that carries the join type, so
            // CreateTableAndJoinText can choose between JOIN and LEFT OUTER JOIN.
            IEnumerable<SelectExpression> expressions = resultColumns.Select(column => new SelectExpression(SyntaxHelper, column.Column, column.JoinType, null));
            
            string query = 
                CreateSelectCommandText(restrictions, expressions, orderColumns);

            List<CommandParameter> parameters = new List<CommandParameter>();
            
            foreach (QueryExpression expression in restrictions)
            {
                parameters.AddRange(expression.GetCommandParameters());
            }
            
            // Only the bare columns are passed on. Their qualified names become the keys used to
            // map the reader values back.
            return Select(query, parameters, resultColumns.Select(column => column.Column));
        }

        /// <summary>
        /// Selects the rows using the specified query and creates where parameters for the specified values.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="restrictions">The expressions for the where clause (input columns).</param>
        /// <param name="resultColumns">The columns for the result of the query (output columns).</param>
        /// <returns>A list of the rows, represented by dictionaries mapping columns to values.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            string query,
            IEnumerable<QueryExpression> restrictions,
            IEnumerable<DataColumn> resultColumns)
        {
            if (restrictions == null)
            {
                throw new ArgumentNullException("restrictions");
            }

            List<CommandParameter> parameters = new List<CommandParameter>();
            
            foreach (QueryExpression expression in restrictions)
            {
                parameters.AddRange(expression.GetCommandParameters());
            }
            
            return Select(query, parameters, resultColumns);
        }

        /// <summary>
        /// Selects the rows using the specified query and creates where parameters for the specified values.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters (input columns) for the where clause used for execution.</param>
        /// <param name="resultColumns">The columns for the result of the query (output columns).</param>
        /// <returns>A list of the rows, represented by dictionaries mapping columns to values.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            string query,
            IEnumerable<KeyValuePair<DataColumn, object>> parameters,
            IEnumerable<DataColumn> resultColumns)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            List<CommandParameter> commandParameters = new List<CommandParameter>();
            
            // Each expression reports the next free offset, so expressions that take more than one
            // parameter do not reuse slot numbers.
            int parameterOffset = 0;

            foreach (KeyValuePair<DataColumn, object> parameter in parameters)
            {
                ColumnEqualsValueExpression expression =
                    new ColumnEqualsValueExpression(
                        ConnectionMetadata,
                        parameter.Key,
                        parameter.Value,
                        parameterOffset);

                commandParameters.AddRange(expression.GetCommandParameters());
                parameterOffset = expression.NextParameterOffset;
            }
            
            return Select(query, commandParameters, resultColumns);
        }
        
        /// <summary>
        /// Selects the rows using the specified query and creates where parameters for the specified values.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters (input columns) for the where clause, used for execution.</param>
        /// <param name="resultColumns">The columns for the result of the query (output columns).</param>
        /// <returns>A list of the rows, represented by dictionaries mapping columns to values.</returns>
        public IList<IDictionary<DataColumn, object>> Select(
            string query,
            IEnumerable<CommandParameter> parameters,
            IEnumerable<DataColumn> resultColumns,
            int timeout = -1)
        {
            // Maps the qualified column name back to its DataColumn. The same column passed twice
            // makes Dictionary.Add throw ArgumentException.
            if (resultColumns == null)
            {
                throw new ArgumentNullException("resultColumns");
            }
            
            // Create mapping from column names to columns and result types
            
            IList<KeyValuePair<string, Type>> resultTypes =
                new List<KeyValuePair<string, Type>>();
            IDictionary<string, DataColumn> columns =
                new Dictionary<string, DataColumn>();
            
            foreach (DataColumn column in resultColumns)
            {
                string qualifiedName = SyntaxHelper.GetQualifiedColumnName(column);
                
                resultTypes.Add(new KeyValuePair<string, Type>(qualifiedName, column.DataType));
                columns.Add(qualifiedName, column);
            }

            // Select the results and map to original columns
            
            IList<IDictionary<DataColumn, object>> results =
                new List<IDictionary<DataColumn, object>>();
            
            foreach (IDictionary<string, object> result in
                         Select(query, parameters, resultTypes, timeout))
            {
                IDictionary<DataColumn, object> columnResult =
                    new Dictionary<DataColumn, object>();
                
                foreach (KeyValuePair<string, object> entry in result)
                {
                    // Result keys are the qualified names added above, so each value maps back to
                    // its original DataColumn.
                    columnResult.Add(columns[entry.Key], entry.Value);
                }
                
                results.Add(columnResult);
            }
            
            return results;
        }
        
        /// <summary>
        /// Selects the rows using the specified query and parameters.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters used for the where clause, passed along with an instance of the statement.</param>
        /// <param name="resultTypes">The result types in order.</param>
        /// <returns>A list of the rows, each of which contains the result columns as key and the result as value.</returns>
        public IList<IDictionary<string, object>> Select(
            string query,
            IEnumerable<CommandParameter> parameters,
            IEnumerable<KeyValuePair<string, Type>> resultTypes,
            int timeout = -1)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (resultTypes == null)
            {
                throw new ArgumentNullException("resultTypes");
            }

            // Reads are executed outside any ambient transaction, so a select never enlists in or
            // waits on the caller's System.Transactions scope. Execute has no such scope and does
            // join the ambient transaction.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Suppress))
            {
                ConnectionManager.Open();
            
                using (IDbCommand command = ConnectionManager.CreateCommand(timeout))
                {
                    command.CommandText = FormatStatement(query, parameters);

                    AddCommandParameters(command, parameters);

                    TraceCommand(command);

                    // The number of expected result columns. Zero disables the column count check
                    // below.
                    int resultCount = resultTypes.Count();
                    IList<string> resultColumns = new List<string>();
                    foreach (KeyValuePair<string, Type> stype in resultTypes)
                    {
                        resultColumns.Add(stype.Key);
                    }
                    using (PerformanceTimer performanceTimer = new PerformanceTimer("Select", ConnectionManager.ConnectionId, PerformanceLog))
                    {
                        try
                        {
                            Db.DbDataReader reader;
                            try
                            {
                                reader = (Db.DbDataReader) command.ExecuteReader();
                            }
                            catch (InvalidOperationException ex)
                            {
                                throw new DbCommandInvalidOperationException(ErrorMessages.InvalidCommandOperation, ex);
                            }
                            using (Db.DbDataReader dataReader = reader)
                            {
                                int iRow = 0;
                                IList<IDictionary<string, object>> results =
                                    new List<IDictionary<string, object>>();
                                while (ReadRow(dataReader))
                                {
                                    
                                    int iCol = 0;

                                    TraceReaderResult(dataReader, iRow, resultColumns);
            
                                    IDictionary<string, object> result =
                                        new Dictionary<string, object>();

                                    // Every row must have exactly as many fields as result types
                                    // were given, because values are matched to names by position,
                                    // not by name.
                                    if (resultCount != 0 && resultCount != dataReader.FieldCount)
                                    {
                                        throw new DataException(ErrorMessages.UnexpectedNumberOfColumns);
                                    }
                
                                    foreach (KeyValuePair<string, Type> stype in resultTypes)
                                    {
                                        object value = dataReader[iCol++];
                                        // Each raw reader value, including DBNull, is passed
                                        // through the database-specific converter registered for
                                        // the expected type before it is stored.
                                        CommandTypeConverter converter = TypeConverters.GetConverter(stype.Value);
                                        value = converter.ConvertFromDatabase(value);
                                        result.Add(stype.Key, value);
                                    }
                    
                                    results.Add(result);
                                    ++iRow;
                                }
                                return results;
                            }
                        }
                        catch (DbCommandInvalidOperationException ex)
                        {
                            Log.Error(
                                string.Format("[{0}] Execute CommandText=\"{1}\"", ConnectionManager.ConnectionId, command.CommandText), ex);


                            // Parameter values are logged at error level whether or not debug
                            // tracing is enabled.
                            TraceParametersOnError(command);
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Exception e =
                                new Chromeleon.Data.Common.DataAdapterException(
                                    string.Format(
                                        CultureInfo.CurrentCulture,
                                        ErrorMessages.CommandFailed,
                                        command.CommandText),
                                    ex);

                            Log.Error(
                                string.Format("[{0}] Execute CommandText=\"{1}\"", ConnectionManager.ConnectionId, command.CommandText), e);
                            TraceParametersOnError(command);
                            throw e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the reader to the next row.
        /// </summary>
        /// <param name="reader">The reader to advance.</param>
        /// <returns>True if there is another row, false otherwise.</returns>
        private static bool ReadRow(Db.DbDataReader reader)
        {
            // An InvalidOperationException raised while reading is converted to the same type as
            // one raised by ExecuteReader, so both are handled by the first catch in Select.
            try
            {
                return reader.Read();
            }
            catch (InvalidOperationException ex)
            {
                throw new DbCommandInvalidOperationException(ErrorMessages.InvalidCommandOperation, ex);
            }
        }
        
        /// <summary>
        /// Creates the text for an SQL select command using the specified columns.
        /// </summary>
        /// <param name="restrictions">The expressions to use for the restrictions in the where clause.</param>
        /// <param name="resultExpressions">The expressions for the columns to select.</param>
        /// <param name="orderColumns">The columns to use for ordering the results.</param>
        /// <returns>A string containing the command text.</returns>
        public string CreateSelectCommandText(
            IEnumerable<QueryExpression> restrictions,
            IEnumerable<SelectExpression> resultExpressions,
            IEnumerable<OrderColumn> orderColumns,
            string hint=null)
        {
            if (restrictions == null)
            {
                throw new ArgumentNullException("restrictions");
            }
            if (resultExpressions == null)
            {
                throw new ArgumentNullException("resultExpressions");
            }
            if (orderColumns == null)
            {
                throw new ArgumentNullException("orderColumns");
            }
            
            List<OrderColumn> orderBy = orderColumns.ToList<OrderColumn>();

            // Create the select text
            
            string selectText = String.Empty;
            
            // Get tables and restriction texts
            
            List<JoinedTableColumn> tableColumns =
                new List<JoinedTableColumn>();
            
            // The FROM clause must cover every table used by restrictions, selected columns and
            // ordering, so the columns of all three are gathered.
            foreach (QueryExpression restriction in restrictions)
            {
                tableColumns.AddMany(restriction.Columns.Select(column => new JoinedTableColumn(column)));
            }

            foreach (SelectExpression selectExpression in resultExpressions)
            {
                foreach (DataColumn column in selectExpression.Columns)
                {
                    // The join type of the select expression decides how its table is joined.
                    // Columns from restrictions and ordering use the default of JoinedTableColumn.
                    // If they disagree with a selected column of the same table,
                    // GetTablesFromColumns throws.
                    tableColumns.Add(new JoinedTableColumn(column, selectExpression.JoinType));
                }
            }
            
            // Order entries without a column are skipped, since they add no table.
            tableColumns.AddMany(orderBy.Where(column => column.Column != null).Select(column => new JoinedTableColumn(column.Column)));

            // Create from and join (where) texts
            
            ValuePair<string> textPair = CreateTableAndJoinText(tableColumns);
            string fromText = textPair.First;
            // CreateTableAndJoinText places join conditions in ON clauses, and its second part is
            // always empty. WHERE therefore receives only the restrictions.
            string joinText = textPair.Second;

            // Create the select text
            
            foreach (SelectExpression resultExpression in resultExpressions)
            {
                if (selectText != String.Empty)
                {
                    selectText += ", ";
                }
                
                string text = resultExpression.GetText();
                selectText += text;
            }
                
            if (selectText == String.Empty)
            {
                // With no result expressions, the query selects the constant 1, which still yields
                // one value per matching row.
                selectText = "1";
            }
            
            // Create the where text
            
            string whereText = CreateWhereText(restrictions);
            
            // Join where and order texts
            
            whereText = JoinWhereTexts(joinText, whereText);

            // Create order by text
            
            string orderByText = CreateOrderByClause(orderBy);
            
            if (orderByText != string.Empty)
            {
                orderByText = " ORDER BY " + orderByText;
            }
            // The hint is inserted directly after SELECT. The caller must include any needed
            // trailing space.
            if (hint == null)
            {
                hint = "";
            }
            // Create the query
               

            string format = "SELECT {4}{0} FROM {1}{2}{3}"; 
            

            return string.Format(format, selectText, fromText, whereText, orderByText,hint);
        }

        public string CreateOrderByClause(IEnumerable<OrderColumn> orderColumns)
        {
            string orderBy = string.Empty;

            foreach (OrderColumn column in orderColumns)
            {
                if (orderBy != string.Empty)
                {
                    orderBy += ", ";
                }
                orderBy += column.GetFormattedExpression(SyntaxHelper);
            }

            return orderBy;
        }
        
        /// <summary>
        /// Inserts a row into the according database tables, using the specified columns and values.
        /// </summary>
        /// <param name="valueParameters">The columns and values to use for the insertion.</param>
        public int Insert(
            IDictionary<DataColumn, object> valueParameters)
        {
            // Tables are sorted master-first so that parent rows are inserted before the child
            // rows that reference them within the same batch.
            IEnumerable<DataTable> tables =
                SortTables(GetTablesFromColumns(valueParameters.Keys));

            List<KeyValuePair<string, IEnumerable<CommandParameter>>> commands =
                new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
            
            // The offset keeps growing across tables so that slot numbers stay unique in the
            // combined batch. Example: with 3 columns in the first table and 2 in the second, the
            // first insert uses {0}..{2} and the second uses {3}..{4}. That matches the order in
            // which their parameters are concatenated.
            int parameterOffset = 0;
            
            foreach (DataTable table in tables)
            {
                IEnumerable<KeyValuePair<DataColumn, Object>> columnValues =
                    GetColumnValuesForTable(valueParameters, table);
                
                IEnumerable<CommandParameter> parameters =
                    GetParametersFromColumnValues(columnValues, parameterOffset);

                string commandText =
                    CreateInsertCommandText(
                        columnValues.Select(pair => pair.Key),
                        parameterOffset);
                
                commands.Add(
                    new KeyValuePair<string, IEnumerable<CommandParameter>>(
                        commandText,
                        parameters));
                
                // This advances by the number of parameters actually produced, which is the same
                // count the next table's slots start from.
                parameterOffset += parameters.Count();
            }
            
            KeyValuePair<string, IEnumerable<CommandParameter>> command =
                CreateBatchCommand(commands);

            int result = Execute(command.Key, command.Value, -1);
            return result;
        }

        /// <summary>
        /// Updates one or more rows in the according database tables, identified
        /// by the specified where parameters.
        /// </summary>
        /// <param name="whereParameters">
        /// The columns and values to identify the rows,
        /// generated according to the specified 'where' clause (the columns of the table names).
        /// The column name to modify new data to, relative to the tables of the data columns
        /// (first KeyValuePair item) and the new data (second KeyValuePair item).
        /// </param>
        /// <returns>The number of affected rows.</returns>
        public int Update(
            IDictionary<DataColumn, object> valueParameters,
            IDictionary<DataColumn, object> whereParameters, int timeout = -1)
        {
            // Convert to expressions
            
            List<QueryExpression> expressions = new List<QueryExpression>();
            int parameterOffset = 0;

            foreach (KeyValuePair<DataColumn, object> parameter in whereParameters)
            {
                expressions.Add(new ColumnEqualsValueExpression(this.ConnectionMetadata, parameter.Key, parameter.Value, parameterOffset++));
            }

            return Update(valueParameters, expressions, timeout);
        }

        /// <summary>
        /// Updates one or more rows in the according database tables, identified
        /// by the specified restriction expressions.
        /// </summary>
        /// <param name="whereParameters">
        /// The columns and values to identify the rows,
        /// generated according to the specified 'where' clause (the columns of the table names).
        /// The column name to modify new data to, relative to the tables of the data columns
        /// (first KeyValuePair item) and the new data (second KeyValuePair item).
        /// </param>
        /// <returns>The number of affected rows.</returns>
        public int Update(
            IDictionary<DataColumn, object> valueParameters,
            IEnumerable<QueryExpression> whereParameters,
            int timeout = -1)
        {
            // Update statements are emitted in the order tables first appear among the value
            // columns. No master-first sort is applied here.
            IEnumerable<DataTable> tables =
                GetTablesFromColumns(valueParameters.Keys);
            
            IList<KeyValuePair<string, IEnumerable<CommandParameter>>> commands =
                new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
            
            int parameterOffset = 0;

            foreach (DataTable table in tables)
            {
                // Remembered here because the SET slots of this table begin at this offset, while
                // parameterOffset goes on to cover the WHERE slots.
                int tableParameterOffset = parameterOffset;

                List<CommandParameter> parameters =
                    new List<CommandParameter>();

                // Value parameters
                
                IEnumerable<KeyValuePair<DataColumn, Object>> columnValues =
                    GetColumnValuesForTable(valueParameters, table);
                    
                IList<System.Data.DataColumn> valueColumns =
                    new List<System.Data.DataColumn>(columnValues.Select(
                          delegate(KeyValuePair<DataColumn, Object> value){ return value.Key; }));

                parameters.AddRange(GetParametersFromColumnValues(columnValues, parameterOffset));
                // From here, parameterOffset points past the SET values, which is where this
                // table's WHERE slots begin.
                parameterOffset += parameters.Count;
                
                // Where parameters
                
                IEnumerable<QueryExpression> whereParameterExpressions =
                    whereParameters.Where(expr => GetTablesFromColumns(expr.Columns).FirstOrDefault() == table);

                foreach (QueryExpression whereParameter in whereParameterExpressions)
                {
                    // A restriction that spans several tables cannot appear in a single-table
                    // UPDATE, so it is rejected.
                    if (whereParameter.Columns.Any(
                             column => column.Table != table))
                    {
                        throw new ArgumentException();
                    }
                }
                
                // Offsets must be set on the expressions before their parameters are collected,
                // because the parameters are numbered from these offsets.
                foreach (QueryExpression expression in whereParameterExpressions)
                {
                    expression.ParameterOffset = parameterOffset;
                    parameterOffset = expression.NextParameterOffset;
                }
                
                // Parameter order is SET values first, then WHERE values, matching the slot
                // numbering of the command text.
                parameters.AddRange(GetParametersFromExpressions(whereParameterExpressions));

                string commandText =
                    CreateUpdateCommandText(valueColumns, whereParameterExpressions, tableParameterOffset);
                
                commands.Add(
                    new KeyValuePair<string, IEnumerable<CommandParameter>>(
                        commandText,
                        parameters));
            }
            
            KeyValuePair<string, IEnumerable<CommandParameter>> command =
                CreateBatchCommand(commands);
            
            return Execute(command.Key, command.Value, timeout);
        }

        /// <summary>
        /// Deletes one or more rows in the according database tables, identified
        /// by the specified where parameters.
        /// </summary>
        /// <param name="whereParameters">
        /// The columns and values to identify the rows, generated according to the specified 'where' clause.
        /// </param>
        public void Delete(IEnumerable<KeyValuePair<DataColumn, object>> whereParameters)
        {
            if (whereParameters == null)
            {
                throw new ArgumentNullException("whereParameters");
            }
            
            int offset = 0;
            
            List<QueryExpression> expressions = new List<QueryExpression>();
            foreach (KeyValuePair<DataColumn, object> parameter in whereParameters)
            {
                expressions.Add(
                    new ColumnEqualsValueExpression(
                        ConnectionMetadata,
                        parameter.Key,
                        parameter.Value,
                        offset++));
            }
            
            Delete(expressions);
        }

        /// <summary>
        /// Deletes one or more rows in the according database tables, identified
        /// by the specified restrictions.
        /// </summary>
        /// <param name="whereParameters">
        /// The columns and values to identify the rows, generated according to the specified 'where' clause.
        /// </param>
        public void Delete(IEnumerable<QueryExpression> whereParameters)
        {
            IList<DataColumn> columns = new List<DataColumn>();
            
            foreach (QueryExpression parameter in whereParameters)
            {
                columns.AddMany(parameter.Columns);
            }
            
            // Reversed master-first order, so rows in referencing tables are deleted before the
            // rows they reference.
            IEnumerable<DataTable> tables =
                SortTables(GetTablesFromColumns(columns)).Reverse<DataTable>();
            
            int parameterOffset = 0;
            
            IList<KeyValuePair<string, IEnumerable<CommandParameter>>> commands =
                new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
            
            foreach (DataTable dataTable in tables)
            {
                // A restriction belongs to the table of its first column. Tables are taken from
                // all restriction columns, so each table receives at least one restriction.
                IEnumerable<QueryExpression> tableWhereParameters = 
                    whereParameters.Where(expr => GetTablesFromColumns(expr.Columns).FirstOrDefault() == dataTable);
                
                IList<CommandParameter> parameters =
                    new List<CommandParameter>();
                
                foreach (QueryExpression parameter in tableWhereParameters)
                {
                    // Slots are numbered continuously across all the delete statements of the
                    // batch, in the same order their parameters are appended.
                    parameter.ParameterOffset = parameterOffset;
                    parameterOffset = parameter.NextParameterOffset;
                    
                    parameters.AddMany(parameter.GetCommandParameters());
                }
                
                string commandText = CreateDeleteCommandText(dataTable, tableWhereParameters);
                
                KeyValuePair<string, IEnumerable<CommandParameter>> command =
                    new KeyValuePair<string, IEnumerable<CommandParameter>>(
                        commandText,
                        parameters);
                
                commands.Add(command);
            }
            
            KeyValuePair<string, IEnumerable<CommandParameter>> command2 =
                CreateBatchCommand(commands);
            
            // When there are no restrictions, the batch text is empty and an empty command is
            // executed.
            this.Execute(command2.Key, command2.Value);
        }

        /// <summary>
        /// Creates the command text for Insertion with the given columns and parameter offset.
        /// </summary>
        /// <param name="columns">The columns to insert into.</param>
        /// <param name="parameterOffset">An offset to apply to the parameters.</param>
        /// <returns>The command text.</returns>
        public string CreateInsertCommandText(IEnumerable<DataColumn> columns, int parameterOffset)
        {
            // All columns must belong to one table, since one INSERT is produced. With no columns,
            // the result is an empty string, not a command.
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }
            
            // Create column and parameter name lists
            
            string columnText = String.Empty, parameterText = String.Empty;
            DataTable table = null;
            
            foreach (DataColumn column in columns)
            {
                if (table == null)
                {
                    table = column.Table;
                }
                else if (table != column.Table)
                {
                    throw new ArgumentException();
                }
                if (columnText != String.Empty)
                {
                    columnText += ", ";
                    parameterText += ", ";
                }
                
                // Insert column names and create parameters
                
                columnText += SyntaxHelper.GetQuotedColumnName(column);
                // Writes the literal slot "{n}", which FormatStatement later replaces with the
                // marker of parameter n.
                parameterText += string.Format(CultureInfo.InvariantCulture, "{{{0}}}", parameterOffset);
    
                ++parameterOffset;
            }
            
            if (table == null)
            {
                return string.Empty;
            }
            
            // Create Insert command text
            
            string commandText =
                string.Format(
                    "INSERT INTO {0} ({1}) VALUES ({2})",
                    SyntaxHelper.GetQualifiedTableName(table),
                    columnText,
                    parameterText);

            return commandText;
        }
        
        /// <summary>
        /// Produces one INSERT per table, in master-first order, with consecutive slot numbers. It
        /// is evaluated lazily, and its table order and offsets match
        /// GetParameterCollectionsFromColumnValues for the same columns.
        /// </summary>
        public IEnumerable<string> CreateInsertCommandTexts(IEnumerable<DataColumn> columns, int parameterOffset)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }

            List<DataColumn> columnList = columns.ToList();
            
            IEnumerable<DataTable> tables = SortTables(columnList.Select(column => column.Table).Distinct());
            
            foreach (DataTable table in tables)
            {
                List<DataColumn> tableColumns = new List<DataColumn>();
                
                foreach (DataColumn column in columnList)
                {
                    if (column.Table == table)
                    {
                        tableColumns.Add(column);
                    }
                }
                
                yield return CreateInsertCommandText(tableColumns, parameterOffset);
                parameterOffset += tableColumns.Count;
            }
        }
        
        /// <summary>
        /// Creates the command text for Update with the given columns and parameter offset.
        /// </summary>
        /// <param name="valueColumns">The columns to update.</param>
        /// <param name="whereColumns">The columns to be used in where clause.</param>
        /// <param name="parameterOffset">An offset to apply to the parameters.</param>
        /// <returns>The command text.</returns>
        public string CreateUpdateCommandText(
            IEnumerable<DataColumn> valueColumns,
            IEnumerable<DataColumn> whereColumns,
            int parameterOffset)
        {
            if (valueColumns == null)
            {
                throw new ArgumentNullException("valueColumns");
            }
            if (whereColumns == null)
            {
                throw new ArgumentNullException("whereColumns");
            }
            if (valueColumns.Count() == 0)
            {
                return string.Empty;
            }
            
            int whereColumnsCount = whereColumns.Count();

            // WHERE slots start after the SET slots. Example: with offset 0 and 2 value columns,
            // SET uses {0},{1} and WHERE starts at {2}.
            IEnumerable<QueryExpression> whereExpressions =
                GetExpressionsFromColumns(whereColumns, parameterOffset + valueColumns.Count());

            return CreateUpdateCommandText(valueColumns, whereExpressions, parameterOffset);
        }

        /// <summary>
        /// Creates the command text for Update with the given columns and parameter offset.
        /// </summary>
        /// <param name="columns">The columns to update.</param>
        /// <param name="expressions">The expressions used for the where clause (can use the columns).</param>
        /// <param name="parameterOffset">An offset to apply to the parameters.</param>
        /// <returns>The command text.</returns>
        public string CreateUpdateCommandText(
            IEnumerable<DataColumn> columns,
            IEnumerable<QueryExpression> expressions,
            int parameterOffset)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }
            // With nothing to set, no statement is produced and an empty string is returned.
            if (columns.Count() == 0)
            {
                return string.Empty;
            }
            
            int whereColumnsCount = expressions.Count();
            
            // Create SET column list
            
            DataTable table = null;
            string columnText = String.Empty;

            foreach (DataColumn column in columns)
            {
                if (table == null)
                {
                    table = column.Table;
                }
                else if (table != column.Table)
                {
                    throw new ArgumentException();
                }

                if (columnText != String.Empty)
                {
                    columnText += ", ";
                }
                
                columnText +=
                    string.Format(
                        "{0} = {{{1}}}",
                        SyntaxHelper.GetQuotedColumnName(column),
                        parameterOffset);
                
                ++parameterOffset;
            }
            
            // Create WHERE expression list
            
            string expressionText = String.Empty;
            
            foreach (QueryExpression expression in expressions)
            {
                // This overwrites the offset stored on each expression, so the caller's
                // expressions are renumbered as a side effect.
                expression.ParameterOffset = parameterOffset;
                
                foreach (DataColumn column in expression.Columns)
                {
                    // Every WHERE column must belong to the table being updated.
                    if (column.Table != table)
                    {
                        throw new ArgumentException();
                    }
                }

                if (expressionText != String.Empty)
                {
                    expressionText += " AND ";
                }
                
                expressionText += "(" + expression.GetExpressionText() + ")";
                
                parameterOffset = expression.NextParameterOffset;
            }
            
            // Without restrictions, the UPDATE has no WHERE clause and applies to every row of the
            // table.
            if (expressionText != String.Empty)
            {
                expressionText = " WHERE " + expressionText;
            }
            
            // Create Update command text
            
            string commandText =
                string.Format(
                    "UPDATE {0} SET {1}{2}",
                    SyntaxHelper.GetQualifiedTableName(table),
                    columnText,
                    expressionText);

            return commandText;
        }

        /// <summary>
        /// Creates the command text for deletion with the given columns and parameter offset.
        /// </summary>
        /// <param name="columns">The columns used for the where clause.</param>
        /// <param name="parameterOffset">An offset to apply to the parameters.</param>
        /// <returns>The command text of the delete command.</returns>
        public string CreateDeleteCommandText(
            IEnumerable<DataColumn> columns,
            int parameterOffset)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }
            // With no columns, an empty string is returned rather than an unrestricted DELETE.
            if (columns.Count() == 0)
            {
                return string.Empty;
            }
            
            // Get delete table
            DataTable table = null;
            
            foreach (DataColumn column in columns)
            {
                if (table == null)
                {
                    table = column.Table;
                }
                else if (table != column.Table)
                {
                    throw new ArgumentException();
                }
            }
            
            IEnumerable<QueryExpression> whereParameters =
                GetExpressionsFromColumns(columns, parameterOffset);

            return CreateDeleteCommandText(table, whereParameters);
        }

        /// <summary>
        /// Creates the command text for deletion from the given table with the given restrictions.
        /// </summary>
        /// <param name="table">The table to delete from.</param>
        /// <param name="whereParameters">The expressions used for the where clause.</param>
        /// <returns>The command text of the delete command.</returns>
        public string CreateDeleteCommandText(
            DataTable table,
            IEnumerable<QueryExpression> whereParameters)
        {
            // Create where text
            
            string whereText = String.Empty;

            foreach (QueryExpression parameter in whereParameters)
            {
                if (whereText != String.Empty)
                {
                    whereText += " AND ";
                }

                whereText += "(" + parameter.GetExpressionText() + ")";
            }
            
            // Without restrictions, the DELETE has no WHERE clause and removes every row of the
            // table.
            if (whereText != String.Empty)
            {
                whereText = " WHERE " + whereText;
            }
            
            // Create query text
            
            string commandText =
                string.Format(
                    "DELETE FROM {0}{1}",
                    SyntaxHelper.GetQualifiedTableName(table),
                    whereText);
            
            return commandText;
        }
        
        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="commandText">The command to execute.</param>
        /// <returns>The number of altered rows.</returns>
        public int Execute(string commandText, int timeout = -1)
        {
            return
                Execute(
                    commandText,
                    new CommandParameter[] { },
                    timeout);
        }

        /// <summary>
        /// Executes the specified query on the data store.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="values">The values to use for the command passed along with an instance of the statement.</param>
        /// <returns>The number of affected rows.</returns>
        public int Execute(string query, IEnumerable<KeyValuePair<DataColumn, object>> values)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            List<CommandParameter> commandParameters = new List<CommandParameter>();

            int parameterOffset = 0;
            
            // Each pair advances the offset by exactly one slot. This matches a
            // ColumnEqualsValueExpression that uses one parameter.
            foreach (KeyValuePair<DataColumn, object> parameter in values)
            {
                ColumnEqualsValueExpression expression =
                    new ColumnEqualsValueExpression(ConnectionMetadata, parameter.Key, parameter.Value, parameterOffset++);
                    
                commandParameters.AddMany(expression.GetCommandParameters());
            }

            return Execute(query, commandParameters);
        }

        /// <summary>
        /// Executes the specified query on the data store.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="parameters">The parameters to use for the command passed along with an instance of the statement.</param>
        /// <returns>The number of affected rows.</returns>
        public int Execute(string query, IEnumerable<CommandParameter> parameters, int timeout = -1)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
 
            // A command created here runs on the ambient transaction, if there is one. The
            // connection is not opened in this method.
            using (IDbCommand command = ConnectionManager.CreateCommand(timeout))
            {
                // Materialised once so that formatting and parameter binding see the same sequence
                // in the same order.
                CommandParameter[] commandParameters = parameters.ToArray();
                command.CommandText = FormatStatement(query, commandParameters);

                AddCommandParameters(command, commandParameters);
                TraceCommand(command);
                int result;
                try
                {
                    using (new PerformanceTimer("Execute", ConnectionManager.ConnectionId, PerformanceLog))
                    {
                     result = command.ExecuteNonQuery();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    string message = 
                        string.Format(
                            CultureInfo.CurrentCulture,
                            ErrorMessages.CommandFailed,
                            command.CommandText);
                    
                    DbCommandInvalidOperationException e
                        = new DbCommandInvalidOperationException(message, ex);
                    Log.Error(
                        string.Format("[{0}] Execute CommandText=\"{1}\"", ConnectionManager.ConnectionId, command.CommandText),e);
                    TraceParametersOnError(command);
                    throw e;
                }
                catch (Exception ex)
                {
                    string message = 
                        string.Format(
                            CultureInfo.CurrentCulture,
                            ErrorMessages.CommandFailed,
                            command.CommandText);

                    Exception e = new DataException(message, ex);
                    Log.Error(
                        string.Format("[{0}] Execute CommandText=\"{1}\"", ConnectionManager.ConnectionId, command.CommandText), e);
                    TraceParametersOnError(command);
                    throw e;
                }
                return result;
            }
   
        }

        /// <summary>
        /// Creates a batch command from an enumeration of commands and specific parameters.
        /// </summary>
        /// <param name="commands">The enumeration of commands.</param>
        /// <returns>A batch command containing the command texts and its parameters</returns>
        /// <remarks>A batch command is a single command that executes an enumeration of commands and combines their results.</remarks>
        public KeyValuePair<string, IEnumerable<CommandParameter>> CreateBatchCommand(
            IEnumerable<KeyValuePair<string, IEnumerable<CommandParameter>>> commands)
        {
            if (commands == null)
            {
                throw new ArgumentNullException("commands");
            }
            

            // Counting enumerates commands once more, and commands.First() enumerates it again. A
            // lazy sequence is therefore evaluated several times.
            int count = commands.Count();
            
            // Several statements are wrapped in the database-specific batch begin and end texts,
            // with a delimiter after each statement, including the last one. Parameters are
            // concatenated in statement order, so the slot numbers chosen by the callers stay
            // valid.
            if (count > 1)
            {
                string commandText =
                    this.DatabaseAttributes.BatchStatementBegin;
                List<CommandParameter> parameters = new List<CommandParameter>();
                
                foreach (KeyValuePair<string, IEnumerable<CommandParameter>> command in commands)
                {
                    commandText += command.Key;
                    commandText += this.DatabaseAttributes.BatchStatementsDelimiter;

                    parameters.AddMany(command.Value);
                }
                
                commandText += this.DatabaseAttributes.BatchStatementEnd;
                
                
                KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand =
                    new KeyValuePair<string, IEnumerable<CommandParameter>>(
                        commandText,
                        parameters);
                
                return batchCommand;
            }
            else if (count == 1)
            {
                // A single command is returned unchanged, without the batch wrapper.
                return commands.First();
            }
            else
            {
                // When there are no commands, the result is empty text with no parameters.
                return
                    new KeyValuePair<string,IEnumerable<CommandParameter>>(
                        String.Empty,
                        new List<CommandParameter>());
            }
        }

        /// <summary>
        /// Creates the value parameters that can be used by a command for the specified columns and values.
        /// </summary>
        /// <param name="columnValues">A collection of columns and values.</param>
        /// <param name="parameterOffset">An offset to apply to the parameters.</param>
        /// <returns>An enumeration of value parameters according the specified columns.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when columnValues is a null reference.</exception>
        public IEnumerable<CommandParameter> GetParametersFromColumnValues(IEnumerable<KeyValuePair<DataColumn, object>> columnValues, int parameterOffset)
        {
            if (columnValues == null)
            {
                throw new ArgumentNullException("columnValues");
            }
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }

            // Lazy: expressions and their offsets are created only when the result is enumerated,
            // and again on every enumeration.
            return GetParametersFromExpressions(GetExpressionsFromColumnValues(columnValues, parameterOffset));
        }
        
        /// <summary>
        /// Creates a sequence containing the value parameters that can be used by a command
        /// for the specified columns and values.
        /// </summary>
        /// <param name="columnValues">A collection of columns and values.</param>
        /// <param name="parameterOffset">An offset to apply to the parameters.</param>
        /// <returns>A sequence of sequences of value parameters according the specified columns.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when columnValues is a null reference.</exception>
        public IEnumerable<IEnumerable<CommandParameter>> GetParameterCollectionsFromColumnValues(IEnumerable<KeyValuePair<DataColumn, object>> columnValues, int parameterOffset)
        {
            if (columnValues == null)
            {
                throw new ArgumentNullException("columnValues");
            }
            if (parameterOffset < 0)
            {
                throw new ArgumentException();
            }

            List<KeyValuePair<DataColumn, object>> columnValueList = columnValues.ToList();
            // Tables are sorted master-first, and offsets advance by the number of values in each
            // table, giving one parameter group per INSERT from CreateInsertCommandTexts.
            IEnumerable<DataTable> tables = SortTables(columnValueList.Select(value => value.Key.Table).Distinct());
            
            foreach (DataTable table in tables)
            {
                List<KeyValuePair<DataColumn, object>> tableColumnValues = new List<KeyValuePair<DataColumn, object>>();
                
                foreach (KeyValuePair<DataColumn, object> value in columnValueList)
                {
                    if (value.Key.Table == table)
                    {
                        tableColumnValues.Add(value);
                    }
                }
                
                yield return GetParametersFromColumnValues(tableColumnValues, parameterOffset);
                parameterOffset += tableColumnValues.Count;
            }
        }
        
        /// <summary>
        /// Gets the connection metadata of the connection managed by this manager.
        /// </summary>
        /// <value>The connection metadata.</value>
        public ConnectionMetadata ConnectionMetadata
        {
            // Metadata is fetched from the provider on first access and then cached. When the
            // constructor received metadata directly, no provider is set and this path is never
            // taken.
            get
            {
                if (m_ConnectionMetadata == null)
                {
                    m_ConnectionMetadata = m_MetadataProvider.Metadata;
                }
                
                return m_ConnectionMetadata;
            }
        }

        /// <summary>
        /// Gets the database specific attributes of the connection managed by this manager.
        /// </summary>
        /// <value>The database attributes.</value>
        public DatabaseAttributes DatabaseAttributes
        {
            // This and the following properties read through ConnectionMetadata, so the first
            // access to any of them may query the provider.
            get
            {
                return this.ConnectionMetadata.DatabaseAttributes;
            }
        }
        
        /// <summary>
        /// Gets the database specific SQL syntax helper of the connection managed by this manager.
        /// </summary>
        /// <value>The SQL syntax helper.</value>
        public SqlSyntaxHelper SyntaxHelper
        {
            get
            {
                return this.ConnectionMetadata.SyntaxHelper;
            }
        }

        /// <summary>
        /// Gets the connection specific database type information.
        /// </summary>
        /// <value>The type information.</value>
        public DatabaseTypeInformation TypeInformation
        {
            get
            {
                return this.ConnectionMetadata.TypeInformation;
            }
        }

        /// <summary>
        /// Gets the database specific type converters of the connection managed by this manager.
        /// </summary>
        /// <value>The converters.</value>
        public CommandTypeConverters TypeConverters
        {
            get
            {
                return this.ConnectionMetadata.CommandTypeConverters;
            }
        }

        public Schema PresentDatabaseSchema
        {
            get
            {
                return this.ConnectionMetadata.PresentDatabaseSchema;
            }
        }

        /// <summary>
        /// Gets the connection manager.
        /// </summary>
        /// <value>The connection manager.</value>
        public ConnectionManager ConnectionManager
        {
            get
            {
                return m_ConnectionManager;
            }
        }

        public string DataVaultName
        {
            get { return ConnectionManager.DataVaultName; }
        }

        /// <summary>
        /// Checks if the specified result contains the specified column with a matching type.
        /// </summary>
        /// <param name="result">The result to check.</param>
        /// <param name="column">The column name. This name needs to be unique in the result. If the
        /// SQL query queries columns in multiple tables also contained in this result and there are columns
        /// with the same name in different tables, then the table names will need to be used.</param>
        /// <param name="columnType">The expected type of the column.</param>
        /// <exception cref="Chromeleon.Data.Common.DataAdapterException">Thrown when the result does not contain the specited
        /// column or the expected type.</exception>
        public static void CheckResultColumn(IDictionary<DataColumn, object> result, DataColumn column, Type columnType)
        {
            CheckResultColumn(result, column, columnType, false);
        }

        /// <summary>
        /// Checks if the specified result contains the specified column with a matching type.
        /// </summary>
        /// <param name="result">The result to check.</param>
        /// <param name="column">The column name. This name needs to be unique in the result. If the
        /// SQL query queries columns in multiple tables also contained in this result and there are columns
        /// with the same name in different tables, then the table names will need to be used.</param>
        /// <param name="columnType">The expected type of the column.</param>
        /// <param name="allowNull">True to allow nulls, false for not allowing.</param>
        /// <exception cref="Chromeleon.Data.Common.DataAdapterException">Thrown when the result does not contain the specited
        /// column or the expected type.</exception>
        public static void CheckResultColumn(
            IDictionary<DataColumn, object> result, DataColumn column, Type columnType, bool allowNull)
        {
            // A missing key always throws. A null value throws unless allowNull is true, and a
            // non-null value must be an instance of columnType.
            if (!result.ContainsKey(column))
            {
                throw new Chromeleon.Data.Common.DataAdapterException();
            }
            
            object value = result[column];
            
            if ((value == null && !allowNull) ||
                (value != null && !columnType.IsInstanceOfType(value)))
            {
                throw new Chromeleon.Data.Common.DataAdapterException();
            }
        }
        
        /// <summary>
        /// Format SQL parameter marker name for use in formatted statement.
        /// </summary>
        /// <param name="name">Name of the parameter marker.</param>
        /// <returns>A format parameter index that is always ordered the same for the same name for a statement instance.</returns>
        string FormatParameterMarker(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}",
                this.DatabaseAttributes.ParameterMarkerPrefix + name);
        }
 
        /// <summary>
        /// Gets the columns and values, that belong to a specific table, from the given collection.
        /// </summary>
        /// <param name="columnValues">The parameters.</param>
        /// <param name="table">The table to get the parameters for.</param>
        /// <returns>An enumeration containing the parameters that apply the specified table.</returns>
        private static IEnumerable<KeyValuePair<DataColumn, Object>> GetColumnValuesForTable(
            IEnumerable<KeyValuePair<DataColumn, Object>> columnValues,
            DataTable table)
        {
            return GetColumnValuesForTables(columnValues, new List<DataTable> { table });
        }

        /// <summary>
        /// Gets the columns and values, that belong to the specified tables, from the given collection.
        /// </summary>
        /// <param name="columnValues">The parameters.</param>
        /// <param name="tables">The tables to get the parameters for.</param>
        /// <returns>An enumeration containing the parameters that apply the specified tables.</returns>
        private static IEnumerable<KeyValuePair<DataColumn, Object>> GetColumnValuesForTables(
            IEnumerable<KeyValuePair<DataColumn, Object>> columnValues,
            ICollection<DataTable> tables)
        {
            IList<KeyValuePair<DataColumn, Object>> result =
                new List<KeyValuePair<DataColumn, Object>>();
            
            foreach (KeyValuePair<DataColumn, Object >columnValue in columnValues)
            {
                // Keeps the input order of the pairs, which sets the order of both columns and
                // slots in the statement built from them.
                if (tables.Contains(columnValue.Key.Table))
                {
                    result.Add(columnValue);
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Creates the "from" and "join" (using where clauses) text describing the relations
        /// between the tables of the specified columns.
        /// </summary>
        /// <param name="columns">The columns to retrieve the tables from.</param>
        /// <returns>A string pair containing the 'from' text in its first part and the 'join' text in its second part.</returns>
        private ValuePair<string> CreateTableAndJoinText(IEnumerable<JoinedTableColumn> columns)
        {
            // Builds a FROM clause in master-first order. The first table is the base. Each later
            // table with a foreign key to any table in the set is joined ON that key, and a table
            // with no such key is added after a comma.
            string fromText = string.Empty;
            string joinText = string.Empty;

            ICollection<JoinedTable> tables =
                GetTablesFromColumns(columns);

            // The unsorted set of tables that join conditions may refer to.
            List<DataTable> tablesAndColumns =
                new List<DataTable>(tables.Select(table => table.Table));
            
            tables = SortTables(tables);
            
            int rank = 0;
            
            foreach (JoinedTable joinedTable in tables)
            {
                DataTable table = joinedTable.Table;
                
                string join = GetJoinExpressionForTable(table, tablesAndColumns);

                // The base table must not reference other tables in the set, otherwise its join
                // condition would have no place to go.
                if (rank == 0)
                {
                    if (join.Length > 0)
                    {
                        throw new InvalidOperationException("Master table must not reference other table");
                    }
                    
                    fromText = SyntaxHelper.GetQualifiedTableName(table);
                }
                else if (join.Length > 0)
                {
                    string joinType;

                    // Any join type other than LeftOuterJoin is emitted as an inner JOIN.
                    switch (joinedTable.JoinType)
                    {
                        case TableJoinType.InnerJoin:
                            joinType = " JOIN ";
                            break;
                        case TableJoinType.LeftOuterJoin:
                            joinType = " LEFT OUTER JOIN ";
                            break;
                        default:
                            joinType = " JOIN ";
                            break;
                    }

                    fromText =
                        fromText +
                        joinType +
                        SyntaxHelper.GetQualifiedTableName(table) +
                        " ON " +
                        join;
                }
                else
                {
                    // A table with no usable foreign key to the others is listed with a comma,
                    // which joins it with every row of the preceding tables unless a restriction
                    // links them.
                    fromText =
                        fromText +
                        ", " +
                        SyntaxHelper.GetQualifiedTableName(table);
                }
                
                ++rank;
            }
            
            return new ValuePair<string>(fromText, joinText);
        }
        
        /// <summary>
        /// Gets the join text needed for the specified foreign key.
        /// </summary>
        /// <param name="foreignKey">The foreign key to create the text from.</param>
        /// <returns>The test expression.</returns>
        private string GetJoinExpressionFromForeignKey(ForeignKeyConstraint foreignKey)
        {
            // One equality per key column pair, joined with AND. Example: for a two-column key,
            // the result is (A.x = B.x) AND (A.y = B.y).
            string expression = String.Empty;

            for (int i = 0; i < foreignKey.Columns.Length; ++i)
            {
                if (expression != String.Empty)
                {
                    expression += " AND ";
                }
                
                expression +=
                    "(" +
                    SyntaxHelper.GetQualifiedColumnName(foreignKey.Columns[i]) +
                    " = " +
                    SyntaxHelper.GetQualifiedColumnName(foreignKey.RelatedColumns[i])+
                    ")";
            }
            
            return expression;
        }
        
        /// <summary>
        /// Gets the join text needed for the specified table.
        /// </summary>
        /// <param name="table">The table to create the text for.</param>
        /// <returns>The join expression.</returns>
        private string GetJoinExpressionForTable(DataTable table, ICollection<DataTable> tables)
        {
            string join = String.Empty;
            
            // Several foreign keys to tables in the set are all required, through AND.
            // Self-references are left out, so a table never joins to itself here.
            foreach (Constraint constraint in table.Constraints)
            {
                ForeignKeyConstraint foreignKey = constraint as ForeignKeyConstraint;
                
                if (foreignKey != null && tables.Contains(foreignKey.RelatedTable) &&
                    foreignKey.RelatedTable != table && UseForeignKeyForRelation(foreignKey))
                {
                    string reference = GetJoinExpressionFromForeignKey(foreignKey);
                    
                    if (join != String.Empty)
                    {
                        join += " AND ";
                    }
                    
                    join += "(" + reference + ")";
                }
            }
                
            return join;
        }

        /// <summary>
        /// Determines if a foreign key should be used to join tables.
        /// </summary>
        /// <param name="foreignKey">The foreign key to test.</param>
        /// <returns>True if the foreign key should be used for joining, false otherwise.</returns>
        private static bool UseForeignKeyForRelation(ForeignKeyConstraint foreignKey)
        {
            // Foreign keys that include the version parent column or the item order parent column
            // are never used for joins. The tables involved are then listed with a comma instead.
            bool include = true;
            
            foreach (DataColumn column in foreignKey.Columns)
            {
                if ((column == DatabaseSchema.VersionParentIdColumn) ||
                    (column == DatabaseSchema.ItemOrderParentIdColumn))
                {
                    include = false;
                    break;
                }
            }

            return include;
        }
        
        private static string CreateWhereText(IEnumerable<QueryExpression> restrictions)
        {
            string whereText = String.Empty;
            
            foreach (QueryExpression restriction in restrictions)
            {
                if (whereText != String.Empty)
                {
                    whereText += " AND ";
                }

                // Parentheses keep each restriction intact when it is combined with others using
                // AND.
                whereText += "(" + restriction.GetExpressionText() + ")";
            }
            
            return whereText;
        }
        
        /// <summary>
        /// Empty texts are skipped, and each non-empty text is wrapped in parentheses so that OR
        /// inside one text cannot bind across the AND.
        /// </summary>
        private static string JoinWhereTexts(params string[] texts)
        {
            string whereText = String.Empty;
            
            foreach (string text in texts)
            {
                if (text != String.Empty)
                {
                    if (whereText != String.Empty)
                    {
                        whereText += " AND ";
                    }

                    whereText += "(" + text + ")";
                }
            }

            if (whereText != String.Empty)
            {
                whereText = " WHERE " + whereText;
            }
            
            return whereText;
        }
        
        /// <summary>
        /// Adds the specified value parameters to the specified command.
        /// </summary>
        /// <param name="command">The command to add the parameters to.</param>
        /// <param name="parameters">The parameters ordered according their appearence in the command text.</param>
        private static void AddCommandParameters(IDbCommand command, IEnumerable<CommandParameter> parameters)
        {
            // Parameters are added in list order. This order is what the slot numbers in the
            // formatted text rely on.
            foreach (CommandParameter parameter in parameters)
            {
                IDbDataParameter commandParameter = parameter.CreateDataParameter(command);
                
                command.Parameters.Add(commandParameter);
            }
        }

        /// <summary>
        /// Replaces each {n} slot in the format with the marker built from the name of the n-th
        /// parameter. Because String.Format is used, literal braces in the query must be doubled,
        /// and a slot number with no matching parameter makes String.Format throw a
        /// FormatException.
        /// </summary>
        private string FormatStatement(string format, IEnumerable<CommandParameter> parameters)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            
            // Create a collection containing the parameter names of the statement in order of
            // first appearence.
            
            IList<string> parameterNames = new List<string>();
            // Names are taken in list order, including duplicates, so marker n always belongs to
            // parameter n. Example: for parameters named a and b, "{1} = {0}" becomes prefix+"b =
            // "+prefix+"a".
            parameterNames.AddMany(parameters.Select(param => param.Name));
            
            // Create an array of parameter markers using the names and ordering from above
            
            string[] markers = new string[parameterNames.Count];
                          
            int ordinal = 0;
            foreach (string name in parameterNames)
            {
                // The marker is the database's parameter prefix followed by the parameter name.
                markers[ordinal] = FormatParameterMarker(name);
                ++ordinal;
            }
            
            // Replace param markers and apply the order of the array
            
            return String.Format(format, markers);
        }
            
        private IEnumerable<QueryExpression> GetExpressionsFromColumns(IEnumerable<DataColumn> columns, int parameterOffset)
        {
            IDictionary<DataColumn, object> columnValues =
                new Dictionary<DataColumn, object>();
            
            // Columns are added as keys only. Their values are whatever AddManyKeys stores, and a
            // column listed twice cannot appear twice in the dictionary.
            columnValues.AddManyKeys(columns);
            
            return GetExpressionsFromColumnValues(columnValues, parameterOffset);
        }
        
        /// <summary>
        /// Lazy iterator. Each expression starts at the offset the previous one reported as next,
        /// so the slots are contiguous.
        /// </summary>
        private IEnumerable<QueryExpression> GetExpressionsFromColumnValues(IEnumerable<KeyValuePair<DataColumn, object>> columnValues, int parameterOffset)
        {
            foreach (KeyValuePair<DataColumn, Object> value in columnValues)
            {
                QueryExpression result =
                    new ColumnEqualsValueExpression(this.ConnectionMetadata, value.Key, value.Value, parameterOffset);
                
                parameterOffset = result.NextParameterOffset;

                yield return result;
            }
        }

        private static IEnumerable<CommandParameter> GetParametersFromExpressions(IEnumerable<QueryExpression> expressions)
        {
            foreach (QueryExpression expression in expressions)
            {
                foreach (CommandParameter parameter in expression.GetCommandParameters())
                {
                    yield return parameter;
                }
            }
        }

        /// <summary>
        /// Distinct tables in order of first appearance. Join types are not considered here.
        /// </summary>
        private static IEnumerable<DataTable> GetTablesFromColumns(IEnumerable<DataColumn> columns)
        {
            return columns.Select(column => column.Table).Distinct().ToList<DataTable>();
        }

        readonly ConnectionManager m_ConnectionManager;
        readonly IConnectionMetadataProvider m_MetadataProvider;
        ConnectionMetadata m_ConnectionMetadata;
    }
}
