/*
 * Represents one component as a row in the navigator, showing its name, identification-status
 * image and status tooltip, with an optional overlay button at the row's tail. Clicks, keys and
 * context-menu commands become changes to two shared context values reached through ContextHelper:
 * the current component and the multi-peak selection. Each selection change takes the current
 * MultiPeakSelectionData, or an empty one when there is none, calls one of its methods and assigns
 * the result back to the context. Range and select-all operations work across the sibling
 * component items in Parent.SubItems. Outside code calls UpdateState and
 * UpdateIdentificationStatus to bring the row's look back in line with the shared data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// An item in the NavigatorControl
	/// </summary>
	public class ComponentNavigatorItem : NavigatorItem
	{
		#region Fields

		private ComponentData m_ComponentData;

		/// <summary>
		/// Null when the item was built without an overlay button; every overlay, range and
		/// Space-key feature checks for this and is skipped or falls back to plain selection when
		/// it is null.
		/// </summary>
		private RichListBoxItemButton m_OverlayButton;

		private ContextMenuStrip m_ContextMenu;
		private ToolStripMenuItem m_MenuItemOpen;
		private ToolStripMenuItem m_MenuItemOverlay;
		#endregion Fields


		#region Constructor

		/// <summary>
		/// componentData must not be null, since its Name, IdentificationStatus and
		/// StatusDescription are read right away.
		/// </summary>
		public ComponentNavigatorItem(IDataPresentationEnvironment environment, ComponentData componentData, bool hasOverlayButton, NavigatorCaptionItem parent)
			: base(environment, parent)
		{
			ComponentData = componentData;
			Text = componentData.Name;
			Image = componentData.IdentificationStatus.ToImage();
			ToolTip = componentData.StatusDescription;

			if (hasOverlayButton)
			{
				m_OverlayButton = new RichListBoxItemButton();

				m_OverlayButton.EnabledImage = NavigationImages.AddChannelOverlay;
				m_OverlayButton.DisabledImage = NavigationImages.AddChannelOverlay_Disabled;
				m_OverlayButton.FrameColorHovered = Color.FromArgb(116, 160, 125);
				m_OverlayButton.BackgroundColorHovered = Color.FromArgb(190, 225, 249);
				m_OverlayButton.Enabled = true;
				TailControls.Add(m_OverlayButton);
			}
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the component data.
		/// </summary>
		public ComponentData ComponentData
		{
			get { return m_ComponentData; }
			set { m_ComponentData = value; }
		}

		public RichListBoxItemButton OverlayButton
		{
			get { return m_OverlayButton; }
		}

		private bool HasOverlayButton
		{
			get { return m_OverlayButton != null; }
		}

		/// <summary>
		/// Gets if this item is the current component
		/// </summary>
		private bool IsCurrentComponent
		{
			get
			{
				// The cast yields null when the current peak identification is not a component, so
				// the item then never counts as current; the final comparison is reference
				// equality on the interface.
				IComponent currentComponent = ContextHelper.CurrentPeakIdentification as IComponent;

				if (currentComponent == null)
					return false;

				return ComponentData.Component == currentComponent;
			}
		}

		/// <summary>
		/// Context menu, may be null
		/// </summary>
		public override ContextMenuStrip ContextMenu
		{
			get
			{
				// Built once, on first access. The overlay entry is always created, so
				// UpdateContextMenuState can set it, but it is added to the menu only when the
				// item has an overlay button.
				if (m_ContextMenu == null)
				{
					m_ContextMenu = new ContextMenuStrip();

					m_MenuItemOpen = new ToolStripMenuItem(Frame.Properties.Resources.MENU_ITEM_OPEN);
					m_MenuItemOpen.ShortcutKeyDisplayString = Frame.Properties.Resources.MENU_ITEM_SHORTCUT_ENTER;
					m_MenuItemOpen.Click += MenuItemOpen_Click;
					m_ContextMenu.Items.Add(m_MenuItemOpen);

					m_MenuItemOverlay = new ToolStripMenuItem(Frame.Properties.Resources.MENU_ITEM_OVERLAY);

					if (HasOverlayButton)
					{
						m_MenuItemOverlay.ShortcutKeyDisplayString = Frame.Properties.Resources.MENU_ITEM_SHORTCUT_SPACE;
						m_MenuItemOverlay.Click += MenuItemOverlay_Click;
						m_ContextMenu.Items.Add(m_MenuItemOverlay);
					}
				}

				// Runs on every access so the Open entry is disabled for the current component and
				// the overlay check mark shows the present pin state.
				UpdateContextMenuState();

				return m_ContextMenu;
			}
		}
		#endregion Properties

		#region Public Methods

		/// <summary> Update the overlay and selection state of this item </summary>
		public void UpdateState(MultiPeakSelectionData overlayData)
		{
			UpdateOverlayState(overlayData);
			UpdateSelectedState(overlayData);
		}

		/// <summary>
		/// Update the color of this item in response to the current component changing
		/// </summary>
		internal void UpdateSelectedState(MultiPeakSelectionData overlayData)
		{
			bool isSelected = IsCurrentComponent;

			// An item that is not current still counts as selected while it is temporarily
			// highlighted, but only if it has an overlay button.
			if (!isSelected && OverlayButton != null)
				isSelected = IsSelectedIn(overlayData);

			// Invalidates only on a real change, so repeated calls with the same state cause no
			// repaint.
			if (Selected != isSelected)
			{
				Selected = isSelected;
				Invalidate();
			}
		}

		/// <summary> Update the overlay state to match global data </summary>
		internal void UpdateOverlayState(MultiPeakSelectionData overlayData)
		{
			if (OverlayButton == null)
				return;

			// Pinned means a permanent selection; the button then offers removal instead of
			// addition.
			bool isPinned = IsPinnedIn(overlayData);
			m_OverlayButton.ToolTipText = isPinned ? Frame.Properties.Resources.RemoveComponentOverlay : Frame.Properties.Resources.AddComponentOverlay;
			Image image = isPinned ? NavigationImages.RemoveChannelOverlay : NavigationImages.AddChannelOverlay;

			// Compares image references, so the item repaints only when the pinned state actually
			// switched the image.
			if (m_OverlayButton.EnabledImage != image)
			{
				m_OverlayButton.EnabledImage = image;
				Invalidate();
			}
		}

		/// <summary>
		/// Updates the image, text and tooltip to match the current identification status
		/// </summary>
		internal void UpdateIdentificationStatus()
		{
			Image image = ComponentData.IdentificationStatus.ToImage();

			if (Image != image)
			{
				Image = image;
				Invalidate();
			}

			// The tooltip below is set unconditionally and does not call Invalidate.
			if (Text == null || Text != ComponentData.Name)
			{
				Text = ComponentData.Name;
				Invalidate();
			}

			ToolTip = ComponentData.StatusDescription;
		}

		#endregion Public Methods


		#region Private Methods

		/// <summary> Enable/disable the context menu items </summary>
		private void UpdateContextMenuState()
		{
			m_MenuItemOpen.Enabled = !IsCurrentComponent;
			MultiPeakSelectionData overlayData = ContextHelper.CurrentMultiPeakSelection;
			m_MenuItemOverlay.Checked = IsPinnedIn(overlayData);
			// The overlay entry is disabled while the printer layout category is active.
			if (Environment.ActiveCategory.ObjectTypeID == "PrinterLayout")
			{
				m_MenuItemOverlay.Enabled = false;
			}
			else
			{
				m_MenuItemOverlay.Enabled = true;
			}
		}

		/// <summary> Gets a value indicating whether this item is temporarily highlighted in the specified channel overlay </summary>
		private bool IsSelectedIn(MultiPeakSelectionData overlayData)
		{
			if (overlayData == null)
				return false;

			return overlayData.ContainsTemporarySelection(new PeakSelection(ComponentData.Component));
		}

		/// <summary> Gets a value indicating whether this item is pinned in the specified channel overlay </summary>
		private bool IsPinnedIn(MultiPeakSelectionData overlayData)
		{
			if (overlayData == null)
				return false;

			return overlayData.ContainsPermanentSelection(new PeakSelection(ComponentData.Component));
		}

		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
			base.OnItemClicked(e);

			// Button clicks on tail controls other than the overlay button are passed to the base
			// class only and do nothing here.
			if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick)
			{
				if (OverlayButton != null && e.Control == OverlayButton)
				{
					TogglePermanentPeakSelection();
				}
			}
			else if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
			{
				// Ctrl is tested before Shift, so Ctrl+Shift+click toggles a temporary highlight.
				// With no overlay button, modified clicks act like a plain click.
				if (Keyboard.IsControlKeyPressed && OverlayButton != null)
				{
					TogglePeakSelection();
				}
				else if (Keyboard.IsShiftKeyPressed && OverlayButton != null)
				{
					// An offset of 0 selects the range from the current component to this clicked
					// item itself.
					SetPeakSelectionRange(0);
				}
				else
				{
					SelectComponent();
				}
			}
		}

		protected override void OnKeyAction(RichListBoxItemKeyEventArgs e)
		{
			// Plain Space acts on the item's selection state: on a selected item it pins the
			// current component together with all temporary highlights, otherwise it toggles a
			// temporary highlight. Ctrl+Space always toggles a temporary highlight.
			if (!e.Key.Alt && !e.Key.Shift)
			{
				if (OverlayButton != null)
				{
					// Return selects the component whether or not the item has an overlay button.
					// Ctrl+A highlights every sibling component item.
					if (e.Key.KeyCode == Keys.Return)
					{
						SelectComponent();
						e.Handled = true;
					}
					else if (!e.Key.Control && e.Key.KeyCode == Keys.Space)
					{
						if (Selected)
						{
							TogglePermanentPeakSelectionForAllSelectedItems();
						}
						else
						{
							TogglePeakSelection();
						}
						e.Handled = true;
					}
					else if (e.Key.Control && e.Key.KeyCode == Keys.Space)
					{
						TogglePeakSelection();
						e.Handled = true;
					}
					else if (e.Key.Control && e.Key.KeyCode == Keys.A)
					{
						SelectAllItems();
						e.Handled = true;
					}
				}
				else if (e.Key.KeyCode == Keys.Return)
				{
					SelectComponent();
					e.Handled = true;
				}
			}

			// Shift+Up or Shift+Down extend the range one row past this item in that direction.
			// The base handler is still called afterwards, even when a case above set Handled.
			if (!e.Key.Alt && e.Key.Shift && OverlayButton != null)
			{
				if (e.Key.Shift && e.Key.KeyCode == Keys.Up)
				{
					SetPeakSelectionRange(-1);
					e.Handled = true;
				}
				else if (e.Key.Shift && e.Key.KeyCode == Keys.Down)
				{
					SetPeakSelectionRange(+1);
					e.Handled = true;
				}
				else if (e.Key.Shift && e.Key.KeyCode == Keys.Space)
				{
					TogglePeakSelection();
					e.Handled = true;
				}
			}

			base.OnKeyAction(e);
		}

		private void TogglePermanentPeakSelection()
		{
			// A missing selection is treated as an empty one.
			MultiPeakSelectionData data = ContextHelper.CurrentMultiPeakSelection ?? new MultiPeakSelectionData();
			ContextHelper.CurrentMultiPeakSelection = data.TogglePermanentSelection(new PeakSelection(ComponentData.Component));
		}

		private void TogglePeakSelection()
		{
			MultiPeakSelectionData data = ContextHelper.CurrentMultiPeakSelection ?? new MultiPeakSelectionData();
			ContextHelper.CurrentMultiPeakSelection = data.ToggleSelection(new PeakSelection(ComponentData.Component));
		}

		/// <summary>
		/// Finds the index of the current component's row and a target index equal to this row's
		/// index plus indexOffset. It then highlights every row from current to target, in that
		/// order. Example: current at 2, this at 4, offset +1 gives target 5, and rows 2 through 5
		/// are used if 5 is below the count. With current 5, this 2 and offset 0, rows 5, 4, 3 and
		/// 2 are used. When target equals current and the offset is nonzero, only the current row
		/// is used.
		/// </summary>
		private void SetPeakSelectionRange(int indexOffset)
		{
			int currentIndex = -1;
			int targetIndex = -1;
			List<PeakSelection> selections = null;
			List<ComponentNavigatorItem> items = new List<ComponentNavigatorItem>(Parent.SubItems.OfType<ComponentNavigatorItem>());

			foreach (ComponentNavigatorItem item in items)
			{
				if (item.IsCurrentComponent)
					currentIndex = items.IndexOf(item);

				if (item == this)
					targetIndex = items.IndexOf(this) + indexOffset;
			}

			if (currentIndex < targetIndex && currentIndex >= 0 && targetIndex < items.Count)
			{
				selections = new List<PeakSelection>();
				for (int i = currentIndex; i <= targetIndex; i++)
					selections.Add(new PeakSelection(items[i].ComponentData.Component));
			}
			else if (targetIndex < currentIndex && targetIndex >= 0 && currentIndex < items.Count)
			{
				selections = new List<PeakSelection>();
				for (int i = currentIndex; i >= targetIndex; i--)
					selections.Add(new PeakSelection(items[i].ComponentData.Component));
			}
			else if (indexOffset != 0 && currentIndex == targetIndex && currentIndex >= 0 && currentIndex < items.Count)
			{
				selections = new List<PeakSelection>();
				selections.Add(new PeakSelection(items[currentIndex].ComponentData.Component));
			}

			// No range results when there is no current row, when the target is out of bounds, or
			// when the click lands on the current row; only a click (offset 0) then falls back to
			// SelectComponent.
			if (selections != null)
			{
				MultiPeakSelectionData data = ContextHelper.CurrentMultiPeakSelection ?? new MultiPeakSelectionData();
				ContextHelper.CurrentMultiPeakSelection = data.ReplacePeakSelections(selections);
				return;
			}

			if (indexOffset == 0)
				SelectComponent();
		}

		/// <summary>
		/// The component becomes current only if it is reference-equal to one of the components of
		/// the current sample's processing method.
		/// </summary>
		private void SelectComponent()
		{
			if (!IsCurrentComponent)
			{
				IInjection sample = ContextHelper.CurrentSample;
				// With no sample or no processing method this returns before the highlights are
				// cleared.
				if (sample == null)
					return;

				IProcessingMethod processingMethod = sample.ProcessingMethod;
				if (processingMethod == null)
					return;

				foreach (IComponent component in processingMethod.Components)
				{
					if (component == ComponentData.Component)
						ContextHelper.CurrentComponent = component;
				}
			}

			// Picking a single component drops all existing temporary and permanent highlights,
			// but only for items with an overlay button.
			if (OverlayButton != null)
			{
				MultiPeakSelectionData data = ContextHelper.CurrentMultiPeakSelection;
				if (data != null)
					ContextHelper.CurrentMultiPeakSelection = data.RemoveAllPeakSelections();
			}
		}

		private void SelectAllItems()
		{
			// All sibling component items are included, and the selection is replaced rather than
			// extended.
			List<ComponentNavigatorItem> items = new List<ComponentNavigatorItem>(Parent.SubItems.OfType<ComponentNavigatorItem>());
			var selections = new List<PeakSelection>();

			foreach (ComponentNavigatorItem item in items)
			{
				selections.Add(new PeakSelection(item.ComponentData.Component));
			}

			MultiPeakSelectionData data = ContextHelper.CurrentMultiPeakSelection ?? new MultiPeakSelectionData();
			ContextHelper.CurrentMultiPeakSelection = data.ReplacePeakSelections(selections);
		}

		/// <summary>
		/// Toggles the pin state of the current component together with every temporarily
		/// highlighted entry, in a single call. Nothing happens when there is no current component.
		/// </summary>
		private void TogglePermanentPeakSelectionForAllSelectedItems()
		{
			IComponent current = ContextHelper.CurrentComponent;
			MultiPeakSelectionData peakSelectionData = ContextHelper.CurrentMultiPeakSelection;
			if (current == null) return;

			if (peakSelectionData == null)
				peakSelectionData = new MultiPeakSelectionData();
			var selectedPeaks = new List<PeakSelection>();

			selectedPeaks.Add(new PeakSelection(current));

			foreach (var item in peakSelectionData.PeakSelectionList)
			{
				if (item.IsTemporary)
					selectedPeaks.Add(item.OverlayItem);
			}
	
			ContextHelper.CurrentMultiPeakSelection = peakSelectionData.TogglePermanentPeakSelections(selectedPeaks);
		}

		/// <summary>
		/// The menu handlers report exceptions through ChromeleonExceptionHandler instead of
		/// letting them leave the click event.
		/// </summary>
		private void MenuItemOpen_Click(object sender, EventArgs e)
		{
			try
			{
				SelectComponent();
			}
			catch (Exception x)
			{
				ChromeleonExceptionHandler.ReportError(x);
			}
		}

		private void MenuItemOverlay_Click(object sender, EventArgs e)
		{
			try
			{
				TogglePermanentPeakSelection();
			}
			catch (Exception x)
			{
				ChromeleonExceptionHandler.ReportError(x);
			}
		}
		/// <summary>
		/// The IsDisposed check makes repeated calls do nothing after the first. The context menu
		/// is released only on an explicit dispose, and base.Dispose sets the flag.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				if (disposing)
				{
					if (m_ContextMenu != null)
					{
						m_ContextMenu.Dispose();
						m_ContextMenu = null;
					}
				}

				base.Dispose(disposing);
			}
		}
		#endregion Private Methods
	}
}
