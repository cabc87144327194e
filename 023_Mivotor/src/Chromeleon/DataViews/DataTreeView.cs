/*
 * Hosts a WinForms user control that shows data vaults and their data items as a Syncfusion tree,
 * and routes commands such as copy, cut, paste, delete, rename, backup, restore, new folder and
 * new query to the selected or right-clicked node's item through helpers like DataOperator and
 * ConsoleHelper. On load it caches discovery data, builds the vault list, restores the saved
 * filter option and last selection, then clears that cache. Nodes queued on m_ExpandingNodes are
 * filled in later by OnApplicationIdle inside one batched tree update. Selection is shared with
 * the console environment: a refresh clears the console's selected item, waits for the data view
 * to release it, rebuilds the tree and hands the working copy of the new selection back.
 */
namespace Mivotor.Chromeleon.DataViews
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.ConsoleFramework;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.DataViews.Properties;
	using Mivotor.Chromeleon.Discovery.Client;
	using Mivotor.Chromeleon.Functionality.DataItemUtilities;
	using Mivotor.Chromeleon.Functionality.Exporting.WorklistImport;
	using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
	using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
	using Mivotor.Chromeleon.UserInterface.DataTypeControls;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
	using Mivotor.Common.Controls;
	using Mivotor.Common.Utilities;
	using Syncfusion.Windows.Forms;
	using Syncfusion.Windows.Forms.Tools;

	using Brimerel.Chromeleon.Sdk.Addins;
	using Brimerel.DataImport.Utilities;

	/// <summary>
	/// A User Control showing a tree based on DataItem contents
	/// </summary>
	public partial class DataTreeView : UserControl
	{
		private readonly NodeComparer m_Comparer = new NodeComparer();
		private List<Uri> m_ExpandedFolders = new List<Uri>();
		/// <summary>
		/// Nodes waiting to be filled; OnApplicationIdle pops them last-in first-out and skips any
		/// that no longer belong to m_TreeFolders.
		/// </summary>
		private readonly Stack<DataItemNode> m_ExpandingNodes = new Stack<DataItemNode>();
		private DataItemNode m_CurrentNode;
		private bool m_DelaySelect;
		private bool m_Dragging;
		private TreeViewAdvDragHighlightTracker m_DragHighlightTracker;
		private UriItems m_DragItems;
		private bool m_MouseDown;
		private bool m_TreeDragOver;
		private DataItemNode m_LastHandledNode;
		private DataItemNode m_RightMouseNode;
		private DataItemNode m_SaveSelectedNode;
		private DataItemNode m_FocusNodeAfterRename;
		private DataItemNode m_EditingNode;
		private List<Uri> m_CachedDropUris = new List<Uri>();
		private IConsoleEnvironment m_ConsoleEnvironment;
		private DataVaultFilterOption m_DataVaultFilterOption;
		private DataVaultBindingList m_DataVaultList;
		private bool m_UpdatingTree;
		/// <summary>
		/// Vaults passing the current filter; null means FilteredDataVaultList recomputes it on the
		/// next read.
		/// </summary>
		private IList<IDataSource> m_FilteredDataVaultList;
		private IEnumerable<ToolStripItem> m_FavoriteMenuItems;
		private List<ToolStripMenuItem> m_ThirdPartyItems;
		private DataItemNode m_MouseDownNode;
		private bool m_AllowNodeExpand;
		private SimpleCommandContext m_SimpleCommandContext;
		/// <summary>
		/// Set only once a third-party manager is found, so until then the add-in list is rebuilt,
		/// empty, on every read.
		/// </summary>
		private bool m_AddinsInitialized;
		private string m_FilterText;
		private Uri m_SavedSelectedItemUri;
		private bool m_ReloadingDataItem;
		/// <summary>
		/// Import plug-ins found at construction; an empty array when no ImportAddinManager is
		/// registered, so later code can enumerate it without a null check.
		/// </summary>
		private IImportPluginInfo[] m_Plugins;

		private IContainer components;
		private ContextMenuStrip m_ContextMenu;
		private ToolStripMenuItem m_CopyMenuItem;
		private ToolStripMenuItem m_CutMenuItem;
		private ToolStripMenuItem m_PasteMenuItem;
		private ToolStripSeparator m_SeparatorAfterPaste;
		private ToolStripMenuItem m_RenameMenuItem;
		private ToolStripMenuItem m_DeleteMenuItem;
		private ToolStripMenuItem m_NewFolderMenuItem;
		private ToolStripSeparator m_SeparatorAfterQuery;
		private ToolStripMenuItem m_PropertiesMenuItem;
		private ToolStripMenuItem m_NewSequenceMenuItem;
		private System.Windows.Forms.Timer m_Timer;
		private ToolStripMenuItem m_LockMenuItem;
		private ToolStripMenuItem m_CustomVariablesMenuItem;
		private ToolStripMenuItem m_BackupMenuItem;
		private Label m_LabelTopBorder;
		private ToolStripMenuItem m_NewQueryMenuItem;
		private ToolStripMenuItem m_ShowAuditTrailMenuItem;
		private TreeViewAdv m_TreeFolders;
		private ToolStripMenuItem m_PrintMenuItem;
		private ToolStripMenuItem m_ExportMenuItem;
		private ToolStripSeparator m_SeparatorAfterExport;
		private ToolStripSeparator m_MenuItemDataVaultSeparator;
		private ToolStripMenuItem m_MenuItemAddDataVaultFavorite;
		private ToolStripMenuItem m_MenuItemRemoveDataVaultFavorite;
		private ServiceView m_DataVaultServiceStatus;
		private Label m_LabelTopBorderGap;
		private FilterBar m_FilterBar;
		private Label m_LabelFilterBarGap;
		private System.Windows.Forms.Timer m_DragOverTimer;
		private ToolStripMenuItem m_MenuItemEmptyRecycleBin;
		private ToolStripSeparator m_SeparatorMarkImportAsNative;
		private ToolStripMenuItem m_MarkImportAsNativeMenuItem;
		private ToolStripMenuItem m_DeleteRawDataMenuItem;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataTreeView"/> class.
		/// </summary>
		/// <param name="consoleEnvironment">
		/// The console environment that the data tree will represent
		/// and use for console specific functions
		/// </param>
		public DataTreeView(IConsoleEnvironment consoleEnvironment)
		{
			// The setter also forwards the environment to CommandContext, creating the
			// SimpleCommandContext on first use with the environment already stored.
			ConsoleEnvironment = consoleEnvironment;

			InitializeComponent();

			m_LabelTopBorder.BackColor = Office2007Colors.Default.GroupBarBorderColor;
			BackColor = m_TreeFolders.BackColor;

			var service = ServiceLocator.GetService<ImportAddinManager>();
			m_Plugins = service?.GetImportPlugins().ToArray() ?? new IImportPluginInfo[0];
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataTreeView"/> class.
		/// </summary>
		/// <remarks>
		/// This parameterless constructor exist only for supporting designer.
		/// </remarks>
		public DataTreeView()
			: this(null)
		{
			return;
		}

		/// <summary>
		/// Builds one menu item per console data context-menu command from the third-party manager,
		/// each bound to CommandContext, tagged with its command and wired to
		/// OnExtensionToolStripMenuItemClick.
		/// </summary>
		private IEnumerable<ToolStripMenuItem> ThirdPartyItems
		{
			get
			{
				if (!m_AddinsInitialized)
				{
					m_ThirdPartyItems = new List<ToolStripMenuItem>();
					var thirdPartyManager = ServiceLocator.GetService<IThirdPartyManager>();
					if (thirdPartyManager != null)
					{
						foreach (IMenuCommandInfo consoleDataContextMenuCommand in thirdPartyManager.GetConsoleDataContextMenuCommands())
						{
							consoleDataContextMenuCommand.AssignCommandContext(CommandContext);
							var menuItem = new ToolStripMenuItem(consoleDataContextMenuCommand.Name)
							{
								Tag = consoleDataContextMenuCommand,
								Image = consoleDataContextMenuCommand.Image,
								ToolTipText = consoleDataContextMenuCommand.Description
							};
							menuItem.Click += OnExtensionToolStripMenuItemClick;
							m_ThirdPartyItems.Add(menuItem);
						}

						m_AddinsInitialized = true;
					}
				}

				foreach (var menuItem in m_ThirdPartyItems)
				{
					var commandNode = menuItem.Tag as IMenuCommandInfo;
					if (commandNode != null)
					{
						// Enabled state is asked again on every read, so the items reflect the
						// moment the menu is read; a disabled item shows the returned reason as
						// its tooltip instead of the description.
						menuItem.Enabled = commandNode.IsEnabled(out var reason);
						menuItem.ToolTipText = !menuItem.Enabled
							? reason
							: commandNode.Description;
					}
				}

				return m_ThirdPartyItems;
			}
		}

		private bool DragOverTimerReached { get; set; }

		/// <summary>
		/// False when there is no environment, as with the designer constructor.
		/// </summary>
		private bool ConsoleLoading => ConsoleEnvironment?.IsConsoleLoading ?? false;

		private IEnumerable<ToolStripItem> FavoriteMenuItems
		{
			get
			{
				if (m_FavoriteMenuItems == null)
				{
					m_FavoriteMenuItems = new ToolStripItem[] { m_MenuItemAddDataVaultFavorite, m_MenuItemRemoveDataVaultFavorite };
				}

				return m_FavoriteMenuItems;
			}
		}

		/// <summary>
		/// Gets or sets the list of data vaults in the tree.
		/// </summary>
		private DataVaultBindingList DataVaultList
		{
			get
			{
				return m_DataVaultList;
			}

			set
			{
				if (!ReferenceEquals(value, m_DataVaultList))
				{
					m_DataVaultList = value;
				}
			}
		}

		private IList<IDataSource> FilteredDataVaultList
		{
			get
			{
				if (m_FilteredDataVaultList == null)
				{
					m_FilteredDataVaultList = GetFilteredDataVaults(DataVaultFilterOption);
				}

				return m_FilteredDataVaultList;
			}

			// A non-null list rebuilds the tree only when GetDisplayedDataVaults differs from the
			// vault nodes now under the root; SequenceEqual compares order too, so the same three
			// vaults in the same order cause no UpdateTree, while a swapped pair does.
			set
			{
				m_FilteredDataVaultList = value;
				if (m_FilteredDataVaultList != null)
				{
					if (!GetDisplayedDataVaults().SequenceEqual(DisplayedDataVaults))
					{
						UpdateTree();
					}
				}
			}
		}

		/// <summary>
		/// Vaults of the root's DataVaultNode children in tree order; root nodes of other types are
		/// skipped.
		/// </summary>
		private IEnumerable<IDataSource> DisplayedDataVaults => m_TreeFolders.Root.Nodes.OfType<DataVaultNode>().Select(node => node.DataVault);

		private DataVaultFilterOption DataVaultFilterOption
		{
			get
			{
				return m_DataVaultFilterOption;
			}

			set
			{
				// Assigning the current value does nothing; a change persists the option, then
				// assigns the newly filtered list, which may rebuild the tree.
				if (value != m_DataVaultFilterOption)
				{
					m_DataVaultFilterOption = value;
					SaveDataVaultFilterOption(m_DataVaultFilterOption);
					FilteredDataVaultList = GetFilteredDataVaults(m_DataVaultFilterOption);
				}
			}
		}

		private IConsoleEnvironment ConsoleEnvironment
		{
			get
			{
				return m_ConsoleEnvironment;
			}

			set
			{
				if (!ReferenceEquals(value, m_ConsoleEnvironment))
				{
					m_ConsoleEnvironment = value;
				}

				// Runs even when the reference is unchanged, keeping the command context in step
				// with the environment.
				CommandContext.ConsoleEnvironment = value;
			}
		}

		private SimpleCommandContext CommandContext => m_SimpleCommandContext ?? (m_SimpleCommandContext = new SimpleCommandContext(ConsoleEnvironment));

		private bool CanLeaveSelectedNode
		{
			get
			{
				// True when nothing is selected, so callers may proceed freely.
				bool canLeave = true;

				var localNode = SelectedItem;
				if (localNode != null)
				{
					// The item is detached while ConsoleHelper.PrepareDeselection decides, then
					// reattached only if the node was not deleted in the meantime.
					DetachNodeItem(localNode);
					var canLeaveItem = localNode.WorkingDataItem();

					canLeave = ConsoleHelper.PrepareDeselection(canLeaveItem);
					if (!localNode.Deleted)
					{
						AttachNodeItem(localNode);
					}
				}

				return canLeave;
			}
		}

		private DataItemNode SelectedNode
		{
			get
			{
				return m_TreeFolders.SelectedNode as DataItemNode;
			}

			set
			{
				m_TreeFolders.SelectedNode = value;
			}
		}

		internal IDataItem SelectedItem
		{
			get
			{
				var node = SelectedNode;
				// Null both when nothing is selected and when the selected tree node is not a
				// DataItemNode.
				return node == null ? null : node.DataItem;
			}
		}

		private IDataItem RightMouseItem
		{
			get
			{
				return m_RightMouseNode == null ? null : m_RightMouseNode.DataItem;
			}
		}

		internal void BackupSelectedNode()
		{
			var toBackupItem = SelectedItem;
			if (toBackupItem != null)
			{
				// Backup and copy act on the working copy of the item; nothing happens when there
				// is no selection or no working item.
				var targetItem = toBackupItem.WorkingDataItem();
				if (targetItem != null)
				{
					BackupDataItem(targetItem);
				}
			}
		}

		internal void CopySelectedNode()
		{
			var toCopyItem = SelectedItem;
			if (toCopyItem != null)
			{
				var targetItem = toCopyItem.WorkingDataItem();
				if (targetItem != null)
				{
					DataOperator.CopyItem(targetItem);
				}
			}
		}

		internal void CutSelectedNode()
		{
			// Passes the stored item rather than its working copy, and passes null when nothing is
			// selected.
			DataOperator.CutItem(SelectedItem);
		}

		internal void DeleteSelectedNode()
		{
			DeleteNode(SelectedNode);
		}

		private void DeleteNode(DataItemNode node)
		{
			var item = node.DataItem;

			// The recycle bin itself is never deleted.
			if (RecycleBin.IsRecycleBin(item))
			{
				return;
			}

			// When the current selection lies under the node being deleted, selection first moves
			// to that node; if the move does not take, for example because the current item
			// refuses to be left, the delete is abandoned.
			if (ClipboardManager.IsDescendantDataItem(item as IParentItem, SelectedItem))
			{
				ResetRMouseAction();
				HandleNodeSelection(node);
				if (!ReferenceEquals(item, SelectedItem))
				{
					return;
				}
			}

			DeleteItem(item);
			// The remaining steps apply only while the deleted node is still the selected one.
			if (!ReferenceEquals(SelectedNode, node))
			{
				return;
			}

			if ((item is ISequence || item is IInjectionQueryDataItem))
			{
				// A sequence or injection query with no open transaction context gets a fresh one
				// against the console environment.
				if (DataTransactionContext.OpenCount(item) == 0)
				{
					DataTransactionContext.CreateTxContext(item, ConsoleEnvironment);
				}
			}
		}

		internal void RenameSelectedNode()
		{
			RenameTreeNode(SelectedNode);
		}

		internal void CreateNewFolder()
		{
			var folder = SelectedItem as IFolder;
			if (folder != null)
			{
				CreateNewFolder(folder);
			}
		}

		internal void CreateNewInjectionQuery()
		{
			// Nothing is created if the current selection refuses to be left; on success the new
			// query's node becomes selected.
			if (!CanLeaveSelectedNode)
			{
				return;
			}

			IInjectionQueryDataItem injectionQueryDataItem;
			if (ConsoleHelper.TryCreateInjectionQuery(ConsoleEnvironment, SelectedItem, out injectionQueryDataItem))
			{
				SelectedNode = GetTreeNode(injectionQueryDataItem.Url, true);
			}
		}

		internal void PasteSelectedNode()
		{
			PasteItem(SelectedItem);
		}

		internal void RefreshSelectedNode()
		{
			// The continuation below runs through the UI synchronization context, so a disposed or
			// handle-less control returns first.
			if (IsDisposed || !IsHandleCreated)
			{
				return;
			}

			if ((ConsoleEnvironment != null) && (ConsoleEnvironment.SelectedDataItem != null))
			{
				// Clearing the console selection lets the data view release its active item before
				// the tree is rebuilt.
				ConsoleEnvironment.SelectedDataItem = null;
			}

			var task = Task.Run(() =>
			{
				if (ConsoleEnvironment != null && ConsoleEnvironment.SelectedDataItem == null)
				{
					var start = Environment.TickCount;

					// Polls every 2 ms until the data view reports no active data item, giving up
					// after 5000 ms of Environment.TickCount; the continuation runs in either
					// case.
					while (ConsoleHelper.QueryObjectStatus<IDataItem>(ConsoleEnvironment, ConsoleObjectId.DataView, ConsoleObjectStatus.ActiveDataItem) != null)
					{
						if (Environment.TickCount - start > 5000)
						{
							return;
						}

						Thread.Sleep(2);
					}
				}
			});

			task.ContinueWith((previousTask) =>
			{
				// Remembers whether the selected node was expanded so it can be reopened after
				// RefreshDataTree.
				var mostSelect = SelectedNode != null && SelectedNode.Expanded;
				RefreshDataTree(SelectedNode);

				// If the refresh left nothing selected, the first root node is chosen.
				if (SelectedNode == null && m_TreeFolders.Root.Nodes.Count > 0)
				{
					SelectedNode = m_TreeFolders.Root.Nodes[0] as DataItemNode;
				}

				if (SelectedNode != null)
				{
					if (mostSelect && !SelectedNode.Expanded)
					{
						ExpandNode(SelectedNode);
					}

					if (!SelectedNode.Expanded)
					{
						ShowNodeInitially(SelectedNode, SelectedItem);
					}

					m_TreeFolders.EnsureVisible(SelectedNode);
				}

				if (ConsoleEnvironment != null)
				{
					var selectedItem = SelectedItem;
					if (selectedItem != null)
					{
						// The console receives the working copy of the item, not the tree's stored
						// item.
						ConsoleEnvironment.SelectedDataItem = selectedItem.WorkingDataItem();
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		internal void RestoreData(string filePath)
		{
			if (XmlWorklistImport.IsXmlWorklist(filePath))
			{
				var importer = new XmlWorklistImport();
				if (importer.TryImport(filePath, out var worklistItem))
				{
					// The restored worklist's node is shown only if the item made it into the
					// cache; results are reported whether or not the import succeeded.
					if (ItemCache.Exists(worklistItem))
					{
						ShowRestoredNode(worklistItem.ToString());
					}
				}

				importer.ReportResults(FindForm(), false);
			}
			else
			{
				if (File.Exists(filePath))
				{
					// A non-worklist file is restored relative to the currently selected item, and
					// the resulting path is used to select the new node.
					DataOperator.RestoreData(SelectedItem, filePath, out var restoredItemPath, FindForm());

					ShowRestoredNode(restoredItemPath);
				}
				else
				{
					MessageBox.Show(
						FindForm(),
						string.Format(Resources.FileNotExist, filePath),
						Application.ProductName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
		}

		private void ShowRestoredNode(string restorePath)
		{
			// An empty restore path skips node selection, but the data navigator is still asked to
			// refresh.
			if (!string.IsNullOrEmpty(restorePath))
			{
				SelectNodeFromUri(new Uri(restorePath));
			}

			if (ConsoleEnvironment != null)
			{
				ConsoleHelper.LazyInvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh);
			}
		}

		private void OnExtensionToolStripMenuItemClick(object sender, EventArgs e)
		{
			List<Uri> sourceUris = new List<Uri>();
			try
			{
				// The right-clicked node takes precedence over the selection, so the command
				// receives zero or one URI.
				var dataItem = m_RightMouseNode != null ? m_RightMouseNode.DataItem : null;
				if (dataItem == null && SelectedNode != null)
				{
					dataItem = SelectedNode.DataItem;
				}

				if (dataItem != null)
				{
					sourceUris.Add(dataItem.Url);
				}

				ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
				if (menuItem != null)
				{
					IMenuCommandInfo commandNode = menuItem.Tag as IMenuCommandInfo;
					if (commandNode != null)
					{
						commandNode.Instance.Execute(sourceUris);
					}
				}
			}
			catch (Exception exception)
			{
				// Any failure is logged and reported; the finally block clears the right-mouse
				// state whether or not the command ran.
				s_Log.Error(exception);
				ChromeleonExceptionHandler.ReportError(exception);
			}
			finally
			{
				ResetRMouseAction();
			}
		}

		private void OnQueryAllowedPositionsForNode(object sender, QueryAllowedPositionsEventArgs args)
		{
			// Zero edge sensitivity leaves no above or below drop zones, so a drop can only land
			// on a node, and only when CanDrop accepts the dragged items.
			m_DragHighlightTracker.EdgeSensitivityOnTop = 0;
			m_DragHighlightTracker.EdgeSensitivityAtBottom = 0;

			var canDrop = m_DragItems != null ? CanDrop(m_DragItems, args.HighlightNode as DataItemNode) : false;
			args.ShowSelectionHighlight = canDrop;
			args.AllowedPositions = canDrop ? TreeViewDropPositions.OnNode : TreeViewDropPositions.None;
		}

		private void OnShowCustomVariables(object sender, EventArgs e)
		{
			DataOperator.ShowCustomVariablesForm(RightMouseItem);
			ResetRMouseAction();
		}

		#region Overrides

		/// <summary>
		/// Raised when the control is loaded and initialized.  Initializes the DataVault list.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Skipped in the designer, where the parameterless constructor supplies no
			// environment.
			if (!DesignMode)
			{
				try
				{
					// The discovery cache is filled before the vault list and tree are built and
					// cleared in finally, so it lives only for the duration of loading.
					DataDiscoveryClient.CacheDiscoveryData(DiscoveryAccess.Instance);
					m_DataVaultServiceStatus.VisibilityOverride = ServiceViewVisibility;
					m_DataVaultServiceStatus.ServiceBinding = new FileServerServiceBinding();
					DataVaultList = new DataVaultBindingList();
					InitializeDataTree();
					RestoreDataVaultFilterOption();
					RestoreLastSelectedNode();
					RunningSequencesTracker.Instance.RunningSequencesChanged += OnRunningSequencesChanged;
				}
				catch
				{
				}
				finally
				{
					DataDiscoveryClient.ClearDiscoveryDataCache();
					// Scrolls to the top first, then defers EnsureVisibleV until queued messages
					// are processed so the restored selection is brought into view.
					m_TreeFolders.VScrollBar.SendScrollMessage(ScrollEventType.First);

					BeginInvoke(new Action(() =>
					{
						if (SelectedNode != null)
						{
							m_TreeFolders.EnsureVisibleV(SelectedNode, false);
						}
					}));
					BeginUpdateExpandingNodes();
				}
			}
		}

		private void OnApplicationIdle(object sender, EventArgs e)
		{
			// Stops idle processing once the control is disposed or the queue is empty.
			if (IsDisposed || m_ExpandingNodes.Count == 0)
			{
				EndUpdateExpandingNodes();
				return;
			}

			// While loading or without a handle the queue is kept and retried on a later idle
			// call.
			if (!IsHandleCreated || ConsoleLoading)
			{
				return;
			}

			// One BulkLoadingParentScope per distinct parent item: three queued nodes under the
			// same folder share one scope, and every scope is disposed only after the batched tree
			// update has ended.
			var toDisposeDict = new Dictionary<IParentItem, BulkLoadingParentScope>();
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				EndUpdateExpandingNodes();

				m_TreeFolders.BeginUpdate(BeginUpdateOptions.Synchronize);
				while (m_ExpandingNodes.Count > 0)
				{
					var node = m_ExpandingNodes.Pop();
					// Nodes removed from this tree since they were queued are skipped.
					if (node.TreeView != m_TreeFolders)
					{
						continue;
					}

					if (node.DataItem != null && node.DataItem.Parent != null && !toDisposeDict.ContainsKey(node.DataItem.Parent))
					{
						toDisposeDict.Add(node.DataItem.Parent, new BulkLoadingParentScope(node.DataItem.Parent));
					}

					UpdateNode(node);

					if (!node.IsSelected && node.Parent != null && !node.Parent.IsSelected)
					{
						// For a sequence whose node and parent are both unselected, the
						// instrument's host DNS entry is cached ahead of use.
						if (node.DataItem is ISequence sequence && sequence.InstrumentUri != null && !string.IsNullOrEmpty(sequence.InstrumentUri.Host))
						{
							UriHelper.CacheDnsHostEntries(new[] { sequence.InstrumentUri.Host }, false);
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				// The tree update is ended and repainted before the bulk-loading scopes are
				// disposed and the cursor restored.
				m_TreeFolders.EndUpdate(false);
				m_TreeFolders.Update();

				foreach (var disposeAble in toDisposeDict.Values)
				{
					disposeAble.Dispose();
				}
				toDisposeDict.Clear();
				Cursor.Current = DefaultCursor;
			}
		}

		#endregion //Overrides

		private void InitializeDataTree()
		{
			m_TreeFolders.LeftImageList = ContainedObjectType.ImageList;
			// The tracker decides drop positions through OnQueryAllowedPositionsForNode during
			// drags.
			m_DragHighlightTracker = new TreeViewAdvDragHighlightTracker(m_TreeFolders);
			m_DragHighlightTracker.QueryAllowedPositionsForNode += OnQueryAllowedPositionsForNode;

			m_DragHighlightTracker.WaitTimeBeforeExpand = 1000; // milliseconds
		}

		private void RestoreDataVaultFilterOption()
		{
			// The handler is detached while ViewOption is set so restoring the option does not
			// fire it, then reattached before the buttons are updated.
			m_FilterBar.PropertyChanged -= OnFilterBarPropertyChanged;
			// Goes through the property setter, which persists the option and may rebuild the
			// tree; Locals maps to Local, Favorites to Favorites and any other value to All.
			DataVaultFilterOption = LoadDataVaultFilterOption();
			switch (DataVaultFilterOption)
			{
				case DataVaultFilterOption.Locals:
					m_FilterBar.ViewOption = FilterBarViewOption.Local;
					break;

				case DataVaultFilterOption.Favorites:
					m_FilterBar.ViewOption = FilterBarViewOption.Favorites;
					break;

				default:
					m_FilterBar.ViewOption = FilterBarViewOption.All;
					break;
			}

			m_FilterBar.PropertyChanged += OnFilterBarPropertyChanged;
			UpdateDataVaultFilterButtons();
		}

		private void RestoreLastSelectedNode()
		{
			var url = GetLastSelectedItemUri();
			if (url != null)
			{
				RestoreSelectedNode(url);
			}

			// Without a saved URI, or when it could not be restored, the first tree node is
			// selected.
			if (SelectedNode == null && m_TreeFolders.Nodes.Count > 0)
			{
				SelectedNode = m_TreeFolders.Nodes[0] as DataItemNode;
			}
		}
	}
}
