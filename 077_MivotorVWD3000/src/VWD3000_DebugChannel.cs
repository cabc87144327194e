/*
 * Wraps one detector data channel of the instrument. Create registers the channel with fixed
 * timing settings, acquisition handlers, and a running-average property with a clear command, all
 * owned by the main device. Create must run before Connect or any acquisition, because every later
 * member reaches the channel through Device. Acquisition On resets the average and hands this
 * object to Driver.Comm.StartChannel. StorePoint is the entry for each sample: it folds the raw
 * value into the average and forwards a rescaled point to the channel. When the data system
 * reports data finished, the channel is passed back to Driver.Comm to stop.
 */
using System;
using System.Timers;
using CmHelpers;
using Mivotor.VWD3000.Properties;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.VWD3000
{
    //=======================================================================
    //=======================================================================
    internal class VWD3000_DebugChannel
    {
        //=======================================================================
        //=======================================================================
        public VWD3000_DebugChannel(Driver driver)
        {
            // remember the components
            m_driver = driver;
        }
        //=======================================================================
        //=======================================================================
        public void Create(IDDK ddk, string deviceName, string signalUnit, string helpText, double signalFactor, uint channel_id, string quantity, AuditLevel level)
        {
            // The signal is declared as an integer type. Its real-valued scale comes from
            // m_signalFactor, which is kept alongside it and used in Connect and StorePoint.
            m_signalType = ddk.CreateInt(-1, 1);
            m_signalType.Unit = signalUnit;
            m_signalFactor = signalFactor;

            // The help text given here also decides, further down, which name the average property
            // gets.
            m_dev = ddk.CreateChannel(deviceName, helpText, m_signalType);
            m_dev.NeedsIntegration = false;
            m_dev.PhysicalQuantity = quantity;
            m_dev.SetOwner(Driver.Main.Device);

            //is it cell or sample?
            if (channel_id == 1)
                m_dev.CreateNoiseDriftCalculator(0.10, 3, 0.03, 2, 2, 0.8, 20, 1);

            m_dev.AuditLevel = level;

            // Minimum and maximum are pinned to the same value and writing is disabled, so the
            // time step factor stays 1 and the divisor stays 10 whatever a user or method tries to
            // set.
            Device.TimeStepFactorProperty.DataType.Minimum = 1;
            Device.TimeStepFactorProperty.DataType.Maximum = 1;
            Device.TimeStepFactorProperty.Writeable = false;
            Device.TimeStepDivisorProperty.DataType.Minimum = 10;
            Device.TimeStepDivisorProperty.DataType.Maximum = 10;
            Device.TimeStepDivisorProperty.Writeable = false;


            // Handlers are attached only here, so acquisition commands reach this object only
            // after Create. Both preflight handlers are empty.
            Device.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
            Device.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOn);
            Device.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
            Device.AcquisitionOffCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOff);
            Device.OnDataFinished += new DataFinishedEventHandler(On_DataFinished);

            ITypeDouble U = ddk.CreateDouble(-21.47483648, 21.47483647, 8);
            U.Unit = signalUnit;

			// The reference help text gives AverageR, the measurement help text gives AverageM,
			// and any other text gives AverageD. Channels created with these different texts
			// therefore do not clash on the property name.
			if (helpText == Mivotor.VWD3000.Properties.Resources.hidReference)
                m_prop_Average = Device.CreateProperty("AverageR", Mivotor.VWD3000.Properties.Resources.hidAverage, U);
			else if (helpText == Mivotor.VWD3000.Properties.Resources.hidMeasurement)
                m_prop_Average = Device.CreateProperty("AverageM", Mivotor.VWD3000.Properties.Resources.hidAverage, U);
			else
                m_prop_Average = Device.CreateProperty("AverageD", Mivotor.VWD3000.Properties.Resources.hidAverage, U);

            m_prop_Average.AuditLevel = AuditLevel.NoAuditTrail;
            // Only channel 1 publishes the average property and the clear command in the symbol
            // table. Other channels still create both but keep them hidden.
            m_prop_Average.ExcludeFromSymbolTable = (channel_id != 1);

            m_cmd_AverageClear = Device.CreateCommand("AverageClear", Mivotor.VWD3000.Properties.Resources.hid_Average_Clear);
            m_cmd_AverageClear.OnCommand += new CommandEventHandler(On_AverageClear);
            m_cmd_AverageClear.AuditLevel = AuditLevel.NoAuditTrail;
            m_cmd_AverageClear.ExcludeFromSymbolTable = (channel_id != 1);

        }
        //=======================================================================
        //
        //=======================================================================
        public void Connect()
        {
            // update connection related symbols
            Device.SignalFactorProperty.Update(m_signalFactor);
            // The signal factor symbol starts equal to m_signalFactor, so the ratio in StorePoint
            // is 1 until that symbol changes. State 0 makes isAcqRunning report false.
            Device.AcquisitionStateProperty.Update(0);
        }
        //=======================================================================
        //
        //=======================================================================
        public void Disconnect()
        {
        }

        //=======================================================================
        //
        //=======================================================================
        void On_AverageClear(CommandEventArgs e)
        {
            // The display shows zero at once. The next StorePoint restarts the mean from that
            // single point.
            m_prop_Average.Update(0.00);
            m_AverageSum = 0;
            m_AverageNum = 0;
        }

        //=======================================================================
        //
        //=======================================================================
        void On_AcquisitionOn(CommandEventArgs e)
        {
            // The average restarts before streaming begins, so the mean covers only this run's
            // points.
            m_prop_Average.Update(0.00);
            m_AverageSum = 0;
            m_AverageNum = 0;
            Driver.Comm.StartChannel(e.RetentionTime, this);
		}

        //=======================================================================
        //
        //=======================================================================
        void On_AcquisitionOff(CommandEventArgs e)
        {
        }

        //=======================================================================
        //
        //=======================================================================
        void On_DataFinished(DataFinishedEventArgs e)
        {
            // Stopping is tied to data finished rather than to the Acquisition Off command, whose
            // handler does nothing.
            Driver.Comm.StopChannel(this);
            
        }

        //=======================================================================
        //
        //=======================================================================
        void OnPreflight_AcquisitionOn(CommandEventArgs e)
        {
        }

        //=======================================================================
        //
        //=======================================================================
        void OnPreflight_AcquisitionOff(CommandEventArgs e)
        {
        }

        //=======================================================================
        //
        //=======================================================================
        internal void StorePoint(int timeStampMs, Int64 chlData)
        {
		    // Example: raw samples 10, 20 and 30 give sums 10, 30 and 60 over counts 1, 2 and 3,
		    // so the average shows 10, 15, then 20. The average uses the raw value, not the
		    // rescaled one.
		    double dChlData = chlData;
            m_AverageSum += dChlData;
            m_AverageNum++;
            m_prop_Average.Update(m_AverageSum/m_AverageNum);
            // The millisecond timestamp is multiplied by 1,000,000, so 250 ms becomes 250,000,000.
            // The value is scaled by m_signalFactor over the current signal factor symbol and
            // truncated to Int64. Example: raw 500 with factor 0.001 and symbol 0.002 gives 250.
            m_data[0] = new DataPointInt64((Int64)timeStampMs * 1000 * 1000, (Int64)(dChlData * m_signalFactor / (double)Device.SignalFactorProperty.Value));
            if ((!double.IsNaN(m_data[0].Data))&&(!double.IsInfinity(m_data[0].Data)))
                Device.UpdateDataEx(m_data);
		}
        //=======================================================================
        //
        //=======================================================================
        internal bool isAcqRunning()
        {
            // Any non-zero acquisition state counts as running. Connect sets the state to 0.
            return (Device.AcquisitionStateProperty.Value.Value != 0) ? true : false;
        }
        // ===============================================================================
        // public properties
        // ===============================================================================
        internal IChannel Device { get { return m_dev; } }
        internal Driver Driver { get { return m_driver; } }

        // ===============================================================================
        // data members
        // ===============================================================================
        private IChannel m_dev = null;
        private Driver m_driver = null;
        private double m_signalFactor;
        private ITypeInt m_signalType;
        IDoubleProperty m_prop_Average;
        ICommand m_cmd_AverageClear;
        /// <summary>
        /// The sum and count behind the running average. The clear command and every acquisition
        /// start reset both together.
        /// </summary>
        private double m_AverageSum;
        private Int64 m_AverageNum;
        /// <summary>
        /// One-element buffer that StorePoint reuses for every sample it sends to UpdateDataEx, so
        /// no new array is made per point.
        /// </summary>
        private DataPointInt64[] m_data = new DataPointInt64[1];
    }
}
