/*
 * Wraps a cache transaction failure or an aborted System.Transactions transaction as a task error;
 * the constructor used chooses ErrorCacheTransaction or ErrorAbortedTransaction. The ErrorCode is
 * built once in the constructor and returned unchanged afterwards.
 */
using System.Transactions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	internal class DatabaseTransactionException : TaskInstanceErrorExceptionBase
	{
		private readonly ErrorCode m_TaskInstanceErrorCode;

		/// <summary>
		/// The base receives the source's own inner exception when there is one, otherwise the
		/// source itself, so the base never gets a null inner exception.
		/// </summary>
		public DatabaseTransactionException(CacheTransactionException cacheTransactionException) : base(cacheTransactionException.Message,
			cacheTransactionException.InnerException != null ? cacheTransactionException.InnerException : cacheTransactionException)
		{
			string message = string.Empty;
			message = GetFirstMessage(message);
			CollectAllMessages(ref message, cacheTransactionException);
			m_TaskInstanceErrorCode = new ErrorCode()
			{
				Value = TaskInstanceErrorCode.ErrorCacheTransaction,
				Message = message
			};
		}
		public DatabaseTransactionException(TransactionAbortedException transactionAbortedException)
			: base(transactionAbortedException.Message,
			transactionAbortedException.InnerException != null ? transactionAbortedException.InnerException : transactionAbortedException)
		{
			string message = string.Empty;
			// Unlike the cache overload, this one passes the aborted exception to GetFirstMessage.
			message = GetFirstMessage(transactionAbortedException, message);
			CollectAllMessages(ref message, transactionAbortedException);
			m_TaskInstanceErrorCode = new ErrorCode()
			{
				Value = TaskInstanceErrorCode.ErrorAbortedTransaction,
				Message = message
			};
		}

		public override ErrorCode ErrorCode
		{
			get
			{
				return m_TaskInstanceErrorCode;
			}
		}
	}
}
