/*
 * Builds the data tree control's layout and context menu, runs vault status checks off the UI
 * thread, and defines the tree node that stands for a data vault. InitializeComponent creates the
 * menu items, the TreeViewAdv, the filter bar, the service status view and two timers, and wires
 * their events to handlers of this control. UpdateVaultNodesStatus runs a status manager's check
 * on a worker thread and then expands the node on the caller's context. DataVaultNode caches its
 * data source and status manager from DataItem, draws an animated spinner over its icon while a
 * check runs, and picks a custom icon from the manager's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using ContainedObjectType = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectType;
using IDataItem = Mivotor.Chromeleon.Data.IDataItem;
using IDataSource = Mivotor.Chromeleon.Data.IDataSource;
using IDataVaultStatusManager =
	Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IDataVaultStatusManager;
using ItemCache = Mivotor.Chromeleon.Data.ItemCache;
using UserProfiles = Mivotor.Chromeleon.Common.UserProfiles.UserProfiles;
using Syncfusion.Windows.Forms.Tools;
using Clipboard = System.Windows.Forms.Clipboard;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.CommonControls;

namespace Mivotor.Chromeleon.DataViews
{
	public partial class DataTreeView : UserControl
	{
		#region private fields

        /// <summary>
        /// Bits tested in a key state value; a state of 12 has both the Shift (4) and Ctrl (8) bits
        /// set.
        /// </summary>
        private const byte m_ShiftMask = 4;
        private const byte m_CtrlMask = 8;

        /// <summary>
        /// Item extensions are kept without a leading dot, whereas m_BackupExtension includes one.
        /// </summary>
        private static readonly string m_ExtQuery = "query";
        private static readonly string m_ExtSequence = "seq";

        private static readonly string m_BackupExtension = ".cmbx";
        /// <summary>
        /// Section and setting names under which the tree stores its user preferences, such as the
        /// selected item and the vault filter option.
        /// </summary>
        private static readonly string m_DataTreeSectionName = "DataTreePreferences";
        private static readonly string m_SelectedDataItemSettingName = "SelectedDataItem";
        private static readonly string m_DataVaultFilterOptionSettingName = "DataVaultFilterOption";
        #endregion

		#region designer

		/// <summary>
		/// Creates every child component first, then configures each from the resource manager and
		/// attaches its handlers, and only then adds the controls. Layout and tree initialisation
		/// stay suspended until the end, so layout is computed once. The two timers are added to
		/// the components container with intervals of 1000 ms and 200 ms, and they are not started
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataTreeView));
			this.m_ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.m_CutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_CopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SeparatorAfterPaste = new System.Windows.Forms.ToolStripSeparator();
			this.m_RenameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DeleteRawDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_NewFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_NewSequenceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_NewQueryMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SeparatorAfterQuery = new System.Windows.Forms.ToolStripSeparator();
			this.m_PrintMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_ExportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SeparatorAfterExport = new System.Windows.Forms.ToolStripSeparator();
			this.m_CustomVariablesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_LockMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_BackupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_ShowAuditTrailMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemDataVaultSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.m_MenuItemAddDataVaultFavorite = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRemoveDataVaultFavorite = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemEmptyRecycleBin = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SeparatorMarkImportAsNative = new System.Windows.Forms.ToolStripSeparator();
			this.m_MarkImportAsNativeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_Timer = new System.Windows.Forms.Timer(this.components);
			this.m_LabelTopBorder = new System.Windows.Forms.Label();
			this.m_TreeFolders = new Syncfusion.Windows.Forms.Tools.TreeViewAdv();
			this.m_LabelTopBorderGap = new System.Windows.Forms.Label();
			this.m_FilterBar = new Mivotor.Common.Controls.FilterBar();
			this.m_LabelFilterBarGap = new System.Windows.Forms.Label();
			this.m_DataVaultServiceStatus = new Mivotor.Common.Controls.ServiceView();
			this.m_DragOverTimer = new System.Windows.Forms.Timer(this.components);
			this.m_ContextMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_TreeFolders)).BeginInit();
			this.SuspendLayout();
			// 
			// m_ContextMenu
			// 
			this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_CutMenuItem,
				this.m_CopyMenuItem,
				this.m_PasteMenuItem,
				this.m_SeparatorAfterPaste,
				this.m_RenameMenuItem,
				this.m_DeleteMenuItem,
				this.m_DeleteRawDataMenuItem,
				this.m_NewFolderMenuItem,
				this.m_NewSequenceMenuItem,
				this.m_NewQueryMenuItem,
				this.m_SeparatorAfterQuery,
				this.m_PrintMenuItem,
				this.m_ExportMenuItem,
				this.m_SeparatorAfterExport,
				this.m_CustomVariablesMenuItem,
				this.m_LockMenuItem,
				this.m_BackupMenuItem,
				this.m_ShowAuditTrailMenuItem,
				this.m_PropertiesMenuItem,
				this.m_MenuItemDataVaultSeparator,
				this.m_MenuItemAddDataVaultFavorite,
				this.m_MenuItemRemoveDataVaultFavorite,
				this.m_MenuItemEmptyRecycleBin});
			this.m_ContextMenu.Name = "m_ContextMenu";
			resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
			this.m_ContextMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.OnContextMenuClosed);
			this.m_ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
			// 
			// m_CutMenuItem
			// 
			this.m_CutMenuItem.Name = "m_CutMenuItem";
			resources.ApplyResources(this.m_CutMenuItem, "m_CutMenuItem");
			this.m_CutMenuItem.Click += new System.EventHandler(this.OnCutTreeNode);
			// 
			// m_CopyMenuItem
			// 
			this.m_CopyMenuItem.Name = "m_CopyMenuItem";
			resources.ApplyResources(this.m_CopyMenuItem, "m_CopyMenuItem");
			this.m_CopyMenuItem.Click += new System.EventHandler(this.OnCopyTreeNode);
			// 
			// m_PasteMenuItem
			// 
			this.m_PasteMenuItem.Name = "m_PasteMenuItem";
			resources.ApplyResources(this.m_PasteMenuItem, "m_PasteMenuItem");
			this.m_PasteMenuItem.Click += new System.EventHandler(this.OnPasteTreeNode);
			// 
			// m_SeparatorAfterPaste
			// 
			this.m_SeparatorAfterPaste.Name = "m_SeparatorAfterPaste";
			resources.ApplyResources(this.m_SeparatorAfterPaste, "m_SeparatorAfterPaste");
			// 
			// m_RenameMenuItem
			// 
			this.m_RenameMenuItem.Name = "m_RenameMenuItem";
			resources.ApplyResources(this.m_RenameMenuItem, "m_RenameMenuItem");
			this.m_RenameMenuItem.Click += new System.EventHandler(this.OnRenameTreeNode);
			// 
			// m_DeleteMenuItem
			// 
			this.m_DeleteMenuItem.Name = "m_DeleteMenuItem";
			resources.ApplyResources(this.m_DeleteMenuItem, "m_DeleteMenuItem");
			this.m_DeleteMenuItem.Click += new System.EventHandler(this.OnDeleteTreeNode);
			// 
			// m_DeleteRawDataMenuItem
			// 
			this.m_DeleteRawDataMenuItem.Name = "m_DeleteRawDataMenuItem";
			resources.ApplyResources(this.m_DeleteRawDataMenuItem, "m_DeleteRawDataMenuItem");
			this.m_DeleteRawDataMenuItem.Click += new System.EventHandler(this.OnDeleteRawData);
			// 
			// m_NewFolderMenuItem
			// 
			this.m_NewFolderMenuItem.Name = "m_NewFolderMenuItem";
			resources.ApplyResources(this.m_NewFolderMenuItem, "m_NewFolderMenuItem");
			this.m_NewFolderMenuItem.Click += new System.EventHandler(this.OnNewFolder);
			// 
			// m_NewSequenceMenuItem
			// 
			this.m_NewSequenceMenuItem.Name = "m_NewSequenceMenuItem";
			resources.ApplyResources(this.m_NewSequenceMenuItem, "m_NewSequenceMenuItem");
			this.m_NewSequenceMenuItem.Click += new System.EventHandler(this.OnNewSequence);
			// 
			// m_NewQueryMenuItem
			// 
			this.m_NewQueryMenuItem.Name = "m_NewQueryMenuItem";
			resources.ApplyResources(this.m_NewQueryMenuItem, "m_NewQueryMenuItem");
			this.m_NewQueryMenuItem.Click += new System.EventHandler(this.OnNewInjectionQuery);
			// 
			// m_SeparatorAfterQuery
			// 
			this.m_SeparatorAfterQuery.Name = "m_SeparatorAfterQuery";
			resources.ApplyResources(this.m_SeparatorAfterQuery, "m_SeparatorAfterQuery");
			// 
			// m_PrintMenuItem
			// 
			this.m_PrintMenuItem.Name = "m_PrintMenuItem";
			resources.ApplyResources(this.m_PrintMenuItem, "m_PrintMenuItem");
			this.m_PrintMenuItem.Click += new System.EventHandler(this.OnPrintSequence);
			// 
			// m_ExportMenuItem
			// 
			this.m_ExportMenuItem.Name = "m_ExportMenuItem";
			resources.ApplyResources(this.m_ExportMenuItem, "m_ExportMenuItem");
			this.m_ExportMenuItem.Click += new System.EventHandler(this.OnExportSequence);
			// 
			// m_SeparatorAfterExport
			// 
			this.m_SeparatorAfterExport.Name = "m_SeparatorAfterExport";
			resources.ApplyResources(this.m_SeparatorAfterExport, "m_SeparatorAfterExport");
			// 
			// m_CustomVariablesMenuItem
			// 
			this.m_CustomVariablesMenuItem.Name = "m_CustomVariablesMenuItem";
			resources.ApplyResources(this.m_CustomVariablesMenuItem, "m_CustomVariablesMenuItem");
			this.m_CustomVariablesMenuItem.Click += new System.EventHandler(this.OnShowCustomVariables);
			// 
			// m_LockMenuItem
			// 
			this.m_LockMenuItem.Name = "m_LockMenuItem";
			resources.ApplyResources(this.m_LockMenuItem, "m_LockMenuItem");
			this.m_LockMenuItem.Click += new System.EventHandler(this.OnLockData);
			// 
			// m_BackupMenuItem
			// 
			this.m_BackupMenuItem.Name = "m_BackupMenuItem";
			resources.ApplyResources(this.m_BackupMenuItem, "m_BackupMenuItem");
			this.m_BackupMenuItem.Click += new System.EventHandler(this.OnBackupData);
			// 
			// m_ShowAuditTrailMenuItem
			// 
			this.m_ShowAuditTrailMenuItem.Name = "m_ShowAuditTrailMenuItem";
			resources.ApplyResources(this.m_ShowAuditTrailMenuItem, "m_ShowAuditTrailMenuItem");
			this.m_ShowAuditTrailMenuItem.Click += new System.EventHandler(this.OnShowAuditTrail);
			// 
			// m_PropertiesMenuItem
			// 
			this.m_PropertiesMenuItem.Name = "m_PropertiesMenuItem";
			resources.ApplyResources(this.m_PropertiesMenuItem, "m_PropertiesMenuItem");
			this.m_PropertiesMenuItem.Click += new System.EventHandler(this.OnShowProperties);
			// 
			// m_MenuItemDataVaultSeparator
			// 
			this.m_MenuItemDataVaultSeparator.Name = "m_MenuItemDataVaultSeparator";
			resources.ApplyResources(this.m_MenuItemDataVaultSeparator, "m_MenuItemDataVaultSeparator");
			// 
			// m_MenuItemAddDataVaultFavorite
			// 
			this.m_MenuItemAddDataVaultFavorite.Name = "m_MenuItemAddDataVaultFavorite";
			resources.ApplyResources(this.m_MenuItemAddDataVaultFavorite, "m_MenuItemAddDataVaultFavorite");
			this.m_MenuItemAddDataVaultFavorite.Click += new System.EventHandler(this.OnAddDataVaultFavorite);
			// 
			// m_MenuItemRemoveDataVaultFavorite
			// 
			this.m_MenuItemRemoveDataVaultFavorite.Name = "m_MenuItemRemoveDataVaultFavorite";
			resources.ApplyResources(this.m_MenuItemRemoveDataVaultFavorite, "m_MenuItemRemoveDataVaultFavorite");
			this.m_MenuItemRemoveDataVaultFavorite.Click += new System.EventHandler(this.OnRemoveDataVaultFavorite);
			// 
			// m_MenuItemEmptyRecycleBin
			// 
			this.m_MenuItemEmptyRecycleBin.Name = "m_MenuItemEmptyRecycleBin";
			resources.ApplyResources(this.m_MenuItemEmptyRecycleBin, "m_MenuItemEmptyRecycleBin");
			this.m_MenuItemEmptyRecycleBin.Click += new System.EventHandler(this.OnEmptyRecycleBin);
			// 
			// m_SeparatorMarkImportAsNative
			// 
			this.m_SeparatorMarkImportAsNative.Name = "m_SeparatorMarkImportAsNative";
			resources.ApplyResources(this.m_SeparatorMarkImportAsNative, "m_SeparatorMarkImportAsNative");
			// 
			// m_MarkImportAsNativeMenuItem
			// 
			this.m_MarkImportAsNativeMenuItem.Name = "m_MarkImportAsNativeMenuItem";
			resources.ApplyResources(this.m_MarkImportAsNativeMenuItem, "m_MarkImportAsNativeMenuItem");
			this.m_MarkImportAsNativeMenuItem.Click += new System.EventHandler(this.OnMarkImportAsNative);
			// 
			// m_Timer
			// 
			this.m_Timer.Interval = 1000;
			this.m_Timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// m_LabelTopBorder
			// 
			resources.ApplyResources(this.m_LabelTopBorder, "m_LabelTopBorder");
			this.m_LabelTopBorder.Name = "m_LabelTopBorder";
			// 
			// m_TreeFolders
			// 
			this.m_TreeFolders.AccelerateScrolling = Syncfusion.Windows.Forms.AccelerateScrollingBehavior.Immediate;
			this.m_TreeFolders.AllowDrop = true;
			this.m_TreeFolders.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_TreeFolders.CanSelectDisabledNode = false;
			resources.ApplyResources(this.m_TreeFolders, "m_TreeFolders");
			this.m_TreeFolders.DragOnText = false;
			this.m_TreeFolders.GutterSpace = 6;
			this.m_TreeFolders.HelpTextControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_TreeFolders.HelpTextControl.Location = ((System.Drawing.Point)(resources.GetObject("m_TreeFolders.HelpTextControl.Location")));
			this.m_TreeFolders.HelpTextControl.Name = "helpText";
			this.m_TreeFolders.HelpTextControl.Size = ((System.Drawing.Size)(resources.GetObject("m_TreeFolders.HelpTextControl.Size")));
			this.m_TreeFolders.HelpTextControl.TabIndex = ((int)(resources.GetObject("m_TreeFolders.HelpTextControl.TabIndex")));
			this.m_TreeFolders.HelpTextControl.Text = resources.GetString("m_TreeFolders.HelpTextControl.Text");
			this.m_TreeFolders.HideSelection = false;
			this.m_TreeFolders.ItemHeight = 17;
			this.m_TreeFolders.LabelEdit = true;
			this.m_TreeFolders.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
			this.m_TreeFolders.Name = "m_TreeFolders";
			this.m_TreeFolders.OwnerDrawNodes = true;
			this.m_TreeFolders.OwnerDrawNodesBackground = true;
			this.m_TreeFolders.ShowFocusRect = true;
			this.m_TreeFolders.SortWithChildNodes = true;
			this.m_TreeFolders.Style = Syncfusion.Windows.Forms.Tools.TreeStyle.Default;
			this.m_TreeFolders.ToolTipControl.BackColor = System.Drawing.SystemColors.Info;
			this.m_TreeFolders.ToolTipControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_TreeFolders.ToolTipControl.Location = ((System.Drawing.Point)(resources.GetObject("m_TreeFolders.ToolTipControl.Location")));
			this.m_TreeFolders.ToolTipControl.Name = "toolTip";
			this.m_TreeFolders.ToolTipControl.Size = ((System.Drawing.Size)(resources.GetObject("m_TreeFolders.ToolTipControl.Size")));
			this.m_TreeFolders.ToolTipControl.TabIndex = ((int)(resources.GetObject("m_TreeFolders.ToolTipControl.TabIndex")));
			this.m_TreeFolders.ToolTipControl.Text = resources.GetString("m_TreeFolders.ToolTipControl.Text");
			this.m_TreeFolders.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnItemDrag);
			this.m_TreeFolders.NodeEditorValidating += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvCancelableEditEventHandler(this.OnTreeNodeValidating);
			this.m_TreeFolders.NodeEditorValidated += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvEditEventHandler(this.OnTreeNodeValidated);
			this.m_TreeFolders.EditCancelled += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvEditEventHandler(this.OnEditCancelled);
			this.m_TreeFolders.BeforeEdit += new Syncfusion.Windows.Forms.Tools.TreeViewAdvBeforeEditEventHandler(this.OnTreeBeforeEdit);
			this.m_TreeFolders.BeforeNodePaint += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvPaintEventHandler(this.OnTreeBeforeNodePaint);
			this.m_TreeFolders.AfterNodePaint += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvPaintEventHandler(this.OnTreeAfterNodePaint);
			this.m_TreeFolders.BeforeSelect += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvBeforeSelectEventHandler(this.OnTreeBeforeSelect);
			this.m_TreeFolders.AfterSelect += new System.EventHandler(this.OnTreeAfterSelect);
			this.m_TreeFolders.BeforeExpand += new Syncfusion.Windows.Forms.Tools.TreeViewAdvCancelableNodeEventHandler(this.OnTreeBeforeExpand);
			this.m_TreeFolders.AfterExpand += new Syncfusion.Windows.Forms.Tools.TreeViewAdvNodeEventHandler(this.OnTreeAfterExpand);
			this.m_TreeFolders.AfterCollapse += new Syncfusion.Windows.Forms.Tools.TreeViewAdvNodeEventHandler(this.OnTreeAfterCollapse);
			this.m_TreeFolders.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.m_TreeFolders.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.m_TreeFolders.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOver);
			this.m_TreeFolders.DragLeave += new System.EventHandler(this.OnDragLeave);
			this.m_TreeFolders.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.OnQueryContinueDrag);
			this.m_TreeFolders.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			this.m_TreeFolders.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTreeMouseDown);
			this.m_TreeFolders.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnTreeMouseUp);
			// 
			// m_LabelTopBorderGap
			// 
			this.m_LabelTopBorderGap.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_LabelTopBorderGap, "m_LabelTopBorderGap");
			this.m_LabelTopBorderGap.Name = "m_LabelTopBorderGap";
			// 
			// m_FilterBar
			// 
			this.m_FilterBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			resources.ApplyResources(this.m_FilterBar, "m_FilterBar");
			this.m_FilterBar.Name = "m_FilterBar";
			this.m_FilterBar.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnFilterBarPropertyChanged);
			// 
			// m_LabelFilterBarGap
			// 
			this.m_LabelFilterBarGap.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_LabelFilterBarGap, "m_LabelFilterBarGap");
			this.m_LabelFilterBarGap.Name = "m_LabelFilterBarGap";
			// 
			// m_DataVaultServiceStatus
			// 
			this.m_DataVaultServiceStatus.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.m_DataVaultServiceStatus, "m_DataVaultServiceStatus");
			this.m_DataVaultServiceStatus.MinimumSize = new System.Drawing.Size(0, 44);
			this.m_DataVaultServiceStatus.Name = "m_DataVaultServiceStatus";
			this.m_DataVaultServiceStatus.TabStop = false;
			// 
			// m_DragOverTimer
			// 
			this.m_DragOverTimer.Interval = 200;
			this.m_DragOverTimer.Tick += new System.EventHandler(this.OnDragOverTimerTick);
			// 
			// DataTreeView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.m_TreeFolders);
			this.Controls.Add(this.m_DataVaultServiceStatus);
			this.Controls.Add(this.m_LabelFilterBarGap);
			this.Controls.Add(this.m_FilterBar);
			this.Controls.Add(this.m_LabelTopBorderGap);
			this.Controls.Add(this.m_LabelTopBorder);
			resources.ApplyResources(this, "$this");
			this.Name = "DataTreeView";
			this.m_ContextMenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_TreeFolders)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region private static fields

        /// <summary>
        /// One logger shared by all instances of the control.
        /// </summary>
        private static log4net.ILog s_Log =
            log4net.LogManager.GetLogger(typeof (DataTreeView));

        /// <summary>
        /// Declared async void, so callers cannot await it and control returns to them at the first
        /// await. When it is called on the UI thread, the code after the await resumes there, which
        /// lets Expand work on the tree.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private async void UpdateVaultNodesStatus(DataVaultNode vaultNode, IDataVaultStatusManager statusManager)
		{
			await Task.Run(() =>
			{
				// Runs on a worker thread, so the node's tree membership is checked here before
				// the status check and again after the await, where the node may have left the
				// tree or the control been disposed meanwhile.
				if (IsDisposed || vaultNode.TreeView != this.m_TreeFolders || statusManager.IsCheckingStatus)
				    return;

				try
				{
					// The status check runs inside its own item cache scope, so cached items it
					// loads are released when the check finishes.
					using (ItemCache itemCache = new ItemCache())
					using (new CacheScope(itemCache))
					{
						// Any failure of the status check is swallowed; the node is still expanded
						// afterwards and its icon then comes from the manager's Error state.
						statusManager.CheckStatus();
					}
				}
				catch (Exception)
				{
				}
			});

			// The early returns inside the lambda only end the worker step. A check that was
			// skipped because one was already running still reaches this line and expands the
			// node.
			if (IsDisposed || vaultNode.TreeView != this.m_TreeFolders)
			    return;

			// Expanding goes through the new Expanded setter only when the static type is
			// DataVaultNode, which turns the loading animation off.
			vaultNode.Expand();
		}

		/// <summary>
		/// Runs lazily, so nothing is walked until the result is enumerated. For an exception
		/// wrapping one inner exception that has none, it yields two items.
		/// </summary>
		private static IEnumerable<Exception> GetInnerExceptions(Exception exception)
		{
			// Yields the exception itself first, then each inner exception in turn; a null
			// argument yields nothing.
			while (exception != null)
			{
				yield return exception;
				exception = exception.InnerException;
			}
		}


		#endregion
	}

    /// <summary>
    /// Tree node for a data vault that adds a loading spinner and vault-specific icons to the
    /// ordinary data item node.
    /// </summary>
    class DataVaultNode : DataItemNode
    {
        /// <summary>
        /// Last DataItem seen by the DataVault getter, compared by reference to notice when the
        /// node's item has been replaced.
        /// </summary>
        private IDataSource m_DataVault;
        private IDataVaultStatusManager m_StatusManager;

        /// <summary>
        /// Owned by this node and disposed in CleanupLoadingProgress; null whenever no animation
        /// runs, even while m_Loading is true.
        /// </summary>
        private Image m_LoadingProgressImage;
        private bool m_Loading;

        public IDataSource DataVault
        {
            // For example, right after construction m_DataVault is null, so if DataItem is set the
            // first read fills both fields. Later reads return the cached vault until DataItem
            // changes.
            get
            {
                // The vault and its status manager are cached per DataItem; when DataItem changes,
                // both are refreshed, and the manager is null when the item is not an IDataSource.
                if (m_DataVault != DataItem)
                {
                    m_DataVault = DataItem as IDataSource;
                    m_StatusManager = m_DataVault != null
                                          ? DataVaultStatusManagerHelper.GetDataVaultStatusManager(m_DataVault)
                                          : null;
                }

                return m_DataVault;
            }
        }

        public bool Loading
        {
            get { return m_Loading; }
            set
            {
                // Returning early leaves a running animation and its image untouched when the same
                // value is set again.
                if (value == m_Loading)
                {
                    return;
                }

                // Any running animation is stopped before the new state is applied, so toggling
                // repeatedly never leaves an animator subscribed to a disposed image.
                CleanupLoadingProgress();

                m_Loading = value;
                // The animation only starts when a status manager exists; the manager is set only
                // by reading DataVault, so Loading may stay without an image until then.
                if (m_Loading && m_StatusManager != null)
                {
                    // Each node animates its own clone of the shared resource image, so stopping
                    // and disposing it here never touches the resource or other nodes.
                    m_LoadingProgressImage = Properties.Resources.Loading_16x16.Clone() as Image;
                    // ImageAnimator calls the handler for each frame change from its own thread,
                    // not the UI thread.
                    ImageAnimator.Animate(m_LoadingProgressImage, OnLoadingProgressFrameChanged);
                }
            }
        }

        /// <summary>
        /// Hides base.Expanded instead of overriding it; the getter only forwards to the base.
        /// </summary>
        public new bool Expanded
        {
            get { return base.Expanded; }
            set
            {
                base.Expanded = value;
                // Expanding or collapsing always ends the loading display.
                this.Loading = false;
            }
        }

        /// <summary>
        /// The text is set once here; GetText later recomputes the same display name from
        /// DataVault.
        /// </summary>
        public DataVaultNode(IDataSource dataVault)
            : base(dataVault)
        {
            this.Text = DataVaultFavorites.DisplayName(dataVault);
        }

        /// <summary>
        /// Update only ever turns Loading on. It is turned off by DrawNode once the check has
        /// finished, or by the Expanded setter.
        /// </summary>
        public override void Update()
        {
            // Loading is switched on lazily during Update when a status check is found running.
            if (!this.Loading && m_StatusManager != null && m_StatusManager.IsCheckingStatus)
            {
                this.Loading = true;
            }

            base.Update();
        }

        public override void DrawNode(TreeNodeAdvPaintEventArgs e)
        {
            base.DrawNode(e);

            if (this.Loading)
            {
                // The spinner stops itself at the next paint once the check has finished, so no
                // separate completion callback is needed.
                if(!m_StatusManager.IsCheckingStatus)
                {
                    this.Loading = false;
                    return;
                }

                Image image = m_LoadingProgressImage;
                if(image != null)
                {
                    // Advances the clone to the frame that is due now, so each paint shows the
                    // current animation frame.
                    ImageAnimator.UpdateFrames(image);

                    // The spinner is placed at the top-left of the text-and-image area at the
                    // image's own size, not scaled to the bounds.
                    var bounds = e.Node.TextAndImageBounds;
                    var destination = new Rectangle(bounds.X, e.Node.TextAndImageBounds.Y, image.Width, image.Height);

                    // The white fill covers the node's normal icon so the animation frame draws
                    // over a blank area at the same position.
                    e.Graphics.FillRectangle(Brushes.White, destination);

                    e.Graphics.DrawImage(image, destination);
                }
            }
        }

        protected override int GetImageIndex()
        {
            var customDataVaultImageIndex = GetCustomDataVaultImageIndex();

            return customDataVaultImageIndex > -1
                       ? customDataVaultImageIndex
                       : base.GetImageIndex();
        }

        protected override int GetDefaultImageIndex()
        {
            var customDataVaultImageIndex = GetCustomDataVaultImageIndex();

            return customDataVaultImageIndex > -1
                       ? customDataVaultImageIndex
                       : base.GetDefaultImageIndex();
        }

        /// <summary>
        /// Reading DataVault here also refreshes the cached status manager whenever DataItem has
        /// changed.
        /// </summary>
        protected override string GetText()
        {
            return DataVaultFavorites.DisplayName(this.DataVault);
        }

        private void OnLoadingProgressFrameChanged(object sender, EventArgs e)
        {
            // Frame callbacks can arrive after the node has left the tree or the tree was
            // disposed; the animation is then torn down instead of invalidating.
            if (TreeView == null || TreeView.IsDisposed)
            {
                CleanupLoadingProgress();
                return;
            }

            // Only this node's bounds are invalidated, so only its row repaints and draws the next
            // frame.
            TreeView.Invalidate(this.Bounds);
        }

        /// <summary>
        /// Clears the field after disposing it, so further calls do nothing until a new animation
        /// starts.
        /// </summary>
        private void CleanupLoadingProgress()
        {
            Image image = m_LoadingProgressImage;
            if (image != null)
            {
                ImageAnimator.StopAnimate(image, OnLoadingProgressFrameChanged);
                image.Dispose();
                m_LoadingProgressImage = null;
            }
        }

        /// <summary>
        /// Because of the short-circuit, DataVault is read here only in service mode. Otherwise the
        /// manager check uses whatever the last DataVault read cached.
        /// </summary>
        private int GetCustomDataVaultImageIndex()
        {
            // In service mode controller vaults always show the instrument folder icon, ahead of
            // any accessibility state.
            if (UserProfiles.ServiceMode && this.DataVault.IsControllerVault)
            {
                // IndexOfKey returns -1 when the key is not in the image list, and the callers
                // treat that as no custom icon.
                return ContainedObjectType.ImageList.Images.IndexOfKey(
                    ContainedObjectType.InstrumentFolderImageKey);
            }
            else if (m_StatusManager != null)
            {
                // A vault shows the inaccessible icon when the manager reports an error or when it
                // is not planned to be down.
                if(!string.IsNullOrEmpty(m_StatusManager.Error) || !m_StatusManager.IsVaultNotPlannedToBeDown)
                    return ContainedObjectType.GetInaccessibleDataVaultImageIndex();
            }

            // -1 means no custom icon; callers then fall back to the base image index.
            return -1;
        }
    }
}
