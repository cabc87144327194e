/*
 * Lets the user pick a discovery location in an embedded DiscoveryLocator and apply it. Apply
 * disables the controls and asks the locator to confirm the changes. Depending on the change type,
 * the form either hands control back for correction, switches the source to an alias in place, or
 * starts a PublishersMover in the background and writes its status lines to the read-only rich
 * text box. The mover's completion callback turns the controls back on, resets the locator on
 * success and restores the cursor. Two retry/cancel prompts are handed to the mover for when a
 * queue or other applications are running.
 */
namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    using Mivotor.Chromeleon.Discovery.Client;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
    using Mivotor.Common.Controls;
    using Mivotor.Common.Utilities;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Syncfusion.Windows.Forms;
    using Syncfusion.Windows.Forms.Tools;

    public partial class LocatorForm : Form
    {
        #region Constructor
        public LocatorForm()
        {
            InitializeComponent();

            // Keeps the Apply button in step with every edit made in the locator.
            m_DiscoveryLocator.DiscoveryLocationChanged += OnDiscoveryLocationChanged;
        }
        #endregion

        #region Event Handlers
        private void OnDiscoveryLocationChanged(object sender, DataEventArgs<DiscoveryLocation> args)
        {
            // Location must change and the path type must be push or pull

            m_ButtonApply.Enabled = (!args.Data.Equals(m_DiscoveryLocator.DiscoveryAccess.Source)) &&
                                    (args.Data.ReceivingPush || args.Data.Polling);
        }

        /// <summary>
        /// Given to the mover as its QueueRunningHandler, which receives this result; Button2 makes
        /// Cancel the default button, so Enter does not retry.
        /// </summary>
        private DialogResult QueueRunningHandler()
        {
            return MessageBox.Show(this,
                                   Resources.QueueRunningMessage,
                                   Resources.QueueRunningCaption,
                                   MessageBoxButtons.RetryCancel,
                                   MessageBoxIcon.Warning,
                                   MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// Picks the first usable name: a resource string keyed by the process name, then the main
        /// window title, then the raw process name. A process with no resource entry and an empty
        /// title is shown by its process name.
        /// </summary>
        private string ApplicationName(Process process)
        {
            string name = string.Empty;

            string processName = Resources.ResourceManager.GetString(process.ProcessName);

            if (processName != null)
            {
                name = processName;
            }
            else
            {
                name = process.MainWindowTitle;

                if (string.IsNullOrEmpty(name))
                {
                    name = process.ProcessName;
                }
            }

            return name;
        }

        private DialogResult ApplicationsRunningHandler(System.Collections.Generic.IEnumerable<Process> processes)
        {
            // The message format gets the delimited list of application names and a newline as its
            // two arguments.
            return MessageBox.Show(this,
                                   string.Format(CultureInfo.CurrentCulture,
                                                 Resources.ApplicationsRunningMessage,
                                                 processes.Select(ApplicationName).ToDelimitedString(),
                                                 Environment.NewLine),
                                   Resources.ApplicationsRunningCaption,
                                   MessageBoxButtons.RetryCancel,
                                   MessageBoxIcon.Warning,
                                   MessageBoxDefaultButton.Button2);
        }


        private void OnApply(object sender, EventArgs e)
        {
            m_RichTextBox.Clear();

            // All three controls are disabled before ConfirmChanges, so Apply cannot be clicked
            // again while it runs; each case below decides what comes back.
            m_DiscoveryLocator.Enabled = false;
            m_ButtonApply.Enabled = false;
            m_ButtonCancel.Enabled = false;

            var changeType = m_DiscoveryLocator.ConfirmChanges();

            switch (changeType)
            {
                default:
                    break;

                // The controls stay disabled and the wait cursor stays on until
                // OnDomainSwitchCompleted runs on completion.
                case DiscoveryLocator.ChangeType.Valid:
                    Cursor = Cursors.WaitCursor;

                    var mover = new PublishersMover()
                    {
                        QueueRunningHandler = QueueRunningHandler,
                        ApplicationsRunningHandler = ApplicationsRunningHandler
                    };
                    mover.StatusChanged += OnMoverStatusChanged;
                    mover.StartAsync(m_DiscoveryLocator.DiscoveryLocation, OnDomainSwitchCompleted);
                    break;

                // Apply stays disabled here and only returns through a later
                // DiscoveryLocationChanged.
                case DiscoveryLocator.ChangeType.Invalid:
                    m_DiscoveryLocator.Enabled = true;
                    m_ButtonCancel.Enabled = true;

                    m_DiscoveryLocator.Focus();
                    break;

                // No background work is started: the source is switched to the alias right away
                // and the Completed description is written to the log.
                case DiscoveryLocator.ChangeType.Alias:
                    string message = string.Format(CultureInfo.CurrentCulture, Resources.ChangingToAlias, m_DiscoveryLocator.DiscoveryAccess.Source.Path, m_DiscoveryLocator.DiscoveryLocation.Path);
                    m_RichTextBox.AppendText(message + Environment.NewLine);

                    m_DiscoveryLocator.DiscoveryAccess.Source = m_DiscoveryLocator.DiscoveryLocation;

                    m_RichTextBox.AppendText(DiscoveryConnectionManager.Progress.Completed.GetEnumDescription());
                    m_DiscoveryLocator.Enabled = true;
                    m_ButtonCancel.Enabled = true;
                    
                    m_ButtonCancel.Focus();
                    break;

                // Both change types start the mover without a path change, using the same handlers
                // and completion callback as the Valid case.
                case DiscoveryLocator.ChangeType.OrgUnit:
                case DiscoveryLocator.ChangeType.ClientUpdates:
                    Cursor = Cursors.WaitCursor;

                    var publishersMover = new PublishersMover()
                    {
                        QueueRunningHandler = QueueRunningHandler,
                        ApplicationsRunningHandler = ApplicationsRunningHandler
                    };
                    publishersMover.StatusChanged += OnMoverStatusChanged;
                    publishersMover.StartWithoutPathChangeAsync(m_DiscoveryLocator.DiscoveryLocation, OnDomainSwitchCompleted);
                    break;
            }
        }

        private void OnDomainSwitchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Any exception while reading or casting e.Result maps to Failed, including the one
            // RunWorkerCompletedEventArgs throws when the worker ended with an error.
            var status = MethodWrapper.Invoke(() => (DiscoveryConnectionManager.Progress)e.Result, exception => DiscoveryConnectionManager.Progress.Failed);

            if (DiscoveryConnectionManager.Progress.Completed == status)
            {
                // The locator is reset only after a successful switch, so a failed attempt keeps
                // the user's entries.
                m_DiscoveryLocator.Reset();
            }

            m_DiscoveryLocator.Enabled = true;
            m_ButtonCancel.Enabled = true;
            // Unlike OnDiscoveryLocationChanged, this only checks that the location still differs
            // from the source, not the push or polling flags.
            m_ButtonApply.Enabled = !m_DiscoveryLocator.DiscoveryLocation.Equals(m_DiscoveryLocator.DiscoveryAccess.Source);
            Cursor = Cursors.Arrow;
        }

        private void OnMoverStatusChanged(object sender, DataEventArgs<string> e)
        {
            // Each status message goes on its own line of the log.
            m_RichTextBox.AppendText(e.Data + Environment.NewLine);
        }

        private void OnCancel(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lets the locator validate its active control when Return or Enter is pressed.
        /// </summary>
        /// <param name="msg">Passed to base implementation.</param>
        /// <param name="keyData">The pressed keys.</param>
        /// <returns>The result of the base implementation.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only a bare Enter key counts, because keyData includes modifier keys.
            if (keyData == Keys.Enter || keyData == Keys.Return)
            {
                if (m_DiscoveryLocator.ShouldActiveControlValidateOnEnter)
                {
                    m_DiscoveryLocator.ValidateOnEnter();
                }
            }

            // The key is always passed on, so the form's AcceptButton still fires after
            // validation.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region Protected Interface to Base Class Overrides
        protected override void Dispose(bool disposing)
        {
            // components holds the container-owned parts, such as the background panel and the
            // help provider.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
