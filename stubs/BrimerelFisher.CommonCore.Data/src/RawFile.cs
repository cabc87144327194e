// Stands in for the file layer of the vendor raw file library (BrimerelFisher.Foundation.IO, not
// served by any registry). It reads this stand-in's own raw file format, an XML document:
//   <RawFile Version="1" Created="..." Creator="...">
//     <Sample Name Id Vial Comment Barcode BarcodeStatus Type ... ><UserText>..</UserText></Sample>
//     <Method>instrument method text</Method> ...
//     <Device Type="MS|MSAnalog|Analog|UV|Pda|Other" Name Model SerialNumber SoftwareVersion
//             HardwareVersion Units ToleranceUnit MassResolution ExpectedRuntime>
//       <ChannelLabel>..</ChannelLabel> ...
//       <Tune|StatusLog><Item Label Type Precision Scientific/>.. <Entry Time><Value>..</Value></Entry>..</..>
//       <Scan Time Filter PacketType>
//         <Segment Low High Positions Intensities [Flags]/> ...
//         <Centroids Masses Intensities [Resolutions Noises Baselines Charges Coefficients Flags]/>
//       </Scan> ...
//     </Device> ...
//   </RawFile>
// The root may carry Created (date) and Creator; Sample also gives the file's sequence row; a
// device may carry XAxis and YAxis labels.
// Number lists are separated by white space and written in the invariant culture; flags are
// PeakOptions names or values. Statistics, run headers and filters are computed from the scans.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.Foundation.IO
{
    public partial class RawFile : IDisposable
    {
        /// <summary>Newest format version this reader understands.</summary>
        internal const int FormatVersion = 1;

        /// <summary>Error codes: the file cannot be read, is no raw file, or was written by a newer version.</summary>
        internal const int ErrorCannotRead = 1, ErrorNotRawFile = 2, ErrorNewerVersion = 50;

        public RawFile()
        {
            Close();
        }

        public RawFile(string fileName)
        {
            Open(fileName);
        }

        public bool IsOpen { get; private set; }

        public bool IsError { get; private set; }

        public int ErrorCode { get; private set; }

        public string ErrorMessage { get; private set; }

        public string FileName { get; private set; }

        internal SampleInformation Sample { get; private set; }

        internal List<string> Methods { get; private set; }

        internal List<RawDevice> Devices { get; private set; }

        /// <summary>The device reads apply to (null until one is selected).</summary>
        internal RawDevice Selected { get; set; }

        /// <summary>Reads the whole file; on failure sets the error state and returns false.</summary>
        public bool Open(string fileName)
        {
            FileName = fileName;
            IsOpen = false;
            XElement root;
            try
            {
                root = XDocument.Load(fileName).Root;
            }
            catch (XmlException e)
            {
                return Fail(ErrorNotRawFile, e.Message);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Fail(ErrorCannotRead, e.Message);
            }

            if (root.Name != "RawFile")
            {
                return Fail(ErrorNotRawFile, fileName + " is not a raw file.");
            }
            if (Int(root, "Version", 1) > FormatVersion)
            {
                return Fail(ErrorNewerVersion, fileName + " was written by a newer version.");
            }

            var created = root.Attribute("Created");
            CreationDate = created != null ? DateTime.Parse(created.Value, CultureInfo.InvariantCulture) : File.GetLastWriteTime(fileName);
            CreatorId = Text(root, "Creator");
            SeqRow = root.Element("Sample") == null ? null : new SequenceRow(root.Element("Sample"));
            Sample = ReadSample(root.Element("Sample"));
            Methods = root.Elements("Method").Select(m => m.Value).ToList();
            Devices = root.Elements("Device").Select(d => new RawDevice(d)).ToList();
            Selected = null;
            IsError = false;
            ErrorCode = 0;
            ErrorMessage = null;
            IsOpen = true;
            return true;
        }

        private bool Fail(int code, string message)
        {
            IsError = true;
            ErrorCode = code;
            ErrorMessage = message;
            return false;
        }

        public void Close()
        {
            IsOpen = false;
            Methods = new List<string>();
            Devices = new List<RawDevice>();
            Selected = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>The nearest scan before <paramref name="scanNumber"/> that passes the filter, or -1.</summary>
        public int GetPrevScanIndex(int scanNumber, ScanFilter filter)
        {
            for (int n = Math.Min(scanNumber - 1, SelectedDevice.Scans.Count); n >= 1; n--)
            {
                if (filter.Matches(SelectedDevice.Scans[n - 1].Filter)) return n;
            }
            return -1;
        }

        /// <summary>The nearest scan after <paramref name="scanNumber"/> that passes the filter, or -1.</summary>
        public int GetNextScanIndex(int scanNumber, ScanFilter filter)
        {
            for (int n = Math.Max(scanNumber + 1, 1); n <= SelectedDevice.Scans.Count; n++)
            {
                if (filter.Matches(SelectedDevice.Scans[n - 1].Filter)) return n;
            }
            return -1;
        }

        internal RawDevice SelectedDevice
        {
            get
            {
                if (Selected == null) throw new InvalidOperationException("No instrument is selected.");
                return Selected;
            }
        }

        private static SampleInformation ReadSample(XElement e)
        {
            e = e ?? new XElement("Sample");
            return new SampleInformation
            {
                SampleName = Text(e, "Name"), SampleId = Text(e, "Id"), Comment = Text(e, "Comment"),
                Vial = Text(e, "Vial"), Barcode = Text(e, "Barcode"),
                BarcodeStatus = Enum<BarcodeStatusType>(e, "BarcodeStatus"), SampleType = Enum<CommonCore.Data.Business.SampleType>(e, "Type"),
                CalibrationLevel = Text(e, "CalibrationLevel"), CalibrationFile = Text(e, "CalibrationFile"),
                InstrumentMethodFile = Text(e, "InstrumentMethod"), ProcessingMethodFile = Text(e, "ProcessingMethod"),
                RawFileName = Text(e, "RawFileName"), Path = Text(e, "Path"), RowNumber = Int(e, "Row", 0),
                InjectionVolume = Number(e, "InjectionVolume", 0), DilutionFactor = Number(e, "DilutionFactor", 1),
                IstdAmount = Number(e, "IstdAmount", 0), SampleVolume = Number(e, "Volume", 0),
                SampleWeight = Number(e, "Weight", 0),
                UserText = e.Elements("UserText").Select(u => u.Value).ToArray(),
            };
        }

        internal static string Text(XElement e, string name)
        {
            var a = e.Attribute(name);
            return a == null ? string.Empty : a.Value;
        }

        internal static int Int(XElement e, string name, int missing)
        {
            var a = e.Attribute(name);
            return a == null ? missing : int.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static double Number(XElement e, string name, double missing)
        {
            var a = e.Attribute(name);
            return a == null ? missing : double.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        internal static T Enum<T>(XElement e, string name)
        {
            var a = e.Attribute(name);
            return a == null ? default(T) : (T)System.Enum.Parse(typeof(T), a.Value, true);
        }

        /// <summary>The white-space separated numbers of an attribute; null when it is missing.</summary>
        internal static double[] Numbers(XElement e, string name)
        {
            var a = e.Attribute(name);
            return a == null ? null : Split(a.Value).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        internal static PeakOptions[] Flags(XElement e, string name, int count)
        {
            var a = e.Attribute(name);
            return a == null
                ? new PeakOptions[count]
                : Split(a.Value).Select(v => (PeakOptions)System.Enum.Parse(typeof(PeakOptions), v, true)).ToArray();
        }

        private static string[] Split(string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>One device of a raw file with its scans and logs.</summary>
    internal class RawDevice
    {
        public RawDevice(XElement e)
        {
            Type = RawFile.Enum<Device>(e, "Type");
            XAxis = RawFile.Text(e, "XAxis");
            YAxis = RawFile.Text(e, "YAxis");
            Data = new InstrumentData
            {
                Name = RawFile.Text(e, "Name"), Model = RawFile.Text(e, "Model"), SerialNumber = RawFile.Text(e, "SerialNumber"),
                SoftwareVersion = RawFile.Text(e, "SoftwareVersion"), HardwareVersion = RawFile.Text(e, "HardwareVersion"),
                ChannelLabels = e.Elements("ChannelLabel").Select(c => c.Value).ToArray(),
                Units = RawFile.Enum<DataUnits>(e, "Units"),
            };
            ToleranceUnit = RawFile.Enum<ToleranceUnits>(e, "ToleranceUnit");
            MassResolution = RawFile.Number(e, "MassResolution", 0);
            ExpectedRuntime = RawFile.Number(e, "ExpectedRuntime", 0);
            Tune = new RawLog(e.Element("Tune"));
            StatusLog = new RawLog(e.Element("StatusLog"));
            Scans = e.Elements("Scan").Select(s => new RawScan(s)).ToList();
            Filters = Scans.Select(s => s.Filter).Where(f => f.Length > 0).Distinct().ToList();
        }

        public Device Type { get; private set; }
        public string XAxis { get; private set; }
        public string YAxis { get; private set; }
        public InstrumentData Data { get; private set; }
        public ToleranceUnits ToleranceUnit { get; private set; }
        public double MassResolution { get; private set; }
        public double ExpectedRuntime { get; private set; }
        public RawLog Tune { get; private set; }
        public RawLog StatusLog { get; private set; }
        public List<RawScan> Scans { get; private set; }

        /// <summary>The distinct scan filters in the order they first occur.</summary>
        public List<string> Filters { get; private set; }

        private ScanStatistics[] m_Statistics;
        private RunHeader m_Header;

        /// <summary>The statistics of the scans, computed on first use.</summary>
        public ScanStatistics[] Statistics
        {
            get
            {
                return m_Statistics ?? (m_Statistics = Scans.Select((s, i) => IoAdapter.ScanMath.Statistics(
                    i + 1, s.Time, s.Filter, s.PacketType, Type, Filters, s.Segmented, s.Centroids)).ToArray());
            }
        }

        public RunHeader Header
        {
            get { return m_Header ?? (m_Header = IoAdapter.ScanMath.Header(this)); }
        }

        public RawScan Scan(int scanNumber)
        {
            if (scanNumber < 1 || scanNumber > Scans.Count)
            {
                throw new ArgumentOutOfRangeException("scanNumber", scanNumber, "No such scan.");
            }
            return Scans[scanNumber - 1];
        }
    }

    /// <summary>One scan as stored: time, filter and its segmented and centroid data.</summary>
    internal class RawScan
    {
        public RawScan(XElement e)
        {
            Time = RawFile.Number(e, "Time", 0);
            Filter = RawFile.Text(e, "Filter");
            PacketType = RawFile.Int(e, "PacketType", 0);
            var segments = e.Elements("Segment").ToList();
            if (segments.Count > 0)
            {
                var positions = segments.Select(s => RawFile.Numbers(s, "Positions") ?? new double[0]).ToList();
                Segmented = new SegmentedScan
                {
                    Positions = positions.SelectMany(p => p).ToArray(),
                    Intensities = segments.SelectMany(s => RawFile.Numbers(s, "Intensities") ?? new double[0]).ToArray(),
                    Flags = segments.Select((s, i) => RawFile.Flags(s, "Flags", positions[i].Length)).SelectMany(f => f).ToArray(),
                    Ranges = segments.Select(s => new Range(RawFile.Number(s, "Low", 0), RawFile.Number(s, "High", 0))).ToArray(),
                    SegmentSizes = positions.Select(p => p.Length).ToArray(),
                };
            }
            var c = e.Element("Centroids");
            if (c != null)
            {
                var masses = RawFile.Numbers(c, "Masses") ?? new double[0];
                Func<string, double[]> column = name => RawFile.Numbers(c, name) ?? new double[masses.Length];
                Centroids = new CentroidStream
                {
                    Length = masses.Length, Masses = masses, Intensities = column("Intensities"),
                    Resolutions = column("Resolutions"), Noises = column("Noises"), Baselines = column("Baselines"),
                    Charges = column("Charges"), Coefficients = RawFile.Numbers(c, "Coefficients") ?? new double[0],
                    Flags = RawFile.Flags(c, "Flags", masses.Length),
                };
            }
        }

        public double Time { get; private set; }
        public string Filter { get; private set; }
        public int PacketType { get; private set; }
        public SegmentedScan Segmented { get; private set; }
        public CentroidStream Centroids { get; private set; }
    }

    /// <summary>A tune data or status log table: the value headers and the entries.</summary>
    internal class RawLog
    {
        public RawLog(XElement e)
        {
            e = e ?? new XElement("Log");
            Header = e.Elements("Item").Select(i => new HeaderItem
            {
                Label = RawFile.Text(i, "Label"), DataType = RawFile.Enum<GenericDataTypes>(i, "Type"),
                StringLengthOrPrecision = RawFile.Int(i, "Precision", 0),
                IsScientificNotation = RawFile.Text(i, "Scientific") == "true",
            }).ToArray();
            Times = e.Elements("Entry").Select(x => RawFile.Number(x, "Time", 0)).ToList();
            Entries = e.Elements("Entry").Select(x => x.Elements("Value").Select(v => v.Value).ToArray()).ToList();
        }

        public HeaderItem[] Header { get; private set; }
        public List<double> Times { get; private set; }
        public List<string[]> Entries { get; private set; }

        /// <summary>The values of entry <paramref name="index"/>; formatted as their headers say when asked.</summary>
        public string[] Values(int index, bool formatted)
        {
            var values = Entries[index];
            if (!formatted) return values;
            var result = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                var item = i < Header.Length ? Header[i] : new HeaderItem();
                double number;
                if (item.DataType == GenericDataTypes.Float
                    && double.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    string format = (item.IsScientificNotation ? "E" : "F") + item.StringLengthOrPrecision;
                    result[i] = number.ToString(format, CultureInfo.InvariantCulture);
                }
                else if (item.DataType == GenericDataTypes.Text && item.StringLengthOrPrecision > 0
                    && values[i].Length > item.StringLengthOrPrecision)
                {
                    result[i] = values[i].Substring(0, item.StringLengthOrPrecision);
                }
                else
                {
                    result[i] = values[i];
                }
            }
            return result;
        }
    }

    /// <summary>Chromatogram traces: per trace the times, intensities and scan numbers of its points.</summary>
    public class ChromatogramData
    {
        public ChromatogramData(int traceCount)
        {
            PositionsArray = new double[traceCount][];
            IntensitiesArray = new double[traceCount][];
            ScanNumbersArray = new int[traceCount][];
            for (int i = 0; i < traceCount; i++)
            {
                SetReadingCount(i, 0);
            }
        }

        public int Length
        {
            get { return PositionsArray.Length; }
        }

        public double[][] PositionsArray { get; private set; }

        public double[][] IntensitiesArray { get; private set; }

        public int[][] ScanNumbersArray { get; private set; }

        /// <summary>Sizes trace <paramref name="trace"/> to <paramref name="count"/> points, keeping those it has.</summary>
        public void SetReadingCount(int trace, int count)
        {
            PositionsArray[trace] = Resize(PositionsArray[trace], count);
            IntensitiesArray[trace] = Resize(IntensitiesArray[trace], count);
            ScanNumbersArray[trace] = Resize(ScanNumbersArray[trace], count);
        }

        private static T[] Resize<T>(T[] values, int count)
        {
            var result = new T[count];
            if (values != null)
            {
                Array.Copy(values, result, Math.Min(count, values.Length));
            }
            return result;
        }
    }
}
