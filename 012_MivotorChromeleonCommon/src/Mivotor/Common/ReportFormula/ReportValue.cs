using System;
using System.Globalization;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// The value of a report formula or variable: a text, a number, a truth value, a time, another
    /// report object, or the error that kept it from being computed.
    /// </summary>
    public class ReportValue
    {
        /// <summary>
        /// The kinds of values. A value has one of the first kinds; variable descriptions and
        /// formula parameters also name the kinds they accept (any, not supported...). The other
        /// names are the ones the categories use for the same kinds.
        /// </summary>
        public enum ValueType
        {
            Error,
            Boolean,
            Number,
            String,
            Time,
            ReportObject,
            Image,
            Chromatogram,
            Table,
            Any,
            NonDefinedValue,
            NotSupported,
            NotCalculated,
            ComponentMissing,

            Bool = Boolean,
            LogicalType = Boolean,
            Numeric = Number,
            NumberType = Number,
            Double = Number,
            Decimal = Number,
            Integer = Number,
            IntegerValue = Number,
            Percent = Number,
            FloatingPoint = Number,
            Value = Number,
            RV_DOUBLE = Number,
            RV_BOOLEAN = Boolean,
            Text = String,
            StringValue = String,
            Literal = String,
            DateTime = Time,
            Date = Time,
            ErrorType = Error,
            Reference = ReportObject,
            Object = ReportObject,
            Dynamic = Any,
            Both = Any,
            Variable = Any,
            Expression = Any,
            Invalid = NonDefinedValue
        }

        private static readonly ReportValue s_True = new ReportValue(true);
        private static readonly ReportValue s_False = new ReportValue(false);

        private readonly object m_Value;
        private readonly ValueType m_Type;

        public ReportValue(string value)
        {
            m_Value = value ?? string.Empty;
            m_Type = ValueType.String;
        }

        public ReportValue(double value)
        {
            m_Value = value;
            m_Type = ValueType.Number;
        }

        public ReportValue(bool value)
        {
            m_Value = value;
            m_Type = ValueType.Boolean;
        }

        /// <summary>A time with a known time zone.</summary>
        public ReportValue(DateTimeOffset value)
            : this(new ReportDateTimeOffset(value, false))
        {
        }

        /// <summary>A time in the zone its kind says (local or universal).</summary>
        public ReportValue(DateTime value)
            : this(new ReportDateTimeOffset(value))
        {
        }

        public ReportValue(ReportDateTimeOffset value)
        {
            m_Value = value;
            m_Type = ValueType.Time;
        }

        public ReportValue(IReportObject value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            m_Value = value;
            m_Type = ValueType.ReportObject;
        }

        public ReportValue(Exception error)
        {
            if (error == null)
                throw new ArgumentNullException(nameof(error));
            m_Value = error;
            m_Type = ValueType.Error;
        }

        /// <summary>The value true.</summary>
        public static ReportValue True
        {
            get { return s_True; }
        }

        /// <summary>The value false.</summary>
        public static ReportValue False
        {
            get { return s_False; }
        }

        /// <summary>The error of a value that is not available.</summary>
        public static ReportValue NA
        {
            get { return new ReportValue(new FormulaEvaluationException("n.a.")); }
        }

        public ValueType Type
        {
            get { return m_Type; }
        }

        public bool IsString
        {
            get { return m_Type == ValueType.String; }
        }

        public bool IsNumeric
        {
            get { return m_Type == ValueType.Number; }
        }

        public bool IsBoolean
        {
            get { return m_Type == ValueType.Boolean; }
        }

        public bool IsTime
        {
            get { return m_Type == ValueType.Time; }
        }

        public bool IsObject
        {
            get { return m_Type == ValueType.ReportObject; }
        }

        public bool IsReportObject
        {
            get { return IsObject; }
        }

        public bool IsError
        {
            get { return m_Type == ValueType.Error; }
        }

        public string StringValue
        {
            get { return (string)m_Value; }
        }

        public double NumericValue
        {
            get { return (double)m_Value; }
        }

        public bool BooleanValue
        {
            get { return (bool)m_Value; }
        }

        /// <summary>True for the truth value true and for a number other than 0.</summary>
        public bool IsTrue
        {
            get
            {
                if (IsBoolean)
                    return BooleanValue;
                if (IsNumeric)
                    return NumericValue != 0;
                return false;
            }
        }

        /// <summary>The time in the local zone of this computer.</summary>
        public DateTime TimeValue
        {
            get { return TimeValueAdv.DateTimeOffset.LocalDateTime; }
        }

        /// <summary>The time with its offset and whether the offset is known.</summary>
        public ReportDateTimeOffset TimeValueAdv
        {
            get { return (ReportDateTimeOffset)m_Value; }
        }

        public IReportObject ObjectValue
        {
            get { return (IReportObject)m_Value; }
        }

        public IReportObject ReportObject
        {
            get { return ObjectValue; }
        }

        public IReportObject ReportObjectValue
        {
            get { return ObjectValue; }
        }

        public Exception Error
        {
            get { return (Exception)m_Value; }
        }

        public Exception ErrorValue
        {
            get { return Error; }
        }

        /// <summary>The value itself: a string, double, bool, <see cref="ReportDateTimeOffset"/>, report object or exception.</summary>
        public object Value
        {
            get { return m_Value; }
        }

        /// <summary>
        /// A value for a plain .NET value: texts, numbers of any numeric type, truth values, times
        /// and report objects; null (or a value of another kind, e.g. DBNull) gives null.
        /// </summary>
        public static ReportValue TryCreate(object value)
        {
            if (value == null)
                return null;
            if (value is ReportValue)
                return (ReportValue)value;
            if (value is string)
                return new ReportValue((string)value);
            if (value is bool)
                return new ReportValue((bool)value);
            if (value is DateTime)
                return new ReportValue((DateTime)value);
            if (value is DateTimeOffset)
                return new ReportValue((DateTimeOffset)value);
            if (value is ReportDateTimeOffset)
                return new ReportValue((ReportDateTimeOffset)value);
            if (value is IReportObject)
                return new ReportValue((IReportObject)value);
            if (value is Exception)
                return new ReportValue((Exception)value);
            if (value is Enum)
                return new ReportValue(value.ToString());
            if (value is IConvertible)
            {
                switch (((IConvertible)value).GetTypeCode())
                {
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        return new ReportValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    case TypeCode.Char:
                        return new ReportValue(value.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Orders two values: by kind first (truth values, numbers, times, texts, then the rest),
        /// then by value; texts by the current culture.
        /// </summary>
        public static int Compare(ReportValue x, ReportValue y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            if (x.m_Type != y.m_Type)
                return SortIndex(x.m_Type).CompareTo(SortIndex(y.m_Type));
            switch (x.m_Type)
            {
                case ValueType.Boolean:
                    return x.BooleanValue.CompareTo(y.BooleanValue);
                case ValueType.Number:
                    return x.NumericValue.CompareTo(y.NumericValue);
                case ValueType.Time:
                    return x.TimeValueAdv.CompareTo(y.TimeValueAdv);
                case ValueType.String:
                    return string.Compare(x.StringValue, y.StringValue, StringComparison.CurrentCulture);
                case ValueType.Error:
                    return string.Compare(x.Error.Message, y.Error.Message, StringComparison.CurrentCulture);
                default:
                    return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
            }
        }

        private static int SortIndex(ValueType type)
        {
            switch (type)
            {
                case ValueType.Boolean:
                    return 0;
                case ValueType.Number:
                    return 1;
                case ValueType.Time:
                    return 2;
                case ValueType.String:
                    return 3;
                case ValueType.ReportObject:
                    return 4;
                default:
                    return 5;
            }
        }

        /// <summary>
        /// The text of the value: numbers in the current culture, an object by its default value,
        /// an error by its message.
        /// </summary>
        public override string ToString()
        {
            switch (m_Type)
            {
                case ValueType.Number:
                    return NumericValue.ToString(CultureInfo.CurrentCulture);
                case ValueType.Boolean:
                    return BooleanValue ? "true" : "false";
                case ValueType.Time:
                    return TimeValueAdv.ToString();
                case ValueType.Error:
                    return Error.Message;
                case ValueType.ReportObject:
                    ReportValue defaultValue = ObjectValue.GetDefaultValue();
                    return defaultValue != null ? defaultValue.ToString() : string.Empty;
                default:
                    return StringValue;
            }
        }
    }
}
