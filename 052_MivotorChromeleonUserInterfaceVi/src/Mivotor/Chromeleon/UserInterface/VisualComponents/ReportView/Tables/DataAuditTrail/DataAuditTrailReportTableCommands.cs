/*
 * Builds undoable change commands for a data audit trail report table and hands them to a change
 * command target. The same target answers status queries for the table, its properties and the
 * report context. Each changing method first reads the current state through those queries. It
 * returns early when the target or properties are missing, or when the requested value already
 * equals the current one. Otherwise it packs a forward value and an undo value into a
 * ChangeCommand, whose undo id and name describe the reverse step. Column operations turn visible
 * column indexes into the table's description indexes, and an allowed insertion then opens the
 * column property page.
 */
using System;
using System.Linq;
using System.Globalization;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ReportViewResources = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
    /// <summary>
    /// This is the proxy class to report tables
    /// </summary>
    internal class DataAuditTrailReportTableCommands : EditableColumnsReportTableCommands, IColumnViewModel
    {
        #region Command IDs

        /// <summary>
        /// Table-level command ids. Each one is also used as its own undo id, so undoing a change
        /// just applies the saved old properties through the same command.
        /// </summary>
        public const string CommandId_ChangeDataSource = "ChangeDataSource";
        public const string CommandId_ChangeTimeRestrictions = "ChangeTimeRestrictions";

        /// <summary>
        /// Sort order ids follow the same pattern: the undo step reapplies the previous sort column
        /// id under the same command id.
        /// </summary>
        public const string CommandId_ChangeFirstSortOrder = "ChangeFirstSortOrder";
        public const string CommandId_ChangeSecondSortOrder = "ChangeSecondSortOrder";

        /// <summary>
        /// InsertColumn and RemoveColumn are each other's undo ids: removal records saved column
        /// data so it can be reinserted, and insertion records a selection so it can be removed.
        /// EditColumn is its own inverse.
        /// </summary>
        public const string CommandId_InsertColumn = "InsertColumn";
        public const string CommandId_RemoveColumn = "RemoveColumn";
        public const string CommandId_EditColumn = "EditColumn";


        #endregion

        #region Command Query & StatusChanged IDs
        /// <summary>
        /// Query ids passed to QueryStatusObject; the command target decides which object each id
        /// returns.
        /// </summary>
        public const string QueryId_DataAuditTrailTableProperties = "DataAuditTrailTableProperties";

        public const string QueryId_DataAuditTrailTable = "DataAuditTrailTable";

        public const string QueryId_ReportContext = "ReportContext";

        public const string QueryId_DataContext = "DataContext";

        
        /// <summary>
        /// Status-changed ids. The properties one has the same string value as
        /// QueryId_DataAuditTrailTableProperties.
        /// </summary>
        public const string StatusChanged_DataAuditTrailTableProperties = "DataAuditTrailTableProperties";
        public const string StatusChanged_DataAuditTrailTableColumns = "DataAuditTrailTableColumns";
        #endregion

        /// <summary>
        /// Creates the Proxy that works on the given command target
        /// </summary>
        /// <param name="commandTarget"></param>
        public DataAuditTrailReportTableCommands(Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget commandTarget)
            : base(commandTarget)
        { }

        /// <summary>
        /// The properties of the data audit trail table
        /// </summary>
        public DataAuditTrailReportTableProperties Properties
        {
            get
            {
                // Queried afresh on every read, so each caller sees whatever the target holds
                // right now. Several callers in this class test the result for null before using
                // it.
                return this.ChangeCommandTarget.QueryStatusObject<DataAuditTrailReportTableProperties>(QueryId_DataAuditTrailTableProperties);
            }
        }

        /// <summary>
        /// The data audit trail table
        /// </summary>
        public DataAuditTrailReportTable Table
        {
            get
            {
                // Also re-queried on each read. CanInsertColumn tests it for null before asking
                // the table anything.
                return this.ChangeCommandTarget.QueryStatusObject<DataAuditTrailReportTable>(QueryId_DataAuditTrailTable);
            }
        }

        /// <summary>
        /// Returns the currently selected column 
        /// </summary>
        public DataAuditTrailReportTableColumn SelectedColumn
        {
            get
            {
                // The index is checked against the visible table first, so a selection past the
                // last visible column yields null rather than reaching GetColumn.
                int index = this.SelectedColumnIndex;
                if (IsValidIndexOnVisibleTable(this.Table, (ColumnIndex)index))
                {
                    // GetColumn uses the visible index directly as a position in
                    // Properties.Columns.
                    return GetColumn(index);
                }
                else
                {
                    return null;
                }
            }
        }

        public Mivotor.Common.ReportFormula.IReportObject ReportContext
        {
            get
            {
                // Queried through ChangeCommandTargetLink, not ChangeCommandTarget as the other
                // queries are.
                return this.ChangeCommandTargetLink.QueryStatusObject<Mivotor.Common.ReportFormula.IReportObject>(QueryId_ReportContext);
            }
        }

        public MultiValue<string> Formula
        {
            get
            {
                // The formula-like properties below share one pattern: the getter gathers one
                // value per column in the current selection into a MultiValue, and the setter
                // casts the MultiValue to a string and writes it to every column in
                // ColumnSelection through a base-class helper.
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.GetFormula(); });
            }
            set
            {
                SetColumnFormula(this.ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> UnitFormula
        {
            get
            {
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.GetUnitFormula(); });
            }
            set
            {
                SetColumnUnitFormula(this.ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> HeaderFormula
        {
            get
            {
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.GetHeaderFormula(); });
            }
            set
            {
                SetColumnHeaderFormula(this.ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> Format
        {
            get
            {
                // Unlike its neighbours, Format reads the cached BodyNumberFormat of each column
                // instead of calling a formula getter.
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.CachedColumnInformation.BodyNumberFormat; });
            }
            set
            {
                SetColumnBodyFormat(this.ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> InjectionHeader
        {
            get
            {
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.GetInjectionFormula(); });
            }
            set
            {
                SetColumnInjectionHeaderFormula(this.ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> ChannelHeader
        {
            get
            {
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.GetChannelFormula(); });
            }
            set
            {
                SetColumnChannelHeaderFormula(this.ColumnSelection, (string)value);
            }
        }

        public MultiValue<string> ComponentHeader
        {
            get
            {
                return this.GetForCurrentColumns(delegate(ReportTableColumnHeader col) { return col.GetComponentFormula(); });
            }
            set
            {
                SetColumnComponentHeaderFormula(this.ColumnSelection, (string)value);
            }
        }

        public bool CanInsertColumn
        {
            get
            {
                DataAuditTrailReportTable table = this.Table;
                // The table itself decides whether a column may go at the selected index; a
                // missing table gives false.
                return table != null && table.CanInsertColumn(this.SelectedColumnIndex);
            }
        }

        public bool CanAppendColumn
        {
            get
            {
                IReportTable table = this.Table;
                // Appending is asked as an insertion one past the last index, e.g. with 5 columns
                // the check is CanInsertColumn(5).
                return table != null && table.CanInsertColumn(table.NumberOfColumns);
            }
        }

        /// <summary>
        /// Formula editing is always offered for this table type.
        /// </summary>
        public bool AllowFormulaCustomization
        { get { return true; } }


        public Mivotor.Common.LogicUtil.Commands.MayExecuteResult TryExecuteCommand(Mivotor.Common.LogicUtil.Commands.IChangeCommand command)
        {
            // With no target there is nothing to run the command, so the call reports
            // AllowedButNoCommand instead of failing; every forwarding method in this class that
            // uses this path then does nothing.
            if (this.ChangeCommandTarget == null)
            {
                return Mivotor.Common.LogicUtil.Commands.MayExecuteResult.AllowedButNoCommand;
            }
            return this.ChangeCommandTarget.TryExecuteCommand(command);
        }
        #region Columns Handling

        /// <summary>
        /// Returns the specified column
        /// </summary>
        /// <param name="index">The index of the visible column to return</param>
        /// <returns>If the index is valid, the ReportTableColumn at the given index.  Otherwise, null.</returns>
        public DataAuditTrailReportTableColumn GetColumn(int index)
        {
            // Three guards in turn: negative index, no properties, index at or past the column
            // count. With 3 columns, index 2 returns the last column and index 3 returns null.
            if (index < 0)
            {
                return null;
            }
            DataAuditTrailReportTableProperties pProp = this.Properties;
            if (pProp == null)
            {
                return null;
            }
            if (index >= pProp.Columns.Count)
            {
                return null;
            }
            return pProp.Columns[index];
        }


        /// <summary>
        /// Removes the selected column from the report
        /// </summary>
        public void RemoveColumn()
        {
            this.RemoveColumn(ColumnSelection);
        }

        /// <summary>
        /// Removes the given column selection from the report
        /// </summary>
        public void RemoveColumn(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses.ColumnSelection selection)
        {
            // No properties means no table state to remove from, so nothing happens.
            if (this.Properties == null)
            {
                return;
            }
            // A selection that does not fit the current table is ignored rather than turned into a
            // command.
            if (!selection.IsValidFor(this.Table))
            {
                return;
            }
            // Column data with saved state is captured before removal and becomes the undo value,
            // so the undo insertion can restore exactly these columns.
            ColumnData[] columnData = EditableColumnsReportTableCommands.GetColumnDataWithSavedState(this.Table, selection);
            Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnSelection, ColumnData[]> removeColumnCommand = new Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnSelection, ColumnData[]>(
                CommandId_RemoveColumn,
                CommandId_InsertColumn,
                ReportViewResources.COMMAND_NAME_REMOVE_COLUMN,
                ReportViewResources.COMMAND_NAME_INSERT_COLUMN,
                selection,
                columnData);

            TryExecuteCommand(removeColumnCommand);
        }

        /// <summary>
        /// Appends a column at the right end of the report
        /// </summary>
        public void AppendColumn()
        {
            // The column count is the append position; InsertAndEditColumn checks it as an
            // insertion index, which may equal the count.
            this.InsertAndEditColumn(this.Properties.Columns.Count);
        }


        /// <summary>
        /// Inserts a column left adjacent to the currently selected one,
        /// and opens the column properties.
        /// 
        /// If there's no column selected or the selection is wierd, nothing is inserted.
        /// </summary>
        public void InsertAndEditColumn()
        {
            this.InsertAndEditColumn(this.SelectedColumnIndex);
        }

        /// <summary>
        /// Inserts a column at the given (visible) index and edits the column.
        /// 
        /// If the Index is not in range (0... report columns) nothing is inserted.
        /// </summary>
        /// <param name="columnIndex">a visible index in range [0, number of columns]</param>
        public void InsertAndEditColumn(int columnIndex)
        {
            // Insertion indexes range over [0, number of columns], one wider than the range
            // accepted for existing columns, so appending at the end passes.
            if (!IsValidInsertionIndexOnVisibleTable(Table, (ColumnIndex)columnIndex))
            {
                return;
            }
            // A new column is copied from the column now at that index, so it starts with that
            // column's settings.
            DataAuditTrailReportTableColumn referenceCol = GetColumn(columnIndex);
            if (referenceCol != null)
            {
                // The copy is stored in the command, so later edits to the new column do not touch
                // the existing one.
                referenceCol = new DataAuditTrailReportTableColumn(referenceCol);
            }
            else
            {
                // At the append position GetColumn returns null, so the column is built from the
                // custom formula source instead.
                referenceCol = new DataAuditTrailReportTableColumn(this.GetCustomFormulaSource());
            }
            // The command carries the description index the table reports for this visible
            // position, not the visible index itself.
            ColumnData columnData = new ColumnData(this.Table.GetDescriptionIndex((ColumnIndex)columnIndex), referenceCol);
            // Forward inserts the single new column; undo removes the selection at the same
            // visible index, i.e. that new column.
            Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnData[], ColumnSelection> insertColumnCommand = new Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnData[], ColumnSelection>(
                CommandId_InsertColumn,
                CommandId_RemoveColumn,
                ReportViewResources.COMMAND_NAME_INSERT_COLUMN,
                ReportViewResources.COMMAND_NAME_REMOVE_COLUMN,
                new ColumnData[] { columnData },
                new ColumnSelection((ColumnIndex)columnIndex));
            // The result is kept so the property page opens only when the insertion was actually
            // allowed.
            Mivotor.Common.LogicUtil.Commands.MayExecuteResult result = this.ChangeCommandTargetLink.TryExecuteCommand(insertColumnCommand);

            // Any other result, including AllowedButNoCommand, leaves the property page closed.
            if (result == Mivotor.Common.LogicUtil.Commands.MayExecuteResult.Allowed)
            {
                this.ChangeCommandTarget.ShowTableProperties(typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages.ColumnPropertiesPropertyPage));
            }
        }

        /// <summary>
        /// Calls InsertAndEditColumn()
        /// </summary>
        public void InsertColumn()
        { this.InsertAndEditColumn(); }

        /// <summary>
        /// Calls RemoveColumn()
        /// </summary>
        public void DeleteColumn()
        { this.RemoveColumn(); }

        public void ReplaceColumnSettingsWith(string formula, string header, string unit, string format,
            string injectionHeader, string channelHeader, string componentHeader)
        {
            // Passes EditColumn as the command id, so a full settings replacement is recorded and
            // undone like any other column edit.
            ReplaceColumnSettingsWith(
                formula, header, unit, format,
                injectionHeader, channelHeader, componentHeader,
                CommandId_EditColumn);
        }


        /// <summary>
        /// Shows the properties dialog for the currently selected column.
        /// </summary>
        public void EditColumn()
        {
            EditColumn(this.SelectedColumnIndex);
        }

        /// <summary>
        /// Shows the properties dialog for a column of the current table. 
        /// </summary>
        /// <param name="columnIndex">A visible index [0, number of columns)</param>
        public void EditColumn(int columnIndex)
        {
            // Only an existing visible column opens the page. The index is used just for this
            // check and is not passed on to the page.
            if (!IsValidIndexOnVisibleTable(this.Table, (ColumnIndex)columnIndex))
            {
                return;
            }
            this.ChangeCommandTarget.ShowTableProperties(typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages.ColumnPropertiesPropertyPage));
        }


        #endregion Columns Handling

        #region Sources and Filters

        /// <summary>
        /// Yields the command name for changing the data audit source
        /// </summary>
        static string MakeCommandNameForDataAuditSource(DataAuditTrailReportTableProperties props)
        {
            // Each known source type maps to a fixed resource name; any other value falls to the
            // default case.
            switch (props.SourceType)
            {
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentSequence:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_SEQUENCE;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentInjection:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_INJECTION;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentChromatogram:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_CHROMATOGRAM;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentProcessingMethod:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_PROCESSING_METHOD;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentInstrumentMethod:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_INSTRUMENT_METHOD;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentReportTemplate:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_REPORT_TEMPLATE;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentViewSettings:
                    return ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_CURRENT_VIEW_SETTINGS;

                default:
                    // For other source types the name is formatted from props.DataSource with
                    // current-culture rules.
                    return String.Format(CultureInfo.CurrentCulture, 
                        ReportViewResources.COMMAND_NAME_CHANGE_DATA_AUDIT_SOURCE_TO_1,
                        props.DataSource);
            }
        }

        /// <summary>
        /// Yields the command name for the time restrictions
        /// </summary>
        string MakeCommandNameForTimeRestrictions(DataAuditTrailReportTableProperties props)
        {
            // Unlimited is tested before fixed, and anything that is neither is named as a recent
            // range.
            if (props.IsUnlimitedTimeRange)
            {
                return ReportViewResources.COMMAND_NAME_DATA_AUDIT_TIME_ALL;
            }
            else if (props.IsFixedTimeRange)
            {
                // Both bounds are shown as short dates, so the time of day does not appear in the
                // command name.
                return String.Format(CultureInfo.CurrentCulture,
                    ReportViewResources.COMMAND_NAME_DATA_AUDIT_TIME_FIX_RANGE,
                    props.TimeFrom.ToShortDateString(),
                    props.TimeTo.ToShortDateString());
            }
            else
            {
                // The recent range is shown through its own ToString.
                return String.Format(CultureInfo.CurrentCulture,
                    ReportViewResources.COMMAND_NAME_DATA_AUDIT_TIME_RECENT,
                    props.RecentTimeRange.ToString());
            }
        }


        public void ChangeDataSourceTo(DataAuditTrailReportTableProperties.DataSourceType type)
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }
            DataAuditTrailReportTableProperties oldProps = this.Properties;
            // Choosing the source already in use creates no command, so no empty undo step is
            // recorded.
            if (oldProps.IsDataSource(type, null))
            {
                return;
            }
            // A copy of the current properties becomes the undo value, fixed at the moment the
            // command is built.
            oldProps = new DataAuditTrailReportTableProperties(oldProps);
            // The forward value starts from default properties with only the data source set. Redo
            // and undo names are derived from the new and old properties respectively.
            DataAuditTrailReportTableProperties newProps = new DataAuditTrailReportTableProperties();
            newProps.SetDataSource(type, null);

            Mivotor.Common.LogicUtil.Commands.ChangeCommand<DataAuditTrailReportTableProperties> changeDataSource =
                new Mivotor.Common.LogicUtil.Commands.ChangeCommand<DataAuditTrailReportTableProperties>(
                CommandId_ChangeDataSource,
                CommandId_ChangeDataSource,
                MakeCommandNameForDataAuditSource(newProps),
                MakeCommandNameForDataAuditSource(oldProps),
                newProps,
                oldProps);

            TryExecuteCommand(changeDataSource);
        }


        public void SetTimeRestrictionsToShowAll()
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }
            // Show-all is expressed as default properties with unlimited time restrictions, then
            // sent through the shared path.
            DataAuditTrailReportTableProperties newProps = new DataAuditTrailReportTableProperties();
            newProps.SetTimeRestrictionsUnlimited();
            SetTimeRestrictionsTo(newProps);
        }

        public void SetTimeRestrictionsTo(Mivotor.Chromeleon.Common.UserManagement.Data.TimeRange range)
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }

            DataAuditTrailReportTableProperties newProps = new DataAuditTrailReportTableProperties();
            // A null range means no restriction, the same outcome as SetTimeRestrictionsToShowAll.
            if (range == null)
            {
                newProps.SetTimeRestrictionsUnlimited();
            }
            else
            {
                // A non-null range becomes a recent-time restriction on fresh default properties.
                newProps.RecentTimeRange = range;
            }
            SetTimeRestrictionsTo(newProps);

        }
        /// <summary>
        /// Sets the time restrictions to a fixed range
        /// </summary>
        public void SetTimeRestrictionsTo(DateTime timeFrom, DateTime timeTo)
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }

            DataAuditTrailReportTableProperties newProps = new DataAuditTrailReportTableProperties();
            // Both bounds go to SetTimeRestrictionsToFixRange; the result then goes through the
            // shared path below.
            newProps.SetTimeRestrictionsToFixRange(timeFrom, timeTo);
            SetTimeRestrictionsTo(newProps);
        }


        /// <summary>
        /// Shared path for all time restriction setters. It compares only the time restrictions,
        /// snapshots the old properties for undo, and names the command from each side.
        /// </summary>
        void SetTimeRestrictionsTo(DataAuditTrailReportTableProperties changedProps)
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }

            DataAuditTrailReportTableProperties oldProps = this.Properties;
            // An identical restriction creates no command.
            if (oldProps.HasSameTimeRestrictions(changedProps))
            {
                return;
            }
            // Snapshot copy, so the undo value reflects the properties as they were before this
            // change.
            oldProps = new DataAuditTrailReportTableProperties(oldProps);

            Mivotor.Common.LogicUtil.Commands.ChangeCommand<DataAuditTrailReportTableProperties> timeRestrictions =
                new Mivotor.Common.LogicUtil.Commands.ChangeCommand<DataAuditTrailReportTableProperties>(
                CommandId_ChangeTimeRestrictions,
                CommandId_ChangeTimeRestrictions,
                MakeCommandNameForTimeRestrictions(changedProps),
                MakeCommandNameForTimeRestrictions(oldProps),
                changedProps,
                oldProps);

            TryExecuteCommand(timeRestrictions);
        }


        public void ChangeFirstSortOrder(string sortId)
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }

            DataAuditTrailReportTableProperties oldProps = this.Properties;
            if (oldProps == null)
            {
                return;
            }
            // Null becomes the empty string, so null and empty count as the same sort column and
            // the command never carries null.
            if (sortId == null)
            {
                sortId = String.Empty;
            }
            // Selecting the current first sort column again does nothing.
            if (oldProps.FirstSortColumn == sortId)
            {
                return;
            }
            // The undo value is the previous first sort column id; both directions use the same
            // generic name.
            Mivotor.Common.LogicUtil.Commands.ChangeCommand<string> sortOrderCommand = new Mivotor.Common.LogicUtil.Commands.ChangeCommand<string>(
                CommandId_ChangeFirstSortOrder,
                CommandId_ChangeFirstSortOrder,
                ReportViewResources.COMMAND_NAME_CHANGE_SORT_ORDER,
                ReportViewResources.COMMAND_NAME_CHANGE_SORT_ORDER,
                sortId,
                oldProps.FirstSortColumn);

            TryExecuteCommand(sortOrderCommand);
        }


        public void ChangeSecondSortOrder(string sortId)
        {
            // Issue 68189: reference the actual link not a local variable
            if (this.ChangeCommandTarget == null)
            {
                return;
            }

            DataAuditTrailReportTableProperties oldProps = this.Properties;
            if (oldProps == null)
            {
                return;
            }
            // Same null-to-empty rule as for the first sort order.
            if (sortId == null)
            {
                sortId = String.Empty;
            }
            // An unchanged second sort column creates no command.
            if (oldProps.SecondSortColumn == sortId)
            {
                return;
            }
            // Mirrors ChangeFirstSortOrder, with SecondSortColumn as both the compared value and
            // the undo value.
            Mivotor.Common.LogicUtil.Commands.ChangeCommand<string> sortOrderCommand = new Mivotor.Common.LogicUtil.Commands.ChangeCommand<string>(
                CommandId_ChangeSecondSortOrder,
                CommandId_ChangeSecondSortOrder,
                ReportViewResources.COMMAND_NAME_CHANGE_SORT_ORDER,
                ReportViewResources.COMMAND_NAME_CHANGE_SORT_ORDER,
                sortId,
                oldProps.SecondSortColumn);

            TryExecuteCommand(sortOrderCommand);
        }

        #endregion Sources and Filters

        #region Column Properties
        /// <summary>
        /// Changes a column header for the selected column
        /// </summary>
        /// <param name="formula"></param>
        public void ChangeColumnHeader(string formula)
        {
            // An invalid or missing selection makes GetColumn return null in the overload, so
            // nothing changes.
            ChangeColumnHeader(this.SelectedColumnIndex, formula);
        }

        /// <summary>
        /// Changes a column formula for the selected column.
        /// </summary>
        /// <param name="formula"></param>
        public void ChangeColumnFormula(string formula)
        {
            // Same selected-index path as ChangeColumnHeader, but for the body formula.
            ChangeColumnFormula(this.SelectedColumnIndex, formula);
        }

        public void ChangeColumnHeader(int index, string formula)
        {
            // GetColumn's guards handle bad indexes, so no separate range check is needed here.
            DataAuditTrailReportTableColumn column = this.GetColumn(index);
            if (column == null)
            {
                return;
            }
            // Compares the header formula text; setting the same text creates no command.
            string formerHeader = column.HeaderFormula.Formula;
            if (formerHeader == formula)
            {
                return;
            }
            // The edit is made on a copy; the untouched original becomes the undo data.
            DataAuditTrailReportTableColumn newColumn = new DataAuditTrailReportTableColumn(column);
            newColumn.SetHeaderFormula(formula);
            // Both ColumnData entries share one description index, so undo and redo replace the
            // same column.
            DescriptionIndex descIndex = this.Table.GetDescriptionIndex((ColumnIndex)index);
            ColumnData prevColumnData = new ColumnData(descIndex, column);
            ColumnData currColumnData = new ColumnData(descIndex, newColumn);
            // Forward applies the changed column and undo restores the previous one, with
            // EditColumn as the id in both directions.
            Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnData[]> changeColumnHeaderCommand = new Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnData[]>(
                CommandId_EditColumn,
                CommandId_EditColumn,
                ReportViewResources.COMMAND_NAME_CHANGE_HEADER_FORMULA,
                ReportViewResources.COMMAND_NAME_CHANGE_HEADER_FORMULA,
                new ColumnData[] { currColumnData },
                new ColumnData[] { prevColumnData });
            this.TryExecuteCommand(changeColumnHeaderCommand);
        }

        public void ChangeColumnFormula(int index, string formula)
        {
            DataAuditTrailReportTableColumn column = this.GetColumn(index);
            if (column == null)
            {
                return;
            }
            // Compares the body formula text; an unchanged formula creates no command.
            string formerFormula = column.Formula.Formula;
            if (formerFormula == formula)
            {
                return;
            }
            // As with the header, a copy is edited and the original is kept for undo.
            DataAuditTrailReportTableColumn newColumn = new DataAuditTrailReportTableColumn(column);
            newColumn.SetFormula(formula);
            DescriptionIndex descIndex = this.Table.GetDescriptionIndex((ColumnIndex)index);
            ColumnData prevColumnData = new ColumnData(descIndex, column);
            ColumnData currColumnData = new ColumnData(descIndex, newColumn);
            // Same shape as the header command, but named as a formula change.
            Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnData[]> changeColumnHeaderCommand = new Mivotor.Common.LogicUtil.Commands.ChangeCommand<ColumnData[]>(
                CommandId_EditColumn,
                CommandId_EditColumn,
                ReportViewResources.COMMAND_NAME_CHANGE_FORMULA,
                ReportViewResources.COMMAND_NAME_CHANGE_FORMULA,
                new ColumnData[] { currColumnData },
                new ColumnData[] { prevColumnData });
            this.TryExecuteCommand(changeColumnHeaderCommand);
        }
        #endregion Column Properties




        #region IColumnViewModel Members


        void IColumnViewModel.ShowReportColumnPropertiesDialog()
        {
            // Opens the column property page directly, without the index check that EditColumn
            // performs.
            this.ChangeCommandTarget.ShowTableProperties(typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages.ColumnPropertiesPropertyPage));
        }
        #endregion
    }
}
