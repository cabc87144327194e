/*
 * Defines the revoke locks command: a list of items, each with an Id, a Name and a revoke type,
 * plus the locking identity passed to CommandBase. The command declares RevokeLocksCommandItem as
 * a known type for its list. Each item stores its revoke type in an enum adapter, and the getter
 * turns UnknownEnumValue into None.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class RevokeLocksCommand : CommandBase
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private RevokeLocksCommand()
        {

        }

        /// <summary>
        /// Stores the caller's list reference without copying it, so later changes to that list
        /// show up in the command. A null argument leaves CommandItems null.
        /// </summary>
        public RevokeLocksCommand(List<RevokeLocksCommandItem> commandItems, LockingIdentity identity)
            : base(identity)
        {
            m_CommandItems = commandItems;
        }

        /// <summary>
        /// Has no setter, but the returned list itself can still be changed by callers.
        /// </summary>
        public List<RevokeLocksCommandItem> CommandItems
        {
            get { return m_CommandItems; }
        }

        [CmDataMember(MemberName = "CommandItems")]
        private readonly List<RevokeLocksCommandItem> m_CommandItems = null;

        private static List<Type> m_KnownTypeList = null;
        /// <summary>
        /// Builds the one-entry known-type list on the first call and returns the cached list on
        /// later calls.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(RevokeLocksCommandItem));
            }

            return m_KnownTypeList;
        }

    }

    [CmDataContract]
    public class RevokeLocksCommandItem
    {
        /// <summary>
        /// Private parameterless constructor for the serializer. Name stays null and the revoke
        /// type stays None until members are read.
        /// </summary>
        private RevokeLocksCommandItem()
        {
        }

        public RevokeLocksCommandItem(Guid id, string name, RevokeType type)
        {
            Id = id;
            Name = name;
            this.RevokeType = type;
        }

        [CmDataMember(MemberName = "Id")]
        public Guid Id { get; set; }

        [CmDataMember(MemberName = "Name")]
        public string Name { get; set; }

        public RevokeType RevokeType
        {
            get
            {
                RevokeType revokeType = m_RevokeType.Value;
                // UnknownEnumValue reads back as None, the same value the adapter starts with.
                if (revokeType == RevokeType.UnknownEnumValue)
                {
                    revokeType = RevokeType.None;
                }
                return revokeType;
            }
            set
            {
                m_RevokeType.Value = value;
            }
        }

        [CmDataMember(MemberName = "RevokeType")]
        private readonly EnumSerializationAdapter<RevokeType> m_RevokeType = new EnumSerializationAdapter<RevokeType>(RevokeType.None);
    }

}
