/*
 * Writes and deletes calibration settings keyed by processing method version id, sending many
 * single-row commands as one batch. Insert builds each row's insert text and parameters from a
 * running parameter index. It flushes a batch before the next row would pass 300 parameters, and
 * it times the whole insert against a static performance log. Delete issues one delete command per
 * version id and batches them per chunk of ids. The copied-id columns are written only from schema
 * VersionOracleCompatible onward.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using log4net;

using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
    internal class CalibrationStorage
    {
        public CalibrationStorage(CommandManager commandManager)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");

            // Every command this class builds or runs goes through this manager, and ConnectionId
            // is read from its connection manager.
            CommandManager = commandManager;
        }


        public void Insert(IDictionary<Guid, IList<CalibrationSettingTransferData>> settings, Version schemaVersion)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            // The row count is the total number of settings across all version ids and is passed
            // only to the performance timer. An empty dictionary gives 0, and no command is
            // executed.
            var rowCount = settings.Sum(pair => pair.Value.Count);
            using (var perfMeter = new PerformanceTimer("Insert", rowCount, ConnectionId, PerformanceLog))
            {
                // Create the initial list of columns. Add the optional columns a bit later.
                var columns = new List<DataColumn>();
                columns.Add(DatabaseSchema.CalibrationSettingProcessingMethodIdColumn);
                columns.Add(DatabaseSchema.CalibrationSettingInjectionIdColumn);
                columns.Add(DatabaseSchema.CalibrationSettingDisabledComponentIdColumn);
                // Keep this list in step with rowValues below: both use the same schema test and
                // the same column order, and both number their parameters from the same
                // parameterIndex.
                if (schemaVersion >= SchemaVersions.VersionOracleCompatible)
                {
                    columns.Add(DatabaseSchema.CalibrationSettingInjectionCopiedIdColumn);
                    columns.Add(DatabaseSchema.CalibrationSettingDisabledComponentCopiedIdColumn);
                }
                columns.Add(DatabaseSchema.CalibrationSettingDisabledChannelColumn);

                var parameterIndex = 0;
                var queriesWithParameters = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
                foreach (var pair in settings)
                {
                    var versionId = pair.Key;
                    foreach (var setting in pair.Value)
                    {
                        var rowValues = new List<KeyValuePair<DataColumn, object>>();
                        rowValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CalibrationSettingProcessingMethodIdColumn, versionId));
                        rowValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CalibrationSettingInjectionIdColumn, setting.RelativeInjectionId));
                        rowValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CalibrationSettingDisabledComponentIdColumn, setting.RelativeDisabledComponentId));
                        if (schemaVersion >= SchemaVersions.VersionOracleCompatible)
                        {
                            rowValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CalibrationSettingInjectionCopiedIdColumn, setting.CopiedInjectionId));
                            rowValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CalibrationSettingDisabledComponentCopiedIdColumn, setting.CopiedDisabledComponentId));
                        }

                        var disabledChannel = setting.DisabledChannel;
                        // Only the local copy changes; the setting object still holds "?".
                        if (disabledChannel == "?" && schemaVersion < SchemaVersions.VersionOracleCompatible)
                        {
                            //? can only be used if we have the new table definition.
                            //For older/non-upgraded database we must use "".
                            disabledChannel = "";
                        }
                        rowValues.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.CalibrationSettingDisabledChannelColumn, disabledChannel));

                        // The command text and its parameters both start at parameterIndex, so the
                        // rows in one batch get distinct parameter numbers.
                        var commandText = CommandManager.CreateInsertCommandText(columns, parameterIndex);
                        var parameters  = CommandManager.GetParametersFromColumnValues(rowValues, parameterIndex);

                        queriesWithParameters.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters));
                        
                        parameterIndex += columns.Count;                        
                        // Flushes before the next row would exceed 300 parameters. With 6 columns,
                        // parameterIndex reaches 300 after 50 rows, and 300 + 6 > 300 triggers the
                        // flush, so each batch holds 50 rows. With 4 columns each batch holds 75
                        // rows. The index then restarts at 0.
                        if (parameterIndex + columns.Count > 300)
                        {
                            var batchCommand = CommandManager.CreateBatchCommand(queriesWithParameters);
                            CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                            parameterIndex = 0;
                            queriesWithParameters.Clear();
                        }
                    }
                }

                // Sends the rows left over after the last full batch.
                if (queriesWithParameters.Count > 0)
                {
                    var batchCommand = CommandManager.CreateBatchCommand(queriesWithParameters);
                    CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                }
            }
        }


        public void Delete(IEnumerable<Guid> versionIds)
        {
            // Each id adds one parameter, so a chunk of 300 ids gives a batch of 300 single-id
            // delete commands with indices 0 to 299. The index restarts at 0 for every chunk.
            var chunkSize = 300;
            var versionIdColumn = DatabaseSchema.CalibrationSettingProcessingMethodIdColumn;

            foreach (var idChunk in ChunkEnumerator.GetChunks(versionIds, chunkSize))
            {
                var queriesWithParameters = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                // Each command deletes all calibration settings for one method:
                var parameterIndex = 0;
                foreach (var id in idChunk)
                {
                    var expression = new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, versionIdColumn, id, parameterIndex);
                    var commandText = CommandManager.CreateDeleteCommandText(versionIdColumn.Table, new[] { expression });
                    var commandParameters = expression.GetCommandParameters();

                    queriesWithParameters.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, commandParameters));
                    parameterIndex++;
                }

                // Each chunk is executed before the next chunk is built, so if a later chunk
                // fails, the deletes for earlier chunks have already been executed.
                var batchCommand = CommandManager.CreateBatchCommand(queriesWithParameters);
                CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
            }
        }


        CommandManager CommandManager
        {
            get;
            set;
        }


        string ConnectionId
        {
            get { return CommandManager.ConnectionManager.ConnectionId; }
        }


        static ILog PerformanceLog
        {
            get { return s_PerformanceLog; }
        }


        /// <summary>
        /// There is one logger for this type, shared by all instances, and its name comes from
        /// LogNames.PerformanceName.
        /// </summary>
        static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof (CalibrationStorage)));
    }
}
