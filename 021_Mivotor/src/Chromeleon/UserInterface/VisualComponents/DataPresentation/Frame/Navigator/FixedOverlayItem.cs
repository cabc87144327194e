/*
 * Shows one stored fixed-overlay entry in the navigator list. It resolves the entry's injection
 * and optional channel through ItemCache, and lets the user open it, overlay it on the current
 * chromatogram, view its audit trail, drag it or remove it. Tail buttons, clicks, Ctrl+Space and
 * the lazily built context menu all lead to ToggleOverlayInjection, OpenInjection or
 * RemoveFromList. Overlay state lives in ContextHelper.CurrentChromatogramOverlays, and toggling
 * or removing assigns a new value there, always with permanent set to true. The
 * m_OverlayItemExists flag is raised in the constructor and dropped when an injection or channel
 * lookup fails; after that the item shows as unavailable and its lookups return null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	internal class FixedOverlayItem : NavigatorItem
	{
		/// <summary>
		/// Caption this item belongs to; RemoveFromList asks it to Sync when there is no overlay
		/// entry to remove.
		/// </summary>
		private FixedOverlayCaptionItem m_CaptionItem;
		/// <summary>
		/// Stored definition of the entry, giving the injection URI, the channel name (possibly
		/// empty) and the display name.
		/// </summary>
		private FixedOverlayData.FixedOverlayInjection m_OverlayDataItem;
		/// <summary>
		/// Overlay entry for this item; it may be null until the first toggle creates it.
		/// </summary>
		private ChromatogramOverlayItem m_OverlayItem;
		private RichListBoxItemButton m_OverlayButton;
		private RichListBoxItemButton m_RemoveButton;
		/// <summary>
		/// Set by RemoveFromList so the owner can tell that the user closed this entry.
		/// </summary>
		private bool m_ItemHasBeenClosed;
		/// <summary>
		/// True while the injection (and channel, if one is named) can still be resolved; a failed
		/// lookup clears it for good.
		/// </summary>
		private bool m_OverlayItemExists;
		private ContextMenuStrip m_ContextMenu;
		private ToolStripMenuItem m_MenuItemOverlay;
		private ToolStripMenuItem m_MenuItemAuditTrail;
		private ToolStripMenuItem m_MenuItemRemove;
		/// <summary>
		/// The setter refreshes the overlay button image, because IsOverlay is decided by this
		/// object.
		/// </summary>
		public ChromatogramOverlayItem OverlayItem {
            get
            {
                return m_OverlayItem;
            }
            set
            {
                m_OverlayItem = value;
                UpdateOverlayButtonState();
            }
        }

		/// <summary>
		/// False when there is no overlay data in the context or no overlay entry has been created
		/// yet.
		/// </summary>
		public bool IsOverlay
		{
            get
            {
                var overlayData = ContextHelper.CurrentChromatogramOverlays;
                if (overlayData == null) return false;
                if (m_OverlayItem == null) return false;
                // permanent: true is the permanence used when adding and removing, so
                // the button state agrees with ToggleOverlayInjection.
                return overlayData.ContainsOverlay(m_OverlayItem, permanent: true);
            }
        }

		public bool ItemHasBeenClosed
        {
		    get { return m_ItemHasBeenClosed; }
        }

		/// <summary>
		/// The setter refreshes the row text from the entry's Name.
		/// </summary>
		public FixedOverlayData.FixedOverlayInjection OverlayDataItem
		{
            get { return m_OverlayDataItem; }
            set
            {
                m_OverlayDataItem = value;
                UpdateItemText();
            }
        }

		/// <summary>
		/// Looks up the injection URI in ItemCache on every access. If the lookup throws, the flag
		/// is cleared and the exception message becomes the tooltip, so this and later calls return
		/// null without trying again.
		/// </summary>
		public IInjection Injection
		{
            get
            {
                if (m_OverlayItemExists && OverlayDataItem != null)
                {
                    try
                    {
                        var injection = ItemCache.GetItem(OverlayDataItem.Injection) as IInjection;
                        return injection;
                    }
                    catch (Exception ex)
                    {
                        m_OverlayItemExists = false;
                        ToolTip = ex.Message;
                    }
                }
                return null;
            }
        }

		/// <summary>
		/// Resolves Injection first, then the signal keyed by the stored channel. An empty channel
		/// simply returns null. A channel missing from the injection's signals marks the item
		/// unavailable and puts the channel-not-available message in the tooltip.
		/// </summary>
		public IChromatogram Chromatogram
		{
            get
            {
                if (m_OverlayItemExists && OverlayDataItem != null)
                {
                    try
                    {
                        var injection = Injection;
                        var channelName = OverlayDataItem.Channel;
                        if (injection != null && !String.IsNullOrEmpty(channelName))
                        {
                            if (injection.Signals.ContainsKey(channelName))
                            {
                                return injection.Signals[channelName].Chromatogram;
                            }
                            m_OverlayItemExists = false;
                            ToolTip = String.Format(Resources.ERROR_CHANNEL_NOT_AVAILABLE, channelName, injection);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_OverlayItemExists = false;
                        ToolTip = ex.Message;
                    }
                }
                return null;
            }
        }

		/// <summary>
		/// Returns null when there is no stored entry. Otherwise the menu is built once and cached,
		/// and its Overlay check mark is refreshed on every access. The Overlay and Audit trail
		/// items keep the flag value they had when the menu was first built.
		/// </summary>
		public override ContextMenuStrip ContextMenu
		{
            get
            {
                // No context if there is no injection.
                if (m_OverlayDataItem == null) return null;

                if (m_ContextMenu == null)
                {
                    m_ContextMenu = new ContextMenuStrip();
                    m_ContextMenu.Opening += OnContextMenuOpening;

                    m_MenuItemOverlay = new ToolStripMenuItem(Resources.MENU_ITEM_OVERLAY);
                    m_MenuItemOverlay.Enabled = m_OverlayItemExists;
                    m_MenuItemOverlay.Click += MenuItem_Overlay;
                    m_ContextMenu.Items.Add(m_MenuItemOverlay);

                    m_MenuItemAuditTrail = new ToolStripMenuItem(Resources.MENU_ITEM_SHOW_AUDIT_TRAIL);
                    m_MenuItemAuditTrail.Enabled = m_OverlayItemExists;
                    m_MenuItemAuditTrail.Click += MenuItem_AuditTrail;
                    m_ContextMenu.Items.Add(m_MenuItemAuditTrail);

                    m_MenuItemRemove = new ToolStripMenuItem(Resources.MENU_ITEM_REMOVE);
                    m_MenuItemRemove.Click += MenuItem_Remove;
                    m_ContextMenu.Items.Add(m_MenuItemRemove);

                    // Create the 3rd party menus.
                    var list = new List<ToolStripMenuItem>();
                    foreach (var info in Environment.ThirdParty.GetNavigatorContextMenuEntries())
                    {
                        // Each add-in entry gets this item's command context before it is wrapped.
                        // Tag keeps the entry so the click handler can run its command.
                        info.AssignCommandContext(SimpleCommandContext);
                        var menuItem = new ToolStripMenuItem(info.Name)
                        {
                            Tag = info,
	                        Image = info.Image,
	                        ToolTipText = info.Description
                        };
                        menuItem.Click += OnThirdPartyContextMenuItemClick;
                        list.Add(menuItem);
                    }
                    // The separator is added only when at least one add-in entry exists.
                    if (list.Count > 0)
                    {
                        m_ContextMenu.Items.Add(new ToolStripSeparator());
                        m_ContextMenu.Items.AddRange(list.ToArray());
                    }
                }

                UpdateContextMenuState();
                return m_ContextMenu;
            }
        }

		/// <summary>
		/// Compares the resolved injection with the context's current sample; false whenever the
		/// lookup yields null.
		/// </summary>
		public bool IsCurrentInjection
		{
            get
            {
                var current = Injection;
                return current != null && ContextHelper.CurrentSample == current;
            }
        }

		/// <summary>
		/// Compares the resolved chromatogram with the context's current chromatogram; false for an
		/// empty channel or a failed lookup.
		/// </summary>
		public bool IsCurrentChromatogram
		{
            get
            {
                var current = Chromatogram;
                return current != null && ContextHelper.CurrentChromatogram == current;
            }
        }

		/// <summary>
		/// captionItem and overlayDataItem are required, while overlayItem may be null.
		/// UpdateImageAndToolTip must run before CreateOverlayButton, because the button takes its
		/// Enabled state from the flag that the first call sets.
		/// </summary>
		public FixedOverlayItem(FixedOverlayCaptionItem captionItem, IDataPresentationEnvironment environment, ChromatogramOverlayItem overlayItem, FixedOverlayData.FixedOverlayInjection overlayDataItem)
            : base(environment, captionItem)
        {
            if (captionItem == null) throw new ArgumentNullException("captionItem");
            if (overlayDataItem == null) throw new ArgumentNullException("overlayData");

            m_OverlayItem = overlayItem;
            m_CaptionItem = captionItem;
            m_OverlayDataItem = overlayDataItem;

            UpdateImageAndToolTip();
            CreateRemoveButton();
            CreateOverlayButton();
            UpdateItemText();
        }

		/// <summary>
		/// Builds the item without an overlay entry; ToggleOverlayInjection creates one on first
		/// use.
		/// </summary>
		public FixedOverlayItem(FixedOverlayCaptionItem captionItem, IDataPresentationEnvironment environment, FixedOverlayData.FixedOverlayInjection overlayDataItem)
            : this(captionItem, environment, null, overlayDataItem)
        {
        }

		#region Private Context Menu Event Handlers

		/// <summary>
		/// Menu handlers report exceptions through the error handler so they do not escape the
		/// click event.
		/// </summary>
		private void MenuItem_Overlay(object sender, EventArgs e)
		{
			try
			{
				ToggleOverlayInjection();
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}

		private void MenuItem_AuditTrail(object sender, EventArgs e)
		{
            try
            {
                ShowDataItemAuditTrail();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

		private void MenuItem_Remove(object sender, EventArgs e)
		{
            try
            {
                RemoveFromList();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

		#endregion

		/// <summary>
		/// Tail-button clicks remove the item or toggle its overlay. A plain click on the row opens
		/// the injection.
		/// </summary>
		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
            base.OnItemClicked(e);

            switch (e.Action)
            {
                // Handle tail control clicks
                case RichListBoxItemEventArgs.ActionType.ButtonClick:
                    if (e.Control == m_RemoveButton)
                    {
                        RemoveFromList();
                    }
                    else if (e.Control == m_OverlayButton)
                    {
                        ToggleOverlayInjection();
                    }
                    break;
                // Handle item clicks
                case RichListBoxItemEventArgs.ActionType.Click:
                    // Ctrl+click toggles the overlay instead of opening the injection.
                    if (Keyboard.IsControlKeyPressed && m_OverlayButton != null)
                    {
                        ToggleOverlayInjection();
                    }
                    else
                    {
                        OpenInjection();
                    }
                    break;
            }
		}

		/// <summary>
		/// Ctrl+Space toggles the overlay. Space alone is marked handled but does nothing. Space
		/// with Shift or Alt passes on unhandled. The base handler runs in every case.
		/// </summary>
		protected override void OnKeyAction(RichListBoxItemKeyEventArgs e)
		{
            // Space to toggle overlay
		    if (e.Key.KeyCode == Keys.Space && !e.Key.Alt && !e.Key.Shift)
			{
			    if (e.Key.Control && m_OverlayButton != null)
			    {
			        ToggleOverlayInjection();
			    }
			    e.Handled = true;
			}
			base.OnKeyAction(e);
		}

		/// <summary>
		/// Lets add-in entries refresh their state each time the menu opens.
		/// </summary>
		private void OnContextMenuOpening(object sender, CancelEventArgs e)
		{
            CheckAddinItems();
        }

		/// <summary>
		/// Passes a list holding zero or one URI, taken from GetSelectedUrl, to the add-in command
		/// stored in the clicked item's Tag. Errors are logged and then reported.
		/// </summary>
		private void OnThirdPartyContextMenuItemClick(object sender, EventArgs e)
		{
		    try
		    {
		        var list = new List<Uri>();
		        var url = GetSelectedUrl();
		        if (url != null)
		        {
		            list.Add(url);
		        }
		        var menuItem = sender as ToolStripMenuItem;
		        if (menuItem != null)
		        {
		            var info = menuItem.Tag as IMenuCommandInfo;
		            if (info != null)
		            {
		                info.Instance.Execute(list);
		            }
		        }
		    }
		    catch (Exception ex)
		    {
		        s_Log.Error(ex);
		        ChromeleonExceptionHandler.ReportError(ex);
		    }
		}

		/// <summary>
		/// With no channel this returns the injection's URL; with a channel it returns the URL of
		/// the signal that owns the chromatogram. It returns null when the entry, injection,
		/// chromatogram or signal cannot be resolved.
		/// </summary>
		private Uri GetSelectedUrl()
		{
            Uri selectedUrl = null;
            if (OverlayDataItem != null)
            {
                var injection = Injection;
                if (injection != null)
                {
                    var channelName = OverlayDataItem.Channel;
                    if (String.IsNullOrEmpty(channelName))
                    {
                        selectedUrl = injection.Url;
                    }
                    else
                    {
                        var chrom = Chromatogram;
                        if (chrom != null)
                        {
                            var sig = chrom.Parent as ISignal;
                            if (sig != null)
                            {
                                selectedUrl = sig.Url;
                            }
                        }
                    }
                }
            }
            return selectedUrl;
        }

		/// <summary>
		/// Refuses to start a drag once the entry is marked unavailable.
		/// </summary>
		public override bool InitiateDragDrop()
		{
			if (!m_OverlayItemExists)
			{
				return false;
			}
			return InitiateDragDrop(OverlayDataItem.Injection);
		}

		/// <summary>
		/// Drags the resolved injection as a link, drawn with the parent list's item font. Returns
		/// false when the injection cannot be resolved or the drag helper throws.
		/// </summary>
		private bool InitiateDragDrop(Uri uri)
		{
            try
            {
                var injection = Injection;
                if (injection != null)
                {
                    StudioDragDropHelper.InitiateDragDrop(injection, DragDropEffects.Link, Parent.ItemFont);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
            return false;
        }

		private void UpdateItemText()
		{
            if (OverlayDataItem == null)
            {
                Text = string.Empty;
            }
            else
            {
                Text = OverlayDataItem.Name;
            }
        }

		/// <summary>
		/// Sets the flag before reading Injection, so the lookup is actually tried. For example, if
		/// ItemCache throws, Injection clears the flag and puts the exception message in the
		/// tooltip, and the image becomes NotAvailable. With a channel, the tooltip shows the
		/// signal text unless the chromatogram lookup fails.
		/// </summary>
		private void UpdateImageAndToolTip()
		{
            if (OverlayDataItem == null) return;

            m_OverlayItemExists = true;

            // Determine the image and tool tip.
            var injection = Injection;
            if (injection != null)
            {
                var chann = OverlayDataItem.Channel;
                if (!string.IsNullOrEmpty(chann))
                {
                    var chrom = Chromatogram;
                    if (chrom != null)
                    {
                        var sig = chrom.Parent as ISignal;
                        if (sig != null) ToolTip = sig.ToString();
                    }
                }
                else
                {
                    ToolTip = injection.ToString();
                }
            }

            // Set the image (or if not available, the "not available" image).
            if (m_OverlayItemExists && injection != null)
            {
                Image = NavigationImages.GetInjectionImage(injection);
            }
            else
            {
                Image = NavigationImages.NotAvailable;
            }
        }

		/// <summary>
		/// The remove button is always enabled, so even an unavailable entry can be removed.
		/// </summary>
		private void CreateRemoveButton()
		{
            m_RemoveButton = new RichListBoxItemButton(Resources.Delete_16x16)
            {
                FrameColorHovered = Color.Blue,
                BackgroundColorHovered = Color.Orange,
                Enabled = true
            };
            TailControls.Add(m_RemoveButton);
        }

		/// <summary>
		/// Enabled follows the availability flag, and UpdateOverlayButtonState sets the add/remove
		/// image.
		/// </summary>
		private void CreateOverlayButton()
		{
            m_OverlayButton = new RichListBoxItemButton()
            {
                FrameColorHovered = Color.Blue,
                BackgroundColorHovered = Color.Orange,
                Enabled = m_OverlayItemExists
            };
            TailControls.Add(m_OverlayButton);
            UpdateOverlayButtonState();
        }

		/// <summary>
		/// Creates the overlay entry on first use, then adds it to or removes it from the context's
		/// overlays.
		/// </summary>
		private void ToggleOverlayInjection()
		{
			if (m_OverlayItem == null)
			{
				// Create the overlay here.
				 try
				{
				    // This first lookup lets an unresolvable injection throw before any entry is
				    // built. The failure is reported with SuppressAndContinue, and nothing
				    // changes.
				    ItemCache.GetItem(m_OverlayDataItem.Injection);
				    // An empty channel gives a CurrentChannelFixedInjection entry; a named channel
				    // gives a FixedChromatogram entry for that channel.
				    if (String.IsNullOrEmpty(m_OverlayDataItem.Channel))
				    {
				        m_OverlayItem = new ChromatogramOverlayItem(
                            ChromatogramOverlayItemType.CurrentChannelFixedInjection,
                            ItemCache.GetItem(m_OverlayDataItem.Injection) as IInjection,
                            new Channel(m_OverlayDataItem.Channel));
				    }
				    else
				    {
				        m_OverlayItem = new ChromatogramOverlayItem(
                            ChromatogramOverlayItemType.FixedChromatogram,
                            ItemCache.GetItem(m_OverlayDataItem.Injection) as IInjection,
                            new Channel(m_OverlayDataItem.Channel));
				    }
				}
				catch (Exception ex)
				{
				    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.SuppressAndContinue);
				    return;
				}
			}

		    // There are three cases. With no overlay data, new data holding only this entry is
		    // created. If the entry is already present it is removed; otherwise it is added. The
		    // result is assigned back to the context each time.
		    if (m_OverlayItem != null)
		    {
                var currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays;
                if (currentChromatogramOverlays == null)
                {
                    var overlayList = new List<OverlayHint<ChromatogramOverlayItem>>();
                    overlayList.Add(new OverlayHint<ChromatogramOverlayItem>(m_OverlayItem, true));
                    ContextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(overlayList);
                }
                else if (currentChromatogramOverlays.ContainsOverlay(m_OverlayItem, true))
                {
                    ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.RemoveOverlay(m_OverlayItem, true);
                }
                else
                {
                    ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.AddOverlay(m_OverlayItem, true);
                }
            }
        }

		/// <summary>
		/// A FixedChromatogram entry makes its chromatogram current and its injection the current
		/// sample. Any other entry only sets the current sample. A failed lookup leaves the context
		/// unchanged.
		/// </summary>
		public void OpenInjection()
		{
            if (OverlayItem != null && OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChromatogram)
            {
                var current = Chromatogram;
                if (current != null)
                {
                    ContextHelper.CurrentChromatogram = current;
                    ContextHelper.CurrentSample = current.Injection;
                }
            }
            else
            {
                var current = Injection;
                if (current != null)
                {
                    ContextHelper.CurrentSample = current;
                }
            }
        }

		/// <summary>
		/// Opens the audit trail for the stored injection URI; it does nothing when there is no
		/// entry or no URI.
		/// </summary>
		private void ShowDataItemAuditTrail()
		{
            if (m_OverlayDataItem == null) return;
            if (m_OverlayDataItem.Injection == null) return;

            ObjectAudittrail.Instance.OpenObjectAudittrail(m_OverlayDataItem.Injection);
        }

		/// <summary>
		/// Does nothing before CreateOverlayButton has run. The image is swapped and the row
		/// repainted only when the image actually changes.
		/// </summary>
		internal void UpdateOverlayButtonState()
		{
            if (m_OverlayButton == null) return;

            if (IsOverlay)
            {
                if (m_OverlayButton.EnabledImage != NavigationImages.RemoveChannelOverlay)
                {
                    m_OverlayButton.EnabledImage = NavigationImages.RemoveChannelOverlay;
                    Invalidate();
                }
            }
            else
            {
                if (m_OverlayButton.EnabledImage != NavigationImages.AddChannelOverlay)
                {
                    m_OverlayButton.EnabledImage = NavigationImages.AddChannelOverlay;
                    Invalidate();
                }
            }
        }

		/// <summary>
		/// FixedChromatogram entries are selected when their chromatogram is current, and other
		/// entries when their injection is the current sample. The row repaints only when the state
		/// changes.
		/// </summary>
		internal void UpdateSelectedState()
        {
            bool selected;
            if (OverlayItem != null && OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChromatogram)
            {
                selected = IsCurrentChromatogram;
            }
            else
            {
                selected = IsCurrentInjection;
            }

            if (Selected != selected)
            {
                Selected = selected;
                Invalidate();
            }
        }

		/// <summary>
		/// Must run after the ContextMenu getter has created m_MenuItemOverlay; that getter is its
		/// only caller.
		/// </summary>
		private void UpdateContextMenuState()
		{
            m_MenuItemOverlay.Checked = IsOverlay;
        }

		/// <summary>
		/// Marks the item closed first, whichever branch follows.
		/// </summary>
		private void RemoveFromList()
		{
            m_ItemHasBeenClosed = true;

            // Remove this item from the current chromatogram overlays.
            var nothingToSyn = true;
            if (m_OverlayItem != null)
            {
                var overlayData = ContextHelper.CurrentChromatogramOverlays;
                if (overlayData != null)
                {
                    // Removal goes through the context, using the same permanence as
                    // ToggleOverlayInjection.
                    ContextHelper.CurrentChromatogramOverlays = overlayData.RemoveOverlay(m_OverlayItem, permanent: true);
                    nothingToSyn = false;
                }
            }

            // If we don't have a "current" overlay, we have to sync.
            if (nothingToSyn)
            {
                m_CaptionItem.Sync();
            }
        }

		/// <summary>
		/// The IsDisposed guard keeps a second Dispose from running again. The cached menu is
		/// released only on an explicit dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (!IsDisposed)
            {
                if (disposing && m_ContextMenu != null)
                {
                    m_ContextMenu.Dispose();
                    m_ContextMenu = null;
                }
                base.Dispose(disposing);
            }
        }

		/// <summary>
		/// Used by the add-in click handler to log failures before reporting them.
		/// </summary>
		private static readonly log4net.ILog s_Log =
            log4net.LogManager.GetLogger(typeof (FixedOverlayItem));
	}
}
