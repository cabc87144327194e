using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Serialization;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
 /// <summary>
 /// Serialized members are the base field data plus ValueItemTypeName; backup writes that name, but
 /// comparison leaves it out, so two fields differing only in value item type compare equal yet
 /// hash differently.
 /// </summary>
 [CmDataContract]
 public class CustomField: Field, ICustomField
 {
  //set of constant properties.  These constant properties are used for serialization.
  public const string PropertyTypeDefinition = "TypeDefinition";
  public const string PropertyValueItemType = "ValueItemType";

  //members
  //When changing any member variables, _must_ also update Clone() and ReadFrom().
  private Type m_ValueItemType;

  //***********************************************************************
  /// <summary>
  /// Constructor
  /// </summary>
  //***********************************************************************
  private CustomField()
  {
  }

  //***********************************************************************
  /// <summary>
  /// Constructor
  /// </summary>
  /// <exception cref="System.ArgumentException">System.ArgumentException is thrown when either the <b>mappingName</b>
  /// or the <b>shortName</b> contain Chromeleon reserved words or have a length of zero.</exception>
  /// <exception cref="ArgumentNullException">Thrown when <paramref name="mappingName"/> or <paramref name="shortName"/>
  /// argument is null.</exception>
  /// <exception cref="ArgumentException">Thrown when <paramref name="mappingName"/> or <paramref name="shortName"/>
  /// argument has zero length.</exception>
  //***********************************************************************
  public CustomField(string mappingName, string shortName, string longName, IType typeDefinition)
    : this(mappingName, shortName, longName, typeDefinition, null)
  {
  }

  //***********************************************************************
  /// <summary>
  /// Constructor
  /// </summary>
  /// <exception cref="System.ArgumentException">System.ArgumentException is thrown when either the <b>mappingName</b>
  /// or the <b>name</b> contain Chromeleon reserved words or have a length of zero.</exception>
  /// <exception cref="ArgumentNullException">Thrown when <paramref name="mappingName"/> or <paramref name="shortName"/>
  /// argument is null.</exception>
  /// <exception cref="ArgumentException">Thrown when <paramref name="mappingName"/> or <paramref name="shortName"/>
  /// argument has zero length.</exception>
  //***********************************************************************
  public CustomField(string mappingName, string shortName, string longName, IType typeDefinition, Type valueItemType)
    : base(mappingName, shortName, longName, typeDefinition)
  {
   // The field is assigned directly, bypassing the ValueItemType setter, so a type that implements
   // neither IDataItem nor ISimpleItem is accepted here without an exception.
   m_ValueItemType = valueItemType;
   // The type check runs after the base constructor, so a null or unsupported type definition is
   // rejected only once the base has already validated and stored the names.
   if (!CheckType(typeDefinition))
   {
    throw new ArgumentException("Given type is not available in custom fields");
   }
  }

  //***********************************************************************
  /// <summary>
  /// Copy constructor of an existing CustomField.
  /// </summary>
  //***********************************************************************
  protected CustomField(CustomField other)
    : base(other)
  {
   // Only the Type reference is copied; the base copy constructor handles names and type
   // definitions.
   m_ValueItemType = other.m_ValueItemType;
  }

  //***********************************************************************
  /// <summary>
  /// Rename an existing custom field
  /// </summary>
  /// <exception cref="ArgumentNullException">Thrown when <paramref name="shortName"/> or <paramref name="longName"/>
  /// argument is null.</exception>
  /// <exception cref="ArgumentException">Thrown when <paramref name="shortName"/>
  /// argument has zero length.</exception>
  //***********************************************************************
  public void Rename(string shortName, string longName)
  {
   ShortName = shortName;
   LongName = longName;
  }


  //***********************************************************************
  /// <summary>
  /// Returns the type for the custom field
  /// </summary>
  //***********************************************************************
  public IType TypeDefinition
  {
   // Relies on the collection holding at least one entry; First() throws InvalidOperationException
   // on an empty collection.
   get
   {
    // The Type can never legitimately change so it is coded as a readonly
    // property. There should always be only one element defined (enforced by
    // constructors.
    return this.TypeDefinitionCollection.Values.First();
   }
  }


  //***********************************************************************
  /// <summary>
  /// Returns a list of all available type definitions
  /// </summary>
  /// <returns></returns>
  //***********************************************************************
  public IList<IType> GetAvailableTypes()
  {
   // A new list with fresh type instances is built on every call, so callers may modify the result
   // without affecting other fields.
   IList<IType> types = new List<IType>();
   types.Add(new TypeNumeric());
   types.Add(new TypeString());
   types.Add(new TypeDateTime());
   return types;
  }


  //***********************************************************************
  /// <summary>
  /// Returns the Type of the value that is associated with the typed custom field.
  /// </summary>
  //***********************************************************************
  public Type GetTypeOfAssociatedTypedValue()
  {
   // The order of checks matters only if one type implements several of these interfaces; the
   // first match wins.
   IType type = this.TypeDefinitionCollection.Values.First();
   if (type is ITypeNumeric)
   {
    return typeof(NumericValue);
   }
   else if (type is ITypeString)
   {
    return typeof(StringValue);
   }
   else if (type is ITypeDateTime)
   {
    return typeof(DateTimeValue);
   }
   else
   {
    // Unreachable for instances built by the public constructors, which reject other types, but
    // reachable for instances created through the private constructor during loading.
    return null;
   }
  }

  //***********************************************************************
  /// <summary>
  /// Returns the interface type of the item which will be the source for values for this custom field.
  /// </summary>
  //***********************************************************************
  public Type ValueItemType
  {
   get
   {
    return m_ValueItemType;
   }
   set
   {
    // A custom field must tie itself to either a data item interface or a simple item interface.
    if (value != null &&
        value.GetInterface(typeof(IDataItem).Name) == null &&
        value.GetInterface(typeof(ISimpleItem).Name) == null)
    {
     // Interfaces are looked up by simple name only, so a same-named interface from another
     // namespace would also pass this check.
     throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemType, value.Name));
    }

    m_ValueItemType = value;
   }
  }

  //***********************************************************************
  /// <summary>
  /// Override Of Field.Clone
  /// </summary>
  /// <returns></returns>
  //***********************************************************************
  public override object Clone()
  {
   return new CustomField(this);
  }

  //***********************************************************************
  /// <summary>
  /// Override Of ICmSerializable.ReadFrom
  /// </summary>
  /// <param name="source"></param>
  //***********************************************************************
  public override void ReadFrom(ICmSerializationSource source)
  {
   base.ReadFrom(source);
   // Goes through the ValueItemTypeName setter, so the stored string must parse as an ItemTypeId
   // name and map to a known type, or reading fails.
   ValueItemTypeName = source.ReadKnownObject<string>("ValueItemTypeName", true);
  }

  //***********************************************************************
  /// <summary>
  /// Override of Field.WriteForBackup
  /// </summary>
  /// <param name="target"></param>
  //***********************************************************************
  protected override void WriteForBackup(ICmSerializationTarget target)
  {
   base.WriteForBackup(target);
   // Written as an enum name rather than a Type, so the saved data does not depend on
   // assembly-qualified type names.
   target.WriteString("ValueItemTypeName", ValueItemTypeName);
  }

  //***********************************************************************
  /// <summary>
  /// Override of Field.WriteForComparison
  /// </summary>
  /// <param name="target"></param>
  //***********************************************************************
  protected override void WriteForComparison(ICmSerializationTarget target)
  {
   // When comparing custom fields, do not compare the ValueItemTypeName.
   // So, compare only the base field properties.
   base.WriteForComparison(target);
  }

  //***********************************************************************
  /// <summary>
  /// Override of Field.AddToHash
  /// </summary>
  /// <param name="writer">Hash writer</param>
  //***********************************************************************
  public override void AddToHash(IHashWriter writer)
  {
   // Include the short name and the long name in the hash.

   base.AddToHash(writer);

   // Names are hashed in addition to whatever the base writes, and ValueItemTypeName is hashed
   // too, even though comparison ignores it.
   writer.WriteString(ShortName);
   writer.WriteString(LongName);
   //type object id
   writer.WriteString(ValueItemTypeName);
  }

  /// <summary>
  /// Maps between the interface Type and its ItemTypeId through ItemTypeCollection.KnownTypes; a
  /// null type maps to ItemTypeId.Invalid and back.
  /// </summary>
  private ItemTypeId ValueItemTypeId
  {
   get
   {
    if (ValueItemType == null)
    {
     return ItemTypeId.Invalid;
    }
    // Throws if ValueItemType is not registered in KnownTypes.
    return ItemTypeCollection.KnownTypes[ValueItemType].ItemTypeId;
   }
   set
   {
    if (value == ItemTypeId.Invalid)
    {
     ValueItemType = null;
    }
    else
    {
     // The result still passes through the ValueItemType setter validation.
     ValueItemType = ItemTypeCollection.KnownTypes[value].InterfaceType;
    }
   }
  }

  //***********************************************************************
  /// <summary>
  /// UI Schema required property
  /// </summary>
  //***********************************************************************
  private string ValueItemTypeName
  {
   get
   {
    return ValueItemTypeId.ToString();
   }
   set
   {
    // Enum.Parse is case-sensitive here and throws on null or an unknown name.
    ValueItemTypeId = (ItemTypeId)Enum.Parse(typeof(ItemTypeId), value);
   }
  }

  /// <summary>
  /// Only numeric, string and date-time types are allowed; a null type fails all three checks and
  /// returns false.
  /// </summary>
  private bool CheckType(IType type)
  {
   if (type is ITypeNumeric || type is ITypeString || type is ITypeDateTime)
   {
    return true;
   }
   else
   {
    // Right now we do not support other types.
    return false;
   }
  }
 }
}
