using System.Diagnostics.CodeAnalysis;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A disposable collection of chromatogram information.
    /// </summary>
    public interface IInjectionImport : System.IDisposable
    {
        /// <summary>
        /// Gets a collection of chromatograms.
        /// </summary>
        /// <param name="ichrom">The chromatogram to import.</param>
        /// <param name="importSourceType">The name of the import source.</param>
        IChromatogramImport CreateChromatogramResultSet(IChromatogram ichrom, string importSourceType);

        /// <summary>
        /// Removes a chromatogram meta data from the collection.
        /// </summary>
        /// <param name="ichrom">The chromatogram info to remove.</param>
        void RemoveChromatogramResultsSet(IChromatogramImport ichrom);

        /// <summary>
        /// Commits any pending changes to the collection.
        /// </summary>
        void Commit();
    }
}
