/*
 * Orders integration report table rows for sorting. Each row's SortResult goes through a
 * ReportValueComparer that is set up from the table properties, or the rows' peak identity is
 * compared first when the properties ask for peak-number sorting. Peak identity then breaks any
 * remaining tie, this time falling back to the row's own peak. Whenever either row carries a
 * fraction or fraction tube, the two rows compare as equal.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using System.Collections.Generic;
    using Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Tables.SharedClasses;

    internal class IntegrationReportTableRowComparer : IComparer<IntegrationReportTableRow>
    {
        private readonly ReportValueComparer m_Comparer;
        private readonly bool m_SortByPeakNumber;

        public IntegrationReportTableRowComparer(IntegrationReportTableProperties properties)
        {
            // The sort order and case option are copied into the value comparer, and
            // SortByPeakNumber is read once, when the comparer is constructed.
            m_Comparer = new ReportValueComparer()
            {
                Cm6SortOrder = properties.Cm6SortOrder,
                IgnoreCase = properties.IgnoreCaseComparingTextResults
            };
            m_SortByPeakNumber = properties.SortByPeakNumber;
        }

        /// <summary>
        /// Public so derived comparers can use the configured SortResult comparison as their
        /// primary key.
        /// </summary>
        public int CompareSortResults(IntegrationReportTableRow x, IntegrationReportTableRow y)
        {
            return m_Comparer.Compare(x.SortResult, y.SortResult);
        }

        public virtual int Compare(IntegrationReportTableRow x, IntegrationReportTableRow y)
        {
            // A row with a Fraction or FractionTube returns 0 against any other row, so this
            // comparer never ranks such rows before or after others.
            if (IsFractionTubeRow(x) || IsFractionTubeRow(y))
                return 0;

            // This first pass uses only the row's SortPeak, with no fallback to the row's own
            // peak.
            var r = m_SortByPeakNumber
                        ? CompareByPeakNumber(x, y, false)
                        : CompareSortResults(x, y);

            // Tie-break with fallback enabled. For example, two rows with equal SortResult and no
            // SortPeak are then ordered by their own Peak, or by PeakIdentification when Peak is
            // null.
            if (r == 0)
                r = CompareByPeakNumber(x, y, true);

            return r;
        }

        private static bool IsFractionTubeRow(IntegrationReportTableRow row)
        {
            return row.Fraction != null || row.FractionTube != null;
        }

        private static int CompareByPeakNumber(IntegrationReportTableRow x, IntegrationReportTableRow y, bool allowFallbackToRowComponent)
        {
            var comparer = PeakIdentificationComparer.Instance;

            // When both rows are identification rows, their identifications are compared directly
            // and SortPeak is ignored.
            if (x.IsPeakIdentificationRow && y.IsPeakIdentificationRow)
            {
                return comparer.Compare(x.PeakIdentification, y.PeakIdentification);
            }

            var leftObject = GetDefaultSortObject(x, allowFallbackToRowComponent);

            var rightObject = GetDefaultSortObject(y, allowFallbackToRowComponent);

            return comparer.Compare(leftObject, rightObject);
        }

        /// <summary>
        /// Picks SortPeak.Peak, then SortPeak.Identification, then (only when fallback is allowed)
        /// row.Peak, then row.PeakIdentification. Returns null if none of them is set.
        /// </summary>
        private static object GetDefaultSortObject(IntegrationReportTableRow row, bool allowFallbackToRowComponent)
        {
            object obj = null;

            var sortPeak = row.SortPeak;

            if (sortPeak != null)
            {
                obj = (object)sortPeak.Peak ?? sortPeak.Identification;
            }

            if (obj == null && allowFallbackToRowComponent)
            {
                obj = (object)row.Peak ?? row.PeakIdentification;
            }
            return obj;
        }
    }
}
