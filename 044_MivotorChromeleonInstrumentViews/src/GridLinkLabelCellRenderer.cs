/*
 * Draws a grid cell as an underlined hyperlink and runs a supplied action when the cell is
 * clicked. A left-button press repaints the cell in ActiveLinkColor through DrawLink. The action
 * runs only if the left button is released over the same cell, and the cell is then repainted in
 * LinkColor. OnDraw copies the drawn style's Enabled value into m_Enabled, which the mouse-up and
 * cursor code read later. A disabled cell therefore shows gray text and a default cursor, and
 * ignores clicks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Handles painting of a specific cell.
    /// </summary>
    public class GridLinkLabelCellRenderer : GridStaticCellRenderer
    {
        #region Fields
        /// <summary>
        /// Set by a left-button press and cleared on release or cancel; OnGetCursor uses it to show
        /// a no-entry cursor while the pointer is dragged off the cell.
        /// </summary>
        bool m_IsMouseDown;
        /// <summary>
        /// OnDraw reads this to choose ActiveLinkColor over LinkColor; it is only raised inside
        /// DrawLink around a refresh call.
        /// </summary>
        bool m_DrawHotLink;
        /// <summary>
        /// Copied from style.Enabled on every OnDraw, so it holds the value of the most recently
        /// drawn cell, which need not be the cell under the mouse.
        /// </summary>
        bool m_Enabled = true;
        /// <summary>
        /// May be null, in which case a click only repaints the cell.
        /// </summary>
        readonly Action<GridStyleInfo> m_LinkAction;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridLinkLabelCellRenderer"/> class.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="cellModel">The cell model.</param>
        /// <param name="linkAction"></param>
        public GridLinkLabelCellRenderer(GridControlBase grid, GridCellModelBase cellModel, Action<GridStyleInfo> linkAction)
            : base(grid, cellModel)
        {
            m_IsMouseDown = false;
            m_DrawHotLink = false;
            LinkColor = Color.Blue;
            ActiveLinkColor = Color.Red;
            VisitedLinkColor = Color.Purple;
            
            m_LinkAction = linkAction; 
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color of initial link color
        /// </summary>
        /// <value>The color of the link.</value>
        public Color LinkColor { get; set; }

        /// <summary>
        /// Gets or sets the color of visited link.
        /// </summary>
        /// <value>The color of the visited link.</value>
        public Color VisitedLinkColor { get; set; }

        /// <summary>
        /// Gets or sets the color to draw the link when it is active.
        /// </summary>
        /// <value>The color of the active link.</value>
        public Color ActiveLinkColor { get; set; }
        #endregion

        #region Methods
        
        /// <summary>
        /// Asks the grid to repaint one cell. With useHotColor the flag is raised only for the
        /// refresh call and cleared right after it, so any paint outside that call uses LinkColor.
        /// </summary>
        private void DrawLink(bool useHotColor, int rowIndex, int colIndex)
        {
            if (useHotColor)
            {
                m_DrawHotLink = true;
            }
            Grid.RefreshRange(GridRangeInfo.Cell(rowIndex, colIndex), GridRangeOptions.None);

            // Reset hotColor
            m_DrawHotLink = false;
        }

        #endregion
    
        #region GridLinkLabelCellRenderer Members

        protected override void OnMouseDown(int rowIndex, int colIndex, MouseEventArgs e)
        {
            base.OnMouseDown(rowIndex, colIndex, e);
            if (e.Button == MouseButtons.Left)
            {
                // Repaints in the active color before the press is recorded.
                DrawLink(true, rowIndex, colIndex);
                m_IsMouseDown = true;
            }
        }

        protected override void OnMouseUp(int rowIndex, int colIndex, MouseEventArgs e)
        {
            base.OnMouseUp(rowIndex, colIndex, e);
            int xRowIndex;
            int yColIndex;
            // The release point can lie outside the pressed cell, so it is mapped back to a row
            // and column and compared with the pressed cell.
            Grid.PointToRowCol(new Point(e.X, e.Y), out xRowIndex, out yColIndex);
            if (xRowIndex == rowIndex && yColIndex == colIndex)
            {
                if (e.Button == MouseButtons.Left)
                {
                    var style = Grid.Model[xRowIndex, yColIndex];
                    if (m_LinkAction != null && m_Enabled)
                    {
                        // The action receives the model style of the clicked cell.
                        m_LinkAction(style);
                    }
                }
            }
            // Repaints in the normal color whether or not the action ran.
            DrawLink(false, rowIndex, colIndex);
            m_IsMouseDown = false;
        }

        protected override void OnCancelMode(int rowIndex, int colIndex)
        {
            base.OnCancelMode(rowIndex, colIndex);
            // A cancelled press must leave neither the drag cursor nor the hot color behind.
            m_IsMouseDown = false;
            m_DrawHotLink = false;
        }

        protected override Cursor OnGetCursor(int rowIndex, int colIndex)
        {
            int xRowIndex;
            int yColIndex;
            Point ptClient = Grid.PointToClient(Cursor.Position);
            Grid.PointToRowCol(ptClient, out xRowIndex, out yColIndex);
            GridStyleInfo style = Grid.Model[rowIndex, colIndex];
            // Example: with the pointer over this cell while it is disabled, the default cursor is
            // returned. Over another cell, the default cursor is returned, or Cursors.No while a
            // press that began here is still held. Over this cell while it is enabled, the hand
            // cursor is returned.
            if(xRowIndex == rowIndex && yColIndex == colIndex && !m_Enabled)
            {
                return base.OnGetCursor(rowIndex, colIndex);
            }
            if (xRowIndex != rowIndex || yColIndex != colIndex)
            {
                if (!m_IsMouseDown)
                {
                    return base.OnGetCursor(rowIndex, colIndex);
                }
                return Cursors.No;
            }
            return Cursors.Hand;
        }

        protected override int OnHitTest(int rowIndex, int colIndex, MouseEventArgs e, IMouseController controller)
        {
            // Returns 0 for the controller named OleDataSource so that this cell does not claim
            // that hit; every other controller gets 1.
            if (controller != null && controller.Name == "OleDataSource")
            {
                return 0;
            }
            return 1;
        }

        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            m_Enabled = style.Enabled;
            // The passed style is changed in place before the base draw uses it.
            style.Font.Underline = true;
            if(!style.Enabled)
            {
                style.TextColor = Color.Gray;
            }
            else
            {
                style.TextColor = m_DrawHotLink ? ActiveLinkColor : LinkColor;
            }
            base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
        }

        protected override void OnMouseHoverEnter(int rowIndex, int colIndex)
        {
            base.OnMouseHoverEnter(rowIndex, colIndex);
            // Repaints so that the cell is drawn in the normal color when the pointer enters.
            DrawLink(false, rowIndex, colIndex);
        }

        protected override void OnMouseHoverLeave(int rowIndex, int colIndex, EventArgs e)
        {
            base.OnMouseHoverLeave(rowIndex, colIndex, e);
            // Repaints so that the cell is drawn in the normal color when the pointer leaves.
            DrawLink(false, rowIndex, colIndex);
        }
        #endregion
    }
}
