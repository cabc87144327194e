using System;
using System.ComponentModel;
using System.Windows.Forms;
using Brimerel.TriPlusII.Properties;
using System.Drawing.Design;

namespace Brimerel.GCMS.Controls
{
    /// <summary>
    /// A general text box, only accepts specific types of text input.Base class.
    /// </summary>
    public abstract class ValueTextBox<T> : TextBox
    {
        
        /// <summary>
        /// Last value assigned through the setter. It is used only to decide whether to raise
        /// ValueChanged. The getter reparses Text, so edits made by typing never reach this field.
        /// </summary>
        private T m_value;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ValueTextBox()
        {
            // The base constructor runs before a derived constructor body. In DoubleTextBox,
            // Format is still null here, so FormatValue falls back to ToString() and shows "0".
            // Because m_value already equals default(T), no ValueChanged is raised.
            Value = default(T);
        }

        /// <summary>
        /// Gets or sets text in T.
        /// </summary>
        [Category("Appearance")]
        public virtual T Value
        {
            get
            {
                T result;

                // Text that cannot be parsed yields default(T), which looks the same as a real
                // default. Use IsValid to tell the two apart.
                if (!TryParseValue(out result))
                {
                    return default(T);
                }
                return result;
            }

            set
            {
                // Text is reformatted even when the value is unchanged. ValueChanged fires only
                // when the value differs from the last assigned one.
                Text = FormatValue(value);

                if (!m_value.Equals(value))
                {
                    m_value = value;
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Gets text is invalid or not.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsValid
        {
            get
            {
                T result;

                return TryParseValue(out result);
            }
        }

        /// <summary>
        /// Gets or sets the caption attribute displayed when received a validate error.
        /// </summary>
        public string ValidateErrorCaption
        {
            get
            {
                // Falls back to the resource title while the control is not yet placed on a form.
                if (TopLevelControl == null)
                {
                    return Resources.ValidateError_Title;
                }
                return TopLevelControl.Text;
            }
        }

        /// <summary>
        /// Parse text into T in Derived class.
        /// </summary>
        /// <param name="result">Text to be parsed.</param>
        /// <returns>True, if parse success.</returns>
        protected abstract bool TryParseValue(out T result);

        /// <summary>
        /// Get the format string of T value.
        /// </summary>
        /// <param name="value">T value to be formated.</param>
        /// <returns>Formated text.</returns>
        public abstract string FormatValue(T value);

        /// <summary>
        /// The value changed event.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler ValueChanged;

        /// <summary>
        /// Validate if the specified T value is error.Can be overrided in derived class.
        /// </summary>
        /// <returns>True, if value invalid.</returns>
        protected virtual bool ValidateError()
        {
            // The base class accepts any text.
            return false;
        }

        /// <summary>
        /// Handles character key presses(ENTER key is a special case).
        /// </summary>
        /// <param name="e">A KeyPressEventArgs containing data related to this event.</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Handles the ENTER key because windows doesn't reformat the text until
            // focus is lost but apps tend to designate the OK button as the default action
            // which means that as soon as the EditBox has text, the user can't use the
            // ENTER key to reformat the text.
            if ((e.KeyChar == '\r') || (e.KeyChar == '\t'))
            {
                // Enter and Tab run validation by hand. Validated is raised only when validation
                // is not cancelled, and Handled stops the key from being processed further. The
                // base call still lets KeyPress handlers see the key.
                var ee = new CancelEventArgs();
                OnValidating(ee);
                if (!ee.Cancel)
                {
                    OnValidated(ee);
                }
                e.Handled = true;
            }

            base.OnKeyPress(e);
        }

        /// <summary>
        /// User checks to validate T value.
        /// </summary>
        /// <param name="e">CancelEventArgs attributes.</param>
        protected override void OnValidating(CancelEventArgs e)
        {
            // Empty text resets to default(T) and skips ValidateError, so empty input always
            // passes, even if the default lies outside MinValue..MaxValue. In DoubleTextBox it
            // then shows "0.00".
            if (Text.Length == 0)
            {
                Value = default(T);
            }
            else if (ValidateError())
            {
                // Everything is selected so the user can retype, and cancelling keeps focus in the
                // box.
                SelectAll();

                e.Cancel = true;
                return;
            }

            base.OnValidating(e);
        }

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        protected void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// A double text box, display like this example "1234.5678", range[MinValue, MaxValue].
    /// </summary>
    public class DoubleTextBox : ValueTextBox<double>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DoubleTextBox()
        {
            Format = "F2"; 
        }

        /// <summary>
        /// Gets or sets text in double.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(0.0)]
        public override double Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets double string format, such as "F2", "C", "D2".
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("F2")]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets min limit of double.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("0.0")]
        public double MinValue { get; set; }

        /// <summary>
        /// Gets or sets max limit of double.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("100.0")]
        public double MaxValue { get; set; }

        /// <summary>
        /// Gets or sets default double value.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("0.0")]
        public double DefaultValue { get; set; }

        /// <summary>
        /// Parse New Format Value(for example "1,234.57") into double.
        /// </summary>
        /// <param name="result">Text parsed.</param>
        /// <returns>True,if parse success.</returns>
        protected override bool TryParseValue(out double result)
        {
            // double.TryParse(string) uses the current culture and already allows group
            // separators, so in en-US "1,234.57" parses to 1234.57.
            string replacePureString = Text.Replace(" ", string.Empty);
            return double.TryParse(replacePureString, out result);
        }

        /// <summary>
        /// Format the double value.
        /// </summary>
        /// <param name="value">double value.</param>
        /// <returns>Formated text.</returns>
        public override string FormatValue(double value)
        {
            if (!string.IsNullOrEmpty(Format))
            {
                // With "F2", 3.14159 becomes "3.14".
                return value.ToString(Format);
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Validate if the specified T value is error.
        /// </summary>
        /// <returns>True, if value invalid.</returns>
        protected override bool ValidateError()
        {
            // Adopt the NumberFormat settings of the operating system
            var formatedText = Text.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, string.Empty);
            double num;
            var str = string.Empty;

            // judge whether it is a double value
            if (double.TryParse(formatedText, out num))
            {
                // Both bounds are inclusive: with a range of 0 to 100, 100 passes and 100.01
                // fails. The DefaultValue attributes do not set these properties, so until they
                // are assigned, MinValue and MaxValue are both 0.
                if (num < MinValue || num > MaxValue)
                {
                    str = string.Format(Resources.DoubleTextBox_Out_Of_Range, MinValue, MaxValue);
                }
            }
            else
            {
                str = Resources.DoubleTextBox_ValidateError;
            }

            //if the input data is in the effect range, validation is passed. 
            if (string.IsNullOrEmpty(str))
            {
                // Valid input is rewritten in the display format. In en-US with "F2", "1,234.5"
                // becomes "1234.50".
                this.Text = FormatValue(num);
                return false;
            }

            //show error
            System.Windows.Forms.MessageBox.Show(
                this, 
                str, 
                ValidateErrorCaption, 
                System.Windows.Forms.MessageBoxButtons.OK, 
                System.Windows.Forms.MessageBoxIcon.Hand);
            // On error the text becomes DefaultValue, not the last good value. Returning true
            // makes OnValidating cancel.
            this.Text = FormatValue(DefaultValue);
            return true;
        }
    }   
}
