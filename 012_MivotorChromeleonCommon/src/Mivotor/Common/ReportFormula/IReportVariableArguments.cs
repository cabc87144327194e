using System.Collections.Generic;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// The arguments a formula passes to a variable, e.g. the 2 of "peak.area(2)".
    /// </summary>
    public interface IReportVariableArguments
    {
        int Count { get; }

        ReportValue this[int index] { get; }
    }

    /// <summary>
    /// Arguments held in a list.
    /// </summary>
    public class ReportVariableArguments : IReportVariableArguments
    {
        private static readonly ReportVariableArguments s_Empty = new ReportVariableArguments();

        private readonly IList<ReportValue> m_Arguments;

        /// <summary>No arguments.</summary>
        public static ReportVariableArguments Empty
        {
            get { return s_Empty; }
        }

        public ReportVariableArguments(params ReportValue[] arguments)
        {
            m_Arguments = arguments ?? new ReportValue[0];
        }

        /// <summary>Arguments of plain values (texts, numbers, truth values, times, enumerations by name); null gives an empty text.</summary>
        public static ReportVariableArguments CreateFromObjects(params object[] values)
        {
            var arguments = new ReportValue[values == null ? 0 : values.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                arguments[i] = ReportValue.TryCreate(values[i]);
                if (arguments[i] == null)
                {
                    if (values[i] != null)
                        throw new System.ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "A value of type {0} cannot be an argument.", values[i].GetType()), nameof(values));
                    arguments[i] = new ReportValue(string.Empty);
                }
            }
            return new ReportVariableArguments(arguments);
        }

        public int Count
        {
            get { return m_Arguments.Count; }
        }

        public ReportValue this[int index]
        {
            get { return m_Arguments[index]; }
        }
    }
}
