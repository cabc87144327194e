/*
 * A clickable task entry in a rich list box, drawn like a hyperlink. An optional image comes
 * first, then blue text that is underlined when selected, with the focus rectangle drawn around
 * the text only. A mouse click or the space key both go through OnRunTask and raise RunTask, so
 * subscribers see one event for either input. The item keeps the presentation environment it was
 * created with and builds a context helper from that environment's context on first use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    internal class TaskNavigatorItem : RichListBoxItem
    {
        #region Events

        /// <summary>
        /// Explicit accessors forward to the private backing event, which only OnRunTask raises.
        /// </summary>
        public event EventHandler RunTask
        {
            add
            {
                m_RunTask += value;
            }
            remove
            {
                m_RunTask -= value;
            }
        }
        private event EventHandler m_RunTask;

        #endregion

        #region Variables

        private IDataPresentationEnvironment m_Environment;
        private DataPresentationContextHelper m_ContextHelper;

        #endregion

        #region Constructors

        /// <summary>
        /// The environment is required; null throws at once, so ContextHelper never reads a null
        /// environment later.
        /// </summary>
        public TaskNavigatorItem(IDataPresentationEnvironment environment)
        {
            if (environment == null)
            {
                throw new ArgumentNullException(@"environment");
            }
            m_Environment = environment;
        }

        #endregion

        #region Properties

        public IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards; Environment.Context is read only at that
        /// moment.
        /// </summary>
        public DataPresentationContextHelper ContextHelper
        {
            get
            {
                if (m_ContextHelper == null)
                {
                    m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }

                return m_ContextHelper;
            }
        }

        #endregion

        #region RichListBoxItem Overrides

        /// <summary>
        /// Always fills with the window color whatever the item's state, so no selection highlight
        /// appears and selection is shown only by the underline.
        /// </summary>
        protected override void DrawItemBackground(DrawItemEventArgs e)
        {
            var color = SystemColors.Window;
            using (Brush brush = new SolidBrush(color))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        }

        /// <summary>
        /// Layout: the image is drawn 1 pixel in and centered vertically, e.g. bounds height 24 and
        /// image height 16 give a top offset of (24-16)/2 = 4. The text starts 1 pixel after the
        /// image and is centered on its font height. The brush is disposed in the outer finally
        /// even if drawing throws.
        /// </summary>
        protected override void DrawItemForeground(DrawItemEventArgs e)
        {
            var brush = default(Brush);
            try
            {
                var x = e.Bounds.Left + 1;
                var y = e.Bounds.Top;

                if (this.Image != null)
                {
                    var size = Image.Size;
                    var innerY = y + (e.Bounds.Height - size.Height) / 2;

                    e.Graphics.DrawImage(Image, x, innerY);

                    x += size.Width + 1;
                }

                if (!string.IsNullOrEmpty(this.Text))
                {
                    // Use the item's font if defined. Otherwise use the owner's font.
                    //
                    var font = Font ?? e.Font;

                    var innerY = y + (e.Bounds.Height - font.Height) / 2;

                    var color = Color.Blue;
                    brush = new SolidBrush(color);

                    e.Graphics.DrawString(this.Text, font, brush, x, innerY);

                    // Selection is marked by a line just below the text's font height, spanning
                    // the measured text width plus 1 pixel.
                    if (e.State.HasFlag(DrawItemState.Selected))
                    {
                        var textSize = e.Graphics.MeasureString(this.Text, font);

                        var pen = default(Pen);
                        try
                        {
                            pen = new Pen(color);
                            var yPen = innerY + font.Height;
                            var xStart = x;
                            var xEnd = x + (int)textSize.Width + 1;
                            e.Graphics.DrawLine(pen, xStart, yPen, xEnd, yPen);
                        }
                        finally
                        {
                            if (pen != null)
                            {
                                pen.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (brush != null)
                {
                    brush.Dispose();
                }
            }
        }

        /// <summary>
        /// The text offset here must match the one in DrawItemForeground. The rectangle starts 1
        /// pixel left of and above the text and is widened by 3.5 and heightened by 3, so the
        /// dotted line stays clear of the glyphs.
        /// </summary>
        protected override void DrawFocus(DrawItemEventArgs e)
        {
            // When we draw focus rect, we'll emulate the LinkText behavior by
            // drawing the focus rect around the text, leaving the image out of
            // the rect.
            //
            var font = Font ?? e.Font;
            var size = e.Graphics.MeasureString(this.Text, font);
            var x = e.Bounds.Left + 1;

            if (this.Image != null)
            {
                x += Image.Width + 1;
            }

            var y = e.Bounds.Top + (e.Bounds.Height - font.Height) / 2;

            var rect = new Rectangle(x - 1, y - 1, (int)(size.Width + 3.5), font.Height + 3);
            ControlPaint.DrawFocusRectangle(e.Graphics, rect);
        }

        /// <summary>
        /// Only plain Click actions run the task; the base handler is called afterwards in every
        /// case.
        /// </summary>
        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
            {
                this.OnRunTask();
            }

            base.OnItemClicked(e);
        }


        /// <summary>
        /// Space runs the task only if the key is not yet handled, and marks it handled before the
        /// base handler sees it.
        /// </summary>
        protected override void OnKeyAction(RichListBoxItemKeyEventArgs e)
        {
            if (!e.Handled && e.Key.KeyCode == Keys.Space)
            {
                e.Handled = true;
                this.OnRunTask();
            }

            base.OnKeyAction(e);
        }


        /// <summary>
        /// Width fills the owner's client area. Height is 1.5 times the font height, raised to the
        /// image height if that is taller, plus 2; e.g. a 16-pixel font and a 16-pixel image give
        /// 24 + 2 = 26. The item's own font wins over the owner's.
        /// </summary>
        public override void MeasureItem(MeasureItemEventArgs e)
        {
            base.MeasureItem(e);

            // The ListBox can disappear from us without warning. Handle this situation gracefully.
            //
            if (this.Owner == null)
            {
                return;
            }

            e.ItemWidth = Owner.ClientSize.Width;

            var font = Owner.Font;
            if (Font != null)
            {
                font = Font;
            }

            var height = font.Height * 3 / 2;

            if (Image != null && height < Image.Height)
            {
                height = Image.Height;
            }

            e.ItemHeight = height + 2;
        }

        /// <summary>
        /// Hand cursor anywhere on the item, matching the link look.
        /// </summary>
        public override Cursor GetCursor(int x, int y)
        {
            return Cursors.Hand;
        }

        #endregion

		#region OnXXX Methods

		/// <summary>
		/// Raises RunTask with this item as sender; does nothing when there are no subscribers.
		/// </summary>
		protected virtual void OnRunTask()
        {
            if (m_RunTask != null)
            {
                m_RunTask(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
