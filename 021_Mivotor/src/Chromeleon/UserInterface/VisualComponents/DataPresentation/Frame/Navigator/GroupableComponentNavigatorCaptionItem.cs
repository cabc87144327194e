/*
 * Extends the component navigator caption with a split button that switches its component list
 * between a flat list, a list grouped by group and a list grouped by identification status. The
 * two fields m_NoGrouping and m_GroupingOption together decide the layout. Both LoadComponentItems
 * and RegroupAllComponentItems read them the same way before passing a ComponentDataGroup to the
 * recursive CreateGroupSubItems. Clicking the button body toggles between flat and the remembered
 * grouping. Clicking its split part opens a menu, built on first use, whose handlers set the
 * fields, refresh the button's look and rebuild the sub-items. As identification scores arrive,
 * RegroupComponentIdentificationStatus paints a progress bar on the caption and, when grouped by
 * status, moves the scored item into the matching group caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator {
	public class GroupableComponentNavigatorCaptionItem : ComponentNavigatorCaptionItem {
		/// <summary>
		/// When true the list is flat whatever m_GroupingOption holds; the option is kept so that
		/// turning grouping back on restores the last chosen grouping.
		/// </summary>
		private bool m_NoGrouping;
		/// <summary>
		/// Last chosen grouping; it starts as GroupByGroup, so the first toggle from the initial
		/// flat state groups by group.
		/// </summary>
		private GroupingOptions m_GroupingOption;

		private RichListBoxItemSplitButton m_GroupButton;
		/// <summary>
		/// Created together with its three menu items on first access of GroupButtonDropDownMenu,
		/// so the item fields stay null until then.
		/// </summary>
		private ContextMenuStrip m_GroupButtonDropDownMenu;
		private ToolStripMenuItem m_GroupButtonMenuItemGroupNone;
		private ToolStripMenuItem m_GroupButtonMenuItemGroupByGroup;
		private ToolStripMenuItem m_GroupButtonMenuItemGroupByIdentificationStatus;

		private enum GroupingOptions {
			None,
			GroupByGroup,
			GroupByIdentificationStatus
		}

		/// <summary>
		/// Starts flat with GroupByGroup remembered; UpdateGroupingButton may only run after
		/// m_GroupButton exists, since it writes the button's colors and tooltip.
		/// </summary>
		public GroupableComponentNavigatorCaptionItem(IDataPresentationEnvironment environment, bool overlayButtonsEnabled, bool filterTextBoxEnabled) : base(environment, overlayButtonsEnabled, filterTextBoxEnabled) {
			m_NoGrouping = true;
			m_GroupingOption = GroupingOptions.GroupByGroup;

			m_GroupButton = new RichListBoxItemSplitButton(Resources.Group_16x16);
			m_GroupButton.SplitterWidth = 12;
			m_GroupButton.Enabled = true;
			m_GroupButton.Height = 16;
			m_GroupButton.Width = 30;
			UpdateGroupingButton();
			TailControls.Add(m_GroupButton);

			UpdateGroupingButton();
		}

		/// <summary>
		/// Runs each time the menu opens, so the check marks follow the current state and exactly
		/// one item is checked; in the flat state only the ungroup item is checked.
		/// </summary>
		private void GroupButtonDropDownMenu_Opening(object sender, CancelEventArgs e) {
			m_GroupButtonMenuItemGroupNone.Checked = m_NoGrouping;
			m_GroupButtonMenuItemGroupByGroup.Checked = !m_NoGrouping && m_GroupingOption == GroupingOptions.GroupByGroup;
			m_GroupButtonMenuItemGroupByIdentificationStatus.Checked = !m_NoGrouping && m_GroupingOption == GroupingOptions.GroupByIdentificationStatus;
		}

		/// <summary>
		/// Does nothing when the list is already flat, so choosing the checked item causes no
		/// rebuild.
		/// </summary>
		private void GroupButtonMenuItemGroupNone_Click(object sender, EventArgs e) {
			if (!m_NoGrouping) {
				m_NoGrouping = true;
				UpdateGroupingButton();
				RegroupAllComponentItems();
			}
		}

		private void GroupButtonMenuItemGroupByGroup_Click(object sender, EventArgs e) {
			// Acts when another grouping is active, or when the list is flat and GroupByGroup is
			// only remembered; both cases need a rebuild.
			if (m_GroupingOption != GroupingOptions.GroupByGroup || m_NoGrouping) {
				m_NoGrouping = false;
				m_GroupingOption = GroupingOptions.GroupByGroup;
				UpdateGroupingButton();
				RegroupAllComponentItems();
			}
		}

		private void GroupButtonMenuItemGroupByIdentificationStatus_Click(object sender, EventArgs e) {
			if (m_GroupingOption != GroupingOptions.GroupByIdentificationStatus || m_NoGrouping) {
				m_NoGrouping = false;
				m_GroupingOption = GroupingOptions.GroupByIdentificationStatus;
				UpdateGroupingButton();
				RegroupAllComponentItems();
			}
		}

		/// <summary>
		/// Rebuilds the sub-items from the component source; the old items are cleared first, so a
		/// null component list leaves the caption empty.
		/// </summary>
		protected override void LoadComponentItems() {
			ClearAndDisposeSubItems();
			var components = GetComponentList(ShowAllComponents);
			if (components == null) {
				return;
			}
			var filteredComponents = GetFilteredComponentList(components);
			// Status evaluation runs on the filtered list before the group tree is built from it.
			if (EvaluateIdentificationStatus) {
				EvaluateIdentificationStatusForAllComponents(filteredComponents);
			}
			ComponentDataGroup componentGroup = null;
			if (m_NoGrouping || m_GroupingOption == GroupingOptions.None) {
				componentGroup = ComponentDataGroup.FlatComponentDataGroup(filteredComponents);
			} else if (m_GroupingOption == GroupingOptions.GroupByGroup) {
				componentGroup = ComponentDataGroup.ComponentDataGroupedByGroup(filteredComponents);
			} else if (m_GroupingOption == GroupingOptions.GroupByIdentificationStatus) {
				componentGroup = ComponentDataGroup.ComponentDataGroupedByIdentificationStatus(filteredComponents);
			}
			// Replaces the sub-items, then brings their state in line with the current multi-peak
			// selection.
			SubItems = CreateGroupSubItems(this, componentGroup);
			SyncWithContext();
		}

		/// <summary>
		/// Turns a ComponentDataGroup tree into list items recursively. A group of groups yields
		/// one group caption per child, whose own sub-items come from that child. A leaf group
		/// yields one ComponentNavigatorItem per component under the given parent.
		/// </summary>
		private List<IRichListBoxItem> CreateGroupSubItems(NavigatorCaptionItem parent, ComponentDataGroup group) {
			var subItems = new List<IRichListBoxItem>();
			if (group.IsGroupOfGroups) {
				foreach (var componentGroup in group.Groups) {
					var groupingItem = new ComponentNavigatorGroupCaptionItem(parent);
					// Caption text is the resource format filled with the group text and its
					// component count; a group of 5 components gets its text and "5" formatted in
					// the current culture.
					var groupingItemText = String.Format(Properties.Resources.FORMATTER_GROUPED_ITEMS, componentGroup.Text, componentGroup.ComponentCount.ToString(CultureInfo.CurrentCulture));
					groupingItem.Text = groupingItemText;
					groupingItem.Font = Font;
					groupingItem.SubItems = CreateGroupSubItems(groupingItem, componentGroup);
					subItems.Add(groupingItem);
				}
			} else {
				foreach (var componentData in group.Components) {
					var item = new ComponentNavigatorItem(Environment, componentData, OverlayButtonsEnabled, parent);
					// Component rows use ItemFont, while the group captions above them use the
					// caption's own Font.
					item.Font = ItemFont;
					subItems.Add(item);
				}
			}
			return subItems;
		}

		/// <summary>
		/// Walks two levels: direct component items in the flat case, and items one level inside
		/// group captions when grouped; deeper nesting is not visited.
		/// </summary>
		protected override void SyncWithContext() {
			var multiPeakSelection = ContextHelper.CurrentMultiPeakSelection;
			foreach (var subItem in SubItems) {
				var item = subItem as ComponentNavigatorItem;
				if (item != null) {
					item.UpdateState(multiPeakSelection);
				} else if (subItem is ComponentNavigatorGroupCaptionItem) {
					foreach (var innerItem in subItem.SubItems) {
						var innerNavItem = innerItem as ComponentNavigatorItem;
						if (innerNavItem != null) {
							innerNavItem.UpdateState(multiPeakSelection);
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-evaluates and refreshes the status of component items at the same two levels as
		/// SyncWithContext; with no current chromatogram nothing changes.
		/// </summary>
		protected override void SyncIdentificationStatus() {
			var chromatogram = ContextHelper.CurrentChromatogram;
			if (chromatogram == null) {
				return;
			}
			foreach (var subItem in SubItems) {
				var item = subItem as ComponentNavigatorItem;
				if (item != null) {
					EvaluateIdentificationStatusForComponent(item.ComponentData, chromatogram, false);
					item.UpdateIdentificationStatus();
				} else if (subItem is ComponentNavigatorGroupCaptionItem) {
					foreach (var innerItem in subItem.SubItems) {
						var innerNavItem = innerItem as ComponentNavigatorItem;
						if (innerNavItem != null) {
							EvaluateIdentificationStatusForComponent(innerNavItem.ComponentData, chromatogram, false);
							innerNavItem.UpdateIdentificationStatus();
						}
					}
				}
			}
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			// Group captions take the caption font so they match it; component rows keep ItemFont.
			foreach (var groupItem in SubItems.OfType<ComponentNavigatorGroupCaptionItem>()) {
				groupItem.Font = Font;
			}
			SyncWithContext();
		}

		protected override void OnItemClicked(RichListBoxItemEventArgs e) {
			base.OnItemClicked(e);

			// Only a click on the grouping button is handled here: the split area opens the menu,
			// and the rest of the button toggles grouping.
			if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick && m_GroupButton != null && e.Control == m_GroupButton) {
				if (m_GroupButton.PositionIsInsideSplitButton(e.Mouse.Location)) {
					ShowGroupButtonDropDownMenu();
				} else {
					ToggleGrouping();
				}
			}
		}

		private void ShowGroupButtonDropDownMenu() {
			if (m_GroupButton == null) {
				return;
			}
			// The menu is placed in owner coordinates: the caption row's origin plus the button's
			// offset, just below the button. For a row at (0, 40) and a button at (200, 2) with
			// height 16, the menu opens at (200, 58).
			var captionIndex = Owner.Items.IndexOf(this);
			var captionRect = Owner.GetItemRectangle(captionIndex);
			var buttonRect = m_GroupButton.DrawRectangle;
			GroupButtonDropDownMenu.Show(Owner, new Point(captionRect.X + buttonRect.X, captionRect.Y + buttonRect.Y + buttonRect.Height), ToolStripDropDownDirection.BelowRight);
		}

		/// <summary>
		/// Built on first use; the Opening handler sets the check marks each time the menu is
		/// shown.
		/// </summary>
		public ContextMenuStrip GroupButtonDropDownMenu {
			get {
				if (m_GroupButtonDropDownMenu == null) {
					m_GroupButtonDropDownMenu = new ContextMenuStrip();
					m_GroupButtonDropDownMenu.Opening += GroupButtonDropDownMenu_Opening;
					m_GroupButtonMenuItemGroupNone = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_UNGROUP);
					m_GroupButtonMenuItemGroupNone.Click += GroupButtonMenuItemGroupNone_Click;
					m_GroupButtonDropDownMenu.Items.Add(m_GroupButtonMenuItemGroupNone);
					m_GroupButtonMenuItemGroupByGroup = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_GROUP_BY_GROUP);
					m_GroupButtonMenuItemGroupByGroup.Click += GroupButtonMenuItemGroupByGroup_Click;
					m_GroupButtonDropDownMenu.Items.Add(m_GroupButtonMenuItemGroupByGroup);
					m_GroupButtonMenuItemGroupByIdentificationStatus = new ToolStripMenuItem(Properties.Resources.MENU_ITEM_GROUP_BY_IDENTIFICATION_STATUS);
					m_GroupButtonMenuItemGroupByIdentificationStatus.Click += GroupButtonMenuItemGroupByIdentificationStatus_Click;
					m_GroupButtonDropDownMenu.Items.Add(m_GroupButtonMenuItemGroupByIdentificationStatus);
				}
				return m_GroupButtonDropDownMenu;
			}
		}

		/// <summary>
		/// Flips only m_NoGrouping, so the remembered option is reused when grouping is switched
		/// back on.
		/// </summary>
		private void ToggleGrouping() {
			m_NoGrouping = !m_NoGrouping;
			UpdateGroupingButton();
			ReloadAllComponentItems();
		}

		/// <summary>
		/// In the flat state the button stays transparent until hovered, and its tooltip names the
		/// grouping a click would apply. When grouped, the button is shaded and its tooltip names
		/// ungrouping.
		/// </summary>
		private void UpdateGroupingButton() {
			if (m_NoGrouping) {
				m_GroupButton.FrameColorEnabled = Color.Transparent;
				m_GroupButton.BackgroundColorEnabled = Color.Transparent;
				m_GroupButton.FrameColorHovered = Color.FromArgb(116, 160, 125);
				m_GroupButton.BackgroundColorHovered = Color.FromArgb(190, 225, 249);
				if (m_GroupingOption == GroupingOptions.GroupByGroup) {
					m_GroupButton.ToolTipText = Properties.Resources.MENU_ITEM_GROUP_BY_GROUP;
				} else if (m_GroupingOption == GroupingOptions.GroupByIdentificationStatus) {
					m_GroupButton.ToolTipText = Properties.Resources.MENU_ITEM_GROUP_BY_IDENTIFICATION_STATUS;
				}
			} else {
				m_GroupButton.FrameColorEnabled = Color.FromArgb(104, 200, 255);
				m_GroupButton.BackgroundColorEnabled = Color.FromArgb(159, 208, 253);
				m_GroupButton.FrameColorHovered = Color.FromArgb(64, 141, 251);
				m_GroupButton.BackgroundColorHovered = Color.FromArgb(102, 190, 255);
				m_GroupButton.ToolTipText = Properties.Resources.MENU_ITEM_UNGROUP;
			}
		}

		/// <summary>
		/// Rebuilds the tree from the components already shown rather than from the source, so the
		/// current filtered set is kept. Owner updates are suspended throughout and resumed in
		/// finally even if building throws.
		/// </summary>
		private void RegroupAllComponentItems() {
			try {
				if (Owner != null) {
					Owner.BeginUpdate();
				}
				var currentItems = new List<ComponentData>(ComponentNavigatorCaptionItem.GetAllComponentItems(this.SubItems).Select(item => item.ComponentData));
				// An open caption is closed before its items are disposed and reopened once the
				// new items exist, so the owner's rows are rebuilt from the new sub-items.
				bool groupOpen = IsGroupOpen;
				if (groupOpen) {
					CloseGroup();
				}
				ClearAndDisposeSubItems();
				ComponentDataGroup componentGroup = null;
				if (m_NoGrouping || m_GroupingOption == GroupingOptions.None) {
					componentGroup = ComponentDataGroup.FlatComponentDataGroup(currentItems);
				} else if (m_GroupingOption == GroupingOptions.GroupByGroup) {
					componentGroup = ComponentDataGroup.ComponentDataGroupedByGroup(currentItems);
				} else if (m_GroupingOption == GroupingOptions.GroupByIdentificationStatus) {
					componentGroup = ComponentDataGroup.ComponentDataGroupedByIdentificationStatus(currentItems);
				}
				SubItems = CreateGroupSubItems(this, componentGroup);
				SyncWithContext();
				if (groupOpen) {
					OpenGroup();
				}
			} finally {
				if (Owner != null) {
					Owner.EndUpdate();
				}
			}
		}

		protected override void RegroupComponentIdentificationStatus(ComponentNavigatorItem componentItem) {
			// The handle check guards CreateGraphics, which needs a created window handle.
			if (Owner != null && !this.Owner.IsDisposed && this.Owner.IsHandleCreated) {
				// redraw parent of this item
				var localIndex = Owner.Items.IndexOf(this);
				if (localIndex >= 0) {
					using (var graphics = Owner.CreateGraphics()) {
						// The progress bar is painted straight onto the owner; when exactly one
						// component is still pending, the whole caption is invalidated as well.
						int closedItemCount = DrawScoringProgress(graphics, Owner.GetItemRectangle(localIndex));
						if (closedItemCount == 1) {
							Invalidate();
						}
					}
				}
				// Only under status grouping does a new score move the item. It is taken from its
				// current group caption and placed under the caption whose text starts with the
				// localized status name; if no such caption exists, one is created at the end.
				if (!m_NoGrouping && m_GroupingOption == GroupingOptions.GroupByIdentificationStatus) {
					var parent = componentItem.Parent;
					if (parent == null) {
						return;
					}
					parent.SubItems.Remove(componentItem);
					var captionName = componentItem.ComponentData.IdentificationStatus.ToLocalizedCaptionName();
					var groupingItem = SubItems.OfType<ComponentNavigatorGroupCaptionItem>().FirstOrDefault(item => item.Text.StartsWith(captionName));
					if (groupingItem == null) {
						groupingItem = new ComponentNavigatorGroupCaptionItem(this);
						groupingItem.Font = Font;
						SubItems.Add(groupingItem);
					}
					groupingItem.SubItems.Add(componentItem);
					// The count in the caption text is the caption's sub-item count after the
					// move, so a newly created caption shows 1.
					var groupingItemText = String.Format(Properties.Resources.FORMATTER_GROUPED_ITEMS, captionName, groupingItem.SubItems.Count.ToString(CultureInfo.CurrentCulture));
					groupingItem.Text = groupingItemText;
					// An emptied old caption is removed and disposed only while the caption is
					// open; closing and reopening around the removal refreshes the owner's rows.
					if (IsGroupOpen && parent.SubItems.Count == 0) {
						try {
							Owner.BeginUpdate();
							CloseGroup();
							SubItems.Remove(parent);
							var disposable = parent as IDisposable;
							if (disposable != null) {
								disposable.Dispose();
							}
							OpenGroup();
						} finally {
							Owner.EndUpdate();
						}
					}
				}
			}
		}

		/// <summary>
		/// Paints a 2-pixel bar near the bottom of the row, below its top third, whose width is the
		/// share of scored components. With 10 components, 4 of them pending, and a row 300 wide,
		/// the bar is 300 * 6 / 10 = 180 pixels. Returns the pending count. totalCount cannot be 0
		/// when the division runs, because pendingItems &gt; 0 needs at least one item.
		/// </summary>
		private int DrawScoringProgress(Graphics graphics, Rectangle itemBounds) {
			var componentItems = GetCachedComponentItems();
			var pendingItems = componentItems.Count(item => item.ComponentData.IdentificationStatus == IdentificationStatus.ScorePending);
			if (pendingItems > 0) {
				int captionHeight = itemBounds.Height / 3;
				var bounds = new Rectangle(itemBounds.Left, itemBounds.Top + captionHeight, itemBounds.Width, itemBounds.Height - captionHeight);
				float totalCount = componentItems.Count();
				float progressWidth = bounds.Width * ((totalCount - pendingItems) / totalCount);
				var progressRec = new Rectangle(bounds.Left, bounds.Bottom - 3, (int)progressWidth, 2);
				var progressColor = Color.FromArgb(238, 147, 17);
				using (Brush brush = new SolidBrush(progressColor)) {
					graphics.FillRectangle(brush, progressRec);
				}
			}
			return pendingItems;
		}

		protected override void Dispose(bool disposing) {
			// The IsDisposed guard makes repeated calls a no-op; the menu is disposed only on the
			// disposing path.
			if (!IsDisposed) {
				if (disposing && m_GroupButtonDropDownMenu != null) {
					m_GroupButtonDropDownMenu.Dispose();
					m_GroupButtonDropDownMenu = null;
				}
				base.Dispose(disposing);
			}
		}
	}
}
