/*
 * Defines a Syncfusion grid-based browser control for data items. It holds static configuration
 * for the control: type filters, default and recycle-bin column names, settings keys, key masks
 * and layout margins. A nested grid subclass intercepts command keys and passes them to
 * OnGridCommandKeyDown through its CommandKeyDown event, and resets multiselection on navigation
 * keys. InitializeComponent builds the grid, both context menus, the label and the refresh timer,
 * and subscribes their handlers between BeginInit/SuspendLayout and EndInit/ResumeLayout. The
 * Delete Raw Data menu item leads to OnDeleteRawData, which hands the selected items to
 * ClipboardManager and reloads the shown parent item once a delete succeeds.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using log4net;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

using Brimerel.Chromeleon.Sdk.Addins;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Shell;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Common.Forms;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl {
	/// <summary>
	/// Summary description for DataBrowser.
	/// </summary>
	[Mivotor.Common.Serialization.CmDataContract]
	public partial class DataBrowser : UserControl, IControlCmSerializable, ICommandContext {
		#region Private / protected Fields

		/// <summary>
		/// The shift key mask for the command key
		/// </summary>
		private static readonly byte m_ShiftMask = 4;

		/// <summary>
		/// The ctrl key mask for the command key
		/// </summary>
		private static readonly byte m_CtrlMask = 8;

		/// <summary>
		/// The alt key mask for the command key
		/// </summary>
		private static readonly byte m_AltMask = 32;

		/// <summary>
		/// The backup file extension.
		/// </summary>
		private static readonly string m_BackupFileExtension = ".cmbx";

		/// <summary>
		/// The child collection names.
		/// </summary>
		private static readonly List<string> m_ChildCollectionNames = new List<string> {
			"Folders",
			"Sequences",
			"ProcessingMethods",
			"InstrumentMethods",
			"ReportDefinitions",
			"InjectionQueryDataItems",
			"SpectraLibraries",
			"DataPresentationLayouts",
			"AssociatedFiles",
			"AuditTrails",
			"ElectronicReports"
		};

		/// <summary>
		/// The allowed container types in the Data Browser.
		/// </summary>
		private static readonly IEnumerable<ItemTypeId> m_DefaultFilter = new ItemTypeId[] {
			ItemTypeId.Folder,
			ItemTypeId.ProcessingMethod,
			ItemTypeId.ReportDefinition,
			ItemTypeId.Sequence,
			ItemTypeId.InstrumentMethod,
			ItemTypeId.InjectionQuery,
			ItemTypeId.SpectralLibrary,
			ItemTypeId.DataPresentationLayout,
			ItemTypeId.ShortcutItem,
			ItemTypeId.FileDocumentItem,
			ItemTypeId.GenericFileItem,
			ItemTypeId.ElectronicReport
		};

		/// <summary>
		/// The padding on the left side of the name column
		/// </summary>
		private static readonly int m_NameColumnLeftMargin = 4;

		/// <summary>
		/// The padding on the left side of the name column text
		/// </summary>
		private static readonly int m_NameColumnTextLeftMargin = 4;

		/// <summary>
		/// The exclude filter used for folders.
		/// </summary>
		private static readonly IEnumerable<ItemTypeId> m_FolderExcludeFilter = new ItemTypeId[] {
			ItemTypeId.RecycleBinItem
		};

		/// <summary>
		/// The exclude filter used by the Data Browser.
		/// </summary>
		private static readonly IEnumerable<ItemTypeId> m_DefaultExcludeFilter = new ItemTypeId[] {
			ItemTypeId.PciDevice,
			ItemTypeId.RecycleBinItem
		};

		/// <summary>
		/// The list of extensions that indicate a file is a system shortcut.
		/// </summary>
		private static readonly IEnumerable<string> m_SystemShortcutExtensions = new List<string> {
			".lnk",
			".url"
		};

		/// <summary>
		/// The log4net logger.
		/// </summary>
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(DataBrowser));

		/// <summary>
		/// The columns shown by default.
		/// </summary>
		private static readonly List<string> s_DefaultColumnNames = new List<string> {
			"Type",
			"DateModified",
			"Comment"
		};

		/// <summary>
		/// The columns shown by default for the recycle bin.
		/// </summary>
		private static readonly List<string> s_RecycleColumnNames = new List<string> {
			"Type",
			"DateDeleted",
			"DeletedBy",
			"OriginalUrl"
		};

		/// <summary>
		/// The settings section of the Data Browser.
		/// </summary>
		private static readonly string s_DataBrowserSection = "DataBrowser";

		/// <summary>
		/// The setting name of the visible columns.
		/// </summary>
		private static readonly string s_VisibleColumnsSetting = "VisibleColumns";

		/// <summary>
		/// The setting name of the visible recycle bin columns.
		/// </summary>
		private static readonly string s_RecycleVisibleColumnsSetting = "RecycleVisibleColumns";

		/// <summary>
		/// The text color of external objects.
		/// </summary>
		private static readonly Color s_ExternalObjectTextColor = Color.Blue;

		#endregion

		#region Private Structures and Classes

		/// <summary>
		/// Sub classed from GridGroupingControl to add grid command key handling.
		/// </summary>
		private class DataObjectsGridGroupingControl : GridGroupingControl {
			/// <summary>
			/// The list of command keys that we intercept before the grid does.
			/// </summary>
			private static List<Keys> m_CommandKeys = new List<Keys> {
				Keys.Return,
				Keys.C | Keys.Control,
				Keys.X | Keys.Control,
				Keys.V | Keys.Control,
				Keys.A | Keys.Control,
				Keys.Delete,
				Keys.Delete | Keys.Shift,
				Keys.R | Keys.Control,
				Keys.T | Keys.Control
			};

			/// <summary>
			/// The command key down event handler manager.
			/// </summary>
			private GenericEventManager<KeyEventArgs> m_CommandKeyDownHandler = new GenericEventManager<KeyEventArgs>();

			/// <summary>
			/// The event used to handle grid command keys.
			/// </summary>
			public event EventHandler<KeyEventArgs> CommandKeyDown {
				// Handlers are kept in a GenericEventManager rather than a plain delegate field,
				// and ProcessCmdKey raises them through RaiseEvent with the grid as sender.
				add { m_CommandKeyDownHandler.Add(value); }
				remove { m_CommandKeyDownHandler.Remove(value); }
			}

			/// <summary>
			/// Raises <see cref="m_CommandKeyDownHandler" /> for intercepted command keys, otherwise calls base.ProcessCmdKey.
			/// </summary>
			/// <param name="msg">The message.</param>
			/// <param name="keyData">The key data.</param>
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
				// Interception happens only while no cell is in edit mode, so keys such as Return,
				// Ctrl+C or Delete reach the in-place editor during a rename and do not trigger
				// browser commands.
				if (!TableControl.CurrentCell.IsEditing) {
					// The match is on the whole key combination, so Delete and Delete|Shift are
					// separate entries, while Delete|Control matches neither and goes on to the
					// grid.
					if (m_CommandKeys.Contains(keyData)) {
						m_CommandKeyDownHandler.RaiseEvent(new KeyEventArgs(keyData), this);

						// Returning true marks the key as handled, which keeps the grid's base
						// processing from also acting on it.
						return true;
					}
					else if (Table.SelectedRecords.Count > 1) {
						// When more than one record is selected, Escape and the arrow keys
						// collapse the selection to the current record. Any other key leaves the
						// selection as it is.
						switch (keyData) {
							case Keys.Escape:
							case Keys.Up:
							case Keys.Down:
							case Keys.Left:
							case Keys.Right: {
								// On these keys we need to clear the multiselection and put the selection on the record.
								Table.SelectedRecords.Clear();

								// CurrentRecord can be null, for example when the table has no
								// current row, so selecting it is guarded.
								if ((Table.CurrentRecord != null) && !Table.CurrentRecord.IsSelected()) {
									Table.CurrentRecord.SetSelected(true);
								}

								// After the break, control reaches base.ProcessCmdKey, so the grid
								// still moves the current cell for the arrow key with only one
								// record selected.
								break;
							}
						}
					}
				}

				// If cell is editing, return false to let Syncfusion handle it.
				return TableControl.CurrentCell.IsEditing ? false : base.ProcessCmdKey(ref msg, keyData);
			}
		}

		/// <summary>
		/// Data contract to persist DataBrowser settings
		/// </summary>
		[Mivotor.Common.Serialization.CmDataContract]
		private class DataBrowserSetting {
			/// <summary>
			/// The visible column're collection.
			/// </summary>
			[Mivotor.Common.Serialization.CmDataMember]
			public List<string> VisibleColumnCollection {
				// Serialized through the CmDataMember attribute; the list is null until it is
				// assigned.
				get;
				set;
			}
		}
		#endregion
		/// <summary>
		/// Runs when the Delete Raw Data menu item is clicked. It does nothing while a grid cell is
		/// being edited or when CanDelete is false.
		/// </summary>
		private void OnDeleteRawData(object sender, EventArgs e) {
			if (!m_GridDataObjects.TableControl.CurrentCell.IsEditing && CanDelete) {
				List<IDataItem> selectedDataItems = GetSelectedDataItems();
				// The confirmation dialog is requested on every call from this handler.
				bool showConfirmDialog = true;
				// ClipboardManager reports progress through this callback while the deletion runs.
				Action<ProgressCallbackType, Uri> reportProgressCallback = ReportClipboardOperationProgress;
				Action<ClipboardOperationResult, Uri, IEnumerable<Uri>> resultCallback =
					delegate(ClipboardOperationResult result, Uri parentUri, IEnumerable<Uri> affectedUris) {
						// Reload happens only when the operation succeeded, the control is still
						// alive and visible, a parent item is shown, and
						// ClipboardManager.IsBaseUri matches the shown item's Url against the
						// parent Uri of the deletion. Without these checks the control could
						// reload after disposal or for an unrelated folder.
						if (result == ClipboardOperationResult.Success && !IsDisposed && Visible && ParentItem != null && ClipboardManager.IsBaseUri(ParentItem.Url, parentUri)) {
							// Update control content if we're showing the folder in which something
							// got deleted (or the control content if we're displaying the deleted item directly).
							ReloadParentItem();
						}
					};

				// The selection is collected before this call and passed as a list, so the items
				// to delete are fixed when the call is made. FindForm supplies the owning form for
				// the confirmation and progress UI.
				ClipboardManager.DeleteRawDataWithProgress(selectedDataItems, FindForm(), showConfirmDialog, reportProgressCallback, resultCallback);
			}
		}
		#region Methods

		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.SequenceEditorControl.DataBrowser));
			this.m_SeparatorRename = new System.Windows.Forms.ToolStripSeparator();
			this.m_SeparatorDelete = new System.Windows.Forms.ToolStripSeparator();
			this.m_SeparatorOpen = new System.Windows.Forms.ToolStripSeparator();
			this.m_GridDataObjects = new DataBrowser.DataObjectsGridGroupingControl();
			this.m_ContextMenuDataObjects = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.m_MenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemCut = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRename = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemDeleteRawData = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemPrintReport = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemExport = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemConvertToNativeProcessing = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SeparatorPrintReport = new System.Windows.Forms.ToolStripSeparator();
			this.m_MenuItemLock = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemSendTo = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemShowAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemAddAttachments = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemSaveAttachments = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRecycleBinRestore = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRecycleBinRestoreTo = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRecycleBinSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.m_MenuItemRecycleBinDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRecycleBinEmpty = new System.Windows.Forms.ToolStripMenuItem();
			this.m_ContextMenuColumnHeaders = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
			this.m_LabelGridText = new System.Windows.Forms.Label();
			this.m_TimerRefresh = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_GridDataObjects)).BeginInit();
			this.m_ContextMenuDataObjects.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_SeparatorRename
			// 
			this.m_SeparatorRename.Name = "m_SeparatorRename";			
			resources.ApplyResources(this.m_SeparatorRename, "m_SeparatorRename");
			// 
			// m_SeparatorDelete
			// 
			this.m_SeparatorDelete.Name = "m_SeparatorDelete";			
			resources.ApplyResources(this.m_SeparatorDelete, "m_SeparatorDelete");
			// 
			// m_SeparatorOpen
			// 
			this.m_SeparatorOpen.Name = "m_SeparatorOpen";			
			resources.ApplyResources(this.m_SeparatorOpen, "m_SeparatorOpen");
			// 
			// m_GridDataObjects
			// 
			this.m_GridDataObjects.AllowDrop = true;
			this.m_GridDataObjects.AllowedOptimizations = Syncfusion.Grouping.EngineOptimizations.VirtualMode;
			this.m_GridDataObjects.AllowResetTableDescriptorWhenDataSourceSetNull = false;
			this.m_GridDataObjects.Appearance.AnyRecordFieldCell.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			this.m_GridDataObjects.Appearance.AnyRecordFieldCell.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Top;
			this.m_GridDataObjects.Appearance.AnyRecordFieldCell.WrapText = false;
			this.m_GridDataObjects.Appearance.ColumnHeaderCell.TextMargins.Bottom = 2;
			this.m_GridDataObjects.Appearance.ColumnHeaderCell.TextMargins.Top = 2;
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GridDataObjects, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_GridDataObjects.AutoPopulateRelations = false;
			this.m_GridDataObjects.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridDataObjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_GridDataObjects.ContextMenuStrip = this.m_ContextMenuDataObjects;			
			resources.ApplyResources(this.m_GridDataObjects, "m_GridDataObjects");
			this.m_GridDataObjects.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridDataObjects.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Black;
			this.m_GridDataObjects.Name = "m_GridDataObjects";			
			this.m_GridDataObjects.Office2007ScrollBars = true;
			this.m_GridDataObjects.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridDataObjects.ShowNestedPropertiesFields = false;
			this.m_GridDataObjects.TableOptions.AllowDragColumns = true;
			this.m_GridDataObjects.TableOptions.AllowDropDownCell = false;
			this.m_GridDataObjects.TableOptions.AllowMultiColumnSort = false;
			this.m_GridDataObjects.TableOptions.AllowSortColumns = false;
			this.m_GridDataObjects.TableOptions.ListBoxSelectionColorOptions = ((Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions)(Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.UseTableGridSystemView | Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.UseTableGridSystemInactiveView));
			this.m_GridDataObjects.TableOptions.ListBoxSelectionCurrentCellOptions = ((Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions)((Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions.WhiteCurrentCell | Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions.MoveCurrentCellWithMouse)));
			this.m_GridDataObjects.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.m_GridDataObjects.TableOptions.RecordRowHeight = 19;
			this.m_GridDataObjects.TableOptions.ShowRowHeader = false;
			this.m_GridDataObjects.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridDataObjects.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridDataObjects.VersionInfo = "4.402.0.51";
			this.m_GridDataObjects.CommandKeyDown += new System.EventHandler<System.Windows.Forms.KeyEventArgs>(this.OnGridCommandKeyDown);
			this.m_GridDataObjects.QueryCellStyleInfo += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(this.OnGridQueryCellStyleInfo);
			this.m_GridDataObjects.TableControlMouseDown += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlMouseEventHandler(this.OnTableControlMouseDown);
			this.m_GridDataObjects.TableControlCurrentCellStartEditing += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCancelEventHandler(this.OnTableControlCurrentCellStartEditing);
			this.m_GridDataObjects.TableControlCurrentCellRejectedChanges += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlEventHandler(this.OnTableControlCurrentCellRejectedChanges);
			this.m_GridDataObjects.TableControlCurrentCellValidateString += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCurrentCellValidateStringEventHandler(this.OnTableControlCurrentCellValidateString);
			this.m_GridDataObjects.TableControlCellDrawn += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellEventHandler(this.OnTableControlCellDrawn);
			this.m_GridDataObjects.TableControlCellClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnTableControlCellClick);
			this.m_GridDataObjects.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnTableControlCellDoubleClick);
			this.m_GridDataObjects.TableControlDrawCellDisplayText += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlDrawCellDisplayTextEventHandler(this.OnTableControlDrawCellDisplayText);
			this.m_GridDataObjects.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnGridSelectedRecordsChanging);
			this.m_GridDataObjects.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnGridDragDrop);
			this.m_GridDataObjects.DragOver += new System.Windows.Forms.DragEventHandler(this.OnGridDragOver);
			// 
			// m_ContextMenuDataObjects
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContextMenuDataObjects, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_ContextMenuDataObjects.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemOpen,
            this.m_MenuItemSelectAll,
            this.m_SeparatorOpen,
            this.m_MenuItemCut,
            this.m_MenuItemCopy,
            this.m_MenuItemPaste,
            this.m_SeparatorDelete,
            this.m_MenuItemRename,
            this.m_MenuItemDelete,
            this.m_MenuItemDeleteRawData,
            this.m_SeparatorRename,
            this.m_MenuItemPrintReport,
            this.m_MenuItemExport,
            this.m_MenuItemConvertToNativeProcessing,
            this.m_SeparatorPrintReport,
            this.m_MenuItemLock,
            this.m_MenuItemSendTo,
            this.m_MenuItemShowAuditTrail,
            this.m_MenuItemAddAttachments,
            this.m_MenuItemSaveAttachments,
            this.m_MenuItemProperties,
            this.m_MenuItemRecycleBinRestore,
            this.m_MenuItemRecycleBinRestoreTo,
            this.m_MenuItemRecycleBinSeparator,
            this.m_MenuItemRecycleBinDelete,
            this.m_MenuItemRecycleBinEmpty});
			this.m_ContextMenuDataObjects.Name = "m_ContextMenuDataObjects";
			resources.ApplyResources(this.m_ContextMenuDataObjects, "m_ContextMenuDataObjects");
			this.m_ContextMenuDataObjects.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.OnContextMenuDataObjectsClosing);
			this.m_ContextMenuDataObjects.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuDataObjectsOpening);
			// 
			// m_MenuItemOpen
			// 
			resources.ApplyResources(this.m_MenuItemOpen, "m_MenuItemOpen");
			this.m_MenuItemOpen.Name = "m_MenuItemOpen";
			this.m_MenuItemOpen.Click += new System.EventHandler(this.OnMenuItemOpen);
			// 
			// m_MenuItemSelectAll
			// 
			this.m_MenuItemSelectAll.Name = "m_MenuItemSelectAll";
			resources.ApplyResources(this.m_MenuItemSelectAll, "m_MenuItemSelectAll");
			this.m_MenuItemSelectAll.Click += new System.EventHandler(this.OnMenuItemSelectAll);
			// 
			// m_MenuItemCut
			// 
			this.m_MenuItemCut.Name = "m_MenuItemCut";
			resources.ApplyResources(this.m_MenuItemCut, "m_MenuItemCut");
			this.m_MenuItemCut.Click += new System.EventHandler(this.OnMenuItemCut);
			// 
			// m_MenuItemCopy
			// 
			this.m_MenuItemCopy.Name = "m_MenuItemCopy";
			resources.ApplyResources(this.m_MenuItemCopy, "m_MenuItemCopy");
			this.m_MenuItemCopy.Click += new System.EventHandler(this.OnMenuItemCopy);
			// 
			// m_MenuItemPaste
			// 
			this.m_MenuItemPaste.Name = "m_MenuItemPaste";
			resources.ApplyResources(this.m_MenuItemPaste, "m_MenuItemPaste");
			this.m_MenuItemPaste.Click += new System.EventHandler(this.OnMenuItemPaste);
			// 
			// m_MenuItemRename
			// 
			this.m_MenuItemRename.Name = "m_MenuItemRename";
			resources.ApplyResources(this.m_MenuItemRename, "m_MenuItemRename");
			this.m_MenuItemRename.Click += new System.EventHandler(this.OnMenuItemRename);
			// 
			// m_MenuItemDelete
			// 
			this.m_MenuItemDelete.Name = "m_MenuItemDelete";
			resources.ApplyResources(this.m_MenuItemDelete, "m_MenuItemDelete");
			this.m_MenuItemDelete.Click += new System.EventHandler(this.OnMenuItemDelete);
			// 
			// m_MenuItemDeleteRawData
			// 
			this.m_MenuItemDeleteRawData.Name = "m_MenuItemDeleteRawData";
			resources.ApplyResources(this.m_MenuItemDeleteRawData, "m_MenuItemDeleteRawData");
			this.m_MenuItemDeleteRawData.Click += new System.EventHandler(this.OnDeleteRawData);
			// 
			// m_MenuItemPrintReport
			// 
			this.m_MenuItemPrintReport.Name = "m_MenuItemPrintReport";
			resources.ApplyResources(this.m_MenuItemPrintReport, "m_MenuItemPrintReport");
			this.m_MenuItemPrintReport.Click += new System.EventHandler(this.OnPrintReport);
			// 
			// m_MenuItemExport
			// 
			this.m_MenuItemExport.Name = "m_MenuItemExport";
			resources.ApplyResources(this.m_MenuItemExport, "m_MenuItemExport");
			this.m_MenuItemExport.Click += new System.EventHandler(this.OnExport);
			// 
			// m_MenuItemConvertToNativeProcessing
			// 
			this.m_MenuItemConvertToNativeProcessing.Name = "m_MenuItemConvertToNativeProcessing";
			resources.ApplyResources(this.m_MenuItemConvertToNativeProcessing, "m_MenuItemConvertToNativeProcessing");
			this.m_MenuItemConvertToNativeProcessing.Click += new System.EventHandler(this.OnMenuItemConvertToNativeProcessing);
			// 
			// m_SeparatorPrintReport
			// 
			this.m_SeparatorPrintReport.Name = "m_SeparatorPrintReport";
			resources.ApplyResources(this.m_SeparatorPrintReport, "m_SeparatorPrintReport");
			// 
			// m_MenuItemLock
			// 
			this.m_MenuItemLock.Name = "m_MenuItemLock";
			resources.ApplyResources(this.m_MenuItemLock, "m_MenuItemLock");
			this.m_MenuItemLock.Click += new System.EventHandler(this.OnMenuItemLock);
			// 
			// m_MenuItemSendTo
			// 
			this.m_MenuItemSendTo.Name = "m_MenuItemSendTo";
			resources.ApplyResources(this.m_MenuItemSendTo, "m_MenuItemSendTo");
			this.m_MenuItemSendTo.Click += new System.EventHandler(this.OnMenuItemSendTo);
			// 
			// m_MenuItemShowAuditTrail
			// 
			this.m_MenuItemShowAuditTrail.Name = "m_MenuItemShowAuditTrail";
			resources.ApplyResources(this.m_MenuItemShowAuditTrail, "m_MenuItemShowAuditTrail");
			this.m_MenuItemShowAuditTrail.Click += new System.EventHandler(this.OnMenuItemShowAuditTrail);
			// 
			// m_MenuItemAddAttachments
			// 
			this.m_MenuItemAddAttachments.Name = "m_MenuItemAddAttachments";
			resources.ApplyResources(this.m_MenuItemAddAttachments, "m_MenuItemAddAttachments");
			this.m_MenuItemAddAttachments.Click += new System.EventHandler(this.OnMenuItemAddAttachments);
			// 
			// m_MenuItemSaveAttachments
			// 
			this.m_MenuItemSaveAttachments.Name = "m_MenuItemSaveAttachments";
			resources.ApplyResources(this.m_MenuItemSaveAttachments, "m_MenuItemSaveAttachments");
			this.m_MenuItemSaveAttachments.Click += new System.EventHandler(this.OnMenuItemSaveAttachments);
			// 
			// m_MenuItemProperties
			// 
			this.m_MenuItemProperties.Name = "m_MenuItemProperties";
			resources.ApplyResources(this.m_MenuItemProperties, "m_MenuItemProperties");
			this.m_MenuItemProperties.Click += new System.EventHandler(this.OnMenuItemProperties);
			// 
			// m_MenuItemRecycleBinRestore
			// 
			this.m_MenuItemRecycleBinRestore.Name = "m_MenuItemRecycleBinRestore";
			resources.ApplyResources(this.m_MenuItemRecycleBinRestore, "m_MenuItemRecycleBinRestore");
			this.m_MenuItemRecycleBinRestore.Click += new System.EventHandler(this.OnRecycleBinRestore);
			// 
			// m_MenuItemRecycleBinRestoreTo
			// 
			this.m_MenuItemRecycleBinRestoreTo.Name = "m_MenuItemRecycleBinRestoreTo";
			resources.ApplyResources(this.m_MenuItemRecycleBinRestoreTo, "m_MenuItemRecycleBinRestoreTo");
			this.m_MenuItemRecycleBinRestoreTo.Click += new System.EventHandler(this.OnRecycleBinRestoreTo);
			// 
			// m_MenuItemRecycleBinSeparator
			// 
			this.m_MenuItemRecycleBinSeparator.Name = "m_MenuItemRecycleBinSeparator";
			resources.ApplyResources(this.m_MenuItemRecycleBinSeparator, "m_MenuItemRecycleBinSeparator");
			// 
			// m_MenuItemRecycleBinDelete
			// 
			this.m_MenuItemRecycleBinDelete.Name = "m_MenuItemRecycleBinDelete";
			resources.ApplyResources(this.m_MenuItemRecycleBinDelete, "m_MenuItemRecycleBinDelete");
			this.m_MenuItemRecycleBinDelete.Click += new System.EventHandler(this.OnRecycleBinDelete);
			// 
			// m_MenuItemRecycleBinEmpty
			// 
			this.m_MenuItemRecycleBinEmpty.Name = "m_MenuItemRecycleBinEmpty";
			resources.ApplyResources(this.m_MenuItemRecycleBinEmpty, "m_MenuItemRecycleBinEmpty");
			this.m_MenuItemRecycleBinEmpty.Click += new System.EventHandler(this.OnRecycleBinEmpty);
			// 
			// m_ContextMenuColumnHeaders
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContextMenuColumnHeaders, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_ContextMenuColumnHeaders.Name = "m_ContextMenuColumnHeaders";
			this.m_ContextMenuColumnHeaders.ShowCheckMargin = true;
			this.m_ContextMenuColumnHeaders.ShowImageMargin = false;
			resources.ApplyResources(this.m_ContextMenuColumnHeaders, "m_ContextMenuColumnHeaders");
			this.m_ContextMenuColumnHeaders.Opening += new System.ComponentModel.CancelEventHandler(this.OnColumnHeaderContextMenuOpening);
			// 
			// m_LabelGridText
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelGridText, Mivotor.Chromeleon.Help.HelpTopicId.None);
			this.m_LabelGridText.BackColor = System.Drawing.Color.White;
			this.m_LabelGridText.ContextMenuStrip = this.m_ContextMenuDataObjects;
			resources.ApplyResources(this.m_LabelGridText, "m_LabelGridText");
			this.m_LabelGridText.Name = "m_LabelGridText";
			// 
			// m_TimerRefresh
			// 
			this.m_TimerRefresh.Tick += new System.EventHandler(this.OnRefreshTick);
			//
			// this
			//
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.SequenceEditorView);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_LabelGridText);
			this.Controls.Add(this.m_GridDataObjects);
			this.Name = "DataBrowser";
			this.Load += new System.EventHandler(this.OnLoad);
			((System.ComponentModel.ISupportInitialize)(this.m_GridDataObjects)).EndInit();
			this.m_ContextMenuDataObjects.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
