/*
 * Lists the roles of one organizational unit in a grid and offers creating, deleting, reporting on
 * and opening those roles. LoadRoles reads the roles and their member lists from the editor and
 * resolves user, license and access-group names through one name cache. It writes one row per role
 * into the grid's DataTable and keeps the roles by id for later lookups. Rows are reloaded on each
 * activation and on the editor's role notifications. The column layout is saved to the user
 * profile on deactivation and restored in OnInitializeData. Deleting passes several checks in turn
 * (a selection, a lockout check, a confirmation, then authorization with a comment) before the
 * editor is asked to delete.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.AdminConsole.UserManager.Report;
using Mivotor.AdminConsole.UserManager.Properties;

#endregion

namespace Mivotor.AdminConsole.UserManager.Roles {
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal partial class RoleListControl : ViewObjectControl {

        /// <summary>
        /// Key under which the grid's column layout is saved to and restored from the user profile.
        /// </summary>
        private const String GRID_LAYOUT_SETTING_NAME = "UserManager/RoleList/GridLayout";

        /// <summary>
        /// DataTable column names. LoadRoles writes rows under these names, and the record lookups
        /// by COL_ID read them back.
        /// </summary>
        private const String COL_ID = "Role_Id";
        private const String COL_NAME = "Role_Name";
        private const String COL_DESCRIPTION = "Role_Description";
        private const String COL_LOGON = "Role_Logon";
        private const String COL_LOGON_AGROUPS = "Role_Logon_AGroups";
        private const String COL_LICENSES = "Role_Licenses";
        private const String COL_PRIVILEGE_COUNT = "Role_Privilege_Count";
        private const String COL_MEMBER_COUNT = "Role_Member_Count";
        private const String COL_MEMBERS = "Role_Members";

        private UserObjectGridControl m_GridControl;

        /// <summary>
        /// Set to the common org unit by the constructor. The setter does not reload rows, so a new
        /// value takes effect on the next LoadRoles.
        /// </summary>
        private Guid m_OrgUnitId;

        // Role_Id -> Role
        private Dictionary<Guid,Role> m_Roles;

        // Role_Id -> Role_Member_List
        private Dictionary<Guid,RoleMemberList> m_Members;

        public RoleListControl() {
            // The grid must exist before columns are added and before its double-click event can
            // be subscribed, hence this order. The designer's images on the two buttons are
            // replaced here.
            this.InitializeComponent();
            this.toolStripButtonCreateRole.Image = UserManagementImages.RoleImage_16x16;
            this.toolStripButtonDeleteRoles.Image = UserManagementImages.DeleteImage_16x16;
            this.m_OrgUnitId = OrgUnit.CommonOrgUnit.Id;
            this.CreateGridControl();
            this.InitGridColumns();
            this.Grid.Grid.TableControlCellDoubleClick +=
                new GridTableControlCellClickEventHandler(Grid_TableControlCellDoubleClick);

        }

        private UserObjectGridControl Grid {
            get {
                return this.m_GridControl;
            }
        }

        public override HelpTopicId HelpTopic {
            get {
                return HelpTopicId.UserMgr_RoleList;
            }
        }

        public Guid OrgUnitId {
            get {
                return this.m_OrgUnitId;
            }
            set {
                this.m_OrgUnitId = value;
            }
        }

        public override Boolean OnDeactivate() {
            // Saving the layout before base deactivation means a later OnInitializeData can
            // restore the user's column widths and order.
            this.Grid.SaveGridLayoutInUserProfile(RoleListControl.GRID_LAYOUT_SETTING_NAME);
            return base.OnDeactivate();
        }

        public override void OnActivate() {
            base.OnActivate();
            this.LoadRoles();
        }

        private void CreateGridControl() {
            this.m_GridControl = new UserObjectGridControl();
            this.m_GridControl.Dock = DockStyle.Fill;
            this.panelGridContainer.Controls.Add(this.m_GridControl);
        }

        private void InitGridColumns() {
            // The Id column is added so each row carries its role Guid, then it is taken out of
            // the displayed columns. The record lookups by COL_ID still read the Guid from the
            // rows.
            GridColumnDescriptor c = this.Grid.AddGuidColumn(RoleListControl.COL_ID, "Id", 200);
            this.Grid.Grid.TableDescriptor.Columns.Remove(c);

            this.Grid.AddSimpleTextColumn(RoleListControl.COL_NAME, Resources.COLUMN_HDR_NAME, 160);
            this.Grid.AddSimpleTextColumn(RoleListControl.COL_DESCRIPTION, Resources.COLUMN_HDR_DESCRIPTION, 225);
            this.Grid.AddSimpleTextColumn(RoleListControl.COL_LOGON, Resources.COLUMN_HDR_LOGON_ROLE, 60);
            this.Grid.AddSimpleTextColumn(RoleListControl.COL_LOGON_AGROUPS, Resources.COLUMN_HDR_LOGON_AGROUPS, 225);
            this.Grid.AddSimpleTextColumn(RoleListControl.COL_LICENSES, Resources.COLUMN_HDR_LICENSES, 225);
            this.Grid.AddSimpleIntegerColumn(RoleListControl.COL_PRIVILEGE_COUNT, Resources.COLUMN_HDR_PRIVILEGE_COUNT, 80);
            this.Grid.AddSimpleIntegerColumn(RoleListControl.COL_MEMBER_COUNT, Resources.COLUMN_HDR_MEMBER_COUNT, 80);
            this.Grid.AddSimpleTextColumn(RoleListControl.COL_MEMBERS, Resources.COLUMN_HDR_MEMBERS, 500);
        }

        public override void OnInitializeData() {
            base.OnInitializeData();
            this.Grid.RestoreGridLayoutFromUserProfile(RoleListControl.GRID_LAYOUT_SETTING_NAME);
        }

        /// <summary>
        /// Maps a flag to the localized Yes or No text shown in the logon column.
        /// </summary>
        private static String YesNo(Boolean b) {
            if (!b) return Resources.No;
            return Resources.Yes;
        }

        private void LoadRoles() {
            IEnumerable<Role> roles = this.Editor.GetRoleListOfOrgUnit(this.m_OrgUnitId);
            DataTable table = this.Grid.GridData;
            // Rows and the role map are reset before the null check, so a null role list leaves an
            // empty grid and makes FindRole return null for every id.
            table.Rows.Clear();
            this.m_Roles = new Dictionary<Guid,Role>();
            if (roles == null) return;

            this.m_Members = new Dictionary<Guid,RoleMemberList>();
            // Member lists for all roles are fetched in one call and indexed by RoleId; a later
            // list with the same id replaces an earlier one.
            IEnumerable<RoleMemberList> memberLists = this.Editor.GetRoleMembers(roles);
            foreach (RoleMemberList memberList in memberLists) {
                this.m_Members[memberList.RoleId] = memberList;
            }

            // One name cache serves every row of this load.
            ObjectNameCache o = new ObjectNameCache(this.m_OrgUnitId);

            foreach (Role role in roles) {

                this.m_Roles[role.Id] = role;

                String memberNames = null;
                Int32 memberCount = 0;
                // A role without a member list gets a member count of 0 and null member names.
                this.m_Members.TryGetValue(role.Id, out RoleMemberList member);
                if (member != null) {
                    memberNames = o.GetUserNames(member.UserIds);
                    memberCount = member.UserIds.Count();
                }

                Int32 privilegeCount = role.Privileges.Count();
                String licenseNames = o.GetLicenseFlagNames(role.LicenseRequest.LicenseIds);

                String accessGroups;
                // Access-group names are shown only for logon roles whose group list is not null.
                // All other roles get the no-value placeholder.
                if (role.IsLogonRole && role.LogonAccessGroups != null) {
                    accessGroups = o.GetAccessGroupNames(role.LogonAccessGroups);
                }
                else {
                    accessGroups = Resources.LIST_CELL_NO_VALUE;
                }

                DataRow tableRow = table.NewRow();

                tableRow[RoleListControl.COL_ID] = role.Id;
                // Text cells pass through the grid helper before being stored, while the Guid, the
                // yes/no text and the counts are stored directly.
                tableRow[RoleListControl.COL_NAME] = this.Grid.FixSyncfusionFilterBug(role.Name);
                tableRow[RoleListControl.COL_DESCRIPTION] = this.Grid.FixSyncfusionFilterBug(role.Description);
                tableRow[RoleListControl.COL_LOGON] = RoleListControl.YesNo(role.IsLogonRole);
                tableRow[RoleListControl.COL_LOGON_AGROUPS] = this.Grid.FixSyncfusionFilterBug(accessGroups);
                tableRow[RoleListControl.COL_LICENSES] = this.Grid.FixSyncfusionFilterBug(licenseNames);
                tableRow[RoleListControl.COL_PRIVILEGE_COUNT] = privilegeCount;
                tableRow[RoleListControl.COL_MEMBER_COUNT] = memberCount;
                tableRow[RoleListControl.COL_MEMBERS] = this.Grid.FixSyncfusionFilterBug(memberNames);
                table.Rows.Add(tableRow);

            }
        }

        /// <summary>
        /// Returns false when the row has no record. Otherwise it reads the hidden Guid and returns
        /// the result of asking the editor UI to select that role.
        /// </summary>
        private Boolean OpenRoleInEditor(Int32 rowIndex) {
            Record r = Grid.GetRecordFromRow(rowIndex);
            if (r == null) return false;
            Guid roleId = (Guid) r[RoleListControl.COL_ID];
            return this.OpenRoleInEditor(roleId);
        }

        private Boolean OpenRoleInEditor(Guid roleId) {
            return this.Editor.UI.SelectRole(roleId);
        }

        /// <summary>
        /// Like the list-updated notification, this reloads every row rather than updating a single
        /// one.
        /// </summary>
        internal void EditorNotify_RoleChanged(Guid roleId) {
            this.LoadRoles();
        }

        internal void EditorNotify_RoleListUpdated() {
            this.LoadRoles();
        }

        /// <summary>
        /// Looks only in the snapshot from the last LoadRoles. It returns null before the first
        /// load and for ids not in that snapshot.
        /// </summary>
        private Role FindRole(Guid roleId) {
            if (this.m_Roles == null) return null;
            this.m_Roles.TryGetValue(roleId, out Role r);
            return r;
        }

        /// <summary>
        /// Asks the editor, not the local snapshot, and falls back to the Guid's string form when
        /// the role is unknown.
        /// </summary>
        private String RoleName(Guid id) {
            Role role = this.Editor.FindRole(id);
            if (role != null) return role.Name;
            return id.ToString();
        }

        private void DeleteSelectedRoles() {

            // Collect roles to be deleted
            List<Record> records = this.Grid.GetSelectedOrCurrentCellRecords();
            // Only selected or current records whose role is still in m_Roles are collected.
            // Records of other roles are dropped without notice.
            List<Guid> roleIds = new List<Guid>();
            foreach (Record record in records) {
                Guid roleId = (Guid) record[RoleListControl.COL_ID];
                Role role = this.FindRole(roleId);
                if (role != null) {
                    roleIds.Add(role.Id);
                }
            }

            // None selected ?
            if (roleIds.Count < 1) {
                // With no role collected, an error box is shown and nothing is deleted.
                MessageBox.Show(
                    Resources.ERR_NO_ROLE_SELECTED,
                    Resources.NAME_APPLICATION,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand
                );
                return;
            }

            // A false result leads to the lockout message, which names the ManageUserDatabase
            // privilege, and nothing is deleted.
            Boolean lockingOut = Helpers.CheckNotLockingOutByDeletingRoles(roleIds);
            if (!lockingOut) {
                String privilege = Chromeleon.Common.UserManagement.Core.Privileges.GetPrivilegeName("ManageUserDatabase");
                MessageBox.Show(
                    this.ParentForm,
                    String.Format(CultureInfo.CurrentCulture, Resources.ERR_LOCKED_OUT_BY_DELETING_ROLES, privilege),
                    Resources.ERR_LOCKOUT_DIALOG_CAPTION
                );
                return;
            }

            // Ask the user for confirmation.
            String msg;
            // A single role is named in the question, and several are counted instead. For
            // example, three selected roles produce the plural text with 3.
            if (roleIds.Count == 1) {
                msg = String.Format(
                    Resources.ASK_DELETE_ROLE_1,
                    RoleName(roleIds[0])
                );
            }
            else {
                msg = String.Format(
                    Resources.ASK_DELETE_ROLES_1,
                    roleIds.Count
                );
            }

            Int32 useCount = this.Editor.CountUsersHavingOneOfRolesAsDefaultLogonRole(roleIds);
            // When users have one of these roles as their default logon role, a line with that
            // count is appended. For example, two such users add a line with 2.
            if (useCount > 0) {
                msg += "\n" +
                    String.Format(CultureInfo.CurrentCulture, Resources.DELETE_ROLES_USED_AS_LOGON_ROLE_1, useCount);
            }

            if (DialogResult.Yes != MessageBox.Show(
                msg,
                Resources.NAME_APPLICATION,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question)
            ) return;

            // Check privileges and ask user for a comment, if required.
            PrivilegedActionResult r = Helpers.AuthorizeAndComment(
                this.OrgUnitId,
                PrivilegedActions.AdminUserDatabaseRoles.Delete,
                null
            );
            // Nothing is deleted unless authorization succeeds. The comment entered there travels
            // to the editor in the context.
            if (!r.IsAuthorized) return;

            // Set authorization data used in the editor.
            UserManagementEditorContext context = new UserManagementEditorContext();
            context.UserComment = r.Comment;

            // The editor deletes the roles with the authorization comment, then the grid selection
            // is cleared.
            this.Editor.DeleteRoles(roleIds, context);
            this.Grid.UnselectAll();

        }

        #region GUI dialogs

        private void toolStripButtonAddRole_Click(object sender, EventArgs e) {
            // The dialog is disposed when it closes; this handler does not reload the rows itself.
            using (NewRoleDialog wizard = new NewRoleDialog()) {
                wizard.OrgUnitId = this.m_OrgUnitId;
                wizard.ShowDialog();
            }
        }

        private void toolStripButtonDeleteRole_Click(object sender, EventArgs e) {
            this.DeleteSelectedRoles();
        }

        private void toolStripButtonHelp_Click(object sender, EventArgs e) {
            this.ShowHelp();
        }

        private void toolStripButtonReport_Click(System.Object sender, System.EventArgs e) {
            UserDatabaseGridReport report = new UserDatabaseGridReport();
            // The report is built from the grid's current contents together with the org unit.
            report.CreateReport(this.Grid.Grid, this.OrgUnitId, Mivotor.DiffModule.UI.Report.ReportType.UserRoleDetails);
        }

        #endregion

        private void Grid_TableControlCellDoubleClick(Object sender, GridTableControlCellClickEventArgs e) {
            // Only left-button double-clicks open the role; other buttons are ignored.
            if (e.Inner.MouseEventArgs.Button == MouseButtons.Left) {
                Int32 rowIndex = e.Inner.RowIndex;
                this.OpenRoleInEditor(rowIndex);
            }
        }

    }

}
