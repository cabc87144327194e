namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
  partial class RetentionIndexParameterEditorControl
  {
    /// <summary>
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.EnumRadioButtonsControl interpolationFunctionRadioButtons;
    private Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.EnumRadioButtonsControl referenceRadioButtons;
    private System.Windows.Forms.TextBox conditionTextBox;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv includeNotDetectedComponentsCheckBox;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv extrapolateCheckBox;
    private Mivotor.Common.Controls.SeparatorLine separatorLine1;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv subtractDeadTime;

    /// <summary>
    /// Ressourcen dieser Komponente bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing
          && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Vom Komponenten-Designer generierter Code

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetentionIndexParameterEditorControl));
      this.conditionTextBox = new System.Windows.Forms.TextBox();
      this.includeNotDetectedComponentsCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.extrapolateCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
      this.referenceRadioButtons = new Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.EnumRadioButtonsControl();
      this.interpolationFunctionRadioButtons = new Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.EnumRadioButtonsControl();
      this.subtractDeadTime = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      ((System.ComponentModel.ISupportInitialize)(this.includeNotDetectedComponentsCheckBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.extrapolateCheckBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.subtractDeadTime)).BeginInit();
      this.SuspendLayout();
      // 
      // conditionTextBox
      // 
      resources.ApplyResources(this.conditionTextBox, "conditionTextBox");
      this.conditionTextBox.Name = "conditionTextBox";
      // 
      // includeNotDetectedComponentsCheckBox
      // 
      resources.ApplyResources(this.includeNotDetectedComponentsCheckBox, "includeNotDetectedComponentsCheckBox");
      this.includeNotDetectedComponentsCheckBox.Name = "includeNotDetectedComponentsCheckBox";
      this.includeNotDetectedComponentsCheckBox.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.includeNotDetectedComponentsCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.WXP;
      this.includeNotDetectedComponentsCheckBox.ThemesEnabled = false;
      // 
      // extrapolateCheckBox
      // 
      resources.ApplyResources(this.extrapolateCheckBox, "extrapolateCheckBox");
      this.extrapolateCheckBox.Name = "extrapolateCheckBox";
      this.extrapolateCheckBox.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.extrapolateCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.WXP;
      this.extrapolateCheckBox.ThemesEnabled = false;
      // 
      // separatorLine1
      // 
      this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine1.Image = null;
      this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine1, "separatorLine1");
      this.separatorLine1.Name = "separatorLine1";
      this.separatorLine1.TabStop = false;
      // 
      // referenceRadioButtons
      // 
      this.referenceRadioButtons.AdditionalGapBetweenButtons = 5;
      this.referenceRadioButtons.BackColor = System.Drawing.SystemColors.Control;
      this.referenceRadioButtons.EnumType = typeof(RetentionIndexParameters.ReferenceEnum);
      resources.ApplyResources(this.referenceRadioButtons, "referenceRadioButtons");
      this.referenceRadioButtons.Name = "referenceRadioButtons";
      this.referenceRadioButtons.SubControlIndent = 19;
      // 
      // interpolationFunctionRadioButtons
      // 
      this.interpolationFunctionRadioButtons.AdditionalGapBetweenButtons = 5;
      this.interpolationFunctionRadioButtons.BackColor = System.Drawing.SystemColors.Control;
      this.interpolationFunctionRadioButtons.EnumType = typeof(RetentionIndexParameters.InterpolationFunctionEnum);
      resources.ApplyResources(this.interpolationFunctionRadioButtons, "interpolationFunctionRadioButtons");
      this.interpolationFunctionRadioButtons.Name = "interpolationFunctionRadioButtons";
      this.interpolationFunctionRadioButtons.SubControlIndent = 19;
      // 
      // subtractDeadTime
      // 
      resources.ApplyResources(this.subtractDeadTime, "subtractDeadTime");
      this.subtractDeadTime.Name = "subtractDeadTime";
      this.subtractDeadTime.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.subtractDeadTime.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.WXP;
      this.subtractDeadTime.ThemesEnabled = false;
      // 
      // RetentionIndexParameterEditorControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.subtractDeadTime);
      this.Controls.Add(this.separatorLine1);
      this.Controls.Add(this.extrapolateCheckBox);
      this.Controls.Add(this.includeNotDetectedComponentsCheckBox);
      this.Controls.Add(this.conditionTextBox);
      this.Controls.Add(this.referenceRadioButtons);
      this.Controls.Add(this.interpolationFunctionRadioButtons);
      this.Name = "RetentionIndexParameterEditorControl";
      ((System.ComponentModel.ISupportInitialize)(this.includeNotDetectedComponentsCheckBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.extrapolateCheckBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.subtractDeadTime)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
