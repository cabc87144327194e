/*
 * Fills a spectral field from the SDK's 3D raw data object in stages. LoadData reads the retention
 * times, converts them to minutes, reserves one null slot per time in SpectraData and builds the
 * field metadata; if any of this fails, the field is put into an empty error state instead of the
 * exception being thrown. LoadFieldSpectra later fills blocks of these null slots on demand,
 * encoding each spectrum into a byte array. It remembers the block length it settled on for the
 * last field, so repeated calls on that field reuse it. Each call obtains the SDK object afresh
 * and releases it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class RawData3dToSpectralFieldMapper : BaseChromeleon6Mapper, ISpectralFieldMapper
    {
        private const string WaveformMetadataName = @"Waveform";
        private const string WaveformSpectrumindexMetadataName = @"WaveformSpectrumIndex";
        /// <summary>
        /// Block length used before anything is known about spectrum sizes. After the first
        /// NumberOfSpectraForBlockSizeEstimation spectra of a load, the length is recalculated from
        /// their average encoded size.
        /// </summary>
        private const int NumberOfSpectraToLoadDefault = 100;
        private const int NumberOfSpectraForBlockSizeEstimation = 10;
        /// <summary>
        /// Together with m_LastSpectraCount, this holds the outcome of the previous successful
        /// LoadFieldSpectra call on this instance. The count is reused only when the next call
        /// targets the same field URI.
        /// </summary>
        private Uri m_LastFieldUri;
        private int m_LastSpectraCount = NumberOfSpectraToLoadDefault;

        public RawData3dToSpectralFieldMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof (ISpectralField))
        {
        }

        /// <summary>
        /// Returns the factor that turns SDK time values into seconds. It is 60 when the time
        /// dimension is "min" in any letter case and 1 otherwise, so every other unit is treated as
        /// seconds.
        /// </summary>
        private static double GetCm6TimeToSeconds(CM6SDKLib.CmRawData3d cm6Data)
        {
            double cm6TimeToSeconds = 1.0;
            String timeUnit = cm6Data.DimensionTime;
            if (String.Compare(timeUnit, "min", StringComparison.OrdinalIgnoreCase) == 0)
            {
                cm6TimeToSeconds = 60.0;
            }
            return cm6TimeToSeconds;
        }

        private class SignalRange
        {
            public double Min { get; set; }
            public double Max { get; set; }
        }

        /// <summary>
        /// Appends the SDK times to retentionTimes in minutes and drops duplicates with Distinct,
        /// which keeps the first occurrence and the original order. For a seconds-based file the
        /// factor is 1 × 1/60, so 90 becomes 1.5; for a minute-based file it is 60 × 1/60 = 1. When
        /// range is given, the same SDK call also reads the signal minimum and maximum into it;
        /// when range is null, only the times are read.
        /// </summary>
        private static void ReadAllRetentionTimes(CM6SDKLib.CmRawData3d cm6Data,
            List<double> retentionTimes, double cm6TimeToSeconds, SignalRange range)
        {
            double[] rts;
            if (range == null)
            {
                rts = cm6Data.ReadRetentionTimes();
            }
            else
            {
                double minValue;
                double maxValue;
                cm6Data.ReadRetentionTimesAndSignalRange(out rts, out minValue, out maxValue);
                range.Min = minValue;
                range.Max = maxValue;
            }

            double timeConversionFactor = cm6TimeToSeconds * (1.0 / 60.0);
            retentionTimes.AddRange(
                rts.Select(rt => rt * timeConversionFactor)
                   .Distinct());
        }


        /// <summary>
        /// A null slot marks a spectrum that is not loaded yet. LoadFieldSpectra searches for these
        /// nulls to choose its window, and ExtractAndConvertSpectrum replaces them with encoded
        /// data. For indexing to line up, SpectraData must be exactly as long as RetentionTimes.
        /// </summary>
        private static void AddSpectras(SpectralFieldData cm7Data, List<double> retentionTimes)
        {
            //preinitialize empty spectras, this is necessary for loading single MS spectras
            for (int i = 0; i < retentionTimes.Count; ++i)
            {
                cm7Data.SpectraData.Add(null);
            }
        }

        /// <summary>
        /// Needs retentionTimes and signalRange to be filled by LoadSpectraRetentionTimes first.
        /// The time axis converts the SDK's start and end with the same minute factor as the
        /// retention times, so a start of 30 seconds becomes 0.5 min.
        /// </summary>
        private static SpectralFieldMetadata CreateSpectralFieldMetadata(CM6SDKLib.CmRawData3d cm6Data,
            string fieldName, List<double> retentionTimes, SignalRange signalRange,
            double cm6TimeToSeconds)
        {
            SpectralFieldMetadata sfm = new SpectralFieldMetadata();

            DetectorDeviceMapping ddm = new DetectorDeviceMapping(cm6Data);

            sfm.DetectorDevice = ddm.DetectorDevice;
            sfm.DriverId = ddm.DriverId;
            sfm.DetectorType = GetDetectorType(cm6Data);

            sfm.Name = fieldName;

            sfm.ScanAxis = new Axis(cm6Data.WavelengthMin, cm6Data.WavelengthMax, cm6Data.DimensionWavelength);
            sfm.SignalAxis = new Axis(signalRange.Min, signalRange.Max, cm6Data.DimensionSignal);
            ComputeMinMaxStepsAndSetToMetaData(retentionTimes, sfm);

            double timeConversionFactor = cm6TimeToSeconds / 60.0;
            sfm.TimeAxis = new Axis(cm6Data.TimeStart * timeConversionFactor,
                                    cm6Data.TimeEnd * timeConversionFactor,
                                    "min",
                                    Properties.Resources.TimeAxisQuantity);
            sfm.RawSpectraKind = RawSpectraKind.Array;

            return sfm;
        }

        private static DetectorType GetDetectorType(CM6SDKLib.CmRawData3d cm6Data)
        {
            if (cm6Data.Is3DAmperometry == 0)
            {
                return DetectorType.Pda;
            }

            return DetectorType.ElectrochemicalArray;
        }

        /// <summary>
        /// Records the smallest and largest gap between neighbouring retention times: for 0.0, 0.5
        /// and 1.5 the gaps are 0.5 and 1.0, so StepMin is 0.5 and StepMax is 1.0. With fewer than
        /// two times the loop never runs and the infinite seeds remain. GetFiniteOrDefault then
        /// receives 0 as the fallback for the maximum and double.MaxValue for the minimum.
        /// </summary>
        private static void ComputeMinMaxStepsAndSetToMetaData(List<double> retentionTimes,
            SpectralFieldMetadata metaData)
        {
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            for (int i = 1; i < retentionTimes.Count; ++i)
            {
                double step = retentionTimes[i] - retentionTimes[i - 1];
                min = Math.Min(min, step);
                max = Math.Max(max, step);
            }

            metaData.StepMax = GetFiniteOrDefault(max, 0);
            metaData.StepMin = GetFiniteOrDefault(min, double.MaxValue);
        }

        /// <summary>
        /// Only the SDK object is released in finally. The field itself is left filled either with
        /// real times and metadata or with SetToError's placeholders.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            using (var sensor = new PerformanceTimer("LoadData", item.ToString(), s_PerformanceLog))
            {
                CM6SDKLib.CmObjLocation cm6ObjLocation = GetObjLocation(item);
                var field = item as SpectralField;
                CM6SDKLib.CmRawData3d cm6Data = null;
                try
                {
                    cm6Data = cm6ObjLocation.RawData3d();

                    var cm7Data = field.Data;

                    double cm6TimeToSeconds = GetCm6TimeToSeconds(cm6Data);
                    var range = new SignalRange();
                    InitializeCreationAndUpdateTime(cm7Data);
                    // Must run before the metadata step, which reads the retention times filled
                    // here and the signal range stored in range.
                    LoadSpectraRetentionTimes(cm6Data, field, range);
                    List<double> retentionTimes = cm7Data.RetentionTimes;

                    cm7Data.Metadata = CreateSpectralFieldMetadata(cm6Data,
                                                                   item.Name,
                                                                   retentionTimes,
                                                                   range,
                                                                   cm6TimeToSeconds);
                }
                catch (Exception e)
                {
                    // Errors are logged and turned into an empty field here rather than passed on,
                    // so callers of LoadData never see the exception.
                    SetToError(field, item.Name, e);
                }
                finally
                {
                    SafeReleaseComObject(cm6Data);
                }
            }
        }

        /// <summary>
        /// Resets the retention times so that no spectrum slots remain. It then installs metadata
        /// with zero-length axes and zero steps, so the field can still be used without data.
        /// </summary>
        private static void SetToError(SpectralField field, string name, Exception ex)
        {
            ImportLog.Write(new LogEntry(ImportIssue.Invalid3DField, Severity.Error)
            {
                Details = Properties.Resources.CM6_ERR_Invalid3DField,
                Item = field,
                Message = Properties.Resources.CM6_ERR_Invalid3DField,
                Exception = ex
            });
            var cm7Data = field.Data;
            //Initialize retention times to no data
            cm7Data.InitializeRetentionTimes();
            var metaData = new SpectralFieldMetadata()
                               {
                                   DetectorDevice = string.Empty,
                                   DriverId = string.Empty,
                                   DetectorType = DetectorType.Pda,
                                   Name = name,
                                   ScanAxis = new Axis(0, 0, "")
                               };
            metaData.SignalAxis = new Axis(0, 0, "");
            metaData.TimeAxis = new Axis(0, 0, Properties.Resources.TimeAxisQuantity);
            metaData.RawSpectraKind = RawSpectraKind.Array;
            metaData.StepMin = 0;
            metaData.StepMax = 0;
            cm7Data.Metadata = metaData;
        }

        /// <summary>
        /// Loads one contiguous run of not-yet-loaded spectra around index required and returns it
        /// as a half-open range, with First inclusive and Second exclusive. LoadData must have run
        /// first, because the slots, the retention times and the detector type in Metadata all come
        /// from it. SDK and validation errors are passed on to the caller.
        /// </summary>
        public ValuePair<int> LoadFieldSpectra(ISpectralField field, int required)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }
            if (required < 0)
            {
                throw new ArgumentException(@"required must be >=0", "required");
            }

            using (var sensor = new PerformanceTimer("LoadFieldSpectra", field.ToString(), s_PerformanceLog))
            {
                SpectralFieldData cm7Data = ((SpectralField) field).Data;
                Uri fieldUri = field.Url;

                //Currently we load one block
                int spectraCount = NumberOfSpectraToLoadDefault;
                // Uri's == operator compares by value, so a new Uri object for the same field
                // still matches.
                if (fieldUri == LastFieldUri)
                {
                    spectraCount = LastSpectraCount;
                }

                //maximum 1/5 before required 
                int start = required;
                // Walks backwards over null slots, at most spectraCount/5 positions before
                // required. With spectraCount 100, required 50 and all slots empty, the loop exits
                // at 29 and the increment gives start = 30, which is 20 slots before required. If
                // index 0 is reached, the loop ends at -1 and start becomes 0.
                for (; start >= 0 && cm7Data.SpectraData[start] == null && required - start <= spectraCount/5;
                       start--)
                {
                }

                start++;

                //we always want spectraCount spectras to load after null
                int end = required;
                // Extends forward over null slots until it reaches a loaded spectrum, the end of
                // the list, or spectraCount slots from start. In the example above, end stops at
                // 130, so 100 spectra are loaded.
                for (; end < cm7Data.SpectraData.Count && cm7Data.SpectraData[end] == null && end - start < spectraCount;
                       end++)
                {
                }

                spectraCount = end - start;

                ImportLog.Log4NetLog.InfoFormat("Loading Data of spectra in SpectralField '{0}' starting at {1}.",
                                                field, start);
                CM6SDKLib.CmObjLocation cm6ObjLocation = GetObjLocation(field);
                CM6SDKLib.CmRawData3d cm6Data = null;
                try
                {
                    cm6Data = cm6ObjLocation.RawData3d();
                    double cm6TimeToSeconds = GetCm6TimeToSeconds(cm6Data);
                    double cm7TimeToCm6Time = 1.0/cm6TimeToSeconds;
                    // RetentionTimes hold minutes, so ×60 gives seconds, and multiplying by
                    // 1/cm6TimeToSeconds returns the SDK's own unit; for a minute-based file, 1.5
                    // min becomes 90 s and then 1.5. The extra 0.001 keeps rounding from placing
                    // an at-or-before seek on the spectrum before the wanted one.
                    double cm6Time = cm7Data.RetentionTimes[start]*60.0;
                    double desiredCm6Time = cm6Time*cm7TimeToCm6Time + 0.001;
                    // The SDK scale factors are inverted here and passed to the encoder as
                    // divisors for wavelengths and signal values.
                    double xFactor = 1.0/cm6Data.WavelengthFactor;
                    double yFactor = 1.0/cm6Data.SignalFactor;
                    // ExtractAndConvertSpectrum reads forward from this cursor, so the loop below
                    // must visit indices in ascending order.
                    cm6Data.MoveToSpectrumAtOrBefore(desiredCm6Time);
                    int i = start;
                    long dataInt = 0;
                    do
                    {
                        // After ten spectra, their average encoded size sets the real block
                        // length. For example, an average of 4000 bytes with a BlockSize result of
                        // 400000 gives 100 spectra, and never fewer than ten. The forward scan for
                        // end is then repeated from i with the new count.
                        if (i - start == NumberOfSpectraForBlockSizeEstimation)
                        {
                            int avgSpectraSizeInBytes = (int) (dataInt/NumberOfSpectraForBlockSizeEstimation);
                            int blockSize = SpectralField.BlockSize(cm7Data.SpectraData.Count, avgSpectraSizeInBytes);
                            spectraCount = blockSize/avgSpectraSizeInBytes;
                            spectraCount = Math.Max(spectraCount, NumberOfSpectraForBlockSizeEstimation);

                            end = i;
                            for (;
                                 end < cm7Data.SpectraData.Count && cm7Data.SpectraData[end] == null &&
                                 end - start < spectraCount;
                                 end++)
                            {
                            }

                            spectraCount = end - start;
                        }

                        ExtractAndConvertSpectrum(cm6Data, cm7Data, i, cm6TimeToSeconds, xFactor, yFactor);
                        dataInt += cm7Data.SpectraData[i].Length;
                    } while (++i < start + spectraCount);

                    ImportLog.Log4NetLog.InfoFormat(
                        "Loading Data of spectra in SpectralField '{0}' from {1} to {2}.",
                        field, start, start + spectraCount - 1);

                    // Saved only after a successful load, so a failed call leaves the previous
                    // field and count in place.
                    LastSpectraCount = spectraCount;
                    LastFieldUri = fieldUri;
                    return new ValuePair<int>
                               {
                                   First = start,
                                   Second = start + spectraCount
                               };
                }
                finally
                {
                    SafeReleaseComObject(cm6Data);
                }
            }
        }

        /// <summary>
        /// Reloads only the retention times and empty slots, without the signal range or metadata.
        /// Because the slots are rebuilt as nulls, any spectra already loaded are discarded.
        /// </summary>
        public void LoadSpectraRetentionTimes(ISpectralField field)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }

            CM6SDKLib.CmObjLocation cm6ObjLocation = GetObjLocation(field);
            CM6SDKLib.CmRawData3d cm6Data = null;
            try
            {
                cm6Data = cm6ObjLocation.RawData3d();
                LoadSpectraRetentionTimes(cm6Data, (SpectralField) field, null);
            }
            finally
            {
                SafeReleaseComObject(cm6Data);
            }
        }

        /// <summary>
        /// Clears and refills the field's retention times and spectrum slots from the SDK. On
        /// failure, the times are cleared again before the exception is rethrown, so no partly
        /// filled list is left behind.
        /// </summary>
        private static void LoadSpectraRetentionTimes(CM6SDKLib.CmRawData3d cm6Data, SpectralField field,
            SignalRange signalRange)
        {
            using (var sensor = new PerformanceTimer("LoadSpectraRetentionTimes", field.ToString(), s_PerformanceLog))
            {
                var cm7Data = field.Data;
                double cm6TimeToSeconds = GetCm6TimeToSeconds(cm6Data);
                try
                {
                    cm7Data.InitializeRetentionTimes();
                    List<double> retentionTimes = cm7Data.RetentionTimes;

                    ReadAllRetentionTimes(cm6Data, retentionTimes, cm6TimeToSeconds, signalRange);
                    AddSpectras(cm7Data, retentionTimes);
                }
                catch
                {
                    //release dynamic memory in case of error
                    cm7Data.InitializeRetentionTimes();
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads spectra from the SDK cursor until one matches RetentionTimes[index] within 1 ms,
        /// then encodes it into SpectraData[index]. Here cm6Time is in seconds, and each SDK time
        /// is converted with cm6TimeToSeconds before the comparison.
        /// </summary>
        private static void ExtractAndConvertSpectrum(CM6SDKLib.CmRawData3d cm6Data, SpectralFieldData cm7Data,
                                                      int index, double cm6TimeToSeconds, double wavelengthDivisor,
                                                      double signalDivisor)
        {
            bool invalidTime;
            double rt = 0;
            int[] masses = null, intensities = null;
            double cm6Time = cm7Data.RetentionTimes[index]*60.0;
            double signal = 0;
            // Reading continues while the SDK call returns nonzero and the reported spectrum is
            // still more than 1 ms before the target. A zero return ends the loop at once.
            do
            {
                invalidTime = cm6Data.ExtractNextSpectrumAsInt32(ref rt, ref signal, ref masses, ref intensities) != 0;
            } while (invalidTime && rt*cm6TimeToSeconds < cm6Time - 0.001);

            // The spectrum the loop ended on must lie within 1 ms of the target. Otherwise a fatal
            // entry is logged and an InvalidDataException is thrown, which aborts the whole
            // LoadFieldSpectra call.
            if (Math.Abs(rt*cm6TimeToSeconds - cm6Time) > 0.001)
            {
                string details = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                               Properties.Resources.CM6_ERR_MissingSpectrumForTime,
                                               cm6Time, rt);
                var ex = new System.IO.InvalidDataException(Properties.Resources.ErrorInvalid3DFieldData);
                ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Fatal)
                                    {
                                        Message = details,
                                        Exception = ex
                                    });
                throw ex;
            }

            // Every mass needs a matching intensity. Missing arrays or arrays of different lengths
            // are rejected in the same fatal way.
            if (masses == null || intensities == null || masses.Length != intensities.Length)
            {
                string details = Properties.Resources.CM6_ERR_InvalidSpectrumDataPoints;
                var ex = new System.IO.InvalidDataException(Properties.Resources.ErrorInvalid3DFieldData);
                ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Fatal)
                {
                    Message = details,
                    Exception = ex
                });
                throw ex;
            }

            //Create Spectrum Metadata
            SpectrumMetadata metadata = CreateMetadata(cm7Data, cm6Data, index, cm6TimeToSeconds);

            //Save the data
            cm7Data.SpectraData[index] = SpectralFieldWriter.EncodeSpectrumWithInt64Int64SecondDifferenceCodec(
                masses, wavelengthDivisor,
                intensities, signalDivisor, metadata).ToArray();
        }

        /// <summary>
        /// The retention time in minutes becomes the spectrum time. Waveform details are added only
        /// for electrochemical-array fields, so the field's Metadata from LoadData must already be
        /// set.
        /// </summary>
        private static SpectrumMetadata CreateMetadata(SpectralFieldData cm7Data, CM6SDKLib.CmRawData3d cm6Data,
                                                       int spectrumIndex, double cm6TimeToSeconds)
        {
            double retentionTime = cm7Data.RetentionTimes[spectrumIndex];
            var metadata = new SpectrumMetadata(retentionTime);
            if (DetectorType.ElectrochemicalArray == cm7Data.Metadata.DetectorType)
            {
                double retentionTimeInSeconds = retentionTime*60;
                AddAmperometryMetadata(metadata, cm6Data, spectrumIndex, retentionTimeInSeconds);
            }

            return metadata;
        }

        /// <summary>
        /// A waveform index of -1 adds nothing. Otherwise, the spectrum gets the waveform steps if
        /// the SDK lists this spectrum as the waveform's spectrum, and only that listed spectrum
        /// index if not. This way the steps are stored once per waveform.
        /// </summary>
        private static void AddAmperometryMetadata(SpectrumMetadata metadata, CM6SDKLib.CmRawData3d cm6Data,
                                                   int spectrumIndex, double retentionTimeInSeconds)
        {
            int waveformIndex = cm6Data.WaveformIndexAtOrBefore(retentionTimeInSeconds);
            if (waveformIndex != -1)
            {
                int waveformSpectrumIndex = cm6Data.WaveformSpectrumIndex(waveformIndex);
                if (waveformSpectrumIndex == spectrumIndex)
                {
                    AddWaveformMetadata(metadata, cm6Data, waveformIndex);
                }
                else
                {
                    AddWaveformSpectrumIndexMetadata(metadata, waveformSpectrumIndex);
                }
            }
        }

        private static void AddWaveformMetadata(SpectrumMetadata metadata, CM6SDKLib.CmRawData3d cm6Data,
                                                int waveformIndex)
        {
            string stepString = cm6Data.WaveformSteps(waveformIndex);

            metadata.AdditionalData.Add(WaveformMetadataName,
                                        new MetadataItem(WaveformMetadataName, WaveformMetadataName, stepString)
                );
        }

        private static void AddWaveformSpectrumIndexMetadata(SpectrumMetadata metadata, int waveformSpectrumIndex)
        {
            metadata.AdditionalData.Add(WaveformSpectrumindexMetadataName,
                                        new MetadataItem(WaveformSpectrumindexMetadataName,
                                                         WaveformSpectrumindexMetadataName,
                                                         waveformSpectrumIndex, 0, string.Empty));
        }

        private Uri LastFieldUri
        {
            get { return m_LastFieldUri; }
            set { m_LastFieldUri = value; }
        }

        private int LastSpectraCount
        {
            get { return m_LastSpectraCount; }
            set { m_LastSpectraCount = value; }
        }

        /// <summary>
        /// A static logger shared by every instance and passed to each PerformanceTimer in this
        /// class.
        /// </summary>
        private static readonly log4net.ILog s_PerformanceLog =
            log4net.LogManager.GetLogger(LogNames.PerformanceName(typeof (RawData3dToSpectralFieldMapper)));
    }
}
