/*
 * Computes the signal-to-noise figures of one peak from report-formula arguments. The constructor
 * sets the order: it reads the peak's chromatogram and collects the time ranges where integration
 * is inhibited. It then reads the arguments left to right to choose the signal that supplies the
 * noise, an optional noise mode, and the method that picks the noise window, each step returning
 * the index of the next unread argument. Each method ends by turning its window into a span of
 * point indices and handing it to the peak-to-peak or RMS calculator, which pairs the noise with
 * the peak height. The result is kept in Estimation, and construction throws when no noise signal
 * or estimation can be found.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities.Memoization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	/// <summary>
	/// How the noise of a signal-to-noise ratio is estimated: peak to peak, or as the root of the mean squares.
	/// </summary>
	internal enum SignalToNoiseMode
	{
		PeakToPeak,
		RootOfMeanSquares
	}

	/// <summary>
	/// Holds the state that one evaluation shares between its steps; the private setters are only
	/// called from the constructor and the helpers it runs.
	/// </summary>
	internal class SignalToNoiseRatioEvaluator
	{
		#region Properties

		private IPeak Peak { get; set; }

		private Evaluation.Chromatogram.Chromatogram Chromatogram { get; set; }

		private IProcessingMethod ProcessingMethod { get; set; }

		/// <summary>
		/// Signal the noise is measured on: the peak's own chromatogram or a blank-run chromatogram
		/// with the same channel name; it stays null when no matching channel is found.
		/// </summary>
		internal ISignalReader NoiseSignalReader { get; private set; }

		/// <summary>
		/// Time spans in which integration is switched off; noise windows next to a peak are
		/// clipped so they do not reach into one.
		/// </summary>
		private IList<Range> InhibitIntegrationRanges { get; set; }

		/// <summary>
		/// Peak width given to the around-the-peak method; a baseline gap must be wider than this
		/// to serve as a noise window.
		/// </summary>
		private double BaseWidth { get; set; }

		public SignalToNoiseEstimation Estimation { get; private set; }

		public SignalToNoiseMode Mode { get; private set; }

		#endregion

		#region Constructor

		public SignalToNoiseRatioEvaluator(IPeak peak, IReportVariableArguments arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException(nameof(arguments));

			// The chromatogram and inhibit ranges must be set before any argument is read, because
			// the signal-reader lookup uses the chromatogram and its name.
			UsePeak(peak);

			// Each step returns the index of the first argument it did not consume, e.g. Fixed
			// with a sequence path and injection number consumes three, so the mode is read from
			// index 3.
			int argumentIndex = InitializeNoiseSignalReader(arguments);

			if (NoiseSignalReader == null)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_CANT_FIND_CHROMATOGRAM_FOR_NOISE_ESTIMATION);

			argumentIndex = InitializeNoiseEstimationMode(arguments, argumentIndex);

			Estimation = GetNoiseEstimation(arguments, argumentIndex);

			if (Estimation == null)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_CANT_COMPUTE_SN_NOISE_ESTIMATION);
		}

		#endregion

		#region Inhibit Integration Regions

		private void UsePeak(IPeak peak)
		{
			if (peak == null)
				throw new ArgumentNullException(nameof(peak));

			Peak = peak;
			Chromatogram = (Evaluation.Chromatogram.Chromatogram)peak.Chromatogram;
			ProcessingMethod = Chromatogram.ProcessingMethod;

			InitInhibitIntegrationRegions(ProcessingMethod);
		}

		/// <summary>
		/// Turns the inhibit-integration settings, in the order given, into ranges: a value of 0.5
		/// or more opens a range, a lower value closes it, and repeated on or off settings are
		/// ignored. Example: on at 1.0, off at 2.5, on at 8.0 gives (1.0, 2.5) and (8.0,
		/// double.MaxValue).
		/// </summary>
		private void AddInhibitIntegrationRegionsForClassicDetection(IEnumerable<IDetectionSetting> detectionSettings)
		{
			bool isInhibitingIntegration = false;
			double lastInhibitIntegrationStartTime = double.NegativeInfinity;

			foreach (var detectionSetting in detectionSettings)
			{
				if (detectionSetting.ParameterName != DetectionParameterName.InhibitIntegration)
					continue;

				double retentionTime = detectionSetting.RetentionTime.Value.Value;

				if (detectionSetting.ParameterValue.Value.Value < 0.5)
				{
					if (isInhibitingIntegration)
					{
						InhibitIntegrationRanges.Add(new Range(lastInhibitIntegrationStartTime, retentionTime));
						isInhibitingIntegration = false;
					}
				}
				else
				{
					if (!isInhibitingIntegration)
					{
						lastInhibitIntegrationStartTime = retentionTime;
						isInhibitingIntegration = true;
					}
				}
			}

			if (isInhibitingIntegration)
				InhibitIntegrationRanges.Add(new Range(lastInhibitIntegrationStartTime, double.MaxValue));

            // The void-volume dip found by the classic detector is also excluded; it is computed
            // once per chromatogram through the evaluation cache.
            var range = EvaluationCache.Get<IChromatogram, Range?>(Chromatogram, GetClassicVoidVolumeTreatmentRange);
			if (range != null)
				InhibitIntegrationRanges.Add(range.Value);
		}

		private static Range? GetClassicVoidVolumeTreatmentRange(IChromatogram chromatogram)
		{
			var detector = new PeakDetect(((Evaluation.Chromatogram.Chromatogram)chromatogram).Model);
			double left = double.NaN;
			double peak0 = double.NaN;
			double right = double.NaN;
			double height = double.NaN;

			// Only a dip with a positive width yields a range.
			if (detector.detectWaterDip(ref left, ref peak0, ref height, ref right) && right > left)
				return new Range(left, right);

			return null;
		}

		private void AddInhibitIntegrationRegionsForSmartDetection(PeakDetectionIntermediateResults peakDetectionResult)
		{
			// IsDetecting is a step signal; each of its times marks a possible change of state.
			var isDetecting = peakDetectionResult.DetectionParameterSignals.IsDetecting;

			bool isInhibitingIntegration = false;
			double lastInhibitIntegrationStartTime = double.NegativeInfinity;

			foreach (var timeDouble in isDetecting.Times)
			{
				var time = (double)timeDouble;
				// Sampled just after the change time so the value is the state that starts there,
				// not the one that ends there.
				var isInhibited = !isDetecting.At(time + 1E-12);

				if (!isInhibited)
				{
					if (isInhibitingIntegration)
					{
						InhibitIntegrationRanges.Add(new Range(lastInhibitIntegrationStartTime, time));
						isInhibitingIntegration = false;
					}
				}
				else
				{
					if (!isInhibitingIntegration)
					{
						lastInhibitIntegrationStartTime = time;
						isInhibitingIntegration = true;
					}
				}
			}

			if (isInhibitingIntegration)
				InhibitIntegrationRanges.Add(new Range(lastInhibitIntegrationStartTime, double.PositiveInfinity));
		}

		private void InitInhibitIntegrationRegions(IProcessingMethod processingMethod)
		{
			// The list is always created, so it is empty rather than null when there is no model
			// or the algorithm is neither classic nor smart.
			InhibitIntegrationRanges = new List<Range>();
			var model = Chromatogram.Model;
			if (model != null)
			{
				var parameters = DetectionParametersLocation.GetLocation(model);
				if (parameters.Algorithm == DetectionAlgorithmMode.Classic)
				{
					var detSettings = processingMethod.DetectionSettings.ReduceList(model.SampleType, model.ChannelName);
					AddInhibitIntegrationRegionsForClassicDetection(detSettings);
				}
				else if (parameters.Algorithm == DetectionAlgorithmMode.Smart)
				{
					// The model is brought up to date before the smart detector's intermediate
					// results are read from it.
					Chromatogram.UpdateModelIfRequired();
					var peakDetectionResult = PeakDetector.GetIntermediateResults(model);
					AddInhibitIntegrationRegionsForSmartDetection(peakDetectionResult);
				}
			}
		}

		#endregion

		#region Noise Signal Reader

		private int InitializeNoiseSignalReader(IReportVariableArguments arguments)
		{
			// With no arguments the peak's own chromatogram supplies the noise and nothing is
			// consumed.
			if (arguments.Count == 0)
			{
				NoiseSignalReader = Chromatogram.SignalReader;
				return 0;
			}

			string baseline = ReportUtilities.GetStringEnumArgument(arguments[0]);

			if (IdEquals("Current", baseline))
			{
				NoiseSignalReader = Chromatogram.SignalReader;
				return 1;
			}
			else if (IdEquals("Recent", baseline))
			{
				NoiseSignalReader = GetSignalReader(Chromatogram.Injection.GetRecentBlankRunInjection());
				return 1;
			}
			else if (IdEquals("Qnt", baseline))
			{
				// Qnt follows the processing method's blank-run subtraction; for any mode not
				// listed here the reader stays null and the constructor throws.
				var blankRunSubtraction = ProcessingMethod.BlankRunSubtraction;
				switch (blankRunSubtraction.SubtractionMode)
				{
					case BlankRunSubtractionMode.None:
						NoiseSignalReader = Chromatogram.SignalReader;
						break;

					case BlankRunSubtractionMode.SubtractRecentInjection:
						var recentInjection = Chromatogram.Injection.GetRecentBlankRunInjection();
						NoiseSignalReader = GetSignalReader(recentInjection);
						break;

					case BlankRunSubtractionMode.Fixed:
						NoiseSignalReader = GetSignalReader(blankRunSubtraction.FixedInjection);
						break;
				}
				return 1;
			}
			else if (IdEquals("Fixed", baseline))
			{
				string datasetRef = arguments[1].StringValue;
				// A reference starting with chrom: is a URI to an injection, signal or
				// chromatogram and uses two arguments; anything else is a sequence path followed
				// by an injection number, three arguments.
				if (datasetRef.StartsWith("chrom:", StringComparison.Ordinal))
				{
					try
					{
						NoiseSignalReader = GetSignalReaderFromUri(new Uri(datasetRef));
					}
					catch
					{
						throw ReportUtilities.InvalidParameterValueException(datasetRef);
					}
					return 2;
				}
				else
				{
					var injectionNumber = (int)arguments[2].NumericValue;
					NoiseSignalReader = GetSignalReaderFromCm6Arguments(datasetRef, injectionNumber);
					return 3;
				}
			}

			throw ReportUtilities.InvalidParameterValueException(baseline);
		}

		private ISignalReader GetSignalReaderFromCm6Arguments(string sequencePath, int injectionNumber)
		{
			var injection = GetInjectionFromCm6Arguments(sequencePath, injectionNumber);
			return GetSignalReader(injection);
		}

		internal static IInjection GetInjectionFromCm6Arguments(string sequencePath, int injectionNumber)
		{
			ISequence sequence;
			try
			{
				string uri = "chrom://localhost" + sequencePath.Replace("\\\\", "/").Replace("\\", "/") + ".seq";
				sequence = ItemCache.GetItem<ISequence>(new Uri(uri));
			}
			catch (Exception)
			{
				throw ReportUtilities.InvalidParameterValueException(sequencePath);
			}

			// Injection numbers are 1-based; 0 or a number beyond the last injection is rejected.
			int index = injectionNumber - 1;

			var injection = index >= 0 && index < sequence.Injections.Count ? sequence.Injections[index] : null;

			if (injection == null)
				throw ReportUtilities.InvalidParameterValueException(injectionNumber);

			return injection;
		}

		private ISignalReader GetSignalReader(IInjection injection)
		{
			if (injection != null)
			{
				// The blank-run channel is matched to the current chromatogram by name; a missing
				// channel or one without chromatogram data yields null.
				injection.Signals.TryGetValue(Chromatogram.Name, out var signal);
				if (signal?.Chromatogram != null)
					return signal.Chromatogram.SignalReader;
			}

			return null;
		}

		private ISignalReader GetSignalReaderFromUri(Uri uri)
		{
			var dataItem = ItemCache.GetItem(uri);

			var injection = dataItem as IInjection;
			if (injection != null)
				return GetSignalReader(injection);

			// A signal contributes its chromatogram, a chromatogram is used directly, and any
			// other item yields null.
			var chromatogram = (dataItem as Mivotor.Chromeleon.Data.ISignal)?.Chromatogram ?? dataItem as IChromatogram;
			if (chromatogram != null)
				return chromatogram.SignalReader;

			return null;
		}

		private static bool IdEquals(string first, string second)
		{
			return string.Equals(first, second, StringComparison.InvariantCultureIgnoreCase);
		}

		#endregion

		#region Estimation Mode

		private int InitializeNoiseEstimationMode(IReportVariableArguments arguments, int argumentIndex)
		{
			// The mode argument is optional: only peak-to-peak or RMS consume it, and any other
			// value is left in place to be read as the noise method, with peak-to-peak as the
			// default mode.
			string mode = ReportUtilities.GetStringEnumArgument(arguments, argumentIndex, "default");

			if (IdEquals("peak-to-peak", mode))
			{
				Mode = SignalToNoiseMode.PeakToPeak;
				return argumentIndex + 1;
			}
			if (IdEquals("RMS", mode))
			{
				Mode = SignalToNoiseMode.RootOfMeanSquares;
				return argumentIndex + 1;
			}
			Mode = SignalToNoiseMode.PeakToPeak;
			return argumentIndex;
		}

		#endregion

		#region Noise Estimation

		private SignalToNoiseEstimation GetNoiseEstimation(IReportVariableArguments arguments, int argumentIndex)
		{
			if (argumentIndex >= arguments.Count)
			{
				if (this.Peak.Left50PercentPoint == null || this.Peak.Right50PercentPoint == null)
				{
					throw new InvalidOperationException(PeakVariableResources.ERR_CANT_COMPUTE_SN_NOISE_ESTIMATION);
				}
				// Without a method argument the window is 20 times the peak width at half height,
				// the distance between the two 50% points.
				return ComputeNoiseAroundPeak(20, this.Peak.Right50PercentPoint.Value.X - this.Peak.Left50PercentPoint.Value.X);
			}
			string method = ReportUtilities.GetStringEnumArgument(arguments[argumentIndex]);

			if (IdEquals("XTimes", method))
			{
				double factor = arguments[argumentIndex + 1].NumericValue;
				double width = arguments[argumentIndex + 2].NumericValue;
				return ComputeNoiseAroundPeak(factor, width);
			}
			else if (IdEquals("Fixed", method))
			{
				double windowStart = arguments[argumentIndex + 1].NumericValue;
				double windowEnd = arguments[argumentIndex + 2].NumericValue;
				return ComputeEstimationForTimeRange(windowStart, windowEnd);
			}
			else if (IdEquals("num-points-at-time", method))
			{
				double noiseTime = arguments[argumentIndex + 1].NumericValue;
				int numPoints = (int)arguments[argumentIndex + 2].NumericValue;
				return ComputeNoiseForTimeOffset(noiseTime, numPoints);
			}
			else if (IdEquals("min-noise-of-num-points", method))
			{
				int numPoints = (int)arguments[argumentIndex + 1].NumericValue;
				return ComputeMinimumNoiseForNumPoints(numPoints);
			}

			throw ReportUtilities.InvalidParameterValueException(method);
		}

		private SignalToNoiseEstimation ComputeMinimumNoiseForNumPoints(int numPoints)
		{
			// At least three points are needed per window.
			if (numPoints <= 2)
				throw ReportUtilities.InvalidParameterValueException(numPoints);

			// Slides a window of numPoints over the whole noise signal and keeps the one with the
			// lowest noise, the first on ties. Example: 10 points and numPoints 4 give lastIndex 6
			// and seven windows, 0–3 through 6–9.
			int lastIndex = NoiseSignalReader.Count - numPoints;
			if (lastIndex < 0)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NOT_ENOUGH_POINTS_FOR_NOISE);

			SignalToNoiseEstimation best = null;

			for (int i = 0; i <= lastIndex; i++)
			{
				var estimation = ComputeEstimationForIndexRange(i, i + numPoints - 1);
				if (best == null || estimation.Noise < best.Noise)
					best = estimation;
			}
			return best;
		}

		private SignalToNoiseEstimation ComputeNoiseForTimeOffset(double time, int numPoints)
		{
			// A non-negative count takes points from time onward; a negative count takes points
			// ending at time.
			if (numPoints >= 0)
			{
				if (time > NoiseSignalReader.TimeAxis.Max)
					throw new FormulaEvaluationException(PeakVariableResources.ERR_NOT_ENOUGH_POINTS_FOR_NOISE);

				int startIndex = NoiseSignalReader.IndexAtOrAfter(time);
				// Example: startIndex 40 and numPoints 5 give points 40 to 44.
				int lastIndex = startIndex + numPoints - 1;
				if (lastIndex >= NoiseSignalReader.Count)
					throw new FormulaEvaluationException(PeakVariableResources.ERR_NOT_ENOUGH_POINTS_FOR_NOISE);

				DataPoint startPoint = NoiseSignalReader[startIndex];
				double startTime = startPoint.X;

				DataPoint lastPoint = NoiseSignalReader[lastIndex];
				double lastTime = lastPoint.X;

				return ComputeEstimationForTimeRange(startTime, lastTime);
			}
			else
			{
				if (time < NoiseSignalReader.TimeAxis.Min)
					throw new FormulaEvaluationException(PeakVariableResources.ERR_NOT_ENOUGH_POINTS_FOR_NOISE);

				int endIndex = NoiseSignalReader.IndexAtOrBefore(time);
				// Example: endIndex 40 and numPoints -5 give startIndex 36, so points 36 to 40,
				// five in all.
				int startIndex = endIndex + numPoints + 1;
				if (startIndex < 0)
					throw new FormulaEvaluationException(PeakVariableResources.ERR_NOT_ENOUGH_POINTS_FOR_NOISE);

				DataPoint startPoint = NoiseSignalReader[startIndex];
				double startTime = startPoint.X;

				double lastTime = NoiseSignalReader[endIndex].X;

				return ComputeEstimationForTimeRange(startTime, lastTime);
			}
		}

		private SignalToNoiseEstimation ComputeNoiseAroundPeak(double factor, double width)
		{
			// width times factor is the wanted window length, while width itself is kept as the
			// minimum a baseline gap must exceed. Example: width 0.1 and factor 20 give 2.0.
			BaseWidth = width;
			var desiredWidth = width * factor;
			// On the peak's own signal, noise is taken from free baseline on both sides and the
			// noisier side is reported; a side with no window counts as noise 0, and if neither
			// side has one the result is null.
			if (Chromatogram.SignalReader == NoiseSignalReader)
			{
				var left = GetLeftNoise(desiredWidth);
				var right = GetRightNoise(desiredWidth);

				var leftNoise = left != null ? left.Noise : 0;
				var rightNoise = right != null ? right.Noise : 0;

				return leftNoise >= rightNoise ? left : right;
			}
			else
			{
				BaseWidth = width;
				// On another signal the window is centred on the apex time, e.g. apex 5.0 and
				// length 2.0 give 4.0 to 6.0.
				double startTime = Peak.ApexPoint.X - desiredWidth/2.0;
				double endTime = Peak.ApexPoint.X + desiredWidth/2.0;
				return ComputeEstimationForTimeRange(startTime, endTime);
			}
		}

		/// <summary>
		/// Moves the start of a left-side window past any inhibit range that ends inside it; if an
		/// inhibit range covers the window's end, next to the peak, the window becomes the empty
		/// range (1, -1). Example: (2, 5) with inhibit (1, 3) becomes (3, 5).
		/// </summary>
		private Range ClipByInhibitIntegrationRegionsOnTheLeft(Range initial)
		{
			var result = initial;

			foreach (var range in InhibitIntegrationRanges)
			{
				if (result.Contains(range.End))
					result = new Range(range.End, result.End);

				if (range.Contains(result.End))
				{
					// Negative width, so the caller's width check rejects it.
					result = new Range(1, -1);
					break;
				}
			}

			return result;
		}

		private SignalToNoiseEstimation GetLeftNoise(double width)
		{
			// Walks from the main peak, starting with that peak itself, towards earlier peaks and
			// takes the first gap before a peak that starts on a baseline node and is still wider
			// than BaseWidth after clipping.
			var peak = Chromatogram.GetMainPeak(Peak);
			Range? noiseRange = null;

			while (peak != null)
			{
				var previousPeak = Chromatogram.GetPreviousMainPeak(peak);

				if (peak.Is(PeakTypes.StartIsBaselineNode))
				{
					double startTime = previousPeak != null ? previousPeak.EndPoint.X : NoiseSignalReader.TimeAxis.Min;

					var range = new Range(startTime, peak.StartPoint.X);
					range = ClipByInhibitIntegrationRegionsOnTheLeft(range);

					// Keeps the part nearest the peak when the gap is longer than the wanted
					// length.
					if (range.Width > width)
						range = new Range(range.End - width, range.End);

					if (range.Width > BaseWidth)
					{
						noiseRange = range;
						break;
					}
				}

				peak = previousPeak;
			}

			return GetNoiseEstimation(noiseRange);
		}

		/// <summary>
		/// Mirror of the left-side clipping: the window's end is pulled back to the start of any
		/// inhibit range inside it, and an inhibit range covering its start empties it.
		/// </summary>
		private Range ClipByInhibitIntegrationRegionsOnTheRight(Range initial)
		{
			var result = initial;

			foreach (var range in InhibitIntegrationRanges)
			{
				if (result.Contains(range.Start))
					result = new Range(result.Start, range.Start);

				if (range.Contains(result.Start))
				{
					result = new Range(1, -1);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Same search as on the left, moving to later peaks and keeping the start of each gap,
		/// next to the peak.
		/// </summary>
		private SignalToNoiseEstimation GetRightNoise(double width)
		{
			var peak = Chromatogram.GetMainPeak(Peak);
			Range? noiseRange = null;

			while (peak != null)
			{
				var nextPeak = Chromatogram.GetNextMainPeak(peak);

				if (peak.Is(PeakTypes.EndIsBaselineNode))
				{
					double endTime = nextPeak != null ? nextPeak.StartPoint.X : NoiseSignalReader.TimeAxis.Max;

					var range = new Range(peak.EndPoint.X, endTime);
					range = ClipByInhibitIntegrationRegionsOnTheRight(range);

					if (range.Width > width)
						range = new Range(range.Start, range.Start + width);

					if (range.Width > BaseWidth)
					{
						noiseRange = range;
						break;
					}
				}

				peak = nextPeak;
			}

			return GetNoiseEstimation(noiseRange);
		}

		/// <summary>
		/// Returns null when no gap qualified.
		/// </summary>
		private SignalToNoiseEstimation GetNoiseEstimation(Range? noiseRange)
		{
			if (noiseRange != null)
				return ComputeEstimationForTimeRange(noiseRange.Value.Start, noiseRange.Value.End);
			return null;
		}

		private SignalToNoiseEstimation ComputeEstimationForTimeRange(double startTime, double endTime)
		{
			// Times are narrowed inward to points inside the window: the first point at or after
			// the start and the last at or before the end.
			int startIndex = NoiseSignalReader.IndexAtOrAfter(startTime);
			int endIndex = NoiseSignalReader.IndexAtOrBefore(endTime);
			return ComputeEstimationForIndexRange(startIndex, endIndex);
		}

		private SignalToNoiseEstimation ComputeEstimationForIndexRange(int startIndex, int endIndex)
		{
			switch (Mode)
			{
				case SignalToNoiseMode.PeakToPeak:
					return ComputePeakToPeakEstimationForIndexRange(startIndex, endIndex);

				case SignalToNoiseMode.RootOfMeanSquares:
					return ComputeRootOfMeanSquaresForIndexRange(startIndex, endIndex);

				default:
					throw new InvalidOperationException();
			}
		}

		private SignalToNoiseEstimation ComputePeakToPeakEstimationForIndexRange(int startIndex, int endIndex)
		{
			// Noise is half the peak-to-peak spread reported by the noise estimation; offset and
			// slope come from the same estimation.
			var estimation = NoiseEstimation.FromIndexRange(NoiseSignalReader, startIndex, endIndex, NoiseEstimationWeighting.Negligible);
			return new SignalToNoiseEstimation
			{
				NoiseStartTime = NoiseSignalReader[startIndex].X,
				NoiseEndTime = NoiseSignalReader[endIndex].X,
				NoiseNumPoints = estimation.Count,
				Signal = Peak.Height,
				Noise = estimation.Range / 2.0,
				Offset = estimation.Intercept,
				Slope = estimation.Slope,
			};
		}

		private SignalToNoiseEstimation ComputeRootOfMeanSquaresForIndexRange(int startIndex, int endIndex)
		{
			var estimation = NoiseEstimation.FromIndexRange(NoiseSignalReader, startIndex, endIndex, NoiseEstimationWeighting.Uniform);
			double sumOfSquares = 0;
			int count = 0;
			for (int i = startIndex; i <= endIndex; i++)
			{
				var point = NoiseSignalReader[i];
				var residual = point.Y - estimation.GetPrediction(point.X);
				sumOfSquares += residual * residual;
				count++;
			}
			// Dividing by count - 2 allows for the two parameters of the fitted line, and Math.Max
			// keeps the divisor at least 1. Example: 5 points with squared residuals summing to
			// 0.3 give sqrt(0.3 / 3) ≈ 0.32.
			var noise = Math.Sqrt(sumOfSquares / Math.Max(1, count - 2));
			return new SignalToNoiseEstimation
			{
				NoiseNumPoints = count,
				NoiseStartTime = NoiseSignalReader[startIndex].X,
				NoiseEndTime = NoiseSignalReader[endIndex].X,
				Noise = noise,
				Signal = Peak.Height,
				Offset = estimation.Intercept,
				Slope = estimation.Slope,
			};
		}

		#endregion

		/// <summary>
		/// Closed time interval; a Start greater than End serves as an empty range with negative
		/// width.
		/// </summary>
		private struct Range
		{
			public double Start { get; private set; }

			public double End { get; private set; }

			public double Width
			{
				get { return End - Start; }
			}

			public Range(double start, double end)
				: this()
			{
				Start = start;
				End = end;
			}

			/// <summary>
			/// Both ends are included.
			/// </summary>
			public bool Contains(double value)
			{
				return value >= Start && value <= End;
			}

			public override string ToString()
			{
				return string.Format("Range({0},{1})", Start, End);
			}
		}
	}
}
