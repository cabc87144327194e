/*
 * Helpers that turn column/value pairs into command parameters typed by their DataColumn, and that
 * check a result dictionary for a column whose value has the expected type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	#region Using directives.

	#endregion

	internal static class CommandUtility
	{
		/// <summary>
		/// Because this is an iterator, the null check runs only when the result is first
		/// enumerated, not when the method is called.
		/// </summary>
		public static IEnumerable<CommandParameter> GetParametersFromColumnValues(
		 IEnumerable<KeyValuePair<DataColumn, object>> columnValues)
		{
			if (columnValues == null)
			{
				throw new ArgumentNullException(nameof(columnValues));
			}

			foreach (var columnValue in columnValues)
			{
				yield return new CommandParameter(columnValue.Value, columnValue.Key.DataType);
			}
		}

		/// <summary>
		/// Throws DataAdapterException if the column is absent, if its value is null when allowNull
		/// is false, or if the value is not an instance of columnType. Derived types and interface
		/// implementations pass the type check.
		/// </summary>
		public static void CheckResultColumn(
		 IDictionary<DataColumn, object> result,
		 DataColumn column,
		 Type columnType,
		 bool allowNull = false)
		{
			if (result == null)
			{
				throw new ArgumentNullException(nameof(result));
			}
			if (column == null)
			{
				throw new ArgumentNullException(nameof(column));
			}
			if (columnType == null)
			{
				throw new ArgumentNullException(nameof(columnType));
			}

			if (!result.ContainsKey(column))
			{
				throw new DataAdapterException();
			}

			var value = result[column];

			if ((value == null && !allowNull) ||
			    (value != null && !columnType.IsInstanceOfType(value)))
			{
				throw new DataAdapterException();
			}
		}
	}
}
