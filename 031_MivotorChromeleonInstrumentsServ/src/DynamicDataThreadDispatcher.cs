using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.InstrumentServerInterfaces;
using log4net;

namespace Mivotor.Chromeleon.Instruments.Server {

    /// <summary>
    /// This class implements a dispatcher of messages of the instrument server instance for the data thread.
    /// </summary>
    internal class DynamicDataThreadDispatcher : PipeMessageDispatcher {

        #region Static Data

        /// <summary>
        /// Definition of log file.
        /// </summary>
        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DynamicDataThreadDispatcher)));

        #endregion

        #region Instance Data

        /// <summary>
        /// The dispatcher for the execution thread.
        /// </summary>
        private readonly ExecToDataThreadDispatcher m_ExecThreadDispatcher;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="execThreadDispatcher">The dispatcher for the execution thread.</param>
        /// <param name="pipeId">Unique pipe ID for this process.</param>
        internal DynamicDataThreadDispatcher(ExecToDataThreadDispatcher execThreadDispatcher, string pipeId)
            : base(pipeId) {
            // The exec dispatcher is the single source for instrument data, queues and the
            // pre-flight dispatcher, so a null here would fail later in every property getter
            // instead of at construction.
            if (execThreadDispatcher == null) {
                throw new ArgumentNullException("execThreadDispatcher");
            }

            m_ExecThreadDispatcher = execThreadDispatcher;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the instrument data collection for this instrument server.
        /// </summary>
        internal InstrumentDataCollection InstrumentDataCollection {
            get {
                return ExecThreadDispatcher.InstrumentDataCollection;
            }
        }

        /// <summary>
        /// Gets the queues for the method execution thread.
        /// </summary>
        internal InstrumentServerQueueCollection Queues {
            get {
                return ExecThreadDispatcher.Queues;
            }
        }

        /// <summary>
        /// Gets the execution thread dispatcher for this instrument server.
        /// </summary>
        internal ExecToDataThreadDispatcher ExecThreadDispatcher {
            get {
                return m_ExecThreadDispatcher;
            }
        }

        /// <summary>
        /// Gets the pre-flight test thread dispatcher for this instrument server.
        /// </summary>
        internal DataThreadToPreflightDispatcher DataToPreflightDispatcher {
            get {
                return ExecThreadDispatcher.DataToPreflightDispatcher;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create the pipe to receive the commands.
        /// </summary>
        public void CreatePipe() {
            // The pipe only receives; replies go out through Send. 65536 is the buffer size in
            // bytes and 3 is passed straight to Pipe.Create.
            Pipe.Create(PipeDirection.In, PipeMode.Message, 65536, 3);
        }

        /// <summary>
        /// Closes the pipe. Call this method when the installation can be completed.
        /// </summary>
        public override void ClosePipe() {
            base.ClosePipe();
            // Messages queued for the old connection are dropped rather than replayed, so anything
            // not yet sent when the pipe closes is lost.
            WaitingMessages.Clear();
        }

        /// <summary>
        /// Recovers pipe connection if broken.
        /// </summary>
        /// <param name="errorCode">Error code which caused pipe connection drop.</param>
        public override void ReconnectPipe(int errorCode) {
            // Reconnecting is a full close and recreate; the error code is not used, so every
            // failure is handled the same way.
            ClosePipe();
            CreatePipe();
        }

        /// <summary>
        /// Process data thread queue.
        /// </summary>
        public override void DispatchMessages() {

            try {
                // Waiting messages are flushed only while connected, because sending on a pipe
                // that cannot read would fail again.
                if (Pipe.IsConnectedAndCanRead) {
                    var processNext = true;

                    // Dispatch remaining data to pf-test thread
                    SendWaitingMessages();

                    // Dispatch messages from exec/pf-test thread until queue is empty
                    while (processNext && Pipe.IsOpen) {
                        // Each received message is disposed after dispatch, so handlers must not
                        // keep a reference to it or its payload.
                        using (InstrumentServerMessage inMessage = Pipe.Receive()) {

                            // Null message signals the empty queue
                            if (null != inMessage) {
                                Dispatch(inMessage);
                            }
                            else {
                                processNext = false;
                            }
                        }
                    }
                }

                // Recover pipe if lost
                else if (!Pipe.IsConnectingOrCanRead) {
                    // A pipe that is still connecting is left alone; only a pipe that is neither
                    // connecting nor readable is rebuilt, so a pending connection is not torn
                    // down.
                    ReconnectPipe(0);
                }
            }
            catch (PipeException pipeException) {

                int errorCode = pipeException.ErrorCode;

                // Only a broken pipe is recovered here; any other pipe error propagates to the
                // caller of DispatchMessages.
                switch (errorCode) {

                    // Handle "The pipe has been ended" Windows error
                    case Win32ErrorCodes.ERROR_BROKEN_PIPE:
                        ReconnectPipe(pipeException.ErrorCode);
                        break;

                    default:
                        throw;
                }
            }
        }

        /// <summary>
        /// Writes message to an audit trail.
        /// </summary>
        /// <param name="instrument">Instrument where the message originated from.</param>
        /// <param name="messageText">Message text.</param>
        /// <param name="level">Message level.</param>
        /// <param name="category">Message category.</param>
        public override void LogAuditTrailMessage(string instrument, string messageText, AuditLevel level, AuditTrailMessageCategory category) {
            ExecThreadDispatcher.LogAuditTrailMessage(instrument, messageText, level, category);
        }

        /// <summary>
        /// Dispatches messages received from the exec thread to the appropriate handler.
        /// </summary>
        /// <param name="message">The message to dispatch.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An unexpected exception should not terminate the data access thread.")]
        internal void Dispatch(InstrumentServerMessage message) {
            // Every handler runs inside this catch, so an exception from one message is reported
            // back and the loop goes on to the next.
            try {
                switch (message.Type) {
                    case InstrumentServerMessageTypes.Ping:
                        Ping(message);
                        break;

                    case InstrumentServerMessageTypes.SetConfiguration:
                        SetConfiguration(message);
                        break;

                    case InstrumentServerMessageTypes.RenameInstrument:
                        RenameInstrument(message);
                        break;

                    case InstrumentServerMessageTypes.RemoveInstrument:
                        RemoveInstrument(message);
                        break;

                    case InstrumentServerMessageTypes.SaveConfigurationAuditTrail:
                        SaveConfigurationAuditTrail(message);
                        break;

                    case InstrumentServerMessageTypes.CreateItemCacheStatistics:
                        CreateItemCacheStatistics();
                        break;


                    case InstrumentServerMessageTypes.ClosePipe:
                        // ClosePipe from the client does not stop the server; it drops and
                        // recreates the receiving pipe.
                        ReconnectPipe(0);
                        break;

                    default:
                        // An unknown message type is turned into an exception so that the client
                        // gets an UnexpectedError reply instead of silence.
                        var reason = string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnknownMessageFormat, message.Type, Pipe.Id, message);
                        throw new InstrumentServerException(reason);
                }
            }
            catch (Exception e) {

                // Catch all exception to avoid terminating the dispatched thread
                string errorMessage = InstrumentServerException.AllErrorMessages(e);
                sm_Log.Error(e.Message, e);

                // Send unexpected exception to client
                var response = new InstrumentServerMessage(InstrumentServerMessageTypes.UnexpectedError, message.Instrument);
                response.SetParameter(InstrumentServerMessageParameterNames.ErrorMessage, errorMessage);
                Send(response);
            }
        }

        /// <summary>
        /// Dispatches a "Ping" message.
        /// </summary>
        /// <param name="command">The message to dispatch.</param>
        private void Ping(InstrumentServerMessage command) {
            var response = new InstrumentServerMessage(InstrumentServerMessageTypes.PingResponse);

            // Echo any included instrument name
            if (!string.IsNullOrEmpty(command.Instrument)) {
                response.Instrument = command.Instrument;
            }

            Send(response);
        }

        /// <summary>
        /// Dispatches a "SetConfiguration" message.
        /// </summary>
        /// <param name="message">The message to dispatch.</param>
        private void SetConfiguration(InstrumentServerMessage message) {

            // Instrument controller configuration
            if (string.IsNullOrEmpty(message.Instrument)) {
                SetInstrumentControllerConfiguration(message);
            }

            // Instrument configuration
            else {
                SetInstrumentConfiguration(message);
            }
        }

        /// <summary>
        /// Sets the configuration of the instrument controller.
        /// </summary>
        /// <param name="message">Message containing a serialized configuration for this server.</param>
        private void SetInstrumentControllerConfiguration(InstrumentServerMessage message) {
            // The Length call requires the configuration parameter to be present; if it is
            // missing, the exception is reported by the outer catch in Dispatch, not by the
            // handlers below.
            string configuration = message.ParameterValue(InstrumentServerMessageParameterNames.Configuration);

            Exception exception = null;
            sm_Log.DebugFormat("SetInstrumentControllerConfiguration (length: {0})", configuration.Length);

            try {
                // Extract the ACL
                IList<IAccessControlEntry> aclList = ExtractACL(configuration);
                InstrumentData.ServerAccessControlList = aclList;
            }

            // The client and this server might use slightly different versions of DiscoveryCommon.dll and DataAccess.dll. In such a case
            // the deserialization of ServerAccessControlItem may fail. This is intentional since the client cannot be trusted and we don't
            // accept a null ACL. 
            catch (CmSerializationException serializationException) {
                exception = serializationException;
            }
            catch (System.Xml.XmlException xmlException) {
                exception = xmlException;
            }

            // Only serialization and XML errors are recorded in the audit trail; other exceptions
            // reach Dispatch and go back to the client as UnexpectedError.
            if (null != exception) {
                var configurationError = string.Format(CultureInfo.CurrentCulture, Resources.ErrorCorruptControllerConfigurationFormat, InstrumentServerException.AllErrorMessages(exception));

                // Unit test cancels dialog preventing proper shutdown
                if (!InstrumentData.ExecutingUnitTests) {
                    sm_Log.Error(configurationError, exception);
                }

                LogAuditTrailMessage(null, configurationError, AuditLevel.Error);
            }
        }

        /// <summary>
        /// Sets the configuration of the instrument.
        /// </summary>
        /// <param name="message">Message containing instrument name and a serialized configuration for this instrument.</param>
        private void SetInstrumentConfiguration(InstrumentServerMessage message) {
            string configuration = message.ParameterValue(InstrumentServerMessageParameterNames.Configuration);
            string instrument = message.Instrument;

            Exception exception = null;
            sm_Log.DebugFormat("SetInstrumentConfiguration for {0} (length: {1})", instrument, configuration.Length);
            try {
                var generalProperties = new InstrumentProperties();
                // Looking up the instrument before parsing means an unknown instrument fails
                // before any setting is changed.
                InstrumentData instrumentData = InstrumentDataCollection[instrument];

                // Extract general properties from the configuration string
                generalProperties.FromString(configuration);

                // Convert the serialized ACL to an ACL object
                IList<IAccessControlEntry> acl = CreateACL(generalProperties.AclString);

                // Update the instrument driver's ACL
                instrumentData.AccessControlList = acl;

                // Update queue settings
                instrumentData.QueueSettings = generalProperties.QueueSettings;
            }

            // The client and this server might use slightly different versions of DiscoveryCommon.dll and DataAccess.dll. In such a case
            // the deserialization of ServerAccessControlItem may fail. This is intentional since the client cannot be trusted and we don't
            // accept a null ACL. 
            catch (CmSerializationException serializationException) {
                exception = serializationException;
            }
            catch (System.Xml.XmlException xmlException) {
                exception = xmlException;
            }

            if (null != exception) {
                var configurationError = string.Format(CultureInfo.CurrentCulture, Resources.ErrorCorruptInstrumentConfigurationFormat, instrument, InstrumentServerException.AllErrorMessages(exception));

                // Unit test cancels dialog preventing proper shutdown
                if (!InstrumentData.ExecutingUnitTests) {
                    sm_Log.Error(configurationError, exception);
                }

                LogAuditTrailMessage(instrument, configurationError, AuditLevel.Error);
            }
        }

        /// <summary>
        /// Extracts the ACL from the given configuration string.
        /// </summary>
        /// <param name="configuration">A configuration string.</param>
        /// <returns>The ACL from the configuration.</returns>
        private static IList<IAccessControlEntry> ExtractACL(string configuration) {
            // Null means that no ACL was supplied; callers assign it unchanged.
            IList<IAccessControlEntry> acl = null;

            // Extract and serialized ACL from configuration
            if (!string.IsNullOrEmpty(configuration)) {
                string aclString = GeneralProperties.GetACL(configuration);

                // Create ACL from the deserialized ACL
                acl = CreateACL(aclString);
            }

            return acl;
        }

        /// <summary>
        /// Creates an access control list from a serialized ACL.
        /// </summary>
        /// <param name="serializedACL">A serialized ACL.</param>
        /// <returns>A new ACL object, or <c>null</c>.</returns>
        private static IList<IAccessControlEntry> CreateACL(string serializedACL) {
            IList<IAccessControlEntry> acl = null;

            if (!string.IsNullOrEmpty(serializedACL)) {
                acl = AccessControlHelper.StringToAcl(serializedACL);
            }

            return acl;
        }

        /// <summary>
        /// Dispatches a "RenameInstrument" message.
        /// </summary>
        /// <param name="message">The message to dispatch.</param>
        private void RenameInstrument(InstrumentServerMessage message) {
            string currentName = message.Instrument;
            string newName = message.ParameterValue(InstrumentServerMessageParameterNames.NewName);
            sm_Log.DebugFormat("RenameInstrument {0} to {1}", currentName, newName ?? string.Empty);

            // Verify if a rename target would replace an existing name.
            if (!InstrumentDataCollection.Comparer.Equals(currentName, newName)) {
                InstrumentDataCollection.Remove(newName);
                Queues.Remove(newName);
                InstrumentStatusDataCollection.Instance.Remove(newName);
            }

            // Ensure the queue with the current name exits. It may not exist if
            // the client rename the instrument before the instrument was created.
            Queues.GetQueue(currentName);

            // All three stores are renamed in the same order as the removals above, so they keep
            // the same set of names.
            InstrumentDataCollection.Rename(currentName, newName);
            Queues.Rename(currentName, newName);
            InstrumentStatusDataCollection.Instance.Rename(currentName, newName);
        }

        /// <summary>
        /// Dispatches a "RemoveInstrument" message.
        /// </summary>
        /// <param name="message">The message to dispatch.</param>
        private void RemoveInstrument(InstrumentServerMessage message) {
            string instrumentName = message.Instrument;

            // An empty name is rejected because it would address the controller rather than an
            // instrument.
            if (string.IsNullOrEmpty(instrumentName)) {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            }

            sm_Log.DebugFormat("RemoveInstrument {0}", instrumentName);

            Queues.Remove(instrumentName);
            InstrumentDataCollection.Remove(instrumentName);
            InstrumentStatusDataCollection.Instance.Remove(instrumentName);
        }

        /// <summary>
        /// Dispatches a "SaveConfigurationAuditTrail" message.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception should be reported to the caller that might be a different process. We don't know which exceptions might occur.")]
        private void SaveConfigurationAuditTrail(InstrumentServerMessage command) {
            var response = new InstrumentServerMessage(InstrumentServerMessageTypes.SaveConfigurationAuditTrailResult);

            try {

                // Save the configuration audit trail record
                string action = command.ParameterValue(InstrumentServerMessageParameterNames.Action);
                string configurationFilePath = command.ParameterValue(InstrumentServerMessageParameterNames.ConfigurationFilePath);
                string userComment = command.ParameterValue(InstrumentServerMessageParameterNames.Comment);
                string addInfo = command.ParameterValue(InstrumentServerMessageParameterNames.AdditionalInformation);
                // The checksum is taken from the file when the message is processed, so later
                // changes to the file are not covered by it.
                byte[] checksum = Utilities.ComputeFileChecksum(configurationFilePath);
                DetailsPair changedProperties = ConfigurationAuditTrailDetails.UncompressAndDeserialize(command.Payload());
                var record = new AdminAuditTrailRecord();

                DateTimeOffset? dto = command.ParameterValueAsDateTimeOffset("Timestamp");
                // When the client sends no timestamp, the server's local time is used instead.
                record.TimeStamp = dto.HasValue ? dto.Value : DateTimeOffset.Now;
                // A missing or malformed user ID makes the Guid constructor throw, and the client
                // then receives Success false.
                record.UserId = new Guid(command.ParameterValue(InstrumentServerMessageParameterNames.UserId));
                record.UserName = command.ParameterValue(InstrumentServerMessageParameterNames.UserName);
                record.ClientHostName = command.ParameterValue(InstrumentServerMessageParameterNames.ConfigurationComputer);
                record.Application = command.ParameterValue(InstrumentServerMessageParameterNames.ApplicationName);
                record.ApplicationVersion = command.ParameterValue(InstrumentServerMessageParameterNames.ApplicationVersion);
                record.SetDetails(changedProperties);
                record.SetAttachmentData("Checksum", checksum);
                record.Operation = action;
                // The server host is recorded next to the client host, so the record shows both
                // ends of the change.
                record.ServerHostName = System.Net.Dns.GetHostName();

                if (!string.IsNullOrEmpty(userComment)) {
                    record.UserComment = userComment;
                }

                if (!string.IsNullOrEmpty(addInfo)) {
                    record.AdditionalInformation = addInfo;
                }

                var slot = new AdminAuditTrailSlot("Instrument Configuration Manager", LogonData.ComputerDefaultOrgUnitId);
                AdminAuditTrail.AddRecord(slot, record, null, true, true);
                response.SetParameter(InstrumentServerMessageParameterNames.Success, true);
            }
            catch (Exception exception) {
                string errorMessage = InstrumentServerException.AllErrorMessages(exception);

                // Unit test cancels dialog preventing proper shutdown
                if (!InstrumentData.ExecutingUnitTests) {
                    sm_Log.Error("The instrument configuration audit trail cannot be saved.", exception);
                }

                // Send unexpected exception to client
                response.SetParameter(InstrumentServerMessageParameterNames.Success, false);
                response.SetParameter(InstrumentServerMessageParameterNames.ErrorMessage, errorMessage);
            }
            finally {
                // A reply is always sent, whether saving succeeded or failed, so a client waiting
                // for it is never left without an answer.
                Send(response);
            }
        }

        /// <summary>
        /// Performs a "CreateItemCacheStatistics" operation.
        /// No response is sent. Any result is logged.
        /// </summary>
        private void CreateItemCacheStatistics() {
            // Statistics are routed through the pre-flight dispatcher's audit trail, not this
            // dispatcher's own, and nothing is sent back to the requester.
            IList<AuditTrailMessage> auditMessages = InstrumentDataItemUtilities.GenerateCacheStatistics();

            foreach (AuditTrailMessage message in auditMessages) {
                DataToPreflightDispatcher.LogAuditTrailMessage(null, message.Message, message.Level, message.Category);
            }
        }

        #endregion
    }
}
