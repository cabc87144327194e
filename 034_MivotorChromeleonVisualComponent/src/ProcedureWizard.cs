/*
 * A modal wizard that turns a procedure template into a new sequence. ShowDialog first runs
 * BuildWizardOrder, which checks the procedure and the start-up instrument, decides which
 * configuration pages to show and links them into a chain. It then hands the shared
 * ProcedureRunContext to every wizard control in the form. When no instrument page is shown, it
 * connects to the instrument and picks an inject device before the form opens. Finish creates the
 * sequence inside one transaction and exposes it through CreatedSequence and
 * RunSequenceAfterCreation once that transaction has been completed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public partial class ProcedureWizard : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary>
        /// Section and key under which the window location and size are stored; OnClosing writes
        /// them and LoadWizardViewSettings reads them back.
        /// </summary>
        internal const string ProcedureWizardSectionName = "eWorkflowWizardSection";
        internal const string ProcedureWizardViewSettingName = "ViewSettings";

        /// <summary>
        /// All three page flags start true and are recomputed by the Check*ConfigurationState
        /// methods while BuildWizardOrder runs; they stay true when m_Procedure is null.
        /// </summary>
        private bool m_ShowMethodConfigurationPage = true;
        private bool m_ShowSequenceConfigurationPage = true;
        private bool m_ShowInstrumentConfigurationPage = true;

        /// <summary>
        /// Instrument the wizard was launched for; CheckInstrumentConfigurationState may replace it
        /// with an InstrumentStandIn when the instrument is not reachable.
        /// </summary>
        private Instruments.Client.IInstrument m_StartUpInstrument = null;
        private Data.ISequence m_CreatedSequence = null;
        private ProcedureRunContext m_Context = null;
        /// <summary>
        /// Scale factor last applied to the form, recorded by ScaleControl and reused by
        /// DefineRunContext for page controls.
        /// </summary>
        private SizeF m_ScaleFactor = new SizeF(1.0f, 1.0f);
        private HelpManager m_HelpManager = new HelpManager();
        private Data.IProcedure m_Procedure = null;
        /// <summary>
        /// Final page of the linked chain, set by BuildWizardOrder; OnWizardControlNext compares
        /// the selected page against it to rearrange the buttons.
        /// </summary>
        private WizardControlPage m_LastPage = null;
        private bool m_RunSequenceAfterCreation = false;
        /// <summary>
        /// In try-run mode the Finish button on the last page is disabled, so the user can walk
        /// through the pages but cannot create a sequence.
        /// </summary>
        private bool m_TryRun = false;

        /// <summary>
        /// Constructor chain: tryRun → instrument → procedure → protected constructor, so the
        /// designer setup and the saved view settings are always applied first.
        /// </summary>
        public ProcedureWizard(Data.IProcedure procedure, Instruments.Client.IInstrument instrument, bool tryRun) : this(procedure, instrument)
        {
            m_TryRun = tryRun;
        }

        public ProcedureWizard(Data.IProcedure procedure, Instruments.Client.IInstrument instrument) : this(procedure)
        {
            // A null instrument is rejected here; the procedure-only constructor is the one to use
            // when no instrument is known.
            if (instrument == null)
            {
                throw new ArgumentException("instrument");
            }
            m_StartUpInstrument = instrument;
        }

        public ProcedureWizard(Data.IProcedure procedure) : this()
        {
            m_Procedure = procedure;
            // The context shares the procedure and the wizard control with every page through
            // DefineRunContext.
            m_Context = new ProcedureRunContext(m_Procedure, m_WizardControl);
        }

        protected ProcedureWizard()
        {
            // InitializeComponent must run first; LoadWizardViewSettings then sets StartPosition
            // and bounds before the form is shown.
            InitializeComponent();
            LoadWizardViewSettings();
            // Removes the FixedSingle border that the designer gives the banner image.
            m_WizardBanner.BorderStyle = BorderStyle.None;
            m_WizardControl.Next += new EventHandler(OnWizardControlNext);
            m_RunSequenceAfterCreation = false;
            // The banner title and description labels are refreshed before each page is shown,
            // because the designer turns the control's own title layout off.
            m_WizardControl.BeforePageSelect += OnWizardControlBeforePageSelect;
        }

        /// <summary>
        /// Records the factor so that page controls created later can be scaled to match the form.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            m_ScaleFactor = factor;
        }

        /// <summary>
        /// Saves the current location and size on every close, whatever the dialog result; failures
        /// are left to TryWriteUserSetting.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            ViewSettings viewSettings = new ViewSettings();
            viewSettings.Location = this.Location;
            viewSettings.WindowSize = this.Size;
            CmConfiguration.TryWriteUserSetting(ProcedureWizardSectionName, ProcedureWizardViewSettingName, viewSettings);
            base.OnClosing(e);
        }

        /// <summary>
        /// Shows the wizard without an owner window.
        /// </summary>
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        /// <summary>
        /// Declared with new, so this version runs only when called through a ProcedureWizard
        /// reference; a call through a Form reference goes straight to Form.ShowDialog.
        /// </summary>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            // Stays Cancel on every path that never opens the form.
            DialogResult result = DialogResult.Cancel;
            try
            {
                // BuildWizardOrder rethrows instrument problems after showing its own message, so
                // the caller just gets Cancel.
                BuildWizardOrder();
            }
            catch (Exception)
            {
                return result;
            }
            // Pages were created by BuildWizardOrder, so they now exist in the control tree and
            // can receive the context.
            DefineRunContext(this, m_Context);
            // Linked items must be confirmed with OK; any other answer ends the wizard before it
            // opens.
            if (m_Context.Procedure.HasLinkedItems())
            {
                using (LinkedItemsDialog linkedItemsDialog = new LinkedItemsDialog(m_Context.Procedure, m_Context.Log))
                {
                    if (linkedItemsDialog.ShowDialog(owner) != DialogResult.OK)
                    {
                        return DialogResult.Cancel;
                    }
                }
            }
            // With the instrument page skipped, the wizard must have an instrument and an inject
            // device before it opens; if TryNext fails, the form is closed and Cancel is returned.
            if (!m_ShowInstrumentConfigurationPage)
            {
                if (m_StartUpInstrument != null)
                {
                    if (TryNext(m_StartUpInstrument, owner))
                    {
                        result = base.ShowDialog(owner);
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    // This branch runs only when exactly one instrument is associated, because
                    // without a start-up instrument CheckInstrumentConfigurationState clears the
                    // flag only for a count of one.
                    Data.IAssociatedInstrument assInst = m_Context.Procedure.SequenceDefinition.AssociatedInstruments[0];
                    using (InstrumentConnectionProgressDialog dialog = new InstrumentConnectionProgressDialog())
                    {
                        if (DialogResult.OK == dialog.Connect(owner, assInst.InstrumentServerName,
                                                            assInst.InstrumentName, ConnectionRequirements.SymbolTableRead))
                        {
                            if (TryNext(dialog.ConnectedInstrument, owner))
                            {
                                result = base.ShowDialog(owner);
                            }
                            else
                            {
                                Close();
                            }
                        }
                        else
                        {
                            // The connection dialog returned something other than OK, so the
                            // wizard closes without opening.
                            m_Context.Log.Error("Can't connect to the instrument - so we have to close the wizard");
                            Close();
                        }
                    }
                }
            }
            else
            {
                // The instrument page will let the user choose and connect, so the form opens
                // directly.
                result = base.ShowDialog(owner);
            }
            // Runs after the dialog has closed; a procedure with no associated instruments
            // launched on a given instrument is recorded in the user profile for that instrument.
            if (m_Procedure.SequenceDefinition.AssociatedInstruments.Count == 0 && m_StartUpInstrument != null)
            {
                UserProfiles.AddLaunchedEworkflow(m_StartUpInstrument.ApplicationUri, m_Procedure.Url);
            }
            return result;
        }

        /// <summary>
        /// Copied from the context only after the creation transaction has been completed in
        /// Finish; otherwise false.
        /// </summary>
        public bool RunSequenceAfterCreation
        {
            get
            {
                return m_RunSequenceAfterCreation;
            }
        }

        /// <summary>
        /// Non-null only after a successful, committed creation; any failure path in Finish resets
        /// it to null.
        /// </summary>
        public Data.ISequence CreatedSequence
        {
            get
            {
                return m_CreatedSequence;
            }
        }

        /// <summary>
        /// Copies the incoming page's Title and Description into the banner labels; an incoming
        /// page that is not a WizardControlPage clears them.
        /// </summary>
        private void OnWizardControlBeforePageSelect(object sender, WizardPageSelectEventArgs e)
        {
            WizardControlPage currentPage = e.Page as WizardControlPage;
            if (currentPage != null)
            {
                m_Title.Text = currentPage.Title;
                m_Description.Text = currentPage.Description;
            }
            else
            {
                m_Title.Text = string.Empty;
                m_Description.Text = string.Empty;
            }
        }

        /// <summary>
        /// Cancelling keeps the form from entering the standard WinForms context-help mode; help is
        /// shown for the current page instead.
        /// </summary>
        private void OnProcedureWizardHelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            CallHelp();
        }

        /// <summary>
        /// Marked handled so the F1 request does not bubble up to parent controls.
        /// </summary>
        private void OnProcedureWizardHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            hlpevent.Handled = true;
            CallHelp();
        }

        /// <summary>
        /// On the last page the Finish button takes the Next button's middle slot and tab order,
        /// and gets the focus.
        /// </summary>
        private void OnWizardControlNext(object sender, EventArgs e)
        {
            if (m_WizardControl.SelectedPage == m_LastPage)
            {
                m_WizardControl.BackButton.TabIndex = 50;
                m_WizardControl.FinishButton.TabIndex = 51;
                m_WizardControl.CancelButton.TabIndex = 52;
                m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.BackButton).GridPosX = 0;
                m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.FinishButton).GridPosX = 1;
                m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.CancelButton).GridPosX = 2;
                m_WizardControl.FinishButton.Focus();
            }
        }

        private void OnWizardControlFinish(object sender, EventArgs e)
        {
            Finish();
        }

        private void OnWizardControlCancel(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Creates the sequence in two steps (gather info, then create) inside a single RequiresNew
        /// transaction with no practical timeout. The user's authorization comes between those
        /// steps. Only transaction.Complete() commits the work. Leaving the using block any other
        /// way rolls it back.
        /// </summary>
        private void Finish()
        {
            // Null only when the protected constructor was used without a procedure.
            if (m_Context == null)
            {
                return;
            }
            // Restored in the finally block, so every return and exception path puts the cursor
            // back.
            var originalCursor = Cursor;
            try
            {
                var creationContext = new SequenceCreationContext(m_Context);
                m_Context.Log.Info("##### Building a new sequence from the procedure template #####");
                Cursor = Cursors.WaitCursor;
                SequenceCreationResult sequenceCreationResult = null;
                string methodNameSuffix;
                Data.IParentItem creationTarget;
                using (var transaction = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    string sequenceName;
                    sequenceCreationResult = ProcedureExtensions.TryGetSequenceInfo(m_Context.Procedure, creationContext, out methodNameSuffix, out creationTarget, out sequenceName);
                    // Failure to work out name, target or method suffix: the problems are shown,
                    // the scope is disposed without Complete, and the wizard closes.
                    if (!sequenceCreationResult.Successful)
                    {
                        using (var creationResultForm = new SequenceCreationInfo(sequenceCreationResult.Successful, sequenceCreationResult.CreationInfo))
                        {
                            creationResultForm.ShowDialog(this);
                        }
                        Update();
                        Close();
                        return;
                    }

                    // The cache is reloaded so that the name check below sees sequences created
                    // since the last load.
                    Data.ItemCache.Reload(creationTarget.Url);
                    // Exact, case-sensitive name match via string.Equals.
                    bool sequenceExistsInDataVault = creationTarget.Children.Sequences.Any<ISequence>(seq => seq.Name.Equals(sequenceName));

                    // Creating always needs the first privilege; an existing sequence plus
                    // single-injection append also needs ModifySequence, e.g.
                    // {"CreateSequenceViaEWorkflow","ModifySequence"}.
                    List<string> actions = new List<string> { "CreateSequenceViaEWorkflow" };
                    if (sequenceExistsInDataVault &&
                        m_Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
                    {
                        actions.Add("ModifySequence");
                    }

                    var authorizationResult =
                        ContainedObjectsHelper.AuthorizeAndComment(creationTarget, actions, null);
                    // When authorization is refused, the method returns with the wizard still
                    // open, and the scope is left without Complete, so nothing is committed.
                    if (!authorizationResult.IsAuthorized)
                    {
                        return;
                    }

                    Data.ISequence createdSequence;

                    sequenceCreationResult = ProcedureExtensions.TryCreateSequence(m_Context.Procedure,
                                                                                   creationContext,
                                                                                   sequenceCreationResult,
                                                                                   out createdSequence,
                                                                                   methodNameSuffix,
                                                                                   creationTarget,
                                                                                   sequenceName);
                    // A failed creation skips Complete, so partial work rolls back, while the
                    // result's CreationInfo is still shown below.
                    if (sequenceCreationResult.Successful)
                    {
                        if (!string.IsNullOrEmpty(authorizationResult.Comment))
                        {
                            // The audit comment is attached to the ambient transaction before
                            // Complete, so it is committed with the sequence.
                            Data.TransactionHelper.SetTransactionComment(Transaction.Current, authorizationResult.Comment);
                        }

                        transaction.Complete();
                        m_CreatedSequence = createdSequence;
                        // Result fields are set only after Complete, so callers see them only for
                        // a committed creation.
                        m_RunSequenceAfterCreation = m_Context.RunSequenceAfterCreation;
                    }
                }
                // only show the information, if there were any problems - not executed methods/procedures don't count as problems in that sense
                if (sequenceCreationResult != null && sequenceCreationResult.CreationInfo.Any())
                {
                    // The dialog gets the success flag and the collected items.
                    using (var creationResultForm = new SequenceCreationInfo(sequenceCreationResult.Successful, sequenceCreationResult.CreationInfo))
                    {
                        creationResultForm.ShowDialog(this);
                    }
                    // Repaints the wizard before Close, after the modal dialog is gone.
                    Update();
                }
                // Reached after both success and failed creation; the error handlers below leave
                // the wizard open except for a cancelled lock retry.
                Close();
            }
            catch (TransactionAbortedException ex)
            {
                // Raised when the transaction aborts; a cache lock held elsewhere arrives as the
                // inner exception and is the only case offered a retry.
                m_Context.Log.Error("Failed to create the sequence", ex);
                var lockingException = ex.InnerException as CacheTransactionLockingException;
                if (lockingException != null)
                {
                    var userSelection = MessageBox.Show(Properties.Resources.SequenceTransactionLockException,
                                                        Properties.Resources.SequenceTransactionLockExceptionCaption,
                                                        MessageBoxButtons.RetryCancel,
                                                        MessageBoxIcon.Exclamation);
                    if (userSelection == DialogResult.Retry)
                    {
                        // Retry reruns the whole method in a fresh transaction, including the info
                        // lookup and the authorization prompt.
                        Finish();
                    }
                    else
                    {
                        m_CreatedSequence = null;
                        Close();
                    }
                }
                else
                {
                    m_CreatedSequence = null;
                    // Other aborts are reported and the wizard stays open so the user can try
                    // Finish again.
                    ChromeleonExceptionHandler.ReportError(ex, this);
                }
            }
            catch (Exception ex)
            {
                m_Context.Log.Error("Failed to create the sequence", ex);
                m_CreatedSequence = null;
                // Any other error is reported the same way and leaves the wizard open.
                ChromeleonExceptionHandler.ReportError(ex, this);
            }
            finally
            {
                Cursor = originalCursor;
            }
        }

        /// <summary>
        /// Restores the saved bounds when they are visible on some screen; otherwise only the size
        /// is kept and Windows picks the location. With no saved setting, the designer defaults
        /// stay.
        /// </summary>
        private void LoadWizardViewSettings()
        {
            ViewSettings viewSettings;
            if (CmConfiguration.TryReadUserSetting<ViewSettings>(ProcedureWizardSectionName, ProcedureWizardViewSettingName, out viewSettings))
            {
                var appRect = new Rectangle(viewSettings.Location, viewSettings.WindowSize);
                if (ViewSettings.IsVisibleOnAnyScreen(appRect))
                {
                    StartPosition = FormStartPosition.Manual;
                    DesktopBounds = appRect;
                }
                else
                {
                    StartPosition = FormStartPosition.WindowsDefaultLocation;
                    Size = viewSettings.WindowSize;
                }
            }
        }

        /// <summary>
        /// Uses the HelpId of the first direct child of the selected page that implements
        /// IProcedureWizardControl; without such a child, nothing is shown.
        /// </summary>
        private void CallHelp()
        {
            if (m_WizardControl.SelectedPage != null)
            {
                foreach (var control in m_WizardControl.SelectedPage.Controls)
                {
                    var helpableControl = control as IProcedureWizardControl;
                    if (helpableControl != null)
                    {
                        m_HelpManager.DisplayTopicId(this, helpableControl.HelpId);
                        break;
                    }
                }
            }
        }

        private class CreationResult
        {
            public CreationResult()
            {
                Successful = false;
                CreationInfo = new List<ICreationInfoItem>();
            }

            public bool Successful { get; set; }

            public IList<ICreationInfoItem> CreationInfo { get; private set; }
        }

        /// <summary>
        /// Selects the available inject device of the instrument, letting the user choose if there are several.
        /// </summary>
        /// <returns>True if a proper inject device was chosen or if it was not necessary</returns>
        private bool ApplyInjectDevice(IWin32Window parent)
        {
            // Without a symbol table snapshot no device can be chosen, so false is returned.
            if (m_Context.SymbolTableSnapshot != null)
            {
                // Only connected, non-simulated inject devices are offered.
                var injectDevices = DeviceHelper.GetInjectDevices(m_Context.SymbolTableSnapshot,
                                                            DeviceHelper.InjectDeviceRequirement.IsConnected
                                                            | DeviceHelper.InjectDeviceRequirement.NonSimulation).ToList();
                if (injectDevices.Count() > 0)
                {
                    // A single device is taken without asking; with several, a cancelled selection
                    // dialog falls through to false.
                    if (injectDevices.Count() == 1)
                    {
                        m_Context.SelectedInjectDevice = injectDevices.First();
                        return true;
                    }
                    using (InjectDeviceSelection dialog = new InjectDeviceSelection(injectDevices.ToList()))
                    {
                        if (dialog.ShowDialog(parent) == DialogResult.OK)
                        {
                            m_Context.SelectedInjectDevice = dialog.SelectedInjectDevice;
                            return true;
                        }
                    }
                }
                else
                {
                    // No device at all still counts as success, with SelectedInjectDevice cleared
                    // to null.
                    m_Context.Log.Info("No inject device available");
                    m_Context.SelectedInjectDevice = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A cancelled or unconnected instrument gets one reconnect attempt with offline work
        /// disallowed. Whatever the user chooses, the outcome is decided by TryNextNoReconnect.
        /// </summary>
        private bool TryNext(IInstrument instrument, IWin32Window parent)
        {
            if (instrument.Connection == Progress.Cancelled ||
                instrument.Connection == Progress.NotConnected)
            {
                using (var dlg = new InstrumentConnectionProgressDialog())
                {
                    dlg.AllowWorkOffline = false;
                    if (DialogResult.Cancel != dlg.Connect(this, instrument.ApplicationUri, ConnectionRequirements.SymbolTableRead))
                    {
                        return TryNextNoReconnect(instrument, parent);
                    }
                }
            }

            return TryNextNoReconnect(instrument, parent);
        }

        /// <summary>
        /// Succeeds only when the instrument has a symbol table and ApplyInjectDevice returns true.
        /// The context's instrument and offline snapshot are set before the device choice, so they
        /// stay set even when it fails.
        /// </summary>
        private bool TryNextNoReconnect(IInstrument instrument, IWin32Window parent)
        {
            bool success = false;
            if (instrument.SymbolTable != null)
            {
                m_Context.SelectedInstrument = instrument;
                // ApplyInjectDevice reads this offline copy rather than the live table.
                m_Context.SymbolTableSnapshot = instrument.SymbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;

                if (ApplyInjectDevice(parent))
                {
                    success = true;
                }
                else
                {
                    m_Context.Log.Info("No inject device selected");
                }
            }
            else if (!string.IsNullOrEmpty(instrument.Name))
            {
                MessageBox.Show(Properties.Resources.InstrumentNotAvailable, Properties.Resources.InstrumentNotAvailableCaption);
                m_Context.Log.Error("Instrument not available");
            }

            return success;
        }

        /// <summary>
        /// The sequence page is skipped only when the procedure supplies both location and name;
        /// one empty value shows the page.
        /// </summary>
        private void CheckSequenceConfigurationState()
        {
            if (m_Procedure != null)
            {
                bool sequenceLocationAvailable = !string.IsNullOrEmpty(m_Procedure.SequenceDefinition.SequenceLocation);
                bool sequenceNameAvailable = !string.IsNullOrEmpty(m_Procedure.SequenceDefinition.SequenceName);
                if (sequenceLocationAvailable && sequenceNameAvailable)
                {
                    m_ShowSequenceConfigurationPage = false;
                    return;
                }
                m_ShowSequenceConfigurationPage = true;
            }
        }

        /// <summary>
        /// Instrument page rules: with a start-up instrument, the page is always skipped. That
        /// instrument must match one associated address and be discoverable with access, or an
        /// exception is thrown. Without one, the page is skipped only for exactly one associated
        /// instrument; for example, a count of 0 or 2 shows it.
        /// </summary>
        private void CheckInstrumentConfigurationState()
        {
            if (m_Procedure != null)
            {
                if (m_StartUpInstrument != null)
                {
                    if (m_Procedure.SequenceDefinition.AssociatedInstruments.Count > 0)
                    {
                        Data.IAssociatedInstrument assInst = m_Procedure.SequenceDefinition.AssociatedInstruments.FirstOrDefault(assInst2 => UriHelper.IsUriMatch(assInst2.Address, m_StartUpInstrument.ApplicationUri));
                        if (assInst == null)
                        {
                            // BuildWizardOrder catches this, shows the invalid-instrument message
                            // and rethrows.
                            throw new InvalidOperationException(Properties.Resources.InvalidInstrument);
                        }
                        else
                        {
                            var instrumentTransportUri = InstrumentUri.PublishedTransportUriFromApplicationUri(m_StartUpInstrument.ApplicationUri);

                            bool isInstrumentAvailable = DiscoveryAccess.Ambient.GetServices(ServiceType.Instrument).Any(
                                item => UriHelper.IsUriMatch(instrumentTransportUri, new Uri(item.Address)) &&
                                        LogonData.HasAccess(item.Acl));
                            if (isInstrumentAvailable == false)
                            {
                                m_StartUpInstrument = new InstrumentStandIn(null, m_StartUpInstrument.Name);
                                m_ShowInstrumentConfigurationPage = false;
                                throw new InstrumentException(Properties.Resources.NoRunEWorkFlowOnInstrument);
                            }

                            m_ShowInstrumentConfigurationPage = false;
                            return;
                        }
                    }

                    // No associated instruments: the start-up instrument is used as is.
                    m_ShowInstrumentConfigurationPage = false;
                    return;
                }

                if (m_Procedure.SequenceDefinition.AssociatedInstruments.Count == 1)
                {
                    m_ShowInstrumentConfigurationPage = false;
                    return;
                }
                m_ShowInstrumentConfigurationPage = true;
            }
        }

        /// <summary>
        /// The method page is skipped only when all four lists are non-empty; for example, counts
        /// 1,1,0,1 show the page because no report definition is associated.
        /// </summary>
        private void CheckMethodConfigurationState()
        {
            if (m_Procedure != null)
            {
                int procMethodCount = m_Procedure.SequenceDefinition.AssociatedProcessingMethods.Count;
                int instMethodCount = m_Procedure.SequenceDefinition.AssociatedInstrumentMethods.Count;
                int reportCount = m_Procedure.SequenceDefinition.AssociatedReportDefinitions.Count;
                int layoutCount = m_Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.Count;
                if (procMethodCount > 0 && instMethodCount > 0 && reportCount > 0 && layoutCount > 0)
                {
                    m_ShowMethodConfigurationPage = false;
                    return;
                }
                m_ShowMethodConfigurationPage = true;
            }
        }

        /// <summary>
        /// Pages are added in the order description, instrument, method, sample, sequence, with the
        /// sample page always present. The pages are then chained through PreviousPage and
        /// NextPage, and the first and last pages get their button states.
        /// </summary>
        private void BuildWizardOrder()
        {
            WizardControlPage wizardPage = null;
            try
            {
                CheckInstrumentConfigurationState();
            }
            catch (InstrumentException)
            {
                MessageBox.Show(Properties.Resources.InstrumentNotAvailable, Properties.Resources.InstrumentNotAvailableCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
            catch (InvalidOperationException)
            {
                MessageBox.Show(Properties.Resources.InvalidInstrument, Properties.Resources.InvalidInstrumentCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported here and the wizard is not built, so ShowDialog
                // continues with no pages added.
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
                return;
            }

            // The description page needs the launch flag and a description other than the empty
            // string.
            if (m_Context.Procedure.ShowDescriptionAtLaunch && (m_Context.Procedure.Description != string.Empty))
            {
                wizardPage = new WizardControlPage();
                wizardPage.Controls.Add(new DescriptionPage());
                wizardPage.HelpVisible = false;
                m_WizardControl.AddPage(wizardPage);
            }
            if (m_ShowInstrumentConfigurationPage) {
                wizardPage = new WizardControlPage();
                wizardPage.Controls.Add(new InstrumentConfiguration());
                wizardPage.HelpVisible = false;
                m_WizardControl.AddPage(wizardPage);
            }
            else
            {
                m_Context.Log.Info("Instrument configuration page will be skipped - the desired instrument was already added during the procedure run");
            }
            // Method and sequence checks run here, after the instrument check, each just before
            // its page would be added.
            CheckMethodConfigurationState();
            if (m_ShowMethodConfigurationPage)
            {
                wizardPage = new WizardControlPage();
                wizardPage.Controls.Add(new MethodConfiguration());
                wizardPage.HelpVisible = false;
                m_WizardControl.AddPage(wizardPage);
            }
            else
            {
                m_Context.Log.Info("Method configuration page will be skipped - all necessary information is already contained in the procedure");
            }
            wizardPage = new WizardControlPage();
            wizardPage.Controls.Add(new SampleConfiguration());
            wizardPage.HelpVisible = false;
            m_WizardControl.AddPage(wizardPage);
            CheckSequenceConfigurationState();
            if (m_ShowSequenceConfigurationPage)
            {
                wizardPage = new WizardControlPage();
                wizardPage.Controls.Add(new SequenceConfiguration());
                wizardPage.HelpVisible = false;
                m_WizardControl.AddPage(wizardPage);
            }
            else
            {
                m_Context.Log.Info("Sequence configuration page will be skipped - all necessary information is already contained in the procedure");
            }

            //on single injection append swap the sample and sequence configuration pages
            int indexSampleConfigPage = -1;
            // The sample page is always added before the sequence page, so indexSampleConfigPage <
            // indexSequenceConfigPage whenever both are found.
            int indexSequenceConfigPage = -1;
            // Only this local list is reordered; navigation then follows the PreviousPage and
            // NextPage links set from it below.
            var wizardPages = m_WizardControl.WizardPages.ToList();
            if (m_Context != null && m_Context.Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
            {
                for (int index = 0; index < wizardPages.Count; index++)
                {
                    var page = wizardPages[index];
                    // Each page holds its configuration control as its first child.
                    if (page.Controls[0].GetType() == typeof(SampleConfiguration))
                    {
                        indexSampleConfigPage = index;
                    }
                    else if (page.Controls[0].GetType() == typeof(SequenceConfiguration))
                    {
                        indexSequenceConfigPage = index;
                    }
                }
                if (indexSampleConfigPage != -1 && indexSequenceConfigPage != -1)
                {
                    var page1 = wizardPages[indexSampleConfigPage];
                    var page2 = wizardPages[indexSequenceConfigPage];
                    // Worked example: [Instrument, Method, Sample, Sequence] with indices 2 and 3.
                    // Both removals give [Instrument, Method]. Inserting Sequence at 2 and Sample
                    // at 3 gives [Instrument, Method, Sequence, Sample].
                    wizardPages.Remove(page1);
                    wizardPages.Remove(page2);
                    wizardPages.Insert(indexSampleConfigPage, page2);
                    wizardPages.Insert(indexSequenceConfigPage, page1);
                }
            }

            // Each page is linked to its neighbours in list order; the first page keeps no
            // previous link and the last page no next link.
            for (int i = 0; i < wizardPages.Count; i++)
            {
                var page = wizardPages[i];
                if (i - 1 >= 0)
                {
                    page.PreviousPage = wizardPages[i - 1];
                }
                if (i + 1 < wizardPages.Count)
                {
                    page.NextPage = wizardPages[i + 1];
                }
            }
            // The sample page is always added, so the list is never empty here.
            wizardPages[0].BackVisible = false;
            m_WizardControl.SelectedWizardPage = wizardPages[0];
            m_LastPage = wizardPages.Last();
            m_LastPage.CancelOverFinish = false;
            m_LastPage.NextVisible = false;
            // Try-run mode disables Finish, so no sequence can be created.
            m_LastPage.FinishEnabled = !m_TryRun;
            // Initial slots put Next in the middle; OnWizardControlNext later gives that slot to
            // Finish on the last page.
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.BackButton).GridPosX = 0;
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.NextButton).GridPosX = 1;
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.CancelButton).GridPosX = 2;
        }

        /// <summary>
        /// Walks the whole control tree depth-first. Every IProcedureWizardControl is scaled by the
        /// recorded form factor and given the shared context, including ones nested inside other
        /// wizard controls.
        /// </summary>
        private void DefineRunContext(Control ctrl, IProcedureRunContext context)
        {
            if (ctrl is IProcedureWizardControl helpableControl)
            {
                ctrl.Scale(m_ScaleFactor);
                helpableControl.Initialize(context);
            }
            foreach (Control control in ctrl.Controls)
            {
                DefineRunContext(control, context);
            }
        }
    }
}
