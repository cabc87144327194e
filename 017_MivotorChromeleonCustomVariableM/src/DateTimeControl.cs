/*
 * Edits a date/time type's default value through a date picker. UpdateControls accepts only a
 * TypeDateTime, keeps it and loads its default into the picker. Picker changes run one handler
 * that validates, writes the default back and raises events; GetCustomType returns the held
 * object.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.CustomVariableManager.Properties;

namespace Mivotor.Chromeleon.CustomVariableManager
{
  internal partial class DateTimeControl : BaseTypeControl, ITypeControl 
  {
    private TypeDateTime m_TypeDateTime = new TypeDateTime();

    public DateTimeControl()
    {
      InitializeComponent();
      
      AllowEditing = true;
      // Under en-US this shows values like "4/26/2012 3:05:07 PM".
      m_DateTimeDefaultValue.CustomFormat = 
        string.Format(CultureInfo.CurrentCulture, "{0} {1}",  
        CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
        CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
      m_DateTimeDefaultValue.Format = DateTimePickerFormat.Custom;
      m_DateTimeDefaultValue.Value = DateTime.Now;
    }

    public void UpdateControls( IType type )
    {
      var typeDateTime = type as TypeDateTime;
      // Other IType kinds are ignored, leaving the held object and picker unchanged.
      if( typeDateTime != null )
      {
        this.m_TypeDateTime = typeDateTime;

        UpdateUIControls();
      }
    }

    private void UpdateUIControls()
    {
      if( m_TypeDateTime.Default.HasValue )
      {
        m_DateTimeDefaultValue.Value = m_TypeDateTime.Default.Value;
      }
      else
      {
        m_DateTimeDefaultValue.IsNullDate = true;
      }

      ValidateInputs();
    }

    public bool ValidateInputs()
    {
      if( !m_TypeDateTime.AllowNullValue && m_DateTimeDefaultValue.IsNullDate )
      {
        m_ErrorProvider.SetError( m_DateTimeDefaultValue, Resources.EmptyValuesAllowedError );
        return false;
      }

      m_ErrorProvider.SetError( m_DateTimeDefaultValue, string.Empty );
      return true;
    }

    private void OnDateTimeValidated(object sender, EventArgs e)
    {
      if (this.ValidateInputs())
      {
        // Resetting first makes an empty picker store null instead of keeping the old date.
        m_TypeDateTime.Default = null;
        if( !m_DateTimeDefaultValue.IsNullDate )
        {
          m_TypeDateTime.Default = m_DateTimeDefaultValue.Value;
        }

        m_TypeChangedEventManager.RaiseEvent(this);
      }
      // Raised even when validation fails; the type-changed event fires only on success.
      m_ControlModifiedEventManager.RaiseEvent(this);
    }

    public IType GetCustomType()
    {
      return m_TypeDateTime;
    }
  }
}
