namespace Mivotor.Chromeleon.CustomVariableManager
{
  partial class TextControl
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextControl));
      this.m_LabelTextDefault = new System.Windows.Forms.Label();
      this.m_TextLabelMax = new System.Windows.Forms.Label();
      this.m_MaximumLength = new System.Windows.Forms.NumericUpDown();
      this.m_DefaultText = new System.Windows.Forms.TextBox();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.m_MaximumLength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // m_LabelTextDefault
      // 
      resources.ApplyResources(this.m_LabelTextDefault, "m_LabelTextDefault");
      this.m_LabelTextDefault.Name = "m_LabelTextDefault";
      // 
      // m_TextLabelMax
      // 
      resources.ApplyResources(this.m_TextLabelMax, "m_TextLabelMax");
      this.m_TextLabelMax.Name = "m_TextLabelMax";
      // 
      // m_MaximumLength
      // 
      resources.ApplyResources(this.m_MaximumLength, "m_MaximumLength");
      this.m_MaximumLength.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
      this.m_MaximumLength.Name = "m_MaximumLength";
      this.m_MaximumLength.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
      this.m_MaximumLength.ValueChanged += new System.EventHandler(this.OnMaxLengthValueChanged);
      // 
      // m_DefaultText
      // 
      resources.ApplyResources(this.m_DefaultText, "m_DefaultText");
      this.m_DefaultText.Name = "m_DefaultText";
      this.m_DefaultText.TextChanged += new System.EventHandler(this.OnDefaultValueChanged);
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // TextControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.m_LabelTextDefault);
      this.Controls.Add(this.m_TextLabelMax);
      this.Controls.Add(this.m_MaximumLength);
      this.Controls.Add(this.m_DefaultText);
      this.Name = "TextControl";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.m_MaximumLength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label m_LabelTextDefault;
    private System.Windows.Forms.Label m_TextLabelMax;
    private System.Windows.Forms.NumericUpDown m_MaximumLength;
    private System.Windows.Forms.TextBox m_DefaultText;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
  }
}
