/*
 * Static helpers that turn edits of the two MS tune settings into undoable change commands. Each
 * setter first reads the current value through the "Properties" status query, so the command
 * carries both the new and the old value. It then passes the command to the target's
 * TryExecuteCommand, where the table's Execute applies the value and records the command for undo.
 */
#region

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsTune
{
    public class MsTuneReportTableCommands
    {
        public const string CommandId_SetAllTuneDataSets = "CommandId_SetAllTuneDataSets";
        public const string CommandId_SetSetNumber = "CommandId_SetSetNumber";

        public const string QueryId_Properties = "Properties";

        /// <summary>
        /// This shares its string with QueryId_Properties, so the status change the table raises
        /// under PropertiesId matches this identifier.
        /// </summary>
        public const string StatusChanged_Properties = QueryId_Properties;

        public static IChangeCommand CreateSetAllTuneDataSetsCommand(bool newValue, bool oldValue)
        {
            return new ChangeCommand<bool>(CommandId_SetAllTuneDataSets,
                                            CommandId_SetAllTuneDataSets,
                                            Resources.COMMAND_NAME_SET_ALL_TUNE_DATA_SETS,
                                            Resources.COMMAND_NAME_SET_ALL_TUNE_DATA_SETS,
                                            newValue,
                                            oldValue);
        }

        public static IChangeCommand CreateSetSetNumberCommand(int newValue, int oldValue)
        {
            return new ChangeCommand<int>(CommandId_SetSetNumber,
                                            CommandId_SetSetNumber,
                                            Resources.COMMAND_NAME_SET_TUNE_DATA_SET_NUMBER,
                                            Resources.COMMAND_NAME_SET_TUNE_DATA_SET_NUMBER,
                                            newValue,
                                            oldValue);
        }

        /// <summary>
        /// The properties object is found through the target's status query instead of a direct
        /// reference, so any target answering "Properties" works.
        /// </summary>
        public static MsTuneReportTableProperties GetProperties(IChangeCommandTarget target)
        {
            return ((IChangeCommandTarget)target).QueryStatusObject<MsTuneReportTableProperties>(QueryId_Properties);
        }

        /// <summary>
        /// The old value is read before the command is built, so undoing the command restores the
        /// value that was in effect.
        /// </summary>
        public static void SetAllTuneDataSets(IChangeCommandTarget target, bool newValue)
        {
            MsTuneReportTableProperties oldProperties = GetProperties(target);
            bool oldValue = oldProperties.AllTuneDataSets;

            IChangeCommand command = CreateSetAllTuneDataSetsCommand(newValue, oldValue);
            ((IChangeCommandTarget)target).TryExecuteCommand(command);
        }

        public static void SetSetNumber(IChangeCommandTarget target, int newValue)
        {
            MsTuneReportTableProperties oldProperties = GetProperties(target);
            int oldValue = oldProperties.SetNumber;

            IChangeCommand command = CreateSetSetNumberCommand(newValue, oldValue);
            ((IChangeCommandTarget)target).TryExecuteCommand(command);
        }
    }
}
