using System;

namespace Mivotor.Chromeleon.Data
{
    public partial class SpectralField
    {
        /// <summary>The bytes of spectra all loaded blocks of a field may hold together.</summary>
        internal const int MaxLoadedBytes = 64 * 1024 * 1024;

        /// <summary>
        /// The bytes of spectra to load in one block: the whole field where it is small, otherwise
        /// the share that lets the blocks kept in memory (<see cref="MaxLoadedRanges"/>) stay within
        /// <see cref="MaxLoadedBytes"/>; at least one spectrum.
        /// </summary>
        public static int BlockSize(int spectraCount, int averageSpectrumSizeInBytes)
        {
            long fieldSize = (long)spectraCount * averageSpectrumSizeInBytes;
            return (int)Math.Max(averageSpectrumSizeInBytes, Math.Min(fieldSize, MaxLoadedBytes / MaxLoadedRanges));
        }
    }
}
