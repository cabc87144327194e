/*
 * Acts as a credential gate: the user enters a name and password, and OK closes the dialog with
 * DialogResult.OK only if the account belongs to the common org unit, the password verifies, and
 * one of the user's roles grants ManageGlobalPolicies. Each failed check throws, the click handler
 * reports it, and the dialog stays open because DialogResult is never set. Unknown user, wrong org
 * unit and wrong password all raise the same UserManagementException with code 14. Users, roles
 * and policies come from the UserManagementEditor service.
 */
using System;
using System.Windows.Forms;
using System.ServiceModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager {
	public partial class ConfirmEnableUserModeDialog : System.Windows.Forms.Form {
		public ConfirmEnableUserModeDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // The designer-loaded label text is a format string, so this must run after
            // InitializeComponent; its placeholder receives the display name of the
            // ManageGlobalPolicies privilege.
            var messageFormat = this.labelMessage.Text;
            this.labelMessage.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, messageFormat, Privileges.GetPrivilegeName("ManageGlobalPolicies"));
		}

        /// <summary>
        /// Resolved from AdminConsoleServices on every access rather than cached in a field.
        /// </summary>
        private CmUserAccess CmUserAccess {
            get { return AdminConsoleServices.GetService<CmUserAccess>(); }
        }

        /// <summary>
        /// Matches names case-insensitively with invariant culture, and the first match wins. A
        /// null or empty name throws the same error as a name that is not found.
        /// </summary>
        private static UserData GetUserByName(IEnumerable<UserData> userList, string userName) {
            Debug.Assert(userList != null);

            if (string.IsNullOrEmpty(userName)) {
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
            }

            var user = userList.FirstOrDefault(u => string.Compare(u.Name, userName, true, System.Globalization.CultureInfo.InvariantCulture) == 0);
            if (user == null) {
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
            }

            return user;
        }

        private void CheckUserPassword(UserData user, string password, PoliciesSet policies) {
            this.CheckUserPassword(user, password, new UserDatabasePolicies(policies));
        }

        /// <summary>
        /// LDAP is used only when the policy enables LDAP logon and the user is flagged for it. In
        /// every other case the stored logon password is checked, including for an LDAP-flagged
        /// user when LDAP logon is off.
        /// </summary>
        private void CheckUserPassword(UserData user, string password, UserDatabasePolicies policies) {
            if (policies.LdapLogonEnabled && (user.LogonPassword.UseLDAP)) {
                if (!this.CmUserAccess.VerifyLDAP(user.Name, password, policies.LdapDomains)) {
                    throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
                }
            }
            else if (!user.VerifyLogonPassword(password)) {
                throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
            }
        }

        /// <summary>
        /// Passes if at least one role has the user as a member and also holds the privilege. An
        /// empty role list always throws MissingPrivilegeException.
        /// </summary>
        private static void CheckUserPrivilege(FullUserData user, IEnumerable<Role> roles, string privilege) {
            bool hasPrivilege = false;

            foreach (var role in roles) {
                if (user.IsRoleMember(role.Id) && role.HasPrivilege(privilege)) {
                    hasPrivilege = true;
                    break;
                }
            }

            if (!hasPrivilege) {
                throw new MissingPrivilegeException(privilege);
            }
        }

        /// <summary>
        /// The password is checked only after the org unit test, and the privilege only after the
        /// password. UserManagementException is shown as a message box, and any other exception is
        /// reported in the default mode.
        /// </summary>
        private void buttonAdvOk_Click(object sender, System.EventArgs e) {
            try {
                var userName = LogonData.CleanUpUserNameFromInput(this.textBoxUserName.Text);
                var editor = AdminConsoleServices.GetService<UserManagementEditor>();
                var user = editor.GetUser(userName);
                //check if the user is a member of the common org unit
                if (user.OrgUnit != OrgUnit.CommonOrgUnit.Id) {
                    throw new UserManagementException(UserManagementResources.ERR_UNKNOWN_USER_OR_WRONG_PASSWORD, 14);
                }
                this.CheckUserPassword(user, this.textBoxPassword.Text, editor.UserDatabasePoliciesOfCommonOrgUnit);

                var fullUserData = editor.GetFullUserData(user.Id);
                CheckUserPrivilege(fullUserData, editor.RoleList, "ManageGlobalPolicies");
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            catch (UserManagementException ex) {
                ChromeleonExceptionHandler.ReportError(ex, this, ErrorReportMode.MessageBox);
            }
            catch (Exception exception) {
                ChromeleonExceptionHandler.ReportError(exception, this);
            }
        }

        /// <summary>
        /// F1 opens the logon dialog help topic, and Handled stops further help handling.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent) {
            AdminConsoleCommands.ShowHelp(this, HelpTopicId.LogonDialog);
            hevent.Handled = true;
        }
	}

}
