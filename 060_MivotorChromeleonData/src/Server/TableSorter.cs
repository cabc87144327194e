using System;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
	internal static class TableSorter
	{
		public static IList<JoinedTable> SortTables(IEnumerable<JoinedTable> tables)
		{
			return SortTables(tables, TableComparison);
		}

		public static IList<DataTable> SortTables(IEnumerable<DataTable> tables)
		{
			return SortTables(tables, TableComparison);
		}

		/// <summary>
		/// The comparison only relates tables linked by a direct foreign key and calls the rest
		/// equal, so the order is not transitive. This selection-style exchange is used because it
		/// compares every pair i&lt;j, and again after each exchange, a bounded number of times.
		/// Cost is O(n³) at most, and with cyclic foreign keys the result is unspecified.
		/// </summary>
		private static IList<T> SortTables<T>(IEnumerable<T> tables, Comparison<T> comparison)
		{
			// Perform a simple exchange sort in order to get some ordering handle on the tables,
			// as they must be sorted before they are completely constructed.

			var sorted = new List<T>(tables);
			var count = sorted.Count;

			for (var i = 0; i < count - 1; i++)
			{
				var swaps = 0;

				for (var j = i + 1; j < count; j++)
				{
					if (comparison(sorted[i], sorted[j]) > 0 && swaps < count - i)
					{
						// Exchange elements and compare the new one with all later ones again
						var temp = sorted[i];
						sorted[i] = sorted[j];
						sorted[j] = temp;
						swaps++;
						j = i;
					}
				}
			}

			return sorted;
		}

		private static int TableComparison(JoinedTable table1, JoinedTable table2)
		{
			return TableComparison(table1.Table, table2.Table);
		}

		private static int TableComparison(DataTable table1, DataTable table2)
		{
			if (IsMasterTableOf(table1, table2))
			{
				return -1;
			}
			if (IsMasterTableOf(table2, table1))
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// True when table2 has a foreign key whose related (parent) table is table1. Only direct
		/// links count, not chains through other tables.
		/// </summary>
		private static bool IsMasterTableOf(DataTable table1, DataTable table2)
		{
			foreach (var constraint in table2.Constraints)
			{
				var fk = constraint as ForeignKeyConstraint;
				if (fk != null)
				{
					if (fk.RelatedTable == table1)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
