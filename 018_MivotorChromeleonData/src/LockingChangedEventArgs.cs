/*
 * Event data pairing a transaction with its new lock status; the constructor sets both and private
 * setters keep them fixed afterwards.
 */
using System;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    // class LockingChangedEventArgs
	public class LockingChangedEventArgs : EventArgs
	{		
		/// <summary>
		/// Neither argument is checked, so a null transaction or status is stored as given.
		/// </summary>
		public LockingChangedEventArgs(Transaction transaction, ITransactionLockStatus newStatus)
		{
			Transaction = transaction;
			Status = newStatus;  
		} // LockingChangedEventArgs()

		public Transaction Transaction { get; private set; }

		public ITransactionLockStatus Status { get; private set; }

	} // class LockingChangedEventArgs
} // namespace Mivotor.Chromeleon.Data
