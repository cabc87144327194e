namespace Mivotor.AdminConsole.UserManager.Roles {

    partial class RoleLicensesControl {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleLicensesControl));
            this.labelInfo = new System.Windows.Forms.Label();
            this.listViewLicenses = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.pictureBoxPrivilegeWarning = new System.Windows.Forms.PictureBox();
            this.labelPrivilegeWarning = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrivilegeWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            resources.ApplyResources(this.labelInfo, "labelInfo");
            this.labelInfo.Name = "labelInfo";
            // 
            // listViewLicenses
            // 
            resources.ApplyResources(this.listViewLicenses, "listViewLicenses");
            this.listViewLicenses.CheckBoxes = true;
            this.listViewLicenses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewLicenses.Name = "listViewLicenses";
            this.listViewLicenses.UseCompatibleStateImageBehavior = false;
            this.listViewLicenses.View = System.Windows.Forms.View.Details;
            this.listViewLicenses.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewLicenses_ItemChecked);
            this.listViewLicenses.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewLicenses_ItemCheck);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // pictureBoxPrivilegeWarning
            // 
            this.pictureBoxPrivilegeWarning.Image = Mivotor.AdminConsole.UserManager.Properties.Resources.Warning_16x16;
            this.pictureBoxPrivilegeWarning.InitialImage = Mivotor.AdminConsole.UserManager.Properties.Resources.Warning_16x16;
            resources.ApplyResources(this.pictureBoxPrivilegeWarning, "pictureBoxPrivilegeWarning");
            this.pictureBoxPrivilegeWarning.Name = "pictureBoxPrivilegeWarning";
            this.pictureBoxPrivilegeWarning.TabStop = false;
            // 
            // labelPrivilegeWarning
            // 
            resources.ApplyResources(this.labelPrivilegeWarning, "labelPrivilegeWarning");
            this.labelPrivilegeWarning.Name = "labelPrivilegeWarning";
            // 
            // RoleLicensesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelPrivilegeWarning);
            this.Controls.Add(this.pictureBoxPrivilegeWarning);
            this.Controls.Add(this.listViewLicenses);
            this.Controls.Add(this.labelInfo);
            this.Name = "RoleLicensesControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPrivilegeWarning)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.ListView listViewLicenses;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.PictureBox pictureBoxPrivilegeWarning;
        private System.Windows.Forms.Label labelPrivilegeWarning;
    }
}
