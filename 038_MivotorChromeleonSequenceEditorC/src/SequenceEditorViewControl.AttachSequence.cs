/*
 * Handles the sequence editor's notification messages and link clicks, attaching and detaching a
 * sequence, deferred reassignment and refresh, and per-cell grid styling. AttachSequence takes the
 * sequence's transaction context, can reload externally changed items, wires event handlers and
 * loads injections and columns. If that fails, DetachSequence undoes the attach and either the
 * original sequence is selected or the error is recorded. StopRunningSequence sets Sequence to
 * null and posts ReassignSequence through m_AsyncInvoker, which reattaches only while Sequence is
 * still null. The Customize methods set read-only state, colors, tips and text on single grid
 * cells from the record's values.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Transactions;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery;
using Mivotor.Chromeleon.Functionality;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, ICommandContext, ISymbolValueWatcher, IDataContext
    {
        #region Event handling methods

        /// <summary>
        /// Returns the id under which the text is shown. An existing message with identical text
        /// keeps its id. Otherwise any old message is cleared and the host's new id is returned, so
        /// callers must store the result. Example: same text gives back the same id, new text gives
        /// a fresh id.
        /// </summary>
        private Guid AddMessage(Guid messageId, string message, MessageImportance importance)
        {
            NotificationItem messageItem = SequenceViewHost.ContainsMessage(messageId)
                ? SequenceViewHost.GetMessage(messageId) : null;
            // A missing message or changed text both go through the replace path; string.Equals
            // compares ordinally, so a case-only change also counts as new text.
            if (messageItem == null || !string.Equals(messageItem.Message, message))
            {
                if(messageItem != null)
                {
                    SequenceViewHost.ClearMessage(messageId);
                }
                messageId = SequenceViewHost.AddMessage(message, importance);
            }
            return messageId;
        }

        /// <summary>
        /// Dispatches on the pair of link id and message id, so a link reacts only on the message
        /// it belongs to; three cases are handled and any other pair is ignored.
        /// </summary>
        private void OnMessageNotificationLinkClicked(object sender, NotificationLinkClickedEventArgs e)
        {
            if (e.LinkId == "ReloadStaleData" && Sequence != null
                && (e.MessageId == m_LockStatusMessageId
                    || e.MessageId == m_ReinjectStatusMessageId))
            {
                // Captured before RefreshView so the rollback below acts on the sequence shown
                // when the link was clicked, whatever Sequence holds after the refresh.
                ISequence sequence = Sequence;
                RefreshView();

                if (sequence != null)
                {
                    try
                    {
                        // Errors are reported rather than rethrown, so the click handler itself
                        // never throws from the rollback.
                        DataTransactionContext.RollbackAllItems(sequence);
                    }
                    catch (Exception exp)
                    {
                        ChromeleonExceptionHandler.ReportError(exp);
                    }
                }
            }
            else if (e.MessageId == m_RedirectStatusMessageId && e.LinkId == s_ReloadWorkingSequenceLinkId)
            {
                ReloadWorkingSequence();
            }
            else if (e.MessageId == m_InjectVolumeMismatchMessageId && e.LinkId == s_InjectTypeMismatchUpdateLinkId
                && Instrument != null && Sequence != null)
            {
                // The mismatch message is cleared only after the fix has been applied to the
                // current instrument and sequence.
                FixInjectionVolumeType();
                ClearMessage(m_InjectVolumeMismatchMessageId);
            }
        }

        /// <summary>
        /// Offers to drop a redirect only when the sequence is redirected, the instrument queue is
        /// ready, the sequence is not in the queue and the redirect target no longer exists in the
        /// item cache. The view is refreshed unless the user cancels or an error occurs, and never
        /// while the transaction context holds changes.
        /// </summary>
        private void ReloadWorkingSequence()
        {
            bool refreshViewOnCancel = true;
            if (Sequence != null && Sequence.RedirectInfo != null && Sequence.RedirectInfo.RedirectUrl != null
                && Instrument != null && Instrument.QueueItemsReady)
            {
                // Queue entries are matched by URI through UriHelper.IsUriMatch rather than by
                // reference.
                var itemNotInTheQueue = !Instrument.QueueItems.Any(item => UriHelper.IsUriMatch(item.SequenceUri, Sequence.Url));
                if (itemNotInTheQueue)
                {
                    try
                    {
                        if (!ItemCache.Exists(Sequence.RedirectInfo.RedirectUrl))
                        {
                            var result = MessageBox.Show(FindForm(),
                                Resources.RemoveRedirectionText,
                                Application.ProductName,
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1);
                            if (result == DialogResult.OK)
                            {
                                // Read before the redirect fields below are cleared, so it
                                // reflects only the state the user already had.
                                bool wasSequenceChanged = TransactionContext.SaveableState.State == ModificationState.Changed;
                                Sequence.RedirectInfo.OriginalUrl = null;
                                Sequence.RedirectInfo.RedirectUrl = null;
                                Sequence.RedirectInfo.User = null;

                                // Saves automatically only when nothing was pending, so clearing
                                // the redirect is never bundled into a save of the user's own
                                // unsaved edits.
                                if (!wasSequenceChanged)
                                {
                                    // ReSharper disable once RedundantArgumentDefaultValue
                                    TransactionContext.DoSaveAll(false, this);
                                }
                            }
                            else
                            {
                                refreshViewOnCancel = false;
                            }
                        }
                    }
                    catch
                    {
                        // Any exception in the redirect handling suppresses the refresh instead of
                        // propagating.
                        refreshViewOnCancel = false;
                    }
                }
            }
            if (refreshViewOnCancel)
            {
                // A null transaction context counts as unchanged, so the view still refreshes.
                if (TransactionContext == null || TransactionContext.SaveableState.State != ModificationState.Changed)
                {
                    RefreshView();
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears the running injection and its cached values, then rebinds the view to a fresh
        /// copy of the sequence. This happens only if an injection was running or a monitor
        /// existed.
        /// </summary>
        private void StopRunningSequence()
        {
            IInjection runningInjection = RunningInjection;
            // Evaluated before RunningInjection is cleared, because it depends on the old value.
            bool updateView = runningInjection != null || m_RunningSequenceHelper.Monitor != null;
            RunningInjection = null;
            if (runningInjection != null)
            {
                ResetInjectionCachedValues(runningInjection);
            }

            if (updateView && Sequence != null && SequenceViewHost != null)
            {
                ISequence sequence = Sequence;

                try
                {
                    // Handlers are removed before Reload so that change events raised during the
                    // reload do not reach this view.
                    if (sequence.HasChangedExternally())
                    {
                        SetSequenceReloading(sequence, true);
                        RemoveSequenceEventHandlers(sequence);
                        sequence.Reload();
                    }

                    // Make sure to set Sequence=null in this method before we call
                    // ReassignSequenceAsync
                    Sequence = null;

                    // Reassignment runs later through m_AsyncInvoker; ReassignSequence proceeds
                    // only if Sequence is still null at that time.
                    ReassignSequenceAsync(sequence.Url);
                }
                catch
                {
                    // Only the console view reacts to a failure by clearing and refreshing; other
                    // hosts swallow the exception.
                    if (SequenceViewHost is SequenceEditorConsoleView)
                    {
                        Sequence = null;
                        RefreshView();
                        return;
                    }
                }
                finally
                {
                    // Runs on every path, including the early return, so the reloading flag never
                    // stays set.
                    SetSequenceReloading(sequence, false);
                }
            }
        }

        /// <summary>
        /// Builds the names for a method column's drop-down from m_MethodsAvailable. In the console
        /// view, the processing and instrument method columns get a create entry first. Example:
        /// methods A and B in the processing column give [create entry, A, B].
        /// </summary>
        private IList<string> GetMethodNames(string columnName)
        {
            var names = new List<string>();
            System.Collections.IList methods = m_MethodsAvailable[columnName];
            foreach (IDataItem method in methods)
            {
                names.Add(method.Name);
            }
            if (ConsoleView)
            {
                if (columnName == ColumnsSetupMixin.ColumnNameProcessingMethod)
                {
                    names.Insert(0, Resources.CreateProcessingMethod);
                }
                else if (columnName == ColumnsSetupMixin.ColumnNameInstrumentMethod)
                {
                    names.Insert(0, Resources.CreateInstrumentMethod);
                }
            }
            return names;
        }

        private void OnDetectorSelect(object sender, EventArgs e)
        {
            var item = sender as ToolStripDropDownItem;

            GridCurrentCell currentGridCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            // A negative source index means the current row is not a data record, and then no
            // frame is opened.
            int currentIndex = RowIndexToSourceIndex(currentGridCell.RowIndex);
            if (currentIndex >= 0)
            {
                // The channel name is taken from the clicked menu item's text.
                string displayChannelName = Mivotor.Chromeleon.Functionality.DataItemUtilities.ChannelHelpers.GetChannelName(item.Text);

                SequenceEditorHelper.TryOpenDataPresentationFrame(InjectionList[currentIndex], displayChannelName);
            }
        }

        private void OnCompareClick(object sender, EventArgs e)
        {
            var item = sender as ToolStripDropDownItem;
            // The menu item's Tag carries the injections to compare against the current one.
            var chromatogramBaseList = item.Tag as IList<IInjection>;
            GridCurrentCell currentGridCell = GroupingGrid.TableControl.GetNestedCurrentCell();
            int currentIndex = RowIndexToSourceIndex(currentGridCell.RowIndex);

            string displayChannelName = Mivotor.Chromeleon.Functionality.DataItemUtilities.ChannelHelpers.GetChannelName(item.Text);

            SequenceEditorHelper.TryOpenInjectionsComparePresentationFrame(InjectionList[currentIndex], chromatogramBaseList, displayChannelName);

        }

        private void ReassignSequenceAsync(Uri sequenceUri)
        {
            // Posts under a fixed action id; DetachSequence clears m_AsyncInvoker, which drops a
            // reassignment still pending.
            m_AsyncInvoker.Post(AsyncInvoker.ActionId.ReassignSequence, () => ReassignSequence(sequenceUri));
        }

        /// <summary>
        /// Rebinds the view to the cached sequence for the URI. It does so only if the control is
        /// alive, no sequence is attached and the host is absent or still selects that sequence
        /// without closing.
        /// </summary>
        private void ReassignSequence(Uri sequenceUri)
        {
            ISequence sequence;
            if (!IsDisposed && sequenceUri != null && Sequence == null &&
                ItemCache.TryGetItem<ISequence>(sequenceUri, out sequence) && sequence != null)
            {
                // The sequence can be closed while this is being called.
                if (SequenceViewHost == null ||
                    (!SequenceViewHost.IsClosing && SequenceViewHost.SelectedSequence == sequence))
                {
                    try
                    {
                        SetSequenceReloading(sequence, true);
                        // The selected channel is read before Sequence is set and written back
                        // afterwards, keeping the user's channel across the reassignment.
                        string channelName = SelectedChannel;
                        Sequence = sequence;
                        SelectedChannel = channelName;

                    }
                    catch
                    {
                        // Only the console view refreshes and stops on failure; otherwise the
                        // exception is swallowed and the grid refresh below still runs.
                        if (SequenceViewHost is SequenceEditorConsoleView)
                        {
                            RefreshView();
                            return;
                        }
                    }
                    finally
                    {
                        SetSequenceReloading(sequence, false);
                    }

                    RefreshGrid();
                }
            }
        }

        /// <summary>
        /// Moves the current cell and scrolls it into view, and does nothing when there are no
        /// injections. A negative row or column falls back to the first unsorted record at column
        /// 1.
        /// </summary>
        private void SelectCell(int rowIndex, int colIndex)
        {
            if (InjectionList != null && InjectionList.Count > 0)
            {
                if (rowIndex < 0 || colIndex < 0)
                {
                    Record firstRecord = GroupingGrid.Table.UnsortedRecords[0];
                    rowIndex = firstRecord.GetRowIndex();
                    colIndex = 1;
                }

                GroupingGrid.TableControl.CurrentCell.MoveTo(GridRangeInfo.Cell(rowIndex, colIndex), GridSetCurrentCellOptions.ScrollInView);
            }
        }

        /// <summary>
        /// Read-only when there is no transaction context, when imported results are shown, or when
        /// the sequence itself reports read-only for the current instrument and queue item.
        /// </summary>
        private bool IsReadOnly(ISequence sequence)
        {
            return TransactionContext == null || sequence.DisplayingImportedResults || sequence.IsReadOnly(Instrument, InstrumentQueueItem);
        }

        /// <summary>
        /// Selection is deferred with BeginInvoke and rechecks disposal and host when it runs,
        /// since the control can be torn down in between; an URL missing from the cache does
        /// nothing.
        /// </summary>
        private void SelectOriginalSequence(Uri originalUrl)
        {
            IDataItem dataItem;

            if (SequenceViewHost != null &&
                ItemCache.TryGetItem(originalUrl, out dataItem))
            {
                // A cached item that is not an ISequence yields null here, and null is then
                // assigned as the selection.
                var originalSequence = dataItem as ISequence;
                BeginInvoke(new Action(() =>
                {
                    if (!IsDisposed && SequenceViewHost != null)
                    {
                        SequenceViewHost.SelectedSequence = originalSequence;
                    }
                }));
            }
        }

        /// <summary>
        /// Undoes AttachSequence and resets instrument, menu and grid state; it also runs for a
        /// null sequence, skipping only the per-sequence steps.
        /// </summary>
        private void DetachSequence(ISequence sequence)
        {
            // Cleared first so a queued reassignment or grid refresh cannot run against the state
            // being torn down.
            m_AsyncInvoker.Clear();

            ResetOnlineInjectionListStatusCache();

            UnsubscribeLayoutEvents();

            ClearAllMessages();

            m_RunningSequenceHelper.StopMonitoring();

            RunningSequenceReloader = null;

            DemoteInjectionTasks(sequence, string.Empty);

            m_RunningInjection = null;
            Instrument = null;
            m_InstrumentConnectionManager.CancelConnect();
            m_InstrumentConnectionManager.Uri = null;
            m_ChromatogramChannelsContextMenu.Items.Clear();

            if (sequence != null)
            {
                if (ShowGroupDropArea)
                {
                    // Grouped columns are saved only while the group drop area is shown; filters
                    // are cleared and the bar hidden before handlers are removed.
                    SaveGroupedColumns();
                }
                if (ShowFilterBar)
                {
                    ClearFilters();
                    ShowFilterBar = false;
                }

                RemoveSequenceEventHandlers(sequence);
            }

            // The grid's data source is released before the lists and context it displays are
            // nulled.
            GroupingGrid.DataSource = null;
            CustomFields = null;
            ViewLayout = null;
            InjectionList = null;
            TransactionContext = null;
            PositionEnumeration = null;
            m_InjectVolumeType = null;
            m_MethodsAvailable.Clear();
        }

        /// <summary>
        /// Only in the console view with injections and an instrument: true when no injection is
        /// idle, and also true for an empty list.
        /// </summary>
        private void CheckIdleInjections()
        {
            if (ConsoleView && InjectionList != null && Instrument != null)
            {
                HasZeroIdleInjections = InjectionList.Cast<IInjection>().Reverse().All(injection => !injection.IsIdle());
            }
        }

        /// <summary>
        /// Binds the view to a sequence and does nothing for null. On any failure, the partial
        /// attach is undone and the outcome is recorded in SequenceException.
        /// </summary>
        private void AttachSequence(ISequence sequence)
        {
            if (sequence != null)
            {
                TransactionContext = DataTransactionContext.GetTxContext(sequence);

                try
                {
                    // Stale items are reloaded only when this is the sole open of the sequence and
                    // its context is unmodified, so no pending edits sit on the items being
                    // reloaded.
                    bool reloadChangedStaleItems = !ReadOnlyAlways && !IsSequenceReloading(sequence)
                                                   && TransactionContext != null && DataTransactionContext.OpenCount(sequence) == 1 && !DataTransactionContext.IsTransactionContextModified(sequence);
                    if (reloadChangedStaleItems)
                    {
                        ReloadExternallyChangedItems(sequence);
                    }

                    CheckIdleInjections();

                    AddSequenceEventHandlers(sequence);

                    // Plot styles are reset before the new injection list is bound.
                    ChromatogramPlotCellModel.ResetPlotStyles();
                    InjectionList = sequence.Injections;
                    // Columns are set up only when the sequence has an injection list; without one
                    // CustomFields keeps its value.
                    if (InjectionList != null)
                    {
                        CustomFields = InjectionList.CustomFields;
                        SetUpColumns();
                    }
                    SelectedChannel = SequenceEditorHelper.GetDefaultChannelName(sequence);
                    SetInjectVolumeType(Instrument, sequence);
                }
                catch (Exception e)
                {
                    // Detaching first undoes whatever the try block had already wired before the
                    // failure.
                    DetachSequence(sequence);

                    // If a Sequence is a write-time redirect Sequence and the Redirect has been abandoned in Chromeleon Console,
                    // open the original Sequence instead.
                    if (SequenceViewHost != null && sequence.RedirectInfo != null
                        && sequence.RedirectInfo.OriginalUrl != null)
                    {
                        SelectOriginalSequence(sequence.RedirectInfo.OriginalUrl);
                        // A redirect to an abandoned sequence is recorded as an abort and not
                        // reported, because the original sequence is selected instead.
                        SequenceException = new SequenceEditorAbortException();
                    }
                    else
                    {
                        ChromeleonExceptionHandler.ReportError(e);
                        SequenceException = e;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads all out of date sequence items externally changed if needed.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        private void ReloadExternallyChangedItems(ISequence sequence)
        {
            // Compares the sequence and all its children; if any changed externally, the whole
            // sequence is reloaded. The reloading flag is set only around an actual reload, and
            // the finally clears it even when Reload throws; the exception then reaches the
            // caller.
            bool reloaded = false;
            try
            {
                reloaded = new List<IDataItem>(sequence.Children) { sequence }.HaveChangedExternally().Any();
                if (reloaded)
                {
                    SetSequenceReloading(sequence, true);
                    sequence.Reload();
                }
            }
            finally
            {
                if (reloaded)
                {
                    SetSequenceReloading(sequence, false);
                }
            }
        }

        /// <summary>
        /// Posts nothing without a sequence; the posted action refreshes the grid and then the rack
        /// view.
        /// </summary>
        private void RefreshGridAsync()
        {
            if (Sequence != null)
            {
                m_AsyncInvoker.Post(AsyncInvoker.ActionId.RefreshGrid, () =>
                {
                    RefreshGrid();
                    m_InjectionRackView.RefreshRackView();
                });
            }
        }

        private void RefreshGrid()
        {
            // Skipped once the control is disposed, since it can run from a posted action after
            // teardown.
            if (!IsDisposed && Sequence != null)
            {
                if (InjectionList != null)
                {
                    // Only idle injections, other than the running one, lose their
                    // cached plots and report values. Finished results keep their cache, and
                    // injections whose status cannot be read are skipped.
                    var pendingInjections = InjectionList.Cast<IInjection>().Where(injection =>
                    {
                        InjectionStatus status;
                        return !ReferenceEquals(injection, RunningInjection)
                               &&
                               injection.TryGetStatus(out status) &&
                               status == InjectionStatus.Idle;
                    }).ToList();

                    ChromatogramPlotCache.RemovePlotImages(pendingInjections);
                    ReportColumnCache.RemoveReportValues(pendingInjections);
                }

                // Marking the table dirty makes the following Refresh rebuild the records from the
                // data source.
                if (!GroupingGrid.Table.TableDirty)
                {
                    GroupingGrid.Table.TableDirty = true;
                }
                GroupingGrid.Refresh();
                // Injection tasks and read-only state are recomputed after every refresh, because
                // status changes can alter both.
                AddInjectionTasks();
                ReadOnly = IsReadOnly(Sequence);
            }
        }

        /// <summary>
        /// Only finished or interrupted injections can become read-only here; all other statuses
        /// are editable. The cell locks if the user lacks the ModifyFinishedInjectionStatus
        /// privilege and raw data exists, if lock policy is on and the injection is locked, or if
        /// the sequence is imported. Example: no privilege but no raw data, unlocked, not imported
        /// gives editable.
        /// </summary>
        private void CustomizeStatusCell(GridTableCellStyleInfoEventArgs e)
        {
            if (e.TableCellIdentity.DisplayElement.ParentRecord != null)
            {
                var injection = e.TableCellIdentity.DisplayElement.ParentRecord.GetData() as IInjection;
                if (injection != null)
                {
                    GridTableCellStyleInfo style = e.Style;
                    style.ReadOnly = injection.IsFinishedOrInterrupted() ?
                            !SequenceHasPrivilege("ModifyFinishedInjectionStatus") && CopyPasteMixin.HasRawData(injection.Url)
                            || LogonData.GlobalPolicies.EnableLockInjections && injection.SingleInjectionLocked 
                            || Sequence.Imported : false;
                }
            }
        }

        /// <summary>
        /// Editable only while the record's status value is 0; a missing status leaves the style
        /// unchanged.
        /// </summary>
        private static void CustomizeInjectionMethodCell(GridTableCellStyleInfoEventArgs e)
        {
            var status = GetCellValuePerRecord<NumericValue>(e.TableCellIdentity, ColumnsSetupMixin.ColumnNameStatus);
            if (status != null)
            {
                e.Style.ReadOnly = !((int)status.Value.Value == 0);
            }
        }

        private void CustomizeInjectionNameCell(GridTableCellStyleInfoEventArgs e)
        {
            // A source index outside the list, such as -1, leaves the image unset.
            int recordIndex = e.TableCellIdentity.DisplayElement.ParentRecord.GetSourceIndex();
            if (recordIndex >= 0 && recordIndex < InjectionList.Count)
            {
                e.Style.ImageIndex = ContainedObjectType.GetNormalImageIndex(InjectionList[recordIndex]);
            }
        }

        /// <summary>
        /// Starts from m_InjectVolumeType and, if the field allows fewer digits, builds an equal
        /// type with the field's digits. Example: type 3 digits, field 1 digit gives a 1-digit
        /// type. With field digits of 3 or more the type is kept, and the tip adds the device
        /// precision note unless it is the field's own type.
        /// </summary>
        private void CustomizeInjectionVolumeCell(GridTableCellStyleInfoEventArgs e)
        {
            ITypeNumeric type = m_InjectVolumeType;
            IField field = InjectionList.Fields[ColumnsSetupMixin.ColumnNameInjectVolume];
            var typeNumeric = field.TypeDefinitionCollection.First().Value as ITypeNumeric;

            if (typeNumeric.Digits < type.Digits)
            {
                type = new TypeNumeric(m_InjectVolumeType.Range, m_InjectVolumeType.Default,
                    typeNumeric.Digits, m_InjectVolumeType.DefaultUnit, m_InjectVolumeType.DiscreteValues,
                    m_InjectVolumeType.AllowNullValue, m_InjectVolumeType.IsValueReadOnly);
            }
            e.Style.CellTipText = TypeSystemToolTipHelper.GenerateTypeSystemToolTip(field, type)
                + (!ReferenceEquals(type, typeNumeric) && typeNumeric.Digits >= m_InjectVolumeType.Digits
                ? Environment.NewLine + ColumnTipText.PrecisionDeterminedByDevice : string.Empty);

            double? outVal;
            // A parsed value is rewritten in the type's format; a NullString error formats the
            // parsed output; other parse errors leave the text as typed.
            ParseResult result = type.TryParse(e.Style.Text, out outVal, FormatInfo.DefaultFormat);
            if (result.Success)
            {
                // Normalize value according to type
                e.Style.Text = type.Format(e.Style.Text, FormatInfo.DefaultFormat);
            } else
            {
                if (result.Error == ParseError.NullString)
                {
                    e.Style.Text = type.Format(outVal, FormatInfo.DefaultFormat);
                }
            }
        }

        /// <summary>
        /// The add-new row is shown read-only and tinted, so records cannot be created from it.
        /// </summary>
        private static void CustomizeAddNewRecord(GridTableCellStyleInfoEventArgs e)
        {
            e.Style.ReadOnly = true;
            e.Style.BackColor = Color.AliceBlue;
        }

        private void CustomizeFrozenColumnLine(GridTableCellStyleInfoEventArgs e)
        {
            // The freeze line is drawn only on record cells and never on summary field cells.
            if (e.TableCellIdentity.TableCellType != GridTableCellType.SummaryFieldCell &&
                e.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Record)
                e.Style.Borders.Right = m_ColumnFreezeLine;
        }

        /// <summary>
        /// Uses an exclusive list when the value's type helper asks for typing in the editor, and
        /// an editable combo otherwise; without a helper the existing style stays. The style is
        /// written only when it differs.
        /// </summary>
        private void CustomizeDropDownStyle(GridTableCellStyleInfoEventArgs e)
        {
            IValue currentValue = ColumnsSetupMixin.GetCurrentTypedValue(this, e.TableCellIdentity.RowIndex, e.TableCellIdentity.ColIndex);
            if (currentValue != null)
            {
                GridDropDownStyle dropDownStyle = e.Style.DropDownStyle;
                if (currentValue.ChromeleonType.UserInterfaceHelper != null)
                {
                    dropDownStyle = currentValue.ChromeleonType.UserInterfaceHelper.UseTypeInEditor ? GridDropDownStyle.Exclusive : GridDropDownStyle.Editable;
                }

                if (e.Style.DropDownStyle != dropDownStyle)
                {
                    e.Style.DropDownStyle = dropDownStyle;
                }

                if (e.Style.DropDownStyle == GridDropDownStyle.Exclusive)
                {
                    // AutoCompleteInEditMode isn't applied unless DropDownStyle is changed manually
                    // because AlwaysActiveCaption changes first
                    e.Style.AutoCompleteInEditMode = GridComboSelectionOptions.None;
                }
            }
        }

        /// <summary>
        /// Editable only when the injection type uses levels, a processing method is set and the
        /// view is not read-only. Unsupported cells are greyed out. Example: a level-using type
        /// with an empty method is grey and read-only.
        /// </summary>
        private void CustomizeConcentrationLevelCell(GridTableCellStyleInfoEventArgs e)
        {
            bool supportsLevels = false;
            var injectionType = GetCellValuePerRecord<NumericValue>(e.TableCellIdentity, ColumnsSetupMixin.ColumnNameInjectionType);
            if (injectionType != null)
            {
                var value = (SampleType)(int)injectionType.Value.Value;
                supportsLevels = SequenceEditorHelper.InjectionTypeUsesLevels(value);
            }

            if (supportsLevels)
            {
                var method = GetCellValuePerRecord<StringValue>(e.TableCellIdentity, ColumnsSetupMixin.ColumnNameProcessingMethod);
                supportsLevels = method != null && !string.IsNullOrEmpty(method.Value);
            }

            if (!supportsLevels)
            {
                e.Style.BackColor = Color.LightGray;
            }

            // A read-only view locks the cell even when levels apply, but the grey background
            // marks only unsupported levels.
            e.Style.ReadOnly = !supportsLevels || ReadOnly;
        }

        #endregion

    }
}
