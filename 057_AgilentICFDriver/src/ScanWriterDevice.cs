/*
 * Creates its own DDK device with a spectrum writer and saves each received scan as one spectrum.
 * The constructor fixes the detection principle from the signal source role. For each scan, the
 * writer's fields are refilled from the scan and the signal info, then Save writes it.
 * Integer-array and data-point updates throw NotSupportedException, so only spectrum data is
 * accepted.
 */
using System;
using Agilent.ICF.Driver.Properties;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace Agilent.ICF.Driver
{
    internal class ScanWriterDevice : IUpdateDataSink
    {
        ICFDriver m_driver;
        IDDK m_ddk;
        IDevice m_device;
        IICSpectrumSignalInfo m_signalInfo;
        ISpectrumWriter m_spectrumWriter;
        double m_SignalFactor;
        double m_UserFactor;

        internal ScanWriterDevice(
            ICFDriver driver,
            IDDK ddk,
            string deviceName,
            string helpText,
            IICSpectrumSignalInfo signalInfo,
            double signalFactor,
            double userFactor)
        {
            m_driver = driver;
            m_ddk = ddk;
            m_signalInfo = signalInfo;
            m_SignalFactor = signalFactor;
            m_UserFactor = userFactor;

            m_device = m_ddk.CreateDevice(deviceName, helpText);

            m_spectrumWriter = m_device.CreateSpectrumWriter();

            // Exact, case-sensitive role matches: DAD, MWD and VWD map to photodiode array, FLD to
            // fluorescence, and any other role to unknown.
            if (m_signalInfo.SignalSource.RoleID == "DAD")
            {
                m_spectrumWriter.DetectionPrinciple = DetectionPrinciple.PhotoDiodeArray;
            }
            else if (m_signalInfo.SignalSource.RoleID == "MWD")
            {
                m_spectrumWriter.DetectionPrinciple = DetectionPrinciple.PhotoDiodeArray;
            }
            else if (m_signalInfo.SignalSource.RoleID == "VWD")
            {

                m_spectrumWriter.DetectionPrinciple = DetectionPrinciple.PhotoDiodeArray;
            }
            else if (m_signalInfo.SignalSource.RoleID == "FLD")
            {
                m_spectrumWriter.DetectionPrinciple = DetectionPrinciple.Fluorescence;
            }
            else
            {
                m_spectrumWriter.DetectionPrinciple = DetectionPrinciple.Unknown;
            }
            m_spectrumWriter.SpectralFieldName = deviceName;
        }

        public IDevice AsIDevice()
        {
            return m_device;
        }

        public string ID
        {
            get { return m_signalInfo.ID; }
        }

        public void UnexpectedData(string runID)
        {
            string msg = string.Format(Resources.WARN_UnexpectedData, runID);
            m_device.AuditMessage(AuditLevel.Warning, msg);
        }

        public void UpdateData(bool autozero, int timestamp, int[] data)
        {
            throw new NotSupportedException();
        }

        public void UpdateDataEx(DataPointEx[] data)
        {
            throw new NotSupportedException();
        }

        public void UpdateData(IICSignalInfo info, IICSpectrumData spectrumData)
        {
            foreach (IICSingleScanData scanData in spectrumData.SpectraData)
            {
                // Normal peak mode switches the writer to continuous acquisition; nothing here
                // sets it back to false, so it stays on for later scans.
                if (scanData.PeakMode == ScanPeakMode.Normal)
                {
                    m_spectrumWriter.IsContinuousAcq = true; // VWD
                }

                // Metadata from the previous scan is cleared before this scan's fields are set.
                m_spectrumWriter.CleanMetaDataList();
                m_spectrumWriter.Comment = scanData.PeakMode.ToString();
                m_spectrumWriter.Name = spectrumData.Type.ToString();
                // Milliseconds are converted to minutes; for example, 90000 ms gives a retention
                // of 1.5.
                m_spectrumWriter.Retention = new RetentionTime(scanData.MillisecondsSinceStartOfRun / 60000.0);
                m_spectrumWriter.SignalFactor = m_SignalFactor;
                m_spectrumWriter.Unit = info.YAxisTitle;
                // Wavelengths are stored in tenths and truncated; for example, 254.37 becomes
                // 2543.
                m_spectrumWriter.WavelengthMinimum = (int)(scanData.WavelengthStart * 10);
                m_spectrumWriter.WavelengthMaximum = (int)(scanData.WavelengthTo * 10);
                // The driver scales the scan values with the Y axis factor, the user factor and
                // the signal factor into equidistant integers.
                m_spectrumWriter.DataPoints = m_driver.MakeEquidistantInt32s(scanData, info.YAxisScaleFactor, m_UserFactor, m_SignalFactor);
                m_spectrumWriter.Save();
            }
        }

        /// <summary>
        /// Ends the spectrum writer, not the device, and records that in the device's audit trail.
        /// </summary>
        public void NoMoreData()
        {
            m_spectrumWriter.NoMoreData();
            ReportLine("ISpectrumWriter.NoMoreData called");
        }

        public void ReportLine(string line)
        {
            m_device.AuditMessage(AuditLevel.Message, line);
        }
    }
}
