/*
 * Declares the nested helper types that the classic PeakDetect uses: detection parameter records,
 * the peak record, and small state records. The peak record's uRider and riderSlope give the
 * baseline drawn under a rider. Skimming keeps a left and a right index into the signal, walks
 * them outward from a peak and measures noise-filtered slopes there. It also tests whether a skim
 * curve stays between the signal and the straight baseline. WaterDipDetect fits a smoothing
 * spline, finding its weight by bisection, then takes the lowest minimum and the next curvature
 * change to give the dip end time. CancelException lets these helpers abort a run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
    namespace ClassicCM6
    {
        internal partial class PeakDetect
        {
            /// <summary>
            /// Detection parameters for one setting; the constructor fills every field from class
            /// constants, so any field a setting does not overwrite keeps these defaults.
            /// </summary>
            private class parPDetST
            {
                public double minarea;
                public double minheight;
                public double minwidth;
                public double ridermin;
                public double ratioRider;
                public bool negDetFL;
                public LockBaseline blockBlFL;
                public bool valvalFL;
                public bool inhibitInteg;
                public double noise;
                public double filter;
                public double tailingFactorPeakStart;
                public double tailingFactorPeakEnd;
                public double maxwidth;
                public bool supressNegPeaksFL;

                public parPDetST()
                {
                    SetDefaults();
                }

                private void SetDefaults()
                {
                    minarea = PACURVE;
                    minheight = 0.0;
                    minwidth = 0.00016666666666666666;
                    ridermin = 0.1;
                    ratioRider = BLLIMIT;
                    negDetFL = false;
                    blockBlFL = Mivotor.Chromeleon.Data.LockBaseline.Off;
                    valvalFL = false;
                    inhibitInteg = false;
                    noise = 0.0;
                    filter = STEPuLIMIT;
                    tailingFactorPeakEnd = 0.0;
                    tailingFactorPeakStart = 0.0;
                    supressNegPeaksFL = false;
                    maxwidth = LARGEFLOAT;
                }
            }
            /// <summary>
            /// Tracks the list of detection settings, the index parActual into it, the parsed
            /// values of the active setting in item, and the baseline lock state.
            /// </summary>
            private class PdetParCtrl
            {
                public IList<IDetectionSetting> parList;
                public int parActual;
                public parPDetST item;
                public double origNoise;
                public double blLockStart;
                public double blLockEnd;
                public double blLockLevel;
                public double blLockAct;
                public bool blLockFirst;


            }
            /// <summary>
            /// One detected peak; type is a set of bit flags tested against constants such as
            /// RIDERSKIM_EXP, RIDERUP, ENDisBLfree and ANFisBLfree.
            /// </summary>
            private class ClassicPeak
            {
                public Mivotor.Chromeleon.RawData.DataPoint start, max, end;
                public Mivotor.Chromeleon.RawData.DataPoint left_10pc, right_10pc;
                public Mivotor.Chromeleon.RawData.DataPoint left_50pc, right_50pc;
                public Mivotor.Chromeleon.RawData.DataPoint left_tngt, right_tngt;
                public double left_tngt_slope, right_tngt_slope;
                public double area, height;
                public int type;
                public ComponentType tableType;
                public double startAdjustLeft, startAdjustRight;
                public double start_bl, end_bl;
                public Mivotor.Chromeleon.RawData.DataPoint skimFixPointStart, skimFixPointEnd;
                public double skimStartSlope, skimEndSlope;

                /// <summary>
                /// Clone relies on CopyTo, so any field added to this class must also be copied
                /// there or clones will silently lose it.
                /// </summary>
                public ClassicPeak Clone()
                {
                    var result = new ClassicPeak();
                    CopyTo(result);
                    return result;
                }

                public void CopyTo(ClassicPeak peak)
                {
                    peak.start = start;
                    peak.max = max;
                    peak.end = end;
                    peak.left_10pc = left_10pc;
                    peak.left_50pc = left_50pc;
                    peak.right_10pc = right_10pc;
                    peak.right_50pc = right_50pc;
                    peak.left_tngt = left_tngt;
                    peak.right_tngt = right_tngt;
                    peak.left_tngt_slope = left_tngt_slope;
                    peak.right_tngt_slope = right_tngt_slope;
                    peak.area = area;
                    peak.height = height;
                    peak.type = type;
                    peak.tableType = tableType;
                    peak.startAdjustLeft = startAdjustLeft;
                    peak.startAdjustRight = startAdjustRight;
                    peak.start_bl = start_bl;
                    peak.end_bl = end_bl;
                    peak.skimFixPointStart = skimFixPointStart;
                    peak.skimFixPointEnd = skimFixPointEnd;
                    peak.skimStartSlope = skimStartSlope;
                    peak.skimEndSlope = skimEndSlope;
                }

                /// <summary>
                /// NaN marks every coordinate, slope and value as not yet set, and type 0 means no
                /// flags.
                /// </summary>
                public ClassicPeak()
                {
                    start.X = start.Y = double.NaN;
                    max.X = max.Y = double.NaN;
                    end.X = end.Y = double.NaN;
                    left_10pc.X = left_10pc.Y = double.NaN;
                    right_10pc.X = right_10pc.Y = double.NaN;
                    left_50pc.X = left_50pc.Y = double.NaN;
                    right_50pc.X = right_50pc.Y = double.NaN;
                    left_tngt.X = left_tngt.Y = double.NaN;
                    right_tngt.X = right_tngt.Y = double.NaN;
                    left_tngt_slope = double.NaN;
                    right_tngt_slope = double.NaN;
                    area = double.NaN;
                    height = double.NaN;
                    type = 0;
                    tableType = ComponentType.Auto;
                    startAdjustLeft = double.NaN;
                    startAdjustRight = double.NaN;
                    start_bl = double.NaN;
                    end_bl = double.NaN;
                    skimFixPointStart.X = skimFixPointStart.Y = double.NaN;
                    skimFixPointEnd.X = skimFixPointEnd.Y = double.NaN;
                    skimStartSlope = double.NaN;
                    skimEndSlope = double.NaN;
                }

                /// <summary>
                /// Baseline value under a rider at the given time. With RIDERSKIM_EXP set, the
                /// curve runs from fix point 1 to fix point 2 with chord slope s and is anchored at
                /// the end with the smaller absolute slope; the exponent b makes it start with
                /// slope s1 and end with slope s2. Example: fix points (0,0) and (1,1), s1 = 0.5,
                /// s2 = 2 gives s = 1 and b = 2; at time 0.5 the ratio is 0.5 and y = 0.5 * (0.5 +
                /// 0.5 * 0.25) = 0.3125. Both fix points need different times.
                /// </summary>
                public double uRider(double time)
                {
                    if ((type & RIDERSKIM_EXP) != 0)
                    {
                        double fp1_x = skimFixPointStart.X;
                        double fp1_y = skimFixPointStart.Y;
                        double fp2_x = skimFixPointEnd.X;
                        double fp2_y = skimFixPointEnd.Y;
                        double s1 = skimStartSlope;
                        double s2 = skimEndSlope;


                        double y = double.NaN;
                        double s = (fp2_y - fp1_y) / (fp2_x - fp1_x);

                        if (System.Math.Abs(s1) < System.Math.Abs(s2))
                        {
                            double b = (s2 - s) / (s - s1);

                            // At time fp1_x the result is fp1_y, and at fp2_x the ratio is 1, so
                            // the result is fp1_y + (fp2_x - fp1_x) * s = fp2_y.
                            y = fp1_y + (time - fp1_x) * (s1 + (s - s1) * System.Math.Pow((time - fp1_x) / (fp2_x - fp1_x), b));
                        }
                        else
                        {
                            double b = (s1 - s) / (s - s2);

                            y = fp2_y - (fp2_x - time) * (s2 + (s - s2) * System.Math.Pow((fp2_x - time) / (fp2_x - fp1_x), b));
                        }
                        return y;
                    }
                    else
                    {
                        // Without exponential skimming the rider baseline is the straight line
                        // through the peak's start and end.
                        return start.Y + (time - start.X) * (end.Y - start.Y) / (end.X - start.X);
                    }
                }

                /// <summary>
                /// Derivative of uRider at the same time, using the same branch choice and exponent
                /// b. With the uRider example (s1 = 0.5, s = 1, b = 2), time 0.5 gives 0.5 + 0.5 *
                /// 0.25 * 3 = 0.875. Without exponential skimming it is the constant start-to-end
                /// slope.
                /// </summary>
                public double riderSlope(double time)
                {
                    if ((type & RIDERSKIM_EXP) != 0)
                    {
                        double fp1_x = skimFixPointStart.X;
                        double fp1_y = skimFixPointStart.Y;
                        double fp2_x = skimFixPointEnd.X;
                        double fp2_y = skimFixPointEnd.Y;
                        double s1 = skimStartSlope;
                        double s2 = skimEndSlope;


                        double s = (fp2_y - fp1_y) / (fp2_x - fp1_x);

                        double dy = double.NaN;

                        if (System.Math.Abs(s1) < System.Math.Abs(s2))
                        {
                            double b = (s2 - s) / (s - s1);

                            dy = (s1 + (s - s1) * System.Math.Pow((time - fp1_x) / (fp2_x - fp1_x), b) * (b + 1));

                        }
                        else
                        {
                            double b = (s1 - s) / (s - s2);

                            dy = (s2 + (s - s2) * System.Math.Pow((fp2_x - time) / (fp2_x - fp1_x), b) * (b + 1));

                        }
                        return dy;
                    }
                    else
                    {
                        return (end.Y - start.Y) / (end.X - start.X);
                    }
                }
            }
            private class ClassicBaseline
            {
                public double time;
                public double abs;
                public bool pen;

                public ClassicBaseline()
                {
                }
            }
            private class eqST
            {
                public double time;
                public double u;
                public double slope;
                public double y0;

            }

            /// <summary>
            /// An index of -1 or a NaN curvature means no turn point or curvature maximum has been
            /// found yet.
            /// </summary>
            private class ShoulderDetectST
            {
                public int leftTurnPointIdx = -1;
                public int rightTurnPointIdx = -1;
                public int maxCurveIdx = -1;
                public double maxCurve = double.NaN;
            }

            private class BaselineSpline
            {
                public double startTime, endTime;
                public int nPoints;
                public SmoothSpline spline = new SmoothSpline();
                public bool activeFL = true;
            }

            /// <summary>
            /// Cursor over the signal around one peak. Call SetTimeRanges and SetFilterNoise, then
            /// FillDataBuffer to widen the walls and place both cursors. Then move the cursors with
            /// the Fix, GetPrev and GetNext methods and read slopes. IsSkimFunctionValid also needs
            /// SetBaselinePoints first.
            /// </summary>
            private class Skimming
            {
                /// <summary>
                /// Selects the stopping rule of the backward walks in GetSlopeLeft only;
                /// GetSlopeRight does not read it.
                /// </summary>
                private readonly bool m_UseCM7_11064_Fix;

                public Skimming(ISignalReader sr, bool useCM7_11064_Fix)
                {

                    m_sr = sr;
                    // The sample count is cached here, so the reader must not change length while
                    // this object is used.
                    m_srCount = m_sr.Count;

                    m_UseCM7_11064_Fix = useCM7_11064_Fix;
                }

                public void SetTimeRanges(double leftWall, double rightWall)
                {
                    this.m_timeLeft = this.m_leftWall = leftWall;
                    this.m_timeRight = this.m_rightWall = rightWall;
                }

                public void SetFilterNoise(double filter, double noise)
                {
                    this.m_filter = filter;
                    this.m_noise = noise;
                }

                /// <summary>
                /// Finds the straight baseline around main. The right point comes from the first
                /// peak at or after main whose type shares a bit with 258, or from main itself if
                /// none does. The left point comes from the nearest peak at or before main, by list
                /// position, whose type shares a bit with 129, or from the list's first peak. main
                /// must be an element of peakList, because the backward step indexes by IndexOf.
                /// </summary>
                public void SetBaselinePoints(List<ClassicPeak> peakList, ClassicPeak main)
                {
                    ClassicPeak rp = main;
                    while ((rp != null) && ((rp.type & 258) == 0))
                        rp = GetNextPeak(peakList, rp);
                    if (rp == null)
                        rp = main;
                    m_rightBlPoint.X = rp.end.X;
                    // When the peak's end is flagged as free of the baseline, the stored end_bl
                    // level is used instead of the signal value.
                    m_rightBlPoint.Y = ((rp.type & ENDisBLfree) != 0) ? rp.end_bl : rp.end.Y;

                    rp = main;
                    do
                    {
                        if ((rp.type & 129) != 0)
                            break;
                        int idx = peakList.IndexOf(rp);
                        if (idx == 0)
                            break;
                        rp = peakList[idx - 1];
                    } while (rp != null);
                    m_leftBlPoint.X = rp.start.X;
                    m_leftBlPoint.Y = ((rp.type & ANFisBLfree) != 0) ? rp.start_bl : rp.start.Y;
                }

                /// <summary>
                /// Each call widens the walls again by filter plus TIME_EPSILON and clamps them to
                /// the time axis, so calling it twice widens them twice. It always returns true.
                /// </summary>
                public bool FillDataBuffer()
                {
                    m_leftWall -= (m_filter + TIME_EPSILON());
                    if (m_leftWall < m_sr.TimeAxis.Min)
                        m_leftWall = m_sr.TimeAxis.Min;

                    m_rightWall += (m_filter + TIME_EPSILON());
                    if (m_rightWall > m_sr.TimeAxis.Max)
                        m_rightWall = m_sr.TimeAxis.Max;

                    // The cursors start at the original times, not the widened walls; the added
                    // epsilon keeps a sample lying exactly at the time despite rounding.
                    m_leftP = m_sr.IndexAtOrBefore(m_timeLeft + TIME_EPSILON());
                    m_rightP = m_sr.IndexAtOrBefore(m_timeRight + TIME_EPSILON());
                    return true;
                }

                public void FixLeftTime(double time)
                {
                    // A time outside [leftWall, rightWall) is ignored and the cursor stays where
                    // it was.
                    if ((time >= m_leftWall) && (time < m_rightWall))
                        m_leftP = m_sr.IndexAtOrBefore(time + TIME_EPSILON());
                }

                public void GetPointLeft(ref Mivotor.Chromeleon.RawData.DataPoint point)
                {
                    point = m_sr[m_leftP];
                }

                public bool GetPrevPointLeft(ref Mivotor.Chromeleon.RawData.DataPoint point)
                {
                    // At the first sample it returns false and leaves point and cursor unchanged.
                    if (m_leftP == 0) return false;
                    m_leftP--;
                    point = m_sr[m_leftP];
                    return true;
                }

                /// <summary>
                /// Backward-difference slope at the left cursor. With m_UseCM7_11064_Fix set, it
                /// steps left from the cursor until the time span reaches the filter width or the
                /// value change reaches the noise level, then takes the slope of that span. The
                /// same is done from the next sample to the right, and the two slopes are averaged.
                /// Example: filter 0.1, samples every 0.05 and large noise give a two-sample span
                /// on each side.
                /// </summary>
                public double GetSlopeLeft()
                {
                    int rightIdx = m_leftP;
                    var rightP = this.m_sr[rightIdx];

                    int leftIdx = rightIdx;
                    while (leftIdx > 0)
                    {
                        leftIdx--;
                        var leftP = this.m_sr[leftIdx];
                        if (this.m_UseCM7_11064_Fix)
                        {
                            // PTS-94807, CM7.1 - classic peak detector slope filter fix
                            if (System.Math.Abs(rightP.X - leftP.X) >= m_filter)
                                break;
                            if (System.Math.Abs(rightP.Y - leftP.Y) >= m_noise)
                                break;
                        }
                        else
                        {
                            // BROKEN fix to do it for CM6.8
                            if ((System.Math.Abs(rightP.X - leftP.X) >= m_filter) || (System.Math.Abs(rightP.Y - leftP.X) >= m_noise))
                                break;
                        }
                    }

                    DataPoint leftP1 = m_sr[leftIdx];

                    double dx = rightP.X - leftP1.X;
                    // A zero span, as at the first sample, gives slope 0 rather than a division by
                    // zero.
                    double m = (dx == 0 ? 0 : ((double)(rightP.Y - leftP1.Y)) / dx);

                    // At the last sample there is no right neighbour, so only the single slope m
                    // is returned.
                    if (m_leftP < (m_srCount - 1))
                    {
                        rightIdx = m_leftP + 1;
                        rightP = m_sr[rightIdx];

                        leftIdx = rightIdx;
                        while (leftIdx > 0)
                        {
                            leftIdx--;
                            var leftP = this.m_sr[leftIdx];
                            if (this.m_UseCM7_11064_Fix)
                            {
                                // PTS-94807, CM7.1 - classic peak detector slope filter fix
                                if (System.Math.Abs(rightP.X - leftP.X) >= m_filter)
                                    break;
                                if (System.Math.Abs(rightP.Y - leftP.Y) >= m_noise)
                                    break;
                            }
                            else
                            {
                                // BROKEN fix to do it for CM6.8
                                if ((System.Math.Abs(rightP.X - leftP.X) >= m_filter) || (System.Math.Abs(rightP.Y - leftP.X) >= m_noise))
                                    break;
                            }
                        }

                        leftP1 = m_sr[leftIdx];
                        dx = rightP.X - leftP1.X;
                        // If the second span is zero, m is reused, so the average equals m.
                        double m1 = (dx == 0 ? m : ((double)(rightP.Y - leftP1.Y)) / dx);
                        return (m + m1) / 2;
                    }

                    return m;
                }

                public void FixRightTime(double time)
                {
                    // A time outside (leftWall, rightWall] is ignored.
                    if ((time > m_leftWall) && (time <= m_rightWall))
                        m_rightP = m_sr.IndexAtOrBefore(time + TIME_EPSILON());
                }

                public void GetPointRight(ref Mivotor.Chromeleon.RawData.DataPoint point)
                {
                    point = m_sr[m_rightP];
                }

                public bool GetNextPointRight(ref Mivotor.Chromeleon.RawData.DataPoint point)
                {
                    // At the last sample it returns false and leaves point and cursor unchanged.
                    if (m_rightP >= (m_srCount - 1)) return false;
                    m_rightP++;
                    point = m_sr[m_rightP];
                    return true;
                }

                /// <summary>
                /// Forward-difference slope at the right cursor. It steps right until the time span
                /// reaches the filter width or the value change reaches the noise level, and does
                /// the same from the sample before the cursor; the two slopes are averaged.
                /// </summary>
                public double GetSlopeRight()
                {
                    int leftIdx = m_rightP;
                    var leftP = this.m_sr[leftIdx];

                    int rightIdx = leftIdx;
                    while (rightIdx + 1 < m_srCount)
                    {
                        rightIdx++;
                        var rightP = this.m_sr[rightIdx];
                        if ((System.Math.Abs(leftP.X - rightP.X) >= m_filter) || (System.Math.Abs(leftP.Y - rightP.Y) >= m_noise))
                            break;
                    }

                    DataPoint rightP1 = m_sr[rightIdx];

                    double dx = rightP1.X - leftP.X;
                    // At the last sample no step is taken, so dx is 0 and m is 0.
                    double m = (dx == 0 ? 0 : ((double)(rightP1.Y - leftP.Y)) / dx);

                    leftIdx = m_rightP;
                    // At the first sample both walks start from the same point, so m and m1 are
                    // equal.
                    if (leftIdx > 0) leftIdx--;
                    leftP = this.m_sr[leftIdx];

                    rightIdx = leftIdx;
                    while (rightIdx + 1 < m_srCount)
                    {
                        rightIdx++;
                        var rightP = this.m_sr[rightIdx];
                        if ((System.Math.Abs(leftP.X - rightP.X) >= m_filter) || (System.Math.Abs(leftP.Y - rightP.Y) >= m_noise))
                            break;
                    }

                    rightP1 = m_sr[rightIdx];
                    dx = rightP1.X - leftP.X;
                    double m1 = (dx == 0 ? m : ((double)(rightP1.Y - leftP.Y)) / dx);

                    return (m + m1) / 2;
                }

                /// <summary>
                /// Accepts the skim curve only if, at every sample strictly inside the peak, the
                /// signal is not below the rider baseline and the straight baseline between the
                /// stored baseline points is not above it. For RIDERUP peaks the rider slope must
                /// also be at least the straight baseline's slope, and for other peaks at most that
                /// slope.
                /// </summary>
                public bool IsSkimFunctionValid(ClassicPeak peak)
                {
                    int idx = m_sr.IndexAtOrAfter(peak.start.X - TIME_EPSILON());
                    // Skips the first sample at or after the start, so the start point itself is
                    // never tested.
                    idx++;
                    // It returns false when no sample follows the start.
                    if (idx < 0 || idx >= m_srCount)
                        return false;

                    double blslope = (m_rightBlPoint.Y - m_leftBlPoint.Y) / (m_rightBlPoint.X - m_leftBlPoint.X);
                    for (; idx < m_srCount; idx++)
                    {
                        DataPoint rp = m_sr[idx];
                        // Samples within TIME_EPSILON of the peak end are not tested.
                        if (m_sr[idx].X >= peak.end.X - TIME_EPSILON())
                            break;
                        double u = peak.uRider(rp.X);
                        double blu = m_leftBlPoint.Y + blslope * (rp.X - m_leftBlPoint.X);
                        if ((rp.Y < u) || (blu > u))
                            return false;
                        double unDerivative = peak.riderSlope(rp.X);
                        if ((peak.type & RIDERUP) != 0)
                        {
                            if (unDerivative < blslope)
                                return false;
                        }
                        else
                        {
                            if (unDerivative > blslope)
                                return false;
                        }
                    }
                    return true;
                }

                private ISignalReader m_sr;
                private readonly int m_srCount;
                private int m_leftP;
                private int m_rightP;
                private double m_leftWall;
                private double m_rightWall;
                private double m_filter;
                private double m_noise;
                private double m_timeLeft;
                private double m_timeRight;
                private DataPoint m_leftBlPoint, m_rightBlPoint;
            }

            /// <summary>
            /// Thrown by WaterDipDetect when the data cannot give a dip: too few points, a flat
            /// range, no weight tried, or no minimum.
            /// </summary>
            [Serializable]
            private class CancelException : Exception
            {
                public CancelException()
                {
                }
            }

            /// <summary>
            /// Call SetRawDataCache, then computeSpline, then detect; afterwards IsWaterDipFound
            /// and GetWaterDipEndTime report the result.
            /// </summary>
            private class WaterDipDetect
            {
                private ISignalReader m_Signal;
                private int m_nPoints;
                private int m_startIdx;

                public bool IsWaterDipFound()
                {
                    return m_wdEnd != null;
                }

                public double GetWaterDipEndTime()
                {
                    // Double.MinValue stands for no dip found, so callers comparing times see it
                    // as earlier than any real time.
                    if (m_wdEnd == null)
                        return Double.MinValue;
                    else
                        return m_wdEnd.Value;
                }

                public void SetRawDataCache(double startTime, double endTime, ISignalReader signal)
                {
                    m_Signal = signal;


                    int startIndex = m_Signal.IndexAtOrBefore(startTime + TIME_EPSILON());
                    int endIndex = m_Signal.IndexAtOrBefore(endTime + TIME_EPSILON());
                    m_nPoints = endIndex - startIndex + 1;
                    m_startIdx = startIndex;

                    // Fewer than 10 samples in the range cancel detection.
                    if (m_nPoints < 10)
                        throw new CancelException();
                }

                /// <summary>
                /// Bisects the spline weight between 1e-10 and 0.01. The tolerance h is 2.5 percent
                /// of the value range, so values from 0 to 40 give h = 1. A weight at which any
                /// interior point deviates from the spline by more than h raises the lower bound;
                /// otherwise the weight lowers the upper bound. The first weight tried is about
                /// 0.005.
                /// </summary>
                public void computeSpline(ref double weight)
                {
                    weight = double.NaN;
                    m_spline.SetMode(SmoothSpline.SplineModeEN.splineFull);
                    m_spline.SetRawDataPoints(m_Signal, m_startIdx, m_nPoints);
                    double? maxY = null;
                    double? minY = null;
                    for (int i = 0; i < m_nPoints; i++)
                    {
                        int pointIndex = i + m_startIdx;
                        double y = m_Signal[pointIndex].Y;
                        if ((!minY.HasValue) || (y < minY.Value))
                            minY = y;
                        if ((!maxY.HasValue) || (y > maxY.Value))
                            maxY = y;
                    }

                    // Empty or flat data has no range to scale the tolerance from, so detection is
                    // cancelled.
                    if (minY == null || maxY == null || maxY.Value <= minY.Value) throw new CancelException();
                    double h = 0.025 * ((double)maxY.Value - (double)minY.Value);

                    double upper_weight = 0.01;
                    double lower_weight = 1e-10;
                    int counter = 0;


                    // Stops once the gap between the bounds, in percent of the lower bound, is no
                    // larger than PAPEfak.
                    while ((upper_weight > lower_weight) && (100 * (upper_weight - lower_weight) / lower_weight > PAPEfak))
                    {
                        weight = (lower_weight + upper_weight) / 2;
                        m_spline.SetWeight(weight);
                        m_spline.ComputeSpline();
                        counter++;

                        int i;
                        // Only interior points are checked, so deviations at the two end points
                        // never affect the weight.
                        for (i = 1; i < m_nPoints - 1; i++)
                        {
                            double error = System.Math.Abs(m_spline.GetValue(i) - m_spline.GetY(i));
                            if (error > h)
                            {
                                break;
                            }
                        }
                        if (i < m_nPoints - 1)
                            lower_weight = weight;
                        else
                            upper_weight = weight;

                    }
                    // weight is still NaN only if the loop body never ran.
                    if (Double.IsNaN(weight))
                        throw new CancelException();
                }

                /// <summary>
                /// Finds the dip end from the fitted spline. A slope changing from negative to
                /// non-negative, or from non-positive to positive, marks a local minimum, and the
                /// lowest one is kept. From there it moves right to the first negative curvature,
                /// then to the next positive curvature, and that point's X is the end time.
                /// </summary>
                public void detect()
                {
                    double slope_act, slope_prev;
                    double? y_min = null;
                    double? curve = null;
                    int? min_index = null;
                    slope_act = m_spline.GetSlope(0);
                    double y = 0.0, x = 0.0;
                    int i;
                    for (i = 1; i < m_nPoints - 1; i++)
                    {
                        slope_prev = slope_act;
                        slope_act = m_spline.GetSlope(i);

                        if (((slope_prev < 0) && (slope_act >= 0)) || ((slope_prev <= 0) && (slope_act > 0)))
                        {  /* inflection point (= minimum) */
                            y = m_spline.GetY(i);
                            // Only strictly higher minima are skipped, so a later minimum equal to
                            // the current one replaces it.
                            if (y_min != null && y > y_min.Value) continue;

                            y_min = y;
                            x = m_spline.GetX(i);
                            y = m_spline.GetY(i);
                            min_index = i;
                        }
                    }

                    // No minimum in the range cancels detection.
                    if (y_min == null) throw new CancelException();
                    i = min_index.Value;
                    for (; i < m_nPoints - 1; i++)
                    {
                        curve = m_spline.GetCurve(i);
                        if (curve < 0)
                            break;
                    }
                    for (; i < m_nPoints - 1; i++)
                    {
                        curve = m_spline.GetCurve(i);
                        if (curve > 0)
                            break;
                    }
                    // If either curvature walk runs out, i is m_nPoints - 1, and the end time is
                    // the last interior-check point's X.
                    m_wdEnd = m_spline.GetX(i);
                }

                private SmoothSpline m_spline = new SmoothSpline();

                private double? m_wdEnd = null;
            }

            enum PeakDetectStatusEN { FLAT, UPCRV, UP, BCKDN, DOWN, PKEND, NEGUPCRV, NEGUP, NEGBCKDN, NEGDOWN, INTEG, INHIBITINTEG, SUMMIT, NEGSUMMIT };

            /// <summary>How riders are skimmed (the values GetRiderSkimMode returns); none is never set by a detection parameter.</summary>
            enum SkimFunctionModeEN { skimNONE = -1, skimLOWER_PEAKEND = 0, skimBT_ONLY = 1, skimEXPONENTIAL = 2 };

        }
    }

}
