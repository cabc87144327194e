using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A tool strip item that hosts a numeric up-down box.
    /// </summary>
    public class ToolStripNumericUpDownExt : ToolStripControlHost
    {
        public ToolStripNumericUpDownExt()
            : base(new NumericUpDownExt())
        {
        }

        /// <summary>The hosted box: its value, range and change event.</summary>
        public NumericUpDownExt NumericUpDown
        {
            get { return (NumericUpDownExt)Control; }
        }
    }
}
