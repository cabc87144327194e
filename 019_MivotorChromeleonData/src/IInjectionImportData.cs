using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A collection of chromatograms.
    /// </summary>
    public interface IInjectionImportData
    {
        /// <summary>
        /// Gets a collection of chromatograms.
        /// </summary>
        IEnumerable<IChromatogramImportData> Chromatograms { get; }

        /// <summary>
        /// Adds the chromatogram information.
        /// </summary>
        /// <param name="data">The data.</param>
        void AddChromatogramData(IChromatogramImportData data);

        /// <summary>
        /// Removes a chromatogram meta data from the collection.
        /// </summary>
        /// <param name="data">The chromatogram info to remove.</param>
        void RemoveChromatogramData(IChromatogramImportData data);
    }
}
