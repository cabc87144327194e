namespace Mivotor.AdminConsole.UserManager.Roles {

    partial class RoleListControl {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleListControl));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonCreateRole = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeleteRoles = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.panelGridContainer = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCreateRole,
            this.toolStripButtonDeleteRoles,
            this.toolStripButtonReport,
            this.toolStripButtonHelp});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonCreateRole
            // 
            this.toolStripButtonCreateRole.Image = Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonCreateRole, "toolStripButtonCreateRole");
            this.toolStripButtonCreateRole.Name = "toolStripButtonCreateRole";
            this.toolStripButtonCreateRole.Click += new System.EventHandler(this.toolStripButtonAddRole_Click);
            // 
            // toolStripButtonDeleteRoles
            // 
            this.toolStripButtonDeleteRoles.Image = Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonDeleteRoles, "toolStripButtonDeleteRoles");
            this.toolStripButtonDeleteRoles.Name = "toolStripButtonDeleteRoles";
            this.toolStripButtonDeleteRoles.Click += new System.EventHandler(this.toolStripButtonDeleteRole_Click);
            // 
            // toolStripButtonReport
            // 
            this.toolStripButtonReport.Image = Mivotor.AdminConsole.UserManager.Properties.Resources.ReportDefinition_16x16;
            resources.ApplyResources(this.toolStripButtonReport, "toolStripButtonReport");
            this.toolStripButtonReport.Name = "toolStripButtonReport";
            this.toolStripButtonReport.Click += new System.EventHandler(this.toolStripButtonReport_Click);
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHelp.Image = Mivotor.AdminConsole.UserManager.Properties.Resources.Help_16x16;
            resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
            // 
            // panelGridContainer
            // 
            resources.ApplyResources(this.panelGridContainer, "panelGridContainer");
            this.panelGridContainer.Name = "panelGridContainer";
            // 
            // RoleListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelGridContainer);
            this.Controls.Add(this.toolStrip1);
            this.Name = "RoleListControl";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonCreateRole;
        private System.Windows.Forms.ToolStripButton toolStripButtonDeleteRoles;
        private System.Windows.Forms.ToolStripButton toolStripButtonReport;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
        private System.Windows.Forms.Panel panelGridContainer;
    }
}
