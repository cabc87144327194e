/*
 * Replaces the grid's default push button with one that draws its own pressed, flat or inactive
 * state. It then paints the cell style's BackgroundImage on top as an icon. The renderer swaps the
 * buttons in its constructor, and all drawing happens in ImageCellButton.Draw.
 */
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Handles painting of a specific cell.
    /// </summary>
    public class GridPushButtonImageCellRenderer : GridPushButtonCellRenderer
    {

        private ImageCellButton m_PushButton;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridPushButtonImageCellRenderer"/> class.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="cellModel">The cell model.</param>
        public GridPushButtonImageCellRenderer(GridControlBase grid, GridPushButtonImageCellModel cellModel)
            : base(grid, cellModel)
        {
            // Removes the button at index 0 that the base renderer created, so the image button
            // takes its place.
            RemoveButton(GetButton(0));
            AddButton(m_PushButton = new ImageCellButton(this));
        }

        #endregion

        private class ImageCellButton : GridCellButton
        {
            static ImageCellButton()
            {
                // Created once for the type and shared by every instance, from a resource name
                // prefix and this type's assembly.
                m_IconPainter = new GridIconPaint("ImagePushButton.", typeof(ImageCellButton).Assembly);
            }

            public ImageCellButton(GridPushButtonCellRenderer control)
                : base(control)
            {
            }

            public override void Draw(Graphics graphics, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
            {
                base.Draw(graphics, rowIndex, colIndex, bActive, style);
                
                var hovering = IsHovering(rowIndex, colIndex);
                var isDown = IsMouseDown(rowIndex, colIndex);
                var disabled = ( ! style.Clickable );

                //
                // Determine the button state
                //
                var button = ButtonState.Normal;
                // State trace: a non-clickable cell gives Flat and Inactive. A clickable cell that
                // is neither hovered nor pressed gives Flat. A hovered cell alone stays Normal. A
                // pressed cell additionally gets Pushed.
                if (disabled)
                {
                    button |= ButtonState.Flat | ButtonState.Inactive;
                }
                else if (!hovering && !isDown)
                {
                    button |= ButtonState.Flat;
                }

                var offset = Point.Empty;
                if (isDown)
                {
                    // Shifts the icon one pixel right and one down so that it moves with the
                    // pressed button face.
                    offset = new Point(1, 1);
                    button |= ButtonState.Pushed;
                }

                //
                // Draw the button
                //
                DrawButton(graphics, Bounds, button, style);

                //
                // Draw the image
                //
                var bitmap = style.BackgroundImage as Bitmap;
                // Only a Bitmap background is painted; any other image type, or none, leaves just
                // the button.
                if (bitmap != null)
                {
                    m_IconPainter.PaintIcon(graphics, Bounds, offset, bitmap, Color.Black);
                }
            }

            private static GridIconPaint m_IconPainter;

        }
    }
}
