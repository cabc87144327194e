/*
 * Static handlers, each tied by a CommandTarget attribute to one sequence-editor command id, carry
 * out view, grid-editing and concentration-level commands against the editor that the command
 * target returns from QueryStatus. Each handler throws on a null target, looks up the editor and
 * does nothing if none is returned. Handlers that change data follow one pattern: for a fresh
 * action they perform the change and then pass the command to the editor's UndoRedo, while for a
 * command being replayed they only apply the data the command carries and record nothing. The
 * class keeps no state of its own, so handlers can be called in any order.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.LogicUtil.Types;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal class SequenceEditorCommandExecutor
    {
        /// <summary>
        /// Toggles the summary display. The state comes from the command's bool value, so a command
        /// that is not a ChangeCommand&lt;bool&gt; changes nothing.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ShowStatistics)]
        public static void ExecuteShowStatisticsCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);
            bool value;

            if ((sequenceEditor != null) && TryGetCommandValue(command, out value))
            {
                sequenceEditor.ShowHideSummaries(value);
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.OptimizeHeights)]
        public static void ExecuteOptimizeHeightsCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                sequenceEditor.OptimizeRowHeights();
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.ClearFilters)]
        public static void ExecuteClearFiltersCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                sequenceEditor.ClearFilters();
            }
        }

        /// <summary>
        /// While UndoRedoInProgress is false, this deletes from the grid and records the command.
        /// While it is true, the deletion is not run again; ChangeGridData applies the cell data
        /// stored in the command, and nothing is recorded.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ClipboardDelete)]
        public static void ExecuteClipboardDeleteCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                if (!sequenceEditor.UndoRedo.UndoRedoInProgress)
                {
                    sequenceEditor.ClipboardDelete(command);
                    HandleUndoRedo(commandTarget, command);
                }
                else
                {
                    sequenceEditor.ChangeGridData(command);
                }
            }
        }

        /// <summary>
        /// Copying reads the grid rather than the editor and changes no data, so nothing is added
        /// to UndoRedo.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ClipboardCopy)]
        public static void ExecuteClipboardCopyCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var grid = GetSequenceEditorGrid(commandTarget);

            if (grid != null)
            {
                grid.TableModel.CutPaste.Copy();
            }
        }

        /// <summary>
        /// A fresh paste runs only when CheckCanPaste allows it. It is recorded only when OnPaste
        /// returns true, so a cancelled or failed paste leaves no undo entry.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ClipboardPaste)]
        public static void ExecuteClipboardPasteCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                if (!sequenceEditor.UndoRedo.UndoRedoInProgress)
                {
                    if (sequenceEditor.CheckCanPaste())
                    {
                        // The same range list is used for both snapshots below, so the values
                        // before and after describe the same cells.
                        var rangeInfoList = sequenceEditor.GetRangeInfoList(command.CommandId);

                        // Cell values are captured before the paste, and modified values after it,
                        // so the recorded command holds both. Because command is passed by ref,
                        // GetPasteInfo may replace it, and the replaced object is the one
                        // recorded.
                        sequenceEditor.GetPasteInfo(ref command, rangeInfoList, RecordDataHelper.ValueType.OriginalValue);

                        if (sequenceEditor.OnPaste())
                        {
                            sequenceEditor.GetPasteInfo(ref command, rangeInfoList, RecordDataHelper.ValueType.ModifiedValue);
                            HandleUndoRedo(commandTarget, command);
                        }
                    }
                }
                else
                {
                    // On replay, the command's runtime type chooses the path: a row-level paste
                    // goes to UpdateList and a cell-level paste to ChangeGridData. Any other
                    // command type is ignored.
                    var pasteChangeCommand = command as PasteChangeCommand<IInjection>;

                    if (pasteChangeCommand != null)
                    {
                        sequenceEditor.UpdateList(command);
                    }
                    else if (command is GridDataChangeCommand)
                    {
                        sequenceEditor.ChangeGridData(command);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the paste and fill handlers, this runs DeleteRows and records the command whether
        /// or not UndoRedoInProgress is set.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.DeleteRows)]
        public static void ExecuteDeleteRowsCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                sequenceEditor.DeleteRows(command);
                HandleUndoRedo(commandTarget, command);
            }
        }

        /// <summary>
        /// This is the only handler that also rejects a null command before using it.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ChangeCellValue)]
        public static void ExecuteChangeCellValue(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                sequenceEditor.ChangeGridData(command);
                HandleUndoRedo(commandTarget, command);
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.FillColumn)]
        public static void ExecuteFillColumnCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                // The grouping check comes before the replay check. While the group drop area is
                // shown, even a replayed fill is refused with the message box, and the grid is
                // left unchanged.
                if (!sequenceEditor.ShowGroupDropArea)
                {
                    if (!sequenceEditor.UndoRedo.UndoRedoInProgress)
                    {
                        // The values of the selected cells are collected before and after
                        // FillColumn, using the same range list, so the recorded command holds
                        // both states. Recording happens only when FillColumn returns true.
                        var rangeInfoList = sequenceEditor.GetRangeInfoList(command.CommandId);

                        sequenceEditor.CollectSelectedCellsValues(command, rangeInfoList, RecordDataHelper.ValueType.OriginalValue);

                        if (sequenceEditor.FillColumn())
                        {
                            sequenceEditor.CollectSelectedCellsValues(command, rangeInfoList, RecordDataHelper.ValueType.ModifiedValue);
                            HandleUndoRedo(commandTarget, command);
                        }
                    }
                    else
                    {
                        sequenceEditor.ChangeGridData(command);
                    }
                }
                else
                {
                    MessageBox.Show(sequenceEditor.FindForm(), Resources.CannotFillWhenGrouped,
                        Application.ProductName, MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 0);
                }
            }
        }

        /// <summary>
        /// Sets ShowFilterBar from the command's bool value. For example, a
        /// ChangeCommand&lt;bool&gt; whose Value is false hides the filter bar, and any other
        /// command type is ignored.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.Filtering)]
        public static void ExecuteFilteringCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);
            bool value;

            if ((sequenceEditor != null) && TryGetCommandValue(command, out value))
            {
                sequenceEditor.ShowFilterBar = value;
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.InsertRows)]
        public static void ExecuteInsertRowsCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            // Only a ChangeCommand<int> is handled; Value and InverseValue are passed to
            // InsertRows.
            var insertRowsCommand = command as ChangeCommand<int>;
            var sequenceEditor = GetSequenceEditor(commandTarget);

            if ((sequenceEditor != null) && (insertRowsCommand != null))
            {
                // The description tells the two cases apart. A command whose description equals
                // the InsertRows resource text inserts rows and is recorded. Any other description
                // is treated as the reverse step and goes to UndoInsertRows without being
                // recorded.
                if (command.Description == Resources.InsertRows)
                {
                    sequenceEditor.InsertRows(insertRowsCommand.Value, insertRowsCommand.InverseValue);
                    HandleUndoRedo(commandTarget, command);
                }
                else
                {
                    sequenceEditor.UndoInsertRows(command);
                }
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.AppendRow)]
        public static void ExecuteAppendRowCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            // Like InsertRows, this requires a ChangeCommand<int>, although AppendInjection does
            // not read its value.
            var insertRowsCommand = command as ChangeCommand<int>;
            var sequenceEditor = GetSequenceEditor(commandTarget);

            if ((sequenceEditor != null) && (insertRowsCommand != null))
            {
                // A matching description appends one injection and records the command. Otherwise
                // the append is reversed through the same UndoInsertRows path used for inserted
                // rows.
                if (command.Description == Resources.AppendRow)
                {
                    sequenceEditor.AppendInjection();
                    HandleUndoRedo(commandTarget, command);
                }
                else
                {
                    sequenceEditor.UndoInsertRows(command);
                }
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.OptimizeWidths)]
        public static void ExecuteOptimizeWidthsCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                sequenceEditor.OptimizeColumnWidths();
            }
        }

        /// <summary>
        /// Sets ShowGroupDropArea from the command's bool value. While it is true,
        /// ExecuteFillColumnCommand refuses to fill.
        /// </summary>
        [CommandTarget(SequenceEditorCommands.CommandId.ShowGroupArea)]
        public static void ExecuteShowGroupAreaCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);
            bool value;

            if ((sequenceEditor != null) && TryGetCommandValue(command, out value))
            {
                sequenceEditor.ShowGroupDropArea = value;
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.TableColumns)]
        public static void ExecuteTableColumnsCommand(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor != null)
            {
                sequenceEditor.ShowColumnManager();
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.AddConcentrationLevel)]
        public static void ExecuteAddConcentrationLevel(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            // A ChangeCommand<ConcentrationLevelUndoRedoCommandValue> marks a replayed command;
            // anything else is cast to ChangeCommand<ConcentrationLevelCommandValue>. A command of
            // neither type makes the hard cast throw InvalidCastException.
            var undoRedoCommand = command as ChangeCommand<ConcentrationLevelUndoRedoCommandValue>;
            var concLevelValue = (undoRedoCommand?.Value)
                                 ?? ((ChangeCommand<ConcentrationLevelCommandValue>)command).Value;

            // The concrete collection type is needed for the Add overloads below. If the injection
            // has no processing method or components, or the collection is another implementation,
            // the handler returns without doing anything.
            var concentrationLevels = GetConcentrationLevels(concLevelValue.Injection) as ConcentrationLevelCollection;

            if (concentrationLevels == null)
            {
                return;
            }

            if (undoRedoCommand == null)
            {
                // On a fresh add, NewName serves as both names, and the mapping name comes from
                // the created field. The undo entry uses that mapping name, with
                // RemoveConcentrationLevel as the reverse id and one value for both directions.
                // This path does not change the injection's own concentration level.
                var customField = concentrationLevels.Add(concLevelValue.NewName, concLevelValue.NewName);
                var sequenceEditor = GetSequenceEditor(commandTarget);
                if (sequenceEditor != null)
                {
                    var value = new ConcentrationLevelUndoRedoCommandValue(
                        concLevelValue.Injection,
                        customField.MappingName, concLevelValue.Name, concLevelValue.NewName);

                    var undoRedo = new ChangeCommand<ConcentrationLevelUndoRedoCommandValue>(
                        SequenceEditorCommands.CommandId.AddConcentrationLevel.ToString(),
                        SequenceEditorCommands.CommandId.RemoveConcentrationLevel.ToString(),
                        command.Description, command.UndoDescription, value, value);

                    sequenceEditor.UndoRedo.AddCommand(undoRedo, commandTarget);
                }
            }
            else
            {
                // On replay the level is re-created under the stored mapping name unless it
                // already exists, so replaying twice does not add a duplicate. The injection is
                // then pointed at the re-created level's short name.
                if (concentrationLevels.Contains(concLevelValue.MappingName))
                {
                    return;
                }

                var customField = concentrationLevels.Add(concLevelValue.MappingName,
                    concLevelValue.NewName, concLevelValue.NewName);

                concLevelValue.Injection.ConcentrationLevel.Value = customField.ShortName;
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.RemoveConcentrationLevel)]
        public static void ExecuteRemoveConcentrationLevel(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var undoRedoCommand = command as ChangeCommand<ConcentrationLevelUndoRedoCommandValue>;
            var concLevelValue = (undoRedoCommand?.Value)
                                 ?? ((ChangeCommand<ConcentrationLevelCommandValue>)command).Value;

            // The interface result is enough here, because only Remove and GetByShortName are
            // used.
            var concentrationLevels = GetConcentrationLevels(concLevelValue.Injection);

            if (concentrationLevels == null)
            {
                return;
            }

            // If the mapping name was not in the collection, the handler stops before touching the
            // injection or recording anything.
            bool isConcentrationLevelOfInjection = concentrationLevels.Remove(concLevelValue.MappingName);

            if (!isConcentrationLevelOfInjection)
            {
                return;
            }

            // The injection keeps Name as its level only if some remaining level still has that
            // short name; otherwise it is cleared to null.
            if (concentrationLevels.GetByShortName(concLevelValue.Name) != null)
            {
                concLevelValue.Injection.ConcentrationLevel.Value = concLevelValue.Name;
            }
            else
            {
                concLevelValue.Injection.ConcentrationLevel.Value = null;
            }

            if (undoRedoCommand == null)
            {
                var sequenceEditor = GetSequenceEditor(commandTarget);
                if (sequenceEditor != null)
                {
                    // Name is stored as both the old and the new name. For example, removing
                    // mapping M named L1 records (M, L1, L1). The reverse AddConcentrationLevel
                    // replay then finds M absent and re-adds it with both names set to L1.
                    var value = new ConcentrationLevelUndoRedoCommandValue(concLevelValue.Injection,
                        concLevelValue.MappingName, concLevelValue.Name, concLevelValue.Name);

                    var undoRedo = new ChangeCommand<ConcentrationLevelUndoRedoCommandValue>(
                        SequenceEditorCommands.CommandId.RemoveConcentrationLevel.ToString(),
                        SequenceEditorCommands.CommandId.AddConcentrationLevel.ToString(),
                        command.Description, command.UndoDescription, value, value);

                    sequenceEditor.UndoRedo.AddCommand(undoRedo, commandTarget);
                }
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.RenameConcentrationLevel)]
        public static void ExecuteRenameConcentrationLevel(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var undoRedoCommand = command as ChangeCommand<ConcentrationLevelUndoRedoCommandValue>;
            var concLevelValue = (undoRedoCommand?.Value)
                                 ?? ((ChangeCommand<ConcentrationLevelCommandValue>)command).Value;

            var concentrationLevels = GetConcentrationLevels(concLevelValue.Injection);

            if (concentrationLevels == null)
            {
                return;
            }

            // Both checks must pass: the mapping name must exist, and its entry must be a
            // ConcentrationLevel. Otherwise nothing is renamed or recorded.
            if (!concentrationLevels.Contains(concLevelValue.MappingName))
            {
                return;
            }

            if (!(concentrationLevels[concLevelValue.MappingName] is ConcentrationLevel concentrationLevel))
            {
                return;
            }

            // Every injection of the sequence is handed to Rename, not just the one in the
            // command.
            var allInjections = concLevelValue.Injection.Sequence.Injections;

            concentrationLevels.Rename(allInjections, concentrationLevel, concLevelValue.Name,
                concLevelValue.NewName);

            if (undoRedoCommand == null)
            {
                var sequenceEditor = GetSequenceEditor(commandTarget);
                if (sequenceEditor != null)
                {
                    // The same command id is used in both directions. The second value swaps the
                    // names: for a rename from A to B, value holds (A, B) and previousValue holds
                    // (B, A). A replay given previousValue therefore renames B back to A.
                    var value = new ConcentrationLevelUndoRedoCommandValue(concLevelValue.Injection,
                        concLevelValue.MappingName, concLevelValue.Name, concLevelValue.NewName);

                    var previousValue = new ConcentrationLevelUndoRedoCommandValue(concLevelValue.Injection,
                        concLevelValue.MappingName, concLevelValue.NewName, concLevelValue.Name);

                    var undoRedo = new ChangeCommand<ConcentrationLevelUndoRedoCommandValue>(
                        SequenceEditorCommands.CommandId.RenameConcentrationLevel.ToString(),
                        SequenceEditorCommands.CommandId.RenameConcentrationLevel.ToString(),
                        command.Description, command.UndoDescription, value, previousValue);

                    sequenceEditor.UndoRedo.AddCommand(undoRedo, commandTarget);
                }
            }
        }

        [CommandTarget(SequenceEditorCommands.CommandId.SetConcentrationLevel)]
        public static void ExecuteSetConcentrationLevel(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            if (commandTarget == null)
            {
                throw new ArgumentNullException("commandTarget");
            }

            var undoRedoCommand = command as ChangeCommand<ConcentrationLevelUndoRedoCommandValue>;
            var concLevelValue = (undoRedoCommand?.Value)
                                 ?? ((ChangeCommand<ConcentrationLevelCommandValue>)command).Value;

            // The new level name is written without checking that it exists in the processing
            // method's collection.
            concLevelValue.Injection.ConcentrationLevel.Value = concLevelValue.NewName;

            if (undoRedoCommand == null)
            {
                var sequenceEditor = GetSequenceEditor(commandTarget);
                if (sequenceEditor != null)
                {
                    // As with rename, the forward value holds Name then NewName, and previousValue
                    // reverses them. A replay with previousValue restores the earlier level name
                    // on the same injection.
                    var value = new ConcentrationLevelUndoRedoCommandValue(
                        concLevelValue.Injection, concLevelValue.MappingName, concLevelValue.Name,
                        concLevelValue.NewName);

                    var previousValue = new ConcentrationLevelUndoRedoCommandValue(
                        concLevelValue.Injection, concLevelValue.MappingName, concLevelValue.NewName,
                        concLevelValue.Name);

                    var undoRedo = new ChangeCommand<ConcentrationLevelUndoRedoCommandValue>(
                        SequenceEditorCommands.CommandId.SetConcentrationLevel.ToString(),
                        SequenceEditorCommands.CommandId.SetConcentrationLevel.ToString(),
                        command.Description,
                        command.UndoDescription, value, previousValue);

                    sequenceEditor.UndoRedo.AddCommand(undoRedo, commandTarget);
                }
            }
        }

        /// <summary>
        /// Resolves the editor through the target's status query. The result is null when the
        /// target returns nothing or an object of another type, and every handler tests for that.
        /// </summary>
        public static SequenceEditorViewControl GetSequenceEditor(IChangeCommandTarget commandTarget)
        {
            return commandTarget.QueryStatus(SequenceEditorCommands.StatusId.SequenceEditorViewControl.ToString(), null) as
                SequenceEditorViewControl;
        }

        /// <summary>
        /// Returns null when the injection has no processing method, or the method has no
        /// components; the null-conditional chain stops at the first missing link.
        /// </summary>
        private static IConcentrationLevelCollection GetConcentrationLevels(IInjection injection)
        {
            var processingMethod = injection.TryGetProcessingMethod();
            return processingMethod?.Components?.ConcentrationLevelCollection;
        }

        /// <summary>
        /// Same lookup as GetSequenceEditor, but for the grid control, which only the copy handler
        /// needs.
        /// </summary>
        private static SequenceEditorGridGroupingControl GetSequenceEditorGrid(IChangeCommandTarget commandTarget)
        {
            return
                commandTarget.QueryStatus(SequenceEditorCommands.StatusId.SequenceEditorGrid.ToString(), null) as
                    SequenceEditorGridGroupingControl;
        }

        /// <summary>
        /// Succeeds only when the command is a ChangeCommand&lt;T&gt;. On failure, value is left at
        /// default(T), which is false for bool, but callers check the return value rather than
        /// using it.
        /// </summary>
        private static bool TryGetCommandValue<T>(IChangeCommand command, out T value)
        {
            value = default(T);
            bool valueGotten = false;

            var castCommand = command as ChangeCommand<T>;

            if (castCommand != null)
            {
                value = castCommand.Value;
                valueGotten = true;
            }

            return valueGotten;
        }

        /// <summary>
        /// Generic form of the status lookup: the id is converted to its name, and the result is
        /// cast with as, so a mismatch gives null.
        /// </summary>
        private static T GetQueryStatusObject<T>(IChangeCommandTarget commandTarget, SequenceEditorCommands.StatusId statusId) where T : class
        {
            return commandTarget.QueryStatus(statusId.ToString(), null) as T;
        }

        /// <summary>
        /// Re-queries the editor instead of taking it from the caller, and records the command only
        /// when both the editor and its UndoRedo exist; otherwise the change stays applied but
        /// unrecorded.
        /// </summary>
        private static void HandleUndoRedo(IChangeCommandTarget commandTarget, IChangeCommand command)
        {
            var sequenceEditor = GetSequenceEditor(commandTarget);

            if (sequenceEditor?.UndoRedo != null)
            {
                sequenceEditor.UndoRedo.AddCommand(command, commandTarget);
            }
        }
    }
}
