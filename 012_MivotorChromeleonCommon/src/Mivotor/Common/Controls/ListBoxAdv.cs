using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>A list box that takes the visual style and Office 2007 color scheme of the other controls (kept as set).</summary>
    public class ListBoxAdv : ListBox
    {
        public Office2007Theme Office2007ColorSchema { get; set; }

        public VisualStyle Style { get; set; }
    }
}
