/*
 * Builds a ribbon tab and a context menu for arranging and styling graphical objects on a sheet,
 * and turns each click into a change command sent to one of two command targets. Sheet-level
 * actions (alignment, same size, selecting an object) go to the sheet target given to Initialize;
 * per-object actions (front/back, fill, outline, format styles) go to the target set through
 * GraphicalObjectCommandTarget. Each action is checked with MayExecute and only executed on OK.
 * Status events from both targets drive the Update methods, which enable controls and copy the
 * current colors, style and weight into the menus and into backup fields that later commands carry
 * as their old values. Initialize should run before a graphical target is assigned, because the
 * refresh that assignment triggers also queries the sheet target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Mivotor.Common.Controls;
using SpreadsheetControl = Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class GraphicalObjectTab : UserControl
    {
        /// <summary>
        /// Receives the alignment, sizing and object-selection commands; set and re-subscribed in
        /// Initialize.
        /// </summary>
        private IChangeCommandTarget m_SheetCommandTarget;
        /// <summary>
        /// Receives front/back, fill, outline and format-style commands; its StatusChanged event
        /// drives most ribbon refreshes.
        /// </summary>
        private IChangeCommandTarget m_GraphicalCommandTarget;

        /// <summary>
        /// Built lazily by RibbonTabItems and then reused, so every caller sees the same single tab
        /// instance.
        /// </summary>
        private IList<ToolStripTabItem> m_RibbonTabList;
        /// <summary>
        /// The four backup fields hold the format last read from the graphical target by the Update
        /// methods. They become the old value of each color, style, weight and format-style command
        /// built here; Color.Empty means no color.
        /// </summary>
        private Color m_BackupShapeOutlineColor = Color.Empty;
        private Color m_BackupShapeFillColor = Color.Empty;
        private LineStyle m_BackupOutlineStyle;
        private double m_BackupOutlineWeight;

        /// <summary>
        /// Opens the object format dialog for ShowObjectFormatDialog; set in Initialize.
        /// </summary>
        private ISheetDialogs m_SheetDialogs;
        /// <summary>
        /// Only read by InitAcceleratorKeys to reach the frame's key accelerator; may be null, in
        /// which case no keys are registered.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Owns the popup menu created in InitializeComponent, so disposing this container disposes
        /// it too.
        /// </summary>
        private IContainer components;
        private RibbonPanelMergeContainer m_RibbonMergeContainer;
        private ToolStripEx m_ArrangeGroup;
        private ToolStripButton m_BringToFront;
        private ToolStripButton m_SendToBack;
        private ToolStripButton testToolStripButton;
        private ToolStripEx m_StylesGroup;
        private ToolStripPanelItem m_StylesPanel;
        private ToolStripSplitButtonColorPicker m_SplitShapeOutline;
        private ToolStripMenuItem m_NoShapeOutline;
        private ToolStripMenuItem m_DropDownShapeOutlineStyle;
        private ToolStripMenuItem m_DropDownShapeOutlineWeight;
        private ToolStripGallery m_FormatStyleGallery;
        private ToolStripSplitButtonColorPicker m_SplitShapeFill;
        private ToolStripMenuItem m_NoShapeFill;
        private ToolStripMenuItem m_ShapeOutlineWeightHalfPoint;
        private ToolStripMenuItem m_ShapeOutlineWeightOnePoint;
        private ToolStripMenuItem m_ShapeOutlineWeightTwoPoints;
        private ToolStripMenuItem m_ShapeOutlineWeightThreePoints;
        private ToolStripMenuItem m_MoreFillOptions;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripPanelItem toolStripPanelItemHorizontalAlign;
        private ToolStripButton toolStripButtonAlignLeft;
        private ToolStripButton toolStripButtonAlignCenter;
        private ToolStripButton toolStripButtonAlignRight;
        private ToolStripPanelItem toolStripPanelItemVerticalAlign;
        private ToolStripButton toolStripButtonAlignTop;
        private ToolStripButton toolStripButtonAlignMiddle;
        private ToolStripButton toolStripButtonAlignBottom;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripPanelItem toolStripPanelItemSizing;
        private ToolStripButton toolStripButtonMakeSameWidth;
        private ToolStripButton toolStripButtonMakeSameHeight;
        private ToolStripButton toolStripButtonMakeSameSize;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Context menu holding the bring-to-front and send-to-back bar items; its items are
        /// exposed through ContextMenuItems.
        /// </summary>
        private PopupMenu popupMenu;
        private ParentBarItem parentBarItem;
        private BarItem barItemBringToFront;
        private BarItem barItemSendToBack;
        /// <summary>
        /// Holds the accelerator key strings set in InitializeComponent; it stays inactive and only
        /// serves as the source that InitAcceleratorKeys copies into the frame's accelerator.
        /// </summary>
        private SuperAccelerator superAccelerator;

        /// <summary>
        /// The order matters: controls must exist before the style submenu is filled, and
        /// m_Environment must be set before InitAcceleratorKeys reads it. Both color pickers share
        /// OnColorPicked, and the context menu items share OnClickArrangeFrontBack with the ribbon
        /// buttons, which tells them apart by sender.
        /// </summary>
        public GraphicalObjectTab(IDataPresentationEnvironment environment)
        {
            InitializeComponent();
            InitializeOutlineFormatMenu();
            m_Environment = environment;
            InitAcceleratorKeys();

            m_SplitShapeFill.ColorPicker.Picked += OnColorPicked;
            m_SplitShapeOutline.ColorPicker.Picked += OnColorPicked;

            barItemBringToFront.Image = Resources.BringToFront_16x16;
            barItemSendToBack.Image = Resources.SendToBack_16x16;
            barItemBringToFront.Click += OnClickArrangeFrontBack;
            barItemSendToBack.Click += OnClickArrangeFrontBack;
        }

        /// <summary>
        /// Assigning a new target unsubscribes the old one first so it no longer triggers
        /// refreshes, then subscribes the new one and refreshes every ribbon group from it. The
        /// setter subscribes to the value directly, so it expects a non-null target.
        /// </summary>
        public IChangeCommandTarget GraphicalObjectCommandTarget
        {
            get => m_GraphicalCommandTarget;
            set
            {
                if (m_GraphicalCommandTarget != null)
                {
                    m_GraphicalCommandTarget.StatusChanged -= OnGraphicalCommandTargetStatusChanged;
                }
                m_GraphicalCommandTarget = value;
                m_GraphicalCommandTarget.StatusChanged += OnGraphicalCommandTargetStatusChanged;
                UpdateRibbonControls();
            }
        }

        /// <summary>
        /// Returns a one-element list whose tab wraps the merge container and takes its text;
        /// InitAcceleratorKeys relies on index 0 being that tab.
        /// </summary>
        public IList<ToolStripTabItem> RibbonTabItems
        {
            get
            {
                if (m_RibbonTabList == null)
                {
                    m_RibbonTabList = new List<ToolStripTabItem>();
                    var tabItem = new ToolStripTabItem { Panel = m_RibbonMergeContainer, Text = m_RibbonMergeContainer.Text };
                    tabItem.FixTabItemAssignment();
                    m_RibbonTabList.Add(tabItem);
                }
                return m_RibbonTabList;
            }
        }

        /// <summary>
        /// Lets the host add or inspect the context menu entries; it holds the two bar items wired
        /// up in the constructor.
        /// </summary>
        public BarItems ContextMenuItems => popupMenu.ParentBarItem.Items;

        /// <summary>
        /// The getter reads the split button's current color, while the setter only syncs the "no
        /// outline" check with emptiness and stores the backup value; it leaves the picker's own
        /// color as it is.
        /// </summary>
        private Color ShapeOutlineColor
        {
            get => m_SplitShapeOutline.Color;
            set
            {
                if (value.IsEmpty) m_NoShapeOutline.Checked = true;
                else m_NoShapeOutline.Checked = false;
                m_BackupShapeOutlineColor = value;
            }
        }

        /// <summary>
        /// Reads the first checked style item's tagged LineStyle, falling back to Single when
        /// nothing is checked. The setter checks exactly the item whose tag equals the value; since
        /// None has no item, setting None unchecks all of them but still stores None as the backup.
        /// </summary>
        private LineStyle ShapeOutlineStyle
        {
            get
            {
                foreach(ToolStripMenuItem item in m_DropDownShapeOutlineStyle.DropDownItems)
                {
                    if (item.Checked) return (LineStyle)item.Tag;
                }
                return LineStyle.Single;
            }
            set
            {
                foreach (ToolStripMenuItem item in m_DropDownShapeOutlineStyle.DropDownItems)
                {
                    if ((LineStyle)item.Tag == value) item.Checked = true;
                    else item.Checked = false;
                }
                m_BackupOutlineStyle = value;
            }
        }

        /// <summary>
        /// Weight items carry their value as a string tag ("0" to "3") that is parsed on each
        /// access. The getter returns 0 when no item is checked. The setter compares exactly, so a
        /// weight such as 1.5 leaves every item unchecked while still being kept as the backup.
        /// </summary>
        private double ShapeOutlineWeight
        {
            get
            {
                foreach(ToolStripMenuItem item in m_DropDownShapeOutlineWeight.DropDownItems)
                {
                    if (item.Checked) return Convert.ToDouble(item.Tag, CultureInfo.CurrentCulture);
                }
                return 0;
            }
            set
            {
                foreach (ToolStripMenuItem item in m_DropDownShapeOutlineWeight.DropDownItems)
                {
                    var weight = Convert.ToDouble(item.Tag, CultureInfo.CurrentCulture);
                    if (weight == value) item.Checked = true;
                    else item.Checked = false;
                }
                m_BackupOutlineWeight = value;
            }
        }

        /// <summary>
        /// Same pattern as ShapeOutlineColor: toggles the "no fill" check and records the backup
        /// without changing the picker color.
        /// </summary>
        private Color ShapeFillColor
        {
            get => m_SplitShapeFill.Color;
            set
            {
                if (value.IsEmpty) m_NoShapeFill.Checked = true;
                else m_NoShapeFill.Checked = false;
                m_BackupShapeFillColor = value;
            }
        }

        /// <summary>
        /// Can be called again with another sheet target; the previous one is unsubscribed first.
        /// Both pickers share one palette, and the fill picker's automatic color is set to white.
        /// </summary>
        public void Initialize(IChangeCommandTarget sheetCommandTarget, ISheetDialogs sheetDialogs, Color[] defaultColorPalette)
        {
            if (m_SheetCommandTarget != null)
            {
                m_SheetCommandTarget.StatusChanged -= OnSheetCommandTargetStatusChanged;
            }
            m_SheetCommandTarget = sheetCommandTarget;
            m_SheetCommandTarget.StatusChanged += OnSheetCommandTargetStatusChanged;
            m_SheetDialogs = sheetDialogs;

            m_SplitShapeFill.InitializeColorPalette(defaultColorPalette);
            m_SplitShapeOutline.InitializeColorPalette(defaultColorPalette);
            
            m_SplitShapeFill.ColorPicker.AutomaticColor = Color.White;
        }

        /// <summary>
        /// Copies each control's accelerator string from the local superAccelerator into the
        /// accelerator of the active category, and gives the tab itself "TF". Returns without
        /// registering anything when the environment, its frame controls, its active category or
        /// the accelerator is missing.
        /// </summary>
        private void InitAcceleratorKeys()
        {
            if (m_Environment == null || m_Environment.FrameControls == null || m_Environment.ActiveCategory == null)
            {
                return;
            }
            var accelerator = m_Environment.FrameControls.GetKeyAccelerator(m_Environment.ActiveCategory.ObjectTypeID);
            if (accelerator == null)
            {
                return;
            }
            accelerator.SetAccelerator(RibbonTabItems[0], "TF");
            accelerator.SetAccelerator(m_FormatStyleGallery, superAccelerator.GetAccelerator(m_FormatStyleGallery));
            accelerator.SetAccelerator(m_SplitShapeFill, superAccelerator.GetAccelerator(m_SplitShapeFill)); 
            accelerator.SetAccelerator(m_SplitShapeOutline, superAccelerator.GetAccelerator(m_SplitShapeOutline));
            accelerator.SetAccelerator(m_BringToFront, superAccelerator.GetAccelerator(m_BringToFront));
            accelerator.SetAccelerator(m_SendToBack, superAccelerator.GetAccelerator(m_SendToBack));
            accelerator.SetAccelerator(toolStripButtonAlignLeft, superAccelerator.GetAccelerator(toolStripButtonAlignLeft));
            accelerator.SetAccelerator(toolStripButtonAlignCenter, superAccelerator.GetAccelerator(toolStripButtonAlignCenter));
            accelerator.SetAccelerator(toolStripButtonAlignRight, superAccelerator.GetAccelerator(toolStripButtonAlignRight));
            accelerator.SetAccelerator(toolStripButtonAlignTop, superAccelerator.GetAccelerator(toolStripButtonAlignTop));
            accelerator.SetAccelerator(toolStripButtonAlignMiddle, superAccelerator.GetAccelerator(toolStripButtonAlignMiddle));
            accelerator.SetAccelerator(toolStripButtonAlignBottom, superAccelerator.GetAccelerator(toolStripButtonAlignBottom));
            accelerator.SetAccelerator(toolStripButtonMakeSameHeight, superAccelerator.GetAccelerator(toolStripButtonMakeSameHeight));
            accelerator.SetAccelerator(toolStripButtonMakeSameWidth, superAccelerator.GetAccelerator(toolStripButtonMakeSameWidth));
            accelerator.SetAccelerator(toolStripButtonMakeSameSize, superAccelerator.GetAccelerator(toolStripButtonMakeSameSize));
        }

        /// <summary>
        /// Fills the style submenu with one checkable item per LineStyle value except None, using
        /// the enum name as text and the value as tag; clearing first keeps a second call from
        /// adding duplicates.
        /// </summary>
        private void InitializeOutlineFormatMenu()
        {
            m_DropDownShapeOutlineStyle.DropDownItems.Clear();
            foreach (LineStyle selection in Enum.GetValues(typeof(LineStyle)))
            {
                if (selection == LineStyle.None) continue;
                var item = new ToolStripMenuItem(Enum.GetName(typeof(LineStyle), selection), null, OnShapeOutlineButtonClick);
                item.Tag = selection;
                item.CheckOnClick = true;
                m_DropDownShapeOutlineStyle.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Lays out the gallery three items per row, with the row count from integer division, so 9
        /// items give 3 rows and any remainder is dropped from the count. Each gallery item keeps
        /// its FormatStyleGalleryItem in Tag so OnGalleryItemClicked can read back its line and
        /// fill format.
        /// </summary>
        private void InitializeFormatStyleGallery(IList<FormatStyleGalleryItem> items)
        {
            m_FormatStyleGallery.Items.Clear();
            const int columns = 3;
            var rows = items.Count/columns;
            m_FormatStyleGallery.Dimensions = new Size(columns, rows);

            foreach (var item in items)
            {
                var galleryItem = new ToolStripGalleryItem();
                galleryItem.Tag = item;
                galleryItem.Image = item.Image;
                m_FormatStyleGallery.Items.Add(galleryItem);
            }
        }

        /// <summary>
        /// Selects the first selected graphical object through the sheet target, snapshots its
        /// format, shows the dialog, and on confirmation snapshots the format again to build one
        /// change command from the old to the new snapshot. Returns null when no object id is
        /// reported, when selection is refused, or when the dialog returns false; the caller runs
        /// the returned command itself.
        /// </summary>
        private IChangeCommand ShowObjectFormatDialog(FormatObjectDialogPages pages, FormatObjectDialogPages selectPage)
        {
            IChangeCommand command = null;
            var objId1 = m_SheetCommandTarget.QueryStatus("SheetFirstSelectedGraphicalObjectId") as string;
            if (string.IsNullOrEmpty(objId1)) return null;
            var selectObjectCommand = CreateSelectObjectCommand(objId1);
            var mayExecute = m_SheetCommandTarget.MayExecute(selectObjectCommand);
            if (mayExecute == MayExecuteResult.OK)
            {
                m_SheetCommandTarget.Execute(selectObjectCommand);
                var oldFormat = m_GraphicalCommandTarget.QueryStatus("CurrentObjectFormat", null) as SpreadsheetControl.SavedGraphicalObjectFormats;
                if (m_SheetDialogs.ShowObjectFormatDialog(pages, selectPage))
                {
                    var newFormat = m_GraphicalCommandTarget.QueryStatus("CurrentObjectFormat", null) as SpreadsheetControl.SavedGraphicalObjectFormats;
                    command = CreateChangeObjectFormatCommand(newFormat, oldFormat);
                }
            }
            return command;
        }

        /// <summary>
        /// Full refresh of all four ribbon groups; called on a new graphical target and for any
        /// status id the graphical handler does not treat narrowly.
        /// </summary>
        private void UpdateRibbonControls()
        {
            UpdateArrangeControls();
            UpdateShapeFillControls();
            UpdateShapeOutlineControls();
            UpdateGalleryItems();
        }

        /// <summary>
        /// With no graphical target the whole group is disabled. Otherwise each button is enabled
        /// by its own MayExecute probe: front/back ask the graphical target, while alignment and
        /// sizing ask the sheet target, with the three horizontal and three vertical buttons
        /// sharing one probe each. The group is re-enabled at the end because an earlier call may
        /// have disabled it.
        /// </summary>
        private void UpdateArrangeControls()
        {
            if (m_GraphicalCommandTarget == null)
            {
                m_ArrangeGroup.Enabled = false;
                return;
            }
            if (m_GraphicalCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("BringToFront")) != MayExecuteResult.OK)
            {
                m_BringToFront.Enabled = false;
            }
            else
            {
                m_BringToFront.Enabled = true;
            }
            if (m_GraphicalCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SendToBack")) != MayExecuteResult.OK)
            {
                m_SendToBack.Enabled = false;
            }
            else
            {
                m_SendToBack.Enabled = true;
            }
            if (m_SheetCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetHorizontalAlignmentOfGraphicalObjects")) != MayExecuteResult.OK)
            {
                toolStripButtonAlignLeft.Enabled = false;
                toolStripButtonAlignCenter.Enabled = false;
                toolStripButtonAlignRight.Enabled = false;
            }
            else
            {
                toolStripButtonAlignLeft.Enabled = true;
                toolStripButtonAlignCenter.Enabled = true;
                toolStripButtonAlignRight.Enabled = true;
            }
            if (m_SheetCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetVerticalAlignmentOfGraphicalObjects")) != MayExecuteResult.OK)
            {
                toolStripButtonAlignTop.Enabled = false;
                toolStripButtonAlignMiddle.Enabled = false;
                toolStripButtonAlignBottom.Enabled = false;
            }
            else
            {
                toolStripButtonAlignTop.Enabled = true;
                toolStripButtonAlignMiddle.Enabled = true;
                toolStripButtonAlignBottom.Enabled = true;
            }
            if (m_SheetCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetMakeSameSizeOfGraphicalObjects")) != MayExecuteResult.OK)
            {
                toolStripButtonMakeSameSize.Enabled = false;
            }
            else
            {
                toolStripButtonMakeSameSize.Enabled = true;
            }
            if (m_SheetCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetMakeSameWidthOfGraphicalObjects")) != MayExecuteResult.OK)
            {
                toolStripButtonMakeSameWidth.Enabled = false;
            }
            else
            {
                toolStripButtonMakeSameWidth.Enabled = true;
            }
            if (m_SheetCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetMakeSameHeightOfGraphicalObjects")) != MayExecuteResult.OK)
            {
                toolStripButtonMakeSameHeight.Enabled = false;
            }
            else
            {
                toolStripButtonMakeSameHeight.Enabled = true;
            }
            m_ArrangeGroup.Enabled = true;
        }

        /// <summary>
        /// Three outcomes: no target disables the split button; a refused probe also disables the
        /// "no fill" item and the picker; otherwise the current fill color is read, stored as the
        /// backup, and "no fill" is checked when that color is empty.
        /// </summary>
        private void UpdateShapeFillControls()
        {
            if (m_GraphicalCommandTarget == null)
            {
                m_SplitShapeFill.Enabled = false;
                return;
            }
            if (m_GraphicalCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ShapeFillColor")) != MayExecuteResult.OK)
            {
                m_NoShapeFill.Enabled = false;
                m_SplitShapeFill.ColorPicker.Enabled = false;
                m_SplitShapeFill.Enabled = false;
                return;
            }
            m_NoShapeFill.Enabled = true;
            m_SplitShapeFill.ColorPicker.Enabled = true;
            // The status value is unboxed directly, so this expects CurrentFillColor to report a
            // Color.
            var color = (Color)m_GraphicalCommandTarget.QueryStatus("CurrentFillColor", null);
            ShapeFillColor = color;
            m_SplitShapeFill.Enabled = true;
            m_NoShapeFill.Checked = color.IsEmpty;
        }

        /// <summary>
        /// Rebuilds the gallery from the styles the graphical target reports, keeping only those
        /// whose format-style command would be allowed. The gallery stays disabled when there is no
        /// target or the reported value is not a list of gallery items.
        /// </summary>
        private void UpdateGalleryItems()
        {
            if (m_GraphicalCommandTarget == null)
            {
                m_FormatStyleGallery.Enabled = false;
                return;
            }
            var items = m_GraphicalCommandTarget.QueryStatus("CurrentFormatStyleGallery", null) as IList<FormatStyleGalleryItem>;
            if (items == null)
            {
                m_FormatStyleGallery.Enabled = false;
                return;
            }
            m_FormatStyleGallery.Enabled = true;
            IList<FormatStyleGalleryItem> checkedItems = new List<FormatStyleGalleryItem>();
            foreach (var item in items)
            {
                // The probe's old value is the current backup format with a solid pattern and
                // white as the second fill color, the same value OnGalleryItemClicked sends, so
                // the probe matches the real command.
                var backup = new FormatStyleCommandValue(new LineFormat(m_BackupShapeOutlineColor, m_BackupOutlineStyle, m_BackupOutlineWeight), new FillFormat(m_BackupShapeFillColor, PatternStyle.Solid, Color.White));
                var mayExecute = m_GraphicalCommandTarget.MayExecute(CreateFormatStyleCommand(new FormatStyleCommandValue(item.LineFormat, item.FillFormat), backup));
                if (mayExecute == MayExecuteResult.OK) checkedItems.Add(item);
            }
            InitializeFormatStyleGallery(checkedItems);
        }

        /// <summary>
        /// Enables and syncs the outline color, style and weight parts independently, each through
        /// its own MayExecute probe, reading the current value into the matching property (and so
        /// into its backup) only when allowed.
        /// </summary>
        private void UpdateShapeOutlineControls()
        {
            if (m_GraphicalCommandTarget == null)
            {
                m_SplitShapeOutline.Enabled = false;
                return;
            }
            if (m_GraphicalCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ShapeOutlineColor")) != MayExecuteResult.OK)
            {
                m_NoShapeOutline.Enabled = false;
                m_SplitShapeOutline.ColorPicker.Enabled = false;
            }
            else
            {
                m_NoShapeOutline.Enabled = true;
                m_SplitShapeOutline.ColorPicker.Enabled = true;
                var outlineColor = (Color)m_GraphicalCommandTarget.QueryStatus("CurrentOutlineColor", null);
                ShapeOutlineColor = outlineColor;
                m_NoShapeOutline.Checked = outlineColor.IsEmpty;
            }
            if (m_GraphicalCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ShapeOutlineStyle")) != MayExecuteResult.OK)
            {
                m_DropDownShapeOutlineStyle.Enabled = false;
            }
            else
            {
                m_DropDownShapeOutlineStyle.Enabled = true;
                ShapeOutlineStyle = (LineStyle)m_GraphicalCommandTarget.QueryStatus("CurrentShapeOutlineStyle", null);
            }
            if (m_GraphicalCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ShapeOutlineWeight")) != MayExecuteResult.OK)
            {
                m_DropDownShapeOutlineWeight.Enabled = false;
            }
            else
            {
                m_DropDownShapeOutlineWeight.Enabled = true;
                ShapeOutlineWeight = (double)m_GraphicalCommandTarget.QueryStatus("CurrentShapeOutlineWeight", null);
            }
            // Overrides the style result above: the style submenu is usable only at a weight of
            // 0.5 or less. With the tags "0" to "3", only the "0" weight item, or no checked item
            // (read as 0), enables it; weight 1 disables it and every style item below.
            m_DropDownShapeOutlineStyle.Enabled = ShapeOutlineWeight <= 0.5;
            foreach (ToolStripMenuItem item in m_DropDownShapeOutlineStyle.DropDownItems)
            {
                item.Enabled = m_DropDownShapeOutlineStyle.Enabled;
            }
            // The split button stays enabled even when all of its parts were disabled above.
            m_SplitShapeOutline.Enabled = true;
        }

        /// <summary>
        /// Only a change of graphical object selection matters here, and it only affects the
        /// arrange group; other status ids are ignored.
        /// </summary>
        private void OnSheetCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            switch (e.StatusId)
            {
                case "GraphicalObjectSelectionChanged":
                    UpdateArrangeControls();
                    break;
            }
        }

        /// <summary>
        /// Color changes refresh just their own group; any other status id triggers a full refresh,
        /// including the gallery.
        /// </summary>
        private void OnGraphicalCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            switch (e.StatusId)
            {
                case "ShapeOutlineColorChanged":
                    UpdateShapeOutlineControls();
                    break;
                case "ShapeFillColorChanged":
                    UpdateShapeFillControls();
                    break;
                default:
                    UpdateRibbonControls();
                    break;
            }
        }

        /// <summary>
        /// Shared by the ribbon buttons and the context menu bar items. A sender that matches none
        /// of them leaves the command null and nothing runs.
        /// </summary>
        private void OnClickArrangeFrontBack(object sender, EventArgs e)
        {
            IChangeCommand command = null;
            if (sender == m_BringToFront || sender == barItemBringToFront)
            {
                command = CreateBringToFrontCommand();
            }
            else if (sender == m_SendToBack || sender == barItemSendToBack)
            {
                command = CreateSendToBackCommand();
            }

            if (command != null && m_GraphicalCommandTarget.MayExecute(command) == MayExecuteResult.OK)
            {
                m_GraphicalCommandTarget.Execute(command);
            }
        }

        /// <summary>
        /// Maps the clicked button to an alignment or sizing command and sends it to the sheet
        /// target; a refused command is silently dropped and the controls are not refreshed.
        /// </summary>
        private void OnClickArrangeButton(object sender, EventArgs e)
        {
            IChangeCommand command = null;
            if (sender == toolStripButtonAlignLeft)
            {
                command = CreateHorizontalAlignmentCommand(HorizontalAlignment.Left);
            }
            else if (sender == toolStripButtonAlignCenter)
            {
                command = CreateHorizontalAlignmentCommand(HorizontalAlignment.Center);
            }
            else if (sender == toolStripButtonAlignRight)
            {
                command = CreateHorizontalAlignmentCommand(HorizontalAlignment.Right);
            }
            else if (sender == toolStripButtonAlignTop)
            {
                command = CreateVerticalAlignmentCommand(VerticalAlignment.Top);
            }
            else if (sender == toolStripButtonAlignMiddle)
            {
                command = CreateVerticalAlignmentCommand(VerticalAlignment.Center);
            }
            else if (sender == toolStripButtonAlignBottom)
            {
                command = CreateVerticalAlignmentCommand(VerticalAlignment.Bottom);
            }
            else if (sender == toolStripButtonMakeSameSize)
            {
                command = CreateMakeSameSizeCommand();
            }
            else if (sender == toolStripButtonMakeSameHeight)
            {
                command = CreateMakeSameHeightCommand();
            }
            else if (sender == toolStripButtonMakeSameWidth)
            {
                command = CreateMakeSameWidthCommand();
            }
            if (command != null)
            {
                var mayExecuteResult = m_SheetCommandTarget.MayExecute(command);
                if (mayExecuteResult == MayExecuteResult.OK)
                {
                    m_SheetCommandTarget.Execute(command);
                }
            }
        }

        /// <summary>
        /// Applies the picked color to fill or outline depending on which picker raised the event.
        /// When the command is refused the matching group is re-read from the target so the
        /// controls show the actual state; on success the "no" item is checked only for an empty
        /// color.
        /// </summary>
        private void OnColorPicked(object sender, ColorPickerUIAdv.ColorPickedEventArgs args)
        {
            if (m_GraphicalCommandTarget != null)
            {
                if (sender == m_SplitShapeFill.ColorPicker)
                {
                    var command = GetShapeFillColorCommand(args.Color);
                    var mayExecute = m_GraphicalCommandTarget.MayExecute(command);
                    if (mayExecute != MayExecuteResult.OK)
                    {
                        UpdateShapeFillControls();
                    }
                    else
                    {
                        m_GraphicalCommandTarget.Execute(command);
                        if (args.Color.IsEmpty) m_NoShapeFill.Checked = true; else m_NoShapeFill.Checked = false;
                    }
                }
                else if (sender == m_SplitShapeOutline.ColorPicker)
                {
                    var command = GetShapeOutlineColorCommand(args.Color);
                    var mayExecute = m_GraphicalCommandTarget.MayExecute(command);
                    if (mayExecute != MayExecuteResult.OK)
                    {
                        UpdateShapeOutlineControls();
                    }
                    else
                    {
                        m_GraphicalCommandTarget.Execute(command);
                        if (args.Color.IsEmpty) m_NoShapeOutline.Checked = true; else m_NoShapeOutline.Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the outline split button, "no outline", and every style and weight item. Because
        /// CheckOnClick only toggles the clicked item, siblings are unchecked by hand to keep one
        /// choice checked. The style submenu parent is also wired here, but its owner is the split
        /// button, so it matches neither branch and builds no command.
        /// </summary>
        private void OnShapeOutlineButtonClick(object sender, EventArgs e)
        {
            if (m_GraphicalCommandTarget != null)
            {
                IChangeCommand command = null;
                if (sender == m_SplitShapeOutline)
                {
                    command = GetShapeOutlineColorCommand(m_SplitShapeOutline.Color);
                }
                else if (sender == m_NoShapeOutline)
                {
                    command = GetShapeOutlineColorCommand(Color.Empty);
                }
                else
                {
                    var menuItem = sender as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        if (menuItem.OwnerItem == m_DropDownShapeOutlineStyle)
                        {
                            command = GetShapeOutlineStyleCommand((LineStyle)menuItem.Tag);
                            foreach (ToolStripMenuItem item in m_DropDownShapeOutlineStyle.DropDownItems)
                            {
                                if (item != menuItem) item.Checked = false;
                            }
                        }
                        else if (menuItem.OwnerItem == m_DropDownShapeOutlineWeight)
                        {
                            command = GetShapeOutlineWeightCommand(Convert.ToDouble(menuItem.Tag, CultureInfo.CurrentCulture));
                            foreach (ToolStripMenuItem item in m_DropDownShapeOutlineWeight.DropDownItems)
                            {
                                if (item != menuItem) item.Checked = false;
                            }
                        }
                    }
                }
                if (command != null)
                {
                    var mayExecute = m_GraphicalCommandTarget.MayExecute(command);
                    if (mayExecute != MayExecuteResult.OK)
                    {
                        UpdateShapeOutlineControls();
                    }
                    else
                    {
                        m_GraphicalCommandTarget.Execute(command);
                    }
                }
            }
        }

        /// <summary>
        /// The split button reapplies its shown color, "no fill" sends Color.Empty, and "more
        /// options" goes through the format dialog, which returns null when canceled so nothing
        /// runs. A refused command re-reads the fill group.
        /// </summary>
        private void OnShapeFillButtonClick(object sender, EventArgs e)
        {
            if (m_GraphicalCommandTarget != null)
            {
                IChangeCommand command = null;
                if (sender == m_SplitShapeFill)
                {
                    command = GetShapeFillColorCommand(m_SplitShapeFill.Color);
                }
                else if (sender == m_NoShapeFill)
                {
                    command = GetShapeFillColorCommand(Color.Empty);
                }
                else if (sender == m_MoreFillOptions)
                {
                    command = ShowObjectFormatDialog(FormatObjectDialogPages.Fill, FormatObjectDialogPages.Fill);
                }
                if (command != null)
                {
                    var mayExecute = m_GraphicalCommandTarget.MayExecute(command);
                    if (mayExecute != MayExecuteResult.OK)
                    {
                        UpdateShapeFillControls();
                    }
                    else
                    {
                        m_GraphicalCommandTarget.Execute(command);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the clicked style with the current backup format as its old value; items without a
        /// FormatStyleGalleryItem tag, or clicks with no graphical target, do nothing.
        /// </summary>
        private void OnGalleryItemClicked(object sender, ToolStripGalleryItemEventArgs args)
        {
            var item = args.GalleryItem.Tag as FormatStyleGalleryItem;
            if (item != null && m_GraphicalCommandTarget != null)
            {
                var backup = new FormatStyleCommandValue(new LineFormat(m_BackupShapeOutlineColor, m_BackupOutlineStyle, m_BackupOutlineWeight), new FillFormat(m_BackupShapeFillColor, PatternStyle.Solid, Color.White));
                var command = CreateFormatStyleCommand(new FormatStyleCommandValue(item.LineFormat, item.FillFormat), backup);
                var mayExecute = m_GraphicalCommandTarget.MayExecute(command);
                if (mayExecute == MayExecuteResult.OK)
                {
                    m_GraphicalCommandTarget.Execute(command);
                }
            }
        }

        /// <summary>
        /// Only the styles group's launcher opens the format dialog, on its fill page; a command is
        /// run only if the dialog was confirmed.
        /// </summary>
        private void OnLauncherClicked(object sender, EventArgs e)
        {
            IChangeCommand command = null;
            if (sender == m_StylesGroup)
            {
                command = ShowObjectFormatDialog(FormatObjectDialogPages.Fill, FormatObjectDialogPages.Fill);
            }
            if (command != null)
            {
                var mayExecute = m_GraphicalCommandTarget.MayExecute(command);
                if (mayExecute != MayExecuteResult.OK)
                {
                    UpdateShapeOutlineControls();
                }
                else
                {
                    m_GraphicalCommandTarget.Execute(command);
                }
            }
        }

        /// <summary>
        /// The second id and text name the opposite action, paired with this one in the command.
        /// </summary>
        private IChangeCommand CreateBringToFrontCommand()
        {
            return new SimpleChangeCommand("BringToFront", "SendToBack", m_BringToFront.Text, m_SendToBack.Text);
        }

        private IChangeCommand CreateSendToBackCommand()
        {
            return new SimpleChangeCommand("SendToBack", "BringToFront", m_SendToBack.Text, m_BringToFront.Text);
        }

        /// <summary>
        /// Alignment commands use the enum name as both texts and pass null as the second value.
        /// </summary>
        private static IChangeCommand CreateVerticalAlignmentCommand(VerticalAlignment alignment)
        {
            return new ChangeCommand<VerticalAlignment, IList<Point>>("SheetVerticalAlignmentOfGraphicalObjects", "SheetVerticalAlignmentOfGraphicalObjects", alignment.ToString(), alignment.ToString(), alignment, null);
        }

        private static IChangeCommand CreateHorizontalAlignmentCommand(HorizontalAlignment alignment)
        {
            return new ChangeCommand<HorizontalAlignment, IList<Point>>("SheetHorizontalAlignmentOfGraphicalObjects", "SheetHorizontalAlignmentOfGraphicalObjects", alignment.ToString(), alignment.ToString(), alignment, null);
        }

        /// <summary>
        /// The three sizing commands repeat their own id and button text in both slots.
        /// </summary>
        private IChangeCommand CreateMakeSameSizeCommand()
        {
            return new SimpleChangeCommand("SheetMakeSameSizeOfGraphicalObjects", "SheetMakeSameSizeOfGraphicalObjects", toolStripButtonMakeSameSize.Text, toolStripButtonMakeSameSize.Text);
        }

        private IChangeCommand CreateMakeSameWidthCommand()
        {
            return new SimpleChangeCommand("SheetMakeSameWidthOfGraphicalObjects", "SheetMakeSameWidthOfGraphicalObjects", toolStripButtonMakeSameWidth.Text, toolStripButtonMakeSameWidth.Text);
        }

        private IChangeCommand CreateMakeSameHeightCommand()
        {
            return new SimpleChangeCommand("SheetMakeSameHeightOfGraphicalObjects", "SheetMakeSameHeightOfGraphicalObjects", toolStripButtonMakeSameHeight.Text, toolStripButtonMakeSameHeight.Text);
        }

        /// <summary>
        /// The four property commands pair the requested value with the matching backup field as
        /// their old value, so they depend on the Update methods having run first.
        /// </summary>
        private IChangeCommand GetShapeOutlineColorCommand(Color color)
        {
            return new ChangeCommand<Color>("ShapeOutlineColor", "ShapeOutlineColor", m_SplitShapeOutline.Text, m_SplitShapeOutline.Text, color, m_BackupShapeOutlineColor);
        }

        private IChangeCommand GetShapeOutlineStyleCommand(LineStyle style)
        {
            return new ChangeCommand<LineStyle>("ShapeOutlineStyle", "ShapeOutlineStyle", m_DropDownShapeOutlineStyle.Text, m_DropDownShapeOutlineStyle.Text, style, m_BackupOutlineStyle);
        }

        private IChangeCommand GetShapeOutlineWeightCommand(double weight)
        {
            return new ChangeCommand<double>("ShapeOutlineWeight", "ShapeOutlineWeight", m_DropDownShapeOutlineWeight.Text, m_DropDownShapeOutlineWeight.Text, weight, m_BackupOutlineWeight);
        }

        private IChangeCommand GetShapeFillColorCommand(Color color)
        {
            return new ChangeCommand<Color>("ShapeFillColor", "ShapeFillColor", m_SplitShapeFill.Text, m_SplitShapeFill.Text, color, m_BackupShapeFillColor);
        }

        /// <summary>
        /// Used both to apply a gallery style and, in UpdateGalleryItems, to probe whether a style
        /// may be applied.
        /// </summary>
        private static IChangeCommand CreateFormatStyleCommand(FormatStyleCommandValue newStyle, FormatStyleCommandValue oldStyle)
        {
            return new ChangeCommand<FormatStyleCommandValue>("FormatStyle", "FormatStyle", Resources.ChangeFormatStyleCommandName, Resources.ChangeFormatStyleCommandName, newStyle, oldStyle);
        }

        private static IChangeCommand CreateChangeObjectFormatCommand(SpreadsheetControl.SavedGraphicalObjectFormats newFormat, SpreadsheetControl.SavedGraphicalObjectFormats oldFormat)
        {
            return new ChangeCommand<SpreadsheetControl.SavedGraphicalObjectFormats>("ChangeObjectFormat", "ChangeObjectFormat", Resources.ChangeGraphicalObjectFormat, Resources.ChangeGraphicalObjectFormat, newFormat, oldFormat);
        }

        /// <summary>
        /// The object id is passed as both the new and the old value.
        /// </summary>
        private static IChangeCommand CreateSelectObjectCommand(string objId)
        {
            return new ChangeCommand<string>("SheetSelectGraphicalObject", "SheetSelectGraphicalObject", Resources.SelectGraphicalObject, Resources.SelectGraphicalObject, objId, objId);
        }

        /// <summary>
        /// Only the designer container is disposed here; event subscriptions on the command targets
        /// are not removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and wires all ribbon and context menu controls, applying localized text and
        /// layout from the resource manager. Most accelerator strings are set here on the local
        /// superAccelerator and copied out later by InitAcceleratorKeys.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(GraphicalObjectTab));
            m_RibbonMergeContainer = new RibbonPanelMergeContainer();
            m_StylesGroup = new ToolStripEx();
            m_FormatStyleGallery = new ToolStripGallery();
            m_StylesPanel = new ToolStripPanelItem();
            m_SplitShapeFill = new ToolStripSplitButtonColorPicker();
            m_NoShapeFill = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            m_MoreFillOptions = new ToolStripMenuItem();
            m_SplitShapeOutline = new ToolStripSplitButtonColorPicker();
            m_NoShapeOutline = new ToolStripMenuItem();
            m_DropDownShapeOutlineWeight = new ToolStripMenuItem();
            m_ShapeOutlineWeightHalfPoint = new ToolStripMenuItem();
            m_ShapeOutlineWeightOnePoint = new ToolStripMenuItem();
            m_ShapeOutlineWeightTwoPoints = new ToolStripMenuItem();
            m_ShapeOutlineWeightThreePoints = new ToolStripMenuItem();
            m_DropDownShapeOutlineStyle = new ToolStripMenuItem();
            m_ArrangeGroup = new ToolStripEx();
            m_BringToFront = new ToolStripButton();
            m_SendToBack = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripPanelItemHorizontalAlign = new ToolStripPanelItem();
            toolStripButtonAlignLeft = new ToolStripButton();
            toolStripButtonAlignCenter = new ToolStripButton();
            toolStripButtonAlignRight = new ToolStripButton();
            toolStripPanelItemVerticalAlign = new ToolStripPanelItem();
            toolStripButtonAlignTop = new ToolStripButton();
            toolStripButtonAlignMiddle = new ToolStripButton();
            toolStripButtonAlignBottom = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripPanelItemSizing = new ToolStripPanelItem();
            toolStripButtonMakeSameWidth = new ToolStripButton();
            toolStripButtonMakeSameHeight = new ToolStripButton();
            toolStripButtonMakeSameSize = new ToolStripButton();
            testToolStripButton = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            popupMenu = new PopupMenu(components);
            parentBarItem = new ParentBarItem();
            barItemBringToFront = new BarItem();
            barItemSendToBack = new BarItem();
            superAccelerator = new SuperAccelerator((Control)null);
            m_RibbonMergeContainer.SuspendLayout();
            m_StylesGroup.SuspendLayout();
            m_ArrangeGroup.SuspendLayout();
            SuspendLayout();
            // 
            // m_RibbonMergeContainer
            // 
            m_RibbonMergeContainer.Controls.Add(m_StylesGroup);
            m_RibbonMergeContainer.Controls.Add(m_ArrangeGroup);
            resources.ApplyResources(m_RibbonMergeContainer, "m_RibbonMergeContainer");
            m_RibbonMergeContainer.Name = "m_RibbonMergeContainer";
            m_RibbonMergeContainer.OfficeColorScheme = ToolStripEx.ColorScheme.Silver;
            m_RibbonMergeContainer.ScrollPosition = 0;
            // 
            // m_StylesGroup
            // 
            m_StylesGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_StylesGroup, null);
            resources.ApplyResources(m_StylesGroup, "m_StylesGroup");
            m_StylesGroup.ForeColor = Color.MidnightBlue;
            m_StylesGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_StylesGroup.Image = Resources.ShapeOutline_16x16;
            m_StylesGroup.Items.AddRange(new ToolStripItem[] { m_FormatStyleGallery, m_StylesPanel });
            m_StylesGroup.Name = "m_StylesGroup";
            m_StylesGroup.ShowItemToolTips = false;
            m_StylesGroup.LauncherClick += OnLauncherClicked;
            // 
            // m_FormatStyleGallery
            // 
            superAccelerator.SetAccelerator(m_FormatStyleGallery, "GS");
            m_FormatStyleGallery.CaptionText = "";
            m_FormatStyleGallery.CheckOnClick = true;
            m_FormatStyleGallery.Dimensions = new Size(3, 0);
            m_FormatStyleGallery.ItemBackColor = Color.Empty;
            m_FormatStyleGallery.ItemImageSize = new Size(48, 48);
            m_FormatStyleGallery.ItemSize = new Size(68, 68);
            m_FormatStyleGallery.Name = "m_FormatStyleGallery";
            m_FormatStyleGallery.ScrollerType = ToolStripGalleryScrollerType.Compact;
            m_FormatStyleGallery.ShowToolTip = true;
            resources.ApplyResources(m_FormatStyleGallery, "m_FormatStyleGallery");
            m_FormatStyleGallery.GalleryItemClicked += OnGalleryItemClicked;
            // 
            // m_StylesPanel
            // 
            m_StylesPanel.CausesValidation = false;
            m_StylesPanel.ForeColor = Color.MidnightBlue;
            m_StylesPanel.Items.AddRange(new ToolStripItem[] { m_SplitShapeFill, m_SplitShapeOutline });
            m_StylesPanel.Name = "m_StylesPanel";
            m_StylesPanel.ShowItemToolTips = true;
            resources.ApplyResources(m_StylesPanel, "m_StylesPanel");
            m_StylesPanel.Transparent = true;
            // 
            // m_SplitShapeFill
            // 
            superAccelerator.SetAccelerator(m_SplitShapeFill, "SF");
            m_SplitShapeFill.DropDownItems.AddRange(new ToolStripItem[] { m_NoShapeFill, toolStripMenuItem2, m_MoreFillOptions });
            m_SplitShapeFill.Image = Resources.Backcolor_16x16;
            resources.ApplyResources(m_SplitShapeFill, "m_SplitShapeFill");
            m_SplitShapeFill.Name = "m_SplitShapeFill";
            m_SplitShapeFill.ButtonClick += OnShapeFillButtonClick;
            // 
            // m_NoShapeFill
            // 
            superAccelerator.SetAccelerator(m_NoShapeFill, "NS");
            m_NoShapeFill.CheckOnClick = true;
            m_NoShapeFill.Image = Resources.NoFill_16x16;
            m_NoShapeFill.Name = "m_NoShapeFill";
            resources.ApplyResources(m_NoShapeFill, "m_NoShapeFill");
            m_NoShapeFill.Click += OnShapeFillButtonClick;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // m_MoreFillOptions
            // 
            superAccelerator.SetAccelerator(m_MoreFillOptions, "M");
            m_MoreFillOptions.Name = "m_MoreFillOptions";
            resources.ApplyResources(m_MoreFillOptions, "m_MoreFillOptions");
            m_MoreFillOptions.Click += OnShapeFillButtonClick;
            // 
            // m_SplitShapeOutline
            // 
            superAccelerator.SetAccelerator(m_SplitShapeOutline, "OS");
            m_SplitShapeOutline.DropDownItems.AddRange(new ToolStripItem[] { m_NoShapeOutline, m_DropDownShapeOutlineWeight, m_DropDownShapeOutlineStyle });
            m_SplitShapeOutline.Image = Resources.ShapeOutline_16x16;
            resources.ApplyResources(m_SplitShapeOutline, "m_SplitShapeOutline");
            m_SplitShapeOutline.Name = "m_SplitShapeOutline";
            m_SplitShapeOutline.ButtonClick += OnShapeOutlineButtonClick;
            // 
            // m_NoShapeOutline
            // 
            superAccelerator.SetAccelerator(m_NoShapeOutline, "ON");
            m_NoShapeOutline.CheckOnClick = true;
            m_NoShapeOutline.Image = Resources.NoFill_16x16;
            m_NoShapeOutline.Name = "m_NoShapeOutline";
            resources.ApplyResources(m_NoShapeOutline, "m_NoShapeOutline");
            m_NoShapeOutline.Click += OnShapeOutlineButtonClick;
            // 
            // m_DropDownShapeOutlineWeight
            // 
            superAccelerator.SetAccelerator(m_DropDownShapeOutlineWeight, "OW");
            m_DropDownShapeOutlineWeight.DropDownItems.AddRange(new ToolStripItem[] { m_ShapeOutlineWeightHalfPoint, m_ShapeOutlineWeightOnePoint, m_ShapeOutlineWeightTwoPoints, m_ShapeOutlineWeightThreePoints });
            m_DropDownShapeOutlineWeight.Image = Resources.LineWeight_16x16;
            m_DropDownShapeOutlineWeight.Name = "m_DropDownShapeOutlineWeight";
            resources.ApplyResources(m_DropDownShapeOutlineWeight, "m_DropDownShapeOutlineWeight");
            // 
            // m_ShapeOutlineWeightHalfPoint
            // 
            m_ShapeOutlineWeightHalfPoint.CheckOnClick = true;
            m_ShapeOutlineWeightHalfPoint.Name = "m_ShapeOutlineWeightHalfPoint";
            resources.ApplyResources(m_ShapeOutlineWeightHalfPoint, "m_ShapeOutlineWeightHalfPoint");
            m_ShapeOutlineWeightHalfPoint.Tag = "0";
            m_ShapeOutlineWeightHalfPoint.Click += OnShapeOutlineButtonClick;
            // 
            // m_ShapeOutlineWeightOnePoint
            // 
            m_ShapeOutlineWeightOnePoint.CheckOnClick = true;
            m_ShapeOutlineWeightOnePoint.Name = "m_ShapeOutlineWeightOnePoint";
            resources.ApplyResources(m_ShapeOutlineWeightOnePoint, "m_ShapeOutlineWeightOnePoint");
            m_ShapeOutlineWeightOnePoint.Tag = "1";
            m_ShapeOutlineWeightOnePoint.Click += OnShapeOutlineButtonClick;
            // 
            // m_ShapeOutlineWeightTwoPoints
            // 
            m_ShapeOutlineWeightTwoPoints.CheckOnClick = true;
            m_ShapeOutlineWeightTwoPoints.Name = "m_ShapeOutlineWeightTwoPoints";
            resources.ApplyResources(m_ShapeOutlineWeightTwoPoints, "m_ShapeOutlineWeightTwoPoints");
            m_ShapeOutlineWeightTwoPoints.Tag = "2";
            m_ShapeOutlineWeightTwoPoints.Click += OnShapeOutlineButtonClick;
            // 
            // m_ShapeOutlineWeightThreePoints
            // 
            m_ShapeOutlineWeightThreePoints.CheckOnClick = true;
            m_ShapeOutlineWeightThreePoints.Name = "m_ShapeOutlineWeightThreePoints";
            resources.ApplyResources(m_ShapeOutlineWeightThreePoints, "m_ShapeOutlineWeightThreePoints");
            m_ShapeOutlineWeightThreePoints.Tag = "3";
            m_ShapeOutlineWeightThreePoints.Click += OnShapeOutlineButtonClick;
            // 
            // m_DropDownShapeOutlineStyle
            // 
            superAccelerator.SetAccelerator(m_DropDownShapeOutlineStyle, "OT");
            m_DropDownShapeOutlineStyle.Image = Resources.LineStyle_16x16;
            m_DropDownShapeOutlineStyle.Name = "m_DropDownShapeOutlineStyle";
            resources.ApplyResources(m_DropDownShapeOutlineStyle, "m_DropDownShapeOutlineStyle");
            m_DropDownShapeOutlineStyle.Click += OnShapeOutlineButtonClick;
            // 
            // m_ArrangeGroup
            // 
            m_ArrangeGroup.CaptionAlignment = CaptionAlignment.Far;
            superAccelerator.SetCollapsedDropDownAccelerator(m_ArrangeGroup, null);
            resources.ApplyResources(m_ArrangeGroup, "m_ArrangeGroup");
            m_ArrangeGroup.ForeColor = Color.MidnightBlue;
            m_ArrangeGroup.GripStyle = ToolStripGripStyle.Hidden;
            m_ArrangeGroup.Image = Resources.Align_32x32;
            m_ArrangeGroup.Items.AddRange(new ToolStripItem[] { m_BringToFront, m_SendToBack, toolStripSeparator2, toolStripPanelItemHorizontalAlign, toolStripPanelItemVerticalAlign, toolStripSeparator3, toolStripPanelItemSizing });
            m_ArrangeGroup.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            m_ArrangeGroup.Name = "m_ArrangeGroup";
            m_ArrangeGroup.ShowItemToolTips = true;
            m_ArrangeGroup.ShowLauncher = false;
            // 
            // m_BringToFront
            // 
            superAccelerator.SetAccelerator(m_BringToFront, "BF");
            m_BringToFront.Image = Resources.BringToFront_32x32;
            resources.ApplyResources(m_BringToFront, "m_BringToFront");
            m_BringToFront.Name = "m_BringToFront";
            m_BringToFront.Click += OnClickArrangeFrontBack;
            // 
            // m_SendToBack
            // 
            superAccelerator.SetAccelerator(m_SendToBack, "BK");
            m_SendToBack.Image = Resources.SendToBack_32x32;
            resources.ApplyResources(m_SendToBack, "m_SendToBack");
            m_SendToBack.Name = "m_SendToBack";
            m_SendToBack.Click += OnClickArrangeFrontBack;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripPanelItemHorizontalAlign
            // 
            toolStripPanelItemHorizontalAlign.CausesValidation = false;
            toolStripPanelItemHorizontalAlign.ForeColor = Color.MidnightBlue;
            toolStripPanelItemHorizontalAlign.GroupedButtons = true;
            toolStripPanelItemHorizontalAlign.Items.AddRange(new ToolStripItem[] { toolStripButtonAlignLeft, toolStripButtonAlignCenter, toolStripButtonAlignRight });
            toolStripPanelItemHorizontalAlign.Name = "toolStripPanelItemHorizontalAlign";
            toolStripPanelItemHorizontalAlign.ShowItemToolTips = true;
            resources.ApplyResources(toolStripPanelItemHorizontalAlign, "toolStripPanelItemHorizontalAlign");
            toolStripPanelItemHorizontalAlign.Transparent = true;
            // 
            // toolStripButtonAlignLeft
            // 
            superAccelerator.SetAccelerator(toolStripButtonAlignLeft, "AL");
            toolStripButtonAlignLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonAlignLeft.Image = Resources.ArrangeLeft_16x16;
            resources.ApplyResources(toolStripButtonAlignLeft, "toolStripButtonAlignLeft");
            toolStripButtonAlignLeft.Name = "toolStripButtonAlignLeft";
            toolStripButtonAlignLeft.Click += OnClickArrangeButton;
            // 
            // toolStripButtonAlignCenter
            // 
            superAccelerator.SetAccelerator(toolStripButtonAlignCenter, "AC");
            toolStripButtonAlignCenter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonAlignCenter.Image = Resources.ArrangeCenter_16x16;
            resources.ApplyResources(toolStripButtonAlignCenter, "toolStripButtonAlignCenter");
            toolStripButtonAlignCenter.Name = "toolStripButtonAlignCenter";
            toolStripButtonAlignCenter.Click += OnClickArrangeButton;
            // 
            // toolStripButtonAlignRight
            // 
            superAccelerator.SetAccelerator(toolStripButtonAlignRight, "AR");
            toolStripButtonAlignRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonAlignRight.Image = Resources.ArrangeRight_16x16;
            resources.ApplyResources(toolStripButtonAlignRight, "toolStripButtonAlignRight");
            toolStripButtonAlignRight.Name = "toolStripButtonAlignRight";
            toolStripButtonAlignRight.Click += OnClickArrangeButton;
            // 
            // toolStripPanelItemVerticalAlign
            // 
            toolStripPanelItemVerticalAlign.CausesValidation = false;
            toolStripPanelItemVerticalAlign.ForeColor = Color.MidnightBlue;
            toolStripPanelItemVerticalAlign.GroupedButtons = true;
            toolStripPanelItemVerticalAlign.Items.AddRange(new ToolStripItem[] { toolStripButtonAlignTop, toolStripButtonAlignMiddle, toolStripButtonAlignBottom });
            toolStripPanelItemVerticalAlign.Name = "toolStripPanelItemVerticalAlign";
            toolStripPanelItemVerticalAlign.ShowItemToolTips = true;
            resources.ApplyResources(toolStripPanelItemVerticalAlign, "toolStripPanelItemVerticalAlign");
            toolStripPanelItemVerticalAlign.Transparent = true;
            // 
            // toolStripButtonAlignTop
            // 
            superAccelerator.SetAccelerator(toolStripButtonAlignTop, "AT");
            toolStripButtonAlignTop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonAlignTop.Image = Resources.ArrangeTop_16x16;
            resources.ApplyResources(toolStripButtonAlignTop, "toolStripButtonAlignTop");
            toolStripButtonAlignTop.Name = "toolStripButtonAlignTop";
            toolStripButtonAlignTop.Click += OnClickArrangeButton;
            // 
            // toolStripButtonAlignMiddle
            // 
            superAccelerator.SetAccelerator(toolStripButtonAlignMiddle, "AM");
            toolStripButtonAlignMiddle.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonAlignMiddle.Image = Resources.ArrangeMiddle_16x16;
            resources.ApplyResources(toolStripButtonAlignMiddle, "toolStripButtonAlignMiddle");
            toolStripButtonAlignMiddle.Name = "toolStripButtonAlignMiddle";
            toolStripButtonAlignMiddle.Click += OnClickArrangeButton;
            // 
            // toolStripButtonAlignBottom
            // 
            superAccelerator.SetAccelerator(toolStripButtonAlignBottom, "AB");
            toolStripButtonAlignBottom.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonAlignBottom.Image = Resources.ArrangeBottom_16x16;
            resources.ApplyResources(toolStripButtonAlignBottom, "toolStripButtonAlignBottom");
            toolStripButtonAlignBottom.Name = "toolStripButtonAlignBottom";
            toolStripButtonAlignBottom.Click += OnClickArrangeButton;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripPanelItemSizing
            // 
            toolStripPanelItemSizing.CausesValidation = false;
            toolStripPanelItemSizing.ForeColor = Color.MidnightBlue;
            toolStripPanelItemSizing.GroupedButtons = true;
            toolStripPanelItemSizing.Items.AddRange(new ToolStripItem[] { toolStripButtonMakeSameWidth, toolStripButtonMakeSameHeight, toolStripButtonMakeSameSize });
            toolStripPanelItemSizing.Name = "toolStripPanelItemSizing";
            toolStripPanelItemSizing.ShowItemToolTips = true;
            resources.ApplyResources(toolStripPanelItemSizing, "toolStripPanelItemSizing");
            toolStripPanelItemSizing.Transparent = true;
            // 
            // toolStripButtonMakeSameWidth
            // 
            superAccelerator.SetAccelerator(toolStripButtonMakeSameWidth, "AW");
            toolStripButtonMakeSameWidth.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonMakeSameWidth.Image = Resources.SameWidth_16x16;
            resources.ApplyResources(toolStripButtonMakeSameWidth, "toolStripButtonMakeSameWidth");
            toolStripButtonMakeSameWidth.Name = "toolStripButtonMakeSameWidth";
            toolStripButtonMakeSameWidth.Click += OnClickArrangeButton;
            // 
            // toolStripButtonMakeSameHeight
            // 
            superAccelerator.SetAccelerator(toolStripButtonMakeSameHeight, "AH");
            toolStripButtonMakeSameHeight.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonMakeSameHeight.Image = Resources.SameHeight_16x16;
            resources.ApplyResources(toolStripButtonMakeSameHeight, "toolStripButtonMakeSameHeight");
            toolStripButtonMakeSameHeight.Name = "toolStripButtonMakeSameHeight";
            toolStripButtonMakeSameHeight.Click += OnClickArrangeButton;
            // 
            // toolStripButtonMakeSameSize
            // 
            superAccelerator.SetAccelerator(toolStripButtonMakeSameSize, "AS");
            toolStripButtonMakeSameSize.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonMakeSameSize.Image = Resources.SameSize_16x16;
            resources.ApplyResources(toolStripButtonMakeSameSize, "toolStripButtonMakeSameSize");
            toolStripButtonMakeSameSize.Name = "toolStripButtonMakeSameSize";
            toolStripButtonMakeSameSize.Click += OnClickArrangeButton;
            // 
            // testToolStripButton
            // 
            testToolStripButton.Name = "testToolStripButton";
            resources.ApplyResources(testToolStripButton, "testToolStripButton");
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // popupMenu
            // 
            popupMenu.ParentBarItem = parentBarItem;
            // 
            // parentBarItem
            // 
            parentBarItem.Items.AddRange(new BarItem[] { barItemBringToFront, barItemSendToBack });
            parentBarItem.MetroColor = Color.LightSkyBlue;
            parentBarItem.ShowToolTipInPopUp = false;
            // 
            // barItemBringToFront
            // 
            barItemBringToFront.ID = "Bring to Front";
            barItemBringToFront.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemBringToFront, "barItemBringToFront");
            // 
            // barItemSendToBack
            // 
            barItemSendToBack.ID = "Send to Back";
            barItemSendToBack.ShowToolTipInPopUp = false;
            resources.ApplyResources(barItemSendToBack, "barItemSendToBack");
            // 
            // superAccelerator
            // 
            superAccelerator.Active = false;
            // 
            // GraphicalObjectTab
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_RibbonMergeContainer);
            Name = "GraphicalObjectTab";
            m_RibbonMergeContainer.ResumeLayout(false);
            m_RibbonMergeContainer.PerformLayout();
            m_StylesGroup.ResumeLayout(false);
            m_StylesGroup.PerformLayout();
            m_ArrangeGroup.ResumeLayout(false);
            m_ArrangeGroup.PerformLayout();
            ResumeLayout(false);
        }
    }
}
