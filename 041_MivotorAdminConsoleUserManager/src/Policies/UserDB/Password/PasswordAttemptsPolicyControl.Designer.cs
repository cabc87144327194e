namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    partial class PasswordAttemptsPolicyControl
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordAttemptsPolicyControl));
            this.checkBoxNotifySignaturePasswordLocked = new System.Windows.Forms.CheckBox();
            this.checkBoxNotifyAccountLocked = new System.Windows.Forms.CheckBox();
            this.checkBoxLimitWrongPasswordTries = new System.Windows.Forms.CheckBox();
            this.numericUpDownLimitWrongPasswordTries = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.lblEmailSender = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.errorProviderEmailAdd = new System.Windows.Forms.ErrorProvider(this.components);
            this.textBoxEmailRecipLockSig = new Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl();
            this.textBoxEmailRecipLockAcc = new Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLimitWrongPasswordTries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderEmailAdd)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxNotifySignaturePasswordLocked
            // 
            resources.ApplyResources(this.checkBoxNotifySignaturePasswordLocked, "checkBoxNotifySignaturePasswordLocked");
            this.checkBoxNotifySignaturePasswordLocked.Name = "checkBoxNotifySignaturePasswordLocked";
            this.checkBoxNotifySignaturePasswordLocked.UseVisualStyleBackColor = true;
            this.checkBoxNotifySignaturePasswordLocked.CheckedChanged += new System.EventHandler(this.NotifyOption_CheckChanged);
            // 
            // checkBoxNotifyAccountLocked
            // 
            resources.ApplyResources(this.checkBoxNotifyAccountLocked, "checkBoxNotifyAccountLocked");
            this.checkBoxNotifyAccountLocked.Name = "checkBoxNotifyAccountLocked";
            this.checkBoxNotifyAccountLocked.UseVisualStyleBackColor = true;
            this.checkBoxNotifyAccountLocked.CheckedChanged += new System.EventHandler(this.NotifyOption_CheckChanged);
            // 
            // checkBoxLimitWrongPasswordTries
            // 
            resources.ApplyResources(this.checkBoxLimitWrongPasswordTries, "checkBoxLimitWrongPasswordTries");
            this.checkBoxLimitWrongPasswordTries.Name = "checkBoxLimitWrongPasswordTries";
            this.checkBoxLimitWrongPasswordTries.UseVisualStyleBackColor = true;
            this.checkBoxLimitWrongPasswordTries.CheckedChanged += new System.EventHandler(this.checkBoxLimitWrongPasswordTries_CheckedChanged);
            // 
            // numericUpDownLimitWrongPasswordTries
            // 
            resources.ApplyResources(this.numericUpDownLimitWrongPasswordTries, "numericUpDownLimitWrongPasswordTries");
            this.numericUpDownLimitWrongPasswordTries.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDownLimitWrongPasswordTries.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownLimitWrongPasswordTries.Name = "numericUpDownLimitWrongPasswordTries";
            this.numericUpDownLimitWrongPasswordTries.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownLimitWrongPasswordTries.ValueChanged += new System.EventHandler(this.numericUpDownLimitWrongPasswordTries_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblEmailSender
            // 
            resources.ApplyResources(this.lblEmailSender, "lblEmailSender");
            this.lblEmailSender.Name = "lblEmailSender";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // errorProviderEmailAdd
            // 
            this.errorProviderEmailAdd.ContainerControl = this;
            // 
            // textBoxEmailRecipLockSig
            // 
            this.textBoxEmailRecipLockSig.AllowEmptyValue = true;
            resources.ApplyResources(this.textBoxEmailRecipLockSig, "textBoxEmailRecipLockSig");
            this.textBoxEmailRecipLockSig.BackColor = System.Drawing.Color.Transparent;
            this.textBoxEmailRecipLockSig.Name = "textBoxEmailRecipLockSig";
            this.textBoxEmailRecipLockSig.OnlyAllowEmailAddresses = false;
            this.textBoxEmailRecipLockSig.ShowUserBrowseButton = true;
            this.textBoxEmailRecipLockSig.EmailAddressChanged += new System.EventHandler(this.EmailAdd_TextChanged);
            // 
            // textBoxEmailRecipLockAcc
            // 
            this.textBoxEmailRecipLockAcc.AllowEmptyValue = true;
            resources.ApplyResources(this.textBoxEmailRecipLockAcc, "textBoxEmailRecipLockAcc");
            this.textBoxEmailRecipLockAcc.BackColor = System.Drawing.Color.Transparent;
            this.textBoxEmailRecipLockAcc.Name = "textBoxEmailRecipLockAcc";
            this.textBoxEmailRecipLockAcc.OnlyAllowEmailAddresses = false;
            this.textBoxEmailRecipLockAcc.ShowUserBrowseButton = true;
            this.textBoxEmailRecipLockAcc.EmailAddressChanged += new System.EventHandler(this.EmailAdd_TextChanged);
            // 
            // PasswordAttemptsPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxEmailRecipLockAcc);
            this.Controls.Add(this.textBoxEmailRecipLockSig);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblEmailSender);
            this.Controls.Add(this.checkBoxNotifySignaturePasswordLocked);
            this.Controls.Add(this.checkBoxNotifyAccountLocked);
            this.Controls.Add(this.checkBoxLimitWrongPasswordTries);
            this.Controls.Add(this.numericUpDownLimitWrongPasswordTries);
            this.Controls.Add(this.label2);
            this.Name = "PasswordAttemptsPolicyControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLimitWrongPasswordTries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderEmailAdd)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxLimitWrongPasswordTries;
        private System.Windows.Forms.NumericUpDown numericUpDownLimitWrongPasswordTries;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxNotifySignaturePasswordLocked;
        private System.Windows.Forms.CheckBox checkBoxNotifyAccountLocked;
        private System.Windows.Forms.Label lblEmailSender;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ErrorProvider errorProviderEmailAdd;        
        private Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl textBoxEmailRecipLockAcc;
        private Mivotor.Chromeleon.CommonControls.Notifications.EmailUserNameControl textBoxEmailRecipLockSig;
    }
}
