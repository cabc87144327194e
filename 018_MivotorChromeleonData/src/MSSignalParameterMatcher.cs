/*
 * Decides whether an existing signal fits a requested channel name, IDs, MS extraction parameters
 * and smoothing, depending on a MatchMode. Matches picks which fields count for each mode and
 * delegates the parameter checks to IsEqual and SmoothEquals. IsEqual compares mass ranges
 * pairwise through MassRangeComparer. Any MatchMode without a case yields false.
 */
using System.Linq;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
	internal static class MSSignalParametersMatcher
	{
		internal static bool Matches(ISignal signal, MatchMode matchMode, string channelName,
			System.Guid? componentCopiedId, System.Guid? traceId, 
			IMSSignalExtractionParameters desiredExtraction, ISmoothingParameters desiredSmoothing)
		{
			switch (matchMode)
			{
				case MatchMode.NameOrId:
					// Case-insensitive name comparison only; IDs and parameters are ignored in
					// this mode.
					return signal.Name.ToUpperInvariant().Equals(channelName.ToUpperInvariant());
				case MatchMode.IDsOnly:
					// Nullable Guid equality, so a signal with no IDs matches a request passing
					// null for both.
					return signal.Metadata.ComponentCopiedId == componentCopiedId && signal.Metadata.TraceId == traceId;
				case MatchMode.IDsAndMsParameters:
					{
						var actualExtraction = signal.Metadata.MSSignalExtractionParameters;
						return signal.Metadata.ComponentCopiedId == componentCopiedId &&
							signal.Metadata.TraceId == traceId && IsEqual(actualExtraction,
							desiredExtraction);
					}
				case MatchMode.MSParametersOnly:
					{
						var actualExtraction = signal.Metadata.MSSignalExtractionParameters;
						// Only signals without a ComponentCopiedId qualify; TraceId and the
						// requested IDs play no part here.
						return signal.Metadata.ComponentCopiedId == null && IsEqual(actualExtraction,
							desiredExtraction);
					}
				case MatchMode.IdsAndMsParametersAndSmoothing:
					{
						var actualExtraction = signal.Metadata.MSSignalExtractionParameters;
						var actualSmoothing = signal.Metadata.SmoothingParameters;
						// The signal's IDs must both be null; the componentCopiedId and traceId
						// arguments are not consulted.
						return signal.Metadata.ComponentCopiedId == null && signal.Metadata.TraceId == null &&
							IsEqual(actualExtraction, desiredExtraction) && SmoothEquals(actualSmoothing, desiredSmoothing);
					}
				case MatchMode.NameAndMsParametersAndSmoothing:
					{
						var actualExtraction = signal.Metadata.MSSignalExtractionParameters;
						var actualSmoothing = signal.Metadata.SmoothingParameters;
						return signal.Metadata.ComponentCopiedId == null &&  signal.Metadata.TraceId == null &&
							signal.Name.ToUpperInvariant().Equals(channelName.ToUpperInvariant()) && IsEqual(actualExtraction,
							desiredExtraction) && SmoothEquals(actualSmoothing, desiredSmoothing);
					}
				case MatchMode.IdsAndMsParametersAndSmoothingWhenPresent:
					{
						var actualExtraction = signal.Metadata.MSSignalExtractionParameters;
						var actualSmoothing = signal.Metadata.SmoothingParameters;
						// Same as IDsAndMsParameters, plus smoothing must agree as SmoothEquals
						// defines it.
						return signal.Metadata.ComponentCopiedId == componentCopiedId && signal.Metadata.TraceId == traceId &&
							IsEqual(actualExtraction, desiredExtraction) && SmoothEquals(actualSmoothing, desiredSmoothing);
					}
			}
			return false;
		}

		internal static bool SmoothEquals(ISmoothingParameters actualSmoothing, ISmoothingParameters desiredSmoothing)
		{
			// && binds tighter than ||, so either both sides count as no smoothing (null and
			// algorithm None are interchangeable) or both are set with equal algorithm and point
			// count.
			return actualSmoothing.IsNone() && desiredSmoothing.IsNone() ||
				(actualSmoothing != null && desiredSmoothing != null &&
				desiredSmoothing.SmoothingAlgorithm == actualSmoothing.SmoothingAlgorithm &&
				desiredSmoothing.SmoothingPoints == actualSmoothing.SmoothingPoints);
		}

		internal static bool IsEqual(IMSSignalExtractionParameters actualExtraction, IMSSignalExtractionParameters desiredExtraction)
		{
			if (null == actualExtraction && null == desiredExtraction)
				return true;

			// Exactly one side is null, so the parameters cannot match.
			if (null == actualExtraction || null == desiredExtraction)
				return false;

			return actualExtraction.TraceType == desiredExtraction.TraceType &&
				actualExtraction.AutoFilter == desiredExtraction.AutoFilter &&
				actualExtraction.FragmentMass == desiredExtraction.FragmentMass &&
				actualExtraction.IncludeReference == desiredExtraction.IncludeReference &&
				actualExtraction.MassRanges.SequenceEqual(desiredExtraction.MassRanges, MassRangeComparer.Instance) && 
				actualExtraction.StartTime == desiredExtraction.StartTime &&
				actualExtraction.EndTime == desiredExtraction.EndTime;
		}

		/// <summary>
		/// Being an extension method, it can be called on a null reference, which SmoothEquals
		/// relies on.
		/// </summary>
		private static bool IsNone(this ISmoothingParameters smoothingParameters)
		{
			return null == smoothingParameters || smoothingParameters.SmoothingAlgorithm == SmoothingAlgorithm.None;
		}
	}

	internal class MassRangeComparer : System.Collections.Generic.IEqualityComparer<IMassRange>
	{
		internal static readonly MassRangeComparer Instance = new MassRangeComparer();
		public bool Equals(IMassRange range, IMassRange anotherRange)
		{
			// Two null ranges are equal; a single null never equals a non-null range.
			return range != null && anotherRange != null ?  range.Low == anotherRange.Low && range.High == anotherRange.High : 
				null == range && null == anotherRange;
		}

		public int GetHashCode(IMassRange obj)
		{
			// XOR of Low and High hashes keeps equal ranges hashing equally; a range with Low and
			// High swapped also collides, which Equals still tells apart.
			return null == obj ? 0 : obj.Low.GetHashCode() ^ obj.High.GetHashCode();
		}
	}
}
