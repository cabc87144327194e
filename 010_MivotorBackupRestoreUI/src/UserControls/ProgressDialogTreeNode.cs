/*
 * A tree node for one step of a progress dialog. It collects error, warning and info messages as
 * child nodes. When the step completes, it picks its own image from the most severe kind recorded.
 * Each change scrolls the affected node into view.
 */
using System;
using System.Windows.Forms;
using Mivotor.BackupRestore.UI.Utils;

namespace Mivotor.BackupRestore.UI.UserControls
{
    internal class ProgressDialogTreeNode : TreeNode
    {
        private static readonly IntPtr SbLeft = new IntPtr(6);
        private const int WmHscroll = 276;
        /// <summary>
        /// Set only by the Add methods and never cleared here, so SetComplete counts every message
        /// added since construction.
        /// </summary>
        private bool m_HasErrors;
        private bool m_HasInfo;
        private bool m_HasWarnings;

        public ProgressDialogTreeNode(string name)
        {
            Text = name;
            SetKey("InProgress");
        }

        internal void AddError(string text)
        {
            m_HasErrors = true;
            AddChild(text, "Error");
        }

        internal void AddInfo(string text)
        {
            m_HasInfo = true;
            AddChild(text, "Info");
        }

        internal void AddWarning(string text)
        {
            m_HasWarnings = true;
            AddChild(text, "Warning");
        }

        private void AddChild(string text, string key)
        {
            var node = new TreeNode(text);
            Nodes.Add(node);
            node.ImageKey = key;
            node.SelectedImageKey = key;
            ShowNode(node);
        }

        /// <summary>
        /// Errors outrank warnings, which outrank info. For example, one warning plus two info
        /// children gives Warning, and no children gives Success.
        /// </summary>
        internal void SetComplete()
        {
            // get the right key
            if (m_HasErrors)
                SetKey("Error");
            else if (m_HasWarnings)
                SetKey("Warning");
            else if (m_HasInfo)
                SetKey("Info");
            else
                SetKey("Success");

            ShowNode(this);
        }

        internal void SetInProgress()
        {
            SetKey("InProgress");
            ShowNode(this);
        }

        /// <summary>
        /// Brings the node into view, then sends the tree view a Win32 horizontal-scroll message to
        /// its left edge.
        /// </summary>
        private static void ShowNode(TreeNode node)
        {
            node.EnsureVisible();

            var parent = node.TreeView;
            if (parent != null)
                NativeMethods.SendMessage(parent.Handle, WmHscroll, SbLeft, IntPtr.Zero);
        }

        /// <summary>
        /// Re-invokes itself through Invoke to run on the tree view's UI thread. While the node is
        /// not in a tree view, no key is set.
        /// </summary>
        private void SetKey(string key)
        {
            if (TreeView != null)
            {
                if (TreeView.InvokeRequired)
                {
                    Action<string> action = SetKey;
                    TreeView.Invoke(action, key);
                }
                else
                    ImageKey = SelectedImageKey = key;
            }
        }
    }
}
