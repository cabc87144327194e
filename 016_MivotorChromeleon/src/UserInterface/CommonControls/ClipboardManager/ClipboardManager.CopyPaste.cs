using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// Copy, cut, paste and delete of data items through the clipboard: the manager remembers the items
    /// (by their URIs) of the data object it last put on the clipboard, and a paste into a parent copies
    /// them there (or moves them, after a cut) in one transaction of the item cache. Written from the
    /// callers in 015 (DataOperator, ConsoleDragDropHelper).
    /// </summary>
    public static partial class ClipboardManager
    {
        private static readonly object s_Sync = new object();
        private static IDataObject s_ClipboardData;
        private static List<Uri> s_ClipboardUris = new List<Uri>();
        private static bool s_IsCut;

        /// <summary>
        /// Remembers the items of a data object that is put on the clipboard for a copy.
        /// </summary>
        public static void CopyToClipboard(IEnumerable<Uri> dataUris, DataObject dataObject)
        {
            Remember(dataUris, dataObject, false);
        }

        /// <summary>
        /// Puts the item on the clipboard to be moved by the next paste.
        /// </summary>
        public static void CutToClipboard(IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");

            var uris = new[] { dataItem.Url };
            var dataObject = new DataObject();
            DragDropHelper.SetUriData(dataObject, uris);
            Remember(uris, dataObject, true);
            Clipboard.SetDataObject(dataObject);
        }

        private static void Remember(IEnumerable<Uri> dataUris, IDataObject dataObject, bool isCut)
        {
            if (dataUris == null)
                throw new ArgumentNullException("dataUris");

            lock (s_Sync)
            {
                s_ClipboardData = dataObject;
                s_ClipboardUris = dataUris.ToList();
                s_IsCut = isCut;
            }
        }

        /// <summary>
        /// The items on the clipboard: those of the data object the manager put there (while the clipboard
        /// still holds it), else the URI list of data another view put there (to be copied).
        /// </summary>
        private static bool TryGetClipboardItems(out List<Uri> uris, out bool isCut)
        {
            IDataObject data = Clipboard.GetDataObject();
            lock (s_Sync)
            {
                if (s_ClipboardData != null && HoldsSameData(data, s_ClipboardData))
                {
                    uris = s_ClipboardUris.ToList();
                    isCut = s_IsCut;
                    return uris.Count > 0;
                }
            }

            IEnumerable<Uri> listed = DragDropHelper.GetUriData(data);
            uris = listed != null ? listed.ToList() : new List<Uri>();
            isCut = false;
            return uris.Count > 0;
        }

        /// <summary>
        /// Whether the clipboard's data is the data object the manager put there: the object itself, or (where
        /// the clipboard hands out a copy) one that holds each of its formats with an equal value.
        /// </summary>
        private static bool HoldsSameData(IDataObject clipboardData, IDataObject data)
        {
            if (ReferenceEquals(clipboardData, data))
                return true;
            if (clipboardData == null)
                return false;

            string[] formats = data.GetFormats(false);
            if (formats.Length == 0)
                return false;

            foreach (string format in formats)
            {
                if (!clipboardData.GetDataPresent(format, false))
                    return false;
                object held = clipboardData.GetData(format, false);
                object own = data.GetData(format, false);
                var heldList = held as System.Collections.IEnumerable;
                var ownList = own as System.Collections.IEnumerable;
                bool same = heldList != null && ownList != null && !(held is string)
                    ? heldList.Cast<object>().SequenceEqual(ownList.Cast<object>())
                    : Equals(held, own);
                if (!same)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the clipboard holds items that can be pasted into the parent: the parent is writable and
        /// none of the items is the parent itself or one of its ancestors.
        /// </summary>
        public static bool CanPasteFromClipboard(IParentItem parent)
        {
            if (parent == null || IsDataItemReadOnly(parent))
                return false;

            List<Uri> uris;
            bool isCut;
            return TryGetClipboardItems(out uris, out isCut)
                && !uris.Any(uri => parent.Url.AbsoluteUri.StartsWith(uri.AbsoluteUri.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Pastes the clipboard's items into the parent: copies them there, or moves them after a cut (a cut
        /// is pasted once). All items are saved in one transaction; a failure rolls all back and is reported.
        /// </summary>
        /// <param name="parent">The parent that receives the items.</param>
        /// <param name="owner">The window errors are shown over.</param>
        /// <param name="progressCallback">Told of each item done (may be null).</param>
        /// <param name="completeCallback">Told of the result, the parent and the URIs of the pasted items (may be null).</param>
        public static void PasteFromClipboard(IParentItem parent, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            List<Uri> uris;
            bool isCut;
            if (!CanPasteFromClipboard(parent) || !TryGetClipboardItems(out uris, out isCut))
            {
                Complete(completeCallback, ClipboardOperationResult.Failure, parent.Url, Enumerable.Empty<Uri>());
                return;
            }

            var affected = new List<Uri>();
            var done = new List<KeyValuePair<ProgressCallbackType, Uri>>();
            Uri current = null;
            try
            {
                using (var scope = new CacheTransactionScope())
                {
                    foreach (Uri uri in uris)
                    {
                        current = uri;
                        IDataItem item = ItemCache.GetItem(uri);
                        if (isCut)
                        {
                            item.Parent = parent;
                            affected.Add(item.Url);
                            done.Add(new KeyValuePair<ProgressCallbackType, Uri>(ProgressCallbackType.ItemMoved, uri));
                        }
                        else
                        {
                            IDataItem copy = item.CopyTo(parent);
                            affected.Add(copy.Url);
                            done.Add(new KeyValuePair<ProgressCallbackType, Uri>(ProgressCallbackType.ItemCopied, copy.Url));
                        }
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                if (progressCallback != null && current != null)
                    progressCallback(ProgressCallbackType.PasteFailure, current);
                ChromeleonExceptionHandler.ReportError(ex, owner);
                Complete(completeCallback, ClipboardOperationResult.Failure, parent.Url, Enumerable.Empty<Uri>());
                return;
            }

            if (isCut)
            {
                lock (s_Sync)
                {
                    s_ClipboardData = null;
                    s_ClipboardUris.Clear();
                    s_IsCut = false;
                }
            }

            if (progressCallback != null)
            {
                foreach (var step in done)
                    progressCallback(step.Key, step.Value);
            }

            Complete(completeCallback, ClipboardOperationResult.Success, parent.Url, affected);
        }

        /// <summary>
        /// Copies (or, with move, moves) the item at the source URL to the target URL (its parent and name) in
        /// one transaction, under the wait cursor; a failure rolls back and is reported over the owner.
        /// </summary>
        /// <returns>Success for a copy, MoveInX for a move to another data vault, Failure when it failed.</returns>
        public static ClipboardOperationResult CopyWithProgress(IWin32Window owner, Uri sourceUri, Uri targetUri, bool move)
        {
            if (sourceUri == null)
                throw new ArgumentNullException("sourceUri");
            if (targetUri == null)
                throw new ArgumentNullException("targetUri");

            Cursor previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (var scope = new CacheTransactionScope())
                {
                    IDataItem item = ItemCache.GetItem(sourceUri);
                    var parent = (IParentItem)ItemCache.GetItem(targetUri.ParentUri());
                    if (move)
                    {
                        item.Parent = parent;
                        item.Name = targetUri.ItemName();
                    }
                    else
                    {
                        item.CopyTo(parent, targetUri.ItemName());
                    }
                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, owner);
                return ClipboardOperationResult.Failure;
            }
            finally
            {
                Cursor.Current = previous;
            }

            return move && !UriHelper.IsUriMatch(sourceUri.GetDataVaultUrl(), targetUri.GetDataVaultUrl())
                ? ClipboardOperationResult.MoveInX
                : ClipboardOperationResult.Success;
        }

        /// <summary>
        /// Deletes the items in one transaction, after the user confirms (when asked to).
        /// </summary>
        /// <param name="dataItems">The items to delete.</param>
        /// <param name="ownerForm">The form the question and errors are shown over.</param>
        /// <param name="showConfirmDialog">Whether the user is asked first.</param>
        /// <param name="progressCallback">Told of each deleted item (may be null).</param>
        /// <param name="completeCallback">Told of the result, the items' common parent and the deleted URIs (may be null).</param>
        public static void DeleteWithProgress(IEnumerable<IDataItem> dataItems, Form ownerForm, bool showConfirmDialog,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (dataItems == null)
                throw new ArgumentNullException("dataItems");

            List<IDataItem> items = dataItems.ToList();
            Uri parentUri = items.Count > 0 && items[0].Parent != null ? items[0].Parent.Url : null;
            if (items.Count == 0)
            {
                Complete(completeCallback, ClipboardOperationResult.Success, parentUri, Enumerable.Empty<Uri>());
                return;
            }

            if (showConfirmDialog)
            {
                string names = string.Join(Environment.NewLine, items.Select(item => item.Name));
                if (MessageBox.Show(ownerForm, names, Application.ProductName, MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                {
                    Complete(completeCallback, ClipboardOperationResult.Cancelled, parentUri, Enumerable.Empty<Uri>());
                    return;
                }
            }

            var deleted = new List<Uri>();
            try
            {
                using (var scope = new CacheTransactionScope())
                {
                    foreach (IDataItem item in items)
                    {
                        deleted.Add(item.Url);
                        item.Delete();
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ownerForm);
                Complete(completeCallback, ClipboardOperationResult.Failure, parentUri, Enumerable.Empty<Uri>());
                return;
            }

            if (progressCallback != null)
            {
                foreach (Uri uri in deleted)
                    progressCallback(ProgressCallbackType.ItemDeleted, uri);
            }

            Complete(completeCallback, ClipboardOperationResult.Success, parentUri, deleted);
        }

        private static void Complete(Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback,
            ClipboardOperationResult result, Uri parentUri, IEnumerable<Uri> affectedUris)
        {
            if (completeCallback != null)
                completeCallback(result, parentUri, affectedUris);
        }
    }
}
