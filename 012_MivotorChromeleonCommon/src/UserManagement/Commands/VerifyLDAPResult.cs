/*
 * Reports an LDAP verification as one Successful flag. The flag is false when the parameterless
 * constructor is used or when the field is absent on deserialization.
 */
using ProtoBuf;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class VerifyLDAPResult : CmUserResultBase
    {
        public VerifyLDAPResult()
        {
        }

        public VerifyLDAPResult(bool successful)
        {
            m_Successful = successful;
        }

        public bool Successful
        {
            get { return m_Successful; }
            set { m_Successful = value; }
        }

        [ProtoMember(1)]
        [CmDataMember(MemberName = "Successful")]
        private bool m_Successful;
    }
}
