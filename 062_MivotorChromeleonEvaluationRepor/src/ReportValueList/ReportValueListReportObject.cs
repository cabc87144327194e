/*
 * Answers report formula queries on a fixed list of values. The constructor copies the values, and
 * GetValue maps a variable identifier to one statistic over that list, computed afresh on each
 * call by the list extension methods. The identifiers and their descriptions come from the shared
 * ReportValueListReportCategory instance.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList
{
    /// <summary>
    /// A list of report values answering the statistics of <see cref="ReportValueListReportCategory"/>.
    /// </summary>
    public class ReportValueListReportObject : ReportObjectBase
    {
        private readonly IList<ReportValue> m_Values;

        public ReportValueListReportObject(IEnumerable<ReportValue> values)
        {
            // A null sequence becomes an empty list. ToList takes a snapshot, so later changes to
            // the caller's collection do not change the statistics.
            m_Values = (values ?? Enumerable.Empty<ReportValue>()).ToList();
        }

        public override IReportObjectDescription Description
        {
            get { return ReportValueListReportCategory.NeutralInstance; }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Matching goes through GetIdCaseInsensitively of the category, and its result is
            // compared with the exact constants below.
            switch (((ReportValueListReportCategory)Description).GetIdCaseInsensitively(identifier))
            {
                case ReportValueListReportCategory.AverageId:
                    return m_Values.Average();
                case ReportValueListReportCategory.CountId:
                    return m_Values.CountNumbers();
                case ReportValueListReportCategory.MaximumId:
                    return m_Values.Max();
                case ReportValueListReportCategory.MinimumId:
                    return m_Values.Min();
                case ReportValueListReportCategory.RangeId:
                    return m_Values.Range();
                case ReportValueListReportCategory.RelativeRangeId:
                    return m_Values.RelativeRange();
                case ReportValueListReportCategory.StandardDeviationId:
                    return m_Values.StandardDeviation();
                case ReportValueListReportCategory.RelativeStandardDeviationId:
                    return m_Values.RelativeStandardDeviation();
                case ReportValueListReportCategory.SumId:
                    return m_Values.Sum();
                // Any other identifier yields the value from UnknownVariableError, tagged with
                // "valueList" and the identifier, instead of throwing an exception.
                default:
                    return UnknownVariableError("valueList", identifier);
            }
        }
    }
}
