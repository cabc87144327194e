namespace Mivotor.AdminConsole.UserManager.Users
{
    partial class UserMainDataControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserMainDataControl));
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxJobTitle = new System.Windows.Forms.TextBox();
            this.textBoxFullName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.errorProviderUserName = new System.Windows.Forms.ErrorProvider(this.components);
            this.checkBoxInteractive = new System.Windows.Forms.CheckBox();
            this.labelCloneUser = new System.Windows.Forms.Label();
            this.labelCloneUserInfo = new System.Windows.Forms.Label();
            this.comboBoxCloneUser = new System.Windows.Forms.ComboBox();
            this.labelOrgUnit = new System.Windows.Forms.Label();
            this.orgUnitSelectionControl = new Mivotor.AdminConsole.UserManager.Common.OrgUnitSelectionControl();
            this.labelOrgUnitInfo = new System.Windows.Forms.Label();
            this.checkBoxRetired = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.emailAdd = new Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxJobTitle
            // 
            resources.ApplyResources(this.textBoxJobTitle, "textBoxJobTitle");
            this.textBoxJobTitle.Name = "textBoxJobTitle";
            this.textBoxJobTitle.TextChanged += new System.EventHandler(this.textBoxJobTitle_TextChanged);
            // 
            // textBoxFullName
            // 
            resources.ApplyResources(this.textBoxFullName, "textBoxFullName");
            this.textBoxFullName.Name = "textBoxFullName";
            this.textBoxFullName.TextChanged += new System.EventHandler(this.textBoxFullName_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxUserName
            // 
            resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.TextChanged += new System.EventHandler(this.textBoxUserName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.SystemColors.Info;
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.SystemColors.Info;
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.SystemColors.Info;
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Name = "label6";
            // 
            // errorProviderUserName
            // 
            this.errorProviderUserName.ContainerControl = this;
            // 
            // checkBoxInteractive
            // 
            resources.ApplyResources(this.checkBoxInteractive, "checkBoxInteractive");
            this.checkBoxInteractive.Name = "checkBoxInteractive";
            this.checkBoxInteractive.UseVisualStyleBackColor = true;
            this.checkBoxInteractive.CheckStateChanged += new System.EventHandler(this.checkBoxInteractive_CheckStateChanged);
            // 
            // labelCloneUser
            // 
            resources.ApplyResources(this.labelCloneUser, "labelCloneUser");
            this.labelCloneUser.Name = "labelCloneUser";
            // 
            // labelCloneUserInfo
            // 
            resources.ApplyResources(this.labelCloneUserInfo, "labelCloneUserInfo");
            this.labelCloneUserInfo.BackColor = System.Drawing.SystemColors.Info;
            this.labelCloneUserInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelCloneUserInfo.Name = "labelCloneUserInfo";
            // 
            // comboBoxCloneUser
            // 
            resources.ApplyResources(this.comboBoxCloneUser, "comboBoxCloneUser");
            this.comboBoxCloneUser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCloneUser.FormattingEnabled = true;
            this.comboBoxCloneUser.Name = "comboBoxCloneUser";
            this.comboBoxCloneUser.Sorted = true;
            this.comboBoxCloneUser.SelectedIndexChanged += new System.EventHandler(this.comboBoxCloneUser_SelectedIndexChanged);
            // 
            // labelOrgUnit
            // 
            resources.ApplyResources(this.labelOrgUnit, "labelOrgUnit");
            this.labelOrgUnit.Name = "labelOrgUnit";
            // 
            // orgUnitSelectionControl
            // 
            resources.ApplyResources(this.orgUnitSelectionControl, "orgUnitSelectionControl");
            this.orgUnitSelectionControl.Name = "orgUnitSelectionControl";
            this.orgUnitSelectionControl.SelectedOrgUnitIdChanged += new System.EventHandler(this.orgUnitSelectionControl_SelectedOrgUnitIdChanged);
            // 
            // labelOrgUnitInfo
            // 
            resources.ApplyResources(this.labelOrgUnitInfo, "labelOrgUnitInfo");
            this.labelOrgUnitInfo.BackColor = System.Drawing.SystemColors.Info;
            this.labelOrgUnitInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelOrgUnitInfo.Name = "labelOrgUnitInfo";
            // 
            // checkBoxRetired
            // 
            resources.ApplyResources(this.checkBoxRetired, "checkBoxRetired");
            this.checkBoxRetired.Name = "checkBoxRetired";
            this.checkBoxRetired.UseVisualStyleBackColor = true;
            this.checkBoxRetired.CheckStateChanged += new System.EventHandler(this.checkBoxRetired_CheckStateChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.SystemColors.Info;
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // emailAdd
            // 
            this.emailAdd.AllowEmptyValue = true;
            resources.ApplyResources(this.emailAdd, "emailAdd");
            this.emailAdd.BackColor = System.Drawing.Color.Transparent;
            this.emailAdd.Name = "emailAdd";
            this.emailAdd.OnlyAllowEmailAddresses = true;
            this.emailAdd.ShowUserBrowseButton = false;
            this.emailAdd.EmailAddressChanged += new System.EventHandler(this.textBoxEmailAdd_TextChanged);
            // 
            // UserMainDataControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.emailAdd);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.labelOrgUnitInfo);
            this.Controls.Add(this.orgUnitSelectionControl);
            this.Controls.Add(this.labelOrgUnit);
            this.Controls.Add(this.comboBoxCloneUser);
            this.Controls.Add(this.labelCloneUserInfo);
            this.Controls.Add(this.labelCloneUser);
            this.Controls.Add(this.checkBoxInteractive);
            this.Controls.Add(this.checkBoxRetired);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxJobTitle);
            this.Controls.Add(this.textBoxFullName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxUserName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Name = "UserMainDataControl";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderUserName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxJobTitle;
        private System.Windows.Forms.TextBox textBoxFullName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ErrorProvider errorProviderUserName;
        private System.Windows.Forms.CheckBox checkBoxInteractive;
        private System.Windows.Forms.ComboBox comboBoxCloneUser;
        private System.Windows.Forms.Label labelCloneUserInfo;
        private System.Windows.Forms.Label labelCloneUser;
        private System.Windows.Forms.Label labelOrgUnit;
        private System.Windows.Forms.Label labelOrgUnitInfo;
        private Mivotor.AdminConsole.UserManager.Common.OrgUnitSelectionControl orgUnitSelectionControl;
        private System.Windows.Forms.CheckBox checkBoxRetired;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl emailAdd;
    }
}
