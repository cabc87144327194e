namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard
{
    partial class ElectronicReportCreationWizardPage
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing && m_FormulaOneSpreadsheet != null)
            {
                m_FormulaOneSpreadsheet.Dispose();
                m_FormulaOneSpreadsheet = null;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectronicReportCreationWizardPage));
            this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.gradientLabelHeaderReportTemplate = new Syncfusion.Windows.Forms.Tools.GradientLabel();
            this.setupControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.SetupControl();
            this.gradientLabelSheetConditions = new Syncfusion.Windows.Forms.Tools.GradientLabel();
            this.reportDefinitionSelectionControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportDefinitionSelectionControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.simpleBackgroundPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleBackgroundPanel
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.simpleBackgroundPanel, Mivotor.Chromeleon.Help.HelpTopicId.eReportWiz);
            this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.simpleBackgroundPanel.Controls.Add(this.gradientLabelHeaderReportTemplate);
            this.simpleBackgroundPanel.Controls.Add(this.setupControl);
            this.simpleBackgroundPanel.Controls.Add(this.gradientLabelSheetConditions);
            this.simpleBackgroundPanel.Controls.Add(this.reportDefinitionSelectionControl);
            resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
            this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
            this.simpleBackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // gradientLabelHeaderReportTemplate
            // 
            resources.ApplyResources(this.gradientLabelHeaderReportTemplate, "gradientLabelHeaderReportTemplate");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.gradientLabelHeaderReportTemplate, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.gradientLabelHeaderReportTemplate.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, new System.Drawing.Color[] {
            System.Drawing.Color.White,
            System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(200)))), ((int)(((byte)(207))))),
            System.Drawing.Color.White});
            this.gradientLabelHeaderReportTemplate.BorderSides = System.Windows.Forms.Border3DSide.Left | System.Windows.Forms.Border3DSide.Top | System.Windows.Forms.Border3DSide.Right | System.Windows.Forms.Border3DSide.Bottom;
            this.gradientLabelHeaderReportTemplate.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.gradientLabelHeaderReportTemplate.Name = "gradientLabelHeaderReportTemplate";
            // 
            // setupControl
            // 
            resources.ApplyResources(this.setupControl, "setupControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.setupControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.setupControl.DataSource = null;
            this.setupControl.InjectionList = null;
            this.setupControl.Name = "setupControl";
            this.setupControl.OptionName = "Print";
            this.setupControl.ReadOnly = false;
            // 
            // gradientLabelSheetConditions
            // 
            resources.ApplyResources(this.gradientLabelSheetConditions, "gradientLabelSheetConditions");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.gradientLabelSheetConditions, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.gradientLabelSheetConditions.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, new System.Drawing.Color[] {
            System.Drawing.Color.White,
            System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(200)))), ((int)(((byte)(207))))),
            System.Drawing.Color.White});
            this.gradientLabelSheetConditions.BorderSides = System.Windows.Forms.Border3DSide.Left | System.Windows.Forms.Border3DSide.Top | System.Windows.Forms.Border3DSide.Right | System.Windows.Forms.Border3DSide.Bottom;
            this.gradientLabelSheetConditions.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.gradientLabelSheetConditions.Name = "gradientLabelSheetConditions";
            // 
            // reportDefinitionSelectionControl
            // 
            resources.ApplyResources(this.reportDefinitionSelectionControl, "reportDefinitionSelectionControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.reportDefinitionSelectionControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.reportDefinitionSelectionControl.Name = "reportDefinitionSelectionControl";
            this.reportDefinitionSelectionControl.SelectedChannel = null;
            this.reportDefinitionSelectionControl.SelectedReportDefinition = null;
            this.reportDefinitionSelectionControl.ShowSeparatorLine = false;
            this.reportDefinitionSelectionControl.ReportDefinitionSelectionChanged += new System.EventHandler(this.OnReportDefinitionChanged);
            this.reportDefinitionSelectionControl.ChannelSelectionChanged += new System.EventHandler(this.OnChannelSelectionChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ElectronicReportCreationWizardPage
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleBackgroundPanel);
            this.Name = "ElectronicReportCreationWizardPage";
            this.simpleBackgroundPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Set/Get visible of page
        /// </summary>
        bool Mivotor.Chromeleon.CommonControls.WizardControl.IPageControl.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }
        #endregion

        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
        private Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.SetupControl setupControl;
        private Syncfusion.Windows.Forms.Tools.GradientLabel gradientLabelSheetConditions;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private Syncfusion.Windows.Forms.Tools.GradientLabel gradientLabelHeaderReportTemplate;
        private Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportDefinitionSelectionControl reportDefinitionSelectionControl;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;
    }
}
