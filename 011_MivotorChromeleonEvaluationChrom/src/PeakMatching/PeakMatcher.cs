#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

#endregion

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching
{
    /// <summary>
    /// Primitive class for matching components to peaks or matching peaks to components.
    /// </summary>
    public class PeakMatcher
    {
        // The exceptional penalty in case, a peak does not match a component at all.
        private const Double InvalidFitness = Double.NegativeInfinity;
        /// <summary>
        /// Defaults to false, so unless a caller enables it, earlier assignments are never freed to
        /// keep component order.
        /// </summary>
        private bool m_PreserveComponentOrder;
        private readonly List<IComponent> m_ReferenceComponents;
        private readonly List<IComponent> m_NonReferenceComponents;

        /// <summary>
        /// Gets or sets whether or not the peak matcher should keep the order of the components in peak
        /// assignment. If enabled, the peak matcher will not assign a peak to a component in case a
        /// peak in between the previously assigned peak and the new peak is already assigned.
        /// </summary>
        public bool PreserveComponentOrder
        {
            get { return m_PreserveComponentOrder; }
            set { m_PreserveComponentOrder = value; }
        }

        /// <summary>
        /// Sorts the given list of <paramref name="components"/> by their retention time
        /// to obtain a list sorted with ascending reference time.
        /// </summary>
        /// <param name="components">The list to be (quick-)sorted.</param>
        private static void SortForAscendingRetentionTime(List<IComponent> components)
        {
            // Orders by the sign of the time difference. Value.Value is safe here only because the
            // constructor admits only components whose retention time has a value.
            DotNet4Compatibility.QuickSort(components,
                delegate(IComponent a, IComponent b) { return Math.Sign(a.Retention.Time.Value.Value - b.Retention.Time.Value.Value); });
        }

        /// <summary>
        /// Initializes a new object with the handed <paramref name="components"/>.
        /// </summary>
        /// <param name="components">The components to be matched to a peak. Only components
        /// with a retention time can be matched.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="components"/> is <c>null</c>.</exception>
        public PeakMatcher(IList<IComponent> components)
        {
            // The component list is checked for null, but each component's Retention is
            // dereferenced without a check, so it must be non-null.
            if (components == null)
            {
                throw new ArgumentNullException("components");
            }

            m_ReferenceComponents = new List<IComponent>(components.Count);
            m_NonReferenceComponents = new List<IComponent>(components.Count);

            // Components without a retention time are dropped here and never take part in
            // matching. An empty list gives two empty groups, and Match then does nothing.
            foreach (IComponent component in components)
            {
                IRetention retention = component.Retention;
                if (retention.Time.Value.HasValue)
                {
                    if (retention.IsReferenceComponent)
                    {
                        m_ReferenceComponents.Add(component);
                    }
                    else
                    {
                        m_NonReferenceComponents.Add(component);
                    }
                }
            }
            // Both groups are kept in ascending expected retention time from here on.
            SortForAscendingRetentionTime(m_ReferenceComponents);
            SortForAscendingRetentionTime(m_NonReferenceComponents);
        }

        /// <summary>
        /// Computes the spectra match between a peakNode and a component.
        /// </summary>
        /// <param name="context">Stores information which are local for the peak matching result.</param>
        /// <param name="peakNode">The peak to be matched to the handed component.</param>
        /// <param name="componentNode">The component to which the handed peak shall be matched.</param>
        /// <returns>The computed value, in [0, 100], 0 representing no match, 100 representing perfect match.</returns>
        private static double ComputeSpectraMatchFactor(SearchWindowEvaluator.Context context, PeakNode peakNode, ComponentNode componentNode)
        {
            // Passed by ref only because ComputeMatch requires it. The value it gets back is never
            // read.
            double dummyPenalty = 0;
            // Without a reference spectrum or a chromatogram there is nothing to compare. The
            // negative-infinity result makes CreateEdges add no edge.
            if (componentNode.ReferenceSpectrum == null || peakNode.Peak.Chromatogram == null)
            {
                return InvalidFitness;
            }
            // The peak's spectrum will probably have to be computed once, but during peak searching the chromatogram is
            // locked, and computing the spectrum needs read access, too.
            peakNode.InitializePeakSpectrum(context.UVSpectrumEvaluator);
            if (peakNode.PeakSpectrum == null)
            {
                // This happens in cases, where acquiring the spectrum throws an exception. It's known for VarianSpectrumField.HasUVData()
                // to throw exceptions if the index.txt (in the corresponding sp.dat) could not be parsed.
                return InvalidFitness;
            }
            IReferenceSpectrumSettings settings = componentNode.Component.ReferenceSpectrumSettings;
            // Any nonzero setting requires the peak and the reference to have the same number of
            // relative maxima. For example, 2 against 3 rejects the pair.
            if (settings.CheckNumberOfRelativeExtrema.Value != 0.0d &&
                peakNode.PeakSpectrumStatistics.RelativeMaxima.Count
                != componentNode.ReferenceSpectrumStatistics.RelativeMaxima.Count)
            {
                return InvalidFitness;
            }
            INumericValue maximumDeviationValue = settings.RelativeMaximumDeviation;
            // A lifted comparison on a null value is false, so an unset deviation skips this check
            // entirely.
            if (maximumDeviationValue.Value >= 0
                && maximumDeviationValue.Value.HasValue)
            {
                // The defaults are opposite infinities, so a missing maximum on either side makes
                // the difference infinite and always exceeds the allowed deviation. If both are
                // missing, |-inf - +inf| = +inf, which also rejects.
                double maximum = GetGreatestRelativeMaximumOrDefault(peakNode.PeakSpectrumStatistics, Double.NegativeInfinity);
                double referenceMaximum = GetGreatestRelativeMaximumOrDefault(componentNode.ReferenceSpectrumStatistics,
                    Double.PositiveInfinity);
                // Compares the X position of the greatest relative maximum on each side. For
                // example, 254 against 258 gives 4, which passes only when the allowed deviation
                // is at least 4.
                double difference = Math.Abs(maximum - referenceMaximum);
                if (difference > maximumDeviationValue.Value.Value)
                {
                    return InvalidFitness;
                }
            }

            double result = componentNode.CompareSpectra.ComputeMatch(peakNode.PeakSpectrum, ref dummyPenalty);
            // The threshold must have a value here; Value.Value throws otherwise.
            double threshold = settings.SpectraMatchConditions.Threshold.Value.Value;
            // Scores below the threshold become invalid rather than weak, so they never produce an
            // edge.
            if (result < threshold)
            {
                result = InvalidFitness;
            }

            return result;
        }

        /// <summary>
        /// Returns the X of the greatest relative maximum, or the given default when the statistics
        /// hold none.
        /// </summary>
        private static double GetGreatestRelativeMaximumOrDefault(SpectrumStatistics spectrumStatistics, double defaultValue)
        {
            DataPoint? fromReferenceSpectrum = spectrumStatistics.GreatestRelativeMaximum;
            if (fromReferenceSpectrum.HasValue)
            {
                return fromReferenceSpectrum.Value.X;
            }
            return defaultValue;
        }

        /// <summary>
        /// This method is called internally to create the matching graph. Each peak can be matched with
        /// each component. The preference value depends on the matching method a component uses.
        /// <para />
        /// Preference values are real-valued, can be from -infinity to +infinity, but must not be +infinity,
        /// and the higher the value the better the match.
        /// </summary>
        /// <param name="graph">The matching graph.</param>
        /// <param name="context">Contextual information.</param>
        private static void CreateEdges(SearchWindowEvaluator.Context context, MatchingGraph graph)
        {
            double dummyPenalty;
            foreach (PeakNode peakNode in graph.PeakNodes)
            {
                Peak peak = peakNode.Peak;
                // Peaks that already carry a valid assignment get no edges, so this run never
                // reassigns them.
                if (peak.HasValidComponentAssignment)
                {
                    continue;
                }

                DataPoint apexPoint = peak.ApexPoint;
                foreach (ComponentNode componentNode in graph.ComponentsNodes)
                {
                    ComponentMatch match = componentNode.ComponentMatch;
                    double fitness = InvalidFitness;
                    // ClosestUVSpectra scores every peak whatever its retention.
                    // ClosestUVSpectraInWindow below scores only peaks whose apex the component's
                    // window covers.
                    if (match == ComponentMatch.Spectrum)
                    {
                        fitness = ComputeSpectraMatchFactor(context, peakNode, componentNode);
                    }
                    else if (componentNode.Covers(apexPoint.X))
                    {
                        switch (match)
                        {
                            case ComponentMatch.First:
                                // Negated so that earlier peaks score higher. For example, an apex
                                // at 2.0 gives -2.0, which beats -3.0 for an apex at 3.0.
                                fitness = -apexPoint.X;
                                break;
                            case ComponentMatch.Greatest:
                                // The apex signal height is the score, so the tallest peak in the
                                // window wins.
                                fitness = apexPoint.Y;
                                break;
                            case ComponentMatch.Nearest:
                                // The score is the negative distance to the expected time. With an
                                // expected time of 5.0, apexes at 5.3 and 4.6 give -0.3 and -0.4,
                                // so 5.3 wins.
                                dummyPenalty = Math.Abs(apexPoint.X - componentNode.ExpectedRetentionTime);
                                fitness = -dummyPenalty;
                                break;
                            case ComponentMatch.SpectrumTime:
                                fitness = ComputeSpectraMatchFactor(context, peakNode, componentNode);
                                break;
                            default:
                                throw EnumHelper.NotSupportedEnumerationValueException(match);
                        }
                    }

                    // Drops both the negative-infinity "no match" marker and any positive
                    // infinity, which preference values must not be.
                    if (!double.IsInfinity(fitness))
                    {
                        MatchingGraph.AddMatch(peakNode, componentNode, fitness);
                    }
                }
            } 
        }

        /// <summary>
        /// Stable assignment in which components propose to peaks in their preference order. A peak
        /// keeps whichever proposing component sits earliest in its own match list. A displaced
        /// component goes back on the stack and proposes again.
        /// </summary>
        private void ProduceStableMarriages(MatchingGraph graph)
        {
            // Stack order means the last component in graph order proposes first.
            Stack<ComponentNode> freeComponents = new Stack<ComponentNode>(graph.ComponentsNodes);
            List<PeakNode> allPeaks = new List<PeakNode>(graph.PeakNodes);
            while (freeComponents.Count > 0)
            {
                ComponentNode componentNode = freeComponents.Pop();
                PeakNode peakNode;
                while ((peakNode = componentNode.GetNextCandidatePeak()) != null)
                {
                    // A component freed to keep the order may only take peaks after the peak that
                    // displaced it.
                    if (peakNode.RetentionTime <= componentNode.MinimalAllowedRetentionTime)
                    {
                        // No need to save it in lastrejected, because the comp has been occupied after.
                        continue;
                    }
                    // Returns int.MaxValue when this component does not rank above the current
                    // one. An unassigned peak holds int.MaxValue itself, so any index found is
                    // accepted.
                    int preferredComponentIndex = peakNode.GetIndexIfPreferredMoreThanCurrent(componentNode);
                    if (preferredComponentIndex >= peakNode.AssignedComponentIndex)
                    {
                        // Already assigned to a component which is preferred more
                        continue;
                    }

                    // Use the smallest next peak index of the components whose assignments would be invalidated.
                    int nextpeak = int.MaxValue;
                    // If nothing would be invalidated, nextpeak stays int.MaxValue and the
                    // assignment goes ahead.
                    foreach (PeakNode pk in GetPeaksWithInvalidatedAssignments(allPeaks, componentNode, peakNode))
                    {
                        nextpeak = Math.Min(pk.AssignedComponent.NextPeakIndex, nextpeak);
                    }
                    // Displaces earlier assignments only when this component has not advanced
                    // further through its candidates than any component it would free.
                    if (componentNode.NextPeakIndex <= nextpeak)
                    {
                        if (peakNode.HasComponentAssigned)
                        {
                            // The peak's previous component must be freed before the scan below.
                            // Otherwise it would count as an assignment lying between the two
                            // peaks.
                            FreeAssignedComponent(peakNode, freeComponents);
                        }
                        // The enumeration is lazy and runs again here, so it reflects the freeing
                        // just done above.
                        foreach (PeakNode pk in GetPeaksWithInvalidatedAssignments(allPeaks, componentNode, peakNode))
                        {
                            ComponentNode freedcomp = FreeAssignedComponent(pk, freeComponents);
                            // The freed component may later only take peaks after this one, which
                            // keeps component order along the time axis.
                            freedcomp.MinimalAllowedRetentionTime = peakNode.RetentionTime;
                        }
                        peakNode.AssignedComponentIndex = preferredComponentIndex;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the peak's component back to propose again and marks the peak unassigned with the
        /// int.MaxValue sentinel.
        /// </summary>
        private static ComponentNode FreeAssignedComponent(PeakNode peak, Stack<ComponentNode> freeComponents)
        {
            ComponentNode freedcomp = peak.AssignedComponent;
            freeComponents.Push(freedcomp);
            peak.AssignedComponentIndex = int.MaxValue;
            return freedcomp;
        }

        /// <summary>
        /// Yields nothing when PreserveComponentOrder is off. Otherwise it yields assigned peaks
        /// lying strictly between the component's minimal allowed time and the new peak's time.
        /// </summary>
        private IEnumerable<PeakNode> GetPeaksWithInvalidatedAssignments(IEnumerable<PeakNode> peaks, ComponentNode component, PeakNode peak)
        {
            foreach (PeakNode comppeak in peaks)
            {
                if (m_PreserveComponentOrder
                    && comppeak.HasComponentAssigned
                    && comppeak.RetentionTime > component.MinimalAllowedRetentionTime
                    && comppeak.RetentionTime < peak.RetentionTime)
                {
                    yield return comppeak;
                }
            }
        }

        /// <summary>
        /// Internal correlate of the intrinsic <see cref="Match(IChromatogram, IList{IPeak})"/> method. Takes a context
        /// and a user-specified set of components (this may be the reference or the non-reference components).
        /// </summary>
        /// <param name="context">Contextual information.</param>
        /// <param name="components">The components to be matched to the (context-)peaks.</param>
        private void Match(SearchWindowEvaluator.Context context, IList<IComponent> components)
        {
            // Skips everything when there are no components or no peaks, so empty input leaves all
            // peaks unassigned.
            if (components.Count > 0
                && context.Peaks.Any())
            {
                MatchingGraph graph = new MatchingGraph(context, components);
                CreateEdges(context, graph);
                // The steps must run in this order: edges first, then sorted preferences, then
                // pruning, then the stable assignment, and only then writing the results.
                graph.SortPreferenceLists();
                graph.RemoveAllButBestMatches();
                ProduceStableMarriages(graph);
                graph.AssignComponentsToBestMatchedPeaks();
            }
        }

        /// <summary>
        /// This method does the actual work of matching components to peaks or matching peaks to components,
        /// depending on which input data set and which output data set was selected.
        /// </summary>
        /// <param name="chromatogram">A chromatogram to match the (identified) <paramref name="peaks"/> for.</param>
        /// <param name="peaks">The (probably identified) peaks to be matched with components.</param>
        public void Match(IChromatogram chromatogram, IList<IPeak> peaks)
        {
            // Only the peaks are checked for null; the chromatogram is passed on as given.
            if (peaks == null)
            {
                throw new ArgumentNullException("peaks");
            }
            SearchWindowEvaluator.Context context = new SearchWindowEvaluator.Context(chromatogram, peaks);
            // Reference components are matched before the others, and both passes share the same
            // context.
            Match(context, m_ReferenceComponents);
            Match(context, m_NonReferenceComponents);
        }
    }
}
