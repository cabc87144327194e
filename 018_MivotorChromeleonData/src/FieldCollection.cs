using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.PropertyFields;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
 /// <summary>
 /// Known types resolve through GetKnownTypes, which lists only Field.
 /// </summary>
 [CmDataContract(KnownTypes = "GetKnownTypes")]
 public class FieldCollection : KeyedCollection<string, IField>, IFieldCollection
 {
  public const string ItemName = "Field";
  public const string CollectionName = "FieldCollection";

  //***********************************************************************
  /// <summary>
  /// Constructor
  /// </summary>
  //***********************************************************************
  public FieldCollection()
  { }

  //***********************************************************************
  /// <summary>
  /// Copy Constructor
  /// </summary>
  /// <param name="other">The object to copy.</param>
  //***********************************************************************
  internal FieldCollection(FieldCollection other)
  {
   // Casting to Field means the copy constructor throws InvalidCastException if the collection
   // holds an IField that is not a Field.
   foreach (Field field in other)
   {
    Field cloned = field.Clone() as Field;
    // Add if not already there. Necessary because empty fields have the same mapping name.    
    if (!this.Contains(cloned))
    {
     // Add goes through InsertItem, which subscribes to the clone's PropertyChanged and raises
     // CollectionChanged once per field.
     this.Add(cloned);
    }
   }
  }

  //***********************************************************************
  /// <summary>
  /// Returns the mapping name for the field passed in.
  /// </summary>
  /// <param name="item"></param>
  /// <returns></returns>
  //***********************************************************************
  protected override string GetKeyForItem(IField item)
  {
   // Mapping names are the dictionary keys, so they must be unique and must not change while the
   // field is in the collection.
   return item.MappingName;
  }

  // A list of all the types that can be included in a collection.
  // Each type needs to be added here.
  static List<Type> m_KnownTypeList = new List<Type>()
   {
    typeof (Field),
   };

  //***********************************************************************
  /// <summary>
  /// Override so we can sign up for events.
  /// </summary>
  /// <param name="index"></param>
  /// <param name="item"></param>
  //***********************************************************************
  protected override void InsertItem(int index, IField item)
  {
   // Contains(item) checks by item, while the base class rejects duplicate keys separately; both
   // paths throw ArgumentException.
   if (this.Contains(item))
   {
    throw new ArgumentException("Collection already contains item");
   }

   // Subscribing before the base insert means that if the base throws on a duplicate key, the
   // handler stays attached to the rejected item.
   item.PropertyChanged += new PropertyChangedEventHandler(FieldPropertyChanged);
   base.InsertItem(index, item);
   OnCollectionChanged();
  }

  //***********************************************************************
  /// <summary>
  /// Override so we can remove any event subscriptions.
  /// </summary>
  /// <param name="index"></param>
  //***********************************************************************
  protected override void RemoveItem(int index)
  {
   // The bounds check only guards unsubscription; base.RemoveItem still throws for an out-of-range
   // index.
   if ((index >= 0) && (index < this.Count))
   {
    IField item = this[index];
    if (item != null)
    {
     // Unsubscribing with a new delegate works because delegate equality compares target and
     // method.
     item.PropertyChanged -= new PropertyChangedEventHandler(FieldPropertyChanged);
    }
   }

   base.RemoveItem(index);
   OnCollectionChanged();
  }

  //***********************************************************************
  // The interface per se does not define CollectionChanged events.
  // However, our implementations of the interface do and hence we
  // want to reflect this in our implementations. Fortunately, it is
  // a lot easier to do C# event wiring using the EventHandler infrastructure than new delegates.
  //***********************************************************************
  public event EventHandler CollectionChanged;
  private void OnCollectionChanged()
  {
   // For thread safety and for avoidance of race conditions copy to temp
   // then do the null check and raise event
   EventHandler eventCopy = CollectionChanged;
   if (eventCopy != null)
   {
    eventCopy(this, new EventArgs());
   }
  }

  //***********************************************************************
  /// <summary>
  /// An event handler that gets called when a field in the collection is changed.
  /// In response to that the collection informs its observers of the fact that it changed.
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  //***********************************************************************
  private void FieldPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
   OnCollectionChanged();
  }

  //***********************************************************************
  /// <summary>
  /// Update type definition information for all fields contained
  /// in this field collection from all of the fields contained
  /// in another field collection.
  /// </summary>
  /// <param name="other">The field collection providing the updated information.</param>
  //***********************************************************************
  public void UpdateTypeInformation(IFieldCollection other)
  {
   // Only fields present in both collections are updated, matched by mapping name and then by
   // type-definition key; types not implementing IUpdatableType are skipped.
   foreach (IField field in this)
   {
    if (other.Contains(field.MappingName))
    {
     IField otherField = other[field.MappingName];
     foreach (KeyValuePair<string, IType> typeDef in field.TypeDefinitionCollection)
     {
      if (otherField.TypeDefinitionCollection.ContainsKey(typeDef.Key))
      {
       IType updateType = otherField.TypeDefinitionCollection[typeDef.Key];
       IUpdatableType toUpdate = typeDef.Value as IUpdatableType;
       if (toUpdate != null)
       {
        toUpdate.Update(updateType);
       }
      }
     }
    }
   }
  }

  //***********************************************************************
  /// <summary>
  /// Property name comparison used as basis for GetBy... methods.
  /// Could be overridden in derived classes if case-insensitive or
  /// culture-sensitive comparison is desired.
  /// </summary>
  /// <param name="name1">One name</param>
  /// <param name="name2">Another name</param>
  /// <returns>Returns true if names are equal; false otherwise.</returns>
  //***********************************************************************
  public virtual bool NamesAreEqual(string name1, string name2)
  {
   // Two nulls count as equal; the comparison is ordinal and case-sensitive.
   if (name1 == null)
   {
    if (name2 == null)
    {
     return true;
    }
    else
    {
     return false;
    }
   }
   else
   {
    return name1.Equals(name2);
   }
  }

  //***********************************************************************
  /// <summary>
  /// Get the field by the shortname
  /// </summary>
  /// <param name="shortName">the name to look up</param>
  /// <returns></returns>
  //***********************************************************************
  public IField GetByShortName(string shortName)
  {
   // Linear scan returning the first match, so duplicate short names resolve to whichever field
   // comes earlier.
   foreach (IField field in Items)
   {
    if (NamesAreEqual(field.ShortName, shortName))
    {
     return field;
    }        
   }
   return null;
  }

  //***********************************************************************
  /// <summary>
  /// Get the field by the longName
  /// </summary>
  /// <param name="longName">the name to look up</param>
  /// <returns></returns>
  //***********************************************************************
  public IField GetByLongName(string longName)
  {
   foreach (IField field in Items)
   {
    if (NamesAreEqual(field.LongName,longName))
    {
     return field;
    }
   }
   return null;
  }

  //***********************************************************************
  /// <summary>
  /// Complement (i.e. not replace, just add missing ones) type information of the collection
  /// with the information contained in the other collection.
  /// 
  /// Adding = inserting new field mapping names, replacing = inserting existing field mapping name
  /// </summary>
  /// <param name="other">The collection providing the type definitions.</param>
  /// <param name="clone">Should new field be inserted in a clone of the original or as a reference copy</param>
  //***********************************************************************
  public void AddComplementaryTypeInformation(IFieldCollection other, bool clone = true)
  {
   if (other != null)
   {
    // Except also removes duplicates within other itself, so repeated mapping names are inserted
    // only once.
    IEnumerable<IField> missingFields = other.Except(this, new FieldMappingNameEqualityComparer());
    foreach (IField missingField in missingFields)
    {
     // If clone is false, the same field instance is shared between both collections and its
     // events feed both.
     IField toInsert = clone ? missingField.Clone() as IField : missingField;
     Add(toInsert);
    }
   }
  }

  //***********************************************************************
  /// <summary>
  /// Known types of the collection
  /// </summary>
  /// <returns></returns>
  //***********************************************************************
  private static IEnumerable<Type> GetKnownTypes()
  {
   return m_KnownTypeList;
  }

  //---------------------------------------------------------------------
  // ICmSerializable Interface
  //---------------------------------------------------------------------

  //***********************************************************************
  /// <summary>
  /// Implementation of ICmSerializable interface for reading.
  /// </summary>
  //***********************************************************************
  public void ReadFrom(ICmSerializationSource source)
  {
   //read collection items
   IEnumerable<ICmSerializationSource> sources = source.SubSources;

   foreach (ICmSerializationSource src in sources)
   {
    if (src.Name == "Item")
    {
     // Add goes through InsertItem, which subscribes to PropertyChanged, checks the mapping name
     // and raises CollectionChanged.
     IField item = src.ReadKnownObject<IField>(string.Empty, true);
     Add(item);
    }
   }
  }

  //***********************************************************************
  /// <summary>
  /// Implementation of ICmSerializable interface for writing.
  /// </summary>
  //***********************************************************************
  public void WriteTo(ICmSerializationTarget target)
  {
   // The mere presence of the condition selects comparison output; its value is ignored.
   if (target.Conditions.GetDefinedValue("SerializeForComparisonCondition") != null)
   {
    WriteForComparison(target);
   }
   else
   {
    WriteForBackup(target);
   }
  }

  private void WriteForBackup(ICmSerializationTarget target)
  {
   //write collection items
   foreach (IField item in Items)
   {
    target.AddSubTarget("Item").WriteObject(string.Empty, item);
   }
  }

  private void WriteForComparison(ICmSerializationTarget target)
  {
   foreach (IField item in Items)
   {
    ICmSerializationTarget itemTarget = target.AddSubTarget("Item");
    //Set the name for the item explicitly for backward compatibility
    itemTarget.WriteString("Name", "Field(local)");
    itemTarget.WriteObject(string.Empty, item);
   }
  }

  /// <summary>
  /// Compares the collection of fields
  /// </summary>
  /// <param name="fieldCollectionA"></param>
  /// <param name="fieldCollectionB"></param>
  /// <returns></returns>
  public static bool CompareFieldCollection(IFieldCollection fieldCollectionA, IFieldCollection fieldCollectionB)
  {
   if (fieldCollectionA == null)
   {
    throw new ArgumentNullException("fieldCollectionA");
   }
   if (fieldCollectionB == null)
   {
    throw new ArgumentNullException("fieldCollectionB");
   }

   // Equal counts are required because the loop below stops when the shorter enumerator ends.
   if (fieldCollectionA.Count != fieldCollectionB.Count)
   {
    return false;
   }

   // The comparison depends on order: equal fields in a different order make the collections
   // unequal.
   IEnumerator<IField> enumeratorA = fieldCollectionA.GetEnumerator();
   IEnumerator<IField> enumeratorB = fieldCollectionB.GetEnumerator();
   //check the fields one by one
   while (enumeratorA.MoveNext() && enumeratorB.MoveNext())
   {
    IField fieldA = enumeratorA.Current;
    IField fieldB = enumeratorB.Current;
    if (!Field.CompareField(fieldA, fieldB))
    {
     return false;
    }
   }
   return true;
  }

  //***********************************************************************
  /// <summary>
  /// Return a collection that is distinguished by the names of the fields compared with another field collection
  /// </summary>
  /// <param name="fields"></param>
  /// <param name="originalFields"></param>
  /// <param name="classicFields"></param>
  /// <returns></returns>
  //***********************************************************************
  public static IFieldCollection GetCollectionForHash(IFieldCollection fields, IFieldCollection originalFields, ISet<string> classicFields)
  {
   FieldCollection privateFields = new FieldCollection();
   foreach (IField field in fields)
   {
    // classicFields must not be null; a null set throws NullReferenceException here.
    if (classicFields.Contains(field.MappingName))  // always include "classic" fields in hash
    {
     privateFields.Add(field);
    }
    else if (!originalFields.Contains(field.MappingName) || !field.Equals(originalFields[field.MappingName]))
    {
     privateFields.Add(field);
    }
   }
   return privateFields;
  }

  //***********************************************************************
  /// <summary>
  /// Clone
  /// </summary>
  /// <returns></returns>
  //***********************************************************************
  public virtual object Clone()
  {
   return new FieldCollection(this);
  }

  public void AddToHash(IHashWriter writer)
  {
   // Each element is written with its mapping name as key.
   writer.WriteElements(this, GetKeyForItem);
  }

  //***********************************************************************
  /// <summary>
  /// Checks whether a field with the given mapping name is contained.
  /// </summary>
  /// <param name="mappingName"></param>
  /// <returns></returns>
  //***********************************************************************
  bool IFieldCollection.Contains(string mappingName)
  {
   // Explicit implementations expose the key-based base members through IFieldCollection.
   return base.Contains(mappingName);
  }

  bool IFieldCollection.Remove(string mappingName)
  {
   return base.Remove(mappingName);
  }
  IField IFieldCollection.this[string mappingName]
  {
   get
   {
    return base[mappingName];
   }
  }
 }
}
