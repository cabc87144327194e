// The raw data interfaces the data interfaces (019) name; 036 implements them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivotor.Common.Serialization;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>One point of a signal or spectrum: X (time or scan value) and Y (signal value).</summary>
    public partial struct DataPoint
    {
        public DataPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X;

        public double Y;
    }

    /// <summary>A list of data points sorted ascending by X.</summary>
    public interface IDataPointList : IEnumerable<DataPoint>
    {
        int Count { get; }

        DataPoint this[int index] { get; }

        int IndexAtOrBefore(double x);

        int IndexAtOrAfter(double x);
    }

    public interface IDataPointInterpolation
    {
        double SignalValue(double x);
    }

    /// <summary>One axis of a signal or spectrum: range, unit and the quantity it measures.</summary>
    public interface IAxis : ICloneable
    {
        double Min { get; }

        double Max { get; }

        string Unit { get; }

        string Quantity { get; }
    }

    /// <summary>A period in which the acquisition was held (times in the signal's time unit).</summary>
    public struct HoldPeriod
    {
        public HoldPeriod(double startTime, double endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public double StartTime;

        public double EndTime;
    }

    public enum SignalEventType
    {
        Unknown = 0,
        Wavelength,
    }

    /// <summary>A change of a signal parameter (e.g. the wavelength) at a time of the signal.</summary>
    public interface ISignalEvent
    {
        double SignalEventTime { get; }

        SignalEventType SignalEventType { get; }

        double SignalEventValue { get; }

        string ValueUnits { get; }
    }

    /// <summary>A named value describing a signal or spectrum.</summary>
    public interface IMetadataItem
    {
        string ShortName { get; }

        string Name { get; }

        string StringValue { get; }

        double? NumericValue { get; }

        int Digits { get; }

        string Unit { get; }
    }

    public interface ISignalMetadata : ICloneable
    {
        int DataPointCount { get; }

        IAxis TimeAxis { get; }

        double StepMin { get; }

        double StepMax { get; }

        IAxis SignalAxis { get; }

        double LegacyDetectorRangeMax { get; }

        double LegacyFactor { get; }

        string ChannelName { get; }

        string Label { get; }

        bool IsFinished { get; }

        bool IsEvaluated { get; }

        bool IsContinuous { get; }

        bool IsVirtualChannel { get; }

        bool IsOnlineExtract { get; }

        string DetectorDevice { get; }

        string DriverId { get; }

        string User { get; }

        Version CreationVersion { get; }

        ReadOnlyCollection<HoldPeriod> HoldPeriods { get; }

        IMSSignalExtractionParameters MSSignalExtractionParameters { get; }

        ISmoothingParameters SmoothingParameters { get; }

        Guid? ComponentCopiedId { get; }

        Guid? TraceId { get; }

        ReadOnlyCollection<IMetadataItem> MetadataItems { get; }

        ReadOnlyCollection<ISignalEvent> SignalEvents { get; }
    }

    /// <summary>Reads the points and metadata of one signal.</summary>
    public interface ISignalReader : IDataPointList
    {
        IAxis TimeAxis { get; }

        double StepMin { get; }

        double StepMax { get; }

        IAxis SignalAxis { get; }

        double LegacyDetectorRangeMax { get; }

        double LegacyFactor { get; }

        string ChannelName { get; }

        string Label { get; }

        bool IsFinished { get; }

        bool IsEvaluated { get; }

        bool IsContinuous { get; }

        bool IsVirtualChannel { get; }

        bool IsOnlineExtract { get; }

        string DetectorDevice { get; }

        string DriverId { get; }

        string User { get; }

        Version CreationVersion { get; }

        ReadOnlyCollection<HoldPeriod> HoldPeriods { get; }

        ISignalMetadata Metadata { get; }

        ReadOnlyCollection<ISignalEvent> SignalEvents { get; }
    }

    /// <summary>One spectrum: its points and the axes and time it was taken at.</summary>
    public interface ISpectrum : IDataPointList
    {
        double RetentionTime { get; }

        IAxis ScanAxis { get; }

        IAxis SignalAxis { get; }

        double? IntegrationTime { get; }

        double? ReferenceScanAxisValue { get; }

        double? ReferenceBandwidth { get; }

        string Comment { get; }

        ReadOnlyDictionaryBase<string, IMetadataItem> AdditionalMetadata { get; }

        /// <summary>The scan step the spectrum was acquired with; null when none is recorded.</summary>
        double? DataAcquisitionInterval { get; }
    }

    /// <summary>A mass spectrum: one scan of an MS raw file.</summary>
    public interface IMassSpectrum : ISpectrum
    {
        /// <summary>The scan as the raw file library gives it.</summary>
        BrimerelFisher.CommonCore.Data.Business.Scan Scan { get; }

        /// <summary>The intensity of the highest peak of the spectrum.</summary>
        double BasePeakIntensity { get; }

        /// <summary>Whether the points of the spectrum are centroids (peaks) rather than profile points.</summary>
        bool IsCentroid { get; }
    }

    /// <summary>Reads the spectra of one spectral field (3D field) by index or time.</summary>
    public interface ISpectralFieldReader : IEnumerable<ISpectrum>
    {
        int Count { get; }

        ISpectrum this[int index] { get; }

        IEnumerable<ISpectrum> GetSpectra(IEnumerable<int> indexes);

        IList<double> RetentionTimes { get; }

        int IndexAtOrBefore(double time);

        int IndexAtOrAfter(double time);

        ISpectrum InterpolateSpectrum(double time);

        IAxis TimeAxis { get; }

        IAxis ScanAxis { get; }

        IAxis SignalAxis { get; }

        /// <summary>Whether the spectra were taken continuously over the run's time.</summary>
        bool IsTimeContinuous { get; }
    }

    public interface ISpectralFieldMetadata : ICloneable
    {
        IAxis TimeAxis { get; }

        /// <summary>Whether the acquisition of the spectral field has ended.</summary>
        bool IsFinished { get; }

        IAxis ScanAxis { get; }

        IAxis SignalAxis { get; }

        string Name { get; }

        string DriverId { get; }

        string DetectorDevice { get; }

        /// <summary>The type of the detector that recorded the spectra.</summary>
        DetectorType DetectorType { get; }

        ReadOnlyCollection<HoldPeriod> HoldPeriods { get; }

        double StepMin { get; }

        double StepMax { get; }

        /// <summary>The metadata items that each spectrum of the field carries.</summary>
        ReadOnlyCollection<IMetadataItem> StructuredSpectrumMetadata { get; }
    }

    /// <summary>Kind of detector that recorded spectra (names as 013, 018, 035 and 060 use them).</summary>
    public enum DetectorType
    {
        Unknown = 0,
        Undeterminable,
        Absorbance,
        Fluorescence,
        ElectrochemicalArray,
        MSScan,
        Mass,
        Pda,
        Vwd,
        Fld,
    }

    /// <summary>The encodings, header version and compression a signal reader can handle.</summary>
    [CmDataContract]
    public class SignalFormats
    {
        private SignalFormats()
        {
        }

        /// <summary>
        /// Whether a reader with these formats can read a signal stored in the given format: header version
        /// and compression within the supported ones, and a known encoding.
        /// </summary>
        public bool Comprehend(SignalFormat format)
        {
            return format.HeaderMainVersion >= 1 && format.HeaderMainVersion <= HeaderMainVersion &&
                format.CompressionAlgorithm >= 0 && format.CompressionAlgorithm <= MaxCompressionAlgorithm &&
                Encodings.Contains(format.Encoding);
        }

        public SignalFormats(IList<int> encodings, int headerMainVersion, int maxCompressionAlgorithm)
        {
            m_Encodings = new List<int>(encodings);
            m_HeaderMainVersion = headerMainVersion;
            m_MaxCompressionAlgorithm = maxCompressionAlgorithm;
        }

        public IList<int> Encodings => m_Encodings;

        public int HeaderMainVersion => m_HeaderMainVersion;

        public int MaxCompressionAlgorithm => m_MaxCompressionAlgorithm;

        [CmDataMember(MemberName = "Encodings")]
        private List<int> m_Encodings = new List<int>();

        [CmDataMember(MemberName = "HeaderMainVersion")]
        private int m_HeaderMainVersion;

        [CmDataMember(MemberName = "MaxCompressionAlgorithm")]
        private int m_MaxCompressionAlgorithm;
    }

    /// <summary>Header version, encoding and compression of one stored or sent signal.</summary>
    [CmDataContract]
    public class SignalFormat
    {
        private SignalFormat()
        {
        }

        public SignalFormat(int headerMainVersion, int encoding, int compressionAlgorithm = 0)
        {
            m_HeaderMainVersion = headerMainVersion;
            m_Encoding = encoding;
            m_CompressionAlgorithm = compressionAlgorithm;
        }

        public int HeaderMainVersion => m_HeaderMainVersion;

        public int Encoding => m_Encoding;

        public int CompressionAlgorithm => m_CompressionAlgorithm;

        [CmDataMember(MemberName = "HeaderMainVersion")]
        private int m_HeaderMainVersion;

        [CmDataMember(MemberName = "Encoding")]
        private int m_Encoding;

        [CmDataMember(MemberName = "CompressionAlgorithm")]
        private int m_CompressionAlgorithm;
    }

    /// <summary>How a channel's signal is extracted from raw data: MS extraction and smoothing.</summary>
    public interface ISignalExtractionParameters
    {
        IMSSignalExtractionParameters MSSignalExtractionParameters { get; }

        ISmoothingParameters SmoothingParameters { get; }
    }

    public class SignalExtractionParameters : ISignalExtractionParameters
    {
        public SignalExtractionParameters()
        {
        }

        public SignalExtractionParameters(IMSSignalExtractionParameters msSignalExtractionParameters)
        {
            MSSignalExtractionParameters = msSignalExtractionParameters;
        }

        public IMSSignalExtractionParameters MSSignalExtractionParameters { get; set; }

        public ISmoothingParameters SmoothingParameters { get; set; }
    }

    public interface IMSSignalExtractionParameters
    {
        MSTraceType TraceType { get; }

        string AutoFilter { get; }

        double? FragmentMass { get; }

        bool IncludeReference { get; }

        double? StartTime { get; }

        double? EndTime { get; }

        IEnumerable<MassRange> MassRanges { get; }

        /// <summary>All parameters in one string, for cache keys.</summary>
        string ToCacheString();
    }

    public class MSSignalExtractionParameters : IMSSignalExtractionParameters
    {
        public MSSignalExtractionParameters(MSTraceType traceType)
        {
            TraceType = traceType;
        }

        public MSSignalExtractionParameters(IMSSignalExtractionParameters source)
            : this(source.TraceType)
        {
            AutoFilter = source.AutoFilter;
            FragmentMass = source.FragmentMass;
            IncludeReference = source.IncludeReference;
            StartTime = source.StartTime;
            EndTime = source.EndTime;
            var sourceParameters = source as MSSignalExtractionParameters;
            if (sourceParameters != null && sourceParameters.WriteableMassRanges != null)
            {
                WriteableMassRanges = new List<MassRange>(sourceParameters.WriteableMassRanges);
            }
            if (sourceParameters != null)
            {
                ExtractAlgorithmVersion = sourceParameters.ExtractAlgorithmVersion;
            }
        }

        public MSTraceType TraceType { get; private set; }

        public string AutoFilter { get; set; }

        public double? FragmentMass { get; set; }

        public bool IncludeReference { get; set; }

        public List<MassRange> WriteableMassRanges { get; set; } = new List<MassRange>();

        public double? StartTime { get; set; }

        public double? EndTime { get; set; }

        /// <summary>The version of the algorithm the trace is extracted with (0: the first one).</summary>
        public int ExtractAlgorithmVersion { get; set; }

        public IEnumerable<MassRange> MassRanges => WriteableMassRanges;

        public string ToCacheString()
        {
            var ranges = WriteableMassRanges == null ? string.Empty : string.Join(",", WriteableMassRanges.ConvertAll(r => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:R}-{1:R}", r.Low, r.High)));
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0};{1};{2:R};{3};{4:R};{5:R};{6};{7}",
                TraceType, AutoFilter, FragmentMass, IncludeReference, StartTime, EndTime, ranges, ExtractAlgorithmVersion);
        }
    }

    public class MassRange : IMassRange
    {
        public MassRange(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; private set; }

        public double High { get; private set; }
    }

    public interface ISmoothingParameters
    {
        SmoothingAlgorithm SmoothingAlgorithm { get; }

        int SmoothingPoints { get; }
    }

    public interface IMSRawMetadata
    {
        /// <summary>Whether the acquisition of the MS raw file has ended.</summary>
        bool IsFinished { get; }

        string DetectorDevice { get; }

        string DriverId { get; }
    }

    public enum SmoothingAlgorithm
    {
        NoSmoothing = 0,
        None = NoSmoothing,
        MovingAverage = 1,
        Olympic = 2,
        Gaussian = 3,
        SavitzkyGolay = 4,

        // Names the processing method objects use (channel smoothing filters); where an existing value means the same, the name stands for it.
        Disabled = NoSmoothing,
        NoMsSmoothing = NoSmoothing,
        RunningMean = MovingAverage,
        WeightedCentralMean = 5,
        DerivativeCentralMean = 6
    }

    public enum MSTraceType
    {
        SIM,
        TotalIon,
        BasePeak,
        /// <summary>The trace of one fragment mass.</summary>
        Fragment,
        MultiMass,
        TotalIonCurrent = TotalIon,
        // The molecular ions of the m/z values a component detection classified (020's sieve traces).
        MolecularInClassifiedMz = 5,

        // Traces the processing method objects extract: the full scan, and the reference counts of a mass range.
        FullScan = 6,
        ReferenceCounts = 7
    }
}
