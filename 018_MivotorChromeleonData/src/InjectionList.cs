/*
 * Exposes a parent's injections to data binding and to the database-query interface.
 * GetItemProperties builds grid columns from the browsable, bindable properties of Injection.
 * These columns are ordered by m_ColumnsOrder and expanded with typed-value child columns, and the
 * browsable custom-field descriptors of the owning sample parent are appended after them. The
 * Injection columns are built once and cached in m_PropertyCollection, while custom-field columns
 * are rebuilt on every call. The ISupportDataBaseQuery members forward to internal static helpers
 * that accept any IInjectionList, so InjectionReportingList reuses the same lookups of custom
 * fields, field values and property values at injection and component level.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;

#endregion // Using Directives

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Non-sortable list of IInjection items whose Fields and CustomFields come from the list's
	/// parent, which must be an ISampleParent.
	/// </summary>
	public class InjectionList : NonSortableItemList<IInjection>, IInjectionList, ISupportDataBaseQuery
    {
		#region Fields (1)

        /// <summary>
        /// Cache of column descriptors for Injection; an empty list means not yet built, and
        /// GetItemProperties uses that as its trigger to build it.
        /// </summary>
        private List<PropertyDescriptor> m_PropertyCollection = new List<PropertyDescriptor>();

		#endregion // Fields

		#region Constructors (1)

		/// <summary>
		/// Passes the owning collection, the allowed item count range and the relation type
		/// straight to the base list; no state of its own is set here.
		/// </summary>
		internal InjectionList(ChildCollection masterCollection, int minCount, int maxCount,
			ParentChildRelationType relationType)
			: base(masterCollection, minCount, maxCount, relationType)
		{
		}

		#endregion // Constructors

		#region Methods

		#region Visible Columns Order in the Results' TableEditor
        /// <summary>
        /// Names of Injection properties in the order their columns appear. FillPropertyList passes
        /// this array to PropertyDescriptorCollection.Sort, which places these names first in this
        /// order and follows them with the collection's default sort for all other properties.
        /// </summary>
        static readonly string[] m_ColumnsOrder = new string[] {
            "Name",                 "Type", "ConcentrationLevel", "Position", 
            "InjectVolume",         "InstrumentMethodName", "ProcessingMethodName", 
            "Status",               "InjectTime", "Weight", "DilutionFactor", 
            "IstdAmount",           "ReplicateId",          "Comment", 
            "NumberOfReinjections",
        };
        #endregion

        /// <exclude />
        [Browsable(false)]
        public IFieldCollection Fields
        {
            get
            {
                // Fields are defined by the parent sample container, not per injection, so a list
                // whose Parent is not an ISampleParent cannot answer and throws
                // InvalidOperationException.
                ISampleParent parent = Parent as ISampleParent;
                if (parent == null)
                {
                    throw new InvalidOperationException(ErrorMessages.InvalidInjectionParent);
                }
                return parent.SampleFields;
            }
        }

        /// <exclude />
        public ICustomFieldCollection CustomFields
		{
			get
			{
				// Same parent rule as Fields; because CreateCustomFieldPropertyDescriptors reads
				// this property, GetItemProperties also throws for a list without an ISampleParent
				// parent.
				ISampleParent parent = Parent as ISampleParent;
				if (parent == null)
				{
					throw new InvalidOperationException(ErrorMessages.InvalidInjectionParent);
				}
				return parent.SampleCustomFields;
			}
		}
		
		private void CreatePropertyCollection()
        {
            // Clearing first keeps a rebuild from appending a second copy of every column.
            m_PropertyCollection.Clear();
            Type type = typeof(Injection);
            // Reads from the concrete Injection type and keeps only properties marked browsable,
            // so FillPropertyList never sees hidden ones.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(type, new Attribute[] {new BrowsableAttribute(true)});
            InjectionList.FillPropertyList(m_PropertyCollection, properties);
        }

        public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Builds the Injection columns lazily on first request; if none qualify, the cache
            // stays empty and the next call tries again.
            if (m_PropertyCollection.Count == 0)
            {
                CreatePropertyCollection();
            }

            if (m_PropertyCollection.Count > 0)
            {
                // Union drops descriptors already present, and the custom-field columns are
                // fetched fresh each time, so fields added to the parent appear without clearing
                // the cache. Injection columns come first, then custom fields.
                return new PropertyDescriptorCollection((from prop in m_PropertyCollection.Union(CreateCustomFieldPropertyDescriptors())
                                                         select prop).ToArray<PropertyDescriptor>());
            }

            // Reached only when no Injection property passed both the browsable filter and the
            // bindable test in FillPropertyList.
            throw new InvalidOperationException("Failed to create the properties");
        }

        private IEnumerable<PropertyDescriptor> CreateCustomFieldPropertyDescriptors()
        {
            List<PropertyDescriptor> returnList = new List<PropertyDescriptor>(); 
            
            // An empty custom-field collection yields an empty list without asking the collection
            // for descriptors.
            if (this.CustomFields.Count > 0)
            {
                // Create PropertyDescriptors for each CustomField
                PropertyDescriptorCollection customFieldDescriptors = ((ITypedList)this.CustomFields).GetItemProperties(null);
                foreach (PropertyDescriptor customFieldDescriptor in customFieldDescriptors)
                {
                    // Custom fields marked non-browsable are left out of the grid.
                    if (customFieldDescriptor.IsBrowsable) returnList.Add(customFieldDescriptor); 
                }
            }

            return returnList;
        }

        private static CustomPropertyDescriptor CreateCustomPropertyDescriptor(string name, PropertyDescriptor propertyDescriptor)
        {
            CustomPropertyDescriptor customPropertyDescriptor = null;

            // A BindingImplementationTypeAttribute on the source property supplies an
            // implementation type for the descriptor; without it, the two-argument constructor is
            // used.
            BindingImplementationTypeAttribute typeAttribute = propertyDescriptor.Attributes[typeof(BindingImplementationTypeAttribute)] as BindingImplementationTypeAttribute;
            if (typeAttribute != null)
            {
                customPropertyDescriptor = new CustomPropertyDescriptor(propertyDescriptor, name, typeAttribute.ImplementationType);
            }
            else
            {
                customPropertyDescriptor = new CustomPropertyDescriptor(propertyDescriptor, name);
            }

            return customPropertyDescriptor;
        }

        // Protected Static Methods (1) 

        protected static void FillPropertyList(List<PropertyDescriptor> filteredPropertiesList, PropertyDescriptorCollection propertyDescriptorCollection)
        {
            // Both arguments are required; either being null throws an ArgumentException that
            // carries no parameter name.
            if (filteredPropertiesList == null || propertyDescriptorCollection == null)
            {
                throw new ArgumentException();
            }

            foreach (PropertyDescriptor property in propertyDescriptorCollection.Sort(m_ColumnsOrder))
            {
                BindableAttribute bindableAttribute = property.Attributes[typeof(BindableAttribute)] as BindableAttribute;
                // A property qualifies if it is marked Bindable(true) or its type implements an
                // interface whose simple name matches IValue; GetInterface compares by name, not
                // by type identity.
                if ((bindableAttribute != null && bindableAttribute.Bindable) || 
                    (property.PropertyType.GetInterface(typeof(IValue).Name) != null))
                {
                    CustomPropertyDescriptor customPropertyDescriptor = CreateCustomPropertyDescriptor(property.Name, property);
                    filteredPropertiesList.Add(customPropertyDescriptor);

                    // Each qualifying property is followed by its own bindable child properties as
                    // extra columns named parent_child. For example, a property Weight with a
                    // bindable child named Unit adds the columns Weight and Weight_Unit, in that
                    // order.
                    PropertyDescriptorCollection typedValueProperties = customPropertyDescriptor.GetChildProperties(new Attribute[] { new BindableAttribute(true) });
                    foreach (PropertyDescriptor typedValueProperty in typedValueProperties)
                    {
                        customPropertyDescriptor = CreateCustomPropertyDescriptor(property.Name + "_" + typedValueProperty.Name, typedValueProperty);
                        filteredPropertiesList.Add(customPropertyDescriptor);
                    }
                }
            }
        }

        #region ISupportDataBaseQuery
        
        IEnumerable<ISqlQueryProperty> ISupportDataBaseQuery.GetProperties(QueryableType type)
        {
            // The query properties depend only on the queryable type, not on the injections in the
            // list.
            return SqlQueryUtilities.GetSqlQueryProperties(type);
        }

        IEnumerable<IDataItem> ISupportDataBaseQuery.ExecuteQuery(IInjectionQueryDataItem dataItem)
        {            
            return new List<IDataItem>();
        }

        IEnumerable<ICustomFieldInfo> ISupportDataBaseQuery.GetCustomFieldInfos(QueryableType type)
        {
            return GetCustomFieldInfos(this, type);
        }

        internal static IEnumerable<ICustomFieldInfo> GetCustomFieldInfos(IInjectionList injectionList, QueryableType type)
        {
            // Injection-level fields come from the list's own CustomFields, and component-level
            // fields come from the processing methods of its injections. Any other type gives an
            // empty sequence rather than an error.
            switch (type)
            {
                case QueryableType.Injection:
                    return GetCustomFieldInfos(injectionList.CustomFields);
                case QueryableType.Component:
                    return GetComponentCustomFieldInfos(injectionList);
                default:
                    return new List<ICustomFieldInfo>();
            }
        }

        IEnumerable<KeyValuePair<string, ValueTypeId>> ISupportDataBaseQuery.GetCustomFields(QueryableType type)
        {
            return GetCustomFields(this, type);
        }

        internal static IEnumerable<KeyValuePair<string, ValueTypeId>> GetCustomFields(IInjectionList injectionList, QueryableType type)
        {
            // Same dispatch as GetCustomFieldInfos, but yields pairs of short name and value type
            // instead of full field infos.
            switch (type)
            {
                case QueryableType.Injection:
                    return GetCustomFields(injectionList.CustomFields);
                case QueryableType.Component:
                    return GetComponentCustomFields(injectionList);
                default:
                    return new List<KeyValuePair<string, ValueTypeId>>();
            }
        }

        private static IEnumerable<ICustomFieldInfo> GetComponentCustomFieldInfos(IInjectionList injectionList)
        {
            List<ICustomFieldInfo> result = new List<ICustomFieldInfo>();
            // Ids of processing methods already read, so a method shared by several injections
            // contributes its fields once. For instance, five injections that use two methods read
            // two collections. Results from different methods are concatenated without merging.
            List<Guid> containedPimIds = new List<Guid>();
            foreach (IInjection injection in injectionList)
            {
                //Chromatograms that have a component underived from peakidentification will have peak collections but not PIMs
                if (injection.ProcessingMethod != null && 
                    containedPimIds.Contains(injection.ProcessingMethod.Id) == false &&
                    injection.ProcessingMethod.Components.CustomFieldCollection != null)
              {
                    result.AddRange(GetCustomFieldInfos(injection.ProcessingMethod.Components.CustomFieldCollection));
                    containedPimIds.Add(injection.ProcessingMethod.Id);
                }
            }
            return result;
        }

        private static IEnumerable<KeyValuePair<string, ValueTypeId>> GetComponentCustomFields(IInjectionList injectionList)
        {
            // Mirrors GetComponentCustomFieldInfos: each processing method is visited once by Id
            // and its pairs are concatenated onto the result.
            List<KeyValuePair<string, ValueTypeId>> result = new List<KeyValuePair<string, ValueTypeId>>();
            List<Guid> containedPimIds = new List<Guid>();
            foreach (IInjection injection in injectionList)
            {
                //Chromatograms that have a component underived from peakidentification will have peak collections but not PIMs
                if (injection.ProcessingMethod != null && 
                    containedPimIds.Contains(injection.ProcessingMethod.Id) == false &&
                    injection.ProcessingMethod.Components.CustomFieldCollection != null)
                {
                    result.AddRange(GetCustomFields(injection.ProcessingMethod.Components.CustomFieldCollection));
                    containedPimIds.Add(injection.ProcessingMethod.Id);
                }
            }
            return result;
        }

        private static IEnumerable<ICustomFieldInfo> GetCustomFieldInfos(ICustomFieldCollection customFields)
        {
            List<ICustomFieldInfo> fieldInfos = new List<ICustomFieldInfo>();
            // The loop variable is the concrete CustomField, so an entry of another ICustomField
            // implementation throws InvalidCastException. The last constructor argument is always
            // an empty string.
            foreach (CustomField customField in customFields)
            {
                fieldInfos.Add(new CustomFieldInfo(customField.MappingName, customField.ShortName, customField.LongName, 
                    GetValueTypeId(customField.TypeDefinition), string.Empty));
            }

            return fieldInfos;
        }

        private static IEnumerable<KeyValuePair<string, ValueTypeId>> GetCustomFields(ICustomFieldCollection customFields)
        {
            List<KeyValuePair<string, ValueTypeId>> result = 
                new List<KeyValuePair<string, ValueTypeId>>();

            foreach (IField field in customFields)
            {
                ICustomField customField = field as ICustomField;
                // The short name becomes the key, and the type definition is mapped through
                // GetValueTypeId, which throws for anything other than numeric, string and
                // date-time types.
                result.Add(new KeyValuePair<string, ValueTypeId>(customField.ShortName,
                    GetValueTypeId(customField.TypeDefinition)));
            }

            return result;
        }
        
        private static ValueTypeId GetValueTypeId(IType type)
        {
            // Only numeric, string and date-time definitions map to a ValueTypeId. Any other
            // definition throws InvalidOperationException carrying the type's text, which aborts
            // the whole enumeration that called it.
            if (type is TypeNumeric)
                return ValueTypeId.NumericValueType;
            else if (type is TypeString)
                return ValueTypeId.StringValueType;
            else if (type is TypeDateTime)
                return ValueTypeId.DateTimeValueType;
            else
                throw new InvalidOperationException(type.ToString());
        }

        IEnumerable<ICustomFieldValueInfo> ISupportDataBaseQuery.GetCustomFieldValueInfos(QueryableType type, string shortName, ValueTypeId dataType)
        {
            // dataType is not passed on, so values are resolved by item type and short name alone.
            return GetCustomFieldValueInfos(this, type, shortName);
        }

        internal static IEnumerable<ICustomFieldValueInfo> GetCustomFieldValueInfos(IInjectionList injectionList, QueryableType type, string shortName)
        {
            // Dispatches on item kind; any kind other than Injection or Component gives an empty
            // sequence.
            switch (type)
            {
                case QueryableType.Injection:
                    return GetInjectionCustomFieldValueInfos(injectionList, shortName);
                case QueryableType.Component:
                    return GetComponentCustomFieldValueInfos(injectionList, shortName);
                default:
                    return new List<ICustomFieldValueInfo>();
            }
        }

        private static IEnumerable<ICustomFieldValueInfo> GetInjectionCustomFieldValueInfos(IInjectionList injectionList, string shortName)
        {
            List<ICustomFieldValueInfo> valueInfos = new List<ICustomFieldValueInfo>();
            // Adds one entry per injection that has a value for the field, in list order and
            // without removing duplicates, so three injections all holding 5 give three entries.
            foreach (IInjection injection in injectionList)
            {
                ICustomFieldValueInfo valueInfo = GetCustomFieldValueInfo(injection.CustomFieldValues, shortName);
                if (valueInfo != null)
                {
                    valueInfos.Add(valueInfo);
                }
            }
            return valueInfos;
        }

        private static IEnumerable<ICustomFieldValueInfo> GetComponentCustomFieldValueInfos(IInjectionList injectionList, string shortName)
        {
            List<ICustomFieldValueInfo> valueInfos = new List<ICustomFieldValueInfo>();
            List<Guid> containedPimIds = new List<Guid>();
            foreach (IInjection injection in injectionList)
            {
                //Chromatograms that have a component underived from peakidentification will have peak collections but not PIMs
                if (injection.ProcessingMethod != null && 
                    containedPimIds.Contains(injection.ProcessingMethod.Id) == false)
                {
                    // Every component of each distinct processing method is checked. Unlike the
                    // injection case, a value equal to one already collected is skipped, so
                    // components holding 5, 5 and 7 give two entries.
                    foreach (IComponent component in injection.ProcessingMethod.Components)
                    {
                        ICustomFieldValueInfo valueInfo = GetCustomFieldValueInfo(component.CustomFieldValues, shortName);

                        if (valueInfo != null && !valueInfos.Any(item => item.Value.Equals(valueInfo.Value)))
                        {
                            valueInfos.Add(valueInfo);
                        }
                    }

                    containedPimIds.Add(injection.ProcessingMethod.Id);
                }
            }
            return valueInfos;
        }

        private static ICustomFieldValueInfo GetCustomFieldValueInfo(ICustomFieldValueCollection customFieldValues, string shortName)
        {
            ICustomFieldValueInfo valueInfo = null;
            // Returns null when the short name is absent, the stored value is null, or its
            // unwrapped value is null. Otherwise the info carries the raw value together with its
            // ToString result.
            if (customFieldValues.ContainsShortName(shortName))
            {
                ICustomFieldValue customFieldValue = customFieldValues.GetByShortName(shortName);
                if (customFieldValue != null)
                {
                    object realValue = GetRealValue(customFieldValue.Value);
                    if (realValue != null)
                    {
                        valueInfo = new CustomFieldValueInfo(realValue, realValue.ToString());
                    }
                }
            }
            return valueInfo;
        }

        private static object GetRealValue(IValue typedValue)
        {
            // Unwraps numeric, string and date-time values in that order; any other IValue kind
            // throws InvalidOperationException with the value's text.
            INumericValue numericValue = typedValue as INumericValue;
            if (numericValue != null)
            {
                return numericValue.Value;
            }

            IStringValue stringValue = typedValue as IStringValue;
            if (stringValue != null)
            {
                return stringValue.Value;
            }

            IDateTimeValue dateTimeValue = typedValue as IDateTimeValue;
            if (dateTimeValue != null)
            {
                return dateTimeValue.Value;
            }

            throw new InvalidOperationException(typedValue.ToString());
        }

        IEnumerable<object> ISupportDataBaseQuery.GetPropertyValues(ISqlQueryProperty property, QueryableType type, bool distinct)
        {
            return GetPropertyValues(this, property, distinct);
        }

        ISqlQueryProperty ISupportDataBaseQuery.GetProperty(string propertyId, QueryableType type)
        {
            // Looks the property up by exact Identifier match among those for the given type, and
            // returns null when none matches.
            return SqlQueryUtilities.GetSqlQueryProperties(type).FirstOrDefault(property => property.Identifier == propertyId);
        }

        IType ISupportDataBaseQuery.GetPropertyType(string propertyId)
        {
            return SqlQueryUtilities.GetPropertyType(propertyId);
        }

        internal static IEnumerable<object> GetPropertyValues(IInjectionList injectionList, ISqlQueryProperty property, bool distinct)
        {
            List<object> values = new List<object>();
            foreach (IInjection injection in injectionList)
            {
                object value = null;
                // The injection number is not a stored property but the 1-based position in the
                // list, so the third injection gives 3. IndexOf searches from the start, so an
                // injection listed twice reports its first position both times.
                if (property.Identifier == "injnumber")
                {
                    value = injectionList.IndexOf(injection) + 1;
                }
                else if (property.PropertyAccessor != null)
                {
                    // Other properties are read through their accessor; a property without an
                    // accessor leaves the value null, and that injection is skipped.
                    value = property.PropertyAccessor.GetValue(injection);
                }

                // Null values are never returned. With distinct set, values equal to an earlier
                // one are dropped and first-seen order is kept; for example, 2, 2, 3 gives 2, 3.
                if (value != null)
                {
                    if (!distinct || (distinct && !values.Contains(value)))
                    {
                        values.Add(value);
                    }
                }
            }
            
            return values;
        }

        ICustomField ISupportDataBaseQuery.GetCustomField(ICustomFieldInfo info)
        {
            return GetCustomField(this, info);
        }
        
        /// <summary>
        /// This overload resolves injection and component custom fields through the static
        /// overload.
        /// </summary>
        ICustomField ISupportDataBaseQuery.GetCustomField(QueryableType itemType, string shortName, ValueTypeId dataType)
        {
            // Rejects an empty name and any item type other than Injection or Component before the
            // lookup runs.
            if (string.IsNullOrEmpty(shortName))
            {
                throw new StringArgumentNullOrEmptyException("shortName");
            }
            else if (itemType != QueryableType.Injection && itemType != QueryableType.Component)
            {
               throw new ArgumentException();
            }

            return GetCustomField(this, itemType, shortName, dataType);
        }

        internal static ICustomField GetCustomField(IInjectionList injectionList, ICustomFieldInfo info)
        {
            // Injection-level fields win. The component fields of processing methods are searched
            // only when the list's own custom fields lack the mapping name, and the first
            // injection in list order whose method has it decides the result.
            ICustomField result = GetCustomField(injectionList.CustomFields, info);
            if (result == null)
            {
                foreach (IInjection injection in injectionList)
                {
                    if (injection.ProcessingMethod != null &&
                        injection.ProcessingMethod.Components.CustomFieldCollection != null)
                    {
                        result = GetCustomField(injection.ProcessingMethod.Components.CustomFieldCollection, info);
                        if (result != null)
                            break;
                    }
                }
            }
            return result;
        }

        internal static ICustomField GetCustomField(IInjectionList injectionList, QueryableType itemType, string shortName, ValueTypeId dataType)
        {
            // The lookup is by short name. For components, the first injection in list order whose
            // processing method has a matching field supplies it, and null means no method has
            // one.
            if (itemType == QueryableType.Injection)
            {
                return GetCustomField(injectionList.CustomFields, shortName);
            }
            else if (itemType == QueryableType.Component)
            {
                foreach (IInjection injection in injectionList)
                {
                    if (injection.ProcessingMethod != null &&
                        injection.ProcessingMethod.Components.CustomFieldCollection != null)
                    {
                        ICustomField result = GetCustomField(injection.ProcessingMethod.Components.CustomFieldCollection, shortName);
                        if (result != null)
                            return result;
                    }
                }

                return null;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        private static ICustomField GetCustomField(ICustomFieldCollection fields, ICustomFieldInfo info)
        {
            // A null collection or a missing mapping name gives null, and an entry that is not an
            // ICustomField also gives null through the as cast.
            if (fields == null || !fields.Contains(info.MappingName))
            {
                return null;
            }

            return fields[info.MappingName] as ICustomField;
        }

        private static ICustomField GetCustomField(ICustomFieldCollection fields, string shortName)
        {
            // Unlike the mapping-name overload, this one does not check for a null collection; a
            // match that is not an ICustomField comes back as null.
            ICustomField customField = fields.GetByShortName(shortName) as ICustomField;
            return customField;
        }

        #endregion // ISupportDataBaseQuery
		#endregion // Methods
	}
}
