using System;
using System.Diagnostics;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Common;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;
using HeaderType = Talrelor.Acquity.Common.RawDataHelper.HeaderType;
using Math = System.Math;
using Unit = Mivotor.Common.PhysicalUnits.Unit;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// Implementation for the PDA channel device
    /// </summary>
    internal class Acquity2DChannel : AcquityChannel
    {
        /// <summary>
        /// Wavelength as property. Only available in case the signal is a dad_1a.
        /// </summary>
        private IIntProperty m_WavelengthProperty;

        private IChannel m_2DChannel;

        private double m_DriverScalingFactor;

        private readonly ChannelConfig m_ChanCfg;

        // factor for converting double values to int values for cm
        double m_CmDigitsScalingFactor;

        double m_TimeStep;

        int m_TimeStepFactor;

        /// <summary>
        /// Creates a new instance of Acquity2DChannel with the given driver, channel configuration and owner.
        /// </summary>
        /// <param name="driver">Driver object</param>
        /// <param name="config">Channel configuration</param>
        /// <param name="owner">Acquity device the channel belongs to</param>
        public Acquity2DChannel(AcquityDriver driver,
                                ChannelConfig config,
                                IAcquityDevice owner)
            : base(driver, config, owner)
        {
            m_ChanCfg = config;
            m_DriverScalingFactor = 1;
            m_CmDigitsScalingFactor = 1;
            m_TimeStepFactor = 1;
        }

        /// <summary>
        /// Creates the standard wavelength property.
        /// </summary>
        private void CreateWaveLengthProperty()
        {
            if (Ddk != null && AcquisitionDevice != null)
            {
                // set given range if supplied by the AcquityDriver.exe (better control over filter wheel movement) 
                ITypeInt wlType;
                // The configured range is truncated to int. Without a configured range, 0 to 1200
                // in nanometers is used.
                if (m_ChanCfg != null && m_ChanCfg.Wavelength != null)
                {
                    wlType = Ddk.CreateInt((int)m_ChanCfg.Wavelength.MinVal, (int)m_ChanCfg.Wavelength.MaxVal);
                    wlType.Unit = m_ChanCfg.Wavelength.Unit;
                }
                else
                {
                    wlType = Ddk.CreateInt(0, 1200);
                    wlType.Unit = Resources.UNIT_NanoMeter;
                }
                m_WavelengthProperty = AcquisitionDevice.CreateStandardProperty(StandardPropertyID.Wavelength, wlType);
                m_WavelengthProperty.HelpText = Resources.HID_Wavelength;
                m_WavelengthProperty.Writeable = false;
                // The property starts at 200 until UpdateChannelProperties or the demo header
                // supplies a real wavelength. It is read-only, so the value only comes from the
                // device.
                m_WavelengthProperty.Update(200);

                // The wavelength is attached to the channel info only if the channel already
                // exists. For that reason CreateChannel calls this after creating m_2DChannel.
                if (m_2DChannel != null)
                {
                    m_2DChannel.AddPropertyToChannelInfo(m_WavelengthProperty);
                }
            }
        }

        /// <summary>
        /// Initializes the Acquity channel with the given channel configuration.
        /// </summary>
        /// <param name="channelName">the channel's name</param>
        /// <param name="parentDevice">symbol the channel belongs to</param>
        public override void CreateChannel(string channelName,
                                        IDevice parentDevice)
        {
            if (Ddk != null && m_ChanCfg != null && m_ChanCfg.Signal != null)
            {
                // calculate scaling factor for int value in CM
                if (m_ChanCfg.Signal.Digits > 0)
                {
                    // The digits count sets how many decimals survive the conversion to int.
                    // Digits = 3 gives a factor of 1000.
                    m_CmDigitsScalingFactor = Math.Pow(10, m_ChanCfg.Signal.Digits);
                }
                else
                {
                    // no scaling needed in default case -> else we mess up counts fpr values up to 214 cts with 7 digit scalingfactor
                    m_CmDigitsScalingFactor = 1;
                }

                double minVal = m_ChanCfg.Signal.MinVal;
                double maxVal = m_ChanCfg.Signal.MaxVal;

                // check for range problems when calculating with scaling factor
                // ATTENTION: we can not set types with lower/higher values as the min/max values of the int types
                // -> so we force the min value to be above the minimum int 32 bit value (-2.147.483.648,00000000000)
                // and the max value to be below the maximum int 32 bit value (2.147.483.647,00000000000)
                if ((m_CmDigitsScalingFactor * m_ChanCfg.Signal.MinVal) < Int32.MinValue)
                {
                    // The bound is kept one step inside Int32, so the rounded, scaled minimum
                    // cannot land exactly on the limit.
                    minVal = (Int32.MinValue + 1) / m_CmDigitsScalingFactor;
                }
                if ((m_CmDigitsScalingFactor * m_ChanCfg.Signal.MaxVal) > Int32.MaxValue)
                {
                    maxVal = (Int32.MaxValue - 1) / m_CmDigitsScalingFactor;
                }


                ITypeDouble doubleType = Ddk.CreateDouble(minVal,
                                                          maxVal,
                                                          m_ChanCfg.Signal.Digits);
                doubleType.Unit = m_ChanCfg.Signal.Unit;

                m_2DChannel = Ddk.CreateChannel(channelName,
                                                HelpText,
                                                doubleType);
                m_2DChannel.SetOwner(parentDevice);

                // AcquisitionDevice must be set before CreateWaveLengthProperty runs, because that
                // method creates its property on AcquisitionDevice and does nothing while it is
                // null.
                AcquisitionDevice = m_2DChannel;

                m_2DChannel.PhysicalQuantity = GetPhysicalQuantityFromUnit(m_ChanCfg.Signal.Unit);

                // Register call-backs into Chromeleon.
                m_2DChannel.OnDataFinished += OnDataFinished;
                m_2DChannel.AcquisitionOnCommand.OnCommand += OnAcquisitionOn;
                m_2DChannel.AcquisitionOffCommand.OnCommand += OnAcquisitionOff;

                // Hide standard properties.
                m_DriverScalingFactor = m_ChanCfg.Signal.SignalFactor;
                // Chromeleon multiplies the stored ints by the signal factor to get values back.
                // It is set to the reciprocal of the digits factor, so with 3 digits the stored 12
                // is shown as 0.012. The driver scaling and unit conversion are applied to the
                // points themselves, so they are absent here.
                m_2DChannel.SignalFactorProperty.Update(1 / m_CmDigitsScalingFactor);
                m_2DChannel.SignalFactorProperty.Writeable = false;
                m_2DChannel.TimeStepFactorProperty.Update(m_TimeStepFactor);
                m_2DChannel.TimeStepFactorProperty.Writeable = false;
                m_2DChannel.TimeStepDivisorProperty.Update(Defines.STimeStepDivisor);
                m_2DChannel.AcquisitionStateProperty.Update(0);
                m_2DChannel.AverageProperty.Update(0);
                // decrease the audit log to repeat this property an infinite amount of times
                m_2DChannel.AverageProperty.AuditLevel = AuditLevel.AuditHide;
                m_2DChannel.AverageProperty.Writeable = false;
                m_2DChannel.StepProperty.Update(m_TimeStep);
                // decrease the audit log to repeat this property an infinite amount of times
                m_2DChannel.StepProperty.AuditLevel = AuditLevel.AuditHide;
                m_2DChannel.StepProperty.Writeable = false;
                m_2DChannel.StepProperty.HelpText = Resources.HID_Step;
                // decrease the audit log to repeat this property an infinite amount of times
                m_2DChannel.MaxAutoStepProperty.AuditLevel = AuditLevel.AuditHide;
                m_2DChannel.MaxAutoStepProperty.Writeable = false;
                m_2DChannel.MaxAutoStepProperty.HelpText = Resources.HID_MaxAutoStep;

                // this property is not set in the acquity wizard and it is only set when the config version is greater than 3.
                // otherwise the driver tried to set it to false. for 2D it must default to true
                if ((GetDriver != null) && (GetDriver.ConfigVersion > 3))
                {
                    m_2DChannel.NeedsIntegration = m_ChanCfg.NeedsIntegration;
                }

                // default value (backwards compatibility)
                else if (m_ChanCfg.Type == AcquityChannelType.PhotoDiodeArray)
                {
                    m_2DChannel.NeedsIntegration = true;
                }

                // default value (backwards compatibility)
                else if (m_ChanCfg.Type == AcquityChannelType.Detector)
                {
                    m_2DChannel.NeedsIntegration = false;
                }

                // Only diode-array channels get a wavelength property. For every other type
                // m_WavelengthProperty stays null, and the wavelength code elsewhere skips it.
                if (m_ChanCfg.Type == AcquityChannelType.PhotoDiodeArray)
                {
                    CreateWaveLengthProperty();
                }
            }
        }

        /// <summary>
        /// Activates and updates the channelinformation
        /// </summary>
        /// <param name="info">Channelinfo</param>
        public override void ActivateAndUpdateChannelId(ChannelInfo info)
        {
            base.ActivateAndUpdateChannelId(info);
            if (info == null)
            {
                return;
            }

            UpdateTimeStepFactorAndStepProperties(info.SamplingRate);
        }

        public override void UpdateChannelProperties(ChannelProperties propertyUpdate)
        {
            base.UpdateChannelProperties(propertyUpdate);
            // An update without a first wavelength leaves the current wavelength as it is.
            if ((propertyUpdate == null) || (!propertyUpdate.WaveLength1.HasValue))
            {
                return;
            }

            if (m_WavelengthProperty != null)
            {
                m_WavelengthProperty.Update(DataConversion.ConvertDoubleToInt(propertyUpdate.WaveLength1));
            }
        }

        /// <summary>
        /// Reads header for 2D ComData.
        /// </summary>
        /// <param name="byteBuffer">data buffer</param>
        /// <returns>true if the data could be read</returns>
        protected override bool ReadPackageHeader(byte[] byteBuffer)
        {
            if (byteBuffer == null)
            {
                return false;
            }
            Header2D header = RawDataHelper.Convert2DHeaderData(byteBuffer);

            if (header == null)
            {
                return false;
            }

            // Only complete diode-array headers are accepted. Anything else is audited as a wrong
            // data format and rejected, so the conversion factor is not touched.
            if (header.IsHeaderComplete && header.Type == HeaderType.PhotoDiodeArray)
            {
                if (GetDriver != null)
                {
                    GetDriver.DumpWithTime("Header data for {0}:\n {1}",
                        new object[]
                        {
                            InternalAcquityChannelName, header.ToString()
                        });
                }
            }
            else
            {
                AcquisitionDevice.AuditMessage(AuditLevel.Error, Resources.ERR_WrongDataFormat);
                return false;
            }

            // update the conversion factor
            UpdateConversionFactor(header.YUnit);

            return true;
        }

        /// <summary>
        /// converts data points in S32 values (request data format) and sends them to Chromeleon.
        /// ATTENTION! This method expects that the RawData buffer for this channel contains only
        /// the double data values (the sent nr of points) from the data header!
        /// </summary>
        protected override void ComputePackageAndSendPointsToDdk()
        {
            try
            {
                int dataPoints = RawDataBuffer.FloatsInBuffer;
                // An empty buffer sends nothing and counts nothing.
                if (dataPoints <= 0)
                {
                    return;
                }

                if (GetDriver != null)
                {
                    GetDriver.DumpWithTime("Recieved {0} new data points for {1}",
                    new object[] { dataPoints, InternalAcquityChannelName });
                }

                int[] cmPoints = new int[dataPoints];
                int indexOffset;
                byte[] byteBuffer;
                // position in the converted data array should start with 0
                RawDataBuffer.GetBytesInFloatChuncksFromBuffer(-1, out indexOffset, out byteBuffer);
                for (int i = 0; i < dataPoints; i++)
                {
                    double tmpDouble = DataConversion.BytesToFloat32(byteBuffer,
                                                               i * Defines.SNumberOfBytesPerFloat);
                    // Each raw float is multiplied by the driver's signal factor, the unit
                    // conversion factor and the digits factor before rounding to int. With factors
                    // 1, 1 and 1000, a reading of 0.0125 becomes 12.5 and is then converted to an
                    // int.
                    tmpDouble = tmpDouble * m_DriverScalingFactor *
                        UnitConversionFactor * m_CmDigitsScalingFactor;
                    cmPoints[i] = DataConversion.ConvertDoubleToInt(tmpDouble);
                }


                try
                {
                    // write the data in our request buffer                    
                    m_2DChannel.UpdateData(0, cmPoints);

                    if (GetDriver != null)
                    {
                        GetDriver.DumpWithTime("Update data called for {0}",
                        new object[] { InternalAcquityChannelName });
                    }

                    // Points are counted as sent only after UpdateData succeeds.
                    UpdateDataPointsSendToDdk(dataPoints);
                }
                catch (InvalidOperationException)
                {
                    //Eat exeption.
                    return;
                }
            }
            catch (Exception ex)
            {
                AcquisitionDevice.AuditMessage(AuditLevel.AuditHide, InternalAcquityChannelName + ": " +
                    ex.Message +
                    Environment.NewLine + ex.StackTrace);
                Trace.WriteLine("Acquity 2D log -> error in ReadAndSendAcquisitionData. Msg: " +
                    ex.Message);
                AcquisitionDevice.AuditMessage(AuditLevel.Error, Resources.ERR_DataCorrupt);
            }
            return;
        }

        /// <summary>
        /// create the demomode channel settings
        /// </summary>
        protected override void CreateDemoChannelHeader(ref DemoModeChannelHeader header)
        {
            base.CreateDemoChannelHeader(ref header);
            // The start wavelength is written into the demo header only in demo mode, and only
            // when a wavelength property exists and has a value.
            if ((GetDriver != null) && (GetDriver.OperationMode == OperationMode.Demomode))
            {
                // add pda specific settings
                if ((m_WavelengthProperty != null) && (m_WavelengthProperty.Value != null))
                {
                    header.StartWl = m_WavelengthProperty.Value.Value;
                }
            }
        }

        public override void UpdateChannelPropertiesByDemoHeaderData(DemoModeChannelHeader header)
        {
            base.UpdateChannelPropertiesByDemoHeaderData(header);
            // In demo mode the demo header takes the place of the device header. It sets the
            // wavelength, the unit conversion and the sampling rate, which would otherwise come
            // from the device data.
            if ((GetDriver != null) && (GetDriver.IsDemoModeActive()))
            {
                if (m_WavelengthProperty != null)
                {
                    m_WavelengthProperty.Update((int)header.StartWl);
                }
                // update the conversion factor
                UpdateConversionFactor(header.YUnit);

                // set sampling rate and step in demomode overide update(...)
                UpdateTimeStepFactorAndStepProperties(header.SamplingRate);
            }
        }

        private void UpdateTimeStepFactorAndStepProperties(double samplingRate)
        {
            // When CreateChannel has not yet created the channel, this method still dereferences
            // m_2DChannel, so any positive rate at that point throws.
            if (samplingRate > 0)
            {
                // The time step factor is the ratio of the 100 Hz base rate to the actual rate,
                // expressed in divisor units. If the divisor were 100, a 20 Hz rate would give
                // (100 / 20) * 100 = 500. The cast truncates, so rates that do not divide evenly
                // lose the fraction.
                m_TimeStepFactor =
                    (int)((Defines.SCmDataRate100Hz / samplingRate) * Defines.STimeStepDivisor);
                m_2DChannel.TimeStepFactorProperty.Update(m_TimeStepFactor);
                m_2DChannel.TimeStepFactorProperty.LogValue();
                // The step is the seconds between points, so 20 Hz gives 0.05 s. A zero or
                // negative rate leaves both the factor and the step unchanged, which avoids a
                // division by zero.
                m_TimeStep = 1.0 / samplingRate;
                m_2DChannel.StepProperty.Update(m_TimeStep);
                m_2DChannel.StepProperty.LogValue();
            }
        }

        /// <summary>
        /// get the physical quantity of the given unit to be displayed in the config's property editor
        /// attention: The physical quantity string might be more internally but is not displayed in the property editor
        /// </summary>
        /// <param name="unitName">unitname (non localized)</param>
        private string GetPhysicalQuantityFromUnit(string unitName)
        {
            // The unit is matched by convertibility, so related units such as mbar and Pa map to
            // the same quantity. An unrecognized unit gives an empty string.
            Unit internalUnit = PhysicalUnits.FindForNonLocalizedName(unitName);

            // Temperature
            if (PhysicalUnits.IsConvertible(internalUnit, Unit.Celsius) ||
                PhysicalUnits.IsConvertible(internalUnit, Unit.Kelvin))
            {
                return Resources.PhysicalQuant_Temperature;
            }

            // Pressure
            if (PhysicalUnits.IsConvertible(internalUnit, Unit.Bar) ||
                PhysicalUnits.IsConvertible(internalUnit, Unit.MilliBar) ||
                PhysicalUnits.IsConvertible(internalUnit, Unit.Pascal))
            {
                return Resources.PhysicalQuant_Pressure;
            }

            // flow
            if (PhysicalUnits.IsConvertible(internalUnit, Unit.Microliter_per_Minute))
            {
                return Resources.PhysicalQuant_Flow;
            }

            // Signal
            if (PhysicalUnits.IsConvertible(internalUnit, Unit.Absorbance) ||
                PhysicalUnits.IsConvertible(internalUnit, Unit.mAu))
            {
                return Resources.PhysicalQuant_Absorbance;
            }

            return string.Empty;
        }

        protected override void OnAcquisitionOn(CommandEventArgs e)
        {
            base.OnAcquisitionOn(e);
            // necessary to define in audit trail
            if (m_ChanCfg != null && m_ChanCfg.Type == AcquityChannelType.PhotoDiodeArray)
            {
                if (m_WavelengthProperty != null)
                {
                    m_WavelengthProperty.LogValue();
                }
                if (m_2DChannel != null)
                {
                    if (m_2DChannel.StepProperty != null)
                    {
                        m_2DChannel.StepProperty.LogValue();
                    }
                    if (m_2DChannel.TimeStepFactorProperty != null)
                    {
                        m_2DChannel.TimeStepFactorProperty.LogValue();
                    }
                    if (m_2DChannel.TimeStepDivisorProperty != null)
                    {
                        m_2DChannel.TimeStepDivisorProperty.LogValue();
                    }
                }
            }

            // The two factors applied to every point are logged at hidden level, so scaled values
            // can be traced back to raw data.
            AcquisitionDevice.AuditMessage(AuditLevel.AuditHide, string.Format(
                CultureInfo.InvariantCulture, "Used driver scaling factor: {0}",
                m_DriverScalingFactor));
            AcquisitionDevice.AuditMessage(AuditLevel.AuditHide, string.Format(
                CultureInfo.InvariantCulture, "Used unit conversion factor: {0}",
                UnitConversionFactor));
        }
    }
}
