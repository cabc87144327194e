/*
 * Holds a map from Guid to UserAdminRights for protobuf-net. The getter creates an empty
 * dictionary on demand, and the setter keeps a copy of the given map, or null.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  using Data;

  // Stores user org unit specific stuff that is written to the user database separately.
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class CmUserOrgUnitExtensionData
  {
    /// <summary>
    /// The field number is what links stored data to this field, so changing it loses existing
    /// entries on read.
    /// </summary>
    [ProtoMember(2)]
    private Dictionary<Guid, UserAdminRights> m_UserAdminRights;

    public CmUserOrgUnitExtensionData()
    {
    }

    public IDictionary<Guid, UserAdminRights> UserAdminRights
    {
      get
      {
        if (m_UserAdminRights == null)
        {
          m_UserAdminRights = new Dictionary<Guid, UserAdminRights>();
        }
        return m_UserAdminRights;
      }
      set
      {
        if (value == null)
        {
          m_UserAdminRights = null;
          return;
        }
        m_UserAdminRights = new Dictionary<Guid, UserAdminRights>(value);
      }
    }
  }
}
