namespace Mivotor.Chromeleon.CustomVariableManager
{
  partial class NumericControl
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
      if (disposing && (components != null))
      {
        components.Dispose();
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
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumericControl));
      this.m_LabelNumericDefault = new System.Windows.Forms.Label();
      this.m_LabelPrecision = new System.Windows.Forms.Label();
      this.m_LabelUnit = new System.Windows.Forms.Label();
      this.m_TextBoxUnit = new System.Windows.Forms.TextBox();
      this.m_LabelMin = new System.Windows.Forms.Label();
      this.m_LabelMax = new System.Windows.Forms.Label();
      this.m_NumericMinValue = new System.Windows.Forms.NumericUpDown();
      this.m_NumericMaxValue = new System.Windows.Forms.NumericUpDown();
      this.m_NumericPrecision = new System.Windows.Forms.NumericUpDown();
      this.m_NumericDefault = new System.Windows.Forms.NumericUpDown();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericMinValue)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericMaxValue)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericPrecision)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericDefault)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // m_LabelNumericDefault
      // 
      resources.ApplyResources(this.m_LabelNumericDefault, "m_LabelNumericDefault");
      this.m_LabelNumericDefault.Name = "m_LabelNumericDefault";
      // 
      // m_LabelPrecision
      // 
      resources.ApplyResources(this.m_LabelPrecision, "m_LabelPrecision");
      this.m_LabelPrecision.Name = "m_LabelPrecision";
      // 
      // m_LabelUnit
      // 
      resources.ApplyResources(this.m_LabelUnit, "m_LabelUnit");
      this.m_LabelUnit.Name = "m_LabelUnit";
      // 
      // m_TextBoxUnit
      // 
      resources.ApplyResources(this.m_TextBoxUnit, "m_TextBoxUnit");
      this.m_TextBoxUnit.Name = "m_TextBoxUnit";
      this.m_TextBoxUnit.TextChanged += new System.EventHandler(this.OnUnitValidated);
      this.m_TextBoxUnit.Validated += new System.EventHandler(this.OnUnitValidated);
      // 
      // m_LabelMin
      // 
      resources.ApplyResources(this.m_LabelMin, "m_LabelMin");
      this.m_LabelMin.Name = "m_LabelMin";
      // 
      // m_LabelMax
      // 
      resources.ApplyResources(this.m_LabelMax, "m_LabelMax");
      this.m_LabelMax.Name = "m_LabelMax";
      // 
      // m_NumericMinValue
      // 
      resources.ApplyResources(this.m_NumericMinValue, "m_NumericMinValue");
      this.m_NumericMinValue.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
      this.m_NumericMinValue.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
      this.m_NumericMinValue.Name = "m_NumericMinValue";
      this.m_NumericMinValue.ValueChanged += new System.EventHandler(this.OnMinMaxValidated);
      this.m_NumericMinValue.Validated += new System.EventHandler(this.OnMinMaxValidated);
      // 
      // m_NumericMaxValue
      // 
      resources.ApplyResources(this.m_NumericMaxValue, "m_NumericMaxValue");
      this.m_NumericMaxValue.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
      this.m_NumericMaxValue.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
      this.m_NumericMaxValue.Name = "m_NumericMaxValue";
      this.m_NumericMaxValue.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
      this.m_NumericMaxValue.ValueChanged += new System.EventHandler(this.OnMinMaxValidated);
      this.m_NumericMaxValue.Validated += new System.EventHandler(this.OnMinMaxValidated);
      // 
      // m_NumericPrecision
      // 
      resources.ApplyResources(this.m_NumericPrecision, "m_NumericPrecision");
      this.m_NumericPrecision.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
      this.m_NumericPrecision.Name = "m_NumericPrecision";
      this.m_NumericPrecision.ValueChanged += new System.EventHandler(this.OnPrecisonValueChanged);
      // 
      // m_NumericDefault
      // 
      resources.ApplyResources(this.m_NumericDefault, "m_NumericDefault");
      this.m_NumericDefault.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
      this.m_NumericDefault.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
      this.m_NumericDefault.Name = "m_NumericDefault";
      this.m_NumericDefault.ValueChanged += new System.EventHandler(this.OnDefaultValidated);
      this.m_NumericDefault.Validated += new System.EventHandler(this.OnDefaultValidated);
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // NumericControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.m_NumericDefault);
      this.Controls.Add(this.m_NumericPrecision);
      this.Controls.Add(this.m_NumericMaxValue);
      this.Controls.Add(this.m_NumericMinValue);
      this.Controls.Add(this.m_LabelNumericDefault);
      this.Controls.Add(this.m_LabelUnit);
      this.Controls.Add(this.m_LabelPrecision);
      this.Controls.Add(this.m_LabelMax);
      this.Controls.Add(this.m_TextBoxUnit);
      this.Controls.Add(this.m_LabelMin);
      this.Name = "NumericControl";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericMinValue)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericMaxValue)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericPrecision)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericDefault)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label m_LabelNumericDefault;
    private System.Windows.Forms.Label m_LabelPrecision;
    private System.Windows.Forms.Label m_LabelUnit;
    private System.Windows.Forms.TextBox m_TextBoxUnit;
    private System.Windows.Forms.Label m_LabelMin;
    private System.Windows.Forms.Label m_LabelMax;
    private System.Windows.Forms.NumericUpDown m_NumericMinValue;
    private System.Windows.Forms.NumericUpDown m_NumericMaxValue;
    private System.Windows.Forms.NumericUpDown m_NumericPrecision;
    private System.Windows.Forms.NumericUpDown m_NumericDefault;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
  }
}
