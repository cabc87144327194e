/*
 * Describes a named index over columns of a single DataTable: key columns, optional included
 * (non-key) columns and three behaviour flags. Every shorter constructor supplies defaults and
 * chains into the full constructor, which validates the columns before storing them. The owning
 * table is never stored; it is read from the first key column. ToString renders the index as
 * SQL-like text.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;
	using Mivotor.Chromeleon.Data.Common;

	public class DataIndex
	{
		public DataIndex(string name, DataColumn keyColumn) 
			: this(name, new[] { keyColumn })
		{
		}

		public DataIndex(string name, DataColumn keyColumn, bool disallowPageLocks, bool useNonKeyAsKeyColumnsIfUnsupported, bool ignoreForStandardDataVaults) 
			: this(name, new[] { keyColumn }, new DataColumn[0], disallowPageLocks, useNonKeyAsKeyColumnsIfUnsupported, ignoreForStandardDataVaults)
		{
		}

		public DataIndex(string name, DataColumn keyColumn, bool disallowPageLocks)
			: this(name, new[] { keyColumn }, disallowPageLocks)
		{
		}

		public DataIndex(string name, DataColumn[] keyColumns)
			: this(name, keyColumns, new DataColumn[0])
		{
		}

		public DataIndex(string name, DataColumn[] keyColumns, bool disallowPageLocks)
			: this(name, keyColumns, new DataColumn[0], disallowPageLocks, false, false)
		{
		}

		public DataIndex(string name, DataColumn[] keyColumns, DataColumn[] nonKeyColumns)
			: this(name, keyColumns, nonKeyColumns, false, false, false)
		{
		}

		/// <summary>
		/// Null checks come first because CheckColumns reads keyColumns.Count and enumerates
		/// nonKeyColumns, which would fail with a less specific exception on null.
		/// </summary>
		public DataIndex(string name, DataColumn[] keyColumns, DataColumn[] nonKeyColumns, bool disallowPageLocks,
			bool useNonKeyAsKeyColumnsIfUnsupported, bool ignoreForStandardDataVaults)
		{
			if (keyColumns == null)
				throw new ArgumentNullException("keyColumns");
			if (nonKeyColumns == null)
				throw new ArgumentNullException("nonKeyColumns");
			if (name == null)
				throw new ArgumentNullException("name");

			// Validation runs before any property is assigned, so a rejected index leaves no
			// half-set instance.
			CheckColumns(keyColumns, nonKeyColumns);

			IndexName = name;
			// The arrays are kept by reference, so later changes to the caller's arrays are
			// visible through these properties.
			KeyColumns = keyColumns;
			NonKeyColumns = nonKeyColumns;
			DisallowPageLocks = disallowPageLocks;
			UseNonKeyAsKeyColumnsIfUnsupported = useNonKeyAsKeyColumnsIfUnsupported;
			IgnoreForStandardDataVaults = ignoreForStandardDataVaults;
		}

		public string IndexName { get; private set; }

		public DataColumn[] KeyColumns { get; private set; }

		public DataColumn[] NonKeyColumns { get; private set; }

		public DataTable Table
		{
			get
			{
				// Construction rejects an empty key list. This guard matters only if the array's
				// length is zero, and it would otherwise throw an IndexOutOfRangeException.
				if (KeyColumns.Length == 0)
					throw new InvalidOperationException(ErrorMessages.ZeroIndexColumns);
				return KeyColumns[0].Table;
			}
		}

		public bool DisallowPageLocks { get; private set; }

		public bool UseNonKeyAsKeyColumnsIfUnsupported { get; private set; }

		public bool IgnoreForStandardDataVaults { get; private set; }

		public override string ToString()
		{
			// Example: an index named IX_A on table T with keys a and b yields "INDEX IX_A ON T
			// (a, b)". Adding non-key column c appends " INCLUDE (c)".
			string s = string.Format(
				CultureInfo.InvariantCulture, 
				"INDEX {0} ON {1} ({2})", 
				IndexName, 
				Table.TableName, 
				string.Join(", ", KeyColumns.Select(col => col.ColumnName)));

			if (NonKeyColumns.Length > 0)
			{
				s += string.Format(
					CultureInfo.InvariantCulture,
					" INCLUDE ({0})",
					string.Join(", ", NonKeyColumns.Select(col => col.ColumnName)));

			}

			return s;
		}

		/// <summary>
		/// Key columns are taken as ICollection so their count can be checked without enumerating.
		/// Duplicates are not examined.
		/// </summary>
		private static void CheckColumns(ICollection<DataColumn> keyColumns, IEnumerable<DataColumn> nonKeyColumns)
		{
			if (keyColumns.Count == 0)
				throw new ArgumentException(ErrorMessages.ZeroIndexColumns);

			DataTable table = null;
			// The first column fixes the expected table, and every later key or non-key column
			// must reference the same DataTable instance.
			foreach (DataColumn column in keyColumns.Concat(nonKeyColumns))
			{
				if (column == null)
					throw new ArgumentException(ErrorMessages.IndexColumnNull);
				if (table == null)
					table = column.Table;
				else if (table != column.Table)
					throw new ArgumentException(ErrorMessages.IndexColumnsDifferentTables);
			}
		}
	}
}
