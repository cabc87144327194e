/*
 * Builds a bipartite matching graph between components and peaks, where each Match object links
 * one PeakNode and one ComponentNode and is stored in the Matches lists of both. MatchingGraph's
 * constructor makes one ComponentNode per component with a computed retention window and one
 * PeakNode per peak in the context. Matches are then added through AddMatch and ordered through
 * SortPreferenceLists: component-side lists by fitness, peak-side lists spectrum matches first,
 * then by distance. RemoveAllButBestMatches trims component lists.
 * AssignComponentsToBestMatchedPeaks writes the outcome back onto each Peak whose
 * AssignedComponentIndex is not int.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching
{
    internal class ComponentNode
    {
        /// <summary>
        /// Holds the same Match instances that also sit in the linked PeakNode.Matches lists, so
        /// removing one here needs RemoveBackReference to keep both sides consistent.
        /// </summary>
        private readonly List<Match> m_Matches;
        private Spectrum.CompareSpectra m_CompareSpectra;
        private Spectrum.SpectrumStatistics m_ReferenceSpectrumStatistics;


        public IComponent Component { get; private set; }

        public IList<Match> Matches => m_Matches;

        public double ExpectedRetentionTime { get; private set; }
        public double HalfWidth { get; private set; }

        public int NextPeakIndex { get; private set; }

        private double m_MinimalAllowedAssignedPeakRetentionTime = double.NegativeInfinity;

        public double MinimalAllowedRetentionTime
        {
            get { return m_MinimalAllowedAssignedPeakRetentionTime; }
            set { m_MinimalAllowedAssignedPeakRetentionTime = value; }
        }

        public IReferenceSpectrum ReferenceSpectrum => Component.ReferenceSpectrumSettings.ReferenceSpectrum;

        /// <summary>
        /// Created on first access and cached in m_CompareSpectra; later changes to the component's
        /// spectrum settings are not picked up by an existing instance.
        /// </summary>
        public Spectrum.CompareSpectra CompareSpectra => m_CompareSpectra
                                                         ?? (m_CompareSpectra =
                                                             new Spectrum.CompareSpectra(ReferenceSpectrum,
                                                                 Component.ReferenceSpectrumSettings
                                                                     .SpectraMatchConditions));

        public Spectrum.SpectrumStatistics ReferenceSpectrumStatistics => m_ReferenceSpectrumStatistics
                                                                          ??
                                                                          (m_ReferenceSpectrumStatistics =
                                                                              new Spectrum.SpectrumStatistics(
                                                                                  ReferenceSpectrum));

        public ComponentMatch ComponentMatch { get; private set; }

        /// <summary>
        /// The expected time and half width come from the computed window rather than from the
        /// component, while the match mode is read once from the component's own window settings.
        /// </summary>
        internal ComponentNode(IComponent component, RetentionWindow window)
        {
            Component = component;
            ComponentMatch = Component.Window.ComponentMatch;

            m_Matches = new List<Match>();

            ExpectedRetentionTime = window.Time;
            HalfWidth = window.HalfWidth;
        }

		[SuppressMessage("ReSharper", "RedundantJumpStatement")]
        private void RemoveBackReference(PeakNode peakNode)
        {
            // Removes only the first match that points back to this component; the early return
            // stops the scan after one removal.
            var matches = peakNode.Matches;
            for (int i = 0; i < matches.Count; i++)
            {
                if (matches[i].ComponentNode != this) continue;
                matches.RemoveAt(i);

                return;
            }
        }

        /// <summary>
        /// Keeps the match at index 0, which is the best one only after
        /// SortCandidatePeaksForBestFitness has run. With four matches, the peak nodes of indices 1
        /// to 3 lose their back references, then RemoveRange(1, 3) leaves one entry.
        /// </summary>
        public void RemoveAllButBestMatch()
        {
            if (m_Matches.Count > 1)
            {
                for (int i = 1; i < m_Matches.Count; i++)
                {
                    RemoveBackReference(m_Matches[i].PeakNode);
                }
                m_Matches.RemoveRange(1, m_Matches.Count - 1);
            }
        }

        /// <summary>
        /// Both bounds are inclusive: with expected time 5.0 and half width 0.2, times 4.8 and 5.2
        /// are covered and 5.21 is not.
        /// </summary>
        public bool Covers(double retentionTime)
        {
            double temporalDistance = retentionTime - ExpectedRetentionTime;
            // Note: The next expression bears a high potential for an accidentally exclusive 'or':
            return temporalDistance >= -HalfWidth && temporalDistance <= HalfWidth;
        }

        public override string ToString()
        {
            return Component.ToString();
        }

        /// <summary>
        /// Each call advances NextPeakIndex, which is never reset, so candidates are handed out
        /// once in list order and null is returned once the list is exhausted.
        /// </summary>
        public PeakNode GetNextCandidatePeak()
        {
            PeakNode peakNode = null;
            if (NextPeakIndex < m_Matches.Count)
            {
                peakNode = m_Matches[NextPeakIndex].PeakNode;
                NextPeakIndex++;
            }
            return peakNode;
        }
    }

    internal class Match : IComparable<Match>
    {
        private readonly PeakNode m_PeakNode;
        private readonly ComponentNode m_ComponentNode;
        private readonly double m_Fitness;

        public PeakNode PeakNode => m_PeakNode;

        public ComponentNode ComponentNode => m_ComponentNode;

        public double Fitness => m_Fitness;

        public double Distance => Math.Abs(m_PeakNode.RetentionTime - m_ComponentNode.ExpectedRetentionTime);
        public bool IsSpectrumMatch
        {
            get
            {
                var match = m_ComponentNode.ComponentMatch;
                return match == ComponentMatch.Spectrum || match == ComponentMatch.SpectrumTime;
            }
        }

        internal Match(PeakNode peak, ComponentNode component, double fitness)
        {
            m_PeakNode = peak;
            m_ComponentNode = component;

            m_Fitness = fitness;
        }

        /// <summary>
        /// Sorts higher fitness first: for this = 0.9 and other = 0.7, Sign(0.7 - 0.9) = -1 puts
        /// this first. Equal fitness falls back to the earlier peak retention time.
        /// </summary>
        int IComparable<Match>.CompareTo(Match other)
        {
            int comparison = Math.Sign(other.Fitness - m_Fitness);
            return comparison != 0 ? comparison : Math.Sign(PeakNode.RetentionTime - other.PeakNode.RetentionTime);
        }
    }

    internal class MatchingGraph
    {
        private readonly IList<PeakNode> m_PeakNodes;
        private readonly IList<ComponentNode> m_ComponentNodes;

        public IList<ComponentNode> ComponentsNodes => m_ComponentNodes;

        public IList<PeakNode> PeakNodes => m_PeakNodes;

        /// <summary>
        /// Components whose computed window is null get no node, so ComponentsNodes can be shorter
        /// than components. Each peak from the context is cast to Peak, so that assignments can be
        /// written later.
        /// </summary>
        public MatchingGraph(SearchWindowEvaluator.Context context, IList<IComponent> components)
        {
            if (components == null) throw new ArgumentNullException(nameof(components));
            if (context == null) throw new ArgumentNullException(nameof(context));

            m_ComponentNodes = new List<ComponentNode>(components.Count);

            foreach (IComponent component in components)
            {
                RetentionWindow window = SearchWindowEvaluator.ComputeWindow(context, component);
                if (window == null) continue;

                var node = new ComponentNode(component, window);
                m_ComponentNodes.Add(node);
            }

            var peaks = context.Peaks;
            m_PeakNodes = new List<PeakNode>(peaks.Count());

            foreach (IPeak peak in peaks)
            {
                m_PeakNodes.Add(new PeakNode((Peak)peak));
            }
        }

        [CollectionAccessHelper(CollectionAccessHelperJob.AddingItemTo, "componentNode.Matches")]
        [CollectionAccessHelper(CollectionAccessHelperJob.AddingItemTo, "peakNode.Matches")]
        public static void AddMatch(PeakNode peakNode, ComponentNode componentNode, double fitness)
        {
            // One Match object is shared by both lists, which is what lets RemoveBackReference
            // find it by component reference.
            var match = new Match(peakNode, componentNode, fitness);
            peakNode.Matches.Add(match);
            componentNode.Matches.Add(match);
        }

        public void SortCandidatePeaksForBestFitness()
        {
            foreach (ComponentNode componentNode in m_ComponentNodes)
            {
                DotNet4Compatibility.QuickSort(componentNode.Matches, (a, b) => ((IComparable<Match>)a).CompareTo(b));
            }
        }

        public void SortCandidateComponentsForNearestToPeak()
        {
            foreach (PeakNode peakNode in m_PeakNodes)
            {
                // Spectrum-based matches always precede time-only ones. Two spectrum matches order
                // by fitness, highest first. Two time-only matches order by absolute distance to
                // the expected time, nearest first, e.g. distances 0.05 before 0.3.
                DotNet4Compatibility.QuickSort(peakNode.Matches, (a, b) =>
                {
                    bool aIsSpectrumMatch = a.IsSpectrumMatch;
                    bool bIsSpectrumMatch = b.IsSpectrumMatch;

                    if (aIsSpectrumMatch)
                    {
                        if (bIsSpectrumMatch)
                        {
                            // Both are spectrum matches, we need to consider the spectral fitness
                            return Math.Sign(b.Fitness - a.Fitness);
                        }
                        // a is a spectrum match => it comes first
                        return -1;
                    }

                    if (bIsSpectrumMatch)
                    {
                        // b is a spectrum match => it comes first
                        return +1;
                    }

                    // Neither is a spectrum match (we don't care how a component scores within it's window)
                    // Now we need to sort by the distance to the peak
                    return Math.Sign(a.Distance - b.Distance);
                } );
            }

        }

        /// <summary>
        /// The two sorts touch separate lists, but both must finish before RemoveAllButBestMatches,
        /// which relies on index 0 being the best match.
        /// </summary>
        public void SortPreferenceLists()
        {
            SortCandidatePeaksForBestFitness();
            SortCandidateComponentsForNearestToPeak();
        }

        /// <summary>
        /// Only components whose window has CheckBestHitsOnly set are trimmed; the others keep all
        /// their candidates.
        /// </summary>
        public void RemoveAllButBestMatches()
        {
            foreach (ComponentNode componentNode in ComponentsNodes)
            {
                if (componentNode.Component.Window.CheckBestHitsOnly)
                    componentNode.RemoveAllButBestMatch();
            }
        }

        public void AssignComponentsToBestMatchedPeaks()
        {
            foreach (PeakNode peakNode in m_PeakNodes)
            {
                // int.MaxValue marks a peak left without an assigned component, so its existing
                // assignment is left untouched.
                if (peakNode.AssignedComponentIndex == int.MaxValue)
                    continue;

                ComponentNode componentNode = peakNode.AssignedComponent;

                // The assignment records a fresh window rebuilt from the node's expected time and
                // half width.
                peakNode.Peak.ComponentAssignment = new ComponentAssignment(componentNode.Component,
                    new RetentionWindow(componentNode.ExpectedRetentionTime, componentNode.HalfWidth), null);
            }
        }
    }
}
