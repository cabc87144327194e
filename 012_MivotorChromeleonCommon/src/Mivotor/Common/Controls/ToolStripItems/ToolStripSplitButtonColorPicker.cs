using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A split button that picks a color.
    /// </summary>
    public class ToolStripSplitButtonColorPicker : ToolStripSplitButton
    {
    }
}
