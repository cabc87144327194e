/*
 * Tells the server whether a password typed for a user was correct, and whether it was a signature
 * password. ExecuteOnModule passes the command to the module's PasswordNotification. Callers use
 * the three-argument constructor. The class also has a private parameterless constructor, but with
 * SkipConstructor = true protobuf creates instances without calling any constructor.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using Mivotor.Chromeleon.Common.UserManagement.Service;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The client notifies the server whether a password entered for a user was correct:
    /// the server responds with a <see cref="PasswordNotificationResult"/>
    /// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class PasswordNotificationCommand : CmUserCommandBase
    {
        /// <summary>
        /// Protobuf field 1; identifies the user the password was entered for.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember( MemberName = "UserId" )]
        private Guid m_UserId;

        // if true the request is from a Signature Password
        [CmDataMember( MemberName = "SignaturePassword" )]
        [ProtoMember(2)]
        private bool m_SignaturePassword;
        
        /// <summary>
        /// Protobuf field 3; the outcome the client reports for the password check.
        /// </summary>
        [ProtoMember(3)]
        [CmDataMember(MemberName = "PasswordCorrect")]
        private bool m_PasswordCorrect;

        /// <summary>
        /// For ProtoBuf deserialization only
        /// </summary>
        private PasswordNotificationCommand()
        { 
        }

        /// <summary>
        /// Both flags are bool and sit next to each other, so swapping signaturePassword and
        /// passwordCorrect would still compile but send the wrong values.
        /// </summary>
        public PasswordNotificationCommand(Guid userId, bool signaturePassword, bool passwordCorrect)
        {
            m_UserId = userId;
            m_PasswordCorrect = passwordCorrect;
            m_SignaturePassword = signaturePassword;
        }

        #region properties

        public Guid UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        public bool SignaturePassword
        {
            get { return m_SignaturePassword; }
            set { m_SignaturePassword = value; }
        }

        public bool PasswordCorrect
        {
            get { return m_PasswordCorrect; }
            set { m_PasswordCorrect = value; }
        }

        /// <summary>
        /// A null module is rejected with ArgumentNullException before dispatch.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            return module.PasswordNotification(this);
        }
        #endregion
    }
}
