using System;
using System.Collections.Generic;
using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.SensorExpansionBoard;

namespace Mivotor.VWD3000
{
    /// <summary>
    /// This class calculates the NTC temperature from thermistor counts.
    /// The device calculates the thermistor counts from the measurement (sensor) in the flow cell.
    /// </summary>
    internal class SEBTemperatureCalculation
    {
        /// <summary>
        /// Temperature compensation modes (values of the pH temperature compensation property).
        /// </summary>
        internal enum Mode
        {
            Never = 0,
            ActualSample = 1,
            Always = 2
        }

        /// <summary>
        /// Buffered calibration points (temperatures and the counts measured at them).
        /// </summary>
        private List<double> m_calibration_TemperatureCelsius = new List<double>();

        /// <summary>
        /// Parallel to the temperature list. Index i of both lists forms one calibration point, so
        /// they must always be added to and cleared together.
        /// </summary>
        private List<int> m_calibration_Counts = new List<int>();

        #region private Constants
        /// <summary>
        /// The scale used for coefficient c in both directions: the instrument transfers c
        /// multiplied by 10^10 as an integer.
        /// </summary>
        private const double FACTOR_COEFFICIENT_C_SCALE = 0.0000000001;
        #endregion

        #region private members
        private SEBDevice.TemperatureSensorType m_type;

        /// <summary>
        /// Provides the unit names used for the property types and audit messages.
        /// </summary>
        private UnitConversion m_unitConv;

        /// <summary>
        /// The DDK object that creates the symbol types.
        /// </summary>
        private IDDK m_ddk;

        /// <summary>
        /// The device that owns the properties and commands created in the constructor.
        /// </summary>
        private IDevice m_dev;

        /// <summary>
        /// Reference to the Driver object, used to send data to the instrument.
        /// </summary>
        private Driver m_driver;

        private SEBDevice m_sebDevice;

        private string m_lastError;

        private double? m_Rm_Ohm;

        private double? m_aPrime;

        private double? m_bPrime;

        private double? m_a;
        private double? m_b;

        private double? m_c;

        private bool m_isFactoryCalibrationValid;

        /// <summary>
        /// Property holding the timestamp of the last calibration of the device.
        /// </summary>
        private IStringProperty m_prop_lastCalibration_factory;

        /// <summary>
        /// Property indicating if the device has been calibrated at least one.
        /// </summary>
        private IIntProperty m_prop_isValid_factory;

        /// <summary>
        /// Property holding the coefficient a of temperature calibration function.
        /// </summary>
        private IDoubleProperty m_prop_coefficient_a;
        /// <summary>
        /// Property holding the coefficient b of temperature calibration function.
        /// </summary>
        private IDoubleProperty m_prop_coefficient_b;
        /// <summary>
        /// Property holding the coefficient c of temperature calibration function.
        /// </summary>
        private IDoubleProperty m_prop_coefficient_c;
        
        /// <summary>
        /// Property holding the measured temperature sensor counts.
        /// </summary>
        private IIntProperty m_prop_measured;
        /// <summary>
        /// Property holding the calculated temperature in Celsius.
        /// </summary>
        private IDoubleProperty m_prop_temperature_Celsius;

        /// <summary>
        /// Property holding the progress of the calibration.
        /// </summary>
        /// <remarks>
        /// The property can have the following values.
        /// 0: None.
        /// 1: First point buffered.
        /// 2: Second point buffered.
        /// 3: Third point buffered.
        /// 4: Calibration finished (OK).
        /// 5: Calibration finished (with error).
        /// </remarks>
        private IIntProperty m_prop_calibrationProgress;
        #endregion
        #region private commands
        /// <summary>
        /// Resets the current calibration process.
        /// </summary>
        private ICommand m_cmd_resetCalibration;
        /// <summary>
        /// Submits a temperature to calibration process.
        /// </summary>
        private ICommand m_cmd_bufferCalibrationPoint;
        /// <summary>
        /// Starts the calibration calculation of temperature. The result will be sent
        /// to instrument.
        /// </summary>
        private ICommand m_cmd_FactoryCalibration;
        #endregion

        #region public methods

        private double? m_coefficient_a_factory = null;
        private double? m_coefficient_b_factory = null;
        private double? m_coefficient_c_factory = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ddk">Reference to Device DDK.</param>
        /// <param name="parent">Reference to parent IDevice.</param>
        /// <param name="driver">Reference to driver.</param>
        /// <param name="sebDevice">Reference to parent (SEB) device.</param>
        /// <param name="type">Type of this temperature sensor object (pH or Cond_Cond).</param>
        public SEBTemperatureCalculation(IDDK ddk, IDevice parent, Driver driver,
            SEBDevice sebDevice, SEBDevice.TemperatureSensorType type)
        {
            m_ddk = ddk;
            m_type = type;

            m_dev = parent;
            m_driver = driver;
            m_sebDevice = sebDevice;

            // 
            // These generic symbols are members of the class and shared between the two sensors (type).
            // The particular property names have therefore the type as prefix or suffix.
            // 
            m_unitConv = new UnitConversion();
            ITypeString lastCalibrationDateTime_Type = ddk.CreateString(50);
            ITypeInt isValidType = ddk.CreateInt(0, 1);
            isValidType.AddNamedValue("NotCalibrated", 0);
            isValidType.AddNamedValue("Calibrated", 1);
            // The returned type is not stored. Both calls here only create types and attach
            // nothing to any symbol.
            ddk.CreateDouble(-1, 1, 8); // seems to be an unused type anyway
            ITypeDouble coefficient_ab_Type = ddk.CreateDouble(-1, 1, 10);
            ITypeDouble rm_Type = ddk.CreateDouble(0, 655.35, 3);
            rm_Type.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Ies500_Constants);
            ddk.CreateInt(0, 65535);
            ITypeDouble temperatureCelsius_Type = ddk.CreateDouble(-30, 120, 2);
            temperatureCelsius_Type.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Celsius);
            // The range is that of a signed 24-bit value, which matches the 2^23 divisor used when
            // converting counts.
            ITypeInt counts_Type = ddk.CreateInt(-8388608, 8388607);
            ITypeInt calibrationProgress_Type = ddk.CreateInt(0, 5);
            calibrationProgress_Type.AddNamedValue("None", 0);
            calibrationProgress_Type.AddNamedValue("FirstValueBuffered", 1);
            calibrationProgress_Type.AddNamedValue("SecondValueBuffered", 2);
            calibrationProgress_Type.AddNamedValue("ThirdValueBuffered", 3);
            calibrationProgress_Type.AddNamedValue("OK", 4);
            calibrationProgress_Type.AddNamedValue("Failure", 5);

            if (type == SEBDevice.TemperatureSensorType.Temp_pH)
            {
                // pH NTC sensor symbols.
                m_prop_lastCalibration_factory = parent.CreateProperty("Temp_pHCalibLastDate", Resources.hidpHNTCFactoryLastDate, lastCalibrationDateTime_Type);
                m_prop_isValid_factory = parent.CreateProperty("Temp_pHCalibStatus", Resources.hidpHNTCFactoryValid, isValidType);
                m_prop_temperature_Celsius = parent.CreateProperty("Temp_pHValue", Resources.hidpHTemp, temperatureCelsius_Type);
            }
            else
            {
                // Cond NTC sensor symbols.
                m_prop_lastCalibration_factory = parent.CreateProperty("Temp_CondCalibLastDate", Resources.hidCondNTCFactoryLastDate, lastCalibrationDateTime_Type);
                m_prop_isValid_factory = parent.CreateProperty("Temp_CondCalibStatus", Resources.hidCondNTCFactoryValid, isValidType);
                m_prop_temperature_Celsius = parent.CreateProperty("Temp_CondValue", Resources.hidCondTemp, temperatureCelsius_Type);
            }
            m_prop_lastCalibration_factory.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_prop_temperature_Celsius.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentData;
            m_prop_isValid_factory.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceData;

            // Common NTC sensor symbols.
            m_prop_measured = parent.CreateProperty(type + "Measured", Resources.hidMeasuredTemp, counts_Type);
            m_prop_measured.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_prop_coefficient_a = parent.CreateProperty(type + "CoeffA", Resources.hidCoeffA, coefficient_ab_Type);
            m_prop_coefficient_a.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_prop_coefficient_b = parent.CreateProperty(type + "CoeffB", Resources.hidCoeffB, coefficient_ab_Type);
            m_prop_coefficient_b.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_prop_coefficient_c = parent.CreateProperty(type + "CoeffC", Resources.hidCoeffC, coefficient_ab_Type);
            m_prop_coefficient_c.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;

            string progressTooltipText = (type == SEBDevice.TemperatureSensorType.Temp_pH ?
                Resources.hidpHCalibrationProgressTmp : Resources.hidCondCalibrationProgressTmp);
            m_prop_calibrationProgress = parent.CreateProperty(type + "CalibProgress", progressTooltipText, calibrationProgress_Type);
            m_prop_calibrationProgress.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;

            // Create necessary commands
            m_cmd_resetCalibration = parent.CreateCommand(type + "ClearCalibrationPoints", Resources.hidResetTempCalibration);
            m_cmd_resetCalibration.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_cmd_resetCalibration.OnCommand += new CommandEventHandler(ResetCalibration_OnCommand);
            m_cmd_bufferCalibrationPoint = parent.CreateCommand(type + "SetCalibrationPoint", Resources.hidTempSetCalibrationPoint);
            m_cmd_bufferCalibrationPoint.AddParameter("Temperature", Resources.hidSetCalibrationTemperature, temperatureCelsius_Type);
            m_cmd_bufferCalibrationPoint.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_cmd_bufferCalibrationPoint.OnCommand += new CommandEventHandler(SetCalibrationPoint_OnCommand);
            string commandCalibrationHint = ((type == SEBDevice.TemperatureSensorType.Temp_pH) ? Resources.hidTemppHFactoryCalibration : Resources.hidTempCondFactoryCalibration);
            m_cmd_FactoryCalibration = parent.CreateCommand(type + "Calibration", commandCalibrationHint);
            m_cmd_FactoryCalibration.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting;
            m_cmd_FactoryCalibration.OnCommand += new CommandEventHandler(FactoryCalibration_OnCommand);
        }

        /// <summary>
        /// When the instrument is disconnected some properties must be reset.
        /// </summary>
        public void Cleanup()
        {
            // Values set at initialization are lost.
            m_Rm_Ohm = null;
            m_aPrime = null;
            m_bPrime = null;
            m_a = null;
            m_b = null;
            m_c = null;
            m_isFactoryCalibrationValid = false;
            // Buffered points are dropped on disconnect as well, because counts taken before a
            // reconnect are not mixed with new ones.
            ResetCalibration();
            m_prop_calibrationProgress.Update(0);
            m_lastError = string.Empty;
        }

        /// <summary>
        /// Initializes the factory calibration from the message sent by the SEB device.
        /// It is a comma delimited list of fields (characters are ASCII):
        /// - parameter-1: Coefficient a * 100.
        /// - parameter-2: Coefficient b * 100.
        /// - parameter-3: Coefficient c * 10^10.
        /// - parameter-4: The date of calibration or '*' or '-' in case of undefined date.
        /// - parameter-5: 0 means no valid calibration, any other value means valid calibration.
        /// </summary>
        /// <param name="message">The comma delimited calibration message.</param>
        internal void InitializeFactoryCalibration(string message)
        {
            string calibrationDate;
            int? valid;

            ParseNTCCalibration(message,
                out m_coefficient_a_factory,
                out m_coefficient_b_factory,
                out m_coefficient_c_factory,
                out calibrationDate, out valid);

            string unitPercent = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);

            string outputString = string.Format(Resources.OutputTempFactoryCalibration,
                m_type, m_coefficient_a_factory, unitPercent, m_coefficient_b_factory,
                unitPercent, m_coefficient_c_factory, unitPercent);
            m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting, outputString);

            // The parser returns an empty string, not null, for a missing or unparseable date, so
            // this update also runs in those cases.
            if (calibrationDate != null)
            {
                m_prop_lastCalibration_factory.Update(calibrationDate);
            }

            // A missing validity field leaves the previous flag unchanged, while the property
            // below is still set to null.
            if (valid != null)
            {
                m_isFactoryCalibrationValid = (valid.Value != 0);
            }

            m_prop_isValid_factory.Update(valid);

            InitializeCoefficients();
        }

        /// <summary>
        /// Submits the chip resistance to calibration process. Called by the SEB device.
        /// </summary>
        /// <param name="RMeasurementInKiloOhm">Measurement resistance in kOhm.</param>
        /// <param name="deviation">Deviation of the measurement resistance in percent.</param>
        internal void InitializeRm(double? RMeasurementInKiloOhm, double? deviation)
        {
            if (RMeasurementInKiloOhm.HasValue && deviation.HasValue)
            {
                // Applies the deviation in percent to the nominal kOhm value. Example: 10 kOhm
                // with -1.5 % gives 10000 * 98.5 / 100 = 9850 ohm. If either input is null, the
                // previous value is kept.
                m_Rm_Ohm = RMeasurementInKiloOhm.Value * 1000 * (100 + deviation.Value) / 100;
            }

            string CombiKiloOhmUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Ies500_Constants);
            string CombiOhmUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Ohm);
            string CombiPercentUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);

            string outputString = string.Format(Resources.OutputRm,
                m_type, RMeasurementInKiloOhm, CombiKiloOhmUnit, deviation, CombiPercentUnit, m_Rm_Ohm, CombiOhmUnit);
            m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting, outputString);
        }

        /// <summary>
        /// Submits the initial calibration data calculated from the NTC to calibration process.
        /// Called by the SEB device.
        /// </summary>
        /// <param name="NominalResistance_kOhm">Nominal resistance of the NTC in kOhm.</param>
        /// <param name="BFactor">B factor of the NTC.</param>
        internal void InitializeAPrimeBPrime(double? NominalResistance_kOhm, int? BFactor)
        {
            if (NominalResistance_kOhm.HasValue && BFactor.HasValue)
            {
                // Converts the NTC datasheet values into nominal Steinhart-Hart coefficients, with
                // c = 0. The constant is used as given. A BFactor of zero would make these results
                // infinite.
                m_aPrime = 0.0033540164346805300 - Math.Log(NominalResistance_kOhm.Value * 1000) / BFactor.Value;
                m_bPrime = 1d / BFactor.Value;
                // This is called again just below, so the properties are refreshed even when the
                // inputs are null.
                InitializeCoefficients();
            }

            string CombiOhmUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Ies500_Constants);

            string outputString = string.Format(Resources.OutputTempInitializationValues,
                m_type, NominalResistance_kOhm, CombiOhmUnit, BFactor, m_aPrime, m_bPrime);
            m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentPerformanceSetting, outputString);

            InitializeCoefficients();
        }

        /// <summary>
        /// Final coefficients are the nominal a', b' scaled by the factory percentage deviations.
        /// Example: a' = 0.001 with a factory value of 2 (%) gives 0.00102. The coefficients change
        /// only when all five inputs are present. Otherwise the previous values stay in place and
        /// are republished.
        /// </summary>
        internal void InitializeCoefficients()
        {
            double? a = m_coefficient_a_factory;
            double? b = m_coefficient_b_factory;

            if (m_aPrime.HasValue && m_bPrime.HasValue &&
                a.HasValue && b.HasValue && m_coefficient_c_factory.HasValue)
            {
                // The nullable arithmetic cannot yield null here, because the guard above ensures
                // every operand has a value.
                m_a = ((100 + a) / 100) * m_aPrime;

                m_b = ((100 + b) / 100) * m_bPrime;

                m_c = m_coefficient_c_factory;
            }

            m_prop_coefficient_a.Update(m_a);
            m_prop_coefficient_b.Update(m_b);
            m_prop_coefficient_c.Update(m_c);
        }

        /// <summary>
        /// Returns null together with a message when the board or sensor is missing, when inputs
        /// are uncalibrated, or when the result is NaN. An empty message means the temperature is
        /// valid.
        /// </summary>
        internal double? Calculate_Temperature_Kelvin(int counts, out string msg)
        {
            double? temperature_Kelvin = null;

            msg = m_sebDevice.CheckBoardAvailable();
            if (string.IsNullOrEmpty(msg))
            {
                if (m_type == SEBDevice.TemperatureSensorType.Temp_pH && !m_sebDevice.pHSensorAvailable())
                {
                    msg = Resources.WarningpHNtcNotConnected;
                }
                else if (m_type == SEBDevice.TemperatureSensorType.Temp_Cond && !m_sebDevice.CondSensorAvailable())
                {
                    msg = Resources.WarningCondNtcNotConnected;
                }
                else if (m_Rm_Ohm.HasValue && m_a.HasValue && m_b.HasValue && m_c.HasValue)
                {
                    // Converts counts to thermistor resistance as a ratio against the measurement
                    // resistance: Rt = Rm * counts / (2^23 - counts). Example: Rm = 10000 ohm and
                    // counts = 4194304 (half of 2^23) give Rt = 10000 ohm. Counts near 8388608
                    // make Rt very large, and counts of zero or below give a non-positive Rt whose
                    // logarithm is not a finite number.
                    double Rt = m_Rm_Ohm.Value * counts / (8388608 - counts);
                    double ln_Rt = Math.Log(Rt);
                    // Steinhart-Hart form 1/T = a + b*ln(R) + c*ln(R)^3, with T in Kelvin.
                    temperature_Kelvin = 1 / (m_a.Value + m_b.Value * ln_Rt + m_c.Value * ln_Rt * ln_Rt * ln_Rt);
                    // A NaN result is reported as a calculation error and returns null. Only NaN
                    // is caught here, so an infinite or very large result still passes through.
                    if (double.IsNaN(temperature_Kelvin.Value))
                    {
                        if (m_type == SEBDevice.TemperatureSensorType.Temp_pH)
                        {
                            msg = string.Format(Resources.ErrorCannotCalculatepHTemp, m_type);
                        }
                        else
                        {
                            msg = string.Format(Resources.ErrorCannotCalculateCondTemp, m_type);
                        }
                        temperature_Kelvin = null;
                    }
                }
                else if (m_type == SEBDevice.TemperatureSensorType.Temp_pH)
                {
                    msg = string.Format(Resources.WarningpHNtcNotCalibrated, m_type);
                }
                else
                {
                    msg = string.Format(Resources.WarningCondNtcNotCalibrated, m_type);
                }
            }

            return temperature_Kelvin;
        }


        /// <summary>
        /// Clears any previous error, because a valid reading replaces it.
        /// </summary>
        internal void SaveTemperature(int counts, double temperatureKelvin)
        {
            m_lastError = string.Empty;

            m_prop_measured.Update(counts);
            m_prop_temperature_Celsius.Update(temperatureKelvin - 273.15);
        }

        internal void SaveErrorMessage(string error)
        {
            m_lastError = error;

            // An empty error leaves the last values on display.
            if (!string.IsNullOrEmpty(error))
            {
                m_prop_measured.Update(null);
                m_prop_temperature_Celsius.Update(null);
            }
        }

        #region SetCalibrationPoint
        /// <summary>
        /// Clears all buffered calibration points.
        /// </summary>
        internal void ResetCalibration()
        {
            m_calibration_TemperatureCelsius.Clear();
            m_calibration_Counts.Clear();
        }

        /// <summary>
        /// Buffers a calibration point with the currently measured counts.
        /// </summary>
        /// <param name="temperatureCelsius"></param>
        internal bool SetCalibrationPoint(double temperatureCelsius)
        {
            // The point uses the most recently published counts, so a reading must already have
            // been saved.
            int? measuredCounts = m_prop_measured.Value;

            // At most three points can be buffered. Later ones are refused until the calibration
            // is reset.
            if (m_calibration_TemperatureCelsius.Count == 3)
            {
                m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Warning, Resources.WarningCalibrationPointsAlreadySet);
                return false;
            }

            if (!measuredCounts.HasValue)
            {
                m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Error, Resources.ErrorInvalidTempMeasurementValue);
                return false;
            }

            foreach (double values in m_calibration_TemperatureCelsius)
            {
                // Points must differ by at least 5 °C from each other, which keeps the system of
                // equations from being close to singular.
                if (Math.Abs(temperatureCelsius - values) < 5)
                {
                    var msg = string.Format(Resources.ErrorNeedsDifferentTempValue, values);
                    m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Error, msg);
                    return false;
                }
            }

            string outputString = string.Format(Resources.SetTempCalibrationPoint, temperatureCelsius, measuredCounts.Value); 
            m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.LogInstrumentData, outputString);

            m_calibration_TemperatureCelsius.Add(temperatureCelsius);
            m_calibration_Counts.Add(measuredCounts.Value);

            return true;
        }

        internal bool Calculate_Calibration_Parameters(out double aFactor, out double bFactor, out double cFactor )
        {
            aFactor = 0;
            bFactor = 0;
            cFactor = 0;

            if (m_calibration_TemperatureCelsius.Count < 3)
            {
                m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Error, Resources.ErrorTempMissingCalibrationPoints);
                return false;
            }

            // Each calibration point is turned into ln(R) and ln(R)^3. The "d" literal makes the
            // division run in floating point, so the integer counts are not truncated before being
            // scaled by Rm. This line throws if the measurement resistance was never set.
            double T0 = Math.Log(m_Rm_Ohm.Value * (m_calibration_Counts[0] / (8388608d - m_calibration_Counts[0])));
            double T1 = T0 * T0 * T0;

            double T2 = Math.Log(m_Rm_Ohm.Value * (m_calibration_Counts[1] / (8388608d - m_calibration_Counts[1])));
            double T3 = T2 * T2 * T2;

            double T4 = Math.Log(m_Rm_Ohm.Value * (m_calibration_Counts[2] / (8388608d - m_calibration_Counts[2])));
            double T5 = T4 * T4 * T4;

            // The buffered temperatures are in Celsius and are turned into reciprocal Kelvin, the
            // left side of the Steinhart-Hart equation.
            double c0 = 1d / (m_calibration_TemperatureCelsius[0] + 273.15);
            double c1 = 1d / (m_calibration_TemperatureCelsius[1] + 273.15);
            double c2 = 1d / (m_calibration_TemperatureCelsius[2] + 273.15);

            // This solves the three equations 1/T = A + B*L + C*L^3 for C (n1), then B, then A.
            // The points must give distinct ln(R) values, or the denominators become zero and the
            // results are infinite or NaN. That case is not checked here.
            double n1 = ((c2 - c0) * (T0 - T2) - (c0 - c1) * (T4 - T0)) / ((T5 - T1) * (T0 - T2) - (T3 - T1) * (T0 - T4));
            double B = ((c0 - c1) + (n1 * (T3 - T1))) / (T0 - T2);
            double A = c1 - (B * T2) - (n1 * T3);

            if (m_aPrime.HasValue && m_bPrime.HasValue)
            {
                // The instrument stores a and b as percentage deviations from the nominal a' and
                // b'. Example: A equal to 1.02 * a' gives aFactor = 2.
                aFactor = (A / m_aPrime.Value) * 100.0 - 100.0;
                bFactor = (B / m_bPrime.Value) * 100.0 - 100.0;
                // c is passed on as an absolute value, not as a deviation.
                cFactor = n1;
                return true;
            }
            else
            {
                string message = string.Empty;
                if (m_type == SEBDevice.TemperatureSensorType.Temp_pH)
                {
                    message = string.Format(Resources.ErrorpHTemperatureSensorNotInitialized);
                }
                else
                {
                    message = string.Format(Resources.ErrorCondTemperatureSensorNotInitialized);
                }
                m_dev.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Error, message);
                return false;
            }
        }

        /// <summary>
        /// Handles the "ClearCalibrationPoints" command.
        /// </summary>
        /// <param name="args">Event details.</param>
        private void ResetCalibration_OnCommand(Mivotor.Chromeleon.Symbols.CommandEventArgs args)
        {
            ResetCalibration();
            m_prop_calibrationProgress.Update(0);
        }

        /// <summary>
        /// Handles the "SetCalibrationPoint" command.
        /// </summary>
        /// <param name="args">Event details.</param>
        private void SetCalibrationPoint_OnCommand(Mivotor.Chromeleon.Symbols.CommandEventArgs args)
        {
            IDoubleParameterValue parameter = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue;
            if (parameter != null)
            {
                if (parameter.Value != null)
                {
                    SetCalibrationPoint(parameter.Value.Value);
                }
            }
            // Progress mirrors the number of buffered points, 0 to 3, even when the point was
            // rejected.
            m_prop_calibrationProgress.Update(m_calibration_TemperatureCelsius.Count);
        }

        private void FactoryCalibration_OnCommand(Mivotor.Chromeleon.Symbols.CommandEventArgs args)
        {
            double aFactor, bFactor, cFactor;
            if (Calculate_Calibration_Parameters(out aFactor, out bFactor, out cFactor ))
            {
                // Encodes the values the same way ParseNTCCalibration decodes them: a and b as
                // percent * 100, and c divided by 1e-10. Example: aFactor 1.234 is sent as 123,
                // and c = 2.5e-7 is sent as 2500. Note that string.Format uses the current
                // culture.
                string message = string.Format("{0},{1},{2}", Math.Round(aFactor * 100), Math.Round(bFactor * 100),
                                               Math.Round(cFactor / FACTOR_COEFFICIENT_C_SCALE));
                if (m_type == SEBDevice.TemperatureSensorType.Temp_pH)
                {
                    m_driver.Main.TaskSend("CpTf", message);
                }
                else
                {
                    m_driver.Main.TaskSend("CcTf", message);
                }

                // 4 means the values were sent. The instrument's answer is not awaited here.
                m_prop_calibrationProgress.Update(4);
            }
            else
            {
                m_prop_calibrationProgress.Update(5);
            }
        }
        #endregion

        private void ParseNTCCalibration(string message,
            out double? a, out double? b, out double? c,
            out string date, out int? valid)
        {
            a = null;
            b = null;
            c = null;
            date = string.Empty;
            valid = null;

            if (!string.IsNullOrEmpty(message))
            {
                string[] arguments = message.Split(',');

                int? array_value;

                array_value = SEBDevice.ParseInt32FromParameterArray(arguments, 0);
                if (array_value != null)
                {
                    // It seems that the parameter value read from instrument was multiplied by 100. 
                    a = (double)array_value / 100.0;
                }

                array_value = SEBDevice.ParseInt32FromParameterArray(arguments, 1);
                if (array_value != null)
                {
                    b = (double)array_value / 100.0;
                }

                array_value = SEBDevice.ParseInt32FromParameterArray(arguments, 2);
                if (array_value != null)
                {
                    c = (double)array_value * FACTOR_COEFFICIENT_C_SCALE;
                }

                // A value of '*' or '-' means there is no date, and the empty string is kept.
                if (arguments.Length > 3)
                {
                    if (!arguments[3].Equals("*") && !arguments[3].Equals("-"))
                    {
                        try
                        {
                            date = VWD3000_Main.ParseTimeT(arguments[3]);
                        }
                        catch (Exception)
                        {
                            // Don't throw an exception
                            // (to prevent to ignore following properties read from instrument).
                        }
                    }
                }

                array_value = SEBDevice.ParseInt32FromParameterArray(arguments, 4);
                if (array_value != null)
                {
                    valid = (int)array_value;
                }
            }
        }
        #endregion
        #region public properties

        public string LastError
        {
            get
            {
                return m_lastError;
            }
        }

        /// <summary>
        /// This reads the published property, not the m_isFactoryCalibrationValid field. A null
        /// value counts as not calibrated.
        /// </summary>
        internal bool Calibrated
        {
            get
            {
                var isValid = m_prop_isValid_factory.Value;
                if (isValid != null)
                {
                    return m_prop_isValid_factory.Value.Value > 0;
                }
                return false;
            }
        }
        #endregion
    }
}
