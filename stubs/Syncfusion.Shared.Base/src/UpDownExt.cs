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
        public VisualStyle Style { get; set; }

        public Color BorderColor { get; set; }

        public Color MetroColor { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
