// Stand-in for Syncfusion.Windows.Forms.Tools.SuperToolTip (Syncfusion.Tools.Windows): the rich tool tips of
// a form's controls; it is made by its form and holds no tips here.
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>The rich tool tips of a form's controls (none are set here).</summary>
    public class SuperToolTip : Component
    {
        public SuperToolTip(Control owner)
        {
        }
    }
}
