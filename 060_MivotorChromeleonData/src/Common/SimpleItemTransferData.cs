using System;

using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encapsulation of data that needs to be transferred from and to the data vault client for a simple
    /// item 
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class SimpleItemTransferData
    {
        /// <summary>
        /// The unique id of the item object.
        /// </summary>
        [CmDataMember()]
        [ProtoMember(1, IsRequired=false)]
        public Guid Id { get; set; }
        /// <summary>
        /// The type of the item object.
        /// </summary>
        [CmDataMember(MemberName="TypeId"), ProtoMember(2, IsRequired = false, Name = "TypeId")]
        private readonly EnumSerializationAdapter<ItemTypeId> m_TypeIdAdapter = new EnumSerializationAdapter<ItemTypeId>();

        /// <summary>
        /// The enum is serialized through the private adapter field under the name "TypeId". This
        /// property only forwards to it, so the wire name stays "TypeId" even though the property
        /// itself is not a data member.
        /// </summary>
        public ItemTypeId TypeId
        {
            get { return m_TypeIdAdapter.Value; }
            set { m_TypeIdAdapter.Value = value; }
        }
        /// <summary>
        /// The information how the item is confiugured to relate to its parent or child item.
        /// Used at creation time.
        /// </summary>
        [CmDataMember(MemberName = "ParentRelation"), ProtoMember(3, IsRequired = false, Name = "ParentRelation")]
        private readonly EnumSerializationAdapter<ParentChildRelationType> m_ParentRelationAdapter = new EnumSerializationAdapter<ParentChildRelationType>();

        /// <summary>
        /// Forwards to the adapter serialized as "ParentRelation". The backing field is readonly
        /// and created inline, so the adapter is never null.
        /// </summary>
        public ParentChildRelationType ParentRelation
        {
            get { return m_ParentRelationAdapter.Value; }
            set { m_ParentRelationAdapter.Value = value; }
        }
        /// <summary>
        /// The guid of the item of the same type that the item should be copied off at creation
        /// </summary>
        [CmDataMember()]
        [ProtoMember(4, IsRequired=false)]
        public Guid CopiedId { get; set; }
        /// <summary>
        /// The index of the item if using a certain parent-child config.
        /// 0 if not necessary.
        /// Used at creation time.
        /// </summary>
        [CmDataMember()]
        [ProtoMember(5, IsRequired = false)]
        public int RelativeId { get; set; }
        /// <summary>
        /// The transaction logging id at item creation.
        /// Not updated when items are changed or the data is deleted.
        /// </summary>
        [CmDataMember()]
        [ProtoMember(6, IsRequired=false)]
        public Guid CreateTransactionLogId { get; set; }
        /// <summary>
        /// The transaction logging id at the last time the item was changed.
        /// Not updated when deleted.
        /// </summary>
        [CmDataMember()]
        [ProtoMember(7, IsRequired=false)]
        public Guid LastUpdateTransactionLogId { get; set; }
        /// <summary>
        /// The transaction logging number at creation of the item
        /// </summary>
        [CmDataMember()]
        [ProtoMember(8, IsRequired=false)]
        public long CreateTransactionLogNumber { get; set; }

        #region Version 6.53
        /// <summary>
        /// The transaction logging number at last item update
        /// </summary>
        [CmDataMember()]
        [ProtoMember(9, IsRequired = false)]
        public long LastUpdateTransactionLogNumber { get; set; }

        /// <summary>
        /// Additional data that can be added to an item to give it further information
        /// </summary>
        [CmDataMember()]
        [ProtoMember(10, IsRequired = false)]
        public byte[] AdditionalData { get; set; }
        #endregion
    }
}
