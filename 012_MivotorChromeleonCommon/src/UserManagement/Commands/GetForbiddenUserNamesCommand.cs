/*
 * Asks a user module for the forbidden user names. The command holds no data of its own:
 * ExecuteOnModule hands it to module.GetForbiddenUserNames and returns that result unchanged. Only
 * a protobuf contract is declared.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization.ObjectReferencing;
using Mivotor.Common.Serialization.ProtoBuf;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class GetForbiddenUserNamesCommand : CmUserCommandBase
  {
    public GetForbiddenUserNamesCommand()
    {
    }

    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      return module.GetForbiddenUserNames(this);
    }
  }
}
