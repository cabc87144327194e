using System;
using System.Globalization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Custom fields the import makes for the workbook's columns, and fills with their values (as 068's
    /// CsDataReader.StaticMethods.CustomFieldManager does for ChemStation data; value sets become text).
    /// </summary>
    internal static class CustomFieldManager
    {
        /// <summary>
        /// The custom field of the mapping name; where there is none, a new one of the type that holds
        /// values of <paramref name="valueType"/> (text for text and value sets, number, or date) is added.
        /// False (and no field) for values of other types.
        /// </summary>
        public static bool TryGetOrCreateCustomFieldFromType(ICustomFieldCollection fields, string mappingName, string shortName, string longName, Type valueType, out ICustomField customField)
        {
            if (fields.Contains(mappingName))
            {
                customField = (ICustomField)fields[mappingName];
                return true;
            }

            Type type = Nullable.GetUnderlyingType(valueType) ?? valueType;
            IType definition;
            if (type == typeof(string) || type.IsEnum)
                definition = new TypeString();
            else if (type == typeof(DateTime))
                definition = new TypeDateTime();
            else if (type.IsPrimitive && type != typeof(char))
                definition = new TypeNumeric();
            else
            {
                customField = null;
                return false;
            }

            customField = new CustomField(mappingName, shortName, longName, definition);
            fields.Add(customField);
            return true;
        }

        /// <summary>Sets the value of the custom field of the short name; false where there is none or it takes no such value.</summary>
        public static bool TryPopulateCustomField(ICustomFieldValueCollection values, string shortName, object value)
        {
            ICustomFieldValue fieldValue;
            if (value == null || !values.TryGetByShortName(shortName, out fieldValue))
                return false;

            var number = fieldValue.Value as INumericValue;
            var text = fieldValue.Value as IStringValue;
            var date = fieldValue.Value as IDateTimeValue;
            if (number != null)
                number.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            else if (text != null)
                text.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (date != null)
                date.Value = (DateTime)value;
            else
                return false;
            return true;
        }
    }
}
