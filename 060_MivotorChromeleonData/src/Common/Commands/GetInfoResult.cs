using System;
using System.ServiceModel;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Serializable data type that holds the structure/data for a returning GetInfoResult operation over the network.
    /// </summary>
    [CmDataContract]
    public class GetInfoResultItem : ParentItemInfo<GetInfoResultItem>
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private GetInfoResultItem()
        {

        }

        public GetInfoResultItem(Guid id, string name, ItemTypeId typeId)
            : base(id, name, typeId)
        {

        }

        /// <summary>
        /// Copies only id, name and type from the request node; lock fields keep their defaults
        /// until the service sets them.
        /// </summary>
        public GetInfoResultItem(GetInfoCommandItem commandItem)
            : base(commandItem.Id, commandItem.Name, commandItem.TypeId)
        {

        }

        /// <summary>
        /// Gets owner identity that the given item is locked under currently.
        /// </summary>
        public LockingIdentity Owner
        {
            get { return m_Owner; }
            set { m_Owner = value; }
        }

        /// <summary>
        /// Gets the lock time date for the item.
        /// </summary>
        public DateTimeOffset CreationDateTimeOffset
        {
            get { return m_CreationDateTimeOffset; }
            set { m_CreationDateTimeOffset = value; }
        }

        /// <summary>
        /// Gets the lock type applied to the item.
        /// </summary>
        public GetInfoLockType LockType
        {
            get
            {
                // An unknown enum value from the wire is shown as UnLocked, the same as the field
                // default.
                var type = m_LockType.Value;
                if (type == GetInfoLockType.UnknownEnumValue)
                {
                    type = GetInfoLockType.UnLocked;
                }
                return type;
            }
            set
            {
                m_LockType.Value = value;
            }
        }

        /// <summary>
        /// Gets the ancestor that the item is lcoked under if any.
        ///
        /// If null, then the item is not locked under any ancestors.
        /// </summary>
        public GetInfoResultItem LockedAncestor
        {
            get { return m_LockedAncestor; }
            set { m_LockedAncestor = value; }
        }

        /// <summary>
        /// Converts the object to a formatted string for debugging purposes.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Prints the raw stored lock type, so an unknown value shows as UnknownEnumValue here
            // rather than UnLocked.
            return string.Format("owner={0}, creation={1}, type={2}", m_Owner, m_CreationDateTimeOffset, m_LockType.Value);
        }

        [CmDataMember(MemberName = "Owner")]
        private LockingIdentity m_Owner = null;

        /// <summary>
        /// Recursive member: the ancestor is itself a result item, null when the item is not locked
        /// under an ancestor.
        /// </summary>
        [CmDataMember(MemberName = "LockedAncestor")]
        private GetInfoResultItem m_LockedAncestor = null;

        [CmDataMember(MemberName = "CreationDateTimeOffset")]
        private DateTimeOffset m_CreationDateTimeOffset;

        [CmDataMember(MemberName = "GetInfoLockType")]
        private readonly EnumSerializationAdapter<GetInfoLockType> m_LockType = new EnumSerializationAdapter<GetInfoLockType>(GetInfoLockType.UnLocked);
    }

    /// <summary>
    /// Serializable data type that holds the structure/data for a returning GetInfo result operation over the network
    /// </summary>
    [CmDataContract]
    public class GetInfoResult : ResultBase
    {

        private GetInfoResult()
        {
        }

        /// <summary>
        /// Stores the result type straight into the adapter because Result has no setter.
        /// </summary>
        public GetInfoResult(GetInfoCommand command, GetInfoResultType resultType)
            : base(command)
        {
            this.m_Result.Value = resultType;
        }

        public GetInfoResultItem Tree
        {
            get { return m_Tree; }
            set { m_Tree = value; }
        }

        public GetInfoResultType Result
        {
            get
            {
                // Unknown wire values read as Success, matching the field default.
                var result = m_Result.Value;
                if (result == GetInfoResultType.UnknownEnumValue)
                {
                    result = GetInfoResultType.Success;
                }
                return result;
            }
        }

        [CmDataMember(MemberName = "ResultTree")]
        private GetInfoResultItem m_Tree = null;

        /// <summary>
        /// Sent under the member name HeartBeatResultType even though this is a GetInfo result; the
        /// name is part of the wire format and must stay as is.
        /// </summary>
        [CmDataMember(MemberName = "HeartBeatResultType")]
        private readonly EnumSerializationAdapter<GetInfoResultType> m_Result = new EnumSerializationAdapter<GetInfoResultType>(GetInfoResultType.Success);

    }

}
