namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class PrintSettingsFormExtended
    {
        private System.ComponentModel.IContainer components;
        private ReportDefinitionSelectionControl reportDefinitionSelectionControl;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private PrintSettingsControl printSettingsControl1;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSettingsFormExtended));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.printSettingsControl1 = new PrintSettingsControl();
            this.reportDefinitionSelectionControl = new ReportDefinitionSelectionControl();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.printSettingsControl1);
            this.formBackgroundPanel1.Controls.Add(this.reportDefinitionSelectionControl);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // printSettingsControl1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.printSettingsControl1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.printSettingsControl1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.printSettingsControl1, "printSettingsControl1");
            this.printSettingsControl1.EnableCreateElectronicReportCheckbox = true;
            this.printSettingsControl1.Name = "printSettingsControl1";
            this.printSettingsControl1.OkayButtonEnabled = true;
            this.printSettingsControl1.ShowCreateElectronicReportCheckbox = true;
            // 
            // reportDefinitionSelectionControl
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.reportDefinitionSelectionControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.reportDefinitionSelectionControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.reportDefinitionSelectionControl, "reportDefinitionSelectionControl");
            this.reportDefinitionSelectionControl.Name = "reportDefinitionSelectionControl";
            this.reportDefinitionSelectionControl.SelectedChannel = null;
            this.reportDefinitionSelectionControl.SelectedReportDefinition = null;
            this.reportDefinitionSelectionControl.ShowSeparatorLine = true;
            // 
            // PrintSettingsFormExtended
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.BatchReportPrintSettings);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintSettingsFormExtended";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
