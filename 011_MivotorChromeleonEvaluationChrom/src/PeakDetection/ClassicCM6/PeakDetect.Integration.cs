/*
 * Integrates detected peaks and computes their shape measures. IntegratePeakList drives the work
 * in this order: apex, area and height for every peak, then subtraction of rider areas from their
 * main peaks. It then computes 10% and 50% height points, tangents and reject flags for
 * non-riders, and finally reorders rider neighbours whose apexes are out of sequence. The order
 * matters: height must exist before the relative-height points, and those points feed the tangent
 * search and its validity check. The tangent search shares the adj_ fields with getSlope and
 * getEndSlope, and it temporarily overrides pd_parP.item.filter and noise. Peak-table matching
 * applies manual assignments first, then PeakMatcher, and copies component types back by list
 * index.
 */
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
    internal partial class PeakDetect
    {
        /// <summary>
        /// Checks whether the tangent stored in eqP crosses the axis inside a window mirrored about
        /// the 10% reference point on the chosen flank. It returns false only when computeAxisCross
        /// fails or the crossing lies outside that window. startTime receives the reference time
        /// that was used, or stays NaN when no reference was found; the caller restarts its tangent
        /// search from that time only when it is not NaN.
        /// </summary>
        private bool IsPeakShapeTangentValid(ClassicPeak peak, eqST eqP, bool isLeftShapeFL, ref double startTime)
        {
            // NaN is the signal to the caller that no reference point exists, so no second search
            // is attempted.
            startTime = double.NaN;

            // The idea is to make some checks if the tangents are valid. The first valid
            // fit point before or after the peak maximum is remembered.  Close to boundary
            // points were ignored. Tangent must not end up after/before peak maximum
            if (isLeftShapeFL)
            {
                // A known 10% point is used directly; the branch below is the fallback used when
                // the relative-height search found no crossing.
                if (!double.IsNaN(peak.left_10pc.X))
                {
                    startTime = peak.left_10pc.X;

                    double x1 = peak.left_10pc.X;
                    double y1 = peak.left_10pc.Y;
                    // The valid window runs from the apex back by twice this distance. Example:
                    // apex 5.0, 10% point 4.6, delta 0.4, so a crossing must satisfy 4.2 < X <
                    // 5.0.
                    double delta10Pc = peak.max.X - peak.left_10pc.X;

                    // the axis cross must be inside the 10pc area
                    DataPoint xYPoint = new DataPoint(0, 0); // returns the axis cross
                    if (!computeAxisCross(eqP.time, eqP.u, eqP.slope, x1, y1, 0, ref xYPoint))
                        return false;

                    // check if cross point x is outside 10pc point - this is invalid
                    if ((xYPoint.X >= peak.max.X) || (xYPoint.X <= (x1 - delta10Pc)))
                        return false;
                }
                else
                {
                    // The fallback scans forward from the sample at or just before the peak start
                    // until the signal has moved at least 10% of the start-to-apex height away
                    // from the start level.
                    int index = m_Signal.IndexAtOrBefore(peak.start.X + TIME_EPSILON());
                    DataPoint myPoint = m_Signal[index];
                    double timePoint = myPoint.X;

                    // 10% of the height of the peak
                    double height = Math.Abs(peak.max.Y - peak.start.Y);
                    // Example: start.Y 0 and max.Y 100 give a threshold of 10, so the first sample
                    // whose |0 - Y| is at least 10 is taken.
                    double NPzehn = height * 0.1;
                    double uNP = peak.start.Y;

                    // The threshold is tested before advancing, so the first pass compares the
                    // start level with itself; with zero height the threshold is 0 and the start
                    // sample itself is accepted.
                    for (; (timePoint < peak.max.X); )
                    {
                        if (Math.Abs(peak.start.Y - uNP) >= NPzehn)
                            break;

                        index++;
                        myPoint = m_Signal[index];
                        timePoint = myPoint.X;
                        DataPoint dp = m_Signal[index];
                        uNP = dp.Y;
                    }

                    // If the scan reached the apex without meeting the threshold, startTime stays
                    // NaN and the method falls through to return true.
                    if (timePoint < peak.max.X)
                    {
                        // now a usable point was found
                        startTime = timePoint;

                        // As in the 10% branch, the window is mirrored about the found sample: it
                        // extends from the apex back to timePoint minus this distance.
                        double deltaNP = peak.max.X - timePoint;

                        // the axis cross must be inside the 10pc area
                        DataPoint xYPoint = new DataPoint(0, 0); // returns the axis cross
                        if (!computeAxisCross(eqP.time, eqP.u, eqP.slope, timePoint, uNP, 0, ref xYPoint))
                            return false;

                        // check if cross point x is outside 10pc point - this is invalid
                        if ((xYPoint.X >= peak.max.X) || (xYPoint.X <= (timePoint - deltaNP)))
                            return false;
                    }
                }
            }
            else
            {
                // The right flank mirrors the left: the window lies after the apex, and its far
                // edge is the 10% point plus its distance from the apex.
                if (!double.IsNaN(peak.right_10pc.X))
                {
                    startTime = peak.right_10pc.X;

                    double x1 = peak.right_10pc.X;
                    double y1 = peak.right_10pc.Y;
                    // Example: apex 5.0, right 10% point 5.5, delta 0.5, so a crossing must
                    // satisfy 5.0 < X < 6.0.
                    double delta10Pc = peak.right_10pc.X - peak.max.X;

                    // the axis cross must be inside the 10pc area
                    DataPoint ccPoint = new DataPoint(0, 0); // returns the axis cross
                    if (!computeAxisCross(eqP.time, eqP.u, eqP.slope, x1, y1, 0, ref ccPoint))
                        return false;

                    // check if cross point is outside 10pc point - this is invalid
                    if ((ccPoint.X <= peak.max.X) || (ccPoint.X >= (x1 + delta10Pc)))
                        return false;
                }
                else
                {
                    // The fallback scans backward from the sample at or before the peak end toward
                    // the apex.
                    int index = m_Signal.IndexAtOrBefore(peak.end.X + TIME_EPSILON());
                    DataPoint myPoint = m_Signal[index];
                    double timePoint = myPoint.X;

                    // 10% of the height of the peak
                    double height = Math.Abs(peak.max.Y - peak.end.Y);
                    double NPzehn = height * 0.1;
                    double uNP = peak.end.Y;

                    // At index 0 there is no earlier sample, so the loop is skipped and the end
                    // sample is kept.
                    if (index > 0)
                    {
                        for (; ; )
                        {
                            index--;

                            myPoint = m_Signal[index];
                            timePoint = myPoint.X;
                            uNP = m_Signal[index].Y;

                            // The loop stops when the distance from the end level is strictly
                            // greater than 10% of the height, at the first sample, or on reaching
                            // the apex. The left flank uses >= instead.
                            if ((Math.Abs(peak.end.Y - uNP) > NPzehn) || (0 == index) || (timePoint <= peak.max.X))
                                break;
                        }
                    }

                    // A point is usable only strictly between apex and end; hitting the apex or
                    // never leaving the end sample leaves startTime NaN.
                    if ((timePoint > peak.max.X) && (timePoint < peak.end.X))
                    {
                        // now a usable point was found
                        startTime = timePoint;

                        double deltaNP = timePoint - peak.max.X;

                        // the axis cross must be inside the 10pc area
                        DataPoint ccPoint = new DataPoint(0, 0); // returns the axis cross
                        if (!computeAxisCross(eqP.time, eqP.u, eqP.slope, timePoint, uNP, 0, ref ccPoint))
                            return false;

                        // check if cross point is outside 10pc point - this is invalid
                        if ((ccPoint.X <= peak.max.X) || (ccPoint.X >= (timePoint + deltaNP)))
                            return false;
                    }
                }
            }

            // True also covers the case where no reference point was found, so a missing point
            // never rejects a tangent.
            return true;
        }

        /// <summary>
        /// Fills eqLeftP and eqRightP, each skipped when null, with a point and slope describing
        /// the flank tangents. With the flag field set, PeakTangents does the work. Otherwise each
        /// flank is walked outward from the apex using getSlope or getEndSlope until the slope has
        /// stopped steepening for filterCount consecutive samples. Returns false when a flank
        /// search runs to the peak boundary or the apex.
        /// </summary>
        private bool computePeakShapeTangent(ClassicPeak peak, eqST eqLeftP,
            eqST eqRightP, bool checkValidTangentFL)
        {
            // In this path the return value demands both tangents, even when one equation object
            // is null and therefore not filled.
            if (m_UseCM7_17357_Fix)
            {
                var tangents = new PeakTangents(m_Signal, peak.start.X, peak.max.X, peak.end.X);
                if ((eqLeftP != null) && (tangents.LeftTangent.HasValue))
                {
                    var leftTangent = tangents.LeftTangent.Value;
                    // The left equation is anchored at the tangent's start point and the right
                    // one, below, at its end point.
                    setEquationVars(leftTangent.Start.X, leftTangent.Start.Y, leftTangent.Slope, eqLeftP);
                }

                if ((eqRightP != null) && (tangents.RightTangent.HasValue))
                {
                    var rightTangent = tangents.RightTangent.Value;
                    setEquationVars(rightTangent.End.X, rightTangent.End.Y, rightTangent.Slope, eqRightP);
                }

                return (tangents.LeftTangent.HasValue) && (tangents.RightTangent.HasValue);
            }

            // Number of consecutive samples without further steepening that confirm a tangent
            // point.
            const int filterCount = 3;

            // compute peak shape tangents
            double m;

            // m is the width at 50% height, or 0 when either 50% point is missing or the two are
            // out of order.
            if ((double.IsNaN(peak.left_50pc.X)) ||
                (double.IsNaN(peak.right_50pc.X)) ||
                (peak.left_50pc.X >= peak.right_50pc.X))
            {
                m = 0;
            }
            else
            {
                m = peak.right_50pc.X - peak.left_50pc.X;
            }

            // filter so waehlen, dass die signal verbreiterung durch den filter
            // unerheblich wird
            var parTmpFilter = pd_parP.item.filter;
            // Both values are restored before each flank block exits, on success and on failure,
            // because the slope helpers read them from the shared parameter item.
            var parTmpNoise = pd_parP.item.noise;

            if (eqLeftP != null)
            {
                // The filter is tied to the peak width. Example: a 50% width of 0.5 gives a filter
                // of 0.1. Without that width, a start-to-apex distance of 2.0 gives 0.1.
                pd_parP.item.filter = (m > 0) ? (m / 5.0) : ((peak.max.X - peak.start.X) / 20.0);

                // noise reduzieren, um z.B. positiv minimum im ps tail zu unterdruecken
                var currentNoise = peak.height;
                // Without a height, the apex height is measured above the straight line from start
                // to end. Example: start (1,10), end (3,30), max (2,120): the line gives 20 at
                // time 2, so the value is 100.
                if (double.IsNaN(currentNoise))
                {
                    if (peak.end.X > peak.start.X)
                    {
                        currentNoise = peak.max.Y - (peak.start.Y +
                            ((peak.max.X - peak.start.X) * ((peak.end.Y - peak.start.Y) / (peak.end.X - peak.start.X))));
                    }
                }

                // A zero or NaN height leaves the noise parameter unchanged.
                if ((!double.IsNaN(currentNoise)) && (currentNoise != 0))
                    pd_parP.item.noise = Math.Abs(currentNoise) / PAPEfak;

                //parasch_alt
                //===========
                adj_abszeitIdx = m_Signal.IndexAtOrBefore(peak.max.X + TIME_EPSILON());
                // The adj_ fields are the shared cursor: they are set before every getSlope or
                // getEndSlope call, so the search must update index, time and value together.
                adj_abszeit = m_Signal[adj_abszeitIdx].X;
                adj_uact = m_Signal[adj_abszeitIdx].Y;
                double new_slope = getSlope();

                int case_count = 0;
                // The walk goes backward from the apex sample toward the peak start.
                while (adj_abszeit > peak.start.X)
                {
                    double old_slope = new_slope;            // altes new ist neues old, fuer Vergleich
                    // old_abszeitIdx holds the previous sample's time, not its index;
                    // setEquationVars receives it as the tangent time.
                    double old_abszeitIdx = adj_abszeit;
                    double old_uact = adj_uact;

                    adj_abszeitIdx--;
                    DataPoint dp = m_Signal[adj_abszeitIdx];
                    adj_abszeit = dp.X;
                    adj_uact = dp.Y;
                    new_slope = getSlope();

                    // For a positive peak a slope larger than the previous one means the flank is
                    // still steepening, so confirmation restarts. A negative peak uses the
                    // opposite comparison.
                    if ((((peak.type & IsNEGATIV) == 0) && (new_slope > old_slope)) ||
                        (((peak.type & IsNEGATIV) != 0) && (new_slope < old_slope)))  // zaehlen, das schon 3 mal bergauf gist
                    {
                        case_count = 0;
                        continue;
                    }

                    // Only the first sample of a non-steepening run is recorded, so the tangent
                    // sits where steepening stopped, not where confirmation completed.
                    if (case_count == 0)
                        setEquationVars(old_abszeitIdx, old_uact,
                                        old_slope, eqLeftP);

                    // After three confirming samples the search ends with case_count equal to
                    // filterCount, which the validity check below requires.
                    if (++case_count >= filterCount)    // 1+
                        break;
                }

                double xYPoint = double.NaN;
                // A second search runs only for a confirmed tangent that IsPeakShapeTangentValid
                // rejects while returning a reference time. It restarts at that time and walks
                // toward the apex.
                if (checkValidTangentFL && (case_count >= filterCount) && !IsPeakShapeTangentValid(peak,
                    eqLeftP, true, ref xYPoint) && !double.IsNaN(xYPoint))
                {
                    // the found tangent is not valid, continue first valid tangent search
                    adj_abszeitIdx = m_Signal.IndexAtOrBefore(xYPoint + TIME_EPSILON());
                    adj_abszeit = m_Signal[adj_abszeitIdx].X;
                    adj_uact = m_Signal[adj_abszeitIdx].Y;
                    // getEndSlope is used here because this walk moves forward in time, the
                    // reverse of the first search.
                    new_slope = getEndSlope();

                    case_count = 0;
                    while (adj_abszeit < peak.max.X)
                    {
                        double old_abszeitIdx = adj_abszeit;
                        double old_uact = adj_uact;
                        double old_slope = new_slope;

                        adj_abszeitIdx++;
                        DataPoint dp = m_Signal[adj_abszeitIdx];
                        adj_abszeit = dp.X;
                        adj_uact = dp.Y;
                        new_slope = getEndSlope();

                        if ((((peak.type & IsNEGATIV) == 0) && (new_slope > old_slope)) ||
                            (((peak.type & IsNEGATIV) != 0) && (new_slope < old_slope)))  // zaehlen, das schon 3 mal bergauf gist
                        {
                            case_count = 0;
                            continue;
                        }

                        if (case_count == 0)
                            setEquationVars(old_abszeitIdx, old_uact,
                                            old_slope, eqLeftP);

                        if (++case_count >= filterCount)    // 1+
                            break;
                    }

                    pd_parP.item.filter = parTmpFilter;
                    pd_parP.item.noise = parTmpNoise;

                    // Reaching the apex without confirming a tangent makes the whole computation
                    // fail, though eqLeftP may still hold a partial candidate.
                    if (adj_abszeit >= peak.max.X)
                        return false;
                }
                else
                {
                    pd_parP.item.filter = parTmpFilter;
                    pd_parP.item.noise = parTmpNoise;
                    // The first search failed if it ran back to the peak start.
                    if (adj_abszeit <= peak.start.X)
                        return false;
                }
            }

            if (eqRightP != null)
            {
                // The right flank mirrors the left: the first walk goes forward from the apex with
                // getEndSlope, and the filter uses the apex-to-end distance.
                pd_parP.item.filter = (m > 0) ? (m / 5.0) : ((peak.end.X - peak.max.X) / 20.0);

                // noise reduzieren, um z.B. positiv minimum im ps tail zu unterdruecken
                var currentNoise = peak.height;
                if (double.IsNaN(currentNoise))
                {
                    if (peak.end.X > peak.start.X)
                    {
                        currentNoise = peak.max.Y - (peak.start.Y +
                            ((peak.max.X - peak.start.X) * ((peak.end.Y - peak.start.Y) / (peak.end.X - peak.start.X))));
                    }
                }

                if ((!double.IsNaN(currentNoise)) && (currentNoise != 0))
                    pd_parP.item.noise = Math.Abs(currentNoise) / PAPEfak;

                //parasch_alt
                //===========
                adj_abszeitIdx = m_Signal.IndexAtOrBefore(peak.max.X + TIME_EPSILON());
                adj_abszeit = m_Signal[adj_abszeitIdx].X;
                adj_uact = m_Signal[adj_abszeitIdx].Y;
                double new_slope = getEndSlope();

                int case_count = 0;
                while (adj_abszeit < peak.end.X)
                {
                    double old_abszeitIdx = adj_abszeit;
                    double old_uact = adj_uact;
                    double old_slope = new_slope;

                    adj_abszeitIdx++;
                    DataPoint dp = m_Signal[adj_abszeitIdx];
                    adj_abszeit = dp.X;
                    adj_uact = dp.Y;
                    new_slope = getEndSlope();

                    // On the falling flank of a positive peak the slope grows more negative while
                    // steepening, so a smaller slope restarts confirmation.
                    if ((((peak.type & IsNEGATIV) == 0) && (new_slope < old_slope)) ||
                        (((peak.type & IsNEGATIV) != 0) && (new_slope > old_slope)))  // zaehlen, das schon 3 mal bergauf gist
                    {
                        case_count = 0;
                        continue;
                    }

                    if (case_count == 0)
                        setEquationVars(old_abszeitIdx, old_uact,
                                            old_slope, eqRightP);

                    if (++case_count >= filterCount)    // 1+
                        break;
                }

                double xYPoint = double.NaN;
                // The re-search is triggered as on the left, and then walks backward from the
                // reference time toward the apex with getSlope.
                if (checkValidTangentFL && (case_count >= filterCount) && !IsPeakShapeTangentValid(peak,
                    eqRightP, false, ref xYPoint) && !double.IsNaN(xYPoint))
                {
                    // the found tangent is not valid, continue first valid tangent search
                    adj_abszeitIdx = m_Signal.IndexAtOrBefore(xYPoint + TIME_EPSILON());
                    adj_abszeit = m_Signal[adj_abszeitIdx].X;
                    adj_uact = m_Signal[adj_abszeitIdx].Y;
                    new_slope = getSlope();

                    case_count = 0;
                    while (adj_abszeit > peak.max.X)
                    {
                        double old_slope = new_slope;
                        double old_abszeitIdx = adj_abszeit;
                        double old_uact = adj_uact;

                        adj_abszeitIdx--;
                        DataPoint dp = m_Signal[adj_abszeitIdx];
                        adj_abszeit = dp.X;
                        adj_uact = dp.Y;
                        new_slope = getSlope();

                        if ((((peak.type & IsNEGATIV) == 0) && (new_slope < old_slope)) ||
                            (((peak.type & IsNEGATIV) != 0) && (new_slope > old_slope)))  // zaehlen, das schon 3 mal bergauf gist
                        {
                            case_count = 0;
                            continue;
                        }

                        if (case_count == 0)
                            setEquationVars(old_abszeitIdx, old_uact,
                                            old_slope, eqRightP);

                        if (++case_count >= filterCount)    // 1+
                            break;
                    }

                    pd_parP.item.filter = parTmpFilter;
                    pd_parP.item.noise = parTmpNoise;

                    // Reaching the apex during the re-search means no valid right tangent exists.
                    if (adj_abszeit <= peak.max.X)
                        return false;
                }
                else
                {
                    pd_parP.item.filter = parTmpFilter;
                    pd_parP.item.noise = parTmpNoise;
                    // The first right search failed if it ran to the peak end.
                    if (adj_abszeit >= peak.end.X)
                        return false;
                }
            }

            // Reached only when each requested flank produced a confirmed tangent.
            return true;
        }

        /// <summary>
        /// Runs the classic tangent search with validity checking and stores both tangent points
        /// and slopes on the peak.
        /// </summary>
        private bool computeBaseWidth(ClassicPeak p)
        {
            eqST leftEq = new eqST();
            eqST rightEq = new eqST();

            // immer erst zuruecksetzen, diese werte duerfen nur im erfolgsfall gesetzt sein
            p.left_tngt.X = double.NaN;
            p.left_tngt.Y = double.NaN;
            p.right_tngt.X = double.NaN;
            p.right_tngt.Y = double.NaN;
            p.left_tngt_slope = double.NaN;
            p.right_tngt_slope = double.NaN;

            // On failure the method returns before any tangent field is written.
            if (!computePeakShapeTangent(p, leftEq, rightEq, true))
                return false;

            // Each equation's time and u become the tangent point, and its slope is stored beside
            // it.
            p.left_tngt.X = leftEq.time;
            p.left_tngt.Y = leftEq.u;
            p.left_tngt_slope = leftEq.slope;
            p.right_tngt.X = rightEq.time;
            p.right_tngt.Y = rightEq.u;
            p.right_tngt_slope = rightEq.slope;

            return true;
        }

        /// <summary>
        /// Computes tangents for every non-rider peak. Failures are ignored here and leave that
        /// peak's tangent fields at NaN.
        /// </summary>
        public void ComputeInflectionPoints()
        {
            foreach (ClassicPeak peak in m_peakList)
            {
                // disable riders
                if ((peak.type & IsRIDER) == 0)
                    computeBaseWidth(peak);
            }
        }

        /// <summary>
        /// Evaluates the line fitted by the last ComputeNoise call; time is relative to that call's
        /// window start, not absolute.
        /// </summary>
        private double uRegression(double time)
        {
            return m_NoiseOffset + time * m_NoiseSlope;
        }

        /// <summary>
        /// Measures noise as the spread of residuals around a least-squares line over [startTime,
        /// startTime + width]. The fitted slope and offset stay in m_NoiseSlope and m_NoiseOffset
        /// for uRegression. The result is never below MINENDPROZ * oneRawUnit.
        /// </summary>
        private double ComputeNoise(double startTime, double width)
        {
            // Regressionsgerade berechnen
            double sumX, sumY, sumXY, sumXX;
            sumY = sumX = sumXY = sumXX = 0;
            int nr_samples = 0;

            // Clamping keeps the index lookup inside the signal's time axis.
            if (startTime < m_SignalTimeAxisMin)
                startTime = m_SignalTimeAxisMin;

            // The start snaps to the first sample at or after the requested time, so the window
            // begins on a real sample.
            int startIndex = m_Signal.IndexAtOrAfter(startTime - TIME_EPSILON());
            startTime = m_Signal[startIndex].X;
            double uStart = m_Signal[startIndex].Y;
            double endTime = startTime + width;

            for (int index = startIndex; index < m_SignalCount; index++)
            {
                // Integrationsgrenzen
                DataPoint dp = m_Signal[index];
                if (dp.X > endTime)
                    break;

                nr_samples++;

                // Shifting both axes to the first sample keeps the sums small and makes the fitted
                // line relative to the window start.
                double x = dp.X - startTime;
                double y = dp.Y - uStart;

                sumY += y;
                sumX += x;
                sumXX += x * x;
                sumXY += x * y;
            }

            // An empty window yields just the minimum noise floor.
            if (nr_samples == 0)
                return (MINENDPROZ * oneRawUnit);

            double yMean = sumY / nr_samples;
            double xMean = sumX / nr_samples;
            // With one sample the slope cannot be determined, so a flat zero line is used.
            if (nr_samples == 1)
            {
                m_NoiseSlope = m_NoiseOffset = 0;
            }
            else
            {
                // Standard least-squares slope from centred sums: (Sxy - SxSy/n) / (Sxx - Sx²/n).
                double xx_denom = sumXX - sumX * sumX / nr_samples;
                m_NoiseSlope = (sumXY - sumY * sumX / nr_samples) / xx_denom;
                m_NoiseOffset = yMean - m_NoiseSlope * xMean;
            }

            // Streuband berechnen
            double max_res, min_res; max_res = min_res = 0;

            // A second pass over the same samples collects residuals against the fitted line.
            for (int index = startIndex; index < m_SignalCount; index++)
            {
                DataPoint dp = m_Signal[index];
                if (dp.X > endTime)
                    break;

                double x = dp.X - startTime;
                double y = dp.Y - uStart;

                // Both extremes start at 0, so the band always includes zero. Example: residuals
                // from -2 to +3 give a band of 5.
                double residual = y - uRegression(x);
                if (residual > max_res)
                    max_res = residual;
                if (residual < min_res)
                    min_res = residual;
            }

            // The floor keeps a perfectly flat window from reporting zero noise.
            double delta = Math.Abs(max_res - min_res);
            if (delta < MINENDPROZ * oneRawUnit)
                delta = MINENDPROZ * oneRawUnit;

            return delta;
        }

        /// <summary>
        /// Get the rider baseline for a given peak.
        /// </summary>
        /// <param name="peak">The peak for which to get the rider baseline.</param>
        /// <returns>The rider baseline for the given peak.</returns>
        private RiderBaseline GetRiderBaseline(ClassicPeak peak)
        {
            return GetModelRiderBaseline(peak);
        }

        /// <summary>
        /// Riders are measured against their own rider baseline. Other peaks use the baseline
        /// segment that covers the midpoint between start and end.
        /// </summary>
        private IDataPointInterpolation GetEffectiveBaseline(ClassicPeak peak)
        {
            if ((peak.type & IsRIDER) != 0)
                return GetModelRiderBaseline(peak);

            return GetBaseline((peak.start.X + peak.end.X) / 2);
        }

        /// <summary>
        /// Determines the apex point of a peak.
        /// </summary>
        /// <param name="peak">The peak.</param>
        private void ComputeApexPoint(ClassicPeak peak)
        {
            ISignalReader signal = m_Signal;
            IProcessingMethod method = m_ProcessingMethod;
            IDataPointList signalData;
            // Absolute mode searches the raw signal. Relative mode searches the signal minus the
            // effective baseline, so a sloped baseline can move the chosen apex.
            switch (method.RetentionTimeDetermination)
            {
                case RetentionTimeDetermination.Absolute:
                    signalData = signal;
                    break;
                case RetentionTimeDetermination.Relative:
                    IDataPointInterpolation effectiveBaseline = GetEffectiveBaseline(peak);
                    // Coefficients 1 and -1 form signal minus baseline at each point.
                    signalData = new LinearlyCombinedDataPointList(1, signal, -1, effectiveBaseline);
                    break;
                default:
                    throw new InvalidOperationException("Unknown retention time determination value in process method");
            }

            double startTime = peak.start.X;
            double endTime = peak.end.X;
            if ((peak.type & IsRIDER) == 0)
            {
                // Up-riders move the search start to their end, and down-riders move the search
                // end to their start. This keeps the main peak's apex from being taken inside a
                // rider.
                for (int i = 0; i < m_peakList.Count; i++)
                {
                    ClassicPeak otherPeak = m_peakList[i];
                    if (((otherPeak.type & IsRIDER) != 0) &&
                        (otherPeak.start.X >= peak.start.X) &&
                        (otherPeak.end.X <= peak.end.X))
                    {
                        if ((otherPeak.type & RIDERUP) != 0)
                            startTime = Math.Max(otherPeak.end.X, startTime);
                        else if ((otherPeak.type & RIDERDOWN) != 0)
                            endTime = Math.Min(otherPeak.start.X, endTime);
                    }
                }
            }

            // Negative peaks take the minimum in the search range, all others the maximum.
            int indexOfExtremum;
            if ((peak.type & IsNEGATIV) != 0)
                DataPointListUtilities.TryGetIndexOfMinimum(signalData, startTime, endTime, out indexOfExtremum);
            else
                DataPointListUtilities.TryGetIndexOfMaximum(signalData, startTime, endTime, out indexOfExtremum);

            // The apex keeps the raw signal point at the found index, even when the search ran on
            // baseline-corrected data.
            peak.max = signal[indexOfExtremum];
        }

        private double ComputeRawArea(ClassicPeak peak)
        {
            // Area under the raw signal from peak start to end; IntegratePeakList subtracts the
            // baseline area from it.
            return DataPointListUtilities.Integrate(m_Signal, peak.start.X, peak.end.X);
        }

        /// <summary>
        /// Builds the baseline segment covering time from m_baselineList. An entry with pen false
        /// starts a new segment and pen true extends it; the first entry after time closes the
        /// segment. Example: entries at 0 (pen false), 2 (true), 5 (false), 8 (true) and time 3
        /// give the points 0, 2, 5.
        /// </summary>
        private IBaseline GetBaseline(double time)
        {
            Baseline baseline = null;

            foreach (ClassicBaseline classicBaseline in m_baselineList)
            {
                // An entry after time ends the scan; if no segment had started yet, time lies
                // before the baseline and null is returned.
                if (time < classicBaseline.time)
                {
                    if (baseline == null)
                        break;

                    baseline.Add(new DataPoint(classicBaseline.time, classicBaseline.abs));
                    break;
                }

                if (!classicBaseline.pen)
                    baseline = new Baseline();
                baseline.Add(new DataPoint(classicBaseline.time, classicBaseline.abs));
            }

            // When time lies beyond every entry, the last segment is returned without a closing
            // point.
            return baseline;
        }

        /// <summary>
        /// Area under the baseline between peak start and end, or 0 when no baseline exists.
        /// Non-riders look up the segment at the apex time, while GetEffectiveBaseline uses the
        /// start/end midpoint.
        /// </summary>
        private double ComputeBaselineArea(ClassicPeak peak)
        {
            if ((peak.type & IsRIDER) != 0)
            {
                RiderBaseline riderBaseline = GetModelRiderBaseline(peak);
                if (riderBaseline != null)
                    return riderBaseline.GetArea(peak.start.X, peak.end.X);

                return 0; // better than crashing...
            }

            IBaseline baseline = GetBaseline(peak.max.X);
            if (baseline != null)
                return baseline.GetArea(peak.start.X, peak.end.X);

            return 0; // better than crashing...
        }

        private void ComputeHeight(ClassicPeak peak)
        {
            // Height is the absolute vertical distance from the apex to the effective baseline at
            // the apex time; with no baseline the previous height is kept.
            var baselinePeakHeight = GetEffectiveBaseline(peak);
            if (baselinePeakHeight != null)
                peak.height = Math.Abs(peak.max.Y - baselinePeakHeight.SignalValue(peak.max.X));
        }

        /// <summary>
        /// Finds the main peak of a rider by walking along the list. Up-riders look forward past
        /// consecutive RIDERUP peaks, down-riders look backward past consecutive RIDERDOWN peaks.
        /// Returns null when the list ends first and the peak itself when it has neither flag.
        /// </summary>
        private ClassicPeak GetMainPeak(ClassicPeak peak)
        {
            int index = m_peakList.IndexOf(peak);

            if ((peak.type & RIDERUP) != 0)
            {
                // Example: for [R1 up, R2 up, M], starting at R1 the loop passes R2 and stops at
                // M.
                for (; (index < m_peakList.Count) && ((peak.type & RIDERUP) != 0);
                    index++, peak = (index < m_peakList.Count) ? m_peakList[index] : null)
                {
                    // do nothing
                }

                if (index >= m_peakList.Count)
                    peak = null;
            }
            else if ((peak.type & RIDERDOWN) != 0)
            {
                // Example: for [M, R1 down, R2 down], starting at R2 the loop steps back to M;
                // stepping below index 0 yields null.
                for (; (index >= 0) && ((peak.type & RIDERDOWN) != 0); peak = m_peakList[index])
                {
                    index--;

                    if (index >= 0)
                        continue;

                    peak = null;
                    break;
                }
            }
            return peak;
        }

        /// <summary>
        /// Collects the points where the signal crosses the level lines, walking from the start index
        /// towards the end index.
        /// </summary>
        /// <param name="peak">The peak for which to compute the points.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="endIndex">The end index.</param>
        /// <param name="levelLines">The level lines.</param>
        /// <param name="resultPoints">The result points.</param>
        private void CollectRelativeHeightPoints(ClassicPeak peak, int startIndex, int endIndex, RiderBaseline[] levelLines,
            DataPoint?[] resultPoints)
        {
            // Slots start at null so each one records only the first crossing found on this walk.
            for (int i = 0; i < resultPoints.Length; i++)
                resultPoints[i] = null;

            // With equal indices there are no sample pairs, and every slot stays null.
            if (startIndex != endIndex)
            {
                ISignalReader signal = m_Signal;
                // direction is -1 when walking from the apex toward the start and +1 toward the
                // end; the endIndex sample itself is never reached as point1.
                int direction = Math.Sign(endIndex - startIndex);
                int index = startIndex + direction;
                while (index != endIndex)
                {
                    DataPoint point1 = signal[index];
                    DataPoint point0 = signal[index - direction];

                    for (int i = 0; i < levelLines.Length; i++)
                    {
                        // A line already crossed is skipped, so only the crossing nearest the
                        // starting index is kept.
                        if (!resultPoints[i].HasValue)
                        {
                            RiderBaseline levelLine = levelLines[i];

                            // crossing baseline and signal line
                            if ((point0.Y >= levelLine.SignalValue(point0.X)) &&
                                (point1.Y <= levelLine.SignalValue(point1.X)))
                            {
                                DataPoint? crossing = levelLine.ComputeIntersection(
                                    signal[index - direction], point1);
                                if (crossing.HasValue)
                                {
                                    // For a main peak, a crossing inside a rider's time range is
                                    // replaced by the intersection of the level line with that
                                    // rider's baseline. The first such rider in list order wins.
                                    if ((peak.type & IsRIDER) == 0)
                                    {
                                        // adjust crossing with rider edge, if applicable
                                        foreach (ClassicPeak otherPeak in m_peakList)
                                        {
                                            if (((otherPeak.type & IsRIDER) != 0) &&
                                                (otherPeak.start.X < point1.X) && (point1.X < otherPeak.end.X))
                                            {
                                                RiderBaseline riderBaseline = GetRiderBaseline(otherPeak);
                                                crossing = riderBaseline.ComputeIntersection(
                                                    levelLine.StartPoint, levelLine.EndPoint);
                                                break;
                                            }
                                        }
                                    }

                                    resultPoints[i] = crossing;
                                }
                            }
                        }
                    }

                    index += direction;
                }
            }
        }

        /// <summary>
        /// Computes apex, net area and height for each peak, then subtracts rider areas from their
        /// main peaks. Next it derives relative-height points, tangents and reject flags for
        /// non-riders, and finally swaps neighbouring entries whose apexes are out of time order.
        /// </summary>
        private void IntegratePeakList()
        {
            // Integration der Peaks
            foreach (ClassicPeak peak in m_peakList)
            {
                // The apex must come first, since the baseline area, the height and the later
                // width checks all read peak.max.
                ComputeApexPoint(peak);

                ComputeRawArea(peak);
                // Net area is raw area minus baseline area; its absolute value is stored so
                // negative peaks get a positive area.
                double area = ComputeRawArea(peak) - ComputeBaselineArea(peak);
                peak.area = Math.Abs(area);

                ComputeHeight(peak);
            }

            // This loop runs after all areas are final, so a rider's own area is complete before
            // it is subtracted from its main peak.
            foreach (ClassicPeak peak in m_peakList)
            {
                // for rider peaks, find main peak and adjust areas thereof
                if ((peak.type & IsRIDER) != 0)
                {
                    ClassicPeak mainPeak = GetMainPeak(peak);
                    if (mainPeak != null)
                        mainPeak.area -= peak.area;
                }
            }

            //---------------------- parameter scale setzen ----------------



            parReset();

            {
                // The order of these fractions matters: ComputeRelativeHeightPoints writes index 0
                // to the 10% fields and index 1 to the 50% fields.
                double[] RELHEIGHTLIST = { 0.1, 0.5 };
                PeakDetectStatusEN detectStatus = PeakDetectStatusEN.FLAT;

                // Check default parameter scaling
                foreach (ClassicPeak peak in m_peakList)
                {
                    // only for NON-RIDER
                    if ((peak.type & IsRIDER) == 0)
                    {
                        // Relative-height points must exist before computeBaseWidth, because the
                        // tangent search reads the 50% width and the validity check reads the 10%
                        // points.
                        ComputeRelativeHeightPoints(peak, RELHEIGHTLIST);
                        computeBaseWidth(peak);
                        // detectStatus starts at FLAT and is passed by reference, so its state
                        // carries from one peak to the next in list order.
                        checkPar(peak.max.X, ref detectStatus);

                        // lose reject flags
                        peak.type &= ~(AREAREJECT + HEIGHTREJECT + WIDTHREJECT);

                        // only for NON-RIDER
                        if ((peak.type & (IsRIDER)) == 0)
                        {
                            // Rejektkriterien
                            if (peak.area < pd_parP.item.minarea)
                                peak.type |= AREAREJECT;
                            // Each reject flag is set independently, so one peak can carry
                            // several.
                            if (peak.height < pd_parP.item.minheight)
                                peak.type |= HEIGHTREJECT;

                            // Die folgenden geometrien sind voellig unabhängig von unseren tangenten.
                            // das sind einfach die peakberge von peakgrundlinie links und rechts bis hoch zum peak.
                            // man kann das ausmessen, wenn man alles nur auf die Peakgrundlinie bezieht (das ist ja eine y-achsen
                            // verschiebung des gesamten koordinatensystems, aber nicht der messen)

                            DataPoint basisLeft = new DataPoint(0, 0);
                            DataPoint peakMidle = new DataPoint(0, 0);
                            DataPoint basisRight = new DataPoint(0, 0);

                            // The triangle base width is preferred. If no triangle is found, the
                            // 50% width scaled by the fixed factor is tested against the same
                            // limit.
                            if (computePeakTriangle(peak, ref basisLeft, ref peakMidle, ref basisRight))
                            {
                                if ((basisRight.X - basisLeft.X) > pd_parP.item.maxwidth)
                                    peak.type |= WIDTHREJECT;
                            }
                            else if (!double.IsNaN(peak.left_50pc.X))
                            {
                                double width = (peak.right_50pc.X - peak.left_50pc.X) * Math.Sqrt(2.888086642599278);
                                if (width > pd_parP.item.maxwidth)
                                    peak.type |= WIDTHREJECT;
                            }
                        }
                    }
                }

                // Reorders riders whose apex comes after the next peak's apex in the list.
                // Contents are swapped with Clone and CopyTo, so list positions and object
                // identities stay, while the data moves between objects.
                foreach (ClassicPeak peak in m_peakList)
                {
                    // rider extension
                    int nrACtPeak = m_peakList.IndexOf(peak) + 1;
                    ClassicPeak nextPeak = (nrACtPeak >= m_peakList.Count) ? null : m_peakList[nrACtPeak];

                    // Only neighbours whose apexes are out of time order are handled.
                    if ((nextPeak != null) && (nextPeak.max.X < peak.max.X))
                    {
                        if ((peak.type & IsRIDER) != 0)
                        {
                            // Peak is rider - look down the rider chain...
                            ClassicPeak prevPeak = peak;
                            for (; ; )
                            {
                                // The backup is taken before the first CopyTo overwrites nextPeak,
                                // so both peaks' data survive the swap.
                                ClassicPeak backup = nextPeak.Clone();

                                prevPeak.CopyTo(nextPeak);
                                backup.CopyTo(prevPeak);

                                // The object at the later position now holds the rider data and is
                                // marked as a down-rider.
                                nextPeak.type &= ~RIDERUP;
                                nextPeak.type |= RIDERDOWN;

                                // Both cursors move one position back, so the earlier-apex data
                                // keeps bubbling backward through the rider chain.
                                nrACtPeak = m_peakList.IndexOf(prevPeak);
                                prevPeak = (nrACtPeak == 0) ? null : m_peakList[nrACtPeak - 1];

                                nrACtPeak = m_peakList.IndexOf(nextPeak);
                                nextPeak = (nrACtPeak == 0) ? null : m_peakList[nrACtPeak - 1];

                                // The chain stops at the list start, at a non-rider, or once
                                // apexes are back in order.
                                if ((nextPeak == null) || (prevPeak == null) ||
                                    ((prevPeak.type & IsRIDER) == 0) || (nextPeak.max.X >= prevPeak.max.X))
                                {
                                    break;
                                }
                            }
                        }
                        else if ((nextPeak.type & IsRIDER) != 0)
                        {
                            // A main peak followed by an earlier-apex rider trades contents with
                            // it. Example: main at index 3 with apex 5.0 and rider at index 4 with
                            // apex 4.8 leave index 3 holding the rider, marked up-rider.
                            ClassicPeak backup = nextPeak.Clone();

                            peak.CopyTo(nextPeak);
                            backup.CopyTo(peak);

                            peak.type &= ~RIDERDOWN;
                            peak.type |= RIDERUP;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds where the signal crosses lines at the given fractions of peak height above the
        /// peak's baseline, on both flanks. It expects at least two fractions: index 0 feeds the
        /// 10% fields and index 1 the 50% fields. Fields with no crossing keep their previous
        /// values.
        /// </summary>
        private void ComputeRelativeHeightPoints(ClassicPeak peak, double[] relHeightList)
        {
            RiderBaseline[] levelLines = new RiderBaseline[relHeightList.Length];

            RiderBaseline riderBaseline;
            if ((peak.type & IsRIDER) != 0)
            {
                riderBaseline = GetRiderBaseline(peak);
            }
            else
            {
                // A non-rider uses a straight line between the baseline samples bracketing its
                // start and end. Without any baseline the method returns and changes nothing.
                IBaseline modelBaseline = GetBaseline(peak.max.X);
                if (modelBaseline == null)
                    return;
                int startIndex =
                    modelBaseline.IndexAtOrBefore(peak.start.X + TIME_EPSILON());
                int endIndex =
                    modelBaseline.IndexAtOrAfter(peak.end.X - TIME_EPSILON());

                riderBaseline = new RiderBaseline(modelBaseline[startIndex], modelBaseline[endIndex]);
            }

            int j;
            for (j = 0; j < levelLines.Length; j++)
            {
                levelLines[j] = riderBaseline.WithOffset(0.0, relHeightList[j] * peak.height);
            }

            double startTime = peak.start.X;
            double endTime = peak.end.X;
            // Both walks start at the apex sample, so each flank records the crossing nearest the
            // apex.
            int indexMax = m_Signal.IndexAtOrBefore(peak.max.X);
            int indexStart = m_Signal.IndexAtOrBefore(startTime + TIME_EPSILON());
            int indexEnd = m_Signal.IndexAtOrAfter(endTime - TIME_EPSILON());

            DataPoint?[] points = new DataPoint?[relHeightList.Length];

            // Walking from the apex toward the start gives the left points.
            CollectRelativeHeightPoints(peak, indexMax, indexStart, levelLines, points);

            if (points[0].HasValue)
                peak.left_10pc = points[0].Value;

            if (points[1].HasValue)
                peak.left_50pc = points[1].Value;

            // The same array is reused for the right flank; CollectRelativeHeightPoints clears it
            // first.
            CollectRelativeHeightPoints(peak, indexMax, indexEnd, levelLines, points);

            if (points[0].HasValue)
                peak.right_10pc = points[0].Value;

            if (points[1].HasValue)
                peak.right_50pc = points[1].Value;
        }

        private void CheckIntegrationLimits()
        {
        }

        /// <summary>
        /// Returns the next peak from a peak list will matching reference time
        /// which was not yet used.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="peaks">The peaks.</param>
        /// <param name="usedPeaks">The already used peaks.</param>
        /// <returns></returns>
        private Peak FindNearestPeak(double time, PeakList peaks, Set<Peak> usedPeaks)
        {
            // Only peaks strictly closer than this fixed tolerance can match. Among those the
            // smallest difference wins, and on a tie the earlier peak in the list is kept.
            double bestDeltaTime = 0.0016666666666666668;
            Peak bestMatchingPeak = null;
            foreach (Peak peak in peaks)
            {
                // A peak already given to an earlier manual assignment cannot be matched again.
                if (usedPeaks.Contains(peak)) 
                    continue;
                double deltaTime = Math.Abs((peak).ReferenceTime - time);
                if (deltaTime < bestDeltaTime)
                {
                    bestDeltaTime = deltaTime;
                    bestMatchingPeak = peak;
                }
            }
            // Null when no unused peak lies within the tolerance.
            return bestMatchingPeak;
        }

        /// <summary>
        /// Matches with a peak table.
        /// </summary>
        private void MatchWithPeakTable()
        {
            // The matcher is built once, from the components not manually assigned, and then
            // reused, so later calls keep that component list.
            if (m_peakMatcher == null)
            {
                IList<IComponent> components =
                    m_ManualComponentAssignmentList.GetNotAssignedComponents(m_ProcessingMethod, m_Model.Channel);
                m_peakMatcher = new PeakMatcher(components);
            }

            // The model peak list must be filled before assignments, because matching works on
            // m_Model.Peaks.
            CopyResultsToModel(m_Model, true);

            PeakList peaks = m_Model.Peaks;

            // Manual assignments are applied before automatic matching.
            AssignManuallyAssignedPeaks(peaks);

            m_peakMatcher.Match(m_Model.Chromatogram, peaks);

            foreach (Peak peak in peaks)
            {
                if (peak.HasValidComponentAssignment)
                {
                    // Component types are copied back by position, which assumes the model peaks
                    // keep the same order as m_peakList; indices outside m_peakList are skipped.
                    int index = peaks.IndexOf(peak);
                    if (index >= 0 && index < m_peakList.Count && peak.AssignedComponent != null)
                    {
                        ClassicPeak classicPeak = m_peakList[index];
                        classicPeak.tableType = peak.AssignedComponent.ComponentType;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each manual assignment, in list order, the nearest unused peak within tolerance.
        /// Example: if two assignments lie near the same peak, the first one takes it and the
        /// second gets the next-nearest peak in tolerance, or none.
        /// </summary>
        private void AssignManuallyAssignedPeaks(PeakList peaks)
        {
            Set<Peak> usedPeaks = new Set<Peak>();
            foreach (ManualComponentAssignment assignment in m_ManualComponentAssignmentList)
            {
                Peak nearestPeak = FindNearestPeak(assignment.ReferenceTime, peaks, usedPeaks);
                if (nearestPeak != null)
                {
                    usedPeaks.Add(nearestPeak);
                    nearestPeak.ComponentAssignment = assignment.CreateComponentAssignment(m_ProcessingMethod.Components, false);
                }
            }
        }

        /// <summary>
        /// These limits scale fixed factors by oneRawUnit; the two curvature limits also divide by
        /// the fixed constant, so every limit follows the signal's raw unit.
        /// </summary>
        private double MAXPESLOPE() { return (100.0) * oneRawUnit; }
        private double MINPESLOPE() { return (PAPEfak) * oneRawUnit; }
        private double MAXPECURVE() { return (1000.0) * (oneRawUnit / 0.0002777777777777778); }
        private double MINPECURVE() { return (0.01) * (oneRawUnit / 0.0002777777777777778); }
        private double PL_CHECK_LIMIT() { return (500.0) * oneRawUnit; }
    }
}
