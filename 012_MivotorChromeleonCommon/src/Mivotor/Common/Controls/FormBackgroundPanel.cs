using System.ComponentModel;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// The gradient panel a dialog's controls stand on.
    /// </summary>
    public class FormBackgroundPanel : GradientPanel
    {
        public FormBackgroundPanel(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }
    }
}
