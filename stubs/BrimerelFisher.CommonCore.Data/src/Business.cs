// Stands in for the vendor raw file library BrimerelFisher.CommonCore.Data (not served by any
// registry): the value types its callers read and fill (scans, statistics, headers, settings).
// Only the types and members callers name; enum numbering is this stand-in's own.
namespace BrimerelFisher.CommonCore.Data
{
    /// <summary>Unit of a mass tolerance.</summary>
    public enum ToleranceUnits
    {
        amu = 0,
        mmu = 1,
        ppm = 2,
    }

    /// <summary>Flags of one peak in scan data: saturated, reference (lock mass) and exception peaks.</summary>
    [System.Flags]
    public enum PeakOptions
    {
        None = 0,
        Saturated = 1,
        Exception = 8,
        Reference = 16,
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    using System.Collections.Generic;
    using BrimerelFisher.CommonCore.Data.Interfaces;

    /// <summary>The polarity of the ions of a scan ("+" or "-" in its filter); Any when the filter names none.</summary>
    public enum Polarity
    {
        Positive,
        Negative,
        Any
    }

    /// <summary>Kind of a device in a raw file; the values are the device's slot (0 to 5).</summary>
    public enum Device
    {
        MS = 0,
        MSAnalog = 1,
        Analog = 2,
        UV = 3,
        Pda = 4,
        Other = 5,
    }

    /// <summary>Tolerance mode of a scan (numbering fixed by callers: 0 None, 1 Amu, 2 Mmu, 3 Ppm).</summary>
    public enum ToleranceMode
    {
        None = 0,
        Amu = 1,
        Mmu = 2,
        Ppm = 3,
    }

    /// <summary>Kind of a chromatogram trace (0 to 3 are accepted from clients).</summary>
    public enum TraceType
    {
        MassRange = 0,
        TIC = 1,
        BasePeak = 2,
        Fragment = 3,
    }

    public enum DataUnits
    {
        None = 0,
        AbsorbanceUnits = 1,
        MilliAbsorbanceUnits = 2,
        MicroAbsorbanceUnits = 3,
        Volts = 4,
        MilliVolts = 5,
        MicroVolts = 6,
    }

    /// <summary>Type of a tune data or status log value.</summary>
    public enum GenericDataTypes
    {
        Text = 0,
        Boolean = 1,
        Integer = 2,
        Float = 3,
    }

    public enum SampleType
    {
        Unknown = 0,
        Blank = 1,
        QC = 2,
        StdClear = 3,
        StdUpdate = 4,
        StdBracket = 5,
        StdBracketStart = 6,
        StdBracketEnd = 7,
        Program = 8,
    }

    public enum BarcodeStatusType
    {
        NotRead = 0,
        Read = 1,
        Unreadable = 2,
    }

    /// <summary>A closed interval of masses.</summary>
    public class Range
    {
        public Range(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; private set; }

        public double High { get; private set; }
    }

    /// <summary>How masses are compared: tolerance and the decimals shown.</summary>
    public class MassOptions
    {
        public int Precision { get; set; }

        public double Tolerance { get; set; }

        public ToleranceUnits ToleranceUnits { get; set; }
    }

    /// <summary>Summary of one scan.</summary>
    public class ScanStatistics
    {
        public int ScanNumber { get; set; }
        public double StartTime { get; set; }
        public string ScanType { get; set; }
        public double TIC { get; set; }
        public double BasePeakMass { get; set; }
        public double BasePeakIntensity { get; set; }
        public double LowMass { get; set; }
        public double HighMass { get; set; }
        public double ShortWavelength { get; set; }
        public double LongWavelength { get; set; }
        public bool IsCentroidScan { get; set; }
        public int PacketType { get; set; }
        public int PacketCount { get; set; }
        public int NumberOfChannels { get; set; }
        public int ScanEventNumber { get; set; }
        public int SegmentNumber { get; set; }

        internal ScanStatistics Clone()
        {
            return (ScanStatistics)MemberwiseClone();
        }
    }

    /// <summary>Profile (or centroid) data of a scan in mass segments.</summary>
    public class SegmentedScan
    {
        public int ScanNumber { get; set; }
        public double[] Positions { get; set; }
        public double[] Intensities { get; set; }
        public PeakOptions[] Flags { get; set; }
        public Range[] Ranges { get; set; }
        public int[] SegmentSizes { get; set; }
    }

    /// <summary>Centroided peaks of a scan.</summary>
    public class CentroidStream
    {
        public int ScanNumber { get; set; }
        public int Length { get; set; }
        public double[] Masses { get; set; }
        public double[] Intensities { get; set; }
        public double[] Resolutions { get; set; }
        public double[] Noises { get; set; }
        public double[] Baselines { get; set; }
        public double[] Charges { get; set; }
        public double[] Coefficients { get; set; }
        public PeakOptions[] Flags { get; set; }
    }

    /// <summary>A scan: statistics with its segmented and centroid data.</summary>
    public class Scan
    {
        public ScanStatistics ScanStatistics { get; set; }
        public SegmentedScan SegmentedScan { get; set; }
        public CentroidStream CentroidScan { get; set; }

        /// <summary>Whether the scan has centroided peaks.</summary>
        public bool HasCentroidStream
        {
            get { return CentroidScan != null && CentroidScan.Masses != null && CentroidScan.Masses.Length > 0; }
        }

        public string ScanType { get; set; }
        public ToleranceMode ToleranceUnit { get; set; }
        public double MassResolution { get; set; }

        /// <summary>
        /// The scan with centroids made from its profile points (null without profile points): each local
        /// maximum is a peak, at the intensity-weighted mean mass of its points above half its height, with
        /// the height of its apex. The points of a scan acquired as centroids are taken as they are.
        /// </summary>
        public static Scan ToCentroid(Scan scan)
        {
            if (scan == null || scan.SegmentedScan == null || scan.SegmentedScan.Positions == null ||
                scan.SegmentedScan.Intensities == null || scan.SegmentedScan.Positions.Length == 0)
            {
                return null;
            }
            double[] x = scan.SegmentedScan.Positions;
            double[] y = scan.SegmentedScan.Intensities;
            int n = System.Math.Min(x.Length, y.Length);
            var masses = new System.Collections.Generic.List<double>();
            var intensities = new System.Collections.Generic.List<double>();
            bool centroidScan = scan.ScanStatistics != null && scan.ScanStatistics.IsCentroidScan;
            for (int i = 0; i < n; i++)
            {
                if (centroidScan)
                {
                    masses.Add(x[i]);
                    intensities.Add(y[i]);
                    continue;
                }
                // A flat top counts once, at its first point.
                if (y[i] <= 0 || (i > 0 && y[i - 1] >= y[i]) || (i + 1 < n && y[i + 1] > y[i]))
                {
                    continue;
                }
                double half = y[i] / 2;
                double weight = 0, moment = 0;
                for (int j = i; j >= 0 && y[j] >= half && (j == i || y[j] <= y[j + 1]); j--)
                {
                    weight += y[j];
                    moment += y[j] * x[j];
                }
                for (int j = i + 1; j < n && y[j] >= half && y[j] <= y[j - 1]; j++)
                {
                    weight += y[j];
                    moment += y[j] * x[j];
                }
                masses.Add(moment / weight);
                intensities.Add(y[i]);
            }
            return new Scan
            {
                ScanStatistics = scan.ScanStatistics,
                SegmentedScan = scan.SegmentedScan,
                ScanType = scan.ScanType,
                ToleranceUnit = scan.ToleranceUnit,
                MassResolution = scan.MassResolution,
                CentroidScan = new CentroidStream
                {
                    ScanNumber = scan.SegmentedScan.ScanNumber,
                    Length = masses.Count,
                    Masses = masses.ToArray(),
                    Intensities = intensities.ToArray(),
                },
            };
        }
    }

    /// <summary>Summary of the selected device's run.</summary>
    public class RunHeader
    {
        public int FirstSpectrum { get; set; }
        public int LastSpectrum { get; set; }
        public double StartTime { get; set; }
        public double EndTime { get; set; }
        public double ExpectedRuntime { get; set; }
        public double LowMass { get; set; }
        public double HighMass { get; set; }
        public double MassResolution { get; set; }
        public double MaxIntegratedIntensity { get; set; }
        public int MaxIntensity { get; set; }
        public ToleranceUnits ToleranceUnit { get; set; }
    }

    /// <summary>Identity of a device.</summary>
    public class InstrumentData
    {
        public string Name { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string[] ChannelLabels { get; set; }
        public DataUnits Units { get; set; }
    }

    /// <summary>The device a raw file reads from: its type and 1-based index within that type.</summary>
    public class InstrumentSelection
    {
        public InstrumentSelection(Device deviceType, int instrumentIndex)
        {
            DeviceType = deviceType;
            InstrumentIndex = instrumentIndex;
        }

        public Device DeviceType { get; private set; }

        public int InstrumentIndex { get; private set; }
    }

    /// <summary>Label and format of one tune data or status log value.</summary>
    public class HeaderItem
    {
        public string Label { get; set; }
        public GenericDataTypes DataType { get; set; }
        public int StringLengthOrPrecision { get; set; }
        public bool IsScientificNotation { get; set; }
    }

    public class TuneDataValues
    {
        public string[] Values { get; set; }
    }

    public class StatusLogValues
    {
        public double RetentionTime { get; set; }
        public string[] Values { get; set; }
    }

    /// <summary>The sample a raw file was acquired from.</summary>
    public class SampleInformation
    {
        public string SampleName { get; set; }
        public string SampleId { get; set; }
        public string Comment { get; set; }
        public string Vial { get; set; }
        public string Barcode { get; set; }
        public BarcodeStatusType BarcodeStatus { get; set; }
        public SampleType SampleType { get; set; }
        public string CalibrationLevel { get; set; }
        public string CalibrationFile { get; set; }
        public string InstrumentMethodFile { get; set; }
        public string ProcessingMethodFile { get; set; }
        public string RawFileName { get; set; }
        public string Path { get; set; }
        public int RowNumber { get; set; }
        public double InjectionVolume { get; set; }
        public double DilutionFactor { get; set; }
        public double IstdAmount { get; set; }
        public double SampleVolume { get; set; }
        public double SampleWeight { get; set; }
        public string[] UserText { get; set; }
    }

    /// <summary>What one chromatogram trace sums: trace type, scan filter, mass ranges, delay.</summary>
    public class ChromatogramTraceSettings : IChromatogramSettings
    {
        private readonly List<Range> m_MassRanges = new List<Range>();

        public ChromatogramTraceSettings(TraceType trace)
        {
            Trace = trace;
        }

        public TraceType Trace { get; set; }

        public string Filter { get; set; }

        public double DelayInMin { get; set; }

        public double FragmentMass { get; set; }

        public bool IncludeReference { get; set; }

        /// <summary>Number of mass range slots; growing adds empty slots, shrinking drops the last.</summary>
        public int MassRangeCount
        {
            get { return m_MassRanges.Count; }
            set
            {
                while (m_MassRanges.Count < value) m_MassRanges.Add(null);
                if (m_MassRanges.Count > value) m_MassRanges.RemoveRange(value, m_MassRanges.Count - value);
            }
        }

        public void SetMassRange(int index, Range range)
        {
            m_MassRanges[index] = range;
        }

        public Range[] MassRanges
        {
            get { return m_MassRanges.ToArray(); }
        }
    }
}
