using System;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Commands
{
    /// <summary>
    /// Serializable data type that holds the structure/data to send a ReleaseLocks operation over the network.
    /// </summary>
    [CmDataContract]
    public class ReleaseCommandItem : ParentItemInfo<ReleaseCommandItem>
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private ReleaseCommandItem()
        {
        }

        /// <summary>
        /// The item type is always None for release nodes; only id, name and release type are
        /// meaningful.
        /// </summary>
        public ReleaseCommandItem(Guid id, string name, ReleaseType type) : base(id, name, ItemTypeId.None)
        {
            this.ReleaseType = type;
        }


        /// <summary>
        /// Gets the type of releasing that will happen to item and its children.
        /// </summary>
        public ReleaseType ReleaseType
        {
            get
            {
                ReleaseType releaseType = m_ReleaseType.Value;
                // A release type this build does not know reads as None.
                if (releaseType == Mivotor.Chromeleon.Data.Common.Commands.ReleaseType.UnknownEnumValue)
                {
                    releaseType = Mivotor.Chromeleon.Data.Common.Commands.ReleaseType.None;
                }
                return releaseType;
            }
            set
            {
                m_ReleaseType.Value = value;
            }
        }

        /// <summary>
        /// The wire name ReleaseType must not change, or peers will lose this field.
        /// </summary>
        [CmDataMember(MemberName = "ReleaseType")]
        private readonly EnumSerializationAdapter<ReleaseType> m_ReleaseType = new EnumSerializationAdapter<ReleaseType>(Mivotor.Chromeleon.Data.Common.Commands.ReleaseType.None);
    }

    /// <summary>
    ///  Serializable data type that holds the structure/data to send a ReleaseLocks operation over the network
    /// </summary>
    [CmDataContract]
    public class ReleaseLocksCommand : CommandBase
    {

        /// <summary>
        /// Constructor with hardwired data for serialization only.
        /// </summary>
        private ReleaseLocksCommand()
        {

        }

        /// <summary>
        /// Request holding the caller's identity and the root of the tree of items to release.
        /// </summary>
        public ReleaseLocksCommand(LockingIdentity identity, ReleaseCommandItem commandItem) : base(identity)
        {
            CommandTree = commandItem;
        }

        public ReleaseCommandItem CommandTree
        {
            get { return m_CommandTree; }
            set { m_CommandTree = value; }
        }

        [CmDataMember(MemberName = "CommandTree")]
        private ReleaseCommandItem m_CommandTree = null;
    }
}
