// Written from the callers in 038: the rack view of the sequence editor's console pane.
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.RackView
{
    /// <summary>
    /// Shows the sample racks of the instrument with the injections of the sequence on their positions.
    /// Shell: its members are still to be written from their callers (see 038's report).
    /// </summary>
    public class InjectionRackViewConsoleIntegration : UserControl
    {
    }
}
