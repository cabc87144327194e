using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults
{
    /// <summary>
    /// Component assignment creator for Chromeleon 6 data.
    /// </summary>
    internal class Chromeleon6ComponentAssignmentCreator : ComponentAssignmentCreatorByName
    {
        /// <summary>
        /// Name of additional Chromeleon 6 value holding the peak GUID list.
        /// </summary>
        public const string CM6_PEAK_GUID_LIST = "cm6_peak_list_guid";
        /// <summary>
        /// Name of additional Chromeleon 6 value holding the peak identification time.
        /// </summary>
        public const string CM6_PEAK_IDENTIFICATION_TIME = "cm6_peak_identification_time";
        /// <summary>
        /// Name of additional Chromeleon 6 value holding the peak identification window.
        /// </summary>
        public const string CM6_PEAK_IDENTIFICATION_WINDOW = "cm6_peak_identification_window";

        /// <summary>
        /// Initializes a new instance of the <see cref="Chromeleon6ComponentAssignmentCreator"/> class.
        /// </summary>
        /// <param name="model">Chromatogram model instance.</param>
        public Chromeleon6ComponentAssignmentCreator(ChromatogramModel model)
            : base(model)
        {
        }

        /// <inheritdoc/>
        public override ComponentAssignment CreateComponentAssignment(IImportedPeak peak)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            var peakDescription = peak.PeakDescription;

            var manualComponentName = peakDescription.ManualComponentName;
            var manualReferenceTime = peakDescription.ManualReferenceTime;
            var additionalValues = (IAdditionalValueCollection)peak;

            // Manual does not need the peak list guid list -> use components only
            if (manualReferenceTime.HasValue && manualComponentName != null)
            {
                var component = TryGetComponentByName(manualComponentName);
                if (component != null)
                {
                    var manualAssignment = new ManualComponentAssignment(manualReferenceTime.Value, component.CopiedId);
                    // Only the component-backed manual branch carries over the imported retention
                    // window.
                    var retentionWindow = GetRetentionWindow(additionalValues);
                    return new ComponentAssignment(manualAssignment, component, retentionWindow, false);
                }
                else
                {
                    var manualAssignment = new ManualComponentAssignment(manualReferenceTime.Value, manualComponentName);
                    return new ComponentAssignment(manualAssignment, manualComponentName, false);
                }
            }

            // Auto-identified peaks: find all possible peak identifications
            var cm6PeakGuidList = additionalValues.GetValue(ImportCategory.CM6_PEAK_ASSIGNMENT, CM6_PEAK_GUID_LIST) as string;
            // A peak with no group list is unknown even if it has a peak name, because name
            // matching is not used for this data.
            if (!String.IsNullOrEmpty(cm6PeakGuidList))
            {
                var guids = GetPeakGuids(cm6PeakGuidList);
                // Materialized once, so the lookups in GetComponents run a single time for both
                // the first component and the id array.
                var components = GetComponents(guids).ToList();

                var retentionWindow = GetRetentionWindow(additionalValues);

                // The first matched component becomes the assignment and all matches are kept as
                // candidates; if none matched, the component is null and the array is empty.
                return new ComponentAssignment(
                    components.FirstOrDefault(),
                    retentionWindow,
                    components.Select(c => c.CopiedId).ToArray()
                    );
            }

            // Unknown, no assignments
            return new ComponentAssignment(false);
        }

        /// <summary>
        /// Gets the retention window to identify the component from additional values.
        /// </summary>
        /// <param name="values">Additional values of a peak.</param>
        /// <returns>Retention window or null.</returns>
        private static RetentionWindow GetRetentionWindow(IAdditionalValueCollection values)
        {
            var peakIdTime = values.GetValue(ImportCategory.CM6_PEAK_ASSIGNMENT, CM6_PEAK_IDENTIFICATION_TIME) as double?;
            var peakIdWindow = values.GetValue(ImportCategory.CM6_PEAK_ASSIGNMENT, CM6_PEAK_IDENTIFICATION_WINDOW) as double?;
            // Both values must be present as doubles; a missing or differently typed value gives
            // no retention window.
            if (peakIdTime.HasValue && peakIdWindow.HasValue)
            {
                return new RetentionWindow(peakIdTime.Value, peakIdWindow.Value);
            }
            return null;
        }

        /// <summary>
        /// Gets all components by trying to map a specific peak list group to a component.
        /// </summary>
        /// <param name="guids">Peak list group guids (assigned on component).</param>
        /// <returns>Mapped components for all guids.</returns>
        private IEnumerable<IComponent> GetComponents(IEnumerable<Guid> guids)
        {
            foreach (var guid in guids)
            {
                var guidAsString = guid.ToString();
                // Component ids are compared with a deterministic GUID rebuilt from name, group
                // GUID and channel, so a component matches only if its id was generated from those
                // same three values.
                var component = AvailableComponents.FirstOrDefault(c => ((ISimpleItem)c).CopiedId == MappingHelper.CreateDeterministicComponentGuid(((IPeakIdentification)c).Name.Value, guidAsString, ((IPeakIdentification)c).Channel.Value));
                // Group GUIDs without a matching component are skipped, so the result can be
                // shorter than the input or empty.
                if (component == null)
                {
                    continue;
                }
                yield return component;
            }
        }

        /// <summary>
        /// Gets peak list group guids (if any).
        /// </summary>
        /// <param name="cm6PeakGuidList">Comma separated string with peak list group guids.</param>
        /// <returns>Found/parsed guids.</returns>
        private static List<Guid> GetPeakGuids(string cm6PeakGuidList)
        {
            var guids = new List<Guid>();
            if (!String.IsNullOrEmpty(cm6PeakGuidList))
            {
                // Entries that fail to parse, such as empty ones from consecutive commas, are
                // dropped, and duplicates are kept.
                var parts = cm6PeakGuidList.Split(',');
                foreach (var part in parts)
                {
                    Guid guid;
                    // Guid.TryParse accepts the standard GUID formats and trims surrounding
                    // whitespace, so entries like "a, b" still parse.
                    if (Guid.TryParse(part, out guid))
                    {
                        guids.Add(guid);
                    }
                }
            }
            return guids;
        }
    }
}
