/*
 * Provides a wizard page where the user picks an online instrument and, on Next, connects to it,
 * snapshots its symbols into the shared run context and resolves an inject device. The list is
 * narrowed to the instruments associated with the procedure when it lists any. Initialize must run
 * first: it stores the context, hooks the wizard's BeforeNext event, disables Next and installs
 * the list filter. Selecting a row keeps the instrument in the read-only text box's Tag and
 * enables Next. On Next, TryNext and ApplyInjectDevice decide whether the wizard leaves this page,
 * and navigation is cancelled on any failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Provides a <see cref="WizardControlBase"/> to select an online instrument
    /// for the procedure to run against.
    /// </summary>
    public partial class InstrumentConfiguration : WizardControlBase, IProcedureWizardControl
    {
        /// <summary>
        /// Default constructor for the InstrumentConfiguration wizard page
        /// </summary>
        public InstrumentConfiguration()
        {
            InitializeComponent();

            // Sizes the only visible column, the instrument name, to its content.
            m_InstrumentSelectorListView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            // Clears the designer text so no status message shows until a connection attempt sets
            // one.
            m_ConnectionLabel.Text = string.Empty;
        }

        #region Wizard

        /// <summary>
        /// Gets the wizard page title visible in the bold header of the page.
        /// </summary>
        public override string Title
        {
            get
            {
                return Resources.InstrumentConfigurationTitle;
            }
        }

        /// <summary>
        /// Gets the wizard page description visible under the bold header of the page.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.InstrumentConfigurationDescription;
            }
        }

        #endregion // Wizard

        #region Implementation

        /// <summary>
        /// Set by Initialize and read by every handler below, so they rely on Initialize having
        /// run.
        /// </summary>
        private IProcedureRunContext m_Context;
        /// <summary>
        /// Set by CheckContext and read by FilterInstruments each time the list applies its filter.
        /// </summary>
        private bool m_UseInstrumentFilter = false;

        /// <summary>
        /// Returns true only when the instrument's symbol table is readable and an inject device
        /// was resolved. The context's instrument and snapshot are replaced only when the
        /// ApplicationUri differs, so going Next again with the same instrument keeps the earlier
        /// snapshot.
        /// </summary>
        private bool TryNext(IInstrument instrument)
        {
            bool eventHandled = false;

            if (instrument.SymbolTable != null)
            {
                m_ConnectionLabel.Text = string.Empty;

                // #1193 c) instrument could be still the current one
                if ((m_Context.SelectedInstrument == null) ||
                    ((m_Context.SelectedInstrument != null) &&
                     (m_Context.SelectedInstrument.ApplicationUri != instrument.ApplicationUri)))
                {
                    m_Context.Log.Info("Instrument changed");

                    m_Context.SelectedInstrument = instrument;

                    // the procedure should not be aware of any runtime instrument
                    // to avoid side effects which could happen with a live symbol table
                    // we create an offline symbol table.
                    m_Context.SymbolTableSnapshot = instrument.SymbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;
                }

                // If this fails, the context already holds the new instrument and snapshot, but
                // the page shows a message and navigation is cancelled.
                if (ApplyInjectDevice() == true)
                {
                    eventHandled = true;
                }
                else
                {
                    m_ConnectionLabel.Text = Resources.NoInjectDeviceSelected;
                }
            }
            else
            {
                // A null symbol table leaves the context untouched and keeps the wizard on this
                // page.
                m_ConnectionLabel.Text = Resources.SymbolsUnavailable;
                m_Context.Log.Error($"Instrument not available");
            }

            return eventHandled;
        }

        /// <summary>
        /// Enables filtering only when the procedure's sequence definition lists at least one
        /// associated instrument.
        /// </summary>
        private void CheckContext()
        {
            m_UseInstrumentFilter = m_Context.Procedure.SequenceDefinition.AssociatedInstruments.Count > 0;

            if (m_UseInstrumentFilter)
            {
                m_Context.Log.Info("Procedure contains associated instruments - so the instrument view will be filtered");
            }

            // always apply a filter
            m_InstrumentSelectorListView.Filter.Match = FilterInstruments;
        }

        /// <summary>
        /// An instrument passes only if both its name and server name equal one associated entry;
        /// for example, an entry for LC1 on server S1 keeps LC1 on S1 but hides LC1 on S2.
        /// </summary>
        private bool FilterInstruments(IInstrument inst)
        {
            if (m_UseInstrumentFilter)
            {
                var associatedInstrument
                    = m_Context.Procedure.SequenceDefinition.AssociatedInstruments
                                              .FirstOrDefault(assInst => assInst.InstrumentName.Equals(inst.Name)
                                                                         && assInst.InstrumentServerName.Equals(inst.ServerName));

                // filter all instruments NOT associated with the procedure
                if (associatedInstrument != null)
                {
                    return true;
                }

                return false;
            }
            else
            {
                //no filter
                return true;
            }
        }

        /// <summary>
        /// Resolves SelectedInjectDevice from the snapshot. Zero devices counts as success with a
        /// null device, one device is taken as is, and two or more open a modal selection dialog.
        /// It returns false only when there is no snapshot or the user does not confirm the dialog.
        /// </summary>
        private bool ApplyInjectDevice()
        {
            if (m_Context.SymbolTableSnapshot != null)
            {
                List<IDevice> injectDevices = DeviceHelper.GetInjectDevices(m_Context.SymbolTableSnapshot, DeviceHelper.InjectDeviceRequirement.NoAutosamplerSupport | DeviceHelper.InjectDeviceRequirement.NoManualInject).ToList();

                if (injectDevices.Count() > 0)
                {
                    if (injectDevices.Count() == 1)
                    {
                        m_Context.SelectedInjectDevice = injectDevices.First();
                        return true;
                    }
                    else
                    {
                        using (var inject = new InjectDeviceSelection(injectDevices.ToList()))
                        {
                            if (inject.ShowDialog(this) == DialogResult.OK)
                            {
                                m_Context.SelectedInjectDevice = inject.SelectedInjectDevice;
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    m_Context.Log.Info("No inject device available");
                    m_Context.SelectedInjectDevice = null;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The wizard raises BeforeNext for every page, so this handler acts only while this page
        /// is current. Setting e.Cancel keeps the wizard here when no instrument was chosen, the
        /// connection dialog is not OK, or TryNext fails.
        /// </summary>
        private void OnWizardControlBeforeNext(object sender, CancelEventArgs e)
        {
            if (m_Context.WizardControl.SelectedWizardPage == WizardPage)
            {
                bool isEventHandled = false;

                if (m_SelectedOnlineInstrument.Tag is IInstrument instrument)
                {
                    using (var instrumentConnector = new InstrumentConnectionProgressDialog())
                    {
                        // Connects with only symbol table read access, which is all TryNext needs
                        // to build the offline snapshot.
                        var dlgResult = instrumentConnector.Connect(this, instrument.ServerName,
                            instrument.Name, ConnectionRequirements.SymbolTableRead);

                        if (dlgResult == DialogResult.OK)
                        {
                            // TryNext reports success, so its result is inverted into the cancel
                            // flag.
                            isEventHandled = !TryNext(instrumentConnector.ConnectedInstrument);
                        }
                        else
                        {
                            isEventHandled = true;
                        }
                    }
                }
                else
                {
                    isEventHandled = true;
                }

                e.Cancel = isEventHandled;
            }
        }

        private void OnInstrumentSelectorListViewSelectedIndexChanged(object sender, EventArgs e)
        {
            // A deselection leaves the previous Tag and Next state, so the last chosen instrument
            // still applies.
            if (m_InstrumentSelectorListView.SelectedInstrument != null)
            {
                m_SelectedOnlineInstrument.Text = m_InstrumentSelectorListView.SelectedInstrument.Name;
                m_SelectedOnlineInstrument.Tag = m_InstrumentSelectorListView.SelectedInstrument;

                NextEnabled = true;
            }
        }

        #endregion // Implementation

        #region IProcedureWizardControl

        void IProcedureWizardControl.Initialize(IProcedureRunContext context)
        {
            m_Context = context;

            m_Context.WizardControl.BeforeNext += OnWizardControlBeforeNext;

            // Next stays disabled until a row is selected in the list.
            NextEnabled = false;

            CheckContext();
        }

        HelpTopicId IProcedureWizardControl.HelpId => HelpTopicId.Idpid_ProceduresInstrumentConfiguration;

        #endregion // IProcedureWizardControl
    }
}
