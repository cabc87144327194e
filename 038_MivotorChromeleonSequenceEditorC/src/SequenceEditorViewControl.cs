/*
 * Holds the state and the wiring of the main sequence editor control: the connected instrument,
 * the injection list, custom fields, the transaction context and the view host. Each of these is
 * swapped through a property setter that unsubscribes from the old object and subscribes to the
 * new one, so only the current object can call back into the control. The Enable* properties
 * combine read-only state, grid selection, clipboard contents and undo/redo history to decide
 * which commands may run. Position and template enumerations are built lazily on first read and
 * then cached, and the public events store their handlers in holder objects that the control
 * raises itself.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.RackView;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.RackView;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Main control of the sequence editor.
    /// </summary>
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, ICmExtensibleDataObject, Brimerel.Chromeleon.Sdk.Addins.ICommandContext, ISymbolValueWatcher, IDataContext
    {
        #region Fields

        private const string RawFileExtensionWithoutDot = "raw";



        /// <summary>
        /// Static, so one logger is shared by every instance of the control.
        /// </summary>
        private static log4net.ILog s_Logger;

        /// <summary>
        /// These static read-only values are fixed once for the type and shared by every instance.
        /// </summary>
        private static readonly int s_FixedRowHeight;
        private static readonly Color s_InvalidReportValueCellColor;
        private static readonly string s_InjectTypeMismatchUpdateLinkId;
        private static readonly Color s_InjectionRunningColor;
        private static readonly Color s_InjectionPreparingColor;

        /// <summary>
        /// Caches behind the lazy properties of the same names; null means the collection has not
        /// been built yet.
        /// </summary>
        private IDiscreteValueCollection<double> m_DefaultPositionEnumeration;
        private IDiscreteValueCollection<double> m_DefaultAsePositionEnumeration;
        private IDiscreteValueCollection<double> m_TemplateUserEnumeration;

        /// <summary>
        /// The explicitly assigned instrument. When it is null, the Instrument getter falls back to
        /// the connection manager's selected instrument.
        /// </summary>
        private IInstrument m_Instrument;
        private IInjectionList m_InjectionList;
        private ICustomFieldCollection m_CustomFields;
        /// <summary>
        /// Only one of several inputs to ReadOnly. Clearing it does not make the control writable
        /// if any other condition still holds.
        /// </summary>
        private bool m_ReadOnly;
        private DesignerHostWrapper m_DesignerHost;
        private CmExtensionDataObject m_ExtensionData;
        private bool m_Disposed;

        /// <summary>
        /// Read-only reference, so it is assigned once during construction and exposed through
        /// ChromatogramPlotCellModel.
        /// </summary>
        private readonly ChromatogramPlotCellModel m_ChromatogramPlotModel;
        private IInjection m_RunningInjection;

        /// <summary>
        /// The Instrument setter stops this helper and restarts it around every instrument change.
        /// </summary>
        private readonly RunningSequenceHelper m_RunningSequenceHelper;

        private FrameTransactionContext m_TransactionContext;

        private SequenceEditorViewLayout m_ViewLayout = null;
        private ISequenceViewHost m_SequenceViewHost;

        private bool m_HasZeroIdleInjections;
        /// <summary>
        /// Names of the current custom position enumeration. It is null whenever one of the default
        /// enumerations, or no enumeration, is in use.
        /// </summary>
        private System.Collections.Generic.HashSet<string> m_PositionNames;
        /// <summary>
        /// These two are cached per instrument. The Instrument setter clears both whenever the
        /// instrument changes.
        /// </summary>
        private string m_TrayDescription;
        private ISequenceQueueUiItem m_InstrumentQueueItem;
        private RunningSequenceReloader m_RunningSequenceReloader;
        private readonly AsyncInvoker m_AsyncInvoker;
        private CustomColumnManager m_ReportColumnManger; // Column Manager which will be used for Report columns
        private InjectionTaskSubscriber m_TaskSubscriber;
        /// <summary>
        /// Takes an injection and an injection task and returns the task result.
        /// </summary>
        private Func<IInjection, Mivotor.Chromeleon.ConsoleFramework.InjectionTask, Mivotor.Chromeleon.ConsoleFramework.InjectionTaskResult> m_CreateReportColumnAction;
        private EventHandler<Mivotor.Common.Utilities.DataEventArgs<DataContextChangeEventType>> m_DataContextChanged;
        private EventHandler<System.ComponentModel.ListChangedEventArgs> m_InjectionListChanged;

        /// <summary>
        /// Container for components whose lifetime follows the control, as in the usual Windows
        /// Forms pattern; the fields that follow are the grid, menus, toolbars and splitter that
        /// make up the UI.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private SequenceEditorGridGroupingControl m_GridGroupingControl;
        private System.Windows.Forms.ToolStripMenuItem m_OpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InstrumentMethodToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InstrumentAuditTrailMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ProcessingMethodToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_AllChannelsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_CopyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_PasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InsertToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_DeleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_FillColumnStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ShowAuditTrailToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_CompareToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip m_TableContextMenuStrip;
        private System.Windows.Forms.ContextMenuStrip m_ColumnHeaderContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_ColumnManagerMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ShowGroupAreaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_OptimizeColumnWidthsMenuItem;
        private System.Windows.Forms.ToolStripSeparator m_TableContextToolStripSeparatorEditItems;
        private System.Windows.Forms.ToolStripSeparator m_OpenSubMenuChannelsSeparator;
        private System.Windows.Forms.ContextMenuStrip m_ChromatogramChannelsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_OptimizeRowHeightsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ComparisionDropDownTop;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem m_UndoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_RedoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_PrintMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ExportMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private InstrumentConnectionManager m_InstrumentConnectionManager;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.ContextMenuStrip m_AddNewRowContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_PasteAddNewRowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemFixRunningSequence;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemLockInjections;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemUnlockInjections;
        private System.Windows.Forms.ToolStripMenuItem m_CustomColumnsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InsertReportColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_ModifyCustomColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_DeleteCustomColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ContextMenuStrip m_StatisticsContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_CopyStatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InsertCustomInjectionColumn;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_SplitContainerConsole;
        private InjectionRackViewConsoleIntegration m_InjectionRackView;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_RackViewToolStrip;
        private System.Windows.Forms.ToolStripLabel m_RackViewToolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton m_ExpandCollapseButton;
        private System.Windows.Forms.ToolStripMenuItem m_OpenWithToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_OpenWithDropDownTop;

        #endregion

        #region Private Properties

        /// <summary>
        /// Storing true has no further effect. A change to false, while both a sequence and an
        /// instrument are present, also resets the instrument's queue item state for this
        /// sequence's URL.
        /// </summary>
        private bool HasZeroIdleInjections
        {
            get
            {
                return m_HasZeroIdleInjections;
            }
            set
            {
                // The guard makes repeated assignments of the same value do nothing, so the queue
                // state is reset only on a real true-to-false transition.
                if (value != m_HasZeroIdleInjections)
                {
                    m_HasZeroIdleInjections = value;
                    if (!m_HasZeroIdleInjections && Sequence != null && Instrument != null)
                    {
                        Instrument.ResetQueueItemState(Sequence.Url);
                    }
                }
            }
        }

        /// <summary>
        /// A null backing value is filled on the next read. This means assigning null makes the
        /// control fall back to a default enumeration later, and the getter needs ViewLayout to be
        /// set at that point.
        /// </summary>
        private IDiscreteValueCollection<double> PositionEnumeration
        {
            get
            {
                if (m_PositionEnumeration == null)
                {
                    // For example, when the layout's ViewType is ASE, the ASE instrument positions
                    // are chosen; every other view type gets the integer range starting at 0.
                    m_PositionEnumeration = ViewLayout.ViewType == SequenceEditorViewType.ASE ?
                        DefaultAsePositionEnumeration : DefaultPositionEnumeration;
                }

                return m_PositionEnumeration;
            }
            set
            {
                if (value != m_PositionEnumeration)
                {
                    m_PositionEnumeration = value;
                }

                // This runs on every assignment, even for the same value. A custom enumeration
                // with items named "A", "B" and "A" yields the set {A, B}, because duplicates
                // collapse. Assigning either default or null gives null.
                m_PositionNames = m_PositionEnumeration != null && 
                                  m_PositionEnumeration != DefaultAsePositionEnumeration && 
                                  m_PositionEnumeration != DefaultPositionEnumeration ?
                                  new HashSet<string>(m_PositionEnumeration.Select(item => item.Name)) : null;
            }
        }

        private IDiscreteValueCollection<double> DefaultPositionEnumeration
        {
            get
            {
                if (m_DefaultPositionEnumeration == null)
                {
                    // Built once as integer values from 0 up to the maximum default position, then
                    // reused.
                    m_DefaultPositionEnumeration = SequenceEditorHelper.AssignIntegerEnumeration(0, s_MaximumDefaultPositionColumnEnumeration);
                }

                return m_DefaultPositionEnumeration;
            }
        }

        private IDiscreteValueCollection<double> DefaultAsePositionEnumeration
        {
            get
            {
                if (m_DefaultAsePositionEnumeration == null)
                {
                    // The positions come from the ASE helper, are converted once into a discrete
                    // value collection and are then cached.
                    m_DefaultAsePositionEnumeration = AseInstrumentHelper.GetPositions().ConvertToDiscreteValueCollection();
                }

                return m_DefaultAsePositionEnumeration;
            }
        }

        private IDiscreteValueCollection<double> TemplateUserEnumeration
        {
            get
            {
                if (m_TemplateUserEnumeration == null)
                {
                    // Built once from the minimum and maximum template user bounds.
                    m_TemplateUserEnumeration = SequenceEditorHelper.AssignIntegerEnumeration(s_MinimumTemplateUserEnumeration, s_MaximumTemplateUserEnumeration);
                }

                return m_TemplateUserEnumeration;
            }
        }

        /// <summary>
        /// Swapping the host moves the NotificationLinkClicked subscription, so link clicks are
        /// handled only from the current host. Assigning the same host does nothing.
        /// </summary>
        private ISequenceViewHost SequenceViewHost
        {
            get
            {
                return m_SequenceViewHost;
            }
            set
            {
                if (value != m_SequenceViewHost)
                {
                    if (m_SequenceViewHost != null)
                    {
                        m_SequenceViewHost.NotificationLinkClicked -= OnMessageNotificationLinkClicked;
                    }
                    m_SequenceViewHost = value;
                    if (m_SequenceViewHost != null)
                    {
                        m_SequenceViewHost.NotificationLinkClicked += OnMessageNotificationLinkClicked;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same swap pattern for the modified-item-list and saveable-state events, so a
        /// replaced context stops notifying this control.
        /// </summary>
        private FrameTransactionContext TransactionContext
        {
            get
            {
                return m_TransactionContext;
            }
            set
            {
                if (value != m_TransactionContext)
                {
                    if (m_TransactionContext != null)
                    {
                        m_TransactionContext.ModifiedDataItemListChanged -= OnModifiedDataItemListChanged;
                        m_TransactionContext.SaveableStateUpdated -= OnTransactionContextSaveableStateUpdated; 
                    }

                    m_TransactionContext = value;

                    if (m_TransactionContext != null)
                    {
                        m_TransactionContext.ModifiedDataItemListChanged += OnModifiedDataItemListChanged;
                        m_TransactionContext.SaveableStateUpdated += OnTransactionContextSaveableStateUpdated;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the host is a SequenceEditorConsoleView; a null host gives false.
        /// </summary>
        private bool ConsoleView
        {
            get
            {
                return SequenceViewHost is SequenceEditorConsoleView;
            }
        }

        /// <summary>
        /// Moves the add and remove subscriptions to the new collection so that field changes from
        /// an old collection are no longer handled.
        /// </summary>
        private ICustomFieldCollection CustomFields
        {
            get
            {
                return m_CustomFields;
            }
            set
            {
                if (value != m_CustomFields)
                {
                    if (m_CustomFields != null)
                    {
                        m_CustomFields.CustomFieldAdded -= OnCustomFieldAdded;
                        m_CustomFields.CustomFieldRemoved -= OnCustomFieldRemoved;
                    }
                    m_CustomFields = value;
                    if (m_CustomFields != null)
                    {
                        m_CustomFields.CustomFieldAdded += OnCustomFieldAdded;
                        m_CustomFields.CustomFieldRemoved += OnCustomFieldRemoved;
                    }
                }
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// The setter only stores the value. PositionEnumeration reads ViewLayout.ViewType on its
        /// first read, so the layout should be assigned before positions are needed.
        /// </summary>
        internal SequenceEditorViewLayout ViewLayout
        {
            get
            {
                return m_ViewLayout;
            }
            set
            {
                if (value != m_ViewLayout)
                {
                    m_ViewLayout = value;
                }
            }
        }

        internal int GroupedColumnsCount
        {
            get { return m_GroupedColumns.Count; }
        }

        /// <summary>
        /// Gets or sets the injection list.
        /// </summary>
        internal IInjectionList InjectionList
        {
            [DebuggerStepThrough]
            get
            {
                return m_InjectionList;
            }
            // Private setter: only this class replaces the list. Each replacement moves the
            // ListChanged subscription to the new list.
            private set
            {
                if (value != m_InjectionList)
                {
                    if (m_InjectionList != null)
                    {
                        m_InjectionList.ListChanged -= OnInjectionListChanged;
                    }
                    m_InjectionList = value;
                    if (m_InjectionList != null)
                    {
                        m_InjectionList.ListChanged += OnInjectionListChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Passes through to the grid, so getting or setting this reads or changes the grid's
        /// change-command target.
        /// </summary>
        internal Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_GridGroupingControl.ChangeCommandTarget;
            }
            set
            {
                m_GridGroupingControl.ChangeCommandTarget = value;
            }
        }
        /// <summary>
        /// May be null; EnableUndo and EnableRedo check for that before reading command names.
        /// </summary>
        internal Mivotor.Common.LogicUtil.Commands.IUndoRedo UndoRedo { get; set; }

        /// <summary>
        /// Editing is allowed only with a sequence and an injection list, a writable control, and a
        /// selection that includes at least one record row.
        /// </summary>
        internal bool EnableControl
        {
            get
            {
                return Sequence != null &&
                       InjectionList != null &&
                       !ReadOnly &&
                       !UndoRedoMixin.OnlyNonRecordRowSelected(this);
            }
        }

        internal bool EnableCell
        {
            get
            {
                // With no current cell, editing of the cell is disabled right away.
                bool enable = m_GridGroupingControl.TableControl.CurrentCell.HasCurrentCell;

                if (enable)
                {
                    Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfo gridCell = GroupingGrid.TableControl.GetTableViewStyleInfo(
                        m_GridGroupingControl.TableControl.CurrentCell.RowIndex,
                        m_GridGroupingControl.TableControl.CurrentCell.ColIndex);

                    // Only ordinary and alternate record field cells count; caption, header and
                    // other non-record cells give false.
                    enable = gridCell != null && (gridCell.TableCellIdentity.TableCellType == Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellType.RecordFieldCell || gridCell.TableCellIdentity.TableCellType == Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellType.AlternateRecordFieldCell);
                }
                return enable;
            }
        }

        internal bool EnableDelete
        {
            get
            {
                // Requires general edit permission and that the current selection can be deleted.
                return EnableControl && CanDelete();
            }
        }

        internal bool EnableFillColumn
        {
            get
            {
                // Filling is also blocked while the group drop area is visible and whenever any
                // non-record row is part of the selection.
                return EnableControl &&
                       CanFillColumn() &&
                       !m_GridGroupingControl.ShowGroupDropArea &&
                       !UndoRedoMixin.IsNonRecordRowSelected(this);
            }
        }

        internal bool EnableInsert
        {
            get
            {
                // Uses the nested current cell, so a cell inside a grouped or nested table is
                // handled. Its grid row is then mapped to a position in the injection list.
                Syncfusion.Windows.Forms.Grid.GridCurrentCell currentCell = m_GridGroupingControl.TableControl.GetNestedCurrentCell();
                int sourceIndex = RowIndexToSourceIndex(currentCell.RowIndex);

                // The order matters: EnableControl ensures InjectionList is not null before Count
                // is read, and the bounds check runs before indexing. Insertion is refused for an
                // injection that lies between the running and preparing states.
                return EnableControl &&
                       sourceIndex >= 0 &&
                       sourceIndex < InjectionList.Count &&
                       !InjectionStatusHelper.IsBetweenRunningAndPreparing(InjectionList[sourceIndex], Instrument);
            }
        }

        /// <summary>
        /// Text on the clipboard is accepted at once. Injection data must still be valid and pass
        /// the copy-paste check, and anything else gives false.
        /// </summary>
        internal bool CheckPasteWithErrorReport()
        {
            if (CopyPasteMixin.HasTextClipboardData())
            {
                return true;
            }
            else if (CopyPasteMixin.HasInjectionClipboardData())
            {
                if (CopyPasteMixin.IsClipboardInjectionDataValid())
                {
                    return CopyPasteMixin.CanCopyPaste(this);
                }
                else
                {
                    // A modal information box owned by the containing form tells the user that the
                    // clipboard refers to a deleted injection. The paste is then refused.
                    MessageBox.Show(this.FindForm(), Properties.Resources.DeletedInjectionInClipboard, Application.ProductName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1, 0);
                    return false;
                }
            }

            return false;
        }

        internal bool EnablePaste
        {
            get
            {
                // Unlike CheckPasteWithErrorReport, this never shows a message and does not
                // validate injection data. It also accepts an append paste when the clipboard has
                // neither injection nor text data.
                return !ReadOnly &&
                       ((CopyPasteMixin.HasInjectionClipboardData() &&
                         CopyPasteMixin.CanCopyPaste(this, false)) ||
                         CopyPasteMixin.HasTextClipboardData() ||
                         CopyPasteMixin.CanAppendPaste(this));
            }
        }

        internal bool EnableRedo
        {
            get
            {
                // Redo is offered only when a history exists and the next redo command has a
                // non-empty name.
                return UndoRedo != null && !string.IsNullOrEmpty(UndoRedo.NextRedoCommandName);
            }
        }

        internal bool EnableUndo
        {
            get
            {
                // Undo uses the inverse name of the next undo command; null or empty disables it.
                return UndoRedo != null && !string.IsNullOrEmpty(UndoRedo.NextUndoCommandNameInverse);
            }
        }

        internal ChromatogramPlotCellModel ChromatogramPlotCellModel
        {
            [DebuggerStepThrough]
            get { return m_ChromatogramPlotModel; }
        }

        internal bool IsSequenceRunning
        {
            get
            {
                // The queue item is read once into a local, so the null check and IsRunning use
                // the same object.
                var queueItem = InstrumentQueueItem;

                return queueItem != null && queueItem.IsRunning;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// A fixed format name shared by all instances and used to tag injection data on the
        /// clipboard.
        /// </summary>
        public static string ClipboardFormat
        {
            get { return "chromeleon injection data"; }
        }

        /// <summary>
        /// Determines whether the <see cref="ReadOnly" /> property is true.
        /// </summary>
        public bool ReadOnly
        {
            // True if any one holds: no sequence, no injection list, ReadOnlyAlways, the internal
            // flag, or missing ModifySequence privilege on the sequence.
            get
            {
                return this.Sequence == null ||
                       InjectionList == null ||
                       this.ReadOnlyAlways ||
                       m_ReadOnly ||
                       !SequenceHasPrivilege(Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegeIDs.ModifySequence);
            }
            private set
            {
                if (value != m_ReadOnly)
                {
                    m_ReadOnly = value;
                    // Cached column styles are refreshed before subscribers are told, so handlers
                    // of UpdateControlsState see the new read-only styling.
                    ColumnsSetupMixin.UpdateColumnsReadOnlyState(this); // update cached style information
                    m_UpdateControlsState.RaiseEvent(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the control is read-only.
        /// </summary>
        public bool ReadOnlyAlways { get; set; }

        /// <summary>
        /// Gets the grid that displays the injections.
        /// </summary>
        [Browsable(false)]
        public SequenceEditorGridGroupingControl GroupingGrid
        {
            [DebuggerStepThrough]
            get
            {
                return m_GridGroupingControl;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IInstrument" /> that this view is connected to.
        /// </summary>
        public IInstrument Instrument
        {
            [DebuggerStepThrough]
            get
            {
                // Null only when nothing was assigned and the connection manager has no selection.
                return m_Instrument ?? m_InstrumentConnectionManager.SelectedInstrument;
            }
            set
            {
                if (value != m_Instrument)
                {
                    // Both caches belong to the old instrument and are cleared, so they are
                    // rebuilt for the new one.
                    m_TrayDescription = null;
                    m_InstrumentQueueItem = null;

                    if (m_Instrument != null)
                    {
                        // The symbol table may be null, so it is checked before unsubscribing.
                        if (m_Instrument.SymbolTable != null)
                        {
                            m_Instrument.SymbolTable.PropertyChanged -= OnSymbolTablePropertyChanged;
                        }
                        m_Instrument.SymbolValueWatchers.Remove(this);
                        m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                        m_Instrument.QueueItems.ListChanged -= OnInstrumentQueueItemsListChanged;
                        m_Instrument.SequenceTransitStateChanged -= OnInstrumentSequenceTransitStateChanged;
                    }

                    // Monitoring stops before the swap and restarts only when the new instrument
                    // is not null.
                    m_RunningSequenceHelper.StopMonitoring();
                    m_Instrument = value;
                    if (m_Instrument != null)
                    {
                        // Registers this control as a symbol value watcher of the new instrument.
                        // Its property, queue and transit-state events are also subscribed.
                        m_Instrument.SymbolValueWatchers.Add(this);
                        m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                        m_Instrument.QueueItems.ListChanged += OnInstrumentQueueItemsListChanged;
                        m_Instrument.SequenceTransitStateChanged += OnInstrumentSequenceTransitStateChanged;
                        m_RunningSequenceHelper.StartMonitoring();
                    }
                    // Raised after all wiring is done, so handlers that read Instrument see the
                    // new value. A null assignment can still read back the connection manager's
                    // selection.
                    RaiseDataContextChanged(DataContextChangeEventType.InstrumentChanged);
                }
            }
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Raised when a property of the sequence has changed.
        /// </summary>
        public event EventHandler SequencePropertyChanged
        {
            // The handlers live in a holder object rather than a plain delegate field, so add and
            // remove go straight to it.
            add
            {
                m_SequencePropertyChanged.Add(value);
            }
            remove
            {
                m_SequencePropertyChanged.Remove(value);
            }
        }

        /// <summary>
        /// Raised when modifications have been saved.
        /// </summary>
        public event EventHandler SaveModifications
        {
            add
            {
                m_SaveModifications.Add(value);
            }
            remove
            {
                m_SaveModifications.Remove(value);
            }
        }

        /// <summary>
        /// Raised when neccessary to update controls state.
        /// </summary>
        public event EventHandler UpdateControlsState
        {

            // The ReadOnly setter raises this through the holder with the control as sender
            // whenever the internal read-only flag changes.
            add
            {
                m_UpdateControlsState.Add(value);
            }
            remove
            {
                m_UpdateControlsState.Remove(value);
            }
        }

        #endregion

    }
}
