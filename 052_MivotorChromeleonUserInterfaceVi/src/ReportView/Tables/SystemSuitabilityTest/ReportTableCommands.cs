/*
 * Turns edits of a system suitability test report table into change commands and exposes them to
 * the ribbon as a column view model. Static methods fetch the table from the command target,
 * return early on an invalid index or an unchanged value, and build a ChangeCommand that holds the
 * forward and reverse command ids, display names and values before passing it to
 * TryExecuteCommand. The instance members implement IColumnViewModel: getters read the formulas of
 * the selected columns, and setters go through the inherited column setters or the static methods.
 * As a result, property setters never write table properties directly.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    internal class ReportTableCommands : EditableColumnsReportTableCommands, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel
    {
        #region Constants

        /// <summary>
        /// The insert and remove ids refer to each other, since each command names the other as its
        /// reverse; the boolean and enum options use one id for both directions.
        /// </summary>
        public const string CommandId_InsertColumn = "InsertColumn";

        public const string CommandId_RemoveColumn = "RemoveColumn";

        public const string CommandId_EditColumn = "EditColumn";

        public const string CommandId_IncludeDetailedResults = "IncludeDetailedResults";

        public const string CommandId_IncludeNotExecutedTests = "IncludeNotExecutedTests";

        public const string CommandId_Grouping = "Grouping";

        public const string CommandId_CasesTypesToShow = "CaseTypesToShow";

        public const string QueryId_Properties = "Properties";

        public const string QueryId_SelectedColumnIndex = "SelectedColumnIndex";

        public const string StatusChanged_TableProperties = "TableProperties";

        public const string QueryId_ReportContext = "ReportContext";
        #endregion // Constants

        #region Invokable Commands

        /// <summary>
        /// Inserts a new column and starts the column editor
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="columnIndex">Index is insertion position.</param>
        /// <param name="columnTemplate">A template for the column. Can be null or any number of properties.</param>
        public static void InsertColumn(IChangeCommandTarget target, int columnIndex, Column columnTemplate)
        {
            var table = GetTable(target);
            // An index outside the allowed range makes the call return silently, with no command
            // and no property page.
            if (!IsValidInsertionIndexOnVisibleTable(table, columnIndex))
                return;

            // Without a template, a blank column is built with the table's custom formula source;
            // otherwise the template is copied through the Column copy constructor.
            var columnHeader = columnTemplate == null ? new Column(table.GetCustomFormulaSource()) : new Column(columnTemplate);
            var columnData = new ColumnData(new DescriptionIndex(columnIndex), columnHeader);
            // The forward step inserts the column data and the reverse step removes the selection
            // at the same index. For example, inserting at index 2 stores ColumnSelection(2) for
            // the removal.
            var insertColumnCommand = new ChangeCommand<ColumnData[], ColumnSelection>(
                CommandId_InsertColumn,
                CommandId_RemoveColumn,
                Resources.COMMAND_NAME_INSERT_COLUMN,
                Resources.COMMAND_NAME_REMOVE_COLUMN,
                new[] { columnData },
                new ColumnSelection(columnIndex));

            var result = target.TryExecuteCommand(insertColumnCommand);
            // The column editor opens only when the insertion actually ran, so a refused insert
            // shows no property page.
            if (result == MayExecuteResult.Ok)
            {
                ReportTableExtensions.ShowTableProperties(target, typeof(ColumnPropertiesPropertyPage));
            }
        }

        /// <summary>
        /// Deletes the column.
        /// </summary>
        public static void DeleteColumn(IChangeCommandTarget target, ColumnSelection selection)
        {
            var table = GetTable(target);
            if (!IsValidOnVisibleTable(table, selection))
                return;

            // The selected columns' data, with their saved state, is captured before removal so
            // the reverse insert can bring them back.
            var columnData = GetColumnDataWithSavedState(table, selection);
            var changeCommand = new ChangeCommand<ColumnSelection, ColumnData[]>(CommandId_RemoveColumn, CommandId_InsertColumn, Resources.COMMAND_NAME_REMOVE_COLUMN, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_INSERT_COLUMN, selection, columnData);

            target.TryExecuteCommand(changeCommand);
        }

        /// <summary>
        /// Edits the column.
        /// </summary>
        public static void EditColumn(IChangeCommandTarget target, int columnIndex)
        {
            var table = GetTable(target);
            if (!IsValidIndexOnVisibleTable(table, columnIndex))
                return;

            ReportTableExtensions.ShowTableProperties(target, typeof(ColumnPropertiesPropertyPage));
        }

        public static void ShowColumnProperties(IChangeCommandTarget target)
        {
            ReportTableExtensions.ShowTableProperties(target, typeof(ColumnPropertiesPropertyPage));
        }

        /// <summary>
        /// Changes the value of the IncludeDetailedResults property.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        public static void SetIncludeDetailedResults(IChangeCommandTarget target, bool newValue)
        {
            // Target is checked first because GetTable calls QueryStatusObject on it directly.
            if (target == null)
                return;

            var table = GetTable(target);
            var oldProperties = table.Properties;

            // When the value already matches, no command is created, so nothing is executed or
            // recorded.
            if (oldProperties.IncludeDetailedResults == newValue)
                return;

            var changeCommand = CreateSetIncludeDetailedResultsCommand(newValue);
            target.TryExecuteCommand(changeCommand);
        }

        public static ChangeCommand<bool> CreateSetIncludeDetailedResultsCommand(bool newValue)
        {
            return CreateBooleanChangeCommand(CommandId_IncludeDetailedResults,
                                       Resources.COMMAND_NAME_ENABLE_DETAILED_RESULTS,
                                       Resources.COMMAND_NAME_DISABLE_DETAILED_RESULTS,
                                       newValue);
        }

        /// <summary>
        /// Changes the value of the IncludeNotExecutedTests property.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        public static void SetIncludeNotExecutedTests(IChangeCommandTarget target, bool newValue)
        {
            if (target == null)
                return;

            var table = GetTable(target);
            var oldProperties = table.Properties;

            if (oldProperties.IncludeNotExecutedTests == newValue)
                return;

            var changeCommand = CreateSetIncludeNotExecutedTestsCommand(newValue);

            target.TryExecuteCommand(changeCommand);
        }

        public static ChangeCommand<bool> CreateSetIncludeNotExecutedTestsCommand(bool newValue)
        {
            // The enable and disable names are passed swapped compared with the detailed-results
            // command, because including not-executed tests turns off the executed-tests-only
            // option. Setting true therefore shows the DISABLE_EXECUTED_TESTS_ONLY name.
            return CreateBooleanChangeCommand(CommandId_IncludeNotExecutedTests,
                                       Resources.COMMAND_NAME_DISABLE_EXECUTED_TESTS_ONLY,
                                       Resources.COMMAND_NAME_ENABLE_EXECUTED_TESTS_ONLY,
                                       newValue);
        }

        /// <summary>
        /// The reverse value is always !newValue, which matches the old value only because callers
        /// return early when the value is unchanged. The names are ordered so the forward name
        /// describes the new state: with newValue true the forward name is enableName and the
        /// reverse is disableName, and with false the two are swapped.
        /// </summary>
        private static ChangeCommand<bool> CreateBooleanChangeCommand(string commandId, string enableName, string disableName, bool newValue)
        {
            if (newValue)
                return new ChangeCommand<bool>(commandId, commandId, enableName, disableName, newValue, !newValue);

            return new ChangeCommand<bool>(commandId, commandId, disableName, enableName, newValue, !newValue);
        }

        /// <summary>
        /// Changes the value of the Grouping property.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="newValue">The new value for the grouping.</param>
        public static void SetGrouping(IChangeCommandTarget target, Grouping newValue)
        {
            if (target == null)
                return;

            var table = GetTable(target);
            var oldProperties = table.Properties;

            if (oldProperties.Grouping == newValue)
                return;

            // The current Grouping is passed as the reverse value because an enum's previous value
            // cannot be derived from the new one.
            var changeCommand = CreateSetGroupingCommand(newValue, oldProperties.Grouping);

            target.TryExecuteCommand(changeCommand);
        }

        /// <summary>
        /// Parameters come as (new, old), the opposite order to CreateSetCaseTypesToShowCommand's
        /// (old, new).
        /// </summary>
        public static ChangeCommand<Grouping> CreateSetGroupingCommand(Grouping newValue, Grouping oldValue)
        {
            return new ChangeCommand<Grouping>(CommandId_Grouping,
                                       CommandId_Grouping,
                                       Resources.COMMAND_NAME_CHANGE_SST_GROUPING,
                                       Resources.COMMAND_NAME_CHANGE_SST_GROUPING,
                                       newValue,
                                       oldValue);
        }

        /// <summary>
        /// Changes the value of the CaseTypesToShow property.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="newValue">The new value.</param>
        public static void SetCaseTypesToShow(IChangeCommandTarget target, CaseTypesToShowEnum newValue)
        {
            if (target == null)
                return;

            var table = GetTable(target);
            var oldProperties = table.Properties;

            if (oldProperties.CaseTypesToShow == newValue)
                return;

            var changeCommand = CreateSetCaseTypesToShowCommand(oldProperties.CaseTypesToShow, newValue);

            target.TryExecuteCommand(changeCommand);
        }

        public static ChangeCommand<CaseTypesToShowEnum> CreateSetCaseTypesToShowCommand(CaseTypesToShowEnum oldValue, CaseTypesToShowEnum newValue)
        {
            return CreateEnumChangeCommand(CommandId_CasesTypesToShow,
                                    Resources.COMMAND_NAME_CHANGE_FILTER_VALUE,
                                    Resources.COMMAND_NAME_CHANGE_FILTER_VALUE,
                                    oldValue,
                                    newValue);
        }

        private static ChangeCommand<CaseTypesToShowEnum> CreateEnumChangeCommand(string commandId, string enableName, string disableName, CaseTypesToShowEnum oldValue, CaseTypesToShowEnum newValue)
        {
            // ChangeCommand takes the new value before the old one, so the order is swapped from
            // this method's own parameters.
            return new ChangeCommand<CaseTypesToShowEnum>(commandId, commandId, enableName, disableName, newValue, oldValue);
        }

        #endregion //Invokable Commands

        /// <summary>
        /// Reads from the table's properties, while writes go through SetCaseTypesToShow so the
        /// change becomes a command instead of a direct assignment.
        /// </summary>
        public CaseTypesToShowEnum CaseTypesToShow
        {
            get { return Table.Properties.CaseTypesToShow; }
            set { SetCaseTypesToShow(ChangeCommandTarget, value); }
        }
        #region Queries

        static ReportTable GetTable(IChangeCommandTarget target)
        {
            // QueryId_Table comes from the base class; the table is whatever status object the
            // target returns for that query.
            return target.QueryStatusObject<ReportTable>(QueryId_Table);
        }

        public ReportTable Table
        {
            get
            {
                // A non-null result of another table type makes the cast throw; a null result is
                // returned as null.
                return (ReportTable)QueryTable();
            }
        }

        #endregion //Queries

        public ReportTableCommands(IChangeCommandTarget changeCommandTarget) : base(changeCommandTarget)
        {
        }

        internal Column GetColumn(int index)
        {
            // Returns null instead of throwing when there is no table or the index is not a valid
            // column.
            Column column = null;
            var table = Table;
            if (table != null && table.IsValidColumnIndex((ColumnIndex)index))
            {
                column = table.GetColumn(index);
            }
            return column;
        }

        internal Column SelectedColumn
        {
            get { return GetColumn(SelectedColumnIndex); }
        }

        public IReportObject ReportContext
        {
            // The report context is queried through ChangeCommandTargetLink rather than
            // ChangeCommandTarget.
            get { return ChangeCommandTargetLink.QueryStatusObject<IReportObject>(QueryId_ReportContext); }
        }

        #region IColumnViewModel Implementation

        public MultiValue<string> Formula
        {
            // Each getter collects one value per selected column through GetForCurrentColumns, and
            // each setter applies the value to the whole ColumnSelection through the inherited
            // setter.
            get { return GetForCurrentColumns(col => col.GetFormula()); }
            set { SetColumnFormula(ColumnSelection, value); }
        }
        public MultiValue<string> UnitFormula
        {
            get { return GetForCurrentColumns(col => col.GetUnitFormula()); }
            set { SetColumnUnitFormula(ColumnSelection, value); }
        }
        public MultiValue<string> HeaderFormula
        {
            get { return GetForCurrentColumns(col => col.GetHeaderFormula()); }
            set { SetColumnHeaderFormula(ColumnSelection, value); }
        }
        public MultiValue<string> Format
        {
            // The format is read from the column's cached information rather than from a formula
            // getter like the other properties.
            get { return GetForCurrentColumns(col => col.CachedColumnInformation.BodyNumberFormat); }
            set { SetColumnBodyFormat(ColumnSelection, value); }
        }
        public MultiValue<string> InjectionHeader
        {
            get { return GetForCurrentColumns(col => col.GetInjectionFormula()); }
            set { SetColumnInjectionHeaderFormula(ColumnSelection, value); }
        }
        public MultiValue<string> ChannelHeader
        {
            get { return GetForCurrentColumns(col => col.GetChannelFormula()); }
            set { SetColumnChannelHeaderFormula(ColumnSelection, value); }
        }
        public MultiValue<string> ComponentHeader
        {
            get { return GetForCurrentColumns(col => col.GetComponentFormula()); }
            set { SetColumnComponentHeaderFormula(ColumnSelection, value); }
        }

        void Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.ReplaceColumnSettingsWith(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
        {
            // The replacement of all column settings is recorded under the EditColumn id.
            const string commandIdForHistory = CommandId_EditColumn;
            ReplaceColumnSettingsWith(formula, header, unit, format, injectionHeader, channelHeader, componentHeader, commandIdForHistory);
        }

        void Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.EditColumn()
        {
            EditColumn(ChangeCommandTarget, SelectedColumnIndex);
        }

        void Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.InsertColumn()
        {
            // The new column is inserted at the selected index as a copy of the selected column.
            // If that index is not a valid column, GetColumn yields null and a blank column is
            // inserted.
            var column = SelectedColumnIndex;
            InsertColumn(ChangeCommandTarget, column, GetColumn(column));
        }

        void Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.DeleteColumn()
        {
            DeleteColumn(ChangeCommandTarget, ColumnSelection);
        }

        /// <summary>
        /// Appending uses NumberOfColumns as the index, which is one past the last column. For
        /// example, a table with 4 columns gets the new column at index 4. This goes through the
        /// table's InsertAndEditColumn, not the static InsertColumn.
        /// </summary>
        void Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.AppendColumn()
        {
            IReportTable table = Table;
            if (table != null)
            {
                int column = table.NumberOfColumns;
                if (table.CanInsertColumn(column))
                {
                    table.InsertAndEditColumn(column);
                }
            }
        }

        bool Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.AllowFormulaCustomization
        {
            get
            {
                var table = Table;
                // Without a table, customization is reported as not allowed.
                return table != null && table.IsFormulaCustomizationAllowed;
            }
        }

        void Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.IColumnViewModel.ShowReportColumnPropertiesDialog()
        {
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, typeof(ColumnPropertiesPropertyPage));
        }

        #endregion //IColumnViewModel Implementation

        public bool IncludeNotExecutedTests
        {
            // Like Grouping and IncludeDetailedResults, the getter reads the table properties and
            // the setter issues a change command.
            get { return Table.Properties.IncludeNotExecutedTests;  }
            set { SetIncludeNotExecutedTests(ChangeCommandTarget, value); }
        }

        public bool IncludeDetailedResults
        {
            get { return Table.Properties.IncludeDetailedResults;  }
            set { SetIncludeDetailedResults(ChangeCommandTarget, value); }
        }

        public void ShowTableProperties(Type typeOfPage)
        {
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, typeOfPage);
        }

        public Grouping Grouping
        {
            get { return Table.Properties.Grouping; }
            set { SetGrouping(ChangeCommandTarget, value); }
        }

        public bool CanInsertColumn
        {
            get
            {
                var table = Table;
                // Insertion is checked at the selected index, while CanAppendColumn checks at
                // NumberOfColumns; both report false when there is no table.
                return table != null && table.CanInsertColumn(SelectedColumnIndex);
            }
        }

        public bool CanAppendColumn
        {
            get
            {
                IReportTable table = Table;
                return table != null && table.CanInsertColumn(table.NumberOfColumns);
            }
        }
    }
}
