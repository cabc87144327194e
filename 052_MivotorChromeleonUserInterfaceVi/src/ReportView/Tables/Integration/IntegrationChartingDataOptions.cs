namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using Mivotor.Chromeleon.Common.InjectionQuery;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

    /// <summary>
    /// Contains options that are used when charting data from a result table.
    /// </summary>
    public class IntegrationChartingDataOptions : ReportTableChartingDataOptions
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether identified peaks should be included in the charted data.
        /// </summary>
        public bool IncludeIdentifiedPeaks { get; private set; }

        /// <summary>
        /// Gets a value indicating whether unidentified peaks should be included in the charted data.
        /// </summary>
        public bool IncludeUnidentifiedPeaks { get; private set; }

        /// <summary>
        /// Gets a value indicating whether components should be included in the charted data.
        /// </summary>
        public bool IncludeComponentTable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to use custom conditions.
        /// </summary>
        public bool UseCustomConditions { get; private set; }

        /// <summary>
        /// Gets the custom conditions.
        /// </summary>
        public IInjectionQueryDataModel CustomConditions { get; private set; }

        /// <summary>
        /// Gets the chromatogram link settings.
        /// </summary>
        public ChromatogramLinkSettings ChromatogramLinkSettings { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IntegrationChartingDataOptions"/> class.
        /// </summary>
        public IntegrationChartingDataOptions(
            bool includeIdentifiedPeaks,
            bool includeUnidentifiedPeaks,
            bool includeComponentTable,
            bool useCustomConditions,
            IInjectionQueryDataModel customConditions,
            bool sortByFormula,
            string sortFormula,
            bool ignoreCase,
            bool cm6SortOrder,
            ChromatogramLinkSettings chromatogramLinkSettings)
            : base(sortByFormula, sortFormula, ignoreCase, cm6SortOrder)
        {
            // The three include flags are stored independently, so any combination, including all
            // false, is accepted.
            this.IncludeIdentifiedPeaks = includeIdentifiedPeaks;
            this.IncludeUnidentifiedPeaks = includeUnidentifiedPeaks;
            this.IncludeComponentTable = includeComponentTable;
            // CustomConditions is stored even when UseCustomConditions is false, so readers should
            // check the flag before using it.
            this.UseCustomConditions = useCustomConditions;
            this.CustomConditions = customConditions;
            // The link settings are stored by reference as given, and null is not rejected.
            this.ChromatogramLinkSettings = chromatogramLinkSettings;
        }
    }
}
