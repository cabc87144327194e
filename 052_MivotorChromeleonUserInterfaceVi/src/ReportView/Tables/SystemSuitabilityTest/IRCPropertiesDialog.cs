/*
 * Base user control for IRC table property pages. It tracks a change-command target and reads
 * IRCReportTableProperties from it. A target change, or a "TableProperties" or
 * "CommandTargetListChanged" status, calls UpdateAllControls, which is empty here for subclasses
 * to override.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    internal partial class IRCPropertiesDialog : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// A single link object: the constructor subscribes to its StatusChanged once, and the
        /// setter only swaps its CommandTarget.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget = new ChangeCommandTargetLink(null);

        public IRCPropertiesDialog()
        {
            InitializeComponent();
            m_CommandTarget.StatusChanged += CommandTarget_StatusChanged;
        }

        protected IRCReportTableProperties Properties
        {
            // Queried anew on each read, so it reflects the current target.
            get { return ((IChangeCommandTarget)m_CommandTarget).QueryStatusObject<IRCReportTableProperties>("Properties"); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_CommandTarget.CommandTarget; }
            set
            {
                m_CommandTarget.CommandTarget = value;
                // Refreshes after every assignment, including null.
                OnCommandTargetChanged();
            }
        }

        protected virtual void OnCommandTargetChanged()
        {
            UpdateAllControls();
        }

        private void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
            {
                UpdateAllControls();
            }
        }

        protected virtual void UpdateAllControls()
        {
        }
    }
}
