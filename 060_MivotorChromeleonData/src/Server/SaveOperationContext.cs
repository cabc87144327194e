/*
 * Bundles the values of one locked save transaction into a single object that cannot be changed
 * from outside once built: the constructor copies each argument into a property whose setter is
 * private, and nothing checks or transforms them.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Provides information about the context of a locked server transaction.
	/// </summary>
	class SaveOperationContext
	{
		/// <summary>
		/// No argument is validated, so nulls are stored as given; newTxnNo feeds
		/// NewTransactionNumber and hint feeds ApplicationHint.
		/// </summary>
		public SaveOperationContext(TransactionLogData currentTransaction,
			long newTxnNo, 
			ApplicationHint hint, 
			TemporaryTransactionNumbers temporaryTransactionNumbers,
			IDictionary<Guid, IList<CopiedItemPath>> rawDataItemsToKeep,
			int attempt,
			bool versioningEnabled
			)
		{
			CurrentTransaction = currentTransaction;
			NewTransactionNumber = newTxnNo;
			ApplicationHint = hint;
			Attempt = attempt;
			TemporaryTransactionNumbers = temporaryTransactionNumbers;
			// The dictionary is kept by reference, not copied, so later changes the caller makes
			// to it show through RawDataItemsToKeep.
			RawDataItemsToKeep = rawDataItemsToKeep;
			VersioningEnabled = versioningEnabled;
		}

		public TransactionLogData CurrentTransaction
		{
			get;
			private set;
		}

		public long NewTransactionNumber
		{
			get;
			private set;
		}

		public int Attempt
		{
			get;
			private set;
		}

		public TemporaryTransactionNumbers TemporaryTransactionNumbers
		{
			get;
			private set;
		}

		public IDictionary<Guid, IList<CopiedItemPath>> RawDataItemsToKeep
		{
			get;
			private set;
		}

		public ApplicationHint ApplicationHint
		{
			get;
			private set;
		}

		public bool VersioningEnabled
		{
			get;
			private set;
		}
	}
}
