/*
 * Builds a summary report of the user database for one org unit and writes it twice, as XML under
 * the generator's root node and as HTML in its body. Create stores the org unit and asks for a
 * save location, and ReadAllData then loads the policy contexts, the effective policies and every
 * user, role and access group into Guid-keyed dictionaries. After that, each section builder runs
 * once for XML and once for HTML, in the order header, server versions, policies, users, access
 * groups, roles; that call order is the section order in both outputs. Name helpers turn Guids
 * into display names and fall back to the Guid text when nothing is found. Users, roles and access
 * groups are filtered to the current org unit, but member lists are computed over every loaded
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.UserDB;
using Mivotor.AdminConsole.UserManager.UserDBPolicies;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.Report;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.LicenseManagement;

namespace Mivotor.AdminConsole.UserManager.Report
{
	/// <summary>
	/// Generates a user DB summary
	/// </summary>
	internal class UserDatabaseReport
	{
		/// <summary>
		/// The current orgUnit of the user management
		/// </summary>
		private OrgUnit m_OrgUnit;

		/// <summary>
		/// A list all users in the user database
		/// </summary>
		private Dictionary<Guid, FullUserData> m_Users = null;

		/// <summary>
		/// A list all access groups in the user database
		/// </summary>
		private Dictionary<Guid, AccessGroup> m_AccessGroups;

		/// <summary>
		/// A list all roles in the user database
		/// </summary>
		private Dictionary<Guid, Role> m_Roles;

		/// <summary>
		/// User interface used to determine the state of the user DB editor
		/// </summary>
		private UserManagementEditor m_Editor = null;

		/// <summary>
		/// The effective user database policies of the current orgunit
		/// </summary>
		/// <remarks>
		/// This is the effective policies of the orgunit plus the global policies
		/// </remarks>
		private UserDatabasePolicies m_EffectivePoliciesOfOrgUnit = null;

		/// <summary>
		/// Policy context of the current orgunit
		/// </summary>
		private EditUserDBPoliciesContext m_PoliciesContext;

		/// <summary>
		/// List of policy contexts for other orgunits
		/// </summary>
		private List<IEditPoliciesContext> m_OtherOrgunitContext;

		/// <summary>
		/// Gets the user management editor
		/// </summary>
		private UserManagementEditor Editor
		{
			// Fetches the editor service on the first access only and caches it, so every later
			// member works with the same instance.
			get
			{
				if (m_Editor == null)
				{
					m_Editor = AdminConsoleServices.GetService<UserManagementEditor>();
				}
				return m_Editor;
			}
		}

		/// <summary>
		/// Are org units enabled?
		/// </summary>
		private bool OrgUnitsEnabled
		{
			// Read from the editor on every access rather than cached, so it always reflects the
			// editor's current setting.
			get { return Editor.AreOrgUnitsEnabled; }
		}

		/// <summary>
		/// Is LDAP logon enabled?
		/// </summary>
		private bool LdapLogonEnabled
		{
			get
			{
				// The policies are null until ReadAllData has run, and in that case LDAP counts as
				// disabled, so no LDAP node or column is written.
				if (m_EffectivePoliciesOfOrgUnit == null)
				    return false;

				return m_EffectivePoliciesOfOrgUnit.LdapLogonEnabled;
			}
		}

		/// <summary>
		/// Adds additional fields to the header of the html report
		/// </summary>
		/// <param name="html"></param>
		private void AddAdditionalHeaderFields(HtmlNode html)
		{
			// The org unit line is added only when org units are enabled, and m_OrgUnit must
			// already be set by Create.
			if (OrgUnitsEnabled)
			{
				html.AddLabelAndValue(ReportResources.HTML_ORG_UNIT, m_OrgUnit.Name);
			}
		}

		/// <summary>
		/// Adds additional fields to the header of the XML document
		/// </summary>
		/// <param name="headerNode"></param>
		private void AddAdditionalHeaderFields(XmlNode headerNode)
		{
			if (OrgUnitsEnabled)
			{
				// Besides the name, the XML header carries the org unit Id and a yes/no Global
				// attribute taken from IsCommonOrgUnit.
				XmlNode node = ReportHelper.AddNode(headerNode, "OrgUnit", m_OrgUnit.Name);
				ReportHelper.AddAttribute(node, "Id", m_OrgUnit.Id.ToString());
				ReportHelper.AddYesNoAttribute(node, "Global", m_OrgUnit.IsCommonOrgUnit);
			}
		}

		/// <summary>
		/// Determines if the given item is of the current OrgUnit
		/// </summary>
		/// <param name="orgUnitId">Id or OrgUnitId</param>
		/// <returns>True if the item should be added to the report</returns>
		private bool IncludeOrgUnitData(Guid orgUnitId)
		{
			// Requires an exact Guid match, so a report for a specific org unit leaves out items
			// of the common org unit, and a report for the common org unit shows only items of the
			// common org unit.
			return m_OrgUnit.Id == orgUnitId;
		}

		/// <summary>
		/// Gets the name of the Org unit or the identifier of the org unit if not found
		/// </summary>
		private string OrgUnitName(Guid orgUnitId)
		{
			// An unknown id yields the Guid text, and a found org unit with a null name yields an
			// empty string.
			OrgUnit data = Editor.FindOrgUnit(orgUnitId);

			if (data == null)
				return orgUnitId.ToString();

			return data.Name ?? string.Empty;
		}

		/// <summary>
		/// Adds an orgUnit node
		/// </summary>
		private void AddOrgUnitNode(XmlNode node, Guid orgUnitId)
		{
			// When org units are disabled, no OrgUnit child is written, not even an empty one.
			if (OrgUnitsEnabled == false)
				return;

			XmlNode child = ReportHelper.AddNode(node, "OrgUnit", OrgUnitName(orgUnitId));
			ReportHelper.AddAttribute(child, "Id", orgUnitId.ToString());
		}

		/// <summary>
		/// Adds an orgUnit node
		/// </summary>
		private void AddOrgUnitNode(XmlNode node, OrgUnit orgUnit)
		{
			if (OrgUnitsEnabled == false)
				return;

			// A null org unit is skipped silently, so the caller gets no node and no error.
			if (orgUnit == null)
				return;

			XmlNode child = ReportHelper.AddNode(node, "OrgUnit", orgUnit.Name ?? string.Empty);
			ReportHelper.AddAttribute(child, "Id", orgUnit.Id.ToString());
		}

		/// <summary>
		/// Adds the org unit names and ids to the node
		/// </summary>
		/// <param name="node"></param>
		private void AddOrgUnitsTo(XmlNode node)
		{
			// Writes one OrgUnit child for each org unit the editor knows; AddOrgUnitNode
			// suppresses all of them when org units are disabled.
			foreach (OrgUnit orgUnit in Editor.OrgUnits)
			{
				AddOrgUnitNode(node, orgUnit); 
			}
		}

		/// <summary>
		/// Adds all user management server versions to the given node
		/// </summary>
		/// <param name="serverVersionNode">The node in which to add the version data</param>
		private void AddServerVersionTo(XmlNode serverVersionNode)
		{
			UserServerInfo serverInfo = Editor.ServerInfo;
			// Servers form a chain through InnerServerInfo, and Step numbers them from the
			// editor's direct server outward. With two servers chained, the nodes get Step 0 and
			// Step 1, formatted in the invariant culture.
			int step = 0;
			while (serverInfo != null)
			{
				XmlNode node = ReportHelper.AddNode(serverVersionNode, "ServerInfo");
				ReportHelper.AddAttribute(node, "Step", step.ToString(CultureInfo.InvariantCulture));
				ReportHelper.AddNode(node, "ModuleType", VersionInfoControl.GetModuleTypeName(serverInfo.ConfigurationType));
				ReportHelper.AddNode(node, "ModuleVersion", serverInfo.ModuleVersion);
				ReportHelper.AddNode(node, "ComputerName", serverInfo.ComputerName);
				ReportHelper.AddNode(node, "OperatingSystem", serverInfo.OperatingSystem);
				serverInfo = serverInfo.InnerServerInfo;
				step++;
			}
		}

		/// <summary>
		/// Adds the version of all user management servers to the report body
		/// </summary>
		/// <param name="html"></param>
		private void AddServerVersionTo(HtmlNode html)
		{
			// The HTML first lists the console's own application version and then each server in
			// the chain, separated by a new line and without step numbers.
			UserServerInfo serverInfo = Editor.ServerInfo;
			html.AddNode("h2", ReportResources.HTML_VERSION);
			html.AddLabel(ReportResources.HTML_CHROMELEON_USER_MANAGER);
			html.AddLabelAndValue(ReportResources.HTML_VERSION, LogonData.ApplicationVersion);
			while (serverInfo != null)
			{
				html.AddNewLine();
				html.AddLabel(ReportResources.HTML_USER_MANAGEMENT_SERVER);
				html.AddLabelAndValue(ReportResources.HTML_SERVER_TYPE, VersionInfoControl.GetModuleTypeName(serverInfo.ConfigurationType));
				html.AddLabelAndValue(ReportResources.HTML_VERSION, serverInfo.ModuleVersion);
				html.AddLabelAndValue(ReportResources.HTML_COMPUTER_NAME, serverInfo.ComputerName);
				html.AddLabelAndValue(ReportResources.HTML_OPERATING_SYSTEM, serverInfo.OperatingSystem);
				serverInfo = serverInfo.InnerServerInfo;
			}
		}

		/// <summary>
		/// Adds the user database policies
		/// </summary>
		private void AddPoliciesTo(XmlNode node, HtmlNode html)
		{
			// The current org unit's settings for each policy go into both HTML and XML. Other org
			// units' contexts exist only when a common org unit report is made with org units
			// enabled, so in all other cases the inner loop never runs.
			html.AddNode("h2", ReportResources.HTML_USER_DATABASE_POLICIES);

			foreach(PolicyEditorInfo policyInfo in m_PoliciesContext.AllPoliciesInfo)
			{
			    html.AddNode("h3", policyInfo.Name);
				policyInfo.AddToHtmlReport(m_PoliciesContext, html);
				policyInfo.AddToXmlReport(m_PoliciesContext, node);

				if (policyInfo.AllowedForNotCommonOrgUnits && m_OtherOrgunitContext != null)
				{
				    foreach (IEditPoliciesContext orgunitPolicyContext in m_OtherOrgunitContext)
				    {
						// A differing section is written only when both the current context and
						// the other org unit's context report the override flag. These sections
						// are added to the HTML alone; the XML holds only the current context.
						bool include = policyInfo.OrgUnitOverrideFlag(m_PoliciesContext) && policyInfo.OrgUnitOverrideFlag(orgunitPolicyContext);

					    if (include)
					    {
							string orgUnitName = OrgUnitName(orgunitPolicyContext.OrgUnitId);
							string orgHeader = String.Format(CultureInfo.CurrentCulture, PoliciesResources.HTML_DIFFERENT_POLICY_FOR_ORGUNIT, orgUnitName);
					        html.AddNode("h4", orgHeader);
					        policyInfo.AddToHtmlReport(orgunitPolicyContext, html);
					    }
				    }
				}
			}

		}

		/// <summary>
		/// Returns the login name, or the Guid text when the user is not in the editor.
		/// </summary>
		private string UserName(Guid userId)
		{
			UserData data = Editor.FindUser(userId);

			if (data == null)
				return userId.ToString();

			return data.Name;
		}

		/// <summary>
		/// Returns an empty string for an unknown user, unlike UserName, so the XML FullName
		/// attribute ends up blank rather than holding the id.
		/// </summary>
		private string UserFullName(Guid userId)
		{
			UserData data = Editor.FindUser(userId);

			if (data == null)
				return string.Empty;

			return data.FullName;
		}

		/// <summary>
		/// Builds "name (full name)", for example "admin (Administrator)", or just the name when
		/// the full name is empty; an unknown id gives the Guid text.
		/// </summary>
		private string UserCombinedName(Guid userId)
		{
			UserData data = Editor.FindUser(userId);

			if (data == null)
				return userId.ToString();

			string combinedName = data.Name;
			if (!string.IsNullOrEmpty(data.FullName))
				combinedName += " (" + data.FullName + ")";

			return combinedName;
		}

		/// <summary>
		/// Every password field is always written to XML except UseLDAP, which appears only when
		/// LDAP logon is enabled for the effective policies.
		/// </summary>
		private void AddPasswordDataTo(XmlNode node, PasswordData pwd)
		{
			ReportHelper.AddNode(node, "ChangeInterval", pwd.ChangeInterval);
			ReportHelper.AddNode(node, "LastChange", pwd.LastChangeTime);

			ReportHelper.AddYesNoNode(node, "IsLocked", pwd.IsLocked);
			ReportHelper.AddYesNoNode(node, "MustBeChanged", pwd.MustBeChanged);
			ReportHelper.AddYesNoNode(node, "CantBeChanged", pwd.CantBeChanged);

			if (LdapLogonEnabled)
			    ReportHelper.AddYesNoNode(node, "UseLDAP", pwd.UseLDAP);

			ReportHelper.AddNode(node, "FailCounter", pwd.WrongTries);
		}

		private void AddPasswordDataTo(HtmlNode tableRow, PasswordData pwd)
		{
		    // Always adds exactly four cells, matching the four sub-columns under each password
		    // header; if the count changed, the row would shift against the header. The Locked
		    // value is shown in every case.
		    bool useLdap = LdapLogonEnabled && pwd.UseLDAP;

			// Add an empty cell for change interval and must be changed
			if (pwd.CantBeChanged || useLdap)
			{
				// If the password can't be changed or LDAP is used, the change interval and
				// must-be-changed cells stay blank. With LDAP, the can't-be-changed cell is blank
				// too.
				tableRow.AddTableCell();

				// Locked
				tableRow.AddTableCell().AddTextNode_YesNo(pwd.IsLocked);

				// Cant be changed
				if (useLdap)
				    tableRow.AddTableCell();
                else
				    tableRow.AddTableCell().AddTextNode_YesNo(pwd.CantBeChanged);

				// Must be changed
				tableRow.AddTableCell();
			}
			else
			{
				// Change interval
				tableRow.AddTableCell(pwd.ChangeInterval == null ? null : pwd.ChangeInterval.ToString());
				// Locked
				tableRow.AddTableCell().AddTextNode_YesNo(pwd.IsLocked);
				// Cant be changed
				tableRow.AddTableCell().AddTextNode_YesNo(pwd.CantBeChanged);
				// Must be changed
				tableRow.AddTableCell().AddTextNode_YesNo(pwd.MustBeChanged);
			}
		}

		/// <summary>
		/// XML users follow dictionary order, unsorted, whereas the HTML table sorts by name.
		/// </summary>
		private void AddUsersTo(XmlNode node)
		{
			foreach (FullUserData user in m_Users.Values)
			{
				if (IncludeOrgUnitData(user.OrgUnit) == false)
				    continue;

				XmlNode userNode = ReportHelper.AddNode(node, "User");
				ReportHelper.AddNode(userNode, "Id", user.Id.ToString());
				ReportHelper.AddNode(userNode, "Name", user.Name);
				ReportHelper.AddNode(userNode, "FullName", user.FullName);
				ReportHelper.AddNode(userNode, "JobTitle", user.JobTitle);
				ReportHelper.AddNode(userNode, "EmailAddress", user.EmailAddress);

				ReportHelper.AddYesNoNode(userNode, "Interactive", user.IsInteractive);
				ReportHelper.AddYesNoNode(userNode, "Retired", user.IsRetired);
				// An empty default role is written as an empty string in XML, while the HTML shows
				// it through LogonRoleName as the recently-used-role text.
				if (user.DefaultLogonRole != Guid.Empty)
				{
					ReportHelper.AddNode(userNode, "DefaultRole", RoleName(user.DefaultLogonRole));
				}
				else
				{
					ReportHelper.AddNode(userNode, "DefaultRole", string.Empty);
				}

				AddOrgUnitNode(userNode, user.OrgUnit);
				AddPasswordDataTo(ReportHelper.AddNode(userNode, "LogonPassword"), user.LogonPassword);
				AddPasswordDataTo(ReportHelper.AddNode(userNode, "SignaturePassword"), user.SignaturePassword);

				XmlNode accessGroupsNode = ReportHelper.AddNode(userNode, "AccessGroups");
				XmlNode rolesNode = ReportHelper.AddNode(userNode, "Roles");

				// Membership ids are resolved through the loaded dictionaries, and any id missing
				// from them appears as its Guid text.
				foreach (Guid accessGroupId in user.AccessGroups)
				{
					ReportHelper.AddNode(accessGroupsNode, "IsMemberOf", AccessGroupName(accessGroupId));
				}

				foreach (Guid roleId in user.Roles)
				{
					ReportHelper.AddNode(rolesNode, "IsMemberOf", RoleName(roleId));
				}
			}
		}

		private void AddUsersTo(HtmlNode html)
		{
			html.AddNode("h2", ReportResources.HTML_USERS);
			// The header has two rows. The first row's cells are called with arguments 1, 2,
			// except the two password groups, which get passwordSpan (4) and 1. The second row
			// supplies four sub-headers for each of those two groups.
			HtmlNode table = html.AddTable(1);
			HtmlNode row = table.AddTableRow();
			row.AddTableHeaderCell(ReportResources.HTML_NAME, 1, 2);
			row.AddTableHeaderCell(ReportResources.HTML_FULL_NAME, 1, 2);
			row.AddTableHeaderCell(ReportResources.HTML_JOB_TITLE, 1, 2);
			row.AddTableHeaderCell(ReportResources.HTML_USER_STATE, 1, 2);

			// Read once, so the Auth type header and the per-row Auth cell use the same value and
			// the columns stay aligned.
			bool useLdap = LdapLogonEnabled;
			if (useLdap)
			    row.AddTableHeaderCell(ReportResources.HTML_AUTH_TYPE, 1, 2);

			int passwordSpan = 4;
			row.AddTableHeaderCell(ReportResources.HTML_LOGON_PASSWORD, passwordSpan, 1);
			row.AddTableHeaderCell(ReportResources.HTML_SIGNATURE_PASSWORD, passwordSpan, 1);
			row.AddTableHeaderCell(ReportResources.HTML_ACCESS_GROUPS, 1, 2);
			row.AddTableHeaderCell(ReportResources.HTML_ROLES, 1, 2);
			// This condition must match the one at the end of each data row, or the default role
			// column would misalign.
			if (Editor.IsDefaultLogonRoleSupported)
				row.AddTableHeaderCell(ReportResources.HTML_DEFAULT_LOGON_ROLE, 1, 2);
			row = table.AddTableRow();
			for (int i = 0; i < 2; i++)
			{
				row.AddTableHeaderCell(ReportResources.HTML_CHANGE_INTERVAL);
				row.AddTableHeaderCell(ReportResources.HTML_LOCKED);
				row.AddTableHeaderCell(ReportResources.HTML_CANT_BE_CHANGED);
				row.AddTableHeaderCell(ReportResources.HTML_MUST_BE_CHANGED);
			}

			// Keeps only users of the current org unit and wraps each one with its name as the
			// item text, which Sort then orders by.
			ReportTextItemList<FullUserData> users = new ReportTextItemList<FullUserData>(m_Users.Values.Cast<FullUserData>().Where(user => IncludeOrgUnitData(user.OrgUnit)).Select(user => new ReportTextItem<FullUserData>(user.Name, user)));
			users.Sort();

			foreach (ReportTextItem<FullUserData> item in users)
			{
				FullUserData user = item.Value;
				row = table.AddTableRow();
				row.AddTableCell(user.Name);
				row.AddTableCell(user.FullName);
				row.AddTableCell(user.JobTitle);
				row.AddTableCell(user.UserStateDisplayText);

				if (useLdap)
				{
				    // The authentication type shown comes from the logon password's UseLDAP flag
				    // only, not from the signature password.
				    row.AddTableCell().AddTextNode(user.LogonPassword.UseLDAP ? ReportResources.HTML_AUTH_LDAP : ReportResources.HTML_AUTH_CM);
				}

				AddPasswordDataTo(row, user.LogonPassword);
				AddPasswordDataTo(row, user.SignaturePassword);

				HtmlNode accessGroupNode = row.AddTableCell().AddNode("ul");
				HtmlNode roleNode = row.AddTableCell().AddNode("ul");

				foreach (Guid accessGroupId in user.AccessGroups)
				{
					accessGroupNode.AddNode("li", AccessGroupName(accessGroupId));
				}

				foreach (Guid roleId in user.Roles)
				{
					roleNode.AddNode("li", RoleName(roleId));
				}

				// Uses the same check as the header, so the cell appears exactly when the column
				// exists.
				if (Editor.IsDefaultLogonRoleSupported)
				{
					row.AddTableCell(LogonRoleName(user.DefaultLogonRole));
				}
			}
		}

		/// <summary>
		/// Looks the role up in the loaded dictionary and gives the Guid text when it is not found.
		/// </summary>
		private string RoleName(Guid roleId)
		{
			Role role;
			if (m_Roles.TryGetValue(roleId, out role) == false)
				return roleId.ToString();

			return role.Name;
		}
		/// <summary>
		/// Guid.Empty means the user has no fixed default role and is shown as
		/// UserData.RecentlyUsedLogonRoleName; any other id goes through RoleName.
		/// </summary>
		private string LogonRoleName(Guid roleId)
		{
			if (roleId == Guid.Empty)
				return UserData.RecentlyUsedLogonRoleName;
			else
				return RoleName(roleId);
		}

		/// <summary>
		/// Scans all loaded users regardless of org unit. The query is lazy, so it is evaluated
		/// again each time it is enumerated.
		/// </summary>
		private IEnumerable<Guid> RoleMembers(Guid roleId)
		{
			return m_Users.Values.Cast<FullUserData>().Where(user => user.IsRoleMember(roleId)).Select(user => user.Id);
		}

		private void AddRolePrivilegesTo(XmlNode node, Role role)
		{
			// Categories are visited in Privileges.AllCategories order, and a category in which
			// the role holds no privilege is left out completely.
			foreach (string category in Privileges.AllCategories)
			{
				List<string> privileges = new List<string>();
				foreach (string privilege in Privileges.GetCategoryPrivileges(category))
				{
					if (role.HasPrivilege(privilege))
					{
						privileges.Add(privilege);
					}
				}

				if (privileges.Count <= 0)
					continue;

				//Prepare xml
				XmlNode categoryNode = ReportHelper.AddNode(node, "Category");
				ReportHelper.AddAttribute(categoryNode, "Id", category);
				ReportHelper.AddAttribute(categoryNode, "Name", Privileges.GetCategoryName(category));
				foreach (string privilege in privileges)
				{
					string privilegeName = Privileges.GetPrivilegeName(privilege);
					XmlNode privilegeNode = ReportHelper.AddNode(categoryNode, "Privilege", privilegeName);
					ReportHelper.AddAttribute(privilegeNode, "id", privilege);
				}
			}
		}

		private void AddRolePrivilegesTo(HtmlNode html, Role role)
		{
			// The outer list is created only when the first non-empty category is found, so a role
			// without privileges leaves an empty cell instead of an empty list.
			HtmlNode ulCategories = null;
			foreach (string category in Privileges.AllCategories)
			{
				List<string> privileges = new List<string>();
				foreach (string privilege in Privileges.GetCategoryPrivileges(category))
				{
					if (role.HasPrivilege(privilege))
					{
						privileges.Add(privilege);
					}
				}

				if (privileges.Count <= 0)
					continue;

				if(ulCategories == null)
					ulCategories = html.AddNode("ul");

				//Prepare html
				HtmlNode categoryNode = ulCategories.AddNode("li", Privileges.GetCategoryName(category));
				HtmlNode ulPrivileges = categoryNode.AddNode("ul");
				foreach (string privilege in privileges)
				{
					string privilegeName = Privileges.GetPrivilegeName(privilege);
					ulPrivileges.AddNode("li", privilegeName);
				}
			}
		}

		private void AddRoleLicensesTo(XmlNode node, Role role)
		{
			// Writes one License node for each requested license, with the display name as text
			// and the license id as the id attribute.
			foreach (var license in role.LicenseRequest.Licenses)
			{
				var licenseName = LicenseFeatures.GetDisplayName(license.LicenseId);
				XmlNode licenseNode = ReportHelper.AddNode(node, "License", licenseName);
				ReportHelper.AddAttribute(licenseNode, "id", license.LicenseId);
			}
		}

		private void AddRoleLicensesTo(HtmlNode html, Role role)
		{
            LicenseFlagAssignments lfa = role.LicenseRequest;
            // With no license ids requested, nothing is added and the table cell stays empty.
            if (lfa.LicenseIdCount < 1)
            {
                return;
            }
		    HtmlNode ulLicenses = html.AddNode("ul");
			foreach (var license in role.LicenseRequest.Licenses)
			{
				ulLicenses.AddNode("li", LicenseFeatures.GetDisplayName(license.LicenseId));
			}
		}

		private void AddRoleLogonGroupsTo(XmlNode node, Role role)
		{
			// LogonRole is always written. The rest appears only for logon roles, where a null
			// LogonAccessGroups means no special groups and any non-null list, even an empty one,
			// gives yes.
			ReportHelper.AddYesNoNode(node, "LogonRole", role.IsLogonRole);

			if (role.IsLogonRole == false)
				return;

			ReportHelper.AddYesNoNode(node, "UseSpecialAccessGroups", role.LogonAccessGroups != null);

			if (role.LogonAccessGroups == null)
				return;

			//Prepare xml
			XmlNode specialLogonGroups = ReportHelper.AddNode(node, "UseSpecialAccessGroups");
			foreach (Guid specialLogonGroupId in role.LogonAccessGroups)
			{
				string specialLogonGroupName = AccessGroupName(specialLogonGroupId);
				XmlNode specialLogonGroup = ReportHelper.AddNode(specialLogonGroups, "AccessGroup", specialLogonGroupName);
				ReportHelper.AddAttribute(specialLogonGroup, "id", specialLogonGroupId.ToString());
			}
		}
			
		private void AddRoleLogonGroupsTo(HtmlNode html, Role role)
		{
			// Mirrors the XML logic, but an empty, non-null list is shown as a single "none" item
			// instead of nothing.
			html.AddLabelAndValue_YesNo(ReportResources.HTML_LOGON_ROLE, role.IsLogonRole);

			if (role.IsLogonRole == false)
				return;

			html.AddLabelAndValue_YesNo(ReportResources.HTML_USE_LOGON_ACCESS_GROUPS, role.LogonAccessGroups != null);

			if (role.LogonAccessGroups == null)
				return;

			//Prepare html
			html.AddLabel(ReportResources.HTML_ACCESS_GROUPS);
			HtmlNode specialLogonGroups = html.AddNode("ul");
			//check for and print no entries in list 
			if (!role.LogonAccessGroups.Any())
			{
				specialLogonGroups.AddNode("li", ReportResources.HTML_NONE_DOT);
				return;
			}
			else
			{
				//print entries
				foreach (Guid specialLogonGroupId in role.LogonAccessGroups)
				{
					specialLogonGroups.AddNode("li", AccessGroupName(specialLogonGroupId));
				}
			}
		}

		private void AddRoleMembersTo(XmlNode node, Role role)
		{
			//Prepare xml
			foreach (Guid userId in RoleMembers(role.Id))
			{
				XmlNode memberNode = ReportHelper.AddNode(node, "User", UserName(userId));
				ReportHelper.AddAttribute(memberNode, "Id", userId.ToString());
				ReportHelper.AddAttribute(memberNode, "FullName", UserFullName(userId));
			}
		}

		private void AddRoleMembersTo(HtmlNode html, Role role)
		{
		    // The lazy query runs twice, once for Any and once for the loop; a role without
		    // members leaves the cell empty.
		    var users = RoleMembers(role.Id);

		    if (!users.Any())
		        return;

			HtmlNode memberList = html.AddNode("ul");
		    foreach (var userId in users)
		    {
				memberList.AddNode("li", UserCombinedName(userId));
		    }
		}

		private void AddRolesTo(HtmlNode html)
		{
			html.AddNode("h2", ReportResources.HTML_ROLES);
			// The six header cells must stay in the same order as the six cells each role row adds
			// below.
			HtmlNode table = html.AddTable(1);
			HtmlNode row = table.AddTableRow();
			row.AddTableHeaderCell(ReportResources.HTML_NAME);
			row.AddTableHeaderCell(ReportResources.HTML_DESCRIPTION);
			row.AddTableHeaderCell(ReportResources.HTML_PRIVILEGES);
			row.AddTableHeaderCell(ReportResources.HTML_LOGON);
			row.AddTableHeaderCell(ReportResources.HTML_LICENSES);
			row.AddTableHeaderCell(ReportResources.HTML_MEMBERS);

			// Keeps only roles of the current org unit and sorts them by name; the helpers below
			// may leave their cells empty.
			ReportTextItemList<Role> roles = new ReportTextItemList<Role>(m_Roles.Values.Cast<Role>().Where(role => IncludeOrgUnitData(role.OrgUnit)).Select(role => new ReportTextItem<Role>(role.Name, role)));
			roles.Sort();

			foreach (ReportTextItem<Role> item in roles)
			{
				Role role = item.Value;
				//Prepare html
				row = table.AddTableRow();
				row.AddTableCell(role.Name);
				row.AddTableCell(role.Description);
				AddRolePrivilegesTo(row.AddTableCell(), role);
				AddRoleLogonGroupsTo(row.AddTableCell(), role);
				AddRoleLicensesTo(row.AddTableCell(), role);
				AddRoleMembersTo(row.AddTableCell(), role);
			}
		}

		/// <summary>
		/// XML roles are unsorted, and their child order (Logon, LicenseRequest, Privileges,
		/// Members) differs from the HTML column order.
		/// </summary>
		private void AddRolesTo(XmlNode node)
		{
			foreach (Role role in m_Roles.Values)
			{
				if (IncludeOrgUnitData(role.OrgUnit) == false)
				    continue;

				XmlNode roleNode = ReportHelper.AddNode(node, "Role");
				ReportHelper.AddNode(roleNode, "Id", role.Id);
				ReportHelper.AddNode(roleNode, "Name", role.Name);
				ReportHelper.AddNode(roleNode, "Description", role.Description);
				AddOrgUnitNode(roleNode, role.OrgUnit);
				AddRoleLogonGroupsTo(ReportHelper.AddNode(roleNode, "Logon"), role);
				AddRoleLicensesTo(ReportHelper.AddNode(roleNode, "LicenseRequest"), role);
				AddRolePrivilegesTo(ReportHelper.AddNode(roleNode, "Privileges"), role);
				AddRoleMembersTo(ReportHelper.AddNode(roleNode, "Members"), role);
			}
		}

		/// <summary>
		/// Looks the group up in the loaded dictionary and gives the Guid text when it is not
		/// found.
		/// </summary>
		private string AccessGroupName(Guid groupId)
		{
			AccessGroup group;
			if (m_AccessGroups.TryGetValue(groupId, out group) == false)
				return groupId.ToString();

			return group.Name;
		}
		/// <summary>
		/// Like RoleMembers, this scans all loaded users without an org unit filter and is
		/// evaluated lazily on each enumeration.
		/// </summary>
		private IEnumerable<Guid> AccessGroupMembers(Guid groupId)
		{
			return m_Users.Values.Cast<FullUserData>().Where(user => user.IsAccessGroupMember(groupId)).Select(user => user.Id);
		}

		private void AddAccessGroupMembersTo(HtmlNode html, AccessGroup group)
		{
		    // An access group without members adds no list, so its cell stays empty.
		    var users = AccessGroupMembers(group.Id);
		    if (!users.Any())
		        return;

			HtmlNode memberList = html.AddNode("ul");
		    foreach(var userId in users)
		    {
				memberList.AddNode("li", UserCombinedName(userId));
		    }
		}

		private void AddAccessGroupMembersTo(XmlNode node, AccessGroup group)
		{
		    // Each member is written with the login name as text and the Id and FullName
		    // attributes.
		    foreach (var userId in AccessGroupMembers(group.Id))
			{
				XmlNode memberNode = ReportHelper.AddNode(node, "User", UserName(userId));
				ReportHelper.AddAttribute(memberNode, "Id", userId.ToString());
				ReportHelper.AddAttribute(memberNode, "FullName", UserFullName(userId));
			}
		}

		private void AddAccessGroupsTo(XmlNode node)
		{
		    // Groups of other org units are skipped, and the rest follow dictionary order.
		    foreach (var accessGroup in m_AccessGroups.Values)
		    {
				if (IncludeOrgUnitData(accessGroup.OrgUnit) == false)
					continue;

				XmlNode groupNode = ReportHelper.AddNode(node, "AccessGroup");
				ReportHelper.AddNode(groupNode, "Id", accessGroup.Id);
				ReportHelper.AddNode(groupNode, "Name", accessGroup.Name);
				ReportHelper.AddNode(groupNode, "Description", accessGroup.Description);
				AddOrgUnitNode(groupNode, accessGroup.OrgUnit);
				AddAccessGroupMembersTo(ReportHelper.AddNode(groupNode, "Members"), accessGroup);
			}
		}

		private void AddAccessGroupsTo(HtmlNode html)
		{
			html.AddNode("h2", ReportResources.HTML_ACCESS_GROUPS);
			HtmlNode table = html.AddTable(1);
			HtmlNode row = table.AddTableRow();
			row.AddTableHeaderCell(ReportResources.HTML_NAME);
			row.AddTableHeaderCell(ReportResources.HTML_DESCRIPTION);
			row.AddTableHeaderCell(ReportResources.HTML_MEMBERS);

			// Keeps only groups of the current org unit, wrapped with their names so Sort orders
			// the rows by name.
			ReportTextItemList<AccessGroup> groups = new ReportTextItemList<AccessGroup>(m_AccessGroups.Values.Cast<AccessGroup>().Where(ag => IncludeOrgUnitData(ag.OrgUnit)).Select(ag => new ReportTextItem<AccessGroup>(ag.Name, ag)));
			groups.Sort();

			foreach (ReportTextItem<AccessGroup> item in groups)
			{
				AccessGroup group = item.Value;

				row = table.AddTableRow();
				row.AddTableCell(group.Name);
				row.AddTableCell(group.Description);
				AddAccessGroupMembersTo(row.AddTableCell(), group);
			}
		}

		private void ReadAllData()
		{
			// The context of the current org unit is always built. Contexts for every non-common
			// org unit are added only for a common org unit report with org units enabled, and
			// AddPoliciesTo uses them for its per-org-unit sections.
			m_PoliciesContext = new EditUserDBPoliciesContext(m_OrgUnit.Id);
			if (m_PoliciesContext.OrgUnitsEnabled && m_PoliciesContext.OrgUnitId == OrgUnit.CommonOrgUnit.Id)
			{
				m_OtherOrgunitContext = new List<IEditPoliciesContext>();
				UserManagementEditor editor = AdminConsoleServices.GetService<UserManagementEditor>();

				foreach (OrgUnit orgUnit in editor.OrgUnits)
				{
					if (orgUnit.IsCommonOrgUnit)
					    continue;

					m_OtherOrgunitContext.Add(new EditUserDBPoliciesContext(orgUnit.Id));
				}
			}

		    // The common org unit uses its own policies directly, while a specific org unit merges
		    // the common policies with its own; the result drives LdapLogonEnabled and so the LDAP
		    // columns.
		    if (m_OrgUnit.IsCommonOrgUnit)
		    {
		        m_EffectivePoliciesOfOrgUnit = Editor.UserDatabasePoliciesOfCommonOrgUnit;
		    }
		    else
		    {
		        // Specific orgunit - policies of common orgunit will be taken over
		        m_EffectivePoliciesOfOrgUnit = new UserDatabasePolicies(Editor.UserDatabasePoliciesOfCommonOrgUnit, Editor.GetUserDatabasePolicies(m_OrgUnit.Id));
		    }

		    List<FullUserData> usersData = new List<FullUserData>();
			List<AccessGroup> accessGroups = new List<AccessGroup>();
			List<Role> roles = new List<Role>();
			// The editor fills all three lists in one call before they are indexed by id.
			Editor.GetAllUsersRolesAndAccessGroups(usersData, accessGroups, roles);

			//Fill dictionary of all users with found users
			m_Users = new Dictionary<Guid, FullUserData>();
			foreach (FullUserData userData in usersData)
			{
				// Indexer assignment is used, so a duplicate id keeps the last entry instead of
				// throwing, as Add would.
				m_Users[userData.Id] = userData;
			}

			//Fill Role dictionary...
			m_Roles = new Dictionary<Guid, Role>();
			foreach (Role role in roles)
			{
				m_Roles[role.Id] = role;
			}

			//Fill AccessGroup dictionary with foundaccess groups
			m_AccessGroups = new Dictionary<Guid, AccessGroup>();
			foreach (AccessGroup accessGroup in accessGroups )
			{
				m_AccessGroups[accessGroup.Id] = accessGroup;
			}

		}

		/// <summary>
		/// Create a new UserDatabase report
		/// </summary>
		public void Create(Guid orgUnitId)
		{
			// An unknown id throws ArgumentException here, outside the try block of the other
			// overload, so that error reaches the caller instead of the error handler.
			OrgUnit orgUnit = Editor.FindOrgUnit(orgUnitId);
			if (orgUnit == null)
			{
				string message = "Invalid OrgUnit id " + orgUnitId;
				throw new ArgumentException(message);
			}

			Create(orgUnit);
		}

		/// <summary>
		/// Create a new UserDatabase report
		/// </summary>
		public void Create(OrgUnit orgUnit)
		{
			// Every failure inside, the null argument included, goes to
			// ChromeleonExceptionHandler.ReportError and is not rethrown to the caller.
			try
			{
				if (orgUnit == null)
				{
					throw new ArgumentNullException("orgUnit");
				}

				m_OrgUnit = orgUnit;

				ReportGenerator reportGenerator = new ReportGenerator("UserDatabase", ReportResources.REPORT_NAME_USER_DB, ReportResources.REPORT_FILE_NAME_USER_DB);
				LocationDialog locationDialog = new LocationDialog(reportGenerator);
				// If the location dialog is cancelled, the method returns before any settings are
				// saved or data is read, and no file is written.
				if (!locationDialog.BrowseForLocation())
				    return;

                reportGenerator.SaveSettings();

                // The report is prepared before its nodes are used, and ReadAllData must finish
                // before any section builder runs, because they all read the dictionaries, the
                // policy contexts and the effective policies.
                reportGenerator.PrepareReport();

                ReadAllData();

                // Header section
                AddAdditionalHeaderFields(reportGenerator.ReportInfoNode);
                AddAdditionalHeaderFields(reportGenerator.BodyNode);

                // Server name and version
                XmlNode serverVersionNode = ReportHelper.AddNode(reportGenerator.RootNode, "ServerVersion");
                AddServerVersionTo(serverVersionNode);
                AddServerVersionTo(reportGenerator.BodyNode);

				// User database policies
				XmlNode policiesNode = ReportHelper.AddNode(reportGenerator.RootNode, "Policies");
				AddPoliciesTo(policiesNode, reportGenerator.BodyNode);

				// Users
                XmlNode usersNode = ReportHelper.AddNode(reportGenerator.RootNode, "Users");
                AddUsersTo(usersNode);
                AddUsersTo(reportGenerator.BodyNode);

				// Access Groups
				XmlNode accessGroupsNode = ReportHelper.AddNode(reportGenerator.RootNode, "AccessGroups");
				AddAccessGroupsTo(accessGroupsNode);
				AddAccessGroupsTo(reportGenerator.BodyNode);

				// Roles
				XmlNode rolesNode = ReportHelper.AddNode(reportGenerator.RootNode, "Roles");
				AddRolesTo(rolesNode);
				AddRolesTo(reportGenerator.BodyNode);

				// The report is written out only after all sections are filled, and only then is
				// it opened.
				reportGenerator.Write();

                reportGenerator.OpenReport();
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}
	}
}
