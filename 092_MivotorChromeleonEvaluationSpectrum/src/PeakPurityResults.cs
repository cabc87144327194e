namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// The purity of a peak from its UV spectra: how the spectra across the peak match the apex spectrum,
    /// their peak purity indices and the ratio of two of their bands; null where it cannot be computed.
    /// </summary>
    public class PeakPurityResults
    {
        /// <summary>The mean match factor (0 to 1000) of the spectra of the peak with its apex spectrum.</summary>
        public double? Match { get; internal set; }

        /// <summary>The relative standard deviation of the match factors, as a fraction.</summary>
        public double? Match_Rsd { get; internal set; }

        /// <summary>The mean peak purity index of the spectra of the peak.</summary>
        public double? PPI { get; internal set; }

        /// <summary>The relative standard deviation of the peak purity indices, as a fraction.</summary>
        public double? PPI_Rsd { get; internal set; }

        /// <summary>The mean ratio of the signal at the apex spectrum's greatest band to that at its second band.</summary>
        public double? Ratio { get; internal set; }

        /// <summary>The standard deviation of the ratios (its callers relate it to <see cref="Ratio"/>).</summary>
        public double? Ratio_Rsd { get; internal set; }
    }
}
