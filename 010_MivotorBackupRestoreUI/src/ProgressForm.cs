/*
 * Shows a modal progress window for one backup or one restore run and turns the engine's events
 * into screen updates and user decisions. Each constructor subscribes to one engine and records
 * which kind it is in EngineType; Load, the button handler and Dispose use that value to pick the
 * matching engine field. Engine events may arrive off the UI thread, so each handler marshals onto
 * it. Progress and finish updates are queued, while cancel, status, error and conflict handling
 * wait for the UI thread. Handlers store the outcome in m_FinalDialogResult, and FormClosing hands
 * it to the caller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserManager.UserInterface;

namespace Mivotor.BackupRestore.UI
{
    /// <summary>
    /// This class is the main window that show the progress of the backup or restore process.
    /// </summary>
    public class ProgressForm : BaseForm
    {
        /// <summary>
        /// Matches SetCurrentAction so that method can re-invoke itself on the UI thread.
        /// </summary>
        private delegate void AddItemActionTextDelegate(string str, int? index);

        /// <summary>
        /// Used to run Close on the UI thread when cancellation or the button handler is entered
        /// from another thread.
        /// </summary>
        private delegate void ButtonDelegate();

        /// <summary>
        /// Matches SetCurrentError so that method can re-invoke itself on the UI thread.
        /// </summary>
        private delegate void ShowError(string message, Exception ex);

        /// <summary>
        /// Assigned only by the backup constructor and null in restore mode, so every use is
        /// guarded by EngineType.
        /// </summary>
        private readonly IBackup m_BackupEngine;
        /// <summary>
        /// Assigned only by the restore constructor and null in backup mode.
        /// </summary>
        private readonly IRestore m_RestoreEngine;
        /// <summary>
        /// The captions show only the last path part taken through FileInfo.Name, so
        /// "C:\data\run1.bak" is shown as "run1.bak". In restore mode the value also names the tree
        /// node that is marked in progress.
        /// </summary>
        private readonly string m_ItemName;

        /// <summary>
        /// Holds the outcome that the handlers chose: OK on success, Cancel on cancellation and
        /// Abort after an error. It stays None until one of them sets it.
        /// </summary>
        private DialogResult m_FinalDialogResult;

        /// <summary>
        /// Constructor for a backup progress form.
        /// </summary>
        /// <param name="engine">The backup engine creating the backup file.</param>
        /// <param name="itemName">Name of the item to backup.</param>
        public ProgressForm(IBackup engine, string itemName)
        {
            InitializeComponent();

            // Throws before any event is subscribed, so a null engine leaves no handler attached.
            if (engine == null)
            {
                throw new ArgumentNullException("engine");
            }

            // Chooses the engine that OnBtnCancelClick cancels and whose events Dispose detaches.
            EngineType = EngineType.Backup;

            m_ItemName = itemName;

            m_BackupEngine = engine;
            // Every subscription here is removed in Dispose, so the form stays attached to the
            // engine until it is disposed.
            m_BackupEngine.BackupStarted += OnBackupEngineBackupStarted;
            m_BackupEngine.BackupFinished += OnBackupEngineBackupFinished;
            m_BackupEngine.BackupCancelled += OnBackupEngineBackupCancelled;
            m_BackupEngine.ErrorOccurred += OnErrorOccurred;
            m_BackupEngine.ProgressUpdated += OnProgressUpdated;
            m_BackupEngine.StatusUpdating += OnStatusUpdating;
        }

        /// <summary>
        /// Constructor for a restore progress form.
        /// </summary>
        /// <param name="engine">The restore engine restoring the backup file.</param>
        /// <param name="itemName">Name of the item to restore.</param>
        public ProgressForm(IRestore engine, string itemName)
        {
            InitializeComponent();

            if (engine == null)
            {
                throw new ArgumentNullException("engine");
            }

            EngineType = EngineType.Restore;
            m_ItemName = itemName;

            m_RestoreEngine = engine;

            // A restore subscribes to more events than a backup, because import errors, overwrite
            // conflicts, missing privileges and failed signature checks each need a user decision
            // or report.
            m_RestoreEngine.ItemImportError += OnRestoreEngineItemImportError;
            m_RestoreEngine.ItemOverWriting += OnRestoreEngineItemOverWriting;
            m_RestoreEngine.RestoreStarted += OnRestoreEngineRestoreStarted;
            m_RestoreEngine.RestoreFinished += OnRestoreEngineRestoreFinished;
            m_RestoreEngine.RestoreCancelled += OnRestoreEngineRestoreCancelled;
            m_RestoreEngine.ItemRestored += OnRestoreEngineItemRestored;
            m_RestoreEngine.ErrorOccurred += OnErrorOccurred;
            m_RestoreEngine.ProgressUpdated += OnProgressUpdated;
            m_RestoreEngine.StatusUpdating += OnStatusUpdating;
            m_RestoreEngine.MissingPrivilege += OnMissingPrivilege;
            m_RestoreEngine.Chromeleon6SignatureVerificationFailed += OnChromeleon6SignatureVerificationFailed;
            // Notifications go straight to the tree control. Its NotificationOccurred flag later
            // decides whether RestoreFinished closes the form by itself.
            m_RestoreEngine.Notification += treeControl.OnNotificationEventReceived;

            // RestoreFinished later marks this node complete with SetNodeComplete.
            treeControl.SetNodeInProgress(itemName);
        }

        private EngineType EngineType { get; set; }
        /// <summary>
        /// Set by OnErrorOccurred. Once it is true, BackupFinished no longer closes the form, and
        /// the button closes it with Abort instead of asking the engine to cancel.
        /// </summary>
        private bool ErrorOccurred { get; set; }

        /// <summary>
        /// Sets the window caption from the item's file name, using the caption resource for the
        /// engine type.
        /// </summary>
        private void OnBackupProcessFormLoad(object sender, EventArgs e)
        {
            switch (EngineType)
            {
                case EngineType.Backup:
                    Text = string.Format(Resources.BackupProgressCaption, new FileInfo(m_ItemName).Name);
                    break;
                case EngineType.Restore:
                    Text = string.Format(Resources.RestoreProgressCaption, new FileInfo(m_ItemName).Name);
                    break;
            }
        }

        /// <summary>
        /// Copies the stored outcome into DialogResult on every close path. The caller therefore
        /// gets the handler's value rather than the Cancel that the designer assigns to btnCancel.
        /// </summary>
        private void OnBackupProcessFormFormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult = m_FinalDialogResult;
        }

        /// <summary>
        /// Status text from either engine replaces the current-action label, and no image index is
        /// passed.
        /// </summary>
        private void OnStatusUpdating(object sender, StatusUpdatingEventArgs e)
        {
            SetCurrentAction(e.StatusMessage, null);
        }

        /// <summary>
        /// Set the IO progress action.
        /// </summary>
        /// <param name="itemActionText">The action target.</param>
        /// <param name="itemImageIndex">The item type image to be displayed.</param>
        private void SetCurrentAction(string itemActionText, int? itemImageIndex)
        {
            // Engine events can arrive on a worker thread, so the update is marshalled onto the UI
            // thread and waits for it to complete. The check is the form's own, whose Invoke is used.
            if (InvokeRequired)
            {
                base.Invoke(
                    new AddItemActionTextDelegate(SetCurrentAction),
                    new object[] { itemActionText, itemImageIndex });
            }
            else
            {
                lblCurrentAction.Text = itemActionText;
            }
        }

        /// <summary>
        /// On the UI thread, shows the exception inside tableLayoutPanel, renames the button to OK
        /// and enables it, so the user can dismiss the failed run.
        /// </summary>
        private void SetCurrentError(string message, Exception ex)
        {
            // The form tells the thread: the hidden error details have no window of their own yet.
            if (InvokeRequired)
            {
                base.Invoke(
                    new ShowError(SetCurrentError),
                    new object[] { message, ex });
            }
            else
            {
                errorDetails.ShowExceptionDetails(tableLayoutPanel, message, ex);
                btnCancel.Text = Resources.OK;
                btnCancel.Enabled = true;
            }
        }

        /// <summary>
        /// BeginInvoke queues the finish work without blocking the engine thread that raised the
        /// event.
        /// </summary>
        private void OnRestoreEngineRestoreFinished(object sender, RestoreFinishedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RestoreFinished));
            }
            else
            {
                RestoreFinished();
            }
        }

        /// <summary>
        /// Fills the bar, marks the tree node complete and records OK. The form then closes at
        /// once, unless a notification reached the tree control. In that case the button is enabled
        /// again as Close, so the user can read the notifications first.
        /// </summary>
        private void RestoreFinished()
        {
            btnCancel.Enabled = false;
            progressBar.Value = progressBar.Maximum;
            // The label shows the bar's own value after it was set to Maximum, not a value
            // reported by the engine.
            labelProgressValue.Text = string.Format(Resources.ProgressText, Math.Round((double)progressBar.Value, 2));

            treeControl.SetNodeComplete();
            SetCurrentAction(Resources.RestoreProcessFinished, null);
            m_FinalDialogResult = DialogResult.OK;

            if (!treeControl.NotificationOccurred)
            {
                Close();
            }
            else
            {
                btnCancel.Enabled = true;
                btnCancel.Text = Resources.Close;
            }
        }

        /// <summary>
        /// Asks the user about an item that failed to import. Ignore becomes Skip and Cancel
        /// becomes Abort. Any other answer keeps the engine's DefaultAction, and ApplyForAll is
        /// passed back as well.
        /// </summary>
        private void OnRestoreEngineItemImportError(object sender, ItemImportErrorEventArgs e)
        {
            var messageForm = new ImportErrorMessageForm
                              {
                                  ItemLocation = e.ItemLocation
                              };

            var result = messageForm.ShowDialog(this);

            if (result == DialogResult.Ignore)
            {
                e.ErrorOption.DefaultAction = ErrorActions.Skip;
            }
            else if (result == DialogResult.Cancel)
            {
                e.ErrorOption.DefaultAction = ErrorActions.Abort;
            }

            e.ErrorOption.ApplyForAll = messageForm.ApplyForAll;
        }

        /// <summary>
        /// A Copy answer maps to Yes (overwrite), Skip to No. Any other answer leaves DefaultAction as the engine
        /// supplied it. ApplyForAll is always copied, so the engine can reuse the choice for later
        /// conflicts.
        /// </summary>
        private void OnRestoreEngineItemOverWriting(object sender, ItemOverwritingEventArgs e)
        {
            // A new resolver is made for each conflict, with the form as owner, so its ApplyToAll
            // reflects only this answer.
            var conflictResolver = new ConflictResolver(this);
            var conflictResult = ResolveDuplicateConflict(e.DataItem.Url, conflictResolver);
            if (conflictResult == ConflictResult.Copy)
            {
                e.OverwriteOptions.DefaultAction = OverwriteActions.Yes;
            }
            else if (conflictResult == ConflictResult.Skip)
            {
                e.OverwriteOptions.DefaultAction = OverwriteActions.No;
            }
            else if (conflictResult == ConflictResult.Cancel)
            {
                e.OverwriteOptions.DefaultAction = OverwriteActions.Cancel;
            }

            e.OverwriteOptions.ApplyForAll = conflictResolver.ApplyToAll;
        }

        /// <summary>
        /// Runs synchronously on the UI thread because it shows dialogs and must return the user's
        /// choice to the engine thread.
        /// </summary>
        private ConflictResult ResolveDuplicateConflict(
            Uri duplicateItemUri,
            ConflictResolver conflictResolver)
        {
            if (InvokeRequired)
            {
                return (ConflictResult)Invoke(
                    new Func<Uri, ConflictResolver, ConflictResult>(ResolveDuplicateConflict),
                    new object[] { duplicateItemUri, conflictResolver });
            }

            // Cancel also means that no answer has been given yet, so later steps check for it
            // before asking the next question.
            var result = ConflictResult.Cancel;
            var progressDialog = conflictResolver.ProgressDialog = new ShellProgressDialog();
            try
            {
                Mivotor.Chromeleon.Data.IDataItem dataItem;
                if (Mivotor.Chromeleon.Data.ItemCache.TryGetItem(duplicateItemUri, out dataItem))
                {
                    var sequence = dataItem as Mivotor.Chromeleon.Data.ISequence;

                    var consoleService = Chromeleon.Common.ServiceLocator.GetService<IConsoleProxy>();
                    // canPerform stays null when the item is not a sequence or no console service
                    // is registered; the restricted-sequence question is then skipped.
                    var canPerform = sequence != null && consoleService != null
                        ? consoleService.CanPerform(sequence, DataItemAction.Load)
                        : null;

                    if (canPerform != null && !canPerform.Success)
                    {
                        result = conflictResolver.ResolveRestrictedDuplicateSequence(
                            sequence,
                            canPerform.LockedDownState);
                    }

                    // Reached when there was no restriction, or when the restricted resolver
                    // answered Cancel. In both cases the read-only or normal duplicate dialog then
                    // decides.
                    if (result == ConflictResult.Cancel)
                    {
                        result = ClipboardManager.IsDataItemReadOnly(dataItem)
                            ? conflictResolver.ResolveReadOnlyDuplicate(dataItem)
                            : conflictResolver.ResolveDuplicate(dataItem);
                    }
                }
                else
                {
                    // An item that is not in the cache ends up in the catch below and is skipped.
                    throw new Mivotor.Chromeleon.Data.ItemNotFoundException(duplicateItemUri);
                }
            }
            catch (Exception)
            {
                // Any failure while resolving, including a missing item, makes the engine skip
                // this item instead of stopping the restore.
                result = ConflictResult.Skip;
            }
            finally
            {
                progressDialog.IsVisible = true;
                // The dialog is detached from the resolver on every exit, including after an
                // exception.
                conflictResolver.ProgressDialog = null;
            }

            return result;
        }

        /// <summary>
        /// Shows a dialog for an item whose signature check failed and passes the user's choice and
        /// apply-to-all flag back through the event arguments.
        /// </summary>
        private void OnChromeleon6SignatureVerificationFailed(
            object sender,
            Chromeleon6SignatureVerificationFailedEventArgs e)
        {
            var messageForm = new Chromeleon6SignatureVerificationFailedForm
                              {
                                  ItemName = e.ItemName
                              };

            messageForm.ShowDialog(this);
            e.Result = messageForm.SignatureResult;
            e.ApplyToAll = messageForm.ApplyForAll;
        }

        private void OnRestoreEngineRestoreStarted(object sender, RestoreStartedEventArgs e)
        {
            SetCurrentAction(Resources.RestoreProcessStarted, null);
        }

        /// <summary>
        /// Records Cancel before closing, so FormClosing passes it on. Invoke waits, so the engine
        /// thread continues only after the form has handled the close.
        /// </summary>
        private void OnRestoreEngineRestoreCancelled(object sender, RestoreCancelledEventArgs e)
        {
            m_FinalDialogResult = DialogResult.Cancel;
            if (InvokeRequired)
            {
                Invoke(new ButtonDelegate(Close));
            }
            else
            {
                Close();
            }
        }

        private void OnRestoreEngineItemRestored(object sender, ItemRestoredEventArgs e)
        {
            SetCurrentAction(
                string.Format(Resources.DataItemImportedTo, e.ItemName, e.Destination),
                null);
        }

        /// <summary>
        /// The error details are shown before the flag and the Abort result are set, because
        /// SetCurrentError waits on the UI thread.
        /// </summary>
        private void OnErrorOccurred(object sender, ErrorOccurredEventArgs e)
        {
            SetCurrentError(e.Message, e.Exception);
            ErrorOccurred = true;
            m_FinalDialogResult = DialogResult.Abort;
        }

        private void OnBackupEngineBackupFinished(object sender, BackupFinishedEventArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(BackupFinished));
            }
            else
            {
                BackupFinished();
            }
        }

        /// <summary>
        /// Runs only when no error was reported. After an error the form stays open with the
        /// details, and the user's click on OK closes it with Abort.
        /// </summary>
        private void BackupFinished()
        {
            if (!ErrorOccurred)
            {
                SetCurrentAction(string.Format(Resources.BackupProcessFinished, new FileInfo(m_ItemName).Name), null);
                progressBar.Value = progressBar.Maximum;
                btnCancel.Enabled = false;
                labelProgressValue.Text = string.Format(Resources.ProgressText, Math.Round((double)progressBar.Value, 2));
                m_FinalDialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Same pattern as the restore cancel: store Cancel, then close on the UI thread and wait
        /// for it.
        /// </summary>
        private void OnBackupEngineBackupCancelled(object sender, BackupCancelledEventArgs e)
        {
            m_FinalDialogResult = DialogResult.Cancel;
            if (InvokeRequired)
            {
                Invoke(new ButtonDelegate(Close));
            }
            else
            {
                Close();
            }
        }

        private void OnBackupEngineBackupStarted(object sender, BackupStartedEventArgs args)
        {
            SetCurrentAction(Resources.BackupProcessStarted, null);
        }

        /// <summary>
        /// Progress arrives often, so the update is queued and the engine is not held up by
        /// drawing.
        /// </summary>
        private void OnProgressUpdated(object sender, ProgressUpdatedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<ProgressUpdatedEventArgs>(UpdateProgressBar), e);
            }
            else
            {
                UpdateProgressBar(e);
            }
        }

        /// <summary>
        /// Values above 100 are clamped and the rest are truncated by the int cast. For example
        /// 100.7 gives 100 and 42.9 gives 42.
        /// </summary>
        private void UpdateProgressBar(ProgressUpdatedEventArgs e)
        {
            if (e.Progress > 100)
            {
                progressBar.Value = 100;
            }
            else
            {
                progressBar.Value = (int)e.Progress;
            }

            labelProgressValue.Text = string.Format(Resources.ProgressText, Math.Round((double)progressBar.Value, 2));
        }

        /// <summary>
        /// Reports the missing privilege with this form as owner of any window that the handler
        /// shows.
        /// </summary>
        private void OnMissingPrivilege(object sender, DisplayMissingPrivilegeExceptionEventArgs e)
        {
            var mpe = e.MissingPrivilegeException;
            MissingPrivilegeExceptionHandler.ReportMissingPrivilege(mpe, this);
        }

        /// <summary>
        /// The button has two roles. After an error it reads OK and closes with Abort. Otherwise it
        /// asks the engine to cancel, and the form closes later through the engine's cancelled
        /// event.
        /// </summary>
        private void OnBtnCancelClick(object sender, EventArgs e)
        {
            if (ErrorOccurred)
            {
                m_FinalDialogResult = DialogResult.Abort;
                if (InvokeRequired)
                {
                    Invoke(new ButtonDelegate(Close));
                }
                else
                {
                    Close();
                }
            }
            else
            {
                Text = Resources.ProgressForm_OnBtnCancelClick_Cancelling;
                // Disabled so that a second click cannot send another Cancel while the engine is
                // stopping.
                btnCancel.Enabled = false;

                if (EngineType == EngineType.Backup)
                {
                    m_BackupEngine.Cancel();
                }
                else if (EngineType == EngineType.Restore)
                {
                    m_RestoreEngine.Cancel();
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Detaches exactly the handlers that the matching constructor attached. The engine
            // field for the other type is null, which is why each block is guarded.
            if (EngineType == EngineType.Backup)
            {
                m_BackupEngine.BackupStarted -= OnBackupEngineBackupStarted;
                m_BackupEngine.BackupFinished -= OnBackupEngineBackupFinished;
                m_BackupEngine.BackupCancelled -= OnBackupEngineBackupCancelled;
                m_BackupEngine.ErrorOccurred -= OnErrorOccurred;
                m_BackupEngine.ProgressUpdated -= OnProgressUpdated;
                m_BackupEngine.StatusUpdating -= OnStatusUpdating;
            }

            if (EngineType == EngineType.Restore)
            {
                m_RestoreEngine.ItemImportError -= OnRestoreEngineItemImportError;
                m_RestoreEngine.ItemOverWriting -= OnRestoreEngineItemOverWriting;
                m_RestoreEngine.RestoreStarted -= OnRestoreEngineRestoreStarted;
                m_RestoreEngine.RestoreFinished -= OnRestoreEngineRestoreFinished;
                m_RestoreEngine.RestoreCancelled -= OnRestoreEngineRestoreCancelled;
                m_RestoreEngine.ItemRestored -= OnRestoreEngineItemRestored;
                m_RestoreEngine.ErrorOccurred -= OnErrorOccurred;
                m_RestoreEngine.ProgressUpdated -= OnProgressUpdated;
                m_RestoreEngine.StatusUpdating -= OnStatusUpdating;
                m_RestoreEngine.MissingPrivilege -= OnMissingPrivilege;
                m_RestoreEngine.Chromeleon6SignatureVerificationFailed -= OnChromeleon6SignatureVerificationFailed;
                // Detaching the tree control's notification handler here stops the engine from
                // holding on to the control after the form is gone.
                m_RestoreEngine.Notification -= treeControl.OnNotificationEventReceived;
            }

            if (disposing
                && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ProgressForm));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.topTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblCurrentAction = new System.Windows.Forms.Label();
            this.errorDetails = new Mivotor.BackupRestore.UI.UserControls.ExceptionDetails();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelProgressValue = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.treeControl = new Mivotor.BackupRestore.UI.UserControls.ProgressTreeControl();
            this.tableLayoutPanel.SuspendLayout();
            this.topTableLayoutPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // tableLayoutPanel
            //
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.topTableLayoutPanel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.treeControl, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            //
            // topTableLayoutPanel
            //
            resources.ApplyResources(this.topTableLayoutPanel, "topTableLayoutPanel");
            this.topTableLayoutPanel.Controls.Add(this.lblCurrentAction, 0, 0);
            this.topTableLayoutPanel.Controls.Add(this.errorDetails, 0, 1);
            this.topTableLayoutPanel.Name = "topTableLayoutPanel";
            //
            // lblCurrentAction
            //
            resources.ApplyResources(this.lblCurrentAction, "lblCurrentAction");
            this.lblCurrentAction.Name = "lblCurrentAction";
            //
            // errorDetails
            //
            resources.ApplyResources(this.errorDetails, "errorDetails");
            this.errorDetails.Name = "errorDetails";
            this.errorDetails.ShowingDetails = false;
            //
            // panel1
            //
            this.panel1.Controls.Add(this.labelProgressValue);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // labelProgressValue
            //
            resources.ApplyResources(this.labelProgressValue, "labelProgressValue");
            this.labelProgressValue.Name = "labelProgressValue";
            //
            // treeControl
            //
            resources.ApplyResources(this.treeControl, "treeControl");
            this.treeControl.Name = "treeControl";
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.progressBar, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // progressBar
            //
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Name = "progressBar";
            this.progressBar.Step = 1;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            //
            // panel2
            //
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            //
            // btnCancel
            //
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnBtnCancelClick);
            //
            // Form
            //
            this.AcceptButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ProgressForm";
            this.Load += new System.EventHandler(this.OnBackupProcessFormLoad);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnBackupProcessFormFormClosing);
            this.tableLayoutPanel.ResumeLayout(false);
            this.topTableLayoutPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components;

        private TableLayoutPanel tableLayoutPanel;
        private TableLayoutPanel topTableLayoutPanel;
        /// <summary>
        /// Shows the latest status, start or finish message from the engine.
        /// </summary>
        private Label lblCurrentAction;
        private Panel panel1;
        /// <summary>
        /// Shows the bar's value formatted through the ProgressText resource.
        /// </summary>
        private Label labelProgressValue;
        private ProgressBar progressBar;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel2;
        /// <summary>
        /// Serves as Cancel while running, as OK after an error and as Close after notifications.
        /// It is also the form's AcceptButton and CancelButton.
        /// </summary>
        private Button btnCancel;
        /// <summary>
        /// Hidden until SetCurrentError fills it with the exception details.
        /// </summary>
        private UserControls.ExceptionDetails errorDetails;
        /// <summary>
        /// Shows the item's restore state and collects engine notifications during a restore.
        /// </summary>
        private UserControls.ProgressTreeControl treeControl;
    }
}
