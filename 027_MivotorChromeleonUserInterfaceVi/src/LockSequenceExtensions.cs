/*
 * Extension methods lock a sequence recursively, together with its preferred report definition
 * when that definition is parented elsewhere, and release those locks again. Requests and releases
 * go through LockingComponent, and success is then judged from the item's LockStatus.CurrentState
 * rather than from a return value. Data vault communication errors and timeouts are tolerated
 * while locking only when LockingComponent.IgnoreCommunicationErrors allows it for the sequence;
 * while releasing they always count as success. ReleaseRecursiveLock wraps TryReleaseRecursiveLock
 * and turns a false result into an exception.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Properties;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    public static class LockSequenceExtensions
    {
        #region MethodLockSeqRecursive
        public static void LockRecursive(this ISequence seq)
        {
            // A null sequence returns without requesting anything and without throwing.
            if (null == seq)
                return;
            try
            {
                IReportDefinition sequenceTemplate = seq.PreferredReportDefinition;
                IReportDefinition lockRd = null;
                // Only a preferred report definition whose Parent is not this sequence is locked
                // separately; one parented by the sequence is left out of the list.
                if ((null != sequenceTemplate) && (sequenceTemplate.Parent != seq))
                    lockRd = sequenceTemplate;

                // rdList stays null when there is no separately parented definition, and it is
                // passed to RequestLocks as null in that case.
                IList<IDataItem> rdList = null;
                if (null != lockRd)
                    rdList = new List<IDataItem>() { lockRd as IDataItem};
               
                LockingComponent.RequestLocks(rdList, new List<IDataItem>() { seq });

                // Checked before the recursive-state test because LockedStale also differs from
                // LockedRecursive and would otherwise be reported as the generic already-locked
                // failure.
                if (seq.LockStatus.CurrentState == LockableItemStates.LockedStale)
                {
                    throw new RecursiveLockStaleDataException(Resources.SeqLockFailed_StaleData);
                }
                // Any state other than LockedRecursive, such as Unlocked, means the lock was not
                // obtained.
                if (seq.LockStatus.CurrentState != LockableItemStates.LockedRecursive)
                {
                    throw new RecursiveLockException(Resources.SeqLockFailed_AlreadyLocked);
                }
            }
            catch (DataVaultServiceException exception)
            {
                // Only a communication error may be ignored; every other data vault error is
                // rethrown.
                bool communicationError =
                    exception.DataVaultError == DataVaultError.CommunicationError;
                // The exception is swallowed only when both conditions hold: the error is
                // CommunicationError and IgnoreCommunicationErrors(seq) returns true.
                if (!(communicationError && Data.Locking.LockingComponent.IgnoreCommunicationErrors(seq)))
                {
                    throw;
                }
            }
            catch (TimeoutException)
            {
                // A timeout is treated like a communication error, with no error kind to check.
                if (!Data.Locking.LockingComponent.IgnoreCommunicationErrors(seq))
                {
                    throw;
                }
            }
        }
        #endregion MethodLockSeqRecursive

        #region MethodReleaseRecLock
        public static void ReleaseRecursiveLock(this ISequence seq)
        {
            // A null sequence also ends up here, because TryReleaseRecursiveLock returns false for
            // null.
            if (!seq.TryReleaseRecursiveLock())
            {
                throw new RecursiveLockException("Release sequence lock failed");
            }
        }
        #endregion MethodReleaseRecLock

        #region MethodTryReleaseRecLock
        /// <summary>
        /// Returns false only for a null sequence or a release that leaves the sequence still
        /// locked without a communication problem; a sequence not in LockedRecursive returns true
        /// with no release call.
        /// </summary>
        public static bool TryReleaseRecursiveLock(this ISequence seq)
        {
            if (seq == null)
            {
                return false;
            }

            if (seq.LockStatus.CurrentState == LockableItemStates.LockedRecursive)
            {
                bool ignoreCommunicationError = false;

                try
                {
                    IReportDefinition sequenceTemplate = seq.PreferredReportDefinition;
                    IReportDefinition lockRd = null;
                    // The same rule as in LockRecursive picks the definition, so exactly the items
                    // locked there are released.
                    if ((null != sequenceTemplate) && (sequenceTemplate.Parent != seq))
                        lockRd = sequenceTemplate;

                    var releaseLocks = new List<IDataItem>();
                    releaseLocks.Add(seq);
                    if (lockRd != null)
                    {
                        releaseLocks.Add(lockRd);
                    }
                    Data.Locking.LockingComponent.ReleaseLocks(releaseLocks);
                }
                catch (DataVaultServiceException exception)
                {
                    // A DataVaultServiceException of any other kind leaves the flag false, so the
                    // state check below decides.
                    ignoreCommunicationError =
                        exception.DataVaultError == Data.Common.Exceptions.DataVaultError.CommunicationError;
                }
                catch (TimeoutException)
                {
                    ignoreCommunicationError = true;
                }

                // After a communication error or timeout this returns true even if the sequence
                // still reports a locked state.
                if (seq.LockStatus.CurrentState != LockableItemStates.Unlocked && !ignoreCommunicationError)
                {
                    return false;
                }
            }
            return true;
        }

        #region MethodTryReleaseLock
        public static bool TryReleaseLock(this IReportDefinition reportDefinition)
        {
            // Only a lock held by the current instance is released; any other state returns true
            // without a release call.
            if (reportDefinition.LockStatus.CurrentState == LockableItemStates.LockedByCurrentInstance)
            {
                bool ignoreCommunicationError = false;

                try
                {
                    Data.Locking.LockingComponent.ReleaseLocks(new List<IDataItem>() { reportDefinition });
                }
                catch (DataVaultServiceException exception)
                {
                    ignoreCommunicationError =
                        exception.DataVaultError == Data.Common.Exceptions.DataVaultError.CommunicationError;
                }
                catch (TimeoutException)
                {
                    ignoreCommunicationError = true;
                }

                // As with the sequence, a communication error or timeout makes the release count
                // as successful.
                if (reportDefinition.LockStatus.CurrentState != LockableItemStates.Unlocked && !ignoreCommunicationError)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion MethodTryReleaseLock
        #endregion MethodTryReleaseRecLock
    }
}
