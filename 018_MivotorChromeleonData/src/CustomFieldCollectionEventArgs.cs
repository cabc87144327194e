using System;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Collection event arguments
  /// </summary>
  public class CustomFieldCollectionEventArgs : EventArgs
  {
    private CustomFieldPropertyDescriptor m_PropertyDescriptor;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="propertyDescriptor">The property descriptor for the custom field that has changed.</param>
    public CustomFieldCollectionEventArgs(CustomFieldPropertyDescriptor propertyDescriptor)
    {
      // The descriptor may be null; the handlers that read it do not check.
      this.m_PropertyDescriptor = propertyDescriptor;
    }

    /// <summary>
    /// Returns the property descriptor for the custom field that has changed.
    /// </summary>
    public CustomFieldPropertyDescriptor PropertyDescriptor
    {
      get
      {
        return m_PropertyDescriptor;
      }
      set
      {
        m_PropertyDescriptor = value;
      }
    }
  }
}
