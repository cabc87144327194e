/*
 * Helpers that write one outcome into an acquire result item and log it at debug level. Each sets
 * Result and overwrites any earlier outcome. Some also record details: the owner, the database
 * version or the ids of children that block the request.
 */
namespace Mivotor.Chromeleon.Data.Server.Locking
{
    using System;

    using Common;
    using Common.Commands;

    using Mivotor.Chromeleon.Data;

    using log4net;

    /// <summary>
    /// Some helper methods filling the result tree dependent upon a certain condition.
    /// </summary>
    internal static class ResultItemExtensions
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(ResultItemExtensions)));

        public static void SetLockedByOtherInstance(this AcquireResultItem item, LockingIdentity owner)
        {
            s_Log.DebugFormat( "found contradicting lock for {0}, owner={1}", item.Name, owner.UserName);
            item.Owner = owner;
            item.Result = AcquireResultItemType.AcquireResultLocked;
        }

        /// <summary>
        /// The child id is appended, so calls for several children add up, while Owner keeps only
        /// the last owner given.
        /// </summary>
        public static void SetChildLocked(this AcquireResultItem item, LockingIdentity owner, Guid itemId, string itemName)
        {
            s_Log.DebugFormat("found contradicting lock for {0} on child {1}, owner={2}", item.Name, itemName, owner.UserName);
            item.Owner = owner;
            item.Result = AcquireResultItemType.AcquireResultLockedChildren;
            item.ResultDetailLockedChildren.Add(itemId);
        }

        /// <summary>
        /// Records the database version together with the stale result.
        /// </summary>
        public static void SetStale(this AcquireResultItem item, long dbVersion)
        {
            s_Log.DebugFormat("found newer version in db for {0}, dbVersion={1}", item.Name, dbVersion);
            item.DbTransactionVersionNumber = dbVersion;
            item.Result = AcquireResultItemType.AcquireResultStale;
        }

        /// <summary>
        /// Unlike SetChildLocked, this leaves Owner unchanged; ids add up across calls.
        /// </summary>
        public static void SetChildStale(this AcquireResultItem item, Guid itemId, string itemName)
        {
            s_Log.DebugFormat("found a stale child of {0}, name={1}", item.Name, itemName);
            item.Result = AcquireResultItemType.AcquireResultStaleChildren;
            item.ResultDetailStaleChildren.Add(itemId);
        }

        /// <summary>
        /// Any request type other than AcquireRecursive is reported as a single lock.
        /// </summary>
        public static void SetLocked(this AcquireResultItem item, AcquireType requestType)
        {
            s_Log.DebugFormat("successfully locked {0}, locktype={1}", item.Name, requestType);
            item.Result = (requestType == AcquireType.AcquireRecursive ? AcquireResultItemType.AcquireResultRecursiveLock : AcquireResultItemType.AcquireResultSingleLock);
        }


        public static void SetVersionCheckSuccess(this AcquireResultItem item)
        {
            s_Log.DebugFormat("item {0} passed version check", item.Name);
            item.Result = AcquireResultItemType.AcquireResultVersionCheckSuccess;
        }

    }

}
