/*
 * Receives raw data messages from the real time kernel over a pipe and routes them to recorders
 * for audit trails, signals, spectral (3D) fields and MS channels. DispatchMessages connects when
 * needed, sends waiting outbound messages, then receives and dispatches messages until Receive
 * yields nothing, the pipe closes or the owning thread asks to stop. Each kind of data follows a
 * create, append and close cycle: a Create or Begin message registers a recorder in the static
 * Recorders collection, data messages look it up by injection URL, name and instrument, and a
 * Close message finishes and removes it. Closed signals and fields are kept in FinishedRecorders.
 * An error in a single message is logged rather than thrown, but a broken pipe requests that the
 * instrument controller stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal class RawDataThreadDispatcher : PipeMessageDispatcher
    {
        private static readonly ILog sm_Log = LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName(typeof(RawDataThreadDispatcher)));

        public RawDataThreadDispatcher(RawDataRecorderCollection rawDataRecorders, RawDataThread thread)
            : this(rawDataRecorders, thread, "RawData") { }


        internal RawDataThreadDispatcher(RawDataRecorderCollection rawDataRecorders, RawDataThread thread, string pipeId)
            : base(pipeId)
        {
            // Instrument names are case-insensitive keys, so "GC1" and "gc1" share one acquisition
            // info.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			// The recorder collection is static, so every constructed dispatcher replaces it and
			// Recorders returns whatever the last constructor set.
			if (rawDataRecorders == null)
				sm_RawDataRecorders = new RawDataRecorderCollection();
			else
				sm_RawDataRecorders = rawDataRecorders;
			m_InstrumentAcquisitionInfos = new Dictionary<string, InstrumentAcquisitionInfo>(comparer);
            m_FinishedRecorders = new RawDataRecorderCollection();
            m_Thread = thread;
        }

        private static RawDataRecorderCollection sm_RawDataRecorders;

        private readonly Dictionary<string, InstrumentAcquisitionInfo> m_InstrumentAcquisitionInfos;

        private readonly RawDataRecorderCollection m_FinishedRecorders;

        private readonly RawDataThread m_Thread;


        internal static RawDataRecorderCollection Recorders 
        {
            get 
            {
                return sm_RawDataRecorders;
            }
        }

        public RawDataRecorderCollection FinishedRecorders
        {
            get
            {
                return m_FinishedRecorders;
            }
        }

        protected internal override string LogAuditTrailMessageCommand
        {
            get
            {
                return "LogMessage";
            }
        }

        /// <summary>
        /// Connects as the client end in duplex byte mode. Callers here pass a zero wait, and the
        /// result tells whether the pipe is now usable.
        /// </summary>
        public bool ConnectPipe(int waitTimeoutInMs)
        {
            bool connected = Pipe.ConnectClientSide(PipeDirection.InOut, PipeMode.Byte, waitTimeoutInMs);
            return connected;
        }

        /// <summary>
        /// The pipe is closed first in every case.
        /// </summary>
        public override void ReconnectPipe(int errorCode)
        {
            ClosePipe();

            // These two codes mean the kernel end has gone away, so the controller is stopped
            // instead of reconnecting.
            if (errorCode == Win32ErrorCodes.ERROR_BROKEN_PIPE || // pipe was disconnected (while InstrumentServer was waiting for an answer to acquisition data request)
                errorCode == Win32ErrorCodes.ERROR_NO_DATA)       // pipe is being closed (while InstrumentServer was waiting to send acquisition data)
            {
                // The real time kernel has been shut down. Shouldn't happen during normal server operation.
                StopInstrumentControllerAfterRealTimeKernelTermination();
            }            
            else
            {   // try to reconnect
                // Any other error retries once with no wait and ignores the result. If the pipe is
                // still closed, the next DispatchMessages call tries again.
                ConnectPipe(0);
            }            
        }

        public override void DispatchMessages()
        {
            try
            {
                bool isConnected = Pipe.IsOpen;
                if (!isConnected)
                {
                    isConnected = ConnectPipe(0);
                }

                if (isConnected)
                {
                    // Outbound messages, such as SetHomeFolder, are sent before the receive loop
                    // starts.
                    SendWaitingMessages();
                    bool loopForReceive = true;
                    while (loopForReceive && Pipe.IsOpen)
                    {
                        using (InstrumentServerMessage message = Pipe.Receive())
                        {
                            if (message != null)
                            {                       
                                Dispatch(message); 
                                // Without an owning thread the loop runs until Receive returns
                                // null or the pipe closes. Otherwise it also ends after any
                                // message once StopThread is set.
                                loopForReceive = (m_Thread == null) || !m_Thread.StopThread;
                            }
                            else
                            {
                                // A null receive ends this round only; the caller can call
                                // DispatchMessages again.
                                loopForReceive = false;
                            }
                        }
                    }
                }
            }
            catch (System.IO.PipeException pipeException)
            {
                int errorCode = pipeException.ErrorCode;
                // Only a broken pipe is handled here; every other pipe error propagates to the
                // caller.
                if (errorCode == Win32ErrorCodes.ERROR_BROKEN_PIPE)
                {
                    // The real time kernel has been shut down. Shouldn't happen during normal server operation.
                    StopInstrumentControllerAfterRealTimeKernelTermination();
                }
                else
                {
                    throw;
                }            

            }
        }

        /// <summary>
        /// Returns the per-instrument acquisition state and creates it on first request, for
        /// example on the first message for "GC1". Later calls return the same object until
        /// CloseAuditTrail removes it. A null or empty name throws ArgumentException.
        /// </summary>
        internal InstrumentAcquisitionInfo AcquisitionInfo(string instrument)
        {
            if (string.IsNullOrEmpty(instrument))
                throw new ArgumentException(Chromeleon.Instruments.Server.Properties.Resources.ErrorEmptyInstrumentName);

            InstrumentAcquisitionInfo acquisitionInfo;
            m_InstrumentAcquisitionInfos.TryGetValue(instrument, out acquisitionInfo);

            if (acquisitionInfo == null)
            {   // first time for this instrument
                acquisitionInfo = new InstrumentAcquisitionInfo(instrument);
                m_InstrumentAcquisitionInfos.Add(instrument, acquisitionInfo);
            }
            return acquisitionInfo;
        }

        /// <summary>
        /// Clears the static recorder collection before the base class disposes the pipe.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            sm_RawDataRecorders = null;
            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification="An exception in a dispatch method (e.g. a data item access error) shouldn't terminate the raw data storage thread. Instead the error is sent to the real time kernel.")]
        internal void Dispatch(InstrumentServerMessage message)
        {
            try
            {
                switch (message.Type)
                {
                    case "BeginAuditTrail": 
                        BeginAuditTrail(message);
                        break;

                    case "AuditTrailMessage": 
                        LogAuditTrailMessage(message);
                        break;

                    case "CloseAuditTrail":
                        CloseAuditTrail(message);
                        break;

                    case "CreateSignal":
                        CreateSignal(message); 
                        break;

                    case "SignalData":
                        AppendSignalData(message); 
                        break;

                    case "CloseSignal":
                        CloseSignal(message); 
                        break;

                    case "CreateSpectralField":
                        CreateSpectralField(message);
                        break;

                    case "AddSpectrum": 
                        AddSpectrum(message); 
                        break;

                    case "CloseSpectralField":
                        CloseSpectralField(message);
                        break;

                    case "BeginMSChannel":
                        BeginMSChannel(message);
                        break;

                    case "CloseMSChannel": 
                        CloseMSChannel(message); 
                        break;

                    default:
                        string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorUnknownRawDataMessageFormat, message.Type, message);
                        throw new InstrumentServerRawDataException(error);
                }
            }
            catch (Exception exception)
            {
                // exceptions are not fatal for the server; subsequently, we shouldn't terminate the raw data thread either
                LogAbortError(message.Instrument, exception);
            }
        }

        /// <summary>
        /// Only creates and initialises the instrument's audit trail recorder; no data is appended.
        /// </summary>
        private void BeginAuditTrail(InstrumentServerMessage message)
        {
            GetInitialisedAuditTrailRecorder(message.Instrument);
        }

        private void LogAuditTrailMessage(InstrumentServerMessage message)
        {
            string instrument = message.Instrument;
            // An audit message without an instrument cannot be routed. The error quotes the
            // message text, or an empty string when there is none.
            if (string.IsNullOrEmpty(instrument))
            {
                string messageText = message.ParameterValue("Message");
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorAuditTrailMessageNeedsInstrumentFormat, messageText ?? string.Empty);
                throw new InstrumentServerRawDataException(error);
            }

            AuditTrailRecorder auditTrailRecorder = GetInitialisedAuditTrailRecorder(instrument);
            auditTrailRecorder.AppendData(message);
        }

        /// <summary>
        /// Initialises the audit trail recorder in three steps. It creates and registers a recorder
        /// if the instrument has none. It sends the instrument home folder when the acquisition
        /// info has not yet recorded sending it and the folder is known. It calls
        /// UpdateSchedulerTasks whenever UpdatedInstrumentAuditTrailTasks is false. Repeated calls
        /// only repeat the steps whose conditions still hold.
        /// </summary>
        private AuditTrailRecorder GetInitialisedAuditTrailRecorder(string instrument)
        {
            AuditTrailRecorder auditTrailRecorder = Recorders.GetAuditTrailRecorder(instrument);

            if (auditTrailRecorder == null)
            {   // first time for this instrument
                auditTrailRecorder = new AuditTrailRecorder(AcquisitionInfo(instrument), this);
                Recorders.Add(auditTrailRecorder);
            }

            if (!auditTrailRecorder.AcquisitionInfo.SentHomeFolderToRealTimeKernel && auditTrailRecorder.InstrumentHomeFolder != null)
            {   // first time for this instrument
                SendInstrumentHomeLocationToRealtimeKernel(instrument, auditTrailRecorder.InstrumentHomeFolder.Url);                
                // The flag lives in the acquisition info, so the home folder is not sent again for
                // this instrument while that info exists.
                auditTrailRecorder.AcquisitionInfo.SentHomeFolderToRealTimeKernel = true;
            }

            if (!auditTrailRecorder.AcquisitionInfo.UpdatedInstrumentAuditTrailTasks)
            {
                try
                {
                    auditTrailRecorder.UpdateSchedulerTasks();
                }
                catch (InstrumentServerException exception)
                {
                    // A scheduler update failure is written to the audit trail as an error instead
                    // of being thrown, so the recorder is still returned and the message still
                    // gets logged.
                    LogAuditTrailMessage(auditTrailRecorder.Instrument, exception.AllMessages, AuditLevel.Error);
                }
            }

            return auditTrailRecorder;
        }

        /// <summary>
        /// Builds a SetHomeFolder message carrying the instrument and the home URL as "Url" and
        /// hands it to Send. An empty instrument or a null URL throws before anything is sent.
        /// </summary>
        private void SendInstrumentHomeLocationToRealtimeKernel(string instrument, Uri instrumentHome)
        {
            if (string.IsNullOrEmpty(instrument))
            {
                throw new ArgumentException(Mivotor.Chromeleon.Instruments.Server.Properties.Resources.ErrorEmptyInstrumentName);
            }

            if (instrumentHome == null)
            {
                throw new ArgumentNullException(nameof(instrumentHome));
            }

            InstrumentServerMessage message = new InstrumentServerMessage("SetHomeFolder");
            message.Instrument = instrument;
            message.SetParameter("Url", instrumentHome.ToString());
            Send(message);
        }

        private void CloseAuditTrail(InstrumentServerMessage message)
        {
            // Closing is independant of configuration (scheduler tasks, audit folder creation)
            // (unless the audit trail couldn't be initialized and have failed intentionally)
            // Only so third party commands can close the audit trail (which can work with a audit trail of any (past) configuration)

            string instrument = message.Instrument;
            // Without a recorder, the close is silently ignored.
            AuditTrailRecorder auditTrailRecorder = Recorders.GetAuditTrailRecorder(instrument);

            if (auditTrailRecorder != null)
            {   // if there is no audit trail recorder (rejected because of an error) there can't be any scheduler tasks to remove and the user has been informed anyway
                try
                {
                    // A failure to remove scheduler tasks is logged, and the close continues.
                    auditTrailRecorder.RemoveSchedulerTasks();
                }
                catch (InstrumentServerException exception)
                {
                    sm_Log.Error(exception.Message, exception);
                    LogAuditTrailMessage(null, exception.AllMessages, AuditLevel.Error);
                }                

                // Dropping the acquisition info means the next message for this instrument starts
                // with a fresh InstrumentAcquisitionInfo.
                m_InstrumentAcquisitionInfos.Remove(instrument);
                FinishAndRemove(auditTrailRecorder, message);
            }
        }

        /// <summary>
        /// Acts only when no injection URL was resolved and the message sets ManualAcquisition to
        /// true (the default is false). If manual acquisition is not running yet, it is started
        /// with the instrument's audit trail recorder, and its manual injection becomes the URL. If
        /// it is already running, ExtractInjectionUrl has already returned its manual injection.
        /// </summary>
        private void CheckManualAcquisitionStart(ref Uri injectionUrl, string instrument, InstrumentServerMessage message)
        {
            if ((injectionUrl == null) && message.ParameterValue("ManualAcquisition", false))
            {            
                InstrumentAcquisitionInfo acquisitionInfo = AcquisitionInfo(instrument);
                if (! acquisitionInfo.ManualAcquisitionIsRunning)
                {   // start on demand
                    ManualAcquisition.Start(Recorders.GetAuditTrailRecorder(instrument));
                    injectionUrl = acquisitionInfo.ManualInjection;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification="The exception is rethrown.")]
        private void CreateSignal(InstrumentServerMessage message)
        {
            bool found  = false;
            string channelName = string.Empty;
            string instrument = message.Instrument;
            Uri injectionUrl = null;
            IInjection injection = null;
            try
            {
                ExtractSignalIdentification(out injectionUrl, out channelName, message);
                CheckManualAcquisitionStart(ref injectionUrl, instrument, message);

                if (! InstrumentDataItemUtilities.IsTransient(injectionUrl)) 
                {
                    injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);    // make sure the injection can be found
                }
                
                // Recorders are looked up by injection URL, channel name and instrument, so one
                // channel name can be recorded once per injection and instrument.
                SignalRecorder signalRecorder = Recorders.GetSignalRecorder(injectionUrl, channelName, instrument);

                found = signalRecorder != null;
                if (signalRecorder == null)
                {
                    string pointFormat = ExtractRequiredParameter(message, "PointFormat");
                    // PointFormat picks the recorder class: "Int64", "Int64Int64" or
                    // "DoubleDouble". Any other value throws, and the catch below wraps that as a
                    // creation failure.
                    switch (pointFormat)
                    {
                        case "Int64":
                            signalRecorder = new SignalRecorderInt64Values(channelName, injection, message, this);
                            break;

                        case "Int64Int64":
                            signalRecorder = new SignalRecorderInt64Int64Points(channelName, injection, message, this);
                            break;

                        case "DoubleDouble":
                            signalRecorder = new SignalRecorderDoubleDoublePoints(channelName, injection, message, this);
                            break;

                        default:
                            string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorInvalidParameterFormat, pointFormat, "PointFormat");
                            throw new InstrumentServerRawDataException(error);
                    }

                    Recorders.Add(signalRecorder, injectionUrl);  // signalRecorder is now responsible for its own disposing
                }
            }
            catch (Exception exception)
            {
                // Every failure in the try block is rethrown as a signal creation error naming the
                // channel, with the original exception as inner exception.
                ThrowSignalCreationError(channelName, exception);        
            }

            // The duplicate check sits outside the try, so an existing recorder is reported as
            // "already present" rather than wrapped as a creation failure.
            if (found)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorRecordingSignalAlreadyPresentFormat, channelName, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);
            }
        }

        /// <summary>
        /// Always throws and never returns.
        /// </summary>
        private static void ThrowSignalCreationError(string channelName, Exception exception)
        {
            string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorSignalCreationFailedFormat, channelName);
            throw new InstrumentServerRawDataException(error, exception);
        }

        private void AppendSignalData(InstrumentServerMessage message)
        {
            string channelName;
            Uri injectionUrl;
            ExtractSignalIdentification(out injectionUrl, out channelName, message);

            SignalRecorder signalRecorder = Recorders.GetSignalRecorder(injectionUrl, channelName, message.Instrument);
            if (signalRecorder == null)
            {                
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorRecordingSignalNotPresentFormat, channelName, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);
            }

            // Once encoding or saving has failed, further data for this recorder is dropped
            // without raising another error.
            if (! signalRecorder.DataEncodingFailed && ! signalRecorder.SaveFailed)
                signalRecorder.AppendData(message);
        }

        private void CloseSignal(InstrumentServerMessage message)
        {
            string channelName;
            string instrument = message.Instrument;
            Uri injectionUrl;
            ExtractSignalIdentification(out injectionUrl, out channelName, message);
            
            SignalRecorder signalRecorder = Recorders.GetSignalRecorder(injectionUrl, channelName, instrument);
            if (signalRecorder == null)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorRecordingSignalNotPresentFormat, channelName, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);                
            }

            // Finish runs before removal; if Finish throws, the recorder stays in Recorders and is
            // not moved to FinishedRecorders.
            FinishAndRemove(signalRecorder, message);
            // A finished recorder for the same channel and instrument, found with a null injection
            // URL, is removed before this one is added.
            RawDataRecorder existingSignalRecord = FinishedRecorders.GetSignalRecorder(null, channelName, instrument);
            if (existingSignalRecord != null)
            {
                FinishedRecorders.Remove(existingSignalRecord);
            }
            FinishedRecorders.Add(signalRecorder);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", 
            Justification="The exception is rethrown.")]
        private void CreateSpectralField(InstrumentServerMessage message)
        {
            bool found = false;
            string fieldName = string.Empty;
            string instrument = message.Instrument;
            Uri injectionUrl = null;
            IInjection injection = null;
            try
            {
                ExtractSpectralFieldIdentification(out injectionUrl, out fieldName, message);
                CheckManualAcquisitionStart(ref injectionUrl, instrument, message);

                if (! InstrumentDataItemUtilities.IsTransient(injectionUrl))
                {
                    injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);    // make sure the injection can be found
                }

                SpectralFieldRecorder spectralFieldRecorder = Recorders.GetSpectralFieldRecorder(injectionUrl, fieldName, instrument);

                found = spectralFieldRecorder != null;
                if (spectralFieldRecorder == null)
                {
                    // The returned PointFormat value is not used; SpectralFieldRecorderInt64Values
                    // is created whatever the value is.
                    ExtractRequiredParameter(message, "PointFormat"); 

                    spectralFieldRecorder = new SpectralFieldRecorderInt64Values(fieldName, injection, message, this);
                    
                    Recorders.Add(spectralFieldRecorder, injectionUrl);  // spectralFieldRecorder is now responsible for his own disposing
                }
            }
            catch (Exception exception)
            {
                // Every failure in the try block is rethrown as a 3D field creation error naming
                // the field.
                Throw3DFieldCreationError(fieldName, exception);
            }           

            if (found)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorRecording3DFieldAlreadyPresentFormat, fieldName, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);
            }
        }

        private static void Throw3DFieldCreationError(string name, Exception exception)
        {
            string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.Error3DFieldCreationFailedFormat, name);
            throw new InstrumentServerRawDataException(error, exception);
        }

        private void AddSpectrum(InstrumentServerMessage message)
        {
            string fieldName;
            Uri injectionUrl;
            ExtractSpectralFieldIdentification(out injectionUrl, out fieldName, message);

            SpectralFieldRecorder spectralFieldRecorder = Recorders.GetSpectralFieldRecorder(injectionUrl, fieldName, message.Instrument);
            if (spectralFieldRecorder == null)
            {                
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorRecording3DFieldNotPresentFormat, fieldName, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);
            }

            // After an encoding or save failure, spectra are dropped without a new error.
            if (! spectralFieldRecorder.DataEncodingFailed && ! spectralFieldRecorder.SaveFailed)
                spectralFieldRecorder.AppendData(message);
        }

        private void CloseSpectralField(InstrumentServerMessage message)
        {
            string fieldName;
            string instrument = message.Instrument;
            Uri injectionUrl;
            ExtractSpectralFieldIdentification(out injectionUrl, out fieldName, message);

            RawDataRecorder spectralFieldRecorder = Recorders.GetSpectralFieldRecorder(injectionUrl, fieldName, instrument);
            if (spectralFieldRecorder == null)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorRecording3DFieldNotPresentFormat, fieldName, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);                
            }

            // The field is finished and removed from the active recorders before it replaces any
            // earlier finished field with the same name and instrument.
            FinishAndRemove(spectralFieldRecorder, message);
            RawDataRecorder existingSpectralFieldRecord = FinishedRecorders.GetSpectralFieldRecorder(null, fieldName, instrument);
            if (existingSpectralFieldRecord != null)
            {
                FinishedRecorders.Remove(existingSpectralFieldRecord);
            }
            FinishedRecorders.Add(spectralFieldRecorder);
        }

        /// <summary>
        /// MS recorders are keyed by injection URL and instrument only, so each injection gets at
        /// most one per instrument. Any failure, including an unresolvable injection, becomes the
        /// generic MS channel creation error. The duplicate check stays outside the try so that it
        /// keeps its own message.
        /// </summary>
        private void BeginMSChannel(InstrumentServerMessage message)
        {
            bool found = false;
            string instrument = message.Instrument;
            Uri injectionUrl;
            try
            {
                IInjection injection = null;
                injectionUrl = ExtractInjectionUrl(message);
                CheckManualAcquisitionStart(ref injectionUrl, instrument, message);

                if (! InstrumentDataItemUtilities.IsTransient(injectionUrl)) 
                {
                    injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);    // make sure the injection can be found
                }

                MSRecorder mSRecorder = Recorders.GetMSRecorder(injectionUrl, instrument);

                found = mSRecorder != null;
                if (mSRecorder == null)
                {   // no MSRecorder for this injection -> create one
                    // Unlike the signal and field recorders, the MS recorder receives the
                    // acquisition info instead of this dispatcher.
                    mSRecorder = new MSRecorder(injection, message, AcquisitionInfo(instrument));
                    Recorders.Add(mSRecorder, injectionUrl);  // mSRecorder is now responsible for his own disposing
                }
            }
            catch (Exception exception)
            {
                throw new InstrumentServerRawDataException(Chromeleon.Instruments.Server.Properties.Resources.ErrorMSChannelCreationFailed, exception); 
            }

            if (found)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorMSRecorderAlreadyPresentFormat, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);
            }
        }

        private void CloseMSChannel(InstrumentServerMessage message)
        {            
            string instrument = message.Instrument;            
            Uri injectionUrl = ExtractInjectionUrl(message);

            MSRecorder mSRecorder = Recorders.GetMSRecorder(injectionUrl, instrument); 
            if (mSRecorder == null)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorMSRecorderNotPresentFormat, FormatForUser(injectionUrl));
                throw new InstrumentServerRawDataException(error);                
            }

            // The recorder is finished before the DisposeRawFileOperationScope message is sent.
            FinishAndRemove(mSRecorder, message);

            InstrumentServerMessage disposeRawFileOperationScopeMessage = new InstrumentServerMessage("DisposeRawFileOperationScope");
            disposeRawFileOperationScopeMessage.Instrument = mSRecorder.Instrument;
            // The message is addressed by the recorder's Instrument and sent through a separate
            // dispatcher held by the recorder collection.
            Recorders.ExecToRawDataStorageThreadDispatcher.Send(disposeRawFileOperationScopeMessage);
        }

        /// <summary>
        /// Signals are identified by injection URL plus "ChannelName".
        /// </summary>
        private void ExtractSignalIdentification(out Uri injectionUrl, out string channelName, InstrumentServerMessage message)
        {
            injectionUrl = ExtractInjectionUrl(message);
            channelName = ExtractRequiredParameter(message, "ChannelName");
        }

        /// <summary>
        /// Spectral fields are identified by injection URL plus "Name".
        /// </summary>
        private void ExtractSpectralFieldIdentification(out Uri injectionUrl, out string spectralFieldName, InstrumentServerMessage message)
        {
            injectionUrl = ExtractInjectionUrl(message);
            spectralFieldName = ExtractRequiredParameter(message, "Name");
        }

        /// <summary>
        /// An empty InjectionUrl resolves to the running manual injection, or to null when manual
        /// acquisition is not running. A non-empty value must be an absolute URI: a value such as
        /// "abc" makes the Uri constructor throw, and that is rethrown as ArgumentException naming
        /// the value and the parameter.
        /// </summary>
        private Uri ExtractInjectionUrl(InstrumentServerMessage message)
        {
            string injectionUrlValue = ExtractRequiredParameter(message, "InjectionUrl");
            if (string.IsNullOrEmpty(injectionUrlValue))
            {   // try to use ManualAcquisition position (injectionUrl can point to a non existing item only if ManualAcquisition has been set to true)
                InstrumentAcquisitionInfo acquisitionInfo = AcquisitionInfo(message.Instrument);
                return acquisitionInfo.ManualAcquisitionIsRunning ? acquisitionInfo.ManualInjection : null;
            }
            else
            {
                try
                {
                    return new Uri(injectionUrlValue);
                }
                catch (Exception exception)
                {
                    string error = string.Format(CultureInfo.CurrentCulture, Chromeleon.Instruments.Server.Properties.Resources.ErrorInvalidParameterFormat, injectionUrlValue, "InjectionUrl");                    
                    throw new ArgumentException(error, exception);
                }
            }
        }

        /// <summary>
        /// A null URL is shown as an empty string in error messages.
        /// </summary>
        private static string FormatForUser(Uri location)
        {
            return (location != null) ? location.ToString() : string.Empty;
        }                      

        private static void FinishAndRemove(RawDataRecorder recorder, InstrumentServerMessage finishMessage)
        {
            recorder.Finish(finishMessage);
            Recorders.Remove(recorder); 
        }

        /// <summary>
        /// The stop is requested only when a thread exists, has not already been told to stop the
        /// controller and allows stopping. The error then goes to the log, the event log and every
        /// open audit trail, and only after that is the stop requested.
        /// </summary>
        private void StopInstrumentControllerAfterRealTimeKernelTermination()
        {
            if ((m_Thread != null) && ! m_Thread.StopInstrumentController && m_Thread.MayStopInstrumentController)
            {
                string error = Chromeleon.Instruments.Server.Properties.Resources.ErrorStoppingServerAfterRealTimeKernelCrash;
                sm_Log.Fatal(error);
                InstrumentControllerUtilities.CreateEventLogEntry(error, System.Diagnostics.EventLogEntryType.Error);

                IList<AuditTrailRecorder> recorders = Recorders.GetAuditTrailRecorders();
                foreach (AuditTrailRecorder recorder in recorders)
                {
                    recorder.Log(error, Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel.Error, Mivotor.InstrumentServerInterfaces.AuditTrailMessageCategory.InstrumentProblem);
                }

                m_Thread.RequestInstrumentControllerStop();
            }
        }
    }
}
