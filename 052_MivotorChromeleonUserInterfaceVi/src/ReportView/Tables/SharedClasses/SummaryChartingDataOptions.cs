/*
 * Carries the options for charting summary table data: one include flag per injection type, a
 * custom query model and chromatogram link settings. The sorting options are passed on to the base
 * class. All values are fixed at construction because every setter is private, so an instance does
 * not change after it is built.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class SummaryChartingDataOptions : ReportTableChartingDataOptions
    {
        /// <summary>
        /// Each of these seven flags is set only from the constructor argument of the same name.
        /// </summary>
        public bool IncludeUnknownInjections { get; private set; }
        public bool IncludeStandardInjections { get; private set; }
        public bool IncludeValidationInjections { get; private set; }
        public bool IncludeMatrixBlankInjections { get; private set; }
        public bool IncludeBlankRunInjections { get; private set; }
        public bool IncludeSpikedInjections { get; private set; }
        public bool IncludeUnspikedInjections { get; private set; }
        public Common.InjectionQuery.IInjectionQueryDataModel CustomConditions { get; private set; }
        public ChromatogramLinkSettings ChromatogramLinkSettings { get; private set; }

        /// <summary>
        /// The four sort arguments go straight to the base constructor, which runs before any
        /// property in this class is assigned.
        /// </summary>
        public SummaryChartingDataOptions(bool includeUnknownInjections, bool includeStandardInjections,
            bool includeValidationInjections, bool includeMatrixBlankInjections, bool includeBlankRunInjections,
            bool includeSpikedInjections, bool includeUnspikedInjections, Common.InjectionQuery.IInjectionQueryDataModel customConditions,
            bool sortByFormula, string sortFormula, bool ignoreCase, bool cm6SortOrder, ChromatogramLinkSettings chromatogramLinkSettings)
            : base(sortByFormula, sortFormula, ignoreCase, cm6SortOrder)
        {
            IncludeUnknownInjections = includeUnknownInjections;
            IncludeStandardInjections = includeStandardInjections;
            IncludeValidationInjections = includeValidationInjections;
            IncludeMatrixBlankInjections = includeMatrixBlankInjections;
            IncludeBlankRunInjections = includeBlankRunInjections;
            IncludeSpikedInjections = includeSpikedInjections;
            IncludeUnspikedInjections = includeUnspikedInjections;
            // Neither customConditions nor chromatogramLinkSettings is checked here, so either one
            // may be null.
            CustomConditions = customConditions;
            ChromatogramLinkSettings = chromatogramLinkSettings;
        }
    }
}
