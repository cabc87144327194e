namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	using System;
	using System.Collections.Generic;

	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

	/// <summary>
	/// Navigator caption that lists overlays from runs outside the current sequence, rebuilding its
	/// sub-items whenever the sample or the shared chromatogram overlay data changes.
	/// </summary>
	internal class FixedOverlayCaptionItem : NavigatorCaptionItem
	{
		#region Construction

		public FixedOverlayCaptionItem( IDataPresentationEnvironment environment )
			: base( environment )
		{
			Text = Resources.NAME_CAPTION_FIXED_OVERLAYS;

			// These handlers are detached in Dispose.
			ContextHelper.Context.OnSampleChanged += Context_OnSampleChanged;
			ContextHelper.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;

			// Populate once at construction so the caption is correct before any context event
			// fires.
			Sync();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				ContextHelper.Context.OnSampleChanged -= Context_OnSampleChanged;
				ContextHelper.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Event stuff

		private event EventHandler m_ExternalOverlaysChanged;
		public event EventHandler ExternalOverlaysChanged
		{
			add { m_ExternalOverlaysChanged += value; }
			remove { m_ExternalOverlaysChanged -= value; }
		}
		protected virtual void OnExternalOverlaysChanged( EventArgs e )
		{
			if (m_ExternalOverlaysChanged != null)
				m_ExternalOverlaysChanged( this, e );
		}

		#endregion

		#region Private Members

		private bool IsIncludedInSubItems( ChromatogramOverlayItem overlayItem )
		{
			foreach (FixedOverlayItem subItem in SubItems)
				if (overlayItem.Equals( subItem.OverlayItem ))
					return true;

			return false;
		}

		/// <summary>
		/// Filters the shared overlay list down to the entries that belong in this panel; the
		/// checks run in order and the first match decides.
		/// </summary>
		private bool IncludeThisOverlayItem( ChromatogramOverlayItem item )
		{
			ISequence currentSequence = ContextHelper.CurrentSequence;

			// If the current sequence is null, then we don't show anything.
			if (currentSequence == null)
				return false;
			// If the overlay type is current chromatogram, then we will never show it here.
			if (item.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
				return false;
			// We don't need to show current injection fixed channels here
			if (item.OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection)
				return false;
			// We don't need to show items in the same stream as the current sequence
			IInjection injection = item.Injection;
			// An overlay with no resolved injection is kept so its fixed overlay entry can still
			// be recreated later.
			if (injection == null)  // If the injection is not available, then we don't want to
				// do this, but we do want to keep it so we can recreate the objects in the fixed
				// overlay collection
				return true;

			// Walks every ancestor, not just the direct parent, so injections nested anywhere
			// under the current sequence are excluded.
			for (IDataItem parent = injection.Parent; parent != null; parent = parent.Parent)
				if (parent == currentSequence)
					return false;

			// We don't want to render objects which are not DDS compatible, if the item doesn't have a DataSource,
			// then it's not DDS compatible.  This check should only happen after the item has been found as per the 
			// check above this.
			if (injection.DataSource == null)
				return false;

			return true;
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Brings the sub-items in line with the shared overlays: closed items are dropped and
		/// unseen overlays are added, while existing ones are left untouched to keep their state.
		/// </summary>
		internal void Sync()
		{
			ChromatogramOverlayData externalOverlays = ContextHelper.CurrentChromatogramOverlays;

			List<ChromatogramOverlayItem> externalOverlayItems = new List<ChromatogramOverlayItem>();
			if (externalOverlays != null)
				foreach (OverlayHint<ChromatogramOverlayItem> item in externalOverlays.Items)
					if (IncludeThisOverlayItem( item.OverlayItem ))
						externalOverlayItems.Add( item.OverlayItem );

			#region find which items are supposed to be removed

			List<FixedOverlayItem> itemsToBeDeleted = new List<FixedOverlayItem>();
			// Removal depends only on the closed flag; an item whose overlay has left the shared
			// list stays until it is closed.
			foreach (FixedOverlayItem subItem in SubItems)
				if (subItem.ItemHasBeenClosed)
					itemsToBeDeleted.Add( subItem );
			#endregion

			#region find which items are supposed to be added
			List<FixedOverlayItem> itemsToBeAdded = new List<FixedOverlayItem>();
			foreach (ChromatogramOverlayItem item in externalOverlayItems)
			{
				// If we get to this point, then we want the item to show up
				if (IsIncludedInSubItems( item ))
					continue;

				// create a FixedOverlayInjection
				FixedOverlayData.FixedOverlayInjection overlayInjection = new FixedOverlayData.FixedOverlayInjection( 
					item.Injection, item.ChannelName, true );

				FixedOverlayItem fixedOverlayItem = new FixedOverlayItem( this, Environment, item, overlayInjection );
				itemsToBeAdded.Add( fixedOverlayItem );
			}
			#endregion

			#region act
			// The group is closed around the edit and reopened afterwards, and listeners are
			// raised only when something actually changed, which avoids redundant redraws on every
			// context event.
			if (itemsToBeDeleted.Count > 0 || itemsToBeAdded.Count > 0)
			{
				bool isGroupOpen = IsGroupOpen;
				if (isGroupOpen)
					CloseGroup();

				foreach (FixedOverlayItem itemToBeDeleted in itemsToBeDeleted)
				{
					// Dispose before removal so the item releases its resources while still
					// attached to this caption.
					itemToBeDeleted.Dispose();
					SubItems.Remove( itemToBeDeleted );
				}
				foreach (FixedOverlayItem itemToBeAdded in itemsToBeAdded)
					SubItems.Add( itemToBeAdded );

				if (isGroupOpen)
					OpenGroup();

				// do this to let the main chromatogram know that we have new external overlays, do it right 
				// after the overlays have been removed/added
				OnExternalOverlaysChanged( EventArgs.Empty );

				// mark the visualization as dirty here
				Environment.VisualizationData.VisualizationModified = true;

			}

			// We want to call UpdateOverlayButtonState after we call OnExternalOverlaysChanged, because when 
			// OnExternalOverlaysChanged is called, then the new current chromatogram will load its overlays.  
			// This will have the effect of updating the icons
			// properly
			foreach (FixedOverlayItem item in SubItems)
			{
				item.UpdateOverlayButtonState();
				item.UpdateSelectedState();
			}

			// The caption hides itself when it has no entries, so an empty panel takes no space.
			Visible = SubItems.Count > 0;
			#endregion

		}

		/// <summary>
		/// Replaces all sub-items from restored data and rebuilds the shared overlay list as the
		/// current chromatogram, then fixed overlays that are still valid, then the restored
		/// overlaid items.
		/// </summary>
		internal void SetOverlayData( FixedOverlayData overlayData )
		{
			if (overlayData == null)
				throw new ArgumentNullException( "overlayData" );

			List<OverlayHint<ChromatogramOverlayItem>> list = new List<OverlayHint<ChromatogramOverlayItem>>();
			List<FixedOverlayItem> newSubItems = new List<FixedOverlayItem>();
			if (overlayData.OverlayInjections != null)
			{
				ChromatogramOverlayItemType type;
				foreach (FixedOverlayData.FixedOverlayInjection injection in overlayData.OverlayInjections)
				{
					if (String.IsNullOrEmpty( injection.Channel ))
						type = ChromatogramOverlayItemType.CurrentChannelFixedInjection;
					else
						type = ChromatogramOverlayItemType.FixedChromatogram;

					// attempt to get the IInjection object referred to by the Uri
					IInjection referenceInjection = null;
                    try
                    {
                        // A stored injection may no longer exist; any lookup failure is swallowed
                        // and the entry falls through to the placeholder branch.
                        referenceInjection = ItemCache.GetItem(injection.Injection) as IInjection;
                    }
                    catch (Exception)
                    {
                        // Item may not exist anymore, but still be listed in the fixed overlay data
                        // so handle this properly
                    }

					// Hidden entries and entries that cannot be resolved still get a sub-item, so
					// saving again preserves them.
					if ((referenceInjection != null) && (injection.IsOverlaid))
					{
						ChromatogramOverlayItem overlayItem =
							new ChromatogramOverlayItem( type, referenceInjection, new Channel( injection.Channel ) );

						list.Add( new OverlayHint<ChromatogramOverlayItem>( overlayItem, true ) );

						FixedOverlayItem item = new FixedOverlayItem( this, Environment, overlayItem, injection );

						newSubItems.Add( item );
					}
					else
					{
						// This form of item carries only the stored injection data and has no live
						// overlay.
						FixedOverlayItem item = new FixedOverlayItem( this, Environment, injection );

						newSubItems.Add( item );
					}
				}
			}
			// Sub-items are all built before the group is touched, so an error in building them
			// leaves the existing list intact.
			bool isGroupOpen = IsGroupOpen;
			if (isGroupOpen)
				CloseGroup();

			// Any previous sub-items are disposed before the new set is added.
			ClearAndDisposeSubItems();

			foreach (FixedOverlayItem item in newSubItems)
				SubItems.Add( item );

			if (isGroupOpen)
				OpenGroup();

			//do this to let the main chromatogram know that we have new external overlays
			OnExternalOverlaysChanged( EventArgs.Empty );

			ChromatogramOverlayData chromatogramOverlays = ContextHelper.CurrentChromatogramOverlays;
			if (chromatogramOverlays == null)
				ContextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData( list );
			else
			{
				List<OverlayHint<ChromatogramOverlayItem>> newOverlayItems = new List<OverlayHint<ChromatogramOverlayItem> >();
				newOverlayItems.Add( new OverlayHint<ChromatogramOverlayItem>( ChromatogramOverlayItem.CurrentChromatogram ) );

				foreach (OverlayHint<ChromatogramOverlayItem> hint in chromatogramOverlays.Items)
				{
					// Fixed channel current injection is included here so that when the Overlay data is saved and restored
					// if they used the fixed channel current injection, we will still use it here.  If the fixed overlay
					// data does not show it, then we will just get rid of the overlay type
					if ((hint.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChromatogram) ||
						(hint.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection) ||
						(hint.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection))
					{
						if (hint.OverlayItem.Injection != null)
						{
							// Make sure this injection is apart of the current sequence
							if (hint.OverlayItem.Injection.Parent == ContextHelper.CurrentSequence)
								newOverlayItems.Add( new OverlayHint<ChromatogramOverlayItem>( hint.OverlayItem, true ) );
						}
						else
						{
							// A fixed channel with no injection applies to whichever run is
							// current, so it is kept.
							if (hint.OverlayItem.Injection == null && hint.OverlayItem.Channel != null)
								newOverlayItems.Add( new OverlayHint<ChromatogramOverlayItem>( hint.OverlayItem, true ) );
						}

					}
				} // end of foreach

				newOverlayItems.AddRange( list );

				ContextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData( newOverlayItems );
			}

			Visible = SubItems.Count > 0;
		}

		/// <summary>
		/// Snapshots the sub-items for saving, writing each item's current overlay state back into
		/// its stored entry.
		/// </summary>
		internal FixedOverlayData GetOverlayData()
		{
			FixedOverlayData overlayData = new FixedOverlayData();
			foreach (FixedOverlayItem item in SubItems)
			{
				FixedOverlayData.FixedOverlayInjection injection = item.OverlayDataItem;
				// This updates the item's own entry object rather than a copy, so the item sees
				// the new flag as well.
				injection.IsOverlaid = item.IsOverlay;
				overlayData.OverlayInjections.Add( injection );
			}
			return overlayData;
		}

		internal IList<IInjection> GetExternalOverlayInjections()
		{
			List<IInjection> list = new List<IInjection>();

			foreach (FixedOverlayItem item in SubItems)
			{
				IInjection injection = item.Injection;
				if (injection != null)
					list.Add( injection );
			}

			return list;
		}

		#endregion

		#region eventHandler

		void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
		{
			if (e.Id == "ChromatogramOverlayData")
				this.Sync();
		}

		void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			this.Sync();
		}
		#endregion
	}
}
