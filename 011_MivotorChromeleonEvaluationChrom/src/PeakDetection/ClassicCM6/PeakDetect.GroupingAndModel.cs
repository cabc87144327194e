/*
 * Post-processes a classic peak list and converts it to and from a chromatogram model. Detection
 * settings in pd_parP.parList are scanned for water-dip, peak-group, baseline-point, lock and
 * rider-skimming entries, and the matching peaks in m_peakList are merged, replaced by one fixed
 * group peak, or given new baseline end points, with the type bits of neighbouring peaks adjusted
 * to match. CopyResultsToModel and ReadResultsFromModel translate between ClassicPeak integer type
 * bits and PeakTypes flags, and between the flat m_baselineList and Baseline segments. The adj_
 * fields hold a shared baseline fit: initBaseline or computeBlFitSlopes must set them before uBl,
 * uFitLeft, uFitRight or the checkBaseline pair read them.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
    partial class PeakDetect
    {
        #region Peak Type
        // types
        const int ANF_BL = 0x0001;
        /// <summary>
        /// Together with ANF_BL these low bits map one to one onto PeakTypes in
        /// PeakTypeFromChromeleon6PeakType: ANF_BL and END_BL to the baseline-node flags, ANF and
        /// END to the end-of-flat and start-of-flat flags.
        /// </summary>
        const int END_BL = 0x0002;
        const int ANF = 0x0004;
        const int END = 0x0008;
        #endregion

        #region Private Methoden

        /// <summary>
        /// Finds the water-dip window from the settings list: start is the time of the first
        /// Waterdip entry with value 1, end that of the first Waterdip entry with value 0 after it
        /// in list order. Returns false when there is no value-1 entry or the resulting window is
        /// empty; the limits are returned through the ref parameters.
        /// </summary>
        bool GetWaterDipTimeLimits(ref double start, ref double end)
        {
            start = double.NaN;
            end = double.NaN;
            int idx;
            for (idx = 0; idx < pd_parP.parList.Count; idx++)
            {
                IDetectionSetting p = pd_parP.parList[idx];
                if (p.ParameterName == DetectionParameterName.Waterdip && (int)p.ParameterValue.Value.Value == 1)
                {
                    start = p.RetentionTime.Value.Value;
                    break;
                }
            }
            if (double.IsNaN(start))
            {
                return false;
            }
            // A start closer than 0.5/60 to the axis begin is moved up to that margin; e.g. with
            // axis min 0 a start of 0.005 becomes about 0.00833.
            if (start < (m_SignalTimeAxisMin + 0.5 / 60.0))
            {
                start = (m_SignalTimeAxisMin + 0.5 / 60.0);
            }
            // After the break idx still points at the value-1 entry, so the search for the value-0
            // entry resumes just past it and only sees later entries in list order.
            idx++;
            for (; idx < pd_parP.parList.Count; idx++)
            {
                IDetectionSetting p = pd_parP.parList[idx];
                if (p.ParameterName == DetectionParameterName.Waterdip && (int)p.ParameterValue.Value.Value == 0)
                {
                    end = p.RetentionTime.Value.Value;
                    break;
                }
            }
            if (!double.IsNaN(end))
            {
                return true;
            }
            // With no value-0 entry, the first Rideron value-1 entry whose time lies after start
            // closes the window; this search runs over the whole list, not only past the value-1
            // Waterdip entry.
            for (idx = 0; idx < pd_parP.parList.Count; idx++)
            {
                IDetectionSetting p = pd_parP.parList[idx];
                if (p.ParameterName == DetectionParameterName.Rideron && (int)p.ParameterValue.Value.Value == 1)
                {
                    double rideronTime = p.RetentionTime.Value.Value;
                    if (start< rideronTime)
                    {
                        end = rideronTime;
                        break;
                    }
                }
            }
            if (double.IsNaN(end) || end >= m_SignalTimeAxisMax)
            {
                // use the end of the chromatogram
                end = m_SignalTimeAxisMax - 0.5 / 60.0;
            }
            // Start is pushed up and end pulled down by the same margin, so on a very short axis
            // the two can cross; false is returned then.
            return start < end;
        }

        /// <summary>
        /// Replaces every peak whose apex lies in the window by one peak spanning the window
        /// snapped to samples, with its apex at the highest sample found. Peaks whose apex lies
        /// outside only have an end or start that reaches into the window cut back to its edge. A
        /// rider-up peak just before the removed run and rider-down peaks just after it are removed
        /// with it; afterwards baseline and flat bits are set on the new peak and its main
        /// neighbours.
        /// </summary>
        void GroupPeakListFixed(double startTime, double endTime)
        {
            double time, left, max, maxTime, right, value;
            int index;
            ClassicPeak peak, prevPeak, nextPeak, insertedPeak;
            int iInserted;

            // realStart keeps the unclamped start because the LockBaseline replay below compares
            // setting times against it.
            double realStart = startTime;
            if (startTime < m_SignalTimeAxisMin)
            {
                startTime = m_SignalTimeAxisMin;
            }
            if (endTime > m_SignalTimeAxisMax)
            {
                endTime = m_SignalTimeAxisMax;
            }
            // The start snaps to the sample at or before startTime, TIME_EPSILON absorbing
            // rounding, and left keeps that sample's value as the new peak's start level.
            index = m_Signal.IndexAtOrBefore(startTime + TIME_EPSILON());
            {
                DataPoint dp = m_Signal[index];
                startTime = time = dp.X;
            }
            left = m_Signal[index].Y;
            // A start that is negative or not before endTime creates no peak and leaves the list
            // as it is.
            if (startTime < 0 || startTime >= endTime)
            {
                return;
            }
            max = double.NaN;
            maxTime = double.NaN;
            // Walks forward sample by sample until time reaches endTime, tracking the highest Y
            // and its time; the first step always sets max because it starts as NaN. The end thus
            // snaps to the first sample at or after endTime.
            do
            {
                index++;
                DataPoint dp = m_Signal[index];
                time = dp.X;
                value = m_Signal[index].Y;
                if (double.IsNaN(max) || value > max)
                {
                    maxTime = time;
                    max = value;
                }
            }
            while (time < endTime);
            endTime = time;
            right = value;

            // iStart and iEnd will bound the in-window peaks, and iCaptured ends as the count of
            // peaks whose apex lies before the window, which is the position used below to insert
            // the new peak.
            int iStart = -1, iEnd = 0; // -1 for no peak found; see below for index variable semantic
            int iCaptured = 0; // number of peaks that will be moved to the end of the peak list

            for (index = 0; index < m_peakList.Count; ++index)
            {
                peak = m_peakList[index];
                // A peak with its apex before the window stays, but an end that reaches into the
                // window is cut to the snapped start at level left.
                if (peak.max.X < startTime)
                {
                    if (peak.end.X > startTime)
                    {
                        peak.end.X = startTime;
                        peak.end.Y = left;
                    }
                    ++iCaptured;
                    continue;
                }
                // A peak with its apex past the window stays too, but a start inside the window is
                // moved to the snapped end at level right.
                if (peak.max.X > endTime)
                {
                    if (peak.start.X < endTime)
                    {
                        peak.start.X = endTime;
                        peak.start.Y = right;
                    }
                    continue;
                }
                // Only the first and last in-window indices are recorded; RemoveRange below
                // deletes every peak between them.
                if (iStart == -1)
                {
                    iStart = index;
                }
                iEnd = index;
            }
            if (iStart != -1)
            {
                index = iStart;
                // A rider-up peak directly before the run is removed with it, and iCaptured drops
                // by one so the insert position still equals the first removed index.
                if (index > 0)
                {
                    index--;
                    prevPeak = m_peakList[index];
                    if ((prevPeak.type & RIDERUP) != 0)
                    {
                        iStart--;
                        iCaptured--;
                    }
                }
                index = iEnd;
                // Extends iEnd over each rider-down peak that directly follows the run, stopping
                // at the first peak without that bit or at the list end.
                do
                {
                    index++;
                    if (index < m_peakList.Count)
                    {
                        nextPeak = m_peakList[index];
                        if ((nextPeak.type & RIDERDOWN) != 0)
                        {
                            iEnd++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                while (index < m_peakList.Count);
                // E.g. iStart 2 and iEnd 4 remove three peaks.
                m_peakList.RemoveRange(iStart, iEnd - iStart + 1);
            }
            insertedPeak = new ClassicPeak();
            insertedPeak.start.X = startTime;
            insertedPeak.start.Y = left;
            insertedPeak.max.X = maxTime;
            insertedPeak.max.Y = max;
            insertedPeak.end.X = endTime;
            insertedPeak.end.Y = right;
            insertedPeak.type = 0;
            // The new peak goes where the removed run began, after the iCaptured peaks whose apex
            // lies before the window.
            if (m_peakList.Count == 0)
            {
                m_peakList.Add(insertedPeak);
                iInserted = 0;
            }
            else
            {
                iInserted = iCaptured;
                m_peakList.Insert(iCaptured, insertedPeak);
            }

            // Replays LockBaseline entries in list order up to realStart: the last one at or
            // before it sets blLockMode, and each strongly locked one updates the lock level
            // through setBlLockLevel. The first LockBaseline entry later than realStart ends the
            // loop.
            LockBaseline blLockMode = 0;
            parReset();
            pd_parP.parActual = 0;
            while (pd_parP.parActual < pd_parP.parList.Count)
            {
                IDetectionSetting p = pd_parP.parList[pd_parP.parActual];
                if (p.ParameterName == DetectionParameterName.LockBaseline)
                {
                    time = p.RetentionTime.Value.Value;
                    if (time > realStart)
                    {
                        break;
                    }
                    blLockMode = (LockBaseline)(int)p.ParameterValue.Value.Value;
                    if (IsBaselineStrongLocked(blLockMode))
                    {
                        setBlLockLevel(blLockMode, time);
                    }
                }
                pd_parP.parActual++;
            }
            // Reads back the peak at iInserted, which is the object just inserted.
            insertedPeak = m_peakList[iInserted];
            // Under a strong lock both ends become baseline-free and take the lock level as their
            // baseline values; otherwise both ends are ordinary baseline nodes.
            if (IsBaselineStrongLocked(blLockMode))
            {
                insertedPeak.type |= ANFisBLfree | ENDisBLfree;
                insertedPeak.start_bl = insertedPeak.end_bl = pd_parP.blLockLevel;
            }
            else
            {
                insertedPeak.type |= ANF_BL | END_BL;
            }

            // Without a main peak before it, the group start also ends a flat. Otherwise a
            // no-baseline end of the previous peak is turned baseline-free, and the group start
            // counts as end of flat when a gap lies between the two peaks or that end is
            // baseline-free.
            prevPeak = GetPreviousMainPeak(m_peakList, insertedPeak);
            if (prevPeak == null)
            {
                insertedPeak.type |= ANF;
            }
            else
            {
                if ((prevPeak.type & ENDisNoBL) != 0)
                {
                    prevPeak.type &= ~ENDisNoBL;
                    prevPeak.type |= ENDisBLfree;
                }
                if (prevPeak.end.X < startTime || (prevPeak.type & ENDisBLfree) != 0)
                {
                    insertedPeak.type |= ANF;
                }
                // A previous peak whose end is not baseline-free gets a baseline node there, plus
                // the start-of-flat bit when a gap separates it from the group.
                if ((prevPeak.type & ENDisBLfree) == 0)
                {
                    prevPeak.type |= END_BL;
                    if (prevPeak.end.X < startTime)
                    {
                        prevPeak.type |= END;
                    }
                }
            }
            // Mirror image for the following main peak: a no-baseline start becomes baseline-free,
            // and the flat bits depend on a gap after endTime.
            nextPeak = GetFollowingMainPeak(m_peakList, insertedPeak);
            if (nextPeak == null)
            {
                insertedPeak.type |= END;
            }
            else
            {
                if ((nextPeak.type & ANFisNoBL) != 0)
                {
                    nextPeak.type &= ~ANFisNoBL;
                    nextPeak.type |= ANFisBLfree;
                }
                if (nextPeak.start.X > endTime || (nextPeak.type & ANFisBLfree) != 0)
                {
                    insertedPeak.type |= END;
                }
                if ((nextPeak.type & ANFisBLfree) == 0)
                {
                    nextPeak.type |= ANF_BL;
                    if (nextPeak.start.X > endTime)
                    {
                        nextPeak.type |= ANF;
                    }
                }
            }
            // Marks the new peak as a fixed group after all other bits are set.
            insertedPeak.type |= PEAKisGROUPED_FIXED;
        }

        /// <summary>
        /// Merges the peaks whose apex lies in the window into the first of them, keeping its start
        /// and taking the highest apex plus the last peak's end, end type bits and start_bl. The
        /// first apex in [startTime, endTime) opens the group and later peaks join while their apex
        /// is at or before endTime; with no such apex nothing changes.
        /// </summary>
        void GroupPeakListAuto(double startTime, double endTime)
        {
            // locate start of peak (search for matching apex)
            int indexStart = 0;
            while (indexStart < m_peakList.Count)
            {
                ClassicPeak peak = m_peakList[indexStart];
                if (peak.max.X >= startTime && peak.max.X < endTime)
                {
                    break;
                }
                indexStart++;
            }
            if (indexStart >= m_peakList.Count)
            {
                return;
            }
            ClassicPeak mergedPeak = m_peakList[indexStart];
            // isNegative stays true only while every merged peak carries IsNEGATIV.
            bool isNegative = (mergedPeak.type & IsNEGATIV) != 0;
            // startAdjustLeft and startAdjustRight end as the apex times of the first and the last
            // merged peak.
            mergedPeak.startAdjustLeft = mergedPeak.max.X;
            mergedPeak.startAdjustRight = mergedPeak.max.X;
            mergedPeak.type |= PEAKisGROUPED_AUTO;
            // The loop's first pass visits the merged peak itself, which leaves its values as they
            // are; removal starts at prevIndex, so that peak is kept.
            int prevIndex = indexStart + 1;
            for (; indexStart < m_peakList.Count && m_peakList[indexStart].max.X <= endTime; ++indexStart)
            {
                ClassicPeak nextPeak = m_peakList[indexStart];
                if (mergedPeak.max.Y < nextPeak.max.Y)
                {
                    mergedPeak.max.X = nextPeak.max.X;
                    mergedPeak.max.Y = nextPeak.max.Y;
                }
                mergedPeak.startAdjustRight = nextPeak.max.X;
                if (isNegative && (nextPeak.type & IsNEGATIV) == 0)
                {
                    isNegative = false;
                }
                mergedPeak.end.X = nextPeak.end.X;
                mergedPeak.end.Y = nextPeak.end.Y;
                // Bits in MAINENDTYPES come from the latest peak, all other bits stay as the first
                // peak had them; e.g. merging three peaks gives the end bits of the third.
                mergedPeak.type = (nextPeak.type & MAINENDTYPES) | (mergedPeak.type & ~MAINENDTYPES);
                mergedPeak.start_bl = nextPeak.start_bl;
            }
            // E.g. merging peaks 3, 4 and 5: indexStart ends at 6 and prevIndex is 4, so peaks 4
            // and 5 are removed.
            if (prevIndex < indexStart)
            {
                m_peakList.RemoveRange(prevIndex, indexStart - prevIndex);
            }

            mergedPeak.type &= ~0x10000000;

            // IsNEGATIV survives only when the merged peak carried it after the loop and every
            // merged peak was negative; every other case clears it.
            if ((mergedPeak.type & IsNEGATIV) != 0)
            {
                if (isNegative)
                {
                    mergedPeak.type |= IsNEGATIV;
                    return;
                }
            }
            mergedPeak.type &= ~IsNEGATIV;
        }

        /// <summary>
        /// Walks the settings in list order and pairs each PeakGroupStart with the next
        /// PeakGroupEnd after it, or with 1e15 when none follows, so the group then runs past any
        /// signal time. A start value of 1 selects fixed grouping, any other value auto grouping.
        /// </summary>
        void CheckPeakgroups()
        {
            for (int index = 0; index < pd_parP.parList.Count; ++index)
            {
                IDetectionSetting parameter = pd_parP.parList[index];
                if (parameter.ParameterName == DetectionParameterName.PeakGroupStart)
                {
                    double startTime = parameter.RetentionTime.Value.Value;
                    bool isFixedGrouping = (int)parameter.ParameterValue.Value.Value == 1;
                    double endTime;
                    // The outer loop resumes after the matched end, so a second PeakGroupStart
                    // between a start and its end is skipped rather than nested.
                    index++;
                    for (; index < pd_parP.parList.Count; ++index)
                    {
                        parameter = pd_parP.parList[index];
                        if (parameter.ParameterName == DetectionParameterName.PeakGroupEnd)
                        {
                            break;
                        }
                    }
                    endTime = index < pd_parP.parList.Count ? parameter.RetentionTime.Value.Value : 1e15;
                    if (isFixedGrouping) GroupPeakListFixed(startTime, endTime);
                    else GroupPeakListAuto(startTime, endTime);

                }
            }
        }

        /// <summary>
        /// Forces a baseline node at each BaselinePoint time: the time is clamped into the axis,
        /// snapped to the sample at or before it, and applied to the first peak whose span contains
        /// it. A point before the apex becomes that peak's new start, any other point its new end,
        /// and the neighbouring peak in the list gets the matching end or start bits without its
        /// position moving.
        /// </summary>
        void CheckBlPoint()
        {
            for (int index = 0; index < pd_parP.parList.Count; ++index)
            {
                IDetectionSetting parameter = pd_parP.parList[index];
                if (parameter.ParameterName == DetectionParameterName.BaselinePoint)
                {
                    double time = parameter.RetentionTime.Value.Value;
                    if (time > m_SignalTimeAxisMax)
                    {
                        time = m_SignalTimeAxisMax;
                    }
                    if (time < m_SignalTimeAxisMin)
                    {
                        time = m_SignalTimeAxisMin;
                    }
                    int signalIndex = m_Signal.IndexAtOrBefore(time + TIME_EPSILON());
                    int i;
                    {
                        DataPoint dp = m_Signal[signalIndex];
                        time = dp.X;
                    }
                    double signal = m_Signal[signalIndex].Y;
                    for (i = 0; i < m_peakList.Count; ++i)
                    {
                        ClassicPeak peak = m_peakList[i];

                        if (peak.start.X <= time && time <= peak.end.X)
                        {
                            break;
                        }
                    }
                    // A point inside no peak changes nothing.
                    if (i >= m_peakList.Count)
                    {
                        continue;
                    }
                    ClassicPeak curPeak = m_peakList[i];
                    // Riders and peaks with any baseline-free or no-baseline end keep their
                    // points.
                    if ((curPeak.type & (IsRIDER | ANFisBLfree | ENDisBLfree | ANFisNoBL | ENDisNoBL)) != 0)
                    {
                        continue;
                    }
                    // E.g. apex at 2.0 and point at 1.8: the start moves to 1.8 and the previous
                    // peak's end is marked as node and start of flat; a point at 2.3 sets the end
                    // and marks the next peak's start instead.
                    if (time < curPeak.max.X)
                    {
                        curPeak.start.X = time;
                        curPeak.start.Y = signal;
                        curPeak.type |= ANF_BL | ANF;
                        if (i > 0)
                        {
                            --i;
                            curPeak = m_peakList[i];
                            curPeak.type |= END_BL | END;
                        }
                    }
                    else
                    {
                        curPeak.end.X = time;
                        curPeak.end.Y = signal;
                        curPeak.type |= END_BL | END;
                        ++i;
                        if (i < m_peakList.Count)
                        {
                            curPeak = m_peakList[i];
                            curPeak.type |= ANF_BL | ANF;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the rider skimming mode in force at time: the last RiderSkimming entry met
        /// before the first setting later than time decides, giving 0 for tangential at the lower
        /// end, 1 for both ends and 2 for exponential. A value outside these three keeps the
        /// earlier result; with no entry the result is 0.
        /// </summary>
        int GetRiderSkimMode(double time)
        {
            int retVal = 0;
            int index = 0;
            while (index < pd_parP.parList.Count && pd_parP.parList[index].RetentionTime.Value.Value <= time)
            {
                IDetectionSetting parameter = pd_parP.parList[index];
                if (parameter.ParameterName == DetectionParameterName.RiderSkimming)
                {
                    RiderSkimming mode = (RiderSkimming)(int)parameter.ParameterValue.Value.Value;
                    switch (mode)
                    {
                        case RiderSkimming.TangentialAtLowerPeakEnd:
                            retVal = 0;
                            break;
                        case RiderSkimming.TangentialAtBothPeakEnds:
                            retVal = 1;
                            break;
                        case RiderSkimming.Exponential:
                            retVal = 2;
                            break;
                    }
                }
                index++;
            }
            return retVal;
        }

        /// <summary>
        /// Translates each listed classic type bit into its PeakTypes flag; bits not listed here
        /// are dropped. PeakChromeleon6TypeFromPeak maps the same fifteen bits back.
        /// </summary>
        static PeakTypes PeakTypeFromChromeleon6PeakType(int cm6PeakType)
        {
            {

                PeakTypes peakType = 0;

                if ((cm6PeakType & ANF_BL) != 0)
                    peakType |= PeakTypes.StartIsBaselineNode;
                if ((cm6PeakType & END_BL) != 0)
                    peakType |= PeakTypes.EndIsBaselineNode;
                if ((cm6PeakType & ANF) != 0)
                    peakType |= PeakTypes.StartIsEndOfFlat;
                if ((cm6PeakType & END) != 0)
                    peakType |= PeakTypes.EndIsStartOfFlat;
                if ((cm6PeakType & RIDERUP) != 0)
                    peakType |= PeakTypes.RiderUp;
                if ((cm6PeakType & RIDERDOWN) != 0)
                    peakType |= PeakTypes.RiderDown;
                if ((cm6PeakType & IsSHOULDER) != 0)
                    peakType |= PeakTypes.IsShoulder;
                if ((cm6PeakType & IsNEGATIV) != 0)
                    peakType |= PeakTypes.IsNegative;
                if ((cm6PeakType & ANFisBLfree) != 0)
                    peakType |= PeakTypes.StartIsBaselineFree;
                if ((cm6PeakType & ENDisBLfree) != 0)
                    peakType |= PeakTypes.EndIsBaselineFree;
                if ((cm6PeakType & ANFisNoBL) != 0)
                    peakType |= PeakTypes.StartIsNoBaseline;
                if ((cm6PeakType & ENDisNoBL) != 0)
                    peakType |= PeakTypes.EndIsNoBaseline;
                if ((cm6PeakType & IsAD_OVERFLOW) != 0)
                    peakType |= PeakTypes.ADOverflow;
                if ((cm6PeakType & FORCETYPE) != 0)
                    peakType |= PeakTypes.ForceType;
                if ((cm6PeakType & RIDERSKIM_BT) != 0)
                    peakType |= PeakTypes.RiderIsSkimmedTangentiallyAtBothEnds;
                return peakType;
            }
        }

        /// <summary>
        /// Builds the model baseline under a rider: null for a non-rider, a straight line from
        /// start to end unless RIDERSKIM_EXP is set, and an exponential curve from the stored skim
        /// fix points and slopes for a rider-up or rider-down peak. An exponential rider with
        /// neither direction bit falls back to the straight line.
        /// </summary>
        RiderBaseline GetModelRiderBaseline(ClassicPeak peak)
        {
            if ((peak.type & IsRIDER) == 0)
            {
                return null;
            }
            RiderBaseline baseline = null;
            if ((peak.type & RIDERSKIM_EXP) == 0)
            {
                baseline = new RiderBaseline(peak.start, peak.end);
            }
            else if ((peak.type & RIDERUP) != 0)
            {
                ClassicPeak nextPeak = GetNextPeak(m_peakList, peak);
                while (nextPeak != null && (
                    (nextPeak.type & RIDERUP) != 0 &&
                    nextPeak.skimFixPointStart.X == peak.skimFixPointStart.X &&
                    nextPeak.skimFixPointStart.Y == peak.skimFixPointStart.Y))
                {
                    nextPeak = GetNextPeak(m_peakList, nextPeak);
                }
                baseline = RiderBaseline.CreateExponential(
                    peak.skimFixPointStart, peak.skimStartSlope,
                    peak.skimFixPointEnd, peak.skimEndSlope);
            }
            else if ((peak.type & RIDERDOWN) != 0)
            {
                ClassicPeak prevPeak = GetPrevPeak(m_peakList, peak);
                while (prevPeak != null && (
                    (peak.type & RIDERDOWN) != 0 &&
                    prevPeak.skimFixPointEnd.X == peak.skimFixPointEnd.X && prevPeak.skimFixPointEnd.Y == peak.skimFixPointEnd.Y))
                {
                    prevPeak = GetPrevPeak(m_peakList, prevPeak);
                }
                baseline = RiderBaseline.CreateExponential(
                    peak.skimFixPointStart, peak.skimStartSlope,
                    peak.skimFixPointEnd, peak.skimEndSlope);
            }
            if (baseline == null)
            {
                baseline = new RiderBaseline(peak.start, peak.end);
            }
            return baseline;
        }
        #endregion

        #region ICD/CM6 model conversion functions

        /// <summary>
        /// Replaces the model's peaks and baselines with the current results and sets its validity
        /// flags. Each ClassicPeak becomes a Peak with start and end points, primary results
        /// holding the apex when requested, a rider baseline for riders, and translated type flags.
        /// </summary>
        public void CopyResultsToModel(ChromatogramModel model, bool createPrimaryResults)
        {
            model.PrimaryResultsAreValid = createPrimaryResults;
            model.PeakListIsValid = true;

            model.ClearPeaksAndBaselines();

            // Create peaks
            foreach (ClassicPeak peak in m_peakList)
            {
                Peak newPeak = new Peak();
                newPeak.StartPoint = peak.start;
                newPeak.EndPoint = peak.end;
                if (createPrimaryResults)
                {
                    newPeak.PrimaryResults = new PrimaryResults();
                    newPeak.PrimaryResults.ApexPoint = peak.max;
                }
                if ((peak.type & IsRIDER) != 0)
                {
                    newPeak.RiderBaseline = GetModelRiderBaseline(peak);
                }
                newPeak.Type = PeakTypeFromChromeleon6PeakType(peak.type);

                model.Peaks.Add(newPeak);
            }

            // Create baselines
            {
                // m_baselineList is one flat run of points, and an entry with pen false starts a
                // new Baseline; e.g. pen flags false, true, true, false, true give segments of
                // three and two points. The first entry must have pen false, since curBaseline
                // stays null until one is seen.
                Baseline curBaseline = null;
                foreach (var bl in m_baselineList)
                {
                    if (!bl.pen)
                    {
                        if (curBaseline != null)
                        {
                            curBaseline.TrimExcess();
                            model.Baselines.Add(curBaseline);
                        }
                        curBaseline = new Baseline();
                    }
                    curBaseline.Add(new DataPoint(bl.time, bl.abs));
                }
                // Adds the last open segment, which the loop never adds itself.
                if (curBaseline != null)
                {
                    curBaseline.TrimExcess();
                    model.Baselines.Add(curBaseline);
                }
            }
        }

        /// <summary>
        /// Rebuilds the classic type bits from the peak's PeakTypes flags, one flag per bit.
        /// </summary>
        static int PeakChromeleon6TypeFromPeak(Peak peak)
        {
            int peakType = 0;

            if (peak.Is(PeakTypes.StartIsBaselineNode))
                peakType |= ANF_BL;
            if (peak.Is(PeakTypes.EndIsBaselineNode))
                peakType |= END_BL;
            if (peak.Is(PeakTypes.StartIsEndOfFlat))
                peakType |= ANF;
            if (peak.Is(PeakTypes.EndIsStartOfFlat))
                peakType |= END;
            if (peak.Is(PeakTypes.RiderUp))
                peakType |= RIDERUP;
            if (peak.Is(PeakTypes.RiderDown))
                peakType |= RIDERDOWN;
            if (peak.Is(PeakTypes.IsShoulder))
                peakType |= IsSHOULDER;
            if (peak.Is(PeakTypes.IsNegative))
                peakType |= IsNEGATIV;
            if (peak.Is(PeakTypes.StartIsBaselineFree))
                peakType |= ANFisBLfree;
            if (peak.Is(PeakTypes.EndIsBaselineFree))
                peakType |= ENDisBLfree;
            if (peak.Is(PeakTypes.StartIsNoBaseline))
                peakType |= ANFisNoBL;
            if (peak.Is(PeakTypes.EndIsNoBaseline))
                peakType |= ENDisNoBL;
            if (peak.Is(PeakTypes.ADOverflow))
                peakType |= IsAD_OVERFLOW;
            if (peak.Is(PeakTypes.ForceType))
                peakType |= FORCETYPE;
            if (peak.Is(PeakTypes.RiderIsSkimmedTangentiallyAtBothEnds))
                peakType |= RIDERSKIM_BT;
            return peakType;
        }

        /// <summary>
        /// Rebuilds m_peakList from the model's peaks, discarding the previous list, copying
        /// points, area, height, percent points and skim data, then runs ComputeBaselinePoints on
        /// the new list.
        /// </summary>
        public void ReadResultsFromModel(ChromatogramModel model)
        {
            m_peakList = new List<ClassicPeak>();
            foreach (Peak peak in model.Peaks)
            {
                ClassicPeak clPeak = new ClassicPeak();
                clPeak.type = PeakChromeleon6TypeFromPeak(peak);
                clPeak.start = peak.StartPoint;
                clPeak.max = peak.ApexPoint;
                clPeak.end = peak.EndPoint;
                clPeak.area = peak.Area;
                clPeak.height = peak.Height;
                // For a baseline-free end the baseline level is read back by interpolating the
                // model baseline that covers that time.
                if ((clPeak.type & ANFisBLfree) != 0)
                {
                    clPeak.start_bl = BaselineListHelper.GetBaselineAtTime<IBaseline>(model.Baselines, clPeak.start.X).Interpolate(clPeak.start.X).Y;
                }
                if ((clPeak.type & ENDisBLfree) != 0)
                {
                    clPeak.end_bl = BaselineListHelper.GetBaselineAtTime<IBaseline>(model.Baselines, clPeak.end.X).Interpolate(clPeak.end.X).Y;
                }
                // Each percent point is copied only when the model has it; otherwise the field
                // keeps the value ClassicPeak starts with.
                if (peak.Left10PercentPoint != null)
                {
                    clPeak.left_10pc = peak.Left10PercentPoint.Value;
                }
                if (peak.Left50PercentPoint != null)
                {
                    clPeak.left_50pc = peak.Left50PercentPoint.Value;
                }
                if (peak.Right10PercentPoint != null)
                {
                    clPeak.right_10pc = peak.Right10PercentPoint.Value;
                }
                if (peak.Right50PercentPoint != null)
                {
                    clPeak.right_50pc = peak.Right50PercentPoint.Value;
                }
                // Skim data is restored only from an exponential rider baseline; RIDERSKIM_AB is
                // added when the start slope is flatter in absolute value than the end slope, e.g.
                // start 0.2 and end -0.5.
                if ((clPeak.type & RIDERSKIM_EXP) != 0)
                {
                    IRiderBaseline rider = peak.RiderBaseline;
                    if (rider != null && rider.BaselineType == RiderBaselineType.Exponential)
                    {
                        clPeak.skimFixPointStart = rider.StartPoint;
                        clPeak.skimFixPointEnd = rider.EndPoint;
                        clPeak.skimStartSlope = rider.StartSlope;
                        clPeak.skimEndSlope = rider.EndSlope;
                        if (Math.Abs(rider.StartSlope) < Math.Abs(rider.EndSlope))
                        {
                            clPeak.type |= RIDERSKIM_AB;
                        }
                    }
                }
                m_peakList.Add(clPeak);
            }

            ComputeBaselinePoints();
        }

        /// <summary>
        /// Copies tangent points and slopes into the model's primary results, pairing peaks by list
        /// position. A count mismatch leaves the model untouched, NaN values are skipped so the
        /// existing results stay, and each model peak must already have PrimaryResults.
        /// </summary>
        public void CopyInflectionPointsToModel(ChromatogramModel model)
        {
            if (m_peakList.Count != model.Peaks.Count)
            {
                return;
            }

            foreach (Peak peak in model.Peaks)
            {
                ClassicPeak classicPeak = m_peakList[model.Peaks.IndexOf(peak)];
                PrimaryResults results = peak.PrimaryResults;
                if (!double.IsNaN(classicPeak.left_tngt.X) && !double.IsNaN(classicPeak.left_tngt.Y))
                {
                    results.LeftTangentPoint = new DataPoint(classicPeak.left_tngt);
                }
                if (!double.IsNaN(classicPeak.right_tngt.X) && !double.IsNaN(classicPeak.right_tngt.Y))
                {
                    results.RightTangentPoint = new DataPoint(classicPeak.right_tngt);
                }
                if (!double.IsNaN(classicPeak.left_tngt_slope))
                {
                    results.LeftTangentSlope = classicPeak.left_tngt_slope;
                }
                if (!double.IsNaN(classicPeak.right_tngt_slope))
                {
                    results.RightTangentSlope = classicPeak.right_tngt_slope;
                }
            }
        }
        #endregion

        #region Methoden zum Berechnen der Basislinie

        /// <summary>
        /// Value at time of the straight baseline through (adj_blLeft, adj_ublLeft) with slope
        /// adj_blSlope; e.g. left point (1.0, 5), slope 2 and time 1.5 give 6.
        /// </summary>
        double uBl(double time)
        {
            return adj_ublLeft + adj_blSlope * (time - adj_blLeft);
        }

        /// <summary>
        /// Same left anchor as uBl but with the start fit slope, which checkBaseline compares
        /// candidates against.
        /// </summary>
        double uFitLeft(double time)
        {
            return adj_ublLeft + adj_blFitStartSlope * (time - adj_blLeft);
        }

        /// <summary>
        /// Line through the fit anchor (adj_fitLeft, adj_uFitLeft) with the end fit slope; right
        /// after computeBlFitSlopes both fit anchors equal the baseline anchors.
        /// </summary>
        double uFitRight(double time)
        {
            return adj_uFitLeft + adj_blFitEndSlope * (time - adj_fitLeft);
        }


        /// <summary>
        /// Sets the chord slope between the two baseline anchors, 0 when both share a time so no
        /// division by zero happens, then resets both fit slopes and fit anchors to that chord.
        /// E.g. anchors (1, 4) and (3, 8) give slope 2.
        /// </summary>
        void computeBlFitSlopes()
        {
            /* rechne Steigung, Start- Endleiten aus. */
            if (adj_blRight != adj_blLeft)
            {
                adj_blSlope = (adj_ublRight - adj_ublLeft) / (adj_blRight - adj_blLeft);
            }
            else
            {
                adj_blSlope = 0.0;
            }
            adj_blFitStartSlope = adj_blFitEndSlope = adj_blSlope;
            adj_fitRight = adj_blRight;
            adj_uFitRight = adj_ublRight;
            adj_fitLeft = adj_blLeft;
            adj_uFitLeft = adj_ublLeft;
        }

        /// <summary>
        /// Spans the baseline from left's start to right's end; without a rider a baseline-free end
        /// uses its stored start_bl or end_bl level instead of the signal value.
        /// </summary>
        void initBaseline(ClassicPeak left, ClassicPeak right, ClassicPeak rider)
        {
            adj_blRight = right.end.X;
            adj_blLeft = left.start.X;
            adj_ublRight = rider == null && ((right.type & ENDisBLfree) != 0) ? right.end_bl : right.end.Y;
            adj_ublLeft = rider == null && ((left.type & ANFisBLfree) != 0) ? left.start_bl : left.start.Y;

            computeBlFitSlopes();
        }

        /* Überprüfe neue Basislinie mit bereits vorgegebener, ggf. lege neue Basislinie fest. Rückgabewert ist TRUE, falls eine neue Basislinien angelegt wurde. Diese muss dann eine gültige Bassislinie sein. */
        bool checkBaseline(double u, double time)
        {
            // Slope from the candidate to the right fit anchor, 0 when the candidate is not before
            // it. For positive signals a steeper slope puts the candidate below the fitted line,
            // so it becomes the new left anchor; adj_negativFL reverses the test. E.g. right
            // anchor (4, 10), start slope 1 and candidate (2, 7) give slope 1.5, so the left
            // anchor moves.
            double slope = (adj_fitRight > time ? (adj_uFitRight - u) / (adj_fitRight - time) : 0);
            if ((slope > adj_blFitStartSlope && !adj_negativFL) ||
                 (slope < adj_blFitStartSlope && adj_negativFL))
            {
                adj_blLeft = time;
                adj_ublLeft = u;
                computeBlFitSlopes();
                return true;
            }

            return false;
        }

        bool checkEndBaseline(double u, double time)
        {

            // Mirror of checkBaseline at the right end: a smaller slope from the left fit anchor
            // puts the candidate below the line for positive signals, so it becomes the new right
            // anchor.
            double slope = (time > adj_fitLeft ? (u - adj_uFitLeft) / (time - adj_fitLeft) : 0);
            if ((slope < adj_blFitEndSlope && !adj_negativFL) ||
                (slope > adj_blFitEndSlope && adj_negativFL))
            {
                adj_blRight = time;
                adj_ublRight = u;
                computeBlFitSlopes();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Estimates the signal slope leading into the current point (adj_abszeit, adj_uact),
        /// returning 0 at or before the axis start.
        /// </summary>
        double getSlope()
        {
            if (adj_abszeit <= m_SignalTimeAxisMin)
            {
                return 0;
            }
            // Steps back from adj_abszeitIdx past samples that lie within filter time and the
            // noise band, stopping at the axis start. E.g. current (10.0, 5.0), filter 0.5, noise
            // 0.1 and earlier samples (9.9, 5.05), (9.8, 4.8) stop at 9.8 and give (5.0 - 4.8) /
            // 0.2 = 1.0.
            int index = adj_abszeitIdx;
            DataPoint dp = m_Signal[index];
            while ((adj_abszeit - dp.X < pd_parP.item.filter) &&
                (Math.Abs(adj_uact - dp.Y) < pd_parP.item.noise) &&
                (dp.X > m_SignalTimeAxisMin))
            {
                dp = m_Signal[--index];
            }

            return adj_abszeit - dp.X == 0 ? 0 : (adj_uact - dp.Y) / (adj_abszeit - dp.X);
        }

        /// <summary>
        /// Forward counterpart of getSlope, returning 0 at or after the axis end.
        /// </summary>
        double getEndSlope()
        {
            if (adj_abszeit >= m_SignalTimeAxisMax)
            {
                return 0;
            }

            int index = adj_abszeitIdx;
            DataPoint dp = m_Signal[index];
            /* für "gestörte" Basislinien: suche letzten Wert, der sich noch im Rauschleven bewegt, oder holde maximal "Filter" Sekunden vorwärts. Da der letzte Wert außerhalb des Rauschbandes liegt, kann der Endpunkt daher auch außerhalb des Rauschbandes liegen. */
            while (dp.X - adj_abszeit < pd_parP.item.filter &&
                   Math.Abs(adj_uact - dp.Y) < pd_parP.item.noise &&
                   dp.X < m_SignalTimeAxisMax)
            {
                dp = m_Signal[++index];
            }

            // Slope to the sample where the forward walk stopped, 0 when it sits at the current
            // time.
            return dp.X - adj_abszeit == 0 ? 0 : (dp.Y - adj_uact) / (dp.X - adj_abszeit);

        }
        #endregion
    }
}
