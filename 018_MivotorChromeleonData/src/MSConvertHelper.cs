/*
 * Converts between the raw-file service's Cm types and this data layer's mass-spectrometry types,
 * in both directions. The ConvertOutput overloads turn service results (instrument and run header,
 * scans, status and tune logs) into MSFileHeader, Scan, ScanStatistics and log objects. The
 * ConvertInput overloads turn caller parameters (signal extraction settings, mass ranges, trace
 * types, mass options, scan extraction options) into service arguments. Tolerance unit, tolerance
 * mode and trace type codes outside the known set raise RawDataException on output, and unmatched
 * enum values raise ArgumentOutOfRangeException on input. A scan's statistics are converted before
 * its segmented and centroid parts, which read the scan number from those statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.DataItems;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Common.DataTypes;

// ReSharper disable PossibleMultipleEnumeration

namespace Mivotor.Chromeleon.Data
{
	internal static class MSConvertHelper
	{
		/// <summary>
		/// Sample user text is copied whenever sample information is given, even if instrument
		/// information is null.
		/// </summary>
		public static MSFileHeader ConvertOutput(InstrumentInformation instrumentInformation, CmSampleInformation sampleInformation)
		{
			var header = new MSFileHeader();
			if (sampleInformation != null) header.UserText = sampleInformation.UserText;
			// With no instrument information, the header carries only the user text, if any, and
			// every other field keeps its default.
			if (instrumentInformation == null) return header;

			var runHeader = instrumentInformation.RunHeader;
			header.EndTime = runHeader.EndTime;
			header.ExpectedRuntime = runHeader.ExpectedRuntime;
			header.FirstSpectrum = runHeader.FirstSpectrum;
			header.HighMass = runHeader.HighMass;
			header.LastSpectrum = runHeader.LastSpectrum;
			header.LowMass = runHeader.LowMass;
			header.MassResolution = runHeader.MassResolution;
			header.MaxIntegratedIntensity = runHeader.MaxIntegratedIntensity;
			header.MaxIntensity = runHeader.MaxIntensity;
			header.StartTime = runHeader.StartTime;
			header.ToleranceUnit = ConvertOutputToleranceUnits(runHeader.ToleranceUnit);

			var instrumentData = instrumentInformation.InstrumentData;
			// ToArray and ToList build new collections, so the header holds its own array and list
			// rather than the service objects' sequences.
			header.ChannelLabels = instrumentData.ChannelLabels.ToArray();
			header.HardwareVersion = instrumentData.HardwareVersion;
			header.Model = instrumentData.Model;
			header.Name = instrumentData.Name;
			header.SerialNumber = instrumentData.SerialNumber;
			header.SoftwareVersion = instrumentData.SoftwareVersion;

			header.AutoFilters = instrumentInformation.AutoFilters;
			header.RetentionTimes = instrumentInformation.RetentionTimes.ToList();
			header.IsMCA = instrumentInformation.IsMCA;
			header.MSDeviceIdentification = instrumentInformation.Identification;

			return header;
		}

		/// <summary>
		/// Maps the service's CmToleranceUnit constants; any other code throws, with the code
		/// placed in the message.
		/// </summary>
		private static MSToleranceUnits ConvertOutputToleranceUnits(int wcfToleranceUnits)
		{
			switch (wcfToleranceUnits)
			{
				case CmToleranceUnit.AMU:
					return MSToleranceUnits.AMU;
				case CmToleranceUnit.PPM:
					return MSToleranceUnits.PPM;
				case CmToleranceUnit.MMU:
					return MSToleranceUnits.MMU;
				default:
					throw new RawDataException(string.Format(ErrorMessages.MS_UnsupportedToleranceUnits, wcfToleranceUnits));
			}
		}

		/// <summary>
		/// A null array gives null; otherwise each mass range becomes a Range with the same Low and
		/// High, in the same order.
		/// </summary>
		private static Range[] ConvertOutput(CmMassRange[] massRanges)
		{
			if (massRanges == null) return null;

			var ranges = new Range[massRanges.Length];
			for (var i = 0; i < massRanges.Length; i++)
			{
				ranges[i] = new Range(massRanges[i].Low, massRanges[i].High);
			}
			return ranges;
		}

		public static List<IMassSpectrum> ConvertOutput(IEnumerable<CmScan> scans)
		{
			// ToList converts every scan immediately, so a failing scan throws here rather than
			// when the list is later read.
			return scans.Select(cmScan => new MSScanWrapper(ConvertOutput(cmScan))).Cast<IMassSpectrum>().ToList();
		}

		public static Scan ConvertOutput(CmScan wcfScan)
		{
			var scan = new Scan();
			// Must run first: a null statistics object throws here, before the segmented and
			// centroid conversions read its ScanNumber.
			scan.ScanStatistics = ConvertOutput(wcfScan.ScanStatistics);
			scan.SegmentedScan = ConvertOutput(wcfScan.SegmentedScan, wcfScan.ScanStatistics);
			scan.CentroidScan = ConvertOutput(wcfScan.CentroidStream, wcfScan.ScanStatistics);
			// The scan type is read from the converted statistics, not from the service scan.
			scan.ScanType = scan.ScanStatistics.ScanType;
			// Tolerance mode uses fixed numeric codes 0 to 3, unlike tolerance units, which use
			// CmToleranceUnit constants.
			scan.ToleranceUnit = ConvertOutputToleranceMode(wcfScan.ToleranceMode);
			scan.MassResolution = wcfScan.MassResolution;
			return scan;
		}

		public static ScanStatistics ConvertOutput(CmScanStatistics wcfStatistics)
		{
			if (wcfStatistics == null) throw new RawDataException(ErrorMessages.MS_InvalidResultFromServer);

			return new ScanStatistics
			{
				BasePeakIntensity = wcfStatistics.BasePeakIntensity,
				BasePeakMass = wcfStatistics.BasePeakMass,
				HighMass = wcfStatistics.HighMass,
				IsCentroidScan = wcfStatistics.IsCentroidScan,
				LongWavelength = wcfStatistics.LongWavelength,
				LowMass = wcfStatistics.LowMass,
				NumberOfChannels = wcfStatistics.NumberOfChannels,
				PacketCount = wcfStatistics.PacketCount,
				PacketType = wcfStatistics.PacketType,
				ScanEventNumber = wcfStatistics.ScanEventNumber,
				ScanNumber = wcfStatistics.ScanNumber,
				ScanType = wcfStatistics.ScanType,
				SegmentNumber = wcfStatistics.SegmentNumber,
				ShortWavelength = wcfStatistics.ShortWavelength,
				StartTime = wcfStatistics.StartTime,
				TIC = wcfStatistics.TIC
			};
		}

		private static SegmentedScan ConvertOutput(CmSegmentedScan wcfSegmentedScan, CmScanStatistics statistics)
		{
			var scan = new SegmentedScan();
			// A missing segmented scan yields an empty SegmentedScan rather than null, so callers
			// need not null-check it.
			if (wcfSegmentedScan == null) return scan;

			scan.Intensities = wcfSegmentedScan.Intensities;
			scan.Flags = ConvertOutputPeakOptions(wcfSegmentedScan.PeakOptionFlags);
			scan.Positions = wcfSegmentedScan.Positions;
			scan.Ranges = ConvertOutput(wcfSegmentedScan.Ranges);
			scan.SegmentSizes = wcfSegmentedScan.SegmentSizes;
			// statistics is non-null here when called from the CmScan conversion, because the
			// statistics conversion above throws on null.
			scan.ScanNumber = statistics.ScanNumber;
			return scan;
		}

		private static CentroidStream ConvertOutput(CmCentroidStream wcfCentroidStream, CmScanStatistics statistics)
		{
			var stream = new CentroidStream();
			// As with segmented scans, a missing centroid stream gives an empty CentroidStream.
			if (wcfCentroidStream == null) return stream;

			stream.Baselines = wcfCentroidStream.BaseLines;
			stream.Charges = wcfCentroidStream.Charges;
			stream.Flags = ConvertOutputPeakOptions(wcfCentroidStream.PeakOptionFlags);
			stream.Intensities = wcfCentroidStream.Intensities;
			stream.Length = wcfCentroidStream.Length;
			stream.Masses = wcfCentroidStream.Masses;
			stream.Noises = wcfCentroidStream.Noises;
			stream.Resolutions = wcfCentroidStream.Resolutions;
			stream.Coefficients = wcfCentroidStream.CalibrationCoefficients;
			stream.ScanNumber = statistics.ScanNumber;
			return stream;
		}

		private static PeakOptions[] ConvertOutputPeakOptions(int[] wcfPeakOptions)
		{
			// Null flags give null; otherwise each int is converted separately, keeping its
			// position.
			if (wcfPeakOptions == null) return null;
			var options = new PeakOptions[wcfPeakOptions.Length];
			for (var i = 0; i < wcfPeakOptions.Length; i++)
			{
				options[i] = ConvertOutputPeakOption(wcfPeakOptions[i]);
			}
			return options;
		}

		private static PeakOptions ConvertOutputPeakOption(int wcfPeakOption)
		{
			// A plain cast with no range check: an int that matches no named PeakOptions member
			// keeps its numeric value.
			return (PeakOptions)wcfPeakOption;
		}

		private static ToleranceMode ConvertOutputToleranceMode(int wcfToleranceMode)
		{
			// For example, 2 gives Mmu, while 4 or -1 throws RawDataException.
			switch (wcfToleranceMode)
			{
				case 0:
					return ToleranceMode.None;
				case 1:
					return ToleranceMode.Amu;
				case 2:
					return ToleranceMode.Mmu;
				case 3:
					return ToleranceMode.Ppm;
				default:
					throw new RawDataException(string.Format(ErrorMessages.MS_UnsupportedToleranceMode, wcfToleranceMode));
			}
		}

		public static MSTraceType ConvertOutputTraceType(int wcfTraceType)
		{
			switch (wcfTraceType)
			{
				// The service's Single trace corresponds to Fragment here; ConvertInput below
				// performs the reverse mapping.
				case CmTraceType.BasePeak:
					return MSTraceType.BasePeak;
				case CmTraceType.TotalIon:
					return MSTraceType.TotalIon;
				case CmTraceType.Single:
					return MSTraceType.Fragment;
				case CmTraceType.MultiMass:
					return MSTraceType.MultiMass;
				default:
					throw new RawDataException(string.Format(ErrorMessages.MS_UnsupportedTraceType, wcfTraceType));
			}
		}

		/// <summary>
		/// Log entries are passed through as given; only the header items are converted.
		/// </summary>
		public static IStatusLog ConvertOutput(CmHeaderItem[] headerItems, StatusLogEntry[] entries)
		{
			return new MSStatusLog
			{
				HeaderItems = ConvertOutput(headerItems),
				Entries = entries
			};
		}

		private static IMSLogHeaderItem[] ConvertOutput(CmHeaderItem[] headers)
		{
			// A null array gives null, and a null element gives a null element at the same index.
			if (headers == null) return null;
			var messageHeaders = new IMSLogHeaderItem[headers.Length];
			for (int i = 0; i < headers.Length; i++)
			{
				 messageHeaders[i] = ConvertOutput(headers[i]);
			}
			return messageHeaders;
		}

		private static IMSLogHeaderItem ConvertOutput(CmHeaderItem wcfHeaderItem)
		{
			if (wcfHeaderItem == null) return null;
			// Only the label is carried into the header item.
			return new MSHeaderItem
			{
				Label = wcfHeaderItem.Label
			};
		}

		/// <summary>
		/// Same shape as the status log conversion, with tune entries passed through unchanged.
		/// </summary>
		public static ITuneData ConvertOutput(CmHeaderItem[] headers, TuneLogEntry[] entries)
		{
			return new MSTuneData
			{
				HeaderItems = ConvertOutput(headers),
				Entries = entries
			};
		}

		public static SignalSettings ConvertInput(IMSSignalExtractionParameters parameters)
		{
			// When parameters is not the concrete MSSignalExtractionParameters type, msParameters
			// is null and AlgorithmVersion falls back to 0.
			var msParameters = parameters as MSSignalExtractionParameters;
			// An unmatched trace type throws ArgumentOutOfRangeException from the trace-type
			// ConvertInput before any settings are built.
			var settings = new SignalSettings(ConvertInput(parameters.TraceType), parameters.StartTime, parameters.EndTime)
			{
				AutoFilter = parameters.AutoFilter,
				FragmentMass = parameters.FragmentMass,
				IncludeReference = parameters.IncludeReference,
				MassRanges = ConvertInput(parameters.MassRanges),
				AlgorithmVersion = msParameters?.ExtractAlgorithmVersion ?? 0,
			};
			return settings;
		}

		public static CmMassRange[] ConvertInput(IEnumerable<IMassRange> massRanges)
		{
			if (massRanges == null) return null;
			// The sequence is enumerated twice, once by Count() and once by foreach, so it must
			// yield the same items both times.
			var ranges = new CmMassRange[massRanges.Count()];
			var i = 0;
			foreach (var massRange in massRanges)
			{
				// Null entries stay null at their index; for example, [r1, null] becomes
				// [CmMassRange(r1.Low, r1.High), null].
				if (massRange == null)
				{
					ranges[i] = null;
				}
				else
				{
					ranges[i] = new CmMassRange(massRange.Low, massRange.High);
				}
				i++;
			} 
			return ranges;
		}

		public static int ConvertInput(MSTraceType traceType)
		{
			switch (traceType)
			{
				case MSTraceType.BasePeak:
					return CmTraceType.BasePeak;
				case MSTraceType.TotalIon:
					return CmTraceType.TotalIon;
				case MSTraceType.Fragment:
					return CmTraceType.Single;
				case MSTraceType.MultiMass:
					return CmTraceType.MultiMass;
				default:
					// Reached for any MSTraceType value not among the four mapped members.
					throw new ArgumentOutOfRangeException(nameof(traceType));
			}
		}

		internal static CmMassOptions ConvertInput(MassOptions massOptions)
		{
			// ToleranceUnits passes the enum's numeric value straight through, unlike the output
			// side, which switches over CmToleranceUnit constants.
			return new CmMassOptions
			{
				Precision = massOptions.Precision,
				Tolerance = massOptions.Tolerance,
				ToleranceUnits = (int)massOptions.ToleranceUnits,
			};
		}

		public static Common.RawFileService.ExtractScanOptions ConvertInput(Interfaces.ExtractScanOptions option)
		{
			switch (option)
			{
				// None on the interface side maps to Default on the service side; the other two
				// values map by name.
				case Interfaces.ExtractScanOptions.None:
					return Common.RawFileService.ExtractScanOptions.Default;
				case Interfaces.ExtractScanOptions.FillScans:
					return Common.RawFileService.ExtractScanOptions.Fill;
				case Interfaces.ExtractScanOptions.MergeScans:
					return Common.RawFileService.ExtractScanOptions.Merge;
				default:
					throw new ArgumentOutOfRangeException(nameof(option));
			}
		}
	}
}
