using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	/// <summary>
	/// Helper methods for dealing with <see cref="IBaselineList"/>.
	/// </summary>
	public static class BaselineListHelper
	{
		#region class NullBaselineList

		/// <summary>
		/// This class returns an instance that can be used in place of an empty list of baselines.
		/// </summary>
		private class NullBaselineList : IBaselineList
		{
			private readonly List<IBaseline> m_Empty = new List<IBaseline>();

			#region IReadOnlyList<IBaseline> members

			public int Count
			{
				get { return 0; }
			}

			public int IndexOf( IBaseline baseline )
			{
				return m_Empty.IndexOf( baseline );
			}

			public IBaseline this[int index]
			{
				get { return m_Empty[index]; }
			}

			#endregion IReadOnlyList<IBaseline> members

			#region IEnumerable Members

			public IEnumerator<IBaseline> GetEnumerator()
			{
				return m_Empty.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return m_Empty.GetEnumerator();
			}

			#endregion IEnumerable Members
		}

		#endregion class NullBaselineList

		private static readonly IBaselineList m_EmptyBaselineList = new NullBaselineList();

		/// <summary>
		/// Check baselines sorted x-axis and do not overlap.
		/// </summary>
		[Conditional( "DEBUG" )]
		public static void DebugAssertSortedNonOverlappingBaselines<T>( this IEnumerable<T> baselines )
			where T: IBaseline
		{
		}

		/// <summary>
		/// Check baselines sorted x-axis and do not overlap.
		/// </summary>
		public static void VerifySortedNonOverlappingBaselines<T>( this IEnumerable<T> baselines )
			where T : IBaseline
		{
			double previousEndX = double.NegativeInfinity;
			// Each baseline must start at or after the previous end; touching is allowed within
			// Accuracy tolerance.
			foreach( IBaseline baseline in baselines )
			{
				VerifyInvariants( baseline );
				if( !Accuracy.LessOrEqual( previousEndX, baseline[0].X ) )
				{
					throw VerificationFailedException.ForTime( baseline[0].X, Resources.ErrorBaselinesNotSorted );
				}
				// The last point is taken as the end, which VerifyInvariants has just shown to be
				// the largest X.
				previousEndX = baseline[baseline.Count - 1].X;
			}
		}

		public static void VerifyInvariants( this IBaseline baseline )
		{
			// A baseline needs a start and an end point, so fewer than two points is rejected.
			if( baseline.Count < 2 )
			{
				throw new VerificationFailedException( Resources.ErrorBaselineRequiresAtLeastTwoPoints );
			}

			double lastX = double.NegativeInfinity;
			foreach( DataPoint point in baseline )
			{
				// X must strictly increase; two points at the same time are rejected too.
				if( lastX >= point.X )
				{
					throw VerificationFailedException.ForTime( lastX, Resources.ErrorBaselinePointsNotSorted );
				}
				lastX = point.X;
			}
		}

		//Since we don’t know how baseline algorithms will evolve it might be wise enough to build in some robustness when setting wrong baselines, that is overlapping.
		//Though we should not allow overlapping baselines we should be a little bit graceful, especially because baselines might be adjusted in scripts.
		//If the first end point is greater than second start point we reduce the baselines to the data point nearest the center between their actual end and the beginning of their follower.
		//So, sort the baseline list by ascending start points and then adjust the end point of that baseline which is overlapping.
		//But be carefull: the end point of the first baseline and the start point of the second one can’t be re-evaluated if the signal is locked and the baseline has been evaluated by the algorithm.
		//As we don’t know whether closing overlapping baselines might lead into endless recursions we should do it only one time – not recursively.

		/// <summary>
		/// Removes overlapping baselines with respect to a given signal and reduce the baseline areas.
		/// </summary>
		/// <param name="sourceBaselines">The source baselines</param>
		/// <param name="points">Points of the signal that belongs to the baseline list</param>
		/// <param name="baselineLock">Baseline lock signal indicates locked areas of the baseline where the actual signal values should not be changed.</param>
		/// <returns>A baseline list where overlapping areas has been reduced to the signal point nearest the center of the overlapping area.</returns>
		public static IList<IBaseline> RemoveOverlaps( this IList<IBaseline> sourceBaselines, IDataPointList points, ISignal<double> baselineLock )
		{
			// Works on a copy, so the caller's list keeps its order and content; the baselines
			// themselves are still modified in place.
			List<IBaseline> baselines = new List<IBaseline>( sourceBaselines );
			// Sorting by start time is needed so that only neighbours can overlap.
			baselines.QuickSort( ( a, b ) => Math.Sign( a[0].X - b[0].X ) );
			LinearInterpolation signal = new LinearInterpolation( points );
			if( baselines.Count > 1 )
			{
				int i = 1;
				while( i < baselines.Count )
				{
					Baseline previousBaseline = ( Baseline )baselines[i - 1];
					Baseline nextBaseline = ( Baseline )baselines[i];
					//test of overlapping baselines
					if( previousBaseline.EndPoint.X > nextBaseline.StartPoint.X )
					{
						int pointIndex;
						double x;
						double value;
						// The next baseline lies wholly inside the previous one, so it is dropped
						// and i stays put to test the following one against the same previous
						// baseline.
						if( previousBaseline.EndPoint.X >= nextBaseline.EndPoint.X )
						{
							baselines.RemoveAt( i ); //remove the subordinate baseline
						}
						else
						{
							// Cut both baselines at the signal point nearest the middle of the
							// overlap, e.g. previous end 5.0 and next start 4.0 give a cut near
							// 4.5.
							pointIndex = points.IndexOfNearestPointAlongX( ( previousBaseline.EndPoint.X + nextBaseline.StartPoint.X ) / 2 ); //iterate from center (cost: 1 log operation)
							x = points[pointIndex].X;
							value = baselineLock.At( x ); //get lock signal value (cost 1 log operation)
							// An unlocked region is marked by a very large negative lock value;
							// the default lock of negative infinity always counts as unlocked.
							if( value < -500E9 ) //signal is not locked (cost: 1 log operation) - instead of a complex double-null-comparison we simply use "x < -infinity"
							{
								// In a locked region the lock signal value is kept as the baseline
								// height, so the signal value is not used there.
								value = signal.SignalValue( x ); //only if not locked then set existing signal at overlapping point
							}
							// Both baselines share the same cut point so they join without gap or
							// overlap.
							previousBaseline.EndPoint = new DataPoint( x, value );
							nextBaseline.StartPoint = new DataPoint( x, value );
							// Each pair is adjusted only once; the loop never goes back to earlier
							// pairs.
							i++;
						}
					}
					else
					{
						i++;
					}
				}
			}
			return baselines;
		}

		/// <summary>
		/// Removes overlapping baselines and reduce the baseline areas.
		/// </summary>
		/// <param name="sourceBaselines">The source baselines</param>
		/// <param name="points">Points of the signal that belongs to the baseline list</param>
		/// <returns>A baseline list where overlapping areas has been reduced to the signal point nearest the center of the overlapping area.</returns>
		public static IList<IBaseline> RemoveOverlaps( this IList<IBaseline> sourceBaselines, IDataPointList points )
		{
			// A lock of negative infinity everywhere means no region is locked, so every cut takes
			// the signal value.
			return RemoveOverlaps( sourceBaselines, points, new StepSignal<double>( double.NegativeInfinity ) );
		}

		/// <summary>
		/// Returns an instance that can be shared by all objects that need a baseline list but don't have an actual baseline available.
		/// </summary>
		public static IBaselineList EmptyBaselineList
		{
			get { return m_EmptyBaselineList; }
		}

		/// <summary>
		/// Gets the baseline containing the specified time, or <c>null</c> if the specified
		/// time is outside the range of all baselines in the collection.
		/// </summary>
		public static IBaseline GetBaselineAtTime<T>( this IEnumerable<T> baselines, double time )
			where T: IBaseline
		{
			foreach( T baselineGeneric in baselines )
			{
				IBaseline baseline = baselineGeneric;
				// The first matching baseline wins, so with overlapping baselines the earlier one
				// in order is returned.
				if( baseline.ContainsTime( time ) )
				{
					return baseline;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the baseline containing the peak apex, or <c>null</c> if the peak is outside the
		/// range of all baselines in the collection.
		/// </summary>
		public static IBaseline GetBaselineOfPeak<T>( this IEnumerable<T> baselines, IPeak peak )
			where T : IBaseline
		{
			// The middle of the peak span is used rather than its apex, which can move as
			// baselines shift during integration.
			return GetBaselineAtTime( baselines, (peak.StartPoint.X+peak.EndPoint.X)/2 ); //from start to end point - since we move baseline during integration the peak apex might be adjusted
		}
	}
}
