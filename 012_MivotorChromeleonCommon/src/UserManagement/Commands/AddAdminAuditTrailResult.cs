/*
 * Answers AddAdminAuditTrailCommand; it declares no fields, so only the base NetworkFailed flag is
 * serialized.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using ProtoBuf;

    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class AddAdminAuditTrailResult : CmUserResultBase
    {
        #region .cor

        public AddAdminAuditTrailResult()
            : base()
        {
        }

        #endregion
    }
}
