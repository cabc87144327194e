/*
 * Shared logic for backup and restore forms: a lazily created logger, checks that a restore
 * destination exists in the item cache and grants the needed privileges, and a save-dialog hook
 * that adds the expected extension and asks before overwriting. The FileOk handler calls
 * SaveDialogFileOk, which runs ValidateFilePathWithExt and then ValidateFilePath, and writes the
 * possibly changed path back into the dialog. Failed validations return false with a user-facing
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Exceptions;
using log4net;

namespace Mivotor.BackupRestore.UI
{
    public class BaseForm : Syncfusion.Windows.Forms.Office2007Form
    {
        /// <summary>
        /// Guards the lazy creation of the logger, which every form shares.
        /// </summary>
        private static readonly object s_Sync = new object();
        private static ILog s_Logger;

        internal static ILog Log
        {
            get
            {
                lock (s_Sync)
                {
                    return s_Logger ?? (s_Logger = LogManager.GetLogger(typeof(BaseForm)));
                }
            }
        }

        /// <summary>
        /// Returns true only when the location parses as an absolute URI, resolves in ItemCache, is
        /// neither locked nor backed by a backup file, and passes every privilege check. Otherwise,
        /// message holds the reason. An empty privilege list skips the privilege checks.
        /// </summary>
        internal bool ValidateRestoreLocation(string restoreLocation, IEnumerable<string> privilegesToCheck, out string message)
        {
            try
            {
                message = string.Empty;

                if (string.IsNullOrEmpty(restoreLocation))
                {
                    message = Properties.Resources.InvalidDestination;
                    return false;
                }

                Uri uri; IDataItem restoreLocationItem;
                if (Uri.TryCreate(restoreLocation, UriKind.Absolute, out uri) && ItemCache.TryGetItem(uri, out restoreLocationItem))
                {
                    // Reloads first so that Locked and the data source reflect the current state
                    // rather than cached values.
                    restoreLocationItem.Reload();

                    if (restoreLocationItem.Locked || restoreLocationItem.DataSource.Type == DataSourceType.BackupFile)
                    {
                        message = Properties.Resources.LockedDestination;
                        return false;
                    }

                    try
                    {
                        foreach (var privilege in privilegesToCheck)
                        {
                            // Failure is signalled by a MissingPrivilegeException, so the first
                            // missing privilege ends the loop.
                            AccessCheck.CheckPrivilege(restoreLocationItem, privilege);
                        }
                    }
                    catch (MissingPrivilegeException e)
                    {
                        message = e.Message;
                        return false;
                    }
                }
                else
                {
                    message = Properties.Resources.InvalidDestination;
                    return false;
                }
                return true;
            }
            catch (DataException dataException)
            {
                Log.Error(dataException);
                // A DataException from any step is logged. Its text goes into the message when it
                // has one, and the generic invalid-destination text is used otherwise.
                message = string.IsNullOrEmpty(dataException.Message) ? Properties.Resources.InvalidDestination : string.Format(Properties.Resources.DestinationAccessFailed, dataException.Message);
                return false;
            }
        }

        internal void OnSaveFileDialogFileOk(object sender, CancelEventArgs e)
        {
            var saveDialog = sender as SaveFileDialog;
            if (!SaveDialogFileOk(saveDialog))
            {
                // Cancelling keeps the dialog open so the user can choose another name.
                e.Cancel = true;
            }
        }

        private bool SaveDialogFileOk(SaveFileDialog saveDialog)
        {
            var saveFilePath = saveDialog.FileName;
            var result = ValidateFilePathWithExt(ref saveFilePath, saveDialog.DefaultExt);
            // Writes the name back so the dialog returns it with the added extension or the casing
            // found on disk.
            saveDialog.FileName = saveFilePath;
            return result;
        }

        internal bool ValidateFilePathWithExt(ref string fileName, string ext)
        {
            // For example, an ext of "bak" becomes ".bak". Then "report" becomes "report.bak",
            // while "report.BAK" is kept because the comparison ignores case.
            if (!ext.StartsWith("."))
            {
                ext = string.Format(CultureInfo.InvariantCulture, ".{0}", ext);
            }

            var isValid = string.Compare(Path.GetExtension(fileName), ext, StringComparison.OrdinalIgnoreCase) == 0;

            if (!isValid)
            {
                fileName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", fileName, ext);
            }
            return ValidateFilePath(ref fileName);
        }

        private bool ValidateFilePath(ref string fileName)
        {
            bool validFilePath = true;
            if (File.Exists(fileName))
            {
                var properFilename = fileName;
                var directoryName = Path.GetDirectoryName(fileName);
                var txtFn = Path.GetFileName(fileName);
                if (directoryName != null)
                {
                    // Passing the file name as the search pattern returns the name as spelled on
                    // disk, so the prompt and the returned path use the existing file's casing.
                    var candidateFilesInc = Directory.GetFiles(directoryName, txtFn);
                    properFilename = candidateFilesInc[0];
                }
                var msg = string.Format(Properties.Resources.ConfirmSaveAsMessageBody, Path.GetFileName(properFilename), Environment.NewLine);
                var response = MessageBox.Show(msg, Properties.Resources.ConfirmSaveAsMessageTitle, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (response == DialogResult.Yes)
                {
                    fileName = properFilename;
                }
                else
                {
                    // If the user declines, the existing file is left alone and the path is
                    // reported invalid.
                    validFilePath = false;
                }
            }
            return validFilePath;
        }
    }
}
