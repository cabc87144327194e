/*
 * Provides a form control for editing export settings: a destination folder and subfolder formula,
 * one checkbox per export format with a parameters button beside it, and OK/Cancel buttons. It
 * runs in one of two modes. The sequence overload of Initialize binds it to a batch sequence
 * collection, and destination edits go into that collection. The target overload queries an
 * IChangeCommandTarget for an IExportSettings and edits a clone held in m_EditingObject, which
 * EditingObject exposes. Validating handlers check the location and formula against whichever
 * source is set, and the OK click runs ValidateChildren before raising OkButtonClicked. The
 * checkbox and parameter-button handlers write straight into m_EditingObject, so they depend on
 * the target overload having supplied one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class ExportSettingsControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Builds the designer layout only; no data is shown until one of the Initialize overloads
        /// runs.
        /// </summary>
        public ExportSettingsControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Source queried with "ExportSettingsGetExportSettings"; it stays null in sequence mode,
        /// which makes SetExportSettings() do nothing.
        /// </summary>
        private Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget m_ExportSettingsTarget = null;
        /// <summary>
        /// Working clone edited in place by OnCheckedChanged, SetLocation, SetDirectoryFormula and
        /// the parameter dialogs; it is null until the target overload of Initialize gets a
        /// non-null target.
        /// </summary>
        private IExportSettings m_EditingObject = null;
        /// <summary>
        /// Second clone taken from the same queried settings at the same moment as m_EditingObject.
        /// </summary>
        private IExportSettings m_BackupExportSettings = null;
        /// <summary>
        /// Passed on to ExternalProgramParametersForm; OnlyEdit also makes Initialize skip the
        /// modify-privilege check.
        /// </summary>
        private EditMode m_EditMode = EditMode.EditAndExport;
        private BatchMode m_BatchMode = BatchMode.Execution;
        /// <summary>
        /// Handed to most parameter dialogs; it is reset to null when the single-argument
        /// Initialize runs.
        /// </summary>
        private IEnumerable<IInjection> m_InjectionCollection;
        /// <summary>
        /// When non-null, this collection takes priority over m_EditingObject for validating and
        /// storing the folder and subfolder.
        /// </summary>
        private BatchReportExportSequenceCollection m_SequenceCollection;
        /// <summary>
        /// Doubles as the "already created" flag for AddExportSequencesControls, which makes that
        /// method run its body at most once.
        /// </summary>
        private SeparatorLine m_SeparatorLineExportSequences;
        private ExportSequences m_ExportSequences;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ErrorProvider errorProviderLocation;
        private SeparatorLine separatorLineExportFormats;
        private TextBoxExt textBoxLocation;
        private SeparatorLine separatorLineDestination;
        private System.Windows.Forms.Label labelLocation;
        private ButtonAdv buttonBrowseLocation;
        private VariableFormulaTextBox variableFormulaTextBox;
        private System.Windows.Forms.Label labelDirectoryFormula;
        private CheckBoxAdv checkBoxTextFormatResults;
        private CheckBoxAdv checkBoxTextFormatRawData;
        private CheckBoxAdv checkBoxExcelFormat;
        private CheckBoxAdv checkBoxPDFFormat;
        private ButtonAdv buttonTextFormatResultParameters;
        private ButtonAdv buttonTextFormatRawDataParameters;
        private ButtonAdv buttonExcelFormatParameters;
        private ButtonAdv buttonPDFFormatParameters;
        private CheckBoxAdv checkBoxCallExternalProgram;
        private SeparatorLine separatorLineExternalProgram;
        private ButtonAdv buttonExternalProgramParameters;
        private ButtonAdv buttonOkay;
        private ButtonAdv buttonCancel;
        private System.Windows.Forms.ErrorProvider errorProviderDirectory;
        private ButtonAdv buttonAnDIFormatParameters;
        private CheckBoxAdv checkBoxAnDIFormat;
        private ButtonAdv buttonGAMLFormatParameters;
        private CheckBoxAdv checkBoxGAMLFormat;
        private System.Windows.Forms.Panel panelExportDestination;
        private System.Windows.Forms.Panel panelExportFormats;
        private ButtonAdv buttonRawFormatParameters;
        private CheckBoxAdv checkBoxRawFormat;
        private ButtonAdv buttonCmbxParameters;
        private CheckBoxAdv checkBoxCmbx;

        /// <summary>
        /// Only OnlyEdit changes behaviour in the shown code, by skipping the privilege lookup;
        /// both values are forwarded to the external program dialog.
        /// </summary>
        public enum EditMode
        {
            EditAndExport,
            OnlyEdit
        }

        #region Properties

        /// <summary>
        /// Read this after OkButtonClicked to get the edited clone; it is null in sequence mode.
        /// </summary>
        public IExportSettings EditingObject
        {
            get { return m_EditingObject; }
        }

        /// <summary>
        /// Both Initialize overloads overwrite this, so a host that sets it must do so after
        /// initializing.
        /// </summary>
        [Browsable(false)]
        public bool OkayButtonEnabled
        {
            get { return buttonOkay.Enabled; }
            set { buttonOkay.Enabled = value; }
        }

        internal ButtonAdv OkButton
        {
            get { return buttonOkay; }
        }

        internal ButtonAdv CancelButton
        {
            get { return buttonCancel; }
        }

        [Browsable(false)]
        public bool OkayButtonVisible
        {
            get { return buttonOkay.Visible; }
            set { buttonOkay.Visible = value; }
        }

        [Browsable(false)]
        public bool CancelButtonVisible
        {
            get { return buttonCancel.Visible; }
            set { buttonCancel.Visible = value; }
        }

        /// <summary>
        /// Null after the single-argument Initialize, and also when the target overload is given a
        /// null target.
        /// </summary>
        public IChangeCommandTarget ExportSettingsTarget
        {
            get { return m_ExportSettingsTarget; }
        }

        #endregion // Properties

        #region Public Methods

        /// <summary>
        /// Clears the target and injections so that SetExportSettings() becomes a no-op, then opens
        /// sequence mode with the format panel hidden; m_EditingObject keeps whatever it held
        /// before.
        /// </summary>
        public void Initialize(BatchReportExportSequenceCollection sequenceCollection)
        {
            m_ExportSettingsTarget = null;
            m_InjectionCollection = null;
            Initialize( sequenceCollection, false);
        }

        public void Initialize(BatchReportExportSequenceCollection sequenceCollection, bool exportFormatsControlsVisible)
        {
            // Mode and batch mode are forced back to their defaults so that a previous target-mode
            // setup does not leak into the external program dialog.
            m_SequenceCollection = sequenceCollection;
            m_EditMode = EditMode.EditAndExport;
            m_BatchMode = BatchMode.Execution;

            panelExportFormats.Visible = exportFormatsControlsVisible;
            // With the formats hidden, the sequence list takes the panel's place. Both destination
            // fields show the template-default text, which GetFolderFromControlText later turns
            // back into an empty folder.
            if (!exportFormatsControlsVisible)
            {
                AddExportSequencesControls(false);
                textBoxLocation.Text = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DefaultFromReportTemplate;
                variableFormulaTextBox.Formula = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DefaultFromReportTemplate;
                variableFormulaTextBox.HintTextToClear = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DefaultFromReportTemplate;
            }

            bool haveInjectionsToExport = m_SequenceCollection.HaveDataToExport;
            // This disables every direct child, including both panels, so the destination panel
            // and OK must be re-enabled afterwards, and only when there is data to export.
            EnableSettingControls(false);
            panelExportDestination.Enabled = haveInjectionsToExport;
            buttonOkay.Enabled = haveInjectionsToExport;

            if (haveInjectionsToExport)
            {
                // The first collection able to export a default report supplies the report context
                // for the formula box; if none can, the formula box stays disabled.
                BatchReportInjectionCollection injectionCollection = m_SequenceCollection.FirstOrDefault((BatchReportExportInjectionCollection item) => item.CanExportDefaultReport);
                variableFormulaTextBox.Enabled = (injectionCollection != null);
                if (injectionCollection != null)
                {
                    variableFormulaTextBox.ReportContext = injectionCollection.ReportDefinition.CurrentReportContext;
                }
            }
        }

        /// <summary>
        /// Re-queries the target and replaces the working copy with a fresh clone, then redisplays
        /// it. If the query does not yield an IExportSettings, the old working copy is shown again.
        /// </summary>
        public void SetExportSettings()
        {
            if (m_ExportSettingsTarget != null)
            {
                var es = m_ExportSettingsTarget.QueryStatus("ExportSettingsGetExportSettings", null) as IExportSettings;
                if (null != es)
                {
                    // Edits go to the object returned by Clone, not to the reference the target
                    // returned.
                    m_EditingObject = es.Clone() as IExportSettings;
                }

                // Show it on GUI controls 
                InitializeExportSettings(m_EditingObject);
            }
        }

        /// <summary>
        /// Shows the given settings without storing them as the working copy; a null argument is
        /// ignored. Assigning Checked in InitializeExportSettings can fire OnCheckedChanged, which
        /// writes each changed flag into m_EditingObject.
        /// </summary>
        internal void SetExportSettings( IExportSettings exportSettings)
        {
            if (exportSettings != null)
            {
                InitializeExportSettings(exportSettings);
            }
        }

        /// <summary>
        /// Creates the sequence separator and list once and positions them relative to the format
        /// panel. The separator copies its colours, size and left edge from
        /// separatorLineExternalProgram.
        /// </summary>
        private void AddExportSequencesControls(bool exportFormatsControlsVisible)
        {
            if (m_SeparatorLineExportSequences != null)
            {
                // Controls are already initialized
                return;
            }

            m_SeparatorLineExportSequences = new SeparatorLine();
            m_SeparatorLineExportSequences.Text = Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ExportSequences;
            this.Controls.Add(m_SeparatorLineExportSequences);

            m_ExportSequences = new ExportSequences(m_SequenceCollection);
            this.Controls.Add(m_ExportSequences);

            m_SeparatorLineExportSequences.BackColor = separatorLineExternalProgram.BackColor;
            m_SeparatorLineExportSequences.LineColor = separatorLineExternalProgram.LineColor;
            m_SeparatorLineExportSequences.Width = separatorLineExternalProgram.Width;
            m_SeparatorLineExportSequences.Height = separatorLineExternalProgram.Height;
            m_SeparatorLineExportSequences.Left = separatorLineExternalProgram.Left;

            m_ExportSequences.Left = checkBoxCallExternalProgram.Left;
            // Insets the list equally on both sides; for example, a Width of 400 and a Left of 12
            // give 400 - 24 = 376.
            m_ExportSequences.Width = this.Width - 2 * m_ExportSequences.Left;
            
            // The true branch stacks the list below the visible format panel and grows the layout.
            // The false branch lays it over the hidden panel's area.
            if( exportFormatsControlsVisible)
            {
                // Adjust the location of the new controls Separator and m_ExportSequences below the checkbox checkBoxAnDIFormat
                // 1. get the vertical distance between the checkbox checkBoxAnDIFormat and the separator line separatorLineExternalProgram
                int deltaY = separatorLineExternalProgram.Top - checkBoxAnDIFormat.Top - checkBoxAnDIFormat.Height;

                // 2. adjust Separator Top location
                m_SeparatorLineExportSequences.Top = panelExportFormats.Top + panelExportFormats.Height + deltaY;

                // 3. adjust m_ExportSequences location
                m_ExportSequences.Top = m_SeparatorLineExportSequences.Top + m_SeparatorLineExportSequences.Height;
                // Fixed list height in the stacked layout; the growth below adds this to the
                // separator height.
                m_ExportSequences.Height = 120;

                // 4. Adjust control size
                int deltaHeight = m_SeparatorLineExportSequences.Height + m_ExportSequences.Height;
                this.Height += deltaHeight;
                // Walks up the parent chain to grow only the nearest UserControl or Form by the
                // same amount, so the added rows fit without overlapping the buttons.
                for (Control parent = this.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent is UserControl || parent is Form)
                    {
                        parent.Height += deltaHeight;
                        break;
                    }
                }
            }
            else
            {
                // 2. adjust Separator Top location
                m_SeparatorLineExportSequences.Top = panelExportFormats.Top;

                // 3. adjust m_ExportSequences location and size
                m_ExportSequences.Top = m_SeparatorLineExportSequences.Top + m_SeparatorLineExportSequences.Height;
                // Fills the hidden panel's height exactly, with the separator taking the top
                // slice.
                m_ExportSequences.Height = panelExportFormats.Height - m_SeparatorLineExportSequences.Height;  // will fill full panel
            }

            // 5. Adjust the anchor of the new control Separator and the m_ExportSequences control
            m_SeparatorLineExportSequences.Anchor = separatorLineExternalProgram.Anchor;
            // Anchoring on all four sides lets the list stretch when the host resizes the control.
            m_ExportSequences.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        /// <summary>
        /// Initialize this control
        /// </summary>
        /// <param name="editMode"></param>
        /// <param name="exportSettingsTarget"></param>
        /// <param name="injectionCollection">used by the external program parameters control to get the injection specific macro variable binding values</param>
        /// <param name="batchMode"></param>
        public void Initialize(EditMode editMode, IChangeCommandTarget exportSettingsTarget, IEnumerable<IInjection> injectionCollection, BatchMode batchMode)
        {
            // m_SequenceCollection is left untouched here. If a sequence-mode Initialize ran
            // earlier, validation and storage still go to that collection.
            m_ExportSettingsTarget = exportSettingsTarget;
            m_InjectionCollection = injectionCollection;
            m_BatchMode = batchMode;
            if (exportSettingsTarget != null)
            {
                m_EditMode = editMode;

                var exportSettings = m_ExportSettingsTarget.QueryStatus("ExportSettingsGetExportSettings", null) as IExportSettings;

                // The target's object is cloned twice: one clone is edited and the other is kept
                // aside. A null query result makes this line throw.
                m_EditingObject = exportSettings.Clone() as IExportSettings;
                m_BackupExportSettings = exportSettings.Clone() as IExportSettings;

                // Everything is enabled first so that the privilege branch below can narrow it
                // down. EnableAllExportPanelControls also turns on every parameter button, which
                // InitializeExportSettings then sets back to match its checkbox.
                EnableSettingControls(true);
                EnableAllExportPanelControls(true);
                variableFormulaTextBox.ReportContext = exportSettings.ReportDefinition.CurrentReportContext;

                // Show it on GUI controls 
                InitializeExportSettings(m_EditingObject);

                // Enable okay button
                buttonOkay.Enabled = true;

                // OnlyEdit skips the privilege query, so every setting control stays enabled.
                if (editMode != EditMode.OnlyEdit)
                {
                    // Without the modify privilege, all setting controls are disabled, while OK
                    // stays enabled because EnableSettingControls excludes it.
                    bool hasModifyExportSettingsPrivilege = exportSettingsTarget.QueryStatusBoolean("ExportSettingsHasModifyExportSettingsPrivilege");
                    if (!hasModifyExportSettingsPrivilege)
                    {
                        EnableSettingControls(false);
                        // A settings object with no report data item can still be partly edited if
                        // the separate default-settings privilege is granted.
                        if (exportSettings.ReportDefinition.DataItem == null)
                        {
                            // This is a ReportlessBatchExportSettings
                            try
                            {
                                // CheckPrivilege reports a missing privilege by throwing. The
                                // empty catch then leaves every setting control disabled, and
                                // EnableReportlessExportControls is reached only on success.
                                LogonData.CheckPrivilege("ModifyDefaultExportSettings");
                                EnableReportlessExportControls();
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
            }
            else
            {
                // With no target there is nothing to edit. OK keeps whatever Enabled state it
                // already had, because EnableSettingControls skips it.
                m_EditingObject = null;
                EnableSettingControls(false);
            }
        }

        /// <summary>
        /// Copies each flag to its checkbox and enables the matching parameter button only when
        /// that flag is set. OnCheckedChanged keeps the same pairing, so a new format must be added
        /// in both places.
        /// </summary>
        private void InitializeExportSettings(IExportSettings exportSettings)
        {
            textBoxLocation.Text = exportSettings.Location;
            variableFormulaTextBox.Formula = exportSettings.DirectoryFormula;
            checkBoxTextFormatResults.Checked = exportSettings.ExportResultsToText;
            buttonTextFormatResultParameters.Enabled = exportSettings.ExportResultsToText;
            checkBoxTextFormatRawData.Checked = exportSettings.ExportRawDataToText;
            buttonTextFormatRawDataParameters.Enabled = exportSettings.ExportRawDataToText;
            checkBoxPDFFormat.Checked = exportSettings.ExportResultsToPDF;
            buttonPDFFormatParameters.Enabled = exportSettings.ExportResultsToPDF;
            checkBoxExcelFormat.Checked = exportSettings.ExportResultsToExcel;
            buttonExcelFormatParameters.Enabled = exportSettings.ExportResultsToExcel;
            checkBoxCallExternalProgram.Checked = exportSettings.CallExternalProgram;
            buttonExternalProgramParameters.Enabled = exportSettings.CallExternalProgram;
            checkBoxGAMLFormat.Checked = exportSettings.ExportResultsToGAML;
            buttonGAMLFormatParameters.Enabled = exportSettings.ExportResultsToGAML;
            checkBoxAnDIFormat.Checked = exportSettings.ExportResultsToAnDI;
            buttonAnDIFormatParameters.Enabled = exportSettings.ExportResultsToAnDI;
            checkBoxRawFormat.Checked = exportSettings.ExportDataToRaw;
            buttonRawFormatParameters.Enabled = exportSettings.ExportDataToRaw;
            checkBoxCmbx.Checked = exportSettings.ExportResultsToCmbx;
            buttonCmbxParameters.Enabled = exportSettings.ExportResultsToCmbx;
        }

        /// <summary>
        /// Touches only direct children: the two panels, OK, Cancel and the added sequence
        /// controls. Disabling a panel also makes its child controls unusable, while OK, Cancel and
        /// the sequence list are deliberately left as they are.
        /// </summary>
        private void EnableSettingControls(bool enable)
        {
            // Enable Disable only the controls inside the user control
            foreach (Control control in Controls)
            {
                if (control != buttonCancel && control != buttonOkay && control != m_ExportSequences)
                {
                    control.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Order matters here. Both panels are enabled first, and then everything inside the format
        /// panel is disabled except the kept checkboxes.
        /// </summary>
        private void EnableReportlessExportControls()
        {
            EnableExportPanels(true);
            DisableExportPanelControls();
        }

        private void EnableExportPanels(bool enable)
        {
            panelExportDestination.Enabled = enable;
            panelExportFormats.Enabled = enable;
        }

        /// <summary>
        /// Leaves only the GAML, AnDI, raw, raw-data text and Cmbx checkboxes (plus the separator)
        /// enabled. Every parameter button ends up disabled, whatever its checkbox state.
        /// </summary>
        private void DisableExportPanelControls()
        {
            // Disable only the controls inside the export format panels
            foreach (Control control in panelExportFormats.Controls)
            {
                if( control != checkBoxGAMLFormat &&
                    control != checkBoxAnDIFormat && 
                    control != checkBoxRawFormat && 
                    control != checkBoxTextFormatRawData &&
                    control != checkBoxCmbx &&
                    control != separatorLineExportFormats)
                {
                    control.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Resets the format panel after a possible earlier DisableExportPanelControls, including
        /// every parameter button regardless of its checkbox.
        /// </summary>
        private void EnableAllExportPanelControls(bool enable)
        {
            // Enable Disable only the controls inside the export format panels
            foreach (Control control in panelExportFormats.Controls)
            {
                control.Enabled = enable;
            }
        }

        /// <summary>
        /// Runs two checks in order and stops at the first failure: the generic path check on the
        /// argument, then the mode-specific ValidateLocation. Errors are shown on the browse
        /// button, not on the text box, and success clears them.
        /// </summary>
        private bool CheckLocation(string location)
        {
            string errorMessage;
            if (!BatchReporting.Utilities.ValidateLocation(location, out errorMessage))
            {
                errorProviderLocation.SetError(buttonBrowseLocation, errorMessage);
                return false;
            }

            // ValidateLocation reads textBoxLocation.Text rather than the argument, which is why
            // the browse handler writes the chosen path into the text box before calling
            // CheckLocation.
            if (!ValidateLocation(out errorMessage))
            {
                errorProviderLocation.SetError(buttonBrowseLocation, string.Format(CultureInfo.CurrentCulture, Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InvalidLocation, errorMessage));
                return false;
            }

            errorProviderLocation.Clear();
            return true;
        }

        /// <summary>
        /// Maps the template-default placeholder to an empty folder using an exact ordinal match;
        /// any other text, including differently cased placeholder text, is returned unchanged.
        /// </summary>
        private string GetFolderFromControlText(string controlText)
        {
            string reportTemplateText = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.DefaultFromReportTemplate;
            string folder = string.Empty;

            if (string.CompareOrdinal(controlText, reportTemplateText) != 0)
            {
                folder = controlText;
            }
            return folder;
        }

        /// <summary>
        /// Treats any exception as a validation failure and returns its message. In sequence mode
        /// the collection checks the folder; otherwise the path is interpreted with the location as
        /// its folder, and only whether that throws matters.
        /// </summary>
        private bool ValidateLocation(out string errorMessage)
        {
            try
            {
                if (m_SequenceCollection != null)
                {
                    string folder = GetFolderFromControlText(textBoxLocation.Text);
                    m_SequenceCollection.CheckFolder(folder);
                }
                else
                {
                    // try to interpret
                    BatchReportHelper.InterpretFilePath(
                        textBoxLocation.Text,
                        string.Empty,
                        string.Empty,
                        m_EditingObject.PDFResultParameters.FileExtension,
                        m_EditingObject.ReportDefinition.CurrentReportContext);
                }

                errorMessage = string.Empty;
                return true;
            }
            catch (Exception exc)
            {
                errorMessage = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Mirrors ValidateLocation for the subfolder formula, which is passed as the second path
        /// part of the interpretation.
        /// </summary>
        private bool ValidateDirectory(out string errorMessage)
        {
            try
            {
                if (m_SequenceCollection != null)
                {
                    string subFolder = GetFolderFromControlText(variableFormulaTextBox.Formula);
                    m_SequenceCollection.CheckSubFolder(subFolder);
                }
                else
                {
                    // try to interpret
                    BatchReportHelper.InterpretFilePath(
                        string.Empty,
                        variableFormulaTextBox.Formula,
                        string.Empty,
                        m_EditingObject.PDFResultParameters.FileExtension,
                        m_EditingObject.ReportDefinition.CurrentReportContext);
                }

                errorMessage = string.Empty;
                return true;
            }
            catch (Exception exc)
            {
                errorMessage = exc.Message;
                return false;
            }
        }

        #endregion // Public Methods

        #region Events

        public event System.EventHandler OkButtonClicked;
        public event System.EventHandler CancelButtonClicked;

        #endregion // Events

        #region Event Handling

        /// <summary>
        /// When a data source exists, ValidateChildren raises Validating on the child controls, and
        /// any cancelled check suppresses OkButtonClicked. With neither source set, the event is
        /// raised without validation.
        /// </summary>
        private void buttonOkay_Click(object sender, EventArgs e)
        {
            if ((m_SequenceCollection != null) || (m_EditingObject != null))
            {
                if (ValidateChildren())
                {
                    if (OkButtonClicked != null)
                    {
                        OkButtonClicked(this, e);
                    }
                }
            }
            else
            {
                if (OkButtonClicked != null)
                {
                    OkButtonClicked(this, e);
                }
            }
        }

        /// <summary>
        /// The designer sets CausesValidation to false on this button, so an invalid location or
        /// formula does not block cancelling.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (CancelButtonClicked != null)
            {
                CancelButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Identifies the checkbox by reference, stores its state into the working copy and toggles
        /// its parameter button. A null m_EditingObject would fail here; in the shown setups the
        /// format panel is disabled or hidden whenever no working copy exists.
        /// </summary>
        private void OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {	// not thread safe
            if (sender == checkBoxTextFormatResults)
            {
                m_EditingObject.ExportResultsToText = checkBoxTextFormatResults.Checked;
                buttonTextFormatResultParameters.Enabled = checkBoxTextFormatResults.Checked;
            }
            else if (sender == checkBoxTextFormatRawData)
            {
                m_EditingObject.ExportRawDataToText = checkBoxTextFormatRawData.Checked;
                buttonTextFormatRawDataParameters.Enabled = checkBoxTextFormatRawData.Checked;
            }
            else if (sender == checkBoxPDFFormat)
            {
                m_EditingObject.ExportResultsToPDF = checkBoxPDFFormat.Checked;
                buttonPDFFormatParameters.Enabled = checkBoxPDFFormat.Checked;
            }
            else if (sender == checkBoxExcelFormat)
            {
                m_EditingObject.ExportResultsToExcel = checkBoxExcelFormat.Checked;
                buttonExcelFormatParameters.Enabled = checkBoxExcelFormat.Checked;
            }
            else if (sender == checkBoxCallExternalProgram)
            {
                m_EditingObject.CallExternalProgram = checkBoxCallExternalProgram.Checked;
                buttonExternalProgramParameters.Enabled = checkBoxCallExternalProgram.Checked;
            }
            else if (sender == checkBoxGAMLFormat)
            {
                m_EditingObject.ExportResultsToGAML = checkBoxGAMLFormat.Checked;
                buttonGAMLFormatParameters.Enabled = checkBoxGAMLFormat.Checked;
            }
            else if (sender == checkBoxAnDIFormat)
            {
                m_EditingObject.ExportResultsToAnDI = checkBoxAnDIFormat.Checked;
                buttonAnDIFormatParameters.Enabled = checkBoxAnDIFormat.Checked;
            }
            else if (sender == checkBoxRawFormat)
            {
                m_EditingObject.ExportDataToRaw = checkBoxRawFormat.Checked;
                buttonRawFormatParameters.Enabled = checkBoxRawFormat.Checked;
            }
            else if (sender == checkBoxCmbx)
            {
                m_EditingObject.ExportResultsToCmbx = checkBoxCmbx.Checked;
                buttonCmbxParameters.Enabled = checkBoxCmbx.Checked;
            }
        }

        /// <summary>
        /// Writes the folder to the sequence collection when one is set, otherwise to the working
        /// copy, and then clears the location error.
        /// </summary>
        private void SetLocation(string folder)
        {
            if (m_SequenceCollection != null)
            {
                m_SequenceCollection.SetFolder(folder);
            }
            else
            {
                m_EditingObject.Location = folder;
            }
            errorProviderLocation.Clear();
        }

        /// <summary>
        /// Same routing as SetLocation, applied to the subfolder formula and the directory error
        /// provider.
        /// </summary>
        private void SetDirectoryFormula(string formula)
        {
            if (m_SequenceCollection != null)
            {
                m_SequenceCollection.SetSubFolder(formula);
            }
            else
            {
                m_EditingObject.DirectoryFormula = formula;
            }
            errorProviderDirectory.Clear();
        }

        /// <summary>
        /// Validated fires only when Validating was not cancelled, so only checked text is stored
        /// here, with placeholder text becoming an empty folder.
        /// </summary>
        private void OnValidatedLocation(object sender, EventArgs e)
        {
            string folder = GetFolderFromControlText(textBoxLocation.Text);
            SetLocation(folder);
        }

        private void OnValidatedDirectory(object sender, EventArgs e)
        {
            string formula = GetFolderFromControlText(variableFormulaTextBox.Formula);
            SetDirectoryFormula(formula);
        }

        /// <summary>
        /// Trims the text first so that the check and the later Validated store see the same value.
        /// Cancelling marks the entry invalid; with AutoValidate set to EnableAllowFocusChange,
        /// focus can still leave the box, but ValidateChildren fails again when OK is clicked.
        /// </summary>
        private void OnValidatingLocation(object sender, CancelEventArgs e)
        {
            textBoxLocation.Text = textBoxLocation.Text.Trim();
            string folder = GetFolderFromControlText(textBoxLocation.Text);

            if (!CheckLocation(folder))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// On failure the error is attached to the formula box itself; on success the error is
        /// cleared later by SetDirectoryFormula through OnValidatedDirectory.
        /// </summary>
        private void OnValidatingDirectory(object sender, CancelEventArgs e)
        {
            variableFormulaTextBox.Formula = variableFormulaTextBox.Formula.Trim();

            string errorMessage;
            if (!ValidateDirectory(out errorMessage))
            {
                errorProviderDirectory.SetError(variableFormulaTextBox, string.Format(CultureInfo.CurrentCulture, Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InvalidDirectory, errorMessage));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Unlike the location, the formula is checked and stored on every change, so a valid
        /// formula reaches the data source without waiting for the Validated event.
        /// </summary>
        private void OnFormulaChanged(object sender, EventArgs e)
        {
            variableFormulaTextBox.Formula = variableFormulaTextBox.Formula.Trim();

            string errorMessage;
            if (ValidateDirectory(out errorMessage))
            {
                SetDirectoryFormula(variableFormulaTextBox.Formula);
            }
            else
            {
                errorProviderDirectory.SetError(variableFormulaTextBox, string.Format(CultureInfo.CurrentCulture, Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.InvalidDirectory, errorMessage));
            }
        }

        /// <summary>
        /// The dialog starts at the current text, and the text box temporarily shows the chosen
        /// path so that CheckLocation's second stage checks it. An invalid path brings back the
        /// previous text while its error stays on the browse button; a valid one is stored at once.
        /// </summary>
        private void buttonBrowseLocation_Click(object sender, System.EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = textBoxLocation.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    string previousLocation = textBoxLocation.Text;
                    textBoxLocation.Text = dialog.SelectedPath;
                    if (CheckLocation(dialog.SelectedPath))
                    {
                        SetLocation(textBoxLocation.Text);
                    }
                    else
                    {
                        textBoxLocation.Text = previousLocation;
                    }
                }
            }
        }

        /// <summary>
        /// Each parameter button opens a modal dialog on the matching parameter object of the
        /// working copy. Cancelling the dialog changes nothing.
        /// </summary>
        private void OnExportSettingsButtonClick(object sender, System.EventArgs e)
        {
            if (sender == buttonTextFormatResultParameters)
            {
                using (TextResultExportParametersForm form = new TextResultExportParametersForm(m_EditingObject.TextResultParameters, m_InjectionCollection))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.TextResultParameters.Update(form.EditingObject);
                        }
                        // Update only selection
                        else if( m_EditingObject.ExportMode == ExecutionMode.CurrentSequence)
                        {
                            foreach (ISheetSetup fc in m_EditingObject.TextResultParameters.SheetSetupCollection)
                            {
                                // The name lookup expects the dialog's collection to contain every
                                // sheet name that the working copy has.
                                fc.IsActive = form.EditingObject.SheetSetupCollection[fc.Name].IsActive;
                            }
                        }
                    }
                }
            }
            else if (sender == buttonTextFormatRawDataParameters)
            {
                using (TextRawDataExportParametersForm form = new TextRawDataExportParametersForm(m_EditingObject.TextRawDataParameters))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.TextRawDataParameters.Update(form.EditingObject);
                        }
                    }
                }
            }
            else if (sender == buttonExcelFormatParameters)
            {
                using (ExcelResultExportParameters form = new ExcelResultExportParameters(m_EditingObject.ExcelResultParameters, m_InjectionCollection))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.ExcelResultParameters.Update(form.EditingObject);
                        }
                        else if( m_EditingObject.ExportMode == ExecutionMode.CurrentSequence)
                        {
                            // Update only selection
                            foreach (ISheetSetup fc in m_EditingObject.ExcelResultParameters.SheetSetupCollection)
                            {
                                fc.IsActive = form.EditingObject.SheetSetupCollection[fc.Name].IsActive;
                            }
                        }
                    }
                }
            }
            else if (sender == buttonPDFFormatParameters)
            {
                using (PDFResultExportParametersForm form = new PDFResultExportParametersForm(m_EditingObject.PDFResultParameters, m_InjectionCollection))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.PDFResultParameters.Update(form.EditingObject);
                        }
                        else if( m_EditingObject.ExportMode == ExecutionMode.CurrentSequence)
                        {
                            // Update only selection
                            foreach (ISheetSetup fc in m_EditingObject.PDFResultParameters.SheetSetupCollection)
                            {
                                fc.IsActive = form.EditingObject.SheetSetupCollection[fc.Name].IsActive;
                            }
                        }
                    }
                }
            }
            else if (sender == buttonExternalProgramParameters)
            {
                // The external program dialog also receives the edit mode and batch mode, which
                // the other dialogs do not.
                using (ExternalProgramParametersForm form = new ExternalProgramParametersForm(m_EditingObject.ExternalProgramParameters, m_InjectionCollection, m_EditMode, m_BatchMode))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.ExternalProgramParameters.Update(form.EditingObject);
                        }
                        else  if( m_EditingObject.ExportMode == ExecutionMode.CurrentSequence)
                        {
                            // Update only selection
                            foreach (ISetup setup in m_EditingObject.ExternalProgramParameters.SetupCollection)
                            {
                                // Same name-matched IsActive copy as for the sheets, applied to
                                // the external program setups.
                                setup.IsActive = form.EditingObject.SetupCollection[setup.Name].IsActive;
                            }
                        }
                    }
                }
            }
            else if( sender == buttonGAMLFormatParameters)
            {
                using (GAMLExportParametersForm form = new GAMLExportParametersForm(m_EditingObject.GAMLExportParameters, m_InjectionCollection))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.GAMLExportParameters.Update(form.EditingObject);
                        }
                    }
                }
            }
            else if (sender == buttonAnDIFormatParameters)
            {
                // The AnDI settings reuse the GAML dialog and only change its title.
                using (GAMLExportParametersForm form = new GAMLExportParametersForm(m_EditingObject.AnDIExportParameters, m_InjectionCollection) { Text = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ExportSettingsControl_OnExportSettingsButtonClick_AnDI_Export_Parameters })
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.AnDIExportParameters.Update(form.EditingObject);
                        }
                    }
                }
            }else if( sender == buttonRawFormatParameters)
            {
                using (RawFormatExportParametersForm form = new RawFormatExportParametersForm(m_EditingObject.RawFormatExportParameters))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.RawFormatExportParameters.Update(form.EditingObject);
                        }
                    }
                }
            }
            else if( sender == buttonCmbxParameters)
            {
                using (CmbxExportParametersForm form = new CmbxExportParametersForm(m_EditingObject.CmbxExportParameters, m_InjectionCollection))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        // Update if modified
                        if (form.EditingObject.IsModified)
                        {
                            m_EditingObject.CmbxExportParameters.Update(form.EditingObject);
                        }
                    }
                }
            }
        }


        #endregion // Event Handling

        #region Component Designer generated code

        /// <summary>
        /// The components container owns both error providers; base.Dispose handles the child
        /// controls, including the sequence controls added at runtime.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. This is where the handlers are wired: Validating and
        /// Validated on the location box and formula box, FormulaChanged, one shared CheckedChanged
        /// handler and one shared parameter-button click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportSettingsControl));
            this.errorProviderLocation = new System.Windows.Forms.ErrorProvider(this.components);
            this.textBoxLocation = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            this.labelLocation = new System.Windows.Forms.Label();
            this.buttonBrowseLocation = new Syncfusion.Windows.Forms.ButtonAdv();
            this.labelDirectoryFormula = new System.Windows.Forms.Label();
            this.checkBoxTextFormatResults = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.checkBoxTextFormatRawData = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.checkBoxExcelFormat = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.checkBoxPDFFormat = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.buttonTextFormatResultParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonTextFormatRawDataParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonExcelFormatParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonPDFFormatParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.checkBoxCallExternalProgram = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.buttonExternalProgramParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.separatorLineExternalProgram = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLineDestination = new Mivotor.Common.Controls.SeparatorLine();
            this.variableFormulaTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.separatorLineExportFormats = new Mivotor.Common.Controls.SeparatorLine();
            this.errorProviderDirectory = new System.Windows.Forms.ErrorProvider(this.components);
            this.buttonGAMLFormatParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.checkBoxGAMLFormat = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.buttonAnDIFormatParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.checkBoxAnDIFormat = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.panelExportDestination = new System.Windows.Forms.Panel();
            this.panelExportFormats = new System.Windows.Forms.Panel();
            this.buttonCmbxParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.checkBoxCmbx = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.buttonRawFormatParameters = new Syncfusion.Windows.Forms.ButtonAdv();
            this.checkBoxRawFormat = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxTextFormatResults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxTextFormatRawData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxExcelFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxPDFFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxCallExternalProgram)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderDirectory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxGAMLFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAnDIFormat)).BeginInit();
            this.panelExportDestination.SuspendLayout();
            this.panelExportFormats.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxCmbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxRawFormat)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProviderLocation
            // 
            this.errorProviderLocation.ContainerControl = this;
            // 
            // textBoxLocation
            // 
            resources.ApplyResources(this.textBoxLocation, "textBoxLocation");
            this.textBoxLocation.BackColor = System.Drawing.SystemColors.Menu;
            this.textBoxLocation.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.errorProviderLocation.SetIconAlignment(this.textBoxLocation, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxLocation.IconAlignment"))));
            this.errorProviderLocation.SetIconPadding(this.textBoxLocation, ((int)(resources.GetObject("textBoxLocation.IconPadding"))));
            this.textBoxLocation.Metrocolor = System.Drawing.Color.Empty;
            this.textBoxLocation.Name = "textBoxLocation";
            this.textBoxLocation.OverflowIndicatorToolTipText = null;
            this.textBoxLocation.Style = Syncfusion.Windows.Forms.Tools.TextBoxExt.theme.Default;
            this.textBoxLocation.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidatingLocation);
            this.textBoxLocation.Validated += new System.EventHandler(this.OnValidatedLocation);
            // 
            // labelLocation
            // 
            resources.ApplyResources(this.labelLocation, "labelLocation");
            this.labelLocation.Name = "labelLocation";
            // 
            // buttonBrowseLocation
            // 
            resources.ApplyResources(this.buttonBrowseLocation, "buttonBrowseLocation");
            this.buttonBrowseLocation.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.buttonBrowseLocation.Name = "buttonBrowseLocation";
            this.buttonBrowseLocation.UseVisualStyle = true;
            this.buttonBrowseLocation.Click += new System.EventHandler(this.buttonBrowseLocation_Click);
            // 
            // labelDirectoryFormula
            // 
            resources.ApplyResources(this.labelDirectoryFormula, "labelDirectoryFormula");
            this.labelDirectoryFormula.Name = "labelDirectoryFormula";
            // 
            // checkBoxTextFormatResults
            // 
            resources.ApplyResources(this.checkBoxTextFormatResults, "checkBoxTextFormatResults");
            this.checkBoxTextFormatResults.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxTextFormatResults.Name = "checkBoxTextFormatResults";
            this.checkBoxTextFormatResults.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxTextFormatResults.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxTextFormatResults.ThemesEnabled = false;
            this.checkBoxTextFormatResults.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // checkBoxTextFormatRawData
            // 
            resources.ApplyResources(this.checkBoxTextFormatRawData, "checkBoxTextFormatRawData");
            this.checkBoxTextFormatRawData.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxTextFormatRawData.Name = "checkBoxTextFormatRawData";
            this.checkBoxTextFormatRawData.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxTextFormatRawData.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxTextFormatRawData.ThemesEnabled = false;
            this.checkBoxTextFormatRawData.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // checkBoxExcelFormat
            // 
            resources.ApplyResources(this.checkBoxExcelFormat, "checkBoxExcelFormat");
            this.checkBoxExcelFormat.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxExcelFormat.Name = "checkBoxExcelFormat";
            this.checkBoxExcelFormat.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxExcelFormat.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxExcelFormat.ThemesEnabled = false;
            this.checkBoxExcelFormat.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // checkBoxPDFFormat
            // 
            resources.ApplyResources(this.checkBoxPDFFormat, "checkBoxPDFFormat");
            this.checkBoxPDFFormat.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxPDFFormat.Name = "checkBoxPDFFormat";
            this.checkBoxPDFFormat.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxPDFFormat.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxPDFFormat.ThemesEnabled = false;
            this.checkBoxPDFFormat.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // buttonTextFormatResultParameters
            // 
            resources.ApplyResources(this.buttonTextFormatResultParameters, "buttonTextFormatResultParameters");
            this.buttonTextFormatResultParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonTextFormatResultParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonTextFormatResultParameters.Name = "buttonTextFormatResultParameters";
            this.buttonTextFormatResultParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // buttonTextFormatRawDataParameters
            // 
            resources.ApplyResources(this.buttonTextFormatRawDataParameters, "buttonTextFormatRawDataParameters");
            this.buttonTextFormatRawDataParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonTextFormatRawDataParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonTextFormatRawDataParameters.Name = "buttonTextFormatRawDataParameters";
            this.buttonTextFormatRawDataParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // buttonExcelFormatParameters
            // 
            resources.ApplyResources(this.buttonExcelFormatParameters, "buttonExcelFormatParameters");
            this.buttonExcelFormatParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonExcelFormatParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonExcelFormatParameters.Name = "buttonExcelFormatParameters";
            this.buttonExcelFormatParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // buttonPDFFormatParameters
            // 
            resources.ApplyResources(this.buttonPDFFormatParameters, "buttonPDFFormatParameters");
            this.buttonPDFFormatParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonPDFFormatParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonPDFFormatParameters.Name = "buttonPDFFormatParameters";
            this.buttonPDFFormatParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // checkBoxCallExternalProgram
            // 
            resources.ApplyResources(this.checkBoxCallExternalProgram, "checkBoxCallExternalProgram");
            this.checkBoxCallExternalProgram.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxCallExternalProgram.Name = "checkBoxCallExternalProgram";
            this.checkBoxCallExternalProgram.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxCallExternalProgram.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxCallExternalProgram.ThemesEnabled = false;
            this.checkBoxCallExternalProgram.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // buttonExternalProgramParameters
            // 
            resources.ApplyResources(this.buttonExternalProgramParameters, "buttonExternalProgramParameters");
            this.buttonExternalProgramParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonExternalProgramParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonExternalProgramParameters.Name = "buttonExternalProgramParameters";
            this.buttonExternalProgramParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // buttonOkay
            // 
            resources.ApplyResources(this.buttonOkay, "buttonOkay");
            this.buttonOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // separatorLineExternalProgram
            // 
            resources.ApplyResources(this.separatorLineExternalProgram, "separatorLineExternalProgram");
            this.separatorLineExternalProgram.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineExternalProgram.Image = null;
            this.separatorLineExternalProgram.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineExternalProgram.Name = "separatorLineExternalProgram";
            this.separatorLineExternalProgram.TabStop = false;
            // 
            // separatorLineDestination
            // 
            resources.ApplyResources(this.separatorLineDestination, "separatorLineDestination");
            this.separatorLineDestination.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineDestination.Image = null;
            this.separatorLineDestination.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineDestination.Name = "separatorLineDestination";
            this.separatorLineDestination.TabStop = false;
            // 
            // variableFormulaTextBox
            // 
            resources.ApplyResources(this.variableFormulaTextBox, "variableFormulaTextBox");
            this.variableFormulaTextBox.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBox.Name = "variableFormulaTextBox";
            this.variableFormulaTextBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.variableFormulaTextBox.Style = (Syncfusion.Windows.Forms.VisualStyle)4;
            this.variableFormulaTextBox.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            this.variableFormulaTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidatingDirectory);
            this.variableFormulaTextBox.Validated += new System.EventHandler(this.OnValidatedDirectory);
            // 
            // separatorLineExportFormats
            // 
            resources.ApplyResources(this.separatorLineExportFormats, "separatorLineExportFormats");
            this.separatorLineExportFormats.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineExportFormats.Image = null;
            this.separatorLineExportFormats.LineColor = System.Drawing.Color.DimGray;
            this.separatorLineExportFormats.Name = "separatorLineExportFormats";
            this.separatorLineExportFormats.TabStop = false;
            // 
            // errorProviderDirectory
            // 
            this.errorProviderDirectory.ContainerControl = this;
            // 
            // buttonGAMLFormatParameters
            // 
            resources.ApplyResources(this.buttonGAMLFormatParameters, "buttonGAMLFormatParameters");
            this.buttonGAMLFormatParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonGAMLFormatParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonGAMLFormatParameters.Name = "buttonGAMLFormatParameters";
            this.buttonGAMLFormatParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // checkBoxGAMLFormat
            // 
            resources.ApplyResources(this.checkBoxGAMLFormat, "checkBoxGAMLFormat");
            this.checkBoxGAMLFormat.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxGAMLFormat.Name = "checkBoxGAMLFormat";
            this.checkBoxGAMLFormat.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxGAMLFormat.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxGAMLFormat.ThemesEnabled = false;
            this.checkBoxGAMLFormat.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // buttonAnDIFormatParameters
            // 
            resources.ApplyResources(this.buttonAnDIFormatParameters, "buttonAnDIFormatParameters");
            this.buttonAnDIFormatParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonAnDIFormatParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonAnDIFormatParameters.Name = "buttonAnDIFormatParameters";
            this.buttonAnDIFormatParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // checkBoxAnDIFormat
            // 
            resources.ApplyResources(this.checkBoxAnDIFormat, "checkBoxAnDIFormat");
            this.checkBoxAnDIFormat.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxAnDIFormat.Name = "checkBoxAnDIFormat";
            this.checkBoxAnDIFormat.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxAnDIFormat.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxAnDIFormat.ThemesEnabled = false;
            this.checkBoxAnDIFormat.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // panelExportDestination
            // 
            this.panelExportDestination.Controls.Add(this.separatorLineDestination);
            this.panelExportDestination.Controls.Add(this.labelDirectoryFormula);
            this.panelExportDestination.Controls.Add(this.variableFormulaTextBox);
            this.panelExportDestination.Controls.Add(this.labelLocation);
            this.panelExportDestination.Controls.Add(this.textBoxLocation);
            this.panelExportDestination.Controls.Add(this.buttonBrowseLocation);
            resources.ApplyResources(this.panelExportDestination, "panelExportDestination");
            this.panelExportDestination.Name = "panelExportDestination";
            // 
            // panelExportFormats
            // 
            this.panelExportFormats.Controls.Add(this.buttonCmbxParameters);
            this.panelExportFormats.Controls.Add(this.checkBoxCmbx);
            this.panelExportFormats.Controls.Add(this.buttonRawFormatParameters);
            this.panelExportFormats.Controls.Add(this.checkBoxRawFormat);
            this.panelExportFormats.Controls.Add(this.separatorLineExportFormats);
            this.panelExportFormats.Controls.Add(this.checkBoxTextFormatResults);
            this.panelExportFormats.Controls.Add(this.buttonAnDIFormatParameters);
            this.panelExportFormats.Controls.Add(this.checkBoxTextFormatRawData);
            this.panelExportFormats.Controls.Add(this.checkBoxAnDIFormat);
            this.panelExportFormats.Controls.Add(this.checkBoxExcelFormat);
            this.panelExportFormats.Controls.Add(this.buttonGAMLFormatParameters);
            this.panelExportFormats.Controls.Add(this.checkBoxPDFFormat);
            this.panelExportFormats.Controls.Add(this.checkBoxGAMLFormat);
            this.panelExportFormats.Controls.Add(this.buttonTextFormatResultParameters);
            this.panelExportFormats.Controls.Add(this.buttonTextFormatRawDataParameters);
            this.panelExportFormats.Controls.Add(this.buttonExcelFormatParameters);
            this.panelExportFormats.Controls.Add(this.buttonExternalProgramParameters);
            this.panelExportFormats.Controls.Add(this.buttonPDFFormatParameters);
            this.panelExportFormats.Controls.Add(this.checkBoxCallExternalProgram);
            this.panelExportFormats.Controls.Add(this.separatorLineExternalProgram);
            resources.ApplyResources(this.panelExportFormats, "panelExportFormats");
            this.panelExportFormats.Name = "panelExportFormats";
            // 
            // buttonCmbxParameters
            // 
            resources.ApplyResources(this.buttonCmbxParameters, "buttonCmbxParameters");
            this.buttonCmbxParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonCmbxParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonCmbxParameters.Name = "buttonCmbxParameters";
            this.buttonCmbxParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // checkBoxCmbx
            // 
            resources.ApplyResources(this.checkBoxCmbx, "checkBoxCmbx");
            this.checkBoxCmbx.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxCmbx.Name = "checkBoxCmbx";
            this.checkBoxCmbx.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxCmbx.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxCmbx.ThemesEnabled = false;
            this.checkBoxCmbx.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // buttonRawFormatParameters
            // 
            resources.ApplyResources(this.buttonRawFormatParameters, "buttonRawFormatParameters");
            this.buttonRawFormatParameters.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2003;
            this.buttonRawFormatParameters.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Settings_16x16;
            this.buttonRawFormatParameters.Name = "buttonRawFormatParameters";
            this.buttonRawFormatParameters.Click += new System.EventHandler(this.OnExportSettingsButtonClick);
            // 
            // checkBoxRawFormat
            // 
            resources.ApplyResources(this.checkBoxRawFormat, "checkBoxRawFormat");
            this.checkBoxRawFormat.MetroColor = System.Drawing.Color.Empty;
            this.checkBoxRawFormat.Name = "checkBoxRawFormat";
            this.checkBoxRawFormat.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.checkBoxRawFormat.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxRawFormat.ThemesEnabled = false;
            this.checkBoxRawFormat.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // ExportSettingsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.panelExportFormats);
            this.Controls.Add(this.buttonOkay);
            this.Controls.Add(this.panelExportDestination);
            resources.ApplyResources(this, "$this");
            this.Name = "ExportSettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxTextFormatResults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxTextFormatRawData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxExcelFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxPDFFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxCallExternalProgram)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderDirectory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxGAMLFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAnDIFormat)).EndInit();
            this.panelExportDestination.ResumeLayout(false);
            this.panelExportDestination.PerformLayout();
            this.panelExportFormats.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxCmbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxRawFormat)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion // Component Designer generated code
    }
}
