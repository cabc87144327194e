using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Mivotor.Chromeleon.Data;
using ItemType = Mivotor.Chromeleon.Data.Common.ItemType;
using ItemTypeId = Mivotor.Chromeleon.Data.Common.ItemTypeId;
using ExternalObjectLoadingState = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ExternalObjectLoadingState;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// Navigator entry for a file addressed only by URL. Its data item is fetched after a
	/// background check that the file exists, and that check starts the first time DataItem is
	/// read.
	/// </summary>
	internal class ExternalFileData : FileData
	{
		private readonly Uri m_ExternalObjectUrl;
		private readonly string m_Name;
		private readonly ItemType m_ExternalObjectType;
		[SuppressMessage("Microsoft.Reliability", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This object get disposed within ExtarnalFIles class. It doesn't track this ownership so we cannot track it here automatically."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This is disposed within ExternalFiles class. There is no disposable list functions to track this.")]
		private readonly BackgroundWorker m_DataItemBackgroundChecker;
		private ExternalObjectLoadingState m_LoadingState;

		public ExternalFileData(Uri externalObjectUrl)
		{
			m_ExternalObjectUrl = externalObjectUrl;
			m_Name = m_ExternalObjectUrl.AbsoluteUri;
			m_ExternalObjectType = ItemCache.GetItemTypeFromUri(m_ExternalObjectUrl);

			m_DataItemBackgroundChecker = new BackgroundWorker();
			m_DataItemBackgroundChecker.DoWork += DataItemBackgroundCheckerOnDoWork;
			m_DataItemBackgroundChecker.RunWorkerCompleted += DataItemBackgroundCheckerOnRunWorkerCompleted;
		}

		public override bool CanRename
		{
			get { return false; }
		}

		public override ItemTypeId DataItemType
		{
			get
			{
				// Until the item has loaded, the type is derived from the URL alone.
				if (base.DataItem != null)
					return base.DataItemType;

				return m_ExternalObjectType.ItemTypeId;
			}
		}

		public override IDataItem DataItem
		{
			get
			{
				// The check starts only from Unknown and only while the worker is idle, so it
				// runs at most once. The field is set directly, so this step raises no
				// LoadingStateChanged. The getter returns null until the completed handler
				// attaches the item.
				if (LoadingState == ExternalObjectLoadingState.Unknown && !m_DataItemBackgroundChecker.IsBusy)
				{
					m_LoadingState = ExternalObjectLoadingState.Loading;
					m_DataItemBackgroundChecker.RunWorkerAsync(m_ExternalObjectUrl);
				}
				return base.DataItem;
			}
		}

		public override string Text
		{
			get { return Uri.UnescapeDataString(m_ExternalObjectUrl.AbsoluteUri); }
		}

		public override string ToolTip
		{
			get { return Uri.UnescapeDataString(m_ExternalObjectUrl.AbsoluteUri); }
		}

		public override string Name
		{
			get
			{
				// Before loading, the name is the absolute URI rather than the item's own name.
				if (base.DataItem != null)
					return base.Name;

				return m_Name;
			}
		}

		public override Image Image
		{
			get { return NavigationImages.GetExternalDataItemImage(DataItemType, IsLocked); }
		}

		public ExternalObjectLoadingState LoadingState
		{
			get { return m_LoadingState; }
			private set
			{
				if (value != m_LoadingState)
				{
					m_LoadingState = value;
					if (LoadingStateChanged != null)
						LoadingStateChanged(this, new EventArgs());
				}
			}
		}

		public Uri ExternalObjectUrl
		{
			get { return m_ExternalObjectUrl; }
		}

		public event EventHandler LoadingStateChanged;

		private void DataItemBackgroundCheckerOnDoWork(object sender, DoWorkEventArgs e)
		{
			if (base.DataItem != null)
				return;

			// Any exception from the existence check leaves this false, so the entry ends as
			// NotAvailable.
			e.Result = false;

			using (var itemCache = new ItemCache())
			{
				// A fresh cache is made current only for the duration of the check and is cleared
				// before it is disposed.
				ItemCache.Current = itemCache;
				try
				{
					// The item is not already cached in the process cache

					if (ItemCache.TryExists(e.Argument as Uri))
						e.Result = true;
				}
				catch {}
				ItemCache.Current = null;
			}
		}

		private void DataItemBackgroundCheckerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// When the worker was started on the UI thread, this handler runs back on that thread,
			// so base.DataItem and the event are updated there.
			bool itemExists = (bool)e.Result;

			if (itemExists)
			{
				// we need to do this so that after a refreshed the data item gets updated

				// This call will generate a DataReady event so that we can update the observer data display
				// Since we validated item exists, this call should not fail, however, if it still fails, DataItem will be null
				try
				{
					IDataItem item;
					if (ItemCache.TryGetItem(m_ExternalObjectUrl, out item))
						base.DataItem = item;
				}
				catch {}
			}

			// The state depends on whether an item is now attached. A fetch that fails after a
			// positive check still gives NotAvailable. NotAvailable is final, because the DataItem
			// getter restarts only from Unknown.
			if (base.DataItem != null)
				LoadingState = ExternalObjectLoadingState.Available;
			else
				LoadingState = ExternalObjectLoadingState.NotAvailable;
		}
	}
}
