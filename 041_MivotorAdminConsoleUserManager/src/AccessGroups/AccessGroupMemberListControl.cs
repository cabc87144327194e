/*
 * Shows the users who may belong to the selected access group as a checked list, with current
 * members pre-checked, and reports whether the check marks differ from the stored membership.
 * Setting AccessGroup or receiving a user-access event marks the list dirty. The list is then
 * rebuilt at once if the control is visible, or otherwise on the next OnActivate. While it is
 * rebuilt, m_Initializing keeps the code's own check changes from counting as edits. OldMemberList
 * gives the stored member ids and NewMemberList the currently checked ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
	internal class AccessGroupMemberListControl : EditControlBase
	{
		#region fields

		private AccessGroup m_AccessGroup;
		private AccessGroupMemberList m_Members;
		/// <summary>
		/// True when the items shown may not match the current group or user data;
		/// HasSomethingChanged reports no change while it is set.
		/// </summary>
		private bool m_ListDirty;
		/// <summary>
		/// Set only for the duration of ListMembers so check events raised while filling the list
		/// are ignored.
		/// </summary>
		private bool m_Initializing;

		#endregion

		public AccessGroupMemberListControl()
		{
			InitializeComponent();
			CmUserAccess.UserChanged += CmUserAccess_UserChanged;
			CmUserAccess.AccessGroupListChanged += CmUserAccess_AccessGroupListChanged;
		}

		#region UserGroup

		public AccessGroup AccessGroup
		{
			get { return m_AccessGroup; }
			set
			{
				// Assigning the same group again does nothing, so pending check-mark edits
				// survive.
				if (m_AccessGroup == value) return;
				m_AccessGroup = value;
				ModifiedState = false;
				m_ListDirty = true;
				// A hidden control defers the rebuild to OnActivate, which sees m_ListDirty.
				if (Visible) ListMembers();
			}
		}

		#endregion

		#region Members

		public IEnumerable<Guid> OldMemberList
		{
			get
			{
				// Null until a listing has run, and again after listing with no group set.
				if (m_Members == null) return null;
				return m_Members.UserIds;
			}
		}
		public IEnumerable<Guid> NewMemberList
		{
			get { return listViewMembers.CheckedIds; }
		}

		public override HelpTopicId HelpTopic
		{
			get { return HelpTopicId.UserMgr_Group_Members; }
		}

		#region Handling the list control

		private AdminConsole.UserManager.Common.UserManagementEditor Editor
		{
			get { return AdminConsoleServices.GetService<AdminConsole.UserManager.Common.UserManagementEditor>(); }
		}

		private void ListMembers()
		{
			m_Initializing = true;
			try
			{
				// temporarily deactivate sorting
				listViewMembers.ListViewItemSorter = null;

				// Get the member list.
				m_Members = AccessGroup != null ? CmUserAccess.GetAccessGroupMembers(AccessGroup.Id) : null;

				// Used as a set of member ids for fast lookup; the stored value is never read.
				var members = new Dictionary<Guid, int>();
				if (m_Members != null)
					foreach (var id in m_Members.UserIds)
						members[id] = 1;

				// add all other members with check marks set as necessary
				var items = new List<ItemCheckList.Item>();
				foreach (var user in CmUserAccess.UserListAllOrgUnits)
				{
					// Users outside the group's org unit are still listed if they are current
					// members, so an existing membership can be unchecked.
					if (DisplayThisUser(user, members))
					{
						var isMember = members.ContainsKey(user.Id);
						var item = new ItemCheckList.Item(user.Id, UserDisplayName(user), user.FullName, isMember);
						items.Add(item);
					}
				}
				// Any ItemChecked raised while items are assigned is skipped by
				// listViewMembers_ItemChecked because m_Initializing is still true.
				listViewMembers.CheckItems = items;
				// Cleared before UpdateModifiedState so that the dirty flag alone does not
				// suppress the check.
				m_ListDirty = false;
				UpdateModifiedState();
			}
			finally
			{
				m_Initializing = false;
				// Sorting is restored in finally, with the list acting as its own comparer, so a
				// failed lookup still leaves the list sortable.
				listViewMembers.ListViewItemSorter = listViewMembers;
			}
		}
		private string UserDisplayName(UserData user)
		{
			if (AccessGroup == null)
				return user.Name;
			// Make it clear if you are dealing with a user in a different organization
			// In case of the access group "Common": always display orgunit names
			if (AccessGroup.OrgUnit == user.OrgUnit)
				return user.Name;
			OrgUnit orgUnit = Editor.FindOrgUnit(user.OrgUnit);
			string orgUnitName = (orgUnit != null) ? orgUnit.Name ?? string.Empty :
				user.OrgUnit.ToString();
			return orgUnitName + @"\" + user.Name;
		}
		/// <summary>
		/// The rules are tried in order: common-unit users, then current members, then everyone if
		/// the group belongs to the common unit, then users in the group's own unit.
		/// </summary>
		private bool DisplayThisUser(UserData user, Dictionary<Guid, int> members)
		{
			// Always show common users
			if (user.OrgUnit == OrgUnit.CommonOrgUnit.Id)
				return true;
			// Always show current members of the access group
			if (members.ContainsKey(user.Id))
				return true;
			if (AccessGroup != null)
			{
				// Show everyone in the "Common" access group
				if (AccessGroup.OrgUnit == OrgUnit.CommonOrgUnit.Id)
					return true;
				// The user is in the same group as the access group
				if (AccessGroup.OrgUnit == user.OrgUnit)
					return true;
			}
			return false;
		}
		#endregion

		#region Change tracking

		/// <summary>
		/// Counts ids in each direction of the set difference. With stored members {A,B} and
		/// checked {B,C}, C counts as added and A as removed, so the result is true.
		/// </summary>
		public override bool HasSomethingChanged()
		{
			// Ignore changes that occur while applying changes to the list
			if (m_ListDirty || m_Initializing) return false;
			if (m_AccessGroup != null && m_Members != null)
			{
				var beforeEdit = m_Members.UserIds;
				var afterEdit = listViewMembers.CheckedIds;
				var addedMembers = new List<Guid>(Helpers.Remove(afterEdit, beforeEdit));
				var removedMembers = new List<Guid>(Helpers.Remove(beforeEdit, afterEdit));
				if (addedMembers.Count > 0 || removedMembers.Count > 0)
					return true;
			}
			return base.HasSomethingChanged();
		}

		#endregion

		#endregion
		#region Public interface

		/// <summary>
		/// Rebuilds only if something changed while the control was inactive.
		/// </summary>
		public override void OnActivate()
		{
			base.OnActivate();
			if (m_ListDirty)
				ListMembers();
		}

		#endregion

		#region Events
		/// <summary>
		/// Check changes made by the user update the modified state at once.
		/// </summary>
		private void listViewMembers_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (!m_Initializing)
				UpdateModifiedState();
		}
		private void CmUserAccess_UserListChanged(object sender, UserListEventArgs e)
		{
			m_ListDirty = true;
		}

		/// <summary>
		/// This only marks the list as stale; it is rebuilt on the next group change or activation.
		/// </summary>
		private void CmUserAccess_UserChanged(object sender, FullUserDataEventArgs e)
		{
			m_ListDirty = true;
		}

		private void CmUserAccess_AccessGroupListChanged(object sender, AccessGroupListEventArgs e)
		{
			m_ListDirty = true;
		}

		#endregion
		#region Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private IContainer components;
		private ItemCheckList listViewMembers;
		private Label label1;
		private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderFullName;

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AccessGroupMemberListControl));
			this.listViewMembers = new ItemCheckList();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFullName = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listViewMembers
			// 
			resources.ApplyResources(this.listViewMembers, "listViewMembers");
			this.listViewMembers.CheckBoxes = true;
			this.listViewMembers.Columns.AddRange(new[] {
            this.columnHeaderName,
            this.columnHeaderFullName});
			this.listViewMembers.FullRowSelect = true;
			this.listViewMembers.Name = "listViewMembers";
			this.listViewMembers.UseCompatibleStateImageBehavior = false;
			this.listViewMembers.View = System.Windows.Forms.View.Details;
			this.listViewMembers.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewMembers_ItemChecked);
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderFullName
			// 
			resources.ApplyResources(this.columnHeaderFullName, "columnHeaderFullName");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// AccessGroupMemberListControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listViewMembers);
			this.Name = "AccessGroupMemberListControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
