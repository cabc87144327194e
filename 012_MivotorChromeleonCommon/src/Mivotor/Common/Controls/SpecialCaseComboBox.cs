using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A combo box that lists special cases (a display text standing for a value, e.g. "&lt;Selected Channel&gt;"
    /// for an empty value) before its ordinary entries, and takes free text as well. <see cref="TextValue"/> is
    /// the value of the selected special case, else the text.
    /// </summary>
    public class SpecialCaseComboBox : ComboBoxAdv
    {
        /// <summary>
        /// A list entry that shows a display text and stands for a value.
        /// </summary>
        public class SpecialCase
        {
            public SpecialCase(string displayText, string value)
            {
                DisplayText = displayText;
                Value = value;
            }

            public string DisplayText { get; }

            public string Value { get; }

            public override string ToString()
            {
                return DisplayText;
            }
        }

        public SpecialCaseComboBox()
        {
            SelectionChangeCommitted += (sender, e) => OnValueChangeCommitted();
            Validated += (sender, e) =>
            {
                if (!(SelectedItem is SpecialCase))
                {
                    OnValueChangeCommitted();
                }
            };
        }

        /// <summary>Raised when the user chose an entry or left the box after typing.</summary>
        public event EventHandler ValueChangeCommitted;

        public bool TrimLeadingWhitespace { get; set; }

        public bool TrimTrailingWhitespace { get; set; }

        /// <summary>
        /// The value of the selected special case, else the text (trimmed as set). Setting it selects the special
        /// case of that value, else the entry of that text, else shows the text.
        /// </summary>
        public string TextValue
        {
            get
            {
                var specialCase = SelectedItem as SpecialCase;
                if (specialCase != null)
                {
                    return specialCase.Value;
                }
                var text = Text;
                if (TrimLeadingWhitespace)
                {
                    text = text.TrimStart();
                }
                if (TrimTrailingWhitespace)
                {
                    text = text.TrimEnd();
                }
                return text;
            }
            set
            {
                var specialCase = Items.OfType<SpecialCase>().FirstOrDefault(item => item.Value == value);
                if (specialCase != null)
                {
                    SelectedItem = specialCase;
                    return;
                }
                var index = value == null ? -1 : Items.IndexOf(value);
                if (index >= 0)
                {
                    SelectedIndex = index;
                }
                else
                {
                    SelectedIndex = -1;
                    Text = value ?? string.Empty;
                }
            }
        }

        /// <summary>Lists the special cases, then the entries.</summary>
        public void Populate(IEnumerable<SpecialCase> specialCases, IEnumerable<string> items)
        {
            var textValue = TextValue;
            BeginUpdate();
            try
            {
                Items.Clear();
                foreach (var specialCase in specialCases)
                {
                    Items.Add(specialCase);
                }
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            finally
            {
                EndUpdate();
            }
            TextValue = textValue;
        }

        /// <summary>Lists one special case, shown as the given text and standing for the empty value, then the entries.</summary>
        public void Populate(string specialCaseText, IEnumerable<string> items)
        {
            Populate(new[] { new SpecialCase(specialCaseText, string.Empty) }, items);
        }

        /// <summary>Lists the special cases, then the channel names.</summary>
        public void PopulateWithChannels(IEnumerable<SpecialCase> specialCases, IEnumerable<string> channelNames)
        {
            Populate(specialCases, channelNames);
        }

        protected virtual void OnValueChangeCommitted()
        {
            ValueChangeCommitted?.Invoke(this, EventArgs.Empty);
        }
    }
}
