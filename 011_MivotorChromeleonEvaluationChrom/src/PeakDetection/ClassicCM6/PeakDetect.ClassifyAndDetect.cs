/*
 * Finds chromatogram peaks in the sampled signal m_Signal and then refines the resulting peak
 * list, baseline and shoulder-detection parameters. DetectPeaks steps a state machine over every
 * signal point, and the stage handlers fill m_peakList. It then runs a fixed order of passes: it
 * adjusts and smooths the peaks, detects shoulders, deletes peaks, groups main and rider peaks in
 * pkClassify, integrates, and applies the threshold and reject rules. ComputeBaselinePoints
 * rebuilds m_baselineList from the start and end type bits of the non-rider peaks, and the
 * deletion passes rerun it after they change the list. Timed detection parameters come from
 * pd_parP: checkPar updates pd_parP.item for a time, and GetDetNoise walks pd_parP.parList
 * directly. PrepareShoulderDetection fits smoothing splines to the peak-free stretches of the
 * signal to return a baseline curvature level and a spline weight.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using inttype = System.Int32;
using doubletype = System.Double;
using booltype = System.Boolean;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
    /// <summary>
    /// This class represents the peak detection of CM. I.e. it
    /// contains the iterative algorithms which find peak edges, 
    /// middle points, etc.
    /// </summary>
    internal partial class PeakDetect
    {
        #region Peak classification
        /// <summary>
        /// Groups adjacent peaks into one main peak with rider peaks before it (RIDERUP) and after
        /// it (RIDERDOWN). The main peak takes over the outer start and end of the whole group, and
        /// each rider gets its own delimiters from DetectRiderDelim. This relies on the peak
        /// heights that DetectPeaks computes with ComputeHeight just before the call.
        /// </summary>
        private void pkClassify()
        {
            ClassicPeak mainPeak;
            int peakIdx, mainPeakIdx;
            double saveStartTime, saveStartHeight, maxHeight;

            mainPeak = null;
            // Parameters are reset so that the checkPar calls below, made at the peak times in
            // increasing order, update pd_parP.item (ridermin, ratioRider) for each group.
            parReset();

            // peakIdx is also changed inside the body: it is set to the main peak and then
            // advanced over every accepted trailing rider. The loop increment therefore continues
            // with the first peak after the group, so a peak already used as a rider is never
            // classified again.
            for (peakIdx = 0; peakIdx < m_peakList.Count; peakIdx++)
            {
                mainPeakIdx = peakIdx;
                ClassicPeak curPeak = m_peakList[mainPeakIdx];

                PeakDetectStatusEN checkPeakStatus = PeakDetectStatusEN.FLAT;
                checkPar(curPeak.start.X, ref checkPeakStatus);
                // The start of the first peak in the group is kept here, because the main peak is
                // given this start at the end even when it lies further right.
                saveStartTime = curPeak.start.X;
                saveStartHeight = curPeak.start.Y;
                maxHeight = curPeak.max.Y;
                mainPeak = curPeak;

                // Search for main peak
                int idx = peakIdx;
                // Scans forward for the highest maximum. The stop test looks at curPeak, which is
                // the peak before nextPeak. The group therefore ends after the first peak that has
                // any of the bits DONT_CLASSIFY, 0x002 or ENDisBLfree, whose end is not above its
                // start, that is negative, or where rider-ups are not allowed at its maximum.
                for (int nextPeakIdx = peakIdx + 1; nextPeakIdx < m_peakList.Count; nextPeakIdx++)
                {
                    ClassicPeak nextPeak = m_peakList[nextPeakIdx];

                    if ((curPeak.type & (DONT_CLASSIFY | 0x002 | ENDisBLfree)) != 0 ||
                        curPeak.end.Y <= curPeak.start.Y ||
                        (curPeak.type & IsNEGATIV) != 0 ||
                        !AreRiderUpsAllowed(curPeak.max.X))
                    {
                        break;
                    }

                    // The comparison is strict, so when two maxima are equal the earlier peak
                    // stays the main peak. For example, with heights 3, 5, 4 and nothing stopping
                    // the scan, the main peak is the second one.
                    if (nextPeak.max.Y > maxHeight)
                    {
                        maxHeight = nextPeak.max.Y;
                        mainPeak = nextPeak;
                        mainPeakIdx = nextPeakIdx;
                    }
                    // idx always trails one behind the next candidate, so curPeak becomes the peak
                    // just compared and is the one tested for the stop bits in the next round.
                    idx++;
                    curPeak = m_peakList[idx];
                }

                // Search for rider
                while (true)
                {
                    // Checks every candidate rider in front of the main peak. If a peak fails, it
                    // becomes the new main candidate and the check starts again from peakIdx.
                    // mainPeakIdx only moves toward peakIdx, so the while loop ends at the latest
                    // when the range is empty, which makes idx equal mainPeakIdx.
                    for (idx = peakIdx; idx != mainPeakIdx; idx++)
                    {
                        curPeak = m_peakList[idx];
                        // A candidate fails if it is negative or if the main maximum time is not
                        // positive. It also fails if it is not forced by CLASSIFY_RIDERUP and is
                        // lower than ridermin times the main height.
                        if ((curPeak.type & IsNEGATIV) != 0 ||
                            mainPeak.max.X <= 0.0f ||
                            (((curPeak.type & CLASSIFY_RIDERUP) == 0) &&
                            curPeak.height < mainPeak.height * pd_parP.item.ridermin))
                        {
                            break;
                        }
                        // A clone is delimited so that the test does not change the stored peak;
                        // only the marking loop below writes the rider delimiters back.
                        ClassicPeak riderPeak = curPeak.Clone();
                        DetectRiderDelim(riderPeak, RIDERUP);
                        // Height of the rider maximum above the straight line from rider start to
                        // rider end, taken at the maximum time. For example, start (1, 10), end
                        // (3, 20) and max (2, 25) give a line value of 15 at x = 2, so riderHeight
                        // is 10.
                        double riderHeight =
                            riderPeak.max.Y -
                            (riderPeak.start.Y + (riderPeak.max.X - riderPeak.start.X) *
                            ((riderPeak.end.Y - riderPeak.start.Y) / (riderPeak.end.X - riderPeak.start.X)));

                        // A rider that stands too high above its own rider baseline compared with
                        // ratioRider times the main height is treated as a main peak. Peaks forced
                        // by CLASSIFY_RIDERUP skip this test.
                        if (((curPeak.type & CLASSIFY_RIDERUP) == 0) &&
                            (riderHeight > mainPeak.height * pd_parP.item.ratioRider))
                        {
                            break;
                        }
                    }
                    // break because of correct exit
                    if (idx == mainPeakIdx)
                    {
                        break;
                    }
                    // not a correct peak => change peak
                    mainPeakIdx = idx;
                    mainPeak = m_peakList[mainPeakIdx];
                }

                // Mark rider peaks...
                for (idx = peakIdx; idx != mainPeakIdx; idx++)
                {
                    curPeak = m_peakList[idx];
                    ClassicPeak riderPeak = curPeak.Clone();
                    DetectRiderDelim(riderPeak, RIDERUP);

                    // Modify peak
                    curPeak.start.X = riderPeak.start.X;
                    curPeak.end.X = riderPeak.end.X;
                    curPeak.start.Y = riderPeak.start.Y;
                    curPeak.end.Y = riderPeak.end.Y;
                    curPeak.type |= RIDERUP;
                }

                // The main peak starts where the first peak of the group started, so it spans the
                // preceding riders.
                mainPeak.start.X = saveStartTime;
                mainPeak.start.Y = saveStartHeight;

                // When riders precede the main peak, the main peak takes the start-type bits
                // (MAINANFTYPES) of the original first peak. It also takes that peak's start_bl
                // when that peak had ANFisBLfree.
                if (mainPeakIdx != peakIdx)
                {
                    ClassicPeak originalPeak = m_peakList[peakIdx];
                    mainPeak.type &= ~MAINANFTYPES;
                    mainPeak.type |= originalPeak.type & MAINANFTYPES;
                    if ((originalPeak.type & ANFisBLfree) != 0)
                    {
                        mainPeak.start_bl = originalPeak.start_bl;
                    }
                    // delete rider junction marker if rider peak has been found
                    for (idx = mainPeakIdx - 1; idx >= 0; idx--)
                    {
                        // check if rider
                        curPeak = m_peakList[idx];
                        // Walks back over the contiguous RIDERUP peaks in front of the main peak
                        // and clears their start and end junction bits. It stops at the first peak
                        // without RIDERUP.
                        if ((curPeak.type & RIDERUP) == 0)
                        {
                            break;
                        }
                        // reset junction marker
                        curPeak.type &= ~(MAINANFTYPES | MAINENDTYPES);
                    }
                }

                // By default the main peak keeps its own end. Each accepted trailing rider
                // replaces these values with its original end, so the main peak finally reaches
                // the end of the last rider.
                saveStartTime = mainPeak.end.X;
                saveStartHeight = mainPeak.end.Y;

                // Search for rider end peak
                checkPar(mainPeak.end.X, ref checkPeakStatus);

                // From here peakIdx counts the last accepted trailing rider. After the loop,
                // peakIdx minus mainPeakIdx is the number of RIDERDOWN peaks.
                idx = peakIdx = mainPeakIdx;
                idx++;
                for (; idx < m_peakList.Count; idx++)
                {
                    curPeak = m_peakList[idx];
                    mainPeak = m_peakList[mainPeakIdx];

                    // A trailing candidate is rejected if it is negative, if the main maximum is
                    // not above zero, if it is below ridermin times the main height without the
                    // CLASSIFY_RIDERDN force bit, if it has DONT_CLASSIFY, or if its start lies
                    // lower than its end.
                    if ((curPeak.type & IsNEGATIV) != 0 ||
                        mainPeak.max.Y <= 0.0f ||
                        ((curPeak.type & CLASSIFY_RIDERDN) == 0 &&
                         curPeak.height < mainPeak.height * pd_parP.item.ridermin) ||
                        (curPeak.type & DONT_CLASSIFY) != 0 ||
                        curPeak.start.Y < curPeak.end.Y)
                    {
                        break;
                    }

                    int prevPeakIdx = idx - 1;
                    if (prevPeakIdx < 0)
                    {
                        break;
                    }
                    ClassicPeak prevPeak = m_peakList[prevPeakIdx];
                    // Stops if the candidate has the start bits 0x001 or ANFisBLfree, or if the
                    // previous peak ends lower than the candidate ends, that is, if the valley
                    // rises again.
                    if ((curPeak.type & (0x001 | ANFisBLfree)) != 0 ||
                        prevPeak.end.Y < curPeak.end.Y)
                    {
                        break;
                    }

                    ClassicPeak riderPeak = curPeak.Clone();
                    DetectRiderDelim(riderPeak, RIDERDOWN);

                    double riderHeight =
                        riderPeak.max.Y -
                        (riderPeak.start.Y + (riderPeak.max.X - riderPeak.start.X) *
                        ((riderPeak.end.Y - riderPeak.start.Y) / (riderPeak.end.X - riderPeak.start.X)));

                    // Select manual definematic riderpeaks
                    if ((curPeak.type & CLASSIFY_RIDERDN) == 0)
                    {
                        // Same ratioRider test as for rider-ups, applied only to peaks that are
                        // not forced by CLASSIFY_RIDERDN.
                        if (riderHeight > mainPeak.height * pd_parP.item.ratioRider)
                        {
                            break;
                        }
                    }

                    // Set new peak end parameters
                    saveStartTime = curPeak.end.X;
                    saveStartHeight = curPeak.end.Y;

                    // Adjust peak parameters
                    curPeak.start.X = riderPeak.start.X;
                    curPeak.end.X = riderPeak.end.X;
                    curPeak.start.Y = riderPeak.start.Y;
                    curPeak.end.Y = riderPeak.end.Y;
                    curPeak.type |= RIDERDOWN;
                    // Counts one more accepted RIDERDOWN peak, which also lets the outer loop skip
                    // it.
                    peakIdx++;
                }
                // When trailing riders were found, the main peak takes the end-type bits of the
                // last rider (index peakIdx). It also takes that rider's end_bl when the rider had
                // ENDisBLfree, and the junction bits of the following RIDERDOWN peaks are cleared.
                if (peakIdx != mainPeakIdx)
                {
                    // do update on main peak
                    ClassicPeak originalPeak = m_peakList[peakIdx];
                    mainPeak.type &= ~MAINENDTYPES;
                    mainPeak.type |= originalPeak.type & MAINENDTYPES;
                    if ((originalPeak.type & ENDisBLfree) != 0)
                    {
                        mainPeak.end_bl = originalPeak.end_bl;
                    }
                    // delete rider junction marker if rider peak has been found
                    for (idx = mainPeakIdx + 1; idx < m_peakList.Count; idx++)
                    {
                        curPeak = m_peakList[idx];
                        if ((curPeak.type & RIDERDOWN) == 0)
                        {
                            break;
                        }
                        // reset junction marker
                        curPeak.type &= ~(MAINANFTYPES | MAINENDTYPES);
                    }
                }

                // Modify rider peak parameters
                mainPeak.end.X = saveStartTime;
                // Applies the end saved above, which is either the main peak's own end or the end
                // of the last accepted trailing rider.
                mainPeak.end.Y = saveStartHeight;
            }
        }
        #endregion

        /// <summary>
        /// Entry point of detection. It runs the per-point state machine, marks the last peak as
        /// ending, and then runs the post-processing passes in a fixed order. Several passes depend
        /// on results of earlier ones, such as heights before classification and baseline points
        /// before integration.
        /// </summary>
        public void DetectPeaks(ChromatogramModel model)
        {
            detectWaterDip();
            parReset();

            // Peak detection variables
            peakStatus = PeakDetectStatusEN.FLAT;
            isNegativePeak = false;
            peakCount = 0;
            step = derOldstep = 0;
            uact = blKnot = ublKnot = derUlast = lastUend = lastWidth = avLength = 0;
            avCurve = blLastslope = blCurvelimit = slope = curve = 0;
            // Both thresholds start at LARGEFLOAT, so no threshold condition is met until the
            // stage handlers set real values.
            threshPa = threshPe = LARGEFLOAT;
            abszeitIdx = 0;

            // abszeitIdx is a field, so the stage handlers called below can read the current
            // sample index.
            for (; abszeitIdx < m_SignalCount; abszeitIdx++)
            {
                #region 2. Update our variables
                oldstep = step;
                olduact = uact;
                DataPoint pk = m_Signal[abszeitIdx];
                abszeit = pk.X;
                uact = pk.Y;
                // step is the time distance to the next sample. On the last sample there is no
                // next one, and step keeps the value from the previous point.
                if (abszeitIdx < m_SignalCount - 1)
                {
                    step = m_Signal[abszeitIdx + 1].X - pk.X;
                }
                // checkPar receives peakStatus by reference, so a timed parameter at this time can
                // change the state before the switch reads it.
                checkPar(abszeit, ref peakStatus);
                negDetFL = pd_parP.item.negDetFL;
                derivFL = (derivative() != 0 ? true : false);
                #endregion

                // Each handler returns true when it has consumed the point. Otherwise the goto
                // passes the same point on to the next stage: flat, then flank start, then uphill,
                // then downhill, then peak end. The positive and negative variants of a stage
                // share one handler and differ only by the flag passed in. For example, a point
                // that ends FLAT is tested as a flank start at once.
                switch (peakStatus)
                {
                    case PeakDetectStatusEN.FLAT:
                        if (isflat() == true)
                            break;
                        goto case PeakDetectStatusEN.NEGUPCRV;
                    case PeakDetectStatusEN.NEGUPCRV:
                    case PeakDetectStatusEN.UPCRV:
                        if (isFlankNotYetAccepted(peakStatus == PeakDetectStatusEN.NEGUPCRV))
                            break;
                        goto case PeakDetectStatusEN.NEGUP;
                    case PeakDetectStatusEN.NEGUP:
                    case PeakDetectStatusEN.UP:
                        if (isuphill(peakStatus == PeakDetectStatusEN.NEGUP))
                            break;
                        goto case PeakDetectStatusEN.NEGDOWN;
                    case PeakDetectStatusEN.NEGDOWN:
                    case PeakDetectStatusEN.DOWN:
                        if (isdownhill(peakStatus == PeakDetectStatusEN.NEGDOWN))
                            break;
                        goto case PeakDetectStatusEN.PKEND;
                    case PeakDetectStatusEN.PKEND:
                        // The peak end time is recorded before treatPeakend runs.
                        pkendTime = abszeit;
                        treatPeakend();
                        break;
                    case PeakDetectStatusEN.INTEG:
                        break;
                    case PeakDetectStatusEN.INHIBITINTEG:
                    default:
                        break;
                }
            }

            // Check if a peak has been found
            if (m_peakList.Count == 0)
            {
                // Without any peak, none of the post-processing passes run.
                return;
            }

            // Make it to peak end
            ClassicPeak lastPeak = m_peakList[m_peakList.Count - 1];
            // The last peak is closed with bit 0x008. It also gets 0x002 unless it has
            // ENDisBLfree, so ComputeBaselinePoints emits an end baseline point for it in either
            // case.
            lastPeak.type |= 0x008;
            if ((lastPeak.type & ENDisBLfree) == 0)
            {
                lastPeak.type |= 0x002;
            }

            CheckBlPoint();
            CheckPeakgroups();

            // additional peak handling
            AdjustPeaks();
            SmoothPeaks();

            DetectShoulders();

            DeleteOnePointPeaks();
            ComputeBaselinePoints();
            MatchWithPeakTable();

            // ForceRiderTypes runs before classification and ForceMainTypes runs after it. If
            // either one changes types, the peaks are adjusted again and the heights are
            // recomputed before the rider skim and integration.
            bool retypeFL = false;
            if (ForceRiderTypes())
            {
                retypeFL = true;
            }

            // pkClassify compares peak heights, so ComputeHeight must run first.
            ComputeHeight();
            pkClassify();

            if (ForceMainTypes())
            {
                retypeFL = true;
            }

            if (retypeFL)
            {
                AdjustPeaks();
                ComputeHeight();
            }

            CheckAndComputeRiderSkim();
            DeleteOnePointPeaks();
            ComputeBaselinePoints();
            IntegratePeakList();
            MatchWithPeakTable();

            CheckIntegrationLimits();
            // Deleting threshold peaks changes the neighbours of each deleted peak. The full
            // adjust, baseline, integrate and match sequence is therefore repeated until a pass
            // deletes nothing.
            while (DeleteThresholdPeaks())
            {
                AdjustPeaks();
                DeleteOnePointPeaks();
                ComputeBaselinePoints();
                IntegratePeakList();
                MatchWithPeakTable();
                CheckIntegrationLimits();
            }

            // Rejected peaks are removed after the threshold loop, and the remaining peaks are
            // integrated again only if something was removed.
            if (DeleteMaximumRejectPeaks())
            {
                IntegratePeakList();
            }

            // The baseline is rebuilt once more, and riders that have lost their main peak or
            // stick out of its range are removed last.
            ComputeBaselinePoints();
            RemoveInvalidRiderPeaks();
        }

        #region PDET additional stuff
        /// <summary>
        /// Rebuilds m_baselineList from the non-rider peaks in list order. A start point is added
        /// for 0x001 or ANFisBLfree and an end point for 0x002 or ENDisBLfree. The value is
        /// start_bl or end_bl when the BL-free bit is set, and otherwise the signal value at the
        /// peak edge. End points always have pen set. A start point has pen set only if the list
        /// already holds points and the previous peak did not just add an end point (riderFL).
        /// </summary>
        private void ComputeBaselinePoints()
        {
            double lastAbs = 0;
            double lastBl = 0;
            bool riderFL = false;

            if (m_baselineList.Count > 0)
            {
                // The list is cleared first, so an empty peak list or a list of only riders leaves
                // an empty baseline.
                m_baselineList.RemoveRange(0, m_baselineList.Count);
            }

            if (m_peakList.Count == 0)
            {
                return;
            }

            inttype peakIdx = 0;
            // Skips leading rider peaks to find the first main peak.
            for (; peakIdx < m_peakList.Count; peakIdx++)
            {
                if ((m_peakList[peakIdx].type & IsRIDER) != 0)
                {
                    continue;
                }
                break;
            }

            // Check if only rider peaks
            if (peakIdx >= m_peakList.Count)
            {
                return;
            }

            ClassicPeak peak = m_peakList[peakIdx];

            // Get baseline for start
            if ((peak.type & (0x001 | ANFisBLfree)) != 0)
            {
                var point = new ClassicBaseline();
                point.time = peak.start.X;
                point.abs = ((peak.type & ANFisBLfree) != 0 ? peak.start_bl : peak.start.Y);
                // A start point is added if the list is empty, if it lies after the last point, or
                // if its value differs. Example: an end point at (5.0, 2.0) followed by a start
                // point at (5.0, 2.0) is not added twice.
                if (m_baselineList.Count == 0 || lastAbs < point.time || lastBl != point.abs)
                {
                    lastAbs = point.time;
                    lastBl = point.abs;
                    // For this first main peak the list is still empty, so its start point always
                    // has pen false.
                    point.pen = ((m_baselineList.Count != 0) && !riderFL);
                    m_baselineList.Add(point);
                }
                riderFL = false;
            }

            // Get baseline for end
            if ((peak.type & (0x002 | ENDisBLfree)) != 0)
            {
                var point = new ClassicBaseline();
                point.time = peak.end.X;
                point.abs = ((peak.type & ENDisBLfree) != 0 ? peak.end_bl : peak.end.Y);
                riderFL = true;
                lastAbs = point.time;
                lastBl = point.abs;
                point.pen = true;
                m_baselineList.Add(point);
            }
            peakIdx++;

            // The remaining main peaks go through the same start and end logic as the first one.
            for (; peakIdx < m_peakList.Count; peakIdx++)
            {
                peak = m_peakList[peakIdx];
                if ((peak.type & IsRIDER) != 0)
                {
                    continue;
                }
                if ((peak.type & (0x001 | ANFisBLfree)) != 0)
                {
                    var point = new ClassicBaseline();
                    point.time = peak.start.X;
                    point.abs = ((peak.type & ANFisBLfree) != 0 ? peak.start_bl : peak.start.Y);
                    if (m_baselineList.Count == 0 || lastAbs < point.time || lastBl != point.abs)
                    {
                        lastAbs = point.time;
                        lastBl = point.abs;
                        point.pen = ((m_baselineList.Count != 0) && !riderFL);
                        m_baselineList.Add(point);
                    }
                    riderFL = false;
                }
                if ((peak.type & (0x002 | ENDisBLfree)) != 0)
                {
                    var point = new ClassicBaseline();
                    point.time = peak.end.X;
                    point.abs = ((peak.type & ENDisBLfree) != 0 ? peak.end_bl : peak.end.Y);
                    riderFL = true;
                    lastAbs = point.time;
                    lastBl = point.abs;
                    point.pen = true;
                    m_baselineList.Add(point);
                }
            }
        }

        /// <summary>
        /// Removes one peak. A rider is simply removed. For a main peak, every rider lying entirely
        /// within its time range is removed first, and its boundary bits are then passed on to the
        /// neighbouring main peaks. The final removal uses the peak reference, because the rider
        /// removals can shift pIdx.
        /// </summary>
        private void ErasePeak(inttype pIdx)
        {
            if ((m_peakList[pIdx].type & IsRIDER) != 0)
            {
                m_peakList.RemoveAt(pIdx);
                return;
            }

            ClassicPeak mPeak = m_peakList[pIdx];
            // Check for rider deletion
            for (int peakIdx = 0; peakIdx < m_peakList.Count; )
            {
                ClassicPeak rPeak = m_peakList[peakIdx];
                if ((rPeak.type & IsRIDER) != 0 &&
                    rPeak.start.X >= mPeak.start.X &&
                    rPeak.end.X <= mPeak.end.X)
                {
                    m_peakList.RemoveAt(peakIdx);
                    continue;
                }
                peakIdx++;
            }

            // Adjust adjacent peaks
            ClassicPeak aPeak;
            aPeak = GetFollowingMainPeak(m_peakList, mPeak);
            if (aPeak != null)
            {
                // The following main peak inherits 0x004. If it has no start bit (0x001 or
                // ANFisBLfree), it gets ANFisBLfree when the deleted peak had ANFisBLfree without
                // ENDisBLfree. Otherwise it gets 0x005 when the deleted peak has none of the 0x600
                // bits. 0x005 includes 0x001, so the neighbour then produces a start baseline
                // point.
                if ((mPeak.type & 0x004) != 0)
                {
                    aPeak.type |= 0x004;
                }
                if ((aPeak.type & (0x001 | ANFisBLfree)) == 0)
                {
                    if ((mPeak.type & (ANFisBLfree | ENDisBLfree)) == ANFisBLfree)
                    {
                        aPeak.type |= ANFisBLfree;
                    }
                    else if ((mPeak.type & 0x600) == 0)
                    {
                        aPeak.type |= 0x005;
                    }
                }
            }
            aPeak = GetPreviousMainPeak(m_peakList, mPeak);
            if (aPeak != null)
            {
                // Mirror of the following-peak case: the previous main peak inherits 0x008, and it
                // gets ENDisBLfree or 0x00A (which includes 0x002) when it has no end bit yet.
                if ((mPeak.type & 0x008) != 0)
                {
                    aPeak.type |= 0x008;
                }
                if ((aPeak.type & (0x002 | ENDisBLfree)) == 0)
                {
                    if ((mPeak.type & (ANFisBLfree | ENDisBLfree)) == ENDisBLfree)
                    {
                        aPeak.type |= ENDisBLfree;
                    }
                    else if ((mPeak.type & 0x600) == 0)
                    {
                        aPeak.type |= 0x00A;
                    }
                }
            }
            m_peakList.Remove(mPeak);
        }

        /// <summary>
        /// Erases every non-rider peak that has any of the 0x38000 bits. The scan restarts after
        /// each erase because ErasePeak shifts indices and may remove riders. It returns true if
        /// any peak was erased, and in that case the baseline points have already been rebuilt.
        /// </summary>
        private bool DeleteThresholdPeaks()
        {
            inttype thresholdPeakCount = 0;
            bool foundThresholdPeakFL;
            do
            {
                foundThresholdPeakFL = false;
                for (inttype peakIdx = 0; peakIdx < m_peakList.Count; peakIdx++)
                {
                    ClassicPeak peak = m_peakList[peakIdx];
                    if (((peak.type & IsRIDER) == 0
                        && (peak.type & 0x38000) != 0))
                    {
                        thresholdPeakCount++;
                        ErasePeak(peakIdx);
                        foundThresholdPeakFL = true;
                        break;
                    }
                }
            } while (foundThresholdPeakFL);

            if (thresholdPeakCount > 0)
            {
                ComputeBaselinePoints();
            }

            return (thresholdPeakCount > 0);
        }

        /// <summary>
        /// Walks the main peaks from left to right with GetFollowingMainPeak. A peak is deleted if
        /// it has NEGATIVREJECT, if its area is below a positive maxReject, or if its height is
        /// below a positive minReject. A limit of zero or less disables that test. For example,
        /// with maxReject 100 a peak of area 80 is deleted. The result tells whether any peak was
        /// deleted.
        /// </summary>
        private bool DeleteMaximumRejectPeaks()
        {
            inttype deletedPeaksCount = 0;
            ClassicPeak curPeak, nextPeak, prevPeak;

            if (m_peakList.Count == 0)
            {
                return false;
            }

            prevPeak = curPeak = m_peakList[0];

            while (curPeak != null)
            {
                // Goto next peak
                prevPeak = curPeak;
                curPeak = GetFollowingMainPeak(m_peakList, prevPeak);

                // We have a main peak
                if ((prevPeak.type & IsRIDER) != 0)
                {
                    // A rider at the head of the list is skipped; curPeak already points to the
                    // next main peak.
                    continue;
                }

                if ((prevPeak.type & NEGATIVREJECT) == 0)
                {
                    double maxReject = 0.0, minReject = 0.0;
                    GetMaximumRejects(prevPeak.max.X, ref maxReject, ref minReject);
                    if (((maxReject <= 0.0) || (prevPeak.area >= maxReject)) &&
                        ((minReject <= 0.0) || (prevPeak.height >= minReject)))
                    {
                        continue;
                    }
                }

                // Peak must be deleted if it was rejected
                // Delete rider hits
                for (inttype idx = 0; idx < m_peakList.Count; idx++)
                {
                    ClassicPeak rPeak = m_peakList[idx];
                    if ((rPeak.type & IsRIDER) != 0 &&
                        rPeak.start.X >= prevPeak.start.X &&
                        rPeak.end.X <= prevPeak.end.X)
                    {
                        // The index is stepped back after RemoveAt so that the element moved into
                        // this slot is also checked.
                        m_peakList.RemoveAt(idx);
                        idx--;
                    }
                }

                // Adjust adjacent peaks, get peaks away first ...
                IBaseline startBl;
                ClassicPeak prevP = GetPreviousMainPeak(m_peakList, prevPeak);
                IBaseline endBl;

                // curPeak is set to the main peak after the deleted one, so the walk continues
                // there once prevPeak has been removed.
                curPeak = nextPeak = GetFollowingMainPeak(m_peakList, prevPeak);
                if (nextPeak != null)
                {
                    // The baseline is taken just inside the neighbour's start while the rejected
                    // peak is still in m_peakList. start_bl then keeps the value it had before the
                    // deletion.
                    startBl = GetBaseline(nextPeak.start.X + TIME_EPSILON());
                    // If the deleted peak had any start or end bits, the next peak already has
                    // start bits, or the previous peak has end bits, the next peak is marked
                    // 0x004. It gets ANFisBLfree only if it has no start bit yet. Otherwise it
                    // always gets ANFisBLfree with the baseline value.
                    if ((((prevPeak.type & (0x003 | ANFisBLfree | ENDisBLfree)) != 0)) ||
                        ((nextPeak.type & (0x001 | ANFisBLfree)) != 0) ||
                        ((prevP != null) && (prevP.type & (0x002 | ENDisBLfree)) != 0))
                    {
                        nextPeak.type |= 0x004;
                        if ((nextPeak.type & (0x001 | ANFisBLfree)) == 0)
                        {
                            nextPeak.type |= ANFisBLfree;
                            nextPeak.start_bl = startBl.SignalValue(nextPeak.start.X);
                        }
                    }
                    else
                    {
                        nextPeak.type |= ANFisBLfree;
                        nextPeak.start_bl = startBl.SignalValue(nextPeak.start.X);
                    }
                }

                if (prevP != null)
                {
                    // Mirror of the next-peak case for the previous main peak's end. The baseline
                    // is taken just inside the previous peak's end, and the bits 0x008 and
                    // ENDisBLfree are set together with end_bl.
                    endBl = GetBaseline(prevP.end.X - TIME_EPSILON());
                    if ((((prevPeak.type & (0x003 | ANFisBLfree | ENDisBLfree)) != 0)) ||
                        ((prevP.type & (0x002 | ENDisBLfree)) != 0) ||
                        ((nextPeak != null) && (nextPeak.type & (0x001 | ANFisBLfree)) != 0))
                    {
                        prevP.type |= 0x008;
                        if ((prevP.type & (0x002 | ENDisBLfree)) == 0)
                        {
                            prevP.type |= ENDisBLfree;
                            prevP.end_bl = endBl.SignalValue(prevP.end.X);
                        }
                    }
                    else
                    {
                        prevP.type |= ENDisBLfree;
                        prevP.end_bl = endBl.SignalValue(prevP.end.X);
                    }

                }
                m_peakList.Remove(prevPeak);
                // Increment number of deleted peaks
                deletedPeaksCount++;
            }

            // Compute baselines if necessary
            if (deletedPeaksCount > 0)
            {
                ComputeBaselinePoints();
            }

            return (deletedPeaksCount > 0);
        }

        /// <summary>
        /// Erases peaks whose start and end times are equal. The scan restarts after each erase
        /// because ErasePeak can remove several entries.
        /// </summary>
        private void DeleteOnePointPeaks()
        {
            bool foundOnePointPeakFL = true;
            while (foundOnePointPeakFL)
            {
                foundOnePointPeakFL = false;
                for (inttype peakIdx = 0; peakIdx < m_peakList.Count; peakIdx++)
                {
                    ClassicPeak peak = m_peakList[peakIdx];
                    if (peak.start.X == peak.end.X)
                    {
                        ErasePeak(peakIdx);
                        foundOnePointPeakFL = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes riders for which GetMainPeak finds no main peak, or which start before or end
        /// after that main peak. It restarts after each removal and returns whether any rider was
        /// removed.
        /// </summary>
        private bool RemoveInvalidRiderPeaks()
        {
            inttype deletedPeaksCount = 0;
            bool deleteFL = false;
            do
            {
                deleteFL = false;
                // Goto next peak
                for (inttype peakIdx = 0; peakIdx < m_peakList.Count; peakIdx++)
                {
                    ClassicPeak rPeak = m_peakList[peakIdx];
                    if ((rPeak.type & IsRIDER) != 0)
                    {
                        ClassicPeak mPeak = GetMainPeak(rPeak);
                        if (mPeak == null)
                        {
                            deleteFL = true;
                        }
                        else if ((rPeak.start.X < mPeak.start.X)
                            || (rPeak.end.X > mPeak.end.X))
                        {
                            deleteFL = true;
                        }
                        if (deleteFL)
                        {
                            // erase rider peak
                            m_peakList.Remove(rPeak);
                            deletedPeaksCount++;
                            break;
                        }
                    }
                }
            } while (deleteFL);

            return (deletedPeaksCount > 0);
        }

        private static bool IsShoulderLineValid(SmoothSpline spline, int leftIdx, int rightIdx)
        {
            return IsShoulderLineValid(spline, leftIdx, rightIdx, false);
        }

        /// <summary>
        /// Returns false if any point strictly between leftIdx and rightIdx lies below the straight
        /// chord joining the two end points. It uses raw Y values, or the smoothed spline values
        /// when useSplinePointsFL is set. Equal or adjacent indices give true. Example: ends (0, 0)
        /// and (2, 2) with a middle point (1, 0.5) give a chord value of 1 above 0.5, so the result
        /// is false.
        /// </summary>
        private static bool IsShoulderLineValid(SmoothSpline spline, int leftIdx, int rightIdx, bool useSplinePointsFL)
        {
            if (leftIdx == rightIdx) return true;

            /* compute line parameters */
            double slope;
            if (useSplinePointsFL)
                slope = (spline.GetValue(rightIdx) - spline.GetValue(leftIdx)) / (spline.GetX(rightIdx) - spline.GetX(leftIdx));
            else
                slope = (spline.GetY(rightIdx) - spline.GetY(leftIdx)) / (spline.GetX(rightIdx) - spline.GetX(leftIdx));

            int idx;
            for (idx = leftIdx + 1; idx < rightIdx; idx++)
            {
                double x = spline.GetX(idx);
                if (useSplinePointsFL)
                {
                    double l = spline.GetValue(leftIdx) + slope * (x - spline.GetX(leftIdx));
                    if (l > spline.GetValue(idx))
                    {
                        return false;
                    }
                }
                else
                {
                    double l = spline.GetY(leftIdx) + slope * (x - spline.GetX(leftIdx));
                    if (l > spline.GetY(idx))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fits a straight line by weighted least squares to all points except the last. Each point
        /// is weighted by the time gap to the next point. The result is the spread between the
        /// largest and smallest residual, so points lying exactly on a line give 0.
        /// </summary>
        private static double ComputeSplineNoise(SmoothSpline spline)
        {
            double sxw = 0.0;
            double syw = 0.0;
            double sxxw = 0.0;
            double sxyw = 0.0;
            double xp, yp;
            double sw = 0.0;
            double dist;

            for (var pointIdx = 0; pointIdx < spline.GetNPoints() - 1; pointIdx++)
            {
                xp = spline.GetX(pointIdx);
                yp = spline.GetY(pointIdx);
                var w = spline.GetX(pointIdx + 1) - spline.GetX(pointIdx);
                sw += w;
                sxw += w * xp;
                syw += w * yp;
                sxyw += w * xp * yp;
                sxxw += w * xp * xp;
            }

            // Check for noise type line spline
            var m = sw * sxxw - sxw * sxw;
            // A zero determinant occurs for fewer than two points or when all x values are equal,
            // and NaN is returned.
            if (m == 0.0)
            {
                return Double.NaN;
            }

            // These are the intercept (a) and slope (b) from the weighted normal equations.
            var a = (syw * sxxw - sxw * sxyw) / m;
            var b = (sw * sxyw - sxw * syw) / m;
            var minDist = Double.NaN;
            var maxDist = Double.NaN;
            for (var pointIdx = 0; pointIdx < spline.GetNPoints() - 1; pointIdx++)
            {
                dist = spline.GetY(pointIdx);
                dist -= (a + spline.GetX(pointIdx) * b);

                if (Double.IsNaN(minDist) || dist < minDist)
                {
                    minDist = dist;
                }

                if (Double.IsNaN(maxDist) || dist > maxDist)
                {
                    maxDist = dist;
                }
            }

            if (!Double.IsNaN(minDist) && !Double.IsNaN(maxDist))
            {
                return (maxDist - minDist);
            }
            return Double.NaN;
        }

        /// <summary>
        /// Returns the last Sensitivity value whose retention time is at or before time, or
        /// dfltNoise if there is none. The walk stops at the first setting later than time, so
        /// parList is read in time order. Example: Sensitivity 0.1 at 0 and 0.3 at 5 gives 0.3 for
        /// time 7 and 0.1 for time 3.
        /// </summary>
        private static double GetDetNoise(double time, double dfltNoise, PdetParCtrl pd_parP)
        {
            doubletype detNoise = dfltNoise;
            for (int parPointIdx = 0; parPointIdx < pd_parP.parList.Count; parPointIdx++)
            {
                IDetectionSetting pointP = pd_parP.parList[parPointIdx];
                if (pointP.RetentionTime.Value.Value > time)
                {
                    break;
                }
                if (pointP.ParameterName == DetectionParameterName.Sensitivity)
                {
                    detNoise = pointP.ParameterValue.Value.Value;
                }
            }
            return detNoise;
        }

        /// <summary>
        /// Builds spline sections over the peak-free parts of the signal, excluding rider-up
        /// regions and adding an edge section of WIDTHPART at each end of the time axis. It
        /// deactivates sections that are too short or too noisy, searches a smoothing weight that
        /// all active sections tolerate, and returns the mean and maximum absolute curvature
        /// through the ref arguments. If there are no peaks or fewer than two sections, the ref
        /// values stay unchanged.
        /// </summary>
        private void PrepareShoulderDetection(ref double blAvCurve, ref double blMaxCurve, ref double splineWeight)
        {
            if (m_peakList.Count == 0)
            {
                return;
            }

            ClassicPeak peak, nextPeak;
            List<BaselineSpline> blSplineList = new List<BaselineSpline>();

            // Put every range between two peaks within a list item.
            // These subsections will be divided later on again in case of
            // valley and riding events.
            BaselineSpline spline;

            // A section is made for the gap before the first peak, but only if the peak starts
            // after the axis minimum.
            double endTime = m_SignalTimeAxisMin;
            peak = m_peakList[0];
            if (endTime < peak.start.X)
            {
                spline = new BaselineSpline();
                spline.startTime = endTime;
                spline.endTime = peak.start.X;
                blSplineList.Add(spline);
            }
            foreach (var curPeak in m_peakList)
            {
                // GetNextPeak also returns riders. Overlapping peaks give item <= end.X, so no
                // section is made between them.
                nextPeak = GetNextPeak(m_peakList, curPeak);
                double item;
                if (nextPeak == null)
                {
                    item = m_SignalTimeAxisMax;
                }
                else
                {
                    item = nextPeak.start.X;
                }
                if (item > curPeak.end.X)
                {
                    spline = new BaselineSpline();
                    spline.startTime = curPeak.end.X;
                    spline.endTime = item;
                    blSplineList.Add(spline);
                }
            }

            // Check for forbidden regions to delete shadow peaks within this ranges
            List<double> riderlist = new List<double>();
            // riderlist collects the times where the RIDERUP setting switches on (value 1) and
            // off, as alternating start and end times. Example: on at 2.0, off at 4.0 and on at
            // 6.0 give [2, 4, 6], that is, the regions 2–4 and 6 up to the axis maximum.
            Boolean negFl = false;
            // Collect riderup sections
            for (int parPointIdx = 0; parPointIdx < pd_parP.parList.Count; parPointIdx++)
            {
                IDetectionSetting pointP = pd_parP.parList[parPointIdx];
                if (pointP.ParameterName == (DetectionParameterName)RIDERUP)
                {
                    if ((int)pointP.ParameterValue.Value.Value == 1)
                    {
                        if (!negFl)
                        {
                            riderlist.Add(pointP.RetentionTime.Value.Value);
                        }
                        negFl = true;
                    }
                    else
                    {
                        if (negFl)
                        {
                            riderlist.Add(pointP.RetentionTime.Value.Value);
                        }
                        negFl = false;
                    }
                }
            }
            for (int listIdx = 0; listIdx < riderlist.Count; listIdx += 2)
            {
                double startT, endT;

                startT = riderlist[listIdx];
                endT = (listIdx + 1) < riderlist.Count ? riderlist[listIdx + 1] : m_SignalTimeAxisMax;
                if (startT >= endT)
                {
                    continue;
                }

                // search for involved splines
                for (int splineSectionIdx = 0; splineSectionIdx < blSplineList.Count; splineSectionIdx++)
                {
                    spline = blSplineList[splineSectionIdx];
                    // Each section is clipped against the region. It is skipped if it does not
                    // overlap, removed if it lies fully inside, trimmed if it overlaps one side,
                    // or split if it spans the whole region.
                    if ((spline.endTime <= startT) || (spline.startTime >= endT))
                    {
                        continue;
                    }
                    if (spline.startTime >= startT && spline.endTime <= endT)
                    {
                        // spline within region => delete it
                        blSplineList.RemoveAt(splineSectionIdx);
                        splineSectionIdx--;
                        continue;
                    }
                    if (spline.startTime < startT && spline.endTime <= endT)
                    {
                        // spline left of region => modify its endtime
                        spline.endTime = startT;
                        continue;
                    }
                    if (spline.startTime >= startT && spline.endTime > endT)
                    {
                        // spline right of region => modify its starttime
                        spline.startTime = endT;
                        continue;
                    }
                    // spline contains region => modify both splines
                    BaselineSpline spline2 = new BaselineSpline();
                    if (m_UseCM7_17991_Fix == true)
                    {
                        spline2.startTime = spline.startTime;
                        spline2.endTime = startT;
                        spline.startTime = endT;
                    }
                    else
                    {
                        spline.startTime = endT;
                        spline2.endTime = startT;
                    }
                    blSplineList.Insert(splineSectionIdx, spline2);
                }
            }
            // Add first and last splines
            spline = new BaselineSpline();
            // The edge sections give the noise estimate below, which uses the first and last
            // sections.
            spline.startTime = m_SignalTimeAxisMin;
            spline.endTime = m_SignalTimeAxisMin + WIDTHPART;
            blSplineList.Insert(0, spline);

            if (m_UseCM7_17991_Fix == true)
            {
                spline = new BaselineSpline();
            }
            spline.startTime = m_SignalTimeAxisMax - WIDTHPART;
            spline.endTime = m_SignalTimeAxisMax;
            blSplineList.Add(spline);

            // Fill the splines
            for (inttype splineSectionIdx = 0; splineSectionIdx < blSplineList.Count; splineSectionIdx++)
            {
                // TIME_EPSILON is added so that a sample lying exactly on a section boundary still
                // counts as at or before it.
                var startIndex = m_Signal.IndexAtOrBefore(blSplineList[splineSectionIdx].startTime + TIME_EPSILON());
                int endIndex = m_Signal.IndexAtOrBefore(blSplineList[splineSectionIdx].endTime + TIME_EPSILON());

                int nPoints = endIndex - startIndex + 1;
                // Only the first section may have as few as 2 points; every other section needs at
                // least 10 points or is deactivated.
                if ((splineSectionIdx > 0 && splineSectionIdx < blSplineList.Count && nPoints < 10) || nPoints < 2)
                {
                    blSplineList[splineSectionIdx].activeFL = false;
                    continue;
                }
                blSplineList[splineSectionIdx].nPoints = nPoints;
                blSplineList[splineSectionIdx].spline.SetMode(SmoothSpline.SplineModeEN.splineFull);
                blSplineList[splineSectionIdx].spline.SetRawDataPoints(m_Signal, startIndex, nPoints);
            }

            // Check region noise
            if (blSplineList.Count < 2) return;
            // Determine smaller noise of both splines
            double minSplineNoise = 0.0;
            {
                // The noise is the larger of the two edge-section noises, which are used only when
                // there are more than two sections. If both are NaN or zero, the noise falls back
                // to pd_parP.origNoise.
                if (blSplineList.Count > 2)
                {
                    var noise = ComputeSplineNoise(blSplineList[0].spline);
                    if (!double.IsNaN(noise) && noise > minSplineNoise)
                    {
                        minSplineNoise = noise;
                    }

                    noise = ComputeSplineNoise(blSplineList[blSplineList.Count - 1].spline);
                    if (!double.IsNaN(noise) && noise > minSplineNoise)
                    {
                        minSplineNoise = noise;
                    }
                }
                if (minSplineNoise == 0.0)
                {
                    minSplineNoise = pd_parP.origNoise;
                }
            }
            for (inttype splineSectionIdx = 0; splineSectionIdx < blSplineList.Count; splineSectionIdx++)
            {
                if (!blSplineList[splineSectionIdx].activeFL) continue;

                // Check region noise
                double detNoise = GetDetNoise(blSplineList[splineSectionIdx].startTime, minSplineNoise, pd_parP);
                detNoise *= 2;
                SmoothSpline smoothSpline = blSplineList[splineSectionIdx].spline;
                smoothSpline.SetWeight(1.0E-9);
                smoothSpline.ComputeSpline();

                inttype splineIdx = 0;
                for (; splineIdx < smoothSpline.GetNPoints() - 1; splineIdx++)
                {
                    var dist = Math.Abs(smoothSpline.GetY(splineIdx) - smoothSpline.GetValue(splineIdx));
                    if (dist > detNoise) break;
                }
                if (splineIdx < (smoothSpline.GetNPoints() - 1))
                {
                    // region is too noisy => deactivate it
                    blSplineList[splineSectionIdx].activeFL = false;
                }
            }

            // Find appropriate weights for alle splines
            double temporarySplineWeight = 1.0E-10;
            double mtmpSplineWeight = temporarySplineWeight;
            inttype sectionIdx;
            do
            {
                mtmpSplineWeight *= PAPEfak;
                for (sectionIdx = 0; sectionIdx < blSplineList.Count; sectionIdx++)
                {
                    if (blSplineList[sectionIdx].activeFL)
                    {
                        double detNoise = GetDetNoise(blSplineList[sectionIdx].startTime, minSplineNoise, pd_parP);
                        detNoise /= 3;
                        SmoothSpline smoothSpline = blSplineList[sectionIdx].spline;
                        smoothSpline.SetWeight(mtmpSplineWeight);
                        smoothSpline.ComputeSpline();

                        inttype splineIdx = 0;
                        for (; splineIdx < smoothSpline.GetNPoints() - 1; splineIdx++)
                        {
                            var dist = Math.Abs(smoothSpline.GetY(splineIdx) - smoothSpline.GetValue(splineIdx));
                            if (dist > detNoise)
                                break;
                        }
                        if (splineIdx < (smoothSpline.GetNPoints() - 1))
                            break;  // loop on splines
                    }
                }
            } while (sectionIdx >= blSplineList.Count && mtmpSplineWeight < PACURVE);

            // A weight of 9.9E-10 or more is replaced by 0.00001.
            if (mtmpSplineWeight >= 9.9E-10)
            {
                mtmpSplineWeight = 0.00001;
            }
            temporarySplineWeight = mtmpSplineWeight;

            // Compute curvatures
            double nCurve = 0.0;
            double totalWidth = 0.0;
            double maxCurve = 0.0;
            // The mean curvature is weighted by the spacing of the points. Example: two intervals
            // of width 1 and 3 with curvatures 2 and 4 give (2 + 12) / 4 = 3.5, and the maximum is
            // 4.
            for (inttype splineSectionIdx = 0; splineSectionIdx < blSplineList.Count; splineSectionIdx++)
            {
                SmoothSpline smoothSpline = blSplineList[splineSectionIdx].spline;
                for (inttype splineIdx = 0; splineIdx < blSplineList[splineSectionIdx].nPoints - 1; splineIdx++)
                {
                    double w = smoothSpline.GetX(splineIdx + 1) - smoothSpline.GetX(splineIdx);
                    double h = Math.Abs(smoothSpline.GetCurve(splineIdx));
                    nCurve += w * h;
                    totalWidth += w;
                    if (h <= maxCurve) continue;
                    maxCurve = h;
                }
            }

            // Return values
            blAvCurve = nCurve / totalWidth;
            blMaxCurve = maxCurve;
            splineWeight = temporarySplineWeight;
        }
        #endregion
    }
}
