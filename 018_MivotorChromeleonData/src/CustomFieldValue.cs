using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
 /// <summary>
 /// The value of one custom field in an item. The value object is of the type the field's
 /// type definition names (see ICustomField.GetTypeOfAssociatedTypedValue); changes of the value
 /// are raised as PropertyChanged of this object.
 /// </summary>
 public class CustomFieldValue : ICustomFieldValue
 {
  public const string PropertyValue = "Value";
  public const string PropertyCustomField = "CustomField";

  private ICustomField m_CustomField;
  private IValue m_Value;

  /// <summary>
  /// Creates a value of a copy of the field's type, holding its default.
  /// </summary>
  public CustomFieldValue(ICustomField customField)
   : this(customField, (IValue)Activator.CreateInstance(customField.GetTypeOfAssociatedTypedValue(), customField.TypeDefinition.Clone()))
  {
  }

  private CustomFieldValue(ICustomField customField, IValue value)
  {
   m_CustomField = customField;
   m_Value = value;
   var notifying = m_Value as INotifyPropertyChanged;
   if (notifying != null)
    notifying.PropertyChanged += OnValueChanged;
  }

  public event PropertyChangedEventHandler PropertyChanged;

  public IValue Value
  {
   get { return m_Value; }
  }

  /// <summary>
  /// The field this value belongs to; set when the owner's field definition is replaced.
  /// </summary>
  public ICustomField CustomField
  {
   get { return m_CustomField; }
   set
   {
    if (m_CustomField == value)
     return;
    m_CustomField = value;
    OnPropertyChanged(PropertyCustomField);
   }
  }

  /// <summary>
  /// Clones the field together with the value, so the copy shares neither with this one.
  /// </summary>
  public object Clone()
  {
   var field = (ICustomField)m_CustomField.Clone();
   var cloneable = m_Value as ICloneable;
   return new CustomFieldValue(field, cloneable != null ? (IValue)cloneable.Clone() : m_Value);
  }

  private void OnValueChanged(object sender, PropertyChangedEventArgs e)
  {
   OnPropertyChanged(PropertyValue);
  }

  private void OnPropertyChanged(string propertyName)
  {
   var handler = PropertyChanged;
   if (handler != null)
    handler(this, new PropertyChangedEventArgs(propertyName));
  }
 }
}
