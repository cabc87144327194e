using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Utilities;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Class used to manage a unique collection of ConcentrationLevels for CQMapping and Concentration Level Columns.
	/// It is only useful to the ProcessingMethod since the ConcentrationLevels are stored on a per injection basis only.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class ConcentrationLevelCollection : CustomFieldCollection, IConcentrationLevelCollection
	{
		/// <summary>
		/// Prefix used for concentration level MappingNames when they are auto created by the Add() method.
		/// </summary>
		public static readonly string LevelMappingNamePrefix = "LV";

		private IComponentList m_ParentList;

		private static List<Type> m_KnownTypeList;

		internal ConcentrationLevelCollection()
			: base()
		{
		}

		public ConcentrationLevelCollection(ComponentList parentList)
		{
			m_ParentList = parentList;
		}
		/// <summary>
		/// Copy constructor used for cloning
		/// </summary>
		/// <param name="other"></param>
		internal ConcentrationLevelCollection(ConcentrationLevelCollection other)
		{
			// The parent list must be set before ValueType and ToleranceType are read, because
			// both look it up and throw while it is null.
			this.m_ParentList = other.ParentList;
			// Cloned levels take their value and tolerance types from the parent list, not from
			// the source levels; only the three names are copied.
			ITypeNumeric valueType = this.ValueType;
			ITypeNumeric toleranceType = this.ToleranceType;

			foreach (Field levelField in other)
			{
				ConcentrationLevel field =
					new ConcentrationLevel(levelField.MappingName,
					levelField.ShortName,
					levelField.LongName,
					valueType,
					toleranceType);
				// Add goes through InsertItem, which rejects the item if ParentList is still null.
				this.Add(field);
			}
		}

		/// <summary>
		/// Concentration Level Collection can live in a ParentList that can have unsaved changes.
		/// </summary>
		public IComponentList ParentList { 
			get 
			{
				return this.m_ParentList;
			}
			internal set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}
				this.m_ParentList = value;
			}
		}

		/// <summary>
		/// Gets the common type.
		/// </summary>
		/// <value>The common type.</value>
		public override IType CommonType
		{
			get
			{
				if (this.m_ParentList == null)
				{
					throw new System.InvalidOperationException("m_ParentList is Null");
				}
				// The common value type is held on the parent list's "ConcentrationLevel" field,
				// so every level in the collection shares it.
				IField concentrationLevel = this.m_ParentList.FieldCollection["ConcentrationLevel"];
				IType commonType = concentrationLevel.TypeDefinitionCollection["ConcentrationLevelValue"];
				return commonType;
			}
		}

		/// <summary>
		/// Gets the Value's type of this collection.
		/// </summary>
		public ITypeNumeric ValueType
		{
			get 
			{
				IType commonType = this.CommonType;
				if (commonType == null)
				{
					throw new System.NullReferenceException("Concentration Level Value Type is Null");
				}
				ITypeNumeric valueTypeNumeric = commonType as ITypeNumeric;
				if (valueTypeNumeric == null)
				{
					throw new System.InvalidCastException("Concentration Level Value Type is not ITypeNumeric");
				}
				return valueTypeNumeric;
			}
		}
		/// <summary>
		/// Gets the concentration level tolerance's Type of this collection.
		/// </summary>
		public ITypeNumeric ToleranceType
		{
			get
			{
				if (this.m_ParentList == null)
				{
					throw new System.InvalidOperationException("m_ParentList is Null");
				}
				IField concentrationLevel = this.m_ParentList.FieldCollection["ConcentrationLevel"];
				IType commonType = concentrationLevel.TypeDefinitionCollection["ConcentrationLevelTolerance"];
				if (commonType == null)
				{
					throw new System.NullReferenceException("Concentration Level Tolerance Type is Null");
				}
				ITypeNumeric toleranceTypeNumeric = commonType as ITypeNumeric;
				if (toleranceTypeNumeric == null)
				{
					throw new System.InvalidCastException("Concentration Level Tolerance Type is not ITypeNumeric");
				}
				return toleranceTypeNumeric;
			}
		}

		/// <summary>
		/// Adds a new field to the collection.
		/// Short and Long name will be set to a incremented integer value.
		/// </summary>
		/// <returns>The newly created field</returns>
		public ICustomField Add()
		{
			// Automatic names are the lowest unused positive integer, for example "3" when "1",
			// "2" and "abc" already exist.
			string newName = this.CreateConcentrationLevelName();
			return this.Add(newName, newName);
		}
		/// <summary>
		/// Adds a new field to the collection.
		/// </summary>
		/// <param name="shortName">Short name of the new concentration level.</param>
		/// <param name="longName">Long name of the new concentration level.</param>
		/// <param name="valueTypeNumeric">This value is ignored for Concentration Level.</param>
		/// <returns>The newly created field</returns>
		public override ICustomField Add(string shortName, string longName, IType valueTypeNumeric)
		{
			// The type argument is dropped; the value type always comes from the parent list.
			return Add(shortName, longName);
		}
		/// <summary>
		/// Adds a new field to the collection.
		/// </summary>
		/// <param name="shortName">Short name of the new concentration level.</param>
		/// <param name="longName">Long name of the new concentration level.</param>
		/// <returns>The newly created field</returns>
		public ICustomField Add(string shortName, string longName)
		{
			// The mapping name is "LV" followed by 32 hex digits, so it stays unique even when the
			// short names repeat.
			string mappingName = LevelMappingNamePrefix + Guid.NewGuid().ToString("N");
			return Add(mappingName, shortName, longName);
		}

		/// <summary>
		/// Adds a new field to the collection.
		/// </summary>
		/// <param name="mappingName">Mapping name of the new concentration level.</param>
		/// <param name="shortName">Short name of the new concentration level.</param>
		/// <param name="longName">Long name of the new concentration level.</param>
		/// <returns>The newly created field</returns>
		public ICustomField Add(string mappingName, string shortName, string longName)
		{
			if (this.m_ParentList == null)
			{
				throw new System.InvalidOperationException("m_ParentList is Null");
			}

			ITypeNumeric valueTypeNumeric = this.ValueType;
			ICustomField result = this.Add(mappingName, shortName, longName, valueTypeNumeric);

			return result;
		}

		/// <summary>
		/// Adds a new field to the collection.
		/// </summary>
		/// <param name="mappingName">Mapping name of the new concentration level.</param>
		/// <param name="shortName">Short name of the new concentration level.</param>
		/// <param name="longName">Long name of the new concentration level.</param>
		/// <param name="valueTypeNumeric">This value is ignored for Concentration Level.</param>
		/// <returns>The newly created field</returns>
		public override ICustomField Add(string mappingName, string shortName, string longName, IType valueTypeNumeric)
		{
			if (valueTypeNumeric == null)
			{
				throw new ArgumentNullException(nameof(valueTypeNumeric));
			}

			ITypeNumeric typeValue = valueTypeNumeric as ITypeNumeric;

			if (typeValue == null)
			{
				throw new ArgumentException("Parameter " + nameof(valueTypeNumeric) + " is not " + nameof(ITypeNumeric));
			}
			// Every level gets the collection-wide tolerance type, and this read throws if the
			// parent list has none.
			ITypeNumeric typeTolerance = ToleranceType;
			ConcentrationLevel field = 
				new ConcentrationLevel(mappingName, shortName, longName, typeValue, typeTolerance);

			base.Add(field);
			return field;
		}
		/// <summary>
		/// Inserts a field item in the collection.
		/// </summary>
		/// <param name="index">Zero-based index at which item should be inserted.</param>
		/// <param name="item">Field to insert that must be based on <see cref="IField"/>.</param>
		protected override void InsertItem(int index, IField item)
		{
			// Every entry path, including base-class Add and Insert, lands here, so the collection
			// only ever holds numeric ConcentrationLevels with a parent list set.
			if (!(item is ConcentrationLevel))
			{
				throw new ArgumentException("Field must be a ConcentrationLevel.");
			}
			if (!((item as ConcentrationLevel).TypeDefinition is ITypeNumeric))
			{
				throw new ArgumentException("Type must be an ITypeNumeric.");
			}

			if (m_ParentList == null)
			{
				throw new InvalidOperationException();
			}
			base.InsertItem(index, item);
		}

		/// <summary>
		/// Renames the specified concentration level
		/// </summary>
		/// <param name="customField"></param>
		/// <param name="shortName"></param>
		/// <param name="longName"></param>
		/// <returns></returns>
		public override ParseResult Rename(ICustomField customField, string shortName, string longName)
		{
			string infoMessage;
			// The uniqueness check is skipped when the name is unchanged apart from case, so a
			// level can keep its own name or change only its casing.
			if (!ConcentrationLevel.NamesAreEqual(customField.ShortName, shortName)
				&& this.IsShortNameUsed(shortName, out infoMessage))
			{
				return new ParseResult(ParseError.InvalidValue, infoMessage);
			}
			if (!ConcentrationLevel.NamesAreEqual(customField.LongName, longName)
				&& this.IsLongNameUsed(longName, out infoMessage))
			{
				return new ParseResult(ParseError.InvalidValue, infoMessage);
			}
			ConcentrationLevel cField = customField as ConcentrationLevel;
			cField.Rename(shortName, longName);
			// The descriptor is looked up by mapping name, which Rename does not change, so the
			// lookup still succeeds after the new names are set.
			PropertyDescriptorCollection properties = GetItemProperties(null);
			ConcentrationLevelPropertyDescriptor pd = properties[cField.MappingName] as ConcentrationLevelPropertyDescriptor;
			if (pd == null)
			{
				throw new Exception("PropertyDescriptor was not found");
			}
			this.OnCustomFieldRenamed(this, new CustomFieldCollectionEventArgs(pd));
			return new ParseResult(ParseError.OK, string.Empty);
		}

		/// <summary>
		/// Returns this container's levels sorted by short name.
		/// </summary>
		/// <returns>All levels sorted by short name</returns>
		public IEnumerable<IField> GetSortedLevels()
		{
			// NaturalCompare sorts digit runs by their numeric value, so levels come out as "2"
			// before "10".
			IEnumerable<IField> results = this.OrderBy(item => item, Comparer<IField>.Create((x, y) => x.ShortName.NaturalCompare(y.ShortName)));
			return results;
		}

		/// <summary>
		/// Returns whether name1 is equal to name2, case insensitive.
		/// </summary>
		/// <param name="name1"></param>
		/// <param name="name2"></param>
		/// <returns></returns>
		public override bool NamesAreEqual(string name1, string name2)
		{
			return ConcentrationLevel.NamesAreEqual(name1, name2);
		}

		/// <summary>
		/// Checks the provided name to see if the ShortName is already being used in the Fields collection.
		/// </summary>
		/// <param name="shortName"></param>
		/// <param name="infoMessage"></param>
		/// <returns></returns>
		public override bool IsShortNameUsed(string shortName, out string infoMessage)
		{
			if (m_ParentList == null)
			{
				throw new InvalidOperationException();
			}
			// The reserved-name check comes first, so a reserved name reports as reserved even if
			// a level also uses it.
			if (ConcentrationLevel.IsReservedName(shortName))
			{
				infoMessage = String.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.ConcentrationLevelIsReserved, shortName);
				return true;
			}
			IField field = this.GetByShortName(shortName);
			if (field != null)
			{
				infoMessage = String.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.ConcentrationLevelAlreadyExists, field.ShortName);
				return true;
			}
			
			// Short names must also be unique across the parent list's custom fields, not only
			// among the levels.
			ICustomFieldCollection customFieldCollection = this.m_ParentList.CustomFieldCollection;
			field = customFieldCollection.GetByShortName(shortName);
			if (field != null)
			{
				infoMessage = String.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.ConcentrationLevelAlreadyExistsInCustomField, field.ShortName);
				return true;
			}
			
			infoMessage = String.Empty;
			return false;
		}

		/// <summary>
		/// Checks the provided name to see if the LongName is already being used in the Fields collection.
		/// </summary>
		/// <param name="longName"></param>
		/// <param name="infoMessage"></param>
		/// <returns></returns>
		public override bool IsLongNameUsed(string longName, out string infoMessage)
		{
			if (m_ParentList == null)
			{
				throw new InvalidOperationException();
			}
			// Long names get the same three checks as short names: reserved, existing level, then
			// custom field.
			if (ConcentrationLevel.IsReservedName(longName))
			{
				infoMessage = String.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.ConcentrationLevelIsReserved, longName);
				return true;
			}
			IField field = GetByLongName(longName);
			if (field != null)
			{
				infoMessage = "The long name is already used by the concentration level " +
					field.ShortName + "(" + field.LongName + ")";
				return true;
			}
			ICustomFieldCollection customFieldCollection = m_ParentList.CustomFieldCollection;
			field = customFieldCollection.GetByLongName(longName);
			if (field != null)
			{
				infoMessage = "The long name is already used by the custom field " +
					field.ShortName + "(" + field.LongName + ")";
				return true;
			}
			infoMessage = String.Empty;
			return false;
		}
		#region ICloneable Members

		/// <summary>
		/// Returns a clone of the ConcentrationLevelCollection.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			return new ConcentrationLevelCollection(this);
		}
		#endregion
		#region ITypedList Members

		/// <summary>
		/// Returns the properties for the concentration level fields.
		/// </summary>
		/// <param name="listAccessors">not used</param>
		/// <returns>PropertyDescriptor Collection</returns>
		public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			
			// Each level exposes six descriptors: its mapping name and the tolerance mapping name,
			// each plain and with the "_BindingValue" and "_Value" suffixes.
			foreach (ConcentrationLevel field in Items)
			{
				list.Add(new ConcentrationLevelPropertyDescriptor(field));
				list.Add(new ConcentrationLevelPropertyDescriptor(field, field.MappingName + "_BindingValue"));
				list.Add(new ConcentrationLevelPropertyDescriptor(field, field.MappingName + "_Value"));

				string mappingName = ConcentrationLevelCollection.GetToleranceMappingName(field);

				list.Add(new ConcentrationLevelToleranceValuePropertyDescriptor(field, mappingName));
				list.Add(new ConcentrationLevelToleranceValuePropertyDescriptor(field, mappingName + "_BindingValue"));
				list.Add(new ConcentrationLevelToleranceValuePropertyDescriptor(field, mappingName + "_Value"));
			}
			PropertyDescriptorCollection propertyDescriptors = new PropertyDescriptorCollection(list.ToArray());
			return propertyDescriptors;
		}

		/// <summary>
		/// Returns tolerance mapping name for the given concentration level
		/// </summary>
		/// <param name="concentrationLevel"></param>
		/// <returns></returns>
		public static string GetToleranceMappingName(IField concentrationLevel)
		{
			if (concentrationLevel == null)
			{
				throw new ArgumentNullException(nameof(concentrationLevel));
			}

			return concentrationLevel.MappingName + ConcentrationLevelToleranceValue.PropertyToleranceValueSuffix;
		}

		/// <summary>
		/// Gets the ListName for the concentration level collection.
		/// </summary>
		/// <param name="listAccessors">not used</param>
		/// <returns>Name of the collection</returns>
		public override string GetListName(PropertyDescriptor[] listAccessors)
		{
			return "ConcentrationLevelCollection";
		}
		#endregion


		private static IEnumerable<Type> GetKnownTypes()
		{
			// The known-type list is built once, on first use, and shared by every instance.
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add(typeof(ConcentrationLevel));
			}

			return m_KnownTypeList;
		}

	}
}
