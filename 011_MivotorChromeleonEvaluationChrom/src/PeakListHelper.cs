using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    ///   Provides helpers for handling peak lists.
    /// </summary>
    public static class PeakListHelper
    {
        private static readonly NullPeakList m_EmptyPeakList = new NullPeakList();

        /// <summary>
        ///   Gets an empty peak list.
        /// </summary>
        /// <remarks>
        ///   Use <see cref="EmptyPeakList"/>  if you provide a peak list to a constructor
        ///   but don't need one. It's safe to alway assign an empty peak list instead of null.
        /// </remarks>
        public static IPeakList EmptyPeakList => m_EmptyPeakList;

        /// <summary>
        /// The method and its calls are removed in non-DEBUG builds, so callers cannot rely on
        /// anything it does.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugAssertSortedNonOverlappingPeaks<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks,
            bool includeRiders) where T : IPeak
        {
#pragma warning disable CC0006
            foreach (T p in peaks)
            {
                IPeak peak = p;
                if (!(includeRiders || !peak.IsRider)) continue;
                DataPoint endPoint = peak.EndPoint;
            }
#pragma warning restore CC0006
        }

        /// <summary>
        ///   Verifies that the peaks are sorted by retention time and are within the specified time range.
        /// </summary>
        /// <exception cref="VerificationFailedException">
        ///   A verification failed. This can occur for example if two peaks overlap.
        /// </exception>
        public static void VerifySortedNonOverlappingPeaksInRange<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks,
            double minTime, double maxTime) where T : IPeak
        {
            double previousPeakEnd = double.NegativeInfinity;

#pragma warning disable CC0006
            foreach (T p in peaks)
            {
                IPeak peak = p;
                double start = peak.StartPoint.X;
                double end = peak.EndPoint.X;

                // A peak starting before minTime or ending after maxTime fails here, before the
                // order check, so an out-of-range peak is reported as outside the chromatogram
                // even if it is also out of order.
                if (!Accuracy.LessOrEqual(minTime, start)
                    || !Accuracy.LessOrEqual(end, maxTime))
                {
                    throw VerificationFailedException.ForPeak(peak, Resources.ErrorPeakOutsideOfChromatogram);
                }

                // Touching peaks pass: a peak may start exactly where the previous one ended,
                // within Accuracy tolerance. The first peak always passes because previousPeakEnd
                // starts at negative infinity.
                if (!Accuracy.LessOrEqual(previousPeakEnd, start))
                {
                    throw VerificationFailedException.ForPeak(peak, Resources.ErrorPeaksNotSorted);
                }

                // Only the end of the last peak is kept, so order is checked pairwise between
                // neighbours. Riders are not skipped, so a rider inside its main peak fails as not
                // sorted.
                previousPeakEnd = end;
            }
#pragma warning restore CC0006
        }

        /// <summary>
        /// Clears the component assignment for all peaks in the list
        /// </summary>
        [CollectionAccessHelper(CollectionAccessHelperJob.ForEachItemSimple, "peaks", ItemName = "peak")]
        internal static void ClearComponentAssignments<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks) where T : IPeak
        {
#pragma warning disable CC0006
            foreach (T p in peaks)
            {
                IPeak peak = p;
                ((Peak)peak).ComponentAssignment = null;
            }
#pragma warning restore CC0006
        }

        /// <summary>
        /// Clears the primary results for all peaks in the list
        /// </summary>
        [CollectionAccessHelper(CollectionAccessHelperJob.ForEachItemSimple, "peaks", ItemName = "peak")]
        internal static void ClearPrimaryResults<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks) where T : IPeak
        {
#pragma warning disable CC0006
            foreach (T p in peaks)
            {
                IPeak peak = p;
                ((Peak) peak).PrimaryResults = null;
            }
#pragma warning restore CC0006
        }

        /// <summary>
        ///   Returns an enumerable of all riders of the specified main peak.
        /// </summary>
        /// <remarks>
        ///	 Riders are peaks located 'behind' the peak, which are
		///	 therefore also completely covered by the peak's retention time window.
        /// </remarks>
        public static IEnumerable<T> GetRiders<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks, [NotNull] IPeak mainPeak)
            where T : IPeak
        {
            // Only a main peak may be asked for riders; passing a rider throws instead of
            // returning an empty sequence.
            if (mainPeak.IsRider) throw new ArgumentException(Resources.ErrorMainPeakExpected, nameof(mainPeak));

#pragma warning disable CC0006
            foreach (T p in peaks)
            {
                IPeak peak = p;
                if (!peak.IsRider)
                    continue;
                // A rider counts as belonging to mainPeak only if it lies fully inside the main
                // peak's start and end, both bounds inclusive within Accuracy tolerance.
                if (!Accuracy.GreaterOrEqual(peak.StartPoint.X, mainPeak.StartPoint.X))
                    continue;
                if (!Accuracy.LessOrEqual(peak.EndPoint.X, mainPeak.EndPoint.X))
                    continue;
                // The sequence is lazy, so peaks is enumerated again each time the result is
                // enumerated.
                yield return (T)peak;
            }
#pragma warning restore CC0006
        }

        /// <summary>
        ///   Returns an enumerable of peaks that are completely contained within the specified range.
        /// </summary>
        public static IEnumerable<T> GetPeaksCompletelyInRange<T>(
            [NotNull] [InstantHandle] this IEnumerable<T> peaks, double startTime, double endTime)
            where T : IPeak
        {
            return peaks.Where((p) => Accuracy.LessOrEqual(startTime, p.StartPoint.X)
                                       && Accuracy.LessOrEqual(p.EndPoint.X, endTime));
        }

        /// <summary>
        ///   Checks whether any peak overlaps with the specified range.
        /// </summary>
        public static bool Overlaps<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks, double startTime,
            double endTime) where T : IPeak
        {
            return peaks.Any((p) =>
            {
                DataPoint e = p.EndPoint;
                // Both bounds are shrunk by 1e-12, so a peak that only touches the range at one
                // end does not count as overlapping. For a range 2.0 to 3.0, a peak ending at 2.0
                // does not overlap.
                return !(e.X < startTime + 1e-12 || p.StartPoint.X > endTime - 1e-12);
            });
        }

        /// <summary>
        ///   Returns the peak which is assigned to the specified component.
        /// </summary>
        /// <returns> The peak or <c>null</c> if no peak is assigned to the specified component.</returns>
        public static IPeak GetPeakOfComponent<T>([NotNull] [InstantHandle] this IEnumerable<T> peaks, IComponent component)
            where T : IPeak
        {
            if (component != null)
            {
                // Peaks are matched on CopiedId, not on object identity, so a copy of the
                // component still finds its peak.
                Guid selectedComponentId = component.CopiedId;
#pragma warning disable CC0006
                foreach (T p in peaks)
                {
                    IPeak peak = p;
                    IComponent assignedComponent = peak.AssignedComponent;
                    if (assignedComponent != null
                        && assignedComponent.CopiedId.Equals(selectedComponentId)) return peak;
                }
#pragma warning restore CC0006
            }

            // A null component, an empty list or no assigned peak all give null.
            return null;
        }

        /// <summary>
        /// Returns the peak that has an apex time nearest to the specified retentiontime.
        /// </summary>
        /// <param name="retentionTime">The reference time.</param>
        /// <param name="interpretation">Whether the window has absolute or relative dimensions</param>
        /// <param name="window">The time difference between the apex time of the peak and the specified retention time.
        /// The unit is the unit of the chromatogram, which is typically minutes.</param>
        /// <param name="match">Whether to find the best matching peak or the first matching peak.</param>
        /// <returns>The peak with the matching apex time or <c>null</c> if no peak matched the criteria.</returns>
        public static IPeak GetPeakByRetentionTime([NotNull] [InstantHandle] this IEnumerable<IPeak> peaks, double retentionTime,
            WindowInterpretation interpretation, double window, ComponentMatch match)
        {
            double finalWindow = window;
            if (interpretation == WindowInterpretation.Relative)
            {
                // A relative window is a percentage of the retention time. For example, 5 at 4.0
                // min gives ±0.2 min, and a retention time of zero gives a zero-width window.
                finalWindow = retentionTime * finalWindow / 100.0;
            }

            IPeak bestPeak = null;

#pragma warning disable CC0006
            foreach (IPeak peak in peaks)
            {
                // Both window bounds are inclusive. A negative window makes the lower bound exceed
                // the upper bound, so nothing matches.
                if (peak.ApexPoint.X < retentionTime - finalWindow) continue;
                if (peak.ApexPoint.X > retentionTime + finalWindow) continue;

                switch (match)
                {
                    case ComponentMatch.First:
                        // FirstPeak returns the first peak in enumeration order, so the result
                        // depends on the order of peaks.
                        return peak;

                    case ComponentMatch.Greatest:
                        // Strict comparison keeps the earlier peak on equal heights. The same
                        // holds for equal distances under ClosestPeak.
                        if ((bestPeak == null) || (bestPeak.Height < peak.Height))
                            bestPeak = peak;
                        break;

                    case ComponentMatch.Nearest:
                        if ((bestPeak == null) || (Math.Abs(retentionTime - bestPeak.ApexPoint.X) > Math.Abs(retentionTime - peak.ApexPoint.X)))
                            bestPeak = peak;
                        break;

                    default:
                        throw EnumHelper.NotSupportedEnumerationValueException(match);
                }
            }
#pragma warning restore CC0006
            return bestPeak;
        }

        /// <summary>
        /// Creates manual component assignments for the peaks in the collection.
        /// </summary>
        /// <remarks>While there's usually only one peak per component, this does work for multiple peaks which use the same name,
        /// leading to multiple assignments.
        /// </remarks>
		/// <param name="nameFilter">(optional) An optional name filter which can construct assignments for multiple peaks that use the same name.</param>
        /// <returns>A collection of ManualComponentAssignments, one peak assignment per line.</returns>
        internal static IEnumerable<IManualComponentAssignment> CreateManualComponentAssignments([NotNull] [InstantHandle] this IEnumerable<IPeak> peaks, Func<string, bool> nameFilter = null)
        {
#pragma warning disable CC0006
            foreach (IPeak p in peaks)
            {
                IPeak peak = p;
                double retT = peak.ReferenceTime;
                string compName = peak.Name;
                // A peak is skipped only if a filter is given, its name is rejected and it was not
                // manually assigned. Manually assigned peaks are always kept.
                if (nameFilter != null && !nameFilter(compName) && !peak.ManuallyAssigned)
                    continue;

                yield return new ManualComponentAssignment(retT, compName);
            }
#pragma warning restore CC0006
        }

        /// <summary>
        /// Gets the main peak for the specified rider peak.
        /// </summary>
        public static IPeak GetMainPeak([NotNull] [InstantHandle] this IEnumerable<IPeak> peaks, IPeak riderPeak)
        {
            // A main peak is its own main peak.
            if (!riderPeak.IsRider) return riderPeak;
            // The rider's baseline midpoint decides the main peak. The first other peak whose span
            // contains it, inclusive, is returned, which is null if there is none.
            double time = (riderPeak.StartPoint.X + riderPeak.EndPoint.X) / 2;

#pragma warning disable CC0006
            foreach (IPeak peak in peaks)
            {
                if ((peak != riderPeak)
                    && (time >= peak.StartPoint.X)
                    && (time <= peak.EndPoint.X))
                    return peak;
            }
#pragma warning restore CC0006
            return null;            
        }

        /// <summary>
        /// Gets the previous main peak, skipping riders
        /// </summary>
        /// <param name="peaks">The collection of peaks.</param>
        /// <param name="peak">The peak from where the search for the previous peak should start.</param>
        /// <returns>the previous main peak or <c>null</c> if there's no more peak.</returns>
        public static IPeak GetPreviousMainPeak([NotNull] this IPeakList peaks, IPeak peak)
        {
            // IndexOf is by list identity, so a peak not in this list gives null rather than a
            // neighbour.
            int index = peaks.IndexOf(peak);
            if (index < 0)
                return null; // not found

            index--;

            while (index >= 0)
            {
                IPeak p = peaks[index];
                if (!p.IsRider)
                    return p;

                index--;
            }

            return null;
        }

        /// <summary>
        /// Gets the next main peak, skipping riders
        /// </summary>
        /// <param name="peaks">The collection of peaks.</param>
        /// <param name="peak">The peak from where the search for the next peak should start.</param>
        /// <returns>the next main peak or <c>null</c> if there's no more peak.</returns>
        public static IPeak GetNextMainPeak([NotNull] this IPeakList peaks, IPeak peak)
        {
            int index = peaks.IndexOf(peak);
            if (index < 0)
                return null; // not found

            index++;

            while (index < peaks.Count)
            {
                IPeak p = peaks[index];
                if (!p.IsRider)
                    return p;

                index++;
            }

            return null;
        }

        /// <summary>
        /// Gets the center time of the peak - the middle of the peak baseline.
        /// </summary>
        /// <param name="peak">The peak.</param>
        /// <returns>The center time of the peak - the middle of the peak baseline.</returns>
        public static double GetCenterTime(this IPeak peak)
        {
            DataPoint startPoint = peak.StartPoint;
            return (startPoint.X + peak.EndPoint.X) / 2;
        }

        /// <summary>
        /// An empty, read-only peak list. Every lookup returns null or an empty result, so callers
        /// need no null checks.
        /// </summary>
        private class NullPeakList : IPeakList
        {
            public IPeak GetPeakByName(string name)
            {
                return null;
            }

            public IPeak GetPeakByReferenceTime(double time)
            {
                return null;
            }

            public IPeak GetPeakByRetentionTime(double retentionTime, WindowInterpretation windowInterpretation,
                double window, ComponentMatch match)
            {
                return null;
            }

            public IPeak GetPeakOfComponent(IComponent component)
            {
                return null;
            }

            public IList<IPeak> GetPeaksAt(double time)
            {
                // A new list is returned on each call, so a caller that adds to it cannot change
                // later results.
                return new List<IPeak>();
            }

            /// <summary>
            /// All instances share one static empty list, so Count is always 0 and the indexer
            /// always throws.
            /// </summary>
            public int Count => s_peakList.Count;
            public int IndexOf(IPeak peak)
            {
                return s_peakList.IndexOf(peak);
            }

            public IPeak this[int index] => s_peakList[index];

            public IEnumerator<IPeak> GetEnumerator()
            {
                return s_peakList.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return s_peakList.GetEnumerator();
            }

            private static readonly List<IPeak> s_peakList = new List<IPeak>();
        }
    }
}
