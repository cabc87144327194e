/*
 * Lets the user pick an installed, supported printer, change its settings through the standard
 * print dialog, and choose sheet options and whether to create an electronic report. There are two
 * ways in. Initialize with a batch sequence collection lays a PrintSequences list over the hidden
 * sheet grid. Initialize with a command target edits a clone of the print settings it queries from
 * that target. The printer combo box, the print dialog and the OK handler share m_PrinterSettings
 * and two change flags. Selection and dialog changes only update that state and set flags;
 * buttonOkay_Click writes the results to the sequence collection and/or the clone, then raises
 * OkButtonClicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class PrintSettingsControl : UserControl
    {
        #region Public Enumerations

        /// <summary>
        /// Selects how the OK button behaves: EditAndPrint enables it at once and lets a privilege
        /// query gate the setup controls, while OnlyEdit keeps it disabled until the edited clone
        /// reports a modification.
        /// </summary>
        public enum EditMode
        {
            EditAndPrint,
            OnlyEdit,
        }

        #endregion Public Enumerations

        public PrintSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the view with the sequences from a collection
        /// </summary>
        /// <param name="sequenceCollection">A batch report print sequence collection
        /// </param>
        public void Initialize(BatchReportPrintSequenceCollection sequenceCollection)
        {
            // Stored first so that buttonOkay_Click later copies the chosen printer settings into
            // this collection.
            m_SequenceCollection = sequenceCollection;
            // Passing a null target takes the branch that clears the selection and disables the
            // combo box, settings button, sheet grid and checkbox; the enable flags are recomputed
            // at the end of this method.
            this.Initialize(EditMode.EditAndPrint, null, null);
            separatorLineSheetsToPrint.Text = Resources.SequencesToBePrinted;
            this.sheetSetupControl.Visible = false;

            // fill combo box with installed printers and set the combo box's selection to
            // the default printer
            m_PrinterSettings = new PrinterSettings();
            this.FillPrinterList();
            m_SelectedPrinterIndex = -1;
            if (this.comboBoxPrinter.Items.Count > 0)
            {
                m_SelectedPrinterIndex = this.comboBoxPrinter.Items.IndexOf(m_PrinterSettings.PrinterName);
                // IndexOf gives -1 when the default printer was filtered out as unsupported, so
                // the first listed printer is used instead.
                if (m_SelectedPrinterIndex < 0)
                {
                    m_SelectedPrinterIndex = 0;
                }
                // This raises OnSelectedIndexChanged. For example, if the default is "A" but the
                // list is ["B","C"], index 0 selects "B", the handler sees "A" != "B", renames the
                // settings to "B" and sets m_ChangedPrinterName.
                this.comboBoxPrinter.SelectedIndex = m_SelectedPrinterIndex;
            }

            // The PrintSequences view is built and added only once; later calls reuse it with the
            // collection passed the first time.
            if (m_PrintSequences == null)
            {
                m_PrintSequences = new PrintSequences(m_SequenceCollection);
                this.Controls.Add(m_PrintSequences);
            }

            // Placed over the hidden sheet grid's bounds and anchoring, so it takes the grid's
            // place in the layout.
            m_PrintSequences.Location = this.sheetSetupControl.Location;
            m_PrintSequences.Size = this.sheetSetupControl.Size;
            m_PrintSequences.Anchor = this.sheetSetupControl.Anchor;

            // okay button is enabled if the sequence has data to print and there is a printer
            bool okayButtonEnable = m_SequenceCollection.HaveDataToPrint && this.comboBoxPrinter.Items.Count > 0;

            // One flag drives all three controls and overrides any OK state set by the selection
            // handler above.
            this.comboBoxPrinter.Enabled = okayButtonEnable;
            this.buttonPrinterSettings.Enabled = okayButtonEnable;
            this.buttonOkay.Enabled = okayButtonEnable;
        }

        /// <summary>
        /// Reloads printer settings, sheet grid and checkbox from the given settings without
        /// cloning them, so a printer-name substitution below is written into the caller's object;
        /// the change flags and m_EditingObject are left as they are.
        /// </summary>
        internal void UpdateControls(IPrintSettings printSettings)
        {
            m_PrinterSettings = printSettings.ReadPrinterSettings();
            sheetSetupControl.DataSource = printSettings.SheetSetupCollection.Values;
            this.FillPrinterList();
            if (this.comboBoxPrinter.Items.Count > 0)
            {
                // A stored printer that is no longer listed, because it was removed or is
                // unsupported, is replaced by the first listed printer.
                if (!this.comboBoxPrinter.Items.Contains(printSettings.PrinterName))
                {
                    printSettings.PrinterName = this.comboBoxPrinter.Items[0] as string;
                }

                this.comboBoxPrinter.SelectedItem = printSettings.PrinterName;
            }

            checkBoxCreateElectronicReport.Checked = printSettings.CreateElectronicReport;
        }

        /// <summary>
        /// Queries the target for its print settings and clones them twice, so edits go to
        /// m_EditingObject and not to the source object. The control state is then set up according
        /// to the edit mode.
        /// </summary>
        public void Initialize(EditMode editMode, IChangeCommandTarget printSettingsTarget,
            IEnumerable<IInjection> injectionCollection)
        {
            m_EditMode = editMode;
            m_PrintSettingsTarget = printSettingsTarget;
            if (printSettingsTarget != null)
            {
                // Clone the editable object so the changes are not written to the source
                IPrintSettings printSettings = printSettingsTarget.QueryStatus("PrintSettingsGetPrintSettings", null) as IPrintSettings;
                m_EditingObject = printSettings.Clone() as IPrintSettings;
                m_BackupPrintSettings = printSettings.Clone() as IPrintSettings;
                // From here on, the combo box and the print dialog work on printer settings read
                // from the clone, not from the source.
                m_PrinterSettings = m_EditingObject.ReadPrinterSettings();
                sheetSetupControl.DataSource = m_EditingObject.SheetSetupCollection.Values;
                sheetSetupControl.OptionName = Resources.PrintSheetOptionColumnName;
                sheetSetupControl.InjectionList = new List<IInjection>(injectionCollection);
                this.FillPrinterList();
                if (this.comboBoxPrinter.Items.Count > 0)
                {
                    if (!this.comboBoxPrinter.Items.Contains(m_EditingObject.PrinterName))
                    {
                        m_EditingObject.PrinterName = this.comboBoxPrinter.Items[0] as string;
                    }

                    this.comboBoxPrinter.SelectedItem = m_EditingObject.PrinterName;
                    // Recorded so OnPrinterBindingContextChanged can restore the same selection
                    // later.
                    m_SelectedPrinterIndex = this.comboBoxPrinter.SelectedIndex;
                }

                checkBoxCreateElectronicReport.Checked = m_EditingObject.CreateElectronicReport;

                // In OnlyEdit mode the OK button follows the clone's IsModified through its
                // PropertyChanged event.
                if (editMode == EditMode.OnlyEdit)
                {
                    m_EditingObject.PropertyChanged += new PropertyChangedEventHandler(OnEditingObject_PropertyChanged);
                    this.buttonOkay.Enabled = false;
                }
                else
                {
                    // New print button is enabled.
                    this.buttonOkay.Enabled = true;

                    // The modify privilege gates the settings button, the sheet grid and the
                    // checkbox, but the printer combo box stays enabled either way.
                    bool enableSetup = printSettingsTarget.QueryStatusBoolean("PrintSettingsHasModifyPrintSettingsPrivilege");
                    this.comboBoxPrinter.Enabled = true;
                    this.buttonPrinterSettings.Enabled = enableSetup;

                    sheetSetupControl.Enabled = enableSetup;
                    checkBoxCreateElectronicReport.Enabled = enableSetup;
                }
            }
            else
            {
                // There is no print settings in the system, so we should disable members.
                if (m_EditingObject != null)
                {
                    m_EditingObject.PrinterName = null;
                    m_EditingObject = null;
                }

                comboBoxPrinter.SelectedIndex = -1;
                comboBoxPrinter.Enabled = false;
                this.buttonPrinterSettings.Enabled = false;
                sheetSetupControl.DataSource = null;
                sheetSetupControl.Enabled = false;
                sheetSetupControl.OptionName = Resources.PrintSheetOptionColumnName;
                checkBoxCreateElectronicReport.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the combo list from the installed printers, keeping only those that
        /// PrintEngineUtilities reports as supported. When no printer is installed the list stays
        /// empty and the message is discarded; callers check Items.Count for that case.
        /// </summary>
        private void FillPrinterList()
        {
            this.comboBoxPrinter.Items.Clear();

            if (PrintEngineUtilities.IsAnyPrinterInstalled(out string noPrinterMessage))
            {
                foreach (string printerName in PrinterSettings.InstalledPrinters)
                {
                    if (PrintEngineUtilities.IsPrinterSupported(printerName))
                    {
                        this.comboBoxPrinter.Items.Add(printerName);
                    }
                }
            }
        }

        /// <summary>
        /// The clone being edited; null in sequence mode or after initializing with a null target.
        /// </summary>
        public IPrintSettings EditingObject
        {
            get { return m_EditingObject; }
        }

        /// <summary>
        /// Hidden from the designer property grid because it forwards the live Enabled state of the
        /// OK button.
        /// </summary>
        [Browsable(false)]
        public bool OkayButtonEnabled
        {
            get { return this.buttonOkay.Enabled; }
            set { this.buttonOkay.Enabled = value; }
        }

        [Browsable(false)]
        public bool ShowCreateElectronicReportCheckbox
        {
            get { return this.checkBoxCreateElectronicReport.Visible; }
            set { this.checkBoxCreateElectronicReport.Visible = value; }
        }

        [Browsable(false)]
        public bool EnableCreateElectronicReportCheckbox
        {
            get { return this.checkBoxCreateElectronicReport.Enabled; }
            set { this.checkBoxCreateElectronicReport.Enabled = value; }
        }

        internal ButtonAdv OkButton
        {
            get { return this.buttonOkay; }
        }

        internal ButtonAdv CancelButton
        {
            get { return this.buttonCancel; }
        }

        public event EventHandler OkButtonClicked;
        public event EventHandler CancelButtonClicked;

        /// <summary>
        /// User wants to edit the print settings.
        /// </summary>
        private void buttonPrinterSettings_Click(object sender, System.EventArgs e)
        {
            // Warns and stops if no printer is installed. Otherwise the dialog opens on a copy of
            // the current settings, so cancelling leaves m_PrinterSettings untouched. On OK with a
            // supported printer, the dialog's settings object is adopted whole and
            // m_ChangedPrinterSettings is set, so the OK handler writes the full settings rather
            // than only the name.
            string installErrorMessage;
            if (!PrintEngineUtilities.IsAnyPrinterInstalled(out installErrorMessage))
            {
                MessageBox.Show(this, installErrorMessage, Resources.CategoryName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                return;
            }
            // Set the dialogs printer settings to what's currently active.
            using (PrintDialog printDialog = new PrintDialog())
            {
                printDialog.AllowPrintToFile = false;
                printDialog.PrinterSettings = PrinterSettingsCloner.ClonePrinterSettings(m_PrinterSettings);
                if (printDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Okay changes, so we need to apply the new settings.
                    string printerName = printDialog.PrinterSettings.PrinterName;
                    if (PrintEngineUtilities.IsPrinterSupported(printerName))
                    {
                        m_PrinterSettings = printDialog.PrinterSettings;
                        m_ChangedPrinterSettings = true;
                        // m_PrinterSettings already carries this name, so the selection handler
                        // sees no difference and does not set the name-only flag.
                        this.comboBoxPrinter.SelectedItem = printDialog.PrinterSettings.PrinterName;
                        this.buttonOkay.Enabled = true;
                    }
                    else
                    {
                        MessageBox.Show(this, String.Format(CultureInfo.CurrentCulture,
                            Resources.PrinterNotSupported, printerName), Resources.CategoryName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Okay button event will write the printer name into the print settings
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Empty event args</param>
        private void buttonOkay_Click(object sender, System.EventArgs e)
        {
            // The sequence collection, if any, receives the settings together with the flag. A
            // full-settings change takes priority over a name-only change. OnlyEdit asks for
            // confirmation before page settings are overwritten, while EditAndPrint overwrites
            // always. The event is raised last, so listeners see the written state.
            if (m_SequenceCollection != null)
            {
                m_SequenceCollection.CopyPrinterSettings(m_PrinterSettings, m_ChangedPrinterSettings);
            }

            if (m_EditingObject != null)
            {
                if (m_ChangedPrinterSettings)
                {
                    OverwritePageSettings overwrite;
                    if (m_EditMode == EditMode.OnlyEdit)
                    {
                        overwrite = OverwritePageSettings.Confirm;
                    }
                    else
                    {
                        overwrite = OverwritePageSettings.Always;
                    }

                    m_EditingObject.WritePrinterSettings(m_PrinterSettings, overwrite);
                }
                else if (m_ChangedPrinterName)
                {
                    m_EditingObject.PrinterName = m_PrinterSettings.PrinterName;
                }

                // Cleared so a second OK click does not write the same change again. In sequence
                // mode, with no clone, the flags are not cleared.
                m_ChangedPrinterSettings = false;
                m_ChangedPrinterName = false;
            }

            if (OkButtonClicked != null)
            {
                OkButtonClicked(this, e);
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            if (CancelButtonClicked != null)
            {
                CancelButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Compares names so that selecting the printer already in m_PrinterSettings, as happens on
        /// programmatic selection, marks nothing as changed.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            string selected = this.comboBoxPrinter.SelectedItem as string;
            if (m_PrinterSettings.PrinterName != selected)
            {
                m_SelectedPrinterIndex = this.comboBoxPrinter.SelectedIndex;
                // Renaming the PrinterSettings object retargets it to the chosen printer; the OK
                // handler later copies only this name when no full-settings change occurred.
                m_PrinterSettings.PrinterName = selected;
                m_ChangedPrinterName = true;
                this.buttonOkay.Enabled = true;
            }
        }

        private void OnCheckStateChanged(object sender, EventArgs e)
        {
            // Writes straight into the clone, so the checkbox change is part of what IsModified
            // reports in OnlyEdit mode.
            if (sender == this.checkBoxCreateElectronicReport)
            {
                m_EditingObject.CreateElectronicReport = this.checkBoxCreateElectronicReport.Checked;
            }
        }

        private void OnEditingObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            buttonOkay.Enabled = m_EditingObject.IsModified;
        }

        /// <summary>
        /// Reapplies the index last recorded by Initialize or the selection handler, but only when
        /// the list is non-empty.
        /// </summary>
        private void OnPrinterBindingContextChanged(object sender, EventArgs e)
        {
            if (this.comboBoxPrinter.Items.Count > 0)
            {
                this.comboBoxPrinter.SelectedIndex = m_SelectedPrinterIndex;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Private Fields

        private IChangeCommandTarget m_PrintSettingsTarget;
        private IPrintSettings m_EditingObject;
        private IPrintSettings m_BackupPrintSettings;
        /// <summary>
        /// Working printer settings shared by the combo box, the print dialog and the OK handler;
        /// replaced by each Initialize, by UpdateControls and by an accepted dialog.
        /// </summary>
        private PrinterSettings m_PrinterSettings;
        /// <summary>
        /// Set when the print dialog was accepted, so the OK handler writes the full settings.
        /// </summary>
        private bool m_ChangedPrinterSettings = false;
        /// <summary>
        /// Set when only the printer name changed through the combo box.
        /// </summary>
        private bool m_ChangedPrinterName = false;
        private int m_SelectedPrinterIndex = -1;
        private EditMode m_EditMode;
        private BatchReportPrintSequenceCollection m_SequenceCollection;
        private PrintSequences m_PrintSequences;
        #endregion Private Fields
    }
}
