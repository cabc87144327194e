using System;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	/// <summary>
	/// Offers access to partial detection result of peak detection algorithm
	/// </summary>
	internal class PeakDetectionIntermediateResults
	{
		/// <summary>
		/// Copies references from the result, so the signals and parameters are shared with the
		/// source.
		/// </summary>
		internal PeakDetectionIntermediateResults(PeakDetectionResult source)
		{
			EffectiveSmoothingFilterWidth = source.EffectiveSmoothingFilterWidth;
			NoiseDeterminationRangeEndTime = source.NoiseDeterminationRangeEndTime;
			NoiseDeterminationRangeStartTime = source.NoiseDeterminationRangeStartTime;
			NoiseLevelUsedForSearch = source.NoiseLevelUsedForSearch;
			DetectionParameterSignals = source.DetectionParameterSignals;
			DerivativeParameters = source.DerivativeParameters;
			BaselineCurvatureNoiseEstimation = source.BaselineCurvatureNoiseEstimation;
			AlgorithmVersion = source.AlgorithmVersion;
		}
		
		/// <summary>
		/// Signal used to detect peaks
		/// </summary>
		public DetectionParameterSignals DetectionParameterSignals { get; private set; }

		/// <summary>
		/// End of blank range in min.
		/// </summary>
		public double NoiseDeterminationRangeEndTime { get; private set; }

		/// <summary>
		/// Begin of blank range in min.
		/// </summary>
		public double NoiseDeterminationRangeStartTime { get; private set; }

		/// <summary>
		/// Noise level for the detection.
		/// </summary>
		public double NoiseLevelUsedForSearch { get; private set; }

		/// <summary>
		/// Length of the smoothing filter for curvature calculation
		/// </summary>
		public double EffectiveSmoothingFilterWidth { get; private set; }

		/// <summary>
		/// Parameters for derivative calculation end detection noise computation
		/// </summary>
		public DerivativeParameters DerivativeParameters { get; private set; }

		/// <summary>
		/// Metadata for curvature-based noise calculation
		/// </summary>
		public NoiseEstimation BaselineCurvatureNoiseEstimation { get; private set; }
		/// <summary>
		/// Algorithm variant the signal was analyzed with.
		/// </summary>
		AlgorithmVersion<CobraFix> AlgorithmVersion { get; set; }

		/// <summary>
		/// Creates a "fresh" instance of the derivates such that they can be modified independently of the current state
		/// of the intermediate object.
		/// </summary>
		/// <returns>An instance of <see cref="IDerivatives"/>.</returns>
		public IDerivatives CreateDynamicDerivatives(IDataPointList signal)
		{
			if (signal == null)
				throw new ArgumentNullException("signal");

			// Passing true asks for dynamic derivatives; the noise level comes from the detection
			// signals, not from NoiseLevelUsedForSearch.
			return DerivativeParameters.RestoreDerivatives(AlgorithmVersion, signal, true, 
				DetectionParameterSignals.NoiseLevel);
		}

		/// <summary>
		/// Creates a "fresh" instance of the derivates such that they can be modified independently of the current state
		/// of the static peak detection object. The difference between static results and the results
		/// of <see cref="CreateDynamicDerivatives"/> is that dynamic derivative parameters take the current
		/// chromatogram shape into account. For example the effective smoothing filter is modified such that the
		/// length of the effective smoothing filter has a constant ratio to the length of the major peaks.
		/// </summary>
		/// <returns>An instance of <see cref="IDerivatives"/>.</returns>
		public IDerivatives CreateStaticDerivatives(IDataPointList signal)
		{
			if (signal == null)
				throw new ArgumentNullException("signal");

			// Same as the dynamic case, except false requests static derivatives.
			return DerivativeParameters.RestoreDerivatives(AlgorithmVersion, signal, false, 
				DetectionParameterSignals.NoiseLevel);
		}
	}
}
