/*
 * Builds the control tree: a bordered frame in the grey view holds a gradient header and the panel
 * container, which holds the progress panel and its two labels. The header buttons are wired to
 * OnShowHelp and OnCloseView.
 */
namespace Mivotor.Chromeleon.InstrumentViews
{
    partial class OverlayView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds both the progress label and the not-found label, and sits inside
        /// m_PanelEpanelContainer.
        /// </summary>
        private System.Windows.Forms.Panel m_PanelLoadProgress;
        /// <summary>
        /// Shows and hides along with m_PanelLoadProgress.
        /// </summary>
        private System.Windows.Forms.Label m_LabelLoadProgress;
        /// <summary>
        /// ShowPanel hides it at the start of each call and shows it when no ControlPanel is
        /// obtained.
        /// </summary>
        private System.Windows.Forms.Label m_LabelPanelNotFound;
        private System.Windows.Forms.Panel m_PanelVisible;
        /// <summary>
        /// Hosts the loaded control panels. ShowPanel and RemoveSubPanels look only at its direct
        /// children.
        /// </summary>
        private System.Windows.Forms.Panel m_PanelEpanelContainer;
        private System.Windows.Forms.Label m_LabelTitle;
        /// <summary>
        /// Header backed by HeaderBrushInfo; starts as a vertical LightCyan to Snow gradient.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_GradientPanel;
        private Mivotor.Common.Controls.RolloverButton m_ButtonIconHelp;
        /// <summary>
        /// Acts as the close button: Click runs OnCloseView.
        /// </summary>
        private Mivotor.Common.Controls.RolloverButton m_ButtonIconOK;
        private System.Windows.Forms.PictureBox m_PictureBoxCaptionIcon;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverlayView));
            this.m_PanelLoadProgress = new System.Windows.Forms.Panel();
            this.m_LabelPanelNotFound = new System.Windows.Forms.Label();
            this.m_LabelLoadProgress = new System.Windows.Forms.Label();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_PanelVisible = new System.Windows.Forms.Panel();
            this.m_PanelEpanelContainer = new System.Windows.Forms.Panel();
            this.m_GradientPanel = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_PictureBoxCaptionIcon = new System.Windows.Forms.PictureBox();
            this.m_ButtonIconHelp = new Mivotor.Common.Controls.RolloverButton();
            this.m_LabelTitle = new System.Windows.Forms.Label();
            this.m_ButtonIconOK = new Mivotor.Common.Controls.RolloverButton();
            this.m_PanelLoadProgress.SuspendLayout();
            this.m_PanelVisible.SuspendLayout();
            this.m_PanelEpanelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).BeginInit();
            this.m_GradientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxCaptionIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PanelLoadProgress
            // 
            resources.ApplyResources(this.m_PanelLoadProgress, "m_PanelLoadProgress");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelLoadProgress, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PanelLoadProgress.Controls.Add(this.m_LabelPanelNotFound);
            this.m_PanelLoadProgress.Controls.Add(this.m_LabelLoadProgress);
            this.m_PanelLoadProgress.Name = "m_PanelLoadProgress";
            // 
            // m_LabelPanelNotFound
            // 
            resources.ApplyResources(this.m_LabelPanelNotFound, "m_LabelPanelNotFound");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelPanelNotFound, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelPanelNotFound.ForeColor = System.Drawing.Color.Red;
            this.m_LabelPanelNotFound.Name = "m_LabelPanelNotFound";
            // 
            // m_LabelLoadProgress
            // 
            resources.ApplyResources(this.m_LabelLoadProgress, "m_LabelLoadProgress");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelLoadProgress, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_LabelLoadProgress.Name = "m_LabelLoadProgress";
            // 
            // m_PanelVisible
            // 
            resources.ApplyResources(this.m_PanelVisible, "m_PanelVisible");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelVisible, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PanelVisible.BackColor = System.Drawing.SystemColors.Control;
            this.m_PanelVisible.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PanelVisible.Controls.Add(this.m_PanelEpanelContainer);
            this.m_PanelVisible.Controls.Add(this.m_GradientPanel);
            this.m_PanelVisible.Name = "m_PanelVisible";
            // 
            // m_PanelEpanelContainer
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelEpanelContainer, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PanelEpanelContainer.BackColor = System.Drawing.SystemColors.Control;
            this.m_PanelEpanelContainer.Controls.Add(this.m_PanelLoadProgress);
            resources.ApplyResources(this.m_PanelEpanelContainer, "m_PanelEpanelContainer");
            this.m_PanelEpanelContainer.Name = "m_PanelEpanelContainer";
            // 
            // m_GradientPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GradientPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GradientPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.LightCyan, System.Drawing.Color.Snow);
            this.m_GradientPanel.Controls.Add(this.m_ButtonIconHelp);
            this.m_GradientPanel.Controls.Add(this.m_ButtonIconOK);
            this.m_GradientPanel.Controls.Add(this.m_PictureBoxCaptionIcon);
            this.m_GradientPanel.Controls.Add(this.m_LabelTitle);
            resources.ApplyResources(this.m_GradientPanel, "m_GradientPanel");
            this.m_GradientPanel.IgnoreThemeBackground = true;
            this.m_GradientPanel.Name = "m_GradientPanel";
            this.m_GradientPanel.ThemesEnabled = true;
            // 
            // m_PictureBoxCaptionIcon
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PictureBoxCaptionIcon, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PictureBoxCaptionIcon.BackColor = System.Drawing.Color.Transparent;
            this.m_PictureBoxCaptionIcon.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16;
            resources.ApplyResources(this.m_PictureBoxCaptionIcon, "m_PictureBoxCaptionIcon");
            this.m_PictureBoxCaptionIcon.InitialImage = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16;
            this.m_PictureBoxCaptionIcon.Name = "m_PictureBoxCaptionIcon";
            this.m_PictureBoxCaptionIcon.TabStop = false;
            // 
            // m_ButtonIconHelp
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonIconHelp, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonIconHelp.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonIconHelp.BackgroundColorActive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
            this.m_ButtonIconHelp.BackgroundColorInactive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
            this.m_ButtonIconHelp.BackgroundColorSelected = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.DarkRed);
            this.m_ButtonIconHelp.BorderOutlineStyle = Mivotor.Common.Controls.RolloverButton.OutlineDrawingStyle.None;
            this.m_ButtonIconHelp.BorderWidth_Active = 0;
            this.m_ButtonIconHelp.BorderWidth_Inactive = 0;
            this.m_ButtonIconHelp.BorderWidth_Selected = 0;
            resources.ApplyResources(this.m_ButtonIconHelp, "m_ButtonIconHelp");
            this.m_ButtonIconHelp.DrawOpacity_Active = 100;
            this.m_ButtonIconHelp.DrawOpacity_Inactive = 50;
            this.m_ButtonIconHelp.FontRolloverSizeIncrease = 2;
            this.m_ButtonIconHelp.ForeColor_Selected = System.Drawing.Color.SlateGray;
            this.m_ButtonIconHelp.IconMouseOff = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconHelp.IconMouseOff")));
            this.m_ButtonIconHelp.IconMouseOver = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconHelp.IconMouseOver")));
            this.m_ButtonIconHelp.Name = "m_ButtonIconHelp";
            this.m_ButtonIconHelp.RoundRadius = Mivotor.Common.Controls.RolloverButton.RoundingRadius.RR3;
            this.m_ButtonIconHelp.Selectable = false;
            this.m_ButtonIconHelp.Click += new System.EventHandler(this.OnShowHelp);
            // 
            // m_LabelTitle
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelTitle, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
            this.m_LabelTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelTitle.Name = "m_LabelTitle";
            // 
            // m_ButtonIconOK
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonIconOK, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonIconOK.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonIconOK.BackgroundColorActive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
            this.m_ButtonIconOK.BackgroundColorInactive = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Transparent);
            this.m_ButtonIconOK.BackgroundColorSelected = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.DarkRed);
            this.m_ButtonIconOK.BorderOutlineStyle = Mivotor.Common.Controls.RolloverButton.OutlineDrawingStyle.None;
            this.m_ButtonIconOK.BorderWidth_Active = 0;
            this.m_ButtonIconOK.BorderWidth_Inactive = 0;
            this.m_ButtonIconOK.BorderWidth_Selected = 0;
            resources.ApplyResources(this.m_ButtonIconOK, "m_ButtonIconOK");
            this.m_ButtonIconOK.DrawOpacity_Active = 100;
            this.m_ButtonIconOK.DrawOpacity_Inactive = 80;
            this.m_ButtonIconOK.FontRolloverSizeIncrease = 2;
            this.m_ButtonIconOK.ForeColor_Selected = System.Drawing.Color.SlateGray;
            this.m_ButtonIconOK.IconMouseOff = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconOK.IconMouseOff")));
            this.m_ButtonIconOK.IconMouseOver = ((System.Drawing.Icon)(resources.GetObject("m_ButtonIconOK.IconMouseOver")));
            this.m_ButtonIconOK.Name = "m_ButtonIconOK";
            this.m_ButtonIconOK.RoundRadius = Mivotor.Common.Controls.RolloverButton.RoundingRadius.RR3;
            this.m_ButtonIconOK.Selectable = false;
            this.m_ButtonIconOK.Click += new System.EventHandler(this.OnCloseView);
            // 
            // OverlayView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkGray;
            this.Controls.Add(this.m_PanelVisible);
            this.Name = "OverlayView";
            this.m_PanelLoadProgress.ResumeLayout(false);
            this.m_PanelLoadProgress.PerformLayout();
            this.m_PanelVisible.ResumeLayout(false);
            this.m_PanelEpanelContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).EndInit();
            this.m_GradientPanel.ResumeLayout(false);
            this.m_GradientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxCaptionIcon)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
