// Stand-in for Syncfusion.Windows.Forms.ScrollersFrame (Syncfusion.Shared.Base): the component that draws
// themed scroll bars over a control. Here the control keeps the scroll bars Windows Forms draws; the
// theme settings are kept as set. Members are those 034's eWorkflow list sets.
using System.ComponentModel;

namespace Syncfusion.Windows.Forms
{
    public enum MetroColorScheme
    {
        Managed,
    }

    public enum SizeGripperVisibility
    {
        Auto,
    }

    public enum ScrollBarCustomDrawStyles
    {
        Office2010,
    }

    public class ScrollersFrame : Component
    {
        public ScrollersFrame(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>The drawing of the scroll bars (kept as set).</summary>
        public object CustomRender { get; set; }

        public MetroColorScheme MetroColorScheme { get; set; }

        public Office2007ColorScheme OfficeColorScheme { get; set; }

        public SizeGripperVisibility SizeGripperVisibility { get; set; }

        public ScrollBarCustomDrawStyles VisualStyle { get; set; }
    }
}
