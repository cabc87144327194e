/*
 * Check-box tree of history operations: top-level group rows, each with its operation rows, built
 * from Cm6HistoryConstants. The CheckedOperations and UncheckedOperations properties read or write
 * the selection as sets of operation ids, walking the tree recursively. Group rows show Checked,
 * Unchecked or Indeterminate based on their children. A user click on a group pushes its state
 * down to the children, and a click on an operation recomputes its parent. Programmatic state
 * changes go through SetNodeCheckState, whose flag makes OnAfterCheck skip them.
 * CheckedOperationsChanged is raised once per user check and once per setter call.
 */
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// A tree list view containing the history operations.
    /// </summary>
    internal class HistoryOperationsTreeListView : TreeListView
    {
        /// <summary>
        /// Set while SetNodeCheckState changes a node, so OnAfterCheck does not cascade or raise
        /// the event for each programmatic change.
        /// </summary>
        private bool m_ChangingCheckStatesMyself;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HistoryOperationsTreeListView()
        {
            this.Header = true;
            this.Footer = false;
            TreeListViewColumn column = new TreeListViewColumn();
            column.HeaderText = Resources.CM6_HISTORY_OPERATIONS_HEADER_TEXT;
            column.FooterText = string.Empty;
            // Starting width only; FillTree later auto-sizes every column to its texts.
            column.Width = 500;
            this.Columns.Add(column);

            this.CheckBoxes = true;

            this.CheckBoxStyle.CheckedImage = Resources.TreeListView_CheckedCheckState;
            this.CheckBoxStyle.IndeterminateImage = Resources.TreeListView_IndeterminateCheckState;
            this.CheckBoxStyle.UncheckedImage = Resources.TreeListView_UncheckedCheckState;
            // The button size follows the checked image, so the three state images are expected to
            // share one size.
            this.CheckBoxStyle.ButtonSize = this.CheckBoxStyle.CheckedImage.Size;
        }

        /// <summary>
        /// Fills the tree.
        /// </summary>
        public void FillTree()
        {
            this.FillTree(true);
        }

        /// <summary>
        /// Fills the tree.
        /// </summary>
        /// <param name="allNodesChecked">determines whether all nodes
        /// are checked by default.</param>
        public void FillTree(bool allNodesChecked)
        {
            // Rebuilds the tree from scratch: earlier check states are lost, so callers restore a
            // selection through the properties afterwards.
            this.Nodes.Clear();
            foreach (string groupId in Cm6HistoryConstants.AllHistoryOperationGroups)
            {
                TreeListViewNode groupNode = new TreeListViewNode();
                groupNode.Text = Cm6HistoryConstants.GetLocalizedOperationGroupName(groupId);
                // The tag separates group rows from operation rows; GetOperationId returns null
                // for groups, so only operation ids reach the result sets.
                groupNode.Tag = new ItemTag { IsGroup = true, Id = groupId };
                groupNode.Checked = allNodesChecked;
                this.Nodes.Add(groupNode);
                IEnumerable<string> opids = Cm6HistoryConstants.GetOperationGroupMembers(groupId);
                foreach (string opid in opids)
                {
                    TreeListViewNode node = new TreeListViewNode();
                    node.Text = Cm6HistoryConstants.GetLocalizedOperationName(opid);
                    node.Tag = new ItemTag { IsGroup = false, Id = opid };
                    node.Checked = allNodesChecked;
                    groupNode.Nodes.Add(node);
                }
            }

            foreach (TreeListViewColumn column in this.Columns)
            {
                this.AutoSizeColumn(column);
            }
        }

        /// <summary>
        /// Gets or sets the checked operations.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public IEnumerable<string> CheckedOperations
        {
            get
            {
                // The dictionary is used as a set: value 1 is a dummy, and an id appearing under
                // two groups is returned once.
                Dictionary<string, int> result = new Dictionary<string, int>();
                foreach (TreeListViewNode node in this.Nodes)
                {
                    AddCheckedNodesToDict(result, node);
                }

                return result.Keys;
            }
            set
            {
                Dictionary<string, int> checkedOperations = new Dictionary<string, int>();
                // A null value counts as an empty set, so every operation ends up unchecked; ids
                // not present in the tree are ignored.
                if (value != null)
                {
                    foreach (string op in value)
                    {
                        checkedOperations[op] = 1;
                    }
                }

                foreach (TreeListViewNode node in this.Nodes)
                {
                    CheckNode(checkedOperations, node, true);
                }

                // Raised once for the whole update, because the per-node changes are suppressed by
                // m_ChangingCheckStatesMyself.
                this.OnCheckedOperationsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the unchecked operations.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        public IEnumerable<string> UncheckedOperations
        {
            get
            {
                Dictionary<string, int> result = new Dictionary<string, int>();
                foreach (TreeListViewNode node in this.Nodes)
                {
                    AddUncheckedNodesToDict(result, node);
                }

                return result.Keys;
            }
            set
            {
                // Mirror of the CheckedOperations setter: listed ids become unchecked and all
                // others checked, so null or empty checks every operation.
                Dictionary<string, int> unheckedOperations = new Dictionary<string, int>();
                if (value != null)
                {
                    foreach (string op in value)
                    {
                        unheckedOperations[op] = 1;
                    }
                }

                foreach (TreeListViewNode node in this.Nodes)
                {
                    CheckNode(unheckedOperations, node, false);
                }

                this.OnCheckedOperationsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the operation id for the node.
        /// </summary>
        private static string GetOperationId(TreeListViewNode node)
        {
            // Returns null for a missing node, a node without an ItemTag, or a group row; callers
            // treat null as "not an operation".
            if (node == null)
                return null;

            ItemTag data = node.Tag as ItemTag;
            if (data == null)
                return null;

            if (data.IsGroup)
                return null;

            return data.Id;
        }

        /// <summary>
        /// Adds the checked nodes to the dictionary.
        /// </summary>
        private static void AddCheckedNodesToDict(Dictionary<string, int> dict, TreeListViewNode node)
        {
            // Group rows are visited for their children but never contribute an id themselves.
            if (node.Checked)
            {
                string opId = GetOperationId(node);
                if (opId != null)
                    dict[opId] = 1;
            }

            foreach (TreeListViewNode n in node.Nodes)
            {
                AddCheckedNodesToDict(dict, n);
            }
        }

        /// <summary>
        /// Adds the unchecked nodes to the dictionary.
        /// </summary>
        private static void AddUncheckedNodesToDict(Dictionary<string, int> dict, TreeListViewNode node)
        {
            if (!node.Checked)
            {
                string opId = GetOperationId(node);
                if (opId != null)
                    dict[opId] = 1;
            }

            foreach (TreeListViewNode n in node.Nodes)
            {
                AddUncheckedNodesToDict(dict, n);
            }
        }

        /// <summary>
        /// Checks the node.
        /// </summary>
        private void CheckNode(Dictionary<string, int> dict, TreeListViewNode node, bool check)
        {
            // Children are processed first so a group's state is computed from their final states.
            foreach (TreeListViewNode n in node.Nodes)
            {
                CheckNode(dict, n, check);
            }

            if (!object.ReferenceEquals(GetOperationId(node), null))
            {
                // An operation in the set gets the given state, all others get the opposite; for
                // example with check false and set {"A"}, A is unchecked and every other operation
                // checked.
                if (dict.ContainsKey(GetOperationId(node)))
                {
                    this.SetNodeCheckState(node, check ? CheckState.Checked : CheckState.Unchecked);
                }
                else
                {
                    this.SetNodeCheckState(node, check ? CheckState.Unchecked : CheckState.Checked);
                }
            }
            else
            {
                // Group rows are not compared with the set; their state is derived from their
                // children.
                this.UpdateGroupNodeCheckState(node);
            }
        }

        /// <summary>
        /// Sets the checked state of a node.
        /// </summary>
        private void SetNodeCheckState(TreeListViewNode node, CheckState checkState)
        {
            try
            {
                // Setting CheckState triggers OnAfterCheck; the flag set here makes that handler
                // return at once.
                m_ChangingCheckStatesMyself = true;
                node.CheckState = checkState;
            }
            finally
            {
                m_ChangingCheckStatesMyself = false;
            }
        }

        /// <summary>
        /// Updates the checked state of a group node.
        /// </summary>
        private void UpdateGroupNodeCheckState(TreeListViewNode node)
        {
            int checkedCount = 0;
            int uncheckedCount = 0;
            foreach (TreeListViewNode child in node.Nodes)
            {
                if (child.Checked)
                    checkedCount++;
                else
                    uncheckedCount++;
            }

            // Example: two of three children checked gives Indeterminate; a group with no children
            // counts as none checked and becomes Unchecked.
            if (checkedCount == 0)
            {
                this.SetNodeCheckState(node, CheckState.Unchecked);
                return;
            }
            if (uncheckedCount == 0)
            {
                this.SetNodeCheckState(node, CheckState.Checked);
                return;
            }
            this.SetNodeCheckState(node, CheckState.Indeterminate);
        }

        /// <summary>
        /// Toggles the checked state of a node.
        /// </summary>
        private void ToggleCheckState(TreeListViewNode node)
        {
            if (node == null)
                return;

            // Sets CheckState directly without the suppress flag, so OnAfterCheck handles it like
            // a user click and propagates to group or children. Indeterminate toggles to Checked.
            switch (node.CheckState)
            {
                case CheckState.Checked:
                    node.CheckState = CheckState.Unchecked;
                    break;
                case CheckState.Unchecked:
                case CheckState.Indeterminate:
                    node.CheckState = CheckState.Checked;
                    break;
                default:
                    node.CheckState = CheckState.Unchecked;
                    break;
            }
        }


        protected override void OnAfterCheck(ObjectEventArgs e)
        {
            TreeListViewNode node = e.Object as TreeListViewNode;
            if (node == null)
                return;

            // Programmatic changes stop here, before base.OnAfterCheck and before the event.
            if (m_ChangingCheckStatesMyself)
                return;

            ItemTag data = node.Tag as ItemTag;
            if (data == null)
                return;

            // A group click copies its new state to every child; an operation click recomputes its
            // parent, which assumes every operation row sits under a group, as FillTree builds it.
            if (data.IsGroup)
            {
                CheckState state = node.CheckState;
                foreach (TreeListViewNode n in node.Nodes)
                {
                    this.SetNodeCheckState(n, state);
                }
            }
            else
            {
                this.UpdateGroupNodeCheckState(node.Parent);
            }

            base.OnAfterCheck(e);

            this.OnCheckedOperationsChanged(EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Space:
                    // Only a plain Space toggles; with Control, Alt or Shift held the key does
                    // nothing here.
                    if (!e.Control && !e.Alt && !e.Shift)
                    {
                        if (this.SelectedNode != null)
                        {
                            this.ToggleCheckState(this.SelectedNode);
                        }
                        else
                        {
                            // Falls back to the focused node when nothing is selected;
                            // ToggleCheckState ignores a null node.
                            this.ToggleCheckState(this.FocusedNode);
                        }
                    }
                    break;
            }
        }

        #region ' Event CheckedOperationsChanged '

        /// <summary>
        /// Backing delegate for the explicit CheckedOperationsChanged accessors below.
        /// </summary>
        private EventHandler m_CheckedOperationsChanged;

        protected virtual void OnCheckedOperationsChanged(EventArgs e)
        {
            m_CheckedOperationsChanged?.Invoke(this, e);
        }

        public event EventHandler CheckedOperationsChanged
        {
            add { m_CheckedOperationsChanged += value; }
            remove { m_CheckedOperationsChanged -= value; }
        }

        #endregion

        #region ' class ItemTag '

        /// <summary>
        /// IsGroup marks a group row; Id holds either the group id or the operation id.
        /// </summary>
        private class ItemTag
        {
            public bool IsGroup { get; set; }
            public string Id { get; set; }
        }

        #endregion
    }
}
