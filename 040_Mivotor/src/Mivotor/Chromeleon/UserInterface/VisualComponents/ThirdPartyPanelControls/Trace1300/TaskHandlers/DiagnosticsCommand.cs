/*
 * Fetches diagnostics and run-log data from an instrument as XML and deserializes it into typed
 * objects. It also opens a modal dialog that is given this command so it can make those calls.
 * Each fetch locks the command, so requests from one instance run one at a time. Any failure,
 * whether no reply or unreadable XML, comes back as null rather than as an exception.
 */
using System.Windows.Forms;

using Brimerel.GCMS;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Controls;
using Brimerel.GCMS.Hermes.Controls.InstControl;
using Brimerel.GCMS.Hermes.XmlRequest;

using Mivotor.Chromeleon.Help;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    public class DiagnosticsCommand : Trace1300Command, IDiagnosticsControl
    {
        /// <summary>
        /// Chains to the two-argument constructor first, so the base is set up before the parent
        /// command is stored in the inherited field.
        /// </summary>
        public DiagnosticsCommand(Trace1300Command parentCommand, IInstrument instrument, ISymbol symbol)
            : this(instrument, symbol)
        {
            m_parentCommand = parentCommand;
        }

        public DiagnosticsCommand(IInstrument instrument, ISymbol symbol)
            : base(instrument, symbol)
        {
        }
        
        public Diagnostics GetDiagnostics()
        {
            lock (this)
            {
                Diagnostics result = null;
                // A null reply means the request produced nothing, so deserialization is skipped
                // and the method returns null.
                string xml = this.ExecuteRequest(RequestType.GetDiagnostics, null);
                if (xml != null)
                {
                    try
                    {
                        // Malformed XML throws here, and the empty catch turns that into a null
                        // result too, so callers must check for null.
                        result = DataContractUtil.DeserializeString<Diagnostics>(xml);
                    }
                    catch { }
                }

                return result;
            }
        }

        public RunLogEntry[] GetRunLog()
        {
            lock (this)
            {
                RunLogEntry[] result = null;
                string xml = this.ExecuteRequest(RequestType.GetRunLog, null);
                if (xml != null)
                {
                    try
                    {
                        result = DataContractUtil.DeserializeString<RunLogEntry[]>(xml);
                    }
                    catch { }
                }

                return result;
            }
        }

        public override void Execute()
        {
            using (var dialog = new DiagnosticsDlg(this))
            {
                // Runs after the dialog is constructed but before it is shown modally.
                TakeControl();
                dialog.HelpButton = true;
                dialog.HelpRequested += (sender, hlpevent) =>
                {
                    ShowHelp(sender as System.Windows.Forms.Control, HelpTopicId.ePanel_Trace1300_Diagnostics);
                    // Marking the event handled stops WinForms from passing the help request on to
                    // parent controls.
                    hlpevent.Handled = true;
                };
                dialog.ShowDialog();
            }
        }
    }
}
