/*
 * Runs an external ICIS or Genesis integrator over a chromatogram and stores the peaks it returns
 * in the model. The constructor that runs picks the integrator from the settings interface it
 * receives and converts each setting to the integer, double or enum form the integrator takes.
 * DetectPeaks builds the integrator's signal from the model's reader, runs detection and passes
 * the result to WritePeaksToModel. WritePeaksToModel keeps only finite, non-empty peaks inside the
 * chromatogram's time range and adds a matching baseline for each. Inflection points are left to
 * the classic detector.
 */
using System;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

using log4net;

using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.PeakDetect;
using CommonCorePeak = BrimerelFisher.CommonCore.PeakDetect.Peak;
using IcisNoiseType = BrimerelFisher.CommonCore.PeakDetect.IcisNoiseType;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.BrimerelFisherCommonCore
{
	/// <summary>
	/// Adapter that runs a BrimerelFisher CommonCore integrator (ICIS or Genesis) and writes its
	/// peaks and baselines into the chromatogram model.
	/// </summary>
	internal class PeakDetector : ChromatogramModelBuilder
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(PeakDetector));

		/// <summary>
		/// Set once by whichever constructor ran; every DetectPeaks call reuses it.
		/// </summary>
		private readonly Integrator m_Integrator;

		public PeakDetector(IIcisDetection source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			var settings = new IcisSettings
			{
				AreaNoiseFactor = ToInt(source.AreaNoiseFactor),
				AreaScanWindow = ToInt(source.AreaScanWindow),
				AreaTailExtension = ToInt(source.AreaTailExtension),
				BaselineWindow = ToInt(source.BaselineWindow),
				CalculateNoiseAsRms = source.CalculateNoiseAsRms,
				ConstrainPeakWidth = source.ConstrainPeakWidth,
				MinimumPeakWidth = ToInt(source.MinimumPeakWidth),
				MultipletResolution = ToInt(source.MultipletResolution),
				NoiseMethod = ToBrimerelFisher(source.NoiseMethod),
				PeakHeightPercentage = ToDouble(source.PeakHeight),
				PeakNoiseFactor = ToInt(source.PeakNoiseFactor),
				TailingFactor = ToDouble(source.TailingFactor),
			};

			m_Integrator = new ICIS(settings);
		}

		public PeakDetector(IGenesisDetection source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			var settings = new GenesisSettings
			{
				BaselineNoiseRejectionFactor = ToDouble(source.BaselineNoiseRejectionFactor),
				BaselineNoiseTolerance = ToDouble(source.BaselineNoiseTolerance),
				CalculateNoiseAsRms = source.CalculateNoiseAsRms,
				ConstrainPeak = source.ConstrainPeak,
				ExpectedPeakWidth = ToDouble(source.ExpectedPeakWidth),
				MinScansInBaseline = ToInt(source.MinScansInBaseline),
				PeakHeightPercent = ToDouble(source.PeakHeight),
				PeakSignalToNoiseRatioCutoff = ToDouble(source.PeakSignalToNoiseRatioCutoff),
				RisePercent = ToDouble(source.RisePercent),
				SignalToNoiseThreshold = ToDouble(source.SignalToNoiseThreshold),
				TailingFactor = ToDouble(source.TailingFactor),
				ValleyDepth = ToDouble(source.ValleyDepth),
				ValleyDetection = source.ValleyDetection,
			};

			m_Integrator = new Genesis(settings);
		}

		/// <summary>
		/// Maps Incos to Standard and Repetitive to Symmetric. Any other value throws a
		/// not-supported exception instead of falling back to a default.
		/// </summary>
		private static IcisNoiseType ToBrimerelFisher(Chromeleon.Data.IcisNoiseType noiseType)
		{
			switch (noiseType)
			{
				case Chromeleon.Data.IcisNoiseType.Incos:
				{
					return IcisNoiseType.Standard;
				}

				case Chromeleon.Data.IcisNoiseType.Repetitive:
				{
					return IcisNoiseType.Symmetric;
				}

				default:
				{
					throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(noiseType);
				}
			}
		}

		/// <summary>
		/// Reads the wrapped number through both Value levels and casts it to double; ToInt below
		/// does the same cast to int.
		/// </summary>
		private static double ToDouble(Chromeleon.Common.DataTypes.INumericValue value)
		{
			return (double)value.Value.Value;
		}

		private static int ToInt(Chromeleon.Common.DataTypes.INumericValue value)
		{
			return (int)value.Value.Value;
		}

		protected override void DetectPeaks(ChromatogramModel model)
		{
			var chromatogramSignalReader = model.ChromatogramSignalReader;

			var signal = CreateSignal(model);

			var peaks = m_Integrator.DetectPeaks(signal);

			WritePeaksToModel(peaks, model);
		}

		/// <summary>
		/// Each accepted source peak adds exactly one peak and one baseline, so the two model lists
		/// grow in step. Peaks starting before the time axis minimum or ending after its maximum
		/// are logged and dropped. A null collection adds nothing, but the list is still marked
		/// valid. A non-finite time or height throws from AssureFinite mid-loop and leaves the
		/// peaks already added in the model.
		/// </summary>
		private static void WritePeaksToModel(ItemCollection<CommonCorePeak> peaks, ChromatogramModel model)
		{
			var chromatogramTimeAxis = model.SignalReader.TimeAxis;
			var chromatogramMin = chromatogramTimeAxis.Min;
			var chromatogramMax = chromatogramTimeAxis.Max;

			if (peaks != null)
			{
				foreach (var sourcePeak in peaks)
				{
					var peakStart = sourcePeak.Left;
					var peakStartTime = AssureFinite(peakStart.RetentionTime);
					var peakEndTime = AssureFinite(sourcePeak.Right.RetentionTime);

					if (!Accuracy.LessOrEqual(chromatogramMin, peakStartTime)
						|| !Accuracy.LessOrEqual(peakEndTime, chromatogramMax))
					{
						var message = string.Format("removing peak outside of the chromatogram time range {0} - {1}",
							peakStartTime, peakEndTime);
						Log.Warn(message);
						continue;
					}

					// A peak whose end is not after its start is dropped; for example, a peak from
					// 2.50 to 2.50 min is removed here as empty.
					if (Accuracy.LessOrEqual(peakEndTime, peakStartTime))
					{
						var message = string.Format("removing empty peak returned from BrimerelFisher.CommonCore detector at {0}", peakStartTime);
						Log.Warn(message);
						continue;
					}

					model.Peaks.Add(CreatePeak(sourcePeak));
					model.Baselines.Add(CreateBaseline(sourcePeak));
				}
			}

			model.PeakListIsValid = true;
		}

		/// <summary>
		/// NaN or an infinity is logged and turned into a VerificationFailedException, so one bad
		/// value stops the whole write instead of producing a peak at an invalid position.
		/// </summary>
		private static double AssureFinite(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				var message = string.Format(Resources.ErrorInvalidNumericValue, value);
				Log.Warn(message);
				throw new VerificationFailedException(message);
			}

			return value;
		}

		private static IBaseline CreateBaseline(CommonCorePeak sourcePeak)
		{
			var left = ToBaselinePoint(sourcePeak.Left);
			var right = ToBaselinePoint(sourcePeak.Right);

			var result = new Baseline(left, right);

			return result;
		}

		/// <summary>
		/// Baseline points use only the baseline height at the peak's delimiter, giving a straight
		/// baseline from the left to the right delimiter.
		/// </summary>
		private static DataPoint ToBaselinePoint(PeakPoint pt)
		{
			return new DataPoint(AssureFinite(pt.RetentionTime), AssureFinite(pt.BaselineHeight));
		}

		private static IPeak CreatePeak(CommonCorePeak sourcePeak)
		{
			var result = new Peak
			{
				StartPoint = ToPeakPoint(sourcePeak.Left),
				EndPoint = ToPeakPoint(sourcePeak.Right),
			};

			return result;
		}

		/// <summary>
		/// Delimiter Y is the absolute signal level. With a baseline height of 2.0 and a height
		/// above baseline of 5.0, the peak point is at 7.0, while the baseline point at the same
		/// time is at 2.0.
		/// </summary>
		private static DataPoint ToPeakPoint(PeakPoint pt)
		{
			return new DataPoint(AssureFinite(pt.RetentionTime), AssureFinite(pt.HeightAboveBaseline) + AssureFinite(pt.BaselineHeight));
		}

		/// <summary>
		/// MS readers pass their times, intensities and scan numbers straight through. Any other
		/// reader is copied point by point into new X and Y arrays and passes no scan numbers.
		/// </summary>
		private static BrimerelFisher.CommonCore.Data.Business.Signal CreateSignal(ChromatogramModel model)
		{
			var sourceReader = model.SignalReader;

			var sourceReaderMS = sourceReader as MSSignalReader;

			if (sourceReaderMS != null)
			{
				var chromatogramSignal = new ChromatogramSignal
				{
					SignalTimes = sourceReaderMS.Times,
					SignalIntensities = sourceReaderMS.Intensities,
					SignalScans = sourceReaderMS.ScanNumbers,
				};

				return BrimerelFisher.CommonCore.Data.Business.Signal.FromChromatogramSignal(chromatogramSignal);
			}
			else
			{
				var count = sourceReader.Count;

				var signalTimes = new double[count];
				var signalIntensities = new double[count];

				for (var index = 0; index < count; index++)
				{
					var dataPoint = sourceReader[index];

					signalTimes[index] = dataPoint.X;
					signalIntensities[index] = dataPoint.Y;
				}

				var chromatogramSignal = new ChromatogramSignal
				{
					SignalTimes = signalTimes,
					SignalIntensities = signalIntensities,
					SignalScans = null,
				};

				return BrimerelFisher.CommonCore.Data.Business.Signal.FromChromatogramSignal(chromatogramSignal);
			}
		}

		/// <summary>
		/// Skipped when the model has no chromatogram. Otherwise the classic detector's
		/// implementation computes the inflection points using the Classic72 algorithm version.
		/// </summary>
		protected override void ComputeInflectionPoints(ChromatogramModel model)
		{
			if (model.Chromatogram != null)
			{
				ClassicCM6.PeakDetectorClassic.ComputeInflectionPointsImplementation(model,
					AlgorithmVersion.GetClassicVersion(KnownAlgorithmVersions.Classic72));
			}
		}
	}
}
