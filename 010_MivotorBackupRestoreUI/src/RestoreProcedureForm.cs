using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Transactions;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Utils;
using Mivotor.BackupRestore.UI.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.BackupRestore.UI
{
	/// <summary>
	/// Procedure restore dialog
	/// </summary>
	public partial class RestoreProcedureForm : BaseForm
	{
		#region Fields

		/// <summary>
		/// Procedures reported with links during the restore; input for the link checker.
		/// </summary>
		private readonly List<Uri> m_Restored = new List<Uri>();
		private XmlDocument m_HeaderDoc;
		private ProgressForm m_ProgressViewForm;
		private RestoreItems m_RestoreItems = new RestoreItems();
		private XmlNode m_XmlProcedureNode;
		/// <summary>
		/// Archived tags that are also in the current user's tag list.
		/// </summary>
		private readonly List<string> m_CheckedTags = new List<string>();
		private List<Uri> m_ParentFolders;

		#endregion

		#region Ctor

		/// <summary>
		/// Constructor for forms designer
		/// </summary>
		internal RestoreProcedureForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Create RestoreProcedureForm and set file path
		/// </summary>
		/// <param name="restorePath">Path to restore root eWorkflow to.</param>
		/// <param name="backupFilePath">Backup file path</param>
		public RestoreProcedureForm(string restorePath, string backupFilePath)
			: this()
		{
            RestorePath = restorePath;
            BackupFilePath = backupFilePath;
		}

        /// <summary>
        /// The path to the folder where root eWorkflow will be restored to.
        /// </summary>
        public string RestorePath { get; private set; }
        /// <summary>
        /// The path of the backup file
        /// </summary>
        public string BackupFilePath { get; private set; }

        /// <summary>
		/// The configured restore operations
		/// </summary>
		internal RestoreItems RestoreItems
		{
			get { return m_RestoreItems; }
		}

        /// <summary>
        /// Gets the collection of restored procedures.
        /// </summary>
        /// <value>The restored procedure URIs.</value>
        public IEnumerable<Uri> RestoredProcedureUris { get; private set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Perform setup work before form is shown
        /// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (DesignMode)
			{
				return;
			}

			try
			{
				// if the file doesn't exist
				if (!File.Exists(BackupFilePath))
				{
					SetReadOnlyMode();
					return;
				}

				Text = string.Format(CultureInfo.CurrentCulture, Resources.ImportFromTitle,
				                         BackupFilePath);

				// read header infos from archive by using the restore object
				m_HeaderDoc = Engine.Restore.ReadArchiveHeader(BackupFilePath);

				if (m_HeaderDoc == null)
				{
					throw new InvalidOperationException("Archive header is invalid!");
				}

				// load informations from these informations
				LoadProcedureItem();

				// Get the chromeleon header node from the document
				XmlNode chromHeader = m_HeaderDoc.DocumentElement.SelectSingleNode("//ChromeleonHeader");
				// fill in the header informations into our form
				m_Comment.Text = chromHeader.Attributes["Description"].Value;
				lblDateCreatedValue.Text = string.Empty;
			    if (chromHeader.Attributes["CreationDate"] != null)
			    {
			        try
			        {
			            long ticks;
                        // CreationDate is read as Windows file-time ticks and shown in local time.
                        // A non-numeric value, or one FromFileTime rejects with an exception,
                        // leaves the label empty, and the finally block then falls back to the
                        // DateCreated text.
                        var success = long.TryParse(chromHeader.Attributes["CreationDate"].Value, out ticks);
                        if (success)
                        {
                            lblDateCreatedValue.Text = DateTime.FromFileTime(ticks).ToString(CultureInfo.CurrentCulture);
                        }
			        }
			        catch
			        {
			            // do nothing
			        }
			        finally
			        {
			            if (lblDateCreatedValue.Text.Equals(string.Empty) && chromHeader.Attributes["DateCreated"] != null)
			            {
			                lblDateCreatedValue.Text = chromHeader.Attributes["DateCreated"].Value;
			            }
			        }
			    }
			    else if (chromHeader.Attributes["DateCreated"] != null)
				{
					lblDateCreatedValue.Text = chromHeader.Attributes["DateCreated"].Value;
				}

				// Tag is set only when the archived item's root data source still exists, so null
				// means the original location cannot be used and the other-vault option is forced.
				if (m_OriginalLocation.Tag == null)
				{
					rbOriginalLocation.Enabled = false;
					rbOther.Checked = true;
				}

				// if a restore path was specified, see if it is a data source and select it
				if (!string.IsNullOrEmpty(RestorePath) && ItemCache.Exists(new Uri(RestorePath)))
				{
					IDataItem item;
					if (ItemCache.TryGetItem(new Uri(RestorePath), out item))
					{
						var ds = item as IDataSource;
						if (ds != null && m_DataVaultPickerControl.ContainsDataSource(ds))
						{
							m_DataVaultPickerControl.SelectedDataSource = ds;
							rbOther.Checked = true;
							// Calling the handler directly enables the picker whether or not
							// setting Checked raised CheckedChanged.
							OnRbOtherCheckedChanged(null, null);
						}
					}
				}

				// Use the select method to give the button the focus as well as the default operation
				buttonRestore.Select();
			}
			catch (Exception ex)
			{
				// Any failure while reading the header ends here, including a null header, a
				// missing ChromeleonHeader node or a missing Description attribute: the error is
				// reported and the dialog closes with Abort.
				ChromeleonExceptionHandler.ReportError(ex);
				DialogResult = DialogResult.Abort;
				Close();
			}
		}

		/// <summary>
		/// Handle help request. Show help and mark event as handled.
		/// </summary>
		private void OnRestoreProcedureFormHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// Mark event as handled
			hlpevent.Handled = true;

			ShowHelp();
		}

		/// <summary>
		/// Show help and cancel event triggered by help button in title bar.
		/// </summary>
		private void OnRestoreProcedureFormHelpButtonClicked(object sender, CancelEventArgs e)
		{
			e.Cancel = true;

			ShowHelp();
		}

		/// <summary>
		/// Enable/disable the restore options
		/// </summary>
		private void OnRbOriginalLocationCheckedChanged(object sender, EventArgs e)
		{
			if (rbOriginalLocation.Checked)
			{
				m_OriginalLocation.Enabled = true;
				m_DataVaultPickerControl.Enabled = false;
			}
		}

		/// <summary>
		/// Enable/disable the restore options
		/// </summary>
		private void OnRbOtherCheckedChanged(object sender, EventArgs e)
		{
			if (rbOther.Checked)
			{
				m_OriginalLocation.Enabled = false;
				m_DataVaultPickerControl.Enabled = true;
			}
		}

		/// <summary>
		/// Restore archive when button was clicked
		/// </summary>
		private void OnButtonRestoreClick(object sender, EventArgs e)
		{
			try
			{
                string targetUri = null;
				// Cleared so that a repeated attempt queues only the root workflow for the newly
				// chosen target.
				m_RestoreItems.Clear();

				if (rbOriginalLocation.Checked)
				{
					targetUri = m_OriginalLocation.Tag as string;
				}
				else if (m_DataVaultPickerControl.SelectedDataSource != null)
				{
					targetUri = m_DataVaultPickerControl.SelectedDataSource.Url + "/";
				}
                string failedMessage;
                if (!ValidateRestoreLocation(targetUri, new[] {"ImportEWorkflowFromFile"}, out failedMessage))
                {
                    MessageBox.Show(failedMessage, (Resources.ImportError), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

				// Used unchanged when the target is not in the item cache: no authorization prompt
				// is shown and the comment passed to Start comes from this default result.
				PrivilegedActionResult restoreResult = new PrivilegedActionResult(true, null, null);

				// if our target is a datasource (or a subfolder of the datasource), then 
				// we might need to get a comment because a comment-on-save-datasource dialog might pop up later.
				IDataItem ditem;
				if (ItemCache.TryGetItem(new Uri( targetUri ), out ditem))
				{
					restoreResult = ditem.AuthorizeAndComment("ImportEWorkflowFromFile");
					if (!restoreResult.IsAuthorized)
						return;
				}

				// add the xml node of the root eWorkflow item
				m_RestoreItems.Add(new Uri( targetUri ), m_XmlProcedureNode);

				// create new restore instance
				using (var restore = (Restore)Restore.GetRestoreEngine(BackupFilePath, false, null))
				{
					// register for restore event to show progress
					m_ProgressViewForm = new ProgressForm(restore, BackupFilePath);

					restore.RestoreFinished += OnRestoreEngineRestoreFinished;
					restore.ContainerVersionWarning += OnRestoreEngineContainerVersionWarning;
					restore.ProcedureRestored += OnProcedureRestored;

					// This dialog stays hidden for the whole restore; the progress form is shown
					// modal to the owner instead.
					Hide(); // hide this dialog, will be shown when restore is completed

					var options = new OverwriteOptions(OverwriteActions.Cancel, false);
					var errorOptions = new ErrorOptions(ErrorActions.Abort, false);
					restore.Start(RestoreItems, options, restoreResult.Comment, true, null, errorOptions);

					// If the finish handler already ran on this thread during Start, its Close
					// raises FormClosing, which can clear this field, and then no progress dialog
					// is shown.
					if (m_ProgressViewForm != null)
					{
						// NOTE This will clear the restore items list. When the worker thread was started first, leftover restore
						//		items during XML parsing in the GUI thread were causing exceptions.
						DialogResult = m_ProgressViewForm.ShowDialog(Owner);
					}

					// m_Restored holds only procedures reported with links, so the link checker
					// appears only when at least one was restored, and only after the progress
					// dialog has closed.
					if (m_Restored.Count > 0)
					{
						ProcedureLinkChecker prc = new ProcedureLinkChecker(m_Restored);
						prc.ShowDialog(Owner);
					}
				} // make sure restore instance is properly disposed of

				// Reached only after a restore ran without throwing; a failed validation, a
				// refused authorization or an exception leaves the button enabled for another try.
				buttonRestore.Enabled = false;
			}
			catch (RestoreEngineException ex)
			{
				Log.Error(ex);
				ChromeleonExceptionHandler.ReportError(ex);
				DialogResult = DialogResult.Abort;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				ChromeleonExceptionHandler.ReportError(ex);
				DialogResult = DialogResult.Abort;
			}
		}


		/// <summary>
		/// Inform the user about a container version mismatch of the backup
		/// and let him decide whether the restore shall continue.
		/// </summary>
		private static void OnRestoreEngineContainerVersionWarning(object sender, ContainerVersionWarningEventArgs e)
		{
			//get the warning and display it to the user.
			var questionTwo = String.Format(Resources.ContainerVersionWarning, e.Warning);
			// Any answer other than Yes cancels the restore.
			if (MessageBox.Show(questionTwo, Resources.RestoreWarningCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
			{
				//if the user does not choose to continue with restore, the restore is cancelled
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Remember the restored procedures which contain links
		/// </summary>
		private void OnProcedureRestored(object sender, ProcedureRestoredEventArgs e)
		{
			if (e.ContainsLinks)
			{
				m_Restored.Add(e.ProcedureLocation);
			}
		}

        /// <summary>
        /// Handle closing event
        /// </summary>
        private void OnRestoreProcedureFormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases references and closes the progress form if it is still open. The restore
            // items are emptied and set to null, so this instance cannot start another restore.
            if (m_HeaderDoc != null)
            {
                m_HeaderDoc = null;
            }
            if (m_RestoreItems != null)
            {
                m_RestoreItems.Clear();
                m_RestoreItems = null;
            }

            if (m_ParentFolders != null)
            {
                m_ParentFolders = null;
            }

			if (m_ProgressViewForm != null)
			{
				m_ProgressViewForm.Close();
				m_ProgressViewForm = null;
			}
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set form to read only mode
        /// </summary>
        private void SetReadOnlyMode()
        {
            // Only top-level controls are disabled, the Cancel button among them; controls inside
            // the group box and panel follow their parent's Enabled state.
            foreach (Control ctrl in Controls)
            {
                ctrl.Enabled = false;
            }
        }


        /// <summary>
        /// Load eWorkflow item from archive and show associated informations
        /// </summary>
        private void LoadProcedureItem()
        {
            // get the element in the archive
            XmlNode element = m_HeaderDoc.DocumentElement.SelectSingleNode("//ChromeleonElement");
            if (element == null)
            {
                throw new InvalidOperationException("Procedure item not found !");
            }
            // Check if the archived object item type equals a eWorkflow item type
            if (!element.Attributes["ItemType"].Value.Equals(typeof(Mivotor.Chromeleon.Data.Procedure).ToString()))
            {
                throw new InvalidOperationException("Backup does not contain a eWorkflow object!");
            }
            // get the corresponding id
            if (string.IsNullOrEmpty(element.Attributes["Id"].Value))
            {
                throw new InvalidOperationException("Can't get id of item!");
            }

            // check for the original location
            string url = element.Attributes["Url"].Value;
            if (!string.IsNullOrEmpty(url))
            {
                // Only the root of the archived URL is kept, so restoring to the original location
                // targets the data source root, not the folder the item was backed up from.
                Uri dsUrl = new Uri(Extensions.GetRootUri(new Uri(url)));
                if (ItemCache.Exists(dsUrl))
                {
                    // Stored as a string; OnButtonRestoreClick reads it back with 'as string'.
                    m_OriginalLocation.Tag = Extensions.GetRootUri(new Uri(url));
                    m_OriginalLocation.Text = ItemCache.GetItem(new Uri(m_OriginalLocation.Tag as string)).Name;
                }
                else
                {
                    // if the datasource does not exist anymore
                    // the restore option to the original location is disabled
                    m_OriginalLocation.Text = Properties.Resources.OriginalLocationNotAvailable;
                }
            }

            // show the name of eWorkflow
            m_ProcedureName.Text = element.GetName();


            // get the needed informations from the header document
            m_XmlProcedureNode = element;
            
            // create a restore instance to calculate the size
            var restore = ReaderManagerBase.CreateReaderObject(BackupFilePath);
            var fileSize = restore.GetItemSize(element);
            m_TotalFileSizeValue.Text = Helpers.FormatFileSize(fileSize);

            // Get all available tags.
            m_ComboBoxTags.ClearItems();
            var userAccess = AdminConsoleServices.GetService<CmUserAccess>();
            IList<string> availableTags = new List<string>();
            if (userAccess != null)
            {
                availableTags = userAccess.GetUserTags("eWorkflow").ToList();
            }
            // With no tags available the combo box stays empty and disabled, and the finish
            // handler later removes every tag from the restored item.
            if (availableTags.Count > 0)
            {
                // Allow to select tags.
                m_ComboBoxTags.Enabled = true;


                // Checked the tags which were checked before backup.
                XmlNode tags = element.SelectSingleNode("Tags");
                m_CheckedTags.Clear();
                if (tags != null)
                {
                    // Archived tags the current user does not have are not checked and never
                    // offered.
                    foreach (XmlNode tag in tags.SelectNodes("Tag"))
                    {
                        var tagName = tag.Attributes["TagName"].Value;
                        if (availableTags.Contains(tagName))
                        {
                            m_CheckedTags.Add(tagName);
                        }
                    }
                }

                foreach (var tag in availableTags)
                {
                    var index = m_ComboBoxTags.Items.Add(tag);
                    // Items.Add returns the new index, used to set its check state from the
                    // archived tags.
                    m_ComboBoxTags.SetItemChecked(index, m_CheckedTags.Contains(tag));
                }
            }
            else
            {
                // Tags don't exist in this Chromeleon.
                m_ComboBoxTags.Enabled = false;
            }
        }

        /// <summary>
        /// Get notified if the restore has completed
        /// </summary>
        private void OnRestoreEngineRestoreFinished(object sender, RestoreFinishedEventArgs e)
        {
            // If the process was cancelled by the user or an error occured, it's still required to
            // remove all already imported workflows.
            if (e.ParentFolders != null)
            {
                // Kept for CleanUpAndClose, which reloads these folders; a null list leaves any
                // earlier value in place.
                m_ParentFolders = new List<Uri>(e.ParentFolders);
            }

            // A null list becomes empty, so the tag loop below does nothing.
            RestoredProcedureUris = e.RestoredItems != null ? e.RestoredItems.ToList() : Enumerable.Empty<Uri>();

            var userAccess = AdminConsoleServices.GetService<CmUserAccess>();
            IList<string> availableTags = new List<string>();
            if (userAccess != null)
            {
                availableTags = userAccess.GetUserTags("eWorkflow").ToList();
            }

            foreach (var restoredItemUri in RestoredProcedureUris)
            {
                if (ItemCache.Exists(restoredItemUri))
                {
                    var procedure = ItemCache.GetItem(restoredItemUri);
                    if (procedure != null)
                    {
                        var procedureInterface = procedure as IProcedure;
                        if (procedureInterface != null)
                        {
                            // Remove the tags which were not available before.
                            using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                            {
                                var tagsNotAvailable = new List<string>();
                                foreach (var tag in procedureInterface.Tags.ToList()) // Copy for exception-free editing.
                                {
                                    // Any tag on the restored item that is not in the current
                                    // user's tag list is removed. If the user-access service is
                                    // missing, that list is empty and every tag is removed.
                                    if (!availableTags.Contains(tag))
                                    {
                                        tagsNotAvailable.Add(tag);
                                        procedureInterface.RemoveTag(tag);
                                    }
                                }

                                // The transaction comment is set only when something was removed;
                                // an unchanged item gets no audit text.
                                if (tagsNotAvailable.Count > 0)
                                {
                                    var tagsNotAvailableConcat = string.Join(Resources.TagListDelimiter, tagsNotAvailable);
                                    var logMessage = string.Format(CultureInfo.CurrentCulture,
                                        Resources.TagsAutomaticallyRemoved, tagsNotAvailableConcat);

                                    TransactionHelper.SetTransactionComment(Transaction.Current,  logMessage);
                                }
                                ts.Complete();
                            }

                            // Update the tags of the item which were selected/checked by the user in this dialog.
                            using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                            {
                                var tagsAdded = new List<string>();
                                var tagsRemoved = new List<string>();
                                for (var i = 0; i < m_ComboBoxTags.Items.Count; i++)
                                {
                                    var tag = m_ComboBoxTags.Items[i].ToString();
                                    switch (m_ComboBoxTags.GetItemCheckState(i))
                                    {
                                        case CheckState.Checked:
                                            if (!procedureInterface.Tags.Contains(tag))
                                            {
                                                tagsAdded.Add(tag);
                                                procedureInterface.AddTag(tag);
                                            }
                                            break;
                                        case CheckState.Unchecked:
                                            if (procedureInterface.Tags.Contains(tag))
                                            {
                                                tagsRemoved.Add(tag);
                                                procedureInterface.RemoveTag(tag);
                                            }
                                            break;
                                            // Ignore the Indermediate state.
                                    }
                                }

                                if (tagsAdded.Count > 0 || tagsRemoved.Count > 0)
                                {
                                    // At least on tag was added or removed.
                                    var tagsAddedConcat = Resources.EmptyTagList;
                                    if (tagsAdded.Count > 0)
                                    {
                                        tagsAddedConcat = string.Join(Resources.TagListDelimiter, tagsAdded);
                                    }
                                    var tagsRemovedConcat = Resources.EmptyTagList;
                                    if (tagsRemoved.Count > 0)
                                    {
                                        tagsRemovedConcat = string.Join(Resources.TagListDelimiter, tagsRemoved);
                                    }

                                    var logMessage = string.Format(CultureInfo.CurrentCulture,
                                        Resources.TagAddedAndRemoved, tagsAddedConcat, tagsRemovedConcat);
                                    TransactionHelper.SetTransactionComment(Transaction.Current, logMessage);
                                }
                                ts.Complete();
                            }
                        }
                    }
                }
            }

            // RestoreFinished can be raised off the UI thread, so the closing work is posted back
            // with BeginInvoke; on the UI thread it runs directly. The tag updates above run on
            // whichever thread raised the event.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(CleanUpAndClose));
            }
            else
            {
                CleanUpAndClose();
            }
        }

        /// <summary>
        /// Close all open dialogs in this form.
        /// </summary>
        private void CleanUpAndClose()
        {
            if (m_ParentFolders != null)
            {
                // update all parent folders
                foreach (var folderUri in m_ParentFolders)
                {
                    // Folders no longer in the cache are skipped, and only the info of each folder
                    // is reloaded.
                    if (ItemCache.Exists(folderUri))
                    {
                        var item = ItemCache.GetItem(folderUri);
                        if (item != null)
                        {
                            item.Reload(ItemReloadOptions.None);
                        }
                    }
                }
            }

			if (m_ProgressViewForm != null)
			{
				// Closing the progress form ends its modal ShowDialog in OnButtonRestoreClick,
				// which then goes on to the link checker.
				m_ProgressViewForm.Close();
			}

            Close();
        }

        /// <summary>
        /// Show help dialog.
        /// </summary>
        private void ShowHelp()
        {
            var hm = new HelpManager();
            hm.DisplayTopicId(this, HelpTopicId.BackupRestoreDialogProcedure);
        }

        #endregion
    }
}
