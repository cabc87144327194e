using System;
using System.ComponentModel;
using System.Windows.Forms;

using Brimerel.GCMS.Hermes.Controls.Status;
using Brimerel.GCMS.Hermes;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    public partial class StatusForm : Form
    {
        /// <summary>
        /// The command used to generate the status.
        /// </summary>
        private ShowStatusCommand m_command;

        /// <summary>
        /// Empty constructor.
        /// Needed for design mode.
        /// </summary>
        public StatusForm()
        {
            this.InitializeComponent();
        }
    
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="command">The command.</param>
        public StatusForm(ShowStatusCommand command)
        {
            // The command is stored before InitializeComponent so it is set before any
            // designer-wired handler can run. The parameterless constructor leaves it null, and
            // every handler below dereferences it.
            m_command = command;
            
            this.InitializeComponent();

            // Buttons are wired only here, so a form built with the parameterless constructor
            // ignores main-panel clicks.
            mainStatusControl1.ButtonClicked += new System.EventHandler<Brimerel.GCMS.Hermes.Controls.Status.MainStatusControl.ButtonIDEventArgs>(mainStatusControl1_ButtonClicked);
        }
        
        /// <summary>
        /// Updates the status displayed in the form.
        /// </summary>
        private void UpdateStatus()
        {
            HermesStatus status = m_command.GetStatus();
            IStatusControl statusCtrl;
            foreach (TabPage tabPage in this.tabControl1.TabPages)
            {
                // Only the first child of each tab page is checked. A control added ahead of the
                // status control would drop that page from updates.
                statusCtrl = tabPage.Controls[0] as IStatusControl;
                if (null != statusCtrl)
                {
                    // A null status clears every page instead of leaving stale values from the
                    // last tick.
                    if (null != status)
                    {
                        statusCtrl.UpdateStatus(status);
                    }
                    else
                    {
                        statusCtrl.ClearStatus(true);
                    }
                }
            }
            
        }

        /// <summary>
        /// Occurs when a button is clicked in the main status control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void mainStatusControl1_ButtonClicked(object sender, Brimerel.GCMS.Hermes.Controls.Status.MainStatusControl.ButtonIDEventArgs e)
        {
            // IDs not listed are ignored. Start, Stop and the TCD zero commands report a false
            // result with a warning, while the dialog commands are not checked.
            switch (e.ButtonID)
            {
                case MainStatusControl.ButtonID.Start:
                    if (!m_command.SendStartKeyPress())
                    {
                        MessageBox.Show(Trace1300Resources.Error_SendCommand,
                            Trace1300Resources.DialogTitle,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case MainStatusControl.ButtonID.Stop:
                    if (!m_command.SendStopKeyPress())
                    {
                        MessageBox.Show(Trace1300Resources.Error_SendCommand,
                            Trace1300Resources.DialogTitle,                        
                           MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case MainStatusControl.ButtonID.Diag:
                    this.m_command.ShowDiagnostics();
                    break;
                case MainStatusControl.ButtonID.Leak:
                    this.m_command.ShowLeakCheck();
                    break;
                case MainStatusControl.ButtonID.Maintenance:
                    this.m_command.ShowMaintenanceDialog();
                    break;
                // The Powertrace button opens the column setup.
                case MainStatusControl.ButtonID.Powertrace:
                    this.m_command.ShowColumnSetup();
                    break;
                case MainStatusControl.ButtonID.ZeroFront:
                    if (!m_command.ZeroTCDFront())
                    {
                        MessageBox.Show(Trace1300Resources.Error_SendCommand,
                            Trace1300Resources.DialogTitle,                        
                           MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case MainStatusControl.ButtonID.ZeroBack:
                    if (!m_command.ZeroTCDBack())
                    {
                        MessageBox.Show(Trace1300Resources.Error_SendCommand,
                            Trace1300Resources.DialogTitle,                        
                           MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the Load event of the StatusForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void StatusForm_Load(object sender, EventArgs e)
        {
            // The designer raises Load without a command, so config and polling run only at
            // runtime.
            if (!this.DesignMode)
            {
                HermesConfig config = m_command.GetConfig();
                IStatusControl statusCtrl;

                foreach (TabPage tabPage in this.tabControl1.TabPages)
                {
                    statusCtrl = tabPage.Controls[0] as IStatusControl;
                    if (null != statusCtrl)
                    {
                        // Config is pushed once per page here; ticks only push status.
                        statusCtrl.SetConfig(config);
                        statusCtrl.ClearStatus(false);
                    }
                }

                // Update the values.
                UpdateStatus();

                // Start the timer to keep updating.
                this.timer1.Start();
            }
        }

        /// <summary>
        /// Handles the Tick event of the timer1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Windows Forms timer ticks run on the UI thread every 1000 ms, so a slow GetStatus
            // stalls the form.
            this.UpdateStatus();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.HelpButtonClicked"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs"/> that contains the event data.</param>
        protected override void OnHelpButtonClicked(CancelEventArgs e)
        {
            // The caption help button has no click position, so an empty point is passed.
            HelpEventArgs args = new HelpEventArgs(System.Drawing.Point.Empty);
            this.OnHelpRequested(args);
            // A handled help request cancels the default help-cursor mode.
            e.Cancel = args.Handled;
        }
    }
}
