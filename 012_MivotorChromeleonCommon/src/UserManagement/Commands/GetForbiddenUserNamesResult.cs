/*
 * Holds the forbidden user name entries returned for a GetForbiddenUserNamesCommand and is
 * serialized through protobuf-net only.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ObjectReferencing;
using Mivotor.Common.Serialization.ProtoBuf;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class GetForbiddenUserNamesResult : CmUserResultBase
  {
    [ProtoMember(1, OverwriteList=true)]
    private List<ForbiddenUserNameEntry> m_Entries;

    public GetForbiddenUserNamesResult()
    {
    }

    public IEnumerable<ForbiddenUserNameEntry> Entries
    {
      get
      {
        // Protobuf-net skips the constructor, so an absent list stays null until this getter
        // replaces it with an empty one.
        if (m_Entries == null)
        {
          m_Entries = new List<ForbiddenUserNameEntry>();
        }

        return m_Entries;
      }

      set
      {
        if (value == null)
        {
          m_Entries = null;
          return;
        }

        // Copies the sequence; null clears the field, after which the getter hands out an empty
        // list.
        m_Entries = new List<ForbiddenUserNameEntry>(value);
      }
    }
  }
}
