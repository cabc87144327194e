/*
 * Empty result returned for a SetGlobalPoliciesCommand, serializable by both protobuf-net and
 * CmDataContract.
 */
using ProtoBuf;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class SetGlobalPoliciesResult : CmUserResultBase
    {
        public SetGlobalPoliciesResult()
        {
        }
    }
}
