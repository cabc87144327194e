/*
 * Connects a sequence editor grid to live instrument state: it decides cell by cell what a fill
 * may copy, checks position and injection volume entries, and reacts to instrument, queue, symbol
 * table and reload events. Each event handler first checks that the control is not disposed and
 * that its Sequence or Instrument is still set, then updates RunningInjection, refreshes the grid
 * or view and recomputes ReadOnly. Synchronizing injections are found from the instrument queue
 * item's download URI and handed to a lazy reloader. Notification bar messages are tracked by Guid
 * fields; AddMessage returns an id and ClearMessage returns Guid.Empty, and the result is written
 * back each time.
 */
#region Using directives

using System;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.CellTypes;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.EventsHelper;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;

using log4net;

using Syncfusion.Windows.Forms;


#endregion

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, IHostableControl, ISymbolValueWatcher
    {
        /// <summary>
        /// Position list used to normalize typed positions; ValidatePositionEntry searches it only
        /// when it is neither DefaultPositionEnumeration nor DefaultAsePositionEnumeration.
        /// </summary>
        private IDiscreteValueCollection<double> m_PositionEnumeration;
        /// <summary>
        /// Numeric type used to check injection volume text; while it is null, any volume text
        /// parses as Successful.
        /// </summary>
        private ITypeNumeric m_InjectVolumeType;

        /// <summary>
        /// Fill callback for one column of one record. It starts from a default (DontProcess for
        /// the source row, Process for all other rows), and column rules may override that and
        /// return early. Columns with no such rule go through FillColumnEnumerator and then
        /// FillColumnFormatTemplateEnumerator. The method is static, so it works only from the data
        /// carried in the event args.
        /// </summary>
        private static void OnProcessColumn( ColumnFillProcessingArgs e )
        {
            e.ProcessColumn = e.IsSourceRow
                ? ColumnFillHelper.Result.DontProcess
                : ColumnFillHelper.Result.Process;

            // Treats the source record's data as an IInjection whose Parent is the ISequence.
            // Modifiability is worked out once here and used by both the status rule and the final
            // step.
            var sourceInjection = e.SourceRecord.GetData() as IInjection;
            var injectionList = sourceInjection.Parent as ISequence;
            var isModifiable = SequenceEditorHelper.IsModifiable( injectionList, e.SourceRecord );

            // Status column: every branch below ends in return, so the generic fillers further
            // down never see this column.
            if( e.ColumnName == ColumnsSetupMixin.ColumnNameStatus + ColumnsSetupMixin.SubPropertyAccess )
            {
                // Filling from an idle source would reset the destination to idle. This is refused
                // when the injection at the destination record's source index is between running
                // and preparing.
                var sourceIsIdle = InjectionStatusHelper.IsIdle( sourceInjection );
                if( sourceIsIdle )
                {
                    var sourceIndex = e.DestinationRecord.GetSourceIndex();
                    var injections = injectionList.Injections;
                    var sourceIsTransitional = InjectionStatusHelper.IsBetweenRunningAndPreparing( injections[ sourceIndex ] );
                    if( sourceIsTransitional )
                    {
                        e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                        return;
                    }
                }

                // A destination record with no injection behind it is never filled.
                var destinationInjection = e.DestinationRecord.GetData() as IInjection;
                if( destinationInjection == null )
                {
                    e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                    return;
                }

                // A finished or interrupted destination that has raw data needs the
                // ModifyFinishedInjectionStatus privilege on the sequence. When the source is
                // idle, the destination must also allow a reset to idle.
                if( InjectionStatusHelper.IsFinishedOrInterrupted( destinationInjection ) &&
                    destinationInjection.HasRawData() )
                {
                    if( !AccessCheck.HasPrivilege( injectionList, "ModifyFinishedInjectionStatus" ) ||
                        ( sourceIsIdle && !InjectionStatusHelper.CanResetToIdle( destinationInjection ) ) )
                    {
                        e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                        return;
                    }
                }

                // Once the guards pass, only modifiability of the source record decides the status
                // fill.
                e.ProcessColumn = isModifiable
                    ? ColumnFillHelper.Result.Process
                    : ColumnFillHelper.Result.DontProcess;
                return;
            }

            // The instrument method of a finished destination injection is left unchanged.
            if( e.ColumnName == ColumnsSetupMixin.ColumnNameInstrumentMethod + ColumnsSetupMixin.SubPropertyAccess &&
                InjectionStatusHelper.IsFinished( e.DestinationRecord.GetData() as IInjection ) )
            {
                e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                return;
            }

            // If the source injection type uses no levels, the destination's concentration level
            // is blanked. The return keeps the default chosen at the top, so on destination rows
            // the injection type itself is still filled.
            if( e.ColumnName == ColumnsSetupMixin.ColumnNameInjectionType + ColumnsSetupMixin.SubPropertyAccess &&
                !SequenceEditorHelper.InjectionTypeUsesLevels( sourceInjection ) )
            {
                StringValue conentrationLevelValue = e.DestinationRecord.GetValue( ColumnsSetupMixin.ColumnNameConcentrationLevel ) as StringValue;
                conentrationLevelValue.Value = string.Empty;
                return;
            }

            // Concentration level: filled only where the destination type uses levels and the
            // source level passes validation against the destination's sequence. A valid level
            // falls through to the generic fillers below.
            if( e.ColumnName == ColumnsSetupMixin.ColumnNameConcentrationLevel + ColumnsSetupMixin.SubPropertyAccess )
            {
                string level = e.SourceRecord.GetValue( e.ColumnName ) as string;
                IInjection destinationInjection = e.DestinationRecord.GetData() as IInjection;
                if( SequenceEditorHelper.InjectionTypeUsesLevels( destinationInjection ) )
                {
                    if( !CopyPasteMixin.ValidateConcentrationLevel( destinationInjection.Parent as ISequence, level, e.DestinationRecord ) )
                    {
                        e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                        return;
                    }
                }
                else
                {
                    e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                    return;
                }
            }

            // For destination rows, FillColumnEnumerator decides next. Any result other than
            // Process is narrowed to DontProcess.
            if( !e.IsSourceRow )
            {
                e.ProcessColumn = FillColumnEnumerator.ColumnCellFiller( e.ColumnName, e.DestinationRecord ) == ColumnFillHelper.Result.Process
                    ? ColumnFillHelper.Result.Process
                    : ColumnFillHelper.Result.DontProcess;
            }

            // Source rows always enter this block. Destination rows enter only if they are still
            // marked for processing.
            if( e.IsSourceRow || e.ProcessColumn != ColumnFillHelper.Result.DontProcess )
            {
                // For a source row that cannot be modified, IncrementAll is called on the format
                // template enumerator instead of asking it about this column, and the column is
                // not filled.
                if( e.IsSourceRow && !isModifiable )
                {
                    FillColumnFormatTemplateEnumerator.IncrementAll();
                    e.ProcessColumn = ColumnFillHelper.Result.DontProcess;
                    return;
                }

                // The format template enumerator has the last word and replaces whatever
                // ProcessColumn held before.
                e.ProcessColumn = FillColumnFormatTemplateEnumerator.ColumnCellFiller( e.ColumnName, e.DestinationRecord );
            }
        }

        /// <summary>
        /// Maps a grid row to its index in the injection list. Indexes below zero or past the end
        /// return false instead of indexing, so rows with no injection behind them are never
        /// treated as transitional.
        /// </summary>
        private bool IsInsertionBetweenRunningAndPreparing( int row )
        {
            int sourceIndex = RowIndexToSourceIndex( row );
            return sourceIndex >= 0 && sourceIndex < InjectionList.Count && InjectionStatusHelper.IsBetweenRunningAndPreparing( InjectionList[ sourceIndex ], Instrument );
        }

        /// <summary>
        /// Only checks whether the text is a valid number for the inject volume type; the parsed
        /// value is thrown away. It uses the grid text box's default numeric format info, so input
        /// is read the same way the grid shows it.
        /// </summary>
        private ParseResult ParseInjectionVolume( string volumeText )
        {
            var typeNumeric = m_InjectVolumeType;
            var parseResult = typeNumeric != null
                ? typeNumeric.TryParse( volumeText, out double? _, CellTypes.TypedGridTextBoxCellRenderer.DefaultNumericFormatInfo, false )
                : ParseResult.Successful;

            return parseResult;
        }

        /// <summary>
        /// Always reports IsValid = true; only the Name is normalized. For example, if a custom
        /// enumeration has an entry that FindByName matches for the typed text, Name becomes that
        /// entry's Name. With either default enumeration, or with no match, Name stays exactly as
        /// typed.
        /// </summary>
        internal ValidatedResult ValidatePositionEntry( string entry )
        {
            IDiscreteValue<double> entryFound = m_PositionEnumeration != DefaultPositionEnumeration &&
                                                m_PositionEnumeration != DefaultAsePositionEnumeration
                ? m_PositionEnumeration.FindByName( entry )
                : null;

            var validationResult = new ValidatedResult
            {
                Name = entryFound != null
                    ? entryFound.Name
                    : entry,
                IsValid = true
            };

            return validationResult;
        }

        /// <summary>
        /// Handles download and upload transitions only for events whose sequence URI or download
        /// URI matches this sequence's URL; events for other sequences are ignored.
        /// </summary>
        private void OnInstrumentSequenceTransitStateChanged( object sender, SequenceTransitEventArgs e )
        {
            if( IsDisposed || Sequence == null || Instrument == null || SequenceViewHost == null )
            {
                return;
            }

            if( ( e.SequenceUri != null && UriHelper.IsUriMatch( e.SequenceUri, Sequence.Url ) ) ||
                ( e.DownloadUri != null && UriHelper.IsUriMatch( e.DownloadUri, Sequence.Url ) ) )
            {
                switch( e.TransitState )
                {
                    case SequenceTransitState.Downloaded:
                    case SequenceTransitState.Uploaded:
                        // Special path: a console view holding unsaved modifications to a sequence
                        // that is not open in any other frame. Every other Downloaded or Uploaded
                        // event simply refreshes the view.
                        if( SequenceViewHost is SequenceEditorConsoleView && 
                            TransactionContext != null && 
                            TransactionContext.SaveableState != null && 
                            TransactionContext.SaveableState.State == ModificationState.Modified &&
                            FrameManager.FindFrameOfItem( Sequence ) == null )
                        {
                            bool doRefresh = false;

                            try
                            {
                                // temporarily detach from the instrument client objects to prevent refreshing until user dismisses the dialog
                                Instrument.SequenceTransitStateChanged -= OnInstrumentSequenceTransitStateChanged;

                                MessageBoxButtons messageBoxButtons;
                                String message;
                                // A download gives the user a choice (OK or Cancel); an upload
                                // message offers only an OK button.
                                if( e.TransitState == SequenceTransitState.Downloaded )
                                {
                                    messageBoxButtons = MessageBoxButtons.OKCancel;
                                    message = Resources.SequenceDownloadedNoSave;
                                }
                                else
                                {
                                    messageBoxButtons = MessageBoxButtons.OK;
                                    message = Resources.SequenceUploadedNoSave;
                                }

                                DialogResult result = MessageBox.Show( FindForm(),
                                                                       message,
                                                                       Application.ProductName,
                                                                       messageBoxButtons,
                                                                       MessageBoxIcon.Error,
                                                                       MessageBoxDefaultButton.Button1 );
                                // OK discards the unsaved edits. Sequence is set to null first, so
                                // the control is detached from the sequence while its
                                // modifications are thrown away, and a view refresh follows in the
                                // finally block.
                                if( result == DialogResult.OK )
                                {
                                    FrameTransactionContext transactionContext = TransactionContext;
                                    ISequence sequence = Sequence;
                                    Sequence = null;
                                    transactionContext.DiscardItemModifications( sequence );
                                    doRefresh = true;
                                }
                                else
                                {
                                    // Cancel keeps the edits and reloads the sequence later,
                                    // through BeginInvoke, after this handler and the dialog have
                                    // returned. Sequence handlers are removed during the reload
                                    // and added back in finally, and the reloading flag is set
                                    // around it, so the reload does not trigger the editor's own
                                    // change handling.
                                    Action reset = delegate
                                    {
                                        if( !IsDisposed && Sequence != null )
                                        {
                                            try
                                            {
                                                SetSequenceReloading( Sequence, true );
                                                RemoveSequenceEventHandlers( Sequence );
                                                Sequence.Reload( default( ItemReloadOptions ) );
                                            }
                                            finally
                                            {
                                                AddSequenceEventHandlers( Sequence );
                                                SetSequenceReloading( Sequence, false );
                                                ReadOnly = IsReadOnly( Sequence );
                                            }
                                        }
                                    };

                                    BeginInvoke( reset );
                                }
                            }
                            finally
                            {
                                // After a discard the view is refreshed. On any other outcome the
                                // transit handler detached above is attached again, so later
                                // transit events reach this control.
                                if( doRefresh )
                                {
                                    RefreshView();
                                }
                                else
                                {
                                    Instrument.SequenceTransitStateChanged += OnInstrumentSequenceTransitStateChanged;
                                }
                            }
                        }
                        else
                        {
                            RefreshView();
                        }
                        // ReadOnly is recomputed after every matching transit state, whichever
                        // branch ran.
                        ReadOnly = IsReadOnly( Sequence );
                        break;

                    default:
                        ReadOnly = IsReadOnly( Sequence );
                        break;
                }
            }
        }

        /// <summary>
        /// Only the first matching branch of this else-if chain runs. A symbol table change
        /// therefore never also stops a running sequence in the same call.
        /// </summary>
        private void OnInstrumentPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if( IsDisposed || Sequence == null || Instrument == null )
            {
                return;
            }
            else if( e.PropertyName == InstrumentPropertyNames.SymbolTable && // when a new symbol table gets loaded or changed
                Instrument.SymbolTable != null )
            {
                // If online values are already available, parameters are transferred at once.
                // Otherwise the handler waits for the symbol table to announce them; removing
                // before adding keeps repeated events from subscribing twice.
                if( Instrument.SymbolTable.OnlineValuesReady )
                {
                    TransferInstrumentParameters();
                }
                else
                {
                    Instrument.SymbolTable.PropertyChanged -= OnSymbolTablePropertyChanged;
                    Instrument.SymbolTable.PropertyChanged += OnSymbolTablePropertyChanged;
                }
            }
            else if( RunningInjection != null &&
                     ( ( e.PropertyName == InstrumentPropertyNames.Running && !Instrument.Running ) || // instrument stopped running, stop a "running sequence"
                       ( e.PropertyName == InstrumentPropertyNames.Connection && Instrument.Connection == Progress.NotConnected ) ) ) // instrument connection failed, stop a "running sequence"
            {
                // Reached when a running injection is tracked and the instrument has either
                // stopped running or lost its connection.
                s_Logger.DebugFormat( "Running sequence stopped from instrument" );
                StopRunningSequence();
            }
            else if( e.PropertyName == InstrumentPropertyNames.Connection )
            {
                // Disconnecting while this sequence is redirected refreshes the whole view. Any
                // other connection change only updates the redirect message and the read-only
                // state.
                if( Instrument != null && 
                    Instrument.Connection == Progress.NotConnected && 
                    SequenceViewHost != null && 
                    Sequence != null && 
                    Sequence.IsRedirected() )
                {
                    RefreshView();
                }
                else
                {
                    UpdateRedirectStatus();
                    ReadOnly = IsReadOnly( Sequence );
                }
            }
        }

        /// <summary>
        /// One-shot wait: once OnlineValuesReady turns true the handler unsubscribes itself, so
        /// parameters are transferred once for each wait started by OnInstrumentPropertyChanged.
        /// </summary>
        private void OnSymbolTablePropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if( e.PropertyName == "OnlineValuesReady" &&
                Instrument.SymbolTable.OnlineValuesReady )
            {
                Instrument.SymbolTable.PropertyChanged -= OnSymbolTablePropertyChanged;
                TransferInstrumentParameters();
            }
        }

        private void OnInstrumentQueueItemsListChanged( object sender, ListChangedEventArgs e )
        {
            if( IsDisposed )
            {
                return;
            }

            if( Sequence != null && Instrument != null )
            {
                // The cached queue item is cleared before InstrumentQueueItem is read below, so
                // the checks work against the changed queue.
                m_InstrumentQueueItem = null;

                // The sequence is no longer running, yet a running injection or monitor is still
                // set. Stopping returns early, so ReadOnly is not recomputed on this path.
                if( IsSequenceRunning == false &&
                    ( RunningInjection != null || m_RunningSequenceHelper.Monitor != null ) )
                {
                    // running sequence has been removed from the queue, stop watching its injections
                    s_Logger.DebugFormat( "Running sequence stopped from queue" );
                    StopRunningSequence();
                    return;
                }
                else if( InstrumentQueueItem == null ||
                    ( InstrumentQueueItem.RunState != SequenceQueueItemState.Running &&
                      InstrumentQueueItem.RunState != SequenceQueueItemState.Preparing ) )
                {
                    UpdateForInstrument();
                }

                ReadOnly = IsReadOnly( Sequence );
            }
        }

        /// <summary>
        /// Takes on the instrument picked by the connection manager. A cancelled connection, or a
        /// control with no sequence, changes nothing.
        /// </summary>
        private void OnInstrumentConnectionCompleted( object sender, AsyncCompletedEventArgs e )
        {
            if( IsDisposed || e.Cancelled || Sequence == null )
            {
                return;
            }

            Instrument = m_InstrumentConnectionManager.SelectedInstrument;
            if( Instrument != null &&
                Instrument.Connection == Progress.Ready )
            {
                // Once the instrument is Ready, parameters are transferred. RunningInjection is
                // taken from the instrument's current injection URI only while the sequence is
                // running, and it stays null when no URI is reported.
                TransferInstrumentParameters();

                if( IsSequenceRunning == false )
                {
                    RunningInjection = null;
                }
                else
                {
                    RunningInjection = Instrument.CurrentInjectionUri != null
                        ? Sequence.GetInjectionFromSequence( Instrument.CurrentInjectionUri )
                        : null;
                }
            }
            else
            {
                // If the connection did not become Ready, the running injection is dropped and the
                // manager's Uri is cleared.
                RunningInjection = null;
                m_InstrumentConnectionManager.Uri = null;
            }

            // After the instrument state is settled, listeners are told about the change, redirect
            // messages and cached state are updated, and the grid is repainted.
            RaiseDataContextChanged( DataContextChangeEventType.InstrumentConnectionCompleted );

            UpdateRedirectStatus();
            UpdateForInstrument();
            ReadOnly = IsReadOnly( Sequence );
            GroupingGrid.Refresh();
        }

        /// <summary>
        /// A reload of preparing injections only needs an asynchronous grid refresh.
        /// </summary>
        private void OnPreparingInjectionsReloaded( object sender, InjectionsChangedEventArgs e )
        {
            s_Logger.DebugFormat( "OnPreparingInjectionsReloaded" );
            if( !IsDisposed && Sequence != null )
            {
                RefreshGridAsync();
            }
        }

        /// <summary>
        /// A started injection that cannot be found in a sequence with unsaved changes triggers the
        /// reinject notice. RunningInjection takes the injection only while the sequence is
        /// running, and may therefore become null.
        /// </summary>
        private void OnStartedInjectionReloaded( object sender, InjectionChangedEventArgs e )
        {
            s_Logger.DebugFormat( "OnStartedInjectionReloaded: {0}", e.InjectionUri );
            if( !IsDisposed && Sequence != null )
            {
                var injection = Sequence.GetInjectionFromSequence( e.InjectionUri );
                if( injection == null && TransactionContext != null && TransactionContext.IsModified( Sequence ) )
                {
                    NotifyReinjectStatus();
                }
                RunningInjection = IsSequenceRunning ? injection : null;
                ReloadSynchronizingInjections();
                RefreshGridAsync();
            }
        }

        /// <summary>
        /// Cached values are reset only for an injection that still exists in this sequence, then
        /// synchronizing injections are queued again and the grid is refreshed.
        /// </summary>
        private void OnFinishedInjectionReloaded( object sender, InjectionChangedEventArgs e )
        {
            s_Logger.DebugFormat( "OnFinishedInjectionReloaded: {0}", e.InjectionUri );
            if( !IsDisposed && Sequence != null )
            {
                var injection = Sequence.GetInjectionFromSequence( e.InjectionUri );
                if( injection != null )
                {
                    ResetInjectionCachedValues( injection );
                }
                ReloadSynchronizingInjections();
                RefreshGridAsync();
            }
        }

        /// <summary>
        /// Used around Sequence.Reload so that events raised during the reload do not reach this
        /// control.
        /// </summary>
        private void RemoveSequenceEventHandlers( ISequence sequence )
        {
            sequence.Committed -= OnSequenceCommitted;
            sequence.DataDisposing -= OnSequenceDataDisposing;
            sequence.DataDisposed -= OnSequenceDataDisposed;
            sequence.PropertyChanged -= OnSequencePropertyChanged;
        }

        /// <summary>
        /// Attaches the Committed, DataDisposing and PropertyChanged handlers to the given
        /// sequence.
        /// </summary>
        private void AddSequenceEventHandlers( ISequence sequence )
        {
            sequence.Committed += OnSequenceCommitted;
            sequence.DataDisposing += OnSequenceDataDisposing;
            sequence.PropertyChanged += OnSequencePropertyChanged;
        }

        /// <summary>
        /// Does nothing outside the console view or without a running sequence reloader; in that
        /// case the callback is never called.
        /// </summary>
        private void LazyReloadInjection( IInjection injection, Func<IInjection, bool> reloadedCallback )
        {
            if( ConsoleView && RunningSequenceReloader != null )
            {
                RunningSequenceReloader.LazyReloadInjection( injection, reloadedCallback );
            }
        }

        /// <summary>
        /// Recomputes HasZeroIdleInjections and decides whether synchronizing injections must be
        /// fetched. The scan stops only once both flags are true; hasSynchronizing is assigned, not
        /// accumulated, so each Running or Preparing injection met replaces the value set by the
        /// previous one.
        /// </summary>
        private void UpdateForInstrument()
        {
            if( IsDisposed || Sequence == null || InjectionList == null || Instrument == null )
            {
                return;
            }

            // update cached values
            bool hasIdle = false;
            bool hasSynchronizing = false;
            // Scanning in reverse finds idle injections, which sit near the end, after only a few
            // items.
            foreach( var injection in InjectionList.Cast<IInjection>().Reverse() ) // work backwards so we usually stop after the first couple
            {
                if( InjectionStatusHelper.TryGetStatus( injection, out InjectionStatus value ) )
                {
                    switch( value )
                    {
                        case InjectionStatus.Idle:
                            hasIdle = true;
                            break;

                        case InjectionStatus.Running:
                            // A Running injection counts as synchronizing when it is not the one
                            // tracked as RunningInjection.
                            hasSynchronizing = injection != RunningInjection;
                            break;

                        case InjectionStatus.Preparing:
                            // A Preparing injection counts as synchronizing when no running
                            // injection is tracked, when the instrument lists no preparing URIs,
                            // or when none of those URIs resolves to this injection.
                            hasSynchronizing = RunningInjection == null ||
                                               Instrument.PreparingInjectionUris == null ||
                                               !Instrument.PreparingInjectionUris.Any( uri => Sequence.GetInjectionFromSequence( uri ) == injection );
                            break;
                    }
                }

                if( hasIdle && hasSynchronizing )
                {
                    break;
                }
            }

            // see if we need to reload any synchronizing injections
            HasZeroIdleInjections = !hasIdle;
            if( hasIdle || hasSynchronizing )
            {
                // Fetching applies only when the instrument is Ready and the queue item downloads
                // to a URI other than this sequence's URL and is not in the Running state.
                if( Instrument != null && 
                    Instrument.Connection == Progress.Ready && 
                    InstrumentQueueItem != null && 
                    InstrumentQueueItem.DownloadUri != null && 
                    !UriHelper.IsUriMatch( InstrumentQueueItem.DownloadUri, Sequence.Url ) && 
                    InstrumentQueueItem.RunState != SequenceQueueItemState.Running )
                {
                    // A queue item that is not running is registered with the online status cache,
                    // which later calls OnOnlineInjectionListStatusUpdated. A running item is
                    // reloaded directly.
                    if( !InstrumentQueueItem.IsRunning )
                    {
                        OnlineInjectionListStatusCache.Instance.Add( InstrumentQueueItem.DownloadUri, Instrument.ApplicationUri );
                    }
                    else
                    {
                        ReloadSynchronizingInjections();
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to cache updates for this queue item's download URI.
        /// </summary>
        private void OnOnlineInjectionListStatusUpdated( object sender, DataEventArgs<Uri> e )
        {
            if( !IsDisposed && InstrumentQueueItem != null && InstrumentQueueItem.DownloadUri != null && UriHelper.IsUriMatch( InstrumentQueueItem.DownloadUri, e.Data ) )
            {
                ReloadSynchronizingInjections();
                RefreshGridAsync();
            }
        }

        /// <summary>
        /// Returns early when this sequence is itself the download target, since there is then no
        /// second list to synchronize from. Every injection that is synchronizing against the
        /// instrument is queued for a lazy reload.
        /// </summary>
        private void ReloadSynchronizingInjections()
        {
            if( IsDisposed ||
                InstrumentQueueItem == null ||
                InstrumentQueueItem.DownloadUri == null ||
                Sequence == null ||
                UriHelper.IsUriMatch( Sequence.Url, InstrumentQueueItem.DownloadUri ) )
            {
                return;
            }

            foreach( var injection in InjectionList )
            {
                if( InjectionStatusHelper.IsSynchronizing( injection, Instrument ) )
                {
                    LazyReloadInjection( injection, SynchronizingInjectionReloadedCallback );
                }
            }
        }

        /// <summary>
        /// Returns true for the tracked running injection, and for a finished or interrupted
        /// injection after its cached values are reset. Returns false for every other injection.
        /// Any exception also gives true.
        /// </summary>
        private bool SynchronizingInjectionReloadedCallback( IInjection injection )
        {
            try
            {
                if( injection == RunningInjection )
                {
                    return true;
                }
                else if( InjectionStatusHelper.IsFinishedOrInterrupted( injection ) )
                {
                    ResetInjectionCachedValues( injection );
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return true;
            }
        }
        
        /// <summary>
        /// Warns when the given index lies after the running injection. Example: running at index
        /// 3, edit at 5 gives a warning, edit at 2 gives none. If RunningInjection is not in the
        /// list, IndexOf gives -1, so any index of 0 or more warns.
        /// </summary>
        private void CheckInconsistentIdleInjections( int injectionIndex )
        {
            if( RunningInjection == null )
            {
                return;
            }

            int runningIndex = InjectionList.IndexOf( RunningInjection );
            if( injectionIndex > runningIndex )
            {
                NotifyInconsistentIdleInjections();
            }
        }

        /// <summary>
        /// The warning is added only while its id is empty, so it appears once. It is cleared when
        /// the control is disposed, there is no host, a cell is being edited, or no injection is
        /// running.
        /// </summary>
        private void NotifyInconsistentIdleInjections()
        {
            if( !m_Disposed && SequenceViewHost != null && !GroupingGrid.TableControl.CurrentCell.IsEditing && RunningInjection != null )
            {
                if( m_InconsistentIdleInjectionsMessageId == Guid.Empty )
                {
                    m_InconsistentIdleInjectionsMessageId = AddMessage( m_InconsistentIdleInjectionsMessageId, Resources.InconsistentIdleInjectionsWarningText, MessageImportance.Normal );
                }
            }
            else
            {
                m_InconsistentIdleInjectionsMessageId = ClearMessage( m_InconsistentIdleInjectionsMessageId );
            }
        }
        
        /// <summary>
        /// Mirrors the saveable state's notification text into the message bar: non-empty text adds
        /// or updates the message, and empty text clears it.
        /// </summary>
        private void UpdateLockStatus()
        {
            if( m_Disposed ||
                SequenceViewHost == null ||
                !SequenceViewHost.AllowMessages ||
                TransactionContext == null )
            {
                return;
            }

            if( !String.IsNullOrEmpty( TransactionContext.SaveableState.NotificationBarMessage ) )
            {
                m_LockStatusMessageId = AddMessage( m_LockStatusMessageId,
                                                    TransactionContext.SaveableState.NotificationBarMessage,
                                                    MessageImportance.Normal );
            }
            else
            {
                m_LockStatusMessageId = ClearMessage( m_LockStatusMessageId );
            }
        }

        /// <summary>
        /// Without redirect info nothing changes. The retry link form is used when redirection is
        /// required or when the sequence is no longer in the instrument queue. When none of the
        /// three branches match, any existing message is left in place.
        /// </summary>
        private void UpdateRedirectStatus()
        {
            if( m_Disposed ||
                SequenceViewHost == null ||
                !SequenceViewHost.AllowMessages ||
                Sequence == null ||
                !Sequence.TryGetRedirectInfo( out IRedirectInfo redirectInfo ) )
            {
                return;
            }

            if( redirectInfo.RequiresRedirection() )
            {
                // Builds the message text, then a link that wraps the retry text and carries
                // s_ReloadWorkingSequenceLinkId as its id.
                string reason = String.Format( "{0} <link id={2}>{1}</link>",
                                               Resources.RedirectStatusMessage,
                                               Resources.RetryWorkingSequenceText,
                                               s_ReloadWorkingSequenceLinkId );
                m_RedirectStatusMessageId = AddMessage( m_RedirectStatusMessageId, reason, MessageImportance.Normal );
            }
            else if( redirectInfo.RedirectUrl != null && Instrument != null && Instrument.Connection == Progress.NotConnected )
            {
                string reason = Resources.RedirectStatusMessage;
                // While disconnected the plain message is shown without the retry link.
                m_RedirectStatusMessageId = AddMessage( m_RedirectStatusMessageId, reason, MessageImportance.Normal );
            }
            else if( redirectInfo.RedirectUrl != null && Instrument != null && Instrument.QueueItemsReady )
            {
                if( !Instrument.QueueItems.Any( item => UriHelper.IsUriMatch( item.SequenceUri, Sequence.Url ) ) )
                {
                    string reason = String.Format( "{0} <link id={2}>{1}</link>",
                                                   Resources.RedirectStatusMessage,
                                                   Resources.RetryWorkingSequenceText,
                                                   s_ReloadWorkingSequenceLinkId );
                    m_RedirectStatusMessageId = AddMessage( m_RedirectStatusMessageId, reason, MessageImportance.Normal );
                }
                else
                {
                    m_RedirectStatusMessageId = ClearMessage( m_RedirectStatusMessageId );
                }
            }
        }

        /// <summary>
        /// Skipped while the host is closing or missing. Every tracked message id is cleared and
        /// reset to Guid.Empty.
        /// </summary>
        private void ClearAllMessages()
        {
            if( SequenceViewHost == null || SequenceViewHost.IsClosing )
            {
                return;
            }

            m_InconsistentIdleInjectionsMessageId = ClearMessage( m_InconsistentIdleInjectionsMessageId );
            m_LockStatusMessageId = ClearMessage( m_LockStatusMessageId );
            m_RedirectStatusMessageId = ClearMessage( m_RedirectStatusMessageId );
            m_InconsistentReportValuesMessageId = ClearMessage( m_InconsistentReportValuesMessageId );
            m_ReinjectStatusMessageId = ClearMessage( m_ReinjectStatusMessageId );
            m_InjectVolumeMismatchMessageId = ClearMessage( m_InjectVolumeMismatchMessageId );
        }

        /// <summary>
        /// Always returns Guid.Empty, so callers can write the result back and mark the message as
        /// gone. The host is called only when it actually holds that id.
        /// </summary>
        private Guid ClearMessage( Guid messageId )
        {
            if( SequenceViewHost != null && SequenceViewHost.ContainsMessage( messageId ) )
            {
                SequenceViewHost.ClearMessage( messageId );
            }
            return Guid.Empty;
        }
    }
}
