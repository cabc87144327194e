using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.BackupRestore.UI;
using Mivotor.Chromeleon.ConsoleFramework.Properties;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using System.Transactions;
using Mivotor.Common.Utilities;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.ConsoleFramework
{
	/// <summary>
	/// Extension helpers behind the console's data commands. Each method shows or reports its own
	/// errors in a dialog, so callers only see a bool or nothing.
	/// </summary>
	public static class DataOperator
	{
		public static void CopyItem(this IDataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if(ConsoleHelper.IsDataCopyable(item))
				ConsoleDragDropHelper.CopyDataUris(new Uri[] { item.Url });
		}

		public static void CutItem(this IDataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (ConsoleHelper.IsDataMoveable(item))
				ClipboardManager.CutToClipboard(item);
		}

		public static bool RenameItem(this IDataItem item, string name)
		{
				var renameResult = DataTransactionContext.CanPerform(item, DataItemAction.Rename);
				if (!renameResult.Success)
				{
					MessageBox.Show(renameResult.Reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

                var privilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Rename);
                if (!ContainedObjectsHelper.HasItemPrivilege(item, privilegeId))
                {
                    return false;
                }

				var parent = item.Parent;
				
				// A duplicate is refused only for a sibling of the same runtime type with an equal
				// name, using ordinal string equality. A sibling of another type may keep the same
				// name.
				if (parent.Children.Count(s => s.Name == name && s.GetType() == item.GetType()) > 0)
				{
					var itemType = ItemTypeCollection.KnownTypes[item.GetType()];
					MessageBox.Show(String.Format(Resources.RenameError, item.Name, itemType.Name), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				try
				{
                    var txContext = DataTransactionContext.GetTxContext(item);
                    // A scope is opened only when the item has no pending edits. If edits are
                    // pending, the rename joins that outer context and is saved, authorized and
                    // commented with it, so no commit happens here.
                    using (var tx = txContext == null || txContext.AllModifiedDataItems.Count() == 0 ?
                        new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate) :
                        null)
                    {
                        // A sequence is renamed through the sequence interface so its single
                        // electronic report can follow it. SingleOrDefault throws if a sequence
                        // has more than one report, and the catch below reports that as an error.
                        var sequence = item as ISequence;
                        if (sequence != null)
                        {
                            //When renaming a sequence,
                            //synchronize the electronic report's name with the sequence's name.
                            sequence.Name = name;

                            var electronicReport = sequence.ElectronicReports.SingleOrDefault<IElectronicReport>();
                            if (electronicReport != null
                                && !String.Equals(electronicReport.Name, sequence.Name, StringComparison.CurrentCulture))
                            {
                                electronicReport.Name = sequence.Name;
                            }
                        }
                        else
                        {
                            item.Name = name;
                        }

                        // Authorization runs after the name is set so the comment is attached to
                        // the open transaction. Returning without Complete disposes the scope and
                        // rolls the new name back.
                        if (tx != null)
                        {
                            var privResult = ContainedObjectsHelper.AuthorizeAndComment(item, privilegeId, null);
                            if (!privResult.IsAuthorized)
                            {
                                return false;
                            }

                            if (!string.IsNullOrEmpty(privResult.Comment))
                            {
                                System.Transactions.Transaction.Current.SetTransactionComment(privResult.Comment);
                            }
                            tx.Complete();
                        }
                    }

                    // This also returns true when the rename only joined an outer context and
                    // nothing has been committed yet.
                    return true;
				}
				catch (Exception ex)
				{
					ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
					return false;
				}
		}

		public static void LockItem(this IDataItem dataItem, Form parentForm)
		{
			var lockableItem = dataItem as ILockableItem;
			if (lockableItem == null)
				return;

			// Only a lock is checked against the transaction context. Unlocking skips that check
			// and goes straight to the privilege check.
			var canLockResult = !lockableItem.Locked ? DataTransactionContext.CanPerform(lockableItem, DataItemAction.Lock) : null;
			if (canLockResult != null && !canLockResult.Success)
			{
				MessageBox.Show(parentForm, canLockResult.Reason, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// The privilege is chosen from the current state, before it is toggled below. Locked
			// items need the Unlock privilege and unlocked items need the Lock privilege.
			var privilegeId = AccessCheck.GetPrivilegeId(lockableItem, lockableItem.Locked ? AccessCheck.PrivilegedOperation.Unlock : AccessCheck.PrivilegedOperation.Lock);
            if (!ContainedObjectsHelper.HasItemPrivilege(lockableItem, privilegeId))
            {
                return;
            }

			try
			{
                using (var tx = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
                {
                    // The toggle happens inside the scope. If authorization fails, the scope is
                    // disposed without Complete and the flag change is rolled back.
                    lockableItem.Locked = !lockableItem.Locked;

                    var privResult = ContainedObjectsHelper.AuthorizeAndComment(lockableItem, privilegeId, null);
                    if (!privResult.IsAuthorized)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(privResult.Comment))
                    {
                        System.Transactions.Transaction.Current.SetTransactionComment(privResult.Comment);
                    }

                    tx.Complete();
                }
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
			}
		}

		public static bool MarkImportAsNative(this IDataItem dataItem, Form parentForm, bool promptConfirm, string comment)
		{
			var sequence = dataItem as ISequence;
			if (sequence == null) return false;

			if (promptConfirm)
			{
				var versioningEnabled = false;
				if (sequence.DataSource != null)
				{
					// Versioning is treated as off when there is no data source or when its
					// settings are not vault settings. That choice only picks which confirmation
					// text is shown.
					var ds = sequence.DataSource.ConfiguredSettings as Chromeleon7DataVaultSettings;
					versioningEnabled = ds != null && ds.VersioningEnabled;
				}

				var dr = MessageBox.Show(parentForm,
					versioningEnabled ? Resources.ConfirmMarkImportAsNative : Resources.ConfirmMarkImportAsNativeNoVersioning,
					Application.ProductName,
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);

				// The dialog's default button is Cancel, so pressing Enter leaves the sequence
				// unchanged.
				if (dr == DialogResult.Cancel)
					return false;
			}

			try
			{
				using (var tx = new CacheTransactionScope(
				  TransactionScopeOption.Required,
				  TimeSpan.MaxValue,
				  CacheTransactionScopeLockingOption.Immediate))
				{
					// Both flags are cleared in one transaction with the optional comment, so no
					// partial state is saved if the commit fails.
					sequence.DisplayingImportedResults = false;
					if (!string.IsNullOrEmpty(comment))
					{
						System.Transactions.Transaction.Current.SetTransactionComment(comment);
					}

                    //Remove the variable if it's there. Only set the variable when the user undo the marking.
                    sequence.HasChangedDisplayingImportedResults = false;
					tx.Complete();
				}
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Check to see if the specified item can be sent to the recycle bin.
		/// </summary>
		/// <param name="dataItem">Data item.</param>
		/// <returns>True if the item can be sent to the recycle bin.  Otherwise false.</returns>
		public static bool CheckSendTo(IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			// cannot send items to the recycle bin if the current item has unsaved modifications (method, quantification spec., queue...)
			if (dataItem.ContainsModifications())
			{
				MessageBox.Show(Resources.SendToWarningText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Backup data for a specified data item.  This method uses exhaustive comparison to determine what 
		/// should be exported. If you wish to provide the items that should be excluded from the backup, use the other overload.
		/// </summary>
		/// <param name="item"></param>
		public static void BackupData(this IDataItem item)
		{
			BackupData(item, null, null);
		}

		/// <summary>
        /// Backup data for a specified data item.  This method uses exhaustive comparison to determine what 
		/// should be exported. If you wish to provide the items that should be excluded from the backup, use the other overload.
		/// </summary>
		/// <param name="item">Data item.</param>
		/// <param name="parent">Parent window.</param>
		public static void BackupData(this IDataItem item, IWin32Window parent)
		{
			BackupData(item, null, parent);
		}

		/// <summary>
		/// Backup data for a specified data item.
		/// </summary>
		/// <param name="item">Item to backup.</param>
		/// <param name="excludeItems">Items to exclude. Pass null to skip exlcude comparison.</param>
		/// <param name="parent">Parent window.</param>
		public static void BackupData(this IDataItem item, IEnumerable<Uri> excludeItems, IWin32Window parent)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// Backup is refused when the user lacks the export privilege or the item has unsaved
			// edits. In both cases the helpers have already informed the user.
			if (!ContainedObjectsHelper.HasItemPrivilege(item, "ExportChromeleonData") || !CheckSendTo(item))
				return;

			try
			{
				BackupOptionsForm backupForm;

				if (excludeItems != null)
					backupForm = new BackupOptionsForm(new Uri[] { item.Url }, excludeItems);
				else
                    backupForm = new BackupOptionsForm(new Uri[] { item.Url });
                    
				using (backupForm)
				{
					backupForm.ShowDialog(parent);
				}

				// The item is reloaded whether the dialog was confirmed or cancelled, so the item
				// is read again after every backup dialog.
				item.Reload(ItemReloadOptions.None);
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
			}
		}

        /// <summary>
        /// Restore dataitem from backup file
        /// </summary>
        /// <param name="item">the data item to restore. It could be null</param>
        /// <param name="backupFilePath"></param>
        /// <param name="restorePath"></param>
        public static void RestoreData(this IDataItem item, string backupFilePath, out string restorePath)
        {
            RestoreData(item, backupFilePath, out restorePath, null);
        }

        /// <summary>
        /// Restore dataitem from backup file
        /// </summary>
        /// <param name="item">the data item to restore. It could be null</param>
		/// <param name="backupFilePath"></param>
		/// <param name="restorePath"></param>
        /// <param name="parent"></param>
        public static void RestoreData(this IDataItem item, string backupFilePath, out string restorePath, IWin32Window parent)
        {
            // restorePath stays null unless the user confirms with OK, including when the
            // privilege is missing or an error occurs. Callers can test it for null to know
            // whether a restore was accepted.
            restorePath = null;
            if (!ContainedObjectsHelper.HasUserPrivilege("ImportChromeleonData"))
            {
                return;
            }

            try
			{
				using (RestoreOptionsForm restoreForm = new RestoreOptionsForm())
				{
                    if (item != null)
                    {
                        restoreForm.RestorePath = item.Url.AbsoluteUri;
                    }
                    else
                    {
                        // With no item, the restore target defaults to the local root.
                        restoreForm.RestorePath = "chrom://localhost";
                    }
					restoreForm.BackupFilePath = backupFilePath;

					if (restoreForm.ShowDialog(parent) == DialogResult.OK)
						restorePath = restoreForm.RestorePath;
				}
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
			}
        }

		/// <summary>
		/// Displays the custom field dialog based on the current data item.
		/// </summary>
		/// <param name="item"></param>
		public static void ShowCustomVariablesForm(this IDataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			var dataSource = item.DataSource;
			// Only the results context is edited here, whatever kind of item was passed.
			using (var dialog = new CustomVariablesDialog(dataSource, CustomFieldContext.Injection))
			{
				dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Empty a recycle bin folder.
		/// </summary>
		/// <param name="recycleBinFolder">Recycle bin folder to empty.</param>
		/// <param name="ownerForm">Owner form.</param>
		/// <param name="progressCallback">Progress callback.</param>
		/// <param name="completeCallback">Completed callback.</param>
		/// <remarks>If the folder is not a recycle bin folder, all items under the folder will be deleted!</remarks>
		public static void EmptyRecycleBin(
			ISubFolder recycleBinFolder,
			Form ownerForm,
			Action<ProgressCallbackType, System.Uri> progressCallback,
			Action<ClipboardOperationResult, System.Uri, IEnumerable<System.Uri>> completeCallback)
		{
			if (recycleBinFolder == null)
				throw new ArgumentNullException("recycleBinFolder");

			if (ownerForm == null)
				throw new ArgumentNullException("ownerForm");

			// do not allow the user to empty the recycle bin if he or she doesn't have delete access
			var items = RecycleBin.GetRecycledItems(recycleBinFolder)
				.Where(item => item.HasAccess())
				.ToList();

			// Items the user cannot access are filtered out. If none remain, no delete runs and
			// neither callback is invoked.
			if (items.Count > 0)
			{
				ClipboardManager.DeleteWithProgress(
					items,
					ownerForm,
					true,
					progressCallback,
					completeCallback);
			}
		}

		/// <summary>
		/// Refresh recycle bin.
		/// </summary>
		/// <param name="control">Console control.</param>
		public static void RefreshRecycleBin(Control control)
		{
			if (control == null)
				throw new ArgumentNullException("control");

			var env = ConsoleHelper.GetConsoleEnvironment(control);
			if (env != null && env.SelectedDataItem != null && env.SelectedDataItem.DataSource != null)
			{
				var recycleBinFolder = RecycleBin.GetRecycleBinFolder(env.SelectedDataItem.DataSource);
				if (recycleBinFolder != null)
				{
					// LazyInvoke the refresh feature, giving the recently deleted items time to be displayed by DataNavigator.
					ConsoleHelper.LazyInvokeObjectFeature(env, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, new object[] { recycleBinFolder.Url });
				}
			}
		}

		/// <summary>
		/// Updates the operation type of the specified item and all of its children based on the given operation type.
		/// </summary>
		/// <param name="dataItemUris">Data item Uris.</param>
		/// <param name="operationType">Operation to apply to the items.</param>
        public static void UpdateOperationType(IEnumerable<System.Uri> dataItemUris, DataItemOperationType operationType)
		{
			if (dataItemUris == null)
				throw new ArgumentNullException("dataItemUris");

			if (dataItemUris.Any())
			{
                // The parent of the first Uri is used as the lookup for all Uris, so every Uri is
                // expected to share that parent.
                var parentUri = dataItemUris.First().ParentUri();

				try
				{
					// If there's an item with a matching Uri in the Data Item Cache, get it.
					if (ItemCache.TryExists(parentUri))
					{
						var parent = ItemCache.GetItem(parentUri) as IParentItem;
						if (parent != null)
						{
							// If the data item is contained in a transaction scope, find the child data items and mark as deleted/permanently deleted.
                            // The affected child items include only those that are modified. The selected/parent item is  used to provide access to 
                            // the transaction context.
							var txTree = DataTransactionContext.GetTxContext(parent);
							if (txTree != null)
								foreach (var item in txTree.AllModifiedDataItems.Where(item => dataItemUris.ContainsUri(item.Url)))
									DataTransactionContext.SetOperationType(item, operationType);
						}
					}
				}
				catch
				{
				}
			}
		}
	}
}
