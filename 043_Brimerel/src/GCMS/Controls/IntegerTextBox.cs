/*
 * An integer-entry text box built on the generic ValueTextBox. Text is parsed after removing the
 * current culture's number group separator, and values are displayed with the Format string.
 * ValidateError checks parsing and the MinValue..MaxValue range, and on failure shows a message
 * and restores DefaultValue. OnKeyPress accepts only digits, the group separator and control
 * characters.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;

namespace Brimerel.GCMS.Controls
{
    public class IntegerTextBox : ValueTextBox<int>
    {
        public IntegerTextBox()
            : base()
        {
            // "N0" shows a whole number with group separators, e.g. 1234 becomes "1,234" under
            // en-US.
            Format = "N0";
        }

        [Category("Appearance")]
        [DefaultValue(0)]
        public override int Value
        {
            get { return base.Value; }
            set
            {
                base.Value = value;
            }
        }

        [DefaultValue("N0")]
        [Category("Appearance")]
        public string Format { get; set; }

        [Category("Appearance")]
        [DefaultValue("1")]
        public int MinValue { get; set; }

        [Category("Appearance")]
        [DefaultValue("100")]
        public int MaxValue { get; set; }

        [Category("Appearance")]
        [DefaultValue("1")]
        public int DefaultValue { get; set; }

        protected override bool TryParseValue(out int result)
        {
            // Group separators are stripped so that text written by FormatValue parses back, e.g.
            // "1,234" gives "1234", which gives 1234.
            string txt = Text.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, string.Empty);
            return Int32.TryParse(txt, out result);
        }

        public override string FormatValue(int value)
        {
            if (!string.IsNullOrEmpty(Format))
            {
                // A null or empty Format falls back to plain ToString().
                return value.ToString(Format);
            }
            else
            {
                return value.ToString();
            }
        }

        protected override bool ValidateError()
        {
            string txt = Text.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, string.Empty);
            int val;
            string msg = string.Empty;
            // Unparseable text gives the general error message. A parsed value outside
            // MinValue..MaxValue, inclusive, gives the range message with both bounds; with 0 and
            // 255, "300" gets the range message.
            if (Int32.TryParse(txt, out val))
            {
                if (val < MinValue || val > MaxValue)
                {

                    msg = string.Format(Brimerel.TriPlusII.Properties.Resources.IntegerTextBox_Out_Of_Range, MinValue, MaxValue);
                }
            }
            else
            {
                msg = Brimerel.TriPlusII.Properties.Resources.IntegerTextBox_ValidateError;
            }
            // With no message it returns false. Otherwise it shows the message, replaces the text
            // with the formatted DefaultValue and returns true.
            if (string.IsNullOrEmpty(msg))
            {
                return false;
            }
            else
            {
                MessageBox.Show(this, msg, ValidateErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Text = FormatValue(DefaultValue);
                return true;
            }
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Any other key is marked handled and base.OnKeyPress is skipped, so KeyPress
            // subscribers never see it.
            if (!(char.IsDigit(e.KeyChar) || e.KeyChar.ToString() == System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator || char.IsControl(e.KeyChar)))
            {
                e.Handled = true;
            }
            else
            {
                base.OnKeyPress(e);
            }
        }
    }
}
