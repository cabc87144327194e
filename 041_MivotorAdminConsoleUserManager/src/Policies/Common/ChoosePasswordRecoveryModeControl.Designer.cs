using System.ComponentModel;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    partial class ChoosePasswordRecoveryModeControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChoosePasswordRecoveryModeControl));
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.radioButtonRemoveRecoveryMode = new System.Windows.Forms.RadioButton();
			this.radioButtonDisableRecoveryMode = new System.Windows.Forms.RadioButton();
			this.radioButtonEnableRecoveryMode = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.BackColor = System.Drawing.SystemColors.Info;
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.ForeColor = System.Drawing.SystemColors.InfoText;
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.SystemColors.Info;
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.ForeColor = System.Drawing.SystemColors.InfoText;
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.SystemColors.Info;
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.ForeColor = System.Drawing.SystemColors.InfoText;
			this.label3.Name = "label3";
			// 
			// radioButtonRemoveRecoveryMode
			// 
			resources.ApplyResources(this.radioButtonRemoveRecoveryMode, "radioButtonRemoveRecoveryMode");
			this.radioButtonRemoveRecoveryMode.Name = "radioButtonRemoveRecoveryMode";
			this.radioButtonRemoveRecoveryMode.TabStop = true;
			this.radioButtonRemoveRecoveryMode.UseVisualStyleBackColor = true;
			this.radioButtonRemoveRecoveryMode.CheckedChanged += new System.EventHandler(this.radioButtonRemoveRecoveryMode_CheckedChanged);
			// 
			// radioButtonDisableRecoveryMode
			// 
			resources.ApplyResources(this.radioButtonDisableRecoveryMode, "radioButtonDisableRecoveryMode");
			this.radioButtonDisableRecoveryMode.Name = "radioButtonDisableRecoveryMode";
			this.radioButtonDisableRecoveryMode.TabStop = true;
			this.radioButtonDisableRecoveryMode.UseVisualStyleBackColor = true;
			this.radioButtonDisableRecoveryMode.CheckedChanged += new System.EventHandler(this.radioButtonDisableRecoveryMode_CheckedChanged);
			// 
			// radioButtonEnableRecoveryMode
			// 
			resources.ApplyResources(this.radioButtonEnableRecoveryMode, "radioButtonEnableRecoveryMode");
			this.radioButtonEnableRecoveryMode.Name = "radioButtonEnableRecoveryMode";
			this.radioButtonEnableRecoveryMode.TabStop = true;
			this.radioButtonEnableRecoveryMode.UseVisualStyleBackColor = true;
			this.radioButtonEnableRecoveryMode.CheckedChanged += new System.EventHandler(this.radioButtonEnableRecoveryMode_CheckedChanged);
			// 
			// ChoosePasswordRecoveryModeControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.radioButtonRemoveRecoveryMode);
			this.Controls.Add(this.radioButtonDisableRecoveryMode);
			this.Controls.Add(this.radioButtonEnableRecoveryMode);
			this.Name = "ChoosePasswordRecoveryModeControl";
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label5;
	    private System.Windows.Forms.Label label4;
	    private System.Windows.Forms.Label label3;
	    private System.Windows.Forms.RadioButton radioButtonRemoveRecoveryMode;
	    private System.Windows.Forms.RadioButton radioButtonDisableRecoveryMode;
	    private System.Windows.Forms.RadioButton radioButtonEnableRecoveryMode;
	}
}
