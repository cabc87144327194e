/*
 * Computes the retention-time search window used to match a component to a peak in a chromatogram.
 * The static entry points wrap the chromatogram in a Context, which caches the injection, channel,
 * injection-lock time and UV spectrum evaluator on first use. ComputeWindow asks the context for
 * an expected retention time (from a retention time standard, an average over previous injections,
 * or the component's configured time), turns it into an absolute time using the reference peak
 * when retention is relative, and then derives the window width. If any of these steps yields
 * null, no window is returned. Reference peaks come from the chromatogram's own peaks or, on
 * component trace channels, from the reference component's quantification trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching
{
    public static class SearchWindowEvaluator
    {
        /// <summary>
        /// A null component yields null here, while Context.GetReferencePeakOfComponent throws for
        /// it. A fresh Context is built on every call, so nothing cached carries over between
        /// calls.
        /// </summary>
        internal static IPeak GetReferencePeakOfComponent(IChromatogram chromatogram, IComponent component)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }

            if (component == null)
            {
                return null;
            }

            var context = new Context(chromatogram);

            return context.GetReferencePeakOfComponent(component);
        }

        /// <summary>
        /// On a channel that is not a component trace, this returns the given chromatogram itself.
        /// On a component trace it returns the reference component's quantification trace from the
        /// chromatogram's injection, or null when the component has no reference component or no
        /// such trace exists.
        /// </summary>
        internal static IChromatogram GetReferencePeakChromatogramOfComponent(IChromatogram chromatogram, IComponent component)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }

            if (component == null)
            {
                return null;
            }

            var context = new Context(chromatogram);

            return context.GetChromatogramOfReferenceComponent(chromatogram.Injection, component);
        }

        /// <summary>
        /// Both arguments are required here. A null result means no window could be determined, and
        /// matching then runs without a search window constraint.
        /// </summary>
        public static RetentionWindow ComputeWindow(IChromatogram chromatogram, IComponent component)
        {
            if (chromatogram == null)   { throw new ArgumentNullException("chromatogram");   }
            if (component == null)      { throw new ArgumentNullException("component");      }

            return ComputeWindow(new Context(chromatogram), component);
        }

        /// <summary>
        /// Example with Relative retention: an expected value of 50 and a reference peak apex at
        /// 4.0 give 50 * 4.0 / 100 = 2.0. With a Relative window width of 10, the width is 2.0 * 10
        /// / 100 = 0.2, giving RetentionWindow(2.0, 0.2).
        /// </summary>
        internal static RetentionWindow ComputeWindow(Context context, IComponent component)
        {
            var expectedRt = context.GetExpectedRetentionTime(component);
            if (expectedRt.HasValue)
            {
                var absoluteExpectedRt = context.GetAbsoluteExpectedRetentionTime(component, expectedRt.Value);

                if (absoluteExpectedRt.HasValue)
                {
                    var window = Context.GetAbsoluteRetentionWindow(component, absoluteExpectedRt.Value);

                    return new RetentionWindow(absoluteExpectedRt.Value, window);
                }
            }

            // If window couldn't be determined run without search window constraint
            return null;
        }



        /// <summary>
        /// Per-chromatogram evaluation state. Derived values are computed lazily and cached in the
        /// instance. GetExpectedRetentionTime creates a separate Context for each previous
        /// chromatogram, so reference peaks are always resolved within the chromatogram being
        /// examined.
        /// </summary>
        internal class Context
        {
            /// <summary>
            /// Peaks searched for reference peaks. They default to the chromatogram's own peaks
            /// when none are passed, and are null when the chromatogram is null.
            /// </summary>
            private readonly IEnumerable<IPeak> m_Peaks;
            private readonly IChromatogram m_Chromatogram;

            private IChannel   m_Channel;
            private IInjection m_Injection;

            /// <summary>
            /// A separate flag is needed because null is a valid cached result for the offset;
            /// without the flag the lookup would repeat on every access.
            /// </summary>
            private bool    m_DateTimeOffsetInitialized;
            private DateTimeOffset? m_DateTimeOffset;

            /// <summary>
            /// Same pattern as the date flag: the flag is set even when construction fails, so a
            /// failed evaluator is not retried.
            /// </summary>
            private bool m_UVSpectrumEvaluatorInitialized;
            private UVSpectrumEvaluator m_UVSpectrumEvaluator;

            public Context(IChromatogram chromatogram, IEnumerable<IPeak> peaks = null)
            {
                m_Chromatogram = chromatogram;
                m_Peaks = peaks ?? chromatogram?.Peaks;
            }

            private IChromatogram Chromatogram => m_Chromatogram;

            public IEnumerable<IPeak> Peaks => m_Peaks;

            /// <summary>
            /// Only a non-null injection is cached, so a null result is looked up again on each
            /// access.
            /// </summary>
            private IInjection Injection
            {
                get
                {
                    if (m_Injection == null && m_Chromatogram != null)
                    {
                        m_Injection = m_Chromatogram.Injection;
                    }

                    return m_Injection;
                }
            }

            /// <summary>
            /// Like Injection, only a non-null channel is cached.
            /// </summary>
            private IChannel Channel
            {
                get
                {
                    if (m_Channel == null && m_Chromatogram != null)
                    {
                        m_Channel = m_Chromatogram.Channel;
                    }

                    return m_Channel;
                }
            }

            /// <summary>
            /// A channel counts as a component trace when it carries a copied component id. This
            /// decides whether reference peaks are taken from this chromatogram's peaks or from the
            /// reference component's own trace.
            /// </summary>
            private bool IsComponentTrace => Channel?.ComponentCopiedId != null;

            /// <summary>
            /// Computed once from the injection's lock time and passed to
            /// TryGetChromatogramIfInjectedBefore as the threshold when collecting previous
            /// chromatograms.
            /// </summary>
            private DateTimeOffset? DateTimeThreshold
            {
                get
                {
                    if (!m_DateTimeOffsetInitialized)
                    {
                        m_DateTimeOffsetInitialized = true;

                        m_DateTimeOffset = Injection?.GetTimeOfSingleInjectionLockOrNull();
                    }
                    return m_DateTimeOffset;
                }
            }

            /// <summary>
            /// Created at most once. Any exception from the constructor leaves the value null, so
            /// callers must handle a null evaluator.
            /// </summary>
            public UVSpectrumEvaluator UVSpectrumEvaluator
            {
                get
                {
                    if (!m_UVSpectrumEvaluatorInitialized)
                    {
                        m_UVSpectrumEvaluatorInitialized = true;

                        try
                        {
                            if (Chromatogram != null)
                            {
                                m_UVSpectrumEvaluator = new UVSpectrumEvaluator(Chromatogram);
                            }
                        }
                        catch (Exception)
                        {
                            // When no spectrum is available, UV spectrum evaluation is not available
                        }
                    }
                    return m_UVSpectrumEvaluator;
                }
            }

            /// <summary>
            /// Walks the containing injection list backwards from the entry just before the current
            /// injection and yields lazily, nearest first. For example, with the current injection
            /// at index 3, it checks 2, 1 and 0. In StandardsOnly mode non-standard injections are
            /// skipped, and injections that return no chromatogram are skipped as well. Nothing is
            /// yielded when there is no injection.
            /// </summary>
            public IEnumerable<IChromatogram> GetPreviousChromatograms(PreviousRetentionMode mode)
            {
                if (Injection != null)
                {
                    IInjection previousInjection = Injection;
                    IInjectionList itemList = (IInjectionList)(previousInjection.ContainingList);
                    int inj = itemList.IndexOf(previousInjection);
                    for (int i = inj - 1; i >= 0; i -= 1)
                    {
                        previousInjection = itemList[i];

                        // Return already calculated chromatogram from other injections if available.
                        // Standard injections are only relevant if we intentionally use only such
                        if (mode == PreviousRetentionMode.StandardsOnly && !previousInjection.Is(SampleType.Standard))
                        {
                            continue;
                        }

                        IChromatogram prevChromatogram = InjectionExtensions.TryGetChromatogramIfInjectedBefore(previousInjection, Channel, DateTimeThreshold);
                        if (prevChromatogram != null)
                        {
                            yield return prevChromatogram;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns null when there is no injection or no valid retention time standard
            /// injection. Otherwise it returns that standard's chromatogram on this context's
            /// channel, which may itself be null.
            /// </summary>
            private IChromatogram GetValidRetentionTimeStandardChromatogram(IProcessingMethod procMethod)
            {
                if (Injection == null)
                {
                    return null;
                }

                var rtStdInjection = RetentionTimeStandardHelper.GetValidRetentionTimeStandard(Injection);
                if (rtStdInjection == null)
                {
                    return null;
                }

                var rtStdChromatogram = rtStdInjection.TryGetChromatogram(Channel);
                return rtStdChromatogram;
            }

            /// <summary>
            /// On ordinary channels the reference peak is searched among this context's Peaks.
            /// Returns null when the context has no chromatogram.
            /// </summary>
            public IPeak GetReferencePeakOfComponent(IComponent component)
            {
                if (component == null)
                {
                    throw new ArgumentNullException("component");
                }

                if (Chromatogram == null)
                {
                    return null;
                }

                return IsComponentTrace
                    ? GetReferencePeakOnComponentTrace(Injection, component)
                    : FindPeakOfComponent(Peaks, component.Retention.ReferenceComponent);
            }

            /// <summary>
            /// Looks in the reference component's quantification trace on the same injection.
            /// SingleOrDefault throws if more than one peak there has a valid component assignment.
            /// A single assigned peak that belongs to a different component raises
            /// InvalidOperationException. Returns null without a reference component or trace.
            /// </summary>
            private static IPeak GetReferencePeakOnComponentTrace(IInjection injection, IComponent component)
            {
                var refComponent = component.Retention.ReferenceComponent;
                if (refComponent != null)
                {
                    var quantificationTrace = GetQuantificationTraceOfComponent(injection, refComponent);

                    if (quantificationTrace != null)
                    {
                        // Reference component trace chromatograms contain only a single peak
                        var peak = quantificationTrace.Peaks.SingleOrDefault(p => ((Peak)p).HasValidComponentAssignment && p.AssignedComponent != null);
                        if (peak != null && peak.AssignedComponent != refComponent)
                        {
                            throw new InvalidOperationException();
                        }

                        return peak;
                    }
                }

                return null;
            }

            internal IChromatogram GetChromatogramOfReferenceComponent(IInjection injection, IComponent component)
            {
                if (!IsComponentTrace)
                {
                    return Chromatogram;
                }

                var refComponent = component.Retention.ReferenceComponent;
                if (refComponent == null)
                {
                    return null;
                }

                return GetQuantificationTraceOfComponent(injection, refComponent);
            }

            /// <summary>
            /// The quantification channel comes from the component's mass traces. Both a missing
            /// channel and a missing chromatogram on that channel yield null.
            /// </summary>
            private static IChromatogram GetQuantificationTraceOfComponent(IInjection injection, IComponent component)
            {
                var quantChannel = ComponentTraces.CreateComponentMassTraces(component).QuantificationChannel;
                if (quantChannel == null)
                {
                    return null;
                }

                return injection.TryGetChromatogram(quantChannel);
            }

            /// <summary>
            /// Returns the first peak in enumeration order that is a Peak with a valid assignment
            /// to this exact component instance. Peaks that are not of type Peak are skipped. When
            /// a component is given, peaks must not be null, because they are enumerated.
            /// </summary>
            private static IPeak FindPeakOfComponent(IEnumerable<IPeak> peaks, IComponent component)
            {
                // Component could have been delete (in temporary methods). Ignore internally.
                if (component != null)
                {
                    foreach (var peak in peaks)
                    {
                        var p = peak as Peak;

                        // Ignore inactive integration results that result in degradation of component to just identification
                        if (p != null && p.HasValidComponentAssignment && p.AssignedComponent == component)
                        {
                            return p;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Uses the reference peak's apex time when one exists. Otherwise a fallback is allowed
            /// only when RequiresReferencePeak is zero; an unset value is treated as 1, so by
            /// default no fallback happens. The fallback is the reference component's expected
            /// time, which may itself come from previous injections.
            /// </summary>
            public double? GetRetentionTimeOfReferencePeak(IComponent component)
            {
                var peak = GetReferencePeakOfComponent(component);
                if (peak != null)
                {
                    return peak.ApexPoint.X;
                }

                // In case it is allowed to create a window without reference peak use expected RT of reference component instead
                if (Accuracy.IsEpsilonZero(component.RequiresReferencePeak.Value ?? 1))
                {
                    var refComp = component.Retention.ReferenceComponent;
                    if (refComp != null)
                    {
                        return GetExpectedRetentionTime(refComp);
                    }
                }
                return null;
            }

            /// <summary>
            /// Converts the component's retention value into an absolute time. Example for
            /// TimeDistance: 0.5 plus a reference RT of 3.2 gives 3.7. For Relative, 120 with a
            /// reference RT of 3.0 gives 120 * 3.0 / 100 = 3.6. Relative modes yield null when no
            /// reference RT is found, and unknown modes throw.
            /// </summary>
            public double? GetAbsoluteExpectedRetentionTime(IComponent component, double absOrRelativeRetentionTime)
            {
                double? result = null;
                var retentionInterpretation = component.Retention.Interpretation;
                switch (retentionInterpretation)
                {
                    // Absolute RT → Absolute RT
                    case RetentionInterpretation.Absolute:
                    case RetentionInterpretation.RetentionTimeStandard:
                        result = absOrRelativeRetentionTime;
                        break;

                    // Relative RT → Absolute RT
                    case RetentionInterpretation.TimeDistance:
                        // Add reference peak RT
                        {
                            var rtRef = GetRetentionTimeOfReferencePeak(component);
                            if (rtRef.HasValue)
                            {
                                result = absOrRelativeRetentionTime + rtRef;
                            }
                            break;
                        }

                    // Relative RT in percent → Absolute RT
                    case RetentionInterpretation.Relative:
                        // Multiply RT with ratio of current to reference RT
                        {
                            var rtRef = GetRetentionTimeOfReferencePeak(component);
                            if (rtRef.HasValue)
                            {
                                result = absOrRelativeRetentionTime * rtRef / 100;
                            }
                            break;
                        }

                    default:
                        throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(retentionInterpretation);
                }
                // No absolute RT could befound, return null in this case

                return result;
            }

            /// <summary>
            /// Static and independent of context state. An unset width counts as 0. Example: a
            /// Relative width of 5 at an expected time of 12.0 gives 0.6.
            /// </summary>
            public static double GetAbsoluteRetentionWindow(IComponent component, double absoluteExpectedRetentionTime)
            {
                var windowModus = component.Window.Interpretation;
                var window      = component.Window.Width.Value ?? 0;

                switch (windowModus)
                {
                    case WindowInterpretation.Absolute:
                        return window;

                    case WindowInterpretation.Relative:
                        return absoluteExpectedRetentionTime * window / 100;

                    default:
                        throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(windowModus);
                }
            }

            /// <summary>
            /// Inverse of GetAbsoluteExpectedRetentionTime. It expresses a found peak's apex in the
            /// component's own retention units, so values from previous injections can be averaged
            /// and used as an expected value. Example with apex 4.5 and reference apex 3.0:
            /// TimeDistance gives 1.5 and Relative gives 150. Null when there is no peak or no
            /// reference peak.
            /// </summary>
            public double? GetActualRetentionTime(IComponent component, IPeak currentPeak)
            {
                if (currentPeak != null)
                {
                    var retentionInterpretation = component.Retention.Interpretation;
                    switch (retentionInterpretation)
                    {
                        // Absolute RT → Absolute RT
                        case RetentionInterpretation.Absolute:
                        case RetentionInterpretation.RetentionTimeStandard:
                            return currentPeak.ApexPoint.X;

                        // Relative RT → Absolute RT
                        case RetentionInterpretation.TimeDistance:
                        {
                            var refPeak = GetReferencePeakOfComponent(component);
                            if (refPeak != null)
                            {
                                return currentPeak.ApexPoint.X - refPeak.ApexPoint.X;
                            }
                            break;
                        }

                        // Relative RT in percent → Absolute RT
                        case RetentionInterpretation.Relative:
                        {
                            var refPeak = GetReferencePeakOfComponent(component);
                            if (refPeak != null)
                            {
                                return 100 * currentPeak.ApexPoint.X / refPeak.ApexPoint.X;
                            }
                            break;
                        }

                        default:
                            throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(retentionInterpretation);
                    }
                }
                // No actual RT could befound, return null in this case

                return null;
            }

            /// <summary>
            /// Uses three sources in priority order. Retention time standard mode uses only the
            /// standard and returns null if it is unavailable. Previous retention, when enabled and
            /// a chromatogram exists, averages actual values from earlier chromatograms. Otherwise
            /// the configured Retention.Time is returned, which may be null.
            /// </summary>
            public double? GetExpectedRetentionTime(IComponent component)
            {
                if (component.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard)
                {
                    var procMethod = (component.Parent as IComponentList).Parent;

                    var rtStanChromatogram = GetValidRetentionTimeStandardChromatogram(procMethod);

                    if (rtStanChromatogram == null)
                    {
                        return null;
                    }

                    return RetentionTimeStandardHelper.GetExpectedRetentionTime(rtStanChromatogram.Peaks, component);
                }

                // Only use previous retention (if activated) if the current chromatogram matches processing method
                var previousRetention = component.PreviousRetention;
                if (Chromatogram != null && previousRetention.Enabled)
                {
                    // The limit is checked only after a value has been counted, so a count of 0
                    // still stops after the first found value, the same as LastValue.
                    var numberOfInjectionsToAverage = GetNumInjectionsToAverage(previousRetention);

                    // Compute average actual RT of previous chromatograms
                    {
                        var sumActualRtTimes = 0.0;
                        var numComponentsFound = 0;

                        foreach (var prevChromatogram in GetPreviousChromatograms(previousRetention.Mode))
                        {
                            // Split rest of algorithm into helper method to avoid having to extend scope of declared local
                            // variables used during reference peak search
                            var context = new Context(prevChromatogram);

                            // The averaged values come from the peak matched by name in each
                            // previous chromatogram, not from that chromatogram's reference-peak
                            // logic.
                            var prevPeak = FindMatchingPeakForComponent(context.Peaks, component);
                            var prevActualRetentionTimeOfComponent = context.GetActualRetentionTime(component, prevPeak);

                            if (prevActualRetentionTimeOfComponent != null)
                            {
                                sumActualRtTimes += (double)prevActualRetentionTimeOfComponent;
                                numComponentsFound++;
                                if (numComponentsFound >= numberOfInjectionsToAverage)
                                {
                                    break;
                                }
                            }
                        }
                        if (numComponentsFound > 0)
                        {
                            // Example: previous values 2.0, 2.2 and 2.4 with a limit of 3 average
                            // to 2.2. Chromatograms without a match are not counted.
                            return sumActualRtTimes / numComponentsFound;
                        }
                    }
                }

                return component.Retention.Time.Value;
            }

            /// <summary>
            /// Matches by component name, ignoring case. A peak whose component also has the same
            /// CopiedId wins immediately. Otherwise the first name match is kept. Example: a peak
            /// named "X" with another id, then "x" with the same id, yields the second peak. Null
            /// when no name matches.
            /// </summary>
            private static IPeak FindMatchingPeakForComponent(IEnumerable<IPeak> peaks, IComponent component)
            {
                IPeak candidatePeak = null;

                if (peaks != null && component != null)
                {
                    var compCopiedId    = component.CopiedId;
                    var compName        = (string) component.Name;

                    foreach (var peak in peaks)
                    {
                        var comp = peak.AssignedComponent;
                        if (comp != null && String.Equals(comp.Name.Value, compName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (comp.CopiedId == compCopiedId)
                            {
                                candidatePeak = peak;
                                break;
                            }

                            if (candidatePeak == null)
                            {
                                candidatePeak = peak;
                            }
                        }
                    }
                }
                return candidatePeak;
            }

            /// <summary>
            /// AllInjections uses int.MaxValue, so averaging ends only when the previous
            /// chromatograms run out. A fractional specified count is truncated by the cast.
            /// </summary>
            private static int GetNumInjectionsToAverage(IPreviousRetention previousRetention)
            {
                switch (previousRetention.Option)
                {
                    case PreviousRetentionOption.SpecifiedNumberOfInjections:
                        return (int) (previousRetention.NumberOfInjectionsForAverageValue.Value ?? 0);

                    case PreviousRetentionOption.AllInjections:
                        return int.MaxValue;

                    case PreviousRetentionOption.LastValue:
                        return 1;

                    default:
                        throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(previousRetention.Option);
                }
            }
        }
    }
}
