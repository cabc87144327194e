namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// How the data a report table hands to a chart is ordered.
    /// </summary>
    public interface IReportTableChartingDataOptions
    {
        bool SortByFormula { get; }

        string SortFormula { get; }

        bool IgnoreCase { get; }

        bool Cm6SortOrder { get; }
    }
}
