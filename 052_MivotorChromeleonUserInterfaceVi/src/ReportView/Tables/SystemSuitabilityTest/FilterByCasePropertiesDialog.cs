/*
 * Shows a properties dialog with three radio buttons that choose which case types a report table
 * displays: all cases, SST cases only, or unconditional cases only. UpdateAllControls reads
 * CaseTypesToShow from the dialog's Properties and checks the matching button. When a button's
 * check changes, its handler passes the button and its case type to SetGroupingIfChecked, which
 * sends the new choice to ChangeCommandTarget through ReportTableCommands.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
  internal class FilterByCasePropertiesDialog : PropertiesDialog
  {
    private System.ComponentModel.IContainer components;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private System.Windows.Forms.Label labelTitle;
    private RadioButtonAdv radioButtonSSTCase;
    private RadioButtonAdv radioButtonBoth;
    private RadioButtonAdv radioButtonUnconditional;

    public FilterByCasePropertiesDialog()
    {
      InitializeComponent();
    }

    protected override void UpdateAllControls()
    {
      // If Properties is null, no button is touched. A CaseTypesToShow value outside the three
      // listed cases also leaves the buttons as they are.
      var tableProperties = this.Properties;
      if (tableProperties != null)
      {
        switch (tableProperties.CaseTypesToShow)
        {
          case CaseTypesToShowEnum.AllCases:
            radioButtonBoth.Checked = true;
            break;

          case CaseTypesToShowEnum.SSTCases:
            radioButtonSSTCase.Checked = true;
            break;

          case CaseTypesToShowEnum.UnconditionalCases:
            radioButtonUnconditional.Checked = true;
            break;
        }
      }
    }

    private void radioButtonSSTCase_CheckedChanged(object sender, EventArgs e)
    {
      SetGroupingIfChecked(radioButtonSSTCase, CaseTypesToShowEnum.SSTCases);
    }

    private void radioButtonUnconditional_CheckedChanged(object sender, EventArgs e)
    {
      SetGroupingIfChecked(radioButtonUnconditional, CaseTypesToShowEnum.UnconditionalCases);
    }

    private void radioButtonBoth_CheckedChanged(object sender, EventArgs e)
    {
      SetGroupingIfChecked(radioButtonBoth, CaseTypesToShowEnum.AllCases);
    }

    /// <summary>
    /// Only the button whose Checked is now true sends SetCaseTypesToShow, so a button that loses
    /// its check sends nothing. Checks set from UpdateAllControls also raise CheckChanged and reach
    /// this method.
    /// </summary>
    private void SetGroupingIfChecked(RadioButtonAdv radioButton, CaseTypesToShowEnum typeToShow)
    {
      if (radioButton.Checked)
      {
        ReportTableCommands.SetCaseTypesToShow(ChangeCommandTarget, typeToShow);
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Managed components are released only when disposing is true, following the standard
      // Dispose(bool) pattern.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterByCasePropertiesDialog));
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.radioButtonBoth = new RadioButtonAdv();
      this.radioButtonUnconditional = new RadioButtonAdv();
      this.radioButtonSSTCase = new RadioButtonAdv();
      this.labelTitle = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonBoth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonUnconditional)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonSSTCase)).BeginInit();
      this.SuspendLayout();
      // 
      // formBackgroundPanel1
      // 
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
      this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.formBackgroundPanel1.Controls.Add(this.radioButtonBoth);
      this.formBackgroundPanel1.Controls.Add(this.radioButtonUnconditional);
      this.formBackgroundPanel1.Controls.Add(this.radioButtonSSTCase);
      this.formBackgroundPanel1.Controls.Add(this.labelTitle);
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      this.formBackgroundPanel1.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
      // 
      // radioButtonBoth
      // 
      this.radioButtonBoth.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.radioButtonBoth, "radioButtonBoth");
      this.radioButtonBoth.MetroColor = System.Drawing.Color.Empty;
      this.radioButtonBoth.Name = "radioButtonBoth";
      this.radioButtonBoth.ThemesEnabled = false;
      this.radioButtonBoth.CheckChanged += new System.EventHandler(this.radioButtonBoth_CheckedChanged);
      // 
      // radioButtonUnconditional
      // 
      this.radioButtonUnconditional.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.radioButtonUnconditional, "radioButtonUnconditional");
      this.radioButtonUnconditional.MetroColor = System.Drawing.Color.Empty;
      this.radioButtonUnconditional.Name = "radioButtonUnconditional";
      this.radioButtonUnconditional.ThemesEnabled = false;
      this.radioButtonUnconditional.CheckChanged += new System.EventHandler(this.radioButtonUnconditional_CheckedChanged);
      // 
      // radioButtonSSTCase
      // 
      this.radioButtonSSTCase.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.radioButtonSSTCase, "radioButtonSSTCase");
      this.radioButtonSSTCase.MetroColor = System.Drawing.Color.Empty;
      this.radioButtonSSTCase.Name = "radioButtonSSTCase";
      this.radioButtonSSTCase.ThemesEnabled = false;
      this.radioButtonSSTCase.CheckChanged += new System.EventHandler(this.radioButtonSSTCase_CheckedChanged);
      // 
      // labelTitle
      // 
      resources.ApplyResources(this.labelTitle, "labelTitle");
      this.labelTitle.BackColor = System.Drawing.Color.Transparent;
      this.labelTitle.Name = "labelTitle";
      // 
      // FilterByCasePropertiesDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.formBackgroundPanel1);
      this.Name = "FilterByCasePropertiesDialog";
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      this.formBackgroundPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonBoth)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonUnconditional)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonSSTCase)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
