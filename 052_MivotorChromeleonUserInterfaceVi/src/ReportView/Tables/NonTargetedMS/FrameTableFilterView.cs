using System;
using System.Diagnostics;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    /// <summary>
    /// Layout and query functionality for editing frame table properties 
    /// </summary>
    internal partial class FrameTableFilterView : UserControl
    {
        #region Member fields
        private FrameTable m_Table;
        #endregion

        #region Object model
        public FrameTableFilterView()
        {
            InitializeComponent();

            // details query control
            m_FrameQueryControl.DefaultRuleType = RuleType.Frame;
            m_FrameQueryControl.EmptyQueryText = FrameTableResource.ClickHereToAddRule;

            // disabled until initialized
            Enabled = false;
        }
        #endregion

        #region Help support
        public static HelpTopicId HelpTopicId
        {
            [DebuggerStepThrough]
            get
            {
                return HelpTopicId.Table_NonTargetedMS_FrameTable_Properties_Filter; 
            }
        }

        public void DisplayHelp()
        {
            // Show help in the context of the frame query control, not the whole view.
            m_SimpleHelpManagerProvider.Manager.DisplayTopicId(m_FrameQueryControl, HelpTopicId);
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Initialize views with new frame table instance.
        /// The view is disabled while the table is null.
        /// This method can be called multiple times and will disconnect
        /// from the current table before re-connecting to the new table instance. 
        /// </summary>
        public void Initialize(FrameTable table)
        {
            // Returning early on the same instance keeps the property handler from being attached
            // twice.
            if (m_Table == table)
                return;

            if (m_Table != null)
            {
                m_Table.Properties.PropertyChanged -= OnFrameTablePropertyChanged;
            }

            m_Table = table;
            Enabled = m_Table != null;

            // While the table is null this handler stays detached, so edits are ignored.
            // UpdateFrameQueryControl attaches it again for a non-null table.
            m_FrameQueryControl.QueryChanged -= OnQueryChanged;

            if (m_Table != null)
            {
                UpdateFrameQueryControl(m_Table.Properties.FrameQuery);
                m_Table.Properties.PropertyChanged += OnFrameTablePropertyChanged;
            }
        }
        #endregion

        #region Control event handlers
        /// <summary>
        /// Update the query control with a new frame query instance cloned from the given value
        /// </summary>
        private void UpdateFrameQueryControl(FrameQueryDataModel query)
        {
            // Assigning QueryModel may raise QueryChanged. Detaching here keeps a load from being
            // written back as an undoable command.
            m_FrameQueryControl.QueryChanged -= OnQueryChanged;

            try
            {
                // if no base default query, build a default selection on load
                if (query != null)
                {
                    // The control edits a copy, so the table's query changes only through a
                    // command.
                    m_FrameQueryControl.QueryModel = new FrameQueryDataModel(query);
                }
                else
                {
                    // A table without a query shows an empty And query.
                    FrameQueryDataModel emptyQuery = new FrameQueryDataModel(LogicalOperator.And);
                    m_FrameQueryControl.QueryModel = emptyQuery;
                }
            }
            finally
            {
                // Reattached in finally so a failing assignment does not leave user edits
                // unhandled.
                m_FrameQueryControl.QueryChanged += OnQueryChanged;
            }
        }

        /// <summary>
        /// Update query control in response to a frame table data change
        /// </summary>
        private void OnFrameTablePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "FrameQuery")
                return;

            var query = m_Table.Properties.FrameQuery;

            // A null query from the table leaves the control as it is.
            if (query == null)
                return;

            var currentQuery = m_FrameQueryControl.QueryModel as FrameQueryDataModel;
            // Skipping equal text keeps the model the user is editing in place.
            if (FrameTableProperties.IsSameFrameQueryText(query, currentQuery))
                return;

            UpdateFrameQueryControl(query);
        }

        /// <summary>
        /// Update the frame table data in response to a user change on the query control
        /// </summary>
        private void OnQueryChanged(object sender, EventArgs e)
        {
            if (m_Table == null)
                return;

            var query = m_FrameQueryControl.QueryModel as FrameQueryDataModel;

            // Invalid queries are not committed, and the table keeps its last accepted query.
            if (query == null || !query.IsValid)
                return;

            var oldQuery = m_Table.Properties.FrameQuery;
            if (FrameTableProperties.IsSameFrameQueryText(oldQuery, query))
                return;

            // A copy, so later edits in the control do not alter the value the command holds for
            // undo.
            var newQuery = new FrameQueryDataModel(query);

            var command = new ChangeCommand<FrameQueryDataModel>("FrameQueryDataModel", 
                                                                 "FrameQueryDataModel",
                                                                 "FrameQueryDataModel",
                                                                 "FrameQueryDataModel",
                                                                 newQuery,
                                                                 oldQuery);
            // Executing the command may raise FrameQuery on the table. Detaching stops that from
            // rebuilding the control mid-edit.
            m_Table.Properties.PropertyChanged -= OnFrameTablePropertyChanged;

            try
            {
                m_Table.TryExecuteCommand(command);
            }
            finally
            {
                // Reattached in finally so a failing command does not stop the view from following
                // later table changes.
                m_Table.Properties.PropertyChanged += OnFrameTablePropertyChanged;
            }
        }
        #endregion
    }
}
