using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Utilities;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
    /// <summary>
    /// A save-dialog tree node whose check state is kept consistent with its parents and children,
    /// with changes reported through the owning dialog's m_ChangingCheckStatesMyself flag.
    /// </summary>
    internal class SaveDialogTreeNode : LidorSystems.IntegralUI.Lists.TreeListViewNode
    {
        readonly FullSaveDialog m_Owner;

        public SaveDialogTreeNode(FullSaveDialog owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            m_Owner = owner;
            CurrentState = TreeNodeVisualizationState.Ok;
        }

        public TreeNodeVisualizationState CurrentState { get; set; }

        public FrameValidationError DisplayedError { get; set; }
        /// <summary>
        /// Gets a value indicating if an image, such as a warning or error indicator, would be
        /// displayed for this node.
        /// </summary>
        public bool HasImageRecursive
        {
            get
            {
                // Only the Warning state counts here, so a node showing any other state adds no
                // image unless a descendant is in Warning.
                return CurrentState == TreeNodeVisualizationState.Warning
                    || Nodes.Cast<SaveDialogTreeNode>().Any(n => n.HasImageRecursive);
            }
        }

        public string InnerStatusText { get; set; }

        /// <summary>
        /// Expand all collapsed nodes in the path to this node.
        /// </summary>
        internal void ExpandAncestors()
        {
            var parentNode = this.Parent;
            while (parentNode != null)
            {
                parentNode.Expand();
                parentNode = parentNode.Parent;
            }
        }

        internal void ToggleCheckState(bool isSystemAction)
        {
            // The previous flag value is saved and restored rather than reset to false, so nested
            // calls from SetCheckState or PropagateCheckChange keep the outer call's flag.
            bool oldValue = m_Owner.m_ChangingCheckStatesMyself;
            try
            {
                // A user action leaves the flag alone, so the owner sees the change as
                // user-driven.
                if (isSystemAction)
                    m_Owner.m_ChangingCheckStatesMyself = true;

                switch (CheckState)
                {
                    case CheckState.Checked:
                        CheckState = CheckState.Unchecked;
                        break;
                    case CheckState.Unchecked:
                    // Indeterminate goes to Checked, so one toggle of a partly checked parent
                    // selects the whole subtree.
                    case CheckState.Indeterminate:
                        CheckState = CheckState.Checked;
                        break;
                    default:
                        CheckState = CheckState.Unchecked;
                        break;
                }
            }
            finally
            {
                if (isSystemAction)
                    m_Owner.m_ChangingCheckStatesMyself = oldValue;
            }
        }

        internal void SetCheckState(System.Windows.Forms.CheckState checkState, bool propagate)
        {
            bool oldValue = m_Owner.m_ChangingCheckStatesMyself;
            try
            {
                // Set unconditionally, so both the direct change and the propagation are marked as
                // made by the dialog itself.
                m_Owner.m_ChangingCheckStatesMyself = true;

                CheckState = checkState;
                if (propagate)
                    PropagateCheckChange();
            }
            finally
            {
                m_Owner.m_ChangingCheckStatesMyself = oldValue;
            }
        }

        internal void PropagateCheckChange()
        {
            bool oldValue = m_Owner.m_ChangingCheckStatesMyself;
            try
            {
                m_Owner.m_ChangingCheckStatesMyself = true;

                // My children should get my new state. When I am a leaf, my own check
                // state determines the check state of all my children (the current state
                // of the parent is irrelevant); when I am a parent node, my own check
                // state is computed so it is always 'consistent' with my children, and
                // if my state is indeterminate, my children shouldn't get that state!
                CopyNodeCheckStateToChildren();

                // Parents are walked bottom-up, so each ancestor is recomputed only after the
                // level below it has its final state.
                for (SaveDialogTreeNode parent = Parent as SaveDialogTreeNode
                    ; parent != null
                    ; parent = parent.Parent as SaveDialogTreeNode)
                {
                    // Check if the parent node should be Checked, Unchecked, or
                    // Indeterminate based on the current check state of its children.
                    parent.UpdateNodeCheckStateFromChildren();
                }
            }
            finally
            {
                m_Owner.m_ChangingCheckStatesMyself = oldValue;
            }
        }

        internal void SetCheckState(bool check, bool propagate)
        {
            SetCheckState(check ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked, propagate);
        }

        private void UpdateNodeCheckStateFromChildren()
        {
            // A leaf keeps its own state; with no children every count would be zero and the node
            // would wrongly become Unchecked.
            if (Nodes.Count < 1)
                return;

            int checkedCount = 0;
            int uncheckedCount = 0;
            int indeterminateCount = 0;

            foreach (TreeListViewNode childNode in Nodes)
            {
                switch (childNode.CheckState)
                {
                    case CheckState.Checked:
                        checkedCount++;
                        break;
                    case CheckState.Unchecked:
                        uncheckedCount++;
                        break;
                    default:
                        indeterminateCount++;
                        break;
                }
            }

            // Example: 2 Unchecked children give Unchecked, 3 Checked give Checked, 1 Checked and
            // 1 Unchecked give Indeterminate. Any Indeterminate child always makes the parent
            // Indeterminate.
            if (checkedCount == 0 && indeterminateCount == 0)
            {
                // All children are unchecked
                CheckState = CheckState.Unchecked;

            }
            else if (uncheckedCount == 0 && indeterminateCount == 0)
            {
                // All children are checked
                CheckState = CheckState.Checked;

            }
            else
            {
                CheckState = CheckState.Indeterminate;
            }
        }

        private void CopyNodeCheckStateToChildren()
        {
            var nodeCheckState = CheckState;
            // An Indeterminate node has no single state to hand down, so its children keep their
            // mixed states.
            if (nodeCheckState == CheckState.Indeterminate)
                return;

            foreach (SaveDialogTreeNode childNode in Nodes)
            {
                // Always copy the node's check state to the child, because a new subtree
                // can now be displayed, but wasn't when the node was last checked.
                childNode.CheckState = nodeCheckState;

                // Recursively propograte new state to grand-children and lower
                childNode.CopyNodeCheckStateToChildren();
            }
        }
    }
}
