using System;
using System.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.Common.InjectionQuery;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// Saved criteria for picking one peak per chromatogram by id, name and/or retention time; any
    /// combination of flags may be set. The MemberName strings are the stored keys, so renaming
    /// them breaks reading saved data.
    /// </summary>
    [CmDataContract]
    public class SummaryReportTablePeakSelection : ICmExtensibleDataObject
    {
        #region Serialized Fields
        /// <summary>
        ///  Determine if peak selection should use the peak name.
        ///  For a chromatogram, peak names are searched if the PeakName property is not empty.
        /// </summary>
        [CmDataMember(MemberName = "UsePeakName")]
        private bool m_UsePeakName;

        /// <summary>
        /// The name of the peak to search in the chromatogram
        /// If it is null or empty, it is not used in peak search
        /// </summary>
        [CmDataMember(MemberName = "PeakName")]
        private string m_PeakName;

        /// <summary>
        /// Determine if peak selection should use the peak id.
        /// </summary>
        [CmDataMember(MemberName = "UsePeakId")]
        private bool m_UsePeakId;

        /// <summary>
        /// The relation id of the peak to search in the chromatogram
        /// If it is not set, it is not used
        /// </summary>
        [CmDataMember(MemberName = "PeakId")]
        private int m_PeakId;

        /// <summary>
        /// Determine if peak selection should use retention time.
        /// </summary>
        [CmDataMember(MemberName = "UseRetentionTime")]
        private bool m_UseRetentionTime;

        /// <summary>
        /// The retention time of the peak at the apex point
        /// If it is not set, it is not used in peak search
        /// </summary>
        [CmDataMember(MemberName = "RetentionTime")]
        private double m_RetentionTime;
        #endregion

        #region Public Members
        public bool UsePeakName
        {
            get { return m_UsePeakName; }
            set { m_UsePeakName = value; }
        }

        public string PeakName
        {
            get { return m_PeakName; }
            set { m_PeakName = value; }
        }

        public bool UsePeakId
        {
            get { return m_UsePeakId; }
            set { m_UsePeakId = value; }
        }

        public int PeakId
        {
            get { return m_PeakId; }
            set { m_PeakId = value; }
        }

        public bool UseRetentionTime
        {
            get { return m_UseRetentionTime; }
            set { m_UseRetentionTime = value; }
        }

        public double RetentionTime
        {
            get { return m_RetentionTime; }
            set { m_RetentionTime = value; }
        }

        /// <summary>
        /// The name only takes part in a search when its flag is set and it is non-empty.
        /// </summary>
        private bool CanUsePeakName
        {
            get { return UsePeakName && !string.IsNullOrEmpty(PeakName); }
        }

        public override string ToString()
        {
            string result = null;
            // Lists only the enabled criteria, e.g. "PeakId:3, PeakName:A, PeakTime:2.5". It
            // returns "null" when no flag is set.
            if (m_UsePeakId)
                result = string.Format("PeakId:{0}", m_PeakId);
            if (m_UsePeakName)
            {
                if (!String.IsNullOrEmpty(result))
                    result += ", ";
                result += string.Format("PeakName:{0}", m_PeakName);
            }
            if (m_UseRetentionTime)
             {
                if (!String.IsNullOrEmpty(result))
                    result += ", ";
                result += string.Format("PeakTime:{0}", m_RetentionTime);
            }
            return result ?? "null";
        }

        /// <summary>
        /// Creates a text that describes the used peak (e.g. name or search window)
        /// </summary>
        public string ToPeakInfo()
        {
            string result = null;
            // The name takes precedence over retention time, and the id is never shown. The result
            // is null when only the id is set or no search window is found. A window of 1.9 to 2.1
            // prints "[1.90..2.10]".
            if (UsePeakName)
                result = PeakName;
            else if (UseRetentionTime)
            {
                var fixedWindow = PeakSelection.UnknownPeakWindow.GetSearchWindow(RetentionTime);
                if (fixedWindow != null)
                    result = String.Format("[{0:F2}..{1:F2}]", fixedWindow.Minimum, fixedWindow.Maximum);
            }
            return result;
        }
        #endregion

        #region Peak Search Support
        private bool IsMatchByName(IPeak peak)
        {
            // Compares with current culture, ignoring case. The processing-method search below
            // uses invariant culture instead.
            return String.Equals(peak.Name, PeakName, StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsMatchByRelativeId(IPeak peak)
        {
            var relPeak = peak.AssignedComponent;
            // A peak without an assigned component never matches by id. When a usable name is set,
            // the name must match as well.
            return relPeak != null && relPeak.RelativeId == PeakId && (!CanUsePeakName || IsMatchByName(peak));
        }

        public static IComponent FindMatchingComponentInProcessingMethod(
            SummaryReportTablePeakSelection peakSelection,
            IProcessingMethod processingMethod,
            IChannel channel = null)
        {
            if (peakSelection == null)
                return null;
            if (processingMethod == null)
                return null;

            IComponent result = null;

            if (peakSelection.UsePeakId)
            {

                int compId = peakSelection.PeakId;

                // When both id and name are enabled, a component must match both.
                result = processingMethod.Components.FirstOrDefault(c => c.RelativeId == compId && 
                    (!peakSelection.UsePeakName ||
                     StringComparer.InvariantCultureIgnoreCase.Equals(c.Name, peakSelection.PeakName)) );

            }

            // Search for exact name, if ID search did not find the component
            // PeakId is not set e.g. if using methods without chromatogram, or when a peak (ident) was just added to the method method manually.
            if (result == null && peakSelection.UsePeakName)
            {
                // Searching the channel name makes it also work for peaks that are assigned to a different channel.
                // Otherwise, the first peak would be used, which may not even belong to the channel.
                if (channel != null)
                {
                    // The id is passed only when it is enabled, so name-only selections are not
                    // narrowed by a stale id.
                    result = processingMethod.Components.FindPeakIdentification(peakSelection.UsePeakId ? (int?)peakSelection.PeakId : null, peakSelection.PeakName, channel);
                }
                else
                {
                    String name = peakSelection.PeakName;
                    result = processingMethod.Components.FirstOrDefault(c => StringComparer.InvariantCultureIgnoreCase.Equals(c.Name, name));
                }
            }
            return result;
        }

        public static IPeak FindMatchingPeakInChromatogram(SummaryReportTablePeakSelection peakSelection, IChromatogram chromatogram)
        {
            if (peakSelection == null)
                return null;
            if (chromatogram == null)
                return null;

            // First search for matching peak id
            if (peakSelection.UsePeakId)
            {
                // The first peak in chromatogram order wins.
                foreach (var peak in chromatogram.Peaks)
                {
                    if (peakSelection.IsMatchByRelativeId(peak))
                        return peak;
                }
            }
            // Search order is id, then name, then retention time, and the first hit is returned.
            // The name search also requires the id when the id is enabled.
            if (peakSelection.CanUsePeakName)
            {
                Predicate<IComponent> extraMatch = null;
                if (peakSelection.UsePeakId)
                    extraMatch = c => c.RelativeId == peakSelection.PeakId;
                var result = chromatogram.Peaks.FindMatchingPeakForComponent(chromatogram.Channel, peakSelection.PeakName, extraMatch, true);
                if (result != null)
                    return result;
            }
            
            // Then search for matching retention time
            if (peakSelection.UseRetentionTime)
            {
                // Only peaks inside UnknownPeakWindow around the saved time are considered.
                var result = PeakSelection.FindPeakByRetentionTime(chromatogram.Peaks, peakSelection.RetentionTime, PeakSelection.UnknownPeakWindow);
                if (result != null)
                    return result;
             }
            return null;
        }

        #endregion
        #region Create Methods

        /// <summary>
        /// Returns the current peak selection - or null if there is no selected peak contained
        /// </summary>
        /// <param name="referencePeak">The peak to get the peak selection for</param>
        /// <returns>The resulting selection or null</returns>
        private static SummaryReportTablePeakSelection CreateCurrentPeakSelection(IPeak referencePeak)
        {
            if (referencePeak == null)
                return null;
            var result = new SummaryReportTablePeakSelection();
            // Id comes from the assigned component. The name is taken unless the peak belongs to
            // an unidentified peak group. Retention time is the apex X value and is used only when
            // neither id nor name is available.
            var pi = referencePeak.AssignedPeakIdentification;

            var comp = pi as IComponent;
            if (comp != null)
            {
                result.PeakId = comp.RelativeId;
                result.UsePeakId = true;
            }
            if (!String.IsNullOrEmpty(referencePeak.Name)
                && !(pi is IUnidentifiedPeakGroup))
            {
                result.PeakName = referencePeak.Name;
                result.UsePeakName = true;
            }
            if (!result.UsePeakId && !result.UsePeakName)
            {
                result.RetentionTime = referencePeak.ApexPoint.X;
                result.UseRetentionTime = true;
            }
            return result;
        }

        /// <summary>
        /// Returns the current peak selection - or null if there is no selected peak contained
        /// </summary>
        /// <param name="referenceComponent">The component to get the peak selection for</param>
        /// <returns>The resulting selection or null</returns>
        private static SummaryReportTablePeakSelection CreateCurrentPeakSelection(IComponent referenceComponent)
        {
            if (referenceComponent == null)
                return null;
            var result = new SummaryReportTablePeakSelection();
            // A component always yields an id. The name is added only when it is non-empty.
            result.PeakId = referenceComponent.RelativeId;
            result.UsePeakId = true;
            if (!String.IsNullOrEmpty(referenceComponent.Name))
            {
                result.PeakName = referenceComponent.Name;
                result.UsePeakName = true;
            }
            return result;
        }

        #endregion
        #region Creataion Methods

        public static SummaryReportTablePeakSelection CreateCurrentPeakSelection(DataPresentationContextHelper contextHelper)
        {
            if (contextHelper == null)
                return null;
            // The current peak takes precedence over the current component. The result is null
            // when neither is set.
            var currentPeak = contextHelper.CurrentPeak;
            if (currentPeak != null)
                return CreateCurrentPeakSelection(currentPeak);

            var currentComponent = contextHelper.CurrentComponent;
            if (currentComponent != null)
                return CreateCurrentPeakSelection(currentComponent);
            return null;
        }

        public static SummaryReportTablePeakSelection CreatePeakSelection(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.PeakSelection peakSelection)
        {
            // peakSelection must not be null. PeakName is copied even when empty, but its flag is
            // set only for a non-empty name. Retention time is used only as a fallback.
            var result = new SummaryReportTablePeakSelection();
            if (peakSelection.IsRelativeComponentIdValid)
            {
                result.PeakId = peakSelection.RelativeComponentId;
                result.UsePeakId = true;
            }
            if (!peakSelection.IsRelativeUnidentifiedPeakGroupIdValid)
            {
                result.PeakName = peakSelection.PeakName;
                result.UsePeakName = !String.IsNullOrEmpty(peakSelection.PeakName);
            }
            if (peakSelection.IsRetentionTimeValid && !result.UsePeakId && !result.UsePeakName)
            {
                result.RetentionTime = peakSelection.RetentionTime;
                result.UseRetentionTime = true;
            }
            return result;
        }
        #endregion

        #region ICmExtensibleDataObject Members

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        #endregion

        #region Overridden IObject Members

        public override bool Equals(object obj)
        {
            SummaryReportTablePeakSelection o = obj as SummaryReportTablePeakSelection;
            if (o != null)
            {
                // Values are compared only for enabled criteria: names ignore case, and retention
                // times are equal within 1e-12.
                if (o.UsePeakId == this.UsePeakId
                    && (!o.UsePeakId || o.PeakId == this.PeakId)
                    && o.UsePeakName == this.UsePeakName
                    && (!o.UsePeakName || String.Equals(o.PeakName, this.PeakName, StringComparison.CurrentCultureIgnoreCase))
                    && o.UseRetentionTime == this.UseRetentionTime
                    && (!o.UseRetentionTime || Math.Abs(o.RetentionTime - this.RetentionTime) < 1e-12)
                )
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return PeakId.GetHashCode() + RetentionTime.GetHashCode()
                                        + ((String.IsNullOrEmpty(PeakName)) ? 0 : PeakName.GetHashCode());
        }

        #endregion
    }
}
