using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// The result of a test case for one injection and, for a test of peaks, one peak: the test value
    /// (aggregated over the values of the aggregated injections where the test aggregates), the reference
    /// values it was compared with, and the outcome.
    /// </summary>
    public class TestCaseResult
    {
        private readonly string m_Reason;

        internal TestCaseResult(ISystemSuitabilityTest test, IInjection injection, IPeak peak, Outcome outcome,
            ReportValue testValue, IList<ReportValue> aggregatedValues, ReportValue referenceValue1,
            ReportValue referenceValue2, string reason)
        {
            Test = test;
            Injection = injection;
            Peak = peak;
            Outcome = outcome;
            TestValue = testValue ?? new ReportValue(string.Empty);
            AggregatedValues = aggregatedValues ?? new ReportValue[0];
            ReferenceValue1 = referenceValue1;
            ReferenceValue2 = referenceValue2;
            m_Reason = reason;
        }

        public ISystemSuitabilityTest Test { get; }

        public IInjection Injection { get; }

        public IPeak Peak { get; }

        public Outcome Outcome { get; }

        public ReportValue TestValue { get; }

        /// <summary>
        /// The test values of the aggregated injections, oldest first (empty where the test does not aggregate).
        /// </summary>
        public IList<ReportValue> AggregatedValues { get; }

        public ReportValue ReferenceValue1 { get; }

        public ReportValue ReferenceValue2 { get; }

        /// <summary>
        /// The text a report shows for whether an injection meets the injection condition of a test.
        /// </summary>
        public static string GetInjectionConditionString(bool isSatisfied)
        {
            return isSatisfied.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Says why a test was not executed or is incomputable, or what was compared with what.
        /// </summary>
        public string GetMessage()
        {
            if (!Outcome.IsExecuted || Outcome.IsIncomputable)
                return string.Format(CultureInfo.CurrentCulture, "{0}: {1}", Outcome, m_Reason);
            string references = ReferenceValue2 == null
                ? ReferenceValue1.ToString()
                : string.Format(CultureInfo.CurrentCulture, "{0}, {1}", ReferenceValue1, ReferenceValue2);
            return string.Format(CultureInfo.CurrentCulture, "{0}: {1} {2} {3}", Outcome, TestValue,
                Test.Condition.Operator.ToLocalizedString(), references);
        }
    }
}
