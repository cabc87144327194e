/*
 * Finds a control's effective right-to-left setting by walking up its parents until one sets
 * RightToLeft to something other than Inherit.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.TimeSpanExtended
{
    using System.Windows.Forms;

    internal static class ControlProcessing
    {
        public static RightToLeft GetRightToLeftProperty(Control ctl)
        {
            if (ctl.RightToLeft != RightToLeft.Inherit)
                return ctl.RightToLeft;
            else
                return GetRightToLeftProperty(ctl.Parent);
        }
    }
}
