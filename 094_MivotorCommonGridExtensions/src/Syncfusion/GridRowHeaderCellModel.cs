using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using global::Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Common.GridExtensions.Syncfusion
{
    /// <summary>
    /// The row header cell type of the grids: a header cell that marks the current row with an arrow.
    /// </summary>
    [Serializable]
    public class GridRowHeaderCellModel : GridHeaderCellModel
    {
        public GridRowHeaderCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridRowHeaderCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridRowHeaderCellRenderer(control, this);
        }
    }

    public class GridRowHeaderCellRenderer : GridHeaderCellRenderer
    {
        public GridRowHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        /// <summary>The grouping grid's table control the header belongs to (null in a plain grid).</summary>
        public global::Syncfusion.Windows.Forms.Grid.Grouping.GridTableControl TableControl
        {
            get { return Grid as global::Syncfusion.Windows.Forms.Grid.Grouping.GridTableControl; }
        }

        /// <summary>The text the header of row <paramref name="rowIndex"/> shows (the style's text).</summary>
        protected virtual string GetRowHeaderText(int rowIndex, int colIndex, GridStyleInfo style)
        {
            return style.Text;
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            string text = GetRowHeaderText(rowIndex, colIndex, style);
            if (text != style.Text)
            {
                style.Text = text;
            }
            if (Grid.CurrentCell.RowIndex == rowIndex && string.IsNullOrEmpty(style.Text))
            {
                TextRenderer.DrawText(g, "\u25BA", style.GdipFont, clientRectangle, SystemColors.ControlText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                return;
            }
            base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
        }
    }
}
