/*
 * Shows one injection as a row in the navigator list, with its name, a 1-based index, its image,
 * optional overlay and save buttons in the tail, and a context menu built on first use. A
 * DataItemObserver attached in the InjectionData setter calls UpdateInjectionData when the
 * injection changes or is rolled back, which refreshes text, image and the running state. Clicks
 * and keys are routed to OpenInjection, ToggleOverlayInjection or the range and select-all overlay
 * helpers, and each of these writes a new overlay set back into
 * ContextHelper.CurrentChromatogramOverlays, which all items of the list share. While the
 * injection is running, the item listens to RunningInjectionReloader events, puts an animated
 * progress image in place of the save button during a reload, and paints a green background.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Common.Controls;
    using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Common.Utilities;
    using Data;
    using Data.Configuration;
    using Data.WeakEvents;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using DataTypeControls.ObjectAudittrail;
    using Brimerel.Chromeleon.Sdk.Addins;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using ContextData;
    using Transactions;
    using Utilities;
    using Properties;

    /// <summary>
    /// Each instance is bound to one InjectionData at a time. Its siblings are found through
    /// Parent.SubItems, and the range, select-all and drag helpers walk them in list order.
    /// </summary>
    public class InjectionNavigatorItem : NavigatorItem, IUpdateableInjectionNavigatorItem
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(InjectionNavigatorItem));

        /// <summary>
        /// Never null after construction, because the InjectionData setter throws on null.
        /// </summary>
        private InjectionData m_InjectionData;
        /// <summary>
        /// -1 means no index was assigned, and DrawItemForeground then falls back to
        /// InjectionData.InjectionIndex.
        /// </summary>
        private int m_Index = -1;
        /// <summary>
        /// Replaced on each InjectionData assignment, and its handlers are unregistered first, so
        /// only the current injection drives this item.
        /// </summary>
        private DataItemObserver m_InjectionObserver;

        /// <summary>
        /// Null when the item was built without an overlay button. Many click and key paths test
        /// OverlayButton for null to decide whether overlay gestures apply at all.
        /// </summary>
        private RichListBoxItemButton m_OverlayButton;

        /// <summary>
        /// Created together with the m_MenuItem fields below on the first read of ContextMenu.
        /// </summary>
        private ContextMenuStrip m_ContextMenu;
        private ToolStripMenuItem m_MenuItemOpen;
        private ToolStripMenuItem m_MenuItemOverlay;
        private ToolStripMenuItem m_MenuItemSave;
        private ToolStripMenuItem m_MenuItemDiscard;
        private ToolStripMenuItem m_MenuItemAuditTrail;
        /// <summary>
        /// Stays null when the lock policy was off at the time the menu was built.
        /// </summary>
        private ToolStripMenuItem m_MenuItemLock;

        /// <summary>
        /// Mirrors m_InjectionData.IsRunning. It is changed only through the IsRunning setter, so
        /// the save button images and the reloader subscriptions follow each change.
        /// </summary>
        private bool m_IsRunning = false;
        /// <summary>
        /// Non-null only while a reload progress animation is shown; DrawItemForeground paints it
        /// when set.
        /// </summary>
        private Image m_ReloadProgressImage;
        /// <summary>
        /// Null until first asked, then cached for the lifetime of the item.
        /// </summary>
        private bool? m_SupportsAsyncReload;
        private bool m_HasSaveButton;
        private bool m_HasOverlayButton;


        /// <summary>
        /// Builds an item that has both the save and the overlay button.
        /// </summary>
        public InjectionNavigatorItem(
            IDataPresentationEnvironment environment,
            InjectionData injectionData,
            NavigatorCaptionItem parent)
            : this(environment, injectionData, true, true, parent)
        {
        }

        /// <summary>
        /// The InjectionData assignment runs first, so Text, Image and the change observer are in
        /// place before any button exists. The overlay button is created and added to TailControls
        /// here, while creating the save button, or the empty button when neither is wanted, is
        /// left to base helpers.
        /// </summary>
        public InjectionNavigatorItem(
            IDataPresentationEnvironment environment,
            InjectionData injectionData,
            bool hasSaveButton,
            bool hasOverlayButton,
            NavigatorCaptionItem parent)
            : base(environment, parent)
        {
            if (injectionData == null)
            {
                throw new ArgumentNullException("injectionData");
            }
            InjectionData = injectionData;

            if (hasOverlayButton)
            {
                m_OverlayButton = new RichListBoxItemButton();
                m_OverlayButton.EnabledImage = NavigationImages.AddChannelOverlay;
                m_OverlayButton.DisabledImage = NavigationImages.AddChannelOverlay_Disabled;
                m_OverlayButton.FrameColorHovered = Color.Blue;
                m_OverlayButton.BackgroundColorHovered = Color.Orange;
                m_OverlayButton.Enabled = true;
                TailControls.Add(m_OverlayButton);
            }
            m_HasSaveButton = hasSaveButton;
            m_HasOverlayButton = hasOverlayButton;

            if (hasSaveButton)
            {
                CreateSaveButton();
            }
            else if (hasOverlayButton == false && hasSaveButton == false)
            {
                CreateEmptyButton();
            }

        }

        /// <summary>
        /// The setter throws on null, detaches the old observer, updates Text and Image, and
        /// attaches a new observer only when the injection object exists. For InjectionData without
        /// an Injection, no property-change or rollback notices reach this item.
        /// </summary>
        public InjectionData InjectionData
        {
            get
            {
                return m_InjectionData;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("InjectionData");
                }

                // Unregistering here stops the previous injection's changes from calling
                // UpdateInjectionData after the switch.
                if (m_InjectionObserver != null)
                {
                    m_InjectionObserver.UnregisterAnyPropertyChangeHandler();
                    m_InjectionObserver.UnregisterRolledBackHandler();
                }

                // Update InjectionData, otherwise refresh will not show up
                m_InjectionData = value;
                // Text goes through InjectionName, so an unnamed injection gets the numbered
                // fallback caption.
                Text = InjectionName;
                Image = m_InjectionData.Image;

                if (m_InjectionData.Injection != null)
                {
                    m_InjectionObserver = new DataItemObserver(m_InjectionData.Injection);
                    m_InjectionObserver.RegisterAnyPropertyChangeHandler(Injection_PropertyChanged);
                    m_InjectionObserver.RegisterRolledBackHandler(Injection_RolledBack);
                }
            }
        }

        /// <summary>
        /// Set from outside; a value of -1 or below makes the painted number come from the
        /// injection itself.
        /// </summary>
        public int Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
            }
        }

        public RichListBoxItemButton OverlayButton
        {
            get
            {
                return m_OverlayButton;
            }
        }



        /// <summary>
        /// A chromatogram matches through its Injection, and a signal matches through a Parent that
        /// is an IInjection. Both tests compare references, and any other item type yields false.
        /// As a result, Save and Discard only touch chromatograms and signals owned by this
        /// injection.
        /// </summary>
        private bool IsChildOfThisInjection(IDataItem item)
        {
            IChromatogram chromatogram = item as IChromatogram;
            if (chromatogram != null)
                return chromatogram.Injection == InjectionData.Injection;
            ISignal signal = item as ISignal;
            if (signal != null)
            {
                IInjection injection = signal.Parent as IInjection;
                if (injection != null)
                    return injection == InjectionData.Injection;
            }
            return false;
        }

        /// <summary>
        /// Returns null while there is no injection, so no menu is shown for such a row. The menu
        /// is built once. The overlay, save and discard items are always created but only added
        /// when the matching flag is set, because UpdateContextMenuState writes to them without
        /// checking for null.
        /// </summary>
        public override ContextMenuStrip ContextMenu
        {
            get
            {
                if (InjectionData.Injection == null)
                {
                    return null;
                }
                else if (m_ContextMenu == null)
                {
                    m_ContextMenu = new ContextMenuStrip();
                    m_ContextMenu.Opening += OnContextMenuOpening;

                    m_MenuItemOpen = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_OPEN);
                    m_MenuItemOpen.ShortcutKeyDisplayString = Properties.Resources.MENU_ITEM_SHORTCUT_ENTER;
                    m_MenuItemOpen.Click += MenuItem_Open;
                    m_ContextMenu.Items.Add(m_MenuItemOpen);

                    // Created even without an overlay button, since UpdateContextMenuState sets
                    // its Checked and Enabled on every call.
                    m_MenuItemOverlay = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_OVERLAY);
                    if (m_HasOverlayButton)
                    {
                        m_MenuItemOverlay.ShortcutKeyDisplayString = Properties.Resources.MENU_ITEM_SHORTCUT_SPACE;
                        m_MenuItemOverlay.Click += MenuItem_Overlay;
                        m_ContextMenu.Items.Add(m_MenuItemOverlay);
                    }

                    // Created whether or not it is added; UpdateContextMenuState enables it from
                    // the modified state either way.
                    m_MenuItemSave = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_SAVE);
                    {
                        if (m_HasSaveButton)
                        {
                            m_MenuItemSave.Click += MenuItem_Save;
                            m_ContextMenu.Items.Add(m_MenuItemSave);
                        }
                    }

                    m_MenuItemDiscard = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_DISCARD);
                    {
                        if (m_HasSaveButton)
                        {
                            m_MenuItemDiscard.Click += MenuItem_Discard;
                            m_ContextMenu.Items.Add(m_MenuItemDiscard);
                        }
                    }

                    m_MenuItemAuditTrail = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_SHOW_AUDIT_TRAIL);
                    {
                        m_MenuItemAuditTrail.Click += MenuItem_AuditTrail;
                        m_ContextMenu.Items.Add(m_MenuItemAuditTrail);
                    }

                    // Enable or disable locking menu item based on the group policy.
                    if (LogonData.GlobalPolicies.EnableLockInjections)
                    {
                        m_MenuItemLock = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_LOCK);
                        m_MenuItemLock.Click += MenuItem_Lock;
                        m_ContextMenu.Items.Add(m_MenuItemLock);
                    }

                    // Cache the third-party menu entries.
                    var thirdPartyMenuItems = new List<ToolStripMenuItem>();
                    foreach (var menuInfo in Environment.ThirdParty.GetNavigatorContextMenuEntries())
                    {
                        menuInfo.AssignCommandContext(SimpleCommandContext);
                        var menuItem = new ToolStripMenuItem(menuInfo.Name) { Tag = menuInfo, Image = menuInfo.Image, ToolTipText = menuInfo.Description };
                        menuItem.Click += new EventHandler(OnThirdPartyContextMenuItemClick);
                        thirdPartyMenuItems.Add(menuItem);
                    }
                    if (thirdPartyMenuItems.Count > 0)
                    {
                        m_ContextMenu.Items.Add(new ToolStripSeparator());
                        m_ContextMenu.Items.AddRange(thirdPartyMenuItems.ToArray());
                    }
                }

                // Runs on every read, not only after creation, so the enabled, checked and lock
                // text states match the current sample and overlays each time the menu is
                // requested.
                UpdateContextMenuState();
                return m_ContextMenu;
            }
        }

        public bool IsCurrentInjection
        {
            get
            {
                // Reference comparison with the shared current sample; OpenInjection sets that
                // value.
                return ContextHelper.CurrentSample == InjectionData.Injection;
            }
        }

        public bool IsOverlay
        {
            get
            {
                // Counts only permanent overlays in the current channel; temporary overlays leave
                // this false.
                return IsOverlayIn(ContextHelper.CurrentChromatogramOverlays, true /* permanent */);
            }
        }

        /// <summary>
        /// The setter acts only on a real change. When the item starts running with async reload
        /// support and a disabled save button, the button gets refresh images and is enabled, so
        /// clicking it starts a reload (see OnItemClicked). When the item stops running and the
        /// button is enabled, the save images return and the button is disabled. Because
        /// SupportsAsyncReload is cached, the same answer decides both subscribing and
        /// unsubscribing, so the handlers are added and removed in pairs.
        /// </summary>
        private bool IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                if (value != m_IsRunning)
                {
                    m_IsRunning = value;

                    if (SaveButton != null)
                    {
                        if (m_IsRunning)
                        {
                            if (SupportsAsyncReload && !SaveButton.Enabled)
                            {
                                SaveButton.EnabledImage = Properties.Resources.Refresh_16x16;
                                SaveButton.DisabledImage = Properties.Resources.Refresh_16x16;
                                SaveButton.Enabled = true;
                            }
                        }
                        else if (SaveButton.Enabled)
                        {
                            SaveButton.EnabledImage = NavigationImages.Save;
                            SaveButton.DisabledImage = NavigationImages.Save_Disabled;
                            SaveButton.Enabled = false;
                        }
                    }

                    if (SupportsAsyncReload)
                    {
                        if (m_IsRunning)
                        {
                            RunningInjectionReloader.ReloadStarted += OnRunningInjectionReloadStarted;
                            RunningInjectionReloader.ReloadEnded += OnRunningInjectionReloadEnded;
                        }
                        else
                        {
                            // Clears any progress animation left from a reload still in progress
                            // before the handlers go away.
                            HideReloadProgress();
                            RunningInjectionReloader.ReloadStarted -= OnRunningInjectionReloadStarted;
                            RunningInjectionReloader.ReloadEnded -= OnRunningInjectionReloadEnded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns all modified children of this InjectionNode.
        /// </summary>
        private List<IDataItem> AllModifiedChildren
        {
            get
            {
                // Builds a new list on each read by filtering all modified data items of the
                // environment through IsChildOfThisInjection; the list is empty when nothing of
                // this injection is modified.
                List<IDataItem> allModifiedChildren = new List<IDataItem>();
                foreach (IDataItem dataItem in DataItems.AllModifiedDataItems)
                {
                    if (IsChildOfThisInjection(dataItem))
                    {
                        allModifiedChildren.Add(dataItem);
                    }
                }
                return allModifiedChildren;
            }
        }

        /// <summary>
        /// All data item access here goes through the environment, for example SaveItems and
        /// DiscardItemModifications.
        /// </summary>
        protected IDataPresentationDataItems DataItems
        {
            get
            {
                return Environment.DataItems;
            }
        }

        /// <summary>
        /// For an empty or null name, the caption is built from the zero-based InjectionIndex plus
        /// one. An index of 2 gives "Injection #3", while an index of -1 gives 0, fails the check,
        /// and returns the empty or null name unchanged.
        /// </summary>
        private string InjectionName
        {
            get
            {
                if (string.IsNullOrEmpty(m_InjectionData.Name))
                {
                    int number = m_InjectionData.InjectionIndex + 1;
                    if (number >= 1)
                    {
                        return string.Format("Injection #{0}", number.ToString(CultureInfo.CurrentCulture));
                    }
                }
                return m_InjectionData.Name;
            }
        }

        /// <summary>
        /// Does the current instrumentation capable of reloading running injections?
        /// </summary>
        private bool SupportsAsyncReload
        {
            get
            {
                // Asked only once. After the first evaluation, RunningInjectionReloader is not
                // consulted again, even if the injection object changes.
                if (!m_SupportsAsyncReload.HasValue && InjectionData != null)
                {
                    m_SupportsAsyncReload = RunningInjectionReloader.SupportsAsyncReload(InjectionData.Injection);
                }

                return m_SupportsAsyncReload.GetValueOrDefault();
            }
        }

        /// <summary>
        /// A null overlay set means no overlays, so the result is false. Otherwise the answer is
        /// about this injection in the current channel only, with the permanent flag passed
        /// through.
        /// </summary>
        private bool IsOverlayIn(ChromatogramOverlayData overlays, bool permanent)
        {
            if (overlays == null)
            {
                return false;
            }

            return overlays.ContainsInjectionOfCurrentChannel(InjectionData.Injection, ContextHelper.CurrentChannelName, permanent);
        }

        /// <summary>
        /// Changes are ignored while an environment state exists and is anything other than
        /// StudioRunning. With no environment or no state, the update proceeds. Text, image and
        /// running state are written only when one of them differs, so a repaint is requested only
        /// for real changes; the IsRunning setter also switches the save button and the reloader
        /// subscriptions.
        /// </summary>
        private void UpdateInjectionData()
        {
            if (Environment != null)
            {
                if (Environment.State != null)
                    if (Environment.State.EnvironmentState != EnvironmentState.StudioRunning)
                        return;
            }

            string name = InjectionName;
            if (Text != name || Image != m_InjectionData.Image || IsRunning != m_InjectionData.IsRunning)
            {
                Text = name;
                Image = m_InjectionData.Image;
                IsRunning = m_InjectionData.IsRunning;
                Invalidate();
            }
        }

        /// <summary>
        /// Nothing happens when there is no injection; otherwise the audit trail is opened for the
        /// injection's Url.
        /// </summary>
        private void ShowDataItemAuditTrail()
        {
            if (m_InjectionData == null)
            {
                return;
            }
            var injection = m_InjectionData.Injection;
            if (injection == null)
            {
                return;
            }
            ObjectAudittrail.Instance.OpenObjectAudittrail(injection.Url);
        }

        /// <summary>
        /// Open is disabled for the injection that is already current. Overlay is checked for a
        /// permanent overlay and disabled in the PrinterLayout and ElectronicReport categories.
        /// Save and Discard follow SaveButtonState.IsModified().
        /// </summary>
        private void UpdateContextMenuState()
        {
            m_MenuItemOpen.Enabled = !IsCurrentInjection;
            m_MenuItemOverlay.Checked = IsOverlay;

            bool modified = SaveButtonState.IsModified();
            m_MenuItemSave.Enabled = modified;
            m_MenuItemDiscard.Enabled = modified;

            // Overlays are turned off in the printer layout and electronic report categories; the
            // item is enabled again in the other categories.
            if ((this.Environment.ActiveCategory.ObjectTypeID == "PrinterLayout")
                || (this.Environment.ActiveCategory.ObjectTypeID == "ElectronicReport"))
            {
                m_MenuItemOverlay.Enabled = false;
            }
            else
            {
                m_MenuItemOverlay.Enabled = true;
            }

            if (m_MenuItemLock != null)
            {
                IInjection injection = InjectionData.Injection;
                if (injection != null)
                {
                    m_MenuItemLock.Text = injection.SingleInjectionLocked ? Properties.Resources.MENU_ITEM_UNLOCK : Properties.Resources.MENU_ITEM_LOCK;
                    // The lock toggle requires an injection that is not locked as a whole, does
                    // not come from a backup file and is not signed, plus a current sequence. That
                    // last condition is needed because ToggleLockInjection calls CurrentSequence
                    // directly.
                    m_MenuItemLock.Enabled = (!injection.Locked) && (injection.DataSource.Type != DataSourceType.BackupFile) && (!injection.IsSigned()) && (ContextHelper.CurrentSequence != null);
                }
                else
                {
                    m_MenuItemLock.Text = Properties.Resources.MENU_ITEM_LOCK;
                    m_MenuItemLock.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Does nothing for items without an overlay button. The tooltip follows the permanent
        /// overlay state every time, but a repaint is requested only when the button image actually
        /// changes.
        /// </summary>
        public void UpdateOverlayState(ChromatogramOverlayData overlays)
        {
            if (OverlayButton == null)
            {
                return;
            }

            bool permanentOverlay = IsOverlayIn(overlays, true);
            m_OverlayButton.ToolTipText = permanentOverlay ? Properties.Resources.RemoveInjectionOverlay : Properties.Resources.AddInjectionOverlay;

            Image newStateImage = permanentOverlay ? NavigationImages.RemoveChannelOverlay : NavigationImages.AddChannelOverlay;
            if (m_OverlayButton.EnabledImage != newStateImage)
            {
                m_OverlayButton.EnabledImage = newStateImage;

                Invalidate();
            }
        }

        /// <summary>
        /// The item counts as selected when it holds the current injection or, if it has an overlay
        /// button, when it appears in the given overlays with permanent set to false. The running
        /// state is synced as well, and all changes share a single repaint.
        /// </summary>
        public void UpdateSelectedState(ChromatogramOverlayData overlays)
        {
            bool forceUpdate = false;

            bool selectUpdate = IsCurrentInjection;

            if (!selectUpdate && OverlayButton != null)
                selectUpdate = IsOverlayIn(overlays, false);


            if (Selected != selectUpdate)
            {
                Selected = selectUpdate;
                forceUpdate = true;
            }

            if (IsRunning != m_InjectionData.IsRunning)
            {
                IsRunning = m_InjectionData.IsRunning;
                forceUpdate = true;
            }

            if (forceUpdate)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// The shown number is Index when set, otherwise InjectionIndex, and it is drawn 1-based.
        /// The progress image is painted only inside this branch, so it needs a non-negative
        /// number.
        /// </summary>
        protected override void DrawItemForeground(DrawItemEventArgs e)
        {
            // Draw the index
            int number = Index >= 0 ? Index : InjectionData != null ? InjectionData.InjectionIndex : -1;
            if (number >= 0)
            {
                Font font = Font ?? e.Font;

                string text = (number + 1).ToString(CultureInfo.CurrentCulture);
                SizeF stringSize = e.Graphics.MeasureString(text, font);
                // The cast drops the fraction, so a measured width of 13.7 becomes 13.
                var stringSizeRoundedUp = (int)stringSize.Width;
                // LeftMargin only grows, to the widest number drawn so far, and each number is
                // drawn ending at that margin so the digits line up on the right. For example,
                // with "9" measuring 7 and then "10" measuring 14, the margin becomes 14, so "9"
                // starts 7 pixels further right than "10".
                if (stringSizeRoundedUp > LeftMargin)
                {
                    LeftMargin = stringSizeRoundedUp;
                }

                // Centers the text vertically in the row. For bounds of height 20 and a font of
                // height 13, the text starts 3 pixels below Top.
                int top = e.Bounds.Top + (e.Bounds.Height - font.Height) / 2;
                int left = e.Bounds.Left + LeftMargin - stringSizeRoundedUp;

                Color foreColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarItemTextColor;
                using (Brush indexForeBrush = new SolidBrush(foreColor))
                {
                    e.Graphics.DrawString(
                        text,
                        font,
                        indexForeBrush,
                        left,
                        top);
                }

                // Draw reload progress.
                Image image = m_ReloadProgressImage;
                if (image != null)
                {
                    // The image is placed 10 pixels from the right edge, and further left by the
                    // overlay button's width when that button exists, so it does not cover the
                    // button.
                    int imageLeft = e.Bounds.Right - image.Width - 10;
                    if (OverlayButton != null)
                    {
                        imageLeft -= OverlayButton.Width;
                    }

                    Rectangle imageRectangle = new Rectangle(
                        imageLeft,
                        e.Bounds.Top + (e.Bounds.Height - image.Height) / 2,
                        image.Width,
                        image.Height);

                    // Advances the frames of animated images before drawing, so each repaint
                    // requested by OnFrameChangedEventHandler shows the next frame.
                    ImageAnimator.UpdateFrames();
                    e.Graphics.DrawImage(image, imageRectangle);
                }
            }

            base.DrawItemForeground(e);
        }

        /// <summary>
        /// A running injection gets a horizontal green gradient, darker when the row is selected;
        /// every other state uses the base painting.
        /// </summary>
        protected override void DrawItemBackground(DrawItemEventArgs e)
        {
            if (IsRunning)
            {
                if (Selected)
                {
                    using (Brush brush = new LinearGradientBrush(e.Bounds, Color.FromArgb(121, 216, 172), Color.FromArgb(206, 240, 224), LinearGradientMode.Horizontal))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }
                else
                {
                    using (Brush brush = new LinearGradientBrush(e.Bounds, Color.LightGreen, Color.FromArgb(237, 252, 237), LinearGradientMode.Horizontal))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }
            }
            else
            {
                base.DrawItemBackground(e);
            }
        }

        /// <summary>
        /// Without an injection this does nothing, and with no modified chromatograms or signals no
        /// save call is made.
        /// </summary>
        private void SaveChromatograms()
        {
            if (InjectionData.Injection == null)
            {
                return;
            }

            var modifiedChildren = AllModifiedChildren;
            if (modifiedChildren.Count > 0)
            {
                Environment.DataItems.SaveItems(modifiedChildren);
            }
        }

        /// <summary>
        /// Each modified child is discarded one by one, then the injection is reloaded, and the
        /// "DataProcessing" undo stack is cleared if it exists. Without an injection, none of these
        /// steps runs.
        /// </summary>
        private void DiscardChromatograms()
        {
            if (InjectionData.Injection == null)
            {
                return;
            }
            // Discards all chromatogram changes.
            foreach (var dataItem in AllModifiedChildren)
            {
                Environment.DataItems.DiscardItemModifications(dataItem);
            }
            // Reloads the injection to update the node.
            InjectionData.Injection.Reload(ItemReloadOptions.None);

            // Clears the data processing undo/redo stack.
            IUndoRedo baseLineUndoRedo = Environment.UndoRedo.FindStack("DataProcessing");
            if (baseLineUndoRedo != null)
            {
                baseLineUndoRedo.Clear();
            }
        }

        /// <summary>
        /// A missing overlay set is replaced by an empty one. ToggleInjection returns a new set,
        /// and writing it back into ContextHelper is what makes the change take effect. Passing
        /// true makes a permanent overlay, false a temporary one.
        /// </summary>
        public void ToggleOverlayInjection(bool permanent)
        {
            if (InjectionData.Injection == null)
            {
                return;
            }
            var currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays ?? new ChromatogramOverlayData();
            ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.ToggleInjection(InjectionData.Injection, ContextHelper.CurrentSample, ContextHelper.CurrentChannelName, permanent);
        }

        /// <summary>
        /// startIndex is the position of the current injection among the sibling injection items,
        /// and endIndex is this item's position plus indexOffset. For siblings 0 to 5 with the
        /// current one at 1 and this item at 3, an offset of +1 gives 1, 2, 3 and 4 as temporary
        /// overlays in ascending order. With the current item at 4 and this one at 2, they are
        /// added from 4 down to 2.
        /// </summary>
        protected void SetTemporaryInjectionOverlayRange(int indexOffset)
        {
            // Calculated orderedTemporaryOverlayInjections from the overlay mouse move
            // selection in the navigator.
            int startIndex = -1;
            int endIndex = -1;
            List<InjectionNavigatorItem> allInjectionItems = new List<InjectionNavigatorItem>(Parent.SubItems.OfType<InjectionNavigatorItem>());
            foreach (InjectionNavigatorItem injectionNavigatorItem in allInjectionItems)
            {
                if (injectionNavigatorItem.IsCurrentInjection)
                {
                    startIndex = allInjectionItems.IndexOf(injectionNavigatorItem);
                }
                if (injectionNavigatorItem == this)
                {
                    endIndex = allInjectionItems.IndexOf(this) + indexOffset;
                }
            }

            List<ChromatogramOverlayItem> temporaryOverlays = null;
            // When no sibling is current, startIndex stays -1 and none of these branches matches.
            // An endIndex pushed outside the list by the offset also matches none.
            if (startIndex < endIndex && startIndex >= 0 && endIndex < allInjectionItems.Count)
            {
                temporaryOverlays = new List<ChromatogramOverlayItem>();
                for (int i = startIndex; i <= endIndex; i++)
                {
                    temporaryOverlays.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, allInjectionItems[i].InjectionData.Injection, null));
                }
            }
            else if (endIndex < startIndex && endIndex >= 0 && startIndex < allInjectionItems.Count)
            {
                temporaryOverlays = new List<ChromatogramOverlayItem>();
                for (int i = startIndex; i >= endIndex; i--)
                {
                    temporaryOverlays.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, allInjectionItems[i].InjectionData.Injection, null));
                }
            }
            else if (indexOffset != 0 && startIndex == endIndex && startIndex >= 0 && startIndex < allInjectionItems.Count)
            {
                // add key down
                temporaryOverlays = new List<ChromatogramOverlayItem>();
                temporaryOverlays.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, allInjectionItems[startIndex].InjectionData.Injection, null));
            }

            // make overlays if any.
            if (temporaryOverlays != null)
            {
                var currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays ?? new ChromatogramOverlayData();
                ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.ReplaceTemporayOverlays(temporaryOverlays);
            }
            // or, open the injection if nothing selected.
            else if (indexOffset == 0)
            {
                OpenInjection();
            }
        }

        /// <summary>
        /// Sets the shared current sample, which IsCurrentInjection of every sibling compares
        /// against. For items with an overlay button, the temporary fixed-injection overlays are
        /// then removed when overlays other than the current chromatogram are present.
        /// </summary>
        public void OpenInjection()
        {
            {
                ContextHelper.CurrentSample = InjectionData.Injection;

                if (OverlayButton != null)
                {
                    // Removes all fixed injection overlays and switches to single view.
                    var currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays;
                    if (currentChromatogramOverlays != null && currentChromatogramOverlays.ContainsOverlaysExceptCurrentChromatogram)
                    {
                        ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.RemoveAllTemporaryOverlays(ChromatogramOverlayItemType.CurrentChannelFixedInjection);
                    }
                }
            }
        }

        /// <summary>
        /// Triggered by Ctrl+A. This makes one temporary fixed-injection overlay per sibling
        /// injection item, including this one, and replaces whatever temporary overlays were set
        /// before.
        /// </summary>
        private void TemporaryOverlayAllItems()
        {
            List<InjectionNavigatorItem> allInjectionItems = new List<InjectionNavigatorItem>(Parent.SubItems.OfType<InjectionNavigatorItem>());
            List<ChromatogramOverlayItem> temporaryOverlays = new List<ChromatogramOverlayItem>();
            foreach (InjectionNavigatorItem item in allInjectionItems)
            {
                temporaryOverlays.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, item.InjectionData.Injection, null));
            }
            if (temporaryOverlays != null)
            {
                var currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays ?? new ChromatogramOverlayData();
                ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.ReplaceTemporayOverlays(temporaryOverlays);
            }
        }

        /// <summary>
        /// Used by Space on a selected item. The list starts with the current sample when there is
        /// one, then adds each temporary fixed-injection overlay that List.Contains does not
        /// already find. The whole list is passed to TogglePermanentOverlays at once.
        /// </summary>
        private void TogglePermanentOverlaysForAllSelectedItems()
        {
            // make a list: use current sample + marked items
            var currentChromatogramOverlays = ContextHelper.CurrentChromatogramOverlays ?? new ChromatogramOverlayData();

            List<ChromatogramOverlayItem> markedInjections = new List<ChromatogramOverlayItem>();
            if (ContextHelper.CurrentSample != null)
            {
                markedInjections.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, ContextHelper.CurrentSample, null));
            }
            foreach (OverlayHint<ChromatogramOverlayItem> checkItem in currentChromatogramOverlays.Items)
            {
                if (checkItem.IsTemporary && checkItem.OverlayItem.OverlayType != ChromatogramOverlayItemType.CurrentChromatogram
                    && checkItem.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChannelFixedInjection
                    && !markedInjections.Contains(checkItem.OverlayItem))
                {
                    markedInjections.Add(checkItem.OverlayItem);
                }
            }
            ContextHelper.CurrentChromatogramOverlays = currentChromatogramOverlays.TogglePermanentOverlays(markedInjections);
        }


        /// <summary>
        /// When this item is among the overlays (with permanent set to false), all siblings that
        /// are current, this item or overlaid are dragged together; otherwise only this injection
        /// is dragged.
        /// </summary>
        public override bool InitiateDragDrop()
        {
            ChromatogramOverlayData overlays = ContextHelper.CurrentChromatogramOverlays;

            if (IsOverlayIn(overlays, false))
            {
                return InitiateDragDrop(this.Parent, overlays);
            }
            else
            {
                return InitiateDragDrop(this.InjectionData.Injection);
            }
        }

        /// <summary>
        /// Collects the injections in sibling order and starts a single drag for all of them. It
        /// returns false only when nothing was collected.
        /// </summary>
        private bool InitiateDragDrop(NavigatorCaptionItem parent, ChromatogramOverlayData overlays)
        {
            List<InjectionNavigatorItem> allInjectionItems = new List<InjectionNavigatorItem>(parent.SubItems.OfType<InjectionNavigatorItem>());
            var allInjectonsNeedDrag = new List<IInjection>();

            foreach (InjectionNavigatorItem injectionItem in allInjectionItems)
            {
                if (injectionItem.IsCurrentInjection || injectionItem == this
                    || (overlays != null && injectionItem.IsOverlayIn(overlays, false)))
                    allInjectonsNeedDrag.Add(injectionItem.InjectionData.Injection);
            }

            if (allInjectonsNeedDrag.Any())
            {
                StudioDragDropHelper.InitiateDragDrop
                    (allInjectonsNeedDrag,  /* Injections that need drag & drop */
                    DragDropEffects.Copy | DragDropEffects.Link,  /* Allow the target to copy or create shortcuts to selected Injections */
                    this.Font);  /* Preserve the Font for clipboard Injection item view purpose */
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns false without starting a drag when there is no injection.
        /// </summary>
        private bool InitiateDragDrop(IInjection injection)
        {
            if (injection == null)
            {
                return false;
            }
            else
            {
                StudioDragDropHelper.InitiateDragDrop(
                    injection,                          /* Injection that needs drag & drop */
                    DragDropEffects.Copy | DragDropEffects.Link,  /* Allow the target to copy or create shortcuts to selected Injections */
                    Font);  /* Preserve the Font for clipboard Injection item view purpose */
                return true;
            }
        }

        /// <summary>
        /// Add-in entries are checked each time the menu opens, not only once when it is built.
        /// </summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            CheckAddinItems();
        }

        /// <summary>
        /// The data list holds at most one Url, the one of this injection, and is empty when there
        /// is none. The command comes from the Tag set while the menu was built. Any exception is
        /// logged and reported here, so an add-in failure does not leave the click handler.
        /// </summary>
        private void OnThirdPartyContextMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                List<Uri> dataItems = new List<Uri>();

                // Only one item at a time for the sequences
                if (InjectionData != null && InjectionData.Injection != null)
                {
                    dataItems.Add(InjectionData.Injection.Url);
                }

                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                if (menuItem != null)
                {
                    IMenuCommandInfo menuInfo = menuItem.Tag as IMenuCommandInfo;
                    if (menuInfo != null)
                    {
                        menuInfo.Instance.Execute(dataItems);
                    }
                }
            }
            catch (Exception exception)
            {
                s_Log.Error(exception);
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        #region Event Handlers
        /// <summary>
        /// Any property change of the observed injection leads to the same comparison-based
        /// refresh.
        /// </summary>
        private void Injection_PropertyChanged(IDataItem dataItem)
        {
            UpdateInjectionData();
        }

        /// <summary>
        /// A rollback can restore the old name, image or running state, so the same refresh runs.
        /// </summary>
        private void Injection_RolledBack(object sender, DataItemRolledBackEventArgs e)
        {
            UpdateInjectionData();
        }
        #endregion Event Handlers


        #region Action event handlers

        /// <summary>
        /// Each menu handler reports its own exceptions instead of letting them leave the UI event.
        /// </summary>
        private void MenuItem_Open(object sender, EventArgs e)
        {
            try
            {
                OpenInjection();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void MenuItem_Overlay(object sender, EventArgs e)
        {
            try
            {
                ToggleOverlayInjection(true);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void MenuItem_Save(object sender, EventArgs e)
        {
            try
            {
                SaveChromatograms();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void MenuItem_Discard(object sender, EventArgs e)
        {
            try
            {
                DiscardChromatograms();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void MenuItem_AuditTrail(object sender, EventArgs e)
        {
            try
            {
                ShowDataItemAuditTrail();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        /// <summary>
        /// The lock failure exception is caught first and shown as a message only; every other
        /// exception gets the full report. The specific catch has to come before the general one.
        /// </summary>
        private void MenuItem_Lock(object sender, EventArgs e)
        {
            try
            {
                ToggleLockInjection();
            }
            catch (InjectionLockFailedException exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, ErrorReportMode.MessageOnly);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }
        #endregion Action event handlers


        #region Item event handlers

        /// <summary>
        /// The base handler runs first. A click on the save button reloads a running injection and
        /// saves a finished one, and the overlay button makes a permanent overlay and returns. A
        /// click on the row makes a temporary overlay with Ctrl, selects a range with Shift, and
        /// otherwise opens the injection. Without an overlay button, the modifiers are ignored and
        /// the injection is opened.
        /// </summary>
        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            base.OnItemClicked(e);

            if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick)
            {
                if (SaveButton != null && e.Control == SaveButton)
                {
                    #region Save
                    try
                    {
                        if (IsRunning)
                        {
                            RunningInjectionReloader.ReloadInjection(InjectionData.Injection);
                        }
                        else
                        {
                            SaveChromatograms();
                        }
                    }
                    catch (Exception exception)
                    {
                        ChromeleonExceptionHandler.ReportError(exception);
                    }
                    #endregion Save
                }
                else if (OverlayButton != null && e.Control == OverlayButton)
                {
                    #region Overlay
                    ToggleOverlayInjection(true);  // Make the overlay permanent
                    return;
                    #endregion Overlay
                }
            }

            // Note, the button itself eats both key and mouse events and passes them to parent.
            else if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
            {
                // Checked before Shift, so Ctrl+Shift+click toggles a temporary overlay instead of
                // selecting a range.
                if (Keyboard.IsControlKeyPressed && OverlayButton != null)
                {
                    ToggleOverlayInjection(false);  // Make the overlay hint
                }
                else if (Keyboard.IsShiftKeyPressed && OverlayButton != null)
                {
                    SetTemporaryInjectionOverlayRange(0);
                }
                else
                {
                    OpenInjection();
                }
            }

        }

        /// <summary>
        /// Without Alt and Shift, an item with an overlay button handles Ctrl+A, Enter, Ctrl+Space
        /// and Space, while an item without one handles only Enter. With Shift and an overlay
        /// button, Up and Down extend the temporary range by one item in that direction, and Space
        /// toggles a temporary overlay. The base handler is always called afterwards, also when
        /// Handled was set.
        /// </summary>
        protected override void OnKeyAction(RichListBoxItemKeyEventArgs e)
        {
            if (!e.Key.Alt && !e.Key.Shift)
            {
                if (OverlayButton != null)
                {
                    if (e.Key.Control && e.Key.KeyCode == Keys.A)
                    {
                        TemporaryOverlayAllItems();
                        e.Handled = true;
                    }

                    if (e.Key.KeyCode == Keys.Enter)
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
                        // On a selected item, Space turns the current sample and all marked
                        // temporary overlays into permanent ones together; on an unselected item
                        // it toggles only this one as temporary.
                        if (Selected)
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
                else
                {
                    if (e.Key.KeyCode == Keys.Enter)
                    {
                        OpenInjection();
                        e.Handled = true;
                    }
                }
            }
            else if (!e.Key.Alt && (e.Key.Shift == true) && (OverlayButton != null))
            {
                if (e.Key.Shift && e.Key.KeyCode == Keys.Up)
                {
                    SetTemporaryInjectionOverlayRange(-1);
                    e.Handled = true;
                }
                else if (e.Key.Shift && e.Key.KeyCode == Keys.Down)
                {
                    SetTemporaryInjectionOverlayRange(+1);
                    e.Handled = true;
                }
                else if (e.Key.Shift && e.Key.KeyCode == Keys.Space)
                {
                    ToggleOverlayInjection(false);
                    e.Handled = true;
                }
            }
            base.OnKeyAction(e);
        }

        #endregion Item event handlers


        #region RunningInjectionReloader event handlers

        /// <summary>
        /// The handler removes itself once the item is disposed, no longer running, or lacks a save
        /// button or an injection. Otherwise it shows progress only when the event's Uri matches
        /// this injection, so reloads of other injections are ignored.
        /// </summary>
        private void OnRunningInjectionReloadStarted(object sender, DataEventArgs<Uri> e)
        {
            if (IsDisposed || IsRunning == false || SaveButton == null || InjectionData == null || InjectionData.Injection == null)
            {
                RunningInjectionReloader.ReloadStarted -= OnRunningInjectionReloadStarted;
                HideReloadProgress();
                return;
            }
            if (e.Data != null && UriHelper.IsUriMatch(InjectionData.Injection.Url, e.Data))
            {
                ShowReloadProgress();
            }
        }

        /// <summary>
        /// Unlike the start handler, there is no Uri check here, so the end of any reload hides
        /// this item's progress. The handler removes itself under the same conditions as the start
        /// handler.
        /// </summary>
        private void OnRunningInjectionReloadEnded(object sender, DataEventArgs<Uri> e)
        {
            if (IsDisposed || IsRunning == false || SaveButton == null || InjectionData == null || InjectionData.Injection == null)
            {
                RunningInjectionReloader.ReloadEnded -= OnRunningInjectionReloadEnded;
            }

            // It's assumed that the same injection won't start for reloading twice. If
            // unfortunately it happens, hiding the animation image means the end of whole reload sequence.
            HideReloadProgress();
        }

        #endregion RunningInjectionReloader event handlers


        #region Reloading progress animation

        /// <summary>
        /// The save button is taken out of the tail while the progress image is shown, and
        /// DrawItemForeground paints the image near the right edge. An animatable image calls
        /// OnFrameChangedEventHandler on each frame change.
        /// </summary>
        private void ShowReloadProgress()
        {
            // Shows the progress animation if the reloading of the data file is in progress.
            if (SaveButton != null && TailControls.Contains(SaveButton))
            {
                TailControls.Remove(SaveButton);
            }
            m_ReloadProgressImage = Properties.Resources.UpdateProgress_Small;
            if (ImageAnimator.CanAnimate(m_ReloadProgressImage))
            {
                ImageAnimator.Animate(m_ReloadProgressImage, OnFrameChangedEventHandler);
            }
            Invalidate();
        }

        /// <summary>
        /// Stops the animation and clears the image. The save button returns to the tail only while
        /// the item is still running, with its hover state reset.
        /// </summary>
        private void HideReloadProgress()
        {
            // Revalidates the save button.
            if (m_ReloadProgressImage != null)
            {
                ImageAnimator.StopAnimate(m_ReloadProgressImage, OnFrameChangedEventHandler);
                m_ReloadProgressImage = null;
            }
            if (SaveButton != null)
            {
                if (!TailControls.Contains(SaveButton) && IsRunning)
                {
                    TailControls.Add(SaveButton);
                    SaveButton.Hovered = false;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Stops its own animation once the item is disposed, has no image, is no longer running or
        /// has no owner. Otherwise each new frame requests a repaint.
        /// </summary>
        private void OnFrameChangedEventHandler(object sender, EventArgs e)
        {
            if (IsDisposed || m_ReloadProgressImage == null || IsRunning == false || Owner == null)
            {
                if (m_ReloadProgressImage != null)
                {
                    ImageAnimator.StopAnimate(m_ReloadProgressImage, OnFrameChangedEventHandler);
                }
                return;
            }

            Invalidate();
        }

        #endregion Reloading progress animation


        #region InjectionNavigatorItem own functions

        /// <summary>
        /// Calls CurrentSequence without a null check; the menu entry is enabled only while a
        /// current sequence exists.
        /// </summary>
        private void ToggleLockInjection()
        {
            if (InjectionData.Injection != null)
            {
                ContextHelper.CurrentSequence.ToggleSingleInjectionLocked(InjectionData.Injection);
            }
        }

        #endregion InjectionNavigatorItem own functions


        #region Disposing

        /// <summary>
        /// Runs only once, guarded by IsDisposed. The reloader handlers are removed whether or not
        /// they were added, since removing an unknown handler from an event has no effect. Then the
        /// animation is stopped, the menu is disposed and the observer is detached before the base
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    RunningInjectionReloader.ReloadStarted -= OnRunningInjectionReloadStarted;
                    RunningInjectionReloader.ReloadEnded -= OnRunningInjectionReloadEnded;

                    if (m_ReloadProgressImage != null)
                    {
                        ImageAnimator.StopAnimate(m_ReloadProgressImage, OnFrameChangedEventHandler);
                        m_ReloadProgressImage = null;
                    }

                    if (m_ContextMenu != null)
                    {
                        m_ContextMenu.Dispose();
                        m_ContextMenu = null;
                    }

                    if (m_InjectionObserver != null)
                    {
                        m_InjectionObserver.UnregisterAnyPropertyChangeHandler();
                        m_InjectionObserver.UnregisterRolledBackHandler();
                        m_InjectionObserver = null;
                    }
                }

                base.Dispose(disposing);
            }
        }

        #endregion Disposing
    }
}
