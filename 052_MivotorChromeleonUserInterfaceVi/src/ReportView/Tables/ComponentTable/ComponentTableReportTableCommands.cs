/*
 * Exposes column editing for a component report table as a view model and sends each change
 * through the command target link as a named change command. Each property getter collects one
 * value per currently selected column into a MultiValue through GetForCurrentColumns. Each setter
 * passes the value and the current ColumnSelection to a base-class setter method. Table is queried
 * again on every access, so the insert and append checks guard against a null table. Column
 * removal saves column state first so that its command can name an insert command as its inverse.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable
{
    /// <summary>
    /// Report Table Commands for ComponentTableReportTable
    /// </summary>
    class ComponentTableReportTableCommands: EditableColumnsReportTableCommands, IColumnViewModel
    {
        /// <summary>
        /// CommandId_RemoveColumn
        /// </summary>
        public const string CommandId_RemoveColumn = "RemoveColumn";
        /// <summary>
        /// CommandId_InsertColumn
        /// </summary>
        public const string CommandId_InsertColumn = "InsertColumn";
        /// <summary>
        /// CommandId_EditColumn
        /// </summary>
        public const string CommandId_EditColumn = "EditColumn";
        /// <summary>
        /// QueryId_ReportContext
        /// </summary>
        public const string QueryId_ReportContext = "ReportContext";
        
        /// <summary>
        /// Creates an instance of <see cref="ComponentTableReportTableCommands"/>
        /// </summary>
        /// <param name="commandTarget"></param>
        public ComponentTableReportTableCommands(IChangeCommandTarget commandTarget) : base(commandTarget)
        {
        }
        /// <summary>
        /// Gets the associated <see cref="ComponentTableReportTable"/>
        /// </summary>
        public new ComponentTableReportTable Table
        {
            // Hard cast: a null result stays null, but a table of any other type throws
            // InvalidCastException.
            get { return (ComponentTableReportTable)QueryTable(); }
        }
        
        #region ColumnCommands

        /// <summary>
        /// Remove Column
        /// </summary>
        /// <param name="selection"></param>
        public void RemoveColumn(ColumnSelection selection)
        {
            // A selection that does not fit the current table is dropped silently, and no command
            // is created.
            if (!selection.IsValidFor(Table))
            {
                return;
            }

            // The column data is captured before the command is built, so the command carries the
            // state that its paired insert column command would need to put the columns back.
            ColumnData[] columnDataWithSavedState = GetColumnDataWithSavedState(Table, selection);

            // The type arguments are the selection being removed and the saved column data. The
            // first id and name describe the removal, and the second pair describes the insert
            // that reverses it.
            var removeCommand = new ChangeCommand<ColumnSelection, ColumnData[]>(
                CommandId_RemoveColumn, 
                CommandId_InsertColumn,
                Properties.Resources.COMMAND_NAME_REMOVE_COLUMN, 
                Properties.Resources.COMMAND_NAME_INSERT_COLUMN,
                selection, 
                columnDataWithSavedState);

            // Execution is left to the command target link rather than changing the table directly
            // here.
            ChangeCommandTargetLink.TryExecuteCommand(removeCommand);
        }

        #endregion ColumnCommands


        public IReportObject ReportContext
        {
            // Read from the command target link by the status id "ReportContext" on every access.
            // Nothing is cached.
            get { return ChangeCommandTargetLink.QueryStatusObject<IReportObject>(QueryId_ReportContext); }
            
        }

        public MultiValue<String> Formula
        {
            // Gets one formula per selected column. The setter applies the given value to the
            // current ColumnSelection.
            get { return GetForCurrentColumns(col => col.GetFormula()); }
            set { SetColumnFormula(ColumnSelection, value);}
        }
        
    
        public MultiValue<String> UnitFormula
        {
            get { return GetForCurrentColumns(col => col.GetUnitFormula()); }
            set { SetColumnUnitFormula(ColumnSelection, value); }
        }

        public MultiValue<String> HeaderFormula
        {
            get { return GetForCurrentColumns<String>(col => col.GetHeaderFormula()); }
            set { SetColumnHeaderFormula(ColumnSelection, value); }
        }

        public MultiValue<String> Format
        {
            // Unlike the neighbouring properties, this reads the column's cached body number
            // format instead of calling a formula getter.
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

        public void EditColumn()
        {
        }
        
        public void InsertColumn()
        {  
        }

        public void DeleteColumn()
        {  
            // Removes whatever ColumnSelection currently holds, subject to the validity check in
            // RemoveColumn.
            RemoveColumn(ColumnSelection);
        }

        /// <summary>
        /// Append a new column at the end
        /// </summary>
        public void AppendColumn()
        {
            IReportTable table = Table;
            // With no table the count falls back to 0, but the next check still requires a table,
            // so nothing is inserted. For a table with 5 columns, index 5 is one past the last
            // column, so the new column goes at the end.
            int numberOfColumns = table != null ? table.NumberOfColumns : 0;

            if (table != null && table.CanInsertColumn(numberOfColumns))
            {
                table.InsertAndEditColumn(numberOfColumns);
            }
        }

        public void ReplaceColumnSettingsWith(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
        {
            // Forwards to the overload that also takes a command id, tagging the edit with
            // "EditColumn".
            this.ReplaceColumnSettingsWith(
                formula, header, unit, format, injectionHeader, channelHeader, componentHeader,
                CommandId_EditColumn);
        }

        /// <summary>
        /// gets a value indicating whether a column can be inserted at the current position
        /// (this is used to enable/disable insert column button on the ribbon)
        ///</summary>
        public bool CanInsertColumn
        {
            get
            {
                ComponentTableReportTable table = Table;

                // The selected column index is used as the insert position.
                return table != null && table.CanInsertColumn(SelectedColumnIndex);
            }
        }

        /// <summary>
        /// gets a value indicating whether a column can be appended at the end
        /// (this is used to enable/disable append column button on the ribbon)
        ///</summary>
        public bool CanAppendColumn
        {
            get
            {
                IReportTable table = Table;

                // Uses the same test as AppendColumn. For three columns, position 3 is checked.
                return table != null && table.CanInsertColumn(table.NumberOfColumns);
            }
        }

        #region Implementation of IColumnViewModel

        bool IColumnViewModel.AllowFormulaCustomization
        {
            get
            {
                ComponentTableReportTable table = Table;
                // Returns false when there is no table.
                return table != null && table.IsFormulaCustomizationAllowed;
            }
        }

        void IColumnViewModel.ShowReportColumnPropertiesDialog()
        {
            // Opens the table properties on the column properties page, using the change command
            // target.
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, typeof(PropertyPages.ColumnPropertiesPropertyPage));
        }

        #endregion
    }
}
