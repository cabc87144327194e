namespace Mivotor.AdminConsole.UserManager.Users
{
    partial class SignaturePasswordSettingsControl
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignaturePasswordSettingsControl));
            this.checkBoxAccountLocked = new System.Windows.Forms.CheckBox();
            this.checkBoxSetPassword = new System.Windows.Forms.CheckBox();
            this.buttonGenerate = new System.Windows.Forms.Button();
            this.comboBoxTimeRangeType = new System.Windows.Forms.ComboBox();
            this.numericUpDownTimeRangeCount = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxPasswordExpires = new System.Windows.Forms.CheckBox();
            this.checkBoxUserMustChangePassword = new System.Windows.Forms.CheckBox();
            this.textBoxRepeatPassword = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelLDAPWarning = new System.Windows.Forms.Label();
            this.pictureBoxLDAPWarning = new System.Windows.Forms.PictureBox();
            this.errorProviderWrongPassword = new System.Windows.Forms.ErrorProvider(this.components);
            this.checkBoxCantChangePassword = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeRangeCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLDAPWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderWrongPassword)).BeginInit();
            this.SuspendLayout();
            //
            // checkBoxAccountLocked
            //
            resources.ApplyResources(this.checkBoxAccountLocked, "checkBoxAccountLocked");
            this.checkBoxAccountLocked.Name = "checkBoxAccountLocked";
            this.checkBoxAccountLocked.UseVisualStyleBackColor = true;
            this.checkBoxAccountLocked.CheckedChanged += new System.EventHandler(this.checkBoxAccountLocked_CheckedChanged);
            //
            // checkBoxSetPassword
            //
            resources.ApplyResources(this.checkBoxSetPassword, "checkBoxSetPassword");
            this.checkBoxSetPassword.Name = "checkBoxSetPassword";
            this.checkBoxSetPassword.UseVisualStyleBackColor = true;
            this.checkBoxSetPassword.CheckedChanged += new System.EventHandler(this.checkBoxSetPassword_CheckedChanged);
            //
            // buttonGenerate
            //
            resources.ApplyResources(this.buttonGenerate, "buttonGenerate");
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.UseVisualStyleBackColor = true;
            this.buttonGenerate.Click += new System.EventHandler(this.buttonGenerate_Click);
            //
            // comboBoxTimeRangeType
            //
            this.comboBoxTimeRangeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTimeRangeType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTimeRangeType, "comboBoxTimeRangeType");
            this.comboBoxTimeRangeType.Name = "comboBoxTimeRangeType";
            this.comboBoxTimeRangeType.SelectedIndexChanged += new System.EventHandler(this.comboBoxTimeRangeType_SelectedIndexChanged);
            //
            // numericUpDownTimeRangeCount
            //
            resources.ApplyResources(this.numericUpDownTimeRangeCount, "numericUpDownTimeRangeCount");
            this.numericUpDownTimeRangeCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownTimeRangeCount.Name = "numericUpDownTimeRangeCount";
            this.numericUpDownTimeRangeCount.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.numericUpDownTimeRangeCount.ValueChanged += new System.EventHandler(this.numericUpDownTimeRangeCount_ValueChanged);
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // checkBoxPasswordExpires
            //
            resources.ApplyResources(this.checkBoxPasswordExpires, "checkBoxPasswordExpires");
            this.checkBoxPasswordExpires.Name = "checkBoxPasswordExpires";
            this.checkBoxPasswordExpires.UseVisualStyleBackColor = true;
            this.checkBoxPasswordExpires.CheckedChanged += new System.EventHandler(this.checkBoxPasswordExpires_CheckedChanged);
            //
            // checkBoxUserMustChangePassword
            //
            resources.ApplyResources(this.checkBoxUserMustChangePassword, "checkBoxUserMustChangePassword");
            this.checkBoxUserMustChangePassword.Name = "checkBoxUserMustChangePassword";
            this.checkBoxUserMustChangePassword.UseVisualStyleBackColor = true;
            this.checkBoxUserMustChangePassword.CheckedChanged += new System.EventHandler(this.checkBoxUserMustChangePassword_CheckedChanged);
            //
            // textBoxRepeatPassword
            //
            resources.ApplyResources(this.textBoxRepeatPassword, "textBoxRepeatPassword");
            this.textBoxRepeatPassword.Name = "textBoxRepeatPassword";
            this.textBoxRepeatPassword.TextChanged += new System.EventHandler(this.textBoxRepeatPassword_TextChanged);
            //
            // textBoxPassword
            //
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // labelLDAPWarning
            //
            resources.ApplyResources(this.labelLDAPWarning, "labelLDAPWarning");
            this.labelLDAPWarning.Name = "labelLDAPWarning";
            //
            // pictureBoxLDAPWarning
            //
            this.pictureBoxLDAPWarning.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Info_16x16;
            resources.ApplyResources(this.pictureBoxLDAPWarning, "pictureBoxLDAPWarning");
            this.pictureBoxLDAPWarning.Name = "pictureBoxLDAPWarning";
            this.pictureBoxLDAPWarning.TabStop = false;
            //
            // errorProviderWrongPassword
            //
            this.errorProviderWrongPassword.ContainerControl = this;
            //
            // checkBoxCantChangePassword
            //
            resources.ApplyResources(this.checkBoxCantChangePassword, "checkBoxCantChangePassword");
            this.checkBoxCantChangePassword.Name = "checkBoxCantChangePassword";
            this.checkBoxCantChangePassword.UseVisualStyleBackColor = true;
            //
            // SignaturePasswordSettingsControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxCantChangePassword);
            this.Controls.Add(this.labelLDAPWarning);
            this.Controls.Add(this.pictureBoxLDAPWarning);
            this.Controls.Add(this.checkBoxAccountLocked);
            this.Controls.Add(this.checkBoxSetPassword);
            this.Controls.Add(this.buttonGenerate);
            this.Controls.Add(this.comboBoxTimeRangeType);
            this.Controls.Add(this.numericUpDownTimeRangeCount);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxPasswordExpires);
            this.Controls.Add(this.checkBoxUserMustChangePassword);
            this.Controls.Add(this.textBoxRepeatPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "SignaturePasswordSettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeRangeCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLDAPWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderWrongPassword)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox checkBoxAccountLocked;
        private System.Windows.Forms.CheckBox checkBoxSetPassword;
        private System.Windows.Forms.Button buttonGenerate;
        private System.Windows.Forms.ComboBox comboBoxTimeRangeType;
        private System.Windows.Forms.NumericUpDown numericUpDownTimeRangeCount;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBoxPasswordExpires;
        private System.Windows.Forms.CheckBox checkBoxUserMustChangePassword;
        private System.Windows.Forms.TextBox textBoxRepeatPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelLDAPWarning;
        private System.Windows.Forms.PictureBox pictureBoxLDAPWarning;
        private System.Windows.Forms.ErrorProvider errorProviderWrongPassword;
        private System.Windows.Forms.CheckBox checkBoxCantChangePassword;
    }
}
