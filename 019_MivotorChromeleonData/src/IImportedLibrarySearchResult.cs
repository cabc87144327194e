using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported library search result.
    /// </summary>
    public interface IImportedLibrarySearchResult
    {
        /// <summary>
        /// Gets or sets the match id.
        /// </summary>
        /// <value>
        /// The match id associated with this search hit.
        /// </value>
        double MatchId { get; set; }

        /// <summary>
        /// Gets or sets the normalization factor.
        /// </summary>
        double? NormalizationFactor { get; set; }

        /// <summary>
        /// Gets or sets the library name / id.
        /// </summary>
        string LibNameId { get; set; }

        /// <summary>
        /// Gets or sets the spectrum title
        /// </summary>
        string SpectrumTitle { get; set; }

        /// <summary>
        /// Gets or sets the spectrum comment Id.
        /// </summary>
        string SpectrumCommentId { get; set; }

        /// <summary>
        /// Gets or sets the number of extrema.
        /// </summary>
        int? SpectrumExtremumCount { get; set; }

        /// <summary>
        /// Gets or sets the spectrum's extract date.
        /// </summary>
        DateTimeOffset? SpectrumExtractDate { get; set; }

        /// <summary>
        /// Gets or sets the spectrum's acquisition date.
        /// </summary>
        DateTimeOffset? SpectrumAcquisitionDate { get; set; }

        /// <summary>
        /// Gets or sets the user who extracted the spectrum.
        /// </summary>
        string SpectrumExtractUser { get; set; }

        /// <summary>
        /// Gets or sets the Spectrum retention index.
        /// </summary>
        double? SpectrumRetentionIndex { get; set; }

        /// <summary>
        /// Gets or sets the spectrum detector serial number.
        /// </summary>
        string SpectrumDetectorSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the instrument that acquired the spectrum.
        /// </summary>
        string Instrument { get; set; }

        /// <summary>
        /// Gets or sets the name of the instrument method name.
        /// </summary>
        string InstrumentMethodName { get; set; }

        /// <summary>
        /// Gets or sets the solvent composition for the sample the spectrum was extracted from.
        /// </summary>
        string SolventComposition { get; set; }
    }
}
