/*
 * Hosts a preview of one electronic report and routes its ribbon commands. Loading a report builds
 * a definition from it and stores both. The previewer is then initialized with the definition, the
 * property-window content gets it, and the change events fire; a null report empties the view.
 * Re-creation, property pages, signing and verification are handled here, and every other command,
 * enabled check and status query goes to the previewer, whose status and injection events are
 * re-raised from this control. Signature commands act on the sequence that is the report's parent.
 * Print and PDF export both hand the definition and printer settings to a batch print engine under
 * a progress dialog, then show its log on errors.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.LogControl;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.ProgressNotifiers;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// The view of the electronic report presentation (written from the callers in 028): it previews the
    /// loaded electronic report page by page and injection by injection (<see cref="ElectronicReportPreviewer"/>
    /// on its own workbook), and is the command target of its ribbon tab: navigation, zoom, the report's update
    /// through the creation wizard, the signature changes of the report's sequence (<see cref="SequenceSignatureExtensions"/>),
    /// the property pages, print and PDF export.
    /// </summary>
    internal class ElectronicReportControl : UserControl, IChangeCommandTarget
    {
        /// <summary>
        /// Printer used for PDF export: the file comes from printing to this printer with
        /// PrintToFile set and the file name the user chose.
        /// </summary>
        private const string PdfConverterPrinterName = "Chromeleon 7 PDF Converter";

        private readonly IDataPresentationEnvironment m_Environment;
        private readonly DataPresentationContextHelper m_ContextHelper;
        private readonly FormulaOneSpreadsheet m_Renderer;
        /// <summary>
        /// Draws onto the workbook of m_Renderer, and is the fallback for every command, enabled
        /// check and status query this control does not handle itself.
        /// </summary>
        private readonly ElectronicReportPreviewer m_Previewer;
        private readonly ElectronicReportViewControl m_ViewControl;
        private readonly ElectronicReportRibbonTab m_RibbonTab;
        private readonly ElectronicReportPropertyWindowContent m_PropertyWindowContent;
        /// <summary>
        /// Ids the message bar returned for messages this control added, so ClearMessages removes
        /// only this control's own messages.
        /// </summary>
        private readonly List<Guid> m_Messages = new List<Guid>();
        /// <summary>
        /// The shown report and the definition built from it; both are null after New, and the
        /// public methods check the definition before acting.
        /// </summary>
        private IElectronicReport m_ElectronicReport;
        private IElectronicReportDefinition m_ElectronicReportDefinition;

        public ElectronicReportControl(IDataPresentationEnvironment environment)
        {
            m_Environment = environment;
            m_ContextHelper = new DataPresentationContextHelper(environment.Context);
            m_Renderer = new FormulaOneSpreadsheet();
            // The previewer draws into the renderer's workbook, so the renderer is created first;
            // its two events are subscribed here and unsubscribed in Dispose.
            m_Previewer = new ElectronicReportPreviewer(m_Renderer.Workbook, m_ContextHelper, environment.UndoRedo);
            m_Previewer.StatusChanged += OnPreviewer_StatusChanged;
            m_Previewer.InjectionChanged += OnPreviewer_InjectionChanged;

            m_ViewControl = new ElectronicReportViewControl(m_Previewer);
            m_ViewControl.Dock = DockStyle.Fill;
            Controls.Add(m_ViewControl);

            m_PropertyWindowContent = new ElectronicReportPropertyWindowContent();
            m_RibbonTab = new ElectronicReportRibbonTab(environment, this);
        }

        #region events

        /// <summary>Raised after another electronic report (or none) was loaded.</summary>
        public event EventHandler ElectronicReportDefinitionChanged;

        /// <summary>Raised when the preview moved to another injection of the report.</summary>
        public event EventHandler<InjectionChangedEventArgs> ElectronicInjectionReportChanged;

        /// <summary>Raised after the signature state of the report's sequence changed.</summary>
        public event EventHandler ElectronicReportSignatureStatusChanged;

        /// <summary>
        /// Carries the previewer's status changes unchanged, plus this control's own ones for a
        /// newly loaded report and a changed signature state.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        #endregion

        #region properties

        public IElectronicReportDefinition CurrentElectronicReportDefinition
        {
            get { return m_ElectronicReportDefinition; }
        }

        public ElectronicReportPreviewer Previewer
        {
            get { return m_Previewer; }
        }

        public IEnumerable<ToolStripTabItem> RibbonTabItems
        {
            // A new one-element array on each call, holding the single ribbon tab this control
            // owns.
            get { return new[] { m_RibbonTab.RibbonTab }; }
        }

        public IPropertyWindowContent PropertyWindowContent
        {
            get { return m_PropertyWindowContent; }
        }

        public bool IsActive { get; set; }

        /// <summary>
        /// Null when no report is loaded or its parent is not a sequence; MayExecute then disables
        /// re-creation and every signature command.
        /// </summary>
        private ISequence Sequence
        {
            get { return m_ElectronicReport != null ? m_ElectronicReport.Parent as ISequence : null; }
        }

        #endregion

        #region loading and previewing

        /// <summary>
        /// Shows no report: the view is emptied until a report is loaded.
        /// </summary>
        public void New()
        {
            SetElectronicReport(null, null);
        }

        /// <summary>
        /// Loads the electronic report into the preview; a report that is out of date is told on the
        /// message bar.
        /// </summary>
        public void LoadElectronicReport(IElectronicReport electronicReport)
        {
            if (electronicReport == null)
            {
                New();
                return;
            }
            // Loading the same report again does nothing once its definition exists;
            // RecreateElectronicReport nulls m_ElectronicReport first so a reloaded report always
            // gets a new definition.
            if (electronicReport == m_ElectronicReport && m_ElectronicReportDefinition != null)
                return;

            // A fresh definition is built on every load; the previewer, the property window and
            // printing all work from it, not from the report.
            IElectronicReportDefinition definition = Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Utilities.CreateElectronicReportDefinition(electronicReport);
            SetElectronicReport(electronicReport, definition);

            // The out-of-date warning is added after SetElectronicReport, because that call clears
            // this control's messages first.
            if (electronicReport.IsOutOfDate())
                AddMessage(Resources.ElectronicReportOutOfDate);
        }

        /// <summary>
        /// Previews the context's current sample when the report holds it, otherwise the report's first injection.
        /// </summary>
        public void PreviewCurrentInjection()
        {
            if (m_ElectronicReportDefinition == null)
                return;
            // The context's sample is used only if the definition has injection info for its
            // relative id. For example, a sample with relative id 5 that the report lacks falls
            // through to the first injection info, and a report with no injection infos previews
            // nothing.
            IInjection sample = m_ContextHelper.CurrentSample;
            if (sample != null && m_ElectronicReportDefinition.GetInjectionInfo(sample.RelativeId) != null)
            {
                PreviewInjection(sample);
                return;
            }
            InjectionInfo first = m_ElectronicReportDefinition.InjectionInfos.FirstOrDefault();
            if (first != null)
                PreviewInjection(first.RelativeInjectionId);
        }

        public void PreviewInjection(IInjection injection)
        {
            if (m_ElectronicReportDefinition == null || injection == null)
                return;
            m_Previewer.GotoInjection(injection);
        }

        public void PreviewInjection(int relativeInjectionId)
        {
            if (m_ElectronicReportDefinition == null)
                return;
            // Unlike the IInjection overload, this one moves the previewer by relative id, the
            // form the definition's injection infos carry.
            m_Previewer.GotoInjection(relativeInjectionId);
        }

        /// <summary>Removes the messages this view put on the message bar.</summary>
        public void ClearMessages()
        {
            IMultiMessageBarController controller = MessageBarController;
            if (controller != null)
            {
                foreach (Guid id in m_Messages)
                    controller.ClearMessage(id);
            }
            // The id list is emptied even when there is no message bar, so ids from an earlier
            // controller are not kept.
            m_Messages.Clear();
        }

        private IMultiMessageBarController MessageBarController
        {
            // Null when the environment has no frame controls; AddMessage and ClearMessages then
            // leave the bar alone.
            get { return m_Environment.FrameControls != null ? m_Environment.FrameControls.MessageBarController : null; }
        }

        private void AddMessage(string message)
        {
            IMultiMessageBarController controller = MessageBarController;
            // A text already on the bar is not added again, so repeated loads show the warning
            // once; only ids of messages really added are recorded.
            if (controller != null && !controller.ContainsMessage(message))
                m_Messages.Add(controller.AddMessage(message, MessageImportance.Warning));
        }

        private void SetElectronicReport(IElectronicReport electronicReport, IElectronicReportDefinition definition)
        {
            // Old messages and error text are cleared and the fields set before the previewer and
            // property window get the definition, and the events come last so handlers see the new
            // state.
            ClearMessages();
            m_ElectronicReport = electronicReport;
            m_ElectronicReportDefinition = definition;
            m_ViewControl.ClearErrorMessage();
            // Initialize is called only with a definition; for null the previewer is not touched
            // here.
            if (definition != null)
                m_Previewer.Initialize(definition);
            m_PropertyWindowContent.ElectronicReport = definition;

            if (ElectronicReportDefinitionChanged != null)
                ElectronicReportDefinitionChanged(this, EventArgs.Empty);
            // Both statuses are announced because a new report changes the report commands and the
            // signature state derived from its sequence.
            NotifyStatusChanged(ElectronicReportCommands.StatusChanged_ElectronicReport);
            NotifyStatusChanged(SignatureCommands.StatusChanged_CurrentSignStatusChanged);
        }

        #endregion

        #region print and export

        /// <summary>
        /// Prints the loaded report on the printer the user picks; with <paramref name="preview"/> the report's
        /// current injection is shown in this view (the view is the report's print preview).
        /// </summary>
        public void PrintCurrentElectronicReport(bool preview)
        {
            if (m_ElectronicReportDefinition == null)
                return;
            // In preview mode nothing is printed; this view moves to the current injection
            // instead.
            if (preview)
            {
                PreviewCurrentInjection();
                return;
            }
            using (var printDialog = new PrintDialog())
            {
                // The dialog edits a clone, so neither a cancel nor a change reaches the
                // previewer's settings; without any settings it starts from a default
                // PrinterSettings.
                printDialog.PrinterSettings = (PrinterSettings)(m_Previewer.PrinterSettings ?? new PrinterSettings()).Clone();
                printDialog.UseEXDialog = true;
                if (printDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                PrintElectronicReport(printDialog.PrinterSettings);
            }
        }

        /// <summary>
        /// Writes the loaded report to a PDF file the user names, through the PDF converter printer.
        /// </summary>
        public void ExportCurrentElectronicReportToPDF()
        {
            if (m_ElectronicReportDefinition == null)
                return;
            using (var saveDialog = new SaveFileDialog())
            {
                saveDialog.Filter = Resources.SaveDialog_PDFFiles;
                saveDialog.DefaultExt = "pdf";
                // The report name is offered as the file name.
                saveDialog.FileName = m_ElectronicReport.Name;
                if (saveDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // Export is a print job: because PrintToFile is set together with PrintFileName,
                // the converter printer writes to the chosen file.
                var settings = new PrinterSettings { PrinterName = PdfConverterPrinterName, PrintToFile = true, PrintFileName = saveDialog.FileName };
                PrintElectronicReport(settings);
            }
        }

        private void PrintElectronicReport(PrinterSettings printerSettings)
        {
            // Declared outside the using block so its log can still be read after the progress
            // dialog is disposed.
            BatchPrintEngine engine;
            using (var progressDialog = new WindowsProgressDialog())
            {
                // The notifier passes progress to this dialog, which is disposed when Print
                // returns or throws.
                progressDialog.Show(this);
                engine = new BatchPrintEngine(new ElectronicReportPrintProgressNotifier(progressDialog));
                engine.Print(m_ElectronicReportDefinition, printerSettings);
            }
            // Errors are reported only after printing, by showing the engine's log in a modal
            // dialog; a print without errors shows nothing.
            if (engine.Log.HasError)
            {
                using (var logDialog = new ElectronicReportCreationLogDialog(engine.Log))
                    logDialog.ShowDialog(this);
            }
        }

        #endregion

        #region IChangeCommandTarget

        /// <summary>
        /// The four ids below are handled here and everything else goes to the previewer; commands
        /// with these ids carry a string page id or a SignatureStates value, which the casts take
        /// out.
        /// </summary>
        public void Execute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case ElectronicReportCommands.CommandId_Recreate:
                    RecreateElectronicReport();
                    return;
                case ElectronicReportCommands.CommandId_ShowPropertyPage:
                    ShowPropertyPage(((ChangeCommand<string>)command).Value);
                    return;
                case SignatureCommands.CommandId_ChangeSignStatus:
                    ChangeSignatureState(((ChangeCommand<SignatureStates>)command).Value);
                    return;
                case SignatureCommands.CommandId_Verify:
                    // The sequence is verified first and the report second, each given the
                    // containing form.
                    Sequence.VerifySequence(FindForm());
                    m_ElectronicReport.VerifyReport(FindForm());
                    return;
            }
            m_Previewer.Execute(command);
        }

        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case ElectronicReportCommands.CommandId_Recreate:
                    // Re-creation needs a sequence parent, an out-of-date report and an unlocked
                    // sequence; otherwise the button shows disabled.
                    return Sequence != null && m_ElectronicReport.IsOutOfDate() && !Sequence.Locked
                        ? MayExecuteResult.OK : MayExecuteResult.ShowDisabled;
                case ElectronicReportCommands.CommandId_ShowPropertyPage:
                    return m_Environment.PropertyWindow != null && m_Environment.PropertyWindow.HasWindow
                        ? MayExecuteResult.OK : MayExecuteResult.ShowDisabled;
                case SignatureCommands.CommandId_ChangeSignStatus:
                    {
                        var signCommand = (ChangeCommand<SignatureStates>)command;
                        // Enabled only when the command's undo value equals the current state,
                        // i.e. it is the step from where the sequence is now. For example, an
                        // Approve command whose undo value is Reviewed stays disabled while the
                        // sequence is only Submitted.
                        if (Sequence == null || signCommand.UndoValue != CurrentSignatureState)
                            return MayExecuteResult.ShowDisabled;
                        // The sequence then decides; any result other than Success disables the
                        // button, and SignatureToolTip shows the reason.
                        return Sequence.CanChangeSignatureState(m_ElectronicReport, signCommand.Value) == ChangeSignatureStateResult.Success
                            ? MayExecuteResult.OK : MayExecuteResult.ShowDisabled;
                    }
                case SignatureCommands.CommandId_Verify:
                    // Verify needs a signature status other than None on the sequence.
                    return Sequence != null && Sequence.ElectronicSignature.Status != SignatureStatus.None
                        ? MayExecuteResult.OK : MayExecuteResult.ShowDisabled;
            }
            return m_Previewer.MayExecute(command);
        }

        public object QueryStatus(string statusId, object parameter = null)
        {
            switch (statusId)
            {
                case SignatureCommands.QueryId_SignStatus:
                    return CurrentSignatureState;
                case SignatureCommands.QueryId_UserModeEnabled:
                    return LogonData.IsUserModeEnabled;
                case SignatureCommands.QueryId_ToolTipTextSignatureButtons:
                    return SignatureToolTip();
                case ElectronicReportCommands.QueryId_KeyAccelerator:
                    // The accelerator is looked up under the fixed key "electronicreport"; null
                    // without frame controls.
                    return m_Environment.FrameControls != null ? m_Environment.FrameControls.GetKeyAccelerator("electronicreport") : null;
            }
            return m_Previewer.QueryStatus(statusId, parameter);
        }

        /// <summary>
        /// The state the report's sequence is signed up to (Unsigned without a report).
        /// </summary>
        private SignatureStates CurrentSignatureState
        {
            get
            {
                if (Sequence == null)
                    return SignatureStates.Unsigned;
                // Maps the stored status to the step reached: SubmittedApproved and
                // SubmittedReviewedApproved both count as Approved, and any status not listed,
                // None included, as Unsigned.
                switch (Sequence.ElectronicSignature.Status)
                {
                    case SignatureStatus.Submitted:
                        return SignatureStates.Submitted;
                    case SignatureStatus.SubmittedReviewed:
                        return SignatureStates.Reviewed;
                    case SignatureStatus.SubmittedApproved:
                    case SignatureStatus.SubmittedReviewedApproved:
                        return SignatureStates.Approved;
                    default:
                        return SignatureStates.Unsigned;
                }
            }
        }

        /// <summary>
        /// Why the next signature step cannot be taken, or null when it can (or there is no report).
        /// </summary>
        private string SignatureToolTip()
        {
            if (Sequence == null)
                return null;
            SignatureStates next;
            // Unsigned leads to Submitted and Reviewed to Approved. Submitted leads to Reviewed
            // only when the designated steps include a review, otherwise straight to Approved;
            // Approved has no next step, so there is no tool tip.
            switch (CurrentSignatureState)
            {
                case SignatureStates.Unsigned:
                    next = SignatureStates.Submitted;
                    break;
                case SignatureStates.Submitted:
                    next = Sequence.DesignatedSignatureStates == SignatureStatus.SubmittedReviewed || Sequence.DesignatedSignatureStates == SignatureStatus.SubmittedReviewedApproved
                        ? SignatureStates.Reviewed : SignatureStates.Approved;
                    break;
                case SignatureStates.Reviewed:
                    next = SignatureStates.Approved;
                    break;
                default:
                    return null;
            }
            // Each refusal reason has its own text; Success and any unlisted reason give null, so
            // no tool tip shows.
            switch (Sequence.CanChangeSignatureState(m_ElectronicReport, next))
            {
                case ChangeSignatureStateResult.NoComplianceToolsLicense:
                    return Resources.SignatureToolTip_NoComplianceToolsLicense;
                case ChangeSignatureStateResult.SequenceIsRunning:
                    return Resources.SignatureToolTip_SequenceIsRunning;
                case ChangeSignatureStateResult.SequenceHasPendingChanges:
                    return Resources.SignatureToolTip_SequenceHasPendingChanges;
                case ChangeSignatureStateResult.SequenceIsReadOnly:
                    return Resources.SignatureToolTip_SequenceIsLocked;
                case ChangeSignatureStateResult.ElectronicReportIsOutOfDate:
                    return Resources.SignatureToolTip_EReportIsOutOfDate;
                case ChangeSignatureStateResult.SequenceHasNoSignatureStepsDefined:
                    return Resources.SignatureToolTip_NoSignatureStepsDefined;
                case ChangeSignatureStateResult.UserModeIsDisabled:
                    return Resources.SignatureToolTip_UserModeDisabled;
                case ChangeSignatureStateResult.ExternalReportTemplateNotAvailable:
                    return Resources.SignatureToolTip_ExternalReportTemplateNotAvailable;
                case ChangeSignatureStateResult.ExternalDataPresentationLayoutNotAvailable:
                    return Resources.SignatureToolTip_ExternalDataPresentationLayoutNotAvailable;
                default:
                    return null;
            }
        }

        private void ChangeSignatureState(SignatureStates newState)
        {
            // Only a missing compliance tools license is put on the message bar; other results are
            // not shown here.
            ChangeSignatureStateResult result = Sequence.ChangeSignatureState(m_ElectronicReport, newState, FindForm());
            if (result == ChangeSignatureStateResult.NoComplianceToolsLicense)
                AddMessage(Resources.ComplianceToolsLicenseMissing);

            // The status and event fire whatever the result, so listeners re-read the state even
            // when nothing changed.
            NotifyStatusChanged(SignatureCommands.StatusChanged_CurrentSignStatusChanged);
            if (ElectronicReportSignatureStatusChanged != null)
                ElectronicReportSignatureStatusChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates the report of the sequence again through the creation wizard, then loads it.
        /// </summary>
        private void RecreateElectronicReport()
        {
            using (var wizardForm = new ElectronicReportCreationWizardForm(Sequence))
            {
                // Only an OK that produced a report replaces what the view shows.
                if (wizardForm.ShowDialog(FindForm()) == DialogResult.OK && wizardForm.ElectronicReport != null)
                {
                    // Clearing the field defeats the same-report check in LoadElectronicReport, so
                    // a fresh definition is built even if the wizard returns the same object.
                    m_ElectronicReport = null;
                    // The shared context is pointed at the new report too, not only this view.
                    m_ContextHelper.CurrentElectronicReport = wizardForm.ElectronicReport;
                    LoadElectronicReport(wizardForm.ElectronicReport);
                    PreviewCurrentInjection();
                }
            }
        }

        private void ShowPropertyPage(string pageId)
        {
            // Used without a null check; MayExecute enables the command only when a property
            // window with a window exists.
            IDataPresentationPropertyWindow propertyWindow = m_Environment.PropertyWindow;
            // The content is set only when the window shows something else.
            if (propertyWindow.Content != m_PropertyWindowContent)
                propertyWindow.Content = m_PropertyWindowContent;
            // The id "SignatureStateProperties" opens page 1; any other id opens page 0.
            propertyWindow.ActivePage = pageId == "SignatureStateProperties" ? 1 : 0;
            propertyWindow.Visible = true;
        }

        private void NotifyStatusChanged(string statusId)
        {
            if (StatusChanged != null)
                StatusChanged(this, new StatusChangedEventArgs(statusId));
        }

        #endregion

        #region previewer events

        private void OnPreviewer_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // On a zoom change the view control gets the previewer's new factor before the event
            // is passed on unchanged.
            if (e.StatusId == "ZoomFactorChanged")
                m_ViewControl.SetZoomFactor(m_Previewer.QueryStatusDouble("ZoomFactor"));
            if (StatusChanged != null)
                StatusChanged(this, e);
        }

        private void OnPreviewer_InjectionChanged(object sender, EventArgs e)
        {
            // The previewer's event carries no injection, so the current relative id is read from
            // the previewer and sent on.
            if (ElectronicInjectionReportChanged != null)
                ElectronicInjectionReportChanged(this, new InjectionChangedEventArgs(m_Previewer.CurrentRelativeInjectionId));
        }

        #endregion

        /// <summary>
        /// Unsubscribes from the previewer and disposes the ribbon tab, property content and
        /// renderer; the view control is a child control, which base.Dispose disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Previewer.StatusChanged -= OnPreviewer_StatusChanged;
                m_Previewer.InjectionChanged -= OnPreviewer_InjectionChanged;
                m_RibbonTab.Dispose();
                m_PropertyWindowContent.Dispose();
                m_Renderer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
