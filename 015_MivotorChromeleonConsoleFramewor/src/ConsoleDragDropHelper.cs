/*
 * Builds virtual-file data objects for a set of data item URIs and hands them to the system
 * clipboard or to a drag-and-drop operation. When every URI is an associated file, each file
 * becomes its own virtual file whose content is either a shortcut or the file's bytes. Otherwise
 * all items become one backup archive whose content is supplied by a delegate that calls
 * BackupDataItems rather than being built up front. BackupDataItems checks that the items' vault
 * is not a file-system source and that the user may export every item, showing a message box and
 * returning false when not. Clipboard copies leave out the URI data; drags include it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Mivotor.BackupRestore.UI;
using Mivotor.Chromeleon.ConsoleFramework.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// This helper class is used by the Console Sample Tree to perform drag-and-drop and clipboard operations correctly.
    /// </summary>
    public class ConsoleDragDropHelper
    {
        /// <summary>
        /// Appended to the name of an associated file that is a shortcut, so the virtual file is
        /// named like a link file.
        /// </summary>
        private static readonly string s_ShortcutFileExtension = ".url";

        /// <summary>
        /// Returns false without backing anything up when the list is empty, when the first URI has
        /// no vault or an unknown or file-system vault, or when the privilege check fails; any
        /// exception during these checks also counts as failure. Only the first URI's vault is
        /// examined, which is why callers require all items to share one vault.
        /// </summary>
        private static bool BackupDataItems(IEnumerable<Uri> dataUris,
            Stream stream, string filename)
        {
            bool willFail = false;

            ItemCache itemCache = null;
            try
            {
                willFail = !dataUris.Any();

                if (!willFail)
                {
                    // A temporary cache is installed only when none is current, so the finally
                    // block disposes only a cache this method created and leaves an existing one
                    // in place.
                    if (ItemCache.Current == null)
                    {
                        itemCache = new ItemCache();
                        ItemCache.Current = itemCache;
                    }

                    // The first item's vault stands for the whole selection.
                    Uri dataVaultUrl = dataUris.First().GetDataVaultUrl();
                    IDataSource dataSource;
                    willFail = (null == dataVaultUrl ||
                        !ItemCache.TryGetItem(dataVaultUrl, out dataSource) ||
                        null == dataSource ||
                        dataSource.Type == DataSourceType.FileSystem);

                    if (!willFail)
                    {
                        // The privilege check runs only when the vault check passed; the message
                        // box below reports only vault failures, and an empty list skips both
                        // silently.
                        willFail = !CheckSendToPrivilege(dataUris);
                    }
                    else
                    {
                        MessageBox.Show(
                            Resources.CM6DataBackupError,
                            System.Windows.Forms.Application.ProductName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                }
            }
            catch
            {
                // any errors -> can't proceed
                willFail = true;
            }
            finally
            {
                if (null != itemCache)
                {
                    // release the cache
                    ItemCache.Current = null;
                    // and dispose it
                    itemCache.Dispose();
                }
            }

            // The backup itself runs after any temporary cache has been released and outside the
            // try block, so exceptions thrown by Backup are not turned into false here.
            if (willFail)
            {
                return false;
            }

            return DragDropHandler.Backup(dataUris, stream, filename);
        }

        private static VirtualFileDataObject CreateUriDataObject(
            IEnumerable<Uri> dataUris,
            Func<IEnumerable<Uri>, Stream, string, bool> backupDataItems,
            bool setUriData)
        {
            // Only the first two item names are used, joined with " +" as the delimiter, so a
            // third or later item never appears in the archive name.
            string filename = (dataUris.Take(2).Select(uri => uri.ItemName())).ToDelimitedString(" +");

            // The extension follows the first item's type only: a procedure gives ".ewfx", any
            // other type ".cmbx", even in a mixed selection.
            string extension = ItemCache.GetItemTypeFromUri(dataUris.First()).ItemTypeId ==
                ItemTypeId.Procedure ? ".ewfx" : ".cmbx";

            VirtualFileDataObject uriDataObject = new VirtualFileDataObject();
            uriDataObject.IsAsynchronous = false;

            // The delegate captures the URIs and the final file name, so the backup is written
            // from this state whenever the stream contents are requested.
            var fileDescriptor = new VirtualFileDataObject.FileDescriptor
            {
                Name = filename + extension,
                StreamContents = stream => backupDataItems(dataUris, stream,
                    filename + extension)
            };

            uriDataObject.SetData(new[] { fileDescriptor });

            // Adds the raw URIs alongside the virtual file; dragging passes true and clipboard
            // copying passes false.
            if (setUriData)
            {
                DragDropHelper.SetUriData(uriDataObject, dataUris);
            }

            return uriDataObject;
        }

        /// <summary>
        /// Returns true only when content was written; a null file returns false. Only
        /// ArgumentNullException is caught and reported, so other failures from reading the file or
        /// writing the stream propagate to the caller.
        /// </summary>
        private static bool WriteAssociatedFileToStream(IAssociatedFile file, Stream stream)
        {
            try
            {
                if (null != file)
                {
                    // Set contents to shortcut string or binary contents of associated file.
                    if (file.Shortcut)
                    {
                        FileHelper.CreateShortcutFileStream(file.ShortcutPath, stream);
                    }
                    else
                    {
                        byte[] binaryContents = file.GetData();
                        stream.Write(binaryContents, 0, binaryContents.Length);
                    }

                    return true;
                }
            }
            catch (ArgumentNullException e)
            {
                // Associated file could be null.
                ChromeleonExceptionHandler.ReportError(e);
            }

            return false;
        }

        /// <summary>
        /// URIs not found in the cache, or whose item is not an IAssociatedFile, are skipped
        /// without notice, so the descriptor list can be shorter than the URI list or empty, while
        /// the URI data still covers every URI.
        /// </summary>
        private static VirtualFileDataObject CreateUriDataObjectForAssociatedFiles(
            IEnumerable<Uri> dataUris, bool setUriData)
        {
            VirtualFileDataObject uriDataObject = new VirtualFileDataObject();
            uriDataObject.IsAsynchronous = false;

            var fileDescriptors = new List<VirtualFileDataObject.FileDescriptor>();

            foreach (Uri uri in dataUris)
            {
                IDataItem dataItem;
                if (ItemCache.TryGetItem(uri, out dataItem))
                {
                    IAssociatedFile file = dataItem as IAssociatedFile;

                    if (null != file)
                    {
                        // Use ".url" extension for shortcut file name.
                        string filename = file.Shortcut ? file.Name + s_ShortcutFileExtension : file.Name;

                        // Create VirtFileDescriptor.
                        var fileDescriptor = new VirtualFileDataObject.FileDescriptor
                        {
                            Name = filename,
                            StreamContents = (stream) => WriteAssociatedFileToStream(file, stream)
                        };

                        fileDescriptors.Add(fileDescriptor);
                    }
                }
            }

            uriDataObject.SetData(fileDescriptors);

            if (setUriData)
            {
                DragDropHelper.SetUriData(uriDataObject, dataUris);
            }

            return uriDataObject;
        }

        /// <summary>
        /// Stops at the first item that fails and returns false. An item missing from the cache
        /// fails silently; an item with unsaved modifications fails with a warning. Otherwise the
        /// privilege required depends on the item type, and a missing privilege surfaces as the
        /// MissingPrivilegeException caught below, whose message is shown.
        /// </summary>
        private static bool CheckSendToPrivilege(IEnumerable<Uri> dataUris)
        {
            bool privilegeCheckOk = true;
            IDataItem dataItem;
            foreach (Uri dataUri in dataUris)
            {
                if (ItemCache.TryGetItem(dataUri, out dataItem))
                {
                    try
                    {
                        if (DataTransactionContext.ContainsModifications(dataItem))
                        {
                            MessageBox.Show(Resources.SendToWarningText,
                                    System.Windows.Forms.Application.ProductName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Hand,
                                    MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly);
                            privilegeCheckOk = false;
                        }
                        else
                        {
                            // IProcedure is tested before IElectronicReport, so an item
                            // implementing both needs the workflow privilege; every other type
                            // falls back to the general data export privilege.
                            if (dataItem is IProcedure)
                            {
                                AccessCheck.CheckPrivilege(dataItem, "SendEWorkflowToFile");
                            }
                            else if (dataItem is IElectronicReport)
                            {
                                AccessCheck.CheckPrivilege(dataItem, "ExportElectronicReport");
                            }
                            else
                            {
                                AccessCheck.CheckPrivilege(dataItem, "ExportChromeleonData");
                            }
                        }
                    }
                    catch (MissingPrivilegeException e)
                    {
                        MessageBox.Show(
                           e.Message,
                           System.Windows.Forms.Application.ProductName,
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Hand,
                           MessageBoxDefaultButton.Button1,
                           MessageBoxOptions.DefaultDesktopOnly);
                        privilegeCheckOk = false;
                    }
                }
                else
                {
                    // The item could not be resolved from the cache, so the selection is rejected
                    // without a message.
                    privilegeCheckOk = false;
                }

                if (false == privilegeCheckOk)
                {
                    break;
                }
            }

            return privilegeCheckOk;
        }

        /// <summary>
        /// Copies data items with the specified ids to the clipboard.
        /// </summary>
        /// <param name="dataUris">Data item uris of items to denote.</param>
        public static void CopyDataUris(IEnumerable<Uri> dataUris)
        {
            // A null list is ignored and the clipboard keeps its current contents.
            if (dataUris != null)
            {
                VirtualFileDataObject virtDataObj;
                // All returns true for an empty list, so an empty selection takes the
                // associated-file path and never reaches the First() calls in CreateUriDataObject.
                if (dataUris.All(item => ItemCache.GetItemTypeFromUri(item).ItemTypeId == ItemTypeId.AssociatedFile))
                {
                    virtDataObj = CreateUriDataObjectForAssociatedFiles(dataUris, false);
                }
                else
                {
                    virtDataObj = CreateUriDataObject(dataUris, BackupDataItems, false);
                }

                // The URIs are recorded with the clipboard manager before the data object itself
                // is put on the system clipboard.
                ClipboardManager.CopyToClipboard(dataUris, virtDataObj);

                Clipboard.SetDataObject(virtDataObj);
            }
        }

        /// <summary>
        /// Surrounds the Windows API call for drag&amp;drop. All items of the DataUris enumeration must be
        /// located in the same data vault.
        /// </summary>
        /// <param name="dataUris">The uris of the data items to drag.</param>
        /// <param name="allowedEffects">The drop operations that are allowed.</param>
        public static void InitiateDragDrop(IEnumerable<Uri> dataUris,
            System.Windows.Forms.DragDropEffects allowedEffects)
        {
            // Starts the drag with no drag image.
            InitiateDragDrop(dataUris, allowedEffects, null);
        }

        /// <summary>
        /// Surrounds the Windows API call for drag&amp;drop. All items of the DataUris enumeration must be
        /// located in the same data vault.
        /// </summary>
        /// <param name="dataUris">The uris of the data items to drag.</param>
        /// <param name="allowedEffects">The drop operations that are allowed.</param>
        /// <param name="dragImage">The image to show on mouse cursor while drag&amp;drop.</param>
        public static void InitiateDragDrop(IEnumerable<Uri> dataUris,
            System.Windows.Forms.DragDropEffects allowedEffects, Bitmap dragImage)
        {
            VirtualFileDataObject virtDataObj;
            // Uses the same selection rule as CopyDataUris, but passes true so drop targets can
            // also read the raw URIs.
            if (dataUris.All(item => ItemCache.GetItemTypeFromUri(item).ItemTypeId == ItemTypeId.AssociatedFile))
            {
                virtDataObj = CreateUriDataObjectForAssociatedFiles(dataUris, true);
            }
            else
            {
                virtDataObj = CreateUriDataObject(dataUris, BackupDataItems, true);
            }

            // Start drag-and-drop.
            DragDropHelper.InitiateDragDrop(virtDataObj, allowedEffects, dragImage);
        }
    }
}
