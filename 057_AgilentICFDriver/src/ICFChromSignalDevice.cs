/*
 * Wraps one Chromeleon IChannel and routes acquisition events and signal data for it. The
 * constructor subscribes to the channel's events for acquisition on and off (preflight and
 * command), run transfer and data finished. It also decides whether the channel needs integration.
 * The preflight handlers write audit warnings or aborts when the acquisition timing or the
 * available signal infos do not fit the run. During a manual run, PushMonitorSignalData turns
 * monitor samples into data points offset in milliseconds and forwards them through UpdateDataEx.
 * An acceptance flag and a first-point time, guarded by a lock on the instance, are set at run
 * transfer and cleared when data finishes.
 */
using System;
using Agilent.InstrumentControl.Interface;
using Agilent.InstrumentControl.Framework;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Manage all interactions with the IChannel
    /// </summary>
    internal class ICFChromSignalDevice : IUpdateDataSink, IAuditTrailProcessor
    {
        ICFDriver m_driver;
        IChannel m_device;
        /// <summary>
        /// True only after a manual run containing this channel's AcquisitionOn step is
        /// transferred; while it is false, PushMonitorSignalData drops all incoming data.
        /// </summary>
        bool m_acceptManualAcquisitionData;
        IICSignalInfo m_signalInfoAux;
        IICSignalInfo m_signalInfoChm;
        IICMonitorSignalInfo m_signalInfoMon;
        /// <summary>
        /// Millisecond time of the first monitor point pushed since the last reset; later points
        /// are stored relative to it, so each run's data starts at 0.
        /// </summary>
        double? m_firstDpTimeMs;
        /// <summary>
        /// Extra factor multiplied into every monitor value together with the axis scale factor.
        /// </summary>
        double m_userFactor;

        public ICFChromSignalDevice(
            ICFDriver driver,
            IChannel device,
            IICSignalInfo signalInfoAux,
            IICSignalInfo signalInfoChm,
            IICMonitorSignalInfo signalInfoMon,
            string chmaux_SignalID,
            double userFactor)
        {
            m_driver = driver;
            m_device = device;
            m_signalInfoMon = signalInfoMon;
            m_signalInfoAux = signalInfoAux;
            m_signalInfoChm = signalInfoChm;
            m_userFactor = userFactor;

            // Handlers are attached once here and never detached, so they live as long as the
            // channel keeps this object.
            m_device.AcquisitionOnCommand.OnCommand += new CommandEventHandler(AcquisitionOnCommand_OnCommand);
            m_device.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(AcquisitionOnCommand_OnPreflightCommand);
            m_device.AcquisitionOffCommand.OnCommand += new CommandEventHandler(AcquisitionOffCommand_OnCommand);
            m_device.AcquisitionOffCommand.OnPreflightCommand += new CommandEventHandler(AcquisitionOffCommand_OnPreflightCommand);
            m_device.OnTransferPreflightToRun += new PreflightEventHandler(OnTransferPreflightToRun);
            m_device.OnDataFinished += new DataFinishedEventHandler(OnDataFinished);

            // The signal ID string is stored on the channel.
            m_device.StoreAdditionalInformation(chmaux_SignalID);
            // An auxiliary signal is never integrated; otherwise the chromatographic signal's
            // IsIntegrable decides, so signalInfoChm must be non-null whenever signalInfoAux is
            // null.
            if (signalInfoAux != null)
            {
                m_device.NeedsIntegration = false;
            }
            else
            {
                m_device.NeedsIntegration = signalInfoChm.IsIntegrable;
            }
        }

        internal IICSignalInfo SignalInfoChm()
        {
            return m_signalInfoChm;
        }

        /// <summary>
        /// Ends acceptance of manual data and forgets the first-point time, so the next accepted
        /// run starts again at zero.
        /// </summary>
        private void OnDataFinished(DataFinishedEventArgs args)
        {
            lock(this)
            {
                m_acceptManualAcquisitionData = false;
                m_firstDpTimeMs = null;
            }
        }

        /// <summary>
        /// Scans the transferred program for a command step that calls this channel's AcquisitionOn
        /// command. A manual run enables monitor data acceptance and a sample run disables it; both
        /// reset the first-point time. A run without such a step leaves the state as it was.
        /// </summary>
        private void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            lock (this)
            {
                foreach (IProgramStep step in args.RunContext.ProgramSteps)
                {
                    ICommandStep commandStep = step as ICommandStep;
                    if (commandStep != null && commandStep.Command == m_device.AcquisitionOnCommand)
                    {
                        if (args.RunContext.IsManual)
                        {
                            m_acceptManualAcquisitionData = true;
                            m_firstDpTimeMs = null;
                        }
                        else if (args.RunContext.IsSample)
                        {
                            m_acceptManualAcquisitionData = false;
                            m_firstDpTimeMs = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A sample run whose AcquisitionOn is at any time other than 0 (compared in hundredths of
        /// a second) gets a warning. The warning is issued even during a semantic check.
        /// </summary>
        private void AcquisitionOnCommand_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RunContext.IsSample && args.RetentionTime.HundredthSeconds != 0)
            {
                m_device.AuditMessage(AuditLevel.Warning,
                    string.Format(Resources.WARN_WrongAcqOnTime, m_device.Name));
            }

            // Semantic checks stop here. Full preflights go on to abort a manual run with no
            // monitor signal, or a sample run with neither an auxiliary nor a chromatographic
            // signal.
            if (args.RunContext.IsSemanticCheck) return;
            if (args.RunContext.IsManual)
            {
                if (m_signalInfoMon == null)
                {
                    m_device.AuditMessage(AuditLevel.Abort, Resources.ERR_ChannelNotAvailableForManAcq);
                }
            }
            else if (args.RunContext.IsSample)
            {
                if (m_signalInfoAux == null && m_signalInfoChm == null)
                {
                    m_device.AuditMessage(AuditLevel.Abort, Resources.ERR_ChannelNotAvailableForPgmAcq);
                }
            }
        }

        /// <summary>
        /// Compares the AcquisitionOff time in minutes with the stop time the driver derives from
        /// the method for this device. Any difference warns, even a fractional one: an expected
        /// time of 10 against an AcquisitionOff at 10.5 triggers it. When no stop time is found,
        /// nothing is checked.
        /// </summary>
        private void AcquisitionOffCommand_OnPreflightCommand(CommandEventArgs args)
        {
            double? stopTime = m_driver.StopTimeFromMethod(args.RunContext, DeviceID());
            if ( stopTime != null && args.RetentionTime.Minutes != stopTime.Value )
            {
                string strMessage = string.Format(Resources.WARN_WrongAcqOffTime, stopTime.Value, DisplayName(), m_device.Name);
                m_device.AuditMessage(AuditLevel.Warning, strMessage);
            }
        }

        /// <summary>
        /// Takes the source device ID from the first non-null signal info, in the order auxiliary,
        /// chromatographic, monitor. Returns an empty string when none is set.
        /// </summary>
        private string DeviceID()
        { 
            if( m_signalInfoAux != null)
            {
                return m_signalInfoAux.SignalSource.DeviceID;
            }
            else if (m_signalInfoChm != null)
            {
                return m_signalInfoChm.SignalSource.DeviceID;
            }
            else if( m_signalInfoMon != null)
            {
                return m_signalInfoMon.SignalSource.DeviceID;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a temporary config from the driver's ICF configuration and reads this device's
        /// DisplayName value from it. The using block disposes the config after the read.
        /// </summary>
        private string DisplayName()
        {
            using (IICConfig config = new Config())
            {
                config.Configuration = m_driver.ICFConfiguration;
                return m_driver.ParseConfigValueAsString(config, DeviceID(), "DisplayName");
            }
        }

        /// <summary>
        /// Subscribed in the constructor but empty; all work happens in the preflight, transfer and
        /// data-finished handlers.
        /// </summary>
        private void AcquisitionOnCommand_OnCommand(CommandEventArgs args)
        {
        }

        private void AcquisitionOffCommand_OnCommand(CommandEventArgs args)
        {
        }

        /// <summary>
        /// Entry point for monitor data; the lock makes the flag check, the first-point update and
        /// the forwarding atomic against the run transfer and data-finished handlers.
        /// </summary>
        public void PushMonitorSignalData(IICMonitorSignalData data)
        {
            lock (this)
            {
                if (!m_acceptManualAcquisitionData)
                {
                    return;
                }

                // make a data point array that is 1kHz, do not apply the peak detector because
                // it said requests for values 0.5 seconds apart would be interpolated in UpdateDataEx.
                // Then you would get values with 0.5s time stamps when the cell updated
                DataPointEx[] dpExs = new DataPointEx[data.YData.Length];
                for (int i = 0; i < data.YData.Length; i++)
                {
                    // Example: scaled times of 2.5 and 2.6 become 2500 and 2600 ms, and the first
                    // sets m_firstDpTimeMs, so the stored times are 0 and 100. A raw Y of 10 with
                    // a Y scale of 0.5 and a user factor of 2 is stored as 10.
                    double timeSinceRunStart = data.XData[i] * m_signalInfoMon.XAxisScaleFactor;
                    double signalValue = data.YData[i] * m_signalInfoMon.YAxisScaleFactor * UserFactor;
                    double signalValueEU = signalValue / SignalFactor;

                    double interval = 1000 * timeSinceRunStart;
                    if (!m_firstDpTimeMs.HasValue)
                    {
                        m_firstDpTimeMs = interval;
                    }
                    dpExs[i] = new DataPointEx(interval - m_firstDpTimeMs.Value, signalValue);
                }

                // The points are forwarded while the lock is still held.
                UpdateDataEx(dpExs);
            }
        }
 
        public IChannel AsIChannel()
        {
            return m_device;
        }

        /// <summary>
        /// Each ID property returns an empty string when its signal info is absent.
        /// </summary>
        public string AuxID
        {
            get
            {
                if( m_signalInfoAux != null )
                {
                    return m_signalInfoAux.ID;
                }
                return string.Empty;
            }
        }

        public string ChmID
        {
            get
            {
                if (m_signalInfoChm != null)
                {
                    return m_signalInfoChm.ID;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Asks the driver for the peak detector that belongs to the chromatographic signal ID.
        /// </summary>
        public string PeakDetectorID
        {
            get
            {
                if (m_signalInfoChm != null)
                {
                    return m_driver.FindPeakDetectorIDForSignalID(m_signalInfoChm.ID);
                }
                return string.Empty;
            }
        }

        public string MonID
        {
            get
            {
                if( m_signalInfoMon != null )
                {
                    return m_signalInfoMon.ID;
                }
                return string.Empty;
            }
        }
 
        /// <summary>
        /// Read from the channel's SignalFactor property on every access rather than cached.
        /// </summary>
        public double SignalFactor 
        { 
            get { return m_device.SignalFactorProperty.Value.Value; } 
        }

        public double UserFactor
        {
            get { return m_userFactor; }
        }

        /// <summary>
        /// Writes a warning naming the run ID into the channel's audit trail.
        /// </summary>
        public void UnexpectedData(string runID)
        {
            string msg = string.Format(Resources.WARN_UnexpectedData, runID);
            m_device.AuditMessage(AuditLevel.Warning, msg);
        }

        public void UpdateData(bool autozero, int timestamp, int[] data)
        {
            throw new NotSupportedException(); // should never get called by controller
        }

        /// <summary>
        /// Both monitor data and other callers go through here into the channel; any exception from
        /// the channel is swallowed, so the caller carries on.
        /// </summary>
        public void UpdateDataEx(DataPointEx[] data)
        {
            try
            {
                m_device.UpdateDataEx(data);
            }
            catch
            {
                // catch the exception (if any) thrown by UpdateDataEx
                // ignore because the channel probably is not acquiring
            }

        }

        public void UpdateData(IICSignalInfo info, IICSpectrumData spectrumData)
        {
            throw new NotSupportedException(); // should be never be called by controller
        }

        /// <summary>
        /// Ends the channel's data and records that in the audit trail.
        /// </summary>
        public void NoMoreData()
        {
            m_device.NoMoreData();
            ReportLine("IChannel NoMoreData called");
        }

        public void ReportLine(string line)
        {
            m_device.AuditMessage(AuditLevel.Message, line);
        }
        #region IAuditTrailProcessor
        /// <summary>
        /// Every audit trail member forwards its arguments unchanged to the channel.
        /// </summary>
        public void AuditGradientStart(
            RetentionTime time,
            AuditLevel auditLevel,
            string propertyName,
            RetentionTime duration,
            double start,
            double end,
            string unit,
            int digits,
            GradientCurve curve)
        {
            m_device.AuditGradientStart(time, auditLevel, propertyName, duration, start, end, unit, digits, curve);
        }
        public void AuditMessage(AuditLevel auditLevel, string messageText)
        {
            m_device.AuditMessage(auditLevel, messageText);
        }
        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, int value)
        {
            m_device.AuditSetProperty(time, auditLevel, propertyName, value);
        }
        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, string value)
        {
            m_device.AuditSetProperty(time, auditLevel, propertyName, value);
        }
        public void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, double value, string unit, int digits)
        {
            m_device.AuditSetProperty(time, auditLevel, propertyName, value, unit, digits);
        }
        public void WriteTubeInformation(
            int? fractionID, string fractionPosition, double? fractionVolume,
            double? maximumVolume, double? fractionStartTime, double? fractionEndTime,
            FractionTriggerReason fractionStartReason, FractionTriggerReason fractionEndReason,
            PeakDetectorFractionInfo[] peakDetectorInfos)
        {
            m_device.WriteTubeInformation(
            fractionID, fractionPosition, fractionVolume,
            maximumVolume, fractionStartTime, fractionEndTime,
            fractionStartReason, fractionEndReason,
            peakDetectorInfos);
        }
        #endregion
    }
}
