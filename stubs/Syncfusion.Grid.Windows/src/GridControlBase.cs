// Stand-in for the view of the Syncfusion grid (Syncfusion.Grid.Windows: GridControlBase, its current cell
// GridCurrentCell, and GridControl, the grid that holds its own data). The view draws the cells its model
// describes (header rows and columns stay in place, the rest scrolls), with each cell type's renderer;
// it tells clicks, double clicks and drawing through events, keeps a current cell that the keys move and
// that is edited in place, selects rows or cells by mouse, and lets the header's column borders be dragged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    /// <summary>The cell of a view that has the focus and is edited.</summary>
    public class GridCurrentCell
    {
        private readonly GridControlBase m_Grid;

        internal GridCurrentCell(GridControlBase grid)
        {
            m_Grid = grid;
            RowIndex = -1;
            ColIndex = -1;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public bool IsActive
        {
            get { return RowIndex >= 0 && ColIndex >= 0; }
        }

        public bool HasCurrentCell
        {
            get { return IsActive; }
        }

        public bool IsEditing { get; private set; }

        /// <summary>Whether the cell is the current cell.</summary>
        public bool HasCurrentCellAt(int rowIndex, int colIndex)
        {
            return IsActive && RowIndex == rowIndex && ColIndex == colIndex;
        }

        public bool IsModified { get; set; }

        /// <summary>The error of the last failed save of the current cell, and its message.</summary>
        public Exception Exception { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>Whether a refused edit is told in a message box (else only through the error event).</summary>
        public bool ShowErrorMessageBox { get; set; }

        public bool ShowErrorIcon { get; set; }

        public void Invalidate()
        {
            m_Grid.Invalidate();
        }

        public GridRangeInfo RangeInfo
        {
            get { return IsActive ? GridRangeInfo.Cell(RowIndex, ColIndex) : GridRangeInfo.Empty; }
        }

        public GridCellRendererBase Renderer
        {
            get { return IsActive ? m_Grid.GetCellRenderer(RowIndex, ColIndex) : null; }
        }

        public GridCellModelBase Model
        {
            get { return IsActive ? m_Grid.Model.CellModels[m_Grid.Model.GetCellInfo(RowIndex, ColIndex).CellType] : null; }
        }

        public void Activate(int rowIndex, int colIndex)
        {
            MoveTo(rowIndex, colIndex);
        }

        /// <summary>Makes the cell current with the given options (SetFocus also focuses the grid).</summary>
        public void Activate(int rowIndex, int colIndex, GridSetCurrentCellOptions options)
        {
            MoveTo(rowIndex, colIndex, options);
        }

        /// <summary>Whether the current cell's list is dropped down.</summary>
        public bool IsDroppedDown
        {
            get
            {
                var comboBox = Renderer as GridComboBoxCellRenderer;
                return comboBox != null && comboBox.IsDroppedDown;
            }
        }

        /// <summary>Closes the current cell's list, where it is dropped down.</summary>
        public void CloseDropDown(PopupCloseType reason)
        {
            var comboBox = Renderer as GridComboBoxCellRenderer;
            if (comboBox != null && comboBox.ListBoxPart != null && comboBox.IsDroppedDown)
            {
                comboBox.ListBoxPart.DroppedDown = false;
            }
        }

        public bool MoveTo(int rowIndex, int colIndex)
        {
            return MoveTo(rowIndex, colIndex, GridSetCurrentCellOptions.None);
        }

        public bool MoveTo(int rowIndex, int colIndex, GridSetCurrentCellOptions options)
        {
            return MoveTo(rowIndex, colIndex, options, false);
        }

        /// <summary>Makes the range's top left cell current.</summary>
        public bool MoveTo(GridRangeInfo range, GridSetCurrentCellOptions options)
        {
            return MoveTo(range.Top, range.Left, options, false);
        }

        /// <summary>Makes the cell current, after the edit of the old one is saved and its renderer allows the move.</summary>
        public bool MoveTo(int rowIndex, int colIndex, GridSetCurrentCellOptions options, bool selectRange)
        {
            if (rowIndex < 0 || colIndex < 0 || rowIndex > m_Grid.Model.RowCount || colIndex > m_Grid.Model.ColCount)
            {
                return false;
            }
            if (rowIndex == RowIndex && colIndex == ColIndex)
            {
                return true;
            }
            if (IsActive)
            {
                GridCellRendererBase renderer = Renderer;
                if (renderer != null && !renderer.AllowCurrentCellChange())
                {
                    return false;
                }
                if (!EndEdit())
                {
                    return false;
                }
            }
            if (!m_Grid.RaiseCurrentCellMoving(rowIndex, colIndex))
            {
                return false;
            }
            if (IsActive)
            {
                m_Grid.GetCellRenderer(RowIndex, ColIndex).OnDeactived(RowIndex, ColIndex);
            }
            RowIndex = rowIndex;
            ColIndex = colIndex;
            m_Grid.GetCellRenderer(rowIndex, colIndex).OnInitialize(rowIndex, colIndex);
            m_Grid.ScrollCellInView(GridRangeInfo.Cell(rowIndex, colIndex));
            if ((options & GridSetCurrentCellOptions.SetFocus) != 0 && m_Grid.CanFocus)
            {
                m_Grid.Focus();
            }
            m_Grid.Invalidate();
            m_Grid.RaiseCurrentCellActivated();
            GridCellRendererBase activated = Renderer;
            if (activated != null)
            {
                activated.RaiseActivated();
            }
            m_Grid.RaiseCurrentCellMoved(rowIndex, colIndex);
            return true;
        }

        public bool MoveLeft()
        {
            return IsActive && ColIndex > 0 && MoveTo(RowIndex, ColIndex - 1);
        }

        public bool MoveRight()
        {
            return IsActive && ColIndex < m_Grid.Model.ColCount && MoveTo(RowIndex, ColIndex + 1);
        }

        public bool MoveUp()
        {
            return IsActive && RowIndex > 0 && MoveTo(RowIndex - 1, ColIndex);
        }

        public bool MoveDown()
        {
            return IsActive && RowIndex < m_Grid.Model.RowCount && MoveTo(RowIndex + 1, ColIndex);
        }

        public void Deactivate(bool discardChanges)
        {
            if (discardChanges)
            {
                CancelEdit();
            }
            else
            {
                EndEdit();
            }
            int rowIndex = RowIndex;
            int colIndex = ColIndex;
            if (IsActive)
            {
                m_Grid.GetCellRenderer(RowIndex, ColIndex).OnDeactived(RowIndex, ColIndex);
            }
            RowIndex = -1;
            ColIndex = -1;
            m_Grid.Invalidate();
            if (rowIndex >= 0 && colIndex >= 0)
            {
                m_Grid.RaiseCurrentCellDeactivated(new GridCurrentCellDeactivatedEventArgs(rowIndex, colIndex));
            }
        }

        /// <summary>Starts editing the current cell (its editor takes the focus either way here).</summary>
        public bool BeginEdit(bool focusCellControl)
        {
            return BeginEdit();
        }

        /// <summary>Starts editing the current cell, where its renderer allows it.</summary>
        public bool BeginEdit()
        {
            if (!IsActive || IsEditing)
            {
                return IsEditing;
            }
            GridCellRendererBase renderer = Renderer;
            if (m_Grid.RaiseCurrentCellStartEditing())
            {
                return false;
            }
            IsEditing = true;
            if (!renderer.StartEditing())
            {
                IsEditing = false;
            }
            return IsEditing;
        }

        /// <summary>Ends the edit and saves what was entered (true when nothing stopped it).</summary>
        public bool EndEdit()
        {
            if (!IsEditing)
            {
                return true;
            }
            GridCellRendererBase renderer = Renderer;
            renderer.HideEditor();
            bool saved = false;
            if (IsModified && m_Grid.RaiseCurrentCellValidateString(renderer.ControlText) && m_Grid.RaiseCurrentCellValidating())
            {
                try
                {
                    saved = renderer.SaveChanges();
                }
                catch (Exception exception)
                {
                    m_Grid.RaiseCurrentCellErrorMessage(exception, renderer.ControlText);
                }
            }
            IsEditing = false;
            IsModified = false;
            m_Grid.Invalidate();
            if (saved)
            {
                renderer.Model.OnActiveTextChanged(new GridCellEventArgs(RowIndex, ColIndex));
                m_Grid.RaiseCurrentCellAcceptedChanges();
            }
            m_Grid.RaiseCurrentCellEditingComplete();
            return true;
        }

        public bool ConfirmChanges()
        {
            return EndEdit();
        }

        /// <summary>Whether the cell's last validation passed (no error is set on it).</summary>
        public bool IsValid
        {
            get { return string.IsNullOrEmpty(ErrorMessage); }
        }

        /// <summary>Validates the text being edited (the grid's validation events); an error they set stays in ErrorMessage.</summary>
        public bool Validate()
        {
            if (!IsEditing)
            {
                return IsValid;
            }
            string text = Renderer.ControlText;
            GridCellValidateValueInfo rule = m_Grid.Model[RowIndex, ColIndex].ValidateValue;
            if (!rule.IsValid(text))
            {
                ErrorMessage = string.IsNullOrEmpty(rule.ErrorMessage) ? text : rule.ErrorMessage;
                return false;
            }
            if (!m_Grid.RaiseCurrentCellValidateString(text) || !m_Grid.RaiseCurrentCellValidating())
            {
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = text;
                }
                return false;
            }
            return IsValid;
        }

        /// <summary>Marks the cell as not valid, with the text that says why.</summary>
        public void SetError(string text)
        {
            ErrorMessage = text;
            m_Grid.Invalidate();
        }

        public void ResetError()
        {
            ErrorMessage = null;
            Exception = null;
            m_Grid.Invalidate();
        }

        /// <summary>Shows the text to the user as a warning about the cell.</summary>
        public void DisplayWarningText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                MessageBox.Show(m_Grid.FindForm(), text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public void CancelEdit()
        {
            if (IsEditing)
            {
                IsModified = false;
                Renderer.HideEditor();
                IsEditing = false;
                m_Grid.Invalidate();
                m_Grid.RaiseCurrentCellRejectedChanges();
            }
        }

        /// <summary>Asks whether the current cell may change (here always).</summary>
        public bool NotifyChanging()
        {
            return true;
        }

        /// <summary>Tells that the current cell's value changed (it is marked modified).</summary>
        public void NotifyChanged()
        {
            IsModified = true;
            Invalidate();
        }

        /// <summary>Moves the cell to the top left cell of the covered range it lies in (cells are not covered here: it stays).</summary>
        public void AdjustRowColIfCoveredCell(ref int rowIndex, ref int colIndex)
        {
        }

        public void Refresh()
        {
            m_Grid.Invalidate();
        }

        internal void Reset()
        {
            CancelEdit();
            RowIndex = -1;
            ColIndex = -1;
        }
    }

    public class GridControlBase : Control, ISupportInitialize
    {
        private readonly Dictionary<GridCellModelBase, GridCellRendererBase> m_Renderers = new Dictionary<GridCellModelBase, GridCellRendererBase>();
        private readonly VScrollBar m_VScroll = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private readonly HScrollBar m_HScroll = new HScrollBar { Dock = DockStyle.Bottom, Visible = false };
        private GridModel m_Model;
        private int m_TopRowIndex;
        private int m_LeftColIndex;
        private int m_ResizeCol = -1;
        private int m_ResizeStartX;
        private int m_ResizeStartWidth;
        private int m_UpdateCount;
        private int m_ToolTipRow = -1;

        /// <summary>Whether the mouse is over the cell (the cell it last entered).</summary>
        internal bool IsMouseOverCell(int rowIndex, int colIndex)
        {
            return m_ToolTipRow == rowIndex && m_ToolTipCol == colIndex;
        }

        /// <summary>Whether a mouse button went down in the cell and is not yet up.</summary>
        internal bool IsMouseDownInCell(int rowIndex, int colIndex)
        {
            return m_MouseDownRow == rowIndex && m_MouseDownCol == colIndex;
        }
        private int m_ToolTipCol = -1;
        private int m_MouseDownRow = -1;
        private int m_MouseDownCol = -1;

        public GridControlBase()
            : this(new GridModel())
        {
        }

        public GridControlBase(GridModel model)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                     | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            CurrentCell = new GridCurrentCell(this);
            CellToolTip = new ToolTip();
            BackColor = SystemColors.Window;
            Controls.Add(m_VScroll);
            Controls.Add(m_HScroll);
            m_VScroll.Scroll += (sender, e) => { m_TopRowIndex = FirstScrollableRow + m_VScroll.Value; Invalidate(); };
            m_HScroll.Scroll += (sender, e) =>
            {
                int leftColIndex = FirstScrollableCol + m_HScroll.Value;
                if (leftColIndex != m_LeftColIndex && !RaiseLeftColChanging(leftColIndex))
                {
                    m_HScroll.Value = Math.Max(0, m_LeftColIndex - FirstScrollableCol);
                    return;
                }
                m_LeftColIndex = leftColIndex;
                Invalidate();
                HorizontalScroll?.Invoke(this, e);
            };
            Model = model;
            int dragTopRow = 0;
            var dragScroll = new IntelliMouseDragScroll(this);
            MouseDown += (sender, e) => dragTopRow = m_TopRowIndex;
            dragScroll.DragScroll += (sender, e) => TopRowIndex = dragTopRow + e.Dy / Math.Max(1, Model.RowHeights.DefaultSize);
        }

        public event GridCellClickEventHandler CellClick;

        /// <summary>The control a cell is edited in (a control the grid holds, not its scroll bars) got the focus.</summary>
        public event ControlEventHandler CurrentCellControlGotFocus;

        /// <summary>The control a cell is edited in lost the focus.</summary>
        public event ControlEventHandler CurrentCellControlLostFocus;

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != m_VScroll && e.Control != m_HScroll)
            {
                e.Control.GotFocus += (sender, args) => OnCurrentCellControlGotFocus(new ControlEventArgs((Control)sender));
                e.Control.LostFocus += (sender, args) => OnCurrentCellControlLostFocus(new ControlEventArgs((Control)sender));
            }
        }

        protected virtual void OnCurrentCellControlGotFocus(ControlEventArgs e)
        {
            CurrentCellControlGotFocus?.Invoke(this, e);
        }

        protected virtual void OnCurrentCellControlLostFocus(ControlEventArgs e)
        {
            CurrentCellControlLostFocus?.Invoke(this, e);
        }

        /// <summary>The part of the grid's client area where cells show (without the shown scroll bars).</summary>
        public Rectangle GetVisibleBounds()
        {
            Rectangle bounds = ClientRectangle;
            if (m_VScroll.Visible)
            {
                bounds.Width -= m_VScroll.Width;
            }
            if (m_HScroll.Visible)
            {
                bounds.Height -= m_HScroll.Height;
            }
            return bounds;
        }

        public event GridCellClickEventHandler CellDoubleClick;

        public event GridCellMouseEventHandler CellMouseDown;

        public event GridCellPushButtonClickEventHandler PushButtonClick;

        public event GridDrawCellEventHandler DrawCell;

        public event GridDrawCellDisplayTextEventHandler DrawCellDisplayText;

        public event GridResizingColumnsEventHandler ResizingColumns;

        public event GridCurrentCellMovedEventHandler CurrentCellMoved;

        public event GridCurrentCellMovingEventHandler CurrentCellMoving;

        /// <summary>Raised before the current cell starts editing; cancelling it keeps the cell from editing.</summary>
        public event CancelEventHandler CurrentCellStartEditing;

        /// <summary>Raised when the current cell stopped being current (it was deactivated).</summary>
        public event EventHandler<GridCurrentCellDeactivatedEventArgs> CurrentCellDeactivated;

        internal void RaiseCurrentCellDeactivated(GridCurrentCellDeactivatedEventArgs e)
        {
            OnCurrentCellDeactivated(e);
        }

        protected virtual void OnCurrentCellDeactivated(GridCurrentCellDeactivatedEventArgs e)
        {
            CurrentCellDeactivated?.Invoke(this, e);
        }

        /// <summary>Raises <see cref="CurrentCellStartEditing"/>; true when a handler cancelled it.</summary>
        internal bool RaiseCurrentCellStartEditing()
        {
            var e = new CancelEventArgs();
            CurrentCellStartEditing?.Invoke(this, e);
            return e.Cancel;
        }

        public event CancelEventHandler CurrentCellValidating;

        public event EventHandler CurrentCellAcceptedChanges;

        public event GridCurrentCellValidateStringEventHandler CurrentCellValidateString;

        public event GridCurrentCellErrorMessageEventHandler CurrentCellErrorMessage;

        public event GridCurrentCellActivatingEventHandler CurrentCellActivating;

        public event KeyEventHandler CurrentCellKeyDown;

        public event EventHandler CurrentCellEditingComplete;

        public event GridCurrentCellShowingDropDownEventHandler CurrentCellShowingDropDown;

        public event PopupClosedEventHandler CurrentCellCloseDropDown;

        public event GridCellMouseEventHandler CellMouseHoverEnter;

        public event GridCellMouseEventHandler CellMouseHoverLeave;

        public event GridDrawCellEventHandler CellDrawn;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridModel Model
        {
            get { return m_Model; }
            set
            {
                if (m_Model != null)
                {
                    m_Model.Views.Remove(this);
                }
                m_Model = value;
                m_Renderers.Clear();
                if (m_Model != null)
                {
                    m_Model.Views.Add(this);
                }
                CurrentCell.Reset();
                m_TopRowIndex = FirstScrollableRow;
                m_LeftColIndex = FirstScrollableCol;
                UpdateScrollBars();
                Invalidate();
            }
        }

        public GridCurrentCell CurrentCell { get; private set; }

        public ToolTip CellToolTip { get; private set; }

        /// <summary>Raised before the tool tip of the cell under the mouse shows; cancelling shows none.</summary>
        public event EventHandler<GridActivateToolTipEventArgs> ActivateToolTip;

        /// <summary>Raised when the user scrolls the columns.</summary>
        public event ScrollEventHandler HorizontalScroll;

        public bool WantEnterKey { get; set; } = true;

        public bool WantEscapeKey { get; set; } = true;

        public bool WantTabKey { get; set; } = true;

        public bool ThemesEnabled { get; set; }

        public GridVisualStyles GridVisualStyles { get; set; }

        public OfficeScrollBars GridOfficeScrollBars { get; set; }

        public bool Office2007ScrollBars { get; set; }

        public Office2007ColorScheme Office2007ScrollBarsColorScheme { get; set; }

        public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; }

        public bool UseRightToLeftCompatibleTextBox { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public GridModelRowColSizeIndexer ColWidths
        {
            get { return Model.ColWidths; }
        }

        public GridModelRowColSizeIndexer RowHeights
        {
            get { return Model.RowHeights; }
        }

        public int RowCount
        {
            get { return Model.RowCount; }
            set { Model.RowCount = value; }
        }

        public int ColCount
        {
            get { return Model.ColCount; }
            set { Model.ColCount = value; }
        }

        public GridModelSelections Selections
        {
            get { return Model.Selections; }
        }

        /// <summary>All cells of the grid.</summary>
        public GridRangeInfo GridCellsRange
        {
            get { return GridRangeInfo.Cells(0, 0, Model.RowCount, Model.ColCount); }
        }

        /// <summary>The first scrolling row shown.</summary>
        public int TopRowIndex
        {
            get { return m_TopRowIndex; }
            set
            {
                m_TopRowIndex = Math.Max(FirstScrollableRow, Math.Min(value, Math.Max(FirstScrollableRow, Model.RowCount)));
                UpdateScrollBars();
                Invalidate();
            }
        }

        /// <summary>Raised before the first scrolled column changes (Index: the new one); cancelling keeps the grid where it is.</summary>
        public event GridRowColIndexChangingEventHandler LeftColChanging;

        /// <summary>Raised before the grid scrolls sideways (Position: the pixels scrolled past then); cancelling keeps it where it is.</summary>
        public event GridScrollPositionChangingEventHandler HScrollPixelPosChanging;

        /// <summary>Raised for a key pressed in the control that edits the current cell (the key in the message's WParam); a handler that sets Handled keeps the key from the control.</summary>
        public event GridCurrentCellControlKeyMessageEventHandler CurrentCellControlKeyMessage;

        /// <summary>Asks the listeners whether the grid may scroll so that <paramref name="leftColIndex"/> is the first scrolled column.</summary>
        private bool RaiseLeftColChanging(int leftColIndex)
        {
            var indexChanging = new GridRowColIndexChangingEventArgs(leftColIndex);
            LeftColChanging?.Invoke(this, indexChanging);
            if (indexChanging.Cancel)
            {
                return false;
            }
            int position = 0;
            for (int col = FirstScrollableCol; col < leftColIndex; col++)
            {
                position += Model.ColWidths[col];
            }
            var positionChanging = new GridScrollPositionChangingEventArgs(position);
            HScrollPixelPosChanging?.Invoke(this, positionChanging);
            return !positionChanging.Cancel;
        }

        /// <summary>Tells the listeners of a key pressed in the current cell's editing control; true where one handled it.</summary>
        internal bool RaiseCurrentCellControlKeyMessage(Keys keyData)
        {
            const int WM_KEYDOWN = 0x0100;
            var message = Message.Create(IsHandleCreated ? Handle : IntPtr.Zero, WM_KEYDOWN, (IntPtr)(int)(keyData & Keys.KeyCode), IntPtr.Zero);
            var e = new GridCurrentCellControlKeyMessageEventArgs(message);
            CurrentCellControlKeyMessage?.Invoke(this, e);
            return e.Handled;
        }

        public int LeftColIndex
        {
            get { return m_LeftColIndex; }
            set
            {
                int leftColIndex = Math.Max(FirstScrollableCol, Math.Min(value, Math.Max(FirstScrollableCol, Model.ColCount)));
                if (leftColIndex != m_LeftColIndex && !RaiseLeftColChanging(leftColIndex))
                {
                    return;
                }
                m_LeftColIndex = leftColIndex;
                UpdateScrollBars();
                Invalidate();
            }
        }

        /// <summary>The client area that shows cells (without the scroll bars).</summary>
        public Rectangle GridRectangle
        {
            get
            {
                Rectangle client = ClientRectangle;
                return new Rectangle(client.Left, client.Top, client.Width - (m_VScroll.Visible ? m_VScroll.Width : 0),
                    client.Height - (m_HScroll.Visible ? m_HScroll.Height : 0));
            }
        }

        private int FirstScrollableRow
        {
            get { return Model == null ? 1 : Model.Rows.HeaderCount + Model.Rows.FrozenCount + 1; }
        }

        private int FirstScrollableCol
        {
            get { return Model == null ? 1 : Model.Cols.HeaderCount + Model.Cols.FrozenCount + 1; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void BeginUpdate()
        {
            m_UpdateCount++;
        }

        public void EndUpdate()
        {
            EndUpdate(true);
        }

        public void EndUpdate(bool update)
        {
            if (m_UpdateCount > 0)
            {
                m_UpdateCount--;
            }
            if (m_UpdateCount == 0 && update)
            {
                UpdateScrollBars();
                Invalidate();
            }
        }

        public bool IsUpdateLocked
        {
            get { return m_UpdateCount > 0; }
        }

        /// <summary>
        /// The range is ignored and the whole control is invalidated, where Syncfusion's view
        /// limits the repaint to the range's cells.
        /// </summary>
        public void RefreshRange(GridRangeInfo range)
        {
            Invalidate();
        }

        /// <summary>The area of the cells that scroll vertically: the cell area below the header and frozen rows.</summary>
        internal Rectangle VerticalScrollAreaBounds
        {
            get
            {
                Rectangle area = GridRectangle;
                int top = 0;
                for (int row = 0; Model != null && row < FirstScrollableRow && row <= Model.RowCount; row++)
                {
                    top += Model.RowHeights[row];
                }
                return new Rectangle(area.Left, area.Top + top, area.Width, Math.Max(0, area.Height - top));
            }
        }

        public void RefreshRange(GridRangeInfo range, GridRangeOptions options)
        {
            Invalidate();
        }

        /// <summary>
        /// The range is ignored here too: every cell of the control is repainted, not just those of
        /// the range as in Syncfusion's view.
        /// </summary>
        public void InvalidateRange(GridRangeInfo range)
        {
            Invalidate();
        }

        public void InvalidateRange(GridRangeInfo range, GridRangeOptions options)
        {
            InvalidateRange(range);
        }

        /// <summary>The width of the column (as the model holds it).</summary>
        public int GetColWidth(int colIndex)
        {
            return Model.ColWidths[colIndex];
        }

        /// <summary>The height of the row (as the model holds it).</summary>
        public int GetRowHeight(int rowIndex)
        {
            return Model.RowHeights[rowIndex];
        }

        /// <summary>The renderer of the cell's type in this view.</summary>
        public GridCellRendererBase GetCellRenderer(int rowIndex, int colIndex)
        {
            return GetRenderer(Model.CellModels[Model.GetCellInfo(rowIndex, colIndex).CellType]);
        }

        public GridCellRendererBase GetRenderer(GridCellModelBase cellModel)
        {
            GridCellRendererBase renderer;
            if (!m_Renderers.TryGetValue(cellModel, out renderer))
            {
                renderer = cellModel.CreateRenderer(this);
                m_Renderers[cellModel] = renderer;
            }
            return renderer;
        }

        public void RaisePushButtonClick(int rowIndex, int colIndex)
        {
            OnPushButtonClick(new GridCellPushButtonClickEventArgs(rowIndex, colIndex));
        }

        /// <summary>Raised when a button of a cell was clicked (after its renderer handled it).</summary>
        public event GridCellButtonClickedEventHandler CellButtonClicked;

        internal void RaiseCellButtonClicked(GridCellButtonClickedEventArgs e)
        {
            OnCellButtonClicked(e);
        }

        protected virtual void OnCellButtonClicked(GridCellButtonClickedEventArgs e)
        {
            CellButtonClicked?.Invoke(this, e);
        }

        protected virtual void OnPushButtonClick(GridCellPushButtonClickEventArgs e)
        {
            var handler = PushButtonClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The cell at a point of the client area; false outside the cells.</summary>
        public bool PointToRowCol(Point point, out int rowIndex, out int colIndex)
        {
            rowIndex = HitRow(point.Y);
            colIndex = HitCol(point.X);
            return rowIndex >= 0 && colIndex >= 0;
        }

        public bool PointToRowCol(Point point, out int rowIndex, out int colIndex, int allowOutside)
        {
            return PointToRowCol(point, out rowIndex, out colIndex);
        }

        /// <summary>The cell at a point of the client area as a range (row or column -1 outside the cells).</summary>
        public GridRangeInfo PointToRangeInfo(Point point, int allowOutside)
        {
            int rowIndex, colIndex;
            PointToRowCol(point, out rowIndex, out colIndex, allowOutside);
            return GridRangeInfo.Cell(rowIndex, colIndex);
        }

        /// <summary>The bounds of a range in the client area (empty where it is not shown).</summary>
        public Rectangle RangeInfoToRectangle(GridRangeInfo range)
        {
            GridRangeInfo cells = range.ExpandRange(0, 0, Model.RowCount, Model.ColCount);
            Rectangle topLeft = CellBounds(cells.Top, cells.Left);
            Rectangle bottomRight = CellBounds(cells.Bottom, cells.Right);
            if (topLeft.IsEmpty || bottomRight.IsEmpty)
            {
                return topLeft.IsEmpty ? bottomRight : topLeft;
            }
            return Rectangle.Union(topLeft, bottomRight);
        }

        /// <summary>Scrolls the range's first cell into view.</summary>
        public bool ScrollCellInView(GridRangeInfo range)
        {
            if (range == null || range.IsEmpty || Model == null)
            {
                return false;
            }
            // Only the rows are scrolled to bring the cell into view. The first scrolled column
            // never moves to show it, where Syncfusion's view also scrolls sideways.
            int row = Math.Max(range.Top, 0);
            if (row >= FirstScrollableRow && row <= Model.RowCount)
            {
                if (row < m_TopRowIndex)
                {
                    m_TopRowIndex = row;
                }
                else
                {
                    while (m_TopRowIndex < row && CellBounds(row, Math.Max(range.Left, 0)).Bottom > GridRectangle.Bottom)
                    {
                        m_TopRowIndex++;
                    }
                }
            }
            UpdateScrollBars();
            Invalidate();
            return true;
        }

        public bool ScrollCellInView(int rowIndex, int colIndex)
        {
            return ScrollCellInView(GridRangeInfo.Cell(rowIndex, colIndex));
        }

        public bool ScrollCellInView(GridRangeInfo range, GridScrollCurrentCellReason reason)
        {
            if (reason == GridScrollCurrentCellReason.HScrollWithForceToLeftEdge)
            {
                m_LeftColIndex = FirstScrollableCol;
            }
            return ScrollCellInView(range);
        }

        internal void DrawText(Graphics g, string text, Rectangle bounds, GridStyleInfo style, int rowIndex, int colIndex)
        {
            var e = new GridDrawCellDisplayTextEventArgs(g, text, bounds, style, rowIndex, colIndex);
            OnDrawCellDisplayText(e);
            if (e.Cancel)
            {
                return;
            }
            text = e.DisplayText;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            GridMarginsInfo margins = style.TextMargins;
            bounds = Rectangle.FromLTRB(bounds.Left + margins.Left, bounds.Top + margins.Top, Math.Max(bounds.Left + margins.Left, bounds.Right - margins.Right), Math.Max(bounds.Top + margins.Top, bounds.Bottom - margins.Bottom));
            TextFormatFlags trimming = style.Trimming == StringTrimming.None || style.Trimming == StringTrimming.Character || style.Trimming == StringTrimming.Word ? TextFormatFlags.Default
                : style.Trimming == StringTrimming.EllipsisWord ? TextFormatFlags.WordEllipsis
                : style.Trimming == StringTrimming.EllipsisPath ? TextFormatFlags.PathEllipsis : TextFormatFlags.EndEllipsis;
            TextFormatFlags flags = trimming | TextFormatFlags.NoPrefix
                                    | (style.WrapText ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            flags |= style.HorizontalAlignment == GridHorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter
                : style.HorizontalAlignment == GridHorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            flags |= style.VerticalAlignment == GridVerticalAlignment.Top ? TextFormatFlags.Top
                : style.VerticalAlignment == GridVerticalAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter;
            Color color = style.TextColor.IsEmpty ? (style.Enabled ? ForeColor : SystemColors.GrayText) : style.TextColor;
            using (Font font = style.GdipFont)
            {
                TextRenderer.DrawText(g, text, font, bounds, color, flags);
            }
        }

        /// <summary>Raises DrawCellDisplayText for a text a renderer draws itself.</summary>
        public void RaiseDrawCellDisplayText(GridDrawCellDisplayTextEventArgs e)
        {
            OnDrawCellDisplayText(e);
        }

        /// <summary>Whether the grid draws for a printer (it never does here: the grid prints nothing).</summary>
        public bool PrintingMode
        {
            get { return false; }
        }

        public bool IsRightToLeft()
        {
            return RightToLeft == RightToLeft.Yes;
        }

        protected virtual void OnDrawCellDisplayText(GridDrawCellDisplayTextEventArgs e)
        {
            var handler = DrawCellDisplayText;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnDrawCell(GridDrawCellEventArgs e)
        {
            var handler = DrawCell;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The style a cell is drawn with (a view may add its own look to the model's style).</summary>
        public GridStyleInfo GetViewStyleInfo(int rowIndex, int colIndex)
        {
            GridStyleInfo style = GetViewStyleInfoCore(rowIndex, colIndex);
            var e = new GridPrepareViewStyleInfoEventArgs(rowIndex, colIndex, style);
            GridCellRendererBase renderer = GetCellRenderer(rowIndex, colIndex);
            if (renderer != null)
            {
                renderer.OnPrepareViewStyleInfo(e);
            }
            OnPrepareViewStyleInfo(e);
            return style;
        }

        /// <summary>Raised for each cell the view is about to draw, with the style it draws it with.</summary>
        public event GridPrepareViewStyleInfoEventHandler PrepareViewStyleInfo;

        protected virtual void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
        {
            PrepareViewStyleInfo?.Invoke(this, e);
        }

        /// <summary>Raised when a check box cell was clicked (after its value was toggled).</summary>
        public event GridCellClickEventHandler CheckBoxClick;

        internal void RaiseCheckBoxClick(GridCellClickEventArgs e)
        {
            OnCheckBoxClick(e);
        }

        protected virtual void OnCheckBoxClick(GridCellClickEventArgs e)
        {
            CheckBoxClick?.Invoke(this, e);
        }

        protected virtual GridStyleInfo GetViewStyleInfoCore(int rowIndex, int colIndex)
        {
            return Model.GetCellInfo(rowIndex, colIndex);
        }

        protected virtual bool IsRowSelected(int rowIndex)
        {
            return Model.Selections.IsSelected(rowIndex, Model.Cols.HeaderCount + 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Model == null || m_UpdateCount > 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            Rectangle area = GridRectangle;
            using (var background = new SolidBrush(Model.Properties.BackgroundColor))
            {
                g.FillRectangle(background, area);
            }
            g.SetClip(area);
            foreach (int row in VisibleRows())
            {
                foreach (int col in VisibleCols())
                {
                    Rectangle bounds = CellBounds(row, col);
                    if (bounds.IsEmpty || !bounds.IntersectsWith(e.ClipRectangle))
                    {
                        continue;
                    }
                    PaintCell(g, row, col, bounds);
                }
            }
            g.ResetClip();
        }

        private void PaintCell(Graphics g, int row, int col, Rectangle bounds)
        {
            GridStyleInfo style = GetViewStyleInfo(row, col);
            GridCellRendererBase renderer = GetRenderer(Model.CellModels[style.CellType]);
            bool header = row <= Model.Rows.HeaderCount || col <= Model.Cols.HeaderCount;
            Color back = style.BackColor;
            bool selected = !header && IsRowSelected(row);
            if (selected)
            {
                back = SystemColors.Highlight;
                style.TextColor = SystemColors.HighlightText;
            }
            else if (back.IsEmpty)
            {
                back = header ? SystemColors.Control : Model.Properties.BackgroundColor;
            }
            var drawEvent = new GridDrawCellEventArgs(g, row, col, bounds, renderer, style);
            using (var brush = new SolidBrush(back))
            {
                g.FillRectangle(brush, bounds);
            }
            OnDrawCell(drawEvent);
            if (!drawEvent.Cancel)
            {
                renderer.Draw(g, bounds, row, col, style);
            }
            OnCellDrawn(new GridDrawCellEventArgs(g, row, col, bounds, renderer, style));
            using (var pen = new Pen(header ? SystemColors.ControlDark : Model.Properties.GridLineColor))
            {
                if (Model.Properties.DisplayHorzLines || header)
                {
                    g.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
                }
                if (Model.Properties.DisplayVertLines || header)
                {
                    g.DrawLine(pen, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1);
                }
            }
            if (CurrentCell.RowIndex == row && CurrentCell.ColIndex == col && Focused
                && ShowCurrentCellBorderBehavior != GridShowCurrentCellBorder.HideAlways)
            {
                ControlPaint.DrawFocusRectangle(g, bounds);
            }
        }

        private IEnumerable<int> VisibleRows()
        {
            for (int row = 0; row <= Math.Min(Model.Rows.HeaderCount + Model.Rows.FrozenCount, Model.RowCount); row++)
            {
                yield return row;
            }
            int top = 0;
            for (int row = 0; row < FirstScrollableRow && row <= Model.RowCount; row++)
            {
                top += Model.RowHeights[row];
            }
            for (int row = m_TopRowIndex; row <= Model.RowCount && top < GridRectangle.Bottom; row++)
            {
                top += Model.RowHeights[row];
                yield return row;
            }
        }

        private IEnumerable<int> VisibleCols()
        {
            for (int col = 0; col <= Math.Min(Model.Cols.HeaderCount + Model.Cols.FrozenCount, Model.ColCount); col++)
            {
                yield return col;
            }
            int left = 0;
            for (int col = 0; col < FirstScrollableCol && col <= Model.ColCount; col++)
            {
                left += Model.ColWidths[col];
            }
            for (int col = m_LeftColIndex; col <= Model.ColCount && left < GridRectangle.Right; col++)
            {
                left += Model.ColWidths[col];
                yield return col;
            }
        }

        /// <summary>The bounds of a cell in the client area; empty where it is scrolled out or hidden.</summary>
        protected Rectangle CellBounds(int row, int col)
        {
            int top = Offset(row, FirstScrollableRow, m_TopRowIndex, Model.RowHeights);
            int left = Offset(col, FirstScrollableCol, m_LeftColIndex, Model.ColWidths);
            int height = row >= 0 && row <= Model.RowCount ? Model.RowHeights[row] : 0;
            int width = col >= 0 && col <= Model.ColCount ? Model.ColWidths[col] : 0;
            if (top < 0 || left < 0 || height == 0 || width == 0)
            {
                return Rectangle.Empty;
            }
            return new Rectangle(left, top, width, height);
        }

        private static int Offset(int index, int firstScrollable, int firstShown, GridModelRowColSizeIndexer sizes)
        {
            if (index < 0)
            {
                return -1;
            }
            if (index >= firstScrollable && index < firstShown)
            {
                return -1;
            }
            int offset = 0;
            for (int i = 0; i < Math.Min(index, firstScrollable); i++)
            {
                offset += sizes[i];
            }
            for (int i = firstShown; i < index; i++)
            {
                offset += sizes[i];
            }
            return offset;
        }

        private int HitRow(int y)
        {
            foreach (int row in VisibleRows())
            {
                Rectangle bounds = CellBounds(row, 0);
                int top = Offset(row, FirstScrollableRow, m_TopRowIndex, Model.RowHeights);
                if (top >= 0 && y >= top && y < top + Model.RowHeights[row])
                {
                    return row;
                }
            }
            return -1;
        }

        private int HitCol(int x)
        {
            foreach (int col in VisibleCols())
            {
                int left = Offset(col, FirstScrollableCol, m_LeftColIndex, Model.ColWidths);
                if (left >= 0 && x >= left && x < left + Model.ColWidths[col])
                {
                    return col;
                }
            }
            return -1;
        }

        /// <summary>Shows the scroll bars the model's size needs.</summary>
        public void UpdateScrollBars()
        {
            if (Model == null)
            {
                return;
            }
            int rows = Model.RowCount - FirstScrollableRow + 1;
            int cols = Model.ColCount - FirstScrollableCol + 1;
            int height = Model.RowHeights.GetTotal(0, Model.RowCount);
            int width = Model.ColWidths.GetTotal(0, Model.ColCount);
            m_VScroll.Visible = rows > 0 && height > ClientSize.Height;
            m_HScroll.Visible = cols > 0 && width > ClientSize.Width;
            if (m_VScroll.Visible)
            {
                m_VScroll.Maximum = Math.Max(0, rows - 1);
                m_VScroll.LargeChange = 1;
                m_VScroll.Value = Math.Max(0, Math.Min(m_TopRowIndex - FirstScrollableRow, m_VScroll.Maximum));
            }
            else
            {
                m_TopRowIndex = FirstScrollableRow;
            }
            if (m_HScroll.Visible)
            {
                // Columns frozen since (a later first scrollable column) are not shown twice.
                m_LeftColIndex = Math.Max(m_LeftColIndex, FirstScrollableCol);
                m_HScroll.Maximum = Math.Max(0, cols - 1);
                m_HScroll.LargeChange = 1;
                m_HScroll.Value = Math.Max(0, Math.Min(m_LeftColIndex - FirstScrollableCol, m_HScroll.Maximum));
            }
            else
            {
                m_LeftColIndex = FirstScrollableCol;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        /// <summary>The mouse left the grid: the cell it was over is left, a mouse operation in a cell ends.</summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (m_ToolTipRow >= 0 && m_ToolTipRow <= Model.RowCount && m_ToolTipCol <= Model.ColCount)
            {
                GetCellRenderer(m_ToolTipRow, m_ToolTipCol).OnMouseHoverLeave(m_ToolTipRow, m_ToolTipCol, e);
            }
            if (m_MouseDownRow >= 0 && m_MouseDownRow <= Model.RowCount && m_MouseDownCol <= Model.ColCount)
            {
                GetCellRenderer(m_MouseDownRow, m_MouseDownCol).OnCancelMode(m_MouseDownRow, m_MouseDownCol);
            }
            m_ToolTipRow = -1;
            m_ToolTipCol = -1;
            m_MouseDownRow = -1;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            GridCellRendererBase renderer = CurrentCell.Renderer;
            if (renderer != null && renderer.ProcessMouseWheel(e))
            {
                return;
            }
            TopRowIndex = m_TopRowIndex - Math.Sign(e.Delta) * 3;
        }

        /// <summary>The current cell's renderer sees the typed character.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            GridCellRendererBase renderer = CurrentCell.Renderer;
            if (!e.Handled && renderer != null)
            {
                renderer.RaiseKeyPress(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            GridCellRendererBase renderer = CurrentCell.Renderer;
            if (!e.Handled && renderer != null)
            {
                renderer.RaiseKeyUp(e);
            }
        }

        /// <summary>A click in a cell: the header border starts a resize; otherwise the cell becomes current.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (CanFocus)
            {
                Focus();
            }
            int row;
            int col;
            if (!PointToRowCol(e.Location, out row, out col))
            {
                return;
            }
            Rectangle bounds = CellBounds(row, col);
            if (row <= Model.Rows.HeaderCount && e.X >= bounds.Right - 3)
            {
                m_ResizeCol = col;
                m_ResizeStartX = e.X;
                m_ResizeStartWidth = Model.ColWidths[col];
                Capture = true;
                return;
            }
            var cellMouse = new GridCellMouseEventArgs(row, col, e);
            OnCellMouseDown(cellMouse);
            if (cellMouse.Cancel)
            {
                return;
            }
            m_MouseDownRow = row;
            m_MouseDownCol = col;
            GetCellRenderer(row, col).OnMouseDown(row, col, e);
            OnCellSelect(row, col, e);
        }

        protected virtual void OnCellMouseDown(GridCellMouseEventArgs e)
        {
            var handler = CellMouseDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Makes the clicked cell current and selects its row (or the cell).</summary>
        protected virtual void OnCellSelect(int row, int col, MouseEventArgs e)
        {
            if (Model.Options.AllowSelection == GridSelectionFlags.None)
            {
                CurrentCell.MoveTo(row, col);
                return;
            }
            GridRangeInfo range = col <= Model.Cols.HeaderCount || (Model.Options.AllowSelection & GridSelectionFlags.Cell) == 0
                ? GridRangeInfo.Row(row)
                : GridRangeInfo.Cell(row, col);
            if ((ModifierKeys & Keys.Control) == 0 || (Model.Options.AllowSelection & GridSelectionFlags.Multiple) == 0)
            {
                Model.Selections.Clear();
            }
            if (row > Model.Rows.HeaderCount)
            {
                Model.Selections.SelectRange(range, true);
            }
            CurrentCell.MoveTo(row, col);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_ResizeCol >= 0)
            {
                return;
            }
            int row;
            int col;
            if (PointToRowCol(e.Location, out row, out col))
            {
                Rectangle bounds = CellBounds(row, col);
                Cursor = row <= Model.Rows.HeaderCount && e.X >= bounds.Right - 3 ? Cursors.VSplit : GetCellRenderer(row, col).OnGetCursor(row, col);
                if (row != m_ToolTipRow || col != m_ToolTipCol)
                {
                    if (m_ToolTipRow >= 0)
                    {
                        OnCellMouseHoverLeave(new GridCellMouseEventArgs(m_ToolTipRow, m_ToolTipCol, e));
                        GetCellRenderer(m_ToolTipRow, m_ToolTipCol).OnMouseHoverLeave(m_ToolTipRow, m_ToolTipCol, e);
                    }
                    OnCellMouseHoverEnter(new GridCellMouseEventArgs(row, col, e));
                    GetCellRenderer(row, col).OnMouseHoverEnter(row, col);
                    m_ToolTipRow = row;
                    m_ToolTipCol = col;
                    GridStyleInfo tipStyle = GetViewStyleInfo(row, col);
                    var activate = new GridActivateToolTipEventArgs(row, col, tipStyle);
                    ActivateToolTip?.Invoke(this, activate);
                    CellToolTip.SetToolTip(this, activate.Cancel ? null : tipStyle.CellTipText);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_ResizeCol >= 0)
            {
                int width = Math.Max(MinResizeColSize, m_ResizeStartWidth + e.X - m_ResizeStartX);
                var resizing = new GridResizingColumnsEventArgs(GridRangeInfo.Col(m_ResizeCol), width);
                OnResizingColumns(resizing);
                if (!resizing.Cancel)
                {
                    Model.ColWidths[m_ResizeCol] = resizing.Width;
                }
                m_ResizeCol = -1;
                Capture = false;
                return;
            }
            int row;
            int col;
            if (!PointToRowCol(e.Location, out row, out col))
            {
                return;
            }
            GridCellRendererBase renderer = GetCellRenderer(row, col);
            if (row == m_MouseDownRow && col == m_MouseDownCol)
            {
                renderer.OnMouseUp(row, col, e);
            }
            m_MouseDownRow = -1;
            bool button = renderer.HandleClick(row, col, e.Location, e);
            if (!button || renderer.AlwaysRaiseCellClick)
            {
                var click = new GridCellClickEventArgs(row, col, e);
                OnCellClick(click);
            }
            if (Model.Options.ActivateCurrentCellBehavior == GridCellActivateAction.ClickOnCell
                && CurrentCell.RowIndex == row && CurrentCell.ColIndex == col && !button)
            {
                CurrentCell.BeginEdit();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int row;
            int col;
            if (!PointToRowCol(e.Location, out row, out col))
            {
                return;
            }
            OnCellDoubleClick(new GridCellClickEventArgs(row, col, e));
            if (Model.Options.ActivateCurrentCellBehavior == GridCellActivateAction.DblClickOnCell)
            {
                CurrentCell.BeginEdit();
            }
        }

        protected virtual void OnResizingColumns(GridResizingColumnsEventArgs e)
        {
            var handler = ResizingColumns;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCellClick(GridCellClickEventArgs e)
        {
            var handler = CellClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCellDoubleClick(GridCellClickEventArgs e)
        {
            var handler = CellDoubleClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
                case Keys.Enter:
                    return WantEnterKey;
                case Keys.Escape:
                    return WantEscapeKey;
                case Keys.Tab:
                    return WantTabKey;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>The narrowest a column can be made by dragging its border.</summary>
        public int MinResizeColSize { get; set; } = 4;

        /// <summary>Copies the text of the selected cells (a tab between cells, a line a row) unless ClipboardCanCopy forbids it.</summary>
        public bool CopySelectionToClipboard()
        {
            if (Model.Selections.Count == 0 || !Model.RaiseClipboardCanCopy())
                return false;
            var text = new System.Text.StringBuilder();
            foreach (GridRangeInfo range in Model.Selections)
            {
                bool wholeRows = range.RangeType == GridRangeInfoType.Rows || range.RangeType == GridRangeInfoType.Table;
                int top = range.RangeType == GridRangeInfoType.Cols || range.RangeType == GridRangeInfoType.Table ? 1 : range.Top;
                int bottom = range.RangeType == GridRangeInfoType.Cols || range.RangeType == GridRangeInfoType.Table ? Model.RowCount : range.Bottom;
                int left = wholeRows ? 1 : range.Left;
                int right = wholeRows ? Model.ColCount : range.Right;
                for (int row = top; row <= bottom; row++)
                {
                    for (int col = left; col <= right; col++)
                    {
                        if (col > left)
                            text.Append('\t');
                        text.Append(GetViewStyleInfo(row, col).Text);
                    }
                    text.AppendLine();
                }
            }
            if (text.Length == 0)
                return false;
            Clipboard.SetText(text.ToString());
            return true;
        }

        /// <summary>The keys move the current cell; F2 and Enter edit it; Ctrl+C copies the selection; the current cell's renderer sees them first.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.Control && e.KeyCode == Keys.C)
            {
                e.Handled = CopySelectionToClipboard();
                return;
            }
            if (e.Handled || !CurrentCell.IsActive)
            {
                return;
            }
            OnCurrentCellKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            CurrentCell.Renderer.RaiseKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            switch (e.KeyCode)
            {
                case Keys.Up:
                    e.Handled = MoveCurrentRow(-1);
                    break;
                case Keys.Down:
                    e.Handled = MoveCurrentRow(1);
                    break;
                case Keys.Left:
                    e.Handled = CurrentCell.MoveLeft();
                    break;
                case Keys.Right:
                    e.Handled = CurrentCell.MoveRight();
                    break;
                case Keys.F2:
                    e.Handled = CurrentCell.BeginEdit();
                    break;
                case Keys.Enter:
                    e.Handled = WantEnterKey && CurrentCell.BeginEdit();
                    break;
            }
        }

        /// <summary>Moves the current cell up or down, selecting its row as a click does.</summary>
        protected virtual bool MoveCurrentRow(int delta)
        {
            int row = CurrentCell.RowIndex + delta;
            if (row <= Model.Rows.HeaderCount || row > Model.RowCount)
            {
                return false;
            }
            OnCellSelect(row, CurrentCell.ColIndex, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
            return true;
        }

        internal bool RaiseCurrentCellMoving(int rowIndex, int colIndex)
        {
            var e = new GridCurrentCellMovingEventArgs(rowIndex, colIndex);
            OnCurrentCellMoving(e);
            if (e.Cancel)
            {
                return false;
            }
            var activating = new GridCurrentCellActivatingEventArgs(rowIndex, colIndex);
            OnCurrentCellActivating(activating);
            return !activating.Cancel;
        }

        protected virtual void OnCurrentCellActivating(GridCurrentCellActivatingEventArgs e)
        {
            CurrentCellActivating?.Invoke(this, e);
        }

        /// <summary>Told when a cell has become the current cell.</summary>
        public event EventHandler CurrentCellActivated;

        internal void RaiseCurrentCellActivated()
        {
            OnCurrentCellActivated(EventArgs.Empty);
        }

        protected virtual void OnCurrentCellActivated(EventArgs e)
        {
            CurrentCellActivated?.Invoke(this, e);
        }

        /// <summary>Where the rows and columns stand in the client area.</summary>
        public GridViewLayout ViewLayout
        {
            get { return new GridViewLayout(this); }
        }

        /// <summary>Asks whether the entered text may be saved; a refusal is told through CurrentCellErrorMessage.</summary>
        internal bool RaiseCurrentCellValidateString(string text)
        {
            var e = new GridCurrentCellValidateStringEventArgs(text);
            OnCurrentCellValidateString(e);
            if (e.Cancel)
            {
                RaiseCurrentCellErrorMessage(null, text);
            }
            return !e.Cancel;
        }

        protected virtual void OnCurrentCellValidateString(GridCurrentCellValidateStringEventArgs e)
        {
            CurrentCellValidateString?.Invoke(this, e);
        }

        internal void RaiseCurrentCellErrorMessage(Exception exception, string text)
        {
            CurrentCell.Exception = exception;
            var e = new GridCurrentCellErrorMessageEventArgs(exception, exception != null ? exception.Message : CurrentCell.ErrorMessage ?? text);
            OnCurrentCellErrorMessage(e);
            CurrentCell.ErrorMessage = e.Text;
            if (!e.Cancel && CurrentCell.ShowErrorMessageBox && exception != null)
            {
                MessageBox.Show(this, e.Text);
            }
        }

        protected virtual void OnCurrentCellErrorMessage(GridCurrentCellErrorMessageEventArgs e)
        {
            CurrentCellErrorMessage?.Invoke(this, e);
        }

        protected virtual void OnCurrentCellKeyDown(KeyEventArgs e)
        {
            CurrentCellKeyDown?.Invoke(this, e);
        }

        internal void RaiseCurrentCellEditingComplete()
        {
            OnCurrentCellEditingComplete(EventArgs.Empty);
        }

        protected virtual void OnCurrentCellEditingComplete(EventArgs e)
        {
            CurrentCellEditingComplete?.Invoke(this, e);
        }

        internal bool RaiseCurrentCellShowingDropDown(Size size)
        {
            var e = new GridCurrentCellShowingDropDownEventArgs(size);
            RaiseCurrentCellShowingDropDown(e);
            return !e.Cancel;
        }

        public void RaiseCurrentCellShowingDropDown(GridCurrentCellShowingDropDownEventArgs e)
        {
            OnCurrentCellShowingDropDown(e);
        }

        /// <summary>Raised when the value being edited in the current cell changes.</summary>
        public event EventHandler CurrentCellChanged;

        internal void RaiseCurrentCellChanged()
        {
            OnCurrentCellChanged(EventArgs.Empty);
        }

        protected virtual void OnCurrentCellChanged(EventArgs e)
        {
            CurrentCellChanged?.Invoke(this, e);
        }

        protected virtual void OnCurrentCellShowingDropDown(GridCurrentCellShowingDropDownEventArgs e)
        {
            CurrentCellShowingDropDown?.Invoke(this, e);
        }

        internal void RaiseCurrentCellCloseDropDown(PopupCloseType closeType)
        {
            OnCurrentCellCloseDropDown(new PopupClosedEventArgs(closeType));
        }

        protected virtual void OnCurrentCellCloseDropDown(PopupClosedEventArgs e)
        {
            CurrentCellCloseDropDown?.Invoke(this, e);
        }

        protected virtual void OnCellMouseHoverEnter(GridCellMouseEventArgs e)
        {
            CellMouseHoverEnter?.Invoke(this, e);
        }

        protected virtual void OnCellMouseHoverLeave(GridCellMouseEventArgs e)
        {
            CellMouseHoverLeave?.Invoke(this, e);
        }

        protected virtual void OnCellDrawn(GridDrawCellEventArgs e)
        {
            CellDrawn?.Invoke(this, e);
        }

        protected virtual void OnCurrentCellMoving(CancelEventArgs e)
        {
            var handler = CurrentCellMoving;
            var moving = e as GridCurrentCellMovingEventArgs;
            if (handler != null && moving != null)
            {
                handler(this, moving);
            }
        }

        internal void RaiseCurrentCellMoved(int rowIndex, int colIndex)
        {
            OnCurrentCellMoved(new GridCurrentCellMovedEventArgs(rowIndex, colIndex));
        }

        protected virtual void OnCurrentCellMoved(GridCurrentCellMovedEventArgs e)
        {
            var handler = CurrentCellMoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal bool RaiseCurrentCellValidating()
        {
            var e = new CancelEventArgs();
            OnCurrentCellValidating(e);
            return !e.Cancel;
        }

        protected virtual void OnCurrentCellValidating(CancelEventArgs e)
        {
            var handler = CurrentCellValidating;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Raised when the edit of the current cell is cancelled (its changes are thrown away).</summary>
        public event EventHandler CurrentCellRejectedChanges;

        internal void RaiseCurrentCellRejectedChanges()
        {
            OnCurrentCellRejectedChanges(EventArgs.Empty);
        }

        protected virtual void OnCurrentCellRejectedChanges(EventArgs e)
        {
            CurrentCellRejectedChanges?.Invoke(this, e);
        }

        internal void RaiseCurrentCellAcceptedChanges()
        {
            OnCurrentCellAcceptedChanges(EventArgs.Empty);
        }

        protected virtual void OnCurrentCellAcceptedChanges(EventArgs e)
        {
            var handler = CurrentCellAcceptedChanges;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_Model != null)
                {
                    m_Model.Views.Remove(this);
                }
                CellToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A grid that holds its own cells: RowCount by ColCount, row 0 and column 0 the headers.</summary>
    public class GridControl : GridControlBase
    {
        public GridControl()
            : base(new GridModel { RowCount = 0, ColCount = 0 })
        {
        }

        public event GridQueryCellInfoEventHandler QueryCellInfo
        {
            add { Model.QueryCellInfo += value; }
            remove { Model.QueryCellInfo -= value; }
        }

        public GridStyleInfo this[int rowIndex, int colIndex]
        {
            get { return Model[rowIndex, colIndex]; }
        }

        public GridModelProperties Properties
        {
            get { return Model.Properties; }
        }

        public event GridSaveCellInfoEventHandler SaveCellInfo
        {
            add { Model.SaveCellInfo += value; }
            remove { Model.SaveCellInfo -= value; }
        }

        public event GridRowColCountEventHandler QueryRowCount
        {
            add { Model.QueryRowCount += value; }
            remove { Model.QueryRowCount -= value; }
        }

        public event GridRowColCountEventHandler QueryColCount
        {
            add { Model.QueryColCount += value; }
            remove { Model.QueryColCount -= value; }
        }

        public GridModelRowColOperations Cols
        {
            get { return Model.Cols; }
        }

        public GridModelRowColOperations Rows
        {
            get { return Model.Rows; }
        }

        /// <summary>What the mouse does (kept as set; the grid's own mouse handling is unchanged).</summary>
        public GridControllerOptions ControllerOptions { get; set; } = GridControllerOptions.All;

        public GridCellActivateAction ActivateCurrentCellBehavior
        {
            get { return Model.Options.ActivateCurrentCellBehavior; }
            set { Model.Options.ActivateCurrentCellBehavior = value; }
        }

        /// <summary>Which cells the designer writes (kept as set).</summary>
        public GridSerializeCellsBehavior SerializeCellsBehavior { get; set; }

        /// <summary>Whether the box between the scroll bars sizes the grid (kept as set).</summary>
        public bool SmartSizeBox { get; set; }

        /// <summary>Forgets what was asked of the model, so the cells are asked anew.</summary>
        public void ResetVolatileData()
        {
            Model.Refresh();
        }

        /// <summary>Ends the edit of the current cell and saves it.</summary>
        public bool EndEdit()
        {
            return CurrentCell.EndEdit();
        }
    }

    /// <summary>Which cells a size or position of the layout counts.</summary>
    public enum GridCellSizeKind
    {
        VisibleCells,
        ActualSize,
    }

    /// <summary>Where the rows and columns of a grid stand in its client area.</summary>
    public class GridViewLayout
    {
        private readonly GridControlBase m_Grid;

        internal GridViewLayout(GridControlBase grid)
        {
            m_Grid = grid;
        }

        /// <summary>The area of the rows that scroll vertically (the whole width of the cells, below the header and frozen rows).</summary>
        public Rectangle VscrollAreaBounds
        {
            get { return m_Grid.VerticalScrollAreaBounds; }
        }

        /// <summary>The row at a point of the client area, -1 where no row is shown.</summary>
        public int PointToClientRow(Point point, GridCellSizeKind kind)
        {
            int rowIndex, colIndex;
            m_Grid.PointToRowCol(point, out rowIndex, out colIndex);
            return rowIndex;
        }

        /// <summary>The row and column at a point of the client area (-1 where none is shown there).</summary>
        public bool PointToClientRowCol(Point point, out int rowIndex, out int colIndex, bool allowOutside, GridCellSizeKind kind)
        {
            return allowOutside ? m_Grid.PointToRowCol(point, out rowIndex, out colIndex, 1) : m_Grid.PointToRowCol(point, out rowIndex, out colIndex);
        }

        /// <summary>The client rectangle a range of cells takes.</summary>
        public Rectangle RangeInfoToRectangle(GridRangeInfo range, GridCellSizeKind kind)
        {
            return m_Grid.RangeInfoToRectangle(range);
        }

        /// <summary>How many rows (the header rows included) are shown in the client area.</summary>
        public int VisibleRows
        {
            get
            {
                int count = 0;
                for (int rowIndex = 0; rowIndex <= m_Grid.Model.RowCount; rowIndex++)
                {
                    if (IsRowVisible(rowIndex))
                        count++;
                }
                return count;
            }
        }

        /// <summary>Whether the row is shown in the client area.</summary>
        public bool IsRowVisible(int rowIndex)
        {
            Rectangle bounds = m_Grid.RangeInfoToRectangle(GridRangeInfo.Row(rowIndex));
            return !bounds.IsEmpty && m_Grid.ClientRectangle.IntersectsWith(bounds);
        }
    }
}
