/*
 * Builds and sorts the row groups of a history report from a set of data items, one group per
 * history entry that passes an optional RowFilter. It counts every entry it examines, so callers
 * can compare how many groups are shown with how many existed before filtering.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
	internal class RowGroups
	{
		List<RowGroup> m_Groups;
		int m_UnfilteredGroupCount;

		public RowGroups(IEnumerable<RowGroup> groups)
		{
			if ( groups == null )
			{
				m_Groups = new List<RowGroup>();
			}
			else
			{
				m_Groups = new List<RowGroup>(groups);
			}
			m_UnfilteredGroupCount = m_Groups.Count;
		}

		public RowGroups(IEnumerable<IDataItem> dataItems, RowFilter filter)
		{
			m_UnfilteredGroupCount = 0;
			m_Groups = new List<RowGroup>();
			if ( dataItems == null )
			{
				return;
			}
			foreach ( IDataItem item in dataItems )
			{
				AddHistoryOf(item, filter);
			}
		}

		public IEnumerable<RowGroup> Groups
		{
			get
			{
				return m_Groups;
			}
		}

		public int GroupCount
		{
			get
			{
				return m_Groups == null ? 0 : m_Groups.Count;
			}
		}

		/// <summary>
		/// Counts entries seen before filtering: ten entries with three passing the filter give 10
		/// here and 3 in GroupCount.
		/// </summary>
		public int UnfilteredGroupCount
		{
			get
			{
				return m_UnfilteredGroupCount;
			}
		}

		public int RowCount
		{
			get
			{
				int c = 0;
				if ( m_Groups != null )
				{
					foreach ( RowGroup group in m_Groups )
					{
						c += group.RowCount;
					}
				}
				return c;
			}
		}

		public void AddHistoryOf(IDataItem item, RowFilter filter)
		{
			if ( item == null )
			{
				return;
			}

			IEnumerable<ICm6HistoryEntry> entryList = item.Cm6History;
			if ( entryList != null )
			{
				foreach ( ICm6HistoryEntry entry in entryList )
				{
					m_UnfilteredGroupCount++;

					if ( filter == null || filter.Match(entry) )
					{
						RowGroup group = new RowGroup(item, entry);
						m_Groups.Add(group);
					}
				}
			}

			// For a sequence, its injections' history is added too, skipping entries whose object
			// moniker is a sequence; those groups are created with the sequence item, not the
			// injection.
			ISequence sequence = item as ISequence;
			if ( sequence != null )
			{
				foreach ( IInjection inj in sequence.Injections )
				{
					entryList = inj.Cm6History;
					if ( entryList != null )
					{
						foreach ( ICm6HistoryEntry entry in entryList )
						{
							Chromeleon6Moniker moniker = new Chromeleon6Moniker(entry.Object);
							if ( !moniker.IsSequence )
							{
								m_UnfilteredGroupCount++;

								if ( filter == null || filter.Match(entry) )
								{
									RowGroup group = new RowGroup(item, entry);
									m_Groups.Add(group);
								}
							}
						}
					}
				}
			}
		}

		public void Sort(Cm6HistoryReportTableProperties properties)
		{
			if ( m_Groups == null || properties == null )
			{
				return;
			}

			// Groups are ordered first, by their current first rows, and only then are rows inside
			// each group ordered with the detail sort keys.
			RowComparer rowGroupComparer = new RowComparer(properties, false);
			m_Groups.Sort(rowGroupComparer);
			RowComparer contextComparer = new RowComparer(properties, true);
			foreach ( RowGroup group in m_Groups )
			{
				group.Sort(contextComparer);
			}
		}
	}
} 
