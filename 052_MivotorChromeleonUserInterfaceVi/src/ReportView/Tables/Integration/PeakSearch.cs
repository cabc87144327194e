using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Utilities.Memoization;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// This provides the ability for reports to search Chromatograms for associated Peak and RowPeak objects
    /// </summary>
    public static class PeakSearch
    {
        #region Main API to search for a peak on a Chromatogram

        /// <summary>
        /// This searches the Chromatogram referenced by the ChromatogramReference for a peak. It prefers to use the
        /// information in refPeak. If it cannot find that, it attempts to use the peak name on the peak identification
        /// information. The order in which matching occurs is important. It first attempts to take the given Peak and
        /// find it using its associated AssignedComponent (which is a reference to a PeakIdentification on the
        /// ProcessingMethod at acquisition time).
        /// </summary>
        /// <returns></returns>
        [CanBeNull]
        public static RowPeak SearchAssociatedPeakOnChromatogram(
            [NotNull] ChromatogramReference chmRef, [CanBeNull] IPeak refPeak,
            [CanBeNull] IPeakIdentification refPeakIdentification)
        {
            if (chmRef == null)
                throw new ArgumentNullException("chmRef");

            // With nothing to match by, there is no result.
            if (refPeak == null && refPeakIdentification == null)
                return null;

            // MS quantitation references are resolved through the component's quan channel, never
            // through the peak itself.
            if (chmRef.IsMsQuantitation)
                return SearchAssociatedPeakOnQuantitationChannel(chmRef, refPeakIdentification, true);

            IChromatogram chm = chmRef.Chromatogram;

            // Without chromatogram data only the processing method can be searched, so refPeak is
            // not used here.
            if (chm == null) // finding peaks on a Chromatogram will _not_ work so we must search the ProcessingMethod
                return FindPeakForPeakIdentification(chmRef, refPeakIdentification);

            // at this point, the Chromatogram must be non-null

            if (refPeak != null)
            {
                return FindPeakForReferencePeak(chmRef, refPeak);
            }
            else
            {
                return FindPeakForPeakIdentification(chmRef, refPeakIdentification);
            }
        }

        [CanBeNull]
        private static RowPeak FindPeakForReferencePeak([NotNull] ChromatogramReference chmRef,
            [NotNull] IPeak refPeak)
        {
            if (refPeak.AssignedComponent != null)
            {
                return FindPeakForIdentifiedPeak(chmRef, refPeak);
            }
            else
            {
                return FindPeakForUnidentifiedPeak(chmRef, refPeak);
            }
        }

        [CanBeNull]
        private static RowPeak FindPeakForIdentifiedPeak([NotNull] ChromatogramReference chmRef,
            [NotNull] IPeak refPeak)
        {
            // this variable is being captured so treat it as such
            IPeakList peaks = chmRef.Chromatogram.Peaks;

            // attempt to find the exact same IComponent on the ProcessingMethod for the Chromatogram that
            // was used during acquisition
            {
                // The exact component object from acquisition is tried first, so a peak still tied
                // to it wins over any name-based match.
                IPeak firstPeak = peaks.FirstOrDefault(p => p.AssignedComponent == refPeak.AssignedComponent);
                if (firstPeak != null)
                    return new RowPeak(chmRef, firstPeak, firstPeak.AssignedComponent);
            }

            // at this point, the Chromatogram must be non-null
            IProcessingMethod chmRefProcessingMethod = chmRef.ProcessingMethod;

            // Without a processing method the name-based levels cannot run, so the result is null
            // even if a peak by that name exists.
            if (chmRefProcessingMethod == null) // don't crash if reference isn't available
                return null;

            // we'll search multiple levels; first to see if we've got the same component for the Chromatogram,
            // then we'll try to see if anything matches the peak name -- the assumption is that those 
            // components may have been renamed
            //
            // we may get a null id if the name was stored as part of a table column

            // firstly, find the corresponding peak identification for the chmRef's processing method
            string refPeakName = refPeak.AssignedComponent
                .Name;
            {
                IPeak firstPeak;
                IComponent comp =
                    FindPeakIdentification<IComponent>(chmRefProcessingMethod.Components, refPeak.AssignedComponent.RelativeId, refPeakName,
                        chmRef.Channel) as IComponent;
                // Once a component is found on the method, a RowPeak is returned even if no peak
                // on the chromatogram is assigned to it, and the name search below is skipped.
                if (comp != null)
                {
                    firstPeak = peaks.FirstOrDefault(p => p.AssignedComponent == comp);
                    return new RowPeak(chmRef, firstPeak, comp);
                }
            }

            // all peaks on the Chromatogram must already have been identified by the time we reach here
            {
                // Last resort: a peak with the component's name, returned with no component
                // attached.
                var peak = FindPeakByName(peaks, refPeakName);
                if (peak != null)
                    return new RowPeak(chmRef, peak, null);
            }

            return null;
        }

        [CanBeNull]
        private static RowPeak FindPeakForUnidentifiedPeak(
            [NotNull] ChromatogramReference chmRef, [NotNull] IPeak refPeak)
        {
            RowPeak rowPeak = FindNearestPeakForUnidentifiedPeak(chmRef, refPeak);
            if (rowPeak != null)
            {
                // one more sanity check -- always always always look both ways!
                var revChmRef = new ChromatogramReference(refPeak.Chromatogram);
                // The reverse search runs from the found peak back on the reference peak's own
                // chromatogram. The match is accepted only if it leads back to the same reference
                // peak, so the pairing is one-to-one in both directions.
                RowPeak revRowPeak = FindNearestPeakForUnidentifiedPeak(revChmRef, rowPeak.Peak);
                if (revRowPeak != null && revRowPeak.Peak == refPeak)
                    return rowPeak;
            }

            return null;
        }

        [CanBeNull]
        private static RowPeak FindNearestPeakForUnidentifiedPeak([NotNull] ChromatogramReference chmRef,
            [NotNull] IPeak refPeak)
        {
            var peaks = chmRef.Chromatogram.Peaks;
            // An empty peak list gives no match in either mode.
            if (peaks.Count == 0)
                return null;

            IPeak bestPeak = null;

            // An unidentified reference peak is only matched against unidentified peaks by apex
            // time. An identified one is matched by name instead.
            if (!IsIdentified(refPeak))
            {
                // given our knowledge of sample-to-sample variation, take some fraction of the minimum distance 
                // between any two apex as being our matching window

                // however, since this is now cached, we must set a precedent that peaks _will not_ be modified
                // after the first call to this method (otherwise, it;'s just too confusing)
                double matchWindow = EvaluationCache.Get(peaks, p => ComputeMatchWindow(p));

                double refPeakApexX = refPeak.ApexPoint.X;
                foreach (IPeak p in peaks)
                {
                    if (IsIdentified(p))
                        continue;

                    var dist = Math.Abs(p.ApexPoint.X - refPeakApexX);
                    // The window shrinks to each closer distance, so the loop ends with the
                    // nearest unidentified apex strictly inside the window. On equal distances the
                    // earlier peak in the list is kept.
                    if (dist < matchWindow)
                    {
                        matchWindow = dist;
                        bestPeak = p;
                    }
                }
            }
            else
            {
                // find the identified peak that's tied to the newer component
                bestPeak = peaks.FindPeakByName(refPeak.Name);
            }

            if (bestPeak != null)
                return new RowPeak(chmRef, bestPeak, (IComponent)bestPeak.AssignedComponent);

            return null;
        }

        private static bool IsIdentified([NotNull] IPeak peak)
        {
            // A peak counts as identified if it has a component, or if it was assigned by hand and
            // carries a non-empty name.
            return peak.AssignedComponent != null || peak.ManuallyAssigned && !string.IsNullOrEmpty(peak.Name);
        }

        private static double ComputeMatchWindow([NotNull] IPeakList peaks)
        {
            if (peaks.Count == 0)
                return 0;
            if (peaks.Count == 1)
                return peaks[0].ApexPoint.X/20;

            double min = double.MaxValue;
            for (int i = 0; i < peaks.Count - 1; i++)
            {
                IPeak p1 = peaks[i];
                IPeak p2 = peaks[i + 1];

                double d = Math.Abs(p1.ApexPoint.X - p2.ApexPoint.X);
                if (d < min)
                    min = d;
            }

            return min/2;
        }

        [CanBeNull]
        private static RowPeak FindPeakForPeakIdentification([NotNull] ChromatogramReference chmRef,
            [CanBeNull] IPeakIdentification refPeakIdentification)
        {
            if (refPeakIdentification != null)
            {
                IPeakIdentification chmRefPeakIdentification = FindPeakIdentification(chmRef, refPeakIdentification);
                if (chmRefPeakIdentification != null)
                    if (chmRef.Chromatogram == null)
                        return new RowPeak(chmRefPeakIdentification);
                    else
                    {
                        // For an unidentified peak group the cast yields null, so no peak is
                        // looked up.
                        var chmRefPeak = FindPeakByComponentReference(chmRef, chmRefPeakIdentification as IComponent);
                        return new RowPeak(chmRef, chmRefPeak, chmRefPeakIdentification);
                    }
            }
            return null;
        }

        [CanBeNull]
        internal static IPeakIdentification FindPeakIdentification([NotNull] ChromatogramReference chmRef,
            [CanBeNull] IPeakIdentification refPeakIdentification)
        {
            if (chmRef == null)
                throw new ArgumentNullException("chmRef");
            IPeakIdentification chmRefPeakIdentification = null;

            if (refPeakIdentification != null)
            {
                IProcessingMethod chmRefProcessingMethod = chmRef.ProcessingMethod;
                if (chmRefProcessingMethod != null)
                {
                    string refPeakName = refPeakIdentification.Name;
                    // MassTrace identifications can be shared between multiple components, pass the component ID 
                    // as well as the name to search for the peak identifications in those cases.
                    if (refPeakIdentification is IComponent)
                        chmRefPeakIdentification =
                            FindPeakIdentification(chmRefProcessingMethod.Components, refPeakIdentification.RelativeId, refPeakName, chmRef.Channel);
                    else if (refPeakIdentification is IUnidentifiedPeakGroup)
                        chmRefPeakIdentification =
                            FindPeakIdentification(chmRefProcessingMethod.UnidentifiedPeakGroups, refPeakIdentification.RelativeId, refPeakName, chmRef.Channel);
                }
            }
            return chmRefPeakIdentification;
        }

        [CanBeNull]
        private static IPeak FindPeakByName([NotNull] IEnumerable<IPeak> peaks,
            [NotNull] string arbitraryName)
        {
            // An empty or null name never matches, so unnamed peaks are not paired with each
            // other.
            return string.IsNullOrEmpty(arbitraryName) ? null : peaks.FirstOrDefault(p => IdEquals(p.Name, arbitraryName)); 
        }

        internal static IPeak FindPeakByComponentReference([NotNull] ChromatogramReference chmRef, [CanBeNull] IComponent component)
        {
            IPeak peak = null;
            IChromatogram chm = chmRef.Chromatogram;
            if (component != null && chm != null)
                peak = chm.Peaks.FirstOrDefault(p => p.AssignedComponent == component);
            return peak;
        }

        /// <summary>
        /// This finds the identification for the find. Centralized peak matching function.
        /// </summary>
        [CanBeNull]
        public static IPeakIdentification FindPeakIdentification<T>(
            [NotNull] IEnumerable<T> identifications,
            int? relativeId,
            [NotNull] string peakName,
            [NotNull] IChannel channel)
            where T : IPeakIdentification
        {
            IPeakIdentification result = null;

            int matchCount = 0;
            foreach (IPeakIdentification pi in FindPeakIdentificationsForChannel(identifications, peakName, channel))
            {
                // try to find an exact ID match first
                if (relativeId.HasValue && pi.RelativeId == relativeId.GetValueOrDefault() && relativeId.HasValue)
                {
                    matchCount = 1;
                    result = pi;
                    break;
                }

                // fallback to simply choosing the first match in the unlikely event that an ID wasn't specified or 
                // at least one couldn't be found
                if (result == null)
                    result = pi;

                matchCount++;
            }

            // when an id was given but did not match and several identifications share the name,
            // don't guess by name
            if (relativeId.HasValue && matchCount > 1)
                result = null;

            return result;
        }

        [CanBeNull]
        private static IPeakIdentification FindPeakIdentificationForChannel<T>(
            [NotNull] IEnumerable<T> identifications, [NotNull] string peakName,
            [NotNull] IChannel channel) where T : IPeakIdentification
        {
            return FindPeakIdentificationsForChannel(identifications, peakName, channel).FirstOrDefault();
        }

        [NotNull, ItemNotNull]
        private static IEnumerable<IPeakIdentification> FindPeakIdentificationsForChannel<T>(
            [NotNull] IEnumerable<T> identifications,
            [NotNull] string peakName,
            [NotNull] IChannel channel) where T : IPeakIdentification
        {
            IList<IPeakIdentification> ids = GetPeakIdentificationsOfName(identifications, peakName);

            // search based on a MS_Quan that was setup _first_
            bool foundQuanChannel = false;

            foreach (IPeakIdentification pi in ids)
            {
                if (IsQuantitationChannel(pi, channel))
                {
                    foundQuanChannel = true;
                    yield return pi;
                }
            }

            // find a closer peak channel that's a better match than a 'global' peak channel
            if (foundQuanChannel == false)
            {
                // fall back to identifications that apply to all channels
                string globalChannel = "All_Channels";
                foreach (var pi in ids)
                {
                    if (IdEquals(pi.Channel.Value, globalChannel))
                        yield return pi;
                }
            }
        }

        [NotNull, ItemNotNull]
        private static IList<IPeakIdentification> GetPeakIdentificationsOfName<T>(IEnumerable<T> identifications, string name) where T : IPeakIdentification
        {
            // Without an active evaluation cache, the list is scanned on every call. With one, a
            // name-to-identifications map is built once per collection and reused.
            if (EvaluationCache.Current is NullEvaluationCache)
            {
                return identifications.Where(c => IdEquals(c.Name, name)).Cast<IPeakIdentification>().ToArray();
            }

            var map = EvaluationCache.Get(identifications, GetNameToPeakIdentificationMap);
            List<IPeakIdentification> matches;
            // A name that is not in the map gives a fresh empty list, so callers always get a
            // non-null list.
            return map.TryGetValue(name, out matches) ? matches : new List<IPeakIdentification>();
        }

        [NotNull]
        private static Dictionary<string, List<IPeakIdentification>> GetNameToPeakIdentificationMap<T>(IEnumerable<T> identifications) where T : IPeakIdentification
        {
            // The map keys ignore case with the invariant culture, matching IdEquals, so names
            // differing only in case share one list in their original order.
            var dct = new Dictionary<string, List<IPeakIdentification>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (T x in identifications)
            {
                List<IPeakIdentification> ids;
                if (!dct.TryGetValue(x.Name, out ids))
                {
                    ids = new List<IPeakIdentification>();
                    dct.Add(x.Name, ids);
                }
                ids.Add(x);
            }

            return dct;
        }

        private static bool IsQuantitationChannel(IPeakIdentification identification, IChannel channel)
        {
            // we need to take care to only return a channel for a specific trace and copied on the 
            // PI, because Chrom.Peaks are often split by trace
            if (channel.ComponentCopiedId.HasValue)
            {
                var component = identification as IComponent; // channel.ComponentCopiedId is _always_ a component's copied id
                if (component == null)
                    return false;
                if (identification.CopiedId != channel.ComponentCopiedId)
                    return false;
                var quanPeak = component.MassTraceExtractionSettings.QuanPeak;
                if (quanPeak == null)
                    return false;
                if (quanPeak.Id != channel.TraceId)
                    return false;
                var identChannel = component.Channel.Value;
                return IdEquals(identChannel, "All_Channels") || IdEquals(identChannel, "MS_Quantitation");
            }

            return IdEquals(identification.Channel.Value, channel.ChannelName);
        }

        private static bool IdEquals(string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool HasQuantificationMassTraceSpecified(IPeakIdentification identification)
        {
            var component = identification as IComponent;
            return component != null && ComponentTraces.HasQuantificationMassTraceSpecified(component);
        }

        [CanBeNull]
        public static RowPeak SearchAssociatedPeakOnQuantitationChannel(
            [NotNull] ChromatogramReference chromatogram, [CanBeNull] IPeakIdentification peakIdentification,
            bool onlyComponentTraces = true)
        {
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");
            var injection = chromatogram.Injection;
            // A quantitation search needs the injection to build the quan channel reference.
            if (injection == null)
                throw new ArgumentException("chromatogram reference must have an injection");
            var component = peakIdentification as IComponent;
            // A component from a different processing method is swapped for the matching one on
            // this chromatogram's method. If none is found it becomes null and the method returns
            // null.
            if (component != null && ComponentHelper.GetProcessingMethod(component) != chromatogram.ProcessingMethod)
            {
                // get the real peak identification - could be not available if we are in a refernce chromatogram
                string channel = component.Channel.Value;
                IPeakIdentification realPeakIdentification = null;
                if (IdEquals(channel, "All_Channels") || IdEquals(channel, "MS_Quantitation"))
                {
                    // For global or MS quantitation components, only a same-named component that
                    // has a quantification mass trace is used.
                    if (chromatogram.ProcessingMethod != null && HasQuantificationMassTraceSpecified(component))
                    {
                        // try to use the quantification trace of a component with the same name
                        realPeakIdentification = GetPeakIdentificationsOfName(chromatogram.ProcessingMethod.Components, component.Name).FirstOrDefault(HasQuantificationMassTraceSpecified);
                    }
                }
                else if (!onlyComponentTraces && chromatogram.ProcessingMethod != null)
                {
                    realPeakIdentification = FindPeakIdentificationForChannel(chromatogram.ProcessingMethod.Components, component.Name, new Channel(channel));
                }

                component = realPeakIdentification as IComponent;
            }

            if (component != null)
            {
                var quanChannel = component.GetMSQuantitationChannelIfEnabled();
                // When not restricted to component traces, a component bound to a specific channel
                // is looked up on that channel of the injection, replacing the MS quantitation
                // channel.
                if (!onlyComponentTraces)
                {
                    string componentChannel = component.Channel.Value;
                    if (!IdEquals(componentChannel, "All_Channels") && !IdEquals(componentChannel, "MS_Quantitation"))
                    {
                        quanChannel = injection.TryGetChannel(component.Channel);
                    }
                }
                
                // find the correct reference - based on the quantification channel / of the component
                if (quanChannel != null)
                {
                    IPeak searchPeak = null;

                    // create a referernce to the quan channel
                    var quanReference = new ChromatogramReference(chromatogram.Injection, quanChannel);
                    var refChrom = quanReference.Chromatogram;

                    // select peak by component
                    if (refChrom != null)
                        searchPeak = refChrom.Peaks.FirstOrDefault(p => p.AssignedComponent == component);

                    // and return as rowpeak
                    return new RowPeak(quanReference, searchPeak, component);
                }
            }
            return null;
        }

        #endregion
    }
}
