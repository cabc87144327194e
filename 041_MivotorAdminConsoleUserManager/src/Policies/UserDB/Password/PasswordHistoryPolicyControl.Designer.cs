namespace Mivotor.AdminConsole.UserManager.Policies.UserDB.Password
{
    partial class PasswordHistoryPolicyControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordHistoryPolicyControl));
            this.numericUpDownPasswordHistoryLength = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPasswordHistoryLength)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDownPasswordHistoryLength
            // 
            resources.ApplyResources(this.numericUpDownPasswordHistoryLength, "numericUpDownPasswordHistoryLength");
            this.numericUpDownPasswordHistoryLength.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDownPasswordHistoryLength.Name = "numericUpDownPasswordHistoryLength";
            this.numericUpDownPasswordHistoryLength.ValueChanged += new System.EventHandler(this.numericUpDownPasswordHistoryLength_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // PasswordHistoryPolicyControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownPasswordHistoryLength);
            this.Controls.Add(this.label3);
            this.Name = "PasswordHistoryPolicyControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPasswordHistoryLength)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NumericUpDown numericUpDownPasswordHistoryLength;
        private System.Windows.Forms.Label label3;
    }
}
