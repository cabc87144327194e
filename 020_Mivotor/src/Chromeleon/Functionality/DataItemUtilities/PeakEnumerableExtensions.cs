using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    /// <summary>
    /// Lookups that match peaks to components by name and id, plus lookups by peak name and by
    /// retention time.
    /// </summary>
    public static class PeakEnumerableExtensions
    {
        /// <summary>
        /// Find peak that is associated with a given component and channel
        /// </summary>
        /// <param name="peaks">A set of peaks to be used for querying.</param>
        /// <param name="channel">The channel by which to identify some component peaks.</param>
        /// <param name="component">The component to find a peak for in the peaks list based on copied ID. The peak is then returned.
        /// If null, then NULL is also returned.</param>
        /// <param name="allowMatchByArbitraryName">Allow matching by arbitrary name.</param>
        /// <returns>Matching peak, if one was found. Null otherwise.</returns>
        public static IPeak FindMatchingPeakForComponent(this IEnumerable<IPeak> peaks, IChannel channel, IComponent component, bool allowMatchByArbitraryName = false)
        {
            // The component's name is read below, so a null component has to return before that.
            if (component == null)
                return null;

            // Important: cache this before calling FindMatchingPeakForComponent, because the lambda below is not async-safe!
            Guid searchedId = component.CopiedId;

            // The component name is passed here, while the predicate compares only the cached
            // CopiedId.
            return FindMatchingPeakForComponent(peaks, channel, component.Name.Value, c => c.CopiedId == searchedId, allowMatchByArbitraryName);
        }

        /// <summary>
        /// Find peak that is associated with a given component and channel
        /// </summary>
        /// <param name="peaks">A set of peaks to be used for querying.</param>
        /// <param name="channel">The channel by which to identify some component peaks.</param>
        /// <param name="searchedName">Component name to match.</param>
        /// <param name="relativeId">Id which should be assigned to matching component.</param>
        /// <param name="allowMatchByArbitraryName">Allow matching by arbitrary name.</param>
        /// <returns>Matching peak, if one was found. Null otherwise.</returns>
        public static IPeak FindMatchingPeakForComponent(this IEnumerable<IPeak> peaks, IChannel channel, string searchedName, int relativeId, bool allowMatchByArbitraryName = false)
        {
            return FindMatchingPeakForComponent(peaks, channel, searchedName, c => c.RelativeId == relativeId, allowMatchByArbitraryName);
        }

        /// <summary>
        /// A peak whose component name matches and passes isMatch wins at once. Otherwise the first
        /// name match is used, but it is dropped when the name is ambiguous on the channel.
        /// </summary>
        public static IPeak FindMatchingPeakForComponent(this IEnumerable<IPeak> peaks, IChannel channel, string searchedName, Predicate<IComponent> isMatch, bool allowMatchByArbitraryName)
        {
            // A null or empty name never matches, even when allowMatchByArbitraryName is set.
            if (peaks == null || channel == null || string.IsNullOrEmpty(searchedName))
                return null;

            IPeak matchingPeak = null;
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            bool checkForDuplicates = false;
            foreach (IPeak peak in peaks)
            {
                IComponent assignedComponent = peak.AssignedComponent;
                if (assignedComponent != null && comparer.Equals(assignedComponent.Name.Value, searchedName))
                {
                    if (isMatch != null && isMatch(assignedComponent))
                    {
                        matchingPeak = peak;
                        // A confirmed id match skips the ambiguity check below.
                        checkForDuplicates = true;
                        break;
                    }
                    if (matchingPeak == null)
                        matchingPeak = peak;
                }

                // Matching on the peak's own name applies only to unassigned peaks, and only while
                // nothing has matched yet.
                if (allowMatchByArbitraryName && assignedComponent == null && matchingPeak == null)
                    if (comparer.Equals(peak.Name, searchedName))
                        matchingPeak = peak;
            }

            // With a null isMatch, a match by name alone is returned without the ambiguity check.
            if (!checkForDuplicates && isMatch != null && matchingPeak != null)
            {
                // A match on an unassigned peak passes null here, and IsAmbiguous returns false
                // for null.
                if (IsAmbiguous(channel, matchingPeak.AssignedComponent))
                    matchingPeak = null;
            }

            return matchingPeak;
        }

        /// <summary>
        /// Returns true if the given component is ambiguous in the chromatogram to which the given peak belongs.
        /// </summary>
        /// <param name="channel">Channel to consider checking for duplicates.</param>
        /// <param name="component">The component to consider checking for duplicates.</param>
        /// <returns>True iff assigned component is ambiguous within the peak.</returns>
        public static bool IsAmbiguous(IChannel channel, IComponent component)
        {
            // Missing data counts as not ambiguous, so the match is kept.
            if (component == null || channel == null)
                return false;

            IProcessingMethod procMethod = ComponentHelper.GetProcessingMethod(component);
            if (procMethod == null)
                return false;

            int count = 0;
            foreach (IComponent comp in procMethod.GetComponentsOfChannel(channel))
            {
                if (String.Equals(comp.Name.Value, component.Name.Value, StringComparison.OrdinalIgnoreCase))
                {
                    count++;

                    // Stops at the second component that has the same name, ignoring case, on this
                    // channel.
                    if (count > 1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Find the peak with the given peak name.
        /// </summary>
        /// <returns>Null when the peak name can not be found.</returns>
        public static IPeak FindPeakByName(this IEnumerable<IPeak> peakList, string peakName)
        {
            if (peakList == null)
                return null;

            foreach (IPeak peak in peakList)
            {
                // The comparison ignores case and uses the current culture. A null peakName
                // matches only peaks whose Name is null.
                if (String.Compare(peak.Name, peakName, true) == 0)
                    return peak;
            }
            return null;
        }

        /// <summary>
        /// Find the peak nearest to the given retention time.
        /// </summary>
        /// <returns>Null when the peak list is empty.</returns>
        public static IPeak FindNearestPeak(this IEnumerable<IPeak> peakList, double retentionTime)
        {
            // Throws if peakList is null. On a tie the earlier peak is kept, because only a
            // strictly smaller distance replaces it.
            IPeak nearestPeak = null;
            double nearestDist = 0;
            foreach (IPeak peak in peakList)
            {
                if (nearestPeak == null)
                {
                    nearestPeak = peak;
                    nearestDist = Math.Abs(retentionTime - peak.ApexPoint.X);
                }
                else
                {
                    double dist = Math.Abs(retentionTime - peak.ApexPoint.X);
                    if (dist < nearestDist)
                    {
                        nearestPeak = peak;
                        nearestDist = dist;
                    }
                }
            }
            return nearestPeak;
        }
    }
}
