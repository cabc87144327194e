/*
 * Combo box that accepts typed text only when it matches one of its items exactly or as a prefix.
 * Each keypress is checked through ValidateData and either completes to the matching item or is
 * discarded. Validating keeps focus in the box while its text matches nothing, which includes
 * empty text.
 */
using System;
using System.Windows.Forms;

namespace Brimerel.TriPlusII.Controls
{
    public partial class AutoCompleteComboBox : ComboBox
    {
        #region Constructors
        public AutoCompleteComboBox()
        {
            InitializeComponent();

            DropDownStyle = ComboBoxStyle.DropDown;
            KeyPress += new KeyPressEventHandler(AutoCompleteComboBox_KeyPress);
            Validating += new System.ComponentModel.CancelEventHandler(AutoCompleteComboBox_Validating);
        }
        #endregion

        #region Events

        private void AutoCompleteComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var cb = sender as AutoCompleteComboBox;
            if (cb != null)
            {
                var currentText = cb.Text;
                int found = ValidateData(cb, currentText);
                if (found == -1)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Opens the drop-down on every key and lets control keys such as backspace through
        /// unchecked. Example with items 10, 15, 20: typing 1 at the start gives test text "1",
        /// which has no exact match, so the prefix search picks 10. The box then shows 10 with the
        /// 0 highlighted, so the next key replaces it; a following 2 gives "12", matches nothing
        /// and is dropped.
        /// </summary>
        private void AutoCompleteComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            var cb = sender as AutoCompleteComboBox;
            if (cb != null)
            {
                cb.DroppedDown = true;
                if (Char.IsControl(e.KeyChar))
                    return;

                string testString = cb.Text.Substring(0, cb.SelectionStart) + e.KeyChar;

                int found = ValidateData(cb, testString);

                if (found == -1)
                {
                    e.Handled = true;
                    return;
                }

                cb.SelectedIndex = found;
                cb.SelectionStart = testString.Length;
                cb.SelectionLength = cb.Text.Length - cb.SelectionStart;
                e.Handled = true;
            }
        }

        /// <summary>
        /// An exact match wins over the first prefix match. Empty text returns -1, and a null box
        /// returns 0, which callers treat as a match.
        /// </summary>
        public int ValidateData(AutoCompleteComboBox cb, string ToFind)
        {
            if (cb == null)
            {
                return 0;//Can not verify data
            }
            int found = -1;
            if (string.IsNullOrEmpty(ToFind))
            {
                return found;
            }
            found = cb.FindStringExact(ToFind);
            if (found == -1)
            {
                found = cb.FindString(ToFind);
            }
            return found;
        }
        #endregion
    }
}
