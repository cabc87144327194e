/*
 * Shows one instrument's sequence queue in a data-bound grid and lets users add, remove, reorder,
 * schedule, start, stop and resume queued sequences, and choose the queue completion action and
 * the emergency method. Assigning Instrument binds the grid to the instrument's QueueItems and
 * subscribes to instrument, list and queue-control events; those events call UpdateControls, which
 * recomputes every button, menu and message bar. Each queue change runs through
 * TransactionalMethodWrapper with m_AwaitingQueueControl set, so later edits are ignored until the
 * next queue list notification clears the flag; m_FocusRangeInfo tells that notification which row
 * to focus. Initialize must run before Instrument is assigned or the panel is disposed, because
 * UpdateControls and DisableControls use the message bars it supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms;

using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Chromeleon.Data.Replication;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using log4net;
using Mivotor.Chromeleon.CommonControls.MaintenanceWindow;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public partial class QueuePanel : UserControl, ISymbolValueWatcher
    {
        /// <summary>
        /// Key under which the constructor registers the link-label cell model in the grid's
        /// CellModels; the sequence column's CellType is set to this same string, which is how the
        /// grid finds that model for those cells.
        /// </summary>
        private static readonly string m_LinkLabelCellName = "LinkLabelCell";
        /// <summary>
        /// Key for the date/time picker cell model; OnPrepareViewStyleInfo switches the start time
        /// column between this key and the Static cell type, depending on the row's run state and
        /// the user's privilege.
        /// </summary>
        private static readonly string m_DateTimeCellName = "DateTimePicker";

        /// <summary>
        /// Shared logger for the class, used by MoveSequence when it locks a sequence and by
        /// CleanupReplicationData when its arguments are invalid.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(QueuePanel));

        /// <summary>
        /// Backing field for Instrument; null means no instrument is attached. Helpers such as
        /// LastQueueItemIndex, IsQueueEmpty, TryGetQueueItem and FirstRunnableSequence read
        /// Instrument without a null check, so they are called only on paths where an instrument is
        /// set.
        /// </summary>
        private IInstrument m_Instrument;
        /// <summary>
        /// Last URL that AddItems resolved to a sequence; OnAddItemClick uses it as the picker's
        /// starting location, so the add dialog reopens where the user last picked. It is updated
        /// before the checks, so a refused sequence also sets it.
        /// </summary>
        private Uri m_InitialUrl;
        /// <summary>
        /// Cell to focus after the next queue list reset. Null means leave focus alone; a Top of 0
        /// is read by OnQueueItemsListChanged as "last row". The move, remove and add paths set it,
        /// and every list notification clears it.
        /// </summary>
        private GridRangeInfo m_FocusRangeInfo;
        /// <summary>
        /// Set by OnResizingColumns once the user resizes a column; after that AutoResizeColumns
        /// stops changing widths. Nothing in this class clears it again.
        /// </summary>
        private bool m_ManualColumnSizing;
        /// <summary>
        /// True while the Instrument setter rewires bindings and events, so UpdateControls returns
        /// at once if a grid or combo event fires before the new instrument is fully attached.
        /// </summary>
        private bool m_SuppressUpdate;
        /// <summary>
        /// Cached result of the last maintenance window check;
        /// UpdateControlsMaintenanceWindowCheckLayer applies it after all other enable rules have
        /// been worked out.
        /// </summary>
        private bool m_IsUnderMaintenance;
        /// <summary>
        /// One-shot marker read by OnQueuePropertyChanged: while true, the next ReadyCheckResults
        /// change is treated as the outcome of a start request, and the flag is cleared after that
        /// single use.
        /// </summary>
        private bool m_StartingQueue;
        /// <summary>
        /// Grid column index of the start time column, resolved from the binder once a data source
        /// is set; the remove, leave and cell-moving handlers compare the current cell against it.
        /// </summary>
        private int m_StartTimeColIndex;

        /// <summary>
        /// Message bar supplied through Initialize. OnQueueItemsListChanged shows it when an item
        /// receives a start time; UpdateControls hides it once the instrument is not idle or no
        /// queued item has a start time.
        /// </summary>
        private MessageBar DelayStartMessageBar { get; set; }

        /// <summary>
        /// Receives ready-check results: DoReadyCheckOperationCore clears it before a check, and
        /// OnQueuePropertyChanged feeds it each new ReadyCheckResults value.
        /// </summary>
        private CheckResultsControl CheckResultsControl { get; set; }

        /// <summary>
        /// Callback from Initialize that shows or hides the check results area;
        /// DoReadyCheckOperationCore calls it with true before running a check.
        /// </summary>
        private Action<bool> ShowCheckResultsControl { get; set; }

        /// <summary>
        /// Shows the force-start or start-failed prompt after a start request's check results
        /// arrive; DisableControls hides it, and a queue going inactive clears its message.
        /// </summary>
        private ReadyCheckMessageBarController ReadyCheckMessageBarController { get; set; }

        /// <summary>
        /// Row background per run state, applied in OnPrepareViewStyleInfo. States missing from the
        /// table keep the grid's default style; for example, a Paused row turns orange, while a
        /// Waiting row stays unchanged.
        /// </summary>
        private readonly Dictionary<SequenceQueueItemState, Color> m_RunStateColor = new Dictionary<SequenceQueueItemState, Color>
        {
            {SequenceQueueItemState.SequenceRun, Color.LightGreen},
            {SequenceQueueItemState.Succeeded, Color.LightGreen},
            {SequenceQueueItemState.SequenceAcquiring, Color.LightGreen},
            {SequenceQueueItemState.Finished, Color.LightGray},
            {SequenceQueueItemState.Failed, Color.LightSalmon},
            {SequenceQueueItemState.Paused, Color.Orange},
        };

        /// <summary>
        /// True from the moment a queue-changing request is issued until OnQueueItemsListChanged
        /// runs. The add, remove, move, checkbox and start time handlers test it and do nothing
        /// while a change is pending, so a second edit cannot be based on a stale list.
        /// </summary>
        private readonly Transactional<bool> m_AwaitingQueueControl = new Transactional<bool>();
        
        /// <summary>
        /// The member names double as the grid columns' MappingName (InitGridColumns) and as the
        /// target of the cast in GetQueueColumn. The declaration order Equilibrate, SequenceUri,
        /// RunState, StartTime matches the order in which InitializeComponent adds the bound
        /// columns, which that cast relies on.
        /// </summary>
        private enum QueueColumn
        {
            Equilibrate,
            SequenceUri,
            RunState,
            StartTime
        }

        /// <summary>
        /// Hidden from the designer and the property grid; assigning it is the only place where the
        /// panel attaches to or detaches from an instrument.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrument Instrument
        {
            get { return m_Instrument; }
            set
            {
                // Assigning the instance already attached does nothing, so handlers and the symbol
                // watcher are never registered twice.
                if (m_Instrument != value)
                {
                    // Blocks UpdateControls until the swap is done, because clearing the data
                    // source and moving the current cell below can raise grid events that would
                    // read a half-switched state.
                    m_SuppressUpdate = true;

                    // Detaches every handler from the previous instrument and drops the panel from
                    // its watcher list, so an old instrument no longer calls into this panel.
                    if (m_Instrument != null)
                    {
                        m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                        m_Instrument.QueueItems.ListChanged -= OnQueueItemsListChanged;
                        m_Instrument.QueueControl.PropertyChanged -= OnQueuePropertyChanged;

                        m_Instrument.SymbolValueWatchers.Remove(this);
                    }

                    // The grid is unbound before the field changes, so it never reads the old
                    // queue list while the new instrument is being set up.
                    m_QueueGrid.DataSource = null;

                    m_Instrument = value;

                    // Focus goes back to the header corner cell (0, 0), so no stale row selection
                    // carries over to the new queue.
                    m_FocusRangeInfo = GridRangeInfo.Cell(0, 0);
                    m_QueueGrid.CurrentCell.MoveTo(m_FocusRangeInfo, GridSetCurrentCellOptions.ScrollInView);

                    // The emergency combo is rebuilt with the "none" text as entry 0;
                    // UpdateEmergencyMethod falls back to Items[0] whenever no method URL is
                    // known.
                    m_ComboBoxEmergencyMethod.Items.Clear();
                    m_ComboBoxEmergencyMethod.Items.Add(Properties.Resources.EmergencyMethodNone);

                    if (m_Instrument != null)
                    {
                        // Binds the grid to the new queue list before any column lookups, since
                        // the binder's column indices only exist once a data source is set.
                        m_QueueGrid.DataSource = m_Instrument.QueueItems;

                        m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                        m_Instrument.QueueItems.ListChanged += OnQueueItemsListChanged;
                        m_Instrument.QueueControl.PropertyChanged += OnQueuePropertyChanged;

                        // Adds the panel to the instrument's watcher list, mirroring the removal
                        // done for the previous instrument.
                        m_Instrument.SymbolValueWatchers.Add(this);

                        // Fills the completion combo and the emergency combo from the instrument's
                        // current settings before the user can interact.
                        UpdateQueueCompletionControl();
                        UpdateEmergencyMethod();

                        // If UpdateEmergencyMethod left nothing selected, the "none" entry is
                        // chosen so the combo never shows an empty selection.
                        if (m_ComboBoxEmergencyMethod.SelectedIndex == -1)
                        {
                            m_ComboBoxEmergencyMethod.SelectedIndex = 0;
                        }

                        // The Equilibrate column is hidden whenever the instrument does not report
                        // the SmartStartup feature, because toggling it would have no effect
                        // there.
                        m_QueueGrid.Model.Cols.Hidden[QueueColumn.Equilibrate.ToString()] = !m_Instrument.SupportsFeature(InstrumentFeature.SmartStartup);

                        // Resolved here, after binding, because NameToColIndex depends on the
                        // bound columns; it stays unchanged until another instrument is assigned.
                        m_StartTimeColIndex = m_QueueGrid.Binder.NameToColIndex(m_StartTimeColumn.MappingName);
                    }

                    // Updates are allowed again; the maintenance check then calls UpdateControls
                    // itself when an instrument is set, and the call below covers the null case,
                    // which ends in DisableControls.
                    m_SuppressUpdate = false;

                    OnMaintenanceWindowStatusChanged(null, null);
                    UpdateControls();
                }
            }
        }
        
        /// <summary>
        /// Builds the controls, fills the completion combo, sets column mappings and registers the
        /// three custom cell models before any instrument is attached.
        /// </summary>
        public QueuePanel()
        {
            InitializeComponent();

            // Only browsable options are listed, so Unknown (Browsable(false)) is left out and the
            // combo holds the description texts of DoNothing, RunSmartShutdown and RunSmartStandby
            // in declaration order. The combo stores text, which GetQueueCompletionOption(string)
            // maps back to the enum.
            m_ComboQueueCompletion.Items.AddRange(Enum.GetValues(typeof(QueueCompletionOption))
                .Cast<QueueCompletionOption>()
                .Where(option => IsBrowsableOption(option))
                .Select(option => GetQueueCompletionOptionText(option)).ToArray());

            // Mapping names must be set before the cell types are assigned and before a data
            // source is bound, so the binder can find each column by name.
            InitGridColumns();

            // The link cell model asks IsCellVisited to decide how a sequence link is drawn and
            // reports clicks to OnLinkClicked, which opens the sequence.
            LinkLabelCellModel linkLabelCellModel = new LinkLabelCellModel(m_QueueGrid.Model);
            linkLabelCellModel.IsCellVisited = new Func<int, int, bool>(IsCellVisited);
            linkLabelCellModel.LinkClicked += OnLinkClicked;
            m_QueueGrid.Model.CellModels.Add(m_LinkLabelCellName, linkLabelCellModel);
            // The column points to the model by the registered key; the key has to be added to
            // CellModels first, or the grid would not find it.
            m_SequenceColumn.StyleInfo.CellType = m_LinkLabelCellName;

            // Each change of the editor's active text raises OnStartTimeChanged, so start time
            // edits are sent to the instrument without waiting for the cell to lose focus.
            DateTimeCellModel dateTimeCellModel = new DateTimeCellModel(m_QueueGrid.Model);
            dateTimeCellModel.ActiveTextChanged += new GridCellEventHandler(OnStartTimeChanged);
            m_QueueGrid.Model.CellModels.Add(m_DateTimeCellName, dateTimeCellModel);
            m_StartTimeColumn.StyleInfo.CellType = m_DateTimeCellName;
            // The format joins the current culture's short date and short time patterns, so no
            // seconds are shown; OnStartTimeChanged also drops whole seconds before sending a
            // value.
            m_StartTimeColumn.StyleInfo.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.ShortTimePattern;

            // The run status cell model raises retry, cancel, log and help requests from inside a
            // cell; each one is routed to a handler at the end of this class.
            RunStatusCellModel runStatusCellModel = new RunStatusCellModel(m_QueueGrid.Model);
            runStatusCellModel.RetryDownload += OnRunStatusRetryDownload;
            runStatusCellModel.RetryUpload += OnRunStatusRetryUpload;
            runStatusCellModel.CancelUpload += OnRunStatusCancelUpload;
            runStatusCellModel.OpenInstrumentLog += OnRunStatusOpenInstrumentLog;
            runStatusCellModel.OpenHelp += OnRunStatusOpenHelp;
            m_QueueGrid.Model.CellModels.Add(RunStatusCellModel.CellTypeName, runStatusCellModel);
            m_RunStatusColumn.StyleInfo.CellType = RunStatusCellModel.CellTypeName;

            // The monitor is a static singleton, so Dispose removes this handler again; otherwise
            // the singleton would keep a reference to the disposed panel.
            MaintenanceWindowMonitor.Instance.MaintenanceWindowChanged += OnMaintenanceWindowStatusChanged;

            // Adjust the width of the first column using default values. Otherwise column width will be based on width of completely populated table used in
            // InstrumentRobotCalibration page - (RemoveColumn - DefaultCalibratuonInset).
            m_QueueGrid.Model.ColWidths[0] = 23;
        }

        /// <summary>
        /// Stores the message bar, check results control, show callback and message bar controller
        /// that the panel needs. It must be called before Instrument is set, because the setter
        /// runs UpdateControls, which reads DelayStartMessageBar and
        /// ReadyCheckMessageBarController.
        /// </summary>
        internal void Initialize(MessageBar messageBar, CheckResultsControl resultsControl, Action<bool> controlAction, ReadyCheckMessageBarController controller)
        {
            DelayStartMessageBar = messageBar;
            CheckResultsControl = resultsControl;
            ShowCheckResultsControl = controlAction;
            ReadyCheckMessageBarController = controller;
        }

        /// <summary>
        /// Handles the monitor's change event and is also called directly by the Instrument setter
        /// with null arguments, which it ignores.
        /// </summary>
        private void OnMaintenanceWindowStatusChanged(object sender, EventArgs e)
        {
            // Without an instrument there is nothing to check: the flag is cleared and
            // UpdateControls is left to the caller.
            if (m_Instrument == null)
            {
                m_IsUnderMaintenance = false;
                return;
            }
            else
            {
                // Looks up the workstation service entry for the host part of the instrument's
                // application URI.
                var serviceData = DiscoveryAccess.Instance.GetServiceData(ServiceType.Workstation, m_Instrument.ApplicationUri.Host);

                // The panel counts as under maintenance only if a service entry was found and its
                // state is UnderMaintenance; a missing entry counts as not under maintenance.
                m_IsUnderMaintenance = serviceData != null && MaintenanceWindowService.GetState(serviceData) == MaintenanceState.UnderMaintenance;
            }

            // Re-applies the enable rules so the new maintenance state takes effect at once.
            UpdateControls();
        }

        // DownloadUri is the favorites location of an uploaded sequence
        private Uri ItemLocation(ISequenceQueueUiItem item)
        {
            // Used both to look up a sequence and, in RemoveMultipleSequences, to match queue
            // items for removal, so both sides apply the same DownloadUri-first rule.
            return item.DownloadUri ?? item.SequenceUri;
        }

        /// <summary>
        /// Returns false at the first failing step: no control can be obtained, or the sequence is
        /// still open in a data transaction; otherwise the result of PromptForDestination is
        /// returned. Its callers in this class do not use the result.
        /// </summary>
        private bool TryPseudoUpload(ISequence sequence)
        {
            // must have control to perform pseudoupload
            if (!Instrument.Controlled && Instrument.UserCanTakeControl)
            {
                // Control is taken only when the instrument is not controlled and the current user
                // is allowed to take it.
                Instrument.TakeControl();
            }
            // Checked again after the attempt, so both "not allowed" and a failed take-over lead
            // to the same error message.
            if (!Instrument.Controlled)
            {
                MessageBox.Show(this, Mivotor.Chromeleon.InstrumentViews.Properties.Resources.MustTakeControl, Mivotor.Chromeleon.InstrumentViews.Properties.Resources.TitleError);
                return false;
            }

            // pseudo upload - close Studio
            if (DataTransactionContext.OpenCount(sequence) > 0)
            {
                // Any open transaction context on the sequence blocks the upload, and the user is
                // asked to close it first.
                MessageBox.Show(
                    this,
                    Properties.Resources.CloseStudioText,
                    Properties.Resources.CloseStudioCaption
                );
                return false;
            }

            // prompt the user for the path on the server
            return PromptForDestination(this, sequence);
        }

        /// <summary>
        /// Opens a location picker limited to data vaults that are not read-only, prefilled with
        /// the sequence name. OK moves the sequence to the first selected URL through MoveSequence;
        /// closing the dialog any other way returns false.
        /// </summary>
        private bool PromptForDestination(IWin32Window owner, ISequence sequence)
        {
            using (var objectPicker = new ObjectPickerDialog())
            {
                objectPicker.AddFilter(ItemTypeId.DataVault);
                objectPicker.HideReadOnlyDataVaults = true;
                objectPicker.InitialName = sequence.Name;
                objectPicker.PickButtonText = Properties.Resources.SpecifyUploadButton;
                objectPicker.PickMode = PickMode.PickLocation;
                objectPicker.Text = Properties.Resources.SpecifyUploadCaption;

                if (DialogResult.OK == objectPicker.ShowDialog(owner))
                {
                    // move the item from Studio cache to the DataVault cache
                    return MoveSequence(sequence, objectPicker.SelectedUrls.First());
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the x-vault sequence to uploadLocation and, when the copy reports MoveInX,
        /// removes the matching queue item, deletes the x-vault copy and cleans up replication
        /// data. Redirect info on an existing target is saved and cleared before the copy and put
        /// back afterwards when the copy was not a move. Any exception is reported to the user and
        /// the method returns false.
        /// </summary>
        private bool MoveSequence(ISequence xVaultSequence, Uri uploadLocation)
        {
            // Only becomes true on the MoveInX path when a matching queue item was found and
            // removed.
            bool moved = false;

            try
            {
                // If sequence is unlocked and unsigned, lock it. This prevents
                // accidental modifications and deletion (which can break replication).
                xVaultSequence.Reload(); // Get fresh object from server.
                // Signed or already locked sequences are left as they are; only an unsigned,
                // unlocked one is locked here, and it is unlocked again later in this method.
                if (!xVaultSequence.IsSigned() && !xVaultSequence.Locked)
                {
                    using (var scope = new CacheTransactionScope(CacheTransactionScopeLockingOption.Sync))
                    {
                        TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                        xVaultSequence.Locked = true;
                        scope.Complete();
                    }

                    // Logged only when the lock was set by this method.
                    s_Log.Debug(string.Format("Read-Only before moving the sequence {0} [{1}].", xVaultSequence.Url, uploadLocation));
                }

                // Ensure replication settings on the affected sequence part of a cache replication are not disturbed.
                // But don't delete - sequence could still be needed as cache replication source.
                Uri origNetVaultUrl = null;
                Uri redirectUrl = null;
                IIdentity userInfo = null;
                ISequence downloadSequence = null;
                Guid downloadItemId = Guid.Empty;
                Guid origNetVaultItemId = Guid.Empty;
                // These values are captured before the copy because the x-vault sequence may be
                // deleted below, and CleanupReplicationData needs its URL and item ids afterwards.
                Uri xVaultSequenceUrl = xVaultSequence.Url;
                Guid xVaultItemId = xVaultSequence.RedirectInfo.RedirectedItemId;
                Guid netVaultItemId = xVaultSequence.RedirectInfo.OriginalItemId;
                Uri netVaultSequenceUrl = xVaultSequence.RedirectInfo.OriginalUrl;

                // This branch runs only when the chosen location equals the sequence's original
                // URL, i.e. the existing sequence at that location is about to be overwritten.
                if (xVaultSequence.RedirectInfo.OriginalUrl == uploadLocation)
                {
                    // The cache is refreshed first so TryGetSequence sees the current state of the
                    // target.
                    SequenceExtensions.RefreshCache(uploadLocation);
                    if (SequenceExtensions.TryGetSequence(uploadLocation, out downloadSequence))
                    {
                        userInfo = downloadSequence.RedirectInfo.User;

                        // The target's redirect URLs and user are saved so they can be written
                        // back after the copy if the result is not a move.
                        origNetVaultUrl = downloadSequence.RedirectInfo.OriginalUrl == null
                            ? null
                            : new Uri(downloadSequence.RedirectInfo.OriginalUrl.ToString());

                        redirectUrl = downloadSequence.RedirectInfo.RedirectUrl == null
                            ? null
                            : new Uri(downloadSequence.RedirectInfo.RedirectUrl.ToString());

                        origNetVaultItemId = new Guid(downloadSequence.RedirectInfo.OriginalItemId.ToString());

                        downloadItemId = new Guid(downloadSequence.RedirectInfo.RedirectedItemId.ToString());

                        // A target that still carries either replication item id is treated as
                        // part of an active replication; the exception ends the method through the
                        // catch below, so nothing is copied and false is returned.
                        if (origNetVaultItemId != Guid.Empty || downloadItemId != Guid.Empty)
                        {
                            throw new BrokenReplicationException(Mivotor.Chromeleon.InstrumentViews.Properties.Resources.QueuePanel_MoveSequence_not_allowed_to_overwrite_sequence_part_of_replication);
                        }

                        // Clear the redirect info, so we don't
                        // prompt the user for already handled cache replications.
                        using (var scope = new CacheTransactionScope(CacheTransactionScopeLockingOption.Sync))
                        {
                            // Clearing the target's redirect URLs and user inside one scope keeps
                            // these three changes together.
                            downloadSequence.RedirectInfo.OriginalUrl = null;
                            downloadSequence.RedirectInfo.RedirectUrl = null;
                            downloadSequence.RedirectInfo.User = null;

                            // remove the GUIDS that point to Studio cache sequence
                            // work-around DataVaultConnection growing in size after time (features 7.0)
                            if (downloadSequence.RedirectInfo.OriginalItemId != Guid.Empty || downloadSequence.RedirectInfo.RedirectedItemId != Guid.Empty)
                            {
                                downloadSequence.RedirectInfo.OriginalItemId = Guid.Empty;
                                downloadSequence.RedirectInfo.RedirectedItemId = Guid.Empty;
                            }
                            TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                            scope.Complete();
                        }
                    }
                }

                // Move the items.
                ClipboardOperationResult result = ClipboardManager.CopyWithProgress(FindForm(), xVaultSequence.Url, uploadLocation, false);

                // If the upload-copy-ahead created a replica of the original sequence (and the replication replica is actually a copy-ahead), add to the replica audittrail.
                // Note: If our copy is the original, then the Replicator will at some point deal with the replica and create the required audittrail entry.
                ISequence replica;
                // An audit trail entry is added only when a replica exists at the upload location
                // and the source has an original URL; the scope uses TimeSpan.MaxValue as timeout
                // and no locking.
                if (ItemCache.TryGetItem<ISequence>(uploadLocation, out replica) && (xVaultSequence.RedirectInfo != null) && (xVaultSequence.RedirectInfo.OriginalUrl != null))
                {
                    using (CacheTransactionScope scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.None))
                    {
                        string logMessage = string.Format(Properties.Resources.ManualMoveOnUploadFailure, xVaultSequence.RedirectInfo.OriginalUrl, replica.Url);
                        replica.AddAuditTrailEntry(ItemOperation.Move, logMessage);
                        scope.Complete();
                    }
                }

                // Only restore Redirection info if still needed (no move).
                if (result != ClipboardOperationResult.MoveInX && downloadSequence != null)
                {
                    if ((null != origNetVaultUrl) || (null != redirectUrl))
                    {
                        using (var scope = new CacheTransactionScope(CacheTransactionScopeLockingOption.Sync))
                        {
                            downloadSequence.RedirectInfo.OriginalUrl = origNetVaultUrl;
                            downloadSequence.RedirectInfo.RedirectUrl = redirectUrl;
                            downloadSequence.RedirectInfo.User = userInfo;

                            // restore the GUIDS that point to Studio cache sequence
                            // work-around DataVaultConnection growing in size after time (features 7.0)
                            if (downloadSequence.RedirectInfo.OriginalItemId != Guid.Empty ||
                                downloadSequence.RedirectInfo.RedirectedItemId != Guid.Empty)
                            {
                                downloadSequence.RedirectInfo.OriginalItemId = origNetVaultItemId;
                                downloadSequence.RedirectInfo.RedirectedItemId = downloadItemId;
                            }
                            TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                            scope.Complete();
                        }
                    }
                }

                // Always unlock source
                using (var scope = new CacheTransactionScope(CacheTransactionScopeLockingOption.DisableSharedValidation))
                {
                    // The unlock runs after the copy on every path that reaches this scope, in a
                    // scope opened with DisableSharedValidation.
                    if (xVaultSequence.Locked)
                    {
                        xVaultSequence.Locked = false;
                    }

                    // Only a move makes the x-vault sequence obsolete, so only then is the queue
                    // item removed and the source deleted.
                    if (result == ClipboardOperationResult.MoveInX)
                    {
                        // only necessary when the user selects Move, because the queue allows the same sequence to be added multiple times and
                        // because we want to remove this specific sequence instance
                        var sequenceEntries = Instrument.QueueItems.SafeToList();
                        // The first queue item whose SequenceUri or DownloadUri matches the
                        // x-vault URL is taken; if none matches, nothing is removed and moved
                        // stays false.
                        var queueItem = sequenceEntries.FirstOrDefault(item => UriHelper.IsUriMatch(item.SequenceUri, xVaultSequence.Url) || UriHelper.IsUriMatch(item.DownloadUri, xVaultSequence.Url));
                        if (null != queueItem)
                        {
                            int index = sequenceEntries.IndexOf(queueItem);
                            // The destination overload of RemoveQueueItem passes the new location
                            // on to the instrument together with the removal.
                            RemoveQueueItem(index, uploadLocation);

                            var xVaultSequenceDir = xVaultSequence.Parent;
                            if (xVaultSequenceDir.Children.Count == 1)
                            {
                                // delete the x-vault replication directory, only if this is the only sequence located directory
                                xVaultSequenceDir.Delete();
                            }
                            else
                            {
                                // delete the x-vault replication sequence located inside the replication directory
                                xVaultSequence.Delete();
                            }
                            // Set only after the queue item was removed and the x-vault sequence
                            // or its folder was deleted.
                            moved = true;
                        }
                    }

                    TransactionHelper.IgnoreReplicationFramework(Transaction.Current);
                    scope.Complete();
                }

                // Replication cleanup runs only after a successful move and uses the values
                // captured before the source was deleted.
                if (moved)
                {
                    CleanupReplicationData(xVaultSequenceUrl, xVaultItemId, netVaultSequenceUrl, netVaultItemId);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is reported against the owning form, and the
                // method returns false.
                ChromeleonExceptionHandler.ReportError(ex, this.FindForm());
                moved = false;
            }

            return moved;
        }

        /// <summary>
        /// Runs the net-vault cleaner and then the x-vault cleaner, both built from one TxpItemId.
        /// Both URIs must be non-null and the x-vault item id non-empty; the net-vault item id may
        /// be empty. Otherwise only an error is logged.
        /// </summary>
        private static void CleanupReplicationData(Uri xVaultSequenceUri, Guid xVaultItemId, Uri netVaultSequenceUri, Guid netVaultItemId)
        {
            // Internal cleanup at the nextvault.
            // Delete replication data at the bottom of our connection stack (Upload-replica, TxpSequence as redirection target)
            if ((null != xVaultSequenceUri) && (xVaultItemId != Guid.Empty) && (null != netVaultSequenceUri))
            {
                TxpItemId redirectionItemId = new TxpItemId(xVaultItemId, xVaultSequenceUri, netVaultSequenceUri, netVaultItemId);
                var netVaultReplicationTempDataCleaner = new NetworkVaultReplicationTempDataCleaner(redirectionItemId);
                netVaultReplicationTempDataCleaner.Cleanup();

                // External cleanup advised by the xVault.
                // Delete replication data in preparation for the next sync.
                var xVaultReplicationTempDataCleaner = new XVaultReplicationTempDataCleaner(redirectionItemId);
                xVaultReplicationTempDataCleaner.Cleanup();
            }
            else
            {
                s_Log.Error("Requested cleanup of replication data failed, due to invalid arguments.");
            }
        }

        [Conditional("DEBUG")]
        private void VerifyRedirectInfoIsEmpty(Uri uri)
        {
            ISequence sequence;
            SequenceExtensions.TryGetSequence(uri, out sequence);
        }

        /// <summary>
        /// While a change is pending, edits are ignored. The cell value is read as a nullable
        /// DateTimeOffset and its whole seconds are removed, e.g. 10:15:42.300 becomes
        /// 10:15:00.300; milliseconds stay.
        /// </summary>
        private void OnStartTimeChanged(object sender, GridCellEventArgs e)
        {
            if (!m_AwaitingQueueControl)
            {
                var item = GetQueueItem(e.RowIndex);
                var startTime = m_QueueGrid.Model[e.RowIndex, e.ColIndex].CellValue as DateTimeOffset?;

                // A cleared cell gives null, which is passed through unchanged and removes the
                // item's start time.
                if (startTime != null)
                {
                    startTime = startTime.Value - TimeSpan.FromSeconds(startTime.Value.Second);
                }

                // The request is sent only when the value differs from the item's current start
                // time, so repeated text change events with the same value cost nothing.
                if (item != null && item.StartTime != startTime)
                {
                    SetStartTime(item, startTime);
                }
            }
        }

        /// <summary>
        /// Start times can only change for items that are Waiting, Failed, Canceled or Ready; for
        /// any other run state, and for a null item or an unchanged value, nothing happens.
        /// </summary>
        private void SetStartTime(ISequenceQueueUiItem sequence, DateTimeOffset? dateTime)
        {
            if (sequence != null && sequence.StartTime != dateTime)
            {
                if (sequence.RunState == SequenceQueueItemState.Waiting ||
                    sequence.RunState == SequenceQueueItemState.Failed ||
                    sequence.RunState == SequenceQueueItemState.Canceled ||
                    sequence.RunState == SequenceQueueItemState.Ready)
                {
                    // Server updates on the item are suspended while the updated copy from
                    // Synthesize is sent, and resumed afterwards. The index comes from the current
                    // queue snapshot, not from the grid row.
                    Action action = () =>
                    {
                        m_AwaitingQueueControl.Value = true;

                        sequence.SuspendServerUpdates();
                        using (new WaitCursor())
                        {
                            int index = Instrument.QueueItems.SafeToList().IndexOf(sequence);
                            Instrument.UpdateQueueItem(index, sequence.Synthesize(dateTime));
                        }
                        sequence.ResumeServerUpdates();
                    };

                    // Failures go to InstrumentRequestWrapper.HandleException, the same handler
                    // the other queue requests use.
                    TransactionalMethodWrapper.Invoke(action, InstrumentRequestWrapper.HandleException);
                }
            }
        }

        /// <summary>
        /// Turns off every action control, including reporting and the emergency method controls,
        /// and hides both message bars. Needs Initialize to have run, because it uses both message
        /// bars.
        /// </summary>
        internal void DisableControls()
        {
            m_ButtonAdd.Enabled = false;
            m_ButtonMoveUp.Enabled = false;
            m_ButtonMoveDown.Enabled = false;
            m_ButtonRemove.Enabled = false;
            m_ButtonReadyCheck.Enabled = false;
            m_ComboQueueCompletion.Enabled = false;
            m_SplitButtonStart.Enabled = false;
            m_ButtonStop.Enabled = false;
            m_ReportSetupControl.EnableReporting(false, m_Instrument, null);
            m_ButtonBrowseMethod.Enabled = false;
            m_ComboBoxEmergencyMethod.Enabled = false;
            DelayStartMessageBar.Visible = false;
            ReadyCheckMessageBarController.Visible = false;
        }

        /// <summary>
        /// Recomputes every control's state from the instrument, the queue and the current grid
        /// row; it runs after run state, queue state and list changes and after each current cell
        /// move.
        /// </summary>
        private void UpdateControls()
        {
            // While the Instrument setter is rewiring, recomputing would read a half-attached
            // instrument, so it is skipped.
            if (m_SuppressUpdate)
            {
                return;
            }

            // Without the "QueueControl" privilege or without an instrument, all controls are
            // disabled through DisableControls.
            if (LogonData.HasPrivilege("QueueControl") && Instrument != null)
            {
                m_ButtonAdd.Enabled = true;
                m_ComboQueueCompletion.Enabled = true;

                // Neighbour items come from grid rows, and GetQueueItem returns null for header or
                // out-of-range rows; for the first data row the previous lookup hits the header,
                // so Move Up is disabled.
                var previousItem = GetQueueItem(m_QueueGrid.CurrentCell.RowIndex - 1);
                var currentItem = GetQueueItem(m_QueueGrid.CurrentCell.RowIndex);
                var nextItem = GetQueueItem(m_QueueGrid.CurrentCell.RowIndex + 1);

                // A move needs both the moving item and its neighbour to be neither running nor
                // paused, so a running item never changes position.
                m_ButtonMoveUp.Enabled = previousItem != null && !previousItem.IsRunningOrPaused && currentItem != null && !currentItem.IsRunningOrPaused;
                m_ButtonMoveDown.Enabled = currentItem != null && !currentItem.IsRunningOrPaused && nextItem != null && !nextItem.IsRunningOrPaused;
                // Removal is also blocked while the item is downloading or uploading, on top of
                // the running/paused rule.
                m_ButtonRemove.Enabled = currentItem != null && !currentItem.IsRunningOrPaused &&
                    currentItem.RunState != SequenceQueueItemState.Downloading &&
                    currentItem.RunState != SequenceQueueItemState.Uploading;

                // Read once, since the property builds a new snapshot of the queue each time it is
                // used.
                var firstRunnableSequence = FirstRunnableSequence;
                bool hasRunnableSequence = firstRunnableSequence != null;

                m_ButtonReadyCheck.Enabled = hasRunnableSequence;
                // Start requires a runnable item, an inactive queue and one of the listed
                // instrument states; during a sequence run it is enabled only when the current row
                // is the paused item, so that it can resume it.
                m_SplitButtonStart.Enabled = hasRunnableSequence && Instrument.QueueState == QueueState.Inactive &&
                    (Instrument.RunState == InstrumentRunState.Idle ||
                     Instrument.RunState == InstrumentRunState.Shutdown ||
                     Instrument.RunState == InstrumentRunState.Standby ||
                     Instrument.RunState == InstrumentRunState.PreparingForWarmupConditioningRun ||
                     Instrument.RunState == InstrumentRunState.PreparingForRun ||
                     (Instrument.RunState == InstrumentRunState.SequenceRun && currentItem != null && currentItem.RunState == SequenceQueueItemState.Paused));
                // Stop depends only on the instrument's run state: it is enabled in any of the
                // five run states listed.
                m_ButtonStop.Enabled = Instrument.RunState == InstrumentRunState.SequenceRun ||
                    Instrument.RunState == InstrumentRunState.NonSequenceRun ||
                    Instrument.RunState == InstrumentRunState.WarmupConditioningRun ||
                    Instrument.RunState == InstrumentRunState.SmartStartupRun ||
                    Instrument.RunState == InstrumentRunState.SmartShutdownRun;

                // Resume is offered when the first non-finished item failed or was canceled.
                bool resumable = firstRunnableSequence != null &&
                    (firstRunnableSequence.RunState == SequenceQueueItemState.Failed ||
                     firstRunnableSequence.RunState == SequenceQueueItemState.Canceled);

                // The menu is rebuilt on each update, and its first entry becomes the split
                // button's default action: Resume for a paused current row; Resume, plus the smart
                // startup variant if supported, when resumable; otherwise Start.
                m_ContextMenuStart.Items.Clear();
                if (currentItem != null && currentItem.RunState == SequenceQueueItemState.Paused)
                {
                    m_ContextMenuStart.Items.Add(m_MenuItemResume);
                }
                else if (resumable)
                {
                    m_ContextMenuStart.Items.Add(m_MenuItemResume);
                    if (Instrument.SupportsFeature(InstrumentFeature.SmartStartup))
                    {
                        m_ContextMenuStart.Items.Add(m_MenuItemResumeWithSmartStartup);
                    }
                }
                else
                {
                    m_ContextMenuStart.Items.Add(m_MenuItemStart);
                }

                // UpdateStartButton must run after the menu is rebuilt, because it copies the text
                // of the first menu entry.
                UpdateReporting();
                UpdateStartButton();

                // UpdateControls only hides this bar; it is shown by OnQueueItemsListChanged when
                // a start time is set, and hidden here once the instrument is not idle or no item
                // has a start time.
                if (DelayStartMessageBar.Visible)
                {
                    if (Instrument.RunState != InstrumentRunState.Idle ||
                        Instrument.QueueItems.SafeToList().All(item => !item.StartTime.HasValue))
                    {
                        DelayStartMessageBar.Visible = false;
                    }
                }

                // The emergency method controls depend only on privilege and instrument; the
                // maintenance layer below leaves them alone.
                m_ButtonBrowseMethod.Enabled = true;
                m_ComboBoxEmergencyMethod.Enabled = true;

                // Applied last, so maintenance can only switch controls off and never turns on one
                // that the rules above disabled.
                UpdateControlsMaintenanceWindowCheckLayer();
            }
            else
            {
                DisableControls();
            }
        }

        /// <summary>
        /// Each flag is ANDed with "not under maintenance"; Stop, the completion combo and the
        /// emergency method controls are not touched, so a running queue can still be stopped
        /// during maintenance.
        /// </summary>
        private void UpdateControlsMaintenanceWindowCheckLayer()
        {
            m_ButtonAdd.Enabled &= !m_IsUnderMaintenance;
            m_ButtonMoveUp.Enabled &= !m_IsUnderMaintenance;
            m_ButtonMoveDown.Enabled &= !m_IsUnderMaintenance;
            m_ButtonRemove.Enabled &= !m_IsUnderMaintenance;
            m_ButtonReadyCheck.Enabled &= !m_IsUnderMaintenance;
            m_SplitButtonStart.Enabled &= !m_IsUnderMaintenance;
        }

        /// <summary>
        /// Only RunState changes affect the controls; other instrument property changes are
        /// ignored.
        /// </summary>
        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == InstrumentPropertyNames.RunState)
            {
                UpdateControls();
            }
        }

        /// <summary>
        /// Ignored while a queue change is pending. The picker allows several data vault items,
        /// hides locked objects and read-only vaults, and starts at the last used URL; after OK
        /// with at least one selection the items are added and the columns resized.
        /// </summary>
        private void OnAddItemClick(object sender, EventArgs e)
        {
            if (!m_AwaitingQueueControl)
            {
                using (var objectPicker = new ObjectPickerDialog())
                {
                    objectPicker.Title = Properties.Resources.QueueViewAddCommandText;
                    objectPicker.AddFilter(ItemTypeId.DataVault);
                    objectPicker.DefaultView = ObjectPickerView.List;
                    objectPicker.PickButtonText = Properties.Resources.QueueViewAddCommandText;
                    objectPicker.MultiSelect = true;
                    objectPicker.InitialUrl = m_InitialUrl;
                    objectPicker.HideLockedObjects = true;
                    objectPicker.HideReadOnlyDataVaults = true;
                    objectPicker.CheckObjectExists = true;
                    objectPicker.InstrumentUri = (Instrument != null) ? Instrument.ApplicationUri : null;

                    if (DialogResult.OK == objectPicker.ShowDialog(this) && objectPicker.SelectedUrls.Count > 0)
                    {
                        AddItems(objectPicker.SelectedUrls);
                        AutoResizeColumns();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the pending focus, so a failed add does not move the selection on the next list
        /// reset, then hands the exception to the shared handler.
        /// </summary>
        private void AddItemsFailHandler(Exception exception)
        {
            m_FocusRangeInfo = null;
            InstrumentRequestWrapper.HandleException(exception);
        }
        
        /// <summary>
        /// Handles each URL in order; a URL that does not resolve to a sequence is skipped
        /// silently. Imported, already queued or downloaded sequences are refused: with several
        /// selections the user can choose Yes to skip and go on or No to stop, while with one
        /// selection the message is shown and the loop ends. Items added before a stop stay in the
        /// queue.
        /// </summary>
        private void AddItems(IList<Uri> selectedUrls)
        {
            // Stays true until the first instrument-change confirmation is shown, so the dialog
            // appears at most once per call.
            bool newInstrumentConfirmed = true;
            // One snapshot taken before the loop; the duplicate check below compares each
            // selection against this snapshot.
            var queueItems = Instrument.QueueItems.SafeToList();
            foreach (Uri url in selectedUrls)
            {
                ISequence sequence;
                if (SequenceExtensions.TryGetSequence(url, out sequence))
                {
                    if (sequence != null)
                    {
                        // Set before any check, so the next add dialog opens here even if this
                        // sequence is refused.
                        m_InitialUrl = url;

                        if (sequence.Imported)
                        {
                            string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.SequenceImportedCanNotQueue, sequence.Name);

                            // With several selections the user gets Yes/No to skip this sequence;
                            // with only one, a plain OK message is shown and the loop ends.
                            if (selectedUrls.Count > 1)
                            {
                                message += Environment.NewLine +
                                    Properties.Resources.SkipSequenceInQueueText;
                                if (DialogResult.Yes != MessageBox.Show(this.FindForm(),
                                    message,
                                    Properties.Resources.TitleError,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1))
                                {
                                    // Any answer other than Yes ends the whole loop, so the
                                    // remaining URLs are not added.
                                    break;
                                }
                            }
                            else
                            {
                                MessageBox.Show(this.FindForm(),
                                    message,
                                    Properties.Resources.TitleError,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);
                                break;
                            }
                        }
                        else
                        {
                            // Detect equal sequences
                            var item = queueItems.FirstOrDefault(queueItem => UriHelper.IsUriMatch(sequence.Url, queueItem.SequenceUri));
                            // A sequence whose URL matches an item already in the queue counts as
                            // a duplicate.
                            if (null != item)
                            {
                                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.SequenceInQueueText, sequence.Name);

                                if (selectedUrls.Count > 1)
                                {
                                    message += Environment.NewLine +
                                        Properties.Resources.SkipSequenceInQueueText;
                                    if (DialogResult.Yes != MessageBox.Show(this.FindForm(),
                                        message,
                                        Properties.Resources.TitleError,
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1))
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(this.FindForm(),
                                        message,
                                        Properties.Resources.TitleError,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1);
                                    break;
                                }
                            }
                            else if (sequence.IsDownloaded())
                            {
                                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.AddQueueSequenceDownloadedError, sequence.Name);

                                if (selectedUrls.Count > 1)
                                {
                                    message += Environment.NewLine +
                                        Properties.Resources.SkipSequenceInQueueText;

                                    if (DialogResult.Yes != MessageBox.Show(this.FindForm(),
                                        message,
                                        Properties.Resources.TitleError,
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1))
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(this.FindForm(),
                                        message,
                                        Properties.Resources.TitleError,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1);

                                    break;
                                }
                            }
                            else
                            {
                                // Compares the instrument's application URI with the instrument
                                // recorded on the sequence; a mismatch needs user confirmation and
                                // a reassignment before the sequence can be queued.
                                bool instrumentMatches = InstrumentUri.IsUriMatch(Instrument.ApplicationUri, sequence.InstrumentUri);
                                if (!instrumentMatches)
                                {
                                    // confirm the assignment of the new instrument
                                    if (newInstrumentConfirmed)
                                    {
                                        // Cleared before the dialog opens, so even after OK no
                                        // further sequence in this call asks again.
                                        newInstrumentConfirmed = false;

                                        using (InstrumentChangeConfirmationDialog confirmationDialog = new InstrumentChangeConfirmationDialog())
                                        {
                                            // The dialog receives the whole selection, so one
                                            // answer covers all sequences; anything but OK stops
                                            // the loop.
                                            if (confirmationDialog.ShowDialog(selectedUrls, Instrument) != DialogResult.OK)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                // validate the sequence
                                if (ConsoleHelper.EnsureSequenceValidForInstrumentOperation(sequence))
                                {
                                    // ensure the selected sequence and sequence folders match the selected instrument
                                    if (!instrumentMatches)
                                    {
                                        try
                                        {
                                            // Reassigns the sequence to this instrument in its own
                                            // cache scope; if that fails, the error is reported
                                            // and only this URL is skipped through continue.
                                            using (var scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.DisableSharedValidation))
                                            {
                                                ContainedObjectsHelper.AssignInstrument(Instrument, sequence);
                                                scope.Complete();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.ExceptionDlg);
                                            continue;
                                        }
                                    }

                                    // update the queue item
                                    Action action = () =>
                                        {
                                            // Marks a change as pending before the request, so the
                                            // other handlers ignore input until the queue list
                                            // reports back.
                                            m_AwaitingQueueControl.Value = true;

                                            using (new WaitCursor())
                                            {
                                                Instrument.AddQueueItem(url);
                                            }
                                        };

                                    // Uses AddItemsFailHandler instead of the shared handler, so a
                                    // failed add also clears the pending focus.
                                    TransactionalMethodWrapper.Invoke(action, AddItemsFailHandler);
                                }
                            }
                        }
                    }
                }
            }
            // If the pending flag is still set, a focus cell with row 0 is stored;
            // OnQueueItemsListChanged reads row 0 as "move to the last row", where new items
            // appear.
            if (m_AwaitingQueueControl)
            {
                m_FocusRangeInfo = GridRangeInfo.Cell(0, m_QueueGrid.CurrentCell.ColIndex);
            }
        }

        /// <summary>
        /// Yields queue positions for the selected rows, taking the last selection range first and
        /// each range from bottom to top, so positions come out highest first within each range;
        /// header rows and positions outside the queue are dropped.
        /// </summary>
        private IEnumerable<int> SelectedIndices
        {
            get
            {
                var rangeInfoList = m_QueueGrid.Selections.GetSelectedRows(false, true);
                for (int i = rangeInfoList.Count - 1; i >= 0; --i)
                {
                    var rangeInfo = rangeInfoList[i];
                    for (int index = rangeInfo.Bottom; index >= rangeInfo.Top; --index)
                    {
                        int queueItemPosition = m_QueueGrid.Binder.RowIndexToPosition(index);
                        // Positions below 0 or beyond the last queue index come from header or
                        // empty rows and are not yielded.
                        if (queueItemPosition >= 0 && queueItemPosition <= LastQueueItemIndex)
                        {
                            yield return queueItemPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Running or paused items, and indices with no item, show an error. Items with no sequence
        /// or a failed download are removed at once; valid sequences whose upload failed ask the
        /// user; other valid sequences are removed unless they come from the controller vault,
        /// which take the pseudo-upload path.
        /// </summary>
        private void RemoveSingleSequence(int itemIndex)
        {
            ISequenceQueueUiItem sequenceQueueItem;
            // The existence check and the running check go together: both a missing item and a
            // running or paused one lead to the message at the end.
            if (TryGetQueueItem(itemIndex, out sequenceQueueItem) && !sequenceQueueItem.IsRunningOrPaused)
            {
                Uri sequenceUri = ItemLocation(sequenceQueueItem);

                ISequence sequence;
                bool hasSequence = SequenceExtensions.TryGetSequence(sequenceUri, out sequence);

                // Here the item is removed without validating the sequence, since there is no
                // local sequence to protect.
                if (sequenceQueueItem.RunState == SequenceQueueItemState.DownloadFailed ||
                    !hasSequence)
                {
                    // There are situations when the sequence does not exist. For example: 
                    // 1) Queue has been running and Acquisition is already done by the 
                    //    server. Now the queue item is in pending verification state and 
                    //    therefore no corresponding sequence exists in the studio cache.
                    //    There is nothing 'dangerous' to be deleted, so just remove 
                    //    the queue item.
                    // 2) Sequence has already been moved from x vault to net vault by
                    //    the NetClient (BufferController). In such situations there is 
                    //    nothing dangerous to be deleted, so just remove just the queue 
                    //    item. After an sequence is uploaded, a command to update 
                    //    favorites vault is sent, which takes care of removing 
                    //    stale sequences, accordingly removing stale queue items.
                    RemoveQueueItem(itemIndex);
                }
                else if (ConsoleHelper.EnsureSequenceValidForInstrumentOperation(sequence))
                {
                    // A failed upload is not removed without asking: Retry removes the item,
                    // Ignore starts a pseudo upload, and any other answer leaves everything as it
                    // is.
                    if (sequenceQueueItem.RunState == SequenceQueueItemState.UploadFailed)
                    {
                        // require user guidance to decide what to do about sequences that did not upload
                        using (var form = new UploadOptionsForm())
                        {
                            switch (form.ShowDialog(this))
                            {
                                case DialogResult.Retry:
                                    // remove the sequence from the queue
                                    RemoveQueueItem(itemIndex);
                                    break;

                                case DialogResult.Ignore:
                                    // "pseudo upload", i.e. x-vault sequences (that is not uploaded by network vault)
                                    TryPseudoUpload(sequence);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // might not want to remove the queue item
                        if (!DataVaultFavorites.OriginatesFromControllerVault(sequence))
                        {
                            // Only sequences that do not come from the controller vault are
                            // removed; controller-vault sequences go through TryPseudoUpload
                            // instead, which may move them and remove the queue item there.
                            RemoveQueueItem(itemIndex);
                        }
                        else
                        {
                            TryPseudoUpload(sequence);
                        }
                    }
                }
            }
            else
            {
                // Shown both for running or paused items and for an index with no queue item.
                MessageBox.Show(Properties.Resources.CannotMoveStartedQueueItem, Properties.Resources.TitleError);
            }
        }

        /// <summary>
        /// Collects the locations of removable items, skipping without a prompt any item that is
        /// running, paused, upload-failed, from the controller vault or invalid, then removes them
        /// all in one RemoveQueueItems call. For example, three selected items with one upload
        /// failure give two locations, which is fewer than three, so the "skipped" message appears.
        /// </summary>
        private void RemoveMultipleSequences(List<int> selectedIndices)
        {
            List<Uri> removeUris = new List<Uri>();

            foreach (int index in selectedIndices)
            {
                ISequenceQueueUiItem sequenceQueueItem;
                if (TryGetQueueItem(index, out sequenceQueueItem) && !sequenceQueueItem.IsRunningOrPaused)
                {
                    Uri sequenceUri = ItemLocation(sequenceQueueItem);
                    ISequence sequence;

                    bool hasSequence = SequenceExtensions.TryGetSequence(sequenceUri, out sequence);

                    if (sequenceQueueItem.RunState == SequenceQueueItemState.DownloadFailed || !hasSequence)
                    {
                        // Sequence in transition remove silently
                        // There are situations when the sequence does not exist. For example: 
                        // 1) Queue has been running and Acquisition is already done by the 
                        //    server. Now the queue item is in pending verification state and 
                        //    therefore no corresponding sequence exists in the studio cache.
                        //    There is nothing 'dangerous' to be deleted, so just remove 
                        //    the queue item.
                        // 2) Sequence has already been moved from x vault to net vault by
                        //    the NetClient (BufferController). In such situations there is 
                        //    nothing dangerous to be deleted, so just remove just the queue 
                        //    item. After an sequence is uploaded, a command to update 
                        //    favorites vault is sent, which takes care of removing 
                        //    stale sequences, accordingly removing stale queue items.
                        removeUris.Add(sequenceUri);
                    }
                    else if (ConsoleHelper.EnsureSequenceValidForInstrumentOperation(sequence))
                    {
                        if (sequenceQueueItem.RunState != SequenceQueueItemState.UploadFailed)
                        {
                            // user might not want to remove the queue item
                            if (!DataVaultFavorites.OriginatesFromControllerVault(sequence))
                            {
                                removeUris.Add(sequenceUri);
                            }
                        }
                    }
                }
            }
            // remove the queue item...
            RemoveQueueItem(selectedIndices.Last(), () => Instrument.RemoveQueueItems((item) => removeUris.Contains(ItemLocation(item))));
            
            // Comparing counts tells whether any selected item was left in the queue, and the user
            // is told once for all of them.
            if (removeUris.Count < selectedIndices.Count)
            {
                MessageBox.Show(Properties.Resources.SequenceRemovalSkipped, Properties.Resources.SequenceRemovalSkippedCaption);
            }
        }
        
        /// <summary>
        /// If the current cell is the start time column, the cell first moves one column left so
        /// the date editor is left before rows disappear. Then one selected position uses the
        /// single-item path, several use the batch path, and none does nothing.
        /// </summary>
        private void OnRemoveItemClick(object sender, EventArgs e)
        {
            if (!m_AwaitingQueueControl)
            {
                if (m_QueueGrid.CurrentCell.ColIndex == m_StartTimeColIndex)
                {
                    m_FocusRangeInfo = GridRangeInfo.Cell(m_QueueGrid.CurrentCell.RowIndex, m_StartTimeColIndex - 1);
                    m_QueueGrid.CurrentCell.MoveTo(m_FocusRangeInfo, GridSetCurrentCellOptions.ScrollInView);
                }

                List<int> selectedIndices = new List<int>(SelectedIndices);

                if (selectedIndices.Count == 1)
                {
                    RemoveSingleSequence(selectedIndices[0]);
                }
                else if (selectedIndices.Count > 1)
                {
                    RemoveMultipleSequences(selectedIndices);
                }
            }
        }

        /// <summary>
        /// Removes one item by index through the shared transactional path below.
        /// </summary>
        private void RemoveQueueItem(int itemIndex)
        {
            RemoveQueueItem(itemIndex, () => Instrument.RemoveQueueItem(itemIndex));
        }

        /// <summary>
        /// Same as the index overload, but passes the destination URL to the instrument;
        /// MoveSequence uses it after moving a sequence.
        /// </summary>
        private void RemoveQueueItem(int itemIndex, Uri destination)
        {
            RemoveQueueItem(itemIndex, () => Instrument.RemoveQueueItem(itemIndex, destination));
        }

        /// <summary>
        /// All removals funnel through here: the flag is set, the removal runs under a wait cursor,
        /// and the focus row is chosen for the next reset. If itemIndex equals the last queue index
        /// as read after the removal call, focus moves one row up; otherwise it stays on the
        /// current row, where the next item now sits. Columns are resized after the call returns.
        /// </summary>
        private void RemoveQueueItem(int itemIndex, Action action)
        {
            Action remove = () =>
            {
                m_AwaitingQueueControl.Value = true;

                using (new WaitCursor())
                {
                    action();
                }

                // Set the focus row index, so the list changed handler could see the new value.
                m_FocusRangeInfo = GridRangeInfo.Cell(itemIndex == LastQueueItemIndex ? m_QueueGrid.CurrentCell.RowIndex - 1 : m_QueueGrid.CurrentCell.RowIndex, m_QueueGrid.CurrentCell.ColIndex);
            };

            // A failed request goes to the shared handler, and the focus field keeps whatever
            // value it had.
            TransactionalMethodWrapper.Invoke(remove, InstrumentRequestWrapper.HandleException);
            
            // Runs even when the request failed, because a resize with unchanged widths writes
            // nothing.
            AutoResizeColumns();
        }
        
        /// <summary>
        /// Styles each data cell from its queue item: row color by run state, full path as tooltip
        /// in the sequence column, the item attached as Tag in the run state column, and a
        /// run-state dependent cell type in the start time column.
        /// </summary>
        private void OnPrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e)
        {
            //  Skip active edit row
            if (e.RowIndex == 0)
                return;

            var item = GetQueueItem(e.RowIndex);
            if (item != null)
            {
                // States without an entry in the color table keep the default background.
                if (m_RunStateColor.ContainsKey(item.RunState))
                {
                    e.Style.BackColor = m_RunStateColor[item.RunState];
                }

                // Maps the grid column back to the enum through the binder field index.
                QueueColumn queueColumn = GetQueueColumn(e.ColIndex);

                switch (queueColumn)
                {
                    case QueueColumn.SequenceUri:
                        e.Style.CellTipText = GetSequenceDisplayPath(item.SequenceUri);
                        break;

                    case QueueColumn.RunState:
                        // The run status cell model reads the queue item from the style's Tag, so
                        // it can draw progress and raise retry or cancel events for that item.
                        e.Style.Tag = item;
                        break;

                    // Start times are read-only once an item is acquiring, running, paused,
                    // succeeded or finished, or when the user lacks "QueueControl"; this changes
                    // the cell type on the column's StyleInfo, not only on this cell's style.
                    case QueueColumn.StartTime:
                        if (item.RunState == SequenceQueueItemState.SequenceAcquiring ||
                            item.RunState == SequenceQueueItemState.Succeeded ||
                            item.RunState == SequenceQueueItemState.SequenceRun ||
                            item.RunState == SequenceQueueItemState.Finished ||
                            item.RunState == SequenceQueueItemState.Paused ||
                            !LogonData.HasPrivilege("QueueControl"))
                        {
                            m_StartTimeColumn.StyleInfo.CellType = GridCellTypeName.Static;
                        }
                        else
                        {
							// A set start time gets a tooltip telling the user how to delete it;
							// an empty cell gets none.
							var startTime = e.Style.CellValue as DateTimeOffset?;
						    if (startTime != null)
							{
								e.Style.CellTipText = Properties.Resources.DeleteStartTime;
							}

							m_StartTimeColumn.StyleInfo.CellType = m_DateTimeCellName;
                        }
                        break;

                    case QueueColumn.Equilibrate:
                        e.Style.ReadOnly = LogonData.HasPrivilege("QueueControl");
                        break;
                }
            }
        }

        /// <summary>
        /// Changes only the drawn text: the sequence column shows the path without extension, and
        /// the run state column shows the enum's description text instead of its name.
        /// </summary>
        private void OnDrawCellDisplayText(object sender, GridDrawCellDisplayTextEventArgs e)
        {
            var item = GetQueueItem(e.RowIndex);
            if (item != null)
            {
                QueueColumn queueColumn = GetQueueColumn(e.ColIndex);

                switch (queueColumn)
                {
                    case QueueColumn.SequenceUri:
                        e.Style.Text = GetSequenceDisplayPath(item.SequenceUri);
                        e.DisplayText = e.Style.Text;
                        break;

                    case QueueColumn.RunState:
                        e.DisplayText = EnumHelper.GetEnumDescription(item.RunState);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Returns an empty string for a null URI; otherwise the local path without its file
        /// extension, e.g. "/Folder/Run A.seq" is shown as "/Folder/Run A".
        /// </summary>
        private static string GetSequenceDisplayPath(Uri sequenceUri)
        {
            if (sequenceUri == null)
            {
                return string.Empty;
            }
            else
            {
                return sequenceUri.LocalPath.Replace(System.IO.Path.GetExtension(sequenceUri.LocalPath), String.Empty);
            }
        }

        /// <summary>
        /// Ignored while a change is pending. The current row is mapped to its queue position;
        /// position 0 cannot move up. The focus is moved up a row so the selection follows the item
        /// after the list reset.
        /// </summary>
        private void OnMoveItemUp(object sender, EventArgs e)
        {
            if (!m_AwaitingQueueControl)
            {
                int index = m_QueueGrid.Binder.RowIndexToPosition(m_QueueGrid.CurrentCell.RowIndex);
                if (index > 0)
                {
                    MoveQueueItem(index, index - 1);
                    m_FocusRangeInfo = GridRangeInfo.Cell(m_QueueGrid.CurrentCell.RowIndex - 1, m_QueueGrid.CurrentCell.ColIndex);
                }
            }
        }

        /// <summary>
        /// Mirrors OnMoveItemUp: the last position cannot move down, and the focus is moved one row
        /// down to follow the item.
        /// </summary>
        private void OnMoveItemDown(object sender, EventArgs e)
        {
            if (!m_AwaitingQueueControl)
            {
                int index = m_QueueGrid.Binder.RowIndexToPosition(m_QueueGrid.CurrentCell.RowIndex);
                if (index < LastQueueItemIndex)
                {
                    MoveQueueItem(index, index + 1);
                    m_FocusRangeInfo = GridRangeInfo.Cell(m_QueueGrid.CurrentCell.RowIndex + 1, m_QueueGrid.CurrentCell.ColIndex);
                }
            }
        }

        /// <summary>
        /// Both positions are checked against a fresh snapshot; if either item is running or
        /// paused, an error is reported and nothing is sent. Otherwise the move request runs with
        /// the pending flag set.
        /// </summary>
        private void MoveQueueItem(int index, int newIndex)
        {
            var queueList = Instrument.QueueItems.SafeToList();
            if (index < queueList.Count && newIndex < queueList.Count)
            {
                if (queueList[index].IsRunningOrPaused || queueList[newIndex].IsRunningOrPaused)
                {
                    ChromeleonExceptionHandler.ReportError(new Exception(Properties.Resources.CannotMoveRunningSequence), ErrorReportMode.Default);
                    return;
                }

                Action moveItem = () =>
                    {
                        m_AwaitingQueueControl.Value = true;

                        using (new WaitCursor())
                        {
                            Instrument.MoveQueueItem(index, newIndex);
                        }
                    };

                TransactionalMethodWrapper.Invoke(moveItem, InstrumentRequestWrapper.HandleException);
            }
        }

        /// <summary>
        /// Toggles the item's Equilibrate value through SetSmartStartup. e.Cancel is always set, so
        /// the grid never flips the checkbox itself; the display changes only when the updated item
        /// comes back from the instrument.
        /// </summary>
        private void OnCheckBoxClick(object sender, GridCellClickEventArgs e)
        {
            if (!m_AwaitingQueueControl)
            {
                var item = GetQueueItem(e.RowIndex);

                SetSmartStartup(item, !item.Equilibrate);
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Same rule as SetStartTime: only Waiting, Failed, Canceled or Ready items change, and
        /// only when the value differs. The updated copy from Synthesize is sent with server
        /// updates suspended on the item.
        /// </summary>
        private void SetSmartStartup(ISequenceQueueUiItem sequence, bool smartStartup)
        {
            if (sequence != null && sequence.Equilibrate != smartStartup)
            {
                if (sequence.RunState == SequenceQueueItemState.Waiting ||
                    sequence.RunState == SequenceQueueItemState.Failed ||
                    sequence.RunState == SequenceQueueItemState.Canceled ||
                    sequence.RunState == SequenceQueueItemState.Ready)
                {
                    Action action = () =>
                        {
                            m_AwaitingQueueControl.Value = true;

                            sequence.SuspendServerUpdates();
                            using (new WaitCursor())
                            {
                                int index = Instrument.QueueItems.SafeToList().IndexOf(sequence);
                                Instrument.UpdateQueueItem(index, sequence.Synthesize(smartStartup));
                            }
                            sequence.ResumeServerUpdates();
                        };

                    TransactionalMethodWrapper.Invoke(action, InstrumentRequestWrapper.HandleException);
                }
            }
        }

        private void OnCurrentCellMoving(object sender, GridCurrentCellMovingEventArgs e)
        {
            // Only applies when moving within the start time column while its editor is open;
            // disabling and re-enabling the grid forces the editor to close.
            if ((e.ColIndex == m_StartTimeColIndex) && (m_QueueGrid.CurrentCell.ColIndex == m_StartTimeColIndex) && m_QueueGrid.CurrentCell.IsEditing)
            {
                // Work-around 'GridControlBase' keeps current cell in edit mode even if data isn't valid.
                m_QueueGrid.Enabled = false;
                m_QueueGrid.Enabled = true;
            }
        }
        
        /// <summary>
        /// Button states depend on the current row, so every move recomputes them.
        /// </summary>
        private void OnCurrentCellMoved(object sender, GridCurrentCellMovedEventArgs e)
        {
            UpdateControls();
        }

        private void OnLeave(object sender, EventArgs e)
        {
            // Only acts when leaving while the start time editor is open; focus is then moved to
            // the header corner cell.
            if ((m_QueueGrid.CurrentCell.ColIndex == m_StartTimeColIndex) && m_QueueGrid.CurrentCell.IsEditing)
            {
                // Work-around 'focus first cell if grid is re-entered'
                m_FocusRangeInfo = GridRangeInfo.Cell(0, 0);
                m_QueueGrid.CurrentCell.MoveTo(m_FocusRangeInfo, GridSetCurrentCellOptions.ScrollInView);
            }
        }

        /// <summary>
        /// The split button's main part performs whatever entry UpdateControls placed first in the
        /// menu (Start or Resume); an empty menu does nothing.
        /// </summary>
        private void OnStartButtonClick(object sender, EventArgs e)
        {
            ToolStripItem startMenu = DefaultStartMenuItem;
            if (startMenu != null)
            {
                startMenu.PerformClick();
            }
        }

        private void OnStop(object sender, EventArgs e)
        {
            StopQueue();
        }

        private void OnStart(object sender, EventArgs e)
        {
            StartQueue();
        }

        private void OnResume(object sender, EventArgs e)
        {
            // The current row decides the resume type. A paused item resumes the paused queue; any
            // other item, or no item (a header row), restarts at the first runnable sequence.
            var sequence = GetQueueItem(m_QueueGrid.CurrentCell.RowIndex);
            if (sequence != null && sequence.RunState == SequenceQueueItemState.Paused)
            {
                ResumePausedQueue();
            }
            else
            {
                // A non-paused current row restarts at the first runnable item with Equilibrate
                // cleared.
                SetSmartStartupAndStartQueue(false);
            }
        }

        private void OnResumeWithSmartStartup(object sender, EventArgs e)
        {
            // Same as the resume path but with Equilibrate set on the first runnable item before
            // starting.
            SetSmartStartupAndStartQueue(true);
        }

        /// <summary>
        /// Does nothing when every item is Finished. The Equilibrate change only applies if that
        /// item is in one of the states SetSmartStartup accepts; the queue is started either way.
        /// </summary>
        private void SetSmartStartupAndStartQueue(bool smartStartup)
        {
            var sequence = FirstRunnableSequence;
            if (sequence != null)
            {
                SetSmartStartup(sequence, smartStartup);
                StartQueue();
            }
        }

        private void PauseQueue()
        {
            InstrumentRequestWrapper.Invoke(() => Instrument.StopQueue(StopOption.PauseQueue));
        }

        /// <summary>
        /// Sends the resume request through the instrument request wrapper, without setting the
        /// pending flag.
        /// </summary>
        private void ResumePausedQueue()
        {
            InstrumentRequestWrapper.Invoke(() => Instrument.ResumeSequenceQueue());
        }

        /// <summary>
        /// During a sequence, warmup conditioning or non-sequence run the user picks a stop option,
        /// and closing the dialog without OK sends nothing; in any other state, such as a smart
        /// startup or smart shutdown run, the queue is stopped at once with StopOption.None.
        /// </summary>
        private void StopQueue()
        {
            switch (Instrument.RunState)
            {
                case InstrumentRunState.SequenceRun:
                case InstrumentRunState.WarmupConditioningRun:
                case InstrumentRunState.NonSequenceRun:
                    using (StopOptionForm dialog = new StopOptionForm(Instrument))
                    {
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            InstrumentRequestWrapper.Invoke(() => Instrument.StopQueue(dialog.StopOption));
                        }
                    }
                    break;

                default:
                    InstrumentRequestWrapper.Invoke(() => Instrument.StopQueue(StopOption.None));
                    break;
            }
        }

        /// <summary>
        /// Runs the given ready-check call behind a progress dialog, with the privilege and control
        /// checks of DoReadyCheckOperationCore.
        /// </summary>
        private ReadyCheckResults DoReadyCheckOperation(Func<IReadyCheckController, ReadyCheckResults> method)
        {
            return DoReadyCheckOperationCore(() => InstrumentRequestWrapper.ReadyCheckWithProgressDialog(method));
        }

        /// <summary>
        /// Checks the "QueueControl" privilege and instrument control first, then clears and shows
        /// the results area before running the check. Any exception, including a failed privilege
        /// or control check, is reported and an empty result set is returned instead of null.
        /// </summary>
        private ReadyCheckResults DoReadyCheckOperationCore(Func<ReadyCheckResults> method)
        {
            try
            {
                LogonData.CheckPrivilege("QueueControl");
                Instrument.CheckControl();
                CheckResultsControl.ClearCheckResults();
                ShowCheckResultsControl(true);
                return method();
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, this.FindForm());
                return new ReadyCheckResults(new List<ReadyCheckResultItem>());
            }
        }

        /// <summary>
        /// Only an explicit resize (double click, mouse release or resize from code) switches off
        /// automatic sizing; other resize reasons leave it on.
        /// </summary>
        private void OnResizingColumns(object sender, GridResizingColumnsEventArgs e)
        {
            if (!m_ManualColumnSizing)
            {
                // Only set manual sizing flag if column is explicitly being resized.
                if (e.Reason == GridResizeCellsReason.DoubleClick || e.Reason == GridResizeCellsReason.MouseUp || e.Reason == GridResizeCellsReason.ResizedFromCode)
                {
                    m_ManualColumnSizing = true;
                }
            }
        }

        /// <summary>
        /// Column shares depend on the visible width, so they are recomputed when the grid's client
        /// area changes size.
        /// </summary>
        private void OnGridClientSizeChanged(object sender, EventArgs e)
        {
            AutoResizeColumns();
        }

        /// <summary>
        /// A scrollbar appearing or disappearing changes the usable width, so the columns are
        /// recomputed.
        /// </summary>
        private void OnGridScrollbarsVisibleChanged(object sender, EventArgs e)
        {
            AutoResizeColumns();
        }

        /// <summary>
        /// Skipped after a manual resize. The Equilibrate column is fitted to its content; the rest
        /// of the scroll area width, minus the row header, is split 50% sequence, 30% start time,
        /// and the remainder minus one pixel for run state. For example, 600 pixels give 300, 180
        /// and 119.
        /// </summary>
        private void AutoResizeColumns()
        {
            if (!m_ManualColumnSizing)
            {
                int sequenceUriIndex = GetColumnIndex(QueueColumn.Equilibrate);
                m_QueueGrid.Model.ColWidths.ResizeToFit(GridRangeInfo.Col(sequenceUriIndex));

                // The row header and the fitted Equilibrate column are subtracted first, so the
                // three percentage columns share only what is left.
                int totalWidth = m_QueueGrid.ViewLayout.VscrollAreaBounds.Width - m_QueueGrid.Model.ColWidths[0] - m_QueueGrid.Model.ColWidths[sequenceUriIndex];

                int width1 = (int)(totalWidth * 0.5);
                // A width is written only when it differs, which avoids needless layout passes
                // when nothing changed.
                if (m_QueueGrid.Model.ColWidths[GetColumnIndex(QueueColumn.SequenceUri)] != width1)
                {
                    m_QueueGrid.Model.ColWidths[GetColumnIndex(QueueColumn.SequenceUri)] = width1;
                }


                int width3 = (int)(totalWidth * 0.3);
                if (m_QueueGrid.Model.ColWidths[GetColumnIndex(QueueColumn.StartTime)] != width3)
                {
                    m_QueueGrid.Model.ColWidths[GetColumnIndex(QueueColumn.StartTime)] = width3;
                }

                int width2 = totalWidth - width1 - width3 - 1;
                if (m_QueueGrid.Model.ColWidths[GetColumnIndex(QueueColumn.RunState)] != width2)
                {
                    m_QueueGrid.Model.ColWidths[GetColumnIndex(QueueColumn.RunState)] = width2;
                }
            }
        }

        /// <summary>
        /// Marks the item visited, which IsCellVisited reports to the link cell model for drawing,
        /// then opens the sequence at its download location if it has one, otherwise at its queue
        /// URI.
        /// </summary>
        private void OnLinkClicked(object sender, GridCellEventArgs e)
        {
            ISequenceQueueUiItem item = GetQueueItem(e.RowIndex);
            if (item != null)
            {
                item.SequenceVisited = true;

                var location = item.DownloadUri ?? item.SequenceUri;
                SequenceExtensions.OpenSequence(location, this);
            }
        }

        /// <summary>
        /// Reacts to four queue-control properties: queue state updates the controls, ready-check
        /// results update the results panel and may finish a start request, and completion
        /// operation and emergency method resync their combos.
        /// </summary>
        private void OnQueuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IQueueControl queueControl = sender as IQueueControl;

            if (e.PropertyName == QueueControlPropertyNames.QueueState)
            {
                UpdateControls();

                // clear the check results (removes a previous error condition when trying to start the queue)
                if (queueControl.QueueState == QueueState.Inactive && !String.IsNullOrEmpty(ReadyCheckMessageBarController.Message))
                {
                    ReadyCheckMessageBarController.Message = String.Empty;
                }
            }
            else if (e.PropertyName == QueueControlPropertyNames.ReadyCheckResults)
            {
                // Results always go to the results control, whether or not a start is being
                // confirmed.
                CheckResultsControl.ProcessCheckResults(queueControl.ReadyCheckResults);
                // Confirm sequence queue start operations
                if (m_StartingQueue)
                {
                    // Cleared first, so only the first results after a start request are treated
                    // as its outcome.
                    m_StartingQueue = false;

                    ReadyCheckResults results = queueControl.ReadyCheckResults;
                    AuditLevel maxCheckResultsLevel = CheckResultsControl.GetCheckResultsMaxLevel(results.Items);
                    // The highest audit level decides: Error asks whether to force the start
                    // (Yes/No), a level above Error reports that the start failed, and otherwise a
                    // started queue sets the pending flag until the list reports back.
                    if (maxCheckResultsLevel == AuditLevel.Error)
                    {
                        ReadyCheckMessageBarController.Message = Properties.Resources.ForceSequenceQueueStart;
                        ReadyCheckMessageBarController.Buttons = MessageBoxButtons.YesNo;
                    }
                    else if (maxCheckResultsLevel > AuditLevel.Error)
                    {
                        ReadyCheckMessageBarController.Message = Properties.Resources.StartQueueFailed;
                        ReadyCheckMessageBarController.Buttons = MessageBoxButtons.OK;
                    }
                    else if (results.StartedSequenceQueue)
                    {
                        m_AwaitingQueueControl.Value = true;
                    }
                }
            }
            else if (e.PropertyName == QueueControlPropertyNames.CompletionOperation)
            {
                // Keeps the combo in line when the completion operation is changed elsewhere.
                UpdateQueueCompletionControl();
            }
            else if (e.PropertyName == QueueControlPropertyNames.EmergencyMethod)
            {
                // Resyncs the emergency combo without raising its change handler, so the
                // instrument's value is not sent back to it.
                UpdateEmergencyMethod();
            }
        }

        /// <summary>
        /// Unsubscribes from the static monitor first, then detaches the instrument through its
        /// setter, which also runs UpdateControls and so needs Initialize to have run, and finally
        /// disposes the container holding the timer, context menu and help provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MaintenanceWindowMonitor.Instance.MaintenanceWindowChanged -= OnMaintenanceWindowStatusChanged;

                Instrument = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each column's mapping name is its enum name; GetColumnIndex and the Hidden lookup in the
        /// Instrument setter find columns by these same strings.
        /// </summary>
        private void InitGridColumns()
        {
            m_EquilibrateColumn.MappingName = QueueColumn.Equilibrate.ToString();
            m_SequenceColumn.MappingName = QueueColumn.SequenceUri.ToString();
            m_RunStatusColumn.MappingName = QueueColumn.RunState.ToString();
            m_StartTimeColumn.MappingName = QueueColumn.StartTime.ToString();
        }
        
        /// <summary>
        /// Reset with a non-empty queue refreshes the grid and applies any pending focus. Item
        /// changes show the delay bar for start times, refresh rows for scheduler or
        /// synchronization status, and start or stop the run status timer on run state changes.
        /// Every notification then clears the pending flag and focus and recomputes the controls.
        /// </summary>
        private void OnQueueItemsListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.Reset && !IsQueueEmpty)
            {
                m_QueueGrid.Refresh();

                if (m_FocusRangeInfo != null)
                {
                    // A focus row of 0 is the marker set by AddItems and means "last row"; it
                    // becomes the grid's RowCount, where new items appear.
                    if (m_FocusRangeInfo.Top == 0)
                    {
                        // focus on last row
                        m_FocusRangeInfo = GridRangeInfo.Cell(m_QueueGrid.Model.RowCount, m_FocusRangeInfo.Left);
                    }
                    m_QueueGrid.CurrentCell.MoveTo(m_FocusRangeInfo, GridSetCurrentCellOptions.ScrollInView);
                    // Focus is moved to the grid so the user can go on working with the selected
                    // row.
                    m_QueueGrid.Focus();
                }
            }
            else if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                ISequenceQueueUiItem oldItem;
                ISequenceQueueUiItem newItem;

                if (e.PropertyDescriptor.Name == SequenceQueueUiItemPropertyNames.StartTime)
                {
                    // For start time changes the item is looked up by e.OldIndex; if it now has a
                    // start time, the delay message bar is shown.
                    if (TryGetQueueItem(e.OldIndex, out oldItem))
                    {
                        if (oldItem.StartTime.HasValue)
                        {
                            // User has applied an earliest start time.
                            DelayStartMessageBar.Visible = true;
                        }
                    }
                }
                else if (TryGetQueueItem(e.NewIndex, out newItem))
                {
                    if (e.PropertyDescriptor.Name == SequenceQueueUiItemPropertyNames.SchedulerTaskStatus ||
                        e.PropertyDescriptor.Name == SequenceQueueUiItemPropertyNames.SynchronizationStatus)
                    {
                        // Not all data changes lead to a display change
                        int row = m_QueueGrid.Binder.PositionToRowIndex(e.NewIndex);
                        m_QueueGrid.RefreshRange(GridRangeInfo.Row(row));
                    }
                    else if (e.PropertyDescriptor.Name == SequenceQueueUiItemPropertyNames.RunState)
                    {
                        // Downloading or uploading items need periodic repainting, so the timer
                        // starts; any other run state tries to stop it, which only succeeds if no
                        // item is still transferring.
                        if (newItem.RunState == SequenceQueueItemState.Downloading ||
                            newItem.RunState == SequenceQueueItemState.Uploading)
                        {
                            StartRunStatusUpdate();
                        }
                        else
                        {
                            StopRunStatusUpdate();
                        }
                    }
                }
            }

            // Runs for every notification type, so any list change ends the pending state and
            // re-enables edits.
            m_AwaitingQueueControl.Value = false;
            m_FocusRangeInfo = null;
            UpdateControls();
        }

        /// <summary>
        /// Maps the selected text back to an option and then to an operation, and sends it only
        /// when it differs from the instrument's value, so a selection set by
        /// UpdateQueueCompletionControl does not cause a request.
        /// </summary>
        private void OnQueueCompletionSelectedIndexChanged(object sender, EventArgs e)
        {
            if (Instrument != null && m_ComboQueueCompletion.SelectedItem != null)
            {
                QueueCompletionOperation completionOperation = GetQueueCompletionOperation(
                    GetQueueCompletionOption(m_ComboQueueCompletion.SelectedItem.ToString()));

                if (completionOperation != Instrument.CompletionOperation)
                {
                    Action method = () => Instrument.SetCompletionOperation(completionOperation);
                    InstrumentRequestWrapper.Invoke(method);
                }
            }
        }

        /// <summary>
        /// Maps the combo's option to the instrument operation; Unknown maps to None, and any value
        /// not listed throws InvalidOperationException.
        /// </summary>
        private static QueueCompletionOperation GetQueueCompletionOperation(QueueCompletionOption completionOption)
        {
            switch (completionOption)
            {
                case QueueCompletionOption.DoNothing:
                    return QueueCompletionOperation.DoNothing;

                case QueueCompletionOption.RunSmartShutdown:
                    return QueueCompletionOperation.RunSmartShutdown;

                case QueueCompletionOption.RunSmartStandby:
                    return QueueCompletionOperation.RunSmartStandby;

                case QueueCompletionOption.Unknown:
                    return QueueCompletionOperation.None;

                default:
                    throw new InvalidOperationException(completionOption.ToString());
            }
        }

        /// <summary>
        /// Reverse of GetQueueCompletionOperation: None maps to Unknown, and any value not listed
        /// throws InvalidOperationException.
        /// </summary>
        private static QueueCompletionOption GetQueueCompletionOption(QueueCompletionOperation completionOperation)
        {
            switch (completionOperation)
            {
                case QueueCompletionOperation.None:
                    return QueueCompletionOption.Unknown;

                case QueueCompletionOperation.DoNothing:
                    return QueueCompletionOption.DoNothing;

                case QueueCompletionOperation.RunSmartShutdown:
                    return QueueCompletionOption.RunSmartShutdown;

                case QueueCompletionOperation.RunSmartStandby:
                    return QueueCompletionOption.RunSmartStandby;

                default:
                    throw new InvalidOperationException(completionOperation.ToString());
            }
        }

        private QueueColumn GetQueueColumn(int colIndex)
        {
            // Casts the binder's field index to the enum, which relies on the bound columns being
            // in the enum's declaration order.
            return (QueueColumn)m_QueueGrid.Binder.ColIndexToField(colIndex);
        }

        private int GetColumnIndex(QueueColumn queueColumn)
        {
            // Looks the column up by its mapping name, which InitGridColumns set to the enum name.
            return m_QueueGrid.Binder.NameToColIndex(queueColumn.ToString());
        }

        /// <summary>
        /// Works with grid rows: the row is turned into a queue position and looked up in a fresh
        /// snapshot. Header rows, positions outside the queue and a missing instrument all give
        /// null.
        /// </summary>
        private ISequenceQueueUiItem GetQueueItem(int rowIndex)
        {
            ISequenceQueueUiItem item = null;
            if (Instrument != null)
            {
                int index = m_QueueGrid.Binder.RowIndexToPosition(rowIndex);
                var queueItems = Instrument.QueueItems.SafeToList();
                if (index >= 0 && index < queueItems.Count)
                {
                    item = queueItems[index];
                }
            }

            return item;
        }

        private static string GetQueueCompletionOptionText(QueueCompletionOption completionOption)
        {
            // The display text is the option's resource-backed description, and
            // GetQueueCompletionOption(string) reverses it.
            return EnumHelper.GetEnumDescription(completionOption);
        }

        private static QueueCompletionOption GetQueueCompletionOption(string completionOptionText)
        {
            return (QueueCompletionOption)EnumHelper.GetEnumValue(completionOptionText, typeof(QueueCompletionOption));
        }

        /// <summary>
        /// Unknown is hidden from the combo by Browsable(false); it is used only to display the
        /// instrument's None operation.
        /// </summary>
        private enum QueueCompletionOption
        {
            [ResourceDescription("UnknownOptionText", typeof(Properties.Resources)), Browsable(false)]
            Unknown,
            [ResourceDescription("DoNothingOptionText", typeof(Properties.Resources))]
            DoNothing,
            [ResourceDescription("RunSmartShutdownOptionText", typeof(Properties.Resources))]
            RunSmartShutdown,
            [ResourceDescription("RunSmartStandbyOptionText", typeof(Properties.Resources))]
            RunSmartStandby,
        };

        private static bool IsBrowsableOption(QueueCompletionOption option)
        {
            // An option without a BrowsableAttribute counts as browsable.
            BrowsableAttribute attribute = option.GetEnumAttribute(typeof(BrowsableAttribute)) as BrowsableAttribute;

            return (attribute == null || attribute.Browsable);
        }

        private bool IsCellVisited(int rowIndex, int colIndex)
        {
            // Unknown rows and header rows count as not visited.
            ISequenceQueueUiItem queueItem = GetQueueItem(rowIndex);
            return (queueItem != null) && queueItem.SequenceVisited;
        }

        /// <summary>
        /// For None, no combo entry matches, so the selection is cleared and only Unknown's text is
        /// shown; any other operation selects its matching entry.
        /// </summary>
        private void UpdateQueueCompletionControl()
        {
            string completionOptionText = GetQueueCompletionOptionText(GetQueueCompletionOption(Instrument.CompletionOperation));
            if (Instrument.CompletionOperation == QueueCompletionOperation.None)
            {
                    m_ComboQueueCompletion.SelectedItem = null;
                    // A selected text is only required to avoid reseting the control to default.
                    m_ComboQueueCompletion.SelectedText = completionOptionText;
            }
            else
            {
                    m_ComboQueueCompletion.SelectedItem = completionOptionText;
            }
        }

        private void UpdateEmergencyMethod()
        {
            // Reads the method URL from the instrument; no instrument or no emergency method gives
            // null, which selects the "none" entry.
            Uri emergencyMethod = null;
            if (m_Instrument != null && m_Instrument.EmergencyMethod != null)
            {
                emergencyMethod = m_Instrument.EmergencyMethod.OriginalUrl;
            }

            UpdateEmergencyMethod(emergencyMethod, false);
        }
        
        /// <summary>
        /// Each URL is added to the combo once, then selected; null selects the "none" entry at
        /// index 0. For values from the instrument the change handler is detached while selecting,
        /// so nothing is sent back; a value from the user's browse keeps it attached, so the change
        /// is sent to the instrument.
        /// </summary>
        private void UpdateEmergencyMethod(Uri url, bool fromUserInput)
        {
            if (url != null &&
                !m_ComboBoxEmergencyMethod.Items.Contains(url))
            {
                m_ComboBoxEmergencyMethod.Items.Add(url);
            }

            if (!fromUserInput)
            {
                m_ComboBoxEmergencyMethod.SelectedIndexChanged -= OnEmergencyMethodChanged;
            }
            m_ComboBoxEmergencyMethod.SelectedItem = url ?? m_ComboBoxEmergencyMethod.Items[0];
            if (!fromUserInput)
            {
                m_ComboBoxEmergencyMethod.SelectedIndexChanged += OnEmergencyMethodChanged;
            }
        }
        
        /// <summary>
        /// Returns the first item that is not Finished, in any other state including Failed or
        /// Canceled, or null when every item is Finished or the queue is empty.
        /// </summary>
        private ISequenceQueueUiItem FirstRunnableSequence
        {
            get
            {
                return Instrument.QueueItems.SafeToList().FirstOrDefault(item => item.RunState != SequenceQueueItemState.Finished);
            }
        }

        private ToolStripItem DefaultStartMenuItem
        {
            // Null when the context menu has no entries; otherwise its first entry is the split
            // button's default action.
            get { return (m_ContextMenuStart.Items.Count > 0) ? m_ContextMenuStart.Items[0] : null; }
        }

        internal void UpdateStartButton()
        {
            // The split button shows the same text and tooltip as the menu entry its click will
            // perform.
            ToolStripItem startMenu = DefaultStartMenuItem;
            if (startMenu != null)
            {
                m_SplitButtonStart.Text = startMenu.Text;
                m_SplitButtonStart.ToolTipText = startMenu.ToolTipText;
            }
        }

        public void UpdateValues(Func<string, string> valueRetriever)
        {
            // Do nothing...
        }

        /// <summary>
        /// Reporting follows the acquiring item; if none is acquiring, the item in grid row 1, the
        /// first data row, is used; an empty queue passes null.
        /// </summary>
        private void UpdateReporting()
        {
            // Set reports drop-down to running item (or last completed item).
            ISequenceQueueUiItem sequenceQueueItem = null;
            if (!IsQueueEmpty)
            {
                sequenceQueueItem = Instrument.QueueItems.FirstOrDefault(item => item.RunState == SequenceQueueItemState.SequenceAcquiring);
                if (sequenceQueueItem == null)
                {
                    sequenceQueueItem = GetQueueItem(1);
                }
            }
            m_ReportSetupControl.InitializeReporting(Instrument, sequenceQueueItem);
        }

        private bool IsQueueEmpty
        {
            get
            {
                // Builds a new snapshot on each read, so it reflects the queue at the moment of
                // the call.
                return !Instrument.QueueItems.SafeToList().Any();
            }
        }

        /// <summary>
        /// Unlike GetQueueItem, this takes a queue position, not a grid row; an out-of-range
        /// position gives false and a null item.
        /// </summary>
        private bool TryGetQueueItem(int index, out ISequenceQueueUiItem item)
        {
            var items = Instrument.QueueItems.SafeToList();
            item = (index >= 0 && index < items.Count) ? items[index] : null;

            return item != null;
        }

        private int LastQueueItemIndex
        {
            // Gives -1 for an empty queue, so checks such as "index < LastQueueItemIndex" fail for
            // every index.
            get { return Instrument.QueueItems.SafeToList().Count - 1; }
        }

        /// <summary>
        /// Starts the picker at the current emergency method's URL, or else at the first queued
        /// sequence's URI. Only one instrument method can be picked, and the choice goes through
        /// UpdateEmergencyMethod with user input set, which leaves the change handler attached.
        /// </summary>
        private void OnBrowseEmergencyMethod(object sender, EventArgs e)
        {
            using (var objectPicker = new ObjectPickerDialog())
            {
                // Start with most current emergency method.
                Uri url = Instrument.EmergencyMethod.OriginalUrl;

                // If no method, try queued sequence's method.
                ISequenceQueueUiItem item;
                if ((url == null) && TryGetQueueItem(0, out item))
                {
                    url = item.SequenceUri;
                }

                objectPicker.InitialUrl = url;
                objectPicker.AddFilter(ItemTypeId.InstrumentMethod);
                objectPicker.Title = Properties.Resources.OpenInstrumentMethodTitle;
                objectPicker.PickButtonText = Properties.Resources.OpenText;
                objectPicker.PickMode = PickMode.OpenItem;
                objectPicker.MultiSelect = false;
                objectPicker.CheckObjectExists = true;
                objectPicker.InstrumentUri = (Instrument != null) ? Instrument.ApplicationUri : null;

                if ((objectPicker.ShowDialog() == DialogResult.OK) && (objectPicker.SelectedUrls.Count > 0))
                {
                    url = objectPicker.SelectedUrls[0];
                    UpdateEmergencyMethod(url, true);
                }
            }
        }

        private void OnEmergencyMethodChanged(object sender, EventArgs e)
        {
            // The "none" entry is a string, so the cast gives null and choosing it requests an
            // emergency method with a null URL.
            Uri panelMethod = m_ComboBoxEmergencyMethod.SelectedItem as Uri;

            // A request is made only when the instrument has an emergency method object and its
            // URL differs from the combo's selection.
            if ((Instrument != null) && (Instrument.EmergencyMethod != null) &&
                (Instrument.EmergencyMethod.OriginalUrl != panelMethod))
            {
                const int cancelResult = (int)DialogResult.Cancel;

                // The change runs as a ready check with a results dialog; if the user cancels, the
                // combo is resynced from the instrument so it does not show a method that was not
                // applied.
                if (cancelResult == (int)InstrumentRequestWrapper.ReadyCheckWithResultsDialog(() => Instrument.SetEmergencyMethod(new EmergencyMethod(panelMethod))))
                {
                    UpdateEmergencyMethod();
                }
            }
        }

        /// <summary>
        /// Starting the timer only when it is stopped keeps repeated run state changes from
        /// restarting it.
        /// </summary>
        private void StartRunStatusUpdate()
        {
            if (!m_TimerRunStatusUpdate.Enabled)
            {
                m_TimerRunStatusUpdate.Start();
            }
        }

        private void StopRunStatusUpdate()
        {
            // The timer stops only if no item is still downloading or uploading, or if the queue
            // items are not ready to be read.
            if (m_TimerRunStatusUpdate.Enabled)
            {
                List<ISequenceQueueUiItem> runningItems = 
                    (Instrument != null && Instrument.QueueItemsReady) ?
                        Instrument.QueueItems.Where(item =>
                            item.RunState == SequenceQueueItemState.Downloading ||
                            item.RunState == SequenceQueueItemState.Uploading).SafeToList() :
                        null;

                if (runningItems == null || runningItems.Count == 0)
                {
                    m_TimerRunStatusUpdate.Stop();
                }
            }
        }

        /// <summary>
        /// Runs on each timer tick and repaints the row of every downloading or uploading item so
        /// their progress stays current. The flag starts true and is cleared by any refreshed item,
        /// so a tick that finds none of these items, or finds the queue not ready, stops the timer.
        /// </summary>
        private void OnRunStatusUpdateTick(object sender, EventArgs e)
        {
            // Ensure update of remaining time.
            bool hasOtherRunningItems = true;
            if (Instrument != null && Instrument.QueueItemsReady)
            {
                foreach (var item in Instrument.QueueItems.Where(item => item.RunState == SequenceQueueItemState.Downloading ||
                            item.RunState == SequenceQueueItemState.Uploading).SafeToList())
                {
                    RefreshQueueItem(item);
                    hasOtherRunningItems = false;
                }
            }

            if (hasOtherRunningItems)
            {
                m_TimerRunStatusUpdate.Stop();
            }
        }

        private void RefreshQueueItem(ISequenceQueueUiItem queueItem)
        {
            // Finds the item's queue position and repaints the matching grid row; an item no
            // longer in the queue is ignored.
            int index = Instrument.QueueItems.IndexOf(queueItem);
            if (index >= 0 && index < Instrument.QueueItems.Count)
            {
                int row = m_QueueGrid.Binder.PositionToRowIndex(index);
                m_QueueGrid.RefreshRange(GridRangeInfo.Row(row));
            }
        }

        private void OnRunStatusOpenHelp(object sender, EventArgs e)
        {
            // Shows the help topic attached to the panel itself in InitializeComponent.
            HelpTopicId currentHelpTopic = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(this);
            m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, currentHelpTopic);
        }

        /// <summary>
        /// Switches to the Audit tab through the console environment when there is one; otherwise
        /// it walks up the parent controls to the nearest InstrumentView and asks it to switch. If
        /// neither exists, nothing happens.
        /// </summary>
        private void OnRunStatusOpenInstrumentLog(object sender, EventArgs e)
        {
            // Switch the UI context to the 'Audit' tab.
            IConsoleEnvironment consoleEnvironment = ConsoleHelper.GetConsoleEnvironment(this);

            if (consoleEnvironment != null)
            {
                consoleEnvironment.LazyInvokeObjectFeature(ConsoleObjectId.InstrumentView, ConsoleFeatures.SwitchPanelContent, InstrumentView.AuditTabName);
            }
            else
            {
                InstrumentView instrumentView = null;
                for (Control parentControl = this.Parent; parentControl != null; parentControl = parentControl.Parent)
                {
                    instrumentView = parentControl as InstrumentView;

                    if (instrumentView != null)
                        break;
                }

                if (instrumentView != null)
                {
                    instrumentView.TrySwitchToTab(InstrumentView.AuditTabName);
                }
            }
        }

        /// <summary>
        /// Handles a retry only for the first item with that sequence URI whose upload failed, and
        /// does it by removing that item from the queue, like the Retry choice in
        /// RemoveSingleSequence.
        /// </summary>
        private void OnRunStatusRetryUpload(object sender, DataEventArgs<Uri> e)
        {
            if (Instrument != null)
            {
                var queueItem = Instrument.QueueItems.FirstOrDefault(item => UriHelper.IsUriMatch(item.SequenceUri, e.Data));

                if (queueItem != null && queueItem.RunState == SequenceQueueItemState.UploadFailed)
                {
                    RemoveQueueItem(Instrument.QueueItems.IndexOf(queueItem));
                }
            }
        }

        /// <summary>
        /// Cancels only while the matching item is still uploading; the request runs with the
        /// pending flag set, like other queue changes.
        /// </summary>
        private void OnRunStatusCancelUpload(object sender, DataEventArgs<Uri> e)
        {
            if (Instrument != null)
            {
                var queueItem = Instrument.QueueItems.FirstOrDefault(item => UriHelper.IsUriMatch(item.SequenceUri, e.Data));
                if (queueItem != null && queueItem.RunState == SequenceQueueItemState.Uploading)
                {
                    int itemIndex = Instrument.QueueItems.IndexOf(queueItem);
                    Action cancelUpload = () =>
                        {
                            m_AwaitingQueueControl.Value = true;

                            using (new WaitCursor())
                            {
                                Instrument.CancelQueueItemUpload(itemIndex);
                            }
                        };

                    TransactionalMethodWrapper.Invoke(cancelUpload, InstrumentRequestWrapper.HandleException);
                }
            }
        }

        /// <summary>
        /// Retries only an item whose download failed, by asking the instrument to reset that
        /// item's state by its sequence URI.
        /// </summary>
        private void OnRunStatusRetryDownload(object sender, DataEventArgs<Uri> e)
        {
            if (Instrument != null)
            {
                var queueItem = Instrument.QueueItems.FirstOrDefault(item => UriHelper.IsUriMatch(item.SequenceUri, e.Data));
                if (queueItem != null && queueItem.RunState == SequenceQueueItemState.DownloadFailed)
                {
                    Action RetryDownload = () =>
                        {
                            m_AwaitingQueueControl.Value = true;

                            using (new WaitCursor())
                            {
                                Instrument.ResetQueueItemState(queueItem.SequenceUri);
                            }
                        };

                    TransactionalMethodWrapper.Invoke(RetryDownload, InstrumentRequestWrapper.HandleException);
                }
            }
        }
    }
}
