/*
 * Represents one injection as an entry in a navigator list. The user can make it the current
 * sample, or add it to or remove it from the chromatogram overlays, through a tail button, mouse
 * clicks with Ctrl or Shift, keyboard shortcuts and a context menu that is built on first use. All
 * overlay state lives in ContextHelper.CurrentChromatogramOverlays, and every change is made by
 * assigning back the new value returned from a method on that overlay data. The item subscribes to
 * the environment context's OnOtherDataObjectChanged event and, for the "ChromatogramOverlayData"
 * id, refreshes its button image, tooltip and selection highlight. Dispose removes that
 * subscription and disposes the menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;
using Brimerel.Chromeleon.Sdk.Addins;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// Navigator item of an injection in a Fixed Calibration study.
	/// </summary>
	internal class FixedCalibrationInjectionItem : NavigatorItem
    {
        #region class members

        /// <summary>
        /// Injection shown by this item. It stays null if only the parent-only constructor ran; in
        /// that case ContextMenu returns null, and the overlay toggle and audit trail return early.
        /// </summary>
        private IInjection m_Injection;
        /// <summary>
        /// Tail button that toggles a permanent overlay. CreateOverlayButton creates it from the
        /// parent-only constructor, which the injection constructor chains to.
        /// </summary>
        private RichListBoxItemButton m_OverlayButton;

        /// <summary>
        /// Built on the first ContextMenu access and disposed in Dispose; the three menu item
        /// fields are set only once it has been built.
        /// </summary>
        private ContextMenuStrip m_ContextMenu;
        private ToolStripMenuItem m_MenuItemOpen;
        private ToolStripMenuItem m_MenuItemOverlay;
        private ToolStripMenuItem m_MenuItemAuditTrail;

        private static readonly ILog s_Log;
        #endregion class members

        #region constructors & destructor

        static FixedCalibrationInjectionItem()
        {
            s_Log = LogManager.GetLogger(typeof(FixedCalibrationInjectionItem));
        }

        /// <summary>
        /// Subscribes to overlay changes on the shared context, so the button and highlight follow
        /// edits made from other items. This handler is unsubscribed in Dispose.
        /// </summary>
        public FixedCalibrationInjectionItem(IDataPresentationEnvironment environment, FixedCalibrationInjectionCaptionItem parent) :
            base(environment, parent)
        {

            // Text stays empty until the Injection setter assigns the injection's name.
            base.Text = string.Empty;
            CreateOverlayButton();

            // Dispose removes this handler with a new delegate for the same instance method, which
            // matches under delegate equality.
            environment.Context.OnOtherDataObjectChanged += new EventHandler<OtherContextData.EventArgs>(Context_OnOtherDataObjectChanged);

        }




        public FixedCalibrationInjectionItem(IDataPresentationEnvironment environment, IInjection injection, FixedCalibrationInjectionCaptionItem parent) :
            this(environment, parent)
        {
            // The check must come before the setter, because the setter reads the injection's name
            // and image.
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            Injection = injection;
            // Refreshes the button again now that Injection is set; the refresh inside
            // CreateOverlayButton ran before any injection was assigned.
            UpdateOverlayButton(ContextHelper.CurrentChromatogramOverlays);
        }

        #endregion constructors & destructor

        #region properties

        public IInjection Injection
        {
            get
            {
                return m_Injection;
            }
            set
            {
                // The setter has no null check of its own; a null value fails when reading Name.
                m_Injection = value;
                Text = m_Injection.Name;
                Image = NavigationImages.GetInjectionImage(m_Injection);
            }
        }

        public override ContextMenuStrip ContextMenu
        {
            get
            {
                if (Injection == null)
                {
                    return null;
                }

                // The menu is built once, and later accesses reuse it.
                if (m_ContextMenu == null)
                {
                    m_ContextMenu = new ContextMenuStrip();
                    m_ContextMenu.Opening += new CancelEventHandler(OnContextMenuOpening);

                    //menu item "Open"
                    m_MenuItemOpen = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_OPEN);
                    m_MenuItemOpen.ShortcutKeyDisplayString = Properties.Resources.MENU_ITEM_SHORTCUT_ENTER;
                    m_MenuItemOpen.Click += new EventHandler(MenuItem_Open);
                    m_ContextMenu.Items.Add(m_MenuItemOpen);

					//menu item "Overlay"
					m_MenuItemOverlay = new ToolStripMenuItem(Resources.MENU_ITEM_OVERLAY);
					m_MenuItemOverlay.ShortcutKeyDisplayString = Properties.Resources.MENU_ITEM_SHORTCUT_SPACE;
					m_MenuItemOverlay.Click += new EventHandler(MenuItem_Overlay);
					m_ContextMenu.Items.Add(m_MenuItemOverlay);

					//menu item "Show audit trail..."
					m_MenuItemAuditTrail = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_SHOW_AUDIT_TRAIL);
                    m_MenuItemAuditTrail.Click += new EventHandler(MenuItem_AuditTrail);
                    m_ContextMenu.Items.Add(m_MenuItemAuditTrail);

                    //Add Menu items from the third party add-ins
                    var thirdPartyCommands = new List<ToolStripMenuItem>();
                    // Each add-in entry receives this item's command context and is stored in the
                    // menu item's Tag, where OnThirdPartyContextMenuItemClick reads it back.
                    foreach (var menuInfo in Environment.ThirdParty.GetNavigatorContextMenuEntries())
                    {
                        menuInfo.AssignCommandContext(SimpleCommandContext);
                        var item = new ToolStripMenuItem(menuInfo.Name)
                        {
                            Tag = menuInfo,
                            Image = menuInfo.Image,
                            ToolTipText = menuInfo.Description
                        };

                        item.Click += new EventHandler(OnThirdPartyContextMenuItemClick);

                        thirdPartyCommands.Add(item);
                    }

                    // The separator is added only when at least one add-in entry exists.
                    if (thirdPartyCommands.Count > 0)
                    {
                        m_ContextMenu.Items.Add(new ToolStripSeparator());
                        m_ContextMenu.Items.AddRange(thirdPartyCommands.ToArray());
                    }
                }

                // Runs on every access, because the current sample and overlays can change between
                // openings of the same cached menu.
                UpdateContextMenuState();

                return m_ContextMenu;
            }
        }

        /// <summary>
		/// Indicates if this item is the current injection.
        /// </summary>
        public bool IsCurrentInjection
        {
            get
            {
				// Compares the current sample with this item's injection by reference, through the
				// == operator on the declared types.
				return ContextHelper.CurrentSample == Injection;
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Adds the button to TailControls and sets its initial image and tooltip from the current
        /// overlay data.
        /// </summary>
        private void CreateOverlayButton()
        {
            // state is as default
            m_OverlayButton = new RichListBoxItemButton();
            m_OverlayButton.FrameColorHovered = System.Drawing.Color.Blue;
            m_OverlayButton.BackgroundColorHovered = System.Drawing.Color.Orange;
            m_OverlayButton.Enabled = true;
            base.TailControls.Add(m_OverlayButton);

            var overlays = ContextHelper.CurrentChromatogramOverlays;
            UpdateOverlayButton(overlays);
        }

		private void UpdateOverlayButton(ChromatogramOverlayData overlays)
        {
            if (m_OverlayButton == null)
            {
                return;
            }
            // Only permanent membership drives the button. For example, an injection that is
            // overlaid only temporarily still shows the add image and the add tooltip.
            bool isOverlay = IsOverlayIn(overlays, true);

            m_OverlayButton.ToolTipText = isOverlay ? Resources.RemoveInjectionOverlay : Resources.AddInjectionOverlay;
            var image = isOverlay ? NavigationImages.RemoveChannelOverlay : NavigationImages.AddChannelOverlay;
            // Invalidate runs only when the image actually changes, so repeated overlay events
            // that change nothing cause no repaint.
            if (m_OverlayButton.EnabledImage != image)
            {
                m_OverlayButton.EnabledImage = image;
                Invalidate();
            }
        }

		/// <summary>
		/// Marks the item as selected when it is the current injection, or otherwise when the
		/// overlay data contains it for the current channel with the permanent flag set to false.
		/// Invalidate runs only when Selected flips.
		/// </summary>
		private void UpdateSelectedState(ChromatogramOverlayData overlays)
        {
            bool changed = false;
            bool selected = this.IsCurrentInjection;

            if (!selected && m_OverlayButton != null)
            {
                selected = IsOverlayIn(overlays, false);
            }

            if (this.Selected != selected)
            {
                this.Selected = selected;
                changed = true;
            }

            if (changed)
            {
                Invalidate();
            }

        }

        private void UpdateContextMenuState()
        {
            // Open is disabled when this injection is already the current sample. The Overlay
            // item's check mark follows permanent membership, the same check the button uses.
            m_MenuItemOpen.Enabled = !IsCurrentInjection;
            m_MenuItemOverlay.Checked = this.IsOverlay;
        }

        /// <summary>
        /// Reads the context overlays itself and checks them with the permanent flag set to true,
        /// which matches what UpdateOverlayButton shows.
        /// </summary>
        private bool IsOverlay
        {
            get
            {
				var overlays = ContextHelper.CurrentChromatogramOverlays;
                if (overlays == null) { return false; }
                return overlays.ContainsInjectionOfCurrentChannel(Injection, ContextHelper.CurrentChannelName, true);
            }
        }

		private bool IsOverlayIn(ChromatogramOverlayData overlays, bool permanent)
        {
            if (overlays == null) { return false; }
            return overlays.ContainsInjectionOfCurrentChannel(Injection, ContextHelper.CurrentChannelName, permanent);
        }

        /// <summary>
        /// Starts from an empty ChromatogramOverlayData when the context holds none. It passes this
        /// injection, the current sample and the current channel name, then writes the returned
        /// data back to the context.
        /// </summary>
        private void ToggleOverlayInjection(bool permanent)
        {
            if (Injection == null)
            {
                return;
            }

			var overlays = ContextHelper.CurrentChromatogramOverlays;
            if (overlays == null)
            {
				overlays = new ChromatogramOverlayData();
            }

			ContextHelper.CurrentChromatogramOverlays = overlays.ToggleInjection(Injection, ContextHelper.CurrentSample, ContextHelper.CurrentChannelName, permanent);
        }

        /// <summary>
        /// Builds temporary overlays for the run of sibling items between the current injection and
        /// this item shifted by indexOffset. The method is called with 0 for a Shift-click and with
        /// -1 or +1 for Shift+Up or Shift+Down.
        /// </summary>
        protected void SetTemporaryInjectionOverlayRange(int indexOffset)
        {
            // Only FixedCalibrationInjectionItem siblings count, so the indexes ignore other kinds
            // of sub-items.
            var captionItem = Parent;
            int indexStart = -1;
            int indexEnd = -1;
            // The siblings are copied into a list so that IndexOf and indexing use one fixed
            // order.
            var items = new List<FixedCalibrationInjectionItem>(captionItem.SubItems.OfType<FixedCalibrationInjectionItem>());
            foreach (var item in items)
            {
                // indexStart is the position of the current injection and stays -1 if no sibling
                // is current. indexEnd is this item's position plus indexOffset.
                if (item.IsCurrentInjection)
                {
                    indexStart = items.IndexOf(item);
                }

                if (item == this)
                {
                    indexEnd = items.IndexOf(this) + indexOffset;
                }
            }

            List<ChromatogramOverlayItem> overlayItems = null;
            // Example with siblings A, B, C, D where B is current (start 1) and this item is D
            // with offset 0 (end 3). Overlays are B, C and D, listed from the current injection
            // outward.
            if (indexStart < indexEnd && indexStart >= 0 && indexEnd < items.Count)
            {
                overlayItems = overlayItems = new List<ChromatogramOverlayItem>();
                for (int i = indexStart; i <= indexEnd; i++)
                {
                    var injection = items[i].Injection;
                    overlayItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null));
                }
            }
            else if (indexEnd < indexStart && indexEnd >= 0 && indexStart < items.Count)
            {
                overlayItems = overlayItems = new List<ChromatogramOverlayItem>();
                for (int i = indexStart; i >= indexEnd; i--)
                {
                    var injection = items[i].Injection;
                    overlayItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null));
                }
            }
            else if (indexOffset != 0 && indexStart == indexEnd && indexStart >= 0 && indexStart < items.Count)
            {
                overlayItems = overlayItems = new List<ChromatogramOverlayItem>();
                var injection = items[indexStart].Injection;
                overlayItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null));
            }

            if (overlayItems != null)
            {
                var overlays = ContextHelper.CurrentChromatogramOverlays;
                if (overlays == null)
                {
                    overlays = new ChromatogramOverlayData();
                }

                // Replaces the temporary overlays with the computed run.
                ContextHelper.CurrentChromatogramOverlays = overlays.ReplaceTemporayOverlays(overlayItems);
            }
            else
            {
                // No range was found, for example after a plain Shift-click on the current item or
                // when nothing is current. With offset 0 this opens the injection; with a nonzero
                // offset nothing happens.
                if (indexOffset == 0)
                {
                    OpenInjection();
                }
            }
        }

        /// <summary>
        /// Makes every sibling injection item a temporary overlay, this item included, through the
        /// same replace call used for ranges. Ctrl+A triggers it.
        /// </summary>
        private void TemporaryOverlayAllItems()
        {
            var captionItem = Parent;
            var items = new List<FixedCalibrationInjectionItem>(captionItem.SubItems.OfType<FixedCalibrationInjectionItem>());
            List<ChromatogramOverlayItem> overlayItems = new List<ChromatogramOverlayItem>();
            foreach (var item in items)
            {
                var injection = item.Injection;
                overlayItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null));
            }

            if (overlayItems != null)
            {
                var overlays = ContextHelper.CurrentChromatogramOverlays;
                if (overlays == null)
                {
                    overlays = new ChromatogramOverlayData();
                }

                ContextHelper.CurrentChromatogramOverlays = overlays.ReplaceTemporayOverlays(overlayItems);
            }
        }

        /// <summary>
        /// Gathers the current sample and every temporary fixed-injection overlay, then toggles
        /// permanent overlay for that whole set in one call.
        /// </summary>
        private void TogglePermanentOverlaysForAllSelectedItems()
        {
            var overlays = ContextHelper.CurrentChromatogramOverlays;
            if (overlays == null)
            {
                overlays = new ChromatogramOverlayData();
            }

            //collect all selected items
            var selectedItems = new List<ChromatogramOverlayItem>();
            if (ContextHelper.CurrentSample != null)
            {
                selectedItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, ContextHelper.CurrentSample, null));
            }

            foreach (var ov in overlays.Items)
            {
                if (ov.IsTemporary && ov.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection)
                {
                    // Contains uses ChromatogramOverlayItem equality, so an overlay item equal to
                    // the current sample entry is not added a second time.
                    if (!selectedItems.Contains(ov.OverlayItem))
                    {
                        selectedItems.Add(ov.OverlayItem);
                    }
                }
            }
            ContextHelper.CurrentChromatogramOverlays = overlays.TogglePermanentOverlays(selectedItems);
        }

        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            // A button click toggles the permanent overlay. A row click with Ctrl toggles the
            // temporary overlay, Shift overlays a range from the current injection to this item,
            // and a plain click opens the injection.
            if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick)
            {
                if (e.Control == m_OverlayButton)
                {
                    ToggleOverlayInjection(true); // permanent
                }
            }
            else if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
            {
                if (Keyboard.IsControlKeyPressed && m_OverlayButton != null)
                {
                    ToggleOverlayInjection(false); // temporary
                }
                else if (Keyboard.IsShiftKeyPressed && m_OverlayButton != null)
                {
                    SetTemporaryInjectionOverlayRange(0);
                }
                else
                {
                    OpenInjection();
                }
            }
        }

        protected override void OnKeyAction(RichListBoxItemKeyEventArgs e)
        {
            // This block handles keys without Alt or Shift. Enter is tested before Ctrl+Space, so
            // Ctrl+Enter also opens the injection.
            if (!e.Key.Alt && !e.Key.Shift)
            {
                if (m_OverlayButton != null)
                {
                    if (e.Key.Control && e.Key.KeyCode == Keys.A)
                    {
                        TemporaryOverlayAllItems();
                        e.Handled = true;
                    }
                    else if (e.Key.KeyCode == Keys.Return)
                    {
                        OpenInjection();
                        e.Handled = true;
                    }
                    else if (e.Key.Control && e.Key.KeyCode == Keys.Space)
                    {
                        ToggleOverlayInjection(false);
                        e.Handled = true;
                    }
                    else if (e.Key.KeyCode == Keys.Space)
                    {
                        // toggle permanent overlays for selected chromatograms
                        if (this.Selected)
                        {
							TogglePermanentOverlaysForAllSelectedItems();
                        }
                        else
                        {
                            ToggleOverlayInjection(false);
                        }
                        e.Handled = true;
                    }
                }
                else if (e.Key.KeyCode == Keys.Return)
                {
                    OpenInjection();
                    e.Handled = true;
                }
            }

            if (!e.Key.Alt && e.Key.Shift)
            {
                if (m_OverlayButton != null)
                {
                    // Shift+Up and Shift+Down extend the range to the item above or below this
                    // one, as traced in SetTemporaryInjectionOverlayRange.
                    if (e.Key.Shift && e.Key.KeyCode == Keys.Up)
                    {
                        SetTemporaryInjectionOverlayRange(-1);
                        e.Handled = true;
                    }
                    else if (e.Key.Shift && e.Key.KeyCode == Keys.Down)
                    {
                        SetTemporaryInjectionOverlayRange(1);
                        e.Handled = true;
                    }
                    else if (e.Key.Shift && e.Key.KeyCode == Keys.Space)
                    {
                        ToggleOverlayInjection(false);
                        e.Handled = true;
                    }
                }
            }

            // The base handler runs even when Handled has already been set here.
            base.OnKeyAction(e);
        }

        private void OpenInjection()
        {
			// Makes this injection the current sample. After that, temporary fixed-injection
			// overlays are removed, but only when the overlay data holds overlays other than the
			// current chromatogram.
			ContextHelper.CurrentSample = Injection;

			// remove all temporary overlays
			if (m_OverlayButton != null)
			{
				var overlays = ContextHelper.CurrentChromatogramOverlays;
				if (overlays != null && overlays.ContainsOverlaysExceptCurrentChromatogram)
				{
					ContextHelper.CurrentChromatogramOverlays = overlays.RemoveAllTemporaryOverlays(ChromatogramOverlayItemType.CurrentChannelFixedInjection);
				}
			}
		}


        private void ShowDataItemAuditTrail()
        {
            if (Injection == null)
            {
                return;
            }

            // Opens the shared audit trail view for the injection's URL.
            ObjectAudittrail.Instance.OpenObjectAudittrail(Injection.Url);
        }

        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            // Runs the add-in item check each time the cached menu is about to open.
            CheckAddinItems();
        }

        private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            // Ignores every other context object id. The button is refreshed from permanent
            // membership first, and then the selection highlight.
            if (e.Id == "ChromatogramOverlayData")
            {
                var overlays = e.Data.OverlayData;
                UpdateOverlayButton(overlays);
                UpdateSelectedState(overlays);
            }
        }

        private void OnThirdPartyContextMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The add-in command receives a list holding this injection's URL, or an empty
                // list when there is no injection.
                var urls = new List<Uri>();
                if (Injection != null)
                {
                    urls.Add(Injection.Url);
                 }

                var item = sender as ToolStripMenuItem;

                if (item != null)
                {
                    var info = item.Tag as IMenuCommandInfo;
                    if (info != null)
                    {
                        // The command comes from the Tag set when the menu was built; a menu item
                        // without an IMenuCommandInfo tag does nothing.
                        info.Instance.Execute(urls);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the add-in are logged and reported instead of leaving the click
                // handler.
                s_Log.Error(ex);
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void MenuItem_Open(object sender, EventArgs e)
        {
            try
            {
                // Like the other menu handlers, this reports exceptions through
                // ChromeleonExceptionHandler instead of letting them escape the event.
                OpenInjection();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

		private void MenuItem_Overlay(object sender, EventArgs e)
		{
			try
			{
			    // The menu toggles the permanent overlay, the same action as the tail button.
			    ToggleOverlayInjection(true);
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

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes a second call do nothing. The event handler is removed so
            // the shared context stops holding and updating a disposed item.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    Environment.Context.OnOtherDataObjectChanged -= new EventHandler<OtherContextData.EventArgs>(Context_OnOtherDataObjectChanged);
                    if (m_ContextMenu != null)
                    {
                        m_ContextMenu.Dispose();
                        m_ContextMenu = null;
                    }
                }
                base.Dispose(disposing);
            }
        }


        #endregion methods
    }
}
