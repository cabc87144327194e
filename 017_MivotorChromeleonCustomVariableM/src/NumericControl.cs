using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.CustomVariableManager.Properties;

namespace Mivotor.Chromeleon.CustomVariableManager
{
  /// <summary>
  /// UI control for configuring NumericControl
  /// </summary>
  internal partial class NumericControl : BaseTypeControl, ITypeControl
  {
    /// <summary>
    /// Mirrors the designer defaults (minimum 0, maximum 200, no decimal places), so the type and
    /// the fields agree before UpdateControls is ever called.
    /// </summary>
    TypeNumeric m_TypeNumeric = new TypeNumeric(new Range<double>(0, 200), 0, 0, string.Empty);

    /// <summary>
    /// Returns associated custom type.
    /// </summary>
    /// <returns>associated custom type</returns>
    public IType GetCustomType()
    {
      return m_TypeNumeric;
    }

    /// <summary>
    /// Cleared while UpdateUIControls writes into the fields, so their change events do not write
    /// half-loaded values back into the type.
    /// </summary>
    bool m_HandleControlEvents = true;

    /// <summary>
    /// Sets required fields on constructions.
    /// </summary>
    public NumericControl()
    {
      InitializeComponent();
      AllowEditing = true;
    }

    /// <summary>
    /// Set limits for the custom type.
    /// </summary>
    internal FieldLimits Limits { get; set; }

    /// <summary>
    /// Updates custom type properties.
    /// </summary>
    /// <param name="type">custom type to display</param>
    public void UpdateControls(IType type)
    {
      var numeric = type as TypeNumeric;
      if (numeric != null)
      {
        m_TypeNumeric = numeric;
        // Any other type is ignored, and the current type and fields are left as they are.
        UpdateUIControls();
      }
    }

    /// <summary>
    /// Updates all user interface controls.
    /// </summary>
    private void UpdateUIControls()
    {
      m_HandleControlEvents = false;
      if (m_TypeNumeric.Range != null)
      {
        try
        {
          // Convert.ToDecimal throws for doubles outside the decimal range. If the maximum
          // overflows, the minimum is skipped as well; if only the minimum overflows, the new
          // maximum stays.
          m_NumericMaxValue.Value = Convert.ToDecimal(m_TypeNumeric.Range.Maximum);
          m_NumericMinValue.Value = Convert.ToDecimal(m_TypeNumeric.Range.Minimum);
        }
        catch (OverflowException)
        {
          Console.WriteLine("Overflow in double-to-decimal conversion.");
        }
      }

      // An empty text stands for "no default". IsDefaultValueValid tests this text, not Value.
      m_NumericDefault.Text = m_TypeNumeric.Default.HasValue ? m_TypeNumeric.Default.ToString() : string.Empty;
      m_NumericPrecision.Value = m_TypeNumeric.Digits;
      m_TextBoxUnit.Text = m_TypeNumeric.DefaultUnit;
      m_HandleControlEvents = true;

      ValidateInputs();
    }

    /// <summary>
    /// Validates user input.
    /// </summary>
    /// <returns>True if all the user supplied data is valid, false otherwise.</returns>
    public bool ValidateInputs()
    {
      // Uses & rather than && so all three checks run and each sets or clears its own error icon.
      return IsDefaultValueValid() & IsMinMaxValueValid(m_NumericMinValue) & IsMinMaxValueValid(m_NumericMaxValue);
    }

    /// <summary>
    /// Validates whether the default numeric value is within the allowed min/max range.
    /// </summary>
    /// <returns>True if it is within range, false otherwise</returns>
    private bool IsDefaultValueValid()
    {
      if (!m_TypeNumeric.AllowNullValue && string.IsNullOrEmpty(m_NumericDefault.Text))
      {
        m_ErrorProvider.SetError(m_NumericDefault, Resources.EmptyValuesAllowedError);
        return false;
      }

      // double.Parse() would fail here even if the value would be represented as double
      double defValue = Convert.ToDouble(m_NumericDefault.Value);
      double maxValue = Convert.ToDouble(m_NumericMaxValue.Value);
      double minValue = Convert.ToDouble(m_NumericMinValue.Value);
      // An empty default is only reached when nulls are allowed, and it skips the range check.
      if (!string.IsNullOrEmpty(m_NumericDefault.Text))
      {
        // With range 0..200, a default of 250 or -1 is flagged.
        if (defValue < minValue || defValue > maxValue)
        {
          m_ErrorProvider.SetError(m_NumericDefault, Resources.DefaultEntryValueOutOfRange);
          return false;
        }
      }

      m_ErrorProvider.SetError(m_NumericDefault, string.Empty);
      return true;
    }

    /// <summary>
    /// Validates whether the entered value for minimum and maximum are valid. Fields are 
    /// considered invalid when the maximum value is smaller than the minimum value.
    /// </summary>
    /// <param name="ctrl">control to which error will be attached</param>
    /// <returns>True if it is valid, false otherwise</returns>
    private bool IsMinMaxValueValid(Control ctrl)
    {
      // ValueChanged event gets triggered when the value is not within the allowed limit, so get from the control
      // double.Parse() would fail here even if the value would be represented as double
      double maxValue = Convert.ToDouble(m_NumericMaxValue.Value);
      double minValue = Convert.ToDouble(m_NumericMinValue.Value);

      var error = string.Empty;
      if (maxValue < minValue)
      {
        error = ctrl == m_NumericMaxValue ? Resources.MaximumValueOutOfRangeError : Resources.MinimumValueOutOfRangeError;
      }

      // if limits are defined, the numeric range has to be in between
      if (Limits != null)
      {
        // The custom range must enclose the limits. With limits -10..100, a minimum of 0 or a
        // maximum of 50 is rejected. This message replaces the min/max order error.
        if ((ctrl == m_NumericMinValue && minValue > Limits.Minimum) ||
          (ctrl == m_NumericMaxValue && maxValue < Limits.Maximum))
        {
          error = string.Format(Resources.CustomNumericOutOfRange, Limits.Minimum, Limits.Maximum);
        }
      }
      m_ErrorProvider.SetError(ctrl, error);

      // return true if there was no error condition
      return string.IsNullOrEmpty(error);
    }

    /// <summary>
    /// Set the default value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnDefaultValidated(object sender, EventArgs e)
    {
      if (!m_HandleControlEvents)
      {
        return;
      }

      if (IsDefaultValueValid())
      {
        m_TypeNumeric.Default = string.IsNullOrEmpty(m_NumericDefault.Text)
          ? null
          : Convert.ToDouble(m_NumericDefault.Value);
        m_TypeChangedEventManager.RaiseEvent(this);
      }

      // update on notifying any change in control
      m_ControlModifiedEventManager.RaiseEvent(this);
    }

    /// <summary>
    /// Sets the minimum and maximum values.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnMinMaxValidated(object sender, EventArgs e)
    {
      if (!m_HandleControlEvents)
      {
        return;
      }

      var ctrl = sender as Control;
      // Only the sending field is checked here, so the icon on the other field keeps its earlier
      // state.
      if (ctrl != null && IsMinMaxValueValid(ctrl))
      {
        var range = new Range<double>(Convert.ToDouble(m_NumericMinValue.Value),
                                      Convert.ToDouble(m_NumericMaxValue.Value));
        // Builds the new type and applies it to the existing instance rather than replacing the
        // field, so GetCustomType keeps returning the same object.
        var numeric = new TypeNumeric(range, m_TypeNumeric.Default, m_TypeNumeric.Digits,
                                      m_TypeNumeric.DefaultUnit, m_TypeNumeric.DiscreteValues,
                                      m_TypeNumeric.AllowNullValue, m_TypeNumeric.IsValueReadOnly);
        m_TypeNumeric.Update(numeric);
        m_TypeChangedEventManager.RaiseEvent(this);
      }

      // update on notifying any change in control
      m_ControlModifiedEventManager.RaiseEvent(this);
    }

    /// <summary>
    /// Sets the numeric unit.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnUnitValidated(object sender, EventArgs e)
    {
      if (!m_HandleControlEvents)
      {
        return;
      }

      // Runs on every keystroke and again on leaving the field. The unit is not checked.
      m_TypeNumeric.DefaultUnit = m_TextBoxUnit.Text;
      m_TypeChangedEventManager.RaiseEvent(this);

      // update on notifying any change in control
      m_ControlModifiedEventManager.RaiseEvent(this);
    }

    /// <summary>
    /// Sets the precision.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnPrecisonValueChanged(object sender, EventArgs e)
    {
      // decimal to int conversion without exception
      int digits = Convert.ToInt32(m_NumericPrecision.Value);

      // Runs even while events are suppressed, so loaded values show with the stored number of
      // decimals.
      m_NumericMaxValue.DecimalPlaces = digits;
      m_NumericMinValue.DecimalPlaces = digits;
      m_NumericDefault.DecimalPlaces = digits;

      m_TypeNumeric.Digits = digits;

      // The type-changed event is raised only outside loading. Control-modified is raised in both
      // cases.
      if (m_HandleControlEvents)
      {
        m_TypeChangedEventManager.RaiseEvent(this);
      }

      // update on notifying any change in control
      m_ControlModifiedEventManager.RaiseEvent(this);
    }
  }
}
