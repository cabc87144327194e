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

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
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
