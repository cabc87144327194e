/*
 * Pairs a list of library search hits with the dependency snapshot they were computed under, so a
 * later lookup can test whether they still apply. Hits are copied in on construction and copied
 * out again, so neither the caller's collection nor the stored list is shared.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{

    class SpectralLibrarySearchHitListCacheData
    {

        readonly List<ISpectralLibrarySearchHit> m_Hits;
        readonly SpectralLibrarySearchHitListDependencies m_Dependencies;

        public SpectralLibrarySearchHitListCacheData(
            SpectralLibrarySearchHitListDependencies dependencies,
            IEnumerable<ISpectralLibrarySearchHit> hits)
        {
            if (dependencies == null)
            {
                throw new ArgumentNullException("dependencies");
            }

            m_Dependencies = dependencies;

            // Null hits stay null, and GetHitListCopy then returns null, which is distinct from an
            // empty list.
            if(hits != null)
            {
                m_Hits = new List<ISpectralLibrarySearchHit>(hits);
            }
        }

        internal bool IsValid(SpectralLibrarySearchHitListDependencies dependencies)
        {
            return m_Dependencies.Equals(dependencies);
        }

        internal List<ISpectralLibrarySearchHit> GetHitListCopy()
        {
            return (m_Hits != null) ? new List<ISpectralLibrarySearchHit>(m_Hits) : null;
        }
    }
}
