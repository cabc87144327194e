using System;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Can be used to obtain the current state
	/// </summary>
	public interface ITransactionLockStatus
	{
		/// <summary>
		/// Gets the current state of the transaction.
		/// </summary>
		TransactionLockStates CurrentState { get; }

		/// <summary>
		/// Gets the identity of the instrument manager that currently holds the lock.
		/// </summary>
		/// <remarks>
		/// Is <see langword="null"/> if no instrument manager holds the lock.
		/// </remarks>
		LockingIdentity OtherInstance { get; }

		/// <summary>
		/// Indicates whether the transaction management waits for the
		/// asynchronous grant of a lock.
		/// </summary>
		/// <remarks>
		/// This information is interesting for programmers as there are situations where they would
		/// not wait but rather give up in such cases.
		/// </remarks>
		bool HasPendingAcquire { get; }

		/// <summary>
		/// Last exception occurred while trying to obtain a lock
		/// </summary>
		Exception LastException { get; }
	}
}
