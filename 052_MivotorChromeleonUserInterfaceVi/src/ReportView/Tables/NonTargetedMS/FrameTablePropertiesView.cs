/*
 * A properties-page user control that connects to a change command target through a
 * ChangeCommandTargetLink and reloads its FrameTableProperties whenever the target is set to a
 * different value or reports CommandTargetListChanged. Helpers find the frame table, either the
 * target itself or the target's "Table" status object, the report context and the environment.
 * Commands run only while the environment state is StudioRunning. Disposing detaches the control
 * by clearing the target, which drops the status subscription.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    internal partial class FrameTablePropertiesView : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// The link object is created on first use and kept for the control's lifetime; clearing
        /// the target only empties it.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget;
        private FrameTableProperties m_Properties;

        public FrameTablePropertiesView()
        {
            InitializeComponent();
        }

        public IChangeCommandTarget ChangeCommandTarget
        {
            get => m_CommandTarget?.CommandTarget;
            set
            {
                // Stays true in every case except reassigning the target the link already holds.
                bool setUp = true;
                if (value == null)
                {
                    // Clearing unsubscribes and empties the link but keeps it; Initialize still
                    // runs and sets the properties to null because the target is now null.
                    if (m_CommandTarget != null)
                    {
                        m_CommandTarget.StatusChanged -= OnCommandTargetStatusChanged;
                        m_CommandTarget.CommandTarget = null;
                    }
                }
                else if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTargetStatusChanged;
                }
                else
                {
                    // Removing before adding keeps exactly one subscription, even if the handler
                    // was already attached.
                    setUp = (m_CommandTarget.CommandTarget != value);
                    if (setUp)
                    {
                        m_CommandTarget.CommandTarget = value;
                        m_CommandTarget.StatusChanged -= OnCommandTargetStatusChanged;
                        m_CommandTarget.StatusChanged += OnCommandTargetStatusChanged;
                    }
                }

                if (setUp)
                {
                    HandleCommandTargetChanged();
                }
            }
        }

        protected FrameTableProperties Properties
        {
            [DebuggerStepThrough]
            get => m_Properties;
        }

        protected virtual void HandleCommandTargetChanged()
        {
            Initialize();
        }

        protected virtual void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            switch (e.StatusId)
            {
                case "CommandTargetListChanged":
                    Initialize();
                    break;
            }
        }

        private void Initialize()
        {
            // Without a target the properties become null.
            m_Properties = ChangeCommandTarget?.QueryStatusObject<FrameTableProperties>("TableProperties");
        }

        protected FrameTable GetTable()
        {
            FrameTable result = null;
            var target = ChangeCommandTarget;
            if (target == null)
                return result;
            // The target may itself be the table; otherwise it is asked for its "Table" status
            // object, and anything other than a FrameTable gives null.
            result = target as FrameTable;
            if (result != null)
                return result;

            var table = target.QueryStatusObject<EditableColumnsReportTable>("Table");
            result = table as FrameTable;
            return result;
        }

        protected IReportObject GetReportContext()
        {
            var result = ChangeCommandTarget?.QueryStatusObject<IReportObject>("ReportContext");
            return result;
        }

        protected Frame.IDataPresentationEnvironment GetEnvironment()
        {
            // No null check on the target here; TryExecuteCommand tests the target before calling
            // this.
            var result = ChangeCommandTarget.QueryStatusObject<Frame.IDataPresentationEnvironment>("Environment");
            return result;
        }

        protected void TryExecuteCommand(IChangeCommand command)
        {
            if (command == null)
                return;
            var environment = ChangeCommandTarget != null ? GetEnvironment() : null;
            var state = environment?.State;
            // A missing environment or any state other than StudioRunning silently drops the
            // command.
            if (state == null || state.EnvironmentState != Frame.EnvironmentState.StudioRunning)
                return;
            ChangeCommandTarget.TryExecuteCommandAndReportErrors(command);
        }

        protected virtual void DisposeUserControl()
        {
            if (ChangeCommandTarget != null)
            {
                // Setting null goes through the clearing branch of the setter, which removes the
                // status handler.
                ChangeCommandTarget = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeUserControl();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
