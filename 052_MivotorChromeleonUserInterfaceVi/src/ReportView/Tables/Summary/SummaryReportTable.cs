/*
 * Builds and renders a peak summary report in a spreadsheet. There is one body row per injection
 * and channel pair, and the columns come from formula-based column descriptions; one description
 * can expand into several column instances. DoRender first expands the descriptions into instances
 * and aligns the spreadsheet formats to the new layout. It then creates and sorts the rows and
 * renders the body once in full. After grouping rows by sort result, it renders the body again for
 * columns that use group statistics, optionally hides all but the last row of each group, and
 * finally renders the header rows. The IGroupStatisticsSource members read the shared render state
 * (current pass, row index and column index) to supply group values while a formula is being
 * evaluated, and change commands pass through MayExecute and Execute before being registered for
 * undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.LogicUtil.Types;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	internal class SummaryReportTable : EditableColumnsReportTable, IGroupStatisticsSource, ICmSerializable, IColumnInitializable, ILinkTarget, IChangeCommandTarget, ISortableReportTable
	{
		public const string TableId = "peak_summary";
		public const string RibbonId = "ribbon:peak_summary";
		/// <summary>
		/// Text written into every body cell of a column instance flagged as an ellipsis, instead
		/// of evaluating a formula.
		/// </summary>
		const string Ellipsis = "...";
		const string TableSelectionId = "TableSelection";
		const string SettingsId = "Settings";
		const string ColumnLayoutInfoId = "ColumnLayoutInfo";
		/// <summary>
		/// Created lazily by the Commands property; other places in this class construct their own
		/// SummaryReportTableCommands instead of using this one.
		/// </summary>
		SummaryReportTableCommands m_Commands;
		readonly SummaryReportTableData m_Data;
		List<SummaryReportTableRow> m_Rows;
		/// <summary>
		/// Stage of DoRender in progress. The group statistics members answer only in Pass2,
		/// IsPreparingRenderPass is true only in Pass1, and OnSelectionChanged ignores selection
		/// events unless this is NotRendering.
		/// </summary>
		RenderIteration m_CurrentRenderIteration = RenderIteration.NotRendering;
		/// <summary>
		/// Stages of DoRender in the order they run: Pass1 evaluates every body cell, Pass2
		/// re-evaluates only the columns marked as using table variables once row groups exist, and
		/// Pass3 hides rows so each group shows only its last row.
		/// </summary>
		internal enum RenderIteration
		{
			NotRendering,
			Pass1RenderFull,
			Pass2RenderIntegrationVariables,
			Pass3RenderGroups,
		}
		SummaryReportTableContext m_ReportContext;
		/// <summary>
		/// Ranges of consecutive body-row indices whose rows have equal sort results, built by
		/// GroupRowHeaders; each row also holds a reference to its own range in RowGroup.
		/// </summary>
		List<IndexRange> m_RowGroups;
		/// <summary>
		/// Index of the column instance, and in the next field of the body row, currently being
		/// evaluated; both are -1 outside RenderRow. The group statistics members use them to find
		/// the group and the referenced column for the formula in progress.
		/// </summary>
		int m_CurrentlyRenderingColumnIndex = -1;
		int m_CurrentlyRenderingRowIndex = -1;
		/// <summary>
		/// Peak selection captured at the start of each render; IsCurrentPeakSelectionChanged
		/// compares it with a fresh one to decide whether a sample change needs a full render.
		/// </summary>
		SummaryReportTablePeakSelection m_CurrentPeakSelection;
		LinkTargetChangeCommandTargetHelper m_LinkTargetChangeCommandTargetHelper;
		/// <summary>
		/// Column instances as laid out in the sheet, where one description may appear as several
		/// instances or as an ellipsis placeholder. Built lazily from the layout info, replaced by
		/// ExpandColumnDescriptions on each render, and set to null after deserialization so the
		/// next access rebuilds it.
		/// </summary>
		List<ColumnInstance> m_ColumnInstances;
		/// <summary>
		/// Description id of each sheet column from the last render or from deserialization;
		/// comparing it with the new layout lets spreadsheet formats move with columns when the
		/// number of instances of a description changes.
		/// </summary>
		ColumnInstanceLayoutInfo m_ColumnLayoutInfo;
		ColumnDescriptionList<SummaryReportTableColumn> m_ColumnDescriptions;
		
		/// <summary>
		/// Cache for GetKnownTypes, which the CmDataContract attribute names; filled on first use.
		/// </summary>
		static List<Type> m_KnownTypes;

		public SummaryReportTable() : this(false) { }

		/// <summary>
		/// The flag goes to SummaryReportTableData; the parameterless constructor passes false, and
		/// a derived class can pass true.
		/// </summary>
		protected SummaryReportTable(bool isUsedAsCalibrationHistory)
		{
			IsDuringInitialize = false;
			m_LinkTargetChangeCommandTargetHelper = new LinkTargetChangeCommandTargetHelper(this);
			// Forwards status changes from the link settings helper as this table's own status
			// changes.
			m_LinkTargetChangeCommandTargetHelper.StatusChanged += OnLinkSettingsChangeCommandTargetHelper_StatusChanged;
			m_Data = new SummaryReportTableData(isUsedAsCalibrationHistory);
			// Any change of the table properties goes through Properties_Changed, which re-renders
			// the table and flags it as modified.
			m_Data.Properties.Changed += Properties_Changed;
			Properties.VisibleAdditionalHeaderRows = GetAvailableAdditionalHeaderRows();
			AdditionalHeaderRows allVisibleAdditionalHeaderRows = GetAvailableAdditionalHeaderRows();
			// Header rows are laid out as header row 0 and unit row 1, followed by the additional
			// rows in the order Injection, Channel, Component, each taking the next free index.
			// With the set returned in this class (Channel and Component), Injection is skipped,
			// ChannelRow becomes 2 and ComponentRow becomes 3, which fills the four rows declared
			// by NumberOfHeaderRows.
			HeaderRow = 0;
			UnitRow = 1;
			int availableAdditionalHeaderRow = 2;
			if (ContainsAdditionalHeaderRow(allVisibleAdditionalHeaderRows, AdditionalHeaderRows.Injection))
			{
				InjectionRow = availableAdditionalHeaderRow++;
			}
			if (ContainsAdditionalHeaderRow(allVisibleAdditionalHeaderRows, AdditionalHeaderRows.Channel))
			{
				ChannelRow = availableAdditionalHeaderRow++;
			}
			if (ContainsAdditionalHeaderRow(allVisibleAdditionalHeaderRows, AdditionalHeaderRows.Component))
			{
				ComponentRow = availableAdditionalHeaderRow;
			}
		}

		internal SummaryReportTableData Data
		{
			get { return m_Data; }
		}

		SummaryReportTableProperties Properties
		{
			get { return Data.Properties; }
		}

		ColumnDescriptionList<SummaryReportTableColumn> ColumnDescriptions
		{
			get
			{
				// Rebuilds the wrapper whenever Data.Columns refers to a different list object, so
				// edits made through ColumnDescriptions always reach the list that Data currently
				// holds.
				if (m_ColumnDescriptions == null || m_ColumnDescriptions.InnerList != Data.Columns)
				{
					m_ColumnDescriptions = new ColumnDescriptionList<SummaryReportTableColumn>(Data.Columns);
				}
				return m_ColumnDescriptions;
			}
		}

		List<ColumnInstance> ColumnInstances
		{
			get
			{
				// Without a render yet, instances are created from the descriptions and the stored
				// layout info; DoRender later replaces them with the expanded instances.
				if (m_ColumnInstances == null)
				{
					m_ColumnInstances = ColumnInstance.CreateDefaultInstances(ColumnDescriptions, m_ColumnLayoutInfo).ToList();
				}
				return m_ColumnInstances;
			}
		}

		List<SummaryReportTableRow> Rows
		{
			get { return m_Rows; }
		}

		internal SummaryReportTableContext ReportContext
		{
			get
			{
				// One shared context is reused and overwritten by CreateTableRow, RenderHeaderRows
				// and RenderRow. Code that must not disturb it, such as GetAllGroupValues and
				// OnDoubleClick, creates its own SummaryReportTableContext.
				if (m_ReportContext == null)
				{
					m_ReportContext = new SummaryReportTableContext(this);
				}
				return m_ReportContext;
			}
		}

		internal int CurrentlyRenderingColumnIndex
		{
			get { return m_CurrentlyRenderingColumnIndex; }
			set { m_CurrentlyRenderingColumnIndex = value; }
		}

		internal int CurrentlyRenderingRowIndex
		{
			get { return m_CurrentlyRenderingRowIndex; }
			set { m_CurrentlyRenderingRowIndex = value; }
		}

		protected override string ShortTableName
		{
			get { return Resources.SHORT_TABLE_NAME_SUMMARY; }
		}

		internal SummaryReportTablePeakSelection CurrentPeakSelection
		{
			get { return m_CurrentPeakSelection; }
			set { m_CurrentPeakSelection = value; }
		}

		protected SummaryReportTableCommands Commands
		{
			get { return m_Commands ?? (m_Commands = new SummaryReportTableCommands(this)); }
		}

		#region UI methods

		/// <remarks>
		/// respects property <seealso cref="ChromatogramLinkSettings.LinkByMultiplePeakSelection"/> of <see cref="SummaryReportTableProperties.ChromatogramLinkSettings"/>
		/// </remarks>
		bool IsLinkedToMultiplePeakSelection
		{
			get
			{
				ChromatogramLinkSettings linkSettings = Properties.ChromatogramLinkSettings;
				// Multi-peak linking counts only when linking as a whole is switched on; WriteTo
				// uses this to decide whether the column layout is stored.
				return linkSettings.IsLinkingActivated && linkSettings.LinkByMultiplePeakSelection;
			}
		}

		internal ColumnInstanceLayoutInfo LayoutInfo
		{
			get { return m_ColumnLayoutInfo; }
		}

		/// <summary>
		/// Gives every column description without a custom formula source the source of the current
		/// environment and mode. Nothing happens before the descriptions wrapper exists or when no
		/// source is available.
		/// </summary>
		void FixMissingCustomFormulaSources()
		{
			if (m_ColumnDescriptions == null)
			{
				return;
			}
			ICustomFormulaSource customFormulaSource = GetCustomFormulaSource(Environment, InteractiveMode);
			if (customFormulaSource == null)
			{
				return;
			}
			foreach (var column in m_ColumnDescriptions)
			{
				if (column.GetCustomFormulaSource() == null)
				{
					column.SetCustomFormulaSource(customFormulaSource);
				}
			}
		}

		void SelectCurrentInjectionLine()
		{
			// Highlighting the row of the current injection applies only in interactive mode and
			// only after rows have been created.
			if (!InteractiveMode || m_Rows == null)
			{
				return;
			}
			IInjection currentInjection = ContextHelper.CurrentSample;
			if (currentInjection == null)
			{
				return;
			}
			IChannel currentChannel = ContextHelper.CurrentChannel;
			if (currentChannel == null || string.IsNullOrEmpty(currentChannel.ChannelName))
			{
				return;
			}
			// Finds the first row that matches both the current injection and the current channel;
			// if none matches, the selection is left unchanged.
			int index = m_Rows.IndexOf(row => row.IsMatchedBy(currentInjection, currentChannel));
			if (index < 0)
			{
				return;
			}
			// Body row indices start after the header rows, so with 4 header rows body row 2 is
			// selected as table row 6.
			CurrentSelection.SelectRow(index + NumberOfHeaderRows);
		}

		#region Columns information
		/// <summary>
		/// override for <see cref="ReportTableBase.GetColumnHeader"/>.
		/// </summary>
		internal override ReportTableColumnHeader GetColumnHeader(ColumnIndex columnIndex)
		{
			return GetColumnDescription(columnIndex);
		}

		internal SummaryReportTableColumn GetColumnDescription(ColumnIndex columnIndex)
		{
			// A column index addresses an instance in the sheet; several adjacent indices return
			// the same description when that description has been expanded.
			return ColumnInstances[(int) columnIndex].Description;
		}

		ReportTableColumnHeader GetColumnHeader(System.Guid columnId)
		{
			// Looks a description up by its id and returns null when no description has that id.
			return ColumnDescriptions.FirstOrDefault(c => c.ColumnId == columnId);
		}

		internal ColumnInstance GetColumnInstance(ColumnIndex columnIndex)
		{
			return ColumnInstances[(int) columnIndex];
		}

		#endregion
		#region Properties

		public override bool HasEditableProperties
		{
			get { return true; }
		}

		protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
		{
			// Property pages of the table, in order: injection filter, sort and group options,
			// report column properties, header rows and chromatogram link settings, each with its
			// help topic.
			PropertyWindowContent result = new PropertyWindowContent {ChangeCommandTarget = commandTarget};
			result.SourceName = Resources.RIBBON_TAB_TITLE_SUMMARY;
			result.Add(Resources.PAGE_NAME_SUMMARY_TABLE_RESTRICT_INJECTIONS, () => new SummaryReportTableInjectionFilterDialog { CommandInterface = Commands }, Help.HelpTopicId.RepTab_Summary_FilterInjections);
			result.Add(Resources.PAGE_NAME_SUMMARY_TABLE_GROUPING_OPTIONS, typeof (SummaryReportTableGroupingOptionsDialog), Help.HelpTopicId.RepTab_Summary_SortAndGroup);
			result.Add(Resources.PAGE_NAME_REPORT_COLUMN, () => new ColumnPropertiesPropertyPage { ViewModel = Commands }, Help.HelpTopicId.RepTab_Summary_ReportColumn);
            result.Add(Resources.PAGE_NAME_HEADER_ROWS, () => new RowPropertiesPropertyPage { ChangeCommandTarget = commandTarget }, Help.HelpTopicId.RepTab_Summary_HeaderRows);
			result.Add(ChromatogramLinkSettingsControl.PageCaption, () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget }, GetChromatogramLinkSettingsHelpTopic());
            return result;
		}

		#endregion

		#region Context menu and ribbon tab

		protected override IReportTableRibbon CreateReportTableRibbon()
		{
			// The ribbon tab gets its own commands object and the tool strips for filtering,
			// sorting and grouping, columns, column properties, charting and link options.
			GenericReportTableRibbon result = new GenericReportTableRibbon(new SummaryReportTableCommands(this))
			{
				InteractiveAccelerator = "TS",
				PrinterLayoutAccelerator = "TT",
				Title = Resources.RIBBON_TAB_TITLE_SUMMARY
			};
			result.Add(new InjectionFilterRibbonToolStrip());
			result.Add(new SortAndGroupRibbonToolStrip());
			result.Add(new ColumnsRibbonToolStrip());
			result.Add(new ColumnPropertiesRibbonToolStrip());
			result.Add(new ChartingRibbonToolStrip());
			result.Add(new LinkOptionsRibbonToolStrip());
			return result;
		}

		#endregion

		#region Column editing and editing history

		void EditColumn(ChangeCommand<ColumnData[]> command)
		{
			// The callback receives each edited column index and its new data; the index is mapped
			// to its description, and edits whose column has no valid description are dropped.
			EditColumns(command, (i, c) =>
			{
				DescriptionIndex index = GetDescriptionIndex(i);
				if (IsValidDescriptionIndex(index))
				{
					ColumnDescriptions[index] = (SummaryReportTableColumn) c;
				}
			});
		}

		void RemoveColumns(ChangeCommand<ExpandedColumnsChangeData> command)
		{
			// The stored selection is restored before descriptions are removed, and the Render
			// that follows rebuilds the instances and the sheet from the shorter list.
			CurrentSelection.Restore();
			foreach (var columnId in command.Value.ColumnIds)
			{
				// Each removed id is looked up twice, once as the description to remove and once
				// as the header passed to formula listeners, before the description leaves the
				// list.
				var column = ColumnDescriptions.FirstOrDefault(c => c.ColumnId == columnId);
				ReportTableColumnHeader header = GetColumnHeader(columnId);
				m_ColumnDescriptions.Remove(column);
				NotifyFormulasDeleted(header);
			}

			Render();
			NotifyFormulaSelectionChanged();
			OnStatusChanged(new StatusChangedEventArgs(StatusId.SelectedColumnIndexChanged));
		}

		void InsertColumns(ChangeCommand<ExpandedColumnsChangeData> command)
		{
			ExpandedColumnsChangeData data = command.Value;
			// Collects each inserted column's body number format with its description index so the
			// formats can be applied after Render has laid out the new columns.
			IList<Tuple<int, string>> BodyNumberFormats = new List<Tuple<int, string>>();
			CurrentSelection.Restore();
			foreach (var description in data.Descriptions)
			{
				var descriptionIndex = description.First;
				var newDescription = (SummaryReportTableColumn) description.Second;
				// Descriptions are inserted in the order the command lists them, each at its
				// stored index, so the indices must be valid for the list as it grows.
				ColumnDescriptions.Insert(descriptionIndex, newDescription);
				BodyNumberFormats.Add(new Tuple<int, string>(descriptionIndex.Value, newDescription.CachedColumnInformation.BodyNumberFormat));
				NotifyFormulasChanged(GetColumnHeader(newDescription.ColumnId));
			}

			// Stored formats are present when the command carries the sheet formatting of removed
			// columns, for example when a removal is undone. The spreadsheet formats are moved
			// from the current layout to the command's layout first, then each column's stored
			// format is restored.
			if (data.StoredFormats.Any())
			{
				int numberOfAdditionalFooterRows = DetectAdditionalFooterRows();
				IndexRange[] heightRanges = IndexRange.CreateHeightRanges(NumberOfHeaderRows, NumberOfBodyRows, numberOfAdditionalFooterRows);
				ColumnFormatUpdater columnFormatUpdater = new ColumnFormatUpdater(Renderer, heightRanges, numberOfAdditionalFooterRows);
				columnFormatUpdater.Update(m_ColumnLayoutInfo, data.LayoutInfo);
				m_ColumnLayoutInfo = data.LayoutInfo;
				foreach (var format in data.StoredFormats)
				{
					var columnIndex = format.First;
					var columnData = format.Second;
					RestoreFormat(columnData, columnIndex);
				}
			}


			// The new columns are rendered first, then their stored body number formats are
			// applied, and finally the inserted columns are selected using the footer row count
			// detected after rendering.
			Render();
			foreach (var BodyNumberFormat in BodyNumberFormats)
			{
				SetBodyCellFormat(BodyNumberFormat.Item1, BodyNumberFormat.Item2);
			}
			var restoredColumnSelection = AsColumnSelection(data.Descriptions.Select(d => d.First));
			int numberOfAdditionalFooterRowsForRestoredCells = DetectAdditionalFooterRows();
			SelectColumns(numberOfAdditionalFooterRowsForRestoredCells, restoredColumnSelection);
			NotifyFormulaSelectionChanged();
			OnStatusChanged(new StatusChangedEventArgs(StatusId.SelectedColumnIndexChanged));
		}

		/// <summary>
		/// Collects the descriptions of the selected sheet columns. A plain selection is read from
		/// Left to Right; a multi-range selection walks each subrange, and columns outside the
		/// table are skipped.
		/// </summary>
		IList<SummaryReportTableColumn> GetSelectedTableColumns()
		{
			IList<SummaryReportTableColumn> selectedTableColumns = new List<SummaryReportTableColumn>();

			Mivotor.Common.Controls.CellRange selectionRange = Renderer.Selection;
			if (selectionRange != null)
			{
				if (selectionRange.NumberOfSubRanges == 0)
				{
					for (int columnRangeIndex = selectionRange.Left; columnRangeIndex <= selectionRange.Right; ++columnRangeIndex)
					{
						if (IsValidColumnIndex((ColumnIndex)columnRangeIndex))
						{
							selectedTableColumns.Add(GetColumnHeader((ColumnIndex)columnRangeIndex) as SummaryReportTableColumn);
						}
					}
				}
				else
				{
					foreach (var columnRange in selectionRange.SubRanges)
					{
						for (int columnRangeIndex = columnRange.Left; columnRangeIndex <= columnRange.Right; ++columnRangeIndex)
						{
							if (IsValidColumnIndex((ColumnIndex)columnRangeIndex))
							{
								selectedTableColumns.Add(GetColumnHeader((ColumnIndex)columnRangeIndex) as SummaryReportTableColumn);
							}
						}
					}
				}
			}
			return selectedTableColumns;
		}

		/// <summary>
		/// Sets the fixed peak of every column named in the command, then renders once and reports
		/// the changed column settings.
		/// </summary>
		void SetFixedPeakOfColumn(ChangeCommand<ColumnPropertyData<SummaryReportTablePeakSelection>[]> changeCommand)
		{
			foreach (var propertyData in changeCommand.Value)
			{
				SetFixedPeakOfColumn(propertyData);
			}
			Render();
			OnStatusChanged(new StatusChangedEventArgs(StatusId.SelectedColumnSettingsChanged));
		}

		void SetFixedPeakOfColumn(ColumnPropertyData<SummaryReportTablePeakSelection> data)
		{
			// The index in the data is treated as a description index; when it does not resolve to
			// a summary column, the value is ignored.
			DescriptionIndex index = data.ColumnIndex;
			SummaryReportTablePeakSelection peakName = data.Value;
			SummaryReportTableColumn summaryReportTableColumn = GetColumnHeader(index) as SummaryReportTableColumn;
			if (summaryReportTableColumn != null)
			{
				summaryReportTableColumn.FixedPeak = peakName;
			}
		}

		/// <summary>
		/// Selects the first sheet column whose instance belongs to the given description, used
		/// after a render reduced the number of columns so the selection lands on the same
		/// description.
		/// </summary>
		void FindAndSelectColumn(System.Guid descriptionId)
		{
			int footerRows = DetectAdditionalFooterRows();
			int index = 0;
			foreach (var i in ColumnInstances)
			{
				if (i.DescriptionId.Equals(descriptionId))
				{
					var restoredColumnSelection = new ColumnSelection((ColumnIndex)index);
					SelectColumns(footerRows, restoredColumnSelection);
					break;
				}
				index++;
			}
		}
		#endregion

		#endregion

		#region ReportTableBase implementation

		protected override string TableType
		{
			get { return TableId; }
		}

		/// <summary>
		/// Header, unit, channel and component rows; hidden additional rows still count toward this
		/// number.
		/// </summary>
		protected override int NumberOfHeaderRows
		{
			get { return 4; }
		}

		protected override int NumberOfFooterRows
		{
			get { return 0; }
		}

		/// <summary>
		/// Counts the expanded instances, not the descriptions, so it can exceed
		/// NumberOfDescriptions.
		/// </summary>
		protected override int NumberOfColumns
		{
			get { return ColumnInstances.Count; }
		}

		int IColumnInitializable.NumberOfColumns
		{
			get { return NumberOfColumns; }
		}

		// Cm6 serialization
		protected override void DeserializeCM6Data(XmlNode node)
		{
			// Reads a legacy XML table node: the body row count from the Table value, the
			// properties, and then one column description for each Col child, with other children
			// skipped.
			base.DeserializeCM6Data(node);
			var repeatRows = ReadXmlUtilities.GetInt(node, "Table");
			NumberOfBodyRows=repeatRows;
			Properties.ReadXml(node);
			ColumnDescriptions.Clear();
			var sumReportColumnList = node.SelectSingleNode("SumReportColumnList");
			foreach (XmlNode xmlNodeColumn in sumReportColumnList)
			{
				if (xmlNodeColumn.Name != "Col")
					continue;
				var column = new SummaryReportTableColumn(GetCustomFormulaSource());
				Guid guid = ReadXmlUtilities.GetGuid(xmlNodeColumn, "Id");
				// An empty id keeps the id the new column already has, so legacy columns without
				// an id still get a unique one.
				if (guid != Guid.Empty)
					column.ColumnId = guid;
				column.SetFormula(ReadXmlUtilities.GetString(xmlNodeColumn, "Table"));
				column.SetHeaderFormula(ReadXmlUtilities.GetString(xmlNodeColumn, "Title"));
				column.SetUnitFormula(ReadXmlUtilities.GetString(xmlNodeColumn, "Unit"));
				column.FixedChannelName = ReadXmlUtilities.GetString(xmlNodeColumn, "Channel");
                XmlNode peakID = xmlNodeColumn.SelectSingleNode("PeakID");
                int type = ReadXmlUtilities.GetInt(peakID, "MatchType");
                // Only match type 2 produces a fixed peak, selected by the stored peak name; any
                // other value leaves the column without a fixed peak.
                if (type == 2)
                {
                    var peakSelection = new SummaryReportTablePeakSelection();
                    peakSelection.PeakName = ReadXmlUtilities.GetString(peakID, "PeakName");
                    peakSelection.UsePeakName = true;
                    column.FixedPeak = peakSelection;
                }
                ColumnDescriptions.Add(column);
			}
			{
				var saveSelAttributes = node.SelectSingleNode("SaveSelAttributes");
				CurrentSelection.ReadXml(saveSelAttributes);
				// Discards the instances and builds a layout with exactly one instance per loaded
				// description, so the next access to ColumnInstances matches the legacy columns.
				m_ColumnInstances = null;
				m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo(ColumnDescriptions);
			}
		}


		public override bool CanInsertColumn(int columnIndex)
		{
			// Needs a valid insert or append position and a free spreadsheet column to grow into.
			return IsValidInsertOrAppendPosition((ColumnIndex)columnIndex) && IsFreeSpreadsheetColumnAvailable;
		}

		internal void AppendColumn(SummaryReportTableColumn column)
		{
			ColumnDescriptions.Add(column);
		}

		void IColumnInitializable.AppendColumn(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader)
		{
			SummaryReportTableColumn column = new SummaryReportTableColumn(GetCustomFormulaSource());
			column.SetFormula(formula);
			column.SetHeaderFormula(header);
			column.SetUnitFormula(unit);
			column.SetInjectionFormula(injectionHeader);
			column.SetChannelFormula(channelHeader);
			column.SetComponentFormula(componentHeader);
			column.CachedColumnInformation.BodyNumberFormat = format;
			AppendColumn(column);
		}

		public override void InsertColumn(int columnIndex)
		{
			SummaryReportTableColumn column = new SummaryReportTableColumn(GetCustomFormulaSource());
			// Inserts a blank description straight into the data list; this path neither renders
			// nor records an undo step, unlike InsertAndEditColumn, which goes through the
			// commands.
			Data.Columns.Insert(columnIndex, column);
		}

		public override bool CanEditColumn(int columnIndex)
		{
			return IsValidColumnIndex((ColumnIndex)columnIndex);
		}

		public override void EditColumn(int columnIndex)
		{
			// Invalid column indices are ignored; a valid index opens the column editor through
			// the commands.
			if (CanEditColumn(columnIndex))
			{
				Commands.EditColumn((ColumnIndex) columnIndex);
			}
		}

		/// <summary>
		/// Allows to get the cell contents formula
		/// </summary>
		public override string GetCellContent(int row, int column)
		{
			// For any row inside the table, including header rows, the body formula of that
			// column's instance is returned; rows or columns outside the table go to the base
			// class.
			if (IsValidColumnIndex((ColumnIndex)column) && row >= 0 && row < NumberOfRows)
			{
				ColumnInstance columnInstance = ColumnInstances[column];
				if (columnInstance.Formula == null)
				{
					return null;
				}
				return columnInstance.Formula.Formula;
			}
			return base.GetCellContent(row,column);
		}


		public override void InsertAndEditColumn(int columnIndex)
		{
			Commands.InsertColumn((ColumnIndex)columnIndex);
		}
		private bool CanDeleteColumn(ExpandedColumnsChangeData columnsData)
		{
			// At least one description must remain. With 3 descriptions, removing 3 fails because
			// 3 > 2, while removing 2 is allowed as long as one of them has a valid index.
			if (columnsData.Descriptions.Count() > NumberOfDescriptions-1)
			{
				return false;
			}
			if (columnsData.Descriptions.Any(d => IsValidDescriptionIndex(new DescriptionIndex(d.First.Value))))
			{
				return true;
			}
			return false;
		}
		public override void DeleteColumn(ColumnSelection selection)
		{
			Commands.RemoveColumn(selection);
		}

		public override CellContentChangeType CanChangeCellContent(int row, int column, string newValue)
		{
			// Nothing is editable outside the table, in empty columns, or when formula
			// customization is not allowed.
			if (row < 0 || row >= NumberOfRows || !IsValidColumnIndex((ColumnIndex) column) || !IsFormulaCustomizationAllowed)
			{
				return CellContentChangeType.None;
			}

			// With 4 header rows and 10 body rows, rows 0 to 3 are header cells, 4 to 13 are body
			// cells, and later rows fall through to None.
			if (row < NumberOfHeaderRows)
			{
				return CellContentChangeType.Header;
			}

			if (row < NumberOfHeaderRows + NumberOfBodyRows)
			{
				return CellContentChangeType.Body;
			}

			return CellContentChangeType.None;
		}

		public override CellContentChangeType ChangeCellContent(int row, int column, string newValue)
		{
			// Returns the classification even when no formula is set, for example for a header row
			// that matches none of the rows handled below.
			CellContentChangeType hasChanged = CanChangeCellContent(row, column, newValue);
			switch (hasChanged)
			{
				case CellContentChangeType.Header:
				{
					// Header edits are routed by row: header and unit rows always, component and
					// channel rows only while visible. Each value goes through
					// QuoteIfNotNullOrSpreadsheetFormula before it becomes a formula.
					if (row == HeaderRow)
					{
						var command = new SummaryReportTableCommands(this);
						command.SetColumnHeaderFormula(new ColumnSelection((ColumnIndex)column),
							QuoteIfNotNullOrSpreadsheetFormula(newValue));
					}
					else if (row == UnitRow)
					{
						var command = new SummaryReportTableCommands(this);
						command.SetColumnUnitFormula(new ColumnSelection((ColumnIndex) column),
							QuoteIfNotNullOrSpreadsheetFormula(newValue));
					}
					else if (row == ComponentRow
					         && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Component))
					{
						var command = new SummaryReportTableCommands(this);
						command.SetColumnComponentHeaderFormula(new ColumnSelection((ColumnIndex)column),
							QuoteIfNotNullOrSpreadsheetFormula(newValue));
					}
					else if (row == ChannelRow
					         && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
					{
						var command = new SummaryReportTableCommands(this);
						command.SetColumnChannelHeaderFormula(new ColumnSelection((ColumnIndex)column),
							QuoteIfNotNullOrSpreadsheetFormula(newValue));
					}
					break;
                }
				case CellContentChangeType.Body:
				{
					var command = new SummaryReportTableCommands(this);
					// Body edits are stored unchanged as the column's formula, without the quoting
					// applied to header cells.
					command.SetColumnFormula(new ColumnSelection((ColumnIndex) column), newValue);
					break;
				}
				case CellContentChangeType.Footer:
				{
					break;
				}
			}
			return hasChanged;
		}
		/// <summary>
		/// Creates a report Context object which is a <code>IReportObject</code>.
		/// <seealso cref="IReportObject"/>
		/// </summary>
		/// <returns>The object to use for evaluating report formulas. Must not be null.</returns>
		protected override IReportObject CreateReportContext()
		{
			// Formulas are evaluated against the shared context, whose fields are overwritten
			// during each render.
			return ReportContext;
		}


		/// <summary>
		/// Creates a report Context object which is a <code>IReportObject</code>.
		/// based on the given objects
		/// <seealso cref="IReportObject"/>
		/// </summary>
		/// <returns>The object to use for evaluating report formulas. Must not be null.</returns>
		protected override IReportObject CreateReportContext(IInjection inj, IChromatogram chm, IPeak peak, IPeakIdentification peakIdentification)
		{
			// A fresh context filled with the given objects, independent of the shared one.
			return new SummaryReportTableContext(this) { Injection = inj, Chromatogram = chm, Peak = peak, Component = peakIdentification };
		}

		public override SupportsDataTrendingResult SupportsDataTrending()
		{
			// A trend plot needs a valid column selection; a scatter chart needs at least two
			// selected columns with contents. With exactly one such column, only the trend plot is
			// offered.
			var sel = new ColumnSelection(Renderer.Selection);
			if (!sel.IsValidFor(this))
			{
				return new SupportsDataTrendingResult(false,
					Resources.SupportsDataTrending_NotEnoughColumnsSelectedForTrendPlot,
					false,
					Resources.SupportsDataTrending_NotEnoughColumnsSelectedForScatterChart);
			}
			int selectedTableColumnWithContents = sel.Indices.Count(IsValidColumnIndex);
			if (selectedTableColumnWithContents == 1)
			{
				return new SupportsDataTrendingResult(true,
					string.Empty,
					false,
					Resources.SupportsDataTrending_NotEnoughColumnsSelectedForScatterChart);
			}
			return new SupportsDataTrendingResult(true, string.Empty, true, string.Empty);
		}


		public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
		{
			// Grouping at any level and repeating per component or peak are supported; repeating
			// per injection and any other type are refused.
			switch (autorepeatType)
			{
				case AutorepeatType.RepeatComponents:
				case AutorepeatType.RepeatPeaks:
				case AutorepeatType.GroupInjections:
				case AutorepeatType.GroupChannels:
				case AutorepeatType.GroupComponents:
				case AutorepeatType.GroupPeaks:
					return true;
				// Repeating per channel is refused when the table has a
				// fixed channel, because every row would show that same channel.
				case AutorepeatType.RepeatChannels:
					{
						if (this.Data.Properties.HasFixedChannel)
						{
							return false;
						}
						return true;
                    }
				case AutorepeatType.RepeatInjections:
					return false;
				default:
					return false;
			}
		}


		public override void ApplyToTrendPlot(ChartType3DModePair chartTypeInfo)
		{
			// Each selected column is passed with its formulas, fixed channel, fixed peak name
			// (empty when no fixed peak is set) and body number format.
			IList<SummaryReportTableColumn> selectedColumns = GetSelectedTableColumns();

			IList<ColumnHeaderInfo> headerInfos = new List<ColumnHeaderInfo>();
			foreach (var selectedColumn in selectedColumns)
			{
				string peak = string.Empty;
				if (selectedColumn.FixedPeak != null)
				{
					peak = selectedColumn.FixedPeak.PeakName;
				}
				headerInfos.Add(new ColumnHeaderInfo(selectedColumn.Formula, selectedColumn.HeaderFormula, selectedColumn.UnitFormula, selectedColumn.FixedChannelName, peak, selectedColumn.CachedColumnInformation.BodyNumberFormat));
			}
			if (selectedColumns != null)
			{
				string chartTitle;
				// The chart title is a key chosen by mode, one for interactive mode and one for
				// printer layout.
				if (InteractiveMode)
				{
					chartTitle = "SelectedReportTableColumns";
				}
				else
				{
					chartTitle = "SelectedReportTableColumnsInPrinterLayout";
				}
				SummaryReportTableProperties properties = this.Properties;
				// The chart receives the table's injection filters, custom conditions and sort
				// settings; the third-from-last flags are passed as they are, and sorting by
				// formula is passed as the negation of SortByInjectionNumber.
				var chartDataOptions = new SummaryChartingDataOptions(
						   properties.IncludeUnknownInjections,
						   properties.IncludeStandardInjections,
						   properties.IncludeValidationInjections,
						   properties.IncludeMatrixBlankInjections,
						   properties.IncludeBlankRunInjections,
						   properties.IncludeSpikedInjections,
						   properties.IncludeUnspikedInjections,
						   properties.CustomConditions,
						   !properties.SortByInjectionNumber,
						   properties.SortFormula,
						   properties.IgnoreCaseComparingTextResults,
						   properties.Cm6SortOrder,
						   properties.ChromatogramLinkSettings);

				IList<ChartType3DModePair> chartTypes = new List<ChartType3DModePair>();
				if (chartTypeInfo != null)
				{
					chartTypes.Add(chartTypeInfo);
				}

				// Passes the chart request to the rest of the application as other context data on
				// the environment context, naming the sheet and the table type.
				Environment.Context.SetOtherData(new OtherContextData(
					chartTitle,
					new ReportTableChartingData(
						ReportTableChartingData.ReportTableType.SummaryTable,
						Renderer.Sheet.Name,
						headerInfos,
						chartTypes,
						chartDataOptions)));
			}
		}

		#endregion

		/// <summary>
		/// Builds one body row for an injection and channel and, when sorting by formula, evaluates
		/// the sort key on the shared report context.
		/// </summary>
		SummaryReportTableRow CreateTableRow(InjectionChannels injectionDescription,
			ReportFormula sortFormula,
			IChannel channel)
		{
			var row = new SummaryReportTableRow();
			row.Injection = injectionDescription.Injection;
			// A null channel means the row follows the channel that is current in the context and
			// is not marked as having a fixed channel.
			if (channel == null)
			{
				row.Channel = this.ContextHelper.CurrentChannel;
				row.HasFixedChannel = false;
			}
			else
			{
				row.Channel = channel;
				row.HasFixedChannel = true;
			}

			// Looks up the chromatogram with the context's date threshold, which is null unless a
			// derived class overrides GetDateTimeThreshold.
			row.Chromatogram = InjectionExtensions.TryGetChromatogramIfInjectedBefore(injectionDescription.Injection, row.Channel, ReportContext.DateTimeThreshold);
			row.Index = injectionDescription.DefaultSortOrderIndex;
			row.IsMemberOfMainList = injectionDescription.IsMemberOfMainList;

			// Compute the sort result
			row.SortResult = null;
			// The sort key is computed on the shared context, so its injection, chromatogram, peak
			// and component are overwritten for every row; the peak is the one matching the
			// current peak selection in this row's chromatogram.
			if (!this.Properties.SortByInjectionNumber && sortFormula != null)
			{
				var chm = row.Chromatogram;
				ReportContext.Chromatogram = chm;
				ReportContext.Injection = row.Injection;
				ReportContext.Peak = SummaryReportTablePeakSelection.FindMatchingPeakInChromatogram(CurrentPeakSelection, chm);
				ReportContext.Component = GetComponentFromPeak(ReportContext.Peak);
				row.SortResult = sortFormula.ComputeResult(ReportContext);
			}

			return row;
		}

		static IPeakIdentification GetComponentFromPeak(IPeak peak)
		{
			if (peak == null)
			{
				return null;
			}
			return peak.AssignedPeakIdentification;
		}

		SummaryReportTableRowComparer CreateRowComparer()
		{
			return new SummaryReportTableRowComparer(Properties);
		}

		void CreateRowHeaders()
		{
			// A new list is made when there is none or the existing one holds rows; an existing
			// empty list is reused.
			if (m_Rows == null || m_Rows.Count > 0)
			{
				m_Rows = new List<SummaryReportTableRow>();
			}

			ReportFormula sortFormula = null;
			// The sort formula is parsed once per render and only when sorting by formula;
			// otherwise rows carry a null sort result.
			if (!Properties.SortByInjectionNumber)
			{
				// build the sort formula
				sortFormula = new ReportFormula(Properties.SortFormula);
			}

			// One row per injection and channel pair: an injection listing three channels
			// contributes three rows.
			foreach (InjectionChannels injectionAndChannels in GetInjections())// for each injection...
			{
				var channels = injectionAndChannels.Channels;
				foreach (var channel in channels)
				{
					SummaryReportTableRow row = CreateTableRow(injectionAndChannels, sortFormula, channel);
					m_Rows.Add(row);
				}
			}

			// The comparer is built from the current properties, so sort mode and case handling
			// match those used for grouping.
			m_Rows.Sort(CreateRowComparer());
		}

		InjectionSelector CreateInjectionSelector()
		{
			return new InjectionSelector(Environment, Properties, this);
		}

		protected virtual IEnumerable<InjectionChannels> GetInjections()
		{
			return CreateInjectionSelector().GetSummaryInjections();
		}

		void GroupRowHeaders()
		{
			var comparer = CreateRowComparer();
			// Groups neighbouring rows whose sort results compare equal. After sorting, results A,
			// A, B give the ranges 0 to 1 and 2 to 2, and each row stores its range.
			m_RowGroups = IndexRange.CreateRangesGroupedBy(m_Rows, (a, b) => comparer.CompareSortResults(a, b)==0).ToList();
			foreach (var range in m_RowGroups)
			{
				foreach (var i in range)
				{
					m_Rows[i].RowGroup = range;
				}
			}
		}

		void RenderHeaderRows(HashSet<Guid> collapsedOrExpandedColumns)
		{
			// Header values are collected in a virtual area sized to the header rows and column
			// instances, then written to the sheet in one step.
			var headerRenderer = new VirtualRenderArea(NumberOfHeaderRows, ColumnInstances.Count);
			int numberOfColumns = ColumnInstances.Count;
			for (int columnInstanceIndex = 0; columnInstanceIndex < numberOfColumns; columnInstanceIndex++)
			{
				ColumnInstance columnInstance = ColumnInstances[columnInstanceIndex];
				var columnDescription = GetColumnDescription((ColumnIndex) columnInstanceIndex);
				// Commands.CurrentColumn is set while a column's headers are evaluated and cleared
				// after the loop; the context is prepared for the current sample, chromatogram and
				// column instance.
				Commands.CurrentColumn = columnDescription;
				ReportContext.PrepareColumnReportContext(ContextHelper.CurrentSample, ContextHelper.CurrentChromatogram, columnInstance);
				// Header cells the spreadsheet renders itself keep their content and are not
				// overwritten.
				if (!columnDescription.IsHeaderRowRenderedBySpreadsheet)
				{
					headerRenderer.SetValue(HeaderRow, columnInstanceIndex, ComputeResult(columnInstance.HeaderFormula, ReportContext));
				}
				if (!columnDescription.IsUnitRowRenderedBySpreadsheet)
				{
					headerRenderer.SetValue(UnitRow, columnInstanceIndex, ComputeResult(columnInstance.UnitFormula, ReportContext));
				}
				if (!columnDescription.IsChannelRowRenderedBySpreadsheet)
				{
					// A missing channel or component header formula is replaced by a default
					// derived from the body formula, which also changes the description that is
					// saved.
					if (columnInstance.ChannelFormula == null)
					{
						columnInstance.Description.SetChannelFormula(Commands.GetDefaultChannelHeader(columnInstance.Formula));
					}
					headerRenderer.SetValue(ChannelRow, columnInstanceIndex,
						EvaluateHeaderFormula(columnInstance.ChannelFormula, ReportContext, columnDescription.HasFixedChannel, columnDescription.HasFixedPeak));
				}

				if (!columnDescription.IsComponentRowRenderedBySpreadsheet)
				{
					if (columnInstance.ComponentFormula == null)
					{
						columnInstance.Description.SetComponentFormula(Commands.GetDefaultComponentHeader(columnInstance.Formula));
					}
					var result = EvaluateHeaderFormula(columnInstance.ComponentFormula, ReportContext, columnDescription.HasFixedChannel, columnDescription.HasFixedPeak);
					// When the component header uses the peak-name formula without a valid error
					// and the column does not select peaks by name, the value is recomputed
					// through ComputeComponentHeaderResult so the column's peak selection is
					// shown.
					if (!result.IsError && result.IsString && columnInstance != null && columnInstance.ComponentFormula != null && !columnInstance.PeakSelection.UsePeakName && string.Equals(columnInstance.ComponentFormula.Formula, CPeakNameFormula, StringComparison.OrdinalIgnoreCase))
					{
						result = ComputeComponentHeaderResult(columnInstance, ReportContext);
					}
					headerRenderer.SetValue(ComponentRow, columnInstanceIndex, result);
				}

				if (columnInstanceIndex > 0)
				{
					// Adjacent instances of one description may merge their header cells, which
					// shows an expanded description under one header.
					bool isEqual = ColumnInstances[columnInstanceIndex - 1].Description == ColumnInstances[columnInstanceIndex].Description;

					for (int headerRow = 0; headerRow < NumberOfHeaderRows; ++headerRow)
					{
						headerRenderer.AllowMergingHeaderWithPreviousColumn(headerRow, columnInstanceIndex, isEqual);
					}
				}
				// Alignment may change only for columns whose expansion changed in this render or
				// that FinishedFormatUpdate passes in.
				var isCurrentlyExpandingCollapsing = collapsedOrExpandedColumns.Contains(columnInstance.Description.ColumnId);
				headerRenderer.AllowAlignmentChange(columnInstanceIndex, isCurrentlyExpandingCollapsing);
			}
			Commands.CurrentColumn = null;
			headerRenderer.RenderHeaderTo(Renderer, 0, 0);
			AdditionalHeaderRows visibleRows = Properties.VisibleAdditionalHeaderRows;
			// All header rows are unhidden first, then the channel and component rows are hidden
			// again when they are not set as visible.
			Renderer.Sheet.UnhideRows(Renderer.RendererRowToSheetRow(0), NumberOfHeaderRows);
			if(!ContainsAdditionalHeaderRow(visibleRows,AdditionalHeaderRows.Channel))
				Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(ChannelRow), 1);
			if (!ContainsAdditionalHeaderRow(visibleRows, AdditionalHeaderRows.Component))
				Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(ComponentRow), 1);
		}

		/// <summary>
		/// Resolved in order: no formula gives an empty string, ShowFormulas mode gives the formula
		/// text, a formula that is exactly peak.name gives the instance's peak info (empty when
		/// none), and anything else is evaluated in the context.
		/// </summary>
		private ReportValue ComputeComponentHeaderResult(ColumnInstance columnInstance, SummaryReportTableContext context)
		{
			var formula = columnInstance.ComponentFormula;
			if (formula == null)
			{
				return new ReportValue(string.Empty);
			}
			else if (RenderMode == ReportTableRenderMode.ShowFormulas)
			{
				return new ReportValue(formula.Formula);
			}
			else if (IsReportVariable(formula, "peak", "name"))
			{
				return new ReportValue(columnInstance.PeakSelection.ToPeakInfo() ?? string.Empty);
			}
			else
			{
				return formula.ComputeResult(context);
			}
		}

		private static bool IsReportVariable(ReportFormula formula, string category, string name)
		{
			// True only when the formula parsed without error and its root is a qualified
			// identifier made of two plain identifiers without parameters that match category and
			// name case-insensitively; "Peak.Name" matches "peak" and "name".
			if (formula == null || formula.FormulaRootNode == null || formula.ParseError != null)
			{
				return false;
			}
			var root = formula.FormulaRootNode;
			if (root.Type != FormulaNodeType.QualifiedIdentifier)
			{
				return false;
			}
			return IsIdentifier(root.LeftNode, category) && IsIdentifier(root.RightNode, name);
		}

		private static bool IsIdentifier(IFormulaTreeNode node, string id)
		{
			if (node == null || node.Type != FormulaNodeType.Identifier || node.ParameterCount > 0)
			{
				return false;
			}
			return string.Equals(id, node.Identifier, StringComparison.OrdinalIgnoreCase);
		}

		protected override void DoRender()
		{
			try
			{
				// Column descriptions get a custom formula source and the rows list is replaced
				// before anything is evaluated.
				FixMissingCustomFormulaSources();
				m_Rows = new List<SummaryReportTableRow>();
				CurrentSelection.Restore();
				// The instance count and first selected column are recorded before expansion, so a
				// selected column can be found again if expansion leaves fewer columns.
				int numberOfBeforeColumns = ColumnInstances.Count;
				var selectedColumn = GetSelectedTableColumns().FirstOrDefault();
				WasSelectionWithinTable = IsSelectionWithinTable(NumberOfRows, numberOfBeforeColumns);
				ReportContext.DateTimeThreshold = GetDateTimeThreshold();

				m_CurrentRenderIteration = RenderIteration.NotRendering;
				// The current peak selection is captured before expanding descriptions, since the
				// expansion and later comparisons use it.
				m_CurrentPeakSelection = SummaryReportTablePeakSelection.CreateCurrentPeakSelection(ContextHelper);



				// labels for columns
				ExpandColumnDescriptions();
				// Must run after ExpandColumnDescriptions, because it compares the previous layout
				// with the new instances and moves spreadsheet formats accordingly.
				var collapsedOrExpandedColumns = UpdateColumnFormatsToCurrentNumberOfColumnInstances();

				// nothing of value to do?
				if (NumberOfColumns < 1)
				{
					// Without columns the body is emptied and rendering ends; the finally block
					// still runs.
					ChangeNumberOfBodyRows(0); // clean-up
					return; // done
				}

				// data
				if (ContextHelper.CurrentSample == null)
				{ // special case to avoid all kinds of checks later
					// Without a current sample the body is emptied, but rendering continues with
					// the rows produced from the selected injections.
					m_CurrentRenderIteration = RenderIteration.NotRendering;
					ChangeNumberOfBodyRows(0);
				}

				// Rows, assign each row the injection and channel to show
				CreateRowHeaders();

				// Render each row first time unconditionally to allow evaluation of integration variables
				m_CurrentRenderIteration = RenderIteration.Pass1RenderFull;
				// The first pass evaluates every cell, which is when columns using table variables
				// get marked; group statistics return nothing yet.
				RenderBody(false);

				// Group, in case the rows are sorted by a formula,
				// Render each row second time only if integration variables are possible to evaluate
				m_CurrentRenderIteration = RenderIteration.Pass2RenderIntegrationVariables;
				// Groups must exist before the second pass, because group statistics read each
				// row's RowGroup.
				GroupRowHeaders();
				RenderBody(true);

				// Display rows
				// Show the last rows of each group only, in case the rows are sorted by a formula,
				// in all other cases all rows are already rendered and now can be shown
				if (!Properties.SortByInjectionNumber && Properties.ReportOnlyLastRowOfGroup)
				{
					// Hiding rows only makes sense when rows are sorted and grouped by formula and
					// the last-row-of-group option is set.
					m_CurrentRenderIteration = RenderIteration.Pass3RenderGroups;
					HideAllRowsExceptLastInGroup();
				}
				m_CurrentRenderIteration = RenderIteration.NotRendering;
				RenderHeaderRows(collapsedOrExpandedColumns);
				// When expansion produced fewer columns and the selection was inside the table,
				// the previously selected description is selected again.
				if (numberOfBeforeColumns > ColumnInstances.Count && WasSelectionWithinTable && selectedColumn != null)
				{
					FindAndSelectColumn(selectedColumn.ColumnId);
				}
			}
			finally
			{
				// Runs even after an early return or an exception, so the current injection is
				// highlighted and dependencies are rebuilt whenever rendering is attempted.
				SelectCurrentInjectionLine();
				BuildDependencyList();
			}
		}

		protected override void RenderForComparison(int numberOfBodyRows)
		{
			// Comparison rendering needs a renderer; afterwards missing channel and component
			// header formulas get their defaults.
			if (Renderer == null)
				return;

			base.RenderForComparison(numberOfBodyRows);
			InitializeAdditionalHeaderRows();
		}

		void InitializeAdditionalHeaderRows()
		{
			// Gives every instance default channel and component header formulas derived from its
			// body formula when they are missing, as RenderHeaderRows does.
			int numberOfColumns = ColumnInstances.Count;
			for (int columnInstanceIndex = 0; columnInstanceIndex < numberOfColumns; columnInstanceIndex++)
			{
				ColumnInstance columnInstance = ColumnInstances[columnInstanceIndex];
				if (columnInstance.ChannelFormula == null)
				{
					columnInstance.Description.SetChannelFormula(Commands.GetDefaultChannelHeader(columnInstance.Formula));
				}

				if (columnInstance.ComponentFormula == null)
				{
					columnInstance.Description.SetComponentFormula(Commands.GetDefaultComponentHeader(columnInstance.Formula));
				}
			}
		}

		HashSet<Guid> UpdateColumnFormatsToCurrentNumberOfColumnInstances()
		{
			HashSet<Guid> collapsedOrExpandedColumns;
			// The new layout lists the description id of each instance in order; it is compared
			// with the previous layout, then stored as the current one.
			var instanceLayoutInfo = new ColumnInstanceLayoutInfo(ColumnInstances.Select(c => c.Description.ColumnId));
			if (m_ColumnLayoutInfo != null)
			{
				collapsedOrExpandedColumns = ColumnInstanceLayoutInfo.GetIdsOfColumnsWithChangedExpansions(m_ColumnLayoutInfo, instanceLayoutInfo);
				// Footer rows are detected with the previous column count, because the sheet still
				// has the old layout when formats are moved.
				int numberOfAdditionalFooterRows = DetectAdditionalFooterRows(m_ColumnLayoutInfo.Count);
				IndexRange[] heightRanges = IndexRange.CreateHeightRanges(NumberOfHeaderRows, NumberOfBodyRows, numberOfAdditionalFooterRows);
				ColumnFormatUpdater columnFormatUpdater =
					new ColumnFormatUpdater(Renderer, heightRanges, numberOfAdditionalFooterRows);
				columnFormatUpdater.Update(m_ColumnLayoutInfo, instanceLayoutInfo);
			}
			else
			{
				// On the first render there is no previous layout, so no column counts as expanded
				// or collapsed.
				collapsedOrExpandedColumns = new HashSet<Guid>();
			}
			m_ColumnLayoutInfo = instanceLayoutInfo;
			return collapsedOrExpandedColumns;
		}

		private void ExpandColumnDescriptions()
		{
			// The builder expands each description into instances using the current peak
			// selection, or an empty selection when none was captured.
			var columnInstanceBuilder = new ColumnInstanceBuilder()
			{
				ContextHelper = ContextHelper,
				CurrentPeakSelection = m_CurrentPeakSelection ?? new SummaryReportTablePeakSelection(),
				ColumnDescriptions = ColumnDescriptions,
				LinkTarget = this
			};
			m_ColumnInstances = columnInstanceBuilder.ExpandColumnDescriptions();
		}

		private void RenderBody(bool onlyMarkedColumns)
		{
			int numberOfRows = m_Rows.Count;
			// The sheet is resized to the row count on both passes, even when there are no rows.
			ChangeNumberOfBodyRows(numberOfRows);

			if (numberOfRows>0)
			{
				for (int rowIndex = 0; rowIndex < numberOfRows; ++rowIndex)
				{
					RenderRow(rowIndex, onlyMarkedColumns);
				}
			}
		}

		private void RenderRow(int rowIndex, bool onlyMarkedColumns)
		{
			CurrentlyRenderingRowIndex = rowIndex;
			SummaryReportTableRow tableRow = Rows[rowIndex];

			int numberOfColumns = ColumnInstances.Count;
			for (int columnIndex = 0; columnIndex < numberOfColumns; columnIndex++)
			{
				ColumnInstance columnInstance = ColumnInstances[columnIndex];
				// Ellipsis instances show the placeholder text and are never evaluated.
				if (columnInstance.IsEllipsis)
				{
					SetBodyCellValue(rowIndex, columnIndex, new ReportValue(Ellipsis));
					continue;
				}
				// Instances without a formula leave their cells untouched.
				if (columnInstance.Formula == null)
				{
					continue;
				}
				// The first pass evaluates every instance; the second only those flagged as using
				// table variables. The column index is set only during evaluation, so the group
				// statistics members can tell which column asks.
				if (!onlyMarkedColumns || columnInstance.ContainsTableVariables)
				{
					CurrentlyRenderingColumnIndex = columnIndex;
					ReportContext.Prepare(tableRow, columnInstance);
					SetBodyCellValue(rowIndex, columnIndex, columnInstance.Formula, ReportContext);
					CurrentlyRenderingColumnIndex = -1;
				}
			}

			// release all signals to save memory
			if (tableRow.Injection != ContextHelper.CurrentSample)
			{
				// Only Injection instances can release signal data; the current sample keeps its
				// signals.
				Injection injection = tableRow.Injection as Injection;
				if (injection != null)
				{
					injection.ReleaseAllSignalData();
				}
			}
			CurrentlyRenderingRowIndex = -1;
		}

		void HideAllRowsExceptLastInGroup()
		{
			// Body groups are shifted past the header rows inside the renderer.
			Renderer.HideAllRowsExceptLastInGroup(NumberOfHeaderRows, m_RowGroups);
		}

		void BuildDependencyList()
		{
			// The list of items that trigger a re-render is rebuilt from scratch after every
			// render.
			ItemDependencies.Clear();

			// data to render the table is a combination of all columns
			ItemDependencies.ReleaseSignalRawData = true; // to save memory

			IInjection cm = ContextHelper.CurrentSample;
			if (cm != null)
			{
				ItemDependencies.CurrentInjections.Add(cm);
			}
			// Sequence version changes are observed only when some column uses a sequence version
			// variable.
			ItemDependencies.ObserveSequenceVersion = ColumnDescriptions.Any(c => c.HasSequenceVersionVariable);
			ItemDependencies.AddRelatedItems(ContextHelper.GetEffectiveInjections());
		}

		protected virtual DateTimeOffset? GetDateTimeThreshold()
		{
			return null;
		}

		#region IGroupStatisticsSource

		DoubleList IGroupStatisticsSource.GetAllGroupValues(int columnIndex)
		{
			// Group values exist only in the second pass and only for the last row of a group; in
			// every other case null is returned.
			if (m_CurrentRenderIteration != RenderIteration.Pass2RenderIntegrationVariables)
			{
				return null;
			}

			IndexRange range = m_Rows[CurrentlyRenderingRowIndex].RowGroup;
			if (range.LastIndex != CurrentlyRenderingRowIndex)
			{
				return null;
			}

			// Maps the requested description to the instance that belongs with the column being
			// rendered; -1 means no such instance, which yields null.
			var targetIndex = GetTargetColumnInstanceIndex(m_CurrentlyRenderingColumnIndex, new DescriptionIndex(columnIndex));
			if (targetIndex == -1)
			{
				return null;
			}
			// Body row indices are shifted by the header rows: a group of rows 0 to 2 is read from
			// renderer rows 4 to 6.
			return Renderer.GetGroupValuesOfColumn(targetIndex, range.WithOffset(NumberOfHeaderRows));
		}

		IReportObject IGroupStatisticsSource.ReportContext
		{
			// Exposes the shared context, which is null until ReportContext is first used.
			get { return m_ReportContext; }
		}

		int? IGroupStatisticsSource.GetGroupCount()
		{
			if (m_CurrentRenderIteration != RenderIteration.Pass2RenderIntegrationVariables)
			{
				return null;
			}

			IndexRange range = m_Rows[CurrentlyRenderingRowIndex].RowGroup;
			if (range.LastIndex != CurrentlyRenderingRowIndex)
			{
				return null;
			}

			// The group size, for example 3 when the group covers rows 4 to 6, returned only at
			// the group's last row in the second pass.
			return range.Count;
		}

		private int GetTargetColumnInstanceIndex(int sourceInstanceIndex, DescriptionIndex targetDescriptionIndex)
		{
			// Finds another instance of the target description. When that description has several
			// instances, the one with the same peak selection as the source instance, or an
			// ellipsis, is chosen; otherwise any other instance. Referencing an ellipsis instance
			// throws a formula evaluation error naming its column index.
			SummaryReportTableColumn targetDescription = ColumnDescriptions[targetDescriptionIndex];
			ColumnInstance sourceInstance = ColumnInstances[sourceInstanceIndex];
			bool hasMultipleInstancesForDescription = this.ColumnInstances.Count(ci => ci.Description == targetDescription) > 1;
			ColumnInstance targetInstance =
				hasMultipleInstancesForDescription
					? this.ColumnInstances.FirstOrDefault(
						ci => ci.Description == targetDescription && ci != sourceInstance &&
							  (ci.PeakSelection.Equals(sourceInstance.PeakSelection) || ci.IsEllipsis))
					: this.ColumnInstances.FirstOrDefault(ci => ci.Description == targetDescription && ci != sourceInstance);

			if (targetInstance == null)
			{
				return -1;
			}
			var result = ColumnInstances.IndexOf(targetInstance);
			if (targetInstance.IsEllipsis)
			{
				throw new FormulaEvaluationException(
					string.Format(Resources.ERROR_REFERENCED_COLUMN_IS_NOT_RENDERED_1, result));
			}
			return result;
		}

		DoubleList IGroupStatisticsSource.GetAllGroupValues(string formula)
		{
			if (m_CurrentRenderIteration != RenderIteration.Pass2RenderIntegrationVariables)
			{
				return null;
			}

			IndexRange range = m_Rows[CurrentlyRenderingRowIndex].RowGroup;
			if (range.LastIndex != CurrentlyRenderingRowIndex)
			{
				return null;
			}

			// The formula is parsed for each call; a parse error is thrown to the formula being
			// evaluated.
			ReportFormula formulaToCompute = new ReportFormula(formula);
			if (formulaToCompute.ParseError != null)
			{
				throw formulaToCompute.ParseError;
			}

			DoubleList result = new DoubleList();
			// A separate context is used so the shared context, which is evaluating the current
			// cell, is not overwritten.
			SummaryReportTableContext localContext = new SummaryReportTableContext(this);
			foreach (int rowIndex in range)
			{
				SummaryReportTableRow row = m_Rows[rowIndex];
				localContext.Prepare(row, ColumnInstances[CurrentlyRenderingColumnIndex]);
				var reportValue = formulaToCompute.ComputeResult(localContext);
				var computedValue = ReportValueToGroupStatisticsValue(reportValue);
				// Values that cannot be converted to a number are skipped, so the list can be
				// shorter than the group.
				if (computedValue.HasValue)
					result.Add(computedValue.Value);
			}
			return result;
		}

		bool IGroupStatisticsSource.IsPreparingRenderPass
		{
			// True during the first pass, while every cell is evaluated once before groups exist.
			get { return m_CurrentRenderIteration == RenderIteration.Pass1RenderFull; }
		}

		void IGroupStatisticsSource.MarkCurrentColumnAsUsingTableVariables()
		{
			// Flags the instance being evaluated so the second pass evaluates it again; calls
			// outside cell evaluation, where the index is -1, are ignored.
			if (CurrentlyRenderingColumnIndex >= 0)
			{
				ColumnInstances[CurrentlyRenderingColumnIndex].ContainsTableVariables = true;
			}
		}

		#endregion

		#region Environment changed

		protected override void OnPeakChanged(object sender, PeakContextData.EventArgs e)
		{
			// Each of these handlers marks the dependencies as changed before Render.
			ItemDependencies.HasSomethingChanged = true;
			Render();
		}

		protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
		{
			// Sample list changes during a sequence reload are ignored; the reload data
			// notification in OnOtherDataObjectChanged triggers the render afterwards.
			if (!ContextHelper.IsSequenceReloading)
			{
				ItemDependencies.HasSomethingChanged = true;
				Render();
			}
		}

		protected override void OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
		{
			base.OnOtherDataObjectChanged(sender, e);
			// Two independent checks: changed linking data renders, and the end of a sequence
			// reload renders; both can fire for one event.
			if (ContextHelper.HasLinkingDataChanged(this, e))
			{
				ItemDependencies.HasSomethingChanged = true;
				Render();
			}
			if (e.Id == "OtherContextData.SequenceReloadData" && !ContextHelper.IsSequenceReloading)
			{
				ItemDependencies.HasSomethingChanged = true;
				Render();
			}
            
		}

		protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			if (!ContextHelper.IsSequenceReloading)
			{
				// A full render happens only when the table's values depend on the current sample;
				// otherwise a visible interactive table only moves the selection to the new
				// injection's row and refreshes its headers, with no columns allowed to change
				// alignment.
				if (ChangedSampleRequiresRender())
				{
					ItemDependencies.HasSomethingChanged = true;
					Render();
				}
				else if (InteractiveMode && Visible)
				{
					CurrentSelection.Restore();
					SelectCurrentInjectionLine();
					RenderHeaderRows(new HashSet<Guid>());
				}
			}
		}

		/// <summary> Returns true, if the rendered values of this table changes if the current sample changes.
		/// Use to determine if the report needs to be rendered after a sample change.
		/// Subclasses should override, if they add current injection variables to their columns,
		/// because SummaryReportTable knows of variables like %IsCurrentInjection.
		/// Report tables that are like SummaryReportTable have a list of variable names that depend on the current global
		/// peak selection (which is defined by the peak result view) and check, if any of these variables are used in the table's columns.
		/// If a peak selection variable has changed, we should Render() the report table.
		/// </summary>
		protected virtual bool ChangedSampleRequiresRender()
		{
			// A render is needed when the custom conditions depend on the current data items, when
			// overlay chromatograms are being compared, or when the current peak selection differs
			// from the one captured at the last render.
			return CustomConditionsHelper.DependsOnCurrentDataItems(Data.Properties.CustomConditions)
			       || IsComparingOverlayInjections() || IsCurrentPeakSelectionChanged();
		}

		private bool IsComparingOverlayInjections()
		{
			return CreateInjectionSelector().GetOverlayedChromatograms().Any();
		}

		private bool IsCurrentPeakSelectionChanged()
		{
			// Uses the static Equals, so two null selections count as unchanged.
			SummaryReportTablePeakSelection peakSelectionNow = SummaryReportTablePeakSelection.CreateCurrentPeakSelection(ContextHelper);
			return !Equals(m_CurrentPeakSelection, peakSelectionNow);
		}

		protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
		{
			ItemDependencies.HasSomethingChanged = true;
			Render();
		}

		#endregion

		protected override void OnDoubleClick(int row, int column)
		{
			base.OnDoubleClick(row, column);

			// no report rendering in Printer Layout mode
			if (!InteractiveMode)
			{
				return;
			}

			// Clicks on empty columns are ignored.
			if (!IsValidColumnIndex((ColumnIndex)column))
			{
				// user double-clicked on an empty column, nothing to do
				return;
			}

			if (row < NumberOfHeaderRows)
			{
				Commands.ShowColumnProperties();
				return;
			}

			if (row < NumberOfHeaderRows + NumberOfBodyRows)
			{
				// user double-clicked on a body cell.
				// data in the header cells and footer cells are not sample specific, so we do not react on double clicks in those ranges
				int rowIndex = row - NumberOfHeaderRows;
				// Body rows beyond the created rows are ignored; otherwise a fresh context for
				// that row and column selects its objects in the application's context.
				if (rowIndex < m_Rows.Count)
				{
					var reportContext = new SummaryReportTableContext(this);
					reportContext.Prepare(m_Rows[rowIndex], GetColumnInstance((ColumnIndex)column));
					reportContext.SelectObjectsInStudioContext(ContextHelper);
				}
			}
		}

		protected override void UpdateExcelFormulaCache(ReportTableColumnHeader col, ColumnIndex colIndex)
		{
			// Each formula is converted with the table row it belongs to; the body formula uses
			// the first body row, which is row 4 here.
			col.SetHeaderFormula(GetExcelFormula(col.HeaderFormula, HeaderRow, (int)colIndex));
			col.SetUnitFormula(GetExcelFormula(col.UnitFormula, UnitRow, (int)colIndex));
			col.SetComponentFormula(GetExcelFormula(col.ComponentFormula, ComponentRow, (int)colIndex));
			col.SetChannelFormula(GetExcelFormula(col.ChannelFormula, ChannelRow, (int)colIndex));
			col.SetFormula(GetExcelFormula(col.Formula, NumberOfHeaderRows, (int)colIndex));
		}

		#region Property methods

		private void Properties_Changed(object sender, EventArgs e)
		{
			// Reports the new properties, marks dependencies changed, re-renders, flags the
			// document as modified and notifies listeners, in that order.
			OnStatusChanged(new StatusChangedEventArgs(StatusId.TableProperties));
			ItemDependencies.HasSomethingChanged = true;
			Render();
			TagAsModifiedIfInInteractiveMode();

			OnReportTablePropertiesChanged();
		}

		#endregion

		#region Selection

		protected override void OnSelectionChanged()
		{
			// Selection events caused by rendering or arriving while the table is hidden are
			// ignored.
			if (!Visible || m_CurrentRenderIteration != RenderIteration.NotRendering)
			{
				return;
			}
			ColumnSelection = GetSelectedColumnsIfOnCurrentSheet();
			OnStatusChanged(new StatusChangedEventArgs(StatusId.SelectionChanged));
		}

		#endregion

		#region LinkSettings

		private void OnLinkSettingsChangeCommandTargetHelper_StatusChanged(object sender, StatusChangedEventArgs e)
		{
			OnStatusChanged(e);
		}

		#endregion

		#region ReportSheetCommands

		protected override void OnSheetRowsVisibilityChanged(object sender, RowsVisibilityChangedEventArgs e)
		{
			base.OnSheetRowsVisibilityChanged(sender, e);
            // A change covers an additional header row when that row lies within FirstRow to
            // FirstRow plus NumberOfRows minus one, after conversion to renderer rows.
            int rangeBegin = Renderer.SheetRowToRendererRow(e.FirstRow);
			bool additionalHeanderRowNotCollapsed=false;
			if (rangeBegin <= ChannelRowNumber && rangeBegin + e.NumberOfRows > ChannelRowNumber)
			{
				if (e.RowsVisible)
				{
					if (!IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
					{
						Properties.VisibleAdditionalHeaderRows |= AdditionalHeaderRows.Channel;
						additionalHeanderRowNotCollapsed = true;
					}
				}
				else
				{
					if (IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
					{
						// The exclusive-or only runs while the flag is set, so it always clears
						// it; the status event fires only when a flag actually changed.
						Properties.VisibleAdditionalHeaderRows ^= AdditionalHeaderRows.Channel;
						additionalHeanderRowNotCollapsed = true;
					}
				}
			}

			if (rangeBegin <= ComponentRowNumber && rangeBegin + e.NumberOfRows > ComponentRowNumber)
			{
				if (e.RowsVisible)
				{
					if (!IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Component))
					{
						Properties.VisibleAdditionalHeaderRows |= AdditionalHeaderRows.Component;
						additionalHeanderRowNotCollapsed = true;
					}
				}
				else
				{
					if (IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Component))
					{
						Properties.VisibleAdditionalHeaderRows ^= AdditionalHeaderRows.Component;
						additionalHeanderRowNotCollapsed = true;
					}
				}
			}
			if (additionalHeanderRowNotCollapsed)
				OnStatusChanged(new StatusChangedEventArgs(StatusId.SetVisibleAdditionalHeaderRows));

		}

		protected override void OnSheetRowHeightChanged(object sender, RowHeightChangedEventArgs e)
		{
			base.OnSheetRowHeightChanged(sender, e);
		    int rangeBegin;
            int rangeEnd;
		    bool visibleAdditionalHeadersChanged = false;
		    // For a multi-range selection only the first subrange is checked.
		    if (e.Range.SubRanges.Any())
            {
                rangeBegin = Renderer.SheetRowToRendererRow(e.Range.SubRanges.First().Top);
                rangeEnd = Renderer.SheetRowToRendererRow(e.Range.SubRanges.First().Bottom);
            }
            else
            {
                rangeBegin = Renderer.SheetRowToRendererRow(e.Range.Top);
                rangeEnd = Renderer.SheetRowToRendererRow(e.Range.Bottom);
            }
			if (rangeBegin <= ChannelRowNumber && rangeEnd >= ChannelRowNumber)
			{
			    int rendererRow = Renderer.RendererRowToSheetRow(ChannelRowNumber);
			    double publicChannelRowHeight = Renderer.Sheet.GetRowHeight(rendererRow);
				// A positive height shows the row again by setting its visible flag; a height
				// change never clears the flag.
				if (publicChannelRowHeight > 0 && !IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
				{
					Properties.VisibleAdditionalHeaderRows |= AdditionalHeaderRows.Channel;
					visibleAdditionalHeadersChanged = true;
				}
			}

            if (rangeBegin <= ComponentRowNumber && rangeEnd >= ComponentRowNumber)
			{
			    int rendererRow = Renderer.RendererRowToSheetRow(ComponentRowNumber);
			    double publicComponentRowHeight = Renderer.Sheet.GetRowHeight(rendererRow);
				if (publicComponentRowHeight > 0 && !IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Component))
				{
					Properties.VisibleAdditionalHeaderRows |= AdditionalHeaderRows.Component;
					visibleAdditionalHeadersChanged = true;
				}
			}
			if(visibleAdditionalHeadersChanged)
				OnStatusChanged(new StatusChangedEventArgs(StatusId.SetVisibleAdditionalHeaderRows));
		}

		#endregion

		#region Context menu and ribbon tab

		#region IChangeCommandTarget

		public override MayExecuteResult MayExecute(IChangeCommand command)
		{
			// The link settings helper decides first; only when it answers Hide does the table
			// evaluate the command itself.
			MayExecuteResult hasExecuted = m_LinkTargetChangeCommandTargetHelper.MayExecute(command);
			if (hasExecuted != MayExecuteResult.Hide)
			{
				return hasExecuted;
			}
			switch (command.CommandId)
			{
				case CommandId.SortByInjectionNumber:
				case CommandId.SortFormula:
				case CommandId.ReportOnlyLastRowOfGroup:
				case CommandId.IgnoreCaseComparingTextResults:
				case CommandId.Cm6SortOrder:
				case CommandId.IncludeInjectionType:
				case CommandId.DontIncludeInjectionType:
				case CommandId.SetCustomCondition:
				case CommandId.SetFixedPeakOfColumn:
					// Sorting, grouping, injection filter, custom condition and fixed peak
					// commands are always allowed.
					return MayExecuteResult.OK;

				case CommandId.InsertColumn:
					if (!IsFreeSpreadsheetColumnAvailable)
					{
						return MayExecuteResult.ShowDisabled;
					}
					return MayExecuteResult.OK;

				case CommandId.RemoveColumn:
					// Removal is disabled when it would leave no description or when none of the
					// listed descriptions is valid.
					if (!CanDeleteColumn(((ChangeCommand<ExpandedColumnsChangeData>)command).Value))
					{
						return MayExecuteResult.ShowDisabled;
					}
					return MayExecuteResult.OK;
				case CommandId.EditColumn:
				    // Editing needs a column selection that is valid for this table.
				    if (!ColumnSelection.IsValidFor(this))
				    {
				        return MayExecuteResult.ShowDisabled;
				    }
				    return MayExecuteResult.OK;

				default:
					return base.MayExecute(command);
			}
		}

		public override void Execute(IChangeCommand command)
		{
			// Handle command
			if (m_LinkTargetChangeCommandTargetHelper.Execute(command))
			{
				TagAsModifiedIfInInteractiveMode();
			}
			else
			{
				PrepareCommandExecution();
				switch (command.CommandId)
				{
					case CommandId.SortByInjectionNumber:
						// Property setters here do not render directly; re-rendering goes through
						// the Properties changed handler wired in the constructor.
						Properties.SortByInjectionNumber = ((ChangeCommand<bool>)command).Value;
						break;

					case CommandId.SortFormula:
						Properties.SortFormula = ((ChangeCommand<string>)command).Value;
						break;

					case CommandId.ReportOnlyLastRowOfGroup:
						Properties.ReportOnlyLastRowOfGroup = ((ChangeCommand<bool>)command).Value;
						break;

					case CommandId.IgnoreCaseComparingTextResults:
						Properties.IgnoreCaseComparingTextResults = ((ChangeCommand<bool>)command).Value;
						break;

					case CommandId.Cm6SortOrder:
						Properties.Cm6SortOrder = ((ChangeCommand<bool>)command).Value;
						break;

					case CommandId.IncludeInjectionType:
						Properties.SetIncludeInjectionType(((ChangeCommand<SampleType>)command).Value, true);
						break;

					case CommandId.DontIncludeInjectionType:
						Properties.SetIncludeInjectionType(((ChangeCommand<SampleType>)command).Value, false);
						break;

					case CommandId.InsertColumn:
						InsertColumns((ChangeCommand<ExpandedColumnsChangeData>)command);
						OnReportTablePropertiesChanged();
						break;

					case CommandId.RemoveColumn:
						RemoveColumns((ChangeCommand<ExpandedColumnsChangeData>)command);
						OnReportTablePropertiesChanged();
						break;

					case CommandId.EditColumn:
						EditColumn((ChangeCommand<ColumnData[]>)command);
						OnReportTablePropertiesChanged();
						break;

					case CommandId.SetCustomCondition:
						Properties.CustomConditions = CustomConditionsHelper.Deserialize(Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList(),
							((ChangeCommand<string>)command).Value);
						break;

					case CommandId.SetFixedPeakOfColumn:
						SetFixedPeakOfColumn((ChangeCommand<ColumnPropertyData<SummaryReportTablePeakSelection>[]>)command);
						break;

					default:
						base.Execute(command);
						break;
				}
			}

			// Every executed command is registered for undo, whichever branch handled it.
			Environment.UndoRedo.AddCommand(command, this);
		}

		#endregion

		public override object QueryStatus(string statusId, object parameter)
		{
			// The link settings helper answers first; a non-null answer wins over the table's own
			// status.
			object result = m_LinkTargetChangeCommandTargetHelper.QueryStatus(statusId, parameter);
			if (result != null)
			{
				return result;
			}
			switch (statusId)
			{
				case StatusId.TableProperties:
					return Properties;

				case StatusId.ReportContext:
					return ReportContext;

				case StatusId.TableColumn:
					{
						ColumnIndex columnIndex = (ColumnIndex)parameter;
						if (IsValidColumnIndex(columnIndex))
						{
							SummaryReportTableColumn column = GetColumnDescription(columnIndex);
							// The column's Excel formula cache is refreshed for its current
							// position before the column is handed out.
							UpdateExcelFormulaCache(column, columnIndex);
							return column;
						}
						return null;
					}

			}
			return base.QueryStatus(statusId, parameter);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Lists the extra type the serializer needs for this table's data; the list is built once
		/// and then reused.
		/// </summary>
		private static IEnumerable<Type> GetKnownTypes()
		{
			if (m_KnownTypes == null)
			{
				m_KnownTypes = new List<Type>();
				m_KnownTypes.Add(typeof(SummaryReportTableData));
			}

			return m_KnownTypes;
		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);
			source.ReadObject(SettingsId, Data, false);
			source.ReadObject(TableSelectionId, CurrentSelection, false);
			// A layout that does not fit the loaded descriptions, or one that was not stored, is
			// replaced by one instance per description; the instances are then rebuilt lazily.
			m_ColumnLayoutInfo = source.ReadKnownObject<ColumnInstanceLayoutInfo>(ColumnLayoutInfoId, false);
			if (!ColumnInstanceLayoutInfo.IsValid(ColumnDescriptions, m_ColumnLayoutInfo))
			{
				m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo(ColumnDescriptions);
			}
			m_ColumnInstances = null;
		}

		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);
			target.WriteObject(SettingsId, Data);
			target.WriteObject(TableSelectionId, CurrentSelection);
			// The column layout is written only while multi-peak linking is active; otherwise
			// reading falls back to one instance per description.
			if (m_ColumnLayoutInfo != null && IsLinkedToMultiplePeakSelection)
			{
				target.WriteObject(ColumnLayoutInfoId, m_ColumnLayoutInfo);
			}
		}

		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);
			// The formatted output contains the properties with the available header rows and all
			// column descriptions, without selection data.
			Properties.WriteTo(target, Environment, GetAvailableAdditionalHeaderRows());
			WriteColumnsWithoutSelectionTo(target, ColumnDescriptions.Cast<ReportTableColumnHeader>());
		}

		#endregion

		string ILinkTarget.Name
		{
			// The sheet name when the table is rendered, otherwise the short table name.
			get { return Renderer != null ? Renderer.Sheet.Name : ShortTableName; }
		}

		IDataPresentationEnvironment ILinkTarget.Environment
		{
			get { return Environment; }
		}

		LinkSettingsCollection ILinkTarget.LinkSettingsCollection
		{
			get
			{
				// The chromatogram link settings are the only link settings this table exposes.
				return new LinkSettingsCollection(
					Properties.ChromatogramLinkSettings
				);
			}
		}

		#region ISortableReportTable

		bool ISortableReportTable.SortByFormula
		{
			// Sorting by formula is the inverse of sorting by injection number; setting one sets
			// the other.
			get { return !Properties.SortByInjectionNumber; }
			set { Properties.SortByInjectionNumber = !value; }
		}

		string ISortableReportTable.SortFormula
		{
			get { return Properties.SortFormula; }
			set { Properties.SortFormula = value; }
		}

		bool ISortableReportTable.IgnoreCase
		{
			get { return Properties.IgnoreCaseComparingTextResults; }
			set { Properties.IgnoreCaseComparingTextResults = value; }
		}

		#endregion


		internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
		{
			// Only channel and component rows can be shown or hidden in this table; the injection
			// row is not offered.
			return AdditionalHeaderRows.Channel | AdditionalHeaderRows.Component;
		}

		internal override AdditionalHeaderRows GetVisibleAdditionalHeaderRows()
		{
			return Properties.VisibleAdditionalHeaderRows;
		}

		internal override void SetVisibleAdditionalHeaderRows(AdditionalHeaderRows rows)
		{
			// Stores the flags, reports the change and re-renders so rows are hidden or shown.
			Properties.VisibleAdditionalHeaderRows = rows;
			OnStatusChanged(new StatusChangedEventArgs(StatusId.SetVisibleAdditionalHeaderRows));
			Render();
		}

		public override int NumberOfDescriptions
		{
			get
			{
				return ColumnDescriptions.Count;
			}
		}

		public override bool IsValidDescriptionIndex(DescriptionIndex index)
		{
			// Valid indices run from 0 to the description count minus one.
			return index.Value >= 0 && index.Value < ColumnDescriptions.Count;
		}

		internal override IEnumerable<ColumnIndex> GetColumnIndices(DescriptionIndex index)
		{
			// An invalid description index is returned as a column index with the same number; a
			// valid one yields every sheet column whose instance belongs to it, for example
			// columns 1 to 3 when description 1 is expanded into three instances.
			if (!IsValidDescriptionIndex(index))
			{
				yield return new ColumnIndex(index.Value);
			}
			else
			{
				Guid id = ColumnDescriptions[index].ColumnId;
				for (int i = 0; i < NumberOfColumns; ++i)
				{
					if (ColumnInstances[i].Description.ColumnId == id)
					{
						yield return new ColumnIndex(i);
					}
				}
			}
		}

		internal override DescriptionIndex GetDescriptionIndex(ColumnIndex index)
		{
			// Columns outside the table map to description -1.
			if (!IsValidColumnIndex(index))
			{
				return new DescriptionIndex(-1);
			}
			return ColumnDescriptions.IndexOf(GetColumnDescription(index));
		}

		internal override ReportTableColumnHeader GetColumnHeader(DescriptionIndex index)
		{
			return ColumnDescriptions[index];
		}

		public override IFormattableCellRange GetFormattableCellRange()
		{
			// The range is stored relative to the column layout and to anchors for header, body
			// and footer rows, so it can be applied again after the layout changes.
			return new SmartTableCellRange(Renderer.Selection, m_ColumnLayoutInfo, SmartTableCellRange.GetVerticalAnchors(NumberOfHeaderRows, NumberOfBodyRows, DetectAdditionalFooterRows()));
		}

		public override void SelectFormattableCellRange(IFormattableCellRange irange)
		{
			SmartTableCellRange tableRange = irange as SmartTableCellRange;
			// Recomputes sheet cells from the stored range using the current layout and row
			// counts.
			var selection = tableRange.ComputeSelection(m_ColumnLayoutInfo, SmartTableCellRange.GetVerticalAnchors(NumberOfHeaderRows, NumberOfBodyRows, DetectAdditionalFooterRows()));
			Renderer.Selection = selection;
		}

		public override void FinishedFormatUpdate()
		{
			base.FinishedFormatUpdate();
			// to check if we should update the column description columns to align with underlying columns
			if (m_ColumnLayoutInfo != null && m_ColumnLayoutInfo.Count != m_ColumnDescriptions.Count)
			{
				// Differing counts mean some description is expanded into several instances; the
				// header rows are rendered again, allowing alignment changes for the repeated
				// columns.
				RenderHeaderRows(m_ColumnLayoutInfo.GetIdsOfRepeatedColumns());
			}
		}

		internal bool RequiresComponent(ReportTableColumnHeader column)
		{
			// A null column throws ArgumentNullException.
			if (column == null)
				throw new ArgumentNullException("column");

			var c = column as SummaryReportTableColumn;
			if (c == null)
			{
				// Headers that are not summary columns decide from their formula alone.
				return column.FormulaRequiresComponent;
			}

			// Summary columns are checked against their fixed channel when they have one,
			// otherwise against the channel that is current in the context.
			var channelNameForCurrentColumn = column.HasFixedChannel ? column.FixedChannelName : ContextHelper.CurrentChannelName;
			return c.RequiresComponent(channelNameForCurrentColumn);
		}
	}
}
