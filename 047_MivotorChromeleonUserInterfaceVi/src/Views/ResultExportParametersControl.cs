/*
 * User control that edits the sheet setup and file name formula of a result export parameters
 * object supplied through Initialize, which must run before any formula event since every handler
 * uses that object. Each formula change or focus validation trims the text and resolves the full
 * path through BatchReportHelper. Only formulas that resolve are written back to the parameters,
 * while failing ones get an error icon. Resolution also shows a warning label when the raw data
 * text export would get the same path, and a tooltip shows the interpreted file name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  /// <summary>
  /// Control to edit the sheet setup and the file name formula of a result export.
  /// </summary>
  internal class ResultExportParametersControl : UserControl
  {
    IResultExportParameters m_ResultExportParameters;

    private System.ComponentModel.IContainer components;
    private Mivotor.Common.Controls.SeparatorLine separatorLineSheets;
    private SetupControl sheetSetupControl;
    private System.Windows.Forms.Label labelFileNameFormula;
    private VariableFormulaTextBox variableFormulaTextBox;
    private Mivotor.Common.Controls.SeparatorLine separatorLineDestination;
    private System.Windows.Forms.ToolTip toolTip;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private System.Windows.Forms.Label labelFileNameInfoMessage;

    public ResultExportParametersControl()
    {
      InitializeComponent();
      // ValidateFileName shows this label later, only when the export path equals the raw data
      // text path.
      labelFileNameInfoMessage.Visible = false;
    }

    public void Initialize(IResultExportParameters resultExportParameters, IEnumerable<IInjection> injectionCollection)
    {
      m_ResultExportParameters = resultExportParameters;

      sheetSetupControl.DataSource = m_ResultExportParameters.SheetSetupCollection.Values;
      sheetSetupControl.OptionName = Resources.ExportSheetOptionColumnName;
      // The injections are copied into a new list, so later changes to the caller's sequence do
      // not reach the sheet setup control.
      sheetSetupControl.InjectionList = new List<IInjection>(injectionCollection);

      variableFormulaTextBox.ReportContext = resultExportParameters.ExportSettings.ReportDefinition.CurrentReportContext;
      // The formula must be in the text box before validation, because ValidateFileName reads it
      // from there rather than from the parameters.
      variableFormulaTextBox.Formula = m_ResultExportParameters.FileNameFormula;

      string errorMessage;
      if (ValidateFileName(out errorMessage))
      {
        UpdateToolTip();
      }
    }

    public IResultExportParameters EditingObject
    {
      get { return m_ResultExportParameters; }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void UpdateToolTip()
    {
      // This uses the stored FileNameFormula, so the handlers commit the text box formula before
      // calling it.
      string fileName = m_ResultExportParameters.InterpretFileName();
      variableFormulaTextBox.SetToolTip(toolTip, fileName);
    }

    private bool ValidateFileName(out string errorMessage)
    {
      try
      {
        var filePath = BatchReportHelper.InterpretFilePath(m_ResultExportParameters.ExportSettings.Location, m_ResultExportParameters.ExportSettings.DirectoryFormula, variableFormulaTextBox.Formula, m_ResultExportParameters.FileExtension, m_ResultExportParameters.ExportSettings.ReportDefinition.CurrentReportContext);

        if (m_ResultExportParameters.ExportSettings.ExportRawDataToText)
        {
          // The clash check runs only when raw data is also exported as text with the same file
          // extension, and otherwise the label keeps its previous state.
          if (m_ResultExportParameters.FileExtension.Equals(m_ResultExportParameters.ExportSettings.TextRawDataParameters.FileExtension, StringComparison.Ordinal))
          {
            try
            {
              var rawDataFileName = BatchReportHelper.InterpretFilePath(
                m_ResultExportParameters.ExportSettings.Location,
                m_ResultExportParameters.ExportSettings.DirectoryFormula,
                m_ResultExportParameters.ExportSettings.TextRawDataParameters.FileNameFormula,
                m_ResultExportParameters.FileExtension,
                m_ResultExportParameters.ExportSettings.ReportDefinition.CurrentReportContext);

              if (string.Equals(filePath, rawDataFileName, StringComparison.Ordinal))
              {
                labelFileNameInfoMessage.Visible = true;
              }

              else
              {
                labelFileNameInfoMessage.Visible = false;
              }
            }

            catch (Exception)
            {
              // an invalid raw data path is not reported here
            }
          }
        }

        errorMessage = string.Empty;
        return true;
      }

      catch (Exception ex)
      {
        // Any exception from resolving the main path marks the formula invalid, and its message
        // feeds the error text.
        errorMessage = ex.Message;
        return false;
      }
    }

    private void OnFormulaChanged(object sender, EventArgs e)
    {
      // Trimming before validation keeps leading and trailing spaces out of the stored formula.
      variableFormulaTextBox.Formula = variableFormulaTextBox.Formula.Trim();

      string message;
      if (ValidateFileName(out message))
      {
        // Only a formula that resolves is stored, so an invalid one stays only in the text box and
        // the parameters keep the last valid value.
        m_ResultExportParameters.FileNameFormula = variableFormulaTextBox.Formula;
        errorProvider.Clear();
        UpdateToolTip();
      }
      else
      {
        errorProvider.SetError(variableFormulaTextBox,
          string.Format(CultureInfo.CurrentCulture, Resources.InvalidFileName, message));
      }
    }

    private void OnValidating(object sender, CancelEventArgs e)
    {
      variableFormulaTextBox.Formula = variableFormulaTextBox.Formula.Trim();

      string message;
      if (!ValidateFileName(out message))
      {
        // Cancelling makes the form's ValidateChildren return false, so its OK button does not
        // close the dialog.
        e.Cancel = true;
        errorProvider.SetError(variableFormulaTextBox,
          string.Format(CultureInfo.CurrentCulture, Resources.InvalidFileName, message));
      }
    }

    private void OnValidated(object sender, EventArgs e)
    {
      // This runs only when OnValidating did not cancel, so the formula here is trimmed and
      // resolvable.
      m_ResultExportParameters.FileNameFormula = variableFormulaTextBox.Formula;
      errorProvider.Clear();
      UpdateToolTip();
    }

    #region Component Designer generated code

    /// <summary>
    /// Initialize replaces the OptionName that is set here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultExportParametersControl));
      this.separatorLineSheets = new Mivotor.Common.Controls.SeparatorLine();
      this.labelFileNameFormula = new System.Windows.Forms.Label();
      this.variableFormulaTextBox = new VariableFormulaTextBox();
      this.separatorLineDestination = new Mivotor.Common.Controls.SeparatorLine();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.sheetSetupControl = new SetupControl();
      this.labelFileNameInfoMessage = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // separatorLineSheets
      // 
      resources.ApplyResources(this.separatorLineSheets, "separatorLineSheets");
      this.separatorLineSheets.BackColor = System.Drawing.Color.Transparent;
      this.separatorLineSheets.Image = null;
      this.separatorLineSheets.LineColor = System.Drawing.Color.DimGray;
      this.separatorLineSheets.Name = "separatorLineSheets";
      this.separatorLineSheets.TabStop = false;
      // 
      // labelFileNameFormula
      // 
      resources.ApplyResources(this.labelFileNameFormula, "labelFileNameFormula");
      this.labelFileNameFormula.BackColor = System.Drawing.Color.Transparent;
      this.labelFileNameFormula.Name = "labelFileNameFormula";
      // 
      // variableFormulaTextBox
      // 
      resources.ApplyResources(this.variableFormulaTextBox, "variableFormulaTextBox");
      this.variableFormulaTextBox.BackColor = System.Drawing.Color.Transparent;
      this.variableFormulaTextBox.Name = "variableFormulaTextBox";
      this.variableFormulaTextBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.variableFormulaTextBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
      this.variableFormulaTextBox.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
      this.variableFormulaTextBox.Validated += new System.EventHandler(this.OnValidated);
      this.variableFormulaTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
      // 
      // separatorLineDestination
      // 
      resources.ApplyResources(this.separatorLineDestination, "separatorLineDestination");
      this.separatorLineDestination.BackColor = System.Drawing.Color.Transparent;
      this.separatorLineDestination.Image = null;
      this.separatorLineDestination.LineColor = System.Drawing.Color.DimGray;
      this.separatorLineDestination.Name = "separatorLineDestination";
      this.separatorLineDestination.TabStop = false;
      // 
      // toolTip
      // 
      this.toolTip.AutomaticDelay = 100;
      this.toolTip.AutoPopDelay = 10000;
      this.toolTip.InitialDelay = 100;
      this.toolTip.IsBalloon = true;
      this.toolTip.ReshowDelay = 2000;
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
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
      // labelFileNameInfoMessage
      // 
      resources.ApplyResources(this.labelFileNameInfoMessage, "labelFileNameInfoMessage");
      this.labelFileNameInfoMessage.BackColor = System.Drawing.Color.Transparent;
      this.labelFileNameInfoMessage.ForeColor = System.Drawing.Color.Red;
      this.labelFileNameInfoMessage.Name = "labelFileNameInfoMessage";
      // 
      // ResultExportParametersControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.labelFileNameInfoMessage);
      this.Controls.Add(this.separatorLineSheets);
      this.Controls.Add(this.sheetSetupControl);
      this.Controls.Add(this.labelFileNameFormula);
      this.Controls.Add(this.variableFormulaTextBox);
      this.Controls.Add(this.separatorLineDestination);
      this.Name = "ResultExportParametersControl";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion Component Designer generated code
  }
}
