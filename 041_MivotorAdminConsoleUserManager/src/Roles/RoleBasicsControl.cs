/*
 * Edits the general settings of one role: its name, its description, its checked privileges and,
 * where allowed, its organizational unit. Setting Role reloads the text boxes, the privilege tree
 * and the org-unit selector with m_Initializing raised, so the change events caused by loading are
 * not counted as edits; later user changes call UpdateModifiedState. The owning editor reads
 * ModifiedRole to get a new Role built from the inputs, asks HasSomethingChanged whether it
 * differs from the loaded role, and calls CheckForValidInputAndUpdateData before saving. The
 * org-unit controls are shown or hidden by moving the privilege section up or down by an offset
 * measured once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;
using LidorSystems.IntegralUI.Lists;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    /// <summary>
    /// ModifiedState and UpdateModifiedState are not declared here and come from EditControlBase;
    /// RoleEditControl creates this control as its first sub-page.
    /// </summary>
    internal class RoleBasicsControl : EditControlBase
    {
        #region private fields
        /// <summary>
        /// The role as loaded; this control never changes it, so HasSomethingChanged compares the
        /// inputs against it and ModifiedRole takes its Id and, when needed, its org unit from it.
        /// </summary>
        private Role m_Role;
        /// <summary>
        /// True while code fills the inputs; the change handlers test it so that loading a role
        /// does not mark the page modified.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// Starts true because the designed layout shows the org-unit controls;
        /// ShowOrganizationalUnitControls uses it to shift the layout only on a real change, so the
        /// offset is never applied twice in the same direction.
        /// </summary>
        private bool m_OrgUnitControlsVisible = true;
        /// <summary>
        /// Height of the org-unit row, e.g. labelOrgUnit.Top 60 and labelPrivileges.Top 95 give 35
        /// pixels.
        /// </summary>
        private int m_SpaceOfOrgUnitControls;
        #endregion

        #region Constructor
        public RoleBasicsControl()
        {
            InitializeComponent();
            // Replaces the literal header texts set in InitializeComponent with resource strings.
            treeListViewPrivileges.Columns[0].HeaderText = Properties.Resources.PRIVILEGE_TREE_COLUMN_HEADER_PRIVILEGE;
            treeListViewPrivileges.Columns[1].HeaderText = Properties.Resources.PRIVILEGE_TREE_COLUMN_HEADER_DESCRIPTION;

            // Measured here, before anything can hide the org-unit controls and shift the layout.
            m_SpaceOfOrgUnitControls = labelPrivileges.Top - labelOrgUnit.Top;
        }
        #endregion

        #region public interface
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Role Role
        {
            get
            {
                return m_Role;
            }
            set
            {
                // Assigning the current role again returns early, leaving the inputs and the
                // modified state as they are.
                if (m_Role == value)
                {
                    return;
                }
                m_Role = value;
                // A newly assigned role starts unmodified.
                ModifiedState = false;
                // In the designer the role is only stored; the calls below read services and logon
                // data.
                if (!DesignMode)
                {
                    EnableDisableControls();
                    FillPrivilegeListBox();
                    // Loading the name fires textBoxRoleName_TextChanged, which validates even
                    // while initializing; clearing here means a freshly loaded role shows no name
                    // error until the user edits it.
                    errorProviderRoleName.Clear();
                    UpdateOrgUnitControl();
                }
            }
        }
        /// <summary>
        /// Builds a new Role from the current inputs with the loaded role's Id; it needs a loaded
        /// role, since m_Role.Id is read.
        /// </summary>
        public Role ModifiedRole
        {
            get
            {
                var privilegeNames = treeListViewPrivileges.CheckedPrivileges;
                var roleName = textBoxRoleName.Text;
                var roleDescription = textBoxRoleDescription.Text;
                var roleInModificantion = new Role(roleName, privilegeNames, m_Role.Id) { Description = roleDescription };
                // If the org unit cannot be changed, the loaded role's unit is kept, so a hidden
                // selector never changes it.
                if (CanChangeOrgUnit)
                {
                    roleInModificantion.OrgUnit = orgUnitSelectionControl.SelectedOrgUnitId;
                }
                else
                {
                    roleInModificantion.OrgUnit = m_Role.OrgUnit;
                }
                return roleInModificantion;
            }
        }
        #endregion

        #region Overrides
        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.UserMgr_Role_General;
            }
        }
        #endregion

        #region private properties
        /// <summary>
        /// Resolved from the admin console services on every access.
        /// </summary>
        private UserManagementEditor Editor
        {
            get
            {
                return AdminConsoleServices.GetService<UserManagementEditor>();
            }
        }
        /// <summary>
        /// True only when the logged-on org unit is the common one, the editor has org units
        /// enabled and a role is loaded; e.g. with another active org unit it is false and the
        /// selector stays hidden.
        /// </summary>
        private bool CanChangeOrgUnit
        {
            get
            {
                if (LogonData.ActiveOrgUnitId != UserManagerConst.COMMON_ORG_UNIT_ID)
                {
                    return false;
                }
                if (!Editor.AreOrgUnitsEnabled)
                {
                    return false;
                }
                if (m_Role == null)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// With no role, the inputs are disabled and blanked; otherwise they are enabled and filled
        /// from the role. The privilege checks are set separately in FillPrivilegeListBox.
        /// </summary>
        private void EnableDisableControls()
        {
            m_Initializing = true;
            try
            {
                if (m_Role == null)
                {
                    textBoxRoleName.Enabled = false;
                    textBoxRoleName.Text = string.Empty;

                    textBoxRoleDescription.Enabled = false;
                    textBoxRoleDescription.Text = string.Empty;

                    treeListViewPrivileges.Enabled = false;

                    // The return still runs the finally block, so m_Initializing is reset on this
                    // path too.
                    return;
                }

                textBoxRoleName.Enabled = true;
                textBoxRoleName.Text = m_Role.Name;

                textBoxRoleDescription.Enabled = true;
                textBoxRoleDescription.Text = m_Role.Description;

                treeListViewPrivileges.Enabled = true;
            }
            finally
            {
                m_Initializing = false;
            }
        }

        /// <summary>
        /// Sets the checked privileges from the role, or passes null when there is none, with
        /// m_Initializing raised so AfterCheck does not count the load as an edit.
        /// </summary>
        private void FillPrivilegeListBox()
        {
            m_Initializing = true;
            try
            {
                if (m_Role == null)
                {
                    treeListViewPrivileges.CheckedPrivileges = null;
                }
                else
                {
                    treeListViewPrivileges.CheckedPrivileges = m_Role.Privileges;
                }
            }
            finally
            {
                m_Initializing = false;
            }
        }
        #endregion

        /// <summary>
        /// Compares name, org unit, description, then the privileges as sets. E.g. original {A, B}
        /// and checked {A, C}: B is missing, so true; original {A} and checked {A, C}: the loop
        /// passes with i = 1 but the count is 2, so true. The order of checking does not matter.
        /// </summary>
        public override bool HasSomethingChanged()
        {
            var rolename = textBoxRoleName.Text;
            var rolenameOriginal = m_Role.Name;
            if (rolename != rolenameOriginal)
            {
                return true;
            }

            // The org unit counts only when it can be changed, matching ModifiedRole, which
            // otherwise keeps the original unit.
            if (CanChangeOrgUnit && orgUnitSelectionControl.SelectedOrgUnitId != m_Role.OrgUnit)
            {
                return true;
            }

            var description = textBoxRoleDescription.Text;
            var descriptionOriginal = m_Role.Description;
            if (description != descriptionOriginal)
            {
                return true;
            }

            // Used as a set; Dictionary.Add throws if the tree returns the same privilege twice.
            var checkedPrivilegesHash = new Dictionary<string, string>();
            foreach (var checkedPrivilege in treeListViewPrivileges.CheckedPrivileges)
            {
                checkedPrivilegesHash.Add(checkedPrivilege, checkedPrivilege);
            }

            // Counts original privileges, each already found among the checked ones; equal counts
            // then mean both sets are the same.
            var i = 0;
            foreach (var privilege in m_Role.Privileges)
            {
                if (!checkedPrivilegesHash.ContainsKey(privilege))
                {
                    return true;
                }
                i++;
            }
            if (i != checkedPrivilegesHash.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates the name with AccessGroup.IsValidAccessGroupName and shows or clears the error
        /// icon next to the name box, returning whether the name is valid.
        /// </summary>
        private bool CheckValidNameAndUpdateErrorState()
        {
            var name = textBoxRoleName.Text;
            if (!AccessGroup.IsValidAccessGroupName(name))
            {
                errorProviderRoleName.SetError(textBoxRoleName, Properties.Resources.ERR_INVALID_ROLE_NAME);
                return false;
            }
            errorProviderRoleName.Clear();
            return true;
        }

        /// <summary>
        /// Name first, then lockout; on a lockout this method shows its own message box, and
        /// RoleEditControl.DoSaveChanges then shows its general cannot-save message as well.
        /// </summary>
        public override bool CheckForValidInputAndUpdateData()
        {
            var nameIsValid = CheckValidNameAndUpdateErrorState();
            if (!nameIsValid)
            {
                return false;
            }

            if (!CheckNotLockingOut())
            {
                // Gets the privilege name shown in the lockout message.
                var privilegeName = Privileges.GetPrivilegeName("ManageUserDatabase");
                var message = String.Format(Properties.Resources.ERR_LOCKED_OUT_BY_REMOVING_PRIVILEGE_FROM_ROLE, privilegeName);
                MessageBox.Show(ParentForm, message, Properties.Resources.ERR_LOCKOUT_DIALOG_CAPTION);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True if the role did not have ManageUserDatabase, still has it checked, or
        /// Helpers.IsOverallAdminLeftExceptOneRole returns true for this role's Id; false only when
        /// that privilege is being removed and the helper returns false.
        /// </summary>
        private bool CheckNotLockingOut()
        {
            if (!m_Role.HasPrivilege("ManageUserDatabase"))
            {
                return true;
            }
            foreach (var privilege in treeListViewPrivileges.CheckedPrivileges)
            {
                if (privilege == "ManageUserDatabase")
                {
                    return true;
                }
            }
            if (Helpers.IsOverallAdminLeftExceptOneRole(m_Role.Id))
            {
                return true;
            }
            return false;
        }

        #region event-handling
        /// <summary>
        /// Validation runs on every change, including loads; the Role setter clears the error
        /// afterwards.
        /// </summary>
        private void textBoxRoleName_TextChanged(object sender, EventArgs e)
        {
            if (!m_Initializing)
            {
                UpdateModifiedState();
            }
            CheckValidNameAndUpdateErrorState();
        }

        private void textBoxRoleDescription_TextChanged(object sender, EventArgs e)
        {
            if (!m_Initializing)
            {
                UpdateModifiedState();
            }
        }

        private void treeListViewPrivileges_AfterCheck(object sender, LidorSystems.IntegralUI.ObjectEventArgs e)
        {
            if (!m_Initializing)
            {
                UpdateModifiedState();
            }
        }

        /// <summary>
        /// An error from checking all privileges is reported rather than passed on from the click
        /// handler; the same holds for CheckNone below.
        /// </summary>
        private void buttonCheckAll_Click(object sender, EventArgs e)
        {
            try
            {
                treeListViewPrivileges.CheckAll();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void buttonCheckNone_Click(object sender, EventArgs e)
        {
            try
            {
                treeListViewPrivileges.CheckNone();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }
        #endregion

        private void orgUnitSelectionControl_SelectedOrgUnitIdChanged(object sender, EventArgs e)
        {
            if (!m_Initializing)
            {
                UpdateModifiedState();
            }
        }

        /// <summary>
        /// Hiding moves the privilege label, tree and buttons up by the offset and grows the tree
        /// by it, so its bottom edge stays put; e.g. with 35, a tree at Top 130 and Height 200
        /// becomes Top 95 and Height 235. Showing undoes exactly this.
        /// </summary>
        private void ShowOrganizationalUnitControls(bool show)
        {
            if (m_OrgUnitControlsVisible == show)
            {
                return;
            }
            m_OrgUnitControlsVisible = show;
            orgUnitSelectionControl.Visible = show;
            labelOrgUnitInfo.Visible = show;
            labelOrgUnit.Visible = show;

            if (show)
            {
                treeListViewPrivileges.Height -= m_SpaceOfOrgUnitControls;
                treeListViewPrivileges.Top += m_SpaceOfOrgUnitControls;
                labelPrivileges.Top += m_SpaceOfOrgUnitControls;
                buttonCheckAll.Top += m_SpaceOfOrgUnitControls;
                buttonCheckNone.Top += m_SpaceOfOrgUnitControls;
            }
            else
            {
                treeListViewPrivileges.Height += m_SpaceOfOrgUnitControls;
                treeListViewPrivileges.Top -= m_SpaceOfOrgUnitControls;
                labelPrivileges.Top -= m_SpaceOfOrgUnitControls;
                buttonCheckAll.Top -= m_SpaceOfOrgUnitControls;
                buttonCheckNone.Top -= m_SpaceOfOrgUnitControls;
            }
        }

        /// <summary>
        /// When the unit can be changed, the selector gets the list from CmUserAccess.AllOrgUnits
        /// and then the role's unit before it is shown.
        /// </summary>
        private void UpdateOrgUnitControl()
        {
            if (!CanChangeOrgUnit)
            {
                ShowOrganizationalUnitControls(false);
                return;
            }
            orgUnitSelectionControl.AvailableOrgUnits = CmUserAccess.AllOrgUnits;
            orgUnitSelectionControl.SelectedOrgUnitId = m_Role.OrgUnit;
            ShowOrganizationalUnitControls(true);
        }

        /// <summary>
        /// A single left click on a node's text in the first column toggles its check. Clicks on or
        /// left of the checkbox are left to the tree, and clicks in the description column are
        /// ignored.
        /// </summary>
        private void treeListViewPrivileges_Click(object sender, EventArgs e)
        {
            // Click passes plain EventArgs for non-mouse clicks; those are ignored.
            var me = e as MouseEventArgs;
            if (me == null)
            {
                return;
            }
            if (me.Button != MouseButtons.Left)
            {
                return;
            }
            if (me.Clicks != 1)
            {
                return;
            }

            var tvNode = treeListViewPrivileges.GetNodeAt(me.Location);

            if (tvNode == null)
            {
                return;
            }

            var checkBoxRectangle = tvNode.CheckBoxRect;

            var myX = me.X;
            //handle scroll position
            var x = myX + treeListViewPrivileges.GetScrollPos().X;
            //did user click on checkbox
            if (x <= checkBoxRectangle.Right)
            {
                return;
            }
            var columnWidth = treeListViewPrivileges.Columns[0].Width;
            //did user click to the right of column 1
            if (x >= columnWidth)
            {
                return;
            }

            treeListViewPrivileges.ToggleCheckState(tvNode);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBoxRoleDescription;
        private System.Windows.Forms.Label label3;
        private PrivilegesTreeListView treeListViewPrivileges;
        private System.Windows.Forms.Label labelPrivileges;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ErrorProvider errorProviderRoleName;
        private System.Windows.Forms.TextBox textBoxRoleName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonCheckNone;
        private System.Windows.Forms.Button buttonCheckAll;
        private System.Windows.Forms.Label labelOrgUnitInfo;
        private OrgUnitSelectionControl orgUnitSelectionControl;
        private System.Windows.Forms.Label labelOrgUnit;

        /// <summary>
        /// The components container also owns errorProviderRoleName, which was created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls, applies their localized layout from resources and wires the
        /// event handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RoleBasicsControl));
            var backgroundProcessStyle1 = new LidorSystems.IntegralUI.Style.BackgroundProcessStyle();
            var treeListViewColumn1 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
            var treeListViewColumn2 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
            var watermarkImage1 = new LidorSystems.IntegralUI.Style.WatermarkImage();
            textBoxRoleDescription = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            treeListViewPrivileges = new PrivilegesTreeListView();
            labelPrivileges = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            errorProviderRoleName = new System.Windows.Forms.ErrorProvider(components);
            textBoxRoleName = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            buttonCheckNone = new System.Windows.Forms.Button();
            buttonCheckAll = new System.Windows.Forms.Button();
            labelOrgUnitInfo = new System.Windows.Forms.Label();
            orgUnitSelectionControl = new OrgUnitSelectionControl();
            labelOrgUnit = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)treeListViewPrivileges).BeginInit();
            ((System.ComponentModel.ISupportInitialize)errorProviderRoleName).BeginInit();
            SuspendLayout();
            // 
            // textBoxRoleDescription
            // 
            resources.ApplyResources(textBoxRoleDescription, "textBoxRoleDescription");
            textBoxRoleDescription.Name = "textBoxRoleDescription";
            textBoxRoleDescription.TextChanged += new System.EventHandler(textBoxRoleDescription_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // treeListViewPrivileges
            // 
            resources.ApplyResources(treeListViewPrivileges, "treeListViewPrivileges");
            treeListViewPrivileges.BackgroundProcessStyle = backgroundProcessStyle1;
            treeListViewPrivileges.CheckBoxes = true;
            treeListViewColumn1.FooterRect = (System.Drawing.RectangleF)resources.GetObject("treeListViewColumn1.FooterRect");
            treeListViewColumn1.FooterText = "-";
            treeListViewColumn1.HeaderRect = (System.Drawing.RectangleF)resources.GetObject("treeListViewColumn1.HeaderRect");
            treeListViewColumn1.HeaderText = "Privilege";
            treeListViewColumn1.Width = 178;
            treeListViewColumn2.FooterRect = (System.Drawing.RectangleF)resources.GetObject("treeListViewColumn2.FooterRect");
            treeListViewColumn2.HeaderRect = (System.Drawing.RectangleF)resources.GetObject("treeListViewColumn2.HeaderRect");
            treeListViewColumn2.HeaderText = "Privilege Description";
            treeListViewColumn2.Width = 295;
            treeListViewPrivileges.Columns.AddRange(new object[] { treeListViewColumn1, treeListViewColumn2 });
            // 
            // treeListViewPrivileges.ContentPanel
            // 
            treeListViewPrivileges.ContentPanel.BackColor = System.Drawing.Color.Transparent;
            treeListViewPrivileges.ContentPanel.Location = (System.Drawing.Point)resources.GetObject("treeListViewPrivileges.ContentPanel.Location");
            treeListViewPrivileges.ContentPanel.Name = "";
            treeListViewPrivileges.ContentPanel.Size = (System.Drawing.Size)resources.GetObject("treeListViewPrivileges.ContentPanel.Size");
            treeListViewPrivileges.ContentPanel.TabIndex = (int)resources.GetObject("treeListViewPrivileges.ContentPanel.TabIndex");
            treeListViewPrivileges.ContentPanel.TabStop = false;
            treeListViewPrivileges.Cursor = System.Windows.Forms.Cursors.Default;
            treeListViewPrivileges.DragDropReorder = false;
            treeListViewPrivileges.Footer = false;
            treeListViewPrivileges.Name = "treeListViewPrivileges";
            treeListViewPrivileges.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            treeListViewPrivileges.WatermarkImage = watermarkImage1;
            treeListViewPrivileges.AfterCheck += new LidorSystems.IntegralUI.ObjectEventHandler(treeListViewPrivileges_AfterCheck);
            treeListViewPrivileges.Click += new System.EventHandler(treeListViewPrivileges_Click);
            // 
            // labelPrivileges
            // 
            resources.ApplyResources(labelPrivileges, "labelPrivileges");
            labelPrivileges.Name = "labelPrivileges";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.BackColor = System.Drawing.SystemColors.Info;
            label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            label4.Name = "label4";
            // 
            // errorProviderRoleName
            // 
            errorProviderRoleName.ContainerControl = this;
            // 
            // textBoxRoleName
            // 
            resources.ApplyResources(textBoxRoleName, "textBoxRoleName");
            textBoxRoleName.Name = "textBoxRoleName";
            textBoxRoleName.TextChanged += new System.EventHandler(textBoxRoleName_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // buttonCheckNone
            // 
            resources.ApplyResources(buttonCheckNone, "buttonCheckNone");
            buttonCheckNone.Name = "buttonCheckNone";
            buttonCheckNone.UseVisualStyleBackColor = true;
            buttonCheckNone.Click += new System.EventHandler(buttonCheckNone_Click);
            // 
            // buttonCheckAll
            // 
            resources.ApplyResources(buttonCheckAll, "buttonCheckAll");
            buttonCheckAll.Name = "buttonCheckAll";
            buttonCheckAll.UseVisualStyleBackColor = true;
            buttonCheckAll.Click += new System.EventHandler(buttonCheckAll_Click);
            // 
            // labelOrgUnitInfo
            // 
            resources.ApplyResources(labelOrgUnitInfo, "labelOrgUnitInfo");
            labelOrgUnitInfo.BackColor = System.Drawing.SystemColors.Info;
            labelOrgUnitInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            labelOrgUnitInfo.Name = "labelOrgUnitInfo";
            // 
            // orgUnitSelectionControl
            // 
            resources.ApplyResources(orgUnitSelectionControl, "orgUnitSelectionControl");
            orgUnitSelectionControl.Name = "orgUnitSelectionControl";
            orgUnitSelectionControl.SelectedOrgUnitIdChanged += new System.EventHandler(orgUnitSelectionControl_SelectedOrgUnitIdChanged);
            // 
            // labelOrgUnit
            // 
            resources.ApplyResources(labelOrgUnit, "labelOrgUnit");
            labelOrgUnit.Name = "labelOrgUnit";
            // 
            // RoleBasicsControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(labelOrgUnitInfo);
            Controls.Add(orgUnitSelectionControl);
            Controls.Add(labelOrgUnit);
            Controls.Add(buttonCheckNone);
            Controls.Add(buttonCheckAll);
            Controls.Add(textBoxRoleDescription);
            Controls.Add(label3);
            Controls.Add(treeListViewPrivileges);
            Controls.Add(labelPrivileges);
            Controls.Add(label4);
            Controls.Add(textBoxRoleName);
            Controls.Add(label1);
            Name = "RoleBasicsControl";
            ((System.ComponentModel.ISupportInitialize)treeListViewPrivileges).EndInit();
            ((System.ComponentModel.ISupportInitialize)errorProviderRoleName).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
