/*
 * Builds and renders a spreadsheet report table of integration results, with one body row per
 * built row object (peaks, fractions or tubes) and one or more column instances per column
 * description. DoRender drives the render: it builds rows and column instances from the selected
 * injections and channels, moves cell formats to match the new column layout, and fills the body
 * in up to three passes. It then renders the header rows, reselects the row that matches the
 * current peak, fraction or tube, and rebuilds the item dependencies. The render phase and the row
 * and column being computed sit in fields that the IGroupStatisticsSource callbacks read while
 * formulas are evaluated. Change commands arrive through Execute, and property changes re-render
 * through the Properties.Changed handler. Serialization stores settings, selection and column
 * layout, and legacy Cm6 XML can be imported, with header rows added when the old table had fewer
 * than three.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.LogicUtil.Types;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

using System;
using System.Collections.Generic;
using System.Xml;

using Mivotor.Common.Controls;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using System.Linq;
using Mivotor.Common.Controls.SpreadsheetControl;
using ChannelSelectionMode = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.TableChannelSelectionMode;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// The serializer resolves extra types through the static GetKnownTypes method named here,
    /// which supplies the table data type and the column layout info type.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    abstract class IntegrationReportTableBase :
        EditableColumnsReportTable,
        IGroupStatisticsSource,
        IColumnInitializable,
        ISortableReportTable
    {
        /// <summary>
        /// Phase of DoRender. The group statistics callbacks return values only in Pass2,
        /// OnSelectionChanged reacts only in NotRendering, and IsPreparingRenderPass is true only
        /// in Pass1.
        /// </summary>
        internal enum RenderIteration
        {
            /// <summary>
            /// Outside DoRender's passes, and also while rows and column instances are built, so
            /// group statistics requests return null then.
            /// </summary>
            NotRendering,
            /// <summary>
            /// Every column is evaluated once. Formulas that use table variables mark their column
            /// through MarkCurrentColumnAsUsingTableVariables so that Pass2 evaluates it again.
            /// </summary>
            Pass1RenderFull,
            /// <summary>
            /// Row groups now exist, so group statistics can be served, and only the columns marked
            /// in Pass1 are evaluated again.
            /// </summary>
            Pass2RenderIntegrationVariables,
            /// <summary>
            /// Set only while rows are hidden so that each group shows just its last row.
            /// </summary>
            Pass3RenderGroups
        };

        /// <summary>
        /// Written into every body cell of a column instance flagged IsEllipsis, in place of a
        /// formula result.
        /// </summary>
        private const string Ellipsis = "...";

        /// <summary>
        /// Keys of the values written by WriteTo and read by ReadFrom. Both sides must use the same
        /// strings or stored tables lose these values on load.
        /// </summary>
        private const string TableSelectionId = "TableSelection";
        private const string SettingsId = "Settings";
        private const string MissingHeaderRowsInCm6BlobId = "MissingHeaderRowsInCm6Blob";
        private const string ColumnLayoutInfoId = "ColumnLayoutInfo";

        /// <summary>
        /// Define added to the serialization conditions for the length of a read or write, with
        /// TableType as its value, and removed again at the end.
        /// </summary>
        internal const string TableTypeSerializationConditionId = "ReportTableType";

        /// <summary>
        /// Holds the properties and the column description list. It is created once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly IntegrationReportTableData m_Data;

        /// <summary>
        /// Shared context used to evaluate every body and header cell. Prepare or
        /// PrepareForHeaderRow rewrites it for each cell, so it only describes the cell being
        /// computed at that moment.
        /// </summary>
        private readonly IntegrationReportTableContext m_ReportContext;

        /// <summary>
        /// Rows in display order after sorting. Row i is renderer body row i, which is renderer row
        /// i + NumberOfHeaderRows. CreateRowHeaders replaces the list and RenderErrorMessage
        /// empties it.
        /// </summary>
        private List<IntegrationReportTableRow> m_Rows = new List<IntegrationReportTableRow>();

        /// <summary>
        /// Backing field of CurrentRenderIteration.
        /// </summary>
        private IntegrationReportTableBase.RenderIteration m_CurrentRenderIteration;

        /// <summary>
        /// Runs of consecutive rows whose sort results compare equal, built by GroupRowHeaders.
        /// Each row also stores its own range in RowGroup.
        /// </summary>
        private List<IndexRange> m_RowGroups;

        /// <summary>
        /// Number of header rows a Cm6 import lacked compared with the three this table uses. It
        /// lowers NumberOfHeaderRows until FixCm6Table inserts the rows. For example, one stored
        /// header line gives 2 here and a header count of 1.
        /// </summary>
        private int m_MissingHeaderRowsInCm6Blob;

        /// <summary>
        /// Instance index of the column being rendered by RenderFullColumn, or -1 outside it. The
        /// group statistics callbacks read it to locate the cell that asks.
        /// </summary>
        private int m_CurrentlyRenderingColumnIndex = -1;

        /// <summary>
        /// Index into m_Rows of the row being rendered, or -1 outside RenderFullColumn. The group
        /// callbacks use it to find the current row's group.
        /// </summary>
        private int m_CurrentlyRenderingRowIndex = -1;

        /// <summary>
        /// Once true, FixCm6Table returns at once, so the missing header rows are inserted at most
        /// once per instance.
        /// </summary>
        private bool m_FixedCm6Table;

        /// <summary>
        /// Created on first use of Commands.
        /// </summary>
        private IntegrationReportTableCommands m_Commands;

        /// <summary>
        /// Number of instances per description at the last render or load. A new layout is compared
        /// with it so that cell formats can be moved when a description expands into more or fewer
        /// columns.
        /// </summary>
        private ColumnInstanceLayoutInfo m_ColumnLayoutInfo;

        /// <summary>
        /// Cached wrapper around Data.Columns. ColumnDescriptions rebuilds it whenever Data.Columns
        /// is a different list object.
        /// </summary>
        private ColumnDescriptionList<IntegrationReportTableColumn> m_ColumnDescriptions;
        /// <summary>
        /// <code>Columns</code> is initialized lazily. Therefore, use this property to access it. 
        /// Caution: Do not add, remove or replace items via this property, because it is an independent copy.  
        /// </summary>
        private List<ColumnInstance> m_Columns;

        /// <summary>
        /// Filled on the first call of GetKnownTypes and reused afterwards.
        /// </summary>
        private static List<Type> s_KnownTypes;

        private IntegrationReportTableData Data
        {
            get { return m_Data; }
        }
        public IntegrationReportTableProperties Properties
        {
            get { return Data.Properties; }
        }
        /// <summary>
        /// The wrapper is checked by reference against Data.Columns. After Data.Columns has been
        /// replaced, for example by reading settings, a new wrapper is built, so edits through this
        /// property always reach the current list.
        /// </summary>
        internal ColumnDescriptionList<IntegrationReportTableColumn> ColumnDescriptions
        {
            get
            {
                if (m_ColumnDescriptions == null || !ReferenceEquals(m_ColumnDescriptions.InnerList, Data.Columns))
                {
                    m_ColumnDescriptions = new ColumnDescriptionList<IntegrationReportTableColumn>(Data.Columns);
                }

                return m_ColumnDescriptions;
            }
        }
        /// <summary>
        /// True when any description's channel or injection selection can yield several column
        /// instances. WriteTo stores the layout info only in that case.
        /// </summary>
        private bool MayHaveColumnExpansions
        {
            get { return m_ColumnDescriptions.Any(c => c.ChannelSelection.CanExpandToMultipleColumns || c.InjectionSelection.CanExpandToMultipleColumns); }
        }
        /// <summary>
        /// Built from the descriptions and the stored layout info when the field is null. Setting
        /// null forces a rebuild on the next read, and CreateColumnInstances replaces the list with
        /// the instances of the current render.
        /// </summary>
        private List<ColumnInstance> Columns
        {
            get
            {
                if (m_Columns == null)
                {
                    m_Columns = ColumnInstance.CreateDefaultInstances(ColumnDescriptions, m_ColumnLayoutInfo).ToList();
                }
                return m_Columns;
            }
            set
            {
                m_Columns = value;
            }
        }
        /// <summary>
        /// Three header rows minus those a Cm6 import lacked: 3 normally, 1 when two were missing
        /// and FixCm6Table has not yet run.
        /// </summary>
        protected override int NumberOfHeaderRows
        {
            get { return 3 - m_MissingHeaderRowsInCm6Blob; }
        }
        protected override int NumberOfFooterRows
        {
            get { return 0; }
        }
        /// <summary>
        /// The Columns getter creates a list when the field is null, so this is the number of
        /// column instances, not the number of descriptions.
        /// </summary>
        protected override int NumberOfColumns
        {
            get { return Columns == null ? 0 : Columns.Count; }
        }
        int IColumnInitializable.NumberOfColumns
        {
            get { return NumberOfColumns; }
        }
        internal IntegrationReportTableContext ReportContext
        {
            get { return m_ReportContext; }
        }
        private IntegrationReportTableBase.RenderIteration CurrentRenderIteration
        {
            get { return m_CurrentRenderIteration; }
            set { m_CurrentRenderIteration = value; }
        }
        private int CurrentlyRenderingColumnIndex
        {
            get { return m_CurrentlyRenderingColumnIndex; }
            set { m_CurrentlyRenderingColumnIndex = value; }
        }
        private int CurrentlyRenderingRowIndex
        {
            get { return m_CurrentlyRenderingRowIndex; }
            set { m_CurrentlyRenderingRowIndex = value; }
        }
        protected override string ShortTableName
        {
            get { return Resources.SHORT_TABLE_NAME_INTEGRATION; }
        }
        /// <summary>
        /// Created lazily and shared by cell edits, default header formulas and the CurrentColumn
        /// hint set while header rows render.
        /// </summary>
        private IntegrationReportTableCommands Commands
        {
            get { return m_Commands ?? (m_Commands = new IntegrationReportTableCommands(this, true)); }
        }
        /// <summary>
        /// Recreated from Properties at the start of every DoRender. RenderFullColumn uses it to
        /// mark excluded peaks, and the row builder also receives it.
        /// </summary>
        private PeakFilter PeakFilter
        {
            get;
            set;
        }
        /// <summary>
        /// Injection selection id given to newly created columns. Subclasses can override it.
        /// </summary>
        internal virtual string InitialColumnInjectionSelection
        {
            get { return ColumnInjectionSelection.SelectedInjectionId; }
        }
        /// <summary>
        /// Set by OnPeakChanged before it renders. CreateRowHeaders keeps it true only when the new
        /// rows equal the old ones, and DoRender then skips all body and header rendering.
        /// DoRender's finally block resets it.
        /// </summary>
        private bool SkipFullTableRenderForUnchangedRows
        {
            get;
            set;
        }
        /// <summary>
        /// The base EditColumns calls back with each column instance index and its new data. The
        /// index is mapped to a description index, and data whose index maps to no description is
        /// dropped.
        /// </summary>
        private void EditColumns(ChangeCommand<ColumnData[]> command)
        {
            EditColumns(command, (i, c) =>
            {

                DescriptionIndex columnIndex = GetDescriptionIndex(i);
                if (IsValidDescriptionIndex(columnIndex))
                    ColumnDescriptions[columnIndex] = (IntegrationReportTableColumn)c;
            });
        }
        /// <summary>
        /// Removes the descriptions whose ids the command lists, announces their formulas as
        /// deleted, and renders once after all removals.
        /// </summary>
        private void RemoveColumns(ChangeCommand<ExpandedColumnsChangeData> command)
        {
            CurrentSelection.Restore();

            foreach (Guid columnId in command.Value.ColumnIds)
            {
                // Looked up through ColumnDescriptions, which also rebuilds the wrapper if
                // Data.Columns changed. That makes the direct use of m_ColumnDescriptions two
                // lines below refer to the current list.
                IntegrationReportTableColumn removedDescription = ColumnDescriptions.FirstOrDefault(c => c.ColumnId == columnId);
                ReportTableColumnHeader removedHeader = GetColumnHeader(columnId);

                m_ColumnDescriptions.Remove(removedDescription);
                NotifyFormulasDeleted(removedHeader);
            }

            // One render after all removals rebuilds the column instances. The selection and
            // status notifications follow so that listeners see the new columns.
            Render();
            NotifyFormulaSelectionChanged();
            OnStatusChanged(new StatusChangedEventArgs("SelectedColumnIndexChanged"));
        }

        /// <summary>
        /// Inserts descriptions at the given description indexes, restores stored cell formats when
        /// the command carries them, renders, reapplies each new column's body number format, and
        /// finally selects the inserted columns.
        /// </summary>
        private void InsertColumns(ChangeCommand<ExpandedColumnsChangeData> command)
        {
            ExpandedColumnsChangeData data = command.Value;
            IList<Tuple<int, string>> columnIndicesWithFormatChanges = new List<Tuple<int, string>>();

            CurrentSelection.Restore();

            // Inserted in the order given, and each index applies to the list after the earlier
            // insertions. For example, inserting X at 1 and then Y at 2 into [A, B] gives [A, X,
            // Y, B].
            foreach (var pair in data.Descriptions)
            {
                DescriptionIndex index = pair.First;
                IntegrationReportTableColumn column = (IntegrationReportTableColumn)pair.Second;

                ColumnDescriptions.Insert(index, column);
                columnIndicesWithFormatChanges.Add(new Tuple<int, string>(index.Value, column.CachedColumnInformation.BodyNumberFormat));
                NotifyFormulasChanged(GetColumnHeader(column.ColumnId));
            }

            // Stored formats are present when the command carries saved cell formats. Cell formats
            // are first moved to the layout saved with the command, and only then is each saved
            // column format written back, so the formats land in the columns that layout
            // describes.
            if (data.StoredFormats.Any())
            {
                int additionalFooterRows = DetectAdditionalFooterRows();
                IndexRange[] ranges = IndexRange.CreateHeightRanges(NumberOfHeaderRows, NumberOfBodyRows, additionalFooterRows);
                ColumnFormatUpdater updater = new ColumnFormatUpdater(Renderer, ranges, additionalFooterRows);
                updater.Update(m_ColumnLayoutInfo, data.LayoutInfo);
                m_ColumnLayoutInfo = data.LayoutInfo;

                foreach (var pair in data.StoredFormats)
                {
                    ColumnIndex columnIndex = pair.First;
                    ColumnData formats = pair.Second;
                    RestoreFormat(formats, columnIndex);
                }
            }

            // Rendering writes the body cells, so the body number formats are applied only after
            // it.
            Render();

            foreach (Tuple<int, string> columnFormat in columnIndicesWithFormatChanges)
            {
                SetBodyCellFormat(columnFormat.Item1, columnFormat.Item2);
            }

            // Selects the inserted description indexes as columns. Footer rows are detected again
            // because the render may have changed them.
            ColumnSelection insertedSelection = AsColumnSelection(data.Descriptions.Select(d => d.First));
            int additionalFooters = DetectAdditionalFooterRows();
            SelectColumns(additionalFooters, insertedSelection);
            NotifyFormulaSelectionChanged();
            OnStatusChanged(new StatusChangedEventArgs("SelectedColumnIndexChanged"));
        }
        internal ColumnInstanceLayoutInfo LayoutInfo
        {
            get
            {
                return m_ColumnLayoutInfo;
            }
        }

        /// <summary>
        /// Both conditions must hold: columns grouped by data item and summary injections selected.
        /// The value is passed to the comparers that decide column grouping and header merging.
        /// </summary>
        private bool CanGroupColumnsForSelectedChannel
        {
            get { return Properties.ColumnGrouping == ColumnGrouping.ByDataItem && Properties.InjectionSelection.Mode == TableInjectionSelectionMode.SummaryInjections; }
        }
        /// <summary>
        /// Scans the instances in order and selects the first one built from the given description.
        /// Nothing is selected when no instance matches.
        /// </summary>
        private void FindAndSelectColumn(Guid descriptionId)
        {
            int additionalFooters = DetectAdditionalFooterRows();
            int columnId = 0;
            foreach (ColumnInstance column in Columns)
            {
                if (column.DescriptionId.Equals(descriptionId))
                {
                    ColumnSelection columnSelection = new ColumnSelection(new ColumnIndex(columnId));
                    SelectColumns(additionalFooters, columnSelection);
                    break;
                }
                columnId++;
            }
        }

        protected IntegrationReportTableBase() : this(false) { }

        /// <summary>
        /// Properties.Changed is hooked so that any property change re-renders through
        /// OnPropertiesChanged. The context is created after the data because it is built from this
        /// table.
        /// </summary>
        protected IntegrationReportTableBase(bool usedForComparisonTable)
        {
            IsDuringInitialize = false;

            m_Data = new IntegrationReportTableData(usedForComparisonTable);
            Properties.Changed += OnPropertiesChanged;
            m_ReportContext = new IntegrationReportTableContext(this);
        }

        internal void AppendColumnDescription(IntegrationReportTableColumn column)
        {
            ColumnDescriptions.Add(column);
        }
        /// <summary>
        /// Builds a description from the given formulas. The format string becomes the cached body
        /// number format, and the column is appended after the existing descriptions.
        /// </summary>
        void IColumnInitializable.AppendColumn(string formula, string header, string unit, string format,
            string injectionHeader, string channelHeader, string componentHeader)
        {
            IntegrationReportTableColumn column = new IntegrationReportTableColumn(InitialColumnInjectionSelection, GetCustomFormulaSource());
            column.SetFormula(formula);
            column.SetHeaderFormula(header);
            column.SetUnitFormula(unit);
            column.SetInjectionFormula(injectionHeader);
            column.SetChannelFormula(channelHeader);
            column.SetComponentFormula(componentHeader);
            column.CachedColumnInformation.BodyNumberFormat = format;

            AppendColumnDescription(column);
        }
        /// <summary>
        /// Allowed only at a valid insert or append position and only while the spreadsheet still
        /// has a free column.
        /// </summary>
        public override bool CanInsertColumn(int columnIndex)
        {
            return IsValidInsertOrAppendPosition((ColumnIndex)columnIndex) && IsFreeSpreadsheetColumnAvailable;
        }
        public override void InsertColumn(int columnIndex)
        {
            InsertNewColumn(columnIndex);
        }
        /// <summary>
        /// Inserts straight into Data.Columns. No change command, undo entry or render is involved
        /// here.
        /// </summary>
        protected IntegrationReportTableColumn InsertNewColumn(int columnIndex)
        {
            IntegrationReportTableColumn newColumn = new IntegrationReportTableColumn(InitialColumnInjectionSelection, GetCustomFormulaSource());
            Data.Columns.Insert(columnIndex, newColumn);
            return newColumn;
        }
        /// <summary>
        /// When the index points at an existing column instance, that instance's description goes
        /// to the insert command. At an append position the command receives null.
        /// </summary>
        public override void InsertAndEditColumn(int columnIndex)
        {
            IntegrationReportTableColumn newColumn = null;
            if (IsValidColumnIndex((ColumnIndex)columnIndex))
            {
                newColumn = GetColumnDescription((ColumnIndex)columnIndex);
            }

            IntegrationReportTableCommands.InsertColumn(this, (ColumnIndex)columnIndex, newColumn);
        }
        /// <summary>
        /// At least one description must remain: with 3 descriptions, deleting 3 gives 3 &gt; 2 and
        /// is refused, while deleting 2 passes. Beyond that, at least one index must name an
        /// existing description.
        /// </summary>
        private bool CanDeleteColumn(ExpandedColumnsChangeData columnsData)
        {
            int deletedDescriptions = columnsData.Descriptions.Count();
            if (deletedDescriptions > NumberOfDescriptions - 1)
                return false;

            if (columnsData.Descriptions.Any(d => IsValidDescriptionIndex(new DescriptionIndex(d.First.Value))))
                return true;

            return false;
        }
        public override void DeleteColumn(ColumnSelection selection)
        {
            if (CanDeleteColumn(selection))
            {
                IntegrationReportTableCommands.RemoveColumns(this, selection);
            }
        }
        /// <summary>
        /// Looks for the row to select in four steps and stops at the first match: the current peak
        /// itself, then its identification, then a peak of the same component, then a peak with the
        /// same name.
        /// </summary>
        private void SelectCurrentPeakLine()
        {
            // Selection is only changed in interactive mode.
            if (!InteractiveMode)
                return;

            IPeakIdentification peakIdentification = ContextHelper.CurrentPeakIdentification;
            IPeak peak = ContextHelper.CurrentPeak;
            if (peakIdentification == null && peak == null)
                return;

            // Try to find the proper row to select
            int rowId = -1;

            if (peak != null)
                rowId = m_Rows.IndexOf(row => row.ContainsPeak(peak));

            if (rowId < 0 && peakIdentification != null)
                rowId = m_Rows.IndexOf(row => row.ContainsPeakIdentification(peakIdentification));

            // The component and name fallbacks need a peak, so with only an identification the
            // search ends after the identification step.
            if (peak != null)
            {
                if (rowId < 0)
                    rowId = m_Rows.IndexOf(row => row.ContainsPeakWithSameComponentAs(peak));
                if (rowId < 0)
                {
                    string searchedName = peak.Name;
                    rowId = m_Rows.IndexOf(row => row.ContainsPeakWithName(searchedName));
                }
            }

            if (rowId < 0)
                return;

            // m_Rows index 0 is the first body row, so the header row count is added to reach the
            // renderer row.
            CurrentSelection.SelectRow(rowId + NumberOfHeaderRows);
        }
        /// <summary>
        /// Goes from the current tube to the first fraction of the current injection that contains
        /// it, and selects the first row that holds that fraction. It stops quietly at each missing
        /// link.
        /// </summary>
        private void SelectCurrentFractionLine()
        {
            FractionTubeInformation currentTube = ContextHelper.CurrentFractionTube;

            if (currentTube == null)
                return;

            FractionCollectionInformation currentFractionCollection = ContextHelper.GetFractionCollectionInformationOfCurrentInjection();

            if (currentFractionCollection == null || !currentFractionCollection.HasAnyFractions)
                return;

            FractionInformation fraction = currentFractionCollection.FractionInformations.FirstOrDefault(f => f.ContainsFractionTube(currentTube));

            if (fraction == null)
                return;

            int rowId = m_Rows.IndexOf(row => row.ContainsFraction(fraction));
            if (rowId < 0)
                return;

            CurrentSelection.SelectRow(rowId + NumberOfHeaderRows);
        }
        /// <summary>
        /// Selects either the row of the current tube or a block starting at the first tube of its
        /// fraction, depending on the Chromatogram_SelectFractions context value.
        /// </summary>
        private void SelectCurrentTubeLine()
        {
            FractionTubeInformation currentTube = ContextHelper.CurrentFractionTube;
            if (currentTube == null)
                return;

            int startRow = m_Rows.IndexOf(row => row.ContainsTube(currentTube));
            if (startRow < 0)
                return;

            bool onlySelectFractions = true;
            // When no value is stored, the fraction-wide selection stays on.
            var data = ContextHelper.GetOtherData("Chromatogram_SelectFractions");

            if (data != null)
                onlySelectFractions = (bool)data;

            int numberOfRows = 1;
            if (onlySelectFractions)
            {
                FractionCollectionInformation currentFractionCollection = ContextHelper.GetFractionCollectionInformationOfCurrentInjection();

                if (currentFractionCollection == null || !currentFractionCollection.HasAnyFractions)
                    return;

                // selection is based on the first fraction in which the tube appears
                FractionInformation fraction = currentFractionCollection.FractionInformations.FirstOrDefault(f => f.ContainsFractionTube(currentTube));

                if (fraction == null || !fraction.TubeInformations.Any())
                    return;

                // The start row becomes the row of the first tube in the fraction that has a row,
                // and every tube with a row adds one to the count. For tubes T1, T2, T3 where only
                // T2 and T3 have rows, at 5 and 6, the result is start 5 and 2 rows.
                startRow = -1;
                numberOfRows = 0;

                foreach (FractionTubeInformation tube in fraction.TubeInformations)
                {
                    if (startRow < 0)
                    {
                        FractionTubeInformation tempTube = tube;
                        startRow = m_Rows.IndexOf(row => row.ContainsTube(tempTube));
                    }

                    if (m_Rows.Any(row => row.ContainsTube(tube)))
                        numberOfRows++;
                }
            }

            // Rows are counted from the start row downwards, offset by the header rows like the
            // single-row case.
            CurrentSelection.SelectRows(startRow + NumberOfHeaderRows, numberOfRows);
        }
        /// <summary>
        /// Tube tables are checked before fraction tables. Any other table selects by peak.
        /// </summary>
        private void SelectCurrentLine()
        {
            if (!InteractiveMode || Properties == null)
                return;

            if (Properties.IsTubeTable)
                SelectCurrentTubeLine();
            else if (Properties.IsFractionTable)
                SelectCurrentFractionLine();
            else
                SelectCurrentPeakLine();
        }
        /// <summary>
        /// The ribbon gets its own commands object, separate from the lazily created Commands.
        /// </summary>
        protected override IReportTableRibbon CreateReportTableRibbon()
        {
            IntegrationReportTableCommands commands = new IntegrationReportTableCommands(this, true);
            var ribbon = new GenericReportTableRibbon(commands)
            {
                InteractiveAccelerator = "TI",
                PrinterLayoutAccelerator = "TT",
                Title = Resources.RIBBON_TAB_TITLE_INTEGRATION_TABLE
            };
            ribbon.Add(new PeakCriteriaRibbonToolStrip());
            ribbon.Add(new SortAndGroupRibbonToolStrip());
            ribbon.Add(new ColumnsRibbonToolStrip());
            ribbon.Add(new ColumnPropertiesRibbonToolStrip());
            ribbon.Add(new ChartingRibbonToolStrip());
            ribbon.Add(new LinkOptionsRibbonToolStrip());
            return ribbon;
        }
        public override bool HasEditableProperties
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Every page works through the given command target rather than this table, so edits made
        /// in the property window go through that target's command handling. Most pages are built
        /// by factories when opened; the channel page is given as a type.
        /// </summary>
        protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
        {
            PropertyWindowContent result = new PropertyWindowContent { ChangeCommandTarget = commandTarget };
            IntegrationReportTableCommands commands = new IntegrationReportTableCommands(commandTarget, true);

            result.SourceName = Resources.RIBBON_TAB_TITLE_INTEGRATION_TABLE;
            result.Add(Resources.PAGE_NAME_INTEGRATION_TABLE_CHANNEL, typeof(IntegrationReportTableChannelDialog),
                Mivotor.Chromeleon.Help.HelpTopicId.RepTab_Integration_Channel);
            result.Add(Resources.PAGE_NAME_INTEGRATION_TABLE_PEAK_CRITERIA,
                () => new IntegrationReportTablePeakFilterDialog { CommandInterface = commands },
                Mivotor.Chromeleon.Help.HelpTopicId.RepTab_Integration_FilterPeaks);
            result.Add(Resources.PAGE_NAME_INTEGRATION_TABLE_GROUPING_OPTIONS,
                () => new IntegrationReportTableGroupingOptionsDialog
                {
                    ChangeCommandTarget = commandTarget,
                    DataItemName = Resources.OPTION_NAME_GROUP_COLUMNS_BY_CHANNEL,
                    Environment = Environment
                },
                Mivotor.Chromeleon.Help.HelpTopicId.RepTab_Integration_SortAndGroup);
            result.Add(Resources.PAGE_NAME_REPORT_COLUMN, () => new ColumnPropertiesPropertyPage { ViewModel = commands },
                Mivotor.Chromeleon.Help.HelpTopicId.RepTab_Integration_ReportColumn);

            result.Add(Resources.PAGE_NAME_HEADER_ROWS, () => new RowPropertiesPropertyPage { ChangeCommandTarget = commandTarget },
                Mivotor.Chromeleon.Help.HelpTopicId.RepTab_Integration_HeaderRows);

            result.Add(ChromatogramLinkSettingsControl.PageCaption,
                      () => new ChromatogramLinkSettingsControl() { ChangeCommandTarget = commandTarget },
                      GetChromatogramLinkSettingsHelpTopic());

            return result;
        }
        /// <summary>
        /// Accepts any column instance index. Several instances can share one description.
        /// </summary>
        public override bool CanEditColumn(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < NumberOfColumns;
        }

        public override void EditColumn(int columnIndex)
        {
            if (CanEditColumn(columnIndex))
            {
                DoEditColumn((ColumnIndex)columnIndex);
            }
        }
        /// <summary>
        /// Header rows give Header and body rows give Body. Footer rows, invalid columns and tables
        /// that forbid formula customization give None. With 3 header and 10 body rows, row 2 is
        /// Header, rows 3 to 12 are Body and row 13 is None.
        /// </summary>
        public override CellContentChangeType CanChangeCellContent(int row, int column, string newValue)
        {
            if (row < 0 || row >= NumberOfRows || !IsValidColumnIndex((ColumnIndex)column) || !IsFormulaCustomizationAllowed)
                return CellContentChangeType.None;

            if (row < NumberOfHeaderRows)
                return CellContentChangeType.Header;
            else if (row < NumberOfHeaderRows + NumberOfBodyRows)
                return CellContentChangeType.Body;

            return CellContentChangeType.None;
        }
        /// <summary>
        /// Header edits are routed by the header row that was edited. Channel and injection rows
        /// are used only while visible. Header text goes through
        /// QuoteIfNotNullOrSpreadsheetFormula, while body text becomes the column formula
        /// unchanged.
        /// </summary>
        public override CellContentChangeType ChangeCellContent(int row, int column, string newValue)
        {
            CellContentChangeType foundationType = CanChangeCellContent(row, column, newValue);
            switch (foundationType)
            {
                case CellContentChangeType.Header:
                    // A header row that matches none of these branches issues no command, yet the
                    // method still returns Header.
                    if (row == HeaderRow)
                        Commands.SetColumnHeaderFormula(new ColumnSelection((ColumnIndex)column), QuoteIfNotNullOrSpreadsheetFormula(newValue));
                    else if (row == UnitRow)
                        Commands.SetColumnUnitFormula(new ColumnSelection((ColumnIndex)column), QuoteIfNotNullOrSpreadsheetFormula(newValue));
                    else if (row == ChannelRow && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
                        Commands.SetColumnChannelHeaderFormula(new ColumnSelection((ColumnIndex)column), QuoteIfNotNullOrSpreadsheetFormula(newValue));
                    else if (row == InjectionRow && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Injection))
                        Commands.SetColumnInjectionHeaderFormula(new ColumnSelection((ColumnIndex)column), QuoteIfNotNullOrSpreadsheetFormula(newValue));
                    break;
                case CellContentChangeType.Body:
                    Commands.SetColumnFormula(new ColumnSelection((ColumnIndex)column), newValue);
                    break;
            }
            return foundationType;
        }
        /// <summary>
        /// For every row inside the table the column instance's body formula text is returned, or
        /// null when it has no formula. Cells outside the table go to the base class.
        /// </summary>
        public override string GetCellContent(int row, int column)
        {
            if (IsValidColumnIndex((ColumnIndex)column) && row >= 0 && row < NumberOfRows)
            {
                ColumnInstance instance = Columns[column];
                if (instance.Formula == null)
                    return null;

                return instance.Formula.Formula;
            }

            return base.GetCellContent(row, column);
        }
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            switch (autorepeatType)
            {
                case AutorepeatType.RepeatComponents:
                case AutorepeatType.RepeatPeaks:
                    return false; // not supported by intent
                case AutorepeatType.RepeatChannels:
                    // Repeating for each channel needs one channel per column, so it is offered only in
                    // selected-channel mode.
                    return Data.Properties.ChannelSelection.Mode == ChannelSelectionMode.SelectedChannel;
                case AutorepeatType.RepeatInjections:
                case AutorepeatType.GroupInjections:
                case AutorepeatType.GroupChannels:
                    return true;
                default:
                    return false;
            }
        }
        protected override IReportObject CreateReportContext()
        {
            return ReportContext;
        }
        /// <summary>
        /// Collects the column instances under the current selection, from the single range or from
        /// each sub range. Invalid indexes are skipped, and overlapping sub ranges can list a
        /// column twice.
        /// </summary>
        private IList<ColumnInstance> GetSelectedTableColumns()
        {
            IList<ColumnInstance> result = new List<ColumnInstance>();
            CellRange selectedCells = Renderer.Selection;
            if (selectedCells != null)
            {
                if (selectedCells.NumberOfSubRanges == 0)
                {
                    for (int column = selectedCells.Left; column <= selectedCells.Right; column++)
                    {
                        if (IsValidColumnIndex((ColumnIndex)column))
                            result.Add(Columns[column]);
                    }
                }
                else
                {
                    foreach (CellRange range in selectedCells.SubRanges)
                    {
                        for (int column = range.Left; column <= range.Right; column++)
                        {
                            if (IsValidColumnIndex((ColumnIndex)column))
                                result.Add(Columns[column]);
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns two verdicts with messages, one for trend plots and one for scatter charts. One
        /// valid selected column allows only a trend plot; two or more allow both.
        /// </summary>
        public override SupportsDataTrendingResult SupportsDataTrending()
        {
            if (Properties.ChannelSelection.Mode != ChannelSelectionMode.SelectedChannel)
                return new SupportsDataTrendingResult(false, Resources.SupportsDataTrending_InvalidTableChannelSelectionMode,
                    false, Resources.SupportsDataTrending_InvalidTableChannelSelectionMode);
            if (!Properties.IsIntegrationTableMode)
                return new SupportsDataTrendingResult(false, Resources.SupportsDataTrending_NoPeaksIncluded,
                    false, Resources.SupportsDataTrending_NoPeaksIncluded);

            ColumnSelection range = new ColumnSelection(Renderer.Selection);
            if (!range.IsValidFor(this))
                return new SupportsDataTrendingResult(false,
                    Resources.SupportsDataTrending_NotEnoughColumnsSelectedForTrendPlot,
                    false, Resources.SupportsDataTrending_NotEnoughColumnsSelectedForScatterChart);

            int validColumns = range.Indices.Count(IsValidColumnIndex);
            if (validColumns == 1)
                return new SupportsDataTrendingResult(true, string.Empty,
                    false, Resources.SupportsDataTrending_NotEnoughColumnsSelectedForScatterChart);

            return new SupportsDataTrendingResult(true, string.Empty, true, string.Empty);
        }
        /// <summary>
        /// Publishes the selected columns with their table settings as other context data. Only
        /// instances whose channel is the same for all rows are included. In selected-channel mode
        /// the channel name is left empty; otherwise the name of the instance's default
        /// chromatogram is used.
        /// </summary>
        public override void ApplyToTrendPlot(ChartType3DModePair chartTypeInfo)
        {
            IList<ColumnInstance> columns = GetSelectedTableColumns();
            IList<ColumnHeaderInfo> selectedColumns = new List<ColumnHeaderInfo>();
            foreach (ColumnInstance colInstance in columns)
            {
                if (colInstance.HasConstantChannelForAllRows)
                {
                    string channelType = colInstance.ChannelSelection.Mode == ColumnChannelSelectionMode.SelectedChannel ? string.Empty : colInstance.DefaultChromatogramReference.ChannelName;
                    selectedColumns.Add(new ColumnHeaderInfo(colInstance.Formula, colInstance.HeaderFormula, colInstance.UnitFormula, channelType, string.Empty, colInstance.Description.CachedColumnInformation.BodyNumberFormat));
                }
            }

            // The key depends on the view mode, so the printer layout and the interactive view
            // publish under separate keys.
            string dataKey = InteractiveMode ? "SelectedReportTableColumns" : "SelectedReportTableColumnsInPrinterLayout";
            IntegrationReportTableProperties properties = Properties;

            // Sorting by formula is passed as the negation of SortByPeakNumber.
            IntegrationChartingDataOptions options = new IntegrationChartingDataOptions(
                properties.IncludeIdentifiedPeaks,
                properties.IncludeUnidentifiedPeaks,
                properties.IncludeComponentTable,
                properties.UseCustomConditions,
                properties.CustomConditions,
                !properties.SortByPeakNumber,
                properties.SortFormula,
                properties.IgnoreCaseComparingTextResults,
                properties.Cm6SortOrder,
                properties.ChromatogramLinkSettings);

            IList<ChartType3DModePair> preferedChartTypes = new List<ChartType3DModePair>();
            if (chartTypeInfo != null)
                preferedChartTypes.Add(chartTypeInfo);

            Environment.Context.SetOtherData(new OtherContextData(dataKey, new ReportTableChartingData(ReportTableChartingData.ReportTableType.IntegrationTable,
                Renderer.Sheet.Name, selectedColumns, preferedChartTypes, options)));
        }
        /// <summary>
        /// Builds a new context for the given objects plus the current tube. The fraction is the
        /// first one in the current injection whose id equals the tube's fraction id, and it stays
        /// unset when the tube has no fraction id or no fractions exist.
        /// </summary>
        protected override IReportObject CreateReportContext(IInjection inj, IChromatogram chm, IPeak peak, IPeakIdentification peakIdentification)
        {
            IntegrationReportTableContext context = new IntegrationReportTableContext(this);
            context.Injection = inj;
            context.Chromatogram = chm;
            context.Peak = peak;
            context.Component = peakIdentification;
            context.Tube = ContextHelper.CurrentFractionTube;
            FractionCollectionInformation currentFractionCollection = ContextHelper.GetFractionCollectionInformationOfCurrentInjection();
            if (context.Tube != null)
            {
                if (context.Tube.FractionID != null && currentFractionCollection != null && currentFractionCollection.HasAnyFractions)
                {
                    context.Fraction = currentFractionCollection.FractionInformations.FirstOrDefault(f => f.FractionID.Equals(context.Tube.FractionID));
                }
            }
            return context;
        }

        /// <summary>
        /// Shifts the sheet content down to add the header rows a Cm6 import lacked. Afterwards the
        /// missing count is 0, so NumberOfHeaderRows is back to 3.
        /// </summary>
        private void FixCm6Table()
        {
            // Runs at most once per instance.
            if (m_FixedCm6Table)
                return;

            if (m_MissingHeaderRowsInCm6Blob == 0)
                return;

            // Without a renderer nothing happens and the flag stays false, so a later DoRender or
            // RenderForComparison tries again.
            if (Renderer == null)
                return;

            CurrentSelection.Restore();

            Renderer.InsertRange(ShiftType.Move_Down, new CellRange(0, 1, 0, m_MissingHeaderRowsInCm6Blob),
                FixupType.None);

            m_MissingHeaderRowsInCm6Blob = 0;
            m_FixedCm6Table = true;
        }
        /// <summary>
        /// Reads a Cm6 tube table: body row count and header line count, properties, and one
        /// description per Col element, whose stored id is kept unless empty. Two header lines give
        /// one missing row.
        /// </summary>
        private void DeserializeTubeTableCm6Data(XmlNode node)
        {
            int rowCount = ReadXmlUtilities.GetInt(node, "RowCount");
            int headerLineCount = ReadXmlUtilities.GetInt(node, "HeaderLineCount");
            m_MissingHeaderRowsInCm6Blob = 0;

            if (headerLineCount < 3)
                m_MissingHeaderRowsInCm6Blob = 3 - headerLineCount;

            NumberOfBodyRows = rowCount;
            Properties.ReadXml(node);

            ColumnDescriptions.Clear();
            XmlNode columnList = node.SelectSingleNode("FractionReportColumnList");
            foreach (XmlNode colNode in columnList)
            {
                if (colNode.Name != "Col")
                    continue;

                IntegrationReportTableColumn column = new IntegrationReportTableColumn(GetCustomFormulaSource());
                Guid columnId = ReadXmlUtilities.GetGuid(colNode, "Id");
                if (columnId != Guid.Empty)
                    column.ColumnId = columnId;
                column.SetFormula(ReadXmlUtilities.GetString(colNode, "Formula"));
                column.SetHeaderFormula(ReadXmlUtilities.GetString(colNode, "Header"));
                column.SetUnitFormula(ReadXmlUtilities.GetString(colNode, "Dimension"));

                ColumnDescriptions.Add(column);
            }

            FixCm6Table();
            // Cleared so that the next read of Columns builds default instances from the newly
            // read descriptions.
            Columns = null;
            // Imported tables start with one column instance per description.
            m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo(ColumnDescriptions);
        }
        /// <summary>
        /// Reads a Cm6 fraction table with the same element and attribute names as the tube table
        /// reader.
        /// </summary>
        private void DeserializeFractionTableCm6Data(XmlNode node)
        {
            int rowCount = ReadXmlUtilities.GetInt(node, "RowCount");
            int headerLineCount = ReadXmlUtilities.GetInt(node, "HeaderLineCount");
            m_MissingHeaderRowsInCm6Blob = 0;

            if (headerLineCount < 3)
                m_MissingHeaderRowsInCm6Blob = 3 - headerLineCount;

            NumberOfBodyRows = rowCount;
            Properties.ReadXml(node);

            ColumnDescriptions.Clear();
            XmlNode columnList = node.SelectSingleNode("FractionReportColumnList");
            foreach (XmlNode colNode in columnList)
            {
                if (colNode.Name != "Col")
                    continue;

                IntegrationReportTableColumn column = new IntegrationReportTableColumn(GetCustomFormulaSource());
                Guid columnId = ReadXmlUtilities.GetGuid(colNode, "Id");
                if (columnId != Guid.Empty)
                    column.ColumnId = columnId;
                column.SetFormula(ReadXmlUtilities.GetString(colNode, "Formula"));
                column.SetHeaderFormula(ReadXmlUtilities.GetString(colNode, "Header"));
                column.SetUnitFormula(ReadXmlUtilities.GetString(colNode, "Dimension"));

                ColumnDescriptions.Add(column);
            }

            FixCm6Table();
            Columns = null;
            m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo(ColumnDescriptions);
        }
        /// <summary>
        /// Legacy import. The base class reads first, and the table kind is checked right after it,
        /// so tube and fraction tables go to their own readers. Integration tables take row and
        /// header counts from other attributes and read a fixed channel per column.
        /// </summary>
        protected override void DeserializeCM6Data(XmlNode node)
        {
            base.DeserializeCM6Data(node);

            if (Properties.IsTubeTable)
            {
                DeserializeTubeTableCm6Data(node);
                return;
            }
            if (Properties.IsFractionTable)
            {
                DeserializeFractionTableCm6Data(node);
                return;
            }

            int rowCount = ReadXmlUtilities.GetInt(node, "Table");
            int headerLineCount = ReadXmlUtilities.GetInt(node, "Header");
            m_MissingHeaderRowsInCm6Blob = 0;

            if (headerLineCount < 3)
                m_MissingHeaderRowsInCm6Blob = 3 - headerLineCount;

            NumberOfBodyRows = rowCount;

            Properties.ReadXml(node);

            ColumnDescriptions.Clear();
            XmlNode columnList = node.SelectSingleNode("IntReportColumnList");
            foreach (XmlNode colNode in columnList)
            {
                if (colNode.Name != "Col")
                    continue;

                IntegrationReportTableColumn column = new IntegrationReportTableColumn(GetCustomFormulaSource());
                Guid columnId = ReadXmlUtilities.GetGuid(colNode, "Id");
                if (columnId != Guid.Empty)
                    column.ColumnId = columnId;
                column.SetFormula(ReadXmlUtilities.GetString(colNode, "Table"));
                column.FixedChannelName = ReadXmlUtilities.GetString(colNode, "Channel");

                // Header line one becomes the header formula. The unit comes from line three when
                // there are three or more lines, from line two when there are exactly two, and is
                // not set for a single line.
                XmlNodeList headerLines = colNode.SelectNodes("HeaderLines/Line");
                if (headerLines.Count > 0)
                    column.SetHeaderFormula(headerLines[0].InnerText);
                if (headerLines.Count > 2)
                    column.SetUnitFormula(headerLines[2].InnerText);
                else if (headerLines.Count == 2)
                    column.SetUnitFormula(headerLines[1].InnerText);

                ColumnDescriptions.Add(column);
            }

            // The saved selection is read before FixCm6Table inserts the missing header rows.
            XmlNode selection = node.SelectSingleNode("SaveSelAttributes");
            CurrentSelection.ReadXml(selection);

            FixCm6Table();
            Columns = null;
            m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo(ColumnDescriptions);
        }

        /// <summary>
        /// Answers only in Pass2 and only at the last row of a group, so group statistics are
        /// computed once per group and every other row gets null. The requested description index
        /// is mapped to a column instance that matches the current column's chromatogram.
        /// </summary>
        DoubleList IGroupStatisticsSource.GetAllGroupValues(int columnIndex)
        {
            if (CurrentRenderIteration != RenderIteration.Pass2RenderIntegrationVariables)
                return null;

            IndexRange rows = m_Rows[CurrentlyRenderingRowIndex].RowGroup;
            // For a group covering rows 4 to 6, rows 4 and 5 get null and row 6 receives the
            // values.
            if (rows.LastIndex != CurrentlyRenderingRowIndex)
                return null;

            // In the case of reporting statistics of one chromatogram channel, only one column is rendered.
            // However, a statistics formula may still request statistics of other chromatogram channels.
            // Therefore, we map descriptionIndex to actual column instance.
            int targetDescriptionIndex = columnIndex;
            int targetInstanceIndex = GetTargetColumnInstanceIndex(m_CurrentlyRenderingColumnIndex, new DescriptionIndex(targetDescriptionIndex));
            if (targetInstanceIndex == -1)
            {
                // Source definition applies to no column
                return null;
            }

            // Group rows are body rows, so the header row count is added. With 3 header rows, rows
            // 4 to 6 are read from renderer rows 7 to 9.
            return Renderer.GetGroupValuesOfColumn(targetInstanceIndex, rows.WithOffset(NumberOfHeaderRows));
        }
        IReportObject IGroupStatisticsSource.ReportContext
        {
            get { return m_ReportContext; }
        }
        /// <summary>
        /// Same gating as GetAllGroupValues. It returns the number of rows in the current group at
        /// the group's last row.
        /// </summary>
        int? IGroupStatisticsSource.GetGroupCount()
        {
            if (CurrentRenderIteration != RenderIteration.Pass2RenderIntegrationVariables)
                return null;

            IndexRange rows = m_Rows[CurrentlyRenderingRowIndex].RowGroup;
            if (rows.LastIndex != CurrentlyRenderingRowIndex)
                return null;

            return rows.Count;
        }
        /// <summary>
        /// Picks another instance of the target description that matches the source instance. For
        /// single-channel modes it needs the same injection when the injection selection is per
        /// injection, and otherwise takes the first other instance. For all channels it needs the
        /// same chromatogram, and for the consolidated channel of a detector it needs the same
        /// detector. The source instance itself is never chosen, and -1 means no match.
        /// </summary>
        private int GetTargetColumnInstanceIndex(int sourceInstanceIndex, DescriptionIndex targetDescriptionIndex)
        {
            ColumnInstance sourceInstance = Columns[sourceInstanceIndex];
            IntegrationReportTableColumn targetDescription = ColumnDescriptions[targetDescriptionIndex];

            ColumnInstance targetInstance = null;

            // Hint: For columns with a single channel, we cannot correctly identify the referenced columns.
            // We don't have a clear dependency.
            switch (targetDescription.ChannelSelection.Mode)
            {
                case ColumnChannelSelectionMode.FirstChannel:
                case ColumnChannelSelectionMode.SelectedChannel:
                case ColumnChannelSelectionMode.FixedChannel:
                case ColumnChannelSelectionMode.ConsolidatedChannel:
                case ColumnChannelSelectionMode.QuantitationChannel:
                    if (targetDescription.InjectionSelection.Mode == ColumnInjectionSelectionMode.SelectedInjection)
                        targetInstance = Columns.FirstOrDefault(ci => ci.Description == targetDescription
                            && ci != sourceInstance
                            && (ci.IsEllipsis || ci.DefaultChromatogramReference.Injection == sourceInstance.DefaultChromatogramReference.Injection));
                    else
                        targetInstance = Columns.FirstOrDefault(ci => ci.Description == targetDescription
                            && ci != sourceInstance);
                    break;
                case ColumnChannelSelectionMode.AllChannels:
                    targetInstance = Columns.FirstOrDefault(ci => ci.Description == targetDescription
                        && ci != sourceInstance
                        && (ci.IsEllipsis || ci.DefaultChromatogramReference == sourceInstance.DefaultChromatogramReference));
                    break;
                case ColumnChannelSelectionMode.ConsolidatedChannelOfDetector:
                    if (targetDescription.InjectionSelection.Mode == ColumnInjectionSelectionMode.SelectedInjection)
                        targetInstance = Columns.FirstOrDefault(ci => ci.Description == targetDescription
                            && ci != sourceInstance
                            && (ci.IsEllipsis || (ci.DefaultChromatogramReference.Injection == sourceInstance.DefaultChromatogramReference.Injection
                            && ci.DefaultChromatogramReference.HasSameDetectorAs(sourceInstance.DefaultChromatogramReference))));
                    else
                        targetInstance = Columns.FirstOrDefault(ci => ci.Description == targetDescription
                            && ci != sourceInstance
                            && (ci.IsEllipsis || ci.DefaultChromatogramReference.HasSameDetectorAs(sourceInstance.DefaultChromatogramReference)));
                    break;
            }

            if (targetInstance == null)
                return -1;

            int targetInstanceIndex = Columns.IndexOf(targetInstance);
            // Ellipsis instances match any source but hold no evaluated values, so they raise a
            // formula evaluation error naming their index.
            if (targetInstance.IsEllipsis)
                throw new FormulaEvaluationException(string.Format(Resources.ERROR_REFERENCED_COLUMN_IS_NOT_RENDERED_1, targetInstanceIndex));

            return targetInstanceIndex;
        }

        /// <summary>
        /// Evaluates the given formula for every row of the current group, in row order, and keeps
        /// only results that convert to a group statistics value. It answers only in Pass2 at a
        /// group's last row, and a parse error is thrown.
        /// </summary>
        DoubleList IGroupStatisticsSource.GetAllGroupValues(string formula)
        {
            if (CurrentRenderIteration != RenderIteration.Pass2RenderIntegrationVariables)
                return null;

            IndexRange rows = m_Rows[CurrentlyRenderingRowIndex].RowGroup;
            if (rows.LastIndex != CurrentlyRenderingRowIndex)
                return null;

            ReportFormula reportFormula = new ReportFormula(formula);
            if (reportFormula.ParseError != null)
            {
                throw reportFormula.ParseError;
            }

            DoubleList result = new DoubleList();
            // A separate context is used so that the shared ReportContext, prepared for the cell
            // being rendered, is not overwritten.
            IntegrationReportTableContext reportContext = new IntegrationReportTableContext(this);
            reportContext.Injection = ReportContext.Injection;
            // no meaningful chromatogram if any chromatograms are included
            // Likewise, for TIC chromatograms as well as tentative peak chromatograms, do not set the chromatogram
            var columnInstance = Columns[CurrentlyRenderingColumnIndex];

            foreach (int rowIndex in rows)
            {
                IntegrationReportTableRow row = m_Rows[rowIndex];
                reportContext.Prepare(row, columnInstance);
                ReportValue reportResult = reportFormula.ComputeResult(reportContext);
                double? noGroupStatisticsValue = ReportValueToGroupStatisticsValue(reportResult);
                if (noGroupStatisticsValue.HasValue)
                    result.Add(noGroupStatisticsValue.Value);
            }

            return result;
        }

        /// <summary>
        /// True only during Pass1, while every column is evaluated for the first time.
        /// </summary>
        bool IGroupStatisticsSource.IsPreparingRenderPass
        {
            get { return CurrentRenderIteration == IntegrationReportTableBase.RenderIteration.Pass1RenderFull; }
        }
        /// <summary>
        /// Called while a formula is evaluated. It flags the current column instance so that Pass2
        /// evaluates it again. Outside column rendering the index is -1 and nothing is flagged.
        /// </summary>
        void IGroupStatisticsSource.MarkCurrentColumnAsUsingTableVariables()
        {
            if (m_CurrentlyRenderingColumnIndex >= 0)
                Columns[m_CurrentlyRenderingColumnIndex].ContainsTableVariables = true;
        }

        /// <summary>
        /// Body render steps in order: Cm6 header rows, peak filter, rows and columns, format move,
        /// pass 1, grouping and pass 2, optional pass 3, then header rows. The whole pipeline is
        /// skipped when an unchanged-rows render was requested and the rows came out equal.
        /// </summary>
        protected override void DoRender()
        {
            try
            {

                // The missing header rows must exist before rendering because every body position
                // is offset by NumberOfHeaderRows.
                if (!m_FixedCm6Table)
                    FixCm6Table();

                CurrentSelection.Restore();

                // Starts from NotRendering, because an exception in an earlier pass leaves the
                // phase where it stopped.
                CurrentRenderIteration = IntegrationReportTableBase.RenderIteration.NotRendering;
                PeakFilter = Properties.CreatePeakFilter();
                PeakFilter.CurrentPeak = RowPeak.CreateCurrent(ContextHelper);

                // The instance count and the focused column are captured before
                // CreateRowsAndColumns replaces the instances, so the focus can be moved to the
                // new instance afterwards.
                int columnCountBeforeLayoutUpdate = Columns.Count;
                ColumnInstance previouslyFocusedColumn = GetSelectedTableColumns().FirstOrDefault();
                WasSelectionWithinTable = IsSelectionWithinTable(NumberOfRows, columnCountBeforeLayoutUpdate);

                CreateRowsAndColumns();

                if (!SkipFullTableRenderForUnchangedRows)
                {
                    // Formats are moved before the body is filled so that new or removed instances
                    // carry their description's formats. The returned ids mark descriptions whose
                    // instance count changed.
                    HashSet<Guid> collapsedOrExpandedColumns = UpdateColumnFormatsToCurrentNumberOfColumnInstances();

                    CurrentRenderIteration = IntegrationReportTableBase.RenderIteration.Pass1RenderFull;
                    RenderFullBody();

                    CurrentRenderIteration = IntegrationReportTableBase.RenderIteration.Pass2RenderIntegrationVariables;
                    GroupRowHeaders();
                    ReRenderBodyColumnsWithTableVariables();

                    // Equivalent to sorting by formula while ReportOnlyLastRowOfGroup is set.
                    // Sorting by peak number never hides rows.
                    if (!(Properties.SortByPeakNumber || !Properties.ReportOnlyLastRowOfGroup))
                    {
                        CurrentRenderIteration = IntegrationReportTableBase.RenderIteration.Pass3RenderGroups;
                        HideAllRowsExceptLastInGroup();
                    }

                    CurrentRenderIteration = IntegrationReportTableBase.RenderIteration.NotRendering;

                    // Header rows come after the body because PrepareForHeaderRow works from the
                    // freshly built rows.
                    RenderHeaderRows(collapsedOrExpandedColumns);

                    // try to restore last focused column
                    if (columnCountBeforeLayoutUpdate > Columns.Count && WasSelectionWithinTable && previouslyFocusedColumn != null)
                    {
                        // Try to select the new instance of the column which generated it
                        FindAndSelectColumn(previouslyFocusedColumn.DescriptionId);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the steps above replaces the body with one row showing the
                // message.
                RenderErrorMessage(e.Message);
            }
            finally
            {
                // Runs even after an error or a skipped render, so the current row is still
                // selected. Dependencies are rebuilt only after a full render, since a skipped
                // render saw unchanged rows.
                SelectCurrentLine();
                if (!SkipFullTableRenderForUnchangedRows)
                {
                    BuildDependencyList();
                }
                SkipFullTableRenderForUnchangedRows = false;
            }
        }
        /// <summary>
        /// Without a renderer nothing is drawn. Otherwise the base render runs, then FixCm6Table,
        /// and the additional header formulas receive initial values.
        /// </summary>
        protected override void RenderForComparison(int numberOfBodyRows)
        {
            if (Renderer == null)
                return;

            base.RenderForComparison(numberOfBodyRows);

            FixCm6Table();
            InitializeAdditionalHeaderRows();
        }
        /// <summary>
        /// Fills missing injection, channel and component formulas with defaults derived from the
        /// column's body formula. They are written into the description, so every instance of that
        /// description shares them.
        /// </summary>
        private void InitializeAdditionalHeaderRows()
        {
            // We need initial values for injection/channel/component rows because we need to update the
            // suggested cell formula in column properties dialog.
            for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
            {
                ColumnInstance column = Columns[columnIndex];
                IntegrationReportTableColumn description = column.Description;

                if (column.InjectionFormula == null)
                    description.SetInjectionFormula(Commands.GetDefaultInjectionHeader(column.Formula));

                if (column.ChannelFormula == null)
                    description.SetChannelFormula(Commands.GetDefaultChannelHeader(column.Formula));

                if (column.ComponentFormula == null)
                    description.SetComponentFormula(Commands.GetDefaultComponentHeader(column.Formula));
            }
        }
        /// <summary>
        /// Shrinks the body to one row, clears one cell per description and writes the message into
        /// the first cell. Rows are emptied and Columns is reset, so the next read rebuilds default
        /// instances.
        /// </summary>
        private void RenderErrorMessage(string errorMessage)
        {
            ChangeNumberOfBodyRows(1);

            for (int i = 0; i < ColumnDescriptions.Count; i++)
                SetBodyCellValue(0, i, string.Empty);

            SetBodyCellValue(0, 0, errorMessage);

            m_Rows = new List<IntegrationReportTableRow>();
            Columns = null;
        }
        /// <summary>
        /// Collects every header value in a virtual area and writes it to the renderer in one step.
        /// Header and unit cells may merge with the previous column when the report variable
        /// groups; injection and channel cells also need the same injection. The unit row is hidden
        /// when every unit is an empty string.
        /// </summary>
        private void RenderHeaderRows(IEnumerable<Guid> collapsedOrExpandedColumns)
        {
            VirtualRenderArea area = new VirtualRenderArea(NumberOfHeaderRows, Columns.Count);

            bool hasNonEmptyUnitRow = false;
            AdditionalHeaderRows availableAdditionalRows = GetAvailableAdditionalHeaderRows();

            // Row positions must match the current column grouping before any value is placed.
            SortHeaderRows();

            for (int column = 0; column < Columns.Count; column++)
            {
                ColumnInstance instance = Columns[column];
                IntegrationReportTableColumn description = instance.Description;
                // Set so that default header formulas are computed for this column. It is cleared
                // after the loop.
                Commands.CurrentColumn = GetColumnDescription((ColumnIndex)column);
                ReportContext.PrepareForHeaderRow(instance, m_Rows);

                bool canMergeHeaderForReportVariable = CanMergeHeaderForReportVariable(column);
                bool canMergeHeaderForDataItem = CanMergeHeaderForDataItem(column);

                if (!description.IsHeaderRowRenderedBySpreadsheet)
                {
                    area.SetValue(HeaderRow, column, ComputeResult(description.HeaderFormula, ReportContext));
                    area.AllowMergingHeaderWithPreviousColumn(HeaderRow, column, canMergeHeaderForReportVariable);
                }

                if (!description.IsUnitRowRenderedBySpreadsheet)
                {
                    ReportValue unit = ComputeResult(description.UnitFormula, ReportContext);
                    area.SetValue(UnitRow, column, ComputeResult(description.UnitFormula, ReportContext));
                    area.AllowMergingHeaderWithPreviousColumn(UnitRow, column, canMergeHeaderForReportVariable);
                    // Non-string results and non-empty strings both count as content. A unit row
                    // rendered by the spreadsheet always counts as content.
                    hasNonEmptyUnitRow |= !unit.IsString || !string.IsNullOrEmpty(unit.StringValue);
                }
                else
                {
                    hasNonEmptyUnitRow = true;
                }

                if (ContainsAdditionalHeaderRow(availableAdditionalRows, AdditionalHeaderRows.Injection) &&
                    !description.IsInjectionRowRenderedBySpreadsheet)
                {
                    // Missing default formulas are created here as they are needed and stored in
                    // the description.
                    if (instance.InjectionFormula == null)
                        description.SetInjectionFormula(Commands.GetDefaultInjectionHeader(instance.Formula));
                    area.SetValue(InjectionRow, column, EvaluateHeaderFormula(description.InjectionFormula, ReportContext,
                        instance.HasFixedChannel, true));
                    area.AllowMergingHeaderWithPreviousColumn(InjectionRow, column,
                        canMergeHeaderForDataItem && canMergeHeaderForReportVariable);
                }

                if (ContainsAdditionalHeaderRow(availableAdditionalRows, AdditionalHeaderRows.Channel) &&
                    !description.IsChannelRowRenderedBySpreadsheet)
                {
                    if (instance.ChannelFormula == null)
                        description.SetChannelFormula(Commands.GetDefaultChannelHeader(instance.Formula));
                    area.SetValue(ChannelRow, column, EvaluateHeaderFormula(description.ChannelFormula, ReportContext,
                        instance.HasFixedChannel, true));
                    area.AllowMergingHeaderWithPreviousColumn(ChannelRow, column,
                        canMergeHeaderForDataItem && canMergeHeaderForReportVariable);
                }

                if (ContainsAdditionalHeaderRow(availableAdditionalRows, AdditionalHeaderRows.Component) &&
                    !description.IsComponentRowRenderedBySpreadsheet)
                {
                    if (instance.ComponentFormula == null)
                        description.SetComponentFormula(Commands.GetDefaultComponentHeader(instance.Formula));
                    area.SetValue(ComponentRow, column, EvaluateHeaderFormula(description.ComponentFormula, ReportContext,
                        instance.HasFixedChannel, true));
                }

                bool isRepeatedDescription = collapsedOrExpandedColumns.Contains(description.ColumnId);
                // Descriptions whose instance count just changed may have their alignment
                // adjusted.
                area.AllowAlignmentChange(column, isRepeatedDescription);
            }

            Commands.CurrentColumn = null;
            AdditionalHeaderRows visibleRows = Properties.VisibleAdditionalHeaderRows;
            // All header rows are shown first, and only then are the empty unit row and the
            // unwanted additional rows hidden, so hiding reflects the current state alone.
            Renderer.Sheet.UnhideRows(Renderer.RendererRowToSheetRow(0), NumberOfHeaderRows);
            if (!hasNonEmptyUnitRow)
            {
                Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(UnitRow), 1);
            }

            UpdateAdditionalHeaderRowsVisibility(availableAdditionalRows, visibleRows);

            area.RenderHeaderTo(Renderer, 0, 0);
        }
        /// <summary>
        /// True when the instance uses the same injection as the instance to its left. Column 0 has
        /// no left neighbour and never merges.
        /// </summary>
        private bool CanMergeHeaderForDataItem(int columnIndex)
        {
            if (columnIndex == 0 || columnIndex >= Columns.Count)
                return false;

            return Columns[columnIndex].DefaultChromatogramReference.Injection == Columns[columnIndex - 1].DefaultChromatogramReference.Injection;
        }
        /// <summary>
        /// When grouping by data item, the chromatogram comparer decides. Otherwise neighbours
        /// merge only when built from the same description.
        /// </summary>
        private bool CanMergeHeaderForReportVariable(int columnIndex)
        {
            if (columnIndex == 0 || columnIndex >= Columns.Count)
                return false;

            if (Properties.ColumnGrouping == ColumnGrouping.ByDataItem)
                return ColumnInstanceByChromatogramComparer.CanBeGroupedTogether(Columns[columnIndex], Columns[columnIndex - 1], CanGroupColumnsForSelectedChannel);

            return Columns[columnIndex].Description == Columns[columnIndex - 1].Description;
        }
        /// <summary>
        /// Hides each additional row that exists but is not marked visible in the properties.
        /// </summary>
        private void UpdateAdditionalHeaderRowsVisibility(AdditionalHeaderRows availableRows, AdditionalHeaderRows visibleRows)
        {
            if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Injection) && !ContainsAdditionalHeaderRow(visibleRows, AdditionalHeaderRows.Injection))
                Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(InjectionRow), 1);
            if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Channel) && !ContainsAdditionalHeaderRow(visibleRows, AdditionalHeaderRows.Channel))
                Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(ChannelRow), 1);
            if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Component) && !ContainsAdditionalHeaderRow(visibleRows, AdditionalHeaderRows.Component))
                Renderer.Sheet.HideRows(Renderer.RendererRowToSheetRow(ComponentRow), 1);
        }
        /// <summary>
        /// Assigns row positions for the header rows. With only the Channel row available, grouping
        /// by data item gives Channel 0, Header 1, Unit 2, and other groupings give Header 0, Unit
        /// 1, Channel 2, which is three rows in both cases.
        /// </summary>
        private void SortHeaderRows()
        {
            AdditionalHeaderRows availableRows = GetAvailableAdditionalHeaderRows();

            if (Properties.ColumnGrouping == ColumnGrouping.ByDataItem)
            {
                // injection, channel, component, header, unit
                int position = 0;
                if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Injection))
                {
                    InjectionRow = position;
                    position++;
                }

                if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Channel))
                {
                    ChannelRow = position;
                    position++;
                }

                if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Component))
                {
                    ComponentRow = position;
                    position++;
                }

                HeaderRow = position;
                position++;
                UnitRow = position;
            }
            else
            {
                // header, unit, injection, channel, component
                HeaderRow = 0;
                UnitRow = 1;

                int position = 2;
                if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Injection))
                {
                    InjectionRow = position;
                    position++;
                }

                if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Channel))
                {
                    ChannelRow = position;
                    position++;
                }

                if (ContainsAdditionalHeaderRow(availableRows, AdditionalHeaderRows.Component))
                {
                    ComponentRow = position;
                }
            }
        }
        /// <summary>
        /// Compares the layout of the new instances with the previous one. Cell formats are moved
        /// and the ids of descriptions whose instance count changed are returned. Without a
        /// previous layout nothing moves and the set is empty. The new layout is stored either way.
        /// </summary>
        private HashSet<Guid> UpdateColumnFormatsToCurrentNumberOfColumnInstances()
        {
            HashSet<Guid> collapsedOrExpandedColumns;
            ColumnInstanceLayoutInfo newLayoutInfo = ColumnFormatUpdater.GetLayoutInfo(Columns);

            if (m_ColumnLayoutInfo != null)
            {
                collapsedOrExpandedColumns = ColumnInstanceLayoutInfo.GetIdsOfColumnsWithChangedExpansions(m_ColumnLayoutInfo, newLayoutInfo);

                int additionalFooterRows = DetectAdditionalFooterRows();
                IndexRange[] ranges = IndexRange.CreateHeightRanges(NumberOfHeaderRows, NumberOfBodyRows, additionalFooterRows);
                ColumnFormatUpdater updater = new ColumnFormatUpdater(Renderer, ranges, additionalFooterRows);
                updater.Update(m_ColumnLayoutInfo, newLayoutInfo);
            }
            else
                collapsedOrExpandedColumns = new HashSet<Guid>();

            m_ColumnLayoutInfo = newLayoutInfo;
            return collapsedOrExpandedColumns;
        }

        /// <summary>
        /// Orders the selected injections, takes the first chromatogram as reference, and expands
        /// each chromatogram into the table's channels. It then builds the column instances,
        /// collects chromatograms for additional fixed-channel columns and builds the rows for the
        /// distinct injections.
        /// </summary>
        private void CreateRowsAndColumns()
        {
            // Sorted by each pair's integer key, which is also the injection's sort order below.
            List<Pair<int, ChromatogramReference>> chromatogramsForSelectedInjections = GetReferenceChromatogramsForSelectedInjections().OrderBy(i => i.First).ToList();

            // Without selected injections the reference is null.
            ChromatogramReference referenceChromatogram = chromatogramsForSelectedInjections.Count > 0
                                                              ? chromatogramsForSelectedInjections.First().Second
                                                              : null;

            Dictionary<IInjection, int> injectionToSortOrder = CreateInjectionToSortOrderMapping(
                chromatogramsForSelectedInjections);

            ChromatogramReferenceComparer chromatogramComparer = new ChromatogramReferenceComparer(injectionToSortOrder);

            // Since the channel provider uses the Injection property of the ContextHelper, we have to create a IChannelProvider
            // that can be used with certain injections.
            IChannelProvider channelProvider = CreateChannelProvider();

            List<ChromatogramReference> tableChromatograms = chromatogramsForSelectedInjections
                .SelectMany(pair => Properties.ChannelSelection.GetChromatograms(channelProvider, pair.Second))
                .OrderBy(x => x, chromatogramComparer)
                .ToList();
            CreateColumnInstances(injectionToSortOrder, tableChromatograms);

            FixedChannelChromatogramCollector additionalColumnsCollector = new FixedChannelChromatogramCollector(Properties);
            List<ChromatogramReference> additionalFixedColumnChromatograms =
                additionalColumnsCollector.GetAdditionalFixedColumnChromatograms(chromatogramsForSelectedInjections, referenceChromatogram, Columns, tableChromatograms)
                .OrderBy(x => x, chromatogramComparer)
                .ToList();

            List<IInjection> tableInjections = chromatogramsForSelectedInjections.Select(
                    p => p.Second.Injection).Distinct().ToList();
                    
            CreateRowHeaders(tableInjections, referenceChromatogram, tableChromatograms, additionalFixedColumnChromatograms);
        }
        /// <summary>
        /// The first key seen for each injection wins and null injections are skipped. After
        /// ordering, pairs (2,A), (3,B), (5,A) map A to 2 and B to 3.
        /// </summary>
        private static Dictionary<IInjection, int> CreateInjectionToSortOrderMapping(IEnumerable<Pair<int, ChromatogramReference>> pairs)
        {
            var result = new Dictionary<IInjection, int>();
            foreach (var pair in pairs)
            {
                IInjection injection = pair.Second.Injection;
                if (injection == null || result.ContainsKey(injection))
                    continue;

                result.Add(injection, pair.First);
            }
            return result;
        }
        /// <summary>
        /// Summary injections are used only when the table also implements ILinkTarget. Otherwise
        /// tentative peaks use the current sample's TIC channel, and the plain case uses the
        /// current chromatogram, each with key 0.
        /// </summary>
        private IEnumerable<Pair<int, ChromatogramReference>> GetReferenceChromatogramsForSelectedInjections()
        {
            IntegrationReportTableProperties properties = Properties;
            // We use this cast to figure out if linking is allowed.
            if (properties.InjectionSelection.Mode == TableInjectionSelectionMode.SummaryInjections && this is ILinkTarget)
            {
                return properties.InjectionSelection.GetSummaryChromatograms(Environment, this as ILinkTarget, ContextHelper.CurrentChannelName);
            }

            if (properties.IncludeTentativePeaks)
            {
                ChromatogramReference currentTicChromatogram = new ChromatogramReference(ContextHelper.CurrentSample,
                    Channel.MS_TIC_Channel);
                return new[] { Pair.Create(0, currentTicChromatogram) };
            }

            return new[] { Pair.Create(0, ChromatogramReference.CreateCurrent(ContextHelper)) };
        }

        /// <summary>
        /// Instances are grouped by chromatogram when columns are grouped by data item. The builder
        /// receives the column limit callback and the reference chromatogram.
        /// </summary>
        private void CreateColumnInstances(Dictionary<IInjection, int> injectionToSortOrder, List<ChromatogramReference> chromatograms)
        {
            ColumnInstanceBuilder builder = new ColumnInstanceBuilder(ColumnDescriptions,
                new ColumnInstanceByChromatogramComparer(injectionToSortOrder, CanGroupColumnsForSelectedChannel));
            builder.GroupColumnsByChromatogram = Properties.ColumnGrouping == ColumnGrouping.ByDataItem;
            ChromatogramReference referenceChromatogram = GetReferenceChromatogram();
            m_Columns = builder.CreateColumnInstances(chromatograms, referenceChromatogram,
                ComputeMaximumNumberOfColumnsLimit);
        }
        /// <summary>
        /// When the instance count does not exceed a cheap lower bound, the renderer's maximum
        /// column is the limit. Only larger counts need the exact maximum.
        /// </summary>
        private int ComputeMaximumNumberOfColumnsLimit(int numColumnInstances)
        {
            if (numColumnInstances <= EstimateLowerBoundMaximumNumberOfColumns())
            {
                return Renderer.MaximumColumn;
            }

            return GetMaximumNumberOfColumns();
        }
        /// <summary>
        /// A fixed channel takes precedence over tentative peaks, and the current chromatogram is
        /// the fallback.
        /// </summary>
        private ChromatogramReference GetReferenceChromatogram()
        {
            TableChannelSelection channelSelection = Properties.ChannelSelection;

            if (channelSelection.Mode == TableChannelSelectionMode.FixedChannel)
            {
                return new ChromatogramReference(ContextHelper.CurrentSample, channelSelection.FixedChannel);
            }

            if (Properties.IncludeTentativePeaks)
            {
                return new ChromatogramReference(ContextHelper.CurrentSample, Channel.MS_TIC_Channel);
            }

            return ChromatogramReference.CreateCurrent(ContextHelper);
        }

        /// <summary>
        /// Builds the rows and sorts them with the same comparer that GroupRowHeaders uses. While
        /// an unchanged-rows render is requested, the flag survives only when the new rows equal
        /// the old ones.
        /// </summary>
        private void CreateRowHeaders(List<IInjection> tableInjections, ChromatogramReference referenceChromatogram,
            IList<ChromatogramReference> tableChromatograms, IList<ChromatogramReference> additionalFixedColumnChromatograms)
        {
            RowBuilder rowBuilder = new RowBuilder();
            rowBuilder.TableInjections = tableInjections;
            rowBuilder.Properties = Properties;
            rowBuilder.ContextHelper = ContextHelper;
            rowBuilder.Environment = Environment;
            rowBuilder.ReportContext = ReportContext;
            rowBuilder.PeakFilter = PeakFilter;
            rowBuilder.LinkTarget = this as ILinkTarget;

            IList<IntegrationReportTableRow> oldRows = m_Rows;
            m_Rows = rowBuilder.CreateRows(referenceChromatogram, tableChromatograms, additionalFixedColumnChromatograms).OrderBy(x => x, CreateRowComparer()).ToList();

            if (SkipFullTableRenderForUnchangedRows)
            {
                SkipFullTableRenderForUnchangedRows = AreEqual(m_Rows, oldRows);
            }
        }

        /// <summary>
        /// Two null lists count as equal. Otherwise the counts must match and each row must
        /// represent the same row as the one at the same position.
        /// </summary>
        private static bool AreEqual(IList<IntegrationReportTableRow> rows1, IList<IntegrationReportTableRow> rows2)
        {
            if (ReferenceEquals(rows1, rows2))
                return true;

            if (rows1 == null || rows2 == null)
                return false;

            if (rows1.Count != rows2.Count)
                return false;

            for (int i = 0; i < rows1.Count; i++)
            {
                if (!rows1[i].RepresentsSameRow(rows2[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Virtual so that subclasses can change the ordering. Sorting and grouping both use it, so
        /// groups are always runs of adjacent rows.
        /// </summary>
        protected virtual IntegrationReportTableRowComparer CreateRowComparer()
        {
            return new IntegrationReportTableRowComparer(Properties);
        }
        /// <summary>
        /// Consecutive rows whose sort results compare equal form a group. Sort results [a, a, b]
        /// give ranges 0..1 and 2..2, and each row stores its range.
        /// </summary>
        private void GroupRowHeaders()
        {
            IntegrationReportTableRowComparer comparer = CreateRowComparer();
            m_RowGroups = IndexRange.CreateRangesGroupedBy(m_Rows,
                (a, b) => comparer.CompareSortResults(a, b) == 0)
                .ToList();

            foreach (IndexRange rowGroup in m_RowGroups)
            {
                foreach (int rowIndex in rowGroup)
                {
                    m_Rows[rowIndex].RowGroup = rowGroup;
                }
            }
        }

        /// <summary>
        /// Fills one column instance for every row. Columns rendered by the spreadsheet are
        /// skipped. Ellipsis instances get the ellipsis text, and other cells are evaluated with
        /// the shared context. Exceptions are shown in their own cell, so one failing cell does not
        /// stop the rest.
        /// </summary>
        private void RenderFullColumn(int columnIndex)
        {
            ColumnInstance columnInstance = Columns[columnIndex];
            if (columnInstance.Description.AreBodyRowsRenderedBySpreadsheet)
                return;

            try
            {
                CurrentlyRenderingColumnIndex = columnIndex;
                int rowCount = m_Rows.Count;

                // Computed once per column, because it depends only on the formula.
                bool peakDependent = DependsOnPeak(columnInstance.Formula);

                for (int rowId = 0; rowId < rowCount; rowId++)
                {
                    CurrentlyRenderingRowIndex = rowId;
                    if (columnInstance.IsEllipsis)
                    {
                        SetBodyCellValue(rowId, columnIndex, Ellipsis);
                    }
                    else
                    {
                        ReportContext.Prepare(m_Rows[rowId], columnInstance);
                        try
                        {
                            ReportValue result = ComputeResult(columnInstance.Formula, ReportContext);

                            // A peak-dependent result for a peak the filter excludes is shown as
                            // not reported. Error results are shown as they are.
                            if (!result.IsError && peakDependent != false && !PeakFilter.IsIncluded(ReportContext.RowPeak))
                            {
                                SetBodyCellValue(rowId, columnIndex, Resources.NOT_REPORTED_CELL_VALUE);
                            }
                            else
                            {
                                SetBodyCellValue(rowId, columnIndex, result);
                            }

                        }
                        catch (Exception e)
                        {
                            SetBodyCellValue(rowId, columnIndex, e);
                        }
                    }
                }
            }
            finally
            {
                // Reset in finally, so the group callbacks see -1 after the column, even after an
                // exception.
                CurrentlyRenderingRowIndex = -1;
                CurrentlyRenderingColumnIndex = -1;
            }
        }
        /// <summary>
        /// A missing formula or one that failed to parse counts as peak independent. Otherwise any
        /// report category named peak counts.
        /// </summary>
        private static bool DependsOnPeak(ReportFormula formula)
        {
            if (formula == null || formula.ParseError != null)
                return false;

            return formula.FindAllReportCategories().Any(category => string.Equals(category, "peak"));
        }
        /// <summary>
        /// The body is resized to the row count even when it is 0, so old rows disappear. Columns
        /// are then evaluated left to right.
        /// </summary>
        private void RenderFullBody()
        {
            int rowCount = m_Rows.Count;
            int columnCount = Columns.Count;

            ChangeNumberOfBodyRows(rowCount);

            if (rowCount < 1)
                return;

            for (int column = 0; column < columnCount; column++)
            {
                RenderFullColumn(column);
            }
        }
        /// <summary>
        /// Evaluates again only the columns flagged in Pass1, now that row groups make group
        /// statistics available.
        /// </summary>
        private void ReRenderBodyColumnsWithTableVariables()
        {
            int rowCount = m_Rows.Count;

            if (rowCount < 1)
                return;

            for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++)
            {
                ColumnInstance columnInstance = Columns[columnIndex];
                if (columnInstance.ContainsTableVariables)
                {
                    RenderFullColumn(columnIndex);
                }
            }
        }

        private void HideAllRowsExceptLastInGroup()
        {
            Renderer.HideAllRowsExceptLastInGroup(NumberOfHeaderRows, m_RowGroups);
        }

        /// <summary>
        /// Tracks only the current sample when the selected injection is reported; otherwise it
        /// tracks the effective injections. The sequence version is observed only when a
        /// description uses that variable.
        /// </summary>
        private void BuildDependencyList()
        {
            ItemDependencies.Clear();
            ItemDependencies.ObserveSequenceVersion = ColumnDescriptions.Any(p => p.HasSequenceVersionVariable);
            if (Properties.InjectionSelection.Mode == TableInjectionSelectionMode.SelectedInjection)
            {
                // if reporting about the current injection, we just need to know when
                // the the current injection changes
                ItemDependencies.AddRelatedItems(ContextHelper.CurrentSample);
            }
            else
            {
                ItemDependencies.AddRelatedItems(ContextHelper.GetEffectiveInjections());
            }
        }
        /// <summary>
        /// Renders only when custom conditions or peak linking depend on the current peak. The
        /// unchanged-rows flag is set first, so the render is skipped if the rows come out equal.
        /// In other cases only the current row is reselected.
        /// </summary>
        protected override void OnPeakChanged(object sender, PeakContextData.EventArgs e)
        {
            base.OnPeakChanged(sender, e);
            if (!ContextHelper.IsSequenceReloading && !HasDependendItemChanged)
            {
                if (ChangedPeakRequiresRender())
                {
                    try
                    {
                        SkipFullTableRenderForUnchangedRows = true;
                        ItemDependencies.HasSomethingChanged = true;
                        Render();
                    }
                    finally
                    {
                        // Reset here as well in case Render does not reach DoRender's finally
                        // block.
                        SkipFullTableRenderForUnchangedRows = false;
                    }
                }
                else if (InteractiveMode && Visible)
                {
                    CurrentSelection.Restore();
                    SelectCurrentLine();
                }
            }
        }
        protected override void OnFractionChanged(object sender, FractionContextData.EventArgs eventArgs)
        {
            base.OnFractionChanged(sender, eventArgs);
            if (InteractiveMode && Visible)
            {
                CurrentSelection.Restore();
                SelectCurrentLine();
            }
        }

        /// <summary>
        /// True when active custom conditions depend on current data items, or when linking by
        /// multiple peak selection is on.
        /// </summary>
        protected bool ChangedPeakRequiresRender()
        {
            IntegrationReportTableProperties properties = Data.Properties;
            if (properties.UseCustomConditions && CustomConditionsHelper.DependsOnCurrentDataItems(properties.CustomConditions))
                return true;

            ChromatogramLinkSettings linkSettings = properties.ChromatogramLinkSettings;

            if (linkSettings.IsLinkingActivated && linkSettings.LinkByMultiplePeakSelection)
                return true;

            return false;
        }

        /// <summary>
        /// Re-renders when sequence reload data arrives while no reload is running. Tube tables
        /// also reselect when the fraction selection option changes, with the id compared
        /// case-insensitively.
        /// </summary>
        protected override void OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            base.OnOtherDataObjectChanged(sender, e);
            if (e.Id == "OtherContextData.SequenceReloadData" && !ContextHelper.IsSequenceReloading)
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
            if (Properties.IsTubeTable && Visible && string.Equals(e.Id, @"Chromatogram_SelectFractions", StringComparison.InvariantCultureIgnoreCase))
                SelectCurrentLine();
        }
        /// <summary>
        /// Like the sample and channel handlers below, it marks dependencies as changed and
        /// renders, except during a sequence reload.
        /// </summary>
        protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
            if (!ContextHelper.IsSequenceReloading)
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
        }
        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            if (!ContextHelper.IsSequenceReloading)
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
        }
        protected override void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            if (!ContextHelper.IsSequenceReloading)
            {
                ItemDependencies.HasSomethingChanged = true;
                Render();
            }
        }

        /// <summary>
        /// In interactive mode, a double click in a header row opens the column properties. In a
        /// body row, the studio context is pointed at the row's objects. Rows past m_Rows, such as
        /// the single row RenderErrorMessage leaves, do nothing.
        /// </summary>
        protected override void OnDoubleClick(int row, int column)
        {
            base.OnDoubleClick(row, column);

            if (!InteractiveMode)
                return;

            if (!IsValidColumnIndex((ColumnIndex)column))
                return;

            if (row < NumberOfHeaderRows)
            {
                DoEditColumn((ColumnIndex)column);
            }
            else if (row < NumberOfHeaderRows + NumberOfBodyRows)
            {
                int tableRow = row - NumberOfHeaderRows;
                if (tableRow < m_Rows.Count)
                {
                    IntegrationReportTableContext context = new IntegrationReportTableContext(this);
                    context.Prepare(m_Rows[tableRow], Columns[column]);
                    context.SelectObjectsInStudioContext(ContextHelper);
                }
            }
        }

        protected virtual void OnSelectedColumnChanged()
        {
            OnStatusChanged(new StatusChangedEventArgs("SelectedColumnIndexChanged"));
        }
        /// <summary>
        /// Before the properties dialog opens, the cached formulas are refreshed from the sheet,
        /// and the format of the column's first body row becomes the cached body format.
        /// </summary>
        private void DoEditColumn(ColumnIndex columnIndex)
        {
            if (!IsValidColumnIndex(columnIndex))
                return;

            DescriptionIndex descriptionIndex = GetDescriptionIndex(columnIndex);
            UpdateExcelFormulaCache(ColumnDescriptions[descriptionIndex], columnIndex);
            ColumnDescriptions[descriptionIndex].CachedColumnInformation.BodyNumberFormat = Renderer.GetFormat(NumberOfHeaderRows, (int)columnIndex);
            IntegrationReportTableCommands.ShowColumnProperties(this);
        }
        /// <summary>
        /// SortHeaderRows runs first so that each formula is read from the current row position.
        /// The body formula is read from the first body row, at index NumberOfHeaderRows.
        /// </summary>
        protected override void UpdateExcelFormulaCache(ReportTableColumnHeader col, ColumnIndex colIndex)
        {
            SortHeaderRows();

            col.SetHeaderFormula(GetExcelFormula(col.HeaderFormula, HeaderRow, (int)colIndex));
            col.SetUnitFormula(GetExcelFormula(col.UnitFormula, UnitRow, (int)colIndex));
            col.SetInjectionFormula(GetExcelFormula(col.InjectionFormula, InjectionRow, (int)colIndex));
            col.SetChannelFormula(GetExcelFormula(col.ChannelFormula, ChannelRow, (int)colIndex));
            col.SetFormula(GetExcelFormula(col.Formula, NumberOfHeaderRows, (int)colIndex));
        }
        /// <summary>
        /// Handles Properties.Changed: announce the change, mark dependencies, render, then report
        /// the change to the base class.
        /// </summary>
        private void OnPropertiesChanged(object sender, EventArgs e)
        {
            OnStatusChanged(new StatusChangedEventArgs("TableProperties"));
            ItemDependencies.HasSomethingChanged = true;
            Render();
            OnReportTablePropertiesChanged();
        }
        /// <summary>
        /// Selection changes made while a render pass runs are ignored, so only selections outside
        /// rendering update ColumnSelection.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            if (Visible && CurrentRenderIteration == RenderIteration.NotRendering)
            {
                ColumnSelection = GetSelectedColumnsIfOnCurrentSheet();
                OnStatusChanged(new StatusChangedEventArgs("SelectionChanged"));
            }
        }
        protected void OnLinkSettingsChangeCommandTargetHelperStatusChanged(object sender, StatusChangedEventArgs e)
        {
            OnStatusChanged(e);
        }

        public override void FinishedFormatUpdate()
        {
            base.FinishedFormatUpdate();
            // A layout count that differs from the description count means at least one
            // description does not have exactly one instance. The header rows are then rendered
            // again with the repeated column ids.
            if (m_ColumnLayoutInfo != null && m_ColumnLayoutInfo.Count != m_ColumnDescriptions.Count)
            {
                // Collapsed
                RenderHeaderRows(m_ColumnLayoutInfo.GetIdsOfRepeatedColumns());
            }
        }

        /// <summary>
        /// Reacts only when the changed rows include the channel header row and keeps the Channel
        /// visibility flag in step with the sheet. With the channel row at 2, a change of 2 rows
        /// starting at row 1 covers it, while a change starting at row 3 does not.
        /// </summary>
        protected override void OnSheetRowsVisibilityChanged(object sender, RowsVisibilityChangedEventArgs e)
        {
            base.OnSheetRowsVisibilityChanged(sender, e);

            int startRow = Renderer.SheetRowToRendererRow(e.FirstRow);
            if (startRow > ChannelRowNumber || (startRow + e.NumberOfRows) <= ChannelRowNumber)
                return;

            bool renderLayoutChanged = false;
            if (e.RowsVisible)
            {
                if (!IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
                {
                    Properties.VisibleAdditionalHeaderRows = Properties.VisibleAdditionalHeaderRows | AdditionalHeaderRows.Channel;
                    renderLayoutChanged = true;
                }
            }
            else
            {
                if (IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
                {
                    // XOR removes the flag here because the check above found it set.
                    Properties.VisibleAdditionalHeaderRows = Properties.VisibleAdditionalHeaderRows ^ AdditionalHeaderRows.Channel;
                    renderLayoutChanged = true;
                }
            }

            if (renderLayoutChanged)
                OnStatusChanged(new StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
        }

        /// <summary>
        /// Only the first sub range is examined. A positive channel row height marks the row
        /// visible, and a height of zero changes nothing here.
        /// </summary>
        protected override void OnSheetRowHeightChanged(object sender, RowHeightChangedEventArgs e)
        {
            base.OnSheetRowHeightChanged(sender, e);

            int top, bottom;

            if (e.Range.SubRanges.Any())
            {
                top = Renderer.SheetRowToRendererRow(e.Range.SubRanges.First().Top);
                bottom = Renderer.SheetRowToRendererRow(e.Range.SubRanges.First().Bottom);
            }
            else
            {
                top = Renderer.SheetRowToRendererRow(e.Range.Top);
                bottom = Renderer.SheetRowToRendererRow(e.Range.Bottom);
            }

            if (top > ChannelRowNumber || bottom < ChannelRowNumber)
                return;

            bool renderLayoutChanged = false;
            int rowindex = Renderer.RendererRowToSheetRow(ChannelRowNumber);
            double height = Renderer.Sheet.GetRowHeight(rowindex);

            if (height > 0 && !IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
            {
                Properties.VisibleAdditionalHeaderRows = Properties.VisibleAdditionalHeaderRows | AdditionalHeaderRows.Channel;
                renderLayoutChanged = true;
            }

            if (renderLayoutChanged)
                OnStatusChanged(new StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
        }

        /// <summary>
        /// Property commands only set properties, which re-render through Properties.Changed.
        /// Column commands render themselves and report the change. Every command, including those
        /// handled by the base class, is then added to undo.
        /// </summary>
        public override void Execute(IChangeCommand command)
        {
            PrepareCommandExecution();

            switch (command.CommandId)
            {
                case "UseCustomConditions":
                    Properties.UseCustomConditions = ((ChangeCommand<bool>)command).Value;
                    break;
                case "CustomConditions":
                    {
                        string value = ((ChangeCommand<string>)command).Value;
                        Properties.CustomConditions = CustomConditionsHelper.Deserialize(Environment.GetOrCreateSupportDataBaseQueryForCurrentInjectionList(), value);
                    }
                    break;
                case "IncludeIdentifiedPeaks":
                    Properties.IncludeIdentifiedPeaks = ((ChangeCommand<bool>)command).Value;
                    break;
                case "IncludeUnidentifiedPeaks":
                    Properties.IncludeUnidentifiedPeaks = ((ChangeCommand<bool>)command).Value;
                    break;
                case "IncludeComponentTable":
                    Properties.SetCm7ComponentTable(((ChangeCommand<bool>)command).Value);
                    break;
                case "SortByPeakNumber":
                    Properties.SortByPeakNumber = ((ChangeCommand<bool>)command).Value;
                    break;
                case "SortFormula":
                    Properties.SortFormula = ((ChangeCommand<string>)command).Value;
                    break;
                case "SortChannel":
                    Properties.SortChannel = ((ChangeCommand<string>)command).Value;
                    break;
                case "ReportOnlyLastRowOfGroup":
                    Properties.ReportOnlyLastRowOfGroup = ((ChangeCommand<bool>)command).Value;
                    break;
                case "IgnoreCaseComparingTextResults":
                    Properties.IgnoreCaseComparingTextResults = ((ChangeCommand<bool>)command).Value;
                    break;
                case "Cm6SortOrder":
                    Properties.Cm6SortOrder = ((ChangeCommand<bool>)command).Value;
                    break;
                case "FixedChannelName":
                    Properties.ChannelSelection = ((ChangeCommand<TableChannelSelection>)command).Value;
                    break;
                case "InsertColumn":
                    InsertColumns((ChangeCommand<ExpandedColumnsChangeData>)command);
                    OnReportTablePropertiesChanged();
                    break;
                case "RemoveColumn":
                    RemoveColumns((ChangeCommand<ExpandedColumnsChangeData>)command);
                    OnReportTablePropertiesChanged();
                    break;
                case "EditColumn":
                    EditColumns((ChangeCommand<ColumnData[]>)command);
                    OnReportTablePropertiesChanged();
                    break;
                case "ColumnOrder":
                    Properties.ColumnGrouping = ((ChangeCommand<ColumnGrouping>)command).Value;
                    break;
                case "ShowTubesOutsideFractions":
                    Properties.ShowTubesOutsideFractions = ((ChangeCommand<bool>)command).Value;
                    break;
                default:
                    base.Execute(command);
                    break;
            }
            Environment.UndoRedo.AddCommand(command, this);
        }

        /// <summary>
        /// Property commands are always allowed. Insert needs a free spreadsheet column, remove
        /// needs CanDeleteColumn, and edit depends on the selected column rather than on the
        /// command.
        /// </summary>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case "CustomConditions":
                case "UseCustomConditions":
                case "IncludeIdentifiedPeaks":
                case "IncludeUnidentifiedPeaks":
                case "IncludeComponentTable":
                case "SortByPeakNumber":
                case "SortFormula":
                case "ReportOnlyLastRowOfGroup":
                case "IgnoreCaseComparingTextResults":
                case "Cm6SortOrder":
                case "FixedChannelName":
                case "ColumnOrder":
                case "SortChannel":
                case "ShowTubesOutsideFractions":
                    return MayExecuteResult.Allowed;
                case "InsertColumn":
                    if (!IsFreeSpreadsheetColumnAvailable)
                        return MayExecuteResult.ShowDisabled;
                    return MayExecuteResult.Allowed;
                case "RemoveColumn":
                    if (CanDeleteColumn(((ChangeCommand<ExpandedColumnsChangeData>)command).Value))
                        return MayExecuteResult.Allowed;
                    return MayExecuteResult.ShowDisabled;
                case "EditColumn":
                    if (IsValidColumnIndex((ColumnIndex)SelectedColumnIndex))
                        return MayExecuteResult.Allowed;
                    return MayExecuteResult.ShowDisabled;
            }

            return base.MayExecute(command);
        }
        /// <summary>
        /// Exposes the properties, the shared report context, the fixed channels and a new channel
        /// provider under these status ids. Other ids go to the base class.
        /// </summary>
        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                case "IntegrationTableProperties":
                    return Properties;
                case "TableReportContext":
                    return ReportContext;
                case "AvailableFixedChannels":
                    return GetAvailableFixedChannels();
                case "ChannelProvider":
                    return CreateChannelProvider();
            }

            return base.QueryStatus(statusId, parameter);
        }

        private IChannelProvider CreateChannelProvider()
        {
            return new DataPresentationChannelProvider(ContextHelper, Environment);
        }
        /// <summary>
        /// Union of the current injection's channels (integration mode only), the processing
        /// method's unidentified peak group channels and its component channels, with duplicates
        /// removed. The order of the result is not defined.
        /// </summary>
        private IList<string> GetAvailableFixedChannels()
        {
            HashSet<string> result = new HashSet<string>();
            if (Properties.IsIntegrationTableMode)
            {
                AddAll(result, ContextHelper.GetChannelNameListOfCurrentInjection());
            }

            IProcessingMethod processingMethod = GetCurrentProcessingMethod();
            if (processingMethod != null)
            {
                if (Properties.IncludeUnidentifiedPeakGroupTable)
                {
                    AddAll(result, processingMethod.UnidentifiedPeakGroups.Select(p => p.Channel.Value));
                }
                if (Properties.IncludeComponentTable)
                {
                    AddAll(result, processingMethod.Components.Select(p => p.Channel.Value));
                }
            }

            return result.ToList();
        }
        /// <summary>
        /// Uses the current processing method and falls back to the one of the current sample. It
        /// stays null when neither exists.
        /// </summary>
        private IProcessingMethod GetCurrentProcessingMethod()
        {
            IProcessingMethod processingMethod = ContextHelper.CurrentProcessingMethod;
            if (processingMethod == null)
            {
                IInjection injection = ContextHelper.CurrentSample;
                if (injection != null)
                    processingMethod = injection.TryGetProcessingMethod();
            }
            return processingMethod;
        }
        private static void AddAll(HashSet<string> target, IEnumerable<string> source)
        {
            foreach (string item in source)
            {
                target.Add(item);
            }
        }
        protected static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypes == null)
            {
                s_KnownTypes = new List<Type>();
                s_KnownTypes.Add(typeof(IntegrationReportTableData));
                s_KnownTypes.Add(typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses.ColumnInstanceLayoutInfo));
            }

            return s_KnownTypes;
        }
        /// <summary>
        /// The table type define is active while the parts are read. A missing header count reads
        /// as 0. Layout info that is absent or does not fit the descriptions is replaced with one
        /// instance per description, since WriteTo omits it when no expansion is possible.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            source.Conditions.AddDefine(TableTypeSerializationConditionId, TableType);
            if (!source.ReadInteger(MissingHeaderRowsInCm6BlobId, out m_MissingHeaderRowsInCm6Blob, false))
                m_MissingHeaderRowsInCm6Blob = 0;
            source.ReadObject(SettingsId, Data, false);
            source.ReadObject(TableSelectionId, CurrentSelection, false);
            m_ColumnLayoutInfo = source.ReadKnownObject<ColumnInstanceLayoutInfo>(ColumnLayoutInfoId, false);
            if (!ColumnInstanceLayoutInfo.IsValid(ColumnDescriptions, m_ColumnLayoutInfo))
                m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo(ColumnDescriptions);

            m_Columns = null;
            // We don't have context info while deserializing templates. So ChromatogramChannel cannot be resolved
            // at this point in time.

            source.Conditions.RemoveDefine(TableTypeSerializationConditionId);
        }

        /// <summary>
        /// The missing header count is written only when it is not 0, which matches ReadFrom's
        /// default. Layout info is written only when one exists and some description can expand.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            target.Conditions.AddDefine(TableTypeSerializationConditionId, TableType);
            if (m_MissingHeaderRowsInCm6Blob != 0)
                target.WriteInteger(MissingHeaderRowsInCm6BlobId, m_MissingHeaderRowsInCm6Blob);
            target.WriteObject(SettingsId, Data);
            target.WriteObject(TableSelectionId, CurrentSelection);

            if (m_ColumnLayoutInfo != null && MayHaveColumnExpansions)
            {
                target.WriteObject(ColumnLayoutInfoId, m_ColumnLayoutInfo);
            }
            target.Conditions.RemoveDefine(TableTypeSerializationConditionId);
        }
        /// <summary>
        /// Adds the table type define, writes the base content, then the properties with the
        /// available header rows and the column descriptions without selection.
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Only write settings here, all other formatting related content goes into the report

            target.Conditions.AddDefine(TableTypeSerializationConditionId, TableType);
            base.WriteTo(target);

            Properties.WriteTo(target, Environment, GetAvailableAdditionalHeaderRows());

            WriteColumnsWithoutSelectionTo(target, ColumnDescriptions);

            target.Conditions.RemoveDefine(TableTypeSerializationConditionId);
        }

        internal override ReportTableColumnHeader GetColumnHeader(ColumnIndex columnIndex)
        {
            return GetColumnDescription(columnIndex);
        }
        private ReportTableColumnHeader GetColumnHeader(Guid columnId)
        {
            return ColumnDescriptions.FirstOrDefault(c => c.ColumnId == columnId);
        }
        internal override ReportTableColumnHeader GetColumnHeader(DescriptionIndex columnIndex)
        {
            return ColumnDescriptions[columnIndex];
        }
        /// <summary>
        /// Only the Channel row is available here, so the Injection and Component header rows are
        /// never rendered or placed by this table.
        /// </summary>
        internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows()
        {
            return AdditionalHeaderRows.Channel;
        }
        internal override AdditionalHeaderRows GetVisibleAdditionalHeaderRows()
        {
            return Properties.VisibleAdditionalHeaderRows;
        }
        /// <summary>
        /// Stores the choice, announces it, and renders so that rows are shown or hidden.
        /// </summary>
        internal override void SetVisibleAdditionalHeaderRows(AdditionalHeaderRows rows)
        {
            Properties.VisibleAdditionalHeaderRows = rows;
            OnStatusChanged(new StatusChangedEventArgs("SetVisibleAdditionalHeaderRows"));
            Render();
        }
        /// <summary>
        /// Maps a column instance index to its description. Several instance indexes can yield the
        /// same description.
        /// </summary>
        internal IntegrationReportTableColumn GetColumnDescription(ColumnIndex columnIndex)
        {
            return Columns[(int)columnIndex].Description;
        }

        public override bool IsValidDescriptionIndex(DescriptionIndex index)
        {
            return index.Value >= 0 && index.Value < ColumnDescriptions.Count;
        }
        /// <summary>
        /// Invalid instance indexes give -1. Otherwise the position of the instance's description
        /// in the list is returned.
        /// </summary>
        internal override DescriptionIndex GetDescriptionIndex(ColumnIndex columnIndex)
        {
            if (!IsValidColumnIndex(columnIndex))
                return new DescriptionIndex(-1);
            return ColumnDescriptions.IndexOf(GetColumnDescription(columnIndex));
        }
        /// <summary>
        /// Yields every instance index built from the description, compared by column id. An
        /// invalid description index is yielded unchanged as a column index.
        /// </summary>
        internal override IEnumerable<ColumnIndex> GetColumnIndices(DescriptionIndex index)
        {
            if (IsValidDescriptionIndex(index))
            {
                Guid descriptionId = ColumnDescriptions[index].ColumnId;

                for (int i = 0; i < NumberOfColumns; i++)
                {
                    if (Columns[i].Description.ColumnId == descriptionId)
                        yield return new ColumnIndex(i);
                }
            }
            else
            {
                yield return new ColumnIndex(index.Value);
            }
        }
        /// <summary>
        /// Describes the selection relative to the column layout and the header, body and footer
        /// anchors, so SelectFormattableCellRange can compute a selection again under the current
        /// layout.
        /// </summary>
        public override IFormattableCellRange GetFormattableCellRange()
        {
            return new SmartTableCellRange(Renderer.Selection, m_ColumnLayoutInfo,
                SmartTableCellRange.GetVerticalAnchors(NumberOfHeaderRows, NumberOfBodyRows, DetectAdditionalFooterRows()));
        }

        public override void SelectFormattableCellRange(IFormattableCellRange irange)
        {
            SmartTableCellRange range = irange as SmartTableCellRange;
            CellRange actualSelection = range.ComputeSelection(m_ColumnLayoutInfo,
                SmartTableCellRange.GetVerticalAnchors(NumberOfHeaderRows, NumberOfBodyRows, DetectAdditionalFooterRows()));
            Renderer.Selection = actualSelection;
        }

        /// <summary>
        /// Sorting by formula is the inverse of SortByPeakNumber, both when read and when set.
        /// </summary>
        bool ISortableReportTable.SortByFormula
        {
            get { return !Properties.SortByPeakNumber; }
            set { Properties.SortByPeakNumber = !value; }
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

        public override int NumberOfDescriptions => ColumnDescriptions.Count;

        /// <summary>
        /// When grouping by data item, the header row follows the last additional row present. With
        /// only the Channel row available: Injection -1, Channel 0, Component -1, so Header 1,
        /// matching SortHeaderRows.
        /// </summary>
        protected override int HeaderRowNumber
        {
            get
            {
                if (Properties.ColumnGrouping != ColumnGrouping.ByDataItem)
                    return base.HeaderRowNumber;

                // injection, channel, component, header, unit
                if (ComponentRowNumber != -1)
                    return ComponentRowNumber + 1;

                if (ChannelRowNumber != -1)
                    return ChannelRowNumber + 1;

                if (InjectionRowNumber != -1)
                    return InjectionRowNumber + 1;

                return base.HeaderRowNumber;
            }
        }
        /// <summary>
        /// When grouping by data item, the injection row comes first at 0 if available, otherwise
        /// -1.
        /// </summary>
        protected override int InjectionRowNumber
        {
            get
            {
                if (Properties.ColumnGrouping != ColumnGrouping.ByDataItem)
                    return base.InjectionRowNumber;

                AdditionalHeaderRows availableRows = GetAvailableAdditionalHeaderRows();

                if ((availableRows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
                    return 0;

                return -1;
            }
        }
        /// <summary>
        /// When grouping by data item, the channel row follows the injection row or is 0 without
        /// one, and -1 when unavailable.
        /// </summary>
        protected override int ChannelRowNumber
        {
            get
            {
                if (Properties.ColumnGrouping != ColumnGrouping.ByDataItem)
                    return base.ChannelRowNumber;

                AdditionalHeaderRows availableRows = GetAvailableAdditionalHeaderRows();

                if ((availableRows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
                {
                    if (InjectionRowNumber != -1)
                        return InjectionRowNumber + 1;

                    return 0;
                }

                return -1;
            }
        }
        /// <summary>
        /// When grouping by data item, the component row follows the channel row, then the
        /// injection row, or is 0 without either, and -1 when unavailable.
        /// </summary>
        protected override int ComponentRowNumber
        {
            get
            {
                if (Properties.ColumnGrouping != ColumnGrouping.ByDataItem)
                    return base.ComponentRowNumber;

                AdditionalHeaderRows availableRows = GetAvailableAdditionalHeaderRows();

                if ((availableRows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
                {
                    if (ChannelRowNumber != -1)
                        return ChannelRowNumber + 1;
                    if (InjectionRowNumber != -1)
                        return InjectionRowNumber + 1;

                    return 0;
                }

                return -1;
            }
        }
    }
}
