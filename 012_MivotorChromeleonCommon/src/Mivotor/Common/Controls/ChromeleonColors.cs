using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// The colors of the product's windows.
    /// </summary>
    public static class ColorTable
    {
        /// <summary>The background of forms and the containers on them.</summary>
        public static readonly Color FormBackColor = Color.FromArgb(233, 237, 242);

        /// <summary>The darker shade that sets items apart (e.g. every second group of a list).</summary>
        public static readonly Color MenuItemDarkColor = Color.FromArgb(214, 224, 236);
    }

    /// <summary>
    /// Gives a form or control and the containers on it the product's colors.
    /// </summary>
    public static class ChromeleonColors
    {
        public static void Apply(Control control)
        {
            if (control is Form || control is UserControl || control is Panel || control is SplitContainer
                || control is SplitterPanel || control is GroupBox || control is TabPage)
            {
                control.BackColor = ColorTable.FormBackColor;
            }
            foreach (Control child in control.Controls)
            {
                Apply(child);
            }
        }
    }
}
