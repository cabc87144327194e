/*
 * Decides which history entries a report shows, from the table properties' time range, user filter
 * and list of hidden operations; with no properties every non-null entry passes.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
	internal class RowFilter
	{
		bool m_FilterByTime;
		DateTime m_StartTime;
		DateTime m_EndTime;
		Cm6HistoryReportTableProperties.UserFilter m_UserFilter;
		Dictionary<string, int> m_NotAllowedOperations;

		public RowFilter()
		{
			Init(null);
		}

		public RowFilter(Cm6HistoryReportTableProperties properties)
		{
			Init(properties);
		}

		void Init(Cm6HistoryReportTableProperties properties)
		{
			if ( properties == null )
			{
				m_FilterByTime = false;
				m_UserFilter = null;
				m_NotAllowedOperations = null;
				return;
			}

			if ( properties.IsUnlimitedTimeRange )
			{
				m_FilterByTime = false;
			}
			else if ( properties.IsFixedTimeRange )
			{
				m_StartTime = properties.TimeFrom.Date;
				// Adding one day makes the end date inclusive: a range ending on some day keeps
				// entries up to, but not including, the following midnight.
				m_EndTime = properties.TimeTo.Date + new TimeSpan(1, 0, 0, 0);
				m_FilterByTime = true;
			}
			else
			{
				// A recent range starts at midnight of the day reached by subtracting the range
				// from now and has no upper bound.
				m_StartTime = properties.RecentTimeRange.SubtractFrom(DateTime.Now).Date;
				m_EndTime = DateTime.MaxValue;
				m_FilterByTime = true;
			}

			m_UserFilter = properties.Users;
			if ( properties.HideOperations == null )
			{
				m_NotAllowedOperations = null;
			}
			else
			{
				// Used as a case-insensitive set: keys are upper-cased here and in Match, and
				// duplicates collapse into one key.
				m_NotAllowedOperations = new Dictionary<string, int>();
				foreach ( string s in properties.HideOperations )
				{
					m_NotAllowedOperations[s.ToUpperInvariant()] = 1;
				}
			}
		}

		public bool Match(ICm6HistoryEntry entry)
		{
			if ( entry == null )
			{
				return false;
			}

			if ( m_FilterByTime )
			{
				DateTime dt = entry.Time;
				if ( dt < m_StartTime || dt >= m_EndTime )
				{
					return false;
				}
			}

			if ( m_UserFilter != null )
			{
				if ( !m_UserFilter.MatchUser(entry.Operator) )
				{
					return false;
				}
			}

			if ( m_NotAllowedOperations != null )
			{
				// Entries without an operation id are never hidden by this check.
				if ( entry.OperationId != null && m_NotAllowedOperations.ContainsKey(entry.OperationId.ToUpperInvariant()) )
				{
					return false;
				}
			}

			return true;
		}
	}
} 
