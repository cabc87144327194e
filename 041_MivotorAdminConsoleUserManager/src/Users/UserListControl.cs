/*
 * Shows the users of one organizational unit in a grid and lets an administrator create, open,
 * delete, retire and reactivate them. On activation the cached database policies are dropped, the
 * editor's full user list for the unit is loaded into the grid's data table and into a dictionary
 * keyed by user id, and the saved grid layout is restored. Toolbar actions read the selected rows'
 * hidden id column, look each id up in that dictionary, and then pass the users through
 * protected-account checks, a lockout check, a confirmation question and an authorization prompt
 * before calling the editor. While a retire or reactivate call runs, the suspension flag makes the
 * editor's change notifications return early, and the list is then refilled once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Report;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.AdminConsole.UserManager.Users
{
    #region UserDatabaseListControl

    /// <summary>
    /// The unit id must be set, either through the constructor overload or the OrgUnitId property,
    /// before activation, because every load and every authorization uses it.
    /// </summary>
    internal class UserListControl : ViewObjectControl
    {
        /// <summary>
        /// Key under which the column layout is saved in the user profile on deactivation and read
        /// back on activation.
        /// </summary>
        private const string GRID_LAYOUT_SETTING_NAME = "UserManager/UserList/GridLayout";
        #region Column names of user grid control
        /// <summary>
        /// These names are the DataTable column keys that FillUserList writes and the toolbar
        /// actions read, so each must match the name given to the grid in InitGridColumns.
        /// </summary>
        private const string COL_ID = "User_Id";
        private const string COL_NAME = "User_Name";
        private const string COL_FULL_NAME = "User_Full_Name";
        private const string COL_JOB_TITLE = "User_Job_Title";
        private const string COL_EMAIL_ADDRESS = "User_Email_Address";
        private const string COL_STATE = "User_State";
        private const string COL_AUTHENTICATION_TYPE = "User_Authentication_Type";
        private const string COL_LOGON_LOCKED = "User_Logon_Locked";
        private const string COL_LOGON_AUTHENTICATION_TYPE = "User_Logon_Authentication_Type";
        private const string COL_LOGON_EXPIRES = "User_Logon_Expires";
        private const string COL_LOGON_PASSWORD_CANNOT_CHANGE = "User_Cannot_Change_Logon_Password";
        private const string COL_LOGON_PASSWORD_MUST_CHANGE = "User_Must_Change_Logon_Password";
        private const string COL_SIGNATURE_LOCKED = "User_Signature_Locked";
        private const string COL_SIGNATURE_AUTHENTICATION_TYPE = "User_Signature_Authentication_Type";
        private const string COL_SIGNATURE_EXPIRES = "User_Signature_Expires";
        private const string COL_SIGNATURE_PASSWORD_CANNOT_CHANGE = "User_Cannot_Change_Signature_Password";
        private const string COL_SIGNATURE_PASSWORD_MUST_CHANGE = "User_Must_Change_Signature_Password";
        private const string COL_ACCESS_GROUPS = "User_Access_Groups";
        private const string COL_ROLES = "User_Roles";
        private const string COL_DEFAULT_LOGON_ROLE = "User_Default_Logon_Role";
        #endregion

        // The control that displays the user database in a grid.
        private UserObjectGridControl m_GridControl;
        // OrgUnit for which the user list is displayed.
        // Guid.Empty is not allowed. This would mean all org units see each other's users!
        private Guid m_OrgUnitId;

        // Copy of List of Users of the current org unit (also referenced in the grid control)
        private Dictionary<Guid, FullUserData> m_Users;

        /// <summary>
        /// Effective user database policies.
        /// </summary>
        private UserDatabasePolicies m_EffectivePolicies;

        // Guards calls from within the editor (let the user list and user views update themselves):
        private bool m_UpdateSuspended; // thread safety not guaranteed

        #region Designer created stuff
        
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonCreateUser;
        private System.Windows.Forms.ToolStripButton toolStripButtonDeleteUsers;
        private System.Windows.Forms.ToolStripButton toolStripButtonReport;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;
        private System.Windows.Forms.Panel panelGridContainer;
        private System.Windows.Forms.ToolStripButton toolStripButtonRetireUsers;
        private System.Windows.Forms.ToolStripButton toolStripButtonReactivateUsers;
        
        #endregion

        public UserListControl()
        {
            // Must run first: CreateGridControl adds the grid to panelGridContainer, which the
            // designer code creates.
            InitializeComponent();

            // Icon for user creation
            toolStripButtonCreateUser.Image = UserManagementImages.UserImage_16x16;
            // Replaces the image that the designer code assigned to this button.
            toolStripButtonDeleteUsers.Image = UserManagementImages.DeleteImage_16x16;

            // Default unit, so that the field never holds Guid.Empty; the overload below
            // overwrites it.
            m_OrgUnitId = OrgUnit.CommonOrgUnit.Id;   // "valid at any time"

            // The columns can only be defined once the grid exists, so these two calls keep this
            // order.
            CreateGridControl();
            InitGridColumns();

            // Double-clicking a row opens that user in the editor.
            Grid.Grid.TableControlCellDoubleClick 
                += Grid_TableControlCellDoubleClick;
        }

        public UserListControl(Guid orgUnitId)
            : this()
        {
            // Sets the field directly instead of using the property; the policy cache is still
            // null at this point, so nothing needs clearing.
            m_OrgUnitId = orgUnitId;
        }

        public Guid OrgUnitId
        {
            get { return m_OrgUnitId; }
            set
            {
                // Clearing the cached policies makes the next EffectivePolicies read fetch the new
                // unit's policies instead of the old one's.
                m_OrgUnitId = value;
                m_EffectivePolicies = null;
            }
        }

        #region Overridden API

        public override HelpTopicId HelpTopic
        {
            get { return HelpTopicId.UserMgr_UserList; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Syncfusion data grid for user management.
        /// </summary>
        private UserObjectGridControl Grid
        {
            get { return m_GridControl; }
        }

        /// <summary>
        /// User database policies cached for performance.
        /// </summary>
        public UserDatabasePolicies EffectivePolicies
        {
            get
            {
                // Fetched lazily and kept until OrgUnitId changes or ClearCachedData runs, so the
                // many per-row reads in FillUserList and FillPasswordFields cost one editor call.
                if (m_EffectivePolicies == null)
                {
                    // In the designer no editor is available, so a default policies object is used
                    // instead.
                    if (DesignMode)
                    {
                        // dummy user database policies that appear robust on GUI not on server.
                        m_EffectivePolicies = new UserDatabasePolicies();
                    }
                    else
                    {
                        m_EffectivePolicies = Editor.GetActiveUserDatabasePolicies(m_OrgUnitId);
                    }
                }
                return m_EffectivePolicies;
            }
        }

        /// <summary>
        /// Called on every activation, so changes to the LDAP policy made elsewhere appear the next
        /// time the list is shown.
        /// </summary>
        private void ClearCachedData()
        {
            m_EffectivePolicies = null;
        }

        #endregion
        #region private routines

        /// <summary>
        /// Create a user database grid control.
        /// </summary>
        private void CreateGridControl()
        {
            // Filling the panel lets the grid take all space left by the toolbar.
            m_GridControl = new UserObjectGridControl();
            m_GridControl.Dock = DockStyle.Fill;
            panelGridContainer.Controls.Add(m_GridControl);
        }

        /// <summary>
        /// Initialize the columns of the user database grid.
        /// </summary>
        private void InitGridColumns()
        {
            // The id column is added and then removed from the table descriptor, so it is not
            // displayed; rows still store the id under COL_ID, and every toolbar action and the
            // double-click handler cast that value to Guid.
            GridColumnDescriptor idColumn = Grid.AddGuidColumn(COL_ID, "Id", 200);
            Grid.Grid.TableDescriptor.Columns.Remove(idColumn);
            // The widths given here are initial values; a layout restored in OnActivate can
            // override them.
            Grid.AddSimpleTextColumn(COL_NAME, Resources.COLUMN_HDR_NAME, 160);
            Grid.AddSimpleTextColumn(COL_FULL_NAME, Resources.COLUMN_HDR_FULL_NAME, 225);
            Grid.AddSimpleTextColumn(COL_JOB_TITLE, Resources.COLUMN_HDR_JOB_TITLE, 225);
            Grid.AddSimpleTextColumn(COL_EMAIL_ADDRESS, Resources.COLUMN_HDR_EMAIL_ADDRESS, 225);
            Grid.AddSimpleTextColumn(COL_STATE, Resources.COLUMN_HDR_STATE, 90);
            Grid.AddSimpleTextColumn(COL_AUTHENTICATION_TYPE, Resources.COLUMN_HDR_AUTH_TYPE, 100);
            Grid.AddSimpleTextColumn(COL_LOGON_LOCKED, Resources.COLUMN_HDR_LOGON_LOCKED, 60);
            Grid.AddSimpleTextColumn(COL_LOGON_EXPIRES, Resources.COLUMN_HDR_LOGON_EXPIRES, 100);
            Grid.AddSimpleTextColumn(COL_LOGON_PASSWORD_CANNOT_CHANGE, Resources.COLUMN_HDR_LOGON_CANNOT_CHANGE_PWD, 60);
            Grid.AddSimpleTextColumn(COL_LOGON_PASSWORD_MUST_CHANGE, Resources.COLUMN_HDR_LOGON_MUST_CHANGE_PWD, 60);
            Grid.AddSimpleTextColumn(COL_SIGNATURE_LOCKED, Resources.COLUMN_HDR_SIGNATURE_LOCKED, 60);
            Grid.AddSimpleTextColumn(COL_SIGNATURE_EXPIRES, Resources.COLUMN_HDR_SIGNATURE_EXPIRES, 100);
            Grid.AddSimpleTextColumn(COL_SIGNATURE_PASSWORD_CANNOT_CHANGE, Resources.COLUMN_HDR_SIGNATURE_CANNOT_CHANGE_PWD, 60);
            Grid.AddSimpleTextColumn(COL_SIGNATURE_PASSWORD_MUST_CHANGE, Resources.COLUMN_HDR_SIGNATURE_MUST_CHANGE_PWD, 60);
            Grid.AddSimpleTextColumn(COL_ACCESS_GROUPS, Resources.COLUMN_HDR_ACCESS_GROUPS, 180);
            Grid.AddSimpleTextColumn(COL_ROLES, Resources.COLUMN_HDR_ROLES, 180);
            Grid.AddSimpleTextColumn(COL_DEFAULT_LOGON_ROLE, Resources.COLUMN_HDR_DEFAULT_LOGON_ROLE, 140);
        }

        public override void OnActivate()
        {
            // The policy cache is cleared before filling, so the LDAP columns reflect the current
            // policies; the layout is restored after the rows exist.
            base.OnActivate();
            ClearCachedData();
            FillUserList();

            //reload grid control settings from user profile
            Grid.RestoreGridLayoutFromUserProfile(GRID_LAYOUT_SETTING_NAME);
        }

        public override bool OnDeactivate()
        {
            // Saves the layout before the base class runs its own deactivation and decides the
            // result.
            Grid.SaveGridLayoutInUserProfile(GRID_LAYOUT_SETTING_NAME);
            return base.OnDeactivate();
        }
        /// <summary>
        /// Get the object that is assigned to a row.
        /// </summary>
        /// <param name="userId">The user id</param>
        /// <returns>Returns the object that is assigned to the row. This must be
        /// of type UserData. </returns>
        private FullUserData FindUser(Guid userId)
        {
            // Before the first fill there is no dictionary; an id that is missing from it also
            // gives null, and the callers skip such rows.
            if (m_Users == null)
            {
                return null;
            }
            FullUserData user;
            m_Users.TryGetValue(userId, out user);
            return user;
        }

        #endregion
        #region public overriden routines

        /// <summary>
        /// OnActivate host calls this rather than OnActivate which is only called
        /// if activated as a tab page. fill in your data.
        /// </summary>
        public override void OnInitializeData()
        {
            // This method is referred by inherited classes and it needs to be overriden
            base.OnInitializeData();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Fills the user list.
        /// </summary>
        private void FillUserList()
        {
            // Loads the current unit's users from the editor; the overload below rebuilds both the
            // grid rows and the id dictionary.
            var list = Editor.GetFullUserDataListOfOrgUnit(m_OrgUnitId);
            FillUserList(list);
        }

        /// <summary>
        /// Turns a flag into the localized yes or no text shown in the grid cells.
        /// </summary>
        private static string YesNo(bool b)
        {
            return b ? Resources.Yes : Resources.No;
        }
        /// <summary>
        /// Fills one of the two column groups, logon or signature: the flag picks both the password
        /// data and the four matching column names, so one method serves both groups.
        /// </summary>
        private void FillPasswordFields(UserData user, bool signature, DataRow row)
        {
            var pwt = signature ? user.SignaturePassword : user.LogonPassword;

            var colLocked =
                signature ? COL_SIGNATURE_LOCKED : COL_LOGON_LOCKED;
            var colExpires =
                signature ? COL_SIGNATURE_EXPIRES : COL_LOGON_EXPIRES;
            var colCannotChange =
                signature ? COL_SIGNATURE_PASSWORD_CANNOT_CHANGE : COL_LOGON_PASSWORD_CANNOT_CHANGE;
            var colMustChange =
                signature ? COL_SIGNATURE_PASSWORD_MUST_CHANGE : COL_LOGON_PASSWORD_MUST_CHANGE;

            // Example: with LDAP logon enabled and UseLDAP set on this password, the expiry and
            // both change columns show the no-value text; with LDAP logon disabled, UseLDAP is
            // ignored and the columns show ChangeInterval and the two yes/no flags.
            var ldapLogon = EffectivePolicies.LdapLogonEnabled;
            var usesChromeleonSignature = ldapLogon && pwt.UseLDAP;

            // The locked state is shown in either case.
            row[colLocked] = YesNo(pwt.IsLocked);
            if (usesChromeleonSignature)
            {
                var noValue = Resources.LIST_CELL_NO_VALUE;
                row[colExpires] = noValue;
                row[colCannotChange] = noValue;
                row[colMustChange] = noValue;
            }
            else
            {
                row[colExpires] = pwt.ChangeInterval.ToString();
                row[colCannotChange] = YesNo(pwt.CantBeChanged);
                row[colMustChange] = YesNo(pwt.MustBeChanged);
            }
        }
        /// <summary>
        /// Turns a default logon role id into display text for the grid.
        /// </summary>
        private string LogonRoleName(Guid id)
        {
            // An empty id gets the fixed recently-used role name rather than a lookup.
            if (id == Guid.Empty)
            {
                return UserData.RecentlyUsedLogonRoleName;
            }

            // A role the editor cannot find is shown as its raw id text, so the cell is never
            // empty.
            var role = Editor.FindRole(id);
            if (role != null)
            {
                return role.Name;
            }
            else
            {
                return id.ToString();
            }
        }

        /// <summary>
        /// Fills the user list.
        /// </summary>
        private void FillUserList(IEnumerable<FullUserData> userList)
        {
            // The rows are cleared and a new dictionary is created before the null check, so a
            // null list leaves an empty grid and makes FindUser return null for every id.
            DataTable dt = Grid.GridData;
            dt.Rows.Clear();

            m_Users = new Dictionary<Guid, FullUserData>();
            if (userList == null)
            {
                return;
            }
            // One name cache is used for the whole fill, so the group and role names for all rows
            // are resolved against the same unit.
            ObjectNameCache resolver = new ObjectNameCache(m_OrgUnitId);
            foreach (var user in userList)
            {
                // sanity check that we are looking at only the user of the current org unit
                if (user.OrgUnit != m_OrgUnitId)
                {
                    // Users of other units are skipped, so they get neither a row nor a dictionary
                    // entry.
                    continue;
                }

                // Cache the user to be displayed in the grid
                m_Users[user.Id] = user;

                // prepare columns content that may involve error retries
                string accessGroupNames = resolver.GetAccessGroupNames(user.AccessGroups);
                // The names are worked out before the row is created; if one of these calls
                // throws, the exception leaves this method and the rows added so far remain in the
                // grid.
                string roleNames = resolver.GetRoleNames(user.Roles);
                string logonRoleName = LogonRoleName(user.DefaultLogonRole);

                // now that we have no further error potential add a new row
                DataRow row = dt.NewRow();
                // The raw Guid is stored here, and the actions read it back by casting with
                // (Guid).
                row[COL_ID] = user.Id;
                row[COL_NAME] = user.Name;
                row[COL_FULL_NAME] = Grid.FixSyncfusionFilterBug(user.FullName);
                row[COL_JOB_TITLE] = Grid.FixSyncfusionFilterBug(user.JobTitle);
                row[COL_EMAIL_ADDRESS] = Grid.FixSyncfusionFilterBug(user.EmailAddress);
                row[COL_STATE] = Grid.FixSyncfusionFilterBug(user.UserStateDisplayText);
                // The same rule as in FillPasswordFields: the LDAP label is shown only when the
                // policy enables LDAP logon and this user's logon password uses LDAP; otherwise
                // the other authentication label is shown.
                var ldapLogon = EffectivePolicies.LdapLogonEnabled;
                var usesLdapLogon = ldapLogon && user.LogonPassword.UseLDAP;
                row[COL_AUTHENTICATION_TYPE]
                    = usesLdapLogon
                    ? Resources.AUTH_TYPE_LDAP
                    : Resources.AUTH_TYPE_CHROMELEON;
                // Logon columns first, then signature columns; each call writes its own four
                // cells.
                FillPasswordFields(user, false, row);
                FillPasswordFields(user, true, row);
                row[COL_ACCESS_GROUPS] = Grid.FixSyncfusionFilterBug(accessGroupNames);
                row[COL_ROLES] = Grid.FixSyncfusionFilterBug(roleNames);
                row[COL_DEFAULT_LOGON_ROLE] = Grid.FixSyncfusionFilterBug(logonRoleName);
                
                // The row becomes visible only once every column has been set.
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Called when edit this user has been invoked.
        /// (Including on new user creation).
        /// </summary>
        private bool OpenUserInEditor(int rowIndex)
        {
            // Returns false when no record belongs to the row index, for example when a header is
            // double-clicked.
            Record r = Grid.GetRecordFromRow(rowIndex);
            if (r == null)
            {
                return false;
            }

            // Reads the id from the hidden column, so the open works whatever the visible column
            // order or sorting is.
            Guid userId = (Guid)r[COL_ID];
            return OpenUserInEditor(userId);
        }

        /// <summary>
        /// Returns what the editor UI reports for selecting the user.
        /// </summary>
        private bool OpenUserInEditor(Guid userId)
        {
            return Editor.UI.SelectUser(userId);
        }

        /// <summary>
        /// Retires users when the flag is true and reactivates them when it is false; the callers
        /// have already checked the users and asked for confirmation.
        /// </summary>
        private void SetRetiredState(List<UserData> userList, bool newRetiredState)
        {
            // An empty list returns at once, without asking for authorization.
            if (!userList.Any())
            {
                return;
            }

            var action =
                newRetiredState
                ? PrivilegedActions.AdminUserDatabaseUsers.Retire
                : PrivilegedActions.AdminUserDatabaseUsers.Reactivate;
            // If authorization is refused, nothing changes and the grid is not refilled.
            var result = Helpers.AuthorizeAndComment(OrgUnitId, action);
            if (!result.IsAuthorized)
            {
                return;
            }

            // The comment entered in the authorization step goes with the editor call.
            var context = new UserManagementEditorContext();
            context.UserComment = result.Comment;

            try
            {
                //set refresh switch to off, because it need to set every user, it would be refresh so many times
                m_UpdateSuspended = true;
                // The editor may send change notifications while this runs; with the flag set they
                // return early, so the list is not reloaded once per user.
                Editor.RetireUsers(userList, newRetiredState, context);
            }
            finally
            {
                // In the finally block the flag is always reset and the list refilled once, even
                // when RetireUsers throws; the exception then goes on to the caller's handler.
                m_UpdateSuspended = false;
                Grid.UnselectAll();
                FillUserList();
            }
        }
        /// <summary>
        /// the actions of close user procedure
        /// </summary>
        private void RetireSelectedUsers()
        {
            // Every failure, including errors from the editor call, is reported to the user, and
            // none reaches the toolbar click.
            try
            {
                //Selected user rows and add to list for closing
                List<Record> selectedRecords = Grid.GetSelectedOrCurrentCellRecords();

                List<UserData> retireUsers = new List<UserData>();
                UserData user;
                foreach (Record r in selectedRecords)
                {
                    Guid userId = (Guid)r[COL_ID];

                    // Rows without a dictionary entry are skipped silently; if all of them are
                    // skipped, the no-selection message below is shown.
                    user = FindUser(userId); // user is null if user data has not yet been refreshed
                    if (user != null)
                    {
                        // One protected service account or already retired user in the selection
                        // cancels the whole action after naming that user; no user in the
                        // selection is retired.
                        if (user.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER
                            || user.Id == UserManagerConst.USER_ID_SCHEDULER
                            || user.Id == UserManagerConst.USER_ID_QUALIFICATION
                            || user.IsRetired)
                        {
                            string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                             Resources.ERR_CANNOT_RETIRE_USER_1, user.ToCombinedString());
                            MessageBox.Show(ParentForm, msg, Resources.NAME_APPLICATION);
                            return;
                        }
                        else
                        {
                            retireUsers.Add(user);
                        }
                    }
                }
                // Reached when no selected row could be matched to a cached user.
                if (retireUsers.Count < 1)
                {
                    MessageBox.Show(Resources.ERR_NO_USER_SELECTED,
                        Resources.NAME_APPLICATION, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                //double check for retiring user
                if (!Helpers.CheckNotLockingOutByDeletingUsers(
                    retireUsers.Select(u => u.Id)))
                {
                    // show that this could lead to lock out situation
                    var privilegeName = Privileges.GetPrivilegeName("ManageUserDatabase");
                    // Shown when the lockout check fails for the chosen users; nothing is retired.
                    MessageBox.Show(ParentForm,
                        string.Format(Resources.ERR_LOCKED_OUT_BY_RETIRING_USERS, privilegeName),
                        Resources.ERR_LOCKOUT_DIALOG_CAPTION);
                    return;
                }
                string question;
                // Example: one user gets a question naming that user; three users get the plural
                // question with the count 3.
                if (retireUsers.Count == 1)
                {
                    question = string.Format(Resources.ASK_RETIRE_USER_1, retireUsers[0].ToCombinedString());
                }
                else
                {
                    question = string.Format(Resources.ASK_RETIRE_USERS_1, retireUsers.Count);
                }
                if (DialogResult.Yes != MessageBox.Show(ParentForm, question,
                    Resources.NAME_APPLICATION, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    return;
                }

                // Authorization is asked for only after the user has confirmed.
                SetRetiredState(retireUsers, true);
            }
            catch (FaultException ex)
            {
                // Service faults are shown in a message box; other exceptions use the handler's
                // default reporting.
                ChromeleonExceptionHandler.ReportError(ex,
                    ParentForm, ErrorReportMode.MessageBox);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ParentForm);
            }
        }

        /// <summary>
        /// the actions of reactivate user procedure
        /// </summary>
        private void ReactivateSelectedUsers()
        {
            // Mirrors RetireSelectedUsers, except that the selection must contain only retired
            // users and no lockout check is made.
            try
            {
                //Selected user rows and add to list for closing
                List<Record> records = Grid.GetSelectedOrCurrentCellRecords();

                List<UserData> reactivateUsers = new List<UserData>();
                UserData user;
                foreach (Record r in records)
                {
                    Guid userId = (Guid)r[COL_ID];

                    // Rows without a dictionary entry are skipped, as in retiring.
                    user = FindUser(userId); // user is null if user data has not yet been refreshed
                    if (user != null)
                    {
                        // A protected service account or a user who is not retired cancels the
                        // whole action.
                        if (user.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER
                            || user.Id == UserManagerConst.USER_ID_SCHEDULER
                            || user.Id == UserManagerConst.USER_ID_QUALIFICATION
                            || !user.IsRetired)
                        {
                            string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                             Resources.ERR_CANNOT_REACTIVATE_USER_1, user.ToCombinedString());
                            MessageBox.Show(ParentForm, msg, Resources.NAME_APPLICATION);
                            return;
                        }
                        else
                        {
                            reactivateUsers.Add(user);
                        }
                    }
                }
                // Reached when no selected row could be matched to a cached user.
                if (reactivateUsers.Count < 1)
                {
                    MessageBox.Show(Resources.ERR_NO_USER_SELECTED,
                        Resources.NAME_APPLICATION, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }
                string question;
                // Example: one user gets a question naming that user; two users get the plural
                // question with the count 2.
                if (reactivateUsers.Count == 1)
                {
                    question = string.Format(Resources.ASK_REACTIVATE_USER_1, reactivateUsers[0].ToCombinedString());
                }
                else
                {
                    question = string.Format(Resources.ASK_REACTIVATE_USERS_1, reactivateUsers.Count);
                }
                if (DialogResult.Yes != MessageBox.Show(ParentForm, question,
                    Resources.NAME_APPLICATION, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    return;
                }

                // A false value selects reactivation in SetRetiredState.
                SetRetiredState(reactivateUsers, false);
            }
            catch (FaultException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex,
                    ParentForm, ErrorReportMode.MessageBox);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ParentForm);
            }
        }

        /// <summary>
        /// Builds the report from the grid control and the current unit id.
        /// </summary>
        private void toolStripButtonReport_Click(object sender, EventArgs e)
        {
            UserDatabaseGridReport report = new UserDatabaseGridReport();
            report.CreateReport(Grid.Grid, OrgUnitId, Mivotor.DiffModule.UI.Report.ReportType.ControlPageTable);
        }
        
        /// <summary>
        /// Opens help for the topic returned by HelpTopic.
        /// </summary>
        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }


        /// <summary>
        /// The dialog is modal and opens with the current unit preselected; the using block
        /// disposes it when it closes.
        /// </summary>
        private void toolStripButtonCreateNewUser_Click(object sender, EventArgs e)
        {
            using (NewUserDialog newUserDialog = new NewUserDialog())
            {
                newUserDialog.SelectedOrgUnit = m_OrgUnitId;
                newUserDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Order of checks: protected accounts, empty selection, lockout check, confirmation, then
        /// authorization. Any failing step returns with nothing deleted.
        /// </summary>
        private void toolStripButtonDeleteUser_Click(object sender, EventArgs e)
        {
            try
            {
                // Keeps the last matched user, so the singular question can name it; when only one
                // id was collected, that is the same user.
                UserData wketData = null;
                //Selected user rows and delete them
                List<Record> records = Grid.GetSelectedOrCurrentCellRecords();

                List<Guid> deleteIds = new List<Guid>();
                foreach (Record r in records)
                {
                    Guid objectId = (Guid)r[COL_ID];

                    // Rows without a dictionary entry are skipped, as in the retire and reactivate
                    // actions.
                    UserData user = FindUser(objectId);
                    if (user != null) // user is null if user data has not yet been refreshed
                    {
                        wketData = user;
                        // Deleting is blocked only for the three service accounts; retired users
                        // can be deleted.
                        if (user.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER
                            || user.Id == UserManagerConst.USER_ID_SCHEDULER
                            || user.Id == UserManagerConst.USER_ID_QUALIFICATION)
                        {
                            string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                             Resources.ERR_CANNOT_DELETE_USER_1, user.ToCombinedString());
                            MessageBox.Show(ParentForm, msg,
                                Resources.NAME_APPLICATION);
                            return;
                        }

                        deleteIds.Add(user.Id);
                    }
                }

                // Reached when no selected row matched a cached user.
                if (deleteIds.Count < 1)
                {
                    MessageBox.Show(Resources.ERR_NO_USER_SELECTED, Resources.NAME_APPLICATION,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                //double check for deleting
                if (!Helpers.CheckNotLockingOutByDeletingUsers(deleteIds))
                {
                    // show that this could lead to lock out situation
                    var privilegeName = Privileges.GetPrivilegeName("ManageUserDatabase");
                    MessageBox.Show(ParentForm,
                        string.Format(Resources.ERR_LOCKED_OUT_BY_DELETING_USERS, privilegeName),
                        Resources.ERR_LOCKOUT_DIALOG_CAPTION);
                    return;
                }

                string question;
                // Example: one id uses the question with the user's combined name; four ids use
                // the plural question with the count 4.
                if (deleteIds.Count == 1)
                {
                    question = string.Format(Resources.ASK_DELETE_USER_1, wketData.ToCombinedString());
                }
                else
                {
                    question = string.Format(Resources.ASK_DELETE_USERS_1, deleteIds.Count);
                }
                if (DialogResult.Yes != MessageBox.Show(ParentForm, question,
                    Resources.NAME_APPLICATION, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    return;
                }

                // Authorization comes after confirmation, so a refused authorization leaves the
                // users unchanged.
                var result = Helpers.AuthorizeAndComment(OrgUnitId, PrivilegedActions.AdminUserDatabaseUsers.Delete);
                if (!result.IsAuthorized)
                {
                    return;
                }

                UserManagementEditorContext context = new UserManagementEditorContext();
                context.UserComment = result.Comment;

                // Unlike SetRetiredState, this path neither suspends updates nor refills the grid
                // itself.
                Editor.DeleteUsers(deleteIds, context);
                Grid.UnselectAll();
            }
            catch (FaultException ex)
            {
                // Service faults are shown in a message box; other exceptions use the handler's
                // default reporting.
                ChromeleonExceptionHandler.ReportError(ex,
                    ParentForm, ErrorReportMode.MessageBox);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ParentForm);
            }
        }

        private void toolStripButtonRetireUsers_Click(object sender, EventArgs e)
        {
            // All checks and error handling happen in RetireSelectedUsers.
            RetireSelectedUsers();
        }

        private void toolStripButtonReactivateUsers_Click(object sender, EventArgs e)
        {
            // All checks and error handling happen in ReactivateSelectedUsers.
            ReactivateSelectedUsers();
        }
        #endregion

        /// <summary>
        /// This helper is called in response to the CreateUser/CopyUser/DeleteUser command.
        /// </summary>
        internal void EditorNotify_UserListUpdated()
        {
            // If something has been created or deleted, let the
            // user list refresh itself.

            if (m_UpdateSuspended)
            {
                // Returns early while SetRetiredState is running; that method refills the list
                // itself when it finishes.
                return;
            }

            // The selection is cleared before reloading, because the rows it pointed to are
            // replaced.
            Grid.UnselectAll();

            FillUserList();
        }

        /// <summary>
        /// This helper is called in response to the CreateUser/CopyUser/DeleteUser
        /// command.
        /// </summary>
        internal void EditorNotify_UserChanged(Guid userId)
        {
            // If something has been modified, let the user list refresh itself.
            if (m_UpdateSuspended)
            {
                // Returns early while SetRetiredState is running; the refill in its finally block
                // covers this change.
                return;
            }

            // A change to one user still reloads the whole list, but the selection is kept.
            FillUserList();
        }

        private void Grid_TableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // Only a left double-click opens the editor; other buttons are ignored.
            if (e.Inner.MouseEventArgs.Button == MouseButtons.Left)
            {
                // The row index goes to OpenUserInEditor, which resolves it to a record and reads
                // the user id from it.
                int row = e.Inner.RowIndex;
                //edit user
                OpenUserInEditor(row);
            }
        }


        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer's component container when called with disposing true; then the
        /// base class disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserListControl));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonCreateUser = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDeleteUsers = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRetireUsers = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonReactivateUsers = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.panelGridContainer = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCreateUser,
            this.toolStripButtonDeleteUsers,
            this.toolStripButtonRetireUsers,
            this.toolStripButtonReactivateUsers,
            this.toolStripButtonReport,
            this.toolStripButtonHelp});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonCreateUser
            // 
            this.toolStripButtonCreateUser.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonCreateUser, "toolStripButtonCreateUser");
            this.toolStripButtonCreateUser.Name = "toolStripButtonCreateUser";
            this.toolStripButtonCreateUser.Click += new System.EventHandler(this.toolStripButtonCreateNewUser_Click);
            // 
            // toolStripButtonDeleteUsers
            // 
            this.toolStripButtonDeleteUsers.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonDeleteUsers, "toolStripButtonDeleteUsers");
            this.toolStripButtonDeleteUsers.Name = "toolStripButtonDeleteUsers";
            this.toolStripButtonDeleteUsers.Click += new System.EventHandler(this.toolStripButtonDeleteUser_Click);
            // 
            // toolStripButtonRetireUsers
            // 
            this.toolStripButtonRetireUsers.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.CmUser_RetireUser_16x16;
            resources.ApplyResources(this.toolStripButtonRetireUsers, "toolStripButtonRetireUsers");
            this.toolStripButtonRetireUsers.Name = "toolStripButtonRetireUsers";
            this.toolStripButtonRetireUsers.Click += new System.EventHandler(this.toolStripButtonRetireUsers_Click);
            // 
            // toolStripButtonReactivateUsers
            // 
            this.toolStripButtonReactivateUsers.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.CmUser_ReactivateUser_16x16;
            resources.ApplyResources(this.toolStripButtonReactivateUsers, "toolStripButtonReactivateUsers");
            this.toolStripButtonReactivateUsers.Name = "toolStripButtonReactivateUsers";
            this.toolStripButtonReactivateUsers.Click += new System.EventHandler(this.toolStripButtonReactivateUsers_Click);
            // 
            // toolStripButtonReport
            // 
            this.toolStripButtonReport.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.ReportDefinition_16x16;
            resources.ApplyResources(this.toolStripButtonReport, "toolStripButtonReport");
            this.toolStripButtonReport.Name = "toolStripButtonReport";
            this.toolStripButtonReport.Click += new System.EventHandler(this.toolStripButtonReport_Click);
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHelp.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Help_16x16;
            resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Click += new System.EventHandler(this.toolStripButtonHelp_Click);
            // 
            // panelGridContainer
            // 
            resources.ApplyResources(this.panelGridContainer, "panelGridContainer");
            this.panelGridContainer.Name = "panelGridContainer";
            // 
            // UserListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelGridContainer);
            this.Controls.Add(this.toolStrip1);
            this.Name = "UserListControl";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
        
    }
    #endregion UserDatabaseListControl
}
