/*
 * Returns the server's answer to PasswordNotificationCommand. It repeats the signature-password
 * flag, says whether the account has been locked, and carries a new counter value. There is no
 * explicit constructor, and protobuf skips construction, so missing fields deserialize as false
 * and 0.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The result for <see cref="PasswordNotificationCommand"/>
    /// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class PasswordNotificationResult : CmUserResultBase
    {
        [CmDataMember(MemberName = "SignaturePassword")]
        [ProtoMember(1)]
        private bool m_SignaturePassword;

        [CmDataMember(MemberName = "HasBeenLocked")]
        [ProtoMember(2)]
        private bool m_HasBeenLocked;

        /// <summary>
        /// The setter accepts any int; this class does no range check on the counter.
        /// </summary>
        [ProtoMember(3)]
        [CmDataMember(MemberName = "NewCounterValue")]
        private int m_NewCounterValue;

        #region properties

        public bool SignaturePassword
        {
            get { return m_SignaturePassword; }
            set { m_SignaturePassword = value; }
        }

        public bool HasBeenLocked
        {
            get { return m_HasBeenLocked; }
            set { m_HasBeenLocked = value; }
        }

        public int NewCounterValue
        {
            get { return m_NewCounterValue; }
            set { m_NewCounterValue = value; }
        }
        #endregion
    }
}
