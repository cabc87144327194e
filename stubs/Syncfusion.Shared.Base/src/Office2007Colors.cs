// Stand-in for Syncfusion.Windows.Forms.Office2007Colors of Syncfusion.Shared.Base: the colors of the Office 2007
// look (group bars) that controls draw their items with, taken from the system colors.
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class Office2007Colors
    {
        private static readonly Office2007Colors s_Default = new Office2007Colors();

        /// <summary>The color table of the default (blue) scheme.</summary>
        public static Office2007Colors Default
        {
            get { return s_Default; }
        }

        public Color GroupBarItemColorLight
        {
            get { return SystemColors.Window; }
        }

        public Color GroupBarItemColorDark
        {
            get { return SystemColors.Control; }
        }

        public Color GroupBarSelectedColorLight
        {
            get { return ControlPaint.LightLight(SystemColors.Highlight); }
        }

        public Color GroupBarSelectedColorDark
        {
            get { return ControlPaint.Light(SystemColors.Highlight); }
        }

        public Color GroupBarItemTextColor
        {
            get { return SystemColors.ControlText; }
        }

        public Color GroupBarBorderColor
        {
            get { return SystemColors.ControlDark; }
        }
    }
}
