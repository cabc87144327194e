namespace Mivotor.AdminConsole.UserManager.Users
{
    partial class NewUserDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( NewUserDialog ) );
            this.panelCurrentStepControl = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelCurrentStepInfo = new System.Windows.Forms.Label();
            this.buttonFinish = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCurrentStepControl
            // 
            resources.ApplyResources( this.panelCurrentStepControl, "panelCurrentStepControl" );
            this.panelCurrentStepControl.Name = "panelCurrentStepControl";
            // 
            // panel2
            // 
            resources.ApplyResources( this.panel2, "panel2" );
            this.panel2.Controls.Add( this.labelCurrentStepInfo );
            this.panel2.Name = "panel2";
            // 
            // labelCurrentStepInfo
            // 
            this.labelCurrentStepInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources( this.labelCurrentStepInfo, "labelCurrentStepInfo" );
            this.labelCurrentStepInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelCurrentStepInfo.Name = "labelCurrentStepInfo";
            // 
            // buttonFinish
            // 
            resources.ApplyResources( this.buttonFinish, "buttonFinish" );
            this.buttonFinish.Name = "buttonFinish";
            this.buttonFinish.UseVisualStyleBackColor = true;
            this.buttonFinish.Click += new System.EventHandler( this.buttonFinish_Click );
            // 
            // buttonNext
            // 
            resources.ApplyResources( this.buttonNext, "buttonNext" );
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler( this.buttonNext_Click );
            // 
            // buttonBack
            // 
            resources.ApplyResources( this.buttonBack, "buttonBack" );
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler( this.buttonBack_Click );
            // 
            // buttonCancel
            // 
            resources.ApplyResources( this.buttonCancel, "buttonCancel" );
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources( this.panel1, "panel1" );
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Name = "panel1";
            // 
            // NewUserDialog
            // 
            this.AcceptButton = this.buttonFinish;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add( this.panel1 );
            this.Controls.Add( this.buttonCancel );
            this.Controls.Add( this.buttonBack );
            this.Controls.Add( this.buttonNext );
            this.Controls.Add( this.buttonFinish );
            this.Controls.Add( this.panelCurrentStepControl );
            this.Controls.Add( this.panel2 );
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewUserDialog";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler( this.NewUserDialog_HelpButtonClicked );
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.NewUserDialog_HelpRequested );
            this.panel2.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.Panel panelCurrentStepControl;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labelCurrentStepInfo;
        private System.Windows.Forms.Button buttonFinish;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Panel panel1;
    }
}
