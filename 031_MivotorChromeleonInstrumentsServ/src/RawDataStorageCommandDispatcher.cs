/*
 * Receives command messages from the real time kernel over a named message pipe and runs each one
 * against the raw data and item cache layers. DispatchMessages drains the pipe and passes each
 * message to Dispatch, which selects a handler by message type and logs any failure instead of
 * letting it escape. The handlers reload a running injection, reserve an MS raw file path
 * (optionally writing an AutoSRM events file beside it), release the per-instrument raw file
 * reader and scope, or extract a live MS trace and reply with packed data points. The
 * per-instrument InstrumentAcquisitionInfo, obtained through the thread dispatcher, is the state
 * shared between these handlers: ExtractOnlineData lazily creates the reader and scope there, and
 * DisposeRawFileOperationScope clears them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Diagnostics;
using System.Security.Cryptography;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.RawData;
using System.Globalization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Instruments.Server
{
    #region class RawDataStorageCommandDispatcher

    /// <summary>
    /// This class is responsible for dispatching messages sent by the real time kernel,
    /// for example to call the raw data adapter.
    /// </summary>
    /// <remarks>
    /// The Pipe and related functionality is implemented in the base class <see cref="PipeMessageDispatcher"/>.
    /// </remarks>
    internal class RawDataStorageCommandDispatcher : PipeMessageDispatcher
    {
        #region Public methods

        /// <summary>
        /// Initializes an instance of <see cref="RawDataStorageCommandDispatcher"/> with the
        /// specified pipe identifier.
        /// </summary>
        /// <param name="rawDataRecorders">The <see cref="RawDataRecorderCollection"/>.</param>
        /// <param name="pipeId">The pipe identifier.</param>
        /// <param name="rawDataDispatcher">The dispatcher that sends messages to the real time kernel.</param>
        public RawDataStorageCommandDispatcher(RawDataRecorderCollection rawDataRecorders, string pipeId, RawDataThreadDispatcher rawDataDispatcher)
            : base(pipeId)
        {
            // Both collaborators are checked here so that handlers can later use the fields
            // without null checks.
            if (null == rawDataRecorders)
                throw new ArgumentNullException("rawDataRecorders");
            if (null == rawDataDispatcher)
                throw new ArgumentNullException("rawDataDispatcher");

            m_RawDataRecorders = rawDataRecorders;
            m_RawDataDispatcher = rawDataDispatcher;
        }

        /// <summary>
        /// Gets the <see cref="RawDataThreadDispatcher"/>.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If object is already disposed.</exception>
        internal RawDataThreadDispatcher RawDataDispatcher
        {
            // Replies from ExtractOnlineData go out through this dispatcher's pipe, not through
            // this object's own pipe.
            get { return m_RawDataDispatcher; }
        }

        /// <summary>
        /// Gets the name of the command used to send audit trail messages.
        /// </summary>
        /// <value>"LogMessage".</value>
        protected internal override string LogAuditTrailMessageCommand
        {
            // The base class uses this command name when it sends audit trail messages.
            get { return "LogMessage"; }
        }

        /// <summary>
        /// Per-instrument acquisition state comes from the thread dispatcher, so every handler
        /// calling this for the same instrument works on the same info object.
        /// </summary>
        internal InstrumentAcquisitionInfo AcquisitionInfo(string instrument)
        {
            return m_RawDataDispatcher.AcquisitionInfo(instrument);
        }
        #endregion // Public methods

        #region Pipe methods

        public void CreatePipe()
        {
            // The pipe is duplex and message-oriented, so each Receive yields one whole
            // InstrumentServerMessage; the buffer size comes from PipeBufferSizeProposal and the
            // last argument is passed as given.
            Pipe.Create(PipeDirection.InOut, PipeMode.Message, PipeBufferSizeProposal, 2);
        }

        /// <summary>
        /// <see cref="PipeMessageDispatcher.ReconnectPipe"/>.
        /// </summary>
        public override void ReconnectPipe(int errorCode)
        {
            // Closing before recreating frees the old pipe handle so that the same pipe name can
            // be created again; the error code is not used.
            ClosePipe();
            CreatePipe();
        }

        /// <summary>
        /// <see cref="PipeMessageDispatcher.DispatchMessages"/>.
        /// </summary>
        public override void DispatchMessages()
        {
            try
            {
                // When the pipe is closed, nothing is received in this call; the pipe is only
                // created, and messages are read on a later call.
                if (Pipe.IsOpen)
                {
                    // Queued outgoing messages are flushed before reading, so replies produced
                    // earlier leave the pipe before new requests are handled.
                    SendWaitingMessages();
                    InstrumentServerMessage message;
                    // Reading continues until Receive returns null, so one call processes every
                    // message already waiting in the pipe.
                    do
                    {
                        message = Pipe.Receive();
                        if (null != message)
                            Dispatch(message);
                    } while (null != message);
                }
                else
                    CreatePipe();
            }
            catch (PipeException pipeException)
            {
                // Only the broken pipe code is recovered from by reconnecting; any other pipe
                // error propagates to the caller.
                if (pipeException.ErrorCode != BrokenPipeErrorCode)
                    throw;
                ReconnectPipe(pipeException.ErrorCode);
            }
        }

        /// <summary>
        /// Dispatches the specified message to the corresponding command.
        /// </summary>
        /// <param name="message">The command.</param>
        /// <exception cref="InstrumentServerRawDataException">If message type is unknown.</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Accessing data items can lead to an unknown exception. But this should not terminate the raw data storage thread. Instead the error will be logged to the audit trail.")]
        internal void Dispatch(InstrumentServerMessage message)
        {
            // Every exception from a handler, including the unknown type error thrown below, is
            // caught here and reported through LogAbortError, so one bad message does not stop the
            // dispatch loop.
            try
            {
                switch (message.Type)
                {
                    case "ReloadInjection":
                        ReloadInjection(message);
                        break;
                    case "ReserveMSRawFilePath":
                        ReserveMSRawFilePath(message);
                        break;
                    case "DisposeRawFileOperationScope":
                        DisposeRawFileOperationScope(message);
                        break;
                    case "ExtractOnlineData":
                        ExtractOnlineData(message);
                        break;
                    default:
                        // The error text includes the type, the pipe id and the message itself so
                        // the log shows what was received.
                        string errorMessage = String.Format(CultureInfo.CurrentCulture,
                            Properties.Resources.ErrorUnknownMessageFormat, message.Type, Pipe.Id, message);
                        throw new InstrumentServerRawDataException(errorMessage);
                }
            }
            catch (Exception exception)
            {
                LogAbortError(message.Instrument, exception);
            }
        }

        #region ReloadInjection command

        /// <summary>
        /// A reload ends in one of three ways: it is skipped for transient injections, it succeeds
        /// when the injection exists after a normal reload, or it retries after force-disposing the
        /// parent and throws if the injection is still missing.
        /// </summary>
        private static void ReloadInjection(InstrumentServerMessage message)
        {
            string runningInjectionUrl = PipeMessageDispatcher.ExtractRequiredParameter(message, "InjectionUrl");
            Uri runningInjectionUri = new Uri(runningInjectionUrl);
            // Skip reload, the running injection is transient anyway. This data is not permanently stored anywhere.
            if (InstrumentDataItemUtilities.IsTransient(runningInjectionUri))
                return;
            // The reload runs before the existence check so that the check sees current stored
            // data rather than a stale cached item.
            ItemCache.Reload(runningInjectionUri);

            // Verify running injection still exists. If not try to remove its parent queue run from cache and retry.
            if (ItemCache.Exists(runningInjectionUri))
                return;                     // Running injection was successfully loaded.
            sm_Log.ErrorFormat("The running injection {0} does not exist after reload! Trying 'ForceDispose'...", runningInjectionUrl);

            // The reload is forced on the parent URI, which the log text above calls the queue
            // run, so the cached parent is discarded and reloaded together with its injections.
            ItemCache.Reload(runningInjectionUri.ParentUri(), ItemReloadOptions.ForceDispose);
            if (!ItemCache.Exists(runningInjectionUri))
            {
                string errorMessage = String.Format(CultureInfo.CurrentCulture,
                            Properties.Resources.ErrorRunningInjectionDeletedFormat, runningInjectionUrl);
                // This exception is caught in Dispatch and logged against the instrument; no reply
                // is sent for this command.
                throw new ItemNotFoundException(errorMessage);
            }
        }

        #endregion // ReloadInjection command

        #region ReserveMSRawFilePath command

        /// <summary>
        /// The reply is only sent when every step succeeds; any failure is wrapped in
        /// InstrumentServerRawDataException and then logged by Dispatch, so the kernel gets no
        /// AssignMSRawFilePath reply in that case.
        /// </summary>
        private void ReserveMSRawFilePath(InstrumentServerMessage message)
        {
            try
            {
                string instrument = message.Instrument;
                string channel = PipeMessageDispatcher.ExtractRequiredParameter(message, "Channel");
                string queueRunId = PipeMessageDispatcher.ExtractRequiredParameter(message, "QueueRunId");
                string messageType = "AssignMSRawFilePath";
                // The acquisition info is fetched before the reservation; if it were null, the
                // assignments further down would throw after the path had already been reserved.
                InstrumentAcquisitionInfo acquisitionInfo = AcquisitionInfo(instrument);
                InstrumentServerMessage replyMessage = new InstrumentServerMessage(messageType, instrument);
                var rawInjection = InstrumentDataItemUtilities.GetRunningInjection(message.ParameterValueAsUri("InjectionUrl"), false);
                string msFilePath;
                string msFileId;
                // The data source of the running injection decides both the file id and the full
                // path that is sent back.
                rawInjection.DataSource.ReserveMSFilePath(out msFileId, out msFilePath);

                string autoSrmEventsData;
                // AutoSRM data is optional: when no matching entry exists, the method returns
                // false without an error and the reservation continues unchanged.
                if (TryGetMsScanEventsFromFile(instrument, rawInjection.Url, out autoSrmEventsData))
                {
                    // The events file gets the raw file's name with its extension replaced, so for
                    // a reserved path like C:\data\run1.raw it is written to
                    // C:\data\run1.autosrmevents.
                    string autoSrmEventsPath = Path.ChangeExtension(msFilePath, ".autosrmevents");

                    try
                    {
                        // A failed write is only logged, so the path is still reserved and
                        // reported to the kernel without the events file.
                        File.WriteAllText(autoSrmEventsPath, autoSrmEventsData);
                    }
                    catch (Exception e)
                    {
                        string message1 = string.Format(CultureInfo.InvariantCulture,
                            "Failed to save AutoSRM events file for raw file {0}",
                            (msFilePath ?? "(null)"));

                        LogAuditTrailMessage(instrument, message1, AuditLevel.Error);

                        // User probably won't see this, so log it for tech support
                        sm_Log.Error(message1, e);
                    }
                }

                // The path and id are stored on the shared acquisition info before the reply goes
                // out, so later handlers for this instrument can read them.
                acquisitionInfo.MSRawFilePath = msFilePath;
                acquisitionInfo.MSRawFileId = msFileId;
                // Channel and QueueRunId are echoed back unchanged so the kernel can match the
                // reply to its request.
                replyMessage.SetParameter("Channel", channel);
                replyMessage.SetParameter("QueueRunId", queueRunId);
                // The path is sent as UTF-16 bytes followed by a terminating zero character, two
                // bytes in this encoding, so the receiver can read it as a null-terminated wide
                // string.
                byte[] payload = Encoding.Unicode.GetBytes(msFilePath + '\0');
                replyMessage.SetPayload(payload);
                Send(replyMessage);
            }
            catch (Exception e)
            {
                throw new InstrumentServerRawDataException(Properties.Resources.ErrorMSFilePathReservationFailed, e);
            }
        }

        /// <summary>
        /// The file name depends only on the instrument name folded to upper case, so "Instr1" and
        /// "INSTR1" map to the same file in the all-users product data folder.
        /// </summary>
        public static string GetAutoSrmDataPath(string instrumentName)
        {
            var name = instrumentName.ToUpperInvariant();     // case insensitive
            var shA1CryptoServiceProvider = new SHA1CryptoServiceProvider();
            byte[] instrumentNameHash = shA1CryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes(name));
            // Base64 output can contain '/', which would act as a path separator, so it is
            // replaced with '_'.
            string hashedName = Convert.ToBase64String(instrumentNameHash).Replace('/', '_');    // ensure no slash in file name
            var configurationDataPath = ApplicationFolders.GetProductDataFolder(DataSourceUserLevel.AllUsers);
            return Path.Combine(configurationDataPath, string.Format(CultureInfo.InvariantCulture,
                "AutoSrmEvents_{0}.xml", hashedName));
        }

        /// <summary>
        /// An item whose injectionUri attribute is missing or empty does not match and writes an
        /// audit trail error, so every such item passed over during the search logs once.
        /// </summary>
        private bool ElementMatchesInjection(System.Xml.Linq.XElement element, Uri injectionUrl, string instrumentName)
        {
            var matchItem = element.Attribute("injectionUri");
            if ((matchItem != null) && (!String.IsNullOrEmpty(matchItem.Value)))
            {
                // A malformed URI value throws here, and the exception reaches the catch in
                // TryGetMsScanEventsFromFile.
                Uri matchUri = new Uri(matchItem.Value);
                return UriHelper.IsUriMatch(injectionUrl, matchUri);
            }

            var message = "Invalid AutoSRM data file: missing or empty 'injectionUri' attribute.";
            LogAuditTrailMessage(instrumentName, message, AuditLevel.Error);
            return false;
        }

        /// <summary>
        /// The method never throws: a missing file, a null URL, a missing root or no matching item
        /// all end with false and a null output, and any exception is logged both to the audit
        /// trail and to the log.
        /// </summary>
        private bool TryGetMsScanEventsFromFile(string instrumentName, Uri injectionUrl, out string scanEvents)
        {
            try
            {
                var path = GetAutoSrmDataPath(instrumentName);
                if (File.Exists(path) && (injectionUrl != null))
                {
                    var dataStore = System.Xml.Linq.XDocument.Load(path);
                    var rootElement = dataStore.Element("AutoSrmEvents");
                    if (rootElement != null)
                    {
                        // Only the first matching item is used; if it lacks the segment
                        // collection, later items are not searched.
                        var matchItem = rootElement.Elements("item").FirstOrDefault(item =>
                            ElementMatchesInjection(item, injectionUrl, instrumentName));
                        if (matchItem != null)
                        {
                            var scanEventsElement = matchItem.Element("IonDiscoverySegmentCollection");
                            if (scanEventsElement != null)
                            {
                                // The returned XML includes the IonDiscoverySegmentCollection
                                // element itself, not just its children.
                                scanEvents = scanEventsElement.ToString();
                                return true;
                            }

                            var message = "Invalid AutoSRM data file: missing 'IonDiscoverySegmentCollection' node.";
                            LogAuditTrailMessage(instrumentName, message, AuditLevel.Error);
                        }
                    }
                    else
                    {
                        var message = "Invalid AutoSRM data file: missing 'AutoSrmEvents' node.";
                        LogAuditTrailMessage(instrumentName, message, AuditLevel.Error);
                    }
                }
            }
            catch (Exception exception)
            {
                const string message = "Error while trying to get AutoSRM event data.";
                LogAuditTrailMessage(instrumentName, message, AuditLevel.Error);
                sm_Log.Error(message, exception);
            }

            scanEvents = null;
            return false;
        }

        #endregion // ReserveMSRawFilePath command

        #region DisposeRawFileOperationScope command

        /// <summary>
        /// A missing acquisition info is not an error; the command then does nothing.
        /// </summary>
        private void DisposeRawFileOperationScope(InstrumentServerMessage message)
        {
            try
            {
                InstrumentAcquisitionInfo acquisitionInfo = AcquisitionInfo(message.Instrument);
                if (acquisitionInfo != null)
                {
                    // The reader is cleared before the scope is disposed, so a later
                    // ExtractOnlineData finds no reader and, if the recorder has created its data
                    // item, builds a fresh reader and scope.
                    acquisitionInfo.MSReaderInAcquisition = null;
                    if (acquisitionInfo.RawFileOperationScope != null)
                    {
                        Trace.WriteLine("Disposing raw file operation scope");
                        acquisitionInfo.RawFileOperationScope.Dispose();
                    }
                    // The field is reset even when it was already null, leaving the info in the
                    // same state either way.
                    acquisitionInfo.RawFileOperationScope = null;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = Properties.Resources.ErrorDisposeRawFileOperationScopeFailed;
                throw new InstrumentServerRawDataException(errorMessage, ex);
            }
        }

        #endregion // DisposeRawFileOperationScope command

        #region ExtractOnlineData command

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown to the real time kernel.")]
        private void ExtractOnlineData(InstrumentServerMessage message)
        {
            // The reply is created up front so that it is still sent, without data, when no
            // recorder is recording or no points can be read.
            string instrument = message.Instrument;
            InstrumentServerMessage replyMessage = new InstrumentServerMessage("ExtractedOnlineData", instrument);

            try
            {
                string onlineExtract = PipeMessageDispatcher.ExtractRequiredParameter(message, "OnlineExtract");
                string urlParameter = PipeMessageDispatcher.ExtractRequiredParameter(message, "Url");
                Uri uri = new Uri(urlParameter);

                // Points are only extracted from a recorder for this URI and instrument that is
                // currently recording; in every other case the reply carries no payload.
                MSRecorder msRecorder = m_RawDataRecorders.GetMSRecorder(uri, message.Instrument);
                if (msRecorder != null && msRecorder.State == RawDataRecorderState.Recording)
                {
                    // The trace type defaults to total ion and pointsAfter to double.MinValue,
                    // which marks that the kernel gave no start time.
                    int traceTypeInt = message.ParameterValue("TraceType", (int)MSTraceType.TotalIon);
                    string scanFilter = PipeMessageDispatcher.ExtractRequiredParameter(message, "ScanFilter");
                    double pointsAfter = message.ParameterValue("PointsAfter", double.MinValue);

                    IEnumerable<DataPoint> dataPoints = null;

                    InstrumentAcquisitionInfo acquisitionInfo = msRecorder.AcquisitionInfo;
                    if (acquisitionInfo != null)
                    {
                        MSSignalExtractionParameters p = new MSSignalExtractionParameters((MSTraceType)traceTypeInt);
                        p.AutoFilter = scanFilter;

                        // A mass range is applied only to non-base-peak traces, and only when both
                        // MinMass and MaxMass are present; otherwise no range is added.
                        if (p.TraceType != MSTraceType.BasePeak)
                        {
                            double? min = message.ParameterValueAsDouble("MinMass");
                            double? max = message.ParameterValueAsDouble("MaxMass");
                            if (min != null && max != null)
                            {
                                MassRange massRange = new MassRange((double)min, (double)max);
                                p.WriteableMassRanges.Add(massRange);
                            }
                        }

                        MSReaderInAcquisition msReaderInAcquisition = acquisitionInfo.MSReaderInAcquisition;
                        // The reader and its operation scope are created on the first extraction
                        // after the recorder has created its data item, then kept on the
                        // acquisition info and reused until DisposeRawFileOperationScope clears
                        // them.
                        if (msReaderInAcquisition == null && msRecorder.CreatedDataItem)
                        {
                            MSRawItem msRawItem = msRecorder.MSRawItem;
                            Debug.Assert(msRawItem != null);
                            if (msRawItem != null)
                            {
                                acquisitionInfo.RawFileOperationScope = new RawFileOperationScope();
                                msReaderInAcquisition = new MyMSReaderInAcquisition(msRawItem);
                                acquisitionInfo.MSReaderInAcquisition = msReaderInAcquisition;
                            }
                        }

                        if (msReaderInAcquisition != null)
                        {
                            try
                            {
                                // Without a start time from the kernel, extraction starts one
                                // whole minute before the elapsed time: with 7.5 minutes elapsed,
                                // Floor gives 7 and the start time is 6.
                                if (pointsAfter == double.MinValue)
                                {
                                    MyMSReaderInAcquisition myglue = msReaderInAcquisition as MyMSReaderInAcquisition;
                                    if (myglue != null)
                                    {
                                        pointsAfter = Math.Floor(myglue.Elapsed.TotalMinutes) - 1.0d;
                                    }
                                }

                                p.StartTime = pointsAfter;

                                // Read failures of these two exception types leave dataPoints
                                // null, so the reply goes out without a payload.
                                dataPoints = msReaderInAcquisition.LoadPoints(p);
                                Debug.Assert(dataPoints != null);
                            }
                            catch (RawDataException)
                            {
                                // data might be resampled, deconvoluted etc.
                                // -> ignore
                            }
                            catch (DataAdapterException)
                            {
                                // data might be resampled, deconvoluted etc.
                                // -> ignore
                            }
                        }
                    }

                    // Send data via payload
                    if (dataPoints != null && dataPoints.Any())
                    {
                        // The kernel's pipe output buffer sets the size: for a 16384-byte buffer,
                        // a quarter is 4096 bytes, minus the 32-byte message and a further 32
                        // leaves 4032, and at 16 bytes per point that allows 252 points.
                        int pipeAllSize = m_RawDataDispatcher.Pipe.OutputBufferSize;                        // Use 25% of the pipe buffer memory only
                        int payloadSize = pipeAllSize / 4;
                        // The 32-byte size is checked before the OnlineExtract parameter and the
                        // payload are added, which is why it is fixed at this point.
                        Debug.Assert(replyMessage.SerializedSize == 32);
                        int itemSize = sizeof(double) + sizeof(double);
                        int maxItemsPerMessage = (payloadSize - replyMessage.SerializedSize - 32) / itemSize;
                        // A very small buffer can make the division zero or negative, so at least
                        // one point per message is allowed.
                        if (maxItemsPerMessage <= 0)
                        {
                            maxItemsPerMessage = 1;
                        }
                        IEnumerable<IEnumerable<DataPoint>> bundleEnumerator = ChunkEnumerator.GetChunks(dataPoints, maxItemsPerMessage);
                        // Only the first chunk is sent; points beyond maxItemsPerMessage are not
                        // sent in this reply.
                        IEnumerable<DataPoint> firstChunk = bundleEnumerator.First();       // Send just the first bundle of values

                        List<byte> list = new List<byte>();

                        // The payload starts with the point count as a 4-byte int, followed by X
                        // then Y for each point as 8-byte doubles, all in the machine's byte
                        // order.
                        list.AddRange(BitConverter.GetBytes(firstChunk.Count()));

                        foreach (var point in firstChunk)
                        {
                            list.AddRange(BitConverter.GetBytes(point.X));
                            list.AddRange(BitConverter.GetBytes(point.Y));
                        }
                        byte[] payloadBytes = list.ToArray();
                        replyMessage.SetPayload(payloadBytes);
                    }
                }

                // Set parameters
                replyMessage.SetParameter("OnlineExtract", onlineExtract);
                // The reply goes through the thread dispatcher's pipe; if anything above throws,
                // no reply is sent and the error is only logged below.
                m_RawDataDispatcher.Send(replyMessage);
            }
            catch (Exception exception)
            {
                LogAbortError(instrument, exception);
            };
        }

        #endregion // ExtractOnlineData command

        #endregion // Pipe methods

        #region Private data

        /// <summary>
        /// The 16 KB value is only a proposal passed when this dispatcher's pipe is created.
        /// </summary>
        private const int PipeBufferSizeProposal = 1024 * 16;

        /// <summary>
        /// A pipe error with this code triggers a reconnect in DispatchMessages instead of
        /// propagating.
        /// </summary>
        private const int BrokenPipeErrorCode = 109;

        // Log4Net logger
        //
        private static log4net.ILog sm_Log = log4net.LogManager.GetLogger(typeof(RawDataStorageCommandDispatcher).ShortName());

        /// <summary>
        /// ExtractOnlineData looks up MS recorders here by URI and instrument; no other handler
        /// uses this field.
        /// </summary>
        private readonly RawDataRecorderCollection m_RawDataRecorders;      // Recorders for all instruments
        /// <summary>
        /// This dispatcher provides the per-instrument acquisition info and the pipe used for
        /// ExtractedOnlineData replies.
        /// </summary>
        private readonly RawDataThreadDispatcher m_RawDataDispatcher;       // Dispatcher to communicate with RTK

        #endregion // Private data
    }

    #endregion // class RawDataStorageCommandDispatcher
}
