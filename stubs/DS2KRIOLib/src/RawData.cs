// Stand-in for the raw data COM library DS2KRIOLib (raw data I/O objects, not served by any registry):
// the raw data interfaces the import plug-ins read through (a store opened by an identifier, its trace of
// points and its spectra) and the library's own store, DS2KRawDataClass.
//
// An identifier is "<file>!<sample>,<injection>,<channel>!<data descriptor>". The store's file is this
// stand-in's XML (one trace and spectra per data descriptor):
//   <DS2KRawData>
//     <Trace descriptor="D" xFactor="0.5" xOffset="0" yFactor="0.001">120 135 160 ...</Trace>
//     <Spectra descriptor="D"><Spectrum time="60">200,1.5 202,1.7 ...</Spectrum> ...</Spectra>
//   </DS2KRawData>
// The trace holds raw counts: point i (from 0) lies at xOffset + i * xFactor seconds with the value
// count * yFactor. A spectrum holds "wavelength,value" pairs at its time (seconds).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DS2KRIOLib
{
    /// <summary>A raw data store: opened, read and closed by the identifier of its data.</summary>
    public interface IRawData
    {
        void Open(string identifier);

        void OpenTrace(string identifier, out IRawDataTrace trace);

        void GetSpectra(string identifier, out IRawDataSpectra spectra);

        void Close(string identifier);
    }

    /// <summary>A trace: its points and the time step of its samples (seconds).</summary>
    public interface IRawDataTrace
    {
        IRawDataPoints RawDataPoints { get; }

        double xFactor { get; }
    }

    /// <summary>Points numbered from 1.</summary>
    public interface IRawDataPoints
    {
        int Count { get; }

        void get_Point(int index, out double x, out double y);
    }

    /// <summary>Spectra numbered from 1, each at its retention time (seconds).</summary>
    public interface IRawDataSpectra
    {
        int Count { get; }

        double IndexToRetentionTime(int index, out int position);

        IRawDataTrace GetSpectrumAtRT(double retentionTime, out double injectTime);
    }

    public class RawDataPointsClass : IRawDataPoints
    {
        private readonly double[] m_X;
        private readonly double[] m_Y;

        public RawDataPointsClass(double[] x, double[] y)
        {
            if (x.Length != y.Length)
                throw new ArgumentException("Every point needs an x and a y value.");
            m_X = x;
            m_Y = y;
        }

        public int Count
        {
            get { return m_X.Length; }
        }

        public void get_Point(int index, out double x, out double y)
        {
            if (index < 1 || index > m_X.Length)
                throw new ArgumentOutOfRangeException("index");
            x = m_X[index - 1];
            y = m_Y[index - 1];
        }
    }

    public class RawDataTraceClass : IRawDataTrace
    {
        public RawDataTraceClass(IRawDataPoints points, double xFactor)
        {
            RawDataPoints = points;
            this.xFactor = xFactor;
        }

        public IRawDataPoints RawDataPoints { get; private set; }

        public double xFactor { get; private set; }
    }

    public class RawDataSpectraClass : IRawDataSpectra
    {
        private readonly List<KeyValuePair<double, IRawDataTrace>> m_Spectra;

        /// <summary>The spectra by their retention times (seconds), in ascending time.</summary>
        public RawDataSpectraClass(IEnumerable<KeyValuePair<double, IRawDataTrace>> spectra)
        {
            m_Spectra = spectra.OrderBy(s => s.Key).ToList();
        }

        public int Count
        {
            get { return m_Spectra.Count; }
        }

        public double IndexToRetentionTime(int index, out int position)
        {
            if (index < 1 || index > m_Spectra.Count)
                throw new ArgumentOutOfRangeException("index");
            position = index;
            return m_Spectra[index - 1].Key;
        }

        /// <summary>The spectrum nearest to the time; the time it was taken at comes out.</summary>
        public IRawDataTrace GetSpectrumAtRT(double retentionTime, out double injectTime)
        {
            if (m_Spectra.Count == 0)
                throw new InvalidOperationException("The store holds no spectra.");
            var nearest = m_Spectra.OrderBy(s => Math.Abs(s.Key - retentionTime)).First();
            injectTime = nearest.Key;
            return nearest.Value;
        }
    }

    /// <summary>The library's raw data store (the format of its file: see the top of this file).</summary>
    public class DS2KRawDataClass : IRawData
    {
        private const string RootName = "DS2KRawData";
        private readonly Dictionary<string, XElement> m_Open = new Dictionary<string, XElement>();

        public void Open(string identifier)
        {
            m_Open[identifier] = RawDataStore.Load(identifier, RootName);
        }

        public void OpenTrace(string identifier, out IRawDataTrace trace)
        {
            XElement element = RawDataStore.Select(RawDataStore.Opened(m_Open, identifier), "Trace", identifier);
            double xFactor = RawDataStore.Attribute(element, "xFactor", 1);
            double xOffset = RawDataStore.Attribute(element, "xOffset", 0);
            double yFactor = RawDataStore.Attribute(element, "yFactor", 1);
            double[] counts = RawDataStore.Numbers(element.Value);
            double[] x = counts.Select((c, i) => xOffset + i * xFactor).ToArray();
            double[] y = counts.Select(c => c * yFactor).ToArray();
            trace = new RawDataTraceClass(new RawDataPointsClass(x, y), xFactor);
        }

        public void GetSpectra(string identifier, out IRawDataSpectra spectra)
        {
            spectra = RawDataStore.Spectra(RawDataStore.Select(RawDataStore.Opened(m_Open, identifier), "Spectra", identifier));
        }

        public void Close(string identifier)
        {
            m_Open.Remove(identifier);
        }
    }
}
