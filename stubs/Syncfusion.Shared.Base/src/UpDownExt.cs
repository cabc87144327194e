// Stand-in for Syncfusion.Windows.Forms.Tools.NumericUpDownExt, DomainUpDownExt and TextBoxExt
// (Syncfusion.Shared.Base): themed up-down and text boxes. Here they are the plain Windows Forms controls;
// the theme settings are kept but draw nothing of their own.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class NumericUpDownExt : NumericUpDown
    {
        public VisualStyle VisualStyle { get; set; }

        public Office2007Theme ColorScheme { get; set; }

        public Color BorderColor { get; set; }

        public Color MetroColor { get; set; }

        public bool ThemesEnabled { get; set; }
    }

    public class DomainUpDownExt : DomainUpDown
    {
        public VisualStyle VisualStyle { get; set; }

        public Office2007Theme ColorScheme { get; set; }

        public Color BorderColor { get; set; }
    }

    public class TextBoxExt : TextBox, ISupportInitialize
    {
        /// <summary>The themes of the text box.</summary>
        public enum theme
        {
            Default,
            Metro,
            Office2016Colorful,
            office2007,
        }

        public theme Style { get; set; }

        public VisualStyle VisualStyle { get; set; }

        public Office2007Theme Office2007ColorTheme { get; set; }

        public Border3DStyle Border3DStyle { get; set; }

        /// <summary>The tool tip of the mark shown when the text is longer than the box (none here).</summary>
        public string OverflowIndicatorToolTipText { get; set; }

        public Color BorderColor { get; set; }

        public Color MetroColor { get; set; }

        public Color Metrocolor
        {
            get { return MetroColor; }
            set { MetroColor = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
