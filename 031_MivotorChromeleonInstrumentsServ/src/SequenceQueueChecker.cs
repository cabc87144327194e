/*
 * Runs ready-checks for an instrument's sequence queue, for single sequences, for SmartX
 * operations and for the emergency method. It turns each item into instrument server messages and
 * sends them through the queue's data-to-preflight dispatcher. Each public entry point sets the
 * preflight type, sends an opening message, then the check payloads, then a closing command. When
 * a step inside its main try block throws, a CancelPreflight message is sent before the exception
 * is rethrown. Most problems in single queue items are sent as ready-check result messages instead
 * of thrown, so the stream continues with the next item. The instrument status, symbol table and
 * serialized user data are fetched lazily and cached per checker, and drive roots already checked
 * for free space are remembered across items.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    // System
    using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
    using Mivotor.InstrumentServerInterfaces;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    // 3rd party
    using log4net;

    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
    using Mivotor.Chromeleon.Common.UserManagement.Core;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Exceptions;
    using Mivotor.Chromeleon.Instruments.Server.Bridge;
    using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// One checker serves one ready-check run: its cached values and the list of checked drive
    /// roots are not reset between calls.
    /// </summary>
    internal class SequenceQueueChecker
    {
        /// <summary>
        /// Shared by all instances; errors from SmartX checks, emergency method checks, item checks
        /// and completion operations are written here.
        /// </summary>
        private static ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(SequenceQueueChecker)));

        /// <summary>
        /// Source of the instrument name and data, the emergency method, the running flag, the run
        /// id and the completion operation used in the messages.
        /// </summary>
        private readonly InstrumentServerQueue m_Queue;
        /// <summary>
        /// Starts as None; each entry point overwrites it before building any parameter object, so
        /// every message of one run carries the same preflight type.
        /// </summary>
        private PreflightType m_PreflightType;

        /// <summary>
        /// Filled on first read of Instrument; stays null until the queue returns a value.
        /// </summary>
        private InstrumentStatus m_Instrument;
        /// <summary>
        /// Filled on first read of SymbolTable, and only when the instrument has a bridge.
        /// </summary>
        private ISymbolTable m_SymbolTable;

        #region OptimizedStart
        // List of queue items used in this ready-check
        private readonly IList<SequenceQueueItem> m_Items;
        // User info used for the ready-check
        private string m_SerializedUserTransferData;
        /// <summary>
        /// Never null after construction: the constructor rejects a null value.
        /// </summary>
        private readonly LogonUserData m_UserData;
        /// <summary>
        /// Copied from the queue once at construction; every message this class builds goes out
        /// through this dispatcher.
        /// </summary>
        private DataThreadToPreflightDispatcher m_DataToPreflightDispatcher;
        // Root paths of raw data folders done by this ready-check
        private readonly List<string> m_CheckedRawDataRootPaths;
        #endregion

        /// <summary>
        /// Validates both arguments and starts with PreflightType.None; this overload leaves
        /// m_Items null, so queue start, BeginReadyCheckMessage and ShutdownBaseMethod need the
        /// other overload, which supplies the items.
        /// </summary>
        public SequenceQueueChecker(InstrumentServerQueue queue, LogonUserData userData)
        {
            if (queue == null)
            {
                throw new ArgumentNullException("queue");
            }
            if (userData == null)
            {
                throw new ArgumentNullException("userData");
            }

            this.m_Queue = queue;
            this.m_PreflightType = PreflightType.None;

            this.m_UserData = userData;
            this.m_DataToPreflightDispatcher = queue.DataToPreflightDispatcher;
            this.m_CheckedRawDataRootPaths = new List<string>();
        }

        /// <summary>
        /// Builds the logon user data from the serialized string through the chained constructor,
        /// then keeps that same string so SerializedUserTransferData returns it as given instead of
        /// serializing again. A null item list throws only after the chained constructor has run.
        /// </summary>
        public SequenceQueueChecker(InstrumentServerQueue queue, IList<SequenceQueueItem> queueItems, string serializedUserTransferData) :
          this(queue, WcfRequestDispatcher.CreateLogonUserData(serializedUserTransferData))
        {
            if (queueItems == null)
            {
                throw new ArgumentNullException("queueItems");
            }
            this.m_Items = queueItems;
            this.m_SerializedUserTransferData = serializedUserTransferData;
            this.m_CheckedRawDataRootPaths = new List<string>();
        }

        public string InstrumentName
        {
            get { return this.m_Queue.InstrumentName; }
        }

        public InstrumentData InstrumentData
        {
            get { return this.m_Queue.InstrumentData; }
        }

        /// <summary>
        /// Entry points set this before sending; a value set from outside is replaced as soon as
        /// one of them runs.
        /// </summary>
        public PreflightType PreflightType
        {
            get { return this.m_PreflightType; }

            set
            {
                this.m_PreflightType = value;
            }
        }

        #region InstrumentControl

        internal IEnumerable<IAccessControlEntry> AccessControlList
        {
            get { return this.InstrumentData.AccessControlList; }
        }

        #endregion

        #region InstrumentMethodAndSymbols

        /// <summary>
        /// Cached after the first non-null value from the queue; while the queue returns null,
        /// every read asks the queue again.
        /// </summary>
        internal InstrumentStatus Instrument
        {
            get
            {
                if (this.m_Instrument == null)
                {
                    this.m_Instrument = this.m_Queue.Instrument;
                }
                return this.m_Instrument;
            }
        }

        /// <summary>
        /// Compiled from the instrument only when it has a bridge; without one this stays null and
        /// each read tries again, so parameter objects then get a null symbol table.
        /// </summary>
        internal ISymbolTable SymbolTable
        {
            get
            {
                if (this.m_SymbolTable == null && this.Instrument.InstrumentBridge != null)
                {
                    this.m_SymbolTable = InstrumentMethodCompiler.CreateSymbolTable(this.Instrument);
                }
                return this.m_SymbolTable;
            }
        }
        #endregion

        #region UserData

        /// <summary>
        /// Returns the string given to the second constructor; otherwise serializes the user data
        /// once into a transfer object and caches the result. The compressed form is the payload of
        /// the final queue-start command and of the SmartX command.
        /// </summary>
        public string SerializedUserTransferData
        {
            get
            {
                if (this.m_SerializedUserTransferData == null && this.m_UserData != null)
                {
                    LogonUserDataTransferObject userTransfer = new LogonUserDataTransferObject(this.m_UserData);
                    this.m_SerializedUserTransferData = Utilities.SerializeToString(userTransfer);
                }
                return this.m_SerializedUserTransferData;
            }
        }

        public LogonUserData UserData
        {
            get { return this.m_UserData; }
        }
        #endregion

        internal DataThreadToPreflightDispatcher DataToPreflightDispatcher
        {
            get { return this.m_DataToPreflightDispatcher; }
        }

        #region StartQueue
        /// <summary>
        /// Order of the stream: maintenance check, state reset of idle items, BeginReadyCheck,
        /// privilege check, start-time check, one collection per runnable item, completion
        /// operation, emergency method, then the final command. Throws before BeginReadyCheck go
        /// out without a CancelPreflight; later throws send one and rethrow.
        /// </summary>
        public void CheckAndPossiblyStartQueue(string finalPreflightCommand, InstrumentServerMessage commandMessage)
        {
            // If ready-check item relates to the first item of the queue we don't allow the user to
            // modify the sequence.
            bool firstSequenceforReadyCheckDone = false;
            // The response pipe id is copied onto both the BeginReadyCheck message and the final
            // command, so replies for the whole stream go to one requester.
            string responsePipeId = commandMessage.ResponsePipeId;

            #region Verify Arguments

            if (finalPreflightCommand == null)
            {
                throw new ArgumentNullException("finalPreflightCommand");
            }
            if (commandMessage == null)
            {
                throw new ArgumentNullException("commandMessage");
            }
            #endregion

            // Set before any parameter object is built, so every item, SmartX and emergency method
            // check in this run is tagged ReadyCheckBeforeStart.
            this.PreflightType = PreflightType.ReadyCheckBeforeStart;

            // Throws while the system is under maintenance; no message has been sent yet, so
            // nothing needs to be cancelled.
            CheckForMaintenanceWindow();


            // Only an idle queue gets this reset: finished and no-analysis-required items that
            // still hold idle injections are reset so they can run again. An
            // InvalidOperationException from the reset leaves this method before BeginReadyCheck
            // is sent.
            if (!this.m_Queue.IsRunning)
            {
                foreach (SequenceQueueItem item in this.m_Items.Where(i => i.State == SequenceQueueItemState.NoAnalysisRequired || i.State == SequenceQueueItemState.Finished))
                {
                    this.ResetStateIfContainsIdleInjections(item);
                }
            }

            // Everything that follows should be checked. The first message to the Real Time Kernel is the BeginReadyCheck. The client
            // will wait until this is consumed before sending payload messages. This makes it easier to cancel a ready-check.
            InstrumentServerMessage m = this.BeginReadyCheckMessage(responsePipeId);
            this.DataToPreflightDispatcher.Send(m);

            // From here on any exception sends CancelPreflight and is rethrown, so the receiver
            // can drop the partial stream it has received so far.
            try
            {
                // Query user privileges at the very beginning because it might be rejected
                this.CheckControlAndPrivilegeForQueueStart(commandMessage);

                // Start-time problems are sent as error results; this call does not throw for
                // them.
                this.CheckItemStartTimes();

                // The flag passed to Check is true only for the first item that passes the filter.
                // Example: items [finished, A runnable, B runnable]: A is checked as first in the
                // queue, B is not.
                foreach (SequenceQueueItem item in this.m_Items)
                {
                    // DownloadFailed items are let through so Check can send their download error
                    // result; items that can't run for other reasons produce no message.
                    if (item.CanRun || item.State == SequenceQueueItemState.DownloadFailed)
                    {
                        this.Check(item, firstSequenceforReadyCheckDone == false);
                        firstSequenceforReadyCheckDone = true;

                        this.DataToPreflightDispatcher.DispatchMessages();
                    }
                }

                // Sent after all sequences: an empty list when there is no completion operation,
                // otherwise the checks for the power-off or standby method.
                this.DataToPreflightDispatcher.Send(this.CompletionOperationMessages());

                // The emergency method is always checked last before the final command; with no
                // local URL it adds nothing, and a null emergency method throws and cancels the
                // run.
                this.Check(this.m_Queue.EmergencyMethod);

                // Last message to the real time kernel is either "FinishReadyCheck" or "StartQueue"
                m = new InstrumentServerMessage(finalPreflightCommand, this.InstrumentName);
                m.ResponsePipeId = responsePipeId;
                // Only commands other than FinishReadyCheck carry the compressed user data.
                // Example: a plain ready-check ends with FinishReadyCheck and no payload, while
                // any other final command gets the user data attached.
                if (finalPreflightCommand != "FinishReadyCheck")
                {
                    m.SetPayload(Utilities.Compress(this.SerializedUserTransferData));
                }
                this.DataToPreflightDispatcher.Send(m);
            }
            catch
            {
                // The cancel message goes out before the rethrow, so the receiver sees the end of
                // the stream even when the caller only sees the exception.
                this.DataToPreflightDispatcher.Send(this.CancelPreflightMessage());
                throw;
            }
        }
        #endregion StartQueue

        #region SequenceStart
        /// <summary>
        /// Checks one sequence together with the queue's emergency method and, when no exception
        /// occurs, sends StartSequence with the queue run id. This path has no separate opening
        /// message: the sequence collection tagged BeginSequenceStart is the first thing sent.
        /// </summary>
        public void CheckAndStartInjections(ISequence sequence)
        {
            #region Verify Arguments
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }
            #endregion

            // This path uses ReadyCheckBeforeSequenceStart, not the ReadyCheckBeforeStart type of
            // the queue start.
            this.PreflightType = PreflightType.ReadyCheckBeforeSequenceStart;

            // Before any methods are checked, check is sequence was downloaded:
            if (sequence.RedirectInfo != null && sequence.RedirectInfo.RedirectUrl != null)
            {
                // A sequence that was downloaded to another host is rejected here by throwing,
                // before any message is sent, so no CancelPreflight follows.
                string redirectHost = sequence.RedirectInfo.RedirectUrl.Host;
                string errorMsg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorSequenceDownloadedFormat, sequence.Name, redirectHost);
                throw new InstrumentServerException(errorMsg);
            }

            try
            {
                // The sequence and emergency method go out as one collection whose command is
                // BeginSequenceStart; StartSequence is sent only if building and sending it did
                // not throw.
                this.CheckWithEmergencyMethod(sequence, "BeginSequenceStart");
                this.DataToPreflightDispatcher.Send(this.StartSequenceMessage());
            }
            catch
            {
                this.DataToPreflightDispatcher.Send(this.CancelPreflightMessage());
                throw;
            }
        }

        #endregion SequenceStart

        #region SequenceUpdate

        /// <summary>
        /// Same pattern as CheckAndStartInjections but tagged BeginSequenceUpdate and closed with
        /// UpdateSequence, which carries the sequence URL; there is no check for a downloaded
        /// sequence here.
        /// </summary>
        public void CheckAndUpdate(ISequence runningSequence)
        {
            #region Verify Arguments
            if (runningSequence == null)
            {
                throw new ArgumentNullException("runningSequence");
            }
            #endregion

            this.PreflightType = PreflightType.ReadyCheckBeforeSequenceStart;

            try
            {
                this.CheckWithEmergencyMethod(runningSequence, "BeginSequenceUpdate");
                this.DataToPreflightDispatcher.Send(this.UpdateSequenceMessage(runningSequence.Url));
            }
            catch
            {
                this.DataToPreflightDispatcher.Send(this.CancelPreflightMessage());
                throw;
            }
        }

        #endregion SequenceUpdate

        #region SmartX

        /// <summary>
        /// Checks a SmartX operation for its base method and, unless it fails, sends the given
        /// command with the compressed user data to the given response pipe. Both the command and
        /// the pipe id must be non-empty; the original URL may be null.
        /// </summary>
        public void CheckAndPossiblyStartSmartX(SmartXMethodType smartXType, IInstrumentMethod baseMethod, Uri originalUrl, string realTimeKernelCommand, string responsePipeId)
        {
            #region Verify Arguments
            if (baseMethod == null)
            {
                throw new ArgumentNullException("baseMethod");
            }
            if (string.IsNullOrEmpty(realTimeKernelCommand))
            {
                throw new StringArgumentNullOrEmptyException("realTimeKernelCommand");
            }
            if (string.IsNullOrEmpty(responsePipeId))
            {
                throw new StringArgumentNullOrEmptyException("responsePipeId");
            }
            #endregion

            this.PreflightType = PreflightType.ReadyCheckBeforeStart;

            // The opening message is sent outside the try block, so a failure while sending it is
            // not followed by a cancel.
            this.DataToPreflightDispatcher.Send(this.BeginSmartXStartMessage(responsePipeId));

            try
            {
                InstrumentServerMessage m;
                IList<InstrumentServerMessage> messages;
                // One parameter object is reused for the base method check and for each SmartX
                // operation built from it.
                var prepParameters = new InstrumentMethodCheckParameters(baseMethod, this.PreflightType, this.Instrument, this.UserData, this.AccessControlList);
                prepParameters.OriginalUrl = originalUrl;
                prepParameters.MethodKind = ProgramKind.Method;
                prepParameters.SymbolTable = this.SymbolTable;

                // The base method is sent first with the command CheckSmartXBaseMethod; the
                // command is cleared afterwards so the operation messages built next from the same
                // parameters do not carry it.
                prepParameters.PreflightCommand = "CheckSmartXBaseMethod";
                messages = PreflightDataMessageCollection.CreateMessages(prepParameters);
                this.DataToPreflightDispatcher.Send(messages);
                prepParameters.PreflightCommand = null;

                // A Startup operation first adds the PowerOn checks. Example: Startup sends
                // PowerOn messages, then Startup messages; Standby sends only Standby messages.
                if (smartXType == SmartXMethodType.Startup)
                {
                    SmartXMethodType powerOnType = SmartXMethodType.PowerOn;
                    messages = SmartXMethodMessages.Create(powerOnType, prepParameters);
                    this.DataToPreflightDispatcher.Send(messages);
                }

                messages = SmartXMethodMessages.Create(smartXType, prepParameters);
                this.DataToPreflightDispatcher.Send(messages);

                // As in the queue start, the emergency method is checked after the operation and
                // before the final command.
                this.Check(this.m_Queue.EmergencyMethod);

                m = new InstrumentServerMessage(realTimeKernelCommand);
                m.Instrument = this.InstrumentName;
                m.ResponsePipeId = responsePipeId;
                m.SetPayload(Utilities.Compress(this.SerializedUserTransferData));

                this.DataToPreflightDispatcher.Send(m);
            }
            catch (Exception ex)
            {
                // Unlike the queue start path, the exception is logged here before the cancel
                // message is sent and the exception rethrown.
                sm_Log.Error(ex.Message, ex);
                this.DataToPreflightDispatcher.Send(this.CancelPreflightMessage());
                throw;
            }
        }
        #endregion SmartX

        /// <summary>
        /// Static so a cancel for an instrument can be built from its name alone; the instance
        /// overload passes this checker's instrument name.
        /// </summary>
        internal static InstrumentServerMessage CancelPreflightMessage(string instrumentName)
        {
            var abort = new InstrumentServerMessage("CancelPreflight", instrumentName);
            return abort;
        }

        #region EmergencyMethod

        /// <summary>
        /// Checks an emergency method and sends SetEmergencyMethod when the check did not throw.
        /// The begin message goes out before the try block, so only failures after it send
        /// CancelPreflight.
        /// </summary>
        internal void CheckAndSet(EmergencyMethod emergencyMethod, string responsePipeId)
        {
            #region Verify Arguments
            if (emergencyMethod == null)
            {
                throw new ArgumentNullException("emergencyMethod");
            }
            #endregion

            // Emergency method checks use the ReadyCheckBeforeSequenceStart type.
            this.PreflightType = PreflightType.ReadyCheckBeforeSequenceStart;

            InstrumentServerMessage beginCheckMsg = new InstrumentServerMessage("BeginQueueMethodCheck", this.InstrumentName);
            // The empty response pipe id indicates: do not report back to the sender of the message. The QueueMethodAdvancedRouter calls
            // this method and indicates the result directly to the client, instead of sending messages back via named pipe
            if (string.IsNullOrEmpty(responsePipeId))
            {
                beginCheckMsg.SetParameter("Silent", true);
            }
            else
            {
                beginCheckMsg.ResponsePipeId = responsePipeId; // Otherwise indicate results to the sender / requestor
            }
            // Set in both cases, silent or reported.
            beginCheckMsg.SetParameter("DoPreExecutionCheck", true);
            this.DataToPreflightDispatcher.Send(beginCheckMsg);

            try
            {
                // With no local URL this adds no check messages, yet SetEmergencyMethod is still
                // sent with a null LocalUrl parameter.
                this.Check(emergencyMethod);

                InstrumentServerMessage setEmergencyMethodMessage = new InstrumentServerMessage("SetEmergencyMethod", this.InstrumentName);
                // Mirrors the begin message, so the SetEmergencyMethod result is either silent or
                // sent to the same pipe as the check results.
                if (string.IsNullOrEmpty(responsePipeId))
                {
                    setEmergencyMethodMessage.SetParameter("Silent", true);
                }
                else
                {
                    setEmergencyMethodMessage.ResponsePipeId = responsePipeId;
                }
                setEmergencyMethodMessage.SetParameter("LocalUrl", emergencyMethod.LocalUrl);
                // The original URL is sent only for downloaded methods; for local ones the message
                // has LocalUrl alone.
                if (emergencyMethod.IsDownloaded)
                {
                    setEmergencyMethodMessage.SetParameter("OriginalUrl", emergencyMethod.OriginalUrl);
                }
                this.DataToPreflightDispatcher.Send(setEmergencyMethodMessage);
            }
            catch (Exception ex)
            {
                sm_Log.Error(ex.Message, ex);
                this.DataToPreflightDispatcher.Send(this.CancelPreflightMessage());
                throw;
            }
        }
        #endregion EmergencyMethod

        #region StartQueue

        #region OptimizedStart

        /// <summary>
        /// Rejects items that are waiting, running, downloading, failed to download or skipped in
        /// pre-processing by throwing InvalidOperationException. Finished or runnable items are
        /// reloaded, and the queue resets an item when its sequence has at least one idle
        /// injection. Load errors are logged and leave the item unchanged.
        /// </summary>
        internal void ResetStateIfContainsIdleInjections(SequenceQueueItem item)
        {
            if (item.IsWaitingOrRunning)
            {
                // This case should not occur, so throw exception
                throw new InvalidOperationException(Properties.Resources.ErrorRunningSequenceCannotBeChanged);
            }
            if (item.IsDownloading || item.State == SequenceQueueItemState.DownloadFailed || item.State == SequenceQueueItemState.PreProcessingSkipped)
            {
                string stateMessage = EnumHelper.GetEnumDescription(item.State);
                // Uses the enum description for the message and falls back to the plain enum name
                // when no description is found.
                string errorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorSequenceStateResetRejectedFormat, stateMessage ?? item.State.ToString());
                throw new InvalidOperationException(errorMessage);
            }

            // Items in other states pass through without a reload and without a reset.
            if (item.IsFinished || item.CanRun)
            {
                try
                {
                    ISequence sequence = InstrumentDataItemUtilities.ReloadAndGetSequence(item, this.InstrumentData);
                    if (sequence != null)
                    {
                        // The status is cast through int, so the injection status is matched to
                        // InjectionStatus by numeric value.
                        if (sequence.Injections.Cast<IInjection>().Any(inj => (InjectionStatus)(int)inj.Status == InjectionStatus.Idle))
                        {
                            // Called once per item even when several injections are idle.
                            this.m_Queue.ResetState(item, "0");
                        }
                    }
                }
                catch (ItemNotFoundException ex)
                {
                    // Missing items are logged as a warning, except while unit tests run; they are
                    // not rethrown.
                    if (!InstrumentData.ExecutingUnitTests)
                    {
                        sm_Log.Warn(ex.Message, ex);
                    }
                }
                catch (DataException ex)
                {
                    // Data errors are logged but not rethrown, so the caller goes on with the next
                    // item.
                    sm_Log.Error(ex.Message, ex);
                }
            }
        }
        #endregion OptimizedStart

        /// <summary>
        /// Sends the check collection for one queue item, or a single result message when the item
        /// can't be checked. Any exception is caught and sent as an error result tied to the item
        /// URL, so one broken sequence does not end the queue check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via the named pipe to the Real Time Kernel. And we do not have a list of all possible exceptions.")]
        private void Check(SequenceQueueItem item, bool sequenceIsFirstInQueue)
        {
            try
            {
                // A downloading or failed item gets only a download error result and no sequence
                // check.
                if (item.IsDownloading || item.State == SequenceQueueItemState.DownloadFailed)
                {
                    this.DataToPreflightDispatcher.Send(this.SequenceDownloadErrorMessage(item));
                    return;
                }

                ISequence sequence = InstrumentDataItemUtilities.ReloadAndGetSequence(item, this.InstrumentData);
                // A sequence that was downloaded to another host gets a warning result and no
                // further checks.
                if (sequence.RedirectInfo.RedirectUrl != null)
                {
                    this.DataToPreflightDispatcher.Send(this.DownloadedToDifferentHostMessage(sequence, item));
                    return;
                }

                // Only for an idle queue: injections left in running or preparing states are reset
                // before the sequence is checked.
                if (!this.m_Queue.IsRunning) // for the optimized start case
                {
                    this.m_Queue.ResetRunningAndPreparingInjections(sequence, item);
                }

                // Each item is sent under the command AddSequence with its equilibration flag and
                // whether it is first in the queue.
                var preparationProcedure = new PreflightDataMessageCollection(this.Instrument, this.SymbolTable, "AddSequence", sequence, this.PreflightType, this.UserData, this.AccessControlList);
                preparationProcedure.AddEquilibrationMethods = item.Equilibrate;
                preparationProcedure.SequenceIsFirstInQueue = sequenceIsFirstInQueue;

                // Free space is attached only for the first sequence seen on each drive root.
                // Example: raw data in D:\Data\A then in d:\Data\B both give the root d:\, so only
                // the first sequence carries the free space.
                preparationProcedure.AttachRawDataDriveFreeSpace = false;
                if (sequence.DataSource != null)
                {
                    string rawDataPath = sequence.DataSource.GetRawServerFolderPath();
                    if (!string.IsNullOrEmpty(rawDataPath))
                    {
                        // Lower-cased because List.Contains compares case-sensitively; without it
                        // "D:\" and "d:\" would be checked twice.
                        string rootPath = Path.GetPathRoot(rawDataPath).ToLower(CultureInfo.CurrentCulture);
                        if (!this.m_CheckedRawDataRootPaths.Contains(rootPath))
                        {
                            preparationProcedure.AttachRawDataDriveFreeSpace = true;
                            this.m_CheckedRawDataRootPaths.Add(rootPath);
                        }
                    }
                }

                this.DataToPreflightDispatcher.Send(preparationProcedure);
            }
            catch (Exception ex)
            {
                sm_Log.Error("Sequence access/check error.", ex);
                InstrumentServerMessage m = ReadyCheckResultConverter.ToPipeMessage(ex, this.InstrumentName, item.LocalUrl);
                this.DataToPreflightDispatcher.Send(m);
            }
        }

        /// <summary>
        /// Picks the wording by state: a still-downloading item and a failed download get different
        /// texts, both at Error level and tied to the item URL.
        /// </summary>
        private InstrumentServerMessage SequenceDownloadErrorMessage(SequenceQueueItem item)
        {
            string error;
            if (item.IsDownloading)
            {
                error = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorDownloadingSequenceFormat, item.SequenceUrl);
            }
            else
            {
                error = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorSequenceDownloadFailedFormat, item.SequenceUrl);
            }
            InstrumentServerMessage m = ReadyCheckResultConverter.ToPipeMessage(this.InstrumentName, AuditLevel.Error, error, item.LocalUrl);
            return m;
        }
       
        /// <summary>
        /// At Warning level, and it names the host the sequence was downloaded to.
        /// </summary>
        private InstrumentServerMessage DownloadedToDifferentHostMessage(ISequence sequence, SequenceQueueItem item)
        {
            string info = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorSequenceDownloadedFormat, sequence.Name, sequence.RedirectInfo.RedirectUrl.Host);
            InstrumentServerMessage m = ReadyCheckResultConverter.ToPipeMessage(this.InstrumentName, AuditLevel.Warning, info, item.LocalUrl);
            return m;
        }
        #endregion StartQueue

        #region ReadyCheckMethods

        /// <summary>
        /// Builds a collection for the sequence under the given command and attaches the queue's
        /// emergency method, so both are checked in one collection.
        /// </summary>
        private void CheckWithEmergencyMethod(ISequence sequence, string sequenceCommand)
        {
            var preparationProcedure = new PreflightDataMessageCollection(this.Instrument, this.SymbolTable, sequenceCommand, sequence, this.PreflightType, this.UserData, this.AccessControlList);
            preparationProcedure.EmergencyMethod = this.m_Queue.EmergencyMethod;
            this.DataToPreflightDispatcher.Send(preparationProcedure);
        }

        /// <summary>
        /// Sends the check messages for an emergency method. A null method throws; a method with no
        /// local URL adds nothing. A missing stored method is reported as a result message, and
        /// other exceptions go to the caller.
        /// </summary>
        private void Check(EmergencyMethod emergencyMethod)
        {
            #region Verify Arguments
            if (emergencyMethod == null)
            {
                throw new ArgumentNullException("emergencyMethod");
            }
            #endregion

            Uri localUrl = emergencyMethod.LocalUrl;
            if (localUrl == null)
            {
                return;
            }

            try
            {
                IInstrumentMethod method;

                // EmergencyMethod.TransientMethod has to be checked if it's not yet stored or if
                // we continue using the unsaved version
                if (InstrumentDataItemUtilities.IsTransient(localUrl))
                {
                    // A transient method that is not an IInstrumentMethod becomes null through the
                    // as cast.
                    method = emergencyMethod.TransientMethod as IInstrumentMethod;
                }
                else
                {
                    // The preflight process always uses the latest, stored version
                    ItemCache.Reload(localUrl);
                    method = InstrumentDataItemUtilities.GetEmergencyMethod(localUrl);
                }

                // The kind is EmergencyMethod, so these checks are built for an emergency method.
                var prepParamters = new InstrumentMethodCheckParameters(method, PreflightType, ProgramKind.EmergencyMethod, this.Instrument, this.UserData, this.AccessControlList);
                // The original URL is passed only for downloaded methods and is null otherwise.
                Uri originalUrl = emergencyMethod.IsDownloaded ? emergencyMethod.OriginalUrl : null;
                prepParamters.OriginalUrl = originalUrl;
                prepParamters.SymbolTable = this.SymbolTable;
                IList<InstrumentServerMessage> messages = PreflightDataMessageCollection.CreateMessages(prepParamters);

                this.DataToPreflightDispatcher.Send(messages);
            }
            catch (ItemNotFoundException ex)
            {
                // The result names the emergency method's local URL, so the missing method can be
                // identified.
                InstrumentServerMessage m = ReadyCheckResultConverter.ToPipeMessage(ex, this.InstrumentName, localUrl);
                this.DataToPreflightDispatcher.Send(m);
            }
        }

        #endregion ReadyCheckMethods

        #region QueueOperations

        /// <summary>
        /// Walks the items from last to first and takes the shutdown base method from the first
        /// sequence that yields one. The search stops at the first downloading item it meets, and
        /// then the fallback to the last started method is skipped too. Example: [A runnable, B
        /// downloading, C runnable with no shutdown method] returns null.
        /// </summary>
        private IInstrumentMethod ShutdownBaseMethod(SmartXMethodType methodType)
        {
            bool sequenceDownloadIsInprogress = false;

            // First try to get the ShutdownMethod from the sequence that were the most running in the queue
            IInstrumentMethod shutdownMethod = null;
            for (int index = this.m_Items.Count - 1; shutdownMethod == null && index >= 0 && !sequenceDownloadIsInprogress; index--)
            {
                SequenceQueueItem item = this.m_Items[index];
                if (item.IsDownloading)
                {
                    sequenceDownloadIsInprogress = true;
                }
                else if (item.CanRun)
                {
                    // Only transient or already cached sequences are loaded; other runnable items
                    // are passed over.
                    if (InstrumentDataItemUtilities.IsTransient(item.LocalUrl) || ItemCache.Exists(item.LocalUrl))
                    {
                        ISequence sequence = InstrumentDataItemUtilities.GetSequence(item.LocalUrl, this.InstrumentData);
                        if (sequence != null)
                        {
                            shutdownMethod = SmartXServerUtilities.ShutdownBaseMethod(sequence);
                        }
                    }
                }
            }

            // If unsuccessful try to get a desired ShutdownMethod from the last loaded method.
            if (shutdownMethod == null && !sequenceDownloadIsInprogress && this.InstrumentData.LastStartedInstrumentMethodUrl != null)
            {
                // Fallback through the instrument data's last started method, used only when such
                // a URL exists.
                shutdownMethod = SmartXServerUtilities.ShutdownBaseMethod(this.InstrumentData, methodType);
            }

            return shutdownMethod;
        }

        /// <summary>
        /// Builds the check messages for one completion operation, always returning a list. No
        /// shutdown method gives one Error result; an exception gives one Warning result with all
        /// nested messages, plus the method URL when the method was found before the failure.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An error (e.g. if the SmartX method does not exist) should be reported as a ready-check result.")]
        private IList<InstrumentServerMessage> CompletionOperationMessages(SmartXMethodType smartXType)
        {
            IInstrumentMethod shutdownMethod = null;
            IList<InstrumentServerMessage> messages;
            try
            {
                shutdownMethod = this.ShutdownBaseMethod(smartXType);

                if (shutdownMethod == null)
                {
                    string smartXName = SmartXServerUtilities.ShortOperationName(smartXType);
                    string error = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorNoQueueShutdownMethodFormat, smartXName);
                    messages = new List<InstrumentServerMessage>(1);
                    messages.Add(ReadyCheckResultConverter.ToPipeMessage(this.InstrumentName, AuditLevel.Error, error));
                }
                else
                {
                    // Unlike the SmartX start path, no original URL or method kind is set on these
                    // parameters.
                    var prepParameters = new InstrumentMethodCheckParameters(shutdownMethod, this.PreflightType, this.Instrument, this.UserData, this.AccessControlList);
                    prepParameters.SymbolTable = this.SymbolTable;
                    messages = SmartXMethodMessages.Create(smartXType, prepParameters);
                }
            }
            catch (Exception e)
            {
                string errorMessage = InstrumentServerException.AllErrorMessages(e);
                sm_Log.Error(errorMessage, e);
                InstrumentServerMessage m = ReadyCheckResultConverter.ToPipeMessage(this.InstrumentName, AuditLevel.Warning, errorMessage);
                if (shutdownMethod != null)
                {
                    m.SetParameter("SourceUri", shutdownMethod.Url);
                }
                messages = new List<InstrumentServerMessage>(1);
                messages.Add(m);
            }
            return messages;
        }

        /// <summary>
        /// StartSequence carries only the instrument name and the queue run id.
        /// </summary>
        private InstrumentServerMessage StartSequenceMessage()
        {
            InstrumentServerMessage healthCheck = new InstrumentServerMessage("StartSequence");
            healthCheck.Instrument = this.InstrumentName;
            healthCheck.SetParameter("QueueRunId", this.m_Queue.RunId);
            return healthCheck;
        }

        /// <summary>
        /// UpdateSequence needs the sequence URL and carries it as LocalUrl together with the queue
        /// run id.
        /// </summary>
        private InstrumentServerMessage UpdateSequenceMessage(Uri sequenceUrl)
        {
            #region Verify Arguments
            if (sequenceUrl == null)
            {
                throw new ArgumentNullException("sequenceUrl");
            }
            #endregion
            InstrumentServerMessage healthCheck = new InstrumentServerMessage("UpdateSequence");
            healthCheck.Instrument = this.InstrumentName;
            healthCheck.SetParameter("LocalUrl", sequenceUrl);
            healthCheck.SetParameter("QueueRunId", this.m_Queue.RunId);
            return healthCheck;
        }

        /// <summary>
        /// Opens a SmartX stream for the given response pipe.
        /// </summary>
        private InstrumentServerMessage BeginSmartXStartMessage(string responsePipeId)
        {
            return new InstrumentServerMessage("BeginSmartXStart") { Instrument = this.InstrumentName, ResponsePipeId = responsePipeId };
        }

        /// <summary>
        /// Instance shortcut that fills in this checker's instrument name.
        /// </summary>
        private InstrumentServerMessage CancelPreflightMessage()
        {
            return CancelPreflightMessage(this.InstrumentName);
        }

        #endregion QueueOperations

        // Single place for defining the start of ready-check stream.
        private InstrumentServerMessage BeginReadyCheckMessage(string responsePipeId)
        {
            // Sent first in a queue check, so the receiver learns the stream size before the item
            // payloads arrive.
            InstrumentServerMessage m = new InstrumentServerMessage("BeginReadyCheck");
            m.Instrument = this.InstrumentName;
            m.ResponsePipeId = responsePipeId;
            // QueueItemCount counts all items, finished ones included. Example: 5 items with 2
            // finished give QueueItemCount 5 and FinishedItemCount 2; with none finished
            // FinishedItemCount is left out.
            m.SetParameter("QueueItemCount", this.m_Items.Count);
            int finishedItemCount = this.m_Items.Count(item => item.IsFinished);
            if (finishedItemCount > 0)
            {
                m.SetParameter("FinishedItemCount", finishedItemCount);
            }

            // The flag is added only when a completion operation is set; otherwise the parameter
            // is absent.
            if (this.m_Queue.CompletionOperation != QueueCompletionOperation.None)
            {
                m.SetParameter("QueueHasCompletionOperation", true);
            }
            return m;
        }

        #region QueueCheckpPrivilSequences
        /// <summary>
        /// Throws InstrumentServerException while maintenance is active, with the text built from
        /// the ready-check resource.
        /// </summary>
        private void CheckForMaintenanceWindow()
        {
            if (MaintenanceWindow.IsUnderMaintenance)
            {
                string error = MaintenanceWindow.GetErrorMessage(Properties.Resources.ErrorMaintenanceWindowReadyCheck);
                throw new InstrumentServerException(error);
            }
        }

        /// <summary>
        /// Check if we got a CheckSequenceQueue command from the owner or if the user has queue control privilege.
        /// </summary>
        private void CheckControlAndPrivilegeForQueueStart(InstrumentServerMessage commandMessage)
        {
            // Only a CheckSequenceQueue command takes the owner path; any other type goes through
            // the combined control and privilege check.
            bool isOwner = commandMessage.Type == "CheckSequenceQueue";
            if (isOwner)
            {
                Guid currentUserId = this.UserData.User.Id;
                // Control means the controlling user has the same id as the requesting user; with
                // no controlling user there is no control.
                bool currentUserHasControl = this.InstrumentData.ControllingUserData != null &&
                    this.InstrumentData.ControllingUserData.User.Id == currentUserId;
                if (currentUserHasControl)
                {
                    try
                    {
                        // A missing privilege is sent as an error result to the requester instead
                        // of thrown, so the caller goes on with the checks.
                        this.InstrumentData.CheckPrivilege(this.UserData, "QueueControl");
                    }
                    catch (MissingPrivilegeException ex)
                    {
                        InstrumentServerMessage m = ReadyCheckResultConverter.ToPipeMessage(
                            this.InstrumentName, AuditLevel.Error, ex.Message, commandMessage.ResponsePipeId);
                        this.DataToPreflightDispatcher.Send(m);
                    }
                }
                else
                {
                    // When another user now holds control, an error result is sent and the
                    // privilege check is skipped.
                    InstrumentServerMessage errorMessage = ReadyCheckResultConverter.ToPipeMessage(
                        this.InstrumentName, AuditLevel.Error, Properties.Resources.ErrorNoInstrumentControl, commandMessage.ResponsePipeId);
                    this.DataToPreflightDispatcher.Send(errorMessage);

                    // Stop ready-check because the owner has been changed in the meantime
                    return;
                }
            }
            else
            {
                // Exceptions from this check reach the caller's catch block, which sends
                // CancelPreflight and rethrows.
                this.InstrumentData.CheckUserHasControlAndPrivilege(this.UserData, "QueueControl");
            }
        }

        /// <summary>
        /// Checks runnable, not running items that have a start time. Each time is compared with
        /// now, with the previous accepted time and with the maintenance windows, and each failed
        /// test sends its own Error result. The previous time moves on only when the start is
        /// outside a maintenance window.
        /// </summary>
        private void CheckItemStartTimes()
        {
            DateTimeOffset previousStartTime = DateTimeOffset.MinValue;
            var itemsWithStartTime = this.m_Items.Where(it => it.CanRun && !it.IsRunning && it.StartTime != null);
            foreach (SequenceQueueItem item in itemsWithStartTime)
            {
                DateTimeOffset startTime = item.StartTime.Value;
                // Now is read again for each item, so a time that passes during the loop is
                // counted as in the past.
                if (startTime < DateTimeOffset.Now)
                {
                    string error = Properties.Resources.ErrorStartTimeInPast;
                    InstrumentServerMessage errorMessage = ReadyCheckResultConverter.ToPipeMessage(
                        this.InstrumentName, AuditLevel.Error, error, item.LocalUrl);
                    this.DataToPreflightDispatcher.Send(errorMessage);
                }
                // Example: 10:00 then 09:00 flags the second item; 09:00 then becomes the previous
                // time, so a third item at 09:30 passes.
                if (startTime < previousStartTime)
                {
                    string error = Properties.Resources.ErrorSequencesWithStartTimeInWrongOrder;
                    InstrumentServerMessage errorMessage = ReadyCheckResultConverter.ToPipeMessage(
                        this.InstrumentName, AuditLevel.Error, error, item.LocalUrl);
                    this.DataToPreflightDispatcher.Send(errorMessage);
                }
                // Example: A at 10:00 falls in a maintenance window and is flagged; the previous
                // time stays, so B at 09:00 gets no wrong-order error from A.
                if (MaintenanceWindow.IsStartWithinMaintenanceWindow(startTime))
                {
                    string error = MaintenanceWindow.GetErrorMessage(Properties.Resources.ErrorMaintenanceWindowCantStartWhenUnderMaintenance);
                    InstrumentServerMessage errorMessage = ReadyCheckResultConverter.ToPipeMessage(
                        this.InstrumentName, AuditLevel.Error, error, item.LocalUrl);
                    this.DataToPreflightDispatcher.Send(errorMessage);
                }
                else
                {
                    previousStartTime = startTime;
                }
            }
        }

        /// <summary>
        /// Maps the queue's completion operation to check messages: None gives an empty list,
        /// ReturnToOriginalPosition checks PowerOff, ReturnToSafePosition checks Standby, and any
        /// other value gives one Error result.
        /// </summary>
        private IList<InstrumentServerMessage> CompletionOperationMessages()
        {
            IList<InstrumentServerMessage> messages;
            switch ((this.m_Queue.CompletionOperation))
            {
                case QueueCompletionOperation.None:
                    messages = new List<InstrumentServerMessage>(1);
                    break;
                case QueueCompletionOperation.ReturnToOriginalPosition:
                    messages = this.CompletionOperationMessages(SmartXMethodType.PowerOff);
                    break;
                case QueueCompletionOperation.ReturnToSafePosition:
                    messages = this.CompletionOperationMessages(SmartXMethodType.Standby);
                    break;
                default:
                    string error = Properties.Resources.ErrorUnknownQueueCompletionOperation;
                    messages = new List<InstrumentServerMessage>(1);
                    messages.Add(ReadyCheckResultConverter.ToPipeMessage(this.InstrumentName, AuditLevel.Error, error));
                    break;
            }
            return messages;
        }
        #endregion
    }
}
