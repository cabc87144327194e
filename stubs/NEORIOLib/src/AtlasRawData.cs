// Stand-in for the raw data COM library NEORIOLib (not served by any registry): the store of the
// injection data the Atlas data system keeps in memory and writes out per channel and injection. It
// implements DS2KRIOLib's raw data interfaces. Its file is this stand-in's XML, points as written:
//   <AtlasRawData>
//     <Trace descriptor="D">0,1.5 0.5,1.7 ...</Trace>                     ("seconds,value" pairs)
//     <Spectra descriptor="D"><Spectrum time="60">200,1.5 202,1.7 ...</Spectrum> ...</Spectra>
//   </AtlasRawData>
// The trace's xFactor is the step between its first two points.
using System.Collections.Generic;
using System.Xml.Linq;
using DS2KRIOLib;

namespace NEORIOLib
{
    public class AtlasRawDataClass : IRawData
    {
        private const string RootName = "AtlasRawData";
        private readonly Dictionary<string, XElement> m_Open = new Dictionary<string, XElement>();

        public void Open(string identifier)
        {
            m_Open[identifier] = RawDataStore.Load(identifier, RootName);
        }

        public void OpenTrace(string identifier, out IRawDataTrace trace)
        {
            XElement element = RawDataStore.Select(RawDataStore.Opened(m_Open, identifier), "Trace", identifier);
            RawDataPointsClass points = RawDataStore.Pairs(element.Value);
            double step = 1;
            if (points.Count > 1)
            {
                double x1, x2, y;
                points.get_Point(1, out x1, out y);
                points.get_Point(2, out x2, out y);
                step = x2 - x1;
            }
            trace = new RawDataTraceClass(points, step);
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
