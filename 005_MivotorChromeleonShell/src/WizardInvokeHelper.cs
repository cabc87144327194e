using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.Exporting.WorklistImport;
using Mivotor.Chromeleon.InstrumentMethodEditor;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout;
using Mivotor.Chromeleon.VisualComponents;
using Mivotor.Common.Controls;
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Shell.Properties;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using System.Transactions;
using CommandLine;
using Transaction = System.Transactions.Transaction;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// Contains helper methods to invoke wizards outside the FrameApplication 
    /// </summary>
    internal class WizardInvokeHelper
    {
        #region Worklist Wizard

        /// <summary>
        /// Attempts to invoke the sequence wizard
        /// </summary>
        /// <param name="folder">The default location for the sequence. If this parameter is <c>null</c> the location will be set by the wizard.</param>
        /// <param name="sequence">The sequence that was created by the wizard in the specified location</param>
        /// <remarks>
        /// Except for the instrument list, this method behaves like the worklist user interface action
        /// </remarks>
        /// <returns>true if the user has defined the sequence, false if he cancelled</returns>
        public static bool TryInvokeSequenceWizard(IFolder folder, out ISequence sequence)
        {
            // Leaves the default instrument unset.
            return TryInvokeSequenceWizard(folder, null, out sequence);
        }

        /// <summary>
        /// Attempts to invoke the sequence wizard
        /// </summary>
        /// <param name="folder">The default location for the sequence. If this parameter is <c>null</c> the location will be set by the wizard.</param>
        /// <param name="defaultInstrument">The default instrument for the sequence. If this paramter is <c>null</c> the instrument will not be set.
        /// If no value is specified and there are any instruments in the data source, the user will need to select a default instrument on the wizard's first page. If the 
        /// data source has no instruments the is use no instrument should be selected on the wizard's first page.</param>
        /// <param name="sequence">The sequence that was created by the wizard in the specified location</param>
        /// <remarks>
        /// This method behaves like the user interface action to create a worklist with the wizard.
        /// </remarks>
        /// <returns>true if the user has defined the sequence, false if he cancelled</returns>
        public static bool TryInvokeSequenceWizard(IFolder folder, IInstrument defaultInstrument, out ISequence sequence)
        {
            // The out value must be set on every path. It stays null when the privilege is
            // missing, the wizard is cancelled, or the item is not in the cache.
            sequence = null;

            // A missing privilege returns false without any message, the same result as a cancel.
            if (ContainedObjectsHelper.HasUserPrivilege("CreateSequenceViaWizard"))
            {
                using (var sequenceWizard = new SequenceWizard(folder, defaultInstrument))
                {
                    if (sequenceWizard.ShowDialog() == DialogResult.OK)
                    {
                        // The cache is checked before GetItem. The "as" cast yields null for a
                        // non-sequence item, which also returns false.
                        if (ItemCache.Exists(sequenceWizard.SequenceUri))
                        {
                            sequence = ItemCache.GetItem(sequenceWizard.SequenceUri) as ISequence;
                        }
                    }
                }
            }

            return sequence != null;
        }

        /// <summary>
        /// Attempts to invoke the worklist wizard
        /// </summary>
        /// <param name="owner">The owner of the wizard</param>
        /// <param name="sequence">The sequence that was imported from the worklist file</param>
        /// <returns>true if the user has opened a worklist, false if he cancelled</returns>
        public static bool TryInvokeWorklistImport(IWin32Window owner, out ISequence sequence)
        {
            sequence = null;

            if (ContainedObjectsHelper.HasUserPrivilege("CreateSequenceFromWorklist"))
            {
                using (var openFileDialog = new OpenFileDialog())
                {
                    // Only one worklist file can be picked at a time.
                    openFileDialog.Filter = XmlWorklistImport.XmlWorklistAllFilesFilter;
                    openFileDialog.Multiselect = false;
                    if (openFileDialog.ShowDialog(owner) == DialogResult.OK)
                    {
                        var worklistFile = openFileDialog.FileName;
                        var worklistImport = new XmlWorklistImport();
                        Uri sequenceUri;
                        // A failed import leaves the sequence null. The results are still reported
                        // below, so the user sees the outcome either way.
                        if (worklistImport.TryImport(worklistFile, out sequenceUri))
                        {
                            if (ItemCache.Exists(sequenceUri))
                            {
                                sequence = ItemCache.GetItem(sequenceUri) as ISequence;
                            }
                        }
                        worklistImport.ReportResults(owner, true);
                    }
                }
            }

            return sequence != null;
        }
        #endregion

        /// <summary>
        /// Attempts to invoke the instrument method wizard
        /// </summary>
        /// <param name="owner">The owner of the invoke wizard dialog</param>
        /// <param name="defaultInstrument">The default instrument for the instrument method. If this paramter is <c>null</c> the instrument will not be set.
        /// If no value is specified and there are any instruments in the data source, the user will need to select a default instrument on the wizard's first page. If the 
        /// data source has no instruments the is use no instrument should be selected on the wizard's first page.</param>
        /// <param name="defaultLocation">The default location for the instrument method. If this paramter is <c>null</c> the location will be set by the wizard.</param>
        /// <param name="instrumentMethod">The instrument method that was created by the wizard.</param>
        /// <returns>true if the user has defined the instrument method, false if he cancelled</returns>
        /// <remarks>
        /// This method behaves like the user interface action to create an instrument method with the wizard.
        /// </remarks>
        public static bool TryInvokeInstrumentMethodWizard(IWin32Window owner, IInstrument defaultInstrument, Uri defaultLocation, out IInstrumentMethod instrumentMethod)
        {
            // Unlike the sequence overloads, this wizard requires an owner window.
            if (owner == null)
                throw new ArgumentNullException("owner");

            instrumentMethod = null;

            if (ContainedObjectsHelper.HasUserPrivilege("CreateInstrumentMethod"))
            {
                using (var form = new InstrumentMethodWizardForm())
                {
                    // Printing on finish is handled by the wizard itself.
                    form.WizardControl.Options.FinishOptions = InstrumentMethodWizardFinishOptions.HandlePrintOnFinish;
                    form.WizardControl.PreferredLocation = defaultLocation;
                    if (form.ShowWizard(owner, defaultInstrument) == DialogResult.OK)
                    {
                        instrumentMethod = form.WizardControl.DataItem;
                    }
                }
            }

            return instrumentMethod != null;
        }

        /// <summary>
        /// Attempts to invoke the processing method wizard
        /// </summary>
        /// <param name="owner">The owner of the invoke wizard dialog</param>
        /// <param name="defaultInstrument">The default instrument for the processing method.
        /// This paramter determins if the instrument selection page is shown on the wizard.
        /// If this paramter is <c>null</c> the instrument selection page will not be shown.
        /// Otherwise the wizard will show this page with the instrument pre-selected.</param>
        /// <param name="parentItem">The parent item of the processing method. This is where the processing method will be created.
        /// A selection page will be skipped if this paramter is not <c>null</c>.
        /// Instead the procesing method will be created at the parents location.</param>
        /// <param name="processingMethod">The processing method that was created by the wizard.</param>
        /// <returns>true if the user has defined the processing method, false if he cancelled</returns>
        /// <remarks>
        /// This method behaves like the user interface action to create a processing method with the wizard.
        /// </remarks>
        public static bool TryInvokeProcessingMethodWizard(IWin32Window owner, IInstrument defaultInstrument, IParentItem parentItem, out IProcessingMethod processingMethod)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");

            // The parent must be a type that can contain processing methods; otherwise the call
            // fails before any UI appears.
            if (!DataItem.IsParentOfType(parentItem.GetType(), typeof(IProcessingMethod)))
                throw new ArgumentOutOfRangeException("parentItem");

            processingMethod = null;

            if (ContainedObjectsHelper.HasUserPrivilege("CreateProcessingMethod"))
            {
                Uri instrumentUri = defaultInstrument != null ? defaultInstrument.ApplicationUri : null;

                using (var wizardForm = new ProcessingMethodCreationWizardForm(parentItem, instrumentUri, true))
                {
                    if (wizardForm.ShowDialog(owner) == DialogResult.OK)
                    {
                        // The method is created only after OK, inside its own transaction; a
                        // cancel creates nothing.
                        processingMethod = wizardForm.Context.CreateOrReplaceProcessingMethodUsingTransaction();
                    }
                }
            }

            // An editor frame is opened only for a method that was actually created; a null frame
            // info is ignored.
            if (processingMethod != null)
            {
                var frameInfo = FrameManager.OpenProcessingMethod(processingMethod);
                if (frameInfo != null)
                {
                    frameInfo.ActivateFrame();
                }
            }

            return processingMethod != null;
        }

        /// <summary>
        /// Attempts to invoke the electronic report wizard.
        /// </summary>
        /// <param name="owner">The owner of the invoke wizard dialog</param>
        /// <param name="defaultInstrument">The default instrument for the electronic report.
        /// This paramter determins if the instrument selection page is shown on the wizard.
        /// If this paramter is <c>null</c> the instrument selection page will not be shown.
        /// Otherwise the wizard will show this page with the instrument pre-selected.</param>
        /// <param name="parentItem">The parent item of the electronic report. This is where the electronic report will be created.
        /// A selection page will be skipped if this paramter is not <c>null</c>.
        /// Instead the electronic report will be created at the parents location.
        /// The parent item must be a sequence.</param>
        /// <param name="electronicReport">The electronic report that was created by the wizard.</param>
        /// <returns>true if the user has defined the electronic report, false if he cancelled</returns>
        /// <remarks>The parent item must be a sequence</remarks>
        public static bool TryInvokeElectronicReportWizard(IWin32Window owner, IInstrument defaultInstrument, IParentItem parentItem, out IElectronicReport electronicReport)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");

            // Passing the container type check is not enough. The cast below additionally
            // restricts the parent to a sequence.
            if (!DataItem.IsParentOfType(parentItem.GetType(), typeof(IElectronicReport)))
                throw new ArgumentOutOfRangeException("parentItem");

            var sequence = parentItem as ISequence;
            if (sequence == null)
                throw new ArgumentException("parentItem must be a sequence");

            electronicReport = null;

            // A locked sequence returns false without a message.
            if (ContainedObjectsHelper.HasUserPrivilege("CreateElectronicReport")
                && !sequence.Locked)
            {
                try
                {
                    // When the sequence references external spectral libraries, the user can
                    // decline. "No" returns before any lock is taken.
                    var referenceStatus = ExternalReferenceHelper.CheckForExternalSpectralLibraries(sequence);
                    if (referenceStatus.AffectedItemsFound)
                    {
                        DialogResult dialogResult = Utilities.ShowContinueWithExternalLibraryReferencesDlg(referenceStatus.AffectedItems, owner);
                        if (dialogResult == System.Windows.Forms.DialogResult.No)
                        {
                            return false;
                        }
                    }

                    var txContext = DataTransactionContext.GetTxContext(parentItem);

                    // Pending changes in the parent's transaction context block creation. The
                    // exception raised here lands in the generic catch below, which reports it as
                    // fatal.
                    if ((txContext != null) && (txContext.AllModifiedDataItems.Count() > 0))
                    {
                        throw new Exception(Resources.Err_CannotCreateEReportWithPendingChanges);
                    }

                    Uri instrumentUri = defaultInstrument != null ? defaultInstrument.ApplicationUri : null;
                    using (var wizardForm = new ElectronicReportCreationWizardForm(parentItem, instrumentUri))
                    {
                        // The lock is taken before the dialog shows. It is released on cancel, on
                        // refused authorization, after the commit and in the generic catch. The
                        // branch that opens the report in a frame keeps it.
                        sequence.LockRecursive();
                        if (wizardForm.ShowDialog(owner) == DialogResult.OK)
                        {
                            // TryExists is used here rather than Exists, after a null check on the
                            // chosen location.
                            if (wizardForm.WizardContext.Location != null && ItemCache.TryExists(wizardForm.WizardContext.Location))
                            {
                                var parent = ItemCache.GetItem(wizardForm.WizardContext.Location) as IParentItem;

                                if (parent != null)
                                {
                                    electronicReport = wizardForm.ElectronicReport;

                                    // With no open transaction on the parent, the report is
                                    // authorized and attached in a new transaction. Otherwise it
                                    // joins the existing context and opens in an editor frame.
                                    if (DataTransactionContext.GetTxContext(parent) == null)
                                    {
                                        // Authorization may collect a comment, which is stored on
                                        // the transaction below.
                                        var rr = ContainedObjectsHelper.AuthorizeAndComment(parent, "CreateElectronicReport", null);
                                        if (!rr.IsAuthorized)
                                        {
                                            sequence.TryReleaseRecursiveLock();
                                            return false;
                                        }

                                        // RequiresNew keeps this commit out of any ambient
                                        // transaction, and no timeout is requested. If Complete is
                                        // not reached, disposing the scope rolls back the parent
                                        // assignment.
                                        using (var ts = new TransactionScope(
                                            TransactionScopeOption.RequiresNew,
                                            TimeSpan.MaxValue))
                                        {
                                            electronicReport.Parent = parent;
                                            if (!string.IsNullOrEmpty(rr.Comment))
                                                TransactionHelper.SetTransactionComment(Transaction.Current, rr.Comment);
                                            ts.Complete();
                                        }

                                        sequence.TryReleaseRecursiveLock();
                                    }
                                    else
                                    {
                                        electronicReport.Parent = parent;
                                        electronicReport.Lock();
                                        var frameInfo = FrameManager.OpenElectronicReport(electronicReport);
                                        if (frameInfo != null)
                                        {
                                            frameInfo.ActivateFrame();
                                        }
                                    }
                                }
                            }

                            if (electronicReport == null)
                            {
                                sequence.TryReleaseRecursiveLock();
                            }
                        }
                        else
                        {
                            sequence.TryReleaseRecursiveLock();
                        }
                    }
                }
                catch (RecursiveLockException recursiveLockException)
                {
                    ChromeleonExceptionHandler.ReportError(recursiveLockException, ErrorReportMode.WarningReport);
                }
                catch (Exception exception)
                {
                    sequence.TryReleaseRecursiveLock();
                    ChromeleonExceptionHandler.ReportError(exception, ErrorReportMode.Default);
                }
            }

            return electronicReport != null;
        }


        /// <summary>
        /// Attempts to invoke the report definition wizard.
        /// </summary>
        /// <param name="owner">The owner of the invoke wizard dialog</param>
        /// <param name="defaultInstrument">
        /// The default instrument for the report definition.
        /// This paramter determins if the instrument selection page is shown on the wizard.
        /// If this paramter is <c>null</c> the instrument selection page will not be shown.
        /// Otherwise the wizard will show this page with the instrument pre-selected.
        /// </param>
        /// <param name="parentItem">The parent item of the report definition. This is where the report definition will be created.
        /// A selection page will be skipped if this paramter is not <c>null</c>.
        /// Instead the report definition will be created at the parents location.</param>
        /// <param name="reportDefinition">The report definition that was created by the wizard.</param>
        /// <returns>true if the user has defined the report definition, false if he cancelled</returns>
        public static bool TryInvokeReportDefinitionWizard(IWin32Window owner, IInstrument defaultInstrument, IParentItem parentItem, out IReportDefinition reportDefinition)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");

            if (!DataItem.IsParentOfType(parentItem.GetType(), typeof(IReportDefinition)))
                throw new ArgumentOutOfRangeException("parentItem");

            // An explicit instrument wins; otherwise a sequence parent supplies its own
            // instrument, and any other parent leaves it null.
            Uri instrumentUri = defaultInstrument != null ? defaultInstrument.ApplicationUri : null;
            // either the instrumentUri is passed in or we obtain the instrument uri from the parentItem, if it is a sequence
            if (instrumentUri == null)
            {
                ISequence sequence = parentItem as ISequence;
                if (sequence != null)
                {
                    instrumentUri = sequence.InstrumentUri;
                }
            }

            // A null result from the wizard yields false.
            reportDefinition = PrinterLayoutCategory.CreateReportByWizard(owner, parentItem, instrumentUri);

            return reportDefinition != null;
        }

        /// <summary>
        /// Only sequences and injection queries carry a preferred report definition; any other
        /// parent is left unchanged.
        /// </summary>
        private static void SetReportTemplateAsDefault(IParentItem parent, IReportDefinition reportDefinition)
        {
            var sequence = parent as ISequence;
            if (sequence != null)
            {
                sequence.PreferredReportDefinition = reportDefinition;
            }
            else
            {
                var injectionQueryItem = parent as IInjectionQueryDataItem;
                if (injectionQueryItem != null)
                {
                    injectionQueryItem.PreferredReportDefinition = reportDefinition;
                }
            }
        }
    }
}
