using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

namespace Brimerel.DataImporter.ImportUI
{
    internal static class TreeViewAdvExtensions
    {
        /// <summary>The get selected nodes of the specified tree view</summary>
        /// <param name="treeView">The tree view parent</param>
        /// <returns>A sequence of selected tree nodes</returns>
        public static IEnumerable<TreeNodeAdv> GetSelectedNodes(this TreeViewAdv treeView)
        {
            return treeView.SelectedNodes.Cast<TreeNodeAdv>().Select(node => node);
        }

        /// <summary>The move up.</summary>
        /// <param name="nodes">The nodes to move up</param>
        /// <param name="places">The places you want nodes to be moved up by</param>
        public static void MoveUp(this IEnumerable<TreeNodeAdv> nodes, uint places = 1)
        {
            var ordered = from node in nodes orderby node.Index select node;
            ordered.Move(-(int)places);
        }

        /// <summary>The move down.</summary>
        /// <param name="nodes">The nodes to move down</param>
        /// <param name="places">The places you want nodes to be moved down by</param>
        public static void MoveDown(this IEnumerable<TreeNodeAdv> nodes, uint places = 1)
        {
            var ordered = from node in nodes orderby node.Index descending select node;
            ordered.Move((int)places);
        }

        /// <summary>The move.</summary>
        /// <param name="nodes">The nodes to move</param>
        /// <param name="offset">The offset.</param>
        private static void Move(this IEnumerable<TreeNodeAdv> nodes, int offset)
        {
            if (offset == 0)
            {
                return;
            }

            TreeNodeAdv[] cached = nodes.ToArray();
            IDictionary<TreeNodeAdv, int> moves = new Dictionary<TreeNodeAdv, int>();
            TreeViewAdv view = null;
            foreach (TreeNodeAdv node in cached)
            {
                if (view == null)
                {
                    view = node.TreeView;
                }

                int oldIndex = node.Index;
                // Every target index is taken from the positions before any node is removed; for
                // example, with offset -1, nodes at 2 and 3 go to 1 and 2.
                int newIndex = oldIndex + offset;
                moves.Add(node, newIndex);
            }

            // This ordering only decides the order in which the moved nodes are selected again
            // afterwards.
            if (offset > 0)
            {
                Array.Sort(cached, (a, b) => a.Index < b.Index ? 1 : a.Index > b.Index ? -1 : 0);
            }
            else
            {
                Array.Sort(cached, (a, b) => a.Index < b.Index ? -1 : a.Index > b.Index ? 1 : 0);
            }

            foreach (KeyValuePair<TreeNodeAdv, int> move in moves)
            {
                TreeNodeAdv node = move.Key;
                int newIndex = move.Value;
                TreeNodeAdv parent = node.Parent;

                node.Remove();
                // A node is put back under the parent it was taken from, so each node moves only
                // among its own siblings.
                parent.Nodes.Insert(newIndex, node);
            }

            if (view != null)
            {
                // Selection is replaced with the moved nodes so the same items stay selected at
                // their new places.
                view.SelectedNodes.Clear();
                view.SelectedNodes.AddRange(cached);
            }
        }

        public static void SetUpDownControlsEnabled(this IEnumerable<TreeNodeAdv> selectedNodes, ToolStripItem moveUpControl, ToolStripItem moveDownControl)
        {
            TreeNodeAdv[] selected = selectedNodes.ToArray();
            // With nothing selected the buttons keep their current state.
            if (selected.Length == 0)
                return;

            var first = selected.Min(n => n.Index);
            var last = selected.Max(n => n.Index);
            // The count is taken from the first node's parent; the down limit is checked against
            // each node's own siblings.
            var parent = selected[0].Parent;
            var count = parent.Nodes.Count;

            // Up is allowed unless a selected node is already first; down unless one is already
            // last.
            moveUpControl.Enabled = first > 0;
            moveDownControl.Enabled = last < count - 1 && selected.All(n => n.Index < n.Parent.Nodes.Count - 1);
        }
    }
}
