namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    partial class ProcedureWizard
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureWizard));
            this.m_WizardControl = new Syncfusion.Windows.Forms.Tools.WizardControl();
            this.m_WizardBanner = new System.Windows.Forms.PictureBox();
            this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_Title = new System.Windows.Forms.Label();
            this.m_Description = new System.Windows.Forms.Label();
            this.wizardContainer1 = new Syncfusion.Windows.Forms.Tools.WizardContainer();
            this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).BeginInit();
            this.m_WizardControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardBanner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).BeginInit();
            this.gradientPanel1.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_WizardControl
            // 
            this.m_WizardControl.AutoLayoutBanner = false;
            this.m_WizardControl.AutoLayoutDescription = false;
            this.m_WizardControl.AutoLayoutTitle = false;
            this.m_WizardControl.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.BackButton.Anchor")));
            this.m_WizardControl.BackButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.WindowsXP;
            this.m_WizardControl.BackButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.BackButton.Location")));
            this.m_WizardControl.BackButton.Name = "backButton";
            this.m_WizardControl.BackButton.Text = resources.GetString("m_WizardControl.BackButton.Text");
            this.m_WizardControl.BackButtonCausesValidation = false;
            this.m_WizardControl.BackColor = System.Drawing.Color.White;
            this.m_WizardControl.Banner = null;
            this.m_WizardControl.BannerPanel = this.gradientPanel1;
            this.m_WizardControl.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.CancelButton.Anchor")));
            this.m_WizardControl.CancelButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.WindowsXP;
            this.m_WizardControl.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_WizardControl.CancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.CancelButton.Location")));
            this.m_WizardControl.CancelButton.Name = "cancelButton";
            this.m_WizardControl.CancelButton.Text = resources.GetString("m_WizardControl.CancelButton.Text");
            this.m_WizardControl.Controls.Add(this.wizardContainer1);
            this.m_WizardControl.Controls.Add(this.gradientPanel1);
            this.m_WizardControl.Description = null;
            resources.ApplyResources(this.m_WizardControl, "m_WizardControl");
            this.m_WizardControl.FinishButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.FinishButton.Anchor")));
            this.m_WizardControl.FinishButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.WindowsXP;
            this.m_WizardControl.FinishButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.FinishButton.Location")));
            this.m_WizardControl.FinishButton.Name = "finishButton";
            this.m_WizardControl.FinishButton.Text = resources.GetString("m_WizardControl.FinishButton.Text");
            this.m_WizardControl.GridBagLayout.ContainerControl = this.m_WizardControl;
            this.m_WizardControl.HelpButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.WindowsXP;
            this.m_WizardControl.HelpButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.HelpButton.Location")));
            this.m_WizardControl.HelpButton.Name = "helpButton";
            this.m_WizardControl.HelpButton.Text = resources.GetString("m_WizardControl.HelpButton.Text");
            this.m_WizardControl.Name = "m_WizardControl";
            this.m_WizardControl.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.NextButton.Anchor")));
            this.m_WizardControl.NextButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.WindowsXP;
            this.m_WizardControl.NextButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.NextButton.Location")));
            this.m_WizardControl.NextButton.Name = "nextButton";
            this.m_WizardControl.NextButton.Text = resources.GetString("m_WizardControl.NextButton.Text");
            this.m_WizardControl.SelectedWizardPage = null;
            this.m_WizardControl.Style = Syncfusion.Windows.Forms.Tools.Theme.WinXPLunaLightBlue;
            this.m_WizardControl.Title = null;
            this.m_WizardControl.WizardPageContainer = this.wizardContainer1;
            this.m_WizardControl.WizardPages = new Syncfusion.Windows.Forms.Tools.WizardControlPage[0];
            this.m_WizardControl.Finish += new System.EventHandler(this.OnWizardControlFinish);
            this.m_WizardControl.Cancel += new System.EventHandler(this.OnWizardControlCancel);
            this.m_WizardControl.Next += new System.EventHandler(this.OnWizardControlNext);
            // 
            // m_WizardBanner
            // 
            resources.ApplyResources(this.m_WizardBanner, "m_WizardBanner");
            this.m_WizardBanner.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_WizardBanner.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.eWorkflowWizard_60x60;
            this.m_WizardBanner.Name = "m_WizardBanner";
            this.customTableLayoutPanel1.SetRowSpan(this.m_WizardBanner, 2);
            this.m_WizardBanner.TabStop = false;
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BackColor = System.Drawing.Color.White;
            this.gradientPanel1.Controls.Add(this.customTableLayoutPanel1);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            // 
            // m_Title
            // 
            resources.ApplyResources(this.m_Title, "m_Title");
            this.m_Title.Name = "m_Title";
            // 
            // m_Description
            // 
            resources.ApplyResources(this.m_Description, "m_Description");
            this.m_Description.Name = "m_Description";
            // 
            // wizardContainer1
            // 
            this.wizardContainer1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            resources.ApplyResources(this.wizardContainer1, "wizardContainer1");
            this.wizardContainer1.Name = "wizardContainer1";
            // 
            // customTableLayoutPanel1
            // 
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel1.Controls.Add(this.m_WizardBanner, 1, 0);
            this.customTableLayoutPanel1.Controls.Add(this.m_Description, 0, 1);
            this.customTableLayoutPanel1.Controls.Add(this.m_Title, 0, 0);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // ProcedureWizard
            // 
            this.AcceptButton = this.m_WizardControl.FinishButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_WizardControl.CancelButton;
            this.Controls.Add(this.m_WizardControl);
            this.DoubleBuffered = true;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcedureWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnProcedureWizardHelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnProcedureWizardHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).EndInit();
            this.m_WizardControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardBanner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).EndInit();
            this.gradientPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.customTableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private Syncfusion.Windows.Forms.Tools.WizardControl m_WizardControl;
        private Syncfusion.Windows.Forms.Tools.WizardContainer wizardContainer1;
        private System.Windows.Forms.PictureBox m_WizardBanner;
        private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
        private System.Windows.Forms.Label m_Title;
        private System.Windows.Forms.Label m_Description;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;
    }
}
