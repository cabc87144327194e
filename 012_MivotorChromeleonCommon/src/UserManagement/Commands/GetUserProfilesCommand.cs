/*
 * Asks a user module for user profiles. One flag requests the list of profiles, optionally limited
 * by a filter of profile ids, and a second id list names the profiles to fetch. ExecuteOnModule
 * rejects a null module with ArgumentNullException and otherwise passes the command to
 * module.GetUserProfiles.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ObjectReferencing;
using Mivotor.Common.Serialization.ProtoBuf;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class GetUserProfilesCommand : CmUserCommandBase
  {
    [ProtoMember(1)]
    [CmDataMember(MemberName="WantListOfProfiles")]
    private bool m_WantListOfProfiles;

    [CmDataMember(MemberName = "WantListOfProfilesFilter", KnownType = typeof(UserProfileId))]
    [ProtoMember(2, OverwriteList=true)]
    private List<UserProfileId> m_WantListOfProfilesFilter; // null means want all

    [CmDataMember(MemberName = "WantProfiles", KnownType = typeof(UserProfileId))]
    [ProtoMember(3, OverwriteList=true)]
    private List<UserProfileId> m_WantProfiles;

    public GetUserProfilesCommand()
    {
    }

    public bool WantListOfProfiles
    {
      get { return m_WantListOfProfiles; }
      set { m_WantListOfProfiles = value; }
    }

    public IEnumerable<UserProfileId> WantListOfProfilesFilter
    {
      // The getter returns null when unset rather than an empty list, so an empty filter and a
      // missing one stay distinct.
      get { return m_WantListOfProfilesFilter; }
      set
      {
        if (value == null)
        {
          m_WantListOfProfilesFilter = null;
          return;
        }

        m_WantListOfProfilesFilter = new List<UserProfileId>(value);
      }
    }

    public IEnumerable<UserProfileId> WantProfiles
    {
      // Returns null when unset; the setter copies the sequence, and null clears it.
      get { return m_WantProfiles; }
      set
      {
        if (value == null)
        {
          m_WantProfiles = null;
          return;
        }

        m_WantProfiles = new List<UserProfileId>(value);
      }
    }

    public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
    {
      if (module == null)
      {
        throw new ArgumentNullException("module");
      }
      return module.GetUserProfiles(this);
    }
  }
}
