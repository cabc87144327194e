namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
  partial class CalculatedMassParameterEditorControl
  {
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculatedMassParameterEditorControl));
      this.m_TextBoxFixedFormula = new System.Windows.Forms.TextBox();
      this.m_NumericUpDownExtCharge = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
      this.m_SeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
      this.m_ComboBoxCustomVariable = new Mivotor.Common.Controls.SpecialCaseComboBox();
      this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
      this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
      this.separatorLine3 = new Mivotor.Common.Controls.SeparatorLine();
      this.separatorLine4 = new Mivotor.Common.Controls.SeparatorLine();
      this.m_ComboBoxAdductIndentity = new Mivotor.Common.Controls.SpecialCaseComboBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.m_RadioButtonChemicalFormulaType = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonPeptideType = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.panel2 = new System.Windows.Forms.Panel();
      this.m_RadioButtonNegativePolarity = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonPositivePolarity = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonCustomVariable = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonFixedFormula = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonComponentChemicalFormula = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.panel3 = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownExtCharge)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxCustomVariable)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxAdductIndentity)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonChemicalFormulaType)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonPeptideType)).BeginInit();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonNegativePolarity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonPositivePolarity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonCustomVariable)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonFixedFormula)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonComponentChemicalFormula)).BeginInit();
      this.panel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_TextBoxFixedFormula
      // 
      resources.ApplyResources(this.m_TextBoxFixedFormula, "m_TextBoxFixedFormula");
      this.m_TextBoxFixedFormula.Name = "m_TextBoxFixedFormula";
      // 
      // m_NumericUpDownExtCharge
      // 
      this.m_NumericUpDownExtCharge.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
      this.m_NumericUpDownExtCharge.BorderColor = System.Drawing.Color.FromArgb(177, 197, 218);
      this.m_NumericUpDownExtCharge.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      resources.ApplyResources(this.m_NumericUpDownExtCharge, "m_NumericUpDownExtCharge");
      this.m_NumericUpDownExtCharge.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
      this.m_NumericUpDownExtCharge.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
      this.m_NumericUpDownExtCharge.Minimum = new decimal(new int[] { 99, 0, 0, -2147483648 });
      this.m_NumericUpDownExtCharge.Name = "m_NumericUpDownExtCharge";
      this.m_NumericUpDownExtCharge.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
      // 
      // m_SeparatorLine
      // 
      this.m_SeparatorLine.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorLine.Image = null;
      this.m_SeparatorLine.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
      this.m_SeparatorLine.Name = "m_SeparatorLine";
      this.m_SeparatorLine.TabStop = false;
      // 
      // m_ComboBoxCustomVariable
      // 
      resources.ApplyResources(this.m_ComboBoxCustomVariable, "m_ComboBoxCustomVariable");
      this.m_ComboBoxCustomVariable.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
      this.m_ComboBoxCustomVariable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_ComboBoxCustomVariable.Name = "m_ComboBoxCustomVariable";
      this.m_ComboBoxCustomVariable.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ComboBoxCustomVariable.Sorted = true;
      this.m_ComboBoxCustomVariable.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
      this.m_ComboBoxCustomVariable.TextValue = null;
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
      // separatorLine2
      // 
      this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine2.Image = null;
      this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine2, "separatorLine2");
      this.separatorLine2.Name = "separatorLine2";
      this.separatorLine2.TabStop = false;
      // 
      // separatorLine3
      // 
      this.separatorLine3.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine3.Image = null;
      this.separatorLine3.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine3, "separatorLine3");
      this.separatorLine3.Name = "separatorLine3";
      this.separatorLine3.TabStop = false;
      // 
      // separatorLine4
      // 
      this.separatorLine4.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine4.Image = null;
      this.separatorLine4.LineColor = System.Drawing.Color.LightGray;
      resources.ApplyResources(this.separatorLine4, "separatorLine4");
      this.separatorLine4.Name = "separatorLine4";
      this.separatorLine4.TabStop = false;
      // 
      // m_ComboBoxAdductIndentity
      // 
      resources.ApplyResources(this.m_ComboBoxAdductIndentity, "m_ComboBoxAdductIndentity");
      this.m_ComboBoxAdductIndentity.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
      this.m_ComboBoxAdductIndentity.Name = "m_ComboBoxAdductIndentity";
      this.m_ComboBoxAdductIndentity.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ComboBoxAdductIndentity.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
      this.m_ComboBoxAdductIndentity.TextValue = null;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.m_RadioButtonChemicalFormulaType);
      this.panel1.Controls.Add(this.m_RadioButtonPeptideType);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // m_RadioButtonChemicalFormulaType
      // 
      resources.ApplyResources(this.m_RadioButtonChemicalFormulaType, "m_RadioButtonChemicalFormulaType");
      this.m_RadioButtonChemicalFormulaType.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonChemicalFormulaType.Name = "m_RadioButtonChemicalFormulaType";
      this.m_RadioButtonChemicalFormulaType.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonChemicalFormulaType.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonChemicalFormulaType.ThemesEnabled = false;
      // 
      // m_RadioButtonPeptideType
      // 
      resources.ApplyResources(this.m_RadioButtonPeptideType, "m_RadioButtonPeptideType");
      this.m_RadioButtonPeptideType.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonPeptideType.Name = "m_RadioButtonPeptideType";
      this.m_RadioButtonPeptideType.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonPeptideType.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonPeptideType.ThemesEnabled = false;
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.m_RadioButtonNegativePolarity);
      this.panel2.Controls.Add(this.m_RadioButtonPositivePolarity);
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Name = "panel2";
      // 
      // m_RadioButtonNegativePolarity
      // 
      resources.ApplyResources(this.m_RadioButtonNegativePolarity, "m_RadioButtonNegativePolarity");
      this.m_RadioButtonNegativePolarity.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonNegativePolarity.Name = "m_RadioButtonNegativePolarity";
      this.m_RadioButtonNegativePolarity.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonNegativePolarity.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonNegativePolarity.ThemesEnabled = false;
      // 
      // m_RadioButtonPositivePolarity
      // 
      resources.ApplyResources(this.m_RadioButtonPositivePolarity, "m_RadioButtonPositivePolarity");
      this.m_RadioButtonPositivePolarity.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonPositivePolarity.Name = "m_RadioButtonPositivePolarity";
      this.m_RadioButtonPositivePolarity.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonPositivePolarity.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonPositivePolarity.ThemesEnabled = false;
      // 
      // m_RadioButtonCustomVariable
      // 
      resources.ApplyResources(this.m_RadioButtonCustomVariable, "m_RadioButtonCustomVariable");
      this.m_RadioButtonCustomVariable.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonCustomVariable.Name = "m_RadioButtonCustomVariable";
      this.m_RadioButtonCustomVariable.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonCustomVariable.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonCustomVariable.ThemesEnabled = false;
      // 
      // m_RadioButtonFixedFormula
      // 
      resources.ApplyResources(this.m_RadioButtonFixedFormula, "m_RadioButtonFixedFormula");
      this.m_RadioButtonFixedFormula.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonFixedFormula.Name = "m_RadioButtonFixedFormula";
      this.m_RadioButtonFixedFormula.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonFixedFormula.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonFixedFormula.ThemesEnabled = false;
      // 
      // m_RadioButtonComponentChemicalFormula
      // 
      resources.ApplyResources(this.m_RadioButtonComponentChemicalFormula, "m_RadioButtonComponentChemicalFormula");
      this.m_RadioButtonComponentChemicalFormula.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonComponentChemicalFormula.Name = "m_RadioButtonComponentChemicalFormula";
      this.m_RadioButtonComponentChemicalFormula.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_RadioButtonComponentChemicalFormula.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonComponentChemicalFormula.ThemesEnabled = false;
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.m_RadioButtonComponentChemicalFormula);
      this.panel3.Controls.Add(this.m_RadioButtonCustomVariable);
      this.panel3.Controls.Add(this.m_RadioButtonFixedFormula);
      this.panel3.Controls.Add(this.m_TextBoxFixedFormula);
      this.panel3.Controls.Add(this.m_ComboBoxCustomVariable);
      resources.ApplyResources(this.panel3, "panel3");
      this.panel3.Name = "panel3";
      // 
      // CalculatedMassParameterEditorControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel3);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.m_ComboBoxAdductIndentity);
      this.Controls.Add(this.separatorLine4);
      this.Controls.Add(this.separatorLine3);
      this.Controls.Add(this.separatorLine2);
      this.Controls.Add(this.separatorLine1);
      this.Controls.Add(this.m_SeparatorLine);
      this.Controls.Add(this.m_NumericUpDownExtCharge);
      this.Name = "CalculatedMassParameterEditorControl";
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownExtCharge)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxCustomVariable)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxAdductIndentity)).EndInit();
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonChemicalFormulaType)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonPeptideType)).EndInit();
      this.panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonNegativePolarity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonPositivePolarity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonCustomVariable)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonFixedFormula)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonComponentChemicalFormula)).EndInit();
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TextBox m_TextBoxFixedFormula;
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumericUpDownExtCharge;
    private Mivotor.Common.Controls.SeparatorLine m_SeparatorLine;
    private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBoxCustomVariable;
    private Mivotor.Common.Controls.SeparatorLine separatorLine1;
    private Mivotor.Common.Controls.SeparatorLine separatorLine2;
    private Mivotor.Common.Controls.SeparatorLine separatorLine3;
    private Mivotor.Common.Controls.SeparatorLine separatorLine4;
    private Mivotor.Common.Controls.SpecialCaseComboBox m_ComboBoxAdductIndentity;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Panel panel2;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonChemicalFormulaType;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonPeptideType;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonNegativePolarity;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonPositivePolarity;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonCustomVariable;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonFixedFormula;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonComponentChemicalFormula;
    private System.Windows.Forms.Panel panel3;
  }
}
