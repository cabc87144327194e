/*
 * Holds library search hits as a Collection in the order they are added or given, with
 * NumberOfHits giving their count and SearchHits giving the underlying list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>The hits of a mass spectral library search, the best first.</summary>
    public class SearchHitCollection : Collection<SearchHit>
    {
        public SearchHitCollection()
        {
        }

        /// <summary>
        /// Wraps the given list rather than copying it, so a change to either one shows in both.
        /// </summary>
        public SearchHitCollection(IList<SearchHit> hits)
            : base(hits)
        {
        }

        public int NumberOfHits
        {
            get { return Count; }
        }

        public IList<SearchHit> SearchHits
        {
            get { return Items; }
        }
    }
}
