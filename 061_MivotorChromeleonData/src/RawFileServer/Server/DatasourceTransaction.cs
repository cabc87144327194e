/*
 * Groups open file entities into one transaction that is committed or rolled back as a unit. Add
 * stores a cloned handle per FileIdentification and marks the entity with this transaction. Commit
 * then locks every entity, runs PrepareCommit on all of them before any FinalizeCommit, and
 * finally releases the locks and handles. Rollback undoes each file and disposes its handle.
 * Commit and Rollback serialize on SyncObject; once the status leaves Active, Add and Commit
 * throw, while Rollback on an aborted transaction does nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles;
using log4net;
using Properties = Mivotor.Chromeleon.Data.RawFileServer.Properties;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    class DatasourceTransaction
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DatasourceTransaction)));

        /// <summary>
        /// Only Active accepts new files or a commit; Committed and Aborted are end states, and
        /// every public operation checks the status before doing anything.
        /// </summary>
        internal enum TransactionStatus
        {
            Aborted,
            Active,
            Committed
        }

        TransactionStatus m_Status;
        readonly Guid m_Id;
        internal Guid Id {
            get { return m_Id; }
        }
        internal TransactionStatus Status {
            get { return m_Status; }
        }
        /// <summary>
        /// Commit and Rollback hold this lock for their whole run, so the two cannot overlap on one
        /// transaction; Add does not take it.
        /// </summary>
        internal object SyncObject = new object();

        /// <summary>
        /// Keyed by file id, so a file appears at most once. Each value is a clone owned by this
        /// transaction and is disposed when the transaction commits or rolls back.
        /// </summary>
        readonly Dictionary<FileIdentification, EntityHandle> m_FileHandles = new Dictionary<FileIdentification, EntityHandle>();

        public DatasourceTransaction()
        {
            m_Id = Guid.NewGuid();
            m_Status = TransactionStatus.Active;
        }

        /// <summary>
        /// If the file is already tracked, the stored handle is replaced only when it points to an
        /// UndecidedRawFile; otherwise the new handle is ignored and not cloned. Example: adding an
        /// untyped handle and then a typed handle for the same file id leaves only a clone of the
        /// typed one, and the untyped clone is disposed.
        /// </summary>
        public void Add(EntityHandle handle)
        {
            FileEntity file = handle.Entity;
            switch (m_Status) {
                case TransactionStatus.Committed:
                    throw new InvalidOperationException(Properties.Resources.ERR_INVALID_TRANSACTION_COMMITTED);
                case TransactionStatus.Aborted:
                    throw new InvalidOperationException(Properties.Resources.ERR_INVALID_TRANSACTION_ROLLEDBACK);
                case TransactionStatus.Active:
                default:
                    // A file still claimed by another transaction is taken over: that transaction
                    // is rolled back first unless the file was newly created, and the branches
                    // below then assign the file to this transaction when it is stored.
                    DatasourceTransaction otherTxn = file.Transaction;
                    if (otherTxn != null && otherTxn != this)
                    {
                        // Shouldn't happen!
                        s_Log.ErrorFormat(Properties.Resources.ERR_FILE_IN_DIFFERENT_TRANSACTION_1, file.FileId);
                        if (!file.Created) {
                            // Rolling back the other transaction clears Transaction on all its
                            // files and disposes all its handles, not just this file's.
                            otherTxn.Rollback();
                        }
                    }
                    EntityHandle otherEntity;
                    if (m_FileHandles.TryGetValue(file.FileId, out otherEntity))
                    {
                        s_Log.DebugFormat("replacing {0} by {1} in txn {2}. {3}",
                            otherEntity.Entity.GetHashCode(), handle.Entity.GetHashCode(), Id, file.FileId);
                        // There is a reference to this file in this txn
                        if (otherEntity.Entity is UndecidedRawFile)
                        {
                            // Replace those untyped with the typed document
                            m_FileHandles[file.FileId] = handle.Clone();
                            file.Transaction = this;
                            otherEntity.Dispose();
                        }
                    }
                    else
                    {
                        s_Log.DebugFormat("associating {0} with txn {1}", file.GetHashCode(), Id);
                        // add file
                        m_FileHandles.Add(file.FileId, handle.Clone());
                        file.Transaction = this;
                    }
                    break;
            }
        }

        /// <summary>
        /// Two-phase commit over all tracked files. With rollbackOnError true, a PrepareCommit
        /// failure rolls back every file, sets Aborted, disposes the handles and rethrows. With
        /// false, the files, handles and Active status are kept, so Commit or Rollback can be
        /// called again, and the exception is still rethrown.
        /// </summary>
        internal void Commit(bool rollbackOnError)
        {
            lock (SyncObject) {
                switch (m_Status) {
                    case TransactionStatus.Committed:
                        throw new InvalidOperationException(Properties.Resources.ERR_INVALID_TRANSACTION_COMMITTED);
                    case TransactionStatus.Aborted:
                        throw new InvalidOperationException(Properties.Resources.ERR_INVALID_TRANSACTION_ROLLEDBACK);
                    case TransactionStatus.Active:
                    default:
                        // Lock all documents of the transaction
                        Exception exception = null;
                        List<EntityHandle> handles = new List<EntityHandle>();
                        try
                        {
                            // Locks are taken in dictionary order, and a handle is added to the
                            // list only after its lock is held. This way the finally block exits
                            // exactly the monitors that were entered, even if one Enter throws.
                            foreach (EntityHandle handle in m_FileHandles.Values) {
                                Monitor.Enter(handle.Entity.SyncObject);
                                handles.Add(handle);
                            }

                            // Perform PrepareCommit on all files which shall be committed.
                            // An exception means that we will never be able to finish the
                            // commit operation of all files of the transaction!
                            foreach (EntityHandle handle in handles)
                            {
                                // The loop stops at the first failure, so later files never get
                                // PrepareCommit. All files are still rolled back below when
                                // rollbackOnError is set.
                                try
                                {
                                    handle.Entity.PrepareCommit();
                                }
                                catch (Exception ex)
                                {
                                    s_Log.Error("Error in PrepareCommit", ex);
                                    exception = ex;
                                    break;
                                }
                            }

                            // No file has been finalized yet at this point, which is why a
                            // rollback is still possible.
                            if (exception != null)
                            {
                                // We have to quit processing of the transaction -> rollback
                                if (rollbackOnError) {
                                    foreach (EntityHandle handle in handles) {
                                        try
                                        {
                                            FileEntity file = handle.Entity;
                                            file.Rollback();
                                            file.Transaction = null;
                                        }
                                        catch (Exception ex2)
                                        {
                                            s_Log.Fatal("Error in Rollback: ", ex2);
                                        }
                                    }
                                    // The map is cleared before the finally block disposes the
                                    // handles, so a later Rollback finds an Aborted transaction
                                    // and does nothing.
                                    m_FileHandles.Clear();
                                    m_Status = TransactionStatus.Aborted;
                                    s_Log.DebugFormat("rolled back transaction {0}", Id);
                                }
                                // The original exception is rethrown after the finally block has
                                // released the locks and, if rolled back, disposed the handles.
                                throw exception;
                            }

                            // all files are ready to commit, so commit them all.
                            // we have PrepareCommited all of them, so let's finish what the transaction requires
                            foreach (EntityHandle handle in handles)
                            {
                                // FinalizeCommit failures are only logged, so the remaining files
                                // are still finalized and the transaction still ends Committed.
                                // For the failing file, Transaction is left unchanged.
                                try
                                {
                                    FileEntity file = handle.Entity;
                                    file.FinalizeCommit();
                                    file.Transaction = null;
                                }
                                catch (Exception ex)
                                {
                                    s_Log.Fatal("Error in FinalizeCommit: ", ex);
                                }
                            }
                        }
                        finally
                        {
                            // Unlock all documents of the transaction
                            foreach (EntityHandle h in handles) {
                                FileEntity file = h.Entity;
                                Monitor.Exit(file.SyncObject);
                            }

                            // Dispose all handles (i.e. release ownerships) unless the transaction
                            // stays active
                            if (exception == null || rollbackOnError) {
                                // Example: with rollbackOnError false and a PrepareCommit error,
                                // exception is non-null and the flag is false, so nothing is
                                // disposed and the dictionary still owns its handles.
                                foreach (EntityHandle handle in handles) {
                                    handle.Dispose();
                                }
                            }
                        }

                        // Reached only when the try block threw nothing.
                        m_FileHandles.Clear();
                        m_Status = TransactionStatus.Committed;
                        s_Log.DebugFormat("committed transaction {0}", Id);
                        break;
                }
            }
        }

        /// <summary>
        /// Undoes the tracked files one at a time, each under its own entity lock, and disposes
        /// each handle even if that file's Rollback throws. Errors are logged per file so the
        /// remaining files are still processed, and the transaction then ends Aborted. On a
        /// committed transaction it throws.
        /// </summary>
        internal void Rollback()
        {
            lock (SyncObject) {
                switch (m_Status) {
                    case TransactionStatus.Committed:
                        throw new InvalidOperationException(Properties.Resources.ERR_INVALID_TRANSACTION_COMMITTED);
                    case TransactionStatus.Aborted:
                        break;
                    case TransactionStatus.Active:
                    default:
                        foreach (EntityHandle handle in m_FileHandles.Values) {
                            FileEntity file = handle.Entity;
                            try {
                                Monitor.Enter(file.SyncObject);
                                file.Rollback();
                                file.Transaction = null;
                            } catch (Exception ex2) {
                                s_Log.Fatal("Error in Rollback: ", ex2);
                            } finally {
                                if (file != null) {
                                    Monitor.Exit(file.SyncObject);
                                }
                                handle.Dispose();
                            }
                        }
                        m_FileHandles.Clear();
                        m_Status = TransactionStatus.Aborted;
                        s_Log.DebugFormat("rolled back transaction {0}", Id);
                        break;
                }
            }
        }
    }
}
