/*
 * Shows one role on four sub-pages (basics, logon, members, licenses) and hands the same Role to
 * all of them. Saving runs in a fixed order: validate the basics, members and logon pages; take
 * the role built by the basics page; look it up in the editor; authorize the modify action for the
 * old and new org units and collect the user's comment; let the logon and licenses pages write
 * their settings into that role; build the member additions and removals; submit all of it in one
 * Editor.ChangeRole call; then load the saved role into every sub-page. Discarding assigns a new
 * Role constructed from the current one, and deactivating with unsaved edits asks first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.AdminConsole.UserManager.Report;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    internal class RoleEditControl : MultiTabViewObjectControl
    {
        #region private fields
        private Role m_Role;
        private RoleBasicsControl m_BasicsControl;
        private RoleLogonControl m_LogonControl;
        private RoleMemberListControl m_MemberListControl;
        private RoleLicensesControl m_LicensesControl;
        #endregion

        #region Constructor
        public RoleEditControl()
        {
            InitializeComponent();

            m_BasicsControl = new RoleBasicsControl();
            m_LogonControl = new RoleLogonControl();
            m_MemberListControl = new RoleMemberListControl();
            m_LicensesControl = new RoleLicensesControl();

            var subControls = new List<EditControlBase>();
            subControls.Add(m_BasicsControl);
            subControls.Add(m_LogonControl);
            subControls.Add(m_MemberListControl);
            subControls.Add(m_LicensesControl);
            SubControls = subControls;
        }
        #endregion

        #region public interface
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public Role Role
        {
            get
            {
                return m_Role;
            }
            set
            {
                // Assigning the same role again does not pass it to the sub-pages again.
                if (m_Role == value)
                {
                    return;
                }
                m_Role = value;
                // RoleBasicsControl resets its modified state when it receives a new role.
                m_BasicsControl.Role = Role;
                m_LogonControl.Role = Role;
                m_MemberListControl.Role = Role;
                m_LicensesControl.Role = Role;

                UpdateSaveButtonState();
            }
        }

        /// <summary>
        /// With no role, an empty string is placed into the save prompt instead of a name.
        /// </summary>
        public override string SaveMessageText
        {
            get
            {
                if (m_Role == null)
                {
                    return String.Format(Resources.ASK_SAVE_ROLE_1, string.Empty);
                }
                return String.Format(Resources.ASK_SAVE_ROLE_1, m_Role.Name);
            }
        }
        #endregion

        #region private properties

        /// <summary>
        /// Looks up the role's org unit in the editor; null without a role, in which case
        /// GenerateReport does nothing.
        /// </summary>
        private OrgUnit OrgUnit
        {
            get
            {
                if (m_Role == null)
                {
                    return null;
                }
                return Editor.FindOrgUnit(m_Role.OrgUnit);
            }
        }
        #endregion

        /// <summary>
        /// If the base allows leaving, no prompt; otherwise the user is asked to discard, and only
        /// Yes discards the edits and lets the view be left.
        /// </summary>
        public override bool OnDeactivate()
        {
            if (base.OnDeactivate())
            {
                return true;
            }
            var result = MessageBox.Show(Resources.ASK_DISCARD_ROLE, Resources.NAME_APPLICATION, MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                DiscardChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any failed step returns without saving; only the validation failure tells the user, with
        /// its own message box.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public override void DoSaveChanges(string userComment)
        {
            if (m_Role == null)
            {
                return;
            }
            // The || short-circuits, so later pages are not validated once one fails; the licenses
            // page is not validated here.
            if (!m_BasicsControl.CheckForValidInputAndUpdateData() ||
                !m_MemberListControl.CheckForValidInputAndUpdateData() ||
                !m_LogonControl.CheckForValidInputAndUpdateData())
            {
                MessageBox.Show(ParentForm, Resources.ERR_CANNOT_SAVE_ROLE, LogonData.ApplicationName);
                return;
            }

            var modifiedRole = m_BasicsControl.ModifiedRole;
            if (modifiedRole == null)
            {
                return;
            }

            // If the editor no longer knows the role's Id, the save stops silently.
            var oldRole = Editor.FindRole(modifiedRole.Id);
            if (oldRole == null)
            {
                return;
            }

            // e.g. moving a role from unit A to unit B authorizes against {A, B}; an unchanged
            // unit gives just {A}.
            var orgUnits = new HashSet<Guid>();
            orgUnits.Add(oldRole.OrgUnit);
            if (!orgUnits.Contains(modifiedRole.OrgUnit))
            {
                orgUnits.Add(modifiedRole.OrgUnit);
            }

            // When not authorized, nothing is saved; otherwise the returned comment goes into the
            // editor context.
            var editResult = Helpers.AuthorizeAndComment(orgUnits, PrivilegedActions.AdminUserDatabaseRoles.Modify, null);
            if (!editResult.IsAuthorized)
            {
                return;
            }

            // These pages write their settings into modifiedRole before it is submitted.
            m_LogonControl.UpdateLogonSettings(modifiedRole);
            m_LicensesControl.UpdateRoleLicenseFlags(modifiedRole);

            var oldMemberList = m_MemberListControl.OldMemberList;
            var newMemberList = m_MemberListControl.NewMemberList;
            RoleMemberList addMemberList = null;
            RoleMemberList deleteMemberList = null;
            // addMemberList comes from Helpers.Remove(new, old) and deleteMemberList from
            // Helpers.Remove(old, new); if either list is missing, null is passed for both.
            if (oldMemberList != null && newMemberList != null)
            {
                addMemberList = new RoleMemberList(Helpers.Remove(newMemberList, oldMemberList), m_Role.Id);
                deleteMemberList = new RoleMemberList(Helpers.Remove(oldMemberList, newMemberList), m_Role.Id);
            }

            var context = new UserManagementEditorContext();
            context.UserComment = editResult.Comment;
            Editor.ChangeRole(modifiedRole, addMemberList, deleteMemberList, context);

            // Passes the saved role to every sub-page, which reloads them with their modified
            // state cleared.
            Role = modifiedRole;
            UpdateSaveButtonState();
        }

        /// <summary>
        /// Replaces the role with a new Role constructed from the current one and hands it to the
        /// sub-pages through the Role setter.
        /// </summary>
        public override void DiscardChanges()
        {
            Role = new Role(m_Role);
        }

        protected override void GenerateReport()
        {
            var report = new UserDatabaseReport();
            var orgUnit = OrgUnit;
            if (orgUnit == null)
            {
                return;
            }
            report.Create(orgUnit.Id);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleEditControl));
            SuspendLayout();
            // 
            // RoleEditControl
            // 
            resources.ApplyResources(this, "$this");
            Name = "RoleEditControl";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
