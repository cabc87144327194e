/*
 * Shows the ShowTubesOutsideFractions flag of an integration report table as a check box inside a
 * property page. The control keeps a ChangeCommandTargetLink, created the first time
 * ChangeCommandTarget is set and reused afterwards. The link's StatusChanged event, and every new
 * target assignment, reload the check box from the "IntegrationTableProperties" status object. A
 * user change sends a command with the new and old values unless the two already match.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Tube
{
    internal partial class TubeReportTablePropertiesControl : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// Null until ChangeCommandTarget is first assigned. After that only its CommandTarget is
        /// swapped, so StatusChanged is subscribed exactly once.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget;

        #region Constructor
        public TubeReportTablePropertiesControl()
        {
            InitializeComponent();
            // No link exists yet, so TableProperties is null here and the check box keeps its
            // designer state.
            UpdateAllControls();
        }
        #endregion

        #region Public Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_CommandTarget == null ? null : m_CommandTarget.CommandTarget;
            }
            set
            {
                if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTargetStatusChanged;
                }
                else
                {
                    m_CommandTarget.CommandTarget = value;
                }
                // Reloads the check box after every assignment, including an assignment of null.
                OnCommandTargetChanged();
            }
        }
        #endregion

        #region Private Properties
        private IntegrationReportTableProperties TableProperties
        {
            get
            {
                // Queries through the link rather than directly through the target.
                return m_CommandTarget == null ? null : m_CommandTarget.QueryStatusObject<IntegrationReportTableProperties>("IntegrationTableProperties");
            }
        }


        private void UpdateAllControls()
        {
            IntegrationReportTableProperties tableProperties = TableProperties;
            if (tableProperties is null)
                return;

            m_TubesOutsideFractionsCheckBox.Checked = tableProperties.ShowTubesOutsideFractions;
        }

        #endregion

        #region Command Implementation
        /// <summary>
        /// Unlike the ribbon strip, this control does not react to the id
        /// "IntegrationTableProperties"; it reloads only on the two ids below.
        /// </summary>
        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            switch (e.StatusId)
            {
                case "TableProperties":
                case "CommandTargetListChanged":
                    UpdateAllControls();
                    break;
            }
        }

        private void OnCommandTargetChanged()
        {
            UpdateAllControls();
        }
        #endregion

        #region Designer Event Implementation
        private void OnTubesOutsideFractionsCheckBoxCheckStateChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget is null)
                return;

            var tableProperties = TableProperties;
            if (tableProperties is null)
                return;

            // Stops the echo caused by UpdateAllControls setting Checked, so reloading never sends
            // a command.
            if (tableProperties.ShowTubesOutsideFractions == m_TubesOutsideFractionsCheckBox.Checked)
            {
                return;
            }

            // Passes the new check state first, then the property's current value.
            var changes = IntegrationReportTableCommands.BuildShowTubesOutsideFractionsCommand(m_TubesOutsideFractionsCheckBox.Checked, tableProperties.ShowTubesOutsideFractions);
            ChangeCommandTarget.TryExecuteCommand(changes);
        }

        #endregion

    }
}
