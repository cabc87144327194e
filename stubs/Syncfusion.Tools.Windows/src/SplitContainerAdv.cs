// Stand-in for Syncfusion.Windows.Forms.Tools.SplitContainerAdv (Syncfusion.Tools.Windows): a split
// container whose two panels are gradient panels. Here a Windows Forms SplitContainer; Panel1 and Panel2
// are gradient panels filling its two sides.
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools.Enums
{
    public enum Style
    {
        Default,
        Office2007Blue,
        Office2007Black,
        Office2007Silver,
        Metro,
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    public enum Theme
    {
        Default,
        Office2007,
        Metro,
    }

    public class SplitContainerAdv : SplitContainer
    {
        public SplitContainerAdv()
        {
            Panel1 = new GradientPanel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            Panel2 = new GradientPanel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            base.Panel1.Controls.Add(Panel1);
            base.Panel2.Controls.Add(Panel2);
        }

        public new GradientPanel Panel1 { get; private set; }

        public new GradientPanel Panel2 { get; private set; }

        public Color HotExpandLine { get; set; }

        public Enums.Style Style { get; set; }
    }
}
