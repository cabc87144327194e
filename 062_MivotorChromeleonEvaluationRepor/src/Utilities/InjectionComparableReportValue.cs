/*
 * Wraps an injection's sort result so injections can be sorted by that result. CompareObjects
 * supplies the name comparison used to break ties.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>Keeps the sort result of an injection; injections of equal results are ordered by name.</summary>
    public class InjectionComparableReportValue : ComparableReportValue
    {
        public InjectionComparableReportValue(IInjection injection, ReportValue sortResult, bool ignoreCase,
            bool cm6SortOrder) : base(sortResult, ignoreCase, cm6SortOrder)
        {
            Injection = injection;
        }

        public IInjection Injection { get; private set; }

        protected override int CompareObjects(ComparableReportValue other)
        {
            // The cast assumes both sides wrap injections, so comparing with another
            // ComparableReportValue type throws InvalidCastException. Names are compared with
            // culture rules, honouring IgnoreCase.
            var otherReport = (InjectionComparableReportValue) other;
            return String.Compare(Injection.Name, otherReport.Injection.Name, IgnoreCase);
        }
    }
}
