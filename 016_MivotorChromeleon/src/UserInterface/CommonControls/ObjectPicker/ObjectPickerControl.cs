using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    /// <summary>
    /// The object picker as a control (the picker of <see cref="ObjectPickerDialog"/> placed in another view).
    /// Not yet written: its members follow from 047's callers (work in progress of 047).
    /// </summary>
    public class ObjectPickerControl : UserControl
    {
    }
}
