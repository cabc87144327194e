// Written from the callers in 023 (the data navigator's filter bar).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A tool bar above a list: a button for each view (all, local, favorites; one checked) and a box
    /// for a filter text. A change of the view or of the text is told through PropertyChanged.
    /// </summary>
    public class FilterBar : ToolStrip, INotifyPropertyChanged
    {
        private const int PreferredFilterTextWidth = 90;
        private const int MinimumFilterTextWidth = 50;
        private readonly Dictionary<FilterBarViewOption, ToolStripButton> m_ViewButtons = new Dictionary<FilterBarViewOption, ToolStripButton>();
        private readonly ToolStripTextBox m_FilterTextBox;
        private FilterBarViewOption m_ViewOption;
        private bool m_FilterTextValid = true;

        public FilterBar()
        {
            // The items stay on the bar: Mono lays out an item back from the overflow at its place in the overflow's
            // drop-down, over the buttons, and leaves the text box unshown.
            CanOverflow = false;
            foreach (FilterBarViewOption option in Enum.GetValues(typeof(FilterBarViewOption)))
            {
                var button = new ToolStripButton(option.ToString()) { Tag = option, CheckOnClick = false, Overflow = ToolStripItemOverflow.Never };
                button.Click += (sender, e) => ViewOption = (FilterBarViewOption)((ToolStripItem)sender).Tag;
                m_ViewButtons.Add(option, button);
                Items.Add(button);
            }
            m_FilterTextBox = new ToolStripTextBox { AutoSize = false, Size = new Size(PreferredFilterTextWidth, 21), Overflow = ToolStripItemOverflow.Never };
            m_FilterTextBox.TextChanged += (sender, e) => OnPropertyChanged(nameof(FilterText));
            Items.Add(m_FilterTextBox);
            UpdateViewButtons();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The view shown; setting another one tells PropertyChanged.</summary>
        [DefaultValue(FilterBarViewOption.All)]
        public FilterBarViewOption ViewOption
        {
            get { return m_ViewOption; }
            set
            {
                if (value == m_ViewOption)
                {
                    return;
                }
                m_ViewOption = value;
                UpdateViewButtons();
                OnPropertyChanged(nameof(ViewOption));
            }
        }

        /// <summary>The text the items are filtered by.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FilterText
        {
            get { return m_FilterTextBox.Text; }
            set { m_FilterTextBox.Text = value ?? string.Empty; }
        }

        /// <summary>The bar's text is its filter text.</summary>
        public override string Text
        {
            get { return FilterText; }
            set { FilterText = value; }
        }

        /// <summary>Whether the filter text matches something; a text that matches nothing is shown on a warning color.</summary>
        [DefaultValue(true)]
        public bool FilterTextValid
        {
            get { return m_FilterTextValid; }
            set
            {
                m_FilterTextValid = value;
                m_FilterTextBox.BackColor = value ? SystemColors.Window : Color.MistyRose;
            }
        }

        /// <summary>Enables or disables the button of a view.</summary>
        public void EnableFilterOption(bool enable, FilterBarViewOption option)
        {
            m_ViewButtons[option].Enabled = enable;
        }

        /// <summary>
        /// Keys of the bar given by its parent: Ctrl+F moves to the filter text, Escape there empties it.
        /// Returns whether the key was handled.
        /// </summary>
        public bool ProcessCmdKey(Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.F))
            {
                m_FilterTextBox.Focus();
                m_FilterTextBox.SelectAll();
                return true;
            }
            if (keyData == Keys.Escape && m_FilterTextBox.Focused && FilterText.Length > 0)
            {
                FilterText = string.Empty;
                return true;
            }
            return false;
        }

        /// <summary>The bar prefers the width of its items with the filter text box at its preferred width.</summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size = base.GetPreferredSize(proposedSize);
            if (m_FilterTextBox != null)
            {
                size.Width -= m_FilterTextBox.Width - PreferredFilterTextWidth;
            }
            return size;
        }

        /// <summary>
        /// The filter text box takes the width the view buttons leave, at least MinimumFilterTextWidth (the layout
        /// takes the width the text box prefers, which is pinned to it).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            if (m_FilterTextBox != null)
            {
                int width = DisplayRectangle.Width - m_FilterTextBox.Margin.Horizontal;
                foreach (var button in m_ViewButtons.Values)
                {
                    width -= button.GetPreferredSize(Size.Empty).Width + button.Margin.Horizontal;
                }
                var size = new Size(Math.Max(width, MinimumFilterTextWidth), 0);
                if (m_FilterTextBox.TextBox.MinimumSize != size)
                {
                    m_FilterTextBox.TextBox.MinimumSize = m_FilterTextBox.TextBox.MaximumSize = size;
                    m_FilterTextBox.Width = size.Width;
                }
            }
            base.OnLayout(e);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UpdateViewButtons()
        {
            foreach (var pair in m_ViewButtons)
            {
                pair.Value.Checked = pair.Key == m_ViewOption;
            }
        }
    }
}
