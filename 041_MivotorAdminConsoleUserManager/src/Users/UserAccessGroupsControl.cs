/*
 * Shows the access groups that apply to the user being edited as a checked list and writes the
 * ticked set back to that user. UpdateListItems rebuilds the list on load, on activation and
 * whenever the user changes, using DisplayThisGroup to filter and GroupDisplayName to label each
 * row. While it runs, m_Initializing mutes the tick handler. Ticks made after load recompute
 * ModifiedState through HasSomethingChanged, which compares the ticked ids with the original
 * user's groups. CheckForValidInputAndUpdateData copies the ticks into User before the base check
 * runs.
 */
using System;
using System.Collections.Generic;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using System.Windows.Forms;

namespace Mivotor.AdminConsole.UserManager.Users
{
    internal class UserAccessGroupsControl : EditUserControlBase
    {
        /// <summary>
        /// True only while UpdateListItems refills the list, so the ItemChecked events raised by
        /// filling it don't recompute the modified state row by row.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// Set in OnLoad, so ticks raised before the control has loaded are ignored.
        /// </summary>
        private bool m_IsLoaded;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private ItemCheckList listViewAccessGroups;
        private ColumnHeader columnHeaderName;
        private ColumnHeader columnHeaderInfo;

        public UserAccessGroupsControl()
        {
            InitializeComponent();
        }

        public override HelpTopicId HelpTopic => HelpTopicId.UserMgr_User_AccessGroups;

        private void UpdateListItems()
        {
            m_Initializing = true;
            try
            {
                listViewAccessGroups.Items.Clear();

                if (User == null)
                {
                    return;
                }

                // A null group source leaves the list empty, the same as having no user.
                IEnumerable<AccessGroup> groups = AccessGroups;

                if (groups == null)
                {
                    return;
                }

                List<ItemCheckList.Item> items = new List<ItemCheckList.Item>();

                foreach (AccessGroup @group in groups)
                {
                    // Show globals and access groups of the same org unit as the user.
                    if (DisplayThisGroup(group))
                    {
                        // Each row carries the group id, display text, description, the user's
                        // current membership and the group object itself, which
                        // HasSomethingChanged later reads back by id.
                        ItemCheckList.Item item = new ItemCheckList.Item(
                            @group.Id,
                            GroupDisplayName(@group),
                            @group.Description,
                            User.IsAccessGroupMember(@group.Id),
                            @group);

                        items.Add(item);
                    }
                }

                listViewAccessGroups.CheckItems = items;

                listViewAccessGroups.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
            finally
            {
                // Reset in finally so every exit, including the early returns, leaves the control
                // reacting to ticks again with its modified state matching the rebuilt list.
                m_Initializing = false;
                ModifiedState = HasSomethingChanged();
            }
        }

        /// <summary>
        /// Groups in the user's own org unit, or shown when there is no user, get their bare name.
        /// Others are prefixed with the owning unit's name, or its id text if the editor can't find
        /// it, as in "Lab\Analysts". A null unit name gives "\Analysts".
        /// </summary>
        private string GroupDisplayName(AccessGroup group)
        {
            if (User == null)
            {
                return group.Name;
            }

            if (User.OrgUnit == group.OrgUnit)
            {
                return group.Name;
            }

            OrgUnit orgUnit = Editor.FindOrgUnit(group.OrgUnit);

            return (orgUnit == null ? group.OrgUnit.ToString() : orgUnit.Name ?? string.Empty) + @"\" + group.Name;
        }

        /// <summary>
        /// Common-unit groups are always shown, and every group is shown for a user in the common
        /// unit. Groups from another unit appear only if the user already belongs to them, so that
        /// membership stays in the list and is kept when CheckedIds is written back.
        /// </summary>
        private bool DisplayThisGroup(AccessGroup group)
        {
            if (group.OrgUnit == Chromeleon.Common.UserManagement.Data.OrgUnit.CommonOrgUnit.Id)
            {
                return true;
            }

            if (User != null)
            {
                if (User.OrgUnit == Chromeleon.Common.UserManagement.Data.OrgUnit.CommonOrgUnit.Id)
                {
                    return true;
                }

                if (group.OrgUnit == User.OrgUnit)
                {
                    return true;
                }

                if (User.IsAccessGroupMember(group.Id))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_IsLoaded = true;

            UpdateListItems();
        }

        public override void OnActivate()
        {
            base.OnActivate();
            UpdateListItems();
        }

        protected override void OnUserChanged()
        {
            base.OnUserChanged();
            UpdateListItems();
        }

        public override bool CheckForValidInputAndUpdateData()
        {
            // Applying first means the base check sees the ticked groups, not the stale ones.
            ApplyChangesTo(User);
            return base.CheckForValidInputAndUpdateData();
        }

        public override bool HasSomethingChanged()
        {
            // These are the ticked groups, keyed by id.
            IDictionary<Guid, AccessGroup> groups = listViewAccessGroups.GetItemTagDictionary<AccessGroup>(true, false);

            if (OriginalUser != null)
            {
                List<Guid> originalGroups = new List<Guid>(OriginalUser.AccessGroups);

                // Comparing counts and then checking containment catches swaps too. With original
                // {A,B} and ticked {A,C}, the counts match but B is missing, so the result is
                // true.
                if (originalGroups.Count != groups.Count)
                {
                    return true;
                }

                foreach (Guid id in originalGroups)
                {
                    if (!groups.ContainsKey(id))
                    {
                        return true;
                    }
                }
            }

            // With no original user, or with matching sets, the base class decides.
            return base.HasSomethingChanged();
        }

        public override void ApplyChangesTo(FullUserData user)
        {
            base.ApplyChangesTo(user);

            // This replaces the whole membership list with the ticked ids.
            user.AccessGroups = listViewAccessGroups.CheckedIds;
        }

        private void listViewAccessGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Ticks raised before load or during a rebuild are ignored. UpdateListItems sets the
            // state itself when it finishes.
            if (!m_IsLoaded || m_Initializing)
            {
                return;
            }

            ModifiedState = HasSomethingChanged();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserAccessGroupsControl));
            label1 = new Label();
            listViewAccessGroups = new ItemCheckList();
            columnHeaderName = new ColumnHeader();
            columnHeaderInfo = new ColumnHeader();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // listViewAccessGroups
            // 
            resources.ApplyResources(listViewAccessGroups, "listViewAccessGroups");
            listViewAccessGroups.CheckBoxes = true;
            listViewAccessGroups.Columns.AddRange(new ColumnHeader[] { columnHeaderName, columnHeaderInfo });
            listViewAccessGroups.FullRowSelect = true;
            listViewAccessGroups.Name = "listViewAccessGroups";
            listViewAccessGroups.UseCompatibleStateImageBehavior = false;
            listViewAccessGroups.View = View.Details;
            listViewAccessGroups.ItemChecked += new ItemCheckedEventHandler(listViewAccessGroups_ItemChecked);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderInfo
            // 
            resources.ApplyResources(columnHeaderInfo, "columnHeaderInfo");
            // 
            // UserAccessGroupsControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(listViewAccessGroups);
            Controls.Add(label1);
            Name = "UserAccessGroupsControl";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
