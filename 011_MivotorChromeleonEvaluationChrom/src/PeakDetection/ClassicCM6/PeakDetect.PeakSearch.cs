/*
 * Finds chromatogram peaks by scanning the signal with a numeric first and second derivative and a
 * state held in peakStatus (flat, up, summit, down and their negative mirrors). isflat,
 * isFlankNotYetAccepted, isuphill and isdownhill each handle one phase of that state machine.
 * isuphill, on confirming a summit, calls searchPeakanf to walk back to the start and then rewinds
 * the scan to the apex for the end search. storePeak and treatPeakend record each accepted peak
 * and its baseline bits in m_peakList, and continue the scan from the peak end. Later passes
 * rework that list: SmoothPeaks, ForceRiderTypes and ForceMainTypes move touching borders to
 * valleys and set or clear baseline bits, and ComputeHeight measures heights against the resulting
 * baseline segments.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
	internal partial class PeakDetect
	{
		//-----------------------------------------------------------------------
		// 
		// BLLOCKED returns whether baseline locking is active at the moment.
		// 
		//-----------------------------------------------------------------------

		private bool BLLOCKED()
		{
			// The double negation leaves the plain result of IsBaselineStrongLocked for the
			// current item's blockBlFL setting.
			return !(!IsBaselineStrongLocked(this.pd_parP.item.blockBlFL));
		}

		//-----------------------------------------------------------------------
		// 
		// BLLOCK_FIRST returns whether baseline locking is working in the first mode.
		// 
		//-----------------------------------------------------------------------

		private bool BLLOCK_FIRST()
		{
			return pd_parP.blLockFirst;
		}

		//-----------------------------------------------------------------------
		// 
		// BLLOCK_LEVEL returns the baseline locking level.
		// 
		//-----------------------------------------------------------------------

		private double BLLOCK_LEVEL()
		{
			return pd_parP.blLockLevel;
		}

		//-----------------------------------------------------------------------
		// 
		// BLLOCK_PEAK returns whether the peak is subject to base line locking.
		// 
		//-----------------------------------------------------------------------

		private bool BLLOCK_PEAK()
		{
			// searchPeakanf sets ANFisNoBL in peakArt when the start was found while locking was
			// active, so this reports on the peak under construction and not on the live lock
			// state.
			return ((this.peakArt & ANFisNoBL) != 0);
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private PdetParCtrl pd_parP = new PdetParCtrl();

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private List<ClassicPeak> m_peakList = new List<ClassicPeak>();
		private List<ClassicBaseline> m_baselineList = new List<ClassicBaseline>();

		//-----------------------------------------------------------------------
		// constructor
		//-----------------------------------------------------------------------

		public PeakDetect(ChromatogramModel model, AlgorithmVersion<ClassicFix> algorithmVersion = null)
		{
			// With no version passed in, the version is taken from the processing method, so
			// callers normally need only the model.
			if (algorithmVersion == null)
			{
				algorithmVersion = AlgorithmVersion.GetClassicVersion(model.ProcessingMethod);
			}

			// These flags are read once here. m_UseCM7_19567_Fix and m_UseCM7_11064_Fix choose
			// between two code paths in SmoothPeaks and ForceMainEnd.
			m_UseCM7_11064_Fix = algorithmVersion.Contains(ClassicFix.CM7_11064_CorrectedCoordinates);
			m_UseCM7_17991_Fix = algorithmVersion.Contains(ClassicFix.CM7_17991_PeakShoulder_FixPortingBugs);
			m_UseCM7_19567_Fix = algorithmVersion.Contains(ClassicFix.CM7_19567_FindValley_HavingPeakGroups);
			m_UseCM7_17357_Fix = algorithmVersion.Contains(ClassicFix.CM7_17357_ImprovedPeakTangents);

			// The time-axis bounds and sample count are cached because every scan loop below uses
			// them as its limits.
			m_Model = model;
			m_Signal = model.SignalReader;
			m_SignalTimeAxisMin = m_Signal.TimeAxis.Min;
			m_SignalTimeAxisMax = m_Signal.TimeAxis.Max;
			m_SignalCount = m_Signal.Count;
			m_ProcessingMethod = model.ProcessingMethod;
			m_ManualComponentAssignmentList = model.ManualComponentAssignments;

			// Without an injection, m_sampleType keeps its default value, and that value still
			// selects the detection settings below.
			IInjection injection = model.Chromatogram.Injection;
			if (injection != null)
				m_sampleType = (SampleType)injection.Type.Value.Value;

			DetectionParametersLocation location = DetectionParametersLocation.GetLocation(model);
			IDetectionSettingList allDetectionSettings = location.GetClassicDetectionSettings(model.ProcessingMethod);
			 // parList keeps only the settings that apply to this sample type and channel.
			 pd_parP.parList = allDetectionSettings.ReduceList(m_sampleType, model.ChannelName);

			// This must come last, because InitPeakDetection reads m_Signal and the cached axis
			// bounds set above.
			InitPeakDetection();
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private static ClassicPeak GetNextPeak(List<ClassicPeak> peakList, ClassicPeak peak)
		{
			// IndexOf gives -1 for a peak not in the list, which fails the first test, so both a
			// missing peak and the last peak yield null.
			int idx = peakList.IndexOf(peak);
			if (idx >= 0 && idx < (peakList.Count - 1))
			{
				return peakList[idx + 1];
			}
			else
			{
				return null;
			}
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private static ClassicPeak GetPrevPeak(List<ClassicPeak> peakList, ClassicPeak peak)
		{
			// A missing peak (-1) and the first peak (0) both fail idx > 0 and give null.
			int idx = peakList.IndexOf(peak);
			if (idx > 0 && idx < peakList.Count)
			{
				return peakList[idx - 1];
			}
			else
			{
				return null;
			}
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private static ClassicPeak GetFollowingMainPeak(List<ClassicPeak> peakList, ClassicPeak peak)
		{
			// Rider peaks (IsRIDER set) are skipped, so the result is the next main peak. If peak
			// is not in the list, IndexOf gives -1, idx becomes 0, and the search starts at the
			// head of the list.
			if (peakList == null) return null;
			int idx = peakList.IndexOf(peak);
			idx++;

			for (; idx < peakList.Count; ++idx)
			{
				if ((peakList[idx].type & IsRIDER) == 0) break;
			}
			if (idx >= peakList.Count) return null;
			return peakList[idx];
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private static ClassicPeak GetPreviousMainPeak(List<ClassicPeak> peakList, ClassicPeak peak)
		{
			if (peakList == null) return null;
			// For a missing peak idx becomes -2, the loop does not run, and null is returned.
			int idx = peakList.IndexOf(peak);
			idx--;

			for (; idx >= 0; --idx)
			{
				if ((peakList[idx].type & IsRIDER) == 0) break;
			}
			if (idx < 0) return null;
			return peakList[idx];
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		static private double TIME_EPSILON()
		{
			// Because this returns 0.0, the offset added before IndexAtOrBefore calls changes
			// nothing.
			return 0.0;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void InitPeakDetection()
		{
			// One sixth of a time unit is measured at each end of the signal for the noise
			// estimate.
			double baselineAdjustRatio = 0.166666666666666666;
			double noiseLeft;
			double noiseRight;
			double minNoise;

			// The raw unit is one ten-thousandth of the detector range. A zero range falls back to
			// 1.0, so oneRawUnit is never zero.
			oneRawUnit = m_Signal.LegacyDetectorRangeMax / 10000.0;
			if (oneRawUnit == 0.0)
			{
				oneRawUnit = 1.0;
			}

			// qavstep is the mean sample spacing. For example, a 0 to 10 axis with 1001 points
			// gives 10 / 1000 = 0.01. A signal with zero or one sample uses 1.0.
			if (m_SignalCount > 1)
			{
				qavstep = (m_SignalTimeAxisMax - m_SignalTimeAxisMin) / (m_SignalCount - 1);
			}
			else
			{
				qavstep = 1.0;
			}
			// Every scan position and derivative reference starts at the first time on the axis.
			lastPeakEnd = peakEnd = derLasttime = abszeit = m_SignalTimeAxisMin;

			// Noise is measured over the first and last sixth of a unit, and the quieter end
			// becomes origNoise. An empty signal leaves origNoise untouched.
			if (m_SignalCount > 0)
			{
				noiseLeft = ComputeNoise(m_SignalTimeAxisMin, baselineAdjustRatio);
				noiseRight = ComputeNoise(m_SignalTimeAxisMax - baselineAdjustRatio, baselineAdjustRatio);

				minNoise = Math.Min(noiseLeft, noiseRight); // take the smaller one

				pd_parP.origNoise = minNoise;
			}

			// parReset runs after origNoise is set, so it can use that value.
			parReset();
		}

		//-----------------------------------------------------------------------
		// derivative
		//
		//	Statement:	Diese Funktion implementiert die numerische 
		//			Differentiation.
		//	Returns:	0 kein Schritt
		//			1 normaler Schritt
		//			2 zu klein f³r statistische Auswertung
		//
		//--------------------------------------------------------------------------
		//
		//  Diese Function steuert die Ableitungsbildung
		//
		//-----------------------------------------------------------------------		

		private int derivative()
		{
			double umeras, ustep, colstep;
			double delx, U;

			// Ensure minimum timing resolution (necessary for some high resolution
			// systems (e.g. MSQ)

			umeras = uact - derUlast;
			// umeras and ustep are measured from the last accepted point (derUlast, derLasttime),
			// not from the previous sample. Rejected steps therefore add up until one is large
			// enough.
			ustep = Math.Abs(abszeit - derLasttime);

			colstep = ustep;

			// A step is ignored when it is shorter than STEPlLIMIT, or when it is shorter than the
			// filter width and the signal change is below the noise level. Returning 0 here leaves
			// slope, curve and the reference point untouched.
			if (ustep < STEPlLIMIT
				|| (colstep < pd_parP.item.filter
				&& Math.Abs(umeras) < pd_parP.item.noise))

			{
				return (0);
			}


			//	normaler Schritt

			oldslope = slope;
			// The reference point moves only for accepted steps, so the next slope spans from
			// here.
			derLasttime = abszeit;
			derUlast = uact;
			slope = umeras / colstep;

			// Curvature is the slope change divided by the mean of this and the previous step. For
			// example, steps of 0.01 and a slope going from 1 to 2 give (2 - 1) / 0.01 = 100.
			delx = (ustep + derOldstep) / 2;
			oldcurve = curve;
			curve = (slope - oldslope) / delx;
			derOldstep = ustep;



			// The phase decides which counter changes and whether the running curvature average
			// below gets updated. Only the FLAT, UPCRV and NEGUPCRV phases fall through to it.
			switch (peakStatus)
			{
				case PeakDetectStatusEN.NEGUPCRV:
					if (slope < 0)
						++paCount;
					break;

				// paCount counts points that keep rising. isFlankNotYetAccepted needs 3 of them
				// before it accepts an up flank.
				case PeakDetectStatusEN.UPCRV:
					if (slope >= 0)
						++paCount;
					break;

				case PeakDetectStatusEN.FLAT:
					break;

				// peCount grows while the descent has ended or flattened out: a rising slope, or a
				// slope within threshSl with falling curvature below threshPe. Any other step
				// resets it to 0. isdownhill ends the peak at 3.
				case PeakDetectStatusEN.BCKDN:
				case PeakDetectStatusEN.DOWN:
					// FS-101945 03-21-2016:
					// peCount can be incremented twice (very infrequently) and
					// lead to a time filter issue or a crash if the second occurrence
					// is out of range. Added the check for '-slope <= threshSl'
					// to avoid doing the incrementing twice.
					if (slope > 0 || (-slope <= threshSl && curve < oldcurve && curve < threshPe))
						++peCount;
					else
						peCount = 0;
					return (1);

				// This mirrors the DOWN rule with the signs reversed, for negative peaks.
				case PeakDetectStatusEN.NEGBCKDN:
				case PeakDetectStatusEN.NEGDOWN:
					// same fix as for DOWN
					if (slope < 0 || (slope <= threshSl && curve > oldcurve && -curve < threshPe))
						++peCount;
					else
						peCount = 0;
					return (1);

				// Up, summit-building and inhibited phases only need the fresh slope and curve, so
				// the curvature average is not updated here.
				case PeakDetectStatusEN.NEGUP:
				case PeakDetectStatusEN.UP:
				case PeakDetectStatusEN.INHIBITINTEG:
					return (1);

				default:
					return (0);
			}

			//	rotate values for filter eleminating small peaks
			if (Math.Round(ustep, 6) < Math.Round(qavstep, 6))
			{
				return (3);
			}

			// U is the length-weighted mean absolute curvature. threshPa (flat test) and
			// blCurvelimit (baseline test) scale with it.
			avCurve += Math.Abs(curve) * delx;
			avLength += delx;

			U = avCurve / avLength;
			threshPa = PACURVE * U;
			blCurvelimit = BLLIMIT * U;


			// Once more than 0.5 time units have been collected, the curvature sum is halved and
			// the length is set back to WIDTHPART. Older curvature therefore loses weight and the
			// thresholds follow the recent signal.
			if (avLength > 0.5)
			{
				avCurve /= 2;
				avLength = WIDTHPART;
			}
			return (2);
		}



		//-----------------------------------------------------------------------
		//	checkBlLockStatus
		//
		//	Statement: 	Returns true if the Baseline Locking level is active at the moment.
		//
		//------------------------------------------------------------------------

		private bool checkBlLockStatus()
		{
			// Without negative detection, the lock holds whenever the signal is at or below the
			// lock level. With negDetFL, it also needs a non-negative slope below the level, or
			// holds above the level with a non-positive slope.
			return (BLLOCKED()
				&& ((uact <= BLLOCK_LEVEL() && (!negDetFL || slope >= 0))
				|| (uact >= BLLOCK_LEVEL() && negDetFL && slope <= 0)));
		}

		//-----------------------------------------------------------------------
		//	isflat
		//
		//	Statement: 	Erkennt Flachstellen der Kurve und schaltet in den Modus
		//	FLAT falls vorhanden
		//
		//------------------------------------------------------------------------

		private bool isflat()
		{
			// In positive mode the signed curvature is compared, so any negative curvature counts
			// as flat. In negative mode the magnitude is compared. A step no longer than qavstep
			// never counts as flat unless the lock applies.
			paCount = 0;

			if ((step > qavstep && ((!negDetFL && curve < threshPa) || (negDetFL && Math.Abs(curve) < threshPa)))
				|| checkBlLockStatus())
			{
				// there is a baseline curve
				return (true);
			}
			else
			{
				// On leaving FLAT, NEGUPCRV is chosen only with negative detection on and a
				// non-positive slope. The current point becomes the candidate start.
				peakStatus = (slope > 0 || !negDetFL) ? PeakDetectStatusEN.UPCRV : PeakDetectStatusEN.NEGUPCRV;
				uanf = uact;
				peakAnf = abszeit;
				return (false);
			}
		}

		//-----------------------------------------------------------------------
		//	isFlankNotYetAccepted
		//
		//	Statement: Used to check if there is enough up/down flank to begin detection.
		//
		//------------------------------------------------------------------------

		private bool isFlankNotYetAccepted(bool negFL)
		{
			// A slope against the flank direction drops back to FLAT. The caller keeps collecting
			// until derivative has counted 3 points in the flank direction.
			if ((!negFL && slope < 0) || (negFL && slope > 0))
			{
				peakStatus = PeakDetectStatusEN.FLAT;
				return (true);
			}
			if (paCount < 3)
				return (true);


			// start detecting a peak (reset summit parameters)
			umax = uact;
			peakMax = abszeit;
			peakMaxIdx = abszeitIdx;
			downCount = 0;
			peakMaxSlope = 0;

			// Setting these to MinValue makes the first comparison in isuphill always replace
			// them.
			peakMaxCurve = double.MinValue;
			leftwidth = leftheight = double.MinValue;
			peakStatus = negFL ? PeakDetectStatusEN.NEGUP : PeakDetectStatusEN.UP;

			return false;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		private void setBlValues()
		{
			// Under a lock, the baseline knot sits on the lock level with zero slope. Otherwise it
			// sits on the found start, with the negated current slope as the reference for the
			// curvature test in legalBaseline.
			blLastslope = BLLOCKED() ? 0 : -slope;
			blKnot = peakAnf;
			ublKnot = BLLOCKED() ? BLLOCK_LEVEL() : uanf;
		}

		//-----------------------------------------------------------------------
		//	searchPeakanf
		//
		//	Statement:	find start of peak
		//
		//------------------------------------------------------------------------

		private void searchPeakanf(bool negFL)
		{
			// Walks left from the point of greatest curvature to find the lowest point (highest
			// for negative peaks) that is far enough from the summit side. That point becomes the
			// start, and the baseline knot is then set or carried over from the previous peak.
			double leftA = 0;
			double ub;
			double lc = 0;
			double pa;
			double from = m_SignalTimeAxisMin;

			ub = uanf;
			pa = peakAnf;

			// Under a lock, a start before the lock start is moved forward to the lock start and
			// takes the lock's signal value.
			if (BLLOCKED() && zeitMaxCurve < pd_parP.blLockStart)
			{
				peakAnf = zeitMaxCurve = pd_parP.blLockStart;
				uanf = umaxCurve = pd_parP.blLockAct;

				zeitMaxCurveIdx = m_Signal.IndexAtOrBefore(zeitMaxCurve + TIME_EPSILON());
			}
			else
			{
				// This sentinel makes the first visited point the running minimum (or maximum for
				// negative peaks).
				uanf = (negFL ? double.MinValue : LARGEFLOAT);
			}

			// The scan position and the derivative reference are reset to the max-curvature
			// sample, so the backward walk starts from a consistent state.
			abszeitIdx = zeitMaxCurveIdx;
			abszeit = derLasttime = m_Signal[abszeitIdx].X;
			uact = derUlast = m_Signal[abszeitIdx].Y;

			slope = negFL ? LARGEFLOAT : double.MinValue;
			peCount = 0;

			// The walk stops at the later of the previous peak end and any inhibit time given by
			// GetInhibitOnTime, and also at index 0.
			from = GetInhibitOnTime(lastPeakEnd, abszeit);

			while ((peCount < 3 || leftA < leftheight || lc < leftwidth) && (abszeit > from) && (abszeitIdx > 0))
			{
				abszeitIdx--;
				DataPoint dp = m_Signal[abszeitIdx];
				abszeit = dp.X;
				uact = dp.Y;

				// A new extreme moves the start, but under a lock only values on the proper side
				// of the lock level are taken, or the first value while the sentinel is still in
				// place. leftA and lc restart at 0 either way.
				if ((negFL && uact > uanf) || (!negFL && uact < uanf))
				{
					if ((negFL && (!BLLOCKED() || uact <= BLLOCK_LEVEL() || uanf == double.MinValue))
						|| (!negFL && (!BLLOCKED() || uact >= BLLOCK_LEVEL() || uanf == LARGEFLOAT)))
					{
						uanf = uact;
						peakAnf = abszeit;
					}
					leftwidth = leftheight = double.MinValue;
					lc = leftA = 0;
				}
				// For points no lower than the start, leftA and lc measure the height and time
				// gained since the start. leftheight and leftwidth are MINENDPROZ fractions of the
				// distance back to the entry values ub and pa, and the loop needs both to be
				// reached.
				if ((negFL && uact <= uanf)
					|| (!negFL && uact >= uanf))
				{
					leftheight = (uact - ub) * MINENDPROZ;
					leftA = (negFL ? uanf - uact : uact - uanf);
					leftwidth = (abszeit - pa) * MINENDPROZ;
					lc = (double)(peakAnf - abszeit);
				}

				// derivative keeps slope and curve current as the walk moves left.
				derivative();

				// Under a lock, the walk stops on crossing the lock level. Without a lock, a
				// negative-mode walk stops once the start lies above both the baseline knot and
				// the last peak's end level.
				if (BLLOCKED())
				{
					if (negFL && uact >= BLLOCK_LEVEL())
						break;
					if (!negFL && uact <= BLLOCK_LEVEL())
						break;
				}
				else
					if (negFL && m_peakList.Count > 0 && uanf > ublKnot && uanf > lastUend)
					break;
			}

			// peakArt starts with only the lock marker, and storePeak adds the remaining bits.
			peakArt = BLLOCKED() ? ANFisNoBL : 0;
			blLevel = BLLOCK_LEVEL();
			blLockFirst = BLLOCK_FIRST();

			if (m_peakList.Count == 0)
			{
				//first peak

				setBlValues();
			}
			else
			{
				ClassicPeak lastpeak = m_peakList[m_peakList.Count - 1];

				// Don't continue (= draw Continued Baseline) if not both peaks are baseline linked.
				// Also, don't continue if any of the peaks are in a baseline locked area (different levels)
				if ((lastpeak.type & 2) == 0
					&& peakAnf < (lastPeakEnd + lastWidth * WIDTHPART)
					&& !BLLOCKED()
					&& !IsInhibitBetween(lastPeakEnd, peakAnf))
				{
					peakAnf = lastPeakEnd;
					uanf = lastUend;

					// If the previous end is free of the baseline, the baseline knot restarts from
					// the shared point.
					if ((lastpeak.type & ENDisBLfree) != 0)
					{
						//Baseline nur vom Ende des letzen Peaks
						setBlValues();
					}
				}
				else
				{
					// A separated start gets its own baseline knot, and the previous peak's end is
					// marked baseline-linked unless its end is baseline-free.
					setBlValues();
					if ((lastpeak.type & ENDisBLfree) == 0)
						lastpeak.type |= 2;
				}
			}
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private bool isuphill(bool negFL)
		{
			// Along the up flank, the steepest slope and the greatest curvature are kept. They set
			// the summit thresholds and the point where searchPeakanf starts.
			if (negFL && (-slope > peakMaxSlope))
			{
				peakMaxSlope = -slope;
			}
			if (!negFL && (slope > peakMaxSlope))
			{
				peakMaxSlope = slope;
			}

			if ((negFL && (-curve > peakMaxCurve)) || (!negFL && (curve > peakMaxCurve)))
			{
				peakMaxCurve = negFL ? (-curve) : curve;
				zeitMaxCurve = abszeit;

				zeitMaxCurveIdx = abszeitIdx;

				umaxCurve = uact;
			}

			// While the signal still climbs, downCount resets and the apex moves. leftheight then
			// tracks MINENDPROZ of the rise above the start.
			if ((negFL && uact < olduact) || (!negFL && uact > olduact))
			{
				downCount = 0;
				if ((negFL && uact < umax) || (!negFL && uact > umax))
				{
					umax = uact;
					peakMax = abszeit;
					peakMaxIdx = abszeitIdx;
					leftheight = (negFL ? uanf - umax : umax - uanf) * MINENDPROZ;
				}
				return (true);
			}

			// A point below the start before the summit is confirmed pulls the start down to it.
			if ((negFL && uanf < uact) || (!negFL && uanf > uact))
			{
				uanf = uact;
				peakAnf = abszeit;
			}

			// Small drops (less than leftheight below the apex) and points within leftwidth of the
			// apex are counted but never end the climb.
			if ((negFL && (uact - umax < leftheight)) || ((!negFL && (umax - uact < leftheight)) || (abszeit - peakMax < leftwidth)))
			{
				downCount++;
				return (true);
			}

			// The summit is confirmed on the point that brings downCount to 3 outside those
			// tolerances. For example, two small drops followed by one large drop confirm it.
			if (++downCount < 3)
				return (true);


			// The max-curvature point must not lie after the apex, because searchPeakanf walks
			// left from it.
			if (zeitMaxCurve > peakMax)
			{
				zeitMaxCurve = peakMax;
				zeitMaxCurveIdx = peakMaxIdx;
				umaxCurve = umax;
			}
			// Each threshold is 10% of the observed maximum clamped to its limits. For example,
			// with MINPESLOPE 1 and MAXPESLOPE 10, a max slope of 5 gives threshSl 0.5, and a max
			// slope of 20 gives 1.
			threshSl = peakMaxSlope < MINPESLOPE() ? MINPESLOPE() * 0.1 : peakMaxSlope > MAXPESLOPE() ? MAXPESLOPE() * 0.1 : peakMaxSlope * 0.1;
			threshPe = peakMaxCurve < MINPECURVE() ? MINPECURVE() * 0.1 : peakMaxCurve > MAXPECURVE() ? MAXPECURVE() * 0.1 : peakMaxCurve * 0.1;
			saveslope = slope;
			peakStatus = negFL ? PeakDetectStatusEN.NEGSUMMIT : PeakDetectStatusEN.SUMMIT;

			/*              J E T Z T   A N F A N G   S U C H E N          */

			searchPeakanf(negFL);

			//======================================================================

			//		W I E D E R         D U R C H G A N G E

			// restore settings for computing peak end; back to maximum.

			abszeitIdx = peakMaxIdx;
			// After searchPeakanf, the scan rewinds to the apex so the end search starts there.
			// threshSl is loosened by PAPEfak for the down flank, and the counters restart.
			DataPoint dp = m_Signal[abszeitIdx];
			derLasttime = abszeit = dp.X;
			uact = derUlast = dp.Y;

			uend = (negFL ? double.MinValue : LARGEFLOAT);
			slope = negFL ? LARGEFLOAT : double.MinValue;
			threshSl /= PAPEfak;
			oldstep = 0;
			downCount = peCount = 0;
			derivFL = false;

			peakStatus = negFL ? PeakDetectStatusEN.NEGDOWN : PeakDetectStatusEN.DOWN;
			// treatPeakend reads isNegativePeak to tell storePeak which polarity to use.
			isNegativePeak = (peakStatus == PeakDetectStatusEN.NEGDOWN) ? true : false;

			// Returning false tells the caller the up phase is over.
			return (false);
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private bool legalBaseline(double zeit, double uzeit, bool negFL)
		{
			// Points at or before the baseline knot never qualify. blSlope is measured from the
			// peak start under a lock, and from the knot otherwise.
			if (zeit <= blKnot)
				return false;


			//Wenn Basline verriegelung
			blSlope = (BLLOCK_PEAK() ? (uzeit - uanf) / (zeit - peakAnf) : (uzeit - ublKnot) / (zeit - blKnot));

			// Points on the baseline side of the knot level are always legal. Points beyond it are
			// legal only if the baseline bends no more than blCurvelimit.
			if ((negFL && (uzeit < ublKnot))
				|| (!negFL && (uzeit > ublKnot)))

			{

				// For example, blSlope 0.02, blLastslope 0 and qavstep 0.01 give blCurve 2, which
				// passes only if blCurvelimit is at least 2.
				blCurve = (blSlope - blLastslope) / qavstep;
				return (Math.Abs(blCurve) <= blCurvelimit);
			}

			return true;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private bool isdownhill(bool negFL)
		{

			// The end follows the lowest point (highest in negative mode). Under a lock, it never
			// goes past the lock level.
			if ((negFL && (uact > uend) && (!BLLOCK_PEAK() || uact <= blLevel))
				|| (!negFL && (uact < uend) && (!BLLOCK_PEAK() || uact >= blLevel)))
			{
				uend = uact;
				peakEnd = abszeit;
				peakEndIdx = abszeitIdx;
			}

			//ustop bei Datenende
			if (abszeit >= m_SignalTimeAxisMax)
				return (false);

			//	Segmentende vorhanden?
			if (legalBaseline(abszeit, uact, negFL))
			{
				// The peak ends once the baseline from the knot is flatter than the signal's mean
				// recent descent (steeper for negative peaks), meaning the signal has reached the
				// baseline.
				if ((negFL && blSlope > (slope + oldslope) / 2)
					|| (!negFL && blSlope < (slope + oldslope) / 2))
				{
					return (false);
				}
			}

			// terminate peak if below baseline threshold
			// terminate peak if 'negative Peak' and 'ublKnot' (start) baseline threshold
			if ((negFL && uact > ublKnot)
				|| (!negFL && (negDetFL || BLLOCK_PEAK()) && uact < ublKnot))
			{
				// umarkierungsflag wieder zurueck auf Ende des peakabschnittes:
				if (downCount == 0)
				{
					// When the end comes before any down step was counted, slope is restored to
					// its value at the summit.
					slope = saveslope;
				}
				return false;
			}

			// The scan continues until derivative has counted 3 flat or rising steps in peCount.
			if (derivFL)
				downCount = 1;
			return (peCount < 3);
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private bool storePeak(bool negFL)
		{
			// Height is the apex's distance from the start-to-end chord at the apex time, and area
			// is the triangle on it. For example, start (0,0), end (2,1) and apex (1,5) give a
			// chord value of 0.5 at t=1, height 4.5, width 2 and area 4.5.
			double pwidth = peakEnd - peakAnf;
			double pheight = Math.Abs(umax - uanf - (peakMax - peakAnf) * (uend - uanf) / pwidth);
			double parea = pheight * pwidth / 2;

			if (pwidth < this.pd_parP.item.minwidth || pheight < this.pd_parP.item.minheight || parea < this.pd_parP.item.minarea)
			{
				return false;
			}

			// The peak is added first and then fetched, so lastpeak below is the one stored before
			// it.
			m_peakList.Add(new ClassicPeak());
			ClassicPeak peak = m_peakList[m_peakList.Count - 1];
			ClassicPeak lastpeak = null;
			if (m_peakList.Count > 1)
			{
				lastpeak = m_peakList[m_peakList.Count - 2];
			}

			if (umax > umaxAbs)
				umaxAbs = umax;

			peak.start.X = peakAnf;
			peak.start.Y = uanf;
			peak.max.X = peakMax;
			peak.max.Y = umax;
			peak.end.X = peakEnd;
			peak.end.Y = uend;

			// A locked peak takes the lock level as baseline at both ends. In first-lock mode,
			// peakArt starts as 132, which includes bit 4 that a later branch may clear.
			if (BLLOCK_PEAK())
			{
				peak.start_bl = peak.end_bl = blLevel;
				if (blLockFirst)
				{
					peakArt = 132;
					// A peak starting at the axis start or after the last end is separate. The
					// previous peak gets bit 8, and bit 2 unless its end is baseline-free.
					if (peakAnf == m_SignalTimeAxisMin || peakAnf > lastPeakEnd)
					{
						//first peak
						if (lastpeak != null)
						{
							lastpeak.type |= 8;
							if ((lastpeak.type & ENDisBLfree) == 0)
								lastpeak.type |= 2;
						}
					}
					else if (lastpeak != null)
					{
						// Attached case: if the previous end is already baseline-linked or free,
						// only bit 8 is added. Otherwise the previous end moves onto the lock
						// level and this start counts as attached.
						if ((lastpeak.type & 2) != 0 ||
							(lastpeak.type & ENDisBLfree) != 0)
						{
							lastpeak.type |= 8;
						}
						else
						{
							lastpeak.end_bl = blLevel;
							lastpeak.type |= ENDisBLfree;
							peakArt &= ~4;
						}
					}
					// First-lock mode ends after the first locked peak while the same level is
					// still in force, so later peaks take the else branch.
					if (BLLOCKED() && BLLOCK_LEVEL() == blLevel)
					{
						pd_parP.blLockFirst = false;
					}

				}
				else if (lastpeak != null)
				{
					// Later peaks in a lock mark the previous end with ENDisNoBL and clear its 256
					// bit, which ComputeHeight treats as a segment end.
					lastpeak.type &= ~256;
					lastpeak.type |= ENDisNoBL;
				}

				peakArt |= ENDisBLfree;
			}
			else
			{
				// Unlocked separate peaks get type 5, meaning start on baseline and not attached.
				if (peakAnf == m_SignalTimeAxisMin || peakAnf > lastPeakEnd)
				{
					peakArt = 5;
					if (lastpeak != null)
					{
						lastpeak.type |= 8;
						if ((lastpeak.type & ENDisBLfree) == 0)
							lastpeak.type |= 2;
					}
				}
				else if (peakAnf == blKnot)
				{
					peakArt = 1;
					if (lastpeak != null && (lastpeak.type & ENDisBLfree) != 0)
					{
						peakArt |= 4;
						lastpeak.type |= 8;
					}
				}
				else
				{
					// A start in the middle of a run inherits the previous peak's free baseline
					// end, if it has one.
					if (lastpeak != null && (lastpeak.type & ENDisBLfree) != 0)
					{
						peakArt = ANFisBLfree;
						peak.start_bl = lastpeak.end_bl;
					}
					else
					{
						peakArt = 0;
					}
				}

				// If the end is a legal baseline point whose slope sign fits, or locking is off
				// and the end is legal or valvalFL is set, the knot moves to this end. Bit 2 marks
				// the end as baseline-linked.
				bool legalEnd = legalBaseline(peakEnd, uend, negFL);

				if (negFL && legalEnd != false && blSlope > 0
					|| !negFL && (!negDetFL && legalEnd != false && blSlope < 0 ||
					pd_parP.item.blockBlFL == LockBaseline.Off && (legalEnd || pd_parP.item.valvalFL)))
				{
					//Verriegelungserweiterung
					blKnot = peakEnd;     //end peaknode x-axis coord
					ublKnot = uend;     //end peaknode y-axis coord
					blLastslope = blSlope; //peakslope
					peakArt |= 2;
				}
			}

			peak.type = peakArt;
			if (negFL)
			{
				peak.type |= IsNEGATIV;
				if (pd_parP.item.supressNegPeaksFL)
				{
					peak.type |= NEGATIVREJECT;
				}
			}

			// The last-peak values here feed the continuation test in searchPeakanf for the next
			// peak.
			peakCount++;

			lastPeakEnd = peakEnd;
			lastUend = uend;
			lastWidth = peakEnd - peakAnf;
			return true;
		}

		//-----------------------------------------------------------------------

		private void treatPeakend()
		{
			bool stored;

			// A stored peak moves the scan to its end. A rejected one leaves the scan where it is.
			// Either way, the next candidate starts from this end with one up point already
			// counted.
			stored = storePeak(isNegativePeak);
			if (stored)
			{
				// Set start conditions to 'end of peak'
				abszeitIdx = peakEndIdx;
				derLasttime = abszeit = m_Signal[abszeitIdx].X;
				uact = olduact = derUlast = uend;
				step = oldstep = 0;
			}
			// The next phase is inhibited integration if that is set, FLAT under an active lock,
			// otherwise an up-curve phase in the sign of the slope.
			peakStatus = pd_parP.item.inhibitInteg ? PeakDetectStatusEN.INHIBITINTEG : checkBlLockStatus() ? PeakDetectStatusEN.FLAT :
				(negDetFL && slope < 0) ? PeakDetectStatusEN.NEGUPCRV : PeakDetectStatusEN.UPCRV;
			uanf = uend;
			peakAnf = peakEnd;

			paCount = 1;
			return;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private double uBaseline(double zeit)
		{
			double pax;

			// The baseline is linear from the knot. For example, ublKnot 1 and blSlope 0.5 give 2
			// at two time units after the knot.
			pax = ublKnot + blSlope * (zeit - blKnot);
			return (pax);
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void ComputeHeight()
		{
			//	Berechne PeakHoehe
			//	bei vorgaenger peak darf nur die maximumshoehe über
			//	Baseline angetragen werden

			for (int i = 0; i < m_peakList.Count; ++i)
			{
				// Bit 4 starts a new segment at this peak's start. The segment then runs to the
				// first peak from here with bit 2 or 256 set (mask 258), and every peak whose apex
				// is no later than that peak's apex is measured against the line. The loop then
				// skips to the segment end.
				ClassicPeak peak = m_peakList[i];
				if ((peak.type & 4) != 0)
				{
					blKnot = peak.start.X;
					ublKnot = ((peak.type & ANFisBLfree) != 0
						? peak.start_bl : peak.start.Y);
				}

				int j;
				for (j = i; j < m_peakList.Count; ++j)
				{
					if ((m_peakList[j].type & 258) != 0)
					{
						break;
					}
				}

				// When no closing peak exists, or the closing peak does not end after the knot,
				// only rider-down peaks are measured, against the current line.
				if (j < m_peakList.Count && m_peakList[j].end.X > blKnot)
				{
					ClassicPeak lastpeak = m_peakList[j];
					blSlope = ((lastpeak.type & ENDisBLfree) != 0
						? lastpeak.end_bl : lastpeak.end.Y);
					blSlope -= ublKnot;

					blSlope /= ((double)lastpeak.end.X - (double)blKnot);

					for (int k = i; k < m_peakList.Count; ++k)
					{
						if (m_peakList[k].max.X > lastpeak.max.X)
						{
							break;
						}
						ClassicPeak curpeak = m_peakList[k];
						curpeak.height = Math.Abs(curpeak.max.Y - uBaseline(curpeak.max.X));
					}

					i = j;
					peak = m_peakList[i];
					blKnot = peak.end.X;
					ublKnot = ((peak.type & ENDisBLfree) != 0
						? peak.end_bl : peak.end.Y);
				}
				else if ((peak.type & RIDERDOWN) != 0)
				{
					peak.height = Math.Abs(peak.max.Y - uBaseline(peak.max.X));
				}
			}
		}

		//---------------------------------------------------------------------

		private void FindValleyPoint(double from, double to, ref double tmin, ref double umin, bool negFL)
		{
			double x;

			// The scan begins at the sample at or before from, so that sample can be picked. Only
			// strictly lower values (higher in negative mode) replace tmin and umin, so ties keep
			// the earlier point, and with nothing lower the passed-in values stay.
			int idx = m_Signal.IndexAtOrBefore(from + TIME_EPSILON());
			for (; idx < m_SignalCount; ++idx)
			{
				DataPoint dp = m_Signal[idx];
				from = dp.X;
				x = dp.Y;
				if (from > to) break;
				if ((negFL && x > umin) || (!negFL && x < umin))
				{
					umin = x;
					tmin = from;
				}
			}
		}

		//-----------------------------------------------------------------------

		private void SmoothPeaks()
		{
			int i, j;

			// Each main peak is paired with the next main peak, skipping riders. The pairing stops
			// once no later main peak exists.
			if (m_peakList.Count == 0) return;

			for (i = 0; i < m_peakList.Count; ++i)
			{
				ClassicPeak curpeak = m_peakList[i];
				if ((curpeak.type & IsRIDER) == 0)
				{
					for (j = i + 1; j < m_peakList.Count; ++j)
					{
						if ((m_peakList[j].type & IsRIDER) == 0)
							break;
					}

					if (j >= m_peakList.Count) break;
					ClassicPeak nextpeak = m_peakList[j];

					// The shared border moves to the valley only when the peaks touch, have the
					// same polarity, and neither side of the border is baseline-linked or
					// baseline-free.
					if ((curpeak.end.X == nextpeak.start.X)
						&& ((curpeak.type & IsNEGATIV) == (nextpeak.type & IsNEGATIV))
						&& ((curpeak.type & 2) == 0 && (nextpeak.type & 1) == 0)
						&& ((curpeak.type & ENDisBLfree) == 0 && (nextpeak.type & ANFisBLfree) == 0)
					)
					{
						double minx = curpeak.end.X;
						double miny = curpeak.end.Y;

						// With m_UseCM7_19567_Fix set, auto-grouped peaks use their adjusted group
						// borders instead of the apex as search limits.
						if (m_UseCM7_19567_Fix)
						{
							//-------------------------------------------------------------------
							//
							//	CM7: Fix 19567 - 
							//
							//	PROBLEM: Peak Group range not considered when searching the valley.
							//	For automatically grouped peaks the valley is searched
							//	between the adjusted group borders.
							//
							//-------------------------------------------------------------------

							FindValleyPoint((curpeak.type & PEAKisGROUPED_AUTO) != 0 ? curpeak.startAdjustRight : curpeak.max.X,
											(nextpeak.type & PEAKisGROUPED_AUTO) != 0 ? nextpeak.startAdjustLeft : nextpeak.max.X,
											 ref minx, ref miny, (curpeak.type & IsNEGATIV) != 0);
						}
						else
						{
							FindValleyPoint(curpeak.max.X, nextpeak.max.X, ref minx, ref miny, (curpeak.type & IsNEGATIV) != 0);
						}

						nextpeak.start.X = curpeak.end.X = minx;
						nextpeak.start.Y = curpeak.end.Y = miny;

					}
				} // if not rider
			} // for
		}


		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void ForceRider(int pIdx)
		{
			// A peak whose start is lower than its end is joined as a rider to the next peak.
			// Otherwise it is joined to the previous peak. Either way the partner must be at least
			// as high and agree on baseline linking, or nothing changes.
			ClassicPeak curpeak = m_peakList[pIdx];
			int nextindex;
			ClassicPeak nextpeak;
			double minx, miny;

			/* peaks ascending */
			if (curpeak.start.Y < curpeak.end.Y)
			{
				nextindex = pIdx + 1;
				if (nextindex >= m_peakList.Count) return;
				nextpeak = m_peakList[nextindex];
				if (curpeak.max.Y > nextpeak.max.Y) return;

				/*	baseline linked-peak and no baseline linked-peak
					are not linked: */

				if (((curpeak.type & 2) != 0) &&
					((nextpeak.type & 1) == 0)) return;

				if (((curpeak.type & 2) == 0) &&
					((nextpeak.type & 1) != 0)) return;

				if (nextpeak.start.X > curpeak.end.X)
				{
					// A gap wider than WIDTHPART times this peak's width abandons the join. A
					// smaller gap closes at the valley, searched with positive polarity because
					// ForceRiderTypes passes only non-negative peaks here.
					if (nextpeak.start.X - curpeak.end.X > (curpeak.end.X - curpeak.start.X) * WIDTHPART)
						return; // peak too far away

					minx = curpeak.end.X;
					miny = curpeak.end.Y;

					FindValleyPoint((double)curpeak.end.X, (double)nextpeak.start.X,
									ref minx, ref miny, false);


					// Move start point of next peak
					nextpeak.start.X = curpeak.end.X = minx;
					nextpeak.start.Y = curpeak.end.Y = miny;
				}
				// Removing the baseline link and detached bits at the join makes the pair one
				// baseline segment. forced records that anything changed.
				if ((curpeak.type & 2) != 0)
				{
					forced = true;
					curpeak.type &= ~(2 | 8);
				}

				if ((nextpeak.type & 1) != 0)
				{
					forced = true;
					nextpeak.type &= ~(1 | 4);
				}

				curpeak.type |= CLASSIFY_RIDERUP;
				return;
			}  /* peaks ascending */

			/* peaks descending */
			int previndex = pIdx - 1;
			if (previndex < 0) return;
			ClassicPeak prevpeak = m_peakList[previndex];

			if ((curpeak.max.Y > prevpeak.max.Y) ||
				(((curpeak.type & 1) != 0) && ((prevpeak.type & 2) == 0)) ||
				(((curpeak.type & 1) == 0) && ((prevpeak.type & 2) != 0)))
			{
				return;
			}
			// A detached descending rider closes its gap to the previous peak at the valley, if
			// the gap is within WIDTHPART of the previous width.
			if (prevpeak.end.X < curpeak.start.X)
			{ /* not attached */
				if (curpeak.start.X - prevpeak.end.X > (prevpeak.end.X - prevpeak.start.X) * WIDTHPART)
					return; // peak too far away

				minx = prevpeak.end.X;
				miny = prevpeak.end.Y;

				FindValleyPoint((double)prevpeak.end.X, (double)curpeak.start.X,
								ref minx, ref miny, false);



				// Move start point of actual peak
				curpeak.start.X = prevpeak.end.X = minx;
				curpeak.start.Y = prevpeak.end.Y = miny;
			}
			if ((curpeak.type & 1) != 0)
			{
				forced = true;
				curpeak.type &= ~(1 | 4);
			}
			if ((prevpeak.type & 2) != 0)
			{
				forced = true;
				prevpeak.type &= ~(2 | 8);
			}

			curpeak.type |= CLASSIFY_RIDERDN;
		}

		//-----------------------------------------------------------------------

		private bool ForceRiderTypes()
		{
			// The 0x7C0000 bits are cleared on every peak before they are reapplied. Negative
			// peaks get nothing further. The result tells the caller whether any linking changed.
			forced = false;

			for (int i = 0; i < m_peakList.Count; ++i)
			{
				ClassicPeak thepeak = m_peakList[i];
				thepeak.type &= ~0x7C0000;
				if ((thepeak.type & IsNEGATIV) == 0)
				{
					if (thepeak.tableType == ComponentType.Rider)
					{
						ForceRider(i);
					}
					else if (thepeak.tableType != ComponentType.Auto)
					{
						thepeak.type |= DONT_CLASSIFY;
					}
				}
			}
			return forced;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void ForceMainAnf(int pIdx)
		{
			// This acts only when the start is baseline-linked. It also stops when the previous
			// main peak's end was forced onto the baseline earlier in the same pass
			// (CLASSIFY_ENDBLKNOT).
			ClassicPeak curpeak = m_peakList[pIdx];
			ClassicPeak prevpeak;

			if (((curpeak.type & 1) != 0))
			{
				prevpeak = GetPreviousMainPeak(m_peakList, curpeak);
				if (prevpeak == null)
					return;		// not found
				if ((prevpeak.type & CLASSIFY_ENDBLKNOT) != 0)
					return;

				/* not too wide - else do nothing */
				if (curpeak.start.X - prevpeak.end.X > (prevpeak.end.X - prevpeak.start.X) * WIDTHPART)
					return; // peak too far away

				// A gap is closed at the valley. In every case the baseline link between the two
				// main peaks is removed.
				if (curpeak.start.X > prevpeak.end.X)
				{
					double minx = prevpeak.end.X;
					double miny = prevpeak.end.Y;

					FindValleyPoint((double)prevpeak.end.X, (double)curpeak.start.X,
									ref minx, ref miny, false);

					/* adjust start of actual peak */
					curpeak.start.X = prevpeak.end.X = minx;
					curpeak.start.Y = prevpeak.end.Y = miny;
				}
				forced = true;
				curpeak.type &= ~(1 | 4);

				prevpeak.type &= ~(2 | 8);

			}
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void ForceMainEnd(int pIdx)
		{
			// This acts only when the end is baseline-linked. The end then joins the next main
			// peak, provided that peak lies within the WIDTHPART distance limit.
			ClassicPeak curpeak = m_peakList[pIdx];

			if ((curpeak.type & 2) != 0)
			{
				ClassicPeak nextpeak = GetFollowingMainPeak(m_peakList, curpeak);
				if (nextpeak == null)
					return;		// not found

				// m_UseCM7_11064_Fix selects which of the two distance limits below is applied.
				if (m_UseCM7_11064_Fix)
				{

					//-------------------------------------------------------------------

					//	CM7: Fix 11064 - Wrong calculation of the increment of the x coordinate value.
					//
					//	PROBLEM: Incorrect forced treatment of overlapping peaks.
					//	FIX: (curpeak.end.X - curpeak.start.Y) -> (curpeak.end.X - curpeak.start.X)

					if (nextpeak.end.X - curpeak.end.X > (curpeak.end.X - curpeak.start.X) * WIDTHPART)
						return; // peak too far away

				}
				else
				{

					if (nextpeak.end.X - curpeak.end.X > (curpeak.end.X - curpeak.start.Y) * WIDTHPART)
						return; // peak too far away
				}


				if (nextpeak.start.X > curpeak.end.X)
				{
					double minx = curpeak.end.X;
					double miny = curpeak.end.Y;

					FindValleyPoint((double)curpeak.end.X, (double)nextpeak.start.X,
									ref minx, ref miny, false);

					/* adjust start of next peak */
					nextpeak.start.X = curpeak.end.X = minx;
					nextpeak.start.Y = curpeak.end.Y = miny;
				}

				forced = true;
				curpeak.type &= ~(2 | 8);
				nextpeak.type &= ~(1 | 4);
			}
			// CLASSIFY_ENDNOTBL is set even when nothing changed, so ForceBaselineAnf on the next
			// peak leaves this end alone.
			curpeak.type |= CLASSIFY_ENDNOTBL;
		}


		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void ForceBaselineAnf(int pIdx)
		{
			// Peaks with any 0x780 bit set are skipped. Otherwise an unlinked start is linked to
			// the baseline, with bit 4 added when there is a gap.
			ClassicPeak curpeak = m_peakList[pIdx];
			if ((curpeak.type & 0x780) != 0)
				return;

			if ((curpeak.type & 1) == 0)
			{
				ClassicPeak prevpeak = GetPreviousMainPeak(m_peakList, curpeak);
				if (prevpeak == null)
					return; // not found
				if ((prevpeak.type & CLASSIFY_ENDNOTBL) != 0)
					return;

				forced = true;
				curpeak.type |= 1;

				if (prevpeak.end.X < curpeak.start.X)
					curpeak.type |= 4; // not attached


				// The previous main peak's end is linked as well, unless that peak has a 0x780 bit
				// set.
				if ((prevpeak.type & 0x780) == 0)
				{
					prevpeak.type |= 2;
					if (prevpeak.end.X < curpeak.start.X)
						prevpeak.type |= 8; // not attached
				}

			}
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private void ForceBaselineEnd(int pIdx)
		{
			// This mirrors ForceBaselineAnf for the end. CLASSIFY_ENDBLKNOT is set even when the
			// end was already linked, so the next peak's ForceMainAnf stops.
			ClassicPeak curpeak = m_peakList[pIdx];
			if ((curpeak.type & 0x780) != 0)
				return;

			if ((curpeak.type & 2) == 0)
			{
				ClassicPeak nextpeak = GetFollowingMainPeak(m_peakList, curpeak);
				if (nextpeak == null)
					return; // not found

				forced = true;
				curpeak.type |= 2;

				if (nextpeak.start.X > curpeak.end.X)
					curpeak.type |= 8; // not attached

				if ((nextpeak.type & 0x780) == 0)
				{
					nextpeak.type |= 1;
					if (nextpeak.start.X > curpeak.end.X)
					{
						nextpeak.type |= 4; // not attached
					}
				}
			}
			curpeak.type |= CLASSIFY_ENDBLKNOT;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------

		private bool ForceMainTypes()
		{
			// Peaks are handled in list order, with the start handler before the end handler.
			// Marks set on an earlier peak in this pass therefore steer the handlers of later
			// peaks. Rider peaks lose their 0x78F bits first.
			forced = false;

			for (int i = 0; i < m_peakList.Count; ++i)
			{
				ClassicPeak curpeak = m_peakList[i];
				curpeak.type &= ~0x100000;

				if ((curpeak.type & IsNEGATIV) == 0)
				{
					if ((curpeak.type & IsRIDER) != 0)
					{
						curpeak.type &= ~0x78F;
					}
					switch (curpeak.tableType)
					{
						case ComponentType.Auto:
							break;
						case ComponentType.Rider:
							break;
						case ComponentType.Main: // Event "End Peak" in PROTOCOL
							ForceMainAnf(i);
							ForceMainEnd(i);
							break;
						case ComponentType.BaselineMain: // Event "@Baseline Locking" at start in PROTOCOL
							ForceBaselineAnf(i);
							ForceMainEnd(i);
							break;
						case ComponentType.MainBaseline: // Event "@Baseline Locking" at the end in PROTOCOL
							ForceMainAnf(i);
							ForceBaselineEnd(i);
							break;
						case ComponentType.BaselineMainBaseline:
							ForceBaselineAnf(i);
							ForceBaselineEnd(i);
							break;
					}
				}
			}
			return forced;
		}
	}
}
