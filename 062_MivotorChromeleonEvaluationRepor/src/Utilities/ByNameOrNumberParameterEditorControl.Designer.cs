namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
  partial class ByNameOrNumberParameterEditorControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ByNameOrNumberParameterEditorControl));
      this.byNumberRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.byNameRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.numberNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
      this.nameComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
      ((System.ComponentModel.ISupportInitialize)(this.byNumberRadioButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.byNameRadioButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numberNumericUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nameComboBox)).BeginInit();
      this.SuspendLayout();
      // 
      // byNumberRadioButton
      // 
      resources.ApplyResources(this.byNumberRadioButton, "byNumberRadioButton");
      this.byNumberRadioButton.Name = "byNumberRadioButton";
      this.byNumberRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.byNumberRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
      this.byNumberRadioButton.ThemesEnabled = false;
      // 
      // byNameRadioButton
      // 
      resources.ApplyResources(this.byNameRadioButton, "byNameRadioButton");
      this.byNameRadioButton.Name = "byNameRadioButton";
      this.byNameRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.byNameRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
      this.byNameRadioButton.ThemesEnabled = false;
      // 
      // numberNumericUpDown
      // 
      this.numberNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.numberNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
      this.numberNumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      resources.ApplyResources(this.numberNumericUpDown, "numberNumericUpDown");
      this.numberNumericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
      this.numberNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numberNumericUpDown.Name = "numberNumericUpDown";
      this.numberNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numberNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
      this.numberNumericUpDown.ValueChanged += new System.EventHandler(this.numberNumericUpDown_ValueChanged);
      this.numberNumericUpDown.Click += new System.EventHandler(this.numberNumericUpDown_Click);
      // 
      // nameComboBox
      // 
      resources.ApplyResources(this.nameComboBox, "nameComboBox");
      this.nameComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.nameComboBox.Name = "nameComboBox";
      this.nameComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.nameComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
      this.nameComboBox.Click += new System.EventHandler(this.nameComboBox_Click);
      this.nameComboBox.TextChanged += new System.EventHandler(this.nameComboBox_TextChanged);
      // 
      // separatorLine
      // 
      resources.ApplyResources(this.separatorLine, "separatorLine");
      this.separatorLine.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine.Image = null;
      this.separatorLine.LineColor = System.Drawing.Color.LightGray;
      this.separatorLine.Name = "separatorLine";
      this.separatorLine.TabStop = false;
      // 
      // ByNameOrNumberParameterEditorControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.separatorLine);
      this.Controls.Add(this.nameComboBox);
      this.Controls.Add(this.numberNumericUpDown);
      this.Controls.Add(this.byNameRadioButton);
      this.Controls.Add(this.byNumberRadioButton);
      this.Name = "ByNameOrNumberParameterEditorControl";
      ((System.ComponentModel.ISupportInitialize)(this.byNumberRadioButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.byNameRadioButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numberNumericUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nameComboBox)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv byNumberRadioButton;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv byNameRadioButton;
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numberNumericUpDown;
    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv nameComboBox;
    private Mivotor.Common.Controls.SeparatorLine separatorLine;

  }
}
