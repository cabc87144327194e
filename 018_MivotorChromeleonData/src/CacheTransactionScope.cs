/*
 * Wraps a TransactionScope and records the cache locking option for the transaction. A
 * thread-static field allows one scope per thread: the constructor throws when one is already set,
 * and Dispose clears it in a finally block even if disposing the inner scope throws. The shorter
 * constructors default to Required, TimeSpan.MaxValue and Immediate locking.
 */
using System;

using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
	public class CacheTransactionScope : IDisposable
	{
		private readonly CacheTransactionScopeLockingOption m_LockingOption;
		private readonly TransactionScope m_scope;
		[ThreadStatic]
		internal static CacheTransactionScope s_currentScope;

		public CacheTransactionScope()
			: this(TransactionScopeOption.Required)
		{
		}

		public CacheTransactionScope(TransactionScopeOption option)
			: this(option, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate)
		{
		}

		public CacheTransactionScope(CacheTransactionScopeLockingOption option)
			: this(TransactionScopeOption.Required, TimeSpan.MaxValue, option)
		{
		}

		public CacheTransactionScope(TransactionScopeOption option, TimeSpan timeSpan, CacheTransactionScopeLockingOption lockingOption)
		{
			// The check runs before the inner TransactionScope is created, so a nested scope on
			// the same thread fails without starting one.
			if (s_currentScope != null) { throw new InvalidOperationException("A CacheTransactionScope already exists."); }
			s_currentScope = this;
			this.m_LockingOption = lockingOption;
			this.m_scope = new TransactionScope(option, timeSpan);
		}

		public CacheTransactionScopeLockingOption LockingOption { get { return this.m_LockingOption; } }

		public void Dispose()
		{
			try
			{
				this.m_scope.Dispose();
			}
			finally
			{
				s_currentScope = null;
			}
		}

		public void Complete()
		{
			this.m_scope.Complete();
		}
	}
}
