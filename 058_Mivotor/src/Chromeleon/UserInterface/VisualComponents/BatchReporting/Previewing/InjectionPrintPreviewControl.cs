namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;

    using Mivotor.Common.LogicUtil.Commands;

    /// <summary>
    /// The control containing (nearly) all the controls for print preview, 
    /// like for example the panel for drawing the page, the zoom factor and
    /// navigation buttons.
    /// </summary>
    public class InjectionPrintPreviewControl : UserControl
    {
        #region Fields

        private IInjectionPrintPreviewer m_Previewer;
        private PrintPreviewPanel m_PreviewPanel;
        /// <summary>
        /// Panel size is the control size times this factor; 1.0 makes the panel exactly fill the
        /// control.
        /// </summary>
        private double m_ZoomFactor = 1.0;
        /// <summary>
        /// Vertical scroll value after the last wheel, key or zoom step. A wheel step that leaves
        /// the value unchanged means the scroll bar is at its end, so the page flips instead.
        /// </summary>
        private double m_OldVerticalScrollValue;
        /// <summary>
        /// Cleared while SetSize resizes the panel, so the resulting SizeChanged does not call
        /// SetSize again.
        /// </summary>
        private bool m_HandleSizeChanged = true;
        private IContainer components;

        #endregion

        #region Ctor Dtor

        /// <summary>
        /// Constructor.
        /// </summary>
        public InjectionPrintPreviewControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Save the print previewer and create the panel for drawing the print
        /// preview page.
        /// </summary>
        public void Initialize(IInjectionPrintPreviewer previewer)
        {
            m_Previewer = previewer;
            // Detached again in Dispose; the previewer may outlive this control.
            m_Previewer.StatusChanged += OnPrintPreviewerStatusChanged;

            m_PreviewPanel = new PrintPreviewPanel(m_Previewer);
            m_PreviewPanel.DoubleClick += OnPreviewPanelDoubleClick;
            // The panel paints its own background, so it must follow the control's back color,
            // here and on every later change.
            m_PreviewPanel.BackColor = BackColor;
            BackColorChanged += OnPrintPreviewControlBackColorChanged;
            Controls.Add(m_PreviewPanel);

            // Do not set Dock to Fill because otherwise the vertical scroll 
            // bar does not go all the way to the bottom due to the fact that we 
            // (ab)use the panel at the bottom of the print preview control for 
            // displaying the status line.
            m_PreviewPanel.Size = Size;
            m_PreviewPanel.Location = new Point(0, 0);

            // Set auto scroll shows scroll bars, if panel is bigger then the 
            // print preview control.
            AutoScroll = true;

            // In case of a mouse wheel, we have to handle flipping the page by
            // our own.
            MouseWheel += OnPrintPreviewControlMouseWheel;

            // This is necessary for also handling flipping the page with the
            // arrow keys. (In our case the cursor keys are there for scrolling
            // over the page, as long as the scrollbars appear.)
            Scroll += OnPrintPreviewControlScroll;
        }

        /// <summary>
        /// Set the zoom factor. At first, the size of the preview panel is 
        /// modified and thereafter drawing the page with new zoom factor starts.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor.</param>
        public void SetZoomFactor(double zoomFactor)
        {
            if (m_PreviewPanel == null)
            {
                return;
            }

            // Store the factor before SetSize, which reads it.
            m_ZoomFactor = zoomFactor;
            SetSize();

            // This must be before invalidate, because while invalidate we still
            // use the old value for OnScroll handling.
            m_OldVerticalScrollValue = VerticalScroll.Value;

            // Forcing redraw the preview panel.
            m_PreviewPanel.Invalidate(true);
        }

        /// <summary>
        /// Handle size changed and force reload the page by calling painting
        /// again.
        /// </summary>
        /// <param name="e">Not used.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            if (m_PreviewPanel == null)
            {
                return;
            }

            if (m_HandleSizeChanged)
            {
                SetSize();
                m_PreviewPanel.Invalidate(true);
            }
        }

        private void SetSize()
        {
            if (m_PreviewPanel == null)
            {
                return;
            }

            // Resizing the panel can change this control's scroll bars and client area and so
            // raise SizeChanged; the flag keeps OnSizeChanged from reentering SetSize.
            m_HandleSizeChanged = false;

            // Now it is important to adjust the size of the preview panel, 
            // because we can not go to the next page on the panel, but only on
            // the whole print preview control.
            m_PreviewPanel.Size = new Size((int)(Size.Width * m_ZoomFactor), (int)(Size.Height * m_ZoomFactor));

            // To show the sheet in the control's middle, calculate proper
            // scroll position.
            int x = Convert.ToInt32(Size.Width/2.0) - Convert.ToInt32(m_PreviewPanel.Size.Width/2.0);
            // With the panel smaller than the control the offsets are positive and centre it.
            // Example: width 400 at zoom 0.5 gives a 200 panel and x = 200 - 100 = 100.
            int y = Convert.ToInt32(Size.Height/2.0) - Convert.ToInt32(m_PreviewPanel.Size.Height/2.0);
            // Left and Top are this control's position in its parent, not zero, so the comparison
            // is against that offset.
            if (x >= Left && y >= Top)
            {
                m_PreviewPanel.Location = new Point(x, y);
            }
            else if (x < Left)
            {
                if (m_PreviewPanel.Location.X > Left)
                {
                    if (y < Top)
                    {
                        if (m_PreviewPanel.Location.Y > Top)
                        {
                            m_PreviewPanel.Location = new Point(Left, Top);
                        }
                    }
                }
            }

            // Use the calculated scroll position.
            AutoScrollPosition = new Point(-x, 0);

            // Must be restored on every path, or later resizes of the control would be ignored.
            m_HandleSizeChanged = true;
        }

        /// <summary>
        /// Draw message box with error message.
        /// </summary>
        /// <param name="errorMessage">Message to be displayed.</param>
        public virtual void DrawErrorMessage(string errorMessage)
        {
            // Draw error message.
            m_PreviewPanel.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Remove displayed error message.
        /// </summary>
        public virtual void ClearErrorMessage()
        {
            // Remove error message.
            m_PreviewPanel.ErrorMessage = string.Empty;
        }

        #endregion

        #region Private Methods

        private void OnPrintPreviewControlScroll(object sender, ScrollEventArgs e)
        {
            if (m_PreviewPanel == null)
            {
                return;
            }

            m_PreviewPanel.Invalidate(true);
        }

        /// <summary>
        /// Scroll the mouse wheel forward and backward.
        /// </summary>
        private void OnPrintPreviewControlMouseWheel(object sender, MouseEventArgs e)
        {
            IChangeCommand changeCommand = null;

            // A negative Delta is the wheel rolled towards the user, which means moving forward.
            if (e.Delta < 0)
            {
                // The scroll value still being what it was after the last step means no scrolling
                // happened, so the edge of the page was reached and the page flips.
                if (VerticalScroll.Value == m_OldVerticalScrollValue)
                {
                    changeCommand = CreateNextPageCommand();
                }
            }
            else
            {
                if (VerticalScroll.Value == m_OldVerticalScrollValue)
                {
                    changeCommand = CreatePreviousPageCommand();
                }
            }

            if (changeCommand != null)
            {
                if (m_Previewer.MayExecute(changeCommand) == MayExecuteResult.Yes)
                {
                    m_Previewer.Execute(changeCommand);
                    // A new page starts at its top while keeping the horizontal position.
                    AutoScrollPosition = new Point(HorizontalScroll.Value, 0);
                }
            }
            else
            {
                // When scrolling over the page, the content gets not redisplayed while
                // the scroll bar thumb changes its position. Means the image is shifted
                // somewhere; drawing is only done if current page changed. Therefore
                // we explicitly invalidate on this case.
                m_PreviewPanel.Invalidate(true);
            }

            // Recorded on every wheel step, whether or not the page flipped, so the next step
            // compares against it.
            m_OldVerticalScrollValue = VerticalScroll.Value;
        }

        private void OnPrintPreviewerStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Status ids are matched by exact, case-sensitive string.
            if (e.StatusId.Equals("CurrentPageChanged") ||
                e.StatusId.Equals("SheetChanged") ||
                e.StatusId.Equals("PrintPreviewerInitialized"))
            {
                m_PreviewPanel.Invalidate(true);
            }
            else if (e.StatusId.Equals("ZoomFactorChanged"))
            {
                // The cast assumes the previewer reports the zoom factor as a boxed double; any
                // other type throws.
                double zoomFactor = (double)m_Previewer.QueryStatus("ZoomFactor", null);
                SetZoomFactor(zoomFactor);
            }
        }

        private void OnPreviewPanelDoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        private void OnPrintPreviewControlBackColorChanged(object sender, EventArgs e)
        {
            if (m_PreviewPanel != null)
            {
                m_PreviewPanel.BackColor = BackColor;
            }
        }

        /// <summary>
        /// Support for going to the next page. With the same command that one
        /// can use for the mouse wheel.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            IChangeCommand changeCommand = null;

            // Down and Up flip the page only when the page cannot scroll further in that
            // direction; otherwise they scroll it, as the mouse wheel does.
            if (keyData == Keys.Next ||
                (keyData == Keys.Down &&
                 (!VerticalScroll.Visible || VerticalScroll.Value >= VerticalScroll.Maximum - VerticalScroll.LargeChange + 1)))
            {
                changeCommand = CreateNextPageCommand();
            }
            else if (keyData == Keys.Prior ||
                     (keyData == Keys.Up && (!VerticalScroll.Visible || VerticalScroll.Value <= VerticalScroll.Minimum)))
            {
                changeCommand = CreatePreviousPageCommand();
            }
            else if (keyData == Keys.Down || keyData == Keys.Up)
            {
                // The scrollable control does not scroll on arrow keys by itself.
                AutoScrollPosition = new Point(HorizontalScroll.Value,
                    VerticalScroll.Value + (keyData == Keys.Down ? VerticalScroll.SmallChange : -VerticalScroll.SmallChange));
                m_PreviewPanel.Invalidate(true);
                m_OldVerticalScrollValue = VerticalScroll.Value;
            }

            if (changeCommand != null)
            {
                if (m_Previewer.MayExecute(changeCommand) == MayExecuteResult.Yes)
                {
                    m_Previewer.Execute(changeCommand);
                    AutoScrollPosition = new Point(HorizontalScroll.Value, 0);
                }

                m_OldVerticalScrollValue = VerticalScroll.Value;
            }

            // Passing the key on keeps normal key handling; returning true here would swallow it.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        internal static IChangeCommand CreateNextPageCommand()
        {
            // Arguments come in pairs: the command and its undo command, then the status for each.
            // The previous page command below is the same with the pairs swapped.
            return new SimpleChangeCommand("GotoNextPage",
                                           "GotoPreviousPage",
                                           "NextPage",
                                           "PreviousPage");
        }

        internal static IChangeCommand CreatePreviousPageCommand()
        {
            return new SimpleChangeCommand("GotoPreviousPage",
                                           "GotoNextPage",
                                           "PreviousPage",
                                           "NextPage");
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose used objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (m_Previewer != null)
                {
                    m_Previewer.StatusChanged -= OnPrintPreviewerStatusChanged;
                }
            }

            // Disposed even on a finalizer call, outside the disposing branch.
            if (m_PreviewPanel != null)
            {
                m_PreviewPanel.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// This method is required for the Forms Designer.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is designer-generated code.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This is designer-generated code.")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resourceSimple =
                new System.ComponentModel.ComponentResourceManager(typeof(InjectionPrintPreviewControl));

            SuspendLayout();
            resourceSimple.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "InjectionPrintPreviewControl";
            ResumeLayout(false);
        }

        #endregion
    }
}
