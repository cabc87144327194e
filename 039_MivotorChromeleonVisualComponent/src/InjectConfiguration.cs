/*
 * Hosts an injection configuration editor on a wizard page, next to a rack view and a read-only
 * sequence preview. The wizard calls Initialize first to supply the context, and OnLoad then reads
 * that context, so the two must run in that order. Before this page is shown, the hosted
 * configuration control is picked according to the instrument model. Its value changes start a
 * one-second timer, and when the timer fires the context fills a local preview sequence, which is
 * then shown in the grid and used to color the rack tubes. Two split containers let the user
 * collapse the preview pane and the rack pane. While a collapse button is being handled, flags
 * stop the resize handlers from recording splitter distances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.SequenceEditorControl;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Chromeleon.UserInterface;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.RackView;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.TrayLayout;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.Enums;
using Syncfusion.Windows.Forms.Tools.Events;
using FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// class InjectConfiguration.
    /// </summary>
    /// <seealso cref="Mivotor.Chromeleon.VisualComponents.WizardControlBase" />
    /// <seealso cref="Mivotor.Chromeleon.VisualComponents.ISequenceWizardControl" />
    /// <seealso cref="Mivotor.Chromeleon.VisualComponents.IInjectionConfigurationHost" />
    public class InjectConfiguration : WizardControlBase, ISequenceWizardControl, IInjectionConfigurationHost
    {
        #region Member Variables

        /// <summary>
        /// Any rack panel width at or below this value is treated as a collapsed rack pane by the
        /// resize, collapse and preview logic.
        /// </summary>
        private const int MinimumColWidth = 1; // prevent a view from shrinking to zero width
        /// <summary>
        /// Step passed to EnlargePlot and ShrinkPlot by the context menu items; keyboard zoom
        /// passes 0 instead.
        /// </summary>
        private const int RackViewZoomPercentage = 50;

        /// <summary>
        /// Timer interval in milliseconds. Each restart in UpdateViews pushes the preview back by
        /// this much, so several quick edits give only one preview.
        /// </summary>
        private const int UpdateDelayTime = 1000; // one second
        private ISequenceWizardContext m_Context;
        /// <summary>
        /// True only while Initialize runs; InitializeRackView returns at once while it is set.
        /// </summary>
        private bool m_Initializing;
        private IInjectionConfiguration m_InjectionConfiguration;
        /// <summary>
        /// Owned by this control and bound to the grid once in the constructor. ApplyPreview has
        /// the context refill it in place.
        /// </summary>
        private readonly ISequence m_PreviewSequence = new PreviewSequence();
        /// <summary>
        /// Set while the preview collapse button is handled, so OnPreviewPanelResize ignores the
        /// resizes that the handler itself causes.
        /// </summary>
        private bool m_PreviewExpandCollapsedClicked;
        /// <summary>
        /// Splitter distance of the last expanded preview pane, restored when the pane is expanded
        /// again.
        /// </summary>
        private int m_HorizontalSplitterDistance;
        /// <summary>
        /// Set while the rack collapse button is handled, so OnRackViewPanelResize ignores the
        /// resizes that the handler itself causes.
        /// </summary>
        private bool m_RackViewExpandCollapsedClicked;
        /// <summary>
        /// Splitter distance of the last expanded rack pane, restored when the pane is expanded
        /// again.
        /// </summary>
        private int m_VerticalSplitterDistance;
        /// <summary>
        /// Set to MinimumColWidth when the rack pane collapses; the next resize that sees this
        /// value runs ApplyPreview.
        /// </summary>
        private int m_OldVerticalSplitterDistance;
        /// <summary>
        /// Set to 0 when the preview pane collapses; the next resize that sees 0 runs ApplyPreview.
        /// </summary>
        private int m_OldHorizontalSplitterDistance;
        private Timer m_UpdateDelayTimer;
        /// <summary>
        /// Set by a tube click so that the next UpdateViews call shows the preview at once instead
        /// of waiting for the timer.
        /// </summary>
        private bool m_DoNotDelayUpdate;

        private IContainer components;
        private SplitContainerAdv m_HorizontalSplitContainer;
        private CustomSplitContainerAdv m_SplitContainer;
        private SimpleBackgroundPanel m_PanelInjectConfiguration;
        private ToolStripEx m_PreviewToolStrip;
        private Panel m_PreviewPanel;
        private ToolStripLabel m_PreviewToolStripLabel;
        private ToolStripButton m_PreviewToolStripButton;
        private ToolStripEx m_RackViewToolStrip;
        private ToolStripButton m_RackViewToolStripButton;
        private Panel m_RackViewPanel;
        private InjectionRackViewControl m_RackViewControl;
        private ToolStripLabel m_RackViewToolStripLabel;
        private SequenceEditorViewControl m_SequenceEditorViewControl;
        private ContextMenuStrip m_ContextMenuRackView;
        private ToolStripMenuItem m_MenuItemOverview;
        private ToolStripMenuItem m_MenuItemPositions;
        private ToolStripMenuItem m_MenuItemTrayNames;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem m_MenuItemFullSize;
        private ToolStripMenuItem m_MenuItemZoomIn;
        private ToolStripMenuItem m_MenuItemZoomOut;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectConfiguration"/> class.
        /// </summary>
        public InjectConfiguration()
        {
            InitializeComponent();

            // Lets the grid receive Tab key-downs, which the handler below uses to move focus out
            // of the grid.
            m_SequenceEditorViewControl.GroupingGrid.WantTabKey = true;
            m_SequenceEditorViewControl.GroupingGrid.TableControlCurrentCellKeyDown += OnSequenceEditorGroupingGridTableControlCurrentCellKeyDown;
            // The preview is read-only, so both add-new-record rows are hidden.
            m_SequenceEditorViewControl.GroupingGrid.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = false;
            m_SequenceEditorViewControl.GroupingGrid.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;

            m_SequenceEditorViewControl.Sequence = m_PreviewSequence;
            m_SequenceEditorViewControl.VisibleChanged += OnSequenceEditorViewControlVisibleChanged;

            //timer to delay update of view
            m_UpdateDelayTimer = new Timer
            {
                Interval = UpdateDelayTime
            };
            // The tick handler stops the timer itself, so each Start gives a single tick.
            m_UpdateDelayTimer.Tick += OnUpdateDelayTimerTick;

        }

        #endregion

        #region WizardControlBase Overridden methods

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Load" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Drawn here because the label bitmap is sized from the toolstrip, which has its size
            // by load time.
            DrawRackViewLabel();
            DoStartupWork();
            // Subscribed only after the first startup pass; each later device change runs
            // DoStartupWork again. m_Context must already be set here.
            m_Context.InjectDeviceChanged += OnContextInjectDeviceChanged;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region ISequenceWizardControl Members

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public override string Title
        {
            get
            {
                return Properties.Resources.InjectionConfigurationTitle;
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public override string Description
        {
            get
            {
                return Properties.Resources.InjectionConfigurationDescription;
            }
        }

        /// <summary>
        /// Initializes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        void ISequenceWizardControl.Initialize(ISequenceWizardContext context)
        {
            try
            {
                // InitializeRackView checks this flag and returns early while it is set.
                m_Initializing = true;
                m_Context = context;
                m_Context.WizardControl.BeforeNext += OnWizardControlBeforeNext;
                // BeforePageSelect swaps in the matching configuration control, and
                // InstrumentChanged drops it so a new one is built on the next page select.
                m_Context.WizardControl.BeforePageSelect += OnWizardControlBeforePageSelect;
                m_Context.InstrumentChanged += OnInstrumentChanged;
            }
            finally
            {
                m_Initializing = false;
            }
        }

        /// <summary>
        /// Gets the help identifier.
        /// </summary>
        /// <value>The help identifier.</value>
        HelpTopicId ISequenceWizardControl.HelpId => HelpTopicId.InjectionConfiguration;

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Docks the hosted control into the configuration panel and copies its title and
        /// description to the wizard page. It reads the InjectionConfiguration property, so the
        /// field must be assigned before this is called.
        /// </summary>
        private void SetupInjectionConfigurationControl(Control configurationControl)
        {
            configurationControl.BackColor = Color.Transparent;
            configurationControl.Dock = DockStyle.Fill;
            m_PanelInjectConfiguration.Controls.Add(configurationControl);
            WizardPage.Title = InjectionConfiguration.Title;
            WizardPage.Description = InjectionConfiguration.Description;
        }

        /// <summary>
        /// Builds an image of vertical caption text for the rack toolstrip. The first bitmap only
        /// supplies a Graphics to measure the text. The second swaps the measured width and height,
        /// so text measuring 80 by 15 gets a 15 by 80 bitmap. The preview label's font is used so
        /// both pane captions match.
        /// </summary>
        private void DrawRackViewLabel()
        {
            var bitmap = new Bitmap(m_RackViewToolStrip.Width, m_RackViewToolStrip.Height);
            var graphics = Graphics.FromImage(bitmap);
            var stringSizeNarrow =
                graphics.MeasureString(Properties.Resources.RackViewLabelText, m_PreviewToolStripLabel.Font);
            bitmap = new Bitmap((int)stringSizeNarrow.Height, (int)stringSizeNarrow.Width);
            graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            Brush labelBrush = new SolidBrush(Color.MidnightBlue);
            StringFormat stringFormat = new StringFormat();
            stringFormat.FormatFlags = StringFormatFlags.DirectionVertical;
            graphics.DrawString(Properties.Resources.RackViewLabelText, m_PreviewToolStripLabel.Font, labelBrush, 0, 0, stringFormat);

            m_RackViewToolStripLabel.Image = bitmap;
            // Overlay with no scaling keeps the bitmap at its drawn size on the label.
            m_RackViewToolStripLabel.TextImageRelation = TextImageRelation.Overlay;
            m_RackViewToolStripLabel.ImageScaling = ToolStripItemImageScaling.None;

        }


        /// <summary>
        /// Debounces preview updates. Three edits 300 ms apart give one preview, one second after
        /// the last edit. When m_DoNotDelayUpdate is set, the tick handler runs at once; it ignores
        /// its arguments, so nulls are passed.
        /// </summary>
        private void UpdateViews()
        {
            if (m_DoNotDelayUpdate)
            {
                OnUpdateDelayTimerTick(null, null);
            }
            else
            {
                //stop the delay timer if it's running before restarting so that it starts count down over

                m_UpdateDelayTimer.Stop();
                m_UpdateDelayTimer.Start();
            }

            // Cleared on every call, so only one update skips the delay.
            m_DoNotDelayUpdate = false;
        }

        private void DoStartupWork()
        {
            InitializeRackView();
            // Removing first keeps the handler attached once, even though a device change calls
            // this method again.
            m_RackViewControl.ClickedOnTube -= OnRackViewControlClickedOnTube;
            m_RackViewControl.ClickedOnTube += OnRackViewControlClickedOnTube;
            // Both splitters are reset to the middle of the control each time this runs.
            m_SplitContainer.SplitterDistance = Width / 2;
            m_HorizontalSplitContainer.SplitterDistance = Height / 2;
        }

        private void InitializeRackView()
        {
            if (m_Initializing) return;
            // Cleared first so that, with no inject device, the rack view stays empty.
            m_RackViewControl.SetRackDescription(string.Empty, true);
            var rackDescription = string.Empty;

            if (m_Context.InjectDevice != null)
            {
                DeviceHelper.TryGetTrayDefinition(m_Context.InjectDevice, out rackDescription);
                m_RackViewControl.SetRackDescription(rackDescription, true);
            }

            // Tooltips, rotation, scaling and position names are turned on only when a valid rack
            // description is loaded; otherwise rotation and scaling are turned off.
            if (m_RackViewControl.HasValidRackDescription())
            {
                m_RackViewControl.ShowRackCaption = false;
                m_RackViewControl.ShowLogicalNames = false;
                m_RackViewControl.ShowPhysicalNames = true;
                m_RackViewControl.ShowTrayNames = false;
                m_RackViewControl.Light = true;
                m_RackViewControl.PlotAllTrays = true;
                m_RackViewControl.EnableScaling = true;
                m_RackViewControl.EnableRotation = true;
                m_RackViewControl.ShowToolTip = true;
                m_RackViewControl.ToolTipInformation = RackViewCustomControl.GetDefaultToolTipTemplate();
            }
            else
            {
                m_RackViewControl.EnableRotation = false;
                m_RackViewControl.EnableScaling = false;
            }

            // The plot area border is turned off in both cases.
            DrawStyle drawStyle = new PlotAreaStyle();
            drawStyle.DrawBorder = false;
            m_RackViewControl.SetRackViewStyle(drawStyle);
        }

        /// <summary>
        /// Applies the preview.
        /// </summary>
        public void ApplyPreview()
        {
            // Does nothing before Initialize has supplied the context.
            if (m_Context != null)
            {
                // The sample list is built only if at least one pane can show it: the preview has
                // height, or the rack pane is wider than the collapsed width.
                if (m_PreviewPanel.Height > 0 || m_RackViewPanel.Width > MinimumColWidth)
                {
                    // The context refills m_PreviewSequence; the grid is reinitialized so it picks
                    // up the changed content.
                    m_Context.ApplySampleList(m_PreviewSequence, true);
                    m_SequenceEditorViewControl.GroupingGrid.Reinitialize();
                    m_SequenceEditorViewControl.GroupingGrid.Refresh();
                    m_Context.Log.Info("Preview Applied");
                }

                // Don't bother to process if the RackViewControl has been disposed of!
                if (m_RackViewControl != null && !m_RackViewControl.IsDisposed && m_RackViewPanel.Width > MinimumColWidth && m_RackViewControl.HasValidRackDescription())
                {
                    // Formatting is reset before the new preview is applied, so tubes from an
                    // earlier preview don't keep their marks.
                    m_RackViewControl.ResetAllTubesFormatting();
                    m_RackViewControl.FormatTubes(m_PreviewSequence);
                    m_RackViewControl.Plot();
                }
            }
        }

        /// <summary>
        /// Keyboard zoom step: passes 0 instead of RackViewZoomPercentage and redraws with Plot,
        /// which the menu zoom handlers don't call.
        /// </summary>
        private void Zoom(bool zoomIn)
        {
            if (zoomIn)
            {
                m_RackViewControl.EnlargePlot(0);
            }
            else
            {
                m_RackViewControl.ShrinkPlot(0);
            }
            m_RackViewControl.Plot();
        }

        private IInjectionConfiguration InjectionConfiguration
        {
            get
            {
                return m_InjectionConfiguration;
            }
            set
            {
                // Assigning the current instance does nothing. Assigning null disposes the old
                // control and leaves the panel empty.
                if (value != m_InjectionConfiguration)
                {
                    if (m_InjectionConfiguration != null)
                    {
                        // The old configuration is cast to Control and disposed, so each
                        // configuration assigned here must be a Control.
                        m_PanelInjectConfiguration.Controls.Clear();
                        var control = m_InjectionConfiguration as Control;
                        control.Dispose();
                    }
                    // Assigned before setup because SetupInjectionConfigurationControl reads the
                    // property back.
                    m_InjectionConfiguration = value;
                    if (m_InjectionConfiguration != null)
                    {
                        SetupInjectionConfigurationControl(m_InjectionConfiguration as Control);
                        m_InjectionConfiguration.Initialize(this);
                        // The types are compared exactly, so only these two concrete types get
                        // ValueChanged wired to UpdateViews. Only InjectionConfiguration also
                        // reports validation errors.
                        if (m_InjectionConfiguration.GetType() == typeof(InjectionConfiguration))
                        {
                            ((InjectionConfiguration)InjectionConfiguration).ValueChanged += UpdateViews;
                            ((InjectionConfiguration)InjectionConfiguration).ValidationError +=
                                OnInjectConfigurationValidationError;
                        }
                        else if (m_InjectionConfiguration.GetType() == typeof(AseExtractionConfiguration))
                        {
                            ((AseExtractionConfiguration)InjectionConfiguration).ValueChanged += UpdateViews;
                        }

                    }
                }
            }
        }

        private IEnumerable<RackPosition> RackEnumerable
        {
            get
            {
                // Null when no configuration control is hosted; OnWizardControlBeforeNext checks
                // for this.
                if (InjectionConfiguration == null) return null;
                return InjectionConfiguration.RackEnumerable;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// On invalid input, the preview's injections are emptied and the rack is redrawn without
        /// tube formatting. The grid is not reinitialized here.
        /// </summary>
        private void OnInjectConfigurationValidationError()
        {
            m_PreviewSequence.Injections.Clear();
            m_RackViewControl.ResetAllTubesFormatting();
            m_RackViewControl.Plot();
        }

        /// <summary>
        /// Raises the <see cref="E:UpdateDelayTimerTick" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnUpdateDelayTimerTick(object sender, EventArgs e)
        {
            // Stopped first so each Start in UpdateViews gives one tick only.
            m_UpdateDelayTimer.Stop();

            //make sure the page is valid before asking for a preview
            if (ValidateChildren(ValidationConstraints.Visible))
            {
                using (new WaitCursor()) ApplyPreview();
            }
        }

        private void OnSequenceEditorViewControlVisibleChanged(object sender, EventArgs e)
        {
            // Each time the grid becomes visible, a preview is requested through the debounce
            // timer.
            if (m_SequenceEditorViewControl.Visible)
            {
                UpdateViews();
            }
        }

        private void OnSequenceEditorViewControlEnter(object sender, EventArgs e)
        {
            // On entry, the first cell is activated and focus goes to the table control, so
            // keyboard use starts at cell 0,0.
            m_SequenceEditorViewControl.GroupingGrid.TableControl.CurrentCell.Activate(0, 0, GridSetCurrentCellOptions.SetFocus);
            m_SequenceEditorViewControl.GroupingGrid.TableControl.Focus();
        }

        private void OnSequenceEditorGroupingGridTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
        {
            // Shift+Tab is checked first because the plain Tab test below would also match it.
            // Both move focus to the previous or next control in the wizard page's grandparent, so
            // Tab leaves the grid.
            if (e.Inner.KeyCode == Keys.Tab && e.Inner.Shift)
            {
                WizardPage.Parent.Parent.SelectNextControl(m_SequenceEditorViewControl, false, true, true, true);
            }
            else if (e.Inner.KeyCode == Keys.Tab)
            {
                WizardPage.Parent.Parent.SelectNextControl(m_SequenceEditorViewControl, true, true, true, true);
            }
        }

        /// <summary>
        /// Builds the start position text as prefix, colon, physical name. A prefix of R and a name
        /// of A1 give R:A1; with no prefix the result is just A1. Only an InjectionConfiguration
        /// receives it; the ASE configuration is left unchanged.
        /// </summary>
        private void OnRackViewControlClickedOnTube(object sender, ClickedOnTubeEventArgs e)
        {
            var configuration = InjectionConfiguration as InjectionConfiguration;
            var position = string.Empty;

            if (!string.IsNullOrEmpty(e.PositionPrefix))
            {
                position = e.PositionPrefix + ":";
            }

            position += e.PhysicalName;

            if (configuration != null)
            {
                // Set before SetStartPosition so that, if the call raises ValueChanged,
                // UpdateViews shows the preview at once.
                m_DoNotDelayUpdate = true;
                configuration.SetStartPosition(position);
            }
        }

        private void OnInstrumentChanged(object sender, EventArgs e)
        {
            // Disposes the hosted control; BeforePageSelect builds a new one for the new
            // instrument.
            InjectionConfiguration = null;
        }

        /// <summary>
        /// Acts only when leaving this page. Invalid input cancels navigation. A shortage of
        /// positions only shows a warning. If AvailablePositions returns 9 and 12 vials are
        /// requested, then 10 is less than 12, so the message shows 10 and 12 and the wizard still
        /// moves on.
        /// </summary>
        private void OnWizardControlBeforeNext(object sender, CancelEventArgs e)
        {
            if (m_Context.WizardControl.SelectedWizardPage == WizardPage)
            {
                //make sure the page is valid before leaving
                if (!ValidateChildren(ValidationConstraints.Visible))
                {
                    e.Cancel = true;
                    return;
                }
                ApplyPreview();
                if (RackEnumerable != null && !string.IsNullOrEmpty(m_Context.StartPosition))
                {
                    var availablePositions =
                        RackEnumerable.AvailablePositions(new RackPosition(m_Context.StartPosition));
                    if (m_Context.NumberOfVials > 0 && availablePositions + 1 < m_Context.NumberOfVials)
                    {
                        var message = string.Format(Properties.Resources.TooFewSamplerPositions,
                            availablePositions + 1, m_Context.NumberOfVials);
                        MessageBox.Show(message,
                            Properties.Resources.TooFewSamplerPositionsCaption, MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                    }
                }

            }
        }

        /// <summary>
        /// ASE models get an AseExtractionConfiguration and all others get an
        /// InjectionConfiguration. The control is replaced only when its type doesn't match, so
        /// settings are kept when the user returns to this page.
        /// </summary>
        private void OnWizardControlBeforePageSelect(object sender, WizardPageSelectEventArgs e)
        {
            if (e.Page == WizardPage)
            {
                if (m_Context.SymbolTableSnapshot != null && AseInstrumentHelper.IsAseModel(m_Context.SymbolTableSnapshot))
                {
                    if (!(InjectionConfiguration is AseExtractionConfiguration))
                    {
                        InjectionConfiguration = new AseExtractionConfiguration();
                    }
                }
                else if (!(InjectionConfiguration is InjectionConfiguration))
                {
                    InjectionConfiguration = new InjectionConfiguration();
                }
            }
        }

        /// <summary>
        /// Ctrl with plus or minus zooms the plot; Home scales it to full size and needs no
        /// modifier.
        /// </summary>
        private void OnRackViewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Oemplus:
                    if (e.Control) Zoom(true);
                    break;
                case Keys.OemMinus:
                    if (e.Control) Zoom(false);
                    break;
                case Keys.Home:
                    m_RackViewControl.ScaleToFullSize();
                    break;
            }
        }

        /// <summary>
        /// Collapsing frees the splitter, moves it down so only the toolstrip shows, then fixes
        /// Panel2 again. With a height of 600, a toolstrip of 25 and a splitter of 4, the distance
        /// becomes 571. The stored 0 marks the pane as collapsed.
        /// </summary>
        private void OnPreviewToolStripCollapsExpandClick(object sender, EventArgs e)
        {
            try
            {
                m_PreviewExpandCollapsedClicked = true;
                if (m_PreviewPanel.Height > 0)
                {
                    var splitterDistance = Height - m_PreviewToolStrip.Height - m_HorizontalSplitContainer.SplitterWidth;
                        m_HorizontalSplitContainer.FixedPanel = FixedPanel.None;
                    m_HorizontalSplitContainer.SplitterDistance = splitterDistance;
                    m_HorizontalSplitContainer.FixedPanel = FixedPanel.Panel2;
                    m_HorizontalSplitContainer.Panel2.Height = m_HorizontalSplitContainer.Panel2MinSize;
                    m_PreviewPanel.Height = 0;
                    m_OldHorizontalSplitterDistance = 0;
                    m_PreviewToolStripButton.Image = Properties.Resources.Expand;
                }
                else
                {
                    // Expanding restores the remembered distance. If the rack pane is also
                    // collapsed, ApplyPreview skipped both panes, so the preview is rebuilt now.
                    m_HorizontalSplitContainer.FixedPanel = FixedPanel.None;
                    m_HorizontalSplitContainer.SplitterDistance = m_HorizontalSplitterDistance;
                    m_HorizontalSplitContainer.FixedPanel = FixedPanel.Panel2;
                    m_PreviewToolStripButton.Image = Properties.Resources.Collapse;
                    if (m_RackViewPanel.Width <= MinimumColWidth)
                    {
                        ApplyPreview();
                    }

                }
            }
            finally
            {
                // Cleared in finally so resize handling comes back even if the layout calls throw.
                m_PreviewExpandCollapsedClicked = false;
            }
        }

        /// <summary>
        /// Ignores resizes caused by the collapse button. If the pane was collapsed, or no distance
        /// has been recorded yet, the preview is rebuilt. A zero height only updates the icon. Any
        /// other height records the new splitter distance for the next expand.
        /// </summary>
        private void OnPreviewPanelResize(object sender, EventArgs e)
        {
            if (!m_PreviewExpandCollapsedClicked)
            {
                if (m_OldHorizontalSplitterDistance == 0)
                {
                    ApplyPreview();
                }
                if (m_PreviewPanel.Height == 0)
                {
                    m_PreviewToolStripButton.Image = Properties.Resources.Expand;
                    return;
                }
                m_PreviewToolStripButton.Image = Properties.Resources.Collapse;
                m_HorizontalSplitterDistance = m_HorizontalSplitContainer.SplitterDistance;
                m_OldHorizontalSplitterDistance = m_HorizontalSplitContainer.SplitterDistance;
            }
        }



        /// <summary>
        /// The fixed panel is released while dragging so the splitter can move freely.
        /// </summary>
        private void OnHorizontalSplitContainerSplitterMoving(object sender, SplitterMoveEventArgs e)
        {
            if (m_HorizontalSplitContainer.FixedPanel != FixedPanel.None)
            {
                m_HorizontalSplitContainer.FixedPanel = FixedPanel.None;
            }
        }

        /// <summary>
        /// After a drag, Panel2 is fixed again so resizing the window keeps the preview height.
        /// </summary>
        private void OnHorizontalSplitContainerSplitterMoved(object sender, SplitterMoveEventArgs e)
        {
            if (m_HorizontalSplitContainer.FixedPanel != FixedPanel.Panel2)
            {
                m_HorizontalSplitContainer.FixedPanel = FixedPanel.Panel2;
            }
        }




        /// <summary>
        /// Collapsing moves the splitter to 0, fixes Panel1 at its minimum size, shrinks the panel
        /// to MinimumColWidth and hides the rack control. Expanding restores the remembered
        /// distance, shows the control and runs ApplyPreview, because tube formatting is skipped
        /// while the pane is collapsed.
        /// </summary>
        private void OnRackViewToolStripCollapsExpandClick(object sender, EventArgs e)
        {
            try
            {
                m_RackViewExpandCollapsedClicked = true;
                if (m_RackViewPanel.Width > MinimumColWidth)
                {
                    m_SplitContainer.FixedPanel = FixedPanel.None;
                    m_SplitContainer.SplitterDistance = 0;
                    
                    m_SplitContainer.FixedPanel = FixedPanel.Panel1;
                    
                    m_SplitContainer.Panel1.Width = m_SplitContainer.Panel1MinSize;
                    
                    m_RackViewPanel.Width = MinimumColWidth;
                    m_OldVerticalSplitterDistance = MinimumColWidth;
                    m_RackViewToolStripButton.Image = Properties.Resources.Expand_Horizontal_16x16;
                    m_RackViewControl.Visible = false;
                }
                else
                {
                    m_SplitContainer.FixedPanel = FixedPanel.None;
                    m_SplitContainer.SplitterDistance = m_VerticalSplitterDistance;
                    m_SplitContainer.FixedPanel = FixedPanel.Panel1;
                    m_RackViewToolStripButton.Image = Properties.Resources.Collapse_Horizontal_16x16;
                    m_RackViewControl.Visible = true;
                    ApplyPreview();
                }
            }
            finally
            {
                m_RackViewExpandCollapsedClicked = false;
            }
        }

        /// <summary>
        /// Same pattern as the preview resize. When the pane reopens from the collapsed width, the
        /// preview is reapplied. A collapsed width only updates the icon. A wider pane records its
        /// splitter distance.
        /// </summary>
        private void OnRackViewPanelResize(object sender, EventArgs e)
        {
            if (!m_RackViewExpandCollapsedClicked)
            {
                if (m_OldVerticalSplitterDistance <= MinimumColWidth)
                {
                    ApplyPreview();
                }
                if (m_RackViewPanel.Width <= MinimumColWidth)
                {
                    m_RackViewToolStripButton.Image = Properties.Resources.Expand_Horizontal_16x16;
                    return;
                }
                m_RackViewToolStripButton.Image = Properties.Resources.Collapse_Horizontal_16x16;
                m_VerticalSplitterDistance = m_SplitContainer.SplitterDistance;
                m_OldVerticalSplitterDistance = m_SplitContainer.SplitterDistance;
            }
        }

        private void OnVerticalSplitContainerSplitterMoving(object sender, SplitterMoveEventArgs e)
        {
            if (m_SplitContainer.FixedPanel != FixedPanel.None)
            {
                m_SplitContainer.FixedPanel = FixedPanel.None;
            }
        }

        /// <summary>
        /// A drag can reopen a collapsed rack pane, so the control hidden by the collapse button is
        /// shown again before Panel1 is fixed.
        /// </summary>
        private void OnVerticalSplitContainerSplitterMoved(object sender, SplitterMoveEventArgs e)
        {
            if (!m_RackViewControl.Visible)
            {
                m_RackViewControl.Visible = true;
            }
            if (m_SplitContainer.FixedPanel != FixedPanel.Panel1)
            {
                m_SplitContainer.FixedPanel = FixedPanel.Panel1;
            }
        }

        private void OnContextInjectDeviceChanged(object sender, EventArgs e)
        {
            // Reloads the rack description for the new device and resets both splitters to the
            // middle.
            DoStartupWork();
        }

        private void OnMenuItemOverviewClick(object sender, EventArgs e)
        {
            m_RackViewControl.ShowOverview = !m_RackViewControl.ShowOverview;
        }

        private void OnMenuItemPositionsClick(object sender, EventArgs e)
        {
            m_RackViewControl.ShowPhysicalNames = !m_RackViewControl.ShowPhysicalNames;
        }

        private void OnMenuItemTrayNamesClick(object sender, EventArgs e)
        {
            m_RackViewControl.ShowTrayNames = !m_RackViewControl.ShowTrayNames;
        }

        private void OnMenuItemFullSizeClick(object sender, EventArgs e)
        {
            m_RackViewControl.ScaleToFullSize();
        }

        private void OnMenuItemZoomInClick(object sender, EventArgs e)
        {
            // Zooms by RackViewZoomPercentage without calling Plot, unlike the keyboard Zoom
            // helper.
            m_RackViewControl.EnlargePlot(RackViewZoomPercentage);
        }

        private void OnMenuItemZoomOutClick(object sender, EventArgs e)
        {
            m_RackViewControl.ShrinkPlot(RackViewZoomPercentage);
        }

        #region IInjectionConfigurationHost Members

        /// <summary>
        /// Entry point for the hosted configuration to ask for an immediate preview, with no
        /// debounce. The cursor is restored in finally even if ApplyPreview throws.
        /// </summary>
        void IInjectionConfigurationHost.Preview()
        {
            // Make sure that all the validation has been completed!
            if (ValidateChildren(ValidationConstraints.Visible))
            {
                var defaultCursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ApplyPreview();
                }
                finally
                {
                    Cursor.Current = defaultCursor;
                }
            }
        }

        /// <summary>
        /// Lets the hosted configuration control enable or disable the wizard's Next button through
        /// the base class property.
        /// </summary>
        bool IInjectionConfigurationHost.NextEnabled
        {
            get { return NextEnabled; }
            set { NextEnabled = value; }
        }

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        ISequenceWizardContext IInjectionConfigurationHost.WizardContext => m_Context;

        #endregion

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the layout. The outer container splits top from bottom. Its top holds the inner
        /// container, with the rack pane on the left and the configuration panel on the right; its
        /// bottom holds the preview grid under its toolstrip. The splitter, resize, key and menu
        /// handlers above are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(InjectConfiguration));
            m_HorizontalSplitContainer = new SplitContainerAdv();
            m_SplitContainer = new CustomSplitContainerAdv();
            m_RackViewPanel = new Panel();
            m_RackViewControl = new InjectionRackViewControl();
            m_ContextMenuRackView = new ContextMenuStrip(components);
            m_MenuItemOverview = new ToolStripMenuItem();
            m_MenuItemPositions = new ToolStripMenuItem();
            m_MenuItemTrayNames = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            m_MenuItemFullSize = new ToolStripMenuItem();
            m_MenuItemZoomIn = new ToolStripMenuItem();
            m_MenuItemZoomOut = new ToolStripMenuItem();
            m_RackViewToolStrip = new ToolStripEx();
            m_RackViewToolStripButton = new ToolStripButton();
            m_RackViewToolStripLabel = new ToolStripLabel();
            m_PanelInjectConfiguration = new SimpleBackgroundPanel();
            m_PreviewPanel = new Panel();
            m_SequenceEditorViewControl = new SequenceEditorViewControl();
            m_PreviewToolStrip = new ToolStripEx();
            m_PreviewToolStripLabel = new ToolStripLabel();
            m_PreviewToolStripButton = new ToolStripButton();
            ((ISupportInitialize)m_HorizontalSplitContainer).BeginInit();
            m_HorizontalSplitContainer.Panel1.SuspendLayout();
            m_HorizontalSplitContainer.Panel2.SuspendLayout();
            m_HorizontalSplitContainer.SuspendLayout();
            ((ISupportInitialize)m_SplitContainer).BeginInit();
            m_SplitContainer.Panel1.SuspendLayout();
            m_SplitContainer.Panel2.SuspendLayout();
            m_SplitContainer.SuspendLayout();
            m_RackViewPanel.SuspendLayout();
            m_ContextMenuRackView.SuspendLayout();
            m_RackViewToolStrip.SuspendLayout();
            m_PreviewPanel.SuspendLayout();
            m_PreviewToolStrip.SuspendLayout();
            SuspendLayout();
            // 
            // m_HorizontalSplitContainer
            // 
            m_HorizontalSplitContainer.BackgroundColor = new BrushInfo(GradientStyle.Vertical, Color.FromArgb(232, 235, 240), Color.FromArgb(207, 211, 221));
            resources.ApplyResources(m_HorizontalSplitContainer, "m_HorizontalSplitContainer");
            m_HorizontalSplitContainer.HotBackgroundColor = new BrushInfo(GradientStyle.Vertical, Color.FromArgb(255, 240, 171), Color.FromArgb(255, 223, 103));
            m_HorizontalSplitContainer.HotExpandLine = Color.FromArgb(101, 107, 207);
            m_HorizontalSplitContainer.Name = "m_HorizontalSplitContainer";
            m_HorizontalSplitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // m_HorizontalSplitContainer.Panel1
            // 
            m_HorizontalSplitContainer.Panel1.BackgroundColor = new BrushInfo(GradientStyle.Horizontal, Color.FromArgb(190, 194, 203), Color.FromArgb(223, 227, 231));
            m_HorizontalSplitContainer.Panel1.Controls.Add(m_SplitContainer);
            // 
            // m_HorizontalSplitContainer.Panel2
            // 
            m_HorizontalSplitContainer.Panel2.BackgroundColor = new BrushInfo(GradientStyle.Horizontal, Color.FromArgb(190, 194, 203), Color.FromArgb(223, 227, 231));
            m_HorizontalSplitContainer.Panel2.Controls.Add(m_PreviewPanel);
            m_HorizontalSplitContainer.Panel2.Controls.Add(m_PreviewToolStrip);
            m_HorizontalSplitContainer.SplitterDistance = 211;
            m_HorizontalSplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007Silver;
            m_HorizontalSplitContainer.TabStop = false;
            m_HorizontalSplitContainer.SplitterMoved += new SplitterMoveEventHandler(OnHorizontalSplitContainerSplitterMoved);
            m_HorizontalSplitContainer.SplitterMoving += new SplitterMoveEventHandler(OnHorizontalSplitContainerSplitterMoving);
            // 
            // m_SplitContainer
            // 
            resources.ApplyResources(m_SplitContainer, "m_SplitContainer");
            m_SplitContainer.HotExpandLine = Color.FromArgb(101, 107, 207);
            m_SplitContainer.Name = "m_SplitContainer";
            // 
            // m_SplitContainer.Panel1
            // 
            m_SplitContainer.Panel1.BackgroundColor = new BrushInfo(GradientStyle.Horizontal, Color.FromArgb(190, 194, 203), Color.FromArgb(223, 227, 231));
            m_SplitContainer.Panel1.Controls.Add(m_RackViewPanel);
            m_SplitContainer.Panel1.Controls.Add(m_RackViewToolStrip);
            // 
            // m_SplitContainer.Panel2
            // 
            m_SplitContainer.Panel2.BackgroundColor = new BrushInfo(GradientStyle.Horizontal, Color.FromArgb(190, 194, 203), Color.FromArgb(223, 227, 231));
            m_SplitContainer.Panel2.Controls.Add(m_PanelInjectConfiguration);
            m_SplitContainer.SplitterDistance = 329;
            m_SplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007Silver;
            m_SplitContainer.TabStop = false;
            m_SplitContainer.SplitterMoved += new SplitterMoveEventHandler(OnVerticalSplitContainerSplitterMoved);
            m_SplitContainer.SplitterMoving += new SplitterMoveEventHandler(OnVerticalSplitContainerSplitterMoving);
            // 
            // m_RackViewPanel
            // 
            m_RackViewPanel.Controls.Add(m_RackViewControl);
            resources.ApplyResources(m_RackViewPanel, "m_RackViewPanel");
            m_RackViewPanel.Name = "m_RackViewPanel";
            m_RackViewPanel.Resize += new EventHandler(OnRackViewPanelResize);
            // 
            // m_RackViewControl
            // 
            m_RackViewControl.ActiveTrays = null;
            m_RackViewControl.BorderStyle = BorderStyle.Fixed3D;
            m_RackViewControl.ContextMenuStrip = m_ContextMenuRackView;
            m_RackViewControl.DataEnvironment = null;
            m_RackViewControl.DebugMode = false;
            resources.ApplyResources(m_RackViewControl, "m_RackViewControl");
            m_RackViewControl.EnableRotation = false;
            m_RackViewControl.EnableScaling = false;
            m_RackViewControl.HideUnusedTrays = false;
            m_RackViewControl.Light = true;
            m_RackViewControl.Name = "m_RackViewControl";
            m_RackViewControl.PlotAllTrays = true;
            m_RackViewControl.PlotGrid = false;
            m_RackViewControl.ShowLogicalNames = false;
            m_RackViewControl.ShowOverview = true;
            m_RackViewControl.ShowPhysicalNames = false;
            m_RackViewControl.ShowRackCaption = false;
            m_RackViewControl.ShowToolTip = false;
            m_RackViewControl.ShowTrayNames = false;
            m_RackViewControl.TabStop = false;
            m_RackViewControl.ToolTipInformation = null;
            m_RackViewControl.KeyDown += new KeyEventHandler(OnRackViewKeyDown);
            // 
            // m_ContextMenuRackView
            // 
            m_ContextMenuRackView.Items.AddRange(new ToolStripItem[]
            {
                m_MenuItemOverview,
                m_MenuItemPositions,
                m_MenuItemTrayNames,
                toolStripSeparator1,
                m_MenuItemFullSize,
                m_MenuItemZoomIn,
                m_MenuItemZoomOut
            });
            m_ContextMenuRackView.Name = "m_ContextMenuRackView";
            resources.ApplyResources(m_ContextMenuRackView, "m_ContextMenuRackView");
            // 
            // m_MenuItemOverview
            // 
            m_MenuItemOverview.Checked = true;
            m_MenuItemOverview.CheckOnClick = true;
            m_MenuItemOverview.CheckState = CheckState.Checked;
            m_MenuItemOverview.Name = "m_MenuItemOverview";
            resources.ApplyResources(m_MenuItemOverview, "m_MenuItemOverview");
            m_MenuItemOverview.Click += new EventHandler(OnMenuItemOverviewClick);
            // 
            // m_MenuItemPositions
            // 
            m_MenuItemPositions.Checked = true;
            m_MenuItemPositions.CheckOnClick = true;
            m_MenuItemPositions.CheckState = CheckState.Checked;
            m_MenuItemPositions.Name = "m_MenuItemPositions";
            resources.ApplyResources(m_MenuItemPositions, "m_MenuItemPositions");
            m_MenuItemPositions.Click += new EventHandler(OnMenuItemPositionsClick);
            // 
            // m_MenuItemTrayNames
            // 
            m_MenuItemTrayNames.CheckOnClick = true;
            m_MenuItemTrayNames.Name = "m_MenuItemTrayNames";
            resources.ApplyResources(m_MenuItemTrayNames, "m_MenuItemTrayNames");
            m_MenuItemTrayNames.Click += new EventHandler(OnMenuItemTrayNamesClick);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_MenuItemFullSize
            // 
            m_MenuItemFullSize.Name = "m_MenuItemFullSize";
            resources.ApplyResources(m_MenuItemFullSize, "m_MenuItemFullSize");
            m_MenuItemFullSize.Click += new EventHandler(OnMenuItemFullSizeClick);
            // 
            // m_MenuItemZoomIn
            // 
            m_MenuItemZoomIn.Name = "m_MenuItemZoomIn";
            resources.ApplyResources(m_MenuItemZoomIn, "m_MenuItemZoomIn");
            m_MenuItemZoomIn.Click += new EventHandler(OnMenuItemZoomInClick);
            // 
            // m_MenuItemZoomOut
            // 
            m_MenuItemZoomOut.Name = "m_MenuItemZoomOut";
            resources.ApplyResources(m_MenuItemZoomOut, "m_MenuItemZoomOut");
            m_MenuItemZoomOut.Click += new EventHandler(OnMenuItemZoomOutClick);
            // 
            // m_RackViewToolStrip
            // 
            m_RackViewToolStrip.CaptionFont = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 1, true);
            resources.ApplyResources(m_RackViewToolStrip, "m_RackViewToolStrip");
            m_RackViewToolStrip.ForeColor = Color.MidnightBlue;
            m_RackViewToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            m_RackViewToolStrip.Image = null;
            m_RackViewToolStrip.Items.AddRange(new ToolStripItem[]
            {
                m_RackViewToolStripButton,
                m_RackViewToolStripLabel
            });
            m_RackViewToolStrip.LauncherStyle = Syncfusion.Windows.Forms.Tools.LauncherStyle.Metro;
            m_RackViewToolStrip.Name = "m_RackViewToolStrip";
            m_RackViewToolStrip.OfficeColorScheme = ToolStripEx.ColorScheme.Silver;
            m_RackViewToolStrip.ShowCaption = false;
            m_RackViewToolStrip.TextDirection = ToolStripTextDirection.Vertical90;
            // 
            // m_RackViewToolStripButton
            // 
            m_RackViewToolStripButton.Alignment = ToolStripItemAlignment.Right;
            m_RackViewToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_RackViewToolStripButton.Image = Properties.Resources.Collapse_Horizontal_16x16;
            resources.ApplyResources(m_RackViewToolStripButton, "m_RackViewToolStripButton");
            m_RackViewToolStripButton.Name = "m_RackViewToolStripButton";
            m_RackViewToolStripButton.Click += new EventHandler(OnRackViewToolStripCollapsExpandClick);
            // 
            // m_RackViewToolStripLabel
            // 
            m_RackViewToolStripLabel.Name = "m_RackViewToolStripLabel";
            resources.ApplyResources(m_RackViewToolStripLabel, "m_RackViewToolStripLabel");
            // 
            // m_PanelInjectConfiguration
            // 
            m_PanelInjectConfiguration.BackColor = Color.FromArgb(231, 243, 255);
            m_PanelInjectConfiguration.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(m_PanelInjectConfiguration, "m_PanelInjectConfiguration");
            m_PanelInjectConfiguration.Name = "m_PanelInjectConfiguration";
            m_PanelInjectConfiguration.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            // 
            // m_PreviewPanel
            // 
            m_PreviewPanel.Controls.Add(m_SequenceEditorViewControl);
            resources.ApplyResources(m_PreviewPanel, "m_PreviewPanel");
            m_PreviewPanel.Name = "m_PreviewPanel";
            m_PreviewPanel.Resize += new EventHandler(OnPreviewPanelResize);
            // 
            // m_SequenceEditorViewControl
            // 
            m_SequenceEditorViewControl.CausesValidation = false;
            resources.ApplyResources(m_SequenceEditorViewControl, "m_SequenceEditorViewControl");
            m_SequenceEditorViewControl.Name = "m_SequenceEditorViewControl";
            m_SequenceEditorViewControl.ReadOnlyAlways = true;
            m_SequenceEditorViewControl.Enter += new EventHandler(OnSequenceEditorViewControlEnter);
            // 
            // m_PreviewToolStrip
            // 
            m_PreviewToolStrip.ForeColor = Color.MidnightBlue;
            m_PreviewToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            m_PreviewToolStrip.Image = null;
            m_PreviewToolStrip.Items.AddRange(new ToolStripItem[]
            {
                m_PreviewToolStripLabel,
                m_PreviewToolStripButton
            });
            m_PreviewToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(m_PreviewToolStrip, "m_PreviewToolStrip");
            m_PreviewToolStrip.Name = "m_PreviewToolStrip";
            m_PreviewToolStrip.ShowCaption = false;
            // 
            // m_PreviewToolStripLabel
            // 
            m_PreviewToolStripLabel.Name = "m_PreviewToolStripLabel";
            resources.ApplyResources(m_PreviewToolStripLabel, "m_PreviewToolStripLabel");
            // 
            // m_PreviewToolStripButton
            // 
            m_PreviewToolStripButton.Alignment = ToolStripItemAlignment.Right;
            m_PreviewToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_PreviewToolStripButton.Image = Properties.Resources.Collapse;
            resources.ApplyResources(m_PreviewToolStripButton, "m_PreviewToolStripButton");
            m_PreviewToolStripButton.Name = "m_PreviewToolStripButton";
            m_PreviewToolStripButton.Click += new EventHandler(OnPreviewToolStripCollapsExpandClick);
            // 
            // InjectConfiguration
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            AutoValidate = AutoValidate.EnableAllowFocusChange;
            BackColor = Color.Transparent;
            Controls.Add(m_HorizontalSplitContainer);
            Name = "InjectConfiguration";
            resources.ApplyResources(this, "$this");
            m_HorizontalSplitContainer.Panel1.ResumeLayout(false);
            m_HorizontalSplitContainer.Panel2.ResumeLayout(false);
            m_HorizontalSplitContainer.Panel2.PerformLayout();
            ((ISupportInitialize)m_HorizontalSplitContainer).EndInit();
            m_HorizontalSplitContainer.ResumeLayout(false);
            m_SplitContainer.Panel1.ResumeLayout(false);
            m_SplitContainer.Panel1.PerformLayout();
            m_SplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)m_SplitContainer).EndInit();
            m_SplitContainer.ResumeLayout(false);
            m_RackViewPanel.ResumeLayout(false);
            m_ContextMenuRackView.ResumeLayout(false);
            m_RackViewToolStrip.ResumeLayout(false);
            m_RackViewToolStrip.PerformLayout();
            m_PreviewPanel.ResumeLayout(false);
            m_PreviewToolStrip.ResumeLayout(false);
            m_PreviewToolStrip.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
