// Written for the build: one encoded spectrum as SpectralFieldWriter appends it (retention time and
// the encoded bytes), which the recorders (031) read and clear once saved.
using System;
using System.IO;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>An encoded spectrum together with its retention time.</summary>
    public class RawSpectrum
    {
        private MemoryStream m_EncodedSpectrum;

        public RawSpectrum(double retentionTime, MemoryStream encodedSpectrum)
        {
            if (encodedSpectrum == null)
            {
                throw new ArgumentNullException("encodedSpectrum");
            }
            RetentionTime = retentionTime;
            m_EncodedSpectrum = encodedSpectrum;
        }

        /// <summary>A spectrum of the given encoded bytes (as a spectral field gives them back).</summary>
        public RawSpectrum(double retentionTime, byte[] encodedSpectrum)
            : this(retentionTime, new MemoryStream(encodedSpectrum ?? throw new ArgumentNullException("encodedSpectrum")))
        {
        }

        /// <summary>A copy that keeps its own bytes (a buffer keeps spectra after the writer released its own).</summary>
        public RawSpectrum(RawSpectrum spectrum)
            : this(spectrum.RetentionTime, spectrum.EncodedSpectrum())
        {
        }

        public double RetentionTime { get; private set; }

        /// <summary>The encoded bytes, or null once <see cref="ClearEncodedSpectrum"/> released them.</summary>
        public byte[] EncodedSpectrum()
        {
            return m_EncodedSpectrum == null ? null : m_EncodedSpectrum.ToArray();
        }

        public void ClearEncodedSpectrum()
        {
            m_EncodedSpectrum = null;
        }
    }
}
