/*
 * Extension methods that read optional settings stored in the ExtendedProperties of columns,
 * tables and unique constraints, using property keys declared on this partial class. Each method
 * falls back to a permissive default when the entry is missing or holds a value of the wrong type.
 * ReferenceSchema holds the schema whose DataSet and index list the private properties expose.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Mivotor.Chromeleon.Data.Common;

	// These extension methods have to be declared in a separate non-generic static class.
	internal static partial class DatabaseSchema
	{
		#region Properties

		/// <summary>
		/// Only code inside this class can set this. Both private properties below dereference it,
		/// so they throw a NullReferenceException until it has been assigned.
		/// </summary>
		public static Schema ReferenceSchema { get; private set; }

		private static DataSet ReferenceDataSet { get { return ReferenceSchema.DataSet; } }
		private static IList<DataIndex> Indices { get { return ReferenceSchema.Indices; } }

		#endregion

		#region Extension methods

		/// <summary>
		/// A column is used for versions from its minimum (inclusive) up to its recalled version
		/// (exclusive). Example: with a minimum of 2.0 and a recall at 3.0, version 1.5 returns
		/// false, 2.0 returns true and 3.0 returns false. A missing or non-Version entry leaves
		/// that bound open.
		/// </summary>
		public static bool IsUsedBySchema(this DataColumn column, Version schemaVersion)
		{
			if (column.ExtendedProperties.ContainsKey(MinimumSchemaVersionPropertyKey))
			{
				object value = column.ExtendedProperties[MinimumSchemaVersionPropertyKey];
				Version minimumSchemaVersion = value as Version;
				if (minimumSchemaVersion != null)
				{
					if (schemaVersion < minimumSchemaVersion)
						return false;
				}
			}

			if(column.ExtendedProperties.ContainsKey(RecalledSchemaVersionPropertyKey))
			{
				object value = column.ExtendedProperties[RecalledSchemaVersionPropertyKey];
				Version recalledSchemaVersion = value as Version;
				if (recalledSchemaVersion != null)
				{
					if (schemaVersion >= recalledSchemaVersion)
						return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Returns the stored flag, or false if the entry is absent or is not a bool.
		/// </summary>
		public static bool DisableLockEscalation(this DataTable table)
		{
			if (table.ExtendedProperties.ContainsKey(DisableLockEscalationPropertyKey))
			{
				object value = table.ExtendedProperties[DisableLockEscalationPropertyKey];
				if (value is bool)
				{
					var flag = (bool) value;
					return flag;
				}
			}
			return false;
		}

		/// <summary>
		/// This uses the same property key that DisallowPageLocks reads from constraints, but reads
		/// it from the table itself.
		/// </summary>
		public static bool DisallowPrimaryKeyPageLocks(this DataTable table)
		{
			if (table.ExtendedProperties.ContainsKey(DisallowPageLocksPropertyKey))
			{
				object value = table.ExtendedProperties[DisallowPageLocksPropertyKey];
				if (value is bool)
				{
					var flag = (bool)value;
					return flag;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the per-constraint flag. This is independent of the table-level flag read by
		/// DisallowPrimaryKeyPageLocks.
		/// </summary>
		public static bool DisallowPageLocks(this UniqueConstraint index)
		{
			if (index.ExtendedProperties.ContainsKey(DisallowPageLocksPropertyKey))
			{
				object value = index.ExtendedProperties[DisallowPageLocksPropertyKey];
				if (value is bool)
				{
					var flag = (bool)value;
					return flag;
				}
			}
			return false;
		}

		#endregion
	}
}
