/*
 * Holds what a report shows about one tentatively identified peak. With a search hit, the name,
 * library, match numbers and probability are copied from it. Without a hit, only the name is set,
 * from modifiedId, and the other hit fields keep their defaults. IstdName is filled in later by
 * the caller.
 */
using Mivotor.Chromeleon.Evaluation.Spectrum;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public class TentativePeakInfo
    {
        public TentativePeakInfo(double time, SearchHit hit, string modifiedId)
        {
            RetentionTime = time;

            if (hit != null)
            {
                this.Name = hit.NistSpectrum.Name;
                this.Library = hit.LibraryName;
                this.SearchIndex = hit.SimilarityNumber;
                this.ReverseSearchIndex = hit.ReverseSimilarityNumber;
                // Keeps the hit probability in percent, e.g. 72 stays 72.
                this.Probability = hit.HitProbability;
            }
            else
            {
                Name = modifiedId;
            }
        }

        public double RetentionTime { get; set; }

        public string Name { get; set; }

        public string Library { get; set; }

        public int SearchIndex { get; set; }

        public int ReverseSearchIndex { get; set; }

        public double Probability { get; set; }

        public string IstdName { get; set; }
    }
}
