/*
 * Receives request messages from the WCF thread over an inbound named pipe, routes each one by its
 * Type string to a handler, and replies over per-client response pipes kept in a dictionary keyed
 * by pipe id. DispatchMessages drives everything on each pass: it drops disconnected response
 * pipes, gives every response dispatcher a turn, then drains the request pipe into Dispatch. Most
 * handlers go through a shared wrapper (PerformControlCommand, PerformQueueModification,
 * PerformQueueCheckOrStart, StopQueue). The wrapper extracts the caller's LogonUserData, runs the
 * work against the instrument's queue or data, and turns exceptions into error parameters on the
 * reply. Work that needs the instrument itself is forwarded as new messages to the
 * execution-thread or preflight dispatchers taken from the shared queue collection.
 */
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Common.Serialization;
using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using SequenceData = Mivotor.InstrumentServerInterfaces.SequenceData;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Handles the receipt of messages coming in from the wcf thread. Each instrument server has one connection from the
    /// WCF thread.
    /// </summary>
    internal class WcfRequestDispatcher : PipeMessageDispatcher
    {
        #region Constructor

        /// <summary>
        /// Creates a dispatcher with the default pipe ID.
        /// </summary>
        /// <param name="queues">The queues.</param>
        public WcfRequestDispatcher(InstrumentServerQueueCollection queues)
            : this(queues, "WcfRequest")
        {
        }

        /// <summary>
        /// Creates a dispatcher with the specified pipe ID.
        /// </summary>
        /// <param name="queues">The queues.</param>
        /// <param name="pipeId">The pipe ID.</param>
        internal WcfRequestDispatcher(InstrumentServerQueueCollection queues, string pipeId)
            : base(pipeId)
        {
            // The queue collection supplies the per-instrument queues, the instrument data and
            // both outgoing dispatchers. A null value would otherwise fail only on first use, so
            // it is rejected here.
            if (queues == null)
                throw new ArgumentNullException("queues");

            m_Queues = queues;
            // Cached so that handlers can index instrument data by name without going through a
            // queue; it is the same collection the queues expose.
            m_InstrumentDataCollection = queues.InstrumentDataCollection;
            // Starts empty. GetConnectedResponsePipe adds entries on demand, and
            // RemoveBrokenResponsePipes or Dispose takes them out. Each key must equal the Pipe.Id
            // of its dispatcher, because removal looks entries up by that id.
            m_ResponsePipes = new Dictionary<string, WcfResponseDispatcher>();
        }

        #endregion

        #region Member Variables

        /// <summary>Logger for all instances of this class</summary>
        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(WcfRequestDispatcher)));

        /// <summary>The queues.</summary>
        private InstrumentServerQueueCollection m_Queues;

        /// <summary>The collection of <see cref="InstrumentData"/> objects.</summary>
        private InstrumentDataCollection m_InstrumentDataCollection;

        /// <summary>The pipes for responses. Maps a WCF thread pipe identifier to a response pipe.</summary>
        private Dictionary<string, WcfResponseDispatcher> m_ResponsePipes;

        #endregion //Member Variables

        #region Properties

        /// <summary>Gets the instrument data objects.</summary>
        /// <value>The instrument data objects.</value>
        internal InstrumentDataCollection InstrumentDataCollection
        {
            get { return m_InstrumentDataCollection; }
        }

        /// <summary>Gets the dispatcher for the data to preflight pipe.</summary>
        /// <value>The data to preflight dispatcher.</value>
        public DataThreadToPreflightDispatcher DataToPreflightDispatcher
        {
            get { return m_Queues.DataToPreflightDispatcher; }
        }

        /// <summary>Gets the dispatcher for the execution thread pipe.</summary>
        /// <value>The execution thread dispatcher.</value>
        public ExecToDataThreadDispatcher ExecThreadDispatcher
        {
            get { return m_Queues.ExecThreadDispatcher; }
        }

        /// <summary>
        /// Gets the number of response pipes.
        /// </summary>
        internal int ResponsePipeCount
        {
            // Counts every response dispatcher currently tracked, including ones not yet checked
            // by the next broken-pipe sweep.
            get { return m_ResponsePipes.Count; }
        }

        /// <summary>
        /// Signature for control commands run through PerformControlCommand. The executor receives
        /// the already deserialized caller and writes Success and any result parameters into the
        /// response message itself; the wrapper then sends that message.
        /// </summary>
        private delegate void ControlCommandExecuteMethod(InstrumentServerMessage commandMessage,
            LogonUserData connectionUserData, InstrumentServerMessage responseMessage);

        #endregion

        #region Operations

        /// <summary>
        /// Creates the pipe, but does not connect or open it.
        /// </summary>
        public void CreatePipe()
        {
            // Inbound, message-mode pipe with a 64 KiB buffer; the final argument is passed to
            // Pipe.Create as given. This only creates the pipe. DispatchMessages returns right
            // after calling it and starts reading on a later call.
            int outBuffSize = 65536;
            Pipe.Create(PipeDirection.In, PipeMode.Message, outBuffSize, 255);
        }

        /// <summary>
        /// If there's an error on the pipe, then recreate it.
        /// </summary>
        /// <param name="errorCode">The error code</param>
        public override void ReconnectPipe(int errorCode)
        {
            // Closing first releases the old pipe so that a new one can be created under the same
            // id. The error code does not change which steps run.
            ClosePipe();
            CreatePipe();
        }

        /// <summary>
        /// Receive and dispatch messages arriving on the pipe.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "An unexpected exception should be logged as an error.")]
        public override void DispatchMessages()
        {
            try
            {
                // Sweeping first keeps the loop below from servicing response pipes whose client
                // has already disconnected.
                RemoveBrokenResponsePipes();
                // Each response dispatcher gets a turn on every pass, so outgoing traffic is
                // serviced even when no new request arrives.
                foreach (WcfResponseDispatcher responseDispatcher in m_ResponsePipes.Values)
                {
                    responseDispatcher.DispatchMessages();
                }

                // When the request pipe is not open, it is created and this pass ends; messages
                // are read starting with the next call.
                if (!Pipe.IsOpen)
                {
                    CreatePipe();
                    return;
                }

                InstrumentServerMessage message;
                // Drains every message currently available. Receive returning null is the only
                // normal exit from the loop and ends this pass.
                do
                {
                    message = Pipe.Receive();
                    if (message != null)
                    {
                        // A connection with the WCF thread is proof that the WCF thread is healthy
                        ReconnectPipe(0);
                        // Dispatch catches exceptions thrown by the handlers and records them, so
                        // a failing request does not stop the remaining messages in this loop.
                        Dispatch(message);
                    }
                }
                while (message != null);
            }
            catch (PipeException ex)
            {
                int errorCode = ex.ErrorCode;
                // Only a broken pipe, meaning the peer closed its end, is treated as recoverable
                // by recreating the request pipe. Any other pipe error is rethrown. An exception
                // thrown inside a catch clause is not seen by the sibling catch below, so it
                // leaves this method.
                if (errorCode == Win32ErrorCodes.ERROR_BROKEN_PIPE)
                    ReconnectPipe(ex.ErrorCode);  // WCF thread terminated connection
                else
                    throw;
            }
            catch (Exception ex)
            {
                // Any failure that is not a PipeException is reported through the preflight
                // dispatcher, with an empty first argument, and then swallowed so that the caller
                // can keep polling.
                DataToPreflightDispatcher.LogSimpleError(string.Empty, ex);
            }
        }

        /// <summary>
        /// Gets the connected response pipe for WCF thread. Creates a new one if it doesn't exist.
        /// </summary>
        /// <param name="pipeId">The identifier of the pipe to search for.</param>
        /// <returns>A connected response pipe.</returns>
        public WcfResponseDispatcher GetConnectedResponsePipe(string pipeId)
        {
            // An empty id cannot name a pipe, so it is rejected before the lookup;
            // Dictionary.TryGetValue would throw ArgumentNullException on a null key anyway.
            if (string.IsNullOrEmpty(pipeId))
                throw new StringArgumentNullOrEmptyException("pipeId");

            WcfResponseDispatcher wcfResponse;
            // TryGetValue leaves wcfResponse null when the id is unknown, which selects the create
            // path below.
            m_ResponsePipes.TryGetValue(pipeId, out wcfResponse);

            if (wcfResponse == null)
            {
                wcfResponse = new WcfResponseDispatcher(pipeId);
                // The entry is stored before ConnectPipe is called. If connecting throws, the
                // dispatcher stays in the map until RemoveBrokenResponsePipes checks it. A later
                // call with the same id returns the cached dispatcher and does not reconnect.
                m_ResponsePipes.Add(pipeId, wcfResponse);
                wcfResponse.ConnectPipe();
            }
            return wcfResponse;
        }

        /// <summary>
        /// Signature for the queue-modifying executors used by PerformQueueModification. Control
        /// and the QueueControl privilege have already been checked by then, and the wrapper sets
        /// Success once the executor returns.
        /// </summary>
        private delegate void QueueChangingMethod(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData);

        /// <summary>
        /// Signature for ready-check and start executors. Unlike the other delegates it receives no
        /// user data; the queue methods are handed the whole request message instead.
        /// </summary>
        private delegate void QueueCheckOrStartMethod(InstrumentServerQueue queue, InstrumentServerMessage message);

        /// <summary>Extracts the user data from the specified message.</summary>
        /// <param name="message">The message.</param>
        /// <returns>The user data.</returns>
        internal static LogonUserData ExtractUserData(InstrumentServerMessage message)
        {
            // The serialized caller travels in the 'User' parameter of every request that needs
            // authorization.
            string serializedTransferData = ExtractRequiredParameter(message, "User");
            return CreateLogonUserData(serializedTransferData);
        }

        /// <summary>Creates the LogonUserData object form the serialized data.</summary>
        /// <param name="serializedTransferData">The serialized data.</param>
        /// <returns>A new LogonUserData object.</returns>
        internal static LogonUserData CreateLogonUserData(string serializedTransferData)
        {
            // Checked outside the try, so an empty value surfaces as
            // StringArgumentNullOrEmptyException and is not wrapped below.
            if (string.IsNullOrEmpty(serializedTransferData))
                throw new StringArgumentNullOrEmptyException("serializedTransferData");

            LogonUserData logonUserData;
            try
            {
                LogonUserDataTransferObject transferObject =
                    Utilities.DeserializeLogonUserDataTransferObject(serializedTransferData);
                logonUserData = new LogonUserData(transferObject);
            }
            catch (Exception ex)
            {
                // Any deserialization or construction failure becomes a single ArgumentException
                // with a resource message. The original exception is kept as the inner exception,
                // so the full chain reaches the logs and the error text of replies.
                throw new ArgumentException(Resources.ErrorInvalidLogOnUserData, ex);
            }
            return logonUserData;
        }

        /// <summary>
        /// Sends a response to the WCF thread via send the given exception.
        /// </summary>
        /// <param name="responsePipeId">The identifier of the response pipe to send the exception.</param>
        /// <param name="responseMessageType">The original command message type.</param>
        /// <param name="instrument">The name of the instrument.</param>
        /// <param name="exception">The exception to report to the WCF thread.</param>
        internal void SendExceptionResponse(string responsePipeId, string responseMessageType, string instrument,
            Exception exception)
        {
            // Builds a fresh reply of the given type with Success false and the joined error text,
            // addressed to the instrument. It is sent on the requesting client's pipe, which is
            // connected first if it is not yet in the map.
            WcfResponseDispatcher response = GetConnectedResponsePipe(responsePipeId);

            InstrumentServerMessage message = new InstrumentServerMessage(responseMessageType, instrument);
            SetErrorInResponse(message, exception);
            response.Send(message);
        }

        /// <summary>
        /// Sends a response to the WCF thread via send the given exception.
        /// </summary>
        /// <param name="responsePipeId">The identifier of the response pipe to send the exception.</param>
        /// <param name="responseMessageType">The original command message type.</param>
        /// <param name="instrument">The name of the instrument.</param>
        /// <param name="exception">The exception to report to the WCF thread.</param>
        internal void SendReadyCheckExceptionResponse(string responsePipeId, string responseMessageType,
            string instrument, Exception exception)
        {
            WcfResponseDispatcher response = GetConnectedResponsePipe(responsePipeId);

            // A ready-check failure reply is two messages: first the exception converted into a
            // ready-check result entry, then a closing summary flagged as having errors. Both are
            // sent in this order on the same pipe.
            InstrumentServerMessage message = ReadyCheckResultConverter.ToPipeMessage(exception, instrument);
            response.Send(message);

            message = FinalReadyCheckExceptionResponse(responseMessageType, instrument);
            response.Send(message);
        }

        /// <summary>
        /// Releases any unmanaged resources and optionally any managed resources
        /// </summary>
        /// <param name="disposing">
        /// true to dispose of unmanaged and managed resources; false to dispose of unmanaged resources only.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Response dispatchers are disposed only on the managed path. The map is cleared
                // in both cases, and the base class then releases the request pipe.
                foreach (WcfResponseDispatcher response in m_ResponsePipes.Values)
                {
                    response.Dispose();
                }
            }
            m_ResponsePipes.Clear();
            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "An exception in a dispatch method should not terminate the data thread.")]
        internal void Dispatch(InstrumentServerMessage message)
        {
            try
            {
                // Routes on the exact, case-sensitive Type string. Several types share an executor
                // (TakeControl and TakeOverControl) or a wrapper (the stop and pause variants).
                // Each handler sends its own reply.
                switch (message.Type)
                {
                    case "LogOn":
                        LogOn(message);
                        break;

                    case "TakeControl":
                        TakeControl(message);
                        break;

                    case "TakeOverControl":
                        TakeOverControl(message);
                        break;

                    case "ReleaseControl":
                        ReleaseControl(message);
                        break;

                    case "AddSequenceQueueItem":
                        AddSequenceQueueItem(message);
                        break;

                    case "RemoveSequenceQueueItem":
                        RemoveSequenceQueueItem(message);
                        break;

                    case "CancelUploadCommand":
                        CancelUploadingSequenceQueueItem(message);
                        break;

                    case "MoveSequenceQueueItem":
                        MoveSequenceQueueItem(message);
                        break;

                    case "UpdateSequenceQueueItem":
                        UpdateSequenceQueueItem(message);
                        break;

                    case "ResetSequenceQueueItemState":
                        ResetSequenceQueueItemState(message);
                        break;

                    case "SetQueueCompletionOperation":
                        SetQueueCompletionOperation(message);
                        break;

                    case "CheckAndSetEmergencyMethod":
                        CheckAndSetEmergencyMethod(message);
                        break;

                    case "GetSequenceQueue":
                        GetSequenceQueue(message);
                        break;

                    case "CheckSequenceQueue":
                        CheckSequenceQueue(message);
                        break;

                    case "CheckAndStartSequenceQueue":
                        CheckAndStartSequenceQueue(message);
                        break;

                    case "ForceSequenceQueueStart":
                        ForceSequenceQueueStart(message);
                        break;

                    case "StopQueueImmediately":
                        StopQueueImmediately(message);
                        break;

                    case "StopQueueAfterCurrentInjection":
                        StopQueueAfterCurrentInjection(message);
                        break;

                    case "StopQueueAfterCurrentSequence":
                        StopQueueAfterCurrentSequence(message);
                        break;

                    case "PauseQueueAfterCurrentInjection":
                        PauseQueueAfterCurrentInjection(message);
                        break;

                    case "ResumeQueue":
                        ResumeQueue(message);
                        break;

                    case "CheckAccessForMethodCommand":
                        CheckAccessForMethodCommand(message);
                        break;

                    case "CheckAndStartSmartXMethod":
                        CheckAndStartSmartXMethod(message);
                        break;

                    case "ForceSmartXMethodStart":
                        ForceSmartXMethodStart(message);
                        break;

                    case "GetGradientTimetable":
                        GetGradientTimetable(message);
                        break;

                    case "Online3rdPartyCommand":
                        Online3rdPartyCommand(message);
                        break;

                    case "SetDxControlOperationMode":
                        SetDxControlOperationMode(message);
                        break;

                    case "PauseQueueRunAfterEachInjection":
                        PauseQueueRunAfterEachInjection(message);
                        break;

                    case "ContinueToNextStage":
                        ContinueToNextStage(message);
                        break;

                    case "ContinueToNextInjection":
                        ContinueToNextInjection(message);
                        break;

                    case "SetTransientSequence":
                        SetTransientSequence(message);
                        break;

                    case "SetTransientInstrumentMethod":
                        SetTransientInstrumentMethod(message);
                        break;

                    case "SetTransientInjections":
                        SetTransientInjections(message);
                        break;

                    case "StartOnlineExtract":
                        StartOnlineExtract(message);
                        break;

                    case "GetSequenceData":
                        GetSequenceData(message);
                        break;

                    default:
                        // An unknown type becomes an InstrumentServerException naming the type,
                        // the request pipe id and the message text. The catch below records it,
                        // and the client gets no reply.
                        string ex = string.Format(CultureInfo.CurrentCulture,
                                                  Resources.ErrorUnknownMessageFormat,
                                                  message.Type, Pipe.Id,
                                                  message.ToString());
                        throw new InstrumentServerException(ex);
                }
            }
            catch (Exception exception)
            {
                // Failures that escape a handler end up here. These include errors obtaining the
                // response pipe, which happens before each handler's own try. The error is logged
                // with its stack trace, and the whole message chain goes to the audit trail of the
                // instrument named in the request.
                string errorText = InstrumentServerException.AllErrorMessages(exception);
                sm_Log.Error(exception.Message, exception);
                InstrumentServerQueue queue = m_Queues.GetQueue(message.Instrument);
                queue.LogAuditTrailMessage(errorText, AuditLevel.Error);
            }
        }

        /// <summary>Removes the broken response pipes from the collection of response pipes.</summary>
        private void RemoveBrokenResponsePipes()
        {
            // The list is created only when a broken pipe is found, so the common case allocates
            // nothing.
            List<WcfResponseDispatcher> brokenPipes = null;
            foreach (WcfResponseDispatcher responsePipe in m_ResponsePipes.Values)
            {
                // Broken pipes are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating its Values throws InvalidOperationException.
                if (!responsePipe.Pipe.IsConnectedAndCanRead)
                {
                    if (brokenPipes == null)
                        brokenPipes = new List<WcfResponseDispatcher>();

                    brokenPipes.Add(responsePipe);
                }
            }

            if (brokenPipes != null)
            {
                foreach (WcfResponseDispatcher responsePipe in brokenPipes)
                {
                    // Removal uses the pipe's own id, relying on the key matching Pipe.Id as set
                    // up in GetConnectedResponsePipe. A later request with the same id creates and
                    // connects a new dispatcher.
                    m_ResponsePipes.Remove(responsePipe.Pipe.Id);
                    responsePipe.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets a error in a response message.
        /// </summary>
        /// <param name="responseMessage">Response message to set the error in.</param>
        /// <param name="exception">The exception describing the error.</param>
        private static void SetErrorInResponse(InstrumentServerMessage responseMessage, Exception exception)
        {
            // The messages of the exception and all its inner exceptions are joined with CRLF, so
            // the client sees the whole chain and not only the outer message.
            string allErrorMessages = InstrumentServerException.AllErrorMessages(exception, "\r\n");
            responseMessage.SetParameter("Success", false);
            responseMessage.SetParameter("ErrorMessage", allErrorMessages);
        }

        /// <summary>
        /// Sets an "Access Denied" error in a response message.
        /// </summary>
        /// <param name="responseMessage">Response message to set the error in.</param>
        /// <param name="exception">The exception describing the error.</param>
        private static void SetAccessDeniedErrorInResponse(InstrumentServerMessage responseMessage, Exception exception)
        {
            SetErrorInResponse(responseMessage, exception);
            // The flag is added on top of the generic error, so the client can tell a permission
            // failure apart from other errors and still show the text.
            responseMessage.SetParameter("AccessDeniedError", true);
        }

        /// <summary>
        /// Sets an control missing error in a response message.
        /// </summary>
        /// <param name="message">Response message to set the error in.</param>
        /// <param name="exception">The exception describing the error.</param>
        private static void SetControlMissingErrorInResponse(InstrumentServerMessage message,
            ControlMissingException exception)
        {
            SetErrorInResponse(message, exception);
            // The flag marks that the caller does not hold control of the instrument; it sits
            // alongside Success false and the error text.
            message.SetParameter("ControlMissing", true);
        }


        /// <summary>
        /// Performs a control command.
        /// </summary>
        /// <param name="message">The command message.</param>
        /// <param name="executionMethod">The execution method performing the command.</param>
        /// <param name="responseMessageType">
        /// The message type of the response message that is sent to the WCF thread.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown later via WCF. So only the error text is sent to the WCF thread.")]
        private void PerformControlCommand(InstrumentServerMessage message, ControlCommandExecuteMethod executionMethod,
            string responseMessageType)
        {
            string instrument = message.Instrument;
            InstrumentServerMessage responseMessage = new InstrumentServerMessage(responseMessageType);
            responseMessage.Instrument = instrument;
            // The response pipe is obtained before the try. If that fails, the exception goes to
            // Dispatch and no reply is sent.
            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);

            try
            {
                // User data is extracted inside the try, so a missing or malformed 'User'
                // parameter comes back to the client as an ordinary error reply.
                LogonUserData userData = ExtractUserData(message);
                executionMethod(message, userData, responseMessage);
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                // Both access-denied exception types produce the same reply shape; they need
                // separate clauses because they are distinct types.
                SetAccessDeniedErrorInResponse(responseMessage, accessDeniedException);
            }
            catch (InstrumentServerAccessDeniedException accessDeniedException)
            {
                SetAccessDeniedErrorInResponse(responseMessage, accessDeniedException);
            }
            catch (ControlMissingException controlMissingException)
            {
                SetControlMissingErrorInResponse(responseMessage, controlMissingException);
            }
            catch (Exception exception)
            {
                // Only unexpected exceptions are logged. Access and control failures are expected
                // outcomes and are only reported to the client.
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                // The reply is sent on every path, success or failure, so the waiting client
                // always gets exactly one result message from this wrapper.
                response.Send(responseMessage);
            }
        }

        /// <summary>Logs a user on to an instrument.</summary>
        /// <param name="message">The pipe message containing the command.</param>
        private void LogOn(InstrumentServerMessage message)
        {
            // The reply type is LogOnResult; ExecuteLogOn fills in UserName and Success.
            PerformControlCommand(message, ExecuteLogOn, "LogOnResult");
        }

        private void ExecuteLogOn(InstrumentServerMessage commandMessage,
            LogonUserData connectionUserData, InstrumentServerMessage responseMessage)
        {
            string instrument = commandMessage.Instrument;
            InstrumentData data = InstrumentDataCollection[instrument];
            LicenseRetriever licenseRetriever = ExecThreadDispatcher.LicenseRetriever;

            if (connectionUserData == null)
                throw new ArgumentNullException("connectionUserData");
            if (responseMessage == null)
                throw new ArgumentNullException("responseMessage");

            // The instrument-level access check runs first. Its exceptions propagate to
            // PerformControlCommand and become an error reply with the access-denied flag where
            // applicable.
            data.CheckAccess(connectionUserData);
            // The extra check runs when the server has the license or the caller brings a context.
            // A caller with a context is checked even without the license, and the checker
            // receives both facts.
            if (licenseRetriever.SiiLicenseAvailable || connectionUserData.SiiContext != null)
            {
                SiiAccessChecker accessChecker = new SiiAccessChecker(data.Instrument,
                    licenseRetriever.SiiLicenseAvailable, connectionUserData.SiiContext);
                accessChecker.CheckAccess();
            }

            // Each successful logon is written to the instrument's audit trail through the
            // execution thread, with the user's full name and short name.
            string logOnText = string.Format(CultureInfo.CurrentCulture, Resources.MessageInstrumentLogOnFormat,
                connectionUserData.User.FullName, connectionUserData.User.Name, instrument);
            ExecThreadDispatcher.LogAuditTrailMessage(instrument, logOnText, AuditLevel.Information,
                AuditTrailMessageCategory.Information);

            // The reply returns the full name of the user who logged on, together with Success
            // true.
            responseMessage.SetParameter("UserName", connectionUserData.User.FullName);
            responseMessage.SetParameter("Success", true);
        }

        /// <summary>
        /// Registers a command for taking control in the receipt queue.
        /// </summary>
        /// <param name="message">The pipe message.</param>
        private void TakeControl(InstrumentServerMessage message)
        {
            // Uses the same executor as TakeOverControl. The executor tells the two apart by the
            // message Type; only the reply type differs here.
            PerformControlCommand(message, ExecuteTakeControl, "TakeControlResult");
        }

        /// <summary>Takes control over control over an instrument from another user.</summary>
        /// <param name="message">The pipe message containing the command.</param>
        private void TakeOverControl(InstrumentServerMessage message)
        {
            PerformControlCommand(message, ExecuteTakeControl, "TakeOverControlResult");
        }

        private void ExecuteTakeControl(InstrumentServerMessage commandMessage,
            LogonUserData connectionUserData, InstrumentServerMessage responseMessage)
        {
            // The only difference between a plain take and a take-over is read from the request
            // type, not from a parameter.
            bool takeOverControl = (commandMessage.Type == "TakeOverControl");
            bool success;
            string instrument = commandMessage.Instrument;
            InstrumentData data = InstrumentDataCollection[instrument];
            LogonUserData oldControllingUsedData = data.ControllingUserData;

            if (connectionUserData == null)
                throw new ArgumentNullException("connectionUserData");
            if (responseMessage == null)
                throw new ArgumentNullException("responseMessage");

            // Throws when the caller holds neither ControlInstrument nor QueueControl. Nothing has
            // been changed at that point.
            CheckTakeControlPrivileges(connectionUserData, data.AccessControlList);

            // There are four cases. If nobody holds control, the caller takes it and the kernel is
            // told. If the same user id asks again, the stored user data is refreshed. If another
            // user holds control and this is a take-over, it is allowed only with
            // TakeOverInstrumentControl. Otherwise the request fails without throwing.
            if (oldControllingUsedData == null)
            {
                data.ControllingUserData = connectionUserData;
                SendTakeControlToRealTimeKernel(instrument, connectionUserData);
                success = true;
            }
            else if (oldControllingUsedData.User.Id == connectionUserData.User.Id)
            {
                // Matching is by user id, so a repeated request from the same user replaces the
                // stored logon data and no TakeControl message is sent again.
                data.ControllingUserData = connectionUserData;
                success = true;
            }
            else if (takeOverControl)
            {
                // Only if the user should take control already controlled by another user
                data.CheckPrivilege(connectionUserData, "TakeOverInstrumentControl");

                // The previous holder is replaced without a ReleaseControl message; only the new
                // owner is announced to the kernel.
                data.ControllingUserData = connectionUserData;
                SendTakeControlToRealTimeKernel(instrument, connectionUserData);
                success = true;
            }
            else
            {
                success = false;
                // Reported as its own flag next to Success false, rather than as an exception with
                // error text.
                responseMessage.SetParameter("DifferentUserHasControl", true);
            }

            responseMessage.SetParameter("Success", success);
        }

        /// <summary>
        /// Sets the Dx control operation mode.
        /// </summary>
        /// <param name="message">The pipe message.</param>
        private void SetDxControlOperationMode(InstrumentServerMessage message)
        {
            // Goes through the queue-modification wrapper, so the caller must hold control and
            // QueueControl before the mode is forwarded.
            PerformQueueModification(message, ExecuteSetDxControlOperationMode,
                "SetDxControlOperationModeResult");
        }

        private void ExecuteSetDxControlOperationMode(InstrumentServerQueue queue,
            InstrumentServerMessage commandMessage, LogonUserData connectionUserData)
        {
            bool? newDxControlOperationMode = commandMessage.ParameterValueAsBool("NewDxControlOperationMode");
            string instrument = commandMessage.Instrument;

            if (connectionUserData == null)
                throw new ArgumentNullException("connectionUserData");
            // The parameter must be present and readable as a bool. Otherwise the
            // ArgumentNullException becomes an error reply from the wrapper.
            if (!newDxControlOperationMode.HasValue)
                throw new ArgumentNullException("newDxControlOperationMode");

            SendSetDxControlOperationModeToRealTimeKernel(instrument, newDxControlOperationMode.Value);
        }

        /// <summary>Registers a command for pause queue after each injection.</summary>
        /// <param name="message">The pipe message.</param>
        private void PauseQueueRunAfterEachInjection(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecutePauseQueueRunAfterEachInjection,
                "PauseQueueRunAfterEachInjectionResult");
        }

        private void ExecutePauseQueueRunAfterEachInjection(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            // A missing Pause parameter means false. The flag and the caller's logon name are
            // forwarded to the execution thread in a new message, not in the original request.
            bool pause = message.ParameterValue("Pause", false);
            InstrumentServerMessage pauseQueue = new InstrumentServerMessage("PauseQueueRunAfterEachInjection", queue.InstrumentName);
            pauseQueue.SetParameter("Pause", pause);
            pauseQueue.SetParameter("UserLogOn", userData.User.Name);

            ExecThreadDispatcher.Send(pauseQueue);
        }

        /// <summary>Registers a command for to next stage of the instrument method.</summary>
        /// <param name="message">The pipe message.</param>
        private void ContinueToNextStage(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteContinueToNextStage,
                "ContinueToNextStageResult");
        }

        private void ExecuteContinueToNextStage(InstrumentServerQueue queue,
            InstrumentServerMessage commandMessage, LogonUserData connectionUserData)
        {
            string instrument = commandMessage.Instrument;

            if (connectionUserData == null)
                throw new ArgumentNullException("connectionUserData");

            // Forwarded to the execution thread; the Success in the reply only means that the
            // forward did not throw.
            SendContinueToNextStageToRealTimeKernel(instrument);
        }


        /// <summary>Registers a command for to next injection .</summary>
        /// <param name="message">The pipe message.</param>
        private void ContinueToNextInjection(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteContinueToNextInjection,
                "ContinueToNextInjectionResult");
        }

        private void SetTransientSequence(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteSetTransientSequence,
                "SetTransientSequenceResult");
        }

        private void ExecuteSetTransientSequence(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            // A non-empty payload is a compressed, serialized Sequence that becomes the queue's
            // transient sequence. A null or empty payload removes the transient sequence instead.
            byte[] compressedSeqData = message.Payload();
            if (compressedSeqData != null && compressedSeqData.Length > 0)
            {
                ISequence sequence = CmDataReader.DeserializeObjectFromCompressedData<Sequence>(compressedSeqData);
                queue.AddTransientSequence(sequence);
            }
            else
            {
                queue.RemoveTransientSequence();
            }
        }

        private void SetTransientInstrumentMethod(InstrumentServerMessage message)
        {
            // Emergency methods take the separate emergency path, which uses ready-check style
            // replies. Every other kind, or a missing Kind, goes through the normal
            // queue-modification wrapper.
            Nullable<int> methodKindArgument = message.ParameterValueAsInt("Kind");
            if (methodKindArgument.HasValue && methodKindArgument.Value == (int)InstrumentMethodKind.Emergency)
            {
                byte[] compressedMethodData = message.Payload();
                IInstrumentMethod method = null;
                if (compressedMethodData != null && compressedMethodData.Length > 0)
                {
                    method = CmDataReader.DeserializeObjectFromCompressedData<Data.InstrumentMethod>(compressedMethodData);
                }

                // Without a payload, method is null and the EmergencyMethod gets a null URL.
                // CheckAndSetEmergencyMethod handles that case by setting the method on the queue
                // and replying success at once.
                EmergencyMethod emergencyMethod = new EmergencyMethod(method?.Url);
                emergencyMethod.TransientMethod = method;
                CheckAndSetEmergencyMethod(message, emergencyMethod);
            }
            else
            {
                PerformQueueModification(message, ExecuteSetTransientInstrumentMethod,
                "SetTransientInstrumentMethodResult");
            }
        }

        private void ExecuteSetTransientInstrumentMethod(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            Nullable<int> methodKindArgument = message.ParameterValueAsInt("Kind");
            // Kind is only read here. If it is absent, Value throws InvalidOperationException,
            // which PerformQueueModification reports to the client without logging.
            InstrumentMethodKind method = (InstrumentMethodKind)methodKindArgument.Value;

            byte[] compressedMethodData = message.Payload();
            IInstrumentMethod instrumentMethod = null;
            if (compressedMethodData != null && compressedMethodData.Length > 0)
            {
                instrumentMethod = CmDataReader.DeserializeObjectFromCompressedData<Data.InstrumentMethod>(compressedMethodData);
            }

            // Injection methods go to the queue. SmartX methods are stored on the instrument data,
            // where a later StartupTransient SmartX start reads them. A null method from an empty
            // payload is passed on as is, and any other kind is rejected.
            switch (method)
            {
                case InstrumentMethodKind.Injection:
                    queue.SetTransientInjectionInstrumentMethod(instrumentMethod);
                    break;

                case InstrumentMethodKind.SmartX:
                    queue.InstrumentData.TransientSmartXBaseMethod = instrumentMethod;
                    break;

                default:
                    throw new InstrumentServerException(
                        string.Format(CultureInfo.CurrentCulture,
                            Resources.ErrorUnsupportedMethodKindFormat, method.ToString()));
            }
        }

        private void SetTransientInjections(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteSetTransientInjections,
                "SetTransientInjectionsResult");
        }

        private void ExecuteSetTransientInjections(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            // There are two modes. Without DataId, the request clears a range of transient
            // injections. With DataId, the injections were staged in shared data under that Guid
            // and are written into the transient sequence.
            string dataId = message.ParameterValue("DataId");
            Guid id;

            if (string.IsNullOrEmpty(dataId))
            {
                int index = message.ParameterValue("Index", 0);
                int count = message.ParameterValue("Count", 0);
                int transientSeqLength = 0;
                if (queue.InstrumentData.TransientSequence != null)
                {
                    transientSeqLength = queue.InstrumentData.TransientSequence.Injections.Count;
                }

                // Clamps the range to the transient sequence. Example: Index 2, Count 3 and 4
                // injections give min(4, 3) = 3, so slots 3 and then 2 are cleared. With no
                // transient sequence the length is 0, so maxIndex is at most -1 and nothing is
                // cleared for a non-negative index.
                int maxIndex = Math.Min(index + count - 1, transientSeqLength - 1);

                // Runs from the highest index down. The third argument is true only on the final
                // call, where i equals index.
                for (int i = maxIndex; i >= index; --i)
                {
                    queue.SetTransientInjection(i, null, i == index);
                }
            }
            else
            {
                // The Guid constructor throws FormatException for text that is not a Guid; the
                // wrapper turns that into an error reply.
                id = new Guid(dataId);
                object dataObject = WcfInstrument.SharedData.GetAndRemoveData(id);
                // Anything stored under the id that is not SerializedInjections is ignored, and
                // the request still succeeds.
                SerializedInjections serializedInjections = dataObject as SerializedInjections;
                if (serializedInjections != null)
                {
                    for (int i = 0; i < serializedInjections.Count; i++)
                    {
                        byte[] compressedInjData = serializedInjections.Data[i];
                        IInjection injection = CmDataReader.DeserializeObjectFromCompressedData<Injection>(compressedInjData);

                        // Each injection goes to StartIndex plus its offset. The flag is true only
                        // for the last item, so in both modes the final call of the batch is the
                        // one that carries it.
                        queue.SetTransientInjection(serializedInjections.StartIndex + i, injection, i == serializedInjections.Count - 1);
                    }
                }
            }
        }

        private void StartOnlineExtract(InstrumentServerMessage message)
        {
            // No user data is extracted and no control check is made here. The original request
            // object is forwarded to the execution thread unchanged.
            string wcfPipeId = message.ResponsePipeId;
            WcfResponseDispatcher response = GetConnectedResponsePipe(wcfPipeId);

            // The reply reuses the request type and carries no instrument. Success true means only
            // that the forward to the execution thread did not throw.
            InstrumentServerMessage instrumentServerMessage = new InstrumentServerMessage(message.Type);
            try
            {
                sm_Log.DebugFormat("Data Access Thread has received InstrumentServerPipe request to start online extract {0} on {1}", message.ParameterValue("OnlineExtract"), message.Instrument);
                ExecThreadDispatcher.Send(message);
                instrumentServerMessage.SetParameter("Success", true);
                response.Send(instrumentServerMessage);
            }
            catch (Exception exception)
            {
                SetErrorInResponse(instrumentServerMessage, exception);
                response.Send(instrumentServerMessage);
            }
        }

        /// <summary>Registers a command for to next injection .</summary>
        /// <param name="message">The pipe message.</param>
        private void ExecuteContinueToNextInjection(InstrumentServerQueue queue,
            InstrumentServerMessage commandMessage, LogonUserData connectionUserData)
        {
            // Unlike ContinueToNextStage, this does not message the kernel from here; the queue
            // receives the caller's data and performs the step.
            if (connectionUserData == null)
                throw new ArgumentNullException("connectionUserData");

            queue.ContinueToNextInjection(connectionUserData);
        }

        /// <summary>Checks take control privileges.</summary>
        /// <param name="userData">The user data for take control.</param>
        /// <param name="accessControlList">
        /// The access control list to grant the take control operation. <c>null</c> grants all.
        /// </param>
        private static void CheckTakeControlPrivileges(LogonUserData userData,
            IEnumerable<IAccessControlEntry> accessControlList)
        {
            // HasPrivilege evaluates the thread-local logon user. The caller is therefore
            // installed for the check, and the previous value is restored in the finally even when
            // the check throws.
            LogonUserData savedLogOnData = LogonData.ThreadLocalLogonUserData;
            try
            {
                LogonData.ThreadLocalLogonUserData = userData;
                bool hasPrivilege = LogonData.HasPrivilege(
                    accessControlList, "ControlInstrument");
                // Either privilege is enough; QueueControl is checked only when ControlInstrument
                // is missing.
                if (!hasPrivilege)
                {
                    bool hasQueuePrivilege = LogonData.HasPrivilege(
                        accessControlList, "QueueControl");

                    if (!hasQueuePrivilege)
                    {
                        // Both names are reported because neither was found. The exception carries
                        // the internal privilege names and a message built from their display
                        // names.
                        List<string> missingPrivileges = new List<string>(2);
                        missingPrivileges.Add("ControlInstrument");
                        missingPrivileges.Add("QueueControl");

                        string privilegeName = Privileges.GetPrivilegeName(missingPrivileges[0]);
                        string queuePrivilegeName = Privileges.GetPrivilegeName(missingPrivileges[1]);
                        string errorText = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.ErrorNoTakeControlPrivilegeFormat,
                            privilegeName, queuePrivilegeName);
                        throw new MissingPrivilegeException(missingPrivileges, errorText);
                    }
                }
            }
            finally
            {
                LogonData.ThreadLocalLogonUserData = savedLogOnData;
            }
        }

        /// <summary>Sends a TakeControl message to the real-time kernel.</summary>
        /// <param name="instrument">The name of the instrument.</param>
        /// <param name="userData">The user data taking control.</param>
        private void SendTakeControlToRealTimeKernel(string instrument, LogonUserData userData)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            if (userData == null)
                throw new ArgumentNullException("userData");

            // Announces the new owner to the kernel with logon name, full name and user id; the id
            // is sent as text.
            InstrumentServerMessage message = new InstrumentServerMessage("TakeControl");
            message.Instrument = instrument;

            FullUserData userFullData = userData.User;
            message.SetParameter("UserLogOn", userFullData.Name);
            message.SetParameter("UserName", userFullData.FullName);
            message.SetParameter("UserId", userFullData.Id.ToString());

            ExecThreadDispatcher.Send(message);
        }

        /// <summary>Sends a SetDxControlOperationMode message to the real-time kernel.</summary>
        /// <param name="instrument">The name of the instrument.</param>
        /// <param name="newDxControlOperationMode">The new Dx control operation mode.</param>
        private void SendSetDxControlOperationModeToRealTimeKernel(string instrument, bool newDxControlOperationMode)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);

            InstrumentServerMessage message = new InstrumentServerMessage("SetDxControlOperationMode");
            message.Instrument = instrument;
            message.SetParameter("NewDxControlOperationMode", newDxControlOperationMode);

            ExecThreadDispatcher.Send(message);
        }

        /// <summary>Sends a continue to nest stage message to the real-time kernel.</summary>
        /// <param name="instrument">The name of the instrument.</param>
        private void SendContinueToNextStageToRealTimeKernel(string instrument)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);

            InstrumentServerMessage message = new InstrumentServerMessage("ContinueToNextStage");
            message.Instrument = instrument;

            ExecThreadDispatcher.Send(message);
        }

        /// <summary>Releases control of an instrument.</summary>
        /// <param name="message">The pipe message containing the command.</param>
        private void ReleaseControl(InstrumentServerMessage message)
        {
            PerformControlCommand(message, ExecuteReleaseControl, "ReleaseControlResult");
        }

        private void ExecuteReleaseControl(InstrumentServerMessage commandMessage,
            LogonUserData connectionUserData, InstrumentServerMessage responseMessage)
        {
            string instrument = commandMessage.Instrument;
            InstrumentData data = InstrumentDataCollection[instrument];
            LogonUserData oldUserData = data.ControllingUserData;

            if (connectionUserData == null)
                throw new ArgumentNullException("connectionUserData");
            if (responseMessage == null)
                throw new ArgumentNullException("responseMessage");

            // Only the current holder can release control. For anyone else, or when nobody holds
            // it, nothing changes and Success is still true.
            if (oldUserData != null && oldUserData.User.Id == connectionUserData.User.Id)
            {
                data.ControllingUserData = null;
                // Passes the stored data of the holder rather than the caller's; at this point
                // both have the same user id.
                SendReleaseControlToRealTimeKernel(instrument, oldUserData);
            }

            responseMessage.SetParameter("Success", true);
        }

        /// <summary>Sends a release control message to the real-time kernel.</summary>
        /// <param name="instrument">The name of the instrument.</param>
        /// <param name="userData">The user data controlling the instrument before.</param>
        private void SendReleaseControlToRealTimeKernel(string instrument, LogonUserData userData)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            if (userData == null)
                throw new ArgumentNullException("userData");

            // The release message carries the logon name and full name but, unlike TakeControl, no
            // user id.
            InstrumentServerMessage message = new InstrumentServerMessage("ReleaseControl");
            message.Instrument = instrument;

            FullUserData userFullData = userData.User;
            message.SetParameter("UserLogOn", userFullData.Name);
            message.SetParameter("UserName", userFullData.FullName);

            ExecThreadDispatcher.Send(message);
        }

        /// <summary>Performs a queue modifying command received from the WCF thread.</summary>
        /// <param name="message">The command message.</param>
        /// <param name="executionMethod">The execution method performing the command.</param>
        /// <param name="responseMessageType">
        /// The message type of the response message that is sent to the WCF thread.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown later via WCF. So only the error text is sent to the WCF thread.")]
        private void PerformQueueModification(InstrumentServerMessage message,
            QueueChangingMethod executionMethod, string responseMessageType)
        {
            string instrument = message.Instrument;
            // The reply is created with the instrument already set. The response pipe is fetched
            // before the try, so a failure to get it escapes to Dispatch and no reply is sent.
            InstrumentServerMessage responseMessage = new InstrumentServerMessage(responseMessageType, instrument);
            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);

            try
            {
                LogonUserData userData = ExtractUserData(message);
                // GetQueue runs inside the try, so an unknown instrument name becomes an error
                // reply and does not reach Dispatch.
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                // Every queue modification requires that the caller currently holds control of the
                // instrument and has QueueControl. A failure here throws an exception handled by
                // the catch clauses below, and the executor never runs.
                queue.InstrumentData.CheckUserHasControlAndPrivilege(userData, "QueueControl");

                executionMethod(queue, message, userData);

                // Reached only when the executor returned normally; executors signal failure by
                // throwing.
                responseMessage.SetParameter("Success", true);
            }
            catch (ControlMissingException controlMissingException)
            {
                SetControlMissingErrorInResponse(responseMessage, controlMissingException);
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                SetAccessDeniedErrorInResponse(responseMessage, accessDeniedException);
            }
            catch (Exception exception)
            {
                // InstrumentServerException and InvalidOperationException are reported to the
                // client but not logged; any other exception type is logged with its stack trace
                // before the reply.
                if (exception is InstrumentServerException || exception is InvalidOperationException)
                {
                    //Do not log expected exceptions like NotIdle or other emergency method errors.
                }
                else
                {
                    sm_Log.Error(exception.Message, exception);
                }

                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                response.Send(responseMessage);
            }
        }

        /// <summary>Performs an add sequence queue item command.</summary>
        /// <param name="message">The queue add command.</param>
        private void AddSequenceQueueItem(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteAddSequenceQueueItem,
                "AddSequenceQueueItemResult");
        }

        private void ExecuteAddSequenceQueueItem(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            // Missing flags default to false. The URL is taken as given, and queue.Add receives
            // the new item built from these three values.
            bool equilibrate = message.ParameterValue("Equilibrate", false);
            Uri url = message.ParameterValueAsUri("Url");
            bool isWanImprovedClient = message.ParameterValue("IsWanImprovedClient", false);


            SequenceQueueItem item = new SequenceQueueItem(url, equilibrate, isWanImprovedClient);
            queue.Add(item);
        }

        /// <summary>Performs a remove sequence queue item command.</summary>
        /// <param name="message">The queue remove item command.</param>
        private void RemoveSequenceQueueItem(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteRemoveSequenceQueueItem,
                "RemoveSequenceQueueItemResult");
        }

        private void ExecuteRemoveSequenceQueueItem(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            // Index and ETag are passed to queue.Remove unchanged. A missing Index becomes the
            // literal -24, which the queue receives as is.
            int index = message.ParameterValue("Index", -24);
            string etag = message.ParameterValue("ETag");

            queue.Remove(index, etag);
        }

        /// <summary>Performs a remove sequence queue item command.</summary>
        /// <param name="message">The queue cancel item command.</param>
        private void CancelUploadingSequenceQueueItem(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteCancelUploadingSequenceQueueItem,
                "CancelUploadCommandResult");
        }

        private void ExecuteCancelUploadingSequenceQueueItem(InstrumentServerQueue queue,
            InstrumentServerMessage message, LogonUserData userdata)
        {
            // The same parameter handling as removal, including the -24 fallback, but the queue is
            // asked to cancel the upload of the item.
            int index = message.ParameterValue("Index", -24);
            string etag = message.ParameterValue("ETag");

            queue.CancelUploading(index, etag);
        }

        /// <summary>Performs a move sequence queue item command.</summary>
        /// <param name="message">The queue move item command.</param>
        private void MoveSequenceQueueItem(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteMoveSequenceQueueItem,
                "MoveSequenceQueueItemResult");
        }

        private void ExecuteMoveSequenceQueueItem(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            // Both positions fall back to -24 when absent and are passed with the ETag to
            // queue.Move.
            int currentIndex = message.ParameterValue("CurrentIndex", -24);
            int newIndex = message.ParameterValue("NewIndex", -24);
            string etag = message.ParameterValue("ETag");

            queue.Move(currentIndex, newIndex, etag);
        }

        /// <summary>Performs an update sequence queue item command.</summary>
        /// <param name="message">The queue update command.</param>
        private void UpdateSequenceQueueItem(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteUpdateSequenceQueueItem,
                "UpdateSequenceQueueItemResult");
        }

        private void ExecuteUpdateSequenceQueueItem(InstrumentServerQueue queue,
            InstrumentServerMessage message, LogonUserData userData)
        {
            // Index falls back to -3 here. Equilibrate defaults to false, while StartTime and
            // Destination keep whatever the typed lookups return when the parameters are absent.
            int index = message.ParameterValue("Index", -3);
            string etag = message.ParameterValue("ETag");

            var commandParameter = new QueueItemUpdateParameters(index, etag);
            commandParameter.Equilibrate = message.ParameterValue("Equilibrate", false);
            commandParameter.StartTime = message.ParameterValueAsDateTimeOffset("StartTime");
            commandParameter.Destination  = message.ParameterValueAsUri("Destination");

            queue.Update(commandParameter);
        }

        /// <summary>
        /// Performs a reset sequence queue item state command.
        /// </summary>
        /// <param name="message">The command message containing id of the corresponding queue item.</param>
        private void ResetSequenceQueueItemState(InstrumentServerMessage message)
        {
            PerformQueueModification(message, ExecuteResetSequenceQueueItemState,
                "ResetSequenceQueueItemStateResult");
        }

        /// <summary>
        /// Static because it only uses the queue passed in.
        /// </summary>
        private static void ExecuteResetSequenceQueueItemState(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            int index = message.ParameterValue("Index", -24);
            string etag = message.ParameterValue("ETag");

            queue.ResetItemState(index, etag);
        }

        /// <summary>
        /// Performs a set queue completion operation command.
        /// </summary>
        /// <param name="message">The command message containing the new queue completion operation.</param>
        private void SetQueueCompletionOperation(InstrumentServerMessage message)
        {
            // The reply type is SetCompletionOperationResult, which differs from the request type
            // name.
            PerformQueueModification(message, ExecuteSetQueueCompletionOperation,
                "SetCompletionOperationResult");
        }

        private void ExecuteSetQueueCompletionOperation(InstrumentServerQueue queue, InstrumentServerMessage message,
            LogonUserData userData)
        {
            Nullable<int> completionOperationArgument = message.ParameterValueAsInt("CompletionOperation");
            // Missing or non-integer input raises an ArgumentException naming the parameter; the
            // wrapper logs it and reports it.
            if (!completionOperationArgument.HasValue)
            {
                string errorText = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingParameterFormat,
                    "CompletionOperation");
                throw new ArgumentException(errorText);
            }

            // The integer is cast as received; this method makes no range check.
            queue.CompletionOperation = (QueueCompletionOperation)completionOperationArgument.Value;
        }

        /// <summary>
        /// Sets the emergency method after a ready check.
        /// </summary>
        /// <param name="commandMessage">The message with the 'set emergency method command'.</param>
        private void CheckAndSetEmergencyMethod(InstrumentServerMessage commandMessage)
        {
            // Builds the EmergencyMethod from the Url parameter alone.
            // SetTransientInstrumentMethod uses the other overload to pass a transient method as
            // well.
            Uri remoteLocation = commandMessage.ParameterValueAsUri("Url");
            EmergencyMethod emergencyMethod = new EmergencyMethod(remoteLocation);
            CheckAndSetEmergencyMethod(commandMessage, emergencyMethod);
        }

        /// <summary>
        /// Sets the emergency method after a ready check.
        /// </summary>
        /// <param name="commandMessage">The message with the 'set emergency method command'.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The error text is sent to the WCF thread as a ready-check result.")]
        private void CheckAndSetEmergencyMethod(InstrumentServerMessage commandMessage, EmergencyMethod emergencyMethod)
        {
            string instrument = commandMessage.Instrument;
            string responsePipeId = commandMessage.ResponsePipeId;
            string responseMessageType = "SetEmergencyMethodResult";

            // Checked before the try, so this exception goes to Dispatch instead of producing a
            // reply.
            if (emergencyMethod == null)
                throw new ArgumentNullException("emergencyMethod");

            try
            {
                Uri remoteLocation = emergencyMethod.OriginalUrl;
                bool isWanImprovedClient = commandMessage.ParameterValue("IsWanImprovedClient", false);
                LogonUserData userData = ExtractUserData(commandMessage);
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                queue.InstrumentData.CheckUserHasControlAndPrivilege(userData, "QueueControl");
                // There are three routes. A null URL, or a local or transient one, is checked and
                // set directly on the queue. Any other URL is handled by a long-term command that
                // receives the pipe id and reply type.
                if (remoteLocation == null || InstrumentDataItemUtilities.IsLocal(remoteLocation) || InstrumentDataItemUtilities.IsTransient(remoteLocation))
                {
                    queue.CheckAndSet(emergencyMethod, userData, responsePipeId);
                    // Only the null-URL case replies here. For local or transient URLs this method
                    // sends nothing after CheckAndSet returns.
                    if (remoteLocation == null)
                    {
                        InstrumentServerMessage response = new InstrumentServerMessage(responseMessageType, instrument);
                        WcfResponseDispatcher pipe = GetConnectedResponsePipe(responsePipeId);
                        response.SetParameter("Success", true);
                        pipe.Send(response);
                    }
                }
                else
                {
                    ILongTermCommand command = new AssignEmergencyMethodCommand(remoteLocation, queue, userData, responsePipeId,
                        responseMessageType, isWanImprovedClient);
                    // The command is started and registered on the instrument data; this method
                    // sends no reply for it.
                    queue.InstrumentData.BeginAndAdd(command);
                }
            }
            catch (ControlMissingException)
            {
                // Failures here use the ready-check reply shape: a summary with
                // ReadyCheckHasErrors true plus the specific flag.
                SendControlMissingExceptionResponse(responsePipeId, responseMessageType, instrument);
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                SendAccessDeniedExceptionResponse(responsePipeId, responseMessageType, instrument, accessDeniedException);
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);
                // Unexpected failures are logged and sent as a ready-check result followed by the
                // error summary.
                SendReadyCheckExceptionResponse(responsePipeId, responseMessageType, instrument, exception);
            }
        }

        /// <summary>
        /// Performs the get sequence queue command.
        /// </summary>
        /// <param name="message">The command message.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown later via WCF. So only the error text is sent to the WCF thread.")]
        private void GetSequenceQueue(InstrumentServerMessage message)
        {
            string instrument = message.Instrument;
            // This summary reply is sent last; all item messages go out before it on the same
            // pipe.
            InstrumentServerMessage responseMessage = new InstrumentServerMessage("GetSequenceQueueResult");
            responseMessage.Instrument = instrument;
            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);

            try
            {
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);

                // Sends one message for each pending item and then one for each recent item, each
                // carrying the item serialized as XML.
                for (int i = 0; i < queue.Count; i++)
                {
                    SequenceQueueItem item = queue.Get(i);
                    InstrumentServerMessage itemResponseMessage = CreateQueueItemMesssage(item, instrument);
                    response.Send(itemResponseMessage);
                }

                for (int i = 0; i < queue.RecentCount; i++)
                {
                    SequenceQueueItem item = queue.GetRecent(i);
                    InstrumentServerMessage itemResponseMessage = CreateQueueRecentItemMesssage(item, instrument);
                    response.Send(itemResponseMessage);
                }

                // The summary carries the queue's change id as ETag, the state and completion
                // operation as integers, and the emergency method URLs when they are set.
                responseMessage.SetParameter("ETag", queue.ChangeId);
                responseMessage.SetParameter("State", (int)queue.State);
                responseMessage.SetParameter("CompletionOperation", (int)queue.CompletionOperation);
                AddEmergencyMethodData(responseMessage, queue.EmergencyMethod);
                responseMessage.SetParameter("Success", true);
            }
            catch (Exception exception)
            {
                // If a failure happens partway through, the item messages already sent stay sent,
                // and the summary then reports the error.
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                response.Send(responseMessage);
            }
        }

        /// <summary>
        /// Creates queue message
        /// </summary>
        /// <param name="item">a queue item</param>
        /// <param name="instrument">name of the instrument</param>
        /// <returns>a queue item</returns>
        internal static InstrumentServerMessage CreateQueueItemMesssage(SequenceQueueItem item, string instrument)
        {
            // Pending items use the message type SequenceQueueItem and recent ones use
            // SequenceQueueRecentItem; the payload format is the same for both.
            return CreateQueueItemMessage(item, instrument, "SequenceQueueItem");
        }

        /// <summary>
        /// Creates queue message
        /// </summary>
        /// <param name="item">a queue item</param>
        /// <param name="instrument">name of the instrument</param>
        /// <param name="messageType">the message type</param>
        /// <returns>a queue item</returns>
        private static InstrumentServerMessage CreateQueueItemMessage(SequenceQueueItem item, string instrument,
            string messageType)
        {
            InstrumentServerMessage itemResponseMessage = new InstrumentServerMessage(messageType, instrument);
            using (MemoryStream stream = new MemoryStream())
            {
                // The item is written under the element name SequenceQueueItem for both message
                // types. The document is saved to memory, and its bytes become the payload.
                CmDataWriter writer = new CmDataWriter();
                writer.Target.WriteObject("SequenceQueueItem", item);
                XmlDocument document = writer.XmlDocument;
                document.Save(stream);
                itemResponseMessage.SetPayload(stream.ToArray());
            }
            return itemResponseMessage;
        }

        /// <summary>
        /// Creates queue recent item message which is not required to be managed by WCF service.
        /// </summary>
        /// <param name="item">a queue item</param>
        /// <param name="instrument">name of the instrument</param>
        /// <returns>a queue item</returns>
        private static InstrumentServerMessage CreateQueueRecentItemMesssage(SequenceQueueItem item, string instrument)
        {
            return CreateQueueItemMessage(item, instrument, "SequenceQueueRecentItem");
        }

        /// <summary>
        /// Set the emergency method parameters in the queue information message.
        /// </summary>
        private static void AddEmergencyMethodData(InstrumentServerMessage message, EmergencyMethod method)
        {
            // The local URL is added only together with the original one; with no original URL
            // neither parameter is set.
            if (method.OriginalUrl != null)
            {
                message.SetParameter("EmergencyMethod", method.OriginalUrl);
                if (method.PureLocalUrl != null)
                    message.SetParameter("EmergencyMethodLocalUrl", method.PureLocalUrl);
            }
        }

        /// <summary>
        /// Performs a queue check or start command received from the WCF thread.
        /// </summary>
        /// <param name="message">The command message.</param>
        /// <param name="executionMethod">The execution method performing the command.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The error text is sent to the WCF thread as a ready-check result.")]
        private void PerformQueueCheckOrStart(InstrumentServerMessage message, QueueCheckOrStartMethod executionMethod)
        {
            string instrument = message.Instrument;

            try
            {
                // No reply is sent from here on success; the queue methods receive the whole
                // request, including its pipe id. Only failures are answered here, with the type
                // ReadyCheckResponse.
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                executionMethod(queue, message);
            }
            catch (ControlMissingException)
            {
                // Control-missing and access-denied failures are answered with the error summary
                // and its flag only.
                SendControlMissingExceptionResponse(message.ResponsePipeId, "ReadyCheckResponse", instrument);
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                SendAccessDeniedExceptionResponse(message.ResponsePipeId, "ReadyCheckResponse", instrument, accessDeniedException);
            }
            catch (Exception exception)
            {
                // All other failures, including an unknown instrument, go back as a ready-check
                // result followed by the summary, without being logged.
                SendReadyCheckExceptionResponse(message.ResponsePipeId, "ReadyCheckResponse", instrument, exception);
            }
        }

        private void CheckSequenceQueue(InstrumentServerMessage message)
        {
            PerformQueueCheckOrStart(message, ExecuteCheckSequenceQueue);
        }

        private void ExecuteCheckSequenceQueue(InstrumentServerQueue queue, InstrumentServerMessage message)
        {
            queue.ReadyCheck(message);
        }

        private void CheckAndStartSequenceQueue(InstrumentServerMessage message)
        {
            PerformQueueCheckOrStart(message, ExecuteCheckAndStartSequenceQueue);
        }

        private void ExecuteCheckAndStartSequenceQueue(InstrumentServerQueue queue, InstrumentServerMessage message)
        {
            queue.CheckAndStart(message);
        }

        private void ForceSequenceQueueStart(InstrumentServerMessage message)
        {
            PerformQueueCheckOrStart(message, ExecuteForceSequenceQueueStart);
        }

        private void ExecuteForceSequenceQueueStart(InstrumentServerQueue queue, InstrumentServerMessage message)
        {
            queue.ForceStart(message);
        }

        /// <summary>
        /// Sends a response as reaction to a control missing exception.
        /// </summary>
        /// <param name="responsePipeId">The identifier of the response pipe to send the error in.</param>
        /// <param name="responseMessageType">The message type of the response message to send.</param>
        /// <param name="instrument">The instrument the ready check was for.</param>
        private void SendControlMissingExceptionResponse(string responsePipeId, string responseMessageType, string instrument)
        {
            WcfResponseDispatcher response = GetConnectedResponsePipe(responsePipeId);
            // The control-missing reply has no ErrorMessage text. Only the flag and the error
            // summary tell the client what happened.
            InstrumentServerMessage message = FinalReadyCheckExceptionResponse(responseMessageType, instrument);
            message.SetParameter("ControlMissing", true);
            response.Send(message);
        }

        /// <summary>
        /// Sends a response as reaction to a access denied exception of the user management.
        /// </summary>
        /// <param name="responsePipeId">The identifier of the response pipe to send the error in.</param>
        /// <param name="responseMessageType">The message type of the response message to send.</param>
        /// <param name="instrument">The instrument the ready check was for.</param>
        /// <param name="exception">The access denied exception.</param>
        private void SendAccessDeniedExceptionResponse(string responsePipeId, string responseMessageType,
            string instrument, UserManagementException exception)
        {
            // The error text is joined with CRLF as in SetErrorInResponse, but Success is not set;
            // the summary flags carry the outcome.
            string errorText = InstrumentServerException.AllErrorMessages(exception, "\r\n");
            WcfResponseDispatcher response = GetConnectedResponsePipe(responsePipeId);
            InstrumentServerMessage message = FinalReadyCheckExceptionResponse(responseMessageType, instrument);
            message.SetParameter("AccessDeniedError", true);
            message.SetParameter("ErrorMessage", errorText);
            response.Send(message);
        }

        /// <summary>
        /// Creates a message after a ready check when it failed with an exception.
        /// </summary>
        /// <param name="messageType">The message type.</param>
        /// <param name="instrument">The name of the instrument.</param>
        /// <returns>The created message.</returns>
        private static InstrumentServerMessage FinalReadyCheckExceptionResponse(string messageType, string instrument)
        {
            var responseMessage = new InstrumentServerMessage(messageType, instrument);
            // Warnings false and errors true mark the ready check as failed.
            responseMessage.SetParameter("ReadyCheckHasWarnings", false);
            responseMessage.SetParameter("ReadyCheckHasErrors", true);
            return responseMessage;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown later via WCF. So only the error text is sent to the WCF thread.")]
        private void StopQueue(string stopCommand, InstrumentServerMessage message)
        {
            string instrument = message.Instrument;
            // All four stop and pause variants reply with StopQueueResult; the reply itself does
            // not say which command was sent.
            InstrumentServerMessage responseMessage = new InstrumentServerMessage("StopQueueResult");
            responseMessage.Instrument = instrument;
            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);

            try
            {
                LogonUserData userData = ExtractUserData(message);
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                // No control or privilege check is made in this method; the queue receives the
                // command name together with the caller's data.
                queue.RequestStop(stopCommand, userData);
                responseMessage.SetParameter("Success", true);
            }
            catch (ControlMissingException controlMissingException)
            {
                SetControlMissingErrorInResponse(responseMessage, controlMissingException);
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                SetAccessDeniedErrorInResponse(responseMessage, accessDeniedException);
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                response.Send(responseMessage);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a FaultException can be thrown later via WCF. So only the error text is sent to the WCF thread.")]
        private void ResumeQueue(string resumeCommand, InstrumentServerMessage message)
        {
            string instrument = message.Instrument;
            InstrumentServerMessage responseMessage = new InstrumentServerMessage("ResumeQueueResult");
            responseMessage.Instrument = instrument;
            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);

            try
            {
                LogonUserData userData = ExtractUserData(message);
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                // The same pattern as StopQueue, with ResumeQueueResult as the reply type and
                // RequestResume as the queue call.
                queue.RequestResume(resumeCommand, userData);
                responseMessage.SetParameter("Success", true);
            }
            catch (ControlMissingException controlMissingException)
            {
                SetControlMissingErrorInResponse(responseMessage, controlMissingException);
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                SetAccessDeniedErrorInResponse(responseMessage, accessDeniedException);
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                response.Send(responseMessage);
            }
        }

        private void StopQueueImmediately(InstrumentServerMessage message)
        {
            StopQueue("StopImmediately", message);
        }

        private void StopQueueAfterCurrentInjection(InstrumentServerMessage message)
        {
            StopQueue("StopAfterCurrentInjection", message);
        }

        private void StopQueueAfterCurrentSequence(InstrumentServerMessage message)
        {
            StopQueue("StopAfterCurrentSequence", message);
        }

        private void PauseQueueAfterCurrentInjection(InstrumentServerMessage message)
        {
            // Pausing uses the stop path, with its own command name.
            StopQueue("PauseAfterCurrentInjection", message);
        }

        private void ResumeQueue(InstrumentServerMessage message)
        {
            ResumeQueue("ResumeQueue", message);
        }

        /// <summary>Handles the message checking if access to methodes is granted.</summary>
        /// <param name="message">The message checking the access.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Only a pipe message can be sent via the named pipe to the WCF thread.")]
        private void CheckAccessForMethodCommand(InstrumentServerMessage message)
        {
            // These local flags feed the finally block, which always writes Success,
            // ControlMissing and AccessDeniedError. Only the generic catch clears success.
            bool controlMissingError = false;
            bool accessDeniedError = false;
            bool success = true;

            string instrument = message.Instrument;
            string responsePipeId = message.ResponsePipeId;
            string messageType = "MethodCommandAccessCheckResult";
            string accessControlList = null;

            LogonUserData userData;
            InstrumentData data;
            InstrumentServerMessage responseMessage = new InstrumentServerMessage(messageType);
            WcfResponseDispatcher response = GetConnectedResponsePipe(responsePipeId);
            responseMessage.Instrument = instrument;

            try
            {
                userData = ExtractUserData(message);
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                data = queue.InstrumentData;
                // The caller must hold control and ControlInstrument. While the queue runs,
                // ControlInstrumentWhileQueueIsRunning is needed as well.
                data.CheckUserHasControlAndPrivilege(userData, "ControlInstrument");
                if (queue.IsRunning)
                {
                    data.CheckPrivilege(userData, "ControlInstrumentWhileQueueIsRunning");
                }
                if (data.AccessControlList != null)
                {
                    // The access control list is returned as text when the instrument has one;
                    // with none, the parameter is left out.
                    accessControlList = AccessControlHelper.AclToString(data.AccessControlList);
                }
            }
            catch (ControlMissingException e)
            {
                controlMissingError = true;
                SetControlMissingErrorInResponse(responseMessage, e);
            }
            catch (UserManagementAccessDeniedException e)
            {
                accessDeniedError = true;
                SetAccessDeniedErrorInResponse(responseMessage, e);
            }
            catch (Exception exception)
            {
                success = false;
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                // Written after the catch blocks have run, so these values replace any Success
                // value set there.
                responseMessage.SetParameter("Success", success);
                responseMessage.SetParameter("ControlMissing", controlMissingError);
                responseMessage.SetParameter("AccessDeniedError", accessDeniedError);
                if (!string.IsNullOrEmpty(accessControlList))
                    responseMessage.SetParameter("AccessControlList", accessControlList);

                response.Send(responseMessage);
            }
        }

        private void CheckAndStartSmartXMethod(InstrumentServerMessage message)
        {
            // StartSmartX and ForceSmartXStart are the command names passed on to the queue or the
            // long-term command; all other logic is shared.
            PerformSmartXStart(message, "StartSmartX");
        }

        private void ForceSmartXMethodStart(InstrumentServerMessage message)
        {
            PerformSmartXStart(message, "ForceSmartXStart");
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The error text is sent to the WCF thread as a ready-check result.")]
        private void PerformSmartXStart(InstrumentServerMessage message, string realTimeKernelCommand)
        {
            string instrument = message.Instrument;
            const string messageType = "StartSmartXResult";

            try
            {
                Nullable<int> intOperation = message.ParameterValueAsInt("Operation");
                // A missing Operation makes Value throw InvalidOperationException, which ends up
                // in the generic catch as a ready-check error.
                SmartXOperation operation = (SmartXOperation)intOperation.Value;
                LogonUserData userData = ExtractUserData(message);
                ILongTermCommand longTermCommand = null;
                IInstrumentMethod baseMethod = null;
                SmartXMethodType smartXType;
                InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
                // Control and QueueControl are checked before any base method is resolved or any
                // command is created.
                queue.InstrumentData.CheckUserHasControlAndPrivilege(userData, "QueueControl");
                switch (operation)
                {
                    case SmartXOperation.StartupRemote:
                        {
                            Uri remoteLocation = message.ParameterValueAsUri("Url");
                            bool isWanImprovedClient = message.ParameterValue("IsWanImprovedClient", false);
                            smartXType = SmartXMethodType.Startup;
                            // Local or transient URLs resolve the base method synchronously. Other
                            // URLs need a long-term command that fetches the method.
                            if (InstrumentDataItemUtilities.IsLocal(remoteLocation) || InstrumentDataItemUtilities.IsTransient(remoteLocation))
                            {
                                baseMethod = SmartXServerUtilities.BaseMethod(remoteLocation, smartXType);
                            }
                            else
                            {
                                longTermCommand =
                                    CreateStartSmartXCommand(remoteLocation, smartXType, realTimeKernelCommand,
                                        queue, userData, message.ResponsePipeId, messageType, isWanImprovedClient);
                            }
                        }
                        break;

                    case SmartXOperation.StartupEquilibration:
                        {
                            smartXType = SmartXMethodType.Startup;
                            // Equilibration uses the queue's own base method, so no URL is read.
                            baseMethod = queue.EquilibrationBaseMethod();
                            break;
                        }

                    case SmartXOperation.StartupTransient:
                        {
                            smartXType = SmartXMethodType.Startup;
                            // Uses the SmartX method stored by a SetTransientInstrumentMethod
                            // request of kind SmartX; without one the start fails with
                            // InvalidOperationException.
                            baseMethod = this.InstrumentDataCollection[instrument].TransientSmartXBaseMethod;
                            if (baseMethod == null)
                            {
                                throw new InvalidOperationException(
                                    Resources.ErrorNoTransientSmartStartupBaseMethod);
                            }

                            break;
                        }

                    case SmartXOperation.Shutdown:
                    case SmartXOperation.ShutdownEquilibration:
                        {
                            if (operation == SmartXOperation.Shutdown)
                            {
                                smartXType = SmartXMethodType.Shutdown;
                            }
                            else
                            {
                                smartXType = SmartXMethodType.ShutdownEquilibration;
                            }

                            // May return a base method or, through the out parameter, a command;
                            // the check after the switch picks between them.
                            baseMethod = DirectSmartShutdownBaseMethod(out longTermCommand,
                                instrument, smartXType, realTimeKernelCommand, queue, userData,
                                message.ResponsePipeId);
                        }
                        break;

                    default:
                        // Any other operation value, including integers outside the named members,
                        // is rejected.
                        throw new NotSupportedException();
                }

                // A set command means the base method still has to be fetched, so the start is
                // left to that command. Otherwise the queue starts at once, with null as the third
                // argument.
                if (longTermCommand == null)
                {
                    queue.StartSmartX(smartXType, baseMethod, null, userData, realTimeKernelCommand,
                                      message.ResponsePipeId);
                }
                else
                {
                    queue.InstrumentData.BeginAndAdd(longTermCommand);
                }
            }
            catch (ControlMissingException)
            {
                SendControlMissingExceptionResponse(message.ResponsePipeId, messageType, instrument);
                return;
            }
            catch (UserManagementAccessDeniedException accessDeniedException)
            {
                SendAccessDeniedExceptionResponse(message.ResponsePipeId, messageType, instrument,
                    accessDeniedException);
                return;
            }
            catch (Exception exception)
            {
                // Logging is skipped while unit tests run; the ready-check error reply is sent
                // either way.
                if (!InstrumentData.ExecutingUnitTests)
                {
                    sm_Log.Error("The direct SmartX start failed.", exception);
                }

                SendReadyCheckExceptionResponse(message.ResponsePipeId, messageType, instrument,
                    exception);
                return;
            }
        }

        private static ILongTermCommand CreateStartSmartXCommand(Uri networkBaseMethodUrl,
            SmartXMethodType smartXType, string realTimeKernelCommand, InstrumentServerQueue queue,
            LogonUserData userData, string responsePipeId, string responseMessageType,
            bool isWanImprovedClient)
        {
            // The item type is read from the item cache for the URL before anything is created.
            ItemTypeId baseMethodTypeId = ItemCache.GetItemTypeFromUri(networkBaseMethodUrl).ItemTypeId;
            // The queue must be idle before a long-term start is created; otherwise the exception
            // reaches PerformSmartXStart and becomes an error reply.
            queue.AssureIsIdle();

            ILongTermCommand longTermCommand;
            // Instrument methods and EWorkflow items get different command types. Any other item
            // type is an error that names the URL.
            switch (baseMethodTypeId)
            {
                case ItemTypeId.InstrumentMethod:
                    longTermCommand =
                        new StartSmartXCommand(networkBaseMethodUrl, smartXType, realTimeKernelCommand,
                            queue, userData, responsePipeId, responseMessageType,
                            isWanImprovedClient);
                    break;

                case ItemTypeId.EWorkflow:
                    longTermCommand =
                        new StartSmartXOfEWorkflowCommand(networkBaseMethodUrl, smartXType,
                            realTimeKernelCommand, queue, userData, responsePipeId,
                            responseMessageType, isWanImprovedClient);
                    break;

                default:
                    string errorText = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorIllegalSmartXBaseMethodTypeFormat,
                        networkBaseMethodUrl.ToString());
                    throw new InvalidOperationException(errorText);
            }
            return longTermCommand;
        }

        private IInstrumentMethod DirectSmartShutdownBaseMethod(out ILongTermCommand command, string instrument,
            SmartXMethodType smartXType, string realTimeKernelCommand,
            InstrumentServerQueue queue, LogonUserData userData, string responsePipeId)
        {
            InstrumentData instrumentData = this.InstrumentDataCollection[instrument];
            IInstrumentMethod baseMethod = null;
            command = null;

            try
            {
                // In the normal case the shutdown base method is found from the instrument data,
                // and no command is needed.
                baseMethod = SmartXServerUtilities.ShutdownBaseMethod(instrumentData, smartXType);
            }
            catch (ItemNotFoundException)
            {
                // When the method is not found, the remote URL of the last started method is used
                // to fetch it. The reply type is fixed to StartSmartXResult and the WAN flag to
                // false. Without a remembered URL, the original ItemNotFoundException is rethrown.
                Uri remoteUrl = instrumentData.RemoteLocationOfLastStartedMethod;
                if (remoteUrl != null)
                {
                    command = CreateStartSmartXCommand(remoteUrl, smartXType, realTimeKernelCommand,
                        queue, userData, responsePipeId, "StartSmartXResult", false);
                }
                else
                {
                    throw;
                }
            }

            return baseMethod;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
           Justification = "Only a pipe message can be sent via the named pipe to the WCF thread.")]
        private void GetGradientTimetable(InstrumentServerMessage message)
        {

            string responseMessageType = "GetGradientTimetableResult";
            string instrument = message.Instrument;
            string existingETag = message.ParameterValue("ETag");

            InstrumentServerMessage serverMessage = new InstrumentServerMessage(responseMessageType);
            serverMessage.Instrument = instrument;

            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);
            try
            {
                InstrumentData data = m_InstrumentDataCollection.GetData(instrument);
                DeviceTimetables deviceTimetables = data.GradientTimetable;
                IList<AuditTrailMessage> gradientSteps = deviceTimetables.Steps;
                // Steps are sent only when the client's ETag is missing or differs. Example: if
                // the client sends 'A' and the timetable's ETag is 'A', only the summary goes out;
                // an empty ETag gets every step.
                if (string.IsNullOrEmpty(existingETag) || existingETag != deviceTimetables.ETag)
                {
                    if (gradientSteps != null)
                    {
                        string messageTypeGradientStep = "GradientStep";
                        foreach (AuditTrailMessage gradientStep in gradientSteps)
                        {
                            // Each step is converted into its own GradientStep message, and all of
                            // them precede the summary.
                            InstrumentServerMessage messageGradientStep = AuditTrailMessageConverter.ToPipeMessage
                                (gradientStep, messageTypeGradientStep);
                            response.Send(messageGradientStep);
                        }
                    }
                }

                // The current ETag is always returned, so the client has a value to send back in
                // its next request.
                serverMessage.SetParameter("ETag", deviceTimetables.ETag);
                serverMessage.SetParameter("Success", true);
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(serverMessage, exception);
            }
            finally
            {
                response.Send(serverMessage);
            }
        }

        private void Online3rdPartyCommand(InstrumentServerMessage message)
        {
            string pipeId = message.ResponsePipeId;
            WcfResponseDispatcher response = GetConnectedResponsePipe(pipeId);

            InstrumentServerMessage responseMessage = new InstrumentServerMessage(message.Type);
            try
            {
                if (message.Type != "Online3rdPartyCommand")
                {
                    throw new InstrumentServerException("Wrong message type for Online3rdPartyCommand");
                }

                // A request without a recipient is answered with an error reply and is not
                // forwarded.
                if (!message.ContainsParameter("Online3rdPartyRecipient"))
                {
                    throw new InstrumentServerException("Online3rdPartyRecipient parameter is missing");
                }

                // Control is checked only when the request asks for it. A missing flag makes the
                // cast throw InvalidOperationException, which produces an error reply.
                if ((bool)message.ParameterValueAsBool("Online3rdPartyNeedsControl"))
                {
                    string instrumentName = message.Instrument;
                    InstrumentData instrumentData = m_InstrumentDataCollection.GetData(instrumentName);

                    LogonUserData userData = ExtractUserData(message);
                    instrumentData.CheckUserHasControlAndPrivilege(userData, "ControlInstrument");
                }

                // remove the user data from parameters
                message.RemoveParameter("User");
                // The user data and the control flag are removed from the same message object
                // before it is forwarded to the preflight dispatcher. On success this method sends
                // no reply.
                message.RemoveParameter("Online3rdPartyNeedsControl");

                DataToPreflightDispatcher.Send(message);
            }
            catch (ControlMissingException controlMissingException)
            {
                SetControlMissingErrorInResponse(responseMessage, controlMissingException);
                response.Send(responseMessage);
            }
            catch (MissingPrivilegeException ex)
            {
                // A missing privilege is reported with the access-denied flag.
                SetAccessDeniedErrorInResponse(responseMessage, ex);
                response.Send(responseMessage);
            }
            catch (Exception exception)
            {
                SetErrorInResponse(responseMessage, exception);
                response.Send(responseMessage);
            }
        }

        /// <summary>
        /// Extracts the sequence data from the message.
        /// </summary>
        /// <param name="message">the message.</param>
        private void GetSequenceData(InstrumentServerMessage message)
        {
            InstrumentServerMessage responseMessage = new InstrumentServerMessage("GetSequenceDataResult");
            WcfResponseDispatcher response = GetConnectedResponsePipe(message.ResponsePipeId);

            try
            {
                Uri url = message.ParameterValueAsUri("Url");
                // Only local or transient URLs are served. A null URL, or any other URL, yields
                // InvalidMessageParameterException in the reply.
                bool isTransient = InstrumentDataItemUtilities.IsTransient(url);

                if (url != null && (InstrumentDataItemUtilities.IsLocal(url) || isTransient))
                {
                    ISequence sequence = null;

                    if (isTransient)
                    {
                        InstrumentData data = this.InstrumentDataCollection[message.Instrument];

                        // A transient URL is served only if it equals the URL of the transient
                        // sequence the instrument data currently holds.
                        if (data.TransientSequence != null && data.TransientSequence.Url.Equals(url))
                        {
                            sequence = data.TransientSequence;
                        }
                    }
                    else
                    {
                        IDataItem parent = null;
                        // Walks from the URL toward the root until a cached item is found, moving
                        // by ParentUri and stopping once one segment remains. Example: a path
                        // /a/b/c has the Segments /, a/, b/ and c, so its length is 4.
                        for (Uri item = url; item.Segments.Length > 1; item = item.ParentUri())
                        {
                            if (ItemCache.TryGetItem(item, out parent))
                                break;
                        }
                        if (parent != null)
                        {
                            InstrumentServerQueue queue = this.m_Queues.GetQueue(message.Instrument);
                            // The running sequence is left as it is; any other cached item is
                            // reloaded first.
                            if (parent != queue.RunningSequence)
                            {
                                parent.Reload();
                            }
                            // When the cached hit is an ancestor, the sequence itself is looked up
                            // again after the reload. When it is the URL itself, it is used
                            // directly.
                            if (parent.Url != url)
                            {
                                ItemCache.TryGetItem(url, out sequence);
                            }
                            else
                            {
                                sequence = parent as ISequence;
                            }
                        }
                    }

                    if (sequence != null)
                    {
                        Guid id = Guid.NewGuid();
                        // Only each injection's relative id and status code are published, stored
                        // under a new Guid in shared data; the reply carries just that id. A
                        // status with no value becomes 0.
                        SequenceData data = new SequenceData(sequence.Injections.Cast<IInjection>().Select(inj => new KeyValuePair<int, int>(inj.RelativeId, (int)inj.Status.Value.GetValueOrDefault())).ToList());
                        WcfInstrument.SharedData.Add(id, data);

                        responseMessage.SetParameter("SequenceDataId", id.ToString());
                        responseMessage.SetParameter("Success", true);
                    }
                    else
                    {
                        // When no sequence is found, the error reply names the URL.
                        SetErrorInResponse(responseMessage, new ItemNotFoundException(url));
                    }
                }
                else
                {
                    SetErrorInResponse(responseMessage, new InvalidMessageParameterException());
                }
            }
            catch (Exception exception)
            {
                sm_Log.Error(exception.Message, exception);
                SetErrorInResponse(responseMessage, exception);
            }
            finally
            {
                // One reply is sent on every path, after any shared data has been stored.
                response.Send(responseMessage);
            }
        }

        #endregion // Operations

    }
}
