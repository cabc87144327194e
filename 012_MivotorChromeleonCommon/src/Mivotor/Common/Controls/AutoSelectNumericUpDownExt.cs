using System;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A numeric up-down box that selects its whole text when it gets the focus, so typing replaces the value.
    /// </summary>
    public class AutoSelectNumericUpDownExt : NumericUpDownExt
    {
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Select(0, Text.Length);
        }
    }
}
