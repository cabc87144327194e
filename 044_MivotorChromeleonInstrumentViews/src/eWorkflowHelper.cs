/*
 * Opens procedure wizards and the procedure manager form for an instrument. StartWizard by URI
 * loads the item from ItemCache and hands it to the IProcedure overload. That overload maps the
 * procedure's state to a privilege id, checks it, and shows the wizard modally. Afterwards it may
 * queue the created sequence and force the queue to start. StartManager lists the procedure URIs
 * for the instrument through the lazily cached discovery access, resolves each one with
 * GetProcedure, and shows the manager form with those that resolved.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls;
using Mivotor.Chromeleon.VisualComponents;
using Mivotor.Chromeleon.VisualComponents.Procedures;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public static class eWorkflowHelper
    {
        #region Fields

        private static IDiscoveryAccess m_DiscoveryAccess;

        #endregion

        #region Properties

        /// <summary>
        /// Fetches the shared discovery instance on first use and keeps it in the static field for
        /// later calls.
        /// </summary>
        private static IDiscoveryAccess DiscoveryAccess
        {
            get
            {
                if (m_DiscoveryAccess == null)
                    m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance;
                return m_DiscoveryAccess;
            }
        }

        #endregion

        #region Public Methods

        public static void StartWizard(IWin32Window owner, Uri eWorkflowUri, IInstrument instrument)
        {
            try
            {
                // The cast gives null when the cached item is not a procedure, and then nothing is
                // shown; only DataException is caught here, so other failures from the cache reach
                // the caller.
                var procedure = ItemCache.GetItem(eWorkflowUri) as IProcedure;
                if (procedure != null)
                    StartWizard(owner, procedure, instrument);
            }
            catch (DataException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, owner as Form, ErrorReportMode.SuppressAndContinue);
            }
        }

        public static void StartWizard(IWin32Window owner, IProcedure eWorkflow, IInstrument instrument)
        {
            if (eWorkflow == null)
                return;

            string privilege;
            // Each lifecycle state needs its own privilege; any state not listed returns without a
            // wizard and without a message.
            switch (eWorkflow.State)
            {
                case ProcedureState.InDevelopment:
                    privilege = "RunEWorkflowInDevelopment";
                    break;
                case ProcedureState.ReadyForUse:
                    privilege = "RunEWorkflowReadyForUse";
                    break;
                case ProcedureState.ApprovedForUse:
                    privilege = "ExecuteEWorkflow";
                    break;
                case ProcedureState.Retired:
                    privilege = "RunEWorkflowRetired";
                    break;
                default:
                    return;
            }

            // A failed check has already shown its message inside CheckPrivilege, so this just
            // returns.
            if (!CheckPrivilege(privilege))
                return;

            try
            {
                using (var wizard = new ProcedureWizard(eWorkflow, instrument))
                {
                    wizard.ShowDialog(owner);

                    // Queuing needs all four conditions: a sequence was created, the user chose to
                    // run it, the connection is Ready and the queue accepts items; otherwise the
                    // sequence is only created.
                    if (wizard.CreatedSequence != null &&
                        wizard.RunSequenceAfterCreation &&
                        instrument.Connection == Progress.Ready &&
                        instrument.QueueItemsReady)
                    {
                        instrument.QueueControl.AddQueueItem(wizard.CreatedSequence.Url);
                        instrument.QueueControl.ForceSequenceQueueStart(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building, showing or queuing is reported as a message only
                // and is not passed on to the caller.
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageOnly);
            }
        }
       
        public static void StartManager(IWin32Window owner, IInstrument instrument)
        {
            var eworkflowUris = ProcedureUriList.GetProceduresForInstrument(DiscoveryAccess, instrument.ApplicationUri, false).SafeToList(false);
            // GetProcedure returns null for URIs that are not cached or are not procedures, and
            // the Where drops them, so the form gets only resolved procedures.
            var eworksflows = eworkflowUris.Select(uri => GetProcedure(uri))
                                                .Where(procedure => null != procedure).ToList();
            using (var managerForm = new eWorkflowManagerForm(eworksflows, instrument, "a;sldjfa;sljdfs;"))
            {
                managerForm.ShowDialog(owner);
            }
        }

        internal static IProcedure GetProcedure(Uri uri)
        {
            IDataItem dataItem;
            // TryGetItem lets an unknown URI give null instead of throwing.
            if (ItemCache.TryGetItem(uri, out dataItem))
                return dataItem as IProcedure;
            else
                return null;
        }

        public static bool CheckPrivilege(string privilegeId)
        {
            // With user mode off, every privilege counts as granted.
            bool privileged = true;
            if (LogonData.IsUserModeEnabled)
            {
                try
                {
                    LogonData.CheckPrivilege(privilegeId);
                }
                catch (MissingPrivilegeException ex)
                {
                    privileged = false;
                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageOnly);
                }
            }
            return privileged;
        }

        public static bool ContainsAssociatedInstrument(IProcedure procedure, IInstrument currentInstrument)
        {
            // True if any associated instrument's address matches the current instrument's
            // application URI; a procedure with no associated instruments gives false.
            return procedure.SequenceDefinition.AssociatedInstruments.Any(instrument => InstrumentUri.IsUriMatch(instrument.Address, currentInstrument.ApplicationUri));
        }

        #endregion
              
    }
}
