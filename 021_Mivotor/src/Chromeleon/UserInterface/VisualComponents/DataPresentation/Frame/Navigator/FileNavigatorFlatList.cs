/*
 * Keeps the rows of a RichListBox in step with data items of the single kind chosen by
 * FileNavigationMode. The shown set is the current item, the matching children of the active
 * injection query or sequence, and the modified unsaved items. SyncWithContext rebuilds it on
 * construction, on sample changes, on the mode's own context event and on relevant modified-list
 * changes. It updates selection on existing rows, appends rows for new items, and disposes and
 * removes rows whose item left the set. Row clicks and the space key load an item, and a row's
 * save button saves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	public class FileNavigatorFlatList : IDisposable
	{
		#region fields

		private IDataPresentationEnvironment m_Environment;
		private DataPresentationContextHelper m_ContextHelper;
		private Font m_ItemFont;
		private FileNavigationMode m_NavigationMode;
		/// <summary>
		/// Handed to every FileNavigatorItem created here to say whether it gets a save button.
		/// </summary>
		private readonly bool m_ChildrenHaveSaveButtons;
		private readonly IDataPresentationDataItems m_DataItems;

		/// <summary>
		/// Every row is enumerated as FileNavigatorItem, so a row of another type in this list
		/// would cause an InvalidCastException.
		/// </summary>
		private RichListBox m_ParentList;
		private bool m_IsDisposed;

		#endregion fields

		#region constructor&destructor

		public FileNavigatorFlatList(RichListBox parentList, IDataPresentationEnvironment environment,
			FileNavigationMode navigationMode, bool childrenHaveSaveButtons)
		{
			if (environment == null)
				throw new ArgumentNullException(@"environment");
			if (parentList == null)
				throw new ArgumentNullException(@"parent list");

			m_ParentList = parentList;
			m_Environment = environment;
			m_ContextHelper = new DataPresentationContextHelper(environment.Context);
			m_NavigationMode = navigationMode;
			m_ChildrenHaveSaveButtons = childrenHaveSaveButtons;

			// Only the event matching the mode is subscribed; Dispose removes all six, which is
			// harmless for handlers never added.
			switch (m_NavigationMode)
			{
				case FileNavigationMode.ProcessingMethods:
					ContextHelper.ProcessingMethodChanged += Context_ProcessingMethodChanged;
					break;

				case FileNavigationMode.DataPresentationLayouts:
					ContextHelper.DataPresentationLayoutChanged += Context_DataPresentationLayoutChanged;
					break;

				case FileNavigationMode.ReportDefinitions:
					ContextHelper.ReportDefinitionChanged += Context_ReportDefinitionChanged;
					break;

				case FileNavigationMode.ElectronicReports:
					ContextHelper.ElectronicReportChanged += Context_ElectronicReportChanged;
					break;

				case FileNavigationMode.InstrumentMethods:
					ContextHelper.InstrumentMethodChanged += Context_InstrumentMethodChanged;
					break;
				case FileNavigationMode.SpectralLibraries:
					ContextHelper.SpectralLibraryChanged += Context_SpectralLibraryChanged;
					break;
			}

			// The first sync runs before the sample and modified-list events are hooked, so it is
			// not triggered by them.
			SyncWithContext();

			environment.Context.OnSampleChanged += Context_OnSampleChanged;
			Environment.DataItems.ModifiedDataItemListChanged += DataItems_ModifiedDataItemListChanged;
		}

		#endregion constructor&destructor

		#region properties

		public IDataPresentationEnvironment Environment
		{
			get { return m_Environment; }
		}

		/// <summary>
		/// Normally set in the constructor; the lazy creation only matters if the field is ever
		/// null.
		/// </summary>
		protected DataPresentationContextHelper ContextHelper
		{
			get
			{
				if (m_ContextHelper == null)
				{
					m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
				}
				return m_ContextHelper;
			}
		}

		/// <summary>
		/// Applies the font to every existing row; rows added later receive it in
		/// AddDataItemsAsSubItems. It stays null until first set.
		/// </summary>
		public Font ItemFont
		{
			get { return m_ItemFont; }
			set
			{
				m_ItemFont = value;
				foreach (RichListBoxItem item in m_ParentList.Items)
				{
					item.Font = value;
				}
			}
		}

		/// <summary>
		/// Processing and instrument methods are looked up through Find methods, the other kinds
		/// are read directly; any other mode gives null.
		/// </summary>
		private IDataItem CurrentItem
		{
			get
			{
				switch (m_NavigationMode)
				{
					case FileNavigationMode.ProcessingMethods:
						return ContextHelper.FindActiveProcessingMethod();
					case FileNavigationMode.DataPresentationLayouts:
						return ContextHelper.CurrentDataPresentationLayout;
					case FileNavigationMode.ReportDefinitions:
						return ContextHelper.CurrentReportDefinition;
					case FileNavigationMode.ElectronicReports:
						return ContextHelper.CurrentElectronicReport;
					case FileNavigationMode.InstrumentMethods:
						return ContextHelper.FindActiveInstrumentMethod();
					case FileNavigationMode.SpectralLibraries:
						return ContextHelper.CurrentSpectralLibrary;
				}
				return null;
			}
		}

		public bool IsDisposed
		{
			get
			{
				return m_IsDisposed;
			}
		}

		#endregion properties

		#region Methods

		/// <summary>
		/// Case-insensitive, current-culture comparison of Text, so "beta" sorts after "Alpha".
		/// </summary>
		private class FileDataComparer : IComparer<FileData>
		{
			public int Compare(FileData x, FileData y)
			{
				return string.Compare(x.Text, y.Text, true, System.Globalization.CultureInfo.CurrentCulture);
			}
		}

		#region typ specific methods

		/// <summary>
		/// Matches by reference, not Equals, and returns the first index or -1.
		/// </summary>
		private static int FindInList(List<FileData> dataList, IDataItem dataItem)
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				if (ReferenceEquals(dataList[i].DataItem, dataItem))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Removes first occurence of data item in the given data list.
		/// </summary>
		/// <param name="dataList">the dataList to be filtered</param>
		/// <param name="dataItem">the dataItem to be removed from dataList</param>
		/// <returns><code>true</code> if date item has been remove from data, <code>false</code> else</returns>
		private static bool RemoveFromList(List<FileData> dataList, IDataItem dataItem)
		{
			int index = FindInList(dataList, dataItem);
			if (index < 0)
				return false;

			dataList.RemoveAt(index);
			return true;
		}

		#endregion typ specific methods

		private void SyncWithContext()
		{
			// Items found in the data and collected by GetAllDataItems, already sorted by text.
			List<FileData> dataItems = GetAllDataItems();
			//Create a list of all currently used data items for filtering irrelevant file data.
			List<IDataItem> unfilteredDataItems
				= new List<IDataItem>(dataItems.Cast<FileData>().Where(data => data.DataItem != null).Select(data => data.DataItem));

			//Create a list of all old items for later removal as the items that are to be removed from the node list may no longer exist in the data list.
			List<FileNavigatorItem> oldItems = new List<FileNavigatorItem>();

			IDataItem currentItem = CurrentItem;
			foreach (FileNavigatorItem nitem in m_ParentList.Items)
			{
				IDataItem dataItem = nitem.FileData.DataItem;
				if (dataItem == null)//We are not interested in nitems without a data item.
					continue;

				// Example: rows A,B with data A,C. A stays and has its selection refreshed and is
				// dropped from dataItems; B is marked old; C gets a new row; B is then disposed
				// and removed.
				int index = unfilteredDataItems.IndexOf(dataItem);
				if (index >= 0)
				{
					bool selected = ReferenceEquals(nitem.FileData.DataItem, currentItem);
					if (nitem.Selected != selected)
					{
						nitem.Selected = selected;
						nitem.Invalidate();
					}
					// Leaves in dataItems only items that still lack a row.
					RemoveFromList(dataItems, nitem.FileData.DataItem);
				}
				else
				{
					//Mark for later removal.
					oldItems.Add(nitem);
					// Unhooked before the row is disposed so no further clicks or keys reach this
					// list.
					nitem.ButtonClicked -= ItemButtonClicked;
					nitem.KeyAction -= ItemKeyAction;
				}
			}

			// New rows are appended at the end, so the sort orders new rows only among themselves,
			// not against existing rows.
			AddDataItemsAsSubItems(dataItems, currentItem);

			//Remove old nitems as these are no longer in the filtered data item list.
			foreach (FileNavigatorItem nitem in oldItems)
			{
				// Collected first and removed here because the Items collection was being
				// enumerated in the loop above.
				nitem.Dispose();
				m_ParentList.Items.Remove(nitem);
			}
		}

		/// <summary>
		/// An active injection query takes precedence over the sequence.
		/// </summary>
		private IParentItem FindActiveContainerItem()
		{
			IParentItem result = ContextHelper.CurrentInjectionQuery;
			if (result == null)
				result = FindActiveSequence();
			return result;
		}

		/// <summary>
		/// Falls back to walking up the current sample's parents to the nearest ancestor that is a
		/// sequence; null if none.
		/// </summary>
		private ISequence FindActiveSequence()
		{
			ISequence result = ContextHelper.CurrentSequence;
			if (result != null)
				return result;

			IInjection injection = ContextHelper.CurrentSample;
			if (injection != null)
			{
				for (IDataItem parent = injection.Parent; parent != null; parent = parent.Parent)
				{
					result = parent as ISequence;
					if (result != null)
						return result;
				}
			}

			return null;
		}

		private void AddFileDataIfNotKnown(Dictionary<Guid, FileData> dict, IEnumerable<IDataItem> items)
		{
			foreach (IDataItem item in items)
			{
				AddFileDataIfNotKnown(dict, item, false);
			}
		}

		/// <summary>
		/// Deduplicates by Id, so the source added first wins; the mode filter is only checked for
		/// ids not yet present.
		/// </summary>
		private void AddFileDataIfNotKnown(Dictionary<Guid, FileData> dict, IDataItem item, bool isLocked)
		{
			if (item == null)
				return;
			Guid id = item.Id;
			if (!dict.ContainsKey(id))
			{
				if (!AcceptDataObject(item))
					return;
				dict.Add(id, new FileData(item, isLocked));
			}
		}

		/// <summary>
		/// Sources are added in priority order: current item, then container children, then
		/// modified items.
		/// </summary>
		private List<FileData> GetAllDataItems()
		{
			Dictionary<Guid, FileData> dict = new Dictionary<Guid, FileData>();

			// Add the current data item
			AddFileDataIfNotKnown(dict, CurrentItem, false);

			// Add all data items in the same container as the current sample
			IParentItem parentItem = FindActiveContainerItem();
			if (parentItem != null)
				AddFileDataIfNotKnown(dict, parentItem.Children);

			// Add currently open but unsaved data items
			AddFileDataIfNotKnown(dict, Environment.DataItems.AllModifiedDataItems);

			List<FileData> result = new List<FileData>(dict.Values);
			result.Sort(new FileDataComparer());
			return result;
		}

		/// <summary>
		/// Deleted items are rejected before the type check against the mode.
		/// </summary>
		private bool AcceptDataObject(IDataItem dataItem)
		{
			if (dataItem == null)
				return false;
			if (dataItem.Deleted)
				return false;

			switch (m_NavigationMode)
			{
				case FileNavigationMode.ProcessingMethods:
					return dataItem is IProcessingMethod;

				case FileNavigationMode.DataPresentationLayouts:
					return dataItem is IDataPresentationLayout;

				case FileNavigationMode.ReportDefinitions:
					return dataItem is IReportDefinition;

				case FileNavigationMode.ElectronicReports:
					return dataItem is IElectronicReport;

				case FileNavigationMode.InstrumentMethods:
					return dataItem is IInstrumentMethod;

				case FileNavigationMode.SpectralLibraries:
					return dataItem is ISpectraLibrary;
			}

			return false;
		}

		private void AddDataItemsAsSubItems(IEnumerable<FileData> dataList, IDataItem currentDataItem)
		{
			foreach (FileData oItem in dataList)
			{
				if (oItem.DataItem == null)
					continue;

				FileNavigatorItem item = new FileNavigatorItem(Environment, oItem,
					m_ChildrenHaveSaveButtons, m_DataItems, null);
				item.Font = ItemFont;
				// Selection is by reference to the current item, the same test SyncWithContext
				// uses for existing rows.
				item.Selected = ReferenceEquals(oItem.DataItem, currentDataItem);
				item.ToolTip = oItem.ToolTip;

				m_ParentList.Items.Add(item);

				item.ButtonClicked += ItemButtonClicked;
				item.KeyAction += ItemKeyAction;
			}
		}

		/// <summary>
		/// Rows without a data item, such as those skipped by SyncWithContext, are ignored.
		/// </summary>
		private void LoadDataItemOf(FileNavigatorItem item)
		{
			if (item == null)
				return;
			if (item.FileData == null)
				return;
			if (item.FileData.DataItem == null)
				return;

			item.LoadDataItem();
		}

		#endregion

		#region event handling

		private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void Context_ReportDefinitionChanged(object sender, OtherContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void Context_ElectronicReportChanged(object sender, OtherContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void Context_DataPresentationLayoutChanged(object sender, OtherContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void Context_InstrumentMethodChanged(object sender, OtherContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void Context_ProcessingMethodChanged(object sender, OtherContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void Context_SpectralLibraryChanged(object sender, OtherContextData.EventArgs e)
		{
			SyncWithContext();
		}

		private void ItemButtonClicked(object sender, RichListBoxItemEventArgs e)
		{
			FileNavigatorItem item = e.Item as FileNavigatorItem;
			if (item == null)
				return;

			// A button click saves only when it hits the save button and ignores any other button;
			// a plain click on the row loads the item.
			if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick)
			{
				if (e.Control == item.SaveButton)
				{
					item.SaveDataItem();
					return;
				}
			}
			else if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
				LoadDataItemOf(item);
		}

		private void ItemKeyAction(object sender, RichListBoxItemKeyEventArgs e)
		{
			FileNavigatorItem item = e.Item as FileNavigatorItem;
			// Space loads the row's item and marks the key handled.
			if ((item != null) && (e.Key.KeyCode == Keys.Space))
			{
				LoadDataItemOf(item);
				e.Handled = true;
			}
		}

		private void DataItems_ModifiedDataItemListChanged(object sender, DataItemListEventArgs e)
		{
			// Create a list of all known data items.
			Dictionary<IDataItem, int> allDataItems = new Dictionary<IDataItem, int>();
			// Used only as a set of items that already have rows; the stored value is unused.
			foreach (FileNavigatorItem nitem in m_ParentList.Items)
			{
				if (nitem.FileData.DataItem == null)
					continue;
				allDataItems[nitem.FileData.DataItem] = 1;
			}

			// Check if any DataItems from the changed list are in the list.
			bool synchronizeContext = false;
			foreach (IDataItem item in e.DataItems)
			{
				// Syncs if a changed item already has a row or is of the mode's kind; e.g. a
				// change to an item of another kind with no row causes no sync.
				if (allDataItems.ContainsKey(item) || AcceptDataObject(item))
				{
					synchronizeContext = true;
					break;
				}
			}

			if (synchronizeContext)
				SyncWithContext();
		}

		#endregion event handling

		#region dispose

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Disposes the rows but leaves them in the parent list. Context and data-item event
			// handlers are unsubscribed.
			if (disposing && (m_ParentList != null))
			{
				foreach (FileNavigatorItem nitem in m_ParentList.Items)
				{
					nitem.Dispose();
				}
			}

			if (disposing)
			{
				if (m_ContextHelper != null)
				{
					m_ContextHelper.ProcessingMethodChanged -= Context_ProcessingMethodChanged;
					m_ContextHelper.DataPresentationLayoutChanged -= Context_DataPresentationLayoutChanged;
					m_ContextHelper.ReportDefinitionChanged -= Context_ReportDefinitionChanged;
					m_ContextHelper.ElectronicReportChanged -= Context_ElectronicReportChanged;
					m_ContextHelper.InstrumentMethodChanged -= Context_InstrumentMethodChanged;
					m_ContextHelper.SpectralLibraryChanged -= Context_SpectralLibraryChanged;
				}
				if (m_Environment != null)
				{
					m_Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
					m_Environment.DataItems.ModifiedDataItemListChanged -= DataItems_ModifiedDataItemListChanged;
				}
			}

			// Set even when disposing is false, so IsDisposed reports true after either path.
			m_IsDisposed = true;
		}

		protected void AssertNotDisposed()
		{
			// Raised for any use after Dispose.
			if (IsDisposed)
				throw new ObjectDisposedException("FileNavigatorFlatList is disposed");
		}

		#endregion
	}
}
