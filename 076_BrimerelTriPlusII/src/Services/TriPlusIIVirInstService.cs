/*
 * Exposes a TriPlus II autosampler to WCF clients by implementing IVirtualInstrument and
 * ITriPlusIIVirtualInstrument, with nearly every call delegated to a TriPlusIIInstrumentManager.
 * Initialize connects with the stored configuration and starts a status-poll timer. When
 * connecting fails and auto-connect is on, a one-shot timer calls Initialize again every ten
 * seconds until it succeeds. A run goes through ValidateMethodForRun, which caches the method,
 * then PrepareForRun2 or PrepareForRun3, which walk the sequence rows, batch compatible rows into
 * the instrument's sample list and download it, and then StartRun or Inject from the row kept in
 * m_sampleRow. The SampleInjected event is forwarded from the instrument, and SyringeExchanged is
 * raised after a syringe configuration is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;

using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Utilities;
using Brimerel.GCMS.Services;

using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.DataExchange;
using Ctc.Palplus.Integration.Driver.Scheduled;
using Ctc.Palplus.Integration.Driver.Implementation;

namespace Brimerel.TriPlusII.Services
{
    /// <summary>
    /// Single instance mode means WCF uses this one object for every client, and single concurrency
    /// dispatches one service call at a time. System.Timers callbacks run on thread-pool threads
    /// outside that dispatch, which is why the timer handlers and their callers lock the timer
    /// objects.
    /// </summary>
    [ServiceBehavior(Namespace = "Brimerel.TriPlusII.Services",
                 InstanceContextMode = InstanceContextMode.Single,
                 ConcurrencyMode = ConcurrencyMode.Single)]
    public class TriPlusIIVirInstService : ITriPlusIIVirtualInstrument, IVirtualInstrument
    {
        #region Constant
        /// <summary>
        /// Vial text returned by GetNextVial when no next position can be found, and the value
        /// stored as VialErrorMessage when validation with an empty vial fails.
        /// </summary>
        private const string ValidVial = "1";
        #endregion

        #region Private Data Member
        /// <summary>
        /// Set once by the constructor and used by every member. Only Connect and the IsInstrument*
        /// helpers test it for null.
        /// </summary>
        private TriPlusIIInstrumentManager m_instrument;

        /// <summary>
        /// Reconnect timer of 10000 ms, made one-shot in the constructor. Initialize enables it
        /// after a failed connect or initialize while auto-connect is on. Its handler calls
        /// Initialize, which enables it again on the next failure, so attempts repeat every ten
        /// seconds until one succeeds or auto-connect is switched off.
        /// </summary>
        private System.Timers.Timer m_timerInitialize = new System.Timers.Timer(10000.0);
        /// <summary>
        /// Defaults to true. Connect copies it to the instrument's AutoReconnect, Initialize uses
        /// it to decide whether to schedule a retry, and IVirtualInstrument.Initialize reports
        /// success whenever it is set. SetIsAutoConnect is the only thing that changes it.
        /// </summary>
        private bool m_IsAutoConnect = true;
        /// <summary>
        /// Backing delegate for the SampleInjected event; the event accessors combine into it under
        /// lock(this).
        /// </summary>
        private DataEventHandler m_sampleInjected;
        /// <summary>
        /// Backing delegate for the SyringeExchanged event, invoked by SetSyringeConfiguration
        /// after a syringe configuration is saved.
        /// </summary>
        private DataEventHandler m_syringeExchanged;

        /// <summary>
        /// Status poll timer. It is built with 1000 ms, but the constructor replaces the interval
        /// with statusTimerInterval. Connect starts it, and its handler stops it again once the
        /// instrument no longer reports a connection.
        /// </summary>
        private System.Timers.Timer m_timerCheckStatus = new System.Timers.Timer(1000.0);
        /// <summary>
        /// Client-monitor timer of 60000 ms. It runs only while the instrument reports that client
        /// monitors are set up (IsSetupClientMonitor).
        /// </summary>
        private System.Timers.Timer m_timerClientMonitor = new System.Timers.Timer(60000.0);

        /// <summary>
        /// Loaded once in the constructor and replaced as a whole by SetConfiguration. Connect
        /// reads it on every attempt, so a new configuration takes effect on the next connect.
        /// PrepareForRun2/3 read the volume-extraction flag from it, and GetInstStatus reads the
        /// device type.
        /// </summary>
        private TriPlusIIConfigurationData m_configurationData;

        /// <summary>
        /// Injection volume of the last non-MHE batch row. It is -1 when the method has no
        /// sampleVolume parameter. It is multiplied by 1000 when that parameter's unit is "mL", so
        /// 0.25 mL becomes 250. GetInjectionVolume returns it.
        /// </summary>
        private double m_InjectionVolume = -1;

        /// <summary>
        /// Sequence row that StartRun and Inject pass to StartSequence. PrepareForRun2 and
        /// PrepareForRun3 set it.
        /// </summary>
        private int m_sampleRow = -1;
        /// <summary>
        /// Row number of the first row in the current same-vial group while multiple-extraction
        /// rows are batched. The group is added to the batch as this number minus one.
        /// </summary>
        private int m_firstSameVialRowNumber = -1;
        /// <summary>
        /// Vial string resolved from the caller's vial. An empty result makes preparation fail
        /// before anything is downloaded.
        /// </summary>
        private string m_vial = "";
        /// <summary>
        /// Script name of the prepared method, re-read from the method data at several points
        /// during batch building.
        /// </summary>
        private string m_scriptName = "";

        /// <summary>
        /// These three fields hold the vial, tray position and volume of the previous row added
        /// during a batch walk. An empty LastVial marks the first row. They are cleared at the
        /// start of each new batch.
        /// </summary>
        private ISamplePosition m_PrepareForRun_LastSamplePosition = null;
        private string m_PrepareForRun_LastVial = "";
        private double m_PrepareForRun_LastVolume = -1;

        /// <summary>
        /// Error text left by a failed ValidateVial. The next GetNextVial call with an empty
        /// current vial hands it back and clears it.
        /// </summary>
        private string VialErrorMessage = "";

        /// <summary>
        /// These three fields keep the method last passed to ValidateMethodForRun, stored even when
        /// validation reports an error. StartReadBarcode later builds its barcode run from
        /// m_methodParameters and m_methodName.
        /// </summary>
        private string m_methodName;
        private IDictionary<string, DataValue> m_methodParameters;
        private string m_methodScript;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="statusTimerInterval"></param>
        public TriPlusIIVirInstService(TriPlusIIInstrumentManager instrument, int statusTimerInterval)
        {
            // The configuration is read here once. Later changes arrive only through
            // SetConfiguration.
            TriPlusIIConfigurationManager configurationManager = new TriPlusIIConfigurationManager(false);

            //Get configuration data
            m_configurationData = configurationManager.DataInfo;

            //Subscribe SampleInjected event
            m_instrument = instrument;
            // Paired with the unsubscription in the finalizer. The handler forwards to
            // SampleInjected subscribers.
            m_instrument.SampleInjected += new DataEventHandler(m_instrument_SampleInjected);

            //setup timer
            //Check comport type timer
            m_timerInitialize.Enabled = false;
            // AutoReset false makes each enable produce exactly one reconnect attempt. Re-arming
            // is left to Initialize.
            m_timerInitialize.AutoReset = false;
            m_timerInitialize.Elapsed += new System.Timers.ElapsedEventHandler(TimerInitialize_Elapsed);

            //Check status timer
            m_timerCheckStatus.Enabled = false;
            m_timerCheckStatus.AutoReset = true;
            // The caller's interval overrides the 1000 ms given at construction.
            m_timerCheckStatus.Interval = statusTimerInterval;
            // AutoReset stays true, but the handler disables the timer while it polls and
            // re-enables it only while connected.
            m_timerCheckStatus.Elapsed += new System.Timers.ElapsedEventHandler(TimerCheckStatus_Elapsed);

            m_timerClientMonitor.Enabled = false;
            m_timerClientMonitor.AutoReset = true;
            // This timer starts disabled. It is enabled only by AddClientMonitor,
            // RemoveClientMonitor or its own handler, and each of them checks IsSetupClientMonitor
            // first.
            m_timerClientMonitor.Elapsed += new System.Timers.ElapsedEventHandler(TimerClientMonitor_Elapsed);
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~TriPlusIIVirInstService()
        {
            // A new delegate instance removes the earlier subscription because delegate equality
            // compares target and method. Exceptions are caught because an unhandled exception in
            // a finalizer terminates the process.
            try
            {
                //Unsubscribe SampleInjected event
                m_instrument.SampleInjected -= new DataEventHandler(m_instrument_SampleInjected);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion

        #region Timer Event
        /// <summary>
        /// timer initialize handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerInitialize_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // The lock keeps overlapping elapsed callbacks from running Initialize at the same
            // time.
            lock (m_timerInitialize)
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: Attempting reconnection.");
                // Initialize returns at once if already connected, and otherwise re-arms this
                // timer on failure, which keeps the retry loop going.
                Initialize();
            }
        }

        /// <summary>
        /// timer check status handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerCheckStatus_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (m_timerCheckStatus)
            {
                // Disabling before GetStatus stops a slow status query from overlapping the next
                // tick. Because the timer is re-enabled only while connected, polling stops itself
                // after a disconnection until Connect starts it again.
                m_timerCheckStatus.Enabled = false;

                m_instrument.GetStatus();

                if (m_instrument.IsConnected)
                {
                    m_timerCheckStatus.Enabled = true;
                }
            }
        }

        private void TimerClientMonitor_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is disabled before waiting on the lock, so it cannot fire again while
            // AddClientMonitor or RemoveClientMonitor holds the lock.
            m_timerClientMonitor.Enabled = false;
            lock (m_timerClientMonitor)
            {
                try
                {
                    m_instrument.CheckTimerClientMonitor();

                    // The timer is re-armed only while monitors are still set up. Otherwise it
                    // stays off until a monitor is added.
                    if (m_instrument.IsSetupClientMonitor())
                    {
                        m_timerClientMonitor.Enabled = true;
                        m_timerClientMonitor.Start();
                    }
                }
                catch (System.Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }
        #endregion

        #region public functions

        /// <summary>
        /// Stop
        /// </summary>
        private void Stop()
        {
            // Stops the reconnect and status timers but leaves the client-monitor timer alone.
            // Disconnect is the only caller.
            m_timerInitialize.Enabled = false;
            m_timerCheckStatus.Enabled = false;
        }

        /// <summary>
        /// Connect
        /// </summary>
        /// <returns></returns>
        private bool Connect()
        {
            // With no instrument manager there is nothing to connect, and the caller sees false.
            if (m_instrument == null)
            {
                return false;
            }

            // An existing connection is kept, and no configuration is applied to it.
            if (m_instrument.IsConnected == true)
            {
                return true;
            }

            try
            {
                // Any instrument mode other than Main is announced to the instrument under the
                // Xcalibur client role.
                if (m_configurationData.InstrumentMode == eInstrumentMode.Main)
                {
                    m_instrument.GCName = ClientRole.GC1;
                }
                else
                {
                    m_instrument.GCName = ClientRole.Xcalibur;
                }

                // Configuration error modes map to driver reactions as follows: Skip_All to
                // Omit, Stop to Terminate, Skip_Missing_Vial to Ignore. Any other value leaves
                // the previous ErrorHandleMode in place.
                if (m_configurationData.ErrorHandleMode == eErrorHandleMode.Skip_All)
                {
                    m_instrument.ErrorHandleMode = ErrorReactionMode.Omit;
                }
                else if (m_configurationData.ErrorHandleMode == eErrorHandleMode.Stop)
                {
                    m_instrument.ErrorHandleMode = ErrorReactionMode.Terminate;
                }
                else if (m_configurationData.ErrorHandleMode == eErrorHandleMode.Skip_Missing_Vial)
                {
                    m_instrument.ErrorHandleMode = ErrorReactionMode.Ignore;
                }
                
                // The barcode, auto-reconnect and device-type settings are copied on every connect
                // attempt, so changes made by SetConfiguration or SetIsAutoConnect apply from the
                // next connection.
                m_instrument.IsReadBarcode = m_configurationData.IsReadBarcode;

                m_instrument.AutoReconnect = m_IsAutoConnect;
                m_instrument.TriPlusType = (int)m_configurationData.TriPlusType;
                // Address and port come from the configuration. Any exception here or in GetStatus
                // is logged, and the result falls back to IsConnected.
                m_instrument.Connect(m_configurationData.IPAddress, m_configurationData.TCPPort);

                // Status is queried once straight away. The poll timer is started only if the
                // instrument then reports a connection.
                m_instrument.GetStatus();

                if (m_instrument.IsConnected == true)
                {
                    // Uses the same lock as TimerCheckStatus_Elapsed, so starting the timer cannot
                    // interleave with a running poll.
                    lock (m_timerCheckStatus)
                    {
                        //Start virtual instrument status monitor
                        m_timerCheckStatus.Enabled = true;
                        m_timerCheckStatus.Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            // Reports the instrument's actual state rather than whether an exception occurred.
            return m_instrument.IsConnected;
        }

        /// <summary>
        /// Disconnect
        /// </summary>
        /// <returns></returns>
        private bool Disconnect()
        {
            // Stop runs only if Disconnect does not throw. The return value is true once the
            // instrument no longer reports a connection.
            try
            {
                //Disconnect Virtual Instrument
                m_instrument.Disconnect();

                //Stop timer
                Stop();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return !m_instrument.IsConnected;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns></returns>
        private bool Initialize()
        {
            // A connected instrument counts as initialized, and m_instrument.Initialize is not
            // called again.
            if (IsInstrumentStatusConnected() == true)
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService:Initialize - Already connected.");

                //Connected
                return true;
            }

            //Stop timer
            m_timerInitialize.Enabled = false;
            // Both timers are stopped before connecting. A successful Connect restarts the status
            // timer itself.
            m_timerCheckStatus.Enabled = false;

            //Connect
            if (Connect() == false)
            {
                // On a failed connect, the one-shot retry timer is armed when auto-connect is on,
                // and the method returns false at once.
                if (m_IsAutoConnect == true)
                {
                    //Start timer
                    m_timerInitialize.Enabled = true;
                }

                //Not connect
                return false;
            }

            //Initialize Virtual Instrument
            if (m_instrument.Initialize() == false)
            {
                // Disconnecting after a failed instrument initialization is needed for the retry.
                // Without it, the next Initialize would find the instrument connected, return true
                // early and skip initialization.
                Disconnect();
                if (m_IsAutoConnect == true)
                {
                    //Start timer
                    m_timerInitialize.Enabled = true;
                }

                //Failed to initialize
                return false;
            }

            return true;
        }

        /// <summary>
        /// IsInstrumentStatusAlive
        /// </summary>
        /// <returns></returns>
        private bool IsInstrumentStatusAlive()
        {
            // This is the stricter test: connected and also reporting IsAlive. Most operations
            // require it, while Initialize and ChangeOperatingMode only require a connection.
            if ((m_instrument == null) || (m_instrument.IsConnected == false) || (m_instrument.IsAlive == false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IsInstrumentStatusConnected
        /// </summary>
        /// <returns></returns>
        private bool IsInstrumentStatusConnected()
        {
            // Logical connection only: the instrument exists and reports IsConnected, whether or
            // not IsAlive holds.
            if ((m_instrument == null) || (m_instrument.IsConnected == false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IsInstrumentValid
        /// </summary>
        /// <returns></returns>
        private bool IsInstrumentValid()
        {
            // Checks only that the manager exists, so callers such as IsHasSampleIndexParameter
            // work while disconnected.
            if (m_instrument == null)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region IVirtualInstrument

        /// <summary>
        /// Connect
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.Connect()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: IVirtualInstrument.Connect");
            // Public entry point that logs and uses the same path as the internal reconnect.
            return Connect();
        }

        /// <summary>
        /// Disconnect
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.Disconnect()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: IVirtualInstrument.Disconnect");
            return Disconnect();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.Initialize()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: IVirtualInstrument.Initialize");
            bool bRet = Initialize();

            // While auto-connect is on, the caller is told initialization succeeded even if it
            // failed, because the retry timer keeps trying in the background. With auto-connect
            // off the real result is returned.
            if (m_IsAutoConnect == true)
            {
                return true;
            }

            return bRet;
        }

        /// <summary>
        /// GetStatus
        /// </summary>
        /// <returns></returns>
        VirInstStatus IVirtualInstrument.GetStatus()
        {
            // Read from the instrument's cached data without a connection check; the status poll
            // timer keeps it current.
            return m_instrument.TriPlusIIVirInstData.eStatus;
        }

        /// <summary>
        /// ChangeOperatingMode
        /// </summary>
        /// <param name="newMode"></param>
        /// <returns></returns>
        bool IVirtualInstrument.ChangeOperatingMode(OperatingMode newMode)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                string.Format(" TriPlusIIVirInstService: IVirtualInstrument.ChangeOperatingMode - New mode {0}", newMode));

            // Only a logical connection is needed. Without one, no mode change is attempted and
            // false is returned.
            if (IsInstrumentStatusConnected() == false)
            {
                return false;
            }

            try
            {
                switch (newMode)
                {
                    case OperatingMode.Standby:
                        break;
                    // Off and On both stop any run and clear the downloaded batch. Standby
                    // and other modes change nothing.
                    case OperatingMode.Off:
                    case OperatingMode.On:
                        m_instrument.StopRun();
                        break;
                    default:
                        break;
                }
                // Every mode, including unhandled ones, reports success unless StopRun throws.
                return true;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// Lock
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.Lock()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: IVirtualInstrument.Lock");

            // Lock and Unlock only log and report success. Operation locking for methods goes
            // through LockOperation and UnlockOperation.
            return true;
        }

        /// <summary>
        /// Unlock
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.Unlock()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: IVirtualInstrument.Unlock");

            return true;
        }

        /// <summary>
        /// ValidateMethod
        /// </summary>
        /// <param name="methodFileName"></param>
        /// <param name="sequenceFileName"></param>
        /// <param name="sequenceRow"></param>
        /// <returns></returns>
        string IVirtualInstrument.ValidateMethod(string methodFileName, string sequenceFileName, int sequenceRow)
        {
            // An empty string means the method is valid. Anything else is a localized message for
            // the caller to show.
            string strErrMsg = String.Empty;

            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                    " TriPlusIIVirInstService: IVirtualInstrument.ValidateMethod - methodFileName = " + methodFileName);

                TriPlusIIMethodData methodData = MethodUtility.Load<TriPlusIIMethodData>(methodFileName, m_instrument.AppEnvironment.DeviceKeyName);
                // The method file is loaded with the device key. A null result gives the
                // load-failure message. Otherwise validation goes through ValidateMethodForRun,
                // which also caches the method for StartReadBarcode.
                if (methodData == null)
                {
                    strErrMsg = ResourceUtility.GetString("ValidateMethod_LoadFail");

                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                        " IVirtualInstrument.ValidateMethod - " + strErrMsg);
                }
                else
                {
                    //Validate
                    strErrMsg = ((ITriPlusIIVirtualInstrument)this).ValidateMethodForRun(methodData.GetScripName(),
                        methodData.GetMethodParameters(), methodData.MethodScript);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are turned into the formatted validate-failure message rather than
                // passed on.
                strErrMsg = string.Format(ResourceUtility.GetString("ValidateMethod_ValidateFail"), ex.Message);

                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                    " IVirtualInstrument.ValidateMethod - " + strErrMsg);
            }

            return strErrMsg;
        }

        /// <summary>
        /// PrepareForRun
        /// </summary>
        /// <param name="rawFileName"></param>
        /// <param name="methodFileName"></param>
        /// <param name="sequenceFileName"></param>
        /// <param name="sampleRow"></param>
        /// <param name="startMode"></param>
        /// <param name="vial"></param>
        /// <param name="injectionVolume"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        bool IVirtualInstrument.PrepareForRun(string rawFileName, string methodFileName, string sequenceFileName,
            int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags)
        {
            // Accepts any arguments and does nothing. Sequence download is done by PrepareForRun2
            // and PrepareForRun3.
            return true;
        }

        /// <summary>
        /// PrepareForRun2
        /// </summary>
        /// <param name="rawFileName"></param>
        /// <param name="methodFileName"></param>
        /// <param name="sequenceInfo"></param>
        /// <param name="sampleRow"></param>
        /// <param name="startMode"></param>
        /// <param name="vial"></param>
        /// <param name="injectionVolume"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.PrepareForRun2(string rawFileName, string methodFileName, SequenceInfo sequenceInfo,
            int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags)
        {
            // Any exception below is logged and turns into false, and the status set before it is
            // left unchanged.
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    string.Format(" TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun - Begin Raw file '{0}', method file '{1}'", rawFileName, methodFileName));

                // Preparation requires a live connection and the ReadyToDownload status. Otherwise
                // nothing is changed and false is returned.
                if (IsInstrumentStatusAlive() == false)
                {
                    return false;
                }

                if (m_instrument.TriPlusIIVirInstData.eStatus != VirInstStatus.ReadyToDownload)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun2 - Status is not VirInstStatus.ReadyToDownload");
                    return false;
                }

                // A batch that hit a run-time error blocks further preparation until something
                // clears it, for example StopRun.
                if ((m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0) &&
                    (m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun == true))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun2 - Sequence has run-time error.");
                    return false;
                }

                // A -1 row or an empty raw file name means nothing is downloaded and the status is
                // left unchanged. m_sampleRow becomes -1, so StartRun and Inject start nothing.
                if ((sampleRow == -1) || String.IsNullOrEmpty(rawFileName))
                {
                    m_sampleRow = -1;
                    return true;
                }

                m_sampleRow = sampleRow;

                // A batch already downloaded whose first entry belongs to another row is cleared
                // with StopRun, so a fresh batch is built below for the requested row.
                if ((m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0) &&
                    (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SequenceRow != m_sampleRow))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun2 - Invalid scenario: Reset data");

                    m_instrument.StopRun();
                }

                TriPlusIIMethodData methodData = null;

                // The method is loaded from file. If it cannot be loaded, the virtual instrument
                // is put into the Error status.
                methodData = MethodUtility.Load<TriPlusIIMethodData>(methodFileName, m_instrument.AppEnvironment.DeviceKeyName);
                if (methodData == null)
                {
                    m_instrument.SetVirInstStatus(VirInstStatus.Error);
                    return false;
                }

                // A new batch is built only when none is downloaded. When this row is already part
                // of a downloaded batch, the else branch only resolves its vial.
                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count == 0)
                {
                    // CacheVialStrings fills m_strVials, which GetVialString uses below for the
                    // start vial and for every row.
                    m_instrument.CacheVialStrings();

                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        return false;
                    }

                    // Clears the previous-row tracking, so the first row of the walk is recognized
                    // by an empty LastVial.
                    m_PrepareForRun_LastVial = "";
                    m_PrepareForRun_LastSamplePosition = null;
                    m_PrepareForRun_LastVolume = -1;
                    m_firstSameVialRowNumber = -1;

                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        String.Format(" StartSampleRow = {0}, CDS Sequence Count = {1}", m_sampleRow, sequenceInfo.RowNumbers.Count));

                    // Every later row's method file is compared with the start row's file, not
                    // with the row before it, so one differing method anywhere ends the batch.
                    String previousInstrumentMethodFile = sequenceInfo.InstrumentMethodFiles[m_sampleRow];
                    String currentMethodFile = "";
                    String currentVial = "";
                    IDictionary<string, DataValue> methodParameters = null;
                    Boolean isHasSampleIndexParameter = true;
                    int sameVialCount = 0;
                    int repetition = 0;
                    Boolean isBreakSequence = false;

                    // sampleRow is used directly as an index into the sequence lists. The walk
                    // stops at the end of the sequence or at the first row that cannot join the
                    // batch.
                    for (int i = m_sampleRow; i < sequenceInfo.RowNumbers.Count; i++)
                    {
                        currentVial = m_instrument.GetVialString(sequenceInfo.Vials[i], m_instrument.m_strVials);
                        currentMethodFile = sequenceInfo.InstrumentMethodFiles[i];

                        // Script name and parameters always come from the start row's method data.
                        // Later rows contribute only their vial, volume and method file name.
                        m_scriptName = methodData.GetScripName();
                        methodParameters = methodData.GetMethodParameters();

                        isHasSampleIndexParameter = m_instrument.IsHasSampleIndexParameter(m_scriptName, methodData.MethodScript);

                        // When volumes are not taken from the method, the row's sequence volume
                        // replaces sampleVolume and sample2Volume. For an "mL" parameter it is
                        // divided by 1000 and rounded to three decimals, so 1234.5678 becomes
                        // 1.235.
                        if (m_configurationData.IsExtractInjectionVolumeFromMethod == false)
                        {
                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - IsExtractInjectionVolumeFromMethod = false");

                            double sampleVolume = sequenceInfo.InjectionVolumes[i];

                            if (methodParameters.ContainsKey("sampleVolume") && methodParameters["sampleVolume"].Unit == "mL")
                            {
                                sampleVolume = Math.Round(sequenceInfo.InjectionVolumes[i] / 1000, 3);
                            }

                            if (methodParameters.ContainsKey("sampleVolume"))
                            {
                                methodParameters["sampleVolume"].Value = sampleVolume;
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                    " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Update Method_Parameter_Sample_Volume = sampleVolume InjectionVolumes = " + sampleVolume);    
                            }
                            if (methodParameters.ContainsKey("sample2Volume"))
                            {
                                methodParameters["sample2Volume"].Value = sampleVolume;
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                    " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Update Method_Parameter_Sample2_Volume = sampleVolume InjectionVolumes = " + sampleVolume);    
                            }
                        }

                        // Each script is added to the instrument once, whatever the number of rows
                        // that use it.
                        if (!m_instrument.IsContainScript(m_scriptName))
                        {
                            m_instrument.AddMethodScript(m_scriptName, methodData.MethodScript);
                        }

                        // Headspace multiple-extraction rows are grouped: consecutive rows with the same vial become
                        // one batch entry, repeated sameVialCount times. Every group must have the
                        // same size. The first completed group sets `repetition`, and a group of
                        // another size ends the batch. For vials A,A,A,B,B,B,C,C, A (3) is added
                        // when B starts and B (3) is added when C starts. C has only 2 at the last
                        // row, so it is not added, and the batch is A,B with repetition 3.
                        if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace && methodData.IncubationMode == eIncubationMode.Multiple_Extraction)
                        {                         
                            //Is first sample in sequence
                            if (String.IsNullOrEmpty(m_PrepareForRun_LastVial) == true)
                            {
                                sameVialCount = sameVialCount + 1;
                                m_firstSameVialRowNumber = sequenceInfo.RowNumbers[i];

                                // When the sequence ends on this first row, the one-row group is
                                // added straight away, because no later row would complete it.
                                if ((i == sequenceInfo.RowNumbers.Count - 1) && ((repetition == 0) || (repetition == sameVialCount)))
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, currentVial, sameVialCount));

                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                    repetition = sameVialCount;
                                    sameVialCount = 0;
                                }
                            }
                            else
                            {
                                // A change of method file or volume ends the group walk. The group
                                // in progress is added only if it matches the established
                                // repetition.
                                if (String.Compare(currentMethodFile, previousInstrumentMethodFile, true) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " DaniSHSVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Method changed");
                                    isBreakSequence = true;
                                }
                                if (sequenceInfo.InjectionVolumes[i] != m_PrepareForRun_LastVolume)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " DaniSHSVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Volume changed");
                                    isBreakSequence = true;
                                }

                                if (isBreakSequence == true)
                                {
                                    // The first group is always accepted. A later group of a
                                    // different length ends the batch without being added.
                                    if ((repetition != 0) && (sameVialCount != repetition))
                                    {
                                        break;
                                    }

                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, sameVialCount));

                                    m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                    repetition = sameVialCount;
                                    break;
                                }

                                // A repeat of the previous vial extends the current group. If it
                                // is also the last row and the group size fits, the group is added
                                // here.
                                if (String.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                {
                                    sameVialCount = sameVialCount + 1;

                                    if ((i == sequenceInfo.RowNumbers.Count - 1) && ((repetition == 0) || (repetition == sameVialCount)))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, currentVial, sameVialCount));

                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                        repetition = sameVialCount;
                                        sameVialCount = 0;
                                    }
                                }
                                else
                                {
                                    // Vial change. The finished group is added if it is the first
                                    // group or matches the repetition, and the current row starts
                                    // a new group of one.
                                    if ((repetition == 0) || (sameVialCount == repetition))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, sameVialCount));

                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                        repetition = sameVialCount;
                                        sameVialCount = 1;

                                        m_firstSameVialRowNumber = sequenceInfo.RowNumbers[i];

                                        // If the new vial is on the last row, its group of one is
                                        // added only when the repetition allows it. For A,A,B, A
                                        // is added with repetition 2, and B (count 1) is not.
                                        if ((i == sequenceInfo.RowNumbers.Count - 1) && ((repetition == 0) || (repetition == sameVialCount)))
                                        {
                                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                                String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, currentVial, sameVialCount));

                                            m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                            repetition = sameVialCount;
                                            sameVialCount = 0;
                                        }
                                    }
                                    else
                                    {
                                        // A finished group with the wrong length ends the batch.
                                        // Rows from here on are left for a later preparation.
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            String.Format(" DaniSHSVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence, RepCount = {0}, Repetition = {1}", sameVialCount, repetition));
                                        break;
                                    }
                                }
                            }
                            
                            // After the grouping step, the entry count is checked: 60 entries for
                            // overlapped scripts and 600 otherwise. Reaching the limit ends the
                            // walk before the row becomes the last-row reference.
                            m_scriptName = methodData.GetScripName();

                            //check if is support odd-even vial and meets limitation or not
                            if (m_instrument.IsOverlappedMethod(m_scriptName))
                            {
                                //Max 120 samples
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach overlapped sequence limit: 120 samples");
                                    break;
                                }
                            }
                            else
                            {
                                //Max 1200 samples
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 600)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                    break;
                                }
                            }

                            // Records this row as the reference for comparing vial and volume on
                            // the next iteration.
                            m_PrepareForRun_LastVial = currentVial;
                            m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                            m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[i];
                        }
                        else
                        {
                            // Outside multiple extraction, a row can join only if it has the start
                            // row's method file, a different vial from the previous row and the
                            // same volume. Otherwise the batch ends here.
                            if (String.IsNullOrEmpty(m_PrepareForRun_LastVial) == false)
                            {
                                if (String.Compare(currentMethodFile, previousInstrumentMethodFile, true) != 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Method changed");
                                    break;
                                }
                                if (String.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Vial is the same");
                                    break;
                                }
                                if (sequenceInfo.InjectionVolumes[i] != m_PrepareForRun_LastVolume)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Volume changed");
                                    break;
                                }
                            }

                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                String.Format(" Batch SequenceRow = {0}", sequenceInfo.RowNumbers[i] - 1));

                            // The row number minus one is sent as the instrument's sequence row.
                            m_instrument.AddSampleToSequence(sequenceInfo.RowNumbers[i] - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);

                            // Reset before each added row, so a method without sampleVolume
                            // reports -1. For example 0.5 with unit "mL" gives 500, and 5 with
                            // another unit gives 5.
                            m_InjectionVolume = -1;
                            if (methodParameters.ContainsKey("sampleVolume"))
                            {
                                if (methodParameters["sampleVolume"].Unit == "mL")
                                {
                                    m_InjectionVolume = (double)(methodParameters["sampleVolume"].Value) * 1000;
                                }
                                else
                                {
                                    m_InjectionVolume = (double)(methodParameters["sampleVolume"].Value);
                                }
                            }

                            //check if is support odd-even vial and meets limitation or not
                            if ((methodData.WorkingMode == eWorkingMode.GC_Liquids && methodData.RapidMode == eRapidMode.Disable) ||
                                (methodData.WorkingMode == eWorkingMode.GC_HeadSpace && !m_instrument.IsOverlappedMethod(m_scriptName)) ||
                                (methodData.WorkingMode == eWorkingMode.SPME && !m_instrument.IsOverlappedMethod(m_scriptName)) ||
                                (methodData.WorkingMode == eWorkingMode.SPMEArrow && !m_instrument.IsOverlappedMethod(m_scriptName)) ||
                                (methodData.WorkingMode == eWorkingMode.ITEX && !m_instrument.IsOverlappedMethod(m_scriptName)))
                            {
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                    " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Not Rapid Mode or not overlappable");
                                break;
                            }

                            m_scriptName = methodData.GetScripName();

                            // Overlapped scripts stop at 60 entries. Other scripts reaching this
                            // point stop at 1200.
                            if (m_instrument.IsOverlappedMethod(m_scriptName))
                            {
                                //Max 60 samples
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach overlapped sequence limit: 60 samples");
                                    break;
                                }
                            }
                            else
                            {
                                //Max 1200 samples
                                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 1200)
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                    break;
                                }
                            }

                            m_PrepareForRun_LastVial = currentVial;
                            m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                            m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[i];
                        }
                    }

                    // Only a non-empty batch is finalized and downloaded. An empty one goes
                    // straight to the ReadyForRun status below.
                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0)
                    {
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                            string.Format(" Batch Sequence - StartSampleRow = {0}, Sequence Count = {1}", m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count));

                        //Check all of sample parameters are the same or not
                        m_scriptName = methodData.GetScripName();

                        //For check overlapped or non-overlapped
                        if (m_instrument.IsOverlappedMethod(m_scriptName))
                        {
                            // Overlapped scripts are marked exclusive and others are not; this is
                            // decided from the start row's script.
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = true;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = false;
                        }

                        // Multiple-extraction batches carry the repetition found during the walk,
                        // so the A,B batch with groups of 3 downloads as 2 entries with repetition
                        // 3. All other batches use repetition 1.
                        if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace && methodData.IncubationMode == eIncubationMode.Multiple_Extraction)
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition = repetition;
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsMHEMethod = true;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition = 1;
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsMHEMethod = false;
                        }

                        ParameterCollection sampleParameters = null;

                        // Each entry's parameter collection is built from the first entry's script
                        // name, the entry's own parameters, its index and its vial ID.
                        for (int index = 0; index < m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count; index++)
                        {
                            sampleParameters = m_instrument.GetSampleParameterCollection(m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].ScriptName, 
                                m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[index].MethodParameters,
                                index, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[index].VialID);

                            m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[index].SampleParameterCollection = sampleParameters;
                        }

                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                            String.Format(" Batch Sequence - StartSampleRow = {0}, TriPlus RSH Sequence Count = {1}, Repetition = {2}", m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count, m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition));

                        // The whole batch is sent in one download after every entry has its
                        // parameters.
                        m_instrument.DownloadSequence();
                    }
                }
                else
                {
                    // Batch already present: only this row's vial is resolved, and an unknown vial
                    // fails preparation.
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        return false;
                    }
                }

                // Reached on every successful path, including a walk that added no entries.
                m_instrument.SetVirInstStatus(VirInstStatus.ReadyForRun);

                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    String.Format(" TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun2 - End", rawFileName, methodFileName));
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// PrepareForRun3
        /// </summary>
        /// <param name="methodDataInfo"></param>
        /// <param name="sequenceInfo"></param>
        /// <param name="sampleRow"></param>
        /// <param name="vial"></param>
        /// <param name="injectionVolume"></param>
        /// <param name="resetSequence"></param>
        /// <param name="overlappedSamples"></param>
        /// <param name="doInject"></param>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.PrepareForRun3(byte[] methodDataInfo, SequenceInfo sequenceInfo, int sampleRow, string vial,
            double injectionVolume, bool resetSequence, ref int overlappedSamples, bool doInject)
        {
            // Returns an empty string on success or a localized message on failure. The method
            // arrives as serialized bytes instead of a file name.
            String rtnError = "";

            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3");

                if (IsInstrumentStatusAlive() == false)
                {
                    rtnError = ResourceUtility.GetString("Service_Message_Disconnected");
                    return rtnError;
                }

                if (m_instrument.TriPlusIIVirInstData.eStatus != VirInstStatus.ReadyToDownload)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun3 - Status is not VirInstStatus.ReadyToDownload");
                    rtnError = ResourceUtility.GetString("Service_Message_NotReadyToDownload");
                    return rtnError;
                }

                // resetSequence clears any downloaded batch before the checks below.
                if (resetSequence && m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun3 - Reset Sequence");
                    m_instrument.StopRun();
                }

                if ((m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0) &&
                    (m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun == true))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun3 - Sequence has run-time error.");
                    rtnError = ResourceUtility.GetString("Service_Message_HasRunTimeError");
                    return rtnError;
                }

                // No -1 shortcut here. sampleRow is matched against RowNumbers values, not used as
                // a list index.
                m_sampleRow = sampleRow;

                if ((m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0) &&
                    (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].SequenceRow != m_sampleRow))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " IVirtualInstrument.PrepareForRun3 - Invalid scenario: Reset data");
 
                    m_instrument.StopRun();
                }

                TriPlusIIMethodData methodData = null;

                // Deserialized from the caller's bytes. Null gives the invalid-method message.
                methodData = MethodUtility.Deserialize<TriPlusIIMethodData>(methodDataInfo);
                if (methodData == null)
                {
                    rtnError = ResourceUtility.GetString("Service_Message_InvalidMethod");
                    return rtnError;
                }

                if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count == 0)
                {
                    m_instrument.CacheVialStrings();
                    
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (String.IsNullOrEmpty(m_vial))
                    {
                        rtnError = ResourceUtility.GetString("Service_Message_InvalidMethod");
                        return rtnError;
                    }

                    m_PrepareForRun_LastVial = "";
                    m_PrepareForRun_LastSamplePosition = null;
                    m_PrepareForRun_LastVolume = -1;

                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        String.Format(" StartSampleRow = {0}, CDS Sequence Count = {1}", m_sampleRow, sequenceInfo.RowNumbers.Count));

                    // Method files are compared with the first row of the sequence, because the
                    // walk below starts at index 0.
                    String previousInstrumentMethodFile = sequenceInfo.InstrumentMethodFiles[0];
                    String currentMethodFile = "";
                    String currentVial = "";
                    IDictionary<string, DataValue> methodParameters = null;
                    Boolean isHasSampleIndexParameter = true;
                    TriPlusIIMethodData currentMethodData = null;
                    Boolean isFindStartRow = false;

                    int sameVialCount = 0;
                    int repetition = 0;
                    Boolean isBreakSequence = false;

                    // Rows are skipped until RowNumbers matches m_sampleRow, and processing runs
                    // from there on. If no row matches, nothing is added and the workflow error
                    // below is logged.
                    for (int i = 0; i < sequenceInfo.RowNumbers.Count; i++)
                    {
                        if (isFindStartRow == false)
                        {
                            if (sequenceInfo.RowNumbers[i] == m_sampleRow)
                            {
                                isFindStartRow = true;
                            }
                        }

                        if (isFindStartRow == true)
                        {
                            currentVial = m_instrument.GetVialString(sequenceInfo.Vials[i], m_instrument.m_strVials);
                            currentMethodFile = sequenceInfo.InstrumentMethodFiles[i];
                            // Each row's own method data is deserialized so it can be compared in
                            // full with the prepared method in the non-MHE branch.
                            currentMethodData = MethodUtility.Deserialize<TriPlusIIMethodData>(sequenceInfo.InstrumentMethodData[i]);

                            m_scriptName = methodData.GetScripName();
                            methodParameters = methodData.GetMethodParameters();

                            isHasSampleIndexParameter = m_instrument.IsHasSampleIndexParameter(m_scriptName, methodData.MethodScript);

                            if (m_configurationData.IsExtractInjectionVolumeFromMethod == false)
                            {
                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                    " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - IsExtractInjectionVolumeFromMethod = true");

                                double sampleVolume = sequenceInfo.InjectionVolumes[i];

                                if ((methodData.WorkingMode == eWorkingMode.GC_Liquids) || (methodData.WorkingMode == eWorkingMode.GC_HeadSpace)
                                    || (methodData.WorkingMode == eWorkingMode.ITEX))
                                {
                                    // Volumes are snapped to a syringe step. For liquids the step
                                    // is 0.1% of SyringeVolume; for headspace it is 0.1% of
                                    // HSSyringeVolume times 1000; for ITEX it is 1. The default
                                    // syringe volume applies when no injector data exists, and
                                    // then the step stays 0 and no snapping happens.
                                    double syringeVolume = 10000;
                                    double minStep = 0;

                                    if (methodData.WorkingMode == eWorkingMode.GC_Liquids)
                                    {
                                        if (methodData.FirstInjectorData != null)
                                        {
                                            syringeVolume = methodData.FirstInjectorData.SyringeVolume;
                                            minStep = 0.001 * syringeVolume;
                                        }
                                    }
                                    else if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace)
                                    {
                                        if (methodData.FirstInjectorData != null)
                                        {
                                            syringeVolume = methodData.FirstInjectorData.HSSyringeVolume * 1000.0;
                                            minStep = 0.001 * syringeVolume;
                                        }
                                    }
                                    else
                                    {
                                        minStep = 1;
                                    }
                                    
                                    if (minStep > 0)
                                    {
                                        // A remainder within 0.0001 of either step edge is treated
                                        // as on-step. Otherwise the volume is rounded to the
                                        // nearest step. With a step of 0.01, 1.234 leaves about
                                        // 0.004 and becomes 123 × 0.01 = 1.23.
                                        double newSampleVolume = sequenceInfo.InjectionVolumes[i] % minStep;

                                        if (newSampleVolume > 0.0001 && (minStep - newSampleVolume) > 0.0001)
                                        {
                                            sampleVolume = (Math.Round((double)(sequenceInfo.InjectionVolumes[i] / minStep), 0)) * minStep;
                                        }
                                    }
                                }

                                if (methodParameters.ContainsKey("sampleVolume") && methodParameters["sampleVolume"].Unit == "mL")
                                {
                                    // mL conversion keeps five decimals here, so 1.23 becomes
                                    // 0.00123.
                                    sampleVolume = Math.Round(sampleVolume / 1000, 5);
                                }
                                if (methodParameters.ContainsKey("sampleVolume"))
                                {
                                    methodParameters["sampleVolume"].Value = sampleVolume;
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Update Method_Parameter_Sample_Volume = sampleVolume InjectionVolumes = " + sampleVolume);    
                                }
                                if (methodParameters.ContainsKey("sample2Volume"))
                                {
                                    methodParameters["sample2Volume"].Value = sampleVolume;
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Update Method_Parameter_Sample2_Volume = sampleVolume InjectionVolumes = " + sampleVolume);    
                                }
                            }

                            //Check m_scriptName is in sequence or not
                            if (m_instrument.IsContainScript(m_scriptName) == false)
                            {
                                m_instrument.AddMethodScript(m_scriptName, methodData.MethodScript);
                            }

                            // Multiple-extraction rows are grouped by vial exactly as in
                            // PrepareForRun2, and the repetition is set by the first complete
                            // group.
                            if (methodData.WorkingMode == eWorkingMode.GC_HeadSpace && methodData.IncubationMode == eIncubationMode.Multiple_Extraction)
                            {
                                //Is first sample in sequence
                                if (String.IsNullOrEmpty(m_PrepareForRun_LastVial) == true)
                                {
                                    sameVialCount = sameVialCount + 1;
                                    m_firstSameVialRowNumber = sequenceInfo.RowNumbers[i];

                                    if ((i == sequenceInfo.RowNumbers.Count - 1) && ((repetition == 0) || (repetition == sameVialCount)))
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, currentVial, sameVialCount));

                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                        repetition = sameVialCount;
                                        sameVialCount = 0;
                                    }
                                }
                                else
                                {
                                    if (String.Compare(currentMethodFile, previousInstrumentMethodFile, true) != 0)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " DaniSHSVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Method changed");
                                        isBreakSequence = true;
                                    }
                                    if (sequenceInfo.InjectionVolumes[i] != m_PrepareForRun_LastVolume)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " DaniSHSVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Volume changed");
                                        isBreakSequence = true;
                                    }

                                    if (isBreakSequence == true)
                                    {
                                        if ((repetition != 0) && (sameVialCount != repetition))
                                        {
                                            break;
                                        }

                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, sameVialCount));

                                        m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                        repetition = sameVialCount;
                                        break;
                                    }

                                    if (String.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                    {
                                        sameVialCount = sameVialCount + 1;

                                        if ((i == sequenceInfo.RowNumbers.Count - 1) && ((repetition == 0) || (repetition == sameVialCount)))
                                        {
                                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                                String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, currentVial, sameVialCount));

                                            m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                            repetition = sameVialCount;
                                            sameVialCount = 0;
                                        }
                                    }
                                    else
                                    {
                                        if ((repetition == 0) || (sameVialCount == repetition))
                                        {
                                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                                String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, sameVialCount));

                                            m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, m_PrepareForRun_LastVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                            repetition = sameVialCount;
                                            sameVialCount = 1;

                                            m_firstSameVialRowNumber = sequenceInfo.RowNumbers[i];

                                            if ((i == sequenceInfo.RowNumbers.Count - 1) && ((repetition == 0) || (repetition == sameVialCount)))
                                            {
                                                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                                    String.Format(" Batch SequenceRow = {0}, Vial = {1}, Repetition = {2}", m_firstSameVialRowNumber - 1, currentVial, sameVialCount));

                                                m_instrument.AddSampleToSequence(m_firstSameVialRowNumber - 1, currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);
                                                repetition = sameVialCount;
                                                sameVialCount = 0;
                                            }
                                        }
                                        else
                                        {
                                            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                                String.Format(" DaniSHSVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence, RepCount = {0}, Repetition = {1}", sameVialCount, repetition));
                                            break;
                                        }
                                    }
                                }

                                //check if is support odd-even vial and meets limitation or not
                                m_scriptName = methodData.GetScripName();

                                if (m_instrument.IsOverlappedMethod(m_scriptName))
                                {
                                    //Max 120 samples
                                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach overlapped sequence limit: 120 samples");
                                        break;
                                    }
                                }
                                else
                                {
                                    //Max 1200 samples
                                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 600)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                        break;
                                    }
                                }

                                m_PrepareForRun_LastVial = currentVial;
                                m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                                m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[i];
                            }
                            else
                            {
                                if (String.IsNullOrEmpty(m_PrepareForRun_LastVial) == false)
                                {
                                    if (String.Compare(currentMethodFile, previousInstrumentMethodFile, true) != 0)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Method name changed");
                                        break;
                                    }
                                    // Besides the file name, the full method data must compare
                                    // equal (Compare returns 0), so edited copies under the same
                                    // name also end the batch.
                                    if (methodData.Compare(currentMethodData) != 0)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Method changed");
                                        break;
                                    }
                                    if (String.Compare(m_PrepareForRun_LastVial, currentVial, true) == 0)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Vial is the same");
                                        break;
                                    }
                                    if (sequenceInfo.InjectionVolumes[i] != m_PrepareForRun_LastVolume)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Volume changed");
                                        break;
                                    }
                                }

                                // RowNumbers values are passed unchanged as the sequence row here.
                                m_instrument.AddSampleToSequence(sequenceInfo.RowNumbers[i], currentVial, m_scriptName, isHasSampleIndexParameter, methodParameters);

                                m_InjectionVolume = -1;
                                if (methodParameters.ContainsKey("sampleVolume"))
                                {
                                    if (methodParameters["sampleVolume"].Unit == "mL")
                                    {
                                        m_InjectionVolume = (double)(methodParameters["sampleVolume"].Value) * 1000;
                                    }
                                    else
                                    {
                                        m_InjectionVolume = (double)(methodParameters["sampleVolume"].Value);
                                    }
                                }

                                //check if is support odd-even vial and meets limitation or not
                                if ((methodData.WorkingMode == eWorkingMode.GC_Liquids && methodData.RapidMode == eRapidMode.Disable) ||
                                        (methodData.WorkingMode == eWorkingMode.GC_HeadSpace && !m_instrument.IsOverlappedMethod(m_scriptName)) ||
                                        (methodData.WorkingMode == eWorkingMode.SPME && !m_instrument.IsOverlappedMethod(m_scriptName)) ||
                                        (methodData.WorkingMode == eWorkingMode.SPMEArrow && !m_instrument.IsOverlappedMethod(m_scriptName)) ||
                                        (methodData.WorkingMode == eWorkingMode.ITEX && !m_instrument.IsOverlappedMethod(m_scriptName)))
                                {
                                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                        " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Not Rapid Mode or not overlappable");
                                    break;
                                }

                                m_scriptName = methodData.GetScripName();

                                if (m_instrument.IsOverlappedMethod(m_scriptName))
                                {
                                    //Max 120 samples
                                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 60)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach overlapped sequence limit: 120 samples");
                                        break;
                                    }
                                }
                                else
                                {
                                    //Max 1200 samples
                                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count >= 600)
                                    {
                                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Break a sequence - Reach non-overlapped sequence limit: 1200 samples");
                                        break;
                                    }
                                }

                                m_PrepareForRun_LastVial = currentVial;
                                m_PrepareForRun_LastSamplePosition = m_instrument.ConfigurationService.GetVial(currentVial);
                                m_PrepareForRun_LastVolume = sequenceInfo.InjectionVolumes[i];
                            }
                        }
                    }

                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count > 0)
                    {
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                            string.Format(" Batch Sequence - StartSampleRow = {0}, Sequence Count = {1}", m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count));

                        //Check all of sample parameters are the same or not
                        m_scriptName = methodData.GetScripName();

                        //For check overlapped or non-overlapped
                        if (m_instrument.IsOverlappedMethod(m_scriptName))
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = true;
                        }
                        else
                        {
                            m_instrument.TriPlusIIVirInstData.SampleInfo.IsExclusive = false;
                        }

                        ParameterCollection sampleParameters = null;

                        for (int index = 0; index < m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count; index++)
                        {
                            sampleParameters = m_instrument.GetSampleParameterCollection(m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[0].ScriptName, 
                                m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[index].MethodParameters,
                                index, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[index].VialID);

                            m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList[index].SampleParameterCollection = sampleParameters;
                        }

                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                            String.Format(" Batch Sequence - StartSampleRow = {0}, TriPlus RSH Sequence Count = {1}, Repetition = {2}", m_sampleRow, m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count, m_instrument.TriPlusIIVirInstData.SampleInfo.Repetition));

                        m_instrument.DownloadSequence();
                    }else
                    {
                        LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                            " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - Workflow error - Can't find matching sample row!!!");
                    }
                }
                else
                {
                    m_vial = m_instrument.GetVialString(vial, m_instrument.m_strVials);
                    if (string.IsNullOrEmpty(m_vial))
                    {
                        return rtnError;
                    }
                }

                // Reports the number of entries now in the downloaded batch through the ref
                // parameter.
                overlappedSamples = m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count;

                // When injecting, the status becomes ReadyForRun. Otherwise SampleDef.Reset is
                // called, and if that leaves no entries, the operation lock is released and the
                // instrument data reset.
                if (doInject)
                {
                    m_instrument.SetVirInstStatus(VirInstStatus.ReadyForRun);
                }
                else
                {
                    m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Reset();

                    if (m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.Count == 0)
                    {
                        m_instrument.UnlockOperation();
                        m_instrument.ResetData();
                    }
                }

                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    " TriPlusIIVirInstService: IVirtualInstrument.PrepareForRun3 - End");
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                return rtnError;
            }
            return rtnError;
        }

        /// <summary>
        /// StartRun
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.StartRun()
        {
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " TriPlusIIVirInstService: IVirtualInstrument.StartRun");

                // No sequence is started without a live connection.
                if (IsInstrumentStatusAlive() == false)
                {
                    return false;
                }

                //Download only, not start sequence
                if (m_sampleRow == -1)
                {
                    return true;
                }

                //Start sequence
                bool lockError = false;
                // The lock error reported by StartSequence is not passed back here, unlike Inject.
                return m_instrument.StartSequence(m_sampleRow, 1, true, ref lockError);   //Hold after running
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// StopRun
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.StopRun()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: IVirtualInstrument.StopRun");

            // Returns false only when the instrument is not alive. A logged exception from StopRun
            // still reports true.
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            try
            {
                m_instrument.StopRun();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return true;
        }

        /// <summary>
        /// InstrumentHasStopped
        /// </summary>
        /// <returns></returns>
        bool IVirtualInstrument.InstrumentHasStopped(InstrumentType instType)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                string.Format(" TriPlusIIVirInstService: IVirtualInstrument.InstrumentHasStopped - Instrument type {0}", instType));

            // provide no synchronization for the virtual instrument
            return true;
        }
        #endregion

        #region ITriPlusIIVirtualInstrument

        /// <summary>
        /// CheckAvailability
        /// </summary>
        /// <param name="strAddress"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.CheckAvailability(string strAddress, int port, string gcName)
        {
            // IPAddress.Parse throws for text that is not an IP address. Nothing catches it here,
            // so the exception reaches the caller.
            IPAddress ipAddress = IPAddress.Parse(strAddress);
            return m_instrument.CheckAvailability(ipAddress, port, gcName);
        }

        /// <summary>
        /// IsSameModelConnected
        /// </summary>
        /// <param name="strAddress"></param>
        /// <param name="port"></param>
        /// <param name="gcName"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.IsSameModelConnected(string strAddress, int port, string gcName)
        {
            IPAddress ipAddress = IPAddress.Parse(strAddress);
            return m_instrument.IsSameModelConnected(ipAddress, port, gcName);
        }
        /// <summary>
        /// IsConnected
        /// </summary>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.IsConnected()
        {
            // IsConnected means connected and alive, while IsLogicalConnected below only requires
            // the connection flag.
            return IsInstrumentStatusAlive();
        }

        /// <summary>
        /// IsLogicalConnected
        /// </summary>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.IsLogicalConnected()
        {
            return IsInstrumentStatusConnected();
        }

        /// <summary>
        /// Inject
        /// </summary>
        /// <param name="lockError"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.Inject(ref bool lockError)
        {
            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    " TriPlusIIVirInstService: IVirtualInstrument.Inject");

                // Inject follows the same rules as StartRun but passes the lock error back through
                // the ref argument.
                if (IsInstrumentStatusAlive() == false)
                {
                    return false;
                }

                //Download only, not inject vial
                if (m_sampleRow == -1)
                {
                    return true;
                }

                return m_instrument.StartSequence(m_sampleRow, 0, false, ref lockError);     //Only inject, no wait
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// This delegates directly to the instrument without a connection check, as do the monitor,
        /// terminal and lock members up to DownloadMethod.
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsStatusMonitorConnected()
        {
            return m_instrument.IsStatusMonitorConnected();
        }

        void ITriPlusIIVirtualInstrument.SetStatusMonitorConnected(bool value)
        {
            m_instrument.SetStatusMonitorConnected(value);
        }

        bool ITriPlusIIVirtualInstrument.IsVirtualTerminalConnected()
        {
            return m_instrument.IsVirtualTerminalConnected();
        }

        bool ITriPlusIIVirtualInstrument.SetVirtualTerminalConnected(bool value)
        {
            return m_instrument.SetVirtualTerminalConnected(value);
        }

        bool ITriPlusIIVirtualInstrument.LockOperation()
        {
            //For per method
            return m_instrument.LockOperation(true);
        }

        bool ITriPlusIIVirtualInstrument.UnlockOperation()
        {
            return m_instrument.UnlockOperation();
        }

        bool ITriPlusIIVirtualInstrument.CheckLockOperation()
        {
            return m_instrument.CheckLockOperation();
        }

        /// <summary>
        /// Refuses without a live connection. Otherwise it returns the instrument's download
        /// result.
        /// </summary>
        bool ITriPlusIIVirtualInstrument.DownloadMethod(string methodName, IDictionary<string, Brimerel.TriPlusII.DataObjects.DataValue> methodParameters, string methodScript)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.DownloadMethod");

            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            try
            {
                return m_instrument.DownloadMethod(methodName, methodParameters, methodScript);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return true;
        }

        void ITriPlusIIVirtualInstrument.AddMethodScript(string methodName, string methodScript)
        {
            try
            {
                m_instrument.AddMethodScript(methodName, methodScript);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// ValidateMethod
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="methodParameters"></param>
        /// <param name="methodScript"></param>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.ValidateMethod2(string methodName, IDictionary<string, Brimerel.TriPlusII.DataObjects.DataValue> methodParameters, string methodScript)
        {
            // An empty string means no error.
            String rtnError = string.Empty;

            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.ValidateMethod2");

            if (IsInstrumentStatusAlive() == false)
            {
                return rtnError;
            }

            try
            {
                // Errors from the instrument are logged but returned unchanged, while exceptions
                // are returned as their message.
                rtnError = m_instrument.ValidateMethod(methodName, methodParameters, methodScript);
                if (!string.IsNullOrEmpty(rtnError))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.ValidateMethod2 - Error: " + rtnError);
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                rtnError = ex.Message;
            }

            return rtnError;
        }

        /// <summary>
        /// ValidateMethod
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="methodParameters"></param>
        /// <param name="methodScript"></param>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.ValidateMethodForRun(string methodName, IDictionary<string, Brimerel.TriPlusII.DataObjects.DataValue> methodParameters, string methodScript)
        {
            // Empty means valid. Both instrument errors and exceptions are wrapped in the
            // localized validate-failure format.
            String rtnError = string.Empty;

            try
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                    " TriPlusIIVirInstService: IVirtualInstrument.ValidateMethodForRun - Start");

                if (IsInstrumentStatusAlive() == false)
                {
                    return rtnError;
                }

                //Check status is there an error in sequence run?
                if ((m_instrument.TriPlusIIVirInstData.SampleInfo.SampleDef.SampleValueList.Count > 0) &&
                    (m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun == true))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    " IVirtualInstrument.ValidateMethodForRun - Sequence has run-time error.");
                    rtnError = ResourceUtility.GetString("Service_Message_HasRunTimeError");
                    return rtnError;
                }

                string errorMessage = m_instrument.ValidateMethod(methodName, methodParameters, methodScript);

                // The method is cached after validation regardless of its result, for
                // StartReadBarcode.
                m_methodName = methodName;
                m_methodParameters = methodParameters;
                m_methodScript = methodScript;

                if (!String.IsNullOrEmpty(errorMessage))
                {
                    // The instrument's message gets a trailing period before it is wrapped in the
                    // resource format.
                    rtnError = string.Format(ResourceUtility.GetString("ValidateMethod_ValidateFail"), errorMessage + ".");
                }
            }
            catch (System.Exception ex)
            {
                rtnError = string.Format(ResourceUtility.GetString("ValidateMethod_ValidateFail"), ex.Message);
            }

            if (!string.IsNullOrEmpty(rtnError))
            {
                LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                    " IVirtualInstrument.ValidateMethodForRun - Error: " + rtnError);
            }

            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: IVirtualInstrument.ValidateMethodForRun - Finish");

            return rtnError;
        }

        string ITriPlusIIVirtualInstrument.GetModules()
        {
            // The modules object is returned as its string form.
            return m_instrument.GetModules().ToString(); //As XML String
        }

        /// <summary>
        /// Accepts any command and reports success without contacting the instrument;
        /// SendOnOffCommand below does the same.
        /// </summary>
        bool ITriPlusIIVirtualInstrument.DoCommand(int ID, MessageData parameters)
        {
            return true;
        }

        bool ITriPlusIIVirtualInstrument.SendOnOffCommand(int OnOff, int agitatorStatus, int syringStatus, int ActuatorStatus)
        {
            return true;
        }

        /// <summary>
        /// GetModuleConfiguration2
        /// </summary>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.GetModuleConfiguration2()
        {
            // Returns the tray configuration as XML text. It returns null when the instrument is
            // not alive, no packet exists or an error occurs.
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetModuleConfiguration2");

            if (IsInstrumentStatusAlive() == false)
            {
                return null;
            }

            try
            {
                UserControlDataPacket packet = m_instrument.ConfigurationService.UserControls.GetTrayConfigurationPacket();

                if (packet != null)
                {
                    System.Xml.XmlDocument xml = packet.ToXml();
                    if (xml != null)
                    {
                        return xml.OuterXml;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// SetModuleConfiguration2
        /// </summary>
        /// <param name="xmlString"></param>
        void ITriPlusIIVirtualInstrument.SetModuleConfiguration2(string xmlString)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetModuleConfiguration2");

            if (IsInstrumentStatusAlive() == false)
            {
                return;
            }

            try
            {
                System.Xml.XmlDocument xml = null;

                // Empty or null XML is ignored without error. Otherwise it is parsed into a packet
                // and saved through the configuration service.
                if (!string.IsNullOrEmpty(xmlString))
                {
                    xml = new System.Xml.XmlDocument();
                    xml.LoadXml(xmlString);
                    UserControlDataPacket packet = UserControlDataPacket.FromXml(xml);

                    m_instrument.ConfigurationService.SaveUserControlData(packet);
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// GetModuleConfiguration
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetModuleConfiguration()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetModuleConfiguration");

            if (IsInstrumentStatusAlive() == false)
            {
                return null;
            }

            try
            {
                // Byte-array form of the same tray configuration packet returned by
                // GetModuleConfiguration2.
                UserControlDataPacket packet = m_instrument.ConfigurationService.UserControls.GetTrayConfigurationPacket();
                if (packet != null)
                {
                    return packet.ToByteArray();
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// SetModuleConfiguration
        /// </summary>
        /// <param name="value"></param>
        void ITriPlusIIVirtualInstrument.SetModuleConfiguration(byte[] value)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetModuleConfiguration");

            if (IsInstrumentStatusAlive() == false)
            {
                return;
            }

            try
            {
                // The packet is rebuilt from bytes and saved. Errors from malformed data are
                // logged, not returned.
                UserControlDataPacket packet = UserControlDataPacket.FromByteArray(value);

                m_instrument.ConfigurationService.SaveUserControlData(packet);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// GetClientConfiguration
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetClientConfiguration()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetClientConfiguration");

            if (IsInstrumentStatusAlive() == false)
            {
                return null;
            }

            try
            {
                // Null when not alive or on error.
                return m_instrument.GetClientConfiguration();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// GetSyringeConfiguration
        /// </summary>
        /// <returns></returns>
        byte[] ITriPlusIIVirtualInstrument.GetSyringeConfiguration()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetSyringeConfiguration");

            if (IsInstrumentStatusAlive() == false)
            {
                return null;
            }

            try
            {
                // Looks up the syringe tool mounted on the head. The configuration packet for that
                // module's address is returned as bytes, or null if no syringe is mounted.
                IModule module = m_instrument.ConfigurationService.GetMountedToolForHead(PalPlusResourceType.Syringe);

                if (module != null)
                {
                    UserControlDataPacket packet = m_instrument.ConfigurationService.UserControls.GetSyringeExchangeConfigurationPacket(module.Address);

                    if (packet != null)
                    {
                        System.Xml.XmlDocument xml = packet.ToXml();
                        String xmlString = xml.OuterXml;

                        return packet.ToByteArray();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// SetSyringeConfiguration
        /// </summary>
        /// <param name="value"></param>
        /// <param name="userName"></param>
        void ITriPlusIIVirtualInstrument.SetSyringeConfiguration(byte[] value, string userName)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetSyringeConfiguration");

            if (IsInstrumentStatusAlive() == false)
            {
                return;
            }

            try
            {
                // Saves the packet first, then reads the mounted syringe's "SyringeType" reference
                // to report the exchange.
                UserControlDataPacket packet = UserControlDataPacket.FromByteArray(value);

                m_instrument.ConfigurationService.SaveUserControlData(packet);

                //Syringe change notification
                IModule module = m_instrument.ConfigurationService.GetMountedToolForHead(PalPlusResourceType.Syringe);

                if (module != null)
                {
                    object syringeType = module["SyringeType"];
                    if (syringeType != null)
                    {
                        string disposedSyringe = ((ModuleReference)syringeType).Name;

                        if (m_syringeExchanged != null)
                        {
                            //Trigger event
                            string[] s = { userName, disposedSyringe };
                            DataEventArgs args = new DataEventArgs("", s);
                            m_syringeExchanged(this, args);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// GetMethodNames
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> ITriPlusIIVirtualInstrument.GetMethodNames()
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.GetMethodNames");

            if (IsInstrumentStatusAlive() == false)
            {
                return null;
            }

            try
            {
                // Null when the instrument is not alive or the driver call fails.
                return m_instrument.DriverService.GetMethodNames();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        bool ITriPlusIIVirtualInstrument.StartOfflineRun(string methodName, IDictionary<string, Brimerel.TriPlusII.DataObjects.DataValue> methodParameters, 
            IDictionary<string, Brimerel.TriPlusII.DataObjects.DataValue> sampleParameters, string methodScript, string[] vials, bool isGetResult, int repetition)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.StartOfflineRun");

            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            // Offline runs are refused while an operation lock is held. This run is started with
            // the overlapped flag set to false.
            if (m_instrument.OperationLock == true)
            {
                return false;
            }

            try
            {
                if (m_instrument.StartOfflineRun(methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, false, repetition) == true)
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
        }

        bool ITriPlusIIVirtualInstrument.StartRunWithVials(int firstVial, int lastVial, int repetition)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.StartRunWithVials" +
                " - FirstVial = " + firstVial + " , LastVial = " + lastVial);

            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            // Refused while an operation lock is held, as in StartOfflineRun.
            if (m_instrument.OperationLock == true)
            {
                return false;
            }

            //Start sequence
            try
            {
                return m_instrument.StartRunWithVials(firstVial, lastVial, repetition);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
        }

        bool ITriPlusIIVirtualInstrument.RunFinish(ref string errMsg, ref SampleResultInfo[] retrieveResults)
        {            
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            // errMsg is cleared only after the alive check, so a false result from that check
            // leaves the caller's value untouched.
            errMsg = "";
            bool ret = true;
            try
            {
                ret = m_instrument.RunFinish(ref errMsg, ref retrieveResults);

                if (ret && !string.IsNullOrEmpty(errMsg))
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " TriPlusIIVirInstService:RunFinish - Error: " + errMsg);
                }

                if (ret == true)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.RunFinish");
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                // A failure while finishing the run stops it on the instrument.
                m_instrument.StopRun();
            }

            return ret;
        }

        /// <summary>
        /// IsBarcodeAvailable
        /// </summary>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.IsBarcodeAvailable()
        {
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            try
            {
                return m_instrument.IsBarcodeAvailable();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// IsBarcodeDisable
        /// </summary>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.IsBarcodeDisable()
        {
            // Unlike IsBarcodeAvailable, this needs no live connection.
            try
            {
                return m_instrument.IsBarcodeDisable();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// GetInjectionVolume
        /// </summary>
        /// <returns></returns>
        double ITriPlusIIVirtualInstrument.GetInjectionVolume()
        {
            try
            {
                // Returns the volume recorded by the last non-MHE batch row, or -1.
                return m_InjectionVolume;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return -1;
        }

        bool ITriPlusIIVirtualInstrument.IsOverlappedMethod(string methodName)
        {
            try
            {
                return m_instrument.IsOverlappedMethod(methodName);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }
        
        /// <summary>
        /// IsRunningXcaliburSequence
        /// </summary>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.IsRunningXcaliburSequence()
        {
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            try
            {
                return m_instrument.IsRunningXcaliburSequence();
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Only the manager has to exist, so scripts can be inspected while disconnected.
        /// </summary>
        bool ITriPlusIIVirtualInstrument.IsHasSampleIndexParameter(string scriptName, string methodScript)
        {
            if (IsInstrumentValid() == false)
            {
                return false;
            }

            try
            {
                return m_instrument.IsHasSampleIndexParameter(scriptName, methodScript);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// GetBarcode
        /// </summary>
        /// <param name="vial"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.GetBarcode(string vial, ref SampleResultInfo barcode)
        {
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            // The caller's object is replaced before the lookup, so it holds a fresh result even
            // when the read fails.
            barcode = new SampleResultInfo();

            bool ret = false;

            try
            {
                string currentVial = m_instrument.GetVialString(vial, m_instrument.m_strVials);

                ret = m_instrument.GetBarcode(currentVial, ref barcode);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return ret;
        }
        /// <summary>
        /// GetBarcode
        /// </summary>
        /// <param name="vial"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        bool ITriPlusIIVirtualInstrument.GetBarcode2(int vial, ref SampleResultInfo barcode)
        {
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            barcode = new SampleResultInfo();

            bool ret = false;

            try
            {
                List<string> vialList = new List<string>();

                // Using the same number as first and last vial yields at most one vial string,
                // resolved through the cached vial list.
                m_instrument.GetVialStrings(vial, vial, ref vialList, m_instrument.m_strVials);

                if (vialList.Count > 0)
                {
                    ret = m_instrument.GetBarcode(vialList[0], ref barcode);
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return ret;
        }

        bool ITriPlusIIVirtualInstrument.GetVialStrings(int firstVial, int lastVial, ref List<string> vialList)
        {
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            bool ret = true;

            try
            {
                // No vial cache is passed here, unlike GetBarcode2.
                m_instrument.GetVialStrings(firstVial, lastVial, ref vialList, null);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return ret;
        }

        bool ITriPlusIIVirtualInstrument.StartReadBarcode(string vial)
        {
            if (IsInstrumentStatusAlive() == false)
            {
                return false;
            }

            try
            {
                String[] vials = new string[1];

                // The vial is resolved without the cached vial list.
                vials[0] = m_instrument.GetVialString(vial, null);

                String methodName = "";
                String methodScript = "";
                bool isGetResult = true;         //Default to get result
                IDictionary<string, DataValue> methodParameters = null;
                IDictionary<string, DataValue> sampleParameters = null;

                // The barcode run's method, parameters and script are derived from the parameters
                // cached by the last ValidateMethodForRun. Its overlapped flag comes from the
                // cached method name.
                m_instrument.GetBarcodeInformation(m_methodParameters, ref methodName, ref methodParameters, ref sampleParameters, ref methodScript);

                if (m_instrument.StartOfflineRun(methodName, methodParameters, sampleParameters, methodScript, vials, isGetResult, m_instrument.IsOverlappedMethod(m_methodName), 1) == false)
                {
                    LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID +
                        " ITriPlusIIVirtualInstrument.StartReadBarcode - Can't start read barcode");
                    return false;
                }

                // After the offline run starts, the status returns to ReadyToDownload and the
                // sample info is flagged as an offline run for an Xcalibur sequence, not an
                // offline command.
                m_instrument.SetVirInstStatus(VirInstStatus.ReadyToDownload);
                m_instrument.TriPlusIIVirInstData.SampleInfo.IsRunOfflineForXcaliburSequence = true;
                m_instrument.TriPlusIIVirInstData.SampleInfo.IsOfflineCommand = false;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                m_instrument.StopRun();
            }
            return true;
        }

        /// <summary>
        /// SetConfiguration
        /// </summary>
        /// <param name="value"></param>
        void ITriPlusIIVirtualInstrument.SetConfiguration(TriPlusIIConfigurationData value)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.SetConfiguration");

            try
            {
                // Takes effect on the next Connect. A live connection keeps its settings.
                m_configurationData = value;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// SetIsAutoConnect -- Enable or Disable auto connection
        /// </summary>
        /// <param name="value"></param>
        void ITriPlusIIVirtualInstrument.SetIsAutoConnect(bool value)
        {
            try
            {
                m_IsAutoConnect = value;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// ValidateVial
        /// </summary>
        /// <param name="strVial"></param>
        /// <param name="strTrayName"></param>
        /// <param name="bAcquisition"></param>
        /// <returns></returns>
        uint ITriPlusIIVirtualInstrument.ValidateVial(string strVial, string strTrayName, bool bAcquisition)
        {
            // Returns 0 for a valid vial and 1 for an invalid one, keeping the error text in
            // VialErrorMessage for GetNextVial. Without a live connection it returns 0.
            if (IsInstrumentStatusAlive() == false)
            {
                return 0;
            }

            try
            {
                if (string.IsNullOrEmpty(strVial))
                {
                    // With an empty vial, a fixed vial string is validated instead. Failure stores
                    // ValidVial as the error text.
                    string vial = "ABC";

                    ISamplePosition position = null;
                    String rtnStr = m_instrument.ConfigurationService.ValidateVial(vial, out position);
                    if (string.IsNullOrEmpty(rtnStr))
                    {
                        return 0; //Not error
                    }
                    VialErrorMessage = ValidVial;
                    return 1;
                }
                else
                {
                    string currentVial = m_instrument.GetVialString(strVial, null);
                    if (string.IsNullOrEmpty(currentVial))
                    {
                        // A vial that does not resolve gets a message built from the instrument's
                        // vial range. Without instrument values the range is 1 to 2304.
                        int min = 1;
                        int max = 2304;

                        ((ITriPlusIIVirtualInstrument)this).GetMinMaxVial(ref min, ref max);
                        VialErrorMessage = string.Format(ResourceUtility.GetString("Service_Message_ValidVialNumber"), min, max);
                        return 1;
                    }

                    ISamplePosition position = null;
                    String rtnStr = m_instrument.ConfigurationService.ValidateVial(currentVial, out position);
                    if (string.IsNullOrEmpty(rtnStr))
                    {
                        return 0; //Not error
                    }
                    // The configuration service's own error text is kept for GetNextVial.
                    VialErrorMessage = rtnStr;
                    return 1;
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
                return 1;
            }
        }

        /// <summary>
        /// GetNextVial
        /// </summary>
        /// <param name="strNextVial"></param>
        /// <param name="strCurrentVial"></param>
        /// <param name="strTrayName"></param>
        uint ITriPlusIIVirtualInstrument.GetNextVial(ref string strNextVial, string strCurrentVial, string strTrayName)
        {
            LogUtility.LogMessage("InstID:" + m_instrument.AppEnvironment.InstID + 
                " TriPlusIIVirInstService: IVirtualInstrument.GetNextVial");

            if (IsInstrumentStatusAlive() == false)
            {
                return 0;
            }

            try
            {
                // An empty current vial with a pending ValidateVial error returns that error
                // through strNextVial and clears it, so it is delivered once.
                if ((string.IsNullOrEmpty(strCurrentVial)) && (string.IsNullOrEmpty(VialErrorMessage) == false)) //if error, restore error message
                {
                    strNextVial = VialErrorMessage;
                    VialErrorMessage = "";
                }
                else
                {
                    int currentVial = -1;
                    if (int.TryParse(strCurrentVial, out currentVial)) //Input as number
                    {
                        int min = 1;
                        int max = 2304;

                        m_instrument.GetMinMaxVial(ref min, ref max);

                        // A numeric vial is incremented only when min ≤ vial < max. With a range
                        // 1–96, "95" gives "96", while "96" returns with strNextVial unchanged.
                        if ((currentVial < min) || (currentVial >= max))
                        {
                            return 0;       //Invalid
                        }

                        strNextVial = (++currentVial).ToString();
                    }
                    else
                    {
                        // Named vials are stepped through tray positions. An unknown vial or the
                        // last position yields ValidVial.
                        ISamplePosition currentPosition = m_instrument.ConfigurationService.GetVial(strCurrentVial);

                        ISamplePosition nextPosition = null;
                        if (currentPosition != null)
                        {
                            nextPosition = m_instrument.ConfigurationService.GetNextVial(currentPosition);
                        }

                        strNextVial = (nextPosition != null) ? nextPosition.Location : string.Empty;
                        if (string.IsNullOrEmpty(strNextVial))
                        {
                            strNextVial = ValidVial;
                        }
                    }
                }
            }catch
            {
                //Invalid
                strNextVial = ValidVial;
            }

            // 0 is returned on every path, and the outcome is carried only in strNextVial.
            return 0;
        }

        IDictionary<string, TriPlusIIParameterDefinition> ITriPlusIIVirtualInstrument.ReadMethodScript(string methodName, string fileName,
            ref string cycleName, ref string methodDescription)
        {
            try
            {
                // Null is returned if reading fails; cycleName and methodDescription are filled
                // through their ref arguments.
                return m_instrument.ReadMethodScript(methodName, fileName, ref cycleName, ref methodDescription);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        byte[] ITriPlusIIVirtualInstrument.ReadMethodEditorData(string methodName, string fileName,
            ref string cycleName, ref string methodDescription)
        {
            try
            {
                return m_instrument.ReadMethodEditorData(methodName, fileName, ref cycleName, ref methodDescription);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return null;
        }

        /// <summary>
        /// GetRouterServiceAddress
        /// </summary>
        /// <param name="ipAddressList"></param>
        /// <returns></returns>
        string ITriPlusIIVirtualInstrument.GetRouterServiceAddress(List<System.Net.IPAddress> ipAddressList)
        {
            try
            {
                // The address chosen by the instrument is logged. An empty string is returned on
                // failure.
                string rtn = m_instrument.GetRouterServiceAddress(ipAddressList);
                LogUtility.LogMessage("InstID: " + m_instrument.AppEnvironment.InstID +
                    " TriPlusIIVirInstService: ITriPlusIIVirtualInstrument.RouterServiceAddress " + rtn);
                return rtn;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return string.Empty;
        }
        #endregion

        TriPlusIIStatusData ITriPlusIIVirtualInstrument.GetInstStatus()
        {
            TriPlusIIStatusData data = new TriPlusIIStatusData();
            try
            {
                // Instances numbered 2 and up get their number appended to the device name, so
                // instance 2 reads "Name (2)". Instance 1 keeps the plain name.
                if (m_instrument.AppEnvironment.InstanceID >= 2)
                {
                    data.DeviceName = GenericUtilities.GetDeviceName(m_configurationData.TriPlusType) +
                        " (" + m_instrument.AppEnvironment.InstanceID + ")";
                }
                else
                {
                    data.DeviceName = GenericUtilities.GetDeviceName(m_configurationData.TriPlusType);
                }
                // These fields are copied from the instrument's cached data. If one of them
                // throws, the fields filled before it are still returned.
                data.VirInstStatus = m_instrument.TriPlusIIVirInstData.eStatus;
                data.IsAlive = m_instrument.IsAlive;
                data.IsNotInSequenceRun = m_instrument.TriPlusIIVirInstData.SampleInfo.IsNotInSequenceRun;
                data.IsPreviousSampleInjected = m_instrument.TriPlusIIVirInstData.SampleInfo.IsPreviousSampleInjected;
                data.IsPreviousSampleDone = m_instrument.TriPlusIIVirInstData.SampleInfo.IsPreviousSampleDone;
                data.ErrorMessage = m_instrument.TriPlusIIVirInstData.SampleInfo.ErrorMessage;
                data.IsHasErrorInSequenceRun = m_instrument.TriPlusIIVirInstData.SampleInfo.IsHasErrorInSequenceRun;
                data.FirmwareVersion = m_instrument.TriPlusIIVirInstData.Version.FWVersion;
                data.HardwareVersion = m_instrument.TriPlusIIVirInstData.Version.HWVersion;
                data.StatusMessage = m_instrument.TriPlusIIVirInstData.StatusMessage;
                data.LastError = m_instrument.TriPlusIIVirInstData.SampleInfo.LastRunError;
                data.IsRunningBatch = m_instrument.TriPlusIIVirInstData.SampleInfo.IsRunningBatch;
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return data;
        }

        IEnumerable<string> ITriPlusIIVirtualInstrument.GetTrayContainerNames()
        {
            // This delegates to the instrument without a connection check, like the other tray,
            // agitator, status and vial-range members below.
            return m_instrument.GetTrayContainerNames();
        }

        IEnumerable<IModule> ITriPlusIIVirtualInstrument.GetTraysForContainerName(string trayContainerName)
        {
            return m_instrument.GetTraysForContainerName(trayContainerName);
        }

        IModule ITriPlusIIVirtualInstrument.GetAgitatorModule()
        {
            return m_instrument.GetAgitatorModule();
        }

        VirInstStatus2 ITriPlusIIVirtualInstrument.GetStatus2()
        {
            return m_instrument.GetStatus2();
        }

        void ITriPlusIIVirtualInstrument.GetMinMaxVial(ref int min, ref int max)
        {
            m_instrument.GetMinMaxVial(ref min, ref max);
        }



        /// <summary>
        /// AddClientMonitor
        /// </summary>
        /// <param name="name"></param>
        void ITriPlusIIVirtualInstrument.AddClientMonitor(string name, eMonitorType type)
        {
            try
            {
                // Disabled before taking the lock, as in the timer handler, so no check runs while
                // the monitor list changes. The timer is restarted only if monitors are still set
                // up.
                m_timerClientMonitor.Enabled = false;
                lock (m_timerClientMonitor)
                {
                    m_instrument.AddClientMonitor(name, type);

                    if (m_instrument.IsSetupClientMonitor())
                    {
                        m_timerClientMonitor.Enabled = true;
                        m_timerClientMonitor.Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// RemoveClientMonitor
        /// </summary>
        /// <param name="name"></param>
        void ITriPlusIIVirtualInstrument.RemoveClientMonitor(string name, eMonitorType type)
        {
            try
            {
                // Same pattern as AddClientMonitor. Removing the last monitor leaves the timer
                // stopped.
                m_timerClientMonitor.Enabled = false;
                lock (m_timerClientMonitor)
                {
                    m_instrument.RemoveClientMonitor(name, type);

                    if (m_instrument.IsSetupClientMonitor())
                    {
                        m_timerClientMonitor.Enabled = true;
                        m_timerClientMonitor.Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// SetClientAlive
        /// </summary>
        /// <param name="name"></param>
        void ITriPlusIIVirtualInstrument.SetClientAlive(string name)
        {
            try
            {
                // Marks the named client as alive. Exceptions are logged rather than returned to
                // the client.
                m_instrument.SetClientAlive(name);
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        #region Event process of classes

        /// <summary>
        /// m_instrument_SampleInjected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void m_instrument_SampleInjected(object sender, DataEventArgs args)
        {
            try
            {
                // Subscriber exceptions are logged here so they do not propagate back into the
                // instrument manager that raised the event.
                if (m_sampleInjected != null)
                {
                    m_sampleInjected(sender, args);
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public event DataEventHandler SampleInjected
        {
            add{
                // Both events lock on this instance when adding and removing handlers.
                lock (this)
                {
                    m_sampleInjected += value;
                }
            }
            remove{
                lock (this)
                {
                    m_sampleInjected -= value;
                }
            }
        }

        public event DataEventHandler SyringeExchanged
        {
            add
            {
                lock (this)
                {
                    m_syringeExchanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_syringeExchanged -= value;
                }
            }
        }
        #endregion Event process of classes
    }
}
