using System;
using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// The value of a report formula or variable: a text, a number, another report object, or the
    /// error that kept it from being computed.
    /// </summary>
    public class ReportValue
    {
        private readonly object m_Value;

        public ReportValue(string value)
        {
            m_Value = value ?? string.Empty;
        }

        public ReportValue(double value)
        {
            m_Value = value;
        }

        public ReportValue(IReportObject value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            m_Value = value;
        }

        public ReportValue(Exception error)
        {
            if (error == null)
                throw new ArgumentNullException(nameof(error));
            m_Value = error;
        }

        public bool IsString
        {
            get { return m_Value is string; }
        }

        public bool IsNumeric
        {
            get { return m_Value is double; }
        }

        public bool IsObject
        {
            get { return m_Value is IReportObject; }
        }

        public bool IsError
        {
            get { return m_Value is Exception; }
        }

        public string StringValue
        {
            get { return (string)m_Value; }
        }

        public double NumericValue
        {
            get { return (double)m_Value; }
        }

        public IReportObject ObjectValue
        {
            get { return (IReportObject)m_Value; }
        }

        public Exception Error
        {
            get { return (Exception)m_Value; }
        }

        /// <summary>
        /// The text of the value: numbers in the current culture, an object by its default value,
        /// an error by its message.
        /// </summary>
        public override string ToString()
        {
            if (IsNumeric)
                return NumericValue.ToString(CultureInfo.CurrentCulture);
            if (IsError)
                return Error.Message;
            if (IsObject)
            {
                ReportValue defaultValue = ObjectValue.GetDefaultValue();
                return defaultValue != null ? defaultValue.ToString() : string.Empty;
            }
            return StringValue;
        }
    }
}
