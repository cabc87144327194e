/*
 * Extends a table layout with one header row and one header column (both at index 0), header
 * highlighting and grid lines the user can drag. UpdateSelectionState colours the headers that
 * line up with a chosen cell and moves focus to the PlotViewer in it. Hovering near a boundary
 * shows a split cursor. A left press then pins each non-header style to its measured pixel size
 * and records the style to drag. Mouse moves add the pixel delta to that style, and release clears
 * the drag state. Clicks on child controls reach WndProc and are reported through CellClicked with
 * the cell's position.
 */
namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Mivotor.Common.Plotting.Views.Gdi;
  using Mivotor.Common.Utilities;

  internal class CustomTableLayoutPanel : TableLayoutPanel
  {
    public static readonly int DefaultHeaderSize = 18;
    /// <summary>
    /// UpdateSelectionState switches header controls between these two back colours.
    /// </summary>
    public static readonly Color SelectedHeaderColor = Color.FromArgb(190, 225, 249);
    public static readonly Color NormalHeaderColor = Color.FromArgb(251, 251, 251);
    public static readonly TableLayoutPanelCellBorderStyle DefaultCellBorderStyle = TableLayoutPanelCellBorderStyle.Inset;


    /// <summary>
    /// Holds CellClicked subscribers; SelectCell raises the event through it, with the clicked cell
    /// position and this panel as sender.
    /// </summary>
    DataEventManager<TableLayoutPanelCellPosition> m_CellClickedManager = new DataEventManager<TableLayoutPanelCellPosition>();

    /// <summary>
    /// Last mouse point of an active drag. Point.Empty means no drag, so OnMouseMove ignores
    /// left-button moves until CaptureColumn or CaptureRow sets this point. OnMouseUp resets it.
    /// </summary>
    Point m_DragPosition;

    //
    // Public Events
    //

    //
    // Public events
    //
    public event EventHandler<DataEventArgs<TableLayoutPanelCellPosition>> CellClicked
    {
      add { m_CellClickedManager.Add(value); }
      remove { m_CellClickedManager.Remove(value); }
    }

    //
    // Public Properties
    //

    public ColumnStyle ResizedColumnStyle { get; private set; }

    public RowStyle ResizedRowStyle { get; private set; }

    /// <summary>
    /// The header layout is fixed at one header row at index 0 and one header column at index 0.
    /// The cursor, capture and selection logic below relies on these values.
    /// </summary>
    public int ColumnHeaderRowCount
    {
      get { return 1; }
    }

    public int ColumnHeaderRowIndex
    {
      get { return 0; }
    }

    public int RowHeaderColumnCount
    {
      get { return 1; }
    }

    public int RowHeaderColumnIndex
    {
      get { return 0; }
    }

    /// <summary>
    /// When true, UpdateCursor never offers the column split cursor, so columns cannot be dragged.
    /// </summary>
    [DefaultValue(false)]
    public bool FixedColumns { get; set; }

    [DefaultValue(false)]
    public bool FixedRows { get; set; }

    //
    // Constructors
    //

    public CustomTableLayoutPanel()
    {
      DoubleBuffered = true;
    }


    //
    // Public Methods
    //

    public void BeginUpdate()
    {
      SuspendLayout();
    }

    /// <summary>
    /// ResumeLayout(false) skips the pending layout pass. The PerformLayout call then runs one pass
    /// for all the changes made since BeginUpdate.
    /// </summary>
    public void EndUpdate()
    {
      ResumeLayout(false);
      PerformLayout();
    }

    public void UpdateSelectionState(TableLayoutPanelCellPosition selectedPosition)
    {
      // The column header to highlight sits one row above the selected cell, clamped to row 0. For
      // example, selection (2,3) gives row 2 and selection (2,0) gives row 0.
      int selectedRow = Math.Max(ColumnHeaderRowIndex, selectedPosition.Row - 1);

      // If the cell above holds no ColumnHeaderControl, the highlight falls back to the main
      // header row 0.
      if ((selectedPosition.Column > 0) && (selectedRow > 0))
      {
        if (!(GetControlFromPosition(selectedPosition.Column, selectedRow) is ColumnHeaderControl))
          selectedRow = ColumnHeaderRowIndex;
      }

      bool redraw = false;

      foreach (Control oldControl in Controls)
      {
        Color backColor = oldControl.BackColor;

        TableLayoutPanelCellPosition cellPosition = GetCellPosition(oldControl);

        if (oldControl is ColumnHeaderControl)
        {
          // A column header is lit only when the selected row is past the header row and inside
          // the grid, and when both its column and its row match.
          backColor = ((selectedPosition.Row > 0) && (selectedPosition.Row < RowCount) && (selectedPosition.Column == cellPosition.Column) && (cellPosition.Row == selectedRow))
            ? SelectedHeaderColor
            : NormalHeaderColor;
        }
        else if (oldControl is RowHeaderControl)
        {
          // A row header may span rows and is lit while the selected row lies in [row, row +
          // span). For example, a header at row 1 with span 3 is lit for rows 1, 2 and 3.
          int rowSpan = GetRowSpan(oldControl);

          backColor = ((selectedPosition.Column > 0) && (selectedPosition.Column < ColumnCount)
            && (selectedPosition.Row >= cellPosition.Row) && (selectedPosition.Row < (cellPosition.Row + rowSpan)))
            ? SelectedHeaderColor
            : NormalHeaderColor;
        }

        // The colour is assigned, and a repaint flagged, only when it really changes, so repeating
        // the same selection causes no invalidation.
        if (oldControl.BackColor != backColor)
        {
          oldControl.BackColor = backColor;

          redraw = true;
        }

      }

      // Focus moves to the PlotViewer at the selected cell only when the container already has an
      // active control, and only if that control is not the viewer itself.
      IContainerControl parent = GetContainerControl();

      if (parent != null)
      {
        if (parent.ActiveControl != null)
        {
          PlotViewer plotViewer = GetControlFromPosition(selectedPosition.Column, selectedPosition.Row) as PlotViewer;

          if ((plotViewer != null) && (plotViewer != parent.ActiveControl))
            plotViewer.Select();
        }
      }//if parent

      if (redraw)
        Invalidate();

    } //UpdateSelectionState

    //
    // Protected Methods
    //

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      // Only a left press made while UpdateCursor shows a split cursor starts a resize.
      if (e.Button == MouseButtons.Left)
      {
        if (Cursor == Cursors.VSplit)
          CaptureColumn(e.Location);
        else if (Cursor == Cursors.HSplit)
          CaptureRow(e.Location);
      } //MouseButtons.Left

    } //OnMouseDown

    protected override void OnMouseMove(MouseEventArgs e)
    {
      // With no button held, a move only refreshes the cursor. With the left button held and a
      // drag recorded, the grabbed style changes by the pixels moved since the previous event.
      if (e.Button == MouseButtons.None)
      {
        UpdateCursor(e.Location);
      } //MouseButtons.None
      else if (e.Button == MouseButtons.Left && !m_DragPosition.IsEmpty)
      {
        SuspendLayout();

        if (Cursor == Cursors.VSplit && ResizedColumnStyle != null)
        {
          if (e.Location.X > m_DragPosition.X)
            ResizedColumnStyle.Width += e.Location.X - m_DragPosition.X;
          else
            if (e.Location.X < m_DragPosition.X)
            {
              // Shrinking stops before reaching zero. For example, a width of 40 moved 50 pixels
              // left gives -10, so the width stays 40.
              float minimum = ResizedColumnStyle.Width - (m_DragPosition.X - e.Location.X);

              if (minimum > 0)
                ResizedColumnStyle.Width = minimum;
            }
        } //VSplit
        else if (Cursor == Cursors.HSplit && ResizedRowStyle != null)
        {
          if (e.Location.Y > m_DragPosition.Y)
            ResizedRowStyle.Height += e.Location.Y - m_DragPosition.Y;
          else
            if (e.Location.Y < m_DragPosition.Y)
            {
              // Rows use the same floor, so a height never becomes zero or negative.
              float minimum = ResizedRowStyle.Height - (m_DragPosition.Y - e.Location.Y);

              if (minimum > 0)
                ResizedRowStyle.Height = minimum;
            }
        } //HSplit

        ResumeLayout(false);
        PerformLayout();

        // Storing this point makes the next move apply only its own delta, not the total distance
        // since the press.
        m_DragPosition = e.Location;
      } //MouseButtons.Left
      base.OnMouseMove(e);
    } //OnMouseMove

    protected override void OnMouseUp(MouseEventArgs e)
    {
      // Grabbing the last line may have raised ColumnCount or RowCount past the number of styles;
      // release trims each count back to its style count.
      if (ColumnCount > ColumnStyles.Count)
        ColumnCount = ColumnStyles.Count;

      if (RowCount > RowStyles.Count)
        RowCount = RowStyles.Count;

      base.OnMouseUp(e);

      // Clearing the drag point and both styles ends the drag, so later moves only update the
      // cursor.
      m_DragPosition = Point.Empty;

      ResizedColumnStyle = null;
      ResizedRowStyle = null;
    }  //OnMouseUp

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);

      // Reset cursor to default.

      if (Cursor != DefaultCursor)
        Cursor = DefaultCursor;
    }

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == 0x210)  //parent
      {
        // The low word of WParam is matched against two codes that trigger SelectCell. The message
        // always continues to the base handler.
        int hitCode = (int)m.WParam & 0xFFFF;

        if ((hitCode == 0x201) || (hitCode == 0x204))
          SelectCell();
      }
      base.WndProc(ref m);
    } //WndProc

    //
    // Private Methods
    //

    private void SelectCell()
    {
      // The cell is found from the current cursor position, converted to client coordinates, not
      // from the message data.
      Point mousePosition = PointToClient(MousePosition);

      Control childAtPoint = GetChildAtPoint(mousePosition);

      if (null != childAtPoint)
      {
        TableLayoutPanelCellPosition cellPosition;

        PlotViewer plotViewer = childAtPoint as PlotViewer;

        // A PlotViewer may store its own cell position in Tag, which then replaces its layout
        // cell. For any other child, the layout position is used, and the panel takes focus when
        // its container has no active control.
        if ((null != plotViewer) && (plotViewer.Tag is TableLayoutPanelCellPosition))
          cellPosition = (TableLayoutPanelCellPosition)plotViewer.Tag;
        else
        {
          cellPosition = GetCellPosition(childAtPoint);

          IContainerControl parent = GetContainerControl();

          if ((parent != null) && (parent.ActiveControl == null))
          {
            Select();
          }
        }

        // The event is raised only when a child lies under the cursor.
        m_CellClickedManager.RaiseEvent(cellPosition, this);
      }
    } //SelectCell

    private void UpdateCursor(Point mousePosition)
    {
      Cursor cursor = DefaultCursor;

      if (!(FixedColumns))
      {
        // Widths are summed to get each column's right edge, and X within one pixel of an edge
        // picks that line; the row-header edge is skipped. For example, widths 50, 100 and 100
        // give edges at 50, 150 and 250, so X = 149 matches the line after column 1.
        int[] widths = GetColumnWidths();

        if (widths.Length > RowHeaderColumnCount)
        {
          int accumulatedWidth = 0;

          for (int i = 0; i < widths.Length; i++)
          {
            accumulatedWidth += widths[i];

            if ((i >= RowHeaderColumnCount) && (mousePosition.X >= (accumulatedWidth - 1)) && (mousePosition.X <= (accumulatedWidth + 1)))
            {
              cursor = Cursors.VSplit;
              break;
            }
          }
        }
      }

      // Rows are tested only if no column line matched, and only lines under Percent-sized rows
      // qualify.
      if (!(FixedRows) && (cursor == DefaultCursor))
      {
        int[] heights = GetRowHeights();

        if (heights.Length > ColumnHeaderRowCount)
        {
          int accumulatedHeight = 0;

          for (int i = 0; i < heights.Length; i++)
          {
            accumulatedHeight += heights[i];

            if ((i >= ColumnHeaderRowCount) && (mousePosition.Y >= (accumulatedHeight - 1)) && (mousePosition.Y <= (accumulatedHeight + 1)) && (i < RowStyles.Count)
              && (RowStyles[i].SizeType == SizeType.Percent))
            {
              cursor = Cursors.HSplit;
              break;
            }
          }
        }
      }

      if (cursor != Cursor)
        Cursor = cursor;
    } //UpdateCursor

    private void CaptureRow(Point location)
    {
      // Resize rows to absolute sizes before changing

      int[] heights = GetRowHeights();

      // This finds the row whose bottom edge lies within one pixel of the press, skipping the
      // header row.
      if (heights.Length > ColumnHeaderRowCount)
      {
        int accumulatedHeight = 0;

        int index;

        for (index = 0; index < heights.Length; index++)
        {
          accumulatedHeight += heights[index];

          if ((index >= ColumnHeaderRowCount) && (Math.Abs(location.Y - accumulatedHeight) <= 1))
            break;
        } //for

        ResizedRowStyle = RowStyles[index];

        SuspendLayout();

        // Grabbing the bottom edge of the last row adds a row to the grid.
        if (index == heights.Length - 1)
          RowCount += 1;

        // Under Percent sizing, pixels added to one row would be treated as a relative weight.
        // Fixing each row at its measured height makes the drag move only the grabbed boundary.
        for (index = ColumnHeaderRowCount; index < heights.Length; index++)
        {
          RowStyles[index].SizeType = SizeType.Absolute;
          RowStyles[index].Height = heights[index];
        }//for

        ResumeLayout(false);
        PerformLayout();

        // Recording the press point starts the drag that OnMouseMove continues.
        m_DragPosition = location;
      }
    } //CaptureRow

    private void CaptureColumn(Point location)
    {
      // Resize columns to absolute sizes before changing

      int[] widths = GetColumnWidths();

      if (widths.Length > RowHeaderColumnCount)
      {
        int accumulatedWidth = 0;

        int index;

        for (index = 0; index < widths.Length; index++)
        {
          accumulatedWidth += widths[index];

          // For example, widths 50, 100 and 100 with a press at X = 151 stop at index 1, so column
          // 1's style is grabbed.
          if ((index >= RowHeaderColumnCount) && (Math.Abs(location.X - accumulatedWidth) <= 1))
            break;
        } //for

        ResizedColumnStyle = ColumnStyles[index];

        SuspendLayout();

        // Grabbing the right edge of the last column appends a column.
        if (index == widths.Length - 1)
          ColumnCount += 1;

        // The row-header column keeps its style; every other column becomes Absolute at its
        // measured width.
        for (index = RowHeaderColumnCount; index < widths.Length; index++)
        {
          ColumnStyles[index].SizeType = SizeType.Absolute;
          ColumnStyles[index].Width = widths[index];
        }//for

        ResumeLayout(false);
        PerformLayout();

        m_DragPosition = location;
      }
    } //CaptureColumn
  }
}
