// Stand-in for the ribbon family of Syncfusion.Windows.Forms.Tools (Syncfusion.Tools.Windows): RibbonForm,
// RibbonControlAdv with its tabs (ToolStripTabItem), contextual tab groups (ToolStripTabGroup), tab panels
// (RibbonPanel, RibbonPanelMergeContainer), the application menu (OfficeMenu with its buttons), the quick
// access items, ToolStripEx strips with their panel items and galleries, StatusStripEx, and SuperAccelerator
// (key tips of ribbon items). Here they are plain Windows Forms controls: the ribbon is a quick access strip
// (application menu button and quick items) above a strip of tab buttons, above the selected tab's panel,
// which lays its ToolStripEx strips out from left to right; a strip draws its caption below its items; a
// gallery is a row of image buttons; the key tips run an item when Alt and its key are pressed. The Office
// look settings (color schemes, header image, caption font) are kept but draw nothing of their own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    /// <summary>The border of a <see cref="Syncfusion.Windows.Forms.Tools.ToolStripEx"/>.</summary>
    public enum ToolStripBorderStyle
    {
        None,
        Etched,
        StaticEdge,
        Solid,
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>Where a text stands in the space it is drawn in.</summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }

    /// <summary>Where a strip's caption stands: below its items (above them for Top), to the left, centred or to the right.</summary>
    public enum CaptionAlignment
    {
        Default,
        Near,
        Center,
        Far,
        Top,
        Bottom,
        Left,
        Right,
    }

    /// <summary>How a strip's caption is drawn: as a caption bar, or as a plain label (kept as set).</summary>
    public enum CaptionStyle
    {
        Caption,
        Label,
        None,
    }

    /// <summary>Where the text of a strip's caption stands in it (kept as set).</summary>
    public enum CaptionTextStyle
    {
        Left,
        Center,
        Right,
    }

    /// <summary>The picture drawn behind a ribbon's header (kept as set).</summary>
    public enum RibbonHeaderImage
    {
        None,
        Bubbles,
        Circles,
        Diamonds,
        Squares,
        Triangles,
    }

    /// <summary>How a gallery scrolls its items.</summary>
    public enum ToolStripGalleryScrollerType
    {
        None,
        HorzDouble,
        HorzSingle,
        Vertical,
        CommandGallery,
        Compact,
    }

    /// <summary>A form that hosts a ribbon (a plain form here).</summary>
    public class RibbonForm : Form
    {
        /// <summary>The image of the caption's help button (a look setting; the plain form draws its own).</summary>
        public System.Drawing.Image HelpButtonImage { get; set; }
    }

    /// <summary>
    /// A tool strip of a ribbon tab: its items, with its caption (its text) drawn below them and, when
    /// shown, a launcher button at the caption's right that raises <see cref="LauncherClick"/>.
    /// </summary>
    public class ToolStripEx : ToolStrip
    {
        private const int LauncherSize = 12;

        /// <summary>How the launcher button is drawn (kept as set; the stand-in draws one kind).</summary>
        public LauncherStyle LauncherStyle { get; set; }
        /// <summary>Whether the buttons are drawn as one group (kept; each draws itself here).</summary>
        public bool GroupedButtons { get; set; }
        /// <summary>How the caption is drawn (kept as set; the stand-in draws its text only).</summary>
        public CaptionStyle CaptionStyle { get; set; }
        /// <summary>Where the caption's text stands (kept as set; the stand-in aligns it by CaptionAlignment).</summary>
        public CaptionTextStyle CaptionTextStyle { get; set; }

        private bool m_ShowCaption = true;
        private bool m_ShowLauncher;
        private CaptionAlignment m_CaptionAlignment = CaptionAlignment.Bottom;

        /// <summary>The Office color schemes of the strips and ribbons.</summary>
        public enum ColorScheme
        {
            Blue,
            Silver,
            Black,
            Managed,
            Office2007,
            Office2007Blue,
        }

        public ToolStripEx()
        {
            UpdateCaptionSpace();
        }

        public bool ShowCaption
        {
            get { return m_ShowCaption; }
            set
            {
                m_ShowCaption = value;
                UpdateCaptionSpace();
            }
        }

        public bool ShowLauncher
        {
            get { return m_ShowLauncher; }
            set
            {
                m_ShowLauncher = value;
                Invalidate();
            }
        }

        public CaptionAlignment CaptionAlignment
        {
            get { return m_CaptionAlignment; }
            set
            {
                m_CaptionAlignment = value;
                UpdateCaptionSpace();
            }
        }

        /// <summary>The image shown for the strip when it is collapsed to one button.</summary>
        public Image Image { get; set; }

        /// <summary>The text of the strip's button when it is collapsed.</summary>
        public string CollapsedDropDownButtonText { get; set; }

        public ColorScheme OfficeColorScheme { get; set; }

        public new ToolStripBorderStyle BorderStyle { get; set; }

        public event EventHandler LauncherClick;

        private Font m_CaptionFont;

        /// <summary>The font of the caption (the strip's font when null).</summary>
        public Font CaptionFont
        {
            get { return m_CaptionFont; }
            set { m_CaptionFont = value; UpdateCaptionSpace(); }
        }

        private int CaptionHeight
        {
            get { return m_ShowCaption ? (CaptionFont ?? Font).Height + 2 : 0; }
        }

        private Rectangle LauncherBounds
        {
            get
            {
                int height = Math.Max(CaptionHeight, LauncherSize);
                return new Rectangle(ClientSize.Width - LauncherSize - 2, ClientSize.Height - height + (height - LauncherSize) / 2, LauncherSize, LauncherSize);
            }
        }

        private void UpdateCaptionSpace()
        {
            bool top = m_CaptionAlignment == CaptionAlignment.Top;
            Padding = new Padding(Padding.Left, top ? CaptionHeight : 0, Padding.Right, top ? 0 : CaptionHeight);
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateCaptionSpace();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_ShowCaption && !string.IsNullOrEmpty(Text))
            {
                int top = CaptionAlignment == CaptionAlignment.Top ? 0 : ClientSize.Height - CaptionHeight;
                var bounds = new Rectangle(0, top, ClientSize.Width - (m_ShowLauncher ? LauncherSize + 4 : 0), CaptionHeight);
                TextFormatFlags align = CaptionAlignment == CaptionAlignment.Near || CaptionAlignment == CaptionAlignment.Left ? TextFormatFlags.Left
                    : CaptionAlignment == CaptionAlignment.Far || CaptionAlignment == CaptionAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.HorizontalCenter;
                TextRenderer.DrawText(e.Graphics, Text, CaptionFont ?? Font, bounds, SystemColors.GrayText, align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            if (m_ShowLauncher)
            {
                Rectangle launcher = LauncherBounds;
                e.Graphics.DrawRectangle(SystemPens.ControlDark, launcher);
                e.Graphics.DrawLine(SystemPens.ControlText, launcher.Left + 3, launcher.Top + 3, launcher.Right - 3, launcher.Bottom - 3);
                e.Graphics.DrawLine(SystemPens.ControlText, launcher.Right - 3, launcher.Bottom - 6, launcher.Right - 3, launcher.Bottom - 3);
                e.Graphics.DrawLine(SystemPens.ControlText, launcher.Right - 6, launcher.Bottom - 3, launcher.Right - 3, launcher.Bottom - 3);
            }
        }

        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);
            if (m_ShowLauncher && mea.Button == MouseButtons.Left && LauncherBounds.Contains(mea.Location))
                LauncherClick?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A tab of a ribbon: its caption in the ribbon's tab strip (checked while selected) and its panel.</summary>
    public class ToolStripTabItem : ToolStripButton
    {
        private RibbonPanel m_Panel;

        public ToolStripTabItem()
        {
            Panel = new RibbonPanel();
        }

        /// <summary>The panel shown below the tabs while the tab is selected.</summary>
        public RibbonPanel Panel
        {
            get { return m_Panel; }
            set
            {
                m_Panel = value;
                FixTabItemAssignment();
            }
        }

        /// <summary>The tab's place among the ribbon's tabs (kept as set).</summary>
        public int Position { get; set; }

        /// <summary>The contextual group the tab belongs to (null when none).</summary>
        public ToolStripTabGroup TabGroup { get; internal set; }

        /// <summary>Makes the tab's panel know its tab again (after the panel was set or moved).</summary>
        public void FixTabItemAssignment()
        {
            if (m_Panel != null)
                m_Panel.TabItem = this;
        }
    }

    /// <summary>A group of contextual tabs of a ribbon: shown with its color while it is visible.</summary>
    public class ToolStripTabGroup
    {
        public string Name { get; set; }

        public Color Color { get; set; }

        public bool Visible { get; set; } = true;
    }

    /// <summary>The contextual tab groups of a ribbon and which tab belongs to which.</summary>
    public class ToolStripTabGroupCollection : IEnumerable<ToolStripTabGroup>
    {
        private readonly List<ToolStripTabGroup> m_Groups = new List<ToolStripTabGroup>();
        private readonly RibbonControlAdv m_Ribbon;

        internal ToolStripTabGroupCollection(RibbonControlAdv ribbon)
        {
            m_Ribbon = ribbon;
        }

        public int Count
        {
            get { return m_Groups.Count; }
        }

        public void Add(ToolStripTabGroup group)
        {
            if (!m_Groups.Contains(group))
                m_Groups.Add(group);
        }

        /// <summary>Removes the group; its tabs belong to no group any more.</summary>
        public void Remove(ToolStripTabGroup group)
        {
            m_Groups.Remove(group);
            foreach (ToolStripTabItem tab in m_Ribbon.Header.MainItems.OfType<ToolStripTabItem>())
            {
                if (tab.TabGroup == group)
                    SetTabGroup(tab, null);
            }
        }

        /// <summary>Puts the tab into the group (out of any group when null); the tab takes the group's color.</summary>
        public void SetTabGroup(ToolStripTabItem tab, ToolStripTabGroup group)
        {
            tab.TabGroup = group;
            tab.BackColor = group != null && !group.Color.IsEmpty ? group.Color : Color.Empty;
        }

        public IEnumerator<ToolStripTabGroup> GetEnumerator()
        {
            return m_Groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The panel of a ribbon tab, holding its tool strips from left to right (scrolled when they do not fit).</summary>
    public class RibbonPanel : Panel
    {
        public RibbonPanel()
        {
            AutoScroll = true;
        }

        /// <summary>A strip added keeps its own size (a tool strip would dock at the top).</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            e.Control.Dock = DockStyle.None;
            e.Control.AutoSize = true;
            base.OnControlAdded(e);
        }

        /// <summary>Puts the visible strips side by side in their order, from the panel's (scrolled) left.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int x = Padding.Left + AutoScrollPosition.X;
            foreach (Control strip in Controls)
            {
                if (!strip.Visible)
                    continue;
                strip.Location = new Point(x + strip.Margin.Left, Padding.Top + AutoScrollPosition.Y + strip.Margin.Top);
                x += strip.Margin.Horizontal + strip.Width;
            }
        }

        /// <summary>How far the panel is scrolled to the left (kept as set; the panel shows from its start).</summary>
        public int ScrollPosition { get; set; }

        /// <summary>The tab the panel belongs to.</summary>
        public ToolStripTabItem TabItem { get; internal set; }
    }

    /// <summary>A panel whose tool strips go into a ribbon tab (as the tab's panel).</summary>
    public class RibbonPanelMergeContainer : RibbonPanel
    {
        public CaptionAlignment CaptionAlignment { get; set; }

        public ToolStripEx.ColorScheme OfficeColorScheme { get; set; }
    }

    /// <summary>The item a ribbon is about to take (cancel to refuse it).</summary>
    public class RibbonItemEventArgs : CancelEventArgs
    {
        public RibbonItemEventArgs(ToolStripItem item)
        {
            Item = item;
        }

        public ToolStripItem Item { get; private set; }
    }

    public delegate void RibbonItemsEventHandler(object sender, RibbonItemEventArgs args);

    /// <summary>The drop down a ribbon is about to show.</summary>
    public class DropDownEventArgs : EventArgs
    {
        public DropDownEventArgs(ToolStripDropDown dropDown)
        {
            DropDown = dropDown;
        }

        public ToolStripDropDown DropDown { get; private set; }
    }

    public delegate void DropDownEventHandler(object sender, DropDownEventArgs e);

    /// <summary>The items of the context menu a ribbon is about to show (the handler may remove some).</summary>
    public class ContextMenuEventArgs : CancelEventArgs
    {
        public ContextMenuEventArgs(List<ToolStripItem> contextMenuItems)
        {
            ContextMenuItems = contextMenuItems;
        }

        public List<ToolStripItem> ContextMenuItems { get; private set; }
    }

    /// <summary>The quick access items of a ribbon; each item to add is offered to BeforeAddItem first.</summary>
    public class RibbonQuickItems : IEnumerable<ToolStripItem>
    {
        private readonly ToolStrip m_Strip;
        private readonly int m_FirstIndex;

        internal RibbonQuickItems(ToolStrip strip, int firstIndex)
        {
            m_Strip = strip;
            m_FirstIndex = firstIndex;
        }

        public event RibbonItemsEventHandler BeforeAddItem;

        public int Count
        {
            get { return m_Strip.Items.Count - m_FirstIndex - 1; }
        }

        public ToolStripItem this[int index]
        {
            get { return m_Strip.Items[m_FirstIndex + index]; }
        }

        /// <summary>Adds the item unless a handler of BeforeAddItem cancels; tells whether it was added.</summary>
        public bool Add(ToolStripItem item)
        {
            var args = new RibbonItemEventArgs(item);
            BeforeAddItem?.Invoke(this, args);
            if (args.Cancel)
                return false;
            m_Strip.Items.Insert(m_Strip.Items.Count - 1, item);
            return true;
        }

        public void Remove(ToolStripItem item)
        {
            m_Strip.Items.Remove(item);
        }

        public IEnumerator<ToolStripItem> GetEnumerator()
        {
            for (int i = m_FirstIndex; i < m_Strip.Items.Count - 1; i++)
                yield return m_Strip.Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The header of a ribbon: its tabs (main items) and its quick access items.</summary>
    public class RibbonHeader
    {
        private readonly RibbonControlAdv m_Ribbon;

        internal RibbonHeader(RibbonControlAdv ribbon, ToolStrip tabStrip, RibbonQuickItems quickItems)
        {
            m_Ribbon = ribbon;
            MainItems = tabStrip.Items;
            QuickItems = quickItems;
        }

        /// <summary>The tabs, in the order they stand.</summary>
        public ToolStripItemCollection MainItems { get; private set; }

        public RibbonQuickItems QuickItems { get; private set; }

        /// <summary>Adds a tab (its panel goes into the ribbon, shown while the tab is selected).</summary>
        public void AddMainItem(ToolStripItem item)
        {
            MainItems.Add(item);
            m_Ribbon.OnTabAdded(item as ToolStripTabItem);
        }

        public void AddQuickItem(ToolStripItem item)
        {
            QuickItems.Add(item);
        }
    }

    /// <summary>The texts a ribbon shows in its own menus.</summary>
    public class RibbonSystemText
    {
        public string QuickAccessDialogDropDownName { get; set; } = "Start menu";

        public string QuickAccessAddItemText { get; set; } = "Add to Quick Access Toolbar";

        public string QuickAccessCustomizeMenuText { get; set; } = "Customize Quick Access Toolbar...";

        public string QuickAccessCustomizeCaptionText { get; set; } = "Customize Quick Access Toolbar";

        public string QuickAccessPlaceBelowText { get; set; } = "Show Quick Access Toolbar below the Ribbon";

        public string QuickAccessPlaceAboveText { get; set; } = "Show Quick Access Toolbar above the Ribbon";

        public string QuickAccessMinimizeRibbon { get; set; } = "Minimize the Ribbon";
    }

    /// <summary>A tool strip whose items stand in a column (the application menu's columns, a ribbon group's stacked items).</summary>
    public class ToolStripColumn : ToolStrip
    {
        /// <summary>
        /// A press on a split button's arrow opens or closes its drop down (Mono looks for the arrow in the strip's top
        /// row only, so it missed the arrows of all items of the column but the first).
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mea)
        {
            var split = GetItemAt(mea.Location) as ToolStripSplitButton;
            if (split == null || mea.Button != MouseButtons.Left || mea.X < split.Bounds.Right - split.DropDownButtonWidth)
            {
                base.OnMouseDown(mea);
                return;
            }
            if (split.DropDown.Visible)
                split.HideDropDown();
            else
                split.ShowDropDown();
        }
    }

    /// <summary>A column of the application menu: its items stacked under its text (the menu sizes it).</summary>
    public class OfficeMenuPanel : ToolStripColumn
    {
        public OfficeMenuPanel()
        {
            // Undocked first: undocking a strip (under Mono) sets its layout back to a row.
            Dock = DockStyle.None;
            LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            GripStyle = ToolStripGripStyle.Hidden;
            AutoSize = false;
        }

        /// <summary>The text heads the column, above its items.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Padding = new Padding(Padding.Left, string.IsNullOrEmpty(Text) ? 0 : Font.Height + 6, Padding.Right, Padding.Bottom);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!string.IsNullOrEmpty(Text))
            {
                using (var bold = new Font(Font, FontStyle.Bold))
                    TextRenderer.DrawText(e.Graphics, Text, bold, new Rectangle(4, 2, ClientSize.Width - 8, Font.Height + 2), ForeColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }
    }

    /// <summary>The application menu of a ribbon: the main panel's items beside the auxiliary panel's (recent items).</summary>
    public class OfficeMenu : ToolStripDropDown
    {
        private readonly Panel m_Columns = new Panel { Margin = Padding.Empty };
        private readonly ToolStripControlHost m_Host;

        public OfficeMenu()
        {
            MainPanel = new OfficeMenuPanel();
            AuxPanel = new OfficeMenuPanel();
            m_Columns.Controls.Add(MainPanel);
            m_Columns.Controls.Add(AuxPanel);
            m_Host = new ToolStripControlHost(m_Columns) { AutoSize = false, ControlAlign = ContentAlignment.TopLeft, Margin = Padding.Empty, Padding = Padding.Empty };
            Items.Add(m_Host);
            foreach (OfficeMenuPanel panel in new[] { MainPanel, AuxPanel })
            {
                panel.ItemClicked += OnItemClicked;
                panel.ItemAdded += (s, e) =>
                {
                    var dropDownItem = e.Item as ToolStripDropDownItem;
                    if (dropDownItem == null)
                        return;
                    dropDownItem.DropDownDirection = ToolStripDropDownDirection.Right;
                    dropDownItem.DropDown.ItemClicked += OnItemClicked;
                };
            }
        }

        /// <summary>An item run closes the menu; an item that opened its drop down (its arrow clicked) leaves it open.</summary>
        private void OnItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var dropDownItem = e.ClickedItem as ToolStripDropDownItem;
            if (dropDownItem == null || !dropDownItem.DropDown.Visible)
                Close(ToolStripDropDownCloseReason.ItemClicked);
        }

        public OfficeMenuPanel MainPanel { get; private set; }

        public OfficeMenuPanel AuxPanel { get; private set; }

        /// <summary>After the Opening handlers changed the items: the two columns side by side, as tall as the taller, the menu sized to them.</summary>
        protected override void OnOpening(CancelEventArgs e)
        {
            base.OnOpening(e);
            Size main = ColumnSize(MainPanel), aux = ColumnSize(AuxPanel);
            int height = Math.Max(main.Height, aux.Height);
            MainPanel.Bounds = new Rectangle(0, 0, main.Width, height);
            AuxPanel.Bounds = new Rectangle(main.Width, 0, aux.Width, height);
            m_Columns.Size = new Size(main.Width + aux.Width, height);
            m_Host.Size = m_Columns.Size;
        }

        private static Size ColumnSize(OfficeMenuPanel panel)
        {
            Size preferred = panel.GetPreferredSize(Size.Empty);
            return new Size(Math.Max(preferred.Width, panel.MinimumSize.Width), Math.Max(preferred.Height, panel.MinimumSize.Height));
        }
    }

    /// <summary>
    /// The ribbon: the quick access strip (application menu button, quick items, customize button), the
    /// strip of tabs, and below them the selected tab's panel (none while the ribbon is minimized).
    /// </summary>
    public class RibbonControlAdv : Control, ISupportInitialize
    {
        public delegate void OnRightClick(object sender, ContextMenuEventArgs e);

        private readonly ToolStrip m_QuickStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
        private readonly ToolStrip m_TabStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
        private readonly ToolStripDropDownButton m_MenuButton = new ToolStripDropDownButton { DoubleClickEnabled = true, ShowDropDownArrow = false };
        private readonly ToolStripDropDownButton m_CustomizeButton = new ToolStripDropDownButton { Text = "\u25BE", ShowDropDownArrow = false };
        private ToolStripTabItem m_SelectedTab;
        private bool m_MinimizePanel;
        private bool m_ShowQuickPanelBelowRibbon;
        private int m_ExpandedHeight;
        private string m_MenuButtonText;
        private Image m_MenuButtonImage;

        public RibbonControlAdv()
        {
            OfficeMenu = new OfficeMenu();
            SystemText = new RibbonSystemText();
            m_MenuButton.DropDown = OfficeMenu;
            m_MenuButton.DoubleClick += (s, e) => MenuButtonDoubleClick?.Invoke(this, e);
            m_CustomizeButton.DropDownOpening += OnCustomizeDropDownOpening;
            m_QuickStrip.Items.Add(m_MenuButton);
            m_QuickStrip.Items.Add(m_CustomizeButton);
            Header = new RibbonHeader(this, m_TabStrip, new RibbonQuickItems(m_QuickStrip, 1));
            TabGroups = new ToolStripTabGroupCollection(this);
            m_TabStrip.ItemClicked += (s, e) =>
            {
                var tab = e.ClickedItem as ToolStripTabItem;
                if (tab != null)
                    SelectedTab = tab;
            };
            m_TabStrip.ItemRemoved += (s, e) =>
            {
                if (e.Item == m_SelectedTab)
                    SelectedTab = m_TabStrip.Items.OfType<ToolStripTabItem>().FirstOrDefault();
            };
            m_TabStrip.MouseUp += OnStripMouseUp;
            m_QuickStrip.MouseUp += OnStripMouseUp;
            Controls.Add(m_TabStrip);
            Controls.Add(m_QuickStrip);
            Dock = DockStyle.Top;
            Height = 140;
        }

        public RibbonHeader Header { get; private set; }

        public ToolStripTabGroupCollection TabGroups { get; private set; }

        public OfficeMenu OfficeMenu { get; private set; }

        public RibbonSystemText SystemText { get; private set; }

        /// <summary>Disposes the application menu with the ribbon: the menu is a window of its own, no child control.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                OfficeMenu.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>The text of the application menu button.</summary>
        public string MenuButtonText
        {
            get { return m_MenuButtonText; }
            set
            {
                m_MenuButtonText = value;
                m_MenuButton.Text = value;
            }
        }

        public Image MenuButtonImage
        {
            get { return m_MenuButtonImage; }
            set
            {
                m_MenuButtonImage = value;
                m_MenuButton.Image = value;
            }
        }

        /// <summary>The application menu button (to which a key tip can be given).</summary>
        internal ToolStripDropDownButton MenuButton
        {
            get { return m_MenuButton; }
        }

        public bool CanReduceCaptionLength { get; set; }

        public Font CaptionFont { get; set; }

        public string MaximizeToolTip { get; set; }

        public string MinimizeToolTip { get; set; }

        public ToolStripEx.ColorScheme OfficeColorScheme { get; set; }

        public RibbonHeaderImage RibbonHeaderImage { get; set; }

        public TextAlignment TitleAlignment { get; set; }

        public event EventHandler MenuButtonDoubleClick;

        public event OnRightClick BeforeContextMenuOpen;

        public event DropDownEventHandler BeforeCustomizeDropDownPopup;

        /// <summary>The selected tab, whose panel is shown (setting null shows none).</summary>
        public ToolStripTabItem SelectedTab
        {
            get { return m_SelectedTab; }
            set
            {
                m_SelectedTab = value;
                foreach (ToolStripTabItem tab in m_TabStrip.Items.OfType<ToolStripTabItem>())
                    tab.Checked = tab == value;
                foreach (RibbonPanel panel in Controls.OfType<RibbonPanel>())
                    panel.Visible = !m_MinimizePanel && value != null && panel == value.Panel;
            }
        }

        /// <summary>Whether only the strips show (the selected tab's panel is hidden).</summary>
        public bool MinimizePanel
        {
            get { return m_MinimizePanel; }
            set
            {
                if (m_MinimizePanel == value)
                    return;
                m_MinimizePanel = value;
                if (value)
                {
                    m_ExpandedHeight = Height;
                    Height = m_QuickStrip.Height + m_TabStrip.Height;
                }
                else if (m_ExpandedHeight > 0)
                {
                    Height = m_ExpandedHeight;
                }
                SelectedTab = m_SelectedTab;
            }
        }

        /// <summary>Whether the quick access strip stands below the ribbon's panel instead of above its tabs.</summary>
        public bool ShowQuickPanelBelowRibbon
        {
            get { return m_ShowQuickPanelBelowRibbon; }
            set
            {
                m_ShowQuickPanelBelowRibbon = value;
                m_QuickStrip.Dock = value ? DockStyle.Bottom : DockStyle.Top;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        internal void OnTabAdded(ToolStripTabItem tab)
        {
            if (tab == null || tab.Panel == null)
                return;
            if (!Controls.Contains(tab.Panel))
            {
                tab.Panel.Dock = DockStyle.Fill;
                tab.Panel.Visible = false;
                Controls.Add(tab.Panel);
                tab.Panel.BringToFront();
            }
            if (m_SelectedTab == null || !m_TabStrip.Items.Contains(m_SelectedTab))
                SelectedTab = tab;
            else
                SelectedTab = m_SelectedTab;
        }

        private void OnStripMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            var strip = (ToolStrip)sender;
            ToolStripItem clicked = strip.GetItemAt(e.Location);
            var items = new List<ToolStripItem>();
            if (clicked != null && !(clicked is ToolStripTabItem) && clicked != m_MenuButton && clicked != m_CustomizeButton)
            {
                items.Add(new ToolStripMenuItem(SystemText.QuickAccessAddItemText, null, (s, a) => Header.QuickItems.Add(clicked)));
                items.Add(new ToolStripSeparator());
            }
            items.Add(new ToolStripMenuItem(SystemText.QuickAccessCustomizeMenuText, null, (s, a) => m_CustomizeButton.ShowDropDown()));
            items.Add(new ToolStripMenuItem(m_ShowQuickPanelBelowRibbon ? SystemText.QuickAccessPlaceAboveText : SystemText.QuickAccessPlaceBelowText,
                null, (s, a) => ShowQuickPanelBelowRibbon = !ShowQuickPanelBelowRibbon));
            items.Add(new ToolStripMenuItem(SystemText.QuickAccessMinimizeRibbon, null, (s, a) => MinimizePanel = !MinimizePanel) { Checked = m_MinimizePanel });
            var args = new ContextMenuEventArgs(items);
            BeforeContextMenuOpen?.Invoke(this, args);
            if (args.Cancel || args.ContextMenuItems.Count == 0)
                return;
            var menu = new ContextMenuStrip();
            menu.Items.AddRange(args.ContextMenuItems.ToArray());
            menu.Closed += (s, a) => BeginInvoke(new Action(menu.Dispose));
            menu.Show(strip, e.Location);
        }

        private void OnCustomizeDropDownOpening(object sender, EventArgs e)
        {
            ToolStripItemCollection items = m_CustomizeButton.DropDownItems;
            items.Clear();
            items.Add(new ToolStripLabel(SystemText.QuickAccessCustomizeCaptionText) { Font = new Font(Font, FontStyle.Bold) });
            foreach (ToolStripItem quickItem in Header.QuickItems.ToList())
            {
                ToolStripItem item = quickItem;
                items.Add(new ToolStripMenuItem(item.Text, item.Image, (s, a) => item.Visible = !item.Visible) { Checked = item.Visible });
            }
            items.Add(new ToolStripSeparator());
            items.Add(new ToolStripMenuItem(m_ShowQuickPanelBelowRibbon ? SystemText.QuickAccessPlaceAboveText : SystemText.QuickAccessPlaceBelowText,
                null, (s, a) => ShowQuickPanelBelowRibbon = !ShowQuickPanelBelowRibbon));
            items.Add(new ToolStripMenuItem(SystemText.QuickAccessMinimizeRibbon, null, (s, a) => MinimizePanel = !MinimizePanel) { Checked = m_MinimizePanel });
            BeforeCustomizeDropDownPopup?.Invoke(this, new DropDownEventArgs(m_CustomizeButton.DropDown));
        }
    }

    /// <summary>
    /// An item of a tool strip that lays its own items out in columns of <see cref="RowCount"/> rows, the
    /// columns side by side (the small buttons of a ribbon group); the items are those of the strip it hosts.
    /// </summary>
    public class ToolStripPanelItem : ToolStripControlHost
    {
        private bool m_Transparent;

        public ToolStripPanelItem()
            : base(new PanelStrip
            {
                // Undocked first: undocking a strip (under Mono) sets its layout back to a row.
                Dock = DockStyle.None,
                LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow,
                GripStyle = ToolStripGripStyle.Hidden,
                AutoSize = true,
                Padding = Padding.Empty,
            })
        {
            AutoSize = true;
        }

        private PanelStrip Strip
        {
            get { return (PanelStrip)Control; }
        }

        public ToolStripItemCollection Items
        {
            get { return Strip.Items; }
        }

        public bool ShowItemToolTips
        {
            get { return Strip.ShowItemToolTips; }
            set { Strip.ShowItemToolTips = value; }
        }

        /// <summary>The layout style of the strip beneath (kept; the panel lays its items out in its rows).</summary>
        public ToolStripLayoutStyle LayoutStyle
        {
            get { return Strip.LayoutStyle; }
            set { Strip.LayoutStyle = value; }
        }

        /// <summary>The rows of the panel (three by default): one lays its items side by side.</summary>
        [DefaultValue(3)]
        public int RowCount
        {
            get { return Strip.RowCount; }
            set
            {
                Strip.RowCount = value;
                Strip.PerformLayout();
            }
        }

        /// <summary>Whether the buttons are drawn as one group (kept; each draws itself here).</summary>
        public bool GroupedButtons { get; set; }

        /// <summary>Whether the panel uses the ribbon's standard layout (kept; the strip beneath lays out the items).</summary>
        public bool UseStandardLayout { get; set; }

        /// <summary>Whether the column takes its parent strip's back color.</summary>
        public bool Transparent
        {
            get { return m_Transparent; }
            set
            {
                m_Transparent = value;
                if (value && Owner != null)
                    Strip.BackColor = Owner.BackColor;
            }
        }

        protected override void OnParentChanged(ToolStrip oldParent, ToolStrip newParent)
        {
            base.OnParentChanged(oldParent, newParent);
            if (m_Transparent && newParent != null)
                Strip.BackColor = newParent.BackColor;
        }

        /// <summary>The columns of the items side by side, each as wide as its widest item, each row as high as its highest.</summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            return Strip.Arrange(false) + Strip.Padding.Size;
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            Strip.Size = Size;
        }

        /// <summary>
        /// Disposes the hosted control when its owner disposes the item; from the finalizer nothing is left to do
        /// (Mono's host would dispose the control there too, on a display that may be gone).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                base.Dispose(disposing);
        }

        /// <summary>
        /// The strip of a panel item: it places its items in columns of <see cref="RowCount"/> rows, a column's
        /// items under each other and the columns side by side (Mono's stack layouts give one row or one column,
        /// and move the items that do not fit into the overflow, where they are not seen).
        /// </summary>
        private sealed class PanelStrip : ToolStripColumn
        {
            private static readonly System.Windows.Forms.Layout.LayoutEngine s_Layout = new GridLayout();

            public int RowCount { get; set; } = 3;

            public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine
            {
                get { return s_Layout; }
            }

            /// <summary>
            /// The size an item takes: a panel item its preferred size, another at least its size (a hosted control that
            /// Mono gives no preferred size keeps its own, a combo box gets its height).
            /// </summary>
            private static Size SizeOf(ToolStripItem item)
            {
                Size preferred = item.GetPreferredSize(Size.Empty);
                return item is ToolStripPanelItem ? preferred : new Size(Math.Max(item.Width, preferred.Width), Math.Max(item.Height, preferred.Height));
            }

            /// <summary>The size of the columns side by side; with <paramref name="place"/> the items are placed in them.</summary>
            internal Size Arrange(bool place)
            {
                ToolStripItem[] items = Items.Cast<ToolStripItem>().Where(item => item.Available).ToArray();
                Size[] sizes = items.Select(SizeOf).ToArray();
                int rows = Math.Max(1, RowCount);
                var widths = new int[(items.Length + rows - 1) / rows];
                var heights = new int[Math.Min(rows, items.Length)];
                for (int i = 0; i < items.Length; i++)
                {
                    widths[i / rows] = Math.Max(widths[i / rows], sizes[i].Width + items[i].Margin.Horizontal);
                    heights[i % rows] = Math.Max(heights[i % rows], sizes[i].Height + items[i].Margin.Vertical);
                }
                if (place)
                {
                    // Each item at the left of its column, in the middle of its row.
                    int x = DisplayRectangle.Left;
                    int y = DisplayRectangle.Top;
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (i % rows == 0 && i > 0)
                        {
                            x += widths[i / rows - 1];
                            y = DisplayRectangle.Top;
                        }
                        if (items[i].Size != sizes[i])
                            items[i].Size = sizes[i];
                        int middle = (heights[i % rows] - sizes[i].Height - items[i].Margin.Vertical) / 2;
                        SetItemLocation(items[i], new Point(x + items[i].Margin.Left, y + middle + items[i].Margin.Top));
                        y += heights[i % rows];
                    }
                }
                return new Size(widths.Sum(), heights.Sum());
            }

            private sealed class GridLayout : System.Windows.Forms.Layout.LayoutEngine
            {
                public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
                {
                    ((PanelStrip)container).Arrange(true);
                    return false;
                }
            }
        }
    }

    /// <summary>An item of a <see cref="ToolStripGallery"/>: its image, text and tool tip.</summary>
    public class ToolStripGalleryItem : Component
    {
        public Image Image { get; set; }

        public Color ImageTransparentColor { get; set; }

        public string Text { get; set; }

        public string ToolTipText { get; set; }

        public object Tag { get; set; }

        /// <summary>Whether the item is the checked one of its gallery (see ToolStripGallery.CheckOnClick).</summary>
        public bool Checked { get; set; }
    }

    /// <summary>The gallery item an event concerns.</summary>
    public class ToolStripGalleryItemEventArgs : EventArgs
    {
        public ToolStripGalleryItemEventArgs(ToolStripGalleryItem galleryItem)
        {
            GalleryItem = galleryItem;
        }

        public ToolStripGalleryItem GalleryItem { get; private set; }
    }

    public delegate void ToolStripGalleryItemEventHandler(object sender, ToolStripGalleryItemEventArgs args);

    /// <summary>The items of a gallery; a change rebuilds the gallery's buttons.</summary>
    public class ToolStripGalleryItemCollection : Collection<ToolStripGalleryItem>
    {
        private readonly ToolStripGallery m_Gallery;

        internal ToolStripGalleryItemCollection(ToolStripGallery gallery)
        {
            m_Gallery = gallery;
        }

        protected override void InsertItem(int index, ToolStripGalleryItem item)
        {
            base.InsertItem(index, item);
            m_Gallery.Rebuild();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            m_Gallery.Rebuild();
        }

        protected override void SetItem(int index, ToolStripGalleryItem item)
        {
            base.SetItem(index, item);
            m_Gallery.Rebuild();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            m_Gallery.Rebuild();
        }
    }

    /// <summary>
    /// A gallery of a ribbon: its items as image buttons in rows of <see cref="Dimensions"/> columns; a
    /// click on one raises <see cref="GalleryItemClicked"/>.
    /// </summary>
    public class ToolStripGallery : ToolStripControlHost
    {
        private Size m_Dimensions = new Size(3, 1);
        private Size m_ItemSize = new Size(48, 48);
        private Size m_ItemImageSize = new Size(32, 32);
        private Padding m_ItemMargin = new Padding(1);
        private Padding m_ItemPadding = new Padding(1);
        private ToolStripGalleryScrollerType m_ScrollerType;
        private readonly ToolTip m_ToolTip = new ToolTip();

        public ToolStripGallery()
            : base(new FlowLayoutPanel { WrapContents = true, Margin = Padding.Empty, Padding = Padding.Empty })
        {
            Items = new ToolStripGalleryItemCollection(this);
            UpdateSize();
        }

        private FlowLayoutPanel Host
        {
            get { return (FlowLayoutPanel)Control; }
        }

        /// <summary>
        /// Disposes the hosted control when its owner disposes the item; from the finalizer nothing is left to do
        /// (Mono's host would dispose the control there too, on a display that may be gone).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                base.Dispose(disposing);
        }

        public ToolStripGalleryItemCollection Items { get; private set; }

        public string CaptionText { get; set; }

        /// <summary>Whether a click on an item checks it (and unchecks the others).</summary>
        public bool CheckOnClick { get; set; }

        /// <summary>Columns and rows of items shown.</summary>
        public Size Dimensions
        {
            get { return m_Dimensions; }
            set
            {
                m_Dimensions = value;
                UpdateSize();
            }
        }

        /// <summary>Columns and rows of the gallery's drop-down (kept as set).</summary>
        public Size DropDownDimensions { get; set; }

        public Color ItemBackColor { get; set; }

        public Size ItemSize
        {
            get { return m_ItemSize; }
            set
            {
                m_ItemSize = value;
                Rebuild();
            }
        }

        public Size ItemImageSize
        {
            get { return m_ItemImageSize; }
            set
            {
                m_ItemImageSize = value;
                Rebuild();
            }
        }

        public Padding ItemMargin
        {
            get { return m_ItemMargin; }
            set
            {
                m_ItemMargin = value;
                Rebuild();
            }
        }

        public Padding ItemPadding
        {
            get { return m_ItemPadding; }
            set
            {
                m_ItemPadding = value;
                Rebuild();
            }
        }

        /// <summary>How the gallery scrolls: with a scroll bar unless none.</summary>
        public ToolStripGalleryScrollerType ScrollerType
        {
            get { return m_ScrollerType; }
            set
            {
                m_ScrollerType = value;
                Host.AutoScroll = value != ToolStripGalleryScrollerType.None;
            }
        }

        public bool ShowToolTip { get; set; }

        public event ToolStripGalleryItemEventHandler GalleryItemClicked;

        internal void Rebuild()
        {
            Host.SuspendLayout();
            foreach (Control old in Host.Controls.Cast<Control>().ToList())
                old.Dispose();
            Host.Controls.Clear();
            m_ToolTip.RemoveAll();
            foreach (ToolStripGalleryItem galleryItem in Items)
            {
                ToolStripGalleryItem item = galleryItem;
                var button = new Button
                {
                    Size = m_ItemSize,
                    Margin = m_ItemMargin,
                    Padding = m_ItemPadding,
                    Text = item.Text ?? string.Empty,
                    TextImageRelation = TextImageRelation.ImageAboveText,
                    Image = ScaledImage(item),
                    Enabled = Enabled,
                    FlatStyle = FlatStyle.Flat,
                };
                if (!ItemBackColor.IsEmpty)
                    button.BackColor = ItemBackColor;
                if (ShowToolTip && !string.IsNullOrEmpty(item.ToolTipText))
                    m_ToolTip.SetToolTip(button, item.ToolTipText);
                if (item.Checked)
                    button.FlatAppearance.BorderColor = SystemColors.Highlight;
                button.Click += (s, e) =>
                {
                    if (CheckOnClick)
                    {
                        foreach (ToolStripGalleryItem other in Items)
                            other.Checked = other == item;
                        foreach (Button shown in Host.Controls.OfType<Button>())
                            shown.FlatAppearance.BorderColor = shown == s ? SystemColors.Highlight : SystemColors.ControlDark;
                    }
                    GalleryItemClicked?.Invoke(this, new ToolStripGalleryItemEventArgs(item));
                };
                Host.Controls.Add(button);
            }
            Host.ResumeLayout();
            UpdateSize();
        }

        private Image ScaledImage(ToolStripGalleryItem item)
        {
            if (item.Image == null)
                return null;
            var bitmap = new Bitmap(Math.Max(1, m_ItemImageSize.Width), Math.Max(1, m_ItemImageSize.Height));
            using (Graphics g = Graphics.FromImage(bitmap))
                g.DrawImage(item.Image, new Rectangle(Point.Empty, bitmap.Size));
            if (!item.ImageTransparentColor.IsEmpty)
                bitmap.MakeTransparent(item.ImageTransparentColor);
            return bitmap;
        }

        private void UpdateSize()
        {
            int width = Math.Max(1, m_Dimensions.Width) * (m_ItemSize.Width + m_ItemMargin.Horizontal);
            int height = Math.Max(1, m_Dimensions.Height) * (m_ItemSize.Height + m_ItemMargin.Vertical);
            if (Host.AutoScroll)
                width += SystemInformation.VerticalScrollBarWidth;
            Host.Size = new Size(width, height);
            Size = Host.Size;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            foreach (Control button in Host.Controls)
                button.Enabled = Enabled;
        }
    }

    /// <summary>A button of the application menu, with a help text (its tool tip when it has none of its own).</summary>
    public class OfficeButton : ToolStripButton
    {
        private string m_HelpText;

        public string HelpText
        {
            get { return m_HelpText; }
            set
            {
                m_HelpText = value;
                if (string.IsNullOrEmpty(ToolTipText))
                    ToolTipText = value;
            }
        }
    }

    /// <summary>A drop-down button of the application menu; its drop-down shows its items in DropDownFont.</summary>
    public class OfficeDropDownButton : ToolStripDropDownButton
    {
        public Font DropDownFont
        {
            get { return DropDown.Font; }
            set { DropDown.Font = value; }
        }
    }

    /// <summary>A split button of the application menu; its drop-down shows its items in DropDownFont.</summary>
    public class OfficeSplitButton : ToolStripSplitButton
    {
        public Font DropDownFont
        {
            get { return DropDown.Font; }
            set { DropDown.Font = value; }
        }
    }

    /// <summary>A status strip.</summary>
    public class StatusStripEx : StatusStrip
    {
        /// <summary>The color of the Metro look (kept as set).</summary>
        public Color MetroColor { get; set; }

        /// <summary>The docking, as the plain control's <see cref="DockStyle"/>.</summary>
        public new DockStyleEx Dock
        {
            get { return (DockStyleEx)base.Dock; }
            set { base.Dock = (DockStyle)value; }
        }
    }

    /// <summary>A label of a <see cref="StatusStripEx"/>.</summary>
    public class StatusStripLabel : ToolStripStatusLabel
    {
    }

    /// <summary>
    /// The key tips of a form's ribbon items: while active, Alt with an item's key runs the item (clicks
    /// it, opens the application menu for the menu button's key).
    /// </summary>
    public class SuperAccelerator : Component
    {
        private readonly Dictionary<string, object> m_Items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Form m_Form;

        public SuperAccelerator(Form form)
        {
            m_Form = form;
            Active = true;
            if (form != null)
            {
                form.KeyPreview = true;
                form.KeyDown += OnFormKeyDown;
            }
        }

        /// <summary>The accelerator of the form a control lies on (none while the control is on no form).</summary>
        public SuperAccelerator(Control control)
            : this(control as Form ?? (control != null ? control.FindForm() : null))
        {
        }

        public bool Active { get; set; }

        /// <summary>Gives an item (a tool strip item, or a control that can be clicked) its key tip.</summary>
        public void SetAccelerator(object item, string keys)
        {
            Remove(item);
            if (!string.IsNullOrEmpty(keys))
                m_Items[keys] = item;
        }

        /// <summary>The key tip given to an item, or null.</summary>
        public string GetAccelerator(object item)
        {
            return m_Items.Where(pair => pair.Value == item).Select(pair => pair.Key).FirstOrDefault();
        }

        /// <summary>Gives a ribbon group its key tip (for its drop-down when the ribbon collapses it).</summary>
        public void SetCollapsedDropDownAccelerator(object group, string keys)
        {
            SetAccelerator(group, keys);
        }

        /// <summary>Gives the ribbon's application menu button its key tip.</summary>
        public void SetMenuButtonAccelerator(RibbonControlAdv ribbon, string keys)
        {
            SetAccelerator(ribbon.MenuButton, keys);
        }

        private void Remove(object item)
        {
            foreach (string key in m_Items.Where(pair => pair.Value == item).Select(pair => pair.Key).ToList())
                m_Items.Remove(key);
        }

        private void OnFormKeyDown(object sender, KeyEventArgs e)
        {
            if (!Active || !e.Alt)
                return;
            string key = KeyText(e.KeyCode);
            object item;
            if (key == null || !m_Items.TryGetValue(key, out item))
                return;
            var dropDown = item as ToolStripDropDownItem;
            if (dropDown != null && dropDown.HasDropDownItems && !(dropDown is ToolStripSplitButton))
                dropDown.ShowDropDown();
            else if (item is ToolStripItem)
                ((ToolStripItem)item).PerformClick();
            else if (item is IButtonControl)
                ((IButtonControl)item).PerformClick();
            else
                return;
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private static string KeyText(Keys key)
        {
            if (key >= Keys.D0 && key <= Keys.D9)
                return ((char)('0' + (key - Keys.D0))).ToString();
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                return ((char)('0' + (key - Keys.NumPad0))).ToString();
            if (key >= Keys.A && key <= Keys.Z)
                return ((char)('A' + (key - Keys.A))).ToString();
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Form != null)
                m_Form.KeyDown -= OnFormKeyDown;
            base.Dispose(disposing);
        }
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>An item of a <see cref="GroupBar"/>: its button's text and icon, and the control it shows.</summary>
    public class GroupBarItem : Component
    {
        public string Text { get; set; }

        public Icon Icon { get; set; }

        /// <summary>The control shown while the item is selected.</summary>
        public Control Client { get; set; }

        /// <summary>The space around the button's content.</summary>
        public int Padding { get; set; }

        /// <summary>Whether the item is minimized into the bar's navigation pane (its button is not shown).</summary>
        public bool InNavigationPane { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>The items of a <see cref="GroupBar"/>; a change rebuilds the bar's buttons.</summary>
    public class GroupBarItemCollection : Collection<GroupBarItem>
    {
        private readonly GroupBar m_Bar;

        internal GroupBarItemCollection(GroupBar bar)
        {
            m_Bar = bar;
        }

        protected override void InsertItem(int index, GroupBarItem item)
        {
            base.InsertItem(index, item);
            m_Bar.OnItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            m_Bar.OnItemsChanged();
        }

        protected override void SetItem(int index, GroupBarItem item)
        {
            base.SetItem(index, item);
            m_Bar.OnItemsChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            m_Bar.OnItemsChanged();
        }
    }

    /// <summary>
    /// An Outlook-style bar: a button for each item stacked at its bottom, the selected item's control
    /// above them; it collapses to its narrow width (the selected control then opens in a popup).
    /// </summary>
    public class GroupBar : Panel, ISupportInitialize
    {
        private readonly Panel m_ClientArea = new Panel { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel m_Buttons = new FlowLayoutPanel
        {
            Dock = DockStyle.Bottom,
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
        };
        private readonly Button m_CollapseButton = new Button { Dock = DockStyle.Top, Height = 22, FlatStyle = FlatStyle.Flat };
        private readonly ToolTip m_ToolTip = new ToolTip();
        private int m_SelectedItem = -1;
        private bool m_Collapsed;
        private ToolStripDropDown m_Popup;

        public GroupBar()
        {
            GroupBarItems = new GroupBarItemCollection(this);
            CollapsedWidth = 30;
            Controls.Add(m_ClientArea);
            Controls.Add(m_Buttons);
            Controls.Add(m_CollapseButton);
            m_CollapseButton.Click += (s, e) =>
            {
                if (AllowCollapse)
                    Collapsed = !Collapsed;
            };
            UpdateCollapseButton();
        }

        public GroupBarItemCollection GroupBarItems { get; private set; }

        /// <summary>The index of the selected item (-1 when none; adding items selects the first when none was).</summary>
        public int SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                if (value < -1 || value >= GroupBarItems.Count)
                    value = -1;
                if (m_SelectedItem == value)
                    return;
                m_SelectedItem = value;
                ShowSelected();
                GroupBarItemSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether the bar is collapsed to <see cref="CollapsedWidth"/>.</summary>
        public bool Collapsed
        {
            get { return m_Collapsed; }
            set
            {
                if (m_Collapsed == value)
                    return;
                m_Collapsed = value;
                HidePopup();
                ShowSelected();
                UpdateCollapseButton();
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int CollapsedWidth { get; set; }

        public bool AllowCollapse { get; set; } = true;

        public string CollapsedText { get; set; }

        public string MinimizeButtonToolTip { get; set; }

        public string ExpandButtonToolTip { get; set; }

        public string NavigationPaneTooltip { get; set; }

        public bool AnimatedSelection { get; set; }

        public Cursor GroupBarItemCursor { get; set; }

        public Office2007Theme Office2007Theme { get; set; }

        public Size PopupClientSize { get; set; }

        public bool ShowChevron { get; set; }

        /// <summary>Whether the item buttons are stacked at the bottom (they always are here).</summary>
        public bool StackedMode { get; set; } = true;

        public TextAlignment TextAlign { get; set; }

        public VisualStyle VisualStyle { get; set; }

        public event EventHandler GroupBarItemSelected;

        public event EventHandler StateChanged;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Closes the popup of the selected control (shown while the bar is collapsed).</summary>
        public void HidePopup()
        {
            if (m_Popup != null)
                m_Popup.Close();
        }

        internal void OnItemsChanged()
        {
            m_Buttons.SuspendLayout();
            foreach (Control old in m_Buttons.Controls.Cast<Control>().ToList())
                old.Dispose();
            m_Buttons.Controls.Clear();
            for (int i = 0; i < GroupBarItems.Count; i++)
            {
                GroupBarItem item = GroupBarItems[i];
                if (item.InNavigationPane)
                    continue;
                int index = i;
                var button = new Button
                {
                    Text = item.Text ?? string.Empty,
                    Image = item.Icon != null ? item.Icon.ToBitmap() : null,
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    TextAlign = TextAlign == TextAlignment.Center ? ContentAlignment.MiddleCenter
                        : TextAlign == TextAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft,
                    Padding = new Padding(item.Padding),
                    Height = Math.Max(24, (item.Icon != null ? item.Icon.Height : 0) + 8),
                    FlatStyle = FlatStyle.Flat,
                    Cursor = GroupBarItemCursor ?? Cursors.Default,
                };
                button.Click += (s, e) =>
                {
                    SelectedItem = index;
                    if (m_Collapsed)
                        ShowPopup(button);
                };
                m_Buttons.Controls.Add(button);
            }
            ResizeButtons();
            m_Buttons.ResumeLayout();
            // As long as the bar has items, one of them is selected (the first unless another was).
            if (m_SelectedItem >= GroupBarItems.Count || m_SelectedItem < 0)
                m_SelectedItem = GroupBarItems.Count > 0 ? 0 : -1;
            ShowSelected();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ResizeButtons();
        }

        private void ResizeButtons()
        {
            foreach (Control button in m_Buttons.Controls)
                button.Width = Math.Max(CollapsedWidth, ClientSize.Width - m_Buttons.Padding.Horizontal - button.Margin.Horizontal);
        }

        private void ShowSelected()
        {
            Control client = m_SelectedItem >= 0 ? GroupBarItems[m_SelectedItem].Client : null;
            foreach (Control control in m_ClientArea.Controls.Cast<Control>().ToList())
            {
                if (control != client)
                    m_ClientArea.Controls.Remove(control);
            }
            if (client != null && !m_Collapsed && client.Parent != m_ClientArea)
            {
                client.Dock = DockStyle.Fill;
                m_ClientArea.Controls.Add(client);
            }
            else if (client != null && m_Collapsed && client.Parent == m_ClientArea)
            {
                m_ClientArea.Controls.Remove(client);
            }
            foreach (Control button in m_Buttons.Controls)
                button.Font = new Font(Font, button.Text == (client != null ? GroupBarItems[m_SelectedItem].Text : null) ? FontStyle.Bold : FontStyle.Regular);
        }

        private void ShowPopup(Control below)
        {
            HidePopup();
            Control client = m_SelectedItem >= 0 ? GroupBarItems[m_SelectedItem].Client : null;
            if (client == null)
                return;
            if (client.Parent != null)
                client.Parent.Controls.Remove(client);
            Size size = PopupClientSize.IsEmpty ? new Size(200, Math.Max(200, Height)) : PopupClientSize;
            client.Dock = DockStyle.None;
            client.Size = size;
            var host = new ToolStripControlHost(client) { AutoSize = false, Size = size, Margin = Padding.Empty };
            m_Popup = new ToolStripDropDown { Padding = Padding.Empty };
            m_Popup.Items.Add(host);
            m_Popup.Closed += (s, e) =>
            {
                ToolStripDropDown popup = (ToolStripDropDown)s;
                if (m_Popup == popup)
                    m_Popup = null;
            };
            m_Popup.Show(this, new Point(Width, 0));
        }

        private void UpdateCollapseButton()
        {
            m_CollapseButton.Text = m_Collapsed ? "\u00BB" : "\u00AB " + (CollapsedText ?? string.Empty);
            m_ToolTip.SetToolTip(m_CollapseButton, m_Collapsed ? ExpandButtonToolTip : MinimizeButtonToolTip);
        }
    }

    /// <summary>The looks of a tool strip's launcher button.</summary>
    public enum LauncherStyle
    {
        Office12,
        Office2007,
        Metro,
    }
}

namespace Syncfusion.Windows.Forms.Tools.Events
{
    /// <summary>Where a split container's splitter was moved to.</summary>
    public class SplitterMoveEventArgs : EventArgs
    {
        public SplitterMoveEventArgs(int splitX, int splitY)
        {
            SplitX = splitX;
            SplitY = splitY;
        }

        public int SplitX { get; private set; }

        public int SplitY { get; private set; }
    }

    public delegate void SplitterMoveEventHandler(object sender, SplitterMoveEventArgs e);
}

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
    /// <summary>An item of the XP menus (context menus and bars): its text, image, checked and enabled state; Click when it runs.</summary>
    public class BarItem : Component
    {
        public string Text { get; set; }

        /// <summary>The item's identifier.</summary>
        public string ID { get; set; }

        public bool Checked { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public ImageList ImageList { get; set; }

        public int ImageIndex { get; set; } = -1;

        /// <summary>The item's own image (shown in place of the image list's).</summary>
        public ImageExt Image { get; set; }

        /// <summary>The tool tip of the item.</summary>
        public string Tooltip { get; set; }

        /// <summary>Whether the tool tip shows while the item is in a popup menu.</summary>
        public bool ShowToolTipInPopUp { get; set; } = true;

        public object Tag { get; set; }

        public event EventHandler Click;

        /// <summary>Raised after the item's entry in a pop-up menu was painted.</summary>
        public event PopupItemPaintEventHandler AfterPopupItemPaint;

        internal void RaiseAfterPopupItemPaint(PopupItemPaintEventArgs e)
        {
            AfterPopupItemPaint?.Invoke(this, e);
        }

        /// <summary>Runs the item as a click would (nothing while it is disabled).</summary>
        public void PerformClick()
        {
            if (Enabled)
                OnClick(EventArgs.Empty);
        }

        protected virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }
    }

    /// <summary>An image of a bar item: an image converted explicitly, as the items take it.</summary>
    public class ImageExt
    {
        public ImageExt(System.Drawing.Image image)
        {
            Image = image;
        }

        public System.Drawing.Image Image { get; private set; }

        public static implicit operator ImageExt(System.Drawing.Image image)
        {
            return image == null ? null : new ImageExt(image);
        }

        public static implicit operator System.Drawing.Image(ImageExt image)
        {
            return image == null ? null : image.Image;
        }
    }

    /// <summary>A list of bar items.</summary>
    public class BarItems : List<BarItem>
    {
    }

}
