using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// The parts of a system suitability test definition applied to the data: which injections a test
    /// looks at, which channel and peaks, and which injections it aggregates over.
    /// </summary>
    public static class SystemSuitabilityTestExtensions
    {
        /// <summary>
        /// Whether the specification accepts the injection: all injections, those of one injection type,
        /// those whose property meets the property condition, or those for which the custom condition is true.
        /// </summary>
        public static bool IsSatisfiedBy(this IInjectionSpecification specification, IFormulaEvaluator evaluator,
            IInjection injection)
        {
            switch (specification.Mode)
            {
                case InjectionSpecificationMode.AllInjections:
                    return true;
                case InjectionSpecificationMode.ByInjectionType:
                    double? type = injection.Type == null ? null : injection.Type.Value;
                    return type.HasValue && (int)type.Value == (int)specification.InjectionType;
                case InjectionSpecificationMode.ByProperty:
                    return specification.PropertyCondition.IsSatisfiedBy(evaluator, injection, injection);
                case InjectionSpecificationMode.ByCustomCondition:
                    return evaluator.EvaluateForInjection(injection, specification.CustomCondition).IsTrue;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Whether the property of <paramref name="injection"/> compares with the compare value, which is
        /// computed for <paramref name="referenceInjection"/> (so that a compare value can name a property of
        /// the injection a test is run for).
        /// </summary>
        public static bool IsSatisfiedBy(this IInjectionPropertyCondition condition, IFormulaEvaluator evaluator,
            IInjection injection, IInjection referenceInjection)
        {
            ReportValue value = evaluator.EvaluateForInjection(injection, condition.Property.Value);
            if (value.IsError)
                return false;
            ReportValue compareValue = evaluator.EvaluateForInjection(referenceInjection, condition.CompareValueFormula, value.Type);
            return ReportValueComparer.Compare(value, condition.ComparisonOperator, compareValue) == true;
        }

        /// <summary>
        /// The signal the test looks at: the one named, or the preferred channel of the injection's
        /// sequence (the first signal where none is preferred or it is missing). Null where there is none.
        /// </summary>
        public static ISignal SelectSignal(this IChannelSpecification specification, IInjection injection)
        {
            ISignalList signals = injection.Signals;
            if (signals == null || signals.Count == 0)
                return null;
            ISignal signal;
            if (specification.Mode == ChannelSpecificationMode.ByName)
                return signals.TryGetValue(specification.Name.Value ?? string.Empty, out signal) ? signal : null;
            var sequence = injection.Parent as ISequence;
            string preferred = sequence == null ? null : sequence.PreferredChannel;
            if (!string.IsNullOrEmpty(preferred) && signals.TryGetValue(preferred, out signal))
                return signal;
            return signals[0];
        }

        /// <summary>
        /// The peaks of the chromatogram the test is evaluated for: the peak of the name or number, the
        /// peak with the highest or lowest value of the property formula, the identified peaks, or all peaks.
        /// </summary>
        public static IEnumerable<IPeak> SelectPeaks(this IPeakSpecification specification, IFormulaEvaluator evaluator,
            IChromatogram chromatogram)
        {
            IPeakList peaks = chromatogram.Peaks;
            if (peaks == null)
                return Enumerable.Empty<IPeak>();
            switch (specification.Mode)
            {
                case PeakSpecificationMode.ByName:
                    return NotNull(peaks.GetPeakByName(specification.Name.Value));
                case PeakSpecificationMode.ByNumber:
                    double? number = specification.Number.Value;
                    if (!number.HasValue || number.Value < 1 || number.Value > peaks.Count)
                        return Enumerable.Empty<IPeak>();
                    return new[] { peaks[(int)number.Value - 1] };
                case PeakSpecificationMode.ByHighestPropertyValue:
                case PeakSpecificationMode.ByLowestPropertyValue:
                    return NotNull(SelectExtremePeak(specification, evaluator, peaks));
                case PeakSpecificationMode.AllIdentifiedPeaks:
                    return peaks.Where(peak => peak.AssignedComponent != null).ToList();
                default:
                    return peaks.ToList();
            }
        }

        /// <summary>
        /// Finds the peak that matches <paramref name="referencePeak"/> in another chromatogram (of an
        /// aggregated injection): the peak the specification selects there where it selects one peak, else
        /// the peak of the same name.
        /// </summary>
        public static Func<IChromatogram, IPeak> GetPeakSelector(this IPeakSpecification specification,
            IFormulaEvaluator evaluator, IPeak referencePeak)
        {
            return chromatogram =>
            {
                if (referencePeak == null || chromatogram == null || chromatogram.Peaks == null)
                    return null;
                if (referencePeak.Chromatogram == chromatogram)
                    return referencePeak;
                switch (specification.Mode)
                {
                    case PeakSpecificationMode.ByName:
                    case PeakSpecificationMode.ByNumber:
                    case PeakSpecificationMode.ByHighestPropertyValue:
                    case PeakSpecificationMode.ByLowestPropertyValue:
                        return specification.SelectPeaks(evaluator, chromatogram).FirstOrDefault();
                    default:
                        return string.IsNullOrEmpty(referencePeak.Name) ? null : chromatogram.Peaks.GetPeakByName(referencePeak.Name);
                }
            };
        }

        /// <summary>
        /// The injections a test aggregates over for <paramref name="baseInjection"/>, in the order of their
        /// list: the base injection and those before it that meet the aggregated injection condition (its
        /// compare value computed for the base injection), the last ones up to the maximum number.
        /// </summary>
        public static List<IInjection> Collect(this IAggregation aggregation, IFormulaEvaluator evaluator,
            IInjection baseInjection)
        {
            var collected = new List<IInjection>();
            IList<IDataItem> list = baseInjection.ContainingList;
            int index = list == null ? -1 : list.IndexOf(baseInjection);
            IEnumerable<IInjection> candidates = index < 0
                ? new[] { baseInjection }
                : list.Take(index + 1).OfType<IInjection>();
            foreach (IInjection candidate in candidates)
            {
                if (!aggregation.UseAggregatedInjectionCondition
                    || aggregation.AggregatedInjectionCondition.IsSatisfiedBy(evaluator, candidate, baseInjection))
                {
                    collected.Add(candidate);
                }
            }
            double? maximum = aggregation.MaximumNumberOfInjections.Value;
            if (maximum.HasValue && maximum.Value >= 1 && collected.Count > maximum.Value)
                collected.RemoveRange(0, collected.Count - (int)maximum.Value);
            return collected;
        }

        /// <summary>
        /// The worst of the executed results, or null where none was executed.
        /// </summary>
        public static TestCaseResult WorstOrNull(this IEnumerable<TestCaseResult> results)
        {
            TestCaseResult worst = null;
            foreach (TestCaseResult result in results)
            {
                if (result.Outcome.IsExecuted && (worst == null || result.Outcome.Severity > worst.Outcome.Severity))
                    worst = result;
            }
            return worst;
        }

        private static IPeak SelectExtremePeak(IPeakSpecification specification, IFormulaEvaluator evaluator,
            IPeakList peaks)
        {
            var formula = new ReportFormula(specification.ExtremizedProperty.Value ?? string.Empty);
            bool highest = specification.Mode == PeakSpecificationMode.ByHighestPropertyValue;
            IPeak selected = null;
            double extreme = 0;
            foreach (IPeak peak in peaks)
            {
                ReportValue value = evaluator.Evaluate(evaluator.CreateContext(peak), formula);
                if (!value.IsNumeric)
                    continue;
                if (selected == null || (highest ? value.NumericValue > extreme : value.NumericValue < extreme))
                {
                    selected = peak;
                    extreme = value.NumericValue;
                }
            }
            return selected;
        }

        private static IEnumerable<IPeak> NotNull(IPeak peak)
        {
            return peak == null ? Enumerable.Empty<IPeak>() : new[] { peak };
        }
    }
}
