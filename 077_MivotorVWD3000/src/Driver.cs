/*
 * Builds a detector's DDK device tree from an XML configuration, manages its instrument
 * connection, and turns incoming instrument responses into channel data points. Init creates the
 * main device, the diagnostics device and whichever UV, reference, measurement, relay, input,
 * temperature and debug objects the configuration enables, plus an optional sensor expansion board
 * object. Connect picks an emulated or real communication object and connects it, the main device,
 * the expansion board object and the channels; Disconnect undoes this in reverse.
 * OnBinaryModeResponse checks 63-byte frames and routes them by frame type to the parsers, which
 * fill channels and main device values. OnTextModeResponse routes text lines to the main device or
 * expansion board and records selected responses into a demo file while a run is active.
 * OnSendReceive answers XML requests for hardware browsing, firmware listing and download, and
 * virtual mode file listing.
 */
namespace Mivotor.VWD3000
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Xml;
    using Mivotor.Chromeleon.DDK;
    using Mivotor.Chromeleon.Symbols;
    using CmHelpers;
    using Mivotor.Chromeleon.DDKWrapper;

    /// <summary>
    /// Implements three DDK interfaces: IDriver for the lifecycle and configuration members,
    /// IDriverSendReceive for the XML request handler, and IPortProvidingDriver for InitPorts.
    /// </summary>
    [DriverID("Mivotor.VWD3000")]
    public sealed class Driver : IDriver, IDriverSendReceive, IPortProvidingDriver
    {
        // ======================================
        // Initialization
        // ======================================
        #region Initialization

        private IDDK m_ddk;

        /// <summary>
        /// Main device object, created in Init and returned by Main; ParseFVWD4 reads its
        /// CurrentScan and baseline behaviour property to decide how each frame is stored.
        /// </summary>
        private VWD3000_Main                 m_dev;

        /// <summary>
        /// Stays null unless the configuration has a sensor expansion board; every use below checks
        /// for null first.
        /// </summary>
        private SEBDevice                    m_seb;

        /// <summary>
        /// One slot per wavelength, index 0 to 3; a slot stays null when its uv_vis_N key is
        /// disabled, or for index 1 and up when Cfg.IsVWD3100() is true.
        /// </summary>
        private VWD3000_UvChannel[]          m_uvChl;
        /// <summary>
        /// Reference channels per wavelength; ParseFVWD4 feeds them the drift sum divided by the
        /// sample count.
        /// </summary>
        private VWD3000_DebugChannel[]       m_refChl;
        /// <summary>
        /// Measurement channels per wavelength; ParseFVWD4 feeds them the intensity sum divided by
        /// the sample count.
        /// </summary>
        private VWD3000_DebugChannel[]       m_measmChl;
        /// <summary>
        /// Sixteen slots: 0 lamphouse, 1 electronics, 2 optics and 3 ambient temperature, then 4 to
        /// 15 for debug_5 to debug_16; slot j gets value j of each FVWD255 frame.
        /// </summary>
        private VWD3000_DebugChannel[]       m_debugChl;
        private VWD3000_Relay[]              m_rel;
        private VWD3000_Input[]              m_inp;
        private VWD3000_Diagnostics          m_diag;

        /// <summary>
        /// Created anew on every Connect, so it is null until the first Connect.
        /// </summary>
        private IVWD3000_Comm                m_comm;
        /// <summary>
        /// Timestamp of the last FVWD4 frame with its offset added; ParseFVWD255 stamps its debug
        /// points with it, since it reads no timestamp of its own.
        /// </summary>
        private int                          m_lastTimeStampMs;
        /// <summary>
        /// Begin-of-scan flag of the previous FVWD4 frame, used to spot the first non-scan frame
        /// after a scan.
        /// </summary>
        private bool                         m_previousScanFlag;
        private VWD3000_Configuration        m_configuration;
        /// <summary>
        /// Hardware search that persists across the begin, poll and end browse requests of
        /// OnSendReceive; null when no search is open.
        /// </summary>
        private MEnumUsbUdpDevices           m_enumerator;
        /// <summary>
        /// Demo recording stream, open from a "&gt;Run=OK" response until a stop response; null
        /// otherwise.
        /// </summary>
        private System.IO.FileStream         m_demoFile;
        private System.IO.BinaryWriter       m_demoWriter;

        /// <summary>
        /// Filled by InitPorts; InputPort fails on a null array if called before it.
        /// </summary>
        IInputPort_Provider[] m_inputPorts;

        public
        Driver()
        {
            // The default configuration is read from the directory holding the driver assembly,
            // not from the working directory.
            XmlDocument docI=new XmlDocument();
            string uri=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            uri=Path.Combine(uri, "VWD3000DefaultConfig.xml");
            try
            {
                // read the default configuration xml file from the driver directory
                docI.Load(uri);
                // OuterXml turns the whole loaded document back into one string, which is the form
                // the configuration object takes.
                m_configuration=new VWD3000_Configuration(docI.OuterXml);
            }
            catch (Exception e)
            {
                // the default configuration xml file doesn't exist or has a problem;
                // XML remains null and no other channels are created
                Trace.WriteLine(e.Message);
            }
        }

        public void
        Init(IDDK ddk)
        {
            // Used only to get the Celsius unit name for the four temperature channels.
            UnitConversion conv=new UnitConversion();
            Trace.WriteLine("VWD3000_Driver::Init()");
            m_ddk=ddk;
            // Array sizes fix the index ranges that all accessors, loops and frame parsers below
            // rely on.
            m_debugChl=new VWD3000_DebugChannel[16];
            m_uvChl=new VWD3000_UvChannel[4];
            m_refChl=new VWD3000_DebugChannel[4];
            m_measmChl=new VWD3000_DebugChannel[4];
            m_rel=new VWD3000_Relay[4];
            m_inp=new VWD3000_Input[4];

            //
            // create main device
            //
            m_dev=new VWD3000_Main(this);
            // The main device name comes from the "main" configuration key; the diagnostics device
            // reuses it with a "_Diagnostics" suffix.
            Main.Create(ddk, Cfg.DeviceName("main"));
            m_diag=new VWD3000_Diagnostics(this);
            m_diag.Create(ddk, Cfg.DeviceName("main")+"_Diagnostics");
            // Hidden from the symbol table when the server is older than 6.80, as computed by
            // Is670OrLess.
            m_diag.Device.ExcludeFromSymbolTable=Is670OrLess;

            // Creates the uv_vis_1 to uv_vis_4 channels; each one gets channel number idx+1, so
            // array index 0 is channel 1.
            for (uint idx=0; idx!=m_uvChl.Length; ++idx)
            {
                // SRS VWD-3100 supports only one wavelength
                if (idx > 0 && Cfg.IsVWD3100()) continue;
                
                string bn="uv_vis_"+(idx+1);
                if (Cfg.IsDeviceEnabled(bn))
                {
                    m_uvChl[idx]=new VWD3000_UvChannel(this);
                    // Do not use Globalized resources in channel creation:
                    // The channel could be created while the audit is in the wrong language
                    m_uvChl[idx].Create(ddk,
                                         Cfg.DeviceName(bn),
                                         Cfg.SignalUnit(bn, "mAU"),
                                         Cfg.SignalFactor(bn),
                                         idx+1
                                        );
                }
            }

            // Same pattern for ref_1 to ref_4; these are intensity channels audited at the
            // Otherwise level.
            for (uint idx=0; idx!=m_refChl.Length; ++idx)
            {
                // SRS VWD-3100 supports only one wavelength
                if (idx > 0 && Cfg.IsVWD3100()) continue;
                string bn="ref_"+(idx+1);
                if (Cfg.IsDeviceEnabled(bn))
                {
                    m_refChl[idx]=new VWD3000_DebugChannel(this);
                    m_refChl[idx].Create(ddk,
                                        Cfg.DeviceName(bn),
                                        Cfg.SignalUnit(bn, "Counts"),
                                        Properties.Resources.hidReference,
                                        Cfg.SignalFactor(bn),
                                        idx+1,
                                        "Intensity",
                                        AuditLevel.Otherwise
                                        );
                }
            }

            // Same pattern for measm_1 to measm_4, with the measurement help text.
            for (uint idx=0; idx!=m_measmChl.Length; ++idx)
            {
                // SRS VWD-3100 supports only one wavelength
                if (idx > 0 && Cfg.IsVWD3100()) continue;
                string bn="measm_"+(idx+1);
                if (Cfg.IsDeviceEnabled(bn))
                {
                    m_measmChl[idx]=new VWD3000_DebugChannel(this);
                    m_measmChl[idx].Create(ddk,
                                        Cfg.DeviceName(bn),
                                        Cfg.SignalUnit(bn, "Counts"),
                                        Properties.Resources.hidMeasurement,
                                        Cfg.SignalFactor(bn),
                                        idx+1,
                                        "Intensity",
                                        AuditLevel.Otherwise
                                        );
                }
            }

            // Relays and inputs ignore the single-wavelength check, so all four can exist on any
            // model.
            for (uint idx=0; idx!=m_rel.Length; ++idx)
            {
                string bn="vwd_relay_"+(idx+1);
                if (Cfg.IsDeviceEnabled(bn))
                {
                    m_rel[idx]=new VWD3000_Relay(this);
                    m_rel[idx].Create(ddk, Cfg.DeviceName(bn), idx+1);
                }
            }

            for (uint idx=0; idx!=m_inp.Length; ++idx)
            {
                string bn="vwd_input_"+(idx+1);
                if (Cfg.IsDeviceEnabled(bn))
                {
                    m_inp[idx]=new VWD3000_Input(this);
                    m_inp[idx].Create(ddk, Cfg.DeviceName(bn));
                }
            }

            // The four temperature channels sit in fixed slots 0 to 3 with channel numbers slot+1;
            // their signal factor is divided by ten to match the tenth-degree values that
            // ParseFVWD255 stores.
            if (Cfg.IsDeviceEnabled("ambient_temp"))
            {
                m_debugChl[3]=new VWD3000_DebugChannel(this);
                m_debugChl[3].Create(ddk,
                                    Cfg.DeviceName("ambient_temp"),
                                    Cfg.SignalUnit("ambient_temp", conv.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius)),
                                    Properties.Resources.hidTemperature,
                                    Cfg.SignalFactor("ambient_temp")/10,
                                    4,
                                    "Temperature",
                                    AuditLevel.Silent
                                    );
            }
            if (Cfg.IsDeviceEnabled("electronics_temp"))
            {
                m_debugChl[1]=new VWD3000_DebugChannel(this);
                m_debugChl[1].Create(ddk,
                                    Cfg.DeviceName("electronics_temp"),
                                    Cfg.SignalUnit("electronics_temp", conv.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius)),
                                    Properties.Resources.hidTemperature,
                                    Cfg.SignalFactor("electronics_temp")/10,
                                    2,
                                    "Temperature",
                                    AuditLevel.Otherwise
                                    );
            }
            if (Cfg.IsDeviceEnabled("lamphouse_temp"))
            {
                m_debugChl[0]=new VWD3000_DebugChannel(this);
                m_debugChl[0].Create(ddk,
                                    Cfg.DeviceName("lamphouse_temp"),
                                    Cfg.SignalUnit("lamphouse_temp", conv.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius)),
                                    Properties.Resources.hidTemperature,
                                    Cfg.SignalFactor("lamphouse_temp")/10,
                                    1,
                                    "Temperature",
                                    AuditLevel.Silent
                                    );
            }
            if (Cfg.IsDeviceEnabled("optics_temp"))
            {
                m_debugChl[2]=new VWD3000_DebugChannel(this);
                m_debugChl[2].Create(ddk,
                                    Cfg.DeviceName("optics_temp"),
                                    Cfg.SignalUnit("optics_temp", conv.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius)),
                                    Properties.Resources.hidTemperature,
                                    Cfg.SignalFactor("optics_temp")/10,
                                    3,
                                    "Temperature",
                                    AuditLevel.Otherwise
                                    );
            }
            // Starts at 4 so the temperature slots above are not overwritten; slot idx maps to key
            // debug_(idx+1), so debug_5 is the first one.
            for (uint idx=4; idx!=m_debugChl.Length; ++idx)
            {
                string bn="debug_"+(idx+1);
                if (Cfg.IsDeviceEnabled(bn))
                {
                    m_debugChl[idx]=new VWD3000_DebugChannel(this);
                    m_debugChl[idx].Create(ddk,
                                        Cfg.DeviceName(bn),
                                        Cfg.SignalUnit(bn, "?"),
                                        Properties.Resources.hidDebug,
                                        Cfg.SignalFactor(bn),
                                        idx+1,
                                        "?",
                                        AuditLevel.Otherwise
                                        );
                }
            }

            if (Cfg.IsSensorExpansionBoardConfigured())
            {
                // sensor expansion board (ADCU) is configured -> create its driver object and channels
                m_seb=new SEBDevice(this, ddk);
            }
        }

        /// <summary>
        /// Only traces; nothing created in Init is released here.
        /// </summary>
        public void
        Exit()
        {
            Trace.WriteLine("VWD3000_Driver::Exit()");
        }
        #endregion

        // ======================================
        // Connect & Disconnect
        // ======================================

        #region Connection

        public void
        Connect()
        {
            Trace.WriteLine("VWD3000_Driver::Connect()");
            // Cfg.NeedsEmulator chooses between the emulated and the real communication object.
            if (Cfg.NeedsEmulator)
            {
                m_comm=new VWD3000_Comm_Emul();
            }
            else
            {
                m_comm=new VWD3000_Comm_Real();
            }
            if (m_seb != null)
            {
                // SEB driver must have a valid connection to the SEB instrument in order to automatically
                // recognize if it should perform signal correction
                m_seb.Connect();
            }
            // Attach hands this driver to the communication object before Connect opens the link;
            // Main.Connect then runs once the link exists.
            m_comm.Attach(this);
            m_comm.Connect();
            Main.Connect();

            // The injected strings run through OnTextModeResponse exactly like instrument replies,
            // so they reach the SEB object and the main device.
            if (Cfg.NeedsEmulator)
            {
                // This has to be done after SEB driver connect because we depend on the enable_Input_Output_Functions
                // property to be updated!
                if (Cfg.IsSensorExpansionBoardConfigured())
                {
                    // emulator SEB support: variables 55 1 2 3
                    OnTextModeResponse("<#239=55");
                }
                else
                {
                    // emulator SEB support: instrument without support for SEB
                    OnTextModeResponse("<#239=0");
                }
                // emulator SEB support: only VWD3400
                OnTextModeResponse("<SDP=256730,4981130,435828,4974810,1");
            }

            // Channels are connected last, after the main device and any injected emulator
            // responses.
            foreach (VWD3000_UvChannel channel in m_uvChl)
            {
                if (channel != null)
                    channel.Connect();
            }
            foreach (VWD3000_DebugChannel channel in m_refChl)
            {
                if (channel != null)
                    channel.Connect();
            }
            foreach (VWD3000_DebugChannel channel in m_measmChl)
            {
                if (channel != null)
                    channel.Connect();
            }
            foreach (VWD3000_DebugChannel channel in m_debugChl)
            {
                if (channel != null)
                    channel.Connect();
            }
        }

        public void
        Disconnect()
        {
            Trace.WriteLine("VWD3000_Driver::Disconnect()");
            // Runs Connect's steps in reverse: channels, then SEB, main device and finally the
            // link; it relies on Connect having set m_comm.
            foreach (VWD3000_DebugChannel channel in m_debugChl)
            {
                if (channel != null)
                    channel.Disconnect();
            }
            foreach (VWD3000_DebugChannel channel in m_measmChl)
            {
                if (channel != null)
                    channel.Disconnect();
            }
            foreach (VWD3000_DebugChannel channel in m_refChl)
            {
                if (channel != null)
                    channel.Disconnect();
            }
            foreach (VWD3000_UvChannel channel in m_uvChl)
            {
                if (channel != null)
                    channel.Disconnect();
            }
            if (m_seb != null)
            {
                m_seb.Disconnect();
            }
            Main.Disconnect();
            m_comm.Disconnect();
            m_comm.Detach();
        }
        #endregion

        // ======================================
        // Configuration
        // ======================================
        #region Configuration

        public string
        Configuration
        {
            // Both directions pass straight through to the configuration object, so they need the
            // default configuration to have loaded.
            get { return Cfg.XML; }
            set { Cfg.XML=value; }
        }

        internal VWD3000_Configuration
        Cfg
        {
            get { return m_configuration; }
        }
        #endregion

        // ======================================
        // Comm
        // ======================================
        #region Comm

        internal void
        OnBinaryModeResponse(byte[] response, int timestampOffsetMs)
        {
            // Every frame is first recorded to the demo file if one is open, then checked: length
            // 63, byte 0 'R', byte 2 zero, and a known frame type in byte 3.
            int len;

            // A binary demo record is an Int64 DateTime.ToBinary timestamp, an Int32 byte count
            // (63 for a valid frame) and the raw bytes.
            if (m_demoWriter != null)
            {
                m_demoWriter.Write(DateTime.Now.ToBinary());
                m_demoWriter.Write(response.GetLength(0));
                m_demoWriter.Write(response);
            }
            if (response == null)
            {
                throw new FormatException(Properties.Resources.fe_newValue_null);
            }
            len=response.GetLength(0);
            if (len != 63)
            {
                throw new FormatException(Properties.Resources.fe_binaryData_wrongLength);
            }
            if (response[0] != 'R')
            {
                throw new FormatException(Properties.Resources.fe_binaryData_noR);
            }
            if (response[2] != 0x00)
            {
                throw new FormatException(Properties.Resources.fe_binaryData_undefined_device_status);
            }
            // Types 0x04 and 0x84 share one parser, which reads the 0x80 bit as its begin-of-scan
            // flag; type 0x80 goes to the autozero parser, 0x05 frames are dropped when no SEB
            // object exists, and unknown types throw with the type number appended.
            switch (response[3])
            {
            case 0x04:// IDX_FRAMETYPE in asynchron.h
                ParseFVWD4(response, timestampOffsetMs);
                break;

            case 0x05:// IDX_FRAMETYPE in asynchron.h
                if (m_seb != null)
                {
                    m_seb.HandleBinaryResponse(response, timestampOffsetMs);
                }
                break;

            case 0x80:// IDX_FRAMETYPE in asynchron.h
                ParseAutoZeroFrame(response);
                break;

            case 0x84:// IDX_FRAMETYPE in asynchron.h
                ParseFVWD4(response, timestampOffsetMs);
                break;

            case 0xFF:// IDX_FRAMETYPE in asynchron.h
                ParseFVWD255(response);
                break;

            default:
                throw new FormatException(Properties.Resources.fe_binaryData_unknown_frame_type+response[3]);
            }
        }

        /// <summary>
        /// Decodes one FVWD4 frame: an 11-byte header, then four 12-byte points, one per
        /// wavelength, and stores them according to the scan state.
        /// </summary>
        internal void
        ParseFVWD4(byte[] response, int timestampOffsetMs)
        {
            byte PacketNumber;
            bool beginOfScan;
            byte status;
            int timestampMs;
            UInt32 pointOffset;

            // parse response: see "A100236020 - VWD-3400 and VWD-3100 SENSOR EXPANSION BOARD: Communication Protocols", chapter 3.2.6

            const int WAVELENGTHS=4;
            const int POINT_LENGTH=12;  // for FVWD4

            byte[] numberOfSamples=new byte[WAVELENGTHS];
            byte[] stage=new byte[WAVELENGTHS];
            UInt32[] intensity=new UInt32[WAVELENGTHS];
            UInt32[] drift=new UInt32[WAVELENGTHS];
            double[] signal=new double[WAVELENGTHS];

            // Header layout: byte 1 packet number, bit 0x80 of byte 3 begin-of-scan, byte 6
            // status, bytes 7 to 10 a big-endian timestamp in milliseconds.
            PacketNumber=response[1];
            beginOfScan=((response[3] & 0x80)!=0);
            status=response[6];
            // Example: bytes 00 01 86 A0 give 100000 ms; with an offset of 500 the stored
            // timestamp is 100500.
            timestampMs=response[7]*256*256*256+response[8]*256*256+response[9]*256+response[10];
            timestampMs+=timestampOffsetMs;
            m_lastTimeStampMs=timestampMs;
            // Points occupy bytes 11 to 58; the last four bytes of the 63-byte frame are not read
            // here.
            pointOffset=11;

            UInt32 i;
            UInt32 signalDeciMinusOne;

            for (i=0; i<WAVELENGTHS; ++i)
            {
                // Point layout: [0] sample count, [1] stage, [2..5] intensity sum and [6..9] drift
                // sum as big-endian 32-bit values, [10..11] signal in tenths; for example 0x04D2 =
                // 1234 gives 123.4.
                numberOfSamples[i]=response[pointOffset+0];
                stage[i]=response[pointOffset+1];
                intensity[i]=(UInt32)(response[pointOffset+2]*256*256*256+response[pointOffset+3]*256*256+response[pointOffset+4]*256+response[pointOffset+5]);
                drift[i]=(UInt32)(response[pointOffset+6]*256*256*256+response[pointOffset+7]*256*256+response[pointOffset+8]*256+response[pointOffset+9]);
                signalDeciMinusOne=(UInt32)(response[pointOffset+10]*256+response[pointOffset+11]);
                signal[i]=signalDeciMinusOne/10.0;
                pointOffset+=POINT_LENGTH;
            }

            //
            // parse also device status here:
            //
            bool internalFifoOverflow=((status & 0x02)==0x02);
            // Status bits 0x02 and 0x01 only produce audit messages; the frame is still processed.
            if (internalFifoOverflow)
            {
                string statusMessage=String.Format("internalFifoOverflow detected in frame {0} at time {1}", PacketNumber, timestampMs);
                Main.Device.AuditMessage(AuditLevel.Otherwise, statusMessage);
            }
            bool indexingError=((status & 0x01)==0x01);
            if (indexingError)
            {
                string statusMessage=String.Format("indexingError detected in frame {0} at time {1}", PacketNumber, timestampMs);
                Main.Device.AuditMessage(AuditLevel.Otherwise, statusMessage);
            }

            // Bit 0x10 marks a frame carrying a calibration point, which changes the storage path
            // below.
            bool hasCalibPoint=((status & 0x10)==0x10);

            // handle data: depending on begin_of_scan
            if (beginOfScan)
            {
                // begin_of_scan == true:
                if (m_dev.CurrentScan == null)
                {
                    // m_dev.CurrentScan is null:
                    // the instrument is not in scan mode or we are currently waiting for a new
                    // scan to be started: skip these points
                    return;
                }
                if (numberOfSamples[0] == 0)
                {
                    // number_of_samples per scan !=0 means for the higher wavelengths, the datapoint doesn't contain signals.
                    // We need to skip these points.
                    return;
                }

                // The first point's signal field holds the scan time, and its other fields go to
                // the main device's scan storage.
                double scanTime=signal[0];
                m_dev.StoreScanPoint(scanTime, stage[0], intensity[0], drift[0], numberOfSamples[0]);

                // In a begin-of-scan frame every wavelength uses point 0: UV channels get only a
                // fake point at this timestamp, and reference and measurement channels get point
                // 0's averages.
                for (uint idx=0; idx<WAVELENGTHS; ++idx)
                {
                    // no signals from begin-of-scan datapoints:
                    if (m_uvChl[idx] != null && numberOfSamples[0] > 0) m_uvChl[idx].StoreFakePoint(timestampMs);
                    if (m_refChl[idx]!=null && numberOfSamples[0]>0 && stage[0]>0)
                    {
                        // calc average:
                        double value=drift[0];
                        // The average is truncated toward zero: a drift sum of 1003 over 4 samples
                        // stores 250.
                        value/=numberOfSamples[0];
                        int intValue=(int)value;
                        m_refChl[idx].StorePoint(timestampMs, intValue);
                    }
                    if (m_measmChl[idx]!=null && numberOfSamples[0]>0 && stage[0]>0)
                    {
                        // calc average:
                        double value=intensity[0];
                        value/=numberOfSamples[0];
                        int intValue=(int)value;
                        m_measmChl[idx].StorePoint(timestampMs, intValue);
                    }
                }
            }
            else
            {
                // Runs end-of-scan handling once, on the first non-scan frame after a scan frame,
                // and only while a scan is still open.
                if (m_previousScanFlag && m_dev.CurrentScan != null)
                {
                    // do "end of scan" processing
                    m_dev.OnScanEnd();
                }
                if (hasCalibPoint)
                {
                    // With a baseline behaviour above zero, a calibration frame is handled like a
                    // begin-of-scan frame: fake UV points and point-0 averages, with no real
                    // signal stored.
                    if (m_dev.m_prop_BaselineBehavior.Value > 0)
                    {
                        // if LAST BASELINE is selected: ignore the frame containing the last calib point:
                        for (uint idx=0; idx<WAVELENGTHS; ++idx)
                        {
                            // no signals from begin-of-scan datapoints:
                            if (m_uvChl[idx] != null && numberOfSamples[0] > 0) m_uvChl[idx].StoreFakePoint(timestampMs);
                            if (m_refChl[idx]!=null && numberOfSamples[0]>0 && stage[0]>0)
                            {
                                // calc average:
                                double value=drift[0];
                                value/=numberOfSamples[0];
                                int intValue=(int)value;
                                m_refChl[idx].StorePoint(timestampMs, intValue);
                            }
                            if (m_measmChl[idx]!=null && numberOfSamples[0]>0 && stage[0]>0)
                            {
                                // calc average:
                                double value=intensity[0];
                                value/=numberOfSamples[0];
                                int intValue=(int)value;
                                m_measmChl[idx].StorePoint(timestampMs, intValue);
                            }
                        }
                    }
                    else
                    {
                        // Here each wavelength uses its own point; a channel gets nothing when its
                        // point has zero samples, and reference and measurement channels also need
                        // a non-zero stage.
                        for (uint idx=0; idx<WAVELENGTHS; ++idx)
                        {
                            if (m_uvChl[idx] != null && numberOfSamples[idx] > 0) m_uvChl[idx].StorePoint(timestampMs, stage[idx], intensity[idx], drift[idx], numberOfSamples[idx], signal[idx]);
                            if (m_refChl[idx]!=null && numberOfSamples[idx]>0 && stage[idx]>0)
                            {
                                // calc average:
                                double value=drift[idx];
                                value/=numberOfSamples[idx];
                                int intValue=(int)value;
                                m_refChl[idx].StorePoint(timestampMs, intValue);
                            }
                            if (m_measmChl[idx]!=null && numberOfSamples[idx]>0 && stage[idx]>0)
                            {
                                // calc average:
                                double value=intensity[idx];
                                value/=numberOfSamples[idx];
                                int intValue=(int)value;
                                m_measmChl[idx].StorePoint(timestampMs, intValue);
                            }
                        }
                    }
                }
                else
                {
                    // Frames without a calibration point use the same per-wavelength storage as
                    // the branch above.
                    for (uint idx=0; idx<WAVELENGTHS; ++idx)
                    {
                        if (m_uvChl[idx] != null && numberOfSamples[idx] > 0) m_uvChl[idx].StorePoint(timestampMs, stage[idx], intensity[idx], drift[idx], numberOfSamples[idx], signal[idx]);
                        if (m_refChl[idx]!=null && numberOfSamples[idx]>0 && stage[idx]>0)
                        {
                            // calc average:
                            double value=drift[idx];
                            value/=numberOfSamples[idx];
                            int intValue=(int)value;
                            m_refChl[idx].StorePoint(timestampMs, intValue);
                        }
                        if (m_measmChl[idx]!=null && numberOfSamples[idx]>0 && stage[idx]>0)
                        {
                            // calc average:
                            double value=intensity[idx];
                            value/=numberOfSamples[idx];
                            int intValue=(int)value;
                            m_measmChl[idx].StorePoint(timestampMs, intValue);
                        }
                    }
                }
            }
            // Updated only on paths that reach the end; a begin-of-scan frame that returns early
            // leaves the previous flag unchanged.
            m_previousScanFlag=beginOfScan;
        }

        internal void
        ParseAutoZeroFrame(byte[] response)
        {
            int i, decOffset, hexOffset, autozeroValue, offsetValue;

            // parse response: see "A100236020 - VWD-3400 and VWD-3100 SENSOR EXPANSION BOARD: Communication Protocols", chapter 3.2.6

            // NOTE:
            // This function doesn't call Autozero_CH*.set_value() because Autozero_CH* are Device variables and will re-calculate
            // and store the value they hold in chromeleon.xml whenever a Main device variable value changes.
            // Furthermore, the change could happen before asynchronous mode is enabled and lead to that old value to end up in
            // chromeleon.xml!!!
            // Instead, Update_160..Update_167 recalculate the Autozero_CH* values without doing the conversion beforehand!

            byte frame_type=response[5];
            byte dec_wl_settings=response[6];

            // Wavelength blocks start at byte 7 and are 10 bytes each (autozero, offset, 16-bit
            // field). A missing block still advances the offset, so wavelength i always sits at
            // 7+10*i: with byte 5 = 0x05, wavelengths 0 and 2 are read, the latter at byte 27.
            decOffset=7;
            for (i=0; i<4; ++i)
            {
                if ((frame_type & (1<<i))==0)
                {
                    // no data for wavelength i here
                    decOffset+=2*sizeof(int)+sizeof(Int16);
                    continue;
                }
                // Both 32-bit values are built big-endian in int arithmetic, so a top byte of 0x80
                // or more gives a negative value.
                autozeroValue=response[decOffset+0]*256*256*256+response[decOffset+1]*256*256+response[decOffset+2]*256+response[decOffset+3];
                decOffset+=sizeof(int);
                offsetValue=response[decOffset+0]*256*256*256+response[decOffset+1]*256*256+response[decOffset+2]*256+response[decOffset+3];
                decOffset+=sizeof(int);
                hexOffset=response[decOffset+0]*256+response[decOffset+1];
                decOffset+=sizeof(Int16);
                // Autozero values go to Update_160..163 and offsets to Update_164..167, by
                // wavelength index.
                switch (i)
                {
                    case 0:
                        m_dev.Update_160(autozeroValue);
                        m_dev.Update_164(offsetValue);
                        break;
                    case 1:
                        m_dev.Update_161(autozeroValue);
                        m_dev.Update_165(offsetValue);
                        break;
                    case 2:
                        m_dev.Update_162(autozeroValue);
                        m_dev.Update_166(offsetValue);
                        break;
                    case 3:
                        m_dev.Update_163(autozeroValue);
                        m_dev.Update_167(offsetValue);
                        break;
                }
            }
        }

        internal void
        ParseFVWD255(byte[] response)
        {
            // The code below has been copied and adapted for C# from the AWR_MakroGet2 function of the VWD-3200 driver

            const Int32 INVALID_DEBUG_VALUE=-2147483648;

            UInt32 i;
            Int32 status_flags1;
            Int32 status_flags2;
            UInt32 values_index;
            Int64[] temp=new Int64[16];
            Int32 j;
            Int32 buffer;

            // Each status word carries a two-bit code per value, read from the lowest bits upward:
            // value 0 uses bits 0-1, value 1 bits 2-3, and so on.
            status_flags1=response[5] * 256 + response[6];
            status_flags2=response[7] * 256 + response[8];

            values_index=9;
            // Eight 16-bit values from byte 9 to 24. Codes 1 and 3 read the value, and codes 0 and
            // 2 store the invalid marker; for example status_flags1 = 0x0001 keeps value 0 and
            // marks values 1 to 7 invalid.
            for (i=0; i<8; values_index+=2, ++i)
            {
                buffer=status_flags1 & 0x3;
                status_flags1>>=2;
                switch (buffer)
                {
                    case 0: temp[i]=INVALID_DEBUG_VALUE; break;
                    case 1: temp[i]=(UInt32)(response[values_index] * 256 + response[values_index + 1]); break;
                    case 2: temp[i]=INVALID_DEBUG_VALUE; break;
                    case 3: temp[i]=response[values_index] * 256 + response[values_index + 1]; break; // last read value is taken as valid but is not RE-read in this case!!! (carry-over!!!)
                    default: break;
                }
            }

            // Eight 32-bit values follow from byte 25 to 56. Code 1 casts through UInt32, so it
            // stays non-negative, while code 3 uses int arithmetic and can come out negative.
            for (i=8; i<16; values_index+=4, ++i)
            {
                buffer=status_flags2 & 0x3;
                status_flags2>>=2;
                switch (buffer)
                {
                    case 0: temp[i]=RetentionTime.InvalidValue; break;
                    case 1: temp[i]=(UInt32)(response[values_index] * 256 * 256 * 256 + response[values_index + 1] * 256 * 256 + response[values_index + 2] * 256 + response[values_index + 3]); break;
                    case 2: temp[i]=RetentionTime.InvalidValue; break;
                    case 3: temp[i]=response[values_index] * 256 * 256 * 256 + response[values_index + 1] * 256 * 256 + response[values_index + 2] * 256 + response[values_index + 3]; break; // last read value is taken as valid but is not RE-read in this case!!! (carry-over!!!)
                    default: break;
                }
            }

            // Every created debug channel receives its slot's value, invalid markers included, at
            // the last FVWD4 timestamp.
            for (j=0; j<16; ++j)
            {
                if (m_debugChl[j] != null)
                    m_debugChl[j].StorePoint(m_lastTimeStampMs, temp[j]);
            }

            // Values 0 to 3 are temperatures in tenths of a degree: 253 becomes 25.3 on the main
            // device.
            if (temp[0] != RetentionTime.InvalidValue)
                Main.LamphouseTemp=temp[0] / 10.0;
            if (temp[1] != RetentionTime.InvalidValue)
                Main.ElectronicsTemp=temp[1] / 10.0;
            if (temp[2] != RetentionTime.InvalidValue)
                Main.OpticsTemp=temp[2] / 10.0;
            if (temp[3] != RetentionTime.InvalidValue)
                Main.AmbientTemp=temp[3] / 10.0;
        }

        public void
        OnTextModeResponse(string response)
        {
            string directoryPath, strMsg;
            bool Valid, SEBRecognized, ForwardToMain;
            string cutResponse;
            
            // Compared exactly, trailing newline included; a new run closes any open recording
            // before starting another.
            if (response == ">Run=OK\n")
            {
                // demo file handling
                if (m_demoWriter != null)
                {
                    m_demoWriter.Close();
                    m_demoWriter=null;
                }
                if (m_demoFile != null)
                {
                    m_demoFile.Close();
                    m_demoFile=null;
                }
                // An empty path from the configuration means no demo file is written for this run.
                directoryPath=Cfg.DemoFilePath(Main.DemoFileName);
                if (!String.IsNullOrEmpty(directoryPath))
                {
                    if (File.Exists(directoryPath))
                    {
                        strMsg=String.Format(CultureInfo.CurrentCulture, Properties.Resources.overwriting_demo_file, directoryPath);
                        Main.Device.AuditMessage(AuditLevel.Normal, strMsg);
                    }
                    // FileMode.Create truncates an existing file, which is why the audit message
                    // above is written first.
                    m_demoFile=new System.IO.FileStream(directoryPath, System.IO.FileMode.Create);
                    m_demoWriter=new System.IO.BinaryWriter(m_demoFile);
                    strMsg=String.Format(CultureInfo.CurrentCulture, Properties.Resources.writing_demo_file, directoryPath);
                    Main.Device.AuditMessage(AuditLevel.Normal, strMsg);
                    // send essential autozero and other config data for the demo:
                    if (Channel(0) != null) WriteResponseToDemoFile("<#164="+Channel(0).AutozeroAU);
                    if (Channel(1) != null) WriteResponseToDemoFile("<#165="+Channel(1).AutozeroAU);
                    if (Channel(2) != null) WriteResponseToDemoFile("<#166="+Channel(2).AutozeroAU);
                    if (Channel(3) != null) WriteResponseToDemoFile("<#167="+Channel(3).AutozeroAU);
                    WriteResponseToDemoFile("<#169="+Main.DCMeasm);
                    WriteResponseToDemoFile("<#170="+Main.DCRef);
                    WriteResponseToDemoFile("<#176="+Main.DCCorrVIS);
                    WriteResponseToDemoFile("<#177="+Main.DCCorrUV);
                    WriteResponseToDemoFile("<#218="+Main.DCCorrBoth);
                    WriteResponseToDemoFile("<#223="+Main.DCSlopeMeasm);
                    WriteResponseToDemoFile("<#224="+Main.DCSlopeRef);
                }
            }
            // Either stop response closes the recording; the closing audit message is written only
            // if a file was actually open.
            if (response==">Stop=.\n" || response==">Stop=OK\n")
            {
                if (m_demoWriter != null)
                {
                    m_demoWriter.Close();
                    m_demoWriter=null;
                }
                if (m_demoFile != null)
                {
                    Main.Device.AuditMessage(AuditLevel.Normal, Properties.Resources.Closing_demo_file);
                    m_demoFile.Close();
                    m_demoFile=null;
                }
            }

            // Text responses with these prefixes are recorded, but only while a recording is open,
            // since WriteResponseToDemoFile checks the writer.
            if (response.StartsWith("<#164") ||
                response.StartsWith("<#165") ||
                response.StartsWith("<#166") ||
                response.StartsWith("<#167") ||
                response.StartsWith("<#169") ||
                response.StartsWith("<#170") ||
                response.StartsWith("<#176") ||
                response.StartsWith("<#177") ||
                response.StartsWith("<#218") ||
                response.StartsWith("<#223") ||
                response.StartsWith("<#224") ||
                response.StartsWith("<RDDC"))
            {
                WriteResponseToDemoFile(response);
            }

            cutResponse=string.Empty;
            // The first character must be '>' or '<'; anything else throws FormatException, and an
            // empty string throws when its first character is indexed.
            if (response[0]=='>')
                cutResponse=response.Remove(0, 1).TrimEnd('\n');// remove leading '>' from response string and cut off trailing newline
            else if (response[0]=='<')
                cutResponse=response.Remove(0, 1).TrimEnd('\n');// remove leading '<' from response string and cut off trailing newline
            else
                throw new FormatException(); // response string has unknown format
            Valid=false;
            // CheckSEBProperty decides three things from the stripped text: whether it belongs to
            // the expansion board, whether the main device must also see it, and whether it
            // reports a valid value.
            SEBDevice.CheckSEBProperty(cutResponse, out SEBRecognized, out ForwardToMain, out Valid);
            // In the case of SEB devices, the variable/property already has to exist even before it is decided
            // that the instrument does not have the corresponding SEB device installed from the value returned.
            if (SEBRecognized)
            {
                // When the SEB is not configured (and thus no m_seb object exists), we do not call Main.OnTextModeResponse()
                // because it could cause exceptions when Main doesn't implement the SEB channels!
                // Exception applies for sysval 239 which has to be passed on to Main.OnTextModeResponse() even for
                // instruments without SEB support to switch soft controls (Main.m_enable_Input_Output_Functions).
                if (m_seb != null)
                {
                    m_seb.HandleTextModeResponse(cutResponse);
                }
                else
                {
                    // If we had a SEB driver object but no SEB instrument is found, we immediately detect that and may warn about it.
                    // It would be unpractical if Main had to check all variables to find it out.
                    if (Valid)
                    {
                        Main.Device.AuditMessage(AuditLevel.Warning, SensorExpansionBoard.Resources.WarningSEBNotConfigured);
                    }
                }
            }
            // Main receives the original response, prefix and newline included, not the stripped
            // form.
            if (ForwardToMain)
            {
                Main.OnTextModeResponse(response);
            }
        }

        /// <summary>
        /// Text records use the negated character count as the length field, so their sign sets
        /// them apart from the positive byte counts of binary records; BinaryWriter.Write(string)
        /// then adds its own length prefix.
        /// </summary>
        internal void
        WriteResponseToDemoFile(string response)
        {
            if (m_demoWriter != null)
            {
                m_demoWriter.Write(DateTime.Now.ToBinary());
                m_demoWriter.Write(-response.Length);
                m_demoWriter.Write(response);
            }
        }

        /// <summary>
        /// Returns true as soon as any created UV, reference, measurement or debug channel reports
        /// acquisition running.
        /// </summary>
        internal bool
        isAcqRunning()
        {
            for (uint i=0; i!=4; ++i)
            {
                if (Channel(i) != null && Channel(i).isAcqRunning()) return true;
                if (RefChannel(i) != null && RefChannel(i).isAcqRunning()) return true;
                if (MeasmChannel(i) != null && MeasmChannel(i).isAcqRunning()) return true;
            }
            for (uint i=0; i!=16; ++i)
            {
                if (DebugChannel(i) != null && DebugChannel(i).isAcqRunning()) return true;
            }
            return false;
        }

        /// <summary>
        /// Sends NoMoreData to every created channel device; null slots are skipped.
        /// </summary>
        internal void
        NoMoreData()
        {
            for (uint i=0; i!=4; ++i)
            {
                if (Channel(i) != null)
                {
                    Channel(i).Device.NoMoreData();
                }
                if (RefChannel(i) != null)
                {
                    RefChannel(i).Device.NoMoreData();
                }
                if (MeasmChannel(i) != null)
                {
                    MeasmChannel(i).Device.NoMoreData();
                }
            }
            for (uint i=0; i!=16; ++i)
            {
                if (DebugChannel(i) != null)
                {
                    DebugChannel(i).Device.NoMoreData();
                }
            }
        }
        #endregion

        // ======================================
        // device object
        // ======================================
        #region devices

        internal IDDK           DDK           { get { return m_ddk; } }
        internal VWD3000_Main   Main    { get { return m_dev; } }

        /// <summary>
        /// Accessors return null for disabled slots and throw IndexOutOfRangeException for an index
        /// past the array sizes set in Init.
        /// </summary>
        internal VWD3000_UvChannel       Channel(uint index)         { return m_uvChl[index]; }
        internal VWD3000_DebugChannel    RefChannel(uint index)         { return m_refChl[index]; }
        internal VWD3000_DebugChannel    MeasmChannel(uint index)         { return m_measmChl[index]; }
        internal VWD3000_DebugChannel    DebugChannel(uint index)    { return m_debugChl[index]; }
        internal VWD3000_Relay           Relay(uint index)           { return m_rel[index]; }
        internal VWD3000_Input           Input(uint index)           { return m_inp[index]; }
        #endregion

        // ======================================
        // Misc.
        // ======================================
        #region Misc.

        internal IVWD3000_Comm Comm { get { return m_comm; } }

        internal bool
        Is670OrLess
        {
            get
            {
                // True from 6.80 upward; for example a server at 6.70 gives major 6 and minor 70,
                // so yes is false and the property returns true.
                bool yes=DDK.ServerVersion.FileMajorPart >= 7;
                yes|=DDK.ServerVersion.FileMajorPart == 6 && DDK.ServerVersion.FileMinorPart >= 80;
                return !yes;
            }
        }

        /// <summary>
        /// Index 0 to 3 only, and only after InitPorts has run.
        /// </summary>
        internal IInputPort_Provider
        InputPort(uint index) { return m_inputPorts[index]; }
        #endregion

        // ======================================
        // SendReceive handling
        // ======================================
        #region SendReceive handling

        void
        IDriverSendReceive.OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            // The request root element picks the branch; XPath is evaluated from the document
            // node, so the root name and, for browsing, its state attribute must match exactly.
            XmlDocument docO=new XmlDocument();
            XmlDocument docI=new XmlDocument();
            docI.LoadXml(inputString);
            XmlNode node;

            // hardware detection:
            node=docI.SelectSingleNode("BrowseForHardware[@state=\"begin\"]");
            if (node != null)
            {
                // step 1 for hardware detection

                if (m_enumerator != null)
                {
                    // release unfinished hardware detection
                    m_enumerator.DevQueryClose();
                    m_enumerator=null;
                }

                // create enumerator object which will search all USB/UDP devices
                m_enumerator=new MEnumUsbUdpDevices();
                MUsbTcpDeviceId id=new MUsbTcpDeviceId();
                id.SetProduct("VWD-3000");
                m_enumerator.Attach(id);
                m_enumerator.DevQueryStart();

                XmlNode ptrRoot;
                ptrRoot=docO.CreateNode(XmlNodeType.Element,"HardwareList","");
                docO.AppendChild(ptrRoot);
                outputString=docO.OuterXml;
                return;
            }
            // Each poll reads at most one device. A return code of 0 with a non-empty name adds
            // one Hardware element; otherwise, or with no open search, the list is empty.
            node=docI.SelectSingleNode("BrowseForHardware[@state=\"poll\"]");
            if (node != null)
            {
                // step 2 for hardware detection
                string name, sernr, ethernet, address, servername;

                name="";
                sernr="";
                ethernet="";
                address="";
                servername="";
                XmlNode ptrRoot;
                ptrRoot=docO.CreateNode(XmlNodeType.Element,"HardwareList","");
                XmlNode ptrSub=docO.AppendChild(ptrRoot);
                if (m_enumerator != null)
                {
                    int ret=m_enumerator.DevQueryRead(ref name, ref sernr, ref ethernet, ref address, ref servername);
                    if (ret==0 && !String.IsNullOrEmpty(name))
                    {
                        ptrRoot=docO.CreateNode(XmlNodeType.Element,"Hardware","");
                        XmlNode ptrSub2=ptrSub.AppendChild(ptrRoot);
                        ptrRoot=docO.CreateNode(XmlNodeType.Element,"Address","");
                        XmlNode ptrAddress=ptrSub2.AppendChild(ptrRoot);
                        ptrAddress.InnerText=address;
                        ptrRoot=docO.CreateNode(XmlNodeType.Element,"SerialNumber","");
                        XmlNode ptrSerial=ptrSub2.AppendChild(ptrRoot);
                        ptrSerial.InnerText=sernr;
                        ptrRoot=docO.CreateNode(XmlNodeType.Element,"ServerName","");
                        XmlNode ptrServer=ptrSub2.AppendChild(ptrRoot);
                        ptrServer.InnerText=servername;
                        ptrRoot=docO.CreateNode(XmlNodeType.Element,"Ethernet","");
                        XmlNode ptrEthernet=ptrSub2.AppendChild(ptrRoot);
                        ptrEthernet.InnerText=ethernet;
                    }
                }
                outputString=docO.OuterXml;
                return;
            }
            // End closes the search and returns an empty list; a later poll returns empty lists
            // until a new begin.
            node=docI.SelectSingleNode("BrowseForHardware[@state=\"end\"]");
            if (node != null)
            {
                // step 3 for hardware detection

                if (m_enumerator != null)
                {
                    // release unfinished hardware detection
                    m_enumerator.DevQueryClose();
                    m_enumerator=null;
                }

                XmlNode ptrRoot;
                ptrRoot=docO.CreateNode(XmlNodeType.Element,"HardwareList","");
                docO.AppendChild(ptrRoot);
                outputString=docO.OuterXml;
                return;
            }

            // firmware download API:
            node=docI.SelectSingleNode("GetFirmwareList");
            if (node != null)
            {
                // Retrieve currently installed firmware versions and installable firmware images
                XmlNode ptrRoot, ptrSub, ptrChild;

                ptrRoot=docO.CreateNode(XmlNodeType.Element, "FirmwareList", "");
                ptrSub=docO.AppendChild(ptrRoot);

                // maintain main firmware version:
                string currentFirmwareVersion="";
                // The module version stays empty before Init has created the main device.
                if (Main != null)
                {
                    currentFirmwareVersion=Main.FirmwareVersionModule;
                }
                ptrRoot=docO.CreateNode(XmlNodeType.Element, "Module", "");
                ptrChild=ptrSub.AppendChild(ptrRoot);
                ptrRoot=docO.CreateNode(XmlNodeType.Element, "Version", "");
                XmlNode ptrNode=ptrChild.AppendChild(ptrRoot);
                ptrNode.InnerText=currentFirmwareVersion;

                string hexpath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Lists every .hex file in the driver directory; versions are read through the
                // communication object, so they stay empty before the first Connect.
                string [] files=Directory.GetFiles(hexpath, "*.hex");
                foreach (string file in files)
                {
                    // scan the firmware folder, read the PEF block from each hex file and insert this data
                    string hexVersion="";
                    if (Comm != null)
                    {
                        hexVersion=Comm.FirmwareVersionHexFile(file);
                    }

                    // chop off leading zero (intel hex file format with padding for record length)
                    if (hexVersion.StartsWith("0"))
                    {
                        hexVersion=hexVersion.Remove(0,1);
                    }
                    // chop-off minor part (unused field)
                    if (hexVersion.EndsWith(".00"))
                    {
                        hexVersion=hexVersion.Remove(hexVersion.Length-3, 3);
                    }
                    // create node with firmware name and version and insert all to list
                    ptrRoot=docO.CreateNode(XmlNodeType.Element, "Firmware", "");
                    ptrChild=ptrSub.AppendChild(ptrRoot);
                    ptrRoot=docO.CreateNode(XmlNodeType.Element, "Name", "");
                    ptrNode=ptrChild.AppendChild(ptrRoot);
                    ptrNode.InnerText=Path.GetFileName(file);
                    ptrRoot=docO.CreateNode(XmlNodeType.Element, "Version", "");
                    ptrNode=ptrChild.AppendChild(ptrRoot);
                    ptrNode.InnerText=hexVersion;
                }

                outputString=docO.OuterXml;
                return;
            }
            // Firmware/Name must be present or a NullReferenceException follows. The download runs
            // on a thread-pool thread, so Success only means it was queued, not that it finished.
            node=docI.SelectSingleNode("DownloadFirmware");
            if (node != null)
            {
                // Download Firmware (image file is to be specified relative to the driver directory!)
                XmlNode nodeFirmw=node.SelectSingleNode("Firmware");
                XmlNode nodeName=nodeFirmw.SelectSingleNode("Name");
                string firmwarePath=nodeName.InnerText;
                ThreadPool.QueueUserWorkItem(
                                            new WaitCallback(DownloadFirmwareThread),
                                            firmwarePath
                                            );

                XmlNode ptrRoot=docO.CreateNode(XmlNodeType.Element,"Success","");
                docO.AppendChild(ptrRoot);
                outputString=docO.OuterXml;
                return;
            }


            // get list of available virtual mode files
            node=docI.SelectSingleNode("GetVirtualModeFiles");
            // Returns only the file names, without paths, of .vwd3000 files in the driver
            // directory.
            if (node != null)
            {
                // query all files with extension ".vwd3000" in driver dir
                XmlNode ptrRoot, ptrChild, ptrItem;

                ptrRoot=docO.CreateNode(XmlNodeType.Element, "VirtualModeFiles", "");
                ptrChild=docO.AppendChild(ptrRoot);

                string searchPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string[] files=Directory.GetFiles(searchPath, "*.vwd3000");
                foreach (string file in files)
                {
                    ptrRoot=docO.CreateNode(XmlNodeType.Element, "File", "");
                    ptrItem=ptrChild.AppendChild(ptrRoot);
                    ptrRoot=docO.CreateNode(XmlNodeType.Element, "Name", "");
                    XmlNode ptrName=ptrItem.AppendChild(ptrRoot);
                    ptrName.InnerText=Path.GetFileName(file);
                }

                outputString=docO.OuterXml;
                return;
            }

            // Any other request root is rejected.
            throw new NotSupportedException();
        }

        void
        DownloadFirmwareThread(object stateInfo)
        {
            // A non-string state gives null; Comm is read once, so the download uses the object
            // current at this moment even if Connect replaces it later.
            string driverDLLPath=stateInfo as string;
            IVWD3000_Comm comm=Comm;
            if (comm == null)
            {
                Trace.WriteLine("VWD3000_Driver::DownloadFirmwareThread(): not connected");
                return;
            }
            comm.PerformDownload(driverDLLPath);
        }
        #endregion

        // ======================================
        // IPortProvidingDriver handling
        // ======================================

        #region IPortProvidingDriver Members

        public void InitPorts(IDDK ddk)
        {
            // Always four ports, named Input_1 to Input_4 to match the configuration.
            m_inputPorts=new IInputPort_Provider[4];

            // names must be same as in config xml !!!

            m_inputPorts[0]=ddk.CreateInputPort(this, "Input_1");
            m_inputPorts[1]=ddk.CreateInputPort(this, "Input_2");
            m_inputPorts[2]=ddk.CreateInputPort(this, "Input_3");
            m_inputPorts[3]=ddk.CreateInputPort(this, "Input_4");
        }

        #endregion
    }
}
