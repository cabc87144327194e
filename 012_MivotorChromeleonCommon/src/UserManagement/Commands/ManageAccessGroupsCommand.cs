/*
 * Bundles several access group changes into one request: group ids to delete, groups to create or
 * change, member lists to remove or add, and a flag asking for the group list in the reply.
 * ExecuteOnModule hands the whole batch to module.ManageAccessGroups, which decides how the parts
 * are applied.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [Mivotor.Common.Serialization.CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class ManageAccessGroupsCommand : CmUserCommandBase
  {
    public ManageAccessGroupsCommand()
    {
    }

    /// <summary>
    /// OverwriteList makes protobuf-net replace an existing list rather than append to it when
    /// reading. A deserialized command therefore holds exactly the entries that were sent.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Delete")]
    [ProtoMember(1, OverwriteList = true)] private List<Guid> m_Delete;
    /// <summary>
    /// Each setter copies the given sequence into a new list, so later edits to the caller's
    /// collection do not reach the command. A null argument makes the List constructor throw
    /// ArgumentNullException. A list that was never set reads back as null.
    /// </summary>
    public IEnumerable<Guid> Delete
    {
      get { return m_Delete; }
      set { m_Delete = new List<Guid>(value);}
    }

    [ProtoMember(2, OverwriteList = true)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Create", KnownType = typeof (AccessGroup))]
    private List<AccessGroup> m_Create;
    public IEnumerable<AccessGroup> Create
    {
      get { return m_Create; }
      set { m_Create = new List<AccessGroup>(value); }
    }

    [ProtoMember(3, OverwriteList = true)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "Change", KnownType = typeof (AccessGroup))]
    private List<AccessGroup> m_Change;
    public IEnumerable<AccessGroup> Change
    {
      get { return m_Change; }
      set { m_Change = new List<AccessGroup>(value); }
    }

    [ProtoMember(4, OverwriteList = true)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "RemoveMembers", KnownType = typeof (AccessGroupMemberList))]
    private List<AccessGroupMemberList> m_RemoveMembers;
    public IEnumerable<AccessGroupMemberList> RemoveMembers
    {
      get { return m_RemoveMembers; }
      set { m_RemoveMembers = new List<AccessGroupMemberList>(value); }
    }

    [ProtoMember(5, OverwriteList = true)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "AddMembers", KnownType = typeof (AccessGroupMemberList))]
    private List<AccessGroupMemberList> m_AddMembers;
    public IEnumerable<AccessGroupMemberList> AddMembers
    {
      get { return m_AddMembers; }
      set { m_AddMembers = new List<AccessGroupMemberList>(value); }
    }

    [ProtoMember(6)]
    [Mivotor.Common.Serialization.CmDataMember(MemberName = "ReturnAccessGroupList")]
    private bool m_ReturnAccessGroupList;

    public bool ReturnAccessGroupList
    {
      get { return m_ReturnAccessGroupList; }
      set { m_ReturnAccessGroupList = value; }
    }

    /// <summary>
    /// A null module throws ArgumentNullException before any dispatch.
    /// </summary>
    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      if (module == null) throw new ArgumentNullException("module");
      return module.ManageAccessGroups(this);
    }
  }
}
