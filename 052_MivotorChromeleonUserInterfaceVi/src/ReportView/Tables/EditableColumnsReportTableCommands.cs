/*
 * Wraps a change-command target and turns column edits on a report table into change commands that
 * carry both the new and the old values. The selection and the table are read through status
 * queries keyed by the string ids below. Selected display indices are resolved to distinct column
 * headers, each keyed by its description index. Each column's current value is compared with the
 * requested one, so only columns that actually differ go into the command. No command is sent when
 * there is no table or nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
	/// <summary>This class provides the commands that are applicable for columns to
	/// report tables that support column availability
	/// </summary>
	internal class EditableColumnsReportTableCommands : ReportTableBaseCommands
	{
		#region constants

		/// <summary>Command to set the formula(s) of a column</summary>
		/// <remarks>Data including the columns to set the formulas for and the new formulas</remarks>
		public const string CommandId_SetColumnFormula = "SetColumnFormula";

		/// <summary>Command to replace the settings of a column with the specified settings</summary>
		/// <remarks>Data including the settings to use for replacing the settings of the selected column</remarks>
		public const string CommandId_ReplaceColumnSettings = "ReplaceColumnSettings";
		/// <summary>
		/// Command id used by SetVisibleAdditionalHeaderRows; its string value starts with "Set",
		/// unlike the constant's name, so listeners must match on the value.
		/// </summary>
		public const string CommandId_VisibleAdditionalHeaderRows = "SetVisibleAdditionalHeaderRows";


        /// <summary>Query to get the currently selected columns</summary>
        public const string QueryId_ColumnSelection = "ColumnSelection";

        /// <summary>Query to get the column header of the specified column</summary>
        public const string QueryId_ColumnHeader = "ColumnHeader";

        /// <summary>Query to get the number of selected columns</summary>
        public const string QueryId_NumberOfSelectedColumns = "NumberOfSelectedColumns";

		/// <summary>Query to get the table</summary>
		public const string QueryId_Table = "Table";

        /// <summary>
        /// Query ids for the visible and available additional header rows; this class itself never
        /// issues them.
        /// </summary>
        public const string QueryId_VisibleAdditionalHeaderRows = "GetVisibleAdditionalHeaderRows";
        public const string QueryId_AvailableAdditionalHeaderRows = "GetAvailableAdditionalHeaderRows";

        /// <summary>
        /// Query id declared for other users of this class; nothing here sends it.
        /// </summary>
        public const string QueryId_SupportsDataTrending = "SupportsDataTrending";


        ///<summary>Notified when the column setting of the currently selected column changed</summary>
		public const string StatusChanged_SelectedColumnSettingsChanged = "SelectedColumnSettingsChanged";

        /// <summary>
        /// Status-change ids that this class declares but does not raise itself.
        /// </summary>
        public const string StatusChanged_SelectedColumnIndexChanged = "SelectedColumnIndexChanged";

        public const string StatusChanged_SelectionChanged = "SelectionChanged";

		#endregion

		#region constructors
		/// <summary>Constructor</summary>
		/// <param name="commandTarget">the command target that this command wrapper is based in</param>
		public EditableColumnsReportTableCommands(IChangeCommandTarget commandTarget)
			: base(commandTarget)
		{

		}
		#endregion

        #region properties

        /// <summary>
        /// Queries the target on every access, so two reads may differ; a null answer becomes
        /// ColumnSelection.Empty, so callers never see null.
        /// </summary>
        public ColumnSelection ColumnSelection
        {
            get { return ChangeCommandTargetLink.QueryStatusObject<ColumnSelection>(QueryId_ColumnSelection) ?? ColumnSelection.Empty; }
        }

		/// <summary>
		/// Casts the selection's selected index to a plain int for callers that index by number.
		/// </summary>
		protected int SelectedColumnIndex
		{
			get { return (int)ColumnSelection.SelectedColumnIndex; }
		}

        /// <summary>
        /// QueryTable may return null here; the decision is left to ColumnSelection.IsValidFor.
        /// </summary>
        public bool SelectedColumnIsValid
        {
            get { return ColumnSelection.IsValidFor(QueryTable()); }
        }
		
		/// <summary>
		/// False when the selection is invalid or there is no table; otherwise the table itself
		/// decides whether the selected columns may be deleted.
		/// </summary>
		public bool CanDeleteColumn
		{
			get
			{
				if (!SelectedColumnIsValid)
				{
					return false;
				}
				IReportTable reportTable = QueryTable();
				return reportTable != null && reportTable.CanDeleteColumn(ColumnSelection);
			}
		}
		#endregion

        #region private methods

		/// <summary>
		/// The &amp;&amp; chain short-circuits, so a null table is never dereferenced, and Visible
		/// is read only after the index check passes.
		/// </summary>
		protected static bool IsValidIndexOnVisibleTable(ReportTableBase table, ColumnIndex columnIndex)
		{
			return table != null && table.IsValidColumnIndex((int)columnIndex) && table.Visible;
		}

		/// <summary>
		/// Visibility is checked only after the selection proves valid for the table.
		/// </summary>
		protected static bool IsValidOnVisibleTable(ReportTableBase table, ColumnSelection selection)
		{
			return selection.IsValidFor(table) && table.Visible;
		}

		/// <summary>
		/// Uses CanInsertColumn rather than IsValidColumnIndex, so the table alone judges which
		/// insertion positions are allowed.
		/// </summary>
		protected static bool IsValidInsertionIndexOnVisibleTable(ReportTableBase table, ColumnIndex columnIndex)
		{
			return table != null && table.CanInsertColumn((int)columnIndex) && table.Visible;
		}

		/// <summary>
		/// The three overloads send the same query with an int, a ColumnIndex or a DescriptionIndex
		/// argument.
		/// </summary>
		protected ReportTableColumnHeader GetColumnHeader(int columnIndex)
		{
			return ChangeCommandTargetLink.QueryStatusObject<ReportTableColumnHeader>(QueryId_ColumnHeader, columnIndex);
		}

        protected ReportTableColumnHeader GetColumnHeader(ColumnIndex columnIndex)
        {
            return ChangeCommandTargetLink.QueryStatusObject<ReportTableColumnHeader>(QueryId_ColumnHeader, columnIndex);
        }

        protected ReportTableColumnHeader GetColumnHeader(DescriptionIndex columnIndex)
        {
            return ChangeCommandTargetLink.QueryStatusObject<ReportTableColumnHeader>(QueryId_ColumnHeader, columnIndex);
        }

		/// <summary>
		/// Lazy iterator. It trims the selection to indices valid for the table and drops repeated
		/// header objects, so several display columns showing one header yield one entry. For
		/// example, if indices 2 and 5 map to the same header, only the entry for index 2 is
		/// produced.
		/// </summary>
		protected static IEnumerable<ColumnData> GetDistinctColumnData( EditableColumnsReportTable table, ColumnSelection selection)
		{
			var validSelection = selection.ValidSelectionFor(table);
			HashSet<ReportTableColumnHeader> columnsSet = new HashSet<ReportTableColumnHeader>();
			foreach (var index in validSelection.Indices)
			{
				int selectedColumnIndex = (int)index;
				// The index is cast to int and back into ColumnIndex before the header lookup.
				ReportTableColumnHeader column = table.GetColumnHeader((ColumnIndex)selectedColumnIndex);
				if (!columnsSet.Add(column))
					continue;
				DescriptionIndex descriptionIndex = table.GetDescriptionIndex(new ColumnIndex(selectedColumnIndex));

				yield return new ColumnData(descriptionIndex, column, customFormulaSource: GetCustomFormulaSource(table));
			}
		}

		protected static ColumnData[] GetColumnData(EditableColumnsReportTable table, ColumnSelection selection )
		{
			return GetDistinctColumnData(table, selection).ToArray();
		}

        protected static ColumnData[] GetColumnDataWithSavedState(EditableColumnsReportTable table, ColumnSelection selection)
        {
            // Each description index is mapped back to its first display column to fetch the saved
            // state; if that description has no column indices, First throws
            // InvalidOperationException.
            return GetDistinctColumnData(table, selection).Select(cd => cd.WithSavedState(table.GetSavedState(table.GetColumnIndices(cd.DescriptionIndex).First()))).ToArray();
        }

        /// <summary>
        /// Lazy: headers are queried one by one as the sequence is enumerated, and columns the
        /// target answers with null are skipped.
        /// </summary>
        private IEnumerable<ReportTableColumnHeader> GetCurrentColumns()
        {
            return ColumnSelection.Indices
                .Select(index => GetColumnHeader(index))
                .Where(column => column != null);
        }

        /// <summary>
        /// Applies func to every non-null current column header and passes the results to a
        /// MultiValue.
        /// </summary>
        protected MultiValue<T> GetForCurrentColumns<T>(Func<ReportTableColumnHeader, T> func)
        {
            return new MultiValue<T>(GetCurrentColumns().Select(func));
        }

        /// <summary>
        /// Every SetColumn… setter sends CommandId_SetColumnFormula; the ColumnProperty stored in
        /// each data item tells the edits apart. This one targets the body formula.
        /// </summary>
        public void SetColumnFormula(ColumnSelection selection, string formula)
        {
            SetColumnValue(GetColumns(selection), formula, oc => oc.GetFormula(),
                           ColumnProperty.Body,Resources.COMMAND_NAME_SET_COLUMN_FORMULA);
			
        }

		/// <summary>
		/// Does nothing without a table. Otherwise the current visible rows become the command's
		/// old value, and the command is sent even when they equal the new rows.
		/// </summary>
		public void SetVisibleAdditionalHeaderRows( AdditionalHeaderRows rows)
		{
			EditableColumnsReportTable table = QueryTable();
			if (table != null)
			{
				AdditionalHeaderRows oldRows = table.GetVisibleAdditionalHeaderRows();
				ChangeCommand<AdditionalHeaderRows> command =
					new ChangeCommand<AdditionalHeaderRows>(
						CommandId_VisibleAdditionalHeaderRows, CommandId_VisibleAdditionalHeaderRows,
						Resources.COMMAND_NAME_CHANGE_HEADER_ROWS_VISIBILITY,
						Resources.COMMAND_NAME_CHANGE_HEADER_ROWS_VISIBILITY, rows, oldRows);
				ChangeCommandTarget.TryExecuteCommand(command);
			}
		}

        public void SetColumnHeaderFormula(ColumnSelection selection, string formula)
        {
            SetColumnValue(GetColumns(selection),formula, oc => oc.GetHeaderFormula(),
                ColumnProperty.Header,Resources.COMMAND_NAME_SET_COLUMN_HEADER);
        }

        public void SetColumnUnitFormula(ColumnSelection selection, string formula)
        {
            SetColumnValue(GetColumns(selection), formula, oc => oc.GetUnitFormula(),
                           ColumnProperty.Unit, Resources.COMMAND_NAME_SET_COLUMN_UNIT);
        }

        /// <summary>
        /// The old value comes from the cached body number format, not from a formula getter.
        /// </summary>
        public void SetColumnBodyFormat(ColumnSelection selection, string format)
        {
            SetColumnValue(GetColumns(selection), format, oc => oc.CachedColumnInformation.BodyNumberFormat,
                  ColumnProperty.Format, Resources.COMMAND_NAME_SET_COLUMN_FORMAT);

        }

        public void SetColumnInjectionHeaderFormula(ColumnSelection selection, string formula)
        {
            SetColumnValue(GetColumns(selection), formula, oc => oc.GetInjectionFormula(),
                ColumnProperty.InjectionHeader, Resources.COMMAND_NAME_SET_COLUMN_HEADER);
        }

        public void SetColumnChannelHeaderFormula(ColumnSelection selection, string formula)
        {
            SetColumnValue(GetColumns(selection), formula, oc => oc.GetChannelFormula(),
               ColumnProperty.ChannelHeader, Resources.COMMAND_NAME_SET_COLUMN_HEADER);
        }

        public void SetColumnComponentHeaderFormula(ColumnSelection selection, string formula)
        {
            SetColumnValue(GetColumns(selection), formula, oc => oc.GetComponentFormula(),
              ColumnProperty.ComponentHeader, Resources.COMMAND_NAME_SET_COLUMN_HEADER);
        }


        public void SetFixedChannelOfColumn(ColumnSelection selection, string channel)
        {
            // A null or empty channel selects the "no fixed channel" command name; otherwise the
            // channel name is formatted into the name.
            string channelText = string.IsNullOrEmpty(channel) ? Resources.COMMAND_NAME_SET_NO_FIXED_CHANNEL: String.Format( Resources.COMMAND_NAME_SET_FIXED_CHANNEL_1, channel);
            // Only columns that require a channel are considered, so other selected columns keep
            // their settings.
            SetColumnValue(GetColumns(selection).Where(c => c.Column.RequiresChannel), channel, column => column.FixedChannelName, ColumnProperty.FixedChannel, channelText);
        }

		/// <summary>
		/// Builds the old values only for columns that differ, derives matching new values, and
		/// sends one command. For example, if three columns are selected and two already have
		/// formula "x", setting "x" sends a command for the third column only. If none differ,
		/// nothing is sent.
		/// </summary>
		private void SetColumnValue(IEnumerable<ColumnData> columns, string newValue, Func<ReportTableColumnHeader, string> oldValueSelector,
            ColumnProperty type, string commandName)
		{
			var data = GetChangedPropertyDatas(columns,oldValueSelector,newValue,type);
			if (data.Length > 0)
			{
				var newData = GetNewPropertyDatas(data, newValue);
				var command = new ChangeCommand<ColumnPropertyData<string>[]>(CommandId_SetColumnFormula, CommandId_SetColumnFormula,
					commandName, commandName, newData, data);
				ChangeCommandTargetLink.TryExecuteCommand(command);
			}
		}


		/// <summary>
		/// Keeps each item's column index and property type and replaces only the value; the order
		/// stays the same, so new and old arrays pair up by position.
		/// </summary>
		protected static ColumnPropertyData<T>[] GetNewPropertyDatas<T>(ColumnPropertyData<T>[] dataOld, T newValue)
		{
			return dataOld.Select(item =>
						 new ColumnPropertyData<T>(item.ColumnIndex, newValue, item.Type)).ToArray();
		}


		/// <summary>
		/// Lazy, and queries the table at enumeration time. It skips invalid column indices,
		/// invalid description indices and null headers, and it removes duplicates by description
		/// index value rather than by header object.
		/// </summary>
		protected IEnumerable<ColumnData> GetColumns(ColumnSelection selection)
		{
            var table = QueryTable();
            if (table == null)
                yield break;
            var columnsFound = new HashSet<int>();
			foreach (ColumnIndex columnIndex in selection.Indices)
			{
                if (!table.IsValidColumnIndex(columnIndex))
                    continue;
                var descriptionIndex = table.GetDescriptionIndex(columnIndex);
                if (!table.IsValidDescriptionIndex(descriptionIndex))
                    continue;
                var column = table.GetColumnHeader(descriptionIndex);
                if (column==null || !columnsFound.Add(descriptionIndex.Value))
                    continue;
                yield return new ColumnData(descriptionIndex, column, customFormulaSource: GetCustomFormulaSource(table));
			}
		}

		/// <summary>
		/// Returns null when the table, its Environment or the Context is null. Layout mode takes
		/// the current report definition, otherwise the current data presentation layout; the
		/// as-cast gives null when that object is not an ICustomFormulaSource.
		/// </summary>
		protected static ICustomFormulaSource GetCustomFormulaSource(EditableColumnsReportTable table)
		{
			if (table == null || table.Environment == null || table.Environment.Context == null) return null;
			var helper = new DataPresentationContextHelper(table.Environment.Context);

			if (table.LayoutModeEnabled)
			{
				return helper.CurrentReportDefinition as ICustomFormulaSource;
			}
			return helper.CurrentDataPresentationLayout as ICustomFormulaSource;
		}

		/// <summary>
		/// Same choice as the static overload, but it reads this object's Environment instead of
		/// the table's.
		/// </summary>
		protected virtual ICustomFormulaSource GetCustomFormulaSource()
		{
            EditableColumnsReportTable table = QueryTable();
            if (table == null || Environment == null || Environment.Context == null) return null;
            DataPresentationContextHelper helper = new DataPresentationContextHelper(Environment.Context);

            if (table.LayoutModeEnabled)
            {
                return helper.CurrentReportDefinition as ICustomFormulaSource;
            }
            return helper.CurrentDataPresentationLayout as ICustomFormulaSource;
		}

		/// <summary>
		/// Compares with object.Equals, which is null-safe; null and an empty string count as
		/// different. Each item records the old value, which GetNewPropertyDatas later swaps for
		/// the new one.
		/// </summary>
		protected static ColumnPropertyData<T>[] GetChangedPropertyDatas<T>(IEnumerable<ColumnData> columns, Func<ReportTableColumnHeader, T> oldValueSelector, T newValue,
			ColumnProperty type)
		{
			var dict = new List<ColumnPropertyData<T>>();
			foreach (ColumnData columnData in columns)
			{
				var oldValue = oldValueSelector(columnData.Column);
				if (!Equals(oldValue, newValue))
				{
					dict.Add(new ColumnPropertyData<T>(columnData.DescriptionIndex, oldValue, type));
				}
			}
			return dict.ToArray();
		}

		/// <summary>Gets the report table where commands of this object apply to</summary>
		public EditableColumnsReportTable QueryTable()
		{
			// Callers treat a null answer as "no table" and do nothing.
			return ChangeCommandTargetLink.QueryStatusObject<EditableColumnsReportTable>(QueryId_Table);
		}

		/// <summary>
		/// Reads the selection once and requires it to be valid on a visible table. Columns that
		/// IsChangedBySetting reports as unchanged are skipped. Every other column is cloned, all
		/// seven settings are applied to the clone, and the original header and the clone are
		/// paired under the same description index.
		/// </summary>
		protected void ReplaceColumnSettingsWith(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader, string commandId)
		{
			ColumnSelection selection = ColumnSelection;
            EditableColumnsReportTable table = QueryTable();
			if (!IsValidOnVisibleTable(table, selection))
			{
				return;
			}

			List<ColumnData> columns = new List<ColumnData>();
			List<ColumnData> newSettings = new List<ColumnData>();

			foreach (ColumnData columnData in GetColumnData(table, selection))
			{
				ReportTableColumnHeader columnHeader = columnData.Column;

				if (!columnHeader.IsChangedBySetting(
					formula, header, unit, format, injectionHeader, channelHeader, componentHeader))
				{
					continue;
				}

				ReportTableColumnHeader clonedColumn = columnHeader.Clone();
				// The clone takes the original's ColumnId, so the replacement carries the same id
				// as the column it replaces.
				clonedColumn.ColumnId = columnHeader.ColumnId;
				clonedColumn.SetFormula(formula);
				clonedColumn.SetHeaderFormula(header);
				clonedColumn.SetUnitFormula(unit);
				clonedColumn.SetInjectionFormula(injectionHeader);
                clonedColumn.SetChannelFormula(channelHeader);
                clonedColumn.SetComponentFormula(componentHeader);
				clonedColumn.CachedColumnInformation.BodyNumberFormat = format;

				DescriptionIndex descriptionIndex = columnData.DescriptionIndex;

				// The old and new ColumnData are built without a custom formula source, unlike
				// those from GetColumnData.
				columns.Add(new ColumnData(descriptionIndex, columnHeader));
				newSettings.Add(new ColumnData(descriptionIndex, clonedColumn));
			}

			// The command id comes from the caller, and the command is sent only when at least one
			// column actually changes.
			if (newSettings.Count > 0)
			{
				ChangeCommand<ColumnData[]> command = new ChangeCommand<ColumnData[]>(commandId, commandId,
					Resources.COMMAND_NAME_CHANGE_COLUMN, Resources.COMMAND_NAME_CHANGE_COLUMN,
					newSettings.ToArray(), columns.ToArray());

				ChangeCommandTargetLink.TryExecuteCommand(command);
			}
		}
		#endregion
	}
}
