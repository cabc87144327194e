using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.SensorExpansionBoard;

namespace Mivotor.VWD3000
{
    //
    // temperature channel of the sensor expansion board
    //
    internal class SEBTemperatureChannel : SEBBaseChannelDevice
    {
        private SEBDevice m_sebDevice;
        private bool m_acquisitionRunning;

        public SEBTemperatureChannel(Driver driver) : base(driver) {}

        //
        // create this channel
        //
        public void Create(IDDK ddk, SEBDevice device, string deviceName, string helpText, bool isPHSensor)
        {
            // store needed parameters
            m_sebDevice = device;
            m_ddk = ddk;

            // create data format
            ITypeDouble type = m_ddk.CreateDouble(-30, 120, 1);
            UnitConversion unitConversion = new UnitConversion();
            type.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.DEGREE_CELSIUS);

            // create the channel object
            m_channel = m_ddk.CreateChannel(deviceName, helpText, type);
            // Temperature is a monitoring trace and is not integrated as a chromatogram.
            m_channel.NeedsIntegration = false;

	        m_channel.PhysicalQuantity = "Temperature";

            m_channel.SetOwner(m_driver.Main.Device);
            m_channel.AuditLevel = AuditLevel.CommandsAndStateChanges;

            // Initialize channel object
            InitializeChannel();

            m_channel.AcquisitionOnCommand.OnCommand += On_AcquisitionOn;
            m_channel.AcquisitionOffCommand.OnCommand += On_AcquisitionOff;
            m_channel.OnDataFinished += On_DataFinished;

            // attach different pre-flight command callback
            if (isPHSensor)
            {
                m_channel.AcquisitionOnCommand.OnPreflightCommand += OnPreflight_AcquisitionOnpH;
            }
            else
            {
                m_channel.AcquisitionOnCommand.OnPreflightCommand += OnPreflight_AcquisitionOnCond;
            }
        }


        //
        // connect this channel
        //
        public void Connect()
        {
            // Every connect starts with acquisition off, so IsAcquisitionRunning reports false
            // until the On command runs.
            m_channel.AcquisitionStateProperty.Update((int)AcquisitionState.off);
            m_channel.SignalFactorProperty.Update(0.01);
        }


        //
        // disconnect this channel
        //
        public void Disconnect() {}



        //
        // executed by On-Command of channel
        //
        private void On_AcquisitionOn(CommandEventArgs args)
        {
            StartAcquisition(args);

            // The flag is set only after StartAcquisition, so data and stop notifications are
            // ignored until the channel is actually started.
            m_acquisitionRunning = true;
            m_driver.Comm.StartChannel(args.RetentionTime, this);
            // Each run starts with a fresh audit message count on the board device.
            m_sebDevice.ResetAuditMessageCount();
        }


        //
        // pre-flight check only for pH-Sensor: check sample rate vs. ADC configuration possibility
        //
        private void OnPreflight_AcquisitionOnpH(CommandEventArgs args)
        {
            // Acquirability is checked only during the ready check and the pre-execution check,
            // not on other preflight passes.
            if (args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck)
            {
                m_sebDevice.CheckpHTemperatureAquirable(m_channel);
            }
        }


        //
        // pre-flight check only for conductivity sensor: check sample rate vs. ADC configuration possibility
        //
        private void OnPreflight_AcquisitionOnCond(CommandEventArgs args)
        {
            if (args.RunContext.IsReadyCheck || args.RunContext.IsPreExecCheck)
            {
                m_sebDevice.CheckCondTemperatureAquirable(m_channel);
            }
        }


        //
        // executed by Off-Command of channel
        //
        private void On_AcquisitionOff(CommandEventArgs e) {}


        //
        // executed by DataFinished-Event of channel
        //
        private void On_DataFinished(DataFinishedEventArgs e)
        {
            // The stream is stopped when the channel reports its data finished;
            // m_acquisitionRunning is not cleared here.
            m_driver.Comm.StopChannel(this);
        }

        
        //
        // check whether acquisition is running
        //
        internal bool IsAcquisitionRunning()
        {
            AcquisitionState acquisitionState;

            // No acquisition state has been set yet, for example before Connect, so treat it as
            // not running.
            if (!m_channel.AcquisitionStateProperty.Value.HasValue)
            {
                return false;
            }

            acquisitionState = (AcquisitionState)m_channel.AcquisitionStateProperty.Value.Value;

            // Both the local flag and the channel state must agree. The flag is cleared by the
            // connection-lost handlers before the channel state changes, so it blocks a second
            // stop while the state still reads running.
            return m_acquisitionRunning && (
                       acquisitionState == AcquisitionState.pending ||
                       acquisitionState == AcquisitionState.starting ||
                       acquisitionState == AcquisitionState.running
                       );
        }


        //
        // notify about board connection lost (may be called by a different thread!)
        //
        internal void BoardConnectionLostNotification()
        {
            try
            {
                if (IsAcquisitionRunning())
                {
                    // Clear the flag first so a second notification arriving on another thread
                    // sees no running acquisition and does not stop the channel twice.
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Message, Resources.WarningBoardConnectionLost);
                    m_channel.AuditMessage(AuditLevel.Message, Resources.ErrorAcquisitionStopped);
                    // Stop the communication stream before NoMoreData so no further package is
                    // sent to a channel that has been finished.
                    m_driver.Comm.StopChannel(this);
                    m_channel.NoMoreData();
                }
            }
            catch
            {
            }
        }


        //
        // notify about pH connection lost (may be called by a different thread!)
        //
        internal void pHSensorConnectionLostNotification()
        {
            try
            {
                if (IsAcquisitionRunning())
                {
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Message, Resources.WarningpHConnectionLost);
                    m_channel.AuditMessage(AuditLevel.Message, Resources.ErrorAcquisitionStopped);
                    m_driver.Comm.StopChannel(this);
                    m_channel.NoMoreData();
                }
            }
            catch
            {
            }
        }


        //
        // notify about conductivity connection lost (may be called by a different thread!)
        //
        internal void CondConnectionLostNotification()
        {
            try
            {
                if (IsAcquisitionRunning())
                {
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Message, Resources.WarningCondConnectionLost);
                    m_channel.AuditMessage(AuditLevel.Message, Resources.ErrorAcquisitionStopped);
                    m_driver.Comm.StopChannel(this);
                    m_channel.NoMoreData();
                }
            }
            catch
            {
            }
        }


        //
        // notify about failure after command was executed (may be called by a different thread!)
        //
        internal void AbortAcquisitionNotification(string message)
        {
            try
            {
                if (IsAcquisitionRunning())
                {
                    // Same stop sequence as the connection-lost handlers, but the first audit line
                    // carries the caller's message.
                    m_acquisitionRunning = false;
                    m_channel.AuditMessage(AuditLevel.Message, message);
                    m_channel.AuditMessage(AuditLevel.Message, Resources.ErrorAcquisitionStopped);
                    m_driver.Comm.StopChannel(this);
                    m_channel.NoMoreData();
                }
            }
            catch
            {
            }
        }


        //
        // called by sample timer the right moment to send temperature data to the chromelon channel
        //
        internal void OnDataPackageReceived(int timestamp, double temperature_Kelvin)
        {
            double temperature_Celcius;

            // Packages arriving after a stop or a lost connection are dropped here, so no data
            // reaches the channel once NoMoreData has been sent.
            if (IsAcquisitionRunning())
            {
                // Readings arrive in Kelvin but the channel type is in degrees Celsius, so
                // subtract 273.15; for example, 298.15 K becomes 25.0 °C.
                temperature_Celcius = temperature_Kelvin - 273.15;

                Send10HzMeasurementData(timestamp, temperature_Celcius);
            }
        }
    }
}
