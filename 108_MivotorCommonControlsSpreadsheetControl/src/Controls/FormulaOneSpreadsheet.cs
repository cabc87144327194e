/*
 * Draws the current sheet of its own Workbook and turns mouse and keyboard input into selection,
 * scrolling and in-cell editing. Pixel positions come from the sheet's sizes in points times
 * Scale, offset by the heading strip; CellBounds maps ranges to pixels and CellAt maps pixels back
 * to cells. A selection is an anchor cell plus the cell under the mouse, and it is stored on the
 * current sheet's cell renderer. Editing goes through a hidden TextBox placed over the active
 * cell: BeginEdit asks the renderer, and EndEdit commits or drops the text. A mouse press commits
 * any open edit first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FormulaOneLib;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// The spreadsheet control: shows the current sheet of its workbook (headings, gridlines, cells, objects,
    /// selection), selects cells with the mouse and the arrow keys, and edits the active cell (F2 or typing, Enter
    /// ends the edit through the renderer's EndEdit handlers). The wheel scrolls, or is handed to
    /// <see cref="ScrollMouseWheel"/> handlers first.
    /// </summary>
    public class FormulaOneSpreadsheet : UserControl
    {
        private readonly Workbook m_Workbook;
        private readonly SheetDialogs m_SheetDialogs;
        private readonly TextBox m_Editor;
        /// <summary>
        /// The cell (column, row) a drag selection started from, kept between mouse down and mouse
        /// move.
        /// </summary>
        private Point m_Anchor;

        public FormulaOneSpreadsheet()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            m_Workbook = new Workbook(this);
            m_SheetDialogs = new SheetDialogs(m_Workbook);
            // The editor lives hidden on the control and is shown only while a cell is being
            // edited.
            m_Editor = new TextBox { Visible = false, BorderStyle = BorderStyle.FixedSingle };
            m_Editor.KeyDown += OnEditorKeyDown;
            Controls.Add(m_Editor);
        }

        public IWorkbook Workbook
        {
            get { return m_Workbook; }
        }

        public ISheetDialogs SheetDialogs
        {
            get { return m_SheetDialogs; }
        }

        public event EventHandler<ExtendedMouseWheelEventArgs> ScrollMouseWheel;

        private Sheet CurrentSheet
        {
            get { return (Sheet)m_Workbook.CurrentSheet; }
        }

        private float Scale
        {
            // ViewScale is a percent and sheet sizes are in points. At 96 pixels per inch, a 100
            // percent view gives 96/72 ≈ 1.33 pixels per point, and 150 percent gives 2.
            get { return CurrentSheet.Engine.ViewScale / 100f * 96f / 72f; }
        }

        private float HeadingWidth
        {
            // The row headings are 30 points wide, which is 40 pixels at 100 percent.
            get { return CurrentSheet.Engine.ShowRowHeadings ? 30 * Scale : 0; }
        }

        private float HeadingHeight
        {
            get { return CurrentSheet.Engine.ShowColumnHeadings ? (float)(F1Sheet.StandardRowHeight * Scale) : 0; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!m_Workbook.IsVisible || CurrentSheet == null)
                return;
            F1Sheet sheet = CurrentSheet.Engine;
            bool headings = sheet.ShowRowHeadings || sheet.ShowColumnHeadings;
            // The sheet is drawn first, with the selection frame and markers drawn on top; cell
            // text comes from the current cell renderer.
            F1Painter.Draw(e.Graphics, sheet, ClientRectangle, sheet.TopRow, sheet.LeftColumn, F1Sheet.MaxRow, F1Sheet.MaxColumn,
                sheet.ViewScale, headings, sheet.ShowGridlines, (r, c) => CurrentSheet.CellRenderer.GetText(r, c));
            if (m_Workbook.ShowSelections && CurrentSheet.Selection != null)
            {
                using (var pen = new Pen(SystemColors.Highlight, 2))
                    e.Graphics.DrawRectangle(pen, CellBounds(CurrentSheet.Selection));
            }
            // Markers of the range renderers and of the cell renderer are framed one pixel wide; a
            // marker without a color is drawn blue.
            foreach (CellRenderer renderer in CurrentSheet.RangeRenderers.Concat(new[] { (CellRenderer)CurrentSheet.CellRenderer }))
            {
                foreach (var marker in renderer.Markers)
                {
                    using (var pen = new Pen(marker.Item2.IsEmpty ? Color.Blue : marker.Item2, 1))
                        e.Graphics.DrawRectangle(pen, CellBounds(marker.Item1));
                }
            }
        }

        /// <summary>The pixels of a range of the current sheet on the control.</summary>
        private Rectangle CellBounds(CellRange range)
        {
            F1Sheet sheet = CurrentSheet.Engine;
            // Offsets are in points from the first visible column or row. The right and bottom
            // edges use the index after the range, so the range's last cell lies inside the
            // rectangle. Example at 100 percent with 40-pixel headings: a cell 48 points right of
            // the left column starts at 40 + 64 = 104 pixels.
            float left = HeadingWidth + (float)F1Painter.Offset(sheet, sheet.LeftColumn, range.Left, false) * Scale;
            float right = HeadingWidth + (float)F1Painter.Offset(sheet, sheet.LeftColumn, range.Right + 1, false) * Scale;
            float top = HeadingHeight + (float)F1Painter.Offset(sheet, sheet.TopRow, range.Top, true) * Scale;
            float bottom = HeadingHeight + (float)F1Painter.Offset(sheet, sheet.TopRow, range.Bottom + 1, true) * Scale;
            return Rectangle.Round(RectangleF.FromLTRB(left, top, right, bottom));
        }

        /// <summary>The cell (column, row) under a point of the control.</summary>
        private Point CellAt(Point point)
        {
            F1Sheet sheet = CurrentSheet.Engine;
            // A column is passed while the point lies at or beyond its right edge, stopping at
            // MaxColumn. Example: with headings ending at 40 pixels and columns 64 pixels wide, X
            // = 130 passes the first column (edge 104) and stops in the second (edge 168), giving
            // LeftColumn + 1. A point over the headings gives the first visible cell.
            int column = sheet.LeftColumn;
            float x = HeadingWidth;
            while (column < F1Sheet.MaxColumn && x + F1Painter.ColumnPoints(sheet, column) * Scale <= point.X)
                x += (float)F1Painter.ColumnPoints(sheet, column++) * Scale;
            int row = sheet.TopRow;
            float y = HeadingHeight;
            while (row < F1Sheet.MaxRow && y + F1Painter.RowPoints(sheet, row) * Scale <= point.Y)
                y += (float)F1Painter.RowPoints(sheet, row++) * Scale;
            return new Point(column, row);
        }

        private void Select(Point anchor, Point cell)
        {
            // The point's X is the column and its Y the row.
            CurrentSheet.CellRenderer.Selection = new CellRange(anchor.X, anchor.Y, cell.X, cell.Y);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            // Any open edit is committed before the click moves the selection.
            EndEdit(true);
            if (CurrentSheet == null)
                return;
            Point cell = CellAt(e.Location);
            if (e.Button == MouseButtons.Left)
            {
                // With Shift held, the selection extends from the current selection's top-left
                // cell; otherwise the clicked cell becomes the anchor.
                m_Anchor = (ModifierKeys & Keys.Shift) != 0 && CurrentSheet.Selection != null ? new Point(CurrentSheet.Selection.Left, CurrentSheet.Selection.Top) : cell;
                Select(m_Anchor, cell);
            }
            // RaiseClick takes the row before the column, so the point's Y goes first; the right
            // button and a double click are passed as flags.
            CurrentSheet.RaiseClick(cell.Y, cell.X, e.Button == MouseButtons.Right, e.Clicks > 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Dragging with the left button stretches the selection from the anchor to the cell
            // under the mouse.
            if (e.Button == MouseButtons.Left && CurrentSheet != null)
                Select(m_Anchor, CellAt(e.Location));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (CurrentSheet != null)
                ((CellRenderer)CurrentSheet.CellRenderer).RaiseMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            var args = new ExtendedMouseWheelEventArgs(e, (ModifierKeys & Keys.Control) != 0);
            EventHandler<ExtendedMouseWheelEventArgs> handler = ScrollMouseWheel;
            // Handlers see the wheel first, together with whether Control is held; setting Handled
            // stops the scroll.
            if (handler != null)
                handler(this, args);
            if (!args.Handled && CurrentSheet != null)
                CurrentSheet.TopRow -= Math.Sign(e.Delta) * 3;
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            // Without this, the arrow keys would move focus away from the control instead of
            // reaching OnKeyDown.
            return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (CurrentSheet == null || CurrentSheet.Selection == null)
                return;
            CellRange selection = CurrentSheet.Selection;
            int dx = e.KeyCode == Keys.Left ? -1 : e.KeyCode == Keys.Right ? 1 : 0;
            int dy = e.KeyCode == Keys.Up ? -1 : e.KeyCode == Keys.Down ? 1 : 0;
            if (dx != 0 || dy != 0)
            {
                // An arrow key moves to the cell next to the selection's top-left, never before
                // row or column 0, and collapses a range to that one cell.
                var cell = new Point(Math.Max(0, selection.Left + dx), Math.Max(0, selection.Top + dy));
                Select(cell, cell);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F2)
            {
                BeginEdit(CurrentSheet.CellRenderer.Entry);
            }
            else if (e.KeyCode == Keys.Delete && !m_Workbook.ReadOnly)
            {
                // Delete clears only the values of the whole selection, and only when the workbook
                // can be edited.
                CurrentSheet.ClearRange(selection, ClearOption.Values, true);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // A printable key starts an edit with that character as the text.
            if (!char.IsControl(e.KeyChar) && CurrentSheet != null && CurrentSheet.Selection != null)
                BeginEdit(e.KeyChar.ToString());
        }

        private void BeginEdit(string text)
        {
            // There is no edit in a read-only workbook, on a protected active cell, or when the
            // renderer refuses; the editor then stays hidden.
            if (m_Workbook.ReadOnly || CurrentSheet.CellRenderer.IsActiveCellProtected || !((CellRenderer)CurrentSheet.CellRenderer).BeginEdit(text))
                return;
            CellRange active = CurrentSheet.Selection;
            // The editor covers only the selection's top-left cell, and the caret goes after the
            // text so typing continues from there.
            m_Editor.Bounds = CellBounds(new CellRange(active.Left, active.Top));
            m_Editor.Text = text;
            m_Editor.Visible = true;
            m_Editor.Focus();
            m_Editor.SelectionStart = m_Editor.Text.Length;
        }

        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the text and Escape throws it away; both hide the editor.
            if (e.KeyCode == Keys.Enter)
            {
                EndEdit(true);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                EndEdit(false);
                e.Handled = true;
            }
        }

        private void EndEdit(bool commit)
        {
            // Does nothing when no edit is open, so OnMouseDown can call it on every click.
            if (!m_Editor.Visible)
                return;
            m_Editor.Visible = false;
            if (commit)
                ((CellRenderer)CurrentSheet.CellRenderer).CommitEdit(m_Editor.Text);
            // Focus goes back to the control so that keys again move the selection.
            Focus();
        }
    }
}
