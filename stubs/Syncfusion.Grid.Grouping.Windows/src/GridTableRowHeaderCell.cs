// Stand-in for the row header cell of the Syncfusion grouping grid (Syncfusion.Grid.Grouping.Windows:
// GridTableRowHeaderCellModel and its renderer): a header cell of a table control whose text a derived
// renderer may draw itself (OnDrawDisplayText); by default the cell's text is drawn as a header's.
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
    [Serializable]
    public class GridTableRowHeaderCellModel : GridHeaderCellModel
    {
        public GridTableRowHeaderCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridTableRowHeaderCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridTableRowHeaderCellRenderer(control, this);
        }
    }

    public class GridTableRowHeaderCellRenderer : GridHeaderCellRenderer
    {
        public GridTableRowHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        /// <summary>The table control the cell is drawn in.</summary>
        public new GridTableControl Grid
        {
            get { return (GridTableControl)base.Grid; }
        }

        /// <summary>Whether the grid draws for a printer.</summary>
        protected bool PrintingMode
        {
            get { return base.Grid.PrintingMode; }
        }

        /// <summary>Draws the header (its image) and then its text through <see cref="OnDrawDisplayText"/>.</summary>
        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            string text = style.Text;
            style.Text = string.Empty;
            base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
            style.Text = text;
            OnDrawDisplayText(g, clientRectangle, rowIndex, colIndex, style);
        }

        /// <summary>Draws the cell's text in <paramref name="textRectangle"/>.</summary>
        protected virtual void OnDrawDisplayText(Graphics g, Rectangle textRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            GridStaticCellRenderer.DrawText(g, style.Text, style.GdipFont, textRectangle, style, style.TextColor, base.Grid.IsRightToLeft());
        }
    }
}
