using System;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using CmHelpers;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    /// <summary>
    /// Implementation of a conductivity channel for the SEB option
    /// </summary>
    internal class SEBConductivityChannel : SEBBaseChannelDevice
    {
        #region private member Variables

        /// <summary>
        /// Reference to the owner device
        /// </summary>
        SEBDevice m_sebDevice;
        
        /// <summary>
        /// To generate audit messages when the first incorrect data package is received and when the measurement is back in range
        /// </summary>
        bool m_validDataPackage;

        /// <summary>
        /// true if the acquisition was started, but not yet stopped
        /// </summary>
        bool m_acquisitionRunning;


        /// <summary>
        /// response time
        /// </summary>
        private IIntProperty m_prop_responseTime;

        #endregion

        #region ctor & methods

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="driver">Reference to the driver</param>
        public SEBConductivityChannel(Driver driver) : base(driver)
        {
            
        }

        /// <summary>
        /// Create conductivity channel
        /// </summary>
        /// <param name="ddk">reference to the ddk object</param>
        /// <param name="device">reference to the owning device</param>
        /// <param name="deviceName">name of the channel</param>
        /// <param name="helpText">help of the channel</param>
        public void Create(IDDK ddk, SEBDevice device, string deviceName, string helpText)
        {
            m_sebDevice = device;
            m_ddk = ddk;

            // The 0 to 1500 range is the same bound used to clamp readings in
            // OnDataPackageReceived.
            ITypeDouble typeVoltage = m_ddk.CreateDouble(0.0, 1500.0, 3);
            UnitConversion UNIT_CONVERSION = new UnitConversion();
            typeVoltage.Unit = UNIT_CONVERSION.PhysUnitName(UnitConversion.PhysUnitEnum.UP_SIEMPERC);

            m_channel = m_ddk.CreateChannel(deviceName, helpText, typeVoltage);
            m_channel.PhysicalQuantity = "conductivity";
            m_channel.NeedsIntegration = false; // ANALOG synonym for SEB
            m_channel.SetOwner(m_driver.Main.Device);
            m_channel.AuditLevel = AuditLevel.SequenceOrInstrument;

            // Both calls need m_channel, so they must come after CreateChannel. CreateFilter must
            // run before any SetFilterTime.
            InitializeChannel();
            CreateFilter();

            // Conductivity response time
            ITypeInt COND_RESPONSE_TIME_TYPE = m_ddk.CreateInt(0, 20);
            COND_RESPONSE_TIME_TYPE.Unit = UNIT_CONVERSION.PhysUnitName(UnitConversion.PhysUnitEnum.UP_SEC);
            COND_RESPONSE_TIME_TYPE.AddNamedValue("Off", 0);
            COND_RESPONSE_TIME_TYPE.AddNamedValue("1", 1);
            COND_RESPONSE_TIME_TYPE.AddNamedValue("2", 2);
            COND_RESPONSE_TIME_TYPE.AddNamedValue("5", 5);
            COND_RESPONSE_TIME_TYPE.AddNamedValue("10", 10);
            COND_RESPONSE_TIME_TYPE.AddNamedValue("20", 20);

            m_prop_responseTime = m_channel.CreateProperty("CondResponseTime", Resources.hidResponseTime, COND_RESPONSE_TIME_TYPE);
            // The default of 1 matches the 1 s response time set in CreateFilter.
            m_prop_responseTime.Update(1);
            m_prop_responseTime.OnSetProperty += On_SetFilterProperty;

            m_channel.AcquisitionOnCommand.OnCommand += On_AcquisitionOn;
            m_channel.AcquisitionOffCommand.OnCommand += On_AcquisitionOff;
            m_channel.OnDataFinished += On_DataFinished;
            m_channel.AcquisitionOnCommand.OnPreflightCommand += OnPreflight_AcquisitionOn;
        }
        
        /// <summary>
        /// Initialize the filter time (no audit)
        /// </summary>
        /// <param name="message">The single number message</param>
        internal void InitializeResponseTime(string message)
        {
            // An empty message, "*" or "-" leaves the current response time unchanged.
            if ((string.IsNullOrEmpty(message)) || (message == "*") || (message == "-"))
            {
                // Nothing to do
            }
            else
            {
                // Updates only the property. Unlike On_SetFilterProperty, it sends nothing to the
                // board and does not re-tune the filter.
                m_prop_responseTime.Update(VWD3000_Main.ParseInt32(message));
            }
        }
        
        /// <summary>
        /// Update the filter time to the board
        /// </summary>
        /// <param name="e">The filter time value</param>
        private void On_SetFilterProperty(SetPropertyEventArgs e)
        {
            var e2 = e as SetIntPropertyEventArgs;
            if (!e2.NewValue.HasValue)
            {
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }
            int newValue = e2.NewValue.Value;
            // The board is told first. If sending throws, the local filter keeps its old settings.
            m_sebDevice.MainDevice.TaskSend("ScRT", newValue);

            SetFilterTime(newValue);
        }

        /// <summary>
        /// Sets the initial acquisition state and signal factor of the channel
        /// </summary>
        public void Connect()
        {
            m_channel.AcquisitionStateProperty.Update(0);
            // The factor 0.001 is the divisor used when scaling points for the channel, both here
            // and in the base class.
            m_channel.SignalFactorProperty.Update(0.001);
        }

        /// <summary>
        /// Called on disconnect
        /// </summary>
        public void Disconnect()
        {
            // Nothing to do
        }

        /// <summary>
        /// Execute the acquisition on command, from Function panel or method
        /// </summary>
        /// <param name="args">parameters of the command</param>
        private void On_AcquisitionOn(CommandEventArgs args)
        {
            // "Startup an acquisition"
            StartAcquisition(args);

            // Set to true so that the first out-of-range reading of the run produces an audit
            // message.
            m_validDataPackage = true;
            m_acquisitionRunning = true;
            // args is dereferenced here, although StartAcquisition itself tolerates null.
            m_driver.Comm.StartChannel(args.RetentionTime, this);

            // Resets the limit used by OutputLimitedAuditMessage for this run.
            m_sebDevice.ResetAuditMessageCount();
        }
        
        /// <summary>
        /// Preflight "acquisition on" command if we are in Ready or PreExec mode
        /// </summary>
        /// <param name="args"></param>
        void OnPreflight_AcquisitionOn(CommandEventArgs args)
        {
            // The availability check runs only for ready and pre-execution checks.
            if (args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck)
            {
                // First use of the 'current' cond channel: check that conductivity is available
                m_sebDevice.CheckCondAquirable(m_channel);
            }
        }

        /// <summary>
        /// Gets called when acquisition of data is stopped by a method or function panel command.
        /// </summary>
        private void On_AcquisitionOff(CommandEventArgs e)
        {
            // Nothing to do
        }
        
        /// <summary>
        /// Gets called when data acquisition has finished on the channel.
        /// </summary>
        /// <param name="e"></param>
        private void On_DataFinished(DataFinishedEventArgs e)
        {
            m_driver.Comm.StopChannel(this);
        }
        
#endregion

        #region Incoming data and notifications
        

        /// <summary>
        /// Incoming data package
        /// </summary>
        /// <param name="timestampMilliSeconds">Measurement timestamp</param>
        /// <param name="condValueSiemens">Measurement value in S</param>
        internal void OnDataPackageReceived(int timestampMilliSeconds, double condValueSiemens)
        {
            // Divides by 0.001. For example, 0.25 becomes 250, which is then compared against the
            // 0 to 1500 channel range.
            double conductance = condValueSiemens / 0.001;
            if (conductance < 0)
            {
                // Measured conductance below valid range
                if (m_validDataPackage)
                {
                    string message = string.Format(SensorExpansionBoard.Resources.ErrorConductivityOutsideRange, conductance, 0.0, 1500.0);
                    m_sebDevice.OutputLimitedAuditMessage(AuditLevel.Error, message);
                }
                m_validDataPackage = false;
                conductance = 0.0;
            }
            else if (conductance > 1500.0)
            {
                // Measured conductance above valid range
                if (m_validDataPackage)
                {
                    string message = string.Format(SensorExpansionBoard.Resources.ErrorConductivityOutsideRange, conductance, 0.0, 1500.0);
                    m_sebDevice.OutputLimitedAuditMessage(AuditLevel.Error, message);
                }
                m_validDataPackage = false;
                conductance = 1500.0;
            }
            else
            {
                // Measured conductance within valid range
                m_validDataPackage = true;
            }

            // Multiplied in long arithmetic so large timestamps do not overflow int. For example,
            // 1500 becomes 1,500,000,000.
            long microSeconds = timestampMilliSeconds * 1000L * 1000L;
            // The cast truncates toward zero. With a factor of 0.001, 250 becomes 250000.
            m_channel.UpdateDataEx(new DataPointInt64(microSeconds, (long)(conductance / (double)m_channel.SignalFactorProperty.Value)));
        }
        

        /// <summary>
        /// Check if this channel is within an acquisition
        /// </summary>
        /// <returns>true if the channel is within an acquisition, false otherwise</returns>
        internal bool IsAcquisitionRunning()
        {
            AcquisitionState acquisitionState;

            // With no acquisition state, the channel is treated as not acquiring.
            if (m_channel.AcquisitionStateProperty.Value.HasValue)
            {
                acquisitionState = (AcquisitionState)m_channel.AcquisitionStateProperty.Value.Value;
            }
            else
            {
                return false;
            }

            // Probably On_AcquisitionOn was executed before On_Connect caused the active -> channel busy, downloaded state transition
            return m_acquisitionRunning && ((acquisitionState == AcquisitionState.Acquiring) ||
                /* consider data processing to be part of the acquisition */
                                            (acquisitionState == AcquisitionState.Busy) ||
                                            (acquisitionState == AcquisitionState.Downloaded));
        }

        /// <summary>
        /// 1) Generate audit message. Finishes the channel. The direction for the alarm
        ///    is Notify is sufficient (opposed to Shutdown).
        /// 2) Notify connection loss.
        /// </summary>
        internal void BoardConnectionLostNotification()
        {
            // All exceptions are swallowed so the notifying thread keeps running.
            try
            {
                if (IsAcquisitionRunning())
                {
                    // Cleared first so that repeated notifications do nothing, since
                    // IsAcquisitionRunning then returns false.
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Error, SensorExpansionBoard.Resources.WarningBoardConnectionLost);
                    m_channel.AuditMessage(AuditLevel.Error, SensorExpansionBoard.Resources.ErrorAcquisitionStopped);
                    m_driver.Comm.StopChannel(this);
                    // Finishes the channel's data after the communication side has stopped
                    // delivering for it.
                    m_channel.NoMoreData();
                    // Let initialization handled by On_AcquisitionOn
                }
            }
            catch
            {
                // To protect the caller thread
            }
        }

        /// <summary>
        /// Notify conductivity value connection loss
        /// </summary>
        internal void CondConnectionLostNotification()
        {
            try
            {
                if (IsAcquisitionRunning())
                {
                    // Same shutdown sequence as the board notification, with only the first
                    // message text changed.
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Error, SensorExpansionBoard.Resources.WarningCondConnectionLost);
                    m_channel.AuditMessage(AuditLevel.Error, SensorExpansionBoard.Resources.ErrorAcquisitionStopped);
                    m_driver.Comm.StopChannel(this);
                    m_channel.NoMoreData();
                    // Do not handle initialization, assume that we get OnAcquisitionOn
                }
            }
            catch
            {
                // To protect the caller thread
            }
        }

        /// <summary>
        /// Terminate the current data acquisition
        /// </summary>
        /// <param name="message">audit message to be added</param>
        internal void AbortAcquisitionNotification(string message)
        {
            try
            {
                if (IsAcquisitionRunning())
                {
                    // Same shutdown sequence, with the message supplied by the caller.
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Error, message);
                    m_channel.AuditMessage(AuditLevel.Error, SensorExpansionBoard.Resources.ErrorAcquisitionStopped);
                    m_driver.Comm.StopChannel(this);
                    m_channel.NoMoreData();
                    // Do not handle initialization, assume that we get OnAcquisitionOn
                }
            }
            catch
            {
                // To protect the caller thread
            }
        }


        #endregion
    }
}
