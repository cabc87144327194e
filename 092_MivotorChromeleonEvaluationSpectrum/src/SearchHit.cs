using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>A hit of a mass spectral library search: the library spectrum found and how well it matches.</summary>
    public class SearchHit
    {
        /// <summary>The library spectrum of the hit.</summary>
        public NistSpectrum NistSpectrum { get; set; }

        /// <summary>The name of the library the spectrum is in.</summary>
        public string LibraryName { get; set; }

        /// <summary>The match of the searched spectrum with the library spectrum (0 to 999).</summary>
        public int SimilarityNumber { get; set; }

        /// <summary>The match leaving out the peaks that are not in the library spectrum (0 to 999).</summary>
        public int ReverseSimilarityNumber { get; set; }

        /// <summary>The probability (in percent) that the hit is the compound searched.</summary>
        public double HitProbability { get; set; }
    }

    /// <summary>A spectrum of a mass spectral library with the compound it belongs to.</summary>
    public class NistSpectrum
    {
        public ISpectrum Spectrum { get; set; }

        public string Name { get; set; }

        /// <summary>The CAS registry number in its usual form ("50-00-0").</summary>
        public string CasNumberFormatted { get; set; }

        public string ChemicalFormula { get; set; }

        public double MolecularWeight { get; set; }
    }
}
