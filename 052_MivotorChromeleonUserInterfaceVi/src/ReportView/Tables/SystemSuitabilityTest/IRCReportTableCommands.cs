using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;
using System;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    /// <summary>
    /// <para>
    /// This class offers all commands and methods for clients (i.e. user interface
    /// controls) that wish to change Data Presentation objects. Add any methods
    /// similarly to the existing ones!
    /// </para>
    /// </summary>
    internal class IRCReportTableCommands
        : ReportTableBaseCommands
    {
        /// <summary>
        /// Command Id for queries to the object
        /// of the type <see cref="IRCReportTable"/> in a command target.
        /// </summary>
        public const string QueryId_Table = "Table";

        /// <summary>
        /// Command Id for queries to the object
        /// of the type <see cref="IRCReportTableProperties"/> in a command target.
        /// </summary>
        public const string QueryId_Properties = "Properties";

        /// <summary>
        /// Command Id for changing the case types shown in the report
        /// </summary>
        public const string CommandId_CasesTypesToShow = "CaseTypesToShow";

        /// <summary>
        /// Status changed event id for a change of Table Properties.
        /// </summary>
        public const string StatusChanged_TableProperties = "TableProperties";

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IRCReportTableCommands"/> class.
        /// </summary>
        /// <param name="commandTarget">The command target.</param>
        public IRCReportTableCommands(IChangeCommandTarget commandTarget)
            : base(commandTarget)
        {
        }
        #endregion

        #region navigation

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <value>The <see cref="IRCReportTable"/> instance of the QueryTable() call.</value>
        public IRCReportTable Table
        {
            get
            {
                return QueryTable();
            }
        }

        public void ShowTableProperties(Type typeOfPage)
        {
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, typeOfPage);
        }

        private static IRCReportTable GetTable(IChangeCommandTarget target)
        {
            return target.QueryStatusObject<IRCReportTable>(IRCReportTableCommands.QueryId_Table);
        }

        #endregion
        #region Commands acting on properties

        /// <summary>
        /// A null target is ignored. An unchanged value creates no command and so no undo entry.
        /// Otherwise a command carrying the old and the new value is executed through the target.
        /// </summary>
        public static void SetCaseTypesToShow(IChangeCommandTarget target, IRCReportTableProperties.IRCCaseTypesToShowEnum newValue)
        {
            if (target == null)
            {
                return;
            }

            // Relies on the target answering QueryId_Table with an IRCReportTable.
            IRCReportTable table = GetTable(target);
            IRCReportTableProperties oldState = table.Properties;
            if (oldState.CaseTypesToShow == newValue)
            {
                return;
            }

            ChangeCommand<IRCReportTableProperties.IRCCaseTypesToShowEnum> command = CreateSetCaseTypesToShowCommand(
                oldState.CaseTypesToShow, newValue);
            target.TryExecuteCommand(command);
        }

        #endregion

        #region create Commands

        /// <summary>
        /// Creates a command to set which case types are shown.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <returns>The command.</returns>
        public static ChangeCommand<IRCReportTableProperties.IRCCaseTypesToShowEnum> CreateSetCaseTypesToShowCommand(
            IRCReportTableProperties.IRCCaseTypesToShowEnum oldValue,
            IRCReportTableProperties.IRCCaseTypesToShowEnum newValue)
        {
            // The same resource text serves as both the enable name and the disable name.
            return CreateEnumChangeCommand(CommandId_CasesTypesToShow,
                Properties.Resources.COMMAND_NAME_CHANGE_FILTER_VALUE,
                Properties.Resources.COMMAND_NAME_CHANGE_FILTER_VALUE,
                oldValue, newValue);
        }

        private static ChangeCommand<IRCReportTableProperties.IRCCaseTypesToShowEnum> CreateEnumChangeCommand(string commandId, string enableName, string disableName, IRCReportTableProperties.IRCCaseTypesToShowEnum oldValue, IRCReportTableProperties.IRCCaseTypesToShowEnum newValue)
        {
            // ChangeCommand takes the id twice and then the new value before the old value, the
            // reverse of this method's parameters.
            return new ChangeCommand<IRCReportTableProperties.IRCCaseTypesToShowEnum>(commandId, commandId, enableName, disableName, newValue, oldValue);
        }

        #endregion

        /// <summary>
        /// Assigning goes through SetCaseTypesToShow, so the change is undoable and is skipped when
        /// nothing differs.
        /// </summary>
        public IRCReportTableProperties.IRCCaseTypesToShowEnum CaseTypesToShow
        {
            get { return Table.Properties.CaseTypesToShow; }
            set { SetCaseTypesToShow(ChangeCommandTarget, value); }
        }

        #region private helper methods

        /// <summary>
        /// Queries the table from the command target of this object.
        /// </summary>
        /// <returns>The <see cref="IRCReportTable"/> instance of the QueryTable() call.</returns>
        public IRCReportTable QueryTable()
        {
            return ChangeCommandTargetLink.QueryStatusObject<IRCReportTable>(QueryId_Table);
        }

        /// <summary>
        /// Opens the filter page whichever column was asked for.
        /// </summary>
        internal static void ShowColumnProperties(IChangeCommandTarget target)
        {
            ReportTableExtensions.ShowTableProperties(target, typeof(IRCFilterByCasePropertiesDialog));
        }

        #endregion
    }
}
