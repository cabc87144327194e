/*
 * Captures a chosen peak as plain values, so it can be matched again later in a chromatogram or an
 * injection: a component relative id or an unidentified peak group relative id, plus a name and a
 * retention time. The constructors fill these values from an IPeak or an IPeakIdentification.
 * Given null, they leave them at their defaults and mark the selection as empty. FindCurrentPeakIn
 * turns the values back into a peak, trying component id, then group id, then name, then retention
 * time within a PeakWindow. FindComponent and FindUnidentifiedPeakGroup look the ids up in the
 * injection's processing method, while Equals, IsSimilarTo and ToString compare or print the same
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Class that can be used to represent a selected peak.
    /// </summary>
    public class PeakSelection
    {
        /// <summary>
        /// Tolerance that IsSimilarTo uses for retention times and that PeakWindow.Width uses to
        /// ignore tiny changes; Equals compares retention times exactly instead.
        /// </summary>
        public const double Epsilon = 1e-12;

        #region Construction

        /// <summary>
        /// Creates an empty selection: IsPeakSelected is false and every Find method returns null
        /// for it.
        /// </summary>
        public PeakSelection()
        {
            m_IsNull = true;
        }

        /// <summary>
        /// Stores the peak's assigned component id and, when its identification is an unidentified
        /// peak group, that group's id; both can be set at once. The retention time is taken from
        /// the apex X, so a non-null peak always yields a valid time.
        /// </summary>
        public PeakSelection(IPeak peak)
        {
            m_IsNull = (peak == null);
            if (m_IsNull)
            {
                return;
            }

            m_IsRelativeComponentIdValid = (peak.AssignedComponent != null);
            if (m_IsRelativeComponentIdValid)
            {
                // The direct cast throws InvalidCastException if the assigned component does not
                // implement ISimpleItem.
                m_RelativeComponentId = ((ISimpleItem)(peak.AssignedComponent)).RelativeId;
            }

            m_IsRelativeUnidentifiedPeakGroupIdValid = (peak.AssignedPeakIdentification is IUnidentifiedPeakGroup);
            if (m_IsRelativeUnidentifiedPeakGroupIdValid)
            {
                m_RelativeUnidentifiedPeakGroupId = ((ISimpleItem)(peak.AssignedPeakIdentification)).RelativeId;
            }

            m_PeakName = peak.Name;

            m_IsRetentionTimeValid = true;
            m_RetentionTime = peak.ApexPoint.X; // We use Apex point, since right now everybody uses this point to locate a peak window
        }

        /// <summary>
        /// Handles two kinds of identification: a component sets the component id, and an
        /// unidentified peak group sets the group id. Any other non-null kind leaves only
        /// IsPeakSelected true, with no id, name or time.
        /// </summary>
        public PeakSelection(IPeakIdentification peakIdentification)
        {
            m_IsNull = (peakIdentification == null);
            if (m_IsNull)
            {
                return;
            }

            IComponent component = peakIdentification as IComponent;
            if (component != null)
            {
                m_IsRelativeComponentIdValid = true;
                m_RelativeComponentId = ((ISimpleItem)component).RelativeId;
                m_PeakName = (string)((IPeakIdentification)component).Name;

                // The time comes from the component's absolute retention time and stays invalid
                // when that is null.
                double? retentionTime = component.Retention.AbsoluteRetentionTime;
                m_IsRetentionTimeValid = retentionTime != null;
                if (m_IsRetentionTimeValid)
                {
                    m_RetentionTime = (double)retentionTime;
                }
                // Returning here means a component is never also treated as an unidentified peak
                // group.
                return;
            }

            IUnidentifiedPeakGroup unidentifiedPeakGrp = peakIdentification as IUnidentifiedPeakGroup;
            if (unidentifiedPeakGrp != null)
            {
                m_IsRelativeUnidentifiedPeakGroupIdValid = true;
                m_RelativeUnidentifiedPeakGroupId = (unidentifiedPeakGrp as ISimpleItem).RelativeId;
                m_PeakName = (string)((IPeakIdentification)unidentifiedPeakGrp).Name;

                // The group's time is the midpoint of its start and end, e.g. start 2.0 and end
                // 3.0 give 2.5. If either bound is null, no time is stored.
                m_IsRetentionTimeValid = ((unidentifiedPeakGrp.StartTime.Value != null) &&
                                           (unidentifiedPeakGrp.EndTime.Value != null));

                if (m_IsRetentionTimeValid)
                {
                    m_RetentionTime =
                        ((double)unidentifiedPeakGrp.StartTime.Value +
                        (double)unidentifiedPeakGrp.EndTime.Value) / 2.0;
                }
            }
        }

        /// <summary>
        /// Field-by-field copy used by MultiPeakSelectionDataPrinterLayout's copy constructor; a
        /// null argument throws NullReferenceException.
        /// </summary>
        internal PeakSelection(PeakSelection peakSelection)
        {
            m_IsNull = peakSelection.m_IsNull;

            m_IsRelativeComponentIdValid = peakSelection.m_IsRelativeComponentIdValid;
            m_RelativeComponentId = peakSelection.m_RelativeComponentId;

            m_IsRelativeUnidentifiedPeakGroupIdValid = peakSelection.m_IsRelativeUnidentifiedPeakGroupIdValid;
            m_RelativeUnidentifiedPeakGroupId = peakSelection.m_RelativeUnidentifiedPeakGroupId;

            m_PeakName = peakSelection.m_PeakName;

            m_IsRetentionTimeValid = peakSelection.m_IsRetentionTimeValid;
            m_RetentionTime = peakSelection.m_RetentionTime;
        }

        /// <summary>
        /// The order of the checks decides the result. A component id, when present, decides alone:
        /// if no peak carries that component the method returns null, with no fallback to name or
        /// time. A group id likewise decides alone. Only selections with neither id try the name
        /// and then the retention time.
        /// </summary>
        public IPeak FindCurrentPeakIn(IChromatogram chromatogram, PeakWindow peakWindow = null)
        {
            // Check preconditions:
            //
            if ((chromatogram == null) || (chromatogram.Deleted))
            {
                return null;
            }
            if (!IsPeakSelected)
            {
                return null;
            }
            IPeakList peaks = chromatogram.Peaks;
            if (peaks == null)
            {
                return null;
            }

            if (IsRelativeComponentIdValid)
            {
                IPeak peak = FindComponentPeak(chromatogram, RelativeComponentId);
                return peak;
            }

            if (IsRelativeUnidentifiedPeakGroupIdValid)
            {
                IPeak peak = null;

                // Returns an empty list rather than null when nothing matches, so the Count check
                // below is safe.
                IList<IPeak> unIdenPeakGrpPeaks = FindUnidentifiedPeakGroupPeaks(chromatogram, RelativeUnidentifiedPeakGroupId);

                if (IsRetentionTimeValid)
                {
                    // With a stored time, this picks the group's peak whose apex is closest, with
                    // no window limit. An empty list gives null.
                    peak = FindNearestPeak(unIdenPeakGrpPeaks, RetentionTime);
                }
                else if (unIdenPeakGrpPeaks.Count > 0)
                {
                    peak = unIdenPeakGrpPeaks[0];
                }

                return peak;
            }

            // Just a name..., will work in this scenario if chromatogram belongs to a sequence
            // and not a PA output.
            //
            if (!string.IsNullOrEmpty(PeakName))
            {
                IPeak peak = FindPeakByName(chromatogram, PeakName);
                if (peak != null)
                {
                    return peak;
                }
            }

            // Just a retention time or unable to find a peak by name...
            //
            if (IsRetentionTimeValid)
            {
                if (peakWindow == null)
                {
                    // Falls back to the shared default window: relative interpretation, width 2.5
                    // percent, nearest match. Because that instance is shared, any change made to
                    // it also applies here.
                    peakWindow = UnknownPeakWindow;
                }
                // Find the nearest peak within the window.
                return FindPeakByRetentionTime(peaks, RetentionTime, peakWindow);
            }

            // Unable to match a peak...
            return null;
        }

        /// <summary>
        /// Returns the first processing-method component, in list order, whose relative id equals
        /// the stored one, or null if there is none.
        /// </summary>
        public IComponent FindComponent(IInjection injection)
        {
            // Check preconditions:
            //
            if ((injection == null) || (injection.Deleted))
            {
                return null;
            }
            if (!IsPeakSelected)
            {
                return null;
            }
            if (!IsRelativeComponentIdValid)
            {
                return null;
            }

            IProcessingMethod processingMtd = SafeGetProcessingMethod(injection);
            if (processingMtd == null)
            {
                return null;
            }
            IComponentList components = processingMtd.Components;
            if (components == null)
            {
                return null;
            }

            foreach (IComponent component in components)
            {
                if (((ISimpleItem)component).RelativeId == RelativeComponentId)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as FindComponent, but over the processing method's unidentified peak groups
        /// and using the stored group id.
        /// </summary>
        public IUnidentifiedPeakGroup FindUnidentifiedPeakGroup(IInjection injection)
        {
            // Check preconditions:
            //
            if ((injection == null) || (injection.Deleted))
            {
                return null;
            }
            if (!IsPeakSelected)
            {
                return null;
            }
            if (!IsRelativeUnidentifiedPeakGroupIdValid)
            {
                return null;
            }

            IProcessingMethod processingMtd = SafeGetProcessingMethod(injection);
            if (processingMtd == null)
            {
                return null;
            }
            IUnidentifiedPeakGroupList unidPeakGroups =
                    processingMtd.UnidentifiedPeakGroups;
            if (unidPeakGroups == null)
            {
                return null;
            }

            foreach (IUnidentifiedPeakGroup unidentifiedPeakGrp in unidPeakGroups)
            {
                if (((ISimpleItem)unidentifiedPeakGrp).RelativeId == RelativeUnidentifiedPeakGroupId)
                {
                    return unidentifiedPeakGrp;
                }
            }

            return null;
        }

        /// <summary>
        /// Dispatches on which id the selection holds, checking the component id first. A selection
        /// with only a name or a time returns null.
        /// </summary>
        public IPeakIdentification FindPeakIdentification(IInjection injection)
        {
            // Check preconditions:
            //
            if ((injection == null) || (injection.Deleted))
            {
                return null;
            }
            if (!IsPeakSelected)
            {
                return null;
            }

            if (IsRelativeComponentIdValid)
            {
                return FindComponent(injection);
            }

            if (IsRelativeUnidentifiedPeakGroupIdValid)
            {
                return FindUnidentifiedPeakGroup(injection);
            }

            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// False only for selections built from null or by the parameterless constructor.
        /// </summary>
        public bool IsPeakSelected
        {
            get { return !m_IsNull; }
        }

        /// <summary>
        /// The name of the selected peak.
        /// </summary>
        public string PeakName
        {
            get { return m_PeakName; }
        }

        /// <summary>
        /// Each Valid flag guards its value: when a flag is false the matching id or time is left
        /// at 0 and carries no meaning.
        /// </summary>
        public bool IsRelativeComponentIdValid
        {
            get { return m_IsRelativeComponentIdValid; }
        }
        public int RelativeComponentId
        {
            get { return m_RelativeComponentId; }
        }

        public bool IsRelativeUnidentifiedPeakGroupIdValid
        {
            get { return m_IsRelativeUnidentifiedPeakGroupIdValid; }
        }
        public int RelativeUnidentifiedPeakGroupId
        {
            get { return m_RelativeUnidentifiedPeakGroupId; }
        }

        public bool IsRetentionTimeValid
        {
            get { return m_IsRetentionTimeValid; }
        }
        public double RetentionTime
        {
            get { return m_RetentionTime; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluates a "similarity" between this and another peak.
        /// </summary>
        public bool IsSimilarTo(PeakSelection other)
        {
            // Looser than Equals. When both selections hold a component id, or both hold a group
            // id, the ids alone decide and names and times are ignored. Only when neither id is
            // present are the name (case-insensitive, invariant culture) and the time compared,
            // with times matching when they differ by at most Epsilon. m_IsNull is not compared,
            // and a null argument throws NullReferenceException.
            if (m_IsRelativeComponentIdValid != other.m_IsRelativeComponentIdValid)
            {
                return false;
            }

            if (m_IsRelativeComponentIdValid)
            {
                if (m_RelativeComponentId == other.m_RelativeComponentId)
                {
                    return true;
                }

                return false;
            }

            if (m_IsRelativeUnidentifiedPeakGroupIdValid != other.m_IsRelativeUnidentifiedPeakGroupIdValid)
            {
                return false;
            }

            if (m_IsRelativeUnidentifiedPeakGroupIdValid)
            {
                if (m_RelativeUnidentifiedPeakGroupId == other.m_RelativeUnidentifiedPeakGroupId)
                {
                    return true;
                }

                return false;
            }

            if (string.Compare(m_PeakName, other.m_PeakName, true, CultureInfo.InvariantCulture) != 0)
            {
                return false;
            }

            if (m_IsRetentionTimeValid != other.m_IsRetentionTimeValid)
            {
                return false;
            }

            if (m_IsRetentionTimeValid)
            {
                if (Math.Abs(m_RetentionTime - other.m_RetentionTime) > Epsilon)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Unlike IsSimilarTo, this compares every stored value: both ids, the name
            // (case-insensitive, invariant culture) and an exactly equal retention time. m_IsNull
            // is not among the compared fields.
            PeakSelection other = obj as PeakSelection;

            if (other == null)
            {
                return false;
            }

            if (m_IsRelativeComponentIdValid != other.m_IsRelativeComponentIdValid)
            {
                return false;
            }
            if (m_IsRelativeComponentIdValid)
            {
                if (m_RelativeComponentId != other.m_RelativeComponentId)
                {
                    return false;
                }
            }

            if (m_IsRelativeUnidentifiedPeakGroupIdValid !=
                other.m_IsRelativeUnidentifiedPeakGroupIdValid)
            {
                return false;
            }
            if (m_IsRelativeUnidentifiedPeakGroupIdValid)
            {
                if (m_RelativeUnidentifiedPeakGroupId !=
                    other.m_RelativeUnidentifiedPeakGroupId)
                {
                    return false;
                }
            }

            if (string.Compare(m_PeakName, other.m_PeakName, true, CultureInfo.InvariantCulture) != 0)
            {
                return false;
            }

            if (m_IsRetentionTimeValid != other.m_IsRetentionTimeValid)
            {
                return false;
            }
            if (m_IsRetentionTimeValid)
            {
                if (m_RetentionTime != other.m_RetentionTime)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a hash code based on the string representation of this object.
        /// </summary>
        public override int GetHashCode()
        {
            // Uses the ToString text as the hash source, so the hash covers exactly the fields
            // that ToString prints.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Returns a string representation of this class.
        /// </summary>
        public override string ToString()
        {
            // Builds text such as "PeakA, Component: 3, Time: 1.25". When both ids are valid, only
            // the component id is shown. An empty name makes the text start with the comma, and
            // the time is formatted with the current culture.
            if (m_IsNull)
            {
                return "<no peak>";
            }

            string result;

            if (!string.IsNullOrEmpty(m_PeakName))
            {
                result = m_PeakName;
            }
            else
            {
                result = string.Empty;
            }

            if (m_IsRelativeComponentIdValid)
            {
                result += string.Format(", Component: {0}", m_RelativeComponentId);
            }
            else if (m_IsRelativeUnidentifiedPeakGroupIdValid)
            {
                result += string.Format(", UnidentifiedPeakGroup: {0}",
                    m_RelativeUnidentifiedPeakGroupId);
            }

            if (m_IsRetentionTimeValid)
            {
                result += string.Format(", Time: {0}", m_RetentionTime);
            }

            return result;
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Creates one PeakWindow on first access and returns that same instance afterwards.
        /// Callers that change its properties change the default for every later FindCurrentPeakIn
        /// fallback.
        /// </summary>
        public static PeakWindow UnknownPeakWindow
        {
            get
            {
                if (s_PeakWindow == null)
                {
                    s_PeakWindow = new PeakWindow();
                }
                return s_PeakWindow;
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Returns null for a null injection and otherwise defers to
        /// TryGetProcessingMethodOrParent.
        /// </summary>
        internal static IProcessingMethod SafeGetProcessingMethod(IInjection injection)
        {
            if (injection == null)
            {
                return null;
            }
            return injection.TryGetProcessingMethodOrParent();
        }

        /// <summary>
        /// Returns the first peak, in peak-list order, whose assigned component has the given
        /// relative id.
        /// </summary>
        internal static IPeak FindComponentPeak(
                                IChromatogram chromatogram, int componentId)
        {
            // Check preconditions:
            //
            if ((chromatogram == null) || (chromatogram.Deleted))
            {
                return null;
            }
            IPeakList peaks = chromatogram.Peaks;
            if (peaks == null)
            {
                return null;
            }

            foreach (IPeak item in peaks)
            {
                if ((item.AssignedComponent != null)
                    && (((ISimpleItem)item.AssignedComponent).RelativeId == componentId))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every peak assigned to the given unidentified group, in peak-list order. A
        /// missing or deleted chromatogram gives an empty list, never null.
        /// </summary>
        internal static IList<IPeak> FindUnidentifiedPeakGroupPeaks(
                                    IChromatogram chromatogram, int unidentifiedPeakGroupId)
        {
            List<IPeak> unIdenPeaks = new List<IPeak>();

            // Check preconditions:
            //
            if ((chromatogram == null) || (chromatogram.Deleted))
            {
                return unIdenPeaks;
            }
            IPeakList peaks = chromatogram.Peaks;
            if (peaks == null)
            {
                return unIdenPeaks;
            }

            foreach (IPeak item in peaks)
            {
                // Matches only unidentified groups whose RelativeId equals the given id. A
                // group that is not an ISimpleItem throws NullReferenceException.
                if ((item.AssignedPeakIdentification is IUnidentifiedPeakGroup)
                    && ((item.AssignedPeakIdentification as ISimpleItem).RelativeId ==
                    unidentifiedPeakGroupId))
                {
                    unIdenPeaks.Add(item);
                }
            }
            return unIdenPeaks;
        }

        /// <summary>
        /// Case-insensitive match using the current culture, unlike the invariant-culture
        /// comparisons in Equals and IsSimilarTo; the first match in list order wins.
        /// </summary>
        internal static IPeak FindPeakByName(
                            IChromatogram chromatogram, string peakName)
        {
            // Check preconditions:
            //
            if ((chromatogram == null) || (chromatogram.Deleted))
            {
                return null;
            }
            IPeakList peaks = chromatogram.Peaks;
            if (peaks == null)
            {
                return null;
            }

            foreach (IPeak item in peaks)
            {
                if (string.Compare(item.Name, peakName, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Unwindowed nearest search: the first peak sets the best delta, and a later peak replaces
        /// it only when strictly closer, so ties keep the earlier peak. For target 5.0 and apexes
        /// 4.0, 6.0 and 5.5 the deltas are 1.0, 1.0 and 0.5, and the 5.5 peak wins. An empty list
        /// gives null.
        /// </summary>
        internal static IPeak FindNearestPeak(IEnumerable<IPeak> peakList, double retentionTime)
        {
            IPeak result = null;
            double retentionDelta = 0.0;
            double thisDelta = 0.0;
            foreach (IPeak item in peakList)
            {
                if (result == null)
                {
                    result = item;
                    retentionDelta = Math.Abs(retentionTime - item.ApexPoint.X);
                }
                else
                {
                    thisDelta = Math.Abs(retentionTime - item.ApexPoint.X);
                    if (thisDelta < retentionDelta)
                    {
                        result = item;
                        retentionDelta = thisDelta;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the window around the time, then applies the window's match rule. A null window
        /// throws NullReferenceException, and a match mode not handled by the switch gives null.
        /// </summary>
        public static IPeak FindPeakByRetentionTime(IEnumerable<IPeak> peakList, double retentionTime, PeakWindow peakWindow)
        {
            Range<double> searchWindow = peakWindow.GetSearchWindow(retentionTime);
            if (searchWindow == null)
            {
                return null;
            }

            switch (peakWindow.PeakMatch)
            {
                case PeakMatch.First:
                    return FindFirstPeak(peakList, searchWindow);
                case PeakMatch.Greatest:
                    return FindGreatestPeak(peakList, searchWindow);
                case PeakMatch.Nearest:
                    return FindNearestPeak(peakList, searchWindow, retentionTime);
            }
            return null;
        }

        /// <summary>
        /// Both bounds are inclusive; returns the first peak in list order whose apex lies within
        /// them.
        /// </summary>
        private static IPeak FindFirstPeak(IEnumerable<IPeak> peakList, Range<double> searchWindow)
        {
            foreach (IPeak item in peakList)
            {
                if ((searchWindow.Minimum <= item.ApexPoint.X)
                    && (item.ApexPoint.X <= searchWindow.Maximum))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the tallest peak inside the window. On equal heights the earlier peak stays,
        /// because the comparison is strict.
        /// </summary>
        private static IPeak FindGreatestPeak(IEnumerable<IPeak> peakList, Range<double> searchWindow)
        {
            IPeak result = null;
            double resultHeight = 0.0;
            foreach (IPeak item in peakList)
            {
                if ((searchWindow.Minimum <= item.ApexPoint.X)
                    && (item.ApexPoint.X <= searchWindow.Maximum))
                {
                    if ((result == null) || (item.Height > resultHeight))
                    {
                        result = item;
                        resultHeight = item.Height;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same rule as the unwindowed FindNearestPeak, but only apexes inside the window count.
        /// The result == null check admits the first in-window peak.
        /// </summary>
        private static IPeak FindNearestPeak(IEnumerable<IPeak> peakList, Range<double> searchWindow, double retentionTime)
        {
            IPeak result = null;
            double delta = Double.MaxValue;
            foreach (IPeak item in peakList)
            {
                if ((searchWindow.Minimum <= item.ApexPoint.X)
                    && (item.ApexPoint.X <= searchWindow.Maximum))
                {
                    double thisDelta = Math.Abs(retentionTime - item.ApexPoint.X);
                    if ((result == null) || (thisDelta < delta))
                    {
                        result = item;
                        delta = thisDelta;
                    }
                }
            }
            return result;
        }

        #endregion

        #region Private Data

        /// <summary>
        /// True only for an empty selection; the other fields carry meaning only when this is
        /// false.
        /// </summary>
        private bool m_IsNull;

        private bool m_IsRelativeComponentIdValid;
        private int m_RelativeComponentId;

        private bool m_IsRelativeUnidentifiedPeakGroupIdValid;
        private int m_RelativeUnidentifiedPeakGroupId;

        private string m_PeakName;

        private bool m_IsRetentionTimeValid;
        private double m_RetentionTime;

        private static PeakWindow s_PeakWindow;

        #endregion
    }
}
