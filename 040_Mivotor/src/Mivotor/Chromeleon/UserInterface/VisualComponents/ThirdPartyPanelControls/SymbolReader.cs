using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Defines a symbol reader class that converts data read from UI symbols into the correct data types.
    /// </summary>
    public static class SymbolReader
    {
        #region Public Methods
        /// <summary>
        /// Gets the boolean value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static bool GetBooleanValue(ISymbol symbol, string propertyName)
        {
            // Only an integer value of exactly 1 counts as true; 0, 2, and the -1 that
            // GetDoubleValue returns for a missing value all read as false.
            bool value = false;
            int intValue = GetIntValue(symbol, propertyName);
            value = (intValue == 1);
            return value;
        }

        /// <summary>
        /// Gets the length value from the specified symbol.
        /// </summary>
        /// <param name="symbol">The property symbol.</param>
        /// <param name="propertyName">Name of the property that holds length.</param>
        /// <returns></returns>
        public static Length GetLengthValue(ISymbol symbol, string propertyName)
        {
            double lengthValue = GetDoubleValue(symbol, propertyName);
            string unit = (Chromeleon.UserInterface.VisualComponents.PanelControls.SymbolHelper.GetUnit(symbol));

            // Millimeters is the default for any unit other than "m", including an empty or
            // unrecognized unit. The comparison is case-sensitive, so "M" is also read as
            // millimeters.
            Length l = Length.FromMillimeters(lengthValue);

            switch(unit)
            {
                case "m":
                    l = Length.FromMeters(lengthValue);
                    break;
                default:
                    break;
            }

            return l;
        }

        /// <summary>
        /// Gets the date time value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static DateTime GetDateTimeValue(ISymbol symbol, string propertyName)
        {
            string timeValue = GetStringValue(symbol, propertyName);
            DateTime time;
            // An empty or unparsable text yields DateTime.MinValue rather than an exception.
            // Callers should treat MinValue as "no date". Parsing uses the current culture's date
            // format.
            if (string.IsNullOrEmpty(timeValue) || !DateTime.TryParse(timeValue, out time))
            {
                time = DateTime.MinValue;
            }

            return time;
        }

        /// <summary>
        /// Gets the string property value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The string value.</returns>
        public static string GetStringValue(ISymbol symbol, string propertyName)
        {
            IStringProperty strProperty = null;
            string propValue = string.Empty;
            try
            {
                // Any failure, such as a missing child, a wrong property type, or an exception
                // from the symbol, leaves the result as an empty string, never null. Non-empty
                // text is returned trimmed.
                if (!string.IsNullOrEmpty(propertyName))
                {
                    strProperty = symbol.Child(propertyName) as IStringProperty;
                    if (strProperty != null && strProperty.OnlineSymbolValue != null)
                    {
                        IStringValue propertyValue = strProperty.OnlineSymbolValue as IStringValue;
                        if (propertyValue != null && !string.IsNullOrEmpty(propertyValue.Value))
                        {
                            propValue = propertyValue.Value.Trim();
                        }
                    }
                }
            }
            catch
            {
                propValue = string.Empty;
            }

            return propValue;
        }

        /// <summary>
        /// Gets the IP address.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static IPAddress GetIPAddress(ISymbol symbol, string propertyName)
        {
            string address = GetStringValue(symbol, propertyName);
            IPAddress ipAddress = null;
            if (!string.IsNullOrEmpty(address))
            {
                // The result stays null when the text is empty or is not a valid IPv4 or IPv6
                // address. The return value of TryParse is not needed because the out value is
                // null on failure.
                IPAddress.TryParse(address, out ipAddress);
            }

            return ipAddress;
        }

        /// <summary>
        /// Gets the percentage value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static double GetPercentageValue(ISymbol symbol, string propertyName)
        {
            // Convert to percentage format is 0.0 - 1.0
            double value = GetDoubleValue(symbol, propertyName);
            // The reading is divided by 100. For example, 87 becomes 0.87. A missing value (-1)
            // gives -0.01.
            return value / 100;
        }

        /// <summary>
        /// Gets the double property value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The double value.</returns>
        public static double GetDoubleValue(ISymbol symbol, string propertyName)
        {
            // The value -1 marks "no value": no numeric child, no online value, or a null value.
            // It cannot be told apart from a genuine reading of -1.
            double propValue = -1;
            // Unlike GetStringValue, this method does not catch exceptions, and a null or empty
            // propertyName goes straight to Child.
            INumericProperty doubleProperty = symbol.Child(propertyName) as INumericProperty;
            if (doubleProperty != null)
            {
                INumericValue propertyValue = (doubleProperty.OnlineSymbolValue as INumericValue);
                if (propertyValue != null && propertyValue.Value != null)
                {
                    propValue = propertyValue.Value.Value;
                }
            }

            return propValue;
        }

        /// <summary>
        /// Gets the int property value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The int value.</returns>
        public static int GetIntValue(ISymbol symbol, string propertyName)
        {
            // The cast truncates toward zero, so 2.9 becomes 2 and -0.5 becomes 0. A missing value
            // gives -1.
            int propValue = (int)GetDoubleValue(symbol, propertyName);
            return propValue;
        }

        /// <summary>
        /// Gets the MAC address.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static byte[] GetMACAddress(ISymbol symbol, string propertyName)
        {
            List<byte> macAddress = new List<byte>();
            string address = GetStringValue(symbol, propertyName);
            // Split never returns an empty array, so the Length check is always true. An empty
            // address gives one empty segment, which fails to parse and yields an empty result.
            string[] addressList = address.Split(new char[] { ':' });
            if (addressList.Length > 0)
            {
                foreach (string addr in addressList)
                {
                    byte data;
                    // Each colon-separated segment is parsed as hex, so "0A:1b:FF" gives {0x0A,
                    // 0x1B, 0xFF}. The number of segments is not checked to be six.
                    if (byte.TryParse(addr, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out data))
                    {
                        macAddress.Add(data);
                    }
                    else
                    {
                        // Clear out incomplete mac so it doesn't mess up the entire thing
                        macAddress.Clear();
                        break;
                    }
                }
            }

            return macAddress.ToArray();
        }

        /// <summary>
        /// Gets the pressure value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static Pressure GetPressureValue(ISymbol symbol, string propertyName)
        {
            double value = GetDoubleValue(symbol, propertyName);
            string units = GetUnitsForSymbol(symbol);
            // Kilopascals are the default for any unit other than BAR or PSI, compared
            // case-insensitively. A null unit from GetUnit would throw at ToUpper.
            Pressure pressure = Pressure.FromKPA(value);

            switch (units.ToUpper())
            {
                case "BAR":
                    pressure = Pressure.FromBar(value);
                    break;
                case "PSI":
                    pressure = Pressure.FromPSI(value);
                    break;
                default:
                    break;
            }

            return pressure;
        }

        /// <summary>
        /// Gets the voltage value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static Voltage GetVoltageValue(ISymbol symbol, string propertyName)
        {
            double voltageValue = GetDoubleValue(symbol, propertyName);
            string unit = (Chromeleon.UserInterface.VisualComponents.PanelControls.SymbolHelper.GetUnit(symbol));

            // Volts are the default. MV and KV are matched case-insensitively, so "mV" and "kV"
            // are both handled.
            Voltage v = Voltage.FromVolts(voltageValue);

            switch (unit.ToUpper())
            {
                case("MV"):
                    v = Voltage.FromMillivolts(voltageValue);
                    break;
                case("KV"):
                    v = Voltage.FromKilovolts(voltageValue);
                    break;
                default:
                    break;
            }
            return v;
        }

        /// <summary>
        /// Gets the temperature value.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static Temperature GetTemperatureValue(ISymbol symbol, string propertyName)
        {
            double valueTemp = GetDoubleValue(symbol, propertyName);
            string units = GetUnitsForSymbol(symbol);
            Temperature temp = Temperature.FromCelsius(valueTemp); // Default to Celsius

            // Only "F" and "K" are recognized. Longer spellings such as "°F" fall through to the
            // Celsius default.
            switch(units.ToUpper())
            {
                case "F":
                    temp = Temperature.FromFahrenheit(valueTemp);
                    break;
                case "K":
                    temp = Temperature.FromKelvin(valueTemp);
                    break;
                default:
                    break;
            }
            return temp;
        }

        /// <summary>
        /// Gets the units for symbol.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <returns></returns>
        public static string GetUnitsForSymbol(ISymbol symbol)
        {
            return Chromeleon.UserInterface.VisualComponents.PanelControls.SymbolHelper.GetUnit(symbol);
        }
        #endregion
    }
}
