using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;         // for CurrentCulture
using System.Linq;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using PropertyPages = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Resources = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// Provides commands for use with the Cm6HistoryReportTable instead of exposing the complicated underlying interface. Commands perform data checks and create the required ChangeCommands, so no other functionality needs to be implemented.
    /// </summary>
    internal class Cm6HistoryReportTableCommands : EditableColumnsReportTableCommands, IColumnViewModel, IViewModel, IObjectWithChangeCommandTarget
    {
        #region ChangeCommand IDs used for the status text in the application
        /// <summary>
        /// These ids identify each change for status text; insert and remove are used as each
        /// other's undo ids.
        /// </summary>
        public const string CommandId_ChangeHistorySource = "ChangeHistorySource";
        public const string CommandId_ChangeTimeRestrictions = "ChangeTimeRestrictions";
        public const string CommandId_ChangeFirstSortOrder = "ChangeFirstSortOrder";
        public const string CommandId_ChangeSecondSortOrder = "ChangeSecondSortOrder";
        public const string CommandId_ChangeFirstDetailSortOrder = "ChangeFirstDetailSortOrder";
        public const string CommandId_ChangeSecondDetailSortOrder = "ChangeSecondDetailSortOrder";
        public const string CommandId_ChangeUserFilter = "ChangeUserFilter";
        public const string CommandId_ChangeOperationFilter = "ChangeOperationFilter";

        public const string CommandId_InsertColumn = "InsertColumn";
        public const string CommandId_RemoveColumn = "RemoveColumn";
        public const string CommandId_EditColumn = "EditColumn";
        #endregion
        #region Query IDs used to query the table values from the implementing objects
        /// <summary>
        /// Keys passed to QueryStatusObject to fetch current state from the command target.
        /// </summary>
        public const string QueryId_HistoryTableProperties = "HistoryTableProperties";
        public const string QueryId_HistoryTable = "HistoryTable";
        public const string QueryId_ReportContext = "ReportContext";
        public const string QueryId_DataContext = "DataContext";
        #endregion
        #region Status Ids used to inform the implementing objects of value changes
        /// <summary>
        /// Status keys used to tell the implementing objects that properties or columns have
        /// changed.
        /// </summary>
        public const string StatusChanged_Cm6HistoryTableProperties = "Cm6HistoryTableProperties";
        public const string StatusChanged_Cm6HistoryTableColumns = "Cm6HistoryTableColumns";
        #endregion

        public Cm6HistoryReportTableCommands(IChangeCommandTarget commandTarget)
            : base(commandTarget)
        {
        }
        #region IReportTableCommand API

        /// <summary>
        /// Gets the current Cm6History report table properties from the command target. May be null if the command target does not provide the needed information.
        /// </summary>
        public Cm6HistoryReportTableProperties Properties
        {
            get
            {
                return ChangeCommandTarget.QueryStatusObject<Cm6HistoryReportTableProperties>(Cm6HistoryReportTableCommands.QueryId_HistoryTableProperties);
            }
        }
        /// <summary>
        /// Gets the current Cm6History report table from the command target. May be null if the command target does not provide the needed information.
        /// </summary>
        public Cm6HistoryReportTable Table
        {
            get
            {
                return ChangeCommandTarget.QueryStatusObject<Cm6HistoryReportTable>(Cm6HistoryReportTableCommands.QueryId_HistoryTable);
            }
        }

        /// <summary>
        /// The currently selected column, or null if no valid column is selected.
        /// </summary>
        public Cm6HistoryReportTableColumn SelectedColumn
        {
            [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This methods attracts complexity for cohesive reasons!")]
            get
            {
                int index = SelectedColumnIndex;

                // Returns null when the selected index is not valid on the visible table, for
                // example when nothing is selected.
                return IsValidIndexOnVisibleTable(Table, index) ? GetColumn(index) : null;
            }
        }
        /// <summary>
        /// Will include report parameters, system settings and current records.
        /// </summary>
        public Mivotor.Common.ReportFormula.IReportObject ReportContext
        {
            get
            {
                // This query goes through ChangeCommandTargetLink rather than ChangeCommandTarget,
                // unlike the other queries.
                return ChangeCommandTargetLink.QueryStatusObject<IReportObject>(Cm6HistoryReportTableCommands.QueryId_ReportContext);
            }
        }

        /// <summary>
        /// Gets or sets the formula for all currently selected columns.
        /// </summary>
        public MultiValue<string> Formula
        {
            get
            {
                // For a multi-column selection the getters return a MultiValue built from the
                // value of each selected column.
                return GetForCurrentColumns(col => col.GetFormula());
            }
            set
            {
                // The setter applies the value to every column in the current selection.
                SetColumnFormula(ColumnSelection, value);
            }
        }
        /// <summary>
        /// Gets or sets the unit formula for all currently selected columns.
        /// </summary>
        public MultiValue<string> UnitFormula
        {
            get
            {
                return GetForCurrentColumns(col => col.GetUnitFormula());
            }
            set
            {
                SetColumnUnitFormula(ColumnSelection, value);
            }
        }
        /// <summary>
        /// Gets or sets the header formula for all currently selected columns.
        /// </summary>
        public MultiValue<string> HeaderFormula
        {
            get
            {
                return GetForCurrentColumns(col => col.GetHeaderFormula());
            }
            set
            {
                SetColumnHeaderFormula(ColumnSelection, value);
            }
        }
        /// <summary>
        /// Gets or sets the number format for all currently selected columns.
        /// </summary>
        public MultiValue<string> Format
        {
            get
            {
                return GetForCurrentColumns(col => col.CachedColumnInformation.BodyNumberFormat);
            }
            set
            {
                SetColumnBodyFormat(ColumnSelection, value);
            }
        }
        /// <summary>
        /// Gets or sets the injection header format for all currently selected columns.
        /// </summary>
        public MultiValue<string> InjectionHeader
        {
            get
            {
                return GetForCurrentColumns(col => col.GetInjectionFormula());
            }
            set
            {
                SetColumnInjectionHeaderFormula(ColumnSelection, value);
            }
        }
        /// <summary>
        /// Gets or sets the channel header format for all currently selected columns.
        /// </summary>
        public MultiValue<string> ChannelHeader
        {
            get
            {
                return GetForCurrentColumns(col => col.GetChannelFormula());
            }
            set
            {
                SetColumnChannelHeaderFormula(ColumnSelection, value);
            }
        }
        /// <summary>
        /// Gets or sets the component header format for all currently selected columns.
        /// </summary>
        public MultiValue<string> ComponentHeader
        {
            get
            {
                return GetForCurrentColumns(col => col.GetComponentFormula());
            }
            set
            {
                SetColumnComponentHeaderFormula(ColumnSelection, value);
            }
        }

        /// <summary>
        /// Determines the possibility to insert a new column at the selected column index. The new column will be empty and may be edited by the user.
        /// </summary>
        /// <remarks>
        /// This implementation does not sufficiently determine if any additional columns are actually allowed.
        /// </remarks>
        /// <value><c>true</c> if the command may be executed; otherwise <c>false</c>.</value>
        public bool CanInsertColumn
        {
            // Both checks return false without a table; the table decides whether an insertion at
            // the selected index is allowed.
            get { var table = Table; return table != null && table.CanInsertColumn(SelectedColumnIndex); }
        }
        /// <summary>
        /// Determines if it is allowed to append columns to the table.
        /// </summary>
        /// <remarks>
        /// This implementation does not sufficiently determine if any additional columns are actually allowed.
        /// </remarks>
        public bool CanAppendColumn
        {
            // Appending is an insertion at index NumberOfColumns, one past the last column.
            get { var table = Table; return table != null && table.CanInsertColumn(((IReportTable)table).NumberOfColumns); }
        }
        /// <summary>
        /// Determines if the user is allowed to create or modify formulas. This may be used to enable or disable ui elements.
        /// </summary>
        public bool AllowFormulaCustomization
        {
            // Formula editing is always allowed for this table.
            get { return true; }
        }

        /// <summary>
        /// Tries to execute the given change command.
        /// </summary>
        /// <param name="command">The change command.</param>
        /// <returns>The result of TryExecuteCommand, or CannotExecuteChangeCommand if there is no command target.</returns>
        public MayExecuteResult TryExecuteCommand(IChangeCommand command)
        {
            // Without a target nothing can run; callers get CannotExecuteChangeCommand instead of
            // an exception.
            if (ChangeCommandTarget == null) return MayExecuteResult.ShowDisabled;

            return ChangeCommandTarget.TryExecuteCommand(command);
        }

        /// <summary>
        /// Gets the column with the given index, or null if no such column exists.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The column with the given index.</returns>
        public Cm6HistoryReportTableColumn GetColumn(int index)
        {
            // Negative indices, a missing properties object and indices past the end all yield
            // null instead of throwing.
            if (index < 0) return null;

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return null;

            // The index addresses the properties column list directly, not a visible-table
            // position.
            return index < properties.Columns.Count ? properties.Columns[index] : null;
        }

        /// <summary>
        /// Deletes the selected columns.
        /// </summary>
        public void RemoveColumn()
        {
            RemoveColumn(ColumnSelection);
        }
        /// <summary>
        /// Deletes the specified columns. Command stack entry: Remove/Insert column.
        /// </summary>
        /// <param name="selection">The columns to remove.</param>
        public void RemoveColumn(ColumnSelection selection)
        {
            // Table is read several times below; this guard and the validity check keep a missing
            // target from reaching GetColumnDataWithSavedState.
            if (Properties == null) return;

            if (!selection.IsValidFor(Table)) return;

            // The removed columns are captured with their saved state before the command runs,
            // because undo reinserts exactly this data.
            ColumnData[] deletedColumns = GetColumnDataWithSavedState(Table, selection);

            // The redo side removes the selection and the undo side reinserts the saved column
            // data, which is why the two command ids are swapped relative to the insert command.
            var command = new ChangeCommand<ColumnSelection, ColumnData[]>
                (
                    CommandId_RemoveColumn, CommandId_InsertColumn,
                    Resources.COMMAND_NAME_REMOVE_COLUMN, Resources.COMMAND_NAME_INSERT_COLUMN,
                    selection, deletedColumns
                );

            TryExecuteCommand(command);
        }
        /// <summary>
        /// Appends a new column to the table. Command stack entry: Insert/remove column.
        /// </summary>
        /// <remarks>The column may be further edited by the user.</remarks>
        public void AppendColumn()
        {
            // Appending uses the column count as the insertion index; Properties is dereferenced
            // without a null check, so this throws when the target provides no properties.
            InsertAndEditColumn(Properties.Columns.Count);
        }
        /// <summary>
        /// Inserts a new column after the currently selected columns. The new column is empty and can then be configured by calling other commands. Command stack entry: Insert/Remove column.
        /// </summary>
        public void InsertAndEditColumn()
        {
            InsertAndEditColumn(SelectedColumnIndex);
        }
        /// <summary>
        /// Inserts a new column after the currently selected columns. The new column is empty and can then be configured by calling other commands. Command stack entry: Insert/Remove column.
        /// </summary>
        /// <param name="columnIndex">Index of the column behind which the new column shall be inserted.</param>
        public void InsertAndEditColumn(int columnIndex)
        {
            if (!IsValidInsertionIndexOnVisibleTable(Table, columnIndex)) return;

            // clone the column information on the selected index if available to avoid format flicker when the user does not change all settings...
            Cm6HistoryReportTableColumn col = GetColumn(columnIndex);
            // Cloning the column at the insertion index keeps its format settings on the new
            // column; past the last column there is nothing to clone, so a fresh column with the
            // custom formula source is built instead.
            if (col != null)
                col = new Cm6HistoryReportTableColumn(col);
            else
                col = new Cm6HistoryReportTableColumn(GetCustomFormulaSource());

            // The new column's identifier is taken from the description index at the insertion
            // position, so the undo entry removes the column found at that same index.
            ColumnData data = new ColumnData(Table.GetDescriptionIndex(columnIndex), col); // we assume that the column identifier for the new column is the insertion position.
            var command = new ChangeCommand<ColumnData[], ColumnSelection>
                (
                    CommandId_InsertColumn, CommandId_RemoveColumn,
                    Resources.COMMAND_NAME_INSERT_COLUMN, Resources.COMMAND_NAME_REMOVE_COLUMN,
                    new[] { data }, new ColumnSelection(columnIndex)
                );

            // The properties page is opened only when the target reports the insert as executable,
            // so a rejected insert shows no dialog.
            MayExecuteResult result = ChangeCommandTargetLink.TryExecuteCommand(command);
            if (result == MayExecuteResult.OK)
                ChangeCommandTarget.ShowTableProperties(typeof(PropertyPages.ColumnPropertiesPropertyPage));
        }
        /// <summary>
        /// Inserts a new column after the currently selected columns. The new column is a cloned copy of the selected column and is inserted. Command stack entry: Insert/Remove column.
        /// </summary>
        public void InsertColumn()
        {
            InsertAndEditColumn();
        }
        /// <summary>
        /// Deletes the currently selected columns.
        /// </summary>
        public void DeleteColumn()
        {
            RemoveColumn();
        }
        /// <summary>
        /// Stores the given column settings into the selected table column. The caller must ensure that all passed properties are in a valid state. Command stack entry: Change column properties.
        /// </summary>
        /// <param name="formula">The new data formula of the columns. Can be null, but must be specified if any other string parameter is null.</param>
        /// <param name="header">The new header of all selected columns or null to preserve the current setting.</param>
        /// <param name="unit">The new unit or null to allow table to determine the unit.</param>
        /// <param name="format">The number format or null to allow table to determine the number format.</param>
        /// <param name="injectionHeader">The string for rendering the injection header. May be null if any other property is null.</param>
        /// <param name="channelHeader">The string for rendering the channel header. May be null if any other property is null.</param>
        /// <param name="componentHeader">The string for rendering the component header. May be null if any other property is null.</param>
        public void ReplaceColumnSettingsWith(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
        {
            // Uses the edit-column command id for the stack entry; the overload taking the id
            // comes from the base class.
            ReplaceColumnSettingsWith(formula, header, unit, format, injectionHeader, channelHeader, componentHeader, Cm6HistoryReportTableCommands.CommandId_EditColumn);
        }

        /// <summary>
        /// Shows the table properties, allowing to edit the settings of the column currently under the mouse cursor.
        /// </summary>
        public void EditColumn()
        {
            EditColumn(SelectedColumnIndex);
        }
        /// <summary>
        /// Shows the table properties, allowing to edit the settings of the column with the given index. Nothing is shown for an invalid index.
        /// </summary>
        /// <param name="columnIndex">Index of the column to edit.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "In this case, the method is used to ignore the index if it is invalid!")]
        public void EditColumn(int columnIndex)
        {
            // An invalid index shows nothing instead of opening the page for a nonexistent column.
            if (!IsValidIndexOnVisibleTable(Table, columnIndex)) return;
            ChangeCommandTarget.ShowTableProperties(typeof(PropertyPages.ColumnPropertiesPropertyPage));
        }
        /// <summary>
        /// Changes the header of the currently selected column. Command stack entry: edit column... We could do without another command if needed, as this is listed as "rare"??
        /// </summary>
        /// <param name="formula">The new header.</param>
        public void ChangeColumnHeader(string formula)
        {
            ChangeColumnHeader(SelectedColumnIndex, formula);
        }
        /// <summary>
        /// Changes the formula of the currently selected column. Command stack entry: edit column...
        /// </summary>
        /// <param name="formula">The new formula.</param>
        public void ChangeColumnFormula(string formula)
        {
            ChangeColumnFormula(SelectedColumnIndex, formula);
        }
        /// <summary>
        /// Changes the header of the selected column (must NOT be a range). Command stack entry: edit column... We could do without another command if needed, as this is listed as "rare"??
        /// </summary>
        /// <param name="index">The column index</param>
        /// <param name="formula">The new header.</param>
        public void ChangeColumnHeader(int index, string formula)
        {
            Cm6HistoryReportTableColumn col = GetColumn(index);
            if (col == null) return;

            // A missing header formula counts as an empty string, so passing an empty header to a
            // column without one is treated as no change and pushes no command.
            string currentFormula = col.HeaderFormula == null ? String.Empty : col.HeaderFormula.Formula;
            // Unchanged values return early so no empty entry is added to the undo stack.
            if (currentFormula == formula) return;

            // The column is copied before editing so the original instance stays untouched and can
            // serve as the undo value.
            Cm6HistoryReportTableColumn newCol = new Cm6HistoryReportTableColumn(col);
            newCol.SetHeaderFormula(formula);

            DescriptionIndex desc = Table.GetDescriptionIndex(index);
            // A single-typed command is used because redo and undo both carry column data at the
            // same description index, only with new and old settings.
            var command = new ChangeCommand<ColumnData[]>
                (
                    CommandId_EditColumn, CommandId_EditColumn,
                    Resources.COMMAND_NAME_CHANGE_HEADER_FORMULA, Resources.COMMAND_NAME_CHANGE_HEADER_FORMULA,
                    new ColumnData[] { new ColumnData(desc, newCol) }, new ColumnData[] { new ColumnData(desc, col) }
                );

            TryExecuteCommand(command);
        }
        /// <summary>
        /// Changes the formula of the selected column (must NOT be a range). Command stack entry: edit column...
        /// </summary>
        /// <param name="index">The index of the column to change.</param>
        /// <param name="formula">The new formula.</param>
        public void ChangeColumnFormula(int index, string formula)
        {
            Cm6HistoryReportTableColumn col = GetColumn(index);
            if (col == null) return;

            // A missing data formula compares as an empty string, matching the header handling
            // above.
            string currentFormula = col.Formula == null ? String.Empty : col.Formula.Formula;
            if (currentFormula == formula) return;

            Cm6HistoryReportTableColumn newCol = new Cm6HistoryReportTableColumn(col);
            newCol.SetFormula(formula);

            DescriptionIndex desc = Table.GetDescriptionIndex(index);
            var command = new ChangeCommand<ColumnData[]>
                (
                    CommandId_EditColumn, CommandId_EditColumn,
                    Resources.COMMAND_NAME_CHANGE_FORMULA, Resources.COMMAND_NAME_CHANGE_FORMULA, 
                    new ColumnData[] { new ColumnData(desc, newCol) }, new ColumnData[] { new ColumnData(desc, col) }
                );

            TryExecuteCommand(command);
        }

        /// <summary>
        /// Sets the type of the history source.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <remarks>Command stack entry: change history filter. The changed properties will be cloned.</remarks>
        public void SetHistorySource(Cm6HistoryReportTableProperties.HistorySourceType type)
        {
            var source = new Cm6HistoryReportTableProperties.HistorySource(type);
            SetHistorySource(source);
        }
        /// <summary>
        /// Sets the history source to a Chrom object. Command stack entry: change history filter. The changed properties will be cloned.
        /// </summary>
        /// <param name="objectUri">The object identifier of the chrom object.</param>
        /// <param name="recursive">if set to <c>true</c> also retrieve objects from children.</param>
        /// <remarks>Command stack entry: change history filter. The changed properties will be cloned.</remarks>
        public void SetHistorySource(string objectUri, bool recursive)
        {
            var source = new Cm6HistoryReportTableProperties.HistorySource(objectUri, recursive);
            SetHistorySource(source);
        }
        /// <summary>
        /// Sets the history source. Command stack entry: change history filter.
        /// </summary>
        /// <param name="source">The history source.</param>
        public void SetHistorySource(Cm6HistoryReportTableProperties.HistorySource source)
        {
            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            // Setting the same source again is ignored so that no no-op entry is added to the undo
            // stack.
            if (properties.HasHistorySource(source)) return;
            
            var command = new ChangeCommand<Cm6HistoryReportTableProperties.HistorySource>
                (
                    CommandId_ChangeHistorySource, CommandId_ChangeHistorySource,
                    Resources.COMMAND_NAME_CHANGE_HISTORY_SOURCE, Resources.COMMAND_NAME_CHANGE_HISTORY_SOURCE,
                    source, properties.SourceObject
                );

            TryExecuteCommand(command);
        }

        /// <summary>
        /// Sets the user filter. Command stack entry: change user filter.
        /// </summary>
        /// <param name="filter">The new user filter.</param>
        public void SetUserFilter(Cm6HistoryReportTableProperties.UserFilter filter)
        {
            // Null is rejected for the user filter, unlike the sort and operation setters, which
            // map null to an empty value.
            if (filter == null) throw new ArgumentNullException("filter");

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            if (properties.HasUserFilter(filter)) return;

            // The current filter is kept as the undo value before the command replaces it.
            Cm6HistoryReportTableProperties.UserFilter oldFilter = properties.Users;
            var command = new ChangeCommand<Cm6HistoryReportTableProperties.UserFilter>
                (
                    CommandId_ChangeUserFilter, CommandId_ChangeUserFilter,
                    Resources.COMMAND_NAME_CHANGE_HISTORY_USERS, Resources.COMMAND_NAME_CHANGE_HISTORY_USERS,
                    filter, oldFilter
                );

            TryExecuteCommand(command);
        }
        /// <summary>
        /// Builds the command stack text for a set of time restrictions: unlimited first, then a
        /// fixed range shown as two short dates in the current culture, otherwise the recent range.
        /// </summary>
        private string MakeCommandNameForTimeRestrictions(Cm6HistoryReportTableProperties props)
        {
            if (props.IsUnlimitedTimeRange)
                return Resources.COMMAND_NAME_CM6_HISTORY_TIME_ALL;
            if (props.IsFixedTimeRange)
                return String.Format(CultureInfo.CurrentCulture, Resources.COMMAND_NAME_CM6_HISTORY_TIME_FIX_RANGE, props.TimeFrom.ToShortDateString(), props.TimeTo.ToShortDateString());
            return String.Format(CultureInfo.CurrentCulture, Resources.COMMAND_NAME_CM6_HISTORY_TIME_RECENT, props.RecentTimeRange);
        }

        /// <summary>
        /// Resets the table to use unlimited time restrictions. Command stack entry: time restrictions.
        /// </summary>
        public void SetTimeRestrictionsToShowAll()
        {
            if (ChangeCommandTarget == null) return;

            // Only the time restriction fields of this fresh properties object matter;
            // SetTimeRestrictionsTo compares and applies only those.
            Cm6HistoryReportTableProperties props = new Cm6HistoryReportTableProperties();
            props.SetTimeRestrictionsUnlimited();
            SetTimeRestrictionsTo(props);
        }
        /// <summary>
        /// Sets the time restrictions to the given recent time range, or to unlimited if the range is null. Command stack entry: time restrictions.
        /// </summary>
        /// <param name="range">The time range.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We use null to indicate unlimited settings!")]
        public void SetTimeRestrictionsTo(TimeRange range)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties props = new Cm6HistoryReportTableProperties();
            // A null range means unlimited, as the suppression above states.
            if (range == null) props.SetTimeRestrictionsUnlimited();
            else props.RecentTimeRange = range;

            SetTimeRestrictionsTo(props);
        }
        /// <summary>
        /// Sets the time restrictions to an absolute, localtime range from the specified time until the specified time. Command stack entry: time restrictions.
        /// </summary>
        /// <param name="timeFrom">The time from.</param>
        /// <param name="timeTo">The time to.</param>
        public void SetTimeRestrictionsTo(DateTime timeFrom, DateTime timeTo)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties props = new Cm6HistoryReportTableProperties();
            // From and to are passed unchecked; any ordering or range rules are left to
            // SetTimeRestrictionsToFixRange.
            props.SetTimeRestrictionsToFixRange(timeFrom, timeTo);
            SetTimeRestrictionsTo(props);
        }
        private void SetTimeRestrictionsTo(Cm6HistoryReportTableProperties changedProps)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties props = Properties;
            // Properties is not null-checked here, unlike the other setters; a target that answers
            // the time-restriction query but not the properties query would throw here.
            if (props.HasSameTimeRestrictions(changedProps)) return;

            // The current properties are cloned so the undo value is a snapshot; the live object
            // may be mutated when the command runs, which would otherwise change the undo state
            // too.
            props = new Cm6HistoryReportTableProperties(props); // clone for running command

            var command = new ChangeCommand<Cm6HistoryReportTableProperties>
                (
                    CommandId_ChangeTimeRestrictions, CommandId_ChangeTimeRestrictions,
                    MakeCommandNameForTimeRestrictions(changedProps), MakeCommandNameForTimeRestrictions(props),
                    changedProps, props
                );

            TryExecuteCommand(command);
        }

        /// <summary>
        /// Changes the sort order of the entire table. Command stack entry: sort order change.
        /// </summary>
        /// <param name="sortId">The new sort column or null to reset the sort order.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method may be called with a null table if the target is really unavailable!")]
        public void ChangeFirstSortOrder(string sortId)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            // Null is normalised to an empty string so "no sort column" has one representation and
            // compares equal to a stored empty value.
            if (sortId == null) sortId = String.Empty;
            if (properties.FirstSortColumn == sortId) return;

            var command = new ChangeCommand<string>
                (
                    CommandId_ChangeFirstSortOrder, CommandId_ChangeFirstSortOrder,
                    Resources.COMMAND_NAME_CHANGE_SORT_ORDER, Resources.COMMAND_NAME_CHANGE_SORT_ORDER,
                    sortId, properties.FirstSortColumn
                );

            TryExecuteCommand(command);
        }
        /// <summary>
        /// Changes the secondary sort order of the table. Command stack entry: sort order change.
        /// </summary>
        /// <param name="sortId">The new sort column or null to reset the sort order.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method may be called with a null table if the target is really unavailable!")]
        public void ChangeSecondSortOrder(string sortId)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            // See the first sort order: null and empty mean the same reset.
            if (sortId == null) sortId = String.Empty;
            if (properties.SecondSortColumn == sortId) return;

            var command = new ChangeCommand<string>
                (
                    CommandId_ChangeSecondSortOrder, CommandId_ChangeSecondSortOrder,
                    Resources.COMMAND_NAME_CHANGE_SORT_ORDER, Resources.COMMAND_NAME_CHANGE_SORT_ORDER,
                    sortId, properties.SecondSortColumn
                );

            TryExecuteCommand(command);
        }
        /// <summary>
        /// Changes the first sort order of the split records. Command stack entry: sort order change.
        /// </summary>
        /// <param name="sortId">The new sort column or null to reset the sort order.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method may be called with a null table if the target is really unavailable!")]
        public void ChangeFirstDetailSortOrder(string sortId)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            // See the first sort order: null and empty mean the same reset.
            if (sortId == null) sortId = String.Empty;
            if (properties.FirstDetailSortColumn == sortId) return;

            var command = new ChangeCommand<string>
                (
                    CommandId_ChangeFirstDetailSortOrder, CommandId_ChangeFirstDetailSortOrder,
                    Resources.COMMAND_NAME_CHANGE_SORT_ORDER, Resources.COMMAND_NAME_CHANGE_SORT_ORDER,
                    sortId, properties.FirstDetailSortColumn
                );

            TryExecuteCommand(command);
        }
        /// <summary>
        /// Changes the second sort order of the split records. Command stack entry: sort order change.
        /// </summary>
        /// <param name="sortId">The new sort column or null to reset the sort order.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method may be called with a null table if the target is really unavailable!")]
        public void ChangeSecondDetailSortOrder(string sortId)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            // See the first sort order: null and empty mean the same reset.
            if (sortId == null) sortId = String.Empty;
            if (properties.SecondDetailSortColumn == sortId) return;

            var command = new ChangeCommand<string>
                (
                    CommandId_ChangeSecondDetailSortOrder, CommandId_ChangeSecondDetailSortOrder,
                    Resources.COMMAND_NAME_CHANGE_SORT_ORDER, Resources.COMMAND_NAME_CHANGE_SORT_ORDER,
                    sortId, properties.SecondDetailSortColumn
                );

            TryExecuteCommand(command);
        }

        /// <summary>
        /// Replaces the set of operations hidden by the operation filter; null means none are
        /// hidden. Command stack entry: change operation filter.
        /// </summary>
        public void SetHiddenOperations(IEnumerable<string> hiddenOperations)
        {
            if (ChangeCommandTarget == null) return;

            Cm6HistoryReportTableProperties properties = Properties;
            if (properties == null) return;

            // The equality check runs on the raw argument, which may still be null here.
            if (properties.HasHiddenOperations(hiddenOperations)) return;
            
            // Both lists are copied so later changes to the caller's sequence or to the stored
            // list cannot alter the redo or undo values; null becomes an empty list.
            List<string> oldHidden = properties.HideOperations == null ? new List<string>() : new List<string>(properties.HideOperations);
            List<string> newHidden = hiddenOperations == null ? new List<string>() : new List<string>(hiddenOperations);

            var command = new ChangeCommand<List<string>>
                (
                    CommandId_ChangeOperationFilter, CommandId_ChangeOperationFilter,
                    Resources.COMMAND_NAME_CHANGE_OPERATION_FILTER, Resources.COMMAND_NAME_CHANGE_OPERATION_FILTER,
                    newHidden, oldHidden
                );

            TryExecuteCommand(command);
        }
        #endregion // HistoryReportTableCommands API

        #region IColumnViewModel implementation
        // The following members are implemented for the IColumnViewModel

        /// <summary>
        /// Opens the column properties dialog. The dialog will have the properties provided by this object.
        /// </summary>
        void IColumnViewModel.ShowReportColumnPropertiesDialog()
        {
            // Opens the same column properties page as EditColumn, but without checking the
            // selected index first.
            ChangeCommandTarget.ShowTableProperties(typeof(PropertyPages.ColumnPropertiesPropertyPage));
        }
        #endregion
    }
}
