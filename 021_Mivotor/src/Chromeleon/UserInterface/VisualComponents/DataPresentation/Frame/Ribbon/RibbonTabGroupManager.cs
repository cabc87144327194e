namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Mivotor.Common.Controls;
	using Syncfusion.Windows.Forms.Tools;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

	/// <summary>
	/// Keeps one presence per owner type id and a list of the presences currently shown, in
	/// activation order; the first entry of that list is the fallback when the visible panels
	/// disappear.
	/// </summary>
	internal class RibbonTabGroupManager : IDataPresentationFrameControls
	{
		/// <summary>
		/// Keys are owner type ids; a later presence with the same id replaces the earlier one.
		/// </summary>
		private Hashtable m_Presences;
		private RibbonControlAdv m_RibbonControl;
		private List<IRibbonPresence> m_CurrentlyVisiblePresences;

		private IRibbonPresence FindPresence(String objectType)
		{
			// The ContainsKey check lets unknown or duplicate-free lookups return null instead of
			// relying on the indexer.
			if (m_Presences.ContainsKey(objectType))
			{
				return m_Presences[objectType] as IRibbonPresence;
			}
			return null;
		}

		private void RemovePresence(String objectType)
		{
			if (m_Presences.ContainsKey(objectType))
			{
				m_Presences.Remove(objectType);
			}
		}


		private void AddItemToRibbon(IRibbonItem ribbonItem)
		{
			ToolStripTabGroup group = ribbonItem.Group;
			if (group != null)
			{
				// The group must be added to the ribbon before tabs are assigned to it below.
				m_RibbonControl.TabGroups.Add(group);
			}

			IList<ToolStripTabItem> items = ribbonItem.TabItems;
			// TabItems is enumerated without a null check, so every ribbon item must supply a tab
			// list, even an empty one.
			foreach (ToolStripTabItem item in items)
			{
				if (group != null)
				{
					m_RibbonControl.TabGroups.SetTabGroup(item, group);
				}
				m_RibbonControl.Header.AddMainItem(item);
			}
		}

		private void AddPresenceToRibbon(IRibbonPresence presence)
		{

			if (presence.RibbonItems == null)
			{
				return;
			}

			foreach (IRibbonItem ribbonItem in presence.RibbonItems)
			{
				AddItemToRibbon(ribbonItem);
			}
		}


		private void SetPresence(IRibbonPresence presence)
		{
			// The old entry is removed from the table and its tabs and group already in the
			// ribbon are hidden, so replacing a presence shows only the new items.
			IRibbonPresence oldPresence = FindPresence(presence.OwnerTypeId);
			if (oldPresence != null && oldPresence != presence)
			{
				ShowPresence(oldPresence, false);
				m_CurrentlyVisiblePresences.Remove(oldPresence);
			}
			RemovePresence(presence.OwnerTypeId);

			m_Presences.Add(presence.OwnerTypeId, presence);

			AddPresenceToRibbon(presence);
		}


		private IRibbonPresence SetPresence(String objectType, Int32 level, ToolStripTabGroup group, IList<ToolStripTabItem> items)
		{
			RibbonItem ribbonItem = new RibbonItem(group, items);

			// Uses the integer level overload, so level follows the 0 to 3 mapping with other
			// values becoming DataPresentationObjectContext.
			RibbonPresence presence = new RibbonPresence(objectType, level, ribbonItem);

			SetPresence(presence);

			return presence;
		}




		private void ShowPresence(IRibbonPresence presence, Boolean show)
		{

			if (presence.RibbonItems == null)
			{
				return;
			}

			foreach (IRibbonItem ribbonItem in presence.RibbonItems)
			{
				if (ribbonItem.Group != null)
				{
					ribbonItem.Group.Visible = show;
				}
				// Tabs are shown or hidden individually in addition to their group, so ungrouped
				// tabs follow the same switch.
				foreach (ToolStripTabItem tabItem in ribbonItem.TabItems)
				{
					tabItem.Visible = show;
				}
			}
		}

		private void ShowPresence(String objectType, Boolean show)
		{
			IRibbonPresence presence = FindPresence(objectType);
			if (presence == null)
			{
				return;
			}
			ShowPresence(presence, show);
		}

		private static IRibbonItem FindItemByIndexInPresence(IRibbonPresence presence, Int32 index)
		{
			if (presence.RibbonItems == null)
			{
				return null;
			}
			Int32 i = 0;
			// Walks the sequence because it is only an IEnumerable; a negative index or one past
			// the end gives null.
			foreach (IRibbonItem item in presence.RibbonItems)
			{
				if (i == index)
				{
					return item;
				}
				i++;
			}
			return null;
		}

		public RibbonTabGroupManager(RibbonControlAdv ribbonControl)
		{
			if (ribbonControl == null)
			{
				throw new ArgumentNullException("ribbonControl");
			}
			m_RibbonControl = ribbonControl;

			m_Presences = new Hashtable();
			m_CurrentlyVisiblePresences = new List<IRibbonPresence>();
		}

		#region IDataPresentationFrameControls Members

		///<summary>
		///Gets a value indicating if the data presentation frame has a ribbon.
		///</summary>
		public bool HasRibbon
		{
			get { return true; }
		}

		///<summary/>
		public IRibbonPresence GetRibbonPresence(String id)
		{
			return FindPresence(id);
		}

		///<summary/>
		public void SetRibbonPresence(IRibbonPresence presence)
		{
			SetPresence(presence);
		}

		///<summary/>
		public void ActivateRibbonPresence(String id)
		{
			IRibbonPresence presence = FindPresence(id);
			if (presence == null)
			{
				return;
			}

			ShowPresence(presence, true);
			// Each presence appears at most once in the visible list, so activating twice does not
			// make it the fallback twice.
			if (m_CurrentlyVisiblePresences.IndexOf(presence) < 0)
			{
				m_CurrentlyVisiblePresences.Add(presence);
			}
		}

		///<summary/>
		public void DeactivateRibbonPresence(String id)
		{
			IRibbonPresence presence = FindPresence(id);
			if (presence == null)
			{
				return;
			}

			ShowPresence(presence, false);

			if (m_CurrentlyVisiblePresences.IndexOf(presence) >= 0)
			{
				m_CurrentlyVisiblePresences.Remove(presence);

				bool visible = false;
				// After hiding, checks whether any main tab still shows a panel; if none does, the
				// first remaining visible presence gets its first tab of its first item clicked so
				// the ribbon is not left empty. Every main item must have a panel here.
				foreach (ToolStripTabItem item in m_RibbonControl.Header.MainItems)
				{
					if (item.Panel.Visible)
					{
						visible = true;
						break;
					}
				}
				if (!visible && m_CurrentlyVisiblePresences.Count > 0)
				{
					ActivateRibbonTabItem(m_CurrentlyVisiblePresences[0].OwnerTypeId, 0, 0);
				}
			}
		}

		///<summary/>
		public void ActivateRibbonTabItem(String presenceId, Int32 indexOfRibbonItem, Int32 indexOfTabItem)
		{
			IRibbonPresence presence = FindPresence(presenceId);
			if (presence == null)
			{
				return;
			}

			// Only presences that were activated and not deactivated may have a tab clicked.
			if (m_CurrentlyVisiblePresences.IndexOf(presence) < 0)
			{
				return;
			}

			IRibbonItem ribbonItem = FindItemByIndexInPresence(presence, indexOfRibbonItem);
			if (ribbonItem == null)
			{
				return;
			}

			// Rejects tab indexes outside the item's tab list, e.g. index 2 on a two-tab item.
			if (indexOfTabItem < 0 || indexOfTabItem >= ribbonItem.TabItems.Count)
			{
				return;
			}
			ribbonItem.TabItems[indexOfTabItem].PerformClick();
		}

		/// <summary>
		/// Indicates that the DataPresentation Frame has or provides a frame-level navigation panel.
		/// Currently, primarily used by the new DataPresentation Object for Administration.  
		/// </summary>
		public bool HasNavigationPane
		{
			get { return false; }
		}

		SuperAccelerator IDataPresentationFrameControls.GetKeyAccelerator(String categoryID)
		{
			return null;
		}

		/// <summary>
		/// Allows an object to place its control managed by the Navigation Pane. 
		/// Currently, primarily used by the new DataPresentation Object for Administration.  
		/// </summary>
		/// <param name="navigationControl"></param>
		public void PlaceNavigationControl(Control navigationControl)
		{
			//do nothing
		}

		/// <summary>
		/// Returns an IDataPresentationStatusBar intended for presentation of various UI controls to the user.
		/// </summary>
		public IDataPresentationStatusBar StatusBar
		{
			get
			{
				return NoDataPresentationStatusBar.NoStatusBar;
			}
		}


		/// <summary>
		/// Provides access to an IMultiMessageBarController.  Currently, primarily intended for use by
		/// objects such as the Chromeleon LicenseManager.
		/// </summary>
		public IMultiMessageBarController MessageBarController
		{
			get
			{
				return null;
			}
		}

		#endregion

	}
}
