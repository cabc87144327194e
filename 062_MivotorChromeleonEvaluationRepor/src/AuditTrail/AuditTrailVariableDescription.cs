/*
 * Describes one audit trail device property for report variables. From a single message it
 * captures device, property name and unit, infers a report value type and derives a default
 * display format. The value type follows the declared PropertyType, but types outside Character,
 * String, Enum and Date are judged by trying to parse the value. The default format copies the
 * number of decimal places of that sample value. Other members split the dot-separated device path
 * to find a sub-device or rebuild the path up to it, and Description builds a spaced label from
 * camel-case names.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    public class AuditTrailVariableDescription
    {
        /// <summary>
        /// Split delimiters for the dot-separated device path; the separator comes from
        /// FullSpecifiedNameExtensions.
        /// </summary>
        private static char[] Separators = new char[] {FullSpecifiedNameExtensions.Separator};
        private string m_Device;
        private string m_PropertyName;
        private string m_Unit;
        private ReportValue.ValueType m_ValueType;
        private string m_DefaultFormat;

        public string Device => m_Device;

        public string PropertyName => m_PropertyName;

        public string Unit => m_Unit;

        /// <summary>
        /// Always yields a string literal for a formula: the unit passed through
        /// StringHelper.Quote, or the empty literal "" when there is no unit.
        /// </summary>
        public string UnitFormula
        {
            get
            {
                if (!string.IsNullOrEmpty(Unit))
                {
                    return StringHelper.Quote(Unit);
                }
                else
                {
                    return "\"\"";
                }
            }
        }

        public ReportValue.ValueType ValueType => m_ValueType;

        public string DefaultFormat => m_DefaultFormat;

        public string Path => String.Format(CultureInfo.InvariantCulture, "{0}.{1}", Device, PropertyName);

        public string Description
        {
            get
            {
                // With PropertyName "GradientEndValue" and Device "PumpModule", this gives
                // "Gradient End Value (Pump Module)".
                string result = String.Format(CultureInfo.InvariantCulture, "{0} ({1})", PropertyName, Device);
                // Walking backward means a space inserted at i shifts only characters already
                // visited. A space is added only where an ASCII uppercase letter follows a
                // lowercase one, so "UVlamp" stays unchanged.
                for (int i = result.Length - 1; i > 0; i--)
                {
                    if ('A' <= result[i] && result[i] <= 'Z' &&
                        'a' <= result[i-1] && result[i-1] <= 'z')
                    {
                        result = result.Substring(0, i) + ' ' + result.Substring(i);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The message is dereferenced directly, so it must not be null. The value type is computed
        /// first because the default format depends on it.
        /// </summary>
        public AuditTrailVariableDescription(AuditTrailMessage auditMessage)
        {
            this.m_Device = auditMessage.Device;
            this.m_PropertyName = auditMessage.PropertyName;
            this.m_Unit = auditMessage.PropertyUnit;
            this.m_ValueType = EvaluateValueType(auditMessage);
            this.m_DefaultFormat = this.EvaluateDefaultFormat(auditMessage, this.m_ValueType);
        }

        /// <summary>
        /// Matches whole dot-separated segments, ignoring case, so "Pump.Left" contains "left" but
        /// not "Pu". It throws ArgumentException when either string is null or empty.
        /// </summary>
        public bool HasSubDevice(string identifier)
        {
            return this.Device.ContainsSubName(identifier);
        }

        public bool HasSubPropertyName(string identifier)
        {
            return this.PropertyName.ContainsSubName(identifier);
        }

        /// <summary>
        /// Returns the zero-based index of the first segment equal to identifier, ignoring case, or
        /// -1 if none matches. For "Pump.Left.Valve" and "left" it returns 1.
        /// </summary>
        public int IndexSubDevice(string identifier)
        {
            var subDevices = Device.Split(Separators);
            for (int index = 0; index < subDevices.Length; index++)
            {
                var subDevice = subDevices[index];
                if (subDevice.Equals(identifier, StringComparison.InvariantCultureIgnoreCase))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Joins segments 0 through subDeviceIndex. For "Pump.Left.Valve", index 1 gives
        /// "Pump.Left", a negative index gives "", and an index past the end gives the whole
        /// device.
        /// </summary>
        public string SubDevicePath(int subDeviceIndex)
        {
            string result = string.Empty;

            var subDevices = Device.Split(Separators);
            for (int index = 0; index < subDevices.Length && index <= subDeviceIndex; index++)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += FullSpecifiedNameExtensions.Separator;
                }
                result += subDevices[index];
            }

            return result;
        }

		private static ReportValue.ValueType EvaluateValueType(AuditTrailMessage auditMessage)
        {
            if (auditMessage == null)
            {
                return ReportValue.ValueType.Invalid;
            }

            switch (auditMessage.PropertyType)
            {
                case PropertyDataType.Character:
                    {
                        return ReportValue.ValueType.Numeric;
                    }
                case PropertyDataType.String:
                case PropertyDataType.Enum:
                    {
                        return ReportValue.ValueType.String;
                    }
				case PropertyDataType.Date:
					{
						return ReportValue.ValueType.DateTime;
					}
				// Here the extended parse applies: an Undefined property not in the exclusion set
				// counts as numeric if its value parses, and everything else counts as String.
				default:
                	{
						// Actually we should check the PropertyType but often this is string but the value is a number!
						if (HasNumericValueExt(auditMessage))
						{
							return ReportValue.ValueType.Numeric;
						}
						return ReportValue.ValueType.String;
					}
            }
		}

        /// <summary>
        /// Evaluates the default format string based on the value type and the number of digits.
        /// </summary>
        /// <param name="auditMessage">The audit trail message.</param>
        /// <param name="valueType">The value type.</param>
        /// <returns>The default format string.</returns>
        private string EvaluateDefaultFormat(AuditTrailMessage auditMessage, ReportValue.ValueType valueType)
        {
            if (auditMessage == null)
            {
                return String.Empty;
            }

            switch (valueType)
            {
                case ReportValue.ValueType.Numeric:
                    // A Character property whose value does not parse is still typed Numeric, but
                    // it gets no format and falls through to the empty string.
                    if (IsNumericValue(auditMessage.PropertyValue))
                    {
                        int decimalPlaces = EvaluateDecimalPlaces(auditMessage.PropertyValue);
                        return NumberFormatInfo(decimalPlaces);
                    }
                    break;
                case ReportValue.ValueType.DateTime:
                    return Constants.DateTimeFormat;
            }

            return String.Empty;
        }

        /// <summary>
        /// Evaluates the number of decimal places from the property value.
        /// </summary>
        /// <param name="propertyValue">The string representation of the value.</param>
        /// <returns>The number of decimal places.</returns>
        private static int EvaluateDecimalPlaces(string propertyValue)
        {
            // Counts the characters after the last dot. "12.500" gives 3, keeping trailing zeros;
            // "12." and "7" both give 0.
            int index = propertyValue.LastIndexOf('.');
            if ((index >= 0) && (index < propertyValue.Length - 1))
            {
                return propertyValue.Length - index - 1;
            }

            return 0;
        }

        /// <summary>
        /// Creates a number format specifier with the specified decimal places.
        /// </summary>
        /// <param name="decimalPlaces">The number of decimal places.</param>
        /// <returns>The number format specifier.</returns>
        private string NumberFormatInfo(int decimalPlaces)
        {
            // Each decimal place adds one "0" after the point: 3 gives "0.000", and 0 gives just
            // "0".
            string result = "0"; // At least one digit will be displayed.
            if (decimalPlaces == 0)
            {
                return result;
            }

            result += ".";
            for (int index = 0; index < decimalPlaces; index++)
            {
                result += "0";
            }
            return result;
        }

        /// <summary>
        /// Applies the property-type rules of TryParseNumericValueExt, whereas IsNumericValue below
        /// only parses the string.
        /// </summary>
        private static bool HasNumericValueExt(AuditTrailMessage auditMessage)
        {
            double doubleValue;
            return AuditTrailMessageHelpers.TryParseNumericValueExt(auditMessage, out doubleValue);
        }

        private static bool IsNumericValue(string propertyValue)
        {
            double doubleValue;
            return AuditTrailMessageHelpers.TryParseNumericValue(propertyValue, out doubleValue);
        }
    }
}
