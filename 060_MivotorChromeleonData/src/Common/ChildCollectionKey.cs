/*
 * Identifies one collection of children by three parts: the parent's id, the child item type and
 * the parent-child relation type. It can be serialized by protobuf and by the CmData serializer.
 * The two enum values are stored in adapter fields, and those fields are what get serialized,
 * under the names ChildType and RelationType. The public properties only read and write each
 * adapter's Value. Equals and GetHashCode use all three parts, so the key works in dictionaries
 * and sets.
 */
using System;
using System.Globalization;
using ProtoBuf;

using Mivotor.Common.Serialization;
using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    [ProtoContract]
    [CmDataContract]
    public class ChildCollectionKey
    {
        protected ChildCollectionKey()
        {}

        public ChildCollectionKey( Guid parentId, ItemTypeId childType, ParentChildRelationType relationType )
        {
            ParentId = parentId;
            ChildType = childType;
            RelationType = relationType;
        }

        [CmDataMember]
        [ProtoMember( 1 )]
        public Guid ParentId { get; private set; }
        
        /// <summary>
        /// The serialized member is this adapter, not the ChildType property. It is created inline,
        /// so an instance exists whichever constructor runs, the protected one included.
        /// </summary>
        [CmDataMember(MemberName = "ChildType")]
        [ProtoMember( 2, Name = "ChildType" )]
        private readonly EnumSerializationAdapter<ItemTypeId> m_ChildTypeAdapter =
            new EnumSerializationAdapter<ItemTypeId>();

        public ItemTypeId ChildType
        {
            get
            {
                return m_ChildTypeAdapter.Value;
            }
            private set
            {
                m_ChildTypeAdapter.Value = value;
            }
        }
        
        [CmDataMember(MemberName = "RelationType")]
        [ProtoMember( 3, Name = "RelationType" )]
        private readonly EnumSerializationAdapter<ParentChildRelationType>  m_RelationTypeAdapter = 
            new EnumSerializationAdapter<ParentChildRelationType>();

        public ParentChildRelationType RelationType
        {
            get
            {
                return m_RelationTypeAdapter.Value;
            }
            private set
            {
                m_RelationTypeAdapter.Value = value;
            }
        }

        public override bool Equals(object obj)
        {
            // Only a cast check is made, so an instance of a subclass with the same three values
            // also compares equal.
            if( obj as ChildCollectionKey == null )
            {
                return false;
            }
            var other = (ChildCollectionKey)obj;
            return ParentId == other.ParentId &&
                   ChildType == other.ChildType &&
                   RelationType == other.RelationType;
        }

        public override int GetHashCode()
        {
            // XOR of the three part hashes, so keys that are equal under Equals always hash alike.
            return ParentId.GetHashCode() ^ 
                   ChildType.GetHashCode() ^
                   RelationType.GetHashCode();
        }

        public override string ToString()
        {
            // The doubled braces give literal braces, for example "Chromatogram (Child) in
            // {guid}".
            return string.Format( CultureInfo.InvariantCulture, "{0} ({1}) in {{{2}}}", ChildType, RelationType, ParentId );
        }
    }
}
