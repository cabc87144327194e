namespace Mivotor.BackupRestore.UI {
    partial class BackupProcedureForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupProcedureForm));
            this.textBackupComment = new System.Windows.Forms.TextBox();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pbProcedureIcon = new System.Windows.Forms.PictureBox();
            this.lblProcedureName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbProcedureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // textBackupComment
            // 
            resources.ApplyResources(this.textBackupComment, "textBackupComment");
            this.textBackupComment.Name = "textBackupComment";
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.OnBtnStartClick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // pbProcedureIcon
            // 
            this.pbProcedureIcon.Image = global::Mivotor.BackupRestore.UI.Properties.Resources.Procedure_16x16;
            resources.ApplyResources(this.pbProcedureIcon, "pbProcedureIcon");
            this.pbProcedureIcon.Name = "pbProcedureIcon";
            this.pbProcedureIcon.TabStop = false;
            // 
            // lblProcedureName
            // 
            resources.ApplyResources(this.lblProcedureName, "lblProcedureName");
            this.lblProcedureName.Name = "lblProcedureName";
            this.lblProcedureName.UseMnemonic = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // BackupProcedureForm
            // 
            this.AcceptButton = this.buttonStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBackupComment);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.lblProcedureName);
            this.Controls.Add(this.pbProcedureIcon);
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupProcedureForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnBackupOptionsFormLoad);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnBackupFormHelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnBackupFormHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.pbProcedureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBackupComment;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.PictureBox pbProcedureIcon;
        private System.Windows.Forms.Label lblProcedureName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
