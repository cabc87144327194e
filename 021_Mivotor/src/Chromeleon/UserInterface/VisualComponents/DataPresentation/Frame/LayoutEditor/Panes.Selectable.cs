/*
 * Internal contract for a pane whose selection flag can be read and set.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    internal interface ISelectablePane
    {
        bool Selected { get; set; }
    }
}
