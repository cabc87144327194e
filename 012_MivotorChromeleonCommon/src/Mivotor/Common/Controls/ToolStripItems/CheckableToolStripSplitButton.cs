/*
 * Adds a checked state to a split button. Each click on the button part flips the state, repaints
 * and raises CheckedChanged. While checked, the button part gets a filled, outlined background
 * under the normal drawing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ToolStripItems
{
    /// <summary>
    /// A split button whose button part toggles a checked state (drawn pressed while checked); its
    /// drop-down part opens its items.
    /// </summary>
    public class CheckableToolStripSplitButton : ToolStripSplitButton
    {
        private bool m_IsChecked;

        public CheckableToolStripSplitButton()
        {
        }

        public CheckableToolStripSplitButton(IContainer container)
            : this()
        {
            // The container disposes the button along with itself.
            if (container != null)
                container.Add(this);
        }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked == value)
                    return;
                m_IsChecked = value;
                Invalidate();
                OnCheckedChanged(EventArgs.Empty);
            }
        }

        public event EventHandler CheckedChanged;

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }

        protected override void OnButtonClick(EventArgs e)
        {
            // The state flips before base raises ButtonClick, so its handlers already see the new
            // value.
            IsChecked = !IsChecked;
            base.OnButtonClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_IsChecked)
            {
                Rectangle bounds = ButtonBounds;
                using (var brush = new SolidBrush(SystemColors.GradientActiveCaption))
                    e.Graphics.FillRectangle(brush, bounds);
                // One pixel less in width and height keeps the outline inside ButtonBounds.
                e.Graphics.DrawRectangle(SystemPens.Highlight, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
            // Drawn after the fill, so the normal image and text stay on top.
            base.OnPaint(e);
        }
    }
}
