// Stand-in for Syncfusion.Windows.Forms.Tools.SplitContainerAdv (Syncfusion.Tools.Windows): a split
// container whose two panels are gradient panels. Here a Windows Forms SplitContainer; Panel1 and Panel2
// are gradient panels filling its two sides; moving the splitter and changing the orientation are reported
// (Horizontal: side by side, as the Syncfusion control names it).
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
        Office2007,
        Office2010,
        Style9,
        Lite,
        Office2013,
        Office2000,
    }

    /// <summary>The panel a click on the splitter's toggle collapses.</summary>
    public enum TogglePanelOn
    {
        None,
        Left,
        Right,
    }

    /// <summary>The panel of a split container that keeps its size when the container is resized.</summary>
    public enum FixedPanel
    {
        None,
        Panel1,
        Panel2,
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    public enum Theme
    {
        Default,
        Office2007,
        Metro,
        WinXPLunaLightBlue,
    }

    public class SplitContainerAdv : SplitContainer
    {
        public SplitContainerAdv()
        {
            Panel1 = new GradientPanel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            Panel2 = new GradientPanel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            base.Panel1.Controls.Add(Panel1);
            base.Panel2.Controls.Add(Panel2);
            base.SplitterMoved += (s, e) => SplitterMoved?.Invoke(this, new Events.SplitterMoveEventArgs(e.SplitX, e.SplitY));
            base.SplitterMoving += (s, e) => SplitterMoving?.Invoke(this, new Events.SplitterMoveEventArgs(e.SplitX, e.SplitY));
        }

        public new GradientPanel Panel1 { get; private set; }

        public new GradientPanel Panel2 { get; private set; }

        public Color HotExpandLine { get; set; }

        /// <summary>The fill of the splitter (kept as set; the splitter draws as the plain split container's).</summary>
        public Syncfusion.Drawing.BrushInfo BackgroundColor { get; set; }

        public Syncfusion.Drawing.BrushInfo HotBackgroundColor { get; set; }

        /// <summary>The panel a click on the splitter would collapse (kept as set).</summary>
        public Enums.TogglePanelOn TogglePanelOn { get; set; }

        public Enums.Style Style { get; set; }

        /// <summary>The panel that keeps its size when the container is resized.</summary>
        public new Enums.FixedPanel FixedPanel
        {
            get { return (Enums.FixedPanel)(int)base.FixedPanel; }
            set { base.FixedPanel = (System.Windows.Forms.FixedPanel)(int)value; }
        }

        /// <summary>Raised once the splitter was moved, with where it stands.</summary>
        public new event Events.SplitterMoveEventHandler SplitterMoved;

        /// <summary>Raised while the splitter is being moved, with where it stands.</summary>
        public new event Events.SplitterMoveEventHandler SplitterMoving;

        public event System.EventHandler OrientationChanged;

        /// <summary>
        /// How the panels are arranged: Horizontal (the default) puts them side by side, Vertical one
        /// above the other (the reverse of the Windows Forms split container's names).
        /// </summary>
        public new Orientation Orientation
        {
            get { return base.Orientation == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical; }
            set
            {
                if (Orientation == value)
                    return;
                base.Orientation = value == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;
                OrientationChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }
    }
}
