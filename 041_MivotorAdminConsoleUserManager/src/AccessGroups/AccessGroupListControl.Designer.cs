namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
    partial class AccessGroupListControl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccessGroupListControl));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonCreateAccessGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeleteAccessGroups = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.panelGridContainer = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCreateAccessGroup,
            this.toolStripButtonDeleteAccessGroups,
            this.toolStripButtonReport,
            this.toolStripButtonHelp});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonCreateAccessGroup
            // 
            this.toolStripButtonCreateAccessGroup.Image = Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonCreateAccessGroup, "toolStripButtonCreateAccessGroup");
            this.toolStripButtonCreateAccessGroup.Name = "toolStripButtonCreateAccessGroup";
            this.toolStripButtonCreateAccessGroup.Click += new System.EventHandler(this.toolStripButtonCreateAcessGroup_Click);
            // 
            // toolStripButtonDeleteAccessGroups
            // 
            this.toolStripButtonDeleteAccessGroups.Image = Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonDeleteAccessGroups, "toolStripButtonDeleteAccessGroups");
            this.toolStripButtonDeleteAccessGroups.Name = "toolStripButtonDeleteAccessGroups";
            this.toolStripButtonDeleteAccessGroups.Click += new System.EventHandler(this.toolStripButtonDeleteAccessGroups_Click);
            // 
            // toolStripButtonReport
            // 
            this.toolStripButtonReport.Image = Properties.Resources.ReportDefinition_16x16;
            resources.ApplyResources(this.toolStripButtonReport, "toolStripButtonReport");
            this.toolStripButtonReport.Name = "toolStripButtonReport";
            this.toolStripButtonReport.Click += new System.EventHandler(this.toolStripButtonReport_Click);
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHelp.Image = Properties.Resources.Help_16x16;
            resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
            // 
            // panelGridContainer
            // 
            resources.ApplyResources(this.panelGridContainer, "panelGridContainer");
            this.panelGridContainer.Name = "panelGridContainer";
            // 
            // AccessGroupListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelGridContainer);
            this.Controls.Add(this.toolStrip1);
            this.Name = "AccessGroupListControl";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonCreateAccessGroup;
        private System.Windows.Forms.ToolStripButton toolStripButtonDeleteAccessGroups;
        private System.Windows.Forms.ToolStripButton toolStripButtonReport;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
        private System.Windows.Forms.Panel panelGridContainer;
    }
}
