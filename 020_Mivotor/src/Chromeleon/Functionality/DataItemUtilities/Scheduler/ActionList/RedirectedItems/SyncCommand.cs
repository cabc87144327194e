/*
 * Syncs one injection between a local and a remote sequence, with the kind of change fixed when
 * the command is built. ExecuteTransaction sends Add, Update and Remove to private static helpers
 * and does nothing for ChangePosition or any other value. Each helper first checks through the
 * passed item cache adapter that the sequences it touches are online. It then works inside its own
 * new transaction scope with no timeout, marks that transaction to ignore the replication
 * framework, and completes and logs the scope. Finally it hands a UTC-stamped message to the
 * audit-trail callback. Injections are matched across the two sequences by CopiedId only.
 */
using System;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    /// Command to syncronize the change of two injections.
    /// </summary>
    internal class SyncCommand
    {
        /// <summary>
        /// Set once in the constructor, so an instance always applies the same kind of change,
        /// whatever copy id it is given.
        /// </summary>
        private readonly SyncCommandType m_SyncCommandType;

        public SyncCommand(SyncCommandType syncCommandType)
        {
            m_SyncCommandType = syncCommandType;
        }

        /// <summary>
        /// Gets the SyncCommandType.
        /// </summary>
        public SyncCommandType CommandType
        {
            get { return m_SyncCommandType; }
        }

        /// <summary>
        /// Execution entry for syncronize a single injection between a local and remote (smartX) sequence.
        /// </summary>
        /// <param name="localSequence">Source sequence - e.g. the sequence in case enhanced integration: or CM5/eCM.</param>
        /// <param name="remoteSequence">target sequence - most likely the target sequence within XData.</param>
        /// <param name="copyId">copyId of injection to be syncronized.</param>
        /// <param name="logToAuditTrail">action to log a message to the audit trail.</param>
        /// <param name="itemCacheAdapter">itemcacheAdapter performing the command</param>
        internal void ExecuteTransaction(ISequence localSequence, ISequence remoteSequence, Guid copyId, Action<string> logToAuditTrail, IItemCacheAdapter itemCacheAdapter)
        {
            // ChangePosition and unknown values touch neither sequence and write nothing to the
            // audit trail.
            switch (CommandType)
            {
                case SyncCommandType.AddInjection:
                    AddInjection(localSequence, remoteSequence, copyId, logToAuditTrail, itemCacheAdapter);
                    break;
                case SyncCommandType.UpdateInjection:
                    UpdateInjection(localSequence, remoteSequence, copyId, logToAuditTrail, itemCacheAdapter);
                    break;
                case SyncCommandType.RemoveInjection:
                    // Removal reads only the remote sequence, so the local one is neither checked
                    // for being online nor searched.
                    RemoveInjection(remoteSequence, copyId, logToAuditTrail, itemCacheAdapter);
                    break;
                case SyncCommandType.ChangePosition:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Find an injection within a sequence by it's copyId.
        /// </summary>
        /// <param name="sequence">Sequence in which the injection is looked for.</param>
        /// <param name="injectionCopyId">CopyId which is searched for within the sequence.</param>
        /// <returns>Return the injection with the specified copyId.</returns>
        internal static IInjection FindInjection(ISequence sequence, Guid injectionCopyId)
        {
            IInjection injectionToReturn = null;

            // Linear scan that returns the first injection with a matching CopiedId, or null when
            // none matches, including when the sequence has no injections.
            foreach (IInjection injection in sequence.Injections)
            {
                if (injection.CopiedId == injectionCopyId)
                {
                    injectionToReturn = injection;
                    break;
                }
            }

            return injectionToReturn;
        }

        private static void AddInjection(ISequence localSequence, ISequence remoteSequence, Guid injectionCopyId, Action<string> logToAuditTrail, IItemCacheAdapter itemCacheAdapter)
        {
            // If either sequence is offline, nothing is copied or logged, and the caller gets no
            // signal.
            if (itemCacheAdapter.IsOnline(localSequence.Url) && itemCacheAdapter.IsOnline(remoteSequence.Url))
            {
                string logMessage;
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    // If the copy id is not found locally, nothing is copied, but the scope still
                    // completes and the log text carries an empty name.
                    IInjection injectionToAdd = FindInjection(localSequence, injectionCopyId);
                    string injectionName = string.Empty;

                    if (injectionToAdd != null)
                    {
                        // Reload runs before Status is read, so the branch below is decided on the
                        // reloaded value.
                        injectionToAdd.Reload();
                        injectionName = injectionToAdd.Name;

                        // A null status, or any value other than 1.0 and 2.0, takes the full copy.
                        // For example, 0 or 3.0 copies the injection with its children, while 2.0
                        // takes the else branch.
                        if ((injectionToAdd.Status.Value == null) || !(injectionToAdd.Status.Value == 2.0 || injectionToAdd.Status.Value == 1.0))
                        {
                            injectionToAdd.CopyTo(remoteSequence, CopyOptions.None);
                        }
                        else
                        {
                            // The child filter rejects every child, so only the injection itself
                            // is copied, and then the copy's status is set to 0. The local
                            // injection's status is left as it was. If the result is not an
                            // IInjection, no status is reset.
                            var target = injectionToAdd.CopyTo(remoteSequence, child => false, CopyOptions.None) as IInjection;

                            if (target != null)
                            {
                                target.Status.Value = 0;
                            }
                        }
                    }

                    // Called before CompleteAndLogScope, while Transaction.Current is still this
                    // scope's transaction.
                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                    logMessage = TaskInterpreterLogHelper.CompleteAndLogScope(string.Format("Add injection '{0}' ", injectionName), scope);
                }

                // The UTC time in the sortable "u" format is appended after the scope is disposed,
                // so it stamps the moment the work finished.
                logMessage = string.Format("{0} - {1}", logMessage, DateTime.Now.ToUniversalTime().ToString("u"));
                logToAuditTrail(logMessage);
            }
        }

        /// <summary>
        /// Only the first remote injection with the copy id is deleted. If none matches, the scope
        /// still completes and the audit message names an empty string.
        /// </summary>
        private static void RemoveInjection(ISequence remoteSequence, Guid injectionCopyId, Action<string> logToAuditTrail, IItemCacheAdapter itemCacheAdapter)
        {
            if (itemCacheAdapter.IsOnline(remoteSequence.Url))
            {
                string logMessage;
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    string injectionName = string.Empty;
                    foreach (IInjection injection in remoteSequence.Injections)
                    {
                        if (injection.CopiedId == injectionCopyId)
                        {
                            injectionName = injection.Name;
                            injection.Delete();
                            break;
                        }
                    }

                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                    logMessage = TaskInterpreterLogHelper.CompleteAndLogScope(string.Format("Delete injection '{0}'", injectionName), scope);
                }

                logMessage = string.Format("{0} - {1}", logMessage, DateTime.Now.ToUniversalTime().ToString("u"));
                logToAuditTrail(logMessage);
            }
        }

        /// <summary>
        /// Only a local injection whose status is null, or not 1.0 or 2.0, is synced. Any other
        /// case leaves injectionName empty and takes the quiet path below.
        /// </summary>
        private static void UpdateInjection(ISequence localSequence, ISequence remoteSequence, Guid injectionCopyId, Action<string> logToAuditTrail, IItemCacheAdapter itemCacheAdapter)
        {
            if (itemCacheAdapter.IsOnline(localSequence.Url) && itemCacheAdapter.IsOnline(remoteSequence.Url))
            {
                string logMessage;
                using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    string injectionName = string.Empty;

                    IInjection injectionToClone = FindInjection(localSequence, injectionCopyId);
                    if (injectionToClone != null)
                    {
                        injectionToClone.Reload();

                        if ((injectionToClone.Status.Value == null) || !(injectionToClone.Status.Value == 2.0 || injectionToClone.Status.Value == 1.0))
                        {
                            injectionName = injectionToClone.Name;
                            // remoteInjection is null when the remote sequence has no injection
                            // with this copy id, and it is passed on to SyncInjections as is.
                            IInjection remoteInjection = FindInjection(remoteSequence, injectionCopyId);

                            var syncInjections = new SyncInjections(injectionToClone, remoteInjection);
                            syncInjections.Run();

                            // The message count serves as the change check. When there are
                            // changes, a start line is written, then each message as its own audit
                            // entry.
                            if (syncInjections.Messages.Count > 0)
                            {
                                // Log the start of the injection only in case we have any changes.
                                logToAuditTrail(string.Format("Start updating injection '{0}'", injectionName));
                                foreach (String message in syncInjections.Messages)
                                {
                                    logToAuditTrail(message);
                                }
                            }
                            else
                            {
                                // attributes not changed.
                                // dont write anything to logfile.
                                injectionName = string.Empty;
                            }
                        }
                    }

                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                    // An empty name means the local injection was not found, had status 1.0 or
                    // 2.0, or had no changes. The scope is still completed, but its returned log
                    // text is dropped.
                    if (string.IsNullOrEmpty(injectionName))
                    {
                        TaskInterpreterLogHelper.CompleteAndLogScope(string.Format("Update injection "), scope);

                        // not an important information in the log, just a performance switch as we have no changes,
                        // but the whole command was executed.
                        logMessage = String.Empty;
                    }
                    else
                    {
                        logMessage = TaskInterpreterLogHelper.CompleteAndLogScope(string.Format("Update injection '{0}'", injectionName), scope);
                    }
                }

                // The timestamp is added only to a non-empty message.
                if (!string.IsNullOrEmpty(logMessage))
                {
                    logMessage = string.Format("{0} - {1}", logMessage, DateTime.Now.ToUniversalTime().ToString("u"));
                }
                // Unlike Add and Remove, this can pass an empty string to the callback, which
                // happens when nothing changed.
                logToAuditTrail(logMessage);
            }
        }
    }
}
