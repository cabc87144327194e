/*
 * Wraps one spectrum trace. The retention time is converted from seconds to minutes at
 * construction and stored in the SpectrumMetadata; for example, 90 s becomes 1.5 min. The
 * enumerator divides every signal value by 1000, so 250 becomes 0.25, and leaves x unchanged.
 */
#region Using Directives

using Mivotor.Chromeleon.RawData;

using DS2KRIOLib;

#endregion Using Directives

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal sealed class RawSpectrum : Raw2DBase
    {
        public RawSpectrum(IRawDataTrace rawDataTrace, double retentionTime) : base(rawDataTrace)
        {
            m_RetentionTime = retentionTime.FromSecondsToMinutes();
        }

        // overrides

        public override object GetMetadata(params object[] args)
        {
            var spectraMetadata = new SpectrumMetadata(m_RetentionTime)
            {
                ScanAxis = new Axis(),
                SignalAxis = new Axis()
            };

            // Only units are set here: scan in nm and signal in AU, with no quantity names.
            spectraMetadata.ScanAxis.Unit = "nm";
            spectraMetadata.SignalAxis.Unit = "AU";

            return (spectraMetadata);
        }

        public override Raw2DEnumeratorBase GetEnumerator()
        {
            return (new RawSpectrumEnumerator(RawDataPoints, Count));
        }

        internal class RawSpectrumEnumerator : Raw2DEnumeratorBase
        {
            public RawSpectrumEnumerator(IRawDataPoints rawDataPoints, int count) : base(rawDataPoints, count)
            {
                Index = 0;
            }

            protected override DataPoint GetDataPoint(double x, double y)
            {
                y = y / 1000.0;
                return (new DataPoint(x, y));
            }
        }

        #region Fields (1)

        private readonly double m_RetentionTime;

        #endregion Fields (1)
    };
}
