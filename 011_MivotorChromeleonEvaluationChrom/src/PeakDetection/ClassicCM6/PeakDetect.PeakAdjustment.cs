/*
 * Moves the start and end boundaries of detected peaks along the sampled signal until they settle
 * at a baseline-like position. AdjustPeaks works from the last peak toward the first. It takes
 * each group of main peaks, sends it to correct or correctLockedPeaks, and uses checkPeakLimits to
 * choose the next group, turning riders into main peaks where their bounds fall below the
 * baseline. The walking methods share the adj_ fields (current index, time, value, sign flag,
 * baseline points and fit slopes), so initBaseline and setStartLimit must run before the compute
 * and adjust steps that read them. Type bits 4 and 8 mark a gap between a peak and its previous or
 * following main peak.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Data;

#pragma warning disable 0168
#pragma warning disable 0219

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6
{
	#region class PeakDetect
	internal partial class PeakDetect
	{
		#region Adjust Peak Variables

		/// <summary>
		/// Steps the end to the right one sample at a time while the end slope is still steeper
		/// than the baseline-fit end slope (below it for positive peaks, above it for negative
		/// ones) and time is before the retardation limit. Returns true only if the end time moved,
		/// which lets correct and DetectRiderDelim alternate with adjustPeakAnf until neither side
		/// changes.
		/// </summary>
		bool adjustPeakEnd(List<ClassicPeak> peakList, ClassicPeak peak, ClassicPeak rider)
		{
			double oldEnd = peak.end.X;
			double end_limit;
			// The following main peak's start bounds the search; with no follower the signal's
			// last time is the bound.
			ClassicPeak following = GetFollowingMainPeak(peakList, peak);
			
			if (following == null)
				end_limit = m_SignalTimeAxisMax;
			else
				end_limit = following.start.X;
			
			adj_negativFL = (peak.type & IsNEGATIV) != 0;
			double retardation_off_time;
			// A rider passed in bounds the walk at its own end; otherwise the inhibit-off time for
			// the peak's max is used, clipped to end_limit.
			if (rider != null)
				retardation_off_time = rider.end.X;
			else
			{
				retardation_off_time = GetInhibitOffTime(m_SignalTimeAxisMax, peak.max.X);
				if (retardation_off_time > end_limit)
					retardation_off_time = end_limit;
			}
			// Baseline-following mode applies only to calls without a rider, when the peak carries
			// ENDisBLfree or bit 1024.
			bool followBl = rider == null && ((peak.type&(ENDisBLfree|1024)) != 0);
			// TIME_EPSILON is added so that IndexAtOrBefore lands on the sample at the end time
			// even when the stored time is slightly below it.
			adj_abszeitIdx = m_Signal.IndexAtOrBefore (peak.end.X + TIME_EPSILON ());
			adj_abszeit = m_Signal[adj_abszeitIdx].X;
			adj_uact = m_Signal[adj_abszeitIdx].Y;
			SetDerWindow (peak.end.X);
			double slope = getEndSlope ();
			while ((adj_abszeit < retardation_off_time) && (((!adj_negativFL) && (slope < adj_blFitEndSlope)) || (adj_negativFL && (slope > adj_blFitEndSlope))))
			{
				adj_abszeitIdx++;
				DataPoint dp = m_Signal[adj_abszeitIdx];
				adj_abszeit = dp.X;
				adj_uact = dp.Y;
				slope = getEndSlope ();

				if (followBl)
				{
					// A sample is taken only if it is lower than the current end and not below the
					// right baseline value. Example: end.Y=10 and ublRight=2 accepts 5, and a
					// later 1 stops the walk at the check below without being taken.
					if ((!adj_negativFL && adj_uact < peak.end.Y && adj_uact >= adj_ublRight) ||
						(adj_negativFL && adj_uact > peak.end.Y && adj_uact <= adj_ublRight))
					{
						peak.end.X = adj_abszeit;
						peak.end.Y = adj_uact;
					}
					if ((!adj_negativFL && adj_uact <= adj_ublRight) ||
						(adj_negativFL && adj_uact >= adj_ublRight))
						break;
				}
				else
				{
					if (checkEndBaseline (adj_uact, adj_abszeit))
					{
						peak.end.X = adj_abszeit;
						peak.end.Y = adj_uact;
					}
				}
			}
			// Gap bits are only maintained here for ordinary main peaks; rider and
			// baseline-following calls leave the neighbour flags alone.
			if (rider == null && !followBl)
			{
				if (peak.end.X < end_limit && following != null)
				{
					peak.type |= 8;
					following.type |= 4;
				}
				else if (following != null && (following.type & ANFisBLfree) == 0)
					following.type &= ~4;
			}
			return (peak.end.X != oldEnd);		
		}
		/// <summary>
		/// Mirror of adjustPeakEnd for the start. It steps left while getSlope is steeper than the
		/// baseline-fit start slope, bounded by the rider's start, or by the inhibit-on time
		/// clipped to the previous main peak's end. It returns true only if the start time moved.
		/// </summary>
		bool adjustPeakAnf(List<ClassicPeak> peakList, ClassicPeak peak, ClassicPeak rider)
		{
			double oldStart = peak.start.X;
			double start_limit;
			ClassicPeak foregoing = GetPreviousMainPeak(peakList, peak);
			
			if (foregoing == null)
				start_limit = m_SignalTimeAxisMin;
			else
				start_limit = foregoing.end.X;

			adj_negativFL = (peak.type & IsNEGATIV) != 0;
			double retardation_on_time;
			if (rider != null)
				retardation_on_time = rider.start.X;
			else
			{
				retardation_on_time = GetInhibitOnTime(m_SignalTimeAxisMin, peak.max.X);
				if (retardation_on_time < start_limit)
					retardation_on_time = start_limit;
			}
			// Baseline-following mode applies only to calls without a rider, when the peak carries
			// ANFisBLfree or bit 512.
			bool followBl = rider == null && ((peak.type&(ANFisBLfree|512)) != 0);
			adj_abszeitIdx = m_Signal.IndexAtOrBefore (peak.start.X + TIME_EPSILON ());
			adj_abszeit = m_Signal[adj_abszeitIdx].X;
			adj_uact = m_Signal[adj_abszeitIdx].Y;
			SetDerWindow (peak.start.X);
			double slope = getSlope ();
			while ((adj_abszeit > retardation_on_time) && (((!adj_negativFL) && (slope > adj_blFitStartSlope)) || (adj_negativFL && (slope < adj_blFitStartSlope))))
			{
				adj_abszeitIdx--;
				DataPoint dp = m_Signal[adj_abszeitIdx];
				adj_abszeit = dp.X;
				adj_uact = dp.Y;
				slope = getSlope ();

				if (followBl)
				{
					// The start descends toward the left baseline value and never jumps below it;
					// reaching or crossing that value ends the walk.
					if ((!adj_negativFL && adj_uact < peak.start.Y && adj_uact >= adj_ublLeft) ||
						(adj_negativFL && adj_uact > peak.start.Y && adj_uact <= adj_ublLeft))
					{
						peak.start.X = adj_abszeit;
						peak.start.Y = adj_uact;
					}
					if ((!adj_negativFL && adj_uact <= adj_ublLeft) ||
						(adj_negativFL && adj_uact >= adj_ublLeft))
						break;
				}
				else
				{
					if (checkBaseline (adj_uact, adj_abszeit))
					{
						peak.start.X = adj_abszeit;
						peak.start.Y = adj_uact;
					}
				}
			}
			if (rider == null && !followBl)
			{
				// A remaining gap to the previous main peak sets bit 4 here and bit 8 there.
				// Otherwise bit 8 is cleared on the predecessor unless its end is baseline-free.
				if (peak.start.X > start_limit && foregoing != null)
				{
					peak.type |= 4;					
					foregoing.type |= 8;		
				}
				else if (foregoing != null && (foregoing.type & ENDisBLfree) == 0)
					foregoing.type &= ~8;						
			}
			return (peak.start.X != oldStart);
		}
		#endregion

		#region Class PeakDetect Members
		/// <summary>
		/// Pushes p's end rightward to a noise-based limit. If RIDERDOWN peaks directly follow p,
		/// the walk starts from the last one's end. Otherwise it starts at the auto-group adjust
		/// point or the max, falling back to p's end when that is NaN. p must be an element of
		/// peakList.
		/// </summary>
		void computeStartRight(List<ClassicPeak> peakList, ClassicPeak p, double limit)
		{
			double end_limit;
			int index = peakList.IndexOf (p);
			ClassicPeak r = peakList[index];
			int rightIdx = index + 1;
			ClassicPeak right = rightIdx < peakList.Count ? peakList[rightIdx] : null;
			while ((right != null) && (right.type & RIDERDOWN) != 0)
			{
				index++;
				r = peakList[index];
				rightIdx++;
				right = rightIdx < peakList.Count ? peakList[rightIdx] : null;
			}		
			if (r == p)
			{
				end_limit = (r.type & PEAKisGROUPED_AUTO) != 0 ? r.startAdjustRight : r.max.X;
				if (double.IsNaN (end_limit))
					end_limit = r.end.X;
			}
			else
				end_limit = r.end.X;

			adj_abszeitIdx = m_Signal.IndexAtOrBefore (end_limit + TIME_EPSILON ());
			adj_abszeit = m_Signal[adj_abszeitIdx].X;

			// The inhibit-off time is capped at p's current end, so the walk stops there at the
			// latest.
			double time_off_retardation = GetInhibitOffTime(m_SignalTimeAxisMax, r.max.X);
			if (time_off_retardation > p.end.X)
				time_off_retardation = p.end.X;
			while (adj_abszeitIdx < m_SignalCount)
			{
				DataPoint dp = m_Signal[adj_abszeitIdx];
				adj_uact = dp.Y;
				adj_abszeit = dp.X;
				// adj_negativFL is not set here; it keeps the value from the last setStartLimit or
				// adjust call. The walk stops when the signal reaches the limit or drops to the
				// right fit line uFitRight.
				if (adj_abszeit >= time_off_retardation || (!adj_negativFL && (adj_uact <= limit || adj_uact <= this.uFitRight (adj_abszeit))) || (adj_negativFL && (adj_uact >= limit || adj_uact >= this.uFitRight (adj_abszeit))))
					break;
				adj_abszeitIdx++;
			}
			p.end.X = adj_abszeit;
			p.end.Y = adj_uact;
		}

		/// <summary>
		/// Mirror of computeStartRight. It starts from the first RIDERUP peak directly before p, or
		/// from p's auto-group adjust point or max. It walks left until the inhibit-on time, capped
		/// at p's start, or until the signal meets the limit or the uFitLeft line.
		/// </summary>
		void computeStartLeft(List<ClassicPeak> peakList, ClassicPeak p, double limit)
		{
			double start_limit;
			int index = peakList.IndexOf (p);
			int leftIdx = index;
			if (leftIdx > 0)
	 		  leftIdx-=1;

			ClassicPeak l = peakList[index];
			ClassicPeak left = peakList[leftIdx];
			while ((index > 0) && ((left.type & RIDERUP) != 0))
			{
				index--;
				l = peakList[index];
				if (leftIdx > 0)
				{
					leftIdx-=1;
					left = peakList[leftIdx];
				}
			}		
			if (l == p)
			{
				start_limit = (l.type & PEAKisGROUPED_AUTO) != 0 ? l.startAdjustLeft : l.max.X;
				if (double.IsNaN (start_limit))
					start_limit = l.start.X;
			}
			else
				start_limit = l.start.X;
			
			double time_on_inhibition = GetInhibitOnTime(m_SignalTimeAxisMin, l.max.X);
			if (time_on_inhibition < p.start.X)
				time_on_inhibition = p.start.X;

			adj_abszeitIdx = m_Signal.IndexAtOrBefore(start_limit + TIME_EPSILON());
			adj_abszeit = m_Signal[adj_abszeitIdx].X;
			adj_uact = m_Signal[adj_abszeitIdx].Y;
			// If the start point already lies at or before the inhibition time, that sample is
			// used unchanged.
			if (adj_abszeit > time_on_inhibition)
				while (adj_abszeitIdx > 0)
				{
					adj_abszeitIdx--;
					DataPoint dp = m_Signal[adj_abszeitIdx];
					adj_abszeit = dp.X;
					adj_uact = dp.Y;
					if (adj_abszeit <= time_on_inhibition || (!adj_negativFL && (adj_uact <= limit || adj_uact <= uFitLeft (adj_abszeit))) || (adj_negativFL && (adj_uact >= limit || adj_uact >= uFitLeft (adj_abszeit))))
						break;
				}
			p.start.X = adj_abszeit;
			p.start.Y = adj_uact;
		}
		#endregion
		#region RTX
		/// <summary>
		/// Maps noise, counted in raw units, to a multiplier. Above PAPEfak units it is 0. Above 5
		/// units it is 2−0.2·n. Otherwise it is 3−0.4·n. Both formulas give 1.0 at 5 units.
		/// Example: 2 units gives 2.2 and zero noise gives 3.
		/// </summary>
		double compFactor()
		{
			double noise = pd_parP.item.noise;
			if (noise > PAPEfak * oneRawUnit)
			   return 0.0;
			else if (noise > 5.0 * oneRawUnit)
			   return ((double)(noise/oneRawUnit))*(-0.2) + 2.0;
			else
			   return ((double)(noise/oneRawUnit))*(-0.4) + 3.0;
		}

		/// <summary>
		/// Returns the threshold u shifted away from the baseline by noise·compFactor: added for
		/// positive peaks, subtracted for negative ones. Example: noise 2 units and u=100 give
		/// 100+4.4 units. It also sets adj_negativFL and the derivative window, which the following
		/// computeStart call relies on.
		/// </summary>
		double setStartLimit(double time, double u, int type)
		{
			SetDerWindow(time);
			double y1 = compFactor();
			double y2 = pd_parP.item.noise;
			adj_negativFL = (type & IsNEGATIV) != 0;
			double limit;
			if (adj_negativFL)
				limit = u - y2 * y1;
			else
				limit = u + y2 * y1;
			return limit;
		}
		/// <summary>
		/// Fits the boundaries of a group from pLeft to pRight that has no free baseline. It pushes
		/// the end and start out to noise limits, then alternates the slope-based adjustments until
		/// one side stops moving. Finally it applies the start and end tailing factors through
		/// tangent-to-baseline crossings.
		/// </summary>
		void correct(ClassicPeak pRight, ClassicPeak pLeft)
		{
			double limit;
			if ((pLeft.type & (ANFisBLfree|512)) != 0 || (pRight.type & (ENDisBLfree|1024)) != 0)
				return; //Peak at free baseline -> nothing to do

			limit = setStartLimit(pRight.end.X, pRight.end.Y, pRight.type);
			initBaseline(pLeft, pRight, null);
			computeStartRight(m_peakList, pRight, limit);

			limit = setStartLimit(pLeft.start.X, pLeft.start.Y, pLeft.type);
			// initBaseline is called again after each boundary move, before the next step reads
			// the baseline state.
			initBaseline(pLeft, pRight, null);
			computeStartLeft(m_peakList, pLeft, limit);
			initBaseline(pLeft, pRight, null);
			adjustPeakAnf(m_peakList, pLeft, null);
			// The loop ends as soon as either the end or the start fails to move.
			while (adjustPeakEnd(m_peakList, pRight, null))
			{
				if (!adjustPeakAnf(m_peakList, pLeft, null))
					break;
			}

			SetTailingFactors(pLeft.max.X);

			if (pd_parP.item.tailingFactorPeakStart > 0.0)
			{
				// A factor below 1 is raised by 1 in the shared parameter item itself, for example
				// 0.5 becomes 1.5.
				if (pd_parP.item.tailingFactorPeakStart < 1.0)
					pd_parP.item.tailingFactorPeakStart += 1.0;
				eqST st = new eqST();
				ClassicPeak pLf = pLeft.Clone();
				DataPoint cross = new DataPoint(0.0, 0.0);
				// The tangent is computed on a clone, so pLeft is changed only if the crossing
				// lies left of the max.
				if (computePeakShapeTangent(pLf, st, null, false) && computeAxisCross(adj_blLeft, adj_ublLeft, adj_blSlope, st.time, st.u, st.slope, ref cross) && cross.X < pLf.max.X) //if found tangent position
				{
					double t_ek = pLf.max.X - cross.X;
					// Example: max at 10.0, crossing at 9.0 and factor 1.5 give t_ek=1.0 and
					// newTime=8.5.
					double newTime = pLf.max.X - t_ek * pd_parP.item.tailingFactorPeakStart;

					ClassicPeak trailer = pLeft;
					ClassicPeak _trailer = pLeft;
					// trailer ends as the earliest peak in the run of RIDERUP peaks just before
					// pLeft, or pLeft itself if there is none. _trailer runs one step ahead of it.
					do
					{
						if (_trailer != m_peakList[0])
							_trailer = GetPrevPeak(m_peakList, _trailer);
						if ((_trailer.type&RIDERUP) == 0 || trailer == m_peakList[0]) break;
						trailer = GetPrevPeak (m_peakList, trailer);
					} while ((_trailer != m_peakList[0]));

					// The new start is accepted only if it narrows pLeft and still lies before the
					// trailing rider's max. It is snapped to a sample, and the left baseline point
					// and fit slopes are updated with it.
					if (newTime > pLeft.start.X && newTime < trailer.max.X)
					{
						int idx = m_Signal.IndexAtOrBefore(newTime + TIME_EPSILON());
						double t = m_Signal[idx].X;
						newTime = t;
						pLeft.start.X = adj_blLeft = newTime;
						pLeft.start.Y = adj_ublLeft = m_Signal[idx].Y;
						computeBlFitSlopes();

						ClassicPeak pTrailing = GetPreviousMainPeak(m_peakList, pLeft);
						double trailerLimit;
						if (pTrailing == null)
							trailerLimit = m_SignalTimeAxisMin;
						else
							trailerLimit = pTrailing.end.X;
						if (pLeft.start.X > trailerLimit && pTrailing != null)
						{
							pLeft.type |= 4;
							pTrailing.type |= 8;		
						}
						// A rider in front that would now start before the group start takes over
						// the group's start.
						if ((trailer != pLeft) && (newTime > trailer.start.X))
						{
							trailer.start = pLeft.start;
						}
					}
				}
			}		
			// Same procedure for the end. Here the new time is snapped to the next sample when the
			// sample at or before it lies earlier, so the end does not fall short of the computed
			// time.
			SetTailingFactors(pRight.max.X);
			if (pd_parP.item.tailingFactorPeakEnd > 0.0)
			{
				if (pd_parP.item.tailingFactorPeakEnd < 1.0)
					pd_parP.item.tailingFactorPeakEnd += 1.0;
				eqST st = new eqST();
				ClassicPeak pRt = pRight.Clone();
				DataPoint cross = new DataPoint(0.0, 0.0);
				if (computePeakShapeTangent(pRt, null, st, false) && computeAxisCross(adj_blRight, adj_ublRight, adj_blSlope, st.time, st.u, st.slope, ref cross) && cross.X > pRt.max.X) //if found tangent position
				{
					double t_ek = cross.X - pRt.max.X;
					double newTime = pRt.max.X + t_ek * pd_parP.item.tailingFactorPeakEnd;

					ClassicPeak rightTrailer = pRight;
					ClassicPeak _rightTrailer = pRight;
					// rightTrailer ends as the last peak in the run of RIDERDOWN peaks after
					// pRight, or pRight itself.
					_rightTrailer = GetNextPeak(m_peakList, _rightTrailer);
					while (_rightTrailer != null && (_rightTrailer.type&RIDERDOWN) != 0)
					{
						_rightTrailer = GetNextPeak(m_peakList, _rightTrailer);
						rightTrailer = GetNextPeak (m_peakList, rightTrailer);
					}

					if (newTime < pRight.end.X && newTime > rightTrailer.max.X)
					{
						int idx = m_Signal.IndexAtOrBefore(newTime + TIME_EPSILON());
						double dp = m_Signal[idx].X;
						if (dp < newTime && dp < m_SignalTimeAxisMax)
							idx++;
						double t = m_Signal[idx].X;
						newTime = t;
						pRight.end.X = adj_blRight = newTime;
						pRight.end.Y = adj_ublRight = m_Signal[idx].Y;
						computeBlFitSlopes();

						ClassicPeak pFollowing = GetFollowingMainPeak(m_peakList, rightTrailer);
						double trailerLimit;
						if (pFollowing == null)
							trailerLimit = m_SignalTimeAxisMax;
						else
							trailerLimit = pFollowing.start.X;
						if (pRight.end.X < trailerLimit && pFollowing != null)
						{
							pRight.type |= 8;
							pFollowing.type |= 4;		
						}
						if ((rightTrailer != pRight &&  newTime < rightTrailer.end.X))
						{
							rightTrailer.end = pRight.end;
						}
					}
				}
			}		
		}

		/// <summary>
		/// Joins two adjacent positive peaks at the lowest sample between pLeft's end and pRight's
		/// start, keeping the first of equal minima. It gives up if any sample lies below the left
		/// baseline value. An empty range leaves minval at LARGEFLOAT and changes nothing.
		/// </summary>
		void findLockMin(ClassicPeak pLeft, ClassicPeak pRight)
		{
			double datapoint;
			double minval = LARGEFLOAT;
			double mintime = pLeft.end.X;
			if ((pLeft.type&IsNEGATIV) != 0 || (pRight.type&IsNEGATIV) != 0)
				return;
			int idx = m_Signal.IndexAtOrBefore (pLeft.end.X + TIME_EPSILON());
			int idx_end = m_Signal.IndexAtOrBefore(pRight.start.X + TIME_EPSILON());
			while (idx <= idx_end)
			{
				DataPoint dp = m_Signal[idx];
				datapoint = dp.X;
				adj_uact = m_Signal[idx].Y;
				if (adj_uact < adj_ublLeft)
					return;
				if(adj_uact < minval)
				{ 
					mintime = datapoint;
					minval = adj_uact;
				}
				idx++;
			}
			if (minval != LARGEFLOAT)
			{
				pLeft.end.X = pRight.start.X = mintime;
				pLeft.end.Y = pRight.start.Y = minval;
			}
		}
	
		/// <summary>
		/// Handles a group whose start and end both lie on a free baseline. It walks from pRight
		/// back to pLeft through the main peaks. An end is recomputed for pRight or wherever a gap
		/// to the follower exists, and a start for pLeft or wherever a gap to the predecessor
		/// exists.
		/// </summary>
		void correctLockedPeaks(ClassicPeak pRight, ClassicPeak pLeft)
		{
			if ((pLeft.type&ANFisBLfree) == 0 || (pRight.type&ENDisBLfree) == 0)
				return;

			initBaseline(pLeft, pRight, null);

			ClassicPeak p = pRight;
			double limit;
			while (true)
			{			
				ClassicPeak f = GetFollowingMainPeak(m_peakList, p);
				if (p == pRight || f == null || p.end.X < f.start.X)
				{
					limit = setStartLimit(p.end.X, p.end.Y, p.type);
					computeStartRight(m_peakList, p, limit);
					adjustPeakEnd(m_peakList, p, null);
					// A gap narrower than WIDTHPART times the peak's width is closed by
					// findLockMin at the signal minimum.
					if (p != pRight && f != null && p.end.X < f.start.X && f.start.X < p.end.X + WIDTHPART*(p.end.X - p.start.X))
						findLockMin (p, f);
				}

				ClassicPeak pr = GetPreviousMainPeak(m_peakList, p);
				if (p == pLeft || pr == null || p.start.X > pr.end.X)
				{
					limit = setStartLimit(p.start.X, p.start.Y, p.type);
					computeStartLeft(m_peakList, p, limit);
					adjustPeakAnf(m_peakList, p, null);
				}

				if (p == pLeft || pr == p)
					return;
				p = pr;		
			}
		}

		/// <summary>
		/// Looks for riders to p's left and right whose start or end lies below the baseline uBl.
		/// On the first hit on each side, that rider and the rest of its rider run are turned into
		/// main peaks, and p's bound is moved to meet the demoted rider. Returns the last rider
		/// demoted, or null if none was.
		/// </summary>
		ClassicPeak checkRiderLimits(ClassicPeak p)
		{
			ClassicPeak rider;
			ClassicPeak max = null;

			if (p != m_peakList[0])
			{	
				rider = m_peakList[m_peakList.IndexOf(p) - 1];
				while ((rider.type & RIDERUP) != 0)
				{
					if ((rider.start.Y < uBl(rider.start.X)) || (rider.end.Y < uBl(rider.end.X)))
					{
						p.type &= ~4;
						p.type |= 1;
						p.start.X = rider.end.X;
						p.start.Y = rider.end.Y;
						rider.type &= ~(IsRIDER|8);
						rider.type |= 2;
						ClassicPeak r = rider;
						ClassicPeak max2 = rider;
						ClassicPeak t;
						// r walks back to the first RIDERUP peak of the run containing rider, with
						// max2 one step ahead.
						if(r != m_peakList[0])      
						{ 
							max2 = m_peakList[m_peakList.IndexOf(max2) - 1];
							while ((r != m_peakList[0]) && ((max2.type & RIDERUP) != 0))
							{
								r = m_peakList[m_peakList.IndexOf(r) - 1];
								if(max2 != m_peakList[0])			
								{
									max2 = m_peakList[m_peakList.IndexOf(max2) - 1];
								}
							}
						}           

						// From that first peak forward to rider, each peak loses IsRIDER and gets
						// bit 1. Its previous main peak gets bit 2, plus gap bits 8 and 4 when
						// they do not touch; with no previous main peak only bit 4 is set.
						do
						{ 
							r.type &= ~IsRIDER;
							r.type |= 1;
							if((t = GetPreviousMainPeak(m_peakList, r))!= null)
							{
								t.type |= 2;           
								if (t.end.X < r.start.X)
								{                        
									t.type |= 8;
									r.type |= 4;
								}
							}
							else
							{
								r.type |= 4;
							}
							if(r == rider)
								break;
							int next = m_peakList.IndexOf(r) + 1;
							r = next < m_peakList.Count ? m_peakList[next] : null;
						} while (r != null);
						max = rider;
						break;
					}
					int idx = m_peakList.IndexOf(rider);
					if (idx == 0)
						break;
					else
					{
						idx--;
						rider = m_peakList[idx];
					}
				}
			}
			rider = p;
			int _idx = m_peakList.IndexOf(rider) + 1;
			rider = _idx < m_peakList.Count ? m_peakList[_idx] : null;
			while (rider != null && (rider.type & RIDERDOWN) != 0)
			{ 
				if ((rider.start.Y < uBl(rider.start.X)) || (rider.end.Y < uBl(rider.end.X)))
				{
					p.type &= ~8;
					p.type |= 2;
					p.end.X = rider.start.X;
					p.end.Y = rider.start.Y;
					rider.type &= ~(IsRIDER|4);
					rider.type |= 1;
					ClassicPeak t;
					ClassicPeak r = rider;
					ClassicPeak max2 = rider;
					ClassicPeak nxt;
					// r moves to the last RIDERDOWN peak of the run. The loop below then walks
					// back to rider, setting bit 2 and the gap bits toward the following main
					// peak.
					_idx = m_peakList.IndexOf(max2) + 1;          
					nxt = _idx < m_peakList.Count ? m_peakList[_idx] : null;
					while (nxt != null && (nxt.type & RIDERDOWN) != 0)
					{
						_idx = m_peakList.IndexOf(r) + 1;
						r = _idx < m_peakList.Count ? m_peakList[_idx] : null;
						_idx = m_peakList.IndexOf(nxt) + 1;
						nxt = _idx < m_peakList.Count ? m_peakList[_idx] : null;
					}					
					do
					{			
						r.type &= ~IsRIDER;
						r.type |= 2;
						if((t = GetFollowingMainPeak(m_peakList, r))!= null)
						{
							t.type |= 1;
							if (t.start.X > r.end.X)
							{
								t.type |= 4;
								r.type |= 8;
							}
						}
						else
							r.type |= 8;
						if(r == rider || r == m_peakList[0])
							break;
						else 
							r = m_peakList[m_peakList.IndexOf(r) - 1];
					} while(r!=null);

					max = rider;
					break;
				}
				_idx = m_peakList.IndexOf(rider) + 1;
				rider = _idx < m_peakList.Count ? m_peakList[_idx] : null;
			}
			return max;
		}

		/// <summary>
		/// Scans main peaks from pRight down toward pLeft. pLeft itself is not examined and is
		/// returned when nothing is found. A demoted rider is returned if it lies after the scanned
		/// peak. A peak whose start lies at or on the wrong side of the baseline relative to its
		/// predecessor (both positive, or both negative) is split off and returned.
		/// </summary>
		ClassicPeak checkPeakLimits(ClassicPeak pRight, ClassicPeak pLeft)
		{
			ClassicPeak rider;
			ClassicPeak max;
			ClassicPeak pLocal;
			if ((pLeft.type&(ANFisBLfree|512)) != 0 || (pRight.type&(ENDisBLfree|1024)) != 0)
				return pLeft; //Peak at free baseline -> OK

			int idxR = m_peakList.IndexOf(pRight);
			int idxL = m_peakList.IndexOf(pLeft);
			max = m_peakList[idxR];
			while (idxR != idxL)
			{
				if ((max.type&IsRIDER) == 0)
				{ //no rider -> look for limits
					if ((rider = checkRiderLimits(max)) != null)
					{
						if (rider.max.X > max.max.X)
							max = rider;
						break;
					}
					else if ((pLocal = GetPreviousMainPeak(m_peakList, max)) != null)
					{
						// && binds tighter than ||, so the condition reads as (both negative and
						// start at or above the baseline) or (neither negative and start at or
						// below the baseline).
						if (((max.type&pLocal.type&IsNEGATIV) != 0 && max.start.Y >= uBl(max.start.X))
							|| ((max.type|pLocal.type)&IsNEGATIV) == 0 && max.start.Y <= uBl(max.start.X))
						{							
							max.type |= 1;
							pLocal.type |= 2;	
							return max;
						}
					}
				}
				idxR--;
				max = m_peakList[idxR];
			}
			return max;
		}
		#endregion

		/// <summary>
		/// calculation off all peak boundaries
		/// </summary>
		#region correct startpoint and endpoint
		void AdjustPeaks()
		{
			// Processes groups from right to left. Peaks with the sign bit or IsRIDER set are
			// skipped. The group's left member is the nearest peak carrying ANFisBLfree or bit 1,
			// or index 0. When checkPeakLimits returns pLeft the scan moves to the previous main
			// peak; otherwise it restarts at the later of the returned peak and the current right
			// peak.
			if(m_peakList.Count == 0) return;
			ClassicPeak rightPeakMaybeNull = m_peakList[m_peakList.Count - 1];
			ClassicPeak peak = rightPeakMaybeNull;
			while(true)
			{
				int idx = m_peakList.IndexOf(peak);
				while (idx > 0 && ((peak.type&(int.MinValue|IsRIDER))!= 0))
				{
					idx--;
					peak = m_peakList[idx];
				}
				if ((peak.type&(int.MinValue|IsRIDER))!= 0) break;
				rightPeakMaybeNull = peak;
				while (idx > 0 && (peak.type&(ANFisBLfree|1)) == 0)
				{
					idx--;
					peak = m_peakList[idx];
				}
				if ((peak.type&ANFisBLfree) != 0) 
					correctLockedPeaks(rightPeakMaybeNull, peak);
				else 
					correct(rightPeakMaybeNull, peak);	

				ClassicPeak ret;
				if ((ret = checkPeakLimits(rightPeakMaybeNull, peak)) == peak)
				{ 
					rightPeakMaybeNull = GetPreviousMainPeak(m_peakList, peak);
					if (rightPeakMaybeNull == null) break;
				}
				else if (rightPeakMaybeNull.max.X < ret.max.X) rightPeakMaybeNull = ret;
				peak = rightPeakMaybeNull;
			}
		}
		#endregion
		#region retarded (tailing) peaks
		void DetectRiderDelim(ClassicPeak peak, int type)
		{
			DetectRiderDelim(peak, type, double.NaN, double.NaN);
		}	

		/// <summary>
		/// Fits a rider's boundary on a one-element list holding a clone, then copies the result
		/// back into peak. aux holds the untouched bounds and serves as the rider limit. Walls are
		/// used only when both are numbers. They are placed as dummy peaks whose end and start, the
		/// fields the adjust methods read from neighbours, sit at the walls.
		/// </summary>
		void DetectRiderDelim(ClassicPeak peak, int type, double leftWall, double rightWall)
		{
			ClassicPeak aux = peak.Clone();

			List<ClassicPeak> l = new List<ClassicPeak>();
			l.Add(peak.Clone());
			ClassicPeak rider = l[0];
			initBaseline(rider, rider, aux);
			if ((type&RIDERUP) != 0)
				computeStartLeft(l, rider, rider.end.Y);
			else
				computeStartRight(l, rider, rider.start.Y);

			initBaseline(rider, rider, aux);
			if (!double.IsNaN(leftWall) && !double.IsNaN(rightWall))
			{
				ClassicPeak lpWall = new ClassicPeak();
				ClassicPeak rpWall = new ClassicPeak();
				lpWall.end.X = leftWall;
				lpWall.type = 0x0a;
				rpWall.start.X = rightWall;
				rpWall.type = 0x05;
				l.Insert(0, lpWall);
				l.Add(rpWall);
				rider = l[1];
				if ((type&RIDERUP) != 0)
				{
					adjustPeakAnf(l, rider, null);
					while (adjustPeakEnd(l, rider, null))
					{
						if (!adjustPeakAnf(l, rider, null))
							break;
					}
				}
				else
				{
					adjustPeakEnd(l, rider, null);
					while (adjustPeakAnf(l, rider, null))
					{
						if (!adjustPeakEnd(l, rider, null))
							break;
					}
				}				
			}
			else if ((type&RIDERUP) != 0)
				adjustPeakAnf(l, rider, aux);
			else
				adjustPeakEnd(l, rider, aux);
			
			rider.CopyTo(peak);
		}
		#endregion

		#region computation of the peaks shape at the tangents
		/// <summary>
		/// Intersects two lines, each given by a point and a slope, using the intercepts n=y−s·x.
		/// Example: (0,0) with slope 0 and (2,4) with slope −2 give n0=0 and n1=8, so t=4 and u=0.
		/// Parallel lines return false and leave dp unchanged.
		/// </summary>
		bool computeAxisCross(double x0, double y0, double s0, double x1, double y1, double s1, ref DataPoint dp)
		{
			double n0 = y0 - s0 * x0;
			double n1 = y1 - s1 * x1;
			if (s1 == s0)
				return false;
			double t = (n0 - n1) / (s1 - s0);
			double u = n0 + s0 * t;
			dp.X = t;
			dp.Y = u;
			return true;
		}

		/// <summary>
		/// Builds the tangent triangle: each tangent meets the baseline segment under the max at
		/// the left and right corners, and the two tangents meet at the top. It fails on missing
		/// tangent data, parallel lines, or a right corner that does not lie after the left one.
		/// </summary>
		bool computePeakTriangle(ClassicPeak p, ref DataPoint left, ref DataPoint top, ref DataPoint right)
		{			
			if (double.IsNaN(p.left_tngt.X) || double.IsNaN(p.right_tngt.X) || double.IsNaN(p.left_tngt.Y) || double.IsNaN(p.right_tngt.Y) || double.IsNaN(p.left_tngt_slope) || double.IsNaN(p.right_tngt_slope))
				return false;
			// Needs the baseline segment under the max. If the max lies after every segment, the
			// last segment is used; before the first one there is none.
			IBaseline bl = GetBaseline(p.max.X);
			if (bl == null || bl.Count < 2)
				return false;
			DataPoint blsi = bl[0];
			DataPoint blsf = bl[1];
			int Pblp;
			for (Pblp = 0; Pblp < bl.Count - 1; Pblp++)
			{
				blsi = bl[Pblp];
				blsf = bl[Pblp + 1];
				if (blsi.X <= p.max.X && p.max.X <= blsf.X)
					break;
			}
			double bslope = (blsf.Y - blsi.Y) / (blsf.X - blsi.X);
			if (!computeAxisCross(blsi.X, blsi.Y, bslope, p.left_tngt.X, p.left_tngt.Y, p.left_tngt_slope, ref left))
				return false;
			if (!computeAxisCross(blsi.X, blsi.Y, bslope, p.right_tngt.X, p.right_tngt.Y, p.right_tngt_slope, ref right))
				return false;
			if (!computeAxisCross(p.right_tngt.X, p.right_tngt.Y, p.right_tngt_slope, p.left_tngt.X, p.left_tngt.Y, p.left_tngt_slope, ref top))
				return false;
			if (right.X <= left.X)
				return false;
			return true;
		}

		/// <summary>
		/// Stores a line as point, slope and intercept y0. Example: time 2, u 5 and slope 3 give
		/// y0=−1.
		/// </summary>
		void setEquationVars(double time, double u, double slope, eqST eq)
		{
			eq.time = time;
			eq.u = u;
			eq.slope = slope;
			eq.y0 = u - slope * time;
		}
		#endregion
	}
	#endregion
}
