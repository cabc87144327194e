// Written from the callers in 039 (the tool tips of the sequence wizard's method page).
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>The tool tip of the client's pages (a Windows Forms tool tip of a container's components).</summary>
    public class CustomToolTip : ToolTip
    {
        public CustomToolTip(IContainer container) : base(container)
        {
        }
    }
}
