/*
 * Shows the history operations as a checkable tree and maps it to the operations the table hides:
 * unchecked entries are the hidden ones. Loading writes HideOperations into the tree, and each
 * check change is sent back through Commands.SetHiddenOperations.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{    
    /// <summary>
    /// Tabble properties, operations
    /// </summary>
    public partial class PropertiesOperation : PropertiesControl
    {        
        private HistoryOperationsTreeListView m_TreeListView;

        public PropertiesOperation()
        {
            InitializeComponent();
            // The tree is built and filled once and docked into the placeholder panel. The change
            // handler is attached after FillTree, so filling cannot send a command.
            m_TreeListView = new HistoryOperationsTreeListView();
            m_TreeListView.FillTree();
            m_TreeListView.Dock = DockStyle.Fill;
            panelPlaceholderFortreeListView.Controls.Add(m_TreeListView);
            m_TreeListView.CheckedOperationsChanged += TreeListView_CheckedOperationsChanged;
        }

        #region DoLoadDataToControls


        internal override void DoLoadDataToControls(Cm6HistoryReportTableProperties props)
        {
            base.DoLoadDataToControls(props);
            // Null props disables the tree without clearing it, so the last loaded state stays
            // visible but cannot be edited.
            if (props == null)
            {
                m_TreeListView.Enabled = false;
                return;
            }
            m_TreeListView.Enabled = true;
            m_TreeListView.UncheckedOperations = props.HideOperations;
        }

        #endregion
        #region event handling

        /// <summary>
        /// Sends the whole set of unchecked operations, not only the one that changed. It does
        /// nothing while Initializing is set or ChangeCommandTarget is null.
        /// </summary>
        private void TreeListView_CheckedOperationsChanged(object sender, EventArgs e)
        {
            if (Initializing || ChangeCommandTarget == null)
            {
                return;
            }
            Commands.SetHiddenOperations(m_TreeListView.UncheckedOperations);
        }
        #endregion


        #region IDisposable Members

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
    }
}
