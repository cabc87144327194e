/*
 * Shows a run of steps as tree nodes, where the last root node is the current step. Starting a
 * step appends a node, marks it in progress and animates the shared progress image. ImageAnimator
 * frame callbacks put each new frame into image slot 0 and repaint the current node's row on the
 * UI thread. Engine notifications are moved to the UI thread and added to the current node as
 * error, warning or info entries.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;

namespace Mivotor.BackupRestore.UI.UserControls
{
    internal  partial class ProgressTreeControl : UserControl
    {
        /// <summary>
        /// The in-progress image is added first, so it sits at index 0; OnFrameChanged overwrites
        /// that slot and checks nodes for index 0.
        /// </summary>
        private readonly ImageList m_ImageList;
        private readonly Image m_AnimatedImage;

        internal const string InProgressKey = "InProgress";
        internal const string SuccessKey = "Success";
        internal const string WarningKey = "Warning";
        internal const string ErrorKey = "Error";
        internal const string InfoKey = "Info";

        /// <summary>
        /// Last root node, or null when the tree is empty.
        /// </summary>
        private ProgressDialogTreeNode Node
        {
            get { return treeView.Nodes.Count > 0 ? (ProgressDialogTreeNode)treeView.Nodes[treeView.Nodes.Count - 1] : null; }
        }

        /// <summary>
        /// Set by the first notification received, even when there is no node to hold it, and never
        /// cleared here.
        /// </summary>
        public bool NotificationOccurred
        {
            get;

            private set;
        }

        internal ProgressTreeControl()
        {
            InitializeComponent();
            m_ImageList = new ImageList();
            m_AnimatedImage = Resources.Progress;
            m_ImageList.Images.Add(InProgressKey, m_AnimatedImage);
            m_ImageList.Images.Add(SuccessKey, Resources.Tick);
            m_ImageList.Images.Add(InfoKey, Resources.Info);
            m_ImageList.Images.Add(WarningKey, Resources.Warning);
            m_ImageList.Images.Add(ErrorKey, Resources.Error);
            treeView.ImageList = m_ImageList;
        }

        internal void SetNodeInProgress(string name)
        {
            treeView.Nodes.Add(new ProgressDialogTreeNode(name));
            Node.SetInProgress();
            // Starts frame callbacks; SetNodeComplete stops them with the same image and handler.
            ImageAnimator.Animate(m_AnimatedImage, OnFrameChanged);
        }

        internal void SetNodeComplete()
        {
            // Expects a node added by SetNodeInProgress; with an empty tree Node is null.
            Node.SetComplete();
            ImageAnimator.StopAnimate(m_AnimatedImage, OnFrameChanged);
        }

        /// <summary>
        /// ImageAnimator calls this from its own thread, so the repaint goes through
        /// InvalidateTreeView, which moves to the UI thread.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            try
            {
                var newImage = sender as Image;
                if (newImage != null)
                {
                    ImageAnimator.UpdateFrames(newImage);
                    m_ImageList.Images[0] = newImage;

                    if (Node != null)
                    {
                        // The node may refer to the in-progress image by index or by key, so both
                        // are checked before repainting.
                        if (Node.ImageIndex == 0 || Node.SelectedImageIndex == 0 ||
                            Node.ImageKey == InProgressKey || Node.SelectedImageKey == InProgressKey)
                        {
                            InvalidateTreeView(Node);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //In case of any other exception (like invalid handle) ignore it and proceed to next image.
            }
        }

        private void InvalidateTreeView(TreeNode node)
        {
            if (treeView.InvokeRequired)
            {
                Action<TreeNode> del = InvalidateTreeView;
                BeginInvoke(del, node);
            }
            else
            {
                // Moving the area to the left edge brings the node's image, which sits left of the
                // label, into the repainted area.
                var rect = node.Bounds;
                rect.X = 0;
                treeView.Invalidate(rect);
            }
        }

        internal void OnNotificationEventReceived(object sender, NotificationEventArgs logEventArgs)
        {
            if (treeView.InvokeRequired)
            {
                Action<object, NotificationEventArgs> del = OnNotificationEventReceived;
                // BeginInvoke posts the call without waiting, so the sender is not blocked on the
                // UI thread.
                BeginInvoke(del, sender, logEventArgs);
            }
            else
            {
                NotificationOccurred = true;

                if (Node != null)
                {
                    var message = logEventArgs.Message;
                    switch (logEventArgs.EventType)
                    {
                        case NotificationEventType.Error:
                            Node.AddError(message);
                            break;
                        case NotificationEventType.Warning:
                            Node.AddWarning(message);
                            break;
                        // Any other event type is shown as info.
                        default:
                            Node.AddInfo(message);
                            break;
                    }

                    Node.Expand();
                }
            }
        }
    }
}
