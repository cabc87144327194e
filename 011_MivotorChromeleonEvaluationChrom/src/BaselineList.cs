using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	/// <summary>
	/// List of baselines that are owned by a single chromatogram model.
	/// </summary>
	internal class BaselineList : ChromatogramModelItemList<IBaseline>, IBaselineList, ICmFormattedSerializable
	{
		internal BaselineList( ChromatogramModel owner )
			: base( owner )
		{
		}

		#region ICmFormattedSerializable Members

		public void WriteTo( ICmFormattedSerializationTarget target )
		{
			foreach( Baseline baseline in this )
			{
				double startTime = baseline.StartPoint.X;
				double endTime = baseline.EndPoint.X;

				// Baseline display name
				string displayName = string.Format( CultureInfo.CurrentCulture, Resources.XML_BASELINE_DISPLAY_NAME, ChromatogramHelper.ToRetentionTimeString( target, startTime ), ChromatogramHelper.ToRetentionTimeString( target, endTime ) );

				// Baseline serialization key ( StartPointForBase.ReferenceTime )
				string serializeKey = GetFormattedSerializationId( baseline );

				// The key comes from the tallest peak, so two baselines around peaks with the same
				// reference time get the same key.
				target.WriteObject( displayName, baseline, serializeKey );
			}
		}
		#endregion

		/// <summary>
		/// Take the retention time of the peak with the maximum height within the baseline start and end point as the 
		/// unique index of this baseline. If no peaks found we use the value of the start point retention time.
		/// </summary>
		/// <param name="baseline"></param>
		/// <returns></returns>
		private string GetFormattedSerializationId( Baseline baseline )
		{
			//initialize the retention time of the peak with the maximum height within this baseline
			double formattedSerializationId = baseline.StartPoint.X;

			//initialize the max peak height
			double maxPeakHeight = double.NegativeInfinity;
			//collect all peaks completely within this baseline
			//Attention: the actually used baseline might differ from this baseline
			//but it's not guaranteed that the actual used baseline object is part of this chromatogram
			//e.g. calibration processings all baselines from chrom grid and create an new cal. curve cean, and in case 
			//the cal. curve is removed the original baselines of the chrom grid will be restored
			PeakList peaks = Owner.Peaks;
			// Only peaks lying completely between start and end are considered; if there are none
			// the key stays the start time.
			IList<IPeak> peaksInRange = PeakListHelper.GetPeaksCompletelyInRange<IPeak>( peaks, baseline.StartPoint.X, baseline.EndPoint.X ).ToList();
			foreach( IPeak peak in peaksInRange )
			{
				// Strict comparison keeps the first peak of equal maximum height, so ties give a
				// stable key.
				if( maxPeakHeight < peak.Height )
				{
					maxPeakHeight = peak.Height;
					formattedSerializationId = peak.ReferenceTime;
				}
			}

			// Invariant culture keeps the key independent of the user's locale, e.g. 2.5 is always
			// written "2.5".
			return formattedSerializationId.ToString( CultureInfo.InvariantCulture );
		}

		public void AddTimeOffsetToAllBaselines( double offset )
		{
			foreach( Baseline baseline in this )
			{
				baseline.AddTimeOffset( offset );
			}
		}

		/// <summary>
		/// Creates a deep copy of this <see cref="BaselineList"/>.
		/// </summary>
		/// <returns> Deep copy of this instance. </returns>
		internal IEnumerable<IBaseline> CreateClones()
		{
			foreach( IBaseline baseline in this )
			{
				// The iterator is lazy: clones are made only while the result is enumerated, and
				// changes to this list before that are seen.
				yield return( IBaseline )baseline.Clone();
			}
		}
	}
}
