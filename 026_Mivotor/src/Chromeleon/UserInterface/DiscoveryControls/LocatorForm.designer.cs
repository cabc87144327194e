namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    partial class LocatorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DiscoveryLocator m_DiscoveryLocator;
        private Mivotor.Common.Controls.FormBackgroundPanel m_BackgroundPanel;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonCancel;
        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonApply;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.RichTextBox m_RichTextBox;

        #region Initialize Component
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocatorForm));
            this.m_BackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_ButtonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ButtonApply = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_RichTextBox = new System.Windows.Forms.RichTextBox();
            this.m_DiscoveryLocator = new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryLocator();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).BeginInit();
            this.m_BackgroundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_SimpleHelpManagerProvider
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_BackgroundPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            // 
            // m_BackgroundPanel
            // 
            this.m_BackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.m_BackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.m_BackgroundPanel.Controls.Add(this.m_ButtonCancel);
            this.m_BackgroundPanel.Controls.Add(this.m_ButtonApply);
            this.m_BackgroundPanel.Controls.Add(this.m_RichTextBox);
            this.m_BackgroundPanel.Controls.Add(this.m_DiscoveryLocator);
            resources.ApplyResources(this.m_BackgroundPanel, "m_BackgroundPanel");
            this.m_BackgroundPanel.Name = "m_BackgroundPanel";
            this.m_BackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.ThemesOffice2007DarkBlue;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonCancel.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ButtonCancel.UseVisualStyle = true;
            this.m_ButtonCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // m_ButtonApply
            // 
            resources.ApplyResources(this.m_ButtonApply, "m_ButtonApply");
            this.m_ButtonApply.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.ThemesOffice2007DarkBlue;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonApply, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonApply.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonApply.Name = "m_ButtonApply";
            this.m_ButtonApply.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ButtonApply.UseVisualStyle = true;
            this.m_ButtonApply.Click += new System.EventHandler(this.OnApply);
            // 
            // m_RichTextBox
            // 
            resources.ApplyResources(this.m_RichTextBox, "m_RichTextBox");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RichTextBox, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_RichTextBox.Name = "m_RichTextBox";
            this.m_RichTextBox.ReadOnly = true;
            // 
            // m_DiscoveryLocator
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DiscoveryLocator, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_DiscoveryLocator.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_DiscoveryLocator, "m_DiscoveryLocator");
            this.m_DiscoveryLocator.Name = "m_DiscoveryLocator";
            // 
            // LocatorForm
            // 
            this.AcceptButton = this.m_ButtonApply;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.DiscoverySubSystemManagement_SpecifyAURL);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_BackgroundPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LocatorForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).EndInit();
            this.m_BackgroundPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
