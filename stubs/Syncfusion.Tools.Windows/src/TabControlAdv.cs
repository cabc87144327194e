// Stand-in for Syncfusion.Windows.Forms.Tools.TabControlAdv, TabPageAdv and ContextMenuStripEx
// (Syncfusion.Tools.Windows): themed tab control, tab page and context menu. Here the plain Windows Forms
// controls; the theme settings are kept but draw nothing of their own.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class TabControlAdv : TabControl, ISupportInitialize
    {
        public bool ThemesEnabled { get; set; }

        public bool FocusOnTabClick { get; set; } = true;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class TabPageAdv : TabPage
    {
        public TabPageAdv()
        {
        }

        public TabPageAdv(string text)
            : base(text)
        {
        }

        public Image Image { get; set; }

        public Size ImageSize { get; set; }

        public bool ShowCloseButton { get; set; }

        public bool ThemesEnabled { get; set; }
    }

    public class ContextMenuStripEx : ContextMenuStrip
    {
        public ContextMenuStripEx()
        {
        }

        public ContextMenuStripEx(IContainer container)
            : base(container)
        {
        }
    }
}
