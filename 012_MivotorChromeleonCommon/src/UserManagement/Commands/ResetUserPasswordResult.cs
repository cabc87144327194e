namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using ProtoBuf;

    /// <summary>
    /// The result for <see cref="ResetUserPasswordCommand"/>
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ResetUserPasswordResult : CmUserResultBase
    {
        #region ● constructor
        /// <summary>
        /// The reply carries no fields of its own; only the base result state reaches the client.
        /// </summary>
        public ResetUserPasswordResult()
        { }
        #endregion
    }
}
