// Stand-in for Syncfusion.Windows.Forms.Office2007Form (Syncfusion.Shared.Base): the themed form base
// class. Here it is a plain Windows Forms Form; the Office 2007 colors are the matching system colors.
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class Office2007Form : Form
    {
        /// <summary>Whether the form takes the back color of its color scheme (none here).</summary>
        public bool UseOffice2007SchemeBackColor { get; set; }

        /// <summary>The color scheme of the form's frame (drawn as a plain frame here).</summary>
        public Office2007Theme ColorScheme { get; set; }
    }

    /// <summary>The colors of the Office 2007 look (here the matching system colors).</summary>
    public class Office2007Colors
    {
        public static Office2007Colors Default { get; } = new Office2007Colors();

        /// <summary>The colors of a theme (the system colors here, for every theme).</summary>
        public static Office2007Colors GetColorTable(Office2007Theme theme)
        {
            return Default;
        }

        public Color FormBackground { get; } = SystemColors.Control;

        public Color ColorUIAdvBackColor { get; } = SystemColors.Window;

        public Color ComboBoxAdvHotBackColor { get; } = SystemColors.GradientInactiveCaption;

        public Color ComboBoxAdvHotBorderColor { get; } = SystemColors.Highlight;

        public Color GroupBarItemColorLight { get; } = SystemColors.Window;

        public Color GroupBarItemColorDark { get; } = SystemColors.Control;

        public Color GroupBarSelectedColorLight { get; } = ControlPaint.LightLight(SystemColors.Highlight);

        public Color GroupBarSelectedColorDark { get; } = SystemColors.Highlight;

        public Color GroupBarItemTextColor { get; } = SystemColors.ControlText;

        public Color GroupBarBorderColor { get; } = SystemColors.ControlDark;

        public Color GroupBarHeaderTextColor { get; } = SystemColors.ControlText;

        public Color GroupBarHeaderColorLight { get; } = SystemColors.ControlLightLight;

        public Color GroupBarHeaderColorDark { get; } = SystemColors.Control;
    }
}
