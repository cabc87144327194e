using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// The plain background panel a dialog's controls stand on (a gradient panel whose colors the
    /// designer sets).
    /// </summary>
    public class SimpleBackgroundPanel : GradientPanel
    {
    }
}
