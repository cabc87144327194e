namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class PrintSettingsControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSettingsControl));
            this.separatorLinePrintOptions = new Mivotor.Common.Controls.SeparatorLine();
            this.comboBoxPrinter = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.buttonPrinterSettings = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.separatorLineSheetsToPrint = new Mivotor.Common.Controls.SeparatorLine();
            this.checkBoxCreateElectronicReport = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.sheetSetupControl = new SetupControl();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxPrinter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxCreateElectronicReport)).BeginInit();
            this.SuspendLayout();
            // 
            // separatorLinePrintOptions
            // 
            resources.ApplyResources(this.separatorLinePrintOptions, "separatorLinePrintOptions");
            this.separatorLinePrintOptions.BackColor = System.Drawing.Color.Transparent;
            this.separatorLinePrintOptions.Image = null;
            this.separatorLinePrintOptions.LineColor = System.Drawing.Color.DimGray;
            this.separatorLinePrintOptions.Name = "separatorLinePrintOptions";
            this.separatorLinePrintOptions.TabStop = false;
            // 
            // comboBoxPrinter
            // 
            resources.ApplyResources(this.comboBoxPrinter, "comboBoxPrinter");
            this.comboBoxPrinter.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.comboBoxPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPrinter.Name = "comboBoxPrinter";
            this.comboBoxPrinter.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.comboBoxPrinter.Style = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            this.comboBoxPrinter.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // buttonPrinterSettings
            // 
            resources.ApplyResources(this.buttonPrinterSettings, "buttonPrinterSettings");
            this.buttonPrinterSettings.Appearance = ((Syncfusion.Windows.Forms.ButtonAppearance)(6));
            this.buttonPrinterSettings.Name = "buttonPrinterSettings";
            this.buttonPrinterSettings.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.buttonPrinterSettings.UseVisualStyle = false;
            this.buttonPrinterSettings.Click += new System.EventHandler(this.buttonPrinterSettings_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance = ((Syncfusion.Windows.Forms.ButtonAppearance)(6));
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.buttonCancel.UseVisualStyle = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOkay
            // 
            resources.ApplyResources(this.buttonOkay, "buttonOkay");
            this.buttonOkay.Appearance = ((Syncfusion.Windows.Forms.ButtonAppearance)(6));
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.buttonOkay.UseVisualStyle = false;
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // separatorLineSheetsToPrint
            // 
            resources.ApplyResources(this.separatorLineSheetsToPrint, "separatorLineSheetsToPrint");
            this.separatorLineSheetsToPrint.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineSheetsToPrint.Image = null;
            this.separatorLineSheetsToPrint.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineSheetsToPrint.Name = "separatorLineSheetsToPrint";
            this.separatorLineSheetsToPrint.TabStop = false;
            // 
            // checkBoxCreateElectronicReport
            // 
            resources.ApplyResources(this.checkBoxCreateElectronicReport, "checkBoxCreateElectronicReport");
            this.checkBoxCreateElectronicReport.Name = "checkBoxCreateElectronicReport";
            this.checkBoxCreateElectronicReport.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.checkBoxCreateElectronicReport.Style = ((Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)(1));
            this.checkBoxCreateElectronicReport.ThemesEnabled = false;
            this.checkBoxCreateElectronicReport.CheckStateChanged += new System.EventHandler(this.OnCheckStateChanged);
            // 
            // sheetSetupControl
            // 
            resources.ApplyResources(this.sheetSetupControl, "sheetSetupControl");
            this.sheetSetupControl.DataSource = null;
            this.sheetSetupControl.InjectionList = null;
            this.sheetSetupControl.Name = "sheetSetupControl";
            this.sheetSetupControl.OptionName = "Print";
            this.sheetSetupControl.ReadOnly = false;
            this.sheetSetupControl.TabStop = false;
            // 
            // PrintSettingsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.checkBoxCreateElectronicReport);
            this.Controls.Add(this.separatorLineSheetsToPrint);
            this.Controls.Add(this.buttonOkay);
            this.Controls.Add(this.sheetSetupControl);
            this.Controls.Add(this.separatorLinePrintOptions);
            this.Controls.Add(this.comboBoxPrinter);
            this.Controls.Add(this.buttonPrinterSettings);
            this.Controls.Add(this.buttonCancel);
            this.Name = "PrintSettingsControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxPrinter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxCreateElectronicReport)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private SetupControl sheetSetupControl;
        private Mivotor.Common.Controls.SeparatorLine separatorLinePrintOptions;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxPrinter;
        private Syncfusion.Windows.Forms.ButtonAdv buttonPrinterSettings;
        private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
        private Syncfusion.Windows.Forms.ButtonAdv buttonOkay;
        private Mivotor.Common.Controls.SeparatorLine separatorLineSheetsToPrint;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxCreateElectronicReport;
    }
}
