using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// Identifies auto- and forced-riders in a group of peaks.
    /// </summary>
    /// <remarks>
    /// The identified rider peaks are marked accordingly.
    /// </remarks>
    internal static class RiderIdentification
    {
        /// <summary>
        /// A group of unresolved peaks in which riders are identified, assigned to main peaks and skimmed.
        /// </summary>
        private class UnresolvedPeakGroup
        {
            /// <summary>
            /// Whether height differences are calculated relative to the baseline of the group.
            /// </summary>
            private readonly bool m_RelativeRiderHeightDifferences;

            /// <summary>
            /// Whether riders not ascending to their main peak are avoided.
            /// </summary>
            private readonly bool m_AvoidRidersNotAscendingToMainPeak;

            /// <summary>
            /// The peaks of the group.
            /// </summary>
            private readonly PeakGroup m_Peaks;

            /// <summary>
            /// Gets the peaks of the group.
            /// </summary>
            private PeakGroup Peaks
            {
                get { return m_Peaks; }
            }

            /// <summary>
            /// The main peak for every peak
            /// </summary>
            /// <remarks>
            /// The main peak for a rider peak can be obtained here
            /// </remarks>
            private IDictionary<Peak, Peak> PeakToMainPeak { get; set; }

            /// <summary>
            /// Gets the line connecting the start and end point of the group baseline.
            /// </summary>
            private DataPointLine EstimatedUnresolvedGroupBaseline
            {
                // The straight chord between the group baseline's start and end points serves as
                // the reference for relative heights and as the skimming limit.
                get { return new DataPointLine(Peaks.Baseline.StartPoint, Peaks.Baseline.EndPoint); }
            }

            /// <summary>
            /// Creates an unresolved peak group with the given peaks. Boolean Flags for algorithm details are set.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="peaks">The peaks of the group</param>
            public UnresolvedPeakGroup(PeakDetectionResult result, PeakGroup peaks)
            {
                m_Peaks = peaks;
                // Both behaviours depend on the same algorithm-version switch, so relative height
                // differences are on exactly when riders that do not ascend to their main peak are
                // avoided.
                m_AvoidRidersNotAscendingToMainPeak = result.AlgorithmVersion.Contains(CobraFix.CM7_5437_AvoidRidersNotAscendingToMainPeak);
                m_RelativeRiderHeightDifferences = m_AvoidRidersNotAscendingToMainPeak;
            }

            /// <summary>
            /// Creates an unresolved peak group with a given assignment of peaks to main peaks.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="peaks">The peaks of the group</param>
            /// <param name="peakToMainPeak">The main peak of every peak</param>
            public UnresolvedPeakGroup(PeakDetectionResult result, PeakGroup peaks, IDictionary<Peak, Peak> peakToMainPeak)
                : this(result, peaks)
            {
                // The mapping is given instead of grown, which is what lets ReskimRiders keep
                // earlier assignments.
                PeakToMainPeak = peakToMainPeak;
            }

            /// <summary>
            /// Identify rider peaks of a group according to parametrized thresholds
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <returns>A list of the identified peaks</returns>
            IList<Peak> IdentifyAutoRidersByThresholds(PeakDetectionResult result)
            {
                IList<Peak> riders = new List<Peak>();

                // select peak types for checking the ratio
                ISignal<double> minRiderRatio = result.DetectionParameterSignals.MinRiderRatio;
                ISignal<double> maxRiderRatio = result.DetectionParameterSignals.MaxRiderRatio;
                ISignal<RiderDetection> riderDetection = result.DetectionParameterSignals.RiderDetection;
                // The main peak is the tallest peak that is not a forced rider. If every peak is a
                // forced rider it stays null and no auto riders are found.
                double mainPeakHeight = double.NegativeInfinity;
                Peak mainPeak = null;
                foreach (Peak peak in Peaks)
                {
                    if (!IsForcedRider(peak) && peak.Height > mainPeakHeight)
                    {
                        mainPeak = peak;
                        mainPeakHeight = peak.Height;
                    }
                }
                if (mainPeak != null)
                {
                    foreach (Peak peak in Peaks)
                    {
                        if (IsAutoPeakType(peak) && peak != mainPeak)
                        {
                            // The thresholds are signals over time and are read at the rider's
                            // apex.
                            double time = peak.ApexPoint.X;

                            // calculate peak height ratio
                            double peakHeightRatio = peak.Height / mainPeakHeight;

                            // rider detection must be enabled and the ratio must lie within the thresholds
                            if (riderDetection.At(time) != RiderDetection.Off &&
                                peakHeightRatio >= minRiderRatio.At(time) && peakHeightRatio <= maxRiderRatio.At(time))
                            {
                                riders.Add(peak);
                            }
                        }
                    }
                }

                return riders;
            }

            /// <summary>
            /// Identifies if a peak is assigned to a component that is forcing the rider detection.
            /// </summary>
            /// <param name="peak">The peak that is to be checked</param>
            /// <returns>Returns true, if the peak has a valid component assignment and the assigned component is of forced rider type</returns>
            private static bool IsForcedRider(Peak peak)
            {
                if (peak.HasValidComponentAssignment)
                {
                    IComponent component = peak.AssignedComponent;
                    return component != null && component.ComponentType == ComponentType.Rider;
                }
                return false;
            }

            /// <summary>
            /// Identifies if a peak is an auto peak.
            /// </summary>
            /// <param name="peak">The peak that is to be checked</param>
            /// <returns>Returns true, if the peak has no valid component assignment, no assigned component or an assigned component of auto peak type.</returns>
            private static bool IsAutoPeakType(Peak peak)
            {
                if (peak.HasValidComponentAssignment)
                {
                    IComponent component = peak.AssignedComponent;
                    return component == null || (component.ComponentType == ComponentType.Auto);
                }

                return true;
            }

            /// <summary>
            /// Identify peaks that are connected to a component with a forced peak type setting.
            /// </summary>
            /// <returns>Returns the list of found peaks.</returns>
            IList<Peak> IdentifyForcedRiders()
            {
                List<Peak> riders = new List<Peak>();

                foreach (Peak peak in Peaks)
                {
                    if (IsForcedRider(peak))
                    {
                        riders.Add(peak);
                        // Forced riders are marked RiderPeak here. CanMerge and
                        // ResolveForcedRiderForMaxHeightPeak recognise them by this flag.
                        peak.Set(PeakTypes.RiderPeak);
                    }
                }
                return riders;
            }

            /// <summary>
            /// Gets the main peak assigned to a peak.
            /// </summary>
            /// <param name="peak">The peak to look up.</param>
            /// <returns>Returns the main peak of the peak.</returns>
            private Peak GetMainPeak(Peak peak)
            {
                // The indexer throws KeyNotFoundException for a peak outside the mapping, so every
                // group peak must be a key. A null value means the peak is not yet assigned.
                return PeakToMainPeak[peak];
            }
            /// <summary>
            /// Identifies if a rider may be merged onto a main peak. Peaks excluded from rider identification are never merged.
            /// If requested, forced riders may be merged in both directions. Otherwise an auto rider must not be higher than
            /// the main peak unless configured so, rider detection at the apex of the main peak must not be disabled and the
            /// side of the rider must be allowed.
            /// </summary>
            /// <param name="result">The analysis result, which contains the baseline informations.</param>
            /// <param name="mainPeak">possible big peak, on which the rider will be stacked</param>
            /// <param name="riderPeak">transferred rider, which is posted on the main peak</param>
            /// <param name="assignForcedRidersInBothDirections"> Flag for the control of merging rider and main-peak </param>
            /// <returns>true, if the rider may be merged onto the main peak</returns>
            private bool CanMerge(PeakDetectionResult result, Peak mainPeak, Peak riderPeak, bool assignForcedRidersInBothDirections)
            {
                if (mainPeak == null || riderPeak == null)
                {
                    return false;
                }
                // Peaks excluded from rider identification can be neither rider nor main peak.
                if (result.DisabledRiderIdentification.Contains(mainPeak) || result.DisabledRiderIdentification.Contains(riderPeak))
                {
                    return false;
                }
                bool isForcedRider = riderPeak.Is(PeakTypes.RiderPeak);
                if (assignForcedRidersInBothDirections)
                {
                    // In the both-directions pass, forced riders skip every remaining check,
                    // including height, detection mode and side.
                    if (isForcedRider)
                    {                        
                        return true;
                    }
                }
                if (!Configuration.Instance.ApexOfRiderCanBeHigherThanMainPeak &&
                    !isForcedRider &&
                    mainPeak.Height < riderPeak.Height)
                {
                    return false;
                }

                RiderDetection riderDetection = result.DetectionParameterSignals.RiderDetection.At(mainPeak.ApexPoint.X);
                // do not connect if rider detection forbids that
                if (riderDetection == RiderDetection.Off)
                {
                    return false;
                }
                double mainPeakApexX = mainPeak.ApexPoint.X;
                double riderPeakApexX = riderPeak.ApexPoint.X;

                Boolean mergeDirectionOK;
                if (m_AvoidRidersNotAscendingToMainPeak)
                {
                    // The group baseline is always used here as the reference, whatever
                    // m_RelativeRiderHeightDifferences says.
                    double heightDifference = GetHeightDifference(riderPeak, true);
                    if (mainPeakApexX < riderPeakApexX)
                    {
                        // check merge direction
                        mergeDirectionOK = ((riderDetection != RiderDetection.FrontOnly) && heightDifference < 0);
                    }
                    else
                    {
                        // check merge direction
                        mergeDirectionOK = ((riderDetection != RiderDetection.TailOnly) && heightDifference > 0);
                    }
                }
                else
                {
                    // check merge direction
                    mergeDirectionOK = (
                        (mainPeakApexX < riderPeakApexX && riderDetection != RiderDetection.FrontOnly) ||
                        (riderPeakApexX < mainPeakApexX && riderDetection != RiderDetection.TailOnly));
                }
                return mergeDirectionOK;
            }

            /// <summary>
            /// Gets the minimal error merge, if a suitable main-peak is found for a rider.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="mainPeak">real main peak if possible</param>
            /// <param name="riderPeak">rider to be assigned to a possible main peak</param>
            /// <param name="assignForcedRidersInBothDirections"> Information about allowing to move rider in the other direction than the main-peak's flanks</param>
            /// <returns>true, if a merge was found</returns>
            private bool FindMinErrorMerge(PeakDetectionResult result, out Peak mainPeak, out Peak riderPeak, bool assignForcedRidersInBothDirections)
            {
                mainPeak = null;
                riderPeak = null;
                double minError = double.PositiveInfinity;
                for (int index = 0; index < Peaks.Count; ++index)
                {
                    Peak peak = Peaks[index];
                    if (GetMainPeak(peak) == null)
                    {
                        // Lower error is better. A rider descending from its predecessor has a
                        // negative difference, which makes it a strong candidate.
                        double peakError = GetHeightDifference(peak, m_RelativeRiderHeightDifferences);
                        // Only adjacent peaks already assigned are considered, so assignments
                        // spread outward from main peaks one neighbour at a time.
                        if (index > 0)
                        {
                            Peak prev = Peaks[index - 1];
                            Peak prevMain = GetMainPeak(prev);
                            if (prevMain != null)
                            {
                                if (peakError < minError && CanMerge(result, prevMain, peak, assignForcedRidersInBothDirections))
                                {
                                    mainPeak = prevMain;
                                    riderPeak = peak;
                                    minError = peakError;
                                }
                            }
                        }
                        if (index < (Peaks.Count - 1))
                        {
                            Peak next = Peaks[index + 1];
                            Peak nextMain = GetMainPeak(next);
                            /* For a merge with the successor the height difference is negated, because the rider
                               then lies left of its main peak.
                            */
                            if (nextMain != null)
                            {
                                // Comparisons are strict, so on equal error the earlier candidate
                                // is kept.
                                if (-peakError < minError && CanMerge(result, nextMain, peak, assignForcedRidersInBothDirections))
                                {
                                    mainPeak = nextMain;
                                    riderPeak = peak;
                                    minError = -peakError;
                                }
                            }
                        }
                    }
                }
                // No candidate means nothing can merge. The caller's loop ends there.
                return (mainPeak != null);
            }

            /// <summary>
            /// Sets the main peak to a rider in a group of peaks.
            /// </summary>
            /// <param name="result">analysis result of chromatogram</param>
            /// <param name="assignForcedRidersInBothDirections"> Allow forced riders to be assigned from both directions</param>
            /// <remarks>This method affects the PeakToMainPeak mapping dictionary.</remarks>
            void AssignRiderPeaksToMainPeaks(PeakDetectionResult result, bool assignForcedRidersInBothDirections)
            {
                Peak mainPeak, riderPeak;
                // The loop assigns the globally best merge, one at a time. Each pass fills one
                // null entry, so the loop ends.
                while (FindMinErrorMerge(result, out mainPeak, out riderPeak, assignForcedRidersInBothDirections))
                {
                    PeakToMainPeak[riderPeak] = mainPeak;
                }
            }

            /// <summary>
            /// Goes through the rider peaks of a group and grows main peaks around them.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="riders">The rider peaks</param>
            void GrowMainPeaks(PeakDetectionResult result, IList<Peak> riders)
            {
                // Every peak starts as its own main peak; riders are then set to null, meaning
                // unassigned.
                PeakToMainPeak = new Dictionary<Peak, Peak>();
                foreach (Peak peak in Peaks)
                {
                    PeakToMainPeak[peak] = peak;
                }
                foreach (Peak rider in riders)
                {
                    PeakToMainPeak[rider] = null;
                }

                AssignRiderPeaksToMainPeaks(result, false);

                foreach (Peak rider in riders)
                {
                    // Auto riders that found no main peak revert to being main peaks. Forced
                    // riders stay unassigned for the next passes.
                    if (!rider.Is(PeakTypes.RiderPeak) && PeakToMainPeak[rider] == null)
                    {
                        PeakToMainPeak[rider] = rider;
                    }
                }
                // Now also try getting forced riders with main peaks from both directions.
                do
                {
                    // The strict pass runs first so that ordinary merges win over both-direction
                    // merges of forced riders.
                    AssignRiderPeaksToMainPeaks(result, false);
                    AssignRiderPeaksToMainPeaks(result, true);
                } while (ResolveForcedRiderForMaxHeightPeak(result));

                foreach (KeyValuePair<Peak, Peak> pair in PeakToMainPeak)
                {
                    Peak peak = pair.Key;
                    Peak mainPeak = pair.Value;
                    if (mainPeak != peak && mainPeak != null)
                    {
                        // align with actual values to avoid generating wrong resampled values
                        ResamplingHelper.AlignPeakDelimitersWithDataPoints(peak, result.Derivatives.Signal);
                        result.ChangeToRider(mainPeak, peak);
                    }
                }
            }

            /// <summary>
            /// <para>Relax forced peak type constraints:</para>
            /// If the algorithm version allows it, the highest forced rider that is not yet assigned to a main peak
            /// becomes a main peak of its own.
            /// </summary>
            /// <param name="result">The analysis result, to get informations about the data and the peaks</param>
            /// <returns>true, if a forced rider was turned into a main peak</returns>
            private bool ResolveForcedRiderForMaxHeightPeak(PeakDetectionResult result)
            {
                Peak checkPeak = null;
                // Without this algorithm version, unassigned forced riders stay with a null main
                // peak.
                if (!result.AlgorithmVersion.Contains(CobraFix.CM7_4375_RelaxForcedPeakTypeConstraints))
                {
                    return false;
                }

                // Starting from 0 with a strict comparison means that a forced rider whose height
                // is zero or negative is never promoted.
                double maxHeight = 0;
                foreach (Peak peak in Peaks)
                {
                    if (peak.Is(PeakTypes.RiderPeak))
                    {
                        if (PeakToMainPeak[peak] == null)
                        {
                            if (maxHeight < peak.Height)
                            {
                                checkPeak = peak;
                                maxHeight = peak.Height;
                            }
                        }
                    }
                }
                if (checkPeak != null)
                {
                    // A forced rider promoted to main peak now stands on its own, so neighbouring
                    // riders can merge onto it.
                    PeakToMainPeak[checkPeak] = checkPeak;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Identifies riders in a group of peaks.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="estimator">The tangential baseline estimator</param>
            public void IdentifyRiderInGroup(PeakDetectionResult result, TangentialBaselineEstimator estimator)
            {
                List<Peak> riders = new List<Peak>();

                // First identify peaks that match the rider filter criteria
                riders.AddRange(IdentifyAutoRidersByThresholds(result));
                riders.AddRange(IdentifyForcedRiders());

                // Then grow main peaks around rider peaks
                if (riders.Count > 0)
                {
                    GrowMainPeaks(result, riders);
                    // Sort out remaining riders on same main peak
                    SkimRiders(result, estimator);
                }
            }

            /// <summary>
            /// Splits off the riders left and right of the main peak.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="estimator">The tangential baseline estimator</param>
            /// <param name="mainPeak">A main peak of a group of riders</param>
            private void SkimRidersOnMainPeak(PeakDetectionResult result, TangentialBaselineEstimator estimator, Peak mainPeak)
            {
                IList<Peak> leftRiders = new List<Peak>();
                IList<Peak> rightRiders = new List<Peak>();
                foreach (Peak rider in Peaks)
                {
                    if (rider.IsRider && GetMainPeak(rider) == mainPeak)
                    {
                        // A rider whose apex is at the same time as the main peak's apex is
                        // treated as a right rider.
                        if (rider.ApexPoint.X < mainPeak.ApexPoint.X)
                        {
                            // Group order is kept, so each list stays in time order, as the
                            // skimming segments require.
                            leftRiders.Add(rider);
                        }
                        else
                        {
                            rightRiders.Add(rider);
                        }
                    }
                }

                // The skimming mode is read at the apex of the main peak, so all riders of that
                // main peak are skimmed the same way.
                RiderSkimming skimming = result.DetectionParameterSignals.RiderSkimmingMode.At(mainPeak.ApexPoint.X);
                ISkimming skimmer = SkimmingHelper.CreateSkimming(skimming, estimator);
                if (leftRiders.Count > 0)
                {
                    // add baselines for left riders
                    skimmer.SkimLeftRiders(result.Derivatives, mainPeak, EstimatedUnresolvedGroupBaseline, leftRiders);
                }
                if (rightRiders.Count > 0)
                {
                    // add baselines for right riders
                    skimmer.SkimRightRiders(result.Derivatives, mainPeak, EstimatedUnresolvedGroupBaseline, rightRiders);
                }
            }

            /// <summary>
            /// Skims the riders of every main peak of the group.
            /// </summary>
            /// <param name="result">The analysis result</param>
            /// <param name="estimator">The tangential baseline estimator</param>
            public void SkimRiders(PeakDetectionResult result, TangentialBaselineEstimator estimator)
            {
                foreach (Peak peak in Peaks)
                {
                    // skip rider to only process the main peaks
                    if (peak.IsRider)
                    {
                        continue;
                    }
                    SkimRidersOnMainPeak(result, estimator, peak);
                }
            }

            /// <summary>
            /// Calculates the height difference between the end and the start point of a peak, either absolute or
            /// relative to the baseline of the group.
            /// </summary>
            /// <param name="peak">The peak for which the start and end heights are calculated</param>
            /// <param name="isRelative">
            /// If true the height is calculated relative to the baseline of the surrounding rider group.
            /// If false the height is the height of the EndPoint minus the height of the StartPoint.
            /// </param>
            /// <returns>The height of the end point minus the height of the start point</returns>
            private double GetHeightDifference(IPeak peak, bool isRelative)
            {
                if (isRelative)
                {
                    DataPointLine baseline = EstimatedUnresolvedGroupBaseline;
                    // With relative heights, a sloped group baseline does not count as rise or
                    // fall of the rider.
                    return baseline.VerticalDistance(peak.EndPoint) - baseline.VerticalDistance(peak.StartPoint);
                }
                else
                {
                    DataPoint end = peak.EndPoint;
                    return (end.Y - peak.StartPoint.Y);
                }
            }
        }

        /// <summary>
        /// Identifies and skims the riders in every peak group of the result.
        /// </summary>
        /// <param name="result">The analysis result</param>
        /// <param name="estimator">The estimator of the tangential baseline</param>
        public static void IdentifyRider(PeakDetectionResult result, TangentialBaselineEstimator estimator)
        {
            foreach (PeakGroup peaks in result.Groups)
            {
                UnresolvedPeakGroup unresolvedPeakGroup = new UnresolvedPeakGroup(result, peaks);                
                unresolvedPeakGroup.IdentifyRiderInGroup(result, estimator);
            }            
        }

        /// <summary>
        /// Once again skims riders. This should be called after first time skimming when manually edited peaks get changed to riders.
        /// </summary>
        /// <param name="result">The analysis result</param>
        /// <param name="estimator">The estimator of the tangential baseline</param>
        /// <param name="group">The group of peaks whose riders are skimmed again</param>
        /// <remarks>
        /// The resulting rider baselines replace ones set be the same skimming steps before
        /// </remarks>
        public static void ReskimRiders(PeakDetectionResult result, TangentialBaselineEstimator estimator, PeakGroup group)
        {
            // In order to make rider assignments to main-peak stable, keep a mapping from rider pointer to main peak
            Dictionary<Peak, Peak> peakToMainPeak = new Dictionary<Peak, Peak>();
            foreach (Peak peak in group)
            {
                if (peak.IsRider)
                {
                    // keep the main peak from previous assignment. This is respected by SkimRiders.
                    Peak mainPeak = GetMainPeakOfRiderFix_CM7_16629(result, group, peak);
                    if (mainPeak == null)
                    {
                        // A rider with no non-rider peak covering its search time cannot be
                        // reskimmed.
                        throw new ArgumentException(Resources.ErrorRiderLostMainPeak);
                    }
                    peakToMainPeak[peak] = mainPeak;
                }
                else
                {
                    peakToMainPeak[peak] = peak;
                }
            }

            UnresolvedPeakGroup resolvedPeakGroup = new UnresolvedPeakGroup(result, group, peakToMainPeak);
            resolvedPeakGroup.SkimRiders(result, estimator);
        }

        /// <summary>
        /// Gets the main peak corresponding to the given rider.
        /// </summary>
        /// <param name="result">the analysis result</param>
        /// <param name="peaks">the list of peaks to search in</param>
        /// <param name="rider">the rider to obtain the main peak of</param>
        /// <returns>The first non-rider peak containing the searched time, or null if there is none</returns>
        internal static Peak GetMainPeakOfRiderFix_CM7_16629(PeakDetectionResult result, IEnumerable<Peak> peaks, IPeak rider)
        {
            // With this algorithm version the rider's centre time is used, because its apex may
            // lie outside its main peak after skimming.
            double searchedTime = result.AlgorithmVersion.Contains(CobraFix.CM7_16629_UsePeakCenterForMainPeakLookup)
                ? (rider.StartPoint.X + rider.EndPoint.X) / 2.0
                : rider.ApexPoint.X;
            // Returns the first non-rider peak in enumeration order that contains the time, or
            // null if none does.
            return Enumerable.FirstOrDefault(peaks, p => p.IsRider == false && p.ContainsTime(searchedTime));
        }
    }
}
