/*
 * Turns the text value of an audit trail message into a typed report value, choosing a number, a
 * date or text from the message's declared property type. TryParseNumericValue is the shared
 * parser, and TryParseNumericValueExt and EvaluateValue both go through it.
 * TryParseNumericValueExt adds a type rule on top: Undefined values are parsed unless the property
 * name is in a fixed exclusion set. EvaluateValue falls back to the raw text whenever a typed
 * parse fails. The exclusion set is built on first access and kept in a static field shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>
    /// A class to support the evaluation of an audit trail message.
    /// </summary>
    internal class AuditTrailMessageHelpers
    {
		private static HashSet<string> s_StringValuePropertyList;

		private static HashSet<string> StringValuePropertyList
		{
			get
			{
				// Filled on first use only. Lookups ignore case, so "driverversion" also matches.
				if (s_StringValuePropertyList == null)
				{
					s_StringValuePropertyList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					s_StringValuePropertyList.Add("DriverVersion");
					s_StringValuePropertyList.Add("FirmwareVersion");
					s_StringValuePropertyList.Add("ProductNumber_Flowcell");
					s_StringValuePropertyList.Add("UVlamp_ProductNumber");
					s_StringValuePropertyList.Add("VISlamp_ProductNumber");
				}
				return s_StringValuePropertyList;
			}
		}

		/// <summary>
        /// Tries to convert the property value of the audit trail message to a numeric value.
        /// Like TryParseNumericValue() but with some improvements due to Chromeleon specifics.
		/// </summary>
		/// <param name="auditMessage">The identification of the audit trail message.</param>
		/// <param name="numericPropertyValue">The numeric value of the property value.</param>
		/// <returns><c>true</c> if the property value can be converted to a numeric value.</returns>
		public static bool TryParseNumericValueExt(AuditTrailMessage auditMessage, out double numericPropertyValue)
        {
			if (auditMessage == null)
        	{
				throw new ArgumentNullException(nameof(auditMessage));
			}
        	
			// double.TryParse writes 0 on failure, so NaN is set here and again below to make NaN
			// the only out value on any false return.
			numericPropertyValue = double.NaN;
			bool isNumericValue = false;
            switch (auditMessage.PropertyType)
            {
                case PropertyDataType.Character:
                {
                    isNumericValue = TryParseNumericValue(auditMessage.PropertyValue, out numericPropertyValue);
                    break;
                }
                // Undefined values are parsed unless the property is named in the exclusion set. A
                // null or empty name is never parsed.
                case PropertyDataType.Undefined:
                {
                    if (!string.IsNullOrEmpty(auditMessage.PropertyName) &&
                        !StringValuePropertyList.Contains(auditMessage.PropertyName))
                    {
                        isNumericValue = TryParseNumericValue(auditMessage.PropertyValue, out numericPropertyValue);
                    }

                    break;
                }
            }
            
            // Types other than Character and Undefined, such as String or Date, reach this point
            // with isNumericValue still false and return false.
            if (!isNumericValue)
            {
                numericPropertyValue = double.NaN;
                return false;
            }

            return true;
        }
        
        public static bool TryParseNumericValue(string propertyValue, out double numericValue)
        {
            // NumberStyles.Float allows surrounding whitespace, a sign, a decimal point and an
            // exponent, but no thousands separators. So "1.5E3" gives 1500 and "1,500" fails; null
            // also fails.
            return double.TryParse(propertyValue, NumberStyles.Float, CultureInfo.InvariantCulture,
                out numericValue);
        }

        /// <summary>
        /// Picks the report value type from PropertyType. String and Enum values stay text even
        /// when they look numeric, while Character and Date values become typed only if they parse.
        /// </summary>
        public static ReportValue EvaluateValue(AuditTrailMessage auditMessage)
        {
            if (auditMessage == null)
            {
                throw new ArgumentNullException(nameof(auditMessage));
            }

            double doubleValue;
            switch (auditMessage.PropertyType)
            {
                case PropertyDataType.Character:
                    {
                        if (TryParseNumericValue(auditMessage.PropertyValue, out doubleValue))
                        {
                            return new ReportValue(doubleValue);
                        }
                        break;
                    }
                case PropertyDataType.Date:
                    {
                        DateTime dateTimeValue;
                        if (DateTime.TryParse(auditMessage.PropertyValue, CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out dateTimeValue))
                        {
                            return new ReportValue(dateTimeValue);
                        }

                        break;
                    }
                case PropertyDataType.String:
                case PropertyDataType.Enum:
                    {
                        return new ReportValue(auditMessage.PropertyValue);
                    }
                // This covers Undefined and any other type. The extended rules are used, which for
                // non-Undefined types always fail and fall through to text.
                default: // Unknown, maybe corrupt audit trail data
                    {
                        if (TryParseNumericValueExt(auditMessage, out doubleValue))
                        {
                            return new ReportValue(doubleValue);
                        }

                        break;
                    }
            }

            // Reached when a Character, Date or default parse fails, so the raw text is still
            // reported instead of an error.
            return new ReportValue(auditMessage.PropertyValue);
        }
    }
}
