/*
 * Shows the status of one sequence and its instrument as a strip with a colored status panel, a
 * split action button, and an instrument button and label. A Controller owns the sequence,
 * instrument and queue item and raises PropertyChanged. OnControllerPropertyChanged routes each
 * property name to an update method. UpdateStatus is the central rebuild: it recolors the panel,
 * refills m_MenuSequence from the menu arrays built in OnLoad, then refreshes the instrument menu
 * and both buttons, whose faces copy the first enabled or first listed menu item. Signature states
 * pick the status text and signing actions through ShowSignatures. Queue-item states drive a
 * progress bar, an error or warning image, one message-bar entry and a one-second elapsed-time
 * timer.
 */
#region using directives

using System;
using Mivotor.InstrumentServerInterfaces;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using SequenceQueueState = Mivotor.InstrumentServerInterfaces.QueueState;

#endregion

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Displays status and action information for a <see cref="ISequence"/> and its
    /// associated instrument.
    /// </summary>
    public class SequenceControlBar : UserControl
    {
        #region Private Members

        /// <summary>
        /// Filled on first use by the LicenseClient getter and set back to null in Dispose.
        /// </summary>
        private Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient m_LicenseClient;
        /// <summary>
        /// Last status pushed through the SequenceStatus setter; it selects the branch of the
        /// switch in UpdateStatus.
        /// </summary>
        private SequenceStatus m_SequenceStatus;

        /// <summary>
        /// Each array is one context-menu layout for a sequence state. They are built in OnLoad, so
        /// they stay null in design mode. Callers find out which layout is showing by comparing
        /// menu item 0 by reference. Items are shared: m_MenuItemStart heads both m_NewMenu and
        /// m_NextQueuedMenu, so a first-item comparison treats those two layouts alike.
        /// </summary>
        private ToolStripItem[] m_NewMenu;
        private ToolStripItem[] m_IncompleteMenu;
        private ToolStripItem[] m_QueuedMenu;
        private ToolStripItem[] m_NextQueuedMenu;
        private ToolStripItem[] m_RunningMenu;
        private ToolStripItem[] m_StoppedMenu;
        private ToolStripItem[] m_PausedMenu;
        /// <summary>
        /// Signature-workflow layouts. UpdateSequenceButton checks their first items to decide
        /// whether the button may stay enabled while queue actions are not allowed.
        /// </summary>
        private ToolStripItem[] m_SubmitMenu;
        private ToolStripItem[] m_RemoveSubmitMenu;
        private ToolStripItem[] m_ReviewMenu;
        private ToolStripItem[] m_ApproveMenu;
        private ToolStripItem[] m_ConvertMenu;
        private ToolStripItem[] m_UploadMenu;

        /// <summary>
        /// Mirrors the theme last applied to both split buttons; the setter ignores assignments of
        /// the current value.
        /// </summary>
        private Office2007Theme m_Theme;

        /// <summary>
        /// Created on the first mouse-enter over a failed status and kept for reuse. Assign through
        /// the RunStateToolTip property so the link handler is moved and the old instance is
        /// disposed.
        /// </summary>
        private RunStateToolTip m_RunStateToolTip;

        /// <summary>
        /// Width of column 0 as set by InitializeComponent. UpdateSequenceStatusImage never shrinks
        /// the column below it, and restores it when the image is removed.
        /// </summary>
        private readonly float m_DefaultSequenceStatusWidth;

        /// <summary>
        /// Column indexes match the grid in InitializeComponent: 0 status panel, 1 left divider, 2
        /// sequence button, 3 right divider, 4 instrument button, 5 instrument status label.
        /// </summary>
        private const int SequenceStatusIndex = 0;

        private const int InstrumentNameIndex = 4;
        /// <summary>
        /// Pixels added to the measured instrument name. UpdateSequenceButton also adds it to the
        /// sequence button's text width.
        /// </summary>
        private const int InstrumentNameMargin = 50;

        private const int InstrumentStatusIndex = 5;
        /// <summary>
        /// Pixels added to the measured instrument status text to size column 5.
        /// </summary>
        private const int InstrumentStatusMargin = 20;

        /// <summary>
        /// Gap beside the status image. It is counted twice with the image width when column 0 is
        /// widened.
        /// </summary>
        private const int SequenceStatusImageMargin = 3;

        /// <summary>
        /// Milliseconds, so the elapsed waiting time shown by UpdateStatus is refreshed once per
        /// second.
        /// </summary>
        private const int DefaultTimerInterval = 1000;

        /// <summary>
        /// Source of every sequence, instrument and queue value shown here. Its PropertyChanged
        /// event is hooked in OnLoad and unhooked in Dispose.
        /// </summary>
        private readonly Controller m_Controller = new Controller();
        /// <summary>
        /// Runs only while the queue item is Waiting: UpdateQueueStateMessage turns it on and
        /// UpdateForQueueItemState turns it off first. Each tick reruns UpdateStatus so the elapsed
        /// text advances.
        /// </summary>
        private readonly Timer m_Timer = new Timer();

        /// <summary>
        /// Vertical gradient backgrounds for the status panel, one per displayed state.
        /// m_QueuedColor also serves Synchronizing and the connecting override, and m_PausedColor
        /// also serves Disconnected.
        /// </summary>
        private readonly BrushInfo m_NewColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(252, 246, 181),
            Color.FromArgb(255, 252, 228));

        private readonly BrushInfo m_IncompleteColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(252, 211, 181),
            Color.FromArgb(255, 238, 228));

        private readonly BrushInfo m_QueuedColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(181, 210, 252),
            Color.FromArgb(228, 240, 255));

        private readonly BrushInfo m_RunningColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(156, 232, 150),
            Color.FromArgb(219, 244, 215));

        private readonly BrushInfo m_StoppedColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(255, 132, 142),
            Color.FromArgb(255, 209, 215));

        private readonly BrushInfo m_CompletedColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(164, 168, 178),
            Color.FromArgb(222, 224, 226)
            );

        private readonly BrushInfo m_ImportedColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(65, 105, 225),
            Color.FromArgb(130, 170, 250));
        private readonly BrushInfo m_PausedColor = new BrushInfo(
            GradientStyle.Vertical,
            Color.FromArgb(255, 165, 0),
            Color.FromArgb(255, 222, 167));

        /// <summary>
        /// Found on first access through SequenceEditorHelper, at which point the link-click
        /// handler is attached once.
        /// </summary>
        private Mivotor.Common.Controls.IMultiMessageBarController m_MessageBarController;

        /// <summary>
        /// Id of the single download or upload message posted on the bar. Guid.Empty means none is
        /// posted.
        /// </summary>
        private Guid m_QueueStateMessageId = Guid.Empty;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceControlBar"/> class.
        /// </summary>
        public SequenceControlBar()
        {
            // Must run first: the column width read next only exists once the designer code has
            // applied the layout resources.
            InitializeComponent();

            // Captured once so later image-driven resizing can fall back to the designer width.
            m_DefaultSequenceStatusWidth = m_TableLayoutPanel.ColumnStyles[SequenceStatusIndex].Width;
        }

        #endregion

        #region Overrides

        #region Protected
        /// <summary>
        /// Initialize work flow.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Menu wiring, controller events and license queries are skipped in the designer,
            // where no controller data or services exist.
            if (!DesignMode)
            {
                // These arrays hold the designer items by reference. Putting one into
                // m_MenuSequence moves those same items, so click handlers and reference checks
                // keep working.
                m_NewMenu = new ToolStripItem[] { m_MenuItemStart, m_MenuItemStartWithSmartStartup, m_MenuItemSmartStartup, m_MenuItemAddQueue };
                m_IncompleteMenu = new ToolStripItem[] { m_MenuItemResume, m_MenuItemResumeWithSmartStartup, m_MenuItemSmartStartup, m_MenuItemAddQueue };
                m_RunningMenu = new ToolStripItem[] { m_MenuItemStop };
                m_QueuedMenu = new ToolStripItem[] { m_MenuItemRemove, m_MenuItemViewQueue };
                m_NextQueuedMenu = new ToolStripItem[] { m_MenuItemStart, m_MenuItemRemove, m_MenuItemViewQueue };
                m_StoppedMenu = new ToolStripItem[] { m_MenuItemResume, m_MenuItemResumeWithSmartStartup, m_MenuItemSmartStartup, m_MenuItemRemove, m_MenuItemViewQueue };
                m_PausedMenu = new ToolStripItem[] { m_MenuItemResumePause, m_MenuItemStop };
                m_SubmitMenu = new ToolStripItem[] { m_MenuItemSubmit };
                m_RemoveSubmitMenu = new ToolStripItem[] { m_MenuItemRemoveSubmit };
                m_ReviewMenu = new ToolStripItem[] { m_MenuItemReview, m_MenuItemRemoveSubmit };
                m_ApproveMenu = new ToolStripItem[] { m_MenuItemApprove, m_MenuItemRemoveSubmit };
                m_ConvertMenu = new ToolStripItem[] { m_MenuItemConvert };
                m_UploadMenu = new ToolStripItem[] { m_MenuItemCancelUpload };
                // From here on, every controller property change reaches
                // OnControllerPropertyChanged.
                m_Controller.PropertyChanged += OnControllerPropertyChanged;

                // initial
                InstrumentName = ControlBarResources.InstrumentNotSelected;
                // Setting InstrumentName just before this also resizes column 4 for the
                // placeholder text.
                m_LabelSequenceName.Text = SequenceDisplayName;

                // hide instrument operation features
                if (!IsInstrumentOperation)
                {
                    // Without a positive InstrumentOperation license grant, the instrument half of
                    // the bar is hidden; UpdateInstrumentButton then also returns early.
                    m_PanelDividerRight.Visible = false;
                    m_ButtonInstrument.Visible = false;
                    m_LabelInstrumentStatus.Visible = false;
                }

                // The timer is configured here but not started; only a Waiting queue item enables
                // it.
                m_Timer.Interval = DefaultTimerInterval;
                m_Timer.Tick += OnTimerTick;
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Refreshes the instrument and queue state when the control becomes visible.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Base first, so Visible already holds the new value when it is tested.
            base.OnVisibleChanged(e);
            // Updates made while hidden may be stale, so both instrument and queue views are
            // rebuilt on becoming visible; with no sequence there is nothing to show.
            if (Visible && Sequence != null)
            {
                UpdateForInstrumentStatus();
                UpdateForQueueItemState();
            }
        }

        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating the Office2007 theme used for drawing the control.
        /// </summary>
        /// <value>The theme of the control.</value>
        [DefaultValue(Office2007Theme.Blue)]
        [Category("Appearance")]
        [Description("Gets or sets a value indicating the Office2007 theme used for drawing the control.")]
        public Office2007Theme Office2007Theme
        {
            // Returns the last applied theme, not a value read back from the buttons.
            get { return m_Theme; }
            set
            {
                // Equal values are ignored, which avoids recoloring and invalidating for no
                // change.
                if (value != m_Theme)
                {
                    m_Theme = value;
                    m_ButtonSequence.Office2007ColorScheme = value;
                    m_ButtonInstrument.Office2007ColorScheme = value;
                    // The color table of the new theme drives the control and name-label colors.
                    ChangeColors(Office2007Colors.GetColorTable(m_Theme));
                }
            }
        }

        /// <summary>
        /// Takes text and border colors from the group-bar entries of the table and a dark-to-light
        /// gradient for the name label, then repaints.
        /// </summary>
        private void ChangeColors(Office2007Colors colors)
        {
            ForeColor = colors.GroupBarHeaderTextColor;
            BackColor = colors.GroupBarBorderColor;
            m_LabelSequenceName.BackgroundColor = new BrushInfo(GradientStyle.Vertical,
                                                          colors.GroupBarHeaderColorDark,
                                                          colors.GroupBarHeaderColorLight);
            Invalidate();
        }

        /// <summary>
        /// Gets or sets the name of the instrument.
        /// </summary>
        /// <value>The instrument name.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string InstrumentName
        {
            // Reads back the button text, so the value is whatever was last assigned, including
            // the not-selected placeholder.
            get { return m_ButtonInstrument.Text; }
            set
            {
                // resize the control to keep the other states visible.
                m_TableLayoutPanel.SuspendLayout();
                // Layout is suspended while the text and column width change together.
                m_ButtonInstrument.Text = value;
                float textWidth = TextRenderer.MeasureText(m_ButtonInstrument.Text, m_ButtonInstrument.Font).Width;
                // Column 4 is sized to the text: a name measuring 80 px gives a width of 130 px.
                m_TableLayoutPanel.ColumnStyles[InstrumentNameIndex].Width = textWidth + InstrumentNameMargin;
                m_TableLayoutPanel.ResumeLayout(false);
                // Layout resumes without an immediate pass and is then forced once, after both
                // changes are in place.
                m_TableLayoutPanel.PerformLayout();
            }
        }

        /// <summary>
        /// Gets or sets the sequence to connect to this control.
        /// </summary>
        /// <value>The sequence.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISequence Sequence
        {
            // The controller is the single owner of the sequence; nothing is cached here.
            get { return m_Controller.Sequence; }
            set
            {
                // The message tied to the old sequence is removed before switching, so it cannot
                // remain after the queue state changes.
                ClearQueueStateMessage();

                m_Controller.Sequence = value;

                // The message is posted again from the new sequence's queue state, and cleared if
                // that state has no message.
                UpdateQueueStateMessage();
            }
        }

        /// <summary>
        /// Modal error box owned by the containing form, titled with the application product name.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            MessageBox.Show(FindForm(), message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Checks run in order: a missing sequence fails silently; a locked unsigned sequence shows
        /// an error; then the QueueControl logon privilege and the ModifySequence privilege on the
        /// sequence are checked. The first missing privilege is reported through the
        /// user-management handler and the method returns false.
        /// </summary>
        private bool QueueControlAllowed()
        {
            if (Sequence == null)
            {
                return false;
            }

            if (Sequence.Locked && !Sequence.IsSigned())
            {
                ShowErrorMessage(ControlBarResources.CannotRunLockedSequence);
                return false;
            }

            try
            {
                LogonData.CheckPrivilege("QueueControl");
                AccessCheck.CheckPrivilege(Sequence, "ModifySequence");
            }
            catch (MissingPrivilegeException ex)
            {
                UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Internal so other editor parts can push a status directly.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal SequenceStatus SequenceStatus
        {
            get
            {
                return m_SequenceStatus;
            }
            set
            {
                // The stored value is updated and the whole bar is rebuilt, even when the value is
                // unchanged.
                m_SequenceStatus = value;
                UpdateStatus();
            }
        }

        /// <summary>
        /// The setter moves the LinkClicked subscription from the old tooltip to the new one and
        /// disposes the old one. Setting null, as Dispose does, releases it.
        /// </summary>
        private RunStateToolTip RunStateToolTip
        {
            set
            {
                if (value != m_RunStateToolTip)
                {
                    if (m_RunStateToolTip != null)
                    {
                        m_RunStateToolTip.LinkClicked -= OnToolTipLinkClicked;
                        m_RunStateToolTip.Dispose();
                    }
                    m_RunStateToolTip = value;
                    if (m_RunStateToolTip != null)
                    {
                        m_RunStateToolTip.LinkClicked += OnToolTipLinkClicked;
                    }
                }
            }

            get { return m_RunStateToolTip; }
        }

        #endregion

        #region Message Bar

        /// <summary>
        /// Resolved lazily because the message bar is found from this control's position. The null
        /// check keeps the handler from being attached twice.
        /// </summary>
        private IMultiMessageBarController MessageBarController
        {
            get
            {
                if (m_MessageBarController == null)
                {
                    m_MessageBarController = SequenceEditorHelper.FindMessageBarController(this);
                    m_MessageBarController.NotificationLinkClicked += OnMessageNotificationLinkClicked;
                }

                return m_MessageBarController;
            }
        }

        /// <summary>
        /// The bar may hold other messages; only a click on this control's queue-state message
        /// opens the download-error help topic.
        /// </summary>
        private void OnMessageNotificationLinkClicked(object sender, NotificationLinkClickedEventArgs e)
        {
            if (e.MessageId == m_QueueStateMessageId)
            {
                m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, HelpTopicId.Run_Details_Download_Error);
            }
        }

        #endregion

        /// <summary>
        /// Ticks only while the queue item is Waiting, refreshing the elapsed time appended by
        /// UpdateStatus.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// Each controller property maps to the narrowest update method. Status, instrument and
        /// imported-results changes all end in a full UpdateStatus.
        /// </summary>
        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ControllerPropertyNames.SequenceStatus)
            {
                // update the sequence status
                SequenceStatus = m_Controller.SequenceStatus;
            }
            else if (e.PropertyName == ControllerPropertyNames.InstrumentStatus)
            {
                // Rebuilds the instrument label and column, then the whole status.
                UpdateForInstrumentStatus();
            }
            else if (e.PropertyName == ControllerPropertyNames.InstrumentName)
            {
                // The setter also resizes column 4.
                InstrumentName = m_Controller.InstrumentName;
            }
            else if (e.PropertyName == ControllerPropertyNames.SequenceName)
            {
                m_LabelSequenceName.Text = SequenceDisplayName;
            }
            else if (e.PropertyName == ControllerPropertyNames.SequenceQueueItemState)
            {
                // Queue-item changes touch the label, button, timer, message bar, progress bar and
                // image.
                UpdateForQueueItemState();
            }
            else if (e.PropertyName == ControllerPropertyNames.SchedulerProgress && m_ProgressBar.Visible)
            {
                // Progress values are ignored while the bar is hidden;
                // UpdateSequenceStatusProgress resets it to 0 when it becomes visible.
                m_ProgressBar.Value = m_Controller.SchedulerProgress;
            }
            else if (e.PropertyName == ControllerPropertyNames.SequenceImportedResults)
            {
                // Imported results change which status and menu ShowSignatures chooses.
                UpdateStatus();
            }
        }

        /// <summary>
        /// Order matters. The timer is stopped before UpdateStatus so no elapsed time is appended
        /// for a state that is no longer Waiting. UpdateQueueStateMessage may then restart it, and
        /// the countdown first appears on the next tick. The progress bar is updated after
        /// UpdateStatus so it copies the freshly set status text.
        /// </summary>
        private void UpdateForQueueItemState()
        {
            m_LabelSequenceName.Text = SequenceDisplayName;

            UpdateSequenceButton();

            m_Timer.Enabled = false;
            UpdateStatus();

            UpdateQueueStateMessage();
            UpdateSequenceStatusProgress();
            UpdateSequenceStatusImage();
        }

        /// <summary>
        /// DownloadFailed posts an Error message, UploadFailed posts a Warning, Waiting only starts
        /// the timer, and every other state clears the message.
        /// </summary>
        private void UpdateQueueStateMessage()
        {
            String message = string.Empty;
            MessageImportance importance = MessageImportance.Warning;

            switch (m_Controller.SequenceQueueItemState)
            {
                case SequenceQueueItemState.DownloadFailed:
                    message = ControlBarResources.DownloadFailed;
                    importance = MessageImportance.Error;
                    break;

                case SequenceQueueItemState.UploadFailed:
                    message = ControlBarResources.UploadFailed;
                    break;

                case SequenceQueueItemState.Waiting:
                    m_Timer.Enabled = true;
                    break;
            }

            // An existing message with the same text is left in place, which avoids flicker on
            // repeated updates. Different text replaces it under a new id.
            if (!string.IsNullOrEmpty(message))
            {
                var messageItem = MessageBarController.ContainsMessage(m_QueueStateMessageId)
                    ? MessageBarController.GetMessage(m_QueueStateMessageId)
                    : null;

                if (messageItem == null || !string.Equals(messageItem.Message, message))
                {
                    if (messageItem != null)
                    {
                        MessageBarController.ClearMessage(messageItem.MessageId);
                    }

                    // The returned id is kept so clicks and later clears can find this message.
                    m_QueueStateMessageId = MessageBarController.AddMessage(message, importance);
                }
            }
            else
            {
                ClearQueueStateMessage();
            }
        }

        /// <summary>
        /// The message is cleared only if the bar still holds it. The id is reset in every case, so
        /// the next post starts fresh.
        /// </summary>
        private void ClearQueueStateMessage()
        {
            if (MessageBarController.ContainsMessage(m_QueueStateMessageId))
            {
                MessageBarController.ClearMessage(m_QueueStateMessageId);
            }

            m_QueueStateMessageId = Guid.Empty;
        }

        /// <summary>
        /// While downloading or uploading, the progress bar is shown over the status label and
        /// carries the label's text. A new transfer starts at 0.
        /// </summary>
        private void UpdateSequenceStatusProgress()
        {
            if ((m_Controller.SequenceQueueItemState == SequenceQueueItemState.Downloading) ||
                (m_Controller.SequenceQueueItemState == SequenceQueueItemState.Uploading))
            {
                if (!m_ProgressBar.Visible)
                {
                    m_ProgressBar.Value = 0;
                    m_ProgressBar.Visible = true;
                    m_ProgressBar.BringToFront();
                }

                // The text is refreshed on every call, even when the bar is already visible.
                m_ProgressBar.CustomText = m_LabelSequenceStatus.Text;
            }
            else if (m_ProgressBar.Visible)
            {
                // When a transfer ends, a bar that had started is filled to Maximum before it is
                // hidden; a bar still at 0 is hidden as it is.
                if (m_ProgressBar.Value > 0)
                {
                    m_ProgressBar.Value = m_ProgressBar.Maximum;
                }
                m_ProgressBar.Visible = false;
                m_ProgressBar.SendToBack();
            }
        }

        private void UpdateSequenceStatusImage()
        {
            Image image;
            // Canceled and failed transfers get the error icon; a Failed item with a
            // synchronization error text gets the warning icon; anything else gets no icon.
            if ((m_Controller.SequenceQueueItemState == SequenceQueueItemState.Canceled) ||
               (m_Controller.SequenceQueueItemState == SequenceQueueItemState.DownloadFailed) ||
               (m_Controller.SequenceQueueItemState == SequenceQueueItemState.UploadFailed))
            {
                image = Properties.Resources.Error_16x16;
            }
            else if (m_Controller.QueueItem != null && IsSychronizationError(m_Controller.QueueItem))
            {
                image = Properties.Resources.Warning_16x16;
            }
            else
            {
                image = null;
            }

            // Column 0 is resized only when the image actually changes.
            if (m_LabelSequenceStatus.Image != image)
            {
                m_TableLayoutPanel.SuspendLayout();
                m_LabelSequenceStatus.Image = image;
                float width;
                if (m_LabelSequenceStatus.Image != null)
                {
                    int textWidth = TextRenderer.MeasureText(m_LabelSequenceStatus.Text, m_LabelSequenceStatus.Font).Width;

                    // The icon and its margin are counted on both sides of the text. For example,
                    // 100 px of text, a 16 px image and a 6 px horizontal margin give 100 + 19 × 2
                    // + 6 = 144 px.
                    width = textWidth +
                            (m_LabelSequenceStatus.Image.Size.Width + SequenceStatusImageMargin) * 2 +
                            m_PanelSequenceStatus.Margin.Horizontal;

                    // The designer width is the minimum, so short texts with an icon keep the
                    // usual size.
                    if (width < m_DefaultSequenceStatusWidth)
                    {
                        width = m_DefaultSequenceStatusWidth;
                    }
                }
                else
                {
                    width = m_DefaultSequenceStatusWidth;
                }

                m_TableLayoutPanel.ColumnStyles[SequenceStatusIndex].Width = width;
                m_TableLayoutPanel.ResumeLayout(false);
                m_TableLayoutPanel.PerformLayout();
            }
        }

        /// <summary>
        /// The label and button follow instrument.Connection. Started, Offline and NotConnected
        /// each disable the button and show a fixed text. Ready enables it and formats the run
        /// state with a format chosen by the queue state. Connection values not listed leave the
        /// label text unchanged.
        /// </summary>
        private void UpdateForInstrumentStatus()
        {
            using (var windowLock = new RedrawLock(this))
            {
                m_TableLayoutPanel.SuspendLayout();
                var instrument = m_Controller.Instrument;
                // With no instrument assigned, the button is disabled and the label is emptied.
                if (instrument == null)
                {
                    SequenceButtonEnabled = false;
                    m_LabelInstrumentStatus.Text = string.Empty;
                }
                else
                {
                    switch (instrument.Connection)
                    {
                        case Progress.Started:
                            SequenceButtonEnabled = false;
                            m_LabelInstrumentStatus.Text = ControlBarResources.Connecting;
                            break;
                        case Progress.Offline:
                            SequenceButtonEnabled = false;
                            m_LabelInstrumentStatus.Text = ControlBarResources.NotConnected;
                            break;
                        case Progress.NotConnected:
                            SequenceButtonEnabled = false;
                            m_LabelInstrumentStatus.Text = ControlBarResources.ConnectFailed;
                            break;
                        case Progress.Ready:
                            // This is provisional: UpdateStatus below calls UpdateSequenceButton,
                            // which computes the final enabled state.
                            SequenceButtonEnabled = true;
                            string format;
                            switch (instrument.QueueState)
                            {
                                case SequenceQueueState.Starting:
                                    format = ControlBarResources.Starting;
                                    break;
                                case SequenceQueueState.Stopping:
                                    format = ControlBarResources.Stopping;
                                    break;
                                default:
                                    format = ControlBarResources.InstrumentStatus;
                                    break;
                            }
                            // The format chosen above takes one argument, the description of the
                            // instrument's run state.
                            m_LabelInstrumentStatus.Text = string.Format(CultureInfo.CurrentCulture,
                                                              format,
                                                              m_Controller.Instrument.RunState.GetEnumDescription());
                            break;
                    }
                }

                var textWidth = TextRenderer.MeasureText(m_LabelInstrumentStatus.Text, m_LabelInstrumentStatus.Font).Width;
                // Column 5 is sized to the text plus 20 px; an empty label leaves a 20 px column.
                m_TableLayoutPanel.ColumnStyles[InstrumentStatusIndex].Width = textWidth + InstrumentStatusMargin;
                m_TableLayoutPanel.ResumeLayout(false);
                m_TableLayoutPanel.PerformLayout();
            }
            // Called after the lock block ends, so the full rebuild runs on its own.
            UpdateStatus();
        }

        /// <summary>
        /// Always the controller's current name; the label is refreshed whenever that property or
        /// the queue state changes.
        /// </summary>
        private string SequenceDisplayName
        {
            get { return m_Controller.SequenceName; }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.ContainerControl"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Event handlers are removed before their sources are stopped or disposed, so no tick
            // or property change reaches a control that is being torn down.
            if (disposing)
            {
                // Going through the property unhooks LinkClicked and disposes the tooltip.
                RunStateToolTip = null;
                m_Timer.Tick -= OnTimerTick;
                m_Timer.Stop();
                m_Timer.Dispose();
                m_Controller.PropertyChanged -= OnControllerPropertyChanged;
                m_Controller.Dispose();
                m_LicenseClient = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// True only during an active download or upload, not after either one fails.
        /// </summary>
        private bool SequenceInTransit
        {
            get
            {
                return (m_Controller.SequenceQueueItemState == SequenceQueueItemState.Downloading
                        || m_Controller.SequenceQueueItemState == SequenceQueueItemState.Uploading);
            }
        }

        /// <summary>
        /// Full rebuild. The sequence menu is cleared, a layout is chosen by SequenceStatus, then a
        /// connecting instrument or a queue item can override the text, color and menu. Instrument
        /// menu and button faces are refreshed last, from the menu as built.
        /// </summary>
        private void UpdateStatus()
        {
            using (var windowLock = new RedrawLock(this))
            {
                m_TableLayoutPanel.SuspendLayout();
                m_ButtonSequence.Show();
                // Every state starts from an empty menu; the branches below only add items.
                m_MenuSequence.Items.Clear();
                // UpdateInstrumentMenu, called near the end, sets this item's Enabled and Visible
                // again by its own rule.
                m_MenuItemAssignInstrument.Enabled = false;

                switch (SequenceStatus)
                {
                    case SequenceStatus.New:
                        m_MenuItemAssignInstrument.Enabled = !SequenceInTransit;
                        ShowSignatures(SequenceStatus.New);
                        break;

                    case SequenceStatus.Incomplete:
                        m_MenuItemAssignInstrument.Enabled = !SequenceInTransit;
                        ShowSignatures(SequenceStatus.Incomplete);
                        break;

                    case SequenceStatus.Running:
                        m_PanelStatus.BackgroundColor = m_RunningColor;
                        m_LabelSequenceStatus.Text = ControlBarResources.SequenceRunning;
                        m_MenuSequence.Items.AddRange(m_RunningMenu);
                        break;

                    case SequenceStatus.Queued:
                        m_PanelStatus.BackgroundColor = m_QueuedColor;
                        m_LabelSequenceStatus.Text = ControlBarResources.SequenceQueued;
                        UpdateSequenceMenu(m_Controller.QueueItemIsNext ? m_NextQueuedMenu : m_QueuedMenu);
                        break;

                    case SequenceStatus.Stopped:
                        m_PanelStatus.BackgroundColor = m_StoppedColor;
                        m_LabelSequenceStatus.Text = ControlBarResources.SequenceStopped;
                        UpdateSequenceMenu(m_StoppedMenu);
                        break;

                    // A completed sequence starts from its signature state. If it is still in a
                    // queue, the queued actions are added after the signature items.
                    case SequenceStatus.Completed:
                        ShowSignatures(SequenceStatus.Completed);
                        if (m_Controller.QueueItem != null)
                        {
                            UpdateSequenceMenu(m_QueuedMenu);
                        }
                        break;

                    case SequenceStatus.Imported:
                        m_MenuItemAssignInstrument.Enabled = false;
                        ShowSignatures(SequenceStatus.Imported);
                        break;

                    case SequenceStatus.Paused:
                        m_PanelStatus.BackgroundColor = m_PausedColor;
                        m_LabelSequenceStatus.Text = ControlBarResources.SequencePaused;
                        UpdateSequenceMenu(m_PausedMenu);
                        break;

                    case SequenceStatus.Disconnected:
                        m_PanelStatus.BackgroundColor = m_PausedColor;
                        m_LabelSequenceStatus.Text = ControlBarResources.SequenceDisconnected;
                        UpdateSequenceMenu(m_QueuedMenu);
                        break;

                    case SequenceStatus.Synchronizing:
                        m_PanelStatus.BackgroundColor = m_QueuedColor;
                        m_LabelSequenceStatus.Text = ControlBarResources.SequenceSynchronizing;
                        UpdateSequenceMenu(m_QueuedMenu);
                        break;

                    // An unknown status shows an empty label and keeps the panel's previous color
                    // and an empty menu.
                    case SequenceStatus.UnknownEnumValue:
                        m_MenuItemAssignInstrument.Enabled = false;
                        m_LabelSequenceStatus.Text = String.Empty;
                        break;
                }

                // An instrument that is still connecting overrides any status text above.
                if (m_Controller.Instrument != null && m_Controller.Instrument.Connection == Progress.Started)
                {
                    m_PanelStatus.BackgroundColor = m_QueuedColor;
                    m_LabelSequenceStatus.Text = ControlBarResources.SequennceConnecting;
                }
                // there is a queue item, update the status with the run state
                else if (m_Controller.QueueItem != null)
                {
                    // update the elapsed time
                    if (m_Timer.Enabled)
                    {
                        if (m_Controller.QueueItem.StartTime != null)
                        {
                            // Elapsed time since the queue item started. For example,
                            // 00:01:23.4567890 is printed in that form; the last ':' is at index
                            // 5, so Substring(0, 8) keeps "00:01:23".
                            TimeSpan delta = DateTimeOffset.Now - m_Controller.QueueItem.StartTime.Value;
                            string text = string.Format(CultureInfo.CurrentCulture, "{0}", delta);
                            int index = text.LastIndexOf(':');
                            text = text.Substring(0, index + 3);
                            m_LabelSequenceStatus.Text += string.Format(CultureInfo.CurrentCulture,
                                                                        ControlBarResources.WaitCountdown,
                                                                        text);
                        }
                    }
                    // Transfer states replace the status text with the state's description, or
                    // with the synchronizing text while an upload's synchronization is still
                    // running.
                    if (m_Controller.SequenceQueueItemState == SequenceQueueItemState.Downloading
                        || m_Controller.SequenceQueueItemState == SequenceQueueItemState.DownloadFailed
                        || m_Controller.SequenceQueueItemState == SequenceQueueItemState.Uploading
                        || m_Controller.SequenceQueueItemState == SequenceQueueItemState.UploadFailed)
                    {
                        m_LabelSequenceStatus.Text = m_Controller.SequenceQueueItemState == SequenceQueueItemState.Uploading
                                && m_Controller.QueueItem.SynchronizationStatus != null
                                && !m_Controller.QueueItem.SynchronizationStatus.Terminated
                            ? Properties.Resources.QueueItemSynchronizingText
                            : m_Controller.SequenceQueueItemState.GetEnumDescription();
                        if (m_Controller.SequenceQueueItemState == SequenceQueueItemState.DownloadFailed
                            || m_Controller.SequenceQueueItemState == SequenceQueueItemState.UploadFailed)
                        {
                            // Failed transfers are shown in the stopped color and offer the queued
                            // actions, replacing any menu built earlier.
                            m_PanelStatus.BackgroundColor = m_StoppedColor;
                            m_MenuSequence.Items.Clear();
                            m_MenuSequence.Items.AddRange(m_QueuedMenu);
                        }
                        else if (m_Controller.SequenceQueueItemState == SequenceQueueItemState.Uploading
                                 && m_Controller.Instrument.SupportsFeature(InstrumentFeature.EnableUploadUserComment))
                        {
                            // An upload offers only Cancel, and only if the instrument supports
                            // upload user comments.
                            m_MenuSequence.Items.Clear();
                            m_MenuSequence.Items.AddRange(m_UploadMenu);
                        }
                    }
                }

                m_PanelStatus.Visible = true;
                // Runs before UpdateSequenceButton and UpdateInstrumentButton because both read
                // the menu items it enables.
                UpdateInstrumentMenu();
                UpdateSequenceButton();
                UpdateInstrumentButton();
                m_TableLayoutPanel.ResumeLayout(false);
                m_TableLayoutPanel.PerformLayout();
            }
        }

        /// <summary>
        /// Picks status text and signing actions from the sequence's signature workflow. Unsigned
        /// sequences use the plain New, Incomplete or Imported look. Otherwise the first missing
        /// stage (submit, review, approve) offers its action in user mode, and a finished stage
        /// shows Signed with Remove Submit. Completed and other unmatched cases keep the finished
        /// look set first.
        /// </summary>
        private void ShowSignatures(SequenceStatus status)
        {
            // start from the finished state; it is refined below based on
            // the designated signature
            SetStatusFinished();
            if ((Sequence == null) || (Sequence.DesignatedSignatureStates == SignatureStatus.NotSigned))
            {
                if (status == SequenceStatus.New)
                {
                    SetStatusNew();
                }
                else if (status == SequenceStatus.Incomplete)
                {
                    SetStatusIncomplete();
                }
                else if (status == SequenceStatus.Imported)
                {
                    SetStatusImported();
                }
            }
            else if (Sequence.NeedSignatureState(SignatureStates.Submitted) &&
                     !Sequence.HasSignatureState(SignatureStates.Submitted))
            {
                // A completed sequence awaiting submission offers Submit only in user mode and
                // only when the sequence is not a redirect.
                if (status == SequenceStatus.Completed)
                {
                    if (LogonData.IsUserModeEnabled)
                    {
                        if (Sequence.RedirectInfo.OriginalUrl == null)
                        {
                            UpdateSequenceMenu(m_SubmitMenu);
                        }
                    }
                }
                else if (status == SequenceStatus.New)
                {
                    // New sequences keep their start menu and get Submit appended in user mode.
                    SetStatusNew();
                    if (LogonData.IsUserModeEnabled)
                    {
                        m_MenuSequence.Items.Add(m_MenuItemSubmit);
                    }
                }
                else if (status == SequenceStatus.Incomplete)
                {
                    SetStatusIncomplete();
                    if (LogonData.IsUserModeEnabled)
                    {
                        if (Sequence.RedirectInfo.OriginalUrl == null)
                        {
                            m_MenuSequence.Items.Add(m_MenuItemSubmit);
                        }
                    }
                }

                // Imported is handled separately. If SetStatusImported already added Convert,
                // Submit is appended after it; otherwise Submit becomes the only item, which also
                // shows the button again.
                if (status == SequenceStatus.Imported)
                {
                    SetStatusImported();
                    if (LogonData.IsUserModeEnabled)
                    {
                        if (m_MenuSequence.Items.Count > 0)
                        {
                            m_MenuSequence.Items.Add(m_MenuItemSubmit);
                        }
                        else
                        {
                            UpdateSequenceMenu(m_SubmitMenu);
                        }
                    }
                }
            }
            else if (Sequence.HasDesignatedStatus(SignatureStatus.Submitted))
            {
                m_LabelSequenceStatus.Text = ControlBarResources.Signed;
                if (LogonData.IsUserModeEnabled)
                {
                    UpdateSequenceMenu(m_RemoveSubmitMenu);
                }
            }
            else
            {
                // Review and approval are checked in order. Outside user mode only the stage
                // reached is shown, with no action.
                if (Sequence.NeedSignatureState(SignatureStates.Reviewed) &&
                    !Sequence.HasSignatureState(SignatureStates.Reviewed))
                {
                    if (LogonData.IsUserModeEnabled)
                    {
                        m_LabelSequenceStatus.Text = ControlBarResources.ReadyToReview;
                        UpdateSequenceMenu(m_ReviewMenu);
                    }
                    else
                    {
                        m_LabelSequenceStatus.Text = ControlBarResources.Submitted;
                    }
                }
                else if (Sequence.HasDesignatedStatus(SignatureStatus.Reviewed))
                {
                    m_LabelSequenceStatus.Text = ControlBarResources.Signed;
                    if (LogonData.IsUserModeEnabled)
                    {
                        UpdateSequenceMenu(m_RemoveSubmitMenu);
                    }
                }
                else if (Sequence.NeedSignatureState(SignatureStates.Approved) &&
                         !Sequence.HasSignatureState(SignatureStates.Approved))
                {
                    if (LogonData.IsUserModeEnabled)
                    {
                        m_LabelSequenceStatus.Text = ControlBarResources.ReadyToApprove;
                        UpdateSequenceMenu(m_ApproveMenu);
                    }
                    else
                    {
                        m_LabelSequenceStatus.Text = ControlBarResources.Reviewed;
                    }
                }
                else if (Sequence.HasDesignatedStatus(SignatureStatus.Approved) ||
                         Sequence.HasDesignatedStatus(SignatureStatus.Rejected))
                {
                    m_LabelSequenceStatus.Text = ControlBarResources.Signed;
                    if (LogonData.IsUserModeEnabled)
                    {
                        UpdateSequenceMenu(m_RemoveSubmitMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the sequence button. Any later UpdateSequenceMenu call shows it again, so it stays
        /// hidden only when no actions are added.
        /// </summary>
        private void SetStatusFinished()
        {
            m_PanelStatus.BackgroundColor = m_CompletedColor;
            m_LabelSequenceStatus.Text = ControlBarResources.SequenceFinished;
            m_ButtonSequence.Hide();
            UpdateStatusToolTip();
        }

        private void SetStatusIncomplete()
        {
            // Each status setter sets the color, text and menu, then the tooltip, which depends on
            // the text just set.
            m_PanelStatus.BackgroundColor = m_IncompleteColor;
            m_LabelSequenceStatus.Text = ControlBarResources.SequenceIncomplete;
            UpdateSequenceMenu(m_IncompleteMenu);
            UpdateStatusToolTip();
        }

        private void SetStatusNew()
        {
            m_PanelStatus.BackgroundColor = m_NewColor;
            m_LabelSequenceStatus.Text = ControlBarResources.SequenceNew;
            UpdateSequenceMenu(m_NewMenu);
            UpdateStatusToolTip();
        }

        private void SetStatusImported()
        {
            m_PanelStatus.BackgroundColor = m_ImportedColor;
            m_LabelSequenceStatus.Text = ControlBarResources.SequenceImported;
            // Convert is offered only for an unsigned sequence that shows imported results and has
            // no modified electronic report.
            if (Sequence != null
                && !Sequence.IsSigned()
                && Sequence.DisplayingImportedResults
                && !Sequence.ContainsModifiedElectronicReport()
                && Sequence.DisplayingImportedResults)
            {
                UpdateSequenceMenu(m_ConvertMenu);
            }
            UpdateStatusToolTip();
        }

        private void UpdateStatusToolTip()
        {
            // The tooltip is chosen by comparing the label text: the imported status shows the
            // sequence title (the default text if there is no sequence), and every other status
            // shows the default text.
            string toolTip = m_LabelSequenceStatus.Text == ControlBarResources.SequenceImported
                ? Sequence != null
                    ? Sequence.Title
                    : ControlBarResources.DefaultSequenceStatusToolTip
                : ControlBarResources.DefaultSequenceStatusToolTip;
            
            m_ToolTip.SetToolTip(m_LabelSequenceStatus, toolTip);
        }

        /// <summary>
        /// The given layout is used when there is no instrument, the item is not next in the queue,
        /// or the queue item is paused. Otherwise a queue that is not Stopped forces the Stop menu.
        /// With a stopped queue, the layout is kept only for ReadyToStart, Standby, Warmup or
        /// Waiting run states; any other run state gets Stop.
        /// </summary>
        private void UpdateSequenceMenu(ToolStripItem[] nominalItems)
        {
            // Showing the button here undoes SetStatusFinished's hide whenever actions are added.
            m_ButtonSequence.Show();

            // use the nominal items if the instrument doesn't exist, this item isn't next in queue, or it is paused
            if (m_Controller.Instrument == null || !m_Controller.QueueItemIsNext
                || m_Controller.SequenceQueueItemState == SequenceQueueItemState.Paused)
            {
                m_MenuSequence.Items.AddRange(nominalItems);
                return;
            }

            // custom scheduler won't revert until we send it the start or stop command
            if (m_Controller.Instrument.QueueState != SequenceQueueState.Stopped)
            {
                m_MenuSequence.Items.AddRange(m_RunningMenu);
                return;
            }

            switch (m_Controller.Instrument.RunState)
            {
                // start or stop
                case InstrumentRunState.ReadyToStart:
                case InstrumentRunState.Standby:
                case InstrumentRunState.Warmup:
                case InstrumentRunState.Waiting:
                    m_MenuSequence.Items.AddRange(nominalItems);
                    break;

                // stop
                default:
                    m_MenuSequence.Items.AddRange(m_RunningMenu);
                    break;
            }
        }

        private bool SequenceButtonEnabled
        {
            get { return m_ButtonSequence.Enabled; }
            set
            {
                // Writes only on change, so repeated updates do not set the button's Enabled state
                // again.
                if (value != m_ButtonSequence.Enabled)
                {
                    m_ButtonSequence.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Disabled when there is no sequence, when it is locked and unsigned, or while it
        /// downloads. With a Ready instrument it is enabled only if the sequence has injections.
        /// Otherwise it is enabled only for Completed or Imported sequences. Signature actions can
        /// then re-enable it.
        /// </summary>
        private void UpdateSequenceButton()
        {
            // update the enabled state
            if (Sequence == null || (Sequence.Locked && !Sequence.IsSigned() || m_Controller.SequenceQueueItemState == SequenceQueueItemState.Downloading))
            {
                SequenceButtonEnabled = false;
            }
            // for a connected instrument the button is enabled if the sequence has injections
            else if (m_Controller.Instrument != null && m_Controller.Instrument.Connection == Progress.Ready)
            {
                SequenceButtonEnabled = Sequence != null && Sequence.Injections.Count > 0;
            }
            else
            {
                SequenceButtonEnabled = SequenceStatus == SequenceStatus.Completed ||
                                        SequenceStatus == SequenceStatus.Imported;
            }

            if (m_MenuSequence.Items.Count > 0)
            {
                // enable the signature actions when no download or upload is in progress
                if (!SequenceButtonEnabled && !SequenceInTransit)
                {
                    // When queue actions are not allowed and nothing is in transit, a signature
                    // action in first place still enables the button.
                    if (m_MenuSequence.Items[0] == m_SubmitMenu[0] ||
                        m_MenuSequence.Items[0] == m_RemoveSubmitMenu[0] ||
                        m_MenuSequence.Items[0] == m_ReviewMenu[0] ||
                        m_MenuSequence.Items[0] == m_ApproveMenu[0])
                    {
                        SequenceButtonEnabled = true;
                    }
                    else if (m_MenuSequence.Items.Contains(m_MenuItemSubmit))
                    {
                        m_MenuSequence.Items.Clear();
                        m_MenuSequence.Items.AddRange(m_SubmitMenu);
                        SequenceButtonEnabled = true;
                    }
                }

                // update the text, tooltip and image for the button based on first pulldown entry
                m_ButtonSequence.Image = GetMenuItemImage(m_MenuSequence.Items[0]);
                m_ButtonSequence.Text = m_MenuSequence.Items[0].Text;
                m_ButtonSequence.ToolTipText = m_MenuSequence.Items[0].ToolTipText;
            }

            // update the size to fit contents if it's the queued button
            float textWidth = TextRenderer.MeasureText(m_ButtonSequence.Text, m_ButtonSequence.Font).Width;
            // Width is the measured text plus InstrumentNameMargin, cast down to whole pixels.
            m_ButtonSequence.Width = (int)textWidth + InstrumentNameMargin;

            // smart startup is only offered when the instrument supports it
            bool smartStartupSupported =
                m_Controller.Instrument != null && m_Controller.Instrument.SupportsFeature(InstrumentFeature.SmartStartup);
            m_MenuItemResumeWithSmartStartup.Visible = smartStartupSupported;
            m_MenuItemStartWithSmartStartup.Visible = smartStartupSupported;
            m_MenuItemSmartStartup.Visible = smartStartupSupported;
        }

        /// <summary>
        /// Clicks the first enabled instrument item in menu order (Connect, Open, Assign, Command);
        /// this is the same item whose image UpdateInstrumentButton shows. Nothing happens if none
        /// is enabled.
        /// </summary>
        private void OnInstrumentButtonClick(object sender, EventArgs e)
        {
            ToolStripItem item =
                m_MenuInstrument.Items.OfType<ToolStripItem>().FirstOrDefault(i => i.Enabled);

            if (item != null)
            {
                item.PerformClick();
            }
        }

        #region menu event handlers

        /// <summary>
        /// Privileges are checked before the instrument startability check in StartCore.
        /// </summary>
        private void OnSmartStartup(object sender, EventArgs e)
        {
            if (!QueueControlAllowed())
            {
                return;
            }

            StartCore(() => m_Controller.ExecuteSmartStartup());
        }

        /// <summary>
        /// Only an instrument whose URI differs from the sequence's current one is assigned.
        /// Connection needs symbol-table read access and may fall back to offline; any result
        /// except Cancel goes ahead. The connected instrument is used if there is one, otherwise
        /// the selection.
        /// </summary>
        private void OnAssignInstrument(object sender, EventArgs e)
        {
            if (!QueueControlAllowed())
            {
                return;
            }

            using (var dlg = new InstrumentSelectorForm())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (Sequence != null && !InstrumentUri.IsUriMatch(Sequence.InstrumentUri, dlg.SelectedInstrument.ApplicationUri))
                    {
                        using (var connectionDlg = new InstrumentConnectionProgressDialog())
                        {
                            connectionDlg.AllowWorkOffline = true;
                            if (connectionDlg.Connect(this,
                                                      dlg.SelectedInstrument.ApplicationUri,
                                                      ConnectionRequirements.SymbolTableRead) != DialogResult.Cancel)
                            {
                                // process the message queue before assigning the instrument
                                // to ascertain that the active sequence has been reloaded
                                // and any pending download cancelled (when switching from
                                // an unavailable instrument to another)
                                Application.DoEvents();
                                AssignInstrument(connectionDlg.ConnectedInstrument ?? dlg.SelectedInstrument);
                            }
                        }
                    }
                }
            }
        }

        private void OnOpenInstrument(object sender, EventArgs e)
        {
            m_Controller.ShowInstrumentView();
        }

        /// <summary>
        /// Start and Resume both start the sequence without smart startup; the menu shown decides
        /// which label the user sees.
        /// </summary>
        private void OnStartSequence(object sender, EventArgs e)
        {
            StartCore(() => m_Controller.StartSequence(false));
        }

        private void OnStartSequenceWithSmartStartup(object sender, EventArgs e)
        {
            StartCore(() => m_Controller.StartSequence(true));
        }

        private void OnResumeSequence(object sender, EventArgs e)
        {
            StartCore(() => m_Controller.StartSequence(false));
        }

        private void OnResumePause(object sender, EventArgs e)
        {
            // Resumes a paused queue instead of starting the sequence, still behind the
            // startability check.
            StartCore(() => m_Controller.ResumePausedQueue());
        }

        private void OnResumeSequenceWithSmartStartup(object sender, EventArgs e)
        {
            StartCore(() => m_Controller.StartSequence(true));
        }

        private void OnStopQueue(object sender, EventArgs e)
        {
            // Stopping is not gated by StartCore or a privilege check.
            m_Controller.StopQueue();
        }

        private void OnViewQueue(object sender, EventArgs e)
        {
            m_Controller.ShowInstrumentView();
        }

        private void OnRemove(object sender, EventArgs e)
        {
            try
            {
                // Failures are reported in a dialog owned by the containing form instead of
                // propagating out of the click.
                m_Controller.RemoveQueueItem();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, FindForm());
            }
        }

        private void OnAddQueue(object sender, EventArgs e)
        {
            try
            {
                m_Controller.AddQueueItem();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, FindForm());
            }
        }

        /// <summary>
        /// When item 0 heads the New, Incomplete, Running, Queued or Stopped layout, queue
        /// privileges are checked first; signature and other items are clicked directly. The click
        /// is forwarded to item 0, the action the button face shows.
        /// </summary>
        private void OnSequenceButtonClick(object sender, EventArgs e)
        {
            if (m_MenuSequence.Items[0] == m_NewMenu[0] ||
                m_MenuSequence.Items[0] == m_IncompleteMenu[0] ||
                m_MenuSequence.Items[0] == m_RunningMenu[0] ||
                m_MenuSequence.Items[0] == m_QueuedMenu[0] ||
                m_MenuSequence.Items[0] == m_StoppedMenu[0])
            {
                if (!QueueControlAllowed())
                {
                    return;
                }
            }

            m_MenuSequence.Items[0].PerformClick();
        }

        private void OnCommand(object sender, EventArgs e)
        {
            // Opens a modal controller form for the current instrument and disposes it when
            // closed.
            using (var form = new InstrumentControllerForm(m_Controller.Instrument))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// The action runs only with an assigned instrument that passes InstrumentStartEnabler's
        /// check, which is given this control. Otherwise nothing is started.
        /// </summary>
        private void StartCore(Action action)
        {
            if (m_Controller != null &&
                     m_Controller.Instrument != null &&
                     InstrumentStartEnabler.TryCheckStartable(m_Controller.Instrument, this))
            {
                action.Invoke();
            }
        }

        #endregion

        #region licensing

        private Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient LicenseClient
        {
            // Resolved from the service locator on first use and cached until Dispose.
            get { return m_LicenseClient ?? (m_LicenseClient = Mivotor.Chromeleon.Common.ServiceLocator.GetService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>()); }
        }

        /// <summary>
        /// Queried on every call, including each UpdateInstrumentButton run from UpdateStatus. True
        /// only if the granted InstrumentOperation count is above zero; a LicenseException counts
        /// as no license.
        /// </summary>
        private bool IsInstrumentOperation
        {
            get
            {
                try
                {
                    var license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification,
                                                           new Mivotor.Chromeleon.Common.LicenseManagement.FeatureSet(LogonData.RequestedLicenses));
                    var access = license.GrantedLicense["InstrumentOperation"];
                    return (access > 0);
                }
                catch (Mivotor.Chromeleon.Common.LicenseManagement.LicenseException)
                {
                    return false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns at once without the instrument license. The button shows the first enabled
        /// instrument item's image and tooltip, or the online image, empty tooltip and disabled
        /// state when none is enabled.
        /// </summary>
        private void UpdateInstrumentButton()
        {
            if (!IsInstrumentOperation)
            {
                return;
            }

            Image image = null;
            string toolTip = string.Empty;

            // replace the button image and tooltip with the first enabled
            // instrument operation.
            ToolStripItem item;
            if ((item = m_MenuInstrument.Items.OfType<ToolStripItem>().FirstOrDefault(i => i.Enabled)) != null)
            {
                image = GetMenuItemImage(item);
                toolTip = item.ToolTipText;
            }

            if (image != null)
            {
                // Image and tooltip are replaced only when the tooltip text changes, so an
                // unchanged item does not reassign the image.
                if (!string.Equals(m_ButtonInstrument.ToolTipText, toolTip, StringComparison.CurrentCulture))
                {
                    m_ButtonInstrument.Image = image;
                    m_ButtonInstrument.ToolTipText = toolTip;
                }
                m_ButtonInstrument.Enabled = true;
            }
            else
            {
                m_ButtonInstrument.Image = ControlBarResources.InstrumentOnline_16x16;
                m_ButtonInstrument.ToolTipText = string.Empty;
                m_ButtonInstrument.Enabled = false;
            }
        }

        /// <summary>
        /// Maps menu items by reference to the same images the designer assigns. Items not listed,
        /// such as m_MenuItemAddQueue, return null.
        /// </summary>
        private Image GetMenuItemImage(ToolStripItem menuItem)
        {
            if (menuItem == m_MenuItemOpenInstrument)
            {
                return ControlBarResources.InstrumentOnline_16x16;
            }

            if (menuItem == m_MenuItemSmartStartup)
            {
                return ControlBarResources.SmartStartup_16x16;
            }

            if (menuItem == m_MenuItemResumeWithSmartStartup || menuItem == m_MenuItemStartWithSmartStartup)
            {
                return ControlBarResources.RunSmart_16x16;
            }

            if (menuItem == m_MenuItemAssignInstrument)
            {
                return ControlBarResources.ChangeInstrument_16x16;
            }

            if (menuItem == m_MenuItemCommand)
            {
                return ControlBarResources.Command_16x16;
            }

            if (menuItem == m_MenuItemStart || menuItem == m_MenuItemResume || menuItem == m_MenuItemResumePause)
            {
                return ControlBarResources.Run_16x16;
            }

            if (menuItem == m_MenuItemSubmit)
            {
                return ControlBarResources.SignatureSubmit_16x16;
            }

            if (menuItem == m_MenuItemReview || menuItem == m_MenuItemSignAsReviewed)
            {
                return ControlBarResources.SignatureReview_16x16;
            }

            if (menuItem == m_MenuItemApprove || menuItem == m_MenuItemSignAsApproved)
            {
                return ControlBarResources.SignatureApprove_16x16;
            }

            if (menuItem == m_MenuItemRemoveSubmit)
            {
                return ControlBarResources.SignatureRemove_16x16;
            }

            if (menuItem == m_MenuItemStop)
            {
                return ControlBarResources.Stop_16x16;
            }

            if (menuItem == m_MenuItemViewQueue)
            {
                return ControlBarResources.Queue_16x16;
            }

            if (menuItem == m_MenuItemRemove)
            {
                return ControlBarResources.Delete_16x16;
            }

            if (menuItem == m_MenuItemConvert)
            {
                return ControlBarResources.convert_16x16;
            }

            if (menuItem == m_MenuItemConnectInstrument)
            {
                return ControlBarResources.InstrumentConnect_16x16;
            }
            if(menuItem == m_MenuItemCancelUpload)
            {
                return ControlBarResources.Stop_16x16;
            }
            return null;
        }

        /// <summary>
        /// First electronic report of the sequence, or null when it has none.
        /// </summary>
        private Mivotor.Chromeleon.Data.IElectronicReport CurrentElectronicReport
        {
            get
            {
                if (Sequence.ElectronicReports.Count <= 0)
                {
                    return null;
                }
                return Sequence.ElectronicReports[0];
            }
        }

        private static
         bool IsElectronicReportUpToDate(Mivotor.Chromeleon.Data.IElectronicReport eReport)
        {
            // A report marked out of date fails at once without the library check.
            bool isValid = eReport.IsUpToDate;
            if (isValid)
            {
                Mivotor.Chromeleon.Data.ISequence seq = eReport.Parent as Mivotor.Chromeleon.Data.ISequence;

                Mivotor.Chromeleon.Data.ElectronicReport internalReport =
                    eReport as Mivotor.Chromeleon.Data.ElectronicReport;

                // If the sequence within a transaction, skip the reference checking, as it assumes the sequence in storage
                //  which may in fact be different from the current (potentially uncommitted) sequence.
                if ((seq != null) &&
                    (eReport.Transaction == null) &&
                    (internalReport != null))
                {
                    LibraryReferenceStatus status =
                        ExternalReferenceHelper.CheckForNewerExternalSpectralLibraries(seq, internalReport);
                    // The report counts as up to date only if no newer external spectral libraries
                    // affect it.
                    isValid = !status.AffectedItemsFound;
                }
            }
            return isValid;
        }

        #region Electronic Signatures

        /// <summary>
        /// With an up-to-date report, the user is warned about external spectral-library references
        /// and can stop with No; otherwise the report is signed as Submitted. A missing or outdated
        /// report is opened in the studio instead.
        /// </summary>
        private void OnSubmit(object sender, EventArgs e)
        {
            if ((CurrentElectronicReport != null) && IsElectronicReportUpToDate(CurrentElectronicReport))
            {
                bool bShowAffectedLibraries = true;

                if (CurrentElectronicReport.Parent is Mivotor.Chromeleon.Data.ISequence)
                {
                    LibraryReferenceStatus status =
                        ExternalReferenceHelper.CheckForExternalSpectralLibraries(
                            CurrentElectronicReport.Parent as Mivotor.Chromeleon.Data.ISequence);

                    if (status.AffectedItemsFound)
                    {
                        DialogResult result =
                            Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Utilities
                                .ShowContinueWithExternalLibraryReferencesDlg(status.AffectedItems, FindForm());
                        if (result == DialogResult.No)
                            bShowAffectedLibraries = false;
                    }
                }

                if (bShowAffectedLibraries)
                {
                    SignReport(CurrentElectronicReport,
                               Mivotor.Chromeleon.Data.SignatureStates.Submitted);
                }
            }
            else
            {
                OpenStudioSelectEReport();
            }
        }

        private void SignReport(Mivotor.Chromeleon.Data.IElectronicReport eReport,
                                Mivotor.Chromeleon.Data.SignatureStates state)
        {
            // The sequence performs the signature change. Success rebuilds the bar, a user cancel
            // does nothing, and every other result shows a matching error.
            ChangeSignatureStateResult retVal = Sequence.ChangeSignatureState(eReport, state, this);
            switch (retVal)
            {
                case ChangeSignatureStateResult.Success:
                    UpdateStatus();
                    break;

                case ChangeSignatureStateResult.SequenceHasPendingChanges:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorPendingChanges);
                    }
                    break;

                case ChangeSignatureStateResult.ElectronicReportIsOutOfDate:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorReportOutOfDate);
                    }
                    break;

                case ChangeSignatureStateResult.SequenceIsReadOnly:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorSequenceReadOnly);
                    }
                    break;

                case ChangeSignatureStateResult.SequenceHasNoSignatureStepsDefined:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorSequenceHasNoSignatureSteps);
                    }
                    break;

                case ChangeSignatureStateResult.UserModeIsDisabled:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorUserModeIsDisabled);
                    }
                    break;

                case ChangeSignatureStateResult.SequenceIsRunning:
                    {
                        // Not covered by UI, but we check for this state, none the less.
                        ShowErrorMessage(ControlBarResources.SignErrorSequenceIsRunning);
                    }
                    break;

                case ChangeSignatureStateResult.NoComplianceToolsLicense:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorNoComplianceToolsLicense);
                    }
                    break;

                case ChangeSignatureStateResult.ExternalReportTemplateNotAvailable:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorExternalReportTemplateNotAvailable);
                    }
                    break;

                case ChangeSignatureStateResult.ExternalDataPresentationLayoutNotAvailable:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorExternalDataPresentationLayoutNotAvailable);
                    }
                    break;

                case ChangeSignatureStateResult.UserCanceled:
                    break;

                // Results not listed above show the generic error.
                default:
                    {
                        ShowErrorMessage(ControlBarResources.SignErrorUnknownError);
                    }
                    break;
            }
        }

        private void OnRemoveSubmit(object sender, EventArgs e)
        {
            // Signing with the Unknown state removes the submission.
            SignReport(CurrentElectronicReport, SignatureStates.Unknown);
        }

        /// <summary>
        /// Without an electronic report the sequence is signed as Reviewed at once. With one, the
        /// report is opened first.
        /// </summary>
        private void OnReview(object sender, EventArgs e)
        {
            if (CurrentElectronicReport == null)
            {
                OnSignAsReviewed(sender, e);
            }
            else
            {
                OpenStudioSelectEReport();
            }
        }

        /// <summary>
        /// Opens the whole sequence on its ElectronicReport category when there is no report,
        /// otherwise the report itself. Either way the frame's context is flagged with the
        /// submit-request id before activation.
        /// </summary>
        private void OpenStudioSelectEReport()
        {
            try
            {
                FrameInfo frame;

                // Open the entire sequence.
                if (CurrentElectronicReport == null)
                {
                    frame = FrameManager.OpenFrame(Sequence);
                    frame.SelectActiveCategory("ElectronicReport");
                }
                else
                {
                    frame = FrameManager.OpenElectronicReport(CurrentElectronicReport);
                }

                frame.Environment.Context.SetOtherData(new OtherContextData("ElectronicSignatureSubmitRequestId", true));
                frame.ActivateFrame();
            }
            catch (Exception)
            {
            }
        }

        private void OnSignAsReviewed(object sender, EventArgs e)
        {
            // Like OnRemoveSubmit, this may pass a null report when the sequence has none.
            SignReport(CurrentElectronicReport, SignatureStates.Reviewed);
        }

        private void OnApprove(object sender, EventArgs e)
        {
            if (CurrentElectronicReport == null)
            {
                OnSignAsApproved(sender, e);
            }
            else
            {
                OpenStudioSelectEReport();
            }
        }

        private void OnSignAsApproved(object sender, EventArgs e)
        {
            SignReport(CurrentElectronicReport, SignatureStates.Approved);
        }

        /// <summary>
        /// Acts only when the URI equals the current sequence's URL and an instrument is assigned.
        /// Smart startup follows the original procedure's sequence definition and defaults to off.
        /// A full connection must end with OK, which is stricter than assignment's "anything but
        /// Cancel".
        /// </summary>
        internal void StartSequence(System.Uri sequenceUri)
        {
            if (Sequence != null && Sequence.Url == sequenceUri && m_Controller.Instrument != null)
            {
                using (var dlg = new InstrumentConnectionProgressDialog())
                {
                    bool smartStartup = false;
                    if (Sequence.OriginalProcedure != null && Sequence.OriginalProcedure.SequenceDefinition != null)
                    {
                        smartStartup = Sequence.OriginalProcedure.SequenceDefinition.EnableSmartStartup;
                    }

                    if (dlg.Connect(this, m_Controller.Instrument.ApplicationUri, ConnectionRequirements.Full) == DialogResult.OK)
                    {
                        StartCore(() => m_Controller.StartSequence(smartStartup));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A Failed queue item counts as a synchronization error only if its synchronization status
        /// carries a non-empty error text.
        /// </summary>
        private static bool IsSychronizationError(ISequenceQueueUiItem queueItem)
        {
            return queueItem.RunState == SequenceQueueItemState.Failed &&
                   queueItem.SynchronizationStatus != null &&
                   !string.IsNullOrEmpty(queueItem.SynchronizationStatus.Error);
        }

        /// <summary>
        /// The tooltip appears only over canceled, failed-transfer or synchronization-error items,
        /// and only when it is not already visible. It is anchored to the status label's bounds
        /// converted to screen coordinates through the panel.
        /// </summary>
        private void OnSequenceStatusMouseEnter(object sender, EventArgs e)
        {
            if (m_Controller.QueueItem != null && ((RunStateToolTip == null) || !RunStateToolTip.Visible))
            {
                if (m_Controller.QueueItem.RunState == SequenceQueueItemState.Canceled ||
                    m_Controller.QueueItem.RunState == SequenceQueueItemState.DownloadFailed ||
                    m_Controller.QueueItem.RunState == SequenceQueueItemState.UploadFailed ||
                    IsSychronizationError(m_Controller.QueueItem))
                {
                    if (RunStateToolTip == null)
                    {
                        RunStateToolTip = new RunStateToolTip();
                    }
                    if (!RunStateToolTip.Visible)
                    {
                        RunStateToolTip.QueueItem = m_Controller.QueueItem;

                        RunStateToolTip.Show(m_PanelSequenceStatus.RectangleToScreen(m_LabelSequenceStatus.Bounds));
                    }
                }
            }
        }

        /// <summary>
        /// RetryDownload passes the link's sequence URI. DeleteFailed removes the queue item only
        /// if it is still in the UploadFailed state. The audit-trail link opens the instrument view
        /// on a tab named by its control name. The help link shows this control's associated topic.
        /// </summary>
        private void OnToolTipLinkClicked(object sender, RunStateLinkEventArgs e)
        {
            switch (e.LinkId)
            {
                case RunStateToolTip.LinkId.RetryDownload:
                    m_Controller.RetryDownload(e.SequenceUri);
                    break;

                case RunStateToolTip.LinkId.DeleteFailed:
                    if (m_Controller.QueueItem != null &&
                        m_Controller.QueueItem.RunState == SequenceQueueItemState.UploadFailed)
                    {
                        try
                        {
                            m_Controller.RemoveQueueItem();
                        }
                        catch (Exception ex)
                        {
                            ChromeleonExceptionHandler.ReportError(ex, FindForm());
                        }
                    }
                    break;

                case RunStateToolTip.LinkId.DisplayAuditTrail:
                    m_Controller.ShowInstrumentView(
                        "m_TabPageAuditView");
                    break;

                case RunStateToolTip.LinkId.ShowHelpTopic:
                    var helpTopicId = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(this);
                    m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, helpTopicId);
                    break;
            }
        }

        #region assigning instrument

        /// <summary>
        /// If the sequence has no transaction context, or no modified items in it, the assignment
        /// runs in a new required cache scope that commits on Complete. With pending modifications
        /// no scope is created, and the controller reloads from the sequence instead. Errors are
        /// reported through their most meaningful data exception.
        /// </summary>
        private void AssignInstrument(IInstrument instrument)
        {
            try
            {
                var frameContext = DataTransactionContext.GetTxContext(Sequence);
                var cacheScope = (frameContext == null
                                  || !frameContext.AllModifiedDataItems.Any())
                                     ? new CacheTransactionScope(TransactionScopeOption.Required)
                                     : null;
                // A null scope is allowed in a using statement, so both paths share this block.
                using (cacheScope)
                {
                    ContainedObjectsHelper.AssignInstrument(instrument, Sequence);
                    if (cacheScope != null) cacheScope.Complete();
                }

                if (cacheScope == null)
                {
                    // reloads the instrument and tray
                    m_Controller.Sequence = Sequence;
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException());
            }
        }
        #endregion

        #region Convert Sequence

        /// <summary>
        /// The status is rebuilt right after conversion so the imported look and Convert menu go
        /// away.
        /// </summary>
        private void OnConvertButtonClick(object sender, EventArgs e)
        {
            ConvertSequenceHelper();
            UpdateStatus();
        }
        #endregion

        #region Connect To Instrument

        /// <summary>
        /// Stops displaying imported results and opens the sequence in the console.
        /// </summary>
        void ConvertSequenceHelper()
        {

            // The imported-results display is switched off only if the sequence data is editable.
            if (ConsoleHelper.IsDataEditable(Sequence) && Sequence.DisplayingImportedResults)
            {
                Sequence.DisplayingImportedResults = false;
            }

            // The data navigator entry for this sequence is refreshed when a console environment
            // is found; otherwise nothing further happens.
            var consoleEnvironment = ConsoleHelper.GetConsoleEnvironment(this);

            if (consoleEnvironment != null)
            {
                ConsoleHelper.InvokeObjectFeature(consoleEnvironment,
                                                  ConsoleObjectId.DataNavigator,
                                                  ConsoleFeatures.Refresh,
                                                  Sequence.Url,
                                                  false);
            }

        }

        /// <summary>
        /// This runs no connection call of its own; it only asks the console data navigator to
        /// refresh this sequence's entry.
        /// </summary>
        private void OnConnectInstrument(object sender, EventArgs e)
        {

            var consoleEnvironment = ConsoleHelper.GetConsoleEnvironment(this);

            if (consoleEnvironment != null)
            {
                ConsoleHelper.InvokeObjectFeature(consoleEnvironment,
                                                  ConsoleObjectId.DataNavigator,
                                                  ConsoleFeatures.Refresh,
                                                  Sequence.Url,
                                                  false);
            }

        }
        /// <summary>
        /// Open and Command need a Ready connection, and Smart Startup also needs the ReadyToStart
        /// run state. Connect is shown only after a failed connection. Assign is shown for a
        /// sequence that is neither downloaded nor signed and has no instrument or no queue item.
        /// </summary>
        private void UpdateInstrumentMenu()
        {
            //Check instrument state to see if it is connected
            bool isConnected = m_Controller.Instrument != null && m_Controller.Instrument.Connection == Progress.Ready;
            m_MenuItemOpenInstrument.Enabled = isConnected;
            m_MenuItemCommand.Enabled = isConnected;
            m_MenuItemSmartStartup.Enabled = isConnected && m_Controller.Instrument.RunState == InstrumentRunState.ReadyToStart;

            bool isConnectFailed = m_Controller.Instrument != null &&
                                   m_Controller.Instrument.Connection == Progress.NotConnected;

            m_MenuItemConnectInstrument.Enabled = isConnectFailed;
            m_MenuItemConnectInstrument.Visible = isConnectFailed;

            bool showAssignInstrument = (m_Controller.Sequence != null && !m_Controller.Sequence.IsDownloaded() && !m_Controller.Sequence.IsSigned()
                              && (m_Controller.Instrument == null || m_Controller.QueueItem == null));
            
            m_MenuItemAssignInstrument.Enabled = showAssignInstrument;
            m_MenuItemAssignInstrument.Visible = showAssignInstrument;

        }

        private void OnCancelUpload(object sender, EventArgs e)
        {
            m_Controller.CancelUpload();
        }
        #endregion

        #region Designer

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.GradientLabel m_LabelSequenceName;
        private System.Windows.Forms.ContextMenuStrip m_MenuSequence;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemStart;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemStop;
        private Mivotor.Common.Controls.CustomTableLayoutPanel m_TableLayoutPanel;
        private System.Windows.Forms.Label m_LabelSequenceStatus;
        private Mivotor.Common.Controls.SplitButtonAdv m_ButtonSequence;
        private System.Windows.Forms.Label m_LabelInstrumentStatus;
        private DoubleBufferedPanel m_PanelDividerLeft;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemViewQueue;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemRemove;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_PanelStatus;
        private DoubleBufferedPanel m_PanelDividerRight;
        private Mivotor.Common.Controls.SplitButtonAdv m_ButtonInstrument;
        private System.Windows.Forms.ContextMenuStrip m_MenuInstrument;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemAssignInstrument;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemCommand;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemOpenInstrument;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemStartWithSmartStartup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemResume;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemResumePause;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemResumeWithSmartStartup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemSmartStartup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemSubmit;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemRemoveSubmit;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemReview;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemSignAsReviewed;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemApprove;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemSignAsApproved;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.Panel m_PanelSequenceStatus;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemAddQueue;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv m_ProgressBar;
        private System.Windows.Forms.ToolTip m_ToolTip;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemConvert;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemConnectInstrument;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemCancelUpload;

        /// <summary>
        /// Both context menus carry the name "m_ActionMenus". m_MenuSequence starts with every
        /// item, but UpdateStatus clears it and refills it per state. The progress bar uses custom
        /// text style, which is why UpdateSequenceStatusProgress sets CustomText. Grid cells follow
        /// the column indexes defined above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceControlBar));
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_LabelSequenceName = new Syncfusion.Windows.Forms.Tools.GradientLabel();
            this.m_LabelSequenceStatus = new System.Windows.Forms.Label();
            this.m_LabelInstrumentStatus = new System.Windows.Forms.Label();
            this.m_MenuSequence = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemStart = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemStartWithSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemResume = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemResumePause = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemResumeWithSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemSmartStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemStop = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemViewQueue = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemSubmit = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemRemoveSubmit = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemReview = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemSignAsReviewed = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemApprove = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemSignAsApproved = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemAddQueue = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemConvert = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemCancelUpload = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuInstrument = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemConnectInstrument = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemOpenInstrument = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemAssignInstrument = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PanelStatus = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_TableLayoutPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.m_ButtonSequence = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_PanelDividerRight = new DoubleBufferedPanel();
            this.m_PanelDividerLeft = new DoubleBufferedPanel();
            this.m_ButtonInstrument = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_PanelSequenceStatus = new System.Windows.Forms.Panel();
            this.m_ProgressBar = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_MenuSequence.SuspendLayout();
            this.m_MenuInstrument.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelStatus)).BeginInit();
            this.m_PanelStatus.SuspendLayout();
            this.m_TableLayoutPanel.SuspendLayout();
            this.m_PanelSequenceStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ProgressBar)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelSequenceName
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelSequenceName, HelpTopicId.None);
            this.m_LabelSequenceName.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(231, 242, 255), System.Drawing.Color.FromArgb(179, 209, 252));
            this.m_LabelSequenceName.BorderSides = System.Windows.Forms.Border3DSide.Bottom;
            resources.ApplyResources(this.m_LabelSequenceName, "m_LabelSequenceName");
            this.m_LabelSequenceName.ForeColor = System.Drawing.Color.FromArgb(16, 65, 140);
            this.m_LabelSequenceName.Name = "m_LabelSequenceName";
            this.m_ToolTip.SetToolTip(this.m_LabelSequenceName, resources.GetString("m_LabelSequenceName.ToolTip"));
            this.m_LabelSequenceName.UseMnemonic = false;
            // 
            // m_LabelSequenceStatus
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelSequenceStatus, HelpTopicId.None);
            this.m_LabelSequenceStatus.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_LabelSequenceStatus, "m_LabelSequenceStatus");
            this.m_LabelSequenceStatus.ForeColor = System.Drawing.Color.FromArgb(16, 65, 140);
            this.m_LabelSequenceStatus.Name = "m_LabelSequenceStatus";
            this.m_ToolTip.SetToolTip(this.m_LabelSequenceStatus, resources.GetString("m_LabelSequenceStatus.ToolTip"));
            this.m_LabelSequenceStatus.MouseEnter += new System.EventHandler(this.OnSequenceStatusMouseEnter);
            // 
            // m_LabelInstrumentStatus
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelInstrumentStatus, HelpTopicId.None);
            resources.ApplyResources(this.m_LabelInstrumentStatus, "m_LabelInstrumentStatus");
            this.m_LabelInstrumentStatus.ForeColor = System.Drawing.Color.FromArgb(16, 65, 140);
            this.m_LabelInstrumentStatus.Name = "m_LabelInstrumentStatus";
            this.m_ToolTip.SetToolTip(this.m_LabelInstrumentStatus, resources.GetString("m_LabelInstrumentStatus.ToolTip"));
            // 
            // m_MenuSequence
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MenuSequence, HelpTopicId.None);
            this.m_MenuSequence.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemStart,
            this.m_MenuItemStartWithSmartStartup,
            this.m_MenuItemResume,
            this.m_MenuItemResumePause,
            this.m_MenuItemResumeWithSmartStartup,
            this.m_MenuItemSmartStartup,
            this.m_MenuItemStop,
            this.m_MenuItemViewQueue,
            this.m_MenuItemRemove,
            this.m_MenuItemSubmit,
            this.m_MenuItemRemoveSubmit,
            this.m_MenuItemReview,
            this.m_MenuItemSignAsReviewed,
            this.m_MenuItemApprove,
            this.m_MenuItemSignAsApproved,
            this.m_MenuItemAddQueue,
            this.m_MenuItemConvert,
            this.m_MenuItemCancelUpload});
            this.m_MenuSequence.Name = "m_ActionMenus";
            resources.ApplyResources(this.m_MenuSequence, "m_MenuSequence");
            // 
            // m_MenuItemStart
            // 
            this.m_MenuItemStart.Image = ControlBarResources.Run_16x16;
            this.m_MenuItemStart.Name = "m_MenuItemStart";
            resources.ApplyResources(this.m_MenuItemStart, "m_MenuItemStart");
            this.m_MenuItemStart.Click += new System.EventHandler(this.OnStartSequence);
            // 
            // m_MenuItemStartWithSmartStartup
            // 
            this.m_MenuItemStartWithSmartStartup.Image = ControlBarResources.RunSmart_16x16;
            this.m_MenuItemStartWithSmartStartup.Name = "m_MenuItemStartWithSmartStartup";
            resources.ApplyResources(this.m_MenuItemStartWithSmartStartup, "m_MenuItemStartWithSmartStartup");
            this.m_MenuItemStartWithSmartStartup.Click += new System.EventHandler(this.OnStartSequenceWithSmartStartup);
            // 
            // m_MenuItemResume
            // 
            this.m_MenuItemResume.Image = ControlBarResources.Run_16x16;
            this.m_MenuItemResume.Name = "m_MenuItemResume";
            resources.ApplyResources(this.m_MenuItemResume, "m_MenuItemResume");
            this.m_MenuItemResume.Click += new System.EventHandler(this.OnResumeSequence);
            // 
            // m_MenuItemResumePause
            // 
            this.m_MenuItemResumePause.Image = ControlBarResources.Run_16x16;
            this.m_MenuItemResumePause.Name = "m_MenuItemResumePause";
            resources.ApplyResources(this.m_MenuItemResumePause, "m_MenuItemResumePause");
            this.m_MenuItemResumePause.Click += new System.EventHandler(this.OnResumePause);
            // 
            // m_MenuItemResumeWithSmartStartup
            // 
            this.m_MenuItemResumeWithSmartStartup.Image = ControlBarResources.RunSmart_16x16;
            this.m_MenuItemResumeWithSmartStartup.Name = "m_MenuItemResumeWithSmartStartup";
            resources.ApplyResources(this.m_MenuItemResumeWithSmartStartup, "m_MenuItemResumeWithSmartStartup");
            this.m_MenuItemResumeWithSmartStartup.Click += new System.EventHandler(this.OnResumeSequenceWithSmartStartup);
            // 
            // m_MenuItemSmartStartup
            // 
            this.m_MenuItemSmartStartup.Image = ControlBarResources.SmartStartup_16x16;
            this.m_MenuItemSmartStartup.Name = "m_MenuItemSmartStartup";
            resources.ApplyResources(this.m_MenuItemSmartStartup, "m_MenuItemSmartStartup");
            this.m_MenuItemSmartStartup.Click += new System.EventHandler(this.OnSmartStartup);
            // 
            // m_MenuItemStop
            // 
            this.m_MenuItemStop.Image = ControlBarResources.Stop_16x16;
            this.m_MenuItemStop.Name = "m_MenuItemStop";
            resources.ApplyResources(this.m_MenuItemStop, "m_MenuItemStop");
            this.m_MenuItemStop.Click += new System.EventHandler(this.OnStopQueue);
            // 
            // m_MenuItemViewQueue
            // 
            this.m_MenuItemViewQueue.Image = ControlBarResources.Queue_16x16;
            this.m_MenuItemViewQueue.Name = "m_MenuItemViewQueue";
            resources.ApplyResources(this.m_MenuItemViewQueue, "m_MenuItemViewQueue");
            this.m_MenuItemViewQueue.Click += new System.EventHandler(this.OnViewQueue);
            // 
            // m_MenuItemRemove
            // 
            this.m_MenuItemRemove.Image = ControlBarResources.Delete_16x16;
            this.m_MenuItemRemove.Name = "m_MenuItemRemove";
            resources.ApplyResources(this.m_MenuItemRemove, "m_MenuItemRemove");
            this.m_MenuItemRemove.Click += new System.EventHandler(this.OnRemove);
            // 
            // m_MenuItemSubmit
            // 
            this.m_MenuItemSubmit.Image = ControlBarResources.SignatureSubmit_16x16;
            this.m_MenuItemSubmit.Name = "m_MenuItemSubmit";
            resources.ApplyResources(this.m_MenuItemSubmit, "m_MenuItemSubmit");
            this.m_MenuItemSubmit.Click += new System.EventHandler(this.OnSubmit);
            // 
            // m_MenuItemRemoveSubmit
            // 
            this.m_MenuItemRemoveSubmit.Image = ControlBarResources.SignatureRemove_16x16;
            this.m_MenuItemRemoveSubmit.Name = "m_MenuItemRemoveSubmit";
            resources.ApplyResources(this.m_MenuItemRemoveSubmit, "m_MenuItemRemoveSubmit");
            this.m_MenuItemRemoveSubmit.Click += new System.EventHandler(this.OnRemoveSubmit);
            // 
            // m_MenuItemReview
            // 
            this.m_MenuItemReview.Image = ControlBarResources.SignatureReview_16x16;
            this.m_MenuItemReview.Name = "m_MenuItemReview";
            resources.ApplyResources(this.m_MenuItemReview, "m_MenuItemReview");
            this.m_MenuItemReview.Click += new System.EventHandler(this.OnReview);
            // 
            // m_MenuItemSignAsReviewed
            // 
            this.m_MenuItemSignAsReviewed.Image = ControlBarResources.SignatureReview_16x16;
            this.m_MenuItemSignAsReviewed.Name = "m_MenuItemSignAsReviewed";
            resources.ApplyResources(this.m_MenuItemSignAsReviewed, "m_MenuItemSignAsReviewed");
            this.m_MenuItemSignAsReviewed.Click += new System.EventHandler(this.OnSignAsReviewed);
            // 
            // m_MenuItemApprove
            // 
            this.m_MenuItemApprove.Image = ControlBarResources.SignatureApprove_16x16;
            this.m_MenuItemApprove.Name = "m_MenuItemApprove";
            resources.ApplyResources(this.m_MenuItemApprove, "m_MenuItemApprove");
            this.m_MenuItemApprove.Click += new System.EventHandler(this.OnApprove);
            // 
            // m_MenuItemSignAsApproved
            // 
            this.m_MenuItemSignAsApproved.Image = ControlBarResources.SignatureApprove_16x16;
            this.m_MenuItemSignAsApproved.Name = "m_MenuItemSignAsApproved";
            resources.ApplyResources(this.m_MenuItemSignAsApproved, "m_MenuItemSignAsApproved");
            this.m_MenuItemSignAsApproved.Click += new System.EventHandler(this.OnSignAsApproved);
            // 
            // m_MenuItemAddQueue
            // 
            this.m_MenuItemAddQueue.AutoToolTip = true;
            this.m_MenuItemAddQueue.Image = Properties.Resources.AddRow_16x16;
            this.m_MenuItemAddQueue.Name = "m_MenuItemAddQueue";
            resources.ApplyResources(this.m_MenuItemAddQueue, "m_MenuItemAddQueue");
            this.m_MenuItemAddQueue.Click += new System.EventHandler(this.OnAddQueue);
            // 
            // m_MenuItemConvert
            // 
            this.m_MenuItemConvert.Image = ControlBarResources.convert_16x16;
            this.m_MenuItemConvert.Name = "m_MenuItemConvert";
            resources.ApplyResources(this.m_MenuItemConvert, "m_MenuItemConvert");
            this.m_MenuItemConvert.Click += new System.EventHandler(this.OnConvertButtonClick);
            // 
            // m_MenuItemCancelUpload
            // 
            this.m_MenuItemCancelUpload.Image = ControlBarResources.Stop_16x16;
            this.m_MenuItemCancelUpload.Name = "m_MenuItemCancelUpload";
            resources.ApplyResources(this.m_MenuItemCancelUpload, "m_MenuItemCancelUpload");
            this.m_MenuItemCancelUpload.Click += new System.EventHandler(this.OnCancelUpload);
            // 
            // m_MenuInstrument
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MenuInstrument, HelpTopicId.None);
            this.m_MenuInstrument.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemConnectInstrument,
            this.m_MenuItemOpenInstrument,
            this.m_MenuItemAssignInstrument,
            this.m_MenuItemCommand});
            this.m_MenuInstrument.Name = "m_ActionMenus";
            resources.ApplyResources(this.m_MenuInstrument, "m_MenuInstrument");
            // 
            // m_MenuItemConnectInstrument
            // 
            this.m_MenuItemConnectInstrument.Image = ControlBarResources.InstrumentConnect_16x16;
            this.m_MenuItemConnectInstrument.Name = "m_MenuItemConnectInstrument";
            resources.ApplyResources(this.m_MenuItemConnectInstrument, "m_MenuItemConnectInstrument");
            this.m_MenuItemConnectInstrument.Click += new System.EventHandler(this.OnConnectInstrument);
            // 
            // m_MenuItemOpenInstrument
            // 
            this.m_MenuItemOpenInstrument.Image = ControlBarResources.InstrumentOnline_16x16;
            this.m_MenuItemOpenInstrument.Name = "m_MenuItemOpenInstrument";
            resources.ApplyResources(this.m_MenuItemOpenInstrument, "m_MenuItemOpenInstrument");
            this.m_MenuItemOpenInstrument.Click += new System.EventHandler(this.OnOpenInstrument);
            // 
            // m_MenuItemAssignInstrument
            // 
            this.m_MenuItemAssignInstrument.Image = ControlBarResources.ChangeInstrument_16x16;
            this.m_MenuItemAssignInstrument.Name = "m_MenuItemAssignInstrument";
            resources.ApplyResources(this.m_MenuItemAssignInstrument, "m_MenuItemAssignInstrument");
            this.m_MenuItemAssignInstrument.Click += new System.EventHandler(this.OnAssignInstrument);
            // 
            // m_MenuItemCommand
            // 
            this.m_MenuItemCommand.Image = ControlBarResources.Command_16x16;
            this.m_MenuItemCommand.Name = "m_MenuItemCommand";
            resources.ApplyResources(this.m_MenuItemCommand, "m_MenuItemCommand");
            this.m_MenuItemCommand.Click += new System.EventHandler(this.OnCommand);
            // 
            // m_PanelStatus
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelStatus, HelpTopicId.None);
            this.m_PanelStatus.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.PaleTurquoise, System.Drawing.Color.LightYellow);
            this.m_PanelStatus.BorderColor = System.Drawing.Color.Transparent;
            this.m_PanelStatus.BorderSides = System.Windows.Forms.Border3DSide.Top;
            this.m_PanelStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_PanelStatus.Controls.Add(this.m_TableLayoutPanel);
            resources.ApplyResources(this.m_PanelStatus, "m_PanelStatus");
            this.m_PanelStatus.Name = "m_PanelStatus";
            // 
            // m_TableLayoutPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TableLayoutPanel, HelpTopicId.None);
            resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
            this.m_TableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_TableLayoutPanel.Controls.Add(this.m_LabelInstrumentStatus, 5, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_ButtonSequence, 2, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelDividerRight, 3, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelDividerLeft, 1, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_ButtonInstrument, 4, 0);
            this.m_TableLayoutPanel.Controls.Add(this.m_PanelSequenceStatus, 0, 0);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            // 
            // m_ButtonSequence
            // 
            resources.ApplyResources(this.m_ButtonSequence, "m_ButtonSequence");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonSequence, HelpTopicId.None);
            this.m_ButtonSequence.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonSequence.ContextMenuStrip = this.m_MenuSequence;
            this.m_ButtonSequence.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ButtonSequence.KeepFocusRectangle = false;
            this.m_ButtonSequence.Name = "m_ButtonSequence";
            this.m_ButtonSequence.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_ButtonSequence.ToolTipText = "Action buttons";
            this.m_ButtonSequence.Click += new System.EventHandler(this.OnSequenceButtonClick);
            // 
            // m_PanelDividerRight
            // 
            resources.ApplyResources(this.m_PanelDividerRight, "m_PanelDividerRight");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelDividerRight, HelpTopicId.None);
            this.m_PanelDividerRight.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.m_PanelDividerRight.ForeColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.m_PanelDividerRight.Name = "m_PanelDividerRight";
            // 
            // m_PanelDividerLeft
            // 
            resources.ApplyResources(this.m_PanelDividerLeft, "m_PanelDividerLeft");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelDividerLeft, HelpTopicId.None);
            this.m_PanelDividerLeft.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.m_PanelDividerLeft.Name = "m_PanelDividerLeft";
            // 
            // m_ButtonInstrument
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonInstrument, HelpTopicId.None);
            this.m_ButtonInstrument.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonInstrument.ContextMenuStrip = this.m_MenuInstrument;
            resources.ApplyResources(this.m_ButtonInstrument, "m_ButtonInstrument");
            this.m_ButtonInstrument.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ButtonInstrument.KeepFocusRectangle = false;
            this.m_ButtonInstrument.Name = "m_ButtonInstrument";
            this.m_ButtonInstrument.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_ButtonInstrument.Click += new System.EventHandler(this.OnInstrumentButtonClick);
            // 
            // m_PanelSequenceStatus
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelSequenceStatus, HelpTopicId.None);
            this.m_PanelSequenceStatus.Controls.Add(this.m_ProgressBar);
            this.m_PanelSequenceStatus.Controls.Add(this.m_LabelSequenceStatus);
            resources.ApplyResources(this.m_PanelSequenceStatus, "m_PanelSequenceStatus");
            this.m_PanelSequenceStatus.Name = "m_PanelSequenceStatus";
            // 
            // m_ProgressBar
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ProgressBar, HelpTopicId.None);
            this.m_ProgressBar.BackGradientEndColor = System.Drawing.Color.White;
            this.m_ProgressBar.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.m_ProgressBar.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.VerticalGradient;
            this.m_ProgressBar.BackMultipleColors = new System.Drawing.Color[0];
            this.m_ProgressBar.BackSegments = false;
            this.m_ProgressBar.BackTubeEndColor = System.Drawing.Color.White;
            this.m_ProgressBar.BackTubeStartColor = System.Drawing.Color.LightGray;
            this.m_ProgressBar.BorderColor = System.Drawing.Color.Black;
            this.m_ProgressBar.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ProgressBar.CustomText = "";
            this.m_ProgressBar.CustomWaitingRender = false;
            resources.ApplyResources(this.m_ProgressBar, "m_ProgressBar");
            this.m_ProgressBar.FontColor = System.Drawing.Color.FromArgb(16, 65, 140);
            this.m_ProgressBar.ForegroundImage = null;
            this.m_ProgressBar.GradientEndColor = System.Drawing.Color.Lime;
            this.m_ProgressBar.GradientStartColor = System.Drawing.Color.Red;
            this.m_ProgressBar.MultipleColors = new System.Drawing.Color[0];
            this.m_ProgressBar.Name = "m_ProgressBar";
            this.m_ProgressBar.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Tube;
            this.m_ProgressBar.SegmentWidth = 12;
            this.m_ProgressBar.Step = 1;
            this.m_ProgressBar.TextShadow = false;
            this.m_ProgressBar.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Custom;
            this.m_ProgressBar.ThemesEnabled = true;
            this.m_ProgressBar.TubeEndColor = System.Drawing.Color.Black;
            this.m_ProgressBar.TubeStartColor = System.Drawing.Color.Red;
            this.m_ProgressBar.Value = 0;
            this.m_ProgressBar.WaitingGradientWidth = 400;
            // 
            // SequenceControlBar
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.Run_Details);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PanelStatus);
            this.Controls.Add(this.m_LabelSequenceName);
            this.DoubleBuffered = true;
            this.Name = "SequenceControlBar";
            this.m_MenuSequence.ResumeLayout(false);
            this.m_MenuInstrument.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelStatus)).EndInit();
            this.m_PanelStatus.ResumeLayout(false);
            this.m_PanelStatus.PerformLayout();
            this.m_TableLayoutPanel.ResumeLayout(false);
            this.m_TableLayoutPanel.PerformLayout();
            this.m_PanelSequenceStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ProgressBar)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Double-buffered panel used for the two divider strips of the grid.
        /// </summary>
        private sealed class DoubleBufferedPanel : Panel
        {
            public DoubleBufferedPanel()
            {
                DoubleBuffered = true;
            }
        }

        #endregion
    }
}
