using System;

using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Serializable data type that holds the structure/data to send a GetInfoCommand operation over the network.
    /// </summary>
    [CmDataContract]
    public class GetInfoCommandItem : ParentItemInfo<GetInfoCommandItem>
    {
        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private GetInfoCommandItem()
        {

        }

        /// <summary>
        /// Builds a request node for GetInfo; id, name and type go to the parent item base, the
        /// action kind is stored through the enum adapter.
        /// </summary>
        public GetInfoCommandItem(Guid id, string name, ItemTypeId typeId, GetInfoCommandType commandType)
            : base(id, name, typeId)
        {
            CommandType = commandType;
        }

        /// <summary>
        /// Gets the type of action that was requested for the item.
        /// Primarily for use by implementing methods opposed to the end user however it is the end users job to understand
        /// what kind of action was performed so they can also know whats next.
        /// </summary>
        public GetInfoCommandType CommandType
        {
            get
            {
                // A value this build does not know reads as UnknownEnumValue; it is reported as
                // None so callers never see it.
                GetInfoCommandType commandType = m_CommandType.Value;
                if (commandType == GetInfoCommandType.UnknownEnumValue)
                {
                    commandType = GetInfoCommandType.None;
                }
                return commandType;
            }
            set
            {
                m_CommandType.Value = value;
            }
        }

        /// <summary>
        /// Serialized under the member name GetInfoCommandType; renaming this string breaks reading
        /// messages written with the old name.
        /// </summary>
        [CmDataMember(MemberName = "GetInfoCommandType")]
        private readonly EnumSerializationAdapter<GetInfoCommandType> m_CommandType = new EnumSerializationAdapter<GetInfoCommandType>(GetInfoCommandType.None);

    }

    /// <summary>
    ///  Serializable data type that holds the structure/data to send a GetInfo command operation over the network
    /// </summary>
    [CmDataContract]
    public class GetInfoCommand : CommandBase
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private GetInfoCommand()
        {
        }

        /// <summary>
        /// Request carrying the locking identity and the root of the item tree to query.
        /// </summary>
        public GetInfoCommand(LockingIdentity identity, GetInfoCommandItem root) : base(identity)
        {
            CommandTree = root;
        }

        public GetInfoCommandItem CommandTree
        {
            get { return m_CommandTree; }
            set { m_CommandTree = value; }
        }

        /// <summary>
        /// The tree is only sent under the name CommandTree; it stays null when built by the
        /// serializer with no tree in the message.
        /// </summary>
        [CmDataMember(MemberName = "CommandTree")]
        private GetInfoCommandItem m_CommandTree = null;

    }

}
