using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
  //***********************************************************************
  /// <summary>
  /// Help class that manages CustomField(Value) updates. Unless operating inside
  /// the client side edit framework.
  /// </summary>
  //***********************************************************************
  public abstract class CustomFieldsAndValuesHelperBase
  {
    //***********************************************************************
    /// <summary>
    /// <see ref="CustomFieldAddedHandler"/>
    /// </summary>
    //***********************************************************************
    abstract protected void CustomFieldAddedHandler(object sender, EventArgs e);

    //***********************************************************************
    /// <summary>
    /// <see ref="CustomFieldRemovedHandler"/>
    /// </summary>
    //***********************************************************************
    abstract protected void CustomFieldRemovedHandler(object sender, EventArgs e);
    
    //***********************************************************************
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="fields"></param>
    //***********************************************************************
    protected CustomFieldsAndValuesHelperBase(ICustomFieldCollection fields)
    {
      if (fields == null)
      {
        throw new ArgumentNullException("fields");
      }

      Fields = fields;
    }

    protected ICustomFieldCollection Fields
    {
      get;
      set;
    }

    /// <summary>
    /// Handlers must be unregistered with UnregisterHandlers, or the collection keeps this helper
    /// alive.
    /// </summary>
    protected void RegisterHandlers()
    {
      Fields.CustomFieldAdded += new EventHandler(CustomFieldAddedHandler);
      Fields.CustomFieldRemoved += new EventHandler(CustomFieldRemovedHandler);
    }

    protected void UnregisterHandlers()
    {
      Fields.CustomFieldAdded -= new EventHandler(CustomFieldAddedHandler);
      Fields.CustomFieldRemoved -= new EventHandler(CustomFieldRemovedHandler);
    }
  }

  /// <summary>
  /// Registers itself at construction and keeps every child of the parent in step with the field
  /// set.
  /// </summary>
  public class CustomFieldsAndValuesHelper : CustomFieldsAndValuesHelperBase
  {
    //***********************************************************************
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="fields"></param>
    //***********************************************************************
    public CustomFieldsAndValuesHelper(ICustomFieldCollection fields, IParentItem parentItem)
      : base(fields)
    {
      if (parentItem == null)
      {
        throw new ArgumentNullException("parentItem");
      }

      ParentItem = parentItem;
      RegisterHandlers();
    }

    private IParentItem ParentItem
    {
      get;
      set;
    }

    //***********************************************************************
    /// <summary>
    /// Handles the event where a custom field has been added to the dictionary.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    //***********************************************************************
    protected override void CustomFieldAddedHandler(object sender, EventArgs e)
    {
      // A non-CustomFieldCollectionEventArgs argument makes args null and throws on the next line.
      CustomFieldCollectionEventArgs args = e as CustomFieldCollectionEventArgs;

      ICustomField customField = args.PropertyDescriptor.CustomField;

      //We need to add the custom field value to all of the items below.
      foreach (IDataItem child in ParentItem.Children)
      {
        if (child is ICustomFieldCompatible)
        {
          // The cast assumes a concrete CustomFieldValueCollection; any other implementation
          // yields null and Add throws.
          CustomFieldValueCollection collection = (child as ICustomFieldCompatible).CustomFieldValues as CustomFieldValueCollection;
          // A child whose data is loaded only now already holds a value of the field (its data
          // takes the fields of its parent); the new value replaces it.
          collection.Add(new CustomFieldValue(customField));
          (child as DataItem).SetChanged();
        }
      }
    }

    //***********************************************************************
    /// <summary>
    /// Handles the event where a custom field has been removed from the dictionary.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    //***********************************************************************
    protected override void CustomFieldRemovedHandler(object sender, EventArgs e)
    {
      CustomFieldCollectionEventArgs args = e as CustomFieldCollectionEventArgs;

      ICustomField customField = args.PropertyDescriptor.CustomField;
      // The value of type is read but never used; the TypeDefinition getter still throws if the
      // field has no type definitions.
      IType type = customField.TypeDefinition;

      //We need to remove the custom field value from all of the items below.
      foreach (IDataItem child in ParentItem.Children)
      {
        if (child is ICustomFieldCompatible)
        {
          CustomFieldValueCollection collection = (child as ICustomFieldCompatible).CustomFieldValues as CustomFieldValueCollection;
          // The result of Remove is ignored, yet the child is marked changed even when nothing was
          // removed.
          collection.Remove(customField.MappingName);
          (child as DataItem).SetChanged();
        }
      }
    }
  }
}
