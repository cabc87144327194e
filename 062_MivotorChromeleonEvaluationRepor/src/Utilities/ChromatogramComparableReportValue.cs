/*
 * Sorts report values that belong to a chromatogram. When ComparableReportValue finds the report
 * values equal, the chromatogram names break the tie, compared with the IgnoreCase flag passed to
 * the base.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public class ChromatogramComparableReportValue : ComparableReportValue
    {
        public ChromatogramComparableReportValue(IChromatogram chromatogram, ReportValue sortResult, bool ignoreCase,
            bool cm6SortOrder) : base(sortResult, ignoreCase, cm6SortOrder)
        {
            Chromatogram = chromatogram;
        }

        public IChromatogram Chromatogram { get; private set; }

        protected override int CompareObjects(ComparableReportValue other)
        {
            var otherReport = other as ChromatogramComparableReportValue;
            return String.Compare(Chromatogram.Name, otherReport.Chromatogram.Name, IgnoreCase);
        }
    }
}
