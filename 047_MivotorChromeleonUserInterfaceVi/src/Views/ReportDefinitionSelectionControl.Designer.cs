namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views {
  partial class ReportDefinitionSelectionControl {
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportDefinitionSelectionControl));
      this.comboBoxReportDefinition = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      this.comboBoxChannel = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      this.buttonBrowse = new Syncfusion.Windows.Forms.ButtonAdv();
      this.label1 = new System.Windows.Forms.Label();
      this.labelReportDefinition = new System.Windows.Forms.Label();
      this.separatorLineRDFAndChannel = new Mivotor.Common.Controls.SeparatorLine();
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxReportDefinition)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxChannel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // comboBoxReportDefinition
      // 
      resources.ApplyResources(this.comboBoxReportDefinition, "comboBoxReportDefinition");
      this.comboBoxReportDefinition.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.comboBoxReportDefinition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxReportDefinition.Name = "comboBoxReportDefinition";
      this.comboBoxReportDefinition.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.comboBoxReportDefinition.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Outlook;
      this.comboBoxReportDefinition.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
      // 
      // comboBoxChannel
      // 
      resources.ApplyResources(this.comboBoxChannel, "comboBoxChannel");
      this.comboBoxChannel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.comboBoxChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxChannel.Name = "comboBoxChannel";
      this.comboBoxChannel.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.comboBoxChannel.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Outlook;
      this.comboBoxChannel.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
      // 
      // buttonBrowse
      // 
      resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
      this.buttonBrowse.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.buttonBrowse.Name = "buttonBrowse";
      this.buttonBrowse.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.buttonBrowse.UseVisualStyle = false;
      this.buttonBrowse.UseVisualStyleBackColor = true;
      this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.Color.Transparent;
      this.label1.Name = "label1";
      // 
      // labelReportDefinition
      // 
      resources.ApplyResources(this.labelReportDefinition, "labelReportDefinition");
      this.labelReportDefinition.BackColor = System.Drawing.Color.Transparent;
      this.labelReportDefinition.Name = "labelReportDefinition";
      // 
      // separatorLineRDFAndChannel
      // 
      resources.ApplyResources(this.separatorLineRDFAndChannel, "separatorLineRDFAndChannel");
      this.separatorLineRDFAndChannel.BackColor = System.Drawing.Color.Transparent;
      this.separatorLineRDFAndChannel.Image = null;
      this.separatorLineRDFAndChannel.LineColor = System.Drawing.Color.DimGray;
      this.separatorLineRDFAndChannel.Name = "separatorLineRDFAndChannel";
      this.separatorLineRDFAndChannel.TabStop = false;
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // ReportDefinitionSelectionControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.comboBoxReportDefinition);
      this.Controls.Add(this.comboBoxChannel);
      this.Controls.Add(this.buttonBrowse);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.labelReportDefinition);
      this.Controls.Add(this.separatorLineRDFAndChannel);
      this.Name = "ReportDefinitionSelectionControl";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxReportDefinition)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxChannel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxReportDefinition;
    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxChannel;
    private Syncfusion.Windows.Forms.ButtonAdv buttonBrowse;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label labelReportDefinition;
    private Mivotor.Common.Controls.SeparatorLine separatorLineRDFAndChannel;
    private System.Windows.Forms.ErrorProvider errorProvider;
  }
}
