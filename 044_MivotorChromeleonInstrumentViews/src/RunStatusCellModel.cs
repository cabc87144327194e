/*
 * Defines a grid cell type that shows a sequence queue item's run state. It draws a progress bar
 * while the item is downloading or uploading, and an error or warning icon for failed states. It
 * also offers a hover tooltip with action links and a right-click menu for cancelling an upload.
 * The model owns five event managers, and its nested renderer turns tooltip link clicks and menu
 * clicks into raising those events, with the item's sequence URI where one applies. When painting,
 * the renderer reads the queue item from style.Tag; on hover and click it reads the item from the
 * data-bound grid's data source by row position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.Utilities;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Marked serializable and paired with the protected (SerializationInfo, StreamingContext)
    /// constructor below, which standard .NET serialization calls to rebuild an instance.
    /// </summary>
    [Serializable]
    internal class RunStatusCellModel : GridGenericControlCellModel
    {

        #region Cell Type Registration

        #region Type Name Constant

        /// <summary>
        /// The cell type name.
        /// </summary>
        public static readonly string CellTypeName = "RunStatusCellType";

        #endregion

        #endregion

        #region Construction / Destruction

        public RunStatusCellModel(GridModel grid) : base(grid)
        {
        }

        #endregion

        #region De-Serializing Constructor

        protected RunStatusCellModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion

        #region Renderers

        /// <summary>
        /// Each call creates a new renderer bound to this model, so the tooltip, progress bar and
        /// context menu belong to that renderer instance rather than to the model.
        /// </summary>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new InstrumentStatusCellRenderer(control, this);
        }

        #endregion

        #region Handle Events

        /// <summary>
        /// The custom accessors store handlers in event manager objects instead of
        /// compiler-generated delegate fields. The two retry events are raised from
        /// InvokeToolTipAction with the sequence URI of the item.
        /// </summary>
        public event EventHandler<DataEventArgs<Uri>> RetryDownload
        {
            add { m_RetryDownloadManager.Add(value); }
            remove { m_RetryDownloadManager.Remove(value); }
        }

        public event EventHandler<DataEventArgs<Uri>> RetryUpload
        {
            add { m_RetryUploadManager.Add(value); }
            remove { m_RetryUploadManager.Remove(value); }
        }

        /// <summary>
        /// Raised only from the renderer's context menu handler, never from the tooltip.
        /// </summary>
        public event EventHandler<DataEventArgs<Uri>> CancelUpload
        {
            add { m_CancelUploadManager.Add(value); }
            remove { m_CancelUploadManager.Remove(value); }
        }

        /// <summary>
        /// Parameterless events for tooltip links that do not refer to a particular sequence.
        /// </summary>
        public event EventHandler OpenInstrumentLog
        {
            add { m_OpenInstrumentLogManager.Add(value); }
            remove { m_OpenInstrumentLogManager.Remove(value); }
        }

        public event EventHandler OpenHelp
        {
            add { m_OpenHelpManager.Add(value); }
            remove { m_OpenHelpManager.Remove(value); }
        }

        /// <summary>
        /// Maps a tooltip link id to its event, with this model as the sender. Only the two retry
        /// links forward the sequence URI. A link id without a case here raises nothing.
        /// </summary>
        private void InvokeToolTipAction(RunStateToolTip.LinkId linkId, Uri sequenceUri)
        {
            switch (linkId)
            {
                case RunStateToolTip.LinkId.RetryDownload:
                    m_RetryDownloadManager.RaiseEvent(sequenceUri, this);
                    break;
                case RunStateToolTip.LinkId.RetryUpload:
                    m_RetryUploadManager.RaiseEvent(sequenceUri, this);
                    break;
                case RunStateToolTip.LinkId.InstrumentLog:
                    m_OpenInstrumentLogManager.RaiseEvent(this);
                    break;
                case RunStateToolTip.LinkId.HelpDesk:
                    m_OpenHelpManager.RaiseEvent(this);
                    break;
            }
        }

        private readonly DataEventManager<Uri> m_RetryDownloadManager = new DataEventManager<Uri>();

        private readonly DataEventManager<Uri> m_RetryUploadManager = new DataEventManager<Uri>();

        private readonly DataEventManager<Uri> m_CancelUploadManager = new DataEventManager<Uri>();

        private readonly EventManager m_OpenInstrumentLogManager = new EventManager();

        private readonly EventManager m_OpenHelpManager = new EventManager();

        #endregion

        #region Helpers

        /// <summary>
        /// True only when the item is WaitingForCloudResults and its synchronization status exists
        /// with a non-empty error. For example, that state with a null status gives false. Callers
        /// check queueItem for null first, because it is dereferenced directly.
        /// </summary>
        internal static bool IsSychronizationError(Instruments.Client.ISequenceQueueUiItem queueItem)
        {
            return queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.WaitingForCloudResults && queueItem.SynchronizationStatus != null && !string.IsNullOrEmpty(queueItem.SynchronizationStatus.Error);
        }

        #endregion

        #region Renderer

        /// <summary>
        /// Display-only renderer that draws the status, shows the tooltip on hover and shows the
        /// cancel menu on right-click. It creates its tooltip, progress bar and menu lazily and
        /// releases them in Dispose.
        /// </summary>
        private class InstrumentStatusCellRenderer : GridGenericControlCellRenderer
        {

            #region Construction / Destruction

            public InstrumentStatusCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
            {
                // The cell takes no focus and cannot be edited, so the only ways to interact with
                // it are hovering and right-clicking.
                SupportsFocusControl = false;
                SupportsEditing = false;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Goes through the ToolTip setter, which unhooks LinkClicked and disposes the
                    // current tooltip.
                    ToolTip = null;
                    if (m_ContextMenu != null)
                    {
                        // The menu item is detached from the strip first. It is then unhooked and
                        // disposed on its own below.
                        m_ContextMenu.Items.Clear();
                        m_ContextMenu.Dispose();
                    }
                    if (m_MenuItemCancelUpload != null)
                    {
                        m_MenuItemCancelUpload.Click -= OnCancelUpload;
                        m_MenuItemCancelUpload.Dispose();
                    }
                    if (m_ProgressBar != null)
                    {
                        m_ProgressBar.Dispose();
                        m_ProgressBar = null;
                    }
                }
                base.Dispose(disposing);
            }

            #endregion

            /// <summary>
            /// Shows a tooltip only when none is visible and the row's item is in a failed state or
            /// has a synchronization error. The tooltip is created once and then reused for later
            /// hovers.
            /// </summary>
            protected override void OnMouseHoverEnter(int rowIndex, int colIndex)
            {
                base.OnMouseHoverEnter(rowIndex, colIndex);
                if (ToolTip == null || !ToolTip.Visible)
                {
                    // Looked up by row because the hover callback gets no cell style, so style.Tag
                    // is not available here.
                    var queueItem = GetQueueItem(rowIndex);
                    if (queueItem != null)
                    {
                        if (queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.DownloadFailed ||
                            queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.UploadFailed ||
                            queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.SequenceError ||
                            RunStatusCellModel.IsSychronizationError(queueItem))
                        {
                            if (ToolTip == null)
                            {
                                ToolTip = new RunStateToolTip();
                            }

                            if (!ToolTip.Visible)
                            {
                                // Assigned before Show so that the tooltip describes the hovered
                                // row.
                                ToolTip.QueueItem = queueItem;

                                // Converts the cell's grid rectangle to screen coordinates,
                                // because the tooltip is placed by screen position.
                                var rangeInfo = GridRangeInfo.Cell(rowIndex, colIndex);
                                var rect = Grid.RangeInfoToRectangle(rangeInfo);
                                ToolTip.Show(Grid.RectangleToScreen(rect));
                            }
                        }
                    }
                }
            }

            #region ToolTip

            /// <summary>
            /// The setter moves the LinkClicked subscription from the old tooltip to the new one
            /// and disposes the old tooltip. Assigning the instance already held does nothing, so a
            /// tooltip in use is never disposed by reassignment.
            /// </summary>
            private RunStateToolTip ToolTip
            {
                get { return m_ToolTip; }
                set
                {
                    if (value != m_ToolTip)
                    {
                        if (m_ToolTip != null)
                        {
                            m_ToolTip.LinkClicked -= OnToolTipLinkClicked;
                            m_ToolTip.Dispose();
                        }
                        m_ToolTip = value;
                        if (m_ToolTip != null)
                        {
                            m_ToolTip.LinkClicked += OnToolTipLinkClicked;
                        }
                    }
                }
            }

            private RunStateToolTip m_ToolTip;

            /// <summary>
            /// Calls the cell model to handle the event. 
            /// </summary>
            /// <param name="sender">ignored.</param>
            /// <param name="e">Specifies the linkage clicked and the sequenceUri of the queueItem</param>
            private void OnToolTipLinkClicked(object sender, RunStateLinkEventArgs e)
            {
                // Assumes Model is a RunStatusCellModel, which holds for renderers made by
                // CreateRenderer. Nesting gives access to the model's private InvokeToolTipAction.
                var model = Model as RunStatusCellModel;
                model.InvokeToolTipAction(e.LinkId, e.SequenceUri);
            }

            #endregion

            /// <summary>
            /// Customizes drawing:
            /// 1. if the state is downloading or uploading a progress bar is drawn.
            /// 2. if the state is in error an error icon is drawn
            /// </summary>
            /// <param name="g"></param>
            /// <param name="clientRectangle"></param>
            /// <param name="rowIndex"></param>
            /// <param name="colIndex"></param>
            /// <param name="style"></param>
            /// <remarks>See base class for details.</remarks>
            protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)             
            {
                // Painting is skipped once disposal has begun, since the lazily created controls
                // may already be released.
                if (IsDisposing || IsDisposed)
                {
                    return;
                }
                string displayText = string.Empty;
                // Any tag that is not a queue item leaves queueItem null, so only the base drawing
                // and the style text are painted.
                var queueItem = style.Tag as Instruments.Client.ISequenceQueueUiItem;
                if (queueItem != null)
                {
                    if (queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.Downloading ||
                        queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.Uploading)
                    {
                        // The value is updated before the bar is set as style.Control, so
                        // base.OnDraw paints the bar with the current percentage inside the cell.
                        UpdateProgress(queueItem);
                        style.Control = ProgressBar;
                        if (queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.Uploading &&
                            queueItem.SynchronizationStatus != null &&
                            !queueItem.SynchronizationStatus.Terminated)
                        {
                            // While an upload is still synchronizing, this resource text is drawn
                            // instead of the cell's own text.
                            displayText = Properties.Resources.QueueItemSynchronizingText;
                        }
                    }                    
                }

                base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);

                // Drawn after the base pass so that the text lies on top of any progress bar.
                if (!string.IsNullOrEmpty(style.Text) || !string.IsNullOrEmpty(displayText))
                {
                    DrawText(g, displayText, style, clientRectangle);
                }
                if (queueItem != null)
                {
                    Image errorIcon = null;
                    if (queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.DownloadFailed ||
                        queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.UploadFailed ||
                        queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.SequenceError)
                    {
                        errorIcon = Properties.Resources.Error_16x16;
                    }
                    else if (RunStatusCellModel.IsSychronizationError(queueItem))
                    {
                        errorIcon = Properties.Resources.Warning_16x16;
                    }
                    if (errorIcon != null)
                    {
                        // Right-aligns the icon and centres it vertically. For example, a
                        // rectangle at (0,0) sized 100x20 with a 16x16 icon gives x = 84 and y =
                        // 2.
                        var x = clientRectangle.X + (clientRectangle.Width - errorIcon.Size.Width);
                        var y = clientRectangle.Y + (clientRectangle.Height - errorIcon.Size.Height) / 2;
                        g.DrawImageUnscaled(errorIcon, x, y);
                    }
                }

                // cleanup the style
                style.Tag = null;
                style.Control = null;
            }

            /// <summary>
            /// When no override text is given, the grid's DrawCellDisplayText event may replace
            /// both the text and its rectangle; a cancelled event keeps the style text and the
            /// margin-trimmed rectangle. An override text, such as the synchronizing text, bypasses
            /// the event. Nothing is drawn if the trimmed rectangle is empty.
            /// </summary>
            private void DrawText(Graphics g, string displayText, GridStyleInfo style, Rectangle clientRectangle)
            {
                var textRect = RemoveMargins(clientRectangle, style);
                if (!textRect.IsEmpty)
                {
                    if (string.IsNullOrEmpty(displayText))
                    {
                        var e = new GridDrawCellDisplayTextEventArgs(g, style.Text, textRect, style);
                        Grid.RaiseDrawCellDisplayText(e);
                        if (!e.Cancel)
                        {
                            textRect = e.TextRectangle;
                            displayText = e.DisplayText;
                        }
                    }

                    if (!string.IsNullOrEmpty(displayText))
                    {
                        // Get the renderer to use for text color, shadow, and 3D effect. Resolve to thematic style if needed
                        var font = style.GdipFont;
                        // Text is forced to black when printing in black-and-white mode.
                        var color = Grid.PrintingMode && Grid.Model.Properties.BlackWhite ? Color.Black : style.TextColor;
                        // Right-to-left applies when the style says Yes, or when it says Inherit
                        // and the grid itself is right-to-left.
                        var bRightToLeft = (style.RightToLeft == System.Windows.Forms.RightToLeft.Inherit && Grid.IsRightToLeft()) || (style.RightToLeft == System.Windows.Forms.RightToLeft.Yes);
                        GridStaticCellRenderer.DrawText(g, displayText, font, textRect, style, color, false, bRightToLeft);
                    }
                }
            }

            #region Progress Bar

            private ProgressBar ProgressBar
            {
                get
                {
                    if (m_ProgressBar == null)
                    {
                        // Created hidden and far off-screen. Its 0 to 100 range matches the
                        // percentage that UpdateProgress computes.
                        m_ProgressBar = new ProgressBar
                        {
                            Size = new Size(23, 23),
                            Location = new Point(10000, 10000),
                            Minimum = 0,
                            Maximum = 100,
                            Step = 1,
                            CausesValidation = false,
                            Visible = false
                        };
                    }
                    return m_ProgressBar;
                }
            }

            private ProgressBar m_ProgressBar;


            /// <summary>
            /// Takes progress from the synchronization status during an unterminated upload
            /// synchronization, otherwise from the scheduler task status, and otherwise uses zero.
            /// A succeeded status counts as complete. For example, 3 of 8 items gives
            /// (int)(3/8*100) = 37. An item count of 0 gives 0, so no division by zero occurs.
            /// </summary>
            private void UpdateProgress(Instruments.Client.ISequenceQueueUiItem queueItem)
            {
                float value;
                float maximum;
                
                if (queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.Uploading && 
                    queueItem.SynchronizationStatus != null &&
                    !queueItem.SynchronizationStatus.Terminated)
                {
                    if (queueItem.SynchronizationStatus.Succeeded)
                    {
                        value = 1;
                        maximum = 1;
                    }
                    else
                    {
                        value = queueItem.SynchronizationStatus.CompletedItems;
                        maximum = queueItem.SynchronizationStatus.ItemCount;
                    }
                }
                else if (queueItem.SchedulerTaskStatus != null)
                {
                    if (queueItem.SchedulerTaskStatus.Succeeded)
                    {
                        value = 1;
                        maximum = 1;
                    }
                    else
                    {
                        value = queueItem.SchedulerTaskStatus.CompletedItems;
                        maximum = queueItem.SchedulerTaskStatus.ItemCount;
                    }                    
                }
                else
                {
                    value = 0;
                    maximum = 0;
                }

                var step = maximum > 0 ? (int)(value / maximum * 100) : 0;
                SetProgressBarValue(step);
            }

            /// <summary>
            /// Converts the grid row to a position in the bound list. Returns null when the grid is
            /// not data-bound, when its data source is not a list of queue items, or when the
            /// position is outside the list that SafeToList returns.
            /// </summary>
            private Instruments.Client.ISequenceQueueUiItem GetQueueItem(int rowIndex)
            {
                Instruments.Client.ISequenceQueueUiItem queueItem = null;
                if (QueueGrid != null)
                {
                    var index = QueueGrid.Binder.RowIndexToPosition(rowIndex);
                    var list = QueueGrid.DataSource as System.Collections.Generic.IList<Instruments.Client.ISequenceQueueUiItem>;
                    if (list != null)
                    {
                        var queueItems = list.SafeToList(false);
                        if ((0 <= index) && (index < queueItems.Count))
                        {
                            queueItem = queueItems[index];
                        }
                    }
                }
                return queueItem;
            }

            /// <summary>
            /// Sets the target value by going one past it and then stepping back. A value of 37
            /// becomes 38, then 37. Values below the minimum are raised to it first. At or above
            /// the maximum, the maximum is raised to 101, the value is set to 101 and then 100, and
            /// the maximum goes back to 100. So 150 ends at 100.
            /// </summary>
            private void SetProgressBarValue(int value)
            {
                if (value < ProgressBar.Maximum)
                {
                    // Ensure that the value is greater than the minimum
                    ProgressBar.Value = Math.Max(value, ProgressBar.Minimum) + 1;
                    ProgressBar.Value -= 1;
                }
                else
                {
                    // Temporarily increament the maximum so that it is greater that value
                    ProgressBar.Maximum += 1;
                    // Change the value
                    ProgressBar.Value = m_ProgressBar.Maximum;
                    ProgressBar.Value -= 1;
                    // Restore the maximum
                    ProgressBar.Maximum -= 1;
                }
            }

            #endregion

            /// <summary>
            /// Raises CancelUpload only when the sender is a menu item whose Tag is a Uri. OnClick
            /// sets that Tag just before showing the menu.
            /// </summary>
            private void OnCancelUpload(object sender, EventArgs e)
            {
                var item = sender as System.Windows.Forms.ToolStripMenuItem;
                if (item != null && item.Tag != null)
                {
                    var uri = item.Tag as Uri;
                    if(uri != null) 
                    {
                        var model = Model as RunStatusCellModel;
                        model.m_CancelUploadManager.RaiseEvent(uri, model);
                    }
                }
            }

            #region Context Menu

            /// <summary>
            /// Created on first use and holds only the cancel-upload item.
            /// </summary>
            private System.Windows.Forms.ContextMenuStrip ContextMenu
            {
                get 
                {
                    if (m_ContextMenu == null)
                    {
                        m_ContextMenu = new System.Windows.Forms.ContextMenuStrip();
                        m_ContextMenu.Items.Add(MenuItemCancelUpload);
                    }
                    return m_ContextMenu; 
                }
            }

            private System.Windows.Forms.ContextMenuStrip m_ContextMenu;

            #endregion

            #region Menu Item Cancel Upload

            /// <summary>
            /// Built once, and its Click handler is attached only here. Dispose removes that
            /// handler again.
            /// </summary>
            private System.Windows.Forms.ToolStripMenuItem MenuItemCancelUpload
            {
                get 
                {
                    if (m_MenuItemCancelUpload == null)
                    {
                        m_MenuItemCancelUpload = new System.Windows.Forms.ToolStripMenuItem();
                        m_MenuItemCancelUpload.Text = Properties.Resources.CancelUploadText;
                        m_MenuItemCancelUpload.Image = Properties.Resources.Stop_16x16;
                        m_MenuItemCancelUpload.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
                        m_MenuItemCancelUpload.Click += OnCancelUpload;
                    }
                    return m_MenuItemCancelUpload;
                }
            }

            private System.Windows.Forms.ToolStripMenuItem m_MenuItemCancelUpload;

            #endregion

            /// <summary>
            /// Right-clicking an uploading row stores that row's sequence URI in the menu item's
            /// Tag and opens the menu at the click point. Other rows and other buttons get no menu.
            /// </summary>
            protected override void OnClick(int rowIndex, int colIndex, System.Windows.Forms.MouseEventArgs e)
            {
                base.OnClick(rowIndex, colIndex, e);
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    var queueItem = GetQueueItem(rowIndex);
                    if (queueItem != null && queueItem.RunState == InstrumentServerInterfaces.SequenceQueueItemState.Uploading)
                    {
                        MenuItemCancelUpload.Tag = queueItem.SequenceUri;
                        ContextMenu.Show(Grid, e.Location);
                    }
                }
            }

            /// <summary>
            /// Casts again only when the renderer's Grid instance has changed. The result is null
            /// when Grid is not a GridDataBoundGrid.
            /// </summary>
            private GridDataBoundGrid QueueGrid
            {
                get
                {
                    if (m_QueueGrid != Grid)
                    {
                        m_QueueGrid = Grid as GridDataBoundGrid;
                    }
                    return m_QueueGrid;
                }
            }

            private GridDataBoundGrid m_QueueGrid;


        }

        #endregion

    }
}
