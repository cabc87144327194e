// Stand-in for the raw data COM library XCALRIOLib (not served by any registry): the store of data
// acquired as detector pulses and converted linearly to picocoulombs (value = a + b * pulses). It
// implements DS2KRIOLib's raw data interfaces and holds traces only. Its file is this stand-in's XML:
//   <XcalRawData a="0" b="0.01">
//     <Trace descriptor="D" start="0" interval="0.5">1200 1350 1600 ...</Trace>   (pulses)
//   </XcalRawData>
// Point i (from 0) lies at start + i * interval seconds; the trace's xFactor is the interval.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using DS2KRIOLib;

namespace XCALRIOLib
{
    public class XcalRawDataClass : IRawData
    {
        private const string RootName = "XcalRawData";
        private readonly Dictionary<string, XElement> m_Open = new Dictionary<string, XElement>();

        public void Open(string identifier)
        {
            m_Open[identifier] = RawDataStore.Load(identifier, RootName);
        }

        public void OpenTrace(string identifier, out IRawDataTrace trace)
        {
            XElement root = RawDataStore.Opened(m_Open, identifier);
            XElement element = RawDataStore.Select(root, "Trace", identifier);
            double a = RawDataStore.Attribute(root, "a", 0);
            double b = RawDataStore.Attribute(root, "b", 1);
            double start = RawDataStore.Attribute(element, "start", 0);
            double interval = RawDataStore.Attribute(element, "interval", 1);
            double[] pulses = RawDataStore.Numbers(element.Value);
            double[] x = pulses.Select((p, i) => start + i * interval).ToArray();
            double[] y = pulses.Select(p => a + b * p).ToArray();
            trace = new RawDataTraceClass(new RawDataPointsClass(x, y), interval);
        }

        public void GetSpectra(string identifier, out IRawDataSpectra spectra)
        {
            RawDataStore.Opened(m_Open, identifier);
            throw new COMException("Y-calibrated raw data holds no spectra.", unchecked((int)0x80004001));
        }

        public void Close(string identifier)
        {
            m_Open.Remove(identifier);
        }
    }
}
