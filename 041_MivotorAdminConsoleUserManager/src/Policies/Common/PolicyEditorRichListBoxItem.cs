/*
 * Draws one policy entry in an owner-drawn RichListBox: a caption with an icon, optionally
 * followed by indented info lines, plus an optional delete button among the tail controls.
 * MeasureItem derives the item height from the caption font, the info font and the number of info
 * lines. The foreground drawing uses the same spacing, so the two must change together. Replacing
 * the info lines with a different count re-inserts the item into its owner so that its height is
 * measured again. With info lines the layout uses a 32-pixel icon and top-aligned text; without
 * them it uses a 16-pixel icon and a vertically centred caption, over a flat background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    internal class PolicyEditorRichListBoxItem : RichListBoxItem
    {
        #region # // --- Init / Dispose ---

        public PolicyEditorRichListBoxItem()
        {
            // Keeps tail controls such as the delete button at the top of the item, level with the
            // caption, when info lines make the item taller.
            this.TailControlAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment.Top;
        }

        #endregion

        /// <summary>
        /// Private copy of the lines. Null and an empty list both count as zero lines.
        /// </summary>
        private List<string> m_InfoText;

        public IEnumerable<string> InfoTextLines
        {
            get
            {
                return m_InfoText;
            }
            set
            {
                int previousInfoTextLineCount = this.InfoTextLineCount;
                // Copies the sequence, so later changes to the caller's collection do not reach
                // the item.
                m_InfoText = value == null ? null : new List<string>(value);
                int currentInfoTextLineCount = this.InfoTextLineCount;
                // Only a change in line count alters the height. Removing the item and reinserting
                // it at its old index makes the owner measure it again; the selected index is
                // saved first and restored, because the removal changes it.
                if (previousInfoTextLineCount != currentInfoTextLineCount && this.Owner != null)
                {
                    int itemIndex = this.Owner.Items.IndexOf(this);
                    if (itemIndex >= 0)
                    {
                        RichListBox listBox = this.Owner;
                        int selectedItemIndex = listBox.SelectedIndex;
                        listBox.Items.Remove(this);
                        listBox.Items.Insert(itemIndex, this);
                        listBox.SelectedIndex = selectedItemIndex;
                    }
                }
                // Repaints even when the count is unchanged, since the text may differ.
                this.Invalidate();
            }
        }

        public int InfoTextLineCount
        {
            get
            {
                if (m_InfoText == null)
                {
                    return 0;
                }
                else
                {
                    return m_InfoText.Count;
                }
            }
        }

        protected Font CaptionFont
        {
            get
            {
                // A detached item falls back to the system caption font. Once the item is owned,
                // the owner's font is used for both measuring and drawing.
                if (this.Owner == null)
                {
                    return SystemFonts.CaptionFont;
                }
                else
                {
                    return this.Owner.Font;
                }
            }
        }

        protected Font InfoFont
        {
            get
            {
                return SystemFonts.DialogFont;
            }
        }

        private RichListBoxItemButton m_DeleteButton;

        public RichListBoxItemButton DeleteButton
        {
            get
            {
                return m_DeleteButton;
            }
            set
            {
                m_DeleteButton = value;
            }
        }

        public override void MeasureItem(MeasureItemEventArgs e)
        {
            if (this.Owner == null)
            {
                // A detached item leaves the event arguments unchanged.
                return;
            }

            e.ItemWidth = this.Owner.ClientSize.Width;

            Font captionFont = this.CaptionFont;
            Font infoFont = this.InfoFont;

            // The height is the caption height, plus each info line's font height with a one-pixel
            // gap, plus two pixels for the spacing above and below the caption. Example: with
            // 13-pixel caption and info fonts, two lines give 13 + 2 × 14 + 2 = 43 pixels, while
            // no lines give 15, which is raised to the minimum of 20.
            int itemHeight = captionFont.Height + this.InfoTextLineCount * (infoFont.Height + 1) + 2;

            int minimalItemHeight = 20;
            if (itemHeight < minimalItemHeight)
            {
                itemHeight = minimalItemHeight;
            }

            e.ItemHeight = itemHeight;
        }

        // --- background versions ---

        private void DrawItemBackgroundWithCaptionArea(DrawItemEventArgs e)
        {
            Color captionAreaColor1;
            Color captionAreaColor2;
            Color groundAreaColor;
            if (this.Selected)
            {
                captionAreaColor1 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarSelectedColorDark;
                captionAreaColor2 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarSelectedColorDark;
                groundAreaColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarSelectedColorLight;
            }
            else
            {
                captionAreaColor1 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemColorDark;
                captionAreaColor2 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemColorDark;
                groundAreaColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemColorLight;
            }

            Font captionFont = this.CaptionFont;
            int captionAreaHeight = captionFont.Height + 2;

            Rectangle captionAreaRectangle = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, captionAreaHeight);
            Rectangle groundAreaRectangle = new Rectangle(e.Bounds.Left, e.Bounds.Top + captionAreaHeight, e.Bounds.Width, e.Bounds.Height - captionAreaHeight);

            using (Brush captionAreaBrush = new SolidBrush(captionAreaColor1))
            {
                e.Graphics.FillRectangle(captionAreaBrush, captionAreaRectangle);
            }

            using (Brush groundAreaBrush = new LinearGradientBrush(e.Bounds, groundAreaColor, captionAreaColor2, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(groundAreaBrush, groundAreaRectangle);
            }
        }

        private void DrawItemBackgroundWithoutCaptionArea(DrawItemEventArgs e)
        {
            Color itemColor1;
            Color itemColor2;
            if (this.Selected)
            {
                itemColor1 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarSelectedColorDark;
                itemColor2 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarSelectedColorLight;
            }
            else
            {
                itemColor1 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemColorDark;
                itemColor2 = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemColorLight;
            }

            Font captionFont = this.CaptionFont;

            using (Brush itemBrush = new LinearGradientBrush(e.Bounds, itemColor2, itemColor1, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(itemBrush, e.Bounds);
            }
        }

        private void DrawItemBackgroundSimple(DrawItemEventArgs e)
        {
            Color backColor;
            // The selection colour takes precedence. Otherwise the owner's back colour is used,
            // and a detached item falls back to the light item colour.
            if (this.Selected)
            {
                backColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarSelectedColorDark;
            }
            else if (this.Owner != null)
            {
                backColor = this.Owner.BackColor;
            }
            else
            {
                backColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemColorLight;
            }

            Font captionFont = this.CaptionFont;

            using (Brush backBrush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
            }
        }

        // --- foreground versions ---

        private void DrawItemForegroundWithInfoText(DrawItemEventArgs e)
        {
            // Nothing is drawn for a detached item.
            if (this.Owner == null)
            {
                return;
            }

            int x = e.Bounds.Left + this.LeftMargin;
            int y = e.Bounds.Top;

            int iconWidthAndHeight = 32;

            if (this.Image != null)
            {
                // Centres the 32-pixel icon vertically. For example, a 43-pixel item places it (43
                // − 32) / 2 = 5 pixels below the top, using integer division.
                int iconTop = e.Bounds.Top + (e.Bounds.Height - iconWidthAndHeight) / 2;

                Rectangle iconRectangle = new Rectangle(x, iconTop, iconWidthAndHeight, iconWidthAndHeight);
                // The icon rectangle is stored relative to the item's bounds rather than in list
                // coordinates, and it is cleared when there is no image.
                this.RecentImageLocation = new Rectangle(x - e.Bounds.Left, iconTop - e.Bounds.Top, iconWidthAndHeight, iconWidthAndHeight);

                e.Graphics.DrawImage(this.Image, iconRectangle);
            }
            else
            {
                this.RecentImageLocation = Rectangle.Empty;
            }

            Font captionFont = this.CaptionFont;
            // The text starts after the icon plus half a caption-font height of spacing, counted
            // from the left margin.
            x += iconWidthAndHeight + (this.CaptionFont.Height / 2);

            Color foreColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemTextColor;
            using (Brush foreBrush = new SolidBrush(foreColor))
            {
                // The text layout matches MeasureItem: one pixel above the caption, one after it,
                // and one between info lines. The caption's space is reserved even when Text is
                // empty.
                int infoY = y + 1;

                if (!string.IsNullOrEmpty(this.Text))
                {
                    e.Graphics.DrawString(this.Text, captionFont, foreBrush, x, infoY);
                }

                infoY += captionFont.Height + 1;

                Font infoFont = this.InfoFont;
                // Info lines are indented one info-font height further than the caption.
                x += infoFont.Height;
                if (m_InfoText != null)
                {
                    foreach (string text in m_InfoText)
                    {
                        this.DrawInfoTextLine(e.Graphics, x, infoY, text, infoFont, foreBrush);
                        // Advances even for an empty line, which DrawInfoTextLine skips, so empty
                        // strings leave blank rows.
                        infoY += infoFont.Height + 1;
                    }
                }
            }
        }

        private void DrawItemForegroundWithoutInfoText(DrawItemEventArgs e)
        {
            if (this.Owner == null)
            {
                return;
            }

            int x = e.Bounds.Left + this.LeftMargin;
            int y = e.Bounds.Top;

            // Without info lines the item is at least 20 pixels high, so the 16-pixel icon fits.
            // For example, a 20-pixel item places it (20 − 16) / 2 = 2 pixels below the top.
            int iconWidthAndHeight = 16;

            if (this.Image != null)
            {
                int iconTop = e.Bounds.Top + (e.Bounds.Height - iconWidthAndHeight) / 2;

                Rectangle iconRectangle = new Rectangle(x, iconTop, iconWidthAndHeight, iconWidthAndHeight);
                this.RecentImageLocation = new Rectangle(x - e.Bounds.Left, iconTop - e.Bounds.Top, iconWidthAndHeight, iconWidthAndHeight);

                e.Graphics.DrawImage(this.Image, iconRectangle);
            }
            else
            {
                this.RecentImageLocation = Rectangle.Empty;
            }

            Font captionFont = this.CaptionFont;
            x += iconWidthAndHeight + (this.CaptionFont.Height / 2);

            Color foreColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemTextColor;
            using (Brush foreBrush = new SolidBrush(foreColor))
            {
                if (!string.IsNullOrEmpty(this.Text))
                {
                    // Centres the caption vertically, unlike the top-aligned caption in the
                    // info-text layout.
                    int captionY = e.Bounds.Top + (e.Bounds.Height - captionFont.Height) / 2;
                    e.Graphics.DrawString(this.Text, captionFont, foreBrush, x, captionY);
                }
            }
        }

        protected override void DrawItemBackground(DrawItemEventArgs e)
        {
            // The background is a single flat colour, chosen by DrawItemBackgroundSimple from the
            // selection and owner state.
            this.DrawItemBackgroundSimple(e);
        }

        protected override void DrawItemForeground(DrawItemEventArgs e)
        {
            // With info lines, draws a 32-pixel icon, the caption and the info lines; otherwise a
            // 16-pixel icon and a vertically centred caption.
            if (this.InfoTextLineCount > 0)
            {
                this.DrawItemForegroundWithInfoText(e);
            }
            else
            {
                this.DrawItemForegroundWithoutInfoText(e);
            }
        }

        private void DrawInfoTextLine(Graphics graphics, int x, int y, string text, Font font, Brush brush)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            graphics.DrawString(text, font, brush, x, y);
        }

        public void CreateDeleteButton()
        {
            // A second call keeps the existing button rather than adding another tail control.
            if (m_DeleteButton != null)
            {
                return;
            }

            m_DeleteButton = new Mivotor.Common.Controls.RichListBoxItemButton(
                UserManagementImages.DeleteImage_16x16);
            m_DeleteButton.Enabled = true;
            // A disabled button shows the empty image instead of the delete icon.
            m_DeleteButton.DisabledImage = UserManagementImages.EmptyImage_16x16;
            m_DeleteButton.FrameColorHovered = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor;

            this.TailControls.Add(m_DeleteButton);
        }

        public void SetInfoTextLines(params string[] lines)
        {
            // Passes through the InfoTextLines setter, so a change in count re-measures the item.
            // Calling with no arguments gives zero lines.
            this.InfoTextLines = lines;
        }
    }
}
