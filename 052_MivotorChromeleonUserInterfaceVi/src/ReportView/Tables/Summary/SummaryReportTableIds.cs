/*
 * Gives the summary table short names for the ids it handles. Each command id and the three query
 * ids copy the matching SummaryReportTableCommands constant. The four status-change names are
 * literals defined only here. Because the members are const, their values are compiled into every
 * place that uses them.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// The ids of the commands the summary table executes: the ones its command view model
    /// (<see cref="SummaryReportTableCommands"/>) sends.
    /// </summary>
    internal static class CommandId
    {
        /// <summary>
        /// Each constant takes its value from the matching SummaryReportTableCommands constant, so
        /// the sent id and the handled id cannot drift apart.
        /// </summary>
        public const string SortByInjectionNumber = SummaryReportTableCommands.CommandId_SortByInjectionNumber;
        public const string SortFormula = SummaryReportTableCommands.CommandId_SortFormula;
        public const string ReportOnlyLastRowOfGroup = SummaryReportTableCommands.CommandId_ReportOnlyLastRowOfGroup;
        public const string IgnoreCaseComparingTextResults = SummaryReportTableCommands.CommandId_IgnoreCaseComparingTextResults;
        public const string Cm6SortOrder = SummaryReportTableCommands.CommandId_Cm6SortOrder;
        public const string IncludeInjectionType = SummaryReportTableCommands.CommandId_IncludeInjectionType;
        public const string DontIncludeInjectionType = SummaryReportTableCommands.CommandId_DontIncludeInjectionType;
        public const string InsertColumn = SummaryReportTableCommands.CommandId_InsertColumn;
        public const string RemoveColumn = SummaryReportTableCommands.CommandId_RemoveColumn;
        public const string EditColumn = SummaryReportTableCommands.CommandId_EditColumn;
        public const string SetCustomCondition = SummaryReportTableCommands.CommandId_SetCustomCondition;
        public const string SetFixedPeakOfColumn = SummaryReportTableCommands.CommandId_SetFixedPeakOfColumn;
    }

    /// <summary>
    /// The ids the summary table answers queries for and raises status changes under.
    /// </summary>
    internal static class StatusId
    {
        public const string TableProperties = SummaryReportTableCommands.QueryId_TableProperties;
        public const string ReportContext = SummaryReportTableCommands.QueryId_ReportContext;
        public const string TableColumn = SummaryReportTableCommands.QueryId_TableColumn;
        /// <summary>
        /// These names exist only as literals in this class. Every raiser and listener has to use
        /// these constants or the same exact strings.
        /// </summary>
        public const string SelectedColumnIndexChanged = "SelectedColumnIndexChanged";
        public const string SelectedColumnSettingsChanged = "SelectedColumnSettingsChanged";
        public const string SelectionChanged = "SelectionChanged";
        public const string SetVisibleAdditionalHeaderRows = "SetVisibleAdditionalHeaderRows";
    }
}
