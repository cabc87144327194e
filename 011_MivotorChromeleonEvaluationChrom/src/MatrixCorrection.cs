/*
 * For a sample that is not itself a matrix sample and whose processing method enables matrix blank
 * subtraction, this computes the average matrix area and height for each identified peak. It
 * collects the matrix injections in the same sequence that use a processing method with the same
 * name (compared ignoring case). From each of them it takes the chromatogram on the corrected
 * chromatogram's channel and finds the peak assigned to the same component. One Aggregator per
 * identified peak sums these values across all matrix injections. ApplyCorrection runs only after
 * every matrix has been aggregated and writes each mean into the peak's primary results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	internal static class MatrixCorrection
	{
		/// <summary>
		/// Performs the matrix blank correction
		/// </summary>
		/// <remarks>This method assumes that model.Chromatogram contains up-to-date results.</remarks>
		public static void Apply(ChromatogramModel model)
		{
			var chromatogram = model.Chromatogram;
			var method = model.ProcessingMethod;
			// Matrix samples are excluded, so a matrix injection is never corrected against itself
			// or other matrix injections.
			if (chromatogram != null && method != null
				&& model.SampleType != SampleType.Matrix && method.MatrixBlankSubtractionEnabled)
			{
				var sequence = GetEffectiveContainingSequence(chromatogram.Injection);
				// Without a containing sequence, no aggregator is built and the peaks keep
				// whatever MatrixArea and MatrixHeight they already had.
				if (sequence != null)
				{
					var aggregators = GetAggregatorsForIdentifiedPeaks(chromatogram);
					// Channel and single-injection lock time are read once from the corrected
					// chromatogram and reused for every matrix injection.
					var chromatogramSpec = new ChromatogramSpecification(chromatogram);
					var matrixInjections = GetAssociatedMatrixInjections(sequence, method.Name);

					matrixInjections.ForEach(
						matrix => AggregateMatrixAreaAndHeights(aggregators, matrix, chromatogramSpec));

					aggregators.ForEach(a => a.ApplyCorrection());
				}
			}
		}

		private class Aggregator
		{
			public Aggregator(Peak peak)
			{
				BasePeak = peak;
			}

            public Peak BasePeak { get; private set; }

            public double AreaSum { get; private set; }
			public double HeightSum { get; private set; }
			public int Count { get; private set; }

			public void Add(IPeak peak)
			{
				Count++;
				AreaSum += peak.Area;
				HeightSum += peak.Height;
			}

			public bool IsAssociatedWith(IPeak peak)
			{
				// Matching is by component Id only. BasePeak always has a component, because
				// GetAggregatorsForIdentifiedPeaks filters out unassigned peaks.
				return peak != null && peak.AssignedComponent != null &&
					peak.AssignedComponent.Id == BasePeak.AssignedComponent.Id;
            }

			public void ApplyCorrection()
			{
				var baseResults = BasePeak.PrimaryResults;
				// For example, two matching matrix peaks with areas 10 and 14 give MatrixArea 12.
				// A count of zero sets null, which clears any earlier value.
				if(Count > 0)
				{
					baseResults.MatrixArea = AreaSum / Count;
					baseResults.MatrixHeight = HeightSum / Count;
				}
				else
				{
					baseResults.MatrixArea = null;
					baseResults.MatrixHeight = null;
				}
			}
		}

		private static List<Aggregator> GetAggregatorsForIdentifiedPeaks(IChromatogram chromatogram)
		{
			// Peaks with an assigned component must be Peak instances, because Cast throws
			// InvalidCastException for any other type.
			return chromatogram.Peaks
				.Where(p => p.AssignedComponent != null)
				.Cast<Peak>()
				.Select(p => new Aggregator(p))
				.ToList();
		}

		public static List<IInjection> GetAssociatedMatrixInjections(ISequence sequence, IProcessingMethod method)
		{
			return GetAssociatedMatrixInjections(sequence, method.Name);
        }

		public static List<IInjection> GetAssociatedMatrixInjections(ISequence sequence, string processingMethodName)
		{
			// A null sequence or an empty method name yields an empty list, so Apply aggregates
			// nothing and writes null matrix values.
			if (sequence != null && !string.IsNullOrEmpty(processingMethodName))
			{
				var injections = ((IEnumerable<IInjection>)sequence.Injections)
					.Where(i => i.Is(SampleType.Matrix)
						&& string.Equals(i.ProcessingMethodName, processingMethodName, StringComparison.CurrentCultureIgnoreCase));
				return injections.ToList();
			}

			return new List<IInjection>();
		}

		private static void AggregateMatrixAreaAndHeights(List<Aggregator> aggregators, IInjection matrix,
			ChromatogramSpecification chromatogramSpec)
		{
			AggregateMatrixAreaAndHeights(aggregators, chromatogramSpec.Select(matrix));
		}

		private static void AggregateMatrixAreaAndHeights(List<Aggregator> aggregators, IChromatogram matrixChromatogram)
		{
			// When no chromatogram is available for the matrix injection, it is skipped and adds
			// nothing to any Count.
			if (matrixChromatogram != null)
			{
				var peaks = matrixChromatogram.Peaks;

				foreach (var aggregator in aggregators)
				{
					// Only the first peak with the same component counts. A matrix lacking that
					// component leaves Count unchanged, so the mean covers only matrices that
					// contain it.
					var peak = peaks.FirstOrDefault(p => aggregator.IsAssociatedWith(p));
					if (peak != null)
					{
						aggregator.Add(peak);
					}
				}
			}
		}

		private static ISequence GetEffectiveContainingSequence(IInjection injection)
		{
			ISequence sequence = null;

			if (injection != null)
			{
				// If the effective parent is not a sequence, the result stays null.
				sequence = injection.GetEffectiveParent() as ISequence;
			}

			return sequence;
		}

		/// <summary>
		/// Caches the channel and SIL timestamp of the queried chromatogram for repeated chromatogram queries.
		/// </summary>
		private class ChromatogramSpecification
		{
			private readonly IChannel m_Channel;
			private readonly DateTimeOffset? m_SingleInjectionLockDate;

			public ChromatogramSpecification(IChromatogram template)
			{
				m_Channel = ChannelHelpers.GetChannel(template);
				m_SingleInjectionLockDate = template.Injection.GetTimeOfSingleInjectionLockOrNull();
			}

			/// <summary>
			/// Returns the chromatogram data of the given injection for the parameterized channel.
			/// </summary>
			/// <param name="injection">Injection to select</param>
			/// <returns>Chromatogram data or null, if no respective chromatogram data is available.</returns>
			internal IChromatogram Select(IInjection injection)
			{
				return InjectionExtensions.TryGetChromatogramIfInjectedBefore(injection, m_Channel, m_SingleInjectionLockDate);
			}
		}
    }
}
