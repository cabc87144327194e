/*
 * Drives the GC status dialog through one command object. Execute hands this command to a
 * StatusForm, calls TakeControl and shows the form modally; the public methods give status,
 * configuration, key presses and TCD zeroing. Replies come back as XML strings: status and
 * configuration are read into typed objects, null standing for no reply or an unreadable one,
 * while key presses and zeroing report only whether a reply came. Each request runs under a lock
 * on this object so two never overlap. The Show methods open the other task dialogs as new
 * commands with this one as their parent.
 */
using Brimerel.GCMS;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.XmlRequest;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    /// <summary>
    /// Opens the status dialog of the GC. Its buttons send key presses and TCD zeroing, or open the other task
    /// dialogs as commands of their own with this one as their parent.
    /// </summary>
    public class ShowStatusCommand : Trace1300Command
    {
        public ShowStatusCommand(IInstrument instrument, ISymbol symbol)
            : base(instrument, symbol)
        {
        }

        public override void Execute()
        {
            // The form is disposed when ShowDialog returns, even if it throws.
            using (var form = new StatusForm(this))
            {
                // Called after the form exists but before it is shown.
                TakeControl();
                form.HelpButton = true;
                // Handling help here and marking it handled keeps the form's own help behaviour
                // from also running.
                form.HelpRequested += (sender, hlpevent) =>
                {
                    ShowHelp(sender as System.Windows.Forms.Control, HelpTopicId.ePanel_Trace1300_GeneralControl);
                    hlpevent.Handled = true;
                };
                // Blocks until the dialog closes.
                form.ShowDialog();
            }
        }

        public HermesStatus GetStatus()
        {
            // Locking on this object serialises all requests made through it, so a status poll and
            // a button press cannot interleave their request/reply exchanges.
            lock (this)
            {
                return Deserialize<HermesStatus>(ExecuteRequest(RequestType.STATUS_REQUEST, null));
            }
        }

        public HermesConfig GetConfig()
        {
            lock (this)
            {
                return Deserialize<HermesConfig>(ExecuteRequest(RequestType.CONFIG_REQUEST, null));
            }
        }

        public bool SendStartKeyPress()
        {
            lock (this)
            {
                // The reply's content is ignored: any non-null reply counts as success, and null
                // as failure.
                return ExecuteRequest(RequestType.START_REQUEST, null) != null;
            }
        }

        public bool SendStopKeyPress()
        {
            lock (this)
            {
                return ExecuteRequest(RequestType.STOP_REQUEST, null) != null;
            }
        }

        public bool ZeroTCDFront()
        {
            lock (this)
            {
                // Front and back zeroing send the same request and differ only in the location
                // argument.
                return ExecuteRequest(RequestType.TCD_ZERO_REQUEST, Location.Front) != null;
            }
        }

        public bool ZeroTCDBack()
        {
            lock (this)
            {
                // "Back" maps to Location.Rear.
                return ExecuteRequest(RequestType.TCD_ZERO_REQUEST, Location.Rear) != null;
            }
        }

        public void ShowDiagnostics()
        {
            // Runs outside the lock. The new command gets this one as parent plus the same
            // instrument and device symbol.
            new DiagnosticsCommand(this, m_instrument, m_deviceSymbol).Execute();
        }

        public void ShowLeakCheck()
        {
            new LeakCheckCommand(this, m_instrument, m_deviceSymbol).Execute();
        }

        public void ShowMaintenanceDialog()
        {
            new MaintenanceCommand(this, m_instrument, m_deviceSymbol).Execute();
        }

        public void ShowColumnSetup()
        {
            new ColumnEvalCommand(this, m_instrument, m_deviceSymbol).Execute();
        }

        /// <summary>The reply's data, or null when there is none or it cannot be read.</summary>
        private static T Deserialize<T>(string xml) where T : class
        {
            try
            {
                // A null reply short-circuits to null without calling the deserializer.
                return xml != null ? DataContractUtil.DeserializeString<T>(xml) : null;
            }
            catch
            {
                // Any exception while reading the XML becomes null, so callers cannot tell a
                // malformed reply from a missing one.
                return null;
            }
        }
    }
}
