// Written from the callers in 015, 023 and 038 (the console's and the data navigator's copy, cut, paste,
// drop, delete and recycle of data items).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>What is done with the data items of the clipboard or of a drop.</summary>
    public enum ClipboardOperation
    {
        Copy,
        Cut,
        CopyToFolder,
        MoveToFolder,
        /// <summary>A drop with no operation chosen: a move within the data vault, a copy into another.</summary>
        DropToFolder,
        CopyInsteadOfMove,
    }

    public enum ClipboardOperationResult
    {
        Success,
        Failed,
        Cancelled,
    }

    /// <summary>What happened to one item during an operation.</summary>
    public enum ProgressCallbackType
    {
        ItemCopied,
        ItemMoved,
        ItemDeleted,
        PasteFailure,
        PasteCancel,
    }

    /// <summary>The URIs of data items on the clipboard and what pasting them does.</summary>
    public class ClipboardData
    {
        public ClipboardData(ClipboardOperation operation, IEnumerable<Uri> uris)
        {
            if (uris == null)
                throw new ArgumentNullException("uris");

            Operation = operation;
            Uris = uris.ToList();
        }

        public ClipboardOperation Operation { get; private set; }

        public IList<Uri> Uris { get; private set; }
    }

    public static partial class ClipboardManager
    {
        private static ClipboardData s_ClipboardData;

        /// <summary>Puts the items on the clipboard to be copied (the data object goes to the system clipboard).</summary>
        public static void CopyToClipboard(IEnumerable<Uri> dataUris, DataObject dataObject)
        {
            s_ClipboardData = new ClipboardData(ClipboardOperation.Copy, dataUris);
        }

        /// <summary>Puts the item on the clipboard to be moved on paste.</summary>
        public static void CutToClipboard(IDataItem dataItem)
        {
            if (dataItem == null)
                throw new ArgumentNullException("dataItem");

            s_ClipboardData = new ClipboardData(ClipboardOperation.Cut, new[] { dataItem.Url });
            var dataObject = new DataObject();
            DragDropHelper.SetUriData(dataObject, s_ClipboardData.Uris);
            Clipboard.SetDataObject(dataObject);
        }

        /// <summary>Whether the parent takes the items on the clipboard (all still there, each of a type it holds, none the parent itself or above it).</summary>
        public static bool CanPasteFromClipboard(IParentItem parentItem)
        {
            var data = s_ClipboardData;
            if (parentItem == null || data == null || data.Uris.Count == 0)
                return false;

            foreach (var uri in data.Uris)
            {
                IDataItem item;
                if (!ItemCache.TryGetItem(uri, out item) || !CanHold(parentItem, item))
                    return false;

                if (data.Operation == ClipboardOperation.Cut && !CanMoveDataItem(item, parentItem))
                    return false;
            }
            return true;
        }

        /// <summary>Pastes the items on the clipboard into the parent: copies them, or moves them when they were cut (a cut is pasted once).</summary>
        public static void PasteFromClipboard(IParentItem parentItem, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            var data = s_ClipboardData;
            if (data == null)
            {
                completeCallback?.Invoke(ClipboardOperationResult.Cancelled, parentItem == null ? null : parentItem.Url, Enumerable.Empty<Uri>());
                return;
            }
            if (data.Operation == ClipboardOperation.Cut)
                s_ClipboardData = null;

            PasteFromClipboard(parentItem, data, owner, progressCallback, completeCallback);
        }

        /// <summary>Pastes the given items into the parent: moves them when they were cut, else copies them.</summary>
        public static void PasteFromClipboard(IParentItem parentItem, ClipboardData clipboardData, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");
            if (clipboardData == null)
                throw new ArgumentNullException("clipboardData");

            var operation = clipboardData.Operation == ClipboardOperation.Cut ? ClipboardOperation.MoveToFolder : ClipboardOperation.CopyToFolder;
            DropWithProgress(parentItem, clipboardData.Uris, owner, operation, progressCallback, completeCallback);
        }

        /// <summary>
        /// Copies or moves the items into the parent, in one transaction. A drop with no operation chosen moves
        /// items of the parent's data vault and copies the others. The complete callback gets the parent and the
        /// items made or moved there.
        /// </summary>
        public static void DropWithProgress(IParentItem parentItem, IEnumerable<Uri> dataUris, IWin32Window owner,
            ClipboardOperation operation,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (parentItem == null)
                throw new ArgumentNullException("parentItem");
            if (dataUris == null)
                throw new ArgumentNullException("dataUris");

            var affected = new List<Uri>();
            var result = Run(owner, () =>
            {
                foreach (var uri in dataUris.ToList())
                {
                    var item = ItemCache.GetItem<IDataItem>(uri);
                    bool move = operation == ClipboardOperation.MoveToFolder || operation == ClipboardOperation.Cut
                        || operation == ClipboardOperation.DropToFolder && item.DataSource == parentItem.DataSource && CanMoveDataItem(item, parentItem);
                    if (move)
                    {
                        item.Parent = parentItem;
                        affected.Add(item.Url);
                        progressCallback?.Invoke(ProgressCallbackType.ItemMoved, uri);
                    }
                    else
                    {
                        var copy = item.CopyTo(parentItem);
                        affected.Add(copy.Url);
                        progressCallback?.Invoke(ProgressCallbackType.ItemCopied, copy.Url);
                    }
                }
            });
            if (result != ClipboardOperationResult.Success)
                progressCallback?.Invoke(ProgressCallbackType.PasteFailure, parentItem.Url);

            completeCallback?.Invoke(result, parentItem.Url, affected);
        }

        /// <summary>Deletes the items (and all below them) in one transaction, after the user agrees when asked.</summary>
        public static void DeleteWithProgress(IEnumerable<Uri> dataUris, IWin32Window owner, bool askUser,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            DeleteWithProgress(dataUris.Select(uri => ItemCache.GetItem<IDataItem>(uri)).ToList(), owner, askUser, progressCallback, completeCallback);
        }

        /// <summary>Deletes the items (and all below them) in one transaction, after the user agrees when asked.</summary>
        public static void DeleteWithProgress(IEnumerable<IDataItem> dataItems, IWin32Window owner, bool askUser,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            var items = dataItems.ToList();
            var parentUri = items.Count > 0 && items[0].Parent != null ? items[0].Parent.Url : null;
            if (askUser && !Confirm(owner, Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties.Resources.DeleteItemsPrompt, items))
            {
                completeCallback?.Invoke(ClipboardOperationResult.Cancelled, parentUri, Enumerable.Empty<Uri>());
                return;
            }

            var affected = new List<Uri>();
            var result = Run(owner, () =>
            {
                foreach (var item in items)
                {
                    var uri = item.Url;
                    item.Delete();
                    affected.Add(uri);
                    progressCallback?.Invoke(ProgressCallbackType.ItemDeleted, uri);
                }
            });
            completeCallback?.Invoke(result, parentUri, affected);
        }

        /// <summary>Moves the items into their data vault's recycle bin, in one transaction.</summary>
        public static void RecycleWithProgress(IEnumerable<Uri> dataUris, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            RecycleWithProgress(dataUris.Select(uri => ItemCache.GetItem<IDataItem>(uri)).ToList(), owner, progressCallback, completeCallback);
        }

        /// <summary>Moves the items into their data vault's recycle bin, in one transaction.</summary>
        public static void RecycleWithProgress(IEnumerable<IDataItem> dataItems, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            var items = dataItems.ToList();
            var parentUri = items.Count > 0 && items[0].Parent != null ? items[0].Parent.Url : null;
            var affected = new List<Uri>();
            var result = Run(owner, () =>
            {
                foreach (var item in items)
                {
                    var uri = item.Url;
                    RecycleBin.EnlistRecycleBinInTransaction(item);
                    RecycleBin.RecycleItem(item, RecycleBin.GetRecycleParentItem(item));
                    affected.Add(uri);
                    progressCallback?.Invoke(ProgressCallbackType.ItemMoved, uri);
                }
            });
            completeCallback?.Invoke(result, parentUri, affected);
        }

        /// <summary>Deletes the raw data (the signals of the injections) of the sequences, after the user agrees when asked.</summary>
        public static void DeleteRawDataWithProgress(IEnumerable<IDataItem> dataItems, IWin32Window owner, bool askUser,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            var sequences = dataItems.OfType<ISequence>().ToList();
            var parentUri = sequences.Count > 0 && sequences[0].Parent != null ? sequences[0].Parent.Url : null;
            if (askUser && !Confirm(owner, Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties.Resources.DeleteRawDataPrompt, sequences.Cast<IDataItem>().ToList()))
            {
                completeCallback?.Invoke(ClipboardOperationResult.Cancelled, parentUri, Enumerable.Empty<Uri>());
                return;
            }

            var result = Run(owner, () =>
            {
                foreach (var injection in sequences.SelectMany(sequence => sequence.Injections.Cast<IInjection>()))
                {
                    foreach (var signal in injection.Signals.Cast<ISignal>().ToList())
                    {
                        var uri = signal.Url;
                        signal.Delete();
                        progressCallback?.Invoke(ProgressCallbackType.ItemDeleted, uri);
                    }
                }
            });
            completeCallback?.Invoke(result, parentUri, sequences.Select(sequence => sequence.Url).ToList());
        }

        /// <summary>Whether the item can be moved into the parent: the parent holds its type, is in the same data vault and is neither the item nor below it.</summary>
        public static bool CanMoveDataItem(IDataItem dataItem, IParentItem parentItem)
        {
            return dataItem != null && parentItem != null
                && dataItem.DataSource == parentItem.DataSource
                && !ReferenceEquals(dataItem.Parent, parentItem)
                && CanHold(parentItem, dataItem);
        }

        /// <summary>Whether the item is the parent or lies below it.</summary>
        public static bool IsDescendantDataItem(IParentItem parentItem, IDataItem dataItem)
        {
            for (var item = dataItem; item != null; item = item.Parent)
            {
                if (ReferenceEquals(item, parentItem))
                    return true;
            }
            return false;
        }

        private static bool CanHold(IParentItem parentItem, IDataItem dataItem)
        {
            return !IsDescendantDataItem(dataItem as IParentItem, parentItem)
                && parentItem.ChildTypes.Any(type => type.IsInstanceOfType(dataItem));
        }

        private static bool Confirm(IWin32Window owner, string prompt, IList<IDataItem> items)
        {
            var names = string.Join(", ", items.Select(item => item.Name));
            return MessageBox.Show(owner, string.Format(prompt, names), Application.ProductName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>Runs the work in one cache transaction; an error is shown and rolls all of it back.</summary>
        private static ClipboardOperationResult Run(IWin32Window owner, Action work)
        {
            try
            {
                using (var scope = new CacheTransactionScope())
                {
                    work();
                    scope.Complete();
                }
                return ClipboardOperationResult.Success;
            }
            catch (Exception exception)
            {
                MessageBox.Show(owner, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ClipboardOperationResult.Failed;
            }
        }
    }
}
