#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using log4net;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;
using Mivotor.Chromeleon.RawData;

#endregion

namespace Mivotor.Chromeleon.Evaluation.Chromatogram {
    /// <summary>
    ///     Edits a <see cref="Chromatogram" />. This class supports the IDisposable pattern and should be placed in 'using blocks'.
    /// </summary>
    internal class ChromatogramEditor : UpdateScope, IChromatogramEditor
    {
        #region Type: ChangingScope

        /// <summary>
        ///     Handles changed flag and passes on the manipulation info.
        /// </summary>
        private class ChangingScope : IDisposable
        {
            #region //[Constructors and Destructors]

            public ChangingScope(
                ChromatogramEditor editor,
                Chromatogram chromatogram,
                ManipulationInfo info,
                ChangeType changeType)
            {
                Editor = editor;
                this.Chromatogram = chromatogram;
                IsManipulated = changeType != ChangeType.Clear;
                // Nested scopes share the editor flag, so only the first change of an editor
                // checks that the starting structure is valid. Later scopes skip the check because
                // the data is already being edited.
                bool isOutermostChange = !Editor.HasChangedChromatogram;

                Editor.HasChangedChromatogram = true;

                // A Clear or DeleteAllPeaks scope skips the check so an invalid chromatogram can
                // still be reset.
                if (isOutermostChange && changeType == ChangeType.Manipulate) {
                    try {
                        this.Chromatogram.Model.VerifyValidPeakBaselineStructure();
                    }
                    catch (VerificationFailedException ex) {
                        // We make sure that edits can't start with invalid data.
                        var message = new StringBuilder();
                        message.Append(Resources.ErrorCantEditInvalidChromatogram);

                        var isFirst = true;

                        if (!string.IsNullOrEmpty(ex.Message)) {
                            message.Append("\n\n");
                            message.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                                Resources.MessagePartDetails_1,
                                ex.Message);
                            message.Append("\n");
                            isFirst = false;
                        }

                        if (!string.IsNullOrEmpty(ex.Location)) {
                            // The blank-line separator goes in only once, whether the message part
                            // or the location part comes first.
                            if (isFirst) {
                                message.Append("\n\n");
                            }
                            message.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                                Resources.MessagePartLocation_1,
                                ex.Location);
                            message.Append("\n");
                        }

                        message.Append("\n");
                        message.Append(this.Chromatogram.Manipulated
                            ? Resources.HintManipulatedInvalidChromatogram
                            : Resources.HintInvalidChromatogram);

                        throw new EditOperationFailedException(message.ToString());
                    }
                }

                if (IsManipulated) {
                    this.Chromatogram.Model.ManipulationInfo = info;
                }
                else {
                    this.Chromatogram.Model.ManipulationInfo = null;
                }
            }

            #endregion

            private ChromatogramEditor Editor { get; set; }

            private bool IsManipulated { get; set; }

            private Chromatogram Chromatogram { get; set; }

            #region //[Interface: IDisposable]

            /// <summary>
            ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                // Baseline offsets and the manipulation hash are recomputed after every
                // manipulating scope, and dropped for a Clear. This keeps dependency tracking in
                // step with the edited peak list.
                if (IsManipulated) {
                    this.Chromatogram.Model.BaselineOffsets =
                        new BaselineOffsets(this.Chromatogram.Model);
                    this.Chromatogram.Model.ManipulationHash =
                        DependencyHashProvider.GetManipulatedPeakListHash(this.Chromatogram.Model);
                }
                else {
                    this.Chromatogram.Model.BaselineOffsets = null;
                    this.Chromatogram.Model.ManipulationHash = null;
                }

                // Runs on every scope exit, so cached peak results never outlive an edit.
                this.Chromatogram.InvalidatePeakList();
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        ///     We use this memento to reset an erroanous chromatogram to its original state on disposal.
        /// </summary>
        private readonly Chromatogram.ChromatogramMemento m_MementoBeforeEditing;

        /// <summary>
        ///     Stores the info about the user and the time of the edit operations. This info is used in the peak list tool to
        ///     display the user that performed the last editing operation and the time when this editing operation was performed.
        ///     (->CDS-46133)
        /// </summary>
        private readonly ManipulationInfo m_ManipulationInfo;

        /// <summary>
        ///     Contains all peaks that were touched by the current edit operations. The set may still contain peaks that are no
        ///     longer contained in the chromatogram.
        /// </summary>
        /// <remarks>
        ///     Needed for setting the negative peak flags.
        /// </remarks>
        private readonly HashSet<IPeak> m_ChangedPeaks = new HashSet<IPeak>();

        #endregion

        #region //[Constructors and Destructors]

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChromatogramEditor" /> class.
        /// </summary>
        /// <param name="chromatogram">The chromatogram to edit</param>
        public ChromatogramEditor(Chromatogram chromatogram)
            : this(chromatogram, ManipulationInfo.CreateForCurrentTimeAndUser()) {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChromatogramEditor" /> class.
        /// </summary>
        /// <param name="chromatogram">The chromatogram to edit.</param>
        /// <param name="manipulationInfo">Contains info about the user and the manipulation date.</param>
        public ChromatogramEditor(Chromatogram chromatogram, ManipulationInfo manipulationInfo)
            : base(chromatogram) {
            if (chromatogram == null) {
                throw new ArgumentNullException("chromatogram");
            }
            if (chromatogram.UsesImportedResults) {
                throw new ArgumentException("a chromatogram that uses imported results can't be edited");
            }
            if (manipulationInfo == null) {
                throw new ArgumentNullException("manipulationInfo");
            }

            this.Chromatogram = chromatogram;
            // The memento is taken before any edit, so a rollback restores the state the editor
            // was opened on.
            m_MementoBeforeEditing = chromatogram.CreateMementoInternal();
            m_ManipulationInfo = manipulationInfo;
        }

        #endregion

        /// <summary>
        ///     Gets the underlying chromatogram (for blackbox testing).
        /// </summary>
        internal Chromatogram Chromatogram { get; private set; }

        private bool HasChangedChromatogram { get; set; }

        private bool SuccessfullyCommitted { get; set; }

        #region //[Overrides]

        /// <summary>
        ///     Called when the using block is left by control flow. For implementing dispose pattern.
        /// </summary>
        protected override void Dispose() {
            // Any change made without a successful Commit is undone from the memento taken in the
            // constructor. This holds even when persisting or the negative-peak check throws,
            // because the restore runs in the finally block.
            bool restoreFromMemento = HasChangedChromatogram;

            try {
                if (HasChangedChromatogram && SuccessfullyCommitted) {
                    UpdateNegativePeakFlagsOfChangedPeaks();
                    // always save even if other client currently read lock chromatogram
                    this.Chromatogram.AssurePersistentAndSetChanged();

                    // Cleared only after persisting succeeds, so an exception from the
                    // negative-peak invariants still rolls the edit back.
                    restoreFromMemento = false;
                }
            }
            finally {
                if (restoreFromMemento) {
                    this.Chromatogram.RestoreFromMementoWithoutSettingChanged(m_MementoBeforeEditing);
                    this.Chromatogram.InvalidatePeakList();
                }
                base.Dispose();
            }
        }

        #endregion

        #region Utility Methods

        private void RequireModifiablePeak(IPeak peak, string parameterName) {
            if (peak == null) {
                throw new ArgumentNullException(parameterName);
            }
            if (!object.ReferenceEquals(peak.Chromatogram, this.Chromatogram)) {
                throw new ArgumentException(Resources.ErrorNotPartOfChromatogram, parameterName);
            }
        }

        private void RequireModifiableBaseline(IBaseline baseline, string parameterName) {
            if (baseline == null) {
                throw new ArgumentNullException(parameterName);
            }
            if (!object.ReferenceEquals(baseline.Chromatogram, this.Chromatogram)) {
                throw new ArgumentException(Resources.ErrorNotPartOfChromatogram, parameterName);
            }
        }

        private void RequirePointAlignedWithSignal(DataPoint point) {
            DataPoint aligned = GetNearestDataPoint(point.X);
            if (!Accuracy.EpsilonEquals(point.X, aligned.X)) {
                throw new ArgumentException(Resources.ErrorDataPointOfSignalRequired);
            }
        }

        private DataPoint GetNearestDataPoint(double time) {
            ISignalReader signalReader = this.Chromatogram.SignalReader;
            int nearestIndex = signalReader.IndexOfNearestPointAlongX(time);
            return signalReader[nearestIndex];
        }

        /// <summary>
        ///     Adjust user provided time range to the underlying signal.
        /// </summary>
        /// <example>
        ///     If user wants to set a time range from 1.0000 to 4.0000 minutes, the time range expand to at least 2 data points
        ///     in case of 1.00 Hz (time range 1.0-4.0) and if there is data point exactly at time 1.0000 and 4.0000.
        /// </example>
        /// <remarks>
        ///     This method could be improved: Instead of adjust start and end time to the DP grid, we could
        ///     specify only the index range in the signal.
        /// </remarks>
        private DataPointLine CreateAlignedTimeRange(double startTime, double endTime) {
            if (startTime >= endTime) {
                throw new ArgumentException(Resources.ErrorInvalidTimeRange);
            }

            // Both ends snap to their nearest signal points. For example, at 1 Hz the range
            // 1.2–3.8 becomes 1.0–4.0.
            DataPoint startPoint = GetNearestDataPoint(startTime);
            DataPoint endPoint = GetNearestDataPoint(endTime);

            // Both ends snapping to the same point would leave no usable range. For example,
            // 1.1–1.3 at 1 Hz yields 1.0 for both.
            if (Accuracy.EpsilonEquals(startPoint.X, endPoint.X)) {
                throw new EditOperationFailedException(Resources.ErrorInvalidTimeRangeNoPoints);
            }

            return new DataPointLine(startPoint, endPoint);
        }

        #endregion

        #region //[Interface: IChromatogramEditor]

        /// <summary>
        ///     Moves the specified peak.
        /// </summary>
        /// <param name="iPeak">The peak to move.</param>
        /// <param name="startTime">The new start time of the peak. The nearest data point is used.</param>
        /// <param name="endTime">The new end time of the peak. The nearest data point is used.</param>
        /// <remarks>
        ///     This method is supposed to be used for manual peak manipulation.
        ///     At least two signal points are needed for the resulting time range.
        /// </remarks>
        public void MovePeak(IPeak iPeak, double startTime, double endTime) {
            RequireModifiablePeak(iPeak, "iPeak");
            DataPointLine dpLine = CreateAlignedTimeRange(startTime, endTime);
            var peak = (Peak)iPeak;

            using (CreateChangingScope(ChangeType.Manipulate)) {
                peak.StartPoint = dpLine.Start;
                peak.EndPoint = dpLine.End;
                MarkAsManipulated(peak);
            }
        }

        /// <summary>
        ///     Splits the specified peak into two peaks. (currently only works in main peaks without rider baseline)
        /// </summary>
        /// <param name="iPeakToSplit">The peak to split.</param>
        /// <param name="splitTime">
        ///     The time in the peak where the peak is split in two. The nearest data point is used for
        ///     splitting.
        /// </param>
        /// <remarks>
        ///     This method is supposed to be used for manual peak manipulation. The split time must not be equal to the start or
        ///     the end of the peak. At least one data point is needed for the resulting peak.
        /// </remarks>
        /// <example>
        ///     After calling <c>SplitPeak(aPeak, 1.000)</c> tracking is inactive. The start point of the peak was set to
        ///     0.999 (the
        ///     nearest data point of the signal). This causes problems in the next call of <c>MovePeak(bPeak, 1.000, 2.000)</c>
        ///     because of the gap between the peaks.
        /// </example>
        public void SplitPeak(IPeak iPeakToSplit, double splitTime) {
            RequireModifiablePeak(iPeakToSplit, "peakToSplit");
            // A split time outside the peak is ignored without an error.
            if (iPeakToSplit.StartPoint.X > splitTime || iPeakToSplit.EndPoint.X < splitTime) {
                // selected peak does not contain split time
                return;
            }

            var peakToSplit = (Peak)iPeakToSplit;
            DataPoint snappedSplitTime = GetNearestDataPoint(splitTime);
            // A split landing on the peak's start or end would give an empty part, so it is
            // rejected.
            if (Accuracy.EpsilonEquals(snappedSplitTime.X, peakToSplit.StartPoint.X) ||
                Accuracy.EpsilonEquals(snappedSplitTime.X, peakToSplit.EndPoint.X)) {
                throw new EditOperationFailedException(Resources.ErrorInvalidTimeRangeNoPoints);
            }
            using (CreateChangingScope(ChangeType.Manipulate)) {
                IChromatogram chromatogram = peakToSplit.Chromatogram;
                var firstPart = peakToSplit;
                // The clone keeps the rider baseline, but results and component assignment are
                // cleared so they are recomputed for the new right part.
                var secondPart = peakToSplit.Clone();
                secondPart.RiderBaseline = peakToSplit.RiderBaseline;
                DataPoint periodSplit = snappedSplitTime;
                secondPart.EndPoint = peakToSplit.EndPoint;
                secondPart.PrimaryResults = null;
                secondPart.ComponentAssignment = null;
                secondPart.StartPoint = periodSplit;
                firstPart.EndPoint = periodSplit;
                int indexOfPeak = chromatogram.Peaks.IndexOf(peakToSplit);
                ((PeakList)chromatogram.Peaks).Insert(indexOfPeak + 1, secondPart);
                MarkAsManipulated(peakToSplit);
                MarkAsManipulated(secondPart);
            }
        }

        /// <summary>
        ///     Sets the peaks manipulated flag.
        /// </summary>
        /// <param name="peak">The peak to manipulate.</param>
        /// <param name="flag">
        ///     The manipulated flag to set. If the flag is changed, the current manipulation time is
        ///     updated.
        /// </param>
        public void SetManipulatedFlag(IPeak peak, bool flag) {
            RequireModifiablePeak(peak, "peak");
            if (peak.Manipulated != flag) {
                using (CreateChangingScope(ChangeType.Manipulate)) {
                    ((Peak)peak).Manipulated = flag;
                }
            }
        }

        /// <summary>
        ///     Sets the specified peak to a rider peak.
        /// </summary>
        /// <param name="peak">The peak that is to be turned into a rider.</param>
        /// <param name="type">The type.</param>
        /// <param name="startSlope">The start slope.</param>
        /// <param name="startPoint">The start point.</param>
        /// <param name="endPoint">The end point.</param>
        /// <param name="endSlope">The end slope.</param>
        public void SetRider(IPeak peak, RiderBaselineType type,
                             double startSlope, DataPoint startPoint,
                             DataPoint endPoint, double endSlope) {
            if (type == RiderBaselineType.UnknownEnumValue) {
                throw new ArgumentException(Resources.ErrorUnknownRiderBaselineType);
            }
            if (startPoint.X >= endPoint.X) {
                throw new ArgumentException(Resources.ErrorInvalidTimeRange);
            }
            if (peak.RiderBaseline == null) {
                throw new ArgumentException(Resources.ErrorRiderExpected);
            }
            // The new rider baseline must cover the whole peak, within Accuracy tolerance.
            if (!Accuracy.LessOrEqual(startPoint.X, peak.StartPoint.X) ||
                !Accuracy.LessOrEqual(peak.EndPoint.X, endPoint.X)) {
                throw new ArgumentException(Resources.ErrorPeakExceedsItsBaseline);
            }

            // The argument checks above already read members of peak, so a null peak fails there
            // before this null check is reached.
            RequireModifiablePeak(peak, "peak");

            var newRider =
                new RiderBaseline(type, startPoint, startSlope, endPoint, endSlope);

            using (CreateChangingScope(ChangeType.Manipulate)) {
                // Other peaks on the old rider are reassigned to the remaining segments outside
                // the new range before the peak takes the new rider.
                SplitRiderBaseline(
                    (RiderBaseline)peak.RiderBaseline, newRider, startPoint.X, endPoint.X);

                ((Peak)peak).RiderBaseline = newRider;
                MarkAsManipulated(peak);
            }
        }

        /// <summary>
        ///     Splits a rider baseline so a baseline gap opens between the start and end it touches.
        /// </summary>
        /// <remarks>
        ///     Keep in mind that peaks are associated to the baseline segment and each segment can have only one peak.
        ///     If we have a merged baseline with multiple peaks from two exponential riders, splitting must assign peaks to
        ///     keep manipulations of the rider.
        /// </remarks>
        private void SplitRiderBaseline(Peak peak) {
            var baseline = (RiderBaseline)peak.RiderBaseline;
            SplitRiderBaseline(baseline, null, peak.StartPoint.X, peak.EndPoint.X);
        }

        /// <summary>
        ///     Splits a rider baseline so a baseline gap opens between the start and end it touches.
        /// </summary>
        private void SplitRiderBaseline(RiderBaseline original, RiderBaseline defaultBaseline, double gapStartTime,
                                        double gapEndTime) {
            RiderBaseline firstSegment = CreateSubSegmentOrNull(original, original.StartPoint.X, gapStartTime);
            RiderBaseline lastSegment = CreateSubSegmentOrNull(original, gapEndTime, original.EndPoint.X);

            IEnumerable<IPeak> peaksOfRider = Chromatogram.Peaks
                .Where(p => p.RiderBaseline == original);

            // Ensure affected peaks gets a valid baseline, fix their manipulated flags and hashes
            foreach (Peak p in peaksOfRider) {
                // Each peak is tried against the given baseline first, then the left remainder,
                // then the right. A peak whose center fits none of them keeps the original rider.
                if (UseBaselineIfPossible(defaultBaseline, p)) {
                    continue;
                }
                if (UseBaselineIfPossible(firstSegment, p)) {
                    continue;
                }

                UseBaselineIfPossible(lastSegment, p);
            }
        }

        /// <summary>
        ///     Associates a peak to a given baseline if possible.
        /// </summary>
        /// <returns>true if able to associate to baseline segment</returns>
        private static bool UseBaselineIfPossible(RiderBaseline segment, Peak peak) {
            bool hasBaseline = false;

            if (segment != null) {
                hasBaseline = Contains(segment, peak);
                if (hasBaseline) {
                    peak.RiderBaseline = segment;
                    peak.Manipulated = true;
                }
            }

            return hasBaseline;
        }

        /// <summary>
        ///     Checks if a peak lays into a range of a given baseline. This allows rider peaks to exponential riders outside of
        ///     merged baselines.
        /// </summary>
        private static bool Contains(RiderBaseline baseline, Peak peak) {
            // Containment uses the center of the peak. For example, a peak from 2.0 to 3.0 belongs
            // to a segment covering 2.5.
            double centerTime = (peak.StartPoint.X + peak.EndPoint.X) / 2;
            return Accuracy.IsInRange(centerTime, baseline.StartPoint.X, baseline.EndPoint.X);
        }

        private static RiderBaseline CreateSubSegmentOrNull(RiderBaseline source, double start, double end) {
            // When the gap touches the baseline's end, the remainder on that side would be empty,
            // so null stands for no segment.
            if (Accuracy.GreaterOrEqual(start, end)) {
                return null;
            }
            return source.GetSubSegment(start, end);
        }

        /// <summary>
        ///     Deletes the specified peak.
        /// </summary>
        /// <param name="peakToDelete">The peak to delete.</param>
        /// <remarks>
        ///     Deleting a rider, the rider is removed from the peak. Also delete the peak that this (main) rider belongs to. Then,
        ///     the baseline piece that is surrounded by the peaks is removed from the baseline.
        /// </remarks>
        public void DeletePeak(IPeak peakToDelete) {
            RequireModifiablePeak(peakToDelete, "peakToDelete");
            using (CreateChangingScope(ChangeType.Manipulate)) {
                bool isMainPeak = !peakToDelete.IsRider;
                IBaseline baseline = null;
                int baselineSegmentIndex = 0;

                if (isMainPeak) {
                    baseline = GetValidBaseline(peakToDelete);
                    // Clamped to Count - 2 so that index + 1 is still a valid segment end. An apex
                    // at or beyond the last point maps to the final segment.
                    baselineSegmentIndex = Math.Min(
                        baseline.Count - 2,
                        baseline.IndexAtOrBefore(peakToDelete.ApexPoint.X));
                }

                var peaksToDelete = new List<IPeak> {
                                                        peakToDelete
                                                    };
                if (isMainPeak) {
                    // Deleting a main peak also deletes its riders.
                    peaksToDelete.AddRange(Chromatogram.Peaks.GetRiders(peakToDelete));
                }
                else {
                    IPeak mainPeak = this.Chromatogram.GetMainPeak(peakToDelete);
                    if (mainPeak != null) {
                        MarkAsManipulated(mainPeak);
                    }
                    // A deleted rider leaves a gap in its rider baseline. Other riders are moved
                    // onto the remaining segments.
                    SplitRiderBaseline((Peak)peakToDelete);
                }

                foreach (Peak peak in peaksToDelete) {
                    MarkAsManipulated(peak);
                    ((PeakList)Chromatogram.Peaks).Remove(peak);
                }

                // For a rider, baseline stays null, so no main-baseline segment is removed.
                if (CanRemoveAndTrimSegment(peakToDelete, baseline, baselineSegmentIndex)) {
                    // remove the baseline segment that was spanned by the peak
                    var baselines = (BaselineList)Chromatogram.Baselines;
                    int indexOfOldBaseline = baselines.IndexOf(baseline);
                    baselines.RemoveAt(indexOfOldBaseline);

                    // ..and restore the old baseline in the rest time ranges spanned by the other peaks.
                    InsertIfNotNull(baselines, indexOfOldBaseline,
                        TrimToFirstPeak(peakToDelete.EndPoint.X, baseline));
                    InsertIfNotNull(baselines, indexOfOldBaseline,
                        TrimToLastPeak(peakToDelete.StartPoint.X, baseline));
                }
            }
        }

        /// <returns>true if the last peak before peak and the first peak after peak span no valid segment</returns>
        private bool CanRemoveAndTrimSegment(IPeak peak, IBaseline baseline, int segmentIndex) {
            if (baseline == null || peak == null) {
                return false;
            }

            double time = (peak.StartPoint.X + peak.EndPoint.X) / 2;
            double startTime = baseline[segmentIndex].X;
            double endTime = baseline[segmentIndex + 1].X;
            List<IPeak> peaksInRange = Chromatogram.Peaks.GetPeaksCompletelyInRange(startTime, endTime).ToList();

            // Only peaks lying fully inside the segment count as neighbours on each side of the
            // deleted peak's center.
            bool hasPeakBeforeTarget =
                peaksInRange.LastOrDefault(p => Accuracy.LessOrEqual(p.EndPoint.X, time)) != null;

            bool hasPeakAfterTarget =
                peaksInRange.FirstOrDefault(p => Accuracy.GreaterOrEqual(p.StartPoint.X, time)) != null;

            if (!hasPeakBeforeTarget && !hasPeakAfterTarget) {
                // no other peak remains in the segment
                return true;
            }
            // A segment end that lies on the signal was placed by detection. It is only removed
            // when it is an interpolated point.
            if (!hasPeakBeforeTarget && !IsPointOfSignal(baseline[segmentIndex])) {
                // that's our chance, segment start is no old signal part
                return true;
            }
            if (!hasPeakAfterTarget && !IsPointOfSignal(baseline[segmentIndex + 1])) {
                // that's our chance, segment end is no old signal part
                return true;
            }

            return false;
        }

        private bool IsPointOfSignal(DataPoint point) {
            DataPoint nearestPointOfSignal = GetNearestDataPoint(point.X);
            return Accuracy.EpsilonEquals(nearestPointOfSignal.Y, point.Y) &&
                   Accuracy.EpsilonEquals(nearestPointOfSignal.X, point.X);
        }

        private static void InsertIfNotNull(BaselineList baselines, int index, IBaseline newBaseline) {
            if (newBaseline != null) {
                baselines.Insert(index, newBaseline);
            }
        }

        /// <summary>
        ///     Create a new peak without baseline. This internal method is useful to split up work when we have to create a peak
        ///     before handling
        ///     the baselines.
        /// </summary>
        private Peak CreatePeakWithoutBaseline(double startTime, double endTime) {
            DataPointLine dpLine = CreateAlignedTimeRange(startTime, endTime);
            var mainPeak = new Peak();

            using (CreateChangingScope(ChangeType.Manipulate)) {
                mainPeak.StartPoint = dpLine.Start;
                mainPeak.EndPoint = dpLine.End;
                MarkAsManipulated(mainPeak);

                var peakList = (PeakList)Chromatogram.Peaks;

                IPeak peakBelow = null;
                // The new peak goes after the last peak whose apex lies at or before its start,
                // which keeps the list in time order.
                foreach (IPeak peak in peakList) {
                    if (mainPeak.StartPoint.X >= peak.ApexPoint.X) {
                        peakBelow = peak;
                    }
                }

                int index = 0;
                if (peakBelow != null) {
                    index = peakList.IndexOf(peakBelow) + 1;
                }
                peakList.Insert(index, mainPeak);
            }

            return mainPeak;
        }

        /// <summary>
        ///     Creates a new peak in existing baseline or a new auto generated baseline if no baseline exists at this time span.
        ///     Raylie und Base Peak are excluded.
        /// </summary>
        /// <param name="startTime">The start time of the new peak.</param>
        /// <param name="endTime">The end time of the new peak.</param>
        /// <returns>Returns the new peak.</returns>
        public IPeak CreatePeak(double startTime, double endTime) {
            if (startTime >= endTime) {
                throw new ArgumentException(Resources.ErrorInvalidTimeRange);
            }

            double centerTime = (startTime + endTime) / 2;
            IList<IPeak> peaks = this.Chromatogram.Peaks.GetPeaksAt(centerTime);
            IPeak mainPeak = null;

            // A center covered by two or more peaks cannot be placed unambiguously.
            if (peaks.Count >= 2) {
                // Selected new rider time period overlaps multiple ranges, aborting
                throw new ArgumentException(Resources.ErrorTimeRangeOverlapsRider);
            }
            if (peaks.Count == 1) {
                // Selected new rider time period is within an existing time range (the one of the main peak)
                //  Overlaps in riders? Abort!
                mainPeak = peaks[0];

                IEnumerable<IPeak> rider = this.Chromatogram.Peaks.GetRiders(mainPeak);
                if (rider.Overlaps(startTime, endTime)) {
                    // Selected new rider time period overlaps another rider, aborting
                    throw new ArgumentException(Resources.ErrorTimeRangeOverlapsRider);
                }
            }
            else {
                // Selected new main peak time period is between the time ranges of the other peaks
                if (this.Chromatogram.Peaks.Overlaps(startTime, endTime)) {
                    // Selected new rider defies natural order, aborting
                    throw new ArgumentException(Resources.ErrorTimeRangeOverlapsMainPeak);
                }
            }

            using (CreateChangingScope(ChangeType.Manipulate)) {
                Peak mainPeakToAdd = CreatePeakWithoutBaseline(startTime, endTime);
                // The peak is inserted before the baselines are trimmed, because trimming searches the
                // peak list for neighbouring peaks.
                RemoveOrphanedBaselineSegments(startTime, endTime);

                // A new main peak gets a fresh two-point baseline only when no baseline covers its
                // center. Inside a main peak it becomes a rider with a straight rider baseline over
                // its own range.
                if (mainPeak == null) {
                    IBaseline baseline = this.Chromatogram.GetBaseline(centerTime);
                    if (baseline == null) {
                        CreateBaseline(startTime, endTime);
                    }
                }
                else {
                    mainPeakToAdd.RiderBaseline =
                        new RiderBaseline(mainPeakToAdd.StartPoint, mainPeakToAdd.EndPoint);
                    MarkAsManipulated(mainPeak);
                }

                return mainPeakToAdd;
            }
        }

        private void RemoveOrphanedBaselineSegments(double startTime, double endTime) {
            int firstMergedSegmentIndex = -1;
            int numberOfMergedSegments = 0;

            Baseline firstSegment = null;
            Baseline lastSegment = null;
            for (int i = 0; i < Chromatogram.Baselines.Count; i++) {
                IBaseline baseline = Chromatogram.Baselines[i];
                DataPoint lastPoint = baseline.Last();
                bool spansTimeRange =
                    !Accuracy.LessOrEqual(lastPoint.X, startTime) &&
                    !Accuracy.LessOrEqual(endTime, baseline.First().X);

                bool containsStart = baseline.ContainsTime(startTime);
                bool containsEnd = baseline.ContainsTime(endTime);
                bool containsPeakRange = containsEnd && containsStart;
                // Baselines that lie entirely outside the range, or already contain both ends, are
                // kept. Only partially overlapping ones are replaced by trimmed pieces.
                if (!spansTimeRange || containsPeakRange) {
                    continue;
                }

                if (firstMergedSegmentIndex == -1) {
                    firstMergedSegmentIndex = i;
                }
                numberOfMergedSegments++;

                if (containsStart) {
                    firstSegment = TrimToLastPeak(startTime, baseline);
                }
                if (containsEnd) {
                    lastSegment = TrimToFirstPeak(endTime, baseline);
                }
            }

            if (firstMergedSegmentIndex != -1) {
                var baselines = (BaselineList)Chromatogram.Baselines;
                // The replaced segments are assumed to be consecutive in the list, starting at the
                // first match.
                for (int i = 0; i < numberOfMergedSegments; i++) {
                    baselines.RemoveAt(firstMergedSegmentIndex);
                }

                // Both pieces are inserted at the same index, so the first segment, inserted last,
                // precedes the last segment.
                InsertIfNotNull(baselines, firstMergedSegmentIndex, lastSegment);
                InsertIfNotNull(baselines, firstMergedSegmentIndex, firstSegment);
            }
        }

        private Baseline TrimToFirstPeak(double time, IBaseline baseline) {
            Baseline nextBaselineSegment = null;

            if (baseline != null) {
                IPeak peakAfterPeak =
                    Chromatogram.Peaks.FirstOrDefault(p => Accuracy.LessOrEqual(time, p.StartPoint.X));

                if (peakAfterPeak != null) {
                    DataPoint startPointOfPeakAfter = peakAfterPeak.StartPoint;
                    double nextTime = startPointOfPeakAfter.X;
                    if (baseline.ContainsTime(nextTime)) {
                        // If the peak after already starts at the baseline end, nothing remains to
                        // keep, so null is returned.
                        if (!Accuracy.EpsilonEquals(baseline.Last().X, nextTime)) {
                            DataPoint newPoint = baseline.Interpolate(nextTime);
                            nextBaselineSegment = new Baseline(
                                new[] {
                                          newPoint
                                      }.Concat(baseline.SkipWhile(pt =>
                                          Accuracy.LessOrEqual(pt.X, newPoint.X))));
                        }
                    }
                }
            }

            return nextBaselineSegment;
        }

        private Baseline TrimToLastPeak(double time, IBaseline baseline) {
            Baseline lastBaselineSegment = null;

            if (baseline != null) {
                IPeak peakBeforePeak =
                    Chromatogram.Peaks.LastOrDefault(p => Accuracy.LessOrEqual(p.EndPoint.X, time));

                if (peakBeforePeak != null) {
                    DataPoint endPointOfPeakBefore = peakBeforePeak.EndPoint;
                    double previousTime = endPointOfPeakBefore.X;
                    if (baseline.ContainsTime(previousTime)) {
                        // If the peak before ends at the baseline start, the left remainder would
                        // be empty, so null is returned.
                        if (!Accuracy.EpsilonEquals(baseline[0].X, previousTime)) {
                            DataPoint newPoint = baseline.Interpolate(previousTime);
                            lastBaselineSegment = new Baseline(
                                baseline
                                    .TakeWhile(pt => !Accuracy.GreaterOrEqual(pt.X, newPoint.X))
                                    .Concat(new[] {
                                                      newPoint
                                                  }));
                        }
                    }
                }
            }

            return lastBaselineSegment;
        }

        #region Create Baseline

        /// <summary>
        ///     Deletes all peaks.
        /// </summary>
        public void DeleteAllPeaks() {
            using (CreateChangingScope(ChangeType.DeleteAllPeaks)) {
                ((PeakList)Chromatogram.Peaks).Clear();
                ((BaselineList)Chromatogram.Baselines).Clear();
            }
        }

        /// <summary>
        ///     Creates new baseline.
        /// </summary>
        /// <param name="startTime">The start time of the new baseline.</param>
        /// <param name="endTime">The end time of the new baseline.</param>
        /// <remarks>
        ///     At least two signal points are needed for the resulting time
        ///     range.
        /// </remarks>
        public IBaseline CreateBaseline(double startTime, double endTime) {
            DataPointLine dpLine = CreateAlignedTimeRange(startTime, endTime);
            var baseline = new Baseline(new List<DataPoint>(2) {
                                                                   dpLine.Start,
                                                                   dpLine.End
                                                               });
            using (CreateChangingScope(ChangeType.Manipulate)) {
                var baselines = this.Chromatogram.Baselines;

                // Insert new baseline after the last valid baseline
                IBaseline lastValidBaseline = null;
                foreach (IBaseline baselineSegment in baselines) {
                    // Degenerate segments with a single point are ignored when choosing where to
                    // insert.
                    if (baselineSegment.Count > 1) {
                        DataPoint firstDataPoint = baselineSegment[0];
                        if (startTime >= firstDataPoint.X) {
                            lastValidBaseline = baselineSegment;
                        }
                    }
                }
                int index = 0;
                if (lastValidBaseline != null) {
                    index = baselines.IndexOf(lastValidBaseline) + 1;
                }

                ((BaselineList)this.Chromatogram.Baselines).Insert(index, baseline);

                // Main peaks whose center lies on the new baseline have their integration changed,
                // so they are flagged.
                MarkAllMainPeaksAboveAsManipulated(baseline);
            }
            return baseline;
        }

        #endregion

        #region Delete Baseline

        /// <summary>
        ///     Deletes the specified baseline.
        /// </summary>
        /// <param name="baseline">The baseline to delete.</param>
        public void DeleteBaseline(IBaseline baseline) {
            RequireModifiableBaseline(baseline, "baseline");
            using (CreateChangingScope(ChangeType.Manipulate)) {
                MarkAllMainPeaksAboveAsManipulated(baseline);

                ((BaselineList)this.Chromatogram.Baselines).Remove(baseline);
            }
        }

        private void MarkAllMainPeaksAboveAsManipulated(IBaseline baseline) {
            foreach (IPeak peak in this.Chromatogram.Peaks.Where(
                p => !p.IsRider &&
                     baseline.ContainsTime((p.StartPoint.X + p.EndPoint.X) / 2))) {
                MarkAsManipulated(peak);
            }
        }

        #endregion

        #region Set Points

        /// <summary>
        ///     Sets the points of a baseline segment.
        ///     Use this version if you have a List as source to make use of the performance improvement.
        /// </summary>
        /// <param name="enumerable">Baseline Points. Must NOT be null and must contain at least a start and end point.</param>
        public void SetPoints(IBaseline iBaseline, IEnumerable<DataPoint> enumerable) {
            var baseline = (Baseline)iBaseline;

            if (enumerable == null) {
                throw new ArgumentNullException("enumerable");
            }

            var lastPoint = new DataPoint();
            int pointCount = 0;
            // The sequence is materialized once so it can be enumerated several times and indexed.
            var items = enumerable.ToList();
            foreach (DataPoint point in items) {
                // Equal X values are allowed. Only a decreasing X fails the sort check.
                if (pointCount > 0 && point.X < lastPoint.X) {
                    throw new ArgumentException(Resources.ErrorBaselinePointsNotSorted);
                }

                lastPoint = point;
                pointCount++;
            }

            if (pointCount <= 1) {
                throw new ArgumentException(Resources.ErrorBaselineRequiresAtLeastTwoPoints);
            }

            RequireModifiableBaseline(baseline, "baseline");

            foreach (DataPoint point in items) {
                RequirePointAlignedWithSignal(point);
            }

            using (CreateChangingScope(ChangeType.Manipulate)) {
                // If we move a peak outside the baseline range,
                // modified flag is not set properly.
                // In this case we have to take the effect
                // range of the modified peak into consideration.
                double effectMinTime = Math.Min(baseline.StartPoint.X, items[0].X);
                double effectMaxTime = Math.Max(baseline.EndPoint.X, items[items.Count - 1].X);

                baseline.SetPoints(items);

                MarkChangedMainPeaksAsManipulated(effectMinTime, effectMaxTime);
            }
        }

        private void MarkChangedMainPeaksAsManipulated(double effectMinTime, double effectMaxTime) {
            foreach (var peak in Chromatogram.Peaks.Where(
                p => !p.IsRider && Accuracy.IsInRange(GetCenterTime(p), effectMinTime, effectMaxTime))) {
                // Mark all main peaks as modified whose
                // center are in the effect range of the modified
                // baseline.
                var mainPeak = peak as Peak;
                IPeak oldMainPeak = mainPeak != null && mainPeak.HasValidPrimaryResults
                    ? m_MementoBeforeEditing.Chromatogram.Peaks.GetPeakByReferenceTime(peak.ReferenceTime)
                    : null;

                // A peak counts as manipulated when no earlier valid peak matches its reference
                // time, or when the baseline line under its center differs from the one before
                // editing. An unchanged segment therefore keeps the flag as it was.
                bool isManipulated = oldMainPeak == null ||
                                     IsBaselineSegmentDifferent(
                                         oldMainPeak, m_MementoBeforeEditing.Model.Baselines,
                                         peak, Chromatogram.Baselines);

                if (isManipulated) {
                    MarkAsManipulated(peak);
                }
            }
        }

        private static bool IsBaselineSegmentDifferent(IPeak firstPeak, IBaselineList firstBaselines, IPeak secondPeak,
                                                       IBaselineList secondBaselines) {
            // CDS-53050: Retain manipulated flag if nothing changed in same baseline segment
            double time1 = GetCenterTime(firstPeak);
            double time2 = GetCenterTime(secondPeak);

            DataPointLine? first = GetBaselineSegment(firstBaselines, time1);
            DataPointLine? second = GetBaselineSegment(secondBaselines, time2);

            // Should still have valid segment since we ony edit on old structure
            return !first.Equals(second);
        }

        private static double GetCenterTime(IPeak peak) {
            return (peak.StartPoint.X + peak.EndPoint.X) / 2;
        }

        private static DataPointLine? GetBaselineSegment(IEnumerable<IBaseline> baselines, double time) {
            IBaseline matchingBaseline = baselines.GetBaselineAtTime(time);
            if (matchingBaseline != null) {
                return ((Baseline)matchingBaseline).GetLineAt(time);
            }
            return null;
        }

        private Baseline GetValidBaseline(IPeak peak) {
            if (peak == null) {
                throw new ArgumentNullException("peak");
            }

            // Center of the peak. For example, a peak from 4.0 to 6.0 gives 5.0, which must be
            // covered by a baseline.
            double centerTime = (peak.EndPoint.X + peak.StartPoint.X) / 2;
            IBaseline validBaseline = this.Chromatogram.GetBaseline(centerTime);

            if (validBaseline == null) {
                throw new EditOperationFailedException(Resources.ErrorPeakHasNoValidBaseline);
            }

            return (Baseline)validBaseline;
        }

        #endregion

        #region Change to Main- or RiderPeak

        /// <summary>
        ///     Change a peak to main peak.
        ///     This method should only be called for existing rider peaks.
        ///     If rider is left of main peak, it will change the main peak end time to the end time of the rider peak. (and the
        ///     main peaks next rider peak to start at the riders start time if they overlap)
        ///     If rider is right of main peak, it will change the main peak start time to the start time of the rider peak. (and
        ///     the main
        ///     peaks previous rider peak to ends at the end time of the riders if they overlap)
        /// </summary>
        /// <param name="iPeak">Peak, which is to change to a main peak.</param>
        public void ChangeToMainPeak(IPeak iPeak) {
            if (iPeak == null) {
                throw new ArgumentNullException("iPeak");
            }
            var peak = (Peak)iPeak;
            if (peak.IsRider) {
                using (CreateChangingScope(ChangeType.Manipulate)) {
                    var mainPeak = (Peak)this.Chromatogram.GetMainPeak(peak);

                    // The rider's baseline gap must be opened while it still references the rider
                    // baseline. Clearing RiderBaseline first would skip it.
                    SplitRiderBaseline(peak);

                    peak.RiderBaseline = null;
                    peak.Clear(PeakTypes.RiderDown | PeakTypes.RiderUp | PeakTypes.Manual3PointsTangents);

                    // The former rider takes over the outer part of the main peak, on the side of
                    // its apex. The main peak then ends or starts where the former rider begins or
                    // ends.
                    if (mainPeak.ApexPoint.X < peak.ApexPoint.X) {
                        peak.EndPoint = mainPeak.EndPoint;
                        mainPeak.EndPoint = peak.StartPoint;
                    }
                    else {
                        peak.StartPoint = mainPeak.StartPoint;
                        mainPeak.StartPoint = peak.EndPoint;
                    }

                    MarkAsManipulated(mainPeak);
                    MarkAsManipulated(peak);
                }
            }
        }

        /// <summary>
        ///     Sets the rider baseline.
        /// </summary>
        /// <param name="peak">Peak around which the rider baseline will be set.</param>
        /// <param name="skimming">Enter No if the rider baseline is left of the selected peak.</param>
        /// <param name="baseline">The rider baseline.</param>
        /// <exception cref="EditOperationFailedException">The baseline is missing or contains errors</exception>
        /// <remarks>
        ///     Also collapses potential tangent lines to rider baseline lines for display.
        /// </remarks>
        private void SetRiderBaseline(Peak peak, RiderSkimming skimming, RiderBaseline baseline) {
            if (baseline == null) {
                throw new ArgumentNullException("baseline", Resources.ErrorRiderBaselineIsMissing);
            }

            // A rider baseline of zero width or with an undefined slope cannot define the peak's
            // range.
            if (Accuracy.EpsilonEquals(baseline.StartPoint.X, baseline.EndPoint.X) ||
                double.IsNaN(baseline.StartSlope) || double.IsNaN(baseline.EndSlope)) {
                throw new ArgumentException(Resources.ErrorRiderBaselineIsInvalid);
            }

            peak.RiderBaseline = baseline;
            // A rider peak always spans exactly its rider baseline.
            peak.StartPoint = peak.RiderBaseline.StartPoint;
            peak.EndPoint = peak.RiderBaseline.EndPoint;

            peak.Clear(PeakTypes.Manual3PointsTangents);
            if (skimming == RiderSkimming.TangentialAtBothPeakEnds) {
                peak.Set(PeakTypes.Manual3PointsTangents);
            }

            MarkAsManipulated(peak);
        }

        /// <summary>
        ///     Better get latest time range of peak (instead of restoring after peak was distorted).
        /// </summary>
        private void GetSafeTimeRangeOfPeak(IPeak mainPeak, IPeak peak, bool riderIsLeftOfMainPeak, out double start,
                                            out double end) {
            // Existing tangent points give the range only if the right one lies strictly after the
            // left. Otherwise the range is estimated from the signal.
            if (HasValidTangentPointLine(peak)) {
                start = peak.LeftTangentPoint.Value.X;
                end = peak.RightTangentPoint.Value.X;
            }
            else if (riderIsLeftOfMainPeak) {
                InteractiveSkimming.GuessTimeRangeOfPeak(this.Chromatogram.Model, mainPeak, peak.EndPoint.X,
                    peak.StartPoint.X, out start, out end);
            }
            else {
                InteractiveSkimming.GuessTimeRangeOfPeak(this.Chromatogram.Model, mainPeak, peak.StartPoint.X,
                    peak.EndPoint.X, out start, out end);
            }
        }

        private static bool HasValidTangentPointLine(IPeak peak) {
            DataPoint? leftTangentPoint = peak.LeftTangentPoint;
            DataPoint? rightTangentPoint = peak.RightTangentPoint;
            return leftTangentPoint != null && rightTangentPoint != null &&
                   !Accuracy.LessOrEqual(rightTangentPoint.Value.X, leftTangentPoint.Value.X);
        }

        /// <summary>
        ///     Changes the peak to rider of right main peak.
        /// </summary>
        private IPeak ChangeToRiderOfRightMainPeak(Peak peak, RiderSkimming skimming) {
            // A peak that carries its own left baseline point loses the baseline point next to its
            // end, so the right main peak can absorb it.
            if (peak.Is(PeakTypes.StartIsBaselineNode)) {
                var baseline = GetValidBaseline(peak);
                int index = baseline.IndexOfNearestPointAlongX(peak.EndPoint.X);
                baseline.RemoveAt(index);
            }

            peak.Set(PeakTypes.RiderUp);

            var rightMainPeak = (Peak)Chromatogram.GetNextMainPeak(peak);
            MarkAsManipulated(peak);
            MarkAsManipulated(rightMainPeak);

            // The right main peak is widened leftward to contain its new rider.
            rightMainPeak.StartPoint = peak.StartPoint;

            double start;
            double end;
            GetSafeTimeRangeOfPeak(rightMainPeak, peak, true, out start, out end);
            SetRiderBaseline(peak, skimming,
                InteractiveSkimming.SafeSkimRider(this.Chromatogram.Model, rightMainPeak, skimming, start, end));

            return rightMainPeak;
        }

        /// <summary>
        ///     Change peak to rider of left main peak.
        /// </summary>
        private IPeak ChangeToRiderOfLeftMainPeak(Peak peak, RiderSkimming skimming) {
            if (peak.Is(PeakTypes.EndIsBaselineNode)) {
                var baseline = GetValidBaseline(peak);
                int index = baseline.IndexOfNearestPointAlongX(peak.StartPoint.X);
                baseline.RemoveAt(index);
            }

            peak.Set(PeakTypes.RiderDown);

            var leftMainPeak = (Peak)Chromatogram.GetPreviousMainPeak(peak);
            MarkAsManipulated(peak);
            MarkAsManipulated(leftMainPeak);

            // The left main peak is widened rightward to contain its new rider.
            leftMainPeak.EndPoint = peak.EndPoint;

            double start;
            double end;
            GetSafeTimeRangeOfPeak(leftMainPeak, peak, false, out start, out end);
            SetRiderBaseline(peak, skimming,
                InteractiveSkimming.SafeSkimRider(this.Chromatogram.Model, leftMainPeak, skimming, start, end));

            return leftMainPeak;
        }

        /// <summary>
        ///     Rider baseline might degenerate to point after setting time range.
        ///     This cleanup adjusts baseline to fit into remaining time ranges after retracting a rider.
        /// </summary>
        private static void ShrinkRiderBaselineToFit(RiderBaseline riderBaseline, IList<IPeak> riders) {
            // When no riders remain on a side, their rider baseline is left untouched.
            if (riders.Count > 0) {
                double start = riders[0].StartPoint.X;
                double end = riders[riders.Count - 1].EndPoint.X;
                RiderBaseline subSegment = riderBaseline.GetSubSegment(start, end);

                foreach (Peak rider in riders) {
                    // set section of rider baseline that is used by remaining riders
                    rider.RiderBaseline = subSegment;
                }
            }
        }

        /// <summary>
        ///     Change a main peak to rider.
        ///     This method should only be called for existing main peaks.
        ///     Change a rider peak type to exponentiell.
        ///     This method should only be called for existing rider peaks.
        /// </summary>
        /// <param name="ipeak">Peak which is to change to a rider peak.</param>
        /// <param name="skimming">Type of the exponentiell rider</param>
        public void ChangeToRider(IPeak ipeak, RiderSkimming skimming) {
            var peak = (Peak)ipeak;

            if (peak.IsRider) {
                IPeak mainPeak = this.Chromatogram.GetMainPeak(peak);
                var peaksRightOfMain =
                    Chromatogram.Peaks.GetRiders(mainPeak).ToList();

                IList<IPeak> otherRidersLeft =
                    peaksRightOfMain.Where(
                        r => Accuracy.LessOrEqual(r.EndPoint.X, peak.ApexPoint.X) && r.RiderBaseline == peak.RiderBaseline
                   ).ToList();
                IList<IPeak> otherRidersRight =
                    peaksRightOfMain.Where(r =>
                        Accuracy.GreaterOrEqual(r.StartPoint.X, peak.ApexPoint.X) &&
                        r.RiderBaseline == peak.RiderBaseline).ToList();

                double start;
                double end;
                // A rider whose apex lies before the main apex is passed as left of the main peak.
                GetSafeTimeRangeOfPeak(mainPeak, peak, peak.ApexPoint.X < mainPeak.ApexPoint.X, out start, out end);
                RiderBaseline modifiedRiderBaseline =
                    InteractiveSkimming.SkimRider(this.Chromatogram.Model, mainPeak, skimming, start, end);

                // Skimming is computed before the scope opens, so a failure here leaves the
                // chromatogram unchanged.
                if (modifiedRiderBaseline != null) {
                    using (CreateChangingScope(ChangeType.Manipulate)) {
                        // mark modifien peaks as manipulated, overlapping redraw level Layout/LayoutUpToPeaks
                        ShrinkRiderBaselineToFit((RiderBaseline)(peak.RiderBaseline), otherRidersLeft);
                        ShrinkRiderBaselineToFit((RiderBaseline)(peak.RiderBaseline), otherRidersRight);

                        SetRiderBaseline(peak, skimming, modifiedRiderBaseline);

                        MarkAsManipulated(peak);
                        MarkAsManipulated(mainPeak);
                    }
                }
                else {
                    throw new EditOperationFailedException(Resources.ErrorCantChangeRiderTypeToExponential);
                }
            }
            else if (!peak.Is(PeakTypes.RiderUp) || !peak.Is(PeakTypes.RiderDown)) {
                try {
                    using (CreateChangingScope(ChangeType.Manipulate)) {
                        IPeak newMainPeak;
                        if (peak.Is(PeakTypes.RiderUp)) {
                            newMainPeak = ChangeToRiderOfRightMainPeak(peak, skimming);
                        }
                        else if (peak.Is(PeakTypes.RiderDown)) {
                            newMainPeak = ChangeToRiderOfLeftMainPeak(peak, skimming);
                        }
                        else if (peak.StartPoint.Y < peak.EndPoint.Y) {
                            newMainPeak = ChangeToRiderOfRightMainPeak(peak, skimming);
                        }
                        else {
                            newMainPeak = ChangeToRiderOfLeftMainPeak(peak, skimming);
                        }

                        // After the peak is changed to a rider, typically we will remove the baseline points
                        // that describe the peak (except when adjacent to base peak)
                        var newMainBaseline =
                            (Baseline)BaselineListHelper.GetBaselineOfPeak(Chromatogram.Baselines, newMainPeak);
                        // Baseline points inside the new main peak's range are dropped, leaving
                        // one segment under the merged peak. Points exactly at its start and end
                        // are kept.
                        var pointsInMergedBaselineOutOfOldMainSegment =
                            newMainBaseline.Where(pt =>
                                Accuracy.LessOrEqual(pt.X, newMainPeak.StartPoint.X) ||
                                Accuracy.LessOrEqual(newMainPeak.EndPoint.X, pt.X)
                           ).ToList();
                        newMainBaseline.SetPoints(pointsInMergedBaselineOutOfOldMainSegment);
                    }
                }
                catch (Exception e) {
                    s_Log.Warn(Resources.ErrorFailedToChangePeakToRider, e);
                    throw new EditOperationFailedException(Resources.ErrorFailedToChangePeakToRider, e);
                }
            }
            else {
                throw new EditOperationFailedException(Resources.ErrorCantChangeMainPeakToRiderPeak);
            }
        }

        #endregion

        #region Shape Shoulder

        /// <summary>
        ///     Creates a Peak from Shoulder by rider rays.
        /// </summary>
        /// <param name="time">Current time position of cursor before shape shoulder.</param>
        /// <returns>Returns a newly created peak.</returns>
        /// <remarks>
        ///     General procedure:
        ///     Draw a rider line at the current shoulder position and the end time of the shoulder. These two positions will be
        ///     used to calculate the rider time range.
        ///     After calculation create a new peak in this range
        ///     and set a new exponential rider to the previous and the new peak. Then recalculate the time range of the previous
        ///     peak and
        ///     set a new exponential rider to that peak.
        /// </remarks>
        public IPeak ShapeShoulder(double time) {
            IList<IPeak> peaks = this.Chromatogram.Peaks.GetPeaksAt(time);
            if (peaks.Count != 1) {
                throw new ArgumentException(Resources.ErrorInvalidStartTimeForShapeShoulder);
            }

            IPeak mainPeak = peaks[0];

            RiderBaseline newExpRiderGeneratingNewPeak =
                InteractiveSkimming.ShapeShoulder(this.Chromatogram.Model, mainPeak, time);

            if (newExpRiderGeneratingNewPeak != null) {
                Peak mainPeakToCreate;
                using (CreateChangingScope(ChangeType.Manipulate)) {
                    // This scope nests inside the outer one, so the validity check runs only once.
                    mainPeakToCreate = CreatePeakWithoutBaseline(
                        newExpRiderGeneratingNewPeak.StartPoint.X, newExpRiderGeneratingNewPeak.EndPoint.X);

                    mainPeakToCreate.RiderBaseline = newExpRiderGeneratingNewPeak;
                    MarkAsManipulated(mainPeakToCreate);
                    MarkAsManipulated(mainPeak);
                }

                return mainPeakToCreate;
            }
            throw new EditOperationFailedException(Resources.ErrorCantCreateExponentialRiderBaseline);
        }

        #endregion

        #region Clear Manipulations

        /// <summary>
        ///     Removes all manipulations from the chroamtogram.
        /// </summary>
        public void ClearManipulations() {
            if (this.Chromatogram.Manipulated) {
                ChromatogramModel model = this.Chromatogram.Model;
                using (CreateChangingScope(ChangeType.Clear)) {
                    if (model.PeakListIsValid) {
                        foreach (Peak peak in this.Chromatogram.Peaks) {
                            peak.Manipulated = false;
                        }
                    }
                }
                // we do not want to see this error anymore after the manipulation
                if (model.HasPersistentError) {
                    model.Error = null;
                }
            }
        }

        /// <summary>
        ///     Creates a scope for editing operations that alter the underlying model.
        ///     This is centralized here to ensure a consistent behaviour in editing
        ///     operations.
        /// </summary>
        private IDisposable CreateChangingScope(ChangeType changeType) {
            return new ChangingScope(this, this.Chromatogram, m_ManipulationInfo, changeType);
        }

        #endregion

        /// <summary>
        ///     Marks a peak as manipulated and records that a manipulation has been performed at this peak.
        /// </summary>
        /// <param name="peak">The peak to mark.</param>
        /// <remarks>
        ///     It's recommended to call this method after baselines are edited in affected areas. Otherwise the manipulated flags
        ///     of main peaks
        ///     might be calculated wrongly. This assists detecting if we adjust the baseline under a peak.
        /// </remarks>
        private void MarkAsManipulated(IPeak peak) {
            ((Peak)peak).Set(PeakTypes.Manipulated);
            // Tracked peaks are rechecked for negativity on Dispose. Removed peaks may stay in the
            // set but are skipped, because the check walks the current peak list.
            m_ChangedPeaks.Add(peak);
        }

        /// <summary>
        ///     Updates the negative peak flag of peaks that were changed during this editor scope.
        /// </summary>
        private void UpdateNegativePeakFlagsOfChangedPeaks() {
            ISignalReader signalReader = this.Chromatogram.SignalReader;
            foreach (IPeak peak in this.Chromatogram.Peaks) {
                // Only peaks touched in this editor are rechecked. Untouched peaks keep their
                // detected negative flag.
                if (m_ChangedPeaks.Contains(peak)) {
                    // Only CDS evaluation may detect negative peaks, manual peaks are always normal peaks.
                    // But user can change Normal to Negative and vice versa.
                    // All main peaks are stored in the manual peak list after editing operation
                    // to be able to restore the manipulated flag in case of any error.

                    if (IsNegativePeak(signalReader, peak)) {
                        ((Peak)peak).Set(PeakTypes.IsNegative);
                    }
                    else {
                        ((Peak)peak).Clear(PeakTypes.IsNegative);
                    }
                }
            }
            CheckNegativePeakInvariants();
        }

        private void CheckNegativePeakInvariants() {
            foreach (IPeak peak in this.Chromatogram.Peaks) {
                if (m_ChangedPeaks.Contains(peak)) {
                    if (peak.IsRider) {
                        if (peak.Is(PeakTypes.IsNegative)) {
                            // Negative rider peaks get simply ignored!
                            throw new EditOperationFailedException(Resources.ErrorNegativeRider);
                        }

                        IPeak mainPeak = this.Chromatogram.GetMainPeak(peak);

                        if (mainPeak == null) {
                            throw new EditOperationFailedException(Resources.ErrorMainPeakExpected);
                        }

                        if (mainPeak.Is(PeakTypes.IsNegative)) {
                            // Cannot have riders in a negative main peak.
                            throw new EditOperationFailedException(Resources.ErrorRiderInNegativeMainPeak);
                        }
                    }
                    else if (peak.Is(PeakTypes.IsNegative)) {
                        IList<IPeak> riders = this.Chromatogram.Peaks.GetRiders(peak).ToList();

                        if (riders.Any()) {
                            // Cannot have riders in a negative main peak.
                            throw new EditOperationFailedException(Resources.ErrorRiderInNegativeMainPeak);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Detects if a peak is negative, which means that it's signal is more below its baseline than above.
        /// </summary>
        private bool IsNegativePeak(ISignalReader signalReader, IPeak peak) {
            if (peak.IsRider) {
                return false;
            }

            // This is the peak's center time, used to find the baseline covering it.
            double startTime = (peak.StartPoint.X + peak.EndPoint.X) / 2;

            int firstSignalIndex = signalReader.IndexAtOrAfter(peak.StartPoint.X);
            int lastSignalIndex = signalReader.IndexAtOrBefore(peak.EndPoint.X);

            IDataPointInterpolation baseline = this.Chromatogram.GetBaseline(startTime);
            if (baseline == null) {
                throw new EditOperationFailedException(Resources.ErrorBaselineMissingForPeak);
            }

            double maxHeightAboveBaseline = 0;
            double maxHeightBelowBaseline = 0;
            for (int i = firstSignalIndex; i <= lastSignalIndex; i++) {
                DataPoint point = signalReader[i];
                double baselineHeight = baseline.SignalValue(point.X);
                double height = point.Y - baselineHeight;
                // A zero height counts as below but does not change the minimum.
                if (height > 0) {
                    maxHeightAboveBaseline = Math.Max(height, maxHeightAboveBaseline);
                }
                else {
                    maxHeightBelowBaseline = Math.Min(maxHeightBelowBaseline, height);
                }
            }

            // A peak is negative when its deepest dip below the baseline exceeds its tallest rise
            // above it. For example, a rise of +2 and a dip of −3 give negative. A tie counts as
            // normal.
            return maxHeightAboveBaseline < -maxHeightBelowBaseline;
        }

        #region //[Component Assignment]

        /// <summary>
        /// Assignment changes bypass the changing scope and the rollback. They are persisted
        /// immediately, even without Commit.
        /// </summary>
        public void ManuallyAssign(IPeak peak, string arbitraryName) {
            Chromatogram.Model.ManualComponentAssignments.CreateAssignment(peak, arbitraryName);
            OnAssignmentsChanged();
        }

        public void ManuallyAssign(IPeak peak, IComponent component) {
            Chromatogram.Model.ManualComponentAssignments.CreateAssignment(peak, component);
            OnAssignmentsChanged();
        }

        public void Remove(IManualComponentAssignment assignment) {
            Chromatogram.Model.ManualComponentAssignments.Remove(assignment);
            OnAssignmentsChanged();
        }

        public void RemoveAllManualAssignments() {
            Chromatogram.Model.ManualComponentAssignments.Clear();
            OnAssignmentsChanged();
        }

        private void OnAssignmentsChanged() {
            // An empty assignment list clears the hash rather than hashing an empty set.
            if (Chromatogram.Model.ManualComponentAssignments.Count > 0) {
                Chromatogram.Model.ManualAssignmentsHash = DependencyHashProvider.GetManualAssignmentsHash(
                    Chromatogram.Model);
            }
            else {
                Chromatogram.Model.ManualAssignmentsHash = null;
            }

            Chromatogram.AssurePersistentAndSetChanged();
            Chromatogram.InvalidatePeakList();
        }

        #endregion

        public void Commit() {
            // Reset first, so a failed re-commit causes rollback on Dispose even after an earlier
            // success.
            SuccessfullyCommitted = false;
            try {
                // We ensure that we have left a valid chromatogram
                // This sets chromatogram invalid, if it has to
                Chromatogram.Model.VerifyValidPeakBaselineStructure();
                // Reached only if verification passes, which is what allows Dispose to persist the
                // changes.
                SuccessfullyCommitted = true;
            }
            catch (VerificationFailedException ex) {
                s_Log.Error("editing of chromatogram failed, rewind to last known valid state", ex);
                throw new EditOperationFailedException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Resources.ErrorValidationFailedAfterEdit,
                    ex.Message));
            }
        }

        #endregion

        private enum ChangeType {
            Clear = 0,
            Manipulate = 1,
            DeleteAllPeaks = 2
        }

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ChromatogramEditor));
    }
}
