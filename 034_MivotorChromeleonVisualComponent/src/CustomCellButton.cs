/*
 * Handles and draws a grid cell button that shows the Browse resource image over a standard button
 * face. A click on a cell that is not the current cell only moves the current cell there. The base
 * click runs only when the click is in the cell that is already current.
 */
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class CustomCellButton : GridCellButton
    {
        public CustomCellButton(GridTextBoxCellRenderer control)
            :base(control)
        {
        }

       /// <summary>
       /// Derived to select the specific cell rather the dropdown opens for all selected cells.
       /// </summary>
        protected override void OnClicked(GridCellEventArgs e)
        {
            if (Grid.CurrentCell.RowIndex != e.RowIndex || Grid.CurrentCell.ColIndex != e.ColIndex)
            {
                // Moves the current cell and skips base.OnClicked, so clicking another cell's
                // button selects that cell instead of opening the drop-down for the previous
                // selection.
                Grid.CurrentCell.MoveTo(e.RowIndex, e.ColIndex);
            }
            else
            {
                base.OnClicked(e);
            }
        }

        public override void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            base.Draw(g, rowIndex, colIndex, bActive, style);
            
            bool hover = this.IsHovering(rowIndex, colIndex);
            bool mouseDown = this.IsMouseDown(rowIndex, colIndex);
            
            ButtonState state = ButtonState.Normal;
            // A non-clickable style draws flat and inactive. A clickable button draws flat unless
            // it is hovered or pressed, and pressing adds Pushed.
            if ((style.Clickable == false))
            {
                state |= ButtonState.Flat | ButtonState.Inactive;
            }
            else if (!hover && !mouseDown)
            {
                state |= ButtonState.Flat;
            }
            if (mouseDown)
            {
                state |= ButtonState.Pushed;
            }
           
            this.DrawButton(g, this.Bounds, state, style);

            Rectangle region = new Rectangle();
            
            // Centers the image horizontally with integer division and aligns it to the top, at
            // its own size. For bounds at X 80 with width 20 and an image 16 wide, X is 80 + (10 -
            // 8) = 82.
            region.X = Bounds.X + (Bounds.Width/2 - Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Browse.Width/2);
            region.Y = Bounds.Y;
            region.Width = Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Browse.Width;
            region.Height = Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Browse.Height;
            Rectangle srcRegion = new Rectangle(new Point(0, 0), Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Browse.Size);
            g.DrawImage(Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Browse, region, srcRegion, GraphicsUnit.Pixel);
        }
    }
   
}
