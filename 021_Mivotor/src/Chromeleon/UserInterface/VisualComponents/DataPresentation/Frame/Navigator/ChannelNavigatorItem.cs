/*
 * Represents one channel as a row of the channel navigator and keeps that row in step with the
 * frame's context. Clicks, keys and the context menu come down to three actions: making the
 * channel current, toggling it as an overlay of the current injection, and saving its changed
 * data. All three act through ContextHelper or the environment's data items rather than on the
 * item itself. UpdateState reads the same context back to refresh the image, tooltip, selection
 * highlight, overlay button and save state, and repaints only when something visible changed.
 * Opening and overlay requests do nothing for channel data without a channel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// An item of the channel navigator: one channel of the sequence's injections. A click makes it the
	/// current channel (Ctrl+click hints it as an overlay of the current injection); its overlay button
	/// overlays it permanently, its save button saves the changed chromatogram of the channel in the
	/// current injection.
	/// </summary>
	public class ChannelNavigatorItem : NavigatorItem
	{
		#region Fields

		private readonly ChannelData m_ChannelData;
		private RichListBoxItemButton m_OverlayButton;

		private ContextMenuStrip m_ContextMenu;
		private ToolStripMenuItem m_MenuItemOpen;
		private ToolStripMenuItem m_MenuItemOverlay;
		private ToolStripMenuItem m_MenuItemSave;

		#endregion Fields

		#region Constructor

		public ChannelNavigatorItem(IDataPresentationEnvironment environment, ChannelData channelData, bool hasSaveButton, bool hasOverlayButton, NavigatorCaptionItem parent)
			: base(environment, parent)
		{
			// Null channel data is rejected here, so every other member can use m_ChannelData
			// without a check.
			if (channelData == null)
				throw new ArgumentNullException("channelData");

			m_ChannelData = channelData;
			Text = channelData.DisplayName;
			// The image is taken for the injection that is current at construction; UpdateState
			// replaces it once the current injection changes.
			Image = channelData.GetImage(ContextHelper.CurrentSample);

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

			if (hasSaveButton)
				CreateSaveButton();
			else if (!hasOverlayButton)
				CreateEmptyButton();
		}

		#endregion Constructor

		#region Properties

		public ChannelData ChannelData
		{
			get { return m_ChannelData; }
		}

		public RichListBoxItemButton OverlayButton
		{
			get { return m_OverlayButton; }
		}

		/// <summary>Whether the channel is the current channel of the frame.</summary>
		public bool IsCurrentChannel
		{
			get { return Channel.Equals(ContextHelper.CurrentChannel, m_ChannelData.Channel); }
		}

		public override ContextMenuStrip ContextMenu
		{
			get
			{
				// The menu is built once, on first request, with entries only for the buttons this
				// item has. Later reads only refresh the entries' states, so the menu reflects the
				// context at the moment it is opened.
				if (m_ContextMenu == null)
				{
					m_ContextMenu = new ContextMenuStrip();

					m_MenuItemOpen = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_OPEN);
					m_MenuItemOpen.ShortcutKeyDisplayString = Properties.Resources.MENU_ITEM_SHORTCUT_ENTER;
					m_MenuItemOpen.Click += MenuItem_Open;
					m_ContextMenu.Items.Add(m_MenuItemOpen);

					if (m_OverlayButton != null)
					{
						m_MenuItemOverlay = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_OVERLAY);
						m_MenuItemOverlay.ShortcutKeyDisplayString = Properties.Resources.MENU_ITEM_SHORTCUT_SPACE;
						m_MenuItemOverlay.Click += MenuItem_Overlay;
						m_ContextMenu.Items.Add(m_MenuItemOverlay);
					}

					if (SaveButton != null)
					{
						m_MenuItemSave = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_SAVE);
						m_MenuItemSave.Click += MenuItem_Save;
						m_ContextMenu.Items.Add(m_MenuItemSave);
					}
				}

				// Open is disabled for the channel that is already current. Overlay is checked
				// only for a permanent overlay, so a temporary hint leaves it unchecked. Save is
				// enabled only while the save state counts as modified.
				m_MenuItemOpen.Enabled = !IsCurrentChannel;
				if (m_MenuItemOverlay != null)
					m_MenuItemOverlay.Checked = IsOverlayIn(ContextHelper.CurrentChromatogramOverlays, true);
				if (m_MenuItemSave != null)
					m_MenuItemSave.Enabled = SaveButtonState.IsModified();
				return m_ContextMenu;
			}
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Brings the item in line with the frame: the channel's image for the current injection and its
		/// description, whether it is current or hinted as an overlay, its overlay and its save state.
		/// </summary>
		public void UpdateState()
		{
			IInjection currentSample = ContextHelper.CurrentSample;
			ChromatogramOverlayData overlays = ContextHelper.CurrentChromatogramOverlays;
			bool repaint = false;

			// Images are compared by reference, so a repaint is flagged only when GetImage returns
			// a different object.
			Image image = m_ChannelData.GetImage(currentSample);
			if (Image != image)
			{
				Image = image;
				repaint = true;
			}
			// An item without a channel gets no tooltip.
			ToolTip = m_ChannelData.Channel != null ? m_ChannelData.GetInfoText(currentSample) : null;

			if (m_OverlayButton != null)
			{
				// The button shows the remove image and text only for a permanent overlay; a
				// temporary hint leaves it offering to add.
				bool permanentOverlay = IsOverlayIn(overlays, true);
				m_OverlayButton.ToolTipText = permanentOverlay ? Properties.Resources.RemoveChannelOverlay : Properties.Resources.AddChannelOverlay;
				Image overlayImage = permanentOverlay ? NavigationImages.RemoveChannelOverlay : NavigationImages.AddChannelOverlay;
				if (m_OverlayButton.EnabledImage != overlayImage)
				{
					m_OverlayButton.EnabledImage = overlayImage;
					repaint = true;
				}
			}

			// A channel counts as selected when it is current or, with overlays possible, hinted.
			bool selected = IsCurrentChannel || (m_OverlayButton != null && IsOverlayIn(overlays, false));
			if (Selected != selected)
			{
				Selected = selected;
				repaint = true;
			}

			UpdateSaveableState(currentSample);

			if (repaint)
				Invalidate();
		}

		/// <summary>Makes the channel the current channel; the temporary channel hints go.</summary>
		public void OpenChannel()
		{
			if (m_ChannelData.Channel == null)
				return;

			ContextHelper.CurrentChannel = m_ChannelData.Channel;

			if (m_OverlayButton != null)
			{
				var overlays = ContextHelper.CurrentChromatogramOverlays;
				if (overlays != null && overlays.ContainsOverlaysExceptCurrentChromatogram)
					ContextHelper.CurrentChromatogramOverlays = overlays.RemoveAllTemporaryOverlays(ChromatogramOverlayItemType.FixedChannelCurrentInjection);
			}
		}

		/// <summary>Adds the channel of the current injection to the overlays, or removes it.</summary>
		public void ToggleOverlayChannel(bool permanent)
		{
			if (m_ChannelData.Channel == null)
				return;

			var overlays = ContextHelper.CurrentChromatogramOverlays ?? new ChromatogramOverlayData();
			ContextHelper.CurrentChromatogramOverlays = overlays.ToggleChannel(m_ChannelData.Channel, ContextHelper.CurrentSample, permanent);
		}

		#endregion Public Methods

		#region Private Methods

		private bool IsOverlayIn(ChromatogramOverlayData overlays, bool permanent)
		{
			if (overlays == null || m_ChannelData.Channel == null)
				return false;

			// Matches by channel name within the current injection. The permanent flag chooses
			// between permanent overlays and temporary hints, and missing overlay data or a
			// missing channel always gives false.
			return overlays.ContainsChannelOfCurrentInjection(m_ChannelData.Name, ContextHelper.CurrentSample, permanent);
		}

		/// <summary>The changed chromatograms and signals of the channel in an injection.</summary>
		private bool IsChangeOfChannel(IDataItem item, IInjection injection)
		{
			// Chromatograms match by injection and channel, and signals by parent injection and a
			// case-insensitive name. The injection tests use == on interface types, which is
			// reference equality. Any other item type never matches.
			var chromatogram = item as IChromatogram;
			if (chromatogram != null)
				return chromatogram.Injection == injection && Channel.Equals(chromatogram.Channel, m_ChannelData.Channel);

			var signal = item as ISignal;
			if (signal != null)
				return signal.Parent == injection && string.Equals(signal.Name, m_ChannelData.Name, StringComparison.InvariantCultureIgnoreCase);

			return false;
		}

		private void UpdateSaveableState(IInjection currentSample)
		{
			if (SaveButton == null)
				return;

			ISaveableState state = null;
			if (currentSample != null && m_ChannelData.Channel != null)
			{
				// The grouper maps every change of this channel in the current injection to the
				// injection's Id and everything else to Guid.Empty, so only that Id is looked up.
				// With the environment's dummy data items the dictionary is empty, state stays
				// null, SaveButtonState becomes None and the tooltip becomes empty.
				Guid group = currentSample.Id;
				Environment.DataItems.GetSaveableStates(item => IsChangeOfChannel(item, currentSample) ? group : Guid.Empty)
					.TryGetValue(group, out state);
			}

			// The tooltip is empty without a state, shows the state's own message when it has one,
			// and otherwise shows the generic save-channel text.
			SaveButtonState = state != null ? state.State : ModificationState.None;
			SaveButton.ToolTipText = state == null ? string.Empty
				: !string.IsNullOrEmpty(state.ToolTipMessage) ? state.ToolTipMessage : Properties.Resources.SaveModifiedChannel;
		}

		private void SaveChannel()
		{
			IInjection currentSample = ContextHelper.CurrentSample;
			if (currentSample == null)
				return;

			// The matching items are collected into a list first, so SaveItems gets a fixed set;
			// when nothing matches, the save call is skipped.
			List<IDataItem> changes = Environment.DataItems.AllModifiedDataItems.Where(item => IsChangeOfChannel(item, currentSample)).ToList();
			if (changes.Count > 0)
				Environment.DataItems.SaveItems(changes);
		}

		/// <summary>
		/// The base handler runs first. Any exception from an action is reported through
		/// ChromeleonExceptionHandler rather than passed on to the list box. For button clicks the
		/// save button is tested before the overlay button.
		/// </summary>
		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
			base.OnItemClicked(e);

			try
			{
				if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick)
				{
					if (SaveButton != null && e.Control == SaveButton)
						SaveChannel();
					else if (m_OverlayButton != null && e.Control == m_OverlayButton)
						ToggleOverlayChannel(true);
				}
				else if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
				{
					// Ctrl hints the channel as an overlay instead of opening it.
					if (Keyboard.IsControlKeyPressed && m_OverlayButton != null)
						ToggleOverlayChannel(false);
					else
						OpenChannel();
				}
			}
			catch (Exception exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
		}

		/// <summary>
		/// Enter and Space are handled only when Alt and Shift are both up; Ctrl is allowed, so
		/// Ctrl+Enter also opens the channel. Handled is set before the base handler, and the base
		/// handler always runs.
		/// </summary>
		protected override void OnKeyAction(RichListBoxItemKeyEventArgs e)
		{
			if (!e.Key.Alt && !e.Key.Shift)
			{
				if (e.Key.KeyCode == Keys.Enter)
				{
					OpenChannel();
					e.Handled = true;
				}
				else if (e.Key.KeyCode == Keys.Space && m_OverlayButton != null)
				{
					// Ctrl+Space hints the channel, Space overlays it permanently.
					ToggleOverlayChannel(!e.Key.Control);
					e.Handled = true;
				}
			}

			base.OnKeyAction(e);
		}

		/// <summary>
		/// The menu handlers repeat the item's actions: Open like Enter, Overlay as a permanent
		/// toggle like Space, and Save like the save button. Each one reports its own errors.
		/// </summary>
		private void MenuItem_Open(object sender, EventArgs e)
		{
			try
			{
				OpenChannel();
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
				ToggleOverlayChannel(true);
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
				SaveChannel();
			}
			catch (Exception exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The IsDisposed guard stops a second Dispose from reaching the base again. The
			// context menu is disposed only on an explicit dispose, not on the finalizer path.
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

		#endregion Private Methods
	}
}
