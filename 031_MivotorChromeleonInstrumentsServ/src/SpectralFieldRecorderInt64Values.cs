using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using log4net;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Instruments.Server
{
    class SpectralFieldRecorderInt64Values : SpectralFieldRecorder
    {
        /// <summary>
        /// The derived class keeps its own logger, separate from the base class logger.
        /// </summary>
        private static readonly ILog sm_Log =
            LogManager.GetLogger(LogNames.ShortName(typeof(SpectralFieldRecorderInt64Values)));

        public SpectralFieldRecorderInt64Values(string name, IInjection injection, InstrumentServerMessage creationMessage,
            RawDataThreadDispatcher rawDataDispatcher)
            : base(name, injection, creationMessage, rawDataDispatcher)
        {
            // The base constructor has already rejected a null name and message; these checks
            // repeat that for this class.
            if (name == null)
                throw new ArgumentNullException("name");
            if (creationMessage == null)
                throw new ArgumentNullException("creationMessage");
            // The point conversion parameters are read once at creation and may be overridden by
            // each spectrum message.
            ExtractSpectrumPointParameters(creationMessage);
        }

        #region RawDataRecorder overrides

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The list of possible exceptions is unknown. However, the acquisition should be aborted in each case.")]
        public override void AppendData(InstrumentServerMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            // The base call creates the online buffer before the spectrum is decoded.
            base.AppendData(message);
            try
            {
                var metadata = ExtractSpectrumMetadata(message);
                ExtractOptionalSpectrumPointParameters(message);
                int pointCount = ParameterValueAsInt32(message, "PointCount");
                var rawPoints = new System.Collections.Generic.List<long>(pointCount);
                byte[] packedBytes = message.Payload();
                using (MemoryStream stream = new MemoryStream(packedBytes))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int index;
                    int packedBytesCount = packedBytes.Length;
                    const int BytesPerPoint = 8;
                    // Points are read as 8-byte Int64 values, limited to whole points in the
                    // payload, e.g. 20 bytes gives at most 2 points.
                    for (index = 0; index < pointCount && index < packedBytesCount / BytesPerPoint; index++)
                    {
                        long signal = reader.ReadInt64();
                        rawPoints.Add(signal);
                    }
                }
                // A payload shorter than PointCount rejects the whole spectrum instead of storing
                // a truncated one.
                if (rawPoints.Count < pointCount)
                {
                    string message2 = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorMissingDataPointsFormat, pointCount, rawPoints.Count);
                    throw new InstrumentServerRawDataException(message2);
                }
                Writer.AppendSpectrum(rawPoints, metadata);
            }
            catch (Exception x)
            {
                bool manualAcquisitionIsRunning = RawDataDispatcher.AcquisitionInfo(Instrument).ManualAcquisitionIsRunning;
                RawDataException rde = x as RawDataException;
                // Any failure here marks encoding as failed, but only the save error handler
                // decides whether acquisition is aborted.
                DataEncodingFailed = true;
                if (!InstrumentAcquisitionInfo.ExecutingUnitTests)
                    sm_Log.Error("The new spectrum is invalid or cannot be encoded.", x);
                string reason;
                // For spectra-count and out-of-memory errors the abort wording is added only when
                // no manual acquisition is running.
                if (rde != null && rde.Kind == RawDataErrorKind.ExceedsLimitOfSpectraCount)
                {
                    string reason2 = x.Message;
                    if (manualAcquisitionIsRunning)
                        reason = reason2;
                    else
                        reason = string.Format(CultureInfo.CurrentCulture,
                            Resources.ErrorAborting3DAcquisitionFormat, Name, reason2);
                }
                else if (x is OutOfMemoryException)
                {
                    string reason2 = Resources.ErrorRawDataAcquisitionOutOfMemory;
                    if (manualAcquisitionIsRunning)
                        reason = reason2;
                    else
                        reason = string.Format(CultureInfo.CurrentCulture,
                            Resources.ErrorAborting3DAcquisitionFormat, Name, reason2);
                }
                else
                {
                    // Every other error is reported as an invalid spectrum, together with all
                    // inner exception messages.
                    reason = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorInvalidSpectrumFormat, Name) + Environment.NewLine + x.GetAllMessages();
                }
                // The method call returns if (and only if) the acquisition remains aborted.
                HandleSaveError(reason);
            }
        }

        #endregion

        /// The following section designs the transportation format for spectrum points.
        /// Please synchronize all work on Chromeleon 7 with Chromeleon 6.80.
        ///
        /// Signal values are generically represented as a difference to a minimal reference value.
        /// Effectively this means that we interpret the raw data as integers (and internally as
        /// int64 integers). To get the raw value the driver must know the two factors/devisors.
        ///
        /// The following conversion loop is applied to all signal points:
        ///   data_value := ((Int64)byte_data - ScanAxisMin * ScanFactor / ScanDevisor) * Signal_Factor / Signal_Devisor
        ///
        /// The Falcon 3D detector performs raw data conversion according to the following formula:
        ///   raw_value := (ssh_value - dKBKG[wvl]) * dKBKGMul / 100000
        ///   Signal_Factor := dKBKGMul
        ///   Signal_Devisor := 100000
        /// NOTE: dKBKG[wvl] can be handled by the generic mechanism.
        ///
        /// The ISpectral driver performs raw data conversion according to the following formula:
        ///   wvl_value := BASE_SCAN_VALUE + Index * SCAN_MULTIPLIER
        ///   raw_value := (abs_value - I100_Value[wvl]) * SCAN_MULT / 1000
        ///   ScanAxisMin := BASE_SCAN_VALUE
        ///   ScanFactor := SCAN_MULTIPLIER
        ///   ScanDevisor := 1
        ///   Signal_Factor := SCAN_MULT
        ///   Signal_Devisor := 1000
        /// NOTE: I100_Value[wvl] can be handled by the generic mechanism.
        ///
        /// The MSD driver performs raw data conversion according to the following formula:
        ///   mass_value := Min_Mass + Index [* Incr_Mass]
        ///   raw_value := abs_value * multiplier
        ///   ScanAxisMin := Min_Mass
        ///   ScanFactor := Incr_Mass
        ///   ScanDevisor := 1
        ///   Signal_Factor := multiplier
        ///   Signal_Devisor := 1

        private void ExtractSpectrumPointParameters(InstrumentServerMessage message)
        {
            // These parameters are required at creation, while
            // ExtractOptionalSpectrumPointParameters overrides a value only when the message
            // carries it.
            Writer.ScanValueMin = ParameterValueAsDouble(message, "ScanAxisMin");
            Writer.ScanFactor = ParameterValueAsInt64(message, "ScanFactor");
            Writer.ScanDivisor = ParameterValueAsInt64(message, "ScanDivisor");
            Writer.SignalFactor = ParameterValueAsInt64(message, "SignalFactor");
            Writer.SignalDivisor = ParameterValueAsInt64(message, "SignalDivisor");
        }

        private void ExtractOptionalSpectrumPointParameters(InstrumentServerMessage message)
        {
            // An absent parameter leaves the previous value in place, so the factors persist from
            // spectrum to spectrum.
            double? vmin = message.ParameterValueAsDouble("ScanAxisMin");
            if (vmin.HasValue)
                Writer.ScanValueMin = vmin;
            long? iFactor = message.ParameterValueAsInt64("ScanFactor");
            if (iFactor.HasValue)
                Writer.ScanFactor = iFactor;
            long? iDivisor = message.ParameterValueAsInt64("ScanDivisor");
            if (iDivisor.HasValue)
                Writer.ScanDivisor = iDivisor;
            long? sFactor = message.ParameterValueAsInt64("SignalFactor");
            if (sFactor.HasValue)
                Writer.SignalFactor = sFactor;
            long? sDivisor = message.ParameterValueAsInt64("SignalDivisor");
            if (sDivisor.HasValue)
                Writer.SignalDivisor = sDivisor;
        }
    }
}
