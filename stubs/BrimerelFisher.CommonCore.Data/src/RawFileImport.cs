// Stands in for the reading side of the vendor raw file library (BrimerelFisher.Foundation.IO, not
// served by any registry) that import plug-ins use: devices by instrument type, chromatograms of
// detector channels, raw scans, and sequence files. Sequence files are this stand-in's own XML:
//   <Sequence><Row RawFile="run01" Path="folder" SampleName Vial Type Comment/> ...</Sequence>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.IoAdapter;
using Reader = BrimerelFisher.Foundation.IO.RawFile;

namespace BrimerelFisher.Foundation.IO
{
    /// <summary>Kind of a device; the numbering follows Device (AD: analog inputs of the MS, A2D: A/D converter).</summary>
    public enum InstrumentType
    {
        MS = 0,
        Mass = 0,
        AD = 1,
        A2D = 2,
        UV = 3,
        PDA = 4,
        Unknown = 5,
        CyclicVoltametry = 6,
    }

    /// <summary>Kind of detector a run was recorded with (numbered as InstrumentType).</summary>
    public enum XcaliburDetectorType
    {
        MS = 0,
        AD = 1,
        A2D = 2,
        UV = 3,
        PDA = 4,
        Unknown = 5,
        CyclicVoltametry = 6,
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

    /// <summary>What a detector chromatogram holds: one channel of each reading, or the sum of a spectrum.</summary>
    public class ChromatogramSettings
    {
        public enum TraceType
        {
            ChannelA, ChannelB, ChannelC, ChannelD,
            Analog1, Analog2, Analog3, Analog4,
            A2DChannel1, A2DChannel2, A2DChannel3, A2DChannel4,
            TotalAbsorbance,
        }

        public ChromatogramSettings(TraceType trace)
        {
            Trace = trace;
        }

        public TraceType Trace { get; private set; }
    }

    /// <summary>Run summary of the selected device as the file layer gives it.</summary>
    public class FileRunHeader
    {
        public XcaliburDetectorType EnumVirtualDeviceType { get; internal set; }
        public double MaxIntegIntensity { get; internal set; }
    }

    /// <summary>Axis labels of the selected device.</summary>
    public class InstrumentId
    {
        public string Xaxis { get; internal set; }
        public string Yaxis { get; internal set; }
    }

    /// <summary>The points of one spectrum.</summary>
    public class ScanData
    {
        public double[] PositionsArray { get; internal set; }
        public double[] IntensitiesArray { get; internal set; }
    }

    /// <summary>A scan as read from the file.</summary>
    public class RawScanData
    {
        private readonly RawScan m_Scan;

        internal RawScanData(RawScan scan)
        {
            m_Scan = scan;
        }

        public ScanData ToScanData()
        {
            var points = ScanMath.Points(m_Scan.Segmented, m_Scan.Centroids).ToList();
            return new ScanData { PositionsArray = points.Select(p => p.Mass).ToArray(), IntensitiesArray = points.Select(p => p.Intensity).ToArray() };
        }
    }

    /// <summary>One row of a sequence: the sample and the raw file it was acquired to.</summary>
    public class SequenceRow
    {
        internal SequenceRow(XElement e)
        {
            SampleName = Reader.Text(e, "SampleName").Length > 0 ? Reader.Text(e, "SampleName") : Reader.Text(e, "Name");
            Vial = Reader.Text(e, "Vial");
            Comment = Reader.Text(e, "Comment");
            Sample = Reader.Enum<SampleType>(e, "Type");
            Path = Reader.Text(e, "Path");
            RawFile = Reader.Text(e, "RawFile");
        }

        public string SampleName { get; private set; }
        public string Vial { get; private set; }
        public string Comment { get; private set; }
        public SampleType Sample { get; private set; }
        public string Path { get; private set; }
        public string RawFile { get; private set; }
    }

    public class Sequence
    {
        private List<SequenceRow> m_Rows = new List<SequenceRow>();

        public string FileName { get; private set; }

        public int RowCount
        {
            get { return m_Rows.Count; }
        }

        public SequenceRow GetRow(int index)
        {
            return m_Rows[index];
        }

        /// <summary>Reads a sequence file; false when it cannot be read or is none.</summary>
        public bool Open(string fileName)
        {
            try
            {
                var root = XDocument.Load(fileName).Root;
                if (root.Name != "Sequence") return false;
                m_Rows = root.Elements("Row").Select(r => new SequenceRow(r)).ToList();
                FileName = fileName;
                return true;
            }
            catch (Exception e) when (e is XmlException || e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    public partial class RawFile
    {
        public DateTime CreationDate { get; private set; }

        public string CreatorId { get; private set; }

        /// <summary>The sequence row the file was acquired from (its Sample), or null.</summary>
        public SequenceRow SeqRow { get; private set; }

        public int InstrumentCount
        {
            get { return Devices.Count; }
        }

        public int GetInstrumentCountOfType(InstrumentType type)
        {
            return Devices.Count(d => (int)d.Type == (int)type);
        }

        /// <summary>Selects the <paramref name="index"/>-th device (1-based) of a type.</summary>
        public void SelectInstrument(InstrumentType type, int index)
        {
            var device = index < 1 ? null : Devices.Where(d => (int)d.Type == (int)type).ElementAtOrDefault(index - 1);
            if (device == null)
            {
                throw new ArgumentOutOfRangeException("index", index, "The file has no such " + type + " device.");
            }
            Selected = device;
        }

        public FileRunHeader GetRunHeader()
        {
            return new FileRunHeader
            {
                EnumVirtualDeviceType = (XcaliburDetectorType)(int)SelectedDevice.Type,
                MaxIntegIntensity = SelectedDevice.Header.MaxIntegratedIntensity,
            };
        }

        public InstrumentId GetInstID()
        {
            return new InstrumentId { Xaxis = SelectedDevice.XAxis, Yaxis = SelectedDevice.YAxis };
        }

        public RawScanData GetRawScan(int scanNumber)
        {
            return new RawScanData(SelectedDevice.Scan(scanNumber));
        }

        public double RTFromScanNumber(int scanNumber)
        {
            return SelectedDevice.Scan(scanNumber).Time;
        }

        /// <summary>
        /// One trace per setting over all scans of the selected device: a channel trace takes that
        /// channel of each reading (readings without it give no point), total absorbance the sum of each spectrum.
        /// </summary>
        public ChromatogramData GetChromatogramData(ChromatogramSettings[] settings)
        {
            var data = new ChromatogramData(settings.Length);
            for (int t = 0; t < settings.Length; t++)
            {
                var points = new List<(double Time, double Value, int Scan)>();
                for (int n = 1; n <= SelectedDevice.Scans.Count; n++)
                {
                    var scan = SelectedDevice.Scans[n - 1];
                    var values = ScanMath.Points(scan.Segmented, scan.Centroids).Select(p => p.Intensity).ToList();
                    int channel = (int)settings[t].Trace % 4;
                    if (settings[t].Trace == ChromatogramSettings.TraceType.TotalAbsorbance)
                    {
                        points.Add((scan.Time, values.Sum(), n));
                    }
                    else if (channel < values.Count)
                    {
                        points.Add((scan.Time, values[channel], n));
                    }
                }
                data.PositionsArray[t] = points.Select(p => p.Time).ToArray();
                data.IntensitiesArray[t] = points.Select(p => p.Value).ToArray();
                data.ScanNumbersArray[t] = points.Select(p => p.Scan).ToArray();
            }
            return data;
        }
    }
}
