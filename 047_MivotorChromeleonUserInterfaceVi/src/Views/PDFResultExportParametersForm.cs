/*
 * Modal dialog that edits PDF export options on a clone of the passed parameters, so the caller's
 * object is not changed and the edited copy is exposed through EditingObject. The embedded result
 * export control edits the sheet setup and file name formula of that same clone. The two check
 * boxes write compression and font embedding straight into it. OK closes the dialog only when
 * child validation succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Syncfusion.Windows.Forms;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  /// <summary>
  /// Dialog for PDF export options parameters.
  /// </summary>
  public class PDFResultExportParametersForm : Office2007Form
  {
    private IPDFResultExportParameters m_PDFResultParameters;

    private System.ComponentModel.IContainer components;
    private ResultExportParametersControl resultExportParametersControl;
    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
    private Mivotor.Common.Controls.SeparatorLine separatorLineOptions;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvUseCompression;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvFontEmbedding;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

    #region Initialization and Disposal

    private PDFResultExportParametersForm()
    {
      InitializeComponent();
    }

    public PDFResultExportParametersForm(IPDFResultExportParameters pdfResultParameters,
      IEnumerable<Chromeleon.Data.IInjection> injectionCollection)
      : this()
    {
      // Edits go to this copy, and Cancel leaves the original unchanged. The copy is also handed
      // to the embedded control, so both edit one object.
      m_PDFResultParameters = pdfResultParameters.Clone() as IPDFResultExportParameters;

      resultExportParametersControl.Initialize(m_PDFResultParameters, injectionCollection);
      // InitializeComponent has already wired the handlers, so these assignments raise
      // OnCheckChanged, which writes the same values back.
      checkBoxAdvUseCompression.Checked = m_PDFResultParameters.UseCompression;
      checkBoxAdvFontEmbedding.Checked = m_PDFResultParameters.FontEmbedding;
    }

    public IResultExportParameters EditingObject
    {
      get { return m_PDFResultParameters; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Initialization and Disposal

    #region Event Handlers

    private void buttonAdvOk_Click(object sender, EventArgs e)
    {
      // ValidateChildren raises Validating on the formula text box, and an invalid file name
      // formula cancels it, so the dialog stays open.
      if (ValidateChildren())
      {
        DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    private void buttonAdvCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      this.Close();
    }

    private void OnCheckChanged(object sender, EventArgs e)
    {
      // One handler serves both check boxes, and the sender decides which flag is copied.
      if (sender == checkBoxAdvFontEmbedding)
      {
        m_PDFResultParameters.FontEmbedding = checkBoxAdvFontEmbedding.Checked;
      }

      if (sender == checkBoxAdvUseCompression)
      {
        m_PDFResultParameters.UseCompression = checkBoxAdvUseCompression.Checked;
      }
    }

    #endregion Event Handlers

    private void OnHelpClicked(object sender, CancelEventArgs e)
    {
      // Cancelling suppresses the default context-help pointer mode, and the help topic associated
      // with the form is shown instead.
      e.Cancel = true;
      simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFResultExportParametersForm));
      this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
      this.separatorLineOptions = new Mivotor.Common.Controls.SeparatorLine();
      this.checkBoxAdvUseCompression = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.checkBoxAdvFontEmbedding = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.resultExportParametersControl = new ResultExportParametersControl();
      this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvUseCompression)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvFontEmbedding)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonAdvCancel
      // 
      resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
      this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonAdvCancel.Name = "buttonAdvCancel";
      this.buttonAdvCancel.Click += new System.EventHandler(this.buttonAdvCancel_Click);
      // 
      // buttonAdvOk
      // 
      resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
      this.buttonAdvOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvOk, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.buttonAdvOk.Name = "buttonAdvOk";
      this.buttonAdvOk.Click += new System.EventHandler(this.buttonAdvOk_Click);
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
      // checkBoxAdvUseCompression
      // 
      resources.ApplyResources(this.checkBoxAdvUseCompression, "checkBoxAdvUseCompression");
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.checkBoxAdvUseCompression, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.checkBoxAdvUseCompression.BackColor = System.Drawing.Color.Transparent;
      this.checkBoxAdvUseCompression.MetroColor = System.Drawing.Color.Empty;
      this.checkBoxAdvUseCompression.Name = "checkBoxAdvUseCompression";
      this.checkBoxAdvUseCompression.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.checkBoxAdvUseCompression.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
      this.checkBoxAdvUseCompression.ThemesEnabled = false;
      this.checkBoxAdvUseCompression.CheckStateChanged += new System.EventHandler(this.OnCheckChanged);
      // 
      // checkBoxAdvFontEmbedding
      // 
      resources.ApplyResources(this.checkBoxAdvFontEmbedding, "checkBoxAdvFontEmbedding");
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.checkBoxAdvFontEmbedding, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.checkBoxAdvFontEmbedding.BackColor = System.Drawing.Color.Transparent;
      this.checkBoxAdvFontEmbedding.MetroColor = System.Drawing.Color.Empty;
      this.checkBoxAdvFontEmbedding.Name = "checkBoxAdvFontEmbedding";
      this.checkBoxAdvFontEmbedding.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.checkBoxAdvFontEmbedding.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
      this.checkBoxAdvFontEmbedding.ThemesEnabled = false;
      this.checkBoxAdvFontEmbedding.CheckStateChanged += new System.EventHandler(this.OnCheckChanged);
      // 
      // formBackgroundPanel1
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
      this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.formBackgroundPanel1.Controls.Add(this.resultExportParametersControl);
      this.formBackgroundPanel1.Controls.Add(this.checkBoxAdvFontEmbedding);
      this.formBackgroundPanel1.Controls.Add(this.buttonAdvOk);
      this.formBackgroundPanel1.Controls.Add(this.checkBoxAdvUseCompression);
      this.formBackgroundPanel1.Controls.Add(this.buttonAdvCancel);
      this.formBackgroundPanel1.Controls.Add(this.separatorLineOptions);
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
      // 
      // resultExportParametersControl
      // 
      resources.ApplyResources(this.resultExportParametersControl, "resultExportParametersControl");
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.resultExportParametersControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.resultExportParametersControl.BackColor = System.Drawing.Color.Transparent;
      this.resultExportParametersControl.Name = "resultExportParametersControl";
      // 
      // PDFResultExportParametersForm
      // 
      this.AcceptButton = this.buttonAdvOk;
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_PrintExport_PDFExportParameters);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      this.CancelButton = this.buttonAdvCancel;
      this.Controls.Add(this.formBackgroundPanel1);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PDFResultExportParametersForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.UseOffice2007SchemeBackColor = true;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvUseCompression)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvFontEmbedding)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code
  }
}
