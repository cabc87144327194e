using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	/// <summary>
	/// List of peaks that have been detected together (e.g. riders)
	/// </summary>
	internal class PeakGroup : IEnumerable<Peak>
	{
		// Remark: 
		// Most of the methods in this class take a set of peaks and assume that they belong to this peak group.
		// This is not checked. The advantage of this approach is that the group is "weakly typed": the method can also be
		// called on a subset of a group or on a peak list.
		// However, many methods assume that the peaks are sorted according to retention time! 
		// This is checked in assertions.

		private List<Peak> m_Peaks;
		/// <summary>
		/// Non-rider peaks of the group in the same order as m_Peaks; FirstMainPeak and
		/// LastMainPeak index into it, so it must never be empty while the group is in use.
		/// </summary>
		private List<Peak> m_MainPeaks;
		private Baseline m_Baseline;
		private readonly BaselineType m_BaselineType;

		#region IEnumerable
		public int Count
		{
			get { return m_Peaks.Count; }
		}

		public Peak this[int index]
		{
			get { return m_Peaks[index]; }
		}

		#endregion

		#region Baseline

		/// <summary>
		/// The baseline this peak group is associated with.
		/// 
		/// Usually peaks that are grouped together, share one baseline, but this is not a requirement.
		/// Instead, the baseline object is stored together with a PeakGroup, as it is evaluated at detection time.
		/// </summary>
		public Baseline Baseline
		{
			get { return m_Baseline; }
			internal set
			{
				Debug.Assert(value != null);
				m_Baseline = value;
			}
		}

		#endregion

		#region Main Peaks and Riders

		/// <summary>
		/// The first main peak in this group.
		/// </summary>
		public Peak FirstMainPeak
		{
			get { return m_MainPeaks[0]; }
		}

		/// <summary>
		/// The last main peak in this group.
		/// </summary>
		public Peak LastMainPeak
		{
			get { return m_MainPeaks[m_MainPeaks.Count - 1]; }
		}

		#endregion

		#region Baseline Points

		/// <summary>
		/// Start point of baseline
		/// </summary>
		public DataPoint StartPoint
		{
			get { return m_Baseline[0]; }
			set
			{
				Debug.Assert(value != null);
				// Read before the baseline changes; if the group has no main peak this throws
				// before anything is modified.
				var firstPeak = FirstMainPeak;
				m_Baseline[0] = value;
				// When the connection flag is off, only the baseline moves and the first main peak
				// keeps its own start point.
				if (StartPointIsConnectedToPeak)
				{
					firstPeak.StartPoint = value;
				}
			}
		}

		/// <summary>
		/// End point of baseline
		/// </summary>
		public DataPoint EndPoint
		{
			get { return m_Baseline[1]; }
			set
			{
				Debug.Assert(value != null);
				// Read before the baseline changes; if the group has no main peak this throws
				// before anything is modified.
				var lastPeak = LastMainPeak;
				m_Baseline[1] = value;
				// When the connection flag is off, only the baseline moves and the last main peak
				// keeps its own end point.
				if (EndPointIsConnectedToPeak)
				{
					lastPeak.EndPoint = value;
				}
			}
		}

		/// <summary>
		/// If true, the start point of the first peak is the same as the start point of the baseline.
		/// </summary>
		public bool StartPointIsConnectedToPeak
		{
			get { return m_StartPointIsConnectedToPeak; }
			set
			{
				m_StartPointIsConnectedToPeak = value;
			}
		}

		/// <summary>
		/// If true, the end point of the last peak is the same as the end point of the baseline.
		/// </summary>
		public bool EndPointIsConnectedToPeak
		{
			get { return m_EndPointIsConnectedToPeak; }
			set
			{
				m_EndPointIsConnectedToPeak = value;
			}
		}

		#endregion

		public bool CanBeMergedWithPreviousGroup { get; set; }

		public bool CanBeMergedWithNextGroup { get; set; }

		/// <summary>
		/// Returns true for a peak group consisting of a single negative peak
		/// </summary>
		public bool IsNegative { get; private set; }

		/// <summary>
		/// The kind of this baseline
		/// </summary>
		public BaselineType BaselineType { get { return this.m_BaselineType; } }

		public Grouping Grouping { get; set; }

		/// <summary>
		/// Rebuilds both peak lists from the given sequence, whose order must be by retention time.
		/// A baseline already present is kept as an object, but both of its ends are reset to the
		/// outer main peak boundaries, so connection flags set earlier are not applied here.
		/// </summary>
		internal void Initialize(IEnumerable<Peak> peaks)
		{
			var peaksArray = new List<Peak>(peaks);
			var mainPeaksArray = new List<Peak>(peaksArray.Where((p) => !p.IsRider));
			m_Peaks = peaksArray;
			m_MainPeaks = mainPeaksArray;
			// construct a baseline for this peak group, if none has been set (e.g. by RiderIdentification)
			if (m_Baseline == null)
			{
				// Throws if the sequence holds no main peak, because FirstMainPeak reads index 0
				// of an empty list.
				m_Baseline = new Baseline(FirstMainPeak.StartPoint, LastMainPeak.EndPoint);
			}
			m_Baseline[0] = FirstMainPeak.StartPoint;
			m_Baseline[1] = LastMainPeak.EndPoint;
		}

		// see the properties StartPointIsConnectedToPeak and EndPointIsConnectedToPeak
		private bool m_StartPointIsConnectedToPeak = true;
		private bool m_EndPointIsConnectedToPeak = true;

		public PeakGroup(Peak peak, BaselineType baselineType, Grouping grouping)
		{
			// Initialize runs before m_BaselineType is set, so it must not depend on the baseline
			// type.
			Initialize(new[] { peak });
			m_BaselineType = baselineType;
			Grouping = grouping;
			IsNegative = peak.Is(PeakTypes.IsNegative);

			// Negative peaks and groups whose grouping is switched on never merge with their
			// neighbours, since both merge flags keep their default of false.
			if (!IsNegative && grouping == Grouping.Off)
			{
				CanBeMergedWithNextGroup = true;
				CanBeMergedWithPreviousGroup = true;
			}
		}

		/// <summary>
		/// for unresolved groups, try to reskim/regroup them
		/// </summary>
		/// <param name="peaks"></param>
		/// <param name="baselineType"></param>
		public PeakGroup(IList<Peak> peaks, BaselineType baselineType)
		{
			// All peaks keep whatever rider state they carry; only non-riders count as main peaks.
			Initialize(peaks);
			m_BaselineType = baselineType;
			Grouping = Grouping.Off;
			CanBeMergedWithNextGroup = true;
			CanBeMergedWithPreviousGroup = true;
		}

		/// <summary>
		/// remove the given peak
		/// </summary>
		/// <param name="peak"></param>
		internal void Remove(Peak peak)
		{
			m_Peaks.Remove(peak);
			// Riders are never in m_MainPeaks, so only a main peak needs removing there. The
			// baseline is not recomputed here.
			if (!peak.IsRider)
			{
				m_MainPeaks.Remove(peak);
			}
		}

		#region IEnumerable
		IEnumerator<Peak> IEnumerable<Peak>.GetEnumerator()
		{
			return m_Peaks.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Peaks.GetEnumerator();
		}

		#endregion

		[Conditional("DEBUG")]
		public void AssertInvariants()
		{
			foreach (var peak in this)
			{
				Debug.Assert(ReferenceEquals(peak.PeakGroup, this)); // must also work with null argument
			}
		}

		/// <summary>
		/// Marks the rider peak as a rider to the main peak. Can be called in a loop to make more than one rider.
		/// </summary>
		/// <param name="mainPeak"></param>
		/// <param name="riderPeak"></param>
		public void ChangeToRider(Peak mainPeak, Peak riderPeak)
		{
			// Equal apex times count as RiderAfter.
			var riderType = riderPeak.ApexPoint.X < mainPeak.ApexPoint.X ? PeakTypes.RiderUp : PeakTypes.RiderDown;

			riderPeak.Set(riderType);
			// a baselines needs to be assigned even if it is degenerated
			riderPeak.RiderBaseline = new RiderBaseline(riderPeak.StartPoint, riderPeak.EndPoint);

			// if the rider goes out of the main peak region, extend the peak boundaries to include it
			if (riderPeak.StartPoint.X < mainPeak.StartPoint.X)
			{
				// The tangent point and slope are copied together with the boundary so the main
				// peak's left flank stays consistent with its new start.
				mainPeak.StartPoint = riderPeak.StartPoint;
				mainPeak.PrimaryResults.LeftTangentPoint = riderPeak.LeftTangentPoint;
				mainPeak.PrimaryResults.LeftTangentSlope = riderPeak.LeftTangentSlope;
			}
			if (mainPeak.EndPoint.X < riderPeak.EndPoint.X)
			{
				// Same as the left side: boundary, tangent point and slope move together.
				mainPeak.EndPoint = riderPeak.EndPoint;
				mainPeak.PrimaryResults.RightTangentPoint = riderPeak.RightTangentPoint;
				mainPeak.PrimaryResults.RightTangentSlope = riderPeak.RightTangentSlope;
			}
			// The rider stays in m_Peaks and only stops being a main peak. Removing the last main
			// peak leaves FirstMainPeak and LastMainPeak unusable.
			m_MainPeaks.Remove(riderPeak);
		}
	}
}
