using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems
{
    /// <summary>
    ///     Copies raw data between locally saved sequences and sequences stored on network.
    /// </summary>
    internal class SyncRawData : ICopier
    {
        #region Fields

        private readonly IDataItem m_ValidatedSourceItem;

        private Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.TaskProgress m_TaskProgress;

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="SyncRawData"/> class.
        /// </summary>
        public SyncRawData(IDataItem validatedSourceItem)
        {
            m_ValidatedSourceItem = validatedSourceItem;
        }

        #endregion

        #region Public Events

        /// <summary>
        ///     Occurs if the audit trail message of an action changes
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets <see cref="IItemCacheAdapter" /> instance.
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Copies raw data between sequences. Source item should be a sequence that was downloaded once. Target
        ///     parameter is the destination sequence for Upload or Synchronization.
        /// </summary>
        /// <param name="targetUrl">
        ///     The target Url, to be copied to. It must be an Url that is
        ///     associated with a sequence on network, under control of a Chromeleon Server.
        /// </param>
        /// <returns>Returns the item that was copied to.</returns>
        public IDataItem Copy(string targetUrl)
        {
            // Assert absolute max URL length before anything else is done
            ActionHandlerUtil.CheckMaxUrlLength(targetUrl);

            // Throws UriFormatException for a relative or malformed URL, so a bad target fails
            // before any sequence is looked up or changed.
            Uri targetUri = new Uri(targetUrl);

            // Get local sequence.
            ISequence localSequence = GetLocalSequence();

            // Get network sequence.
            ISequence networkSequence = GetNetworkSequence(targetUri);
            // GetNetworkSequence throws when the item is missing or is not a sequence, so null
            // here can only come from the cache adapter returning a null item.
            if (networkSequence == null)
            {
                string message = string.Format(Resources.PDS12_NetworkSequenceNotAvailable, targetUri);
                throw new NetworkItemNotAvailableException(message);
            }

            // Check whether upload or synchronization can be done between the pair of sequences.
            ActionHandlerUtil.CheckUploadRedirectInfo(networkSequence, localSequence);

            // Returns without changes when the source item is neither a sequence nor an injection
            // inside a sequence, because SynchronizeSequences ignores a null local sequence.
            SynchronizeSequences(localSequence, networkSequence);
            return networkSequence;
        }

        /// <summary>
        ///     Completion task after all items are copied.
        /// </summary>
        public void Complete()
        {
            // Progress exists only once commands were counted; with a Max of steps plus one, this
            // final increment brings Current up to Max.
            if (m_TaskProgress != null)
            {
                m_TaskProgress.Current++;
            }
        }

        /// <summary>
        ///     Reverts the copy process
        /// </summary>
        public void Revert()
        {
        }

        /// <summary>
        ///     Gets a value indicating whether copier's copy errors should be treated as warnings
        /// </summary>
        public bool TreatErrorsAsWarnings => false;

        #endregion

        #region Internal Methods

        /// <summary>
        ///     Generates commands to synchronize sequences based on CopiedId and injection position.
        ///     
        ///     "Remote" is the label in the internal algorithm for a network-stored sequence. 
        ///     "Local" is remote to its backup, which the copier refers to here.
        /// </summary>
        /// <param name="remoteSequence">Remote sequence whose CopiedIds and positions will be query.</param>
        /// <param name="localInjectionCopyIds">CopiedIds and positions of local sequence.</param>
        /// <returns>
        ///     Returns the commands with injection's CopiedIds as keys.
        /// </returns>
        internal static SortedDictionary<Guid, SyncCommand> GetInjectionCommands(
            ISequence remoteSequence, SortedDictionary<Guid, int> localInjectionCopyIds)
        {
            // Keys are CopiedIds, so each injection gets exactly one command; a CopiedId repeated
            // within one sequence makes Add throw ArgumentException.
            SortedDictionary<Guid, SyncCommand> injectionCommands = new SortedDictionary<Guid, SyncCommand>();
            SortedDictionary<Guid, int> remoteInjectionCopyIdsWithPositions =
                new SortedDictionary<Guid, int>();

            // Get commands for updating and removing injections.
            int remoteInjectionPosition = 0;
            foreach (IInjection remoteInjection in remoteSequence.Injections)
            {
                // Remote injections absent locally are marked for removal; those present start as
                // updates and may be changed to a move below.
                injectionCommands.Add(
                    remoteInjection.CopiedId,
                    (localInjectionCopyIds.Keys.Contains(remoteInjection.CopiedId))
                        ? new SyncCommand(SyncCommandType.UpdateInjection)
                        : new SyncCommand(SyncCommandType.RemoveInjection));
                remoteInjectionCopyIdsWithPositions.Add(remoteInjection.CopiedId, remoteInjectionPosition++);
            }

            // Get commands for updating, changing position and adding injections.
            foreach (KeyValuePair<Guid, int> localInjectionCopyIdWithPosition in localInjectionCopyIds)
            {
                // A local entry found remotely always ends as an update or a move, never a
                // removal, because it overwrites the first pass.
                if (remoteInjectionCopyIdsWithPositions.Keys.Contains(localInjectionCopyIdWithPosition.Key))
                {
                    if (!injectionCommands.ContainsKey(localInjectionCopyIdWithPosition.Key))
                    {
                        injectionCommands.Add(localInjectionCopyIdWithPosition.Key,
                                              new SyncCommand(SyncCommandType.UpdateInjection));
                    }
                    else
                    {
                        injectionCommands[localInjectionCopyIdWithPosition.Key] =
                            new SyncCommand(SyncCommandType.UpdateInjection);
                    }

                    // Any index difference, even one caused by an insertion or removal earlier in
                    // the list, counts as a move; e.g. local A,B against remote B marks B as moved
                    // from 0 to 1.
                    if (localInjectionCopyIdWithPosition.Value !=
                        remoteInjectionCopyIdsWithPositions[localInjectionCopyIdWithPosition.Key])
                    {
                        injectionCommands[localInjectionCopyIdWithPosition.Key] =
                            new SyncCommand(SyncCommandType.ChangePosition);
                    }
                }
                else
                {
                    // Adding cannot collide here, because a CopiedId missing from the remote
                    // positions was never added in the first pass.
                    injectionCommands.Add(localInjectionCopyIdWithPosition.Key,
                                          new SyncCommand(SyncCommandType.AddInjection));
                }
            }

            return injectionCommands;
        }

        /// <summary>
        ///     Gets CopiedIds of all injections of a sequence and its position in the injection list.
        /// </summary>
        /// <param name="localSequence">Sequence to get CopiedIds and Positions.</param>
        /// <returns><see cref="SortedDictionary{Guid, Int32}"/> key: CopiedId; value: Position in injection list.
        /// </returns>
        internal static SortedDictionary<Guid, int> GetInjectionCopyIdsWithPositions(ISequence localSequence)
        {
            SortedDictionary<Guid, int> localInjectionCopyIdsWithPositions = new SortedDictionary<Guid, int>();

            // Positions are zero-based indexes in enumeration order, matching the indexes later
            // passed to MoveTo.
            int i = 0;
            foreach (IInjection injection in localSequence.Injections)
            {
                localInjectionCopyIdsWithPositions.Add(injection.CopiedId, i);
                i++;
            }
            return localInjectionCopyIdsWithPositions;
        }

        #endregion

        #region Private Methods

        private ISequence GetLocalSequence()
        {
            ISequence localSequence = null;
            // An injection source is resolved to its parent sequence; any other item type yields
            // null and the sync does nothing.
            if (m_ValidatedSourceItem is ISequence)
            {
                localSequence = m_ValidatedSourceItem as ISequence;
            }
            else if (m_ValidatedSourceItem is IInjection)
            {
                localSequence = m_ValidatedSourceItem.Parent as ISequence;
            }

            return localSequence;
        }

        private ISequence GetNetworkSequence(Uri targetUri)
        {
            IDataItem networkSequenceItem;
            if (!ItemCacheAdapter.TryGetItem(targetUri, out networkSequenceItem))
            {
                throw new ItemNotFoundException(targetUri);
            }

            ISequence networkSequence = networkSequenceItem as ISequence;
            if (networkSequence == null)
            {
                throw new InvalidOperationException("Given URI must be an URI of a sequence");
            }

            return networkSequence;
        }

        private void InitializeTaskProgress(int stepsToBeTaken)
        {
            // NOTE: The stepsToBeTaken are an estimate for extracting raw data.
            // The number of actual injection items might differ.
            m_TaskProgress = new Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.TaskProgress
            {
                Current = 0,
                Max = stepsToBeTaken + 1 // Additional +1 to prevent progress >= 100%
            };

            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(Resources.TaskProgressInitialized, m_TaskProgress));
        }

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void PrintCommandInfo(SortedDictionary<Guid, SyncCommand> injectionCommands)
        {
            int numChangesInInjectionOrder = injectionCommands.Values
                .Count(injectionCommand => injectionCommand.CommandType == SyncCommandType.ChangePosition);
            int numAdditions = injectionCommands.Values
                .Count(injectionCommand => injectionCommand.CommandType == SyncCommandType.AddInjection);
            int numUpdates = injectionCommands.Values
                .Count(injectionCommand => injectionCommand.CommandType == SyncCommandType.UpdateInjection);
            int numDeletions = injectionCommands.Values
                .Count(injectionCommand => injectionCommand.CommandType == SyncCommandType.RemoveInjection);
            string commandCountString = string.Format(
                CultureInfo.CurrentCulture, Resources.InjectionCommandsGenerated,
                numAdditions,
                numChangesInInjectionOrder,
                numUpdates,
                numDeletions);

            // Moves are left out of the step count because they are all applied in one transaction
            // rather than one step each.
            InitializeTaskProgress(numAdditions + numUpdates + numDeletions);
            UpdateLogAndAuditTrail(commandCountString);
        }

        private void SynchronizeSequences(ISequence localSequence, ISequence networkSequence)
        {
            if (localSequence == null || networkSequence == null)
            {
                return;
            }

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            SortedDictionary<Guid, int> localInjectionCopyIds =
                GetInjectionCopyIdsWithPositions(localSequence);

            SortedDictionary<Guid, SyncCommand> injectionCommands =
                GetInjectionCommands(networkSequence, localInjectionCopyIds);

            // The library method never returns null, so this check never stops the sync.
            if (injectionCommands == null)
            {
                return;
            }

            stopWatch.Stop();
            TaskInterpreterLogHelper.LogInfo(
                string.Format(CultureInfo.CurrentCulture, "Time to count sync steps: {0} ms",
                              stopWatch.ElapsedMilliseconds));
            PrintCommandInfo(injectionCommands);

            int numChangesInInjectionOrder = injectionCommands.Values
                .Count(injectionCommand => injectionCommand.CommandType == SyncCommandType.ChangePosition);

            // Apply transaction to synchronize the position in the injection list in one step.
            if (numChangesInInjectionOrder > 0)
            {
                SortedDictionary<Guid, int> remoteInjectionCopyIdsWithPositions =
                    GetInjectionCopyIdsWithPositions(networkSequence);

                string logInfo;

                // Changes to the injection list order are done in one multi-step transaction scope.
                using (TransactionScope scope =
                    new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    // Add new ones.
                    foreach (KeyValuePair<Guid, int> localInjectionCopyIdWithPosition in
                        localInjectionCopyIds.OrderBy(entry => entry.Value))
                    {
                        if (!remoteInjectionCopyIdsWithPositions.ContainsKey(localInjectionCopyIdWithPosition.Key))
                        {
                            IInjection localInjection =
                                SyncCommand.FindInjection(localSequence, localInjectionCopyIdWithPosition.Key);

                            // New injection is a copy from backup to avoid side effects on backup data.
                            IInjection newInjection =
                                localInjection.CopyTo(null, child => false, CopyOptions.None) as IInjection;
                            // Status values 1 and 2 are reset to 0 on the copy only; the backup
                            // injection keeps its own status.
                            if (newInjection.Status.Value == 1 || newInjection.Status.Value == 2)
                            {
                                newInjection.Status.Value = 0;
                            }
                            newInjection.MoveTo(localInjectionCopyIdWithPosition.Value, networkSequence, true);
                        }
                    }

                    // Remove old ones.
                    foreach (KeyValuePair<Guid, int> remoteInjectionCopyIdWithPosition in
                        remoteInjectionCopyIdsWithPositions.OrderBy(entry => entry.Value))
                    {
                        // Removal runs after adding so the final move pass below sees exactly the
                        // local set of CopiedIds.
                        if (!localInjectionCopyIds.ContainsKey(remoteInjectionCopyIdWithPosition.Key))
                        {
                            IInjection remoteInjection =
                                SyncCommand.FindInjection(networkSequence, remoteInjectionCopyIdWithPosition.Key);
                            networkSequence.Injections.Remove(remoteInjection);
                        }
                    }

                    // Move ones in correct positions.
                    foreach (KeyValuePair<Guid, int> localInjectionCopyIdWithPosition in
                        localInjectionCopyIds.OrderBy(entry => entry.Value))
                    {
                        // Moving in ascending target order puts the items in place from the front;
                        // each earlier item already sits at its final index.
                        IInjection remoteInjection =
                            SyncCommand.FindInjection(networkSequence, localInjectionCopyIdWithPosition.Key);
                        remoteInjection.MoveTo(localInjectionCopyIdWithPosition.Value, networkSequence, true);
                    }

                    // Sequence with changed injection order gets new UniqueVersionId:
                    // IgnoreReplicationFramework allows setting an unchanged UniqueVersionId explicitly.
                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);

                    logInfo = TaskInterpreterLogHelper.CompleteAndLogScope("Synchronize injection list", scope);
                }

                // Logged after the scope is disposed, so the message reflects the committed or
                // rolled-back outcome.
                UpdateLogAndAuditTrail(logInfo);

                // Refresh remote list in the TaskInstance for the following re-synchronizations to
                // avoid double deletion. Cannot rely on last copy process since the localSequence is
                // directly copied from replica manager.
                networkSequence.Reload(ItemReloadOptions.ForceDispose);

                // Recursion to execute the other update, add and delete commands after having
                // new injection order.
                SynchronizeSequences(localSequence, networkSequence);

                // Returns so the per-command loop below runs only inside the recursive call, with
                // commands rebuilt from the reloaded order.
                return;
            }

            // Commands run grouped by enum order of their command type; each one commits in its
            // own transaction and raises progress by one.
            foreach (KeyValuePair<Guid, SyncCommand> injectionCommand in
                injectionCommands.OrderBy(injectionCommand => injectionCommand.Value.CommandType))
            {
                injectionCommand.Value.ExecuteTransaction(
                    localSequence, networkSequence, injectionCommand.Key, UpdateLogAndAuditTrail,
                    ItemCacheAdapter);

                if (m_TaskProgress != null)
                {
                    m_TaskProgress.Current++;
                }
            }
        }

        private void UpdateLogAndAuditTrail(string info)
        {
            // Null or empty messages are neither logged nor sent to the audit trail.
            if (string.IsNullOrEmpty(info))
            {
                return;
            }

            // Progress is appended only to the log text; the audit event carries it separately
            // through the progress object.
            TaskInterpreterLogHelper
                .LogInfo(m_TaskProgress != null ? string.Format("{0} {1} / {2}", info, m_TaskProgress.Current, m_TaskProgress.Max) : info);
            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(info, m_TaskProgress));
        }

        #endregion
    }
}
