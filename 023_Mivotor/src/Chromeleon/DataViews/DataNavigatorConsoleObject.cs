using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.DataViews
{
    /// <summary>
    /// This class exposes a DataTreeView object through a ConsoleObject.
    /// </summary>
    public class DataNavigatorConsoleObject : ConsoleObjectBase
    {
        /// <summary>
        /// The underlying tree view object managing the tree.
        /// </summary>
        DataTreeView m_DataTreeView;

        /// <summary>
        /// The console environment.
        /// </summary>
        /// <param name="consoleEnvironment"></param>
        public DataNavigatorConsoleObject (IConsoleEnvironment consoleEnvironment)
            : base (consoleEnvironment)
        {
        }

        /// <summary>
        /// The control used by this console object.
        /// </summary>
        protected override Control Control
        {
            get
            {
                if (m_DataTreeView == null)
                {
                    m_DataTreeView = new DataTreeView (ConsoleEnvironment);
                }

                return m_DataTreeView;
            }
        }

        /// <summary>
        /// The Data Navigator's console object ID.
        /// </summary>
        protected override ConsoleObjectId ObjectId
        {
            get
            {
                return ConsoleObjectId.DataNavigator;
            }
        }

        /// <summary>
        /// The features supported by this console object.
        /// </summary>
        protected override ConsoleFeatures SupportedFeatures
        {
            get
            {
                // Nothing applies while the selected item's vault is inaccessible; this check
                // comes first and relies on SelectedDataItem being non-null.
                if (!DataVaultStatusManagerHelper.IsAccessible (ConsoleEnvironment.SelectedDataItem.DataSource))
                {
                    return ConsoleFeatures.None;
                }

                // The recycle bin only accepts an import; rename, cut, paste and the other
                // commands are never offered for it.
                if (RecycleBin.IsRecycleBin (ConsoleEnvironment.SelectedDataItem))
                {
                    return ConsoleFeatures.ImportFrom;
                }

                var features =
                    ConsoleFeatures.ImportFrom
                    | ConsoleFeatures.Refresh
                    | ConsoleFeatures.SelectItem
                    | ConsoleFeatures.Rename;

                var selectedDataItem = ConsoleEnvironment.SelectedDataItem;
                // A data source itself (the vault root) cannot get a new folder, a new injection
                // query, delete or check-in.
                var isWorkingDataSource = selectedDataItem is IDataSource;

                if (CanImportExternalDataHere (selectedDataItem))
                {
                    features |= ConsoleFeatures.ImportExternalData;
                }

                if (!isWorkingDataSource)
                {
                    features |= ConsoleFeatures.CreateFolder;
                }

                // Legacy data can still be copied and renamed but never cut.
                if (!ConsoleHelper.IsDataLegacy (ConsoleEnvironment.SelectedDataItem))
                {
                    features |= ConsoleFeatures.Cut;
                }

                if (ConsoleEnvironment.SelectedDataItem is ISequence
                    || ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
                {
                    features |= ConsoleFeatures.SaveAs;
                }

                // Edit-related features need editable data; each type check adds its command only
                // when the selected item's type is related to that type.
                if (ConsoleHelper.IsDataEditable (ConsoleEnvironment.SelectedDataItem))
                {
                    var type = ((IDataItem)ConsoleEnvironment.SelectedDataItem).GetType ();

                    if (DataItem.IsParentOfType (type, typeof (ISubFolder)))
                    {
                        features |= ConsoleFeatures.CreateFolder;
                    }

                    if (DataItem.IsParentOfType (type, typeof (ISpectraLibrary)))
                    {
                        features |= ConsoleFeatures.CreateSpectralLibrary;
                    }

                    if (DataItem.IsParentOfType (type, typeof (DataPresentationLayout)))
                    {
                        features |= ConsoleFeatures.CreateViewSettings;
                    }

                    if (!isWorkingDataSource)
                    {
                        features |= ConsoleFeatures.CreateInjectionQuery;
                    }

                    // Paste is offered only once the tree exists and has something pasteable for
                    // the selection.
                    if (m_DataTreeView != null && m_DataTreeView.CanPasteNode ())
                    {
                        features |= ConsoleFeatures.Paste;
                    }

                    if (ConsoleEnvironment.SelectedDataItem is ISequence)
                    {
                        features |= ConsoleFeatures.Copy;
                    }
                }

                // Delete and network check-in are always offered together, and never for a data
                // source.
                if (!isWorkingDataSource && m_DataTreeView != null && m_DataTreeView.CanDeleteNode ())
                {
                    features |= ConsoleFeatures.SendTo | ConsoleFeatures.Delete;
                }

                return features;
            }
        }

        /// <summary>
        /// Walks up through the parents until an item is found whose child types include sequences;
        /// false once the root is passed without a match.
        /// </summary>
        bool CanImportExternalDataHere (IDataItem selectedDataItem)
        {
            var parent = selectedDataItem as IParentItem;

            if (parent != null)
            {
                if (parent.ChildTypes.Contains (typeof (ISequence)))
                {
                    return true;
                }
            }

            parent = selectedDataItem.Parent;

            return parent != null && CanImportExternalDataHere (parent);
        }

        /// <summary>
        /// Called by the system whenever the view is ready to close. (For example
        /// when the client does a File/Exit.) Allows the view to prompt the user
        /// with a save message and optionally prevent the closing.
        /// </summary>
        /// <param name="reason">Close reason</param>
        protected override bool CanClose (CloseReason reason)
        {
            var canClose = true;
            // Without a selection there is no transaction context and closing is always allowed.
            var ctx = ConsoleEnvironment.SelectedDataItem != null
                ? DataTransactionContext.GetTxContext (ConsoleEnvironment.SelectedDataItem) : null;

            if (ctx != null)
            {
                if (ctx.AllModifiedDataItems.Any ())
                {
                    // On an application exit call the pending changes are rolled back without
                    // asking; any other close asks the user, who can cancel.
                    if (reason == CloseReason.ApplicationExitCall)
                    {
                        DataTransactionContext.RollbackAllItems (ctx.DataItem);
                    }
                    else
                    {
                        // Show the customized save dialog box.
                        ConsoleEnvironment.SelectedCategory = ConsoleCategory.Data;
                        canClose = DataTransactionContext.DoSaveDialog (ctx, true, false);
                    }
                }

                // The context is closed only when closing goes ahead, so a cancelled save keeps
                // the edit state.
                if (canClose)
                {
                    DataTransactionContext.CloseContext (ctx, ConsoleEnvironment);
                }
            }

            return canClose;
        }

        /// <summary>
        /// Copies the selected item onto the clipboard.  This method is meant to be
        /// called internally by the view that hosts this console object when a "Copy"
        /// command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// Optionally can receive an argument specifying what kind of object should be
        /// copied.
        /// </param>
        protected override void Copy (params object [] arguments)
        {
            m_DataTreeView.CopySelectedNode ();
        }

        /// <summary>
        /// Creates a new folder.  This method is meant to be
        /// called internally by the view that hosts this console object when a "Create folder"
        /// command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// </param>
        protected override void CreateFolder (params object [] arguments)
        {
            m_DataTreeView.CreateNewFolder ();
        }

        /// <summary>
        /// Creates a new injection query.  This method is meant to be
        /// called internally by the view that hosts this console object when a "Create injection query"
        /// command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// </param>
        protected override void CreateInjectionQuery (params object [] arguments)
        {
            m_DataTreeView.CreateNewInjectionQuery ();
        }

        /// <summary>
        /// Copies the selected item onto the clipboard and marks it for deletion.  This method is
        /// meant to be called internally by the view that hosts this console object when a "Cut"
        /// command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// Optionally can receive an argument specifying what kind of object should be
        /// cut.
        /// </param>
        protected override void Cut (params object [] arguments)
        {
            m_DataTreeView.CutSelectedNode ();
        }

        /// <summary>
        /// Deletes the selected item.  This method is meant to be called internally by the
        /// view that hosts this console object when a "Delete" command is found in the
        /// view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// Optionally can receive an argument specifying what kind of object should be
        /// deleted.
        /// </param>
        protected override void Delete (params object [] arguments)
        {
            m_DataTreeView.DeleteSelectedNode ();
        }

        /// <summary>
        /// Imports completely the contents of a URI into the selected item.  This method
        /// is meant to be called internally by the view that hosts this console object when an
        /// "Import" command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">Such as the second item
        /// of System.Environment.GetCommandLineArgs(), an URI or disk path.
        /// </param>
        protected override void ImportFrom (params object [] arguments)
        {
            // Only the first argument is used; its ToString gives the source URI or disk path, and
            // with no arguments nothing happens.
            if (arguments.Length > 0)
            {
                var sourceUri = arguments [0].ToString ();
                m_DataTreeView.RestoreData (sourceUri);
            }
        }

        protected override void ImportExternalData (params object [] args)
        {
            // The import goes to the parent URL of the selected item, not to the item itself.
            ConsoleHelper.PerformExternalDataImport 
                (ConsoleHelper.GetParentUrl (ConsoleEnvironment.SelectedDataItem));
        }

        /// <summary>
        /// Pastes the data that was copied to the clipboard.  This method is meant to be
        /// called internally by the view that hosts this console object when a "Paste"
        /// command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// Optionally can receive an argument specifying what kind of object should be
        /// pasted.
        /// </param>
        protected override void Paste (params object [] arguments)
        {
            m_DataTreeView.PasteSelectedNode ();
        }

        /// <summary>
        /// This method refreshes a node including any modified data. This includes all
        /// the user interface pieces like nodes, text and images and the underlying
        /// data.
        ///
        /// It optionally takes the URL to refresh. If the URL is <c>null</c> or URL is not passed
        /// the currently selected node is used.
        /// In such case, the System.Uri type URL could be moved to any argument positions.
        ///
        /// It also takes a bool argument which indicates whether it was a registered selected 
        /// sequence that has been changed by a third party. This way can prevent a sequence being 
        /// opened for editing by a third party from performing resetting of the sequence cache.
        /// </summary>
        /// <param name="arguments">
        /// A data item URL to refresh a node for.
        /// </param>
        protected override void Refresh (params object [] arguments)
        {
            var uri = default (Uri);
            var isSelectedSequenceChanged = default (bool?);

            // Arguments can come in any order: the first bool becomes the sequence-changed flag
            // and the first Uri is taken as the target; other values are ignored.
            foreach (var arg in arguments)
            {
                if (!isSelectedSequenceChanged.HasValue && arg is bool)
                {
                    isSelectedSequenceChanged = (bool)arg;
                }
                else if (uri == null)
                {
                    uri = arg as Uri;
                }
            }

            var selectedItem = m_DataTreeView.SelectedItem;

            if (uri == null)
            {
                // With no Uri in the arguments the selected node is refreshed; with no selection
                // either, nothing happens.
                uri = selectedItem?.Url;
            }

            if (uri != null)
            {
                try
                {
                    IDataItem item;

                    // Items not in the item cache are skipped without a refresh.
                    if (ItemCache.TryGetItem (uri, out item))
                    {
                        // The root item stands for all data vaults, so the whole vault list is
                        // reloaded.
                        if (item == ItemCache.RootItem)
                        {
                            m_DataTreeView.RefreshDataVaults ();
                        }
                        else if (item.DataSource != null
                            && DataVaultStatusManagerHelper.IsAccessible (item.DataSource))
                        {
                            // The selected item goes through the selected-node refresh; any other
                            // item is reloaded by URL.
                            if (item == selectedItem)
                            {
                                m_DataTreeView.RefreshSelectedNode ();
                            }
                            else
                            {
                                m_DataTreeView.ReloadNodeItem (item.Url, true);
                            }

                            var sequence = item as ISequence;

                            // When no flag is passed the cache is reset too; only an explicit
                            // false skips it, so a sequence a third party has open for editing
                            // keeps its cache.
                            if (sequence != null && (!isSelectedSequenceChanged.HasValue 
                                || isSelectedSequenceChanged.Value))
                            {
                                // Reset the cache to ensure the correctness of the sequence
                                // data.

                                ResetCache (sequence);

                                var workingSeq = sequence.WorkingDataItem () as ISequence;

                                // The working data source may hold a separate sequence object, and
                                // both copies have cached plots and values to clear.
                                if (workingSeq != sequence)
                                {
                                    // Set the cache to the seq from the working data source.

                                    ResetCache (workingSeq);
                                }
                            }
                        }
                        else
                        {
                            // An item whose vault is not accessible or has no data source only
                            // refreshes its node display.
                            m_DataTreeView.RefreshNodeItem (item.Url);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Refresh failures are reported instead of thrown to the caller.
                    ChromeleonExceptionHandler.ReportError (e);
                }
            }
        }

        /// <summary>
        /// Renames the selected item.  This method is meant to be called internally by the
        /// view that hosts this console object when a "Rename" command is found in the
        /// view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// Optionally can receive an argument specifying what kind of object should be renamed.
        /// </param>
        protected override void Rename (params object [] arguments)
        {
            m_DataTreeView.RenameSelectedNode ();
        }

        /// <summary>
        /// Saves the selected item by forwarding the request to the sequence or injection query
        /// editor. This method is meant to be called internally by the view that hosts this console
        /// object when a "SaveAs" command is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// The arguments passed on to the editor.
        /// </param>
        protected override void SaveAs (params object [] arguments)
        {
            if (ConsoleEnvironment.SelectedDataItem is ISequence)
            {
                ConsoleHelper.InvokeObjectFeature (ConsoleEnvironment,
                                               ConsoleObjectId.DataView,
                                               ConsoleFeatures.SaveAs,
                                               arguments);
            }
            else if (ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
            {
                ConsoleHelper.InvokeObjectFeature (ConsoleEnvironment,
                                               ConsoleObjectId.InjectionQueryView,
                                               ConsoleFeatures.SaveAs,
                                               arguments);
            }
        }

        /// <summary>
        /// Selects an item in the tree view.  This method is meant to be called internally by the
        /// view that hosts this console object when a "Select" command is found in the
        /// view's menu or toolbar.  This method does not send focus to the item, but rather just
        /// makes it selected (highlighted).
        /// </summary>
        /// <param name="arguments">This method expects a DataItem or a Uri as the first
        /// argument to denote the item for which the functionality should be invoked.
        /// </param>
        protected override void SelectItem (params object [] arguments)
        {
            if (arguments.Length > 0)
            {
                // The first argument may be a data item or a Uri; anything else is ignored.
                var dataItem = arguments [0] as IDataItem;

                if (dataItem != null)
                {
                    ((DataTreeView)Control).SelectNodeFromUri (dataItem.Url);
                }
                else
                {
                    var uri = arguments [0] as Uri;

                    if (uri != null)
                    {
                        ((DataTreeView)Control).SelectNodeFromUri (uri);
                    }
                }
            }
        }

        /// <summary>
        /// Backups the selected item. This method is meant to be
        /// called internally by the view that hosts this console object when a "SendTo" command
        /// is found in the view's menu or toolbar.
        /// </summary>
        /// <param name="arguments">
        /// </param>
        protected override void SendTo (params object [] arguments)
        {
            m_DataTreeView.BackupSelectedNode ();
        }

        /// <summary>
        /// Changes the selected console object to the injection query editor or the sequence
        /// editor and focuses it.
        /// </summary>
        /// <param name="arguments">
        /// None.
        /// </param>
        protected override void SelectPreviousPane (params object [] arguments)
        {
            // Injection queries go to the query editor; every other selection falls back to the
            // sequence editor.
            if (ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
            {
                ConsoleEnvironment.SelectedObject =
                    ConsoleEnvironment.GetConsoleObject (ConsoleObjectId.InjectionQueryView);
            }
            else
            {
                ConsoleEnvironment.SelectedObject =
                ConsoleEnvironment.GetConsoleObject (ConsoleObjectId.DataView);
            }

            // Previous pane only focuses the editor; the next pane activates its editor instead.
            ConsoleEnvironment.SelectedObject.InvokeFeature (ConsoleFeatures.SelectLastPane);
        }

        /// <summary>
        /// Changes the selected console object to the injection query editor or the sequence
        /// editor and activates its editor.
        /// </summary>
        /// <param name="arguments">
        /// None.
        /// </param>
        protected override void SelectNextPane (params object [] arguments)
        {
            if (ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
            {
                ConsoleEnvironment.SelectedObject =
                    ConsoleEnvironment.GetConsoleObject (ConsoleObjectId.InjectionQueryView);
            }
            else
            {
                ConsoleEnvironment.SelectedObject =
                    ConsoleEnvironment.GetConsoleObject (ConsoleObjectId.DataView);
            }

            ConsoleEnvironment.SelectedObject.InvokeFeature (ConsoleFeatures.SelectFirstPane);
        }

        /// <summary>
        /// Returns the value of the indicated status for this console object.
        /// </summary>
        /// <param name="status">The status to be queried.</param>
        protected override object QueryStatus (ConsoleObjectStatus status)
        {
            // Before the tree exists the selected vault falls back to the base status.
            if (status == ConsoleObjectStatus.SelectedDataVault && m_DataTreeView != null)
            {
                return m_DataTreeView.GetSelectedDataVault ();
            }

            return base.QueryStatus (status);
        }

        static bool TryCheckInjectionStatus (IInjection injection, InjectionStatus status)
        {
            try
            {
                // Any exception while reading the injection counts as not matching, so an
                // injection that cannot be read is treated as not invalid.
                return injection != null
                    && injection.DataSource != null
                    && DataVaultStatusManagerHelper.IsAccessible (injection.DataSource)
                    && (InjectionStatus)(int)(injection.Status.Value ?? 0) == status;
            }
            catch
            {
                return false;
            }
        }

        static void ResetCache (ISequence sequence)
        {
            try
            {
                // Skip invalid injections.

                var injections = sequence.Injections.Cast<IInjection>()
                    .Where (injection => !TryCheckInjectionStatus (injection, InjectionStatus.UnknownEnumValue))
                    .ToList ();

                ChromatogramPlotCache.RemovePlotImages (injections);
                ReportColumnCache.RemoveReportValues (injections);
            }
            catch { }
        }
    }
}
