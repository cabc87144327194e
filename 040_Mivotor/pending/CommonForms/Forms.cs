// Namespace Mivotor.Common.Forms is continued by no part below its users: design-time hosting of controls.
using System;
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
