/*
 * Builds undoable change commands for the three query-result table properties and sends them to a
 * command target. Each Set method reads the current value through the "Properties" status query,
 * wraps the old and new values in a ChangeCommand with a localized name, and passes it to
 * TryExecuteCommand. ReportTable.Execute then applies and records the command. The command IDs
 * must match the cases in ReportTable.Execute and MayExecute, and the type arguments must match
 * its casts.
 */
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
    internal static class ReportTableCommands
    {
        // Command IDs.
        public const string CommandId_SetConnectionString = "SetConnectionString";
        public const string CommandId_SetQuery = "SetQuery";
        public const string CommandId_SetShowColumnNames = "SetShowColumnNames";

        // Query IDs.
        public const string QueryId_Properties = "Properties";

        // "Properties status changed" event.
        public const string StatusChanged_Properties = "Properties";

        public static ChangeCommand<string> CreateSetConnectionStringCommand(string newString, string oldString)
        {
            // The name includes the new connection string. The same name is passed for both name
            // arguments, and the ID for both ID arguments.
            string name = string.Format(CultureInfo.CurrentCulture,
                Resources.COMMAND_NAME_SET_CONNECTION_STRING_1, newString);
            return new ChangeCommand<string>(CommandId_SetConnectionString, CommandId_SetConnectionString,
                name, name, newString, oldString);
        }

        public static IChangeCommand CreateSetQueryCommand(string newString, string oldString)
        {
            string name = string.Format(CultureInfo.CurrentCulture,
                Resources.COMMAND_NAME_SET_QUERY_1, newString);
            return new ChangeCommand<string>(CommandId_SetQuery, CommandId_SetQuery,
                name, name, newString, oldString);
        }

        private static IChangeCommand CreateSetShowColumnNamesCommand(bool newValue, bool oldValue)
        {
            // Picks one of two fixed resource texts by the new value instead of formatting the
            // value into the name.
            string name = newValue
                ? Resources.COMMAND_NAME_SET_SHOW_COLUMN_NAMES_ON
                : Resources.COMMAND_NAME_SET_SHOW_COLUMN_NAMES_OFF;

            return new ChangeCommand<bool>(CommandId_SetShowColumnNames, CommandId_SetShowColumnNames,
                name, name, newValue, oldValue);
        }

        public static ReportTableProperties GetProperties(IChangeCommandTarget target)
        {
            // The target must answer QueryId_Properties with a ReportTableProperties. ReportTable
            // does this through its PropertiesID, which has the same text.
            return target.QueryStatusObject<ReportTableProperties>(QueryId_Properties);
        }

        public static void SetQuery(IChangeCommandTarget target, string newValue)
        {
            var p = GetProperties(target);
            // The old value is captured before the change, so the recorded command holds both
            // values for undo.
            var oldValue = p.Query;
            var command = CreateSetQueryCommand(newValue, oldValue);
            target.TryExecuteCommand(command);
        }

        public static void SetConnectionString(IChangeCommandTarget target, string newValue)
        {
            var p = GetProperties(target);
            var oldValue = p.ConnectionString;
            ChangeCommand<string> command = CreateSetConnectionStringCommand(newValue, oldValue);
            target.TryExecuteCommand(command);
        }

        public static void SetShowColumnNames(IChangeCommandTarget target, bool newValue)
        {
            var p = GetProperties(target);
            var oldValue = p.ShowColumnNames;
            var command = CreateSetShowColumnNamesCommand(newValue, oldValue);
            target.TryExecuteCommand(command);
        }
    }
}
