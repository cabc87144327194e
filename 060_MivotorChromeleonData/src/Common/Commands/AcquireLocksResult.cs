using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Overall outcome of an acquire request; per-item detail is given by AcquireResultItemType.
    /// </summary>
    public enum AcquireLocksResultType
    {
        /// <summary>
        /// Members have no explicit values, so inserting one shifts every later number; append new
        /// members just before UnknownEnumValue.
        /// </summary>
        [EnumMember] Error,
        [EnumMember] Success,
        [EnumMember] StaleData,
        [EnumMember] LockedByOtherUser,
        UnknownEnumValue,
        // Names the client's acquire action uses.
        Succeeded = Success,
        LockFailed = Error,
        // Names the data vault server's locking service uses.
        Stale = StaleData,
        Blocked = LockedByOtherUser,
        InvalidArgument = Error,
    }

    public enum AcquireResultItemType
    {
        /// <summary>
        /// Default value, without EnumMember, so it is never meant to appear on the wire.
        /// </summary>
        Undefined,
        /// <summary>
        /// The locks was acquired
        /// </summary>
        [EnumMember] Locked,
        /// <summary>
        /// The lock was acquired recursively 
        /// </summary>
        [EnumMember] LockedRecursively,
        /// <summary>
        /// The datasource has a version conflict
        /// </summary>
        [EnumMember] StaleData,
        /// <summary>
        /// The datasource has a version conflict because of its child items.
        /// Or the datasource has stale child data
        /// </summary>
        [EnumMember] ChildStaleData,
        /// <summary>
        /// The datasource has locked children locked by other user.
        /// Used only for the root item
        /// </summary>
        [EnumMember] ChildLockedByOtherUser,
        /// <summary>
        /// The lock could not be acquired because the item or its unrelated parent is locked by other user
        /// </summary>
        [EnumMember] LockedByOtherUser,
        /// <summary>
        /// It was possible to successfully acquire locks and do a version check for this datasource
        /// </summary>
        [EnumMember] VersionCheckOk,
        /// <summary>The item is not loaded on the server; the client treats it as stale.</summary>
        [EnumMember] NotLoaded,
        /// <summary>The item was checked in; a stale lock of the client ends.</summary>
        [EnumMember] CheckedIn,
        /// <summary>The item's lock state stays as it is.</summary>
        [EnumMember] NotToBeChanged,
        /// <summary>
        /// Without EnumMember; used locally for values this side cannot map.
        /// </summary>
        UnknownEnumValue,
        // Names the client's acquire action uses.
        LockedByChildren = LockedRecursively,
        Stale = StaleData,
        LockedByChildrenOfOtherUser = ChildLockedByOtherUser,
        // Names the data vault server's locking service uses.
        AcquireResultNone = Undefined,
        AcquireResultLocked = LockedByOtherUser,
        AcquireResultLockedChildren = ChildLockedByOtherUser,
        AcquireResultStale = StaleData,
        AcquireResultStaleChildren = ChildStaleData,
        AcquireResultSingleLock = Locked,
        AcquireResultRecursiveLock = LockedRecursively,
        AcquireResultVersionCheckSuccess = VersionCheckOk,
    }
}
