// Stand-in for Syncfusion.Windows.Forms.Tools.TreeViewAdvDragHighlightTracker (Syncfusion.Tools.Windows):
// while something is dragged over a tree, it marks the node under the mouse and tells whether the drop
// falls above, on or below it (the upper and lower quarter of the node's row are above and below).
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

    public class TreeViewAdvDragHighlightTracker
    {
        private readonly TreeViewAdv m_Tree;
        private TreeNodeAdv m_Node;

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
            if (node == null)
            {
                return;
            }
            m_Node = node;
            Rectangle bounds = node.Bounds;
            int quarter = bounds.Height / 4;
            if (clientPoint.Y < bounds.Top + quarter)
            {
                DropPosition = TreeViewDropPositions.AboveNode;
            }
            else if (clientPoint.Y >= bounds.Bottom - quarter)
            {
                DropPosition = TreeViewDropPositions.BelowNode;
            }
            else
            {
                DropPosition = TreeViewDropPositions.OnNode;
            }
            node.NodeFont = new Font(m_Tree.Font, FontStyle.Underline);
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
