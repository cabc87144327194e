/*
 * Supplies the tentative identification variable values for one peak. The constructor picks the
 * library search hit to report and wraps it, with the apex retention time, in a TentativePeakInfo.
 * It also looks up the nearest internal standard peak. GetValue then answers from these stored
 * results, except for the amount, which is estimated from the peak and that standard at call time.
 * Values that cannot be given come out as the text n.a.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public class TentativeIdReportObject : ReportObjectBase
    {
        private TentativePeakInfo TentativePeak { get; set; }

        private IPeak Peak { get; set; }

        private IPeak IstdPeak { get; set; }

        /// <summary>
        /// Search hits for the peak. When null, the reported name falls back to the peak's own name
        /// and the internal standard name is left unset.
        /// </summary>
        private IList<SearchHit> TopHits { get; set; }
        /// <summary>
        /// When true, the probability variable reports n.a. instead of the hit probability.
        /// </summary>
        private bool HideProbability { get; set; }

        public TentativeIdReportObject(IPeak currentPeak, IList<SearchHit> topHits, bool hideProbability)
        {
            Peak = currentPeak;
            TopHits = topHits;
            HideProbability = hideProbability;

            string modifiedId;
            // Runs only after Peak and TopHits are assigned, because GetSearchHit reads both.
            var bestHit = GetSearchHit(out modifiedId);
            TentativePeak = new TentativePeakInfo(Peak.ApexPoint.X, bestHit, modifiedId);
            if (this.TopHits == null)
            {
                TentativePeak.Name = this.Peak.Name;
            }
            // Looked up even without hits because the amount variable uses it; its name is only
            // copied when hits exist.
            IstdPeak = PeakHelper.TryFindNearestIstd(Peak, Peak.Chromatogram.Peaks);
            if (this.TopHits != null && IstdPeak != null)
            {
                TentativePeak.IstdName = IstdPeak.Name;
            }
        }

        /// <summary>
        /// Returns the first hit by default. If the injection holds tentative id entries for this
        /// channel and one has a retention time epsilon-equal to the apex time, that entry's name
        /// becomes modifiedId and the hit with the same spectrum name is chosen instead. When no
        /// hit carries that name the result is null, and TentativePeakInfo then reports modifiedId
        /// as the name. With no hit list it returns null and an empty modifiedId.
        /// </summary>
        private SearchHit GetSearchHit(out string modifiedId)
        {
            modifiedId = string.Empty;
            if (TopHits == null)
            {
                return null;
            }

            SearchHit bestHit = TopHits.FirstOrDefault();
            var channelName = Peak.Chromatogram.Channel.ChannelName;
            var entries = Peak.Chromatogram.Injection.GetTentativeIds(channelName);
            if (entries != null && entries.Any())
            {
                var peak = entries.FirstOrDefault(item => item.RetTime.EpsilonEquals(Peak.ApexPoint.X));
                if (peak != null)
                {
                    modifiedId = peak.Name;
                    bestHit = TopHits.FirstOrDefault(s => s.NistSpectrum.Name == peak.Name);
                }
            }

            return bestHit;
        }

        public override IReportObjectDescription Description => TentativeIdReportCategory.NeutralInstance;

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            var description = TentativeIdReportCategory.NeutralInstance as TentativeIdReportCategory;
            ReportValue result = null;

            // The identifier is first mapped through the category, so each case only needs the id
            // spelled as it was registered.
            switch (description.GetIdCaseInsensitively(identifier))
            {
                case "name":
                    {
                        // Returned directly, so the n.a. fallback at the end never applies to the
                        // name.
                        return new ReportValue(TentativePeak.Name);
                    }

                case "amount":
                    {
                        // Without an estimate, result stays null and ends as n.a.
                        var amount = PeakHelper.GetEstimatedAmount(Peak, IstdPeak);
                        if (amount.HasValue)
                        {
                            result = new ReportValue(amount.Value); // Amounts are in column unit already.
                        }
                        break;
                    }

                case "libName":
                    {
                        result = new ReportValue(TentativePeak.Library);
                        break;
                    }

                case "match":
                    {
                        // SearchIndex is an int, so without a chosen hit this reports 0 rather
                        // than n.a.
                        result = new ReportValue(TentativePeak.SearchIndex);
                        break;
                    }

                case "reverseMatch":
                    {
                        result = new ReportValue(TentativePeak.ReverseSearchIndex);
                        break;
                    }

                case "probability":
                    {
                        if (!HideProbability)
                        {
                            result = new ReportValue(TentativePeak.Probability);
                        }
                        break;
                    }

                case TentativeIdReportCategory.IstdNameId:
                    {
                        // A null or empty internal standard name becomes an empty string, so this
                        // variable never falls back to n.a.
                        result = new ReportValue(!string.IsNullOrEmpty(TentativePeak.IstdName) ? TentativePeak.IstdName : string.Empty);
                        break;
                    }

                default:
                    {
                        // Unknown identifiers return an error value rather than n.a.
                        return UnknownVariableError(PeakVariableResources.TentativeIdentification, identifier);
                    }
            }
            // Catches a missing amount and a hidden probability.
            return result ?? new ReportValue("n.a.");
        }
    }
}
