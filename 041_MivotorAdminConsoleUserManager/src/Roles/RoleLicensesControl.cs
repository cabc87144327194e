/*
 * Shows the license flags that can be assigned to a role as a checkbox list and turns the checked
 * items back into the role's license request. The available flags are fetched once from the
 * license administration service, with the built-in list used if that call throws, and any id on
 * the role that neither list knows is added as an item named by its id. Setting Role resets the
 * modified state and checks the items whose ids the role requests. UpdateRoleLicenseFlags writes
 * the checked ids into a new role, and HasSomethingChanged compares them with the shown role.
 * Users without the ManageLicenses privilege see a disabled list and a warning, and their role
 * keeps its licenses.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

#endregion

namespace Mivotor.AdminConsole.UserManager.Roles {
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    internal partial class RoleLicensesControl : EditControlBase {

        /// <summary>
        /// Role being shown, or null to clear every check. Its LicenseRequest is the baseline for
        /// HasSomethingChanged and is copied as is when editing is forbidden.
        /// </summary>
        private Role m_Role = null;

        /// <summary>
        /// Cache keyed by license id, built on first access of AvailableLicenseFlags and later
        /// extended with ids a role requests that the cache did not know. Nothing in this class
        /// resets it.
        /// </summary>
        private Dictionary<string, LicenseFlagInfo> m_AvailableLicenseFlags = null;

        /// <summary>
        /// True while the SelectedLicenseFlags setter sets checks, so that both list handlers
        /// return early and neither vetoes an uncheck nor updates the modified state.
        /// </summary>
        private Boolean m_Initializing = false;

        private Boolean m_ForbiddenEdit = false;

        public RoleLicensesControl() {

            this.InitializeComponent();

            // Computed once for the logged-on user; the constructor and both edit methods rely on
            // it, and it is never recomputed.
            this.m_ForbiddenEdit =
                !LogonData.HasPrivilege("ManageLicenses");
            this.listViewLicenses.Enabled = !this.m_ForbiddenEdit;
            this.labelInfo.Visible = !this.m_ForbiddenEdit;
            this.pictureBoxPrivilegeWarning.Visible = this.m_ForbiddenEdit;
            this.labelPrivilegeWarning.Visible = this.m_ForbiddenEdit;
            if (this.m_ForbiddenEdit) {
                // The label's resource text serves as the format string, and its placeholder
                // receives the privilege's display name. The label is only filled when it will be
                // visible.
                this.labelPrivilegeWarning.Text = String.Format(
                    CultureInfo.CurrentCulture,
                    this.labelPrivilegeWarning.Text,
                    Privileges.GetPrivilegeName("ManageLicenses")
                );
            }

        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Role Role {
            get {
                return this.m_Role;
            }
            set {
                // Assigning the same instance again does nothing and keeps the user's unsaved
                // checks. A different role clears ModifiedState before the checks are reloaded.
                if (this.m_Role == value) return;
                this.m_Role = value;
                this.ModifiedState = false;
                this.SelectRoleLicenses();
            }
        }

        private static void Add(Dictionary<string, LicenseFlagInfo> dict, LicenseFlagInfo info) {
            // The indexer overwrites an existing entry, so for a duplicate license id the last one
            // added wins.
            dict[info.LicenseId] = info;
        }

        private ILicenseAdministration LicenseAdministration {
            get {
                return AdminConsoleServices.GetService<LicenseAdministration>();
            }
        }

        private Dictionary<string, LicenseFlagInfo> AvailableLicenseFlags {
            get {
                if (this.m_AvailableLicenseFlags == null) {
                    this.m_AvailableLicenseFlags = new Dictionary<string, LicenseFlagInfo>();
                    // If the service throws, the catch adds the built-in flags. Entries added
                    // before the throw stay, and built-in entries replace any with the same id.
                    try {
                        LicenseManagementInformationRequest request =
                            new LicenseManagementInformationRequest();
                        request.RequestUserOrGroupLicenseFlags = true;

                        LicenseManagementInformation info =
                            this.LicenseAdministration.GetInformation(request);
                        if (info.UserOrGroupLicenseFlags != null) {
                            foreach (LicenseFlagInfo f in info.UserOrGroupLicenseFlags) {
                                Add(this.m_AvailableLicenseFlags, f);
                            }
                        }
                    }
                    catch {
                        foreach (LicenseFlagInfo f in LicenseFeatures.UserOrGroupLicenseFlags) {
                            Add(this.m_AvailableLicenseFlags, f);
                        }
                    }
                }
                return this.m_AvailableLicenseFlags;
            }
        }

        private IEnumerable<string> SelectedLicenseFlags {
            get {
                // Collects the ids of checked items in list order into a new list, skipping items
                // without a LicenseFlagInfo tag. With nothing checked it returns an empty list,
                // not null.
                List<string> lids = new List<string>();
                foreach (ListViewItem item in this.listViewLicenses.CheckedItems) {
                    LicenseFlagInfo info = item.Tag as LicenseFlagInfo;
                    if (info != null) {
                        lids.Add(info.LicenseId);
                    }
                }
                return lids;
            }
            set {
                // The previous flag is saved and restored in finally, so a nested call does not
                // end suppression early and an exception still restores it.
                Boolean reinit = this.m_Initializing;
                this.m_Initializing = true;
                try {

                    // Items for the available flags are created only while the list is empty.
                    // Later calls reuse them and only change Checked.
                    if (this.listViewLicenses.Items.Count < 1) {
                        foreach (LicenseFlagInfo f in this.AvailableLicenseFlags.Values) {
                            ListViewItem item = new ListViewItem();
                            item.Text = f.LicenseName;
                            item.Checked = false;
                            item.Tag = f;
                            this.listViewLicenses.Items.Add(item);
                        }
                    }

                    // Requested ids, used as a set: the value 1 is only a marker, and duplicate
                    // ids collapse.
                    Dictionary<string, Int32> dict = new Dictionary<string, Int32>();
                    if (value != null) {
                        foreach (String id in value) {
                            dict[id] = 1;
                            // An unknown id gets a LicenseFlagInfo whose name is the id itself, so
                            // it stays visible in the list and can be unchecked.
                            if (!this.m_AvailableLicenseFlags.ContainsKey(id)) {
                                LicenseFlagInfo f = new LicenseFlagInfo(id, id);
                                RoleLicensesControl.Add(this.m_AvailableLicenseFlags, f);
                                ListViewItem item = new ListViewItem();
                                item.Text = f.LicenseName;
                                item.Checked = false;
                                item.Tag = this.m_AvailableLicenseFlags[id];
                                this.listViewLicenses.Items.Add(item);
                            }
                        }
                    }

                    // An item is checked only when a role is set and the item's id is in the set.
                    // For example, with role ids {A, C} and items A, B, C, only A and C end up
                    // checked. A null value or null role unchecks all items.
                    foreach (ListViewItem item in this.listViewLicenses.Items) {
                        LicenseFlagInfo f = item.Tag as LicenseFlagInfo;
                        Boolean c = false;
                        if (this.m_Role != null && item != null) {
                            c = dict.ContainsKey(f.LicenseId);
                        }
                        item.Checked = c;
                    }

                }
                finally {
                    this.m_Initializing = reinit;
                }
                // Runs after m_Initializing is restored, so the modified state is recomputed once
                // for the whole batch.
                this.UpdateModifiedState();
            }
        }

        #region EditControlBase

        public override HelpTopicId HelpTopic {
            get {
                return HelpTopicId.UserMgr_Role_Licenses;
            }
        }

        private void SelectRoleLicenses() {
            if (this.m_Role == null) {
                this.SelectedLicenseFlags = null;
                return;
            }
            this.SelectedLicenseFlags = this.m_Role.LicenseRequest.LicenseIds;
        }

        public void UpdateRoleLicenseFlags(Role newRole) {
            // When editing is forbidden, the new role gets the current role's request object and
            // the list is ignored. This path needs m_Role to be set.
            if (this.m_ForbiddenEdit) {
                // Don't change the licenses.
                newRole.LicenseRequest = this.m_Role.LicenseRequest;
                return;
            }
            newRole.LicenseRequest = new LicenseFlagAssignments(this.SelectedLicenseFlags);
        }

        public override Boolean HasSomethingChanged() {
            if (base.HasSomethingChanged()) return true;
            if (this.m_Role == null) return false;
            // Forbidden editing always reports no license change, matching UpdateRoleLicenseFlags,
            // which keeps the original request.
            if (this.m_ForbiddenEdit) return false;
            return !this.m_Role.LicenseRequest.Equals(
                new LicenseFlagAssignments(this.SelectedLicenseFlags)
            );
        }

        private void listViewLicenses_ItemCheck(object sender, ItemCheckEventArgs e) {
            try {
                // Check changes made by the SelectedLicenseFlags setter pass without the
                // DataClient rule.
                if (this.m_Initializing) return;
                // The DataClient license may not be unchecked
                if (e.NewValue == CheckState.Unchecked) {
                    LicenseFlagInfo info = this.listViewLicenses.Items[e.Index].Tag as LicenseFlagInfo;
                    if (info == null) return;
                    // Unchecking the DataClient item is undone by setting NewValue back to Checked
                    // before the change applies, and a message explains why. Checking items and
                    // unchecking other items pass.
                    if (info.LicenseId == "DataClient") {
                        e.NewValue = CheckState.Checked;
                        MessageBox.Show(
                            this,
                            Mivotor.AdminConsole.UserManager.Properties.Resources.ERR_BASE_LICENSE_REQUIRED,
                            Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName
                        );
                    }
                }
            }
            catch (UserManagementAccessDeniedException exc) {
                // Don't change anything.
                e.NewValue = e.CurrentValue;
                // Access-denied errors leave the check state as it was and are reported as a
                // warning.
                ChromeleonExceptionHandler.ReportError(exc, ParentForm, ErrorReportMode.WarningReport);
            }
            catch (Exception exc) {
                // Don't change anything.
                e.NewValue = e.CurrentValue;
                // Any other exception also leaves the check state as it was, but it is reported in
                // a message box.
                ChromeleonExceptionHandler.ReportError(exc, ParentForm, ErrorReportMode.MessageBox);
            }
        }

        private void listViewLicenses_ItemChecked(object sender, ItemCheckedEventArgs e) {
            // ItemChecked fires after the state has changed, so UpdateModifiedState sees the new
            // set of checked items.
            if (this.m_Initializing) return;
            this.UpdateModifiedState();
        }

        #endregion EditControlBase

    }

}
