/*
 * Builds and finds the admin console tree nodes for user management, and selects users, access
 * groups and roles in them. Each Get method creates one node per org unit on first request and
 * caches it by the unit's Id, so repeated calls return the same instance. Each Select method looks
 * the object up through the editor, finds the user-database node of its org unit among nodes that
 * already exist, and asks the matching list node to select it. Selecting never creates nodes, so
 * it only works after the tree has been built through the Get methods.
 */
using System;
using System.Collections.Generic;
using Mivotor.AdminConsole.UserManager.AccessGroups;
using Mivotor.AdminConsole.UserManager.OrgUnits;
using Mivotor.AdminConsole.UserManager.Roles;
using Mivotor.AdminConsole.UserManager.Users;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.AdminConsole.UserManager.UserDBPolicies;

namespace Mivotor.AdminConsole.UserManager.Common
{
  internal class UserManagementEditorUI
  {
    /// <summary>
    /// The editor is required; a null argument throws ArgumentNullException.
    /// </summary>
    public  UserManagementEditorUI(UserManagementEditor editor)
    {
      if (editor == null)
      {
        throw new ArgumentNullException("editor");
      }
      m_Editor = editor;
    }

    public UserManagementEditor Editor
    {
      get { return m_Editor; }
    }
    private UserManagementEditor m_Editor;

    public AdminConsolePluginRoot RootPlugin
    {
      get { return m_RootPlugin; }
      set { m_RootPlugin = value; }
    }
    private AdminConsolePluginRoot m_RootPlugin;

    /// <summary>
    /// There is one OrgUnitsMainNode per instance. FindOrgUnitNode scans its sub-plugins only after
    /// this method has been called.
    /// </summary>
    public OrgUnitsMainNode GetOrgUnitsMainNode()
    {
      if (m_OrgUnitsMainNode == null)
      {
        m_OrgUnitsMainNode = new OrgUnitsMainNode();
      }      
      return m_OrgUnitsMainNode;
    }
    private OrgUnitsMainNode m_OrgUnitsMainNode;

    /// <summary>
    /// unit must not be null. The node is keyed by unit.Id, so a second OrgUnit object with the
    /// same Id receives the node built for the first one.
    /// </summary>
    public SubOrgUnitNode GetOrgUnitNode(Chromeleon.Common.UserManagement.Data.OrgUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }
      if (m_OrgUnitNodes == null)
      {
        m_OrgUnitNodes = new Dictionary<Guid, SubOrgUnitNode>();
      }
      
      SubOrgUnitNode subOrgUnitNode;
      // On a miss, TryGetValue leaves the out value null, which is the signal to create the node.
      m_OrgUnitNodes.TryGetValue(unit.Id, out subOrgUnitNode);
      if (subOrgUnitNode == null)
      {
        subOrgUnitNode = new SubOrgUnitNode(unit);
        m_OrgUnitNodes[unit.Id] = subOrgUnitNode;
      }
      return subOrgUnitNode;
    }

    // key: OrgUnit Guid
    // value: SubOrgUnitNode
    private Dictionary<Guid, SubOrgUnitNode> m_OrgUnitNodes;

    /// <summary>
    /// Same per-Id caching as GetOrgUnitNode, here for the global policies node.
    /// </summary>
    public GlobalPoliciesNode GetGlobalPoliciesNode(Chromeleon.Common.UserManagement.Data.OrgUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }
      if (m_GlobalPoliciesNodes == null)
      {
        m_GlobalPoliciesNodes = new Dictionary<Guid, GlobalPoliciesNode>();
      }

      GlobalPoliciesNode globalPoliciesNode;
      m_GlobalPoliciesNodes.TryGetValue(unit.Id, out globalPoliciesNode);
      if (globalPoliciesNode == null)
      {
        globalPoliciesNode = new GlobalPoliciesNode(unit);
        m_GlobalPoliciesNodes[unit.Id] = globalPoliciesNode;
      }
      return globalPoliciesNode;
    }

    // key: OrgUnit Guid
    // value: GlobalPoliciesNode
    private Dictionary<Guid, GlobalPoliciesNode> m_GlobalPoliciesNodes;

    /// <summary>
    /// Same per-Id caching, here for the tags node.
    /// </summary>
    public Tags.TagsMainNode GetEWorkflowTagsNode(Chromeleon.Common.UserManagement.Data.OrgUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }
      if (m_EWorkflowTagsNodes == null)
      {
        m_EWorkflowTagsNodes = new Dictionary<Guid, Tags.TagsMainNode>();
      }

      Tags.TagsMainNode tagsMainNode;
      m_EWorkflowTagsNodes.TryGetValue(unit.Id, out tagsMainNode);
      if (tagsMainNode == null)
      {
        tagsMainNode = new Tags.TagsMainNode(unit);
        m_EWorkflowTagsNodes[unit.Id] = tagsMainNode;
      }
      return tagsMainNode;
    }

    // key: OrgUnit Guid
    // value: TagsMainNode
    private Dictionary<Guid, Tags.TagsMainNode> m_EWorkflowTagsNodes;

    /// <summary>
    /// Returns null when no user-database node is known for the org unit; otherwise returns that
    /// node's user list.
    /// </summary>
    private Users.UserListNode FindOrgUnitUsersNode(Guid orgUnitId)
    {
      MainNode userDbPolicies = FindUserDatabaseNode(orgUnitId);
      if (userDbPolicies == null)
      {
        return null;
      }
      return userDbPolicies.UserListNode;
    }

    private AccessGroups.AccessGroupListNode FindOrgUnitAccessGroupsNode(Guid orgUnitId)
    {
      MainNode userDbPolicies = FindUserDatabaseNode(orgUnitId);
      if (userDbPolicies == null)
      {
        return null;
      }
      return userDbPolicies.AccessGroupListNode;
    }

    private Roles.RoleListNode FindOrgUnitRolesNode(Guid orgUnitId)
    {
      MainNode userDbPolicies = FindUserDatabaseNode(orgUnitId);
      if (userDbPolicies == null)
      {
        return null;
      }
      return userDbPolicies.RoleListNode;
    }

    /// <summary>
    /// Nodes created here are cached, and FindUserDatabaseNode checks this cache before asking a
    /// SubOrgUnitNode for its UserDbNode.
    /// </summary>
    public MainNode GetUserDatabaseNode(Chromeleon.Common.UserManagement.Data.OrgUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }
      if (m_UserDatabaseNodes == null)
      {
        m_UserDatabaseNodes = new Dictionary<Guid, MainNode>();
      }

      MainNode userDatabaseNode;
      m_UserDatabaseNodes.TryGetValue(unit.Id, out userDatabaseNode);
      if (userDatabaseNode == null)
      {
        userDatabaseNode = new MainNode(unit);
        m_UserDatabaseNodes[unit.Id] = userDatabaseNode;
      }
      return userDatabaseNode;
    }

    // key: OrgUnit Guid
    // value: MainNode
    private Dictionary<Guid, MainNode> m_UserDatabaseNodes;

    /// <summary>
    /// Same per-Id caching, here for the org unit summary audit trail plugin.
    /// </summary>
    public AuditTrail.OrgUnitSummaryAuditTrailPlugin GetOrgUnitSummaryAuditTrailNode(Chromeleon.Common.UserManagement.Data.OrgUnit unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }
      if (m_OrgUnitAuditTrailNodes == null)
      {
        m_OrgUnitAuditTrailNodes = new Dictionary<Guid, AuditTrail.OrgUnitSummaryAuditTrailPlugin>();
      }

      AuditTrail.OrgUnitSummaryAuditTrailPlugin orgUnitAuditTrailNode;
      m_OrgUnitAuditTrailNodes.TryGetValue(unit.Id, out orgUnitAuditTrailNode);
      if (orgUnitAuditTrailNode == null)
      {
        orgUnitAuditTrailNode = new AuditTrail.OrgUnitSummaryAuditTrailPlugin(unit);
        m_OrgUnitAuditTrailNodes[unit.Id] = orgUnitAuditTrailNode;
      }
      return orgUnitAuditTrailNode;
    }

    // key: OrgUnit Guid
    // value: OrgUnitSummaryAuditTrailPlugin
    private Dictionary<Guid, AuditTrail.OrgUnitSummaryAuditTrailPlugin> m_OrgUnitAuditTrailNodes;

    /// <summary>
    /// Returns false when the editor does not know the user or no user-database node exists for the
    /// user's org unit. Otherwise returns the result of the list node's SelectUser.
    /// </summary>
    public bool SelectUser(Guid userId)
    {
      UserData userData = Editor.FindUser(userId);
      if (userData == null)
      {
        return false;
      }
      UserListNode userList = FindOrgUnitUsersNode(userData.OrgUnit);
      if (userList == null)
        return false;
      return userList.SelectUser(userId, false);
    }

    /// <summary>
    /// Same lookup chain as SelectUser, through the group's org unit and its access group list
    /// node.
    /// </summary>
    public bool SelectAccessGroup(Guid groupId)
    {
      AccessGroup accessGroup = Editor.FindAccessGroup(groupId);
      if (accessGroup == null)
      {
        return false;
      }
      AccessGroupListNode accessGroupsList = FindOrgUnitAccessGroupsNode(accessGroup.OrgUnit);
      if (accessGroupsList == null)
        return false;
      return accessGroupsList.SelectAccessGroup(groupId, false);
    }

    /// <summary>
    /// Same chain again, through the role's org unit and its role list node.
    /// </summary>
    public bool SelectRole(Guid roleId)
    {
      Role role = Editor.FindRole(roleId);
      if (role == null)
      {
        return false;
      }
      RoleListNode rolesList = FindOrgUnitRolesNode(role.OrgUnit);
      if (rolesList == null)
        return false;
      return rolesList.SelectRole(roleId, false);
    }

    /// <summary>
    /// Checks the cache filled by GetOrgUnitNode first. On a miss, it takes the first direct
    /// sub-plugin of the org units main node that is a SubOrgUnitNode with a matching OrgUnitId.
    /// Returns null if both searches fail.
    /// </summary>
    private SubOrgUnitNode FindOrgUnitNode(Guid orgUnitId)
    {
      SubOrgUnitNode orgUnitNode = null;
      if (m_OrgUnitNodes != null)
      {
        m_OrgUnitNodes.TryGetValue(orgUnitId, out orgUnitNode);
      }
      if (orgUnitNode == null)
      {
        if (m_OrgUnitsMainNode != null)
        {
          foreach (IAdminConsolePlugin plugin in m_OrgUnitsMainNode.SubPlugins)
          {
            SubOrgUnitNode subOrgUnitNode = plugin as SubOrgUnitNode;
            if (subOrgUnitNode != null && subOrgUnitNode.OrgUnitId == orgUnitId)
            {
              orgUnitNode = subOrgUnitNode;
              break;
            }
          }
        }
      }
      return orgUnitNode;
    }

    /// <summary>
    /// A node cached by GetUserDatabaseNode takes priority. Otherwise the UserDbNode of the org
    /// unit's SubOrgUnitNode is used, and that may itself be null.
    /// </summary>
    private MainNode FindUserDatabaseNode(Guid orgUnitId)
    {
      MainNode userDbNode = null;
      if (m_UserDatabaseNodes != null)
      {
        m_UserDatabaseNodes.TryGetValue(orgUnitId, out userDbNode);
      }
      if (userDbNode == null)
      {
        SubOrgUnitNode orgUnitNode = FindOrgUnitNode(orgUnitId);
        if (orgUnitNode != null)
        {
          userDbNode = orgUnitNode.UserDbNode;
        }
      }
      return userDbNode;
    }
  }
}
