using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	/// <summary>
	/// List of peak groups.
	/// </summary>
	internal class PeakGroupList : IEnumerable<PeakGroup>
	{
		private readonly PeakDetectionResult m_Result;
		private readonly List<PeakGroup> m_Groups;
		/// <summary>
		/// Reverse lookup from a peak to its group. It must be kept in step with m_Groups by every
		/// insert, remove, merge and split.
		/// </summary>
		private readonly Dictionary<Peak, PeakGroup> m_GroupOfPeak;

		public int Count
		{
			get { return m_Groups.Count; }
		}

		/// <summary>
		/// Returns the PeakGroup a Peak has been assigned to.
		/// </summary>
		/// <param name="peak"></param>
		/// <returns></returns>
		public PeakGroup this[Peak peak]
		{
			get { return m_GroupOfPeak[peak]; }
		}

		/// <summary>
		/// Returns the PeakGroup at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public PeakGroup this[int index]
		{
			get { return m_Groups[index]; }
		}

		public PeakGroupList(PeakDetectionResult result)
		{
			m_GroupOfPeak = new Dictionary<Peak, PeakGroup>();
			m_Groups = new List<PeakGroup>();
			m_Result = result;
		}

		/// <summary>
		/// Create a new singleton-peak group for the given peak.
		/// </summary>
		/// <param name="peak"></param>
		public void CreateGroup(Peak peak)
		{
			var baselineType = GetBaselineTypeOfPeak(peak);
			var grouping = m_Result.DetectionParameterSignals.PeakGrouping == null 
				? Grouping.Off : m_Result.DetectionParameterSignals.PeakGrouping.At(peak.ApexPoint.X);
			var group = new PeakGroup(peak, baselineType, grouping);
			// Groups are appended, so callers must create them in retention-time order for
			// neighbours to be adjacent.
			InsertGroup(m_Groups.Count, group);
		}

		/// <summary>
		/// Create a new singleton-peak group for the given peak.
		/// This is a special version which takes "special cases" into account.
		/// </summary>
		/// <param name="peak"></param>
		/// <param name="canMergeWithPreviousGroup"></param>
		/// <param name="canMergeWithNextGroup"></param>
		internal void CreateGroup(Peak peak, bool canMergeWithPreviousGroup, bool canMergeWithNextGroup)
		{
			var baselineType = GetBaselineTypeOfPeak(peak);

			var group = new PeakGroup(peak, baselineType, Grouping.Off);
			group.CanBeMergedWithPreviousGroup = canMergeWithPreviousGroup;
			group.CanBeMergedWithNextGroup = canMergeWithNextGroup;
			InsertGroup(m_Groups.Count, group);
		}

		private BaselineType GetBaselineTypeOfPeak(Peak peak)
		{
			if (m_Result.DetectionParameterSignals.BaselineType == null)
			{
				return BaselineType.DropPerpendicular;
			}
			Debug.Assert(m_Result.DetectionParameterSignals.BaselineType != null);
			return m_Result.DetectionParameterSignals.BaselineType.At(peak.ApexPoint.X);
		}

		private void InsertGroup(int index, PeakGroup group)
		{
			foreach (var peak in group)
			{
				m_GroupOfPeak[peak] = group;
				peak.PeakGroup = group;
			}
			m_Groups.Insert(index, group);
			// m_Result.Baselines is kept index-aligned with m_Groups; every insert into one must
			// match an insert into the other.
			m_Result.Baselines.Insert(index, group.Baseline);
		}

		/// <summary>
		/// Removes the given peak from its group (if any) and from the peak-to-group assignment.
		/// </summary>
		/// <param name="group"></param>
		/// <param name="peak"></param>
		private void RemoveInternal(PeakGroup group, Peak peak)
		{
			if (group != null)
			{
				group.Remove(peak);
			}
			m_GroupOfPeak.Remove(peak);
		}

		/// <summary>
		/// used in Remove(Peak) for snapped baselines
		/// </summary>
		/// <param name="groupIndex"></param>
		/// <param name="peaks"></param>
		/// <param name="baseline"></param>
		private void RecreateGroupAfterSnapBaseline(int groupIndex,
			List<Peak> peaks,
			DataPointLine baseline)
		{
			if (peaks.Count > 0)
			{
				var anyRemovedRider = false;

				foreach (var peak in peaks)
				{
					// limit the peak boundaries to the baseline.
					// this is needed e.g. for riders that go beyond the snapped baseline
					if (peak.StartPoint.X < baseline.Start.X)
					{
						peak.StartPoint = baseline.Start;
					}
					if (peak.EndPoint.X > baseline.End.X)
					{
						peak.EndPoint = baseline.End;
					}

					if (peak.IsRider)
					{
						// A rider with no main peak left among these peaks loses its rider
						// baseline and all rider flags, so it becomes a main peak of the new
						// group.
						var result2 = RiderIdentification.GetMainPeakOfRiderFix_CM7_16629(m_Result, peaks, peak);
						if (result2 == null)
						{
							peak.RiderBaseline = null;
							peak.Clear(PeakTypes.RiderDown);
							peak.Clear(PeakTypes.RiderUp);
							peak.Clear(PeakTypes.IsRider);
						}
						else
						{
							anyRemovedRider = true;
						}
					}
				}

				// Rebuilt groups always use perpendicular drop whatever the old type was; riders
				// that kept a main peak are reskimmed afterwards.
				var list = new PeakGroup(peaks, BaselineType.DropPerpendicular);

				if (anyRemovedRider)
				{
					RiderIdentification.ReskimRiders(m_Result, m_Result.TangentialBaselineEstimator, list);
				}

				InsertGroup(groupIndex, list);
			}
		}

		/// <summary>
		/// used in Remove(Peak) for snapped baselines
		/// </summary>
		/// <param name="groupIndex"></param>
		/// <param name="peaks"></param>
		private void RecreateGroupsAfterSnapBaseline(int groupIndex, List<Peak> peaks)
		{
			if (peaks.Count > 0)
			{

				// this method divides the peaks into separate subsets that belong to the different baseline segments
				var signal = m_Result.Derivatives.Signal;
				int first;
				int last;
				//Fix CM7-17774
				if (m_Result.AlgorithmVersion.Contains(CobraFix.CM7_17774_ConsiderRidersForUnresolvedPeakGroupTimeRange))
				{
					// Uses the widest boundaries of any peak, including riders that reach past the
					// first or last peak.
					last = signal.IndexAtOrBefore(peaks.Max(p => p.EndPoint.X));
					first = signal.IndexAtOrAfter(peaks.Min(p => p.StartPoint.X));
				}
				else
				{
					last = signal.IndexAtOrBefore(peaks[peaks.Count - 1].EndPoint.X);
					first = signal.IndexAtOrAfter(peaks[0].StartPoint.X);
				}
				// Each hull segment becomes a separate baseline; peaks are grouped by which
				// segment contains their apex.
				var hullOfUnresolvedGroup = SkimmingHelper.ConvexHull(signal, first, last);

				var segmentIndex = peaks.Select(p => GetSegmentIndexContainingPeak(hullOfUnresolvedGroup, p)).ToArray();

				// Walks backwards and inserts each run at the same groupIndex, so the later runs
				// are pushed right and the final order is ascending. Only consecutive peaks with
				// equal segment index form one group.
				var index = peaks.Count - 1;
				while (index >= 0)
				{
					var segment = segmentIndex[index];
					if (segment != -1)
					{
						var peaksOfSegment = new List<Peak>(peaks.Count);
						while (index >= 0 && segmentIndex[index] == segment)
						{
							peaksOfSegment.Add(peaks[index]);
							index--;
						}
						// creates a group of peaks that all belong to the same baseline segment
						peaksOfSegment.Reverse();
						RecreateGroupAfterSnapBaseline(groupIndex, peaksOfSegment, DataPointLine.GetSegment(hullOfUnresolvedGroup, segment));
					}
					else
					{
						// unexpectedly the hull has a single point. This can happen if apex[i-1]==apex[i]==apex[i+1] == apex.
						// I do not think further splitting is applicable, drop the peak
						var peak = peaks[index];
						var message = string.Format("omitted peak {0} because of missing baseline segment ", peak);
						PeakDetector.Log.ErrorFormat(message);
						// Such a peak is dropped from the result and does not appear in any
						// rebuilt group.
						m_Result.Peaks.Remove(peak);
						index--;
					}
				}
			}
		}

		/// <summary>
		/// Estimates if the peak's apex is located inside, before or after the peaks segment and returns the result as followingIndex
		/// </summary>
		/// <param name="points">hull</param>
		/// <param name="peak">the peak to check</param>
		/// <returns>onBaseline.</returns>
		internal static int GetSegmentIndexContainingPeak(DataPointList points, Peak peak)
		{
			double apexTime = peak.ApexPoint.X;
			// A tolerance of 1e-12 lets an apex exactly on the first hull point count as inside
			// the first segment.
			if (apexTime <= points[0].X - 1e-12)
			{
				return -1;
			}
			var leftIndex = points.IndexAtOrBefore(apexTime);
			// An apex on a hull vertex belongs to the segment on the side where the peak's extent
			// lies. Example: start 1, end 3, apex 2.5 on a vertex; the midpoint 2 lies before the
			// apex, so the left segment is chosen.
			if (Accuracy.EpsilonEquals(apexTime, points[leftIndex].X))
			{
				if ((peak.StartPoint.X + peak.EndPoint.X) / 2 < apexTime)
				{
					leftIndex--;
				}
			}
			// see alllso issue CM7.7-2094
			if (leftIndex >= points.Count - 1)
			{
				return -1;
			}

			return leftIndex;
		}

		/// <summary>
		/// Removes the peak from its group. If it is the only peak of the group, the group is removed.
		/// </summary>
		public void Remove(Peak peak)
		{
			var group = m_GroupOfPeak[peak];
			if (group.Count > 1)
			{
				if (peak.IsRider)
				{
					RemoveInternal(group, peak);
				}
				else
				{
					var retTimeOfRemovedPeak = peak.ApexPoint.X;
					// With a snapped baseline, removing a main peak rebuilds the rest of the group
					// from the hull, split into the peaks to the left and to the right of the
					// removed peak.
					if (group.BaselineType == BaselineType.DropPerpendicular && m_Result.DetectionParameterSignals.SnapBaseline.At(retTimeOfRemovedPeak))
					{
						List<Peak> peaksLeft, peaksRight;

						//Fix CM7-9645
						if (m_Result.AlgorithmVersion.Contains(CobraFix.CM7_9645_DontComparePeakRetentionTimes))
						{
							peaksLeft = new List<Peak>();
							peaksRight = new List<Peak>();
							foreach (var p in group)
							{
								if (p == peak)
								{
									continue;
								}
								if (p.StartPoint.X < peak.StartPoint.X)
								{
									peaksLeft.Add(p);
								}
								else
								{
									peaksRight.Add(p);
								}
							}
						}
						else
						{
							// Peaks whose apex equals the removed peak's apex belong to neither
							// side and are dropped.
							peaksLeft = new List<Peak>(group.Where(p => p != peak && p.ApexPoint.X < retTimeOfRemovedPeak));
							peaksRight = new List<Peak>(group.Where(p => p != peak && p.ApexPoint.X > retTimeOfRemovedPeak));
						}
						var index = m_Groups.IndexOf(group);

						Remove(group);

						// Right is inserted first and left second at the same index, so left ends
						// up before right.
						RecreateGroupsAfterSnapBaseline(index, peaksRight);
						RecreateGroupsAfterSnapBaseline(index, peaksLeft);
					}
					else
					{
						var previousIsSkimmed = (group.BaselineType == BaselineType.Tangential);

						if (group.FirstMainPeak == peak)
						{
							// Removing an outer main peak connects the baseline end to the new
							// outer peak only for tangential groups.
							group.StartPointIsConnectedToPeak = previousIsSkimmed;
						}
						if (group.LastMainPeak == peak)
						{
							group.EndPointIsConnectedToPeak = previousIsSkimmed;
						}
						RemoveInternal(group, peak);
					}
				}
			}
			else
			{
				Remove(group);
			}
		}

		/// <summary>
		/// Remove the given group.
		/// </summary>
		/// <param name="group"></param>
		private void Remove(PeakGroup group)
		{
			// The baseline is removed by reference, since the indices of m_Result.Baselines match
			// m_Groups.
			m_Result.Baselines.Remove(group.Baseline);
			m_Groups.Remove(group);
			foreach (var peak in group)
			{
				RemoveInternal(null, peak);
			}
		}

		private void RedirectGroupOfPeak(IEnumerable<Peak> peaks, PeakGroup target)
		{
			foreach (var peak in peaks)
			{
				m_GroupOfPeak[peak] = target;
				peak.PeakGroup = target;
			}
		}

		#region Merge

		/// <summary>
		/// Merge the first group into the second group.
		/// </summary>
		/// <param name="groupA"></param>
		/// <param name="groupB"></param>
		public void Merge(PeakGroup groupA, PeakGroup groupB)
		{
			// groupA's peaks are enumerated after its removal; Remove clears the map but leaves
			// the group's own peak list in place, so the peaks can be redirected to groupB.
			Remove(groupA);
			// now groupB is merged with groupA and could contain a rider of more than one group! see also CM7.7-1101
			groupB.Initialize(groupA.Concat(groupB));
			RedirectGroupOfPeak(groupA, groupB);
			// The merged baseline starts where groupA started, so groupA's start connection is
			// carried over.
			groupB.StartPointIsConnectedToPeak = groupA.StartPointIsConnectedToPeak;
		}

		public void Split(PeakGroup group, double time)
		{
			var groupIndex = m_Groups.IndexOf(group);
			var listA = new List<Peak>();
			var listB = new List<Peak>();

			// Every peak before the first one that starts at the split time goes to listA; that
			// peak and all after it go to listB.
			var pastSplitTime = true;

			foreach (var peak in group)
			{
				if (pastSplitTime)
				{
					if (Accuracy.EpsilonEquals(peak.StartPoint.X, time))
					{
						pastSplitTime = false;
					}
				}
				if (pastSplitTime)
					listA.Add(peak);
				else
					listB.Add(peak);
			}

			// If no peak starts at the split time, or the first one does, the group is left
			// unchanged.
			if ((listB.Count == 0) || (listA.Count == 0))
				return;

			Remove(group);

			var newGroupA = new PeakGroup(listA, group.BaselineType);
			// Inserted directly, not through InsertGroup; RedirectGroupOfPeak below fills in the
			// peak-to-group map.
			m_Groups.Insert(groupIndex, newGroupA);
			m_Result.Baselines.Insert(groupIndex, newGroupA.Baseline);
			RedirectGroupOfPeak(listA, newGroupA);
			newGroupA.StartPointIsConnectedToPeak = group.StartPointIsConnectedToPeak;
			// The new inner ends are disconnected from the peaks, while the outer ends keep the
			// original group's flags.
			newGroupA.EndPointIsConnectedToPeak = false;

			var newGroupB = new PeakGroup(listB, group.BaselineType);
			m_Groups.Insert(groupIndex + 1, newGroupB);
			m_Result.Baselines.Insert(groupIndex + 1, newGroupB.Baseline);
			RedirectGroupOfPeak(listB, newGroupB);
			newGroupB.StartPointIsConnectedToPeak = false;
			newGroupB.EndPointIsConnectedToPeak = group.EndPointIsConnectedToPeak;

		}

		#endregion

		#region IEnumerable

		public IEnumerator<PeakGroup> GetEnumerator()
		{
		    return m_Groups.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
		    return m_Groups.GetEnumerator();
		}

		#endregion

		public PeakGroup GetPrevious(PeakGroup group)
		{
			var index = m_Groups.IndexOf(group);
			return (index > 0) ? m_Groups[index - 1] : null;
		}

		public PeakGroup GetNext(PeakGroup group)
		{
			var index = m_Groups.IndexOf(group);
			// An index of -1 for an unknown group yields null.
			return ((index >= 0) && (index < Count - 1)) ? m_Groups[index + 1] : null;
		}

		#region Assertions

		[Conditional("DEBUG")]
		public void AssertInvariants()
		{
			// verify cross-references
			foreach (var group in this)
			{
				foreach (var peak in group)
				{
					Debug.Assert(ReferenceEquals(m_GroupOfPeak[peak], group));
				}
			}
			foreach (var item in m_Result.Peaks)
			{
				var peak = (Peak)item;
				Debug.Assert(ReferenceEquals(m_GroupOfPeak[peak], peak.PeakGroup));
			}
		}
		#endregion

		#region Rider Identification

		/// <summary>
		/// Changes a peak to a rider of the given main peak within the main peak's group.
		/// </summary>
		/// <param name="mainPeak"></param>
		/// <param name="riderPeak"></param>
		public void ChangeToRider(Peak mainPeak, Peak riderPeak)
		{
			var group = this[mainPeak];
			group.ChangeToRider(mainPeak, riderPeak);
		}

		#endregion
	}
}
