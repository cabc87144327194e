/*
 * Returns the access groups produced by a ManageAccessGroupsCommand. The setter copies the given
 * sequence, and the getter returns null when nothing was set.
 */
#pragma warning disable 1591
// Suppresses the warning about missing XML doc comment 
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class ManageAccessGroupsResult : CmUserResultBase
  {
    public ManageAccessGroupsResult()
    {
    }

    [Mivotor.Common.Serialization.CmDataMember(MemberName = "AccessGroups", KnownType = typeof(AccessGroup))]
    [ProtoMember(1, OverwriteList = true)] private List<AccessGroup> m_AccessGroups;

    public IEnumerable<AccessGroup> AccessGroups
    {
      get { return m_AccessGroups; }
      // Null clears the field instead of throwing, unlike the command's list setters.
      set { m_AccessGroups = value == null ? null : new List<AccessGroup>(value); }
    }
  }
}
