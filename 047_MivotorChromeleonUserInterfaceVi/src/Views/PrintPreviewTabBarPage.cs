/*
 * Hosts a print preview panel inside a gray, auto-scrolling background panel on a tab page, and
 * turns pages from the keyboard or the mouse wheel. Zooming resizes the preview panel to the page
 * size times the zoom factor. SetSize then centers the preview panel or keeps its position and
 * moves the scroll offset. Wheel and key handlers build next- or previous-page commands, run them
 * through the panel's previewer when it allows them, and then reset the vertical scroll to the
 * top. The last vertical scroll value is kept between events, so the wheel can tell whether the
 * view actually moved.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using System.Windows.Forms;
using System.Drawing;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class PrintPreviewTabBarPage : TabBarPage
    {
        /// <summary>
        /// Owned by this page once passed to the constructor; it is disposed together with the
        /// page.
        /// </summary>
        private PrintPreviewPanel m_Panel;
        private Panel m_BackgroundPanel;
        private readonly Color PageBackColor = Color.LightGray;
        /// <summary>
        /// Scale applied to the page size to get the preview panel size; 1 means the panel matches
        /// the page.
        /// </summary>
        private double m_ZoomFactor = 1;
        /// <summary>
        /// Vertical scroll value recorded at the last wheel, key or zoom change; the wheel handler
        /// compares against it to decide whether scrolling had anything left to do.
        /// </summary>
        private double m_OldVerticalScrollValue;
        /// <summary>
        /// Cleared while SetSize runs, so OnSizeChanged skips its own resize and repaint until
        /// SetSize finishes.
        /// </summary>
        private bool m_HandleSizeChanged = true;

        public PrintPreviewTabBarPage(PrintPreviewPanel panel, string name) : base(name)
        {
            m_BackgroundPanel = new Panel();
            m_BackgroundPanel.BackColor = PageBackColor;
            m_BackgroundPanel.AutoScroll = true;
            m_BackgroundPanel.Scroll += OnScroll;
            m_BackgroundPanel.MouseWheel += OnMouseWheel;

            m_Panel = panel;

            m_BackgroundPanel.Controls.Add(panel);
            this.Controls.Add(m_BackgroundPanel);

            m_BackgroundPanel.Dock = DockStyle.Fill;
            // Starts at the page size, the zoom-1 size that SetSize also produces.
            m_Panel.Size = Size;
            m_Panel.Location = new Point(0, 0);
            m_Panel.BackColor = m_BackgroundPanel.BackColor;
        }

        /// <summary>
        /// Turns the page only when the wheel did not change the vertical scroll since the last
        /// recorded value, meaning the view is already at its top or bottom limit; otherwise it
        /// only repaints.
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            IChangeCommand command = null;
            // A negative delta is a downward wheel turn, so it goes to the next page; any other
            // delta goes to the previous page.
            if (e.Delta < 0)
            {
                if (m_BackgroundPanel.VerticalScroll.Value == m_OldVerticalScrollValue)
                {
                    command = PrintPreviewRibbonTab.CreateNextPageCommand();
                }
            }
            else if (m_BackgroundPanel.VerticalScroll.Value == m_OldVerticalScrollValue)
            {
                command = PrintPreviewRibbonTab.CreatePreviousPageCommand();
            }

            if (command != null)
            {
                if (m_Panel.PrintPreviewer.MayExecute(command) == MayExecuteResult.OK)
                {
                    m_Panel.PrintPreviewer.Execute(command);

                    // The new page shows from its top, while the horizontal offset is kept.
                    m_BackgroundPanel.AutoScrollPosition = new Point(HorizontalScroll.Value, 0);
                }

            }
            else
            {
                m_Panel.Invalidate(true);
            }

            // Recorded on every wheel event, so a second turn at the same limit is the one that
            // flips the page.
            m_OldVerticalScrollValue = m_BackgroundPanel.VerticalScroll.Value;

        }

        private void OnScroll(object sender, ScrollEventArgs e)
        {
            m_Panel.Invalidate(true);
        }

        /// <summary>
        /// PageDown or Down goes to the next page, and PageUp or Up to the previous one; the key is
        /// still passed to the base class in every case.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            IChangeCommand command = null;
            if (keyData == Keys.Next || keyData == Keys.Down)
            {
                command = PrintPreviewRibbonTab.CreateNextPageCommand();
            }
            else if (keyData == Keys.Prior || keyData == Keys.Up)
            {
                command = PrintPreviewRibbonTab.CreatePreviousPageCommand();
            }

            if (command != null)
            {
                if (m_Panel.PrintPreviewer.MayExecute(command) == MayExecuteResult.OK)
                {
                    m_Panel.PrintPreviewer.Execute(command);

                    m_BackgroundPanel.AutoScrollPosition = new Point(HorizontalScroll.Value, 0);
                }

                m_OldVerticalScrollValue = m_BackgroundPanel.VerticalScroll.Value;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public PrintPreviewPanel PreviewPanel
        {
            get { return m_Panel;}
        }


        /// <summary>
        /// Setting a zoom records the current scroll value, so the next wheel turn is not taken as
        /// a stop at a limit, then resizes and repaints.
        /// </summary>
        public double ZoomFactor
        {
            get { return m_ZoomFactor; }
            set
            {
                m_ZoomFactor = value;

                m_OldVerticalScrollValue = m_BackgroundPanel.VerticalScroll.Value;

                SetSize();

                m_Panel.Invalidate(true);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if(m_HandleSizeChanged)
            {
                SetSize();

                m_Panel.Invalidate(true);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            m_BackgroundPanel.Focus();
        }

        /// <summary>
        /// Example with an 800x600 page: zoom 0.5 gives a 400x300 panel and center (200,150),
        /// placed there when that is not less than the page's own Left and Top. Zoom 1.5 gives
        /// 1200x900 and center (-200,-150), so the position is kept and the scroll moves to x=200.
        /// </summary>
        private void SetSize()
        {
            m_HandleSizeChanged = false;

            m_BackgroundPanel.Size = Size;

            m_Panel.Size = new Size((int)(Size.Width * m_ZoomFactor), (int)(Size.Height * m_ZoomFactor));

            var centerX = Convert.ToInt32(Size.Width / 2d) - Convert.ToInt32(m_Panel.Size.Width / 2d);
            var centerY = Convert.ToInt32(Size.Height / 2d) - Convert.ToInt32(m_Panel.Size.Height / 2d);

            //if the panel is smaller than the parent tab then set it to the middle - otherwise keep the current position
            if (centerX >= Left && centerY >= Top)
            {
                m_Panel.Location = new Point(centerX, centerY);
            }
            else if (centerX < Left) //only one direction smaller
            {
                var panelPoint = m_Panel.Location;

                // When the panel is too large in both directions, it moves to this page's Left and
                // Top, but only if it currently sits beyond both.
                if (panelPoint.X > Left && centerY < Top)
                {
                    if (m_Panel.Location.Y > Top)
                    {
                        m_Panel.Location = new Point(Left, Top);
                    }
                }
            }

            // Negating centerX puts the horizontal scroll on the middle of an oversized panel and
            // sends the vertical scroll to the top.
            m_BackgroundPanel.AutoScrollPosition = new Point(-centerX, 0);
      
            m_HandleSizeChanged = true;
        }

        /// <summary>
        /// The handlers are removed before the background panel is disposed, and the fields are
        /// nulled so a repeated Dispose call skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if(m_BackgroundPanel != null)
                {
                    m_BackgroundPanel.Scroll -= OnScroll;
                    m_BackgroundPanel.MouseWheel -= OnMouseWheel;
                    m_BackgroundPanel.Dispose();
                    m_BackgroundPanel = null;
                }
                if (m_Panel != null)
                {
                    m_Panel.Dispose();
                    m_Panel = null;
                }
            }
        }

     
    }
}
