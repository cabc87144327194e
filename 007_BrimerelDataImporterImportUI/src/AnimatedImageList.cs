/*
 * Keeps the image list of a tree view and lets some of its images animate. Each animated image is
 * registered with ImageAnimator, whose frame callback runs on the animator's thread and posts the
 * rest of the work to the tree's UI thread. There the image is moved to its next frame, written
 * back into its list slot, and the tree is redrawn. PauseUpdating and ResumeUpdating turn these
 * updates off and on, and Dispose stops every animation before disposing the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// The images of a tree view, some of them animated: the frames of an animated image are
    /// written into the list as they change, and the tree is redrawn, unless updating is paused.
    /// </summary>
    internal class AnimatedImageList : Component
    {
        private readonly ImageList m_ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        /// <summary>
        /// Maps each animated image to its list key so a frame callback can find its slot; adding
        /// the same Image twice throws from Dictionary.Add.
        /// </summary>
        private readonly IDictionary<Image, string> m_AnimatedImages = new Dictionary<Image, string>();
        private TreeView m_TreeView;
        /// <summary>
        /// Starts true, so frames update as soon as an animation begins.
        /// </summary>
        private bool m_Updating = true;

        public ImageList ImageList
        {
            get { return m_ImageList; }
        }

        /// <summary>The tree view showing the images.</summary>
        public TreeView TreeView
        {
            get { return m_TreeView; }
            set
            {
                m_TreeView = value;
                if (m_TreeView != null)
                    m_TreeView.ImageList = m_ImageList;
            }
        }

        public void AddImage(string key, Image image)
        {
            m_ImageList.Images.Add(key, image);
        }

        public void AddAnimatedImage(string key, Image image)
        {
            m_ImageList.Images.Add(key, image);
            m_AnimatedImages.Add(image, key);
            // A single-frame image stays in the map but never gets a callback.
            if (ImageAnimator.CanAnimate(image))
                ImageAnimator.Animate(image, OnFrameChanged);
        }

        internal void PauseUpdating()
        {
            m_Updating = false;
        }

        internal void ResumeUpdating()
        {
            m_Updating = true;
        }

        // Called by the image animator on its own thread.
        private void OnFrameChanged(object sender, EventArgs e)
        {
            var image = sender as Image;
            string key;
            if (image == null || !m_Updating || !m_AnimatedImages.TryGetValue(image, out key))
                return;
            // Copied to a local so the checks and the posted work use the same tree, even if
            // TreeView is changed meanwhile.
            TreeView treeView = m_TreeView;
            if (treeView == null || treeView.IsDisposed || !treeView.IsHandleCreated)
                return;
            try
            {
                treeView.BeginInvoke((Action)(() =>
                {
                    // Checked again on the UI thread, because a pause or dispose can come between
                    // posting and running.
                    if (!m_Updating || treeView.IsDisposed)
                        return;
                    ImageAnimator.UpdateFrames(image);
                    // Writing the image back into its slot makes the list take the new frame.
                    m_ImageList.Images[m_ImageList.Images.IndexOfKey(key)] = image;
                    treeView.Invalidate();
                }));
            }
            catch (InvalidOperationException)
            {
                // The tree's window went away meanwhile.
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the callbacks before the list they write into is disposed.
                foreach (Image image in m_AnimatedImages.Keys)
                    ImageAnimator.StopAnimate(image, OnFrameChanged);
                m_ImageList.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
