/*
 * Adapts a photodiode-array channel into a data sink for spectrum data. The constructor sets the
 * channel's time step (factor 1, divisor 10), caches the channel's signal factor and fixes the
 * user factor at 1. It also checks the AcquisitionOn timing at preflight. The driver converts each
 * incoming scan into equidistant integers, which are passed to the channel with the scan's run
 * time in milliseconds. Per-point UpdateDataEx is not supported.
 */
using System;
using Agilent.InstrumentControl.Interface;
using Agilent.InstrumentControl.Framework;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    internal class ICFSpectrumSignalForDADDevice : IUpdateDataSink 
    {
        ICFDriver m_driver;
        IPDAChannel m_device;
        IICSpectrumSignalInfo m_signalInfo;
        double m_signalFactor;
        double m_userFactor;

        public ICFSpectrumSignalForDADDevice(
            ICFDriver driver,
            IPDAChannel device,
            IICSpectrumSignalInfo signalInfo)
        {
            m_driver = driver;
            m_device = device;
            m_signalInfo = signalInfo;
            m_device.TimeStepFactorProperty.Update(1);
            m_device.TimeStepDivisorProperty.Update(10);
            // Cached once here, so later changes to the channel's property are not seen by
            // SignalFactor.
            m_signalFactor = m_device.SignalFactorProperty.Value.Value;
            m_userFactor = 1;

            m_device.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(AcquisitionOnCommand_OnPreflightCommand);

            m_device.StoreAdditionalInformation(signalInfo.ID);
        }

        /// <summary>
        /// An AcquisitionOn at any time other than 0 is logged as an error, whatever the run type.
        /// </summary>
        private void AcquisitionOnCommand_OnPreflightCommand(CommandEventArgs args)
        {
            if (args.RetentionTime.HundredthSeconds != 0)
            {
                m_device.AuditMessage(AuditLevel.Error, Resources.ERR_AcqOnNotAtNull);
            }
        }

        public IPDAChannel AsIPDAChannel()
        {
            return m_device;
        }
        
        public string ID
        {
            get { return m_signalInfo.ID; }
        }

        public IICDeviceInfo SignalSource
        {
            get { return m_signalInfo.SignalSource; }
        }

        public double SignalFactor
        {
            get { return m_signalFactor; }
        }

        public double UserFactor
        {
            get { return m_userFactor; }
        }

        public void UnexpectedData(string runID)
        {
            string msg = string.Format(Resources.WARN_UnexpectedData, runID);
            m_device.AuditMessage(AuditLevel.Warning, msg);
        }

        /// <summary>
        /// Any exception from the channel is swallowed, so one rejected scan does not stop the loop
        /// over later scans.
        /// </summary>
        public void UpdateData(bool autozero, int timestamp, int[] data)
        {
            try
            {
                m_device.UpdateData(autozero, timestamp, data);
            }
            catch
            {
                // catch the exception (if any) throws by UpdateData
                // ignore because the channel is not acquiring
            }
        }

        public void UpdateDataEx(DataPointEx[] data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each scan's milliseconds since run start are truncated to an int timestamp. The last
        /// scaling argument is 1000 divided by the channel's OneAU; for example, a OneAU of 1000
        /// gives 1.0. ScanWriterDevice passes its signal factor in this slot instead.
        /// </summary>
        public void UpdateData(IICSignalInfo info, IICSpectrumData spectrumData)
        {
            foreach (IICSingleScanData scanData in spectrumData.SpectraData)
            {
                int timestamp= (int)scanData.MillisecondsSinceStartOfRun;
                int[] data = m_driver.MakeEquidistantInt32s(scanData, info.YAxisScaleFactor, UserFactor, 1000.0 / m_device.OneAU);
                UpdateData(false, timestamp, data);
            }
        }

        public void NoMoreData()
        {
            m_device.NoMoreData();
            ReportLine("IPDAChannel NoMoreData called");
        }

        public void ReportLine(string line)
        {
            m_device.AuditMessage(AuditLevel.Message, line);
        }
    }
}
