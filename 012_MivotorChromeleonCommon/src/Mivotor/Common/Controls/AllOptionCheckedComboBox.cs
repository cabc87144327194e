// Written from the callers in 034 (the filters of the eWorkflow list: types, states, tags, data vaults).
using System;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A <see cref="CheckedComboBox"/> whose first item is the option <see cref="All"/>: checking it
    /// unchecks the other items, checking another item unchecks it. A change of the checks is raised
    /// as <see cref="ItemCheckChanged"/>; the tool tip names the checked items under
    /// <see cref="ToolTipTitleSelected"/>, or shows <see cref="ToolTipTitleAll"/> when none is.
    /// </summary>
    public class AllOptionCheckedComboBox : CheckedComboBox
    {
        private readonly ToolTip m_ToolTip = new ToolTip();
        private string m_All = "All";

        public AllOptionCheckedComboBox()
        {
            Items.Add(m_All);
            ToolTipTitleAll = string.Empty;
            ToolTipTitleSelected = string.Empty;
        }

        /// <summary>The text of the option that stands for all items (the first item).</summary>
        public string All
        {
            get { return m_All; }
            set
            {
                m_All = value ?? string.Empty;
                if (Items.Count > 0)
                {
                    Items[0] = m_All;
                }
            }
        }

        public string ToolTipTitleAll { get; set; }

        public string ToolTipTitleSelected { get; set; }

        /// <summary>Removes all items but the option <see cref="All"/>, and all checks.</summary>
        public new void ClearItems()
        {
            base.ClearItems();
            Items.Add(m_All);
            UpdateToolTip();
        }

        protected override void OnItemCheckChanged(int index, EventArgs e)
        {
            if (GetItemCheckState(index) == CheckState.Checked)
            {
                if (index == 0)
                {
                    for (int i = 1; i < Items.Count; i++)
                    {
                        SetItemCheckState(i, CheckState.Unchecked);
                    }
                }
                else
                {
                    SetItemCheckState(0, CheckState.Unchecked);
                }
            }
            UpdateToolTip();
            base.OnItemCheckChanged(index, e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateToolTip();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_ToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void UpdateToolTip()
        {
            var names = CheckedItems.Where(item => !Equals(item, m_All)).Select(item => GetItemText(item)).ToList();
            if (names.Count == 0)
            {
                m_ToolTip.ToolTipTitle = ToolTipTitleAll;
                m_ToolTip.SetToolTip(this, m_All);
            }
            else
            {
                m_ToolTip.ToolTipTitle = ToolTipTitleSelected;
                m_ToolTip.SetToolTip(this, string.Join(Environment.NewLine, names));
            }
        }
    }
}
