/*
 * Builds undoable change commands for the settings and columns of an integration report table, and
 * exposes them to dialogs through several view-model interfaces. The static Build methods compare
 * a new value with the current one and return null when they are equal; otherwise they return a
 * ChangeCommand that carries both values and a display name for each direction. The instance
 * properties query the current table and its properties from the change command target on every
 * access, build the matching command and pass it to TryExecuteCommand. Inserting and removing
 * columns packs column descriptions into ExpandedColumnsChangeData, and a successful insert then
 * opens the column properties page. When a header formula is empty, the header getters fall back
 * to default headers taken from the selected column's formula and channel or injection selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration {
	/// <summary>
	/// Holds almost no state of its own: Table and TableProperties are queried again on every
	/// access, so a getter always reflects the current table. Only the channel flag, the lazily
	/// created header provider and the two auto-properties live here.
	/// </summary>
	internal class IntegrationReportTableCommands : EditableColumnsReportTableCommands, IColumnViewModel, ISortAndGroupViewModel, IApplyToTrendPlotViewModel, IFixedChannelOfColumnViewModel, IPeakCriteriaViewModel, IDefaultHeaderProvider {
		/// <summary>
		/// Ids that tell a ChangeCommand which table setting it changes. The string value of
		/// CommandId_TableChannelSelection differs from its constant name, so code that matches on
		/// it must use the constant and not the name.
		/// </summary>
		public const string CommandId_IncludeIdentifiedPeaks = "IncludeIdentifiedPeaks";
		public const string CommandId_IncludeUnidentifiedPeaks = "IncludeUnidentifiedPeaks";
		public const string CommandId_IncludeComponentTable = "IncludeComponentTable";
		public const string CommandId_SortByPeakNumber = "SortByPeakNumber";
		public const string CommandId_SortFormula = "SortFormula";
		public const string CommandId_ReportOnlyLastRowOfGroup = "ReportOnlyLastRowOfGroup";
		public const string CommandId_IgnoreCaseComparingTextResults = "IgnoreCaseComparingTextResults";
		public const string CommandId_Cm6SortOrder = "Cm6SortOrder";
		public const string CommandId_TableChannelSelection = "FixedChannelName";
		public const string CommandId_InsertColumn = "InsertColumn";
		public const string CommandId_RemoveColumn = "RemoveColumn";
		public const string CommandId_EditColumn = "EditColumn";
		public const string CommandId_ColumnOrder = "ColumnOrder";
		public const string CommandId_SortChannel = "SortChannel";

		public const string CommandId_CustomConditions = "CustomConditions";
		public const string CommandId_UseCustomConditions = "UseCustomConditions";
		public const string CommandId_ShowTubesOutsideFractions = "ShowTubesOutsideFractions";

		/// <summary>
		/// Keys passed to QueryStatusObject to fetch objects from the change command target.
		/// </summary>
		public const string QueryId_TableReportContext = "TableReportContext";
		public const string QueryId_IntegrationTableProperties = "IntegrationTableProperties";
		public const string QueryId_AvailableFixedChannels = "AvailableFixedChannels";
		public const string QueryId_ChannelProvider = "ChannelProvider";

		public const string StatusChanged_TableProperties = "TableProperties";

		/// <summary>
		/// Set once by the constructor. It decides whether the "{all}" special channel is offered
		/// and whether ColumnRequiresChannel can ever be true.
		/// </summary>
		private readonly bool m_SupportsColumnChannels;

		/// <summary>
		/// Created on the first component or injection header request, using the custom formula
		/// source as it is at that moment, and reused for the life of this object after that.
		/// </summary>
		private DefaultHeaderProviderBase m_BaseHeaderProvider;

		/// <summary>
		/// The cast throws if QueryTable returns another type. A null result passes through as
		/// null, which is why the callers check Table for null.
		/// </summary>
		public IntegrationReportTableBase Table {
			get {
				return (IntegrationReportTableBase) QueryTable();
			}
		}

		public IntegrationReportTableCommands(IChangeCommandTarget changeCommandTarget, bool supportsColumnChannels)
			: base(changeCommandTarget) {
			m_SupportsColumnChannels = supportsColumnChannels;
		}

		/// <summary>
		/// The display names follow the direction of the change. For false to true, commandName is
		/// commandNameToTrue and the undo name is commandNameToFalse; for true to false they are
		/// swapped. Equal values give null, so the equality checks in the public builders repeat
		/// this test.
		/// </summary>
		private static IChangeCommand BoolValueCommand(string commandId, bool newValue, bool oldValue,
			string commandNameToTrue, string commandNameToFalse) {
			if (oldValue == newValue) {
				//nothing changed, no modifying command needed.
				return null;
			}
			string commandName = newValue ? commandNameToTrue : commandNameToFalse;
			string undoCommandName = oldValue ? commandNameToTrue : commandNameToFalse;
			ChangeCommand<bool> command = new ChangeCommand<bool>(commandId, commandId, commandName,
				undoCommandName, newValue, oldValue);
			return command;
		}

		/// <summary>
		/// Clamps negative amounts to zero. For example, -1.5 becomes 0, while 0 and 2.0 are
		/// returned unchanged.
		/// </summary>
		private static decimal CheckAndCorrectDecimalNotLessZero(decimal value) {
			//if value is less than 0, return 0.
			if (value < 0.0M) {
				return 0.0M;
			}
			return value;
		}

		/// <summary>
		/// Returns null when there is no change; otherwise it returns a bool command whose name
		/// states whether identified peaks are now included.
		/// </summary>
		public static IChangeCommand BuildIncludeIdentifiedPeaksCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_IncludeIdentifiedPeaks, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_INCLUDE_IDENTIFIED_PEAKS,
				Properties.Resources.COMMAND_NAME_DO_NOT_INCLUDE_IDENTIFIED_PEAKS);
		}

		/// <summary>
		/// Same pattern as the identified-peaks builder, but for the unidentified-peaks setting.
		/// </summary>
		public static IChangeCommand BuildIncludeUnidentifiedPeaksCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_IncludeUnidentifiedPeaks, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_INCLUDE_UNIDENTIFIED_PEAKS,
				Properties.Resources.COMMAND_NAME_DO_NOT_INCLUDE_UNIDENTIFIED_PEAKS);
		}

		/// <summary>
		/// Same pattern, for including the component table.
		/// </summary>
		public static IChangeCommand BuildIncludeComponentTableCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				// Nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_IncludeComponentTable, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_INCLUDE_COMPONENT_TABLE,
				Properties.Resources.COMMAND_NAME_DO_NOT_INCLUDE_COMPONENT_TABLE);
		}

		/// <summary>
		/// The true direction is named by the caller-supplied commandName. The false direction is
		/// named from the sort formula through COMMAND_NAME_SORT_BY_FORMULA_1, so undoing a switch
		/// to the default sort order names the formula sort it returns to.
		/// </summary>
		private static IChangeCommand BuildSortByPeakNumberCommand(bool newValue, bool oldValue, string formula,
			string commandName) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_SortByPeakNumber, newValue, oldValue,
				commandName,
				string.Format(Properties.Resources.COMMAND_NAME_SORT_BY_FORMULA_1, formula));
		}

		/// <summary>
		/// The name for the true direction depends on the table mode. Integration mode uses the
		/// peak number; otherwise IncludeComponentTable chooses between component number and
		/// unidentified peak group number. properties must not be null, because it is read without
		/// a check.
		/// </summary>
		public static IChangeCommand BuildSortByPeakNumberCommand(bool newValue, IntegrationReportTableProperties properties) {
			string commandName = Properties.Resources.COMMAND_NAME_SORT_BY_PEAK_NUMBER;
			if (!properties.IsIntegrationTableMode) {
				// At this point we are dealing with a component table.
				commandName = properties.IncludeComponentTable ? Properties.Resources.COMMAND_NAME_SORT_BY_COMPONENT_NUMBER : Properties.Resources.COMMAND_NAME_SORT_BY_UNIDENTIFIED_PEAK_GROUP_NUMBER;
			}
			return BuildSortByPeakNumberCommand(newValue, properties.SortByPeakNumber, properties.SortFormula, commandName);
		}

		/// <summary>
		/// Both names are formatted with a formula, so the undo label shows the old formula. The
		/// comparison is plain string equality, so null and an empty string count as a change.
		/// </summary>
		public static IChangeCommand BuildSortFormulaCommand(string newValue, string oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return new ChangeCommand<string>(CommandId_SortFormula, CommandId_SortFormula,
				string.Format(Properties.Resources.COMMAND_NAME_SORT_BY_FORMULA_1, newValue), string.Format(Properties.Resources.COMMAND_NAME_SORT_BY_FORMULA_1, oldValue), newValue, oldValue);
		}

		/// <summary>
		/// With null properties there is no old value to compare against, so no command is built.
		/// </summary>
		public static IChangeCommand BuildSortFormulaCommand(string newValue, IntegrationReportTableProperties properties) {
			if (properties != null) {
				return BuildSortFormulaCommand(newValue, properties.SortFormula);
			}
			return null;
		}

		/// <summary>
		/// Uses the same name for both directions, since a channel change reads the same either
		/// way.
		/// </summary>
		public static IChangeCommand BuildSortChannelCommand(string newValue, string oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}

			return new ChangeCommand<string>(CommandId_SortChannel, CommandId_SortChannel,
				Properties.Resources.COMMAND_NAME_CHANGE_SORT_CHANNEL,
				Properties.Resources.COMMAND_NAME_CHANGE_SORT_CHANNEL, newValue, oldValue);
		}

		/// <summary>
		/// A null newValue produces no command, so this overload cannot set the sort channel to
		/// null.
		/// </summary>
		public static IChangeCommand BuildSortChannelCommand(string newValue, IntegrationReportTableProperties properties) {
			if (properties != null && newValue != null) {
				return BuildSortChannelCommand(newValue, properties.SortChannel);
			}
			return null;
		}

		/// <summary>
		/// Bool command naming whether only the last row of each group is reported or all rows are.
		/// </summary>
		public static IChangeCommand BuildReportOnlyLastRowOfGroupCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_ReportOnlyLastRowOfGroup, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_REPORT_ONLY_LAST_ROW_OF_EACH_GROUP,
				Properties.Resources.COMMAND_NAME_REPORT_ALL_ROWS_OF_EACH_GROUP);
		}

		/// <summary>
		/// Like the other overloads that take only properties, this one reads properties without a
		/// null check, so the caller must supply a non-null value.
		/// </summary>
		public static IChangeCommand BuildReportOnlyLastRowOfGroupCommand(bool newValue, IntegrationReportTableProperties properties) {
			return BuildReportOnlyLastRowOfGroupCommand(newValue, properties.ReportOnlyLastRowOfGroup);
		}

		/// <summary>
		/// Bool command for case-insensitive comparison of text results while sorting and grouping.
		/// </summary>
		public static IChangeCommand BuildIgnoreCaseComparingTextResultsCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_IgnoreCaseComparingTextResults, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_IGNORE_CASE_COMPARING_TEXT_RESULTS,
				Properties.Resources.COMMAND_NAME_DONT_IGNORE_CASE_COMPARING_TEXT_RESULTS);
		}

		public static IChangeCommand BuildIgnoreCaseComparingTextResultsCommand(bool newValue, IntegrationReportTableProperties properties) {
			return BuildIgnoreCaseComparingTextResultsCommand(newValue, properties.IgnoreCaseComparingTextResults);
		}

		/// <summary>
		/// Bool command for the Cm6 sort order setting, built with the same null-on-equal rule.
		/// </summary>
		public static IChangeCommand BuildCm6SortOrderCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}

			return BoolValueCommand(CommandId_Cm6SortOrder, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_USE_CM6_SORT_ORDER,
				Properties.Resources.COMMAND_NAME_DONT_USE_CM6_SORT_ORDER);
		}

		public static IChangeCommand BuildCm6SortOrderCommand(bool newValue, IntegrationReportTableProperties properties) {
			return BuildCm6SortOrderCommand(newValue, properties.Cm6SortOrder);
		}

		/// <summary>
		/// Values are compared with ==, and one name serves both directions.
		/// </summary>
		public static IChangeCommand BuildColumnGroupingCommand(ColumnGrouping newValue, ColumnGrouping oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return new ChangeCommand<ColumnGrouping>(CommandId_ColumnOrder, CommandId_ColumnOrder,
				Properties.Resources.COMMAND_NAME_CHANGE_COLUMN_GROUPING,
				Properties.Resources.COMMAND_NAME_CHANGE_COLUMN_GROUPING,
				newValue, oldValue);
		}

		public static IChangeCommand BuildColumnGroupingCommand(ColumnGrouping newValue, IntegrationReportTableProperties tableProperties) {
			return BuildColumnGroupingCommand(newValue, tableProperties.ColumnGrouping);
		}

		/// <summary>
		/// Compares with == and, like the grouping command, uses a single name for both do and
		/// undo.
		/// </summary>
		public static IChangeCommand BuildChangeTableChannelSelectionCommand(TableChannelSelection newValue, TableChannelSelection oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			string commandName = Properties.Resources.COMMAND_NAME_CHANGE_TABLE_CHANNEL_SELECTION;
			return new ChangeCommand<TableChannelSelection>(CommandId_TableChannelSelection,
				CommandId_TableChannelSelection, commandName, commandName, newValue, oldValue);
		}

		public static IChangeCommand BuildChangeTableChannelSelectionCommand(TableChannelSelection newValue, IntegrationReportTableProperties properties) {
			return BuildChangeTableChannelSelectionCommand(newValue, properties.ChannelSelection);
		}

		/// <summary>
		/// Bool command that switches the custom peak conditions on or off.
		/// </summary>
		public static IChangeCommand BuildUseCustomConditionsCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_UseCustomConditions, newValue, oldValue,
			Properties.Resources.COMMAND_NAME_ENABLE_CUSTOM_PEAK_CONDITION,
			Properties.Resources.COMMAND_NAME_DISABLE_CUSTOM_PEAK_CONDITION);
		}

		/// <summary>
		/// An instance method, unlike the other builders. Its inputs are the serialized condition
		/// strings, so two condition sets count as equal exactly when they serialize to the same
		/// text.
		/// </summary>
		public IChangeCommand BuildCustomConditionsCommand(string newValue, string oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return new ChangeCommand<string>(CommandId_CustomConditions, CommandId_CustomConditions,
				Properties.Resources.COMMAND_NAME_SET_CUSTOM_PEAK_CONDITION,
				Properties.Resources.COMMAND_NAME_SET_CUSTOM_PEAK_CONDITION, newValue, oldValue);
		}

		/// <summary>
		/// The same data object is passed as both the new and the old value. The ids and names pair
		/// insert with remove, and RemoveColumns builds the mirror image with them swapped, so one
		/// data type serves both directions.
		/// </summary>
		public static ChangeCommand<ExpandedColumnsChangeData> BuildInsertColumnCommand(IntegrationReportTableBase table,
			DescriptionIndex descriptionIndex, ReportTableColumnHeader newColumn) {
			ExpandedColumnsChangeData newColumnData = new ExpandedColumnsChangeData(table.LayoutInfo);
			newColumnData.AddDescription(descriptionIndex, newColumn);

			ChangeCommand<ExpandedColumnsChangeData> command = new ChangeCommand<ExpandedColumnsChangeData>(
				CommandId_InsertColumn, CommandId_RemoveColumn, Properties.Resources.COMMAND_NAME_INSERT_COLUMN,
				Properties.Resources.COMMAND_NAME_REMOVE_COLUMN, newColumnData, newColumnData);
			return command;
		}

		public static IChangeCommand BuildShowTubesOutsideFractionsCommand(bool newValue, bool oldValue) {
			if (oldValue == newValue) {
				//nothing changed, no command needed to execute.
				return null;
			}
			return BoolValueCommand(CommandId_ShowTubesOutsideFractions, newValue, oldValue,
				Properties.Resources.COMMAND_NAME_SHOWTUBESOUTSIDEFRACTIONS,
				Properties.Resources.COMMAND_NAME_HIDETUBESOUTSIDEFRACTIONS);
		}



		/// <summary>
		/// Peak and chromatogram are set from the current data presentation context only when the
		/// queried object is a ReportTableContextBase; any other object is returned unchanged. The
		/// queried object itself is modified. The environment query must return non-null, because
		/// its Context is read before the status query runs.
		/// </summary>
		private static IReportObject GetTableReportContextForDialog(IChangeCommandTarget target) {
			DataPresentationContextHelper helper = new DataPresentationContextHelper(GetEnvironment(target).Context);

			IReportObject tableReportContext = target.QueryStatusObject<IReportObject>(QueryId_TableReportContext);			
			var integrationReportTableContext = tableReportContext as ReportTableContextBase;

			if (integrationReportTableContext != null) {
				integrationReportTableContext.Peak = helper.CurrentPeak;
				integrationReportTableContext.Chromatogram = helper.CurrentChromatogram;
			}					
			return tableReportContext;
		}

		private static IntegrationReportTableBase GetTable(IChangeCommandTarget target) {
			return target.QueryStatusObject<IntegrationReportTableBase>(QueryId_Table);
		}

		private static IDataPresentationEnvironment GetEnvironment(IChangeCommandTarget target) {
			return target.QueryStatusObject<IDataPresentationEnvironment>(QueryId_Environment);
		}

		/// <summary>
		/// Validates the insertion index, builds the column (a copy of templateColumn, or a new one
		/// from the table's initial injection selection and custom formula source), resolves where
		/// its description goes, runs the insert command and opens the column page only when the
		/// command succeeds.
		/// </summary>
		public static void InsertColumn(IChangeCommandTarget target, ColumnIndex columnIndex, IntegrationReportTableColumn templateColumn) {
			IntegrationReportTableBase table = GetTable(target);
			if (!IsValidInsertionIndexOnVisibleTable(table, columnIndex)) {
				return;
			}

			//prepare the new column from templateColumn or create new IntegrationReportTableColumn if templateColumn was not provided
			IntegrationReportTableColumn newColumn = (templateColumn == null) ? new IntegrationReportTableColumn(table.InitialColumnInjectionSelection, table.GetCustomFormulaSource())
				: new IntegrationReportTableColumn(templateColumn);

			DescriptionIndex descriptionIndex = table.GetDescriptionIndex(columnIndex);
			// When the display index maps to no description (Value -1), the new description is
			// appended after the last one. For example, with 4 descriptions it goes to index 4.
			if (descriptionIndex.Value == -1) {
				// directly append the new column
				descriptionIndex = new DescriptionIndex(table.NumberOfDescriptions);
			}

			ChangeCommand<ExpandedColumnsChangeData> insertColumnCommand = BuildInsertColumnCommand(table,
				descriptionIndex, newColumn);

			// The properties page opens only for an OK result, so a rejected insert shows no
			// dialog.
			MayExecuteResult result = target.TryExecuteCommand(insertColumnCommand);
			if (result == MayExecuteResult.OK) {
				// show the column dialog
				ReportTableExtensions.ShowTableProperties(target, typeof(ColumnPropertiesPropertyPage));
			}
		}

		/// <summary>
		/// One column description can expand into several display columns. The selection is
		/// therefore reduced to distinct descriptions, and for each of them the saved state of
		/// every expanded column index is stored together with the description in the command data.
		/// </summary>
		public static void RemoveColumns(IChangeCommandTarget target, ColumnSelection selection) {
			IntegrationReportTableBase table = GetTable(target);
			if (!IsValidOnVisibleTable(table, selection)) {
				return;
			}

			ExpandedColumnsChangeData removeColumnsAndSavedFormats = new ExpandedColumnsChangeData(table.LayoutInfo);

			IEnumerable<ColumnData> distinctDescriptions = GetDistinctColumnData(table, selection);
			foreach (ColumnData columnData in distinctDescriptions) {
				removeColumnsAndSavedFormats.AddDescription(columnData.DescriptionIndex, columnData.Column);

				foreach (ColumnIndex columnIndex in table.GetColumnIndices(columnData.DescriptionIndex)) {
					removeColumnsAndSavedFormats.AddStoredFormat(columnIndex,
						columnData.WithSavedState(table.GetSavedState(columnIndex)));
				}
			}

			// The do and undo ids and names are the reverse of BuildInsertColumnCommand, and the
			// same data serves as both new and old value.
			ChangeCommand<ExpandedColumnsChangeData> removeColumnCommand = new ChangeCommand<ExpandedColumnsChangeData>(
				CommandId_RemoveColumn, CommandId_InsertColumn, Properties.Resources.COMMAND_NAME_REMOVE_COLUMN,
				Properties.Resources.COMMAND_NAME_INSERT_COLUMN, removeColumnsAndSavedFormats, removeColumnsAndSavedFormats);
			target.TryExecuteCommand(removeColumnCommand);
		}

		/// <summary>
		/// The index is only checked here; it is not passed to the properties page.
		/// </summary>
		public static void EditColumn(IChangeCommandTarget target, ColumnIndex columnIndex) {
			IntegrationReportTableBase table = GetTable(target);
			if (!IsValidIndexOnVisibleTable(table, columnIndex)) {
				return;
			}

			ReportTableExtensions.ShowTableProperties(target, typeof(ColumnPropertiesPropertyPage));
		}

		/// <summary>
		/// Opens the column properties page without checking the table or any selection.
		/// </summary>
		public static void ShowColumnProperties(IChangeCommandTarget target) {
			ReportTableExtensions.ShowTableProperties(target, typeof(ColumnPropertiesPropertyPage));
		}







		/// <summary>
		/// Returns null when there is no table or the index is not a valid column.
		/// </summary>
		internal IntegrationReportTableColumn GetColumnDescription(ColumnIndex columnIndex) {
			IntegrationReportTableColumn column = null;
			IntegrationReportTableBase table = Table;
			if (table != null && table.IsValidColumnIndex(columnIndex)) {
				column = table.GetColumnDescription(columnIndex);
			}
			return column;
		}

		/// <summary>
		/// Casts the integer selection index. An invalid index yields null through
		/// GetColumnDescription.
		/// </summary>
		internal IntegrationReportTableColumn SelectedColumn {
			get {
				return GetColumnDescription((ColumnIndex) SelectedColumnIndex);
			}
		}

		#region IColumnViewModel

		public IReportObject ReportContext {
			get {
				return GetTableReportContextForDialog(ChangeCommandTargetLink);
			}
		}

		/// <summary>
		/// Getters gather the value across all currently selected columns into a MultiValue.
		/// Setters apply it to the whole ColumnSelection.
		/// </summary>
		public MultiValue<string> Formula {
			get {
				return GetForCurrentColumns(col => col.GetFormula());
			}
			set {
				SetColumnFormula(ColumnSelection, value);
			}
		}

		public MultiValue<string> UnitFormula {
			get {
				return GetForCurrentColumns(col => col.GetUnitFormula());
			}
			set {
				SetColumnUnitFormula(ColumnSelection, value);
			}
		}

		public MultiValue<string> HeaderFormula {
			get {
				return GetForCurrentColumns(col => col.GetHeaderFormula());
			}
			set {
				SetColumnHeaderFormula(ColumnSelection, value);
			}
		}

		/// <summary>
		/// Reads the cached body number format of each column, while the setter writes through
		/// SetColumnBodyFormat.
		/// </summary>
		public MultiValue<string> Format {
			get {
				return GetForCurrentColumns(col => col.CachedColumnInformation.BodyNumberFormat);
			}
			set {
				SetColumnBodyFormat(ColumnSelection, value);
			}
		}

		/// <summary>
		/// The fallback uses only the single selected column index, not the whole selection. An
		/// empty injection formula is replaced by the default injection header computed from that
		/// column's formula.
		/// </summary>
		public MultiValue<string> InjectionHeader {
			get {
				string injectionString = GetForCurrentColumns(col => col.GetInjectionFormula());

				// If the injection header string is empty, display a default header string with current selection
				IntegrationReportTableBase table = Table;
				if (table != null && string.IsNullOrEmpty(injectionString)) {
					int current = SelectedColumnIndex;
					if (table.IsValidColumnIndex((ColumnIndex) current)) {
						IntegrationReportTableColumn column = table.GetColumnDescription((ColumnIndex) current);
						injectionString = GetDefaultInjectionHeader(column.Formula);
					}
				}

				return injectionString;
			}
			set {
				SetColumnInjectionHeaderFormula(ColumnSelection, value);
			}
		}

		/// <summary>
		/// An empty channel formula is replaced by GetDefaultChannelHeader for the selected
		/// column's formula. That method also looks at the column's fixed channel.
		/// </summary>
		public MultiValue<string> ChannelHeader {
			get {
				string channelHeaderString = GetForCurrentColumns(col => col.GetChannelFormula());

				// If the channel header string is empty, display a default string with current selection
				IntegrationReportTableBase table = Table;
				if (table != null && string.IsNullOrEmpty(channelHeaderString)) {
					int current = SelectedColumnIndex;
					if (table.IsValidColumnIndex((ColumnIndex) current)) {
						IntegrationReportTableColumn column = table.GetColumnDescription((ColumnIndex) current);

						channelHeaderString = GetDefaultChannelHeader(column.Formula);
					}
				}

				return channelHeaderString;
			}
			set {
				SetColumnChannelHeaderFormula(ColumnSelection, value);
			}
		}

		/// <summary>
		/// The local variable holds the component formula despite its name. When it is empty, the
		/// default component header of the selected column's formula is used.
		/// </summary>
		public MultiValue<string> ComponentHeader {
			get {
				string channelHeaderString = GetForCurrentColumns(col => col.GetComponentFormula());

				// If the channel header string is empty, display a default string with current selection
				IntegrationReportTableBase table = Table;
				if (table != null && string.IsNullOrEmpty(channelHeaderString)) {
					int current = SelectedColumnIndex;
					if (table.IsValidColumnIndex((ColumnIndex) current)) {
						IntegrationReportTableColumn column = table.GetColumnDescription((ColumnIndex) current);

						channelHeaderString = GetDefaultComponentHeader(column.Formula);
					}
				}

				return channelHeaderString;
			}
			set {
				SetColumnComponentHeaderFormula(ColumnSelection, value);
			}
		}

		/// <summary>
		/// Forwards to the shared replace logic and tags the change with CommandId_EditColumn.
		/// </summary>
		void IColumnViewModel.ReplaceColumnSettingsWith(string formula, string header, string unit, string format,
			string injectionHeader, string channelHeader, string componentHeader) {

			ReplaceColumnSettingsWith(formula, header, unit, format, injectionHeader, channelHeader, componentHeader, CommandId_EditColumn);
		}

		public void EditColumn() {
			EditColumn(ChangeCommandTarget, (ColumnIndex) SelectedColumnIndex);
		}

		/// <summary>
		/// Inserts the currently selected column as a new column before the selected column.
		/// </summary>
		public void InsertColumn() {
			// When the selected index is not a valid column, SelectedColumn is null, and
			// InsertColumn then builds a fresh column from table defaults, provided the index
			// passes its insertion check.
			InsertColumn(ChangeCommandTarget, (ColumnIndex) SelectedColumnIndex, SelectedColumn);
		}

		/// <summary>
		/// Appends a new empty column at the end of the table.
		/// The user is taken to the column properties page directly to specify the content of the new column.
		/// </summary>
		public void AppendColumn() {
			// Goes through the table's own InsertAndEditColumn rather than the command builders.
			// The position is one past the last column; with 5 columns it is 5.
			IReportTable table = Table;
			if (table != null) {
				int last = table.NumberOfColumns;
				if (table.CanInsertColumn(last)) {
					table.InsertAndEditColumn(last);
				}
			}
		}

		public void DeleteColumn() {
			RemoveColumns(ChangeCommandTarget, ColumnSelection);
		}

		/// <summary>
		/// False when no table is available, so the UI can disable the action.
		/// </summary>
		public bool CanInsertColumn {
			get {
				IntegrationReportTableBase table = Table;
				return (table != null) && table.CanInsertColumn(SelectedColumnIndex);
			}
		}

		public bool CanAppendColumn {
			get {
				IReportTable table = Table;
				return (table != null) && table.CanInsertColumn(table.NumberOfColumns);
			}
		}

		/// <summary>
		/// Explicit interface member; without a table, customization is reported as not allowed.
		/// </summary>
		bool IColumnViewModel.AllowFormulaCustomization {
			get {
				IntegrationReportTableBase table = Table;
				return (table != null) && table.IsFormulaCustomizationAllowed;
			}
		}

		void IColumnViewModel.ShowReportColumnPropertiesDialog() {
			ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, typeof(ColumnPropertiesPropertyPage));
		}
		#endregion

		#region ISortAndGroupViewModel

		/// <summary>
		/// These sort and group members read TableProperties without a null check, unlike
		/// GetProperty, so they need a table to be present.
		/// </summary>
		bool ISortAndGroupViewModel.UseDefaultSortOrder {
			get {
				return TableProperties.SortByPeakNumber;
			}
			set {
				ChangeCommandTarget.TryExecuteCommand(BuildSortByPeakNumberCommand(value, TableProperties));
			}
		}

		string ISortAndGroupViewModel.SortFormula {
			get {
				return TableProperties.SortFormula;
			}
			set {
				ChangeCommandTarget.TryExecuteCommand(BuildSortFormulaCommand(value, TableProperties));
			}
		}

		bool ISortAndGroupViewModel.IgnoreCaseComparingTextResults {
			get {
				return TableProperties.IgnoreCaseComparingTextResults;
			}
			set {
				ChangeCommandTarget.TryExecuteCommand(BuildIgnoreCaseComparingTextResultsCommand(value, TableProperties));
			}
		}

		bool ISortAndGroupViewModel.ReportOnlyLastRowOfGroup {
			get {
				return TableProperties.ReportOnlyLastRowOfGroup;
			}
			set {
				ChangeCommandTarget.TryExecuteCommand(BuildReportOnlyLastRowOfGroupCommand(value, TableProperties));
			}
		}

		void ISortAndGroupViewModel.ShowSortAndGroupPropertiesDialog() {
			// The predicate accepts either dialog type, so the same call works for integration
			// tables and component tables.
			ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, (t) => t == typeof(IntegrationReportTableGroupingOptionsDialog) || t == typeof(CompTableRprtTableSortOptionsDialog));
		}
		#endregion

		/// <summary>
		/// Fetched fresh from the target on each access; no copy is kept.
		/// </summary>
		public IntegrationReportTableProperties TableProperties {
			get {
				return ChangeCommandTarget.QueryStatusObject<IntegrationReportTableProperties>(QueryId_IntegrationTableProperties);
			}
		}

		/// <summary>
		/// Table is used without a null check.
		/// </summary>
		void IApplyToTrendPlotViewModel.ApplyToTrendPlot(ChartType3DModePair chartTypeInfo) {
			Table.ApplyToTrendPlot(chartTypeInfo);
		}

		MultiValue<string> IFixedChannelOfColumnViewModel.FixedChannelOfColumn {
			get {
				return GetForCurrentColumns(c => c.FixedChannelName);
			}
			set {
				SetFixedChannelOfColumn(ColumnSelection, value);
			}
		}

		/// <summary>
		/// The flag is tested first, so when column channels are not supported the columns are not
		/// inspected. Otherwise the result is true if at least one selected column requires a
		/// channel.
		/// </summary>
		bool IFixedChannelOfColumnViewModel.ColumnRequiresChannel {
			get {
				return m_SupportsColumnChannels && GetForCurrentColumns(rc => rc.RequiresChannel).Any(e => e);
			}
		}

		/// <summary>
		/// A missing channel provider is replaced by NullChannelProvider, so the query result is
		/// never dereferenced as null.
		/// </summary>
		IEnumerable<string> IFixedChannelOfColumnViewModel.GetAvailableChannels() {
			IChannelProvider provider = ChangeCommandTarget.QueryStatusObject<IChannelProvider>(QueryId_ChannelProvider) ??
			                            new NullChannelProvider();
			return provider.GetAvailableChannels().Select(info => info.Name);
		}

		/// <summary>
		/// Each item pairs a display name with the value stored as FixedChannelName. An empty
		/// string means the selected channel, and "{all}" is offered only when column channels are
		/// supported. GetDefaultChannelHeader recognises these same values.
		/// </summary>
		IEnumerable<SpecialItem> IFixedChannelOfColumnViewModel.GetSpecialChannels() {
			yield return new SpecialItem(Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL, string.Empty);
			if (m_SupportsColumnChannels) {
				yield return new SpecialItem(Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_ALL_CHANNELS, "{all}");
			}
			yield return new SpecialItem(Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_HIGHEST_RESPONSE, "{consolidated}");
			yield return new SpecialItem(Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_HIGHEST_RESPONSE_PER_DETECTOR, "{consolidated_per_detector}");
			yield return new SpecialItem(Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_QUANTIFICATION_CHANNEL, "{quantification}");
		}

		/// <summary>
		/// A plain auto-property, not backed by the table properties or by any command.
		/// </summary>
		internal bool IncludeTentativePeaks { get; set; }

		/// <summary>
		/// The defaults used when no table properties exist are true for identified peaks and false
		/// for the other flags.
		/// </summary>
		public bool IncludeIdentifiedPeaks {
			get {
				return GetProperty(p => p.IncludeIdentifiedPeaks, true);
			}
			set {
				ExecuteSetPropertyCommand(p => BuildIncludeIdentifiedPeaksCommand(value, p.IncludeIdentifiedPeaks));
			}
		}

		public bool IncludeUnidentifiedPeaks {
			get {
				return GetProperty(p => p.IncludeUnidentifiedPeaks, false);
			}
			set {
				ExecuteSetPropertyCommand(p => BuildIncludeUnidentifiedPeaksCommand(value, p.IncludeUnidentifiedPeaks));
			}
		}

		public bool IncludeComponentTable {
			get {
				return GetProperty(p => p.IncludeComponentTable, false);
			}
			set {
				ExecuteSetPropertyCommand(p => BuildIncludeComponentTableCommand(value, p.IncludeComponentTable));
			}
		}

		public bool UseCustomConditions {
			get {
				return GetProperty(p => p.UseCustomConditions, false);
			}
			set {
				ExecuteSetPropertyCommand(p => BuildUseCustomConditionsCommand(value, p.UseCustomConditions));
			}
		}

		/// <summary>
		/// Conditions are exchanged as serialized strings, both for display and for the change
		/// comparison. The default is null.
		/// </summary>
		public string CustomConditions {
			get {
				return GetProperty(p => CustomConditionsHelper.Serialize(p.CustomConditions), null);
			}
			set {
				ExecuteSetPropertyCommand(p => BuildCustomConditionsCommand(value, CustomConditionsHelper.Serialize(p.CustomConditions)));
			}
		}

		/// <summary>
		/// Returns defaultValue instead of calling getter when no table properties can be queried.
		/// </summary>
		private T GetProperty<T>(Func<IntegrationReportTableProperties, T> getter, T defaultValue) {
			IntegrationReportTableProperties properties = TableProperties;
			return properties != null ? getter(properties) : defaultValue;
		}

		/// <summary>
		/// Does nothing without a table. When a table exists, the properties are handed to getter
		/// unchecked, and the command is executed on the table rather than on ChangeCommandTarget.
		/// </summary>
		private void ExecuteSetPropertyCommand(Func<IntegrationReportTableProperties, IChangeCommand> getter) {
			IntegrationReportTableBase table = Table;
			if (table != null) {
				IntegrationReportTableProperties properties = TableProperties;
				IChangeCommand command = getter(properties);
				table.TryExecuteCommand(command);
			}
		}

		

		#region IDefaultHeaderProvider members

		/// <summary>
		/// When set, this column takes precedence over SelectedColumn in the default header methods
		/// below.
		/// </summary>
		public IntegrationReportTableColumn CurrentColumn { get; set; }

		/// <summary>
		/// Order of checks: special cases from the base provider win first. If the formula needs a
		/// channel, consolidated and quantification selections use the channel selection's display
		/// name; any other fixed name except empty or "{all}" is returned as is when it is a macro
		/// and otherwise prepared as a header; all remaining cases give "chm.channel". If the
		/// formula needs no channel, the result is an empty string literal.
		/// </summary>
		public virtual string GetDefaultChannelHeader(ReportFormula formula) {
			string headerString = DefaultHeaderProviderBase.EvaluateChannelHeaderSpecialCases(formula);
			IntegrationReportTableColumn currentColumn = CurrentColumn ?? SelectedColumn;
			if (!string.IsNullOrEmpty(headerString)) {
				return headerString;
			}

			if (formula.RequiresChannel(this.GetCustomFormulaSource())) {
				// if the channel was an empty string, replace with Channel.
				if (currentColumn != null) {
					// This switch compares case-sensitively, while the "{all}" test below ignores
					// case. An empty or "{all}" fixed channel falls through to "chm.channel".
					switch (currentColumn.FixedChannelName) {
						case "{consolidated}":
						case "{consolidated_per_detector}":
						case "{quantification}":
							headerString = currentColumn.ChannelSelection.ToDisplayName();
							return DefaultHeaderProviderBase.PrepareAsHeader(headerString);
					}
					if (!string.IsNullOrEmpty(currentColumn.FixedChannelName) &&
					    !string.Equals("{all}",
						    currentColumn.FixedChannelName, StringComparison.InvariantCultureIgnoreCase)) {
						if (DefaultHeaderProviderBase.IsMacro(currentColumn.FixedChannelName)) {
							return currentColumn.FixedChannelName;
						}
						return DefaultHeaderProviderBase.PrepareAsHeader(currentColumn.FixedChannelName);
					}

				}
				return "chm.channel";
			}
			return "\"\"";
		}

		/// <summary>
		/// Delegates entirely to the shared base provider, creating it on first use.
		/// </summary>
		public virtual string GetDefaultComponentHeader(ReportFormula formula) {
			if (m_BaseHeaderProvider == null) {
				m_BaseHeaderProvider = new DefaultHeaderProviderBase(this.GetCustomFormulaSource());
			}
			return m_BaseHeaderProvider.GetDefaultComponentHeader(formula);
		}

		/// <summary>
		/// A column that selects the first injection with an identified peak gets that selection's
		/// display name as its header; every other case is delegated to the base provider.
		/// </summary>
		public virtual string GetDefaultInjectionHeader(ReportFormula formula) {
			if (m_BaseHeaderProvider == null) {
				m_BaseHeaderProvider = new DefaultHeaderProviderBase(this.GetCustomFormulaSource());
			}

			IntegrationReportTableColumn currentColumn = CurrentColumn ?? SelectedColumn;
			if (currentColumn != null &&
				currentColumn.InjectionSelection.Mode == ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak) {
				return DefaultHeaderProviderBase.PrepareAsHeader(currentColumn.InjectionSelection.ToDisplayName());
			}

			return m_BaseHeaderProvider.GetDefaultInjectionHeader(formula);
		}

		#endregion

	}
}
