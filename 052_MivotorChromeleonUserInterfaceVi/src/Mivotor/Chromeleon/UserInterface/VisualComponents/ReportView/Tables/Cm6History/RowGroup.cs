/*
 * Holds the report rows built from one history entry, one row per detail or a single row with a
 * null detail when the entry has none, and can sort them with a RowComparer.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;

using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
	internal class RowGroup
	{
		private List<Cm6HistoryReportContext> m_Rows;

		public RowGroup(IEnumerable<Cm6HistoryReportContext> contextList)
		{
			if ( contextList == null )
			{
				m_Rows = new List<Cm6HistoryReportContext>();
			}
			else
			{
				m_Rows = new List<Cm6HistoryReportContext>(contextList);
			}
		}

		public RowGroup(IDataItem item, ICm6HistoryEntry entry)
		{
			m_Rows = new List<Cm6HistoryReportContext>();
			// entry must not be null; every row shares the same item and entry.
			if ( entry.Details.Any() )
			{
				foreach ( ICm6HistoryDetail detail in entry.Details )
				{
					Cm6HistoryReportContext context = new Cm6HistoryReportContext(item, entry, detail);
					m_Rows.Add(context);
				}
			}
			else
			{
				Cm6HistoryReportContext context = new Cm6HistoryReportContext(item, entry, null);
				m_Rows.Add(context);
			}
		}

		public IEnumerable<Cm6HistoryReportContext> Rows
		{
			get
			{
				return m_Rows;
			}
		}

		public int RowCount
		{
			get
			{
				return m_Rows == null ? 0 : m_Rows.Count;
			}
		}

		public Cm6HistoryReportContext FirstRow
		{
			get
			{
				// Null for an empty group, which RowComparer sorts before any other group.
				return (RowCount >= 1) ? m_Rows[0] : null;
			}
		}

		public void Sort(RowComparer comparer)
		{
			if ( m_Rows == null || comparer == null )
			{
				return;
			}

			// Sorting is in place, so Rows reflects the new order afterwards.
			m_Rows.Sort(comparer);
		}
	}
} 
