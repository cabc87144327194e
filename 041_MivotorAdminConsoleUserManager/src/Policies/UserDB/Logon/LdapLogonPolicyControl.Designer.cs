namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Logon
{
    partial class LdapLogonPolicyControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LdapLogonPolicyControl));
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxDomainList = new System.Windows.Forms.TextBox();
            this.checkBoxSilentLogon = new System.Windows.Forms.CheckBox();
            this.checkBoxEnableLdapLogon = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonLDAPExceptions = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBoxExcludeUsers = new System.Windows.Forms.GroupBox();
            this.groupBoxMainSettings = new System.Windows.Forms.GroupBox();
            this.groupBoxExcludeUsers.SuspendLayout();
            this.groupBoxMainSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxDomainList
            // 
            resources.ApplyResources(this.textBoxDomainList, "textBoxDomainList");
            this.textBoxDomainList.Name = "textBoxDomainList";
            this.textBoxDomainList.TextChanged += new System.EventHandler(this.textBoxDomainList_TextChanged);
            // 
            // checkBoxSilentLogon
            // 
            resources.ApplyResources(this.checkBoxSilentLogon, "checkBoxSilentLogon");
            this.checkBoxSilentLogon.Name = "checkBoxSilentLogon";
            this.checkBoxSilentLogon.UseVisualStyleBackColor = true;
            this.checkBoxSilentLogon.CheckedChanged += new System.EventHandler(this.checkBoxSilentLogon_CheckedChanged);
            // 
            // checkBoxEnableLdapLogon
            // 
            resources.ApplyResources(this.checkBoxEnableLdapLogon, "checkBoxEnableLdapLogon");
            this.checkBoxEnableLdapLogon.Name = "checkBoxEnableLdapLogon";
            this.checkBoxEnableLdapLogon.UseVisualStyleBackColor = true;
            this.checkBoxEnableLdapLogon.CheckedChanged += new System.EventHandler(this.checkBoxEnableLdapLogon_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.Info;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.SystemColors.Info;
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label3.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label3.Name = "label3";
            // 
            // buttonLDAPExceptions
            // 
            resources.ApplyResources(this.buttonLDAPExceptions, "buttonLDAPExceptions");
            this.buttonLDAPExceptions.Name = "buttonLDAPExceptions";
            this.buttonLDAPExceptions.UseVisualStyleBackColor = true;
            this.buttonLDAPExceptions.Click += new System.EventHandler(this.buttonLDAPExceptions_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.SystemColors.Info;
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label4.Name = "label4";
            // 
            // groupBoxExcludeUsers
            // 
            resources.ApplyResources(this.groupBoxExcludeUsers, "groupBoxExcludeUsers");
            this.groupBoxExcludeUsers.Controls.Add(this.buttonLDAPExceptions);
            this.groupBoxExcludeUsers.Controls.Add(this.label4);
            this.groupBoxExcludeUsers.Name = "groupBoxExcludeUsers";
            this.groupBoxExcludeUsers.TabStop = false;
            // 
            // groupBoxMainSettings
            // 
            resources.ApplyResources(this.groupBoxMainSettings, "groupBoxMainSettings");
            this.groupBoxMainSettings.Controls.Add(this.label1);
            this.groupBoxMainSettings.Controls.Add(this.textBoxDomainList);
            this.groupBoxMainSettings.Controls.Add(this.checkBoxSilentLogon);
            this.groupBoxMainSettings.Controls.Add(this.checkBoxEnableLdapLogon);
            this.groupBoxMainSettings.Controls.Add(this.label2);
            this.groupBoxMainSettings.Controls.Add(this.label3);
            this.groupBoxMainSettings.Name = "groupBoxMainSettings";
            this.groupBoxMainSettings.TabStop = false;
            // 
            // LdapLogonPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxExcludeUsers);
            this.Controls.Add(this.groupBoxMainSettings);
            this.Name = "LdapLogonPolicyControl";
            this.groupBoxExcludeUsers.ResumeLayout(false);
            this.groupBoxMainSettings.ResumeLayout(false);
            this.groupBoxMainSettings.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxDomainList;
        private System.Windows.Forms.CheckBox checkBoxSilentLogon;
        private System.Windows.Forms.CheckBox checkBoxEnableLdapLogon;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonLDAPExceptions;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBoxExcludeUsers;
        private System.Windows.Forms.GroupBox groupBoxMainSettings;
    }
}
