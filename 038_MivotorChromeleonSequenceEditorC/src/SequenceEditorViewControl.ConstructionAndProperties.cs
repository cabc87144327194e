/*
 * Builds the sequence editor control around a Syncfusion grouping grid and manages which sequence
 * it shows. Assigning Sequence detaches the old sequence, attaches the new one and rebinds the
 * grid to the injection list. It then restores the layout, grouping and current cell, and connects
 * the instrument and a running-sequence reloader; SequenceChanging and SequenceChanged
 * notifications bracket the whole switch. The channel, running-injection and reloader properties
 * stop and restart running-sequence monitoring, or swap event subscriptions, when their value
 * changes. The rest covers copy/paste with plot and report-column caching, the column manager
 * inside a cache transaction, and saving the grid layout back into the sequence together with any
 * custom formulas its report columns reference.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.CellTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Serialization;
using Brimerel.Chromeleon.Sdk.Addins;


namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, ICommandContext, IHostableControl, ISymbolValueWatcher, IDataContext
    {
        #region Constants
        /// <summary>
        /// sets the distance padding of the text from the cell border (both left and right)
        /// </summary>
        internal static int s_CellTextBorderPadding = 4;

        /// <summary>
        /// sets the minimum height of the row
        /// </summary>
        internal static int s_MinimumRowHeight = 10;

        private static readonly string m_AMDISPath = Mivotor.Chromeleon.Evaluation.Spectrum.NistLibrary.GetAMDISPath();
        /// <summary>
        /// maximum default position column enumeration
        /// </summary>
        internal static int s_MaximumDefaultPositionColumnEnumeration = 1000;

        /// <summary>
        /// minimum template user enumeration
        /// </summary>
        public static readonly int s_MinimumTemplateUserEnumeration = -9999;

        /// <summary>
        /// maximum template user enumeration
        /// </summary>
        public static readonly int s_MaximumTemplateUserEnumeration = 19999;

        /// <summary>
        /// List of Working Sequences that are currently reloading
        /// because they are out of sync with the file system.
        /// </summary>
        private static List<Guid> s_ReloadingSequenceIds = new List<Guid>();

        /// <summary>
        /// Unique Link ID for the Working Sequence Reload Prompt Message
        /// </summary>
        private static string s_ReloadWorkingSequenceLinkId = "ReloadWorkingSequence";
        #endregion

        #region Fields

        /// <summary>
        /// saves the value of the running session so we can detect a change and unhook and rehook up our event handlers
        /// i.e., its the old value of IDataContext.RunningSession
        /// </summary>

        private Data.ISequence m_Sequence;

        /// <summary>
        /// Raised after the group drop area is shown or hidden, so listeners can refresh the state
        /// of dependent controls.
        /// </summary>
        private readonly EventManager m_UpdateControlsState = new EventManager();
        private readonly EventManager m_SaveModifications = new EventManager();
        /// <summary>
        /// Raised by SaveViewLayout when it adds a missing custom formula or writes a changed table
        /// layout into the sequence.
        /// </summary>
        private readonly EventManager m_SequencePropertyChanged = new EventManager();

        /// <summary>
        /// Lists of available methods keyed by column name, read by ValidateMethodName. Looking up
        /// a column name with no entry makes the dictionary indexer throw, so an entry must exist
        /// before that column is validated.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.IList> m_MethodsAvailable = new Dictionary<string, System.Collections.IList>();
        private readonly List<string> m_GroupedColumns = new List<string>();
        private readonly GridBorder m_ColumnFreezeLine = new GridBorder(GridBorderStyle.BoldTriple, SystemColors.ActiveCaption, GridBorderWeight.Thick);
        private List<string> m_columnsProperLayout;

        private SequenceEditorViewControl.InjectionLockStates? m_SelectedInjectionLockStates;
        private Guid m_InconsistentIdleInjectionsMessageId = Guid.Empty;
        private Guid m_LockStatusMessageId = Guid.Empty;
        private Guid m_RedirectStatusMessageId = Guid.Empty;
        private Guid m_ReinjectStatusMessageId = Guid.Empty;
        private Guid m_InjectVolumeMismatchMessageId = Guid.Empty;
        private bool? m_IsRunningSequence;
        private bool? m_IsPreparingSequence;
        /// <summary>
        /// Cleared in the Sequence setter whenever a new assignment goes through, so cached
        /// privilege answers never outlive the sequence or transaction context they were computed
        /// for.
        /// </summary>
        private readonly Dictionary<string, bool> m_PrivilegeCache = new Dictionary<string, bool>();
        private Guid m_InconsistentReportValuesMessageId = Guid.Empty;
        #endregion

        #region construction

        /// <summary>
        /// Hooks the column fill processing callbacks and the report columns' context
        /// </summary>
        static SequenceEditorViewControl()
        {
            // These subscriptions run once for the type rather than once per instance. Because
            // they are made in a static constructor, the handlers are static methods that get any
            // per-control context from the helper's event data.
            ColumnFillHelper.CheckColumnConditionPerRow += OnCheckRunningOrPreparingRow;
            ColumnFillHelper.CheckColumnConditionPerCell += OnProcessColumn;
            ColumnFillHelper.SourceRowConditions += OnInvokeColumnDialogs;
            // The report columns' values and headers are evaluated in the injection's context on the channel.
            ReportColumnCache.ContextFactory = ReportColumnContext.Create;
        }

        /// <summary>
        /// Create new SequenceDataControl
        /// </summary>
        public SequenceEditorViewControl()
        {
            InitializeComponent();
            // The grid is not synchronised with the form's currency manager; the current row is
            // driven only through the grid's own current-cell handling.
            GroupingGrid.BindToCurrencyManager = false;

            GroupingGrid.ShowRelationFields = ShowRelationFields.Hide;

            // Border value caching is turned off before the top border is replaced, and the same
            // is done for the top-left header below.
            GroupingGrid.Appearance.ColumnHeaderCell.Borders.CacheValues = false;
            GroupingGrid.Appearance.ColumnHeaderCell.Borders.Top = new GridBorder(GridBorderStyle.Solid, Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor, GridBorderWeight.Medium);

            GroupingGrid.Appearance.TopLeftHeaderCell.Borders.CacheValues = false;
            GroupingGrid.Appearance.TopLeftHeaderCell.Borders.Top = new GridBorder(GridBorderStyle.Solid, Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor, GridBorderWeight.Medium);

            GroupingGrid.TableControl.AllowDrop = true;

            /* Unicode fonts keep getting clipped in Editor View */
            GroupingGrid.Appearance.ColumnHeaderCell.WrapText = true;

            // A designer host is only present when the control is hosted in a design surface. The
            // runtime helpers, the chromatogram cell model and the custom cell types are created
            // only outside it, so at design time these fields stay unset.
            if (GetService(typeof(IDesignerHost)) == null)
            {
                m_DesignerHost = new DesignerHostWrapper(this);

                m_ChromatogramPlotModel = new ChromatogramPlotCellModel(GroupingGrid.TableModel, this);

                m_RunningSequenceHelper = new RunningSequenceHelper(this);
                m_AsyncInvoker = new AsyncInvoker(this);

                // The custom cell types call back into this control through these delegates for
                // method names, position validation, injection volume parsing and the
                // running/preparing insertion check.
                ColumnsSetupMixin.SetUpCustomCellTypes(
                    this,
                    GetMethodNames,
                    ValidatePositionEntry,
                    ParseInjectionVolume,
                    IsInsertionBetweenRunningAndPreparing);
            }

            m_CopyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
            m_PasteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control;
            m_InsertToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            m_DeleteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            m_UndoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control;
            m_RedoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control;
            m_PrintMenuItem.ShortcutKeys = System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control;

            // These two items share Ctrl+V and Ctrl+C with the plain paste and copy items set
            // above.
            m_PasteAddNewRowToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control;
            m_CopyStatToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
        }

        #endregion construction

        #region properties

        /// <summary>
        /// The sequence displayed in the editor
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Data.ISequence Sequence
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_Sequence;
            }
            set
            {
                // Reassigning the same instance is a no-op only when it is null or its transaction
                // context still matches the current one. For example, the same sequence reloaded
                // under a different transaction context passes through and is fully detached and
                // reattached.
                if (value == m_Sequence)
                {
                    if (m_Sequence == null || DataTransactionContext.GetTxContext(m_Sequence) == TransactionContext)
                    {
                        return;
                    }
                }

                // Listeners are told before any state changes. SequenceChanged at the end is
                // raised on every path past the early return, including when attaching failed.
                RaiseDataContextChanged(DataContextChangeEventType.SequenceChanging);

                Data.ISequence previousSequence = m_Sequence;
                m_PrivilegeCache.Clear();
                // Reset before detaching and attaching, so the check after AttachSequence reflects
                // only this assignment.
                SequenceException = null;

                // The order matters: the old sequence is detached, the undo/redo state is switched
                // while both old and new are known, and only then is the field replaced and the
                // new sequence attached.
                DetachSequence(m_Sequence);
                UndoRedoMixin.UpdateUndoRedo(this, m_Sequence, value);
                m_Sequence = value;
                AttachSequence(m_Sequence);

                // If attaching recorded an exception, grid rebinding, layout and lock and redirect
                // status updates are all skipped.
                if (SequenceException == null)
                {
                    GroupingGrid.TableControl.Selections.Clear();
                    GroupingGrid.DataSource = InjectionList;
                    GroupingGrid.TableDescriptor.Name = string.Empty;

                    if (InjectionList != null)
                    {
                        InitializeLayout(m_Sequence);
                        // ASE view layouts use their own default position enumeration; every other
                        // view type uses the general default.
                        PositionEnumeration = ViewLayout.ViewType == SequenceEditorViewType.ASE ? DefaultAsePositionEnumeration : DefaultPositionEnumeration;
                        NotifyInconsistentReportValues(false);
                        ReadOnly = IsReadOnly(m_Sequence);

                        // Saved grouping is reapplied only when the drop area is visible, matching
                        // the ShowGroupDropArea setter, which restores grouping only when showing
                        // the area.
                        if (ShowGroupDropArea)
                        {
                            RestoreGroupedColumns();
                        }

                        // move to the first row when switching to another sequence
                        if (previousSequence != null && m_Sequence != null && previousSequence != m_Sequence && InjectionList.Count > 0)
                        {
                            Record firstRecord = GroupingGrid.Table.UnsortedRecords[0];
                            int firstRowIndex = firstRecord.GetRowIndex();
                            GroupingGrid.TableControl.CurrentCell.MoveTo(firstRowIndex, 1, GridSetCurrentCellOptions.SetFocus);
                        }

                        // If no cell is current after rebinding, the cell at the last stored row
                        // and column indices is selected so the grid always has a selection.
                        int rowIndex = GroupingGrid.TableControl.CurrentCell.RowIndex;
                        int columnIndex = GroupingGrid.TableControl.CurrentCell.ColIndex;
                        if (!GroupingGrid.TableControl.CurrentCell.HasCurrentCell)
                        {
                            SelectCell(rowIndex, columnIndex);
                        }

                        ConnectInstrument(m_Sequence);
                        // Assigning through the property unhooks and unregisters the previous
                        // reloader before hooking the reloading events of the new one.
                        RunningSequenceReloader = RunningSequenceReloader.Register(m_Sequence, this);
                    }

                    // Lock and redirect status are refreshed even when the new sequence has no
                    // injection list.
                    UpdateLockStatus();
                    UpdateRedirectStatus();
                }

                RaiseDataContextChanged(DataContextChangeEventType.SequenceChanged);
            }
        }

        /// <summary>
        /// Shows or hides the filter bar
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowFilterBar
        {
            get
            {
                return GroupingGrid.TopLevelGroupOptions.ShowFilterBar;
            }
            set
            {
                GroupingGrid.TopLevelGroupOptions.ShowFilterBar = value;
            }
        }

        /// <summary>
        /// Shows or hides the group drop area
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowGroupDropArea
        {
            get
            {
                return GroupingGrid.ShowGroupDropArea;
            }
            set
            {
                // Assigning the current value does nothing; otherwise the grid update is batched
                // between BeginUpdate and EndUpdate.
                if (value != GroupingGrid.ShowGroupDropArea)
                {
                    GroupingGrid.BeginUpdate();

                    // Grouping is saved before the area is hidden and restored after it is shown,
                    // so toggling the area off and on keeps the user's grouping.
                    if (!value)
                    {
                        SaveGroupedColumns();
                    }

                    GroupingGrid.ShowGroupDropArea = value;

                    if (GroupingGrid.ShowGroupDropArea)
                    {
                        RestoreGroupedColumns();
                    }

                    GroupingGrid.EndUpdate(true);
                    // Notifies listeners of m_UpdateControlsState after every actual change.
                    m_UpdateControlsState.RaiseEvent(this);
                }
            }
        }

        /// <summary>
        /// The channel shown in the chromatogram and report columns
        /// </summary>
        public string SelectedChannel
        {
            get
            {
                return ChromatogramPlotCellModel.SelectedChannel;
            }
            internal set
            {
                // Without a chromatogram cell model, for example at design time, setting a channel
                // has no effect.
                if (ChromatogramPlotCellModel != null)
                {
                    // Monitoring of the running sequence is paused while the channel changes and
                    // restarted afterwards, so it never works against a half-switched channel.
                    m_RunningSequenceHelper.StopMonitoring();
                    ChromatogramPlotCellModel.SelectedChannel = value;
                    m_RunningSequenceHelper.StartMonitoring();

                    // Headers are updated from the model's channel after assignment rather than
                    // from the incoming value.
                    UpdateChromatogramColumnHeaderText(ChromatogramPlotCellModel.SelectedChannel);

                    if (ViewLayout != null)
                    {
                        // The report column headers are refreshed only when a view layout exists,
                        // since the channel is also stored in that layout.
                        ViewLayout.SelectedChannel = ChromatogramPlotCellModel.SelectedChannel;
                        UpdateReportColumnsHeaderText(ChromatogramPlotCellModel.SelectedChannel);
                    }
                }
            }
        }

        private string SelectedChannelDisplayName
        {
            get
            {
                return ChannelHelpers.GetChannelDisplayName(SelectedChannel);
            }
        }

        /// <summary>
        /// The injection that is currently running
        /// </summary>
        public Data.IInjection RunningInjection
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_RunningInjection;
            }
            private set
            {
                // Reassigning the same injection is ignored. Monitoring is stopped before
                // switching and restarted only when the new injection is non-null, so clearing the
                // running injection leaves monitoring stopped.
                if (value != m_RunningInjection)
                {
                    m_RunningSequenceHelper.StopMonitoring();
                    m_RunningInjection = value;

                    if (m_RunningInjection != null)
                    {
                        if (RunningSequenceReloader != null)
                        {
                            // When a reloader is registered, the newly running injection is
                            // reloaded through it before monitoring restarts.
                            RunningSequenceReloader.ReloadRunningInjection(m_RunningInjection);
                        }

                        m_RunningSequenceHelper.StartMonitoring();
                    }
                }
            }
        }

        /// <summary>
        /// Lock states of the selected injections
        /// </summary>
        internal SequenceEditorViewControl.InjectionLockStates SelectedInjectionLockStates
        {
            get
            {
                // The result is a flag combination built from the current selection. For example,
                // two selected injections with one locked and one not give Locked | NotLocked.
                // When injection locking is disabled by policy, or nothing is selected, the result
                // is None.
                SequenceEditorViewControl.InjectionLockStates lockStates = SequenceEditorViewControl.InjectionLockStates.None;

                if (LogonData.GlobalPolicies.EnableLockInjections)
                {
                    IList<Data.IInjection> selectedInjections = GetSelectedInjections(false);

                    if (selectedInjections.Any(item => item.SingleInjectionLocked))
                    {
                        lockStates |= SequenceEditorViewControl.InjectionLockStates.Locked;
                    }

                    if (selectedInjections.Any(item => !item.SingleInjectionLocked))
                    {
                        lockStates |= SequenceEditorViewControl.InjectionLockStates.NotLocked;
                    }
                }

                return lockStates;
            }
        }

        /// <summary>
        /// Set when attaching a sequence fails; the Sequence setter resets it on each assignment
        /// and uses it to skip grid setup.
        /// </summary>
        internal Exception SequenceException
        {
            get;
            private set;
        }

        internal bool DisplayOpenRawFileWith
        {
            get
            {
                // The current cell's grid row is mapped to an index in the injection list. The
                // result is true only if that injection has an MS raw file and at least one
                // recommended application is registered for the raw file extension.
                Syncfusion.Windows.Forms.Grid.GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
                int injIndex = RowIndexToSourceIndex(currentCell.RowIndex);

                return DoesInjectionHaveMSRawFile(InjectionList, injIndex) && GetRecommendedApplications(RawFileExtensionWithoutDot).Any();
            }
        }

        private ISequenceQueueUiItem InstrumentQueueItem
        {
            get
            {
                // Resolved lazily and cached in m_InstrumentQueueItem. The search runs only once a
                // sequence and instrument exist and the instrument's queue items are ready. Until
                // a match is found the field stays null and the search repeats on the next read.
                if (m_InstrumentQueueItem == null && Sequence != null && Instrument != null && Instrument.QueueItemsReady)
                {
                    // A queue item matches when either its download URI or its sequence URI
                    // matches the sequence URL.
                    m_InstrumentQueueItem = Instrument.QueueItems.FirstOrDefault(item =>
                        (item.DownloadUri != null && UriHelper.IsUriMatch(item.DownloadUri, Sequence.Url)) ||
                        (item.SequenceUri != null && UriHelper.IsUriMatch(item.SequenceUri, Sequence.Url)));
                }

                return m_InstrumentQueueItem;
            }
        }

        private RunningSequenceReloader RunningSequenceReloader
        {
            get
            {
                return m_RunningSequenceReloader;
            }
            set
            {
                // Assigning the current reloader does nothing. A replaced reloader has all three
                // reload handlers removed and this control unregistered from it, so it stops
                // calling back into this control.
                if (value != m_RunningSequenceReloader)
                {
                    if (m_RunningSequenceReloader != null)
                    {
                        m_RunningSequenceReloader.PreparingInjectionsReloaded -= OnPreparingInjectionsReloaded;
                        m_RunningSequenceReloader.StartedInjectionReloaded -= OnStartedInjectionReloaded;
                        m_RunningSequenceReloader.FinishedInjectionReloaded -= OnFinishedInjectionReloaded;
                        m_RunningSequenceReloader.Unregister(this);
                    }

                    m_RunningSequenceReloader = value;

                    if (m_RunningSequenceReloader != null)
                    {
                        // The new reloader is only subscribed here; registration with the sequence
                        // happens in RunningSequenceReloader.Register.
                        m_RunningSequenceReloader.PreparingInjectionsReloaded += OnPreparingInjectionsReloaded;
                        m_RunningSequenceReloader.StartedInjectionReloaded += OnStartedInjectionReloaded;
                        m_RunningSequenceReloader.FinishedInjectionReloaded += OnFinishedInjectionReloaded;
                    }
                }
            }
        }

        #endregion properties

        internal IReportObject CreateReportContext()
        {
            Syncfusion.Windows.Forms.Grid.GridCurrentCell currentCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            // The current grid row is converted to an index in the injection list. Indices that
            // are zero, negative or past the end fall back to the first injection. For example,
            // index 5 with only 3 injections gives injection 0.
            int injIndex = RowIndexToSourceIndex(currentCell.RowIndex);

            if (InjectionList == null || injIndex <= 0 || injIndex >= InjectionList.Count)
            {
                injIndex = 0;
            }

            ReportColumnContext injContext = new ReportColumnContext(null);

            // With an empty or missing injection list the context's injection is left unassigned
            // and only the channel name is set.
            if(InjectionList != null && InjectionList.Count > 0)
            {
                injContext.Injection = InjectionList[injIndex];
            }

            // Report formulas are evaluated in the context of this injection and the selected
            // channel.
            injContext.ChannelName = SelectedChannel;

            return injContext;
        }


        #region ViewMenu
        /// <summary>
        /// Display column configuration dialog from view menu
        /// </summary>
        public void ShowColumnManager()
        {
            int rowIndex = GroupingGrid.TableControl.CurrentCell.RowIndex;
            int columnIndex = GroupingGrid.TableControl.CurrentCell.ColIndex;
            // If menu was invoked via context menu and the grid has no focus and no current selection then CurrentCell is invalid.
            GridRangeInfo rangeInfo = m_CustomColumnsToolStripMenuItem.Tag as GridRangeInfo;
            // When the menu was opened from the context menu, the range stored in the item's Tag
            // gives the clicked cell instead of the grid's current cell.
            if (rangeInfo != null)
            {
                rowIndex = rangeInfo.Top;
                columnIndex = rangeInfo.Left;
            }

            Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfo tableCellStyleInfo = GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, columnIndex);
            if (tableCellStyleInfo != null)
            {
                if (tableCellStyleInfo.TableCellIdentity != null)
                {
                    if (tableCellStyleInfo.TableCellIdentity.Column != null)
                    {
                        // Without the ManageSequenceVariables privilege on the sequence, the
                        // column manager is not shown.
                        if (!ContainedObjectsHelper.HasItemPrivilege(Sequence, "ManageSequenceVariables"))
                        {
                            return;
                        }

                        FrameTransactionContext txContext = DataTransactionContext.GetTxContext(Sequence);

                        // A cache transaction scope is opened only when the sequence has a
                        // transaction context with no modified data items. When edits are already
                        // pending, no scope of its own is opened.
                        using (CacheTransactionScope scope = (txContext != null &&
                                                              txContext.AllModifiedDataItems.Count() == 0) ?
                            new CacheTransactionScope(System.Transactions.TransactionScopeOption.Required,
                                                 TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate) : null)
                        {
                            DialogResult dialogResult = ShowColumnManager(tableCellStyleInfo.TableCellIdentity.Column.Name, rowIndex, columnIndex);

                            // The scope is completed only when the dialog returns OK, so
                            // cancelling disposes it without completing it.
                            if (scope != null && dialogResult == DialogResult.OK)
                            {
                                scope.Complete();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region copy paste

        internal bool CanCopy
        {
            get
            {
                return ColumnsSetupMixin.IsRecordRowSelected(this);
            }
        }

        internal bool CheckCanPaste()
        {
            // Pasting into several selected areas at once is refused with a warning. Otherwise
            // paste is allowed when the clipboard data fits the selection or can be appended as
            // new rows.
            if (ColumnsSetupMixin.HasMultiSelectAreas(this))
            {
                MessageBox.Show(this, Resources.MultiSelectedAreaPaste,
                    System.Windows.Forms.Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1, 0);
                return false;
            }
            return CopyPasteMixin.ClipboardDataMatchesSelection(this) || CopyPasteMixin.CanAppendPaste(this);
        }

        /// <summary>
        /// on paste, retrieves the information from the Windows clipboard.
        /// performs the paste to the puropse Sequence, by inserting new rows 
        /// (either appended to the end of the list or in the middle of the list).
        /// </summary>
        /// <returns>true if the data was successfully pasted into the table</returns>
        internal bool OnPaste()
        {
            try
            {
                // suppress notifications while we modify the table
                GroupingGrid.BeginUpdate();

                // save existing contents
                List<Data.IInjection> existingContents = new List<Data.IInjection>(InjectionList);
                // The existing injections are snapshotted first so that the injections added by
                // the paste can be identified afterwards. If pasting clipboard injections fails,
                // plain text is pasted into the cells instead; that path marks the table dirty
                // without any plot caching.
                if (!(CopyPasteMixin.ClipboardPasteInjections
                    (this, ShowCopyDataMessage, ShowPasteWarning, ShowCannotInsertBeforePreparingInjection,
                    ShowCannotSetToIdleMessage, ShowCannotDeleteMessage)))
                {
                    if (CopyPasteMixin.ClipboardPasteText(this))
                    {
                        // Mark Table Dirty 
                        GroupingGrid.Table.TableDirty = true;
                        return true;
                    }
                    return false;
                }

                #region plot image caching

                // We need to cache the plot diagram in the
                // ChromatogramPlotCellModel so that the
                // ChromatogramPlotCell can display the chart
                if (!string.IsNullOrEmpty(SelectedChannel))
                {
                    // The newly pasted injections are those now in the list but not in the
                    // snapshot, compared by default equality.
                    IEnumerable<Data.IInjection> injections = InjectionList.Except(existingContents);

                    if (injections != null && injections.Count() > 0)
                    {
                        foreach (Data.IInjection injection in injections)
                        {
                            byte[] imageData;
                            string imageError;

                            // A plot image is created only for injections that have no cached
                            // image for the selected channel. Report column tasks are queued for
                            // each new injection whenever a view layout exists.
                            if (!ChromatogramPlotCellModel.TryGetPlotImageData(injection, SelectedChannel, out imageData, out imageError))
                            {
                                ChromatogramPlotCellModel.CreatePlotImage(injection);
                            }

                            if (ViewLayout != null)
                            {
                                AddReportColumnTasks(injection, SelectedChannel, ViewLayout.ReportColumns);
                            }
                        }
                    }
                }

                #endregion

                // Mark Table Dirty 
                GroupingGrid.Table.TableDirty = true;
                return true;
            }
            catch (Exception ex)
            {
                // Errors are reported and the method returns false. The finally block still ends
                // the batched update and refreshes the grid on this path and on both early returns
                // above.
                ChromeleonExceptionHandler.ReportError(ex);
            }
            finally
            {
                // re-enable notifications
                GroupingGrid.EndUpdate(false);
                GroupingGrid.Refresh();
            }

            return false;
        }

        #endregion

        #region custom columns
        /// <summary>
        /// validates whether name is in one of the list of methodsAvailable
        /// </summary>
        /// <remarks>
        /// added because I needed to share the logic in the cellmodel and the dialog editor
        /// </remarks>
        /// <param name="columnName"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public bool ValidateMethodName(string columnName, string methodName)
        {
            // For example, if the method list for a column holds items named A and B, the method
            // name B validates and C does not. The comparison is exact and case-sensitive.
            System.Collections.IList methodsAvailable = m_MethodsAvailable[columnName];

            IEnumerable<string> names = from IDataItem x in methodsAvailable select x.Name;
            return names.Any(x => x == methodName);
        }
        #endregion custom columns

        #region summaries
        /// <summary>
        /// Shows or hides the summaries of the top level and child groups
        /// </summary>
        public void ShowHideSummaries(bool value)
        {
            // The top-level group and all child groups get the same setting.
            GroupingGrid.TableDescriptor.TopLevelGroupOptions.ShowSummaries = value;
            GroupingGrid.TableDescriptor.ChildGroupOptions.ShowSummaries = value;
        }
        #endregion

        #region savelayout

        private void SaveViewLayout()
        {
            // Defaults to updating the layout from the grid first.
            SaveViewLayout(true);
        }

        /// <summary>
        /// overload which can skip the explicit UpdateLayout() if the caller knows we
        /// already have an up-to-date ViewLayout object (e.g. we just called UpdateLayout from somewhere else),
        /// and just want to save it to the Sequence
        /// </summary>
        /// <param name="update"> true if we should call UpdateLayout </param>
        private void SaveViewLayout(bool update, bool forceUpdate = false)
        {
            // Nothing is saved for a missing or deleted sequence, an unbound grid, or a read-only
            // editor.
            if (Sequence != null && !Sequence.Deleted && GroupingGrid.DataSource != null && !ReadOnly)
            {
                // The sequence's property-change handler is unhooked while the layout is written
                // back, so this control's own writes do not re-enter OnSequencePropertyChanged. It
                // is re-hooked in the finally block even when saving throws.
                Sequence.PropertyChanged -= OnSequencePropertyChanged;
                try
                {
                    // Report columns whose formula contains "cf." are treated as referencing
                    // custom formulas. The query runs lazily when the loop below enumerates it.
                    IEnumerable<ReportColumn> reportMacroColumns = from c in ViewLayout.ReportColumns where c.Formula.Contains("cf.") select c;

                    // Add missing custom formulas to sequence
                    if (Sequence is ICustomFormulaSource)
                    {
                        CustomFormulaSourceManager sourceManager = new CustomFormulaSourceManager(this.Sequence);
                        List<ICustomFormulaSource> sources = sourceManager.GetSources().ToList();

                        ICustomFormulaSource cfSource = Sequence as ICustomFormulaSource;

                        foreach (var column in reportMacroColumns)
                        {
                            ReportFormula rpf = new ReportFormula(column.Formula);
                            IList<string> macroNames = FormulaHelper.ExtractCustomFormulaNames(rpf);

                            // For each referenced formula name the sequence does not yet hold, the
                            // first version found among the available sources is added. The loop
                            // breaks after the first addition, so each column adds at most one
                            // missing formula per call.
                            foreach (string macroName in macroNames)
                            {
                                ICustomFormula foundCf = cfSource.GetCustomFormula(macroName);
                                if (foundCf == null)
                                {
                                    ICustomFormula cfToAdd = CustomFormulaSourceHelper.FindFirstFormulaVersion(macroName, sources);
                                    if (cfToAdd != null)
                                    {
                                        cfSource.AddCustomFormula(cfToAdd);
                                        m_SequencePropertyChanged.RaiseEvent(this);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (update == true)
                    {
                        ViewLayout.UpdateLayout(GroupingGrid, Sequence);
                    }

                    // The serialised layout is compared with the stored one ignoring case. The
                    // sequence is written, marked as non-default and reported as changed only when
                    // the text differs or forceUpdate is set.
                    string layout = SequenceEditorViewLayout.SaveLayout(ViewLayout);

                    if (!string.Equals(layout, Sequence.TableLayout, StringComparison.CurrentCultureIgnoreCase) || forceUpdate)
                    {
                        Sequence.TableLayout = layout;
                        Sequence.TableLayoutIsDefault = false;
                        m_SequencePropertyChanged.RaiseEvent(this);
                    }
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
                finally
                {
                    Sequence.PropertyChanged += OnSequencePropertyChanged;
                }
            }
        }
        #endregion

        #region QuickFilter
        /// <summary>
        /// Clear all filters of the open sequence
        /// </summary>
        public void ClearFilters()
        {
            // Removes every record filter from the table descriptor, so all injections are shown
            // again.
            GroupingGrid.TableDescriptor.RecordFilters.Clear();
        }
        #endregion
    }
}
