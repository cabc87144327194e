using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class CustomComboBox : ComboBoxAdv
    {
        public override bool UpdateText(bool fireEvent)
        {
            // When the box is editable and nothing is selected, return false so typed text isn't
            // overwritten.
            if (this.DropDownStyle == ComboBoxStyle.DropDown && this.SelectedItem == null)
                return false;
            else
                return base.UpdateText(fireEvent);
        }
    }
}
