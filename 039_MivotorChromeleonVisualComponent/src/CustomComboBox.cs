/*
 * Extends the Syncfusion ComboBoxAdv so that setting Text also writes the value into the inner
 * TextBox, and so that DropDownList style skips the base text check.
 */
using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.VisualComponents
{
    public class CustomComboBox : ComboBoxAdv
    {

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                SetText(value, true);
                base.TextBox.Text = value;
            }
        }

        protected override bool IsTextValid(string text)
        {
            // In DropDownList style every text passes, whatever the base rule says.
            if (DropDownStyle == ComboBoxStyle.DropDownList)
                return true;
            return base.IsTextValid(text);
        }
    }
}
