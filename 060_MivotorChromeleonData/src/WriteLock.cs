using System;
using Mivotor.Chromeleon.Data.Server;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using System.Security.AccessControl;
using System.IO;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A container and resource-manager for different types of locks that are required to preserve the integrity of transactions.
	/// </summary>
	internal class WriteLock
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="commandManager">The connection to the database on which to acquire the lock.</param>
		/// <param name="itemIds">Identifies the objects to be locked.</param>
		/// <param name="globalOptions">Specifies the types of global locks to acquire.</param>
		public WriteLock(CommandManager commandManager, IEnumerable<Guid> itemIds, GlobalWriteLockOptions globalOptions)
			:
			this(commandManager, new Version(), Guid.NewGuid(), itemIds, globalOptions)
		{
			//This constructor emulates the schema that was used by CM 7.0.
			if ((globalOptions & GlobalWriteLockOptions.Emulation71) != 0)
			{
				// The short constructor passes an empty schema version and a fresh random
				// transaction id, which the 7.1 emulation cannot use, so that option is rejected.
				throw new IOException("CM 7.1 emulation requires a transaction id and the schema version.");
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="commandManager">The connection to the database on which to acquire the lock.</param>
		/// <param name="schemaVersion">Version of the database schemaon which to acquire the lock.</param>
		/// <param name="txnId">Identifies the current transaction.</param>
		/// <param name="itemIds">Identifies the items to be locked.</param>
		/// <param name="globalOptions">Specifies the types of global locks to acquire.</param>
		public WriteLock(CommandManager commandManager, Version schemaVersion, Guid txnId, IEnumerable<Guid> itemIds, GlobalWriteLockOptions globalOptions)
		{
			if (commandManager == null)
			{
				throw new ArgumentNullException("commandManager");
			}

			// At least one of Shared, Exclusive or Emulation71 is required; item locks alone are
			// refused.
			if ((globalOptions & (GlobalWriteLockOptions.Shared | GlobalWriteLockOptions.Exclusive | GlobalWriteLockOptions.Emulation71)) == 0)
			{
				throw new ArgumentException("At least one type of global lock must be set.");
			}

			CommandManager = commandManager;
			SchemaVersion = schemaVersion;
			
			if (itemIds != null)
			{
				// The ids are copied, so later changes to the caller's sequence do not alter what
				// gets locked; null means no item locks.
				ItemIds = new List<Guid>(itemIds);
			}
			else
			{
				ItemIds = new List<Guid>();
			}

			GlobalOptions = globalOptions;
			TransactionId = txnId;
		}

		/// <summary>
		/// Acquires a shared or exclusive database lock, or both and acquires a normal lock on each item.
		/// </summary>
		public void Acquire()
		{
			if (Acquired)
			{
				throw new InvalidOperationException("The lock has already been acquired.");
			}

			// Database locks are held only until the transaction ends, so acquiring outside one
			// would lock nothing lasting.
			if (!ConnectionManager.IsTransactionPending)
			{
				throw new InvalidOperationException("A lock is useless without open transaction.");
			}

			// Global locks come before item locks; any failure is wrapped as
			// WriteLockDeniedException and Acquired stays false, though steps already run are not
			// undone.
			try
			{
				if ((GlobalOptions & GlobalWriteLockOptions.Shared) != 0)
				{
					AcquireSharedGlobalLock();
				}

				if ((GlobalOptions & GlobalWriteLockOptions.Exclusive) != 0)
				{
					AcquireExclusiveGlobalLock();
				}

				if ((GlobalOptions & GlobalWriteLockOptions.Emulation71) != 0)
				{
					Acquire71Lock();
				}

				if (ItemIds.Count > 0)
				{
					AcquireItemLocks();
				}
			}
			catch (Exception e)
			{
				throw new WriteLockDeniedException(e);
			}

			Acquired = true;
		}

		/// <summary>
		/// Releases the lock own by this <see cref="WriteLock"/> instance.
		/// </summary>
		/// <remarks>The lock must have been acquired before by calling <see cref="WriteLock.Acquire"/>.</remarks>
		public void Release()
		{
			if (!Acquired)
			{
				throw new InvalidOperationException("The lock can't be released because it has not been acquired.");
			}

			// Table and item locks are released by the database when the transaction ends; only
			// the 7.1 lock row is deleted here.
			if ((GlobalOptions & GlobalWriteLockOptions.Emulation71) != 0)
			{
				Release71Lock();
			}

			Acquired = false;
		}

		#region Private API

		private bool Acquired
		{
			get;
			set;
		}

		private CommandManager CommandManager
		{
			get;
			set;
		}

		private ConnectionManager ConnectionManager
		{
			get { return CommandManager.ConnectionManager; }
		}

		private DatabaseAttributes DatabaseAttributes
		{
			get { return CommandManager.DatabaseAttributes; }
		}

		private Version SchemaVersion
		{
			get;
			set;
		}

		private List<Guid> ItemIds
		{
			get;
			set;
		}

		private GlobalWriteLockOptions GlobalOptions
		{
			get;
			set;
		}

		private Guid TransactionId
		{
			get;
			set;
		}

		private void AcquireExclusiveGlobalLock()
		{
			string lockStmt = CommandManager.DatabaseAttributes.AcquireExclusiveTableLockFormat;
			AcquireTableLock(lockStmt);
		}

		private void AcquireSharedGlobalLock()
		{
			string lockStmt = CommandManager.DatabaseAttributes.AcquireSharedTableLockFormat;
			AcquireTableLock(lockStmt);
		}

		private void AcquireTableLock(string fmt)
		{
			// The lock table name is put into the provider's format and wrapped as a batch.
			string stmt = WrapStatement(string.Format(CultureInfo.InvariantCulture, fmt, CommandManager.SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LockTable)));

			CommandManager.Execute(stmt);
		}

		private void AcquireItemLocks()
		{
			foreach (Guid id in ItemIds)
			{
				// One statement per item, filtered by item id through command parameters.
				string fmt = CommandManager.DatabaseAttributes.AcquireUpdateLockFormat;
				ColumnEqualsValueExpression filterExpression = new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.ItemIdColumn, id, 0);
				string stmt = string.Format(CultureInfo.InvariantCulture, fmt, CommandManager.SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemTable), filterExpression.GetExpressionText());

				CommandManager.Execute(stmt, filterExpression.GetCommandParameters());
			}
		}

		private void Acquire71Lock()
		{
			string lockpath;

			// Schemas from the Oracle-compatible version on store "/" as lock path, older ones an
			// empty string.
			if (SchemaVersion >= SchemaVersions.VersionOracleCompatible)
			{
				lockpath = "/";
			}
			else
			{
				lockpath = string.Empty;
			}

			List<KeyValuePair<System.Data.DataColumn, Object>> columnValuePairs = new List<KeyValuePair<System.Data.DataColumn, Object>> 
			{ 
				new KeyValuePair<DataColumn, object>(DatabaseSchema.LockPathColumn, lockpath),
				new KeyValuePair<DataColumn, object>(DatabaseSchema.LockTransactionIdColumn, TransactionId)
			};

			List<DataColumn> columns = new List<DataColumn> { DatabaseSchema.LockPathColumn, DatabaseSchema.LockTransactionIdColumn };
			string insert = WrapStatement(CommandManager.CreateInsertCommandText(columns, 0));

			CommandManager.Execute(insert, columnValuePairs);
		}

		private void Release71Lock()
		{
			Dictionary<DataColumn, object> columnValuePairs = new Dictionary<DataColumn, object>();

			columnValuePairs.Add(DatabaseSchema.LockTransactionIdColumn, TransactionId);
			// Deletes the lock row by transaction id alone, so every row with this id is removed.
			CommandManager.Delete(columnValuePairs);
		}

		private string WrapStatement(string stmt)
		{
			// Result is begin marker + statement + delimiter + end marker, all taken from the
			// database attributes.
			return DatabaseAttributes.BatchStatementBegin + stmt + DatabaseAttributes.BatchStatementsDelimiter + DatabaseAttributes.BatchStatementEnd;
		}
	}

	#endregion
}
