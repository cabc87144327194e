/*
 * Adapts a frame table to the ribbon's sort-and-group and column view-model interfaces, turning
 * user edits into undoable change commands. Every read goes through the change command target by
 * query id, so table properties, report context and column descriptions are fetched fresh on each
 * access rather than cached. Every write first compares the requested value with the current one
 * and, only if it differs, builds a ChangeCommand with a do name and an undo name and hands it to
 * ChangeCommandTargetLink.TryExecuteCommand. Column insert and delete both carry
 * ExpandedColumnsChangeData and name each other as the undo id, so one command reverses the other.
 * Grouping is switched off, and the case and last-row options are read here but never written.
 */
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    internal class FrameTableCommand : EditableColumnsReportTableCommands, RibbonControls.ISortAndGroupViewModel, RibbonControls.ISortAndGroupViewModelOptions, RibbonControls.IColumnViewModel
    {
        /// <summary>
        /// Ids given to ChangeCommand as its do and undo ids; InsertColumn and DeleteColumn serve
        /// as each other's undo id.
        /// </summary>
        public static class Id
        {
            public const string
                FrameQueryDataModel = "FrameQueryDataModel",
                UseDefaultSortOrder = "UseDefaultSortOrder",
                SortFormula = "SortFormula",
                InsertColumn = "InsertColumn",
                EditColumn = "EditColumn",
                DeleteColumn = "DeleteColumn";
        }

        /// <summary>
        /// Keys passed to ChangeCommandTarget.QueryStatusObject to fetch the table's current state.
        /// </summary>
        public static class QueryId
        {
            public const string
                TableProperties = "TableProperties",
                ReportContext = "ReportContext",
                TableColumn = "TableColumn";
        }

        public static class Status
        {
            public const string
                SelectedColumnIndexChanged = "SelectedColumnIndexChanged",
                TableProperties = "TableProperties";
        }

        public FrameTableCommand(IChangeCommandTarget changeCommandTarget) : base(changeCommandTarget)
        {
        }

        private FrameTable GetTable()
        {
            // The cast throws InvalidCastException if the queried table is not a FrameTable; a
            // null result passes through, which the column members below test for.
            var result = (FrameTable)QueryTable();
            return result;
        }

        private FrameTableProperties GetTableProperties()
        {
            // Fetched anew on every call, so the getters below always reflect the properties the
            // target currently holds.
            var result = ChangeCommandTarget.QueryStatusObject<FrameTableProperties>(QueryId.TableProperties);
            return result;
        }

        private IReportObject GetReportContext()
        {
            var result = ChangeCommandTarget.QueryStatusObject<IReportObject>(QueryId.ReportContext);
            return result;
        }

        private FrameTableColumn GetColumnDescription(ColumnIndex index)
        {
            // The column index is passed as an extra query argument to pick which column
            // description the target returns.
            var result = ChangeCommandTarget.QueryStatusObject<FrameTableColumn>(QueryId.TableColumn, index);
            return result;
        }

        public IReportObject ReportContext => GetReportContext();

        bool RibbonControls.ISortAndGroupViewModel.UseDefaultSortOrder
        {
            get
            {
                var properties = GetTableProperties();

                // The target must supply properties here, because the result is dereferenced
                // without a null check.
                return properties.UseDefaultSortOrder;
            }

            set
            {
                // The old value is read back through the interface getter, i.e. from the current
                // table properties, not from a local field.
                bool oldValue = ((RibbonControls.ISortAndGroupViewModel)this).UseDefaultSortOrder;
                // Equal values are skipped so that no empty step lands on the undo stack.
                if (oldValue != value)
                {
                    var command = BuildSetUseDefaultSortOrderCommand(value, oldValue);
                    ChangeCommandTargetLink.TryExecuteCommand(command);
                }
            }
        }

        public static IChangeCommand BuildSetUseDefaultSortOrderCommand(bool newValue, bool oldValue)
        {
            // Equal values yield null instead of a command; the setter above never gets here with
            // equal values because it compares first.
            if (oldValue == newValue)
                return null; // no change
            // The two labels swap with the direction: for newValue true and oldValue false the do
            // label is CommandNameUseDefaultSortOrder and the undo label is
            // CommandNameUseSortFormula, and the reverse for false over true.
            string
                name = newValue
                    ? FrameTableResource.CommandNameUseDefaultSortOrder
                    : FrameTableResource.CommandNameUseSortFormula,
                undoName = newValue
                    ? FrameTableResource.CommandNameUseSortFormula
                    : FrameTableResource.CommandNameUseDefaultSortOrder;
            // The same id serves both directions; undo applies oldValue under the same id.
            var command = new ChangeCommand<bool>(Id.UseDefaultSortOrder, Id.UseDefaultSortOrder, name, undoName, newValue, oldValue);
            return command;
        }

        string RibbonControls.ISortAndGroupViewModel.SortFormula
        {
            get
            {
                var properties = GetTableProperties();

                return properties.SortFormula;
            }

            set
            {
                string oldValue = ((RibbonControls.ISortAndGroupViewModel)this).SortFormula;
                // String inequality here is ordinal and case-sensitive, and null and empty count
                // as different values.
                if (oldValue != value)
                {
                    var command = BuildSetSortFormulaCommand(value, oldValue);
                    ChangeCommandTargetLink.TryExecuteCommand(command);
                }
            }
        }

        public static IChangeCommand BuildSetSortFormulaCommand(string newValue, string oldValue)
        {
            if (oldValue == newValue)
                return null; // no change

            // Both labels embed a formula: changing "frame.frameId" to "x" gives a do label built
            // with "x" and an undo label built with "frame.frameId".
            string
                name = string.Format(CultureInfo.CurrentCulture, FrameTableResource.CommandNameSortFormula, newValue),
                undoName = string.Format(CultureInfo.CurrentCulture, FrameTableResource.CommandNameSortFormula, oldValue);
            var command = new ChangeCommand<string>(Id.SortFormula, Id.SortFormula, name, undoName, newValue, oldValue);
            return command;
        }

        bool RibbonControls.ISortAndGroupViewModelOptions.EnableGrouping => false; // no grouping for frame table

        bool RibbonControls.ISortAndGroupViewModel.IgnoreCaseComparingTextResults
        {
            get
            {
                var properties = GetTableProperties();

                // FrameTableProperties returns false for this option in every case, and the setter
                // below discards its value, so it always reads as off.
                return properties.IgnoreCaseComparingTextResults;
            }

            set
            {
                // not applicable
            }
        }

        bool RibbonControls.ISortAndGroupViewModel.ReportOnlyLastRowOfGroup
        {
            get
            {
                var properties = GetTableProperties();

                return properties.ReportOnlyLastRowOfGroup;
            }

            set
            {
                // not applicable
            }
        }

        void RibbonControls.ISortAndGroupViewModel.ShowSortAndGroupPropertiesDialog()
        {
            // Opens the table properties on the sort options view.
            ChangeCommandTarget.ShowTableProperties(typeof(FrameTableSortOptionsView));
        }

        /// <summary>
        /// Each column getter below maps the current column selection through a lambda into a
        /// MultiValue; each setter casts the MultiValue back to a string and applies it to
        /// ColumnSelection through the base class setter.
        /// </summary>
        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.Formula
        {
            get
            {
                return this.GetForCurrentColumns(c => c.GetFormula());
            }

            set
            {
                SetColumnFormula(ColumnSelection, (string)value);
            }
        }

        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.UnitFormula
        {
            get
            {
                return this.GetForCurrentColumns(c => c.GetUnitFormula());
            }

            set
            {
                SetColumnUnitFormula(ColumnSelection, (string)value);
            }
        }

        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.HeaderFormula
        {
            get
            {
                return this.GetForCurrentColumns(c => c.GetHeaderFormula());
            }

            set
            {
                SetColumnHeaderFormula(ColumnSelection, (string)value);
            }
        }

        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.Format
        {
            get
            {
                // Unlike the other column values, the format is taken from the column's cached
                // information rather than from a formula getter.
                return this.GetForCurrentColumns(c => c.CachedColumnInformation.BodyNumberFormat);
            }

            set
            {
                SetColumnBodyFormat(ColumnSelection, (string)value);
            }
        }

        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.InjectionHeader
        {
            get
            {
                return this.GetForCurrentColumns(c => c.GetInjectionFormula());
            }

            set
            {
                SetColumnInjectionHeaderFormula(ColumnSelection, (string)value);
            }
        }

        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.ChannelHeader
        {
            get
            {
                return this.GetForCurrentColumns(c => c.GetChannelFormula());
            }

            set
            {
                SetColumnChannelHeaderFormula(ColumnSelection, (string)value);
            }
        }

        SharedClasses.MultiValue<string> RibbonControls.IColumnViewModel.ComponentHeader
        {
            get
            {
                return this.GetForCurrentColumns(c => c.GetComponentFormula());
            }

            set
            {
                SetColumnComponentHeaderFormula(ColumnSelection, (string)value);
            }
        }

        void RibbonControls.IColumnViewModel.EditColumn()
        {
            // Without a table, or with a selection that does not fit it, nothing happens; only the
            // selection's SelectedColumnIndex is passed on.
            var table = GetTable();
            if (table == null)
                return;
            var selection = ColumnSelection;
            if (!selection.IsValidFor(table))
                return;
            EditColumn(selection.SelectedColumnIndex);
        }

        void RibbonControls.IColumnViewModel.InsertColumn()
        {
            var index = SelectedColumnIndex;
            // The cast to ColumnIndex is not checked here; InsertColumn validates the index
            // itself.
            InsertColumn((ColumnIndex)index);
        }

        void RibbonControls.IColumnViewModel.DeleteColumn()
        {
            var selection = ColumnSelection;
            // DeleteColumn checks the selection against the table, so no check is needed here.
            DeleteColumn(selection);
        }

        void RibbonControls.IColumnViewModel.AppendColumn()
        {
            IReportTable table = GetTable();
            if (table == null)
                return;
            // Appending inserts one past the last column: a table with 5 columns gets index 5.
            // This path calls the table's InsertAndEditColumn directly instead of building a
            // command here.
            int index = table.NumberOfColumns;
            if (table.CanInsertColumn(index))
                table.InsertAndEditColumn(index);
        }

        void RibbonControls.IColumnViewModel.ReplaceColumnSettingsWith(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
        {
            // Replacing all column settings is recorded under the EditColumn command id.
            ReplaceColumnSettingsWith(formula, header, unit, format, injectionHeader, channelHeader, componentHeader, Id.EditColumn);
        }

        bool RibbonControls.IColumnViewModel.CanInsertColumn
        {
            get
            {
                IReportTable table = GetTable();
                // Uses the same index as InsertColumn, so the enabled state matches what the
                // insert action would accept.
                var result = table != null && table.CanInsertColumn(SelectedColumnIndex);
                return result;
            }
        }

        bool RibbonControls.IColumnViewModel.CanAppendColumn
        {
            get
            {
                IReportTable table = GetTable();
                // Uses the same end index as AppendColumn, so the button is enabled exactly when
                // an append is possible.
                var result = table != null && table.CanInsertColumn(table.NumberOfColumns);
                return result;
            }
        }

        bool RibbonControls.IColumnViewModel.AllowFormulaCustomization
        {
            get
            {
                IReportTable table = GetTable();
                var result = table != null && table.IsFormulaCustomizationAllowed;
                return result;
            }
        }

        void RibbonControls.IColumnViewModel.ShowReportColumnPropertiesDialog()
        {
            ShowColumnProperties();
        }

        public void ShowColumnProperties()
        {
            // Every column edit path ends in this column properties page.
            ChangeCommandTarget.ShowTableProperties(typeof(PropertyPages.ColumnPropertiesPropertyPage));
        }

        public void EditColumn(ColumnIndex columnIndex)
        {
            var table = GetTable();
            // Editing only opens the properties page; when the index check fails nothing happens.
            if (IsValidIndexOnVisibleTable(table, columnIndex))
                ShowColumnProperties();
        }

        public void InsertColumn(ColumnIndex columnIndex)
        {
            var table = GetTable();
            // An index that is not a valid insertion point ends the call without a command.
            if (!IsValidInsertionIndexOnVisibleTable(table, columnIndex))
                return;
            FrameTableColumn newColumn;
            DescriptionIndex newDescriptionIndex;
            // Inserting at an existing column copies that column's description and takes its
            // description index; otherwise, e.g. past the end, a new column is built from the
            // custom formula source and its description is appended at NumberOfDescriptions (3
            // descriptions give index 3).
            if (table.IsValidColumnIndex(columnIndex))
            {
                var columnDescription = GetColumnDescription(columnIndex);
                newColumn = new FrameTableColumn(columnDescription);
                newDescriptionIndex = table.GetDescriptionIndex(columnIndex);
            }
            else
            {
                ICustomFormulaSource customFormulaSource = this.GetCustomFormulaSource();
                newColumn = new FrameTableColumn(customFormulaSource);
                newDescriptionIndex = new DescriptionIndex(table.NumberOfDescriptions);
            }
            // The change data starts from the current column layout, and the same object is the
            // payload for both the insert and its DeleteColumn undo.
            var data = new SharedClasses.ExpandedColumnsChangeData(table.ColumnLayoutInfo);
            data.AddDescription(newDescriptionIndex, newColumn);
            var command = new ChangeCommand<SharedClasses.ExpandedColumnsChangeData>(Id.InsertColumn, Id.DeleteColumn,
                FrameTableResource.CommandNameInsertColumn, FrameTableResource.CommandNameDeleteColumn,
                data, data);
            var result = ChangeCommandTargetLink.TryExecuteCommand(command);
            // The properties page opens for the new column only when the command returned Ok; a
            // refused insert shows nothing.
            if (result == MayExecuteResult.Ok)
                ShowColumnProperties();
        }

        public void DeleteColumn(SharedClasses.ColumnSelection selection)
        {
            var table = GetTable();
            if (!selection.IsValidFor(table))
                return;
            var data = new SharedClasses.ExpandedColumnsChangeData(table.ColumnLayoutInfo);
            // One description can be shown at several column indices, so each distinct description
            // is added once while the saved state of each of its indices is stored as well,
            // letting the undo insert restore every shown column.
            var columnArray = GetDistinctColumnData(table, selection);
            foreach (var column in columnArray)
            {
                data.AddDescription(column.DescriptionIndex, column.Column);
                var indices = table.GetColumnIndices(column.DescriptionIndex);
                foreach (var index in indices)
                {
                    object savedState = table.GetSavedState(index);
                    var columnWithState = column.WithSavedState(savedState);
                    data.AddStoredFormat(index, columnWithState);
                }
            }
            // Mirrors InsertColumn: DeleteColumn is the do id and InsertColumn the undo id, with
            // one data object for both.
            var command = new ChangeCommand<SharedClasses.ExpandedColumnsChangeData>(Id.DeleteColumn, Id.InsertColumn, FrameTableResource.CommandNameDeleteColumn, FrameTableResource.CommandNameInsertColumn, data, data);
            ChangeCommandTargetLink.TryExecuteCommand(command);
        }
    }
}
