using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.BackupRestore.Engine;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

namespace Mivotor.BackupRestore.UI {
    public partial class BackupProcedureForm : BaseForm {
        /// <summary>
        /// List of DataItems urls to back up
        /// </summary>
        private readonly List<Uri> m_ItemsUrl = new List<Uri>();

        public BackupProcedureForm() {
            InitializeComponent();
        }

        private IEnumerable<Uri> BackupItems {
            get { return m_ItemsUrl; }
        }

        /// <summary>
        /// Null until a file is chosen and authorized, and reset to null when the progress window
        /// does not end with OK, so a non-null value after closing means the backup ended with OK.
        /// </summary>
        public string BackupFilePath { get; private set; }

        #region Event Handlers

        private void OnBackupFormHelpRequested(object sender, HelpEventArgs hlpevent) {
            hlpevent.Handled = true;
            ShowHelp();
        }

        private void OnBackupFormHelpButtonClicked(object sender, CancelEventArgs e) {
            e.Cancel = true;
            ShowHelp();
        }

        /// <summary>
        /// Performs the Backup options initialization.
        /// </summary>
        private void OnBackupOptionsFormLoad(object sender, EventArgs e) {
            if (DesignMode) {
                return;
            }

            try {
                // With no items the form shows only disabled controls, so AddBackupItems must be
                // called before the form loads.
                if (m_ItemsUrl.Count == 0) {
                    SetReadOnlyMode();
                    return;
                }
                // Localize the initial state of the form
                ApplyLocalization();

                // Get procedure name
                var ditem = ItemCache.GetItem(m_ItemsUrl[0]);
                // Only the first item's name is shown, even when several items are queued.
                var procedure = ditem as IProcedure;
                if (procedure != null) {
                    lblProcedureName.Text = procedure.Name;
                }
                else {
                    // This code should be never reached
                    SetReadOnlyMode();
                }
            }
            catch (Exception ex) {
                // Some fatal error occurred - Show the Exception to the user and abort dialog
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg,
                    Properties.Resources.ErrorDuringInit);
                // Abort lets the caller tell an initialization failure from a user cancel.
                DialogResult = DialogResult.Abort;
                Close();
            }
        }

        /// <summary>
        /// Initiates the Workflow Backup process.
        /// </summary>
        private void OnBtnStartClick(object sender, EventArgs e) {
            // Matches the read-only state set on load when nothing was queued.
            if (m_ItemsUrl.Count == 0) {
                return;
            }

            try {
                // Request the destination file path for the backup output from the user
                using (var backupFileDialog = new SaveFileDialog()) {
                    backupFileDialog.AddExtension = true;
                    backupFileDialog.CheckPathExists = true;
                    backupFileDialog.ValidateNames = true;
                    backupFileDialog.Filter = string.Format(Properties.Resources.WorkflowBackupFileFilterExpression, ".ewfx");
                    backupFileDialog.DefaultExt = ".ewfx";
                    backupFileDialog.OverwritePrompt = false;  // Do not prompt for overwriting here since the BackupEngine handles this on the Engine thread.
                    backupFileDialog.FileOk += OnSaveFileDialogFileOk;

                    var uri = m_ItemsUrl[0];
                    // Suggests the first item's name, e.g. a path ending "/My%20Flow.wf" gives "My
                    // Flow".
                    backupFileDialog.FileName = System.IO.Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(uri.AbsolutePath));
                    if (backupFileDialog.ShowDialog(this) == DialogResult.OK) {
                        // If the item is not in the cache, the backup runs without an
                        // authorization prompt and with a null audit comment.
                        PrivilegedActionResult authorizeResult = new PrivilegedActionResult(true, null, null);
                        if (ItemCache.TryGetItem(uri, out IDataItem item)) {
                            authorizeResult = ContainedObjectsHelper.AuthorizeAndComment(item, "SendEWorkflowToFile");
                            if (!authorizeResult.IsAuthorized) {
                                // Declined authorization keeps this dialog open with
                                // BackupFilePath unchanged.
                                return;
                            }
                        }

                        BackupFilePath = backupFileDialog.FileName;

                        // Perform the actual backup using the backup engine                        
                        using (var be = Backup.GetBackupEngine()) {
                            var progressForm = new ProgressForm(be, backupFileDialog.FileName);
                            // Hidden rather than closed so the engine disposal and Close below
                            // still run on this form, which is why the progress window is owned by
                            // Owner.
                            Hide();

                            // Perform the actual backup using the backup engine
                            be.Start(BackupItems, backupFileDialog.FileName, authorizeResult.Comment, textBackupComment.Text.Trim());

                            if(progressForm.ShowDialog(Owner) != DialogResult.OK) {
                                BackupFilePath = null;
                            }
                        }
                        Close();
                    }
                }
            }
            catch (BackupEngineException ex) {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
                // An exception after the path was set leaves BackupFilePath holding it.
                DialogResult = DialogResult.Abort;
            }
            catch (Exception ex) {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
                DialogResult = DialogResult.Abort;
            }
        }

        #endregion Event Handlers

        private void SetReadOnlyMode() {
            foreach (Control ctrl in Controls) {
                ctrl.Enabled = false;
            }
        }

        /// <summary>
        /// Applies localization to the controls that don't require reading of the data.
        /// Usually applied only once - when the dialog is just initialized.
        /// </summary>
        private void ApplyLocalization() {
            Text = Properties.Resources.SendToCaption;
        }

        /// <summary>
        /// Shows the help (opens help browser window).
        /// </summary>
        private void ShowHelp() {
            var helpManager = new HelpManager();
            helpManager.DisplayTopicId(this, HelpTopicId.BackupRestoreDialogProcedure);
        }

        /// <summary>
        /// Add items to the queue to backup
        /// </summary>
        public void AddBackupItems(IEnumerable<Uri> itemsUri) {
            // Calls append, and duplicates are kept and passed to the engine as given.
            if (itemsUri == null) {
                throw new ArgumentNullException("itemsUri");
            }

            m_ItemsUrl.AddRange(itemsUri);
        }
    }
}
