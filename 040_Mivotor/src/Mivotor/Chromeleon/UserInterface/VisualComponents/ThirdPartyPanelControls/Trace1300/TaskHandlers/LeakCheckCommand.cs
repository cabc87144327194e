/*
 * Drives a leak check on a chosen inlet through instrument requests: reading and writing its
 * parameters, starting and stopping it, and polling its run status. A modal dialog is given this
 * command so it can make those calls. Every request locks the command, so calls from one instance
 * never overlap. Reads return the deserialized object, or null when there is no reply or the XML
 * cannot be parsed. Writes, starts and stops return true exactly when a reply came back, and
 * ignore what the reply contains.
 */
using System.Windows.Forms;

using Brimerel.GCMS;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Controls;
using Brimerel.GCMS.Hermes.Controls.InstControl;
using Brimerel.GCMS.Hermes.XmlRequest;

using Mivotor.Chromeleon.Help;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    public class LeakCheckCommand : Trace1300Command, ILeakCheckControl
    {
        /// <summary>
        /// Chains to the two-argument constructor first, then records the parent command in the
        /// inherited field.
        /// </summary>
        public LeakCheckCommand(Trace1300Command parentCommand, IInstrument instrument, ISymbol symbol)
            : this(instrument, symbol)
        {
            m_parentCommand = parentCommand;
        }

        public LeakCheckCommand(IInstrument instrument, ISymbol symbol)
            : base(instrument, symbol)
        {
        }
        
        public override void Execute()
        {
            using (var dialog = new LeakCheckDlg(this))
            {
                // Runs after the dialog is constructed but before it is shown, so it comes before
                // the user can act in the dialog.
                TakeControl();
                dialog.HelpButton = true;
                dialog.HelpRequested += (sender, hlpevent) =>
                {
                    ShowHelp(sender as System.Windows.Forms.Control, HelpTopicId.ePanel_Trace1300_LeakCheck);
                    // Marking the event handled keeps the help request from being passed on to
                    // parent controls.
                    hlpevent.Handled = true;
                };
                dialog.ShowDialog();
            }
        }

        public LeakCheckParams GetLeakCheckParams(InletLocation location)
        {
            lock (this)
            {
                LeakCheckParams result = null;
                // The inlet location alone is the request argument; a null reply skips
                // deserialization and returns null.
                string xml = this.ExecuteRequest(RequestType.GetLeakCheckParams, location);
                if (xml != null)
                {
                    try
                    {
                        // A parse failure is swallowed, so unreadable XML also yields null.
                        result = DataContractUtil.DeserializeString<LeakCheckParams>(xml);
                    }
                    catch { }
                }

                return result;
            }
        }

        public LeakCheckRunStatus GetLeakCheckRunStatus(InletLocation location)
        {
            lock (this)
            {
                LeakCheckRunStatus result = null;
                // Same request-then-deserialize pattern as the parameter read; null covers both no
                // reply and bad XML.
                string xml = this.ExecuteRequest(RequestType.GetLeakCheckRunStatus, location);
                if (xml != null)
                {
                    try
                    {
                        result = DataContractUtil.DeserializeString<LeakCheckRunStatus>(xml);
                    }
                    catch { }
                }

                return result;
            }
        }

        public bool SendLeakCheckParams(InletLocation location, LeakCheckParams info)
        {
            lock (this)
            {
                bool result = false;

                // Location and parameters are packed into one object because the request takes a
                // single argument.
                LeakCheckParamsData data = new LeakCheckParamsData(location, info);
                string xml = this.ExecuteRequest(RequestType.SendLeakCheckParams, data);
                // Success only means that some reply arrived; its contents are not inspected.
                result = (xml != null);

                return result;
            }
        }

        public bool StartLeakCheck(InletLocation location)
        {
            lock (this)
            {
                bool result = false;

                // True only when the request returned a reply; the reply text itself is discarded.
                string xml = this.ExecuteRequest(RequestType.StartLeakCheck, location);
                result = (xml != null);

                return result;
            }
        }

        public bool StopLeakCheck(InletLocation location)
        {
            lock (this)
            {
                bool result = false;

                // Mirrors the start request, with the same meaning of true and false.
                string xml = this.ExecuteRequest(RequestType.StopLeakCheck, location);
                result = (xml != null);

                return result;
            }
        }

    }
}
