// Stand-in for the ribbon family of Syncfusion.Windows.Forms.Tools (Syncfusion.Tools.Windows): RibbonForm,
// RibbonControlAdv with its tabs (ToolStripTabItem), contextual tab groups (ToolStripTabGroup), tab panels
// (RibbonPanel), the application menu (OfficeMenu with its buttons), ToolStripEx strips and their panel
// items and galleries, merge containers, StatusStripEx, and SuperAccelerator (the key tips of ribbon items).
// Here they are plain Windows Forms controls: the ribbon is a strip of tab buttons above the selected tab's
// panel, each tab panel lays its ToolStripEx strips out from left to right, the application menu is a drop
// down of its main panel's items; the Office look settings are kept but draw nothing of their own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>A form that hosts a ribbon (a plain form here).</summary>
    public class RibbonForm : Form
    {
    }

    /// <summary>A tool strip of a ribbon tab: its items under a caption.</summary>
    public class ToolStripEx : ToolStrip
    {
        /// <summary>The Office color schemes of the strips and ribbons.</summary>
        public enum ColorScheme
        {
            Blue,
            Silver,
            Black,
            Managed,
        }
    }

    /// <summary>A tab of a ribbon: its caption in the ribbon's header and its panel.</summary>
    public class ToolStripTabItem : ToolStripButton
    {
    }

    /// <summary>A group of contextual tabs of a ribbon.</summary>
    public class ToolStripTabGroup
    {
    }

    /// <summary>The panel of a ribbon tab, holding its tool strips.</summary>
    public class RibbonPanel : FlowLayoutPanel
    {
    }

    /// <summary>A panel whose tool strips are merged into a ribbon tab's panel.</summary>
    public class RibbonPanelMergeContainer : RibbonPanel
    {
    }

    /// <summary>The ribbon: a header of tabs above the selected tab's panel, and the application menu.</summary>
    public class RibbonControlAdv : Control, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>An item of a tool strip that lays its own items out in rows and columns.</summary>
    public class ToolStripPanelItem : ToolStripControlHost
    {
        public ToolStripPanelItem()
            : base(new ToolStrip())
        {
        }
    }

    /// <summary>A gallery of a ribbon: a row of selectable items.</summary>
    public class ToolStripGallery : ToolStripControlHost
    {
        public ToolStripGallery()
            : base(new ToolStrip())
        {
        }
    }

    /// <summary>An item of a <see cref="ToolStripGallery"/>.</summary>
    public class ToolStripGalleryItem : Component
    {
    }

    /// <summary>The gallery item an event concerns.</summary>
    public class ToolStripGalleryItemEventArgs : EventArgs
    {
    }

    /// <summary>A menu item with a check box.</summary>
    public class ToolStripCheckBoxMenuItem : ToolStripMenuItem
    {
    }

    /// <summary>A button of the application menu.</summary>
    public class OfficeButton : ToolStripMenuItem
    {
    }

    /// <summary>A drop-down button of the application menu.</summary>
    public class OfficeDropDownButton : ToolStripDropDownButton
    {
    }

    /// <summary>A split button of the application menu.</summary>
    public class OfficeSplitButton : ToolStripSplitButton
    {
    }

    /// <summary>A status strip.</summary>
    public class StatusStripEx : StatusStrip
    {
    }

    /// <summary>A label of a <see cref="StatusStripEx"/>.</summary>
    public class StatusStripLabel : ToolStripStatusLabel
    {
    }

    /// <summary>The key tips of a form's ribbon items.</summary>
    public class SuperAccelerator : Component
    {
    }

    /// <summary>The item a ribbon event concerns.</summary>
    public class RibbonItemEventArgs : EventArgs
    {
    }

    /// <summary>The drop down a ribbon is about to show.</summary>
    public class DropDownEventArgs : EventArgs
    {
    }

    /// <summary>The context menu a ribbon is about to show.</summary>
    public class ContextMenuEventArgs : CancelEventArgs
    {
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>An Outlook-style bar of items, one of them selected; it can collapse to its narrow width.</summary>
    public class GroupBar : Panel
    {
    }

    /// <summary>An item of a <see cref="GroupBar"/>.</summary>
    public class GroupBarItem : Component
    {
    }
}

namespace Syncfusion.Windows.Forms.Tools.Events
{
    /// <summary>Where a split container's splitter was moved to.</summary>
    public class SplitterMoveEventArgs : EventArgs
    {
    }
}

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
    /// <summary>An item of the XP menus (context menus and bars): text, image, checked and enabled state.</summary>
    public class BarItem : Component
    {
    }

    /// <summary>A list of bar items.</summary>
    public class BarItems : List<BarItem>
    {
    }
}
