using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.CustomVariableManager.Properties;

namespace Mivotor.Chromeleon.CustomVariableManager
{
  /// <summary>
  /// UI control for configuring Text custom data type.
  /// </summary>
  internal partial class TextControl : BaseTypeControl, ITypeControl
  {
    /// <summary>
    /// The static length is set before any instance exists, so declaring it below this field still
    /// yields 255, which matches the designer maximum and default.
    /// </summary>
    TypeString m_TypeString = new TypeString(s_MaximumTextLength, string.Empty);
    private static readonly int s_MaximumTextLength = 255;

    /// <summary>
    /// Returns associated custom type.
    /// </summary>
    /// <returns></returns>
    public IType GetCustomType()
    {
      return m_TypeString;
    }

    /// <summary>
    /// Sets required fields on constructions.
    /// </summary>
    public TextControl()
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
      var text = type as TypeString;
      if (text != null)
      {
        m_TypeString = text;
        UpdateUIControls();
      }
    }

    /// <summary>
    /// Updates all user interface controls.
    /// </summary>
    private void UpdateUIControls()
    {
      // Without a suppression flag, these assignments fire the change handlers, which validate and
      // may write back and raise events. A MaxLength outside 0..255 makes the Value setter throw.
      m_MaximumLength.Value = m_TypeString.MaxLength;
      m_DefaultText.Text = m_TypeString.Default;
      ValidateInputs();
    }

    /// <summary>
    /// Validates user input.
    /// </summary>
    /// <returns>True if all the user supplied data is valid, false otherwise.</returns>
    public bool ValidateInputs()
    {
      if (string.IsNullOrEmpty(m_DefaultText.Text))
      {
        // An empty default passes only when both null and empty values are allowed.
        if (!m_TypeString.AllowNullValue || !m_TypeString.AllowEmptyString)
        {
          m_ErrorProvider.SetError(m_DefaultText, Resources.EmptyValuesAllowedError);
          return false;
        }
      }
      // With a maximum of 10, a 12-character default is flagged.
      if (m_DefaultText.Text.Length > m_MaximumLength.Value)
      {
        m_ErrorProvider.SetError(m_DefaultText, string.Format(Resources.MaximumLengthValidationMessageFormat, m_MaximumLength.Value));
        return false;
      }

      // Check clear previous errors
      m_ErrorProvider.SetError(m_DefaultText, string.Empty);

      // Check against data type limits
      if (Limits != null && m_MaximumLength.Value < Limits.MaxLength)
      {
        // The maximum length must be at least the limit. With a limit of 100, a maximum of 50 is
        // rejected.
        m_ErrorProvider.SetError(m_MaximumLength, string.Format(Resources.CustomTextLongerThanMaximum, Limits.MaxLength));
        return false;
      }
      // cleared check error
      m_ErrorProvider.SetError(m_MaximumLength, string.Empty);
      return true;
    }

    #region Event Handlers

    // Change event for max length numeric control.
    private void OnMaxLengthValueChanged(object sender, System.EventArgs e)
    {
      if (ValidateInputs())
      {
        // The field holds whole numbers from 0 to 255, so this conversion keeps the value
        // unchanged.
        m_TypeString.MaxLength = decimal.ToInt32(m_MaximumLength.Value);
        m_TypeChangedEventManager.RaiseEvent(this);
      }

      // update on notifying any change in control
      m_ControlModifiedEventManager.RaiseEvent(this);
    }

    // Change event for default text editbox.
    private void OnDefaultValueChanged(object sender, System.EventArgs e)
    {
      if (ValidateInputs())
      {
        m_TypeString.Default = m_DefaultText.Text;
        m_TypeChangedEventManager.RaiseEvent(this);
      }

      // update on notifying any change in control
      m_ControlModifiedEventManager.RaiseEvent(this);
    }

    #endregion
  }
}
