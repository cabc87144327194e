/*
 * Holds the list of forbidden user name entries that protobuf-net serializes. The getter creates
 * an empty list on demand, and the setter keeps a copy of the given sequence, or null.
 */
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  using Data;

  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class CmUserManagementData
  {
    [ProtoMember(1, OverwriteList = true)]
    private List<ForbiddenUserNameEntry> m_ForbiddenUserNames;

    public CmUserManagementData()
    {
    }

    public IEnumerable<ForbiddenUserNameEntry> ForbiddenUserNames
    {
      get
      {
        if (m_ForbiddenUserNames == null)
        {
          m_ForbiddenUserNames = new List<ForbiddenUserNameEntry>();
        }

        return m_ForbiddenUserNames;
      }

      set
      {
        if (value == null)
        {
          m_ForbiddenUserNames = null;
          return;
        }

        // Copying means later changes to the caller's sequence do not reach the stored list.
        m_ForbiddenUserNames = new List<ForbiddenUserNameEntry>(value);
      }
    }
  }
}
