using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide
{
  /// <summary>
  /// This control edits a the <see cref="Mivotor.Chromeleon.Evaluation.ReportCategories.Peptide.IsotopeIndexParameter"/> <see cref="IParameterContainer"/>.
  /// </summary>
  public class IsotopeIndexParameterEditorControl : BaseParameterEditorControl
  {
    private System.ComponentModel.IContainer components;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_IsotopeCombinedIndexRadioButton;
    private SeparatorLine m_HeaderSeparator;
    private AutoSelectNumericUpDownExt m_IndexNumericUpDown;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_IsotopeIndexRadioButton;

    public IsotopeIndexParameterEditorControl()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // All three handlers share OnParameterChanged, so toggling either radio button or changing
      // the number reports an edit; the subscriptions come after InitializeComponent so designer
      // setup raises no change.
      m_IsotopeCombinedIndexRadioButton.CheckChanged += OnParameterChanged;
      m_IsotopeIndexRadioButton.CheckChanged += OnParameterChanged;
      m_IndexNumericUpDown.ValueChanged += OnParameterChanged;
    }

    #region BaseParameterEditorControl overrides

    /// <summary>
    /// Fills the control's UI from the values contained in the passed <paramref name="parameters"/>. This method
    /// must be implemented in derived classes.
    /// </summary>
    /// <param name="parameters"><see cref="IParameterContainer"/> containing all values to fill the control's UI with.</param>
    protected override void FillControls(IParameterContainer parameters)
    {
      // The cast throws InvalidCastException if a container of another type is passed; this editor
      // only handles IsotopeIndexParameter.
      IsotopeIndexParameter inParser = (IsotopeIndexParameter) parameters;
      m_IsotopeCombinedIndexRadioButton.Checked = inParser.UseCombinedIndex;

      // Both radio buttons are set explicitly from the one flag, so exactly one is checked after
      // filling.
      m_IsotopeIndexRadioButton.Checked = !inParser.UseCombinedIndex;
      // The index box is only editable when a numbered isotope is chosen.
      m_IndexNumericUpDown.Enabled = !inParser.UseCombinedIndex;
      // The stored index may lie outside the box range of 1 to 1000, so it goes through
      // SafeSetValue rather than a direct assignment.
      ParameterEditorControlUtilities.SafeSetValue(m_IndexNumericUpDown, inParser.Index);
    }

    /// <summary>
    /// Starts a setValues operation. The values contained in the <see cref="IParameterContainer"/> object in <paramref name="parameters"/> are
    /// set on the task the user is currently editing, or may be created from the values entered in the
    /// parameter editor by the user.
    /// </summary>
    /// <param name="parameters"><see cref="IParameterContainer"/> in which to store the values given by the user.</param>
    protected override void GetValues(IParameterContainer parameters)
    {
      IsotopeIndexParameter inParser = (IsotopeIndexParameter) parameters;
      inParser.UseCombinedIndex = m_IsotopeCombinedIndexRadioButton.Checked;
      // Keeps the index box enabled state in step with the radio choice each time values are read
      // back.
      m_IndexNumericUpDown.Enabled = !inParser.UseCombinedIndex;
      // With the combined choice the stored Index is left untouched, so a previously chosen number
      // survives switching back.
      if (!inParser.UseCombinedIndex)
      {
        // The box is limited to whole values from 1 to 1000, so the cast to int does not lose
        // range.
        inParser.Index = (int) m_IndexNumericUpDown.Value;
      }
    }

    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if (disposing)
      {        
        if (components != null) 
        {
          components.Dispose();
        }

      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary>
    /// This method is required for Windows Forms designer support.
    /// Do not change the method contents inside the source code editor. The Forms designer might
    /// not be able to load this method if it was changed manually.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsotopeIndexParameterEditorControl));
      m_IsotopeCombinedIndexRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      m_HeaderSeparator = new Mivotor.Common.Controls.SeparatorLine();
      m_IndexNumericUpDown = new Mivotor.Common.Controls.AutoSelectNumericUpDownExt();
      m_IsotopeIndexRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      ((System.ComponentModel.ISupportInitialize)(this.m_IsotopeCombinedIndexRadioButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_IndexNumericUpDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_IsotopeIndexRadioButton)).BeginInit();
      this.SuspendLayout();
      // 
      // m_IsotopeCombinedIndexRadioButton
      // 
      this.m_IsotopeCombinedIndexRadioButton.AutoHeight = true;
      resources.ApplyResources(this.m_IsotopeCombinedIndexRadioButton, "m_IsotopeCombinedIndexRadioButton");
      this.m_IsotopeCombinedIndexRadioButton.MetroColor = System.Drawing.Color.Empty;
      this.m_IsotopeCombinedIndexRadioButton.Name = "m_IsotopeCombinedIndexRadioButton";
      this.m_IsotopeCombinedIndexRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_IsotopeCombinedIndexRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
      this.m_IsotopeCombinedIndexRadioButton.ThemesEnabled = false;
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
      // m_IndexNumericUpDown
      // 
      this.m_IndexNumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			resources.ApplyResources(this.m_IndexNumericUpDown, "m_IndexNumericUpDown");
      this.m_IndexNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.m_IndexNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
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
      this.m_IndexNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
      // 
      // m_IsotopeIndexRadioButton
      // 
      this.m_IsotopeIndexRadioButton.AutoHeight = true;
      resources.ApplyResources(this.m_IsotopeIndexRadioButton, "m_IsotopeIndexRadioButton");
      this.m_IsotopeIndexRadioButton.MetroColor = System.Drawing.Color.Empty;
      this.m_IsotopeIndexRadioButton.Name = "m_IsotopeIndexRadioButton";
      this.m_IsotopeIndexRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_IsotopeIndexRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
      this.m_IsotopeIndexRadioButton.ThemesEnabled = false;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_IsotopeCombinedIndexRadioButton);
      this.Controls.Add(this.m_HeaderSeparator);
      this.Controls.Add(this.m_IndexNumericUpDown);
      this.Controls.Add(this.m_IsotopeIndexRadioButton);
      this.Name = "IsotopeIndexParameterEditorControl";
      ((System.ComponentModel.ISupportInitialize)(this.m_IsotopeCombinedIndexRadioButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_IndexNumericUpDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_IsotopeIndexRadioButton)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

  }

}
