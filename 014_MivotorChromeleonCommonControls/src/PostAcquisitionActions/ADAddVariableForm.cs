/*
 * Modal picker that offers a sorted list of names and reports the one chosen. The caller passes
 * the names to the constructor. They are loaded into the drop-down list when the form loads, and
 * after OK the caller reads Selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public partial class ADAddVariableForm : Syncfusion.Windows.Forms.Office2007Form
    {
        private List<string> m_itemList;

        public ADAddVariableForm()
        {
            InitializeComponent();
        }

        public ADAddVariableForm(List<string> itemList)
        {
            InitializeComponent();
            m_itemList = itemList;
        }

        private void ADAddVariableForm_Load(object sender, EventArgs e)
        {
            foreach (var item in m_itemList)
            {
                cbaVariableName.Items.Add(item);
            }
            // Preselects index 0, which is the alphabetically first name because the combo box
            // sorts its items, not necessarily the first name passed in.
            cbaVariableName.SelectedIndex = 0;
        }

        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Marking the event handled stops the form from entering its default help-cursor mode;
            // the dialog's own help topic is shown instead.
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, HelpTopicId.ProcMetEdit_AutoDilution_AddVariable);
        }

        public string Selected
        {
            get { return cbaVariableName.SelectedItem.ToString(); }
        }
    }
}
