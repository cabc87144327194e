/*
 * Disposable layout pane that holds a ModuleInfo and a control, and can export its layout either
 * as a PaneLayoutItem or as XML text.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    public interface IPane : IDisposable
    {
        ModuleInfo Module { get; set; }
        bool Assigned { get; }
        Control Control { get; }

        PaneLayoutItem ToPaneLayout();
        string ToLayoutXml();
    }
}
