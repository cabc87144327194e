namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Contains options that are used when charting data from a report table.
    /// </summary>
    public abstract class ReportTableChartingDataOptions : IReportTableChartingDataOptions
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the charting data should be sorted by a formula.
        /// </summary>
        public bool SortByFormula { get; private set; }

        /// <summary>
        /// Gets the sort formula.
        /// </summary>
        public string SortFormula { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to ignore case when sorting.
        /// </summary>
        public bool IgnoreCase { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to sort charting data in the same way as in Chromeleon 6.80.
        /// </summary>
        public bool Cm6SortOrder { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTableChartingDataOptions"/> class.
        /// </summary>
        protected ReportTableChartingDataOptions(bool sortByFormula, string sortFormula, bool ignoreCase, bool cm6SortOrder)
        {
            // All values are set once here through private setters, so the options do not change
            // after construction.
            this.SortByFormula = sortByFormula;
            // SortFormula is stored whatever the value of SortByFormula, and it may be null.
            this.SortFormula = sortFormula;
            this.IgnoreCase = ignoreCase;
            // Cm6SortOrder is a separate flag, stored independently of the formula settings.
            this.Cm6SortOrder = cm6SortOrder;
        }
    }
}
