/*
 * Holds a chromatogram model's peaks and answers lookups over them by component, name, time,
 * retention time, reference time or peak type. Component and retention-time lookups go to
 * PeakListHelper; reference-time matching, formatted serialization, time shifting and cloning walk
 * the list directly and cast each entry to Peak. Cloning passes one rider map to every clone made
 * in a single enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    internal class PeakList : ChromatogramModelItemList<IPeak>, IPeakList, Mivotor.Chromeleon.Data.IReadOnlyList<IPeak>, ICmFormattedSerializable
    {
        internal PeakList(ChromatogramModel owner)
            : base(owner)
        {
        }

        public IPeak GetPeakOfComponent(IComponent component)
        {
            return PeakListHelper.GetPeakOfComponent(this, component);
        }

        public IPeak GetPeakByName(string name)
        {
            // Matching is ordinal and case-sensitive, and a peak with a null Name never matches.
            return this.FirstOrDefault(peak => peak.Name != null && peak.Name.Equals(name));
        }

        public IList<IPeak> GetPeaksAt(double time)
        {
            // A peak matches when the time lies between its start and end X, both ends included,
            // so overlapping peaks can all be returned; the result is a new list.
            return this.Where(peak => peak.StartPoint.X <= time && time <= peak.EndPoint.X).ToList();
        }

        public IPeak GetPeakByRetentionTime(double retentionTime, WindowInterpretation interpretation, double window,
                                            ComponentMatch match)
        {
            return PeakListHelper.GetPeakByRetentionTime(this, retentionTime, interpretation, window, match);
        }

        public bool IsAnyPeak(PeakTypes type)
        {
            return this.Any(peak => peak.Is(type));
        }

        /// <summary>
        /// Gets a peak by reference time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="excludedPeaks">The excluded peaks.</param>
        /// <returns></returns>
        public IPeak GetPeakByReferenceTime(double time, ICollection<IPeak> excludedPeaks)
        {
            // The window starts at 1/600 and shrinks to each closer distance, so the nearest peak
            // wins. For time 5.0, a peak at 5.001 matches with distance 0.001, and a later peak at
            // 5.0005 then replaces it. A peak exactly 1/600 away never matches, and on a tie the
            // earlier peak is kept.
            double tolerance = 1 / 600.0;

            Peak bestMatch = null;
            foreach (Peak peak in this)
            {
                if (excludedPeaks != null && excludedPeaks.Contains(peak))
                    continue;

                var r = Math.Abs(peak.ReferenceTime - time);
                if (r < tolerance)
                {
                    tolerance = r;
                    bestMatch = peak;
                }
            }
            return bestMatch;
        }

        /// <summary>
        /// Gets a peak by reference time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public IPeak GetPeakByReferenceTime(double time)
        {
            // Passing null means no peak is excluded.
            return GetPeakByReferenceTime(time, null);
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (Peak peak in this)
            {
                string subElementName = GetPeakNameForFormattedSerialization(target, peak);
                // Each peak is written under a display name built from its apex time and name. Its
                // reference time goes in as invariant-culture text, so the output does not depend
                // on the current culture.
                target.WriteObject(subElementName, peak, peak.ReferenceTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets the peak name for formatted serialization.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="peak">The peak.</param>
        /// <returns></returns>
        static string GetPeakNameForFormattedSerialization(ICmFormattedSerializationTarget target, Peak peak)
        {
            string baseTimeStr = ChromatogramHelper.ToRetentionTimeString(target, peak.ApexPoint.X);
            string namestr = peak.Name;

            // A null or empty name falls through to the unidentified-peak format.
            if (!string.IsNullOrEmpty(namestr))
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.XML_IDENTIFIED_PEAK_DISPLAY_NAME, baseTimeStr, namestr);
            }
            
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.XML_UNIDENTIFIED_PEAK_DISPLAY_NAME, baseTimeStr);
        }

        public void AddTimeOffsetToAllPeaks(double offset)
        {
            foreach (Peak peak in this)
            {
                peak.AddTimeOffset(offset);
            }
        }

        internal IEnumerable<IPeak> CreateClones()
        {
            // The method is an iterator, so clones are made only as the result is enumerated. Each
            // new enumeration builds fresh clones with a new map.
            var riderMap = new Dictionary<IRiderBaseline, IRiderBaseline>();
            foreach (Peak peak in this)
            {
                yield return (IPeak)peak.Clone(riderMap);
            }
        }
    }
}
