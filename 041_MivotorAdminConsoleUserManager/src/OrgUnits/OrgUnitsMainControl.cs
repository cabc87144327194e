/*
 * Shows the organizational units known to the user-management editor as a sorted two-column list,
 * with toolbar buttons to create, mount, dismount and get help. OnInitializeData and OnActivate
 * both go through FillOrgUnitList. That method either hides the list and action buttons and shows
 * a "not supported" or "not enabled" message, or rebuilds the list from Editor.OrgUnits. Each
 * action handler first checks the flag that the last fill left behind. It then runs its dialogs,
 * calls the editor, and asks the owning node to refresh, and that refresh calls back into
 * RefreshData here. Any exception from a handler goes to ReportError instead of escaping the click
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.OrgUnits
{
    internal class OrgUnitsMainControl : AdminConsole.UserManager.Common.ViewObjectControl
    {
        /// <summary>
        /// Set by every FillOrgUnitList call to whether the editor reports org units as not
        /// enabled. The create, mount and dismount handlers return at once while it is true.
        /// </summary>
        private bool m_OrgUnitSupportDisabled;
        /// <summary>
        /// Owning node, assigned by OrgUnitsMainNode when it creates this view. It may be null, so
        /// every use is guarded.
        /// </summary>
        private OrgUnitsMainNode m_Plugin;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listViewOrgUnits;
        private System.Windows.Forms.ColumnHeader columnHeaderOrgUnit;
        private System.Windows.Forms.Label labelOrgUnitsNotSupported;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonCreateOrgUnit;
        private System.Windows.Forms.ToolStripButton toolStripButtonMountOrgUnit;
        private System.Windows.Forms.ToolStripButton toolStripButtonDismountOrgUnit;
        private System.Windows.Forms.ToolStripButton toolStripButtonHelp;

        public OrgUnitsMainControl()
        {
            InitializeComponent();
            // These replace the images the designer assigned to the three action buttons, so they
            // have to run after InitializeComponent.
            this.toolStripButtonCreateOrgUnit.Image = Mivotor.Chromeleon.UserManager.UserInterface.UserManagementImages.OrgUnitImage_16x16;
            this.toolStripButtonDismountOrgUnit.Image = Mivotor.Chromeleon.UserManager.UserInterface.UserManagementImages.DeleteImage_16x16;
            this.toolStripButtonMountOrgUnit.Image = Mivotor.Chromeleon.UserManager.UserInterface.UserManagementImages.OrgUnitImage_16x16;
        }

        internal OrgUnitsMainNode Plugin
        {
            get { return m_Plugin; }
            set { m_Plugin = value; }
        }

        public override Mivotor.Chromeleon.Help.HelpTopicId HelpTopic
        {
            get { return Mivotor.Chromeleon.Help.HelpTopicId.UserMgr_OrgUnits; }
        }

        public override void OnInitializeData()
        {
            base.OnInitializeData();
            FillOrgUnitList();
        }

        private void FillOrgUnitList()
        {
            // Cleared on every call so repeated refreshes never duplicate rows. This also leaves
            // the list empty when the early return below is taken.
            listViewOrgUnits.Items.Clear();

            Mivotor.AdminConsole.UserManager.Common.UserManagementEditor editor = Editor;

            m_OrgUnitSupportDisabled = !editor.AreOrgUnitsEnabled;

            if (m_OrgUnitSupportDisabled)
            {
                m_OrgUnitSupportDisabled = true;
                listViewOrgUnits.Visible = false;
                toolStripButtonCreateOrgUnit.Visible = false;
                toolStripButtonMountOrgUnit.Visible = false;
                toolStripButtonDismountOrgUnit.Visible = false;

                // Chooses between two messages: org units not supported at all, or supported but
                // not enabled.
                if (!editor.AreOrgUnitsSupported)
                    labelOrgUnitsNotSupported.Text = Properties.Resources.ERR_ORG_UNITS_NOT_SUPPORTED;
                else
                    labelOrgUnitsNotSupported.Text = Properties.Resources.ERR_ORG_UNITS_NOT_ENABLED;

                labelOrgUnitsNotSupported.Visible = true;
                return;
            }

            m_OrgUnitSupportDisabled = false;
            listViewOrgUnits.Visible = true;
            toolStripButtonCreateOrgUnit.Visible = true;
            toolStripButtonMountOrgUnit.Visible = true;
            toolStripButtonDismountOrgUnit.Visible = true;
            labelOrgUnitsNotSupported.Visible = false;

            // The List constructor copies the editor's units into a new list, so the sort below
            // orders only this copy.
            List<Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit> orgUnitList =
                new List<Chromeleon.Common.UserManagement.Data.OrgUnit>(editor.OrgUnits);
            orgUnitList.Sort(new Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit.DefaultSortComparer());
            
            foreach (Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit orgUnit in orgUnitList)
            {
                ListViewItem item = new ListViewItem(orgUnit.Name);
                // The row keeps the OrgUnit itself so the dismount handler can read it back from
                // the selection.
                item.Tag = orgUnit;
                // A null description becomes an empty string so every row has its second-column
                // subitem.
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, orgUnit.Description ?? String.Empty));
                listViewOrgUnits.Items.Add(item);
            }
        }

        /// <summary>
        /// Called by OrgUnitsMainNode.RefreshData and by OnActivate; it only repopulates from the
        /// editor.
        /// </summary>
        public void RefreshData()
        {
            FillOrgUnitList();
        }

        public override void OnActivate()
        {
            base.OnActivate();
            // Reloads on every activation so the list shows the editor's current org units
            // whenever the view is shown.
            RefreshData();
        }

        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp();
        }

        private void toolStripButtonCreateOrgUnit_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_OrgUnitSupportDisabled)
                    return;

                using (NewOrgUnitDialog dlg = new NewOrgUnitDialog())
                {
                    // Setting Owner keeps the dialog above the hosting form.
                    dlg.Owner = this.ParentForm;

                    if (dlg.ShowDialog() != DialogResult.OK)
                        return;

                    Chromeleon.Common.UserManagement.Data.OrgUnit orgUnit = new Chromeleon.Common.UserManagement.Data.OrgUnit();
                    orgUnit.Name = dlg.OrgUnitName;
                    orgUnit.Description = dlg.OrgUnitDescription;
                    // After the dialog returns OK, the name and description are handed to the
                    // editor. The node is then refreshed, which also reloads this list.
                    Editor.CreateOrgUnit(orgUnit);
                    if (Plugin != null)
                        Plugin.RefreshData();
                }
            }
            catch (Exception ex)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void toolStripButtonDismountOrgUnit_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_OrgUnitSupportDisabled)
                    return;

                // The designer sets MultiSelect to false, so at most one row is selected and index
                // 0 is that row.
                if (listViewOrgUnits.SelectedItems.Count < 1)
                {
                    MessageBox.Show(this.ParentForm, Properties.Resources.ERR_PLEASE_SELECT_ORGUNIT, Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName);
                    return;
                }

                Chromeleon.Common.UserManagement.Data.OrgUnit selectedOrgUnit = listViewOrgUnits.SelectedItems[0].Tag as Chromeleon.Common.UserManagement.Data.OrgUnit;

                if (selectedOrgUnit == null)
                {
                    // Reached when the selected row's Tag is not an OrgUnit. The text is the
                    // no-selection message prefixed with an asterisk.
                    MessageBox.Show(this.ParentForm, "*" + Properties.Resources.ERR_PLEASE_SELECT_ORGUNIT, Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName);
                    return;
                }

                if (selectedOrgUnit.IsCommonOrgUnit)
                {
                    MessageBox.Show(this.ParentForm, Properties.Resources.ERR_CANNOT_DISMOUNT_COMMON_ORGUNIT, Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName);
                    return;
                }

                // The lockout check runs before the confirmation prompt, so the user is never
                // asked to confirm a dismount that will be refused.
                if (IsLockingOutByDismount(selectedOrgUnit))
                {
                    string privilegeName = Chromeleon.Common.UserManagement.Core.Privileges.GetPrivilegeName("ManageUserDatabase");
                    string message = string.Format(Properties.Resources.ERR_LOCKED_OUT_BY_DISMOUNT_ORGUNIT, privilegeName);
                    MessageBox.Show(this.ParentForm, message, Properties.Resources.ERR_LOCKOUT_DIALOG_CAPTION);
                    return;
                }

                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, Mivotor.AdminConsole.UserManager.Properties.Resources.ASK_DISMOUNT_ORGUNIT, selectedOrgUnit.Name);

                DialogResult dlgResult =
                    MessageBox.Show(
                        this.ParentForm,
                        msg,
                        Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName,
                        MessageBoxButtons.YesNo
                        );

                if (dlgResult != DialogResult.Yes)
                    return;

                // Reached only on Yes. No or closing the box returns above with nothing changed.
                Editor.DismountOrgUnit(selectedOrgUnit.Id);

                if (Plugin != null)
                    Plugin.RefreshData();
            }
            catch (Exception ex)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// Collects the ids of the unit's roles and passes them with the "ManageUserDatabase"
        /// privilege to GetPrivilegeMembers. It returns true when no active common user's Id is a
        /// key in the result. Example: with roles {r1, r2}, a result keyed only by r1, and active
        /// common users u1 and u2, neither user Id is a key, so it returns true and the dismount is
        /// refused.
        /// </summary>
        private bool IsLockingOutByDismount(Chromeleon.Common.UserManagement.Data.OrgUnit unit)
        {
            var roles = from role in Editor.GetRoleListOfOrgUnit(unit.Id).Cast<Chromeleon.Common.UserManagement.Data.Role>()
                        select role.Id;
            // A unit with no roles returns false at once, and the dismount continues to the
            // confirmation.
            if (!roles.Any()) return false;

            var privilegedRoles = Mivotor.AdminConsole.UserManager.Common.Helpers.GetPrivilegeMembers("ManageUserDatabase", roles);
            var users = Mivotor.AdminConsole.UserManager.Common.Helpers.GetAllActiveCommonUsers();
            // TrueForAll on an empty list is true, so with no active common users this reports a
            // lockout.
            return users.TrueForAll(d => !privilegedRoles.ContainsKey(d.Id));
        }

        private void toolStripButtonMountOrgUnit_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_OrgUnitSupportDisabled)
                    return;

                IEnumerable<Mivotor.Chromeleon.Common.UserManagement.Data.MountOrgUnitContext> unmountedOrgUnits = Editor.GetUnmoutedOrgUnits();

                // A null or empty result shows a message and never opens the selection dialog.
                if (unmountedOrgUnits == null || !unmountedOrgUnits.Any())
                {
                    MessageBox.Show(this.ParentForm, Properties.Resources.ERR_NO_MOUNTABLE_ORGUNITS, Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName);
                    return;
                }

                using (MountOrgUnitSelectionDialog dlg = new MountOrgUnitSelectionDialog())
                {
                    dlg.Owner = this.ParentForm;

                    dlg.UnmountedOrgUnits = unmountedOrgUnits;
                    if (DialogResult.OK != dlg.ShowDialog())
                        return;

                    Chromeleon.Common.UserManagement.Data.MountOrgUnitContext mountContext = dlg.SelectedOrgUnit;

                    // OK with no selection ends quietly, without mounting.
                    if (mountContext == null)
                        return;

                    // A conflicting mount goes ahead only when the conflicts dialog closes with
                    // OK. Any other result returns before the editor is called.
                    if (mountContext.HasMountConflicts)
                    {
                        using (MountOrgUnitConflictsDialog conflictDlg = new MountOrgUnitConflictsDialog())
                        {
                            conflictDlg.Owner = this.ParentForm;

                            conflictDlg.MountContext = mountContext;
                            if (DialogResult.OK != conflictDlg.ShowDialog())
                                return;
                        }
                    }

                    // The confirmation text uses the context returned by the editor, not the one
                    // picked in the dialog.
                    Chromeleon.Common.UserManagement.Data.MountOrgUnitContext mountedCtx = Editor.MountOrgUnit(mountContext);
                    // The refresh runs before the message box, so the list already shows the new
                    // unit behind it.
                    if (Plugin != null)
                        Plugin.RefreshData();
                    string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Properties.Resources.ORGUNIT_MOUNTED_1, mountedCtx.OrgUnitName);
                    MessageBox.Show(this.ParentForm, msg, Chromeleon.Common.UserManagement.Logon.LogonData.ApplicationName);
                }
            }
            catch (Exception ex)
            {
                Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex);
            }
        }

      
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-registered components and is null when none were
            // registered.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Save images set here for the three action buttons are overwritten in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrgUnitsMainControl));
            this.listViewOrgUnits = new System.Windows.Forms.ListView();
            this.columnHeaderOrgUnit = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.labelOrgUnitsNotSupported = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonCreateOrgUnit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonMountOrgUnit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDismountOrgUnit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewOrgUnits
            // 
            this.listViewOrgUnits.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderOrgUnit,
            this.columnHeaderDescription});
            resources.ApplyResources(this.listViewOrgUnits, "listViewOrgUnits");
            this.listViewOrgUnits.FullRowSelect = true;
            this.listViewOrgUnits.MultiSelect = false;
            this.listViewOrgUnits.Name = "listViewOrgUnits";
            this.listViewOrgUnits.UseCompatibleStateImageBehavior = false;
            this.listViewOrgUnits.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderOrgUnit
            // 
            resources.ApplyResources(this.columnHeaderOrgUnit, "columnHeaderOrgUnit");
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // labelOrgUnitsNotSupported
            // 
            resources.ApplyResources(this.labelOrgUnitsNotSupported, "labelOrgUnitsNotSupported");
            this.labelOrgUnitsNotSupported.Name = "labelOrgUnitsNotSupported";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonCreateOrgUnit,
            this.toolStripButtonMountOrgUnit,
            this.toolStripButtonDismountOrgUnit,
            this.toolStripButtonHelp});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonCreateOrgUnit
            // 
            this.toolStripButtonCreateOrgUnit.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonCreateOrgUnit, "toolStripButtonCreateOrgUnit");
            this.toolStripButtonCreateOrgUnit.Name = "toolStripButtonCreateOrgUnit";
            this.toolStripButtonCreateOrgUnit.Click += new System.EventHandler(this.toolStripButtonCreateOrgUnit_Click);
            // 
            // toolStripButtonMountOrgUnit
            // 
            this.toolStripButtonMountOrgUnit.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonMountOrgUnit, "toolStripButtonMountOrgUnit");
            this.toolStripButtonMountOrgUnit.Name = "toolStripButtonMountOrgUnit";
            this.toolStripButtonMountOrgUnit.Click += new System.EventHandler(this.toolStripButtonMountOrgUnit_Click);
            // 
            // toolStripButtonDismountOrgUnit
            // 
            this.toolStripButtonDismountOrgUnit.Image = global::Mivotor.AdminConsole.UserManager.Properties.Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonDismountOrgUnit, "toolStripButtonDismountOrgUnit");
            this.toolStripButtonDismountOrgUnit.Name = "toolStripButtonDismountOrgUnit";
            this.toolStripButtonDismountOrgUnit.Click += new System.EventHandler(this.toolStripButtonDismountOrgUnit_Click);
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
            // OrgUnitsMainControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listViewOrgUnits);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.labelOrgUnitsNotSupported);
            this.Name = "OrgUnitsMainControl";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
