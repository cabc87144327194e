/*
 * Edits a BindingList of MassRange objects in a Syncfusion grouping grid with two columns, lower
 * and upper mass in m/z. Assigning MassRanges binds the list and builds the columns the first time
 * a list is set. After that, grid events and the buttons drive all edits: clicking the AddNew row
 * appends a copy of the last range, Insert copies the current or default range, and Delete removes
 * the current row. Each structural list change comes back through
 * OnGridSourceListChangedCompleted, which moves the current cell and recomputes the button states
 * in UpdateButtons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
    /// <summary>
    /// This user control is used to setup and edit the mass ranges of an extracted ms channel.
    /// </summary>
    public partial class MassRangesEditor : UserControl
    {
        /// <summary>
        /// The MassRanges to display and edit with this user control.
        /// </summary>
        private BindingList<MassRange> m_MassRanges;

        /// <summary>
        /// Number of decimals shown for masses, kept non-negative by the MassPrecision setter;
        /// m_MassFormatter holds the matching standard .NET format, e.g. precision 3 gives "N3",
        /// which shows 1234.5 as "1,234.500" under en-US culture.
        /// </summary>
        private int m_MassPrecision;
        private string m_MassFormatter;

        /// <summary>
        /// Creates a new instance of this user control.
        /// </summary>
        public MassRangesEditor()
        {
            // Must run first, since the following lines already use m_GridMassRanges.
            InitializeComponent();

            // Avoid caching of record values that we derive from rows of bound mass ranges elements.
            m_GridMassRanges.CacheRecordValues = false;

            // Use one decimal by default.
            MassPrecision = 1;
        }

        #region Control overrides and cell styles
        /// <summary>
        /// Keeps the two mass columns splitting the grid's width whenever the control is resized.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);

            SetOptimumColumnWidth();
        }

        /// <summary>
        /// While a cell is being edited, Escape cancels the edit and returns true, so no later key
        /// handling sees the key; otherwise normal processing applies.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (m_GridMassRanges.TableControl.CurrentCell.IsEditing && keyData == Keys.Escape)
            {
                m_GridMassRanges.TableControl.CurrentCell.CancelEdit();
                return true;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);

        }

        /// <summary>
        /// Styles cells only once a list is bound. The AddNew caption becomes a static,
        /// right-aligned, blue-on-AliceBlue cell whose text is drawn separately in
        /// OnGridTableControlDrawCell.
        /// </summary>
        void OnGridQueryCellStyleInfo(object sender, Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventArgs e)
        {
            if (MassRanges != null)
            {
                switch (e.TableCellIdentity.TableCellType)
                {
                    case Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellType.AnyRecordFieldCell:
                    case Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellType.AnyRecordFieldHeaderCell:
                        CustomizeRecordFieldStyle(e.Style);
                        break;

                    case Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellType.AddNewRecordCaptionCell:
                        e.Style.CellType = GridCellTypeName.Static;
                        e.Style.HorizontalAlignment = GridHorizontalAlignment.Right;
                        e.Style.VerticalAlignment = GridVerticalAlignment.Middle;
                        e.Style.BackColor = Color.AliceBlue;
                        e.Style.TextColor = Color.Blue;
                        break;
                }
            }
        }

        private void CustomizeRecordFieldStyle(GridTableCellStyleInfo style)
        {
        }
        #endregion
        #region Syncfusion event functions

        /// <summary>
        /// The current record decides whether Insert and Delete are enabled, so the buttons are
        /// recomputed on every move.
        /// </summary>
        void OnGridTableControlCurrentCellMoved(object sender, GridTableControlCurrentCellMovedEventArgs e)
        {
            // Disable/Enable Add and Delete buttons.
            UpdateButtons();
        }

        void OnGridTableControlCurrentCellValidateString(object sender, GridTableControlCurrentCellValidateStringEventArgs e)
        {
            // This allows us to check the entered value before applying it to the data source.
            double result;
            // Text that Double.TryParse rejects under the current culture, such as "abc" or an
            // empty cell, cancels validation, so the value never reaches the bound MassRange.
            e.Inner.Cancel = !Double.TryParse(e.Inner.Text, out result);
        }

        void OnGridQueryCoveredRange(object sender, GridTableQueryCoveredRangeEventArgs e)
        {
            // Cover all cells of the AddNew row except the row header,
            // so the message will be displayed in one cell instead.
            if (e.ColIndex > 0 && e.Table.DisplayElements[e.RowIndex].Kind == DisplayElementKind.AddNewRecord)
            {
                // FromTlhw takes top, left, height and width: one row starting at column 1 and as
                // wide as the visible columns, so with two mass columns it covers columns 1 and 2;
                // column 0, the row header, is excluded by the ColIndex check above.
                e.Range = GridRangeInfo.FromTlhw(e.RowIndex, 1, 1, m_GridMassRanges.TableDescriptor.VisibleColumns.Count);
                e.Handled = true;
            }
        }

        void OnGridSourceListChangedCompleted(object sender, TableListChangedEventArgs e)
        {
            // Only structural changes are handled; ItemChanged from editing a value is ignored, so
            // typing does not move the current cell.
            if (e.ListChangedType == ListChangedType.ItemAdded ||
                e.ListChangedType == ListChangedType.ItemDeleted ||
                e.ListChangedType == ListChangedType.ItemMoved ||
                e.ListChangedType == ListChangedType.Reset)
            {
                // For Reset the index is -1, so only the buttons are updated. After deleting the
                // last of three items NewIndex is 2 while Count is 2, so no record is selected
                // either.
                if (e.NewIndex >= 0 && e.NewIndex < e.Table.UnsortedRecords.Count)
                {
                    // Old selections and the old current record are cleared first, so only the
                    // changed record ends up highlighted.
                    m_GridMassRanges.TableControl.Selections.Clear();
                    m_GridMassRanges.Table.ResetCurrentRecord();

                    var record = e.Table.UnsortedRecords[e.NewIndex];
                    record.SetCurrent();

                    var rowIndex = record.GetRecordDisplayElement().GetRowIndex();
                    // The column that is already current is kept; without one, the first data
                    // column is used, because column 0 is the row header.
                    var colIndex = m_GridMassRanges.TableControl.CurrentCell.HasCurrentCell ? m_GridMassRanges.TableControl.CurrentCell.ColIndex : 1;
                    m_GridMassRanges.TableControl.CurrentCell.MoveTo(rowIndex, colIndex, GridSetCurrentCellOptions.SetFocus);
                }

                UpdateButtons();
            }
        }

        /// <summary>
        /// A click on a data column of the AddNew row appends a copy of the last range; Cancel
        /// stops the grid's own handling of that click.
        /// </summary>
        void OnGridTableControlCellClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // Add a new mass range if the AddNew row is clicked by the user.
            if (e.Inner.ColIndex > 0 && e.TableControl.Table.DisplayElements[e.Inner.RowIndex].Kind == DisplayElementKind.AddNewRecord)
            {
                AddMassRange();
                e.Inner.Cancel = true;
            }
        }

        void OnGridTableControlCurrentCellAcceptedChanges(object sender, GridTableControlCancelEventArgs e)
        {
        }

        void OnGridTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
        {
            // Only unmodified Return or Tab during an edit is intercepted; shifted or other keys
            // keep the grid's default behaviour.
            if (e.TableControl.CurrentCell.IsEditing && e.Inner.Modifiers == Keys.None)
            {
                if (e.Inner.KeyCode == Keys.Return || e.Inner.KeyCode == Keys.Tab)
                {
                    // Consume Return or Tab key.
                    e.Inner.Handled = true;

                    // Committing may throw. The exception is then attached to the cell, the cell
                    // is redrawn and editing resumes, so the user can correct the value instead of
                    // leaving the cell.
                    try
                    {
                        e.TableControl.CurrentCell.EndEdit();
                    }
                    catch (Exception ex)
                    {
                        e.TableControl.CurrentCell.Exception = ex;
                        e.TableControl.CurrentCell.Refresh();
                        e.TableControl.CurrentCell.BeginEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Paints the AddNew caption itself: first the background through the cell's renderer, then
        /// a prompt text across all data columns.
        /// </summary>
        void OnGridTableControlDrawCell(object sender, GridTableControlDrawCellEventArgs e)
        {
            // Draw text in the AddNew caption cell.
            var style = e.Inner.Style as GridTableCellStyleInfo;

            if (style != null && style.TableCellIdentity != null)
            {
                if (style.TableCellIdentity.TableCellType == GridTableCellType.AddNewRecordCaptionCell)
                {
                    // Draw background color.
                    e.Inner.Renderer.Draw(e.Inner.Graphics, e.Inner.Bounds, e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style);

                    // Use the total column width for the text area.
                    int width = m_GridMassRanges.TableDescriptor.VisibleColumns.TotalWidth;

                    // The text starts after the row header and is as wide as the columns, or as
                    // the rest of the grid if that is narrower. Example: a 300-pixel grid with 260
                    // pixels of columns gives width 260; a 200-pixel grid with X at 20 gives 180.
                    Rectangle rect = e.Inner.Bounds;
                    if (rect.X - m_GridMassRanges.TableOptions.RowHeaderWidth < 0)
                        rect.X = m_GridMassRanges.TableOptions.RowHeaderWidth;
                    if ((m_GridMassRanges.Width > width))
                        rect.Width = width;
                    else
                        rect.Width = m_GridMassRanges.Width - rect.X;
                    GridStaticCellRenderer.DrawText(e.Inner.Graphics, "Click here to add new mass range", style.Font.GdipFont, rect, style, style.TextColor, e.TableControl.RightToLeft == RightToLeft.Yes);

                    // Cancel keeps the grid's default painting from drawing over the text.
                    e.Inner.Cancel = true;
                }
            }
        }
        void OnTableControlCurrentCellErrorMessage(object sender, GridTableControlCurrentCellErrorMessageEventArgs e)
        {
            // Block Syncfusion from showing an error message box.
            e.Inner.Cancel = true;
        }

        #endregion
        #region Syncfusion methodes for grid control
        /// <summary>
        /// Produces headers such as "Lower Mass (m/z)". The number format is read from
        /// m_MassFormatter at creation, so later MassPrecision changes do not affect existing
        /// columns; the width of 140 is overwritten by SetOptimumColumnWidth.
        /// </summary>
        private GridColumnDescriptor CreateColumn(string mappingName, string headerText, string unit)
        {
            GridColumnDescriptor desc = new GridColumnDescriptor();
            desc.HeaderText = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1})", headerText, unit);
            desc.MappingName = mappingName;
            desc.Width = 140;
            desc.Appearance.AnyRecordFieldCell.Format = m_MassFormatter;
            desc.Appearance.AnyRecordFieldCell.HorizontalAlignment =  GridHorizontalAlignment.Center;
            
            return desc;
        }
        /// <summary>
        /// When true, UpdateButtons always enables both buttons and Insert works without a current
        /// record.
        /// </summary>
        public bool IsUsedInPropertyPage { get; set; }
        private void UpdateButtons()
        {
            UpdateButtons(true);
        }

        /// <summary>
        /// With integrated false both buttons are off unless IsUsedInPropertyPage is set. Otherwise
        /// both need a current MassRange record and more than one range: with one range both are
        /// disabled, with two both are enabled.
        /// </summary>
        private void UpdateButtons(bool integrated)
        {
            bool allowDeleting = false;
            bool allowInserting = false;
            if (integrated)
			{
                if(MassRanges != null && MassRanges.Count > 0)
                {
                    if (m_GridMassRanges.Table.CurrentRecord != null)
                    {
                        MassRange range = m_GridMassRanges.Table.CurrentRecord.GetData() as MassRange;
                        if (range != null)
                        {
                            allowDeleting = (MassRanges.Count > 1);
                            allowInserting = (MassRanges.Count > 1);

                        }
                    }
                }
			}
            allowDeleting |= this.IsUsedInPropertyPage;
            allowInserting|= this.IsUsedInPropertyPage;

            // Enabled is assigned only when it differs, so unchanged states trigger no
            // EnabledChanged.
            if (m_ButtonDelete.Enabled != allowDeleting)
                m_ButtonDelete.Enabled = allowDeleting;

            if (m_ButtonInsert.Enabled != allowInserting)
                m_ButtonInsert.Enabled = allowInserting;
        }

        #endregion
        #region Syncfusion Grid properties
        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public BindingList<MassRange> MassRanges
        {
            get
            {
                return m_MassRanges;
            }
            set
            {
                // Re-assigning the same list does nothing; assigning null only clears the field
                // and leaves the grid's data source as it is.
                if (!ReferenceEquals(value, m_MassRanges))
                {
                    m_MassRanges = value;

                    if (m_MassRanges != null)
                    {
                        // Columns are built only once, for the first non-null list.
                        if (m_GridMassRanges.TableDescriptor.Columns.Count == 0)
                            SetupMassRangeGrid();

                        m_GridMassRanges.DataSource = m_MassRanges;
                        m_GridMassRanges.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Range copied by Insert when no record is current, as in property page use.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public MassRange DefaultMassBunchRange
        {
            get;
            set;
        }

        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int MassPrecision
        {
            get
            {
                return m_MassPrecision;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("MassPrecision", "Must not be a negative number.");

                // The format string is rebuilt only when the precision actually changes.
                if (m_MassPrecision != value)
                {
                    m_MassPrecision = value;

                    m_MassFormatter = "N" + m_MassPrecision.ToString();

                }
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            // A disabled control shows a light grey grid instead of the window colour.
            m_GridMassRanges.BackColor = this.Enabled ? SystemColors.Window : Color.FromArgb(236, 234, 232);
        }

        /// <summary>
        /// The record's source index maps it back into MassRanges; an index outside the list yields
        /// 0 instead of an exception. GetHighMass reads the upper bound the same way.
        /// </summary>
        private double GetLowMass(Record record)
        {
            int index = record.GetSourceIndex();
            if (index < 0 || index >= MassRanges.Count)
                return 0;
            return MassRanges[index].Low;
        }

        private double GetHighMass(Record record)
        {
            int index = record.GetSourceIndex();
            if (index < 0 || index >= MassRanges.Count)
                return 0;
            return MassRanges[index].High;
        }

        /// <summary>
        /// Removes the list item behind the current row; the ItemDeleted notification then moves
        /// the current cell in OnGridSourceListChangedCompleted.
        /// </summary>
        private void OnDeleteInterval(object sender, EventArgs e)
        {
            if (MassRanges != null)
            {
                if (m_GridMassRanges.Table.CurrentRecord != null && m_GridMassRanges.Table.CurrentRecord.Kind != DisplayElementKind.AddNewRecord)
                {
                    var index = m_GridMassRanges.Table.CurrentRecord.GetSourceIndex();
                    MassRanges.RemoveAt(index);

                    RefreshViews();
                }
            }
        }

        private void OnInsertMassRange(object sender, EventArgs e)
        {
            // A record counts as current only when it maps to an item of the source list, i.e. its
            // source index is not -1.
            bool hasCurrentRecord = m_GridMassRanges.Table.CurrentRecord != null && m_GridMassRanges.Table.CurrentRecord.GetSourceIndex() != -1;

            if (MassRanges != null)
            {
                if (this.IsUsedInPropertyPage || (hasCurrentRecord && m_GridMassRanges.Table.CurrentRecord.Kind != DisplayElementKind.AddNewRecord))
                {
                    // The copy goes before the current row: with index 2 current, a copy of
                    // MassRanges[2] is inserted at 2 and the original moves to 3. Without a
                    // current record the default range is copied to position 0.
                    int rowIndex = hasCurrentRecord ? m_GridMassRanges.Table.CurrentRecord.GetSourceIndex() : 0;
                    var selectedRange = hasCurrentRecord ? MassRanges[rowIndex] : this.DefaultMassBunchRange;

                    MassRanges.Insert(rowIndex, new MassRange(selectedRange));
                    RefreshViews();
                }
            }
        }

        private void AddMassRange()
        {
            if (MassRanges != null)
            {
                // The new row copies the last range; an empty list gives null here, so nothing is
                // added.
                var selectedRange = MassRanges.LastOrDefault();
                if(selectedRange != null)
                {
                    MassRange range = new MassRange(selectedRange);
                    MassRanges.Add(range);

                    RefreshViews();
                }
            }
        }

        private void RefreshViews()
        {
            // TableDirty makes the grid rebuild from the source list, Update repaints it, and
            // Select gives the table focus back.
            m_GridMassRanges.Table.TableDirty = true;
            m_GridMassRanges.Update();
            m_GridMassRanges.TableControl.Select();
        }

        private void SetupMassRangeGrid()
        {
            // Name your columns by creating GridColumnDecriptors and adding them to the grid's columns collection.
            m_GridMassRanges.TableDescriptor.Columns.Add(CreateColumn(MsMassRange.PropertyNames.Low, "Lower Mass", "m/z"));
            // Columns bind to the MsMassRange property names for the lower and upper bounds, then
            // share the width.
            m_GridMassRanges.TableDescriptor.Columns.Add(CreateColumn(MsMassRange.PropertyNames.High, "Upper Mass", "m/z"));

            SetOptimumColumnWidth();
        }

        private void UpdateMassRanges(System.ComponentModel.BindingList<IMsMassRange> list)
        {
        }

        /// <summary>
        /// Update UI
        /// </summary>
        /// <param name="signalExtraction"></param>
        public void UpdateControls(IMsSignalExtraction signalExtraction)
        {
            if (signalExtraction == null)
                throw new ArgumentNullException("signalExtraction");

            // Only a MultiMass trace type lets the current record decide the button states; for
            // any other type both are off unless IsUsedInPropertyPage is set.
            UpdateButtons(signalExtraction.TraceType == MSTraceType.MultiMass);

            UpdateMassRanges(signalExtraction.MassRanges);
            RefreshViews();
        }

        private void SetOptimumColumnWidth()
        {
            // Width minus the row header and a 20-pixel margin, split evenly with integer
            // division: a 300-pixel grid with a 20-pixel header gives (300 - 20 - 20) / 2 = 130
            // per column.
            int nWidth = m_GridMassRanges.Width - m_GridMassRanges.TableOptions.RowHeaderWidth - 20;
            foreach (GridColumnDescriptor desc in m_GridMassRanges.TableDescriptor.Columns)
            {
                desc.Width = nWidth / 2;
            }
        }
        #endregion

    }
}
