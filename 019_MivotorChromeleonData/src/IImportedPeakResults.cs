using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A collection of <see cref="IImportedPeak"/>s.
    /// </summary>
    public interface IImportedPeakResults
    {
        /// <summary>
        /// Gets the collection of peaks.
        /// </summary>
        IEnumerable<IImportedPeak> Peaks { get; }

        /// <summary>
        /// Adds the specified peak to the collection.
        /// </summary>
        /// <param name="result">The result.</param>
        void AddPeak(IImportedPeak result);

        /// <summary>
        /// Adds the peaks to the collection.
        /// </summary>
        /// <param name="importedPeaks">The imported peaks.</param>
        void AddPeaks(IEnumerable<IImportedPeak> importedPeaks);

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        bool IsValid();

        /// <summary>
        /// Removes the peak based on the peak description provided: ApexPoint.
        /// </summary>
        /// <param name="description">The description to find and remove.</param>
        void RemovePeak(IImportedPeakDescription description);
    }
}
