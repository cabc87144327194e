/*
 * Orders summary table rows by a fixed chain of keys, each used only when the earlier ones tie.
 * Rows of the main list come first; rows from other sequences follow, grouped by ParentUrl. Next
 * comes the row's sort result, then injection, then channel name. The sort-result step uses a
 * ReportValueComparer configured once from the table properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    internal class SummaryReportTableRowComparer : IComparer<SummaryReportTableRow>
    {
        private ReportValueComparer m_ReportValueComparer;

        public SummaryReportTableRowComparer(SummaryReportTableProperties properties)
        {
            // Sort order and case handling are captured at construction, so later changes to the
            // properties need a new comparer.
            m_ReportValueComparer = new ReportValueComparer
            {
                Cm6SortOrder = properties.Cm6SortOrder,
                IgnoreCase = properties.IgnoreCaseComparingTextResults
            };
        }
        #region Public methods
        public int CompareSortResults(SummaryReportTableRow x, SummaryReportTableRow y)
        {
            return m_ReportValueComparer.Compare(x.SortResult, y.SortResult);
        }

        #endregion Public methods

        #region IComparer<SummaryReportTableRow> Members

        /// <summary>
        /// Example: two main-list rows with equal sort results and Index 3 and 5 compare as -1, so
        /// the row with Index 3 sorts first.
        /// </summary>
        public int Compare(SummaryReportTableRow x, SummaryReportTableRow y)
        {
            int result = CompareSequences(x, y);
            if (result == 0)
                result = CompareSortResults(x, y);
            if (result == 0)
                result = CompareInjections(x, y);
            if (result == 0)
                result = CompareChannels(x, y);
            return result;
        }

        /// <summary>
        /// Rows that have an injection sort before rows without one; two rows without injections
        /// tie.
        /// </summary>
        private static int CompareInjections(SummaryReportTableRow x, SummaryReportTableRow y)
        {
            if (y.Injection == null)
            {
                if (x.Injection == null)
                    return 0;
                return -1;
            }
            else
            {
                if (x.Injection == null)
                    return 1;
                return Math.Sign(x.Index - y.Index);
            }
        }

        private static int CompareChannels(SummaryReportTableRow x, SummaryReportTableRow y)
        {
            return CompareStrings(x.Channel.ChannelName, y.Channel.ChannelName);
        }

        /// <summary>
        /// Example: a main-list row against a row from another sequence returns -1, so the
        /// main-list row comes first; two non-main rows fall back to ParentUrl order.
        /// </summary>
        private static int CompareSequences(SummaryReportTableRow x, SummaryReportTableRow y)
        {
            if (x.IsMemberOfMainList && y.IsMemberOfMainList)
                return 0;
            if (x.IsMemberOfMainList)
                return -1;
            if (y.IsMemberOfMainList)
                return 1;
            return CompareStrings(x.ParentUrl, y.ParentUrl);
        }

        /// <summary>
        /// Comparison uses the current culture and ignores case, for both ParentUrl and channel
        /// names.
        /// </summary>
        private static int CompareStrings(string x, string y)
        {
            return string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion
    }
}
