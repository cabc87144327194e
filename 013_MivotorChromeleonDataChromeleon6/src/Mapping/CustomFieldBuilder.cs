/*
 * Turns one user-defined column read through the CM6 SDK into a custom field whose value type
 * follows the column type. The constructor captures the column's COM definition and its type. Add
 * records key/value pairs, and it must be called before CreateCustomField, because the
 * string-or-enumeration choice depends on the values already recorded. CreateCustomField picks an
 * IType through the static overload's switch, then passes each recorded value to
 * MappingHelper.SetCustomFieldValue on a CustomFieldValue built over the new field. Dispose
 * releases the COM definition, and CreateCustomField reads that definition, so the field must be
 * created before disposing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Builds Chromeleon 7 custom field from Chromeleon 6 custom field definition.
    /// </summary>
    class CustomFieldBuilder : ICustomFieldBuilder, IDisposable
    {
        #region Instance Data

        /// <summary>
        /// Passed for all three name arguments of the CustomField, whichever type is chosen.
        /// </summary>
        private readonly string m_MappingName;
        /// <summary>
        /// Recorded pairs in insertion order; duplicate keys are kept as separate entries.
        /// </summary>
        private readonly List<Tuple<object, object>> m_KeyValues;
        /// <summary>
        /// Not readonly because Dispose sets it to null after releasing the COM object.
        /// </summary>
        private CmUserDefColProp m_Cm6Definition;
        /// <summary>
        /// Copied in the constructor so Cm6Type stays readable after Dispose has released the
        /// definition.
        /// </summary>
        private readonly CmUserDefColType m_Cm6Type;

        #endregion

        public CustomFieldBuilder(string mappingName, CmUserDefColProp cm6Definition)
        {
            // An empty name is rejected too, and it is reported as ArgumentNullException just like
            // null.
            if (string.IsNullOrEmpty(mappingName))
                throw new ArgumentNullException("mappingName");

            if (cm6Definition == null)
                throw new ArgumentNullException("cm6Definition");

            m_MappingName = mappingName;
            m_Cm6Definition = cm6Definition;
            m_Cm6Type = cm6Definition.Type;
            m_KeyValues = new List<Tuple<object, object>>();
        }

        #region Properties

        public string MappingName
        {
            get { return m_MappingName; }
        }

        public CmUserDefColProp Cm6Definition
        {
            get { return m_Cm6Definition; }
        }

        public CmUserDefColType Cm6Type
        {
            get { return m_Cm6Type; }
        }

        public IEnumerable<Tuple<object, object>> KeyValues
        {
            get { return m_KeyValues; }
        }

        #endregion

        public ICustomField CreateCustomField()
        {
            ICustomField cf;
            // The string fallback applies only to enumeration columns with at least one recorded
            // string value that holds whitespace; every other case goes through the type switch
            // below.
            if (Cm6Type == CmUserDefColType.CM_ENUM_COL_TYPE && AnyStringValueContainsWhiteSpace())
            {
                // Some Chromeleon 6 systems use whitespace at end of enumerator string. When the number of digits
                // is different the enum collections won't match and the field will appear empty as we can't map
                // the enum field.
                // Therefore as we can't work with enum collection, we use a string collection
                cf = new CustomField(MappingName, MappingName, MappingName, new TypeString(255, (string)Cm6Definition.DefaultValue));
            }
            else
            {
                // Dispatches on the column type; an unsupported type throws from inside this call.
                cf = CreateCustomField(m_MappingName, Cm6Type, m_Cm6Definition);
            }
            var cfv = new CustomFieldValue(cf);

            // Only Item2 of each pair is applied; the key is ignored here. Cm6Type is passed
            // unchanged, so an enumeration column is still handled as enumeration even when the
            // field was built as a string.
            foreach (var keyValue in KeyValues)
            {
                MappingHelper.SetCustomFieldValue(cfv, keyValue.Item2, Cm6Type);
            }

            return cf;
        }

        private static CustomField CreateCustomField(string columnName, CmUserDefColType cm6Type, CmUserDefColProp properties)
        {
            IType type;

            // Date and date-time columns both become an unrestricted TypeDateTime, while time
            // columns are limited to MappingHelper.TimeOfDayRange.
            switch (cm6Type)
            {
                case CmUserDefColType.CM_DATE_COL_TYPE:
                case CmUserDefColType.CM_DATETIME_COL_TYPE:
                    type = new TypeDateTime();
                    break;
                case CmUserDefColType.CM_TIME_COL_TYPE:
                    type = new TypeDateTime(MappingHelper.TimeOfDayRange);
                    break;
                case CmUserDefColType.CM_ENUM_COL_TYPE:
                    type = CreateEnumerationType(properties);
                    break;
                case CmUserDefColType.CM_INTEGER_COL_TYPE:
                case CmUserDefColType.CM_FLOAT_COL_TYPE:
                    type = CreateNumericType(properties);
                    break;
                case CmUserDefColType.CM_STRING_COL_TYPE:
                    // The cast requires DefaultValue to be a string or null; any other boxed type
                    // throws InvalidCastException.
                    type = new TypeString(properties.MaxStrLength, (string)properties.DefaultValue);
                    break;
                default:
                    throw Chromeleon6MappingException.UnknownEnumerationValue(cm6Type.ToString(), columnName);
            }

            var cf = new CustomField(columnName, columnName, columnName, type);
            return cf;
        }

        /// <summary>
        /// The enumeration becomes a numeric type with no range, precision 0 and the listed
        /// discrete values. Its default is found by matching the default string against those
        /// values, and MappingHelper decides what an unmatched default gives.
        /// </summary>
        private static TypeNumeric CreateEnumerationType(CmUserDefColProp properties)
        {
            var values = CreateDiscreteValues(properties.EnumStrings);
            var defaultValue = MappingHelper.GetValueOrNull(values, (string)properties.DefaultValue);
            var type = new TypeNumeric(null, defaultValue, 0, properties.Dimension, values);
            return type;
        }

        /// <summary>
        /// Each enumeration string gets its position as its numeric value, so the strings "Low" and
        /// "High" map to 0 and 1.
        /// </summary>
        private static DiscreteValueCollection<double> CreateDiscreteValues(CmStringCollection values)
        {
            var dvc = new DiscreteValueCollection<double>();
            int count = values.Count;
            for (int i = 0; i < count; i++)
            {
                MappingHelper.Add(dvc, i, values[i]);
            }
            return dvc;
        }

        /// <summary>
        /// A missing bound is widened to infinity. For example, MinValue null and MaxValue 100 give
        /// the range from negative infinity to 100. A missing default stays null.
        /// </summary>
        private static TypeNumeric CreateNumericType(CmUserDefColProp properties)
        {
            double minimum = ToDouble(properties.MinValue, double.NegativeInfinity);
            double maximum = ToDouble(properties.MaxValue, double.PositiveInfinity);
            var defaultValue = ToDouble(properties.DefaultValue);
            var range = new Range<double>(minimum, maximum);

            var type = new TypeNumeric(range, defaultValue, properties.Precision, properties.Dimension);
            return type;
        }

        private static double? ToDouble(object value)
        {
            // The invariant culture makes a string "1.5" convert to 1.5 whatever the thread's
            // culture is.
            return (value != null) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : null;
        }

        private static double ToDouble(object value, double defaultValue)
        {
            // NOTE: this method is used when min and max value are defined
            return (value != null) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        private bool AnyStringValueContainsWhiteSpace()
        {
            // Returns at the first match. Whitespace anywhere in the string counts, not only at
            // the end. Non-string values are skipped, and no recorded values gives false.
            foreach (var keyValue in KeyValues)
            {
                string stringValue = keyValue.Item2 as string;
                if (stringValue != null && stringValue.Any(char.IsWhiteSpace))
                {
                    return true;
                }
            }
            return false;
        }

        public void Add(object key, object value)
        {
            // No duplicate check; the same key added twice is recorded twice.
            m_KeyValues.Add(Tuple.Create(key, value));
        }

        /// <summary>
        /// Releases COM object. The class is no longer valid after calling this method.
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose do nothing.
            if (m_Cm6Definition != null)
            {
                MappingHelper.SafeReleaseComObject(m_Cm6Definition);
                m_Cm6Definition = null;
            }
        }
    }
}
