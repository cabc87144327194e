/*
 * A user control for entering an IPv4 address as four integer text boxes, each limited to 0–255.
 * The IPAddress and Text properties convert between the four box values and a
 * System.Net.IPAddress. Keystrokes are filtered to digits, and a period moves focus to the next
 * box. Validating rejects out-of-range octets with a message. Resizing splits the width equally
 * among the boxes.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;


namespace Brimerel.GCMS.Controls
{
    public partial class IPAddressControl : UserControl
    {
        public IPAddressControl()
        {
            InitializeComponent();

            // These bounds are what IntegerTextBox.ValidateError checks each box against.
            txtBox1.MinValue = 0;
            txtBox1.MaxValue = 255;
            txtBox2.MinValue = 0;
            txtBox2.MaxValue = 255;
            txtBox3.MinValue = 0;
            txtBox3.MaxValue = 255;
            txtBox4.MinValue = 0;
            txtBox4.MaxValue = 255;
        }

        /// <summary>
        /// Gets or sets an System.Net.IPAddress corresponding to the IP address
        /// entered into the control.
        /// </summary>
        public IPAddress IPAddress
        {
            get
            {
                string sIP = string.Format("{0}.{1}.{2}.{3}"
                    , txtBox1.Value, txtBox2.Value, txtBox3.Value, txtBox4.Value);
                return System.Net.IPAddress.Parse(sIP);
            }
            set
            {
                // Boxes take the first four bytes of the address, in network order.
                byte[] ip = value.GetAddressBytes();
                txtBox1.Value = ip[0];
                txtBox2.Value = ip[1];
                txtBox3.Value = ip[2];
                txtBox4.Value = ip[3];
            }
        }

        /// <summary>
        /// IP address as a string in the form xxx.xxx.xxx.xxx.
        /// </summary>
        public override string Text
        {
            get
            {
                return IPAddress.ToString();
            }
            set
            {
                // IPAddress.Parse throws FormatException on an invalid string before any box is
                // changed.
                IPAddress = IPAddress.Parse(value);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Each box gets a quarter of the width, placed side by side. With Width 200, each is
            // 50 wide, at offsets 0, 50, 100 and 150 from txtBox1.Left.
            int i = Width / 4;
            txtBox1.Width = i;
            txtBox2.Width = i;
            txtBox3.Width = i;
            txtBox4.Width = i;

            txtBox2.Left = txtBox1.Left + i;
            txtBox3.Left = txtBox2.Left + i;
            txtBox4.Left = txtBox3.Left + i;

            // The control's height follows the boxes. If this changes Height, the handler runs
            // once more with Height already equal.
            Height = txtBox1.Height;

            base.OnSizeChanged(e);
        }

        private void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The main-keyboard period and the keypad decimal both act as separators. The next
            // box's text is selected so that typing replaces it. In the last box the key is only
            // swallowed.
            if (e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Decimal)
            {
                if (sender == txtBox1)
                {
                    txtBox2.SelectAll();
                    txtBox2.Select();
                }
                else if (sender == txtBox2)
                {
                    txtBox3.SelectAll();
                    txtBox3.Select();
                }
                else if (sender == txtBox3)
                {
                    txtBox4.SelectAll();
                    txtBox4.Select();
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void txtBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and control characters such as Backspace get through.
            // IntegerTextBox.OnKeyPress raises this event for the group separator too, so it is
            // rejected here.
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void txtBox_Validating(object sender, CancelEventArgs e)
        {
            IntegerTextBox tbox = sender as IntegerTextBox;
            if (tbox != null)
            {
                // An out-of-range octet shows an error and reselects the text. Setting Cancel
                // keeps focus in the box.
                if (tbox.Value < 0 || tbox.Value > 255)
                {
                    MessageBox.Show(
                        this,
                        Brimerel.TriPlusII.Properties.Resources.IPAddressControl_ValidateError,
                        TopLevelControl.Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    tbox.SelectAll();
                    e.Cancel = true;
                }
            }
        }
    }
}
