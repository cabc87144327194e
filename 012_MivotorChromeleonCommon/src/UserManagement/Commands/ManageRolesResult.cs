namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
	/// The <see cref="ManageRolesResult"/> is the result of the create/change/delete
	/// of roles.
    /// If the return role list is requested, all available roles will be returned as well.
	/// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManageRolesResult : CmUserResultBase
    {
        #region ● attributes

        /// <summary>
        /// Left null unless the server fills it, for example when ReturnRoleList was set on the
        /// command.
        /// </summary>
        [CmDataMember(MemberName = "Roles", KnownType = typeof(Role))]
        [ProtoMember(1, OverwriteList = true)]
        private List<Role> m_Roles;

        #endregion

        #region ● constructor

        /// <summary>
		/// Constructs <see cref="ManageRolesResult"/> 
		/// </summary>
        public ManageRolesResult()
        { }

        #endregion

        #region ● public

        /// <summary>
		/// Get all roles
		/// </summary>
        public IEnumerable<Role> Roles
        {
            // Can be null; callers must check before enumerating.
            get { return m_Roles; }
            set { m_Roles = value == null ? null : new List<Role>(value); }
        }
        #endregion
    }
}
