namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    partial class InjectionFilterRibbonToolStrip
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InjectionFilterRibbonToolStrip));
            this.toolStripExTableProperties = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonIncludeUnknown = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonIncludeStandard = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonIncludeValidation = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanelItem10 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonIncludeUnspiked = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonIncludeSpiked = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanelItem11 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonIncludeBlank = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonIncludeMatrixBlank = new System.Windows.Forms.ToolStripButton();
            this.m_RibbonPanelMergeContainer.SuspendLayout();
            this.toolStripExTableProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExTableProperties);
            resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
            // 
            // toolStripExTableProperties
            // 
            this.toolStripExTableProperties.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExTableProperties, "toolStripExTableProperties");
            this.toolStripExTableProperties.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExTableProperties.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExTableProperties.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionUnknown_16x16;
            this.toolStripExTableProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1,
            this.toolStripPanelItem10,
            this.toolStripPanelItem11});
            this.toolStripExTableProperties.Name = "toolStripExTableProperties";
            this.toolStripExTableProperties.ShowItemToolTips = true;
            this.toolStripExTableProperties.LauncherClick += new System.EventHandler(this.toolStripExTableProperties_LauncherClick);
            // 
            // toolStripPanelItem1
            // 
            this.toolStripPanelItem1.CausesValidation = false;
            this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonIncludeUnknown,
            this.toolStripButtonIncludeStandard,
            this.toolStripButtonIncludeValidation});
            this.toolStripPanelItem1.Name = "toolStripPanelItem1";
            this.toolStripPanelItem1.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
            this.toolStripPanelItem1.Transparent = true;
            // 
            // toolStripButtonIncludeUnknown
            // 
            this.toolStripButtonIncludeUnknown.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionUnknown_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeUnknown, "toolStripButtonIncludeUnknown");
            this.toolStripButtonIncludeUnknown.Name = "toolStripButtonIncludeUnknown";
            this.toolStripButtonIncludeUnknown.Click += new System.EventHandler(this.toolStripButtonIncludeUnknown_Click);
            // 
            // toolStripButtonIncludeStandard
            // 
            this.toolStripButtonIncludeStandard.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionStandard_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeStandard, "toolStripButtonIncludeStandard");
            this.toolStripButtonIncludeStandard.Name = "toolStripButtonIncludeStandard";
            this.toolStripButtonIncludeStandard.Click += new System.EventHandler(this.toolStripButtonIncludeStandard_Click);
            // 
            // toolStripButtonIncludeValidation
            // 
            this.toolStripButtonIncludeValidation.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionValidation_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeValidation, "toolStripButtonIncludeValidation");
            this.toolStripButtonIncludeValidation.Name = "toolStripButtonIncludeValidation";
            this.toolStripButtonIncludeValidation.Click += new System.EventHandler(this.toolStripButtonIncludeValidation_Click);
            // 
            // toolStripPanelItem10
            // 
            this.toolStripPanelItem10.CausesValidation = false;
            this.toolStripPanelItem10.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem10.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonIncludeUnspiked,
            this.toolStripButtonIncludeSpiked});
            this.toolStripPanelItem10.Name = "toolStripPanelItem10";
            this.toolStripPanelItem10.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem10, "toolStripPanelItem10");
            this.toolStripPanelItem10.Transparent = true;
            // 
            // toolStripButtonIncludeUnspiked
            // 
            this.toolStripButtonIncludeUnspiked.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonIncludeUnspiked.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionUnspiked_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeUnspiked, "toolStripButtonIncludeUnspiked");
            this.toolStripButtonIncludeUnspiked.Name = "toolStripButtonIncludeUnspiked";
            this.toolStripButtonIncludeUnspiked.Click += new System.EventHandler(this.toolStripButtonIncludeUnspiked_Click);
            // 
            // toolStripButtonIncludeSpiked
            // 
            this.toolStripButtonIncludeSpiked.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonIncludeSpiked.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionSpiked_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeSpiked, "toolStripButtonIncludeSpiked");
            this.toolStripButtonIncludeSpiked.Name = "toolStripButtonIncludeSpiked";
            this.toolStripButtonIncludeSpiked.Click += new System.EventHandler(this.toolStripButtonIncludeSpiked_Click);
            // 
            // toolStripPanelItem11
            // 
            this.toolStripPanelItem11.CausesValidation = false;
            this.toolStripPanelItem11.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem11.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonIncludeBlank,
            this.toolStripButtonIncludeMatrixBlank});
            this.toolStripPanelItem11.Name = "toolStripPanelItem11";
            this.toolStripPanelItem11.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem11, "toolStripPanelItem11");
            this.toolStripPanelItem11.Transparent = true;
            // 
            // toolStripButtonIncludeBlank
            // 
            this.toolStripButtonIncludeBlank.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonIncludeBlank.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionBlank_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeBlank, "toolStripButtonIncludeBlank");
            this.toolStripButtonIncludeBlank.Name = "toolStripButtonIncludeBlank";
            this.toolStripButtonIncludeBlank.Click += new System.EventHandler(this.toolStripButtonIncludeBlank_Click);
            // 
            // toolStripButtonIncludeMatrixBlank
            // 
            this.toolStripButtonIncludeMatrixBlank.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonIncludeMatrixBlank.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InjectionMatrix_16x16;
            resources.ApplyResources(this.toolStripButtonIncludeMatrixBlank, "toolStripButtonIncludeMatrixBlank");
            this.toolStripButtonIncludeMatrixBlank.Name = "toolStripButtonIncludeMatrixBlank";
            this.toolStripButtonIncludeMatrixBlank.Click += new System.EventHandler(this.toolStripButtonIncludeMatrixBlank_Click);
            // 
            // InjectionFilterRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "InjectionFilterRibbonToolStrip";
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.toolStripExTableProperties.ResumeLayout(false);
            this.toolStripExTableProperties.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExTableProperties;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeUnknown;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeStandard;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeValidation;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem10;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeUnspiked;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeSpiked;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem11;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeBlank;
        private System.Windows.Forms.ToolStripButton toolStripButtonIncludeMatrixBlank;
    }
}
