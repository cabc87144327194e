using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
	/// <summary>
	/// This static class is used to integrate the <see cref="FrameTransactionContext"/> into the system. It is a alternative way for
	/// for the Item owner to create the corresponding <see cref="FrameTransactionContext"/>.
	/// It keeps track of required <see cref="FrameTransactionContext"/> and is capable of save, rollback errors on both items and
	/// transactions.
	/// </summary>
	public static class DataTransactionContext
	{

		#region Link Id

		/// <summary>
		/// Link Id for reloading stale data.
		/// </summary>
		public const string ReloadLinkId = "ReloadStaleData";

		#endregion

		#region TxContextInfo

		private class TxContextInfo
		{
			public Collection<object> Owners
			{
				get { return m_Owners; }
			}

			public FrameTransactionContext FrameTxContext
			{
				get { return m_FrameTxContext; }
			}

			private FrameTransactionContext m_FrameTxContext;

			private Collection<object> m_Owners = new Collection<object>();

			public TxContextInfo(FrameTransactionContext context, object owner)
			{
				m_FrameTxContext = context;
				m_Owners.Add(owner);
			}

		}

		#endregion

		private static Dictionary<IDataItem, TxContextInfo> m_DataTxContext = new Dictionary<IDataItem,TxContextInfo>();

		/// <summary>
		/// Closes a context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="owner">The owner.</param>
		public static void CloseContext(this FrameTransactionContext context, object owner)
		{
			// Only the first entry that uses this context is handled. The loop breaks right after
			// Remove, so the dictionary is never enumerated after it has been changed.
			foreach (KeyValuePair<IDataItem, TxContextInfo> pair in m_DataTxContext)
			{
				if (pair.Value.FrameTxContext == context)
				{
					if (pair.Value.Owners.Contains(owner))
						pair.Value.Owners.Remove(owner);

					// When the last owner leaves, the context is taken off the global
					// multi-context and forgotten.
					if (pair.Value.Owners.Count == 0)
					{
						UninstallTransaction(pair.Value.FrameTxContext);
						m_DataTxContext.Remove(pair.Key);
					}

					break;
				}
			}
		}

		private static void UninstallTransaction(FrameTransactionContext frameTransactionContext)
		{
			// If the global context is not a MultiTransactionContext, nothing is uninstalled.
			MultiTransactionContext multiTransMgr = ItemCache.TransactionContext as MultiTransactionContext;
			if (multiTransMgr != null)
				multiTransMgr.RemoveSubTransactionContext(frameTransactionContext);
		}



		/// <summary>
		/// Get if the specified items can be performed with the specified action base on the locked-down state of the items.
		/// </summary>
		/// <param name="dataItems"></param>
		/// <param name="action"></param>
		/// <returns></returns>
		public static CanPerformResult CanPerform(this IEnumerable<IDataItem> dataItems, DataItemAction action)
		{
			if (dataItems == null)
			{
				throw new ArgumentNullException("dataItems");
			}

			LockedDownState lockedDownState = LockedDownState.None;
			foreach (IDataItem item in dataItems)
			{
				IFolder folder;
				// For folders, cached contexts and pending transactions are checked first; the
				// slower server query runs only if they find nothing.
				if ((folder = item as IFolder) != null)
				{
					lockedDownState = IsFolderLockedDown(folder, action);
					if (lockedDownState == LockedDownState.None)
					{
						lockedDownState = QueryFolderLockedDown(folder, action);
					}
				}
				else
				{
					lockedDownState = IsDataItemLockedDown(item, action);
				}

				// Any locked down, stop scaning
				if (lockedDownState != LockedDownState.None)
				{
					break;
				}
			}

			if (lockedDownState == LockedDownState.None)
			{
				return new CanPerformResult();
			}
			else
			{
				return new CanPerformResult(lockedDownState, GetLockedDownReason(lockedDownState, action, dataItems.ToArray()));
			}
		}

		/// <summary>
		/// Get if the specified data item can be performed with the specified action base on the locked-down state of the item.
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="action"></param>
		/// <returns></returns>
		public static CanPerformResult CanPerform(this IDataItem dataItem, DataItemAction action)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException("dataItem");
			}
			LockedDownState lockedDownState;

			IFolder folder;
			if ((folder = dataItem as IFolder) != null)
			{
				lockedDownState = IsFolderLockedDown(folder, action);
				if (lockedDownState == LockedDownState.None)
				{
					lockedDownState = QueryFolderLockedDown(folder, action);
				}

			}
			else
			{
				lockedDownState = IsDataItemLockedDown(dataItem, action);
			}

			if (lockedDownState == LockedDownState.None)
			{
				return new CanPerformResult();
			}
			else
			{
				return new CanPerformResult(lockedDownState, GetLockedDownReason(lockedDownState, action, dataItem));
			}
		}

		private static LockedDownState IsDataItemLockedDown(IDataItem dataItem, DataItemAction action)
		{
			LockedDownState lockedDownState = LockedDownState.None;
			if ((action == DataItemAction.Move) ||
				(action == DataItemAction.Restructure) ||
				(action == DataItemAction.Permanent) ||
				(action == DataItemAction.Delete) ||
				(action == DataItemAction.Rename))
			{
				TxContextInfo contextInfo = GetContextInfo(dataItem);

				if (contextInfo != null)
				{
					// Two or more owners, or any owner hosted in a DataPresentationRibbonForm,
					// means another window holds the item, so it counts as in use even if it is
					// unmodified.
					if (contextInfo.Owners.Count > 1 || contextInfo.Owners.Any(owner => IsStudioForm(owner)))
					{
						lockedDownState = LockedDownState.InUse;
					}
					else if (action != DataItemAction.Rename // allow rename to proceed for modified item
						&& contextInfo.FrameTxContext.SaveableState.State.HasFlag(ModificationState.Modified)
						&& contextInfo.FrameTxContext.AllModifiedDataItems.Contains(dataItem))
					{
						// If deleting a modified query then proceed, the modifications will be forgotten
						IInjectionQueryDataItem query = dataItem as IInjectionQueryDataItem;
						// Deleting a modified temporary query is allowed because its pending
						// changes are simply dropped.
						if (action != DataItemAction.Delete || query == null || !InjectionQueryHelper.IsTemporaryQuery(query))
							lockedDownState = LockedDownState.DataModified;
					}
				}
				else if (ItemCache.TransactionContext.HasTransactionContext(dataItem))
				{
					lockedDownState = LockedDownState.InUse;
				}
			}

			//If sequence is not be locked down by others, check sequence specific locked down state
			if (lockedDownState == LockedDownState.None)
			{
				ISequence sequence = dataItem as ISequence;
				if (sequence != null)
				{
					lockedDownState = IsSequenceLockedDown(sequence, action);
				}
			}
			return lockedDownState;
		}

		private static bool IsStudioForm(object owner)
		{
			Control control = owner as Control;
			if (control == null)
			{
				return false;
			}

			var form = control.FindForm();
			return form is DataPresentationRibbonForm;
		}

		private static LockedDownState IsFolderLockedDown(IFolder folder, DataItemAction action)
		{
			LockedDownState lockedDownState = LockedDownState.None;
			if ((action == DataItemAction.Move) ||
				(action == DataItemAction.Restructure) ||
				(action == DataItemAction.Permanent) ||
				(action == DataItemAction.Delete) ||
				(action == DataItemAction.Rename))
			{
				// Check if any descendant data item is locked down. 
				// At here we only check the items which already be cached in the current client because checking all descendant items will cause lots of retrieves and make below the logic very slow.
				// The operation on folder will be ignored if any descendant is changed by other client.
				if (folder.HasAccess() && folder.Children.Count > 0)
				{
					foreach (KeyValuePair<IDataItem, TxContextInfo> pair in m_DataTxContext)
					{
						// check if any opened context list in context collection is a folder's children or not.
						if (IsDescendantItem(folder, pair.Key))
						{
							lockedDownState = IsDataItemLockedDown(pair.Key, action);
							if (lockedDownState != LockedDownState.None)
								break;
						}
					}

					if (lockedDownState == LockedDownState.None)
					{
						// check if any items locked by programmatically transactions
						foreach (Transaction pending in TransactionHelper.PendingTransactions)
						{
							var pendings = TransactionHelper.PendingItems(pending);
							Func<IDataItem, bool> isDescendantItem = (item) => IsDescendantItem(folder, item);
							if (pendings.Any(isDescendantItem))
							{
								lockedDownState = LockedDownState.DataModified;
								break;
							}
						}
					}
				}
			}
			return lockedDownState;
		}

		private static LockedDownState QueryFolderLockedDown(IFolder folder, DataItemAction action)
		{
			LockedDownState lockedDownState = LockedDownState.None;
			// Check if opening/moving/deleting/renaming any update-able sequence-specific object.
			// Use the DataSource directly to avoid the extra retrievals, this is a very time consuming operation
			IInjectionQueryDataModel queryModel = new InjectionQueryDataModel(LogicalOperator.And);

			if (folder is ISubFolder)
			{
				// Move a folder. Should check if any children sequence is updated
				IInjectionQueryRule parentFolderRule = new InjectionQueryRule(RuleType.Sequence, "seqfolder", ComparisonOperator.Equal);
				string parentFolderValue = folder.Url.ToString().Replace(folder.DataSource.Url.ToString(), String.Empty).TrimStart('/');
				parentFolderRule.Values.AssignValues(parentFolderValue);
				IInjectionQueryRule parentFolderRuleChild = new InjectionQueryRule(RuleType.Sequence, "seqfolder", ComparisonOperator.StartsWith);
				parentFolderRuleChild.Values.AssignValues(parentFolderValue + "/");
				parentFolderRule.Children.Add(parentFolderRuleChild);
				queryModel.QueryRules.Add(parentFolderRule);
			}

			// Check running injections
			IInjectionQueryRule statusRule = new InjectionQueryRule(RuleType.Injection, "injstatus", ComparisonOperator.Equal);
			statusRule.Values.AssignValues(InjectionStatus.Running);

			// Check downloaded sequences
			IInjectionQueryRule redirectRule = new InjectionQueryRule(RuleType.Sequence, "seqredirecturl", ComparisonOperator.NotEmpty);
			statusRule.Children.Add(redirectRule);

			if (action == DataItemAction.Delete)
			{
				// For deleting case, also check the signature status and the single injection lock
				IInjectionQueryRule signStatusRule = new InjectionQueryRule(RuleType.Sequence, "seqsignstatus", ComparisonOperator.NotEqual);
				signStatusRule.Values.AssignValues(SignatureStates.None);
				statusRule.Children.Add(signStatusRule);

				IInjectionQueryRule singleLockRule = new InjectionQueryRule(RuleType.Injection, "injlocked", ComparisonOperator.Equal);
				singleLockRule.Values.AssignValues(1);
				statusRule.Children.Add(singleLockRule);
			}

			queryModel.QueryRules.Add(statusRule);

			// A failing query is ignored, so the folder is reported as not locked down.
			try
			{
				var query = new Mivotor.Chromeleon.Data.InjectionQuery();
				IEnumerable<IInjection> injections = query.Execute(queryModel, null, folder.DataSource);
				if (injections != null)
				{
					foreach (IInjection injection in injections)
					{
						//Check Running State
						if (injection.Status.Value == (int)InjectionStatus.Running)
						{
							lockedDownState = LockedDownState.SequenceRunning;
						}
						//Check Single Injection Lock
						else if (action == DataItemAction.Delete && injection.SingleInjectionLocked)
						{
							lockedDownState = LockedDownState.InjectionsLocked;
						}
						else if (injection.Sequence != null)
						{
							lockedDownState = IsSequenceLockedDown(injection.Sequence, action);
						}

						// Already a locked-down state
						if (lockedDownState != LockedDownState.None)
							break;
					}
				}
			}
			catch
			{
				// Just ignore failure
			}

			return lockedDownState;
		}

		private static LockedDownState IsSequenceLockedDown(ISequence sequence, DataItemAction action)
		{
			// Check DownloadStatus
			IRedirectInfo downloadInfo;
			// A downloaded sequence is blocked for every action, including Copy.
			if (sequence.TryGetRedirectInfo(out downloadInfo) && (downloadInfo.RedirectUrl != null || downloadInfo.OriginalUrl != null))
			{
				return LockedDownState.SequenceDownloaded;
			}

			try
			{
				// Armed injections also count as running; see IsSequenceRunning.
				if (IsSequenceRunning(sequence))
				{
					return LockedDownState.SequenceRunning;
				}

				//Check Signature
				if (action != DataItemAction.Copy &&
					 action != DataItemAction.Permanent &&
					 action != DataItemAction.Restructure &&
					 sequence.ElectronicSignature != null &&
					 sequence.ElectronicSignature.Status != SignatureStatus.None)
				{
					return LockedDownState.SequenceSigned;
				}

				//Check all injection locked state.
				if (action == DataItemAction.Delete)
				{
					if (sequence.Injections.Any<IInjection>(injection => injection.SingleInjectionLocked))
						return LockedDownState.InjectionsLocked;
				}
			}
			catch
			{
				// Just ignore failure
			}
			return LockedDownState.None;
		}

		/// <summary>
		/// Expects a locked-down state and at least one item; NoLockedDown throws. A folder or more
		/// than one item picks the plural message.
		/// </summary>
		private static string GetLockedDownReason(LockedDownState lockedDownState, DataItemAction action, params IDataItem[] dataItems)
		{
			string actionString = EnumHelper.GetEnumDescription(action);

			string item;
			switch (lockedDownState)
			{
				case LockedDownState.InUse:
					item = (dataItems.Length > 1 || dataItems.First() is IFolder) ? Resources.MSG_MULTIPLE_DATAITEMS_INUSE : Resources.MSG_SINGLE_DATAITEM_INUSE;
					break;
				case LockedDownState.DataModified:
					item = (dataItems.Length > 1 || dataItems.First() is IFolder) ? Resources.MSG_MULTIPLE_DATAITEMS_MODIFIED : Resources.MSG_SINGLE_DATAITEM_MODIFIED;
					break;
				case LockedDownState.SequenceDownloaded:
					item = (dataItems.Length > 1 || dataItems.First() is IFolder) ? Resources.MSG_MULTIPLE_SEQUENCES_DOWNLOADED : Resources.MSG_SINGLE_SEQUENCE_DOWNLOADED;
					break;
				case LockedDownState.SequenceRunning:
					item = (dataItems.Length > 1 || dataItems.First() is IFolder) ? Resources.MSG_MULTIPLE_SEQUENCES_RUNNING : Resources.MSG_SINGLE_SEQUENCE_RUNNING;
					break;
				case LockedDownState.SequenceSigned:
					item = (dataItems.Length > 1 || dataItems.First() is IFolder) ? Resources.MSG_MULTIPLE_SEQUENCES_SIGNED : Resources.MSG_SINGLE_SEQUENCE_SIGNED;
					break;
				case LockedDownState.InjectionsLocked:
					item = (dataItems.Length > 1 || dataItems.First() is IFolder) ? Resources.MSG_MULTIPLE_SEQUENCES_LOCKED_INJECTIONS : Resources.MSG_SINGLE_SEQUENCE_LOCKED_INJECTIONS;
					break;
				default:
					throw new InvalidOperationException(lockedDownState.ToString());
			}
			return string.Format(CultureInfo.CurrentCulture, Resources.MSG_DATAITEM_LOCKED_DOWN_REASON, actionString, item);
		}

		private static bool IsDescendantItem(IParentItem parentItem, IDataItem childItem)
		{
			// Walks the parent chain upward from the child's parent, so an item is never its own
			// descendant.
			var test = childItem.Parent;
			while (test != null)
			{
				var notNull = test;
				if (notNull == parentItem)
				{
					return true;
				}
				test = notNull.Parent;
			}
			return false;
		}

		/// <summary>
		/// Checks if the containing transaction of specified container <see cref="IDataItem"/> is modified or not.
		/// If true, also means the most of the contained data items are modified.
		/// </summary>
		/// <param name="contextDataItem">The container <see cref="IDataItem"/> as transaction context</param>
		/// <returns>true when there is any modified data item.</returns>
		public static bool IsTransactionContextModified(this IDataItem contextDataItem)
		{
			if (contextDataItem == null)
				throw new ArgumentNullException("contextDataItem");

			FrameTransactionContext context = GetFrameTransactionContext(contextDataItem);

			if (context == null)
				return false;

			// Count() enumerates all modified items; true when at least one exists.
			return context.AllModifiedDataItems.Count() > 0;
		}

		/// <summary>
		/// Rollbacks all transactions in the open transaction context.
		/// </summary>
		/// <param name="dataItem">he data item whose transaction context will be rollback.</param>
		public static void RollbackAllItems(IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("contextDataItem");

			FrameTransactionContext context = GetFrameTransactionContext(dataItem);
			if (context != null)
			{
				try
				{
					context.RollbackAllOpenTransactions();
				}
				catch (Exception ex)
				{
					ChromeleonExceptionHandler.ReportError(ex);
				}
			}
		}

		/// <summary>
		/// Checks wheather the specified item or any contained item is modified or not.
		/// </summary>
		/// <param name="dataItem">The container <see cref="IDataItem"/>.</param>
		/// <returns>true if the specified data item or any contained data item is modified.</returns>
		public static bool ContainsModifications(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			IParentItem parentItem = dataItem as IParentItem;
			// Matches the item itself or, for containers, any descendant that is pending in any
			// open transaction.
			return TransactionHelper.PendingTransactions.Any((transaction) =>
				TransactionHelper.PendingItems(transaction).Any(item =>
					item == dataItem ||
					(parentItem != null && IsDescendantItem(parentItem, item))));
		}

		/// <summary>
		/// Gets the operation type of a <see cref="IDataItem"/>.
		/// </summary>
		/// <param name="dataItem">The data item.</param>
		/// <returns>a <see cref="DataItemOperationType"/> value.</returns>
		public static DataItemOperationType GetOperationType(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			FrameTransactionContext context = GetFrameTransactionContext(dataItem);
			// Unknown when no context covers the item or the item has no transaction of its own.
			if (context == null || context.ItemTransactions.ContainsKey(dataItem) == false)
				return DataItemOperationType.Unknown;

			return context.ItemTransactions[dataItem].OperationType;
		}

		/// <summary>
		/// Sets the operation type of the data item.
		/// </summary>
		/// <param name="dataItem">The data item.</param>
		/// <param name="operationType">Type of the operation type.</param>
		public static void SetOperationType(this IDataItem dataItem, DataItemOperationType operationType)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			FrameTransactionContext context = GetFrameTransactionContext(dataItem);
			FrameTransaction transaction;
			// Does nothing when the item has no transaction.
			if (context != null && context.ItemTransactions.TryGetValue(dataItem, out transaction))
			{
				transaction.OperationType = operationType;
			}
		}

		internal static FrameTransactionContext GetFrameTransactionContext(this IDataItem dataItem)
		{
			TxContextInfo txInfo = GetContextInfo(dataItem);
			if (txInfo == null)
			{
				return null;
			}

			return txInfo.FrameTxContext;
		}

		internal static IEnumerable<object> FindModificationOwners(IEnumerable<IDataItem> dataItems)
		{
			List<Control> result = new List<Control>();
			foreach (var item in dataItems)
			{
				var txInfo = GetContextInfo(item);
				if (txInfo != null)
				{
					result.AddRange(txInfo.Owners.OfType<Control>().Except(result));
				}
			}

			// If one of the owners is hosted in the active window's top-level owner form, only
			// that owner is returned; otherwise all owners are.
			var activeForm = Form.ActiveForm;
			if (activeForm != null && result.Count > 0)
			{
				if (activeForm.Owner != null)
				{
					// Climb to the top of the owner chain, so a dialog opened from a studio window
					// maps back to that window.
					var root = activeForm;
					while (root != null)
					{
						if (root.Owner == null)
						{
							activeForm = root;
							break;
						}
						root = root.Owner;
					}
				}
				// SingleOrDefault throws if two owners sit on the same form.
				var top = result.SingleOrDefault(control => control.FindForm() == activeForm);
				if (top != null)
				{
					return new object[] { top };
				}
			}

			return result.OfType<object>();
		}


		private static TxContextInfo GetContextInfo(IDataItem dataItem)
		{
			// Lookup order: the item itself, then the nearest ancestor that owns a context, then
			// any context that lists the item among its modified items.
			TxContextInfo txInfo = m_DataTxContext.ContainsKey(dataItem) ? m_DataTxContext[dataItem] : null;
			if (txInfo == null)
			{
				IParentItem parent = dataItem.Parent;
				while (parent != null)
				{
					IDataItem parentItem = parent;
					if (m_DataTxContext.ContainsKey(parentItem))
					{
						txInfo = m_DataTxContext[parentItem];
						break;
					}
					parent = parentItem.Parent;
				}
				// Continue querying all containing transaction contexts
				if (txInfo == null)
				{
					// This scan also finds items that were edited through a context opened on an
					// unrelated container.
					foreach (var item in m_DataTxContext.Values)
					{
						if (item.FrameTxContext.AllModifiedDataItems.Contains(dataItem))
						{
							txInfo = item;
							break;
						}
					}
				}
			}

			return txInfo;
		}

		private static bool IsSequenceRunning(ISequence sequence)
		{
			if (sequence == null)
				return false;
			return sequence.Injections.Any<IInjection>(injection => injection.Status.Value == (int)InjectionStatus.Preparing || injection.Status.Value == (int)InjectionStatus.Running);
		}

		/// <summary>
		/// Returns the number of other clients that own a given item
		/// </summary>
		/// <param name="item"></param>
		public static int OpenCount(this IDataItem item)
		{
			if (m_DataTxContext.ContainsKey(item))
				return m_DataTxContext[item].Owners.Count;
			return 0;
		}

		/// <summary>
		/// Get the transaction context if the data item contains modifications.
		/// </summary>
		/// <param name="item">Confirm if the data item contains any modified data items;</param>
		/// <returns>Transaction context (might be null).</returns>
		public static FrameTransactionContext GetTxContext(this IDataItem item)
		{
			if (m_DataTxContext.ContainsKey(item))
				return m_DataTxContext[item].FrameTxContext;

			return null;
		}


		/// <summary>
		/// Creates the <see cref="FrameTransactionContext"/>, install it into current <see cref="MultiTransactionContext"/> and associate it to the specified data item.
		/// This method should only be used to create <see cref="FrameTransactionContext"/> for specific owner, other wise use OpenTxContext.
		/// </summary>
		/// <param name="item">The data item this <see cref="FrameTransactionContext"/> is going to associate with.</param>
		/// <param name="owner">The owner of the new <see cref="FrameTransactionContext"/>.</param>
		/// <returns>a new created <see cref="FrameTransactionContext"/>.</returns>
		/// <exception cref="InvalidOperationException">Thrown if the current transaction context is not a <see cref="MultiTransactionContext"/>.</exception>
		public static FrameTransactionContext CreateTxContext(this IDataItem item, object owner)
		{
			// Contexts can only be installed into a MultiTransactionContext.
			MultiTransactionContext multiTransMgr = ItemCache.TransactionContext as MultiTransactionContext;
			if (multiTransMgr == null)
			{
				throw new InvalidOperationException();
			}

			FrameTransactionContext context = new FrameTransactionContext(item);
			multiTransMgr.AddSubTransactionContext(context);

			// cleanup zombie transaction contexts based on redirect url
			foreach (var pair in m_DataTxContext.ToList())
			{
				IRedirectInfo redirectInfo;
				if (pair.Key != null && pair.Value != null && pair.Value.FrameTxContext != null
					&& pair.Value.Owners.Contains(owner)
					&& pair.Key.TryGetRedirectInfo(out redirectInfo)
					&& ((redirectInfo.OriginalUrl != null && UriHelper.IsUriMatch(redirectInfo.OriginalUrl, item.Url))
					|| (redirectInfo.RedirectUrl != null && UriHelper.IsUriMatch(redirectInfo.RedirectUrl, item.Url))))
				{
					pair.Value.FrameTxContext.CloseContext(owner);
				}
			}

			TxContextInfo txInfo = new TxContextInfo(context, owner);
			// Overwrites any earlier entry for the item, and that entry's owners are lost.
			m_DataTxContext[item] = txInfo;
			return context;
		}

		/// <summary>
		/// Open a ongoing <see cref="FrameTransactionContext"/> and add the owner to it. Returns null if it does not exist.
		/// </summary>
		/// <param name="item">The data item the <see cref="FrameTransactionContext"/> is associated with.</param>
		/// <param name="owner">The owner.</param>
		/// <returns><see cref="FrameTransactionContext"/></returns>
		public static FrameTransactionContext OpenTxContext(this IDataItem item, object owner)
		{
			// Adding the same owner twice has no effect.
			if (m_DataTxContext.ContainsKey(item))
			{
				TxContextInfo txInfo = m_DataTxContext[item];
				if (!txInfo.Owners.Contains(owner))
					txInfo.Owners.Add(owner);

				return txInfo.FrameTxContext;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Used to do save dialog with one data item.
		/// </summary>
		/// <param name="context">The TxContext this data item associated with.</param>
		/// <param name="closingWindow">Indicate wheather show the save dialog for closing window</param>
		/// <param name="showMessageIfNothingToSave">Indicate wheather need show the information message if there is nothing to save.</param>
		/// <returns>True if the data item has been saved successfully.</returns>
		public static bool DoSaveDialog(this FrameTransactionContext context, bool closingWindow, bool showMessageIfNothingToSave)
		{
			return DoSaveDialog(context, closingWindow, showMessageIfNothingToSave, null, null);
		}

		/// <summary>
		/// Used to do save dialog with one data item.
		/// </summary>
		/// <param name="context">The TxContext this data item associated with.</param>
		/// <param name="closingWindow">Indicate wheather show the save dialog for closing window</param>
		/// <param name="showMessageIfNothingToSave">Indicate wheather need show the information message if there is nothing to save.</param>
		/// <param name="icon"> Icon to be displayed by the save dialog.</param>
		/// <returns>True if the data item has been saved successfully.</returns>
		public static bool DoSaveDialog(this FrameTransactionContext context, bool closingWindow, bool showMessageIfNothingToSave, Icon icon)
		{
			return DoSaveDialog(context, closingWindow, showMessageIfNothingToSave, icon, null);
		}

		/// <summary>
		/// Used to do save dialog with one data item.
		/// </summary>
		/// <param name="context">The TxContext this data item associated with.</param>
		/// <param name="closingWindow">Indicate wheather show the save dialog for closing window</param>
		/// <param name="showMessageIfNothingToSave">Indicate wheather need show the information message if there is nothing to save.</param>
		/// <param name="icon"> Icon to be displayed by the save dialog.</param>
		/// <param name="environmentState">Instance of environment state to be set to EnvironmentState.StudioClosing when the window is closing.</param>
		/// <returns>True if the data item has been saved successfully.</returns>
		public static bool DoSaveDialog(this FrameTransactionContext context, bool closingWindow, bool showMessageIfNothingToSave, Icon icon, IDataPresentationEnvironmentState environmentState)
		{
			List<IDataItem> modifiedDataItems = new List<IDataItem>(context.AllModifiedDataItems);

			ISequence sequence = context.DataItem as ISequence;
			// A read-only sequence cannot be saved, so its changes are rolled back after an error
			// message.
			var sequenceRO = (sequence != null) && sequence.IsReadOnly(null, null);

			// True when every modified item is a layout; also true when nothing is modified.
			var layoutOnly = context.AllModifiedDataItems.Any(item => !(item is IDataPresentationLayout)) == false;
			
			// Nothing is modified, the sequence is read-only, the window is closing with only
			// layout changes, or the data source is an instrument: changes are discarded without a
			// prompt and true is returned.
			if (modifiedDataItems.Count == 0 || sequenceRO ||
				(closingWindow &&
				layoutOnly) ||
				(context.DataItem.DataSource != null &&
				context.DataItem.DataSource.Type == DataSourceType.Instrument) )
			{
				if (modifiedDataItems.Count > 0)
				{
					try
					{
						if (sequenceRO)
						{
							MessageBox.Show(Resources.MSG_SEQUENCE_READONLY_SAVE, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

						// The studio-closing state is set before the rollback so that the handlers
						// it triggers can see it.
						if (closingWindow && environmentState != null)
							environmentState.EnvironmentState = EnvironmentState.StudioClosing;
						context.RollbackAllOpenTransactions();
					}
					catch (Exception ex)
					{
						ChromeleonExceptionHandler.ReportError(ex);
					}
				}

				if (showMessageIfNothingToSave)
					MessageBox.Show(Resources.MSG_NOTHING_TO_SAVE, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

				return true;
			}

			using (FullSaveDialog dialog = closingWindow ?
				new FullSaveDialog(context, environmentState): new FullSaveDialog(context))
			{
				// Set dialog icon
				if (closingWindow && icon != null)
					dialog.Icon = icon;

				// A count of 1 means this window is the only owner, so the normal save title is
				// used and a temporary query can be removed on close.
				int count = context.DataItem.OpenCount();

				// set the title of the dialog, if it is close data item, we need display the save question.
				if (count == 1)
					dialog.Text = Resources.TITLE_SAVE_NORMAL;

				// if user clicked cancel button
				if (dialog.ShowDialog() != DialogResult.Cancel)
				{
					// If user click OK or Yes button after delete data item in a normal close dialog
					// because nobody has the data item opened, we should remove the temporary query.
					if (closingWindow && count == 1)
					{
						var query = context.DataItem as InjectionQueryDataItem;
						if (query != null && InjectionQueryHelper.IsTemporaryQuery(query))
						{
							RollbackAllItems(query);
							InjectionQueryHelper.DeleteTemporaryQuery(query);
						}
					}
				}
			}

			// Success means nothing is left modified, whether it was saved or discarded in the
			// dialog.
			modifiedDataItems = new List<IDataItem>(context.AllModifiedDataItems);
			return modifiedDataItems.Count < 1;
		}

		/// <summary>
		/// If there is any modified data item in specified data item's transaction context, the user will receive a message box.
		/// </summary>
		/// <param name="dataItem">The base data item used to find the <see cref="FrameTransactionContext"/></param>
		/// <param name="progressHost">a control handle used to display progress window</param>
		public static void DoSaveAll(IDataItem dataItem, Control progressHost)
		{
			DoSaveAll(dataItem, false, progressHost);
		}

		/// <summary>
		/// If there is any modified data item in specified data item's transaction context, the user will receive a message box.
		/// </summary>
		/// <param name="dataItem">The base data item used to find the <see cref="FrameTransactionContext"/></param>
		/// <param name="showMessageIfNothingToSave">indicate wheather show the message if nothing to be saved.</param>
		/// <param name="progressHost">a control handle used to display progress window</param>
		public static void DoSaveAll(IDataItem dataItem, bool showMessageIfNothingToSave, Control progressHost)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			FrameTransactionContext context = GetFrameTransactionContext(dataItem);
			if (context != null)
				DoSaveAll(context, showMessageIfNothingToSave, progressHost);
		}

		/// <summary>
		/// If there is any modified data item in specified data item's transaction context, the user will receive a message box.
		/// </summary>
		/// <param name="context">The transaction context which has modified data items.</param>
		/// <param name="showMessageIfNothingToSave">indicate wheather show the message if nothing to be saved.</param>
		/// <param name="progressHost">used to display progress dialog while saving, this parameter can be null if no need to display progress dialog.</param>
		/// <returns>True if all the data item has been saved successfully.</returns>
		public static bool DoSaveAll(this FrameTransactionContext context, bool showMessageIfNothingToSave, Control progressHost)
		{
			try
			{
				List<IDataItem> modifiedDataItems = new List<IDataItem>(context.AllModifiedDataItems);
				if (modifiedDataItems.Count < 1)
				{
					if (showMessageIfNothingToSave)
						MessageBox.Show(Resources.MSG_NOTHING_TO_SAVE, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

					return true;
				}

				var sequence = context.DataItem as ISequence;
				// A locked sequence skips this read-only check.
				if (sequence != null && !sequence.Locked && sequence.IsReadOnly(null, null))
				{
					// should never be marked "read only" on server anyway, but if true we stop with error
					MessageBox.Show(Resources.MSG_SEQUENCE_READONLY_SAVE, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					try
					{
						context.RollbackAllOpenTransactions();
					}
					catch (Exception ex)
					{
						ChromeleonExceptionHandler.ReportError(ex);
					}
					return false;
				}

				// Saving idle injections removes their raw data, so the user must confirm it, with
				// Cancel as the default button. Without the privilege no prompt is shown.
				if (context.HasIdleInjectionsWithRawData && sequence != null && AccessCheck.HasPrivilege(sequence, "ModifyFinishedInjectionStatus"))
				{
					DialogResult dr = MessageBox.Show(Resources.MSG_CONFIRM_DELETE_RAW_DATA, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
					if (dr != DialogResult.OK)
					{
						return false;
					}

					context.RemoveIdleInjectionsRawData();
				}

				if (context.HasConvertedImportedSequence)
				{
					DialogResult dr = MessageBox.Show(context.HasSequenceVersioningEnabled ? Resources.MSG_CONFIRM_CONVERT_IMPORTED_SEQUENCE_VERSIONING : Resources.MSG_CONFIRM_CONVERT_IMPORTED_SEQUENCE,
						Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

					if (dr != DialogResult.OK)
					{
						return false;
					}

					// The converted-imported flags are reset only after the user confirms, just
					// before saving.
					context.ResetConvertedImportedSequences();
				}

				context.SaveItems(modifiedDataItems, null, false, progressHost);
			}
			catch (MissingPrivilegeMultiException exc)
			{
				MissingPrivilegeExceptionHandler.ReportMissingPrivileges(exc);
				return false;
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException());
				return false;
			}

			return true;
		}

		/// <summary>
		/// Calls the event handler of the <see cref="FrameTransactionContext.SavingItem"/> event.
		/// </summary>
		/// <param name="dataItems">The data items.</param>
		public static void NotifySavingItems(this FrameTransactionContext context, IEnumerable<IDataItem> dataItems)
		{
			if (context == null) throw new ArgumentNullException("context");
			if (dataItems == null) throw new ArgumentNullException("dataItems");

			context.OnSavingItem(dataItems);
		}
	}
}
