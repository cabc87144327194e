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
