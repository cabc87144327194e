/*
 * Describes version history. Each entry records a time, object, version, operator, operation,
 * comment and its data item, and lists numbered details that each give a row, a column, old and
 * new values and a comment.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	public interface ICm6History
	{
		IEnumerable<ICm6HistoryEntry> History { get; }
	}

	public interface ICm6HistoryDetail
	{
		int Number { get; }

		string RowId { get; }

		string ColumnId { get; }

		string OldValue { get; }

		string NewValue { get; }

		string Comment { get; }
	}

	public interface ICm6HistoryEntry
	{
		System.DateTime Time { get; }

		string Object { get; }

		int Version { get; }

		string Operator { get; }

		string OperationId { get; }

		string Comment { get; }

		IEnumerable<ICm6HistoryDetail> Details { get; }

		IDataItem DataItem { get; }
	}
}
