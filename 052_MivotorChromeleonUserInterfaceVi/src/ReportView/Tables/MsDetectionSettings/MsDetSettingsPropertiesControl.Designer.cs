namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDetectionSettings
{
    partial class MsDetSettingsPropertiesControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsDetSettingsPropertiesControl));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_PanelTraceSettings = new System.Windows.Forms.Panel();
            this.m_LabelTrace = new System.Windows.Forms.Label();
            this.m_ComboBoxTraces = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_ImageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.m_LabelShowSettingsOf = new System.Windows.Forms.Label();
            this.m_ComboBoxSources = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_LabelTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.m_PanelTraceSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxTraces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxSources)).BeginInit();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_PanelTraceSettings);
            this.formBackgroundPanel1.Controls.Add(this.m_LabelShowSettingsOf);
            this.formBackgroundPanel1.Controls.Add(this.m_ComboBoxSources);
            this.formBackgroundPanel1.Controls.Add(this.m_LabelTitle);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // m_PanelTraceSettings
            // 
            resources.ApplyResources(this.m_PanelTraceSettings, "m_PanelTraceSettings");
            this.m_PanelTraceSettings.BackColor = System.Drawing.Color.Transparent;
            this.m_PanelTraceSettings.Controls.Add(this.m_LabelTrace);
            this.m_PanelTraceSettings.Controls.Add(this.m_ComboBoxTraces);
            this.m_PanelTraceSettings.Name = "m_PanelTraceSettings";
            // 
            // m_LabelTrace
            // 
            resources.ApplyResources(this.m_LabelTrace, "m_LabelTrace");
            this.m_LabelTrace.Name = "m_LabelTrace";
            // 
            // m_ComboBoxTraces
            // 
            resources.ApplyResources(this.m_ComboBoxTraces, "m_ComboBoxTraces");
            this.m_ComboBoxTraces.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxTraces.DisplayMember = "First";
            this.m_ComboBoxTraces.ImageList = this.m_ImageListIcons;
            this.m_ComboBoxTraces.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_ComboBoxTraces.Name = "m_ComboBoxTraces";
            this.m_ComboBoxTraces.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ComboBoxTraces.ShowImageInTextBox = true;
            this.m_ComboBoxTraces.ShowImagesInComboListBox = true;
            this.m_ComboBoxTraces.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ComboBoxTraces.ValueMember = "Second";
            this.m_ComboBoxTraces.Validated += new System.EventHandler(this.OnComboBoxTraces_Validated);
            // 
            // m_ImageListIcons
            // 
            this.m_ImageListIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.m_ImageListIcons, "m_ImageListIcons");
            this.m_ImageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_LabelShowSettingsOf
            // 
            resources.ApplyResources(this.m_LabelShowSettingsOf, "m_LabelShowSettingsOf");
            this.m_LabelShowSettingsOf.Name = "m_LabelShowSettingsOf";
            // 
            // m_ComboBoxSources
            // 
            resources.ApplyResources(this.m_ComboBoxSources, "m_ComboBoxSources");
            this.m_ComboBoxSources.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxSources.ImageList = this.m_ImageListIcons;
            this.m_ComboBoxSources.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_ComboBoxSources.Name = "m_ComboBoxSources";
            this.m_ComboBoxSources.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ComboBoxSources.ShowImageInTextBox = true;
            this.m_ComboBoxSources.ShowImagesInComboListBox = true;
            this.m_ComboBoxSources.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ComboBoxSources.TextChanged += new System.EventHandler(this.OnComboBoxSources_TextChanged);
            this.m_ComboBoxSources.Validated += new System.EventHandler(this.OnComboBoxSources_Validated);
            // 
            // m_LabelTitle
            // 
            resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
            this.m_LabelTitle.Name = "m_LabelTitle";
            // 
            // MsDetSettingsPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "MsDetSettingsPropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.m_PanelTraceSettings.ResumeLayout(false);
            this.m_PanelTraceSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxTraces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxSources)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxSources;
        private System.Windows.Forms.Label m_LabelTitle;
        private System.Windows.Forms.ImageList m_ImageListIcons;
        private System.Windows.Forms.Label m_LabelShowSettingsOf;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxTraces;
        private System.Windows.Forms.Panel m_PanelTraceSettings;
        private System.Windows.Forms.Label m_LabelTrace;
    }
}
