/*
 * Defines a text-box grid cell type whose renderer reserves a 20-pixel strip at the right edge of
 * the cell for a CustomCellButton. ButtonCellModel creates a ButtonCellRenderer for a grid control
 * and widens its preferred size by the same 20 pixels. ButtonCellRenderer lays the button out in
 * that strip. While the cell is read-only, the renderer does not draw the button, open the
 * drop-down or start editing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    #region ButtonCellModel

    [Serializable]
    public class ButtonCellModel : GridTextBoxCellModel
    {
        protected ButtonCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Only the deserialization constructor sets the button bar to 20 by 20; the grid
            // constructor keeps the base size.
            ButtonBarSize = new Size(20, 20);
        }

        public ButtonCellModel(GridModel grid)
            : base(grid)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new ButtonCellRenderer(control, this);
        }

        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds GridQueryBounds)
        {
            Size size = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex, style, GridQueryBounds);
            // Adds 20 pixels to the base width to match the strip that OnLayout carves out for the
            // button, so auto-sizing leaves room for it; the height is unchanged.
            return new Size(size.Width + 20, size.Height);
        }

        /// <summary>
        /// Given a string that contains the value, apply it into the style's cell value.
        /// </summary>
        /// <param name="style">The style to apply the text into.</param>
        /// <param name="text">The textual representation of the value</param>
        /// <param name="textInfo">can be none</param>
        /// <returns>true is the value could be applied; false otherwise.</returns>
        public override bool ApplyFormattedText(GridStyleInfo style, string text, int textInfo)
        {
            //Cell data cannot be set to null in grid so empty strings are set to an empty string for the CellValue property.
            if (String.Equals(text, string.Empty))
            {
                style.CellValue = string.Empty;
                // Returns true without calling the base, so no base parsing or conversion runs for
                // empty input.
                return true;
            }
            else
            {
                return base.ApplyFormattedText(style, text, textInfo);
            }
        }
    }

    #endregion

    #region ButtonCellRenderer

    public class ButtonCellRenderer : GridTextBoxCellRenderer
    {
        #region Construction

        public ButtonCellRenderer(GridControlBase grid, GridTextBoxCellModel cellModel)
            : base(grid, cellModel)
        {
            // Each renderer gets one CustomCellButton, and OnLayout writes that button's bounds
            // into slot 0.
            AddButton(new CustomCellButton(this));
        }

        #endregion Construction

        #region Methods

        #region GridTextBoxCellRendererBase Overrides

        protected override void OnDrawCellButton(GridCellButton button, Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
        {
            // On a read-only cell no button is drawn, so the 20-pixel strip stays empty.
            if (!this.IsReadOnly())
                base.OnDrawCellButton(button, g, rowIndex, colIndex, bActive, style);
        }

        protected override void OnShowDropDown()
        {
            if (!this.IsReadOnly())
                base.OnShowDropDown();
        }

        protected override bool OnStartEditing()
        {
            // Short-circuits, so base editing never starts on a read-only cell.
            return !this.IsReadOnly() && base.OnStartEditing(); ;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Keys.Enter and Keys.Return share one value, so this is a single test for the Enter
            // key. It returns focus to the grid before the base key handling runs.
            if ((e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) && !Grid.Focused)
            {
                Grid.Focus();
            }
            base.OnKeyUp(e);
        }

        /// <summary>
        /// The empty body means the base view-style preparation does not run for this renderer.
        /// </summary>
        public override void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
        {
        }

        protected override Rectangle OnLayout(
         int rowIndex, int colIndex, GridStyleInfo style,
         Rectangle innerBounds, Rectangle[] buttonsBounds)
        {
            // Example: inner bounds spanning x 0 to 100 and y 0 to 18 give a strip from x 80 to
            // 100. The 20 by 20 button is centered in that strip, and the text area is narrowed to
            // 80 pixels wide.
            Rectangle rect = Rectangle.FromLTRB(
                innerBounds.Right - 20
                , innerBounds.Top, innerBounds.Right, innerBounds.Bottom);
            buttonsBounds[0] = GridUtil.CenterInRect(rect, new Size(20, 20));
            innerBounds.Width -= 20;

            return innerBounds;
        }
        #endregion GridTextBoxCellRendererBase Overrides

        #endregion Methods
    }

    #endregion ButtonCellRenderer
}
