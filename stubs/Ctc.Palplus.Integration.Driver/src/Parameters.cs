// Stand-in for the PAL integration driver library: named parameter values (with optional units)
// passed to and read from the device's methods and modules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ctc.Palplus.Integration.Driver
{
    public class ParameterCollection
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private readonly Dictionary<string, string> m_units = new Dictionary<string, string>();

        public IEnumerable<string> ParameterNames
        {
            get { return m_values.Keys.ToList(); }
        }

        public bool HasParameter(string name)
        {
            return m_values.ContainsKey(name);
        }

        /// <summary>The value of the parameter, or null when there is none.</summary>
        public object this[string name]
        {
            get { return GetValue(name); }
        }

        public object GetValue(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The numeric value of the parameter; the unit must be the one it was stored with.
        /// </summary>
        public double GetValue(string name, string unit)
        {
            string storedUnit = GetUnit(name);
            if (!string.IsNullOrEmpty(storedUnit) && !string.IsNullOrEmpty(unit) && storedUnit != unit)
            {
                throw new ArgumentException(string.Format("Parameter '{0}' is stored in {1}, not {2}.", name, storedUnit, unit));
            }
            return Convert.ToDouble(GetValue(name));
        }

        public string GetUnit(string name)
        {
            string unit;
            return m_units.TryGetValue(name, out unit) ? unit : null;
        }

        public void SetValue(string name, object value)
        {
            m_values[name] = value;
            m_units.Remove(name);
        }

        public void SetValue(string name, Uri value)
        {
            SetValue(name, (object)value);
        }

        public void SetValue(string name, double value, string unit)
        {
            m_values[name] = value;
            m_units[name] = unit;
        }
    }

    /// <summary>Which value of a parameter definition to read.</summary>
    public enum ParameterAttribute
    {
        Default,
        MinimumValue,
        MaximumValue,
    }

    public static class TextStreamExtensions
    {
        /// <summary>A reader over the text, as the driver loads scripts from.</summary>
        public static TextReader ToTextStream(this string text)
        {
            return new StringReader(text ?? string.Empty);
        }
    }
}
