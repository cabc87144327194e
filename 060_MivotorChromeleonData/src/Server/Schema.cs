/*
 * Holds a database schema as a DataSet named after the schema. Unique indexes are stored as
 * UniqueConstraint objects on its tables, and non-unique indexes are kept separately in Indices.
 * All lookups scan linearly and compare names with invariant-culture, case-insensitive matching,
 * so Orders and ORDERS name the same table.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Data;
#endregion

namespace Mivotor.Chromeleon.Data.Server
{
	public class Schema
	{
		public Schema(string schemaName)
		{
			// Only null is rejected; an empty name still creates a DataSet.
			if (schemaName == null)
				throw new ArgumentNullException("schemaName");

			DataSet = new DataSet(schemaName);
			Indices = new List<DataIndex>();
		}

		public DataSet DataSet { get; private set; }
		public IList<DataIndex> Indices { get; private set; }

		public bool ContainsTable(string tableName)
		{
			foreach (DataTable table in DataSet.Tables)
			{
				if (table.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
					return true;
			}

			return false;
		}

		public bool ContainsColumn(string tableName, string columnName)
		{
			return GetColumn(tableName, columnName) != null;
		}

		/// <summary>
		/// Returns the first matching column from any table whose name matches. A null table or
		/// column name matches nothing, so the method yields null.
		/// </summary>
		public DataColumn GetColumn(string tableName, string columnName)
		{
			foreach (DataTable table in DataSet.Tables)
			{
				if (table.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (DataColumn column in table.Columns)
					{
						if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
							return column;
					}
				}
			}
			return null;
		}

		public bool ContainsUniqueIndex(string tableName, string indexName)
		{
			foreach (DataTable table in DataSet.Tables)
			{
				if (table.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
				{
					// Constraints can also hold other kinds, such as foreign keys; the as-cast
					// skips anything that is not a UniqueConstraint.
					foreach (object constraintAsObject in table.Constraints)
					{
						UniqueConstraint constraint = constraintAsObject as UniqueConstraint;
						if (constraint != null && constraint.ConstraintName.Equals(indexName, StringComparison.InvariantCultureIgnoreCase))
							return true;
					}
				}
			}
			return false;
		}

		public bool ContainsNonUniqueIndex(string tableName, string indexName)
		{
			foreach (DataIndex index in Indices)
			{
				if (index.Table.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase) &&
					index.IndexName.Equals(indexName, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
