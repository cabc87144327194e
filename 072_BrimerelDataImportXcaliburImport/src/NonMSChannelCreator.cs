/*
 * Turns the non-mass-spectrometry detector traces of a raw file into signals attached to an
 * injection, plus a spectral field for total-absorbance traces. The entry point calls the per-type
 * creator in a fixed order: UV, AD, A2D with analog traces, A2D with A2D traces, then PDA. Each
 * call gets a list of trace types and display names from one of the two list builders. The
 * per-type creator selects each instrument of that type in turn, reads one chromatogram per listed
 * trace, builds a name and hands the data to the 2D creator. Accepted total-absorbance traces then
 * also go to the 3D creator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;

using BrimerelFisher.Foundation.IO;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    using TraceChannel = XcaliburRawImporter.TraceChannel;

    internal static class NonMSChannelCreator
    {
        /// <summary>
        /// Each call below returns at once when the file has no instrument of that type, so only
        /// present types produce channels, and the call order sets the order in which channels are
        /// added. A2D is handled twice, first with the analog trace list and then with the A2D
        /// trace list, so one A2D instrument can yield up to eight 2D channels.
        /// </summary>
        public static void CreateNonMSChannels(RawFile rawFile, IInjection injection)
        {
            // Order of channel display matters, Hence we have split the existing create channel function into
            // generic footprint which would create channels for each type separately also added support for 
            // A2D channels that were not supported due to common improper code.
            // For adding support in future this arrangement should be used.
            // Create UV Channels
            CreateChannelsForType(InstrumentType.UV, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.UV));

            // Create AD Channels
            CreateChannelsForType(InstrumentType.AD, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.AD));

            // Create A2D Analog Channels
            CreateChannelsForType(InstrumentType.A2D, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.A2D));

            // Create A2D Channels
            CreateChannelsForType(InstrumentType.A2D, rawFile, injection, GetA2DSupportedChannels());

            // Create PDA Channels
            CreateChannelsForType(InstrumentType.PDA, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.PDA));
        }

        /// <summary>
        /// Builds the list of supported channels with their names for the instrument type.
        /// </summary>
        /// <param name="rawFile">MS Raw File</param>
        /// <param name="instrType">Instrument Type UV, PDA, AD, A2D</param>
        /// <returns></returns>
        private static List<TraceChannel> GetSupportedChannels(RawFile rawFile, InstrumentType instrType)
        {
            // Comparing all instruments with those of the requested type picks the naming style
            // below. When every instrument is of this type, the names are numbered; otherwise they
            // are type-specific, with letters for UV and analog names for AD and A2D.
            int allInstrCount = rawFile.InstrumentCount;
            int currInstrCount = rawFile.GetInstrumentCountOfType(instrType);

            // Types other than UV, AD, A2D and PDA match no branch and get this empty list, so the
            // creator loop reads nothing for them.
            List<TraceChannel> supportedChannels = new List<TraceChannel>();

            if (instrType == InstrumentType.UV)
            {
                if (currInstrCount == allInstrCount)
                {
                    supportedChannels = new List<TraceChannel>()
                        {
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelA, Properties.Resources.Chan_Name_Channel_1),
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelB, Properties.Resources.Chan_Name_Channel_2),
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelC, Properties.Resources.Chan_Name_Channel_3),
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelD, Properties.Resources.Chan_Name_Channel_4),
                        };
                }
                else
                {
                    supportedChannels = new List<TraceChannel>()
                        {
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelA, Properties.Resources.Chan_Name_Channel_A),
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelB, Properties.Resources.Chan_Name_Channel_B),
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelC, Properties.Resources.Chan_Name_Channel_C),
                            new TraceChannel(ChromatogramSettings.TraceType.ChannelD, Properties.Resources.Chan_Name_Channel_D)
                        };
                }
            }

            // AD and A2D share the same four analog trace types; the A2D-specific traces come from
            // the separate parameterless builder.
            if (instrType == InstrumentType.AD || instrType == InstrumentType.A2D)
            {
                if (currInstrCount == allInstrCount)
                {
                    supportedChannels = new List<TraceChannel>()
                        {
                            new TraceChannel(ChromatogramSettings.TraceType.Analog1, Properties.Resources.Chan_Name_Channel_1),
                            new TraceChannel(ChromatogramSettings.TraceType.Analog2, Properties.Resources.Chan_Name_Channel_2),
                            new TraceChannel(ChromatogramSettings.TraceType.Analog3, Properties.Resources.Chan_Name_Channel_3),
                            new TraceChannel(ChromatogramSettings.TraceType.Analog4, Properties.Resources.Chan_Name_Channel_4)
                        };
                }
                else
                {
                    supportedChannels = new List<TraceChannel>()
                        {
                            new TraceChannel(ChromatogramSettings.TraceType.Analog1, Properties.Resources.Chan_Name_Channel_Analog1),
                            new TraceChannel(ChromatogramSettings.TraceType.Analog2, Properties.Resources.Chan_Name_Channel_Analog2),
                            new TraceChannel(ChromatogramSettings.TraceType.Analog3, Properties.Resources.Chan_Name_Channel_Analog3),
                            new TraceChannel(ChromatogramSettings.TraceType.Analog4, Properties.Resources.Chan_Name_Channel_Analog4)
                        };
                }
            }

            // PDA ignores the instrument counts and yields only the total-absorbance trace, named
            // by a fixed string rather than a resource. This is the trace that later also produces
            // a spectral field.
            if (instrType == InstrumentType.PDA)
            {
                supportedChannels = new List<TraceChannel>() { new TraceChannel(ChromatogramSettings.TraceType.TotalAbsorbance, "Total Scan") };
            }

            return supportedChannels;
        }

        /// <summary>
        /// Finds out channels for A2D instrument
        /// </summary>
        /// <returns></returns>
        private static List<TraceChannel> GetA2DSupportedChannels()
        {
            // The result does not depend on the file: the same four A2D trace types come back on
            // every call. Traces that give no usable data are dropped later by the 2D creator's
            // checks.
            return new List<TraceChannel>()
                {
                    new TraceChannel(ChromatogramSettings.TraceType.A2DChannel1, Properties.Resources.Chan_Name_Channel_A2D1),
                    new TraceChannel(ChromatogramSettings.TraceType.A2DChannel2, Properties.Resources.Chan_Name_Channel_A2D2),
                    new TraceChannel(ChromatogramSettings.TraceType.A2DChannel3, Properties.Resources.Chan_Name_Channel_A2D3),
                    new TraceChannel(ChromatogramSettings.TraceType.A2DChannel4, Properties.Resources.Chan_Name_Channel_A2D4)
                };
        }

        /// <summary>
        /// Builds one spectral field with wavelength, absorbance and time axes from the file's
        /// scans. The per-type loop calls it only after the matching 2D signal was accepted.
        /// </summary>
        private static void Create3DChannel(RawFile rawFile, IInjection injection, string channelName, int[] scanNumbers)
        {
            SpectralFieldMetadata spectralMetadata = new SpectralFieldMetadata
            {
                ScanAxis = new Axis(),
                SignalAxis = new Axis(),
                TimeAxis = new Axis(),
                Name = channelName
            };

            spectralMetadata.ScanAxis.Unit = Properties.Resources.Axis_Unit_NM;
            spectralMetadata.ScanAxis.Quantity = Properties.Resources.Axis_Label_Wavelength;

            spectralMetadata.SignalAxis.Unit = Properties.Resources.Axis_Unit_UAU;
            spectralMetadata.SignalAxis.Quantity = Properties.Resources.Axis_Label_Absorbtion;

            spectralMetadata.TimeAxis.Unit = Properties.Resources.Axis_Unit_MIN;
            spectralMetadata.TimeAxis.Quantity = Properties.Resources.Axis_Label_Time;

            spectralMetadata.DriverId = Properties.Resources.Xcalibur_Plugin_DriverID;
            // The device string comes from the run header's virtual device type, mapped to an
            // instrument type name by the translation helper at the end of the class.
            spectralMetadata.DetectorDevice = TranslateXcaliburDeviceType(rawFile.GetRunHeader().EnumVirtualDeviceType);

            // The name is cleaned with "_" as the last argument, whereas 2D signal names pass an
            // empty string there.
            spectralMetadata.Name = DataItemArgumentTester.SanitiseItemName(spectralMetadata.Name, ItemTypeId.SpectralField, "_");

            spectralMetadata.IsFinished = true;
            spectralMetadata.IsTimeContinuous = true;
            spectralMetadata.DetectorSerialNumber = null;

            var minVer = DataItem.CommonMinimumTypeVersion;

            SpectralFieldWriter spectralWriter = new SpectralFieldWriter(spectralMetadata, minVer, null);

            // Scans are read by number from 1 to N, where N is the length of scanNumbers. The
            // values in the array are never read, so the scans are taken as numbered contiguously
            // from 1.
            int scanCound = scanNumbers.Count();
            for (int i = 1; i <= scanCound; i++)
            {
                ScanData scanData = rawFile.GetRawScan(i).ToScanData();

                DataPointList dataPointList = new DataPointList();
                int dataPointCound = scanData.PositionsArray.Count();

                // Positions and intensities are paired index by index. The count comes from the
                // positions array, so the intensities array must be at least as long.
                for (int j = 0; j < dataPointCound; j++)
                {
                    dataPointList.Add(new DataPoint(scanData.PositionsArray[j], scanData.IntensitiesArray[j]));
                }

                // Each spectrum is stamped with the retention time of scan i, so spectra follow
                // the order in which scans are read.
                var spectral = new SpectrumMetadata(rawFile.RTFromScanNumber(i));

                spectral.ScanAxis = new Axis();
                spectral.SignalAxis = new Axis();

                spectralMetadata.ScanAxis.Unit = Properties.Resources.Axis_Unit_NM;
                spectralMetadata.SignalAxis.Unit = Properties.Resources.Axis_Unit_UAU;
                spectralWriter.AppendSpectrum(dataPointList, spectral);
            }

            // The field object is not stored; its constructor receives the writer holding every
            // appended spectrum, along with the injection.
            new SpectralField(spectralWriter, injection);
        }

        /// <summary>
        /// Returns false when the trace has no points or its first two positions do not increase,
        /// e.g. times 0.5 then 0.5; the caller then resets the data and skips the 3D step. A
        /// one-point trace passes the check and returns true, but no signal is made from it.
        /// </summary>
        private static bool Create2DChannel(RawFile rawFile, IInjection injection, ChromatogramData chromData, string channelName, InstrumentType instrType)
        {
            if (chromData.PositionsArray[0].Length <= 0 || ((chromData.PositionsArray[0].Length > 1)
                && chromData.PositionsArray[0][1] <= chromData.PositionsArray[0][0]))
            {
                return false;
            }

            // For Data has no chart,there is just only one dot.
            DataPointList tSignal = new DataPointList(chromData.PositionsArray[0].Length);

            // Capacity came from the positions row, but the loop length comes from the intensities
            // row. Both rows are indexed together, so they are expected to have the same length.
            int len = chromData.IntensitiesArray[0].Length;
            for (int i = 0; i < len; i++)
            {
                tSignal.Add(new DataPoint(chromData.PositionsArray[0][i], chromData.IntensitiesArray[0][i]));
            }

            // Only traces with at least two points become a Signal.
            if (tSignal.Count > 1)
            {
                SignalMetadata prop = new SignalMetadata();
                prop.ChannelName = channelName;

                // Shorten the channel name if it's over the character limit.  Usually happens with product names of MS/MS experiments.
                prop.ChannelName = DataItemArgumentTester.SanitiseItemName(prop.ChannelName, ItemTypeId.Signal, string.Empty);

                prop.User = rawFile.CreatorId;

                // The X axis is always in minutes, labelled with the file's own text. The Y axis
                // unit and label depend on instrType, as set by the helper below.
                SetXAxisUnitAndString(rawFile, prop);
                SetSignalAxisUnitAndString(rawFile, prop, instrType);

                prop.LegacyFactor = 1.0;
                // The detector range maximum is copied from the run header's maximum integrated
                // intensity, and the scale factor stays at 1.
                prop.LegacyDetectorRangeMax = rawFile.GetRunHeader().MaxIntegIntensity;
                prop.Label = string.Empty;
                prop.IsFinished = true;
                prop.IsEvaluated = true;
                prop.IsContinuous = true;
                prop.DriverId = Properties.Resources.Xcalibur_Plugin_DriverID;
                prop.DetectorDevice = TranslateXcaliburDeviceType(rawFile.GetRunHeader().EnumVirtualDeviceType);

                // Points and metadata are wrapped in a reader. The signal built from the reader
                // and the injection is not kept here.
                ISignalReader rawReader = new NativeSignalReader(tSignal, prop);
                new Signal(rawReader, injection);
            }
            return true;
        }

        private static void SetXAxisUnitAndString(RawFile rawFile, SignalMetadata signalmetadata)
        {
            // An empty or null Xaxis text falls back to the time label resource.
            var timeAxis = rawFile.GetInstID().Xaxis;
            if (string.IsNullOrEmpty(timeAxis))
            {
                timeAxis = Properties.Resources.Axis_Label_Time;
            }
            signalmetadata.TimeAxis = new Axis(Properties.Resources.Axis_Unit_MIN, timeAxis);
        }

        private static void SetSignalAxisUnitAndString(RawFile rawFile, SignalMetadata signalmetadata, InstrumentType instrType)
        {
            // The starting values, an empty label and the micro-absorbance unit resource, are kept
            // by any type not listed in the switch.
            var yaxis = rawFile.GetInstID().Yaxis;
            string signalLabel = string.Empty;
            string signalUnit = Properties.Resources.Axis_Unit_UAU;

            switch (instrType)
            {
                case InstrumentType.PDA:
                case InstrumentType.UV:
                    signalLabel = (string.IsNullOrEmpty(yaxis)) ? Properties.Resources.Axis_Label_Absorbtion : yaxis;
                    break;

                // AD is the only case where the file's Yaxis text becomes the unit rather than the
                // label. For example, Yaxis "mV" gives the intensity label with unit mV, while an
                // empty Yaxis gives an empty unit.
                case InstrumentType.AD:
                    signalLabel = Properties.Resources.Axis_Label_Intensity;
                    signalUnit = string.IsNullOrEmpty(yaxis) ? string.Empty : yaxis;
                    break;

                // For A2D the file text, or the intensity label when it is empty, becomes the
                // label, and the unit is always empty.
                case InstrumentType.A2D:
                    signalLabel = (string.IsNullOrEmpty(yaxis)) ? Properties.Resources.Axis_Label_Intensity : yaxis;
                    signalUnit = string.Empty;
                    break;

                // MS and cyclic voltammetry end with both label and unit empty.
                case InstrumentType.MS:
                case InstrumentType.CyclicVoltametry:
                    signalUnit = string.Empty;
                    break;
            }

            string unit = signalUnit;
            signalmetadata.SignalAxis = new Axis(unit, signalLabel);
        }

        /// <summary>
        /// Creates Channels for specified instrument type with supported channel list provided
        /// </summary>
        /// <param name="instrType">Instrument Type</param>
        /// <param name="rawFile">MS Raw File</param>
        /// <param name="injection">Injection To be Imported</param>
        /// <param name="supportedChannels">List of supported channels</param>
        private static void CreateChannelsForType(InstrumentType instrType, RawFile rawFile, IInjection injection, List<TraceChannel> supportedChannels)
        {
            // Returns early for types absent from the file, so the entry point can pass every type
            // unconditionally.
            int instrCount = rawFile.GetInstrumentCountOfType(instrType);
            if (instrCount == 0)
            {
                return;
            }

            System.GC.Collect();

            // AD channels are named with the A2D prefix, while instrType itself stays AD for
            // selection, reading and axis setup.
            InstrumentType dataType = instrType;
            if (dataType == InstrumentType.AD)
            {
                dataType = InstrumentType.A2D;
            }

            ChromatogramData chromData = null;
            for (int instrCnt = 0; instrCnt < instrCount; instrCnt++)
            {
                // Instruments are selected by a 1-based index, so loop index 0 selects instrument
                // 1. The selection has to come before the chromatogram read.
                rawFile.SelectInstrument(instrType, instrCnt + 1);
                for (int channelCount = 0; channelCount < supportedChannels.Count; channelCount++)
                {
                    var chromSettings = new ChromatogramSettings(supportedChannels[channelCount].TraceType);
                    // Any exception from reading or creating a channel is caught and ignored, so
                    // the remaining traces and instruments are still processed.
                    try
                    {
                        // One chromatogram is read per trace type, and only its first row (index
                        // 0) is used. Name example: for the second of two AD instruments the name
                        // is "A2D2 - " plus the trace name; with a single UV instrument it is "UV
                        // - " plus the trace name.
                        chromData = rawFile.GetChromatogramData(new[] { chromSettings });
                        // Construct channel name
                        string chanName = (instrCount > 1) ? string.Format("{0}{1} - {2}", dataType, instrCnt + 1, supportedChannels[channelCount].ChannelName) :
                            string.Format("{0} - {1}", dataType, supportedChannels[channelCount].ChannelName);
                        // Create a 2D channel
                        if (!(Create2DChannel(rawFile, injection, chromData, chanName, instrType)))
                        {
                            // A rejected trace is reset here, and continue skips the second reset
                            // below.
                            chromData.SetReadingCount(0, 0);
                            continue;
                        }

                        // In case of PDA we need to create a 3D channel.
                        if (supportedChannels[channelCount].TraceType == ChromatogramSettings.TraceType.TotalAbsorbance)
                        {
                            // The total-absorbance trace's scan numbers go to the 3D creator,
                            // which uses only their count.
                            int[] scanNumbers = chromData.ScanNumbersArray[0];
                            Create3DChannel(rawFile, injection, chanName, scanNumbers);
                        }
                    }
                    catch
                    {
                    }
                    // chromData keeps the last value that was assigned, so after an exception this
                    // resets the earlier object, or does nothing if no read has succeeded yet.
                    if (chromData != null)
                    {
                        chromData.SetReadingCount(0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the detector enum from the run header to the matching InstrumentType name; for
        /// example, PDA gives "PDA". Any value outside the listed cases yields an empty string.
        /// </summary>
        private static string TranslateXcaliburDeviceType(XcaliburDetectorType xcalType)
        {
            string translatedId = string.Empty;

            switch (xcalType)
            {
                case XcaliburDetectorType.Unknown:
                    translatedId = InstrumentType.Unknown.ToString();
                    break;
                case XcaliburDetectorType.UV:
                    translatedId = InstrumentType.UV.ToString();
                    break;
                case XcaliburDetectorType.A2D:
                    translatedId = InstrumentType.A2D.ToString();
                    break;
                case XcaliburDetectorType.MS:
                    translatedId = InstrumentType.MS.ToString();
                    break;
                case XcaliburDetectorType.PDA:
                    translatedId = InstrumentType.PDA.ToString();
                    break;
                case XcaliburDetectorType.AD:
                    translatedId = InstrumentType.AD.ToString();
                    break;
                case XcaliburDetectorType.CyclicVoltametry:
                    translatedId = InstrumentType.CyclicVoltametry.ToString();
                    break;
            }
            return translatedId;
        }
    }
}
