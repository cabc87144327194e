using Mivotor.Chromeleon.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// DoVersionCheck goes further than AcquireRecursive by also hashing raw files, and only
    /// processed files are hashed.
    /// </summary>
    public enum AcquireType
    {
        [EnumMember]
        None = 0,
        /// <summary>
        /// Only the given datasource will be locked, but not its children. In this case the hash attribute in a <see cref="RawFileDescription"/> will stay empty.
        /// </summary>
        [EnumMember]
        AcquireLock,
        /// <summary>
        /// The given datasource and its childs will be locked.
        /// </summary>
        [EnumMember]
        AcquireRecursive,
        /// <summary>
        /// The given datasource and its childs will be locked and hash of its raw file contents will be calculated, but only for "processed" files.
        /// </summary>
        [EnumMember]
        DoVersionCheck,
        /// <summary>
        /// A child that was not requested itself: it is sent so that the server sees the tree, and
        /// it is locked as a child only.
        /// </summary>
        [EnumMember]
        RChildrenIgnoreItem,
        /// <summary>A request to change the item (refused while an item below a moved item is locked).</summary>
        [EnumMember]
        Modify,
        /// <summary>A request to delete the item (refused while an item below a moved item is locked).</summary>
        [EnumMember]
        Delete,
        /// <summary>
        /// Without EnumMember; new members go before it, as the values are implicit.
        /// </summary>
        UnknownEnumValue,
        // Names the client's locking actions use: U locks the item, R the item and its children.
        U = AcquireLock,
        R = AcquireRecursive,
        // Names the data vault server's locking service uses.
        AcquireNone = None,
        Acquire = AcquireLock,
        UpdateTransactionVersion = DoVersionCheck,
    }
}
