using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
 /// <summary>
 /// User defined fields of a sequence, its injections or a data source. Each added, removed or
 /// renamed field is announced with the field's property descriptor, so that the owners keep their
 /// custom field values in step.
 /// </summary>
 [CmDataContract(KnownTypes = "GetKnownTypes")]
 public class CustomFieldCollection : FieldCollection, ICustomFieldCollection, ITypedList
 {
  private static readonly List<Type> s_KnownTypeList = new List<Type> { typeof(CustomField) };

  public CustomFieldCollection()
  {
  }

  /// <summary>
  /// Copy constructor: the fields are cloned.
  /// </summary>
  protected CustomFieldCollection(CustomFieldCollection other)
   : base(other)
  {
  }

  public event EventHandler CustomFieldAdded;
  public event EventHandler CustomFieldRemoved;
  public event EventHandler CustomFieldRenamed;

  /// <summary>
  /// The type the fields of this collection share; a plain collection has none.
  /// </summary>
  public virtual IType CommonType
  {
   get { return null; }
  }

  /// <summary>
  /// Adds a new field under a new unique mapping name.
  /// </summary>
  public virtual ICustomField Add(string shortName, string longName, IType type)
  {
   return Add(Guid.NewGuid().ToString(), shortName, longName, type);
  }

  /// <summary>
  /// Adds a new field under the given mapping name.
  /// </summary>
  public virtual ICustomField Add(string mappingName, string shortName, string longName, IType type)
  {
   CustomField field = new CustomField(mappingName, shortName, longName, type);
   Add(field);
   return field;
  }

  public virtual ParseResult Rename(ICustomField customField, string shortName, string longName)
  {
   if (customField == null)
   {
    throw new ArgumentNullException("customField");
   }

   string infoMessage;
   // A field may keep its own names.
   if (!NamesAreEqual(customField.ShortName, shortName) && IsShortNameUsed(shortName, out infoMessage))
   {
    return new ParseResult(ParseError.InvalidValue, infoMessage);
   }
   if (!NamesAreEqual(customField.LongName, longName) && IsLongNameUsed(longName, out infoMessage))
   {
    return new ParseResult(ParseError.InvalidValue, infoMessage);
   }

   ((CustomField)customField).Rename(shortName, longName);
   OnCustomFieldRenamed(this, new CustomFieldCollectionEventArgs(new CustomFieldPropertyDescriptor(customField)));
   return new ParseResult(ParseError.OK, string.Empty);
  }

  public virtual bool IsShortNameUsed(string shortName, out string infoMessage)
  {
   IField field = GetByShortName(shortName);
   if (field != null)
   {
    infoMessage = "The short name is already used by the custom field " + field.ShortName + "(" + field.LongName + ")";
    return true;
   }
   infoMessage = string.Empty;
   return false;
  }

  public virtual bool IsLongNameUsed(string longName, out string infoMessage)
  {
   IField field = GetByLongName(longName);
   if (field != null)
   {
    infoMessage = "The long name is already used by the custom field " + field.ShortName + "(" + field.LongName + ")";
    return true;
   }
   infoMessage = string.Empty;
   return false;
  }

  protected override void InsertItem(int index, IField item)
  {
   base.InsertItem(index, item);
   ICustomField customField = item as ICustomField;
   if (customField != null)
   {
    OnCustomFieldAdded(this, new CustomFieldCollectionEventArgs(new CustomFieldPropertyDescriptor(customField)));
   }
  }

  protected override void RemoveItem(int index)
  {
   ICustomField customField = (index >= 0 && index < Count) ? this[index] as ICustomField : null;
   base.RemoveItem(index);
   if (customField != null)
   {
    OnCustomFieldRemoved(this, new CustomFieldCollectionEventArgs(new CustomFieldPropertyDescriptor(customField)));
   }
  }

  protected virtual void OnCustomFieldAdded(object sender, CustomFieldCollectionEventArgs e)
  {
   EventHandler handler = CustomFieldAdded;
   if (handler != null)
   {
    handler(sender, e);
   }
  }

  protected virtual void OnCustomFieldRemoved(object sender, CustomFieldCollectionEventArgs e)
  {
   EventHandler handler = CustomFieldRemoved;
   if (handler != null)
   {
    handler(sender, e);
   }
  }

  protected virtual void OnCustomFieldRenamed(object sender, CustomFieldCollectionEventArgs e)
  {
   EventHandler handler = CustomFieldRenamed;
   if (handler != null)
   {
    handler(sender, e);
   }
  }

  public override object Clone()
  {
   return new CustomFieldCollection(this);
  }

  /// <summary>
  /// Three columns a field: the typed value under the mapping name, and the same value under the
  /// "_BindingValue" (text) and "_Value" names.
  /// </summary>
  public virtual PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
  {
   List<PropertyDescriptor> list = new List<PropertyDescriptor>();
   foreach (ICustomField field in Items.OfType<ICustomField>())
   {
    list.Add(new CustomFieldPropertyDescriptor(field));
    list.Add(new CustomFieldPropertyDescriptor(field, field.MappingName + "_BindingValue"));
    list.Add(new CustomFieldPropertyDescriptor(field, field.MappingName + "_Value"));
   }
   return new PropertyDescriptorCollection(list.ToArray());
  }

  public virtual string GetListName(PropertyDescriptor[] listAccessors)
  {
   return "CustomFieldCollection";
  }

  private static IEnumerable<Type> GetKnownTypes()
  {
   return s_KnownTypeList;
  }
 }
}
