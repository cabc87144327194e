/*
 * Event data that carries the report table an event refers to. The table is set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    public class ReportTableEventArgs : EventArgs
    {
        private IReportTable m_Table;

        public ReportTableEventArgs(IReportTable table)
        {
            m_Table = table;
        }

        public IReportTable Table
        {
            get
            {
                return m_Table;
            }
        }
    }
}
