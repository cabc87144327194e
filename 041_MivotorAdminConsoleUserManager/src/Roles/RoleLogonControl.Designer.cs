namespace Mivotor.AdminConsole.UserManager.Roles
{
    partial class RoleLogonControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleLogonControl));
            this.listViewAccessGroups = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.labelFeatureWarning = new System.Windows.Forms.Label();
            this.pictureBoxFeatureWarning = new System.Windows.Forms.PictureBox();
            this.checkBoxLogonRole = new System.Windows.Forms.CheckBox();
            this.checkBoxAssignAccessGroups = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFeatureWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // listViewAccessGroups
            // 
            resources.ApplyResources(this.listViewAccessGroups, "listViewAccessGroups");
            this.listViewAccessGroups.CheckBoxes = true;
            this.listViewAccessGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewAccessGroups.Name = "listViewAccessGroups";
            this.listViewAccessGroups.UseCompatibleStateImageBehavior = false;
            this.listViewAccessGroups.View = System.Windows.Forms.View.Details;
            this.listViewAccessGroups.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewAccessGroups_ItemChecked);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // labelFeatureWarning
            // 
            resources.ApplyResources(this.labelFeatureWarning, "labelFeatureWarning");
            this.labelFeatureWarning.Name = "labelFeatureWarning";
            // 
            // pictureBoxFeatureWarning
            // 
            this.pictureBoxFeatureWarning.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Warning_16x16;
            resources.ApplyResources(this.pictureBoxFeatureWarning, "pictureBoxFeatureWarning");
            this.pictureBoxFeatureWarning.InitialImage = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Warning_16x16;
            this.pictureBoxFeatureWarning.Name = "pictureBoxFeatureWarning";
            this.pictureBoxFeatureWarning.TabStop = false;
            // 
            // checkBoxLogonRole
            // 
            resources.ApplyResources(this.checkBoxLogonRole, "checkBoxLogonRole");
            this.checkBoxLogonRole.Name = "checkBoxLogonRole";
            this.checkBoxLogonRole.UseVisualStyleBackColor = true;
            this.checkBoxLogonRole.CheckedChanged += new System.EventHandler(this.checkBoxLogonRole_CheckedChanged);
            // 
            // checkBoxAssignAccessGroups
            // 
            resources.ApplyResources(this.checkBoxAssignAccessGroups, "checkBoxAssignAccessGroups");
            this.checkBoxAssignAccessGroups.Name = "checkBoxAssignAccessGroups";
            this.checkBoxAssignAccessGroups.UseVisualStyleBackColor = true;
            this.checkBoxAssignAccessGroups.CheckedChanged += new System.EventHandler(this.checkBoxAssignAccessGroups_CheckedChanged);
            // 
            // RoleLogonControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxAssignAccessGroups);
            this.Controls.Add(this.checkBoxLogonRole);
            this.Controls.Add(this.labelFeatureWarning);
            this.Controls.Add(this.pictureBoxFeatureWarning);
            this.Controls.Add(this.listViewAccessGroups);
            this.Name = "RoleLogonControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFeatureWarning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView listViewAccessGroups;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label labelFeatureWarning;
        private System.Windows.Forms.PictureBox pictureBoxFeatureWarning;
        private System.Windows.Forms.CheckBox checkBoxLogonRole;
        private System.Windows.Forms.CheckBox checkBoxAssignAccessGroups;
    }
}
