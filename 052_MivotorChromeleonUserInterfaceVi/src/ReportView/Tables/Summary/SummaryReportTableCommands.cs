/*
 * Turns edits to a summary report table into undoable change commands and answers the table's
 * column, sort, filter and header queries for the ribbon and property pages. Current state is
 * fetched on demand: table properties, report context and columns come back through
 * QueryStatusObject on the command-target link, and the table itself through QueryTable. Each
 * setter compares the requested value with the current one and returns early when nothing changes.
 * Otherwise it builds a ChangeCommand that pairs the new value and display name with the current
 * ones, and hands it to TryExecuteCommand. The default-header methods build formula text for
 * injection, channel and component headers from the column that is current or selected.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.LogicUtil;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// Backs several view-model interfaces at once. Many interface members are implemented
    /// explicitly, so they are reachable only through the interface type and not through a plain
    /// reference to this class.
    /// </summary>
    internal class SummaryReportTableCommands : EditableColumnsReportTableCommands,
        IColumnViewModel,
        ISortAndGroupViewModel,
        IApplyToTrendPlotViewModel,
       IInjectionFilterViewModel, IInjectionTypesViewModel,
        ICustomConditionsViewModel,
    IFixedChannelOfColumnViewModel,
        IFixedComponentOfColumnViewModel,
    IDefaultHeaderProvider
    {
        /// <summary>
        /// Command identifiers passed to ChangeCommand. Some commands use one id for both
        /// directions; insert/remove and include/exclude swap ids depending on direction.
        /// </summary>
        public const string CommandId_SortByInjectionNumber = "SortByInjectionNumber";
        public const string CommandId_SortFormula = "SortFormula";
        public const string CommandId_ReportOnlyLastRowOfGroup = "ReportOnlyLastRowOfGroup";
        public const string CommandId_IgnoreCaseComparingTextResults = "IgnoreCaseComparingTextResults";
        public const string CommandId_Cm6SortOrder = "Cm6SortOrder";
        public const string CommandId_IncludeInjectionType = "IncludeInjectionType";
        public const string CommandId_DontIncludeInjectionType = "DontIncludeInjectionType";
        public const string CommandId_InsertColumn = "InsertColumn";
        public const string CommandId_RemoveColumn = "RemoveColumn";
        public const string CommandId_EditColumn = "EditColumn";
        public const string CommandId_SetCustomCondition = "SetCustomCondition";
        public const string CommandId_SetFixedPeakOfColumn = "SetFixedPeakOfColumn";

        /// <summary>
        /// Keys passed to QueryStatusObject to fetch live state from the command target.
        /// </summary>
        public const string QueryId_TableProperties = "TableProperties";
        public const string QueryId_ReportContext = "ReportContext";
        public const string QueryId_TableColumn = "TableColumn";

        /// <summary>
        /// Has the same text as QueryId_TableProperties.
        /// </summary>
        public const string StatusChanged_TableProperties = "TableProperties";

        /// <summary>
        /// Created on the first GetDefaultInjectionHeader call and reused after that, so it keeps
        /// the custom formula source it was created with.
        /// </summary>
        private DefaultHeaderProviderBase m_baseHeaderProvider;

        public SummaryReportTableCommands(IChangeCommandTarget commandTarget)
            : base(commandTarget)
        {
        }

        /// <summary>
        /// Re-queried on every access, so a method that reads it several times may query the target
        /// several times.
        /// </summary>
        public SummaryReportTableProperties TableProperties
        {
            get
            {
                // The target supplies the properties; SetSortFormula and CustomConditionsXml
                // handle a null result here, while the other setters and getters read members from
                // it directly.
                return ChangeCommandTargetLink.QueryStatusObject<SummaryReportTableProperties>(QueryId_TableProperties);
            }
        }

        public IReportObject ReportContext
        {
            get
            {
                return ChangeCommandTargetLink.QueryStatusObject<IReportObject>(QueryId_ReportContext);
            }
        }

        public SummaryReportTable Table
        {
            get
            {
                return (SummaryReportTable)QueryTable();
            }
        }

        public SummaryReportTableColumn GetColumn(ColumnIndex index)
        {
            // Fetches the column by index from the target rather than from the Table object.
            return ChangeCommandTargetLink.QueryStatusObject<SummaryReportTableColumn>(QueryId_TableColumn, index);
        }

        #region Sort and group related commands

        /// <summary>
        /// A return means nothing is executed: either there is no command target or the flag
        /// already has the requested value.
        /// </summary>
        public void SetSortByInjectionNumber(bool sortByInjectionNumber)
        {
            if (ChangeCommandTarget == null) return;
            if (TableProperties.SortByInjectionNumber == sortByInjectionNumber) return;

            // Both names depend on direction. Switching to injection-number order gives the
            // injection-number text as the new name and the sort-by-formula text, filled with the
            // current formula, as the old name. Switching off swaps the two.
            string sortNameNew = sortByInjectionNumber ? Resources.COMMAND_NAME_SORT_BY_INJECTION_NUMBER : string.Format(Resources.COMMAND_NAME_SORT_BY_FORMULA_1, TableProperties.SortFormula);
            string sortNameOld = sortByInjectionNumber ? string.Format(Resources.COMMAND_NAME_SORT_BY_FORMULA_1, TableProperties.SortFormula) : Resources.COMMAND_NAME_SORT_BY_INJECTION_NUMBER;

            var cmd = new ChangeCommand<bool>(CommandId_SortByInjectionNumber, CommandId_SortByInjectionNumber,
                                                    sortNameNew, sortNameOld,
                                                    sortByInjectionNumber, !sortByInjectionNumber);

            ChangeCommandTargetLink.TryExecuteCommand(cmd);
        }

        /// <summary>
        /// Unlike the boolean setters, this one also returns quietly when the table properties are
        /// null.
        /// </summary>
        public void SetSortFormula(string formula)
        {
            if (ChangeCommandTarget == null) return;

            var tableProperties = TableProperties;
            if (tableProperties == null) return;

            string oldFormula = tableProperties.SortFormula;
            // Uses string equality, so an identical formula, or null replaced by null, executes no
            // command.
            if (oldFormula == formula) return;

            string sortNameNew = string.Format(Resources.COMMAND_NAME_SORT_BY_FORMULA_1, formula);
            string sortNameOld = string.Format(Resources.COMMAND_NAME_SORT_BY_FORMULA_1, oldFormula);

            // The same formatted template names both the new and the old formula, so undo and redo
            // are labelled with the formula each one restores.
            var cmd = new ChangeCommand<string>(CommandId_SortFormula, CommandId_SortFormula,
                                                    sortNameNew, sortNameOld,
                                                    formula, oldFormula);
            ChangeCommandTargetLink.TryExecuteCommand(cmd);
        }

        public void SetIgnoreCaseComparingTextResults(bool ignore)
        {
            if (ChangeCommandTarget == null) return;
            if (TableProperties.IgnoreCaseComparingTextResults == ignore) return;

            // The new and old names are mirror images; for example ignore = true gives the
            // ignore-case text as new and the case-sensitive text as old.
            string nameNew = ignore ? Resources.COMMAND_NAME_IGNORE_CASE_COMPARING_TEXT_RESULTS : Resources.COMMAND_NAME_DONT_IGNORE_CASE_COMPARING_TEXT_RESULTS;
            string nameOld = ignore ? Resources.COMMAND_NAME_DONT_IGNORE_CASE_COMPARING_TEXT_RESULTS : Resources.COMMAND_NAME_IGNORE_CASE_COMPARING_TEXT_RESULTS;

            var cmd = new ChangeCommand<bool>(CommandId_IgnoreCaseComparingTextResults, CommandId_IgnoreCaseComparingTextResults,
                                                    nameNew, nameOld,
                                                    ignore, !ignore);

            ChangeCommandTargetLink.TryExecuteCommand(cmd);
        }

        public void SetReportOnlyLastRowOfGroup(bool onlyLastRow)
        {
            if (ChangeCommandTarget == null) return;
            if (TableProperties.ReportOnlyLastRowOfGroup == onlyLastRow) return;

            string nameNew = onlyLastRow ? Resources.COMMAND_NAME_REPORT_ONLY_LAST_ROW_OF_EACH_GROUP : Resources.COMMAND_NAME_REPORT_ALL_ROWS_OF_EACH_GROUP;
            string nameOld = onlyLastRow ? Resources.COMMAND_NAME_REPORT_ALL_ROWS_OF_EACH_GROUP : Resources.COMMAND_NAME_REPORT_ONLY_LAST_ROW_OF_EACH_GROUP;

            // The old value is always the negation of the new one, which is sound only because the
            // early return above has already ruled out an unchanged value.
            var cmd = new ChangeCommand<bool>(CommandId_ReportOnlyLastRowOfGroup, CommandId_ReportOnlyLastRowOfGroup,
                                                    nameNew, nameOld,
                                                    onlyLastRow, !onlyLastRow);

            ChangeCommandTargetLink.TryExecuteCommand(cmd);
        }

        public void SetCm6SortOrder(bool cm6SortOrder)
        {
            if (ChangeCommandTarget == null) return;
            if (TableProperties.Cm6SortOrder == cm6SortOrder) return;

            string nameNew = cm6SortOrder ? Resources.COMMAND_NAME_USE_CM6_SORT_ORDER : Resources.COMMAND_NAME_DONT_USE_CM6_SORT_ORDER;
            string nameOld = cm6SortOrder ? Resources.COMMAND_NAME_DONT_USE_CM6_SORT_ORDER : Resources.COMMAND_NAME_USE_CM6_SORT_ORDER;

            var cmd = new ChangeCommand<bool>(CommandId_Cm6SortOrder, CommandId_Cm6SortOrder,
                                                    nameNew, nameOld,
                                                    cm6SortOrder, !cm6SortOrder);

            ChangeCommandTargetLink.TryExecuteCommand(cmd);
        }
        #endregion
        #region Insert / Remove / Edit columns

        /// <summary>
        /// Inserts a copy of the column at columnIndex. When the index is a valid insertion point
        /// past the last real column, it inserts a fresh column built from the custom formula
        /// source instead.
        /// </summary>
        public void InsertColumn(ColumnIndex columnIndex)
        {
            var table = Table;
            if (!IsValidInsertionIndexOnVisibleTable(table, columnIndex))
                return;

            var column = (table.IsValidColumnIndex(columnIndex))
                ? new SummaryReportTableColumn(GetColumn(columnIndex))
                : new SummaryReportTableColumn(this.GetCustomFormulaSource());

            var descriptionIndex = table.GetDescriptionIndex(columnIndex);
            // A description index of -1 means the insertion point is not on an existing
            // description. Using NumberOfDescriptions appends the column: with 3 descriptions, the
            // new one goes at index 3.
            if (descriptionIndex.Value == -1) // Column to the right?
                descriptionIndex = new DescriptionIndex(table.NumberOfDescriptions);

            // The change data starts from the table's current layout, so the expanded visible
            // columns can be mapped back to their descriptions.
            var changeData = new ExpandedColumnsChangeData(table.LayoutInfo);
            changeData.AddDescription(descriptionIndex, column);

            // The same change data object is passed as both payloads. The forward direction uses
            // the insert id and name, and the reverse uses the remove id and name.
            var changeCommand = new ChangeCommand<ExpandedColumnsChangeData>(
                CommandId_InsertColumn, CommandId_RemoveColumn,
                Resources.COMMAND_NAME_INSERT_COLUMN,
                Resources.COMMAND_NAME_REMOVE_COLUMN,
                changeData, changeData);

            var result = ChangeCommandTargetLink.TryExecuteCommand(changeCommand);
            // The property page opens only when the target reports that the command may execute. A
            // refused insert therefore leaves no dialog open for a column that does not exist.
            if (result == MayExecuteResult.Yes)
            {
                // Show the properties for the new column because the column should be configured.
                ChangeCommandTarget.ShowTableProperties(typeof(ColumnPropertiesPropertyPage));
            }
        }

        public void InsertColumn()
        {
            InsertColumn(SelectedColumnIndex);
        }

        /// <summary>
        /// Appends by inserting at index NumberOfColumns and leaves the insertion and editing to
        /// the table's own InsertAndEditColumn, not to the command path in InsertColumn.
        /// </summary>
        public void AppendColumn()
        {
            IReportTable t = Table;
            if (t == null)
                return;
            var column = t.NumberOfColumns;
            if (!t.CanInsertColumn(column))
                return;

            t.InsertAndEditColumn(column);
        }

        /// <summary>
        /// Removal mirrors insertion: the ids and names are swapped, and again the same change data
        /// serves both directions.
        /// </summary>
        public void RemoveColumn(ColumnSelection selection)
        {
            var table = Table;
            if (!selection.IsValidFor(table))
                return;

            var changeData = new ExpandedColumnsChangeData(table.LayoutInfo);

            // Several visible columns can come from one description. The distinct pass records
            // each description once, however many of its expanded columns are selected.
            var columnsDatas = GetDistinctColumnData(table, selection);
            foreach (var columnData in columnsDatas)
            {
                changeData.AddDescription(columnData.DescriptionIndex, columnData.Column);
                // Stores the saved state of every visible column expanded from the description, so
                // the change data holds their formats alongside the description itself.
                foreach (var columnIndex in table.GetColumnIndices(columnData.DescriptionIndex))
                {
                    changeData.AddStoredFormat(columnIndex, columnData.WithSavedState(table.GetSavedState(columnIndex)));
                }
            }

            var changeCommand = new ChangeCommand<ExpandedColumnsChangeData>(
                CommandId_RemoveColumn, CommandId_InsertColumn,
                Resources.COMMAND_NAME_REMOVE_COLUMN,
                Resources.COMMAND_NAME_INSERT_COLUMN,
                changeData, changeData);

            ChangeCommandTargetLink.TryExecuteCommand(changeCommand);
        }

        public void RemoveColumn()
        {
            RemoveColumn(ColumnSelection);
        }

        /// <summary>
        /// Only validates the index and opens the column property page. It does not move the
        /// selection to columnIndex, so the page shows whatever the current selection is.
        /// </summary>
        public void EditColumn(ColumnIndex columnIndex)
        {
            if (!IsValidIndexOnVisibleTable(Table, columnIndex))
                return;

            // Show the properties in edit mode.
            ChangeCommandTarget.ShowTableProperties(typeof(ColumnPropertiesPropertyPage));
        }

        /// <summary>
        /// An invalid selection for the current table does nothing, which also prevents the page
        /// from opening over an empty selection.
        /// </summary>
        public void EditColumn()
        {
            var selection = ColumnSelection;
            if (!selection.IsValidFor(Table))
                return;

            EditColumn(selection.SelectedColumnIndex);
        }

        public void ShowColumnProperties()
        {
            ChangeCommandTarget.ShowTableProperties(typeof(ColumnPropertiesPropertyPage));
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Formula for the current selection.
        /// </summary>
        public MultiValue<string> Formula
        {
            // Returns a MultiValue collected over all currently selected columns, so a
            // multi-column selection can hold differing formulas.
            get
            {
                return this.GetForCurrentColumns(col => col.GetFormula());
            }

            set
            {
                // The explicit cast to string turns the MultiValue into the single formula that is
                // applied to every selected column.
                SetColumnFormula(ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> UnitFormula
        {
            get
            {
                return this.GetForCurrentColumns(col => col.GetUnitFormula());
            }

            set
            {
                SetColumnUnitFormula(ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> HeaderFormula
        {
            get
            {
                return this.GetForCurrentColumns(col => col.GetHeaderFormula());
            }

            set
            {
                SetColumnHeaderFormula(ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> Format
        {
            get
            {
                // Unlike the other getters, this one reads the body number format from the
                // column's cached information instead of calling a formula accessor.
                return this.GetForCurrentColumns(col => col.CachedColumnInformation.BodyNumberFormat);
            }

            set
            {
                SetColumnBodyFormat(ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> InjectionHeader
        {
            get
            {
                return this.GetForCurrentColumns(col => col.GetInjectionFormula());
            }

            set
            {
                SetColumnInjectionHeaderFormula(ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> ChannelHeader
        {
            get
            {
                return this.GetForCurrentColumns(col => col.GetChannelFormula());
            }

            set
            {
                SetColumnChannelHeaderFormula(ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> ComponentHeader
        {
            get
            {
                return this.GetForCurrentColumns(col => col.GetComponentFormula());
            }

            set
            {
                SetColumnComponentHeaderFormula(ColumnSelection, (string)value);
            }
        }

        void IColumnViewModel.ReplaceColumnSettingsWith(string formula, string header, string unit, string format,
            string injectionHeader, string channelHeader, string componentHeader)
        {
            // Replaces all seven column settings in one call and tags the change with the
            // edit-column command id.
            ReplaceColumnSettingsWith(formula, header, unit, format, injectionHeader, channelHeader, componentHeader, CommandId_EditColumn);
        }

        /// <summary>
        /// Identical to RemoveColumn(): acts on the current column selection.
        /// </summary>
        public void DeleteColumn()
        {
            RemoveColumn();
        }

        public bool CanInsertColumn
        {
            get
            {
                var table = Table;
                // Checks insertion at the selected index; CanAppendColumn checks the end position
                // instead.
                return table != null && table.CanInsertColumn(SelectedColumnIndex);
            }
        }

        public bool CanAppendColumn
        {
            get
            {
                IReportTable t = Table;
                return t != null && t.CanInsertColumn(t.NumberOfColumns);
            }
        }

        bool IColumnViewModel.AllowFormulaCustomization
        {
            get
            {
                var table = Table;
                return table != null && table.IsFormulaCustomizationAllowed;
            }
        }

        void IColumnViewModel.ShowReportColumnPropertiesDialog()
        {
            // Show the properties in edit mode.
            ChangeCommandTarget.ShowTableProperties(typeof(ColumnPropertiesPropertyPage));
        }

        bool ISortAndGroupViewModel.UseDefaultSortOrder
        {
            get
            {
                // Default sort order here means sorting by injection number; false means the sort
                // formula is in effect.
                return TableProperties.SortByInjectionNumber;
            }
            set
            {
                SetSortByInjectionNumber(value);
            }
        }

        string ISortAndGroupViewModel.SortFormula
        {
            get
            {
                return TableProperties.SortFormula;
            }
            set
            {
                SetSortFormula(value);
            }
        }

        bool ISortAndGroupViewModel.IgnoreCaseComparingTextResults
        {
            get
            {
                return TableProperties.IgnoreCaseComparingTextResults;
            }
            set
            {
                SetIgnoreCaseComparingTextResults(value);
            }
        }

        bool ISortAndGroupViewModel.ReportOnlyLastRowOfGroup
        {
            get
            {
                return TableProperties.ReportOnlyLastRowOfGroup;
            }
            set
            {
                SetReportOnlyLastRowOfGroup(value);
            }
        }

        /// <summary>
        /// Opens the grouping options dialog rather than the column property page that the column
        /// members open.
        /// </summary>
        void ISortAndGroupViewModel.ShowSortAndGroupPropertiesDialog()
        {
            // Show the properties in edit mode.
            ChangeCommandTarget.ShowTableProperties(typeof(SummaryReportTableGroupingOptionsDialog));
        }


        void IApplyToTrendPlotViewModel.ApplyToTrendPlot(ChartType3DModePair chartTypeInfo)
        {
            Table.ApplyToTrendPlot(chartTypeInfo);
        }

        /// <summary>
        /// Conditions are exchanged as serialized XML; with no table properties the getter yields
        /// null.
        /// </summary>
        public string CustomConditionsXml
        {
            get
            {
                var tableProperties = TableProperties;
                if (tableProperties == null)
                    return null;

                return CustomConditionsHelper.Serialize(tableProperties.CustomConditions);
            }
            set
            {
                if (ChangeCommandTarget == null)
                    return;

                string oldConditionsXml = CustomConditionsXml;
                // The change is treated as none when both values are null or both are equal
                // non-null strings. Null against non-null counts as a change, so clearing or first
                // setting the conditions does produce a command.
                if (value == null && oldConditionsXml == null || value != null && oldConditionsXml != null && value.Equals(oldConditionsXml))
                    return; // No change.

                // The command stores whole XML strings, new and old, rather than condition
                // objects, and uses one id and one display name for both directions.
                var command = new ChangeCommand<string>(CommandId_SetCustomCondition, CommandId_SetCustomCondition,
                    Resources.COMMAND_NAME_SET_CUSTOM_INJECTION_CONDITION,
                    Resources.COMMAND_NAME_SET_CUSTOM_INJECTION_CONDITION,
                    value, oldConditionsXml);

                ChangeCommandTargetLink.TryExecuteCommand(command);
            }
        }

        public ISupportDataBaseQuery GetOrCreateSupportDataBaseQueryForCurrentInjectionList()
        {
            return Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
        }

        public void SetFilterInjectionTypes(SampleType sampleType, bool includeInReport)
        {
            if (ChangeCommandTarget == null) return;
            // Each sample type is toggled on its own; the early return skips types whose inclusion
            // already matches.
            if (TableProperties.GetIncludeInjectionType(sampleType) == includeInReport) return;

            // Here the direction lives in the command id, not in the value. Including a type
            // executes IncludeInjectionType with DontIncludeInjectionType as its reverse, and
            // excluding a type swaps them.
            string cmdNew = includeInReport ? CommandId_IncludeInjectionType : CommandId_DontIncludeInjectionType;
            string cmdOld = includeInReport ? CommandId_DontIncludeInjectionType : CommandId_IncludeInjectionType;

            // The sample type's ToString text fills the template placeholder in both the new and
            // the old name.
            string nameNew = string.Format(includeInReport ? Resources.COMMAND_NAME_INCLUDE_INJECTION_TYPE_1 : Resources.COMMAND_NAME_DONT_INCLUDE_INJECTION_TYPE_1, ((object)sampleType).ToString());
            string nameOld = string.Format(includeInReport ? Resources.COMMAND_NAME_DONT_INCLUDE_INJECTION_TYPE_1 : Resources.COMMAND_NAME_INCLUDE_INJECTION_TYPE_1, ((object)sampleType).ToString());

            // The sample type is both the new and the old value, because what changes is the id,
            // not the payload.
            var cmd = new ChangeCommand<SampleType>(cmdNew, cmdOld,
                nameNew, nameOld,
                sampleType, sampleType);

            ChangeCommandTargetLink.TryExecuteCommand(cmd);
        }

        public bool GetFilterInjectionTypes(SampleType sampleType)
        {
            return TableProperties.GetIncludeInjectionType(sampleType);
        }

        #region IFixedChannelOfColumnViewModel implementation

        MultiValue<string> IFixedChannelOfColumnViewModel.FixedChannelOfColumn
        {
            get
            {
                // Reads the fixed channel name per selected column; an empty name matches the
                // special "selected channel" entry offered below.
                return this.GetForCurrentColumns(rc => rc.FixedChannelName);
            }

            set
            {
                SetFixedChannelOfColumn(ColumnSelection, (string)value);
            }
        }

        bool IFixedChannelOfColumnViewModel.ColumnRequiresChannel
        {
            get
            {
                // True when at least one selected column requires a channel, not only when all of
                // them do.
                return this.GetForCurrentColumns(rc => rc.RequiresChannel).Any(e => e);
            }
        }

        /// <summary>
        /// Written as an iterator, so the environment and helper checks run only when a caller
        /// enumerates the result, and a missing environment or helper then yields an empty
        /// sequence.
        /// </summary>
        IEnumerable<string> IFixedChannelOfColumnViewModel.GetAvailableChannels()
        {
            var environment = Environment;
            var contextHelper = ChangeCommandTarget.QueryStatusObject<DataPresentationContextHelper>("EnvironmentContextHelper");
            if (environment == null || contextHelper == null)
                yield break;

            // Collects channel names from all injections, one name per channel data entry; no
            // deduplication is done here.
            foreach (var channelData in ChannelData.GetChannelDataListFromAllInjections(contextHelper, environment))
            {
                yield return channelData.Channel.ChannelName;
            }
        }

        IEnumerable<SpecialItem> IFixedChannelOfColumnViewModel.GetSpecialChannels()
        {
            // The single special entry has an empty value. A column fixed to it has no fixed
            // channel name, so GetDefaultChannelHeader falls back to the chm.channel formula.
            yield return new SpecialItem(Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL, string.Empty);
        }

        #endregion

        #region IFixedComponentOfColumnViewModel implementation 

        MultiValue<string> IFixedComponentOfColumnViewModel.FixedComponentOfColumn
        {
            get
            {
                // Columns that are not summary columns, or that have no fixed peak, report an
                // empty string, which the setter maps back to "no fixed peak".
                return this.GetForCurrentColumns(rc =>
                            {
                                var src = rc as SummaryReportTableColumn;
                                if (src == null || src.FixedPeak == null)
                                    return string.Empty;

                                return src.FixedPeak.PeakName;
                            });
            }

            set
            {
                // An empty or null name produces a null selection, which clears the fixed
                // component on the affected columns.
                var peakSel = CreatePeakSelection((string)value);
                // Builds change data for the selected columns against the new peak selection. When
                // no entry comes back, no command is executed.
                var columnDatas = GetChangedPropertyDatas(
                    GetColumns(ColumnSelection),
                    column => ((SummaryReportTableColumn)column).FixedPeak,
                    peakSel,
                    ColumnProperty.FixedComponent);

                if (columnDatas.Length > 0)
                {
                    // The new-value entries come from the old ones and the new selection; the old
                    // entries travel as the undo payload.
                    var cd = GetNewPropertyDatas(columnDatas, peakSel);
                    var command = new ChangeCommand<ColumnPropertyData<SummaryReportTablePeakSelection>[]>(
                        CommandId_SetFixedPeakOfColumn, CommandId_SetFixedPeakOfColumn,
                        Resources.COMMAND_NAME_SET_FIXED_COMPONENT_OF_COLUMN,
                        Resources.COMMAND_NAME_SET_FIXED_COMPONENT_OF_COLUMN, cd, columnDatas);

                    ChangeCommandTargetLink.TryExecuteCommand(command);
                }
            }
        }

        static SummaryReportTablePeakSelection CreatePeakSelection(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                    // The selection is keyed by peak name; UsePeakName is always set on a
                    // selection made here.
                    return new SummaryReportTablePeakSelection { PeakName = name, UsePeakName = true };
            }

            return null;
        }

        bool IFixedComponentOfColumnViewModel.ColumnRequiresComponent
        {
            get
            {
                var table = Table;
                if (table == null)
                    return false;

                // Casts each column to ReportTableColumnHeader and asks the table whether it
                // requires a component. As with channels, any one column requiring it is enough.
                return this.GetForCurrentColumns(rc => table.RequiresComponent((ReportTableColumnHeader)rc)).Any(e => e);
            }
        }

        IEnumerable<string> IFixedComponentOfColumnViewModel.GetAvailableComponents()
        {
            // Components are offered only when the current sample is an injection with a
            // processing method of its own or from a parent; otherwise the list is empty.
            if (Environment.Context.SampleContextData.Sample is IInjection currentInjection)
            {
                if (currentInjection.TryGetProcessingMethodOrParent() is IProcessingMethod processingMethod)
                {
                    // Duplicate names are removed ignoring case, so "Peak A" and "peak a" appear
                    // once, keeping the spelling met first.
                    return processingMethod.Components.Select(c => c.Name.Value).Distinct(System.StringComparer.OrdinalIgnoreCase);
                }
            }

            return Enumerable.Empty<string>();
        }

        #endregion 

        #endregion
        #region Private methods

        /// <summary>
        /// When set, the default-header methods use this column in place of the selected one.
        /// </summary>
        public SummaryReportTableColumn CurrentColumn { get; set; }

        protected SummaryReportTableColumn SelectedColumn
        {
            get
            {
                SummaryReportTableColumn column = null;
                var table = Table;
                // Yields null when there is no table or the selected index is not a real column,
                // for example when it sits past the last column.
                if (table != null && table.IsValidColumnIndex(SelectedColumnIndex))
                {
                    column = table.GetColumnDescription(SelectedColumnIndex);
                }
                return column;
            }
        }

        /// <summary>
        /// The decision order is: special case from the formula, then, when the formula requires a
        /// channel, the column's fixed channel, then the chm.channel formula. A formula needing no
        /// channel gets the text of two double quotes.
        /// </summary>
        public virtual string GetDefaultChannelHeader(Mivotor.Common.ReportFormula.ReportFormula formula)
        {
            string speicalCaseHeader = DefaultHeaderProviderBase.EvaluateChannelHeaderSpecialCases(formula) ;
            SummaryReportTableColumn column = CurrentColumn ?? SelectedColumn;

            if (!string.IsNullOrEmpty(speicalCaseHeader))
            {
                return speicalCaseHeader;
            }

            if (formula.RequiresChannel(this.GetCustomFormulaSource()))
            {
                if (column != null)
                {
                    // The MS_Quantitation name is matched ignoring case and turned into the
                    // localized quantification-channel header instead of the raw name.
                    if (string.Equals("MS_Quantitation", column.FixedChannelName, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return DefaultHeaderProviderBase.PrepareAsHeader(Resources.CHANNEL_SELECTION_DISPLAY_NAME_QUANTIFICATION_CHANNEL);
                    }

                    if (!string.IsNullOrEmpty(column.FixedChannelName))
                    {
                        // A fixed channel name that is already a macro is returned as it is,
                        // because only literal names go through PrepareAsHeader.
                        if (DefaultHeaderProviderBase.IsMacro(column.FixedChannelName))
                        {
                            return column.FixedChannelName;
                        }

                        return DefaultHeaderProviderBase.PrepareAsHeader(column.FixedChannelName);
                    }
                }

                // Reached when no column is known or the column has no fixed channel. Here the
                // header formula itself evaluates the channel.
                return "chm.channel";
            }

            return "\"\"";
        }

        /// <summary>
        /// Follows the same order as the channel header, with the column's fixed peak name in place
        /// of the channel name and peak.name as the fallback formula.
        /// </summary>
        public virtual string GetDefaultComponentHeader(Mivotor.Common.ReportFormula.ReportFormula formula)
        {
            string speicalCaseHeader = DefaultHeaderProviderBase.EvaluateComponentHeaderSpecialCases(formula);

            SummaryReportTableColumn column = CurrentColumn ?? SelectedColumn;
            if (!string.IsNullOrEmpty(speicalCaseHeader))
            {
                return speicalCaseHeader;
            }

            if (formula.RequiresComponent(this.GetCustomFormulaSource()))
            {
                // A column without a fixed peak, or no column at all, falls through to the
                // peak.name formula.
                if (column != null && column.FixedPeak != null)
                {
                    if (DefaultHeaderProviderBase.IsMacro(column.FixedPeak.PeakName))
                    {
                        return column.FixedPeak.PeakName;
                    }

                    return DefaultHeaderProviderBase.PrepareAsHeader(column.FixedPeak.PeakName);
                }

                return "peak.name";
            }

            return "\"\"";
        }

        public virtual string GetDefaultInjectionHeader(Mivotor.Common.ReportFormula.ReportFormula formula)
        {
            // The provider is created lazily on the first call and kept in the field, so later
            // calls reuse the same instance.
            if (m_baseHeaderProvider == null)
            {
                m_baseHeaderProvider = new DefaultHeaderProviderBase(this.GetCustomFormulaSource());
            }

            return m_baseHeaderProvider.GetDefaultInjectionHeader(formula);
        }

        

        #endregion
    }
}
