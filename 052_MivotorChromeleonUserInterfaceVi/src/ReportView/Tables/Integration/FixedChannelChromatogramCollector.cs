namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using System.Collections.Generic;
    using System.Linq;

    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

    /// <summary>
    /// Collects chromatograms from fixed channels and fixed sort channels.
    /// </summary>
    internal class FixedChannelChromatogramCollector
    {
        private readonly IntegrationReportTableProperties m_Properties;

        /// <summary>
        /// The result list and the known set are replaced at the start of every
        /// GetAdditionalFixedColumnChromatograms call.
        /// </summary>
        private List<ChromatogramReference> m_Chromatograms;
        private HashSet<ChromatogramReference> m_KnownChromatograms;
        /// <summary>
        /// Built on first need and kept for later calls on this instance, whatever refChms those
        /// calls pass.
        /// </summary>
        private List<ChromatogramReference> m_InjectionChromatogramReferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedChannelChromatogramCollector"/> class.
        /// </summary>
        /// <param name="properties">The integration properties.</param>
        public FixedChannelChromatogramCollector(IntegrationReportTableProperties properties)
        {
            m_Properties = properties;
        }

        /// <summary>
        /// Gets additional chromatogram references implied by references to fixed channels that are not accessible by the report table otherwise.
        /// This can happen if the columns only refer to fixed channels, because the relevant column channels are then determined by one or all
        /// injections, but only the fixed channels are then accessible. Furthermore, references to fixed sort channel could also yield an inaccessible channel.
        /// </summary>
        /// <param name="refChms">The source channel references.</param>
        /// <param name="refChm">The reference chromatogram.</param>
        /// <param name="columns">The columns.</param>
        /// <param name="tableChromatograms">The table chromatograms.</param>
        public List<ChromatogramReference> GetAdditionalFixedColumnChromatograms(List<Pair<int, ChromatogramReference>> refChms, ChromatogramReference refChm, IEnumerable<ColumnInstance> columns, List<ChromatogramReference> tableChromatograms)
        {
            // Seeding the known set with the table chromatograms means none of them is returned
            // again.
            m_Chromatograms = new List<ChromatogramReference>();
            m_KnownChromatograms = new HashSet<ChromatogramReference>(tableChromatograms);
            // Columns are processed before the sort channel. Column-implied references therefore
            // come first, and the sort channel adds only what is still new.
            AddChromatogramsReferencedByFixedChannelColumns(refChms, refChm, columns);
            AddChromatogramsReferencedByFixedSortChannel(refChms, refChm);
            return m_Chromatograms;
        }

        private void AddChromatogramsReferencedByFixedChannelColumns(List<Pair<int, ChromatogramReference>> refChms, ChromatogramReference refChm, IEnumerable<ColumnInstance> columns)
        {
            foreach (var column in columns)
            {
                var injectionSelection = column.InjectionSelection;
                var channelSelection = column.Description.ChannelSelection;

                // Only fixed-channel columns contribute. Other channel modes are already reachable
                // by the table.
                if (channelSelection.Mode == ColumnChannelSelectionMode.FixedChannel)
                {
                    // This mode may pick any injection, so the fixed channel is taken from all
                    // injections. Other modes need only the column's default reference.
                    if (injectionSelection.Mode == ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak)
                    {
                        AddChromatogramReferencesForAllInjections(refChms, refChm, channelSelection);
                    }
                    else
                    {
                        AddIfNotKnown(column.DefaultChromatogramReference);
                    }
                }
            }
        }

        private void AddChromatogramsReferencedByFixedSortChannel(IEnumerable<Pair<int, ChromatogramReference>> refChms, ChromatogramReference refChm)
        {
            var channelSelection = m_Properties.CreateSortChannelSelection();
            if (channelSelection.Mode == ColumnChannelSelectionMode.FixedChannel)
            {
                if (m_Properties.SortInjectionSelection.Mode == ColumnInjectionSelectionMode.FirstInjectionWithIdentifiedPeak)
                {
                    AddChromatogramReferencesForAllInjections(refChms, refChm, channelSelection);
                }
                else
                {
                    // If expansion yields nothing, the reference chromatogram itself is used.
                    var expanded = channelSelection.Expand(refChm, null);
                    var sortReferenceChromatogram = expanded.FirstOrDefault() ?? refChm;
                    AddIfNotKnown(sortReferenceChromatogram);
                }
            }
        }

        private void AddChromatogramReferencesForAllInjections(IEnumerable<Pair<int, ChromatogramReference>> refChms, ChromatogramReference refChm, ColumnChannelSelection channelSelection)
        {
            // Always AllInjections, whatever mode the caller's column or sort selection uses.
            var injectionSelection = new ColumnInjectionSelection(ColumnInjectionSelectionMode.AllInjections);

            if (m_InjectionChromatogramReferences == null)
            {
                m_InjectionChromatogramReferences = new List<ChromatogramReference>(
                    refChms.Select(p => p.Second)
                    );
            }

            foreach (var otherRefChm in ColumnInstanceBuilder.GetMatchingChromatograms(injectionSelection, channelSelection, refChm, m_InjectionChromatogramReferences))
            {
                AddIfNotKnown(otherRefChm);
            }

        }

        private void AddIfNotKnown(ChromatogramReference chmRef)
        {
            // Null and MS quantitation references are skipped. HashSet.Add returns false for
            // duplicates, so each reference is added once, in first-seen order.
            if (chmRef != null && !chmRef.IsMsQuantitation && m_KnownChromatograms.Add(chmRef))
            {
                m_Chromatograms.Add(chmRef);
            }
        }
    }
}
