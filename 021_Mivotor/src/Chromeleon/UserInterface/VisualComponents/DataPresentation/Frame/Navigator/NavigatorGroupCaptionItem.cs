/*
 * Draws and sizes a caption row for groups nested inside another caption item. Each level is
 * indented 15 pixels more than its parent. The row is four fifths of the base height. The top
 * fifth of the row is kept as a margin above the text area, and a thin rule near the bottom sets
 * the group apart. An optional image is centered vertically at the indent, and the caption text
 * follows it. The image's position relative to the row is kept in RecentImageLocation.
 */
using Syncfusion.Windows.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// A group caption item which is suitable for caption items that have further sub captions as its children.
    /// </summary>
    public class NavigatorGroupCaptionItem : NavigatorCaptionItem
    {

        /// <summary>
        /// Creates a new group item.
        /// </summary>
        /// <param name="parent">Parent's left margin is used to calculate child's left margin.</param>
        public NavigatorGroupCaptionItem(NavigatorCaptionItem parent) : base(parent.Environment)
        {
            // Indentation adds up down the tree: a parent at 0 gives 15, and its child group gives
            // 30.
            this.LeftMargin = parent.LeftMargin + 15;
        }

        public override void MeasureItem(MeasureItemEventArgs e)
        {
            base.MeasureItem(e);
            // Integer division rounds down before multiplying, so a base height of 25 gives 20 and
            // 23 gives 16.
            e.ItemHeight = (e.ItemHeight / 5) * 4;
        }

        protected override void DrawItemForeground(DrawItemEventArgs e)
        {
            // Without a font of its own, the caption font is built once from the list's item font
            // and kept for later paints.
            if (Font == null)
                Font = MakeCaptionFontFromItemFont(e.Font);

            int verticalTextMarginHeight;
            Rectangle textBounds;
            int x, y;
            Rectangle ruleRectangle;
            Color ruleColor;
            Brush ruleBrush;
            Size imageSizeInItem;
            int imageYLocation;
            Rectangle imageBounds;
            Font captionFont;
            int captionYCoord;
            Color captionColor;
            Brush captionBrush;

            // For a 20-pixel row this is 4, so the text area starts 4 pixels down and is 16 pixels
            // high.
            verticalTextMarginHeight = (e.Bounds.Height / 5);
            textBounds = new Rectangle(e.Bounds.Left, e.Bounds.Top + verticalTextMarginHeight, e.Bounds.Width, e.Bounds.Height - verticalTextMarginHeight);
            x = textBounds.Left + base.LeftMargin;
            y = textBounds.Top;

            //Paint the grey line
            ruleRectangle = new Rectangle(x, textBounds.Bottom - 3, textBounds.Width - x, 1);
            ruleColor = Office2007Colors.Default.GroupBarSelectedColorDark;
            using (ruleBrush = new SolidBrush(ruleColor))
            {
                e.Graphics.FillRectangle(ruleBrush, ruleRectangle);
            }

            //Paint the image if any
            if (Image != null)
            {
                imageSizeInItem = Image.Size;
                imageYLocation = y + ((textBounds.Height - imageSizeInItem.Height) / 2);
                imageBounds = new Rectangle(x, imageYLocation, Image.Width, Image.Height);
                // Stored relative to the row's own bounds, not the control: the subtractions
                // remove the row's left edge and its top, giving 0-based coordinates.
                RecentImageLocation = new Rectangle(x - (textBounds.Left), imageYLocation - (textBounds.Top) + verticalTextMarginHeight,
                    Image.Width, Image.Height);
                e.Graphics.DrawImage(Image, imageBounds);

                // Move over for caption
                x += imageSizeInItem.Width + 1;
            }
            else
            {
                RecentImageLocation = Rectangle.Empty;
            }

            //Paint the Caption if any
            if (!String.IsNullOrEmpty(Text))
            {
                // Text is centered vertically in the text area using the height of whichever font
                // is drawn.
                captionFont = (Font == null) ? e.Font : Font;
                captionYCoord = y + ((textBounds.Height - captionFont.Height) / 2);
                captionColor = Office2007Colors.Default.GroupBarItemTextColor;
                using (captionBrush = new SolidBrush(captionColor))
                {
                    e.Graphics.DrawString(Text, captionFont, captionBrush, x, captionYCoord);
                }
            }
        }
    }
}
