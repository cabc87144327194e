/*
 * Turns user-management GUIDs and license flag ids into display names for one org unit and caches
 * each answer. User, access group and role lookups go through the UserManagementEditor service,
 * which is fetched on first use. Objects that belong to another org unit get that unit's name and
 * a backslash as a prefix; the unit name comes from GetOrgUnitName and its own cache. License flag
 * names are loaded once from the license administration service, with a built-in list as a
 * fallback. No cache is ever cleared, so an instance keeps names as they were when first asked
 * for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Common
{
  internal class ObjectNameCache : IUserObjectNameResolver
  {
    /// <summary>
    /// orgUnitId is the unit whose objects are shown without a prefix.
    /// </summary>
    public ObjectNameCache(Guid orgUnitId)
    {
      m_OrgUnitId = orgUnitId;
    }

    #region List Separator

    /// <summary>
    /// The culture's list separator plus a space, for example ", " when the separator is a comma.
    /// </summary>
    public string DefaultSeparator
    {
      get { return CultureInfo.CurrentCulture.TextInfo.ListSeparator + " "; }
    }

    #endregion

    #region UserManagementEditor

    private UserManagementEditor Editor
    {
      get
      {
        // Fetched on first access and reused after that.
        if (m_Editor == null)
        {
          m_Editor = Chromeleon.Common.AdminConsole.AdminConsoleServices.GetService<UserManagementEditor>();
        }
        return m_Editor;
      }
    }

    private UserManagementEditor m_Editor;

    #endregion

    #region LicenseManagement

    private Chromeleon.Common.LicenseManagement.ILicenseAdministration LicenseAdministration
    {
      get
      {
        if (m_LicenseAdministration == null)
        {
          m_LicenseAdministration = Chromeleon.Common.AdminConsole.AdminConsoleServices.GetService<LicenseAdministration>();
        }
        return m_LicenseAdministration;
      }
    }

    private LicenseAdministration m_LicenseAdministration;

    #endregion

    #region OrgUnitName

    public string GetOrgUnitName(Guid orgUnitId)
    {
      if (m_OrgUnitNames == null)
      {
        m_OrgUnitNames = new Dictionary<Guid, string>();
      }

      string name;
      if (m_OrgUnitNames.TryGetValue(orgUnitId, out name))
      {
        return name;
      }

      var orgUnit = Editor.FindOrgUnit(orgUnitId);
      // An unknown id falls back to its GUID text, and that fallback is cached too, so an org unit
      // created later still shows as its GUID in this instance.
      if (orgUnit == null)
      {
        name = orgUnitId.ToString();
      }
      else
      {
        name = orgUnit.Name; ;
      }
      m_OrgUnitNames[orgUnitId] = name;

      return name;
    }

    // key: OrgUnit GUID
    // value: OrgUnit name
    private Dictionary<Guid, string> m_OrgUnitNames;

    #endregion

    #region UserName

    public string GetUserName(Guid userId)
    {
      if (m_UserNames == null)
      {
        m_UserNames = new Dictionary<Guid, string>();
      }

      string name;
      if (m_UserNames.TryGetValue(userId, out name))
      {
        return name;
      }

      UserData user = Editor.FindUser(userId);
      if (user == null)
      {
        name = userId.ToString();
      }
      else if (user.OrgUnit == m_OrgUnitId)
      {
        name = user.Name;
      }
      else
      {
        // For example, a user operator1 in an org unit named Lab2, looked up through a cache built
        // for another unit, resolves to "Lab2\operator1".
        name = GetOrgUnitName(user.OrgUnit) + "\\" + user.Name;
      }
      m_UserNames[userId] = name;

      return name;
    }

    // key: User GUID
    // value: User name
    private Dictionary<Guid, string> m_UserNames;

    #endregion

    #region AccessGroupName

    public string GetAccessGroupName(Guid groupId)
    {
      if (m_AccessGroupNames == null)
      {
        m_AccessGroupNames = new Dictionary<Guid, string>();
      }
      string name;
      if (m_AccessGroupNames.TryGetValue(groupId, out name))
      {
        return name;
      }

      var group = Editor.FindAccessGroup(groupId);
      if (group == null)
      {
        name = groupId.ToString();
      }
      else if (group.OrgUnit == m_OrgUnitId)
      {
        // Same scheme as GetUserName: the plain name inside the cache's org unit, "Unit\Name"
        // outside it, and the GUID text when the group is not found.
        name = group.Name;
      }
      else
      {
        name = GetOrgUnitName(group.OrgUnit) + "\\" + group.Name;
      }
      m_AccessGroupNames[groupId] = name;

      return name;
    }

    // key: AccessGroup GUID
    // value: AccessGroup name
    private Dictionary<Guid, string> m_AccessGroupNames;

    #endregion

    #region RoleName

    public string GetRoleName(Guid roleId)
    {
      if (m_RoleNames == null)
      {
        m_RoleNames = new Dictionary<Guid, string>();
      }

      string name;
      if (m_RoleNames.TryGetValue(roleId, out name))
      {
        return name;
      }

      Role role = Editor.FindRole(roleId);
      if (role == null)
      {
        name = roleId.ToString();
      }
      else if (role.OrgUnit == m_OrgUnitId)
      {
        // Same scheme again for roles, with the org unit prefix resolved through the cached
        // GetOrgUnitName.
        name = role.Name;
      }
      else
      {
        name = GetOrgUnitName(role.OrgUnit) + "\\" + role.Name;
      }
      m_RoleNames[roleId] = name;

      return name;
    }

    // key: Role GUID
    // value: Role name
    private Dictionary<Guid, string> m_RoleNames;

    #endregion

    #region LicenseFlags

    private Dictionary<string, string> LicenseFlagNames
    {
      get
      {
        if (m_LicenseFlagNames == null)
        {
          m_LicenseFlagNames = new Dictionary<string, string>();
          // Only user-or-group license flags are requested. Each id maps to its license name, and
          // a later duplicate id overwrites the earlier one.
          try
          {
            Chromeleon.Common.LicenseManagement.LicenseManagementInformationRequest licenseInfoReq = new Chromeleon.Common.LicenseManagement.LicenseManagementInformationRequest
            {
              RequestUserOrGroupLicenseFlags = true
            };
            var info = LicenseAdministration.GetInformation(licenseInfoReq);
            if (info.UserOrGroupLicenseFlags != null)
            {
              foreach (var flag in info.UserOrGroupLicenseFlags)
              {
                m_LicenseFlagNames[flag.LicenseId] = flag.LicenseName;
              }
            }
          }
          catch
          {
            // if a new version is communicating with an old host
            foreach (var flag in Chromeleon.Common.LicenseManagement.LicenseFeatures.UserOrGroupLicenseFlags)
            {
              // Any exception from the request ends up here, and the static feature list fills the
              // map. Entries added before the failure stay unless the fallback uses the same id.
              m_LicenseFlagNames[flag.LicenseId] = flag.LicenseName;
            }
          }
        }
        return m_LicenseFlagNames;
      }
    }

    /// <summary>
    /// Returns the id itself when the id has no entry or maps to an empty name.
    /// </summary>
    public string GetLicenseFlagName(string licenseId)
    {
      string name;
      LicenseFlagNames.TryGetValue(licenseId, out name);

      if (String.IsNullOrEmpty(name))
      {
        name = licenseId;
      }
      return name;
    }

    public List<string> GetLicenseFlagNameList(IEnumerable<string> licenseIds)
    {
      // Sorted case-insensitively in the current culture, and duplicates are kept. For example,
      // ids "B" and "a" whose names equal the ids come back as "a", "B".
      List<string> names = new List<string>(from licenseId in licenseIds.Cast<string>() select GetLicenseFlagName(licenseId));
      names.Sort(StringComparer.CurrentCultureIgnoreCase);
      return names;
    }

    /// <summary>
    /// Joins the sorted names; an empty id sequence gives an empty string.
    /// </summary>
    public string GetLicenseFlagNames(IEnumerable<string> licenseIds, string separator)
    {
      var licenseFlagNames = GetLicenseFlagNameList(licenseIds);
      return string.Join(separator, licenseFlagNames);
    }

    public string GetLicenseFlagNames(IEnumerable<string> licenseIds)
    {
      return GetLicenseFlagNames(licenseIds, DefaultSeparator);
    }

    private Dictionary<string, string> m_LicenseFlagNames;

    #endregion

    private Guid m_OrgUnitId;
  }
}
