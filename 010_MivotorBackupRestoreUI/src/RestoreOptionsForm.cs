using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;
using Mivotor.BackupRestore.UI.Utils;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using PrivilegedAction = Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Extensions = Mivotor.BackupRestore.Engine.Extensions;

namespace Mivotor.BackupRestore.UI
{
    public partial class RestoreOptionsForm : BaseForm
    {
        #region Private constant data

        /// <summary>
        /// Privilege list passed to ValidateRestoreLocation for both the browsed destination and
        /// the root of the original location.
        /// </summary>
        private static readonly IEnumerable<string> m_Privileges = new string[]
        {
            "ImportChromeleonData"
        };

        #endregion

        #region Private data

        IReaderManager m_ReaderManager;

        List<Uri> m_ParentFolders;
        ProgressForm m_ProgressViewForm;

        /// <summary>
        /// Set by UpdateStartButton and cleared once lblTotalSize is refreshed, so the size is
        /// recalculated at most once per 200 ms timer tick.
        /// </summary>
        bool m_MustUpdateSize = false;

        #endregion

        #region Properties

        public string RestorePath { get; set; }

        public string BackupFilePath { get; set; }

        #endregion

        #region Constructors

        public RestoreOptionsForm()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
            // Lets the tree enable Start and mark the size as stale whenever the selection
            // changes; CleanUp removes this handler.
            treeListViewRestoreItems.UpdateStartButton += UpdateStartButton;
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// This event is raised when this form is displayed.
        /// </summary>
        ///
        /// <param name="sender">The form.</param>
        /// <param name="e">The event data.</param>
        void OnFormLoad(object sender, EventArgs e)
        {
            if (!File.Exists(BackupFilePath))
            {
                // disable form if backupfile does not exist as in case of registering a backupfile in datavault configuration
                // but the file is missing
                SetReadOnlyMode();
            }
            else
            {
                BusyForm busyForm = new BusyForm(new FileInfo(BackupFilePath).Name);
                try
                {
                    busyForm.Show(this);

                    if (!string.IsNullOrEmpty(RestorePath))
                    {
                        //fix the path if is for seq file
                        if (RestorePath.EndsWith(".seq") || RestorePath.EndsWith(".query"))
                        {
                            // Restores go into folders, so a sequence or query path is cut back to
                            // its folder, e.g. ".../Data/Run1.seq" becomes ".../Data".
                            RestorePath = RestorePath.Substring(0, RestorePath.LastIndexOf(Path.AltDirectorySeparatorChar));
                        }

                        Uri restorePathUri = new Uri(Uri.UnescapeDataString(RestorePath));
                        // The host is shown in upper case only when it differs from the local
                        // host, compared case-insensitively.
                        textBoxLocation.Text = ((UriHelper.LocalHostName.ToLower() != restorePathUri.Host.ToLower() ? restorePathUri.Host.ToUpper() + "/" : "") + restorePathUri.PathFromDataSource());
                        // The Tag keeps the full URI string, and OnButtonStartClick uses it as the
                        // destination.
                        textBoxLocation.Tag = new Uri(RestorePath).ToString();
                    }
                    else
                    {
                        rbOriginalLocation.Checked = true;
                    }
                    Icon = Resources.TransferFile_general;
                    Text = string.Format(CultureInfo.CurrentCulture, Resources.ImportFromTitle, BackupFilePath);
                    // The reader must exist before the tree gets it, because LoadTreeFromXml reads
                    // the archive through it.
                    CreateLoader();

                    treeListViewRestoreItems.ReaderManager = m_ReaderManager;
                    treeListViewRestoreItems.LoadTreeFromXml();

                    if (string.IsNullOrEmpty(treeListViewRestoreItems.OriginalLocation))
                    {
                        txtOrignalLocation.Text = Resources.OriginalLocationUndetermined;
                    }
                    else
                    {
                        // When the archive holds the root of the original location, the last
                        // segment is dropped so its parent is shown.
                        var txt = treeListViewRestoreItems.IsRootOfOriginalLocation ?
                                  treeListViewRestoreItems.OriginalLocation.Substring(0, treeListViewRestoreItems.OriginalLocation.LastIndexOf(Path.AltDirectorySeparatorChar)) :
                                  string.Format(Resources.OriginalLocationCommonRoot, treeListViewRestoreItems.OriginalLocation);
                        txtOrignalLocation.Text = Uri.UnescapeDataString(txt);
                        // A sequence as original location cannot take a restore, so the user must
                        // choose another folder.
                        if (!string.IsNullOrEmpty(txtOrignalLocation.Text) && txtOrignalLocation.Text.EndsWith(".seq"))
                        {
                            rbOriginalLocation.Enabled = false;
                            rbOther.Checked = true;
                        }
                    }

                    string tooltip, description, dateTimeCreated, createdInValue, archiveVersion;
                    bool restoreToOrginalLoc;

                    m_ReaderManager.GetDescriptionAndDate(out tooltip, out description, out dateTimeCreated, out createdInValue,
                                                          out archiveVersion, out restoreToOrginalLoc);
                    txtComment.Text = description;
                    toolTip.ToolTipIcon = ToolTipIcon.Info;
                    toolTip.IsBalloon = true;
                    toolTip.UseAnimation = true;
                    toolTip.ToolTipTitle = Resources.Comments;
                    toolTip.ShowAlways = true;
                    toolTip.SetToolTip(txtComment, tooltip);
                    lblDateCreatedValue.Text = dateTimeCreated;
                    lblCreatedInValue.Text = createdInValue;
                    lblArchiveVersionValue.Text = archiveVersion;
                    rbOriginalLocation.Enabled = restoreToOrginalLoc && !txtOrignalLocation.Text.EndsWith(".seq");

                    // Calling the handler directly syncs the enabled states, because
                    // CheckedChanged does not fire when rbOther is already checked by the
                    // designer.
                    treeListViewRestoreItems.SelectAllItems();
                    OnRbOtherCheckedChanged(null, null);
                    // This refreshes the label only if the tree has raised UpdateStartButton since
                    // the last refresh.
                    UpdateSelectedItemsSize();

                    AcceptButton = buttonStart;
                    CancelButton = buttonCancel;

                    // The timer runs only when there is something to restore; an empty archive
                    // leaves Start disabled and focuses Cancel.
                    if (treeListViewRestoreItems.NodeCount > 0)
                    {
                        buttonStart.Enabled = true;
                        buttonStart.Select();
                        buttonStart.Focus();

                        // Start Update Timer
                        updateTimer.Start();
                    }
                    else
                    {
                        buttonStart.Enabled = false;
                        buttonCancel.Select();
                        buttonCancel.Focus();
                    }
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
                    // Setting DialogResult on a modal form closes it, so a failed load ends the
                    // dialog.
                    DialogResult = DialogResult.Abort;
                }
                finally
                {
                    // The busy window is closed on every path, including the error path.
                    if (busyForm.Visible)
                    {
                        busyForm.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Create Loader Object.
        /// </summary>
        private void CreateLoader()
        {
            m_ReaderManager = ReaderManagerBase.CreateReaderObject(BackupFilePath);
        }

        /// <summary>
        /// This event is raised when this form is just about to be closed..
        /// </summary>
        ///
        /// <param name="sender">The form.</param>
        /// <param name="e">The event data.</param>
        void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            CleanUp();
        }

        /// <summary>
        /// This event is raised when the user presses the Cancel button.
        /// </summary>
        ///
        /// <param name="sender">The button.</param>
        /// <param name="e">The event data.</param>
        void OnButtonCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// This event is raised when the user presses the Start button.
        /// </summary>
        ///
        /// <param name="sender">The button.</param>
        /// <param name="e">The event data.</param>
        void OnButtonStartClick(object sender, EventArgs e)
        {
            try
            {
                // Stops size polling while the restore runs, then takes one final size update.
                updateTimer.Stop();
                UpdateSelectedItemsSize();

                Uri destinationFolderUri = null;
                string error;

                if (rbOther.Checked)
                {
                    // We are trying to restore to a new location.
                    // If the item is where the restore coming from we will have a tag
                    // Otherwise we have nothing and we need to validate the text
                    string locationTag = textBoxLocation.Tag as string;
                    if (!ValidateRestoreLocation(locationTag, m_Privileges, out error))
                    {
                        MessageBox.Show(error, Resources.ImportError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Remembered so the picker opens at this folder next time.
                    destinationFolderUri = new Uri(locationTag);
                    RestorePath = destinationFolderUri.ToString();
                }

                // We need to get changes from the tree
                RestoreItems restoreItems = GetRestoreItems(destinationFolderUri);
                IEnumerable<string> excludeItems = GetExcludeItems();

                // We want to check for vault write permission in Root Level if
                // The user is trying to restore to a location he didn't browse

                if (destinationFolderUri == null && restoreItems.Any())
                {
                    // Only the first item's root is checked, and only when the user kept the
                    // original location.
                    string locationUri = restoreItems.First().DestUri.GetRootUri();
                    if (!ValidateRestoreLocation(locationUri, m_Privileges, out error))
                    {
                        MessageBox.Show(error, Resources.ImportError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    destinationFolderUri = new Uri(locationUri);
                }

                // Check the Chromeleon Objects Security, if the destination is a container
                PrivilegedAction.PrivilegedActionResult authorizeRestoreResult = new PrivilegedAction.PrivilegedActionResult(true /*authorized*/, null /*comment*/, null /*token*/);

                IDataItem destinationItem;
                if (ItemCache.TryGetItem(destinationFolderUri, out destinationItem))
                {
                    // Request Privileged Access and Authorize the user
                    authorizeRestoreResult = ContainedObjectsHelper.AuthorizeAndComment(destinationItem, AccessCheck.GetPrivilegeId(destinationItem, AccessCheck.PrivilegedOperation.Restore), null);
                    // Stops quietly; the engine is never created, so nothing is restored.
                    if (!authorizeRestoreResult.IsAuthorized)
                    {
                        return;
                    }
                }
                // The engine is disposed only after the progress dialog closes.
                using (Restore restore = (Restore)Restore.GetRestoreEngine(BackupFilePath, false, null))
                {
                    // The progress dialog handles the finish first, so it ends with its own
                    // result before this form closes it. Handlers are attached before Start so
                    // an early finish or warning is not missed.
                    m_ProgressViewForm = new ProgressForm(restore, BackupFilePath);
                    restore.RestoreFinished += OnRestoreEngineRestoreFinished;
                    restore.ContainerVersionWarning += OnContainerVersionRestoreWarning;

                    // This form is hidden, so the progress dialog is shown modally on Owner.
                    Hide();

                    // Perform the restore
                    var overwriteOptions = new OverwriteOptions(OverwriteActions.Ask, false);
                    // Each item that exists already, and each error, is put to the user; the
                    // authorization comment goes to the engine.
                    restore.Start(restoreItems, overwriteOptions, authorizeRestoreResult.Comment, true, excludeItems, new ErrorOptions(ErrorActions.Ask, false));


                    // If the restore finished inside Start, CleanUp has already closed and cleared
                    // the progress form.
                    if (m_ProgressViewForm != null)
                    {
                        // The caller sees the progress dialog's result as this dialog's result.
                        DialogResult = m_ProgressViewForm.ShowDialog(Owner);
                    }
                }
                buttonStart.Enabled = false;
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// This event is raised when the user presses the Select All button.
        /// </summary>
        ///
        /// <param name="sender">The button.</param>
        /// <param name="e">The event data.</param>
        void OnButtonSelectAllClick(object sender, EventArgs e)
        {
            try
            {
                treeListViewRestoreItems.SelectAllItems();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
        }

        /// <summary>
        /// This event is raised when the user presses the Unselect All button.
        /// </summary>
        ///
        /// <param name="sender">The button.</param>
        /// <param name="e">The event data.</param>
        void OnButtonUnselectAllClick(object sender, EventArgs e)
        {
            try
            {
                treeListViewRestoreItems.UnselectAllItems();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
        }


        /// <summary>
        /// Display the object picker.
        /// </summary>
        ///
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnButtonBrowseClick(object sender, EventArgs e)
        {
            try
            {
                using (var objectPicker = new ObjectPickerDialog())
                {
                    objectPicker.Title = Resources.Open;
                    objectPicker.PickButtonText = Resources.Open;
                    objectPicker.AddFilter(ItemTypeId.Folder);
                    if (!string.IsNullOrEmpty(RestorePath))
                    {
                        Uri current = new Uri(RestorePath);
                        try
                        {
                            // A URI that ItemCache rejects with ArgumentException just leaves the
                            // picker at its default folder.
                            if (ItemCache.Exists(current))
                            {
                                objectPicker.InitialUrl = current;
                            }
                        }
                        catch (ArgumentException)
                        {
                            //Do nothing
                        }
                    }
                    objectPicker.HideReadOnlyDataVaults = true;
                    objectPicker.DefaultView = ObjectPickerView.AllFolders;
                    objectPicker.MultiSelect = false;
                    objectPicker.CheckObjectExists = true;
                    objectPicker.PickMode = PickMode.Pick;

                    // Only a single picked folder is accepted.
                    if (DialogResult.OK == objectPicker.ShowDialog(this) && objectPicker.SelectedUrls.Count > 0 && objectPicker.SelectedUrls.Count == 1)
                    {
                        Uri selectedUri = objectPicker.SelectedUrls[0];
                        string pathFromDataSource = (Uri.UnescapeDataString(selectedUri.PathFromDataSource()));

                        //fix the path if is for seq file
                        if (pathFromDataSource.EndsWith(".seq") || pathFromDataSource.EndsWith(".query"))
                        {
                            pathFromDataSource = pathFromDataSource.Substring(0, pathFromDataSource.LastIndexOf(Path.AltDirectorySeparatorChar));
                        }

                        textBoxLocation.Text = ((selectedUri.Host.ToLower() != UriHelper.LocalHostName.ToLower() ? selectedUri.Host.ToUpper() + "/" : "") + pathFromDataSource);
                        textBoxLocation.Tag = objectPicker.SelectedUrls[0].ToString();
                        UriBuilder ub = new UriBuilder(string.IsNullOrEmpty(RestorePath) ? selectedUri.ToString() : RestorePath);
                        ub.Path = pathFromDataSource;
                        ub.Host = selectedUri.Host;
                        RestorePath = ub.Uri.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
        }

        /// <summary>
        /// This event is raised when the user presses the Original Location radiobutton.
        /// </summary>
        ///
        /// <param name="sender">The radiobutton.</param>
        /// <param name="e">The event data.</param>
        void OnRbOriginalLocationCheckedChanged(object sender, EventArgs e)
        {
            if (rbOriginalLocation.Checked)
            {
                txtOrignalLocation.Enabled = true;
                textBoxLocation.Enabled = buttonBrowse.Enabled = false;
            }
        }

        /// <summary>
        /// This event is raised when the user presses the OtherRadiobutton.
        /// </summary>
        ///
        /// <param name="sender">The radiobutton.</param>
        /// <param name="e">The event data.</param>
        void OnRbOtherCheckedChanged(object sender, EventArgs e)
        {
            if (rbOther.Checked)
            {
                textBoxLocation.Enabled = buttonBrowse.Enabled = true;
                txtOrignalLocation.Enabled = false;
            }
        }

        /// <summary>
        /// This event is raised when the F1 key is pressed.
        /// </summary>
        ///
        /// <param name="sender">The form.</param>
        /// <param name="hlpevent">The event data.</param>
        void OnFormHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marking the event handled stops it bubbling further, so help is shown once.
            hlpevent.Handled = true;
            ShowHelp();
        }

        /// <summary>
        /// This event is raised when the user presses the Help button.
        /// </summary>
        ///
        /// <param name="sender">The form.</param>
        /// <param name="e">The event data. Set Cancel to true to prevent the form to be closed.</param>
        void OnFormHelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling suppresses the default context-help mode of the title-bar button, so the
            // topic opens directly.
            e.Cancel = true;
            ShowHelp();
        }

        /// <summary>
        /// This may be raised off the UI thread, so control work is marshalled below.
        /// </summary>
        void OnRestoreEngineRestoreFinished(object sender, RestoreFinishedEventArgs e)
        {
            if (e.ParentFolders != null)
            {
                // Make a copy
                m_ParentFolders = new List<Uri>(e.ParentFolders);
            }

            if (InvokeRequired)
            {
                // We are NOT in GUI thread: so do a BeginInvoke
                BeginInvoke(CleanUpAndClose);
            }
            else
            {
                CleanUpAndClose();
            }
        }

        /// <summary>
        /// Any answer other than Yes cancels the restore of the container.
        /// </summary>
        private static void OnContainerVersionRestoreWarning(object sender, ContainerVersionWarningEventArgs e)
        {
            var message = string.Format(CultureInfo.CurrentCulture, Resources.ContainerVersionWarning, e.Warning);
            DialogResult result = MessageBox.Show(message, Resources.RestoreWarningCaption, MessageBoxButtons.YesNo,
                                                  MessageBoxIcon.Warning);
            if (result != DialogResult.Yes)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// This event is raised when the update timer expires.
        /// </summary>
        ///
        /// <param name="sender">The timer.</param>
        /// <param name="e">The event data.</param>
        void OnUpdateTimerTick(object sender, EventArgs e)
        {
            UpdateSelectedItemsSize();
        }
        /// <summary>
        /// Raised by the tree; the size label is refreshed on the next timer tick.
        /// </summary>
        internal void UpdateStartButton(object sender, bool enable)
        {
            buttonStart.Enabled = enable;
            m_MustUpdateSize = true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Get all nodes that are in the exclude list.
        /// </summary>
        /// <returns>return the paths of all nodes that are in the exclude list.
        /// </returns>
        IEnumerable<string> GetExcludeItems()
        {
            return treeListViewRestoreItems.GetExcludeItems();
        }

        /// <summary>
        /// Get the restore items for the selected folders. 
        /// </summary>
        /// <param name="destinationFolderUri">Previous restore path.</param>
        /// <returns>RestoreItems with all the selected folders.</returns>
        RestoreItems GetRestoreItems(Uri destinationFolderUri)
        {
            RestoreItems restoreItems = new RestoreItems();
            treeListViewRestoreItems.AddAllRestoreItems(restoreItems, destinationFolderUri);
            treeListViewRestoreItems.AddExternalLibrariesRestoreItems(restoreItems, destinationFolderUri);

            return restoreItems;
        }

        void UpdateSelectedItemsSize()
        {
            if (m_MustUpdateSize)
            {
                lblTotalSize.Text = Helpers.FormatFileSize(treeListViewRestoreItems.UpdateSelectedItemsSize());
                m_MustUpdateSize = false;
            }
        }

        /// <summary>
        /// This runs twice after a restore, from CleanUpAndClose and again from FormClosing. Each
        /// step is harmless to repeat.
        /// </summary>
        void CleanUp()
        {
            updateTimer.Stop();
            m_ParentFolders = null;
            if (m_ProgressViewForm != null)
            {
                m_ProgressViewForm.Close();
                m_ProgressViewForm = null;
            }
            treeListViewRestoreItems.UpdateStartButton -= UpdateStartButton;
        }

        void CleanUpAndClose()
        {
            // Folders must be reloaded before CleanUp, because CleanUp clears m_ParentFolders.
            if (m_ParentFolders != null)
            {
                foreach (Uri uri in m_ParentFolders)
                {
                    // Existence is checked first so folders that are not in the cache are skipped.
                    if (ItemCache.Exists(uri))
                    {
                        // We need to reload parent folders which may have had children restored under them
                        IDataItem reloadItem = ItemCache.GetItem(uri);
                        if (reloadItem != null)
                        {
                            reloadItem.Reload(ItemReloadOptions.Recursive);
                        }
                    }
                }
            }

            CleanUp();
            Close();
        }

        /// <summary>
        /// Disables all the Items on the Form.
        /// </summary>
        void SetReadOnlyMode()
        {
            // Only top-level controls are visited; a disabled container also disables its
            // children, Cancel included. The window can still be closed from the title bar.
            foreach (Control control in Controls)
            {
                control.Enabled = false;
            }
        }

        /// <summary>
        /// Display the help.
        /// </summary>
        void ShowHelp()
        {
            HelpManager mgr = new HelpManager();
            mgr.DisplayTopicId(this, HelpTopicId.ImportOptions);
        }
        #endregion
    }
}
