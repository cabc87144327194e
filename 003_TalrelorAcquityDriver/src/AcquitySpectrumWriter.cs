/*
 * Turns spectral fluorescence data from one instrument channel into spectra that are written
 * through the device's spectrum writer. On transfer from preflight to run, the channel is chosen
 * and header reading is armed. The next data packet that parses as a complete 3D uniform header
 * sets the time factor, the spline and the wavelength range. Later packets are buffered and cut
 * into chunks of one time stamp plus N intensities, and each chunk is smoothed, scaled and saved.
 * Mode-switch broadcasts clear the channel name and the buffer, which stops further requests.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CmHelpers;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Common;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;
using TraceEventType = System.Diagnostics.TraceEventType;

namespace Talrelor.Acquity.Driver
{
    internal class AcquitySpectrumWriter
    {
        /// <summary>
        /// Turns nanometres into 0.01 nm units for the spline's start and step, e.g. a ZStart of
        /// 250.5 nm becomes 25050.
        /// </summary>
        private const int ConvertNmToPointZeroOneNmUnit = 100;
        /// <summary>
        /// Turns nanometres into tenths of a nanometre for the writer's wavelength range, e.g.
        /// 250.46 nm gives 2504.6, which rounds to 2505.
        /// </summary>
        private const double ConvertNmToOneTenthNm = 10.0f;
        /// <summary>
        /// A spectrum whose time stamp is less than this far past the last accepted stamp is
        /// dropped, in the header's own time unit.
        /// </summary>
        private const double MinTimeSpanBetweenDataPoints = 0.000005;
        /// <summary>
        /// Intensities are multiplied by the signal factor times this value before integer
        /// conversion, and the writer's SignalFactor is set to the reciprocal of that product.
        /// </summary>
        private const double CmClientScalingFactor = 1000;

        private readonly DeviceConfig m_DevCfg;
        private readonly IAcquityDevice m_Owner;
        private readonly MethodHelper m_MethodHelper;
        private readonly ISpectrumWriter m_SpectrumWriter;
        private readonly ChannelConfig m_ChannelConfig;
        /// <summary>
        /// Channel id used to build GetData requests; while it is null or empty, no request is
        /// created.
        /// </summary>
        private string m_InternalAcquityName;
        /// <summary>
        /// Gathers raw bytes across callbacks until a whole spectrum of N+1 floats can be taken
        /// out.
        /// </summary>
        private readonly DataBuffer m_RawDataBuffer;
        /// <summary>
        /// Taken from the header's NumberOfZSamples; each spectrum in the stream is this many
        /// intensity floats after one time-stamp float.
        /// </summary>
        private int m_NumberOfDataPointsPerSpectrum;
        private SmoothingSpline m_SmoothingSpline;
        /// <summary>
        /// True after the channel is parsed; each non-empty packet is treated as a header until one
        /// is accepted.
        /// </summary>
        private bool m_ReadHeader;
        private readonly AcquityDriver m_MyDriver;
        /// <summary>
        /// Multiplies header time stamps into minutes; it stays 1 when no time-unit mapping
        /// matches.
        /// </summary>
        private double m_TimeConversionFactor;
        private Header3D m_SpectrumHeaderData;
        /// <summary>
        /// NaN from run transfer until the first spectrum is accepted.
        /// </summary>
        private double m_LastTimeStampOfSpectrum;

        #region con      

        /// <summary>
        /// The writer is created and broadcasts are subscribed only when owner and CmDevice exist;
        /// otherwise m_SpectrumWriter stays null and the methods that check for it do nothing.
        /// </summary>
        internal AcquitySpectrumWriter(IAcquityDevice owner, DeviceConfig devCfg, ChannelConfig channelCfg, AcquityDriver driver)
        {
            m_Owner = owner;
            m_DevCfg = devCfg;
            m_MyDriver = driver;
            if (m_Owner != null && m_Owner.CmDevice != null)
            {
                m_SpectrumWriter = m_Owner.CmDevice.CreateSpectrumWriter();
                m_Owner.CmDevice.OnBroadcast += CmDevice_OnBroadcast;
                m_SpectrumWriter.DetectionPrinciple = DetectionPrinciple.SpectralFluorescence;
                m_SpectrumWriter.SpectralFieldName = Resources.HID_FLRSpectra;
                m_SpectrumWriter.Name = Resources.HID_FLRSpectra;
            }

            m_MethodHelper = new MethodHelper();
            m_ChannelConfig = channelCfg;
            m_RawDataBuffer = new DataBuffer();
        }

        void CmDevice_OnBroadcast(BroadcastEventArgs args)
        {
            if (args != null)
            {
                switch (args.Broadcast)
                {
                    case Broadcast.BroadcastDetectorModeSwitchOn:
                    case Broadcast.BroadcastScanModeSwitchOn:
                    case Broadcast.BroadcastKineticModeSwitchOn:
                    case Broadcast.BroadcastStopScanMode:
                        // With the name empty, CreateGetChannelDataRequest returns null, so no
                        // more data is fetched until the next run transfer sets a channel again.
                        m_InternalAcquityName = String.Empty;
                        m_RawDataBuffer.Reset();
                        SendNoMoreData();
                        break;
                }
            }
        }

        /// <summary>
        /// Signals the end of data to the writer; it does nothing when no writer was created.
        /// </summary>
        public void SendNoMoreData()
        {
            if (m_SpectrumWriter != null)
            {
                m_SpectrumWriter.NoMoreData();
                if (m_MyDriver != null)
                {
                    m_MyDriver.DumpWithTime("Called NoMoreData for SpectrumWriter");
                }
            }
        }

        #endregion con

        // ACQUITY CALLBACK
        public AcquityRequest CreateGetChannelDataRequest()
        {
            // Responses to this request are routed to OnGetSpectrumDataCallback.
            return String.IsNullOrEmpty(m_InternalAcquityName) ? null :
                new AcquityRequest(Cmd.GetData, m_InternalAcquityName, OnGetSpectrumDataCallback, true);
        }

        /// <summary>
        /// Returns null only for a missing response; every other path hands back the response it
        /// was given.
        /// </summary>
        internal CmdResponse OnGetSpectrumDataCallback(AcquityResponse response)
        {
            if (response == null || response.Response == null)
            {
                return null;
            }

            // A response that needs no processing aborts the sample with its error message.
            if (!response.NeedToProcess)
            {
                m_Owner.CmDevice.AbortSample(response.Response.ErrMessage);
                return response.Response;
            }

            int numBytes;
            byte[] values;
            try
            {
                // Values[0] is read as the byte count and Values[1] as the raw bytes; a failed
                // cast or missing entry is audited as corrupt data.
                numBytes = (int) response.Response.Values[0];
                values = (byte[]) response.Response.Values[1];
            }
            catch (Exception ex)
            {
                m_Owner.CmDevice.AuditMessage(AuditLevel.Exception,
                    String.Format("Acquity Channel log -> Error fetching data from Acquity interface! Exp: {0}{1}{2}",
                        ex.Message, Environment.NewLine, ex.StackTrace));
                m_Owner.CmDevice.AuditMessage(AuditLevel.Error, Resources.ERR_DataCorrupt);

                return response.Response;
            }

            m_MyDriver.DumpWithTime("SpectrumWriter new data,  numBytes: {0}", numBytes);
            // Empty packets and null byte arrays are ignored.
            if (numBytes != 0 && values != null)
            {
                if (m_ReadHeader)
                {
                    // Header bytes are not buffered; the flag clears only when the header was
                    // accepted, so a rejected header makes the next packet another header attempt.
                    m_ReadHeader = !ReadPackageHeader(values);
                }
                else
                {
                    m_RawDataBuffer.AddBytesToBuffer(numBytes, values);

                    // Example: with N = 100, spectra are handled once 101 floats (404 bytes) are
                    // buffered.
                    if (IsSufficientDataAvailable)
                    {
                        HandleSpectrumData();
                    }
                }
            }

            return response.Response;
        }

       

        #region Preflight / RunStatechanged events

        /// <summary>
        /// Semantic check and preflight end run the same scan-mode check.
        /// </summary>
        internal void AcquityOnExecuteSemanticCheck(PreflightEventArgs args)
        {
            ExecuteMethodChecks(args);
        }

        internal void AcquityOnPreflightEnd(PreflightEventArgs args)
        {
            ExecuteMethodChecks(args);
        }

        /// <summary>
        /// Resets run state in order: metadata list, channel choice and header flag, time-stamp
        /// reference, old header, buffer, and then scan mode, whose wavelength metadata is
        /// therefore added after the clean.
        /// </summary>
        internal void AcquityOnTansferPfToRun(PreflightEventArgs args)
        {
            if (m_SpectrumWriter != null)
            {
                m_SpectrumWriter.CleanMetaDataList();
            }
            ParseActiveChannelResults(args);
            m_LastTimeStampOfSpectrum = Double.NaN;
            m_SpectrumHeaderData = null;
            if (m_RawDataBuffer != null)
            {
                m_RawDataBuffer.Reset();
            }

            if (args != null && args.RunContext != null &&
                args.RunContext.CustomData != null)
            {
                AcquityRunContextInfo rcInfo = args.RunContext.CustomData as AcquityRunContextInfo;
                DetermineScanMode(rcInfo);
            }
        }

        /// <summary>
        /// Returns quietly when the run context or its custom data is missing or of another type.
        /// </summary>
        private void ExecuteMethodChecks(PreflightEventArgs args)
        {
            if (args == null || args.RunContext == null || args.RunContext.CustomData == null)
            {
                return;
            }

            AcquityRunContextInfo rcInfo = args.RunContext.CustomData as AcquityRunContextInfo;
            if (rcInfo == null)
            {
                return;
            }
            DetermineScanMode(rcInfo);
     
        }

        /// <summary>
        /// Nothing happens if scan info, scan type or detector mode is null. Scan type 1 with
        /// detector mode 3 is reported as an error and the scan flag is left as it was. Any other
        /// pair sets the flag, and detector mode 2 also writes the wavelength metadata; e.g.
        /// ScanType 0 with mode 2 records an excitation wavelength.
        /// </summary>
        private void DetermineScanMode(AcquityRunContextInfo rcInfo)
        {
            ScanInfo scanInfo = m_MethodHelper.ExtractScanChannelInfos(rcInfo.TalrelorMethodDoc, m_DevCfg);
            int? detMode = m_MethodHelper.GetDetecorMode(rcInfo.TalrelorMethodDoc, m_DevCfg);

            if (scanInfo != null && scanInfo.ScanType != null && detMode != null)
            {
                if (scanInfo.ScanType.Value == 1 && detMode.Value == 3) //Emission, Excitation scan mode & spectrum acq not supported
                {
                    m_Owner.CmDevice.
                        AuditMessage(AuditLevel.Error, Resources.Err_SpectrumModeNotSupported);
                }
                else
                {
                    rcInfo.IsScanModeActiveForFlr = true;
                    if (detMode.Value == 2) //For Scan acq update Spectrum meta data
                    {
                        UpdateSpectrumWriterMetaData(scanInfo);
                    }
                }
            }
        }

        private void ParseActiveChannelResults(PreflightEventArgs args)
        {
            if (args == null || args.RunContext == null)
            {
                return;
            }

            AcquityRunContextInfo rcInfo = args.RunContext.CustomData as AcquityRunContextInfo;
            if (rcInfo == null)
            {
                return;
            }

            // Channel infos are interpreted from the active-channels document only when none are
            // present, and the result is stored back on the run context.
            if ((rcInfo.ChannelInfos == null || rcInfo.ChannelInfos.Count == 0) &&
                rcInfo.ActiveChannelsDoc != null)
            {
                IList<ChannelInfo> lst =
                    m_MethodHelper.InterpretActiveChannelsFromMethod(rcInfo.ActiveChannelsDoc);
                rcInfo.ChannelInfos = lst;
            }

            if (rcInfo.ChannelInfos == null || rcInfo.ChannelInfos.Count == 0)
            {
                return;
            }

            ChannelInfo chanInfo = FindChannelInfo(rcInfo.ChannelInfos);
            // Called even when no channel matched; the writer's serial number is then still
            // updated.
            UpdateSpectrumWriterMetaData(chanInfo);
            if (chanInfo != null && !String.IsNullOrEmpty(chanInfo.ChannelId))
            {
                m_InternalAcquityName = chanInfo.ChannelId;
                // Marks the chosen channel as taken in the shared run-context list.
                chanInfo.IsHandled = true;
                args.RunContext.CustomData = rcInfo;
            }
            else
            {
                m_InternalAcquityName = String.Empty;
            }
            
            // Set in both branches; early returns above leave the channel name and header flag as
            // they were.
            m_ReadHeader = true;
        }

        #endregion

        /// <summary>
        /// Starts from factor 1. Each mapping's semicolon-separated unit list is searched for the
        /// header's XUnit, and the first hit converts one of its CmUnit into minutes. If that gives
        /// 1/60, a stamp of 90 becomes 1.5 minutes. It reads m_SpectrumHeaderData, so the header
        /// must be stored first.
        /// </summary>
        private void DetermineTimeConversionFactor()
        {
            m_TimeConversionFactor = 1;

            if (m_MyDriver != null && m_MyDriver.SupportedTimeUnits != null &&
                m_MyDriver.SupportedTimeUnits.TimeUnitMappings != null)
            {
                List<TimeUnitMapping> mappings = m_MyDriver.SupportedTimeUnits.TimeUnitMappings;
                foreach (TimeUnitMapping mapping in mappings)
                {
                    var talrelorUnits =
                        new List<string>(mapping.TalrelorTimeUnits.Split(XmlHelper.SemicolonSep,
                            StringSplitOptions.RemoveEmptyEntries));
                    if (talrelorUnits.Exists(elem =>
                        String.Compare(elem, m_SpectrumHeaderData.XUnit, StringComparison.InvariantCulture) == 0))
                    {
                        PhysicalUnits.Unit fromUnit = PhysicalUnits.FindForNonLocalizedName(mapping.CmUnit);
                        m_TimeConversionFactor =
                            PhysicalUnits.Convert(fromUnit, PhysicalUnits.Unit.Minute, 1);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The serial number is updated whenever a writer exists; the comment changes only when a
        /// display name is present.
        /// </summary>
        private void UpdateSpectrumWriterMetaData(ChannelInfo chanInfo)
        {
            if (m_SpectrumWriter == null)
            {
                return;
            }

            m_SpectrumWriter.UpdateSerialNo();

            if (chanInfo != null && !String.IsNullOrEmpty(chanInfo.AcquityDisplayName))
            {
                m_SpectrumWriter.Comment = chanInfo.AcquityDisplayName;
            }
        }

        /// <summary>
        /// The wavelength falls back to 0 when none is fixed. Scan type 0 records it as excitation
        /// and type 1 as emission; other types add nothing.
        /// </summary>
        private void UpdateSpectrumWriterMetaData(ScanInfo scanInfo)
        {
            if (m_SpectrumWriter == null)
            {
                return;
            }

            if (scanInfo != null && scanInfo.ScanType != null)
            {
                double wl = scanInfo.FixedWaveLength != null ? scanInfo.FixedWaveLength.Value : 0;
                if (scanInfo.ScanType == 0)
                {
                    m_SpectrumWriter.
                        SetMetaDataEntry(new SpectrumMetaDataGeneric(
                            SpectrumMetaDataSpecialValues.ExcitationWavelength, wl, 2));
                }
                if (scanInfo.ScanType.Value == 1)
                {
                    m_SpectrumWriter.
                        SetMetaDataEntry(new SpectrumMetaDataGeneric(
                            SpectrumMetaDataSpecialValues.EmissionWavelength, wl, 2));
                }
            }

            
        }

        /// <summary>
        /// Trys to find proper cm channel info.
        /// </summary>
        /// <returns>null if nothing found.</returns>
        private ChannelInfo FindChannelInfo(IEnumerable<ChannelInfo> channelInfos)
        {
            // Returns the first entry in list order with a non-empty id and display name, an id
            // starting with the instrument type (ordinal compare) and Spectrum2D data.
            if (channelInfos == null)
            {
                return null;
            }

            foreach (ChannelInfo chInfo in channelInfos)
            {
                //ChannelId must be set
                if (!String.IsNullOrEmpty(chInfo.ChannelId) &&
                    !String.IsNullOrEmpty(chInfo.AcquityDisplayName) &&
                    chInfo.ChannelId.StartsWith(m_DevCfg.TalrelorInstrumentType,
                        StringComparison.Ordinal) &&
                    chInfo.DataType == AcquityDataType.Spectrum2D)
                {
                    return chInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the header information of the package.
        /// </summary>
        /// <returns>true if a complete 3D header was read, otherwise false.</returns>
        private bool ReadPackageHeader(byte[] byteBuffer)
        {
            // Fails on empty bytes or an unparsable header. It also fails, with warnings, on an
            // incomplete or non-3D-uniform header. On success it keeps the header and sets up the
            // time factor, the spline and the writer.
            if (byteBuffer == null || byteBuffer.Length == 0)
            {
                return false;
            }

            Header3D hdData = RawDataHelper.Convert3DHeaderData(byteBuffer);
            if (hdData == null)
            {
                return false;
            }

            if (!hdData.IsHeaderComplete || hdData.Type != RawDataHelper.HeaderType.Type3DUniform)
            {
                m_Owner.CmDevice.AuditMessage(AuditLevel.Warning,
                    Resources.ERR_WrongDataFormat);
                m_Owner.CmDevice.
                    AuditMessage(AuditLevel.Warning, "AcquitySpectrumWriter");

                return false;
            }

            m_SpectrumHeaderData = hdData;

            if (hdData != null)
            {
                // The time factor and spline read the header just stored; InitSpline also sets N,
                // which buffering and writing depend on.
                DetermineTimeConversionFactor();
                InitSpline();
                InitSpectrumWriter();
            }

            return true;
        }

        /// <summary>
        /// This method inits the spline, because it is necessary that the number of values is known
        /// (e.g. if there are 3D-files)
        /// </summary>
        private void InitSpline()
        {
            // N is cleared first, so a failed or negative sample count leaves it at 0 and returns
            // before any spline is built; spline or LUT failures are audited as warnings.
            m_NumberOfDataPointsPerSpectrum = 0;
            try
            {
                m_NumberOfDataPointsPerSpectrum = m_SpectrumHeaderData.NumberOfZSamples;
                if (m_NumberOfDataPointsPerSpectrum < 0)
                {
                    throw new Exception(@"Negative value for number of spectra.");
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.
                    WriteLine("Acquity SpectrumWriter log -> Exception in InitSpline: " + ex.Message);
                return;
            }
            try
            {
                m_SmoothingSpline = new SmoothingSpline(m_NumberOfDataPointsPerSpectrum);
                SetLambdaLut();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.
                    WriteLine("Acquity SpectrumWriter log -> Exception in InitSpline: " + ex.Message);
                if (m_Owner != null && m_Owner.CmDevice != null)
                {
                    m_Owner.CmDevice.AuditMessage(AuditLevel.Warning,
                        Resources.ERR_SmoothingSpline + Environment.NewLine + ex.Message);
                }
            }
        }

        private void InitSpectrumWriter()
        {
            if (m_MyDriver != null)
            {
                m_MyDriver.DumpWithTime("dump header for spectrum writer: {0}",
                    @m_SpectrumHeaderData.ToString());
            }

            // Bounds are the header's Z start and end in tenths of a nanometre, rounded.
            m_SpectrumWriter.WavelengthMinimum =
                (int) Math.Round(m_SpectrumHeaderData.ZStart*ConvertNmToOneTenthNm, 0);
            m_SpectrumWriter.WavelengthMaximum =
                (int) Math.Round(m_SpectrumHeaderData.ZEnd*ConvertNmToOneTenthNm, 0);
            m_SpectrumWriter.Unit = m_SpectrumHeaderData.YUnit;
        }

        /// <summary>
        /// Fills lambda values in 0.01 nm units with a weight of 0.1 each; both arrays have N+1
        /// slots, and only the first ZValues.Length slots are written.
        /// </summary>
        private void SetLambdaLut()
        {
            if (m_SpectrumHeaderData == null ||
                !m_SpectrumHeaderData.IsHeaderComplete || m_SpectrumHeaderData.ZValues == null)
            {
                return;
            }

            var l = new uint[m_NumberOfDataPointsPerSpectrum + 1];
            var w = new double[m_NumberOfDataPointsPerSpectrum + 1];

            if (m_MyDriver != null)
            {
                m_MyDriver.DumpWithTime("Dumping spline lambda values:");
            }

            for (Int32 i = 0; i < m_SpectrumHeaderData.ZValues.Length; ++i)
            {
                w[i] = 0.1;
                // Example: a Z value of 350.25 nm becomes 35025.
                l[i] = (UInt32) (m_SpectrumHeaderData.ZValues[i]*100.0f);

                if (m_MyDriver != null)
                {
                    m_MyDriver.DumpWithTime("{0}", l[i]);
                }
            }

            if (m_SmoothingSpline != null)
            {
                m_SmoothingSpline.setLambdaLUT(l);
                m_SmoothingSpline.setWeightsLUT(w);
            }
        }

        #region Data handling

        /// <summary>
        /// Strictly greater than N, so at least N+1 floats: the time stamp plus N intensities.
        /// </summary>
        private bool IsSufficientDataAvailable
        {
            get { return m_RawDataBuffer.FloatsInBuffer > m_NumberOfDataPointsPerSpectrum; }
        }

        /// <summary>
        /// Takes chunks of N+1 floats until the buffer yields null; bytes left over wait for the
        /// next packet.
        /// </summary>
        private void HandleSpectrumData()
        {
            int floatsToRead;
            byte[] spectrumData;

            m_RawDataBuffer.GetBytesInFloatChuncksFromBuffer(
                m_NumberOfDataPointsPerSpectrum + 1, out floatsToRead, out spectrumData);
            while (spectrumData != null)
            {
                WriteSingleSpectrum(spectrumData);
                m_RawDataBuffer.GetBytesInFloatChuncksFromBuffer(
                m_NumberOfDataPointsPerSpectrum + 1, out floatsToRead, out spectrumData);
            }
        }

        /// <summary>
        /// Layout: bytes 0–3 hold the time stamp and each following 4 bytes hold one intensity;
        /// e.g. N = 3 uses 16 bytes.
        /// </summary>
        private void WriteSingleSpectrum(byte[] rawBytes)
        {
            try
            {
                if (rawBytes == null)
                {
                    return;
                }

                var lastTickPlusOverlapRelevantData
                    = new double[m_NumberOfDataPointsPerSpectrum];
                int byteOffset = 0;

                double timeStamp = DataConversion.BytesToFloat32(rawBytes, byteOffset);
                byteOffset += Defines.SNumberOfBytesPerFloat;
                // Each accepted spectrum becomes the reference time stamp. Later ones
                // closer to that reference than the minimum span are dropped.
                if (Double.IsNaN(m_LastTimeStampOfSpectrum))
                {
                    m_LastTimeStampOfSpectrum = timeStamp;
                }
                else if((timeStamp - m_LastTimeStampOfSpectrum) < MinTimeSpanBetweenDataPoints)
                {
                    if (m_MyDriver != null)
                    {
                        m_MyDriver.DumpWithTime("Throw away spectrum with time {0} due to time stamp constraints.", timeStamp);
                    }
                    return;
                }
                // Example: after 1.000000, a stamp of 1.000003 is dropped and 1.000010 is kept; a
                // stamp earlier than the reference is always dropped.
                m_LastTimeStampOfSpectrum = timeStamp;

                // The time stamp is scaled by the factor from DetermineTimeConversionFactor to get
                // minutes.
                var retention = new RetentionTime(timeStamp*m_TimeConversionFactor);
                if (m_MyDriver != null)
                {
                    m_MyDriver.DumpWithTime(
                        "SpectrumWriter: new data package with time: {0}[min]",
                        retention.Minutes);
                }

                for (int j = 0; j < m_NumberOfDataPointsPerSpectrum; ++j)
                {
                    lastTickPlusOverlapRelevantData[j] = DataConversion.BytesToFloat32(rawBytes, byteOffset);
                    byteOffset += Defines.SNumberOfBytesPerFloat;
                }

                // Trims the output count so the resampled range does not pass the last Z value.
                int numDataPts = DetermineNumberOfPointsFromSpline();
                if (m_MyDriver != null)
                {
                    m_MyDriver.DumpWithTime(
                        "SpectrumWriter: requested data points from spline: {0}",
                        numDataPts);
                }

                // Has one slot more than the count; only the first numDataPts values are copied
                // out.
                var yOutData = new double[numDataPts + 1];

                if (m_SmoothingSpline != null && m_SpectrumHeaderData != null)
                {
                    // Start and step are passed in 0.01 nm units. Without a spline or header,
                    // yOutData stays all zeros and is saved as it is.
                    m_SmoothingSpline.cubSplineSmooth(lastTickPlusOverlapRelevantData,
                        (int) (m_SpectrumHeaderData.ZStart*ConvertNmToPointZeroOneNmUnit),
                        (int) (m_SpectrumHeaderData.ZSampling*ConvertNmToPointZeroOneNmUnit),
                        numDataPts, yOutData);
                }

                m_SpectrumWriter.Retention = retention;
                m_SpectrumWriter.DataPoints = new int[numDataPts];

                // A non-positive scaled factor falls back to a writer factor of 1.
                if (m_ChannelConfig.Signal.SignalFactor*CmClientScalingFactor > 0)
                {
                    m_SpectrumWriter.SignalFactor = 1/(m_ChannelConfig.Signal.SignalFactor*CmClientScalingFactor);
                }
                else
                {
                    m_SpectrumWriter.SignalFactor = 1;
                }

                m_SpectrumWriter.IsContinuousAcq = true;
                for (int ii = 0; ii < numDataPts; ii++)
                {
                    // Example: a smoothed 2.5 with SignalFactor 0.002 becomes 5, and the writer
                    // factor is 1/2 = 0.5.
                    m_SpectrumWriter.DataPoints[ii] = DataConversion.
                        ConvertDoubleToInt((yOutData[ii]*m_ChannelConfig.Signal.SignalFactor*CmClientScalingFactor));
                }

                m_SpectrumWriter.Save();
            }
              
            catch (InvalidOperationException)
            {
                // swallow because chromeleon exceptions with this type occur often
            }
            catch (Exception ex)
            {
                // Other failures are audited and this spectrum is lost; HandleSpectrumData goes on
                // with the next chunk.
                m_Owner.CmDevice.AuditMessage(AuditLevel.Exception,
                    ex.Message + Environment.NewLine + ex.StackTrace);
                System.Diagnostics.Trace.
                    WriteLine("Acquity Spectrum log -> Exception in WriteSingleSpectrum. Msg: " + ex.Message);
                m_Owner.CmDevice.AuditMessage(AuditLevel.Warning,
                    Resources.ERR_DataCorrupt);

            }
        }

        /// <summary>
        /// Starts at N and lowers the count while ZValues[0] + ZSampling × count passes the last Z
        /// sample, stopping at 0. Example: Z from 200 to 300 nm in 1 nm steps with N = 101 gives
        /// 301 &gt; 300, so the count becomes 100. The trim is skipped when there are fewer Z
        /// values than NumberOfZSamples.
        /// </summary>
        private int DetermineNumberOfPointsFromSpline()
        {
            int numDataPts = m_NumberOfDataPointsPerSpectrum;

            if (m_SpectrumHeaderData != null)
            {
                double maxVal = m_SpectrumHeaderData.ZValues[0] +
                                (m_SpectrumHeaderData.ZSampling*numDataPts);

                if (m_MyDriver != null)
                {
                    m_MyDriver.DumpWithTime(
                        "DetermineNumberOfPointsFromSpline: start zValue {0}, ZSampling: {1}, number of points: {2}",
                        m_SpectrumHeaderData.ZValues[0], m_SpectrumHeaderData.ZSampling, numDataPts);
                }

                if (m_SpectrumHeaderData.ZValues.Length >= m_SpectrumHeaderData.NumberOfZSamples)
                {
                    while (maxVal > m_SpectrumHeaderData.ZValues[m_SpectrumHeaderData.NumberOfZSamples - 1] &&
                           numDataPts > 0)
                    {
                        --numDataPts;
                        maxVal = m_SpectrumHeaderData.ZValues[0] + m_SpectrumHeaderData.ZSampling*numDataPts;
                    }
                }
            }

            return numDataPts;
        }

        #endregion
    }
}
