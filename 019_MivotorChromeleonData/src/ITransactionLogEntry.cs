using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents a transaction log entry.
	/// </summary>
	public interface ITransactionLogEntry : ICloneable
	{
		/// <summary>
		/// Gets the unique id of the log entry
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// Gets the number in which the log entry was added to the queue.
		/// </summary>
		long Number { get; }

		/// <summary>
		/// Gets the data source that was committed.
		/// </summary>
		string DataSourceName { get; }

		/// <summary>
		/// Gets the user that committed the transaction
		/// </summary>
		IIdentity User { get; }

		/// <summary>
		/// Gets the client computer that committed the transaction.
		/// </summary>
		string ClientComputer { get; }

		/// <summary>
		/// Gets the start time of the commit.
		/// </summary>
		DateTimeOffset StartTime { get; }

		/// <summary>
		/// Gets the commit time.
		/// </summary>
		TimeSpan Duration { get; }

		/// <summary>
		/// Gets the comment for the transaction.
		/// </summary>
		string Comment { get; }
	}
}
