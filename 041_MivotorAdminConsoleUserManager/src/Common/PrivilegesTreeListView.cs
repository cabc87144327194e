/*
 * Shows privileges as a two-level tree with check boxes. Each category from
 * Privileges.AllCategories gets a node, and each privilege under it gets a child node whose Tag is
 * the privilege string; category nodes keep a null Tag. Assigning CheckedPrivileges rebuilds the
 * tree and ticks the listed privileges, and reading it collects the Tag strings of the checked
 * nodes. A user's check change reaches OnAfterCheck, which either pushes a category's state down
 * to its privileges or recomputes a category from its children. The code's own changes go through
 * SetNodeCheckState, whose flag makes OnAfterCheck ignore them, so the two cannot feed back into
 * each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Collections;

namespace Mivotor.AdminConsole.UserManager.Common
{
    internal class PrivilegesTreeListView : TreeListView
    {
        /// <summary>
        /// True while this control sets check states itself. OnAfterCheck returns early while it is
        /// set, so programmatic changes neither cascade nor reach the base handler.
        /// </summary>
        private bool m_ChangingCheckStatesMyself;

        public PrivilegesTreeListView()
        {
            this.CheckBoxStyle.CheckedImage = Resources.TreeListView_CheckedCheckState;
            this.CheckBoxStyle.IndeterminateImage = Resources.TreeListView_IndeterminateCheckState;
            this.CheckBoxStyle.UncheckedImage = Resources.TreeListView_UncheckedCheckState;
            // Sizes the check box to the custom images, taking the checked image's size for all
            // three states.
            this.CheckBoxStyle.ButtonSize = this.CheckBoxStyle.CheckedImage.Size;
            this.Footer = false;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<string> CheckedPrivileges
        {
            get
            {
                List<string> privileges = new List<string>();

                string privilege;
                // CheckedNodes may include category nodes. Their null Tag fails the string cast,
                // so they are skipped and only privilege strings are returned.
                foreach (TreeListViewNode node in this.CheckedNodes)
                {
                    privilege = node.Tag as string;
                    if (privilege != null)
                    {
                        privileges.Add(privilege);
                    }
                }

                return privileges;
            }
            set
            {
                // The tree is cleared before the checks below, so a null value or design mode
                // leaves an empty list rather than the previous contents.
                this.Nodes.Clear();

                if (this.DesignMode || value == null)
                {
                    return;
                }

                Dictionary<string, string> privilegesDict = new Dictionary<string, string>();

                foreach (string privilege in value)
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key, so the given
                    // privileges must be distinct. A privilege that is in no category is stored
                    // here but never shown or returned.
                    privilegesDict.Add(privilege, privilege);
                }

                TreeListViewNode categoryNode, privilegeNode;

                foreach (string category in Privileges.AllCategories)
                {
                    categoryNode = new TreeListViewNode();
                    categoryNode.SubItems.Add(
                        new TreeListViewSubItem(
                            Privileges.GetCategoryName(category)));
                    categoryNode.CheckBoxVisible = true;

                    this.Nodes.Add(categoryNode);

                    foreach (string privilege in Privileges.GetCategoryPrivileges(category))
                    {
                        privilegeNode = new TreeListViewNode();
                        privilegeNode.SubItems.Add(
                            new TreeListViewSubItem(
                                Privileges.GetPrivilegeName(privilege)));
                        privilegeNode.SubItems.Add(
                            new TreeListViewSubItem(
                                Privileges.GetPrivilegeDescription(privilege)));
                        // The Tag is what tells a privilege node from a category node in
                        // OnAfterCheck, and it is what CheckedPrivileges reads back.
                        privilegeNode.Tag = privilege;
                        privilegeNode.CheckBoxVisible = true;

                        categoryNode.Nodes.Add(privilegeNode);

                        if (privilegesDict.ContainsKey(privilege))
                        {
                            // Goes through SetNodeCheckState so that OnAfterCheck does not react
                            // to each node while the tree is being built.
                            this.SetNodeCheckState(privilegeNode, CheckState.Checked);
                        }
                        else
                        {
                            this.SetNodeCheckState(privilegeNode, CheckState.Unchecked);
                        }
                    }

                    // Runs after all children exist, so the category shows Checked, Unchecked or
                    // Indeterminate from their final states.
                    UpdateCategoryNodeCheckState(categoryNode);
                }
            }
        }

        public void CheckAll()
        {
            try
            {
                // Both flags are true, so every leaf ends up checked whatever its current state.
                ChangeCheck(this.Nodes, true, true);
            }
            finally
            {
                m_ChangingCheckStatesMyself = false;
            }
        }

        public void CheckNone()
        {
            try
            {
                // Both flags are false, so every leaf ends up unchecked whatever its current
                // state.
                ChangeCheck(this.Nodes, false, false);
            }
            finally
            {
                m_ChangingCheckStatesMyself = false;
            }
        }

        public void CheckReverse()
        {
            try
            {
                // Checked leaves become unchecked and unchecked ones become checked. For example,
                // a category with A checked and B unchecked ends with A unchecked and B checked,
                // and stays Indeterminate.
                ChangeCheck(this.Nodes, false, true);
            }
            finally
            {
                m_ChangingCheckStatesMyself = false;
            }
        }

        private void ChangeCheck(TreeListViewNodeCollection nodes, bool newStateForCheckedNodes, bool newStateForUncheckedNodes)
        {
            foreach (TreeListViewNode node in nodes)
            {
                // A node without children is treated as a leaf and gets its new state from its
                // current one. A node with children is recursed into and then recomputed from
                // them, so categories never receive the flags directly.
                if (node.Nodes.Count == 0)
                {
                    if (node.Checked)
                    {
                        node.Checked = newStateForCheckedNodes;
                    }
                    else
                    {
                        node.Checked = newStateForUncheckedNodes;
                    }
                }
                else
                {
                    ChangeCheck(node.Nodes, newStateForCheckedNodes, newStateForUncheckedNodes);
                    UpdateCategoryNodeCheckState(node);
                }
            }
        }

        private void SetNodeCheckState(TreeListViewNode node, CheckState checkState)
        {
            try
            {
                m_ChangingCheckStatesMyself = true;
                node.CheckState = checkState;
            }
            finally
            {
                m_ChangingCheckStatesMyself = false;
            }
        }

        private void UpdateCategoryNodeCheckState(TreeListViewNode categoryNode)
        {
            // Counts Checked children as checked and every other child as unchecked. Example:
            // three privileges with two checked give counts of 2 and 1, so the category is
            // Indeterminate; a category without children gets 0 and 0 and ends Unchecked.
            int checkedCount = 0;
            int uncheckedCount = 0;
            foreach (TreeListViewNode node in categoryNode.Nodes)
            {
                if (node.Checked)
                {
                    ++checkedCount;
                }
                else
                {
                    ++uncheckedCount;
                }
            }

            if (checkedCount == 0)
            {
                this.SetNodeCheckState(categoryNode, CheckState.Unchecked);
            }
            else if (uncheckedCount == 0)
            {
                this.SetNodeCheckState(categoryNode, CheckState.Checked);
            }
            else
            {
                this.SetNodeCheckState(categoryNode, CheckState.Indeterminate);
            }
        }

        protected override void OnAfterCheck(ObjectEventArgs e)
        {
            TreeListViewNode node = e.Object as TreeListViewNode;
            if (node == null)
            {
                return;
            }

            if (m_ChangingCheckStatesMyself)
            {
                return; // sender is this object itself
            }

            m_ChangingCheckStatesMyself = true;

            // A null Tag marks a category, whose new state is copied unchanged to all its
            // privileges. Otherwise the node is a privilege, and its parent category is
            // recomputed.
            if (node.Tag == null)
            {
                CheckState newState = node.CheckState;
                foreach (TreeListViewNode privilegesNode in node.Nodes)
                {
                    this.SetNodeCheckState(privilegesNode, newState);
                }
            }
            else
            {
                this.UpdateCategoryNodeCheckState(node.Parent);
            }

            m_ChangingCheckStatesMyself = false;
            // Reached only for changes made outside this class's own SetNodeCheckState calls,
            // since those returned above.
            base.OnAfterCheck(e);
        }

        public void ToggleCheckState(TreeListViewNode node)
        {
            if (node == null)
            {
                return;
            }

            CheckState checkState = node.CheckState;
            // Indeterminate counts as not fully checked, so toggling a partly checked category
            // checks it. The assignment is not wrapped in SetNodeCheckState, so OnAfterCheck
            // handles it like a click and cascades it.
            switch(checkState)
            {
                case CheckState.Checked:
                    node.CheckState = CheckState.Unchecked;
                    break;
                case System.Windows.Forms.CheckState.Unchecked:
                case CheckState.Indeterminate:
                    node.CheckState = CheckState.Checked;
                    break;
                default:
                    node.CheckState = CheckState.Unchecked;
                    break;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                case Keys.Space:
                    // Only a plain Space toggles. The selected node is preferred and the focused
                    // node is the fallback, and ToggleCheckState ignores null if neither exists.
                    if (!e.Control && !e.Alt && !e.Shift)
                    {
                        if (this.SelectedNode != null)
                        {
                            this.ToggleCheckState(this.SelectedNode);
                        }
                        else
                        {
                            this.ToggleCheckState(this.FocusedNode);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
