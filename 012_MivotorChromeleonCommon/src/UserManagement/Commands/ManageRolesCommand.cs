namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Common.UserManagement.Service;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
	/// The <see cref="ManageRolesCommand"/> provides details for the create/change/delete
	/// of roles.
    /// Management of role membership can be added as part of this command as well.
    /// The role list on successful command execution can be requested.
	/// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManageRolesCommand : CmUserCommandBase
    {
        #region ● attributes

        /// <summary>
        /// The six members are independent parts of one request; the order in which the server
        /// applies them is decided by the module.
        /// </summary>
        [CmDataMember(MemberName = "Delete")]
        [ProtoMember(1, OverwriteList = true)]
        private List<Guid> m_Delete;

        /// <summary>
        /// Create and Change both carry full Role objects; which one a role goes into decides how
        /// the server treats it.
        /// </summary>
        [CmDataMember(MemberName = "Create", KnownType = typeof(Role))]
        [ProtoMember(2, OverwriteList = true)]
        private List<Role> m_Create;

        [CmDataMember(MemberName = "Change", KnownType = typeof(Role))]
        [ProtoMember(3, OverwriteList = true)]
        private List<Role> m_Change;

        /// <summary>
        /// Membership edits are lists of RoleMemberList, so one command can touch several roles.
        /// </summary>
        [CmDataMember(MemberName = "RemoveMembers", KnownType = typeof(RoleMemberList))]
        [ProtoMember(4, OverwriteList = true)]
        private List<RoleMemberList> m_RemoveMembers;

        [CmDataMember(MemberName = "AddMembers", KnownType = typeof(RoleMemberList))]
        [ProtoMember(5, OverwriteList = true)]
        private List<RoleMemberList> m_AddMembers;

        /// <summary>
        /// A plain bool defaults to false, so the role list comes back only when the caller asks
        /// for it.
        /// </summary>
        [CmDataMember(MemberName = "ReturnRoleList")]
        [ProtoMember(6)]
        private bool m_ReturnRoleList;
        #endregion


        /// <summary>
        /// Constructs <see cref="ManageRolesCommand"/> 
        /// </summary>
        public ManageRolesCommand()
        { }

        /// <summary>
		/// Guids of the roles that shall be deleted
		/// </summary>
        public IEnumerable<Guid> Delete
        {
            // Unlike the privileged action command, these getters return null when nothing was
            // set.
            get { return m_Delete; }
            // The setter copies the sequence into a new list; null clears the field.
            set { m_Delete = value == null ? null : new List<Guid>(value); }
        }

        /// <summary>
		/// Roles that shall be created. The guid identifies a role if it could
		/// already have been assigned (i.e. rename is allowed or not)
		/// </summary>
        public IEnumerable<Role> Create
        {
            get { return m_Create; }
            set { m_Create = value == null ? null : new List<Role>(value); }
        }

        /// <summary>
		/// Roles that shall be changed. The guid identifies a role if it could
		/// already have been assigned (i.e. rename is allowed or not)
		/// </summary>
        public IEnumerable<Role> Change
        {
            get { return m_Change; }            
            set { m_Change = value == null ? null : new List<Role>(value); }
        }

        /// <summary>
		/// Role members that shall be removed from roles
		/// </summary>
        public IEnumerable<RoleMemberList> RemoveMembers
        {
            get { return m_RemoveMembers; }
            set { m_RemoveMembers = value == null ? null : new List<RoleMemberList>(value); }
        }

        /// <summary>
		/// Role members that shall be added to roles
		/// </summary>
        public IEnumerable<RoleMemberList> AddMembers
        {
            get { return m_AddMembers; }
            set { m_AddMembers = value == null ? null : new List<RoleMemberList>(value); }
        }

        public bool ReturnRoleList
        {
            get { return m_ReturnRoleList; }
            set { m_ReturnRoleList =value; }
        }

        /// <summary>
        /// Dispatches to the module's role handler after rejecting a null module.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            return module.ManageRoles(this);
        }
    }
}
