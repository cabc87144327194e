/*
 * Keeps a list of PrivilegedAction overrides and a PoliciesSet for each org unit Guid, serialized
 * with protobuf-net. Both dictionaries are created on first get and copied on set.
 * ChangePrivilegedAction replaces any action with the same Id. DeletePrivilegedAction removes such
 * actions and drops the org unit's entry once its list is empty. The after-deserialization hook
 * turns null lists into empty ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
  using Data;

  // Stores overrides of privileged actions and role privileges per policies set (that is per org unit)
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  public class CmUserPrivilegedActionsData
  {
    [ProtoMember(1, OverwriteList = true)]
    private Dictionary<Guid, List<PrivilegedAction>> m_PrivilegedActions;

    [ProtoMember(2, OverwriteList = true)]
    private Dictionary<Guid, PoliciesSet> m_PrivilegedActionSettings;

    public CmUserPrivilegedActionsData()
    {
    }

    public IDictionary<Guid, List<PrivilegedAction>> PrivilegedActions
    {
      get
      {
        if (m_PrivilegedActions == null)
        {
          m_PrivilegedActions = new Dictionary<Guid, List<PrivilegedAction>>();
        }
        return m_PrivilegedActions;
      }
      set
      {
        // Only the outer dictionary is copied; the lists inside are still the caller's objects.
        m_PrivilegedActions = value == null ? null : new Dictionary<Guid, List<PrivilegedAction>>(value);
      }
    }

    public IDictionary<Guid, PoliciesSet> PrivilegedActionSettings
    {
      get
      {
        if (m_PrivilegedActionSettings == null)
        {
          m_PrivilegedActionSettings = new Dictionary<Guid, PoliciesSet>();
        }
        return m_PrivilegedActionSettings;
      }
      set
      {
        m_PrivilegedActionSettings = value == null ? null : new Dictionary<Guid, PoliciesSet>(value);
      }
    }

    /// <summary>
    /// Returns true only if at least one action with actionId was removed.
    /// </summary>
    public bool DeletePrivilegedAction(Guid orgUnitId, string actionId)
    {
      List<PrivilegedAction> actions;
      int allRemovedCount;

      // This reads the field rather than the property, so deleting never creates a dictionary.
      if (m_PrivilegedActions == null)
      {
        return false;
      }

      m_PrivilegedActions.TryGetValue(orgUnitId, out actions);
      if (actions == null)
      {
        return false;
      }

      // remove all
      allRemovedCount = actions.RemoveAll(item => item.Id == actionId);

      // Example: deleting A from [A, B] leaves [B] and keeps the key. Deleting B then empties the
      // list, removes the key and returns true. An entry that was already empty is also removed,
      // and the call returns false.
      if (actions.Count < 1)
      {
        m_PrivilegedActions.Remove(orgUnitId);
      }

      return allRemovedCount > 0;
    }

    public void ChangePrivilegedAction(Guid orgUnitId, PrivilegedAction action)
    {
      List<PrivilegedAction> actions;
      string actionId;

      // A null action or an empty Id is ignored without error.
      if (action == null)
      {
        return;
      }

      actionId = action.Id;
      if (String.IsNullOrEmpty(actionId))
      {
        return;
      }

      // Going through the property creates the dictionary if it does not exist yet.
      PrivilegedActions.TryGetValue(orgUnitId, out actions);
      if (actions == null)
      {
        actions = new List<PrivilegedAction>();
        PrivilegedActions[orgUnitId] = actions;
      }

      // remove an action with the same id first
      actions.RemoveAll(item => item.Id == actionId);

      // and make sure the action is the only one with that uid
      actions.Add(action);
    }

    [ProtoAfterDeserialization]
    private void AfterProtoDeserialization()
    {
      if (m_PrivilegedActions != null)
      {
        // After this, every key maps to a non-null list.
        var dic = new Dictionary<Guid, List<PrivilegedAction>>();

        foreach (var kvp in m_PrivilegedActions)
        {
          var id = kvp.Key;
          var actions = kvp.Value ?? new List<PrivilegedAction>();

          dic[id] = actions;
        }

        m_PrivilegedActions = dic;
      }
    }
  }
}
