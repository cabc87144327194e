using System;
using System.Globalization;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A tool strip text box that finds its text in the cells of a grid: <see cref="FindNext"/> and
    /// <see cref="FindPrevious"/> move the grid's current cell to the next or previous cell, row by row from the
    /// current cell and around, whose shown text holds the text (ignoring case). Enter finds the next one.
    /// </summary>
    public class ToolStripGridTextFinder : ToolStripTextBox
    {
        /// <summary>The grid searched; null where none.</summary>
        public GridControlBase Grid { get; set; }

        /// <summary>Moves to the next cell that holds the text; false where none does.</summary>
        public bool FindNext()
        {
            return Find(1);
        }

        /// <summary>Moves to the previous cell that holds the text; false where none does.</summary>
        public bool FindPrevious()
        {
            return Find(-1);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter)
            {
                FindNext();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private bool Find(int direction)
        {
            GridControlBase grid = Grid;
            if (grid == null || string.IsNullOrEmpty(Text) || grid.RowCount < 1 || grid.ColCount < 1)
                return false;

            int firstRow = 1, firstCol = 1;
            int rows = grid.RowCount, cols = grid.ColCount;
            int count = rows * cols;
            GridCurrentCell current = grid.CurrentCell;
            int start = current.HasCurrentCell && current.RowIndex >= firstRow && current.ColIndex >= firstCol
                ? (current.RowIndex - firstRow) * cols + current.ColIndex - firstCol
                : (direction > 0 ? -1 : count);

            CompareInfo compare = CultureInfo.CurrentCulture.CompareInfo;
            for (int step = 1; step <= count; step++)
            {
                int index = ((start + direction * step) % count + count) % count;
                int row = firstRow + index / cols, col = firstCol + index % cols;
                string text = grid.GetViewStyleInfo(row, col).FormattedText;
                if (!string.IsNullOrEmpty(text) && compare.IndexOf(text, Text, CompareOptions.IgnoreCase) >= 0)
                {
                    current.MoveTo(row, col);
                    grid.ScrollCellInView(row, col);
                    return true;
                }
            }

            return false;
        }
    }
}
