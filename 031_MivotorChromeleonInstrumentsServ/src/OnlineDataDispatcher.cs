/*
 * Serves data requests that arrive over an inbound named pipe and answers each with one or more
 * response messages sent back through the base dispatcher. DispatchMessages drains the pipe and
 * hands each received message to Dispatch. Dispatch routes by the message's Type string to a
 * handler for signal data, recording lists, spectra, MS filters, mass spectra or flushing. For
 * signals and spectra, the handler looks up the matching recorder first among its own recorders,
 * then among the finished recorders held by the raw data thread dispatcher, and finally in the
 * item cache. Bulky payloads such as point lists, spectra, filter lists and mass spectra are not
 * placed in the message. They are stored in WcfInstrument.SharedData under a fresh Guid, which
 * travels in the message. A broken pipe is handled by closing and recreating it.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.ServiceModel;
    using AuditLevel = Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel;
    using log4net;
    using Bridge;
    using Mivotor.Common.Utilities;
    using Mivotor.InstrumentServerInterfaces;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Interfaces;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Chromeleon.RawData;
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Properties;

    /// <summary>
    /// Each handler sends at least one message on its normal path, so the requesting client is not
    /// left waiting. Handlers that catch their own errors reply with an Error state. The others let
    /// the exception reach Dispatch, which replies with UnexpectedError.
    /// </summary>
    internal class OnlineDataDispatcher : PipeMessageDispatcher
    {
        #region Instance Variables & Constructor
        /// <summary>
        /// Win32 error code for a pipe name whose instances are all busy. CreatePipe treats it as a
        /// sign that another server already holds the same pipe name.
        /// </summary>
        const int ErrorPipeBusy = 231;   // ERROR_PIPE_BUSY
        /// <summary>
        /// Win32 error code for a pipe whose other end has closed. DispatchMessages answers it by
        /// recreating the pipe instead of letting the exception escape.
        /// </summary>
        const int ErrorBrokenPipe = 109; // ERROR_BROKEN_PIPE

        /// <summary>
        /// Recorder collection searched before FinishedRecorders. It is the only source for
        /// recording lists, MS filters, mass spectra and flushing.
        /// </summary>
        readonly RawDataRecorderCollection m_RawDataRecorders;
        /// <summary>
        /// Supplies the finished recorders, per-instrument acquisition info, and the audit and
        /// error logging that this class forwards to.
        /// </summary>
        readonly RawDataThreadDispatcher m_RawDataDispatcher;

        /// <summary>
        /// Both collaborators are required: a null for either throws ArgumentNullException before
        /// any field is set. pipeId is handed to the base constructor.
        /// </summary>
        internal OnlineDataDispatcher(RawDataRecorderCollection rawDataRecorders, string pipeId, RawDataThreadDispatcher rawDataDispatcher)
            : base(pipeId)
        {
            if (rawDataRecorders == null)
                throw new ArgumentNullException(nameof(rawDataRecorders));
            if (rawDataDispatcher == null)
                throw new ArgumentNullException(nameof(rawDataDispatcher));

            m_RawDataRecorders = rawDataRecorders;
            m_RawDataDispatcher = rawDataDispatcher;
        }
        #endregion Instance Variables & Constructor

        #region Properties
        /// <summary>
        /// Class-wide logger named from the short type name. It records warnings about ignored
        /// messages and exceptions caught in the signal and spectra handlers.
        /// </summary>
        static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(OnlineDataDispatcher)));

        public RawDataThreadDispatcher RawDataDispatcher
        {
            get { return m_RawDataDispatcher; }
        }

        /// <summary>
        /// Second lookup source after m_RawDataRecorders. The collection belongs to the raw data
        /// dispatcher, not to this class.
        /// </summary>
        public RawDataRecorderCollection FinishedRecorders
        {
            get { return RawDataDispatcher.FinishedRecorders; }
        }
        #endregion Properties

        #region PipeMessageDispatcher overrides

        /// <summary>
        /// Creates the server end as an inbound byte-mode pipe, which DispatchMessages reads from.
        /// </summary>
        public void CreatePipe()
        {
            // 256 * 1024 = 262144 bytes of pipe buffer.
            int pipeBufferSize = 256 * 1024;
            try
            {
                Pipe.Create(Bridge.PipeDirection.In, Bridge.PipeMode.Byte, pipeBufferSize);
            }
            catch (PipeException x)
            {
                Trace.TraceError("OnlineDataDispatcher.CreatePipe: PipeException: " + x.Message);
                // Busy at creation means another process holds the name, so the error is rewrapped
                // with a message saying the server was likely started twice. Any other pipe error
                // is traced and rethrown unchanged.
                if (x.ErrorCode == ErrorPipeBusy)
                    throw new InstrumentServerException(Resources.ErrorServerLikelyStartedTwice, x);

                throw;
            }
        }

        public override void ClosePipe()
        {
            base.ClosePipe();
            // Drops messages queued for the old client. Otherwise the next SendWaitingMessages in
            // DispatchMessages would deliver them to whichever client connects to the recreated
            // pipe.
            WaitingMessages.Clear();
        }

        public override void ReconnectPipe(int errorCode)
        {
            // For inbound pipes: We may lose our client pipe if it is terminated because the
            // queue is full. In that case, we attempt to re-connect to the client, see IR #65828.
            ClosePipe();
            // Closing comes first so the waiting queue and the old pipe are cleared before a new
            // inbound pipe is made. A PipeException from CreatePipe is not caught here and
            // propagates, including out of the catch block in DispatchMessages.
            CreatePipe();
        }

        public override void LogAuditTrailMessage(
            string instrument,
            string messageText,
            AuditLevel level,
            AuditTrailMessageCategory category)
        {
            // Delegate to the raw dat thread dispatcher.
            m_RawDataDispatcher.LogAuditTrailMessage(instrument, messageText, level, category);
        }

        /// <summary>
        /// One call first delivers queued outbound messages, then reads and dispatches every
        /// inbound message currently available. It returns once Receive yields null or the pipe is
        /// no longer open.
        /// </summary>
        public override void DispatchMessages()
        {
            bool repeat = true;
            try
            {
                if (Pipe.IsConnectedAndCanRead)
                {
                    SendWaitingMessages(); //Before we send another message, send the waiting ones

                    // The IsOpen check ends the loop if the pipe was closed while messages were
                    // being handled.
                    while (repeat && Pipe.IsOpen)
                    {
                        InstrumentServerMessage command = Pipe.Receive();
                        if (command != null)
                        {
                            // The connection is checked again for each message because the client
                            // can go away between Receive and Dispatch. Such a message is logged
                            // and dropped, and no response is sent for it.
                            if (Pipe.IsConnectedAndCanRead)
                            {
                                Dispatch(command);
                            }
                            else
                            {
                                // The client may have disconnected while processing the last command.
                                // Normally, this is Chromeleon / the ISW that disconnects because it
                                // does not require any more data -- for more info, see case 58797.
                                sm_Log.WarnFormat("Ignoring message '{0}' because client is not connected.", command.Type);
                            }
                        }
                        else
                        {
                            // Note that this is a "normal" situation: Receive will return null when
                            // the pipe does not have any more data. In that case (only), we can exit the loop.
                            repeat = false;
                        }
                    }
                }
                else if (!Pipe.IsConnectingOrCanRead)
                {
                    // Reconnect the client pipe after the pipe has been lost or
                    // the message queue on the client has been full (broken pipe)
                    ReconnectPipe(0);
                }
            }
            catch (PipeException x)
            {
                // Only ERROR_BROKEN_PIPE is absorbed: the pipe is recreated and the call returns
                // normally. Every other pipe error is rethrown, and non-pipe exceptions are not
                // caught here at all.
                int errorCode = x.ErrorCode;

                // Ignore 'broken pipe' errors, since the client disconnected probably
                // because the consumer has terminated the connection.
                // We can silently ignore these exceptions because we have nothing else to do here.
                if (errorCode == ErrorBrokenPipe)
                {
                    // In that case we want to reconnect
                    ReconnectPipe(errorCode);
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Routing compares message.Type by exact, case-sensitive string match. An unknown type
        /// throws inside the try and is answered like any handler failure, so the client still
        /// receives a reply.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An unexpected exception should not terminate the raw data thread.")]
        void Dispatch(InstrumentServerMessage message)
        {
            try
            {
                switch (message.Type)
                {
                    case "GetSignalData":
                        GetSignalData(message);
                        break;

                    case "GetRecordingSignals":
                        GetRecordingSignals(message);
                        break;

                    case "GetRecordingSpectralFields":
                        GetRecordingSpectralFields(message);
                        break;

                    case "GetSpectra":
                        GetSpectra(message);
                        break;

                    case "GetFilterData":
                        GetFilterData(message);
                        break;

                    case "GetMassSpectra":
                        GetMassSpectra(message);
                        break;

                    case "FlushRawData":
                        FlushRawData(message);
                        break;

                    default:
                        // The text names the message type, the pipe id and the message itself,
                        // formatted with the current culture.
                        string messageText = string.Format(
                            CultureInfo.CurrentCulture,
                            Resources.ErrorUnknownMessageFormat,
                            message.Type, Pipe.Id, message);
                        throw new InstrumentServerException(messageText);
                }
            }
            catch (Exception error)
            {
                // Ends up here: exceptions that GetRecordingSignals, GetRecordingSpectralFields,
                // GetMassSpectra and FlushRawData's Send let escape, plus the unknown-type error.
                // The error text goes back in an UnexpectedError message for the request's
                // instrument and is also logged through the raw data dispatcher.
                string errorMessage = InstrumentServerException.AllErrorMessages(error);

                InstrumentServerMessage errorResponse = new InstrumentServerMessage("UnexpectedError", message.Instrument);

                RawDataDispatcher.LogSimpleError(message.Instrument, error);

                errorResponse.SetParameter("ErrorMessage", errorMessage);
                Send(errorResponse);
            }
        }

        /// <summary>
        /// Answers with one SignalData message carrying units, state and, when points exist, a
        /// SharedData key for them. An exception is answered here with a SignalData message in
        /// Error state, so it never reaches Dispatch.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception (text) is sent via a pipe message.")]
        private void GetSignalData(InstrumentServerMessage message)
        {
            SignalState state = SignalState.NoData;

            // MaxPointCount and StartTime are optional. Null values are passed on unchanged to the
            // buffer readers.
            int? maxPointCount = message.ParameterValueAsInt("MaxPointCount");

            double? startTime = message.ParameterValueAsDouble("StartTime");

            string channelName = message.ParameterValue("ChannelName");
            string instrument = message.Instrument;
            string timeUnit = null;
            string signalUnit = null;
            Uri injectionUrl = message.ParameterValueAsUri("InjectionUrl");

            IDataPointList points = null;

            try
            {
                // Lookup order is: own recorders by URL, own recorders with a null URL, finished
                // recorders by URL, finished recorders with a null URL, then the item cache. The
                // null-URL retries run only when the requested URL matches the instrument's
                // running injection, so a request naming the current run still reaches the
                // recorder returned for a null URL.
                SignalRecorder recorder = m_RawDataRecorders.GetSignalRecorder(injectionUrl, channelName, instrument);

                if ((recorder == null) &&
                    (injectionUrl != null) &&
                    UriHelper.IsUriMatch(injectionUrl, RawDataDispatcher.AcquisitionInfo(instrument).RunningInjectionUrl))
                {
                    recorder = m_RawDataRecorders.GetSignalRecorder(null, channelName, instrument);
                }

                if (recorder == null)
                {
                    recorder = FinishedRecorders.GetSignalRecorder(injectionUrl, channelName, instrument);
                }
                if (recorder == null &&
                    (injectionUrl != null) &&
                    UriHelper.IsUriMatch(injectionUrl, RawDataDispatcher.AcquisitionInfo(instrument).RunningInjectionUrl))
                {
                    recorder = FinishedRecorders.GetSignalRecorder(null, channelName, instrument);
                }

                if (recorder != null)
                {
                    ISignalMetadata metadata = recorder.Writer.Metadata;
                    timeUnit = metadata.TimeAxis.Unit;
                    signalUnit = metadata.SignalAxis.Unit;

                    // The recorder's injection URL replaces the requested one, so the reply names
                    // the injection actually found.
                    if (recorder.Injection != null)
                        injectionUrl = recorder.Injection.Url;

                    // Recording is reported as BufferedData; every other recorder state is
                    // reported as AllData.
                    state = (recorder.State == RawDataRecorderState.Recording) ? SignalState.BufferedData : SignalState.AllData;

                    // Without an online buffer, the reply still carries units and state, but
                    // PointCount is 0.
                    if (recorder.OnlineBuffer != null)
                        points = recorder.OnlineBuffer.GetPoints(startTime, maxPointCount);
                }
                else if (!InstrumentDataItemUtilities.IsTransient(injectionUrl) && ItemCache.Exists(injectionUrl))
                {
                    // Cache fallback, used only for non-transient URLs present in the item cache.
                    // A channel missing from the injection leaves the state NoData and the points
                    // null.
                    IInjection injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);
                    ISignal signal;
                    if (injection.Signals.TryGetValue(channelName, out signal))
                    {
                        ISignalReader reader = signal.SignalReader;
                        state = SignalState.AllData;
                        timeUnit = reader.TimeAxis.Unit;
                        signalUnit = reader.SignalAxis.Unit;
                        // Reads the same time window from the stored signal with the static buffer
                        // helper instead of a live buffer.
                        points = OnlineSignalBuffer.GetPoints(reader, startTime, maxPointCount);
                    }
                }

                // Also reached when nothing matched. The reply is then NoData with no unit
                // parameters and PointCount 0.
                SendSignalDataMessage(message, channelName, injectionUrl, state, timeUnit, signalUnit, points);
            }
            catch (Exception error)
            {
                string errorMessage = InstrumentServerException.AllErrorMessages(error);
                sm_Log.Error(error.Message, error);
                // injectionUrl is whatever it held when the failure occurred: the requested URL,
                // or the recorder's if that replacement already ran.
                InstrumentServerMessage errorResponse = CreateSignalDataMessage(message, channelName, injectionUrl, SignalState.Error);

                errorResponse.SetParameter("ErrorMessage", errorMessage);
                Send(errorResponse);
            }
        }

        /// <summary>
        /// Builds the header shared by success and error replies. SignalIndex is copied from the
        /// request, which lets GetRecordingSignals number its replies by writing the index onto the
        /// request before each call.
        /// </summary>
        static InstrumentServerMessage CreateSignalDataMessage(InstrumentServerMessage requestMessage, string channelName, Uri injectionUrl, SignalState state)
        {
            InstrumentServerMessage response = new InstrumentServerMessage("SignalData");
            response.Instrument = requestMessage.Instrument;
            response.SetParameter("SignalIndex", requestMessage.ParameterValue("SignalIndex"));
            response.SetParameter("ChannelName", channelName);

            if (injectionUrl != null)
                response.SetParameter("InjectionUrl", injectionUrl);

            // The state travels as its int value.
            response.SetParameter("SignalState", (int)state);

            return response;
        }

        /// <summary>
        /// Example: a list of 500 points gives PointCount 500 and a PointsId. A null list gives
        /// PointCount 0 and no PointsId. Unit parameters are added only when non-empty.
        /// </summary>
        void SendSignalDataMessage(InstrumentServerMessage requestMessage, string channelName, Uri injectionUrl, SignalState state, string timeUnit, string signalUnit, IDataPointList points)
        {
            int pointCount = points == null ? 0 : points.Count;

            InstrumentServerMessage message = CreateSignalDataMessage(requestMessage, channelName, injectionUrl, state);

            if (!string.IsNullOrEmpty(timeUnit))
                message.SetParameter("TimeUnit", timeUnit);

            if (!string.IsNullOrEmpty(signalUnit))
                message.SetParameter("SignalUnit", signalUnit);

            message.SetParameter("PointCount", pointCount);

            if (pointCount > 0)
            {
                // A fresh Guid per reply keys the point list in WcfInstrument.SharedData. The
                // client looks the list up with the PointsId string.
                Guid pointsId = Guid.NewGuid();
                message.SetParameter("PointsId", pointsId.ToString());
                WcfInstrument.SharedData.Add(pointsId, points);
            }

            Send(message);
        }

        private void SendSignalDataMessage(InstrumentServerMessage requestMessage, SingleSignalData signalData)
        {
            Uri injectionUrl = signalData.InjectionUrl;
            // points stays null, so each reply built from a recording list entry has PointCount 0
            // and no PointsId.
            IDataPointList points = null; // For now we do not send initial data, see IR #68680.

            SendSignalDataMessage(requestMessage, signalData.ChannelName, injectionUrl, signalData.State, signalData.TimeUnit, signalData.SignalUnit, points);
        }

        /// <summary>
        /// Sends one GetRecordingSignalsResponse with the count, then one SignalData message per
        /// signal. For example, three signals give a count of 3 followed by replies with
        /// SignalIndex 0, 1 and 2.
        /// </summary>
        private void GetRecordingSignals(InstrumentServerMessage requestMessage)
        {
            string instrument = requestMessage.Instrument;

            string responseType = "GetRecordingSignalsResponse";

            InstrumentServerMessage message = null;

            try
            {
                message = new InstrumentServerMessage(responseType, instrument);

                IList<SingleSignalData> signalList = m_RawDataRecorders.GetSignals(instrument);

                message.SetParameter("SignalCount", signalList.Count);
                Send(message);
                // Clearing the reference marks the header as sent. The catch block then sends the
                // zero-count fallback only when the failure happened before the header went out,
                // never as a second header.
                message = null;

                for (int signalIndex = 0; signalIndex < signalList.Count; signalIndex++)
                {
                    SingleSignalData singleSignalData = signalList[signalIndex];
                    requestMessage.SetParameter("SignalIndex", signalIndex);
                    SendSignalDataMessage(requestMessage, singleSignalData);
                }
            }
            catch
            {
                if (message != null)
                {
                    // Error: Try to send a "dummy" response
                    message.SetParameter("SignalCount", 0);
                    Send(message);
                }

                // After any fallback reply, the exception moves on to Dispatch, which adds an
                // UnexpectedError message.
                throw;
            }
        }

        /// <summary>
        /// Sends one SpectralFieldData message per field of the instrument, then a
        /// SpectralFieldDataEnd terminator. The terminator is created up front so the finally block
        /// sends it even when the lookup or a send throws. After that, the exception still reaches
        /// Dispatch.
        /// </summary>
        private void GetRecordingSpectralFields(InstrumentServerMessage requestMessage)
        {
            string instrument = requestMessage.Instrument;

            // Assume end-of-data
            InstrumentServerMessage response = new InstrumentServerMessage("SpectralFieldDataEnd", instrument);

            try
            {
                IList<SingleSpectralFieldData> spectralFieldList = m_RawDataRecorders.GetSpectralFields(instrument);

                foreach (SingleSpectralFieldData fieldData in spectralFieldList)
                {
                    this.SendSpectralFieldDataMessage(instrument, fieldData);
                }
            }
            finally
            {
                Send(response);
            }
        }

        /// <summary>
        /// Unpacks one list entry. The explicit cast requires RawSpectra to be usable as
        /// IList&lt;RawSpectrum&gt; and throws otherwise.
        /// </summary>
        private void SendSpectralFieldDataMessage(string instrument, SingleSpectralFieldData fieldData)
        {
            SendSpectralFieldDataMessage(
                instrument,
                fieldData.ChannelName,
                fieldData.Injection,
                fieldData.State,
                fieldData.TimeUnit, fieldData.ScanUnit, fieldData.SignalUnit,
                (IList<RawSpectrum>)fieldData.RawSpectra,
                fieldData.TotalSpectraCount);
        }

        /// <summary>
        /// Units are added only when non-empty, TotalSpectraCount only when positive, and SpectraId
        /// only for a non-empty spectra list. The client must therefore treat each of these
        /// parameters as optional.
        /// </summary>
        private void SendSpectralFieldDataMessage(
            string instrument,
            string channelName, Uri injectionUrl, SignalState state,
            string timeUnit, string scanUnit, string signalUnit,
            IList<RawSpectrum> spectra,
            int totalSpectraCount)
        {
            InstrumentServerMessage message = CreateSpectralFieldDataMessage(instrument, channelName, injectionUrl, state);

            if (!string.IsNullOrEmpty(timeUnit))
                message.SetParameter("TimeUnit", timeUnit);

            if (!string.IsNullOrEmpty(scanUnit))
                message.SetParameter("ScanUnit", scanUnit);

            if (!string.IsNullOrEmpty(signalUnit))
                message.SetParameter("SignalUnit", signalUnit);

            if (totalSpectraCount > 0)
            {
                message.SetParameter("TotalSpectraCount", totalSpectraCount);
            }

            if (spectra != null && spectra.Count > 0)
            {
                Guid spectraId = Guid.NewGuid();
                message.SetParameter("SpectraId", spectraId.ToString());
                // The spectra list is parked in SharedData under the new Guid, and the message
                // carries only its string.
                WcfInstrument.SharedData.Add(spectraId, spectra);
            }

            Send(message);
        }

        /// <summary>
        /// Header used both for data replies and for Error replies from GetSpectra.
        /// </summary>
        private static InstrumentServerMessage CreateSpectralFieldDataMessage(
                    string instrument,
                    string channelName, Uri injectionUrl, SignalState state)
        {
            InstrumentServerMessage message = new InstrumentServerMessage("SpectralFieldData", instrument);

            message.SetParameter("ChannelName", channelName);

            if (injectionUrl != null)
                message.SetParameter("InjectionUrl", injectionUrl);

            message.SetParameter("SignalState", (int)state);

            return message;
        }

        /// <summary>
        /// Closes every request with a SpectralFieldDataEnd sent from the finally block, after
        /// either the data reply or the Error reply. When the sends succeed, each request therefore
        /// yields exactly two messages.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception (text) is sent via a pipe message.")]
        private void GetSpectra(InstrumentServerMessage command)
        {
            SignalState state = SignalState.NoData;
            string channelName = command.ParameterValue("ChannelName");
            string instrument = command.Instrument;
            Uri injectionUrl = command.ParameterValueAsUri("InjectionUrl");

            try
            {
                // A missing MaxSpectraCount or StartIndex defaults to 0 and is passed through to
                // the buffer readers.
                int maxSpectraCount = command.ParameterValue("MaxSpectraCount", 0);
                int startIndex = command.ParameterValue("StartIndex", 0);
                int totalSpectraCount = 0;
                string timeUnit = null;
                string scanUnit = null;
                string signalUnit = null;
                IList<RawSpectrum> rawSpectra = null;

                ISpectralFieldMetadata metadata = null;

                // Try to get the data from a currently running acquisition.
                SpectralFieldRecorder recorder = m_RawDataRecorders.GetSpectralFieldRecorder(injectionUrl, channelName, instrument);

                // Uses the same lookup order as GetSignalData: own recorders, own with a null URL
                // for the running injection, finished, finished with a null URL, then the cache.
                if ((recorder == null) &&
                    (injectionUrl != null) &&
                    UriHelper.IsUriMatch(injectionUrl, RawDataDispatcher.AcquisitionInfo(instrument).RunningInjectionUrl))
                {
                    recorder = m_RawDataRecorders.GetSpectralFieldRecorder(null, channelName, instrument);
                }

                if (recorder == null)
                {
                    recorder = FinishedRecorders.GetSpectralFieldRecorder(injectionUrl, channelName, instrument);
                }

                if (recorder == null &&
                    (injectionUrl != null) &&
                    UriHelper.IsUriMatch(injectionUrl, RawDataDispatcher.AcquisitionInfo(instrument).RunningInjectionUrl))
                {
                    recorder = FinishedRecorders.GetSpectralFieldRecorder(null, channelName, instrument);
                }

                if (recorder != null)
                {
                    if (recorder.Injection != null)
                        injectionUrl = recorder.Injection.Url;

                    state = recorder.State == RawDataRecorderState.Recording ? SignalState.BufferedData : SignalState.AllData;

                    metadata = recorder.Writer.Metadata;
                    // The total comes from the writer and does not depend on how many spectra the
                    // buffer window returns.
                    totalSpectraCount = recorder.Writer.SpectrumCount;

                    if (recorder.OnlineBuffer != null)
                        rawSpectra = recorder.OnlineBuffer.GetSpectra(startIndex, maxSpectraCount);
                }
                else if (!InstrumentDataItemUtilities.IsTransient(injectionUrl) && ItemCache.Exists(injectionUrl))
                {
                    // After an acquisition, it is possible that its injection is already in the cache, while the
                    // recorders haven't created and disposed their own, often new items. Check for that scenario too, and
                    // report results accordingly.
                    // Must not do this for Transient URLs, because that would create it if it did not exist.

                    IInjection injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);
                    ISpectralField spectralField;

                    // A channel name missing from SpectralFields leaves the state NoData, metadata
                    // null and the units unset.
                    if (injection.SpectralFields.TryGetValue(channelName, out spectralField))
                    {
                        state = SignalState.AllData;
                        metadata = spectralField.Metadata;
                        totalSpectraCount = spectralField.SpectralFieldReader.Count;
                        rawSpectra = OnlineSpectralFieldBuffer.GetSpectra(spectralField, startIndex, maxSpectraCount);
                    }
                }

                // Units are read once from whichever metadata was found. With none found, the
                // reply carries no unit parameters.
                if (metadata != null)
                {
                    timeUnit = metadata.TimeAxis.Unit;
                    scanUnit = metadata.ScanAxis.Unit;
                    signalUnit = metadata.SignalAxis.Unit;
                }

                SendSpectralFieldDataMessage(instrument, channelName, injectionUrl, state, timeUnit, scanUnit, signalUnit, rawSpectra, totalSpectraCount);
            }
            catch (Exception error)
            {
                string errorMessage = InstrumentServerException.AllErrorMessages(error);
                sm_Log.Error(error.Message, error);

                InstrumentServerMessage errorResponse = CreateSpectralFieldDataMessage(instrument, channelName, injectionUrl, SignalState.Error);

                errorResponse.SetParameter("ErrorMessage", errorMessage);
                Send(errorResponse);
            }
            finally
            {
                // Send an "end" message that terminates the current response.
                InstrumentServerMessage response = new InstrumentServerMessage("SpectralFieldDataEnd", instrument);
                Send(response);
            }
        }

        /// <summary>
        /// Reports MS filter patterns only for a recorder that is currently Recording. Every other
        /// case replies NoData with FilterCount 0, and an exception is answered with an Error reply
        /// rather than passed to Dispatch.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The exception (text) is sent via a pipe message.")]
        private void GetFilterData(InstrumentServerMessage message)
        {
            Uri injectionUrl = message.ParameterValueAsUri("InjectionUrl");

            try
            {
                FilterState filterState = FilterState.NoData;
                IList<string> filterPatterns = null;

                // Unlike the signal and spectra handlers, the lookup here uses only the requested
                // URL and instrument, with no null-URL or finished-recorder retry.
                MSRecorder recorder = m_RawDataRecorders.GetMSRecorder(injectionUrl, message.Instrument);

                if (recorder != null && recorder.State == RawDataRecorderState.Recording)
                {
                    // we need to create the reader and read a spectrum; normally, this
                    // is done when an injection/sequence is acquired, but here we need to
                    // do it earlier, because the Injection doesn't exist yet

                    filterState = FilterState.BufferedData;

                    InstrumentAcquisitionInfo info = recorder.AcquisitionInfo;

                    if (info != null)
                    {
                        // The MS reader is created on first use and stored on the acquisition
                        // info, together with a new RawFileOperationScope. Later filter and
                        // mass-spectrum requests for the same acquisition reuse it.
                        MSReaderInAcquisition MSReaderInAcquisition = info.MSReaderInAcquisition;

                        if (MSReaderInAcquisition == null)
                        {
                            IMSRawItem rawItem = recorder.MSRawItem;

                            if (rawItem != null)
                            {
                                info.RawFileOperationScope = new RawFileOperationScope();
                                MSReaderInAcquisition = new MyMSReaderInAcquisition(rawItem);
                                info.MSReaderInAcquisition = MSReaderInAcquisition;
                            }
                        }

                        filterPatterns = MSReaderInAcquisition.LoadFilters();
                    }
                }

                SendFilterDataMessage(message, injectionUrl, filterState, filterPatterns);
            }
            catch (Exception error)
            {
                string errorMessage = InstrumentServerException.AllErrorMessages(error);
                // The error text reaches the client only through this reply; this handler writes
                // nothing to sm_Log.
                InstrumentServerMessage errorResponse = CreateFilterDataMessage(message, injectionUrl, FilterState.Error);
                errorResponse.SetParameter("ErrorMessage", errorMessage);
                Send(errorResponse);
            }
        }

        /// <summary>
        /// FilterCount starts at 0 so Error replies report no filters. SendFilterDataMessage
        /// overwrites it with the real count.
        /// </summary>
        private static InstrumentServerMessage CreateFilterDataMessage(InstrumentServerMessage requestMessage, Uri injectionUrl, FilterState state)
        {
            InstrumentServerMessage response = new InstrumentServerMessage("FilterData");
            response.Instrument = requestMessage.Instrument;
            response.SetParameter("FilterCount", 0);

            if (injectionUrl != null)
                response.SetParameter("InjectionUrl", injectionUrl);

            // The state is sent as a 64-bit value, whereas SignalState is sent as int.
            response.SetParameter("FilterState", (long)state); // LONG64

            return response;
        }

        void SendFilterDataMessage(InstrumentServerMessage requestMessage, Uri injectionUrl, FilterState state, IList<string> filterPatterns)
        {
            // Example: two patterns give FilterCount 2 and a FiltersId key. A null list gives
            // FilterCount 0 and no key.
            int filterCount = filterPatterns == null ? 0 : filterPatterns.Count;
            InstrumentServerMessage message = CreateFilterDataMessage(requestMessage, injectionUrl, state);
            message.SetParameter("FilterCount", filterCount);

            if (filterCount > 0)
            {
                Guid filtersId = Guid.NewGuid();
                message.SetParameter("FiltersId", filtersId.ToString());
                WcfInstrument.SharedData.Add(filtersId, filterPatterns);
            }

            Send(message);
        }

        /// <summary>
        /// The requests themselves arrive through SharedData: RequestId names an entry that is
        /// taken out and removed, and each request is answered in order by GetMassSpectrumData. If
        /// an exception escapes, the MassSpectra reply is still sent from the finally block before
        /// the exception reaches Dispatch, which then adds an UnexpectedError.
        /// </summary>
        void GetMassSpectra(InstrumentServerMessage command)
        {
            string instrument = command.Instrument;
            InstrumentServerMessage message = new InstrumentServerMessage("MassSpectra", instrument);
            SpectraData data = null;

            try
            {
                Guid requestsId = command.ParameterValueAsGuid("RequestId");
                // The as-cast turns a missing entry or an object of another type into null,
                // leaving data null.
                SpectraRequests requests = WcfInstrument.SharedData.GetAndRemoveData(requestsId) as SpectraRequests;

                if (requests != null)
                {
                    List<SingleSpectrumData> allSpectraDataList = new List<SingleSpectrumData>(requests.Count);
                    data = new SpectraData(allSpectraDataList);

                    foreach (SingleSpectrumRequest request in requests.Requests)
                    {
                        allSpectraDataList.Add(GetMassSpectrumData(request, instrument));
                    }
                }
            }
            finally
            {
                // Note: Must always add a message, even if the spectra data are null, so that the
                // calling client does not wait indefinitely.

                Guid dataId = Guid.NewGuid();
                // Here the Guid itself, not its string form, is set as the parameter. The key is
                // stored even when data is null.
                message.SetParameter("SpectraId", dataId);
                WcfInstrument.SharedData.Add(dataId, data);

                Send(message);
            }
        }

        /// <summary>
        /// Builds one result per request. Failures inside the try are stored on the result as
        /// ErrorMessage with state Error instead of being thrown, so one bad request does not stop
        /// the rest of the batch in GetMassSpectra.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="The exception (text) is attached to the returned data.")]
        SingleSpectrumData GetMassSpectrumData(SingleSpectrumRequest request, string instrument)
        {
            ExtractScanOptions options = (ExtractScanOptions)request.ScanOptions;

            SingleSpectrumData singleSpectrumData = new SingleSpectrumData(request.FilterPattern, request.InjectionUrl);

            try
            {
                // Only a Recording recorder yields data. Otherwise the result stays NoData with
                // the request's filter pattern and URL.
                singleSpectrumData.State = SpectrumState.NoData;

                MSRecorder recorder = m_RawDataRecorders.GetMSRecorder(request.InjectionUrl, instrument);

                // for views, we need to create the reader and read a spectrum; normally, this
                // is done when an injection/sequence is acquired, but here we need to
                // do it earlier, because the Injection/Batch doesn't exist yet
                //
                // for in-acquisition requests, we are using the normal buffer system (shared with the UI)

                if (recorder != null && recorder.State == RawDataRecorderState.Recording)
                {
                    singleSpectrumData.State = SpectrumState.BufferedData;
                    // The recorder's URL replaces the requested one, so the result names the
                    // acquisition it was read from.
                    singleSpectrumData.InjectionUrl = recorder.InjectionUrl;

                    InstrumentAcquisitionInfo info = recorder.AcquisitionInfo;

                    if (info != null)
                    {
                        MSReaderInAcquisition MSReaderInAcquisition = info.MSReaderInAcquisition;

                        if (MSReaderInAcquisition == null)
                        {
                            IMSRawItem filterRawItem = recorder.MSRawItem;
                            if (filterRawItem != null)
                            {
                                info.RawFileOperationScope = new RawFileOperationScope();
                                MSReaderInAcquisition = new MyMSReaderInAcquisition(filterRawItem);
                                info.MSReaderInAcquisition = MSReaderInAcquisition;
                            }
                        }

                        // Loads the newest spectrum matching the filter pattern. A null spectrum
                        // leaves the state BufferedData with no values.
                        IMassSpectrum massSpectrum = MSReaderInAcquisition.LoadNewestSpectrum(request.FilterPattern, options);

                        if (massSpectrum != null)
                        {
                            singleSpectrumData.Time = massSpectrum.RetentionTime;
                            // The time unit is fixed to minutes rather than read from the
                            // spectrum's axes.
                            singleSpectrumData.TimeUnit = "min";
                            singleSpectrumData.ScanUnit = massSpectrum.ScanAxis.Unit;
                            singleSpectrumData.SignalUnit = massSpectrum.SignalAxis.Unit;
                            singleSpectrumData.IsCentroid = massSpectrum.IsCentroid;
                            // Points are split into two parallel lists, each pre-sized to the
                            // spectrum count, holding X as the scan value and Y as the signal
                            // value at the same index.
                            singleSpectrumData.ScanValues = new List<double>(massSpectrum.Count);
                            singleSpectrumData.SignalValues = new List<double>(massSpectrum.Count);

                            foreach (DataPoint point in massSpectrum)
                            {
                                singleSpectrumData.ScanValues.Add(point.X);
                                singleSpectrumData.SignalValues.Add(point.Y);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                singleSpectrumData.ErrorMessage = InstrumentServerException.AllErrorMessages(error);
                singleSpectrumData.State = SpectrumState.Error;
            }

            return singleSpectrumData;
        }

        /// <summary>
        /// Flushes every recorder whose Instrument matches the request case-insensitively; for
        /// example, 'Inst1' matches 'INST1'. Success is set only when all flushes complete. On
        /// failure, the abort is logged and ErrorMessage is set instead, and the finally block
        /// sends the reply either way.
        /// </summary>
        private void FlushRawData(InstrumentServerMessage message)
        {
            InstrumentServerMessage response = new InstrumentServerMessage("FlushRawDataResponse");

            try
            {
                foreach (RawDataRecorder recorder in m_RawDataRecorders)
                {
                    if (string.Equals(recorder.Instrument, message.Instrument, StringComparison.OrdinalIgnoreCase))
                    {
                        recorder.FlushIfReasonable(true);
                    }
                }

                response.SetParameter("Success", true);
            }
            catch (Exception error)
            {
                // E.g. failed to write file header (disk full?).
                LogAbortError(message.Instrument, error);
                response.SetParameter("ErrorMessage", InstrumentServerException.AllErrorMessages(error));
            }
            finally
            {
                Send(response);
            }
        }
        #endregion PipeMessageDispatcher Overrides
    }
}
