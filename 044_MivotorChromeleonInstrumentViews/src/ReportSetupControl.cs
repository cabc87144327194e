using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// UI Group box representing reporting settings for a queue item.
    /// </summary>
    public partial class ReportSetupControl : UserControl
    {
        /// <summary>
        /// The export and print settings for each instrument
        /// </summary>
        private static readonly List<ReportSettings> s_ReportInfo = new List<ReportSettings>();
        /// <summary>
        /// The currently selected instrument
        /// </summary>
        private IInstrument m_Instrument;

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.UserControl and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // QueueReportSettings is static and outlives this control, so the handler must be
                // removed here. Otherwise the settings object keeps the disposed control alive and
                // keeps calling UpdateControls on it.
                if (QueueReportSettings != null)
                    QueueReportSettings.PropertyChanged -= OnQueueReportSettingsChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Return the active form from the collection of open forms
        /// which we take represents the main application window.
        /// </summary>
        internal static IWin32Window Owner
        {
            get
            {
                // Form.ActiveForm is null while the application is not in the foreground, so fall
                // back to the first visible open form. The result can still be null when no form
                // is visible.
                var frame = Form.ActiveForm;
                if (frame == null)
                {
                    frame = Application.OpenForms.OfType<Form>().FirstOrDefault(form => form.Visible);
                }
                return frame;
            }
        }

        /// <summary>
        /// Report Setting objects for all instruments.
        /// </summary>
        internal static List<ReportSettings> ReportInfo
        {
            get { return s_ReportInfo; }
        }

        /// <summary>
        /// Report setting for last selected instrument.
        /// </summary>
        internal static ReportSettings QueueReportSettings { get; private set; }

        /// <summary>
        /// Selected instrument object
        /// </summary>
        internal IInstrument SelectedInstrument
        {
            get { return m_Instrument; }
            set
            {
                // A null value is ignored and the previous instrument stays selected. Choosing the
                // same instrument again does nothing, so its labels are not reset.
                if (m_Instrument != value && value != null)
                {
                    m_Instrument = value;

                    //  Have we got report settings for this instrument ?
                    //  No create and add output devices for this instrument.
                    if (!ReportInfo.Any(x => x.Instrument == m_Instrument))
                    {
                        // Check-box handlers stay detached while the new settings entry is created
                        // and added, so nothing runs against a half-updated ReportInfo.
                        UnregisterEvents();
                        ReportInfo.Add(new ReportSettings(m_Instrument));
                        RegisterEvents();
                    }

                    // The handler is detached from the previously selected settings object.
                    if (QueueReportSettings != null)
                        QueueReportSettings.PropertyChanged -= OnQueueReportSettingsChanged;

                    //  Save a reference to the report settings for currently selected instrument.
                    QueueReportSettings = ReportInfo.Single(x => x.Instrument == m_Instrument);

                    m_MenuItemPrintReset.Enabled = !string.IsNullOrEmpty(QueueReportSettings.XmlPrintSettings);
                    m_MenuItemExportReset.Enabled = !string.IsNullOrEmpty(QueueReportSettings.XmlExportSettings);
                    // Both labels go back to "undefined" on every instrument switch.
                    // UpdatePrintReportStatus and UpdateExportReportStatus fill in the real text
                    // later.
                    QueueReportSettings.PrintLabel = Resources.ReportTemplateUndefined;
                    QueueReportSettings.ExportLabel = Resources.ReportTemplateUndefined;

                    // This subscribes to the newly selected settings object only. Dispose removes
                    // the handler from whichever settings are current at that moment.
                    QueueReportSettings.PropertyChanged += OnQueueReportSettingsChanged;
                }
            }
        }

        /// <summary>
        /// Raises UI update when a report weetings value is changed
        /// </summary>
        private void OnQueueReportSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateControls(QueueReportSettings);
        }

        #region  Construction

        /// <summary>	
        /// Creates the control.
        /// </summary>
        public ReportSetupControl()
        {
            InitializeComponent();
        }

        #endregion Construction

        #region Initialization

        /// <summary>
        /// Views the Reporting Settings for the current instrument, prepared before the instrument starts.
        /// </summary>
        /// <param name="instrument">Instrument for which we setup reporting</param>
        /// <param name="queueItem">Currently selected queue item</param>
        internal void InitializeReporting(IInstrument instrument, ISequenceQueueUiItem queueItem)
        {
            SelectedInstrument = instrument;
            // A null queue item always disables reporting. A non-null item enables it only once
            // the window handle exists; before that, nothing is enabled or refreshed here.
            if (queueItem == null)
                EnableReporting(false, instrument);
            else if (IsHandleCreated)
                EnableReporting(true, instrument);
        }

        /// <summary>
        /// Updates the UI with the latest print and export settings for the current instrument.
        /// </summary>
        /// <param name="reportSettings">Report Settings object that belongs to the current queue item.</param>
        internal void UpdateControls(ReportSettings reportSettings)
        {
            if (reportSettings == null)
            {
                m_CheckBoxPrintReport.Checked = false;
                m_CheckBoxExportReport.Checked = false;
                m_ComboBoxReportingOption.SelectedIndex = -1;
                m_MenuItemPrintReset.Enabled = false;
                m_MenuItemExportReset.Enabled = false;
                m_PrintSettings.Text = Resources.ReportTemplateUndefined;
                m_ExportSettings.Text = Resources.ReportTemplateUndefined;
            }
            else
            {
                // When queue is empty, we should not allow Reset
                bool isEmptyQueue = reportSettings.Instrument.QueueItems.SafeToList().Any() ? false : true;

                m_CheckBoxPrintReport.Checked = reportSettings.PrintReport;
                m_CheckBoxExportReport.Checked = reportSettings.ExportReport;
                // The ReportingOption value is used directly as the combo index, so the combo
                // items must stay in the same order as the enum values.
                m_ComboBoxReportingOption.SelectedIndex = (int)reportSettings.ReportingOption;
                m_MenuItemPrintReset.Enabled = !isEmptyQueue && !string.IsNullOrEmpty(reportSettings.XmlPrintSettings);
                m_MenuItemExportReset.Enabled = !isEmptyQueue && !string.IsNullOrEmpty(reportSettings.XmlExportSettings);
                m_PrintSettings.Text = reportSettings.PrintLabel;
                m_ExportSettings.Text = reportSettings.ExportLabel;
            }
        }

        /// <summary>
        /// Updates the UI with the latest export and print settings for the current instrument.
        /// </summary>
        /// <param name="state">Whether to enable or disable groupbox controls.</param>
        internal void EnableControls(bool state)
        {
            m_CheckBoxPrintReport.Enabled = state;
            m_CheckBoxExportReport.Enabled = state;
            m_PrintSettings.Enabled = state;
            m_ExportSettings.Enabled = state;
            m_ComboBoxReportingOption.Enabled = state;
            // The setup buttons also need their check box ticked, so enabling the group does not
            // enable setup for an unticked output.
            m_SplitButtonPrintSetup.Enabled = state && m_CheckBoxPrintReport.Checked;
            m_SplitButtonExportSetup.Enabled = state && m_CheckBoxExportReport.Checked;
        }

        #endregion Initialization

        #region Print Setting File Handling

        private void OnPrintReportSetup(object sender, EventArgs e)
        {
            // The form is remembered so a cancelled dialog only closes a form that this call
            // created. A form prepared earlier is kept.
            PrintSettingsFormExtended previousPrintSettingsForm = QueueReportSettings.PrintSettingsForm;

            ISequence workingSequence = QueueReportSettings.GetWorkingSequence();

            if (QueueReportSettings.PrintSettingsForm == null)
                QueueReportSettings.PreparePrintSettingsForm(workingSequence);

            if (QueueReportSettings.PrintSettingsForm != null)
            {
                // Checking is paused for the whole modal dialog and resumed after either result.
                ModalityReminder.StopChecking(); 
                if (QueueReportSettings.PrintSettingsForm.ShowDialog(this) == DialogResult.OK)
                {
                    CmDataWriter writer = new CmDataWriter();
                    writer.Target.WriteObject(ReportSettings.PrintSettingsName, QueueReportSettings.PrintSettingsForm.EditingObject);

                    // Stored settings are the serialized editing object. An empty string means the
                    // default template is used.
                    QueueReportSettings.XmlPrintSettings = writer.XmlDocument.OuterXml;

                    UpdatePrintReportStatus();
                }
                //  If the PrintSettingsForm was prepared by this function, 
                //  then close it when the dialog was cancelled.
                else if (previousPrintSettingsForm == null)
                {
                    QueueReportSettings.ClosePrintSettingsForm();
                }
                ModalityReminder.StartChecking(); 
            }
        }

        private void OnPrintReportReset(object sender, EventArgs e)
        {
            ResetPrintSettings(true);
        }

        private void ResetPrintSettings(bool forceReset = false)
        {
            if (forceReset)
            {
                QueueReportSettings.ClosePrintSettingsForm();
                QueueReportSettings.XmlPrintSettings = string.Empty;
            }
            UpdatePrintReportStatus(forceReset);
        }

        private void UpdatePrintReportStatus(bool forceReset = false)
        {
            try
            {
                if (m_CheckBoxPrintReport.Checked)
                {
                    // Ownership is claimed only when nobody holds it, so an existing owner is
                    // never overridden.
                    if (QueueReportSettings.Instrument.QueueControl.PrintingOwner == PrintingOwner.Unclaimed)
                    {
                        //
                        //  With no one owning the printer, we want to claim it.
                        //
                        QueueReportSettings.Instrument.QueueControl.SetPrintingOwner(PrintingOwner.Client);
                    }

                    // Ownership is read again after claiming, because the claim may not have taken
                    // effect. Anything other than Client means another client owns printing.
                    if (QueueReportSettings.Instrument.QueueControl.PrintingOwner != PrintingOwner.Client)
                    {
                        //
                        //  Not unclaimed, but we're not the printing owner.
                        //  We can't override another set, so show this unusual message.
                        //  Uncheck control, because the option is ineffective.
                        //
                        m_PrintSettings.Text = Resources.OtherClientOwnsPrinting;
                    }
                    else //  We made, or someone else has already made, this machine 
                    {    //  the printing owner, we're allowed to display output.

                        if (string.IsNullOrEmpty(QueueReportSettings.XmlPrintSettings))
                        {
                            m_PrintSettings.Text = Resources.ReportTemplateDefault;
                            m_MenuItemPrintReset.Enabled = false;
                            //  If the View options were never determined, then use the
                            //  default settings.
                        }
                        else
                        {
                            m_PrintSettings.Text = Resources.UseModifiedRepotTemplate;
                            m_MenuItemPrintReset.Enabled = true;
                            //  User report, with possibly modified View selections,
                            //  will be used.
                        }
                    }
                    // The label is saved before the check box is cleared below, so the settings
                    // keep the "other client owns printing" text.
                    QueueReportSettings.PrintLabel = m_PrintSettings.Text;

                    //  Something went wrong, show that the check box is empty.
                    if (m_PrintSettings.Text == Resources.OtherClientOwnsPrinting)
                    {
                        // Clearing the box raises CheckStateChanged again. That call runs
                        // ReleasePrintingOwner, which releases nothing here because this client is
                        // not the owner, and it stores PrintReport as false.
                        m_CheckBoxPrintReport.Checked = false;
                    }
                }
                else
                {   //  Check box is empty
                    ReleasePrintingOwner();
                }
            }
            catch (Exception x)
            {
                ChromeleonExceptionHandler.ReportError(x, ErrorReportMode.MessageBox, x.Message);

                // The handler is detached while the box is restored to the stored value. Without
                // this, the restore would run this method again and could claim or release
                // ownership a second time.
                m_CheckBoxPrintReport.CheckStateChanged -= OnPrintReportCheckChanged;
                m_CheckBoxPrintReport.Checked = QueueReportSettings.PrintReport;
                m_CheckBoxPrintReport.CheckStateChanged += OnPrintReportCheckChanged;
            }
        }

        /// <summary>
        /// Printing and export share one ownership, so ownership is released only when both boxes
        /// are clear. It is released only if this client holds it.
        /// </summary>
        private void ReleasePrintingOwner()
        {
            //
            //  Unclaim the printing ownership when both check boxes are cleared.
            //
            if (!m_CheckBoxPrintReport.Checked && !m_CheckBoxExportReport.Checked)
            {
                if (QueueReportSettings.Instrument.QueueControl.PrintingOwner == PrintingOwner.Client)
                {
                    QueueReportSettings.Instrument.QueueControl.SetPrintingOwner(PrintingOwner.Unclaimed);
                }
            }
        }
        #endregion Print Setting File Handling

        #region Export Setting File Handling

        private void OnExportReportSetup(object sender, EventArgs e)
        {
            // The form is remembered so a cancelled dialog only closes an export form that this
            // call created.
            ExportSettingsFormExtended previousExportSettingsForm = QueueReportSettings.ExportSettingsForm;

            ISequence sequence = QueueReportSettings.GetWorkingSequence();

            if (QueueReportSettings.ExportSettingsForm == null)
                QueueReportSettings.PrepareExportSettingsForm(sequence);

            if (QueueReportSettings.ExportSettingsForm != null)
            {
                if (QueueReportSettings.ExportSettingsForm.ShowDialog(this) == DialogResult.OK)
                {
                    CmDataWriter writer = new CmDataWriter();
                    writer.Target.WriteObject(ReportSettings.ExportSettingsName, QueueReportSettings.ExportSettingsForm.EditingExportSettings);

                    // An empty XmlExportSettings means the default export template is used.
                    QueueReportSettings.XmlExportSettings = writer.XmlDocument.OuterXml;

                    UpdateExportReportStatus();
                }
                //  If the ExportSettingsForm was prepared by this function,
                //  then close it when the dialog was cancelled.
                else if (previousExportSettingsForm == null)
                {
                    QueueReportSettings.CloseExportSettingsForm();
                }
            }
        }

        private void OnExportReportReset(object sender, EventArgs e)
        {
            ResetExportSettings(true);
        }

        private void ResetExportSettings(bool forceReset = false)
        {
            if (forceReset)
            {
                QueueReportSettings.CloseExportSettingsForm();
                QueueReportSettings.XmlExportSettings = string.Empty;
            }
            UpdateExportReportStatus(forceReset);
        }
        
        private void UpdateExportReportStatus(bool forceReset = false)
        {
            try
            {
                if (m_CheckBoxExportReport.Checked)
                {
                    // Export claims the same printing ownership as print, and it is claimed only
                    // when nobody holds it.
                    if (QueueReportSettings.Instrument.QueueControl.PrintingOwner == PrintingOwner.Unclaimed)
                    {
                        //  With no one owning the printer, we want to claim it.
                        QueueReportSettings.Instrument.QueueControl.SetPrintingOwner(PrintingOwner.Client);
                    }

                    // Ownership is read again after claiming; anything other than Client means
                    // another client owns it.
                    if (QueueReportSettings.Instrument.QueueControl.PrintingOwner != PrintingOwner.Client)
                    {
                        //  Not unclaimed, but we're not the printing owner.
                        //  We can't override another set, so show this unusual message.

                        //  Uncheck control, because the option is ineffective.
                        m_ExportSettings.Text = Resources.OtherClientOwnsPrinting;
                    }
                    else //  We made, or someone else has already made, this machine 
                    {    //  the printing owner, we're allowed to display output.
                        if (string.IsNullOrEmpty(QueueReportSettings.XmlExportSettings))
                        {
                            m_ExportSettings.Text = Resources.ReportTemplateDefault;
                            m_MenuItemExportReset.Enabled = false;
                            //  If the View options were never determined, then use the
                            //  default settings.
                        }
                        else
                        {
                            m_ExportSettings.Text = Resources.UseModifiedRepotTemplate;
                            m_MenuItemExportReset.Enabled = true;
                            //  User report, with possibly modified View selections,
                            //  will be used.
                        }
                    }

                    // The label is saved before the check box may be cleared below.
                    QueueReportSettings.ExportLabel = m_ExportSettings.Text;
                    //  Something went wrong, show that the check box is empty.
                    if (m_ExportSettings.Text == Resources.OtherClientOwnsPrinting)
                    {
                        // Clearing the box raises CheckStateChanged again. That call stores
                        // ExportReport as false and runs ReleasePrintingOwner.
                        m_CheckBoxExportReport.Checked = false;
                    }
                }
                else 
                {   //  Check box is empty
                    ReleasePrintingOwner();
                }
            }
            catch (Exception x)
            {
                ChromeleonExceptionHandler.ReportError(x, ErrorReportMode.MessageBox, x.Message);

                m_CheckBoxExportReport.CheckStateChanged -= OnExportReportCheckChanged;
                // The handler is detached so restoring the stored value does not run this method
                // again.
                m_CheckBoxExportReport.Checked = QueueReportSettings.ExportReport;
                m_CheckBoxExportReport.CheckStateChanged += OnExportReportCheckChanged;
            }
        }

        #endregion Export Setting file Handling

        #region Event Handler

        private void OnExportReportCheckChanged(object sender, EventArgs e)
        {
            // The status update runs first because it may clear the box. The button state and
            // ExportReport are then taken from the final Checked value.
            UpdateExportReportStatus();
            m_SplitButtonExportSetup.Enabled = m_CheckBoxExportReport.Checked;
            QueueReportSettings.ExportReport = m_CheckBoxExportReport.Checked;
        }

        private void OnPrintReportCheckChanged(object sender, EventArgs e)
        {
            // The status update runs first because it may clear the box after ownership fails.
            // PrintReport then stores the final value.
            UpdatePrintReportStatus();
            m_SplitButtonPrintSetup.Enabled = m_CheckBoxPrintReport.Checked;
            QueueReportSettings.PrintReport = m_CheckBoxPrintReport.Checked;
        }

        /// <summary>
        /// How many instruments are configured for autoprinting or autoexporting?
        /// </summary>
        /// <returns>Count of instruments configured to print or export.</returns>
        public static int InstrumentsWithReportingEnabled()
        {
            // Only running instruments with at least one queue item are counted. Reporting enabled
            // on an idle or empty instrument does not count.
            return ReportInfo.Count(x => (x.PrintReport || x.ExportReport) 
                && x.Instrument != null && x.Instrument.Running 
                && x.Instrument.QueueItems.Any());
        }

        private void OnReportingOptionIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 after UpdateControls(null). That value is skipped so the stored
            // option is not overwritten.
            if (m_ComboBoxReportingOption.SelectedIndex >= 0)
            {
                // The cast depends on the combo items being in the same order as ReportingOption.
                QueueReportSettings.ReportingOption = (ReportingOption)m_ComboBoxReportingOption.SelectedIndex;
            }
        }

        #endregion Event Handler

        #region Event Registrations

        /// <summary>
        /// Enables or Disable the reporting i.e. groupbox to print or export data.
        /// </summary>
        /// <param name="enable">Whether to enable or disable  the reporting i.e. groupbox</param>
        /// <param name="instrument">Instrumnet object for which to enable reporting</param>
        /// <param name="queueItem">Queue item for which to enable reporting</param>
        internal void EnableReporting(bool enable, IInstrument instrument, ISequenceQueueUiItem queueItem = null)
        {
            //  instrument != null -> Only if the queue is started
            if (instrument != null)
            {
                // UpdateControls sets the check boxes. With handlers attached, each change would
                // claim or release ownership and write back to the settings, so the handlers are
                // detached first.
                UnregisterEvents();
                UpdateControls(QueueReportSettings);
                RegisterEvents();
            }

            // Without this privilege, the controls stay disabled and ownership is not touched,
            // even while the queue runs.
            bool canPrintExport = LogonData.HasPrivilege("PrintExportUnsavedData");

            //  Enable reporting when the queue is running only if can print or export.
            //  Note that QueueSelectionChanged triggers cases where running,
            //  with a valid queue item selected, but no instrument yet defined.
            EnableControls(enable && canPrintExport);

            //  Only update reporting once out of the running mode.
            if (enable && canPrintExport)
            {
                // Export is updated before print. The second call sees the ownership the first one
                // may have claimed, so both report the same owner.
                UpdateExportReportStatus();
                UpdatePrintReportStatus();
            }
        }

        private void RegisterEvents()
        {
            // The designer already attaches these handlers, so this method must only be called
            // after UnregisterEvents. Otherwise each handler would run twice.
            m_CheckBoxExportReport.CheckStateChanged += OnExportReportCheckChanged;
            m_CheckBoxPrintReport.CheckStateChanged += OnPrintReportCheckChanged;
        }

        private void UnregisterEvents()
        {
            m_CheckBoxExportReport.CheckStateChanged -= OnExportReportCheckChanged;
            m_CheckBoxPrintReport.CheckStateChanged -= OnPrintReportCheckChanged;
        }
        #endregion Event Registrations
    }
}
