/*
 * Draws a bound grid cell's text as a hyperlink and raises the cell model's link-click when its
 * text is clicked. The row's ISequenceQueueUiItem decides the mode: a missing, in-transit or
 * transition-error item gets plain text, no hand cursor and no clicks. OnDraw paints the cell and
 * records the text bounds that OnMouseUp and OnGetCursor later test. Mouse and hover handlers
 * redraw the cell through DrawLink, which sets the hot flag so that OnDraw picks the active color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class LinkLabelCellRenderer : GridStaticCellRenderer
    {
        private bool m_DrawHotLink;
        private Rectangle m_LinkTextBounds;
        private LinkLabelCellModel m_CellModel;

        #region Constructor

        public LinkLabelCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            // Gives access to RaiseLinkClicked and the optional IsCellVisited callback.
            m_CellModel = cellModel as LinkLabelCellModel;

            ActiveLinkColor = Color.Red;
            VisitedLinkColor = Color.Purple;
            NormalLinkColor = Color.Blue;
        }
        #endregion

        /// <summary>
        /// Maps the grid row to the binder's list position, then reads that entry from the
        /// CurrencyManager of the bound source. It returns null when the position is outside the
        /// list or the entry is not a queue item.
        /// </summary>
        private ISequenceQueueUiItem QueueItemFromRowIndex(int rowIndex)
        {
            var grid = (GridDataBoundGrid)Grid;
            var itemIndex = grid.Binder.RowIndexToPosition(rowIndex);

            var dataManager = (CurrencyManager)Grid.BindingContext[grid.DataSource];
            if (itemIndex >= 0 && itemIndex < dataManager.List.Count)
            {
                return dataManager.List[itemIndex] as ISequenceQueueUiItem;
            }
            return null;
        }
        /// <summary>
        /// A null item counts as in transit, so such rows never behave as links.
        /// </summary>
        private bool QueueItemInTransit(int rowIndex)
        {
            var item = QueueItemFromRowIndex(rowIndex);
            return item == null ||
                   item.RunState == SequenceQueueItemState.InTransit ||
                   item.RunState == SequenceQueueItemState.TransitionError;
        }

        public Color NormalLinkColor { get; set; }
        public Color VisitedLinkColor { get; set; }
        public Color ActiveLinkColor { get; set; }

        /// <summary>
        /// The hot flag is true only while RefreshRange runs, so the active color shows only if
        /// OnDraw runs inside that call. Otherwise the cell paints in its normal or visited color.
        /// </summary>
        private void DrawLink(bool useHotColor, int rowIndex, int colIndex)
        {
            if (useHotColor)
                m_DrawHotLink = true;
            Grid.RefreshRange(GridRangeInfo.Cell(rowIndex, colIndex), GridRangeOptions.None);
            m_DrawHotLink = false;
        }

        protected override void OnMouseDown(int rowIndex, int colIndex, MouseEventArgs e)
        {
            base.OnMouseDown(rowIndex, colIndex, e);
            DrawLink(true, rowIndex, colIndex);
        }

        protected override void OnMouseUp(int rowIndex, int colIndex, MouseEventArgs e)
        {
            base.OnMouseUp(rowIndex, colIndex, e);
            // A click fires only for an idle row, and only when the release point lies within the
            // text bounds from the last OnDraw.
            if (!QueueItemInTransit(rowIndex))
            {
                var mouseLoc = new Point(e.X, e.Y);
                if (m_LinkTextBounds.Contains(mouseLoc))
                {
                    m_CellModel.RaiseLinkClicked(rowIndex, colIndex);
                }
            }
            // Repaints the cell in its non-active color after every release, whether or not a
            // click was raised.
            DrawLink(false, rowIndex, colIndex);
        }


        protected override void OnCancelMode(int rowIndex, int colIndex)
        {
            base.OnCancelMode(rowIndex, colIndex);
            // Clears the flag without a repaint, so the next draw uses the normal or visited
            // color.
            m_DrawHotLink = false;
        }

        protected override Cursor OnGetCursor(int rowIndex, int colIndex)
        {
            // Cursor.Position is in screen coordinates, so it is converted to grid client
            // coordinates before the bounds test.
            var mouseLoc = Grid.PointToClient(Cursor.Position);
            return m_LinkTextBounds.Contains(mouseLoc) && !QueueItemInTransit(rowIndex) ? Cursors.Hand : base.OnGetCursor(rowIndex, colIndex);
        }

        protected override int OnHitTest(int rowIndex, int colIndex, MouseEventArgs e, IMouseController controller)
        {
            // Reports no hit for the controller named "OleDataSource" and a hit for every other
            // controller.
            return controller != null && controller.Name == "OleDataSource" ? 0 : 1;
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            if (QueueItemInTransit(rowIndex))
            {
                style.Font.Underline = false;
                style.TextColor = SystemColors.ControlText;
            }
            else
            {
                style.Font.Underline = true;
                if (m_DrawHotLink)
                {
                    style.TextColor = ActiveLinkColor;
                }
                else
                {
                    // Without an IsCellVisited callback, every link uses NormalLinkColor.
                    if (m_CellModel.IsCellVisited != null && m_CellModel.IsCellVisited(rowIndex, colIndex))
                        style.TextColor = VisitedLinkColor;
                    else
                        style.TextColor = NormalLinkColor;
                }
            }

            base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);

            // The bounds are the cell minus its margins, narrowed to the measured text width. For
            // example, a 200-pixel inner width with 80-pixel text gives 80, while 300-pixel text
            // stays at 200.
            m_LinkTextBounds = RemoveMargins(clientRectangle, style);
            m_LinkTextBounds.Width = Math.Min(TextRenderer.MeasureText(g, style.Text, style.GdipFont).Width, m_LinkTextBounds.Width);
        }

        protected override void OnMouseHoverEnter(int rowIndex, int colIndex)
        {
            base.OnMouseHoverEnter(rowIndex, colIndex);
            // Hovering shows the active color, and leaving the cell restores it.
            DrawLink(true, rowIndex, colIndex);
        }

        protected override void OnMouseHoverLeave(int rowIndex, int colIndex, EventArgs e)
        {
            base.OnMouseHoverLeave(rowIndex, colIndex, e);
            DrawLink(false, rowIndex, colIndex);
        }
    }
}
