/*
 * A modal page picker: the constructors fill a check list with page names, and clicking OK copies
 * the checked ones into CheckedPages before closing. CheckedPages stays null until OK is clicked,
 * so read it only after an OK result.
 */
namespace Mivotor.Chromeleon.CommonControls.Printing.View
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Syncfusion.Windows.Forms;
    using System.Linq;

    public partial class PrintPageSelector : Office2007Form
    {
        private IList<string> m_CheckedPages = null;

        private PrintPageSelector()
        {
            this.InitializeComponent();
        }

        public PrintPageSelector(IEnumerable<string> pages): this()
        {
            foreach (string page in pages)
            {
                this.m_PageSelection.Items.Add(page, true);
            }
        }

        public PrintPageSelector(IEnumerable<string> pages, IEnumerable<string> initiallyCheckedPages) : this()
        {
            foreach (string page in pages)
            {
                // Matches with current-culture comparison and scans initiallyCheckedPages once per
                // page.
                bool isChecked = initiallyCheckedPages.Contains(page, StringComparer.CurrentCulture);
                this.m_PageSelection.Items.Add(page, isChecked);
            }
        }

        public IEnumerable<string> CheckedPages
        {
            get
            {
                return m_CheckedPages;
            }
        }
        
        private void m_Ok_Click(object sender, EventArgs e)
        {
            // A new list is built on each OK click, so the result holds only the final selection.
            m_CheckedPages = new List<string>();
            foreach (string page in  this.m_PageSelection.CheckedItems)
            {
                this.m_CheckedPages.Add(page);
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void m_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// ItemCheck fires before the state changes, so CheckedItems.Count still holds the old
        /// count. Example: one item checked and the user unchecks it gives count 1 and Unchecked,
        /// so OK is disabled; checking from zero enables it.
        /// </summary>
        private void OnItemChecked(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // in the event a user unchecked down to none then disable the Ok button.
            if (this.m_PageSelection.CheckedItems.Count <= 1 && e.NewValue == System.Windows.Forms.CheckState.Checked)
            {
                this.m_Ok.Enabled = true;
                return;
            }
            if (this.m_PageSelection.CheckedItems.Count <= 1 && e.NewValue == System.Windows.Forms.CheckState.Unchecked)
            {
                this.m_Ok.Enabled = false;
                return;
            }

            this.m_Ok.Enabled = true;
        }
    }
}
