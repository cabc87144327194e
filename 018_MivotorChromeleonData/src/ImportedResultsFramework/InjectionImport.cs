using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Opens the import of an injection's acquired data, as the import plug-ins call it.
    /// </summary>
    public static class InjectionImportExtensions
    {
        public static IInjectionImport CreateImportInterface(this IInjection injection)
        {
            return new Brimerel.ImportFramework.ImportedResultsFramework.InjectionImport(injection);
        }
    }
}

namespace Brimerel.ImportFramework.ImportedResultsFramework
{
    /// <summary>
    /// The import of one injection: an importer creates its signals under the injection and
    /// commits the import, which marks the injection as run to its end.
    /// Imported peak results of a chromatogram (<see cref="CreateChromatogramResultSet"/>) are not
    /// written by this data layer yet.
    /// </summary>
    public class InjectionImport : IInjectionImport
    {
        private readonly IInjection m_Injection;
        private readonly List<IChromatogramImport> m_ResultSets = new List<IChromatogramImport>();
        private bool m_Disposed;

        public InjectionImport(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            m_Injection = injection;
        }

        public IChromatogramImport CreateChromatogramResultSet(IChromatogram ichrom, string importSourceType)
        {
            throw new NotSupportedException("Imported peak results of a chromatogram cannot be stored by this data layer.");
        }

        public void RemoveChromatogramResultsSet(IChromatogramImport ichrom)
        {
            m_ResultSets.Remove(ichrom);
        }

        /// <summary>Ends the import: the injection has been run to its end.</summary>
        public void Commit()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            m_Injection.Status.Value = (double)InjectionStatus.Finished;
        }

        public void Dispose()
        {
            m_Disposed = true;
        }
    }
}
