using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Brimerel.DataImport.Utilities;
using ImportService = Brimerel.DataImport.Utilities.ImportService;


namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// The node class for the status treeview.
    /// </summary>
    internal class ProgressDialogTreeNode : TreeNode
    {
        // structures and methods for scrolling the tree; see KnowledgeBaseArticle #314122
        // note that SetScrollInfo does not work as of Windows 8; it's SendMessage or nothing
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// WM_HSCROLL with SB_LEFT moves the horizontal scroll bar fully to the left.
        /// </summary>
        private const int WmHscroll = 0x0114; // 276
        private const int SbLeft = 6; // values for wParam

        // Fields --------------------------------------------------------------------
        private readonly AnimatedImageList m_AnimatedImageList;

        private readonly ImportService.ImportTask m_Task;

        private bool m_HasErrors;
        private bool m_HasInfo;
        private bool m_HasWarnings;

        // Ctor --------------------------------------------------------------------
        public ProgressDialogTreeNode(ImportService.ImportTask task, AnimatedImageList animatedImageList)
        {
            m_Task = task;
            m_AnimatedImageList = animatedImageList;
            Text = m_Task.Name;

            SetKey("Pending");
        }

        // Properties --------------------------------------------------------------------
        public Guid Guid
        {
            get { return m_Task.Guid; }
        }

        public ImportService.ImportTask Task
        {
            get { return m_Task; }
        }

        /// <summary>
        /// Gets if this node or at least one of its children has errors.
        /// </summary>
        public bool HasErrors
        {
            get { return m_HasErrors; }
        }

        // Methods ------------------------------------------------------------------
        /// <summary>
        /// Adds an error-child to this node.
        /// </summary>
        public void AddError(string text)
        {
            // These flags are never cleared, so completion reflects every message added since the
            // node was created.
            m_HasErrors = true;
            AddChild(text, "Error");
        }

        /// <summary>
        /// Adds an info-child to this node.
        /// </summary>
        public void AddInfo(string text)
        {
            m_HasInfo = true;
            AddChild(text, "Info");
        }

        /// <summary>
        /// Adds a warning-child to this node.
        /// </summary>
        public void AddWarning(string text)
        {
            m_HasWarnings = true;
            AddChild(text, "Warning");
        }

        /// <summary>
        /// Adds a child to this node.
        /// </summary>
        /// <param name="text">The text of the node</param>
        /// <param name="key">The image key</param>
        private void AddChild(string text, string key)
        {
            TreeNode node = new TreeNode(text);
            Nodes.Add(node);
            node.ImageKey = key;
            node.SelectedImageKey = key;
            // The child is added to Nodes before this call, so ShowNode can reach the TreeView.
            ShowNode(node);
        }

        /// <summary>
        /// Changes the look of this node to reflect that it is completed.
        /// </summary>
        /// <param name="success">Set this to true if the completion can be reported as success.</param>
        public void SetComplete(bool success = false)
        {
            // Errors take precedence over warnings, warnings over info, and info over success.
            // Passing true only lets an info-only node show Success; it never hides errors or
            // warnings.
            if (m_HasErrors)
                SetKey("Error");
            else if (m_HasWarnings)
                SetKey("Warning");
            else if (m_HasInfo && !success)
                SetKey("Info");
            else
                SetKey("Success");
            ShowNode(this);
        }

        /// <summary>
        /// Changes the look of this node to reflect that the import is in progress.
        /// </summary>
        public void SetInProgress()
        {
            SetKey("InProgress");
            ShowNode(this);
        }

        /// <summary>
        /// Ensures that the contents of the specified node are visible, scrolling the tree view and expanding nodes as necessary.
        /// Also scrolls the node to the left edge of the tree view.
        /// </summary>
        /// <param name="node">The node.</param>
        public static void ShowNode(TreeNode node)
        {
            // EnsureVisible expands the parents and scrolls vertically. The message that follows
            // then resets the horizontal position, and it is skipped for nodes not in a tree.
            node.EnsureVisible();
            var treeView = node.TreeView;
            if (treeView != null) SendMessage(treeView.Handle, WmHscroll, SbLeft, 0);
        }

        /// <summary>
        /// Sets the key for the image.
        /// </summary>
        /// <param name="key">The key.</param>
        private void SetKey(string key)
        {
            // A node not yet in a TreeView, as during construction, is left unchanged.
            if (TreeView != null)
            {
                // invoke if needed
                if (TreeView.InvokeRequired)
                {
                    // Invoke blocks the background thread until this method has run again on the
                    // UI thread.
                    Action<string> invokeAction = SetKey;
                    TreeView.Invoke(invokeAction, key);
                }
                else
                {
                    // pause and resume updating. Otherwise there may be errors due to the async update of the images.
                    m_AnimatedImageList.PauseUpdating();
                    // Image updating is paused so the animated list cannot change images while
                    // both keys are being set.
                    ImageKey = key;
                    SelectedImageKey = key;
                    m_AnimatedImageList.ResumeUpdating();
                }
            }
        }
    }
}
