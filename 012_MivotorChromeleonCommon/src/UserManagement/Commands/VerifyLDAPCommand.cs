/*
 * Carries a user name, password and domain string to a user-management module's VerifyLDAP
 * handler. The three fields are serialized under protobuf numbers 1 to 3 and under matching
 * CmDataMember names.
 */
using System;
using ProtoBuf;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Service;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class VerifyLDAPCommand : CmUserCommandBase
    {
        public VerifyLDAPCommand()
        {
        }

        /// <summary>
        /// Stores the values as given, without checking them; a null value stays null.
        /// </summary>
        public VerifyLDAPCommand(string userName, string password, string domains)
        {
            m_UserName = userName;
            m_Password = password;
            m_Domains = domains;
        }

        public string UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        /// <summary>
        /// A single string; any splitting into individual domains happens outside this class.
        /// </summary>
        public string Domains
        {
            get { return m_Domains; }
            set { m_Domains = value; }
        }

        /// <summary>
        /// Dispatches to the module's VerifyLDAP handler.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            return module.VerifyLDAP(this);
        }

        [CmDataMember(MemberName = "UserName")]
        [ProtoMember(1)]
        private string m_UserName;

        [CmDataMember(MemberName = "Password")]
        [ProtoMember(2)]
        private string m_Password;

        [CmDataMember(MemberName = "Domains")]
        [ProtoMember(3)]
        private string m_Domains;
    }
}
