/*
 * Holds the lock state reported for a cache transaction: the current state, the owning identity
 * when another instance holds the lock, the last error, and a list of pending acquire actions.
 * Each SetTo method sets the state and clears whatever does not apply to it, so the owner is
 * non-null only after SetToLockedByOtherInstance and the exception only after SetToError.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
	internal class CacheTransactionLockStatus : ITransactionLockStatus
	{
		private LockingIdentity m_Owner;
		internal readonly List<IPendingAction> m_PendingAcquireActions = new List<IPendingAction>();

		public CacheTransactionLockStatus()
		{
			// A new status starts in the Locked state with no owner and no exception.
			SetToLocked();
		}

		#region Properties
		/// <summary>
		/// A single shared instance, created in the Locked state with an empty pending list.
		/// </summary>
		private static readonly CacheTransactionLockStatus m_Empty = new CacheTransactionLockStatus();
		internal static CacheTransactionLockStatus Empty { get { return m_Empty; } }

		public TransactionLockStates CurrentState { get; private set; }
		public LockingIdentity OtherInstance { get { return m_Owner; } }
		public Boolean HasPendingAcquire { get { return m_PendingAcquireActions.Count > 0; } }
		public Exception LastException { get; private set; }
		#endregion

		#region State Helper
		internal void SetToLockedByOtherInstance(LockingIdentity owner)
		{
			CurrentState = TransactionLockStates.LockedByOtherInstance;
			m_Owner = owner;
			LastException = null;
		}

		internal void SetToStaleData()
		{
			CurrentState = TransactionLockStates.StaleData;
			m_Owner = null;
			LastException = null;
		}

		internal void SetToLocked()
		{
			CurrentState = TransactionLockStates.Locked;
			m_Owner = null;
			LastException = null;
		}

		internal void SetToError(Exception exception)
		{
			CurrentState = TransactionLockStates.Error;
			m_Owner = null;
			LastException = exception;
		}

		internal void SetToLockMissing()
		{
			CurrentState = TransactionLockStates.LockMissing;
			m_Owner = null;
			LastException = null;
		}
		#endregion
	}
}
