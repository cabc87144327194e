/*
 * Keeps a WinForms ImageList in which some images animate: ImageAnimator reports each frame
 * change, the current frame is written back into the list under its key, and OnUpdateListViewItem
 * is raised so a list view can redraw. Updating starts false, so no list writes or events happen
 * until ResumeUpdating is called, and PauseUpdating stops them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brimerel.Chromeleon.SystemStatusReport
{
	/// Holds an image list whose animated images are refreshed frame by frame.
	public class AnimatedImageList : Component
	{
		public AnimatedImageList()
		{
			m_ImageList = new ImageList();
			m_AnimatedImages = new Dictionary<Image, string>();
		}

		public ImageList ImageList
		{
			get { return m_ImageList; }
		}

		public bool Updating { get; private set; }

		#region OnUpdateListViewItem event

		internal event EventHandler OnUpdateListViewItem;

		#endregion

		public void AddImage(string key, Image image)
		{
			lock (m_ImageList)
			{
				m_ImageList.Images.Add(key, image);
			}
		}

		public void AddAnimatedImage(string key, Image image)
		{
			lock (m_ImageList)
			{
				m_ImageList.Images.Add(key, image);
				// Dictionary.Add throws for an image instance already registered, and by then the
				// list add above has already succeeded.
				m_AnimatedImages.Add(image, key);
			}

			ImageAnimator.Animate(image, OnFrameChanged);
		}

		internal void PauseUpdating()
		{
			Updating = false;
		}

		internal void ResumeUpdating()
		{
			Updating = true;
		}

		private void OnFrameChanged(object sender, EventArgs e)
		{
			try
			{
				var image = sender as Image;
				if (image == null)
				{
					return;
				}

				// Frames advance even while paused, so resuming shows the current frame.
				ImageAnimator.UpdateFrames(image);

				if (!Updating)
				{
					return;
				}

				string key;
				if (!m_AnimatedImages.TryGetValue(image, out key))
				{
					return;
				}

				lock (m_ImageList)
				{
					var index = m_ImageList.Images.IndexOfKey(key);
					// Setting the image by index stores the image's current frame in the list.
					m_ImageList.Images[index] = image;
				}

				UpdateListViewItem();
			}
			catch (Exception)
			{
				// Ignore the exception
			}
		}

		private void UpdateListViewItem()
		{
			if (OnUpdateListViewItem != null)
			{
				OnUpdateListViewItem(this, new EventArgs());
			}
		}

		#region IContainer member variables

		#region Private

		private readonly IDictionary<Image, string> m_AnimatedImages;
		private readonly ImageList m_ImageList;

		#endregion

		#endregion
	}
}
