/*
 * Shows the modified items of a frame transaction context as a checkable tree and commits the
 * checked transactions when OK is pressed. The private constructor sets the save mode, groups the
 * transactions, refreshes locking information, requests validation, fills the tree and then sets
 * each node's first check state from the mode. A user check change, a discard, or a locking change
 * in the transaction context all end in OnListOfDataItemsChanged. That method rebuilds the info
 * text, the tree info line, the sort order and the comment and authorization panel from the tree's
 * current check states. OnLoad subscribes to the context's LockingChanged event and OnClosed
 * unsubscribes, so status updates arrive only while the form is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Collections;
using LidorSystems.IntegralUI.Lists.Style;
using LidorSystems.IntegralUI.Style;
using Syncfusion.Windows.Forms;
using CheckState = System.Windows.Forms.CheckState;
using Control = System.Windows.Forms.Control;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
	/// <summary>
	/// Lets the user choose the items that are to be saved.
	/// </summary>
	internal class FullSaveDialog : Office2007Form
	{
		/// <summary>
		/// The public constructor that is called sets the mode. The mode decides the first check
		/// states in UpdateStatusOfNode, whether the Don't Save button is shown, and whether OK
		/// rolls back the transactions left unsaved.
		/// </summary>
		public enum SaveMode
		{
			/// <summary>
			/// A save command was issued for all modified items.
			/// </summary>
			SaveNormal,

			/// <summary>
			/// Save the single item that was passed to the constructor.
			/// </summary>
			SaveSingleItem,

            /// <summary>
            /// Save the transactions that were passed to the constructor.
            /// </summary>
            SaveMultipleItems,

			/// <summary>
			/// The document window is closing. Unsaved transactions are rolled back and the
			/// "don't save" button is shown.
			/// </summary>
			CloseWindow,
		}

		// Status column XHTML snippets
		private const String statusImageTag =
			"<img index=\"1\" style=\"margin:5,0,5\"></img>";
		/// <summary>
		/// The format arguments are, in order: the pixel width of the image cell, the image markup
		/// or an empty string, the status text, and a trailing cell that every call here leaves
		/// empty. PostProcessStatusColumnOfNode passes a width of "0" when no node needs an image
		/// and "26" otherwise.
		/// </summary>
		private const string statusColumnTemplate = "<div><table><tr valign=\"top\"><td width=\"{0}\">{1}</td><td>{2}</td><td>{3}</td></tr></table></div>";
		/// <summary>
		/// FormatValidationError inserts the error's hyperlink label here. A click is resolved in
		/// treeListViewModifiedObjects_ItemObjectClicked from the node's DisplayedError, and that
		/// handler never reads the href value.
		/// </summary>
		private const string statusHyperlinkTemplate =
            "<a href=\"foo\" style=\"textcolor:Blue\">{0}</a>";

		/// <summary>
		/// Used only by DisplayHelpTopic, which both help events route through.
		/// </summary>
		private readonly HelpManager m_HelpManager = new HelpManager();

		/// <summary>
		/// Source of operation types, saveable states and locking information for every status
		/// text. It is also the target of the commit, rollback and lock-revoke calls.
		/// </summary>
		private readonly FrameTransactionContext m_TransactionContext;
		private readonly SaveMode m_SaveMode;
		private readonly IDataPresentationEnvironmentState m_EnvironmentState;
		/// <summary>
		/// Captured in the constructor only when an environment state object is given, which
		/// happens only in CloseWindow mode. Every catch block in the OK and Don't Save handlers
		/// writes it back, so a failed save undoes the switch to StudioClosing.
		/// </summary>
		private readonly EnvironmentState m_InitialEnvironmentState;
		/// <summary>
		/// Stays null unless the mode is SaveSingleItem. In that mode it picks which transaction
		/// nodes start checked.
		/// </summary>
		private readonly IDataItem m_SingleSaveItem;

		/// <summary>
		/// Read by treeListViewModifiedObjects_AfterCheck, which ignores check events while the
		/// flag is true. No code in this class assigns it; because it is internal, other code in
		/// the assembly can set it.
		/// </summary>
		internal bool m_ChangingCheckStatesMyself;
		/// <summary>
		/// Computed once in the constructor. The discard handler removes rolled-back infos from
		/// their group's Transactions list, so group names and counts follow the tree after a
		/// discard.
		/// </summary>
		private IEnumerable<FrameTransactionGroup> m_FrameTransactionGroups;

		private ContextMenuStrip m_ContextMenu;
		private ToolStripMenuItem m_MenuItemDiscard;
		private ToolStripMenuItem m_MenuItemRevokeOwnLocks;
		private ToolStripMenuItem m_MenuItemRefresh;
		/// <summary>
		/// True only while RevokeOwnLocks runs. Any LockingChanged event handled in that window
		/// uses StealLock mode, which re-checks the affected node if it has no warning.
		/// </summary>
		private bool m_InRevokingOwnLocks;

		/// <summary>
		/// Only for the forms designer; it throws InvalidOperationException unless DesignMode
		/// reports true. Runtime code must use one of the overloads that take a transaction
		/// context.
		/// </summary>
		public FullSaveDialog()
		{
			if (!DesignMode)
			{
				throw new InvalidOperationException();
			}

			InitializeComponent();
		}

		/// <summary>
		/// Opens in SaveSingleItem mode. Only transactions that contain the item, or whose master
		/// item is the item, start checked.
		/// </summary>
		public FullSaveDialog(FrameTransactionContext transactionContext, IDataItem singleSaveItem)
			: this(transactionContext, SaveMode.SaveSingleItem, singleSaveItem, null, null)
		{
		}

		/// <summary>
		/// Opens in SaveMultipleItems mode. Only transaction nodes whose Transaction is in the
		/// given set start checked; a null set leaves every node unchecked.
		/// </summary>
		public FullSaveDialog(FrameTransactionContext transactionContext, IEnumerable<Transaction> transactionsToSave)
            : this(transactionContext, SaveMode.SaveMultipleItems, null, transactionsToSave, null)
		{
		}

		/// <summary>
		/// Opens in SaveNormal mode. Everything starts checked except transactions made of a single
		/// layout and nodes with warnings.
		/// </summary>
		public FullSaveDialog(FrameTransactionContext transactionContext)
			: this(transactionContext, SaveMode.SaveNormal, null, null, null)
		{
		}

		/// <summary>
		/// Opens in CloseWindow mode. This is the only overload that passes an environment state,
		/// so it is the only mode in which OK or Don't Save switch that state to StudioClosing.
		/// </summary>
		public FullSaveDialog(FrameTransactionContext transactionContext,
			IDataPresentationEnvironmentState environmentState)
			: this(transactionContext, SaveMode.CloseWindow, null, null, environmentState)
		{
		}

		/// <summary>
		/// The order matters. The fields must be set before InitialFillTree, because the fill reads
		/// m_SaveMode, m_SingleSaveItem and m_TransactionContext. Locking is refreshed and
		/// validation requested before the fill so the first statuses reflect them.
		/// UpdateRefreshIndicator runs last because it reads check states from the filled tree.
		/// </summary>
		private FullSaveDialog(FrameTransactionContext transactionContext, SaveMode saveMode,
			IDataItem singleSaveItem, IEnumerable<Transaction> transactionsToSave,
			IDataPresentationEnvironmentState environmentState)
		{
			if (transactionContext == null)
			{
				throw new ArgumentNullException("transactionContext");
			}
			
			// Only SaveSingleItem needs an item; in the other modes the argument is ignored.
			if (saveMode == SaveMode.SaveSingleItem && singleSaveItem == null)
			{
				throw new ArgumentNullException("singleSaveItem");
			}

            // A null set becomes an empty one, so in SaveMultipleItems mode a null argument starts
            // every node unchecked.
            HashSet<Transaction> transactionsToSelect = transactionsToSave == null ?
                new HashSet<Transaction>() :
                new HashSet<Transaction>(transactionsToSave);
			
			InitializeComponent();
			InitializeIcon();

			// avoid localized binaries (NetFxUseStringsFromResX = TRUE)
			treeListViewModifiedObjects.Columns[0].HeaderText = Resources.TITLE_COLUMN_MODIFIED_OBJECTS;
			treeListViewModifiedObjects.Columns[1].HeaderText = Resources.TITLE_COLUMN_TYPE;
			treeListViewModifiedObjects.Columns[2].HeaderText = Resources.TITLE_COLUMN_OPERATION;
			// The order of the images defines their indices: 0 is empty and 1 is the warning.
			// statusImageTag refers to index 1, so a new image must be added after these two.
			treeListViewModifiedObjects.ImageList = new ImageList();

			// keep these numbers aligned with DataPresentationViewSupport
			treeListViewModifiedObjects.ImageList.Images.Add(
				Resources.EmptyImage_16x16);
			treeListViewModifiedObjects.ImageList.Images.Add(
				Resources.Warning_16x16);

			// A template column renders the markup built by PostProcessStatusColumnOfNode,
			// including the warning image and links, instead of plain text.
			treeListViewModifiedObjects.Columns[2].ContentType =
				ColumnContentType.Template;
			// The tree is sorted again on each OnListOfDataItemsChanged, so new or refreshed rows
			// keep this order.
			treeListViewModifiedObjects.ListItemSorter = new SaveDialogSorter();
			treeListViewModifiedObjects.Sorting = SortOrder.Ascending;

			m_TransactionContext = transactionContext;
			m_SaveMode = saveMode;
			m_EnvironmentState = environmentState;
			// Only CloseWindow mode supplies an environment state; in the other modes the
			// EnvironmentState property reads None and ignores writes.
			if (m_EnvironmentState != null)
			{
				m_InitialEnvironmentState = m_EnvironmentState.EnvironmentState;
			}

			m_FrameTransactionGroups = FrameTransactionGroup.GroupTransactions(m_TransactionContext);

			if (m_SaveMode == SaveMode.SaveSingleItem)
			{
				m_SingleSaveItem = singleSaveItem;
			}

			// Outside CloseWindow mode the hidden Don't Save button leaves a gap, and moving OK
			// into its bounds fills it.
			buttonAdvDontSave.Visible = m_SaveMode == SaveMode.CloseWindow;
			if (m_SaveMode == SaveMode.CloseWindow)
			{
				Text = Resources.TITLE_SAVE_CLOSE_STUDIO;
			}
			else
			{
				buttonAdvOk.Bounds = buttonAdvDontSave.Bounds;
			}
			// This runs before InitialFillTree so the first lock and validation statuses shown are
			// current.
			m_TransactionContext.RefreshAllLockingInformation();
			m_TransactionContext.RequestValidation();
			InitialFillTree(transactionsToSelect);
			InitTreeContextMenuStrip();
			UpdateRefreshIndicator();
		}

		/// <summary>
		/// Wraps the optional environment state. With none given it reports None and ignores
		/// assignments, so the OK and error paths can set it in every mode.
		/// </summary>
		private EnvironmentState EnvironmentState
		{
			get
			{
				if (m_EnvironmentState == null)
				{
					return global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.EnvironmentState.None;
				}
				return m_EnvironmentState.EnvironmentState;
			}
			set
			{
				if (m_EnvironmentState == null)
				{
					return;
				}
				m_EnvironmentState.EnvironmentState = value;
			}
		}

		/// <summary>
		/// Turns the save bitmap into the form icon through a native icon handle.
		/// </summary>
		private void InitializeIcon()
		{
			Bitmap bitmap = Resources.Save_16x16;
			IntPtr hIcon = bitmap.GetHicon();
			Icon = Icon.FromHandle(hIcon);
		}

		private Uri ExtractAffectedItemUri(ItemAlreadyDeletedException ex)
		{
			var match = Regex.Match(ex.Message, ".*(?<AfffectedItemUri>'chrom://.+\\.\\w+')", RegexOptions.IgnoreCase);
			if (match.Success && match.Groups["AfffectedItemUri"].Success)
			{
				var urlString = match.Groups["AfffectedItemUri"].Value.Trim('\'');
				Uri uri;
				if (Uri.TryCreate(urlString, UriKind.Absolute, out uri))
				{
					return uri;
				}
			}

			return null;
		}

		private void DisplayHelpTopic()
		{
			m_HelpManager.DisplayTopicId(this, HelpTopicId.Studio_FullSave);
		}

        /// <summary>Initializes the tree's context menu.</summary>
		private void InitTreeContextMenuStrip()
		{
			// Built once. Enabled states are not stored but recomputed on every Opening through
			// UpdateContextMenuState.
			m_ContextMenu = new ContextMenuStrip();

			m_MenuItemDiscard = new ToolStripMenuItem(Resources.MENU_ITEM_DISCARD);
			m_MenuItemDiscard.Click += ContextMenuItem_Discard;
			m_ContextMenu.Items.Add(m_MenuItemDiscard);

			m_MenuItemRevokeOwnLocks = new ToolStripMenuItem(Resources.MENU_ITEM_REVOKE_LOCK);
			m_MenuItemRevokeOwnLocks.Click += ContextMenuItem_RevokeOwnLocks;
			m_ContextMenu.Items.Add(m_MenuItemRevokeOwnLocks);

			m_MenuItemRefresh = new ToolStripMenuItem(Resources.MENU_ITEM_REFRESH_STATUS);
			m_MenuItemRefresh.Click += ContextMenuItem_Refresh;
			m_ContextMenu.Items.Add(m_MenuItemRefresh);

			m_ContextMenu.Opening += UpdateContextMenuState;
			treeListViewModifiedObjects.ContextMenuStrip = m_ContextMenu;
		}

		/// <summary>Updates the context menus enabled state depending on the context.</summary>
		private void UpdateContextMenuState(object sender, CancelEventArgs e)
		{
			// This is empty both when nothing is selected and when a selected node has some
			// children selected and others not. Either case disables Discard and Revoke; Refresh
			// stays enabled.
			IEnumerable<FrameTransactionInfo> ti = GetSelectedTransactionInfosFromTree();
			if (ti.Count() == 0)
			{
				m_MenuItemDiscard.Enabled = false;
				m_MenuItemRevokeOwnLocks.Enabled = false;
			}
			else
			{
				m_MenuItemDiscard.Enabled = true;

				// Revoke stays enabled only if every selected transaction whose first item exists
				// is locked by another instance of the current user. A transaction with no items
				// does not affect the result.
				bool revokeOwnLocksEnabled = true;
				foreach (var transactionInfo in ti)
				{
					IDataItem firstObjectOfTransaction = transactionInfo.DataItems.FirstOrDefault();
					if (firstObjectOfTransaction != null)
					{
						revokeOwnLocksEnabled &= 
							firstObjectOfTransaction.TransactionLockStatus.CurrentState == TransactionLockStates.LockedByOtherInstance &&
							firstObjectOfTransaction.TransactionLockStatus.OtherInstance.UserId == LogonData.LoggedOnUser.Id;
					}
				}

				m_MenuItemRevokeOwnLocks.Enabled = revokeOwnLocksEnabled;
			}
		}

        // SD-17898: the WrapContents properties is poor functionality the way its implemented. Additionally, it fails, when
        // combined with the treelist's scroll bars to adjust the width of column 3. We don't want line breaks to happen in column 3
        // if possible, however we live with intermediate state (temporaray scrollbars) and adjust the width after updating the tree.
        private void AutomaticallyResizeColumnWidths()
	    {
	        // Gives the status column whatever width the first two columns leave in the content
	        // panel, minus 5 pixels. Example: a client width of 400 with columns of 132 and 100
	        // gives 400 − 132 − 100 − 5 = 163.
	        Rectangle clientRect = treeListViewModifiedObjects.ContentPanel.ClientRectangle;

            // set width of column 3 instead of wrapping text
            int widthForStatusColumn = clientRect.Width - treeListViewModifiedObjects.Columns[0].Width
                                       - treeListViewModifiedObjects.Columns[1].Width - 5;
	        // The width is clamped to at least 16 so a narrow window never produces a zero or
	        // negative column width.
	        if (widthForStatusColumn < 16)
	        {
	            widthForStatusColumn = 16;
	        }
	        treeListViewModifiedObjects.Columns[2].Width = widthForStatusColumn;
	    }

		/// <summary>
		/// Joins display strings with two resource patterns. For A, B, C: res = A; the loop applies
		/// ITEM_LIST_BUILDER(A, B); then ITEM_LIST_BUILDER_FINAL(that, C). For two items the loop
		/// is skipped and FINAL(A, B) is returned. An empty list returns an empty string.
		/// </summary>
		private static string FormatList(List<string> list)
		{
			int numItems = list.Count;
			if (numItems == 0)
			{
				return string.Empty;
			}
			if (numItems == 1)
			{
				return list[0];
			}

			string res = list[0];
			for (int index = 1; index < numItems - 1; ++index)
			{
				res = string.Format(Resources.ITEM_LIST_BUILDER, res, list[index]);
			}

			return string.Format(Resources.ITEM_LIST_BUILDER_FINAL, res, list[numItems - 1]);
		}

		/// <summary>
		/// A count of 1 uses the singular pattern with the type name only. Any other count,
		/// including 0, uses the plural pattern with the count.
		/// </summary>
		private static string CreateItemCountText(ItemTypeId typeId, int count)
		{
			if (count == 1)
			{
				return string.Format(Resources.ITEM_COUNT_FORMAT_SINGULAR, typeId.GetItemTypeName());
			}
			return string.Format(Resources.ITEM_COUNT_FORMAT_PLURAL, count, typeId.GetItemTypePluralName());
		}

        // SD-17898: add a list of injection's changing operations to the dialog's mesaage
		private static string CreateInjectionsSubText(IEnumerable<IDataItem> itemList, FrameTransactionContext context)
		{
			int createdInjCount = 0;
			int modifiedInjCount = 0;
			int deletedInjCount = 0;
			foreach (IDataItem dataItem in itemList)
			{
				IInjection injection = dataItem as IInjection;
				if (injection != null)
				{
					DataItemOperationType operationType = DataItemOperationType.Unknown;

					if (context != null)
					{
						operationType = context.GetOperationType(injection);
					}

					switch (operationType)
					{
						case DataItemOperationType.Modified: // same as below
						case DataItemOperationType.Renamed:
							++modifiedInjCount;
							break;
						// A created injection with no parent is not counted, so only injections
						// attached to a parent add to the created count.
						case DataItemOperationType.Created:
							// discard top level object, created injections have no parent
							if (injection.Parent != null) ++createdInjCount;
							break;
						case DataItemOperationType.Deleted:
							++deletedInjCount;
							break;
						case DataItemOperationType.ChildrenChanged: // same as below
						case DataItemOperationType.ModifiedAndChildrenChanged:
							++modifiedInjCount;
							break;
					}
				}
			}
			// If there are no counts, an empty string is returned; callers test for empty to
			// decide whether to append the summary.
			int allCount = createdInjCount + deletedInjCount + modifiedInjCount;

			// early exit
			if (allCount == 0)
			{
				return String.Empty;
			}

			// operation summary
			var subText = new StringBuilder();

			// The parts appear in the order created, modified, deleted, joined by the culture's
			// list separator plus a space. Example: 2 created and 1 deleted gives the created
			// text, the separator, a space and the deleted text, wrapped by
			// INJECTION_CHANGING_OPERATIONS.
			if (createdInjCount > 0)
			{
				subText.Append(String.Format(Resources.INJECTION_COUNT_CREATED, createdInjCount));
			}
			if (modifiedInjCount > 0)
			{
				if (subText.Length > 0)
				{
					subText.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					subText.Append(" ");
				}
				subText.Append(String.Format(Resources.INJECTION_COUNT_MODIFIED, modifiedInjCount));
			}
			if (deletedInjCount > 0)
			{
				if (subText.Length > 0)
				{
					subText.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					subText.Append(" ");
				}
				subText.Append(String.Format(Resources.INJECTION_COUNT_DELETED, deletedInjCount));
			}
			return String.Format(Resources.INJECTION_CHANGING_OPERATIONS, subText);
		}

		/// <summary>
		/// Returns the singular sequence text, followed by the injection summary when
		/// CreateInjectionsSubText finds any injection changes.
		/// </summary>
		private static string CreateSequenceText(IEnumerable<IDataItem> itemList, FrameTransactionContext context)
		{
			string seqText = string.Format(Resources.ITEM_COUNT_FORMAT_SINGULAR, ItemTypeId.Sequence.GetItemTypeName());
			string injectionsSubText = CreateInjectionsSubText(itemList, context);
			return String.IsNullOrEmpty(injectionsSubText) ? seqText : seqText + " " + injectionsSubText;
		}

		/// <summary>
		/// Buckets the items that IgnoreItem keeps by item type. A sequence bucket becomes one
		/// entry placed first; the other types follow in the dictionary's enumeration order, each
		/// as a count text, and FormatList joins the result.
		/// </summary>
		internal static string CreateItemTypeCountList(IEnumerable<IDataItem> itemList,
			FrameTransactionContext transactionContext)
		{
			var itemsSorted = new Dictionary<ItemTypeId, List<IDataItem>>();

			foreach (IDataItem dataItem in itemList)
			{
				DataItemOperationType operationType = DataItemOperationType.Unknown;

				if (transactionContext != null)
				{
					operationType = transactionContext.GetOperationType(dataItem);
				}
				if (!IgnoreItem(dataItem, operationType))
				{
					ItemTypeId dataItemType = dataItem.GetItemTypeId();
					if (!itemsSorted.ContainsKey(dataItemType))
					{
						itemsSorted.Add(dataItemType, new List<IDataItem>());
					}
					itemsSorted[dataItemType].Add(dataItem);
				}
			}

			var itemListBuilder = new List<string>();


			//
			// if we have sequences, create the text in one go and add the text to the list
			// 
			// SD-17898: add a list of injection's changing operations to the dialog's mesaage
			if (itemsSorted.ContainsKey(ItemTypeId.Sequence))
			{
				// The whole unfiltered list is passed here. Injections, which IgnoreItem drops
				// from the buckets, still reach the summary through CreateInjectionsSubText.
				itemListBuilder.Add(CreateSequenceText(itemList, transactionContext));
			}

			foreach (KeyValuePair<ItemTypeId, List<IDataItem>> list in itemsSorted)
			{
				// skip sequences that we added already
				if (list.Key != ItemTypeId.Sequence)
				{
					itemListBuilder.Add(CreateItemCountText(list.Key, list.Value.Count));
				}
			}

			return FormatList(itemListBuilder);
		}

		/// <summary>
		/// With no items it shows the nothing-selected message, with one the item's type and tree
		/// name, and otherwise the per-type count list. Unchecked items add a discarding line in
		/// CloseWindow mode and a not-saving line in other modes.
		/// </summary>
		private string CreateInfoText(IEnumerable<IDataItem> itemList, IEnumerable<IDataItem> itemListNotSave)
		{
			string infoString;

			int itemListCount = itemList.Count();

			if (itemListCount == 0)
			{
				infoString = Resources.MSG_SAVE_NOTHING_SELECTED;
			}
			else if (itemListCount == 1)
			{
                // changed from Count() == 1 to an iterator-save member-access first because or performance reason
                IDataItem dataItem = itemList.First();
				infoString = string.Format(Resources.MSG_SAVE_ONE_ITEM, dataItem.GetItemTypeName(), GetTreeNodeName(dataItem));
			}
			else
			{
				infoString = string.Format(Resources.MSG_SAVE_ITEMS,
					CreateItemTypeCountList(itemList, m_TransactionContext));
			}

			// The raw-data and imported-sequence notes are added only when every listed item is
			// being saved; when anything is left out, only the discarding or not-saving line is
			// shown.
			if (itemListNotSave.Count() > 0)
			{
				if (m_SaveMode == SaveMode.CloseWindow)
				{
					infoString += "\n" + string.Format(Resources.MSG_DISCARDING_ITEMS,
						CreateItemTypeCountList(itemListNotSave, m_TransactionContext));
				}
				else
				{
					infoString += "\n" + string.Format(Resources.MSG_NOT_SAVING_ITEMS,
						CreateItemTypeCountList(itemListNotSave, m_TransactionContext));
				}
			}
            else
            {
                if (m_TransactionContext.HasIdleInjectionsWithRawData)
                {
                    infoString += "\n" + Resources.MSG_DELETE_RAW_DATA;
                }
                if (m_TransactionContext.HasConvertedImportedSequence)
                {
                    infoString += "\n" + (m_TransactionContext.HasSequenceVersioningEnabled
                        ? Resources.MSG_CONVERT_IMPORTED_SEQUENCE_VERSIONING
                        : Resources.MSG_CONVERT_IMPORTED_SEQUENCE);
                }

            }

            return infoString;
		}

		/// <summary>
		/// Checks every transaction with a checked or unchecked box, whatever its check state. The
		/// refresh animation is shown while any of them still has a lock acquire pending.
		/// </summary>
		private void UpdateRefreshIndicator()
		{
			// Display the progress animation if needed. We need to do this every time the user could have clicked
			// the refresh button. 
			bool refreshInProgress =
				GetTransactionsFromTree(true, true)
					.Any(t => LockingComponent.GetTransactionLockStatus(t).HasPendingAcquire);
			if (refreshInProgress)
			{
				panelRefresh.Visible = true;
			}
			else
			{
				panelRefresh.Visible = false;
			}
		}

		/// <summary>
		/// Uses the checked items, but the overload below does not read them.
		/// </summary>
		private void UpdateSaveButton()
		{
			UpdateSaveButton(GetDataItemsFromTree(true, false));
		}

		/// <summary>
		/// OK is disabled only when the comment control is visible, requires a comment, and the
		/// comment is not valid.
		/// </summary>
		private void UpdateSaveButton(IEnumerable<IDataItem> items)
		{
			buttonAdvOk.Enabled = ! m_CommentControl.Visible 
				|| ! m_CommentControl.IsCommentRequired 
				|| m_CommentControl.IsCommentValid;
		}

		/// <summary>
		/// Decides how UpdateStatusOfNode treats check boxes. InitialFill applies the save-mode
		/// rules, StealLock re-checks nodes without warnings, and Discard and None refresh only
		/// status text and state.
		/// </summary>
		private enum UpdateStatusMode
		{
			InitialFill,
			StealLock,
			Discard,
			None,
		}

		// Synchronously fills the tree and updates the status of all nodes
		private void InitialFillTree(HashSet<Transaction> transactionsToSelect)
		{
			// Updates are suspended for the whole fill, and the finally block always resumes them
			// and autosizes the first two columns, even if filling throws.
			try
			{
				treeListViewModifiedObjects.SuspendUpdate();
				// A group with several transactions gets a group node holding its transaction
				// nodes. A single-transaction group is added as a bare transaction node, and an
				// empty group adds nothing.
				foreach (var group in m_FrameTransactionGroups)
				{
					// SD-18019, show group nodes for groups with more than one member
					if (group.Transactions.Count > 1)
					{
						AddGroupNode(group, treeListViewModifiedObjects.Nodes);
					}
					// SD-18019: don't show group nodes with only one member (as before)
					else if (group.Transactions.Count == 1)
					{
                        AddTransactionNode(group.Transactions[0], treeListViewModifiedObjects.Nodes);
                    }
				}
				// Statuses are set only after every node exists, because UpdateStatusOfNode calls
				// ExpandAncestors and the SaveMultipleItems rule needs the selection set.
				UpdateStatusOfNodeCollection(treeListViewModifiedObjects.Nodes,
					UpdateStatusMode.InitialFill, transactionsToSelect);
				// Needs every node's InnerStatusText and CurrentState from the step above to
				// decide whether the image cell is needed.
				PostProcessStatusColumn();

				// Sets the info text, the save button, the tree info line and the sort order from
				// the first check states.
				OnListOfDataItemsChanged();
			}
			finally
			{
                // make scrollbars disappear from treelist if possible
				treeListViewModifiedObjects.AutoSizeColumn(treeListViewModifiedObjects.Columns[0]);
				treeListViewModifiedObjects.AutoSizeColumn(treeListViewModifiedObjects.Columns[1]);

				treeListViewModifiedObjects.ResumeUpdate();
			}
		}

		/// <summary>
		/// SubItems 0, 1 and 2 fill the name, type and status columns. The status is left empty
		/// here and filled by UpdateStatusOfNode and PostProcessStatusColumnOfNode. Every
		/// transaction in the group becomes a child node, whatever the count.
		/// </summary>
		private void AddGroupNode(
			FrameTransactionGroup group,
			TreeListViewNodeCollection nodes)
		{
			var node = new SaveDialogTreeNode(this);
			node.Image = GetTreeNodeImage(group, false);
			node.SelectedImage = GetTreeNodeImage(group, true);
			node.SubItems.Add(new TreeListViewSubItem(GetTreeNodeName(group)));
			node.SubItems.Add(new TreeListViewSubItem(GetTreeNodeType(group)));
			node.SubItems.Add(new TreeListViewSubItem { WordWrap = true });
			node.CheckBoxVisible = true;
			node.Tag = group;
			nodes.Add(node);

			// SD-18019, always show the group nodes with their child node, regardless of the number of items in the gruop
			foreach (var transactionInfo in group.Transactions)
			{
				AddTransactionNode(transactionInfo, node.Nodes);
			}
		}

        /// <summary>
        /// The Tag holds the FrameTransactionInfo; the tag-collecting and transaction-finding
        /// methods rely on that.
        /// </summary>
        private void AddTransactionNode(
            FrameTransactionInfo info,
            TreeListViewNodeCollection nodes)
        {
            var node = new SaveDialogTreeNode(this);
            node.Image = GetTreeNodeImage(info, false);
            node.SelectedImage = GetTreeNodeImage(info, true);
            node.SubItems.Add(new TreeListViewSubItem(GetTreeNodeName(info)));
            node.SubItems.Add(new TreeListViewSubItem(GetTreeNodeType(info)));
            node.SubItems.Add(new TreeListViewSubItem { WordWrap = true });
            node.CheckBoxVisible = true;
            node.Tag = info;
            nodes.Add(node);

            // create child nodes for the tree, if the transaction holds more than one item
            if (info.DataItemCount > 1)
            {
                foreach (IDataItem dataItem in info.DataItems)
                {
                    // a subordinate item for a transaction that is not the master item
                    if (dataItem != info.MasterDataItem)
                    {

                        DataItemOperationType operationType =
                            DataItemOperationType.Unknown;

                        if (info.TransactionContext != null)
                        {
                            operationType = info.TransactionContext.GetOperationType(dataItem);
                        }

                        if (!IgnoreItem(dataItem, operationType))
                        {

                            var childNode = new SaveDialogTreeNode(this);
                            childNode.Image = GetTreeNodeImage(dataItem, false);
                            childNode.SelectedImage = GetTreeNodeImage(dataItem, true);
                            childNode.SubItems.Add(new TreeListViewSubItem(
                                GetTreeNodeName(dataItem)));
                            childNode.SubItems.Add(new TreeListViewSubItem(
                                GetTreeNodeType(dataItem)));
                            childNode.SubItems.Add(new TreeListViewSubItem { WordWrap = true });
                            // Children have no check box, so AddTagsFromNodeCollection skips them.
                            // Their items reach the save through the parent's
                            // FrameTransactionInfo.
                            childNode.CheckBoxVisible = false;
                            childNode.Tag = dataItem;
                            node.Nodes.Add(childNode);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Searches the whole tree starting from the root nodes.
		/// </summary>
		private TreeListViewNode FindTransactionNode(Transaction t)
		{
			return FindTransactionNode(t, treeListViewModifiedObjects.Nodes);
		}

		/// <summary>
		/// A depth-first search that returns the first node whose FrameTransactionInfo holds the
		/// transaction. Group and item nodes never match but are searched through; null is returned
		/// if nothing matches.
		/// </summary>
		private static TreeListViewNode FindTransactionNode(Transaction t, TreeListViewNodeCollection nodes)
		{
			foreach (TreeListViewNode node in nodes)
			{
                // SD-18019: group nodes can be leaves, too
                if (node.Tag is FrameTransactionInfo && ((FrameTransactionInfo)node.Tag).Transaction == t)
                {
                    return node;
                }
                var result = FindTransactionNode(t, node.Nodes);
                if (result != null)
                {
                    return result;
                }
            }

			return null;
		}

		/// <summary>
		/// Updates each node before its children (pre-order), over the whole subtree.
		/// </summary>
		private void UpdateStatusOfNodeCollection(TreeListViewNodeCollection nodes, UpdateStatusMode mode,
			HashSet<Transaction> transactionsToSelect)
		{
			foreach (SaveDialogTreeNode node in nodes)
			{
				UpdateStatusOfNode(node, mode, transactionsToSelect);
				UpdateStatusOfNodeCollection(node.Nodes, mode, transactionsToSelect);
			}
		}

		/// <summary>
		/// Sets the status text, visual state and displayed error according to the Tag's type:
		/// group, transaction or data item. Only transaction nodes change check states, and only in
		/// InitialFill and StealLock modes.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void UpdateStatusOfNode(SaveDialogTreeNode node, UpdateStatusMode mode, HashSet<Transaction> transactionsToSelect)
		{
            // group nodes need an empty status string
			var groupInfo = node.Tag as FrameTransactionGroup;
			if (groupInfo != null)
			{
				// The group name is recomputed because its count can change after a discard
				// removes a transaction from the group.
				node.SubItems[0].Text = GetTreeNodeName(groupInfo);
                node.InnerStatusText = String.Empty;
			}

            // transaction nodes need the validation status
			var transactionInfo = node.Tag as FrameTransactionInfo;
			if (transactionInfo != null)
			{
				TreeNodeVisualizationState vizState;
                FrameValidationError displayedError = null;

                node.InnerStatusText = GetTreeNodeStatus(transactionInfo, out vizState, out displayedError);

				node.CurrentState = vizState;
                node.DisplayedError = displayedError;
                
                // A warning expands every ancestor, so the row is visible without the user opening
                // the group.
                bool hasWarning = node.CurrentState == TreeNodeVisualizationState.Warning;
                if (hasWarning)
                {
                    node.ExpandAncestors();
                }
                     
				if (mode == UpdateStatusMode.InitialFill)
				{
					bool select = true;
					if (m_SaveMode == SaveMode.SaveSingleItem)
					{
						// In SaveSingleItem mode a transaction is checked only if it contains the
						// given item or has it as its master item.
						select = transactionInfo.Contains(m_SingleSaveItem) || transactionInfo.MasterDataItem == m_SingleSaveItem;
					}
                    else if (m_SaveMode == SaveMode.SaveMultipleItems)
                    {
                        // In SaveMultipleItems mode a transaction is checked only if its
                        // Transaction was passed to the constructor.
                        select = transactionsToSelect!= null && transactionsToSelect.Contains(transactionInfo.Transaction);
					}
					else
					{
						// In SaveNormal and CloseWindow modes a transaction is checked unless it
						// holds exactly one item and that item is a layout.
						var selectedItem = node.Tag as FrameTransactionInfo;
						if (selectedItem != null && selectedItem.DataItemCount == 1)
						{
							IDataPresentationLayout dpLayout
								= selectedItem.DataItems.FirstOrDefault() as IDataPresentationLayout;
							select = (dpLayout == null);
						}

                        // everything else checked, but not single layouts
					}

					// items with warnings are unchecked
					select &= !hasWarning;

					node.SetCheckState(select, true);
				}
				else if (mode == UpdateStatusMode.StealLock)
				{
					// items with warnings are unchecked
					node.SetCheckState(!hasWarning, true);
				}
			}

			// Item rows always expand their ancestors, so subordinate items of a transaction are
			// shown unfolded.
			var item = node.Tag as IDataItem;
            if (item != null)
            {
                TreeNodeVisualizationState vizState;
                FrameValidationError frameValidationError;

                node.InnerStatusText = GetTreeNodeStatus(item, out vizState, out frameValidationError);

                node.CurrentState = vizState;
                node.DisplayedError = frameValidationError;
                node.ExpandAncestors();
            }
		}

		/// <summary>
		/// If no root node reports HasImageRecursive, every row drops the image cell; otherwise
		/// every row keeps a 26-pixel cell so the status text lines up.
		/// </summary>
		private void PostProcessStatusColumn()
		{
            // avoid whitespace for the status column if no icons are needed
		    var treeNodes = treeListViewModifiedObjects.Nodes.Cast<SaveDialogTreeNode>();
		    bool needsImage = treeNodes.Any(n => n.HasImageRecursive);

            PostProcessStatusColumnOfNodeCollection(treeListViewModifiedObjects.Nodes, needsImage);
        }

		private void PostProcessStatusColumnOfNodeCollection(TreeListViewNodeCollection nodes, bool needsImage)
		{
			foreach (SaveDialogTreeNode node in nodes)
			{
				PostProcessStatusColumnOfNode(node, needsImage);
				PostProcessStatusColumnOfNodeCollection(node.Nodes, needsImage);
			}
		}

		private void PostProcessStatusColumnOfNode(SaveDialogTreeNode node, bool needsImage)
		{
            // avoid whitespace for the status column if no icons are needed
			if (! needsImage)
			{
                // With no image in any row the cell width is "0" and the status text starts at the
                // column edge.
                node.SubItems[2].Content = String.Format(statusColumnTemplate, "0", String.Empty, node.InnerStatusText, String.Empty);
			}
			else if (node.CurrentState == TreeNodeVisualizationState.Warning)
			{
                // This is the only case that inserts the warning image: images are needed
                // somewhere and this node is in the Warning state.
                node.SubItems[2].Content = String.Format(statusColumnTemplate, "26", statusImageTag, node.InnerStatusText, String.Empty);
			}
			else
			{
                // Rows without a warning keep the empty 26-pixel cell, so their text lines up with
                // the rows that show the warning image.
                node.SubItems[2].Content = String.Format(statusColumnTemplate, "26", String.Empty, node.InnerStatusText, String.Empty);
			}
		}

		/// <summary>
		/// If all items share one type, the group uses its first transaction's image; otherwise it
		/// has none. The common-type branch reads Transactions[0].
		/// </summary>
		private Image GetTreeNodeImage(FrameTransactionGroup transactionGroup, bool selected)
		{
			ItemTypeId commonItemType = transactionGroup.CommonItemType;
			if (commonItemType != ItemTypeId.None)
			{
				return GetTreeNodeImage(transactionGroup.Transactions[0], selected);
			}
			return null;
		}
		
		/// <summary>
		/// The master item's image comes first. Without a master item, the first item's image is
		/// used if all items share a type; otherwise there is none.
		/// </summary>
		private Image GetTreeNodeImage(FrameTransactionInfo transactionInfo, bool selected)
		{
			if (transactionInfo.MasterDataItem != null)
			{
				return GetTreeNodeImage(transactionInfo.MasterDataItem, selected);
			}

			ItemTypeId commonItemType = transactionInfo.CommonItemType;
			if (commonItemType != ItemTypeId.None)
			{
				return GetTreeNodeImage(transactionInfo[0], selected);
			}

			return null;
		}

		/// <summary>
		/// Items outside the context's own item and its direct children get a shortcut overlay at
		/// the bottom.
		/// </summary>
		private Image GetTreeNodeImage(IDataItem item, bool selected)
		{
			Image image = item.GetItemTypeImage(selected);
			if (IsExternalObject(item))
			{
				image = ImageHelper.CreateImageOverlay(image, Resources.Shortcut_7x7,
					System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom);
			}
			return image;
		}

		/// <summary>
		/// True when a context is set and the item is neither the context's DataItem nor a direct
		/// child of it. An item two levels below the context's item therefore counts as external.
		/// </summary>
		private bool IsExternalObject(IDataItem item)
		{
			return m_TransactionContext != null
				&& item != m_TransactionContext.DataItem
				&& (item.Parent != m_TransactionContext.DataItem);
		}
		
		/// <summary>
		/// With a common type, this gives the plural type name and the total item count, for
		/// example a plural name followed by " (7)". Otherwise the names of the transactions are
		/// joined with commas.
		/// </summary>
		private string GetTreeNodeName(FrameTransactionGroup transactionGroup)
		{
			ItemTypeId commonItemType = transactionGroup.CommonItemType;
			if (commonItemType != ItemTypeId.None)
			{
				return commonItemType.GetItemTypePluralName() + string.Format(" ({0})", transactionGroup.DataItemCount);
			}

			var res = new StringBuilder();
			bool first = true;
			foreach (var transactionInfo in transactionGroup.Transactions)
			{
                if (!first) res.Append(", ");
                res.Append(GetTreeNodeName(transactionInfo));
                first = false;
			}

			return res.ToString();
        }

		/// <summary>
		/// The master item's name comes first. Next, with a common type, the plural name and count
		/// are used. Otherwise every item's Name is joined with commas.
		/// </summary>
		private string GetTreeNodeName(FrameTransactionInfo transactionInfo)
		{
			if (transactionInfo.MasterDataItem != null)
			{
				return GetTreeNodeName(transactionInfo.MasterDataItem);
			}

			ItemTypeId commonItemType = transactionInfo.CommonItemType;
			if (commonItemType != ItemTypeId.None)
			{
				return commonItemType.GetItemTypePluralName() + string.Format(" ({0})", transactionInfo.DataItemCount);
			}

			var res = new StringBuilder();
			bool first = true;
			foreach (var childDataItem in transactionInfo.DataItems)
			{
				if (!first) res.Append(", ");
				res.Append(childDataItem.Name);
				first = false;
			}

			return res.ToString();
		}

		/// <summary>
		/// A chromatogram shows its name and its injection's name, plus the injection's 1-based
		/// position when the injection is in a list. Example: an index of 4 is shown as 5. Without
		/// an injection, the two-argument pattern gets an empty name.
		/// </summary>
		private string GetTreeNodeName(IDataItem item)
		{
			var chromatogram = item as IChromatogram;
			if (chromatogram != null)
			{
				var injectionItem = chromatogram.Injection;
				IItemList itemList = null;
				string sequenceName = string.Empty;
				if (injectionItem != null)
				{
					itemList = injectionItem.ContainingList;
					sequenceName = injectionItem.Name;
					
				}
				
				if (itemList == null) // show without sequence name
				{
					return string.Format(Resources.NAME_SAVE_ITEM_CHROMATOGRAM_2, chromatogram.Name,
						sequenceName);
				}
				
				int injectionNum = itemList.IndexOf(injectionItem);
				
				return string.Format(Resources.NAME_SAVE_ITEM_CHROMATOGRAM_3, chromatogram.Name,
					injectionNum + 1, sequenceName);
			}

			var spectrum = item as ILibrarySpectrum;
			if (spectrum != null)
			{
				return string.Format(Resources.NAME_SAVE_ITEM_LIBRARY_SPECTRUM_2, spectrum.Name,
					spectrum.Title);
			}

			// External items show their full unescaped address, so the user can tell them apart
			// from items of the open document.
			if (IsExternalObject(item))
			{
				return Uri.UnescapeDataString(item.Url.AbsoluteUri);
			}

			return item.Name;
		}

		/// <summary>
		/// The master item's type name comes first. With a common type, the plural form is used for
		/// several items and the singular for one. Otherwise the type is empty.
		/// </summary>
		private static string GetTreeNodeType(FrameTransactionInfo transactionInfo)
		{
			if (transactionInfo.MasterDataItem != null)
			{
				return GetTreeNodeType(transactionInfo.MasterDataItem);
			}
			
			ItemTypeId commonItemType = transactionInfo.CommonItemType;
			if (commonItemType != ItemTypeId.None)
			{
				if (transactionInfo.DataItemCount > 1)
				{
					return commonItemType.GetItemTypePluralName();
				}
				return commonItemType.GetItemTypeName();
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Uses the plural when the group has more than one transaction and the singular otherwise.
		/// Without a common type the result is empty.
		/// </summary>
		private static string GetTreeNodeType(FrameTransactionGroup transactionGroup)
		{
			ItemTypeId commonItemType = transactionGroup.CommonItemType;
			if (commonItemType != ItemTypeId.None)
			{
				if (transactionGroup.Transactions.Count > 1)
				{
					return commonItemType.GetItemTypePluralName();
				}
				return commonItemType.GetItemTypeName();
			}

			return string.Empty;
		}

		/// <summary>
		/// Item rows always show the item's own type name.
		/// </summary>
		private static string GetTreeNodeType(IDataItem item)
		{
			return item.GetItemTypeName();
		}
        
		/// <summary>
		/// Checks run in a fixed order. First come errors that concern the whole transaction
		/// (legacy data source, electronic report, pessimistic locking), then the master item's
		/// most severe validation error, then the sequence's injection summary, then the master
		/// item's own status. Without a master item the row is Ok and empty.
		/// </summary>
		private string GetTreeNodeStatus(FrameTransactionInfo transactionInfo,
			out TreeNodeVisualizationState vizState, out FrameValidationError frameValidationError)
		{
		    ISaveableState saveState = m_TransactionContext.GetSaveableState(transactionInfo);

            // check all errors that are related to the whole transaction
            if (saveState.ItemIndependentErrorInfo != null)
            {
                // SD-20009, only one string per items
                if (saveState.ItemIndependentErrorInfo.ActualReason == SaveableErrorInfo.Reason.CM6Datasource)
                {
                    vizState = TreeNodeVisualizationState.Warning;
                    frameValidationError = null;
                    return Resources.NAME_STATUS_DATAVAULT_IS_LEGACY;
                }

                if (saveState.ItemIndependentErrorInfo.ActualReason == SaveableErrorInfo.Reason.ElectronicReport)
                {
                    vizState = TreeNodeVisualizationState.Warning;
                    frameValidationError = null;
                    return Resources.NAME_STATUS_INCOMPATIBLE_ELECTRONIC_REPORT;
                }

                // A locking error shows only one of the four listed lock states. Any other state
                // falls through to the master-item checks, which set vizState again.
                if (saveState.ItemIndependentErrorInfo.ActualReason == SaveableErrorInfo.Reason.PessimisticLocking)
                {
                    vizState = TreeNodeVisualizationState.Warning;
                    frameValidationError = null;
                    var lockStatus = LockingComponent.GetTransactionLockStatus(transactionInfo.Transaction);

                    if (lockStatus.CurrentState == TransactionLockStates.StaleData)
                    {
                        return Resources.NAME_STATUS_STALE_DATA;
                    }
                    if (lockStatus.CurrentState == TransactionLockStates.LockedByOtherInstance)
                    {
                        return string.Format(Resources.NAME_STATUS_OPENED_OTHER_USER, lockStatus.OtherInstance.UserName,
                            lockStatus.OtherInstance.HostName);
                    }
                    if (lockStatus.CurrentState == TransactionLockStates.InternalError)
                    {
                        if (lockStatus.LastException != null)
                        {
                            return string.Format(Resources.NAME_STATUS_NOT_LOCKED_DETAIL, lockStatus.LastException.Message);
                        }
                        return Resources.NAME_STATUS_NOT_LOCKED;
                    }
                    if (lockStatus.CurrentState == TransactionLockStates.LockMissing)
                    {
                        return Resources.NAME_STATUS_NOT_LOCKED;
                    }
                }
            }

            // check all errors that are related to a master IDataItem
		    if (transactionInfo.MasterDataItem != null)
		    {
		        FrameValidationError masterValidationError =
		            saveState.GetSeverestValidationResult(transactionInfo.MasterDataItem);
		        if (masterValidationError != null)
		        {
		            vizState = TreeNodeVisualizationState.Warning;
		            frameValidationError = masterValidationError;
                    return FormatValidationError(masterValidationError);
		        }

		        if (transactionInfo.MasterDataItem.GetItemTypeId() == ItemTypeId.Sequence)
		        {
		            // A sequence with no validation error but with injection changes shows the
		            // injection counts instead of its own operation text.
		            string text = CreateInjectionsSubText(transactionInfo.DataItems, m_TransactionContext);
		            if (!string.IsNullOrEmpty(text))
		                {
                            vizState = TreeNodeVisualizationState.Ok;
                            frameValidationError = null;
		                    return text;
		                }
		        }

                return this.GetTreeNodeStatus(transactionInfo.MasterDataItem, out vizState, out frameValidationError);
		    }

            vizState = TreeNodeVisualizationState.Ok;
            frameValidationError = null;
		    return string.Empty;
		}

		/// <summary>
		/// A validation error wins and is kept in frameValidationError for the hyperlink click.
		/// Otherwise the row is Ok and shows the operation name; ChildrenChanged, Unknown and any
		/// operation not listed show nothing.
		/// </summary>
		private string GetTreeNodeStatus(IDataItem item,
            out TreeNodeVisualizationState vizState,
			out FrameValidationError frameValidationError)
		{
            ISaveableState saveState = m_TransactionContext.GetSaveableState(item);
            FrameValidationError validationError = saveState.GetSeverestValidationResult(item);
		    if (validationError != null)
		    {
		        vizState = TreeNodeVisualizationState.Warning;

                // we need the result object to; lets us create error links that point to the error in the data viewer
                frameValidationError = validationError;
                return FormatValidationError(validationError);
		    }
            
            vizState = TreeNodeVisualizationState.Ok;
            frameValidationError = null;
		    DataItemOperationType operationType =
				m_TransactionContext.GetOperationType(item);

            switch (operationType)
            {
                case DataItemOperationType.ChildrenChanged:
                	return string.Empty;
                
                case DataItemOperationType.Created:
                	return Resources.NAME_OPERATION_CREATED;
                
                case DataItemOperationType.Deleted:
					return Resources.NAME_OPERATION_DELETED;
                	
                case DataItemOperationType.Modified:
                case DataItemOperationType.Renamed:
                	return Resources.NAME_OPERATION_MODIFIED;
                	
                case DataItemOperationType.ModifiedAndChildrenChanged:
                	return Resources.NAME_OPERATION_MODIFIED;
                
                case DataItemOperationType.Copied:
                    return Resources.NAME_OPERATION_COPIED;

                default:
                    return string.Empty;
            }
		}

		/// <summary>
		/// Fills the error's template, whose {0} gets either the link markup or an empty string.
		/// Example: a label "Open" becomes an anchor that says Open. Without a template the status
		/// is empty.
		/// </summary>
		private static string FormatValidationError(FrameValidationError error)
		{
			if (!string.IsNullOrEmpty(error.SaveDialogMessageTemplate))
			{
				var hyperlink = string.Empty;

				if (!string.IsNullOrEmpty(error.HyperlinkLabel))
				{
					hyperlink = String.Format(statusHyperlinkTemplate, error.HyperlinkLabel);
				}

				return String.Format(error.SaveDialogMessageTemplate, hyperlink);
			}

			return string.Empty;
		}

		/// <summary>
		/// Only nodes with a visible check box count. Checked nodes are taken when selected is true
		/// and unchecked ones when notSelected is true; indeterminate nodes never match. Child
		/// nodes are searched whatever their parent's state, and the dictionary ignores duplicate
		/// tags.
		/// </summary>
		private static void AddTagsFromNodeCollection(TreeListViewNodeCollection nodes, Dictionary<object, int> tags,
			bool selected, bool notSelected)
		{
			foreach (TreeListViewNode node in nodes)
			{
				if (node.CheckBoxVisible)
				{
					if (node.CheckState == CheckState.Checked && selected ||
						node.CheckState == CheckState.Unchecked && notSelected)
					{
						object tag = node.Tag;
						if (tag != null && !tags.ContainsKey(tag))
						{
							tags.Add(tag, 1);
						}
					}
				}
				AddTagsFromNodeCollection(node.Nodes, tags, selected, notSelected);
			}
		}

		/// <summary>
		/// The result is the set of distinct tags, which are groups or transaction infos, from the
		/// matching nodes.
		/// </summary>
		private IEnumerable<object> GetTagsFromTree(bool selected, bool notSelected)
		{
			var tags = new Dictionary<object, int>();
			AddTagsFromNodeCollection(treeListViewModifiedObjects.Nodes, tags, selected, notSelected);
			return tags.Keys;
		}

		/// <summary>
		/// Adds each item of the transaction, or of every transaction in the group, plus any master
		/// item not already in the item list. The dictionary keeps each item once.
		/// </summary>
		private static void AddDataItemsFrom(object tag, Dictionary<IDataItem, int> items)
		{
			var ti = tag as FrameTransactionInfo;
			if (ti != null)
			{
				foreach (IDataItem dataItem in ti.DataItems)
				{
					if (!items.ContainsKey(dataItem))
					{
						items.Add(dataItem, 1);
					}
				}
				if (ti.MasterDataItem != null && !items.ContainsKey(ti.MasterDataItem))
				{
					items.Add(ti.MasterDataItem, 1);
				}
			}

			var group = tag as FrameTransactionGroup;
			if (group != null)
			{
				foreach (FrameTransactionInfo childTi in group.Transactions)
				{
					foreach (IDataItem dataItem in childTi.DataItems)
					{
						if (!items.ContainsKey(dataItem))
						{
							items.Add(dataItem, 1);
						}
					}
					if (childTi.MasterDataItem != null && !items.ContainsKey(childTi.MasterDataItem))
					{
						items.Add(childTi.MasterDataItem, 1);
					}
				}
			}
		}

		/// <summary>
		/// Example: with (true, false), a checked group and its checked child transactions both add
		/// the same items, and the dictionary keeps each item once.
		/// </summary>
		private IEnumerable<IDataItem> GetDataItemsFromTree(bool selected, bool notSelected)
		{
			var items = new Dictionary<IDataItem, int>();

			IEnumerable<object> tags = GetTagsFromTree(selected, notSelected);
			foreach (object tag in tags)
			{
				AddDataItemsFrom(tag, items);
			}

			return items.Keys;
		}

		/// <summary>
		/// A transaction info adds its own transaction and a group adds all of its transactions,
		/// each counted once.
		/// </summary>
		private static void AddTransactionsFrom(object tag, Dictionary<CommittableTransaction, int> transactions)
		{
			var ti = tag as FrameTransactionInfo;
            if (ti != null)
            {
                if (!transactions.ContainsKey(ti.Transaction))
                {
                    transactions.Add(ti.Transaction, 1);
                }
            }

            var group = tag as FrameTransactionGroup;

            if (group != null)
            {
                foreach (var transactionInfo in group.Transactions)
                {
                    if (!transactions.ContainsKey(transactionInfo.Transaction))
                    {
                        transactions.Add(transactionInfo.Transaction, 1);
                    }
                }
            }
        }

		/// <summary>
		/// Used with (true, false) for the commit and with (true, true) for the refresh indicator.
		/// </summary>
		private IEnumerable<CommittableTransaction> GetTransactionsFromTree(bool selected, bool notSelected)
		{
			var transactions = new Dictionary<CommittableTransaction, int>();

			IEnumerable<object> tags = GetTagsFromTree(selected, notSelected);
			foreach (object tag in tags)
			{
				AddTransactionsFrom(tag, transactions);
			}

			return transactions.Keys;
		}

		// if a selected node has at least one child node selected *and* another one unselected, an empty set is returned
		// otherwise the transactions of all selected nodes are returned
		private IEnumerable<FrameTransactionInfo> GetSelectedTransactionInfosFromTree()
		{
			var infos = new List<FrameTransactionInfo>();
			
			// Only direct children are compared. A node whose children are all selected or all
			// unselected passes, and a group node then adds every one of its transactions.
			foreach (TreeListViewNode node in treeListViewModifiedObjects.SelectedNodes)
			{
				// a node with at least one child node selected *and* another one unselected makes the result empty
				if(node.Nodes.OfType<TreeListViewNode>().Any(n => n.IsSelected))
				{
				    if(node.Nodes.OfType<TreeListViewNode>().Any(n => !n.IsSelected))
				    {
                        return Enumerable.Empty<FrameTransactionInfo>();
                    }
                }

				var transactionGroup = node.Tag as FrameTransactionGroup;
				if (transactionGroup != null)
				{
					infos.AddRange(transactionGroup.Transactions);
				}
                // Item nodes add nothing, so a selection of only item rows gives an empty result
                // and disables the Discard and Revoke menu items.
                var ti = node.Tag as FrameTransactionInfo;
                if (ti != null)
                {
                    infos.Add(ti);
                }
			}

			// remove duplicates
			return infos.Distinct();
		}

		/// <summary>
		/// Maps the selected infos to their transactions for rollback; an empty list makes Discard
		/// return early.
		/// </summary>
		private List<CommittableTransaction> GetSelectedTransactionsFromTree()
        {
			return GetSelectedTransactionInfosFromTree().Select((ft) => ft.Transaction).ToList();
		}

		// Updates the text line at the bottom of the tree list view, that indicates how many items will not be saved.
		private void UpdateTreeInfoLine(IEnumerable<IDataItem> itemListNotSave)
		{
			// Counts unchecked items that IgnoreItem keeps, plus every injection, even though
			// IgnoreItem hides injections from the tree. Example: two unchecked injections and one
			// ignored spectrum give a count of 2.
			int counter = 0;
			foreach (IDataItem dataItem in itemListNotSave)
			{
				DataItemOperationType operationType = DataItemOperationType.Unknown;

				if (m_TransactionContext != null)
				{
					operationType = m_TransactionContext.GetOperationType(dataItem);
				}

				if (dataItem is IInjection || !IgnoreItem(dataItem, operationType))
				{
					++counter;
				}
			}

			// A count of zero hides both the icon and the label.
			if (counter < 1)
			{
				pictureBoxTreeInfoLine.Visible = false;
				labelTreeInfoLine.Visible = false;
			}
			else
			{
				// CloseWindow mode adds a warning icon because those items will be rolled back;
				// other modes show only the not-saving text.
				if (m_SaveMode == SaveMode.CloseWindow)
				{
					pictureBoxTreeInfoLine.Image = Resources.Warning_16x16;
					pictureBoxTreeInfoLine.Visible = true;
					if (counter == 1)
					{
						labelTreeInfoLine.Text = Resources.MSG_DISCARDING_ITEM_COUNT_SINGULAR;
					}
					else
					{
						labelTreeInfoLine.Text = string.Format(Resources.MSG_DISCARDING_ITEM_COUNT_PLURAL, counter);
					}
					labelTreeInfoLine.Visible = true;
				}
				else
				{
					pictureBoxTreeInfoLine.Visible = false;
					if (counter == 1)
					{
						labelTreeInfoLine.Text = Resources.MSG_NOT_SAVING_ITEM_COUNT_SINGULAR;
					}
					else
					{
						labelTreeInfoLine.Text = string.Format(Resources.MSG_NOT_SAVING_ITEM_COUNT_PLURAL, counter);
					}
					labelTreeInfoLine.Visible = true;
				}
			}
		}

		/// <summary>
		/// Hides helper items from the tree and from the count lists: anything under a processing
		/// method or a spectral library, reference and library spectra, items inside injections
		/// other than chromatograms, injections and electronic injection reports. Chromatograms
		/// stay visible only while their operation is Unknown, which is always the case when no
		/// context is given.
		/// </summary>
		private static bool IgnoreItem(IDataItem item, DataItemOperationType opType)
		{
			IProcessingMethod parentProcessingMethod = FrameTransactionContext.GetParentProcessingMethod(item);

			// ProcessingMethod: do not show
			if (parentProcessingMethod != null) { return true; }

			// ReferenceSpectrum: do not show
			if (item is IReferenceSpectrum) return true;

			ISpectraLibrary parentSpectralLibrary = FrameTransactionContext.GetParentSpectralLibrary(item);

			// items of a spectral library: do not show
			if (parentSpectralLibrary != null) return true;

			// LibrarySpectrum: do not show
			if (item is ILibrarySpectrum) return true;

			// chromatograms: only show those without a known operation
			if (item is IChromatogram && opType != DataItemOperationType.Unknown)
			{
				return true;
			}

			//don't show items that are in injections, except chromatograms
			if (!(item is IChromatogram) && FrameTransactionContext.GetParentInjection(item) != null) { return true; }

			// don't show injections
			if (item is IInjection) return true;

			// don't show ElectronicInjectionReport
			if (item is IElectronicInjectionReport) return true;

			return false;
		}

		// Updates the info text, save button, authorization control, comment control, and the
		// bottom line of the tree list view.
		private void OnListOfDataItemsChanged()
		{
			// Both lists are rebuilt from the tree's current check states on every call.
			OnListOfDataItemsChanged(
				new List<IDataItem>(GetDataItemsFromTree(true, false)),
				new List<IDataItem>(GetDataItemsFromTree(false, true)));
		}

		/// <summary>
		/// Layouts are removed only from the unsaved list, so an unchecked layout is neither
		/// counted in the info line nor named in the discard or not-saving text.
		/// </summary>
		private void OnListOfDataItemsChanged(List<IDataItem> items, List<IDataItem> notSaveItems)
		{
			//remove DataPresentationLayouts from the list
			notSaveItems.RemoveAll(dataItem => dataItem is IDataPresentationLayout);

			labelInfoText.Text = CreateInfoText(items, notSaveItems);
			UpdateSaveButton(items);
			UpdateTreeInfoLine(notSaveItems);

			treeListViewModifiedObjects.Sort();
			UpdateCommentAndAuthorization();
		}

		#region Handlers

		/// <summary>
		/// Authorization and comment are checked first, and a failure leaves the dialog open
		/// without a message from this method. The commit runs only if something is checked. In
		/// CloseWindow mode everything still open is then rolled back, and DialogResult is set only
		/// when no exception occurs.
		/// </summary>
		private void buttonAdvOk_Click(object sender, EventArgs e)
		{
			// Do not close dialog; try to save things.
			try
			{
				if (m_AuthorizationControl.Visible && !m_AuthorizationControl.ValidatePassword())
				{
					//Cancel OK
					return;
				}

				if (m_CommentControl.Visible && !m_CommentControl.IsCommentValid)
				{
					//Cancel OK
					return;
				}

                // Only checked group and transaction nodes are collected here; unchecked ones are
                // left open, or rolled back below in CloseWindow mode.
                var transactions = new List<CommittableTransaction>(GetTransactionsFromTree(true, false));
                if (m_SaveMode == SaveMode.CloseWindow)
				{
					// The closing state is set before committing. Every catch restores the state
					// captured in the constructor.
					EnvironmentState = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.EnvironmentState.StudioClosing;
				}

				// With nothing checked, no commit runs. The dialog still returns OK, and
				// CloseWindow mode still rolls back.
				if (transactions.Count > 0)
				{
                    // SD-21047: remove open raw data memory streams before an idle injection is serialized
                    if (m_TransactionContext.HasIdleInjectionsWithRawData)
                    {
                        // Raw data is removed and imported sequences are reset before the commit,
                        // so the committed state does not include them.
                        m_TransactionContext.RemoveIdleInjectionsRawData(transactions.OfType<Transaction>());
                    }

                    // SD-21045: restore the imported sequence's state as it was before the load
                    if (m_TransactionContext.HasConvertedImportedSequence)
                    {
                        m_TransactionContext.ResetConvertedImportedSequences();
                    }

                    // All checked transactions are committed in one call. The chromatogram cache
                    // is then written for the context's item when that item is a sequence.
                    m_TransactionContext.CommitMultipleTransactions(transactions, Comment, true, false, false, this);
					 ChromatogramCacheManager.WriteUpdatedChromatogramsToCache(m_TransactionContext.DataItem as ISequence, null);

                    // save comment (if any) to 'recent comment' cache
					if (!string.IsNullOrEmpty(Comment))
						RecentComments.SaveToRecentComments(Comment);
				}

				// The commit is already done at this point, so the rollback only discards the
				// transactions that were left unchecked.
				if (m_SaveMode == SaveMode.CloseWindow)
				{
					// All transactions have been processed in the earlier Commit* call. The rollback should be harmless.
					m_TransactionContext.RollbackAllOpenTransactions();
				}

                // Any exception skips this line and the dialog stays open after the error report.
                DialogResult = DialogResult.OK;
			}
			catch (ObjectValidationException ex)
			{
				EnvironmentState = m_InitialEnvironmentState;
				ex.ReportValidationError();
			}
			catch (MissingPrivilegeMultiException ex)
			{
				EnvironmentState = m_InitialEnvironmentState;
				MissingPrivilegeExceptionHandler.ReportMissingPrivileges(ex, this);
			}
			catch (CacheTransactionLockingException ex)
			{
				EnvironmentState = m_InitialEnvironmentState;
				ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageOnly);
			}
			catch (Exception ex)
			{
				EnvironmentState = m_InitialEnvironmentState;
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}

		/// <summary>
		/// This matches the designer setting of the Cancel button's DialogResult, which also closes
		/// the form.
		/// </summary>
		private void buttonAdvCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// In CloseWindow mode every open transaction is rolled back under the closing state. If
		/// the rollback fails, the state is restored and the dialog stays open.
		/// </summary>
		private void buttonAdvDontSave_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_SaveMode == SaveMode.CloseWindow)
				{
					EnvironmentState = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.EnvironmentState.StudioClosing;
					m_TransactionContext.RollbackAllOpenTransactions();
				}

				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{

				EnvironmentState = m_InitialEnvironmentState;
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}

		/// <summary>
		/// Ignores events that are not about a dialog node, and events raised while
		/// m_ChangingCheckStatesMyself is set. Otherwise the node passes the change on and the
		/// dependent UI is rebuilt once.
		/// </summary>
		private void treeListViewModifiedObjects_AfterCheck(object sender, ObjectEventArgs e)
		{
			var node = e.Object as SaveDialogTreeNode;
			if (node == null)
			{
				return;
			}

			if (m_ChangingCheckStatesMyself)
			{
				return;
			}

			node.PropagateCheckChange();
			
			OnListOfDataItemsChanged();
		}

		/// <summary>
		/// Space without modifiers toggles the selected node's check box, or the focused node's
		/// when nothing is selected.
		/// </summary>
		private void treeListViewModifiedObjects_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Space:
				if (!e.Control && !e.Alt && !e.Shift)
				{
					var node = treeListViewModifiedObjects.SelectedNode as SaveDialogTreeNode;
					if (node == null)
					{
						node = treeListViewModifiedObjects.FocusedNode as SaveDialogTreeNode;
					}
					if (node != null)
					{
						node.ToggleCheckState(false);
					}
				}
				break;
			}
		}
		
		/// <summary>
		/// Keeps the status column filling the width left over whenever the tree's client area
		/// changes.
		/// </summary>
		private void treeListViewModifiedObjects_ClientSizeChanged(object sender, EventArgs e)
		{
		    AutomaticallyResizeColumnWidths();
		}

		/// <summary>
		/// A right-click on a node that is already selected cancels the selection change, so a
		/// multi-selection survives opening the context menu.
		/// </summary>
		private void treeListViewModifiedObjects_BeforeSelect(object sender, ObjectCancelEventArgs e)
		{
			var node = e.Object as TreeListViewNode;
			if (node != null && Control.MouseButtons == MouseButtons.Right)
			{
				if (treeListViewModifiedObjects.SelectedNodes.Contains(node))
				{
					e.Cancel = true;
				}
			}
		}
		
		/// <summary>
		/// The selected transactions are rolled back first, and only then are their nodes removed.
		/// A group that loses its last child is removed; otherwise its name is refreshed. The
		/// dialog closes with OK once the tree is empty.
		/// </summary>
		private void ContextMenuItem_Discard(object sender, EventArgs e)
		{
			try
			{
				using (new WaitCursor())
				{
					List<CommittableTransaction> transactionsToRollback =
						GetSelectedTransactionsFromTree();

					if (transactionsToRollback.Count == 0)
					{
						return;
					}

					FrameTransactionContext.RollbackMultipleTransactions(transactionsToRollback);

					foreach (CommittableTransaction t in transactionsToRollback)
					{
						TreeListViewNode nodeOfT = FindTransactionNode(t);
						if (nodeOfT != null)
						{
							var tagInfo = nodeOfT.Tag as FrameTransactionInfo;
							TreeListViewNode parentNode = nodeOfT.Parent;
							nodeOfT.Remove();
							if (parentNode != null)
							{
								var tagGroup = parentNode.Tag as FrameTransactionGroup;
								// A transaction node's parent is always a group node, as
								// AddGroupNode builds it. Removing the info keeps the group's
								// count in step with the tree.
								tagGroup.Transactions.Remove(tagInfo);

								if (parentNode.Nodes.Count == 0)
								{
									parentNode.Remove();
								}
								else
								{
									// Discard mode refreshes only the group's name and status text
									// and leaves check states alone.
									UpdateStatusOfNode((SaveDialogTreeNode) parentNode, UpdateStatusMode.Discard,null);
								}
							}
						}
					}
					// With nothing left to save, the dialog closes with OK immediately, skipping
					// the UI refresh below.
					if (treeListViewModifiedObjects.Nodes.Count == 0)
					{
						DialogResult = DialogResult.OK;
						return;
					}
					PostProcessStatusColumn();
					OnListOfDataItemsChanged();
				}
			}
			catch (CacheTransactionException ex)
			{
				// Non-Cache exception that caused this has been handled in transaction rollback. We want to avoid 2 message
				// boxes to be displayed.
				if (ex.InnerException != null)
				{
					ChromeleonExceptionHandler.ReportError(ex.InnerException);
				}
				else
				{
					ChromeleonExceptionHandler.ReportError(ex); 
				}
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}

		/// <summary>
		/// Applies the same rule as the menu's enabled state: only transactions whose first item is
		/// locked by another instance of the current user are revoked.
		/// </summary>
		private void ContextMenuItem_RevokeOwnLocks(object sender, EventArgs e)
		{
			using (new WaitCursor())
			{
				var transactionsToRevoke = new List<CommittableTransaction>();

				IEnumerable<FrameTransactionInfo> infos = GetSelectedTransactionInfosFromTree();
				foreach (var transactionInfo in infos)
				{
					IDataItem dataItem = transactionInfo.DataItems.FirstOrDefault();
					if (dataItem != null && 
						dataItem.TransactionLockStatus.CurrentState == TransactionLockStates.LockedByOtherInstance &&
						dataItem.TransactionLockStatus.OtherInstance.UserId == LogonData.LoggedOnUser.Id)
					{
						transactionsToRevoke.Add(transactionInfo.Transaction);
					}
				}

				if (transactionsToRevoke.Count > 0)
				{
					try
					{
						// The try/finally always resets the flag, so later LockingChanged events
						// fall back to None mode even if the revoke throws.
						m_InRevokingOwnLocks = true;
						m_TransactionContext.RevokeOwnLocks(transactionsToRevoke);
					}
					finally
					{
						m_InRevokingOwnLocks = false;
					}
				}
			}
		}

		/// <summary>
		/// Starts a new locking refresh and shows the animation at once if any acquire is pending.
		/// </summary>
		private void ContextMenuItem_Refresh(object sender, EventArgs e)
		{
			m_TransactionContext.RefreshAllLockingInformation();
			UpdateRefreshIndicator();
		}

		/// <summary>
		/// KeyPreview is set in the designer, so F5 reaches the form before the focused control.
		/// </summary>
		private void FullSaveDialog_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.F5 && Control.ModifierKeys == Keys.None)
			{
				ContextMenuItem_Refresh(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Refreshes only the node of the changed transaction and then restyles the status column
		/// for all rows. A pending acquire on this transaction shows the animation directly;
		/// otherwise the whole tree is checked, because other transactions may still be pending.
		/// </summary>
		private void m_TransactionContext_LockingChanged(object sender, LockingChangedEventArgs e)
		{
			var node = FindTransactionNode(e.Transaction) as SaveDialogTreeNode;
			if (node != null)
			{
				UpdateStatusOfNode(node, m_InRevokingOwnLocks ? UpdateStatusMode.StealLock : UpdateStatusMode.None, null);
			}

			PostProcessStatusColumn();

			if (e.Status.HasPendingAcquire)
			{
				panelRefresh.Visible = true;
			}
			else
			{
				UpdateRefreshIndicator();
			}

			// Update buttons on node selection and also the info bar on the changed node.
			OnListOfDataItemsChanged();
		}

		/// <summary>
		/// Reacts only to a link label with exactly one link. The error is found through the row
		/// under the click position, the dialog is set to Cancel, and the error's item, with an
		/// optional page anchor, is opened through the URI handler service.
		/// </summary>
		private void treeListViewModifiedObjects_ItemObjectClicked(object sender, ObjectClickEventArgs e)
		{
			var hyperlinkLabel = e.Object as LinkLabel;
			if (hyperlinkLabel == null || hyperlinkLabel.Links.Count != 1)
			{
				return;
			}

			// deliver the node that holds the message component (start)
			var node = treeListViewModifiedObjects.GetNodeAt(e.Position) as SaveDialogTreeNode;

			if (node == null)
			{
				return;
			}

			var frameValidationError = node.DisplayedError;
			if (frameValidationError == null)
			{
				return;
			}

			var affectedDataItem = frameValidationError.Item;
			if (affectedDataItem == null)
			{
				return;
			}

            DialogResult = DialogResult.Cancel;

			// build uri to data item
			Uri affectedItemUri = affectedDataItem.Url;

			// append anchor if an ivalid object, pointing to an error
			if (!String.IsNullOrEmpty(frameValidationError.RelativeUriToPage))
			{
				// Example: an item address plus "#" plus the error's relative page address gives
				// the anchored URI opened next.
				affectedItemUri = new Uri(affectedItemUri + "#" + frameValidationError.RelativeUriToPage);
			}

			try
			{
				var uriHandler = ServiceLocator.GetService<IUriHandler>();
				if (uriHandler != null)
				{
					uriHandler.ProcessUri(affectedItemUri);
				}
			}
			catch (Exception ex)
			{
				ChromeleonExceptionHandler.ReportError(ex);
			}
		}
		
		/// <summary>
		/// Cancelling the event stops the default help behaviour, so only this dialog's topic is
		/// shown.
		/// </summary>
		private void OnShowHelp(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			DisplayHelpTopic();
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			hlpevent.Handled = true;
			DisplayHelpTopic();
		}

		/// <summary>
		/// While the constructor fills the tree, UpdateCommentAndAuthorization returns at its
		/// handle check, so this call is the first that can lay out the panel.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (!DesignMode)
			{
				m_TransactionContext.LockingChanged +=
					m_TransactionContext_LockingChanged;

				UpdateCommentAndAuthorization();
			}
			base.OnLoad(e);
		}

		/// <summary>
		/// The handler is removed on close so the context no longer calls into a closed form.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (!DesignMode)
			{
				m_TransactionContext.LockingChanged -=
					m_TransactionContext_LockingChanged;
			}
			base.OnClosed(e);
		}

		/// <summary>
		/// Column widths are set again after the form is shown and laid out, when the client size
		/// is final.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (!DesignMode)
			{
			   AutomaticallyResizeColumnWidths();
			}
		}

		#endregion Handlers
		
		#region Authorization and Comment
		/// <summary>
		/// Returns an empty string while the comment control is hidden, so no comment is committed
		/// or saved to recent comments in that case.
		/// </summary>
		public string Comment
		{
			get
			{
				if (m_CommentControl.Visible)
				{
					return m_CommentControl.Comment;
				}
				return string.Empty;
			}
		}

		private void OnCommentChanged(object sender, EventArgs args)
		{
			UpdateSaveButton();
		}
		
		/// <summary>
		/// Collects the items of checked transaction nodes and looks up their privileged actions,
		/// first by privilege id and then by action id. The comment panel is shown if any action is
		/// found, and authorization only if one of them requires it.
		/// </summary>
		private void UpdateCommentAndAuthorization()
		{
			//Check OnLoad for this assumption
			if(!m_TableLayoutAuthComment.IsHandleCreated)
			{
			    return;
			}

			// Collect all IDataItems from checked nodes
			var items = new List<IDataItem>();
			// Group nodes contribute no items because their Tag is a group. Their checked
			// transaction children are reached by the traversal.
			foreach (var node in Traverse( treeListViewModifiedObjects.Nodes.OfType<SaveDialogTreeNode>()))
			{
				if (node.Checked)
				{
					var fti = node.Tag as FrameTransactionInfo;
					if (fti != null)
					{
						items.AddRange(fti.DataItems);
					}
				}
			}

			//Collect the privileged action ids and privileged actions related to these ids in order to speed up the retrieval
			//of the registered privileged action for each data item.
			List<string> privilegeIds = new List<string>();
			List<string> privilegedActionIds = new List<string>();
			// Ids are gathered per distinct item, but both lookups below receive the full item
			// list, which may hold duplicates.
			foreach (IDataItem item in items.Distinct())
			{
				privilegeIds.AddRange(item.GetPrivilegeIds());
				privilegedActionIds.AddRange(item.GetPrivilegedActionIds());
			}

			IEnumerable<IPrivilegedAction> registeredActions =
				items.GetPrivilegedActionsByPrivilegeId(privilegeIds);

			List<IPrivilegedAction> privilegedActions = registeredActions != null
				? registeredActions.ToList()
				: new List<IPrivilegedAction>();

			if (privilegedActionIds.Any())
			{
				registeredActions = items.GetPrivilegedActionsById(privilegedActionIds);
				if (registeredActions != null)
				{
					privilegedActions.AddRange(registeredActions);
				}
			}

			//Show comments if at least one item is registered
			if (privilegedActions.Any())
			{
				ShowCommentAndAuthorization();

				//Show authorization only if at least one item requires an authorization
				if (privilegedActions.Any(item => (item != null) && item.AuthorizationRequired))
				{
					ShowAuthorization();
				}
				else
				{
					HideAuthorization();
				}

				m_CommentControl.PrivilegedActions = privilegedActions;
				UpdateSaveButton(items);
			}
			else
			{
				HideCommentAndAuthorization();
			}
		}

		#region Authorization
		/// <summary>
		/// Grows the table by the control's height plus the separator's. Because of the handle and
		/// visibility guard, repeated calls change nothing.
		/// </summary>
		private void ShowAuthorization()
		{
			if (m_AuthorizationControl.IsHandleCreated && !m_AuthorizationControl.Visible)
			{
				int authorizationSize = m_AuthorizationControl.Height + m_AuthorizationSeparator.Height;
				m_AuthorizationControl.Visible = true;
				m_AuthorizationSeparator.Visible = true;
				m_TableLayoutAuthComment.Height += authorizationSize;
			}
		}

		/// <summary>
		/// Shrinks the table by the same amount that ShowAuthorization added, guarded so it happens
		/// only once.
		/// </summary>
		private void HideAuthorization()
		{
			if (m_AuthorizationControl.IsHandleCreated && m_AuthorizationControl.Visible)
			{
				int authorizationSize = m_AuthorizationControl.Height + m_AuthorizationSeparator.Height;
				m_AuthorizationControl.Visible = false;
				m_AuthorizationSeparator.Visible = false;
				m_TableLayoutAuthComment.Height -= authorizationSize;
			}
		}
		#endregion Authorization

		#region Comment
		/// <summary>
		/// The whole form grows by the table's height so the tree keeps its size when the panel
		/// appears.
		/// </summary>
		private void ShowCommentAndAuthorization()
		{
			if (m_TableLayoutAuthComment.IsHandleCreated && !m_TableLayoutAuthComment.Visible)
			{
				m_TableLayoutAuthComment.Visible = true;
				Height += m_TableLayoutAuthComment.Height;
			}
		}

		/// <summary>
		/// The form shrinks by the table's current height when the panel is hidden.
		/// </summary>
		private void HideCommentAndAuthorization()
		{
			if (m_TableLayoutAuthComment.IsHandleCreated && m_TableLayoutAuthComment.Visible)
			{
				m_TableLayoutAuthComment.Visible = false;
				Height -= m_TableLayoutAuthComment.Height;
			}
		}
		#endregion Comment

		/// <summary>
		/// A lazy traversal with an explicit stack: each node is yielded before its children.
		/// Because children are pushed in order, siblings come out in reverse.
		/// </summary>
		private static IEnumerable<SaveDialogTreeNode> Traverse(IEnumerable<SaveDialogTreeNode> rootNodes)
        {
			var stack = new Stack<SaveDialogTreeNode>(rootNodes);

			while (stack.Count > 0)
			{
				var current = stack.Pop();
				yield return current;
				foreach (SaveDialogTreeNode node in current.Nodes)
				{
					stack.Push(node);
				}
			}
		}

		#endregion // Authorization and Comment

		#region Designer

		private System.ComponentModel.IContainer components;
		private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
		private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
		private global::Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel;
		private System.Windows.Forms.Panel panelTreeList;
		private System.Windows.Forms.Label labelTreeInfoLine;
		private System.Windows.Forms.PictureBox pictureBoxTreeInfoLine;
		private LidorSystems.IntegralUI.Lists.TreeListView treeListViewModifiedObjects;
		private System.Windows.Forms.Label labelInfoText;
		private Syncfusion.Windows.Forms.ButtonAdv buttonAdvDontSave;
		private System.Windows.Forms.Panel panelRefresh;
		private System.Windows.Forms.PictureBox pictureBoxRefresh;
		private System.Windows.Forms.Label labelRefreshIndicator;
		private System.Windows.Forms.TableLayoutPanel m_TableLayoutAuthComment;
		private Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.CommentControl m_CommentControl;
		private global::Mivotor.Common.Controls.SeparatorLine m_AuthorizationSeparator;
		private Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.AuthorizationControl m_AuthorizationControl;
		private System.Windows.Forms.Panel m_PanelRoot;

		/// <summary>
		/// Disposes the designer container together with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets KeyPreview so F5 reaches FullSaveDialog_KeyDown, and makes the Cancel button the
		/// form's CancelButton. It also wires the tree's check, select, click, resize and key
		/// events and the comment control's CommentChanged event to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FullSaveDialog));
			LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn1 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
			LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn2 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
			LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn3 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
			LidorSystems.IntegralUI.Lists.Style.TreeListViewFormatStyle treeListViewFormatStyle1 = new LidorSystems.IntegralUI.Lists.Style.TreeListViewFormatStyle();
			LidorSystems.IntegralUI.Style.BorderCornerShape borderCornerShape1 = new LidorSystems.IntegralUI.Style.BorderCornerShape();
			LidorSystems.IntegralUI.Style.WatermarkImage watermarkImage1 = new LidorSystems.IntegralUI.Style.WatermarkImage();
			this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
			this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
			this.formBackgroundPanel = new global::Mivotor.Common.Controls.FormBackgroundPanel(this.components);
			this.labelInfoText = new System.Windows.Forms.Label();
			this.m_PanelRoot = new System.Windows.Forms.Panel();
			this.panelTreeList = new System.Windows.Forms.Panel();
			this.labelTreeInfoLine = new System.Windows.Forms.Label();
			this.pictureBoxTreeInfoLine = new System.Windows.Forms.PictureBox();
			this.treeListViewModifiedObjects = new LidorSystems.IntegralUI.Lists.TreeListView();
			this.m_TableLayoutAuthComment = new System.Windows.Forms.TableLayoutPanel();
			this.m_AuthorizationSeparator = new global::Mivotor.Common.Controls.SeparatorLine();
			this.panelRefresh = new System.Windows.Forms.Panel();
			this.labelRefreshIndicator = new System.Windows.Forms.Label();
			this.pictureBoxRefresh = new System.Windows.Forms.PictureBox();
			this.buttonAdvDontSave = new Syncfusion.Windows.Forms.ButtonAdv();
			this.m_CommentControl = new Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.CommentControl();
			this.m_AuthorizationControl = new Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction.AuthorizationControl();
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).BeginInit();
			this.formBackgroundPanel.SuspendLayout();
			this.m_PanelRoot.SuspendLayout();
			this.panelTreeList.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTreeInfoLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.treeListViewModifiedObjects)).BeginInit();
			this.m_TableLayoutAuthComment.SuspendLayout();
			this.panelRefresh.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxRefresh)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonAdvOk
			// 
			resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
			this.buttonAdvOk.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Flat;
			this.buttonAdvOk.Name = "buttonAdvOk";
			this.buttonAdvOk.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black)
						| Syncfusion.Windows.Forms.Office2007Theme.Silver)));
			this.buttonAdvOk.Click += new System.EventHandler(this.buttonAdvOk_Click);
			// 
			// buttonAdvCancel
			// 
			resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
			this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Flat;
			this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonAdvCancel.Name = "buttonAdvCancel";
			this.buttonAdvCancel.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black)
						| Syncfusion.Windows.Forms.Office2007Theme.Silver)));
			this.buttonAdvCancel.Click += new System.EventHandler(this.buttonAdvCancel_Click);
			// 
			// formBackgroundPanel
			// 
			this.formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
			this.formBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.formBackgroundPanel.Controls.Add(this.labelInfoText);
			this.formBackgroundPanel.Controls.Add(this.m_PanelRoot);
			this.formBackgroundPanel.Controls.Add(this.panelRefresh);
			this.formBackgroundPanel.Controls.Add(this.buttonAdvOk);
			this.formBackgroundPanel.Controls.Add(this.buttonAdvDontSave);
			this.formBackgroundPanel.Controls.Add(this.buttonAdvCancel);
			resources.ApplyResources(this.formBackgroundPanel, "formBackgroundPanel");
			this.formBackgroundPanel.Name = "formBackgroundPanel";
			this.formBackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black)
						| Syncfusion.Windows.Forms.Office2007Theme.Silver)));
			// 
			// labelInfoText
			// 
			resources.ApplyResources(this.labelInfoText, "labelInfoText");
			this.labelInfoText.BackColor = System.Drawing.Color.Transparent;
			this.labelInfoText.Name = "labelInfoText";
			// 
			// m_PanelRoot
			// 
			resources.ApplyResources(this.m_PanelRoot, "m_PanelRoot");
			this.m_PanelRoot.BackColor = System.Drawing.Color.Transparent;
			this.m_PanelRoot.Controls.Add(this.panelTreeList);
			this.m_PanelRoot.Controls.Add(this.m_TableLayoutAuthComment);
			this.m_PanelRoot.Name = "m_PanelRoot";
			// 
			// panelTreeList
			// 
			this.panelTreeList.Controls.Add(this.labelTreeInfoLine);
			this.panelTreeList.Controls.Add(this.pictureBoxTreeInfoLine);
			this.panelTreeList.Controls.Add(this.treeListViewModifiedObjects);
			resources.ApplyResources(this.panelTreeList, "panelTreeList");
			this.panelTreeList.Name = "panelTreeList";
			// 
			// labelTreeInfoLine
			// 
			resources.ApplyResources(this.labelTreeInfoLine, "labelTreeInfoLine");
			this.labelTreeInfoLine.Name = "labelTreeInfoLine";
			// 
			// pictureBoxTreeInfoLine
			// 
			resources.ApplyResources(this.pictureBoxTreeInfoLine, "pictureBoxTreeInfoLine");
			this.pictureBoxTreeInfoLine.Name = "pictureBoxTreeInfoLine";
			this.pictureBoxTreeInfoLine.TabStop = false;
			// 
			// treeListViewModifiedObjects
			// 
			resources.ApplyResources(this.treeListViewModifiedObjects, "treeListViewModifiedObjects");
			this.treeListViewModifiedObjects.CheckBoxes = true;
			treeListViewColumn1.ContentControlVisibility = LidorSystems.IntegralUI.Lists.ContentControlVisibility.DisplayStatusColumn;
			treeListViewColumn1.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn1.FooterRect")));
			treeListViewColumn1.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn1.HeaderRect")));
			treeListViewColumn1.Width = 132;
			treeListViewColumn2.ContentControlVisibility = LidorSystems.IntegralUI.Lists.ContentControlVisibility.DisplayStatusColumn;
			treeListViewColumn2.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn2.FooterRect")));
			treeListViewColumn2.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn2.HeaderRect")));
			treeListViewColumn2.Width = 100;
			treeListViewColumn3.ContentControlVisibility = LidorSystems.IntegralUI.Lists.ContentControlVisibility.DisplayStatusColumn;
			treeListViewColumn3.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn3.FooterRect")));
			treeListViewColumn3.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn3.HeaderRect")));
			treeListViewColumn3.Width = 132;
			this.treeListViewModifiedObjects.Columns.AddRange(new object[] {
            treeListViewColumn1,
            treeListViewColumn2,
            treeListViewColumn3});
			this.treeListViewModifiedObjects.ColumnSpacing = 1;
			this.treeListViewModifiedObjects.ContentPanel.BackColor = System.Drawing.Color.Transparent;
			this.treeListViewModifiedObjects.ContentPanel.Location = ((System.Drawing.Point)(resources.GetObject("treeListViewModifiedObjects.ContentPanel.Location")));
			this.treeListViewModifiedObjects.ContentPanel.Name = "";
			this.treeListViewModifiedObjects.ContentPanel.Size = ((System.Drawing.Size)(resources.GetObject("treeListViewModifiedObjects.ContentPanel.Size")));
			this.treeListViewModifiedObjects.ContentPanel.TabIndex = ((int)(resources.GetObject("treeListViewModifiedObjects.ContentPanel.TabIndex")));
			this.treeListViewModifiedObjects.ContentPanel.TabStop = false;
			this.treeListViewModifiedObjects.Cursor = System.Windows.Forms.Cursors.Default;
			this.treeListViewModifiedObjects.Footer = false;
			borderCornerShape1.BottomLeft = LidorSystems.IntegralUI.Style.CornerShape.Rectangular;
			borderCornerShape1.BottomRight = LidorSystems.IntegralUI.Style.CornerShape.Rectangular;
			borderCornerShape1.TopLeft = LidorSystems.IntegralUI.Style.CornerShape.Rectangular;
			borderCornerShape1.TopRight = LidorSystems.IntegralUI.Style.CornerShape.Rectangular;
			treeListViewFormatStyle1.BorderCornerShape = borderCornerShape1;
			treeListViewFormatStyle1.BorderLineStyle = LidorSystems.IntegralUI.Style.LineStyle.Empty;
			treeListViewFormatStyle1.LineStyle = LidorSystems.IntegralUI.Style.LineStyle.ThinLine;
			this.treeListViewModifiedObjects.FormatStyle = treeListViewFormatStyle1;
			this.treeListViewModifiedObjects.Name = "treeListViewModifiedObjects";
			this.treeListViewModifiedObjects.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.treeListViewModifiedObjects.UseTheme = true;
			this.treeListViewModifiedObjects.WatermarkImage = watermarkImage1;
			this.treeListViewModifiedObjects.AfterCheck += new LidorSystems.IntegralUI.ObjectEventHandler(this.treeListViewModifiedObjects_AfterCheck);
			this.treeListViewModifiedObjects.BeforeSelect += new LidorSystems.IntegralUI.ObjectCancelEventHandler(this.treeListViewModifiedObjects_BeforeSelect);
			this.treeListViewModifiedObjects.ItemObjectClicked += new LidorSystems.IntegralUI.ObjectClickEventHandler(this.treeListViewModifiedObjects_ItemObjectClicked);
			this.treeListViewModifiedObjects.ClientSizeChanged += new System.EventHandler(this.treeListViewModifiedObjects_ClientSizeChanged);
			this.treeListViewModifiedObjects.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeListViewModifiedObjects_KeyDown);
			// 
			// m_TableLayoutAuthComment
			// 
			resources.ApplyResources(this.m_TableLayoutAuthComment, "m_TableLayoutAuthComment");
			this.m_TableLayoutAuthComment.Controls.Add(this.m_CommentControl, 0, 2);
			this.m_TableLayoutAuthComment.Controls.Add(this.m_AuthorizationSeparator, 0, 0);
			this.m_TableLayoutAuthComment.Controls.Add(this.m_AuthorizationControl, 0, 1);
			this.m_TableLayoutAuthComment.Name = "m_TableLayoutAuthComment";
			// 
			// m_AuthorizationSeparator
			// 
			this.m_AuthorizationSeparator.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_AuthorizationSeparator, "m_AuthorizationSeparator");
			this.m_AuthorizationSeparator.Image = null;
			this.m_AuthorizationSeparator.LineColor = System.Drawing.Color.LightGray;
			this.m_AuthorizationSeparator.Name = "m_AuthorizationSeparator";
			this.m_AuthorizationSeparator.TabStop = false;
			// 
			// panelRefresh
			// 
			resources.ApplyResources(this.panelRefresh, "panelRefresh");
			this.panelRefresh.BackColor = System.Drawing.Color.Transparent;
			this.panelRefresh.Controls.Add(this.labelRefreshIndicator);
			this.panelRefresh.Controls.Add(this.pictureBoxRefresh);
			this.panelRefresh.ForeColor = System.Drawing.SystemColors.ControlText;
			this.panelRefresh.Name = "panelRefresh";
			// 
			// labelRefreshIndicator
			// 
			resources.ApplyResources(this.labelRefreshIndicator, "labelRefreshIndicator");
			this.labelRefreshIndicator.Name = "labelRefreshIndicator";
			// 
			// pictureBoxRefresh
			// 
			resources.ApplyResources(this.pictureBoxRefresh, "pictureBoxRefresh");
			this.pictureBoxRefresh.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.UpdateProgress;
			this.pictureBoxRefresh.Name = "pictureBoxRefresh";
			this.pictureBoxRefresh.TabStop = false;
			// 
			// buttonAdvDontSave
			// 
			resources.ApplyResources(this.buttonAdvDontSave, "buttonAdvDontSave");
			this.buttonAdvDontSave.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Flat;
			this.buttonAdvDontSave.Name = "buttonAdvDontSave";
			this.buttonAdvDontSave.Click += new System.EventHandler(this.buttonAdvDontSave_Click);
			// 
			// m_CommentControl
			// 
			resources.ApplyResources(this.m_CommentControl, "m_CommentControl");
			this.m_CommentControl.Name = "m_CommentControl";
			this.m_CommentControl.CommentChanged += new EventHandler(OnCommentChanged);
			// 
			// m_AuthorizationControl
			// 
			resources.ApplyResources(this.m_AuthorizationControl, "m_AuthorizationControl");
			this.m_AuthorizationControl.Name = "m_AuthorizationControl";
			// 
			// FullSaveDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonAdvCancel;
			this.Controls.Add(this.formBackgroundPanel);
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnShowHelp);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FullSaveDialog_KeyDown);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FullSaveDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).EndInit();
			this.formBackgroundPanel.ResumeLayout(false);
			this.formBackgroundPanel.PerformLayout();
			this.m_PanelRoot.ResumeLayout(false);
			this.panelTreeList.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTreeInfoLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.treeListViewModifiedObjects)).EndInit();
			this.m_TableLayoutAuthComment.ResumeLayout(false);
			this.panelRefresh.ResumeLayout(false);
			this.panelRefresh.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxRefresh)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
