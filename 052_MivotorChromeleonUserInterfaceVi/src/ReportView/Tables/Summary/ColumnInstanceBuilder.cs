/*
 * Expands each summary-table column description into column instances, one per peak selection and
 * channel pair it needs, and passes the combined list through a helper that limits it to
 * MaximumNumberOfColumns. All four properties must be set before ExpandColumnDescriptions is
 * called. The peak selections merge the context helper's multiple selection with the current peak
 * or component, sorted by retention time and then by name. A description whose formula references
 * other table columns through table variables takes over the peak and channel pairs of those
 * columns instead of expanding on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// Using a certain ColumnDescription the ColumnInstanceBuilder
    /// expands the ColumnDescription into as many ColumnInstances
    /// as required for different PeakSelections and PeakSelection changes.
    /// The ColumnInstanceBuilder provides a list of row descriptions
    /// this building the columns.
    /// </summary>
    internal class ColumnInstanceBuilder
    {
        /// <summary>
        /// Upper bound handed to ColumnInstanceListHelper when the expanded list is limited
        /// group-wise.
        /// </summary>
        public const int MaximumNumberOfColumns = 255;

        #region Public Fields

        public DataPresentationContextHelper ContextHelper { get; set; }

        public SummaryReportTablePeakSelection CurrentPeakSelection { get; set; }

        public ColumnDescriptionList<SummaryReportTableColumn> ColumnDescriptions { get; set; }

        public ILinkTarget LinkTarget { get; set; }

        #endregion

        #region Public Methods

        public List<ColumnInstance> ExpandColumnDescriptions()
        {
            var list = new List<ColumnInstance>();

            var selectedPeaks = GetSelectedPeaks();

            // With no selection at all, one default selection is added so that a
            // component-dependent description still yields one instance in
            // ExpandRegularDescription's loop instead of none.
            if (selectedPeaks.Count == 0)
            {
                selectedPeaks.Add(new SummaryReportTablePeakSelection());
            }

            // Read once so that every description in this pass expands against the same current
            // channel.
            string currentChannelName = ContextHelper.CurrentChannelName;

            foreach (var description in ColumnDescriptions)
            {
                list.AddRange(ExpandColumnDescription(description, selectedPeaks, currentChannelName));
            }

            return ColumnInstanceListHelper.TryLimitNumberOfInstancesGroupwise(list, MaximumNumberOfColumns);
        }
        #endregion

        #region Private Methods

        private IEnumerable<ColumnInstance> ExpandColumnDescription(SummaryReportTableColumn description, List<SummaryReportTablePeakSelection> peakSelections, string currentChannelName)
        {
            // An empty result means the formula references no other column, so the description is
            // expanded on its own terms.
            var referencedColumnIndices = GetColumnIndicesReferencedByTableVariables(description);

            if (referencedColumnIndices.Length == 0)
            {
                return ExpandRegularDescription(description, peakSelections, currentChannelName);
            }

            return ExpandTableReferencingDescription(description, peakSelections, currentChannelName, referencedColumnIndices);
        }

        private static int[] GetColumnIndicesReferencedByTableVariables(SummaryReportTableColumn description)
        {
            // The formula is inspected with an InjectionReportContext built from nulls, only to
            // collect the referenced column indices.
            return ReportFormulaExtensions.GetColumnIndicesReferencedByTableVariables(description.Formula, new InjectionReportContext(null, null, null)).ToArray();
        }

        private IEnumerable<ColumnInstance> ExpandRegularDescription(SummaryReportTableColumn description, List<SummaryReportTablePeakSelection> peakSelections, string currentChannelName)
        {
            // A fixed channel on the description overrides the channel currently shown.
            string targetChannel = description.HasFixedChannel ? description.FixedChannelName : currentChannelName;

            // A fixed peak yields exactly one instance; a description that requires a component on
            // the target channel yields one per selection; any other yields one with
            // CurrentPeakSelection.
            if (description.HasFixedPeak)
            {
                yield return new ColumnInstance(description, description.FixedPeak, targetChannel);
            }
            else if (description.RequiresComponent(targetChannel))
            {
                foreach (var peakSelection in peakSelections)
                {
                    yield return new ColumnInstance(description, peakSelection, targetChannel);
                }
            }
            else
            {
                yield return new ColumnInstance(description, CurrentPeakSelection, targetChannel);
            }
        }



        private IEnumerable<ColumnInstance> ExpandTableReferencingDescription(SummaryReportTableColumn description, List<SummaryReportTablePeakSelection> peakSelections, string currentChannelName, int[] referencedColumnIndices)
        {
            int instanceCount = 0;
            // Keyed by peak selection and channel, so equal pairs coming from different referenced
            // columns produce a single instance.
            var alreadyReturned = new HashSet<Pair<SummaryReportTablePeakSelection, string>>();

            foreach (var index in referencedColumnIndices)
            {
                // Indices outside the description list are skipped without error.
                if (index < 0 || index >= ColumnDescriptions.Count)
                {
                    continue;
                }

                var referencedDescription = ColumnDescriptions[new DescriptionIndex(index)];

                // Referenced columns are expanded with the regular rules only, so a referenced
                // column that itself references others contributes its own fixed peak, channel or
                // selections, not those of its references.
                foreach (var instance in ExpandRegularDescription(referencedDescription, peakSelections, currentChannelName))
                {
                    var pair = Pair.Create(instance.PeakSelection, instance.ChannelName);

                    // Example: a formula referencing columns 1 and 3, both expanding to peaks A
                    // and B on channel X, yields two instances (A,X) and (B,X) instead of four.
                    if (!alreadyReturned.Add(pair))
                    {
                        // that instance has been returned already because the same column is referenced more than once.
                        continue;
                    }

                    yield return new ColumnInstance(description, instance.PeakSelection, instance.ChannelName);
                    instanceCount++;
                }
            }

            // Reached when every index was out of range, so the column still appears once with the
            // current selection and channel.
            if (instanceCount == 0)
            {
                yield return new ColumnInstance(description, CurrentPeakSelection, currentChannelName);
            }
        }

        /// <summary>
        /// Generates the list of peak selections that shall be used for expanding columns.
        /// This will be a list of 0..N peaks that are currently selected.
        /// A single peak can only be expanded once, even if it is part of multiple
        /// multiple peak selections.
        /// </summary>
        /// <returns>The list of peak selections.</returns>
        private List<SummaryReportTablePeakSelection> GetSelectedPeaks()
        {
            var peakSelectionList = new List<PeakSelection>();

            var currentSelection = GetCurrentPeakSelection();

            var multipleSelection = ContextHelper.GetCurrentMultiplePeakSelection(LinkTarget);

            // An existing but empty multiple selection is handled like no multiple selection.
            if (multipleSelection != null && multipleSelection.PeakSelectionList.Any())
            {
                peakSelectionList.AddRange(multipleSelection.GetDistinctPeakSelections());

                // The current peak or component is appended only if no distinct selection is
                // similar to it, so it is not expanded twice.
                if (currentSelection != null && !peakSelectionList.Any(ps => ps.IsSimilarTo(currentSelection)))
                {
                    peakSelectionList.Add(currentSelection);
                }

                // Sorting is needed only here; the other branch holds at most one entry.
                peakSelectionList.QuickSort(Compare);
            }
            else if (currentSelection != null)
            {
                peakSelectionList.Add(currentSelection);
            }

            // Each plain PeakSelection is converted to the table-specific selection type used by
            // ColumnInstance.
            return peakSelectionList.Select(ps => SummaryReportTablePeakSelection.CreatePeakSelection(ps)).ToList();
        }

        /// <summary>
        /// Generates a peak selection object for the peak or component which is
        /// currently selected.
        /// </summary>
        /// <returns>A PeakSelection object or null, if no peak or component are selected.</returns>
        private PeakSelection GetCurrentPeakSelection()
        {
            PeakSelection currentSelection = null;

            // A current peak takes precedence; the current component is used only when no peak is
            // selected.
            IPeak peak = ContextHelper.CurrentPeak;

            if (peak != null)
            {
                currentSelection = new PeakSelection(peak);
            }
            else
            {
                IComponent component = ContextHelper.CurrentComponent;

                if (component != null)
                {
                    currentSelection = new PeakSelection(component);
                }
            }

            return currentSelection;
        }

        /// <summary>
        /// Orders by ascending retention time, with ties broken by a case-insensitive
        /// invariant-culture name comparison. Example: a peak at 2.5 sorts before one at 4.0, and
        /// two peaks without a valid time sort by name after all timed ones.
        /// </summary>
        private static int Compare(PeakSelection a, PeakSelection b)
        {
            double rtA = GetCompareRetentionTime(a);
            double rtB = GetCompareRetentionTime(b);

            int ret = rtA.CompareTo(rtB);

            if (ret == 0)
            {
                ret = string.Compare(a.PeakName, b.PeakName, StringComparison.InvariantCultureIgnoreCase);
            }

            return ret;
        }

        private static double GetCompareRetentionTime(PeakSelection a)
        {
            if (!a.IsRetentionTimeValid)
            {
                // An invalid retention time sorts after every valid one.
                return Double.MaxValue;
            }
            return a.RetentionTime;
        }


        #endregion
    }
}
