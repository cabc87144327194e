/*
 * Copies attached files out of a sequence or other parent item to disk, and attaches files from
 * disk to one. SaveAssociatedFiles uses a save-file dialog for a single item or a folder browser
 * for several. Both routes end in SaveFile, which writes either a .url shortcut or the item's
 * stored bytes. AddAssociatedFiles sends each path either straight into a sequence's
 * AssociatedFiles list, saving the sequence afterwards, or into a parent's Children inside a
 * per-file cache transaction with a privilege check. The last folder chosen for multi-file saves
 * is kept in a static field shared by every call in the process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Handles all logic related to adding and saving associated files
    /// </summary>
    public sealed class AssociatedFileManager
    {
        #region Constructors

        /// <summary>
        /// All members are static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private AssociatedFileManager() { }

        #endregion

        #region Static Methods

        /// <summary>
        /// Two or more items go through a folder browser, exactly one goes through a save-file
        /// dialog, and an empty list does nothing.
        /// </summary>
        public static void SaveAssociatedFiles(IList<IAssociatedFile> associatedFiles)
        {
            if (associatedFiles.Count > 1)
            {
                SaveMultipleFiles(associatedFiles);
            }
            else if (associatedFiles.Count == 1)
            {
                SaveSingleFile(associatedFiles.First());
            }
        }

        public static void AddAssociatedFiles(IParentItem parentItem, string[] filePaths, bool shortcut, Control progressHost)
        {
            var sequence = parentItem as ISequence;
            // The modified flag is read before any file is added, so it reflects only changes that
            // were already pending.
            var sequenceWasModified = sequence != null && DataTransactionContext.IsTransactionContextModified(sequence);

            // For a non-sequence parent each path is handled on its own, so a refused
            // authorization or a failure for one path does not stop the remaining paths.
            foreach (var filePath in filePaths)
            {
                if (sequence != null)
                {
                    AddAssociateFileToSequence(sequence, filePath, shortcut);
                }
                else
                {
                    AddAssociatedFileToParent(parentItem, filePath, shortcut);
                }
            }

            // The sequence is saved automatically only if it had no unsaved changes before this
            // call, so earlier pending edits are not saved together with the new files; otherwise
            // the additions stay pending with them.
            if (sequence != null && !sequenceWasModified)
            {
                DataTransactionContext.DoSaveAll(sequence, progressHost);
            }
        }

        #endregion

        #region Save Files

        private static void SaveSingleFile(IAssociatedFile associatedFile)
        {
            if (associatedFile != null)
            {
                using (var dialog = new SaveFileDialog())
                {
                    // For a shortcut the suggested name gets the .url extension, so a shortcut
                    // named Manual is offered as Manual.url.
                    dialog.FileName = associatedFile.Shortcut
                        ? associatedFile.Name + s_ShortcutFileExtension
                        : associatedFile.Name;

                    dialog.SupportMultiDottedExtensions = true;
                    dialog.OverwritePrompt = true;
                    dialog.ValidateNames = true;

                    if (associatedFile.Shortcut)
                    {
                        dialog.Filter = Resources.ShortcutFileFilter;
                        dialog.AddExtension = true;
                    }
                    else
                    {
                        dialog.Filter = Resources.AddAttachmentsFilter;
                    }

                    dialog.FilterIndex = 0;

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // Write errors are reported here and not rethrown, so a failed save does
                        // not reach the caller.
                        try
                        {
                            SaveFile(associatedFile, dialog.FileName);
                        }
                        catch (Exception ex)
                        {
                            ChromeleonExceptionHandler.ReportError(ex);
                        }
                    }
                }
            }
        }

        private static void SaveMultipleFiles(IList<IAssociatedFile> associatedFiles)
        {
            var directory = string.Empty;

            using (var browser = new FolderBrowserDialog())
            {
                // The browser starts at the last folder confirmed in this process, or at the
                // user's Personal folder on first use.
                if (m_LastAssociatedFileSaveLocation != null)
                {
                    browser.SelectedPath = m_LastAssociatedFileSaveLocation;
                }

                if (browser.ShowDialog() == DialogResult.OK)
                {
                    m_LastAssociatedFileSaveLocation = browser.SelectedPath;
                    directory = browser.SelectedPath;
                }
                else
                {
                    return;
                }
            }

            // These two values carry the overwrite answer from one loop iteration to the next.
            var promptResult = PromptDialogResult.Yes;
            var dontAskAgain = false;

            foreach (var associatedFile in associatedFiles)
            {
                if (associatedFile != null)
                {
                    var filePath = associatedFile.Shortcut
                        ? Path.Combine(directory, associatedFile.Name + s_ShortcutFileExtension)
                        : Path.Combine(directory, associatedFile.Name);

                    if (File.Exists(filePath)) // need to confirm
                    {
                        // A stored YesToAll or NoToAll answer is reused without asking. After a
                        // plain Yes or No, the dialog is shown again for the next file that
                        // already exists.
                        if (dontAskAgain && promptResult == PromptDialogResult.YesToAll ||
                            promptResult == PromptDialogResult.NoToAll)
                        {
                            // reuse the previous answer
                        }
                        else // need to show dialog
                        {
                            using (var dialog = new PromptDialog())
                            {
                                dialog.Prompt = string.Format(CultureInfo.CurrentCulture,
                                    Resources.SaveAssociatedFileOverwriteText, filePath);
                                dialog.Text = Resources.OverwriteTitle;
                                dialog.YesButtonText = Resources.OverwriteButtonText;
                                dialog.NoButtonText = Resources.SkipButtonText;

                                dialog.ShowDialog();
                                promptResult = dialog.PromptResult;
                                dontAskAgain = true;
                            }
                        }

                        // Cancel abandons the remaining files; files already written stay on disk.
                        if (promptResult == PromptDialogResult.Cancel)
                        {
                            return;
                        }

                        // Skip this one
                        if (promptResult == PromptDialogResult.No ||
                            promptResult == PromptDialogResult.NoToAll)
                        {
                            continue;
                        }
                    }

                    try
                    {
                        // The plain name is passed even for a shortcut, because SaveFile appends
                        // .url itself when the extension differs.
                        SaveFile(associatedFile, Path.Combine(directory, associatedFile.Name));
                    }
                    catch (System.UnauthorizedAccessException ex)
                    {
                        s_Logger.Error(ex);
                        // A read-only target only skips that file after a warning. Any other
                        // access denial is treated as a folder problem and stops the whole batch.
                        if (File.Exists(filePath) &&
                            ((File.GetAttributes(filePath) & FileAttributes.ReadOnly) != 0))
                        {
                            MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                                Resources.ReadOnlyFileWarningText,
                                filePath),
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                        }
                        else
                        {
                            MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                                Resources.DirectoryAccessDeniedText,
                                directory),
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is reported and logged, and the loop goes on with the
                        // next file.
                        ChromeleonExceptionHandler.ReportError(ex);
                        s_Logger.Error(ex);
                    }
                }
            }
        }

        private static void SaveFile(IAssociatedFile associatedFile, string fileFullName)
        {
            // A shortcut target of C:\Out\Manual becomes C:\Out\Manual.url, while
            // C:\Out\Manual.url is left as it is.
            if (associatedFile.Shortcut)
            {
                if (Path.GetExtension(fileFullName) != s_ShortcutFileExtension)
                {
                    fileFullName += s_ShortcutFileExtension;
                }

                FileHelper.CreateShortcutFile(fileFullName, associatedFile.ShortcutPath);
            }
            else
            {
                // File.Create truncates an existing file, so an overwrite the user confirmed
                // replaces its whole content with the bytes from GetData.
                using (var fs = File.Create(fileFullName))
                {
                    var blob = associatedFile.GetData();
                    fs.Write(blob, 0, blob.Length);
                    fs.Close();
                }
            }
        }
        #endregion

        #region Add Files

        private static IDataItem AddAssociateFileToSequence(ISequence sequence, string path, bool shortcut)
        {
            var associatedFile = new AssociatedFile(new FileInfo(path), shortcut);
            // Names are compared ignoring case under the current culture. On a clash,
            // CreateDuplicateName supplies a new name before the file is added.
            if (sequence.AssociatedFiles.Cast<IAssociatedFile>().Any(item => string.Equals(item.Name, associatedFile.Name, StringComparison.CurrentCultureIgnoreCase)))
            {
                associatedFile.Name = ContainedObjectsHelper.CreateDuplicateName(associatedFile, sequence);
            }

            // Add it
            sequence.AssociatedFiles.Add(associatedFile);

            return associatedFile;
        }

        private static IDataItem AddAssociatedFileToParent(IParentItem parentItem, string path, bool shortcut)
        {
            AssociatedFile file = null;
            try
            {
                // Complete is reached only when the user is authorized and the add went through,
                // so the authorization, the add and the comment form one cache transaction.
                using (var transaction = new CacheTransactionScope())
                {
                    // Checks the attachment-add privilege on the parent; the result may also carry
                    // a comment entered by the user.
                    var result = ContainedObjectsHelper.AuthorizeAndCommentByActionId(parentItem,
                                                               new[] { PrivilegedActions.Attachment.Add });
                    if (!result.IsAuthorized)
                    {
                        return null;
                    }
                    file = new AssociatedFile(new FileInfo(path), shortcut);
                    if (parentItem.Children.OfType<IAssociatedFile>().Any(item => string.Equals(item.Name, file.Name, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        file.Name = ContainedObjectsHelper.CreateDuplicateName(file, parentItem);
                    }
                        
                    parentItem.Children.Add(file);

                    if (!string.IsNullOrEmpty(result.Comment))
                    {
                        // The comment is attached to the ambient Transaction.Current in effect
                        // inside the scope.
                        TransactionHelper.SetTransactionComment(Transaction.Current, result.Comment);
                    }

                    transaction.Complete();
                }

                
            }
            catch (Exception ex)
            {
                // The failure is reported and not rethrown, so AddAssociatedFiles goes on with its
                // next path.
                ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException());
            }

            // This is null when authorization is refused or the AssociatedFile could not be
            // created.
            return file;
        }

        #endregion

        #region Fields
        /// <summary>
        /// Static and mutable: it is updated each time a folder is confirmed in SaveMultipleFiles
        /// and is shared by every later call.
        /// </summary>
        private static string m_LastAssociatedFileSaveLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private static readonly string s_ShortcutFileExtension = ".url";
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(AssociatedFileManager));
        #endregion
    }
}
