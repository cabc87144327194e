namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  partial class CalibrationLevelNameParameterEditorControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_UseCurrentInjectionRadioButton;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_UseIndexRadioButton;
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_IndexNumericUpDown;
    private Mivotor.Common.Controls.SeparatorLine m_HeaderSeparator;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod.CalibrationLevelNameParameterEditorControl));
        this.m_UseCurrentInjectionRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
        this.m_UseIndexRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
        this.m_IndexNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
        this.m_HeaderSeparator = new Mivotor.Common.Controls.SeparatorLine();
        ((System.ComponentModel.ISupportInitialize)(this.m_UseCurrentInjectionRadioButton)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_UseIndexRadioButton)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_IndexNumericUpDown)).BeginInit();
        this.SuspendLayout();
        // 
        // m_UseCurrentInjectionRadioButton
        // 
        resources.ApplyResources(this.m_UseCurrentInjectionRadioButton, "m_UseCurrentInjectionRadioButton");
        this.m_UseCurrentInjectionRadioButton.Name = "m_UseCurrentInjectionRadioButton";
        this.m_UseCurrentInjectionRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
        this.m_UseCurrentInjectionRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
        this.m_UseCurrentInjectionRadioButton.ThemesEnabled = false;
        // 
        // m_UseIndexRadioButton
        // 
        resources.ApplyResources(this.m_UseIndexRadioButton, "m_UseIndexRadioButton");
        this.m_UseIndexRadioButton.Name = "m_UseIndexRadioButton";
        this.m_UseIndexRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
        this.m_UseIndexRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
        this.m_UseIndexRadioButton.ThemesEnabled = false;
        // 
        // m_IndexNumericUpDown
        // 
        this.m_IndexNumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
        resources.ApplyResources(this.m_IndexNumericUpDown, "m_IndexNumericUpDown");
        this.m_IndexNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
        this.m_IndexNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.m_IndexNumericUpDown.Name = "m_IndexNumericUpDown";
        this.m_IndexNumericUpDown.ThemesEnabled = true;
        this.m_IndexNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.m_IndexNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Outlook;
        // 
        // m_HeaderSeparator
        // 
        resources.ApplyResources(this.m_HeaderSeparator, "m_HeaderSeparator");
        this.m_HeaderSeparator.BackColor = System.Drawing.Color.Transparent;
        this.m_HeaderSeparator.Image = null;
        this.m_HeaderSeparator.LineColor = System.Drawing.Color.LightGray;
        this.m_HeaderSeparator.Name = "m_HeaderSeparator";
        this.m_HeaderSeparator.TabStop = false;
        // 
        // CalibrationLevelNameParameterEditorControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_HeaderSeparator);
        this.Controls.Add(this.m_IndexNumericUpDown);
        this.Controls.Add(this.m_UseIndexRadioButton);
        this.Controls.Add(this.m_UseCurrentInjectionRadioButton);
        this.Name = "CalibrationLevelNameParameterEditorControl";
        ((System.ComponentModel.ISupportInitialize)(this.m_UseCurrentInjectionRadioButton)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_UseIndexRadioButton)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_IndexNumericUpDown)).EndInit();
        this.ResumeLayout(false);
        }

    #endregion
  }
}
