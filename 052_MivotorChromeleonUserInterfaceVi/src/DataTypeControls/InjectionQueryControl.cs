using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.DataTypeControls
{
    /// <summary>
    /// Edits the conditions of an injection query.
    /// </summary>
    public class InjectionQueryControl : UserControl
    {
    }
}
