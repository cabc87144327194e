/*
 * Reads and writes transaction log records in the table described by DatabaseSchema. A list of
 * column bindings, built once in the constructor, maps each TransactionLogData property to its
 * columns. Load, Insert and UpdateDuration walk these bindings, filtered by statement type, to
 * turn objects into column-value dictionaries and back, and every multi-value query splits its
 * values into chunks to stay under the parameter limit. Import is the merging path: it reuses the
 * numbers of logs whose ids already exist, moves new logs off numbers already taken, inserts them,
 * and repeats the whole pass when an insert fails with a detectable conflict. Three static presets
 * describe fixed null, first and final transactions.
 */
using Mivotor.Chromeleon.Data.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Server
{
    //======================================
    // TransactionLogStorage class

    internal class TransactionLogStorage
    {
        //=====================================
        // Public section

        //-------------------------------------
        // Factory presets

        public static TransactionLogData NullTransaction { get; private set; }

        public static TransactionLogData FirstTransaction { get; private set; }

        public static TransactionLogData FinalTransaction { get; private set; }

        //-------------------------------------
        // Constructor(s)

        static TransactionLogStorage()
        {
            // All three presets belong to the null user, with empty computer and vault names and
            // zero duration. The null preset has number 0 and shares the first transaction's start
            // time.
            NullTransaction = new TransactionLogData()
            {
                Id = TransactionConstants.NullTransactionId,
                Number = 0L,
                ClientComputer = string.Empty,
                Comment = "NOTHING REALLY MATTERS.",
                DataVaultName = string.Empty,
                Duration = TimeSpan.Zero,
                StartTime = TransactionConstants.FirstTransactionTimestamp,
                UserId = IdentityStorage.NullUser.Id
            };

            FirstTransaction = new TransactionLogData()
            {
                Id = TransactionConstants.FirstTransactionId,
                Number = TransactionConstants.FirstTransactionNumber,
                ClientComputer = string.Empty,
                Comment = "LET THERE BE LIGHT.",
                DataVaultName = string.Empty,
                Duration = TimeSpan.Zero,
                StartTime = TransactionConstants.FirstTransactionTimestamp,
                UserId = IdentityStorage.NullUser.Id
            };

            FinalTransaction = new TransactionLogData()
            {
                Id = TransactionConstants.FinalTransactionId,
                Number = TransactionConstants.FinalTransactionNumber,
                ClientComputer = string.Empty,
                Comment = "THIS IS THE END MY FRIEND.",
                DataVaultName = string.Empty,
                Duration = TimeSpan.Zero,
                StartTime = TransactionConstants.FinalTransactionTimestamp,
                UserId = IdentityStorage.NullUser.Id
            };
        }

        /// <summary>
        /// Each binding pairs DatabaseSchema columns with a TransactionLogData property name. Load
        /// builds its select column list by walking this list in order.
        /// </summary>
        public TransactionLogStorage(CommandManager commandManager)
        {
            // Rejected up front because every method, and the ConnectionId property used for
            // timing, dereferences the manager.
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }

            CommandManager = commandManager;

            Bindings = new List<ColumnBinding>();
            Bindings.Add(new SimpleColumnBinding(DatabaseSchema.TransactionIdColumn, IdProperty));
            Bindings.Add(new SimpleColumnBinding(DatabaseSchema.TransactionNumberColumn, NumberProperty));
            Bindings.Add(new SimpleColumnBinding(DatabaseSchema.TransactionDataSourceNameColumn, DataVaultNameProperty));
            // This binding is handed three columns where every other binding gets one, so the
            // bindings name nine columns in all, the same figure as InsertParameterCount.
            Bindings.Add(new DateTimeOffsetBinding(DatabaseSchema.TransactionStartTimeColumn, DatabaseSchema.TransactionStartTimeLocalColumn, DatabaseSchema.TransactionTimeZoneOffsetColumn, StartTimeProperty));
            // Held in its own property as well as in the list so UpdateDuration can write just the
            // duration column.
            DurationBinding = new SimpleColumnBinding(DatabaseSchema.TransactionDurationColumn, DurationProperty);
            Bindings.Add(DurationBinding);
            Bindings.Add(new SimpleColumnBinding(DatabaseSchema.TransactionClientComputerColumn, ClientComputerProperty));
            Bindings.Add(new SimpleColumnBinding(DatabaseSchema.TransactionUserIdColumn, UserIdProperty));
            Bindings.Add(new SimpleColumnBinding(DatabaseSchema.TransactionCommentColumn, CommentProperty));
        }

        //-------------------------------------
        // Methods

        public IList<TransactionLogData> Load(IEnumerable<Guid> ids, Version schemaVersion)
        {
            // Ids are boxed to objects so both public overloads can share the private Load, which
            // builds an IN clause on the given column. Ids with no row produce no entry, and rows
            // come back in database order, not input order.
            return Load(DatabaseSchema.TransactionIdColumn, ids.Cast<Object>(), schemaVersion);
        }

        public IList<TransactionLogData> Load(IEnumerable<long> numbers, Version schemaVersion)
        {
            return Load(DatabaseSchema.TransactionNumberColumn, numbers.Cast<Object>(), schemaVersion);
        }

        public bool Exists(Guid id)
        {
            // Counts the rows matching the id supplied in the parameters below; any count above
            // zero means the transaction is stored.
            SelectExpression selectExpression = new SelectExpression(CommandManager.SyntaxHelper, "COUNT", "COUNT(1)", typeof(Int32), null);

            var parameters = new Dictionary<DataColumn, object>()
            {
                { DatabaseSchema.TransactionIdColumn, id }
            };

            int count = CommandManager.SelectScalar<int>(parameters, selectExpression);
            return count > 0;
        }

        public void Insert(ICollection<TransactionLogData> logs, Version schemaVersion)
        {
            // An empty collection does nothing at all, not even a performance-timer entry.
            if (logs.Count > 0)
            {
                // The batch size is (300 - 2) / 9 = 33 rows in integer division, so inserting 70
                // logs sends three batches of 33, 33 and 4 rows.
                using (PerformanceTimer timer = new PerformanceTimer("Insert", logs.Count, ConnectionId, PerformanceLog))
                {
                    // Keep each batch of insert commands below the database's parameter limit.
                    foreach (IEnumerable<TransactionLogData> chunk in logs.GetChunks((300 - 2) / InsertParameterCount))
                    {
                        // Build a chunk of insert commands
                        List<KeyValuePair<string, IEnumerable<CommandParameter>>> commands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                        // Running count of the parameters already used in this batch. It is passed
                        // to both the parameter builder and the command-text builder so each row's
                        // parameters get indices distinct from earlier rows; with nine values per
                        // row, the third row starts at 18.
                        int indexOffset = 0;
                        foreach (TransactionLogData log in chunk)
                        {
                            Dictionary<DataColumn, object> values = new Dictionary<DataColumn, object>();
                            foreach (ColumnBinding binding in Bindings)
                            {
                                // Only insert-capable bindings write values, and a single binding
                                // may add more than one column.
                                if ((binding.StatementTypes & StatementTypes.Insert) != 0)
                                {
                                    binding.ObjectToDataRow(log, values, schemaVersion);
                                }
                            }

                            // Convert from a dictionary to a list of key value pairs
                            List<KeyValuePair<DataColumn, object>> columnValues = new List<KeyValuePair<DataColumn, object>>();
                            columnValues.AddRange(values);

                            IEnumerable<CommandParameter> parameters = CommandManager.GetParametersFromColumnValues(columnValues, indexOffset);
                            string commandText = CommandManager.CreateInsertCommandText(values.Keys, indexOffset);
                            KeyValuePair<string, IEnumerable<CommandParameter>> command = new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters);

                            commands.Add(command);

                            indexOffset += values.Count;
                        }

                        // Execute the chunk of insert commands
                        KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand = CommandManager.CreateBatchCommand(commands);
                        // Each batch runs as one command; an exception here propagates to the
                        // caller, and Import relies on that to detect conflicts.
                        CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns, for every distinct source id, the number that log has in the database after the
        /// call: the stored number for logs already present, or the possibly raised number given to
        /// newly inserted ones.
        /// </summary>
        public IDictionary<Guid, Int64> Import(IEnumerable<TransactionLogData> logs, Version schemaVersion)
        {
            Dictionary<Guid, Int64> newLogNumbers = new Dictionary<Guid, Int64>();
            // Materialised once because the source is walked again on every retry pass.
            IList<TransactionLogData> sourceLogs = logs.ToList();
            foreach (TransactionLogData log in sourceLogs)
            {
                // -1 marks ids not yet resolved, and every pass overwrites each entry before an
                // insert is tried. The keys also serve as the id list for the existence query.
                newLogNumbers[log.Id] = -1L;
            }

            for (bool done = false; !done; )
            {
                // Re-queried on every pass, so logs that a failed attempt did in fact store are
                // now treated as existing and keep their stored numbers.
                IDictionary<Guid, Int64> existingLogsNumbers = GetLogNumbers(newLogNumbers.Keys);

                // Separate logs that already exist in the database from those that don't.
                List<TransactionLogData> newLogs = new List<TransactionLogData>();
                foreach (TransactionLogData log in sourceLogs)
                {
                    Int64 newNumber;
                    if (existingLogsNumbers.TryGetValue(log.Id, out newNumber))
                    {
                        // Log already exists in the database.
                        // Re-use its number.
                        newLogNumbers[log.Id] = newNumber;
                    }
                    else
                    {
                        // This is a new log.
                        // Make a copy of it, so we can modify its number (if needed) and
                        // keep the source logs unmodified.
                        newLogs.Add((TransactionLogData)log.Clone());
                    }
                }

                // The first round checks every new log's own number against the table.
                List<Int64> newLogNumbersList = newLogs.Select(log1 => log1.Number).ToList();

                // Check for number conflicts with existing logs and move conflicting numbers up.
                while (newLogNumbersList.Count > 0)
                {
                    // Each round asks which candidate numbers are taken, bumps only those logs by
                    // one, and checks just the bumped numbers again. A new log numbered 5 when 5
                    // and 6 are stored goes to 6, then to 7, and the loop stops once a round finds
                    // no stored match.
                    HashSet<Int64> conflictingNumbersHash = new HashSet<Int64>(GetExistingNumbers(newLogNumbersList));
                    newLogNumbersList.Clear();
                    foreach (TransactionLogData log in newLogs)
                    {
                        if (conflictingNumbersHash.Contains(log.Number))
                        {
                            log.Number++;
                            newLogNumbersList.Add(log.Number);
                        }
                    }
                }

                foreach (TransactionLogData log in newLogs)
                {
                    // New logs' final numbers go into the result before the insert is tried,
                    // alongside the reused numbers set above.
                    newLogNumbers[log.Id] = log.Number;
                }

                // When the insert fails, the pass is repeated with fresh lookups as long as any
                // new log's id or number now matches a stored row. Only when neither match turns
                // up is the exception rethrown.
                try
                {
                    Insert(newLogs, schemaVersion);
                    done = true;
                }
                catch
                {
                    // Insert failed.  Maybe transaction IDs or numbers, or both, conflict with existing ones.
                    // If there are 'IdConflicts', it will always be the proximate cause of the failure (if both
                    // kinds of mismatch exist, it's the proximate cause of at least one of them; the other may
                    // be an indirect result of splitting a transaction).
                    // If any 'NumberConflicts' exist, they MIGHT be the cause of the failure; however, this
                    // could also happen if the insertion succeeded on the server but the client dropped its
                    // connection to the server -- that would falsely look like a conflict.
                    // If neither conflict is found, then the error must have been something else.
                    if (GetLogNumbers(newLogs.Select(log => log.Id).ToList()).Count <= 0 &&
                        GetExistingNumbers(newLogs.Select(log => log.Number).ToList()).Count <= 0)
                    {
                        // Throw exception only if nothing is conclusive
                        throw;
                    }
                }
            }

            // An id that occurs more than once in the source appears only once here.
            return newLogNumbers;
        }

        /// <summary>
        /// Writes only the duration column of the row whose id equals log.Id; every other field of
        /// log is ignored.
        /// </summary>
        public void UpdateDuration(TransactionLogData log, Version schemaVersion)
        {
            Dictionary<DataColumn, object> whereValues = new Dictionary<DataColumn, object>();
            whereValues.Add(DatabaseSchema.TransactionIdColumn, log.Id);

            Dictionary<DataColumn, object> setValues = new Dictionary<DataColumn, object>();
            DurationBinding.ObjectToDataRow(log, setValues, schemaVersion);

            CommandManager.Update(setValues, whereValues, -1);
        }

        //=====================================
        // Private section

        //-------------------------------------
        // Properties

        private CommandManager CommandManager { get; set; }

        private List<ColumnBinding> Bindings { get; set; }

        private SimpleColumnBinding DurationBinding { get; set; }

        /// <summary>
        /// Identifies the connection in performance-timer entries.
        /// </summary>
        private string ConnectionId
        {
            get
            {
                return CommandManager.ConnectionManager.ConnectionId;
            }
        }

        private static ILog PerformanceLog
        {
            get
            {
                return s_PerformanceLog;
            }
        }

        //-------------------------------------
        // Methods

        private IList<TransactionLogData> Load(DataColumn selectColumn, IEnumerable<Object> values, Version schemaVersion)
        {
            // Collects rows from every chunk; when nothing matches, it is returned empty.
            List<TransactionLogData> logs = new List<TransactionLogData>();

            // Left empty, so no ordering is requested and row order is whatever the database
            // returns.
            List<OrderColumn> orderBy = new List<OrderColumn>();

            // Read data from the database table columns.
            IList<DataColumn> selectColumns = new List<DataColumn>();
            foreach (ColumnBinding binding in Bindings)
            {
                if ((binding.StatementTypes & StatementTypes.Select) != 0)
                {
                    foreach (DataColumn column in binding.GetColumns(schemaVersion))
                    {
                        // A binding may name columns that the given schema version does not use;
                        // those are skipped so the query never asks for them.
                        if (DatabaseSchema.IsUsedBySchema(column, schemaVersion))
                        {
                            selectColumns.Add(column);
                        }
                    }
                }
            }

            // Limit where clause to maximum number of parameters allowed by database
            foreach (IEnumerable<Object> chunk in values.GetChunks(300))
            {
                // Each chunk of at most 300 values becomes one IN query, so 650 ids issue three
                // selects of 300, 300 and 50.
                ColumnOperatorInExpression whereClause = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, selectColumn, "IN", chunk, 0);
                foreach (IDictionary<DataColumn, object> values1 in CommandManager.Select(new[] { whereClause }, selectColumns, orderBy))
                {
                    // Convert from data row format to a business object
                    var log = new TransactionLogData();
                    foreach (ColumnBinding binding in Bindings)
                    {
                        if ((binding.StatementTypes & StatementTypes.Select) != 0)
                        {
                            // The same select-capable bindings that chose the columns now copy the
                            // row's values back into the new object.
                            binding.DataRowToObject(values1, log);
                        }
                    }
                    logs.Add(log);
                }
            }

            return logs;
        }

        private IDictionary<Guid, Int64> GetLogNumbers(ICollection<Guid> ids)
        {
            Dictionary<Guid, Int64> logNumbers = new Dictionary<Guid, Int64>();
            // An empty input returns an empty map without querying the database.
            if (ids.Count > 0)
            {
                using (PerformanceTimer timer = new PerformanceTimer("GetLogNumbers", ids.Count, ConnectionId, PerformanceLog))
                {
                    foreach (IEnumerable<Guid> idsChunk in ids.GetChunks(300))
                    {
                        ColumnOperatorInExpression whereClause = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.TransactionIdColumn, "IN", idsChunk.Cast<Object>(), 0);
                        var selectColumns = new List<DataColumn>() { DatabaseSchema.TransactionIdColumn, DatabaseSchema.TransactionNumberColumn };
                        foreach (IDictionary<DataColumn, object> values in CommandManager.Select(new[] { whereClause }, selectColumns, new OrderColumn[0]))
                        {
                            CommandManager.CheckResultColumn(values, DatabaseSchema.TransactionIdColumn, typeof(Guid));
                            CommandManager.CheckResultColumn(values, DatabaseSchema.TransactionNumberColumn, typeof(Int64));

                            Guid id = (Guid)values[DatabaseSchema.TransactionIdColumn];
                            Int64 number = (Int64)values[DatabaseSchema.TransactionNumberColumn];

                            // Only ids found in the table get entries, so a missing key means the
                            // id is not stored; Import depends on this.
                            logNumbers[id] = number;
                        }
                    }
                }
            }
            return logNumbers;
        }

        private IList<Int64> GetExistingNumbers(ICollection<Int64> numbers)
        {
            List<Int64> existingNumbers = new List<Int64>();
            if (numbers.Count > 0)
            {
                using (PerformanceTimer timer = new PerformanceTimer("GetExistingNumbers", numbers.Count, ConnectionId, PerformanceLog))
                {
                    foreach (IEnumerable<Int64> numbersChunk in numbers.GetChunks(300))
                    {
                        ColumnOperatorInExpression whereClause = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.TransactionNumberColumn, "IN", numbersChunk.Cast<Object>(), 0);
                        // Only numbers found in the table are added, so an empty result means none
                        // of the given numbers is taken.
                        existingNumbers.AddRange(CommandManager.SelectVector<Int64>(new[] { whereClause }, DatabaseSchema.TransactionNumberColumn, new OrderColumn[0]));
                    }
                }
            }
            return existingNumbers;
        }

        /// <summary>
        /// Shared performance logger passed to every PerformanceTimer in this class.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(TransactionLogStorage)));
        private const string IdProperty = "Id";
        private const string NumberProperty = "Number";
        private const string UserIdProperty = "UserId";
        private const string StartTimeProperty = "StartTime";
        /// <summary>
        /// The duration binding targets this property name rather than a property called Duration.
        /// </summary>
        private const string DurationProperty = "DurationTotalSeconds";
        private const string CommentProperty = "Comment";
        private const string DataVaultNameProperty = "DataVaultName";
        private const string ClientComputerProperty = "ClientComputer";
        /// <summary>
        /// Parameters per inserted row, used to size the insert batches.
        /// </summary>
        private const Int32 InsertParameterCount = 9;
    }
}
