/*
 * Shows CustomVariable items in a sorted ListBox and raises SelectedItemChanged whenever the
 * list's selection index changes. SetItems replaces the whole list; if no items are given, the box
 * is disabled and shows a single placeholder message. The Enabled flag therefore records whether
 * real items are present, and HasItems, HasValidSelection and SelectFirstItem all rely on it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public partial class CustomVariablesListBox : UserControl
    {
        public CustomVariablesListBox()
        {
            this.InitializeComponent();

            // Starting empty puts the placeholder in and disables the box from the outset.
            this.ClearItems();
        }

        public CustomVariable SelectedItem
        {
            get { return m_ListBox.SelectedItem as CustomVariable; }
            set { m_ListBox.SelectedItem = value; }
        }

        public bool HasItems
        {
            // Enabled is set only in DisableListBoxIfNot, and is true exactly when SetItems added
            // at least one item.
            get { return m_ListBox.Enabled; }
        }

        public bool HasValidSelection
        {
            get { return this.HasItems && this.SelectedItem != null; }
        }

        public void ClearItems()
        {
            this.SetItems(new CustomVariable[0]);
        }

        public void SetItems(IEnumerable<CustomVariable> variables)
        {
            m_ListBox.BeginUpdate();

            ListBox.ObjectCollection items = m_ListBox.Items;

            items.Clear();

            foreach (CustomVariable variable in variables)
            {
                items.Add(variable);
            }

            // The box is sorted, so items appear in sorted order rather than the order given.
            this.DisableListBoxIfNot(items.Count > 0);

            m_ListBox.EndUpdate();
        }

        private void DisableListBoxIfNot(bool condition)
        {
            m_ListBox.Enabled = condition;

            if (!condition)
            {
                ListBox.ObjectCollection items = m_ListBox.Items;

                items.Clear();

                items.Add(ReportUtilityResources.NO_CUSTOM_VARIABLES_AVAILABLE);

                // Clears the selection so the placeholder is not left selected.
                m_ListBox.SelectedItem = null;
            }
        }

        public CustomVariable FindItem(string shortName)
        {
            foreach (Object item in m_ListBox.Items)
            {
                CustomVariable variable = item as CustomVariable;

                // Returns the first match in sorted order; the placeholder fails the cast and is
                // skipped.
                if ((variable != null) && variable.HasShortName(shortName))
                {
                    return variable;
                }
            }

            return null;
        }

        public event EventHandler SelectedItemChanged;

        protected virtual void OnSelectedItemChanged()
        {
            // Copying to a local keeps a handler removed between the check and the call from
            // causing a null call.
            EventHandler handler = this.SelectedItemChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void m_ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OnSelectedItemChanged();
        }

        internal void SelectFirstItem()
        {
            if (this.HasItems)
            {
                // Index 0 is the first item in sorted order.
                m_ListBox.SelectedIndex = 0;
            }
        }
    }
}
