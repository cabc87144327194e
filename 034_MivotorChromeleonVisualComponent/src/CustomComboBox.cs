/*
 * Extends a Syncfusion ComboBoxAdv so that text is taken from the list only once an item is
 * selected, and so that text assigned through Text is accepted and shown in the inner text box.
 */
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class CustomComboBox : ComboBoxAdv
    {
        public override bool UpdateText(bool fireEvent)
        {
            // When the list has items but no selection, returning false skips the base update and
            // leaves the current text as it is.
            if (DropDownStyle == ComboBoxStyle.DropDownList && ListBox.Items.Count > 0 &&
                ListBox.SelectedIndex == -1)
                return false;
            if (DropDownStyle == ComboBoxStyle.DropDown && SelectedItem == null)
                return false;
            return base.UpdateText(fireEvent);
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                SetText(value, true);
                // The inner text box is also set directly, so the assigned value is what the user
                // sees.
                TextBox.Text = value;
            }
        }

        protected override bool IsTextValid(string text)
        {
            // In list-only mode any text passes, so assigned text is not rejected.
            if (DropDownStyle == ComboBoxStyle.DropDownList)
                return true;
            return base.IsTextValid(text);
        }
    }
}
