/*
 * Layout editor that exposes its root Windows Forms control and a call to update its status.
 */
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    internal interface ILayoutEditor
    {
        Control LayoutRoot { get; }

        void UpdateStatus();
    }
}
