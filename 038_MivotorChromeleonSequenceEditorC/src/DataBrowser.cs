/*
 * Shows the contained objects of a parent data item in a grouping grid and works out from the
 * current selection which commands (copy, cut, delete, paste, rename, convert, save) are enabled.
 * Setting ParentItem drives the main flow: it stops idle and activation monitoring and the refresh
 * timer, unhooks the old parent's events, rebinds the grid to a lazily created
 * ContainedObjectsCollection with a folder or default exclude filter, and reapplies sort and
 * selection. It then rehooks events and restarts idle monitoring. Parent ids seen before are
 * remembered, so a revisited parent opens in extended data mode. Every selection-based flag
 * re-reads the grid's selected records, so each reflects the live grid state.
 */
#region Namespaces

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Functionality;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Addins;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using LogonData = Mivotor.Chromeleon.Common.UserManagement.Logon.LogonData;
using ClipboardManager = Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager.ClipboardManager;
using Mivotor.Common.GridExtensions.Syncfusion;

#endregion

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// %A control for showing data objects within a data system item.
    /// </summary>
    public partial class DataBrowser : UserControl, IControlCmSerializable, IHostableControl, ICommandContext
    {
        #region Private fields

        /// <summary>
        /// Cache of attachment images. This prevents us from repeatedly loading them and also dealing with a large amount of unmanaged images at one time.
        /// </summary>
        Dictionary<string, Image> m_AttachmentImageCache = new Dictionary<string, Image>();

        /// <summary>
        /// Backing store for the DataItemSelected event; the event's add and remove accessors
        /// forward to it.
        /// </summary>
        DataEventManager<IDataItem> m_DataItemSelectedEvent = new DataEventManager<IDataItem>();

        /// <summary>
        /// Created on first use by the DataObjects property; it also holds the parent item being
        /// displayed.
        /// </summary>
        ContainedObjectsCollection m_DataObjects;
        DesignerHostWrapper m_DesignerHost;
        bool m_IsRenameTransactionContextModified;
        GridLastColumnAutosizer m_LastColumnAutosizer;
        string m_OldObjectName;

        /// <summary>
        /// RaiseMostRecentEventForNewSubscribers is set to false so that a handler added later does
        /// not receive an event raised before it subscribed.
        /// </summary>
        EventManager m_OptimizeConsoleViewManager = new EventManager { RaiseMostRecentEventForNewSubscribers = false };

        /// <summary>
        /// Filled by the ConsoleEnvironment property on first successful lookup; while it is null
        /// the lookup is repeated on each access.
        /// </summary>
        IConsoleEnvironment m_ConsoleEnviroment;
        Guid m_LatestVersionCopiedMessageId = Guid.Empty;
        IMultiMessageBarController m_MessageBarController;
        List<Uri> m_SelectedDataItems = new List<Uri>();
        bool m_ExtendedDataMode;
        /// <summary>
        /// Ids of parents already displayed. The ParentItem setter adds each id once, and a parent
        /// whose id is already here starts in extended data mode.
        /// </summary>
        List<Guid> m_VisitedParentIds = new List<Guid>();
        bool m_MonitoringApplicationIdle;
        bool m_MonitoringFormActivated;
        Dictionary<string, int> m_SavedColumnWidths = new Dictionary<string, int>();
        /// <summary>
        /// When set, the next assignment of a non-null ParentItem calls NotifyLatestVersionCopied
        /// and then clears this flag.
        /// </summary>
        bool m_NotifyLatestVersionCopyPending;

        #endregion

        #region Designer fields

        IContainer components;
        ContextMenuStrip m_ContextMenuDataObjects;
        ToolStripMenuItem m_MenuItemOpen;
        ToolStripMenuItem m_MenuItemCopy;
        ToolStripMenuItem m_MenuItemPaste;
        ToolStripMenuItem m_MenuItemCut;
        ToolStripMenuItem m_MenuItemDelete;
        ToolStripMenuItem m_MenuItemRename;
        DataBrowser.DataObjectsGridGroupingControl m_GridDataObjects;
        ContextMenuStrip m_ContextMenuColumnHeaders;
        ToolStripMenuItem m_MenuItemLock;
        ToolStripMenuItem m_MenuItemProperties;
        ToolStripMenuItem m_MenuItemSelectAll;
        ToolStripMenuItem m_MenuItemSendTo;
        ToolStripMenuItem m_MenuItemShowAuditTrail;
        ToolStripMenuItem m_MenuItemAddAttachments;
        SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        Label m_LabelGridText;
        ToolStripSeparator m_SeparatorOpen;
        ToolStripSeparator m_SeparatorRename;
        ToolStripSeparator m_SeparatorDelete;
        Timer m_TimerRefresh;
        ToolStripMenuItem m_MenuItemRecycleBinRestore;
        ToolStripMenuItem m_MenuItemRecycleBinRestoreTo;
        ToolStripSeparator m_MenuItemRecycleBinSeparator;
        ToolStripMenuItem m_MenuItemRecycleBinDelete;
        ToolStripMenuItem m_MenuItemRecycleBinEmpty;
        ToolStripMenuItem m_MenuItemConvertToNativeProcessing;
        ToolStripSeparator m_SeparatorPrintReport;
        ToolStripMenuItem m_MenuItemPrintReport;
        ToolStripMenuItem m_MenuItemExport;
        ToolStripMenuItem m_MenuItemDeleteRawData;
        ToolStripMenuItem m_MenuItemSaveAttachments;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new data browser.
        /// </summary>
        public DataBrowser()
        {
            InitializeComponent();
            // The designer host wrapper is needed later by the SerializableControls setter, which
            // passes its Host when restoring child controls.
            m_DesignerHost = new DesignerHostWrapper(this);
            LoadPlugins();
            // The menu item is created by InitializeComponent, so the Ctrl+P shortcut can only be
            // assigned after that call.
            m_MenuItemPrintReport.ShortcutKeys = Keys.P | Keys.Control;
        }

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when the selection changes.
        /// </summary>
        public event EventHandler<DataEventArgs<IDataItem>> DataItemSelected
        {
            // Handlers are kept by the event manager rather than a plain delegate field, so
            // raising goes through that manager.
            add { m_DataItemSelectedEvent.Add(value); }
            remove { m_DataItemSelectedEvent.Remove(value); }
        }

        /// <summary>
        /// Occurs when the console view optimization action is triggered.
        /// </summary>
        public event EventHandler OptimizeConsoleView
        {
            add { m_OptimizeConsoleViewManager.Add(value); }
            remove { m_OptimizeConsoleViewManager.Remove(value); }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// The getter reports false while the console is loading, whatever value is stored; the
        /// setter writes only when the value changes.
        /// </summary>
        bool ExtendedDataMode
        {
            get { return !ConsoleLoading && m_ExtendedDataMode; }
            set
            {
                if (value != m_ExtendedDataMode)
                {
                    m_ExtendedDataMode = value;
                }
            }
        }

        /// <summary>
        /// Maps the grid's current cell row to a display element and returns the data of that
        /// element's parent record. Returns null when there is no current cell or the element has
        /// no parent record.
        /// </summary>
        IContainedObject CurrentDataObject
        {
            get
            {
                var currentRecord = m_GridDataObjects.TableControl.CurrentCell.HasCurrentCell
                    ? m_GridDataObjects.Table.DisplayElements[m_GridDataObjects.TableControl.CurrentCell.RowIndex] : null;

                if (currentRecord == null || currentRecord.ParentRecord == null)
                    return null;

                return currentRecord.ParentRecord.GetData() as IContainedObject;
            }
        }

        /// <summary>
        /// Looked up on first access and cached. A null result is not cached, so the lookup runs
        /// again on the next access.
        /// </summary>
        IMultiMessageBarController MessageBarController
        {
            get
            {
                if (m_MessageBarController == null)
                {
                    m_MessageBarController = SequenceEditorHelper.FindMessageBarController(this);
                }
                return m_MessageBarController;
            }
        }

        IConsoleEnvironment ConsoleEnvironment
        {
            get
            {
                if (m_ConsoleEnviroment == null)
                {
                    m_ConsoleEnviroment = ConsoleHelper.GetConsoleEnvironment(this);
                }
                return m_ConsoleEnviroment;
            }
        }

        /// <summary>
        /// With no console environment found, the console is treated as not loading.
        /// </summary>
        bool ConsoleLoading
        {
            get
            {
                if (ConsoleEnvironment == null)
                    return false;

                return ConsoleEnvironment.IsConsoleLoading;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// %A flag that determines if the Copy action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanCopy
        {
            get
            {
                if (IsRecycleBin)
                    return false;
                var selectedItems = SelectedDataObjects;
                if (selectedItems.Count > 0)
                {
                    // True only if every selected object has a data item the user can access; an
                    // empty selection gives false.
                    return !selectedItems.Any(item => item.DataItem == null || !AccessCheck.HasAccess(item.DataItem));
                }
                return false;
            }
        }

        /// <summary>
        /// %A flag that determines if the Cut action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanCut
        {
            get
            {
                // The parent's data source type and the RecycleBin helper are checked separately;
                // either one marks a recycle bin. Unlike CanCopy there is no count check, so All
                // over an empty selection yields true.
                if (ParentItem == null || ParentItem.DataSource.Type == DataSourceType.RecycleBin)
                    return false;
                if (IsRecycleBin)
                    return false;
                return SelectedDataObjects.All(item => item.CanMove);
            }
        }

        /// <summary>
        /// %A flag that determines if the Delete action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanDelete
        {
            get
            {
                if (ParentItem == null || ParentItem.DataSource.Type == DataSourceType.RecycleBin)
                    return false;
                if (IsRecycleBin)
                    return false;
                var selectedItems = SelectedDataObjects;
                // With exactly one selection under a sequence, deletion is refused when any
                // injection of that sequence that uses the item is read-only.
                if (selectedItems.Count == 1)
                {
                    var parentSequence = ParentItem as ISequence;
                    if (parentSequence != null)
                    {
                        if (selectedItems[0].DataItem != null)
                        {
                            var inUseBy = InUseBySequence(new IDataItem[] { selectedItems[0].DataItem }, parentSequence);
                            if (inUseBy.Any(injection => IsReadOnlyInjection(injection)))
                                return false;
                        }
                    }
                }
                // Any selected object blocks deletion if it has no data item, lacks access or is
                // signed. A self-locked sequence needs the DeleteLockedSequence privilege. Under a
                // sequence showing imported results, CanRenameDeleteImport decides; otherwise the
                // object's IsReadOnly does. Example: with two selected items, one of them signed,
                // Any returns true and CanDelete is false.
                return !selectedItems.Any(item =>
                {
                    if (item.DataItem == null || !AccessCheck.HasAccess(item.DataItem) || item.DataItem.IsSigned())
                        return true;

                    var sequence = item.DataItem as ISequence;
                    // The privilege rule applies only in user mode and only when the sequence's
                    // parent is missing or unlocked; under a locked parent the remaining checks
                    // decide.
                    if (sequence != null && sequence.SelfLocked && LogonData.IsUserModeEnabled
                        && (sequence.Parent == null || !sequence.Parent.Locked))
                    {
                        return !AccessCheck.HasPrivilege(item.DataItem, "DeleteLockedSequence");
                    }

                    if (ParentItem is ISequence && (ParentItem as ISequence).DisplayingImportedResults)
                        return !CanRenameDeleteImport(item);

                    return item.IsReadOnly;
                });
            }
        }

        /// <summary>
        /// %A flag that determines if the Paste action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanPaste => ParentItem != null && ParentItem.DataSource.Type != DataSourceType.RecycleBin && !IsRecycleBin && !IsParentItemReadOnly &&
        ClipboardManager.CanPasteFromClipboard(ParentItem);

        /// <summary>
        /// %A flag that determines if the Rename action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanRename
        {
            get
            {
                // Rename needs exactly one selected record, a parent that is not the recycle bin
                // and a parent that is not read-only.
                if ((m_GridDataObjects.Table.SelectedRecords.Count == 1) &&(!IsRecycleBin) && (!IsParentItemReadOnly))
                {
                    var containedObject = m_GridDataObjects.Table.SelectedRecords[0].Record.GetData() as IContainedObject;
                    if (containedObject != null && containedObject.DataItem != null)
                    {
                        // Under a sequence, the object must be neither an imported result that
                        // CanRenameDeleteImport refuses nor an electronic report, and no read-only
                        // injection may use it. Outside a sequence only the object's CanRename
                        // counts.
                        var ownerSequence = ParentItem as ISequence;
                        if (ownerSequence != null)
                        {
                            if ((!ownerSequence.DisplayingImportedResults || CanRenameDeleteImport(containedObject))
                                && !(containedObject.DataItem is IElectronicReport))
                            {
                                var inUseBy = InUseBySequence(new IDataItem[] { containedObject.DataItem }, ownerSequence);
                                if (!inUseBy.Any(injection => IsReadOnlyInjection(injection)))
                                    return containedObject.CanRename;
                            }
                            return false;
                        }
                        return containedObject.CanRename;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// %A flag that determines if the Convert to Native Processing action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanConvert => ParentItem != null
                    && ParentItem.DataSource.Type != DataSourceType.RecycleBin
                    && !IsRecycleBin
                    && SelectedDataObjects.All(item => item.DataItem is ISequence && !item.Locked && ((ISequence)item.DataItem).DisplayingImportedResults && !item.DataItem.ContainsModifiedElectronicReport());

        /// <summary>
        /// %A flag that determines if the Save action is enabled.
        /// </summary>
        [Browsable(false)]
        public bool CanSave
        {
            get
            {
                // True when every selected data item is an IAssociatedFile; an empty selection
                // also gives true because All over no items is true.
                return SelectedDataObjects.All(item => item.DataItem is IAssociatedFile);
            }
        }

        ContainedObjectsCollection DataObjects
        {
            get
            {
                // Built on first access, grouped and sorted by sequence and query, with external
                // objects shown. The default filter is applied only here, once.
                if (m_DataObjects == null)
                {
                    m_DataObjects = new ContainedObjectsCollection
                    {
                        IsGroupSortBySequenceAndQuery = true,
                        ShowExternalObjects = true
                    };

                    m_DataObjects.SetFilter(m_DefaultFilter);
                    // The provider is a lambda, so it reads the current mode each time the
                    // collection calls it rather than a value captured now.
                    m_DataObjects.ExtendedModeProvider = () => !ConsoleLoading && ExtendedDataMode;
                }
                return m_DataObjects;
            }
        }

        bool IsParentItemReadOnly
        {
            get { return IsReadOnly(ParentItem); }
        }

        /// <summary>
        /// %A data item whose contained objects are being displayed. Property is loaded lazily.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IParentItem ParentItem
        {
            get { return DataObjects.ParentItem; }
            set
            {
                // The grid is re-enabled on every assignment, even when the same parent is
                // assigned again.
                if (!m_GridDataObjects.Enabled)
                    m_GridDataObjects.Enabled = true;

                // Assigning the current parent again does nothing beyond enabling the grid.
                if (value != DataObjects.ParentItem)
                {
                    // Monitoring and the refresh timer are stopped first. Idle monitoring is
                    // turned back on at the end only for a non-null parent outside extended mode.
                    MonitorFormActivated(false);
                    MonitorApplicationIdle(false);
                    m_TimerRefresh.Stop();

                    // Evaluated before the new id is added below. A first visit to a parent gives
                    // false, and a later return to it gives true.
                    ExtendedDataMode = value != null && m_VisitedParentIds.Contains(value.Id);
                    ClearLatestVersionCopiedMessage();

                    // Handlers are detached from the old parent and from the collection during the
                    // rebind and attached again afterwards, so the control does not react to
                    // changes made while switching.
                    if (DataObjects.ParentItem != null)
                    {
                        DataObjects.ParentItem.PropertyChanged -= OnParentItemPropertyChanged;
                        DataObjects.ParentItem.Committed -= OnParentItemCommitted;
                        DataObjects.ParentItem.DataDisposed -= OnParentItemDataDisposed;
                    }
                    DataObjects.ListChanged -= OnDataObjectsListChanged;

                    // Paired with EndUpdate(false) below; grid updates are suspended across the
                    // whole rebind.
                    m_GridDataObjects.BeginUpdate();
                    // Selections are saved before the data source is cleared. They are restored
                    // after rebinding only when the new collection has items.
                    SaveSelections();

                    // The grid is unbound before the filter and parent change, so it is not bound
                    // while the collection is being repopulated.
                    m_GridDataObjects.DataSource = null;
                    DisposeAttachmentImageCache();

                    // A null or folder parent gets the folder exclude filter; any other parent
                    // gets the default exclude filter.
                    if (value == null || IsFolder(value))
                    {
                        DataObjects.SetExcludeFilter(m_FolderExcludeFilter);
                    }
                    else
                    {
                        DataObjects.SetExcludeFilter(m_DefaultExcludeFilter);
                    }
                    DataObjects.ParentItem = value;
                    m_GridDataObjects.DataSource = DataObjects;

                    // Read-only state, current sort and restored selections are applied only when
                    // the collection has rows.
                    if (DataObjects.Count > 0)
                    {
                        m_GridDataObjects.TableModel.ReadOnly = IsParentItemReadOnly;
                        ApplyCurrentSort();
                        RestoreSelections();
                    }
                    m_GridDataObjects.EndUpdate(false);
                    // Marking the table dirty before Update makes the grid rebuild its table from
                    // the new data source.
                    m_GridDataObjects.Table.TableDirty = true;
                    m_GridDataObjects.Update();

                    DataObjects.ListChanged += OnDataObjectsListChanged;
                    if (DataObjects.ParentItem != null)
                    {
                        DataObjects.ParentItem.PropertyChanged += OnParentItemPropertyChanged;
                        DataObjects.ParentItem.Committed += OnParentItemCommitted;
                        DataObjects.ParentItem.DataDisposed += OnParentItemDataDisposed;

                        if (!ExtendedDataMode)
                        {
                            MonitorApplicationIdle(true);
                        }
                        // Recording the id here is what makes a later visit to this parent start
                        // in extended data mode.
                        if (!m_VisitedParentIds.Contains(DataObjects.ParentItem.Id))
                            m_VisitedParentIds.Add(DataObjects.ParentItem.Id);

                        // The pending notification is consumed only for a non-null parent;
                        // assigning null leaves the flag set.
                        if (m_NotifyLatestVersionCopyPending)
                        {
                            NotifyLatestVersionCopied();
                            m_NotifyLatestVersionCopyPending = false;
                        }
                    }
                    // Settings, column context menu items and grid text are refreshed on every
                    // parent change, including a change to null.
                    ApplyDataBrowserSettings();
                    CreateColumnContextMenuItems();
                    UpdateGridText();
                }
            }
        }

        /// <summary>
        /// Builds a new list on each access from the grid's selected records, skipping null records
        /// and data that is not an IContainedObject. Callers such as CanDelete read it once into a
        /// local.
        /// </summary>
        List<IContainedObject> SelectedDataObjects
        {
            get
            {
                List<IContainedObject> list = new List<IContainedObject>();
                foreach (SelectedRecord r in m_GridDataObjects.Table.SelectedRecords)
                {
                    IContainedObject item = (r.Record != null) ? r.Record.GetData() as IContainedObject : null;
                    if (item != null)
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Same walk as SelectedDataObjects, but keeps only data items that are IAssociatedFile;
        /// objects without a data item are skipped.
        /// </summary>
        List<IAssociatedFile> SelectedAssociatedFiles
        {
            get
            {
                List<IAssociatedFile> list = new List<IAssociatedFile>();
                foreach (SelectedRecord r in m_GridDataObjects.Table.SelectedRecords)
                {
                    IContainedObject item = (r.Record != null) ? r.Record.GetData() as IContainedObject : null;
                    if (item != null)
                    {
                        var af = item.DataItem as IAssociatedFile;
                        if (af != null)
                        {
                            list.Add(af);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Serialized under the member name "Controls", with unrecognized control types stored as
        /// UnknownControl. The setter relies on the designer host created in the constructor.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "Controls", SerializeUnknownTypeAs = typeof(UnknownControl))]
        List<IControlCmSerializable> SerializableControls
        {
            get { return ControlSerializationHelper.GetSerializableControls(this); }
            set { ControlSerializationHelper.SetSerializableControls(this, value, m_DesignerHost.Host); }
        }
        #endregion

        /// <summary>
        /// Provides the selected dataitem uris. 
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Uri> SelectedItemUris
        {
            get
            {
                // The selection list is built when the property is read; the Select over it is
                // lazy, so Url is read only when the result is enumerated.
                return SelectedDataObjects.Select(item => item.Url);
            }
        }

        #region Other private properties

        bool IsRecycleBin
        {
            // False when there is no parent item.
            get { return ParentItem != null && RecycleBin.IsRecycleBin(ParentItem); }
        }

        #endregion
    }
}
