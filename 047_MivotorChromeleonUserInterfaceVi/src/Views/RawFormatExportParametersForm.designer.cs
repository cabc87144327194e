namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  partial class RawFormatExportParametersForm
  {
    #region --- private Members ---

    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
    private System.Windows.Forms.ToolTip toolTip;
    private System.ComponentModel.IContainer components;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvExportSequence;
    private Mivotor.Common.Controls.SeparatorLine separatorLineOptions;
    private FilenameFormulaControl filenameFormulaControl;
    #endregion

    #region --- Component Designer generated code ---

    /// <summary>
    /// Builds up the visual elements
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RawFormatExportParametersForm));
      this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.checkBoxAdvExportSequence = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.separatorLineOptions = new Mivotor.Common.Controls.SeparatorLine();
      this.filenameFormulaControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.FilenameFormulaControl();
      this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvExportSequence)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // buttonAdvCancel
      // 
      resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
      this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonAdvCancel.Name = "buttonAdvCancel";
      this.buttonAdvCancel.Click += new System.EventHandler(this.ButtonAdvCancelClick);
      // 
      // buttonAdvOk
      // 
      resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
      this.buttonAdvOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvOk, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.buttonAdvOk.Name = "buttonAdvOk";
      this.buttonAdvOk.Click += new System.EventHandler(this.ButtonAdvOkClick);
      // 
      // toolTip
      // 
      this.toolTip.AutomaticDelay = 100;
      this.toolTip.AutoPopDelay = 10000;
      this.toolTip.InitialDelay = 100;
      this.toolTip.IsBalloon = true;
      this.toolTip.ReshowDelay = 2000;
      // 
      // formBackgroundPanel1
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
      this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.formBackgroundPanel1.Controls.Add(this.checkBoxAdvExportSequence);
      this.formBackgroundPanel1.Controls.Add(this.separatorLineOptions);
      this.formBackgroundPanel1.Controls.Add(this.buttonAdvCancel);
      this.formBackgroundPanel1.Controls.Add(this.buttonAdvOk);
      this.formBackgroundPanel1.Controls.Add(this.filenameFormulaControl);
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black)));
      // 
      // checkBoxAdvExportSequence
      // 
      resources.ApplyResources(this.checkBoxAdvExportSequence, "checkBoxAdvExportSequence");
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.checkBoxAdvExportSequence, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.checkBoxAdvExportSequence.BackColor = System.Drawing.Color.Transparent;
      this.checkBoxAdvExportSequence.Checked = true;
      this.checkBoxAdvExportSequence.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxAdvExportSequence.MetroColor = System.Drawing.Color.Empty;
      this.checkBoxAdvExportSequence.Name = "checkBoxAdvExportSequence";
      this.checkBoxAdvExportSequence.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Default | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black)));
      this.checkBoxAdvExportSequence.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.UseXPStyles;
      this.checkBoxAdvExportSequence.ThemesEnabled = false;
      this.checkBoxAdvExportSequence.CheckStateChanged += new System.EventHandler(this.CheckBoxAdvExportSequenceCheckedChanged);
      // 
      // separatorLineOptions
      // 
      resources.ApplyResources(this.separatorLineOptions, "separatorLineOptions");
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.separatorLineOptions, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.separatorLineOptions.BackColor = System.Drawing.Color.Transparent;
      this.separatorLineOptions.Image = null;
      this.separatorLineOptions.LineColor = System.Drawing.Color.DimGray;
      this.separatorLineOptions.Name = "separatorLineOptions";
      this.separatorLineOptions.TabStop = false;
      // 
      // filenameFormulaControl
      // 
      resources.ApplyResources(this.filenameFormulaControl, "filenameFormulaControl");
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.filenameFormulaControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.filenameFormulaControl.BackColor = System.Drawing.Color.Transparent;
      this.filenameFormulaControl.Name = "filenameFormulaControl";
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // RawFormatExportParametersForm
      // 
      this.AcceptButton = this.buttonAdvOk;
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.Single_Trace_Analysis___The_Graphical_User_Interface);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      this.CancelButton = this.buttonAdvCancel;
      this.Controls.Add(this.formBackgroundPanel1);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RawFormatExportParametersForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.UseOffice2007SchemeBackColor = true;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvExportSequence)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
