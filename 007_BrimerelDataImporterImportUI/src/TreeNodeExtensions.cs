using System;
using System.Windows.Forms;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Extensions on the tree node.
    /// </summary>
    internal static class TreeNodeExtensions
    {
        /// <summary>
        /// Invalidates this tree node to have it redrawn.
        /// </summary>
        public static void Invalidate(this TreeNode node)
        {
            TreeView treeView = node.TreeView;
            if (treeView != null)
            {
                if (treeView.InvokeRequired)
                {
                    // Re-runs on the UI thread and blocks the caller until the redraw request is
                    // made.
                    Action<TreeNode> invokeAction = Invalidate;
                    treeView.Invoke(invokeAction, node);
                }
                else
                {
                    var bounds = node.Bounds;
                    // Bounds start at the node's text. Moving X to 0 also repaints the indent and
                    // image to the left, while the width stays the same.
                    bounds.X = 0;
                    treeView.Invalidate(bounds);
                }
            }
        }

        /// <summary>
        /// Sets the image index from a given key. Necessary because the async update of the images can raise exceptions.
        /// </summary>
        /// <param name="node">The node.</param>
        public static void SetIndexFromKey(this TreeNode node, string key)
        {
            TreeView treeView = node.TreeView;
            if (treeView != null)
            {
                // invoke if needed
                if (treeView.InvokeRequired)
                {
                    Action<TreeNode, string> invokeAction = SetIndexFromKey;
                    treeView.Invoke(invokeAction, node, key);
                }
                else
                {
                    // remember local copy because of possible race conditions
                    var imageList = treeView.ImageList;
                    // Without an image list, the node's indices are left untouched.
                    if (imageList != null)
                    {
                        // IndexOfKey gives -1 for an unknown key, and that -1 is assigned as is.
                        var indx = imageList.Images.IndexOfKey(key);
                        node.ImageIndex = indx;
                        node.SelectedImageIndex = indx;
                    }
                }
            }
        }
    }
}
