using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Chooses how far GetInfo locks: nothing locked, or recursive locking when no parent is
    /// locked.
    /// </summary>
    public enum GetInfoCommandType
    {
        [EnumMember]
        None,
        /// <summary>
        /// The datasource and its childs will not be locked
        /// </summary>
        [EnumMember]
        Normal,
        /// <summary>
        /// The datasource and its childs will be locked recursively if the datasource has no locked parent
        /// </summary>
        [EnumMember]
        Recursive,
        /// <summary>A node of the request tree whose lock state is only reported.</summary>
        [EnumMember]
        Info,
        /// <summary>A requested item whose lock is looked up.</summary>
        [EnumMember]
        Lock,
        /// <summary>
        /// Without EnumMember; keep it last so existing values keep their numbers.
        /// </summary>
        UnknownEnumValue,
        // Names the data vault server's locking service uses: a requested item, a node on the path to
        // one (reported as it is), and an item whose whole subtree is reported.
        Item = Lock,
        RawItem = Info,
        Branch = Recursive,
    }

    /// <summary>
    /// Lock state reported per item; AncestorLockedRecursive means the lock is held by a parent,
    /// not the item itself.
    /// </summary>
    public enum GetInfoLockType
    {
        /// <summary>
        /// The item is not locked
        /// </summary>
        [EnumMember]
        UnLocked,
        /// <summary>
        /// The item is locked
        /// </summary>
        [EnumMember]
        Locked,
        /// <summary>
        /// The item is locked recursively
        /// </summary>
        [EnumMember]
        LockedRecursive,
        /// <summary>
        /// The item has an ancestor that is locked recursively
        /// </summary>
        [EnumMember]
        AncestorLockedRecursive,
        /// <summary>
        /// Without EnumMember; keep it last so existing values keep their numbers.
        /// </summary>
        UnknownEnumValue,
        None = UnLocked,
        // Names the data vault server's locking service uses.
        Unlocked = UnLocked,
        LockedRecursively = LockedRecursive,
        LockedThroughAncestor = AncestorLockedRecursive,
    }
}
