using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Controls;
using Syncfusion.Drawing;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// The panel that overlays the host control with a mostly transparent grey window. Used to show the instrument method panel(s) by the Instrument Control Plugin.
    /// </summary>
    public partial class OverlayView : Mivotor.Common.Controls.FauxTranslucentPanel
    {
        /// <summary>
        /// the image used to show progress while a panel is gathering data to show the user.
        /// </summary>
        private static readonly System.Drawing.Image m_UpdateProgressImage = Mivotor.Chromeleon.InstrumentViews.Properties.Resources.UpdateProgress;

        private IPanelItem m_CurrentItem;
        private IPanelSet m_CurrentSet;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        public OverlayView()
        {
            InitializeComponent();
            // Together with the DarkGray back colour from InitializeComponent, this gives the
            // dimmed layer that covers the whole host control.
            Opacity = 0.6;
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// brush info fot the header, at the top of the window, containing the title, icons etc.
        /// </summary>
        public BrushInfo HeaderBrushInfo
        {
            get { return m_GradientPanel.BackgroundColor; }
            set { m_GradientPanel.BackgroundColor = value; }
        }

        /// <summary>
        /// the image used as the icon in the header
        /// </summary>
        public Image CaptionIcon
        {
            get { return m_PictureBoxCaptionIcon.Image; }
            set { m_PictureBoxCaptionIcon.Image = value; }
        }

        /// <summary>
        /// topic id, which help manager can use to show help for the view in the help viewer
        /// </summary>
        public HelpTopicId TopicId { get; set; }

        /// <summary>
        /// The panel set of the control panel currently shown.
        /// </summary>
        internal IPanelSet PanelSet { get { return m_CurrentSet; } }

        /// <summary>
        /// hide the progress image show while the panel is loading its data.
        /// </summary>
        private void HideLoadProgress()
        {
            // The image is static and shared by every OverlayView, so only this instance's handler
            // is removed; it must be the same delegate target that was passed to Animate.
            System.Drawing.ImageAnimator.StopAnimate(m_UpdateProgressImage, OnUpdateProgressFrameChanged);
            m_PanelLoadProgress.Visible = false;
        }
        
        /// <summary>
        /// show a progress image while panel is loading its data. It is removed when the panel finishes loading.
        /// </summary>
        /// <param name="parent">the control into which the panel will eventually be placed, so that the progress 
        /// image can show in a context that is not disruptive</param>
        private void ShowLoadProgress(Control parent)
        {
            // The Visible check keeps repeated calls from registering the frame handler twice. A
            // null parent shows nothing.
            if (m_PanelLoadProgress.Visible == false && parent != null)
            {
                var pointControl = parent.PointToScreen(parent.Location);
                pointControl = PointToClient(pointControl);
                // This is the parent's area inside its padding, grown by one pixel on each side.
                // For example, 400x300 with padding 10 all round gives 380x280, then 382x282 after
                // Inflate.
                var bounds = new Rectangle(pointControl.X + parent.Padding.Left, pointControl.Y + parent.Padding.Top, parent.Width - parent.Padding.Horizontal, parent.Height - parent.Padding.Vertical);
                bounds.Inflate(1, 1);            
                m_PanelLoadProgress.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                m_PanelLoadProgress.BackColor = parent.BackColor;
                m_PanelLoadProgress.Visible = true;
                m_PanelLoadProgress.BringToFront();
                // GetControlPanel runs synchronously on this thread right after this, so Update
                // paints now; otherwise the progress panel would not appear until loading ended.
                Invalidate();
                Update();
                System.Drawing.ImageAnimator.Animate(m_UpdateProgressImage, OnUpdateProgressFrameChanged);
            }
        }

        /// <summary>
        /// show the control panel in info, initialize header etc.
        /// </summary>
        /// <param name="info">all params managed</param>
        public void ShowPanel(OverlayViewInfo info)
        {
            HeaderBrushInfo = info.HeaderBrushInfo;
            CaptionIcon = info.CaptionIcon;
            TopicId = info.HelpTopic;
            ShowPanel(info.Caption, info.PanelItem, info.PanelSet, info.SubPanelName);
        }


        /// <summary>
        /// Show a control panel
        /// </summary>
        /// <param name="title">to put into the view's header</param>
        /// <param name="panelItem">to be shown</param>
        /// <param name="panelSet">The panel that the control panel is showing for</param>
        /// <param name="subpanelName">name of subpanel to show, or null to show default</param>
        public void ShowPanel(string title, IPanelItem panelItem, IPanelSet panelSet, string subpanelName)
        {
            // The title is updated even when the same item and set are shown again.
            m_LabelTitle.Text = title;

            if (m_LabelPanelNotFound.Visible)
                m_LabelPanelNotFound.Visible = false;

            // Reference comparison. Showing the same item and set again keeps the loaded panel and
            // its state. A null item is recorded but leaves the old panels in place.
            if (m_CurrentItem != panelItem || m_CurrentSet != panelSet)
            {
                // State is recorded before loading, so if loading fails, a repeat call with the
                // same item and set does not retry.
                m_CurrentItem = panelItem;
                m_CurrentSet = panelSet;

                ControlPanel epanel = null;

                if (panelItem != null)
                {
                    ShowLoadProgress(this);

                    // The panels are listed before Clear so they can be detached afterwards. They
                    // are removed, not disposed.
                    var prevpanels = new List<ControlPanel>(m_PanelEpanelContainer.Controls.OfType<ControlPanel>());
                    m_PanelEpanelContainer.Controls.Clear();
                    foreach (var epanel2 in prevpanels)
                    {
                        epanel2.Dock = DockStyle.None;
                        epanel2.Parent = null;
                    }

                    // Anything that is not a ControlPanel, including null, ends up as null and
                    // shows the not-found label.
                    epanel = InstrumentView.GetControlPanel(this, panelItem, panelSet) as ControlPanel;

                    if (null != epanel)
                    {
                        // Layout is suspended so that adding and autoscaling cause no intermediate
                        // layout passes. It is resumed innermost first.
                        SuspendLayout();
                        m_PanelEpanelContainer.SuspendLayout();
                        epanel.SuspendLayout();

                        m_PanelEpanelContainer.Controls.Add(epanel);

                        InstrumentView.AutoscaleControlPanel(m_PanelEpanelContainer, epanel);
		
                        epanel.TabIndex = 0;
                        epanel.TabStop = true;
                        
                        epanel.ResumeLayout(false);
                        m_PanelEpanelContainer.ResumeLayout(false);
                        ResumeLayout(false);

                        // Fill is applied only after autoscaling and resuming, and PerformLayout
                        // then lays out once at the final size.
                        epanel.Dock = DockStyle.Fill;
                        PerformLayout();
                    }

                    // The progress image is hidden on both success and not-found.
                    HideLoadProgress();

                    if (epanel == null)
                    {
                        m_LabelPanelNotFound.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Callback the show progress of progress image
        /// </summary>
        /// <param name="sender">the animated image</param>
        /// <param name="e">not used</param>
        private void OnUpdateProgressFrameChanged(object sender, EventArgs e)
        {
            // The shared image keeps animating for other registrations, so this handler can run
            // after disposal, when drawing would fail.
            if (!IsDisposed)
            {
                System.Drawing.ImageAnimator.UpdateFrames();
                using (var g = m_PanelLoadProgress.CreateGraphics())
                {
                    var rect = Rectangle.Round(g.VisibleClipBounds);
                    // Centred with integer division: a 200x100 clip with a 32x32 image draws at
                    // (84,34).
                    g.DrawImage(m_UpdateProgressImage, (rect.Width - m_UpdateProgressImage.Width) / 2, (rect.Height - m_UpdateProgressImage.Height) / 2);
                }
            }
        }

        /// <summary>
        /// Called when the close button in the header is clicked. Hides the panel view and unloads any additional active panels.
        /// </summary>
        /// <param name="sender">the close button</param>
        /// <param name="e">Arg not used</param>
        private void OnCloseView(object sender, EventArgs e)
        {
            // Only sub-panels are removed. The main panel stays, so reopening the same item reuses
            // it.
            Visible = false;
            RemoveSubPanels();
        }

        /// <summary>
        /// When panel is closed, removed any active sub panels that may be showing in the panel view.
        /// </summary>
        private void RemoveSubPanels()
        {
            // The list is materialised because removing from Controls while enumerating it would
            // fail. Panels are closed before they are removed.
            var subpanels = m_PanelEpanelContainer.Controls.OfType<IControlPanel>().Where(panel => !panel.IsMainPanel).ToList();
            subpanels.ForEach(panel => panel.Close());
            // Sub-panels that are not Controls are closed but not removed.
            var panels = subpanels.OfType<Control>().ToList();
            panels.ForEach(control => m_PanelEpanelContainer.Controls.Remove(control));
        }

        /// <summary>
        /// Asks help manager to show help for the view's topic in help viewer. HelpManagerProvider must be seeded
        /// with help manager for this to work.
        /// </summary>
        /// <param name="sender">help button</param>
        /// <param name="e">Arg not used</param>
        private void OnShowHelp(object sender, EventArgs e)
        {
            m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, TopicId);
        }

        /// <summary>
        /// on load, focus to show escapable
        /// </summary>
        /// <param name="e">event not used</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Focus lets ProcessCmdKey receive Escape; it is skipped in the designer.
            if (!DesignMode)
            {
                Focus();
            }
        }

        /// <summary>
        /// Escape key hides the panel view and closes any active sub panels
        /// </summary>
        /// <param name="msg">Msg not used</param>
        /// <param name="keyData">the key pressed</param>
        /// <returns>Calls base</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Visible = false;
                RemoveSubPanels();
            }
            
            // Escape is not marked handled; the result from base is returned.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// on visible change, focus to show escapable
        /// </summary>
        /// <param name="e">event not used</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                Focus();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
