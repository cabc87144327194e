// Enumerations and small value types the data layer uses; no file declared them. Values follow the
// flag tests and masks of their callers.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>Statements a column binding takes part in (tested with &amp;).</summary>
    [Flags]
    public enum StatementTypes
    {
        None = 0,
        Select = 1,
        Insert = 2,
        Update = 4,
        Delete = 8,
        All = Select | Insert | Update | Delete,
        // Names the item mappers' column bindings use.
        SelectOnly = Select,
        InsertOnly = Insert,
        UpdateOnly = Update,
        /// <summary>Written to the data vault (insert and update).</summary>
        Send = Insert | Update,
        /// <summary>Read from the data vault.</summary>
        Receive = Select,
    }

    /// <summary>
    /// Operations a compatibility rule permits. Read, Write and Delete are the serialized bits
    /// (mask 7 in VersionCompatibilityRule); Hash is the extension bit (8).
    /// </summary>
    [Flags]
    public enum VersionCompatibilityOperations
    {
        None = 0,
        Read = 1,
        Write = 2,
        Delete = 4,
        Hash = 8,
        All = Read | Write | Delete | Hash,
        UnknownEnumValue = 0x100,
        // Names the callers use: writes of the data access, data connector and quantitation
        // results, and hashing of raw data and of a submitted signature.
        WriteDataAccess = Write,
        WriteDataConnector = Write,
        WriteQuantRes = Write,
        HashClientRawData = Hash,
        HashSubmit = Hash,
    }

    /// <summary>The serialized part of <see cref="VersionCompatibilityOperations"/>.</summary>
    [Flags]
    public enum VersionCompatibilityOperationsSerializable
    {
        None = 0,
        Read = 1,
        Write = 2,
        Delete = 4,
        All = Read | Write | Delete,
        UnknownEnumValue = 0x100,
    }

    public enum VersionCompatibilityDirection
    {
        Unknown = 0,
        Forward,
        Backward,
    }

    public enum VersionCompatibilityRuleType
    {
        ApplicationToItem,
        SchemaToItem,
    }

    /// <summary>Two values of one type, as first and second.</summary>
    [DataContract]
    public struct ValuePair<T>
    {
        public ValuePair(T first, T second)
        {
            First = first;
            Second = second;
        }

        [DataMember]
        public T First { get; set; }

        [DataMember]
        public T Second { get; set; }

        /// <summary>The pair of two default values.</summary>
        public static ValuePair<T> Empty
        {
            get { return new ValuePair<T>(default(T), default(T)); }
        }
    }
}

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>Which application a data vault service works for.</summary>
    public enum ApplicationHint
    {
        General = 0,
        InstrumentController,
        Scheduler,
        /// <summary>A commit made by the data vault server itself.</summary>
        ServerCommit,
        /// <summary>A commit made through the software development kit.</summary>
        Sdk,
        Unspecified = General,
    }

    /// <summary>Global write locks taken while saving (tested with &amp; by the write lock).</summary>
    [Flags]
    public enum GlobalWriteLockOptions
    {
        NoLock = 0,
        Shared = 1,
        Exclusive = 2,
        Emulation71 = 4,
        UnknownEnumValue = 8,
        /// <summary>A save that changes no folder structure: the usual shared lock.</summary>
        None = Shared,
        /// <summary>A save that renames or moves existing folders locks out all other writers.</summary>
        LockInstrumentAccounting = Exclusive,
    }

    public enum StringEncryptionAlgorithm
    {
        None = 0,
        Rsa1024pkcs1PaddingAesEcbPkcs7Padding,
        Rsa2048pkcs1PaddingAesEcbPkcs7Padding,
    }

    /// <summary>One replication transaction that touched an item.</summary>
    public class ReplicationTransactionInfo
    {
        public Guid TransactionId { get; set; }

        public bool Deferred { get; set; }
    }

    /// <summary>Identification of one data item as the discovery and child lists report it.</summary>
    [DataContract]
    public class DataItemInfo : IDataItemInfo
    {
        /// <summary>
        /// An item known by identity, type and name; the parent, relative id and relation are
        /// given where they are known (the mappers set them, and the ordering and versions, after).
        /// Without a relation the item is a general child of its parent, the relation every child
        /// list of a parent is kept under.
        /// </summary>
        public DataItemInfo(Guid id, Guid copiedId, ItemTypeId typeId, string name, Guid parentId = default(Guid), int relativeId = 0, ParentChildRelationType relationType = ParentChildRelationType.GeneralChild)
        {
            Id = id;
            CopiedId = copiedId;
            TypeId = typeId;
            Name = name;
            ParentId = parentId;
            RelativeId = relativeId;
            RelationType = relationType;
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid CopiedId { get; set; }

        [DataMember]
        public ItemTypeId TypeId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Guid ParentId { get; set; }

        [DataMember]
        public int RelativeId { get; set; }

        [DataMember]
        public ParentChildRelationType RelationType { get; set; }

        /// <summary>The position of the item among its ordered siblings.</summary>
        [DataMember]
        public int Index { get; set; }

        /// <summary>The number of the last transaction that changed the item.</summary>
        [DataMember]
        public long LastTransactionNumber { get; set; }

        /// <summary>The transaction that created the version the item was read from.</summary>
        [DataMember]
        public long VersionCreateTransactionNumber { get; set; }

        /// <summary>The transaction that ended that version.</summary>
        [DataMember]
        public long VersionInvalidateTransactionNumber { get; set; }
    }
}
