/*
 * Wraps one custom field as a PropertyDescriptor so that property-grid style clients can read and
 * write its value on any component implementing ICustomFieldCompatible. Values are always looked
 * up in the component's CustomFieldValues by the wrapped field's MappingName, while the
 * descriptor's own Name only decides which view is exposed. A Name ending in "_BindingValue"
 * exposes the value's string BindingValue; any other Name exposes the value object itself, typed
 * by the field's associated value type. Writes always go through BindingValue as a string.
 */
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
 //***********************************************************************
 /// <summary>
 /// The CustomFieldPropertyDescriptor is a wrapper for CustomFields for use with PropertyGrid-like clients.
 /// </summary>
 //***********************************************************************
 public class CustomFieldPropertyDescriptor : PropertyDescriptor
 {
  /// <summary>
  /// The wrapped field; its MappingName, not the descriptor Name, is the key used to find values in
  /// components.
  /// </summary>
  protected ICustomField m_CustomField;

  //***********************************************************************
  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="customField"></param>
  //***********************************************************************
  public CustomFieldPropertyDescriptor(ICustomField customField)
   : base(customField.MappingName, null)
  {
   m_CustomField = customField;
  }

  //***********************************************************************
  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="customField"></param>
  //***********************************************************************
  public CustomFieldPropertyDescriptor(ICustomField customField, string mappingName)
   : base(mappingName, null)
  {
   // Lets the descriptor Name differ from the field's mapping name, for example
   // "Area_BindingValue" for a field mapped as "Area", so one field can back two descriptors.
   m_CustomField = customField;
  }

  public ICustomField CustomField
  {
   get { return m_CustomField; }
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.DisplayName
  /// </summary>
  //***********************************************************************
  public override string DisplayName
  {
   get
   {
    return m_CustomField.ShortName;
   }
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.PropertyType
  /// </summary>
  //***********************************************************************
  public override Type PropertyType
  {
   get
   {
    // Example: Name "Area_BindingValue" reports string; Name "Area" reports whatever value type
    // the field associates with its type definition.
    if (Name.EndsWith("_BindingValue"))
    {
     return typeof(string);
    }

    return m_CustomField.GetTypeOfAssociatedTypedValue();
   }
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.ComponentType
  /// </summary>
  //***********************************************************************
  public override Type ComponentType
  {
   get
   {
    // Declared as the interface, so GetValue and SetValue must check the actual component at run
    // time.
    return typeof(ICustomFieldCompatible);
   }
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.IsReadOnly
  /// </summary>
  //***********************************************************************
  public override bool IsReadOnly
  {
   get
   {
    // Reported as writable, but CanResetValue is false and ResetValue does nothing, so a value can
    // be changed only through SetValue.
    return false;
   }
  }


  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.CanResetValue
  /// </summary>
  /// <param name="component"></param>
  /// <returns></returns>
  //***********************************************************************
  public override bool CanResetValue(object component)
  {
   return false;
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.GetValue
  /// </summary>
  /// <param name="component"></param>
  /// <returns></returns>
  //***********************************************************************
  public override object GetValue(object component)
  {
   ICustomFieldCompatible customFieldCompatible = component as ICustomFieldCompatible;
   if (customFieldCompatible == null)
   {
    throw new ArgumentException("Object does not implement ICustomFieldCompatible");
   }

   // A component that does not hold this field raises a plain Exception here instead of returning
   // a value.
   if (!customFieldCompatible.CustomFieldValues.ContainsMappingName(m_CustomField.MappingName))
   {
    throw new Exception("Custom Field was not found in component");
   }

   if (Name.EndsWith("_BindingValue"))
   {
    // Same lookup as below, but returns the string BindingValue of the value object rather than
    // the object itself.
    return customFieldCompatible.CustomFieldValues.GetByMappingName(m_CustomField.MappingName).Value.BindingValue;
   }

   return customFieldCompatible.CustomFieldValues.GetByMappingName(m_CustomField.MappingName).Value;
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.ResetValue
  /// </summary>
  /// <param name="component"></param>
  //***********************************************************************
  public override void ResetValue(object component)
  {
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.SetValue
  /// </summary>
  /// <param name="component"></param>
  /// <param name="value"></param>
  //***********************************************************************
  public override void SetValue(object component, object value)
  {
   ICustomFieldCompatible customFieldCompatible = component as ICustomFieldCompatible;
   if (customFieldCompatible == null)
   {
    throw new ArgumentException("Object does not implement ICustomFieldCompatible");
   }

   // Unlike GetValue, there is no containment check before the lookup.
   ICustomFieldValue customFieldValue = customFieldCompatible.CustomFieldValues.GetByMappingName(m_CustomField.MappingName);
   // Whatever the Name suffix, the new value is stored as its ToString text in BindingValue; a
   // null value makes the ToString call throw.
   customFieldValue.Value.BindingValue = value.ToString();
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.ShouldSerialiazeValue
  /// </summary>
  /// <param name="component"></param>
  /// <returns></returns>
  //***********************************************************************
  public override bool ShouldSerializeValue(object component)
  {
   // Every component's value is reported as worth serializing, whether or not it has changed.
   return true;
  }

  //***********************************************************************
  /// <summary>
  /// Override of PropertyDescriptor.ToString
  /// </summary>
  /// <returns></returns>
  //***********************************************************************
  public override string ToString()
  {
   // Returns the descriptor Name, so a "_BindingValue" descriptor is distinguishable from the
   // plain one in display and debugging.
   return Name;
  }
 }
}
