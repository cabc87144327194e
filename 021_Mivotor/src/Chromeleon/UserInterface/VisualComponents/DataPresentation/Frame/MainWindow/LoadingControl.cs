using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Covers the frame while its panes are rebuilt for another layout: a plain surface telling that
    /// the views are loading.
    /// </summary>
    internal class LoadingControl : Label
    {
        public LoadingControl()
        {
            Text = Properties.Resources.LoadingControlText;
            TextAlign = ContentAlignment.MiddleCenter;
            BackColor = SystemColors.Window;
        }
    }
}
