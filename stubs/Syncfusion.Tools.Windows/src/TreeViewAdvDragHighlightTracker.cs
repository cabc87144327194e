// Stand-in for Syncfusion.Windows.Forms.Tools.TreeViewAdvDragHighlightTracker (Syncfusion.Tools.Windows):
// while something is dragged over a tree, it marks the node under the mouse and tells whether the drop
// falls above, on or below it (the upper and lower quarter of the node's row, or the edge sensitivities
// in pixels, are above and below); a handler may restrict the positions allowed on a node, and a node
// the mouse rests on for the wait time is expanded.
using System;
using System.Drawing;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum TreeViewDropPositions
    {
        None,
        AboveNode,
        OnNode,
        BelowNode,
    }

    public class QueryAllowedPositionsEventArgs : EventArgs
    {
        public QueryAllowedPositionsEventArgs(TreeNodeAdv highlightNode, TreeViewDropPositions allowedPositions)
        {
            HighlightNode = highlightNode;
            AllowedPositions = allowedPositions;
            ShowSelectionHighlight = true;
        }

        public TreeNodeAdv HighlightNode { get; private set; }

        /// <summary>The drop position allowed on the node (None: no drop).</summary>
        public TreeViewDropPositions AllowedPositions { get; set; }

        public bool ShowSelectionHighlight { get; set; }
    }

    public delegate void QueryAllowedPositionsEventHandler(object sender, QueryAllowedPositionsEventArgs e);

    public class TreeViewAdvDragHighlightTracker
    {
        private readonly TreeViewAdv m_Tree;
        private TreeNodeAdv m_Node;
        private TreeNodeAdv m_RestingNode;
        private DateTime m_RestingSince;

        /// <summary>Asked for each node the mouse is over, with the position it falls on.</summary>
        public event QueryAllowedPositionsEventHandler QueryAllowedPositionsForNode;

        /// <summary>The height in pixels at a node's top that means above it (negative: a quarter of the row).</summary>
        public int EdgeSensitivityOnTop { get; set; } = -1;

        /// <summary>The height in pixels at a node's bottom that means below it (negative: a quarter of the row).</summary>
        public int EdgeSensitivityAtBottom { get; set; } = -1;

        /// <summary>Milliseconds the mouse rests on a collapsed node before it is expanded (0: never).</summary>
        public int WaitTimeBeforeExpand { get; set; }

        public TreeViewAdvDragHighlightTracker(TreeViewAdv tree)
        {
            m_Tree = tree;
        }

        public TreeViewDropPositions DropPosition { get; private set; }

        public TreeNodeAdv HighlightNode
        {
            get { return m_Node; }
        }

        /// <param name="node">The node under the mouse, or null.</param>
        /// <param name="clientPoint">The mouse position in the tree's client coordinates.</param>
        public void SetHighlightNode(TreeNodeAdv node, Point clientPoint)
        {
            ClearHighlightNode();
            if (node != m_RestingNode)
            {
                m_RestingNode = node;
                m_RestingSince = DateTime.Now;
            }
            if (node == null)
            {
                return;
            }
            m_Node = node;
            Rectangle bounds = node.Bounds;
            int quarter = bounds.Height / 4;
            int top = EdgeSensitivityOnTop < 0 ? quarter : EdgeSensitivityOnTop;
            int bottom = EdgeSensitivityAtBottom < 0 ? quarter : EdgeSensitivityAtBottom;
            if (clientPoint.Y < bounds.Top + top)
            {
                DropPosition = TreeViewDropPositions.AboveNode;
            }
            else if (clientPoint.Y >= bounds.Bottom - bottom)
            {
                DropPosition = TreeViewDropPositions.BelowNode;
            }
            else
            {
                DropPosition = TreeViewDropPositions.OnNode;
            }
            bool highlight = true;
            if (QueryAllowedPositionsForNode != null)
            {
                var args = new QueryAllowedPositionsEventArgs(node, DropPosition);
                QueryAllowedPositionsForNode(this, args);
                DropPosition = args.AllowedPositions;
                highlight = args.ShowSelectionHighlight && DropPosition != TreeViewDropPositions.None;
            }
            if (WaitTimeBeforeExpand > 0 && !node.IsExpanded && node.Nodes.Count > 0
                && (DateTime.Now - m_RestingSince).TotalMilliseconds >= WaitTimeBeforeExpand)
            {
                node.Expand();
            }
            if (highlight)
            {
                node.NodeFont = new Font(m_Tree.Font, FontStyle.Underline);
            }
        }

        public void ClearHighlightNode()
        {
            if (m_Node != null)
            {
                m_Node.NodeFont = null;
            }
            m_Node = null;
            DropPosition = TreeViewDropPositions.None;
        }
    }
}
