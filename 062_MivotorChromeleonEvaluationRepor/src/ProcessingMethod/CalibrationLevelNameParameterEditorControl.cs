namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
  using System;
  using System.Windows.Forms;
  using Mivotor.Common.ReportFormula.Editor;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
  using Syncfusion.Windows.Forms.Tools;
  using Mivotor.Common.Controls;

  /// <summary>
  /// Parameters for the calibration level name variable.
  /// </summary>
  internal partial class CalibrationLevelNameParameterEditorControl : BaseParameterEditorControl
  {
    /// <summary>
    /// Initializes a new instance of the CalibrationLevelNameParameterEditorControl class.
    /// </summary>
    public CalibrationLevelNameParameterEditorControl()
    {
      InitializeComponent();

      //-- Event hook-up
      m_UseCurrentInjectionRadioButton.CheckChanged += new EventHandler(OnParameterChanged);
      m_UseIndexRadioButton.CheckChanged += new EventHandler(OnParameterChanged);
      m_IndexNumericUpDown.ValueChanged += new EventHandler(OnParameterChanged);
    }

    #region Methods

    /// <summary>
    /// Fills the controls with data stored in the parameter container, possibly the default values.
    /// </summary>
    /// <param name="iparameters">The parameter container to fill from.</param>
    protected override void FillControls(IParameterContainer iparameters)
    {
      CalibrationLevelNameParameters parameters = (CalibrationLevelNameParameters)iparameters;

      // Index 0 stands for "current injection"; any other value is an explicit calibration level
      // index.
      bool currentInjection = parameters.Index == 0;
      m_UseCurrentInjectionRadioButton.Checked = currentInjection;
      m_UseIndexRadioButton.Checked = !currentInjection;

      // Turning off validation on the radio buttons lets the user switch mode even while the
      // numeric box holds a value that would fail validation.
      m_UseCurrentInjectionRadioButton.CausesValidation = false;
      m_UseIndexRadioButton.CausesValidation = false;

      m_IndexNumericUpDown.Enabled = !currentInjection;
      // The up-down box has a minimum of 1, so an index of 0 is never written into it; it keeps
      // its last value and is simply disabled.
      if (parameters.Index != 0)
      {
        m_IndexNumericUpDown.SafeSetValue(parameters.Index);
      }
    }

    /// <summary>
    /// Gets the values from the controls and writes it to the parameter container.
    /// </summary>
    /// <param name="iparameters">The parameter container to write to.</param>
    protected override void GetValues(IParameterContainer iparameters)
    {
      CalibrationLevelNameParameters parameters = (CalibrationLevelNameParameters)iparameters;

      if (m_UseIndexRadioButton.Checked)
      {
        // The displayed value is read rather than Value, so text typed but not yet committed is
        // used; the box limits it to 1..10000.
        parameters.Index = (int)m_IndexNumericUpDown.GetDisplayedValue();
      }
      else
      {
        // Writing 0 selects the current injection and hides the parameter, since 0 is its default.
        parameters.Index = 0;
      }
    }

    #endregion

    #region Methods (UI events)

    /// <summary>
    /// Releases the unmanaged resources used by the control and its child controls and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion
  }
}
