using System;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Tags 100 and 101 fix the protobuf subtype ids of AccessGroup and UserData; changing them
    /// breaks data already serialized.
    /// </summary>
    [Serializable]
    [ProtoInclude(100, typeof(AccessGroup))]
    [CmDataContract()]
    [ProtoInclude(101, typeof(UserData))]
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public abstract class Identity: IIdentity
    {
        /// <summary>
        /// Field numbers 1 and 2 are part of the wire format and must stay the same.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember(MemberName = "Id")]
        private Guid m_Id;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "Name")]
        private string m_Name;

        public Identity()
        {
        }

        /// <summary>
        /// Initialize a new Identity object.
        /// </summary>
        /// <param name="name">Name of the object</param>
        /// <param name="id">Id of the object</param>
        public Identity(string name, Guid id)
        {
            m_Id = id;
            m_Name = name;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="identityToCopy">Identity object to copy</param>
        public Identity(Identity identityToCopy)
        {
            if (identityToCopy == null)
            {
                throw new ArgumentNullException("identityToCopy");
            }
            m_Id = identityToCopy.m_Id;
            m_Name = identityToCopy.m_Name;
        }

        /// <summary>
        /// Unique identifier of the identity object.
        /// </summary>
        public Guid Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// Name of the identity object.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Check whether the identity has the specified name.
        /// The comparison is case-insensitive.
        /// </summary>
        /// <param name="name">The name to check.</param>
        /// <returns>true if the identity has the specified name, false otherwise. </returns>
        public bool HasName(string name)
        {
            // Null equals null here, so an identity with no name matches a null argument.
            return String.Equals(m_Name, name, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
