/*
 * Adds container-level columns to the data item storage: a Locked flag that is read and updated
 * through the column bindings, and a path that is written explicitly. InsertContainerData creates
 * the container row with its id, lock state and path, and UpdatePath later rewrites only the path.
 * The path column is added to the item columns only for delete statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    internal abstract class ContainerStorage : DataItemStorage
    {
        protected ContainerStorage(CommandManager commandManager, GeneralStorages commonStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
            : base(commandManager, commonStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // Locked is bound only for Select and Update statements, so inserts do not pick it up
            // from the bindings and InsertContainerData supplies it by hand.
            ItemColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ContainerLockedColumn, "Locked", StatementTypes.Select | StatementTypes.Update));
        }

        protected override IEnumerable<DataColumn> GetItemColumns(StatementTypes statementType, System.Version schemaVersion)
        {
            foreach (var column in base.GetItemColumns(statementType, schemaVersion))
            {
                yield return column;
            }

            // The path column joins the item columns only for Delete statements. Every other
            // statement type gets just the base columns.
            if (statementType == StatementTypes.Delete)
            {
                yield return DatabaseSchema.ContainerPathColumn;
            }
        }

        protected void InsertContainerData(LockableItemTransferData item, string path)
        {
            using (var timer = new PerformanceTimer($"{nameof(InsertContainerData)}", 1, ConnectionId, PerformanceLog))
            {
                IDictionary<DataColumn, object> insertCommandValues = new Dictionary<DataColumn, object>();
                insertCommandValues.Add(DatabaseSchema.ContainerIdColumn, item.Id);

                insertCommandValues.Add(DatabaseSchema.ContainerLockedColumn, item.Locked);
                insertCommandValues.Add(DatabaseSchema.ContainerPathColumn, path);

                var insertParameterValues = new List<KeyValuePair<DataColumn, object>>();
                insertParameterValues.AddRange(insertCommandValues);

                // The parameters and the command text are built from the same dictionary entries
                // with the same index 0, which keeps the column sets of the two in step.
                var parameters = CommandManager.GetParametersFromColumnValues(insertParameterValues, 0);

                var sql = CommandManager.CreateInsertCommandText(insertCommandValues.Keys, 0);

                CommandManager.Execute(sql, parameters);
            }
        }

        protected void UpdatePath(Guid id, string path)
        {
            // Matches the row by container id and sets only the path column, leaving Locked and
            // all other columns unchanged.
            IDictionary<DataColumn, object> whereValues = new Dictionary<DataColumn, object>();
            whereValues.Add(DatabaseSchema.ContainerIdColumn, id);

            IDictionary<DataColumn, object> setValues = new Dictionary<DataColumn, object>();
            setValues.Add(DatabaseSchema.ContainerPathColumn, path);

            CommandManager.Update(setValues, whereValues);
        }
    }
}
