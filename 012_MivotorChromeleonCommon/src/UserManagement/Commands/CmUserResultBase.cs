namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using Mivotor.Common.Serialization;
    using ProtoBuf;
    using Service;

    /// <summary>
    /// Do not remove the base class from the proto-ctorkey table. We want if possible all older deserializing clients to be able to find the base class constructor.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]

    [ProtoInclude(100, typeof(AddHistoryResult))]
    [ProtoInclude(101, typeof(ChangePoliciesResult))]
    [ProtoInclude(102, typeof(ChangeUserResult))]
    [ProtoInclude(103, typeof(CreateUserResult))]
    [ProtoInclude(104, typeof(DeleteUserResult))]
    [ProtoInclude(105, typeof(GetCmUserDataResult))]
    [ProtoInclude(106, typeof(GetGlobalPoliciesResult))]
    [ProtoInclude(107, typeof(GetUserProfilesResult))]
    [ProtoInclude(108, typeof(LogonResult))]
    [ProtoInclude(109, typeof(ManageAccessGroupsResult))]
    [ProtoInclude(110, typeof(ManageOrgUnitsResult))]
    [ProtoInclude(111, typeof(ManageRolesResult))]
    [ProtoInclude(112, typeof(ManageUserProfilesResult))]
    [ProtoInclude(113, typeof(PasswordNotificationResult))]
    [ProtoInclude(114, typeof(SetGlobalPoliciesResult))]
    [ProtoInclude(115, typeof(VerifyLDAPResult))]
    [ProtoInclude(116, typeof(ManageTagsResult))]
    [ProtoInclude(117, typeof(AddAdminAuditTrailResult))]
    [ProtoInclude(118, typeof(GetAdminAuditTrailResult))]
    [ProtoInclude(119, typeof(ServiceControlResult))]
    [ProtoInclude(120, typeof(ManagePrivilegedActionsResult))]
    [ProtoInclude(121, typeof(BulkChangeUserResult))]
    [ProtoInclude(122, typeof(EmailNotificationResult))]
    [ProtoInclude(123, typeof(CreateRoleResult))]
    [ProtoInclude(124, typeof(CreateAccessGroupResult))]
    [ProtoInclude(125, typeof(GetForbiddenUserNamesResult))]
    [ProtoInclude(126, typeof(ResetUserPasswordResult))]
    public class CmUserResultBase
    {
        #region fields

        // This base type has no subclass-specific data; each ProtoInclude tag from 100 to 126
        // selects a result subtype. The tags must stay matched with the command tags and never be
        // reused, or older peers will deserialize the wrong type.
        [ProtoMember(1)]
        [CmDataMember(MemberName = "NetworkFailed")]
        private bool m_NetworkFailed;

        #endregion

        #region .ctor

        // Protected, so only subclasses are created directly; deserialization skips constructors
        // anyway.
        protected CmUserResultBase()
        {
        }

        #endregion

        /// <summary>
        /// Is only true locally if the command fails due to network issues (so that the client can retry in given intervall).
        /// </summary>
        public bool NetworkFailed
        {
            get { return m_NetworkFailed; }
            set { m_NetworkFailed = value; }
        }
    }

}
