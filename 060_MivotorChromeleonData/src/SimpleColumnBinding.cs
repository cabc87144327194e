/*
 * Moves one value between an object and one DataColumn, reaching the object's property through a
 * chain of property names resolved by reflection. Reading walks the whole chain and turns Uri,
 * Version and enum-adapter values into strings or integers that a data row can hold. Writing walks
 * to the owner of the last property and converts the row value back before setting it. The
 * resolved property list is filled on first use from whichever item comes first and is then
 * reused. Row access goes through a dictionary keyed by the column, where the column may be added
 * once and a missing key falls back to the column default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a binding between a DataColumn and a simple property
    /// (i.e., one that is (or can be) understood by the Chromeleon Data API).
    /// </summary>
    /// <remarks>
    /// This column binding handles translation of simple property values to and from data columns.
    /// </remarks>
    internal class SimpleColumnBinding : ColumnBinding
    {
        #region Public methods

        public SimpleColumnBinding(DataColumn column, string propertyNameChain)
            : this(column, propertyNameChain, StatementTypes.All)
        { }

        public SimpleColumnBinding(DataColumn column, string propertyNameChain, StatementTypes statementTypes)
            : base(propertyNameChain, statementTypes)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            m_Column = column;
        }

        /// <summary>
        /// The schema version is ignored; this binding always maps to exactly one column.
        /// </summary>
        public override IEnumerable<DataColumn> GetColumns(Version schemaVersion)
        {
            yield return Column;
        }

        public override IEnumerable<object> GetColumnValuesFromObject(object item, Version schemaVersion)
        {
            yield return GetValueFromObject(item);
        }

        #endregion

        #region Protected methods

        protected override object GetValueFromObject(object item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Resolved once from the first item's type and then reused for every later item.
            if (PropertyInfos == null)
            {
                PropertyInfos = PropertyInfosFromName(PropertyNameChain, item);
            }

            object obj = item;
            Type targetType = null;
            string previousPropertyName = string.Empty;

            foreach (var propInfo in PropertyInfos)
            {
                // The null check runs before each step, so a null in the middle of the chain
                // throws with the name of the property that could not be read and the one before
                // it, while a null from the last property is returned as is.
                if (obj == null)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.PropertyValueIsNull, propInfo.Name, previousPropertyName));
                }

                // targetType ends as the declared type of the last property, which picks the
                // conversion below.
                targetType = propInfo.PropertyType;
                obj = propInfo.GetValue(obj, null);
                previousPropertyName = propInfo.Name;
            }

            // Do some post-processing to ensure that Uri and Version types are properly stored in data cache
            // (which only understands primitive types, strings, and DateTime).
            if (targetType == typeof(Uri))
            {
                // A null Uri is stored as an empty string, which ConvertValueForSet turns back
                // into null; a null Version stays null.
                if (obj == null)
                {
                    obj = string.Empty;
                }
                else
                {
                    var uri = (Uri)obj;
                    obj = uri.ToString();
                }
            }
            else if (targetType == typeof(Version))
            {
                if (obj != null)
                {
                    var version = (Version)obj;
                    obj = version.ToString();
                }
            }
            else if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(EnumSerializationAdapter<>))
            {
                if (obj != null)
                {
                    var adapter = obj;
                    // The adapter's members are found by name on its runtime type because its
                    // generic argument is not known here.
                    var valueProperty = obj.GetType().GetProperty(EnumSerializationAdapterValueProperty);
                    obj = valueProperty.GetValue(adapter, null);

                    // For an adapter holding raw value 42, Value reads as UnknownEnumValue and
                    // ValueName reads as UnknownEnumValue_42; stripping the prefix and parsing
                    // stores 42. If the prefix is missing or the rest is not an integer, the enum
                    // value itself is returned.
                    if (obj.ToString() == EnumSerializationAdapterUnknownEnumValueName)
                    {
                        // If unknown value, retrieve actual value and store in data set, because otherwise we wouldn't be able to retrieve any data from client-side DB
                        int value;
                        var valueNameProperty = adapter.GetType().GetProperty(EnumSerializationAdapterValueNameProperty);
                        var valueName = valueNameProperty.GetValue(adapter, null) as string;
                        if (valueName.StartsWith(EnumSerializationAdapterUnknownEnumValuePrefix))
                        {
                            valueName = valueName.Remove(0, EnumSerializationAdapterUnknownEnumValuePrefix.Length);
                            if (int.TryParse(valueName, out value))
                            {
                                obj = value;
                            }
                        }
                    }
                }
            }

            return obj;
        }

        protected override void SetValueToObject(object item, object value)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (PropertyInfos == null)
            {
                PropertyInfos = PropertyInfosFromName(PropertyNameChain, item);
            }

            object obj = item;
            string previousPropertyName = string.Empty;
            // Stops one short of the end so that obj becomes the owner of the last property; with
            // a one-name chain the loop does not run and obj is the item itself.
            for (int i = 0; i < PropertyInfos.Length - 1; i++)
            {
                if (obj == null)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.PropertyValueIsNull,
                            PropertyInfos[i].Name, previousPropertyName));
                }

                obj = PropertyInfos[i].GetValue(obj, null);
                previousPropertyName = PropertyInfos[i].Name;
            }

            SetInnerValue(obj, value);
        }

        #endregion

        #region Private methods

        private void SetInnerValue(object obj, object value)
        {
            var targetProperty = PropertyInfos[PropertyInfos.Length - 1];
            if (targetProperty != null)
            {
                var targetType = (Type)null;
                try
                {
                    targetType = targetProperty.PropertyType;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }

                if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(EnumSerializationAdapter<>))
                {
                    // The adapter instance already held by the property is updated in place; if it
                    // is null, nothing is written.
                    obj = targetProperty.GetValue(obj, null);
                    if (obj != null)
                    {
                        var valueProperty = obj.GetType().GetProperty(EnumSerializationAdapterValueProperty);
						var valueType = valueProperty.PropertyType;
						// A defined enum value goes into Value; any other value, such as 42, is
						// kept as ValueName UnknownEnumValue_42 so that GetValueFromObject can
						// recover it.
						if (Enum.IsDefined(valueType, value))
                        {
							valueProperty.SetValue(obj, value, null);
						}
						else
						{
							// If unknown value, set actual value in ValueName property, because otherwise ValueProperty would remain null
							var valueName = EnumSerializationAdapterUnknownEnumValuePrefix + ((int)value).ToString(CultureInfo.InvariantCulture);
							var valueNameProperty = obj.GetType().GetProperty(EnumSerializationAdapterValueNameProperty);
							valueNameProperty.SetValue(obj, valueName, null);
						}
					}
                    return;
                }

				// Null skips conversion and is assigned directly.
				if (value != null)
				{
					// Work around a possible type mismatch between the value retrieved from the data cache and the target column type
					value = ConvertValueForSet(targetType, value);
				}

				// If the owning object is an IValue whose Chromeleon type is marked read-only, the
				// assignment is skipped without error.
				var isValueReadOnly = false;
                var item = obj as IValue;
                if (item != null && item.ChromeleonType.IsValueReadOnly)
                {
                    isValueReadOnly = true;
                }
                
                if (!isValueReadOnly)
                {
                    targetProperty.SetValue(obj, value, null);
                }
            }
        }

        private object ConvertValueForSet(Type targetType, object value)
        {
	        var targetProperty = PropertyInfos[PropertyInfos.Length - 1];
	        if (value == null || targetProperty == null)
		        return value;

	        // A Nullable target is converted to its underlying type; for example, a long 5 from
	        // the cache for an int? property becomes int 5, which the property accepts.
	        if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
		        targetType = Nullable.GetUnderlyingType(targetType);

	        var valueType = value.GetType();
	        // Enum targets get no conversion here and receive the value as it came from the row.
	        if (!targetType.IsEnum)
	        {
		        // Do some post-processing to ensure that Uri and Version types are properly retrieved from the data cache
		        // (which only understands primitive types, strings, and DateTime, not Uri and Version)
		        if (targetType == typeof(Uri))
		        {
			        var stringValue = value.ToString();
			        value = stringValue == string.Empty ? null : new Uri(stringValue);
		        }
		        else if (targetType == typeof(Version))
		        {
			        // Parses the stored text, so a Version saved as "1.2.3" is rebuilt as version
			        // 1.2.3.
			        value = new Version(value.ToString());
		        }
		        else if (valueType != targetType)
		        {
			        value = Convert.ChangeType(value, targetType);
		        }
	        }

	        return value;
        }

        protected override bool TryGetValueFromDataSet(IDictionary<DataColumn, object> row, out object value)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // A present key wins even when its value is null or DBNull.
            if (row.ContainsKey(Column))
            {
                value = row[Column];
                return true;
            }

            // Without a key, a column default other than null or DBNull is used; a DataColumn's
            // default is DBNull unless set, so such columns return false.
            if (Column.DefaultValue != null && !(Column.DefaultValue is DBNull))
            {
                value = Column.DefaultValue;
                return true;
            }

            value = null;
            return false;
        }

        protected override void SetValueToDataRow(object value, IDictionary<DataColumn, object> row, Version schemaVersion)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // The column may be written once per row; a second write throws instead of
            // overwriting.
            if (row.ContainsKey(Column))
            {
                throw new ArgumentException();
            }

            row.Add(Column, value);
        }

        #endregion

        public override string ToString()
        {
            return string.Format("{0}, \"{1}\"", Column, PropertyNameChain);
        }

        private DataColumn Column
        {
            get { return m_Column; }
        }

        /// <summary>
        /// Member names looked up by reflection on EnumSerializationAdapter instances, followed by
        /// the marker name and prefix used to carry enum values that the enum type does not define.
        /// </summary>
        private const string EnumSerializationAdapterValueProperty = "Value";
        private const string EnumSerializationAdapterValueNameProperty = "ValueName";
        private const string EnumSerializationAdapterUnknownEnumValueName = "UnknownEnumValue";
        private const string EnumSerializationAdapterUnknownEnumValuePrefix = "UnknownEnumValue_";

        private DataColumn m_Column;
    }
}
