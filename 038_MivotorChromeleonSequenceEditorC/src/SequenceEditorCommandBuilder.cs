/*
 * Builds the undoable change commands of the sequence editor, one static method per command id,
 * each tagged with CommandTarget naming that id. Every command carries a forward id, an inverse
 * id, a display name and an inverse name, and most use the same id in both directions. The list
 * and row commands get their undo name from GetUndoCommandName. The toggle builders go through
 * BoolValueCommand and return null when nothing changes, DeleteRows returns null for no data, and
 * the concentration-level builders throw on null data. Adding and removing a concentration level
 * are each other's inverse, while rename and set undo under their own id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.LogicUtil.Types;
using Resources = Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources;

namespace Mivotor.Chromeleon.SequenceEditorControl
{

    internal class SequenceEditorCommandBuilder
    {
        #region Public Methods and Operators

        /// <summary>
        /// Yields null when the value does not change; showing (true over false) is named with the
        /// first label and undone with the second.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ShowStatistics)]
        public static IChangeCommand BuildShowStatisticsCommand(bool newValue, bool oldValue)
        {
            return BoolValueCommand(SequenceEditorCommands.CommandId.ShowStatistics.ToString(), newValue, oldValue, "Show statistics", "Hide statistics");
        }

        /// <summary>
        /// SimpleCommand puts the bare id in every id and name slot, so these commands get no
        /// resource name or undo prefix.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.OptimizeHeights)]
        public static IChangeCommand BuildOptimizeHeightsCommand()
        {
            return SimpleCommand(SequenceEditorCommands.CommandId.OptimizeHeights.ToString());
        }

        [CommandTarget(SequenceEditorCommands.CommandId.Filtering)]
        public static IChangeCommand BuildFilteringCommand(bool newValue, bool oldValue)
        {
            return BoolValueCommand(SequenceEditorCommands.CommandId.Filtering.ToString(), newValue, oldValue, "Enable filtering", "Disable filtering");
        }

        /// <summary>
        /// Copy goes through SimpleCommand as well, unlike the clipboard delete and paste commands.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ClipboardCopy)]
        public static IChangeCommand BuildClipboardCopyCommand()
        {
            return SimpleCommand(SequenceEditorCommands.CommandId.ClipboardCopy.ToString());
        }

        /// <summary>
        /// Starts with an empty row-data list; the name comes from resources and the undo name gets
        /// the undo prefix.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ClipboardDelete)]
        public static IChangeCommand BuildClipboardDeleteCommand()
        {
            return GridDataChangeCommand(SequenceEditorCommands.CommandId.ClipboardDelete.ToString(), Resources.ClipboardDelete, new List<IdData<Guid, IList<RecordDataHelper>>>());
        }

        /// <summary>
        /// Null or empty data gives no command rather than an empty removal; otherwise the rows are
        /// wrapped in a Remove list operation that uses the same id in both directions.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.DeleteRows)]
        public static IChangeCommand BuildDeleteRowsCommand(List<IdData<int, IInjection>> data)
        {
            if (data == null || data.Count <= 0)
            {
                return null;
            }

            return new ModifyListCommand<List<IdData<int, IInjection>>>(SequenceEditorCommands.CommandId.DeleteRows.ToString(), SequenceEditorCommands.CommandId.DeleteRows.ToString(),
                Resources.DeleteRows, GetUndoCommandName(Resources.DeleteRows), data, ModifyListOperation.Remove);
        }

        /// <summary>
        /// Wraps the single row in a new list, so the command holds exactly one entry, which is
        /// null when rowData is null.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ChangeCellValue)]
        public static IChangeCommand BuildChangeCellValueCommand(IdData<Guid, IList<RecordDataHelper>> rowData)
        {
            var list = new List<IdData<Guid, IList<RecordDataHelper>>>();
            list.Add(rowData);
            return GridDataChangeCommand(SequenceEditorCommands.CommandId.ChangeCellValue.ToString(), Resources.ChangeCellValue, list);
        }

        /// <summary>
        /// Paste, like delete and fill column, starts with an empty row-data list.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ClipboardPaste)]
        public static IChangeCommand BuildClipboardPasteCommand()
        {
            return GridDataChangeCommand(SequenceEditorCommands.CommandId.ClipboardPaste.ToString(), Resources.ClipboardPaste, new List<IdData<Guid, IList<RecordDataHelper>>>());
        }

        [CommandTarget(SequenceEditorCommands.CommandId.FillColumn)]
        public static IChangeCommand BuildFillColumnCommand()
        {
            return GridDataChangeCommand(SequenceEditorCommands.CommandId.FillColumn.ToString(), Resources.FillColumn, new List<IdData<Guid, IList<RecordDataHelper>>>());
        }

        [CommandTarget(SequenceEditorCommands.CommandId.ClearFilters)]
        public static IChangeCommand BuildClearFiltersCommand()
        {
            return SimpleCommand(SequenceEditorCommands.CommandId.ClearFilters.ToString());
        }

        /// <summary>
        /// rowCounts goes in the slot where BoolValueCommand passes the new value, and atRowIndex
        /// goes in the old-value slot.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.AppendRow)]
        public static IChangeCommand BuildAppendRowCommand(int rowCounts, int atRowIndex)
        {
            string name = Resources.AppendRow;
            string commandId = SequenceEditorCommands.CommandId.AppendRow.ToString();
            return new ChangeCommand<int>(commandId, commandId, name, GetUndoCommandName(name), rowCounts, atRowIndex);
        }

        /// <summary>
        /// Same shape as the append command, with sourceIndex in the second value slot.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.InsertRows)]
        public static IChangeCommand BuildInsertRowsCommand(int rowCounts, int sourceIndex)
        {
            string name = Resources.InsertRows;
            string commandId = SequenceEditorCommands.CommandId.InsertRows.ToString();
            return new ChangeCommand<int>(commandId, commandId, name, GetUndoCommandName(name), rowCounts, sourceIndex);
        }


        [CommandTarget(SequenceEditorCommands.CommandId.OptimizeWidths)]
        public static IChangeCommand BuildOptimizeWidthsCommand()
        {
            return SimpleCommand(SequenceEditorCommands.CommandId.OptimizeWidths.ToString());
        }

        [CommandTarget(SequenceEditorCommands.CommandId.TableColumns)]
        public static IChangeCommand BuildTableColumnsCommand()
        {
            return SimpleCommand(SequenceEditorCommands.CommandId.TableColumns.ToString());
        }

        [CommandTarget(SequenceEditorCommands.CommandId.ShowGroupArea)]
        public static IChangeCommand BuildShowGroupAreaCommand(bool newValue, bool oldValue)
        {
            return BoolValueCommand(SequenceEditorCommands.CommandId.ShowGroupArea.ToString(), newValue, oldValue, "Show group area", "Hide group area");
        }

        /// <summary>
        /// Null data throws NullReferenceException with the text data. Undoing runs
        /// RemoveConcentrationLevel with the same data, and the second value slot stays null.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.AddConcentrationLevel)]
        public static IChangeCommand BuildAddConcentrationLevelCommand(ConcentrationLevelCommandValue data)
        {
            if (data == null)
            {
                throw new NullReferenceException("data");
            }
            IChangeCommand result = new ChangeCommand<ConcentrationLevelCommandValue>(SequenceEditorCommands.CommandId.AddConcentrationLevel.ToString(),
                SequenceEditorCommands.CommandId.RemoveConcentrationLevel.ToString(),
                Resources.AddConcentrationLevel,
                Resources.RemoveConcentrationLevel,
                data,
                null);
            return result;
        }

        /// <summary>
        /// Mirror of AddConcentrationLevel: undoing runs AddConcentrationLevel with the same data.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.RemoveConcentrationLevel)]
        public static IChangeCommand BuildRemoveConcentrationLevelCommand(ConcentrationLevelCommandValue data)
        {
            if (data == null)
            {
                throw new NullReferenceException("data");
            }
            IChangeCommand result = new ChangeCommand<ConcentrationLevelCommandValue>(SequenceEditorCommands.CommandId.RemoveConcentrationLevel.ToString(),
                SequenceEditorCommands.CommandId.AddConcentrationLevel.ToString(),
                Resources.RemoveConcentrationLevel,
                Resources.AddConcentrationLevel,
                data,
                null);
            return result;
        }

        /// <summary>
        /// Forward and inverse use the same id and resource name, with the same data and a null
        /// second value.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.RenameConcentrationLevel)]
        public static IChangeCommand BuildRenameConcentrationLevelCommand(ConcentrationLevelCommandValue data)
        {
            if (data == null)
            {
                throw new NullReferenceException("data");
            }
            IChangeCommand result = new ChangeCommand<ConcentrationLevelCommandValue>(SequenceEditorCommands.CommandId.RenameConcentrationLevel.ToString(),
                SequenceEditorCommands.CommandId.RenameConcentrationLevel.ToString(),
                Resources.RenameConcentrationLevel,
                Resources.RenameConcentrationLevel,
                data,
                null);
            return result;
        }

        /// <summary>
        /// Same pattern as rename, under SetConcentrationLevel.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.SetConcentrationLevel)]
        public static IChangeCommand BuildSetConcentrationLevelCommand(ConcentrationLevelCommandValue data)
        {
            if (data == null)
            {
                throw new NullReferenceException("data");
            }
            IChangeCommand result = new ChangeCommand<ConcentrationLevelCommandValue>(
                SequenceEditorCommands.CommandId.SetConcentrationLevel.ToString(),
                SequenceEditorCommands.CommandId.SetConcentrationLevel.ToString(),
                Resources.SetConcentrationLevel,
                Resources.SetConcentrationLevel,
                data,
                null);
            return result;
        }


        /// <summary>
        /// Joins Resources.Undo, a space and the name; a null name adds nothing after the space, so
        /// the result then ends in a space.
        /// </summary>
        public static string GetUndoCommandName(string name)
        {
            return Resources.Undo + " " + name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Equal values give null, so callers must handle a missing command. Because the values
        /// differ past that check, the inverse name is always the opposite label: newValue false
        /// and oldValue true give commandNameToFalse going forward and commandNameToTrue for undo.
        /// </summary>
        private static IChangeCommand BoolValueCommand(string commandId, bool newValue, bool oldValue, string commandNameToTrue, string commandNameToFalse)
        {
            if (oldValue == newValue)
            {
                return null;
            }

            string commandName = newValue ? commandNameToTrue : commandNameToFalse;
            string inverseCommandName = oldValue ? commandNameToTrue : commandNameToFalse;

            var result = new ChangeCommand<bool>(commandId, commandId, commandName, inverseCommandName, newValue, oldValue);
            return result;
        }

        /// <summary>
        /// The id fills the id, inverse id, name and inverse name slots.
        /// </summary>
        private static IChangeCommand SimpleCommand(string commandId)
        {
            return new SimpleChangeCommand(commandId, commandId, commandId, commandId);
        }

        /// <summary>
        /// The inverse id doubles as the inverse name, and the forward id as the name.
        /// </summary>
        private static IChangeCommand SimpleCommand(string commandId, string inverseCommandId)
        {
            return new SimpleChangeCommand(commandId, inverseCommandId, commandId, inverseCommandId);
        }

        /// <summary>
        /// Shared by the delete, paste, fill and cell-change commands: the same id is used in both
        /// directions, and the undo name is derived from name.
        /// </summary>
        private static GridDataChangeCommand GridDataChangeCommand(string commandId, string name, IList<IdData<Guid, IList<RecordDataHelper>>> list)
        {
            return new GridDataChangeCommand(commandId, commandId, name, GetUndoCommandName(name), list);
        }

        /// <summary>
        /// The comparison is case-sensitive under the current culture, and equal strings, including
        /// two nulls, give null. With description Rename, new value A and old value B, the command
        /// is named Rename: A and its inverse Rename: B.
        /// </summary>
        private static IChangeCommand StringValueCommand(string commandId, string newValue, string oldValue, string commandDescription)
        {
            if (string.Compare(newValue, oldValue, false, CultureInfo.CurrentCulture) == 0)
            {
                return null;
            }

            string commandName = commandDescription + ": " + newValue;
            string inverseCommandName = commandDescription + ": " + oldValue;

            var result = new ChangeCommand<string>(commandId, commandId, commandName, inverseCommandName, newValue, oldValue);
            return result;
        }

        #endregion
    }
}
