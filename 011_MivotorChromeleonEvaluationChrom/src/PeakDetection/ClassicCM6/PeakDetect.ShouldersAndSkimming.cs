using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
    internal partial class PeakDetect
    {
        /// <summary>
        /// Scans the spline's second derivative over [startIdx, endIdx) for sign changes. A
        /// shoulder is a positive-to-negative crossing followed by a negative-to-positive crossing
        /// with no other down crossing between them. The list is always replaced, and both out
        /// indices start at -1, so an empty or reversed range returns an empty list with both
        /// indices at -1.
        /// </summary>
        private static void FillShoulderList(SmoothSpline spline, ref List<ShoulderDetectST> shoulderList, int startIdx, int endIdx, ref int lastUpTurnPointIdx, ref int firstDownTurnPointIdx)
        {
            // Seeding with the curve at startIdx means the first iteration compares that point
            // with itself, so no crossing is ever reported at startIdx.
            double lastCurve = spline.GetCurve(startIdx);
            int tmpUpTurnPointIdx = -1;
            int tmpDownTurnPointIdx = 0;
            lastUpTurnPointIdx = firstDownTurnPointIdx = -1;
            shoulderList = new List<ShoulderDetectST>();
            
            for (int i = startIdx; i < endIdx; i++)
            {
                double curCurve = spline.GetCurve(i);
                
                if (curCurve < 0 && lastCurve > 0)
                {
                    // The crossing is placed on whichever of the two neighbours has the smaller
                    // absolute curvature. For example, curves of +0.4 at i-1 and -0.1 at i give i,
                    // while +0.1 and -0.4 give i-1.
                    lastUpTurnPointIdx = tmpUpTurnPointIdx = System.Math.Abs(curCurve) < System.Math.Abs(lastCurve) ? i : i - 1;
                    // Marks that an up crossing is now pending, so the next down crossing can
                    // close a shoulder.
                    tmpDownTurnPointIdx = -1;
                }
                else 
                    if (curCurve > 0 && lastCurve < 0)
                {
                    // A shoulder is built only when an up crossing is pending and no down crossing
                    // came after it. A down crossing with no up crossing before it still updates
                    // firstDownTurnPointIdx, but it adds nothing to the list.
                    if (tmpUpTurnPointIdx >= 0 && tmpDownTurnPointIdx == -1)
                    {
                        ShoulderDetectST shoulder = new ShoulderDetectST();
                        shoulder.leftTurnPointIdx = tmpUpTurnPointIdx;
                        shoulder.rightTurnPointIdx = System.Math.Abs(curCurve) < System.Math.Abs(lastCurve) ? i : i - 1;
                        shoulderList.Add(shoulder);
                    }
                    if (firstDownTurnPointIdx == -1)
                    {
                        // Keeps the index of the first down crossing in the range. Callers use it
                        // as a left bound on the falling side.
                        firstDownTurnPointIdx = i;
                    }
                    tmpDownTurnPointIdx = i;
                    // Clearing the pending up crossing means each up crossing can pair with at
                    // most one down crossing.
                    tmpUpTurnPointIdx = -1;
                }

                lastCurve = curCurve;
            }

            // Second pass: for each shoulder, find the index of the largest absolute curvature
            // between its two turn points. Shoulders for which none is found are dropped.
            for (int i = 0; i < shoulderList.Count; i++)
            {
                if (shoulderList[i].leftTurnPointIdx == -1 || shoulderList[i].rightTurnPointIdx == -1)
                {
                    // After this removal, i-- and the loop body still continue with the same i. A
                    // -1 turn point cannot occur from the first pass, so this branch is not
                    // reached in practice.
                    shoulderList.RemoveAt(i);
                    i--;
                }

                for (int j = shoulderList[i].leftTurnPointIdx; j <= shoulderList[i].rightTurnPointIdx; j++)
                {
                    double absCurve = System.Math.Abs(spline.GetCurve(j));
                    // maxCurve is expected to start as NaN (and maxCurveIdx as -1), so the first
                    // point always sets them.
                    if (double.IsNaN(shoulderList[i].maxCurve) || absCurve > shoulderList[i].maxCurve)
                    {
                        shoulderList[i].maxCurve = absCurve;
                        shoulderList[i].maxCurveIdx = j;
                    }
                }

                // Drops any shoulder whose span produced no valid curvature maximum.
                if (double.IsNaN(shoulderList[i].maxCurve) || shoulderList[i].maxCurveIdx == -1)
                {
                    shoulderList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Widens each shoulder outward point by point while IsShoulderLineValid still holds. It
        /// then removes shoulders that could not be widened at all, that span fewer than 3 points,
        /// or whose time width is below minWidth. Neighbouring shoulders and the edge indices limit
        /// the widening. The left and right turn points kept in the list are not changed; only the
        /// decision to keep or drop uses the widened bounds.
        /// </summary>
        private static void DeleteSmallShoulders(SmoothSpline spline, List<ShoulderDetectST> shoulderList, int startEdgeIdx, int endEdgeIdx, double minWidth)
        {
            for (int i = 0; i < shoulderList.Count; i++)
            {
                int newLeft = shoulderList[i].leftTurnPointIdx;
                int newRight = shoulderList[i].rightTurnPointIdx;
                
                int maxLeftIdx;
                if (i == 0)
                {
                    // The first shoulder may widen leftward as far as the caller's edge index.
                    maxLeftIdx = startEdgeIdx;
                }
                else 
                {
                    // Later shoulders stop at the previous shoulder's right turn point, so widened
                    // ranges never pass their neighbours.
                    maxLeftIdx = shoulderList[i - 1].rightTurnPointIdx;
                }

                int maxRightIdx;
                if (i == shoulderList.Count - 1)
                {
                    maxRightIdx = endEdgeIdx;
                }
                else
                {
                    // This bound is read from the list as it stands, after any earlier removals.
                    maxRightIdx = shoulderList[i + 1].leftTurnPointIdx;
                }

                bool moreOptimization = true;
                bool anyChange = false;

                // the more optimization variable shows, if the shoulder range was extended in the last iteration.
                // if no extension the last time, then also no extension the next time.

                while (moreOptimization)
                {
                    // Widening to the right can make a wider left extension valid, and the
                    // reverse, so the loop repeats until one full pass changes nothing.
                    moreOptimization = false;

                    //try to extend the width (adding points on left side)
                    while (newLeft > maxLeftIdx && IsShoulderLineValid(spline, newLeft - 1, newRight, true))
                    {
                        newLeft--;
                        moreOptimization = true;
                        anyChange = true;
                    }
                    
                    //try to extend the width (adding points on right side)
                    while (newRight < maxRightIdx && IsShoulderLineValid(spline, newLeft, newRight + 1, true))
                    {
                        newRight++;
                        moreOptimization = true;
                        anyChange = true;
                    }
                }

                // Example: if widening gives newLeft=10 and newRight=11, that is only 2 points
                // (<3), so the shoulder is removed even though it changed.
                if (!anyChange || newRight - newLeft + 1 < 3 || spline.GetX(newRight) - spline.GetX(newLeft) < minWidth)
                {
                    shoulderList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns true when the shoulder peak rises no more than `noise` above the straight chord
        /// between its start and end on the spline. It also returns true when the start or end
        /// sample cannot be found within [startIdx, endIdx], or when they do not form a forward
        /// interval.
        /// </summary>
        private bool IsShoulderANoisePeak(ClassicPeak peak, SmoothSpline spline, int startIdx, int endIdx, double noise)
        {
            int startNoisePeak = -1;
            int endNoisePeak = -1;
            
            for (int i = startIdx; i <= endIdx; i++)
            {
                // TIME_EPSILON keeps a sample sitting exactly on the boundary time from being
                // missed because of floating-point rounding.
                if (spline.GetX(i) >= peak.start.X - TIME_EPSILON() && startNoisePeak == -1)
                {
                    startNoisePeak = i;
                }
                else
                {
                    // Because of the else branch, the same sample is never taken as both start and
                    // end. The end search begins only after the start has been found.
                    if (spline.GetX(i) >= peak.end.X - TIME_EPSILON() && endNoisePeak == -1)
                    {
                        endNoisePeak = i;
                        break;
                    }
                }
            }

            if (startNoisePeak == -1 || endNoisePeak == -1 || startNoisePeak >= endNoisePeak)
            {
                return true;
            }

            // Slope of the chord between the start and end samples. The check at 161 guarantees
            // startNoisePeak < endNoisePeak, so X differs unless two samples share a time.
            double yDelta = (spline.GetY(endNoisePeak) - spline.GetY(startNoisePeak)) / (spline.GetX(endNoisePeak) - spline.GetX(startNoisePeak));
            double maxDistance = double.NaN;

            for (int i = startNoisePeak; i <= endNoisePeak; i++)
            {
                double interpolatedY = spline.GetY(startNoisePeak) + yDelta * (spline.GetX(i) - spline.GetX(startNoisePeak));
                // The difference is signed: only a rise above the chord counts, and a dip below it
                // gives a negative distance.
                double yDiff = spline.GetY(i) - interpolatedY;

                if (double.IsNaN(maxDistance) || yDiff > maxDistance)
                {
                    maxDistance = yDiff;
                }
            }

            return (!double.IsNaN(maxDistance) && maxDistance <= noise);
        }

        /*---------------------------------------------------------------------------- 
           Routine:  DetectShoulders

           The routine finds and marks valid shoulders. It is the analogous to the 
           classic CM/CM6 implementation in SHOULDER.C from 2003. 
           This implementation is a simpler that the original one.
        ----------------------------------------------------------------------------*/
        private void DetectShoulders()
        {
            // Resets the parameter cursor before walking the timed settings. checkPar inside
            // DetectPeakShoulders reads from it.
            parReset();

            // detect shoulders only if the ShoulderSensitivity parameter is defined
            // and has an value other than 0 ...
            List<Mivotor.Chromeleon.Data.IDetectionSetting> shoulderSensParList = new List<Mivotor.Chromeleon.Data.IDetectionSetting>();

            // Collects every ShoulderSensitivity setting in list order. Each one applies from its
            // own retention time up to the next setting's time.
            for (int i = 0; i < pd_parP.parList.Count; i++)
            {
                Mivotor.Chromeleon.Data.IDetectionSetting parListItem = pd_parP.parList[i];
                if (parListItem.ParameterName == Mivotor.Chromeleon.Data.DetectionParameterName.PeakShoulderThreshold)
                {
                    shoulderSensParList.Add(parListItem);
                }
            }

            for (int i = 0; i < shoulderSensParList.Count; i++)
            {
                double startTime = shoulderSensParList[i].RetentionTime.Value.Value;
                double sensitivity = shoulderSensParList[i].ParameterValue.Value.Value;

                // A sensitivity of 0 turns shoulder detection off for that time segment only.
                // Later segments are still processed.
                if (sensitivity != 0)
                {
                    // The last segment runs to the end of the signal's time axis.
                    double endTime = (i + 1) < shoulderSensParList.Count ? shoulderSensParList[i + 1].RetentionTime.Value.Value : m_SignalTimeAxisMax;
                    DetectPeakShoulders(startTime, endTime, sensitivity);
                }
            }
        }

        /// <summary>
        /// For each non-grouped peak whose apex lies in [startTime, endTime], fits a spline around
        /// the peak. It then splits off leading shoulders (on the rising side, inserted before the
        /// peak) and trailing shoulders (on the falling side, inserted after it) as separate peaks.
        /// Sensitivity scales the curvature threshold, so larger values reject more candidates.
        /// </summary>
        private void DetectPeakShoulders(double startTime, double endTime, double sensitivity)
        {
            double maxCurve = double.NaN;
            double maxNoise = double.NaN;
            double weightFactor = double.NaN;

            PrepareShoulderDetection(ref maxCurve, ref maxNoise, ref weightFactor);

            // If preparation did not produce all three values, nothing in the range is processed.
            if (double.IsNaN(maxCurve) || double.IsNaN(maxNoise) || double.IsNaN(weightFactor))
            {
                return;
            }

            ClassicPeak peak = m_peakList[0];
            while (peak != null)
            {
                // Times are read from the clone because `peak` has its start and end rewritten as
                // shoulders are split off. The clone keeps the original boundaries for index
                // lookups and the end-of-peak check.
                ClassicPeak nextPeak = peak.Clone();

                if(nextPeak.max.X < startTime) // skip
                {
                    peak = GetNextPeak(m_peakList, peak);
                    continue;
                }
                if(nextPeak.max.X > endTime)  // quit
                {
                    break;
                }
            
                if ((nextPeak.type & PEAKisGROUPED_AUTO) != 0) // continue with next peak
                {
                    peak = GetNextPeak(m_peakList, peak);
                    continue;
                }

                // The spline window is extended by WIDTHPART on each side of the peak, and clamped
                // just inside the signal start so the index lookup stays in range.
                double RangeTime = (nextPeak.start.X - WIDTHPART); // x range start
                if (RangeTime < m_SignalTimeAxisMin + TIME_EPSILON())
                {
                    RangeTime = m_SignalTimeAxisMin + TIME_EPSILON();
                }

                int idx0 = m_Signal.IndexAtOrBefore(RangeTime);

                // baseline might be computed here, but from HAPPLC it don't seems
                // to be necessary: CM's GetShoulder-func is called at the end of
                // PeakListControl::IntegGat (integrat.c), where the 2nd domain
                // derivative is computed starting from the AUTO-baseline.

                SetDerWindow(nextPeak.start.X);

                int peakRangeMax = m_Signal.IndexAtOrBefore(nextPeak.end.X + WIDTHPART);
                int length = peakRangeMax - idx0 + 1;

                int startPeakIdx = m_Signal.IndexAtOrBefore(nextPeak.start.X + TIME_EPSILON());
                // All of the following indices are relative to idx0, the first sample of the
                // spline window.
                startPeakIdx -= idx0;
                int maxPeakIdx = m_Signal.IndexAtOrBefore(nextPeak.max.X + TIME_EPSILON());
                maxPeakIdx -= idx0;
                int endPeakIdx = m_Signal.IndexAtOrBefore(nextPeak.end.X + TIME_EPSILON());
                endPeakIdx -= idx0;

                SmoothSpline spline = new SmoothSpline();
                spline.SetMode(SmoothSpline.SplineModeEN.splineFull);
                spline.SetRawDataPoints(m_Signal, idx0, length);
                spline.SetWeight(weightFactor);
                spline.ComputeSpline();

                List<ShoulderDetectST> shoulderList = new List<ShoulderDetectST>();
                int lastUpTurnPointIdx = -1;
                int firstDownTurnPointIdx = -1;

                // search shoulders on the left side
                FillShoulderList(spline, ref shoulderList, startPeakIdx + 1, maxPeakIdx, ref lastUpTurnPointIdx, ref firstDownTurnPointIdx);

                if (shoulderList.Count > 0)
                {
                    // An up crossing left over after the last shoulder, or at or past the apex,
                    // cannot bound the rider search. The right limit is set to one point before
                    // the apex instead.
                    if (lastUpTurnPointIdx <= shoulderList[shoulderList.Count - 1].rightTurnPointIdx || lastUpTurnPointIdx >= maxPeakIdx)
                    {
                        lastUpTurnPointIdx = maxPeakIdx - 1; // ignore a last up turn point
                    }
                }

                // Example: maxCurve=2.0 and sensitivity=0.5 give a threshold of 1.0. A shoulder
                // whose peak |curvature| is 0.8 is dropped.
                double maxCurveForFilter = maxCurve * sensitivity;
                for (int i = 0; i < shoulderList.Count; i++)
                {
                    if (shoulderList[i].maxCurve < maxCurveForFilter)
                    {
                        shoulderList.RemoveAt(i);
                        i--;
                    }
                }

                PeakDetectStatusEN pdstatus = PeakDetectStatusEN.FLAT;
                // Moves the parameter cursor to the peak start, so that pd_parP.item (minwidth,
                // noise, filter) holds the values in effect there.
                checkPar(nextPeak.start.X, ref pdstatus);

                DeleteSmallShoulders(spline, shoulderList, startPeakIdx, lastUpTurnPointIdx, pd_parP.item.minwidth);

                // First pass: delimits each candidate only to test it against noise. Nothing is
                // inserted yet, so the second pass starts again from the original boundaries.
                double maxTime = nextPeak.start.X; // max x allowed for determining the baseline
                for (int i = 0; i < shoulderList.Count; i++)
                {
                    ShoulderDetectST thisShoulder = shoulderList[i];
                    ClassicPeak newPeak = new ClassicPeak();

                    newPeak.start = m_Signal[idx0 + thisShoulder.leftTurnPointIdx];
                    newPeak.max = m_Signal[idx0 + thisShoulder.maxCurveIdx];
                    newPeak.end = m_Signal[idx0 + thisShoulder.rightTurnPointIdx];

                    double minTime;
                    if (i < shoulderList.Count - 1)
                    {
                        minTime = m_Signal[idx0 + shoulderList[i + 1].leftTurnPointIdx].X;
                    }
                    else
                    {
                        minTime = m_Signal[idx0 + lastUpTurnPointIdx].X;
                    }

                    // Each rider is bounded by the previous accepted shoulder's end and the next
                    // shoulder's left turn point, or the last up crossing for the last shoulder.
                    DetectRiderDelim(newPeak, IsSHOULDER | RIDERUP, maxTime, minTime);

                    // The end index used for the noise check depends on m_UseCM7_17991_Fix: either
                    // the apex or the last up crossing.
                    if (IsShoulderANoisePeak(newPeak, spline, startPeakIdx, m_UseCM7_17991_Fix ? maxPeakIdx : lastUpTurnPointIdx, pd_parP.item.noise))
                    {
                        shoulderList.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        maxTime = newPeak.end.X;
                    }
                }

                // Second pass: recomputes the same delimitation, then inserts each surviving
                // shoulder in front of the current peak and moves the peak's start past it.
                maxTime = nextPeak.start.X;
                for (int i = 0; i < shoulderList.Count; i++)
                {
                    ShoulderDetectST thisShoulder = shoulderList[i];
                    ClassicPeak newPeak = new ClassicPeak();

                    newPeak.start = m_Signal[idx0 + thisShoulder.leftTurnPointIdx];
                    newPeak.max = m_Signal[idx0 + thisShoulder.maxCurveIdx];
                    newPeak.end = m_Signal[idx0 + thisShoulder.rightTurnPointIdx];

                    double minTime;
                    if (i < shoulderList.Count - 1)
                    {
                        minTime = m_Signal[idx0 + shoulderList[i + 1].leftTurnPointIdx].X;
                    }
                    else
                    {
                        minTime = m_Signal[idx0 + lastUpTurnPointIdx].X;
                    }

                    DetectRiderDelim(newPeak, IsSHOULDER | RIDERUP, maxTime, minTime);

                    // The shoulder takes over the peak's start and its start-side type bits. The
                    // main peak now begins where the shoulder ends.
                    newPeak.start = peak.start;
                    newPeak.type = peak.type & MAINANFTYPES | IsSHOULDER;
                    newPeak.start_bl = peak.start_bl;

                    maxTime = newPeak.end.X;
                    peak.start = newPeak.end;
                    // Only the original main peak (same apex time) loses its start-type bits. They
                    // move to the first shoulder inserted in front of it.
                    if (peak.max.X == nextPeak.max.X)
                    {
                        peak.type &= ~MAINANFTYPES;
                    }

                    m_peakList.Insert(m_peakList.IndexOf(peak), newPeak);
                    // Continues with the peak after the new shoulder, which is the shortened main
                    // peak, so the next shoulder is split from it.
                    peak = GetNextPeak(m_peakList, newPeak);
                }

                shoulderList = new List<ShoulderDetectST>();
                // Searches the falling flank, from just after the apex to the peak end.
                FillShoulderList(spline, ref shoulderList, maxPeakIdx + 1, endPeakIdx, ref lastUpTurnPointIdx, ref firstDownTurnPointIdx);

                if (shoulderList.Count > 0)
                {
                    // A first down crossing at or after the first shoulder's left turn point, or
                    // not beyond the apex, is replaced by the point just after the apex.
                    if (firstDownTurnPointIdx >= shoulderList[0].leftTurnPointIdx || firstDownTurnPointIdx <= maxPeakIdx)
                    {
                        firstDownTurnPointIdx = maxPeakIdx + 1; // ignore a first down turn point
                    }
                }

                for (int i = 0; i < shoulderList.Count; i++)
                {
                    if (shoulderList[i].maxCurve < maxCurveForFilter)
                    {
                        shoulderList.RemoveAt(i);
                        i--;
                    }
                }

                // The first down crossing is used as the left edge so the falling-side shoulders
                // do not widen back over the apex.
                DeleteSmallShoulders(spline, shoulderList, firstDownTurnPointIdx, endPeakIdx, pd_parP.item.minwidth);

                // First pass on the falling side, working right to left so each shoulder is
                // bounded by the start of the accepted shoulder to its right.
                maxTime = nextPeak.end.X;
                for (int i = shoulderList.Count - 1; i >= 0; i--)
                {
                    ShoulderDetectST thisShoulder = shoulderList[i];
                    ClassicPeak newPeak = new ClassicPeak();

                    newPeak.start = m_Signal[idx0 + thisShoulder.leftTurnPointIdx];
                    newPeak.max = m_Signal[idx0 + thisShoulder.maxCurveIdx];
                    newPeak.end = m_Signal[idx0 + thisShoulder.rightTurnPointIdx];

                    double minTime;

                    if (i > 0)
                    {
                        minTime = m_Signal[idx0 + shoulderList[i - 1].rightTurnPointIdx].X;
                    }
                    else
                    {
                        minTime = m_Signal[idx0 + firstDownTurnPointIdx].X;
                    }

                    DetectRiderDelim(newPeak, IsSHOULDER | RIDERDOWN, minTime, maxTime);

                    if (IsShoulderANoisePeak(newPeak, spline, firstDownTurnPointIdx, endPeakIdx, pd_parP.item.noise))
                    {
                        // Going in reverse, RemoveAt does not disturb the indices still to be
                        // visited, so no i++ correction is needed.
                        shoulderList.RemoveAt(i);
                    }
                    else
                    {
                        maxTime = newPeak.start.X;
                    }
                }

                // Second pass: inserts surviving shoulders after the peak, right to left, and
                // moves the peak's end back to each shoulder's start.
                maxTime = nextPeak.end.X;
                for (int i = shoulderList.Count - 1; i >= 0; i--)
                {
                    ShoulderDetectST thisShoulder = shoulderList[i];
                    ClassicPeak newPeak = new ClassicPeak();

                    newPeak.start = m_Signal[idx0 + thisShoulder.leftTurnPointIdx];
                    newPeak.max = m_Signal[idx0 + thisShoulder.maxCurveIdx];
                    newPeak.end = m_Signal[idx0 + thisShoulder.rightTurnPointIdx];

                    double minTime;
                    if (i > 0)
                    {
                        minTime = m_Signal[idx0 + shoulderList[i - 1].rightTurnPointIdx].X;
                    }
                    else
                    {
                        minTime = m_Signal[idx0 + firstDownTurnPointIdx].X;
                    }

                    DetectRiderDelim(newPeak, IsSHOULDER | RIDERDOWN, minTime, maxTime);

                    // The last shoulder takes over the peak's end, end baseline and end-side type
                    // bits.
                    newPeak.end = peak.end;
                    newPeak.type = peak.type & MAINENDTYPES | IsSHOULDER;
                    newPeak.end_bl = peak.end_bl;

                    maxTime = newPeak.start.X;
                    peak.end = newPeak.start;
                    if (peak.max.X == nextPeak.max.X)
                    {
                        peak.type &= ~MAINENDTYPES;
                    }

                    m_peakList.Insert(m_peakList.IndexOf(peak) + 1, newPeak);
                    // Moves back to the shortened main peak, so the next shoulder to the left is
                    // split from it.
                    peak = GetPrevPeak(m_peakList, newPeak);
                }

                // Trailing shoulders now follow the main peak in the list. This advances past them
                // to the last piece whose end reaches the original peak end, so they are not
                // searched for shoulders themselves.
                if (shoulderList.Count > 0) // peak saves end, go ahead with next lead
                {
                    while (peak.end.X < nextPeak.end.X)
                    {
                        peak = GetNextPeak(m_peakList, peak);
                    }
                }

                peak = GetNextPeak(m_peakList, peak);
            }
        }

        /// <summary>
        /// Always writes riderType, start and end into peak, even when it returns false. A skim is
        /// accepted only if the chord slope between the two points lies strictly between leftSlope
        /// and rightSlope. Example: slopes -2 and 1 with a chord slope of 0 succeed; a chord slope
        /// of 1 fails.
        /// </summary>
        private static bool computeSkimFunction(DataPoint leftPoint, double leftSlope, DataPoint rightPoint, double rightSlope, ClassicPeak peak, int riderType)
        {
            peak.type = riderType;

            peak.start = leftPoint;
            peak.end = rightPoint;

            // compute temporary values for new slopes
            if (leftSlope == rightSlope || !(rightPoint.X > leftPoint.X))
            {
                // Equal slopes, or a right point that is not strictly later, cannot form a skim.
                // This also keeps the division below away from zero.
                return false;
            }
            
            double skimSlope = (rightPoint.Y - leftPoint.Y) / (rightPoint.X - leftPoint.X);

            if (!(leftSlope < skimSlope && skimSlope < rightSlope))
            {
                return false;
            }

            // ok we've found a function with a slope between left and right point
            peak.skimFixPointStart = leftPoint;
            peak.skimFixPointEnd = rightPoint;
            peak.skimStartSlope = leftSlope;
            peak.skimEndSlope = rightSlope;
            peak.type |= RIDERSKIM_EXP;

            // RIDERSKIM_AB is set when the left slope is flatter than the right one.
            if (System.Math.Abs(leftSlope) < System.Math.Abs(rightSlope))
            {
                peak.type |= RIDERSKIM_AB;
            }

            return true;
        }

        /// <summary>
        /// Fits one skim curve under a run of up-riders, from leftRider to rightRider, on the
        /// rising side of main. It first re-delimits every rider. In skimBT_ONLY mode it only marks
        /// the riders and returns false.
        /// </summary>
        private bool skimRiderUp(ClassicPeak leftRider, ClassicPeak rightRider, ClassicPeak main, int skimMode)
        {
            ClassicPeak curPeak = rightRider;
            ClassicPeak lastPeak;
            ClassicPeak firstPeak;

            // the skim function found so far
            DataPoint skimFistPoint;
            DataPoint skimLastPoint;
            double slopeStart;
            double slopeEnd;

            // is the skim a valley or a hill ?
            bool isAValleyTypeSkim = false;

            // a counter for the loop
            int idx = m_peakList.IndexOf(rightRider) - m_peakList.IndexOf(leftRider);

            skimFistPoint = new DataPoint(0, 0);
            skimLastPoint = new DataPoint(0, 0);

            ClassicPeak candidatePeak = new ClassicPeak();

            slopeStart = double.NaN;
            slopeEnd = double.NaN;

            // A negative index difference means rightRider lies before leftRider in the list, so
            // there is nothing to skim.
            if (idx < 0)
            {
                return false; // nothing to skim ...
            }

            double minTime, maxTime;

            // detect rider up till main peak starts 
            do {
        
                // get the time limits to move in (within 'peaks' iterations)
                if (curPeak == leftRider) 
                {
                    minTime = main.start.X;  // first loop iteration
                }
                else 
                {
                    // Each rider is limited by its neighbours. The outermost riders are instead
                    // limited by the main peak's start and apex.
                    minTime = GetPrevPeak(m_peakList, curPeak).end.X;
                }

                if (curPeak == rightRider)
                { 
                    maxTime = main.max.X;    // first loop iteration
                }
                else 
                {
                    maxTime = GetNextPeak(m_peakList, curPeak).start.X;
                }

                // detect the rider interactively according max and min time
                DetectRiderDelim(curPeak, RIDERUP, minTime, maxTime);

                if (skimMode == (int)SkimFunctionModeEN.skimBT_ONLY)
                {
                    curPeak.type |= RIDERSKIM_BT;
                }

                if (curPeak == leftRider)
                {
                    break;
                }

                // Walks from rightRider back to leftRider. The break at 589 ends the loop at
                // leftRider.
                curPeak = GetPrevPeak(m_peakList, curPeak);
            } while (curPeak != null);

            if (skimMode == (int)SkimFunctionModeEN.skimBT_ONLY)
            {
                return false;
            }

            // prepare a local main peak fitting into the righter/lefter 
            ClassicPeak localMainPeak = main.Clone();

            if ((localMainPeak.type & IsNEGATIV) != 0)
            {
                return false;             // is an impossible case
            }

            // --- Start Skimming procedure based on spline

            Skimming skimmingProcedure = new Skimming(m_Signal, m_UseCM7_11064_Fix);

            minTime = localMainPeak.start.X;
            maxTime = localMainPeak.max.X;
            // Skimming on the rising side is limited to the main peak's start up to its apex.
            skimmingProcedure.SetTimeRanges(minTime, maxTime);

            // window for 2nd derivation...
            SetDerWindow(leftRider.start.X);

            skimmingProcedure.SetFilterNoise(pd_parP.item.filter, pd_parP.item.noise);

            skimmingProcedure.SetBaselinePoints(m_peakList, main);

            // Without a filled data buffer no slopes can be computed, so the riders keep only
            // their delimited bounds.
            if (!skimmingProcedure.FillDataBuffer())
            {
                return false;
            }

            // prepare iteration: now all peaks in range within selection are up 
            // the curPeak now is at rightRider...
            // both determine the left/right peak for left/right 
            // slope determination in general

            curPeak = rightRider;

            // find a function best beetween all combinations of fit-functions

            do {
                DataPoint leftPoint, rightPoint, skimLeftPoint, skimRightPoint, tempRightPoint;

                skimLeftPoint = new DataPoint(0, 0);
                skimRightPoint = new DataPoint(0, 0);
                tempRightPoint = new DataPoint(0, 0);

                leftPoint = curPeak.start;
                rightPoint = curPeak.end;

/*---------------------------------------------------------------------------- 
 find peaks according our tangent : left &  right peaks are used to limit the 
 fitting area...
----------------------------------------------------------------------------*/
                lastPeak = curPeak;
                // Pulls in earlier riders that touch or overlap the current one, so they share a
                // single skim. The search stops at the first gap.
                while (lastPeak != leftRider)
                { // go down in peaks till we find peak with right end < left time...

                    if (lastPeak.start.X > GetPrevPeak(m_peakList, lastPeak).end.X)
                    {
                        break; // stop search
                    }

                    lastPeak = GetPrevPeak(m_peakList, lastPeak);
                    leftPoint = lastPeak.start;
                }

                double limitTimeLeft, limitTimeRight;
                bool skimFound = true;

                while (true) {
/*---------------------------------------------------------------------------- 
  find peaks in term of spline based function (moving from left and right of 
  our tagent point ... 
----------------------------------------------------------------------------*/

/*---------------------------------------------------------------------------- 
   determine the limit times for moving on; left < right
----------------------------------------------------------------------------*/
                    if (lastPeak == leftRider)
                    {
                        limitTimeLeft = localMainPeak.start.X; // localMainPeak.start is smoothing limit
                    }
                    else
                    {
                       limitTimeLeft = GetPrevPeak(m_peakList, lastPeak).end.X;
                    }
                    if (curPeak == rightRider)
                    {
                        limitTimeRight = localMainPeak.max.X;  // Max is the limit times...
                    }
                    else
                    {
                        limitTimeRight = GetNextPeak(m_peakList, curPeak).start.X;
                    }

/*----------------------------------------------------------------------------
  move from left to right we keep track of dy/dx: we stop, when dy/dx reaches
  its maximum or we reach our time constraint (limitTimeRight)
----------------------------------------------------------------------------*/
                    skimmingProcedure.FixRightTime(rightPoint.X);

                    double slopeRight, lastSlopeRight = slopeRight = skimmingProcedure.GetSlopeRight();
                    // Moves the right point forward while the slope keeps falling, stopping at the
                    // first rise or at the time limit. This puts the search near the steepest
                    // downward point.
                    if (rightPoint.X < limitTimeRight)
                    {
                        do
                        {
                            lastSlopeRight = slopeRight;
                            if (!skimmingProcedure.GetNextPointRight(ref rightPoint))
                            {
                                break;
                            }
                            slopeRight = skimmingProcedure.GetSlopeRight();
                        } while ((rightPoint.X < limitTimeRight) && slopeRight <= lastSlopeRight);
                    }

/*---------------------------------------------------------------------------- 
  move from right to left we keep track of dy/dx: store first values
----------------------------------------------------------------------------*/

                    skimmingProcedure.FixLeftTime(leftPoint.X);
                    double slopeLeft, lastSlopeLeft = slopeLeft = skimmingProcedure.GetSlopeLeft();
                    
                    // Moves the left point back while the slope keeps falling, to the slope
                    // extreme on the left side.
                    if (leftPoint.X > limitTimeLeft)
                    {
                        do {
                            lastSlopeLeft = slopeLeft;   
                            if (!skimmingProcedure.GetPrevPointLeft(ref leftPoint))
                            {
                                break;
                            }
                            slopeLeft = skimmingProcedure.GetSlopeLeft();
                        } while ((leftPoint.X > limitTimeLeft) && slopeLeft <= lastSlopeLeft);
                    }

                    tempRightPoint = leftPoint;  // move left and right from there ...

                    double bestValue = double.NaN;
                    int counterValueRight = 0;

                    // Tries pairs of left and right points to find a valid skim. A candidate is
                    // accepted only if its right slope is at least the best seen so far. Each
                    // direction ends after 3 steps in a row without improvement, which tolerates
                    // small ripples in the spline.
                    do {
                        leftPoint = tempRightPoint; // start point to go from right to left

/*----------------------------------------------------------------------------
   detect bestfit function
   counter is used to allow a few errors due some waves/noise in the spline
   accepted range for error is 3 points
----------------------------------------------------------------------------*/
                        skimmingProcedure.FixLeftTime(leftPoint.X);
                        slopeLeft = skimmingProcedure.GetSlopeLeft();
                        int counterValueLeft = 0;

                        do {
                            if (double.IsNaN(bestValue) || slopeRight >= bestValue)
                            {          
                                if (computeSkimFunction(leftPoint, slopeLeft, rightPoint,
                                                        slopeRight, candidatePeak, RIDERUP) 
                                    && skimmingProcedure.IsSkimFunctionValid(candidatePeak))
                                {          
/*----------------------------------------------------------------------------
 Store Values for new skim 
----------------------------------------------------------------------------*/
                                    bestValue = slopeRight;
                                    skimFistPoint = candidatePeak.skimFixPointStart;
                                    skimLastPoint = candidatePeak.skimFixPointEnd;
                                    slopeStart = candidatePeak.skimStartSlope;
                                    slopeEnd = candidatePeak.skimEndSlope;
                                    isAValleyTypeSkim = ((candidatePeak.type & RIDERSKIM_AB) != 0);
                                    skimLeftPoint = leftPoint;
                                    skimRightPoint = rightPoint;
                                }
                            }

                            lastSlopeLeft = slopeLeft;
                            if (!skimmingProcedure.GetPrevPointLeft(ref leftPoint))
                            {
                                break;
                            }
                            slopeLeft = skimmingProcedure.GetSlopeLeft();

                            if (slopeLeft < lastSlopeLeft)
                            {
                                counterValueLeft = 0;
                            }
                            else
                            {
                                counterValueLeft++;
                            }
                        } while ((leftPoint.X >= limitTimeLeft) && counterValueLeft < 3);

                        lastSlopeRight = slopeRight;
                        if (!skimmingProcedure.GetNextPointRight(ref rightPoint))
                        {
                            break;
                        }
                        slopeRight = skimmingProcedure.GetSlopeRight();

                        if (slopeRight > lastSlopeRight)
                        {
                            counterValueRight = 0;
                        }
                        else
                        {
                            counterValueRight++;
                        }
                    } while ((rightPoint.X <= limitTimeRight) && counterValueRight < 3);

                    if (double.IsNaN(bestValue))
                    {
                        // If a single rider has no valid skim, the whole call returns false. In a
                        // multi-rider group only the current subgroup is skipped.
                        if (leftRider == rightRider)
                        {
                            return false;
                        }
                        skimFound = false;
                        break;
                    }

/*---------------------------------------------------------------------------- 
   range check for left/right
       find nearby rider matching range, if we leave the "target-range"
       left - limited by main starttime check left peak
       moving started and found function outside start; move left on...
----------------------------------------------------------------------------*/
                if (lastPeak != leftRider && skimLeftPoint.X <= GetPrevPeak(m_peakList, lastPeak).end.X)
                {
                    lastPeak = GetPrevPeak(m_peakList, lastPeak);
                    leftPoint = lastPeak.start;
                    rightPoint = curPeak.end;
                }
                else if (curPeak == rightRider || !(GetNextPeak(m_peakList, curPeak).end.X <= skimRightPoint.X))
                {
/*---------------------------------------------------------------------------- 
  The following is either a leading blob or no valid skim was found
  -> found a valid skim; break out 
----------------------------------------------------------------------------*/
                    break;
                }
                else
                {
                    curPeak = GetNextPeak(m_peakList, curPeak);

                    leftPoint = lastPeak.start;
                    rightPoint = curPeak.end;
                }
                } // while

                if (skimFound)
                {
/*---------------------------------------------------------------------------- 
  check baseline points limits are set accordingly; function is valid for 
  either peak...
----------------------------------------------------------------------------*/

                    lastPeak.start = skimFistPoint;
                    curPeak.end = skimLastPoint;

                    firstPeak = curPeak;
                    do {
                        firstPeak.skimFixPointStart = skimFistPoint;
                        firstPeak.skimFixPointEnd = skimLastPoint;
                        firstPeak.skimStartSlope = slopeStart;
                        firstPeak.skimEndSlope = slopeEnd;
                        firstPeak.type |= RIDERSKIM_EXP; // we do have a skim 
                        if (isAValleyTypeSkim)
                        {
                            firstPeak.type |= RIDERSKIM_AB; // ... its an:AB Type Skim
                        }
                        else
                        {
                            firstPeak.type &= ~RIDERSKIM_AB; // ... its not an:AB Type Skim...
                        }

                        if (firstPeak == lastPeak)
                        {
                            break;
                        }
                        else
                        {
                            firstPeak = GetPrevPeak(m_peakList, firstPeak);
                        }
                    }
                    while (firstPeak != null); // scan from right to left; stop @ lastPeak
                }

                if (lastPeak == leftRider)
                {
                    break;
                }

                // Continues with the riders to the left of the group just handled.
                curPeak = GetPrevPeak(m_peakList, lastPeak);
            } // end outmost while
            while (curPeak != null);

            return true;
        }

        /// <summary>
        /// The falling-side counterpart of skimRiderUp, covering riders between the main peak's
        /// apex and end. It walks left to right.
        /// </summary>
        private bool skimRiderDown(ClassicPeak leftRider, ClassicPeak rightRider, ClassicPeak main, int skimMode)
        {
            ClassicPeak curPeak = leftRider;
            ClassicPeak firstPeak;
            ClassicPeak lastPeak;

            // the skim function found so far
            DataPoint skimFistPoint;
            DataPoint skimLastPoint;
            double slopeStart;
            double slopeEnd;

            // is the skim a valley or a hill ?
            bool isAValleyTypeSkim = false;

            // a counter for the loop
            int idx = m_peakList.IndexOf(rightRider) - m_peakList.IndexOf(leftRider);

            skimFistPoint = new DataPoint(0, 0);
            skimLastPoint = new DataPoint(0, 0);

            ClassicPeak candidatePeak = new ClassicPeak();

            slopeStart = double.NaN;
            slopeEnd = double.NaN;

            if (idx < 0)
            {
                return false; // nothing to skim ...
            }

            double minTime, maxTime;

            // detect rider down till main peak ends
            // initial guess for up going slopes ...
            do {
                // get the time limits to move in (within 'peaks' iterations)
                if (curPeak == leftRider)
                {
                    minTime = main.max.X;  // first loop iteration
                }
                else
                {
                    minTime = GetPrevPeak(m_peakList, curPeak).end.X;
                }

                if (curPeak == rightRider)
                {
                    maxTime = main.end.X;    // first loop iteration
                }
                else
                {
                    maxTime = GetNextPeak(m_peakList, curPeak).start.X;
                }

                // detect the rider interactively according max and min time
                DetectRiderDelim(curPeak, RIDERDOWN, minTime, maxTime);

                if (skimMode == (int)SkimFunctionModeEN.skimBT_ONLY)
                {
                    curPeak.type |= RIDERSKIM_BT;
                }

                if (curPeak == rightRider)
                {
                    break;      // stop if riderP is rightI/E found
                }

                curPeak = GetNextPeak(m_peakList, curPeak);
            } while (curPeak != null);

            // take a look if theres only base line treatment...
            if (skimMode == (int)SkimFunctionModeEN.skimBT_ONLY)
            {
                return false;
            }

            // prepare a local main peak fitting into the righter/lefter 
            ClassicPeak localMainPeak = main.Clone();

            if ((localMainPeak.type & IsNEGATIV) != 0)
            {
                return false;             // is an impossible case
            }

            // --- Start Skimming procedure based on spline

            Skimming skimmingProcedure = new Skimming(m_Signal, m_UseCM7_11064_Fix);

            minTime = localMainPeak.max.X;
            maxTime = localMainPeak.end.X;
            skimmingProcedure.SetTimeRanges(localMainPeak.max.X, localMainPeak.end.X);

            // window for 2nd derivation...
            SetDerWindow(leftRider.start.X);

            skimmingProcedure.SetFilterNoise(pd_parP.item.filter, pd_parP.item.noise);

            skimmingProcedure.SetBaselinePoints(m_peakList, main);

            if (!skimmingProcedure.FillDataBuffer())
            {
                return false;
            }

            // prepare iteration: now all peaks in range within selection are down 
            // the curPeak now is at leftRider...
            // both determine the left/right peak for left/right 
            // slope determination in general

            curPeak = leftRider;

            // find a function best beetween all combinations of fit-functions
            do {
                DataPoint leftPoint, rightPoint, skimLeftPoint;
                DataPoint tempRightPoint;

                skimLeftPoint = new DataPoint(0, 0);
                tempRightPoint = new DataPoint(0, 0);

                leftPoint = curPeak.start;
                rightPoint = curPeak.end;


                // find peaks
                lastPeak = curPeak;

                // Pulls in following riders that touch or overlap, stopping at the first gap.
                while (lastPeak != rightRider)  // go up in peaks till we find peak with left.start > current right.end...
                {
                    if (lastPeak.end.X < GetNextPeak(m_peakList, lastPeak).start.X)
                    {
                        break; // stop search
                    }
                    lastPeak = GetNextPeak(m_peakList, lastPeak);
                    rightPoint = lastPeak.end;
                }

                double limitTimeLeft, limitTimeRight;
                bool skimFound = true;

                while (true)
                {
                    // from top to left ...
                    if (curPeak == leftRider)
                    {
                        limitTimeLeft = localMainPeak.max.X; // this is our start point
                    }
                    else
                    {
                        limitTimeLeft = GetPrevPeak(m_peakList, curPeak).end.X;
                    }

                    if (lastPeak == rightRider)
                    {
                        limitTimeRight = localMainPeak.end.X;  // Max is the limit times...
                    }
                    else
                    {
                        limitTimeRight = GetNextPeak(m_peakList, lastPeak).start.X;
                    }

/*----------------------------------------------------------------------------
   from left to right width maximum of curvature, limit by higher time margin
   of right peak ONLY, we go upwards ...
----------------------------------------------------------------------------*/
                    skimmingProcedure.FixLeftTime(leftPoint.X);
                    double slopeLeft, lastSlopeLeft = slopeLeft = skimmingProcedure.GetSlopeLeft();
                    
                    // Moves the left point back while the slope does not drop, towards the slope
                    // maximum.
                    if (leftPoint.X > limitTimeLeft)
                    {
                        do {
                            lastSlopeLeft = slopeLeft;
                            if (!skimmingProcedure.GetPrevPointLeft(ref leftPoint))
                            {
                                break;
                            }
                            slopeLeft = skimmingProcedure.GetSlopeLeft();
                        } while (leftPoint.X > limitTimeLeft && slopeLeft >= lastSlopeLeft);
                    }

 /*----------------------------------------------------------------------------
   Now down: RIGHT with Time Constraint leftPeak.end.X
----------------------------------------------------------------------------*/
                    skimmingProcedure.FixRightTime(rightPoint.X);
                    double slopeRight, lastSlopeRight = slopeRight = skimmingProcedure.GetSlopeRight();
                    // rightPoint normally lies before limitTimeRight, so this branch usually does
                    // not run and the right point stays at the rider end.
                    if (rightPoint.X > limitTimeRight)
                    {

                        do {
                            lastSlopeRight = slopeRight;
                            if (!skimmingProcedure.GetNextPointRight(ref rightPoint))
                            {
                                break;
                            }
                            slopeRight = skimmingProcedure.GetSlopeRight();
                        } while (rightPoint.X < limitTimeRight && slopeRight <= lastSlopeRight);
                    }

                    tempRightPoint = rightPoint;  // move left and right from there ...

/*----------------------------------------------------------------------------
   detect bestfit function
   counter is used to allow a few errors due some waves/noise in the spline
   accepted range for error is 3 points
----------------------------------------------------------------------------*/

                    double bestValue = double.NaN;
                    int counterValueLeft = 0;
                    
                    do {
   
                        rightPoint = tempRightPoint; // start point to go from right to left

                        skimmingProcedure.FixRightTime(rightPoint.X);
                        slopeRight = skimmingProcedure.GetSlopeRight();
                        int counterValueRight = 0;

                        do {
                            // A candidate is accepted only if its left slope is no larger than the
                            // best left slope so far.
                            if (double.IsNaN(bestValue) || slopeLeft <= bestValue)
                            {
//                              compute candidate
                                if (computeSkimFunction(leftPoint, slopeLeft, rightPoint,
                                                        slopeRight, candidatePeak, RIDERDOWN)
                                    && skimmingProcedure.IsSkimFunctionValid(candidatePeak))
                                {
/*----------------------------------------------------------------------------
 Store Values for best skim
----------------------------------------------------------------------------*/
                                    bestValue = slopeLeft;
                                    skimFistPoint = candidatePeak.skimFixPointStart;
                                    skimLastPoint = candidatePeak.skimFixPointEnd;
                                    slopeStart = candidatePeak.skimStartSlope;
                                    slopeEnd = candidatePeak.skimEndSlope;
                                    isAValleyTypeSkim = ((candidatePeak.type & RIDERSKIM_AB) != 0);
                                    skimLeftPoint = leftPoint;
                                }
                            }

                            lastSlopeRight = slopeRight;
                            if (!skimmingProcedure.GetNextPointRight(ref rightPoint))
                            {
                                break;
                            }
                            slopeRight = skimmingProcedure.GetSlopeRight();

                            if (slopeRight > lastSlopeRight)
                            {
                                counterValueRight = 0;
                            }
                            else
                            {
                                counterValueRight++;
                            }
                        } while (rightPoint.X <= limitTimeRight && counterValueRight < 3);

                        lastSlopeLeft = slopeLeft;
                        if (!skimmingProcedure.GetPrevPointLeft(ref leftPoint))
                        {
                            break;
                        }
                        slopeLeft = skimmingProcedure.GetSlopeLeft();

                        if (slopeLeft < lastSlopeLeft)
                        {
                            counterValueLeft = 0;
                        }
                        else
                        {
                            counterValueLeft++;
                        }
                    } while (leftPoint.X >= limitTimeLeft && counterValueLeft < 3);

                // if there no skim function found: quit
                    if (double.IsNaN(bestValue))
                    {
                        if (leftRider == rightRider)
                        {
                            return false;
                        }
                        skimFound = false;
                        break;
                    }

// check range for left/right 
//     find nearby rider matching range, if we leave the "target-range"
//     left  - limited by left property of left rider   check left rider
//     right - limited by peaks time, moving started and found function outside start
//     move left on...

                    if (lastPeak != rightRider && skimLastPoint.X >= GetNextPeak(m_peakList, lastPeak).start.X)
                    {
                        lastPeak = GetNextPeak(m_peakList, lastPeak);

                        leftPoint = curPeak.start;
                        rightPoint = lastPeak.end;
                    }
                    else if (curPeak == leftRider || !(GetPrevPeak(m_peakList, curPeak).end.X >= skimLeftPoint.X))
                    {
//  The following is either a leading blob or no valid skim was found
//  -> found a valid skim; break out 
                        break;
                    }
                    else
                    {
                        curPeak = GetPrevPeak(m_peakList, curPeak);
                        leftPoint = curPeak.start;
                        rightPoint = lastPeak.end;
                    }
 
                }  // const while

                if (skimFound)
                {
/*---------------------------------------------------------------------------- 
  check baseline points limits are set accordingly; function is valid for 
  either peak...
----------------------------------------------------------------------------*/

                    curPeak.start = skimFistPoint;
                    lastPeak.end = skimLastPoint;

                    firstPeak = curPeak;
                    do {
                        firstPeak.skimFixPointStart = skimFistPoint;
                        firstPeak.skimFixPointEnd = skimLastPoint;
                        firstPeak.skimStartSlope = slopeStart;
                        firstPeak.skimEndSlope = slopeEnd;
                        firstPeak.type |= RIDERSKIM_EXP; // we do have a skim 
                        if (isAValleyTypeSkim)
                        {
                            firstPeak.type |= RIDERSKIM_AB; // ... its an ...AB Type Skim ...
                        }
                        else
                        {
                            firstPeak.type &= ~RIDERSKIM_AB; // ... its not an ...AB Type Skim ...
                        }

                        if (firstPeak == lastPeak)
                        {
                            break;
                        }
                        else
                        {
                            firstPeak = GetNextPeak(m_peakList, firstPeak);
                        }
                    }
                    while (firstPeak != null); // scan from left to right; stop @ lastPeak
                }

                if (lastPeak == rightRider)
                {
                    break;
                }

                curPeak = GetNextPeak(m_peakList, lastPeak);
            } // end outmost while
            while (curPeak != null);

            return true;
        }

        /// <summary>
        /// Walks the peak list in groups: a run of RIDERUP peaks, the main peak that follows, then
        /// a run of RIDERDOWN peaks. Each run is skimmed against that main peak according to the
        /// skim mode at the main peak's apex.
        /// </summary>
        private void CheckAndComputeRiderSkim()
        {
            ClassicPeak firstPeak = m_peakList[0];
            ClassicPeak curPeak;  // helper variables...
            ClassicPeak firstRider;
            ClassicPeak lastRider;

            while (firstPeak != null)
            { 
                // iterate while there are pekas...
                curPeak = firstPeak;
                firstRider = firstPeak;
                lastRider = firstPeak;
                while (curPeak != null && (curPeak.type & RIDERUP) != 0)
                {
                    // find riderup's
                    lastRider = curPeak;
                    curPeak = GetNextPeak(m_peakList, curPeak);
                }

                if (curPeak == null)
                {
                    // A list that ends inside a run of up-riders has no main peak, so those riders
                    // are left unskimmed.
                    return; // no rider anymore present...
                }

                // do a skim from right end to last peaks up to a main ...
                if (curPeak != firstPeak)
                {
                    // there are riders up to nextpeak1...
                    firstPeak = curPeak;  // continue with found peak
    
                    int skimMode = GetRiderSkimMode(firstPeak.max.X);

                    if (skimMode != (int)SkimFunctionModeEN.skimNONE)
                    {
                        skimRiderUp(firstRider, lastRider, firstPeak, skimMode);
                    }
                }

                // and now down ...
                curPeak = GetNextPeak(m_peakList, curPeak); // behind to right end...
                // If the main peak is the last peak, both rider variables become null and the
                // down-skim is skipped.
                firstRider = lastRider = curPeak; // just init
                while (curPeak != null && (curPeak.type & RIDERDOWN) != 0)
                { // find ... riderdown's
                    lastRider = curPeak;
                    curPeak = GetNextPeak(m_peakList, curPeak);
                }

                if (firstRider != null && (firstRider.type & RIDERDOWN) != 0)
                { // there are riders down after nextpeak1...
                    // The skim mode is read at the main peak's apex, not at the riders' times.
                    int skimMode = GetRiderSkimMode(firstPeak.max.X);

                    if (skimMode != (int)SkimFunctionModeEN.skimNONE)
                    {
                        skimRiderDown(firstRider, lastRider, firstPeak, skimMode);
                    }
                } // just continue (self recursive) with next all-peak

                // The next group starts at the first peak that is not a down-rider.
                firstPeak = curPeak;
            } // outmost while
        }

        /*-------------------------------------------------------------------
        Routine:  detectWaterDip

        The Label water dip is used because this method was intended as a
        quick preselect for pureWaterDip, Moreover the Vacancy Dip was
        historically connected with the bleeding algorithm and the more
        extended Vacancy Corrections of the Chromeleon derivatives based
        of this peak detection.
      -------------------------------------------------------------------*/

        public bool detectWaterDip(ref double startDetect, ref double endDetect, ref double splineWeight, ref double waterDipEnd)
        {
            // Returns false without running detection when no water-dip time limits are
            // configured. On success the range from the start time to the end of the dip is
            // blocked for peak detection.
            bool status = GetWaterDipTimeLimits(ref startDetect, ref endDetect);

            if (!status) // no limits found, no setting available
            {
                return false;
            }

            WaterDipDetect detector = new WaterDipDetect();
       
            try
            {
                detector.SetRawDataCache(startDetect, endDetect, m_Signal);
                detector.computeSpline(ref splineWeight);
                detector.detect();

                if (detector.IsWaterDipFound())
                {
                    waterDipEnd = detector.GetWaterDipEndTime();
                    // Blocks the range from the detection start to the end of the dip.
                    SetInhibitRange(startDetect, waterDipEnd);
                    return true;
                }
            }
            catch (CancelException)
            {}
            return false;
        
        }
        private void detectWaterDip()
        {
            double startDetect, endDetect;
            double splineWeight;
            double waterDipEnd;

            // By default detection covers the whole time axis, with a spline weight of 0.
            // GetWaterDipTimeLimits may narrow this range.
            startDetect = m_SignalTimeAxisMin;
            endDetect = m_SignalTimeAxisMax;
            splineWeight = 0;
            waterDipEnd = m_SignalTimeAxisMin;

            detectWaterDip(ref startDetect, ref endDetect, ref splineWeight, ref waterDipEnd);
        }
    }
}
