using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
 /// <summary>
 /// The custom field values of an item, keyed by the mapping name of their field. A change of
 /// any value held is raised as CustomFieldValueChanged with the value as sender.
 /// </summary>
 public partial class CustomFieldValueCollection : KeyedCollection<string, ICustomFieldValue>, ICustomFieldValueCollection
 {
  public event PropertyChangedEventHandler CustomFieldValueChanged;

  public ICustomFieldValue GetByMappingName(string mappingName)
  {
   return Contains(mappingName) ? this[mappingName] : null;
  }

  public ICustomFieldValue GetByShortName(string shortName)
  {
   return this.FirstOrDefault(value => value.CustomField.ShortName == shortName);
  }

  public bool TryGetByShortName(string shortName, out ICustomFieldValue value)
  {
   value = GetByShortName(shortName);
   return value != null;
  }

  public bool ContainsMappingName(string mappingName)
  {
   return Contains(mappingName);
  }

  public bool ContainsShortName(string shortName)
  {
   return GetByShortName(shortName) != null;
  }

  /// <summary>
  /// Returns the values sorted by the short name of their field (digit runs by number).
  /// </summary>
  public IEnumerable<ICustomFieldValue> GetSortedLevels()
  {
   return this.OrderBy(value => value.CustomField.ShortName, Comparer<string>.Create((x, y) => x.NaturalCompare(y)));
  }

  protected override string GetKeyForItem(ICustomFieldValue item)
  {
   return item.CustomField.MappingName;
  }

  protected override void InsertItem(int index, ICustomFieldValue item)
  {
   // A value of a field already held takes the place of the old one.
   if (Contains(GetKeyForItem(item)))
   {
    SetItem(IndexOf(this[GetKeyForItem(item)]), item);
    return;
   }
   base.InsertItem(index, item);
   item.PropertyChanged += OnValueChanged;
  }

  protected override void SetItem(int index, ICustomFieldValue item)
  {
   this[index].PropertyChanged -= OnValueChanged;
   base.SetItem(index, item);
   item.PropertyChanged += OnValueChanged;
  }

  protected override void RemoveItem(int index)
  {
   this[index].PropertyChanged -= OnValueChanged;
   base.RemoveItem(index);
  }

  protected override void ClearItems()
  {
   foreach (var item in this)
    item.PropertyChanged -= OnValueChanged;
   base.ClearItems();
  }

  private void OnValueChanged(object sender, PropertyChangedEventArgs e)
  {
   var handler = CustomFieldValueChanged;
   if (handler != null)
    handler(sender, e);
  }
 }
}
