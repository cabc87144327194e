// The constructor of SequenceLayoutCtrl and the handlers and helpers its designer part and its other
// pieces (SequenceLayoutCtrl.cs and its Clipboard, InsertAndFill, ValidateAndDispose, Fields and
// Initialize pieces) call and none of them holds, written from those callers: the grid's cell models,
// table style, groups by sample category (with a hidden placeholder sample for each category that holds
// none, so that samples can be inserted there), the chromatogram and placeholder columns, the preview
// pane, the instrument the preview places samples on, the context menus of the grid.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools.Events;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceLayoutCtrl
    {
        /// <summary>The cell types the column management gives the columns (SequenceLayoutColumnManagement).</summary>
        private const string TypedCell = "TypedCell";
        private const string ButtonCell = "ButtonCell";
        private const string ConcentrationLevelCell = "ConcentrationLevelCell";
        private const string MethodCell = "MethodCell";
        private const string EnumCell = "EnumCell";
        private const string RowHeaderCell = "CustomTableRowHeaderCell";

        /// <summary>The field the samples are grouped by: the text of their category.</summary>
        private const string CategoryField = "Category_BindingValue";

        /// <summary>The colors of the category groups' captions, by the category as the grid shows it.</summary>
        private static readonly Color[] s_CategoryPalette =
        {
            Color.LightSteelBlue, Color.Khaki, Color.PaleGreen, Color.LightSalmon, Color.Plum, Color.LightCyan,
            Color.Wheat, Color.LightPink, Color.Thistle, Color.Aquamarine, Color.LightGoldenrodYellow
        };

        private readonly Dictionary<string, Color> m_CategoryColors = new Dictionary<string, Color>();

        private readonly Dictionary<string, string> m_LocalizedToValueCategoryMapper = new Dictionary<string, string>();

        /// <summary>The categories of the layout in the order their groups show.</summary>
        private readonly List<string> m_CategoryOrder = new List<string>();

        /// <summary>The text an empty cell of a column shows (the position is chosen at the launch; no method chosen).</summary>
        private readonly Dictionary<string, string> m_ColumnPlaceholders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The splitter's place while the preview is shown.</summary>
        private int m_ExpandedSplitterDistance;

        /// <summary>The instrument the preview places samples on (one of the associated instruments).</summary>
        private IInstrument m_PreviewInstrument;

        /// <summary>The column whose header the column header menu was opened on.</summary>
        private GridColumnDescriptor m_ContextColumn;

        public SequenceLayoutCtrl()
        {
            InitializeComponent();
            m_ExpandedSplitterDistance = m_SplitContainer.SplitterDistance;

            // grid events
            m_GridCtrl.TableModel.RowHeightsChanged += OnTableModelRowHeightsChanged;
            m_GridCtrl.TableModel.ColWidthsChanged += OnTableModelColWidthsChanged;
            m_GridCtrl.TableModel.SelectionChanging += OnTableModelSelectionChanging;
            m_GridCtrl.TableControl.ResizingColumns += OnTableControlResizingColumns;
            m_GridCtrl.TableControl.CurrentCellMoving += OnTableControlCurrentCellChanging;
            m_GridCtrl.TableControl.CurrentCellChanged += OnTableControlCurrentCellChanged;
            m_GridCtrl.TableControl.LeftColChanging += OnTableControlLeftColChanging;
            m_GridCtrl.TableControl.HScrollPixelPosChanging += OnTableControlHScrollPixelPosChanging;
            m_GridCtrl.TableControl.HorizontalScroll += OnTableControlHorizontalScroll;
            m_GridCtrl.TableControl.DrawCellDisplayText += OnTableControlDrawCellDisplayText;
            m_GridCtrl.TableControl.CurrentCellErrorMessage += OnTableControlCurrentCellErrorMessage;
            m_GridCtrl.TableControl.CurrentCellControlKeyMessage += OnTableControlCurrentCellControlKeyMessage;
            m_GridCtrl.TableControl.MouseUp += OnTableControlMouseUp;
            m_GridCtrl.TableControlResizingRows += OnGridCtrlTableControlResizingRows;
            m_GridCtrl.QueryValue += OnGridCtrlQueryValue;
            m_GridCtrl.QueryCellStyleInfo += OnQueryCellStyleInfo;
            m_GridCtrl.QueryCellStyleInfo += OnQueryPlaceholderStyleInfo;
            m_GridCtrl.QueryCoveredRange += OnQueryCoveredRange;
            m_GridCtrl.TableControlDrawCell += OnTableControlDrawCell;
            m_GridCtrl.TableControlKeyDown += OnTableControlKeyDown;
            m_GridCtrl.TableControlCurrentCellStartEditing += OnTableControlCurrentCellStartEditing;
            m_GridCtrl.TableControlCurrentCellEditingComplete += OnTableControlCurrentCellEditingComplete;
            m_GridCtrl.TableControlCellButtonClicked += OnTableControlCellButtonClicked;
        }

        /// <summary>The colors of the category groups' captions, by the category as the grid shows it (String.Empty: a group of no category).</summary>
        private Dictionary<string, Color> CategoryColors
        {
            get { return m_CategoryColors; }
        }

        /// <summary>The stored category of a group, by the category as the grid shows it.</summary>
        private Dictionary<string, string> LocalizedToValueCategoryMapper
        {
            get { return m_LocalizedToValueCategoryMapper; }
        }

        /// <summary>Whether the preview pane shows (it is not collapsed to its tool strip).</summary>
        private bool PreviewVisible
        {
            get { return m_PreviewPanel.Visible && !m_SplitContainer.Panel2Collapsed; }
        }

        #region Grid set-up

        /// <summary>Registers the cell models the columns name (for the current procedure) and the row headers' numbered cells.</summary>
        private void ApplyCellModels()
        {
            GridCellModelCollection cellModels = m_GridCtrl.TableModel.CellModels;
            cellModels[TypedCell] = new TypedCellModel(m_GridCtrl.TableModel);
            cellModels[ButtonCell] = new ButtonCellModel(m_GridCtrl.TableModel);
            cellModels[ConcentrationLevelCell] = new ConcentrationLevelCellModel(m_GridCtrl.TableModel, CurrentProcedure);
            cellModels[MethodCell] = new MethodCellModel(m_GridCtrl.TableModel);
            cellModels[EnumCell] = new EnumCellModel(m_GridCtrl.TableModel);
            cellModels[RowHeaderCell] = new CustomTableRowHeaderCellModel(m_GridCtrl.TableModel);
            m_GridCtrl.TableDescriptor.Appearance.RecordRowHeaderCell.CellType = RowHeaderCell;
        }

        /// <summary>
        /// The table's behaviour: no add-new row (samples are inserted through the menus), rows and cells
        /// selectable, the columns only those the column management puts on it, the samples grouped by their
        /// category (the category's text where the samples offer it, else the category).
        /// </summary>
        private void SetTableStyle(IProcedureSampleList samples)
        {
            m_GridCtrl.TableDescriptor.AllowNew = false;
            m_GridCtrl.AutoPopulateRelations = false;
            m_GridCtrl.TableDescriptor.ForceEmptyColumns = true;
            m_GridCtrl.TableOptions.ShowRowHeader = true;
            m_GridCtrl.TableOptions.AllowSelection = GridSelectionFlags.Any;
            m_GridCtrl.TableOptions.AllowSortColumns = false;
            m_GridCtrl.TopLevelGroupOptions.ShowCaption = false;

            PropertyDescriptorCollection properties = ((ITypedList)samples).GetItemProperties(null);
            string groupField = properties.Find(CategoryField, false) != null ? CategoryField : "Category";
            m_GridCtrl.TableDescriptor.GroupedColumns.Clear();
            m_GridCtrl.TableDescriptor.GroupedColumns.Add(new SortColumnDescriptor(groupField)
            {
                Comparer = Comparer<object>.Create(CompareCategories)
            });
        }

        /// <summary>Orders two categories as the layout's groups show (header, brackets, samples, footer); others after them by name.</summary>
        private int CompareCategories(object x, object y)
        {
            string left = Convert.ToString(x);
            string right = Convert.ToString(y);
            string stored;
            if (left != null && m_LocalizedToValueCategoryMapper.TryGetValue(left, out stored))
            {
                left = stored;
            }
            if (right != null && m_LocalizedToValueCategoryMapper.TryGetValue(right, out stored))
            {
                right = stored;
            }
            int leftIndex = m_CategoryOrder.FindIndex(category => string.Equals(category, left, StringComparison.OrdinalIgnoreCase));
            int rightIndex = m_CategoryOrder.FindIndex(category => string.Equals(category, right, StringComparison.OrdinalIgnoreCase));
            if (leftIndex < 0 || rightIndex < 0)
            {
                return leftIndex == rightIndex ? string.Compare(left, right, StringComparison.OrdinalIgnoreCase) : (leftIndex < 0 ? 1 : -1);
            }
            return leftIndex.CompareTo(rightIndex);
        }

        /// <summary>The chromatogram plot column: a read-only, centered static cell the samples fill no value in (the grid asks for it: OnGridCtrlQueryValue).</summary>
        private void ApplyChromatogramColumn()
        {
            GridColumnDescriptor column = m_GridCtrl.TableDescriptor.Columns[ColumnsSetupMixin.ChromatogramPlotCellType];
            if (column != null)
            {
                column.ReadOnly = true;
                column.AllowSort = false;
                column.Appearance.AnyRecordFieldCell.CellType = "Static";
                column.Appearance.AnyRecordFieldCell.HorizontalAlignment = GridHorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// The texts empty cells of the procedure's columns show: the position is chosen when the eWorkflow is
        /// launched, the methods show the empty choice (OnQueryPlaceholderStyleInfo; cleared when the cell is edited).
        /// </summary>
        private void ApplyProcedureColumnFormats()
        {
            m_ColumnPlaceholders.Clear();
            m_ColumnPlaceholders[ColumnsSetupMixin.ColumnNamePosition] = Resources.PositionDefinedAtLaunch;
            m_ColumnPlaceholders[ColumnsSetupMixin.ColumnNameInstrumentMethod] = Resources.CustomListEmptyField;
            m_ColumnPlaceholders[ColumnsSetupMixin.ColumnNameProcessingMethod] = Resources.CustomListEmptyField;
        }

        /// <summary>An empty cell of a column with a placeholder shows it, grayed, unless it is the cell being edited.</summary>
        private void OnQueryPlaceholderStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            GridColumnDescriptor column = e.TableCellIdentity.Column;
            string placeholder;
            if (column == null || e.TableCellIdentity.DisplayElement.Kind != DisplayElementKind.Record
                || !m_ColumnPlaceholders.TryGetValue(column.Name, out placeholder)
                || (e.TableCellIdentity.RowIndex == m_RowEditing && e.TableCellIdentity.ColIndex == m_ColEditing))
            {
                return;
            }
            if (string.IsNullOrEmpty(e.Style.Text))
            {
                e.Style.Text = placeholder;
                e.Style.TextColor = SystemColors.GrayText;
            }
        }

        /// <summary>A cell that cannot be edited: read-only and drawn on the control color.</summary>
        private static void SetStyleReadOnly(GridStyleInfo style)
        {
            style.ReadOnly = true;
            style.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Groups the samples by category: the layout's categories (header, the bracket and its alternating
        /// brackets, the samples, the footer) get their caption colors, and each category that holds no sample
        /// shows a hidden placeholder sample (not part of the layout), from which samples are inserted there.
        /// </summary>
        private void SetUpGroups(IProcedureSampleList samples, int numberOfAlternatingBrackets)
        {
            m_CategoryOrder.Clear();
            m_CategoryOrder.Add(SampleCategory.SequenceHeader.ToString());
            m_CategoryOrder.Add(SampleCategory.Bracket.ToString());
            for (int bracket = 1; bracket <= numberOfAlternatingBrackets; bracket++)
            {
                m_CategoryOrder.Add(SampleCategory.Bracket.ToString() + bracket);
            }
            m_CategoryOrder.Add(SampleCategory.SampleBlock.ToString());
            m_CategoryOrder.Add(SampleCategory.SequenceFooter.ToString());

            // Placeholders of categories that now hold samples, or are no longer the layout's, go.
            foreach (IProcedureSample hidden in m_HiddenSamples.ToList())
            {
                if (!m_CategoryOrder.Contains(hidden.Category.Value) || samples.Cast<IProcedureSample>().Any(sample => sample.Category.Value == hidden.Category.Value))
                {
                    m_HiddenSamples.Remove(hidden);
                }
            }
            foreach (string category in m_CategoryOrder)
            {
                string name = category;
                if (!samples.Cast<IProcedureSample>().Any(sample => string.Equals(sample.Category.Value, name, StringComparison.OrdinalIgnoreCase))
                    && !m_HiddenSamples.Any(sample => sample.Category.Value == name))
                {
                    var placeholder = new ProcedureSample(Resources.NewProcedureSampleRow);
                    placeholder.Category.UncheckedValue = name;
                    m_HiddenSamples.Add(placeholder);
                }
            }

            // The groups show the categories as their text (BindingValue) gives them: the colors and the
            // stored categories are kept by that text.
            m_CategoryColors.Clear();
            m_LocalizedToValueCategoryMapper.Clear();
            m_CategoryColors[string.Empty] = SystemColors.Control;
            m_LocalizedToValueCategoryMapper[string.Empty] = SampleCategory.SampleBlock.ToString();
            foreach (IProcedureSample sample in samples.Cast<IProcedureSample>().Concat(m_HiddenSamples))
            {
                string shown = sample.Category.BindingValue ?? string.Empty;
                if (!m_CategoryColors.ContainsKey(shown))
                {
                    int order = m_CategoryOrder.FindIndex(category => string.Equals(category, sample.Category.Value, StringComparison.OrdinalIgnoreCase));
                    m_CategoryColors[shown] = s_CategoryPalette[(order < 0 ? m_CategoryColors.Count + m_CategoryOrder.Count : order) % s_CategoryPalette.Length];
                    m_LocalizedToValueCategoryMapper[shown] = sample.Category.Value;
                }
            }
        }

        /// <summary>
        /// Keeps the brackets consistent: a sequence holds at least one bracket of each alternating bracket, so
        /// the number of brackets per sequence is at least the number of alternating brackets.
        /// </summary>
        private void SetBracketRelation(int maxBrackets, int numberOfAlternatingBrackets)
        {
            decimal minimum = Math.Max(1, numberOfAlternatingBrackets);
            m_MaxBracketsPerSequence.Minimum = Math.Min(minimum, m_MaxBracketsPerSequence.Maximum);
            if (maxBrackets < m_MaxBracketsPerSequence.Minimum)
            {
                m_MaxBracketsPerSequence.Value = m_MaxBracketsPerSequence.Minimum;
            }
        }

        private void ExpandAllGroups(bool expand)
        {
            if (expand)
            {
                m_GridCtrl.Table.ExpandAllGroups();
            }
            else
            {
                m_GridCtrl.Table.CollapseAllGroups();
            }
        }

        /// <summary>Draws the group captions again (their text spans the columns shown).</summary>
        private void InvalidateCaptions()
        {
            foreach (Element element in m_GridCtrl.Table.DisplayElements)
            {
                if (element.Kind == DisplayElementKind.Caption)
                {
                    m_GridCtrl.TableControl.InvalidateElement(element);
                }
            }
        }

        /// <summary>The value of the sample at a row of the grid for the column at a column index; null where there is none.</summary>
        private IValue GetCurrentValue(int rowIndex, int colIndex)
        {
            if (rowIndex < 0 || rowIndex >= m_GridCtrl.Table.DisplayElements.Count)
            {
                return null;
            }
            Record record = m_GridCtrl.Table.DisplayElements[rowIndex].GetRecord();
            int field = m_GridCtrl.TableDescriptor.ColIndexToField(colIndex);
            if (record == null || field < 0 || field >= m_GridCtrl.TableDescriptor.VisibleColumns.Count)
            {
                return null;
            }
            GridColumnDescriptor column = m_GridCtrl.TableDescriptor.Columns[m_GridCtrl.TableDescriptor.VisibleColumns[field].Name];
            return column == null ? null : record.GetValue(column.MappingName.Replace(TypedCellModel.BindingExtension, string.Empty)) as IValue;
        }

        /// <summary>Whether the cell of a record in a column can be written: the column is not read-only and the cell's style (as the grid composes it) is not.</summary>
        private bool IsCellWritable(Record record, GridColumnDescriptor colDescriptor)
        {
            if (record == null || colDescriptor == null || colDescriptor.ReadOnly || !m_GridCtrl.TableDescriptor.AllowEdit)
            {
                return false;
            }
            int rowIndex = m_GridCtrl.Table.DisplayElements.IndexOf(record);
            int colIndex = m_GridCtrl.TableDescriptor.ColumnToColIndex(colDescriptor);
            if (rowIndex < 0 || colIndex < 0)
            {
                return true;
            }
            GridTableCellStyleInfo style = m_GridCtrl.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
            return style == null || !style.ReadOnly;
        }

        /// <summary>Fits the widths of the columns to their contents (the widths are kept in the layout: OnTableModelColWidthsChanged).</summary>
        private void OptimizeColumnWidth()
        {
            m_GridCtrl.TableModel.ColWidths.ResizeToFit(GridRangeInfo.Table(), GridResizeToFitOptions.IncludeHeaders);
        }

        /// <summary>Removes the samples of the selected rows from the layout (placeholder rows stay).</summary>
        private void RowDelete()
        {
            if (!CanRowDelete() || m_DataSource == null)
            {
                return;
            }
            var samples = new List<IProcedureSample>();
            foreach (GridRangeInfo range in m_GridCtrl.TableControl.Selections.GetSelectedRows(true, true))
            {
                for (int row = range.Top; row <= range.Bottom && row < m_GridCtrl.Table.DisplayElements.Count; row++)
                {
                    Record record = m_GridCtrl.Table.DisplayElements[row].ParentRecord;
                    var sample = record == null ? null : record.GetData() as IProcedureSample;
                    if (sample != null && !m_HiddenSamples.Contains(sample) && !samples.Contains(sample))
                    {
                        samples.Add(sample);
                    }
                }
            }
            m_GridCtrl.BeginUpdate();
            try
            {
                foreach (IProcedureSample sample in samples)
                {
                    m_DataSource.Remove(sample);
                }
                m_GridCtrl.TableModel.Selections.Clear();
            }
            finally
            {
                m_GridCtrl.EndUpdate(true);
            }
            SetUpGroups(CurrentProcedure.SequenceDefinition.Layout.Samples, CurrentProcedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets);
            UpdatePreview();
        }

        #endregion

        #region Layout and procedure events

        private void OnAssociatedInstrumentsListChanged(object sender, ListChangedEventArgs e)
        {
            // The preview's instrument stays only while it is still associated.
            if (m_PreviewInstrument != null && CurrentProcedure != null
                && !CurrentProcedure.SequenceDefinition.AssociatedInstruments.Any(item => item.Address == m_PreviewInstrument.ApplicationUri))
            {
                SetPreviewInstrument(null);
            }
        }

        /// <summary>The layout's samples were disposed (the layout was read again): the grid shows them anew.</summary>
        private void OnLayoutChildrenDisposed(object sender, DisposeEventArgs e)
        {
            if (IsDisposed || CurrentProcedure == null)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<DisposeEventArgs>(OnLayoutChildrenDisposed), sender, e);
                return;
            }
            m_HiddenSamples.Clear();
            ReinitializeControls();
        }

        private void OnNumberOfAlternatingBracketsValueChanged(object sender, EventArgs e)
        {
            if (CurrentProcedure == null || m_Initializing)
            {
                return;
            }
            ISequenceLayout layout = CurrentProcedure.SequenceDefinition.Layout;
            int alternating = (int)m_NumberOfAlternatingBrackets.Value;
            SetBracketRelation(layout.MaxBrackets, alternating);
            SetUpGroups(layout.Samples, alternating);
            UpdatePreview();
        }

        private void OnMaxBracketsPerSequenceValueChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        #endregion

        #region Preview pane

        /// <summary>While the splitter is dragged, the button shows what a click would do with the preview at that place.</summary>
        private void OnSplitContainerSplitterMoving(object sender, SplitterMoveEventArgs e)
        {
            bool shown = m_SplitContainer.Height - e.SplitY - m_SplitContainer.SplitterWidth > m_ToolStrip.Height;
            toolStripButton1.Image = shown ? Resources.Collapse : Resources.Expand;
        }

        /// <summary>The preview shows where the splitter leaves it room beside its tool strip (and is built then).</summary>
        private void OnSplitContainerSplitterMoved(object sender, SplitterMoveEventArgs e)
        {
            bool shown = m_SplitContainer.Panel2.Height > m_ToolStrip.Height;
            if (shown)
            {
                m_ExpandedSplitterDistance = m_SplitContainer.SplitterDistance;
            }
            ShowPreview(shown);
        }

        /// <summary>Collapses the preview to its tool strip, or shows it again where it was.</summary>
        private void OnToolStripExpandCollapseClick(object sender, EventArgs e)
        {
            if (PreviewVisible)
            {
                m_ExpandedSplitterDistance = m_SplitContainer.SplitterDistance;
                m_SplitContainer.SplitterDistance = Math.Max(m_SplitContainer.Panel1MinSize,
                    m_SplitContainer.Height - m_SplitContainer.SplitterWidth - m_ToolStrip.Height);
                ShowPreview(false);
            }
            else
            {
                m_SplitContainer.SplitterDistance = Math.Min(m_ExpandedSplitterDistance,
                    Math.Max(m_SplitContainer.Panel1MinSize, m_SplitContainer.Height - m_SplitContainer.SplitterWidth - m_ToolStrip.Height));
                ShowPreview(true);
            }
        }

        private void ShowPreview(bool show)
        {
            bool wasShown = PreviewVisible;
            m_PreviewPanel.Visible = show;
            toolStripButton1.Image = show ? Resources.Collapse : Resources.Expand;
            if (show && !wasShown)
            {
                UpdatePreview();
            }
        }

        /// <summary>The instrument button lists the associated instruments; the one chosen is the preview's.</summary>
        private void OnInstrumentButtonClick(object sender, EventArgs e)
        {
            OnAssignInstrument(sender, e);
        }

        /// <summary>Lists the layout's associated instruments (those the instrument access finds); choosing one places the preview's samples on its sampler.</summary>
        private void OnAssignInstrument(object sender, EventArgs e)
        {
            if (CurrentProcedure == null)
            {
                return;
            }
            var menu = new ContextMenuStrip();
            foreach (IAssociatedInstrument associated in CurrentProcedure.SequenceDefinition.AssociatedInstruments)
            {
                IInstrument instrument = InstrumentSelector(associated);
                if (instrument != null)
                {
                    var item = (ToolStripMenuItem)menu.Items.Add(instrument.Name, null, (s, args) => SetPreviewInstrument(instrument));
                    item.Checked = m_PreviewInstrument != null && m_PreviewInstrument.ApplicationUri == instrument.ApplicationUri;
                }
            }
            if (menu.Items.Count == 0)
            {
                menu.Dispose();
                MessageBox.Show(this, Resources.NoIdleInstrumentSelectedText, Resources.InstrumentNotAvailableCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            menu.Closed += (s, args) => BeginInvoke(new MethodInvoker(menu.Dispose));
            menu.Show(m_ButtonInstrument, new Point(0, m_ButtonInstrument.Height));
        }

        /// <summary>The preview places its samples on the positions of the first inject device of <paramref name="instrument"/> (none: no positions).</summary>
        private void SetPreviewInstrument(IInstrument instrument)
        {
            m_PreviewInstrument = instrument;
            m_ButtonInstrument.Text = instrument == null ? string.Empty : instrument.Name;
            IList<Mivotor.Common.LogicUtil.TrayLayout.RackPosition> positions = new List<Mivotor.Common.LogicUtil.TrayLayout.RackPosition>();
            if (instrument != null)
            {
                try
                {
                    var symbols = instrument.SymbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;
                    var injectDevice = DeviceHelper.GetInjectDevices(symbols).FirstOrDefault();
                    positions = ProcedureExtensions.GetSamplerPositions(injectDevice);
                }
                catch (Exception ex)
                {
                    s_Logger.Error("Failed to read the sampler positions of the preview's instrument", ex);
                }
            }
            m_RackPositions = positions;
            m_ChosenStartPosition = null;
            UpdatePreview();
        }

        /// <summary>Steps through the launch wizard of the eWorkflow on the preview's instrument without creating a sequence.</summary>
        private void OnButtonTryLaunchClick(object sender, EventArgs e)
        {
            if (CurrentProcedure == null)
            {
                return;
            }
            if (m_PreviewInstrument == null)
            {
                OnAssignInstrument(sender, e);
                return;
            }
            using (var wizard = new ProcedureWizard(CurrentProcedure, m_PreviewInstrument, true))
            {
                wizard.ShowDialog(FindForm());
            }
        }

        #endregion

        #region Context menus

        /// <summary>A right click opens the menu of where it hit: a column header's, a row header's or a cell's.</summary>
        private void OnTableControlMouseUp(object sender, MouseEventArgs e)
        {
            int row, col;
            if (e.Button != MouseButtons.Right || !m_GridCtrl.TableControl.PointToRowCol(e.Location, out row, out col))
            {
                return;
            }
            GridTableCellStyleInfo style = m_GridCtrl.TableControl.GetTableViewStyleInfo(row, col);
            if (style == null)
            {
                return;
            }
            switch (style.TableCellIdentity.TableCellType)
            {
                case GridTableCellType.ColumnHeaderCell:
                    m_ContextColumn = style.TableCellIdentity.Column;
                    m_ColumnHeaderContexMenuStrip.Show(m_GridCtrl.TableControl, e.Location);
                    break;
                case GridTableCellType.RecordRowHeaderCell:
                case GridTableCellType.AlternateRecordRowHeaderCell:
                    if (!m_GridCtrl.TableControl.Selections.Ranges.AnyRangeContains(GridRangeInfo.Cell(row, col)))
                    {
                        m_GridCtrl.TableControl.Selections.Clear();
                        m_GridCtrl.TableControl.Selections.Add(GridRangeInfo.Row(row));
                    }
                    m_RowHeaderContextMenuStrip.Show(m_GridCtrl.TableControl, e.Location);
                    break;
                case GridTableCellType.RecordFieldCell:
                case GridTableCellType.AlternateRecordFieldCell:
                    m_GridCtrl.TableControl.CurrentCell.MoveTo(row, col);
                    m_CellContextMenuStrip.Show(m_GridCtrl.TableControl, e.Location);
                    break;
            }
        }

        private void OnColumnHeaderContextMenuOpening(object sender, CancelEventArgs e)
        {
            bool custom = m_ContextColumn != null && CustomColumnManager.IsCustomFieldColumn(m_ContextColumn);
            m_ColumnManagerToolStripMenuItem.Enabled = CurrentProcedure != null;
            m_CustomColumnsToolStripMenuItem.Enabled = CurrentProcedure != null;
            m_InsertReportColumn.Enabled = CurrentProcedure != null;
            m_ModifyCustomColumn.Enabled = custom;
            m_DeleteCustomColumn.Enabled = custom;
            m_OptimizeColumnWidthsToolStripMenuItem.Enabled = m_GridCtrl.TableDescriptor.VisibleColumns.Count > 0;
        }

        private void OnColumnHeaderToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (sender == m_OptimizeColumnWidthsToolStripMenuItem)
            {
                OptimizeColumnWidth();
            }
            else if (sender == m_ColumnManagerToolStripMenuItem)
            {
                ShowColumnManager();
            }
        }

        /// <summary>Lets the user choose the columns shown (in the layout's order); the choice is kept in the layout.</summary>
        private void ShowColumnManager()
        {
            if (m_ColumnManagement == null || CurrentProcedure == null)
            {
                return;
            }
            using (var form = new Form { Text = m_ColumnManagerToolStripMenuItem.Text.Replace("&", string.Empty), FormBorderStyle = FormBorderStyle.SizableToolWindow, StartPosition = FormStartPosition.CenterParent, Size = new Size(300, 400), ShowInTaskbar = false })
            {
                var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                var ok = new Button { Text = Resources.Apply, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                foreach (ColumnInfo column in m_ColumnManagement.ColumnVisibilityManagement)
                {
                    list.Items.Add(column.HeaderText ?? column.OriginalName, column.Visible);
                }
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return;
                }
                for (int index = 0; index < list.Items.Count; index++)
                {
                    m_ColumnManagement.ColumnVisibilityManagement[index].Visible = list.GetItemChecked(index);
                }
            }
            SerializeColumnManagement(m_ColumnManagement, CurrentProcedure.SequenceDefinition.Layout);
            ReinitializeGrid();
            ExpandAllGroups(true);
        }

        /// <summary>
        /// Adds a report column: the user writes its report formula (the procedure's custom formulas may be used);
        /// the column is kept in the layout's column layout, which the sequences made from the eWorkflow take.
        /// </summary>
        private void OnInsertResultFormula(object sender, EventArgs e)
        {
            if (CurrentProcedure == null || m_ColumnManagement == null)
            {
                return;
            }
            using (var dialog = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.ReducedFormulaEditorDialog(
                       CurrentProcedure.SequenceDefinition as ICustomFormulaSource, null))
            {
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK || string.IsNullOrEmpty(dialog.Editor.InvariantFormula))
                {
                    return;
                }
                string id = "ReportColumn_" + Guid.NewGuid().ToString("N");
                string formula = dialog.Editor.InvariantFormula;
                m_ColumnManagement.ReportColumns.Add(new ReportColumn(id, formula));
                m_ColumnManagement.ColumnVisibilityManagement.Add(new ColumnInfo(formula, id, formula, true, 100, false, "Static", null, GridHorizontalAlignment.Right, true));
            }
            SerializeColumnManagement(m_ColumnManagement, CurrentProcedure.SequenceDefinition.Layout);
            ReinitializeGrid();
            ExpandAllGroups(true);
        }

        /// <summary>Adds the custom variables of injections the user chooses to the layout's samples (each a column).</summary>
        private void OnInsertCustomColumn(object sender, EventArgs e)
        {
            if (CurrentProcedure == null)
            {
                return;
            }
            ISequenceLayout layout = CurrentProcedure.SequenceDefinition.Layout;
            var context = new CustomVariablesContext
            {
                DataSource = CurrentProcedure.DataSource,
                CustomFieldType = CustomFieldContext.Injection,
                ContainerType = CustomFieldContext.Sequence,
                FilteredFields = layout.CustomFields
            };
            using (var wizard = new CustomVariablesWizard(context))
            {
                if (wizard.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return;
                }
                foreach (ICustomField customField in wizard.SelectedCustomFields)
                {
                    if (layout.CustomFields.Any(field => string.Equals(field.ShortName, customField.ShortName)))
                    {
                        MessageBox.Show(this, string.Format(Resources.AddCustomVariableFailed, customField.ShortName),
                            Resources.AddCustomVariableFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        layout.CustomFields.Add((ICustomField)customField.Clone());
                    }
                }
            }
            ReinitializeGrid();
            ExpandAllGroups(true);
        }

        /// <summary>The custom variable whose column the menu was opened on, with the layout's custom variables; null without one.</summary>
        private ICustomField GetContextCustomField(out ICustomFieldCollection customFields)
        {
            customFields = null;
            if (m_ContextColumn == null || CurrentProcedure == null)
            {
                return null;
            }
            customFields = CurrentProcedure.SequenceDefinition.Layout.CustomFields;
            return customFields.FirstOrDefault(field => field.MappingName == m_ContextColumn.Name) as ICustomField;
        }

        /// <summary>Renames the custom variable whose column the menu was opened on (its short name, which its column shows).</summary>
        private void OnEditCustomColumn(object sender, EventArgs e)
        {
            ICustomFieldCollection customFields;
            ICustomField customField = GetContextCustomField(out customFields);
            if (customField == null)
            {
                return;
            }
            using (var dialog = new ProcedureSampleDlg { Title = Resources.CustomVariableRename, OkButtonTitle = Resources.Apply, ProcedureSampleName = customField.ShortName })
            {
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return;
                }
                ParseResult renamed = customFields.Rename(customField, dialog.ProcedureSampleName, customField.LongName);
                if (!renamed.Success)
                {
                    MessageBox.Show(this, renamed.Message, Resources.CustomVariableRename, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            ReinitializeGrid();
            ExpandAllGroups(true);
        }

        /// <summary>Removes the custom variable whose column the menu was opened on from the layout's samples, after asking.</summary>
        private void OnDeleteCustomColumn(object sender, EventArgs e)
        {
            ICustomFieldCollection customFields;
            ICustomField customField = GetContextCustomField(out customFields);
            if (customField == null)
            {
                return;
            }
            if (MessageBox.Show(this, string.Format(Resources.DeleteConfirmationFormat, customField.ShortName), m_DeleteCustomColumn.Text.Replace("&", string.Empty),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            customFields.Remove(customField.MappingName);
            ReinitializeGrid();
            ExpandAllGroups(true);
        }

        private void OnCellContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            m_FillDownToolStripMenuItem.Enabled = CanFillDown();
            m_CellCopyToolStripMenuItem.Enabled = CanCellCopy();
            m_CellPasteToolStripMenuItem.Enabled = CanCellPaste();
            m_CellInsertNewToolStripMenuItem.Enabled = CanRowInsert();
        }

        private void OnCellContextToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (sender == m_FillDownToolStripMenuItem)
            {
                FillColumn();
            }
            else if (sender == m_CellCopyToolStripMenuItem)
            {
                Clipboard.SetDataObject(ClipboardCopy(false), true);
            }
            else if (sender == m_CellPasteToolStripMenuItem)
            {
                ClipboardPaste();
                SetUpGroups(CurrentProcedure.SequenceDefinition.Layout.Samples, CurrentProcedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets);
                UpdatePreview();
            }
            else if (sender == m_CellInsertNewToolStripMenuItem)
            {
                InsertRow();
                SetUpGroups(CurrentProcedure.SequenceDefinition.Layout.Samples, CurrentProcedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets);
                UpdatePreview();
            }
        }

        private void OnRowContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            m_RowCopyToolStripMenuItem.Enabled = CanRowCopy();
            m_RowCutToolStripMenuItem.Enabled = CanRowDelete();
            m_RowPasteToolStripMenuItem.Enabled = CanCellPaste();
            m_RowDeleteToolStripMenuItem.Enabled = CanRowDelete();
            m_RowInsertToolStripMenuItem.Enabled = CanRowInsert();
        }

        private void OnRowContextToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (sender == m_RowCopyToolStripMenuItem)
            {
                Clipboard.SetDataObject(ClipboardCopy(false), true);
            }
            else if (sender == m_RowCutToolStripMenuItem)
            {
                Clipboard.SetDataObject(ClipboardCopy(true), true);
                SetUpGroups(CurrentProcedure.SequenceDefinition.Layout.Samples, CurrentProcedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets);
                UpdatePreview();
            }
            else if (sender == m_RowPasteToolStripMenuItem)
            {
                ClipboardPaste();
                SetUpGroups(CurrentProcedure.SequenceDefinition.Layout.Samples, CurrentProcedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets);
                UpdatePreview();
            }
            else if (sender == m_RowDeleteToolStripMenuItem)
            {
                RowDelete();
            }
            else if (sender == m_RowInsertToolStripMenuItem)
            {
                InsertRow();
                SetUpGroups(CurrentProcedure.SequenceDefinition.Layout.Samples, CurrentProcedure.SequenceDefinition.Layout.NumberOfAlternatingBrackets);
                UpdatePreview();
            }
        }

        #endregion
    }
}
