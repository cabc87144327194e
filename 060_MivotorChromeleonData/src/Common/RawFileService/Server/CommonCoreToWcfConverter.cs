/*
 * Converts objects from the common core raw-file library into the service's Cm* and MSSignal
 * types. Overloads of ConvertOutput are picked by parameter type, and several are extension
 * methods. Enums become their underlying integer, and arrays are converted element by element.
 * Composite results such as CmScan are built by calling the smaller overloads for statistics,
 * segmented scan, centroid stream and tolerance. Most overloads return null for null input, but
 * the run header, chromatogram and scan statistics overloads read members without a check. The
 * class holds no state.
 */
using System;
using System.Linq;

using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Common.RawFileService.Server
{
    public static class CommonCoreToWcfConverter
    {
        /// <summary>
        /// Converts a common core ToleranceUnits enum to the enum used by CmMassOptions.
        /// </summary>
        /// <param name="brimerelUnits">The common core value.</param>
        /// <returns>The CmLCTolerance value corresponding to brimerelUnits.</returns>
        public static int ConvertOutput(BrimerelFisher.CommonCore.Data.ToleranceUnits brimerelUnits)
        {
            // The cast keeps the enum's underlying number unchanged and does no range check, so a
            // value with no named member passes through as its raw integer. The receiving enum
            // must use the same numbering.
            return (int)brimerelUnits;
        }
        /// <summary>
        /// Converts a common core chromatogram data object to an array of MSSignal.
        /// </summary>
        /// <param name="chromatogramData">The common core chromatogram data.</param>
        /// <returns>The MSSignal array corresponding to chromatogramData.</returns>
        public static MSSignal[] ConvertOutput(BrimerelFisher.CommonCore.Data.Interfaces.IChromatogramData chromatogramData)
        {
            // One MSSignal is made per trace index, from the i-th entries of PositionsArray,
            // ScanNumbersArray and IntensitiesArray. For example, Length 2 yields two signals, and
            // signal 1 takes entry 1 of each of the three arrays. Each array must hold at least
            // Length entries or indexing throws. A null chromatogramData throws on the Length
            // read.
            var signalArray = new MSSignal[chromatogramData.Length];
            for (int i = 0; i < chromatogramData.Length; ++i)
            {
                // Array elements start as null, so each slot needs its own instance before its
                // properties are set.
                signalArray[i] = new MSSignal();
                signalArray[i].Times = chromatogramData.PositionsArray[i];
                signalArray[i].ScanNumbers = chromatogramData.ScanNumbersArray[i];
                signalArray[i].Intensities = chromatogramData.IntensitiesArray[i];
            }

            return signalArray;
        }

        /// <summary>
        /// Converts a common core peak option list to an int array.
        /// </summary>
        /// <param name="flags">The common core value.</param>
        /// <returns>The int array corresponding 
        /// to flags.</returns>
        public static int[] ConvertOutput(BrimerelFisher.CommonCore.Data.PeakOptions[] flags)
        {
            // Null input yields null rather than an empty array, and an empty input yields an
            // empty result.
            if (flags == null)
            {
                return null;
            }

            var result = new int[flags.Length];
            for (int i = 0; i < flags.Length; ++i)
            {
                // Order is kept: result[i] is the numeric value of flags[i], so two flags give two
                // ints in the same positions.
                result[i] = (int)flags[i];
            }

            return result;
        }

        /// <summary>
        /// Converts common core ranges to CmMassRanges.
        /// </summary>
        /// <param name="brimerelRanges">The common core value.</param>
        /// <returns>The CmMassRange array corresponding to brimerelRanges.</returns>
        public static CmMassRange[] ConvertOutput(BrimerelFisher.CommonCore.Data.Business.Range[] brimerelRanges)
        {
            // Same rule as the flag overload: null gives null, empty gives an empty array.
            if (brimerelRanges == null)
            {
                return null;
            }

            var ranges = new CmMassRange[brimerelRanges.Length];
            for (int i = 0; i < brimerelRanges.Length; ++i)
            {
                // Only Low and High are carried over. An element of brimerelRanges that is null
                // throws here.
                ranges[i] = new CmMassRange(brimerelRanges[i].Low, brimerelRanges[i].High);
            }
            return ranges;
        }

        /// <summary>
        /// Converts a common core RunHeader into a CmRunHeader
        /// </summary>
        /// <param name="brimerelHeader">The common core header</param>
        /// <returns>the CmRunHeader for brimerelHeader</returns>
        public static CmRunHeader ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.RunHeader brimerelHeader)
        {
            // No null check is made, so a null header throws when its members are read. The
            // ToleranceUnit conversion is resolved by the compiler from that property's type, and
            // it yields a plain integer.
            return new CmRunHeader
            {
                EndTime = brimerelHeader.EndTime,
                ExpectedRuntime = brimerelHeader.ExpectedRuntime,
                FirstSpectrum = brimerelHeader.FirstSpectrum,
                HighMass = brimerelHeader.HighMass,
                LastSpectrum = brimerelHeader.LastSpectrum,
                LowMass = brimerelHeader.LowMass,
                MassResolution = brimerelHeader.MassResolution,
                MaxIntegratedIntensity = brimerelHeader.MaxIntegratedIntensity,
                MaxIntensity = brimerelHeader.MaxIntensity,
                StartTime = brimerelHeader.StartTime,
                ToleranceUnit = ConvertOutput(brimerelHeader.ToleranceUnit)
            };
        }

        /// <summary>
        /// Converts a common core device to an int
        /// </summary>
        /// <param name="device">The common core device</param>
        /// <returns>The corresponding int</returns>
        public static int ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.Device device)
        {
            // The resulting int is what ConvertDeviceType in WcfToCommonCoreConverter maps back to
            // a Device. That method accepts only the six members it lists and throws
            // RawDataException for any other value.
            return (int)device;
        }

        /// <summary>
        /// Converts a Brimerel InstrumentData into CmInstrumentData
        /// </summary>
        /// <param name="brimerelInstrumentData">The Brimerel data</param>
        /// <returns>the CmInstrumentData for brimerelInstrumentData</returns>
        public static CmInstrumentData ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.InstrumentData brimerelInstrumentData)
        {
            if (brimerelInstrumentData == null)
            {
                return null;
            }
            var instrumentData = new CmInstrumentData();
            // Each of the five string fields has null replaced by an empty string, so the result
            // never carries a null for them.
            instrumentData.Name = brimerelInstrumentData.Name ?? string.Empty;
            // When ChannelLabels is null the target property is not assigned. Otherwise ToList
            // builds a new list from the sequence.
            if (brimerelInstrumentData.ChannelLabels != null)
            {
                instrumentData.ChannelLabels = brimerelInstrumentData.ChannelLabels.ToList();
            }
            instrumentData.HardwareVersion = brimerelInstrumentData.HardwareVersion ?? string.Empty;
            instrumentData.Model = brimerelInstrumentData.Model ?? string.Empty;
            instrumentData.SerialNumber = brimerelInstrumentData.SerialNumber ?? string.Empty;
            instrumentData.SoftwareVersion = brimerelInstrumentData.SoftwareVersion ?? string.Empty;
            // Resolved to the DataUnits overload, which returns the enum's underlying integer.
            instrumentData.Units = ConvertOutput(brimerelInstrumentData.Units);

            return instrumentData;
        }

        /// <summary>
        /// Converts Brimerel's DataUnits int
        /// </summary>
        /// <param name="units">Brimerel's DataUnits</param>
        /// <returns>The corresponding CmDataUnits</returns>
        public static int ConvertOutput(BrimerelFisher.CommonCore.Data.Business.DataUnits units)
        {
            return (int)units;
        }

        /// <summary>
        /// Converts an array of Brimerel HeaderItems into CmHeaderItem's
        /// </summary>
        /// <param name="brimerelHeaderItems">The Brimerel HeaderItems</param>
        /// <returns>The corresponding CmHeaderItem array</returns>
        public static CmHeaderItem[] ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.HeaderItem[] brimerelHeaderItems)
        {
            if (brimerelHeaderItems == null)
            {
                return null;
            }
            // The output has the same length and indices as the input. A null element leaves its
            // slot null, so [a, null, b] becomes [converted a, null, converted b].
            var headerItems = new CmHeaderItem[brimerelHeaderItems.Length];
            for (int i = 0; i < brimerelHeaderItems.Length; i++)
            {
                var brimerelHeaderItem = brimerelHeaderItems[i];
                if (brimerelHeaderItem != null)
                {
                    var headerItem = new CmHeaderItem();
                    // Resolved to the private GenericDataTypes overload below.
                    headerItem.DataType = ConvertOutput(brimerelHeaderItem.DataType);
                    headerItem.IsScientificNotation = brimerelHeaderItem.IsScientificNotation;
                    headerItem.Label = brimerelHeaderItem.Label;
                    headerItem.StringLengthOrPrecision = brimerelHeaderItem.StringLengthOrPrecision;

                    headerItems[i] = headerItem;
                }
            }

            return headerItems;
        }

        /// <summary>
        /// Private helper used only by the header item conversion.
        /// </summary>
        private static int ConvertOutput(BrimerelFisher.CommonCore.Data.Business.GenericDataTypes dataType)
        {
            return (int)dataType;
        }

        public static TuneLogEntry ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.TuneDataValues brimerelTuneData)
        {
            // Null gives null, otherwise the Values member is assigned to the new entry as it is.
            if (brimerelTuneData == null)
            {
                return null;
            }
            return new TuneLogEntry() { Values = brimerelTuneData.Values };
        }

        public static StatusLogEntry ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.StatusLogValues brimerelLogEntry)
        {
            // Null gives null, otherwise RetentionTime and Values are carried over unchanged.
            if (brimerelLogEntry == null) 
            {
                return null;        
            }
            return new StatusLogEntry() 
            { 
                RetentionTime = brimerelLogEntry.RetentionTime, 
                Values = brimerelLogEntry.Values 
            };
        }

        /// <summary>
        /// Not an extension method, unlike the neighbouring log and header overloads.
        /// </summary>
        public static CmScan ConvertOutput(BrimerelFisher.CommonCore.Data.Business.Scan brimerelScan)
        {
            if (brimerelScan==null)
            {
                return null;
            }
            // The segmented scan and centroid conversions each return null for a null part, so a
            // scan lacking one still converts. ScanStatistics is converted without a null check,
            // so a null value there throws. ToleranceMode is filled from ToleranceUnit through
            // whichever enum overload matches that property's type.
            return new CmScan()
            {
                ScanStatistics = ConvertOutput(brimerelScan.ScanStatistics),
                SegmentedScan = ConvertOutput(brimerelScan.SegmentedScan),
                CentroidStream= ConvertOutput(brimerelScan.CentroidScan),
                MassResolution = brimerelScan.MassResolution,
                ToleranceMode = ConvertOutput(brimerelScan.ToleranceUnit)
            };
        }

        private static CmSegmentedScan ConvertOutput(BrimerelFisher.CommonCore.Data.Business.SegmentedScan brimerelScan)
        {
            if (brimerelScan == null)
            {
                return null;
            }
            // Flags and Ranges go through the array overloads above, so null arrays stay null.
            return new CmSegmentedScan()
            {
                Intensities = brimerelScan.Intensities,
                PeakOptionFlags =  ConvertOutput(brimerelScan.Flags),
                Positions = brimerelScan.Positions,
                Ranges = ConvertOutput(brimerelScan.Ranges),
                SegmentSizes = brimerelScan.SegmentSizes
            };
        }

        private static CmCentroidStream ConvertOutput(BrimerelFisher.CommonCore.Data.Business.CentroidStream brimerelCentroidStream) 
        {
            // A stream whose Masses is null is treated as absent and yields null, even if its
            // other arrays are set.
            if (brimerelCentroidStream==null || brimerelCentroidStream.Masses==null
                )
            {
                return null;
            }
            // Length is copied as given, not recomputed from the length of any array.
            return new CmCentroidStream()
            {                
                 BaseLines = brimerelCentroidStream.Baselines,
                 CalibrationCoefficients = brimerelCentroidStream.Coefficients,
                Charges = brimerelCentroidStream.Charges,
                Intensities = brimerelCentroidStream.Intensities,
                Masses = brimerelCentroidStream.Masses,
                Noises = brimerelCentroidStream.Noises,
                PeakOptionFlags = ConvertOutput(brimerelCentroidStream.Flags ),
                Resolutions = brimerelCentroidStream.Resolutions,
                Length = brimerelCentroidStream.Length
            };
        }
        /// <summary>
        /// Private cast helper, and a candidate when a ToleranceMode value is passed, as for
        /// CmScan.ToleranceMode.
        /// </summary>
        private static int ConvertOutput(BrimerelFisher.CommonCore.Data.Business.ToleranceMode toleranceMode)
        {
            return (int)toleranceMode;
        }
        public static CmScanStatistics ConvertOutput(BrimerelFisher.CommonCore.Data.Business.ScanStatistics brimerelScanStatistics)
        {
            // This overload has no null check; a null argument throws when BasePeakIntensity is
            // read, including when reached through the CmScan conversion. All sixteen fields are
            // copied one to one.
            return new CmScanStatistics()
            {
                BasePeakIntensity = brimerelScanStatistics.BasePeakIntensity,
                BasePeakMass = brimerelScanStatistics.BasePeakMass,
                HighMass = brimerelScanStatistics.HighMass,
                IsCentroidScan = brimerelScanStatistics.IsCentroidScan,
                LongWavelength = brimerelScanStatistics.LongWavelength,
                LowMass = brimerelScanStatistics.LowMass,
                NumberOfChannels = brimerelScanStatistics.NumberOfChannels,
                PacketCount = brimerelScanStatistics.PacketCount,
                PacketType = brimerelScanStatistics.PacketType,
                ScanEventNumber = brimerelScanStatistics.ScanEventNumber,
                ScanNumber = brimerelScanStatistics.ScanNumber,
                ScanType = brimerelScanStatistics.ScanType,
                SegmentNumber = brimerelScanStatistics.SegmentNumber,
                ShortWavelength = brimerelScanStatistics.ShortWavelength,
                StartTime = brimerelScanStatistics.StartTime,
                TIC = brimerelScanStatistics.TIC
            };
        }

        /// <summary>
        /// Converts a Brimerel SampleInformation into CmSampleInformation
        /// </summary>
        /// <param name="brimerelSampleInformation">The Brimerel SampleInformation</param>
        /// <returns>The corresponding CmSampleInformation</returns>
        public static CmSampleInformation ConvertOutput(this BrimerelFisher.CommonCore.Data.Business.SampleInformation brimerelSampleInformation)
        {
            // Unlike the instrument data conversion, null strings are not replaced by empty
            // strings here.
            if (brimerelSampleInformation == null)
            {
                return null;
            }
            return new CmSampleInformation()
            {
                Barcode = brimerelSampleInformation.Barcode,
                BarcodeStatus = ConvertOutput(brimerelSampleInformation.BarcodeStatus),
                CalibrationFile = brimerelSampleInformation.CalibrationFile,
                CalibrationLevel = brimerelSampleInformation.CalibrationLevel,
                Comment = brimerelSampleInformation.Comment,
                DilutionFactor = brimerelSampleInformation.DilutionFactor,
                InjectionVolume = brimerelSampleInformation.InjectionVolume,
                InstrumentMethodFile = brimerelSampleInformation.InstrumentMethodFile,
                IstdAmount = brimerelSampleInformation.IstdAmount,
                Path = brimerelSampleInformation.Path,
                ProcessingMethodFile = brimerelSampleInformation.ProcessingMethodFile,
                RawFileName = brimerelSampleInformation.RawFileName,
                RowNumber = brimerelSampleInformation.RowNumber,
                SampleId = brimerelSampleInformation.SampleId,
                SampleName = brimerelSampleInformation.SampleName,
                SampleType = ConvertOutput(brimerelSampleInformation.SampleType),
                SampleVolume = brimerelSampleInformation.SampleVolume,
                SampleWeight = brimerelSampleInformation.SampleWeight,
                UserText = brimerelSampleInformation.UserText.ToList(),
                Vial = brimerelSampleInformation.Vial
            };
        }

        /// <summary>
        /// Private cast used for SampleType, returning the underlying integer.
        /// </summary>
        private static int ConvertOutput(BrimerelFisher.CommonCore.Data.Business.SampleType sampleType)
        {
            return (int)sampleType;
        }

        /// <summary>
        /// Private cast used for BarcodeStatus, returning the underlying integer.
        /// </summary>
        private static int ConvertOutput(BrimerelFisher.CommonCore.Data.Business.BarcodeStatusType barcodeStatus)
        {
            return (int)barcodeStatus;
        }
    }
}
