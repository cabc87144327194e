// Stands in for the raw data coclasses of the version 6 type library (CM6SDKLib): a channel's
// signal, a 3D field's spectra, library spectra. They read this stand-in's own store elements:
//   <Channel Name Detector DeviceName DeviceDriver DimensionTime="min" DimensionSignal="mAU" Label
//            Evaluation="0|1" DetectorRangeMax DeviceFactor CreationVersion="6.80" FileFormatVersion
//            Times="t0 t1 .." Values="y0 y1 ..."><MetaData>xml text</MetaData>
//     <Chromatogram DelayTime ...>evaluation results (peaks, baselines)
//       <Result Formula="chm.delayTimeValue" Peak="0" Value/> ...</Chromatogram></Channel>
//   <Field Name Amperometry="0|1" Detector DeviceName DeviceDriver DimensionTime DimensionSignal
//          DimensionWavelength WavelengthMin WavelengthRes WavelengthFactor SignalFactor>
//     <Spectrum Time Invalid="0|1" Values="..."/> ...  <Waveform Time SpectrumIndex Steps/> ...
//   </Field>
//   file Name.lib: <SpecLib><Spectrum Key Name SequencePath SampleRawID RetTime Comment Detector DetectorSerialNo
//          DimensionSignal DimensionWavelength WavelengthMin WavelengthRes WavelengthFactor SignalFactor
//          Values="..."/> ...</SpecLib>
// Number lists are separated by white space, invariant culture. Times are in DimensionTime units.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace CM6SDKLib
{
    /// <summary>
    /// Reads channels, 3D fields and library spectra from XML store elements, one wrapper object
    /// per element. CmRawData and CmLibSpectrum parse their number lists once in the constructor.
    /// CmRawData throws a COMException if a channel's times and values differ in count. CmRawData3d
    /// instead re-parses each spectrum's Values on every call, so WavelengthMax and
    /// ReadRetentionTimesAndSignalRange walk all spectra each time. Its m_Cursor starts at 0 and is
    /// shared by two methods: MoveToSpectrumAtOrBefore positions it, and each
    /// ExtractNextSpectrumAsInt32 reads one spectrum, advances, and throws once past the last. The
    /// whole-number wavelengths there are round((WavelengthMin + i * WavelengthRes) *
    /// WavelengthFactor); with 200, 2 and 10 they come out as 2000, 2020 and so on.
    /// </summary>
    public interface ICmRawData
    {
        CmRawDataReadMode ReadMode { get; set; }
        int FileFormatVersion { get; }
        byte[] ByteArray { get; }
        double TimeStart { get; }
        double TimeEnd { get; }
        double SignalMin { get; }
        double SignalMax { get; }
        double StepMin { get; }
        double StepMax { get; }
        int NPoints { get; }
        string DimensionTime { get; }
        string DimensionSignal { get; }
        string Label { get; }
        int IsEvaluationChannel { get; }
        double DetectorRangeMax { get; }
        double DeviceFactor { get; }
        string MetaData { get; }
        string CreationVersion { get; }
        string Detector { get; }
        string DeviceName { get; }
        string DeviceDriver { get; }
        void GetRawDataRange(out int numberOfPoints, out double[] times, out double[] values, double timeStart, double timeEnd);
    }

    public class CmRawData : ICmRawData
    {
        private readonly XElement m_Element;
        private readonly double[] m_Times;
        private readonly double[] m_Values;

        internal CmRawData(XElement element)
        {
            m_Element = element;
            m_Times = CmStore.Numbers(CmStore.Attr(element, "Times"));
            m_Values = CmStore.Numbers(CmStore.Attr(element, "Values"));
            if (m_Times.Length != m_Values.Length)
            {
                throw new System.Runtime.InteropServices.COMException("The channel's times and values differ in number", unchecked((int)0x8007000D));
            }
        }

        public CmRawDataReadMode ReadMode { get; set; }

        public int FileFormatVersion
        {
            get { return CmStore.Int(m_Element, "FileFormatVersion"); }
        }

        /// <summary>The channel as stored (its XML, UTF-8).</summary>
        public byte[] ByteArray
        {
            get { return Encoding.UTF8.GetBytes(m_Element.ToString(SaveOptions.DisableFormatting)); }
        }

        public double TimeStart { get { return m_Times.Length == 0 ? 0 : m_Times[0]; } }
        public double TimeEnd { get { return m_Times.Length == 0 ? 0 : m_Times[m_Times.Length - 1]; } }
        public double SignalMin { get { return m_Values.Length == 0 ? 0 : m_Values.Min(); } }
        public double SignalMax { get { return m_Values.Length == 0 ? 0 : m_Values.Max(); } }
        public int NPoints { get { return m_Times.Length; } }

        public double StepMin
        {
            get { return m_Times.Length < 2 ? 0 : m_Times.Zip(m_Times.Skip(1), (a, b) => b - a).Min(); }
        }

        public double StepMax
        {
            get { return m_Times.Length < 2 ? 0 : m_Times.Zip(m_Times.Skip(1), (a, b) => b - a).Max(); }
        }

        public string DimensionTime { get { return CmStore.Attr(m_Element, "DimensionTime", "min"); } }
        public string DimensionSignal { get { return CmStore.Attr(m_Element, "DimensionSignal"); } }
        public string Label { get { return CmStore.Attr(m_Element, "Label"); } }
        public int IsEvaluationChannel { get { return CmStore.Int(m_Element, "Evaluation"); } }
        public double DetectorRangeMax { get { return CmStore.Double(m_Element, "DetectorRangeMax"); } }
        public double DeviceFactor { get { return CmStore.Double(m_Element, "DeviceFactor", 1); } }
        public string CreationVersion { get { return CmStore.Attr(m_Element, "CreationVersion", "6.80"); } }
        public string Detector { get { return CmStore.Attr(m_Element, "Detector"); } }
        public string DeviceName { get { return CmStore.Attr(m_Element, "DeviceName"); } }
        public string DeviceDriver { get { return CmStore.Attr(m_Element, "DeviceDriver"); } }

        public string MetaData
        {
            get
            {
                var metadata = m_Element.Element("MetaData");
                return metadata == null ? string.Empty : metadata.Value;
            }
        }

        /// <summary>The points whose time lies in the range (both ends included).</summary>
        public void GetRawDataRange(out int numberOfPoints, out double[] times, out double[] values, double timeStart, double timeEnd)
        {
            var indices = Enumerable.Range(0, m_Times.Length).Where(i => m_Times[i] >= timeStart && m_Times[i] <= timeEnd).ToList();
            times = indices.Select(i => m_Times[i]).ToArray();
            values = indices.Select(i => m_Values[i]).ToArray();
            numberOfPoints = indices.Count;
        }
    }

    /// <summary>The evaluation results of a chromatogram, as XML.</summary>
    public class CmChromatogram
    {
        internal CmChromatogram(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        /// <summary>The results; a chromatogram not evaluated yet has an empty Chromatogram element.</summary>
        public string Data()
        {
            return (Element ?? new XElement("Chromatogram")).ToString(SaveOptions.DisableFormatting);
        }
    }

    public interface ICmRawData3d
    {
        string Detector { get; }
        string DeviceName { get; }
        string DeviceDriver { get; }
    }

    /// <summary>A 3D field with a read cursor over its spectra.</summary>
    public class CmRawData3d : ICmRawData3d
    {
        private readonly XElement m_Element;
        private readonly List<XElement> m_Spectra;
        private readonly List<XElement> m_Waveforms;
        private int m_Cursor;

        internal CmRawData3d(XElement element)
        {
            m_Element = element;
            m_Spectra = element.Elements("Spectrum").ToList();
            m_Waveforms = element.Elements("Waveform").ToList();
        }

        public string Detector { get { return CmStore.Attr(m_Element, "Detector"); } }
        public string DeviceName { get { return CmStore.Attr(m_Element, "DeviceName"); } }
        public string DeviceDriver { get { return CmStore.Attr(m_Element, "DeviceDriver"); } }
        public string DimensionTime { get { return CmStore.Attr(m_Element, "DimensionTime", "min"); } }
        public string DimensionSignal { get { return CmStore.Attr(m_Element, "DimensionSignal"); } }
        public string DimensionWavelength { get { return CmStore.Attr(m_Element, "DimensionWavelength", "nm"); } }
        public int Is3DAmperometry { get { return CmStore.Int(m_Element, "Amperometry"); } }
        public double WavelengthFactor { get { return CmStore.Double(m_Element, "WavelengthFactor", 1); } }
        public double SignalFactor { get { return CmStore.Double(m_Element, "SignalFactor", 1); } }
        public double WavelengthMin { get { return CmStore.Double(m_Element, "WavelengthMin"); } }
        public double WavelengthRes { get { return CmStore.Double(m_Element, "WavelengthRes", 1); } }

        public double WavelengthMax
        {
            get
            {
                int points = m_Spectra.Count == 0 ? 0 : m_Spectra.Max(s => CmStore.Numbers(CmStore.Attr(s, "Values")).Length);
                return WavelengthMin + Math.Max(0, points - 1) * WavelengthRes;
            }
        }

        public double TimeStart { get { return m_Spectra.Count == 0 ? 0 : Time(m_Spectra[0]); } }
        public double TimeEnd { get { return m_Spectra.Count == 0 ? 0 : Time(m_Spectra[m_Spectra.Count - 1]); } }

        private static double Time(XElement spectrum)
        {
            return CmStore.Double(spectrum, "Time");
        }

        public double[] ReadRetentionTimes()
        {
            return m_Spectra.Select(Time).ToArray();
        }

        public void ReadRetentionTimesAndSignalRange(out double[] retentionTimes, out double minValue, out double maxValue)
        {
            retentionTimes = ReadRetentionTimes();
            var values = m_Spectra.SelectMany(s => CmStore.Numbers(CmStore.Attr(s, "Values"))).ToList();
            minValue = values.Count == 0 ? 0 : values.Min();
            maxValue = values.Count == 0 ? 0 : values.Max();
        }

        /// <summary>Places the cursor on the last spectrum whose time is not after the given time (or on the first).</summary>
        public void MoveToSpectrumAtOrBefore(double time)
        {
            m_Cursor = 0;
            for (int i = 0; i < m_Spectra.Count && Time(m_Spectra[i]) <= time; i++)
            {
                m_Cursor = i;
            }
        }

        /// <summary>
        /// Reads the spectrum at the cursor and moves on: its time, its largest signal, the
        /// wavelengths and signals scaled by the factors to whole numbers. Returns non-zero for a
        /// spectrum marked invalid.
        /// </summary>
        public int ExtractNextSpectrumAsInt32(ref double retentionTime, ref double signal, ref int[] wavelengths, ref int[] intensities)
        {
            if (m_Cursor >= m_Spectra.Count)
            {
                throw new System.Runtime.InteropServices.COMException("No more spectra", unchecked((int)0x8002000B));
            }
            var spectrum = m_Spectra[m_Cursor++];
            var values = CmStore.Numbers(CmStore.Attr(spectrum, "Values"));
            retentionTime = Time(spectrum);
            signal = values.Length == 0 ? 0 : values.Max();
            double wavelengthMin = WavelengthMin, resolution = WavelengthRes, wavelengthFactor = WavelengthFactor, signalFactor = SignalFactor;
            wavelengths = Enumerable.Range(0, values.Length).Select(i => (int)Math.Round((wavelengthMin + i * resolution) * wavelengthFactor)).ToArray();
            intensities = values.Select(v => (int)Math.Round(v * signalFactor)).ToArray();
            return CmStore.Int(spectrum, "Invalid");
        }

        /// <summary>The last waveform starting at or before the time (seconds), or -1.</summary>
        public int WaveformIndexAtOrBefore(double timeInSeconds)
        {
            double factor = string.Equals(DimensionTime, "min", StringComparison.OrdinalIgnoreCase) ? 60 : 1;
            int result = -1;
            for (int i = 0; i < m_Waveforms.Count; i++)
            {
                if (CmStore.Double(m_Waveforms[i], "Time") * factor <= timeInSeconds)
                {
                    result = i;
                }
            }
            return result;
        }

        public int WaveformSpectrumIndex(int waveformIndex)
        {
            return CmStore.Int(m_Waveforms[waveformIndex], "SpectrumIndex");
        }

        public string WaveformSteps(int waveformIndex)
        {
            return CmStore.Attr(m_Waveforms[waveformIndex], "Steps");
        }
    }

    public class CmSpecLib
    {
        private readonly CmObjLocation m_Directory;
        private readonly List<XElement> m_Spectra;

        internal CmSpecLib(CmObjLocation directory, XElement root)
        {
            m_Directory = directory;
            m_Spectra = root == null ? new List<XElement>() : root.Elements("Spectrum").ToList();
        }

        public CmObjLocation Directory
        {
            get { return m_Directory; }
        }

        public int NLibSpectra
        {
            get { return m_Spectra.Count; }
        }

        public CmLibSpectrum GetLibSpectrum(int index)
        {
            return new CmLibSpectrum(m_Spectra[index]);
        }
    }

    public interface ICmLibSpectrum
    {
        double[] Data();
        int NSpectrumPoints { get; }
        double WavelengthMin { get; }
        double WavelengthMax { get; }
        double WavelengthRes { get; }
    }

    public class CmLibSpectrum : ICmLibSpectrum
    {
        private readonly XElement m_Element;
        private readonly double[] m_Values;

        internal CmLibSpectrum(XElement element)
        {
            m_Element = element;
            m_Values = CmStore.Numbers(CmStore.Attr(element, "Values"));
        }

        public string Key { get { return CmStore.Attr(m_Element, "Key", Name); } }
        public string Name { get { return CmStore.Attr(m_Element, "Name"); } }
        public string SampleRawID { get { return CmStore.Attr(m_Element, "SampleRawID"); } }
        /// <summary>The sequence of the sample the spectrum was taken from: data source, folders and sequence name, separated by '\'.</summary>
        public string SequencePath { get { return CmStore.Attr(m_Element, "SequencePath"); } }
        public double RetTime { get { return CmStore.Double(m_Element, "RetTime"); } }
        public string Comment { get { return CmStore.Attr(m_Element, "Comment"); } }
        public string Detector { get { return CmStore.Attr(m_Element, "Detector"); } }
        public string Detector_SerialNo { get { return CmStore.Attr(m_Element, "DetectorSerialNo"); } }
        public string DimensionSignal { get { return CmStore.Attr(m_Element, "DimensionSignal"); } }
        public string DimensionWavelength { get { return CmStore.Attr(m_Element, "DimensionWavelength", "nm"); } }
        public double WavelengthMin { get { return CmStore.Double(m_Element, "WavelengthMin"); } }
        public double WavelengthRes { get { return CmStore.Double(m_Element, "WavelengthRes", 1); } }
        public double WavelengthMax { get { return WavelengthMin + Math.Max(0, m_Values.Length - 1) * WavelengthRes; } }
        public double WavelengthFactor { get { return CmStore.Double(m_Element, "WavelengthFactor", 1); } }
        public double SignalFactor { get { return CmStore.Double(m_Element, "SignalFactor", 1); } }
        public int NSpectrumPoints { get { return m_Values.Length; } }
        public double SignalMin { get { return m_Values.Length == 0 ? 0 : m_Values.Min(); } }
        public double SignalMax { get { return m_Values.Length == 0 ? 0 : m_Values.Max(); } }
        public int WavelengthMinInt32 { get { return (int)Math.Round(WavelengthMin * WavelengthFactor); } }
        public int WavelengthResInt32 { get { return (int)Math.Round(WavelengthRes * WavelengthFactor); } }

        public double[] Data()
        {
            return (double[])m_Values.Clone();
        }

        /// <summary>The signals scaled by the signal factor to whole numbers.</summary>
        public int[] DataAsInt32()
        {
            double factor = SignalFactor;
            return m_Values.Select(v => (int)Math.Round(v * factor)).ToArray();
        }
    }
}
