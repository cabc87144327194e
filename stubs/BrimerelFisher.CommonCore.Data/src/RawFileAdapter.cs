// Stands in for the adapter of the vendor raw file library (BrimerelFisher.Foundation.IoAdapter, not
// served by any registry): IRawData over an open RawFile (this stand-in's own format, see RawFile.cs).
// Reads apply to the selected device; statistics, run headers and chromatograms are computed from
// its scans.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.IO;

namespace BrimerelFisher.Foundation.IoAdapter
{
    public class RawFileAdapter : IRawData
    {
        private InstrumentSelection m_Selection;

        public RawFile DataStream { get; set; }

        /// <summary>This reader parses its numbers culture-invariantly, so every locale is supported.</summary>
        public static bool CheckLocale()
        {
            return true;
        }

        public void Close()
        {
            DataStream.Close();
            m_Selection = null;
        }

        public void Dispose()
        {
            Close();
        }

        private RawDevice Selected
        {
            get { return DataStream.SelectedDevice; }
        }

        public int InstrumentCount
        {
            get { return DataStream.Devices.Count; }
        }

        /// <summary>Type of the device at <paramref name="index"/> (0-based, in file order).</summary>
        public Device GetInstrumentType(int index)
        {
            return DataStream.Devices[index].Type;
        }

        public int GetInstrumentCountOfType(Device type)
        {
            return DataStream.Devices.Count(d => d.Type == type);
        }

        /// <summary>Selects the <paramref name="index"/>-th device (1-based) of a type.</summary>
        public void SelectInstrument(Device type, int index)
        {
            var device = index < 1 ? null : DataStream.Devices.Where(d => d.Type == type).ElementAtOrDefault(index - 1);
            if (device == null)
            {
                throw new ArgumentOutOfRangeException("index", index, "The file has no such " + type + " device.");
            }
            DataStream.Selected = device;
            m_Selection = new InstrumentSelection(type, index);
        }

        public InstrumentSelection SelectedInstrument
        {
            get { return m_Selection; }
        }

        public InstrumentData GetInstrumentData()
        {
            return Selected.Data;
        }

        public RunHeader RunHeader
        {
            get { return Selected.Header; }
        }

        public SampleInformation SampleInformation
        {
            get { return DataStream.Sample; }
        }

        public bool IncludeReferenceAndExceptionData { get; set; }

        /// <summary>A copy of the scan's statistics (callers may change it), or null for no such scan.</summary>
        public ScanStatistics GetScanStatsForScanNumber(int scanNumber)
        {
            var all = Selected.Statistics;
            return scanNumber < 1 || scanNumber > all.Length ? null : all[scanNumber - 1].Clone();
        }

        /// <summary>The scan's segments; a scan stored as centroids only gives them as one segment.</summary>
        public SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics stats)
        {
            var result = SegmentsOf(scanNumber);
            result.ScanNumber = scanNumber;
            return result;
        }

        private SegmentedScan SegmentsOf(int scanNumber)
        {
            var scan = Selected.Scan(scanNumber);
            if (scan.Segmented != null || scan.Centroids == null)
            {
                return scan.Segmented ?? new SegmentedScan
                {
                    Positions = new double[0], Intensities = new double[0], Flags = new PeakOptions[0],
                    Ranges = new Range[0], SegmentSizes = new int[0],
                };
            }
            var c = scan.Centroids;
            return new SegmentedScan
            {
                Positions = c.Masses, Intensities = c.Intensities, Flags = c.Flags, SegmentSizes = new[] { c.Length },
                Ranges = new[] { new Range(c.Length > 0 ? c.Masses.Min() : 0, c.Length > 0 ? c.Masses.Max() : 0) },
            };
        }

        /// <summary>The scan's centroids (without reference and exception peaks unless asked); empty when it has none.</summary>
        public CentroidStream GetCentroidStream(int scanNumber, bool includeReferenceAndExceptionPeaks)
        {
            var c = Selected.Scan(scanNumber).Centroids;
            if (c == null) return new CentroidStream { ScanNumber = scanNumber };
            c.ScanNumber = scanNumber;
            if (includeReferenceAndExceptionPeaks) return c;
            var keep = Enumerable.Range(0, c.Length).Where(i => !ScanMath.IsReference(c.Flags[i])).ToArray();
            Func<double[], double[]> pick = values => keep.Select(i => values[i]).ToArray();
            return new CentroidStream
            {
                Length = keep.Length, Masses = pick(c.Masses), Intensities = pick(c.Intensities),
                Resolutions = pick(c.Resolutions), Noises = pick(c.Noises), Baselines = pick(c.Baselines),
                Charges = pick(c.Charges), Coefficients = c.Coefficients, Flags = keep.Select(i => c.Flags[i]).ToArray(),
                ScanNumber = scanNumber,
            };
        }

        /// <summary>The scan whose start time is nearest to <paramref name="time"/> (the earlier on a tie); -1 without scans.</summary>
        public int ScanNumberFromRetentionTime(double time)
        {
            var scans = Selected.Scans;
            int best = -1;
            for (int n = 1; n <= scans.Count; n++)
            {
                if (best < 0 || Math.Abs(scans[n - 1].Time - time) < Math.Abs(scans[best - 1].Time - time)) best = n;
            }
            return best;
        }

        public double RetentionTimeFromScanNumber(int scanNumber)
        {
            return Selected.Scan(scanNumber).Time;
        }

        public string[] GetAutoFilters()
        {
            return Selected.Filters.ToArray();
        }

        public IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan)
        {
            return GetChromatogramData(settings, startScan, endScan, null);
        }

        /// <summary>
        /// One trace per setting over scans <paramref name="startScan"/> to <paramref name="endScan"/>
        /// (-1: the first resp. last scan) that pass the setting's filter.
        /// </summary>
        public IChromatogramData GetChromatogramData(IChromatogramSettings[] settings, int startScan, int endScan, MassOptions toleranceOptions)
        {
            var device = Selected;
            int first = Math.Max(startScan < 0 ? 1 : startScan, 1);
            int last = Math.Min(endScan < 0 ? device.Scans.Count : endScan, device.Scans.Count);
            var data = new ChromatogramData(settings.Length);
            for (int t = 0; t < settings.Length; t++)
            {
                var setting = settings[t];
                var filter = ScanDefinition.FromString(setting.Filter ?? string.Empty);
                var times = new List<double>();
                var values = new List<double>();
                var numbers = new List<int>();
                for (int n = first; n <= last; n++)
                {
                    var scan = device.Scans[n - 1];
                    if (!filter.Match(ScanDefinition.FromString(scan.Filter), toleranceOptions)
                        || !ScanMath.HasPrecursor(setting, scan.Filter, toleranceOptions))
                    {
                        continue;
                    }
                    times.Add(scan.Time + setting.DelayInMin);
                    values.Add(ScanMath.TraceValue(setting, scan, toleranceOptions, device.MassResolution));
                    numbers.Add(n);
                }
                data.PositionsArray[t] = times.ToArray();
                data.IntensitiesArray[t] = values.ToArray();
                data.ScanNumbersArray[t] = numbers.ToArray();
            }
            return new WrappedChromatogramData(data);
        }

        public HeaderItem[] GetTuneDataHeaderInformation()
        {
            return Selected.Tune.Header;
        }

        public int GetTuneDataCount()
        {
            return Selected.Tune.Entries.Count;
        }

        public TuneDataValues GetTuneDataValues(int index, bool formatted)
        {
            return new TuneDataValues { Values = Selected.Tune.Values(index, formatted) };
        }

        public HeaderItem[] GetStatusLogHeaderInformation()
        {
            return Selected.StatusLog.Header;
        }

        public int GetStatusLogEntriesCount()
        {
            return Selected.StatusLog.Entries.Count;
        }

        public StatusLogValues GetStatusLogValues(int index, bool formatted)
        {
            return new StatusLogValues { RetentionTime = Selected.StatusLog.Times[index], Values = Selected.StatusLog.Values(index, formatted) };
        }

        public int InstrumentMethodsCount
        {
            get { return DataStream.Methods.Count; }
        }

        public string GetInstrumentMethod(int index)
        {
            return DataStream.Methods[index];
        }

        /// <summary>Reads the file again (it may have grown) and selects the same device; false when that fails.</summary>
        public bool RefreshViewOfFile()
        {
            if (!DataStream.Open(DataStream.FileName)) return false;
            if (m_Selection != null && GetInstrumentCountOfType(m_Selection.DeviceType) >= m_Selection.InstrumentIndex)
            {
                SelectInstrument(m_Selection.DeviceType, m_Selection.InstrumentIndex);
            }
            return true;
        }
    }

    /// <summary>A file layer chromatogram seen as IChromatogramData.</summary>
    public class WrappedChromatogramData : IChromatogramData
    {
        private readonly ChromatogramData m_Data;

        public WrappedChromatogramData(ChromatogramData data)
        {
            m_Data = data;
        }

        public int Length { get { return m_Data.Length; } }

        public double[][] PositionsArray { get { return m_Data.PositionsArray; } }

        public double[][] IntensitiesArray { get { return m_Data.IntensitiesArray; } }

        public int[][] ScanNumbersArray { get { return m_Data.ScanNumbersArray; } }
    }

    /// <summary>What is computed from scan data: statistics, run headers, trace values.</summary>
    internal static class ScanMath
    {
        private static readonly Regex s_Precursor = new Regex(@"(\d+(?:\.\d+)?)@");

        public static bool IsReference(PeakOptions flags)
        {
            return (flags & (PeakOptions.Reference | PeakOptions.Exception)) != 0;
        }

        /// <summary>The peaks of a scan: its segmented data, or its centroids when it has none.</summary>
        public static IEnumerable<(double Mass, double Intensity, PeakOptions Flags)> Points(SegmentedScan segmented, CentroidStream centroids)
        {
            var masses = segmented != null ? segmented.Positions : centroids != null ? centroids.Masses : null;
            if (masses == null) yield break;
            var intensities = segmented != null ? segmented.Intensities : centroids.Intensities;
            var flags = segmented != null ? segmented.Flags : centroids.Flags;
            for (int i = 0; i < masses.Length; i++)
            {
                yield return (masses[i], intensities[i], flags != null && i < flags.Length ? flags[i] : PeakOptions.None);
            }
        }

        public static ScanStatistics Statistics(int scanNumber, double time, string scanType, int packetType, Device device,
            IList<string> filters, SegmentedScan segmented, CentroidStream centroids)
        {
            var points = Points(segmented, centroids).ToList();
            var stats = new ScanStatistics
            {
                ScanNumber = scanNumber, StartTime = time, ScanType = scanType, PacketType = packetType,
                PacketCount = points.Count, TIC = points.Sum(p => p.Intensity),
                IsCentroidScan = segmented == null && centroids != null,
                ScanEventNumber = filters.IndexOf(scanType) + 1,
                SegmentNumber = segmented != null ? segmented.SegmentSizes.Length : points.Count > 0 ? 1 : 0,
            };
            if (points.Count > 0)
            {
                var basePeak = points.Aggregate((a, b) => b.Intensity > a.Intensity ? b : a);
                stats.BasePeakMass = basePeak.Mass;
                stats.BasePeakIntensity = basePeak.Intensity;
            }
            if (segmented != null && segmented.Ranges.Length > 0)
            {
                stats.LowMass = segmented.Ranges.Min(r => r.Low);
                stats.HighMass = segmented.Ranges.Max(r => r.High);
            }
            else if (points.Count > 0)
            {
                stats.LowMass = points.Min(p => p.Mass);
                stats.HighMass = points.Max(p => p.Mass);
            }
            if (device != Device.MS)
            {
                // Spectra of optical detectors run over wavelengths, one channel a point.
                stats.ShortWavelength = stats.LowMass;
                stats.LongWavelength = stats.HighMass;
                stats.NumberOfChannels = points.Count;
            }
            return stats;
        }

        public static RunHeader Header(RawDevice device)
        {
            var stats = device.Statistics;
            return new RunHeader
            {
                FirstSpectrum = 1, LastSpectrum = stats.Length,
                StartTime = stats.Length > 0 ? stats[0].StartTime : 0,
                EndTime = stats.Length > 0 ? stats[stats.Length - 1].StartTime : 0,
                LowMass = stats.Length > 0 ? stats.Min(s => s.LowMass) : 0,
                HighMass = stats.Length > 0 ? stats.Max(s => s.HighMass) : 0,
                MaxIntensity = stats.Length > 0 ? (int)stats.Max(s => s.BasePeakIntensity) : 0,
                MaxIntegratedIntensity = stats.Length > 0 ? stats.Max(s => s.TIC) : 0,
                ExpectedRuntime = device.ExpectedRuntime, MassResolution = device.MassResolution,
                ToleranceUnit = device.ToleranceUnit,
            };
        }

        /// <summary>A fragment trace with a fragment mass takes only scans with that precursor mass.</summary>
        public static bool HasPrecursor(IChromatogramSettings setting, string scanType, MassOptions options)
        {
            if (setting.Trace != TraceType.Fragment || setting.FragmentMass <= 0) return true;
            double tolerance = Math.Max(ScanDefinition.Tolerance(setting.FragmentMass, options), 0.005);
            return s_Precursor.Matches(scanType).Cast<Match>().Any(
                m => Math.Abs(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) - setting.FragmentMass) <= tolerance);
        }

        /// <summary>
        /// The value of one scan in a trace: TIC the sum of all peaks; base peak the largest peak in
        /// the mass ranges (all peaks without ranges); mass range and fragment the sum in the ranges.
        /// A range is widened by the tolerance, a single mass without options by half the mass resolution.
        /// </summary>
        public static double TraceValue(IChromatogramSettings setting, RawScan scan, MassOptions options, double massResolution)
        {
            var ranges = (setting.MassRanges ?? new Range[0]).Where(r => r != null).ToArray();
            var points = Points(scan.Segmented, scan.Centroids).Where(p => setting.IncludeReference || !IsReference(p.Flags));
            if (setting.Trace != TraceType.TIC && ranges.Length > 0)
            {
                points = points.Where(p => ranges.Any(r =>
                {
                    double tolerance = options != null ? ScanDefinition.Tolerance(p.Mass, options) : r.Low == r.High ? massResolution / 2 : 0;
                    return p.Mass >= r.Low - tolerance && p.Mass <= r.High + tolerance;
                }));
            }
            var intensities = points.Select(p => p.Intensity).ToList();
            if (setting.Trace == TraceType.BasePeak) return intensities.Count > 0 ? intensities.Max() : 0;
            return intensities.Sum();
        }
    }
}
