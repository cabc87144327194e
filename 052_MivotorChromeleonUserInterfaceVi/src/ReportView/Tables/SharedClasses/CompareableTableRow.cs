/*
 * Plain holder with no logic that pairs a ReportValue named SortResult with an IndexRange named
 * RowGroup, both exposed through simple get and set accessors with no checks.
 */
#region AssemblyInfo


using Mivotor.Common.ReportFormula;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    class CompareableTableRow
    {
        #region Properties

        public ReportValue SortResult
        {
            get { return m_SortResult; }
            set { m_SortResult = value; }
        }

        public IndexRange RowGroup
        {
            get { return m_RowGroup; }
            set { m_RowGroup = value; }
        }

        #endregion

        #region Member Variables

        private ReportValue m_SortResult;
        private IndexRange m_RowGroup;

        #endregion
    }
}
