/*
 * Base user control for report table property dialogs that refreshes itself from a command target.
 * The target is held in a ChangeCommandTargetLink. Setting it, or a status change of
 * "TableProperties" or "CommandTargetListChanged", calls the virtual UpdateAllControls, which
 * subclasses override to read Properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    /// <summary>
    /// The base class for all Report Object's Properties Dialogs.
    /// </summary>
    internal class PropertiesDialog : UserControl, IObjectWithChangeCommandTarget
    {
        private IContainer components;
        /// <summary>
        /// Created with a null target and kept for the control's lifetime, so the StatusChanged
        /// subscription made in the constructor stays on the same link object when the target
        /// changes.
        /// </summary>
        private readonly ChangeCommandTargetLink m_CommandTarget = new ChangeCommandTargetLink(null);

        public PropertiesDialog()
        {
            InitializeComponent();

            m_CommandTarget.StatusChanged += CommandTarget_StatusChanged;
        }

        /// <summary>
        /// Provides access to the Report Object's Properties which show up in the Properties Window.
        /// </summary>
        protected ReportTableProperties Properties
        {
            // Queried from the command target under the status id "Properties" on every access,
            // not cached.
            get
            {
                return m_CommandTarget.QueryStatusObject<ReportTableProperties>("Properties");
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_CommandTarget.CommandTarget;
            }
            set
            {
                // The target is stored before OnCommandTargetChanged runs, so overrides see the
                // new target.
                m_CommandTarget.CommandTarget = value;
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

        /// <summary>
        /// Empty by default, and subclasses fill their controls here.
        /// </summary>
        protected virtual void UpdateAllControls()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PropertiesDialog));
            SuspendLayout();
            // 
            // PropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "PropertiesDialog";
            ResumeLayout(false);
        }
    }
}
