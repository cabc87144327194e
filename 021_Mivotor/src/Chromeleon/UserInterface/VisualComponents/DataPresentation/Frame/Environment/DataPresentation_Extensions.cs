using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Functionality;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.UserInterface;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment
{
    /// <summary>
    /// A set of extension methods for the IDataPresentationEnvironment class.
    /// </summary>
    public static partial class DataPresentation_Extensions
    {
        #region Save View


        /// <summary>
        /// Shows the browse and save dialog so the user can choose a name and a location for an item the be saved in.
        /// </summary>
        /// <param name="environment">DataPresentationEnvironment!</param>
        /// <param name="item">DataItem!</param>
        /// <returns>True if a file was saved!</returns>
		public static bool BrowseAndSaveDataItemAs (this IDataPresentationEnvironment environment,IDataItem item)
        {
            IDataItem savedItem;

			return BrowseAndSaveDataItemAs (environment,item,out savedItem,null);
        }

        /// <summary>
        /// Shows the browse and save dialog so the user can choose a name and a location for an item the be saved in.
        /// </summary>
        /// <param name="environment">DataPresentationEnvironment!</param>
        /// <param name="item">DataItem!</param>
        /// <param name="savedItem">DataItem!</param>
        /// <returns>True if a file was saved!</returns>
		public static bool BrowseAndSaveDataItemAs (this IDataPresentationEnvironment environment,IDataItem item,out IDataItem savedItem)
        {
			return BrowseAndSaveDataItemAs (environment,item,out savedItem,null);
        }

		/// <summary>
		/// Initializes the save dialog with a predefined base directory to save the file into.
		/// </summary>
		/// <param name="environment">DataPresentationEnvironment!</param>
		/// <param name="item">DataItem!</param>
		/// <param name="preferredLocation">A directory of the file-path which is wanted a initial selection.!</param>
		/// <returns>True if the file was saved!</returns>
		public static bool BrowseAndSaveDataItemAs (this IDataPresentationEnvironment environment,IDataItem item,Uri preferredLocation)
		{
			IDataItem savedItem;
			return BrowseAndSaveDataItemAs (environment,item,out savedItem,preferredLocation);
		}

        /// <summary>
        /// Saves the view to a directory.
        /// </summary>
        /// <param name="environment">DataPresentationEnvironment!</param>
        /// <param name="item">DataItem!</param>
        /// <param name="savedItem">DataItem!</param>
		/// <param name="preferredLocation">A directory of the file-path which is wanted a initial selection.!</param>
		/// <returns>True if the view was saved!</returns>
		public static bool BrowseAndSaveDataItemAs (this IDataPresentationEnvironment environment,IDataItem item,out IDataItem savedItem, Uri preferredLocation)
		{
			if (environment == null) throw new ArgumentNullException ("environment");
			if (item == null) throw new ArgumentNullException ("item");


            // prepare a list of privileges that need to be checked
            List<string> requiredPrivilegeIds = new List<string>();

			// read privilege
            string readPrivilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Read);
            // An empty privilege id means no read privilege applies to this item type; otherwise
            // the check throws if it is missing and the id is kept for the later
            // authorize-and-comment step.
            if (!String.IsNullOrEmpty(readPrivilegeId))
            {
                AccessCheck.CheckPrivilege(item, readPrivilegeId);
                requiredPrivilegeIds.Add(readPrivilegeId);
            }

			// The check runs before the dialog so that a conflicting pending transaction throws
			// before the user picks a target.
			Transaction tx;
			bool tryRollback = CheckCanRollback(item, out tx);
            savedItem = null;

			// With no location given, a signed item defaults to the folder holding its sequence
			// and an unsigned item to its own URL; a relative URL gives no usable initial location
			// and is dropped.
			if(preferredLocation == null)
			{
				if (item.IsSigned ())
					preferredLocation = ((IDataItem)item.Sequence.Parent).Url;
				else 
					preferredLocation = item.Url;
                if (!preferredLocation.IsAbsoluteUri) preferredLocation = null;
			}

            Uri localUrl;
            using(ObjectPickerDialog dialog = new ObjectPickerDialog())
            {
                dialog.Title = string.Format(Resources.PICK_TITLE_SAVE_AS_2, item.GetItemTypeName(), item.Name);
                dialog.AddFilter (item.GetItemTypeId());
                dialog.DefaultView = ObjectPickerView.Details;
				if (preferredLocation != null)
					dialog.InitialUrl = preferredLocation;
                dialog.InitialName = item.Name;
				dialog.PickMode = PickMode.PickLocation;

                dialog.PickButtonText = Resources.PICK_BUTTON_TEXT_SAVE;
                dialog.OverwritePrompt = true;

                ISequence sequence = item.Parent as ISequence;
                dialog.InstrumentUri = sequence != null ? sequence.InstrumentUri : null;

                // Locked objects are hidden so they cannot be picked as the overwrite target.
                dialog.HideLockedObjects = true; // QTS-8117

                // Electronic reports cannot be saved into sequences or instrument report folders
                // and must keep their name.
                if (item is IElectronicReport)
                {
                    dialog.AddExcludeFilter(ItemTypeId.SequenceDataItem, ItemTypeId.InstrumentReportsFolder);

                    dialog.ObjectNameEditable = false;
                }

                // Cancelling leaves savedItem null and changes nothing.
                if (dialog.ShowDialog() != DialogResult.OK) return false;

                localUrl = dialog.SelectedUrls[0];
            }

                // Resolving "." against the picked item URL yields its containing location, which
                // is taken as the new parent; the last path segment, minus any extension, becomes
                // the new name.
                Uri parentUri = new Uri (localUrl, ".");
				// Example: a picked URL ending in "/Results/Run 1.seq" gives the name "Run 1";
				// only the text after the last dot is stripped, so "a.b.c" becomes "a.b".
				string newName = GetFileNameWithoutExtensionOf(localUrl);

                // The parent may not resolve to an IParentItem; the create privilege is then
                // neither checked nor added to the list used for authorization later.
                IParentItem newParent = ItemCache.GetItem(parentUri) as IParentItem;

                if (newParent != null)
                {
                    // The create privilege is looked up for the item's own type but checked
                    // against the target parent, since creation happens inside that parent.
                    readPrivilegeId = AccessCheck.GetPrivilegeId(item, AccessCheck.PrivilegedOperation.Create);
                    if (!String.IsNullOrEmpty(readPrivilegeId))
                    {
                        AccessCheck.CheckPrivilege(newParent, readPrivilegeId);
                        requiredPrivilegeIds.Add(readPrivilegeId);
                    }
                }

				IFolder newParentFolder = newParent as IFolder;
				DataPresentationContextHelper helper = new DataPresentationContextHelper (environment.Context);
				IParentItem environmentSequenceOrQuery = helper.CurrentSequence;
				if(environmentSequenceOrQuery == null)
					environmentSequenceOrQuery = helper.CurrentInjectionQuery;

				// Saving into a sequence or injection query takes one of two paths: if it is the
				// one this window presents, the copy is saved through that item's own data
				// context; otherwise it must not be open in any frame.
				if(newParent is ISequence || newParent is IInjectionQueryDataItem)
				{
					// Here the target is the very sequence or query shown in this window, so the
					// copy and the parent are saved together in the parent's context instead of in
					// a new transaction scope.
					if(newParent == environmentSequenceOrQuery)
					{
                        // see if the parent item of the save-as item is being modified in another context
                        // something must already be pending (in a differrent data context)
                        // because we are currently operating on a second data context
                        if (DataTransactionContext.GetTxContext (newParent) != null &&
                            DataTransactionContext.GetTxContext (newParent).IsModified (newParent))
                            throw new ConflictingModificationException (
									string.Format (Properties.Resources.ERR_CANNOT_SAVE_ITEM_CONFLICTING_MOD,
                                               item.GetItemTypeName () + " \"" + item.Name + "\"",
                                               newParent.GetItemTypeName () + " \"" + newParent.Name + "\"",
											   newParent.GetItemTypeName ()));

                        // Prepare runs before the copy so that overwrite conflicts are raised, and
                        // the saving notification sent, before anything is changed.
                        PrepareCopyItem(item, localUrl, newParent, newName, environment);
                        savedItem = DoCopyItem(item, localUrl, newParent, newName, environment, true);

                        // The parent is saved with the new item so its child list, which now holds
                        // the copy, is persisted in the same call.
                        DataTransactionContext.GetTxContext(newParent).SaveItems(new List<IDataItem> { savedItem, (IDataItem)newParent });

                        ActivateItem(savedItem, environment.Context);

						// The rollback check is repeated after the save because the transactions
						// on the item and its children may have changed during the copy; pending
						// edits on the source are then discarded, leaving it as it was before the
						// save-as.
						tryRollback = CheckCanRollback(item, out tx);
						if (tryRollback)
							tx.Rollback();

						return true;
					}
					else
					{
						// A target parent that is open in another frame is refused, because that
						// frame could hold edits that would conflict with the new child.
						if(FrameManager.FindFrameOfItem(newParent) != null)
						{
							if(newParent is ISequence)
								throw new InvalidOperationException (String.Format (Properties.Resources.ERR_CANNOT_SAVE_ITEM_IN_OPEN_SEQUENCE_1, newParent.Name));
							else
								throw new InvalidOperationException (String.Format (Properties.Resources.ERR_CANNOT_SAVE_ITEM_IN_OPEN_INJECTIONQUERY_1, newParent.Name));
						}
					}
				}
				else 
                {
                    // Outside sequences and queries, only folders are accepted as targets.
                    if (newParentFolder == null)
                        throw new InvalidOperationException ("Unexpected parent item type: " + newParent.ToString ());          
                }

                // This path is reached for folders and for sequences or queries that are not open
                // in any frame.
                PrepareCopyItem(item, localUrl, newParent, newName, environment);
                
                savedItem = null;
			    // RequiresNew isolates the copy and its comment in their own transaction, apart
			    // from any ambient one holding pending edits on the source.
			    using (TransactionScope scope = new TransactionScope (TransactionScopeOption.RequiresNew))
				{
					savedItem = DoCopyItem (item,localUrl, newParent, newName, environment,true);

                    // Authorization runs after the copy inside the scope; if it is refused,
                    // returning before Complete lets the scope dispose without committing, so the
                    // copy is undone.
                    var authAndCommentResult =
                        ContainedObjectsHelper.AuthorizeAndComment(savedItem, requiredPrivilegeIds, null);

				    if (!authAndCommentResult.IsAuthorized)
				        return false;

                    // An empty comment is not attached, so the transaction keeps no blank comment.
                    if (!string.IsNullOrEmpty(authAndCommentResult.Comment))
                    {
                        TransactionHelper.SetTransactionComment(Transaction.Current, authAndCommentResult.Comment);
                    }

                    scope.Complete();
				}

                // The new item is shown only after the scope has committed.
                ActivateFrame(newParent, savedItem, null);

				// As on the other path, unsaved edits of the source are rolled back once its
				// content lives on under the new name.
				tryRollback = CheckCanRollback(item,out tx);
				if (tryRollback)
					tx.Rollback();

                return true;
		}

		/// <summary>
		/// Makes the saved copy the current item of its kind in the window's context (the window that
		/// presents the sequence or query it was saved into).
		/// </summary>
		private static void ActivateItem(IDataItem item, IDataPresentationContext context)
		{
			var helper = new DataPresentationContextHelper(context);
			if (item is IInstrumentMethod)
				helper.CurrentInstrumentMethod = (IInstrumentMethod)item;
			else if (item is ISpectraLibrary)
				helper.CurrentSpectralLibrary = (ISpectraLibrary)item;
			else if (item is IProcessingMethod)
				helper.CurrentProcessingMethod = (IProcessingMethod)item;
			else if (item is IDataPresentationLayout)
				helper.CurrentDataPresentationLayout = (IDataPresentationLayout)item;
			else if (item is IReportDefinition)
				helper.CurrentReportDefinition = (IReportDefinition)item;
			else if (item is IElectronicReport)
				helper.CurrentElectronicReport = (IElectronicReport)item;
			else if (item is ISequenceDefinition)
				helper.CurrentEWorkflow = (ISequenceDefinition)item;
		}

		/// <summary>
		/// Opens the window of the saved copy (its own, or that of the sequence it was saved into with the
		/// copy shown there, with the layout given, if any).
		/// </summary>
		private static FrameInfo ActivateFrame(IParentItem parent, IDataItem item, IDataPresentationLayout layout)
		{
			ISequence sequence = parent as ISequence;
			if (sequence != null && (layout != null || item is IDataPresentationLayout))
				return FrameManager.OpenSequenceFrame(sequence, null, null, layout ?? (IDataPresentationLayout)item);
			return FrameManager.OpenFrame(item) ?? (parent is IDataItem ? FrameManager.OpenFrame((IDataItem)parent) : null);
		}

		/// <summary>
		/// Returns true with the transaction that holds pending edits of this item, or false with
		/// null when there is none. It throws ConflictingModificationException when that
		/// transaction also holds other items, because rolling it back would discard unrelated
		/// changes.
		/// </summary>
		static bool CheckCanRollback (IDataItem item, out Transaction tOut)
		{
			Transaction t = item.Transaction;

			if (t == null) {
				// no transaction on the item itself, check the transactions of its children
				IParentItem parent = item as IParentItem;
				if (parent != null) {
					foreach (IDataItem child in parent.Children) {
						if (child.Transaction != null) {
							IEnumerable<IDataItem> visibleItemsInTransaction = TransactionHelper.PendingItems (child.Transaction);
							// Children of a parent without its own transaction are allowed to
							// share one transaction; it may be rolled back only if every pending
							// item in it is one of those children.
							IEnumerable<IDataItem> differingItems = visibleItemsInTransaction.Except (parent.Children);
							if (differingItems.Count () == 0) {
								tOut = child.Transaction;
								return true;
							} else 
								throw new ConflictingModificationException (item, differingItems.First ());
						}
					}
				}
				tOut = null;
				return false;
			} 
			else 
			{
				IEnumerable<IDataItem> visibleItemsInTransaction = TransactionHelper.PendingItems (t);
				// The transaction may hold this item alone; any other pending item makes rolling
				// it back unsafe, so that item is reported as the conflict.
				if (visibleItemsInTransaction.Count () <= 1 && visibleItemsInTransaction.Contains (item)) {
					tOut = t;
					return true;
				} else
					throw new ConflictingModificationException (item, visibleItemsInTransaction.Except (new IDataItem[]{ item }).First ());
			}
		}


		#endregion

		/// <summary>
		/// Determins if the item is read only or not
		/// </summary>
		/// <param name="environment">The enviromnet the item is presented in which gives context</param>
		/// <param name="item">The item which has eitherbeen locked or may be locked sometime in the future</param>
		public static bool IsReadOnly(this IDataPresentationEnvironment environment, IDataItem item)
		{
            // QTS-3344
            if (environment == null) throw new ArgumentNullException ("environment");
            if (item == null) throw new ArgumentNullException ("item");
            var injection = item as IInjection;
		    bool isInjection = injection != null;
            // Locks are checked first: a locked item, or an injection locked on its own, is
            // read-only whatever its context.
            if (item.Locked) return true;
            if (isInjection && injection.SingleInjectionLocked) return true;


			DataPresentationContextHelper helper = new DataPresentationContextHelper (environment.Context);

            ISequence environmentSequence = helper.CurrentSequence;
			if(environmentSequence != null)
			{
				// A signed sequence (submitted, reviewed or approved) is read-only in full.
				if (environmentSequence.ElectronicSignature.Status != SignatureStatus.None) return true;
                if (item is IChromatogram)
                {
                    // check if the chromatogram is editable, this may differ from the raw data status
                    // since it may be able to be edited again
                    // if this chromatogram is editable then we should be able to put it into edit mode so we should NEVER
                    // prompt to save as. This leaves the user with potential unsaved changes they were not told about.
                    // Return readonly and the the user will get the save as prompt...
                    var chromatogram = item as IChromatogram;
                    if (!chromatogram.IsEditable) return true;
                }
                else if (item is IProcessingMethod) 
				{//check if the method being viewed is a processing method and it belongs in a different sequence then it is readonly
					var method = item as IProcessingMethod;
				    // Processing methods are read-only when the sequence shows imported results or
				    // when the method belongs to another sequence.
				    if (environmentSequence.DisplayingImportedResults) return true;
					if (!ReferenceEquals (environmentSequence, method.Parent)) return true;
				}
                
                // Check for imported sequence. They are always read-only
                IRedirectInfo redirectInfo;
                if (environmentSequence.TryGetRedirectInfo(out redirectInfo) && redirectInfo.RequiresRedirection())
                    return true;

                // QBG-1056: A sequence being downloaded or uploaded to or from an instrument is read-only. environmentSequence.InstrumentUri
                // apparently does not indicate if a sequence is associated with an instrument
				if(environmentSequence.InstrumentUri != null && InstrumentAccess.TryFindInstrument (environmentSequence.InstrumentUri, out IInstrument instrument))
				{
                    // sequence owned by instrument
                    if (instrument.QueueItemsReady)
					{
						SafeBindingList<ISequenceQueueUiItem> queueItems = instrument.QueueItems;
                        ISequenceQueueUiItem queueItem = queueItems.FirstOrDefault( queueEntry => {return 
									queueEntry.SequenceUri.IsUriMatch (environmentSequence.Url) || 
									queueEntry.DownloadUri.IsUriMatch (environmentSequence.Url); });

                        // The queue item is matched on either its sequence URL or its download
                        // URL, so both the instrument-side and the downloaded copy are caught.
                        if(queueItem != null)
                        {
                            // Queue item found
                            if (queueItem.RunState == SequenceQueueItemState.Running || queueItem.RunState == SequenceQueueItemState.Finished)
                            {
                                // sequence is currently running or being downloaded
                                return true;
                            }


                        }
                        else if (redirectInfo != null && redirectInfo.OriginalUrl != null)
                        {
                            // no queue item found, but sequence has redirect info with an original url set. This implies that this sequence
                            // has imported into an instrument queue, but the user deleted the queue entry. Edits are not allowed unless undone
                            return true;
                        }
							

                    }
                    // If this is a downloaded sequence from an instrument, and the instrument is connected, EA needs the sequence to be
                    // read-only so that it can handle uploading
                    if (redirectInfo != null && redirectInfo.RedirectUrl != null && instrument.Connection == Progress.Ready)
                    {
                        // sequence is a downloaded copy of a sequence and instrument is connected
                        return true;
                    }
                }

            }
            else
			{
                // Injection is from an autoquant run, or a stand-alone calculation. This requires a special case because
                // this injection would be editable if a sequence is open, but since there is no sequence, it must be mark read only

                if (item is IChromatogram)
				{
				    // Without a sequence, chromatograms are always read-only.
				    return true;
				}
					
				if(item is IProcessingMethod && helper.CurrentInjectionQuery != null)
				{//check if the method being viewed is a processing method and there is an open injection query then it is readonly
					// otherwise UQ-731
					return true;
				}
            }

			return false;
		}

		private static void PrepareCopyItem (IDataItem item, Uri newItemUrl, IParentItem newParent, string newName, 
                                             IDataPresentationEnvironment environment)
		{
            // Overwriting the source itself or a modified sibling in the same parent is refused
            // before any change is made.
            if (ItemCache.Exists(newItemUrl))
            {
                IDataItem existingItemToOverwrite = ItemCache.GetItem(newItemUrl);

                if (existingItemToOverwrite == item)
                    throw new InvalidOperationException (Resources.ERR_CANNOT_OVERWRITE_SELF);

                if (existingItemToOverwrite.Parent == newParent && existingItemToOverwrite.Transaction != null)
				    throw new InvalidOperationException (string.Format(CultureInfo.CurrentCulture, 
                        Resources.ERR_OVERWRITE_MODIFIED_DATAITEM, existingItemToOverwrite.Name));
            }
            
            // The notification is sent only once the overwrite checks have passed.
            environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SavingItemAs, environment.ActiveObject, item));
		}
		
        private static IDataItem DoCopyItem(IDataItem item, Uri newItemUrl, IParentItem newParent, string newName, 
                                            IDataPresentationEnvironment environment, bool saveAs)
        {
            // An existing target is deleted under a lock before the copy, so the copy does not
            // collide with it.
            if (ItemCache.Exists(newItemUrl))
            {
                IDataItem existingItemToOverwrite = ItemCache.GetItem(newItemUrl);

                // Replacing an item locks it but it doesn't neccessarily have a context (e.g. when the item was in a report). It gives an assertion (QCHR-295)
                // Wrap the toBeRemoved item locking and deletion action with Associate to context / dissociate context to fix it.
                DoLockedAction(existingItemToOverwrite, existingItemToOverwrite.Delete);
            }

            // Save-as adds SaveAs to Overwrite; plain copies only overwrite.
            CopyOptions options = saveAs ? CopyOptions.Overwrite | CopyOptions.SaveAs : CopyOptions.Overwrite;
            return item.CopyTo(newParent, newName, options);
        }


        internal static void DoLockedAction(IDataItem dataItem, Action action)
        {
            try
            {
                // The lock is requested for this one item; any state other than held by this
                // instance or unlocked means someone else is editing it, and the action is not
                // run.
                LockingComponent.RequestLocks(null, new[] { dataItem });
                if (dataItem.LockStatus.CurrentState != LockableItemStates.LockedByCurrentInstance && dataItem.LockStatus.CurrentState != LockableItemStates.Unlocked)
                {
                    string errorText = dataItem.LockStatus.OtherInstance != null
                                        ? string.Format(CultureInfo.CurrentCulture, Properties.Resources.OtherInstanceEditedErrorText,
                                                        dataItem.Name, dataItem.LockStatus.OtherInstance.HostName.ToUpper(),
                                                        dataItem.LockStatus.OtherInstance.UserName)
                                        : string.Format(CultureInfo.CurrentCulture, Properties.Resources.CurrentInstanceEditedErrorText,
                                                        dataItem.Name);
                    throw new ConflictingModificationException(errorText);
                }
                action.Invoke();
            }
            finally
            {
                // Locks are released even when the action or the lock check throws.
                LockingComponent.ReleaseLocks(new[] { dataItem});
            }
        }

		private static string GetFileNameWithoutExtensionOf(Uri newItemUrl)
		{
			string path = newItemUrl.GetComponents(UriComponents.Path,UriFormat.Unescaped);
			string[] items = path.Split(new char[]{'\\','/'});
			return StripExtension(items[items.Length - 1]);
		}

		private static string StripExtension (string fileName)
		{
			int lastDotIndex = fileName.LastIndexOf('.');

			if (lastDotIndex < 0)
				return fileName;
			else
				return fileName.Substring (0, lastDotIndex);
		}

        /// <summary>
        /// Gets the supported database query for the current injection list.
        /// </summary>
        /// <param name="environment">Data presentation environment.</param>
        /// <returns>The supported database query.</returns>
        /// <returns>null if no query.</returns>
        public static ISupportDataBaseQuery GetOrCreateSupportDataBaseQueryForCurrentInjectionList(this IDataPresentationEnvironment environment)
        {
            ISupportDataBaseQuery supportDatabaseFilter = null;

            if (environment != null)
            {
                DataPresentationContextHelper helper = new DataPresentationContextHelper(environment.Context);

                IList<IInjection> currentInjectionList = helper.CurrentSampleList;

                // The sample list is used directly when it already supports queries; otherwise a
                // wrapper is built for lists outside a sequence, or the current sample's
                // containing list is used inside one. Null is returned when none applies.
                supportDatabaseFilter = currentInjectionList as ISupportDataBaseQuery;
                if (supportDatabaseFilter == null)
                {
                    if (helper.CurrentSequence == null)
                    {
                        if (currentInjectionList != null)
                        {
                            // In this case, the Injections in the currentInjectionList are not connected to a Sequence. This InjectionReportingList will hold
                            // the Injections in a Chromatogram and its corresponding methods. 
                            supportDatabaseFilter = new InjectionReportingList(currentInjectionList);
                        }
                    }
                    else
                    {
                        var currentInjection = helper.CurrentSample;
                        if (currentInjection != null)
                            supportDatabaseFilter = currentInjection.ContainingList as ISupportDataBaseQuery;
                    }
                }
            }

            return supportDatabaseFilter;
        }

        /// <summary>
        /// Assigns the processing method.
        /// </summary>
        /// <param name="environment">data presentation environment.</param>
        /// <param name="processingMethod">processing method to assign to an injection.</param>
        public static void AssignProcessingMethod(this IDataPresentationEnvironment environment, IProcessingMethod processingMethod)
        {
            if (environment == null)
                return;

            if (processingMethod == null)
                return;

            var helper = new DataPresentationContextHelper(environment.Context);
            var selectedInjection = helper.CurrentSample;
            var sequence = helper.CurrentSequence;

            // When no injection in the sequence has a method yet, the method is given to all of
            // them without asking.
            if (sequence.HasNoInjectionsWithProcessingMethodAssignments())
            {
                var injectionsThatNeedAssignment = sequence.GetAllInjectionsThatHaveNoProcessingMethodAssignments();
                injectionsThatNeedAssignment.AssignProcessingMethod(processingMethod);
                return;
            }

            using (var assignProcessingMethodToInjectionDlg = new AssignProcessingMethodToInjectionDialog(processingMethod, selectedInjection))
            {
                if (assignProcessingMethodToInjectionDlg.ShowDialog() == DialogResult.OK)
                {
                    var selectedOption = assignProcessingMethodToInjectionDlg.SelectedOption;
                    var parameters = new AssignProcessingMethodToInjectionParams(selectedOption, selectedInjection, sequence);
                    var injections = parameters.GetInjectionListForAssignmentsOptionsParams();
                    injections.AssignProcessingMethod(processingMethod);
                }
            }
        }

        /// <summary>
        /// Gets the data processing link sources.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="onlyVisibleObjects">if set to <c>true</c> [only visible objects].</param>
        /// <returns></returns>
        public static IEnumerable<ILinkSource> GetDataProcessingLinkSources(this IDataPresentationEnvironment environment, bool onlyVisibleObjects)
        {
            foreach (var category in environment.Categories)
            {
                // Only the first data-processing category is used; null is returned when there is
                // none.
                if (category is DataProcessingCategory dataProcessingCategory)
                    return dataProcessingCategory.GetLinkSources(onlyVisibleObjects);
            }
            return null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is autorepeat environment.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is autorepeat environment; otherwise, <c>false</c>.
        /// </value>
        public static bool IsAutorepeatEnvironment(this IDataPresentationEnvironment environment)
        {
            return environment is AutorepeatObjectDataEnvironment;
        }

        /// <summary>
        /// Returns the object from the current tree view that is a custom formula source.
        /// </summary>
        public static ICustomFormulaSource GetCustomFormulaSource(this IDataPresentationEnvironment environment)
        {
            var helper = new DataPresentationContextHelper(environment.Context);
            switch (environment.ActiveCategory.ObjectTypeID)
            {
                case "DataProcessing":
                    // The object type id is compared case-insensitively against
                    // "processingmethod".
                    var procMethodFormulaSource = string.Equals(environment.ActiveObject.ObjectTypeID, ProcessingMethodObjectTypeId,
                        StringComparison.OrdinalIgnoreCase);

                    if (procMethodFormulaSource)
                    {
                        return helper.CurrentProcessingMethod as ICustomFormulaSource;
                    }
                    return helper.CurrentDataPresentationLayout as ICustomFormulaSource;
                case "PrinterLayout":
                    return helper.CurrentReportDefinition as ICustomFormulaSource;
                case "SequenceEditor":
                    return helper.CurrentSequence as ICustomFormulaSource;
                default:
                    break;
            }

            return null;
        }

        private const string ProcessingMethodObjectTypeId = "processingmethod";

        internal static readonly InstrumentAccess InstrumentAccess = new InstrumentAccess();

        /// <summary>
        /// Adds the items in the list of injections of the sequence as concentration levels of the processing method.
        /// </summary>
        /// <returns>true if at least one concentration level has been added to the given processing method, false otherwise.</returns>
        public static bool AddConcentrationLevelsOfSequence(this IProcessingMethod procMethod)
        {
            var conLevelAdded = false;

            // Only methods that belong to a sequence get levels; for any other parent the result
            // is false.
            if (procMethod.Parent is ISequence sequence)
            {
                var injections = sequence.Injections;
                foreach (var injection in injections)
                {
                    // the method of the sequence are in the list of methods that belong to the processing method
                    if (!String.IsNullOrEmpty(injection.ProcessingMethodName)&& sequence.ProcessingMethods.ContainsKey(injection.ProcessingMethodName))
                    {
                        // the injection must be a sampleinjection and its processing method must the method to update
                        // conditional injections are automatically processkled by another injection, so they cannot change the list of concentration levels
                        if (injection.ProcessingMethod == procMethod)
                        {
                            // The |= keeps true once any injection has added a level, while still
                            // visiting every injection.
                            conLevelAdded |= AddConcentrationLevelOfInjection(injection, procMethod);
                        }
                    }
                }
            }
            return conLevelAdded;
        }

        private static bool AddConcentrationLevelOfInjection(IInjection injection, IProcessingMethod procMethod)
        {
            var conLevelAdded = false;
            var conLevels = procMethod.Components.ConcentrationLevelCollection;

            // An empty level is skipped, and a short name that already exists is not added again,
            // so the same name appearing on several injections produces one level.
            var conc = injection.ConcentrationLevel.Value;
            if (!String.IsNullOrEmpty(conc))
            {
                var result = conLevels.GetByShortName(conc);
                // no concentration fitting to this injection exists in the method
                if (result == null)
                {
                    // The level's text is used as both its short name and its full name.
                    conLevels.Add(conc, conc);
                    conLevelAdded = true;
                }
            }

            return conLevelAdded;
        }

        /// <summary>
        /// Creates a notification that QCHR-2798 is active.
        /// </summary>
        public static Guid ShowConcentrationLevelUpdateNotification(this IDataPresentationEnvironment environment)
        {
            // Guid.Empty is returned when there is no environment or message bar, meaning no
            // message was added.
            var ret = Guid.Empty;
            if (environment != null)
            {
                if (environment.FrameControls.MessageBarController != null)
                    ret =
                        environment.FrameControls.MessageBarController.AddMessage(Properties.Resources.ConcentrationLevelUpdateNotification,
                                                                                             MessageImportance.Low);
            }
            return ret;
        }

        /// <summary>
        /// Show properties dialog
        /// </summary>
        /// <remarks>Shows Studio Properties (old name Extension property page) </remarks>
        /// <param name="contentPageIndex">The 0-index of the content page to display in properties dialog, or -1 to show default page</param>
        public static void ShowStudioPropertiesDialog (this IDataPresentationEnvironment environment, int contentPageIndex = -1)
        {
            if (environment == null)
                throw new ArgumentNullException(nameof(environment));

            var propertyWindow = environment.PropertyWindow;
            if (propertyWindow != null && propertyWindow.HasWindow)
            {
                // set active page, if that page exists (indexes as in Designer)
                if (contentPageIndex >= 0 && propertyWindow.Content != null && propertyWindow.Content.NumberOfPages > contentPageIndex)
                {
                    propertyWindow.ActivePage = contentPageIndex;
                }
                propertyWindow.Visible = true;
            }
        }
    }
}
