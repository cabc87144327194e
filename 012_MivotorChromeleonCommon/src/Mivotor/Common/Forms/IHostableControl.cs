// Written from the callers in 038 and 040.
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Mivotor.Common.Forms
{
    public interface IHostableControl
    {
        IDesignerHost DesignerHost { get; set; }
    }

    /// <summary>Keeps the designer host of a control (none at run time).</summary>
    public class DesignerHostWrapper
    {
        public DesignerHostWrapper(Control control)
        {
        }

        public IDesignerHost Host { get; set; }
    }
}
