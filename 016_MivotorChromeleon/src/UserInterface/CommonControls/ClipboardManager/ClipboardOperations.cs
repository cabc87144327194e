// Written from the callers in 023 and 038 (the data navigator's and the data browser's drop, restore,
// recycle and raw data deletion of data items), beside the copy, cut, paste and delete of ClipboardManager.CopyPaste.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>What is done with the data items of a paste or of a drop.</summary>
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

    /// <summary>The URIs of data items to paste and what pasting them does.</summary>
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

        /// <summary>The data items of the URIs that still exist.</summary>
        public IEnumerable<IDataItem> RootDataItems
        {
            get { return Uris.Where(ItemCache.TryExists).Select(ItemCache.GetItem).ToList(); }
        }
    }

    public static partial class ClipboardManager
    {
        /// <summary>Pastes the given items into the parent: moves them when they were cut, else copies them.</summary>
        public static void PasteFromClipboard(IParentItem parentItem, ClipboardData clipboardData, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (clipboardData == null)
                throw new ArgumentNullException("clipboardData");

            var operation = clipboardData.Operation == ClipboardOperation.Cut ? ClipboardOperation.MoveToFolder : ClipboardOperation.CopyToFolder;
            DropWithProgress(parentItem, clipboardData.Uris, owner, operation, progressCallback, completeCallback);
        }

        /// <summary>
        /// Copies or moves the items into the parent, in one transaction. A drop with no operation chosen moves
        /// the items it can move within the parent's data vault and copies the others. The complete callback gets
        /// the parent and the items made or moved there.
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
            var done = new List<KeyValuePair<ProgressCallbackType, Uri>>();
            var uris = dataUris.ToList();
            bool succeeded = RunInTransaction(owner, () =>
            {
                foreach (var uri in uris)
                {
                    var item = ItemCache.GetItem(uri);
                    bool move = operation == ClipboardOperation.MoveToFolder || operation == ClipboardOperation.Cut
                        || operation == ClipboardOperation.DropToFolder && CanMoveDataItem(item, parentItem);
                    if (move)
                    {
                        item.Parent = parentItem;
                        affected.Add(item.Url);
                        done.Add(new KeyValuePair<ProgressCallbackType, Uri>(ProgressCallbackType.ItemMoved, uri));
                    }
                    else
                    {
                        var copy = item.CopyTo(parentItem);
                        affected.Add(copy.Url);
                        done.Add(new KeyValuePair<ProgressCallbackType, Uri>(ProgressCallbackType.ItemCopied, copy.Url));
                    }
                }
            });
            Finish(succeeded, done, progressCallback, completeCallback, parentItem.Url, affected);
        }

        /// <summary>Deletes the items (and all below them) in one transaction, after the user agrees when asked.</summary>
        public static void DeleteWithProgress(IEnumerable<Uri> dataUris, Form ownerForm, bool showConfirmDialog,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (dataUris == null)
                throw new ArgumentNullException("dataUris");

            DeleteWithProgress(dataUris.Select(uri => ItemCache.GetItem(uri)).ToList(), ownerForm, showConfirmDialog, progressCallback, completeCallback);
        }

        /// <summary>Moves the items into their data vault's recycle bin, in one transaction.</summary>
        public static void RecycleWithProgress(IEnumerable<Uri> dataUris, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (dataUris == null)
                throw new ArgumentNullException("dataUris");

            RecycleWithProgress(dataUris.Select(uri => ItemCache.GetItem(uri)).ToList(), owner, progressCallback, completeCallback);
        }

        /// <summary>Moves the items into their data vault's recycle bin, in one transaction.</summary>
        public static void RecycleWithProgress(IEnumerable<IDataItem> dataItems, IWin32Window owner,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (dataItems == null)
                throw new ArgumentNullException("dataItems");

            var items = dataItems.ToList();
            var parentUri = items.Count > 0 && items[0].Parent != null ? items[0].Parent.Url : null;
            var affected = new List<Uri>();
            var done = new List<KeyValuePair<ProgressCallbackType, Uri>>();
            // the folders in the recycle bin that take the items are found (or made, in a transaction of their own) first
            var recycleParents = new List<IParentItem>();
            bool succeeded = RunInTransaction(owner, () => recycleParents.AddRange(items.Select(RecycleBin.GetRecycleParentItem)), false)
                && RunInTransaction(owner, () =>
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var uri = item.Url;
                    RecycleBin.EnlistRecycleBinInTransaction(item);
                    RecycleBin.RecycleItem(item, recycleParents[i]);
                    affected.Add(uri);
                    done.Add(new KeyValuePair<ProgressCallbackType, Uri>(ProgressCallbackType.ItemMoved, uri));
                }
            });
            Finish(succeeded, done, progressCallback, completeCallback, parentUri, affected);
        }

        /// <summary>
        /// Deletes the raw data (the signals of the injections) of the sequences, after the user agrees when asked.
        /// The complete callback gets the sequences' parent and the sequences.
        /// </summary>
        public static void DeleteRawDataWithProgress(IEnumerable<IDataItem> dataItems, IWin32Window owner, bool showConfirmDialog,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback)
        {
            if (dataItems == null)
                throw new ArgumentNullException("dataItems");

            var sequences = dataItems.OfType<ISequence>().ToList();
            var parentUri = sequences.Count > 0 && sequences[0].Parent != null ? sequences[0].Parent.Url : null;
            if (showConfirmDialog)
            {
                var names = string.Join(", ", sequences.Select(sequence => sequence.Name));
                var prompt = string.Format(ContainedObjects.Properties.Resources.DeleteRawDataPrompt, names);
                if (MessageBox.Show(owner, prompt, Application.ProductName, MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                {
                    completeCallback?.Invoke(ClipboardOperationResult.Cancelled, parentUri, Enumerable.Empty<Uri>());
                    return;
                }
            }

            var done = new List<KeyValuePair<ProgressCallbackType, Uri>>();
            bool succeeded = RunInTransaction(owner, () =>
            {
                foreach (var injection in sequences.SelectMany(sequence => sequence.Injections.Cast<IInjection>()))
                {
                    foreach (var signal in injection.Signals.Cast<ISignal>().ToList())
                    {
                        var uri = signal.Url;
                        signal.Delete();
                        done.Add(new KeyValuePair<ProgressCallbackType, Uri>(ProgressCallbackType.ItemDeleted, uri));
                    }
                }
            });
            Finish(succeeded, done, progressCallback, completeCallback, parentUri, sequences.Select(sequence => sequence.Url).ToList());
        }

        /// <summary>Whether the item can be moved into the parent: the parent holds its type, lies in the same data vault, is not its parent yet and lies neither at nor below the item.</summary>
        public static bool CanMoveDataItem(IDataItem dataItem, IParentItem parentItem)
        {
            return dataItem != null && parentItem != null
                && dataItem.DataSource == parentItem.DataSource
                && !ReferenceEquals(dataItem.Parent, parentItem)
                && !IsDescendantDataItem(dataItem as IParentItem, parentItem)
                && parentItem.ChildTypes.Any(type => type.IsInstanceOfType(dataItem));
        }

        /// <summary>Whether the item is the parent or lies below it.</summary>
        public static bool IsDescendantDataItem(IParentItem parentItem, IDataItem dataItem)
        {
            for (var item = dataItem; item != null && parentItem != null; item = item.Parent)
            {
                if (ReferenceEquals(item, parentItem))
                    return true;
            }
            return false;
        }

        /// <summary>Runs the work in one cache transaction; an error is reported and rolls all of it back.</summary>
        private static bool RunInTransaction(IWin32Window owner, Action work)
        {
            return RunInTransaction(owner, work, true);
        }

        /// <summary>Runs the work, in one cache transaction where asked; an error is reported (and rolls the transaction back).</summary>
        private static bool RunInTransaction(IWin32Window owner, Action work, bool inTransaction)
        {
            try
            {
                if (!inTransaction)
                {
                    work();
                    return true;
                }
                using (var scope = new CacheTransactionScope())
                {
                    work();
                    scope.Complete();
                }
                return true;
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, owner);
                return false;
            }
        }

        /// <summary>Tells the steps done (once the transaction committed) and the end.</summary>
        private static void Finish(bool succeeded, IEnumerable<KeyValuePair<ProgressCallbackType, Uri>> done,
            Action<ProgressCallbackType, Uri> progressCallback,
            Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> completeCallback, Uri parentUri, IList<Uri> affected)
        {
            if (!succeeded)
            {
                progressCallback?.Invoke(ProgressCallbackType.PasteFailure, parentUri);
                completeCallback?.Invoke(ClipboardOperationResult.Failure, parentUri, Enumerable.Empty<Uri>());
                return;
            }
            if (progressCallback != null)
            {
                foreach (var step in done)
                    progressCallback(step.Key, step.Value);
            }
            completeCallback?.Invoke(ClipboardOperationResult.Success, parentUri, affected);
        }
    }
}
