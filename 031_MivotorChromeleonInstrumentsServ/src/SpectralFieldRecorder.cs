using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Transactions;
using log4net;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

using Mivotor.Chromeleon.Instruments.Server.Bridge;

using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Instruments.Server
{
    // Encapsulates the coding of 3D fields.
    abstract class SpectralFieldRecorder
        : RawDataRecorder
    {
        /// <summary>
        /// Each subclass keeps its own logger, so messages from this base class are logged under
        /// the base type name.
        /// </summary>
        private static readonly ILog sm_Log =
            LogManager.GetLogger(LogNames.ShortName(typeof(SpectralFieldRecorder)));

        // keep this value in sync with CmRecordingRawDataContainer::MaxUncompressedQueueSize
        private const int UnflushedSpectraSizeLimit = 1024 * 1024;

        private readonly SpectralFieldWriter m_Writer;
        // see Save()
        private SpectralField m_SpectralField;

        // Triggers flushing data at least once per minute. (This is useful for real time devices.
        // They are triggered once per second by the cluster kernel. However, this only works if
        // the device driver has enough data to send to the cluster kernel. This requirement is
        // violated for example by ISpectral detectors, which supply mostly empty spectra.)
        readonly TimeSpan FlushInterval = TimeSpan.FromMinutes(1.0);

        // if not null, this buffer is used to feed the data into an EASD bitmap (for live display)
        OnlineSpectralFieldBuffer m_Buffer;

        // The number for which SpectralField.FlushedSpectra is set properly. Thanks to caching,
        // it may be substantially smaller than the number of really flushed spectra.
        private int m_FlushedSpectrumCount;

        // set when a spectrum could not be encoded
        private bool m_DataEncodingFailed;

        // set when data could not be saved
        private bool m_SaveFailed;


        protected SpectralFieldRecorder(string name, IInjection injection, InstrumentServerMessage creationMessage,
            RawDataThreadDispatcher rawDataDispatcher)
            : base(name, injection, creationMessage == null ? null : creationMessage.Instrument, rawDataDispatcher)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (creationMessage == null)
                throw new ArgumentNullException("creationMessage");
            // A null dispatcher is accepted only while unit tests run; HandleSaveError and the
            // subclasses dereference it otherwise.
            if (rawDataDispatcher == null && !InstrumentAcquisitionInfo.ExecutingUnitTests)
                throw new ArgumentNullException("rawDataDispatcher");
            Version presentSchemaVersion;
            IRedirectInfo redirectInfo = null;
            // Without an injection the writer targets the most recent schema and gets no redirect
            // info.
            if (injection == null)
                presentSchemaVersion = SchemaVersions.RecentVersion;
            else
            {
                presentSchemaVersion = injection.DataSource.PresentSchemaVersion;
                redirectInfo = injection.Sequence.RedirectInfo;
            }

            // This calls an instance method from the constructor; it reads Name, which the base
            // constructor has already set.
            SpectralFieldMetadata creationData = ExtractCreationData(creationMessage);

            m_Writer = new SpectralFieldWriter(creationData, presentSchemaVersion, redirectInfo);
        }


        public SpectralFieldWriter Writer { get { return m_Writer; } }
        public ISpectralField SpectralField { get { return m_SpectralField; } }

        internal OnlineSpectralFieldBuffer OnlineBuffer { get { return m_Buffer; } }

        public bool DataEncodingFailed { get { return m_DataEncodingFailed; } protected set { m_DataEncodingFailed = value; } }
        public bool SaveFailed { get { return m_SaveFailed; } protected set { m_SaveFailed = value; } }

        #region RawDataRecorder overrides

        internal override string StartEventName { get { return "Started3DFieldRecording"; } }


        // create an optional online buffer (not yet programmable)
        public override void AppendData(InstrumentServerMessage message)
        {
            // The buffer is created lazily on the first data message and is closed again in
            // CloseAndSave or Abort.
            if (m_Buffer == null)
                m_Buffer = new OnlineSpectralFieldBuffer(this);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The list of possible exceptions is unknown. However, the acquisition should be aborted in each case.")]
        public override void FlushIfReasonable(bool immediate)
        {
            // TickCount wraps after about 24.9 days, but the subtraction below still yields the
            // right elapsed time across one wrap because int arithmetic wraps too.
            int now = Environment.TickCount;
            // don't save unless recording data & there is a reason to do so
            if (State == RawDataRecorderState.FinishedAndSaved ||
                State == RawDataRecorderState.Aborted ||
                SaveFailed)
                return;

            // With the one-minute interval this holds when at least 60000 ms have passed since the
            // last flush attempt.
            bool timeSinceLastFlush = now - LastFlushTickCount >= FlushInterval.TotalMilliseconds;
            bool moreThanXMBData = UnflushedSpectraSize() >= UnflushedSpectraSizeLimit;

            // The first save with an injection creates the SpectralField object, so it happens on
            // the first call regardless of timing or size.
            if ((m_SpectralField == null && Injection != null) || timeSinceLastFlush || moreThanXMBData || immediate)
            {
                try
                {
                    Save(immediate);
                    // Only a successful save moves the flushed count forward; after a failure the
                    // same spectra are counted again by UnflushedSpectraSize.
                    m_FlushedSpectrumCount = Writer.SpectrumCount;
                    RaiseFlushedEvent();
                }
                catch (Exception x)
                {
                    // Setting SaveFailed before reporting stops later flushes and CloseAndSave
                    // from trying again.
                    SaveFailed = true;
                    sm_Log.Error("The 3D field " + Name + " cannot be saved.", x);
                    string reason;
                    if (x is OutOfMemoryException)
                        reason = Resources.ErrorRawDataAcquisitionOutOfMemory;
                    else
                        reason = InstrumentServerException.AllErrorMessagesInOneLine(x);
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorSave3DFieldFailedFormat, Name, reason);
                    // The method call returns if (and only if) the acquisition remains aborted.
                    HandleSaveError(message);
                }
                finally
                {
                    // A failed attempt also resets the timer, so the interval is measured from the
                    // last attempt and not from the last success.
                    LastFlushTickCount = now;
                }
            }
        }

        public override void CloseAndSave()
        {
            // don't save unless recording data & there is a reason to do so
            if (State == RawDataRecorderState.FinishedAndSaved ||
                State == RawDataRecorderState.Aborted ||
                SaveFailed)
                return;
            // The state goes to Finished before saving, so it stays Finished and not
            // FinishedAndSaved when the save throws.
            State = RawDataRecorderState.Finished;
            try
            {
                if (Injection == null)
                    Writer.Close();
                else
                {
                    // Create/update the component and close the raw data/context.
                    using (var scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.None))
                    {
                        // No active transaction so it's not called automatically in our special scenario.
                        TransactionHelper.SetIsDeferredReplication(Transaction.Current, false);

                        // A run shorter than the first flush may reach this point without a
                        // SpectralField, so it is created here before the writer is closed.
                        if (m_SpectralField == null)
                            m_SpectralField = new SpectralField(Writer, Injection);
                        Writer.Close();

                        scope.Complete();
                    }
                }
                // FinishedAndSaved is reached only when no exception was thrown; the guard above
                // then makes repeated calls no-ops.
                State = RawDataRecorderState.FinishedAndSaved;
            }
            catch (Exception x)
            {
                SaveFailed = true;
                sm_Log.Error("The 3D field " + Name + " cannot be closed & saved.", x);
                string reason;
                if (x is OutOfMemoryException)
                    reason = Resources.ErrorRawDataAcquisitionOutOfMemory;
                else
                    reason = InstrumentServerException.AllErrorMessagesInOneLine(x);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorSave3DFieldFailedFormat, Name, reason);
                // The CloseAndSave call is one of the last operations within the acquisition stop. It's not useful
                // to ask the user whether to abort or not (we stop here in any case). Instead we always abort
                // because we don't know whether previous methods had already asked the user about the same problem.
                throw new InstrumentServerRawDataException(message);
            }
            finally
            {
                // The buffer is closed on success and on failure, so the live display stops in
                // both cases.
                LastFlushTickCount = Environment.TickCount;
                if (m_Buffer != null)
                    m_Buffer.Close();
            }
        }

        public override void Abort()
        {
            // Aborted is set first, so FlushIfReasonable and CloseAndSave return at once from now
            // on, even when closing the writer throws.
            State = RawDataRecorderState.Aborted;
            try
            {
                // A writer that is already finished is not closed a second time.
                if (Writer != null && !Writer.Metadata.IsFinished)
                {
                    using (var scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.None))
                    {
                        Writer.Close();
                        scope.Complete();
                    }
                }
            }
            finally
            {
                LastFlushTickCount = Environment.TickCount;
                if (m_Buffer != null)
                    m_Buffer.Close();
            }
        }

        #endregion

        protected SpectralFieldMetadata ExtractCreationData(InstrumentServerMessage message)
        {
            SpectralFieldMetadata creationData = new SpectralFieldMetadata();
            // The metadata object is created before this null check, so a null message still
            // throws ArgumentNullException.
            if (message == null)
                throw new ArgumentNullException("message");
            string kindString = ParameterValue(message, "RawSpectraKind");
            string timeUnit = ParameterValue(message, "TimeUnit");
            bool timeContinous = message.ParameterValue("IsTimeContinuous", true);
            string scanUnit = ParameterValue(message, "ScanUnit");
            string scanQuantity = ParameterValue(message, "ScanQuantity");
            string signalUnit = ParameterValue(message, "SignalUnit");
            string signalQuantity = ParameterValue(message, "SignalQuantity");
            int detectorTypeCode = ParameterValueAsInt32(message, "DetectorType");
            string detectorDevice = ParameterValue(message, "DetectorDevice");
            string driverId = ParameterValue(message, "DriverId");
            string detectorSerialNumber = message.ParameterValue("DetectorSerialNumber");

            RawSpectraKind kind;
            // Any kind string other than "CompleteSpectra", including a missing one, is recorded
            // as limited-points spectra.
            switch (kindString)
            {
                case "CompleteSpectra":
                    kind = RawSpectraKind.CompleteSpectra;
                    break;
                default:
                    kind = RawSpectraKind.Individual;
                    break;
            }

            creationData.Name = Name;
            creationData.RawSpectraKind = kind;
            creationData.IsTimeContinuous = timeContinous;
            // The time axis is stored with an empty quantity; only the unit is taken from the
            // message.
            creationData.TimeAxis = new Axis(timeUnit, string.Empty);
            creationData.ScanAxis = new Axis(scanUnit, scanQuantity);
            creationData.SignalAxis = new Axis(signalUnit, signalQuantity);
            creationData.DetectorType = ConvertEnum.ToChromeleon7DetectorType(detectorTypeCode);
            creationData.DetectorDevice = detectorDevice;
            creationData.DetectorSerialNumber = detectorSerialNumber;
            creationData.DriverId = driverId;
            return creationData;
        }

        protected static SpectrumMetadata ExtractSpectrumMetadata(InstrumentServerMessage message)
        {
            double retentionTime = ParameterValueAsDouble(message, "RetentionTime");
            SpectrumMetadata metadata = new SpectrumMetadata(retentionTime);
            string scanUnit = message.ParameterValue("ScanUnit");
            string scanQuantity = message.ParameterValue("ScanQuantity");
            // A per-spectrum axis is set only when it has a unit or a quantity, so spectra without
            // one keep the field-level axis.
            if (!string.IsNullOrEmpty(scanUnit) || !string.IsNullOrEmpty(scanQuantity))
                metadata.ScanAxis = new Axis(scanUnit, scanQuantity);
            string signalUnit = message.ParameterValue("SignalUnit");
            string signalQuantity = message.ParameterValue("SignalQuantity");
            if (!string.IsNullOrEmpty(signalUnit) || !string.IsNullOrEmpty(signalQuantity))
                metadata.SignalAxis = new Axis(signalUnit, signalQuantity);
            metadata.IntegrationTime = message.ParameterValueAsDouble("IntegrationTime");
            metadata.ReferenceScanAxisValue = message.ParameterValueAsDouble("ReferenceWavelength");
            metadata.ReferenceBandwidth = message.ParameterValueAsDouble("ReferenceBandwidth");
            metadata.Comment = message.ParameterValue("Comment");
            ExtractAdditionalSpectrumMetadata(metadata, message);
            return metadata;
        }

        private static void ExtractAdditionalSpectrumMetadata(SpectrumMetadata metadata, InstrumentServerMessage message)
        {
            // Items are read from indexed parameters, e.g. count 2 reads ShortNameItem0 and
            // ShortNameItem1 and so on; with no count parameter, no items are read.
            int count = message.ParameterValue("AdditionalMetadataItemCount", 0);
            for (int index = 0; index < count; index++)
            {
                string suffix = index.ToString(CultureInfo.InvariantCulture);
                string id;
                id = "ShortNameItem" + suffix;
                string shortName = ParameterValue(message, id);
                MetadataItem metadataItem = new MetadataItem(shortName);
                id = "NameItem" + suffix;
                metadataItem.Name = message.ParameterValue(id);
                id = "StringValueItem" + suffix;
                metadataItem.StringValue = message.ParameterValue(id);
                // Numeric value, digits and unit are read only when the item has no string value.
                if (metadataItem.StringValue == null)
                {
                    id = "NumericValueItem" + suffix;
                    metadataItem.NumericValue = message.ParameterValueAsDouble(id);
                    id = "DigitsItem" + suffix;
                    metadataItem.Digits = message.ParameterValue(id, 0);
                    id = "UnitItem" + suffix;
                    metadataItem.Unit = message.ParameterValue(id);
                }
                // Add throws for a repeated short name, and the caller reports the spectrum as
                // invalid.
                metadata.AdditionalData.Add(shortName, metadataItem);
            }
        }

        private long UnflushedSpectraSize()
        {
            long sum = 0;

            // This sums only spectra added since the last successful flush; spectra with no
            // encoded bytes count as zero.
            for (int i = m_FlushedSpectrumCount; i < Writer.SpectrumCount; i++)
            {
                RawSpectrum spectrum = Writer.RawSpectra[i];
                byte[] bytes = spectrum.EncodedSpectrum();
                if (bytes != null)
                    sum += bytes.Length;
            }

            return sum;
        }

        // calling Save() takes care of encoding new spectra & writing them into temporary files.
        // Passing 'immediate' as false allows using a deferred replication for the transaction
        // commit. That's an important speed optimization for virtual devices.

        void Save(bool immediate)
        {
            // Update the stored data & the existing object without storing it. The storage
            // is done by calling CloseAndSave.

            if (Injection == null)
            {
                // Without an injection there is no stored object and no transaction; the writer is
                // flushed directly.
                Writer.Flush();

                // no need to keep the encoded spectrum in memory anymore, since CM doesn't need to reencode
                for (int i = m_FlushedSpectrumCount; i < Writer.SpectrumCount; i++)
                {
                    RawSpectrum spectrum = Writer.RawSpectra[i];
                    spectrum.ClearEncodedSpectrum();
                }
            }
            else
            {
                using (var scope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.None))
                {
                    if (m_SpectralField == null)
                    {
                        // Creating the SpectralField object always commits without deferred
                        // replication; later saves defer it unless the flush is immediate.
                        TransactionHelper.SetIsDeferredReplication(Transaction.Current, false);
                        m_SpectralField = new SpectralField(Writer, Injection);
                    }
                    else
                        TransactionHelper.SetIsDeferredReplication(Transaction.Current, !immediate);

                    Writer.Flush();

                    // commit the scope, this will also update the temporary files
                    scope.Complete();
                }
            }
        }

        /// <summary>
        /// Called internally if an exception occurs while data is saved.
        /// </summary>
        /// <remarks>
        /// If the instrument acquisition is running, an abort command is requested and the caller
        /// must terminate acquisition but not call CloseAndSave. If not, no further action is taken
        /// but the caller must be prepared to accept new data.
        /// </remarks>
        /// <param name="errorMessage">
        /// Explanation of the problem, e.g. in case of file I/O exceptions.
        /// This text is part of the report.
        /// </param>
        protected void HandleSaveError(string errorMessage)
        {
            // get acquisition status via AcquisitionInfo instance, do not query the instrument directly
            // (because we would have to do this in another thread domain)
            InstrumentAcquisitionInfo info = RawDataDispatcher.AcquisitionInfo(Instrument);
            // The acquisition state comes from the cached AcquisitionInfo, because querying the
            // instrument would have to happen on another thread.
            if (info.ManualAcquisitionIsRunning)
            {
                // if the acquisition is active: send a message asking for abort
                InstrumentServerMessage message =
                    new InstrumentServerMessage("AbortSpectralFieldAcquisition", Instrument);
                message.SetParameter("ChannelName", Name);
                message.SetParameter("ErrorText", errorMessage);
                // The message is exchanged between threads because the instrument is
                // accessed in the driver thread later.
                RawDataDispatcher.Send(message);
            }
            else
            {
                // no more action necessary, just report the error in the audit trail
                RawDataDispatcher.LogAuditTrailMessage(Instrument, errorMessage, AuditLevel.Error);
            }
        }
    }
}
